/*
 * Builds a fighter from the player's data, an NPC record or a GameCharacterJson, then holds its
 * changing combat state: hp, mp, attributes, skills and per-skill cooldowns. The player, NPC and
 * JSON constructors fill wugongList together with the parallel wugongCDs and currentCDs lists, so
 * index i in all three refers to the same skill. Static effects from skills, and for the player
 * also items, are merged by effect id into effectsMap through updateWugongEffectMap, stacking
 * levels up to a cap. During a fight, dealDamage lowers hp through the per-path defence rates and
 * StatusAdjust rescales the whole fighter by a percentage.
 */
using UnityEngine;
using System.Collections.Generic;

public class FightMan
{
    public int npcId;
    public string name;
    public string headerImagePath;
    public int level = 0;
    /// <summary>
    /// Set from npc.friendable for NPC fighters and set to true for every GameCharacterJson
    /// fighter.
    /// </summary>
    public bool isPvpEnemey = false;

    public int hp = 100;
    public int maxHp = 100;
    /// <summary>
    /// Kept as a float while maxMp is an int; the constructors truncate mp when they derive maxMp.
    /// </summary>
    public float mp = 100;
    public int maxMp = 100;
    public int speed = 100;
    /// <summary>
    /// Three rates indexed by attack path 0 to 2, held as fractions; the NPC and JSON constructors
    /// divide the qinggong percentages by 100.
    /// </summary>
    public float[] dodgeRates = new float[3];
    public float accurate = 1;
    public float cdReduce;
    public float criticalRate;
    public float dmgBoost = 0;

    public string neigongName = "基本内功";
    public string qinggongName = "基本轻功";

    /// <summary>
    /// Per-path damage reduction fractions used by dealDamage for paths 0 to 2; a value of 0.3 lets
    /// 70% of a hit through.
    /// </summary>
    public float[] defRates = new float[3];

    /// <summary>
    /// Parallel lists: wugongCDs[i] and currentCDs[i] hold the full and the running cooldown of
    /// wugongList[i], so adding or removing a skill must be mirrored in all three.
    /// </summary>
    public List<Wugong> wugongList;
    public List<float> wugongCDs;
    public List<float> currentCDs;

    // support wugong.
    public Wugong supportWugong;
    /// <summary>
    /// Only set when a support skill exists, and only by the player constructor.
    /// </summary>
    public float supportWugongCd;
    public float supportWugongCurrentCd;

    // normal attribute.
    public int bili = 1;
    public int gengu = 1;
    public int qili = 1;
    public int wuxing = 1;
    public int shenfa = 1;
    public int quanzhang = 1;
    public int zhitui = 1;
    public int daofa = 1;
    public int jianfa = 1;
    public int qimen = 1;
    public int anqi = 1;

    public Wugong neigong;
    public Wugong qinggong;

    // special fields
    public List<Wugong> poqiWugongList = new List<Wugong>();
    public float zhenqiBoost = 0f;
    public float criticalDmgBoost = 0f;
    public float mpBoost = 0f, hpBoost = 0f, mpReduce = 0f, mpGen = 0f;

    public int biliUp = 0;
    public int genguUp = 0;
    public int qiliUp = 0;
    public int wuxingUp = 0;
    public int shenfaUp = 0;

    public bool isSureHit = false;
    public bool isSureCritical = false;
    public bool isNeishang = false; // if true, takes damage directly.
    public bool isBreak = false;
    public bool isBlind = false;
    public bool isDoubleMpCost = false;
    public bool isSilenced = false;

    public bool isPaused = false;


    /// <summary>
    /// Only created in getStaticEffects, so it stays null for NPC and JSON fighters and
    /// updateWugongEffectMap records skill-effect skills only for player fighters.
    /// </summary>
    List<Wugong> skillEffectWugongList;
    /// <summary>
    /// Maps effect id to a single merged WugongEffect; each constructor builds it once.
    /// </summary>
    public Dictionary<int, WugongEffect> effectsMap;

    public FightMan()
    {

    }

    /// <summary>
    /// Takes the computed status, adding each Up bonus to its base attribute, and sets maxHp and
    /// maxMp from the starting hp and mp so the fighter begins at full.
    /// </summary>
    public FightMan(PlayerData playerData)
    {
        PlayerCaculatedStatus status = new PlayerCaculatedStatus(playerData);
        // Besides returning the map, this call also creates and fills skillEffectWugongList.
        effectsMap = getStaticEffects(playerData);

        isNeishang = false;
        npcId = 0;

        // basic information.
        supportWugong = playerData.supportWugong;
        name = playerData.name;
        // Replaced further down by status.speed.
        speed = playerData.speed;

        bili = status.bili + status.biliUp;
        qili = status.qili + status.qiliUp;
        gengu = status.gengu + status.genguUp;
        wuxing = status.wuxing + status.wuxingUp;
        shenfa = status.shenfa + status.shenfaUp;
        quanzhang = status.quanzhang + status.quanzhangUp;
        zhitui = status.zhitui + status.zhituiUp;
        daofa = status.daofa + status.daofaUp;
        jianfa = status.jianfa + status.jianfaUp;
        qimen = status.qimen + status.qimenUp;
        anqi = status.anqi + status.anqiUp;

        hp = status.hp;
        mp = status.mp;
        mpGen = status.mpGen;
        maxHp = hp;
        // The cast truncates, so an mp of 99.7 gives a maxMp of 99.
        maxMp = (int)mp;

        dmgBoost = status.dmgBoost;

        neigong = status.neigong;
        neigongName = status.neigongName;
        qinggong = status.qinggong;
        qinggongName = status.qinggongName;

        dodgeRates = status.dodgeRates;
        criticalRate = status.criticalRate;
        speed = status.speed;
        defRates = status.defRates;
        criticalDmgBoost = status.criticalDmgBoost;
        zhenqiBoost = status.zhenqiBoost;
        mpReduce = status.mpReduce;
        cdReduce = status.cdReduce;

        wugongList = new List<Wugong>();
        // Read the equipped skill list.
        if (playerData.equippedWugongList.Count > 0)
        {
            foreach (Wugong wugong in playerData.equippedWugongList)
            {
                // Copies are stored, so StatusAdjust during the fight does not lower the levels of
                // the player's own skills.
                wugongList.Add(new Wugong(wugong));
            }
        }

        // if equipped skill list is empty, at least there should be 4 skills on it.
        if (wugongList.Count == 0)
        {
            // number of wugongList that user has, if user has no more than 4, read them in, otherwise, only read the first 4.
            int length = playerData.wugongList.Count > 3 ? 4 : playerData.wugongList.Count;
            for (int i = 0; i < length; i++)
            {
                wugongList.Add(new Wugong(playerData.wugongList[i]));
            }
        }

        wugongCDs = new List<float>();
        currentCDs = new List<float>();
        foreach (Wugong wugong in wugongList)
        {
            // Both lists get the same value, computed from the combined shenfa and the status
            // cdReduce.
            wugongCDs.Add(WugongUtils.GetCurrentCD(wugong, shenfa, status.cdReduce));
            currentCDs.Add(WugongUtils.GetCurrentCD(wugong, shenfa, status.cdReduce));
        }

        if(supportWugong != null)
        {
            // The running cooldown starts equal to the full cooldown, just as for the main skills.
            supportWugongCd = WugongUtils.GetCurrentCD(supportWugong, shenfa, status.cdReduce);
            supportWugongCurrentCd = supportWugongCd;
        }

    }

    /// <summary>
    /// Scales every base attribute by the NPC's level through WugongUtils.GetLeveledValue with
    /// npcStatusGrowth, and derives hp and mp from the leveled attributes plus the neigong's growth
    /// and flat bonus.
    /// </summary>
    public FightMan(NPC npc)
    {
        level = npc.level;
        effectsMap = getNPCStaticEffects(npc);
        isNeishang = false;
        npcId = npc.id;

        // basic information.
        name = npc.name;
        isPvpEnemey = npc.friendable;

        // Base hp plus leveled gengu × 10, leveled bili × 5, neigong hpGrowth × level and hpUp;
        // base 100, gengu 20, bili 10, hpGrowth 5, level 3 and hpUp 0 give 100 + 200 + 50 + 15 =
        // 365.
        hp = npc.hp + WugongUtils.GetLeveledValue(npc.gengu, WugongUtils.npcStatusGrowth, level) * 10
            + WugongUtils.GetLeveledValue(npc.bili, WugongUtils.npcStatusGrowth, level) * 5
            + npc.neigong.hpGrowth * level + npc.neigong.hpUp;
        mp = npc.mp + WugongUtils.GetLeveledValue(npc.qili, WugongUtils.npcStatusGrowth, level) * 5 + npc.neigong.mpGrowth * level + npc.neigong.mpUp;
        // Mana regeneration depends only on the neigong tier: tier 3 gives 60.
        mpGen = npc.neigong.tier * 20;
        maxHp = hp;
        maxMp = (int)mp;
        speed = npc.speed;

        bili = WugongUtils.GetLeveledValue(npc.bili, WugongUtils.npcStatusGrowth, level);
        qili = WugongUtils.GetLeveledValue(npc.qili, WugongUtils.npcStatusGrowth, level);
        gengu = WugongUtils.GetLeveledValue(npc.gengu, WugongUtils.npcStatusGrowth, level);
        wuxing = WugongUtils.GetLeveledValue(npc.wuxing, WugongUtils.npcStatusGrowth, level);
        shenfa = WugongUtils.GetLeveledValue(npc.shenfa, WugongUtils.npcStatusGrowth, level);
        quanzhang = WugongUtils.GetLeveledValue(npc.quanzhang, WugongUtils.npcStatusGrowth, level);
        zhitui = WugongUtils.GetLeveledValue(npc.zhitui, WugongUtils.npcStatusGrowth, level);
        daofa = WugongUtils.GetLeveledValue(npc.daofa, WugongUtils.npcStatusGrowth, level);
        jianfa = WugongUtils.GetLeveledValue(npc.jianfa, WugongUtils.npcStatusGrowth, level);
        qimen = WugongUtils.GetLeveledValue(npc.qimen, WugongUtils.npcStatusGrowth, level);
        anqi = WugongUtils.GetLeveledValue(npc.anqi, WugongUtils.npcStatusGrowth, level);

        neigongName = npc.neigongName;
        qinggongName = npc.qinggongName;

        // Critical rate rises 0.001 per bili up to 50 (0.05), then 0.0005 per point up to 150
        // (0.1), then 0.0002 per point, so the curve has no jumps; bili 200 adds 0.1 + 50 × 0.0002
        // = 0.11.
        if (bili > 150)
        {
            criticalRate += (bili - 150) * 0.0002f + 0.1f;
        }
        else if (bili > 50)
        {
            criticalRate += (bili - 50) * 0.0005f + 0.05f;
        }
        else
        {
            criticalRate += bili * 0.001f;
        }

        // The NPC's own critical rate is added on top of the bili-based part.
        criticalRate += npc.criticalRate;

        // Neigong percentages become fractions, so 25 is stored as 0.25.
        if (npc.neigong != null)
        {
            defRates[0] = npc.neigong.defRates[0] / 100f;
            defRates[1] = npc.neigong.defRates[1] / 100f;
            defRates[2] = npc.neigong.defRates[2] / 100f;
        }

        if (npc.qinggong != null)
        {
            dodgeRates[0] = npc.qinggong.dodgeRates[0] / 100f;
            dodgeRates[1] = npc.qinggong.dodgeRates[1] / 100f;
            dodgeRates[2] = npc.qinggong.dodgeRates[2] / 100f;
        }

        wugongList = new List<Wugong>();
        // number of wugongList that user has, if user has no more than 4, read them in, otherwise, only read the first 4.
        int length = npc.wugongList.Count > 3 ? 4 : npc.wugongList.Count;
        // Skills are copied so level changes in combat, such as StatusAdjust, do not alter the
        // NPC's own skills.
        wugongList = npc.wugongList.GetRange(0, length).ConvertAll(wugong => new Wugong(wugong));


        wugongCDs = new List<float>();
        currentCDs = new List<float>();
        foreach (Wugong wugong in wugongList)
        {
            // NPC cooldowns use shenfa alone, with no cooldown reduction.
            wugongCDs.Add(WugongUtils.GetCurrentCD(wugong, shenfa, 0));
            currentCDs.Add(WugongUtils.GetCurrentCD(wugong, shenfa, 0));
        }
    }

    /// <summary>
    /// Loads skills, neigong and qinggong by id and level from DatabaseWugong, marks the fighter as
    /// a PvP enemy, stores headIndex as npcId, and raises hp and mp by 10%.
    /// </summary>
    public FightMan(GameCharacterJson gameChar, int headIndex)
    {
        wugongList = new List<Wugong>();
        if (gameChar.equippedSkillIds != null)
        {
            for (int i = 0; i < gameChar.equippedSkillIds.Length; i++)
            {
                // equippedSkillLevels is read at the same index, so it must be at least as long as
                // equippedSkillIds.
                wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(gameChar.equippedSkillIds[i], gameChar.equippedSkillLevels[i]));
            }
        }

        // if the equipped skill list is empty, as at least there will be 4 random skills.
        if(wugongList.Count == 0)
        {
            // Integer Random.Range excludes its upper bound, so the four skills come from ids 1–5,
            // 14–18, 27–31 and 40–44, each at a level from 1 to 20.
            wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(Random.Range(1,6), Random.Range(1,21)));
            wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(Random.Range(14, 19), Random.Range(1, 21)));
            wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(Random.Range(27, 32), Random.Range(1, 21)));
            wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(Random.Range(40, 45), Random.Range(1, 21)));
        }
        

        wugongCDs = new List<float>();
        currentCDs = new List<float>();
        foreach (Wugong wugong in wugongList)
        {
            // The character's own shenfa, as the shenfa field is only assigned further down.
            wugongCDs.Add(WugongUtils.GetCurrentCD(wugong, gameChar.shenfa, 0));
            currentCDs.Add(WugongUtils.GetCurrentCD(wugong, gameChar.shenfa, 0));
        }
        // Only the skills feed effectsMap here; the neigong and qinggong are loaded afterwards and
        // are not merged, and skillEffectWugongList stays null.
        effectsMap = getNPCStaticEffects(wugongList);

        isNeishang = false;
        npcId = headIndex;

        name = gameChar.charName;

        // Hide the name when it matches the player's own name.
        if (name.Equals(UniversalClass.playerData.name))
        {
            name = "神秘人";
        }

        isPvpEnemey = true;

        // An id of zero or below falls back to neigong 79 at the stored level, so neigong is set
        // on both branches before hp and mp use it.
        if(gameChar.currentNeiId > 0)
        {
            Wugong nei = DatabaseWugong.LoadWugongFromIdLevel(gameChar.currentNeiId, gameChar.currentNeiLevel);
            neigong = nei;
            neigongName = nei.name;
        }
        else
        {
            Wugong nei = DatabaseWugong.LoadWugongFromIdLevel(79, gameChar.currentNeiLevel);
            neigong = nei;
            neigongName = nei.name;
        }

        // The same fallback for qinggong, using id 109.
        if (gameChar.currentQingId > 0)
        {
            Wugong qing = DatabaseWugong.LoadWugongFromIdLevel(gameChar.currentQingId, gameChar.currentQingLevel);
            qinggong = qing;
            qinggongName = qing.name;
        }
        else
        {
            Wugong qing = DatabaseWugong.LoadWugongFromIdLevel(109, gameChar.currentQingLevel);
            qinggong = qing;
            qinggongName = qing.name;
        }

        // Uses the neigong's own level, not a fighter level; base 100, gengu 20, bili 10, hpGrowth
        // 5, neigong level 10 and hpUp 0 give 400, raised to 440 on the next line.
        hp = gameChar.hp + gameChar.gengu * 10 + gameChar.bili * 5 + neigong.hpGrowth * neigong.level + neigong.hpUp;
        hp = (int)(hp * 1.1f);

        mp = gameChar.mp + gameChar.qili * 5 + neigong.mpGrowth * neigong.level + neigong.mpUp;
        // The int cast leaves mp a whole number even though the field is a float.
        mp = (int)(mp * 1.1f);

        mpGen = neigong.tier * 20;
        maxHp = hp;
        maxMp = (int)mp;

        bili = gameChar.bili;
        qili = gameChar.qili;
        gengu = gameChar.gengu;
        wuxing = gameChar.wuxing;
        shenfa = gameChar.shenfa;
        quanzhang = gameChar.quanzhang;
        zhitui = gameChar.zhitui;
        daofa = gameChar.daofa;
        jianfa = gameChar.jianfa;
        qimen = gameChar.qimen;
        anqi = gameChar.anqi;

        // The same three-part critical curve as the NPC constructor, with no extra base rate added
        // afterwards.
        if (bili > 150)
        {
            criticalRate += (bili - 150) * 0.0002f + 0.1f;
        }
        else if (bili > 50)
        {
            criticalRate += (bili - 50) * 0.0005f + 0.05f;
        }
        else
        {
            criticalRate += bili * 0.001f;
        }

        if (neigong != null)
        {
            defRates[0] = neigong.defRates[0] / 100f;
            defRates[1] = neigong.defRates[1] / 100f;
            defRates[2] = neigong.defRates[2] / 100f;
        }

        if (qinggong != null)
        {
            dodgeRates[0] = qinggong.dodgeRates[0] / 100f;
            dodgeRates[1] = qinggong.dodgeRates[1] / 100f;
            dodgeRates[2] = qinggong.dodgeRates[2] / 100f;
        }
    }

    // collects the static effects of the player's equipped skills and items.
    public Dictionary<int, WugongEffect> getStaticEffects(PlayerData playerData)
    {
        Dictionary<int, WugongEffect> map = new Dictionary<int, WugongEffect>();
        // Creating the list here is what lets updateWugongEffectMap record skills that carry skill
        // effects for this fighter.
        skillEffectWugongList = new List<Wugong>();
        // Sources are merged as neigong, qinggong, equipped skills, then the four item slots; the
        // first source with an id creates the entry and later ones add their levels to it.
        updateWugongEffectMap(map, playerData.equippedNeigong);
        updateWugongEffectMap(map, playerData.equippedQinggong);

        for (int i = 0; i < playerData.equippedWugongList.Count; i++)
        {
            updateWugongEffectMap(map, playerData.equippedWugongList[i]);
        }

        updateWugongEffectMap(map, playerData.equippedWeaponItem);
        updateWugongEffectMap(map, playerData.equippedArmorItem1);
        updateWugongEffectMap(map, playerData.equippedArmorItem2);
        updateWugongEffectMap(map, playerData.equippedSpecialItem);

        return map;

    }

    // used by npc, NPC always takes the maximum level of the effect. Some effect might stack with other effect.
    public Dictionary<int, WugongEffect> getNPCStaticEffects(NPC npc)
    {
        Dictionary<int, WugongEffect> map = new Dictionary<int, WugongEffect>();

        // Reads every skill the NPC has, including any beyond the first four that the fighter
        // keeps.
        foreach (Wugong wugong in npc.wugongList)
        {
            updateWugongEffectMap(map, wugong);
        }

        return map;

    }
    // used by npc, NPC always takes the maximum level of the effect. Some effect might stack with other effect.
    public Dictionary<int, WugongEffect> getNPCStaticEffects(List<Wugong> wugongs)
    {
        Dictionary<int, WugongEffect> map = new Dictionary<int, WugongEffect>();

        foreach (Wugong wugong in wugongs)
        {
            updateWugongEffectMap(map, wugong);
        }
        return map;

    }

    /// <summary>
    /// An effect only counts once the skill's level reaches its getWugongLevel. A new id gets a
    /// fresh WugongEffect; an existing id gains this effect's level, capped at this effect's
    /// maxLevel, so a current 2 plus 3 with maxLevel 4 gives 4.
    /// </summary>
    public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Wugong wugong)
    {
        // A null skill is skipped; a non-null one must have a non-null staticEffect list.
        if (wugong != null && wugong.staticEffect.Count > 0)
        {
            for (int i = 0; i < wugong.staticEffect.Count; i++)
            {
                if (wugong.staticEffect[i].getWugongLevel <= wugong.level)
                {
                    if (map.ContainsKey(wugong.staticEffect[i].id))
                    {
                        int currentLevel = map[wugong.staticEffect[i].id].level;
                        int plusLevel = wugong.staticEffect[i].level;
                        int maxLevel = wugong.staticEffect[i].maxLevel;

                        map[wugong.staticEffect[i].id].level = currentLevel + plusLevel >= maxLevel ? maxLevel : currentLevel + plusLevel;
                    }
                    else
                    {
                        WugongEffect effect = new WugongEffect(wugong.staticEffect[i]);
                        map[wugong.staticEffect[i].id] = effect;
                    }
                }

            }
        }
        // Skipped while skillEffectWugongList is null, which is the case outside getStaticEffects.
        if (wugong != null && wugong.skillEffect.Count > 0 && skillEffectWugongList != null)
        {
            skillEffectWugongList.Add(wugong);
        }

    }

    /// <summary>
    /// The same merge as for skills but without a level gate: each item effect counts, capped at
    /// its maxLevel.
    /// </summary>
    public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Item item)
    {
        if (item != null && item.effects.Count > 0)
        {
            for (int i = 0; i < item.effects.Count; i++)
            {

                if (map.ContainsKey(item.effects[i].id))
                {
                    int currentLevel = map[item.effects[i].id].level;
                    int plusLevel = item.effects[i].level;
                    int maxLevel = item.effects[i].maxLevel;

                    map[item.effects[i].id].level = currentLevel + plusLevel >= maxLevel ? maxLevel : currentLevel + plusLevel;
                }
                else
                {
                    WugongEffect effect = new WugongEffect(item.effects[i]);
                    map[item.effects[i].id] = effect;
                }

            }
        }
    }

    /// <summary>
    /// On paths 0 to 2 the hit is cut by defRates[path], so damage 100 with a rate of 0.3 removes
    /// 70 hp, with the cast truncating. Neishang, break and any path of 3 or more ignore defence,
    /// and hp never falls below 0.
    /// </summary>
    public void dealDamage(int damage, int path)
    {
        if (isNeishang || isBreak)
            hp = hp - damage > 0 ? hp - damage : 0;
        else if (path < 3)
        {
            int hpLeft = hp - (int)(damage * (1f - defRates[path]));
            hp = hpLeft > 0 ? hpLeft : 0;
        }
        else
            hp = hp - damage > 0 ? hp - damage : 0;
    }

    /// <summary>
    /// Scales hp, mp, all eleven attributes and each skill level, and resets maxHp and maxMp to the
    /// new values; 100 leaves everything as it is. Integer division truncates, so at 80 a bili of
    /// 47 becomes 37 and a skill level of 3 becomes 2.
    /// </summary>
    public void StatusAdjust(int percentage)
    {
        if (percentage != 100)
        {
            hp = (int)(hp * percentage / 100f);
            maxHp = hp;
            mp = mp * percentage / 100f;
            maxMp = (int)mp;

            bili = bili * percentage / 100;
            qili = qili * percentage / 100;
            gengu = gengu * percentage / 100;
            wuxing = wuxing * percentage / 100;
            shenfa = shenfa * percentage / 100;
            quanzhang = quanzhang * percentage / 100;
            zhitui = zhitui * percentage / 100;
            daofa = daofa * percentage / 100;
            jianfa = jianfa * percentage / 100;
            qimen = qimen * percentage / 100;
            anqi = anqi * percentage / 100;

            foreach (Wugong wugong in wugongList)
            {
                // Changes only the fighter's own skills: player and NPC fighters hold copies.
                wugong.level = wugong.level * percentage / 100;
            }

        }
    }

}
