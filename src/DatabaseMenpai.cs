/*
 * Builds Menpai objects and menpai Event objects from two JSON text resources, each cached in a
 * static id-keyed dictionary that is filled on its first lookup. getMenpaiById and
 * getMenpaiEventById forward to the Load methods, which return null for unknown ids instead of
 * throwing. Menpai parsing expands delimited strings into parallel wugong id and tier lists and
 * into indexed status and wugong maximum slots. Event parsing splits semicolon-separated trophy
 * groups into Trophy objects for the left and right choices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DatabaseMenpai
{
    /// <summary>
    /// Both maps stay null until their init method runs; each Load method tests for null before
    /// reading.
    /// </summary>
    private static Dictionary<int, MenpaiJson> menpaiMap = null;
    private static Dictionary<int, MenpaiEventJson> menpaiEventMap = null;

    public static void initMenapiMap()
    {
        // Entries are assigned by indexer, so a later record with a repeated id replaces the
        // earlier one.
        menpaiMap = new Dictionary<int, MenpaiJson>();
        string jsonString = Resources.Load<TextAsset>("menpaiData").text;
        MenpaiJson[] menpais = JsonHelper.getJsonArray<MenpaiJson>(jsonString);

        for (int i = 0; i < menpais.Length; i++)
        {
            menpaiMap[menpais[i].id] = menpais[i];
        }
    }

    public static void initMenapiEventMap()
    {
        menpaiEventMap = new Dictionary<int, MenpaiEventJson>();
        string jsonString = Resources.Load<TextAsset>("menpaiEventsData").text;
        MenpaiEventJson[] menpailEvents = JsonHelper.getJsonArray<MenpaiEventJson>(jsonString);

        for (int i = 0; i < menpailEvents.Length; i++)
        {
            menpaiEventMap[menpailEvents[i].id] = menpailEvents[i];
        }
    }

    public static Menpai getMenpaiById(int menpaiId)
    {
        // Pass-through to LoadMenpaiJson, so it can return null as well.
        return DatabaseMenpai.LoadMenpaiJson(menpaiId);
    }

    public static Event getMenpaiEventById(int menpaiEventId)
    {
        return DatabaseMenpai.LoadMenpaiEventJson(menpaiEventId);
    }

    public static Menpai LoadMenpaiJson(int menpaiId)
    {
        if (menpaiMap == null)
        {
            initMenapiMap();
        }

        // Callers must handle null here, unlike the item, location and NPC lookups, which throw on
        // a missing id.
        if (!menpaiMap.ContainsKey(menpaiId))
        {
            return null;
        }
        return parseJsonMenpaiToMenpai(menpaiMap[menpaiId]);
    }

    public static Event LoadMenpaiEventJson(int menpaiEventId)
    {
        if (menpaiEventMap == null)
        {
            initMenapiEventMap();
        }

        // Unknown event ids likewise return null.
        if (!menpaiEventMap.ContainsKey(menpaiEventId))
        {
            return null;
        }
        return parseJsonMenpaiEventToMenpaiEvent(menpaiEventMap[menpaiEventId]);
    }

    public static Menpai parseJsonMenpaiToMenpai(MenpaiJson menpaiJsonObj)
    {
        Menpai toReturn = new Menpai();
        toReturn.id = menpaiJsonObj.id;
        toReturn.locationId = menpaiJsonObj.locationId;
        toReturn.name = menpaiJsonObj.name;
        toReturn.shortName = menpaiJsonObj.shortName;
        toReturn.shortDescription = menpaiJsonObj.shortDescription;
        toReturn.featureText = menpaiJsonObj.featureText;
        toReturn.wugongFeatureText = menpaiJsonObj.wugongFeatureText;
        // wugongList holds comma-separated "id" or "id-tier" entries; "4-2,9" gives wugongIdList
        // [4, 9] and wugongReputList [2, 0]. The two lists grow together, so index i refers to the
        // same wugong in both.
        string wugongString = menpaiJsonObj.wugongList;
        if (wugongString != null && wugongString.Length > 0)
        {
            string[] wugongArray = wugongString.Split(',');
            if (wugongArray.Length > 0)
            {
                for (int i = 0; i < wugongArray.Length; i++)
                {
                    string[] wugongData = wugongArray[i].Split('-');
                    int wugongId = 1;
                    // An entry with three or more dash parts matches neither branch and adds to
                    // neither list.
                    if (wugongData.Length == 1)
                    {
                        // TryParse writes 0 on failure, so an unparsable id is stored as 0, not 1.
                        int.TryParse(wugongData[0], out wugongId);
                        toReturn.wugongIdList.Add(wugongId);
                        toReturn.wugongReputList.Add(0);
                    }
                    else if (wugongData.Length == 2)
                    {
                        int.TryParse(wugongData[0], out wugongId);
                        int wugongTier = 0;
                        int.TryParse(wugongData[1], out wugongTier);
                        toReturn.wugongIdList.Add(wugongId);
                        toReturn.wugongReputList.Add(wugongTier);
                    }
                }
            }
        }

        // Each comma-separated value is written by position into statusMax; "100,80" sets slots 0
        // and 1. The string must not hold more values than statusMax has slots, or the write goes
        // out of range.
        string statusString = menpaiJsonObj.statusMax;
        if (statusString != null && statusString.Length > 0)
        {
            string[] statusArray = statusString.Split(',');
            if (statusArray.Length > 0)
            {
                for (int i = 0; i < statusArray.Length; i++)
                {
                    int statusMax = 0;
                    // A value that does not parse is stored as 0.
                    int.TryParse(statusArray[i], out statusMax);
                    toReturn.statusMax[i] = statusMax;
                }
            }
        }
        // wugongMax is filled the same way, one slot per comma-separated level.
        string wugongLevelString = menpaiJsonObj.wugongMax;
        if (wugongLevelString != null && wugongLevelString.Length > 0)
        {
            string[] wugongLevelArray = wugongLevelString.Split(',');
            if (wugongLevelArray.Length > 0)
            {
                for (int i = 0; i < wugongLevelArray.Length; i++)
                {
                    int wugongLevel = 0;
                    int.TryParse(wugongLevelArray[i], out wugongLevel);
                    toReturn.wugongMax[i] = wugongLevel;
                }
            }
        }

        return toReturn;
    }

    public static Event parseJsonMenpaiEventToMenpaiEvent(MenpaiEventJson eventJsonObject)
    {
        Event toReturn = new Event();
        // The JSON id and name go into the event's _eventId and _eventName fields.
        toReturn._eventId = eventJsonObject.id;
        toReturn.type = eventJsonObject.type;
        toReturn._eventName = eventJsonObject.name;
        toReturn.leftChoice = eventJsonObject.leftChoice;
        toReturn.rightChoice = eventJsonObject.rightChoice;
        toReturn.leftConditionSuccessString = eventJsonObject.leftConditionSuccessString;
        toReturn.rightConditionSuccessString = eventJsonObject.rightConditionSuccessString;
        // Trophy groups are separated by ';' and each holds "id,type,value,title"; "3,2,50,x"
        // becomes Trophy(3, 2, 50, "x"). A group with fewer than four fields throws on indexing,
        // and fields after the fourth are ignored.
        string leftTrophysString = eventJsonObject.leftTrophys;
        if (leftTrophysString != null && leftTrophysString.Length > 0)
        {
            string[] trophyGroups = leftTrophysString.Split(';');
            for (int i = 0; i < trophyGroups.Length; i++)
            {
                string[] trophyFields = trophyGroups[i].Split(',');
                int id = 0;
                int.TryParse(trophyFields[0], out id);
                int type = 0;
                int.TryParse(trophyFields[1], out type);
                int value = 0;
                int.TryParse(trophyFields[2], out value);
                // The title is taken as written, so it cannot itself contain a comma.
                string title = trophyFields[3];
                Trophy trophy = new Trophy(id, type, value, title);
                toReturn.leftTrophys.Add(trophy);
            }
        }

        // The right-hand trophies follow the same format and rules, filling rightTrophys.
        string rightTrophysString = eventJsonObject.rightTrophys;
        if (rightTrophysString != null && rightTrophysString.Length > 0)
        {
            string[] trophyGroups = rightTrophysString.Split(';');
            for (int i = 0; i < trophyGroups.Length; i++)
            {
                string[] trophyFields = trophyGroups[i].Split(',');
                int id = 0;
                int.TryParse(trophyFields[0], out id);
                int type = 0;
                int.TryParse(trophyFields[1], out type);
                int value = 0;
                int.TryParse(trophyFields[2], out value);
                string title = trophyFields[3];
                Trophy trophy = new Trophy(id, type, value, title);
                toReturn.rightTrophys.Add(trophy);
            }
        }

        return toReturn;
    }

    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // JsonUtility parses only objects at the top level, so the array is wrapped under an
            // "array" field and read back from the wrapper.
            string newJson = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.array;
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }

    /// <summary>
    /// JsonUtility fills these fields by matching names to JSON keys; keys missing from a record
    /// leave the default value.
    /// </summary>
    [Serializable]
    public class MenpaiJson
    {
        public int id;
        public int locationId;
        public string name;
        public string shortName;
        public string shortDescription;
        public string featureText;
        public string wugongFeatureText;
        public string wugongList;
        public string titleList;
        public string statusEvents;
        public string npcList;
        public string npcLevelList;
        public string statusMax;
        public string wugongMax;
    }

    [Serializable]
    public class MenpaiEventJson
    {
        public int id;
        public int type;
        public string name;
        public string displayString;
        public string leftChoice;
        public string rightChoice;
        public string leftConditionSuccessString;
        public string rightConditionSuccessString;
        public string leftTrophys;
        public string rightTrophys;
    }
}
