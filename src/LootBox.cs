/*
 * Plain data record for a loot box, with its possible trophies held as one string.
 */
using UnityEngine;

public class LootBox
{
    public int id;
    public string name;
    public int tier;
    public string possibleTrophys;
    public int valueRange;

    public LootBox()
    {

    }
}
