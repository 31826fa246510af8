/*
 * Serializable location record with its area, background, spot names, NPC ids and event ids; the
 * constructor starts each list empty, so none is null.
 */
using System.Collections.Generic;

[System.Serializable]
public class Location
{
    public int id;
    public string name;
    public string area;
    public int areaId;

    public int background;

    public List<string> spotNames;
    public List<int> npcIdList;
    public List<int> specialEventIdList;
    public List<int> normalEventIdList;

    public int preEventId;

    public Location()
    {
        npcIdList = new List<int>();
        specialEventIdList = new List<int>();
        spotNames = new List<string>();
        normalEventIdList = new List<int>();
    }
}
