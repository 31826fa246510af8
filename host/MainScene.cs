using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The home screen. Each part of it that a job needs is placed by its own method below. The base
	// fills only its own scripts; the slots, panels and battle of other parts are theirs to fill.
	static void MainScene()
	{
		GameObject canvas = Root("MainCanvas", typeof(MainSceneSystem));
		GameObject events = Root("GameEvents", typeof(GameEventManager));
		GameObject tasks = Root("TaskManager", "task_manager", typeof(TaskManager));
		GameObject battle = BattleObjects().gameObject;
		var main = canvas.GetComponent<MainSceneSystem>();
		var manager = events.GetComponent<GameEventManager>();
		var taskManager = tasks.GetComponent<TaskManager>();

		// The top bar, the two training slots and the home buttons, wired as the scene file wires them.
		main.silverDisplay = Child<Text>(canvas, "silverDisplay");
		main.silverDisplay.gameObject.AddComponent<SilverDisplayControl>().silverDisplay = main.silverDisplay;
		main.staminaDisplay = Child<Text>(canvas, "staminaDisplay");
		main.staminaDisplay.gameObject.AddComponent<StaminaDisplayControl>().staminaDisplay = main.staminaDisplay;
		Text distance = Child<Text>(canvas, "distanceDisplay");
		distance.gameObject.AddComponent<DistanceDisplayControl>().distanceDisplay = distance;
		TopInfoLoader top = Child<TopInfoLoader>(canvas, "topInfo");
		GameObject neiQing = new GameObject("neiQing");
		neiQing.transform.SetParent(canvas.transform, false);
		main.neigongController = TrainingSlot(neiQing, "neigongController", 7, top);
		main.qinggongController = TrainingSlot(neiQing, "qinggongController", 8, top);
		main.neigongLevelText = main.neigongController.expStr;
		main.neigongExpBar = main.neigongController.wugongExpBar;
		main.qinggongLevelText = main.qinggongController.expStr;
		main.qinggongExpBar = main.qinggongController.wugongExpBar;
		Button open = HomeButton(canvas, "openButton", () => main.ClickOpenButton(false));
		var ads = HomeButton(canvas, "adsButton", null).gameObject.AddComponent<AdsButtonControl>();
		ads.GetComponent<Button>().onClick.AddPersistentListener(ads.ShowRewardedAd);
		Button stack = HomeButton(canvas, "eventStackButton", main.TriggerFirstEvent);
		main.eventsStackRadioObject = new GameObject("eventsStackRadioObject");
		main.eventsStackRadioObject.transform.SetParent(stack.transform, false);
		main.eventsStackRadioText = Child<Text>(main.eventsStackRadioObject, "eventsStackRadioText");
		GameObject taskPanel = new GameObject("taskPanel");
		taskPanel.transform.SetParent(tasks.transform, false);
		Button taskButton = HomeButton(canvas, "taskButton", () => { taskPanel.SetActive(true); taskManager.UpdateTaskList(1); });
		taskManager.newUnlockedTasksDot = new GameObject("newUnlockedTasksDot");
		taskManager.newUnlockedTasksDot.transform.SetParent(taskButton.transform, false);
		taskManager.readyToRewardText = Child<Text>(taskManager.newUnlockedTasksDot, "readyToRewardText");
		// TutorialControl starts after the home screen's scripts, then hides what waits for a tutorial.
		var guide = Root("TutorialControl", "tutorial_control", typeof(TutorialControl)).GetComponent<TutorialControl>();
		guide.sceneType = 1;
		guide.neiQingObj = neiQing;
		foreach (string name in new[] { "yugongButton", "wugongButton", "storageButton", "fastTravelButton", "eventStackCancelButton", "jianghuButton" })
			typeof(TutorialControl).GetField(name).SetValue(guide, HomeButton(canvas, name, null).gameObject);
		guide.eventStackButton = stack.gameObject;

		// A tutorial button reveals the buttons that wait for its tutorial and shows it on the first tap.
		TutorialStep(open, 14, stack.gameObject, guide.eventStackCancelButton, guide.jianghuButton);
		TutorialStep(stack, 4, guide.yugongButton);
		TutorialStep(guide.yugongButton.GetComponent<Button>(), 7, guide.wugongButton, neiQing);
		TutorialStep(guide.wugongButton.GetComponent<Button>(), 12, guide.storageButton);
		TutorialStep(guide.storageButton.GetComponent<Button>(), 10, guide.fastTravelButton);

		// The event dialog: the location splash, the typed-out text, the choices and the reward panel.
		manager.battleController = battle.GetComponent<BattleController>();
		manager.moneyDisplay = main.silverDisplay;
		manager.eventsStackRadioObject = main.eventsStackRadioObject;
		manager.eventsStackText = main.eventsStackRadioText;
		main.gameEventManager = manager;

		// The task book and its reward box, opened from the task button.
		taskManager.taskRewardControl = Child<TaskRewardControl>(taskPanel, "taskRewardPanel");
		taskManager.taskRewardPanel = taskManager.taskRewardControl.gameObject;
		taskManager.taskRewardControl.rewardPanel = taskManager.taskRewardPanel;
		taskManager.taskRewardControl.silverDisplay = main.silverDisplay;
		taskManager.detailControl = Child<TaskDetailControl>(taskPanel, "detailControl");

		foreach (MonoBehaviour c in new MonoBehaviour[] { main, manager, taskManager, guide, top, taskManager.taskRewardControl, taskManager.detailControl })
			EngineLoop.FillFields(c);
		Clear(manager, "menpaiInsidePanelControl", "loaderNPC", "loaderMainStoryButtons", "loaderBookStoryButtons",
			"loaderDungeonButtons", "pvpSceneSystem", "clearedTextObject");
		EventDialog(manager);
		Under(main, "offlineRewardPanel", "offlineRewardText");
		HomeButton(main.offlineRewardPanel, "closeButton", () => main.offlineRewardPanel.SetActive(false));
		Hide(main, "offlineRewardPanel", "playerInfoPanel", "loadingImage");
		foreach (string f in new[] { "groupTitleText", "taskGroupParent", "taskParent" }) Obj(taskManager, f).transform.SetParent(taskPanel.transform, false);
		Under(taskManager.detailControl, "redeemButton", "buttonText");
		HomeButton(taskPanel, "closeButton", () => taskPanel.SetActive(false));
		Hide(taskManager, "taskRewardPanel");
		Under(guide, "tutorialPanel", "tutorialTextParent", "confirmButton", "tutorialPanelAnimator");
		Under(guide, "tutorialTextParent", "tutorialText");
		Hide(guide, "tutorialPanel");
		taskPanel.SetActive(false);
		// Tutorials shown on the first opening of a panel: home, the first choice, the task book.
		GameObject[] pages = { main.mainScenePanel, manager.choicePanel, taskPanel };
		int[] pageTutorials = { 0, 2, 28 };
		for (int i = 0; i < pages.Length; i++) pages[i].AddComponent<PageTutorialTrigger>().tutorialId = pageTutorials[i];

		MainSceneWugong(canvas);
		MainSceneItems(canvas);
	}

	// A button on the home screen with the handler the scene file wires to it (if any).
	static Button HomeButton(GameObject parent, string name, UnityAction onClick)
	{
		Button b = Child<Button>(parent, name);
		if (onClick != null) b.onClick.AddPersistentListener(onClick);
		return b;
	}

	// A neigong or qinggong slot on the home screen with its level text and exp bar.
	static NeiController TrainingSlot(GameObject parent, string name, int type, TopInfoLoader top)
	{
		NeiController slot = Child<NeiController>(parent, name);
		slot.controllerType = type;
		slot.topInfoLoader = top;
		slot.expStr = Child<Text>(slot.gameObject, "expStr");
		slot.wugongExpBar = Child<Image>(slot.gameObject, "wugongExpBar");
		return slot;
	}

	// A tutorial step on a button; what it reveals carries a "new" marker until its first tap.
	static void TutorialStep(Button button, int id, params GameObject[] next)
	{
		var step = button.gameObject.AddComponent<MainTutorialTrigger>();
		step.tutorialId = id;
		step.displayTutorial = true;
		step.nextEnableObjects = next;
		foreach (GameObject o in next)
		{
			Image marker = Child<Image>(o, "NewElementIndicator");
			marker.enabled = false;
			marker.gameObject.AddComponent<NewElementIndicatorControl>();
		}
	}

	// The wugong lists, equipping, levelling up.
	static partial void MainSceneWugong(GameObject canvas);
	// Storage, desk and pocket, player info, name card and titles.
	static partial void MainSceneItems(GameObject canvas);
}
