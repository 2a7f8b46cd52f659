/*
 * Drives one quest entry in a scrollable quest list. InitQuest fills the entry's labels and stores
 * the quest and the shared popup. OnClick opens a two-choice gold-or-token popup for Tier4 quests,
 * or a single-cost popup for other tiers. The popup buttons call back into the handlers here,
 * which check for a full inventory and, for guest accounts at level 40 or above, show a one-time
 * sign-up prompt before DoQuest. DoQuest starts a coroutine that shows a loading screen, switches
 * Photon to offline mode and hands the quest and its chosen cost to QuestMasterGUI.
 */
using UnityEngine;
using System.Collections;

public class QuestGUI : MonoBehaviour
{
	public UILabel m_QuestDescription;
	public UILabel m_QuestReward;
	public UILabel m_QuestTitle;
	public UITexture m_QuestTexture;
	public Tier4PopupDisplay m_2ChoicePopup;

	/// <summary>
	/// Shared popup handed in by InitQuest; used by every non-Tier4 click and by the
	/// not-enough-coins branches of the two-choice handlers.
	/// </summary>
	private PopupDisplay m_PopupDisplay; //used for merc missions (and maybe other things)

	private DatabaseQuest m_Quest;

	/// <summary>
	/// Keeps the a_QuestCost text so the Tier5 branch of OnClick can reuse it as the popup's reward
	/// text.
	/// </summary>
	private string m_QuestCost;

	/// <summary>
	/// A zero cost means the quest costs nothing in that currency. DoQuestDelayed overwrites the
	/// cost that was not chosen with zero.
	/// </summary>
	public int m_CostMonies;
	public int m_CostTokens;

	public SimplePopupDisplay m_FullInventPopup;

	private QuestSeries m_QuestSeries = QuestSeries.Series1;

	/// <summary>
	/// Recomputed on every Tier4 click and read later by DoPayWithGold and DoPayWithTokens.
	/// </summary>
	private bool m_AffordGold    = true;
	private bool m_AffordTokens  = true;
	/// <summary>
	/// Decides which of the two costs DoQuestDelayed keeps; only DoPayWithGold and DoPayWithTokens
	/// change it.
	/// </summary>
	private bool m_PayWithGold   = true;

	private readonly static string REGISTER_GUEST_ACCOUNT_POPUP_OVERRIDE_TEXT = "You need to sign up for an account to advance beyond level " + 40.ToString() + ". To advance level, play and chat with friends, and play new game modes, tap Sign Up now!";
	/// <summary>
	/// Static, so it is shared by every quest entry: the guest prompt appears at most once until
	/// ResetFlag_HasShownGuestMaxLevelPopupThisLogin clears it.
	/// </summary>
	private static bool m_HasShownGuestMaxLevelPopupThisLogin = false;
	private static bool HasShownGuestMaxLevelPopupThisLogin
	{
		get { return m_HasShownGuestMaxLevelPopupThisLogin; }
	}
	public static void ResetFlag_HasShownGuestMaxLevelPopupThisLogin()
	{
		m_HasShownGuestMaxLevelPopupThisLogin = false;
	}

	/// <summary>
	/// Must run before OnClick, which reads m_Quest and m_PopupDisplay. A null texture leaves the
	/// texture already on m_QuestTexture unchanged.
	/// </summary>
	public void InitQuest(string a_QuestTitle, Texture a_QuestTexture, string a_QuestDescription,
		string a_QuestCost, QuestSeries a_QuestSeries, UIDraggablePanel a_DraggablePanel, DatabaseQuest a_Quest,
		PopupDisplay a_PopupDisplay)
	{
		m_QuestTitle.text = a_QuestTitle;
		if (a_QuestTexture != null)
		{
			m_QuestTexture.mainTexture = a_QuestTexture;
		}
		m_QuestDescription.text = a_QuestDescription;

		m_QuestReward.text = m_QuestCost = a_QuestCost;

		// A UIDragPanelContents component must exist on this GameObject; it ties this entry to the
		// list's draggable panel.
		this.GetComponent<UIDragPanelContents>().draggablePanel = a_DraggablePanel;
		m_Quest = a_Quest;

		m_QuestSeries = a_QuestSeries;

		m_PopupDisplay = a_PopupDisplay;
	}

	public void OnClick()
	{
		if (m_QuestSeries == QuestSeries.Series1)
		{
			QuickNavDialogueManager.instance.PlayQuestsQuestsSelectedVO();
		}


		if (m_Quest.GetActiveTier() == QuestTier.Tier4)
		{
			m_AffordGold   = true;
			m_AffordTokens = true;

			// A zero cost never marks a currency unaffordable. Example: a gold cost of 100 with 80
			// gold sets m_AffordGold to false and greys out the gold button.
			if ((m_CostMonies > 0) && (PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() < m_CostMonies))
			{
				m_AffordGold = false;
			}

			if((m_CostTokens > 0) && ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() < m_CostTokens))
			{
				m_AffordTokens = false;
			}

			if(!m_AffordGold)
			{
				m_2ChoicePopup.m_GoldGreyedSprite.gameObject.SetActive(true);
				// Half alpha dims the text of the unaffordable option.
				m_2ChoicePopup.m_ButtonText.color = new Color(1f, 1f, 1f, 0.5f);
			}
			else
			{
				m_2ChoicePopup.m_GoldGreyedSprite.gameObject.SetActive(false);
				m_2ChoicePopup.m_ButtonText.color = Color.white;
			}
			if(!m_AffordTokens)
			{
				m_2ChoicePopup.m_TokensGreyedSprite.gameObject.SetActive(true);
				m_2ChoicePopup.m_TokensButtonText.color = new Color(1f, 1f, 1f, 0.5f);
			}
			else
			{
				m_2ChoicePopup.m_TokensGreyedSprite.gameObject.SetActive(false);
				m_2ChoicePopup.m_TokensButtonText.color = Color.white;
			}

			string l_DifficultyStr = "Challenging";


			// These subscriptions are added on each click and removed again by DoPayWithGold,
			// DoPayWithTokens or OnCancelClicked.
			m_2ChoicePopup.OnAcceptButtonClicked += OnPayWithGold;
			m_2ChoicePopup.OnTokensButtonClicked += OnPayWithTokens;
			m_2ChoicePopup.OnCancelButtonClicked += OnCancelClicked;

			// The price uses NGUI colour tags: white when affordable, red when not. Example: costs
			// of 100 gold and 5 tokens with 50 gold gives "[FF2222]100[-]", then "or", then
			// "[FFFFFF]5[-]".
			m_2ChoicePopup.InitPopup( m_QuestTitle.text, m_QuestDescription.text, m_QuestTexture.mainTexture,
									  "Begin Quest (" + m_CostMonies + " Gold)", l_DifficultyStr,
				(m_AffordGold ? "[FFFFFF]" : "[FF2222]") + m_CostMonies.ToString() + "[-]"
				+ "\n[F0D500]or[-]      "
				+ (m_AffordTokens ? "[FFFFFF]" : "[FF2222]") + m_CostTokens.ToString() + "[-]");

			// Singular only for exactly one token: 1 gives "1 Token)", 3 gives "3 Tokens)".
			m_2ChoicePopup.SetTokensInfo("Begin Quest (" + m_CostTokens + (m_CostTokens == 1 ? " Token)" : " Tokens)"));
		}
		else
		{
			// Only one currency is tested. Gold is checked when its cost is above zero; tokens are
			// checked only when the gold cost is zero. Example: gold 0, tokens 3 and a balance of
			// 2 tokens means the quest can't be afforded.
			bool l_CanAfford = true;
			if (m_CostMonies > 0)
			{
				if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() < m_CostMonies)
				{
					l_CanAfford = false;
				}
			}
			else if (( m_CostTokens > 0 ) && ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() < m_CostTokens ))
			{
				l_CanAfford = false;
			}

			var l_Difficulty = string.Empty;
			var l_QuestReward = string.Empty;
			// Tier2 matches no branch, so its difficulty label stays empty.
			if (m_Quest.GetActiveTier() == QuestTier.Tier1)
			{
				l_Difficulty = "Casual";
			}
			else if (m_Quest.GetActiveTier() == QuestTier.Tier3)
			{
				l_Difficulty = "Normal";
			}
			else if (m_Quest.GetActiveTier() == QuestTier.Tier4)
			{
				l_Difficulty = "Challenging";
			}
			else if (m_Quest.GetActiveTier() == QuestTier.Tier5)
			{
				l_Difficulty = "Heroic";
				l_QuestReward = m_QuestCost;
			}

			

			if (l_CanAfford)
			{
				m_PopupDisplay.OnAcceptButtonClicked += OnAcceptClicked;
				m_PopupDisplay.OnCancelButtonClicked += OnCancelClicked;

				// "Free" needs both costs at zero, and a Tier5 quest already carries its reward
				// text. When both costs are set, gold wins, and the chosen amount is recorded in
				// DungeonStateManager.m_ThisQuestCost.
				if ((m_CostMonies == 0) && (m_CostTokens == 0) && ( l_QuestReward == string.Empty))
				{
					if (m_Quest.GetActiveTier() != QuestTier.Tier5)
					{
						l_QuestReward = "Free";
					}
				}
				else if (m_CostMonies > 0)
				{
					m_PopupDisplay.SetCoinIcon(true);
					l_QuestReward = m_CostMonies.ToString();
					DungeonStateManager.m_ThisQuestCost = m_CostMonies;
				}
				else if (m_CostTokens > 0)
				{
					m_PopupDisplay.SetCoinIcon(false);
					l_QuestReward = m_CostTokens.ToString();
					DungeonStateManager.m_ThisQuestCost = m_CostTokens;
				}

				m_PopupDisplay.InitPopup(m_QuestTitle.text, m_QuestDescription.text, m_QuestTexture.mainTexture, "Begin Quest", l_Difficulty, l_QuestReward);
				// Runs after InitPopup so the coin icon stays hidden for quests with no cost.
				if ((m_CostMonies == 0) && (m_CostTokens == 0))
				{
					m_PopupDisplay.m_CoinIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				var l_PopupText = string.Empty;

				int l_MyLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
				// The level is capped at 40 for the message. Example: level 45 shows as 40, so the
				// text asks for level 41.
				int l_MyDisplayedLevel = Mathf.Min(l_MyLevel, 40);

				if (m_Quest.GetActiveTier() == QuestTier.Tier1 || m_Quest.GetActiveTier() == QuestTier.Tier2 || m_Quest.GetActiveTier() == QuestTier.Tier3 || m_Quest.GetActiveTier() == QuestTier.Tier4)
				{
					m_PopupDisplay.InitNotEnoughCoins(true);
				}
				else if (m_Quest.GetActiveTier() == QuestTier.Tier5)
				{
					l_PopupText = "Sorry, you need to be level " + (l_MyDisplayedLevel + 1).ToString() + " to unlock this quest";
					// No begin button: the popup only tells why the quest can't be taken.
					m_PopupDisplay.InitPopup(m_QuestTitle.text, l_PopupText, m_QuestTexture.mainTexture, string.Empty, l_Difficulty);
				}
			}
		}
	}

	public void OnAcceptClicked()
	{
		m_PopupDisplay.OnAcceptButtonClicked -= OnAcceptClicked;
		m_PopupDisplay.OnCancelButtonClicked -= OnCancelClicked;

		string l_InventoryTab = string.Empty;

		// An empty tab name is passed. If the inventory is full, accepting the warning continues
		// to the guest check; cancelling ends the flow.
		if(adv_InventoryManager.m_InventManager.IsFull(l_InventoryTab)) //IsFull() looks at ALL inventory to determine this.
		{
			m_FullInventPopup.gameObject.SetActive(true);
			m_FullInventPopup.OnAcceptButtonClicked += DoGuestAtMaxLevelCheck;
			m_FullInventPopup.OnCancelButtonClicked += OnCancelClicked;
		}
		else
		{
			DoGuestAtMaxLevelCheck();
		}

	}

	private void DoGuestAtMaxLevelCheck()
	{
		// Three conditions together: a guest account, the prompt not yet shown this login, and a
		// level of 40 or more. The flag is set before opening the prompt so it can't appear again.
		if (CorePersistent.Instance.IsGuestAccount && !HasShownGuestMaxLevelPopupThisLogin && PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetLevel() >= 40)
		{
			m_HasShownGuestMaxLevelPopupThisLogin = true;
			MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open(null, DoQuest, REGISTER_GUEST_ACCOUNT_POPUP_OVERRIDE_TEXT);
		}
		else
		{
			DoQuest();
		}
	}

	private void DoQuest()
	{
		StartCoroutine(DoQuestDelayed());
	}

	private IEnumerator DoQuestDelayed()
	{
		// The loading screen ID is kept so the same screen can be closed after the quest loads.
		int _LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);
		yield return null; //the loading screen won't show without this
		yield return null; //immediately tripping the loading screen from inside the quest sign trigger freezes unity, this does nothing except delays for a frame, but makes it work in game

		// The room is left only when one exists; after that the client disconnects and runs
		// offline for the quest.
		if (PhotonNetwork.room != null) //Sometimes we can come here with a null room.
		{
			PhotonNetwork.LeaveRoom();
		}

		PhotonNetwork.Disconnect();
		PhotonNetwork.offlineMode = true;

		// Zeroes the unchosen cost. Example: 100 gold and 5 tokens, paid with tokens, passes 0 and
		// 5 to LoadNewQuests.
		if (m_PayWithGold)
		{
			m_CostTokens = 0;
		}
		else
		{
			m_CostMonies = 0;
		}

		// Records the tier before the quests load.
		DifficultyControlManager.m_LastClickedTier = m_Quest.GetActiveTier();
		QuestMasterGUI.LoadNewQuests(m_Quest,m_CostMonies,m_CostTokens);
		LoadingScreen.NotifyLoadingComplete(_LoadingScreenID);
	}

	/// <summary>
	/// Removes every subscription this class makes on all three popups. Removing a delegate that
	/// was never added has no effect, so this is harmless from any path.
	/// </summary>
	public void OnCancelClicked()
	{
		m_PopupDisplay.OnAcceptButtonClicked -= OnAcceptClicked;
		m_PopupDisplay.OnCancelButtonClicked -= OnCancelClicked;

		if (m_2ChoicePopup != null)
		{
			m_2ChoicePopup.OnAcceptButtonClicked -= OnPayWithGold;
			m_2ChoicePopup.OnTokensButtonClicked -= OnPayWithTokens;
			m_2ChoicePopup.OnCancelButtonClicked -= OnCancelClicked;
		}

		// Either DoQuest (two-choice path) or DoGuestAtMaxLevelCheck (single-cost path) may be
		// subscribed, so both are removed.
		m_FullInventPopup.OnAcceptButtonClicked -= DoQuest;
		m_FullInventPopup.OnAcceptButtonClicked -= DoGuestAtMaxLevelCheck;
		m_FullInventPopup.OnCancelButtonClicked -= OnCancelClicked;
	}

	/// <summary>
	/// On this path the guest prompt comes before the inventory check, the reverse of the order
	/// OnAcceptClicked follows.
	/// </summary>
	public void OnPayWithGold()
	{
		if (CorePersistent.Instance.IsGuestAccount && !HasShownGuestMaxLevelPopupThisLogin && PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetLevel() >= 40)
		{
			m_HasShownGuestMaxLevelPopupThisLogin = true;
			MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open(null, DoPayWithGold, REGISTER_GUEST_ACCOUNT_POPUP_OVERRIDE_TEXT);
		}
		else
		{
			DoPayWithGold();
		}
	}

	/// <summary>
	/// Drops the two-choice button subscriptions and records the gold cost before branching on
	/// affordability and inventory.
	/// </summary>
	private void DoPayWithGold()
	{
		m_PayWithGold = true;
		m_2ChoicePopup.OnAcceptButtonClicked -= OnPayWithGold;
		m_2ChoicePopup.OnTokensButtonClicked -= OnPayWithTokens;

		DungeonStateManager.m_ThisQuestCost = m_CostMonies;

		// Affordable with a full inventory shows the warning, which leads straight to DoQuest.
		// Unaffordable shows the not-enough-coins popup. Otherwise the quest starts at once.
		if (m_AffordGold && adv_InventoryManager.m_InventManager.IsFull(string.Empty)) //Isfull looks across all inventory to determine this
		{
			m_FullInventPopup.gameObject.SetActive(true);
			m_FullInventPopup.OnAcceptButtonClicked += DoQuest;
			m_FullInventPopup.OnCancelButtonClicked += OnCancelClicked;
		}
		else if (!m_AffordGold)
		{
			m_PopupDisplay.InitNotEnoughCoins(true);
		}
		else
		{
			DoQuest();
		}
	}

	public void OnPayWithTokens()
	{
		if (CorePersistent.Instance.IsGuestAccount && !HasShownGuestMaxLevelPopupThisLogin && PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetLevel() >= 40)
		{
			m_HasShownGuestMaxLevelPopupThisLogin = true;
			MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open(null, DoPayWithTokens, REGISTER_GUEST_ACCOUNT_POPUP_OVERRIDE_TEXT);
		}
		else
		{
			DoPayWithTokens();
		}
	}

	/// <summary>
	/// Mirror of DoPayWithGold for tokens; it records m_CostTokens as the quest cost and passes
	/// false to InitNotEnoughCoins.
	/// </summary>
	private void DoPayWithTokens()
	{
		m_PayWithGold = false;
		m_2ChoicePopup.OnAcceptButtonClicked -= OnPayWithGold;
		m_2ChoicePopup.OnTokensButtonClicked -= OnPayWithTokens;

		DungeonStateManager.m_ThisQuestCost = m_CostTokens;

		if (m_AffordTokens && adv_InventoryManager.m_InventManager.IsFull(string.Empty)) //Isfull looks across all inventory to determine this
		{
			m_FullInventPopup.gameObject.SetActive(true);
			m_FullInventPopup.OnAcceptButtonClicked += DoQuest;
			m_FullInventPopup.OnCancelButtonClicked += OnCancelClicked;
		}
		else if (!m_AffordTokens)
		{
			m_PopupDisplay.InitNotEnoughCoins(false);
		}

		else
		{
			DoQuest();
		}
	}
}
