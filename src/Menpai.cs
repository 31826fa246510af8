/*
 * Serializable record of a menpai: its location, the ids of its skills, titles, status events and
 * NPCs, and descriptive text. The constructor makes every list empty and sizes the arrays.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Menpai
{
    public int id;
    public int locationId;
    public string name;
    public string shortName;
    public string shortDescription;
    public string featureText;
    public string wugongFeatureText;

    public List<int> wugongIdList;
    public List<int> wugongReputList;
    public List<int> titleIdList;
    public List<int> statusEventIds;
    public List<int> npcList;
    public List<int> npcLevelList;

    /// <summary>
    /// statusMax pairs with statusValueArray at five entries each, and wugongMax with
    /// wugongValueArray at six.
    /// </summary>
    public int[] statusMax;
    public int[] wugongMax;

    public int[] statusValueArray;
    public int[] wugongValueArray;


    public Menpai()
    {
        wugongIdList = new List<int>();
        wugongReputList = new List<int>();
        titleIdList = new List<int>();
        statusEventIds = new List<int>();

        npcList = new List<int>();
        npcLevelList = new List<int>();

        statusMax = new int[5];
        wugongMax = new int[6];

        statusValueArray = new int[5];
        wugongValueArray = new int[6];
    }
}
