// Stand-in for Photon PUN classic (PhotonView, RPCs, PhotonStream, PhotonMessageInfo): it holds one client in process,
// no cloud; RPCs reach only this client's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

/// <summary>Who sent a message or serialized a view, when, and through which view.</summary>
public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		sender = player;
		this.timestamp = timestamp;
		photonView = view;
	}
}

/// <summary>The values one OnPhotonSerializeView writes, or reads back in the same order.</summary>
public class PhotonStream
{
	private readonly bool write;
	private readonly List<object> data;
	private int currentItem;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting
	{
		get { return write; }
	}

	internal int Count
	{
		get { return data.Count; }
	}

	public void SendNext(object obj)
	{
		if (!write)
		{
			Debug.LogError("Error: you cannot write/send to this stream as it is being read");
			return;
		}
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write)
		{
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		object obj = data[currentItem];
		currentItem++;
		return obj;
	}

	internal object[] ToArray()
	{
		return data.ToArray();
	}
}

/// <summary>
/// Identifies an object across the network by viewID (owner's actor number * MAX_VIEW_IDS + a
/// sub id). RPC calls the [PunRPC] / [RPC] methods of the object's scripts for each target that is
/// this client; observed scripts get OnPhotonSerializeView each send interval while in a room.
/// </summary>
public class PhotonView : MonoBehaviour
{
	public int ownerId;
	public int group;
	public ViewSynchronization synchronization;
	public Component observed;
	public List<Component> ObservedComponents;
	public object[] lastOnSerializeDataSent;

	private int subId;
	private bool didAwake;

	public int viewID
	{
		get { return ownerId * PhotonNetwork.MAX_VIEW_IDS + subId; }
		set
		{
			int oldID = viewID;
			ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
			subId = value % PhotonNetwork.MAX_VIEW_IDS;
			if (didAwake)
			{
				PhotonNetwork.networkingPeer.RemovePhotonView(this, oldID);
				if (value != 0)
				{
					PhotonNetwork.networkingPeer.RegisterPhotonView(this);
				}
			}
		}
	}

	/// <summary>Views of the local player, and those whose owner is not in the room when this client is master.</summary>
	public bool isMine
	{
		get
		{
			if (ownerId == PhotonNetwork.player.ID)
			{
				return true;
			}
			Room room = PhotonNetwork.room;
			bool ownerActive = ownerId != 0 && room != null && room.players.ContainsKey(ownerId);
			return !ownerActive && PhotonNetwork.isMasterClient;
		}
	}

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public static PhotonView Get(GameObject gameObj)
	{
		return gameObj.GetComponent<PhotonView>();
	}

	private void Awake()
	{
		didAwake = true;
		if (viewID != 0)
		{
			PhotonNetwork.networkingPeer.RegisterPhotonView(this);
		}
	}

	private void OnDestroy()
	{
		PhotonNetwork.networkingPeer.RemovePhotonView(this, viewID);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!CanSendRpc(methodName))
		{
			return;
		}
		if (parameters == null)
		{
			parameters = new object[0];
		}
		Room room = PhotonNetwork.room;
		switch (target)
		{
			case PhotonTargets.All:
				ExecuteRpc(methodName, parameters, PhotonNetwork.player);
				break;
			case PhotonTargets.AllBuffered:
				room.bufferedRpcs.Add(new object[] { viewID, methodName, parameters });
				ExecuteRpc(methodName, parameters, PhotonNetwork.player);
				break;
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				if (target == PhotonTargets.AllBufferedViaServer)
				{
					room.bufferedRpcs.Add(new object[] { viewID, methodName, parameters });
				}
				// The server sends it back to this client too, so it arrives with the next messages.
				PhotonPlayer sender = PhotonNetwork.player;
				double sentTime = PhotonNetwork.time;
				PhotonMessageQueue.Enqueue(delegate
				{
					if (this != null)
					{
						ExecuteRpc(methodName, parameters, sender, sentTime);
					}
				});
				break;
			case PhotonTargets.MasterClient:
				if (PhotonNetwork.isMasterClient)
				{
					ExecuteRpc(methodName, parameters, PhotonNetwork.player);
				}
				break;
			case PhotonTargets.OthersBuffered:
				room.bufferedRpcs.Add(new object[] { viewID, methodName, parameters });
				break;
			case PhotonTargets.Others:
				// Nobody else is in the room.
				break;
		}
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!CanSendRpc(methodName))
		{
			return;
		}
		if (targetPlayer == null)
		{
			Debug.LogError("RPC \"" + methodName + "\" can't be sent to a null player.");
			return;
		}
		if (targetPlayer.ID == PhotonNetwork.player.ID)
		{
			ExecuteRpc(methodName, parameters == null ? new object[0] : parameters, PhotonNetwork.player);
		}
	}

	/// <summary>RPCs go out only from inside a room, as PUN drops them in the lobby.</summary>
	private bool CanSendRpc(string a_MethodName)
	{
		if (!PhotonNetwork.connected)
		{
			Debug.LogWarning("Cannot send RPC \"" + a_MethodName + "\": not connected and not in offline mode.");
			return false;
		}
		if (PhotonNetwork.room == null)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: \"" + a_MethodName + "\".");
			return false;
		}
		if (viewID == 0)
		{
			Debug.LogError("Cannot send RPC \"" + a_MethodName + "\" through a PhotonView with viewID 0.");
			return false;
		}
		return true;
	}

	private void ExecuteRpc(string a_MethodName, object[] a_Args, PhotonPlayer a_Sender)
	{
		ExecuteRpc(a_MethodName, a_Args, a_Sender, PhotonNetwork.time);
	}

	/// <summary>
	/// Calls every method of that name marked [PunRPC] or [RPC] on this object's scripts whose
	/// parameters take the arguments, with a PhotonMessageInfo appended where the last parameter
	/// takes one.
	/// </summary>
	private void ExecuteRpc(string a_MethodName, object[] a_Args, PhotonPlayer a_Sender, double a_SentTime)
	{
		PhotonMessageInfo info = new PhotonMessageInfo(a_Sender, a_SentTime, this);
		int received = 0;
		MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
		for (int b = 0; b < behaviours.Length; b++)
		{
			MonoBehaviour mb = behaviours[b];
			if (mb == null)
			{
				continue;
			}
			foreach (MethodInfo method in PhotonMessageQueue.MethodsNamed(mb.GetType(), a_MethodName))
			{
				if (!IsRpcMethod(method))
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				object[] callArgs = null;
				if (parameters.Length == a_Args.Length && PhotonMessageQueue.ArgumentsFit(parameters, a_Args))
				{
					callArgs = a_Args;
				}
				else if (parameters.Length == a_Args.Length + 1 && parameters[parameters.Length - 1].ParameterType == typeof(PhotonMessageInfo) && PhotonMessageQueue.ArgumentsFit(parameters, a_Args))
				{
					callArgs = new object[a_Args.Length + 1];
					a_Args.CopyTo(callArgs, 0);
					callArgs[a_Args.Length] = info;
				}
				else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
				{
					callArgs = new object[] { a_Args };
				}
				if (callArgs == null)
				{
					continue;
				}
				received++;
				object result;
				try
				{
					result = method.Invoke(mb, callArgs);
				}
				catch (TargetInvocationException ex)
				{
					Debug.LogError("RPC " + mb.GetType().Name + "." + a_MethodName + " threw: " + ex.InnerException);
					continue;
				}
				IEnumerator routine = result as IEnumerator;
				if (routine != null)
				{
					mb.StartCoroutine(routine);
				}
			}
		}
		if (received == 0)
		{
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + a_MethodName + "\" marked [PunRPC] that takes " + a_Args.Length + " argument(s).");
		}
	}

	private static bool IsRpcMethod(MethodInfo a_Method)
	{
		foreach (object attribute in a_Method.GetCustomAttributes(false))
		{
			string attributeName = attribute.GetType().Name;
			if (attributeName == "PunRPC" || attributeName == "RPC" || attributeName == "RPCAttribute")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Has the observed scripts write their state into a stream, as the owner does each send interval.</summary>
	internal void SerializeView()
	{
		List<Component> components = new List<Component>();
		if (observed != null)
		{
			components.Add(observed);
		}
		if (ObservedComponents != null)
		{
			for (int i = 0; i < ObservedComponents.Count; i++)
			{
				if (ObservedComponents[i] != null && !components.Contains(ObservedComponents[i]))
				{
					components.Add(ObservedComponents[i]);
				}
			}
		}
		if (components.Count == 0)
		{
			return;
		}

		PhotonStream stream = new PhotonStream(true, null);
		PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
		object[] args = new object[] { stream, info };
		for (int c = 0; c < components.Count; c++)
		{
			MonoBehaviour mb = components[c] as MonoBehaviour;
			if (mb == null)
			{
				continue; // a Transform, Rigidbody... observed directly: its values would only go to other clients
			}
			foreach (MethodInfo method in PhotonMessageQueue.MethodsNamed(mb.GetType(), "OnPhotonSerializeView"))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 2 && PhotonMessageQueue.ArgumentsFit(parameters, args))
				{
					try
					{
						method.Invoke(mb, args);
					}
					catch (TargetInvocationException ex)
					{
						Debug.LogError(mb.GetType().Name + ".OnPhotonSerializeView threw: " + ex.InnerException);
					}
					break;
				}
			}
		}
		if (synchronization == ViewSynchronization.ReliableDeltaCompressed && stream.Count > 0)
		{
			lastOnSerializeDataSent = stream.ToArray();
		}
	}
}
