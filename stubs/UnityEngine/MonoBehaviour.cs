// Stand-in for the Unity engine: MonoBehaviour (scripts and the coroutines they start).
using System.Collections;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Coroutines.Start(this, (IEnumerator)EngineLoop.Invoke(m, this, args), methodName);
		}
		// By name, only coroutines started by that name stop, as in Unity.
		public void StopCoroutine(string methodName) => Coroutines.Stop(c => c.owner == (object)this && c.method == methodName);
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(c => c.owner == (object)this && c.root == routine);
		public void StopCoroutine(Coroutine routine) { if (routine is not null) routine.done = true; }
		public void StopAllCoroutines() => Coroutines.Stop(c => c.owner == (object)this);
	}
}
