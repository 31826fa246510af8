// Stand-in for the Unity engine: 2D colliders and collisions, reduced to circles that overlap.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	// Every collider is a circle around its object's world position. The battle moves skills in canvas
	// units (pixels), so the radius is 50 units times the object's x scale. No Rigidbody2D is needed.
	public class Collider2D : Behaviour
	{
		internal const float Radius = 50f;
		internal float WorldRadius => Radius * Mathf.Abs(transform.lossyScale.x);
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public static class Physics2D
	{
		static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null) throw new ArgumentNullException(collider1 == null ? "collider1" : "collider2");
			if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
		}

		// OnCollisionEnter2D goes to both objects when two enabled colliders on active objects start to overlap.
		internal static void Step(IEnumerable<Component> all)
		{
			Collider2D[] cols = all.OfType<Collider2D>().Where(c => !c.destroyed && c.enabled && c.gameObject.live).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			var entered = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					var k = Key(a, b);
					if (a.gameObject == b.gameObject || ignored.Contains(k)) continue;
					if (Vector2.Distance(a.transform.position, b.transform.position) >= a.WorldRadius + b.WorldRadius) continue;
					now.Add(k);
					if (!touching.Contains(k)) entered.Add(k);
				}
			touching = now;
			foreach (var (a, b) in entered)
			{
				if (a.destroyed || b.destroyed || ignored.Contains((a, b))) continue;
				EngineLoop.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a });
				EngineLoop.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b });
			}
		}

		internal static void Clear() { ignored.Clear(); touching.Clear(); }
	}
}
