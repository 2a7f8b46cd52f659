/*
 * Makes the preassigned m_HealthBarInGame the bar that health changes update.
 */
using UnityEngine;

public class AttackablePlayerUnit : AttackableObject
{
	public	scrGui_BarGraph		m_HealthBarInGame;

	protected override void SetupHealthBar()
	{
		base.SetupHealthBar();
		
		m_HealthBar = m_HealthBarInGame;
	}
}
