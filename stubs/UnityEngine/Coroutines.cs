// Stand-in for the Unity engine: yield instructions and the coroutine runner on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal float until;
		internal int frame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone => true;
		// Blocks until the operation is over; the runner calls it when a coroutine yields the operation.
		internal virtual void WaitForCompletion() { }
	}
}

namespace UnityEngine.StandIn
{
	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		// Runs synchronously up to the first yield, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine is null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, method = method };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running) if (match(c)) c.done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { EngineLoop.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count > 0) continue;
					co.done = true;
					// What waits for this coroutine goes on at once, as in Unity.
					foreach (Coroutine waiting in running.ToArray()) if (!waiting.done && waiting.wait == co) Step(waiting);
					return;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is AsyncOperation op) op.WaitForCompletion();
				co.wait = y;
				co.frame = Time.frameCount;
				co.until = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
				return;
			}
		}

		// Waits end on a later frame than the yield.
		static bool Ready(Coroutine co)
		{
			if (co.frame >= Time.frameCount) return false;
			return co.wait switch
			{
				WaitForSeconds _ => Time.time + 1e-4f >= co.until,
				Coroutine other => other.done,
				AsyncOperation op => op.isDone,
				_ => true,
			};
		}

		internal static void Resume()
		{
			foreach (Coroutine co in running.ToArray()) if (!co.done && Ready(co)) Step(co);
			running.RemoveAll(c => c.done);
		}

		internal static void Clear() { foreach (Coroutine c in running) c.done = true; running.Clear(); }
	}
}
