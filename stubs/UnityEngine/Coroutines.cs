// Stand-in for the Unity engine's coroutine scheduler and Invoke timers: run by EngineLoop.Step at the points of the
// frame where the engine runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal enum Phase { None, Fixed, Update, EndOfFrame }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static Phase s_Phase = Phase.None;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_MethodName = methodName;
			co.m_Routine = routine;
			if (routine == null || (object)owner == null || owner.m_Destroyed || (object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				if ((object)owner != null && routine != null)
					Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.m_Done = true;
				return co;
			}
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine until it yields something to wait for, or ends.
		static void Advance(Coroutine co)
		{
			co.m_Running = true;
			try
			{
				while (!co.m_Done)
				{
					if (co.m_Stack.Count == 0) { co.m_Done = true; break; }
					IEnumerator top = co.m_Stack.Peek();
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						co.m_Done = true;
						break;
					}
					if (co.m_Done) break;
					if (!moved)
					{
						co.m_Stack.Pop();
						continue;
					}
					object y = top.Current;
					IEnumerator nested = y as IEnumerator;
					if (nested != null)
					{
						co.m_Stack.Push(nested);
						continue;
					}
					co.m_Waiting = y;
					co.m_WaitFrame = Time.frameCount;
					co.m_WaitPhase = s_Phase;
					co.m_WaitFixed = EngineLoop.s_FixedStepCount;
					WaitForSeconds wfs = y as WaitForSeconds;
					if (wfs != null) co.m_WaitUntil = Time.s_Time + wfs.m_Seconds;
					break;
				}
			}
			finally
			{
				co.m_Running = false;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object waiting = co.m_Waiting;
			// A WaitForEndOfFrame resumes in the EndOfFrame phase, which EngineLoop.Step runs
			// right after LateUpdate. Unity resumes it only after the frame has been rendered, and
			// nothing is rendered here.
			if (waiting is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame && (Time.frameCount > co.m_WaitFrame || co.m_WaitPhase != Phase.EndOfFrame);
			if (waiting is WaitForFixedUpdate)
				return phase == Phase.Fixed && EngineLoop.s_FixedStepCount > co.m_WaitFixed;
			if (phase != Phase.Update) return false;
			Coroutine other = waiting as Coroutine;
			if (other != null) return other.m_Done;
			AsyncOperation op = waiting as AsyncOperation;
			if (op != null) return op.isDone;
			if (Time.frameCount <= co.m_WaitFrame) return false;
			WaitForSeconds wfs = waiting as WaitForSeconds;
			if (wfs != null) return Time.s_Time + 1e-5f >= co.m_WaitUntil;
			return true;
		}

		internal static void RunPhase(Phase phase)
		{
			if (s_Running.Count == 0) return;
			Phase previous = s_Phase;
			s_Phase = phase;
			try
			{
				foreach (Coroutine co in s_Running.ToArray())
				{
					if (co.m_Done || co.m_Running) continue;
					MonoBehaviour owner = co.m_Owner;
					if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
					if (Ready(co, phase)) Advance(co);
				}
			}
			finally
			{
				s_Phase = previous;
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void Stop(Coroutine co)
		{
			if (co != null) co.m_Done = true;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running)
				if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
		}

		internal static void StopByName(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Running)
				if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName) co.m_Done = true;
		}

		internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_Running)
				if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Routine, routine)) co.m_Done = true;
		}
	}

	internal static class Invokes
	{
		class Entry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
			public bool cancelled;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			if (owner.m_Destroyed) return;
			s_Entries.Add(new Entry { owner = owner, method = method, due = Time.s_Time + (time > 0f ? time : 0f), repeat = repeat });
		}

		internal static void Run()
		{
			if (s_Entries.Count == 0) return;
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
				if (Time.s_Time + 1e-5f < e.due) continue;
				if (e.repeat >= 0f)
					e.due += e.repeat > 0f ? e.repeat : Time.s_DeltaTime;
				else
					e.cancelled = true;
				if (!Messages.CallByName(e.owner, e.method))
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					e.cancelled = true;
				}
			}
			s_Entries.RemoveAll(x => x.cancelled);
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_Entries)
				if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (Entry e in s_Entries)
				if (!e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) return true;
			return false;
		}
	}
}
