/*
 * Runs the end-of-match screen for a multiplayer dungeon. SetWinMenu records the outcome and
 * elapsed time and stops the goal clock. ShowWinMenu then reads those values, so SetWinMenu must
 * run first; it fills one award box per combatant, grants item, token and experience rewards,
 * saves player data and starts the experience-bar animation. A friends-list request runs alongside
 * it, and its callback decides which boxes get an add-friend button. While the menu is active,
 * Update polls the Photon "replay" player property to tick each box, and on the host it resets
 * properties and reloads the level once everyone has chosen to play again through PlayAgain.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public class MultiplayerWinMenu2 : MonoBehaviour
{
	public UILabel m_MainHeading;
	/// <summary>
	/// Indexed in step with MultiplayerPhotonManager.m_PlayerCombatants. ShowWinMenu touches
	/// indices 0 to 3 whatever the combatant count, so the array needs at least four entries.
	/// </summary>
	public PlayerAwardBox[] m_PlayerAwardBoxes;
	public UIDraggablePanel m_Draggable;
	public UIGrid m_Grid;
	public QuestRewardItem m_RewardPrefab;
	public UILabel m_ExpGainedLabel;
	public UILabel m_ExpTillNextLvlLabel;
	public UILabel m_Difficulty;
	public UILabel m_TimeElapsed;
	public Texture m_TokenIconTexture;
	public bool m_ToShowTimeRemaining;
	private float m_TimeRemaining;
	/// <summary>
	/// Set by ShowWinMenu to the box that holds the local combatant, so the friends callback can
	/// skip it. It stays 0 until then.
	/// </summary>
	private int m_LocalPlayerIndex;
	public GameObject m_LevelCapPopup;
	/// <summary>
	/// Outcome stored by SetWinMenu and read by ShowWinMenu for the heading and the wave experience
	/// reward.
	/// </summary>
	private bool m_Victoly;
	public GameObject[] m_ToHideWhenShown;
	/// <summary>
	/// Match duration, computed in SetWinMenu as the time keeper's clock minus the room start time.
	/// </summary>
	public System.TimeSpan m_Ts;
	/// <summary>
	/// Account names of the non-local combatants in box order. AddAsFriendOne, Two and Three read
	/// entries 0, 1 and 2.
	/// </summary>
	private List<string> m_PlayerUserNameList;
	/// <summary>
	/// Button j serves award box j+1: the friends callback enables button i-1 for box i, and
	/// AddAsFriendOne pairs button 0 with box 1.
	/// </summary>
	public GameObject[] m_AddFriendButtons;
	public UILabel m_ReadyText;
	public GameObject m_PlayAgainButton;
	/// <summary>
	/// Polls on a countdown instead of every frame. m_TimeTillNextCheck starts at 0, so the first
	/// check runs on the first Update.
	/// </summary>
	private void Update()
	{
		if( this.m_TimeTillNextCheck <= 0.0f )
		{
			this.m_TimeTillNextCheck = this.m_TimeBetweenChecks;

			// Only the host decides when the group restarts; every client still updates the ticks
			// below.
			if( MultiplayerPhotonManager.IsHost )
			{
				bool allPlayersReady = true;

				// Null entries are skipped. A player without a "replay" key counts as not ready,
				// and a room with no non-null players leaves allPlayersReady true.
				PhotonPlayer[] playerList = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString ( MultiplayerPhotonManager.RoomIndexString );
				foreach( PhotonPlayer photonPlayer in playerList )
				{
					if( photonPlayer != null )
					{
						// Any existing value other than "f" counts as ready here, while the tick
						// display below needs exactly "t".
						if( !photonPlayer.customProperties.ContainsKey( "replay" ) || photonPlayer.customProperties[ "replay" ].ToString() == "f" )
						{
							allPlayersReady = false;
						}
					}
				}

				if( allPlayersReady )
				{
					// Reset the game
					Debug.LogWarning ( "Going to reset the freaking game!!!" );
					// One hashtable is sent to every player. It puts "replay" back to "f" so the
					// next round's handshake starts fresh, and it marks each player ALIVE.
					ExitGames.Client.Photon.Hashtable playerResetProps = new ExitGames.Client.Photon.Hashtable ();
					playerResetProps["replay"] = "f";
					playerResetProps[ "playerState" ] = "ALIVE";
					
					foreach( PhotonPlayer player in MultiplayerPhotonManager.GetPhotonPlayerArrayFromString ( MultiplayerPhotonManager.RoomIndexString ) )
					{
						if( player != null )
						{
							player.SetCustomProperties( playerResetProps );
						}
					}
					
					// Reset the wave count and room properties
					
					ExitGames.Client.Photon.Hashtable roomResetProps = new ExitGames.Client.Photon.Hashtable();
					// Counters go to 0, swI to -1, the wave and comp keys to null and rReady to
					// "f" before the level reloads.
					roomResetProps["cwN"] = 0;
					roomResetProps["csN"] = 0;
					roomResetProps["swT"] = 0.0;
					roomResetProps["swI"] = -1;
					roomResetProps["currWave"] = null;
					roomResetProps["nextWave"] = null;
					roomResetProps["currComp"] = null;
					roomResetProps["nextComp"] = null;
					roomResetProps["rReady"] = "f";
					
					PhotonNetwork.room.SetCustomProperties(roomResetProps);
					
					// Other clients are told to reload before the host loads its own level through
					// the blank scene.
					PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfReloadLevel ( 2 );
					LoadingScreen.m_LoadingPvP = true;
					JALVIBEXApplication.LoadLevelThroughBlank ( "Multiplayer03" );

				}
			}

			// Rebuilt on each check from the boxes whose Photon ID matches a player still in the
			// room.
			List<PlayerAwardBox> activeAwardBoxes = new List<PlayerAwardBox> ();

			PhotonPlayer[] photonPlayers = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString ( MultiplayerPhotonManager.RoomIndexString );
			foreach( PhotonPlayer photonPlayer in photonPlayers )
			{
				if (photonPlayer != null)
				{
					PlayerAwardBox matchingBox = null;
					foreach( PlayerAwardBox box in this.m_PlayerAwardBoxes )
					{
						if( box.m_PhotonId == photonPlayer.ID )
						{
							matchingBox = box;
							activeAwardBoxes.Add ( box );
							break;
						}
					}

					// A box whose player has "replay" set to exactly "t" shows the replay tick.
					// The tick is only turned off by the leave check below.
					if( matchingBox != null && photonPlayer.customProperties.ContainsKey( "replay" ) && photonPlayer.customProperties[ "replay" ].ToString () == "t" )
					{
						matchingBox.m_ReplayTick.gameObject.SetActive( true );
						matchingBox.m_QuitTick.gameObject.SetActive( false );
					}
				}
			}

			// Second pass: any visible non-local box whose player has left switches to the quit
			// tick. Boxes hidden by ShowWinMenu fail the activeInHierarchy test and are left
			// alone.
			foreach( PlayerAwardBox awardBox in m_PlayerAwardBoxes )
			{
				if( awardBox.m_PhotonId == PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner.ID )
				{
					continue;
				}

				bool stillInRoom = false;
				foreach( PlayerAwardBox activeBox in activeAwardBoxes )
				{
					if( activeBox.m_PhotonId == awardBox.m_PhotonId )
					{
						stillInRoom = true;
						break;
					}
				}
				
				if( !stillInRoom && awardBox.m_Parent.activeInHierarchy )
				{
					awardBox.m_ReplayTick.gameObject.SetActive( false );
					awardBox.m_QuitTick.gameObject.SetActive( true );
				}
			}
		}
		else
		{
			// Counts down by the time keeper's delta time. Once the value reaches zero or below,
			// the next Update runs a check and refills the countdown.
			this.m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
		}
	}

	/// <summary>
	/// Puts a broadcast award name into the box at that player's combatant index. An unknown ID
	/// changes nothing. On non-host clients ShowWinMenu writes "Loading..." into the box, so the
	/// name only stays if this runs after ShowWinMenu.
	/// </summary>
	public void SetReward( string a_RewardName, int a_PlayerId )
	{
		for( int i = 0; i < 4; i++ )
		{
			if( i < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count )
			{
				PlayerCombatant playerCombatant =
						MultiplayerPhotonManager.Instance.m_PlayerCombatants[ i ];
				if( playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PlayerId )
				{
					this.m_PlayerAwardBoxes[ i ].m_Award.text = a_RewardName;
					break;
				}
			}
		}
	}

	public void SetWinMenu( bool a_Victoly )
	{
		m_Victoly = a_Victoly;

		// On a win with an active goal, the rank particles move to the final goal sprite's x
		// position and keep their own y and z. The goal sprite and text turn white.
		if( a_Victoly && GoalClock.Instance != null )
		{
			MpGoal currentGoal = GoalClock.Instance.GetCurrentGoal();
			if( currentGoal.m_GoalType != MpGoal.GoalType.NONE )
			{
                m_RankParticles.transform.position = new Vector3( currentGoal.m_FinalSprite.transform.position.x, 
					m_RankParticles.transform.position.y, m_RankParticles.transform.position.z );
				this.m_RankParticles.gameObject.SetActive( true );
				currentGoal.m_FinalSprite.color = Color.white;
				currentGoal.m_FinalText.color = Color.white;
			}
		}

		// Example: f_time 845.5 with a start time of 100 gives 745.5 seconds, which ShowWinMenu
		// shows as 12 minutes 25 seconds.
		this.m_Ts = System.TimeSpan.FromSeconds( ( double )( scrTimeKeeper.Instance.f_time - MultiplayerRoomManager_Base.Instance.m_StartTime ) );
		if( GoalClock.Instance != null )
		{
			// The clock stops only after the elapsed time has been captured.
			GoalClock.Instance.StopClock();
		}
	}

	public void ShowWinMenu()
	{
		// Does nothing once the menu is active, so a repeat call cannot grant rewards twice. The
		// object is activated partway through, after the rewards are granted.
		if( !gameObject.activeInHierarchy )
		{
			bool victory = m_Victoly;
			System.TimeSpan ts = m_Ts;

			// A fresh list for each showing. The friends request answers asynchronously, and its
			// callback reads the boxes filled in below.
			m_PlayerUserNameList = new List<string>();
			JALVIBEXServerManager.GetFriendsList( 0, new System.Action<bool, ServerResponse>( OnGotFriendsListResponse ), 0 );
			
			// Add-friend buttons start hidden. OnGotFriendsListResponse enables the ones whose
			// player is not already a friend.
			foreach( GameObject go in m_AddFriendButtons )
			{
				go.SetActive( false );
			}

			m_ReadyText.gameObject.SetActive( false );
			m_PlayAgainButton.SetActive( true );

			MultiplayerPhotonManager.Instance.ResetSpawnPlayerData();
			
			foreach( GameObject toHide in this.m_ToHideWhenShown )
			{
				toHide.SetActive( false );
			}
			
			this.m_MainHeading.text = ( ( !victory ) ? "DEFEAT" : "VICTORY!" );
			// The singular unit is used only when the component is exactly 1, so the text reads "1
			// minute" but "0 minutes" and "2 minutes".
			string minutesUnit = ( ts.Minutes != 1 ) ? " minutes " : " minute ";
			string secondsUnit = ( ts.Seconds != 1 ) ? " seconds" : " second";
			// From one hour up, the hour count is TotalHours rounded up. For example, 1 h 30 m 5 s
			// shows "2 hour(s), 30 minutes 5 seconds". Under an hour, only minutes and seconds
			// appear.
			if( ts >= new System.TimeSpan( 1, 0, 0 ) )
			{
				this.m_TimeElapsed.text = string.Concat( new object[]
				{
					Mathf.CeilToInt ( ( float )ts.TotalHours ),
					" hour(s), ",
					ts.Minutes,
					minutesUnit,
					ts.Seconds,
					secondsUnit
				} );
			}
			else
			{
				this.m_TimeElapsed.text = string.Concat( new object[]
				{
					ts.Minutes,
					minutesUnit,
					ts.Seconds,
					secondsUnit
				} );
			}

			// Fills boxes 0 to 3 from combatants in order and hides any box without a combatant.
			// Update and the friends callback rely on that hidden state through activeInHierarchy.
			for( int i = 0; i < 4; i++ )
			{
				if( i < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count )
				{
					PlayerCombatant playerCombatant = MultiplayerPhotonManager.Instance.m_PlayerCombatants[ i ];
					string accountName = playerCombatant.PlayerProfile.m_AccountName;
					string award = "Loading...";
					// Only the host rolls an award and broadcasts it. Other clients show
					// "Loading..." until SetReward writes the received value.
					if( MultiplayerPhotonManager.IsHost )
					{
						award = DungeonStateManager.instance.GetRandomPlayerAward ( accountName );
						MultiplayerPhotonManager.Instance.NotifyOthersOfPlayerReward( award, playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner.ID );
					}
					this.m_PlayerAwardBoxes[ i ].m_Parent.SetActive( true );
					this.m_PlayerAwardBoxes[ i ].m_PlayerName.text = playerCombatant.AccountNameModelOverride;
					this.m_PlayerAwardBoxes[ i ].m_UserId = playerCombatant.PlayerProfile.m_UserId;
					this.m_PlayerAwardBoxes[ i ].m_PhotonId = playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner.ID;
					this.m_PlayerAwardBoxes[ i ].m_Award.text = award;
					// A non-local box gets a placeholder friend status, and its account name is
					// appended to m_PlayerUserNameList. The local box records its index and shows
					// no friend text.
					if( playerCombatant != PlayerCombatant.m_Instance )
					{
						this.m_PlayerAwardBoxes[ i ].m_FriendAddText.gameObject.SetActive( true );
						this.m_PlayerAwardBoxes[ i ].m_FriendAddText.text = "Loading...";
						this.m_PlayerUserNameList.Add( accountName );
					}
					else
					{
						this.m_LocalPlayerIndex = i;
						this.m_PlayerAwardBoxes[ i ].m_FriendAddText.text = string.Empty;
					}
					this.m_PlayerAwardBoxes[ i ].m_PlayerIcon.mainTexture = playerCombatant.m_Selfie;
					// The tint follows the player's Photon index, not the box index. Indices 0 to
					// 3 map to fixed colours, and any other index keeps white.
					int photonPlayerIndex = MultiplayerPhotonManager.GetPhotonPlayerIndex( playerCombatant.m_MultiplayerController.m_PhotonPlayerOwner );
					Color color = Color.white;
					switch( photonPlayerIndex )
					{
						case 0:
							color = ClassExtensions.FromHex( default( Color ), "#00E700" );
							break;
						case 1:
							color = ClassExtensions.FromHex( default( Color ), "#00D6FF" );
							break;
						case 2:
							color = ClassExtensions.FromHex( default( Color ), "#FFA500" );
							break;
						case 3:
							color = ClassExtensions.FromHex( default( Color ), "#D47AFF" );
							break;
					}

					foreach( UIWidget widget in this.m_PlayerAwardBoxes[ i ].m_Colourables )
					{
						widget.color = color;
					}
				}
				else
				{
					this.m_PlayerAwardBoxes[ i ].m_Parent.SetActive( false );
				}
			}
			
			// Clears entries left from an earlier showing before new rewards are added.
			foreach( Transform child in this.m_Grid.transform )
			{
				Destroy( child.gameObject );
			}
			// Without a GoalClock, rewards are looked up for the GOLD goal type.
			MpGoal.GoalType goalType = MpGoal.GoalType.GOLD;
			if( GoalClock.Instance != null )
			{
				goalType = GoalClock.Instance.GetCurrentGoal().m_GoalType;
			}

			DatabaseItem[] itemArray;

			// MultiplayerRoomManager2 takes precedence. Otherwise AnD_RoomManager.Instance
			// supplies the rewards.
			if( MultiplayerRoomManager2.Instance != null )
			{
				itemArray = MultiplayerRoomManager2.Instance.RewardsForCurrentGame( goalType );
			}
			else
			{
				itemArray = AnD_RoomManager.Instance.RewardsForCurrentGame( goalType );
			}

			// Each listed item is shown and added once to the inventory, and unique rarity passes
			// true as AddItem's last argument. The token tag instead gets a hand-built entry and
			// one token added to the player data.
			foreach( DatabaseItem databaseItem in itemArray )
			{
				if( databaseItem.GetItemTag() != "Greenheart_Token" )
				{
					adv_Item item = databaseItem.ToItem();
					InstantiateQuestRewardItem( this.m_RewardPrefab, this.m_Grid.transform, item );
					if( item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE )
					{
						adv_InventoryManager.m_InventManager.AddItem( item.m_ItemTag, 1, false, true );
					}
					else
					{
						adv_InventoryManager.m_InventManager.AddItem( item.m_ItemTag, 1, false, false );
					}
				}
				else
				{
					this.InstantiateTokenRewardItem();
					PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens( 1, true );
				}
			}
			
			// Activated after the reward entries exist. StartCoroutine below needs an active
			// object.
			gameObject.SetActive( true );
			int expGained = 0;

			// At or above MAX_LEVEL, current experience is pinned to the total for MAX_LEVEL. When
			// LvlStartDungeon equals 299, the cap popup shows; otherwise the bar reads "Maximum
			// Level".
			if( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL &&  DungeonStateManager.instance.LvlStartDungeon == 299  )
			{
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel ( Constants.MAX_LEVEL );
				m_LevelCapPopup.SetActive ( true );
			}
			else if( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL )
			{
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel ( Constants.MAX_LEVEL );
				m_ExperienceBar.valueLabel.text = "Maximum Level";
			}
			// Below the cap, the wave reward for a win or loss is scaled by the global multiplier
			// and floored. Example: 1000 with a multiplier of 1.25 gives 1250, formatted with a
			// group separator by "N0". If neither room manager exists, the gain stays 0.
			if( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < Constants.MAX_LEVEL )
			{
				if (MultiplayerRoomManager2.Instance != null)
				{
					expGained = MultiplayerRoomManager2.Instance.GetCurrentWaveExpReward( victory );
				}
				else if (AnD_RoomManager.Instance != null)
				{
					expGained = AnD_RoomManager.Instance.GetCurrentWaveExpReward( victory );
				}

                PlayerCombatant.m_Instance.ReInit_Perk_AllyBonusXP();
                expGained = Mathf.FloorToInt(expGained * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());

                this.m_ExpGainedLabel.text = expGained.ToString( "N0" );
				// The same amount goes to the inventory as XP_TOKEN and to the combat data. The
				// gap to the next level is computed afterwards, so it reads the post-reward level
				// and experience.
				adv_InventoryManager.m_InventManager.AddItem( "XP_TOKEN", expGained, true, false );
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp( expGained, true );

                // Example: a total of 5000 to reach the next level and current experience of 4200
                // leave 800.
                int expTillNextLevel = PlayerBaseCombatData.GetTotalExpToLevel( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + 1 ) - PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
				this.m_ExpTillNextLvlLabel.text = expTillNextLevel.ToString( "N0" ) + " Experience until the next level";
			}
			else
			{
				this.m_ExpGainedLabel.text = "0";
				this.m_ExpTillNextLvlLabel.text = "You are at the maximum level";
			}

			// Saved before the animation starts. currentExp is the post-reward total that the
			// coroutine animates toward.
			PersistentPlayerData.m_PlayerData.SaveToFile( false );
			int currentExp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
			// The grid is laid out now and again one frame later by FixGridDelayed.
			StartCoroutine( this.ShowExperienceGainCoroutine( 5f, expGained, currentExp ) );
			this.m_Grid.Reposition();
			this.m_Draggable.ResetPosition();
			StartCoroutine( this.FixGridDelayed() );

			int passValue = Mathf.FloorToInt ( scrTimeKeeper.Instance.f_time - MultiplayerRoomManager_Base.Instance.m_StartTime );
			DungeonStateManager.instance.ResetMultiplayerOmnitureTracking ();
		}
	}

	/// <summary>
	/// Waits one frame and lays the grid out again. Unity's Destroy takes effect at the end of the
	/// frame, so the first Reposition in ShowWinMenu can still count the old children.
	/// </summary>
	private IEnumerator FixGridDelayed()
	{
		yield return null;
		this.m_Grid.Reposition();
		this.m_Draggable.ResetPosition();
	}

	/// <summary>
	/// Parents the entry under the grid with unit scale and zero local position, so that the grid's
	/// Reposition decides where it sits.
	/// </summary>
	private void InstantiateQuestRewardItem( QuestRewardItem a_Prefab, Transform a_GridTransform, adv_Item a_Item )
	{
		QuestRewardItem questRewardItem = UnityEngine.Object.Instantiate( a_Prefab ) as QuestRewardItem;
		questRewardItem.transform.parent = a_GridTransform;
		questRewardItem.transform.localScale = UnityEngine.Vector3.one;
		questRewardItem.transform.localPosition = UnityEngine.Vector3.zero;
		questRewardItem.SetItem( a_Item, false );
	}

	/// <summary>
	/// Builds the token entry by hand, since there is no item to pass to SetItem. The buff and
	/// quest icons are hidden, and fixed text and textures are shown.
	/// </summary>
	private void InstantiateTokenRewardItem()
	{
		QuestRewardItem questRewardItem = UnityEngine.Object.Instantiate( this.m_RewardPrefab ) as QuestRewardItem;
		questRewardItem.transform.parent = this.m_Grid.transform;
		questRewardItem.transform.localScale = UnityEngine.Vector3.one;
		questRewardItem.transform.localPosition = UnityEngine.Vector3.zero;
		questRewardItem.m_BuffIcon.gameObject.SetActive( false );
		questRewardItem.m_Icon.mainTexture = this.m_TokenIconTexture;
		questRewardItem.m_Background.color = UnityEngine.Color.white;
		questRewardItem.m_ItemName.text = "1 Greenheart Token";
		questRewardItem.m_Cost.text = "???";
		questRewardItem.m_Type.text = "Special";
		questRewardItem.m_IconColour.mainTexture = HoverTooltip.instance.m_CommonTexture;
		questRewardItem.m_QuestIcon.SetActive( false );
	}

	/// <summary>
	/// Marks a visible non-local box as a friend when a friends entry matches its user ID or, if
	/// present, its username against the box's displayed name. A failed request is retried at once
	/// with the same callback, with no limit on attempts.
	/// </summary>
	private void OnGotFriendsListResponse( bool a_Success, ServerResponse a_Response )
	{
		if( a_Success )
		{
			// Unity's overloaded equality makes a destroyed object compare equal to null, so the
			// callback ends here if the menu is gone.
			if( gameObject == null )
			{
				return;
			}

			Dictionary<string,object>[] friends = JALVIBEXServerManager.ParseGetFriendsListResponseDict( a_Response.m_ResponseDict );
			for( int i = 0; i < this.m_PlayerAwardBoxes.Length; i++ )
			{
				if( i == this.m_LocalPlayerIndex )
				{
					continue;
				}

				bool alreadyFriend = false;
				// A hidden box or a null friends array skips matching. A hidden box also gets no
				// button below.
				if( this.m_PlayerAwardBoxes[ i ].m_Parent.activeInHierarchy && friends != null )
				{
					foreach( Dictionary<string,object> dictionary in friends )
					{
						// "user_id" is read without a ContainsKey check, while "username" is
						// checked first.
						if( dictionary["user_id"].ToString() == this.m_PlayerAwardBoxes[ i ].m_UserId.ToString() ||
							( dictionary.ContainsKey( "username" ) && dictionary[ "username" ].ToString() == this.m_PlayerAwardBoxes[ i ].m_PlayerName.text ) )
						{
							alreadyFriend = true;
							this.m_PlayerAwardBoxes[ i ].m_FriendAddText.text = "Already a Friend";
							break;
						}
					}
				}
				if( this.m_PlayerAwardBoxes[ i ].m_Parent.activeInHierarchy && !alreadyFriend )
				{
					this.m_AddFriendButtons[ i - 1 ].SetActive ( true );
					this.m_PlayerAwardBoxes[ i ].m_FriendAddText.text = string.Empty;
				}
			}
		}
		else
		{
			Debug.LogError( "Couldn't get friends list, trying again... Error: " + a_Response.m_Error );
			JALVIBEXServerManager.GetFriendsList( 0, new System.Action<bool, ServerResponse>( OnGotFriendsListResponse ), 0 );
		}
	}

	/// <summary>
	/// Entry 0 of m_PlayerUserNameList is the first non-local box in order. The invite goes to that
	/// name, and the result shows on box 1.
	/// </summary>
	public void AddAsFriendOne()
	{
		JALVIBEXServerManager.AddAsFriend( this.m_PlayerUserNameList[ 0 ], new System.Action<bool, ServerResponse>( this.OnAddFriendResponse ) );
		this.m_AddFriendButtons[ 0 ].SetActive ( false );
		this.m_PlayerAwardBoxes[ 1 ].m_FriendAddText.text = "Friend Invite Sent";
	}

	public void AddAsFriendTwo()
	{
		JALVIBEXServerManager.AddAsFriend( this.m_PlayerUserNameList[ 1 ], new System.Action<bool, ServerResponse>( this.OnAddFriendResponse ) );
		this.m_AddFriendButtons[ 1 ].SetActive ( false );
		this.m_PlayerAwardBoxes[ 2 ].m_FriendAddText.text = "Friend Invite Sent";
	}

	public void AddAsFriendThree()
	{
		JALVIBEXServerManager.AddAsFriend( this.m_PlayerUserNameList[ 2 ], new System.Action<bool, ServerResponse>( this.OnAddFriendResponse ) );
		this.m_AddFriendButtons[ 2 ].SetActive ( false );
		this.m_PlayerAwardBoxes[ 3 ].m_FriendAddText.text = "Friend Invite Sent";
	}

	/// <summary>
	/// The result is only logged. The box text stays "Friend Invite Sent" either way.
	/// </summary>
	private void OnAddFriendResponse( bool a_Success, ServerResponse a_Response )
	{
		if( a_Success )
		{
			Debug.Log( "Successfully added friend!" );
		}
		else
		{
			Debug.LogError( "Error adding friend: " + a_Response.m_Error );
		}
	}

	/// <summary>
	/// Sets this player's "replay" property to "t", which the host's Update polls. The host resets
	/// it to "f" once all players are ready.
	/// </summary>
	private void PlayAgain()
	{
		this.m_PlayAgainButton.SetActive( false );
		this.m_ReadyText.gameObject.SetActive( true );

		ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable ();
		hashtable[ "replay" ] = "t";
		PhotonNetwork.player.SetCustomProperties( hashtable );
	}

	private void ExitMultiplayerLevel()
	{
		SettingsPanel.ExitMultiplayerLevel ( true );
	}

	public MultiplayerWinMenu2()
	{
	}
	/// <summary>
	/// Countdown for Update's polling. Each check refills it from m_TimeBetweenChecks, which is 5
	/// seconds.
	/// </summary>
	protected float m_TimeTillNextCheck;
	private float m_TimeBetweenChecks = 5.0f;

	/// <summary>
	/// Animates the bar from where it stood before this reward to the post-reward position over
	/// a_Duration seconds of real delta time. A looping sound's pitch rises from m_MinPitch to
	/// m_MaxPitch over m_PitchSpeedGainTime. The level before is LvlStartDungeon, and the level
	/// after is the current m_Level.
	/// </summary>
	private IEnumerator ShowExperienceGainCoroutine( float a_Duration, int expGained, int finalExp )
	{
		int levelAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int levelBefore =  DungeonStateManager.instance.LvlStartDungeon;
		// Bar values are experience into the level: the total minus GetTotalExpToLevel for that
		// level. Example: finalExp 5300 with 5000 for the level gives 300.
		float experienceAfter = ( float ) ( finalExp - PlayerBaseCombatData.GetTotalExpToLevel( levelAfter ) );
		// Subtracting expGained from finalExp places the starting value where the bar stood before
		// this reward.
		float experienceBefore = ( float ) ( finalExp - expGained - PlayerBaseCombatData.GetTotalExpToLevel( levelBefore ) );
		float maxXPAfter = ( float ) PlayerBaseCombatData.GetAdditionalExpToLevel( levelAfter );
		float maxXPBefore = ( float ) PlayerBaseCombatData.GetAdditionalExpToLevel( levelBefore );
		float minXPAfter = ( float ) PlayerBaseCombatData.GetAdditionalExpToLevel( levelBefore );
		float minXPBefore = 0f;
		this.m_IsMaxLevel = ( levelAfter == Constants.MAX_LEVEL );
		Vector3 localPos = default ( Vector3 );
		localPos.x = m_ProgressBarTransform.localScale.x;
		this.m_CurrentLevelLabel.text = levelBefore.ToString();
		bool showingLevelAfter = true;
		float currentPitch = this.m_MinPitch;
		float pitchPercentage = 0f;
		float pitchDifference = this.m_MaxPitch - this.m_MinPitch;
		// The sound only plays below the cap, although the loops below still set its pitch.
		if( !this.m_IsMaxLevel )
		{
			this.m_ExperienceGainAudioSource.enabled = true;
			this.m_ExperienceGainAudioSource.pitch = currentPitch;
			this.m_ExperienceGainAudioSource.loop = true;
			this.m_ExperienceGainAudioSource.volume = AudioHelper.SFXVolume;
			this.m_ExperienceGainAudioSource.mute = ( AudioHelper.SFXVolume == 0f );
			this.m_ExperienceGainAudioSource.Play();
		}
		this.m_ExperienceBar.rangeMin = 0f;
		this.m_ExperienceBar.rangeMax = maxXPBefore - minXPBefore;
		this.m_ExperienceBar.CurrValue = experienceBefore - minXPBefore;
		// On a level-up, the duration is split: the first share fills the old level's bar, and the
		// rest fills the new one from zero.
		if( levelAfter > levelBefore ) // If they levlled up...
		{
			Debug.Log( "You have levelled up over this experience gain!" );
			WinMenu.LevelledUpSkillCheck ( levelAfter );
			float experienceGainedOnBeforeLevel = maxXPBefore - experienceBefore;
			// The share divides the experience left on the old level by DungeonStateManager's
			// expGainedInDungeon. Example: 200 out of 800 gives 0.25, so the first 1.25 of 5
			// seconds fill the old bar.
			float percentageOfExperienceGainedBeforeLevelUp = experienceGainedOnBeforeLevel / DungeonStateManager.instance.expGainedInDungeon;
			float durationOfBeforeLevelUp = a_Duration * percentageOfExperienceGainedBeforeLevelUp;

			float timeElapsed = 0f;
			float totalPercentComplete = 0f;
			float percentCompleteBefore = 0f;
			float percentCompleteAfter = 0f;
			float shownExperience = experienceBefore;
			showingLevelAfter = false;
			while( timeElapsed < a_Duration )
			{
				totalPercentComplete = timeElapsed / a_Duration;
				if( totalPercentComplete < percentageOfExperienceGainedBeforeLevelUp )
				{
					percentCompleteBefore = timeElapsed / durationOfBeforeLevelUp;
					shownExperience = Mathf.Lerp( experienceBefore, maxXPBefore, percentCompleteBefore );
					if( !this.m_IsMaxLevel )
					{
						this.m_ExperienceBar.CurrValue = Mathf.RoundToInt( shownExperience );
					}
				}
				else
				{
					// Runs only on the first frame past the split, guarded by showingLevelAfter.
					// It sets the new level's bar range, plays the particles and sound, and
					// updates the label.
					if( !showingLevelAfter ) // Did we switch last frame?
					{
						if( !this.m_IsMaxLevel )
						{
							this.m_ExperienceBar.rangeMin = 0f;
							this.m_ExperienceBar.rangeMax = maxXPAfter;
							this.m_ExperienceBar.CurrValue = 0f;
						}
						Debug.Log( "Bing! Levelled up!" );
						this.m_LevelUpParticles.gameObject.SetActive( true );
						StartCoroutine( this.DelayedStopLevelUpParticles( 3f ) );
						this.m_CurrentLevelLabel.text = levelAfter.ToString();
						PlayerCombatant.m_Instance.PlayLevelUpSound();
						showingLevelAfter = true;
						// At the cap, the range and value are all pinned to minXPAfter.
						if( this.m_IsMaxLevel )
						{
							this.m_ExperienceBar.rangeMin = minXPAfter;
							this.m_ExperienceBar.rangeMax = minXPAfter;
							this.m_ExperienceBar.CurrValue = minXPAfter;
						}
					}
					// Example with a 5-second duration and a 1.25-second split: at 3.125 seconds,
					// (3.125 - 1.25) / 3.75 = 0.5, so the bar is halfway to experienceAfter.
					percentCompleteAfter = ( timeElapsed - durationOfBeforeLevelUp ) / ( a_Duration - durationOfBeforeLevelUp );

					shownExperience = Mathf.Lerp( 0f, experienceAfter, percentCompleteAfter );
					if( !this.m_IsMaxLevel )
					{
						this.m_ExperienceBar.CurrValue = Mathf.RoundToInt( shownExperience );
					}
				}
				localPos.x = this.m_ProgressBarTransform.localScale.x;

				pitchPercentage = Mathf.Clamp01 ( timeElapsed / this.m_PitchSpeedGainTime );
				currentPitch = this.m_MinPitch + pitchPercentage * pitchDifference;
				this.m_ExperienceGainAudioSource.pitch = currentPitch;
				// Advances by the time keeper's real delta, unlike the f_deltaTime countdown in
				// Update.
				timeElapsed += scrTimeKeeper.Instance.f_realDeltaTime;
				yield return null;
			}
		}
		else // No level up...
		{
			float timeElapsedB = 0f;
			float percentCompleteB = 0f;
			while( timeElapsedB < a_Duration )
			{
				percentCompleteB = timeElapsedB / a_Duration;
				if( !this.m_IsMaxLevel )
				{
					this.m_ExperienceBar.CurrValue = Mathf.RoundToInt( Mathf.Lerp( experienceBefore, experienceAfter, percentCompleteB ) );
				}
				localPos.x = m_ProgressBarTransform.localScale.x;
				pitchPercentage = Mathf.Clamp01 ( timeElapsedB / this.m_PitchSpeedGainTime );
				currentPitch = this.m_MinPitch + pitchPercentage * pitchDifference;
				this.m_ExperienceGainAudioSource.pitch = currentPitch;
				timeElapsedB += scrTimeKeeper.Instance.f_realDeltaTime;
				yield return null;
			}
		}

		// Final values are set outright because the loops end before reaching full progress, so
		// without this the bar would stop short of experienceAfter.
		this.m_ExperienceGainAudioSource.loop = false;
		this.m_CurrentLevelLabel.text = levelAfter.ToString();
		if( !this.m_IsMaxLevel )
		{
			this.m_ExperienceBar.rangeMin = 0f;
			this.m_ExperienceBar.rangeMax = maxXPAfter;
			this.m_ExperienceBar.CurrValue = Mathf.RoundToInt( experienceAfter );
		}
		yield break;
	}

	/// <summary>
	/// Started at the level-up moment to hide the level-up particles after a_Duration seconds.
	/// </summary>
	private IEnumerator DelayedStopLevelUpParticles( float a_Duration )
	{
		yield return new WaitForSeconds( a_Duration );
		this.m_LevelUpParticles.gameObject.SetActive( false );
		yield break;
	}
	private bool m_IsMaxLevel;
	public float m_MinPitch = 1f;
	public float m_MaxPitch = 3f;
	public float m_PitchSpeedGainTime = 2f;
	public float m_MinExperienceGainTime = 1f;
	public float m_MaxExperienceGainTime = 3f;
	public ParticleSystem m_LevelUpParticles;
	public ParticleSystem m_RankParticles;
	public AudioSource m_ExperienceGainAudioSource;
	public Transform m_ProgressBarTransform;
	public scrGui_BarGraph m_ExperienceBar;
	public UILabel m_CurrentLevelLabel;
}
