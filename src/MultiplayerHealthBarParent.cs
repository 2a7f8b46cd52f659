/*
 * Holds the CENTER-default health bar position set in the Inspector.
 */
using UnityEngine;

public class MultiplayerHealthBarParent : MonoBehaviour 
{
	public MultiplayerPlayerHealth.HealthBarPosition m_HealthBarPosition = MultiplayerPlayerHealth.HealthBarPosition.CENTER;
}
