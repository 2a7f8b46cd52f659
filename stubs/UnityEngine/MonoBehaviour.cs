// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): script base; its messages (Awake, Start, Update...) are found
// by reflection and called by EngineLoop; coroutines and Invoke run in the stand-in's frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			IEnumerator routine = Messages.CallForEnumerator(this, methodName, value, hasValue);
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.StopByName(this, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.StopByRoutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		// ---- invoke ----

		public void Invoke(string methodName, float time)
		{
			Invokes.Add(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// Unity throws for a non-zero repeat rate at or below 0.00001; this stub passes any
			// rate on unchecked.
			Invokes.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Invokes.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Invokes.Cancel(this, methodName);
		}

		public bool IsInvoking()
		{
			return Invokes.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Invokes.IsInvoking(this, methodName);
		}
	}
}
