using System;
using UnityEngine;
using Xunit;

public class PvpRewardTests
{
	const string Panel = "PVPCanvas/pvpRewardPanel/";

	// What the last day's duels left behind.
	static void LastPlayed(DateTime day, int dayBest, int season)
	{
		// The date goes in as the text of DateTime.ToBinary; the first-visit test reads it back
		// with long.Parse and DateTime.FromBinary.
		PlayerPrefs.SetString("PVP_REWARD_DATE", day.ToBinary() + "");
		PlayerPrefs.SetInt("PVP_REWARD_SCORE", dayBest);
		// HIGH_SCORE is the value carried into the season total. The new-week test sets it apart
		// from the day's reward score.
		PlayerPrefs.SetInt("HIGH_SCORE", dayBest);
		PlayerPrefs.SetInt("SEASON_SCORE", season);
	}

	[Fact]
	public void ADayLaterTheDaysBestOpensItsBoxAndTheRollGrantsAPrize()
	{
		using var game = new TestGame();
		LastPlayed(DateTime.Now.AddDays(-1), 950, 2000);
		PlayerData p = PvpGame.Enter(game, "领奖侠");
		int gold = p.gold, silver = p.silver, items = p.storageItemList.Count;
		game.Run("click PVPCanvas/redeemRewardButton", "wait 1");
		string shown = game.Show();
		// 950 reaches the third daily tier: box 22.
		Assert.Contains(Panel + "rewardScore: 950", shown);
		Assert.Contains("钢级", shown);
		Assert.Matches(Panel + "rewardText: .*(铜钱|元宝|武学心得|礼品)", shown);
		// The season part stays hidden when only the daily box is due.
		Assert.False(game.Host.Find(Panel + "weekScoreObj").activeSelf);

		game.Run("click " + Panel + "confirmButton", "wait 4", "click " + Panel + "cancelButton");
		// One prize of the box, then tier 3 × 10 gold.
		int silverWon = p.silver - silver, goldWon = p.gold - gold - 30;
		// Three outcomes pass: 200 to 600 silver, 3 to 15 extra gold, or one more stored item.
		Assert.True(silverWon >= 200 && silverWon <= 600 && goldWon == 0 || silverWon == 0 && goldWon >= 3 && goldWon <= 15
			|| silverWon == 0 && goldWon == 0 && p.storageItemList.Count == items + 1, silverWon + " " + goldWon);
		shown = game.Show();
		Assert.False(game.Host.Find("PVPCanvas/pvpRewardPanel").activeSelf);
		// 2000 + 950: the day's best moves into the season total, and the high score starts over
		// at 0.
		Assert.Contains("PVPCanvas/currentSeasonScoreText: 2950", shown);
		Assert.Contains("PVPCanvas/highScoreText: 0", shown);
	}

	[Fact]
	public void ANewWeekRollsTheSeasonBoxFromTheSeasonTotalAndStartsTheSeasonAgain()
	{
		using var game = new TestGame();
		LastPlayed(DateTime.Now.AddDays(-8), 0, 5500);
		// The season box counts HIGH_SCORE, not the day's reward score of 0: 5500 + 600 = 6100.
		PlayerPrefs.SetInt("HIGH_SCORE", 600);
		// A season date eight days back makes this a new week.
		PlayerPrefs.SetString("SEASON_NUMBER", DateTime.Now.AddDays(-8).ToBinary() + "");
		PlayerData p = PvpGame.Enter(game, "周榜侠");
		int gold = p.gold;
		game.Run("click PVPCanvas/redeemRewardButton", "wait 1");
		string shown = game.Show();
		// No daily box for a day without duels; 6100 reaches the third season tier: box 29.
		Assert.Contains(Panel + "rewardTierString: 无", shown);
		Assert.Contains(Panel + "weekRewardScore: 6100", shown);
		game.Run("click " + Panel + "confirmButton", "wait 6");
		// At least the tier bonus of 30 gold; the box roll may add more.
		Assert.True(p.gold >= gold + 30);
		Assert.True(game.Host.Find(Panel + "cancelButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.Contains("PVPCanvas/currentSeasonScoreText: 0", game.Show());
		Assert.Equal(0, PlayerPrefs.GetInt("SEASON_SCORE"));
	}

	[Fact]
	public void TheFirstVisitKeepsTheDayAndTheNextDayAddsItsBestToTheSeason()
	{
		using var game = new TestGame();
		PvpGame.Enter(game, "逐日侠");
		var pvp = PvpGame.Find<PVPSceneSystem>(game, "PVPCanvas");
		// With no stored date yet, the visit only stores today, as checked below.
		pvp.TryRedeemReward();
		Assert.Equal(DateTime.Now.Date, DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("PVP_REWARD_DATE"))).Date);
		PvpGame.Fought(pvp, 0, 0, 0);
		pvp.UpdatePVPResult(true);
		// A day passes: the day's 120 goes into the season, and today's first 120 adds to it.
		PlayerPrefs.SetString("PVP_REWARD_DATE", DateTime.Now.AddDays(-1).ToBinary() + "");
		pvp.TryRedeemReward();
		Assert.True(game.Host.Find("PVPCanvas/pvpRewardPanel").activeSelf);
		pvp.UpdatePVPResult(true);
		Assert.Contains("PVPCanvas/currentSeasonScoreText: 240", game.Show());
	}

	[Fact]
	public void ABoxItemOfAnotherTypeReachesTheStorage()
	{
		using var game = new TestGame();
		PlayerData p = PvpGame.Enter(game, "收物侠");
		var reward = PvpGame.Find<PVPRewardControl>(game, "PVPCanvas/pvpRewardPanel");
		reward.gameObject.SetActive(true);
		reward.StartLoot(new LootBox { tier = 1, possibleTrophys = "2/2/28/粗面馒头/100" }, null);
		game.Run("click " + Panel + "confirmButton", "wait 4");
		Assert.Contains(p.storageItemList, i => i.id == 28 && i.number == 2);
	}

	[Fact]
	public void RewardBoxesFollowTheScoreTiers()
	{
		using var game = new TestGame();
		PvpGame.Enter(game, "分级侠");
		var reward = PvpGame.Find<PVPRewardControl>(game, "PVPCanvas/pvpRewardPanel");
		// Each pair straddles a tier edge. Daily: 699 gives 20 and 700 gives 21; 1649 gives 24 and
		// 1650 gives 25. Season: 999 gives 26 and 1000 gives 27; 10999 gives 31 and 11000 gives
		// 32.
		Assert.Equal(new[] { 20, 20, 21, 24, 25 }, Array.ConvertAll(new[] { 60, 699, 700, 1649, 1650 }, reward.GetLootboxIdFromDailyScore));
		Assert.Equal(new[] { 26, 27, 28, 31, 32 }, Array.ConvertAll(new[] { 999, 1000, 5999, 10999, 11000 }, reward.GetLootboxIdFromSeasonScore));
	}
}
