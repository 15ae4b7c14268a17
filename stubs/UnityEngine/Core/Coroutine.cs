// Stand-in for Unity's engine: Coroutine and the yield instructions that EngineLoop understands.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { None, Poll, EndOfFrame, Child }
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int resumeFrame;
		internal Func<bool> poll;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneWhen;
		public bool isDone { get { return doneWhen == null || doneWhen(); } }
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// Never read here, so a load finishes even when false; Unity holds such a load at progress
		/// 0.9.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}
}
