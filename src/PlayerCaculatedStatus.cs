using System;
using System.Collections.Generic;

/// <summary>
/// The player's stats with everything equipped: base attributes from PlayerData, "Up" bonuses from
/// the stages reached by the equipped neigong, qinggong and pad wugongs, and boosts from the static
/// effects of wugongs, items and titles and from wugong equip bonuses (ids 200 and up). Rates are
/// fractions, e.g. 0.25 is 25%.
/// </summary>
public class PlayerCaculatedStatus
{
	public string name;
	public int bili, qili, gengu, wuxing, shenfa, quanzhang, zhitui, daofa, jianfa, qimen, anqi;
	public int biliUp, qiliUp, genguUp, wuxingUp, shenfaUp, quanzhangUp, zhituiUp, daofaUp, jianfaUp, qimenUp, anqiUp;
	public int hp, mp, speed;
	public float mpGen;
	public float criticalRate, criticalDmgBoost, dmgBoost, zhenqiBoost, mpReduce, cdReduce;
	public float dodgeRate;
	public float[] defRates = new float[3];
	public float[] dodgeRates = new float[3];
	public Wugong neigong, qinggong;
	public string neigongName = "基本内功";
	public string qinggongName = "基本轻功";

	float hpBoost, mpBoost, defBoost, dodgeBoost;

	public PlayerCaculatedStatus(PlayerData playerData)
	{
		name = playerData.name;
		speed = playerData.speed;
		neigong = playerData.equippedNeigong;
		qinggong = playerData.equippedQinggong;
		if (neigong != null)
			neigongName = neigong.name;
		if (qinggong != null)
			qinggongName = qinggong.name;

		List<Wugong> equipped = new List<Wugong> { neigong, qinggong };
		equipped.AddRange(playerData.equippedWugongList);
		equipped.RemoveAll(w => w == null);

		// Stage status bonuses, in statusWugongNames order, and equip bonuses reached at (slot+1)*10.
		int[] up = new int[11];
		foreach (Wugong w in equipped) {
			int[] values = WugongUtils.GetLevelRewardValues(w, w.level);
			for (int i = 0; i < values.Length && i < up.Length; i++)
				up[i] += values[i];
			for (int i = 0; i < w.equipBonusType.Length; i++) {
				if (w.equipBonusType[i] >= 200 && w.level >= (i + 1) * 10)
					AddBonus(w.equipBonusType[i] % 100, w.equipBonusValue[i]);
			}
		}

		// Static effects of wugongs and items stack by level as in battle; titles add theirs.
		Dictionary<int, WugongEffect> effects = new FightMan().getStaticEffects(playerData);
		foreach (int titleId in new int[] { playerData.title1, playerData.title2, playerData.title3 }) {
			Title title = DatabaseTitle.LoadTitleJson(titleId);
			if (title == null)
				continue;
			foreach (WugongEffect e in title.effectList) {
				if (effects.ContainsKey(e.id))
					effects[e.id].level = Math.Min(effects[e.id].level + e.level, e.maxLevel);
				else
					effects[e.id] = new WugongEffect(e);
			}
		}
		foreach (WugongEffect e in effects.Values) {
			if (e.id > 100 && e.id < 200)
				AddBonus(e.id % 100, e.getValue());
		}

		bili = playerData.bili;
		qili = playerData.qili;
		gengu = playerData.gengu;
		wuxing = playerData.wuxing;
		shenfa = playerData.shenfa;
		quanzhang = playerData.quanzhang;
		zhitui = playerData.zhitui;
		daofa = playerData.daofa;
		jianfa = playerData.jianfa;
		qimen = playerData.qimen;
		anqi = playerData.anqi;
		biliUp = up[0];
		qiliUp = up[1];
		genguUp = up[2];
		wuxingUp = up[3];
		shenfaUp = up[4] + (qinggong != null ? (int)qinggong.GetCurrentShenfaUp() : 0);
		quanzhangUp = up[5];
		zhituiUp = up[6];
		daofaUp = up[7];
		jianfaUp = up[8];
		qimenUp = up[9];
		anqiUp = up[10];

		hp = UtilsPlayer.getDisplayHp(playerData, hpBoost, gengu + genguUp, bili + biliUp);
		mp = UtilsPlayer.getDisplayMp(playerData, mpBoost, qili + qiliUp);
		mpGen += playerData.mpGen + (neigong != null ? neigong.mpGen : 0);

		// Crit from bili is piecewise linear, as for NPC fighters: 50 gives 0.05, 150 gives 0.1.
		int totalBili = bili + biliUp;
		if (totalBili > 150)
			criticalRate += (totalBili - 150) * 0.0002f + 0.1f;
		else if (totalBili > 50)
			criticalRate += (totalBili - 50) * 0.0005f + 0.05f;
		else
			criticalRate += totalBili * 0.001f;

		for (int i = 0; i < 3; i++) {
			defRates[i] = playerData.defRates[i] + defBoost + (neigong != null ? neigong.defRates[i] / 100f : 0);
			dodgeRates[i] = playerData.dodgeRates[i] + dodgeBoost + (qinggong != null ? qinggong.dodgeRates[i] / 100f : 0);
		}
		dodgeRate = (dodgeRates[0] + dodgeRates[1] + dodgeRates[2]) / 3f;
	}

	// kind = effect id % 100; value is a percent except mp regeneration.
	void AddBonus(int kind, int value)
	{
		float rate = value / 100f;
		switch (kind) {
		case 5: hpBoost += rate; break;
		case 6: mpBoost += rate; break;
		case 7: criticalRate += rate; break;
		case 8: criticalDmgBoost += rate; break;
		case 9: dmgBoost += rate; break;
		case 10: zhenqiBoost += rate; break;
		case 11: mpReduce += rate; break;
		case 12: cdReduce += rate; break;
		case 13: mpGen += value; break;
		case 14: defBoost += rate; break;
		case 15: dodgeBoost += rate; break;
		}
	}
}
