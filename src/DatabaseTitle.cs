/*
 * Loads title records from the "titleData" text resource into a static cache keyed by id, turns a
 * record into a Title, and works out which titles a player earns when a tracked value crosses a
 * threshold. LoadTitleJson fills the cache on first use through initTitleMap, then
 * parseJsonTitleToTitle copies the fields and expands the comma list of effect entries by loading
 * each effect through DatabaseWugong. getNewTitles compares an earlier copy of the player's values
 * with the current PlayerData. It maps both values to tiers with getStatusTier and, when the tier
 * rose, returns title ids for every tier from 0 up to the new one.
 */
using System.Collections.Generic;
using UnityEngine;
using static UtilsPlayer;

public class DatabaseTitle
{
    /// <summary>
    /// Stays null until initTitleMap runs; every lookup checks for null first, so the resource is
    /// read once per run unless initTitleMap is called again, which rebuilds the map from scratch.
    /// </summary>
    private static Dictionary<int, TitleJson> titleMap;

    public static void initTitleMap()
    {
        titleMap = new Dictionary<int, TitleJson>();
        // Resources.Load returns null when no asset of that name exists, so a missing resource
        // fails here on the .text access.
        string jsonString = Resources.Load<TextAsset>("titleData").text;
        // JsonUtility cannot parse a bare top-level array, so the helper wraps the text in an
        // object with an "array" field before parsing.
        TitleJson[] titles = JsonHelper.getJsonArray<TitleJson>(jsonString);

        for (int i = 0; i < titles.Length; i++)
        {
            // Assigning through the indexer lets a later record with a repeated id replace the
            // earlier one instead of throwing as Add would.
            titleMap[titles[i].id] = titles[i];
        }
    }

    /// <summary>
    /// Id 0 returns null, meaning no title. Any other id must exist in the map, or the indexer
    /// throws KeyNotFoundException.
    /// </summary>
    public static Title LoadTitleJson(int titleId)
    {
        if (titleMap == null)
        {
            initTitleMap();
        }

        if (titleId == 0)
        {
            return null;
        }

        return parseJsonTitleToTitle(titleMap[titleId]);
    }

    /// <summary>
    /// Builds a fresh Title on each call, with fresh effect objects, so callers can change the
    /// result without affecting the cached record.
    /// </summary>
    public static Title parseJsonTitleToTitle(TitleJson titleJson)
    {
        Title parsedTitle = new Title();

        //解析成Title里的各種值
        parsedTitle.id = titleJson.id;
        parsedTitle.name = titleJson.name;
        parsedTitle.type = titleJson.type;
        parsedTitle.description = titleJson.description;
        parsedTitle.gainText = titleJson.gainText;
        parsedTitle.effectDisplay = titleJson.effectDisplay;
        parsedTitle.colorTier = titleJson.colorTier;

        // The list is always created, so a title with no effect string gets an empty list rather
        // than null.
        parsedTitle.effectList = new List<WugongEffect>();
        string effectListString = titleJson.effectList;
        if (effectListString != null
            && effectListString.Length > 0)
        {
            // Entries are "id" or "id-level", separated by commas. For example, "12,30-3" gives
            // effect 12 at level 1 and effect 30 at level 3.
            string[] effectList = effectListString.Split(',');
            for (int i = 0; i < effectList.Length; i++)
            {
                string[] effectLevel = effectList[i].Split('-');
                if (effectLevel.Length == 1)
                {
                    int effectId = 1;
                    // int.TryParse sets the out value to 0 when the text is not a number, so the
                    // initial 1 does not survive text that fails to parse.
                    int.TryParse(effectLevel[0], out effectId);
                    WugongEffect effect = DatabaseWugong.LoadWugongEffectFromId(effectId);
                    // A bare id sets level to 1 but leaves displayLevel at the value loaded from
                    // the effect record.
                    effect.level = 1;

                    parsedTitle.effectList.Add(effect);
                }
                else if (effectLevel.Length > 1)
                {
                    int effectId = 1;
                    int.TryParse(effectLevel[0], out effectId);
                    WugongEffect effect = DatabaseWugong.LoadWugongEffectFromId(effectId);

                    int level = 1;
                    // Only the first two parts are read, so an entry such as "30-3-9" is treated
                    // as "30-3".
                    int.TryParse(effectLevel[1], out level);
                    effect.level = level;
                    effect.displayLevel = level;

                    parsedTitle.effectList.Add(effect);
                }
            }
        }
        return parsedTitle;
    }

    /// <summary>
    /// Returns an empty list when nothing new is earned. Only trophyType 0, 1 and 2 with the listed
    /// subtypes set a value to compare; every other combination falls through to the early return.
    /// </summary>
    public static List<int> getNewTitles(PlayerCopy playerCopy, PlayerData playerData, int trophyType, int trophySubtype)
    {

        List<int> newTitles = new List<int>();

        int[] statusTiers = new int[0];
        int[] menpaiRepTiers = new int[0];
        // -1 marks "no value chosen". Every player value read below is compared against it, so a
        // negative stored value also yields no titles.
        int oldValue = -1;
        int newValue = -1;
        int oldMenpaiRepValue = -1;
        int newMenpaiRepValue = -1;
        int[] titleIds = new int[0];
        int[] menpairTitleIds = new int[0];

        switch (trophyType)
        {
            case 0: //金钱
                oldValue = playerCopy.silver;
                newValue = playerData.silver;
                statusTiers = moneyTitleTiers;
                titleIds = moneyTitleIds;
                break;
            case 1: //威望
                Debug.Log("case 1");
                // Both reputation subtypes start from the general reputation thresholds; subtype 1
                // replaces them with the sect thresholds when the player has a sect.
                statusTiers = reputTitleTiers;
                switch (trophySubtype)
                {
                    case 0:
                        oldValue = playerCopy.reputation;
                        newValue = playerData.reputation;
                        titleIds = reputTitleIds;
                        // A menPaiIndex above 0 means the player belongs to a sect. The index is
                        // 1-based, so it is shifted down by one before it indexes the 8-entry
                        // order map.
                        if (playerData.menPaiIndex > 0)
                        {
                            //门派威望
                            oldMenpaiRepValue = playerCopy.menPaiRep;
                            newMenpaiRepValue = playerData.menPaiRep;
                            menpaiRepTiers = menpaiReputTitleTiers;

                            // Each sect owns a block of 8 consecutive title ids starting at 25.
                            // For example, menPaiIndex 1 maps to order 1, giving ids 33 to 40, and
                            // menPaiIndex 8 maps to order 0, giving ids 25 to 32.
                            int currentMenpaiTitleIndex = 25 + menpaiIndexToTitleOrderMap[playerData.menPaiIndex - 1] * 8;
                            menpairTitleIds = new int[8];
                            for (int i = 0; i < 8; i++)
                            {
                                menpairTitleIds[i] = currentMenpaiTitleIndex + i;
                            }
                        }
                        break;
                    // Subtype 1 compares sect reputation against the sect thresholds. When the
                    // player has no sect, oldValue stays -1 and no titles are returned.
                    case 1:
                        if (playerData.menPaiIndex > 0)
                        {
                            //门派威望
                            oldValue = playerCopy.menPaiRep;
                            newValue = playerData.menPaiRep;
                            statusTiers = menpaiReputTitleTiers;
                            int currentMenpaiTitleIndex = 25 + menpaiIndexToTitleOrderMap[playerData.menPaiIndex - 1] * 8;
                            titleIds = new int[8];
                            for (int i = 0; i < 8; i++)
                            {
                                titleIds[i] = currentMenpaiTitleIndex + i;
                            }
                        }
                        break;
                }
                break;
            case 2: //武功
                statusTiers = wugongTitleTiers;
                switch (trophySubtype)
                {
                    case 1:
                        oldValue = playerCopy.bili;
                        newValue = playerData.bili;
                        titleIds = biliTitleIds;
                        break;
                    case 2:
                        oldValue = playerCopy.qili;
                        newValue = playerData.qili;
                        titleIds = qiliTitleIds;
                        break;
                    case 3:
                        oldValue = playerCopy.gengu;
                        newValue = playerData.gengu;
                        titleIds = genguTitleIds;
                        break;
                    case 4:
                        oldValue = playerCopy.wuxing;
                        newValue = playerData.wuxing;
                        titleIds = wuxingTitleIds;
                        break;
                    case 5:
                        oldValue = playerCopy.shenfa;
                        newValue = playerData.shenfa;
                        titleIds = shenfaTitleIds;
                        break;
                    case 11: //拳掌
                        oldValue = playerCopy.quanzhang;
						newValue = playerData.quanzhang;
                        titleIds = quanzhangTitleIds;
                        break;
                    case 12: //指腿
						oldValue = playerCopy.zhitui;
						newValue = playerData.zhitui;
                        titleIds = zhituiTitleIds;
                        break;
                    case 13: //刀法
                        oldValue = playerCopy.daofa;
						newValue = playerData.daofa;
                        titleIds = daofaTitleIds;
                        break;
                    case 14: //剑法
						oldValue = playerCopy.jianfa;
						newValue = playerData.jianfa;
                        titleIds = jianfaTitleIds;
                        break;
                    case 15: //奇门
                        oldValue = playerCopy.qimen;
						newValue = playerData.qimen;
                        titleIds = qimenTitleIds;
                        break;
                    case 16: //暗器
                        oldValue = playerCopy.anqi;
						newValue = playerData.anqi;
                        titleIds = anqiTitleIds;
                        break;
                }
                break;
            case 3: //宏观
                break;
            case 4: //技能
                break;
            case 5: //武功满级
                break;
        }

        // Also stops here for trophy types 3, 4 and 5, and for subtype 1 when the player has no
        // sect.
        if (oldValue < 0) {
            return newTitles;
        }

        int oldValueTier = getStatusTier(oldValue, statusTiers);
        int newValueTier = getStatusTier(newValue, statusTiers);

        // The loop starts at tier 0, so titles for tiers already held are returned again. For
        // example, old tier 1 and new tier 3 return titleIds[0] through titleIds[3]. titleIds
        // needs at least newValueTier + 1 entries.
        if (newValueTier > oldValueTier)
        {
            for (int i = 0; i <= newValueTier; i++)
            {
                newTitles.Add(titleIds[i]);
            }
        }

        // Sect reputation is checked on its own only for subtype 0 with a sect. Its ids are
        // appended after the general reputation ids, so one call can return titles from both
        // lists.
        if (oldMenpaiRepValue >= 0)
        {
            int oldMenpaiRepTier = getStatusTier(oldMenpaiRepValue, menpaiRepTiers);
            int newMenpaiRepTier = getStatusTier(newMenpaiRepValue, menpaiRepTiers);

            if (newMenpaiRepTier > oldMenpaiRepTier)
			{
				for (int i = 0; i <= newMenpaiRepTier; i++)
				{
                    newTitles.Add(menpairTitleIds[i]);
				}
			}
        }



        return newTitles;
    }

    /// <summary>
    /// Maps a 0-based sect index to the position of that sect's 8-title block.
    /// </summary>
    private static int[] menpaiIndexToTitleOrderMap = {1, 5, 7, 6, 2, 4, 3, 0};
    /// <summary>
    /// Returns the index of the last threshold that value meets or exceeds, stopping at the first
    /// larger threshold, so tiers must be ascending. With {100, 500, 1000}, 600 gives 1, 1000 gives
    /// 2, and 50 or an empty array gives -1.
    /// </summary>
    public static int getStatusTier(int value, int[] tiers){

        int returnTier = -1;
        for(int i = 0; i < tiers.Length; i++) {
            if (value < tiers[i]) {
                break;
            } else {
                returnTier = i;
            }
        }
        return returnTier;
  }

    //db封装一层，用于转发
    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // The field name "array" must match the Wrapper field below, because JsonUtility binds
            // by name.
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
    /// Field names must match the keys in the title resource, because JsonUtility fills fields by
    /// name.
    /// </summary>
    [System.Serializable]
    public class TitleJson
    {

        public int id;
        public string name;
        public int type;
        public int colorTier;
        public string effectDisplay;
        public string description;
        /// <summary>
        /// Comma-separated "id" or "id-level" entries that parseJsonTitleToTitle expands into
        /// effects.
        /// </summary>
        public string effectList;
        public string gainText;
    }
}
