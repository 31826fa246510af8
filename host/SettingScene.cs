using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The settings: the version and the reset button.
	static void SettingScene() => Fill(Root("SettingManager", typeof(SettingSceneManager)));
}
