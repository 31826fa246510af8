using UnityEngine;

public static partial class SceneTable
{
	static void MainScene() { Camera(); }
	static void StoryScene() { Camera(); }
	static void PVPScene() { Camera(); }
	static void ShopScene() { Camera(); }
	static void SettingScene() { Camera(); }
}
