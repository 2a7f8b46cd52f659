/*
 * Fades red border sprites in as the player's health falls below the low-health threshold, and
 * clears them once health recovers. With no player instance at Start, it leaves the multiplayer
 * level.
 */
using UnityEngine;

public class LowHealthIndicator : MonoBehaviour
{
	public UISprite[] m_RedBorders;

	protected PlayerCombatant m_PlayerCombatant;

	protected bool m_LastFrameHadGoodHealth = true;

	// Use this for initialization
	void Start()
	{
		if(m_PlayerCombatant == null)
		{
			m_PlayerCombatant = PlayerCombatant.m_Instance;
		}
		
		ResetBorders();
		
		if(m_PlayerCombatant == null)
		{
			SettingsPanel.ExitMultiplayerLevel(true);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if(m_PlayerCombatant != null)
		{
			if(m_PlayerCombatant.HasLowHealth())
			{
				m_LastFrameHadGoodHealth = false;
				float _Percentage = m_PlayerCombatant.CurrentHealth / m_PlayerCombatant.MaxHealth;
				// Alpha rises as health falls: with m_LowHPPercentage at 0.25 and a health ratio
				// of 0.1, alpha is 1 - 0.1 / 0.25 = 0.6, and zero health gives 1.
				float _Alpha = 1.0f - (_Percentage / m_PlayerCombatant.m_LowHPPercentage);

				for(int i = 0; i < m_RedBorders.Length; ++i)
				{
					ChangeAlpha(m_RedBorders[i], _Alpha);
				}
			}
			else if(!m_LastFrameHadGoodHealth)
			{
				// Borders are reset once, on the first frame of good health, not every frame.
				m_LastFrameHadGoodHealth = true;
				ResetBorders();
			}
		}
	}

	private void ResetBorders()
	{
		for(int i = 0; i < m_RedBorders.Length; ++i)
		{
			ChangeAlpha(m_RedBorders[i], 0.0f);
		}
	}

	private void ChangeAlpha(UISprite a_Sprite, float a_Alpha)
	{
		Color _Color = a_Sprite.color;
		_Color.a = a_Alpha;
		a_Sprite.color = _Color;
	}
}
