/*
 * Writes the saved player's combat level into the label once, at Start.
 */
using UnityEngine;

public class LevelDisplayGUI : MonoBehaviour 
{
	public UILabel m_Label;

	private void Start()
	{
		m_Label.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level.ToString();
	}
}
