// Stand-in for the Unity engine (UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForSecondsRealtime,
// WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation): plain objects that the stand-in's
// frame loop (EngineLoop) reads to decide when a coroutine goes on.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Yield objects only hold data for the frame loop; Scenes calls Complete when a pending load
	/// runs or is refused.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal IEnumerator m_Routine;
		internal System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object m_Waiting;          // what the top routine last yielded
		internal int m_WaitFrame;           // frame in which it yielded
		internal Coroutines.Phase m_WaitPhase;
		internal int m_WaitFixed;
		internal float m_WaitUntil;         // WaitForSeconds: Time.time; WaitForSecondsRealtime: realtime
		internal bool m_Done;
		internal bool m_Running;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
		public WaitForFixedUpdate() { }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil;

		public WaitForSecondsRealtime(float time)
		{
			m_WaitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		bool m_AllowSceneActivation = true;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		/// <summary>
		/// Priority is only stored; unlike Unity, it does not reorder loads, which run in request
		/// order.
		/// </summary>
		public int priority { get; set; }

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}

		internal void Complete()
		{
			m_Progress = 1f;
			m_IsDone = true;
		}
	}
}
