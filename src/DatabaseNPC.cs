/*
 * Builds NPC objects from a JSON text resource cached in a static id-keyed dictionary that is
 * filled on the first lookup. parseJsonNPCToNPC copies the record's stats and raw skill strings
 * onto the NPC. updateNPCWugongs then turns those strings into Wugong objects through
 * DatabaseWugong, each set to the requested level. Because updateNPCWugongs reads only the strings
 * stored on the NPC, it can be called again with another level to rebuild the skills. Entries
 * written "id-minLevel" are included only when the level reaches that minimum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DatabaseNPC
{
    /// <summary>
    /// Stays null until initNPCMap runs; LoadNPCFromId tests for null before each read.
    /// </summary>
    private static Dictionary<int, NPCJson> npcMap = null;

    /// <summary>
    /// Six friendship tier labels, indexed by tier from 0 to 5.
    /// </summary>
    public static string[] friendshipTierNames = { "一面之缘", "关系平平", "声气相投", "视为知己", "两肋插刀", "至死不渝" };

    public static void initNPCMap()
    {
        npcMap = new Dictionary<int, NPCJson>();
        string jsonString = Resources.Load<TextAsset>("npcData").text;
        NPCJson[] npcs = JsonHelper.getJsonArray<NPCJson>(jsonString);
        for (int i = 0; i < npcs.Length; i++)
        {
            // A repeated id overwrites the earlier record because entries are assigned by indexer.
            npcMap[npcs[i].id] = npcs[i];
        }
    }

    public static NPC LoadNPCFromId(int npcId, int level)
    {
        if (npcMap == null)
        {
            initNPCMap();
        }
        // An unknown npcId throws KeyNotFoundException; level is passed through unchanged to the
        // parser.
        return parseJsonNPCToNPC(npcMap[npcId], level);
    }

    public static NPC parseJsonNPCToNPC(NPCJson npcJson, int level)
    {
        NPC toReturn = new NPC();

        toReturn.id = npcJson.id;
        toReturn.name = npcJson.name;
        toReturn.level = level;
        toReturn.description = npcJson.description;
        toReturn.friendable = npcJson.friendable;

        toReturn.isGenderF = npcJson.isGenderF;
        toReturn.hp = npcJson.hp;
        toReturn.mp = npcJson.mp;
        toReturn.bili = npcJson.bili;
        toReturn.gengu = npcJson.gengu;
        toReturn.qili = npcJson.qili;
        toReturn.wuxing = npcJson.wuxing;
        toReturn.shenfa = npcJson.shenfa;
        toReturn.quanzhang = npcJson.quanzhang;
        toReturn.zhitui = npcJson.zhitui;
        toReturn.jianfa = npcJson.jianfa;
        toReturn.daofa = npcJson.daofa;
        toReturn.qimen = npcJson.qimen;
        toReturn.anqi = npcJson.anqi;
        toReturn.imageId = npcJson.imageId;
        // The raw skill strings are kept on the NPC so updateNPCWugongs can rebuild the skills
        // later.
        toReturn.wugongsString = npcJson.wugongList;
        toReturn.neigongsString = npcJson.neigongData;
        toReturn.qinggongsString = npcJson.qinggongData;
        toReturn.supportsString = npcJson.supportWugongs;
        // This call must come after the string fields above are set, because it reads them from
        // the NPC.
        updateNPCWugongs(toReturn, level);
        return toReturn;
    }

    /// <summary>
    /// wugongList is rebuilt from scratch on each call. neigong, qinggong and supportWugong are
    /// assigned only when an entry qualifies, so an earlier value stays if none does.
    /// </summary>
    public static void updateNPCWugongs(NPC npc, int level)
    {
        List<Wugong> wugongList = new List<Wugong>();
        string wugongString = npc.wugongsString;
        // The wugong string has a base section and an optional override section separated by ',';
        // entries inside each are separated by '/'. At level 12, "1/2-10/3,7" gives base [1, 2,
        // 3], because 10 <= 12. The override "7" then replaces the last slot, giving [1, 2, 7].
        string[] allSectsWugongStrings = wugongString.Split(',');
        if (allSectsWugongStrings != null && allSectsWugongStrings.Length > 0)
        {
            string[] sectWugongStrings = allSectsWugongStrings[0].Split('/');
            for (int i = 0; i < sectWugongStrings.Length; i++)
            {
                string[] idLevelString = sectWugongStrings[i].Split('-');
                // An entry with three or more dash parts is skipped.
                if (idLevelString.Length == 1)
                {
                    int id = 1;
                    int.TryParse(idLevelString[0], out id);
                    Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                    wugong.level = level;
                    wugongList.Add(wugong);
                }
                else if (idLevelString.Length == 2)
                {
                    // TryParse writes 0 on failure, so an unparsable minimum level lets the entry
                    // qualify at any level of 0 or more.
                    int levelLimit = 100;
                    int.TryParse(idLevelString[1], out levelLimit);
                    if (levelLimit <= level)
                    {
                        int id = 1;
                        int.TryParse(idLevelString[0], out id);
                        Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                        wugong.level = level;
                        wugongList.Add(wugong);
                    }
                }
            }


            // Overrides apply only when there are exactly two sections; a string with three or
            // more sections skips every override.
            if (allSectsWugongStrings.Length == 2)
            {
                string[] npcSectWugongStrings = allSectsWugongStrings[1].Split('/');
                if (npcSectWugongStrings.Length > 0)
                {
                    for (int i = 0; i < npcSectWugongStrings.Length; i++)
                    {
                        string[] idLevelString = npcSectWugongStrings[i].Split('-');
                        if (idLevelString.Length == 1)
                        {
                            int id = 1;
                            int.TryParse(idLevelString[0], out id);
                            Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                            wugong.level = level;
                            // The i-th override targets slot Count-1-i, counting back from the
                            // end, and is dropped when that slot would be negative. With Count 2,
                            // an override at i = 2 is ignored.
                            if (wugongList.Count - i > 0)
                            {
                                wugongList[wugongList.Count - 1 - i] = wugong;
                            }
                        }
                        else if (idLevelString.Length == 2)
                        {
                            int levelLimit = 100;
                            int.TryParse(idLevelString[1], out levelLimit);
                            if (levelLimit <= level)
                            {
                                int id = 1;
                                int.TryParse(idLevelString[0], out id);
                                Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                                wugong.level = level;
                                if (wugongList.Count - i > 0)
                                {
                                    // i counts every override entry, including ones rejected by
                                    // level, so a rejected entry still uses up its slot position.
                                    wugongList[wugongList.Count - 1 - i] = wugong;
                                }
                            }
                        }
                    }
                }
            }
        }
        npc.wugongList = wugongList;

        // Each qualifying comma-separated entry overwrites npc.neigong, so the last one wins. At
        // level 15, "5,8-20" keeps 5, because 8 needs level 20. Empty entries, such as from an
        // empty string, are skipped.
        string neigongString = npc.neigongsString;
        string[] npcNeigongArray = neigongString.Split(',');
        for (int i = 0; i < npcNeigongArray.Length; i++)
        {
            if (npcNeigongArray[i] != null && npcNeigongArray[i].Length > 0)
            {
                string[] idLevelString = npcNeigongArray[i].Split('-');
                if (idLevelString.Length == 1)
                {
                    int id = 1;
                    int.TryParse(idLevelString[0], out id);
                    Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                    wugong.level = level;
                    npc.neigong = wugong;
                }
                else if (idLevelString.Length == 2)
                {
                    int levelLimit = 100;
                    int.TryParse(idLevelString[1], out levelLimit);
                    if (levelLimit <= level)
                    {
                        int id = 1;
                        int.TryParse(idLevelString[0], out id);
                        Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                        wugong.level = level;
                        npc.neigong = wugong;
                    }
                }
            }
        }
        // The same rule applies to qinggong: empty entries are skipped and the last qualifying
        // entry wins.
        string qinggongString = npc.qinggongsString;
        string[] npcQinggonArray = qinggongString.Split(',');
        for (int i = 0; i < npcQinggonArray.Length; i++)
        {
            if (npcQinggonArray[i] != null && npcQinggonArray[i].Length > 0)
            {
                string[] idLevelString = npcQinggonArray[i].Split('-');
                if (idLevelString.Length == 1)
                {
                    int id = 1;
                    int.TryParse(idLevelString[0], out id);
                    Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                    wugong.level = level;
                    npc.qinggong = wugong;
                }
                else if (idLevelString.Length == 2)
                {
                    int levelLimit = 100;
                    int.TryParse(idLevelString[1], out levelLimit);
                    if (levelLimit <= level)
                    {
                        int id = 1;
                        int.TryParse(idLevelString[0], out id);
                        Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                        wugong.level = level;
                        npc.qinggong = wugong;
                    }
                }
            }
        }

        // supportWugong follows the same rule: empty entries are skipped and the last qualifying
        // entry is kept.
        string supportString = npc.supportsString;
        string[] npcSupportArray = supportString.Split(',');
        for (int i = 0; i < npcSupportArray.Length; i++)
        {
            if (npcSupportArray[i] != null && npcSupportArray[i].Length > 0)
            {
                string[] idLevelString = npcSupportArray[i].Split('-');
                if (idLevelString.Length == 1)
                {
                    int id = 1;
                    int.TryParse(idLevelString[0], out id);
                    Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                    wugong.level = level;
                    npc.supportWugong = wugong;
                }
                else if (idLevelString.Length == 2)
                {
                    int levelLimit = 100;
                    int.TryParse(idLevelString[1], out levelLimit);
                    if (levelLimit <= level)
                    {
                        int id = 1;
                        int.TryParse(idLevelString[0], out id);
                        Wugong wugong = DatabaseWugong.LoadWugongFromId(id);
                        wugong.level = level;
                        npc.supportWugong = wugong;
                    }
                }
            }
        }
    }

    /// <summary>
    /// JsonUtility matches these field names to JSON keys; a key missing from a record leaves the
    /// default value.
    /// </summary>
    [Serializable]
    public class NPCJson
    {
        public int id;
        public string name;
        public string description;
        public bool friendable;

        public int hp;
        public int mp;

        public bool isGenderF;

        public int bili;
        public int gengu;
        public int qili;
        public int wuxing;
        public int shenfa;

        public int quanzhang;
        public int zhitui;
        public int daofa;
        public int jianfa;
        public int qimen;
        public int anqi;

        public string wugongList;
        public string supportWugongs;
        public string neigongData;
        public string qinggongData;
        public int imageId;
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
