// Stand-in for the Unity engine (UnityEngine.YieldInstruction, Coroutine, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation) and the
// engine side that steps coroutines each frame and runs InvokeRepeating timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;

		Action<AsyncOperation> m_Completed;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone) value?.Invoke(this);
				else m_Completed += value;
			}
			remove { m_Completed -= value; }
		}

		internal void Complete()
		{
			if (isDone) return;
			isDone = true;
			progress = 1f;
			Action<AsyncOperation> c = m_Completed;
			m_Completed = null;
			if (c != null)
			{
				try { c(this); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Async, Child }

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_ResumeFrame;
		internal float m_ResumeTime;
		internal AsyncOperation m_Async;
		internal List<Coroutine> m_Waiters;

		internal Coroutine() { }
	}

	/// <summary>Engine side of coroutines.</summary>
	internal static class Coroutines
	{
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_Running.Add(c);
			Resume(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (ReferenceEquals(c.m_Owner, owner) && !c.m_Done && match(c))
					c.m_Done = true;
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void StopAllOf(MonoBehaviour owner) { Stop(owner, c => true); }

		static void Resume(Coroutine c)
		{
			if (c.m_Done) return;
			if (c.m_Owner == null)
			{
				c.m_Done = true;
				return;
			}
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			SetWait(c, c.m_Routine.Current);
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Running.Remove(c);
			if (c.m_Waiters == null) return;
			List<Coroutine> waiters = c.m_Waiters;
			c.m_Waiters = null;
			foreach (Coroutine w in waiters)
				if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child) Resume(w);
		}

		static void SetWait(Coroutine c, object y)
		{
			int frame = Time.frameCount;
			c.m_ResumeFrame = frame + 1;
			c.m_Wait = Coroutine.Wait.Frame;
			if (y == null) return;
			WaitForSeconds ws = y as WaitForSeconds;
			if (ws != null)
			{
				c.m_Wait = Coroutine.Wait.Seconds;
				c.m_ResumeTime = Time.time + ws.m_Seconds;
				return;
			}
			if (y is WaitForEndOfFrame)
			{
				c.m_Wait = Coroutine.Wait.EndOfFrame;
				c.m_ResumeFrame = Engine.InEndOfFrame ? frame + 1 : frame;
				return;
			}
			AsyncOperation op = y as AsyncOperation;
			if (op != null)
			{
				c.m_Wait = Coroutine.Wait.Async;
				c.m_Async = op;
				return;
			}
			Coroutine child = y as Coroutine;
			IEnumerator nested = y as IEnumerator;
			if (child == null && nested != null)
				child = Start(c.m_Owner, nested);
			if (child != null && !child.m_Done)
			{
				c.m_Wait = Coroutine.Wait.Child;
				if (child.m_Waiters == null) child.m_Waiters = new List<Coroutine>();
				child.m_Waiters.Add(c);
			}
		}

		/// <summary>Runs the coroutines whose wait is over (after Update).</summary>
		internal static void Tick()
		{
			int frame = Time.frameCount;
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done || frame < c.m_ResumeFrame) continue;
				switch (c.m_Wait)
				{
					case Coroutine.Wait.Frame: Resume(c); break;
					case Coroutine.Wait.Seconds: if (Time.time >= c.m_ResumeTime) Resume(c); break;
					case Coroutine.Wait.Async: if (c.m_Async.isDone) Resume(c); break;
				}
			}
		}

		internal static void TickEndOfFrame()
		{
			int frame = Time.frameCount;
			foreach (Coroutine c in s_Running.ToArray())
				if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame && frame >= c.m_ResumeFrame) Resume(c);
		}

		internal static void Clear() { s_Running.Clear(); }
	}

	/// <summary>Engine side of InvokeRepeating.</summary>
	internal static class Invokes
	{
		sealed class Entry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Repeat;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + time, Repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
		}

		internal static void Tick()
		{
			float now = UnityEngine.Time.time;
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.Owner == null) { s_Entries.Remove(e); continue; }
				if (now < e.Time) continue;
				if (e.Repeat > 0f) e.Time += e.Repeat;
				else s_Entries.Remove(e);
				var m = Messages.Find(e.Owner.GetType(), e.Method, 0);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
					continue;
				}
				Messages.Call(e.Owner, m, null);
			}
		}

		internal static void Clear() { s_Entries.Clear(); }
	}
}
