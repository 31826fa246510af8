using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.StandIn;

// The scene table: for each scene the code loads, its root objects with their scripts, names,
// tags and active state, as the scene file holds them. Empty scene fields are filled with
// placeholders by the engine stand-in; each scene's part then places and hides what it needs.
public static partial class SceneTable
{
	public static void Build(string scene)
	{
		switch (scene)
		{
			case "_PreloadScene": PreloadScene(); break;
			case "MainScene": MainScene(); break;
			case "StoryScene": StoryScene(); break;
			case "PVPScene": PVPScene(); break;
			case "ShopScene": ShopScene(); break;
			case "SettingScene": SettingScene(); break;
			default: throw new ArgumentException("no scene " + scene);
		}
		Camera();
		SharedObjects(scene);
	}

	// What several scenes hold alike (the bottom scene buttons, the loading overlay …).
	static partial void SharedObjects(string scene);

	// A root object with its scripts. A kept object (DontDestroyOnLoad) of the same name that the
	// scene file holds again is replaced by the new one, so kept objects stay one each.
	static GameObject Root(string name, params Type[] scripts) => Root(name, "Untagged", scripts);

	static GameObject Root(string name, string tag, params Type[] scripts)
	{
		foreach (GameObject kept in EngineLoop.RootObjects.Where(g => g.name == name))
			UnityEngine.Object.DestroyImmediate(kept);
		var go = new GameObject(name) { tag = tag };
		foreach (Type t in scripts) go.AddComponent(t);
		return go;
	}

	// A child object with one script.
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// A plain object that groups others.
	static GameObject Node(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The Inspector wiring of a button that shows a panel, then loads what it lists.
	static void OpenButton(Button button, GameObject panel, UnityAction then) =>
		button.onClick.AddPersistentListener(() => { panel.SetActive(true); then(); });

	// Fills the scene fields of every script on these objects now, so the scene's part can place them.
	static void Fill(params GameObject[] roots)
	{
		foreach (GameObject root in roots)
			foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
				EngineLoop.FillFields(c);
	}

	// The object that a script's field holds (a GameObject or a component's object).
	static GameObject Obj(Component owner, string field)
	{
		object v = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		return v is GameObject g ? g : ((Component)v).gameObject;
	}

	// Moves the objects that these fields hold under the object that the panel field holds.
	static void Under(Component owner, string panel, params string[] fields)
	{
		Transform parent = Obj(owner, panel).transform;
		foreach (string f in fields) Obj(owner, f).transform.SetParent(parent, false);
	}

	// Fields the scene file leaves unassigned (the scripts check them against null): the
	// placeholder that filling made for each goes, with all it holds.
	static void Clear(Component owner, params string[] fields)
	{
		foreach (string f in fields)
		{
			FieldInfo field = owner.GetType().GetField(f);
			if (field.GetValue(owner) is UnityEngine.Object o && o)
				UnityEngine.Object.DestroyImmediate(o is Component c ? c.gameObject : o);
			field.SetValue(owner, null);
		}
	}

	static void Hide(Component owner, params string[] fields)
	{
		foreach (string f in fields) Obj(owner, f).SetActive(false);
	}

	// An array field of count children named field0, field1, ... each with a T.
	static T[] Array<T>(Component owner, string field, int count) where T : Component
	{
		T[] items = Enumerable.Range(0, count).Select(i => Child<T>(owner.gameObject, field + i)).ToArray();
		owner.GetType().GetField(field).SetValue(owner, items);
		return items;
	}

	// The event dialog as GameEventManager shows it: the location splash, the typed-out text, the
	// choices and the reward panel, all hidden until an event opens.
	static void EventDialog(GameEventManager gem)
	{
		Under(gem, "modalPanelObject", "scrollRect", "confirmButton", "imageLeft", "imageRight", "choicePanel", "trophyPanel");
		Obj(gem, "eventString").transform.SetParent(gem.scrollRect.content, false);
		Under(gem, "choicePanel", "leftButton", "rightButton", "choiceGuideText");
		Under(gem, "leftButton", "leftChoiceText");
		Under(gem, "rightButton", "rightChoiceText");
		Under(gem, "trophyPanel", "trophyText", "closeTrophyButton");
		Under(gem, "locationPanel", "locationTypeText", "locationNameText", "locationAreaText", "locationImageSmall", "locationImageLarge", "locationAnimator");
		Hide(gem, "modalPanelObject", "locationPanel", "choicePanel", "trophyPanel");
	}

	// The camera each scene has, letterboxed to 9:16 by CameraScript.
	static void Camera() => Root("Main Camera", "MainCamera", typeof(Camera), typeof(CameraScript));
}
