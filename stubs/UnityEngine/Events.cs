// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Runtime listener list shared by both events; Invoke calls a snapshot, as Unity does.
	public abstract class UnityEventListeners<TAction> where TAction : Delegate
	{
		readonly List<TAction> calls = new List<TAction>();

		public void AddListener(TAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		protected TAction[] Snapshot() { return calls.ToArray(); }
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
