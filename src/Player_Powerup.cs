/*
 * Holds inspector-set data for one powerup: whom it targets, its kind, duration, perk and stat
 * boosts, plus the name and icon that SpawnBuffManager shows when announcing it.
 */
using UnityEngine;

public class Player_Powerup : MonoBehaviour {

	public enum TargetType
	{
		Self,
		Team,
		All_Players
	}

	public enum PowerupType
	{
		Talisman,
		Weapon,
		Armor
	}

	public TargetType m_TargetType;

	public PowerupType m_PowerupType;

	public float m_Duration;

	public string m_PowerupName = string.Empty;

	public DatabaseEquipment.UniquePerks m_Perk;

	/// <summary>
	/// Defaults to EquipmentSlot.NULL until set in the inspector.
	/// </summary>
	public EquipmentSlot m_PerkSlot = EquipmentSlot.NULL;

	public float m_HealthBoost;

	public float m_MeleeDamageBoost;
	public float m_RangedDamageBoost;

	public float m_MeleeAttackSpeedBoost;

	public float m_RangeAttackSpeedBoost;

	public float m_MovementSpeedBoost;

	public float m_CritStrikeChanceBoost;

	public string m_QuickDescription = string.Empty;

	public Texture2D m_PowerUpIcon;
}
