using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class LoginSceneTests
{
	const string Confirm = "click Preload/announcementPanel/announcementConfirmButotn";
	const string Login = "Preload/blurPanelObject/loginPanel/";
	const string Creation = "CharCreation/charCreationView/";

	// The server holds a character of that name: its name check answers 1001.
	static bool Stored(string name) =>
		TestGame.Post("rest/char/checkName", "{\"id\":\"checker\",\"token\":\"" + TestGame.Token("checker") + "\",\"charName\":\"" + name + "\"}").Contains("1001");

	/// <summary>
	/// The time that many hours ago, as the DateTime.ToBinary text of a local time. For example,
	/// 0.05 hours is three minutes.
	/// </summary>
	static string Ago(double hours) => DateTime.UtcNow.ToLocalTime().AddHours(-hours).ToBinary().ToString();

	[Fact]
	public void StartingShowsTheAnnouncementAndConfirmingLogsAStoredAccountIn()
	{
		using var game = new TestGame();
		game.SignUp("device-start", "device-startpsw");
		game.Start();
		Assert.Equal("event:/Music/Denglu", FMODUnity.RuntimeManager.Playing);
		game.Run("wait 3");
		Assert.Contains("Preload/announcementPanel/announcementText: 欢迎来到江湖!\\n本服务器为本地测试服。", game.Show());
		Assert.Contains("Preload/versionText: V1.0", game.Show());
		game.Run(Confirm, "wait 1");
		Assert.Contains("连接成功", game.Show());
		game.Run("wait 2");
		Assert.Contains(Creation + "nameInputField [input]:", game.Show());
	}

	[Fact]
	public void RegisteringStaysBehindTheActivationCode()
	{
		using var game = new TestGame();
		game.Start();
		game.Run("wait 3", Confirm, "wait 1", "click Preload/screenButton", "click " + Login + "registerButton",
			"type Preload/activationPanel/activationCodeInputField short", "click Preload/activationPanel/activateConfirmButton");
		Assert.Contains("Preload/activationPanel/activateErrorText: 激活码有误", game.Show());
		Assert.DoesNotContain("激活中", game.Show());
		game.Run("type Preload/activationPanel/activationCodeInputField ABCDEFGHIJ", "click Preload/activationPanel/activateConfirmButton", "wait 1");
		Assert.Contains("激活失败", game.Show());
		// The server refuses ABCDEFGHIJ; one second into the ten-second lock the button reads 9.
		Assert.Contains("activateConfirmButton: 等待(9)", game.Show());
		Assert.Contains("not interactable", game.Run("click Preload/activationPanel/activateConfirmButton"));
		game.Run("wait 10");
		Assert.Contains("activateConfirmButton: 确认", game.Show());
		Assert.DoesNotContain("error", game.Run("click Preload/activationPanel/activateConfirmButton"));
		// A refused code is never stored.
		Assert.False(PlayerPrefs.HasKey("activationCode"));
	}

	[Fact]
	public void CancellingTheActivationGoesBackToTheLoginPanel()
	{
		using var game = new TestGame();
		game.Start();
		game.Run("wait 3", Confirm, "wait 1", "click Preload/screenButton", "click " + Login + "registerButton",
			"click Preload/activationPanel/activateCancelButton");
		Assert.False(game.Host.Find("Preload/activationPanel").activeSelf);
		Assert.DoesNotContain("error", game.Run("click " + Login + "registerButton"));
		Assert.True(game.Host.Find("Preload/activationPanel").activeSelf);
	}

	[Fact]
	public void LoggingInWithAPasswordAfterARefusedAutoLogin()
	{
		using var game = new TestGame();
		game.SignUp("device-login", "right");
		// A stale stored password makes the automatic login fail, leaving the login panel for a
		// manual one.
		PlayerPrefs.SetString("PASSWORD", "stale");
		game.Save(TestGame.NewPlayer("旧侠客"));
		game.Start();
		game.Run("wait 3", Confirm, "wait 1");
		Assert.Contains("自动登录失败", game.Show());
		game.Run("wait 2", "type " + Login + "passwordInputField wrong", "click " + Login + "loginButton", "wait 1");
		Assert.Contains("登录失败", game.Show());
		game.Run("wait 2");
		// A failed login keeps the typed password in its field.
		Assert.Contains(Login + "passwordInputField [input]: wrong", game.Show());
		game.Run("type " + Login + "passwordInputField right", "click " + Login + "loginButton", "wait 1");
		Assert.Contains("登录成功", game.Show());
		game.Run("wait 12");
		Assert.Equal("MainScene", game.Host.SceneName);
	}

	[Fact]
	public void CreatingACharacterChecksTheNameAndStoresItOnTheServer()
	{
		// Another account takes 占名者 first, so the name check must answer that it is in use.
		TestGame.Post("rest/char/createChar", "{\"id\":\"holder\",\"token\":\"" + TestGame.Token("holder") + "\",\"gameCharacter\":{\"charName\":\"占名者\"}}");
		using var game = new TestGame();
		game.SignUp("device-create", "pw");
		game.Start();
		game.Run("wait 3", Confirm, "wait 3", "click " + Creation + "charCreationViewNextButton");
		Assert.Contains(Creation + "wrongInputText: 名字不能为空", game.Show());
		// Nine characters is one over the limit of eight.
		game.Run("type " + Creation + "nameInputField 一二三四五六七八九", "click " + Creation + "charCreationViewNextButton");
		Assert.Contains(Creation + "wrongInputText: 名字不能超过8个字", game.Show());
		game.Run("type " + Creation + "nameInputField 占名者", "click " + Creation + "charCreationViewNextButton", "wait 2");
		Assert.Contains(Creation + "wrongInputText: 该名称已被使用", game.Show());
		game.Run("click " + Creation + "maleButton", "click CharCreation/head2", "type " + Creation + "nameInputField 李逍遥",
			"click " + Creation + "charCreationViewNextButton", "wait 2", "click CharCreation/statusView/statusViewRandomButton");
		string shown = game.Show();
		// Reads the five rolled values from the text after each "statusValueTextsN: ", up to the
		// end of the line.
		int[] rolled = Enumerable.Range(0, 5).Select(i => int.Parse(shown.Split("statusValueTexts" + i + ": ")[1].Split('\n')[0])).ToArray();
		game.Run("click CharCreation/statusView/statusViewDoneButton", "wait 4");
		Assert.Equal("MainScene", game.Host.SceneName);
		PlayerData player = UniversalClass.playerData;
		Assert.Equal("李逍遥", player.name);
		Assert.False(player.genderF);
		Assert.Equal(3, player.imageIndex);
		// The rolled attributes, with the creation title's bonus on top.
		int[] kept = { player.bili, player.qili, player.gengu, player.wuxing, player.shenfa };
		// Each kept attribute is the rolled value plus a title bonus of 0 to 10.
		for (int i = 0; i < 5; i++) Assert.InRange(kept[i], rolled[i], rolled[i] + 10);
		Assert.Contains(player.thirdTitles, t => t >= 134 && t < 146);
		Assert.True(Stored("李逍遥"));
	}

	[Fact]
	public void GoingToTheBackgroundSavesAndSchedulesTheNotifications()
	{
		using var game = new TestGame();
		game.SignUp("device-save", "pw");
		PlayerData player = game.EnterScene("MainScene", "存档侠");
		player.silver = 777;
		player.stamina = 40;
		game.Run("pause");
		using (FileStream file = File.OpenRead(game.SavePath))
			Assert.Equal(777, ((PlayerData)new BinaryFormatter().Deserialize(file)).silver);
		Assert.Contains(NotificationManager.Scheduled, n => n.Message == "存档侠出门了~");
		Assert.Contains(NotificationManager.Scheduled, n => n.Message == "精力完全回复了~" && n.Delay.TotalSeconds == 61 * UniversalClass.StaminaUpCircle);
	}

	// A player of a registered device on a trip with this many seconds of it left.
	static PlayerData Travelling(TestGame game, string id, string name, long travelTimeLeft)
	{
		game.SignUp(id, "pw");
		PlayerData away = TestGame.NewPlayer(name);
		away.firstOutAlready = true;
		away.atHome = false;
		away.travelTimeLeft = travelTimeLeft;
		return away;
	}

	[Fact]
	public void TheNextStartLoadsTheSaveAndAppliesTheTimeAway()
	{
		using var game = new TestGame();
		PlayerData away = Travelling(game, "device-away", "远行侠", 600);
		away.stamina = 10;
		game.Save(away);
		// Three hours away outlasts the 600-second trip, so trip events are waiting. Stamina
		// counts from the last point an hour ago.
		PlayerPrefs.SetString("timeString", Ago(3));
		PlayerPrefs.SetString("lastStaminaUpTime", Ago(1));
		game.Start();
		Assert.Contains(UniversalClass.playerData.unCheckedEvents, e => e._eventId == -3 || e._eventId == -1);
		Assert.True(UniversalClass.playerData.unCheckedEvents.Count > 1);
		Assert.Equal(10 + 3600 / UniversalClass.StaminaUpCircle, UniversalClass.playerData.stamina);
		// An hour is whole cycles: the next point is a full cycle away.
		Assert.InRange(UniversalClass.StaminaUpSecondLeft, UniversalClass.StaminaUpCircle - 5, UniversalClass.StaminaUpCircle);
		game.Run("wait 3", Confirm, "wait 12");
		Assert.Equal("MainScene", game.Host.SceneName);
		Assert.True(Stored("远行侠"));
	}

	[Fact]
	public void ComingHomeEmptiesThePocketIntoTheSilver()
	{
		using var game = new TestGame();
		PlayerData away = Travelling(game, "device-pocket", "归家侠", 60);
		away.pocketMoney = 50;
		game.Save(away);
		// 0.05 hours is 180 seconds, past the 60-second trip, so the hero is home. 200 silver plus
		// the pocket's 50 makes 250.
		PlayerPrefs.SetString("timeString", Ago(0.05));
		game.Start();
		Assert.True(UniversalClass.playerData.atHome);
		Assert.Equal(new[] { 250, 0 }, new[] { UniversalClass.playerData.silver, UniversalClass.playerData.pocketMoney });
	}

	[Fact]
	public void TheFocusGainedAfterTheStartAppliesNoTimeAwayAgain()
	{
		using var game = new TestGame();
		PlayerData away = Travelling(game, "device-focus", "专注侠", 3000);
		away.stamina = 10;
		game.Save(away);
		// Worked number: 0.25 hours is 900 seconds, so 3000 - 900 = 2100 are left. The range
		// allows a few seconds of run time.
		PlayerPrefs.SetString("timeString", Ago(0.25));
		PlayerPrefs.SetString("lastStaminaUpTime", Ago(0.25));
		game.Start();
		// A device sends focus gained once the app has started.
		game.Run("resume");
		// A second subtraction of the time away would leave about 1200, so the range catches a
		// resume that counts the time away again.
		Assert.InRange(UniversalClass.playerData.travelTimeLeft, 2095, 2100);
		Assert.Equal(10 + 900 / UniversalClass.StaminaUpCircle, UniversalClass.playerData.stamina);
	}

	[Fact]
	public void SigningUpKeepsARandomPasswordThatAResetLoginUsesAgain()
	{
		using var game = new TestGame();
		game.Start();
		game.Run("wait 3", Confirm, "wait 1");
		int status = 0;
		GameObject preload = game.Host.Find("Preload");
		// Calls the sign-up directly. 200 means success, and the stored password must differ from
		// the device id plus "psw".
		preload.GetComponent<PreloadManager>().StartCoroutine(preload.GetComponent<LoginNetwork>().SignUp(code => status = code));
		game.Run("wait 1");
		Assert.Equal(200, status);
		string password = PlayerPrefs.GetString("PASSWORD");
		Assert.NotEqual(SystemInfo.deviceUniqueIdentifier + "psw", password);
		game.Run("call Preload ResetLogin", "wait 1");
		Assert.Contains("连接成功", game.Show());
		// ResetLogin logs in with the same stored password and does not make a new one.
		Assert.Equal(password, PlayerPrefs.GetString("PASSWORD"));
	}

	[Fact]
	public void LoggingInWithAPasswordBeforeAnyCharacterStillLeavesTheLoadingScreen()
	{
		using var game = new TestGame();
		game.SignUp("device-nameless", "right");
		PlayerPrefs.SetString("PASSWORD", "stale");
		game.Start();
		// There is no character yet, so the longer wait covers the way through character creation
		// to MainScene.
		game.Run("wait 3", Confirm, "wait 3", "type " + Login + "passwordInputField right", "click " + Login + "loginButton", "wait 20");
		Assert.Equal("MainScene", game.Host.SceneName);
	}

	[Fact]
	public void ACharacterCreationThatCannotReachTheServerSaysSo()
	{
		using var game = new TestGame();
		game.SignUp("device-offline", "pw");
		game.Start();
		game.Run("wait 3", Confirm, "wait 3", "type " + Creation + "nameInputField 断线侠", "click " + Creation + "charCreationViewNextButton", "wait 2");
		// Set only after the name check passed, so only the creation request goes to the
		// unreachable address.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1/");
		game.Run("click CharCreation/statusView/statusViewDoneButton", "wait 0.5");
		Assert.Contains("连接失败!", game.Show());
	}

	[Fact]
	public void WithNoServerTheVersionCheckFails()
	{
		// Without a server the version check fails, and the announcement never shows.
		using var game = new TestGame(false);
		game.Start();
		game.Run("wait 1");
		Assert.Contains("服务器连接失败", game.Show());
		Assert.DoesNotContain("announcementText", game.Show());
	}
}
