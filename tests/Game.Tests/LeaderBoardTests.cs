using System;
using UnityEngine;
using Xunit;

public class LeaderBoardTests
{
	const string Rows = "PVPCanvas/leaderBoard/listContent/boardCharPrefab(Clone)";
	const string Self = "PVPCanvas/leaderBoard/selfControl/";

	static string ServerBoard(int index) => new System.Net.Http.HttpClient().GetStringAsync(TestGame.ServerUrl + "rest/board/getBoard/" + index).Result.Replace("\\", "");

	static void HoursAgo(string key, double hours) => PlayerPrefs.SetString(key, DateTime.Now.AddHours(-hours).ToBinary() + "");

	[Fact]
	public void TheBoardsComeFromTheServerKeepFourHoursAndPlaceThePlayerByEstimate()
	{
		using var game = new TestGame();
		PvpGame.Store("board-second", "榜二", 5, reputation: 2000000000);
		PlayerData p = PvpGame.LogIn(game, "board-me", "看榜侠");
		// Entering saved the player and showed the strength board with the player's row.
		Assert.Contains("\"name\":\"看榜侠\"", ServerBoard(2));
		Assert.Contains(Self + "charNameText: 看榜侠", game.Show());

		p.reputation = 2050000000;
		game.Run("click PVPCanvas/leaderBoard/boardButtons1");
		string shown = game.Show();
		Assert.Contains(Rows + "/charNameText: 看榜侠", shown);
		Assert.Contains(Rows + "[1]/charNameText: 榜二", shown);
		Assert.Contains(Self + "top3Text1: 状", shown);
		// Saved no more than once in two minutes: the new reputation stays on this device.
		Assert.DoesNotContain("2050000000", ServerBoard(1));

		PvpGame.Store("board-first", "榜一", 5, reputation: 2100000000);
		game.Run("click PVPCanvas/leaderBoard/boardButtons1");
		Assert.DoesNotContain("榜一", game.Show());

		HoursAgo("lastSaveDate", 0.05);
		HoursAgo("lastSaveDateBoard1", 4.1);
		game.Run("click PVPCanvas/leaderBoard/boardButtons1");
		Assert.Matches("\"name\":\"看榜侠\"[^}]*\"reput\":2050000000", ServerBoard(1));
		shown = game.Show();
		Assert.Contains(Rows + "/charNameText: 榜一", shown);
		Assert.Contains(Rows + "[1]/charNameText: 看榜侠", shown);
		Assert.Contains(Rows + "[2]/charNameText: 榜二", shown);
		Assert.Contains(Self + "top3Text1: 榜", shown);

		// The stored row stands above the live value: the player is listed below those in between.
		PvpGame.Store("board-third", "榜三", 5, reputation: 2040000000);
		p.reputation = 2030000000;
		HoursAgo("lastSaveDate", 0.01);
		HoursAgo("lastSaveDateBoard1", 4.1);
		shown = game.Run("click PVPCanvas/leaderBoard/boardButtons1", "show");
		Assert.Contains(Rows + "[1]/charNameText: 榜三", shown);
		Assert.Contains(Rows + "[2]/charNameText: 看榜侠", shown);
	}
}
