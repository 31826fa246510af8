// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, sibling order, positions).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	// Positions add up the parents' local positions (no rotation or scale of the offset);
	// rotations and scales compose through the parents.
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parentInternal;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get => parentInternal is null ? localPosition : parentInternal.position + localPosition;
			set => localPosition = parentInternal is null ? value : value - parentInternal.position;
		}
		public Quaternion rotation
		{
			get => parentInternal is null ? localRotation : parentInternal.rotation * localRotation;
			set => localRotation = parentInternal is null ? value : Quaternion.Inverse(parentInternal.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale, p = parentInternal is null ? Vector3.one : parentInternal.lossyScale;
				return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
			}
		}
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}

		public Transform parent { get => parentInternal; set => SetParent(value, true); }
		public Transform root => parentInternal is null ? this : parentInternal.root;
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentInternal)) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Place(p);
			// Only position and rotation are restored; Unity also changes localScale to keep the
			// world scale.
			if (worldPositionStays) { position = pos; rotation = rot; }
			EngineLoop.Refresh(gameObject);
		}
		internal void Place(Transform p)
		{
			Siblings().Remove(this);
			parentInternal = p;
			if (p is not null || !gameObject.asset) Siblings().Add(this);
		}
		List<Transform> Siblings() => parentInternal is null ? EngineLoop.roots : parentInternal.children;

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public int GetSiblingIndex() => Siblings().IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings();
			if (!s.Remove(this)) return;
			s.Insert(System.Math.Clamp(index, 0, s.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// Direct children by name, "a/b" descends; inactive ones included, as in Unity.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if (t is null) return null;
			}
			return t;
		}

		// By index, as Unity's enumerator does.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}
	}

	// Layout is not computed: anchoredPosition is the local x/y, the rect is sizeDelta around a centred pivot.
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
