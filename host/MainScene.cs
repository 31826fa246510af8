using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The home screen. Each part of it that a job needs is placed by its own method below.
	static void MainScene()
	{
		GameObject canvas = Root("MainCanvas", typeof(MainSceneSystem));
		GameObject events = Root("GameEvents", typeof(GameEventManager));
		GameObject tasks = Root("TaskManager", "task_manager", typeof(TaskManager));
		GameObject tutorial = Root("TutorialControl", "tutorial_control", typeof(TutorialControl));
		Fill(canvas, events, tasks, tutorial);
		Clear(events.GetComponent<GameEventManager>(), "menpaiInsidePanelControl", "loaderNPC", "loaderMainStoryButtons",
			"loaderBookStoryButtons", "loaderDungeonButtons", "pvpSceneSystem");
		MainSceneWugong(canvas);
		MainSceneItems(canvas);
		MainSceneSocial(canvas);
	}

	// The wugong lists, equipping, levelling up.
	static partial void MainSceneWugong(GameObject canvas);
	// Storage, desk and pocket, player info, name card and titles.
	static partial void MainSceneItems(GameObject canvas);
	// Friends, sects and endings, where this scene holds them.
	static partial void MainSceneSocial(GameObject canvas);
}
