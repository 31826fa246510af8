using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SettingSceneTests
{
	[Fact]
	public void ShowsTheVersionAndResetKeepsOnlyTheActivationCode()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		PlayerPrefs.SetString("activationCode", "ABCD1234EFGH5678");
		PlayerPrefs.SetString("USER_ID", "someone");
		game.Run("click BottomBar/SettingButton");
		// Without a clientVersionName key the label falls back to 0.1.
		Assert.Contains("SettingManager/versionText: 游戏版本 V" + PlayerPrefs.GetString("clientVersionName", "0.1") + "\n", game.Show());
		// Reset wipes every key but activationCode and returns to _PreloadScene.
		game.Run("click SettingManager/confirmResetButton");
		Assert.Equal("_PreloadScene", game.Host.SceneName);
		Assert.Equal("ABCD1234EFGH5678", PlayerPrefs.GetString("activationCode"));
		Assert.False(PlayerPrefs.HasKey("USER_ID"));
		Assert.Equal("", p.name);
		Assert.False(p.nameGiven);
		Assert.Equal("event:/Music/Denglu", FMODUnity.RuntimeManager.Playing);
		// Re-entering the preload scene must not leave a second copy of either root object.
		Assert.Single(EngineLoop.RootObjects, g => g.name == "music_ddol");
		Assert.Single(EngineLoop.RootObjects, g => g.name == "GameSetup");
	}
}
