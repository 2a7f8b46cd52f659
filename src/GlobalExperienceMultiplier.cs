/*
 * Computes the experience multiplier as the product of four factors: an optional constant looked
 * up by tag, an active item multiplier, an ally perk bonus and a level-based modifier. The ally
 * stack count is static state that IncrementAllyBonusXPStack raises and ResetAllyBonusXPStack
 * clears.
 */
using UnityEngine;

public class GlobalExperienceMultiplier
{
	/// <summary>
	/// Each stack adds 5% to the multiplier, so 3 stacks give a factor of 1 + 3 × 0.05 = 1.15;
	/// nothing here lowers it except a reset to zero.
	/// </summary>
	private static int m_Perk_AllyBonusXPStack = 0;

	public static float GetGlobalExperienceMultiplier()
	{
		float experienceMultiplier = 1f;
		
		// constant
		adv_Constant globalExpMul = ConstantsHolder.instance.GetByTag("GLOBAL_EXPERIENCE_MULTIPLIER");
		// A missing constant leaves this factor at 1, and the product carries on with the other
		// factors.
		if (globalExpMul != null)
		{
			experienceMultiplier *= globalExpMul.m_Float;
		}

		// temp item
		experienceMultiplier *= GetExperienceMultiplierItemBonus();

		// allies only
		experienceMultiplier *= 1f + (m_Perk_AllyBonusXPStack * 0.05f);

		// combat level
		experienceMultiplier *= PlayerBaseCombatData.GetExpModifierForPlayerLevel();

		return experienceMultiplier;
	}



	// helper for item
	private static float GetExperienceMultiplierItemBonus()
	{
		// The stored item multiplier applies only while the doubler is active; otherwise the
		// neutral factor 1 is returned.
		if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
		{
			return PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.m_ExperienceMultiplier;
		}

		return 1f;
	}	

	public static void IncrementAllyBonusXPStack()
	{
		m_Perk_AllyBonusXPStack++;
	}

	public static void ResetAllyBonusXPStack()
	{
		m_Perk_AllyBonusXPStack = 0;
	}
}
