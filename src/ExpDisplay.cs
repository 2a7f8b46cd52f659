/*
 * Shows the player's progress through the current level as current/needed on one or two labels and
 * an optional progress bar. OnEnable draws the starting state and subscribes to the static
 * experience-gained event, and OnDisable unsubscribes. Each event re-reads the persistent player
 * data rather than adding the reported amount.
 */
using UnityEngine;

public class ExpDisplay : MonoBehaviour
{
	public UISlider           m_ProgressBar;
	public UILabel            m_UILabel;
    public UILabel            m_UILabel2;
	public adv_InventoryManager m_InventManager;

	private int expGainedInDungeon = 0;

	private void OnEnable()
	{
		expGainedInDungeon = 0;
		if(m_InventManager == null)
		{
			m_InventManager = adv_InventoryManager.m_InventManager;
		}
		adv_InventoryManager.ExpGainedDelegate += OnExpGained;

		int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		// Experience is stored as a running total, so subtracting the total needed to reach the
		// current level gives progress within it. For example, 1250 total with 1000 needed for the
		// current level shows 250 against the next level's additional requirement.
		int _PlayerExp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP - PlayerBaseCombatData.GetTotalExpToLevel(_PlayerLevel);
		int _ToNextLevel = PlayerBaseCombatData.GetAdditionalExpToLevel(_PlayerLevel + 1);

		m_UILabel.text = _PlayerExp.ToString() + "/" + _ToNextLevel.ToString();
        if(m_UILabel2 != null)
        {
            m_UILabel2.text = m_UILabel.text;
        }

        if(m_ProgressBar)
        {
            m_ProgressBar.sliderValue = (float)_PlayerExp / (float)_ToNextLevel;
        }
	}

	private void OnDisable()
	{
		adv_InventoryManager.ExpGainedDelegate -= OnExpGained;
	}

	protected void OnExpGained( int a_Count )
	{
		expGainedInDungeon += a_Count;
		int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int _PlayerExp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP - PlayerBaseCombatData.GetTotalExpToLevel(_PlayerLevel);
		int _ToNextLevel = PlayerBaseCombatData.GetAdditionalExpToLevel(_PlayerLevel + 1);

		m_UILabel.text = _PlayerExp.ToString() + "/" + _ToNextLevel.ToString();
        if(m_UILabel2 != null)
        {
            m_UILabel2.text = m_UILabel.text;
        }

        if(m_ProgressBar)
        {
            m_ProgressBar.sliderValue = (float)_PlayerExp / (float)_ToNextLevel;
        }
	}
}
