using System.Collections.Generic;
using System.Linq;
using Xunit;

// The rules the wugong, status and strength classes add.
public class GameRulesTests
{
	static PlayerData NewPlayer()
	{
		var p = new PlayerData();
		p.init();
		return p;
	}

	static Wugong W(int id, int level) => DatabaseWugong.LoadWugongFromIdLevel(id, level);

	[Fact]
	public void LevelUpCarriesSurplusAndStopsAtTheBottleneck()
	{
		Wugong w = W(1, 0); // tier 1 pad skill: 60 exp for level 0, 72 for level 1, cap at stage 5
		// Exactly 60 exp fills level 0 without levelling. The next 77 make 137: 60 for level 0, 72
		// for level 1, and 5 left at level 2.
		Assert.False(WugongUtils.levelUpWugong(w, 60, null));
		Assert.Equal((0, 60), (w.level, w.exp));
		Assert.True(WugongUtils.levelUpWugong(w, 77, null));
		Assert.Equal((2, 5), (w.level, w.exp));

		// A stage-5 cap stops the skill at level 49. Its exp is held at that level's full
		// requirement and it is marked limited, so further exp is refused.
		Assert.True(WugongUtils.levelUpWugong(w, 1000000, null));
		Assert.Equal(49, w.level);
		Assert.True(w.limited);
		Assert.Equal(WugongUtils.GetLevelExp(1, 49, 1), w.exp);
		Assert.False(WugongUtils.levelUpWugong(w, 1000000, null));
		Assert.Equal((49, WugongUtils.GetLevelExp(1, 49, 1)), (w.level, w.exp));
		// A limited wugong takes nothing, not even exp, and stays at exp 0.
		Wugong limited = W(1, 10);
		limited.limited = true;
		Assert.False(WugongUtils.levelUpWugong(limited, 1000, null));
		Assert.Equal((10, 0), (limited.level, limited.exp));

		// Higher tiers, neigong and qinggong need more exp per level.
		Assert.Equal(60, WugongUtils.GetLevelExp(1, 0, 1));
		Assert.Equal(90, WugongUtils.GetLevelExp(1, 0, 7));
		Assert.Equal(210, WugongUtils.GetLevelExp(6, 0, 1));
	}

	[Fact]
	public void BreakthroughLimitsRiseToTheLastStageAndTighterForHigherTiers()
	{
		int[][] limits = WugongUtils.wugongBreakthroughLimit;
		Assert.Equal(6, limits.Length);
		for (int t = 0; t < limits.Length; t++)
		{
			// Each tier's limits end at stage 10 and rise strictly. Each later tier has more
			// stages and a first limit no higher than the tier before.
			Assert.Equal(10, limits[t][^1]);
			Assert.True(limits[t].Zip(limits[t].Skip(1), (a, b) => a < b).All(x => x));
			if (t > 0) Assert.True(limits[t].Length > limits[t - 1].Length && limits[t][0] <= limits[t - 1][0]);
		}
		// A loaded wugong starts capped at its tier's first limit.
		Assert.Equal(5, W(1, 0).breakThroughStage);
		Assert.Equal(3, W(80, 0).breakThroughStage);
		Assert.Equal(2, W(150, 0).breakThroughStage);
		Wugong top = W(150, 0);
		WugongUtils.levelUpWugong(top, 1000000, null);
		// A stage caps at ten times the stage minus one: stage 2 stops at 19, as stage 5 stops at
		// 49 above.
		Assert.Equal((19, true), (top.level, top.limited));
	}

	[Fact]
	public void AStrongerFighterScoresHigherAndTheTierFollowsTheScore()
	{
		PlayerData p = NewPlayer();
		int start = WugongUtils.GetStrengthScore(p);
		p.bili += 40;
		int stronger = WugongUtils.GetStrengthScore(p);
		// Worked number: 40 bili adds 40 / 2 + 40 * 5 / 20 = 20 + 10 = 30 to the score.
		Assert.Equal(start + 40 / 2 + 40 * 5 / 20, stronger);
		Wugong w = W(5, 0);
		p.equippedWugongList.Add(w);
		// Equipping wugong 5 at level 0 adds 6.
		Assert.Equal(stronger + 6, WugongUtils.GetStrengthScore(p));
		w.level = 50;
		Assert.True(WugongUtils.GetStrengthScore(p) > stronger + 6 * 6);
		NPC king = DatabaseNPC.LoadNPCFromId(2107, 1);
		Assert.True(WugongUtils.GetStrengthScore(king, 50) > WugongUtils.GetStrengthScore(king, 10));

		int last = DataBase.powerTitle.Length - 1;
		// Score to tier: 0–24 is tier 0, 25 is tier 1, 900–999 is 36, 1000 is 37, 1999 is 41, and
		// 2000 and up is the last tier, 42. The tier never falls as the score rises.
		Assert.Equal(new[] { 0, 0, 1, 36, 36, 37, 41, last, last },
			new[] { 0, 24, 25, 900, 999, 1000, 1999, 2000, 99999 }.Select(WugongUtils.getTierFromStrength));
		Assert.Equal(42, last);
		for (int s = 1; s < 2100; s++)
			Assert.True(WugongUtils.getTierFromStrength(s) >= WugongUtils.getTierFromStrength(s - 1));
	}

	[Fact]
	public void ShenfaAndCdReduceShortenTheCooldownInSteps()
	{
		var w = new Wugong { cd = 10 };
		float Cd(int shenfa, float reduce) => WugongUtils.GetCurrentCD(w, shenfa, reduce);
		// A cd of 10 drops by 0.5 at 50 shenfa, 1 at 100, 1.5 at 200, 2 at 300 and 3 at 800. A 0.5
		// reduce then halves it: 9 * 0.5 = 4.5.
		Assert.Equal(10f, Cd(0, 0), 3);
		Assert.Equal(9.5f, Cd(50, 0), 3);
		Assert.Equal(9f, Cd(100, 0), 3);
		Assert.Equal(8.5f, Cd(200, 0), 3);
		Assert.Equal(8f, Cd(300, 0), 3);
		Assert.Equal(7f, Cd(800, 0), 3);
		Assert.Equal(4.5f, Cd(100, 0.5f), 3);
		for (int s = 1; s < 1000; s++)
			Assert.True(Cd(s, 0) < Cd(s - 1, 0));
	}

	[Fact]
	public void EquippedStagesEquipBonusesAndTitlesShowInTheCalculatedStatus()
	{
		PlayerData p = NewPlayer();
		var none = new PlayerCaculatedStatus(p);
		Assert.Equal((0, 0, 0f, 0f), (none.quanzhangUp, none.biliUp, none.dmgBoost, none.cdReduce));

		// Wugong 1: stage 1 gives 拳掌+1, stage 2 勇+1; wugong 41 gives 会心 (crit +1%) at level 10.
		Wugong quan = W(1, 19);
		Wugong sword = W(41, 9);
		p.equippedWugongList.AddRange(new[] { quan, sword });
		var s = new PlayerCaculatedStatus(p);
		Assert.Equal((1, 0, 0), (s.quanzhangUp, s.biliUp, s.jianfaUp));
		float crit = s.criticalRate;
		quan.level = 20;
		sword.level = 10;
		s = new PlayerCaculatedStatus(p);
		Assert.Equal((1, 1, 2), (s.quanzhangUp, s.biliUp, s.jianfaUp));
		Assert.Equal(crit + 0.01f + 0.001f, s.criticalRate, 4);

		// An equip bonus of id 200 and up counts from its stage: 212 is cooldown -10%.
		sword.equipBonusType[1] = 212;
		sword.equipBonusValue[1] = 10;
		// The bonus in slot 1 gives nothing at level 10 and 10% at level 20.
		Assert.Equal(0f, new PlayerCaculatedStatus(p).cdReduce);
		sword.level = 20;
		Assert.Equal(0.1f, new PlayerCaculatedStatus(p).cdReduce, 4);

		// Neigong and qinggong: hp, mp and shenfa from their level.
		var before = new PlayerCaculatedStatus(p);
		p.equippedNeigong = W(79, 10);
		p.equippedQinggong = W(109, 10);
		s = new PlayerCaculatedStatus(p);
		// Neigong 79 and qinggong 109 at level 10 add 4 * 10 + 50 + 10 hp and 3 * 10 + 40 mp.
		Assert.Equal(before.hp + 4 * 10 + 50 + 10, s.hp);
		Assert.Equal(before.mp + 3 * 10 + 40, s.mp);
		Assert.Equal(before.shenfaUp + 1 + 1, s.shenfaUp);

		// Titles: 89 and 90 (刚猛 1 and 2) stack to level 3, 129 takes 1% off the cooldown.
		p.title1 = 89;
		p.title2 = 90;
		p.title3 = 129;
		s = new PlayerCaculatedStatus(p);
		// 刚猛 at level 3 is 6%, the same step the item effect shows as 2%/4%/6%.
		Assert.Equal(0.06f, s.dmgBoost, 4);
		// The cooldown reduce is 0.10 from the sword's bonus plus 0.01 from title 129.
		Assert.Equal(0.11f, s.cdReduce, 4);
	}

	[Fact]
	public void WugongsAreTheSameByIdAndCopiesAreTheirOwn()
	{
		List<Wugong> list = NewPlayer().wugongList;
		// Wugongs compare by id, so a level-99 copy of 14 removes the level-30 one from the list.
		Assert.Contains(W(14, 30), list);
		Assert.DoesNotContain(W(2, 0), list);
		Assert.True(list.Remove(W(14, 99)));
		Assert.DoesNotContain(W(14, 0), list);

		WugongEffect e = DatabaseWugong.LoadWugongEffectFromId(1);
		var c = new WugongEffect(e) { level = 5 };
		c.values[0] = 99;
		c.chances[0] = 99;
		c.buffDurations[0] = 99;
		// Changing a copied effect's arrays leaves the source effect at its loaded values.
		Assert.Equal((1, 3, 15, 3), (e.level, e.values[0], e.chances[0], e.buffDurations[0]));
		Assert.Equal((7, 99), (c.getValue(), new WugongEffect(c) { level = 1 }.getValue()));

		Wugong w = W(5, 50);
		var copy = new Wugong(w);
		copy.staticEffect[0].level = 9;
		copy.statusBonusValue[0] = 9;
		copy.skillEffect.Clear();
		// A copied wugong owns its effect list, bonus values and static effects.
		Assert.Equal((1, 6), (w.staticEffect[0].level, w.statusBonusValue[0]));
		Assert.NotEmpty(w.skillEffect);
	}

	[Fact]
	public void SectReputationIsMeasuredAgainstTheSectThresholds()
	{
		PlayerData p = NewPlayer();
		p.menPaiIndex = 1;
		p.menPaiRep = 50;
		// A snapshot taken before the reputation rises from 50 to 150, crossing the sect's first
		// threshold.
		var before = new PlayerCopy(p);
		p.menPaiRep = 150;
		// The sect's first threshold is 100 (the general one 200); sect 1's titles start at 33.
		Assert.Equal(new List<int> { 33 }, DatabaseTitle.getNewTitles(before, p, 1, 1));
	}
}
