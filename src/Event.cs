/*
 * Serializable data for a game event: its identity and display text, battle setup, rewards, links
 * to other event ids, conditions, and a pair of left and right choices. Each choice has its own
 * enemies, levels, conditions, rewards and result strings. Equality and hashing use only _eventId,
 * so two events with the same id count as equal in lists, dictionaries and hash sets whatever
 * their other fields hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static UtilityMethods;
using static Constants;

[System.Serializable]
public class Event {
    public enum Type { PVP = 6 }

    public int _eventId;
    public string _eventName = "发呆";
    public string _eventDisplayString = "发呆中。。。。。。";
    public int type;
    public bool _hasBattle;

    public List<Trophy> trophyList;
    public List<int> fightNPCIdList;
    public List<int> fightNPClevelList;

    public List<int> postEventIds;
    public List<int> preEventIds;
    public List<int> blockEventIds;

    public int playerStatus;
    public int enemyStatus;

    public string postEventStringSuccess = "战斗胜利";
    public string postEventStringFailure = "战斗失败，还请少侠回去练过再来";

    //需要的前置条件和其他信息
    //如果直接点击前往此地，需要设定shortName和nameCardString
    public string shortName = string.Empty;
    public string nameCardString = string.Empty;

    //--新增的左右战斗选择--
    public string leftChoice;
    public string rightChoice;

    public List<int> leftEnemies;
    public List<int> rightEnemies;

    public List<int> leftEnemiesLevels;
    public List<int> rightEnemiesLevels;

    //由选择进入的战斗后的提示
    public string leftSuccessString;
    public string rightSuccessString;

    public string leftFailString;
    public string rightFailString;

    //--新增的战斗选择--
    //事件本身的条件
    //如果不满足，必须会执行conditionFailedDisplayString的提示
    public List<Condition> conditions;
    public string conditionFailedDisplayString = "触发了这个事件，但貌似有什么条件没达到啊";

    //左右分拨后的条件
    public List<Condition> leftConditions;
    public List<Condition> rightConditions;

    //触发左右条件后的提示
    public string leftConditionSuccessString;
    public string rightConditionSuccessString;

    //未触发左右条件的提示
    public string leftConditionFailString;
    public string rightConditionFailString;

    //选择左右后的奖励
    public List<Trophy> leftTrophys;
    public List<Trophy> rightTrophys;

    public int openFightEventId;

    //记载体力消耗
    public int locationId = 1;
    public int staminaCost = 5;

    /// <summary>
    /// This constructor leaves every list field null, unlike the parameterless one, so lists must
    /// be assigned before anything is added to them.
    /// </summary>
    public Event(int eventId, string eventName, string eventDisplayString, bool hasBattle)
    {
        _eventId = eventId;
        _eventName = eventName;
        _eventDisplayString = eventDisplayString;
        _hasBattle = hasBattle;
    }

    /// <summary>
    /// Creates every list field empty and keeps the string and number field initializers; _eventId
    /// stays 0 until it is set.
    /// </summary>
    public Event()
    {
        trophyList = new List<Trophy>();
        fightNPCIdList = new List<int>();
        fightNPClevelList = new List<int>();

        postEventIds = new List<int>();
        preEventIds = new List<int>();
        blockEventIds = new List<int>();

        conditions = new List<Condition>();
        leftConditions = new List<Condition>();
        rightConditions = new List<Condition>();

        leftEnemies = new List<int>();
        rightEnemies = new List<int>();
        leftEnemiesLevels = new List<int>();
        rightEnemiesLevels = new List<int>();


        leftTrophys = new List<Trophy>();
        rightTrophys = new List<Trophy>();
    }

    public override bool Equals(System.Object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // A non-Event argument becomes null here, so comparing with any other type returns false.
        Event eventObj = obj as Event;
        if (eventObj == null)
        {
            return false;
        }

        // Forwards to the typed overload, so both paths compare ids in the same way.
        return Equals(eventObj);

    }

    public override int GetHashCode()
    {
        // Uses the id as the hash so that events Equals treats as equal always share a hash, as
        // hashed collections require.
        return _eventId;
    }

    public bool Equals(Event other)
    {
        if (other == null)
        {
            return false;
        }

        // Compares only ids; names, conditions and rewards play no part in equality.
        return (_eventId.Equals(other._eventId));
    }
}
