/*
 * Request shapes for sending a character to the server. CreateCharJson carries the account id,
 * session token and overwrite flag around a GameCharacterJson, which holds the player's stats,
 * equipped skills and PvP score fields. Both are plain serializable fields for JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class CreateCharJson
{
    public string id;
    public string token;
    public bool overwrite;
    public GameCharacterJson gameCharacter;
}

[Serializable]
public class GameCharacterJson
{
    public string charName;
    public bool genderF;
    public int headIndex;
    public int strength;
    public int menpai;
    public int silver;
    public int reputation;
    public int hp;//储血
    public int mp;

    public int bili;
    public int qili;
    public int gengu;
    public int shenfa;
    public int wuxing;

    public int quanzhang;
    public int zhitui;
    public int daofa;
    public int jianfa;
    public int qimen;
    public int anqi;

    public int currentNeiId;
    public int currentNeiTier;
    public int currentNeiLevel;
    public int currentQingId;
    public int currentQingTier;
    public int currentQingLevel;
    /// <summary>
    /// The three equipped-skill arrays are parallel: index i of each describes the same skill.
    /// </summary>
    public int[] equippedSkillIds;
    public int[] equippedSkillTiers;
    public int[] equippedSkillLevels;
    
    public long lastPvPDate;
    public int todayScoreTier;
    public int yesterdayScoreTier;
    
    public int todayHighScore;
    public List<int> currentSessionScores;
    public int currentWinStreak;

}
