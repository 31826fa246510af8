/*
 * Turns item records from a bundled JSON text resource into Item objects. A static dictionary
 * keyed by id is filled on the first lookup and reused by later ones, and each lookup builds a
 * fresh Item from the stored record. The nested JsonHelper wraps the raw JSON array so JsonUtility
 * can read it. Effect strings are resolved into WugongEffect objects through DatabaseWugong.
 * GetAllProducts walks the whole map and returns the items that carry a product id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DatabaseItem : MonoBehaviour
{
    /// <summary>
    /// Stays null until initItemMap runs; the load methods test for null to load the data on
    /// demand.
    /// </summary>
    private static Dictionary<int, ItemJson> itemMap = null;

    public static string[] lootBoxTierName = { "铜", "铁", "钢", "银", "金", "玉" };

    public static void initItemMap()
    {
        // A new map replaces any earlier one, and assigning by indexer lets a later record with
        // the same id overwrite an earlier one.
        itemMap = new Dictionary<int, ItemJson>();
        // Resources.Load returns null when the asset is absent, so reading .text then throws.
        string jsonString = Resources.Load<TextAsset>("itemData").text;
        ItemJson[] items = JsonHelper.getJsonArray<ItemJson>(jsonString);
        for (int i = 0; i < items.Length; i++)
        {
            itemMap[items[i].id] = items[i];
        }
    }

    public static Item LoadItemFromId(int id)
    {
        if (itemMap == null)
        {
            initItemMap();
        }
        // The dictionary indexer throws KeyNotFoundException for an id with no record.
        return parseJsonItemToItem(itemMap[id]);
    }

    public static Item LoadItemFromIdNumber(int id, int number)
    {
        if (itemMap == null)
        {
            initItemMap();
        }
        Item toReturn = parseJsonItemToItem(itemMap[id]);
        // Overrides the count of 1 that parseJsonItemToItem sets.
        toReturn.number = number;
        return toReturn;
    }

    public static Item parseJsonItemToItem(ItemJson itemJson)
    {
        Item toReturn = new Item();
        toReturn.id = itemJson.id;
        toReturn.name = itemJson.name;
        // Example: pid "3" gives productId "product_3", while an empty pid gives an empty
        // productId.
        toReturn.productId = (itemJson.pid.Length == 0) ? string.Empty : "product_" + itemJson.pid;
        toReturn.type = itemJson.type;
        toReturn.tier = itemJson.tier;
        toReturn.subType = itemJson.subType;
        toReturn.description = itemJson.description;
        toReturn.subName = itemJson.subName;
        toReturn.statusString = itemJson.statusString;
        toReturn.exp = itemJson.exp;
        toReturn.expFactor = itemJson.expFactor;
        toReturn.goldPrice = itemJson.goldPrice;
        toReturn.cashPrice = itemJson.cashPrice;
        toReturn.price = itemJson.price;
        // The JSON isBlackMarket value is not copied, so every parsed item starts with false.
        toReturn.isBlackMarket = false;
        toReturn.imagePrefabName = itemJson.imagePrefabName;
        toReturn.number = 1;
        // Effects are comma-separated entries, each "id" or "id-level"; "12-3,7" gives effect 12
        // at level 3 and effect 7 at level 1.
        string effectString = itemJson.effects;
        if (effectString != null && effectString.Length > 0)
        {
            string[] effectStrings = effectString.Split(',');
            for (int i = 0; i < effectStrings.Length; i++)
            {
                string[] effectIdLevelStrings = effectStrings[i].Split('-');
                if (effectIdLevelStrings.Length == 1)
                {
                    int id = 1;
                    // TryParse writes 0 on failure, so an unparsable id becomes 0 rather than the
                    // initial 1.
                    int.TryParse(effectIdLevelStrings[0], out id);
                    WugongEffect newEffect = DatabaseWugong.LoadWugongEffectFromId(id);
                    newEffect.level = 1;
                    newEffect.displayLevel = newEffect.level;
                    toReturn.effects.Add(newEffect);
                }
                else if (effectIdLevelStrings.Length > 1)
                {
                    int id = 1;
                    int.TryParse(effectIdLevelStrings[0], out id);
                    WugongEffect newEffect = DatabaseWugong.LoadWugongEffectFromId(id);
                    int level = 1;
                    // An unparsable level likewise becomes 0; any dash parts after the second are
                    // ignored.
                    int.TryParse(effectIdLevelStrings[1], out level);
                    newEffect.level = level;
                    newEffect.displayLevel = level;
                    toReturn.effects.Add(newEffect);
                }
            }
        }
        return toReturn;
    }

    [System.Serializable]
    public class ItemJson
    {
        public int id;
        public string name;
        public string description;
        public string pid;
        public int tier;
        public string subName;
        public string statusString;
        public int type;
        public int subType;
        public int exp;
        public float expFactor;
        public int goldPrice;
        public float cashPrice;
        public int price;
        public bool isBlackMarket;

        public string effects;
        public string imagePrefabName;
    }

    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // JsonUtility cannot read a top-level array, so "[...]" becomes "{ \"array\": [...]}"
            // and the array is read from the wrapper's field.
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


    public static List<Item> GetAllProducts()
    {
        List<Item> toReturn = new List<Item>();
        // Unlike the single-item loaders, this also reloads when the map exists but holds no
        // records.
        if (itemMap == null || itemMap.Count == 0)
        {
            initItemMap();
        }
        foreach (KeyValuePair<int, ItemJson> kvp in itemMap)
        {
            // Records with an empty pid are skipped; each match is rebuilt through LoadItemFromId
            // as a new Item.
            if (itemMap[kvp.Key].pid.Length > 0)
            {
                toReturn.Add(LoadItemFromId(kvp.Key));
            }
        }
        return toReturn;
    }
}
