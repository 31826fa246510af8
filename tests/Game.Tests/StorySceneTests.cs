using UnityEngine.StandIn;
using Xunit;

public class StorySceneTests
{
	/// <summary>
	/// The first cloned entry; [1] is the second.
	/// </summary>
	const string Main = "StoryCanvas/mainStoryPanel/mainStoryList/storyButtonPrefab(Clone)";

	// A player who has cleared the first story event and has the second (a fight) waiting, with the
	// main story list open.
	internal static PlayerData EnterWithStory(TestGame game)
	{
		PlayerData p = game.EnterScene("StoryScene");
		p.clearedSpecialEventList.Add(0);
		p.clearedSpecialEventOptions.Add(0);
		p.waitingSpecialEventIds.Add(1);
		// The tutorial shown on the first opening is dismissed.
		game.Run("click StoryCanvas/mainStoryButton", "click TutorialControl/tutorialPanel/confirmButton");
		return p;
	}

	[Fact]
	public void TheMainStoryListShowsChaptersClearedAndOpenEntriesAndTheDetail()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("StoryScene");
		string screen = game.Show();
		Assert.Contains("StoryCanvas/mainStoryButton/label: 主线", screen);
		// The 支线 button appears only after the main list is opened.
		Assert.DoesNotContain("bookStoryButton", screen);
		p.clearedSpecialEventList.Add(0);
		p.clearedSpecialEventOptions.Add(0);
		p.waitingSpecialEventIds.Add(1);
		game.Run("click StoryCanvas/mainStoryButton");
		screen = game.Show();
		Assert.Contains("tutorialText: <color=#ff0000>支线</color>记载各路故事，不同选择通往不同结局。", screen);
		Assert.Contains("mainStoryPanel/tab0/label: 序章", screen);
		// Show writes newlines as the two characters \n, and a locked chapter reads ? on each
		// line.
		Assert.Contains("mainStoryPanel/tab1/label: ?\\n?\\n?", screen);
		Assert.Contains(Main + "/storyName: 初入江湖", screen);
		Assert.Contains(Main + "/clearedObj: 已完成", screen);
		Assert.Contains(Main + "[1]/storyName: 山贼拦路", screen);
		Assert.DoesNotContain(Main + "[1]/clearedObj", screen);
		Assert.Contains("StoryCanvas/bookStoryButton/label: 支线", screen);

		game.Run("click " + Main + "[1]");
		screen = game.Show();
		Assert.Contains("detailPanel/eventNameText: 山贼拦路", screen);
		Assert.Contains("detailPanel/possibleDrops: 声望\\n永久属性\\n武学经验\\n", screen);
		Assert.Contains("detailPanel/possibleEnemies: 山贼  <color=#ccffcc>从九品下</color>\\n山贼  <color=#ccffcc>从九品下</color>\\n", screen);
		Assert.Contains("detailPanel/staminaCostText: 5", screen);
		// An open event offers retry, not review.
		Assert.True(game.Host.Find("StoryCanvas/detailPanel/retryButton").activeSelf);
		Assert.False(game.Host.Find("StoryCanvas/detailPanel/reviewButton").activeSelf);
	}

	[Fact]
	public void RetryingCostsStaminaAndTooLittleIsRefused()
	{
		using var game = new TestGame();
		PlayerData p = EnterWithStory(game);
		// One short of the cost of 5: refused, nothing spent, and no location panel.
		p.stamina = 4;
		game.Run("click " + Main + "[1]", "click StoryCanvas/detailPanel/retryButton");
		Assert.Contains("StoryCanvas/storyScenePanel/floatingTextPrefab(Clone): 体力不足", game.Show());
		Assert.Equal(4, p.stamina);
		Assert.False(game.Host.Find("GameEvents/locationPanel").activeSelf);

		p.stamina = 20;
		game.Run("click StoryCanvas/detailPanel/retryButton");
		// 20 less the cost of 5.
		Assert.Equal(15, p.stamina);
		string screen = game.Show();
		Assert.Contains("StoryCanvas/staminaDisplay: 15 / 100", screen);
		Assert.Contains("detailPanel/staminaLeftText: 15 / 100", screen);
		Assert.Contains("GameEvents/locationPanel/locationTypeText: 主线", screen);
		// The location panel holds for about three seconds before the dialog.
		game.Run("wait 3.1", "click GameEvents/modalPanelObject/confirmButton");
		Assert.Contains("eventString: 出城不远，几名山贼从林中跳出，拦住去路。", game.Show());
	}

	[Fact]
	public void ReviewingAClearedEventReplaysItWithoutCostOrRewards()
	{
		using var game = new TestGame();
		PlayerData p = EnterWithStory(game);
		game.Run("click " + Main);
		Assert.False(game.Host.Find("StoryCanvas/detailPanel/retryButton").activeSelf);
		game.Run("click StoryCanvas/detailPanel/reviewButton", "wait 3.1", "click GameEvents/modalPanelObject/confirmButton", "wait 0.2");
		Assert.Contains("背着行囊走进<color=#e81b30>杭州</color>城，街市熙熙攘攘。", game.Show());
		// At most 12 pages are read, so a dialog that never closes still ends the loop.
		for (int i = 0; i < 12 && game.Host.Find("GameEvents/modalPanelObject").activeSelf; i++)
			game.Run("click GameEvents/modalPanelObject/confirmButton", "wait 0.2");
		Assert.False(game.Host.Find("GameEvents/modalPanelObject").activeSelf);
		// Review costs no stamina and gives no silver, so both stay at their starting 100 and 200.
		Assert.Equal(100, p.stamina);
		Assert.Equal(200, p.silver);
	}

	[Fact]
	public void DungeonFightsShowOnceOpenWithLockedPlacesMasked()
	{
		using var game = new TestGame();
		PlayerData p = EnterWithStory(game);
		game.Run("click StoryCanvas/bookStoryButton", "click TutorialControl/tutorialPanel/confirmButton");
		// There is no dungeon button while no dungeon fight is waiting, even with 支线 open.
		Assert.DoesNotContain("dungeonButton", game.Show());

		p.waitingFightEventIds.Add(3001);
		// The dungeon entry appears only when the scene loads again.
		EngineLoop.LoadScene("StoryScene");
		game.Run("wait 0.1", "click StoryCanvas/dungeonEntry/dungeonButton");
		string screen = game.Show();
		Assert.Contains("dungeonPanel/tab0/label: 狼窟", screen);
		Assert.Contains("dungeonPanel/tab1/label: ?\\n?\\n?\\n", screen);
		Assert.Contains("dungeonList/storyButtonPrefab(Clone)/storyName: 狼窟外洞", screen);
		// Later places stay off the list until opened.
		Assert.DoesNotContain("狼窟深处", screen);
		game.Run("click StoryCanvas/dungeonPanel/dungeonList/storyButtonPrefab(Clone)");
		Assert.Contains("detailPanel/staminaCostText: 10", game.Show());
	}

	[Fact]
	public void StaminaIsShownAndRegainedOverTime()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("StoryScene");
		p.stamina = 50;
		// The regen timer is cut to 2 seconds so one point comes back within the wait.
		UniversalClass.StaminaUpSecondLeft = 2;
		game.Run("wait 2.5");
		Assert.Equal(51, p.stamina);
		Assert.Contains("StoryCanvas/staminaDisplay: 51 / 100", game.Show());
		// The timer restarts at 180 seconds; what is left of the wait may take it just below.
		Assert.InRange(UniversalClass.StaminaUpSecondLeft, 179, 180);
	}
}
