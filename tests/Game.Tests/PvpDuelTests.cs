using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// What the duel, reward, leaderboard and gift tests share: characters stored on the server, and a
// player who logs in at the start and goes to the duel screen.
static class PvpGame
{
	// Another account's character, as its own game would have stored it.
	public static void Store(string id, string name, int strength, int reputation = 0)
	{
		Assert.Contains("\"success\":true", TestGame.Post("rest/char/createChar", "{\"id\":\"" + id + "\",\"token\":\"" + TestGame.Token(id) + "\",\"gameCharacter\":{\"charName\":\""
			+ name + "\",\"headIndex\":3,\"strength\":" + strength + ",\"reputation\":" + reputation + ",\"hp\":100,\"mp\":100,\"bili\":10,\"qili\":10,\"gengu\":10,\"shenfa\":10,\"wuxing\":10}}"));
	}

	// A saved player logs in at the start (stored account, announcement confirmed) and goes to the
	// duel screen; change is applied to the player as loaded, before anything is sent.
	public static PlayerData LogIn(TestGame game, string id, string name, System.Action<PlayerData> change = null)
	{
		game.SignUp(id, id + "psw");
		PlayerData player = game.EnterScene("_PreloadScene", name);
		change?.Invoke(player);
		game.Run("wait 3", "click Preload/announcementPanel/announcementConfirmButotn", "wait 1", "call GameSetup LoadPVPScene", "wait 1");
		Assert.Equal("PVPScene", game.Host.SceneName);
		return player;
	}

	public static PlayerData Enter(TestGame game, string name) => game.EnterScene("PVPScene", name);

	// The duel as the battle left it: its difficulty and both strengths.
	public static void Fought(PVPSceneSystem pvp, int difficulty, int mine, int enemy)
	{
		foreach (var (field, value) in new[] { ("currentDifficult", difficulty), ("currentMyStrength", mine), ("currentEnemyStrength", enemy) })
			typeof(PVPSceneSystem).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(pvp, value);
	}

	public static T Find<T>(TestGame game, string path) => game.Host.Find(path).GetComponent<T>();
}

public class PvpDuelTests
{
	const string Spinner = "PVPCanvas/spinnerPanel/";

	// A strong fighter: the fist at level 100 on the first pad slot, and arms to match.
	static void Strong(PlayerData p)
	{
		p.wugongList[0].level = 100;
		p.equippedWugongList.Add(p.wugongList[0]);
		p.wugongPadEquipped[0] = p.wugongList[0].id;
		p.bili = p.quanzhang = p.gengu = 3000;
	}

	[Fact]
	public void ADuelIsPickedFoughtAndScoredIntoTheRound()
	{
		using var game = new TestGame();
		PvpGame.Store("pvp-weak", "弱手", 10);
		PvpGame.LogIn(game, "pvp-duel", "擂主", Strong);
		// The strongest picking the hardest duel is handed themselves by the server, masked.
		game.Run("click PVPCanvas/difficultyButton3", "wait 1");
		Assert.Equal("神秘人", PvpGame.Find<UnityEngine.UI.Text>(game, Spinner + "spinnerNameParent/spinnerName").text);
		for (int i = 0; i < 10 && PvpGame.Find<UnityEngine.UI.Text>(game, Spinner + "spinnerNameParent/spinnerName").text == "神秘人"; i++)
			game.Run("click PVPCanvas/difficultyButton0", "wait 1");
		string shown = game.Show();
		Assert.DoesNotContain("spinnerName: 神秘人", shown);
		Assert.Matches("playerStatusText: (<color=#ffffff>你正常发挥|你昨晚睡得香)", shown);

		game.Run("click " + Spinner + "spinnerStartFight", "wait 4");
		for (int i = 0; i < 3; i++) game.Run("click GameEvents/modalPanelObject/confirmButton", "wait 2");
		// The fist's cooldown is long, and a shot may be dodged: taps go on until the win.
		for (int i = 0; i < 40 && !game.Show().Contains("battleResultText: 胜"); i++)
			game.Run("click Battle/battleCanvas/pad0/wugongButtonPrefab(Clone)", "wait 1");
		game.Run("click Battle/battleCanvas/closeBattleButton", "wait 3");
		for (int i = 0; i < 2; i++) game.Run("click GameEvents/modalPanelObject/confirmButton", "wait 1");
		game.Run("click GameEvents/modalPanelObject/trophyPanel/closeTrophyButton", "wait 3");

		shown = game.Show();
		// Difficulty 0 pays 120 against a far weaker opponent; the round's first fight, a new best.
		Assert.Contains("PVPCanvas/resultPanel/winText: 胜 利", shown);
		Assert.Contains("PVPCanvas/resultPanel/resultScoreText: +120", shown);
		Assert.Contains("PVPCanvas/resultPanel/resultSessionIndexText: 1 / 5", shown);
		Assert.True(game.Host.Find("PVPCanvas/resultPanel/resultHighScoreIndicatorText").activeSelf);
		Assert.Contains("PVPCanvas/currentSeasonScoreText: 120", shown);
		game.Run("click PVPCanvas/resultPanel/resultConfirmButton");
		Assert.False(game.Host.Find("PVPCanvas/resultPanel").activeSelf);
	}

	[Fact]
	public void WithoutAStrengthBoardKeptTheOpponentsStrengthStillCounts()
	{
		using var game = new TestGame();
		PvpGame.Store("pvp-foe", "强敌", 5000);
		PvpGame.LogIn(game, "pvp-noboard", "无榜侠");
		PlayerPrefs.SetString("lastSaveDateBoard2", "");
		game.Run("click PVPCanvas/difficultyButton0", "wait 1");
		// Without a board the server serves any stored character but the player's own; the strength
		// the fight is scored against is the served one's.
		var pvp = PvpGame.Find<PVPSceneSystem>(game, "PVPCanvas");
		var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		var served = JsonUtility.FromJson<GameCharacterJson>((string)typeof(PVPSceneSystem).GetField("mGameChar", flags).GetValue(pvp));
		Assert.Equal(served.strength, typeof(PVPSceneSystem).GetField("currentEnemyStrength", flags).GetValue(pvp));
	}

	[Fact]
	public void TheOpponentBuiltFromThePlayerKeepsTheirQinggong()
	{
		using var game = new TestGame();
		PlayerData p = PvpGame.Enter(game, "轻功侠");
		p.equippedQinggong = DatabaseWugong.LoadWugongFromIdLevel(116, 30);
		NPC enemy = UtilsPlayer.GetPVPEnemyFromJson(JsonUtility.ToJson(UtilsPlayer.createUserGameChar()), 1);
		Assert.Equal(("凌波微步", 30), (enemy.qinggongName, enemy.qinggong.level));
	}

	// The character saved on the server at the start, as another player's duel is handed it.
	[Fact]
	public void TheCharacterSavedAtTheStartKeepsItsQinggong()
	{
		using var game = new TestGame();
		PvpGame.LogIn(game, "pvp-qing", "存轻功", p => p.equippedQinggong = DatabaseWugong.LoadWugongFromIdLevel(109, 30));
		string board = System.Text.Json.JsonDocument.Parse(TestGame.Get("rest/board/getBoard/2")).RootElement.GetProperty("data").GetString();
		int rank = Regex.Matches(board, "\"charId\":\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList().IndexOf("pvp-qing");
		Assert.Contains("\"currentQingLevel\":30", TestGame.Post("rest/char/getRandomOpponent", "{\"id\":\"pvp-qing-foe\",\"token\":\"" + TestGame.Token("pvp-qing-foe") + "\",\"enemyIndex\":" + rank + "}"));
	}
}

public class PvpScoreTests
{
	[Fact]
	public void AFightPaysByDifficultyAndTheOpponentsPlaceInTheBand()
	{
		using var game = new TestGame();
		PvpGame.Enter(game, "算分侠");
		var pvp = PvpGame.Find<PVPSceneSystem>(game, "PVPCanvas");
		// Difficulty 1 at strength 500: base 160, the band 440..480 pays 0..60 more.
		PvpGame.Fought(pvp, 1, 500, 439);
		Assert.Equal(160, pvp.getResultScore());
		PvpGame.Fought(pvp, 1, 500, 460);
		Assert.Equal(190, pvp.getResultScore());
		PvpGame.Fought(pvp, 1, 500, 481);
		Assert.Equal(220, pvp.getResultScore());
		PvpGame.Fought(pvp, 3, 10, 0);
		Assert.Equal(240, pvp.getResultScore());
	}

	[Fact]
	public void FiveFightsMakeARoundWithAStreakBonusAndHalfForALoss()
	{
		using var game = new TestGame();
		PvpGame.Enter(game, "连胜侠");
		var pvp = PvpGame.Find<PVPSceneSystem>(game, "PVPCanvas");
		PvpGame.Fought(pvp, 1, 500, 460);
		int[] paid = new int[6];
		bool[] wins = { true, true, false, true, true, true };
		for (int i = 0; i < 6; i++)
		{
			pvp.UpdatePVPResult(wins[i]);
			paid[i] = pvp.currentMatchScore;
			pvp.AnimatePVPResult(wins[i]);
			game.Run("wait 3");
			// A new best of the day is marked on the result; the sixth fight opens a new round below it.
			Assert.Equal(i < 5, game.Host.Find("PVPCanvas/resultPanel/resultHighScoreIndicatorText").activeSelf);
		}
		Assert.Equal(new[] { 190, 228, 95, 190, 228, 190 }, paid);
		string shown = game.Show();
		Assert.Contains("PVPCanvas/currentSessionIndexText: 1 / 5", shown);
		Assert.Contains("PVPCanvas/currentScoreText: 190", shown);
		Assert.Contains("PVPCanvas/highScoreText: 931", shown);
		Assert.Contains("PVPCanvas/currentSeasonScoreText: 931", shown);
		Assert.Equal(931, PlayerPrefs.GetInt("PVP_REWARD_SCORE"));
	}
}
