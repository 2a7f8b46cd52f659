/*
 * Opens an emote menu over a player character the user touches, and sends the chosen emote through
 * the Photon multiplayer manager. Update raycasts against the "Player" layer on a press while the
 * menu is hidden, or on a release while it is shown. A hit opens the menu through PlayerSelected,
 * and a miss closes it. While the menu is open the local player's mouse movement is blocked, and
 * Close removes that blocker. The cached hit in m_InteractedPlayer and m_bInteracting is reset at
 * the end of every Update, so each frame queries afresh.
 */
using UnityEngine;

public class EmotesSelection : MonoBehaviour
{
    public FollowTransformWithProjectionOffset m_TargetFollower;
	public GameObject m_Parent;
    private PlayerCombatant m_Target;
    private PlayerCombatant m_InteractedPlayer;
    private bool m_bInteracting;

    public bool QueryInteractedStatus()
    {
        // If an earlier call in this same frame already found a player, that cached result is
        // reused without raycasting again.
        if ( m_bInteracting )
		{
			return m_bInteracting;
		}

		TouchInputManager.InputState state;

		// Only query for those masks that contain these objects
		int layerMask = 1 << LayerMask.NameToLayer ( "Player" );
		// The mask has a single bit set, at the index of the Player layer. For example, layer 8
		// gives 1 << 8 = 256.
		TouchInputManager.Raycast ( out state, layerMask, null );

		// If input got a hit on a collider
		if ( state.RayHitData.collider != null )
		{
			PlayerCombatant playerCombatant = state.RayHitData.collider.GetComponent < PlayerCombatant > ();

			m_InteractedPlayer = playerCombatant;

			// A collider on the Player layer that has no PlayerCombatant counts as no interaction.
			m_bInteracting = m_InteractedPlayer != null;
		}

        return m_bInteracting;
    }

	void Update()
	{
		if ( !CourtyardMapManager.m_InMapMode && Time.timeScale != 0.0f )
		{
			// && binds tighter than ||, so this fires on a press while the menu is hidden, or on a
			// release while it is shown.
			if ( TouchInputManager.JustDown () && !m_Parent.activeInHierarchy ||
                TouchInputManager.JustUp () && m_Parent.activeInHierarchy )
            {
                if (QueryInteractedStatus())
                {
                    if (m_InteractedPlayer != null)
                    {
						// Pending mouse orders are cancelled and mouse movement is blocked, so the
						// local player does not move while the menu is up.
						PlayerCombatant.m_Instance.CancelMouseInputOrders ();

                        PlayerCombatant.AddMouseMovementBlocker(this, true);

                        PlayerSelected(m_InteractedPlayer);
                    }
                }
                else if (m_Parent.activeInHierarchy)
                {
                    Close();
                }
            }
		}

        // Unity's null check is also true for a destroyed target, so the menu closes if the
        // selected player disappears.
        if (m_Parent.activeInHierarchy && m_Target == null)
        {
            Close();
        }

        // Clearing the cache makes the next frame's QueryInteractedStatus raycast again.
        m_InteractedPlayer = null;
        m_bInteracting = false;
	}

    public void PlayerSelected(PlayerCombatant a_Player)
    {
        if (a_Player != null)
        {
            m_TargetFollower.m_TargetTransform = a_Player.m_Transform;
            m_Parent.SetActive(true);

            m_Target = a_Player;

            ChatBoxManager.Instance.SetActive(false);
        }
    }

    public void Dance1() { SendEmote(EmoteType.DANCE1); }
    public void Dance2() { SendEmote(EmoteType.DANCE2); }
    public void Bow() { SendEmote(EmoteType.BOW); }
    public void Wave() { SendEmote(EmoteType.WAVE); }
    public void Jump() { SendEmote(EmoteType.JUMP); }
    public void Clap() { SendEmote(EmoteType.CLAP); }
    public void Laugh() { SendEmote(EmoteType.LAUGH); }
    public void ROFL() { SendEmote(EmoteType.ROFL); }
    public void Cheer() { SendEmote(EmoteType.CHEER); }
    public void Point() { SendEmote(EmoteType.POINT); }
    public void AirPunch() { SendEmote(EmoteType.AIR_PUNCH); }
    public void FacePalm() { SendEmote(EmoteType.FACE_PALM); }

    private void SendEmote(EmoteType a_Emote)
    {
        if (m_Target != null)
        {
            int localUserId = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId;
			int localCharacterId = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId;

            // An emote aimed at your own character sends -1, -1 as the target IDs. Any other
            // target sends that player's user and character IDs.
            if (m_Target == PlayerCombatant.m_Instance)
            {
                MultiplayerPhotonManager.Instance.SendEmote(localUserId, localCharacterId, a_Emote, -1, -1);
            }
            else
            {
                MultiplayerPhotonManager.Instance.SendEmote(localUserId, localCharacterId, a_Emote, m_Target.PlayerProfile.m_UserId, m_Target.PlayerProfile.m_CharacterId);
            }
        }

        // Close runs even when there is no target, so pressing any emote button always dismisses
        // the menu.
        Close();
    }

    public void Close()
    {
        m_Parent.SetActive(false);
        PlayerCombatant.RemoveMouseMovementBlocker(this);
    }
}
