// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): it holds one client in process, no cloud. Whatever the chat
// server would answer is queued and handed to the listener inside Service(), as the real client does.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState
	{
		Uninitialized,
		ConnectingToNameServer,
		ConnectedToNameServer,
		Authenticating,
		Authenticated,
		DisconnectingFromNameServer,
		ConnectingToFrontEnd,
		ConnectedToFrontEnd,
		DisconnectingFromFrontEnd,
		QueuedComingFromFrontEnd,
		Disconnecting,
		Disconnected
	}

	/// <summary>Online states a user can show to friends.</summary>
	public static class ChatUserStatus
	{
		public const int Offline = 0;
		public const int Invisible = 1;
		public const int Online = 2;
		public const int Playing = 6;
	}

	/// <summary>Who the user is to the chat server.</summary>
	public class AuthenticationValues
	{
		public string UserId { get; set; }

		public AuthenticationValues(string userId)
		{
			UserId = userId;
		}
	}

	/// <summary>Callbacks of a ChatClient; all of them come from inside ChatClient.Service().</summary>
	public interface IChatClientListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatClient
	{
		private readonly IChatClientListener listener;
		private readonly List<Action> pending = new List<Action>();
		private readonly HashSet<string> subscribedChannels = new HashSet<string>();
		private int onlineStatus = ChatUserStatus.Offline;
		private int session;

		public ChatClient(IChatClientListener listener)
		{
			this.listener = listener;
			State = ChatState.Uninitialized;
		}

		public ChatState State { get; private set; }

		public string UserId { get; private set; }

		public bool CanChat
		{
			get { return State == ChatState.ConnectedToFrontEnd; }
		}

		/// <summary>Starts connecting; OnConnected follows through Service() once the front end is reached.</summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			if (string.IsNullOrEmpty(appId))
			{
				listener.DebugReturn(DebugLevel.ERROR, "Connect failed: an app id is required.");
				return false;
			}
			if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
			{
				listener.DebugReturn(DebugLevel.WARNING, "Connect failed: already connecting or connected. State: " + State);
				return false;
			}
			UserId = authValues != null ? authValues.UserId : null;
			subscribedChannels.Clear();
			int connectSession = ++session;
			ChangeState(ChatState.ConnectingToNameServer, false);
			ChatState[] steps = { ChatState.ConnectedToNameServer, ChatState.Authenticating, ChatState.Authenticated, ChatState.ConnectingToFrontEnd, ChatState.ConnectedToFrontEnd };
			for (int i = 0; i < steps.Length; i++)
			{
				ChatState step = steps[i];
				pending.Add(delegate
				{
					if (connectSession == session)
					{
						ChangeState(step, true);
						if (step == ChatState.ConnectedToFrontEnd)
						{
							listener.OnConnected();
						}
					}
				});
			}
			return true;
		}

		/// <summary>Hands the listener everything that was pending when the call began.</summary>
		public void Service()
		{
			if (pending.Count == 0)
			{
				return;
			}
			Action[] due = pending.ToArray();
			pending.Clear();
			for (int i = 0; i < due.Length; i++)
			{
				due[i]();
			}
		}

		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting)
			{
				return;
			}
			int disconnectSession = ++session;
			ChangeState(ChatState.Disconnecting, false);
			pending.Add(delegate
			{
				if (disconnectSession == session)
				{
					subscribedChannels.Clear();
					onlineStatus = ChatUserStatus.Offline;
					ChangeState(ChatState.Disconnected, true);
					listener.OnDisconnected();
				}
			});
		}

		/// <summary>Subscribes to the channels; OnSubscribed follows. History is not kept, so none is replayed.</summary>
		public bool Subscribe(string[] channels, int messagesFromHistory)
		{
			if (!CanChat)
			{
				listener.DebugReturn(DebugLevel.ERROR, "Subscribe called while not connected to front end server.");
				return false;
			}
			if (channels == null || channels.Length == 0)
			{
				listener.DebugReturn(DebugLevel.WARNING, "Subscribe can't be called for empty or null channels-list.");
				return false;
			}
			string[] names = (string[])channels.Clone();
			bool[] results = new bool[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				subscribedChannels.Add(names[i]);
				results[i] = true;
			}
			pending.Add(delegate { listener.OnSubscribed(names, results); });
			return true;
		}

		/// <summary>Sends a message to a channel; as this client is its only subscriber, OnGetMessages brings it back.</summary>
		public bool PublishMessage(string channelName, object message)
		{
			if (!CanChat)
			{
				listener.DebugReturn(DebugLevel.ERROR, "PublishMessage called while not connected to front end server.");
				return false;
			}
			if (string.IsNullOrEmpty(channelName) || message == null)
			{
				listener.DebugReturn(DebugLevel.WARNING, "PublishMessage parameters must be non-null and not empty.");
				return false;
			}
			if (subscribedChannels.Contains(channelName))
			{
				string sender = UserId;
				int publishSession = session;
				pending.Add(delegate
				{
					if (publishSession == session)
					{
						listener.OnGetMessages(channelName, new string[] { sender }, new object[] { message });
					}
				});
			}
			return true;
		}

		/// <summary>Sets the status friends would see; no friend of this client is connected.</summary>
		public bool SetOnlineStatus(int status)
		{
			if (!CanChat)
			{
				listener.DebugReturn(DebugLevel.ERROR, "SetOnlineStatus called while not connected to front end server.");
				return false;
			}
			onlineStatus = status;
			return true;
		}

		private void ChangeState(ChatState a_State, bool a_Notify)
		{
			State = a_State;
			if (a_Notify)
			{
				listener.OnChatStateChange(a_State);
			}
		}
	}
}
