// Stand-in for Unity's coroutines and Invoke: Coroutine, the yield instructions (WaitForSeconds,
// WaitForEndOfFrame, AsyncOperation; a nested IEnumerator, a Coroutine or a WWW are waited for too),
// and the scheduler that resumes them with the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 here. Unity's progress also takes values between them while the operation
		/// runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public bool allowSceneActivation = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Until }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal float resumeTime;
		internal Func<bool> until;
		internal int steppedFrame = -1;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	static class Coroutines
	{
		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public float time;
			public float rate;
		}

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void Clear()
		{
			foreach (Coroutine c in running)
				c.done = true;
			running.Clear();
			invokes.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine to its next yield and sets what it waits for.
		static void Step(Coroutine c)
		{
			if (c.done)
				return;
			c.steppedFrame = Time.frameCount;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Engine.Report(e);
				more = false;
			}
			if (c.done)
				return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.routine.Current;
			c.until = null;
			c.wait = Coroutine.Wait.NextFrame;
			if (y is WaitForSeconds w)
			{
				c.wait = Coroutine.Wait.Seconds;
				c.resumeTime = Time.time + w.seconds;
			}
			else if (y is WaitForEndOfFrame)
				c.wait = Coroutine.Wait.EndOfFrame;
			else if (y is Coroutine other)
				WaitFor(c, other);
			else if (y is IEnumerator nested)
				WaitFor(c, Start(c.owner, nested, null));
			else if (y is AsyncOperation op)
			{
				c.wait = Coroutine.Wait.Until;
				c.until = () => op.isDone;
			}
			else if (y is WWW www)
			{
				c.wait = Coroutine.Wait.Until;
				c.until = () => www.isDone;
			}
		}

		static void WaitFor(Coroutine c, Coroutine other)
		{
			if (other == null || other.done)
				return;
			c.wait = Coroutine.Wait.Until;
			c.until = () => other.done;
			other.waiters.Add(c);
		}

		// A finished coroutine resumes at once those that waited for it.
		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done && Object.IsAlive(w.owner))
					Step(w);
		}

		internal static void RunFrame()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || c.steppedFrame == Time.frameCount)
					continue;
				if (c.wait == Coroutine.Wait.NextFrame
					|| (c.wait == Coroutine.Wait.Seconds && Time.time >= c.resumeTime)
					|| (c.wait == Coroutine.Wait.Until && c.until()))
					Step(c);
			}
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv))
					continue;
				if (!Object.IsAlive(inv.owner))
				{
					invokes.Remove(inv);
					continue;
				}
				if (Time.time < inv.time)
					continue;
				if (inv.rate > 0f)
					inv.time += inv.rate;
				else
					invokes.Remove(inv);
				Messages.Call(inv.owner, inv.name);
			}
		}

		internal static void RunEndOfFrame()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.wait == Coroutine.Wait.EndOfFrame)
					Step(c);
		}

		// Stops the owner's coroutines that match: a method name, an IEnumerator, a Coroutine, or all (null).
		internal static void Stop(MonoBehaviour owner, object which)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.owner != (object)owner)
					continue;
				// A name matches coroutines started by that name, and also any whose routine type
				// name begins with "<name>". So StopCoroutine("Foo") here also stops one started
				// as StartCoroutine(Foo()), while Unity's string overload stops only those started
				// by the string.
				bool match = which == null
					|| which == c
					|| which == c.routine
					|| (which is string name && (c.methodName == name || c.routine.GetType().Name.StartsWith("<" + name + ">")));
				if (match)
				{
					c.done = true;
					running.Remove(c);
				}
			}
		}

		internal static void Invoke(MonoBehaviour owner, string name, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
		}
	}
}
