// Stand-in for the Unity engine: coroutines and the yield instructions they wait on,
// resumed by the Host's frame step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines here advance only when Host.Step resumes them, in the Fixed, Update or
	/// end-of-frame phase that Ready matches to what they last yielded.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		object waitingFor;
		float resumeTime;
		int resumeFrame;
		internal bool finished;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push (routine);
		}

		internal void Stop ()
		{
			finished = true;
			owner.coroutines.Remove (this);
		}

		internal bool Ready (Phase phase)
		{
			if (finished)
				return false;
			var w = waitingFor;
			if (w is WaitForFixedUpdate)
				return phase == Phase.Fixed;
			if (w is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame;
			if (phase != Phase.Update || Time.frameCount < resumeFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= resumeTime;
			if (w is Coroutine)
				return ((Coroutine)w).finished;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return true;
		}

		internal void Advance ()
		{
			while (!finished) {
				var top = stack.Peek ();
				bool moved;
				try {
					moved = top.MoveNext ();
				} catch (Exception e) {
					Debug.LogException (e);
					Stop ();
					return;
				}
				if (!moved) {
					stack.Pop ();
					if (stack.Count == 0)
						Stop ();
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator) {
					stack.Push ((IEnumerator)current);
					continue;
				}
				waitingFor = current;
				if (current is WaitForSeconds)
					resumeTime = Time.time + ((WaitForSeconds)current).seconds;
				resumeFrame = Time.frameCount + 1;
				return;
			}
		}
	}
}
