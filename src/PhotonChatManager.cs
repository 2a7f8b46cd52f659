/*
 * Connects to Photon Chat under the player's account name and relays messages on the single
 * channel "Chat_Courtyard". ChatMessageData packs outgoing messages as "playerID,text"; they are
 * shown locally at once and recorded in m_ChatMessageSent, so OnGetMessages can skip the server's
 * echo. Incoming messages are listed and played as a chat gesture on the sender's combatant,
 * unless malformed, received outside a multiplayer or courtyard scene, or from a blocked player.
 * Update must keep calling Service for any traffic or callbacks to happen.
 */
using ExitGames.Client.Photon.Chat;
using System.Collections.Generic;
using UnityEngine;

public class PhotonChatManager : MonoBehaviour, IChatClientListener
{
    public string m_ChatAppID = "YOUR_PHOTON_CHAT_APP_ID";
    private static PhotonChatManager m_Instance;
    /// <summary>
    /// Falls back to searching the scene when the field is null, for example when accessed before
    /// this object's Awake has run.
    /// </summary>
    public static PhotonChatManager Instance
    {
        get
        {
            if(m_Instance == null)
                m_Instance = GameObject.FindObjectOfType<PhotonChatManager>();
            return m_Instance;
        }
    }

    ChatClient m_ChatClient;
    private List<ChatMessageData> m_ChatMessageSent = new List<ChatMessageData>();

    private void Awake()
    {
        m_Instance = this;
        m_ChatClient = new ChatClient(this);
    }
    private void OnDestroy()
    {
        DisconnectFromChat();
    }

    private void Update()
    {
        try
        {
            if (m_ChatClient != null)
            {
                // Service sends queued operations and dispatches received events to the listener
                // callbacks below; exceptions are logged so that later frames still service the
                // client.
                m_ChatClient.Service();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught in Chat Client Service : " + ex);
        }
    }

    public void ConnectToChat()
    {
        // Skipped while already connected or connecting to either the name server or the front
        // end, so repeated calls don't start a second connection.
        if (m_ChatClient != null && m_ChatClient.State != ChatState.ConnectedToFrontEnd && m_ChatClient.State != ChatState.ConnectingToFrontEnd && m_ChatClient.State != ChatState.ConnectedToNameServer && m_ChatClient.State != ChatState.ConnectingToNameServer)
        {
            // The account name becomes the chat user ID, which OnGetMessages compares against
            // senders to recognise this player's own messages.
            AuthenticationValues authValues = new AuthenticationValues(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName);
            m_ChatClient.Connect(m_ChatAppID, "1.9.0", authValues);
        }
    }
    public void DisconnectFromChat()
    {
        if (m_ChatClient != null)
        {
            m_ChatClient.Disconnect();
        }
    }

    public void SendChatMessage(int a_PlayerID, string a_Message)
    {
        if (m_ChatClient != null)
        {
            ChatMessageData chatMessage = new ChatMessageData(a_PlayerID, a_Message);
            // The message is published and then shown locally straight away with the own-message
            // flag set, rather than waiting for the server's echo.
            m_ChatClient.PublishMessage("Chat_Courtyard", chatMessage.GetObjectToSend());
            MultiplayerGesturesManager.instance.ExecuteGestureFromChat(chatMessage.m_ChatMessage);
            ChatMP.Instance.newTextList.AddMessage(chatMessage.m_PlayerID, m_ChatClient.UserId, chatMessage.m_ChatMessage, true);
            // Kept so the echo can be recognised; matching is by player ID and text, not by any
            // per-message identity.
            m_ChatMessageSent.Add(chatMessage);
        }
        else
        {
            Debug.LogError("Cannot send chat message because chat client is null!");
        }
    }
    #region ICHATLISTENER
    public void OnConnected()
    {
        Debug.LogWarning("PhotonChat Connected!");
        // Joins the same channel that SendChatMessage publishes to, asking for no messages from
        // history.
        m_ChatClient.Subscribe(new string[] { "Chat_Courtyard" }, 0);
        m_ChatClient.SetOnlineStatus(ChatUserStatus.Online);
    }
    public void OnDisconnected()
    {
        Debug.LogWarning("PhotonChat Disconnected!");
    }
    public void OnChatStateChange(ChatState a_ChatState)
    {
        Debug.LogWarning("PhotonChat StateChange [" + a_ChatState + "].");
    }
    public void OnGetMessages(string a_ChannelName, string[] a_Senders, object[] a_Messages)
    {
        // Senders and messages are parallel arrays; if their lengths differ, the whole batch is
        // dropped.
        if (a_Senders.Length == a_Messages.Length)
        {
            for (int i = 0; i < a_Senders.Length; ++i)
            {
                string sender = a_Senders[i];
                object message = a_Messages[i];
                ChatMessageData data = new ChatMessageData(message);
                if (data.m_ChatMessage == null)
                {
                    Debug.LogWarning("Ignoring malformed chat message from [" + sender + "].");
                    continue;
                }
                if(Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) || Helper.InCourtyardScene())
                {
                    bool skipMessageAsSent = false;
                    if (sender == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                    {
                        
                        for (int s = 0; s < m_ChatMessageSent.Count; ++s)
                        {
                            ChatMessageData sentData = m_ChatMessageSent[s];
                            if (sentData.m_PlayerID == data.m_PlayerID && sentData.m_ChatMessage == data.m_ChatMessage)
                            {
                                skipMessageAsSent = true;
                                Debug.LogWarning("Skipping display of chat message from [" + sender + "] with message [" + data.m_ChatMessage + "] at time [" + System.DateTime.Now.ToLongTimeString() + " ' " + System.DateTime.Now.Millisecond + "].");
                                break;
                            }
                        }
                    }

                    // Blocked players' messages reuse the same skip flag, so they are neither
                    // listed nor gestured.
                    if (ChatBoxManager.IsPlayerBlocked(data.m_PlayerID)) skipMessageAsSent = true;

                    if (!skipMessageAsSent)
                    {
                        ChatMP.Instance.newTextList.AddMessage(data.m_PlayerID, sender, data.m_ChatMessage, false);
                        PlayerCombatant compRef = null;

                        foreach (PlayerCombatant combat in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
                        {
                            // The sender is a chat user ID, matched against each combatant's
                            // Photon player name; with no match the text is still listed but no
                            // gesture plays.
                            if (combat.m_MultiplayerController.m_PhotonPlayerOwner.name == sender)
                            {
                                compRef = combat;
                                break;
                            }
                        }

                        if (compRef != null)
                        {
                            MultiplayerGesturesManager.instance.ReceiveGesture(compRef, GestureType.CHAT, data.m_ChatMessage);
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Senders length and MEssages length dont match up!");
        }
    }
    public void OnPrivateMessage(string a_Sender, object a_Message, string a_ChannelName)
    {
        Debug.LogWarning("PhotonChat Got private message from [" + a_Sender + "] with message [" + a_Message + "] in channel [" + a_ChannelName + "].");
    }
    public void OnSubscribed(string[] a_ChannelNames, bool[] a_Results)
    {
        Debug.LogWarning("PhotonChat OnSubscribed to channels [" + string.Join(",", a_ChannelNames) + "].");
    }
    public void OnUnsubscribed(string[] a_ChannelNames)
    {
        Debug.LogWarning("PhotonChat OnUnsubscribed to channels [" + string.Join(",", a_ChannelNames) + "].");
    }
    public void OnStatusUpdate(string a_User, int a_Status, bool a_GotMessage, object a_Message)
    {
        Debug.LogWarning("PhotonChat OnStatusUpdate for [" + a_User + "] with status [" + a_Status + "] gotMessage [" + a_GotMessage + "] message [" + a_Message + "].");
    }
    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
        // ERROR, WARNING and INFO are forwarded to the Unity log; any other level is dropped.
        if(level == ExitGames.Client.Photon.DebugLevel.ERROR)
        {
            Debug.LogError("Photon Debug Error: " + message);
        }
        else if(level == ExitGames.Client.Photon.DebugLevel.WARNING)
        {
            Debug.LogWarning("Photon Debug Warning: " + message);
        }
        else if(level == ExitGames.Client.Photon.DebugLevel.INFO)
        {
            Debug.Log("Photon Debug Log: " + message);
        }
    }
    #endregion ICHATLISTENER
    /// <summary>
    /// Wire format for one chat message: the player ID and the text joined by a comma.
    /// </summary>
    public struct ChatMessageData
    {
        public int m_PlayerID;
        public string m_ChatMessage;

        private const char SPLIT_CHAR = ',';

        public ChatMessageData(int a_PlayerID, string a_ChatMessage)
        {
            m_PlayerID = a_PlayerID;
            m_ChatMessage = a_ChatMessage;
        }

        public ChatMessageData(object a_Message)
        {
            // These defaults mark the result as malformed: a non-string, or a string with no
            // comma, leaves m_ChatMessage null, and OnGetMessages skips it.
            m_PlayerID = -1;
            m_ChatMessage = null;
            if (a_Message != null)
            {
                string rawMessage = a_Message as string;
                if (rawMessage != null)
                {
                    // Only the first comma splits, so commas in the text survive: "7,hi, all"
                    // gives ID 7 and text "hi, all". A non-numeric ID becomes -1, but the text is
                    // kept.
                    int splitIndex = rawMessage.IndexOf(SPLIT_CHAR);
                    if (splitIndex >= 0)
                    {
                        string playerIDAsString = rawMessage.Substring(0, splitIndex);
                        if (!int.TryParse(playerIDAsString, out m_PlayerID))
                        {
                            m_PlayerID = -1;
                        }
                        m_ChatMessage = rawMessage.Substring(splitIndex + 1, rawMessage.Length - (splitIndex + 1));
                    }
                }
            }
        }

        public object GetObjectToSend()
        {
            // Starting with string.Empty makes the whole expression a string concatenation;
            // without it, the int and the char would first be added as numbers.
            return m_PlayerID + string.Empty + SPLIT_CHAR + m_ChatMessage;
        }
    }
}
