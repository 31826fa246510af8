using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
	const string Confirm = "click GameEvents/modalPanelObject/confirmButton";
	/// <summary>
	/// {0} is the pad slot, 0 to 3.
	/// </summary>
	const string Pad = "Battle/battleCanvas/pad{0}/wugongButtonPrefab(Clone)";

	// The second story event's fight (two bandits, one after the other), retried from the story
	// list and read through to the battle, with the four starting skills on the pad at this level.
	static BattleController Fight(TestGame game, int level, System.Action<PlayerData> setup = null)
	{
		PlayerData p = StorySceneTests.EnterWithStory(game);
		// The first four skills take this level and fill pad slots 0 to 3, so every fight starts
		// with the same pad.
		for (int i = 0; i < 4; i++)
		{
			p.wugongList[i].level = level;
			p.equippedWugongList.Add(p.wugongList[i]);
			p.wugongPadEquipped[i] = p.wugongList[i].id;
		}
		setup?.Invoke(p);
		// Button [1] is the second story event; the 3.1 s wait covers the move into the event
		// before its dialogue.
		game.Run("click StoryCanvas/mainStoryPanel/mainStoryList/storyButtonPrefab(Clone)[1]", "click StoryCanvas/detailPanel/retryButton", "wait 3.1");
		GameObject canvas = game.Host.Find("Battle/battleCanvas");
		// Reads the dialogue one confirm at a time until the battle canvas shows, giving up after
		// 20 clicks.
		for (int i = 0; i < 20 && !canvas.activeSelf; i++) game.Run(Confirm, "wait 0.1");
		return game.Host.Find("Battle").GetComponent<BattleController>();
	}

	static void ReadOn(TestGame game, string until)
	{
		GameObject target = game.Host.Find(until);
		// At most 20 confirms, 0.2 s apart, so a target that never shows cannot hang the test.
		for (int i = 0; i < 20 && !target.activeInHierarchy; i++) game.Run(Confirm, "wait 0.2");
	}

	[Fact]
	public void AutoFightBeatsBothWavesAndTheWinIsRewarded()
	{
		using var game = new TestGame();
		// Level 60 skills are meant to win within the 60 s the loop below allows (12 waits of 5
		// s).
		BattleController battle = Fight(game, 60);
		Assert.Equal("event:/Music/Zhandou", FMODUnity.RuntimeManager.Playing);
		string screen = game.Show();
		Assert.Contains("playerManager/name: 测试侠", screen);
		Assert.Contains("enemyManager/name: 山贼", screen);
		Assert.Contains("enemyManager/hpText: 252 / 252", screen);
		Assert.Contains("pad0/wugongButtonPrefab(Clone)/nameText2: 基本拳法", screen);
		FightMan first = battle.GetFightMan(1);

		game.Run("click Battle/battleCanvas/autoFightButton");
		Assert.Contains("autoFightButtonText: 开", game.Show());
		for (int i = 0; i < 12 && !game.Show().Contains("battleResultText"); i++) game.Run("wait 5");
		Assert.Contains("resultCanvasImage/battleResultText: 胜", game.Show());
		// A new fighter in slot 1 means the second bandit came in after the first fell.
		Assert.NotSame(first, battle.GetFightMan(1));
		Assert.Equal(0, battle.GetFightMan(1).hp);

		game.Run("click Battle/battleCanvas/closeBattleButton");
		Assert.Equal("event:/Music/Main", FMODUnity.RuntimeManager.Playing);
		Assert.False(game.Host.Find("Battle/battleCanvas").activeSelf);
		ReadOn(game, "GameEvents/modalPanelObject/trophyPanel");
		Assert.Contains("trophyText: 江湖声望上升:10", game.Show());
		Assert.Contains(1, UniversalClass.playerData.clearedSpecialEventList);
		Assert.DoesNotContain(1, UniversalClass.playerData.waitingSpecialEventIds);
		Assert.Contains("mainStoryList/storyButtonPrefab(Clone)[1]/clearedObj: 已完成", game.Show());
	}

	[Fact]
	public void TheEnemyFightsOnItsOwnAndQuittingForfeits()
	{
		using var game = new TestGame();
		BattleController battle = Fight(game, 1);
		FightMan player = battle.GetFightMan(0);
		game.Run("wait 12");
		Assert.True(player.hp < player.maxHp);

		game.Run("click Battle/battleCanvas/quitBattleButton");
		Assert.Contains("battleResultText: 败", game.Show());
		game.Run("click Battle/battleCanvas/closeBattleButton", "wait 0.1", Confirm, "wait 0.2");
		Assert.Contains("eventString: 山贼抢走了些许盘缠，扬长而去。", game.Show());
		game.Run(Confirm);
		Assert.False(game.Host.Find("GameEvents/modalPanelObject").activeSelf);
		Assert.Contains(1, UniversalClass.playerData.waitingSpecialEventIds);
		Assert.DoesNotContain(1, UniversalClass.playerData.clearedSpecialEventList);
	}

	[Fact]
	public void PadButtonsKeepTheirCooldownsAndSpendMp()
	{
		using var game = new TestGame();
		// The equipped 飞刀 cuts cooldowns by 1%, as the fighter's own cooldowns have it; a friend
		// lends a skill for this one fight.
		PlayerData player0 = null;
		BattleController battle = Fight(game, 10, p =>
		{
			player0 = p;
			p.equippedWeaponItem = DatabaseItem.LoadItemFromId(97);
			p.supportNpc = DatabaseNPC.LoadNPCFromId(1, 10);
			p.supportWugong = DatabaseWugong.LoadWugongFromIdLevel(40, 10);
		});
		Assert.Contains("extraButtonHolder/wugongButtonPrefab(Clone)/nameText2: 基本剑法", game.Show());
		// The friend's NPC is used up once the battle starts; only the lent skill stays on the
		// extra holder.
		Assert.Null(player0.supportNpc);
		FightMan player = battle.GetFightMan(0);
		var button = game.Host.Find(string.Format(Pad, 0)).GetComponent<WugongFireButton>();
		Assert.Equal(player.wugongCDs[0], button.cd, 4);
		Assert.True(button.isCoolDown);
		// The pad opens on cooldown, about half of it already run.
		Assert.InRange(button.currentCdLeftFloat, button.cd / 2 - 0.2f, button.cd / 2);

		float mp = player.mp;
		game.Run("click " + string.Format(Pad, 0));
		// A click while cooling fires nothing and spends no mp.
		Assert.Equal(mp, player.mp);
		game.Run("wait " + (button.cd / 2));
		Assert.False(button.isCoolDown);
		game.Run("click " + string.Format(Pad, 0));
		Assert.Equal(mp - button.mpCost, player.mp, 3);
		Assert.True(button.isCoolDown);
		Assert.InRange(button.currentCdLeftFloat, button.cd - 0.1f, button.cd);
		Assert.Contains("floatingWugongObjectPrefab(Clone)/wugongDisplayText: 基本拳法", game.Show());

		var other = game.Host.Find(string.Format(Pad, 1)).GetComponent<WugongFireButton>();
		// One mp short of the cost: with its cooldown over, the button shows enableImage, and a
		// click neither fires nor spends.
		player.mp = other.mpCost - 1;
		game.Run("wait " + (other.cd / 2));
		Assert.True(game.Host.Find(string.Format(Pad, 1) + "/enableImage").activeSelf);
		game.Run("click " + string.Format(Pad, 1));
		Assert.False(other.isCoolDown);
		Assert.Equal(other.mpCost - 1, player.mp, 3);
		var friend = game.Host.Find("Battle/battleCanvas/extraButtonHolder/wugongButtonPrefab(Clone)").GetComponent<WugongFireButton>();
		// The lent skill costs nothing, so it fires even with mp this low.
		Assert.Equal(0, friend.mpCost);
		game.Run("click Battle/battleCanvas/extraButtonHolder/wugongButtonPrefab(Clone)");
		Assert.True(friend.isCoolDown);
	}

	// A fight where only the skills fired by the test fly: the enemy's loop stopped, its dodge and
	// defence at nothing.
	static BattleController QuietFight(TestGame game)
	{
		BattleController battle = Fight(game, 10);
		// Stopping by name works only because the controller started this loop by its name.
		battle.StopCoroutine("EnemySkillLoop");
		FightMan enemy = battle.GetFightMan(1);
		enemy.dodgeRates = new float[3];
		enemy.defRates = new float[3];
		return battle;
	}

	[Fact]
	public void SkillsFlyTheirLanesClashAndDamageByDefenceDodgeAndCrit()
	{
		using var game = new TestGame();
		BattleController battle = QuietFight(game);
		FightMan player = battle.GetFightMan(0), enemy = battle.GetFightMan(1);
		// A crit rate below 0 means the first hits never crit, so their damage can be bounded.
		player.criticalRate = -1;
		Wugong mine = player.wugongList[2], theirs = enemy.wugongList[0];
		// The same path puts both skills on one lane, so they meet and clash.
		Assert.Equal(mine.path, theirs.path);

		// Both on the same lane: they meet halfway, the stronger qi goes on and hits.
		battle.FireSkill(mine, 0, mine.flyingSpeed);
		battle.FireSkill(theirs, 1, theirs.flyingSpeed);
		GameObject lane = game.Host.Find("Battle/battleCanvas/topFlyingParent");
		Assert.Equal(2, lane.GetComponentsInChildren<FlyingWugong>().Length);
		game.Run("wait 3");
		Assert.Equal(0, lane.GetComponentsInChildren<FlyingWugong>().Single().side);
		game.Run("wait 2");
		Assert.Empty(lane.GetComponentsInChildren<FlyingWugong>());
		Assert.Equal(player.maxHp, player.hp);
		int hit = enemy.maxHp - enemy.hp;
		int damage = WugongUtils.GetWugongCurrentDamage(mine, player);
		// Damage varies by ±20%, and one is allowed for rounding: for damage 100 the hit lies in
		// 79 to 120.
		Assert.InRange(hit, (int)(damage * 0.8f) - 1, (int)(damage * 1.2f));

		// A sure dodge misses; a sure hit through it with a sure crit does half as much again.
		enemy.dodgeRates[0] = 1;
		enemy.hp = enemy.maxHp;
		battle.FireSkill(mine, 0, mine.flyingSpeed);
		game.Run("wait 4.5");
		Assert.Contains("floatingDamageText/damageText: 闪避", game.Show());
		Assert.Equal(enemy.maxHp, enemy.hp);
		enemy.isSureHit = enemy.isSureCritical = true;
		battle.FireSkill(mine, 0, mine.flyingSpeed);
		game.Run("wait 4.5");
		hit = enemy.maxHp - enemy.hp;
		// A crit is 1.5 times: for damage 100 the hit lies in 118 to 180, two allowed for
		// rounding.
		Assert.InRange(hit, (int)(damage * 0.8f * 1.5f) - 2, (int)(damage * 1.2f * 1.5f));
		Text number = game.Host.Find("Battle/battleCanvas/enemyMoveInAnimator/enemyManager/aboveHeadHolder")
			.GetComponentsInChildren<Text>().Last(t => t.name == "damageText");
		Assert.Equal(hit.ToString(), number.text);
		// The crit number shows at size 85; the strike-from-afar test checks crits by this too.
		Assert.Equal(85, number.fontSize);

		// Internal injury and a broken guard take no defence; hp stops at 0.
		var target = new FightMan { hp = 100, defRates = new[] { 0.3f, 0, 0 } };
		// 30% defence: 50 becomes 35, so 100 goes to 65.
		target.dealDamage(50, 0);
		Assert.Equal(65, target.hp);
		target.isNeishang = true;
		// With internal injury the full 50 lands: 65 to 15.
		target.dealDamage(50, 0);
		Assert.Equal(15, target.hp);
		// 15 less 50 stops at 0 rather than going negative.
		target.dealDamage(50, 3);
		Assert.Equal(0, target.hp);
	}

	[Fact]
	public void SkillEffectsHealAndBuffsShowTheirIconsAndWearOff()
	{
		using var game = new TestGame();
		BattleController battle = QuietFight(game);
		FightMan player = battle.GetFightMan(0), enemy = battle.GetFightMan(1);
		// 吸血 at its first level heals a tenth of the damage dealt.
		Wugong leech = DatabaseWugong.LoadWugongFromIdLevel(5, 20);
		// A chance of 100 makes the effect fire on every hit.
		leech.skillEffect[0].chances = new[] { 100 };
		player.hp = 100;
		// Enough hp that the hit cannot kill, so the whole damage counts for the heal.
		enemy.hp = enemy.maxHp = 10000;
		battle.FireSkill(leech, 0, leech.flyingSpeed);
		game.Run("wait 4.5");
		// The heal is truncated: 437 dealt gives 43.
		int heal = (int)((enemy.maxHp - enemy.hp) * 0.1f);
		Assert.Equal(100 + heal, player.hp);
		Assert.Contains("playerManager/aboveHeadHolder/floatingHealParentPrefab(Clone)/floatingDamageText/damageText: +" + heal, game.Show());

		WugongEffect sureHit = DatabaseWugong.LoadWugongEffectFromId(43), blind = DatabaseWugong.LoadWugongEffectFromId(25);
		// false puts the effect on the enemy and true on the player, as the flags asserted below
		// show.
		battle.AddBuff(false, player.wugongList[0], sureHit);
		battle.AddBuff(true, enemy.wugongList[0], blind);
		game.Run("wait 2");
		// Adding blindness again at 2 s still leaves a single icon in the player's holder.
		battle.AddBuff(true, enemy.wugongList[0], blind);
		Assert.True(enemy.isSureCritical);
		Assert.True(player.isBlind);
		string screen = game.Show();
		Assert.Contains("enemyBuffHolder/debuffPrefab(Clone)/effectShortName: 中", screen);
		Assert.Single(game.Host.Find("Battle/battleCanvas/playerBuffHolder").GetComponentsInChildren<BuffItemControl>());

		// At 3.1 s the enemy's effect and its icon are gone, while blindness, added again at 2 s,
		// stays; by 5.1 s it is gone too.
		game.Run("wait 1.1");
		Assert.False(enemy.isSureCritical);
		Assert.True(player.isBlind);
		Assert.DoesNotContain("effectShortName: 中", game.Show());
		game.Run("wait 2");
		Assert.False(player.isBlind);
		Assert.DoesNotContain("playerBuffHolder/debuffPrefab", game.Show());
	}

	[Fact]
	public void AStrikeFromAfarKeepsItsCritRoll()
	{
		using var game = new TestGame();
		BattleController battle = QuietFight(game);
		// 乞儿刀 at level 20 strikes from afar (effect 28); its crit rate made sure.
		Wugong strike = DatabaseWugong.LoadWugongFromIdLevel(31, 20);
		strike.skillEffect[0].chances = new[] { 100 };
		strike.criticalRate = 1;
		// No wait follows: a strike from afar must show its crit number during FireSkill itself.
		battle.FireSkill(strike, 0, strike.flyingSpeed);
		Text number = game.Host.Find("Battle/battleCanvas/enemyMoveInAnimator/enemyManager/aboveHeadHolder")
			.GetComponentsInChildren<Text>().Last(t => t.name == "damageText");
		Assert.Equal(85, number.fontSize);
	}

	[Fact]
	public void ASingleEnemyFightEndsWhenTheEnemyFalls()
	{
		using var game = new TestGame();
		BattleController battle = QuietFight(game);
		// One NPC and null after it, so the fight has no second enemy to bring in.
		battle.StartNewFight(UniversalClass.playerData, DatabaseNPC.LoadNPCFromId(1, 1), null);
		battle.GetFightMan(1).hp = 0;
		game.Run("wait 0.5");
		Assert.Contains("battleResultText: 胜", game.Show());
	}

	[Fact]
	public void ScalingAnNpcsFighterLeavesTheNpcsSkillsAlone()
	{
		NPC npc = DatabaseNPC.LoadNPCFromId(1, 10);
		int level = npc.wugongList[0].level;
		// Scaling the fighter must leave the NPC's own skill objects at their levels.
		new FightMan(npc).StatusAdjust(60);
		Assert.Equal(level, npc.wugongList[0].level);
	}

	[Fact]
	public void ASavedCharactersCooldownsUseItsOwnShenfa()
	{
		using var game = new TestGame();
		// A fresh PlayerData, so the expected cooldown depends only on the saved shenfa of 300.
		UniversalClass.playerData = new PlayerData();
		var saved = new GameCharacterJson { charName = "对手", shenfa = 300, equippedSkillIds = new[] { 1 }, equippedSkillLevels = new[] { 5 } };
		FightMan other = new FightMan(saved, 3);
		Assert.Equal(WugongUtils.GetCurrentCD(other.wugongList[0], 300, 0), other.wugongCDs[0]);
	}
}
