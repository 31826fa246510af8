/*
 * Serializable shape of one leaderboard entry, filled by JsonUtility when BoardData's topList is
 * parsed.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class BoardCharJson
{
    public string charId;
    public string name;
    public bool genderF;
    public int menpai;
    public int strength;
    public int silver;
    public int reput;
    public int headIndex;
    public int[] nickNames;
}
