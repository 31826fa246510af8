/*
 * Static helpers for the player's titles, work tiers, stat display and PVP data. It keeps
 * threshold and title-id tables, works out a work tier from experience, and builds coloured
 * strength-title text. checkTitleUpdate gets candidate titles from DatabaseTitle, skips any the
 * player already holds, adds the rest and queues one event per title on
 * playerData.unCheckedEvents. createUserGameChar turns the global UniversalClass.playerData into a
 * GameCharacterJson, and GetPVPEnemyFromJson turns such JSON back into an NPC by loading its
 * wugong from DatabaseWugong. The PVP pair also reads UniversalClass.playerData.
 */
using AC;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UtilsPlayer
{
    public const int WORK_TYPE_WOOD = 1, WORK_TYPE_WUSHU = 2, WORK_TYPE_DIAOYU = 3, WORK_TYPE_KUAIDI = 4; // = work Item.subType
    public static int currentScene = 1; // 默认起始场景为1

    #region 称号相关

    /// <summary>
    /// Both money arrays have 12 entries, and the tiers rise strictly from 500 to 200000.
    /// </summary>
    public static int[] moneyTitleTiers = new int[12] { 500, 1000, 2000, 3000, 5000, 10000, 15000, 25000, 40000, 60000, 100000, 200000 }; // 称号到达不同银钱的数值
    public static int[] moneyTitleIds = new int[12] { 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 }; // 不同银钱对应的称号id

    /// <summary>
    /// Both reputation arrays have 12 entries, and the tiers rise strictly from 200 to 40000.
    /// </summary>
    public static int[] reputTitleTiers = new int[12] { 200, 500, 1000, 1500, 2500, 4000, 5000, 7000, 10000, 15000, 20000, 40000 }; // 称号到达不同声望的数值
    public static int[] reputTitleIds = new int[12] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }; // 不同声望对应的称号id

    public static int[] menpaiReputTitleTiers = new int[8] { 100, 1000, 2500, 5000, 9000, 15000, 25000, 40000 }; // 门派贡献称号决定值

    /// <summary>
    /// Four level thresholds, the same count as each four-entry skill and attribute title-id array
    /// below.
    /// </summary>
    public static int[] wugongTitleTiers = new int[4] { 40, 70, 100, 130 }; // 称号到达不同武学等级的数值

    public static int[] quanzhangTitleIds = new int[4] { 109, 110, 111, 112 }; // 拳杖称号
    public static int[] zhituiTitleIds = new int[4] { 113, 114, 115, 116 }; // 指腿称号
    public static int[] daofaTitleIds = new int[4] { 117, 118, 119, 120 };  // 刀法称号
    public static int[] jianfaTitleIds = new int[4] { 121, 122, 123, 124 }; // 剑法称号
    public static int[] qimenTitleIds = new int[4] { 125, 126, 127, 128 };  // 奇门称号
    public static int[] anqiTitleIds = new int[4] { 129, 130, 131, 132 };   // 暗器称号

    public static int[] biliTitleIds = new int[4] { 89, 90, 91, 92 };       // 臂力称号
    public static int[] qiliTitleIds = new int[4] { 93, 94, 95, 96 };       // 气力称号
    public static int[] genguTitleIds = new int[4] { 97, 98, 99, 100 };     // 根骨称号
    public static int[] wuxingTitleIds = new int[4] { 101, 102, 103, 104 }; // 悟性称号
    public static int[] shenfaTitleIds = new int[4] { 105, 106, 107, 108 }; // 身法称号
    #endregion

    // 根据经验等级的转换
    #region 经验相关

    /// <summary>
    /// 大事件到声望的换算基数
    /// </summary>
    public static int[] repToEventExpMap = new int[5] { 500, 2000, 5000, 10000, 20000 };  //暂定用于大事件中声望到经验的转化

    /// <summary>
    /// 经验的阶段
    /// </summary>
    public static int[] workExpTier = new int[4] { 100, 500, 1500, 3000 };

    /// <summary>
    /// Four rows of four item ids; the row count equals the length of workExpTier.
    /// </summary>
    public static int[][] workTierRewardItem = new int[4][]
    {
        new int[4] { 88, 89, 90, 1 },
        new int[4] { 93, 94, 95, 96 },
        new int[4] { 98, 99, 100, 101 },
        new int[4] { 103, 104, 105, 106 }
    };

    /// <summary>
    /// 根据文牍经验获得等级
    /// </summary>
    /// <param name="workExp"></param>
    /// <returns></returns>
    public static int getWorkTier(int workExp)
    {
        // Returns the 1-based index of the first threshold the experience has not reached. For
        // example, 700 passes 100 and 500 but is below 1500 at j = 2, so the result is 3. Any
        // value of 3000 or more gives 5, and zero or negative gives 1.
        for (int j = 0; j < 4; j++)
        {
            if (workExp < workExpTier[j])
            {
                return j + 1;
            }
        }
        return 5;
    }
    #endregion

    // 实力称号奖励

    public static string getStrengthTierName(PlayerData playerData)
    {
        //等级由实力(主角的数值综合体现决定的) 需要同主角贡献挂钩
        string powerTitleName = DataBase.powerTitle[0];
        int strength = WugongUtils.GetStrengthScore(playerData);
        // The tier from the strength score indexes both powerTitle and powerTitleColors, so it
        // must be in range for both arrays.
        int powerTitleIndex = WugongUtils.getTierFromStrength(strength);
        // This overwrites the default powerTitle[0] assigned just above, so the result is always
        // the coloured text for the computed tier.
        powerTitleName = ColorPicker.getRichTextWithColor(DataBase.powerTitle[powerTitleIndex], DataBase.powerTitleColors[powerTitleIndex]);
        return powerTitleName;
    }

    public static string GetStrengthTierNameByTier(int tier)
    {
        //等级由实力(主角的数值综合体现决定的) 需要同主角贡献挂钩
        string powerTitleName = DataBase.powerTitle[0];
        // tier is not range-checked; it must be a valid index into both powerTitle and
        // powerTitleColors.
        powerTitleName = ColorPicker.getRichTextWithColor(DataBase.powerTitle[tier], DataBase.powerTitleColors[tier]);
        return powerTitleName;
    }

    /// <summary>
    /// 更新玩家称号表
    /// </summary>
    public static void checkTitleUpdate(PlayerCopy playerCopy, PlayerData playerData, bool skip, int trophyType, int trophyEntryId)
    {
        // With skip set, nothing is queried, no title is added and no event is queued.
        if (skip)
        {
            return;
        }
        // Titles are collected for the given trophy type and entry id, and each id is then checked
        // one at a time.
        List<int> newTitles = DatabaseTitle.getNewTitles(playerCopy, playerData, trophyType, trophyEntryId);
        if (newTitles.Count > 0)
        {
            for (int i = 0; i < newTitles.Count; i++)
            {
                Title newTitle = DatabaseTitle.LoadTitleJson(newTitles[i]); // 先检查是否已经拥有该称号
                // The title's type picks the list checked for ownership: 1 uses firstTitles, 2
                // uses secondTitles, and any other value uses thirdTitles. An owned title is
                // skipped, so calling again with the same candidates queues no duplicate events.
                if (newTitle.type == 1)
                {
                    if (playerData.firstTitles.Contains(newTitle.id))
                    {
                        continue;
                    }
                }
                else if (newTitle.type == 2)
                {
                    if (playerData.secondTitles.Contains(newTitle.id))
                    {
                        continue;
                    }
                }
                else if (playerData.thirdTitles.Contains(newTitle.id))
                {
                    continue;
                }
                // Event type 4 with the name "称号事件" marks a title award. Its display text is
                // gainText followed by the title name between bars.
                Event titleEvent = new Event();
                playerData.AddTitle(newTitle.id);
                titleEvent.type = 4;
                Color colorTierToCheck = new Color();
                string colorTierStr = "#ffffff";
                // colorTier is halved into a colour bucket, with anything above 12 clamped to 6.
                // For example, 7 gives 3, 12 gives 6 and 13 gives 6.
                int j = newTitle.colorTier > 12 ? 6 : newTitle.colorTier / 2;               
                colorTierStr = ColorPicker.colorTitleTiers[j];
                titleEvent._eventDisplayString = newTitle.gainText + " 获得称号 |" + newTitle.name + "|";
                Debug.Log("new title name:" + newTitle.name);
                titleEvent._eventName = "称号事件";
                // The event is only queued on the player here, one per newly added title, for
                // later handling.
                playerData.unCheckedEvents.Enqueue(titleEvent);
            }
        }
    }

    /// <summary>
    /// 获取经验的加成
    /// </summary>
    /// <param name="playerData"></param>
    /// <returns></returns>
    public static float getExpFactor(PlayerData playerData)
    {
        // The base factor is 1.0. A distance item adds its expFactor only when that value is
        // positive, so 0.2 gives 1.2, while zero, a negative value or no item leaves 1.0.
        float expFactor = 1.0f;
        if (playerData.equippedDistanceItem != null)
        {
            if (playerData.equippedDistanceItem.expFactor > 0f)
            {
                expFactor += playerData.equippedDistanceItem.expFactor;
            }
        }
        return expFactor;
    }

    /// <summary>
    /// 获取声望的加成
    /// </summary>
    /// <param name="playerData"></param>
    /// <returns></returns>
    public static float getRepFactor(PlayerData playerData)
    {
        // Reputation has no bonus: the factor is 1.0 for any player.
        return 1.0f;
    }

    /// <summary>
    /// 获取整型的浮点数乘积    下取整
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static int getIntXFloat(int x, float y)
    {
        // The cast truncates toward zero, so flooring holds only for non-negative products. For
        // example, 7 × 1.5 = 10.5 becomes 10, but -7 × 1.5 = -10.5 becomes -10.
        return (int)(x * y);
    }

    /// <summary>
    /// 获取经验级别的称谓
    /// </summary>
    /// <param name="tier"></param>
    /// <returns></returns>
    public static string getExpTierName(int tier)
    {
        // tier is used directly as an index into expRewardNames with no bounds check.
        return WugongUtils.expRewardNames[tier];
    }

    // 称号点位属性部分

    public static int getDisplayHp(PlayerData playerData, float effectFactor, int gengu, int bili)
    {
        // This starting value is replaced by the formula below and is not used.
        int hp = playerData.hp;
        float totalFactor = 1f + effectFactor;
        int neigongBonus = 0;
        if (playerData.equippedNeigong != null)
        {
            // A neigong adds hpGrowth per level plus a flat hpUp.
            neigongBonus = playerData.equippedNeigong.hpGrowth * playerData.equippedNeigong.level + playerData.equippedNeigong.hpUp;
        }
        // The base hp plus 10 per gengu, 5 per bili and the neigong bonus is scaled by 1 +
        // effectFactor, then truncated. For example, hp 100, gengu 5 and bili 4 with no neigong
        // and effectFactor 0.1 give (100 + 50 + 20) × 1.1 = 187.
        hp = (int)(((playerData.hp + gengu * 10 + bili * 5 + neigongBonus) * totalFactor));

        return hp;
    }

    public static int getDisplayMp(PlayerData playerData, float effectFactor, int qili)
    {
        int mp = playerData.mp;
        float totalFactor = 1f + effectFactor;
        int neigongBonus = 0;
        if (playerData.equippedNeigong != null)
        {
            // A neigong adds mpGrowth per level plus a flat mpUp.
            neigongBonus = playerData.equippedNeigong.mpGrowth * playerData.equippedNeigong.level + playerData.equippedNeigong.mpUp;
        }
        // The base mp plus 5 per qili and the neigong bonus is scaled by 1 + effectFactor and
        // truncated. For example, mp 80 and qili 6 with no neigong and factor 0 give 110.
        mp = (int)(((playerData.mp + qili * 5 + neigongBonus) * totalFactor));

        return mp;
    }


    //应该是最大点位
    public static int GetMaxStamina(PlayerData playerData)
    {
        // Stamina starts at a base of 100.
        int stamina = 100;
        stamina += playerData.bonusStamina;
        // One point per 200 reputation, capped at 150. For example, 10000 gives 50, and 30000 or
        // more gives 150. Integer division truncates toward zero, so a reputation of -400 gives
        // -2.
        int reputBonus = playerData.reputation / 200 > 150 ? 150 : playerData.reputation / 200;
        stamina += reputBonus;
        return stamina;
    }


    public static NPC GetPVPEnemyFromJson(string characterJsonString, int headIndex)
    {
        NPC enemy = new NPC();
        Debug.Log("json:");
        Debug.Log(characterJsonString);
        // Unity's JsonUtility fills the fields of GameCharacterJson that match keys in the string.
        GameCharacterJson character = JsonUtility.FromJson<GameCharacterJson>(characterJsonString);
        // An opponent that has the local player's name is renamed, so it does not appear under the
        // player's own name.
        if (character.charName.Equals(UniversalClass.playerData.name))
        {
            character.charName = "神秘人";
        }
        enemy.name = character.charName;
        // The head index passed in is stored as the NPC's id.
        enemy.id = headIndex;
        enemy.hp = character.hp;
        enemy.mp = character.mp;
        enemy.isGenderF = character.genderF;
        //Initialize Attributes
        enemy.bili = character.bili;
        enemy.qili = character.qili;
        enemy.gengu = character.gengu;
        enemy.shenfa = character.shenfa;
        enemy.wuxing = character.wuxing;
        //Init martial skill attributes
        enemy.quanzhang = character.quanzhang;
        enemy.zhitui = character.zhitui;
        enemy.jianfa = character.jianfa;
        enemy.daofa = character.daofa;
        enemy.qimen = character.qimen;
        enemy.anqi = character.anqi;

        // A neigong id above zero is loaded at its level. Otherwise id 79 is loaded with the sent
        // level, which createUserGameChar sends as 0 when nothing is equipped.
        if (character.currentNeiId > 0)//this guy knows a neigong
        {
            //Setup Neigong.
            Wugong neigong = DatabaseWugong.LoadWugongFromIdLevel(character.currentNeiId, character.currentNeiLevel);
            enemy.neigong = neigong;
            enemy.neigongName = neigong.name;
        }
        else
        {
            Wugong neigong = DatabaseWugong.LoadWugongFromIdLevel(79, character.currentNeiLevel);
            enemy.neigong = neigong;
            enemy.neigongName = neigong.name;
        }

        // The same choice applies to qinggong, with id 109 as the fallback.
        if (character.currentQingId > 0)//this guy knows a qinggong
        {
            //Setup qinggong.
            Wugong qinggong = DatabaseWugong.LoadWugongFromIdLevel(character.currentQingId, character.currentQingLevel);
            enemy.qinggong = qinggong;
            enemy.qinggongName = qinggong.name;
        }
        else
        {
            Wugong qinggong = DatabaseWugong.LoadWugongFromIdLevel(109, character.currentQingLevel);
            enemy.qinggong = qinggong;
            enemy.qinggongName = qinggong.name;
        }

        // Each skill id is loaded at the level with the same index, so equippedSkillLevels must be
        // at least as long as equippedSkillIds. Skill tiers are not read. Null ids leave the
        // enemy's wugongList as it was.
        if (character.equippedSkillIds != null)
        {
            for (int i = 0; i < character.equippedSkillIds.Length; i++)
            {
                Wugong wugong = DatabaseWugong.LoadWugongFromIdLevel(character.equippedSkillIds[i], character.equippedSkillLevels[i]);
                enemy.wugongList.Add(wugong);
            }
        }

        return enemy;
    }

    public static GameCharacterJson createUserGameChar()
    {
        // Serialises the global player, not a player passed in.
        PlayerData player = UniversalClass.playerData;
        GameCharacterJson userChar = new GameCharacterJson();
        userChar.charName = player.name;
        // For a female character, imageIndex below 5 is shifted by 4, so 2 becomes 6. An index of
        // 5 or more leaves headIndex unassigned here. For a male character, the index is copied
        // unchanged.
        if (player.genderF)
        {
            if (player.imageIndex < 5)
            {
                userChar.headIndex = player.imageIndex + 4;
            }
        }
        else
        {
            userChar.headIndex = player.imageIndex;
        }
        // The strength score is sent with the character, computed the same way as for
        // getStrengthTierName.
        userChar.strength = WugongUtils.GetStrengthScore(player);
        userChar.menpai = player.menPaiIndex;
        userChar.silver = player.silver;
        userChar.reputation = player.reputation;
        userChar.hp = player.hp;
        userChar.mp = player.mp;
        userChar.bili = player.bili;
        userChar.qili = player.qili;
        userChar.gengu = player.gengu;
        userChar.shenfa = player.shenfa;
        userChar.wuxing = player.wuxing;
        userChar.quanzhang = player.quanzhang;
        userChar.zhitui = player.zhitui;
        userChar.daofa = player.daofa;
        userChar.jianfa = player.jianfa;
        userChar.qimen = player.qimen;
        userChar.anqi = player.anqi;
        // With no equipped neigong or qinggong, its id, tier and level are sent as 0.
        // GetPVPEnemyFromJson reads an id of 0 or less as none and loads the fallback.
        userChar.currentNeiId = player.equippedNeigong == null ? 0 : player.equippedNeigong.id;
        userChar.currentNeiTier = player.equippedNeigong == null ? 0 : player.equippedNeigong.tier;
        userChar.currentNeiLevel = player.equippedNeigong == null ? 0 : player.equippedNeigong.level;
        userChar.currentQingId = player.equippedQinggong == null ? 0 : player.equippedQinggong.id;
        userChar.currentQingTier = player.equippedQinggong == null ? 0 : player.equippedQinggong.tier;
        userChar.currentQingLevel = player.equippedQinggong == null ? 0 : player.equippedQinggong.level;
        // The three skill arrays are parallel and sized to the equipped list. A null list leaves
        // them unassigned, which GetPVPEnemyFromJson treats as having no skills.
        if (player.equippedWugongList != null)
        {
            userChar.equippedSkillIds = new int[player.equippedWugongList.Count];
            userChar.equippedSkillTiers = new int[player.equippedWugongList.Count];
            userChar.equippedSkillLevels = new int[player.equippedWugongList.Count];
            for (int i = 0; i < player.equippedWugongList.Count; i++)
            {
                userChar.equippedSkillIds[i] = player.equippedWugongList[i].id;
                userChar.equippedSkillTiers[i] = player.equippedWugongList[i].tier;
                userChar.equippedSkillLevels[i] = player.equippedWugongList[i].level;
            }
        }

        return userChar;
    }
}
