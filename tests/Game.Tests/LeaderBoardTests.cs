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

	[Fact]
	public void APlayerFallenBelowTheTopTenStillSeesTenRows()
	{
		using var game = new TestGame();
		PlayerData p = PvpGame.Enter(game, "落榜侠");
		// The kept reputation board has the player's last saved row first; the live value is 0.
		var rows = new BoardCharJson[10];
		for (int i = 0; i < 10; i++) rows[i] = new BoardCharJson { name = i == 0 ? "落榜侠" : "榜客" + i, reput = 1000 - i * 100 };
		PlayerPrefs.SetString("board1cache", JsonUtility.ToJson(new BoardNetwork.BoardData { topList = rows, rankRangeList = new[] { 1000, 500, 400, 300, 200, 150, 100, 50, 20, 10, 5 }, total = 50 }));
		HoursAgo("lastSaveDateBoard1", 0);
		p.reputation = 0;
		Assert.Contains(Rows + "[9]/charNameText: 榜客9", game.Run("wait 1", "click PVPCanvas/leaderBoard/boardButtons1", "show"));
	}
}
