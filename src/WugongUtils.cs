using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rules and tables for wugong levels, breakthroughs, battle values and strength. A level runs
/// 0-100 in ten stages (重) of ten levels; breakThroughStage * 10 is the current cap, and the last
/// level below it needs a breakthrough. The numbers here are game tuning where no caller fixes them.
/// </summary>
public static class WugongUtils
{
	// Per level: damage and qi +5%, mp cost +2% (damage 100 at level 100 gives 600).
	public static float wugongDamageLevelGrowth = 0.05f;
	public static float wugongQiLevelGrowth = 0.05f;
	public static float wugongMpLevelGrowth = 0.02f;
	// NPC attributes grow 5% of their base per level.
	public static float npcStatusGrowth = 0.05f;

	// Per tier - 1: the stages whose last level is a bottleneck. Every row ends at 10, so level
	// 100 always takes a final breakthrough; higher tiers have more bottlenecks.
	public static int[][] wugongBreakthroughLimit = new int[][] {
		new int[] {5, 10},
		new int[] {4, 7, 10},
		new int[] {3, 6, 8, 10},
		new int[] {3, 5, 7, 9, 10},
		new int[] {2, 4, 6, 8, 9, 10},
		new int[] {2, 3, 5, 6, 7, 8, 9, 10}
	};
	// Per tier - 1: breakthrough chance in percent before stage, book and wuxing adjustments.
	public static float[] breakThroughBaseChance = new float[] {100f, 90f, 80f, 70f, 60f, 50f};
	public static int[] breakThroughStaminaCost = new int[] {5, 8, 10, 15, 20, 25};

	// Wugong exp per practised wugong for an exp trophy of deltaValue 1-6.
	public static int[] expRewardTier = new int[] {50, 120, 250, 500, 1000, 2000};
	public static string[] expRewardNames = new string[] {"少许", "些许", "不少", "大量", "海量", "巨量"};

	// Indexed by dmgFactorTier - 1 and qiFactorTier - 1: extra damage or qi per point of the
	// matching skill or attribute.
	public static float[] damageWugongFactors = new float[] {0.5f, 1f, 1.5f, 2f, 3f};
	public static float[] qiStatusFactors = new float[] {0.5f, 1f, 1.5f, 2f, 3f};
	public static string[] factorNames = new string[] {"D", "C", "B", "A", "S"};
	// type - 1 for types 1-6, and qiStatus - 1 (bili, qili, gengu, wuxing, shenfa).
	public static string[] wugongTypeNames = new string[] {"拳掌", "指腿", "刀法", "剑法", "枪棍", "暗器"};
	public static string[] statusNames = new string[] {"勇", "义", "仁", "智", "敏"};
	// Order of GetLevelRewardValues: the five attributes, then the six skills.
	public static string[] statusWugongNames = new string[] {"勇+", "义+", "仁+", "智+", "敏+", "拳掌+", "指腿+", "刀法+", "剑法+", "枪棍+", "暗器+"};
	static string[] tierNames = new string[] {"无品", "粗浅", "寻常", "精妙", "上乘", "绝学", "神功"};
	static string[] pathNames = new string[] {"上路", "中路", "下路", "外路"};
	static string[] chineseNumbers = new string[] {"零", "一", "二", "三", "四", "五", "六", "七", "八", "九", "十"};
	// Equip bonuses with ids 200 and up, by id % 100 (see PlayerCaculatedStatus).
	static string[] equipBonusNames = new string[] {"气血", "内力", "暴击", "暴伤", "伤害", "真气", "耗内降低", "冷却降低", "回内", "减伤", "闪避"};

	// Lanes 0-3 (top, center, bottom, outer): where the hit effect shows around the head and
	// which way it points.
	public static Vector3[] enemyDamageEffectPosition = new Vector3[] {
		new Vector3(-60f, -40f, 0f), new Vector3(0f, -60f, 0f), new Vector3(60f, -40f, 0f), new Vector3(0f, 60f, 0f)
	};
	public static float[] enemeyDamageEffectRotateZ = new float[] {-30f, 0f, 30f, 180f};
	public static Vector3[] playerDamageEffectPosition = new Vector3[] {
		new Vector3(-60f, 40f, 0f), new Vector3(0f, 60f, 0f), new Vector3(60f, 40f, 0f), new Vector3(0f, -60f, 0f)
	};
	public static float[] playerDamageEffectRotateZ = new float[] {210f, 180f, 150f, 0f};

	// Late effects that fight on with the qi left after a clash (BattleController.ExtraSkillFight).
	public static List<int> extraSkillFightEffectId = new List<int> {20, 39, 44, 46};

	public static string getChineseNumber(int number)
	{
		return number >= 0 && number < chineseNumbers.Length ? chineseNumbers[number] : number.ToString();
	}

	public static string getTierName(int tier)
	{
		return tierNames[tier];
	}

	/// <summary>
	/// Lane name; neigong and qinggong (path 7 and 8) have none.
	/// </summary>
	public static string getWugongPath(int path)
	{
		return path >= 0 && path < pathNames.Length ? pathNames[path] : string.Empty;
	}

	/// <summary>
	/// Level 37 is 四重八层 (stage 4, level 8 of it); level 100 is 十重圆满.
	/// </summary>
	public static string getLevelName(int level)
	{
		return GetLevelName(level, string.Empty);
	}

	/// <summary>
	/// The stage on the first line, so Substring(0, 2) gives e.g. "三重".
	/// </summary>
	public static string getTwoLinesWugongLevel(int level)
	{
		return GetLevelName(level, "\n");
	}

	static string GetLevelName(int level, string separator)
	{
		if (level >= 100)
		{
			return "十重" + separator + "圆满";
		}
		return getChineseNumber(level / 10 + 1) + "重" + separator + getChineseNumber(level % 10 + 1) + "层";
	}

	/// <summary>
	/// Exp needed to go from level to level + 1: 60 + 12 per level, times (tier + 1) / 2, and half
	/// again for neigong and qinggong, which get full offline exp (pad skills get half).
	/// </summary>
	public static int GetLevelExp(int tier, int level, int type)
	{
		int exp = (60 + 12 * level) * (tier + 1) / 2;
		return type >= 7 ? exp * 3 / 2 : exp;
	}

	public static int getWugongLevelExp(Wugong wugong)
	{
		return GetLevelExp(wugong.tier, wugong.level, wugong.type);
	}

	public static int getWugongLevelUpLeft(Wugong wugong)
	{
		return getWugongLevelExp(wugong) - wugong.exp;
	}

	/// <summary>
	/// Adds exp the same way ControlsWugongLevelUp.PreviewChange simulates it: a surplus carries
	/// over, and the last level of the stage keeps full exp and sets limited. A limited wugong
	/// gains nothing. Returns true when the level went up. Exp bonuses are applied by the callers
	/// (UtilsPlayer.getExpFactor), so playerData is not read.
	/// </summary>
	public static bool levelUpWugong(Wugong wugong, int exp, PlayerData playerData)
	{
		if (wugong.limited)
		{
			return false;
		}
		int previousLevel = wugong.level;
		int leftExp = exp;
		int cap = wugong.breakThroughStage * 10;
		for (int i = wugong.level; i < cap; i++)
		{
			int fullLevelExp = GetLevelExp(wugong.tier, i, wugong.type);
			if (wugong.exp + leftExp > fullLevelExp)
			{
				leftExp -= fullLevelExp - wugong.exp;
				if (i == cap - 1)
				{
					wugong.exp = fullLevelExp;
					wugong.limited = true;
					break;
				}
				wugong.exp = 0;
				wugong.level = i + 1;
			}
			else
			{
				wugong.exp += leftExp;
				break;
			}
		}
		return wugong.level > previousLevel;
	}

	/// <summary>
	/// Percent added to the breakthrough chance: 0.5 per book, scaled by book tier over wugong tier,
	/// at most 30.
	/// </summary>
	public static float GetBookBreakThroughRateUp(int bookTier, int bookCount, int wugongTier)
	{
		return Mathf.Min(30f, bookCount * 0.5f * bookTier / wugongTier);
	}

	/// <summary>
	/// Attribute and skill bonuses (statusWugongNames order) of every stage completed at level.
	/// </summary>
	public static int[] GetLevelRewardValues(Wugong wugong, int level)
	{
		int[] values = new int[statusWugongNames.Length];
		for (int i = 0; i < wugong.statusBonusType.Length && (i + 1) * 10 <= level; i++)
		{
			int type = wugong.statusBonusType[i];
			if (type > 0 && type <= values.Length)
			{
				values[type - 1] += wugong.statusBonusValue[i];
			}
		}
		return values;
	}

	/// <summary>
	/// The status bonus of a stage (1-10), or with total set, everything gained up to that stage.
	/// </summary>
	public static string getWugongStatusBonusStringInLevel(Wugong wugong, int stage, bool total)
	{
		int[] values = total ? GetLevelRewardValues(wugong, stage * 10) : new int[statusWugongNames.Length];
		int type = wugong.statusBonusType[stage - 1];
		if (!total && type > 0 && type <= values.Length)
		{
			values[type - 1] = wugong.statusBonusValue[stage - 1];
		}
		string text = string.Empty;
		for (int i = 0; i < values.Length; i++)
		{
			if (values[i] != 0)
			{
				text += statusWugongNames[i] + values[i] + " ";
			}
		}
		return text == string.Empty ? "无" : text.TrimEnd();
	}

	/// <summary>
	/// The effect unlocked at the end of a stage (1-10): a skill or static effect with its level,
	/// or an equip bonus (id 200 and up) with its percent.
	/// </summary>
	public static string getWugongEquipBonusStringInLevel(Wugong wugong, int stage)
	{
		int id = wugong.equipBonusType[stage - 1];
		int value = wugong.equipBonusValue[stage - 1];
		if (id >= 200)
		{
			int kind = id % 100;
			if (kind >= 5 && kind < 5 + equipBonusNames.Length)
			{
				return equipBonusNames[kind - 5] + "+" + value + (kind == 13 ? "/秒" : "%");
			}
		}
		List<WugongEffect> effects = new List<WugongEffect>(wugong.skillEffect);
		effects.AddRange(wugong.staticEffect);
		WugongEffect effect = effects.Find(e => e.id == id && e.getWugongLevel == stage * 10);
		return effect != null ? effect.name + effect.displayLevel : "无";
	}

	/// <summary>
	/// Cooldown reduction from shenfa, as a fraction: 0.1% per point up to 100, 0.05% up to 300,
	/// then 0.02% (100 gives 0.1, 300 gives 0.2).
	/// </summary>
	public static float GetCDReduceFromShenfa(int shenfa)
	{
		if (shenfa > 300)
		{
			return 0.2f + (shenfa - 300) * 0.0002f;
		}
		if (shenfa > 100)
		{
			return 0.1f + (shenfa - 100) * 0.0005f;
		}
		return shenfa * 0.001f;
	}

	public static float GetCurrentCD(Wugong wugong, int shenfa, float cdReduce)
	{
		return wugong.cd * (1f - GetCDReduceFromShenfa(shenfa)) * (1f - cdReduce);
	}

	/// <summary>
	/// Shenfa with all bonuses, as the player's FightMan gets it.
	/// </summary>
	public static int GetPlayerShenfa(PlayerData playerData)
	{
		PlayerCaculatedStatus status = new PlayerCaculatedStatus(playerData);
		return status.shenfa + status.shenfaUp;
	}

	/// <summary>
	/// The skill matching a pad type (1-6); 0 without a status.
	/// </summary>
	public static int getWugongValueByType(int type, PlayerCaculatedStatus s)
	{
		if (s == null)
		{
			return 0;
		}
		return ByIndex(type, s.quanzhang + s.quanzhangUp, s.zhitui + s.zhituiUp, s.daofa + s.daofaUp,
			s.jianfa + s.jianfaUp, s.qimen + s.qimenUp, s.anqi + s.anqiUp);
	}

	/// <summary>
	/// The attribute matching qiStatus (1-5); 0 without a status.
	/// </summary>
	public static int getStatusValueByType(int qiStatus, PlayerCaculatedStatus s)
	{
		if (s == null)
		{
			return 0;
		}
		return ByIndex(qiStatus, s.bili + s.biliUp, s.qili + s.qiliUp, s.gengu + s.genguUp,
			s.wuxing + s.wuxingUp, s.shenfa + s.shenfaUp);
	}

	static int ByIndex(int oneBasedIndex, params int[] values)
	{
		return oneBasedIndex >= 1 && oneBasedIndex <= values.Length ? values[oneBasedIndex - 1] : 0;
	}

	/// <summary>
	/// Level-grown damage plus the fighter's matching skill times the damage factor, as the detail
	/// panel shows it.
	/// </summary>
	public static int GetWugongCurrentDamage(Wugong wugong, FightMan fightMan)
	{
		int skill = ByIndex(wugong.type, fightMan.quanzhang, fightMan.zhitui, fightMan.daofa,
			fightMan.jianfa, fightMan.qimen, fightMan.anqi);
		return (int)(wugong.damage * (1 + wugong.level * wugongDamageLevelGrowth))
			+ (int)(damageWugongFactors[wugong.dmgFactorTier - 1] * skill);
	}

	public static int GetWugongCurrentQi(Wugong wugong, FightMan fightMan)
	{
		int status = ByIndex(wugong.qiStatus, fightMan.bili, fightMan.qili, fightMan.gengu,
			fightMan.wuxing, fightMan.shenfa);
		return (int)(wugong.qi * (1 + wugong.level * wugongQiLevelGrowth))
			+ (int)(qiStatusFactors[wugong.qiFactorTier - 1] * status);
	}

	/// <summary>
	/// Friend credit an NPC asks for lending this wugong: 10 per tier plus 1 per 5 levels.
	/// </summary>
	public static int GetWugongSupportCost(Wugong wugong)
	{
		return wugong.tier * 10 + wugong.level / 5;
	}

	public static int GetLeveledValue(int baseValue, float growth, int level)
	{
		return (int)(baseValue * (1 + growth * level));
	}

	/// <summary>
	/// Strength of the player with everything equipped; about 40 at the start.
	/// </summary>
	public static int GetStrengthScore(PlayerData playerData)
	{
		PlayerCaculatedStatus s = new PlayerCaculatedStatus(playerData);
		List<Wugong> wugongs = new List<Wugong> {playerData.equippedNeigong, playerData.equippedQinggong};
		wugongs.AddRange(playerData.equippedWugongList);
		int attributes = s.bili + s.biliUp + s.qili + s.qiliUp + s.gengu + s.genguUp + s.wuxing + s.wuxingUp + s.shenfa + s.shenfaUp;
		int skills = s.quanzhang + s.quanzhangUp + s.zhitui + s.zhituiUp + s.daofa + s.daofaUp
			+ s.jianfa + s.jianfaUp + s.qimen + s.qimenUp + s.anqi + s.anqiUp;
		return StrengthScore(s.hp, s.mp, attributes, skills, wugongs, -1);
	}

	/// <summary>
	/// Strength of an NPC fighting at level, with its stats grown as FightMan grows them.
	/// </summary>
	public static int GetStrengthScore(NPC npc, int level)
	{
		int bili = GetLeveledValue(npc.bili, npcStatusGrowth, level);
		int qili = GetLeveledValue(npc.qili, npcStatusGrowth, level);
		int gengu = GetLeveledValue(npc.gengu, npcStatusGrowth, level);
		int hp = npc.hp + gengu * 10 + bili * 5;
		int mp = npc.mp + qili * 5;
		if (npc.neigong != null)
		{
			hp += npc.neigong.hpGrowth * level + npc.neigong.hpUp;
			mp += npc.neigong.mpGrowth * level + npc.neigong.mpUp;
		}
		int attributes = bili + qili + gengu + GetLeveledValue(npc.wuxing, npcStatusGrowth, level)
			+ GetLeveledValue(npc.shenfa, npcStatusGrowth, level);
		int skills = 0;
		foreach (int skill in new int[] {npc.quanzhang, npc.zhitui, npc.daofa, npc.jianfa, npc.qimen, npc.anqi})
		{
			skills += GetLeveledValue(skill, npcStatusGrowth, level);
		}
		List<Wugong> wugongs = new List<Wugong> {npc.neigong, npc.qinggong};
		wugongs.AddRange(npc.wugongList);
		return StrengthScore(hp, mp, attributes, skills, wugongs, level);
	}

	/// <summary>
	/// (hp + mp) / 20 + attributes / 2 + skills / 6, plus tier * (level + 10) / 10 for each
	/// wugong; a level of -1 takes each wugong's own level.
	/// </summary>
	static int StrengthScore(int hp, int mp, int attributes, int skills, List<Wugong> wugongs, int level)
	{
		int score = (hp + mp) / 20 + attributes / 2 + skills / 6;
		foreach (Wugong wugong in wugongs)
		{
			if (wugong != null)
			{
				score += wugong.tier * ((level < 0 ? wugong.level : level) + 10) / 10;
			}
		}
		return score;
	}

	/// <summary>
	/// Index into DataBase.powerTitle (43 entries): one tier per 25 points up to 正一品上 at 900,
	/// then the six top titles at the thresholds below.
	/// </summary>
	public static int getTierFromStrength(int strength)
	{
		int[] topTiers = {1000, 1150, 1300, 1500, 1750, 2000};
		for (int i = topTiers.Length - 1; i >= 0; i--)
		{
			if (strength >= topTiers[i])
			{
				return 37 + i;
			}
		}
		return Mathf.Clamp(strength / 25, 0, 36);
	}

	public static List<int> ShuffleList(List<int> list)
	{
		List<int> shuffled = new List<int>(list);
		for (int i = shuffled.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int temp = shuffled[i];
			shuffled[i] = shuffled[j];
			shuffled[j] = temp;
		}
		return shuffled;
	}

	// Prefabs load from Resources like LoaderImage's FX2D and ItemPrefabs paths.
	public static GameObject getFlyingWugongObject(int prefabId)
	{
		return LoadPrefab("WugongPrefabs/Wugong_" + prefabId);
	}

	public static GameObject getHeadEffectObject(int index)
	{
		return LoadPrefab("FX2D/Head_" + index);
	}

	public static GameObject getFlyingEffectObject(int effectId)
	{
		return LoadPrefab("FX2D/Flying_" + effectId);
	}

	public static GameObject getTakingDamageEffectObject(int path)
	{
		return LoadPrefab("FX2D/Damage_" + path);
	}

	static GameObject LoadPrefab(string path)
	{
		return (GameObject)Resources.Load(path, typeof(GameObject));
	}
}
