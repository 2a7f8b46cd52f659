/*
 * Adds player progression to UnitStats: experience accumulates against a table of level
 * thresholds. Each level-up refreshes the experience bar range, level label and health, and plays
 * a pooled particle effect on the owning agent.
 */
using UnityEngine;

public class PlayerUnitStats : UnitStats
{
	public UnitAgent m_UnitAgent;

	public string m_PlayerName;

	public UILabel m_PlayerNameLabel;
	public UILabel m_PlayerLevelLabel;
	public scrGui_BarGraph m_PlayerExperienceBar;

	public scrParticleEffectManager m_ParticleEffectLevelUp;

	/// <summary>
	/// m_LevelXP[n] is the total needed to leave level n: at level 1 the bar spans 0..250, and
	/// reaching 250 gives level 2 with a 250..500 span.
	/// </summary>
	private int[] m_LevelXP = new int[] { 0, 250, 500, 1200, 2000, 3500, 5000, 7000, 10000 };
	private string[] m_LevelTitles = new string[] { "Newbown", "Bug Kicker", "Bug Squasher", "Skullen Master", "Overlord", "Fiend", "Raxillion" };
	private int m_CurrentXP;
	private int m_MinLevelXP;
	private int m_MaxLevelXP;

	private void Awake()
	{
		if( m_PlayerNameLabel != null )
		{
			m_PlayerNameLabel.text = m_PlayerName; 
		}

		SetLevel(false);
	}

	public override void AddExperience(int experience)
	{
		m_CurrentXP += experience;

		// At most one level is gained per call, and levelling stops once CurrentLevel reaches the
		// table length.
		if( CurrentLevel < m_LevelXP.Length && m_CurrentXP >= m_LevelXP[ CurrentLevel ] )
		{
			CurrentLevel++;
			SetLevel();

			// Do a level up effect
			if( m_ParticleEffectLevelUp != null )
			{
				scrParticleEffect effect = m_ParticleEffectLevelUp.GetFreeEffect();
				if( effect != null )
				{
					effect.gameObject.active = true;
					effect.target = m_UnitAgent.transform;
					effect.TriggerEffect( this.gameObject );
				}
			}
		}

		if( m_PlayerExperienceBar != null )
		{
			m_PlayerExperienceBar.CurrValue = m_CurrentXP;
		}

	}

	public void SetLevel(bool showMessage = true)
	{
		if( m_LevelXP.Length > CurrentLevel )
		{
			m_MinLevelXP = m_LevelXP[CurrentLevel-1];
			m_MaxLevelXP = m_LevelXP[CurrentLevel];
		}

		if( m_PlayerExperienceBar != null )
		{
			m_PlayerExperienceBar.rangeMin = m_MinLevelXP;
			m_PlayerExperienceBar.rangeMax = m_MaxLevelXP;
	
			m_PlayerExperienceBar.CurrValue = m_CurrentXP;
		}
		
		// Every level change refills health to the new upper limit.
		CurrentHealth = HealthUpperLimit;

		if( m_LevelTitles.Length > CurrentLevel )
		{
			m_PlayerLevelLabel.text = "Lvl " + CurrentLevel + " " + m_LevelTitles[CurrentLevel];
		}
		
		if( showMessage && MessageManager.Instance() != null )
		{
		}
	}

}
