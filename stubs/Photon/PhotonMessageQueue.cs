// Stand-in for Photon PUN classic (its message dispatch): it holds one client in process, no cloud. What the real client
// would receive from the server is queued here and handed out at the start of a later frame, by name and by reflection,
// to the scripts of the scene, as PUN sends its callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal static class PhotonMessageQueue
{
	private const float SerializeInterval = 1.0f / 10.0f; // PUN's default sendRateOnSerialize is 10 per second

	private static List<Action> s_Pending = new List<Action>();
	private static bool s_Subscribed;
	private static float s_NextSerializeTime;

	/// <summary>Hooks the frame start the first time something needs it.</summary>
	internal static void EnsureSubscribed()
	{
		if (!s_Subscribed)
		{
			s_Subscribed = true;
			EngineLoop.BeginFrame += OnBeginFrame;
		}
	}

	/// <summary>Runs the action at the start of a later frame (while the message queue runs).</summary>
	internal static void Enqueue(Action a_Action)
	{
		EnsureSubscribed();
		s_Pending.Add(a_Action);
	}

	/// <summary>Queues a PUN callback named a_MethodName with the arguments PUN passes (an object[] argument goes wrapped in one).</summary>
	internal static void SendMonoMessage(string a_MethodName, params object[] a_Args)
	{
		Enqueue(delegate { Send(a_MethodName, a_Args); });
	}

	private static void OnBeginFrame()
	{
		if (!PhotonNetwork.isMessageQueueRunning)
		{
			return;
		}

		// Only what was pending when the frame began; anything queued meanwhile waits for the next frame.
		List<Action> actions = s_Pending;
		s_Pending = new List<Action>();
		for (int i = 0; i < actions.Count; i++)
		{
			try
			{
				actions[i]();
			}
			catch (Exception ex)
			{
				Debug.LogError("Photon: exception while dispatching a message: " + ex);
			}
		}

		if (Time.realtimeSinceStartup >= s_NextSerializeTime)
		{
			s_NextSerializeTime = Time.realtimeSinceStartup + SerializeInterval;
			PhotonNetwork.networkingPeer.RunViewUpdate();
		}
	}

	/// <summary>
	/// Calls a_MethodName on every enabled MonoBehaviour of the active target objects: those in
	/// PhotonNetwork.SendMonoMessageTargets when it is set, as in PUN, otherwise all live objects.
	/// </summary>
	internal static void Send(string a_MethodName, params object[] a_Args)
	{
		List<GameObject> targets = new List<GameObject>();
		if (PhotonNetwork.SendMonoMessageTargets != null)
		{
			targets.AddRange(PhotonNetwork.SendMonoMessageTargets);
		}
		else
		{
			targets.AddRange(EngineLoop.AllGameObjects());
		}

		for (int i = 0; i < targets.Count; i++)
		{
			GameObject go = targets[i];
			if (go == null || !go.activeInHierarchy)
			{
				continue;
			}
			MonoBehaviour[] behaviours = go.GetComponents<MonoBehaviour>();
			for (int b = 0; b < behaviours.Length; b++)
			{
				MonoBehaviour mb = behaviours[b];
				if (mb == null || !mb.enabled)
				{
					continue;
				}
				MethodInfo method = FindCallback(mb.GetType(), a_MethodName, a_Args);
				if (method == null)
				{
					continue;
				}
				try
				{
					object result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : a_Args);
					IEnumerator routine = result as IEnumerator;
					if (routine != null)
					{
						mb.StartCoroutine(routine);
					}
				}
				catch (TargetInvocationException ex)
				{
					Debug.LogError("Photon: " + mb.GetType().Name + "." + a_MethodName + " threw: " + ex.InnerException);
				}
			}
		}
	}

	/// <summary>The method of that name taking these arguments, or else one taking none.</summary>
	private static MethodInfo FindCallback(Type a_Type, string a_MethodName, object[] a_Args)
	{
		MethodInfo noArgs = null;
		foreach (MethodInfo method in MethodsNamed(a_Type, a_MethodName))
		{
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 0)
			{
				if (noArgs == null)
				{
					noArgs = method;
				}
			}
			else if (parameters.Length == a_Args.Length && ArgumentsFit(parameters, a_Args))
			{
				return method;
			}
		}
		return noArgs;
	}

	/// <summary>Instance methods of that name, public or not, declared on the type or any base.</summary>
	internal static IEnumerable<MethodInfo> MethodsNamed(Type a_Type, string a_MethodName)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = a_Type; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(flags))
			{
				if (method.Name == a_MethodName)
				{
					yield return method;
				}
			}
		}
	}

	/// <summary>True when the first parameters take the arguments in order (null fits any reference type).</summary>
	internal static bool ArgumentsFit(ParameterInfo[] a_Parameters, object[] a_Args)
	{
		if (a_Parameters.Length < a_Args.Length)
		{
			return false;
		}
		for (int i = 0; i < a_Args.Length; i++)
		{
			Type parameterType = a_Parameters[i].ParameterType;
			if (a_Args[i] == null)
			{
				if (parameterType.IsValueType && Nullable.GetUnderlyingType(parameterType) == null)
				{
					return false;
				}
			}
			else if (!parameterType.IsAssignableFrom(a_Args[i].GetType()))
			{
				return false;
			}
		}
		return true;
	}
}
