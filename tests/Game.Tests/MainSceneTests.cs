using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The home screen as a user plays it: the top bar, the waiting events, going out, the offline
// training, the task book and the tutorials.
public class MainSceneTests
{
	/// <summary>
	/// Every event page is closed by this button, so a page is typed out, then confirmed with it.
	/// </summary>
	const string Confirm = "click GameEvents/modalPanelObject/confirmButton";
	/// <summary>
	/// A reward panel has to be closed with this before the next waiting event can be opened.
	/// </summary>
	const string CloseReward = "click GameEvents/modalPanelObject/trophyPanel/closeTrophyButton";

	// A returning player: the save as the setup leaves it, then the home screen entered again.
	static PlayerData Home(TestGame game, Action<PlayerData> setup)
	{
		// The first entry makes the save; the setup edits it and the reload below makes the screen
		// read it again.
		PlayerData p = game.EnterScene("MainScene");
		// An empty tutorial list keeps any tutorial panel from opening over the screen.
		p.tutorialLeft.Clear();
		// Without this the first outing plays the new player event instead of an ordinary outing.
		p.firstOutAlready = true;
		setup(p);
		// Puts the next stamina point far past any wait in these tests, so stamina stays where the
		// test put it.
		UniversalClass.StaminaUpSecondLeft = 1000;
		EngineLoop.LoadScene("MainScene");
		// One tick lets the reloaded scene draw the save before the caller reads the screen.
		EngineLoop.Tick();
		return p;
	}

	/// <summary>
	/// The event is built for this save, which is why its text carries the player's name.
	/// </summary>
	static Event Normal(PlayerData p, int id) => DatabaseEvent.LoadNormalEventJson(id, p);

	// Opens the first waiting event and reads it to its end: each page typed out, then confirmed.
	static void Read(TestGame game, int pages)
	{
		// The place panel shows first; three seconds later the dialog opens.
		game.Run("click MainCanvas/eventStackButton", "wait 3");
		// With pages at zero the event is only opened, and the caller reads the page itself.
		for (int i = 0; i < pages; i++) game.Run("wait 6", Confirm);
	}

	[Fact]
	public void HomeScreenShowsSilverStaminaTrainingAndWaitingEvents()
	{
		using var game = new TestGame();
		game.EnterScene("MainScene");
		// A fresh save starts at home with 200 silver, full stamina and no waiting events.
		string first = game.Show();
		Assert.Contains("MainCanvas/silverDisplay: 200", first);
		Assert.Contains("MainCanvas/staminaDisplay: 100 / 100", first);
		Assert.Contains("MainCanvas/distanceDisplay: 家里蹲...", first);
		Assert.Contains("MainCanvas/topInfo/nameText: 测试侠", first);
		Assert.DoesNotContain("eventsStackRadioText", first);

		Home(game, p =>
		{
			p.atHome = false;
			p.equippedNeigong = DatabaseWugong.LoadWugongFromIdLevel(79, 12);
			// Half of the level's exp must fill the bar to 0.5.
			p.equippedNeigong.exp = WugongUtils.getWugongLevelExp(p.equippedNeigong) / 2;
			p.unCheckedEvents.Enqueue(Normal(p, 2001));
			p.unCheckedEvents.Enqueue(Normal(p, 2003));
		});
		string home = game.Show();
		Assert.Contains("MainCanvas/distanceDisplay: 闯江湖...", home);
		Assert.Contains("MainCanvas/neiQing/neigongController/expStr: " + WugongUtils.getLevelName(12), home);
		Assert.Equal(0.5f, game.Host.Find("MainCanvas/neiQing/neigongController/wugongExpBar").GetComponent<Image>().fillAmount, 2);
		// The badge counts the two queued events.
		Assert.Contains("MainCanvas/eventStackButton/eventsStackRadioObject/eventsStackRadioText: 2", home);
	}

	[Fact]
	public void OpeningAWaitingEventShowsThePlaceTheDialogTheChoicesAndTheReward()
	{
		using var game = new TestGame();
		PlayerData p = Home(game, p => p.unCheckedEvents.Enqueue(Normal(p, 2022)));
		game.Run("click MainCanvas/eventStackButton");
		Assert.Contains("GameEvents/locationPanel/locationTypeText: 奇遇", game.Show());
		game.Run("wait 3", "wait 6");
		// Show writes a line break inside a text as the two characters \n, so each element stays
		// on one line.
		Assert.Contains("GameEvents/modalPanelObject/scrollRect/content/eventString: <color=#89FDF9>测试侠</color>路过", game.Show());
		game.Run(Confirm);
		string choices = game.Show();
		Assert.Contains("choicePanel/leftButton/leftChoiceText: 下注一把", choices);
		Assert.Contains("choicePanel/rightButton/rightChoiceText: 请教赌术", choices);
		game.Run("click GameEvents/modalPanelObject/choicePanel/leftButton", "wait 3");
		Assert.Contains("eventString: <color=#89FDF9>测试侠</color>:\\n买大！", game.Show());
		game.Run(Confirm, "wait 3");
		Assert.Contains("eventString: 手气不错，赢了一把。", game.Show());
		game.Run(Confirm);
		string reward = game.Show();
		Assert.Contains("GameEvents/modalPanelObject/trophyPanel/trophyText: 获得铜钱:30 文", reward);
		// 200 to start plus the 30 won.
		Assert.Contains("MainCanvas/silverDisplay: 230", reward);
		game.Run(CloseReward);
		Assert.False(game.Host.Find("GameEvents/modalPanelObject").activeSelf);
		Assert.DoesNotContain("eventsStackRadioText", game.Show());
		Assert.Equal(230, p.silver);
	}

	[Fact]
	public void TheFirstOutingCostsStaminaAndPlaysTheNewPlayerEventWithItsTutorialFight()
	{
		using var game = new TestGame();
		// A fresh save, so the welcome tutorial is open and the first outing is still ahead.
		PlayerData p = game.EnterScene("MainScene");
		// Stops regeneration, so the 5 spent on the outing shows as 95.
		UniversalClass.StaminaUpSecondLeft = 1000;
		// The welcome tutorial has to be closed before the open button can be clicked.
		game.Run("click TutorialControl/tutorialPanel/confirmButton", "click MainCanvas/openButton");
		string start = game.Show();
		Assert.Contains("MainCanvas/staminaDisplay: 95 / 100", start);
		game.Run("wait 3", "wait 6");
		Assert.Contains("eventString: <color=#89FDF9>测试侠</color>辞别家人，踏上江湖之路。", game.Show());
		game.Run(Confirm, "wait 6", Confirm, "wait 6");
		Assert.Contains("eventString: <color=#89FDF9>黑衣人</color>:\\n哪里来的毛头小子，看招！", game.Show());
		game.Run(Confirm);
		Assert.True(game.Host.Find("Battle").GetComponent<BattleController>().battleTutorialPanel.activeSelf);
		Assert.True(p.firstOutAlready);
	}

	[Fact]
	public void WithTooLittleStaminaOutingIsRefusedAndTheAdGivesOneFree()
	{
		using var game = new TestGame();
		// 3 is below the 5 an outing costs.
		PlayerData p = Home(game, p => p.stamina = 3);
		game.Run("click MainCanvas/openButton");
		Assert.Contains("GameEvents/floatingTextPrefab(Clone): 体力不足", game.Show());
		Assert.False(game.Host.Find("GameEvents/locationPanel").activeSelf);
		// The ad starts the outing without spending stamina, as the 3 below shows.
		game.Run("click MainCanvas/adsButton");
		Assert.True(game.Host.Find("GameEvents/locationPanel").activeSelf);
		game.Run("wait 3");
		Assert.True(game.Host.Find("GameEvents/modalPanelObject").activeSelf);
		Assert.Contains("MainCanvas/staminaDisplay: 3 / 100", game.Show());
		Assert.Equal(3, p.stamina);
	}

	[Fact]
	public void TimeAwayTrainsTheEquippedNeigongQinggongAndPadSkills()
	{
		using var game = new TestGame();
		PlayerData p = Home(game, p =>
		{
			p.equippedNeigong = DatabaseWugong.LoadWugongFromIdLevel(79, 0);
			p.equippedQinggong = DatabaseWugong.LoadWugongFromIdLevel(109, 0);
			// The first known skill is the pad skill.
			p.equippedWugongList.Add(p.wugongList[0]);
		});
		// The time is written while paused, so the resume reads it as time away.
		game.Run("pause");
		PlayerPrefs.SetString("lastNeigongExpTime", DateTime.Now.AddHours(-1).ToBinary().ToString());
		game.Run("resume");
		// An hour at speed 100 gives 3600 * 100 / 400 = 900 exp, the pad skills half of it.
		Wugong nei = DatabaseWugong.LoadWugongFromIdLevel(79, 0), pad = DatabaseWugong.LoadWugongFromIdLevel(1, 0);
		// Fresh copies levelled by the same exp give the level the popup should name.
		WugongUtils.levelUpWugong(nei, 900, p);
		WugongUtils.levelUpWugong(pad, 450, p);
		string popup = game.Show();
		Assert.Contains("MainCanvas/offlineRewardPanel/offlineRewardText: \\n<color=#ffffff>基本内功</color> 修炼至 <color=#89fdf9>" + WugongUtils.getLevelName(nei.level), popup);
		Assert.Contains("基本拳法</color> 修炼至 <color=#89fdf9>" + WugongUtils.getLevelName(pad.level), popup);
		Assert.Contains("MainCanvas/neiQing/neigongController/expStr: " + WugongUtils.getLevelName(nei.level), popup);
		// The qinggong gets the full 900 as well, so it ends on the neigong's level.
		Assert.Equal(nei.level, p.equippedQinggong.level);
		game.Run("click MainCanvas/offlineRewardPanel/closeButton");
		Assert.DoesNotContain("offlineRewardText", game.Show());
	}

	[Fact]
	public void AFinishedTaskIsClaimedFromTheTaskBookForARollOfItsBox()
	{
		using var game = new TestGame();
		PlayerData p = Home(game, p => p.unCheckedEvents.Enqueue(Normal(p, 2026)));
		Assert.DoesNotContain("readyToRewardText", game.Show());
		Read(game, 1);
		Assert.Contains("trophyText: 初识:", game.Show());
		game.Run(CloseReward);
		Assert.Contains("MainCanvas/taskButton/newUnlockedTasksDot/readyToRewardText: 1", game.Show());
		game.Run("click MainCanvas/taskButton");
		string book = game.Show();
		Assert.Contains("TaskManager/taskPanel/taskParent/taskPrefab(Clone)/description: 广结善缘\\n<color=#10B467>1/1</color>\\n<color=#f8ff3b>领取奖励</color>", book);
		Assert.Contains("TaskManager/taskPanel/detailControl/rewardText: <color=#ffffff>江湖宝箱(铜)</color>", book);
		// Taken before the claim, so whichever of the three rewards the box rolled shows as a
		// difference.
		int silver = p.silver, gold = p.gold, items = p.storageItemList.Count;
		// The box needs a second to roll before its result can be confirmed.
		game.Run("click TaskManager/taskPanel/detailControl/redeemButton", "wait 1", "click TaskManager/taskPanel/taskRewardPanel/confirmButton");
		string prize = game.Show().Split('\n').First(l => l.StartsWith("GameEvents/floatingTextPrefab(Clone): 获得 "));
		// The copper box gives one of three: 50 to 150 silver, 1 to 5 gold, or one item, and the
		// message must name what came.
		Assert.True(p.silver - silver is >= 50 and <= 150 && prize.Contains("铜钱 x " + (p.silver - silver))
			|| p.gold - gold is >= 1 and <= 5 && prize.Contains("元宝 x " + (p.gold - gold))
			|| p.storageItemList.Count == items + 1 && prize.Contains(p.storageItemList[items].name + " x 1"), prize);
		Assert.Equal(4, p.savedTasks.Find(t => t.id == 11).progress);
		game.Run("click TaskManager/taskPanel/taskRewardPanel/cancelButton");
		Assert.DoesNotContain("readyToRewardText", game.Show());
	}

	[Fact]
	public void ButtonsStayHiddenUntilTheirTutorialAndEachTutorialShowsOnce()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		Assert.Contains("tutorialText: 欢迎来到江湖。", game.Show());
		// A new player sees none of these until the tutorial that opens them.
		foreach (string b in new[] { "eventStackButton", "yugongButton", "wugongButton", "storageButton", "fastTravelButton", "neiQing" })
			Assert.False(game.Host.Find("MainCanvas/" + b).activeSelf, b);
		game.Run("click TutorialControl/tutorialPanel/confirmButton", "click MainCanvas/openButton");
		Assert.Contains("tutorialText: 未处理的事件会堆积在<color=#ff0000>江湖</color>中", game.Show());
		// A newly opened button carries a marker until it is first clicked.
		Image marker = game.Host.Find("MainCanvas/eventStackButton/NewElementIndicator").GetComponent<Image>();
		Assert.True(marker.enabled);
		game.Run("click MainCanvas/eventStackButton");
		Assert.False(marker.enabled);
		// The first outing's event was played directly, so nothing is waiting.
		Assert.Contains("GameEvents/floatingTextPrefab(Clone): 尚未遇到任何事件", game.Show());
		Assert.Contains("tutorialText: 在<color=#ff0000>运功</color>中装备已学会的武功", game.Show());
		Assert.True(game.Host.Find("MainCanvas/yugongButton").activeSelf);
		Assert.DoesNotContain(4, p.tutorialLeft);

		// Coming home again: the opened buttons stay, the tutorials seen do not come back.
		EngineLoop.LoadScene("MainScene");
		EngineLoop.Tick();
		Assert.False(game.Host.Find("TutorialControl/tutorialPanel").activeSelf);
		Assert.True(game.Host.Find("MainCanvas/eventStackButton").activeSelf);
		Assert.True(game.Host.Find("MainCanvas/yugongButton").activeSelf);
		// Its tutorial has not been reached, so it stays hidden after the reload.
		Assert.False(game.Host.Find("MainCanvas/wugongButton").activeSelf);
		game.Run("click MainCanvas/eventStackButton");
		Assert.False(game.Host.Find("TutorialControl/tutorialPanel").activeSelf);
		game.Run("click MainCanvas/yugongButton");
		Assert.Contains("tutorialText: 装备<color=#ff0000>内功</color>与<color=#ff0000>轻功</color>可大幅提升实力。", game.Show());
		Assert.True(game.Host.Find("MainCanvas/neiQing").activeSelf);
	}

	[Fact]
	public void StaminaCostsFivePerOutingAndComesBackOnePointPerCycle()
	{
		using var game = new TestGame();
		// At speed 600 a point takes 30 s; an outing takes 8 down to 3.
		PlayerData p = Home(game, p => { p.stamina = 8; p.staminaRegSpeed = 600; });
		game.Run("click MainCanvas/openButton");
		Assert.Contains("MainCanvas/staminaDisplay: 3 / 100", game.Show());
		// One point each 180 * 100 / speed seconds: 30 s at speed 600.
		UniversalClass.StaminaUpSecondLeft = 1;
		game.Run("wait 1.5");
		Assert.Contains("MainCanvas/staminaDisplay: 4 / 100", game.Show());
		game.Run("wait 30");
		Assert.Contains("MainCanvas/staminaDisplay: 5 / 100", game.Show());
		// At the maximum no more points are added.
		p.stamina = 100;
		game.Run("wait 30");
		Assert.Equal(100, p.stamina);

		// Five minutes away with 10 s left of the running cycle: 10 + (300 - 10) / 30 points.
		p.stamina = 10;
		// The time is written while paused so the resume counts the time away.
		game.Run("pause");
		PlayerPrefs.SetString("lastStaminaUpTime", DateTime.Now.AddSeconds(-300).ToBinary().ToString());
		UniversalClass.StaminaUpSecondLeft = 10;
		game.Run("resume", "wait 0.5");
		// 290 / 30 gives 9 whole points, and 10 + 9 = 19.
		Assert.Contains("MainCanvas/staminaDisplay: 19 / 100", game.Show());
	}

	[Fact]
	public void ChoicesAndEventsFollowTheirConditions()
	{
		using var game = new TestGame();
		// 20 silver is below the bet, and the friend event is queued twice so it can fail and then
		// pass.
		PlayerData p = Home(game, p =>
		{
			p.silver = 20;
			p.unCheckedEvents.Enqueue(Normal(p, 2022));
			p.unCheckedEvents.Enqueue(Normal(p, 2015));
			p.unCheckedEvents.Enqueue(Normal(p, 2015));
		});
		// Betting needs 50 silver at home.
		Read(game, 1);
		game.Run("click GameEvents/modalPanelObject/choicePanel/leftButton", "wait 3");
		Assert.Contains("eventString: <color=#89FDF9>测试侠</color>:\\n（摸了摸钱袋，还是算了。）", game.Show());
		game.Run(Confirm);
		// A refused bet ends the event with no reward.
		Assert.False(game.Host.Find("GameEvents/modalPanelObject").activeSelf);
		Assert.Equal(20, p.silver);

		// Meeting an old friend needs friendship 10 with him.
		Read(game, 1);
		Assert.Contains("trophyText: 事件失败\\n<color=#89FDF9>王掌柜</color>好感不足。(请满足条件再来吧!)", game.Show());
		game.Run(CloseReward);
		NPC friend = DatabaseNPC.LoadNPCFromId(1, 1);
		friend.friendship = 10;
		// The second copy of the event now meets its condition and runs two pages.
		p.knownNPCList.Add(friend);
		Read(game, 2);
		Assert.Contains("trophyText: 关系变亲密了:<color=#89FDF9>王掌柜</color>\\n好感上升:<color=#89FDF9>王掌柜</color>", game.Show());
		// The meeting raises friendship from 10 to 20.
		Assert.Equal((20, 15), (friend.friendship, friend.friendCredit));
	}

	[Fact]
	public void EachKindOfRewardIsAppliedShownAndCheckedForTitles()
	{
		using var game = new TestGame();
		var e = new Event { _eventDisplayString = "江湖多奇遇。" };
		// Each entry is type/amount/id/name.
		foreach (string t in "0/300/0/铜钱,1/400/0/声望,2/2/1/勇,3/1/1/武学经验,4/0/41/华山剑法,5/2/28/馒头,15/0/201/家传玉佩,6/10/1/好感,8/0/1/华山,9/0/1/日出东方,10/0/98/仁者爱人,11/10/1/伐木".Split(','))
		{
			string[] x = t.Split('/');
			e.trophyList.Add(new Trophy(int.Parse(x[0]), int.Parse(x[1]), int.Parse(x[2]), x[3]));
		}
		PlayerData p = Home(game, p => p.unCheckedEvents.Enqueue(e));
		Read(game, 1);
		string reward = game.Show();
		foreach (string line in new[] { "获得铜钱:300 文", "江湖声望上升:400", "勇</color>提升:2", "获得少许武功经验", "习得武功:<color=#31f033>华山剑法</color>",
			"获得:<color=#ffffff>粗面馒头</color> x 2", "</color> x 1\\n初识:<color=#89FDF9>王掌柜</color>", "发现门派:<color=#89FDF9>华山派</color>",
			"达成结局: <color=#f8ff3b>日出东方</color>", "获得称号:<color=#f99c04>仁者爱人</color>", "熟练度上升:10" })
			Assert.Contains(line, reward);
		// 200 + 300 silver; the work exp is the 10 from the last entry.
		Assert.Equal(new[] { 500, 400, 102, 3, 10 }, new[] { p.silver, p.reputation, p.staminaMax, p.bili, p.biliWorkExp });
		Assert.Contains(p.wugongList, w => w.exp > 0);
		Assert.Contains(p.wugongList, w => w.id == 41);
		Assert.Contains(p.storageItemList, i => i.id == 28 && i.number == 2);
		Assert.Contains(p.knownNPCList, n => n.id == 1);
		Assert.Equal(new[] { 1 }, p.discoveredMenpai);
		Assert.Contains(98, p.secondTitles);
		// The ending counts once here; a replayed cleared story does not count it again.
		Assert.Equal(1, p.savedTasks.Find(t => t.id == 27).currentValue);

		// 500 silver and 400 reputation reach titles: each waits as an event of its own.
		game.Run(CloseReward);
		// Two title events are now waiting.
		Assert.Contains("eventsStackRadioText: 2", game.Show());
		Read(game, 0);
		game.Run("wait 6");
		Assert.Contains("eventString: 铜钱达到500文 获得称号 <color=", game.Show());
		Assert.Contains(13, p.firstTitles);

		// Travelling, a loss is paid from the pocket money first and the rest from the silver.
		game.Run(Confirm);
		Read(game, 1);
		p.atHome = false;
		p.pocketMoney = 30;
		var loss = new Event { _eventDisplayString = "遭了贼。" };
		loss.trophyList.Add(new Trophy(0, -50, 0, "铜钱"));
		p.unCheckedEvents.Enqueue(loss);
		Read(game, 1);
		Assert.Contains("trophyText: 失去铜钱:50 文", game.Show());
		// 30 comes from the pocket money and the other 20 from the silver, so 500 − 20 = 480.
		Assert.Equal(new[] { 0, 480 }, new[] { p.pocketMoney, p.silver });
	}

	[Fact]
	public void TasksProgressAsActionsReportAndTheNextGroupUnlocksWhenOneIsDone()
	{
		using var game = new TestGame();
		PlayerData p = Home(game, p => { });
		TaskForSave Task(int id) => p.savedTasks.Find(t => t.id == id);
		// The report of 1 after 2 does not lower task 4's value.
		game.Run("call TaskManager UpdateTaskStatus 3,2", "call TaskManager UpdateTaskStatus 4,2", "call TaskManager UpdateTaskStatus 4,1");
		Assert.Equal((0, 2), (Task(3).progress, Task(3).currentValue));
		Assert.Equal((2, 2), (Task(4).progress, Task(4).currentValue));
		game.Run("call TaskManager UpdateTaskStatus 4,3");
		Assert.Equal(3, Task(4).progress);
		// Task 5 stays at 0 while its group is locked.
		Assert.Equal(0, Task(5).progress);
		// These finish the rest of the first group.
		foreach (int id in new[] { 42, 9, 11, 14, 15, 43 }) game.Run("call TaskManager UpdateTaskStatus " + id + ",1");
		// The locked task's value already meets its target, so it is ready as soon as its group opens.
		Assert.Equal((3, 1), (Task(3).progress, Task(5).progress));
		Assert.Contains("readyToRewardText: 8", game.Show());
		game.Run("click MainCanvas/taskButton", "click TaskManager/taskPanel/taskGroupParent/taskGroupPrefab(Clone)[1]");
		string book = game.Show();
		// The first group is done and the second has one of ten.
		Assert.Contains("taskGroupPrefab(Clone): 初入江湖\\n7/7", book);
		Assert.Contains("taskGroupPrefab(Clone)[1]: 小有名气\\n1/10", book);
		Assert.Contains("TaskManager/taskPanel/taskParent/taskPrefab(Clone)/description: 内外兼修\\n<color=#10B467>2/2</color>", book);
	}

	// With every tutorial done, a tutorial panel opened later still closes on its confirm button.
	[Fact]
	public void ATutorialOpenedAfterAllAreDoneCloses()
	{
		using var game = new TestGame();
		Home(game, p => { });
		game.Run("call TutorialControl OpenTutorial 1");
		Assert.True(game.Host.Find("TutorialControl/tutorialPanel").activeSelf);
		game.Run("click TutorialControl/tutorialPanel/confirmButton");
		Assert.False(game.Host.Find("TutorialControl/tutorialPanel").activeSelf);
	}

	[Fact]
	public void AnEndingIsNotCountedAgainWhenItsClearedStoryIsPlayedAgain()
	{
		using var game = new TestGame();
		var ending = new Event { type = 1, _eventId = 1, _eventDisplayString = "终章。" };
		ending.trophyList.Add(new Trophy(9, 0, 1, "日出东方"));
		// Story 1 is already cleared, so its ending replays as seen.
		PlayerData p = Home(game, p => { p.clearedSpecialEventList.Add(1); p.clearedSpecialEventOptions.Add(0); p.unCheckedEvents.Enqueue(ending); });
		Read(game, 1);
		// Neither task counts the replayed ending.
		Assert.Equal((0, 0), (p.savedTasks.Find(t => t.id == 27).currentValue, p.savedTasks.Find(t => t.id == 33).currentValue));
	}

	[Fact]
	public void ALootBoxItemOfAnotherTypeReachesTheStorage()
	{
		using var game = new TestGame();
		PlayerData p = Home(game, p => { });
		game.Run("click MainCanvas/taskButton");
		var reward = game.Host.Find("TaskManager/taskPanel/taskRewardPanel").GetComponent<TaskRewardControl>();
		// The panel is opened directly, so the loot runs with no task claimed through the book.
		reward.gameObject.SetActive(true);
		// With a single entry the roll can only land on it.
		reward.StartLoot(new LootBox { possibleTrophys = "2/2/28/粗面馒头/100" }, p.savedTasks[0]);
		game.Run("wait 1", "click TaskManager/taskPanel/taskRewardPanel/confirmButton");
		Assert.Contains("GameEvents/floatingTextPrefab(Clone): 获得 <color=#f2f2f2>粗面馒头 x 2</color>", game.Show());
		Assert.Contains(p.storageItemList, i => i.id == 28 && i.number == 2);
	}
}
