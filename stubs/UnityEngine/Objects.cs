// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and the serialization attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string m_Name = "";
		internal bool destroyed;

		public string name
		{
			get => this is Component c && c.gameObject is not null ? c.gameObject.name : m_Name;
			set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else m_Name = value; }
		}
		public int GetInstanceID() => id;
		public override string ToString() => $"{name} ({GetType().FullName})";
		internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }

		// Unity's "fake null": a destroyed object compares equal to null.
		static bool Same(Object a, Object b)
		{
			bool an = a is null, bn = b is null;
			if (an && bn) return true;
			if (an) return b.destroyed;
			if (bn) return a.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) => Same(a, b);
		public static bool operator !=(Object a, Object b) => !Same(a, b);
		public static implicit operator bool(Object o) => !Same(o, null);
		public override bool Equals(object o) => o is Object x ? Same(this, x) : o is null && destroyed;
		public override int GetHashCode() => id;

		// With a parent the clone keeps its local position, without one its world position, as in Unity.
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, (position, rotation));
		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, (position, rotation));

		public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0f);
		public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => EngineLoop.Kill(obj);
		// Only root objects (or components on them) are kept, as in Unity.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is not null) go.ddol = true;
		}
	}

	public class Component : Object
	{
		internal bool awoken, enableSent, started, filled;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (value && gameObject.live && awoken && !enableSent) { enableSent = true; EngineLoop.Send(this, "OnEnable"); }
				else if (!value && enableSent) { enableSent = false; EngineLoop.Send(this, "OnDisable"); }
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_Active = true;
		// asset: a prefab-like object outside the scene; placeholder: GetComponent adds what it lacks;
		// live: Awake/OnEnable state last applied; pending: made during a scene build, woken at its end.
		internal bool asset, placeholder, live, pending, ddol, dying;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, false) { }
		internal GameObject(string name, bool asset, bool quiet)
		{
			this.name = name;
			this.asset = asset;
			// Every object here gets a RectTransform, whereas Unity gives a new GameObject a plain
			// Transform.
			EngineLoop.Attach(this, new RectTransform());
			EngineLoop.Created(this);
			if (!quiet) EngineLoop.Refresh(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any string compares here; Unity logs an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string t) => tag == t;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t is not null; t = t.parentInternal)
				{
					GameObject g = t.gameObject;
					if (!g.m_Active || g.dying || g.destroyed) return false;
					if (t.parentInternal is null && g.asset) return false;
				}
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			EngineLoop.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => EngineLoop.AddComponent(this, t, placeholder);

		// A placeholder answers for a missing component by adding one.
		Component Fallback(Type t) =>
			placeholder && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t)
				? EngineLoop.AddComponent(this, t, true) : null;

		public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c)) ?? Fallback(t);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		IEnumerable<Component> InChildren(bool includeInactive)
		{
			if (!includeInactive && !m_Active) yield break;
			foreach (Component c in components) yield return c;
			foreach (Transform child in transform.children.ToArray())
				foreach (Component c in child.gameObject.InChildren(includeInactive)) yield return c;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			foreach (Component c in InChildren(includeInactive)) if (c is T r) return r;
			return (T)(object)Fallback(typeof(T));
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			T[] found = InChildren(includeInactive).OfType<T>().ToArray();
			Component added = found.Length == 0 ? Fallback(typeof(T)) : null;
			return added is null ? found : new[] { (T)(object)added };
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t is not null; t = t.parentInternal)
				if (t.gameObject.activeInHierarchy && t.gameObject.components.OfType<T>().Any()) return t.gameObject.components.OfType<T>().First();
			return default;
		}

		// Active scene objects only, as in Unity.
		public static GameObject Find(string name) => EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined simply finds nothing here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) => EngineLoop.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}
}
