using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class SceneTable
{
	static readonly string[] barScenes = { "MainScene", "StoryScene", "PVPScene", "ShopScene", "SettingScene" };

	// In every scene the loading overlay with its tip and spinner, which each script's loadingImage
	// shows; in the five game scenes the bottom bar: a button to each scene, or in the shop and the
	// settings a back button.
	static partial void SharedObjects(string scene)
	{
		GameObject overlay = Root("LoadingTips", typeof(LoadingTipsControl), typeof(BringToFront));
		Child<RotateForever>(overlay, "spinner");
		Fill(overlay);
		overlay.SetActive(false);
		int from = System.Array.IndexOf(barScenes, scene) + 1;
		if (from > 0)
		{
			GameObject bar = Root("BottomBar", typeof(AudioSource));
			string[] names = from > 3 ? new[] { "BackButton" } : new[] { "MainButton", "StoryButton", "PVPButton", "ShopButton", "SettingButton" };
			for (int i = 0; i < names.Length; i++)
			{
				var b = Child<BottomSceneButton>(bar, names[i]);
				b.currentButton = b.gameObject.AddComponent<Button>();
				b.fromScene = from;
				b.toScene = i + 1;
				b.audioSource = bar.GetComponent<AudioSource>();
				b.loadingImage = overlay;
			}
			Fill(bar);
			foreach (BottomSceneButton b in bar.GetComponentsInChildren<BottomSceneButton>()) Clear(b, "neiParent", "qingParent");
		}
		foreach (GameObject r in EngineLoop.RootObjects)
			foreach (MonoBehaviour c in r.GetComponentsInChildren<MonoBehaviour>(true))
				if (c.GetType().GetField("loadingImage") is FieldInfo f && f.FieldType == typeof(GameObject)) f.SetValue(c, overlay);
	}
}
