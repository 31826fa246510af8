/*
 * Loads location and ending records from two JSON text resources into static id-keyed
 * dictionaries, each filled on its first lookup. A location record becomes a Location whose NPC id
 * list is chosen from fixed tables by area id. An ending record yields only its content text.
 * getRandomLocation picks an id between 1 and the number of loaded locations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DatabaseLocation
{
    /// <summary>
    /// Both maps stay null until their own init method runs, so each resource is read on demand,
    /// independently of the other.
    /// </summary>
    private static Dictionary<int, LocationJson> locationMap = null;
    private static Dictionary<int, EndingJson> endingMap = null;

    public static void initLocationMap()
    {
        // Duplicate ids in the data overwrite earlier records because entries are assigned by
        // indexer.
        locationMap = new Dictionary<int, LocationJson>();
        string jsonString = Resources.Load<TextAsset>("locationData").text;
        LocationJson[] locations = JsonHelper.getJsonArray<LocationJson>(jsonString);
        for (int i = 0; i < locations.Length; i++)
        {
            locationMap[locations[i].id] = locations[i];
        }
    }

    public static void initEndingMap()
    {
        endingMap = new Dictionary<int, EndingJson>();
        string jsonString = Resources.Load<TextAsset>("endingData").text;
        EndingJson[] endings = JsonHelper.getJsonArray<EndingJson>(jsonString);
        for (int i = 0; i < endings.Length; i++)
        {
            endingMap[endings[i].id] = endings[i];
        }
    }

    public static Location LoadLocationFromId(int locationId)
    {
        if (locationMap == null)
        {
            initLocationMap();
        }
        // An unknown id throws KeyNotFoundException from the indexer.
        return parseJsonLocationToLocation(locationMap[locationId]);
    }

    public static string LoadEngingStringFromId(int edIndex)
    {
        if (endingMap == null)
        {
            initEndingMap();
        }
        // Ending lookups behave the same way: an unknown index throws.
        return parseJsonEndingToString(endingMap[edIndex]);
    }

    public static Location parseJsonLocationToLocation(LocationJson locationJson)
    {
        Location toReturn = new Location();
        toReturn.id = locationJson.id;
        toReturn.name = locationJson.name;
        toReturn.area = locationJson.area;
        toReturn.areaId = locationJson.areaId;
        toReturn.background = locationJson.background;
        // Area ids 1 to 6 each append a fixed NPC id list; for example, areaId 3 adds 1, 4, 7 and
        // 8. Any other area id leaves npcIdList as the constructor made it.
        switch (toReturn.areaId)
        {
            case 1:
                toReturn.npcIdList.AddRange(new int[] { 1, 2, 5, 6, 7, 10 });
                break;
            case 2:
                toReturn.npcIdList.AddRange(new int[] { 3, 4, 5, 7, 8, 9, 10 });
                break;
            case 3:
                toReturn.npcIdList.AddRange(new int[] { 1, 4, 7, 8 });
                break;
            case 4:
                toReturn.npcIdList.AddRange(new int[] { 1, 2, 3, 4, 5, 10, 12 });
                break;
            case 5:
                toReturn.npcIdList.AddRange(new int[] { 2, 3, 6, 9, 11, 12 });
                break;
            case 6:
                toReturn.npcIdList.AddRange(new int[] { 3, 6, 8, 9, 11 });
                break;
        }
        return toReturn;
    }

    public static string parseJsonEndingToString(EndingJson endingJson)
    {
        // Only the text is returned; the ending's id is dropped.
        return endingJson.content;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so total + 1 lets it pick ids 1 to total.
    /// </summary>
    public static Location getRandomLocation()
    {
        if (locationMap == null)
        {
            initLocationMap();
        }
        // The pick assumes ids run from 1 to Count with no gaps; with 5 records, Range(1, 6)
        // yields 1 to 5. With no records, Range(1, 1) returns 1, and the lookup then throws.
        int total = locationMap.Count;

        return parseJsonLocationToLocation(locationMap[UnityEngine.Random.Range(1, total + 1)]);
    }

    [Serializable]
    public class LocationJson
    {
        public int id;
        public string name;
        public string area;
        public int areaId;
        public int background;
    }

    [Serializable]
    public class EndingJson
    {
        public int id;
        public string content;
    }

    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // Wraps the raw array as { "array": [...] } because JsonUtility reads only objects at
            // the top level.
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
}
