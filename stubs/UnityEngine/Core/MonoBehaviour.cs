// Stand-in for Unity's engine: MonoBehaviour (coroutines, Invoke, print); its lifecycle methods are called by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableNotified, tracked;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<EngineLoop.InvokeEntry> invokes = new List<EngineLoop.InvokeEntry>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			// On an inactive object this overload returns null without logging. Unity logs the
			// same inactive-object error as it does for an IEnumerator.
			if (routine == null || go == null || !go.activeInHierarchy) return null;
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in coroutines.ToArray()) if (c.routine == routine) EngineLoop.Stop(c);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) EngineLoop.Stop(routine); }
		public void StopCoroutine(string methodName)
		{
			foreach (var c in coroutines.ToArray()) if (c.methodName == methodName) EngineLoop.Stop(c);
		}
		public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) EngineLoop.Stop(c); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new EngineLoop.InvokeEntry { method = methodName, due = Time.time + time, rate = repeatRate });
			EngineLoop.Track(this);
		}
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking() { return invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return invokes.Exists(i => i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
