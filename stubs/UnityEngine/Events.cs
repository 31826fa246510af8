// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with its two lists
// of calls: the persistent ones that the scene file wires in the Inspector (here only the host's
// scene table adds them), which RemoveAllListeners keeps and Invoke calls first, as Unity does, and
// the runtime ones that scripts add.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Listener lists shared by both events; Invoke calls a snapshot, as Unity does.
	public abstract class UnityEventListeners<TAction> where TAction : Delegate
	{
		readonly List<TAction> persistent = new List<TAction>();
		readonly List<TAction> calls = new List<TAction>();

		public void AddListener(TAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		// A call that the scene file holds for this event (the Inspector's list); only the scene table adds one.
		public void AddPersistentListener(TAction call) { persistent.Add(call); }
		protected TAction[] Snapshot() { return persistent.Concat(calls).ToArray(); }
	}

	public class UnityEvent : UnityEventListeners<UnityAction>
	{
		public void Invoke() { foreach (UnityAction call in Snapshot()) call(); }
	}

	public class UnityEvent<T0> : UnityEventListeners<UnityAction<T0>>
	{
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Snapshot()) call(arg0); }
	}
}
