/*
 * Runs a courtyard friends window with four tabs: the friends list, council members (the other
 * player combatants in the multiplayer session), adding a friend by account name, and incoming
 * friend requests. OnEnable resets the window and sends three server calls: a first page of
 * friends, the pending requests, and a large list used only for friend names. Each response builds
 * prefab boxes under an NGUI grid, and the panel only appears if its tab is the selected one. Box
 * actions store their target in a field, call the server behind a loading popup, and mostly re-run
 * OnEnable on success to reload everything. A static dictionary, aged in Update, limits repeat
 * friend requests from the council tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using SpiritAnimals.BFS;
using UnityEngine;

public class CourtyardFriendsGUI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently woken instance is the one Instance returns.
	/// </summary>
	private static CourtyardFriendsGUI m_Instance;
	public UIImageButton m_FriendsTab;
	public UIImageButton m_CouncilTab;
	public UIImageButton m_AddFriendTab;
	public UIImageButton m_RequestsTab;
	public UILabel m_FriendsTabLabel;
	public UILabel m_CouncilTabLabel;
	public UILabel m_AddFriendsTabLabel;
	public UILabel m_RequestsTabLabel;
	/// <summary>
	/// Sprite names are read from the friends tab in Awake and then applied to all four tabs when
	/// they are unhighlighted, so every tab is expected to share those sprites.
	/// </summary>
	private string m_NormalSprite;
	private string m_HoverSprite;
	private string m_HitSprite;
	public GameObject m_FriendsParent;
	public GameObject m_CouncilParent;
	public GameObject m_AddFriendParent;
	public GameObject m_RequestsParent;
	public SimplePopupDisplay m_SimplePopup;
	public GameObject m_LoadingFrame;
	public LoadingPopup m_LoadingPopup;
	/// <summary>
	/// These two flags decide whether switching to a tab shows its panel straight away or shows the
	/// loading frame until the response arrives; OnEnable resets both to false.
	/// </summary>
	private bool m_LoadedFriendsList;
	private bool m_LoadedRequestsList;
	public SingleFriendBox m_FriendBoxPrefab;
	public UIDraggablePanel m_FriendsDraggable;
	public UIGrid m_FriendsGrid;
	private List<SingleFriendBox> m_FriendBoxSpawns;
	public UILabel m_CurrentPageNumber;
	public UILabel m_MaxPageNumbers;
	public UILabel m_NoFriendsLabel;
	public List<FriendProfileData> m_FriendsData = new List<FriendProfileData>();
	/// <summary>
	/// Static, and only read here to build the friends tab label text in GotFriendsList.
	/// </summary>
	public static int m_NumberOnlineFriends = 0;
	private FriendProfileData m_CurrentFriendData;
	protected int m_CurrentPage = 1;
	public const int NUMBER_OF_FRIENDS_PER_PAGE = 5;
	/// <summary>
	/// Filled from the large friends request in OnEnable; it holds only user names, not full
	/// profiles.
	/// </summary>
	public List<string> m_AllFriendNames;
	/// <summary>
	/// Set to true by GotEntireFriendsList whether the request succeeded or failed;
	/// InitialiseMembersList waits on it.
	/// </summary>
	private bool m_GotEntireFriendsList;
	public UIDraggablePanel m_CouncilDraggable;
	public UIGrid m_CouncilGrid;
	public SingleMemberBox m_MemberBoxPrefab;
	public UILabel m_NoMembersLabel;
	private List<SingleMemberBox> m_MembersBoxSpawns;
	/// <summary>
	/// The member box that a pending add, block, unblock or remove response applies to. The
	/// response handlers read it, so it must still point at the right box when the reply arrives.
	/// </summary>
	private SingleMemberBox m_NextMemberBox;
	private List<string> m_ReportedPlayers;
	public UIInput m_Input;
	public UILabel m_InformationLabel;
	public UIDraggablePanel m_RequestsDraggable;
	public UIGrid m_RequestsGrid;
	public SingleRequestBox m_RequestBoxPrefab;
	public UILabel m_NoRequestsLabel;
	private List<SingleRequestBox> m_RequestBoxSpawns;
	private List<FriendRequestInfo> requestsList;
	/// <summary>
	/// Request id of the pending accept, reject or block action; RemoveLastRequest uses it to find
	/// the box to destroy.
	/// </summary>
	private int m_NextRequestId;
	private int m_NextRequestUserId;
	/// <summary>
	/// True only while the friends tab is selected; DecipherRequestsList checks it so a late
	/// requests reply does not open the requests panel over the friends tab.
	/// </summary>
	private bool m_bFriendsTabHighlighted;
	/// <summary>
	/// m_WasInNPC keeps the navigation manager's m_InNPC value from before the window opened, and
	/// m_HoldingInNPCState stops a repeated OnEnable from overwriting it while m_InNPC is forced to
	/// true.
	/// </summary>
	private bool m_WasInNPC;
	private bool m_HoldingInNPCState;
	public GameObject m_FriendNotificationBadge;
		
	// How long must we wait before re-attempting a friend request?
	public float m_fFriendRequestReattemptMinWait = 300f;
		
	/// <summary>
	/// Seconds between passes of UpdateFriendRequestData; each pass ages every entry by this whole
	/// amount.
	/// </summary>
	public float m_fRequestUpdateTickInterval = 30f;
	private float m_fRequestUpdateTickTimer = 0f;
	/// <summary>
	/// Maps an account name to the seconds it has aged since a council-tab friend request was sent
	/// to it. The dictionary is static, so it is shared by all instances and outlives any single
	/// window.
	/// </summary>
	private static Dictionary<string, float> ms_dictFriendRequestsSent = new Dictionary<string, float>();
		
	public static CourtyardFriendsGUI Instance
	{
		get
		{
			return m_Instance;
		}
	}
	
	private void Awake()
	{
		m_Instance = this;
		m_NormalSprite = m_FriendsTab.normalSprite;
		m_HoverSprite = m_FriendsTab.hoverSprite;
		m_HitSprite = m_FriendsTab.pressedSprite;
		m_FriendBoxSpawns = new List<SingleFriendBox>();
		m_MembersBoxSpawns = new List<SingleMemberBox>();
		m_RequestBoxSpawns = new List<SingleRequestBox>();
		m_ReportedPlayers = new List<string>();
		m_AllFriendNames = new List<string>();
	}
	
	private void Start()
	{
		// Awake and OnEnable have already run by this point, so an instance that is active in the
		// scene at load is set up and then hidden. An instance first activated more than one
		// second after the level loads stays visible.
		if (Time.timeSinceLevelLoad < 1f)
		{
			gameObject.SetActive(false);
		}
	}
	
	private void OnEnable()
	{
		// Guest accounts skip all loading, so none of the lists or panels are set up for them.
		if (CorePersistent.Instance.IsGuestAccount)
		{
			return;
		}
		m_CurrentPage = 1;
		m_FriendsData.Clear();
		m_FriendsTabLabel.text = "Your Friends";
		// Blocks mouse-driven player movement while the window is open; OnDisable removes the
		// blocker.
		if (PlayerCombatant.m_Instance != null)
		{
			PlayerCombatant.AddMouseMovementBlocker(this, true);
		}
		// OnEnable is also called directly after successful block, unblock, remove, accept and
		// reject replies while the window is already open. Without this guard the second call
		// would record m_InNPC as true, and closing the window would leave the player marked as in
		// an NPC.
		if (!m_HoldingInNPCState)
		{
			m_HoldingInNPCState = true;
			m_WasInNPC = CourtyardNavManager.Instance.m_InNPC;
			CourtyardNavManager.Instance.m_FloatingButtonsPanel.SetActive(false);
			CourtyardNavManager.Instance.m_InNPC = true;
		}
		// All panels start hidden. InitialiseFriendsListUI at the end shows the loading frame
		// because m_LoadedFriendsList was just reset.
		m_FriendsParent.SetActive(false);
		m_CouncilParent.SetActive(false);
		m_AddFriendParent.SetActive(false);
		m_RequestsParent.SetActive(false);
		m_LoadedFriendsList = false;
		m_LoadedRequestsList = false;
		m_GotEntireFriendsList = false;
		ClearFriendsList();
		ClearRequestBoxes();
		// The same first page is requested twice: once with 20 entries to fill the visible list,
		// and once with a limit of 9999 that GetEntireFriendsListResponse turns into
		// m_AllFriendNames. The replies can arrive in any order.
		JALVIBEXServerManager.GetFriendsList(0, OnGetFriendsListResponse, 20);
		JALVIBEXServerManager.GetFriendRequests(OnGetFriendRequestsResponse);
		JALVIBEXServerManager.GetFriendsList(0, GetEntireFriendsListResponse, 9999);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading Friends List", "Retrieving your friends, please wait...");
		InitialiseFriendsListUI();
	}

	public static event Action<List<FriendRequestInfo>> FriendRequestsReceived;

	/// <summary>
	/// Subscribers receive the requests list built by the most recent DecipherRequestsList call.
	/// </summary>
	private void OnFriendRequestsReceived()
	{
		if (FriendRequestsReceived != null)
		{
			FriendRequestsReceived(requestsList);
		}
	}
	
	private void OnDisable()
	{
		if (PlayerCombatant.m_Instance != null)
		{
			PlayerCombatant.RemoveMouseMovementBlocker(this);
		}
		m_Input.ClearInput();
		// A disabled GameObject cannot start coroutines, so the restore runs on the StaticMono
		// instance. It puts back the saved NPC state and floating buttons one frame later.
		StaticMono.GetInstance().StartCoroutine(DelayedRestoreNPCState());
	}
	
	private IEnumerator DelayedRestoreNPCState()
	{
		yield return null;
		CourtyardNavManager.Instance.m_FloatingButtonsPanel.SetActive(!m_WasInNPC);
		CourtyardNavManager.Instance.m_InNPC = m_WasInNPC;
		m_HoldingInNPCState = false;
		yield break;
	}

	private void Close()
	{
		m_FriendsParent.SetActive(false);
		m_CouncilParent.SetActive(false);
		m_AddFriendParent.SetActive(false);
		m_RequestsParent.SetActive(false);
		m_LoadingFrame.SetActive(false);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Turning off the collider keeps the selected tab from being clicked again. Setting every
	/// sprite state to the pressed sprite makes the tab look pressed even when the pointer hovers
	/// over it.
	/// </summary>
	public void HighlightSingleTab(UIImageButton a_Tab)
	{
		a_Tab.GetComponent<Collider>().enabled = false;
		a_Tab.target.spriteName = m_HitSprite;
		a_Tab.normalSprite = m_HitSprite;
		a_Tab.hoverSprite = m_HitSprite;
		a_Tab.pressedSprite = m_HitSprite;
	}
	
	/// <summary>
	/// Restores the normal, hover and pressed sprites captured from the friends tab in Awake and
	/// turns clicks back on.
	/// </summary>
	public void UnhighlightSingleTab(UIImageButton a_Tab)
	{
		a_Tab.GetComponent<Collider>().enabled = true;
		a_Tab.target.spriteName = m_NormalSprite;
		a_Tab.normalSprite = m_NormalSprite;
		a_Tab.hoverSprite = m_HoverSprite;
		a_Tab.pressedSprite = m_HitSprite;
	}
	
	/// <summary>
	/// Each of the four Highlight methods selects one tab and unselects the other three. Only this
	/// one sets m_bFriendsTabHighlighted to true.
	/// </summary>
	public void HighlightFriendsTab()
	{
		m_bFriendsTabHighlighted = true;
		HighlightSingleTab(m_FriendsTab);
		UnhighlightSingleTab(m_CouncilTab);
		UnhighlightSingleTab(m_AddFriendTab);
		UnhighlightSingleTab(m_RequestsTab);
	}
	
	public void HighlightCouncilTab()
	{
		m_bFriendsTabHighlighted = false;
		UnhighlightSingleTab(m_FriendsTab);
		HighlightSingleTab(m_CouncilTab);
		UnhighlightSingleTab(m_AddFriendTab);
		UnhighlightSingleTab(m_RequestsTab);
	}
	
	public void HighlightAddFriendTab()
	{
		m_bFriendsTabHighlighted = false;
		UnhighlightSingleTab(m_FriendsTab);
		UnhighlightSingleTab(m_CouncilTab);
		HighlightSingleTab(m_AddFriendTab);
		UnhighlightSingleTab(m_RequestsTab);
	}
	
	public void HighlightRequestsTab()
	{
		m_bFriendsTabHighlighted = false;
		UnhighlightSingleTab(m_FriendsTab);
		UnhighlightSingleTab(m_CouncilTab);
		UnhighlightSingleTab(m_AddFriendTab);
		HighlightSingleTab(m_RequestsTab);
	}
	
	/// <summary>
	/// The friends panel is shown only if the first page has already loaded; otherwise the loading
	/// frame stays up until GotFriendsList calls InitialiseFriendsList. The selected tab's label is
	/// opaque white and the others are dimmed to 0.7 alpha.
	/// </summary>
	public void InitialiseFriendsListUI()
	{
		HighlightFriendsTab();
		m_FriendsTabLabel.color = Color.white;
		m_CouncilTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_AddFriendsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_RequestsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_FriendsParent.SetActive(m_LoadedFriendsList);
		m_CouncilParent.SetActive(false);
		m_AddFriendParent.SetActive(false);
		m_RequestsParent.SetActive(false);
		m_LoadingFrame.SetActive(!m_LoadedFriendsList);
		AppMeasurementBinding.SpiritAnimals_Game_Friends_Online();
	}

	/// <summary>
	/// Whether or not the request succeeds, the result goes to GotFriendsList, which always clears
	/// the loading popup. A failure is treated as an empty list, passed in as null.
	/// </summary>
	private void OnGetFriendsListResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully got friends list!");
			Dictionary<string, object>[] friendsData = JALVIBEXServerManager.ParseGetFriendsListResponseDict(a_Response.m_ResponseDict);
			List<FriendProfileData> friends = JALVIBEXServerManager.DecipherFriendsList(friendsData);
			GotFriendsList(friends);
		}
		else
		{
			Debug.LogError("Error getting friends list. Error: " + a_Response.m_Error);
			GotFriendsList(null);
		}
	}
	
	/// <summary>
	/// When the request fails, GotEntireFriendsList gets null: the existing names are kept but the
	/// loaded flag is still set, so the council tab stops waiting.
	/// </summary>
	private void GetEntireFriendsListResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully got entire friends list!");
			Dictionary<string, object>[] friendsData = JALVIBEXServerManager.ParseGetFriendsListResponseDict(a_Response.m_ResponseDict);
			List<FriendProfileData> friends = JALVIBEXServerManager.DecipherFriendsList(friendsData);
			GotEntireFriendsList(friends);
		}
		else
		{
			Debug.LogError("Error getting friends list. Error: " + a_Response.m_Error);
			GotEntireFriendsList(null);
		}
	}
	
	public void GotEntireFriendsList(List<FriendProfileData> a_Friends)
	{
		if (a_Friends != null)
		{
			m_AllFriendNames.Clear();
			for (int a = 0; a < a_Friends.Count; a++)
			{
				m_AllFriendNames.Add(a_Friends[a].m_UserName);
			}
		}
		m_GotEntireFriendsList = true;
	}

	/// <summary>
	/// Null input becomes an empty list. For example, an empty result sets the page label to "0"
	/// and shows the no-friends label. Otherwise the label shows m_CurrentPage next to
	/// FriendsListGUI.MaxPages.
	/// </summary>
	public void GotFriendsList(List<FriendProfileData> a_Friends)
	{
		m_LoadingPopup.gameObject.SetActive(false);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
		m_LoadedFriendsList = true;
		m_FriendsData = (a_Friends != null) ? a_Friends : new List<FriendProfileData>();
		m_CurrentPageNumber.text = m_CurrentPage.ToString();
		if (a_Friends == null || a_Friends.Count == 0)
		{
			m_CurrentPageNumber.text = "0";
		}
		m_MaxPageNumbers.text = FriendsListGUI.MaxPages.ToString();
		// For example, with 3 friends online the tab reads "Your Friends" then "(3 Online)" on a
		// second line.
		m_FriendsTabLabel.text = "Your Friends\n(" + m_NumberOnlineFriends.ToString() + " Online)";
		InitialiseFriendsList(m_FriendsData);
	}

	/// <summary>
	/// The list is sorted in place, so m_FriendsData ends up in display order.
	/// </summary>
	private void InitialiseFriendsList(List<FriendProfileData> a_FriendsData)
	{
		ClearFriendsList();
		if (a_FriendsData != null && a_FriendsData.Count > 0)
		{
			// Online friends come before offline ones, and within each group a larger
			// m_LastActionAt comes first. For example, online A (last action 5), offline B (last
			// action 9) and online C (last action 7) sort as C, A, B. Equal online state and equal
			// m_LastActionAt compare as 0.
			a_FriendsData.Sort(delegate(FriendProfileData p1, FriendProfileData p2)
			{
				if (p1.m_Online != p2.m_Online)
				{
					if (p1.m_Online)
					{
						return -1;
					}
					return 1;
				}
				else
				{
					if (p1.m_LastActionAt != p2.m_LastActionAt)
					{
						return (!(p1.m_LastActionAt > p2.m_LastActionAt)) ? 1 : -1;
					}
					return 0;
				}
			});
			for (int a = 0; a < a_FriendsData.Count; a++)
			{
				m_FriendBoxSpawns.Add(InstantiateFriendBox(a_FriendsData[a]));
			}
			m_NoFriendsLabel.gameObject.SetActive(false);
		}
		else
		{
			m_NoFriendsLabel.gameObject.SetActive(true);
		}
		// The panel is shown even when the list is empty so the no-friends label can be seen; the
		// grid is repositioned after the boxes are added and the scroll is reset to the top.
		m_FriendsParent.SetActive(true);
		m_FriendsGrid.Reposition();
		m_FriendsDraggable.ResetPosition();
		m_LoadingFrame.SetActive(false);
	}

	private void OnGetFriendRequestsResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully got friend requests!");
			// A parsing exception in DecipherRequestsList is caught and logged. The boxes added
			// before the exception stay, and m_LoadedRequestsList stays false, so the requests tab
			// keeps showing the loading frame.
			try
			{
				Dictionary<string, object>[] requests = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
				DecipherRequestsList(requests);
				return;
			}
			catch (Exception ex)
			{
				Debug.LogError("An error occured while parsing friends requests response dictionary. Exception: " + ex.Message);
				return;
			}
		}
		Debug.LogError("An error occured while getting friend requests. Error: " + a_Response.m_Error);
	}

	private IEnumerator DelayedResetPosition()
	{
		yield return null;
		m_FriendsDraggable.ResetPosition();
		yield break;
	}

	/// <summary>
	/// Setting transform.parent keeps the world transform, so the local position and scale are
	/// reset afterwards; the grid then sets the real position when it is repositioned.
	/// </summary>
	private SingleFriendBox InstantiateFriendBox(FriendProfileData a_Profile)
	{
		SingleFriendBox singleFriendBox = Instantiate(m_FriendBoxPrefab);
		singleFriendBox.InitialiseFriendBox(a_Profile, null);
		singleFriendBox.transform.parent = m_FriendsGrid.transform;
		singleFriendBox.transform.localPosition = Vector3.zero;
		singleFriendBox.transform.localScale = Vector3.one;
		return singleFriendBox;
	}

	/// <summary>
	/// The page changes only within 1 to FriendsListGUI.MaxPages. The old boxes are destroyed and
	/// the panel is swapped for the loading frame until OnGetFriendsListResponse rebuilds the page.
	/// </summary>
	private void NextPage()
	{
		if (m_CurrentPage < FriendsListGUI.MaxPages)
		{
			ClearFriendsList();
			m_CurrentPage++;
			JALVIBEXServerManager.GetFriendsList(m_CurrentPage, OnGetFriendsListResponse, 20);
			m_LoadingFrame.SetActive(true);
			m_NoFriendsLabel.gameObject.SetActive(false);
			m_FriendsParent.SetActive(false);
		}
	}

	private void PreviousPage()
	{
		if (m_CurrentPage > 1)
		{
			ClearFriendsList();
			m_CurrentPage--;
			JALVIBEXServerManager.GetFriendsList(m_CurrentPage, OnGetFriendsListResponse, 20);
			m_LoadingFrame.SetActive(true);
			m_NoFriendsLabel.gameObject.SetActive(false);
			m_FriendsParent.SetActive(false);
		}
	}

	private void ClearFriendsList()
	{
		for (int a = 0; a < m_FriendBoxSpawns.Count; a++)
		{
			Destroy(m_FriendBoxSpawns[a].gameObject);
		}
		m_FriendBoxSpawns.Clear();
	}

	public void FriendSelected(FriendProfileData a_Profile)
	{
	}

	/// <summary>
	/// Both handlers are removed so the shared popup does not call this code again for some other
	/// prompt. Accepting also hides the whole window.
	/// </summary>
	private void OnPopupAccepted()
	{
		m_SimplePopup.OnAcceptButtonClicked -= OnPopupAccepted;
		m_SimplePopup.OnCancelButtonClicked -= OnPopupCancelled;
		AppMeasurementBinding.SpiritAnimals_MultiplayerLobby_InvitedFriend();
		gameObject.SetActive(false);
	}

	private void OnPopupCancelled()
	{
		m_SimplePopup.OnAcceptButtonClicked -= OnPopupAccepted;
		m_SimplePopup.OnCancelButtonClicked -= OnPopupCancelled;
		m_CurrentFriendData = null;
	}

	/// <summary>
	/// Choosing the council tab again while its label is already white does nothing, so the member
	/// list is not rebuilt. Any other tab change dims this label again, which lets the next click
	/// rebuild it.
	/// </summary>
	public void InitialiseCouncilMembersUI()
	{
		if (m_CouncilTabLabel.color != Color.white)
		{
			HighlightCouncilTab();
			m_FriendsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
			m_CouncilTabLabel.color = Color.white;
			m_AddFriendsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
			m_RequestsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
			m_FriendsParent.SetActive(false);
			m_CouncilParent.SetActive(false);
			m_AddFriendParent.SetActive(false);
			m_RequestsParent.SetActive(false);
			m_LoadingFrame.SetActive(true);
			StartCoroutine(InitialiseMembersList());
			AppMeasurementBinding.SpiritAnimals_Game_Friends_CouncilMembers();
		}
	}

	/// <summary>
	/// Waits one frame at a time until the large friends request has replied, whether it succeeded
	/// or failed, and only then builds the member boxes.
	/// </summary>
	private IEnumerator InitialiseMembersList()
	{
		while (!m_GotEntireFriendsList)
		{
			yield return null;
		}
		m_LoadingFrame.SetActive(false);
		m_CouncilParent.SetActive(true);
		if (m_MembersBoxSpawns != null)
		{
			for (int i = 0; i < m_MembersBoxSpawns.Count; i++)
			{
				// DestroyImmediate removes the old boxes at once, so the Reposition below only
				// lays out the new ones.
				DestroyImmediate(m_MembersBoxSpawns[i].gameObject);
			}
			m_MembersBoxSpawns.Clear();
		}
		List<PlayerCombatant> players = MultiplayerPhotonManager.Instance.m_PlayerCombatants;
		// A count above one means there is at least one combatant besides the local player, who is
		// skipped in the loop.
		if (players.Count > 1)
		{
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i] != PlayerCombatant.m_Instance)
				{
					m_MembersBoxSpawns.Add(InstantiateMemberBox(players[i]));
				}
			}
			m_NoMembersLabel.gameObject.SetActive(false);
		}
		else
		{
			m_NoMembersLabel.gameObject.SetActive(true);
		}
		m_CouncilParent.SetActive(true);
		m_CouncilGrid.Reposition();
		m_CouncilDraggable.ResetPosition();
		m_LoadingFrame.SetActive(false);
	}

	private SingleMemberBox InstantiateMemberBox(PlayerCombatant a_Player)
	{
		SingleMemberBox singleMemberBox = Instantiate(m_MemberBoxPrefab);
		singleMemberBox.InitialiseMemberBox(this, a_Player);
		singleMemberBox.transform.parent = m_CouncilGrid.transform;
		singleMemberBox.transform.localPosition = Vector3.zero;
		singleMemberBox.transform.localScale = Vector3.one;
		return singleMemberBox;
	}

	/// <summary>
	/// Sends one request per account name per throttle window. Once a name is in the static
	/// dictionary, more calls return early until UpdateFriendRequestData removes it. The name stays
	/// marked whether the server accepts or rejects the request.
	/// </summary>
	public void AddMemberFriend(SingleMemberBox a_Box)
	{
		// If we have sent a friend request before, wait a certain amount of time before trying again.
		if( FriendRequestSentThisLogin(a_Box.m_Player.PlayerProfile.m_AccountName) == true )
		{
			return;
		}

		// Mark in our dictionary that we have sent a friend request to this user.
		ms_dictFriendRequestsSent.Add(a_Box.m_Player.PlayerProfile.m_AccountName, 0f);

		m_NextMemberBox = a_Box;
		JALVIBEXServerManager.AddAsFriend(a_Box.m_Player.PlayerProfile.m_AccountName, AddMemberFriendResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending Add Friend Request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Add();
		m_NextMemberBox.RefreshButton();
	}
		
	/// <summary>
	/// Returns true only for a non-empty name that is still in the throttle dictionary, meaning a
	/// request was sent to it and has not yet aged past m_fFriendRequestReattemptMinWait. The count
	/// check is only a shortcut before the key lookup.
	/// </summary>
	public static bool FriendRequestSentThisLogin(string a_strAccountName)
	{
		if( string.IsNullOrEmpty( a_strAccountName ) == true ) return false;
		if( ms_dictFriendRequestsSent.Count <= 0 ) return false;
		if( ms_dictFriendRequestsSent.ContainsKey( a_strAccountName ) == false ) return false;
	
		return true;
	}

	/// <summary>
	/// On failure the error popup is shown, but m_PlayerIsFriend is left as it was.
	/// </summary>
	private void AddMemberFriendResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully added friend!");
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			m_NextMemberBox.RefreshButton();
			m_NextMemberBox.m_PlayerIsFriend = true;
		}
		else
		{
			Debug.LogError("Cannot add friend. Error: " + a_Response.m_Error);
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			SingleButtonPopup.Instance.InitPopup("Error", "Error sending friend request. Account name may not exist, may already be a friend or you may not be able to invite them.", "Okay");
		}
	}

	/// <summary>
	/// The handlers added here are removed by whichever of DoBlockMember or CancelBlockMember runs.
	/// That keeps later uses of m_SimplePopup from starting this block again.
	/// </summary>
	public void BlockMember(SingleMemberBox a_Box)
	{
		m_NextMemberBox = a_Box;
		m_SimplePopup.OnAcceptButtonClicked += DoBlockMember;
		m_SimplePopup.OnCancelButtonClicked += CancelBlockMember;
		m_SimplePopup.InitPopup("Block Player", "Are you sure you want to block [93bb6a]" + a_Box.m_Player.PlayerProfile.m_AccountName + "[-]?", "Block", "Cancel");
	}

	private void DoBlockMember()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoBlockMember;
		m_SimplePopup.OnCancelButtonClicked -= CancelBlockMember;
		// Blocking goes by user id, while the confirmation text shows the account name.
		JALVIBEXServerManager.BlockUser(m_NextMemberBox.m_Player.PlayerProfile.m_UserId, OnBlockUserResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending block user request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Block();
	}

	private void CancelBlockMember()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoBlockMember;
		m_SimplePopup.OnCancelButtonClicked -= CancelBlockMember;
	}

	private void OnBlockUserResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			// The block is also recorded locally in the chat manager's list, with the current
			// time. OnEnable then reloads the friends and requests lists.
			ChatBoxManager.Instance.BlockedProfiles.Add(new BlockInfo(m_NextMemberBox.m_Player.PlayerProfile.m_UserId, DateTime.Now));
			m_NextMemberBox.m_BlockButtonLabel.text = "Unblock";
			m_NextMemberBox.m_PlayerIsBlocked = true;
			OnEnable();
		}
		else
		{
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			SingleButtonPopup.Instance.InitPopup("Error", "Couldn't block user for some reason. Please try again later.", "Okay");
			Debug.LogError("Couldn't block user. Error: " + a_Response.m_Error);
		}
	}

	public void UnBlockUser(SingleMemberBox a_Box)
	{
		m_NextMemberBox = a_Box;
		JALVIBEXServerManager.UnBlockUser(a_Box.m_Player.PlayerProfile.m_UserId, OnUnblockuserResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending unblock user request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Unblock();
	}

	private void OnUnblockuserResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			// Removes the user from the chat manager's block list before reloading through
			// OnEnable.
			ChatBoxManager.Instance.RemoveBlockedPlayerFromList(m_NextMemberBox.m_Player.PlayerProfile.m_UserId);
			m_NextMemberBox.m_BlockButtonLabel.text = "Block";
			m_NextMemberBox.m_PlayerIsBlocked = false;
			OnEnable();
		}
		else
		{
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			SingleButtonPopup.Instance.InitPopup("Error", "Couldn't unblock user for some reason. Please try again later.", "Okay");
			Debug.LogError("Couldn't unblock user. Error: " + a_Response.m_Error);
		}
	}

	public void RemoveFriend(SingleMemberBox a_Box)
	{
		m_NextMemberBox = a_Box;
		m_SimplePopup.OnAcceptButtonClicked += DoRemoveFriend;
		m_SimplePopup.OnCancelButtonClicked += RemoveFriendCancelled;
		m_SimplePopup.InitPopup("Remove as Friend", "Are you sure you want to remove [93bb6a]" + a_Box.m_Player.PlayerProfile.m_AccountName + "[-] as your friend?", "Remove", "Cancel");
	}

	private void DoRemoveFriend()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoRemoveFriend;
		m_SimplePopup.OnCancelButtonClicked -= RemoveFriendCancelled;
		JALVIBEXServerManager.RemoveFriend(m_NextMemberBox.m_Player.PlayerProfile.m_UserId, OnRemoveFriendResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending Remove Friend Request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Remove();
	}

	private void RemoveFriendCancelled()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoRemoveFriend;
		m_SimplePopup.OnCancelButtonClicked -= RemoveFriendCancelled;
	}

	private void OnRemoveFriendResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully removed friend!");
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			m_NextMemberBox.RefreshButton();
			m_NextMemberBox.m_PlayerIsFriend = false;
			OnEnable();
		}
		else
		{
			Debug.LogError("Error removing friend. Error: " + a_Response.m_Error);
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			SingleButtonPopup.Instance.InitPopup("Error", "Error sending remove friend request. Please try again later.", "Okay");
		}
	}

	/// <summary>
	/// The account name is read from the box's label, not from the player profile. The report
	/// button is hidden, and the name is recorded once so ReportedThisPlayer can answer later.
	/// </summary>
	public void ReportMember(SingleMemberBox a_Box)
	{
		string accountName = a_Box.m_FriendAccountName.text;
		a_Box.m_ReportButton.SetActive(false);
		if (!m_ReportedPlayers.Contains(accountName))
		{
			m_ReportedPlayers.Add(accountName);
		}
		AppMeasurementBinding.SpiritAnimals_Friends_Report();
		if (ChatMP.Instance != null)
		{
			ChatMP.Instance.ReportMessage(accountName, "Reported from Friends Menu", null);
		}
	}

	/// <summary>
	/// Creates the list if it is missing, so a call on a null list returns false instead of
	/// throwing.
	/// </summary>
	public bool ReportedThisPlayer(string a_AccountName)
	{
		if (m_ReportedPlayers != null)
		{
			return m_ReportedPlayers.Contains(a_AccountName);
		}
		m_ReportedPlayers = new List<string>();
		return false;
	}

	public void InitialiseAddFriendUI()
	{
		HighlightAddFriendTab();
		m_FriendsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_CouncilTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_AddFriendsTabLabel.color = Color.white;
		m_RequestsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_FriendsParent.SetActive(false);
		m_CouncilParent.SetActive(false);
		m_AddFriendParent.SetActive(true);
		m_RequestsParent.SetActive(false);
		m_LoadingFrame.SetActive(false);
		m_InformationLabel.gameObject.SetActive(false);
		AppMeasurementBinding.SpiritAnimals_Game_Friends_AddFriend();
	}

	/// <summary>
	/// Sends the raw text from the input field as the account name. This path does not use the
	/// council-tab throttle dictionary.
	/// </summary>
	public void AddFriend()
	{
		JALVIBEXServerManager.AddAsFriend(m_Input.text, OnAddFriendResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending Add Friend Request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Add();
	}

	/// <summary>
	/// Results are shown inline in the information label (white for success, red for failure); the
	/// input is cleared only on success.
	/// </summary>
	private void OnAddFriendResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully added friend!");
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			m_InformationLabel.text = "Friend Request successfully sent!";
			m_InformationLabel.color = Color.white;
			m_InformationLabel.gameObject.SetActive(true);
			m_Input.ClearInput();
		}
		else
		{
			Debug.LogError("Error addign friend: " + a_Response.m_Error);
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			m_InformationLabel.text = "Error sending friend request. Account name may not exist, may already be a friend or you may not be able to invite them.";
			m_InformationLabel.color = Color.red;
			m_InformationLabel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// As on the friends tab, the panel is shown only if the requests reply has arrived; otherwise
	/// the loading frame waits for DecipherRequestsList.
	/// </summary>
	public void InitialiseRequestsUI()
	{
		HighlightRequestsTab();
		m_FriendsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_CouncilTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_AddFriendsTabLabel.color = new Color(1f, 1f, 1f, 0.7f);
		m_RequestsTabLabel.color = Color.white;
		m_FriendsParent.SetActive(false);
		m_CouncilParent.SetActive(false);
		m_AddFriendParent.SetActive(false);
		m_RequestsParent.SetActive(m_LoadedRequestsList);
		m_LoadingFrame.SetActive(!m_LoadedRequestsList);
		AppMeasurementBinding.SpiritAnimals_Game_Friends_Requests();
	}

	/// <summary>
	/// Always replaces requestsList, but adds boxes without clearing old ones, so OnEnable clears
	/// them first through ClearRequestBoxes. A null array leaves the list empty and the loaded flag
	/// unset, and still raises FriendRequestsReceived.
	/// </summary>
	public void DecipherRequestsList(Dictionary<string, object>[] a_Requests)
	{
		requestsList = new List<FriendRequestInfo>();
		if (a_Requests != null)
		{
			foreach (Dictionary<string, object> dictionary in a_Requests)
			{
				FriendRequestInfo friendRequestInfo = new FriendRequestInfo();
				// Missing ids default to -1. A missing created_at defaults to an empty string,
				// which makes DateTime.Parse throw. That exception goes up to the try/catch in
				// OnGetFriendRequestsResponse.
				friendRequestInfo.m_RequestId = DatabaseBaseObject.GetValueFromDict(dictionary, "id", -1);
				friendRequestInfo.m_InvitedByUserId = DatabaseBaseObject.GetValueFromDict(dictionary, "invited_by_user_id", -1);
				string createdAt = DatabaseBaseObject.GetValueFromDict(dictionary, "created_at", string.Empty);
				friendRequestInfo.m_CreatedAt = DateTime.Parse(createdAt);
				friendRequestInfo.m_InvitedByUserName = DatabaseBaseObject.GetValueFromDict<string>(dictionary, "username", null);
				requestsList.Add(friendRequestInfo);
			}
			m_NoRequestsLabel.gameObject.SetActive(requestsList.Count == 0);
			// For example, 3 requests give "Requests (3)", and 0 requests give just "Requests".
			m_RequestsTabLabel.text = "Requests" + ((requestsList.Count <= 0) ? string.Empty : (" (" + requestsList.Count + ")"));
			for (int j = 0; j < requestsList.Count; j++)
			{
				m_RequestBoxSpawns.Add(InstantiateRequestBox(requestsList[j]));
			}
			m_RequestsGrid.Reposition();
			m_RequestsDraggable.ResetPosition();
			// The requests panel is opened only when no other panel is showing and the friends tab
			// is not selected, so a reply arriving while the user is on another tab does not take
			// over the window.
			if (!m_FriendsParent.activeSelf && !m_AddFriendParent.activeSelf && !m_CouncilParent.activeSelf)
			{
				m_LoadingFrame.SetActive(false);
				m_RequestsParent.SetActive(true && !m_bFriendsTabHighlighted);
			}
			m_LoadedRequestsList = true;
		}
		OnFriendRequestsReceived();
	}

	private SingleRequestBox InstantiateRequestBox(FriendRequestInfo a_Info)
	{
		SingleRequestBox singleRequestBox = Instantiate(m_RequestBoxPrefab);
		singleRequestBox.InitialiseRequestBox(this, a_Info);
		singleRequestBox.transform.parent = m_RequestsGrid.transform;
		singleRequestBox.transform.localPosition = Vector3.zero;
		singleRequestBox.transform.localScale = Vector3.one;
		// Asks the grid to lay itself out again on its next update, as well as the explicit
		// Reposition that follows the loop in DecipherRequestsList.
		m_RequestsGrid.repositionNow = true;
		return singleRequestBox;
	}

	private void ClearRequestBoxes()
	{
		if (m_RequestBoxSpawns != null)
		{
			for (int i = 0; i < m_RequestBoxSpawns.Count; i++)
			{
				DestroyImmediate(m_RequestBoxSpawns[i].gameObject);
			}
			m_RequestBoxSpawns.Clear();
		}
	}

	/// <summary>
	/// m_NextRequestId lets the reply handler remove the matching box before OnEnable reloads the
	/// lists.
	/// </summary>
	public void AcceptFriendRequest(int a_RequestId)
	{
		m_NextRequestId = a_RequestId;
		JALVIBEXServerManager.AcceptFriendInvitation(a_RequestId, OnAcceptFriendRequestResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending acceptance of friend request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Accept();
	}

	private void OnAcceptFriendRequestResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Accept friend request successful!");
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			RemoveLastRequest();
			OnEnable();
		}
		else
		{
			Debug.LogError("Error accepting friend request. Error: " + a_Response.m_Error);
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			Debug.LogError("Failed accepting request for some reason...");
			SingleButtonPopup.Instance.InitPopup("Error", "Couldn't accept friend request for some reason. Please try again later.", "Okay");
		}
	}

	public void RejectFriendRequest(int a_RequestId)
	{
		m_NextRequestId = a_RequestId;
		JALVIBEXServerManager.RejectFriendInvitation(a_RequestId, OnDeclineRequestResponse);
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending rejection of friend request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Remove();
	}

	private void OnDeclineRequestResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully declined friend request");
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			RemoveLastRequest();
			OnEnable();
		}
		else
		{
			Debug.LogError("Couldn't decline friend request. Error: " + a_Response.m_Error);
			CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
			m_LoadingPopup.gameObject.SetActive(false);
			Debug.LogError("Failed rejecting request for some reason...");
			SingleButtonPopup.Instance.InitPopup("Error", "Couldn't reject friend request for some reason. Please try again later.", "Okay");
		}
	}

	/// <summary>
	/// Saves both ids for DoBlockUser. The confirmation text shows the numeric user id.
	/// </summary>
	public void BlockUser(int a_UserId, int a_RequestId)
	{
		m_NextRequestId = a_RequestId;
		m_NextRequestUserId = a_UserId;
		m_SimplePopup.OnAcceptButtonClicked += DoBlockUser;
		m_SimplePopup.OnCancelButtonClicked += BlockUserCancelled;
		m_SimplePopup.InitPopup("Block Player", "Are you sure you want to block [93bb6a]" + a_UserId + "[-]?", "Block", "Cancel");
	}

	private void DoBlockUser()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoBlockUser;
		m_SimplePopup.OnCancelButtonClicked -= BlockUserCancelled;
		// The lambda sends success to OnBlockRequestSuccess and failure to OnBlockRequestFailed.
		// The response dictionary passed on success is not read there.
		JALVIBEXServerManager.BlockUser(m_NextRequestUserId, delegate(bool a_Success, ServerResponse a_Response)
		{
			if (a_Success)
			{
				OnBlockRequestSuccess(a_Response.m_ResponseDict);
			}
			else
			{
				OnBlockRequestFailed(true);
			}
		});
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(true);
		m_LoadingPopup.Initialise("Loading", "Sending block user request...");
		AppMeasurementBinding.SpiritAnimals_Friends_Block();
	}

	private void BlockUserCancelled()
	{
		m_SimplePopup.OnAcceptButtonClicked -= DoBlockUser;
		m_SimplePopup.OnCancelButtonClicked -= BlockUserCancelled;
	}

	private void OnBlockRequestSuccess(Dictionary<string, object> a_Dict)
	{
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
		m_LoadingPopup.gameObject.SetActive(false);
		ChatBoxManager.Instance.BlockedProfiles.Add(new BlockInfo(m_NextRequestUserId, DateTime.Now));
		RemoveLastRequest();
		OnEnable();
	}

	private void OnBlockRequestFailed(bool a_Failed)
	{
		CourtyardLobbyManager.Instance.SetDontHideLoadingPopup(false);
		m_LoadingPopup.gameObject.SetActive(false);
		Debug.LogError("Failed block request for some reason...");
		SingleButtonPopup.Instance.InitPopup("Error", "Couldn't block user for some reason. Please try again later.", "Okay");
	}

	/// <summary>
	/// Destroys only the first box whose request id matches m_NextRequestId. If none matches,
	/// nothing changes.
	/// </summary>
	private void RemoveLastRequest()
	{
		for (int i = 0; i < m_RequestBoxSpawns.Count; i++)
		{
			if (m_RequestBoxSpawns[i].m_RequestInfo.m_RequestId == m_NextRequestId)
			{
				DestroyImmediate(m_RequestBoxSpawns[i].gameObject);
				m_RequestBoxSpawns.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Time builds up from scrTimeKeeper's delta. Each time it reaches the interval, one interval
	/// is subtracted, keeping the remainder, and every entry ages by a full interval, however
	/// recently it was added. With the defaults of 30 and 300, an entry reads 300 after ten passes,
	/// is not yet over the limit, and is removed on the eleventh, at 330.
	/// </summary>
	private void UpdateFriendRequestData()
	{
		m_fRequestUpdateTickTimer += scrTimeKeeper.Instance.f_deltaTime;
		if( m_fRequestUpdateTickTimer >= m_fRequestUpdateTickInterval )
		{
			m_fRequestUpdateTickTimer -= m_fRequestUpdateTickInterval;
			if( ms_dictFriendRequestsSent.Count <= 0 ) return;

			// Update our friend request data. Check for friend request names that need removing from our dictionary.
			List<string> lStringsToRemove = new List<string>();

			// Check through each name.
			List<string> lstrKeys = new List<string>(ms_dictFriendRequestsSent.Keys);
			// The keys are copied first because removing entries from the dictionary while going
			// through its keys directly would throw. Removal happens afterwards in a separate
			// loop.
			if (lstrKeys.Count > 0)
			{
				for (int i = 0; i < lstrKeys.Count; i++)
				{
					ms_dictFriendRequestsSent[lstrKeys[i]] += m_fRequestUpdateTickInterval;
					if( ms_dictFriendRequestsSent[lstrKeys[i]] > m_fFriendRequestReattemptMinWait )
					{
						lStringsToRemove.Add( lstrKeys[i] );
					}
				}

			}


			// Remove any names is necessary
			if( lStringsToRemove.Count > 0 )
			{
				for( int i = 0; i < lStringsToRemove.Count; i++ )
				{
					ms_dictFriendRequestsSent.Remove( lStringsToRemove[i] );
				}
			}
		}
	}
		
	/// <summary>
	/// Update runs only while this component is enabled and active, so the static throttle entries
	/// age only while some instance of the window is open.
	/// </summary>
	private void Update()
	{
		UpdateFriendRequestData();
	}
}
