/*
 * Loads task groups, tasks and loot boxes from three JSON text resources into static id-keyed
 * dictionaries, each filled on its first lookup. Each Load method turns one stored record into a
 * new game object by copying its fields one for one. LoadTaskFromId returns null for a missing id,
 * while the group and loot-box lookups throw.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DatabaseTask
{
    /// <summary>
    /// Each map stays null until its own init method runs, so each resource is read only when first
    /// needed.
    /// </summary>
    private static Dictionary<int, TaskGroupJson> taskGroupMap = null;
    private static Dictionary<int, TaskJson> taskMap = null;
    private static Dictionary<int, LootBoxJson> lootBoxMap = null;

    public static void initTaskGroupMap()
    {
        // Records are assigned by indexer, so a repeated id replaces the earlier record.
        taskGroupMap = new Dictionary<int, TaskGroupJson>();
        string jsonString = Resources.Load<TextAsset>("taskGroupData").text;
        TaskGroupJson[] taskGroups = JsonHelper.getJsonArray<TaskGroupJson>(jsonString);
        for (int i = 0; i < taskGroups.Length; i++)
        {
            taskGroupMap[taskGroups[i].id] = taskGroups[i];
        }
    }

    public static void initTaskMap()
    {
        taskMap = new Dictionary<int, TaskJson>();
        string jsonString = Resources.Load<TextAsset>("taskData").text;
        TaskJson[] tasks = JsonHelper.getJsonArray<TaskJson>(jsonString);
        for (int i = 0; i < tasks.Length; i++)
        {
            taskMap[tasks[i].id] = tasks[i];
        }
    }

    public static void initLootBoxMap()
    {
        lootBoxMap = new Dictionary<int, LootBoxJson>();
        string jsonString = Resources.Load<TextAsset>("lootBoxData").text;
        LootBoxJson[] lootBoxes = JsonHelper.getJsonArray<LootBoxJson>(jsonString);
        for (int i = 0; i < lootBoxes.Length; i++)
        {
            lootBoxMap[lootBoxes[i].id] = lootBoxes[i];
        }
    }

    public static TaskGroup LoadTaskGroupFromId(int taskGroupId)
    {
        if (taskGroupMap == null)
        {
            initTaskGroupMap();
        }
        // An unknown group id throws KeyNotFoundException.
        return parseJsonGroupToObject(taskGroupMap[taskGroupId]);
    }

    public static TaskGroup parseJsonGroupToObject(TaskGroupJson json)
    {
        // Only the id and name are carried over to the TaskGroup.
        TaskGroup toReturn = new TaskGroup()
        {
            id = json.id,
            name = json.name
        };
        return toReturn;
    }

    public static Task LoadTaskFromId(int taskId)
    {
        if (taskMap == null)
        {
            initTaskMap();
        }
        // Callers must handle null for an unknown task id.
        if (!taskMap.ContainsKey(taskId))
        {
            return null;
        }
        return parseJsonTaskToObject(taskMap[taskId]);
    }

    public static Task parseJsonTaskToObject(TaskJson json)
    {
        // currentValue and progress come from the data, so a newly loaded task starts with
        // whatever values the resource holds.
        Task toReturn = new Task()
        {
            id = json.id,
            name = json.name,
            currentValue = json.currentValue,
            targetValue = json.targetValue,
            group = json.group,
            rewards = json.rewards,
            rewardType = json.rewardType,
            description = json.description,
            progress = json.progress
        };
        return toReturn;
    }

    public static LootBox LoadLootBoxFromId(int boxId)
    {
        if (lootBoxMap == null)
        {
            initLootBoxMap();
        }
        // An unknown box id throws KeyNotFoundException rather than returning null.
        return parseJsonLootBoxToObject(lootBoxMap[boxId]);
    }

    public static LootBox parseJsonLootBoxToObject(LootBoxJson json)
    {
        // possibleTrophys is kept as the raw string; it is not split or parsed here.
        LootBox toReturn = new LootBox()
        {
            id = json.id,
            name = json.name,
            tier = json.tier,
            possibleTrophys = json.possibleTrophys,
            valueRange = json.valueRange
        };
        return toReturn;
    }

    [Serializable]
    public class TaskGroupJson
    {
        public int id;
        public string name;
    }

    [Serializable]
    public class TaskJson
    {
        public int id;
        public int group;
        public string name;
        public string description;
        public int currentValue;
        public int rewards;
        public int rewardType;
        public int targetValue;
        public int progress;
    }

    [Serializable]
    public class LootBoxJson
    {
        public int id;
        public string name;
        public int tier;
        public string possibleTrophys;
        public int valueRange;
    }

    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // JsonUtility parses only objects at the top level, so the raw array is wrapped under
            // an "array" field and read back from the wrapper.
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
