// Stand-in for the Unity engine: Instantiate, which clones an object tree with its components and field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? at)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null) return original.Copy();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component a && a is not Transform) CopyFields(a, (Component)pair.Value, map);
			Transform t = copy.transform;
			if (parent is not null) t.Place(parent);
			else { t.position = src.transform.position; t.rotation = src.transform.rotation; }
			if (at is var (p, r)) { t.position = p; t.rotation = r; }
			EngineLoop.Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, false, true) { tag = src.tag, placeholder = src.placeholder };
			dst.m_Active = src.m_Active;
			Transform s = src.transform, d = dst.transform;
			d.localPosition = s.localPosition;
			d.localRotation = s.localRotation;
			d.localScale = s.localScale;
			((RectTransform)d).sizeDelta = ((RectTransform)s).sizeDelta;
			if (parent is not null) d.Place(parent);
			map[src] = dst;
			map[s] = d;
			foreach (Component c in src.components.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				EngineLoop.Attach(dst, n);
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				map[c] = n;
			}
			foreach (Transform child in s.children.ToArray())
				if (!child.gameObject.destroyed) CopyTree(child.gameObject, d, map);
			return dst;
		}

		// Engine components keep their whole state; scripts keep their serialized fields, as Unity copies them.
		// References into the cloned tree point at the clones.
		static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
		{
			for (Type t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (engine ? f.IsInitOnly : !EngineLoop.Serialized(f)) continue;
					object v = f.GetValue(a);
					if (engine ? v is null || v is string || v is Object || f.FieldType.IsValueType : TryCopy(v, map, 0, out v))
						f.SetValue(b, v is Object o && map.TryGetValue(o, out Object m) ? m : v);
				}
			}
		}

		// The values Unity serializes: objects (remapped), strings, values, arrays, lists and [Serializable] classes.
		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			switch (v)
			{
				// Any struct is copied whole here, while Unity copies a custom struct only when it
				// is [Serializable].
				case null: case string _: case ValueType _: return true;
				case Object o: r = map.TryGetValue(o, out Object m) ? m : o; return true;
				case Array arr:
					Array na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
					for (int i = 0; i < arr.Length; i++) na.SetValue(Element(arr.GetValue(i), map, depth), i);
					r = na;
					return true;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(Element(e, map, depth));
				r = nl;
				return true;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || depth >= 10) return false;
			r = memberwise.Invoke(v, null);
			for (Type k = t; k is not null && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Fields))
					if (EngineLoop.Serialized(f) && TryCopy(f.GetValue(v), map, depth + 1, out object fv)) f.SetValue(r, fv);
			return true;
		}

		static object Element(object e, Dictionary<Object, Object> map, int depth) => TryCopy(e, map, depth + 1, out object r) ? r : e;
	}
}
