using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The story screen: three lists (main chapters, side stories, dungeon fights), each behind its
	// button, one detail panel, silver and stamina, the event dialog and the battle.
	static void StoryScene()
	{
		GameObject tutorialRoot = Root("TutorialControl", "tutorial_control", typeof(TutorialControl));
		GameObject canvas = Root("StoryCanvas", typeof(StorySceneSystem), typeof(StaminaDisplayControl));
		GameObject events = Root("GameEvents", typeof(GameEventManager));
		GameObject tasks = Root("TaskManager", "task_manager", typeof(TaskManager));
		Child<StoryPanelDetailControl>(canvas, "detailPanel");
		var gem = events.GetComponent<GameEventManager>();
		LoaderStoryButtons[] lists =
		{
			gem.loaderMainStoryButtons = StoryList(canvas, "mainStory", "主线", 1, 11, i => "?\n?\n?"),
			gem.loaderBookStoryButtons = StoryList(canvas, "bookStory", "支线", 2, DataBase.subStoryTitles.Length, i => DataBase.subStoryTitles[i]),
			gem.loaderDungeonButtons = StoryList(canvas, "dungeon", "秘境", 3, 3, i => new[] { "狼窟", "魔教分坛", "刺客巢穴" }[i]),
		};
		GameObject[] buttons = lists.Select(l => canvas.transform.Find(l.name.Replace("List", "Button")).gameObject).ToArray();
		// The dungeon button shows once the first dungeon fight is open.
		GameObject dungeonEntry = Node(canvas, "dungeonEntry");
		dungeonEntry.AddComponent<FightPanelControl>().initEventId = 3001;
		buttons[2].transform.SetParent(dungeonEntry.transform, false);
		BattleObjects();
		Fill(canvas, events, tasks, tutorialRoot);

		var story = canvas.GetComponent<StorySceneSystem>();
		Clear(story, "loadingImage");
		foreach (LoaderStoryButtons list in lists)
		{
			// An entry is the prefab's own button, with a mark when cleared.
			GameObject prefab = Obj(list, "storyButtonPrefab");
			var entry = prefab.GetComponent<ButtonSpecialEvent>();
			Clear(entry, "button");
			entry.button = prefab.AddComponent<Button>();
			Obj(entry, "clearedObj").AddComponent<Text>().text = "已完成";
		}
		Clear(gem, "clearedTextObject", "eventsStackRadioObject", "eventsStackText", "pvpSceneSystem", "menpaiInsidePanelControl", "loaderNPC");
		gem.moneyDisplay = story.silverDisplay;
		EventDialog(gem);
		Hide(tasks.GetComponent<TaskManager>(), "taskRewardPanel");

		// The side stories' and the dungeons' buttons show from the first opening of the list
		// before them, with their tutorials.
		var tutorial = tutorialRoot.GetComponent<TutorialControl>();
		tutorial.sceneType = 2;
		Clear(tutorial, "subStoryButton", "duplicateButton");
		tutorial.subStoryButton = buttons[1];
		tutorial.duplicateButton = buttons[2];
		Under(tutorial, "tutorialPanel", "tutorialText", "confirmButton");
		Hide(tutorial, "tutorialPanel");
		for (int i = 0; i < 2; i++)
		{
			var trigger = buttons[i].AddComponent<MainTutorialTrigger>();
			trigger.tutorialId = i == 0 ? 17 : 21;
			trigger.displayTutorial = true;
			trigger.nextEnableObjects = new[] { buttons[i + 1] };
		}
		StorySceneSocial(canvas);
	}

	// Friends, sects and endings, where this scene holds them.
	static partial void StorySceneSocial(GameObject canvas);

	// A list of event buttons in its hidden panel with its tabs, and the button that opens it: that
	// panel shows, the others hide, and tab 0 loads.
	static LoaderStoryButtons StoryList(GameObject canvas, string name, string title, int type, int tabs, System.Func<int, string> label)
	{
		var button = Child<Button>(canvas, name + "Button");
		Child<Text>(button.gameObject, "label").text = title;
		GameObject panel = Node(canvas, name + "Panel");
		panel.SetActive(false);
		var loader = Child<LoaderStoryButtons>(panel, name + "List");
		loader.loaderType = type;
		loader.tabButtons = Enumerable.Range(0, tabs).Select(i => Child<Button>(panel, "tab" + i)).ToArray();
		for (int i = 0; i < tabs; i++) Child<Text>(loader.tabButtons[i].gameObject, "label").text = label(i);
		button.onClick.AddPersistentListener(() =>
		{
			foreach (LoaderStoryButtons other in canvas.GetComponentsInChildren<LoaderStoryButtons>(true))
				other.transform.parent.gameObject.SetActive(other == loader);
			loader.updateListData(0);
		});
		return loader;
	}
}
