using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SceneMoveTests
{
	// Each bottom button loads its scene; the shop's and the settings' back button returns to the
	// scene the player came from; the music and the kept objects carry over; every scene's camera
	// is letterboxed to 9:16 (the stand-in's screen is 9:16, so the whole screen).
	[Fact]
	public void BottomBarMovesBetweenScenesAndBackReturns()
	{
		using var game = new TestGame();
		game.EnterScene("MainScene");
		Assert.Equal("event:/Music/Main", FMODUnity.RuntimeManager.Playing);
		foreach (var (button, scene) in new[] { ("StoryButton", "StoryScene"), ("ShopButton", "ShopScene"), ("BackButton", "StoryScene"),
			("PVPButton", "PVPScene"), ("SettingButton", "SettingScene"), ("BackButton", "PVPScene"), ("MainButton", "MainScene") })
		{
			game.Run("click BottomBar/" + button);
			Assert.Equal(scene, game.Host.SceneName);
			Assert.Equal(new Rect(0, 0, 1, 1), game.Host.Find("Main Camera").GetComponent<Camera>().rect);
		}
		game.Run("click BottomBar/ShopButton", "call ShopSystem LoadStoryScene");
		Assert.Equal("StoryScene", game.Host.SceneName);
		Assert.Equal("event:/Music/Main", FMODUnity.RuntimeManager.Playing);
		Assert.Single(EngineLoop.RootObjects, g => g.name == "music_ddol");
		Assert.Single(EngineLoop.RootObjects, g => g.name == "GameSetup");
	}

	// From the title screen a saved player is logged in; the loading overlay comes to the front
	// with a tip and its turning spinner while the save goes to the server, then the home screen.
	[Fact]
	public void LoadingOverlayShowsATipOnTheWayToTheHomeScreen()
	{
		using var game = new TestGame();
		game.SignUp("move-tip", "move-tippsw");
		game.EnterScene("_PreloadScene");
		Assert.Equal("event:/Music/Denglu", FMODUnity.RuntimeManager.Playing);
		string shown = game.Run("wait 3", "click Preload/announcementPanel/announcementConfirmButotn", "wait 6.5", "show");
		Assert.Matches("LoadingTips/tipsText: 提示: .+", shown);
		Assert.Equal("LoadingTips", EngineLoop.RootObjects.Last().name);
		Assert.NotEqual(0f, game.Host.Find("LoadingTips/spinner").transform.eulerAngles.z);
		game.Run("wait 3");
		Assert.Equal("MainScene", game.Host.SceneName);
		Assert.Equal("event:/Music/Main", FMODUnity.RuntimeManager.Playing);
	}
}
