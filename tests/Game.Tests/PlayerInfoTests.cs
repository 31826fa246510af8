using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ItemsTests;

// The player info panel, the name card and the title panel.
public class PlayerInfoTests
{
	/// <summary>
	/// Paths as they appear in the output of Show.
	/// </summary>
	const string Info = "MainCanvas/playerInfoPanel", Titles = Info + "/TitlePanel";

	[Fact]
	public void ThePlayerInfoPanelShowsAttributesWithBonusesLanesRatesEffectsAndWork()
	{
		using var game = new TestGame();
		Arrive(game, p =>
		{
			(p.bili, p.qili, p.gengu, p.wuxing, p.shenfa) = (60, 20, 30, 10, 137);
			p.equippedNeigong = DatabaseWugong.LoadWugongFromIdLevel(79, 30);
			p.equippedQinggong = DatabaseWugong.LoadWugongFromIdLevel(109, 20);
			(p.equippedWeaponItem, p.equippedArmorItem1, p.equippedSpecialItem) = (It(52), It(40), It(201));
			p.AddTitle(110);
			p.title3 = 110;
			(p.biliWorkExp, p.genguWorkExp, p.qiliWorkExp, p.shenfaWorkExp) = (600, 99, 100, 3000);
		});
		game.Run("click MainCanvas/playerInfoButton");
		string shown = game.Show();
		// 基本内功 at 30: 仁+2 义+1; 基本轻功 at 20: 敏+1 智+1 and 0.1 shenfa a level; 护体 2+1+2 from
		// armour, charm and title; 强体1 (+2% hp); 会心3 (+3% crit).
		foreach (string s in new[] { "textTitles: 拳掌精熟", "textHp: 气血: 1009", "textMp: 内力: 435", "textShield: 三路减伤: 8/9/7 %",
			"textShieldParry: 三路闪避: 3/2/3 %", "textMelee: 每秒回内: 2", "textMagic: 冷却降低: 12.0%", "textCritical: 基础暴击: 8.5%",
			"textDodge: 挂机效率: 100%", "textBili: 勇: 60\n", "textQili: 义: 21 (+1)", "textGengu: 仁: 32 (+2)", "textWuxing: 智: 11 (+1)",
			"textShenfa: 敏: 140 (+3)", "textCook: 厨师: 熟练 (600)", "textActor: 艺人: 入门 (99)", "textFisher: 渔夫: 初学 (100)", "textPostman: 邮差: 顶级 (3000)" })
			Assert.Contains(Info + "/" + s, shown);
		// Icons in the order the effect holder lists them.
		Assert.Equal(new[] { "刚猛4", "会心3", "迅捷2", "护体5", "强体1" }, Icons(shown));
		game.Run("click " + Info + "/closeButton");
		Assert.DoesNotContain(Info, game.Show());
	}

	/// <summary>
	/// The text after the last ": " on each effect holder line.
	/// </summary>
	static string[] Icons(string shown) =>
		shown.Split('\n').Where(l => l.StartsWith(Info + "/effectHolder/")).Select(l => l.Substring(l.LastIndexOf(": ") + 2)).ToArray();

	[Fact]
	public void EffectLevelsAddUpAcrossGearTitlesAndUnlockedWugongStagesUpToTheirMaximum()
	{
		using var game = new TestGame();
		Arrive(game, p =>
		{
			p.equippedNeigong = DatabaseWugong.LoadWugongFromIdLevel(80, 30);
			(p.equippedArmorItem1, p.equippedArmorItem2, p.equippedSpecialItem) = (It(40), It(53), It(201));
			p.equippedDistanceItem = It(69);
			p.title3 = 112;
		});
		game.Run("click MainCanvas/playerInfoButton");
		string shown = game.Show();
		// 紫霞功's 强体 (stage 1) and 回元 (stage 3) count, 蓄气 (stage 5) not yet; 强体 1+3+1, 护体
		// 2+4+1+4 capped at 10; the charm in the distance slot adds nothing. Its lanes and mp add on.
		Assert.Equal(new[] { "强体5", "回元1", "护体10", "灵动2" }, Icons(shown));
		// The lanes add the armour of the second slot.
		Assert.Contains(Info + "/textShield: 三路减伤: 22/24/22 %", shown);
		Assert.Contains(Info + "/textShieldParry: 三路闪避: 2/2/2 %", shown);
		Assert.Contains(Info + "/textMelee: 每秒回内: 6", shown);
	}

	[Fact]
	public void TitlesListByKindAndEquipIntoTheirSlotsWithTheFirstSlotSettingSpeedAndStamina()
	{
		using var game = new TestGame();
		PlayerData p = Arrive(game, p => { foreach (int id in new[] { 2, 14, 33, 89 }) p.AddTitle(id); });
		// Selects a title, confirms it and returns the screen as Show gives it.
		string Pick(int list, int id) => game.Run("click " + Titles + "/TitleList" + list + "/titleListButton" + id, "click " + Titles + "/confirmButton", "show");
		game.Run("click MainCanvas/playerInfoButton");
		string shown = game.Show();
		// Title 133 sits in slot three without being added.
		foreach (string s in new[] { "TitleList1/titleListButton2: 默默无闻", "TitleList1/titleListButton14: 小康之家", "TitleList2/titleListButton89: 孔武有力",
			"TitleList3/titleListButton133: 初出茅庐", "titleText1: 无", "titleText2: 无", "titleText3: 初出茅庐" })
			Assert.Contains(Titles + "/" + s, shown);
		shown = Pick(1, 2);
		Assert.Contains(Titles + "/titleNameText: 默默无闻", shown);
		Assert.Contains(Titles + "/statusText: 威望达到500", shown);
		Assert.Contains(Titles + "/effectText: <color=#5bffff>行动速度与体力回复提升</color>", shown);
		Assert.Contains(Titles + "/titleText1: 默默无闻", shown);
		Assert.Contains(Info + "/textTitles: 默默无闻的初出茅庐", shown);
		// A slot one title raises speed and stamina regeneration from 100 to 104.
		Assert.Equal((2, 104, 104), (p.title1, p.speed, p.staminaRegSpeed));
		game.Run("click " + Titles + "/effectsButton");
		Assert.Contains("神行(等级2)</color>", game.Show());
		Pick(2, 89);
		Assert.Equal(89, p.title2);
		Assert.Contains(Info + "/textTitles: 默默无闻的孔武有力初出茅庐", game.Show());
		// Removing takes the title out of its slot; slot one's removal resets speed and stamina.
		game.Run("click " + Titles + "/TitleList3/titleListButton133", "click " + Titles + "/removeButton");
		Assert.Equal(0, p.title3);
		// With slot three empty, the joined title ends on 少侠.
		Assert.Contains(Info + "/textTitles: 默默无闻的孔武有力少侠", game.Show());
		game.Run("click " + Titles + "/TitleList1/titleListButton2", "click " + Titles + "/removeButton");
		Assert.Equal((0, 100, 100), (p.title1, p.speed, p.staminaRegSpeed));
		Assert.Contains(Titles + "/titleText1: 无", game.Show());
	}

	[Fact]
	public void SlotOneTitlesRaiseSpeedStaminaOrBothByTheirEffect()
	{
		using var game = new TestGame();
		PlayerData p = Arrive(game, p => { foreach (int id in new[] { 5, 17, 36, 39 }) p.AddTitle(id); });
		game.Run("click MainCanvas/playerInfoButton");
		(int, int) Equip(int id)
		{
			// Each new title replaces the one before, so every result starts again from 100.
			game.Run("click " + Titles + "/TitleList1/titleListButton" + id, "click " + Titles + "/confirmButton");
			return (p.speed, p.staminaRegSpeed);
		}
		Assert.Equal((110, 110), Equip(5)); // 神行5: both +10
		Assert.Equal((110, 100), Equip(17)); // 疾行5: speed +10
		Assert.Equal((100, 108), Equip(36)); // 养气4: stamina +8
		Assert.Equal((100, 115), Equip(39)); // 吐纳3: stamina +15
	}

	[Fact]
	public void TheNameCardShowsGearSkillsBarsTheRankEstimatedFromTheCachedBoardAndTheBiography()
	{
		using var game = new TestGame(false);
		PlayerData p = Arrive(game, p =>
		{
			p.bornExtremStatus = new[] { 2, 5, 4, 25, 3, 20 };
			p.equippedArmorItem1 = It(77);
			p.equippedNeigong = DatabaseWugong.LoadWugongFromIdLevel(79, 30);
			p.equippedWugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(1, 0));
			p.equippedWugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(13, 45));
			p.AddTitle(2);
			p.AddTitle(137);
			p.title1 = 2;
		});
		// A board of 200 heroes, 150 stronger than the player: the estimate is place 151.
		int s = WugongUtils.GetStrengthScore(p);
		string data = Path.Combine(game.DataPath, "server.json");
		File.WriteAllText(data, JsonSerializer.Serialize(new
		{
			accounts = Enumerable.Range(0, 200).ToDictionary(k => "hero" + k, k => new { character = new { charName = "侠" + k, strength = s + 150 - k } })
		}));
		// Binding to port 0 finds a free port, which is then released for the server.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		using Process server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "server", "GameServer.dll")}\" --urls {url} --data \"{data}\"") { RedirectStandardOutput = true });
		try
		{
			// The trailing slash is kept on the base address.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url + "/");
			// Waits up to 100 × 100 ms, 10 s, for the server to answer.
			for (int i = 0; i < 100 && !Answers(url); i++) System.Threading.Thread.Sleep(100);
			// The leaderboard, opened once, fetches the strength board and caches it.
			var board = new GameObject("LeaderBoard").AddComponent<LeaderBoardManager>();
			board.boardButtons = new Button[0];
			UnityEngine.StandIn.EngineLoop.FillFields(board);
			// Half a second lets the fetch finish and be cached.
			game.Run("wait 0.5");
			Assert.NotEqual("", PlayerPrefs.GetString("board2cache"));
		}
		finally { server.Kill(); }
		// The server is gone by now, so the rank can only come from the cached board.
		game.Run("click MainCanvas/playerInfoButton", "click " + Info + "/nameCardButton");
		string shown = game.Show();
		foreach (string l in new[] { "titleText: 默默无闻的初出茅庐", "menpaiText: 散人", "equipText: <color=#31f033>皮甲</color>",
			"neiqingText: <color=#ffffff>基本内功</color>", "wugongText: <color=#fd34e4>白虹掌</color>，<color=#ffffff>基本拳法</color>",
			"barHpText: 445", "barMpText: 340", "barStatusText: 16", "barWugongText: 14", "rankText: 151", "strengthText: <color=#99ff99>正九品下</color>" })
			Assert.Contains(Info + "/NameCard/" + l, shown);
		// 445 × 0.25 / 2000 = 0.055625.
		Assert.Equal(445 * 0.25f / 2000, game.Host.Find(Info + "/NameCard/barHpImage").GetComponent<Image>().fillAmount, 4);
		Assert.Contains("之前是一名<color=#cc0000>铜皮特坚</color>，刚来时虽然<color=#cc0000>薄情寡义</color>，但却<color=#cc0000>足智多谋</color>，" +
			"更有传闻她<color=#cc0000>一刀下去999</color>。靠修行<color=#ffffff>基本内功</color>步入江湖，<color=#fd34e4>白虹掌</color>使得炉火纯青。" +
			"在江湖中没什么朋友。最近无所事事，很少插足江湖纷争。", shown);
	}

	static bool Answers(string url)
	{
		// Any reply counts, error statuses too, since GetAsync does not throw on them; a failed
		// connection surfaces from Wait as AggregateException.
		try { using var c = new System.Net.Http.HttpClient(); c.GetAsync(url + "/rest/board/getBoard/2").Wait(); return true; }
		catch (AggregateException) { return false; }
	}
}
