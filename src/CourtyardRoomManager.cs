/*
 * Reacts to each paper doll merge. Remote players are only logged. For the local player it sets
 * the camera follow target. On the first merge since Awake or ResetInitialMerge it also sends a
 * no-NPC notice to others, pans the camera through map mode and takes a screenshot stored as the
 * player's selfie and map icon. After that camera work, a pending replay flag reopens the quest
 * board in multiplayer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CourtyardRoomManager : MonoBehaviour
{
	/// <summary>
	/// Set by CourtyardNavManager's lair switches: true from SwitchToLair, false from
	/// SwitchToTopLair.
	/// </summary>
	public static bool m_EnteredFromBottomLair;
	public Transform m_TopLairPosition;
	public Transform m_LairPosition;
	public Transform m_QuestsPosition;
	private static CourtyardRoomManager m_Instance = null;

	public static CourtyardRoomManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(CourtyardRoomManager)) as CourtyardRoomManager;
			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// This is set true only at the end of DelayedSetCameraFollow. A merge that arrives before that
	/// coroutine finishes still sees false.
	/// </summary>
	private bool m_DoneInitialMerge = false;
	public bool m_PlayerMerged = false;
	
	private void Awake()
	{
		m_Instance = this;
		PaperDollMaker.OnMerged += HandleOnMerged;
	}

	private void OnDestroy()
	{
		PaperDollMaker.OnMerged -= HandleOnMerged;
	}

	public void ResetInitialMerge()
	{
		m_DoneInitialMerge = false;
	}

	void HandleOnMerged (PlayerCombatant player)
	{
		EtceteraAndroid.hideProgressDialog();	//can get stuck on UIM
		if(player == null)
		{
			return;
		}

		if(player.IsNetworkedPlayer == false)
		{
			StartCoroutine(DelayedSetCameraFollow(player));
			if(m_DoneInitialMerge == false)
			{
				PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfNoNPC();
			}
			m_PlayerMerged = true;
		}
		else
		{
			Debug.Log("Merged a non-local player! Name is: " + player.PlayerProfile.m_PlayerName);
		}
	}

	private IEnumerator DelayedSetCameraFollow(PlayerCombatant a_Player)
	{
		// Allow the paperdoll to repose itself before taking the shot.
		yield return null;
		MultiplayerSceneHelper.Instance.m_CameraFollowTransform.target = a_Player.m_Transform;

		// With the tween duration at zero, the jump into map mode is instant. After one frame the
		// duration becomes 2, so the exit back to the player tweens over two seconds. The player
		// is then frozen in idle for the screenshot.
		if(m_DoneInitialMerge == false)
		{
			TweenTransform tt = MultiplayerSceneHelper.Instance.m_CameraFollowTransform.GetComponent<TweenTransform>();
			if(tt != null) 
			{
				tt.duration = 0f;
			}
			CourtyardLobbyManager.Instance.m_MapManager.EnterMapMode();
			yield return null;
			if(tt != null)
			{
				tt.duration = 2f;
			}
			CourtyardLobbyManager.Instance.m_MapManager.ExitMapMode();
			yield return new WaitForSeconds(0.5f);
			a_Player.m_AnimManager.ForcePlayIdleAnimation();
			a_Player.m_AnimManager.m_DontAnimate = true;
			yield return new WaitForSeconds(0.5f);
			
			// finished panning, take the shot!
			Texture tex = a_Player.m_MultiplayerController.m_ScreenshotTaker.TakeScreenshot();
			a_Player.m_Selfie = tex;
			if(CourtyardLobbyManager.Instance != null && CourtyardLobbyManager.Instance.m_MapManager != null && CourtyardLobbyManager.Instance.m_MapManager.m_PlayerMapIcon != null)
			{
				CourtyardLobbyManager.Instance.m_MapManager.m_PlayerMapIcon.mainTexture = tex;
			}
			a_Player.m_AnimManager.m_DontAnimate = false;
			
		}
		m_DoneInitialMerge = true;

		// The replay flag is cleared before reopening the quest board, so it acts only once.
		if (MultiplayerPhotonManager.Instance.m_ReplayMP2)
		{
		    MultiplayerPhotonManager.Instance.m_ReplayMP2 = false;
		    CourtyardNavManager.Instance.ShowQuestMasterGUI();
		    CourtyardNavManager.Instance.m_MultiplayerSwitcher.MultiplayerPressed();
		}
	}
}
