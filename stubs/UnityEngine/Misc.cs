// Stand-in for the Unity engine: assets (Sprite, TextAsset, AudioClip, Texture), Resources, Animator,
// AudioSource, Camera and Screen. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; } = "";
		public override string ToString() => text;
	}

	// There are no art or sound files: the data files are <output>/Resources/<path>.json (TextAssets);
	// any other load gives a blank asset named after the file, and a prefab load a placeholder object.
	public static class Resources
	{
		// The scripts read frames 0 to 2 of a sprite sheet.
		const int SheetFrames = 3;
		static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			Type type = systemTypeInstance;
			// Without a file to tell, an untyped load is a sound under a Sound folder and else a prefab.
			if (type == typeof(Object))
				type = File.Exists(file) ? typeof(TextAsset) : path.Contains("Sound", StringComparison.OrdinalIgnoreCase) ? typeof(AudioClip) : typeof(GameObject);
			if (loaded.TryGetValue((type, path), out Object o) && o != null) return o;
			if (type == typeof(TextAsset)) o = File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
			else o = Blank(type);
			if (o is not null) { o.name = path.Substring(path.LastIndexOf('/') + 1); loaded[(type, path)] = o; }
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			return Enumerable.Range(0, SheetFrames).Select(i => (T)Load($"{path}/{name}_{i}", typeof(T))).ToArray();
		}

		static Object Blank(Type type) =>
			type == typeof(GameObject) ? new GameObject("", true, true) { placeholder = true } : (Object)Activator.CreateInstance(type, true);

		internal static void Clear() => loaded.Clear();
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip m_Clip;
		public AnimationClip clip => m_Clip;
		public float weight => 1f;
	}

	// Keeps its parameters and the state last played; every clip lasts one second.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state = "";
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is true;
		public void SetTrigger(string name) => parameters[name] = true;
		public void Play(string stateName) => state = stateName;
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
			new[] { new AnimatorClipInfo { m_Clip = new AnimationClip { name = state, length = 1f } } };
	}

	// Silent; keeps what it was told.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
		}
	}

	public class Camera : Behaviour
	{
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
	}
}
