/*
 * Loads wugong records and wugong effect records from two text resources into separate static
 * caches keyed by id; each cache is filled on its first lookup. The wugong loaders pass a record
 * through parseJsonWugongToWugong, which copies the stats, takes a critical rate from a table by
 * type, and expands comma strings of defense rates, dodge rates, stat bonuses and equip bonuses.
 * Equip bonuses with ids below 200 are resolved into effect objects through
 * LoadWugongEffectFromId, so parsing a wugong can also fill the effect cache.
 * parseJsonEffectToEffect turns an effect record's comma strings into int arrays; DatabaseTitle
 * uses the same effect loader.
 */
using System.Collections.Generic;
using UnityEngine;
using static UtilityMethods;

public class DatabaseWugong {

    /// <summary>
    /// Null until initWugongMap runs; filled from "wugongData" with one entry per id, where a later
    /// duplicate id overwrites the earlier one.
    /// </summary>
    private static Dictionary<int, WugongJson> wugongMap;

    /// <summary>
    /// Filled separately from "wugongEffectData", so wugongs and effects can be loaded
    /// independently.
    /// </summary>
    private static Dictionary<int, WugongEffectJson> wugongEffectMap;

    /// <summary>
    /// These are indexed by wugong type, so type must be between 0 and 8. Only criticalRates is
    /// read.
    /// </summary>
    private static float[] perfectDefRates = { 0, 0.03f, 0.01f, 0.01f, 0.03f, 0.05f, 0, 0, 0 };
    /// <summary>
    /// For example, a wugong of type 3 gets a critical rate of 0.1. A type outside 0 to 8 throws
    /// IndexOutOfRangeException during parsing.
    /// </summary>
    private static float[] criticalRates = { 0, 0.05f, 0.08f, 0.1f, 0.05f, 0.05f, 0.08f, 0, 0 };

    public static void initWugongMap() {
        wugongMap = new Dictionary<int, WugongJson>();
		string jsonString = Resources.Load<TextAsset>("wugongData").text;
        WugongJson[] wugongs = JsonHelper.getJsonArray<WugongJson>(jsonString);

        for (int i = 0; i < wugongs.Length; i++)
        {
            wugongMap[wugongs[i].id] = wugongs[i];
        }
    }

    public static void initWugongEffectMap() {
        wugongEffectMap = new Dictionary<int, WugongEffectJson>();
        string jsonString = Resources.Load<TextAsset>("wugongEffectData").text;
        WugongEffectJson[] wugongEffects = JsonHelper.getJsonArray<WugongEffectJson>(jsonString);

        for (int i = 0; i < wugongEffects.Length; i++)
        {
            wugongEffectMap[wugongEffects[i].id] = wugongEffects[i];
        }
    }

    public static Wugong LoadWugongFromId(int wugongId) {
        Wugong wugong = new Wugong();
        wugong.id = 0;
        wugong.damage = 1;
        wugong.qi = 1;
        wugong.name = "花拳绣腿";

        if (wugongMap == null)
        {
            initWugongMap();
        }

        // An id missing from the map throws KeyNotFoundException from the indexer.
        wugong = parseJsonWugongToWugong(wugongMap[wugongId]);

        return wugong;
    }

    public static Wugong LoadWugongFromIdLevel(int wugongId, int level) {
        Wugong wugong = new Wugong();
        wugong.id = 0;
        wugong.damage = 1;
        wugong.qi = 1;
        wugong.name = "花拳绣腿";

        if (wugongMap == null)
        {
            initWugongMap();
        }

        wugong = parseJsonWugongToWugong(wugongMap[wugongId]);
        // Parsing does not set level, so this overload is the one that attaches a level to the
        // result.
        wugong.level = level;

        return wugong;
    }

    public static WugongEffect LoadWugongEffectFromId(int wugongEffectId)
    {
        WugongEffect wugongEffect = new WugongEffect();
        if (wugongEffectMap == null)
        {
            initWugongEffectMap();
        }

        // Each call parses the cached record into a new object, so callers that change level or
        // displayLevel do not affect other users of the same effect id.
        wugongEffect = parseJsonEffectToEffect(wugongEffectMap[wugongEffectId]);

        return wugongEffect;
    }

    public static Wugong parseJsonWugongToWugong(WugongJson wugongJson) {
        Wugong parsedWugong = new Wugong();
        //解析成Wugong里的各種值
        parsedWugong.id = wugongJson.id;
        parsedWugong.name = wugongJson.name;
        parsedWugong.type = wugongJson.type;
        parsedWugong.tier = wugongJson.tier;
        parsedWugong.path = wugongJson.path;
        // Types above 6 take their type number as their path, overriding the path stored in the
        // record.
        if (parsedWugong.type > 6)
        {
            parsedWugong.path = wugongJson.type; //路径就是类型本身啦
        }
        parsedWugong.description = wugongJson.description;
        parsedWugong.cd = wugongJson.cd;
        parsedWugong.mp = wugongJson.mp;
        parsedWugong.damage = wugongJson.damage;
        parsedWugong.qi = wugongJson.qi;
        parsedWugong.flyingSpeed = wugongJson.flyingSpeed;
        parsedWugong.rSpeed = wugongJson.rSpeed;

        parsedWugong.shenfaGrowth = wugongJson.shenfaGrowth;
        parsedWugong.hpGrowth = wugongJson.hpGrowth;
        parsedWugong.mpGrowth = wugongJson.mpGrowth;
        parsedWugong.hpUp = wugongJson.hpBase;
        parsedWugong.mpUp = wugongJson.mpBase;
        parsedWugong.mpGen = wugongJson.mpGen;

        // The critical rate comes from the type table, not from the record's own criticalRate
        // field.
        parsedWugong.criticalRate = criticalRates[wugongJson.type];

        parsedWugong.prefabId = wugongJson.prefabId;
        parsedWugong.effectName = wugongJson.effectName;

        parsedWugong.dmgFactorTier = wugongJson.dmgFactor;
        parsedWugong.qiStatus = wugongJson.qiStatus;
        parsedWugong.qiFactorTier = wugongJson.qiFactor;

        // Tier is 1-based here: tier 1 reads row 0 of the breakthrough limit table, and the first
        // value in that row becomes the starting breakthrough stage.
        parsedWugong.breakThroughStage = WugongUtils.wugongBreakthroughLimit[parsedWugong.tier - 1][0];

        string defRatesString = wugongJson.defRates;
        if (defRatesString != null
            && defRatesString.Length > 0)
        {
            // Values fill the wugong's existing defRates slots in order. For example, "5,10" sets
            // slot 0 to 5 and slot 1 to 10, and any entry that fails to parse becomes 0. More
            // entries than slots throws.
            string[] defRatesList = defRatesString.Split(',');

            for (int i = 0; i < defRatesList.Length; i++)
            {
                int rate = 0;
                int.TryParse(defRatesList[i], out rate);
                parsedWugong.defRates[i] = rate;
            }
        }

        string dodgeRatesString = wugongJson.dodgeRates;

        if (dodgeRatesString != null
            && dodgeRatesString.Length > 0)
        {
            // Parsed like defRates: entry i goes into dodgeRates slot i.
            string[] dodgeRatesList = dodgeRatesString.Split(',');

            for (int i = 0; i < dodgeRatesList.Length; i++)
            {
                int rate = 0;
                int.TryParse(dodgeRatesList[i], out rate);
                parsedWugong.dodgeRates[i] = rate;
            }
        }

        string statusBonusString = wugongJson.statusBonus;
        if (statusBonusString != null
            && statusBonusString.Length > 0)
        {
            // Entries are "type-value". An entry of "0" skips its slot so positions stay aligned;
            // for example, "0,3-20" leaves slot 0 untouched and gives slot 1 type 3 with value 20.
            // An entry without "-" throws when part 1 is read.
            string[] statusBonusPairs = statusBonusString.Split(',');

            for (int i = 0; i < statusBonusPairs.Length; i++)
            {
                string statusBonusPairString = statusBonusPairs[i];
                if (statusBonusPairString == "0")
                {
                    continue;
                }
                string[] statusBonusPair = statusBonusPairString.Split('-');
                int bonusType = 1;
                int.TryParse(statusBonusPair[0], out bonusType);
                parsedWugong.statusBonusType[i] = bonusType;

                int bonusValue = 0;
                int.TryParse(statusBonusPair[1], out bonusValue);
                parsedWugong.statusBonusValue[i] = bonusValue;

            }
        }

        string equipBonusString = wugongJson.equipBonus;
        if (equipBonusString != null && equipBonusString.Length > 0)
        {
            string[] equipBonusPairs = equipBonusString.Split(',');
            for (int i = 0; i < equipBonusPairs.Length; i++)
            {
                string equipBonusPairString = equipBonusPairs[i];
                if (equipBonusPairString == "0")
                {
                    continue;
                }
                // Unlike stat bonuses, the value part is optional. Without it, effectValue stays 1
                // and equipBonusValue[i] is left unwritten.
                string[] equipBonusPair = equipBonusPairString.Split('-');
                int effectId = 1;
                int.TryParse(equipBonusPair[0], out effectId);
                parsedWugong.equipBonusType[i] = effectId;

                int effectValue = 1;
                
                if (equipBonusPair.Length > 1)
                {
                    int.TryParse(equipBonusPair[1], out effectValue);
                    parsedWugong.equipBonusValue[i] = effectValue;
                }
                
                // For example, "0,105-2,30" skips slot 0. It adds effect 105 at level 2, unlocked
                // at wugong level 20, to staticEffect, and adds effect 30 at level 1, unlocked at
                // level 30, to skillEffect. Ids of 200 and above are kept only in equipBonusType
                // and equipBonusValue.
                if (effectId < 200)
                {
                    //只有ID小于200的才需要解析加到武功里面
                    //普通技能特效
                    WugongEffect effect = LoadWugongEffectFromId(effectId);
                    effect.level = effectValue;
                    effect.displayLevel = effectValue;
					// The slot position sets the unlock level in steps of 10, so slot 0 unlocks at
					// 10 and slot 2 at 30.
					effect.getWugongLevel = (i + 1) * 10;
                    if (effectId < 100)
                    {
                        //使用技能的特效如火焰等
                        parsedWugong.skillEffect.Add(effect);
                    }
                    else
                    {
                        //增幅性的特效，直接加到static list
                        parsedWugong.staticEffect.Add(effect);
                    }


                }
            }
        }

        return parsedWugong;
    }

    public static WugongEffect parseJsonEffectToEffect(WugongEffectJson wugongEffectJson)
    {
        WugongEffect parsedWugongEffect = new WugongEffect();

        //解析成WugongEffect里的各種值
        parsedWugongEffect.id = wugongEffectJson.id;
        parsedWugongEffect.name = wugongEffectJson.name;
        parsedWugongEffect.fullName = wugongEffectJson.fullName;
        parsedWugongEffect.type = wugongEffectJson.type;
        parsedWugongEffect.flyingEffectId = wugongEffectJson.flyingEffectId;
        parsedWugongEffect.description = wugongEffectJson.description;
        parsedWugongEffect.level = wugongEffectJson.level;
        // displayLevel starts equal to level; callers such as title and equip-bonus parsing
        // overwrite both afterwards.
        parsedWugongEffect.displayLevel = wugongEffectJson.level;
        parsedWugongEffect.maxLevel = wugongEffectJson.maxLevel;
        parsedWugongEffect.isPercent = wugongEffectJson.isPercent;
        parsedWugongEffect.isLate = wugongEffectJson.isLate;
        parsedWugongEffect.isDebuff = wugongEffectJson.isDebuff;
        parsedWugongEffect.buffName = wugongEffectJson.buffName;

        string valuesString = wugongEffectJson.values;
        if (valuesString != null
            && valuesString.Length > 0)
        {
            // For example, "10,20,x" becomes {10, 20, 0}, because text that fails to parse becomes
            // 0. An empty or null string leaves values unassigned here.
            string[] valueStringList = valuesString.Split(',');
            int[] parsedValues = new int[valueStringList.Length];

            for (int i = 0; i < valueStringList.Length; i++)
            {
                int value = 0;
                int.TryParse(valueStringList[i], out value);
                parsedValues[i] = value;
            }

            parsedWugongEffect.values = parsedValues;
        }

        string triggerChancesString = wugongEffectJson.triggerChance;
        if (triggerChancesString != null
            && triggerChancesString.Length > 0)
        {
            // Parsed the same way as values, into chances; the index of each chance follows its
            // position in the string.
            string[] triggerChanceList = triggerChancesString.Split(',');
            int[] parsedTriggerChances = new int[triggerChanceList.Length];

            for (int i = 0; i < triggerChanceList.Length; i++)
            {
                int chance = 0;
                int.TryParse(triggerChanceList[i], out chance);
                parsedTriggerChances[i] = chance;
            }

            parsedWugongEffect.chances = parsedTriggerChances;
        }

        // The record field is named buffDurations; this must match the JSON key for JsonUtility to
        // fill it.
        string buffDurationString = wugongEffectJson.buffDurations;
        if (buffDurationString != null
            && buffDurationString.Length > 0)
        {
            string[] buffDurationStringList = buffDurationString.Split(',');
            int[] parsedBuffDurations = new int[buffDurationStringList.Length];

            for (int i = 0; i < buffDurationStringList.Length; i++)
            {
                int duration = 0;
                int.TryParse(buffDurationStringList[i], out duration);
                parsedBuffDurations[i] = duration;
            }

            parsedWugongEffect.buffDurations = parsedBuffDurations;
        }

        return parsedWugongEffect;
    }

    //db封装一层，用于转发
    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            string new_json = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(new_json);
            return wrapper.array;
        }

        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }
    /// <summary>
    /// Field names must match the keys in the wugong resource, because JsonUtility binds fields by
    /// name.
    /// </summary>
    [System.Serializable]
    public class WugongJson {

        public int id;
        public string name;
        public int type;
        public int tier;
        public int path;
        public int cd;
        public int mp;
        public string effectId;
        public string description;

        public int hpGrowth;
        public int mpGrowth;
        public int hpBase;
        public int mpBase;
        public int mpGen;
        public float shenfaGrowth;

        public float criticalRate;

        public int speed;
        public int damage;
        public int qi;
        public int flyingSpeed;
        public int rSpeed;
        public float criticalDamage;

        /// <summary>
        /// Comma-separated integers, one per defense slot, expanded by parseJsonWugongToWugong.
        /// </summary>
        public string defRates;
        public string dodgeRates;

        public string statusBonus;
        /// <summary>
        /// Comma-separated "effectId-level" entries, or "0" for an empty slot. The position of each
        /// entry sets the wugong level at which its effect unlocks.
        /// </summary>
        public string equipBonus;
        //prefab info
        public int prefabId;
        public string effectName;

        //calculation
        public int dmgFactor = 1;
        public int qiStatus = 1;
        public int qiFactor = 1;
    }

    [System.Serializable]
    public class WugongEffectJson
    {
        public int id;
        public string name;
        public int type;
        public string fullName;
        public string description;
        public int flyingEffectId;
        public int level;
        public int getWugongLevel;
        public int maxLevel;
        public bool isPercent;
        public bool isLate;
        public string values;
        public string triggerChance;
        public bool isDebuff;
        public string buffName;
        public string buffDurations;
    }

}
