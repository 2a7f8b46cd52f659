/*
 * Keeps an arrow pointing toward another player when that player is off screen. Each frame it
 * removes itself if either combatant is gone, or in a PvP scene if the followed player is on
 * another allegiance. It hides the diamond while either player is in a dead zone, while disabled,
 * or while the target is on screen. Otherwise it shows the diamond and eases its rotation toward
 * the edge reported by the follow component.
 */
using UnityEngine;

public class PlayerFollowingArrow : MonoBehaviour
{
	public PlayerCombatant m_PlayerCombatant; // The player combatant we are following
	public UISprite m_DiamondSprite; // The sprite that will be enabled/disabled depending on whether we are off screen or not
	public FollowTransformWithProjectionOffset m_FollowOffset; // The main component that we use to find whether we are off-screen or not

	public bool m_IsEnabled = true;
	public float m_RotationLerpSpeed = 5;

	void Update()
	{
		// If our target player combatant does not exist, destroy our component
		// If we don't have an instance of the local player, destroy our component

		if (m_PlayerCombatant == null || PlayerCombatant.m_Instance == null)
		{
			// Destroy takes effect at the end of the frame, so the return is needed to stop this
			// frame's code from touching the missing combatant.
			Destroy(this.gameObject);
			return;
		}

		// In PvP only allies keep an arrow, so an arrow made for an opponent removes itself here.
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) && (m_PlayerCombatant.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance))
		{
			Destroy(this.gameObject);
			return;
		}

		// Returning here leaves the rotation as it was, so when the arrow reappears it eases on
		// from its last angle.
		if (m_PlayerCombatant.m_InDeadZone || PlayerCombatant.m_Instance.m_InDeadZone || !m_IsEnabled)
		{
			if (m_DiamondSprite.gameObject.activeInHierarchy == true)
			{
				// Hide the diamond sprite
				m_DiamondSprite.gameObject.SetActive(false);
			}

			return;
		}

		bool setActive = (m_FollowOffset.OutOfScreen == false);

		// Checking the current state first means SetActive is only called when the on-screen
		// result changes.
		if (setActive && m_DiamondSprite.gameObject.activeInHierarchy == true)
		{
			// Hide the diamond sprite
			m_DiamondSprite.gameObject.SetActive(false);
		}
		else if (!setActive && m_DiamondSprite.gameObject.activeInHierarchy == false)
		{
			// Show the diamond sprite
			m_DiamondSprite.gameObject.SetActive(true);
		}

		if (m_DiamondSprite.gameObject.activeInHierarchy == true)
		{
			// The eight edges map to z angles in 45-degree steps, starting at 0 for DOWN. With a
			// factor of deltaTime times speed, a 60 fps frame at speed 5 closes about 8% of the
			// remaining angle. Any edge value not listed leaves the rotation unchanged.
			switch (m_FollowOffset.m_EdgeOfScreen)
			{
				case FollowTransformWithProjectionOffset.EdgeOfScreen.DOWN:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 0f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.DOWN_RIGHT:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 45f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.RIGHT:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 90f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.UP_RIGHT:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 135f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.UP:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 180f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.UP_LEFT:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 225f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.LEFT:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 270f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
				case FollowTransformWithProjectionOffset.EdgeOfScreen.DOWN_LEFT:
					m_DiamondSprite.transform.localRotation = Quaternion.Lerp(m_DiamondSprite.transform.localRotation, Quaternion.Euler(new Vector3(0f, 0f, 315f)), (scrTimeKeeper.Instance.f_deltaTime * m_RotationLerpSpeed));
					break;
			}
		}
	}
}
