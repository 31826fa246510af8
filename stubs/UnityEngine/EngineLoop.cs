// Stand-in for the Unity engine: the simulated clock (Time), scenes (SceneManager), the life cycle of
// components and the frame loop that the host drives (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	// Each frame lasts 1/30 s of simulated time.
	public static class Time
	{
		internal const float FrameLength = 1f / 30f;
		public static int frameCount { get; internal set; }
		public static float time => (float)(frameCount / 30.0);
		/// <summary>
		/// Every frame here lasts exactly 1/30 s, and timeScale plays no part. In Unity, deltaTime
		/// varies from frame to frame and scales with Time.timeScale.
		/// </summary>
		public static float deltaTime => FrameLength;
		public static float unscaledDeltaTime => FrameLength;
		/// <summary>
		/// This is simulated time here, but in Unity it is real time since startup.
		/// </summary>
		public static float realtimeSinceStartup => time;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	// Scenes load whole (LoadSceneMode.Single); the scripts use no other mode.
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => EngineLoop.LoadScene(sceneName);
		/// <summary>
		/// The mode is ignored here, so Additive also replaces the scene, unlike Unity.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.LoadScene(sceneName);
		public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };
	}
}

namespace UnityEngine.StandIn
{
	public static class EngineLoop
	{
		// Set by the host: builds the root objects of the named scene.
		public static Action<string> SceneBuilder;

		internal static readonly List<Transform> roots = new List<Transform>();
		static readonly List<Component> all = new List<Component>();
		static readonly List<Component> built = new List<Component>();
		static readonly List<GameObject> builtObjects = new List<GameObject>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool inFrame, building, loading;
		static string pendingScene;
		internal static string activeScene = "";

		public static IEnumerable<GameObject> RootObjects => roots.Select(t => t.gameObject).Where(g => !g.destroyed).ToArray();

		// ---- host API ----

		// Deferred to the end of the frame inside Tick; outside a frame it happens at once.
		public static void LoadScene(string name)
		{
			if (inFrame || loading) { pendingScene = name; return; }
			loading = true;
			try
			{
				for (string next = name; next is not null; next = pendingScene)
				{
					pendingScene = null;
					foreach (Transform t in roots.ToArray()) if (!t.gameObject.ddol) Kill(t.gameObject);
					activeScene = next;
					BeginSceneBuild();
					try { SceneBuilder?.Invoke(next); }
					finally { EndSceneBuild(); }
				}
			}
			finally { loading = false; }
		}

		public static void BeginSceneBuild() => building = true;

		// Fills the scene fields of what was made since BeginSceneBuild, then Awake, then OnEnable.
		public static void EndSceneBuild()
		{
			for (int i = 0; i < built.Count; i++) if (!built[i].filled) FillFields(built[i]);
			building = false;
			Component[] comps = built.ToArray();
			foreach (GameObject go in builtObjects) { go.pending = false; go.live = go.activeInHierarchy; }
			built.Clear();
			builtObjects.Clear();
			foreach (Component c in comps)
				if (c.gameObject.live && !c.awoken && !c.destroyed) { c.awoken = true; Send(c, "Awake"); }
			foreach (Component c in comps) Wake(c);
		}

		public static void Tick()
		{
			inFrame = true;
			try
			{
				Time.frameCount++;
				foreach (Component c in all.ToArray())
					if (c is MonoBehaviour && !c.started && c.enableSent && !c.destroyed) { c.started = true; Send(c, "Start"); }
				foreach (Component c in all.ToArray()) if (c.started && c.enableSent && !c.destroyed) Send(c, "Update");
				Coroutines.Resume();
				// Physics steps after Update and coroutines here, while Unity steps it before
				// Update.
				Physics2D.Step(all);
				foreach (var d in doomed.Where(d => d.at <= Time.time + 1e-4f).ToArray()) { doomed.Remove(d); Kill(d.obj); }
				all.RemoveAll(c => c.destroyed);
			}
			finally { inFrame = false; }
			if (pendingScene is not null) LoadScene(pendingScene);
		}

		public static void Run(float seconds)
		{
			for (float end = Time.time + seconds - 1e-4f; Time.time < end;) Tick();
		}

		public static void SendApplicationPause(bool paused) => SendLive("OnApplicationPause", paused);
		public static void SendApplicationFocus(bool focused) => SendLive("OnApplicationFocus", focused);

		public static void Reset()
		{
			foreach (Transform t in roots.ToArray()) Kill(t.gameObject);
			roots.Clear(); all.Clear(); built.Clear(); builtObjects.Clear(); doomed.Clear();
			Coroutines.Clear();
			Physics2D.Clear();
			Resources.Clear();
			building = loading = false;
			pendingScene = null;
			activeScene = "";
			Time.frameCount = 0;
		}

		// The stand-in for scene files: each null public or [SerializeField] field of a Component or
		// GameObject type gets the scene's component of that script type, or else a new placeholder object
		// named after the field (a child, or an asset outside the scene when the name says "prefab").
		public static void FillFields(Component c)
		{
			c.filled = true;
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					Type ft = f.FieldType;
					if (!Serialized(f) || (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) || f.GetValue(c) is not null) continue;
					Object v = Placeholder(c, f.Name, ft);
					if (v is not null) f.SetValue(c, v);
				}
		}

		// ---- engine internals ----

		internal static bool Serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;

		static Object Placeholder(Component owner, string field, Type ft)
		{
			bool prefab = field.Contains("prefab", StringComparison.OrdinalIgnoreCase);
			if (!prefab && ft.Assembly != typeof(Object).Assembly)
			{
				// A script type: the scene's one, else one already made for this object tree.
				Transform root = owner.transform.root;
				Component found = all.FirstOrDefault(x => x.GetType() == ft && !x.destroyed && !x.gameObject.dying && !x.transform.root.gameObject.asset)
					?? all.FirstOrDefault(x => x.GetType() == ft && !x.destroyed && x.transform.root == root);
				if (found is not null) return found;
			}
			if (ft != typeof(GameObject) && ft.IsAbstract) return null;
			var go = new GameObject(field, prefab, true) { placeholder = true };
			if (!prefab) go.transform.Place(owner.transform);
			Refresh(go);
			if (ft == typeof(GameObject)) return go;
			return typeof(Transform).IsAssignableFrom(ft) ? go.transform : AddComponent(go, ft, true);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.gameObject = go;
			go.components.Add(c);
			all.Add(c);
			if (building) built.Add(c);
		}

		internal static void Created(GameObject go)
		{
			if (building) { go.pending = true; builtObjects.Add(go); }
			if (!go.asset) roots.Add(go.transform);
		}

		internal static Component AddComponent(GameObject go, Type t, bool fill)
		{
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || typeof(Transform).IsAssignableFrom(t))
				throw new ArgumentException($"Cannot add a component of type {t.Name}");
			var c = (Component)Activator.CreateInstance(t, true);
			Attach(go, c);
			if (fill) FillFields(c);
			// While a scene is being built, Awake waits for EndSceneBuild. Unity's AddComponent on
			// an active object calls Awake at once.
			if (!building) Wake(c);
			return c;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (Transform r in roots.ToArray())
				foreach (GameObject g in Tree(r.gameObject)) yield return g;
		}
		static IEnumerable<GameObject> Tree(GameObject g) =>
			new[] { g }.Concat(g.transform.children.ToArray().SelectMany(t => Tree(t.gameObject)));

		// Awake (once) and OnEnable when the object is live.
		static void Wake(Component c)
		{
			if (!c.gameObject.live || c.destroyed) return;
			if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
			if (c is Behaviour b && b.m_Enabled && !c.enableSent && c.gameObject.live && !c.destroyed) { c.enableSent = true; Send(c, "OnEnable"); }
		}

		static void Sleep(Component c)
		{
			if (c.enableSent) { c.enableSent = false; Send(c, "OnDisable"); }
			if (c is MonoBehaviour m) m.StopAllCoroutines();
		}

		// Applies a change of activeInHierarchy to the object and its children.
		internal static void Refresh(GameObject go)
		{
			bool want = go.activeInHierarchy && !go.pending;
			if (want != go.live)
			{
				go.live = want;
				foreach (Component c in go.components.ToArray())
				{
					if (go.live != want) break;
					if (want) Wake(c); else Sleep(c);
				}
			}
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (obj == null) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
			doomed.Add((obj, Time.time + t));
		}

		internal static void Kill(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				go.dying = true;
				Refresh(go);
				Finish(go);
				(go.transform.parentInternal?.children ?? roots).Remove(go.transform);
			}
			else if (o is Component c)
			{
				Sleep(c);
				if (c.awoken) Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Finish(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken) Send(c, "OnDestroy");
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Transform t in go.transform.children.ToArray()) Finish(t.gameObject);
		}

		static void SendLive(string message, object arg)
		{
			foreach (Component c in all.ToArray()) if (c.awoken && c.gameObject.live && !c.destroyed) Send(c, message, arg);
		}

		internal static void SendToObject(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray()) if (c.awoken && !c.destroyed) Send(c, message, arg);
		}

		// Message methods of any visibility, found by name on the script's classes, as Unity does.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}

		internal static void Send(Component c, string message, object arg = null)
		{
			if (c is not MonoBehaviour mb) return;
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m is null) return;
			// Any message that returns IEnumerator runs as a coroutine here. Unity does this for
			// Start but not for Update.
			if (Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { arg }) is IEnumerator e) mb.StartCoroutine(e);
		}

		// An exception in a script is logged and the frame goes on, as in Unity.
		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
		}

		internal static void LogException(Exception e) => Console.Error.WriteLine(e);
	}
}
