using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The wugong screens: the list with its detail panel (the panel the slots open to pick from),
	// the detail page with the route, the equip panel with its slots, the level-up panel with the
	// book picker, and the effects lists. The home screen's 武功 and 运功 buttons open them.
	static partial void MainSceneWugong(GameObject canvas)
	{
		var system = canvas.GetComponent<MainSceneSystem>();
		NeiController nei = system.neigongController, qing = system.qinggongController;
		// Filling the home screen made stand-ins for the panels the controllers name, and gave both
		// fields one controller; the scene's objects go in.
		if (qing == nei)
			qing = system.qinggongController = Child<NeiController>(nei.transform.parent.gameObject, "qinggongController");
		foreach (NeiController c in new[] { nei, qing }) Clear(c, "wugongPickPanel", "pickPanelControl", "wugongLoader");

		var effects = Child<LoaderAllEffects>(canvas, "EffectsPanel");
		var pick = Child<WugongPickPanelControl>(canvas, "WugongPanel");
		GameObject panel = pick.gameObject, scroll = Node(panel, "ScrollView");
		var loader = Child<LoaderWugong>(scroll, "Content");
		var detail = Child<WugongDetailPanelControl>(panel, "DetailPanel");
		var page = Child<WugongDetailPageControl>(canvas, "WugongDetailPage");
		var route = Child<WugongRouteControl>(page.gameObject, "Route");
		var equip = Child<WugongEquipPanelControl>(canvas, "WugongEquipPanel");
		var levelUp = Child<ControlsWugongLevelUp>(canvas, "LevelUpPanel");
		var book = Child<ControlExpBookItem>(levelUp.gameObject, "BookItem");
		Child<BookPickPanelControl>(levelUp.gameObject, "BookPickPanel");

		GameObject types = Node(panel, "TypeButtons");
		loader.typeButtons = WugongUtils.wugongTypeNames.Concat(new[] { "内功", "轻功" }).Select((name, i) =>
		{
			var b = Child<Button>(types, "TypeButton" + i);
			Child<Text>(b.gameObject, "Text").text = name;
			return b;
		}).ToArray();
		loader.wugongPanel = detail.wugongPanel = nei.wugongPickPanel = qing.wugongPickPanel = panel;
		loader.scrollViewPanel = scroll;
		foreach (NeiController c in new[] { nei, qing })
		{
			c.pickPanelControl = pick;
			c.wugongLoader = loader;
		}
		nei.controllerType = 7;
		qing.controllerType = 8;
		WugongSlotControl Slot(string name, int type)
		{
			var s = Child<WugongSlotControl>(equip.gameObject, name);
			s.slotType = type;
			s.slotIndex = type - 3;
			s.wugongPickPanel = panel;
			s.gameObject.AddComponent<Button>();
			return s;
		}
		equip.neigongController = Slot("NeigongSlot", 1);
		equip.qinggongController = Slot("QinggongSlot", 2);
		equip.slotControllers = Enumerable.Range(3, 9).Select(t => Slot("Slot" + (t - 3), t)).ToArray();
		equip.mainNeiControl = nei;
		equip.mainQingControl = qing;
		// The page lists the effects of its one skill; the equip panel's button opens the equipped ones.
		page.effectsLoader = Child<LoaderAllEffects>(page.gameObject, "Effects");
		route.pointImages = new Image[10];
		route.lineImages = new Image[10];
		route.buttons = new Button[10];
		for (int i = 0; i < 10; i++)
		{
			route.buttons[i] = Child<Button>(route.gameObject, "Stage" + i);
			route.pointImages[i] = Child<Image>(route.buttons[i].gameObject, "Point");
			route.lineImages[i] = Child<Image>(route.buttons[i].gameObject, "Line");
		}
		Fill(effects.gameObject, panel, page.gameObject, equip.gameObject, levelUp.gameObject, qing.gameObject);

		// The list's content holds only its buttons; the effect summary shows on the equip panel.
		Under(loader, "wugongPanelControl", "effectList");
		Under(detail, "sharedObj", "pathText");
		Under(detail, "basicStatusObj", "mpText", "cdText", "criticalText");
		Under(detail, "threeLanesObj", "topText", "midText", "bottomText");
		Under(detail, "factorObj", "factorTitleText", "damageFactorText", "qiFactorText");
		Under(route, "popupScreenObj", "popupText");
		Under(route, "popupPanelButton", "popupScreenObj");
		Hide(route, "popupPanelButton");

		// The home screen's level text and exp bar of each slot are the ones the controller shows.
		foreach (var (c, level, bar) in new[] { (nei, system.neigongLevelText, system.neigongExpBar), (qing, system.qinggongLevelText, system.qinggongExpBar) })
			if (c.expStr != level)
			{
				Clear(c, "expStr", "wugongExpBar");
				c.expStr = level;
				c.wugongExpBar = bar;
			}
		// A slot's texts are the ones its objects hold; the equip panel names the slot texts again.
		foreach (WugongSlotControl s in equip.slotControllers.Append(equip.neigongController).Append(equip.qinggongController))
		{
			Clear(s, "wugongTextObject", "wugongTextObject2");
			s.wugongTextObject = s.wugongNameText1.gameObject;
			s.wugongTextObject2 = s.wugongNameText2.gameObject;
		}
		Clear(equip, "slotText1", "slotText2");
		equip.slotText1 = equip.neigongController.wugongNameText2;
		equip.slotText2 = equip.qinggongController.wugongNameText2;

		// The Inspector's wiring of the buttons no code wires; a button that opens an effects list also
		// fills it: the detail page's list, EffectsPanel (equipped effects), WugongPanel's summary.
		detail.levelUpButton.onClick.AddPersistentListener(detail.OpenLevelUpView);
		detail.detailButton.onClick.AddPersistentListener(detail.OpenDetailView);
		detail.detailButton.onClick.AddPersistentListener(page.effectsLoader.updateListData);
		levelUp.levelUpButton.onClick.AddPersistentListener(levelUp.CommitChange);
		levelUp.breakThroughButton.onClick.AddPersistentListener(levelUp.BreakThrough);
		book.buttonPlus.onClick.AddPersistentListener(book.AddOne);
		book.buttonMinus.onClick.AddPersistentListener(book.MinusOne);
		equip.neigongController.GetComponent<Button>().onClick.AddPersistentListener(() => equip.neigongController.OpenNeiQingPickPanel(1));
		equip.qinggongController.GetComponent<Button>().onClick.AddPersistentListener(() => equip.qinggongController.OpenNeiQingPickPanel(2));
		equip.effectsButton.onClick.AddPersistentListener(pick.updateEffects);
		equip.effectsButton.onClick.AddPersistentListener(effects.updateListData);
		var tutorial = GameObject.FindWithTag("tutorial_control").GetComponent<TutorialControl>();
		OpenButton(tutorial.wugongButton.GetComponent<Button>(), panel, loader.Init);
		tutorial.wugongButton.GetComponent<Button>().onClick.AddPersistentListener(pick.updateEffects);
		OpenButton(tutorial.yugongButton.GetComponent<Button>(), equip.gameObject, () => equip.UpdateAllSlots(true));
		foreach (Component p in new Component[] { page, equip, effects, levelUp })
		{
			var close = Child<Button>(p.gameObject, "closeButton");
			close.onClick.AddPersistentListener(() => p.gameObject.SetActive(false));
			p.gameObject.SetActive(false);
		}
		Hide(levelUp, "bookPickPanelControl");
		panel.SetActive(false);
	}
}
