/*
 * Runs the multiplayer game-over screen: it shows an award box for each other player, offers
 * friend requests, and coordinates a replay vote through Photon custom properties.
 * InitialiseGameOverScreen fills the boxes once, while the screen is still inactive, and requests
 * the friends list, whose response decides which add-friend buttons appear. PlayAgain publishes
 * the local "replay" vote as "t". Update polls about every five seconds: it ticks players who
 * voted and marks departed ones as quit, and on the host, once no player's vote is missing or "f",
 * it resets player and room properties and reloads the level. Box index i, m_AddFriendButtons[i]
 * and m_PlayerUserNameList[i] refer to the same player, which the AddAsFriend methods rely on.
 */
using System.Collections.Generic;

using ExitGames.Client.Photon;

using UnityEngine;

using JsonFx.Json;


public class MultiplayerGameOverScreen : MonoBehaviour
{
	public PlayerAwardBox[] m_PlayerAwardBoxes;
	/// <summary>
	/// Character names in the same order as the filled award boxes, rebuilt by each
	/// InitialiseGameOverScreen run.
	/// </summary>
	private List<string> m_PlayerUserNameList;
	public GameObject[] m_AddFriendButtons;

	public UILabel m_TitleLabel;
	
	public UILabel m_ReadyText;
	public GameObject m_PlayAgainButton;
	public GameObject m_PausePanel;
	public UILabel m_NoOtherPlayersLabel;

	/// <summary>
	/// Starts at zero, so the first Update performs a check immediately.
	/// </summary>
	protected float m_TimeTillNextCheck;
	private float m_TimeBetweenChecks = 5f;

	void Awake()
	{
		// Outside multiplayer scenes the pause panel and chat are left as they are.
		if (Helper.InMultiplayerScene())
		{
			m_PausePanel.SetActive(false);
			ChatMP.Instance.HideAllChat(false);
		}
	}
	
	private void Update()
	{
		// When the countdown reaches zero it is reset to m_TimeBetweenChecks and the full check
		// runs; otherwise only the delta time is subtracted.
		if (m_TimeTillNextCheck <= 0f)
		{
			m_TimeTillNextCheck = m_TimeBetweenChecks;
			if (MultiplayerPhotonManager.IsHost)
			{
				// Null slots are skipped, and any vote value other than "f" counts as ready; a
				// single missing or "f" vote stops the scan.
				bool everyoneReady = true;
				foreach (PhotonPlayer player in MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString))
				{
					if (player != null)
					{
						if (!player.customProperties.ContainsKey("replay") || player.customProperties["replay"].ToString() == "f")
						{
							everyoneReady = false;
							break;
						}
					}
				}
				
				if (everyoneReady)
				{
					Debug.LogWarning("Going to reset the freaking game!!!");
					
					// Clearing every vote back to "f" means the next game-over screen starts with
					// no one ready.
					Hashtable replayReadyProperty = new Hashtable();
					replayReadyProperty["replay"] = "f";
					replayReadyProperty["playerState"] = "ALIVE";
					foreach (PhotonPlayer player in MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString))
					{
						if (player != null)
						{
							player.SetCustomProperties(replayReadyProperty);
						}
					}
					
					// Sets the listed room keys back to their starting values before the level is
					// reloaded.
					Hashtable customRoomProperties = new Hashtable();
					customRoomProperties["cwN"] = 0;
					customRoomProperties["csN"] = 0;
					customRoomProperties["swT"] = 0.0;
					customRoomProperties["swI"] = -1;
					customRoomProperties["currWave"] = null;
					customRoomProperties["nextWave"] = null;
					customRoomProperties["currComp"] = null;
					customRoomProperties["nextComp"] = null;
					customRoomProperties["rReady"] = "f";
					PhotonNetwork.room.SetCustomProperties(customRoomProperties);
					PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfReloadLevel(1);
					JALVIBEXApplication.LoadLevelThroughBlank("Multiplayer01");
				}
			}
			// Collects the award boxes whose player is still in the room, for the quit check
			// below.
			List<PlayerAwardBox> playersThatFoughtUs = new List<PlayerAwardBox>();
			foreach (PhotonPlayer photonPlayer in MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString))
			{
				if (photonPlayer != null)
				{
					PlayerAwardBox newPlayerBox = null;
					foreach (PlayerAwardBox awardBox in m_PlayerAwardBoxes)
					{
						if (awardBox.m_PhotonId == photonPlayer.ID)
						{
							newPlayerBox = awardBox;
							playersThatFoughtUs.Add(awardBox);
							break;
						}
					}
					
					if (newPlayerBox != null && photonPlayer.customProperties.ContainsKey("replay") && photonPlayer.customProperties["replay"].ToString() == "t")
					{
						newPlayerBox.m_ReplayTick.gameObject.SetActive(true);
						newPlayerBox.m_QuitTick.gameObject.SetActive(false);
					}
				}
			}
			
			// The local player's own ID is skipped; any shown box whose player has left switches
			// to the quit tick, while present players who have not voted keep their current ticks.
			foreach (PlayerAwardBox awardBox in m_PlayerAwardBoxes)
			{
				if (awardBox.m_PhotonId != PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner.ID)
				{
					bool hasPlayerFightedUs = false;
					foreach (PlayerAwardBox fightingBox in playersThatFoughtUs)
					{
						if (fightingBox.m_PhotonId == awardBox.m_PhotonId)
						{
							hasPlayerFightedUs = true;
							break;
						}
					}

					if (!hasPlayerFightedUs && awardBox.m_Parent.activeInHierarchy)
					{
						awardBox.m_ReplayTick.gameObject.SetActive(false);
						awardBox.m_QuitTick.gameObject.SetActive(true);
					}
				}
			}
		}
		else
		{
			m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
		}
	}

	public void InitialiseGameOverScreen(int a_CurrentWaveNum)
	{
		// Because of this guard, calls made while the screen is already shown do nothing; c counts
		// the boxes filled so far.
		if (!gameObject.activeInHierarchy)
		{
			int c = 0;

			m_PlayerUserNameList = new List<string>();

			// A count of 1 means only the local player is present.
			if (MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count == 1)
			{
				m_NoOtherPlayersLabel.gameObject.SetActive(true);
			}
			else
			{
				m_NoOtherPlayersLabel.gameObject.SetActive(false);
			}

			foreach (PlayerCombatant combatant in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
			{
				// Each other combatant takes the next box, so there must be no more other
				// combatants than boxes.
				if (combatant != PlayerCombatant.m_Instance)
				{
					m_PlayerAwardBoxes[c].m_Award.gameObject.SetActive(true);
					// Shown until OnGotFriendsListResponse replaces it with "Already a Friend" or
					// an empty label.
					m_PlayerAwardBoxes[c].m_Award.text = "Loading...";

					string characterName = combatant.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["charName"].ToString();
					m_PlayerUserNameList.Add(characterName);
					m_PlayerAwardBoxes[c].m_PlayerName.text = characterName;
					m_PlayerAwardBoxes[c].m_UserId = combatant.PlayerProfile.m_UserId;
					m_PlayerAwardBoxes[c].m_PhotonId = combatant.m_MultiplayerController.m_PhotonPlayerOwner.ID;
					m_PlayerAwardBoxes[c].m_PlayerIcon.mainTexture = combatant.m_Selfie;
					m_PlayerAwardBoxes[c].m_Parent.SetActive(true);

					// Indices 0 to 3 get a fixed colour and any other index gets white; for
					// example, index 2 tints all of the box's colourables orange.
					int photonNum = MultiplayerPhotonManager.GetPhotonPlayerIndex(combatant.m_MultiplayerController.m_PhotonPlayerOwner);

					Color photonColour = Color.white;
					switch (photonNum)
					{
							case 0:
								photonColour = ClassExtensions.FromHex(new Color(), "#00E700"); //Green.
							break;
							case 1:
								photonColour = ClassExtensions.FromHex(new Color(), "#00D6FF"); //Blue.
							break;
							case 2:
								photonColour = ClassExtensions.FromHex(new Color(), "#FFA500"); //Orange.
							break;
							case 3:
								photonColour = ClassExtensions.FromHex(new Color(), "#D47AFF"); //Purple.
							break;
							default:
								photonColour = Color.white;
							break;
					}

					foreach (UIWidget widget in m_PlayerAwardBoxes[c].m_Colourables)
					{
						widget.color = photonColour;
					}
					
					c++;
				}
			}

			// Hides the unused boxes: with two other players and three boxes, only box 2 is
			// hidden.
			for (int i = c; i < m_PlayerAwardBoxes.Length; i++)
			{
				m_PlayerAwardBoxes[i].m_Parent.SetActive(false);
			}

			if (a_CurrentWaveNum <= 0)
			{
				m_TitleLabel.text = "Game Over";
			}
			else
			{
				m_TitleLabel.text = "Game Over (Final Completed Wave - " + a_CurrentWaveNum + ")";
			}
			
			// Add-friend buttons stay hidden until this response arrives.
			JALVIBEXServerManager.GetFriendsList(0, OnGotFriendsListResponse, 0);

			foreach (GameObject addButton in m_AddFriendButtons)
			{
				addButton.SetActive(false);
			}

			m_ReadyText.gameObject.SetActive(false);
			m_PlayAgainButton.SetActive(true);

			MultiplayerPhotonManager.Instance.ResetSpawnPlayerData();

			gameObject.SetActive(true);
		}
	}

	private void OnGotFriendsListResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			// The callback can arrive after the screen is destroyed; Unity's == against null is
			// true for a destroyed object.
			if (gameObject == null)
			{
				return;
			}

			Dictionary<string, object>[] friends = JALVIBEXServerManager.ParseGetFriendsListResponseDict(a_Response.m_ResponseDict);

			for (int i = 0; i < m_PlayerAwardBoxes.Length; i++)
			{
				bool playerIsAlreadyFriend = false;
				if (m_PlayerAwardBoxes[i].m_Parent.activeInHierarchy && friends != null)
				{
					foreach (Dictionary<string, object> friend in friends)
					{
						// A friend matches either by user id or by a username equal to the
						// displayed character name.
						if (friend["user_id"].ToString() == m_PlayerAwardBoxes[i].m_UserId.ToString() || (friend.ContainsKey("username") && friend["username"].ToString() == m_PlayerAwardBoxes[i].m_PlayerName.text))
						{
							playerIsAlreadyFriend = true;
							m_PlayerAwardBoxes[i].m_Award.text = "Already a Friend";
							break;
						}
					}
				}

				// Only shown boxes that are not friends get their button and a cleared label;
				// hidden boxes are left unchanged.
				if (m_PlayerAwardBoxes[i].m_Parent.activeInHierarchy && !playerIsAlreadyFriend)
				{
					m_AddFriendButtons[i].SetActive(true);
					m_PlayerAwardBoxes[i].m_Award.text = string.Empty;
				}
			}
		}
		else
		{
			Debug.LogError("Couldn't get friends list, trying again... Error: " + a_Response.m_Error);
			// On failure the same request is sent again, with this method as the callback.
			JALVIBEXServerManager.GetFriendsList(0, OnGotFriendsListResponse, 0);
		}
	}

	/// <summary>
	/// Uses the name stored for box 0, so at least one other player must have been listed.
	/// </summary>
	public void AddAsFriendOne()
	{
		JALVIBEXServerManager.AddAsFriend(m_PlayerUserNameList[0], OnAddFriendResponse);
		m_AddFriendButtons[0].SetActive(false);
		m_PlayerAwardBoxes[0].m_Award.text = "Friend Invite Sent";
	}

	public void AddAsFriendTwo()
	{
		JALVIBEXServerManager.AddAsFriend(m_PlayerUserNameList[1], OnAddFriendResponse);
		m_AddFriendButtons[1].SetActive(false);
		m_PlayerAwardBoxes[1].m_Award.text = "Friend Invite Sent";
	}

	public void AddAsFriendThree()
	{
		JALVIBEXServerManager.AddAsFriend(m_PlayerUserNameList[2], OnAddFriendResponse);
		m_AddFriendButtons[2].SetActive(false);
		m_PlayerAwardBoxes[2].m_Award.text = "Friend Invite Sent";
	}

	private void OnAddFriendResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully added friend!");
		}
		else
		{
			Debug.LogError("Error adding friend: " + a_Response.m_Error);
		}
	}

	/// <summary>
	/// Swaps the button for the ready text and publishes the vote, which the host's Update reads on
	/// its next check.
	/// </summary>
	private void PlayAgain()
	{
		m_PlayAgainButton.SetActive(false);
		m_ReadyText.gameObject.SetActive(true);
		Hashtable localReplayProperty = new Hashtable();
		localReplayProperty["replay"] = "t";
		PhotonNetwork.player.SetCustomProperties(localReplayProperty);
	}

	private void ExitMultiplayerLevel()
	{
		SettingsPanel.ExitMultiplayerLevel(true);
	}
}
