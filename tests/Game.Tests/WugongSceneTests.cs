using System.Linq;
using UnityEngine;
using Xunit;

// The wugong screens of MainScene, as a new player reaches them from the home screen.
public class WugongSceneTests
{
	const string List = "MainCanvas/WugongPanel/", Detail = List + "DetailPanel/", Equip = "MainCanvas/WugongEquipPanel/",
		LevelUp = "MainCanvas/LevelUpPanel/";

	// A home-screen object that TutorialControl names, once the tutorial has shown it.
	static GameObject Shown(string field)
	{
		// GetField finds only public fields. A wrong name gives null and GetValue then throws.
		var go = (GameObject)typeof(TutorialControl).GetField(field).GetValue(GameObject.FindWithTag("tutorial_control").GetComponent<TutorialControl>());
		// A new player's home screen keeps these hidden until the tutorial shows them.
		go.SetActive(true);
		return go;
	}

	static string PathOf(Component c)
	{
		string path = c.name;
		// The loop builds the full hierarchy path that "click" and the Show lines use.
		for (Transform t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	static void Menu(TestGame game, string button) => game.Run("click " + PathOf(Shown(button).transform));

	/// <summary>
	/// Names are sorted ordinally, so the assertions do not depend on list order or culture. Only
	/// the text after the first ": " is kept.
	/// </summary>
	static string Listed(TestGame game) => string.Join(",", game.Show().Split('\n')
		.Where(l => l.StartsWith(List + "ScrollView/Content/") && l.Contains("/wugongName: ")).Select(l => l.Split(": ")[1].Trim()).OrderBy(n => n, System.StringComparer.Ordinal));

	[Fact]
	public void TheListFiltersByTypeTabAndBySlotPathAndSumsTheEquippedEffects()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.neigongList.Add(DatabaseWugong.LoadWugongFromIdLevel(79, 0));
		p.wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(3, 25));
		Menu(game, "wugongButton");
		Assert.Equal("伏虎拳,基本拳法", Listed(game));
		Assert.Contains(Detail + "wugonNameText: 伏虎拳", game.Show());
		game.Run("click " + List + "TypeButtons/TypeButton6");
		Assert.Equal("基本内功", Listed(game));
		Assert.Contains(Detail + "sharedObj/pathText: 内力回复: 2/秒", game.Show());
		Assert.Contains(Detail + "threeLanesObj/topText: 上路减伤: 3%", game.Show());
		Assert.Contains(Detail + "factorObj/damageFactorText: <color=#10B467>4</color>", game.Show());
		game.Run("click " + List + "TypeButtons/TypeButton7");
		// With no qinggong owned the tab's list is empty, and no line under the detail panel is
		// expected.
		Assert.DoesNotContain(Detail, game.Show());
		game.Run("click " + List + "closeButton");

		Menu(game, "yugongButton");
		game.Run("click " + Equip + "Slot0");
		Assert.Equal("伏虎拳,基本刀法,基本暗器", Listed(game));
		game.Run("click " + Detail + "yungongButton");
		Assert.Contains(Equip + "effectList: 护体1", game.Show());
		game.Run("click " + Equip + "Slot1");
		// Once 伏虎拳 is equipped in Slot0, it is no longer offered for Slot1.
		Assert.Equal("基本刀法,基本暗器", Listed(game));
	}

	[Fact]
	public void TheDetailPanelAndPageShowTheSkillItsRouteAndEffects()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		Wugong w = DatabaseWugong.LoadWugongFromIdLevel(3, 25);
		w.exp = 30;
		p.wugongList.Add(w);
		Menu(game, "wugongButton");
		string s = game.Show();
		Assert.Contains(Detail + "tierText: <color=#4d9fff>精妙</color>", s);
		// Show writes newlines as \n, so each element stays on one line for the '\n' splits below.
		Assert.Contains(Detail + "wugongLevelText: 三重\\n六层", s);
		// 720 is GetLevelExp(3, 25, 1), as checked in the exp test.
		Assert.Contains(Detail + "expText: 经验: 30 / 720", s);
		Assert.Contains(Detail + "damageNHpUpText: 伤害: 123 + <color=#ff6280>1</color>", s);
		Assert.Contains(Detail + "qiNMpUpText: 真气: 121 + <color=#f8ff3b>1</color>", s);
		Assert.Contains(Detail + "basicStatusObj/cdText: 冷却: 5.0s", s);
		Assert.Contains(Detail + "basicStatusObj/mpText: 耗内: 27", s);
		Assert.Contains(Detail + "sharedObj/pathText: 弹道: 上路", s);
		Assert.Contains(Detail + "factorObj/damageFactorText: 拳掌B", s);
		Assert.Contains(Detail + "skillsText: <color=#89fdf9>护体1</color> <color=#ff6280>破绽1</color>", s);

		// Stage indices count from zero, so Stage1 shows 第 2 重.
		game.Run("click " + Detail + "detailButton", "click MainCanvas/WugongDetailPage/Route/Stage1");
		s = game.Show();
		Assert.Contains("WugongDetailPage/wugongDescriotionText: 少林寺拳掌功夫，从上路出招。", s);
		Assert.Contains("WugongDetailPage/currentBuffText: 当前提升:\\n<color=#89fdf9>勇+3 </color><color=#f8ff3b>拳掌+3 </color>", s);
		Assert.Contains("WugongDetailPage/Effects/skillListContentObject/effectPrefab(Clone)/nameText: <color=#4d9fff>伏虎拳 - 破绽(等级1)</color>", s);
		Assert.Contains("popupText: 第 2 重 ( <color=#f8ff3b>已练成</color> )\\n运功增益: <color=#89fdf9>勇+3 拳掌+3</color> \\n武功特技: <color=#ff6280>破绽1</color> \\n", s);
		game.Run("click MainCanvas/WugongDetailPage/Route/popupPanelButton", "click MainCanvas/WugongDetailPage/Route/Stage2");
		Assert.Contains("popupText: <color=#f7b2f2>瓶颈\\n</color>第 3 重 ( <color=#DEDEDE>未突破</color> )", game.Show());
	}

	[Fact]
	public void EquippingFillsTheSlotsUpToFourAndReportsTheTasks()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.neigongList.Add(DatabaseWugong.LoadWugongFromIdLevel(79, 0));
		p.qinggongList.Add(DatabaseWugong.LoadWugongFromIdLevel(109, 0));
		var home = GameObject.Find("MainCanvas").GetComponent<MainSceneSystem>();
		Shown("neiQingObj");
		game.Run("click " + PathOf(home.neigongController.pickButton), "click " + Detail + "yungongButton",
			"click " + PathOf(home.qinggongController.pickButton), "click " + Detail + "yungongButton");
		Assert.Contains(PathOf(home.neigongController.wugongName) + ": 基本内功", game.Show());
		Assert.Contains(PathOf(home.qinggongController.wugongName) + ": 基本轻功", game.Show());
		Assert.Equal(2, p.savedTasks.Find(t => t.id == 3).currentValue);

		Menu(game, "yugongButton");
		Assert.Contains(Equip + "NeigongSlot/wugongNameText2: 基本内功", game.Show());
		foreach (int slot in new[] { 0, 1, 3, 6 })
			game.Run("click " + Equip + "Slot" + slot, "click " + Detail + "yungongButton");
		// Slots 0, 1, 3 and 6 fill the cap of four.
		Assert.Equal(4, p.wugongPadEquipped.Count(id => id > 0));
		Assert.Equal(3, p.savedTasks.Find(t => t.id == 4).progress);
		Assert.Contains(Equip + "Slot3/wugongNameText1: 5", game.Show());
		game.Run("click " + Equip + "Slot4");
		// A fifth slot shows the limit message and the list panel stays closed.
		Assert.Contains(": 已达可运功数量上限", game.Show());
		Assert.False(game.Host.Find("MainCanvas/WugongPanel").activeSelf);

		// Freeing a pad slot is what lets Slot4 accept an equip later.
		game.Run("click " + Equip + "Slot3", "click " + Detail + "unEquipButton", "click " + Equip + "NeigongSlot", "click " + Detail + "unEquipButton");
		Assert.Equal(0, p.wugongPadEquipped[3]);
		Assert.Equal(3, p.equippedWugongList.Count);
		Assert.Null(p.equippedNeigong);
		Assert.DoesNotContain(Equip + "Slot3/wugongNameText2", game.Show());
		Assert.Contains(PathOf(home.neigongController.wugongName) + ": 无", game.Show());
		game.Run("click " + Equip + "Slot4", "click " + Detail + "yungongButton");
		Assert.Equal(4, p.equippedWugongList.Count);
	}

	[Fact]
	public void ReopeningTheEquipPanelShowsTheQinggongJustEquippedAtHome()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.qinggongList.Add(p.equippedQinggong = DatabaseWugong.LoadWugongFromIdLevel(109, 0));
		p.qinggongList.Add(DatabaseWugong.LoadWugongFromIdLevel(110, 0));
		Shown("neiQingObj");
		Menu(game, "yugongButton");
		// The equip panel is closed first, so its reopening must pick up the change made at home.
		game.Run("click " + Equip + "closeButton", "click " + PathOf(GameObject.Find("MainCanvas").GetComponent<MainSceneSystem>().qinggongController.pickButton));
		game.Run("click " + ButtonOf(game, "华山身法"), "click " + Detail + "yungongButton");
		Menu(game, "yugongButton");
		Assert.Contains(Equip + "QinggongSlot/wugongNameText2: 华山身法", game.Show());
	}

	[Fact]
	public void TheEffectsListsShowMergedGeneralEffectsSkillEffectsAndEntries()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(3, 25));
		p.equippedArmorItem1 = DatabaseItem.LoadItemFromId(40);
		Menu(game, "yugongButton");
		// The armor adds 2 to the 护体1 that 伏虎拳 gives alone.
		game.Run("click " + Equip + "Slot0", "click " + Detail + "yungongButton", "click " + Equip + "effectsButton");
		string s = game.Show();
		Assert.Contains(Equip + "effectList: 护体3", s);
		Assert.Contains("EffectsPanel/listContentObject/effectPrefab(Clone)/descriptionText: 三路减伤+1%/2%/<color=#b7bcfa>3%</color>/4%", s);
		Assert.Contains("EffectsPanel/skillListContentObject/effectPrefab(Clone)/nameText: <color=#4d9fff>伏虎拳 - 破绽(等级1)</color>", s);

		Menu(game, "wugongButton");
		Assert.Contains("WugongPanel/effectHolder/effectImagePrefab(Clone)/nameText: 护体3", game.Show());

		var effects = game.Host.Find("MainCanvas/EffectsPanel").GetComponent<LoaderAllEffects>();
		effects.updateEntryWugongData(DatabaseItem.LoadItemFromId(38), null);
		effects.updateEntryWugongData(null, DatabaseTitle.LoadTitleJson(1));
		// The entry updates are checked only after a wait, so they need not apply within the call.
		game.Run("wait 0.1");
		s = game.Show();
		Assert.Contains("刚猛(等级2)", s);
		Assert.Contains("神行(等级1)", s);
	}

	[Fact]
	public void LevellingUpSpendsPickedBooksUpToTheOwnedCount()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.AddItem(DatabaseItem.LoadItemFromId(6), 2);
		p.AddItem(DatabaseItem.LoadItemFromId(21), 5);
		p.quanzhang = 10;
		Menu(game, "wugongButton");
		game.Run("click " + Detail + "levelUpButton", "click " + LevelUp + "bookPickButton");
		string s = game.Show();
		Assert.Contains("BookPickPanel/listContent/ItemButton0/itemName: 高级拳掌心得", s);
		Assert.DoesNotContain("高级暗器心得", s);
		game.Run("click " + LevelUp + "BookPickPanel/listContent/ItemButton0");
		// Three clicks, but only two are owned, so the count stops at 2.
		for (int i = 0; i < 3; i++) game.Run("click " + LevelUp + "BookItem/buttonPlus");
		s = game.Show();
		Assert.Contains(LevelUp + "BookItem/bookNumber: 2", s);
		Assert.Contains(LevelUp + "levelText: 等级:一重一层 ->  二重三层", s);
		Assert.Contains(LevelUp + "expText: 下一级还需经验:116", s);
		Assert.Contains(LevelUp + "text1: 伤害: 20 -> 32", s);
		game.Run("click " + LevelUp + "levelUpButton");
		Wugong w = p.wugongList.Find(x => x.id == 1);
		Assert.Equal((12, 88), (w.level, w.exp));
		// Spending the last book removes the item from storage rather than leaving a zero count.
		Assert.DoesNotContain(p.storageItemList, i => i.id == 6);
		Assert.Equal(1, p.savedTasks.Find(t => t.id == 12).currentValue);
		Assert.Contains(Detail + "expText: 经验: 88 / 204", game.Show());
		Assert.Contains(Detail + "damageNHpUpText: 伤害: 32 + <color=#ff6280>5</color>", game.Show());

		p.qinggongList.Add(DatabaseWugong.LoadWugongFromIdLevel(109, 0));
		p.AddItem(DatabaseItem.LoadItemFromId(27), 1);
		game.Run("click " + List + "TypeButtons/TypeButton7", "click " + Detail + "levelUpButton", "click " + LevelUp + "bookPickButton");
		game.Run("click " + ButtonOf(game, "高级轻功心得", "itemName"), "click " + LevelUp + "BookItem/buttonPlus");
		Assert.Contains(LevelUp + "text2: 敏 +0 ->  +0.5", game.Show());
	}

	[Fact]
	public void TheBookStepperOfAnUnownedBookStaysAtZero()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.AddItem(DatabaseItem.LoadItemFromId(6), 2);
		Menu(game, "wugongButton");
		game.Run("click " + Detail + "levelUpButton");
		var book = game.Host.Find(LevelUp + "BookItem").GetComponent<ControlExpBookItem>();
		// Re-initialising with a book the player does not own must reset the count, not carry over
		// the earlier book's.
		book.Init(p.wugongList.Find(x => x.id == 1), 6);
		book.Init(p.wugongList.Find(x => x.id == 1), 21);
		game.Run("click " + LevelUp + "BookItem/buttonPlus");
		Assert.Contains(LevelUp + "BookItem/bookNumber: 0", game.Show());
	}

	[Fact]
	public void ABreakthroughAtTheBottleneckCostsStaminaAndOpensTheNextStage()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		Wugong w = p.wugongList.Find(x => x.id == 1);
		WugongUtils.levelUpWugong(w, 100000, p);
		Menu(game, "wugongButton");
		Assert.Contains(Detail + "wugongLevelText: <color=#ff6280>五重瓶颈</color>", game.Show());
		game.Run("click " + Detail + "levelUpButton");
		string s = game.Show();
		Assert.Contains(LevelUp + "expText: 突破成功率:90.2%", s);
		Assert.Contains(LevelUp + "staminaCostText: 体力: 100 -> 95", s);
		// Success means a roll below the shown chance times ten: 90.2% gives a roll under 902.
		Seed((roll, cut) => roll < 902);
		game.Run("click " + LevelUp + "breakThroughButton");
		Assert.Equal((50, 10, false, 95), (w.level, w.breakThroughStage, w.limited, p.stamina));
		Assert.Contains("突破成功", game.Show());
		Assert.Equal(1, p.savedTasks.Find(t => t.id == 13).currentValue);
	}

	// The button whose text of this field shows the name.
	static string ButtonOf(TestGame game, string name, string field = "wugongName") =>
		game.Show().Split('\n').First(l => l.EndsWith("/" + field + ": " + name)).Split("/" + field + ": ")[0];

	[Fact]
	public void PadSlotsTakeSkillsOfTheirLaneAndReplacingKeepsTheCountAtTheCap()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		Menu(game, "yugongButton");
		foreach (int slot in new[] { 0, 1, 3, 6 })
			game.Run("click " + Equip + "Slot" + slot, "click " + Detail + "yungongButton");
		game.Run("click " + Equip + "Slot6");
		Assert.Equal("基本棍法,基本腿法", Listed(game));
		game.Run("click " + Equip + "Slot3");
		// Depending on which skill the loop put in slot 3, the other skill of that lane is chosen,
		// so the slot is truly replaced.
		string other = p.wugongPadEquipped[3] == 1 ? "基本剑法" : "基本拳法";
		game.Run("click " + ButtonOf(game, other), "click " + Detail + "yungongButton");
		Assert.Equal(other, p.equippedWugongList.Find(x => x.id == p.wugongPadEquipped[3]).name);
		// Replacing a skill keeps the count at the cap of four.
		Assert.Equal(4, p.equippedWugongList.Count);
		game.Run("click " + Equip + "Slot7");
		Assert.False(game.Host.Find("MainCanvas/WugongPanel").activeSelf);
	}

	[Fact]
	public void ExpFillsLevelsUpToTheStageCapAndTheBookStepperStopsThere()
	{
		Assert.Equal((60, 720, 90), (WugongUtils.GetLevelExp(1, 0, 1), WugongUtils.GetLevelExp(3, 25, 1), WugongUtils.GetLevelExp(1, 0, 7)));
		Assert.Equal(("一重一层", "五重十层", "十重圆满", "四重\n八层"), (WugongUtils.getLevelName(0), WugongUtils.getLevelName(49),
			WugongUtils.getLevelName(100), WugongUtils.getTwoLinesWugongLevel(37)));
		Wugong w = DatabaseWugong.LoadWugongFromIdLevel(1, 0);
		// Exp equal to the level's 60 does not level up; one more does, leaving level 1 with the 1
		// left over.
		Assert.False(WugongUtils.levelUpWugong(w, 60, null));
		Assert.True(WugongUtils.levelUpWugong(w, 1, null));
		Assert.Equal((1, 1), (w.level, w.exp));
		Assert.True(WugongUtils.levelUpWugong(w, 100000, null));
		// The exp is capped at the stage bottleneck, level 49. Further exp is refused and the
		// stored exp stays at 648.
		Assert.Equal((49, 648, true, 5), (w.level, w.exp, w.limited, w.breakThroughStage));
		Assert.False(WugongUtils.levelUpWugong(w, 500, null));
		Assert.Equal(648, w.exp);

		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		p.AddItem(DatabaseItem.LoadItemFromId(6), 30);
		p.AddItem(DatabaseItem.LoadItemFromId(4), 150);
		Menu(game, "wugongButton");
		game.Run("click " + Detail + "levelUpButton", "click " + LevelUp + "bookPickButton", "click " + LevelUp + "BookPickPanel/listContent/ItemButton0");
		// The stepper stops at 23 although 30 are owned, because more books would pass the stage
		// cap.
		for (int i = 0; i < 25; i++) game.Run("click " + LevelUp + "BookItem/buttonPlus");
		string s = game.Show();
		Assert.Contains(LevelUp + "BookItem/bookNumber: 23", s);
		Assert.Contains(LevelUp + "expText: 下一级还需经验:0<color=#ff00ff>(需突破)</color>", s);
		game.Run("click " + LevelUp + "BookItem/buttonMinus");
		Assert.Contains(LevelUp + "expText: 下一级还需经验:100", game.Show());
		game.Run("click " + LevelUp + "BookItem/buttonPlus", "click " + LevelUp + "levelUpButton");
		w = p.wugongList.Find(x => x.id == 1);
		// Of the 30 books, 23 are spent, leaving 7.
		Assert.Equal((49, true, 7), (w.level, w.limited, p.storageItemList.Find(i => i.id == 6).number));
		Assert.Contains("/wugongLevel: <color=#ff6280>五重瓶颈</color>", game.Show());

		game.Run("click " + Detail + "levelUpButton", "click " + LevelUp + "bookPickButton", "click " + LevelUp + "BookPickPanel/listContent/ItemButton1");
		// At the bottleneck the stepper stops at 100 books, below the 150 owned, where the chance
		// reaches 100%.
		for (int i = 0; i < 101; i++) game.Run("click " + LevelUp + "BookItem/buttonPlus");
		Assert.Contains(LevelUp + "BookItem/bookNumber: 100", game.Show());
		Assert.Contains(LevelUp + "expText: 突破成功率:100.0%", game.Show());
	}

	[Fact]
	public void ABreakthroughSucceedsFailsOrFallsBackByTheShownChancesAndAlwaysCosts()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("MainScene");
		Wugong w = DatabaseWugong.LoadWugongFromIdLevel(5, 0);
		p.wugongList.Add(w);
		p.AddItem(DatabaseItem.LoadItemFromId(6), 50);
		void Bottleneck()
		{
			(w.level, w.breakThroughStage, w.limited, w.exp) = (89, 9, true, WugongUtils.GetLevelExp(6, 89, 1));
			game.Run("click " + Detail + "levelUpButton");
		}
		Menu(game, "wugongButton");
		Bottleneck();
		string s = game.Show();
		Assert.Contains(LevelUp + "expText: 突破成功率:25.2%", s);
		Assert.Contains(LevelUp + "badChanceText: 走火入魔率: 24%", s);
		Assert.Contains(LevelUp + "staminaCostText: 体力: 100 -> 75", s);
		game.Run("click " + LevelUp + "bookPickButton", "click " + LevelUp + "BookPickPanel/listContent/ItemButton0");
		for (int i = 0; i < 20; i++) game.Run("click " + LevelUp + "BookItem/buttonPlus");
		// Twenty books raise 25.2% to 30.2%, which is 0.25% each.
		Assert.Contains(LevelUp + "expText: 突破成功率:30.2%", game.Show());
		// The success band ends at 302 (30.2% × 10). The next 240 rolls (24%) are the qi-deviation
		// band, so 302 <= roll < 542 lands there, and cut 2 asks for a fall of two layers.
		Seed((roll, cut) => roll >= 302 && roll < 542 && cut == 2);
		game.Run("click " + LevelUp + "breakThroughButton");
		// The fall leaves level 89 - 2 = 87 with exp 0 and the limit cleared. Stamina is 100 - 25
		// = 75, and 50 - 20 = 30 books remain.
		Assert.Equal((87, 0, false, 9, 75, 30), (w.level, w.exp, w.limited, w.breakThroughStage, p.stamina, p.storageItemList[0].number));
		Assert.Contains("突破时走火入魔，倒退 2 层", game.Show());

		Bottleneck();
		// With no books picked the bands are 0-251 for success and 252-491 for deviation, so a
		// roll of 492 or more is a plain failure.
		Seed((roll, cut) => roll >= 492);
		game.Run("click " + LevelUp + "breakThroughButton");
		Assert.Equal((89, true, 9, 50), (w.level, w.limited, w.breakThroughStage, p.stamina));
		Assert.Contains("突破失败", game.Show());

		Bottleneck();
		Seed((roll, cut) => roll < 252);
		game.Run("click " + LevelUp + "breakThroughButton");
		Assert.Equal((90, false, 10, 25), (w.level, w.limited, w.breakThroughStage, p.stamina));

		// This is one below the cost of 25, so the breakthrough button must be disabled.
		p.stamina = 24;
		Bottleneck();
		Assert.False(game.Host.Find(LevelUp + "breakThroughButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.Contains(LevelUp + "staminaCostText: 剩余体力不足", game.Show());
	}

	// Seeds the engine's random numbers so that the next roll of 0-999 and cut of 0-2 are as wanted.
	static void Seed(System.Func<int, int, bool> wanted)
	{
		int seed = 0;
		// There is no upper bound, so a predicate that no seed satisfies hangs the test.
		for (; ; seed++)
		{
			var r = new System.Random(seed);
			// The roll is drawn before the cut, so a breakthrough must draw them in that order.
			// Reseeding UnityEngine.Random with this seed relies on it giving the same two numbers
			// as System.Random built with the same seed.
			if (wanted(r.Next(0, 1000), r.Next(0, 3))) break;
		}
		UnityEngine.Random.InitState(seed);
	}
}
