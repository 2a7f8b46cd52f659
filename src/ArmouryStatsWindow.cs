/*
 * Shows the player's combined combat and pet stats in a set of labels, and when disabled saves a
 * screenshot and uploads it as the character's avatar image. UpdateStrings resets the accumulator
 * fields, sums base values from equipped armour and weapons, and seeds the fields with them. It
 * then calls CalculateBonuses, which applies every additive modifier before any multiplier one,
 * and reads the fields back for formatting. CalculateBonuses adds into the fields, so it gives
 * correct results only right after they are reset and seeded.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmouryStatsWindow : MonoBehaviour
{
	public UILabel m_ArmorLabel;

	public UILabel m_HealthLabel;

	public UILabel m_MeleeDmgLabel;

	public UILabel m_RangedDmgLabel;

	public UILabel m_MeleeSpeedLabel;

	public UILabel m_RangedSpeedLabel;

	public UILabel m_CriticalHitLabel;

	public UILabel m_MoveSpeedLabel;

	public UILabel m_PetDamageLabel;

	public UILabel m_PetAttackSpeedLabel;

	public UILabel m_PetMoveSpeedLabel;

	public UILabel m_PetBondLabel;

	/// <summary>
	/// Accumulators shared by UpdateStrings and CalculateBonuses; additive ones start at 0 and the
	/// four multiplier fields at 1, and UpdateStrings restores those values on each call.
	/// </summary>
	protected float m_MaxHealth;

	protected float m_DamageAdd;

	protected float m_RangedDamageAdd;

	protected float m_Armour;

	protected float m_AttackSpeed;

	protected float m_MoveSpeed;

	protected float m_CritChance;

	protected float m_MeleeDamageMultiplier = 1f;

	protected float m_RangedDamageMultiplier = 1f;

	protected float m_RangedAttackSpeedMultiplier = 1f;

	protected float m_MeleeAttackSpeedMultiplier = 1f;

	public ScreenshotTaker m_ScreenshotTaker;

	public SimplePopupDisplay m_AskingPopup;

	public GameObject m_UploadingPopup;

	public UISprite m_RegionIcon;

	/// <summary>
	/// Sorts the base and bonus modifiers of each non-null equipped item into additive and
	/// multiplier lists, so all flat additions land before any percentage whatever the item order.
	/// Example: armour seeded at 100 with a +20 flat mod and a 0.1 multiplier gives 120, then 132.
	/// </summary>
	private void CalculateBonuses()
	{
		List<StatModifier> additiveMods = new List<StatModifier>();
		List<StatModifier> multiplierMods = new List<StatModifier>();
		foreach (adv_Equipment equippedItem in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
		{
			if (equippedItem == null)
			{
				continue;
			}
			StatModifier[] statMods = equippedItem.m_StatMods;
			foreach (StatModifier statModifier in statMods)
			{
				if (!statModifier.m_IsMultiplier)
				{
					additiveMods.Add(statModifier);
				}
				else
				{
					multiplierMods.Add(statModifier);
				}
			}
			statMods = equippedItem.m_BonusStatMods;
			foreach (StatModifier bonusModifier in statMods)
			{
				if (!bonusModifier.m_IsMultiplier)
				{
					additiveMods.Add(bonusModifier);
				}
				else
				{
					multiplierMods.Add(bonusModifier);
				}
			}
		}
		foreach (StatModifier modifier in additiveMods)
		{
			// HEALTH and MAX_HEALTH both feed max health; flat RANGED_SPEED and MELEE_SPEED add
			// straight into multipliers that start at 1, so 0.25 makes 1.25. Types with no case
			// here, such as MELEE_DAMAGE, are ignored.
			switch (modifier.m_StatType)
			{
			case Stats.HEALTH:
			case Stats.MAX_HEALTH:
				m_MaxHealth += modifier.m_Intensity;
				break;
			case Stats.RANGED_DAMAGE:
				m_RangedDamageAdd += modifier.m_Intensity;
				break;
			case Stats.DAMAGE:
				m_DamageAdd += modifier.m_Intensity;
				break;
			case Stats.ARMOUR:
				m_Armour += modifier.m_Intensity;
				break;
			case Stats.RANGED_SPEED:
				m_RangedAttackSpeedMultiplier += modifier.m_Intensity;
				break;
			case Stats.MELEE_SPEED:
				m_MeleeAttackSpeedMultiplier += modifier.m_Intensity;
				break;
			case Stats.ATK_SPEED:
				m_AttackSpeed += modifier.m_Intensity;
				break;
			case Stats.MOVE_SPEED:
				m_MoveSpeed += modifier.m_Intensity;
				break;
			case Stats.CRIT_CHANCE:
				m_CritChance += modifier.m_Intensity;
				break;
			}
		}
		foreach (StatModifier multiplier in multiplierMods)
		{
			// Health, armour, move speed and the speed multipliers grow by a fraction of their
			// current value, so they compound: two 0.1 armour mods on 100 give 110 then 121.
			// Damage multipliers and crit chance add the intensity directly; DAMAGE and ATK_SPEED
			// only log an error.
			switch (multiplier.m_StatType)
			{
			case Stats.HEALTH:
			case Stats.MAX_HEALTH:
				m_MaxHealth += m_MaxHealth * multiplier.m_Intensity;
				break;
			case Stats.RANGED_DAMAGE:
				m_RangedDamageMultiplier += multiplier.m_Intensity;
				break;
			case Stats.MELEE_DAMAGE:
				m_MeleeDamageMultiplier += multiplier.m_Intensity;
				break;
			case Stats.DAMAGE:
				Debug.LogError("Item with old damage stat");
				break;
			case Stats.ARMOUR:
				m_Armour += m_Armour * multiplier.m_Intensity;
				break;
			case Stats.MELEE_SPEED:
				m_MeleeAttackSpeedMultiplier += m_MeleeAttackSpeedMultiplier * multiplier.m_Intensity;
				break;
			case Stats.RANGED_SPEED:
				m_RangedAttackSpeedMultiplier += m_RangedAttackSpeedMultiplier * multiplier.m_Intensity;
				break;
			case Stats.ATK_SPEED:
				Debug.LogError("Item with old attack speed stat");
				break;
			case Stats.MOVE_SPEED:
				m_MoveSpeed += m_MoveSpeed * multiplier.m_Intensity;
				break;
			case Stats.CRIT_CHANCE:
				m_CritChance += multiplier.m_Intensity;
				break;
			}
		}
	}

	/// <summary>
	/// Takes no input and can run repeatedly, because the accumulators are reset before anything is
	/// summed.
	/// </summary>
	public void UpdateStrings()
	{
		int level = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		float playerHealth = PlayerCombatant.GetPlayerHealth(level);
		float armour = 0f;
		float meleeDamage = 0f;
		float meleeSpeed = 0f;
		float rangedDamage = 0f;
		float rangedSpeed = 0f;
		float critChance = 0f;
		float moveSpeed = 1f;
		// Pet damage uses base 3 at the player's level plus 3 through the enemy-scaling formula;
		// pet speeds are fixed at 1 and display as 100.
		float petDamage = CalculateSkillStat(level + 3, 3f);
		float petAttackSpeed = 1f;
		float petMoveSpeed = 1f;
		m_MaxHealth = 0f;
		m_DamageAdd = 0f;
		m_RangedDamageAdd = 0f;
		m_MeleeDamageMultiplier = 1f;
		m_RangedDamageMultiplier = 1f;
		m_Armour = 0f;
		m_RangedAttackSpeedMultiplier = 1f;
		m_MeleeAttackSpeedMultiplier = 1f;
		m_AttackSpeed = 0f;
		m_MoveSpeed = 0f;
		m_CritChance = 0f;
		// Armour pieces add their armour and multiply move speed, so two 0.9 modifiers give 0.81.
		// Any non-ranged weapon counts as melee and is the only crit source; a later weapon of the
		// same kind overwrites an earlier one. Speed is 100 / swing duration, so 0.5 shows as 200.
		foreach (adv_Equipment equippedItem in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
		{
			if (equippedItem is adv_Armour)
			{
				armour += ((adv_Armour)equippedItem).OverallArmour();
				moveSpeed *= ((adv_Armour)equippedItem).m_SpeedModifier;
				continue;
			}
			adv_Weapon weapon = equippedItem as adv_Weapon;
			if (weapon == null)
			{
				continue;
			}
			if (weapon.m_Slot != EquipmentSlot.RANGED_WEAPON)
			{
				meleeDamage = weapon.DamagePerHit;
				meleeSpeed = 100f / weapon.SwingDuration;
				critChance = weapon.CalculateCriticalValue();
			}
			else
			{
				rangedDamage = weapon.DamagePerHit;
				rangedSpeed = 100f / weapon.SwingDuration;
			}
		}
		// Seeded so CalculateBonuses can add to and scale these bases, then read back once it
		// returns.
		m_CritChance = critChance;
		m_Armour = armour;
		m_MaxHealth = playerHealth;
		m_MoveSpeed = moveSpeed;
		CalculateBonuses();
		critChance = m_CritChance;
		armour = m_Armour;
		playerHealth = m_MaxHealth;
		moveSpeed = m_MoveSpeed;
		// Flat bonus comes before the multiplier: base 10, +5 and 1.2 give 18.
		meleeDamage = (meleeDamage + m_DamageAdd) * m_MeleeDamageMultiplier;
		rangedDamage = (rangedDamage + m_RangedDamageAdd) * m_RangedDamageMultiplier;
		meleeSpeed *= m_MeleeAttackSpeedMultiplier;
		rangedSpeed *= m_RangedAttackSpeedMultiplier;
		// Most values are rounded up; the attack speeds skip CeilToInt, so N0 rounds them to
		// nearest. Crit and move speed are fractions shown as percentages, e.g. 0.125 crit shows
		// 13%.
		m_HealthLabel.text = Mathf.CeilToInt(playerHealth).ToString("N0");
		m_ArmorLabel.text = Mathf.CeilToInt(armour).ToString("N0");
		m_MeleeDmgLabel.text = Mathf.CeilToInt(meleeDamage).ToString("N0");
		m_RangedDmgLabel.text = Mathf.CeilToInt(rangedDamage).ToString("N0");
		m_MeleeSpeedLabel.text = meleeSpeed.ToString("N0");
		m_RangedSpeedLabel.text = rangedSpeed.ToString("N0");
		m_CriticalHitLabel.text = Mathf.CeilToInt(critChance * 100f).ToString("N0") + "%";
		m_MoveSpeedLabel.text = Mathf.CeilToInt(moveSpeed * 100f).ToString("N0");
		m_PetDamageLabel.text = Mathf.CeilToInt(petDamage).ToString("N0");
		m_PetAttackSpeedLabel.text = Mathf.CeilToInt(petAttackSpeed * 100f).ToString("N0");
		m_PetMoveSpeedLabel.text = Mathf.CeilToInt(petMoveSpeed * 100f).ToString("N0");
		m_PetBondLabel.text = PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount.ToString("N0") + "/" + PersistentPlayerData.m_PlayerData.m_LairData.m_MaxBondAmount.ToString("N0");
	}

	/// <summary>
	/// Averages three scaled copies of a_StatBase: the pair chosen by a_usePlayerScaling counts
	/// twice, the player pair once, so with the flag set all three match. Each copy multiplies the
	/// base by the level constant to the power (level − 1) and the scaling constant to −(LEVEL_CAP
	/// − level), with level first capped at 40.
	/// </summary>
	private float CalculateSkillStat(int a_UnitLevel, float a_StatBase, bool a_usePlayerScaling = false)
	{
		int cappedLevel = Mathf.Min(a_UnitLevel, 40);
		int levelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
		string levelTag = (a_usePlayerScaling ? "MODIFIER_PLAYER_DAMAGE_LEVEL" : "MODIFIER_ENEMY_DAMAGE_LEVEL");
		string scalingTag = (a_usePlayerScaling ? "MODIFIER_PLAYER_DAMAGE_SCALING" : "MODIFIER_ENEMY_DAMAGE_SCALING");
		float levelModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(levelTag).m_Float, (float)cappedLevel - 1f);
		float scalingModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(scalingTag).m_Float, (float)(levelCap - cappedLevel) * -1f);
		string playerLevelTag = "MODIFIER_PLAYER_DAMAGE_LEVEL";
		string playerScalingTag = "MODIFIER_PLAYER_DAMAGE_SCALING";
		float playerLevelModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(playerLevelTag).m_Float, (float)cappedLevel - 1f);
		float playerScalingModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(playerScalingTag).m_Float, (float)(levelCap - cappedLevel) * -1f);
		float result = (a_StatBase * levelModifier * scalingModifier + a_StatBase * levelModifier * scalingModifier + a_StatBase * playerLevelModifier * playerScalingModifier) / 3f;
		return result;
	}

	/// <summary>
	/// Nothing is uploaded if the window is disabled within 2 seconds of a level load.
	/// </summary>
	private void TakeArmoryScreenshot()
	{
		if (Time.timeSinceLevelLoad > 2f)
		{
			UploadScreenShot();
		}
	}

	/// <summary>
	/// Signed-in accounts send the bytes and character id through the server manager with
	/// RetryCount set to 3; guest accounts go through the local save manager. Each path is handed
	/// the UploadAvatarImageResponse overload that fits its callback.
	/// </summary>
	private void UploadScreenShot()
	{
		if (m_ScreenshotTaker != null)
		{
			byte[] screenshotBytes = m_ScreenshotTaker.SaveScreenshot(Application.persistentDataPath + "/ScreenshotArmory.png");
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				ServerRequest serverRequest = JALVIBEXServerManager.UploadAvatarImage(screenshotBytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
				serverRequest.RetryCount = 3;
			}
			else
			{
				JALVIBEXLocalSaveManager.UploadAvatarImage(screenshotBytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
			}
		}
	}

	private void UploadAvatarImageResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Image upload succeeded!");
		}
		else
		{
			Debug.LogError("Image upload failed. Error: " + a_Response.m_Error);
		}
	}

	private void UploadAvatarImageResponse(bool a_Success)
	{
		if (a_Success)
		{
			Debug.Log("Image upload succeeded!");
		}
		else
		{
			Debug.LogError("Image upload failed. Error: Unknown");
		}
	}

	/// <summary>
	/// Disabling this window is what triggers the avatar screenshot upload.
	/// </summary>
	private void OnDisable()
	{
		TakeArmoryScreenshot();
	}
}
