using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static void StoryScene()
	{
		StorySceneSocial(null);
	}

	// Friends, sects and endings, where this scene holds them.
	static partial void StorySceneSocial(GameObject canvas);
}
