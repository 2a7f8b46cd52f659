/*
 * Fills one popup with plain text (InitPopup), with an item's stats (InitItemPopup) or with a
 * not-enough-gold-or-tokens notice (InitNotEnoughCoins), then activates its GameObject. Each Init
 * call first hides the optional widgets it may use, most behind null checks so a prefab can leave
 * them unassigned. It then turns on only those the content needs, so reusing the popup for
 * different content leaves no stale icons. The button handlers raise OnAcceptButtonClicked or
 * OnCancelButtonClicked and only then hide the popup, so subscribers run while it is still active.
 */
using UnityEngine;
using System.Collections;

public class PopupDisplay : MonoBehaviour
{
	public UILabel m_Title = null;
	public UILabel m_Description = null;

	public UILabel m_ButtonText = null;

	public UILabel m_Type = null;
	public UILabel m_Cost = null;
	public UISprite m_CoinIcon = null;
	public UISprite m_CostBackground = null;

	/// <summary>
	/// Container for the weapon stat labels. InitItemPopup turns on at most one of this and
	/// m_ArmourParent, and InitPopup turns both off.
	/// </summary>
	public GameObject m_WeaponsParent = null;
	public UILabel m_DPS = null;
	public UILabel m_Damage = null;
	public UILabel m_AttackSpeed = null;
	public UILabel m_CriticalChance = null;
	public UILabel m_WeaponPerkType = null;
	public UILabel m_WeaponPerkDescription = null;

	public GameObject m_ArmourParent = null;
	public UILabel m_Defence = null;
	public UILabel m_SpeedMod = null;
	public UILabel m_SlotType = null;
	public UILabel m_Bonuses = null;
	public UILabel m_ArmourPerkType = null;
	public UILabel m_ArmourPerkDescription = null;

	public UISprite m_WeightIcon = null;
	public UISprite m_BuffIcon = null;
	public UISprite m_PerkIcon = null;

	public UILabel m_Level = null;

	public UILabel m_RarityLabel = null;
	public UILabel m_IdenticalEquipmentWarning = null;
	public UISprite m_ComparisonIcon = null;

	/// <summary>
	/// Shown one at a time by InitNotEnoughCoins; both Init methods switch them off again.
	/// </summary>
	public GameObject m_NotEnoughGoldParent = null;
	public GameObject m_NotEnoughTokensParent = null;

	public UIPanel m_NotEnoughQuestPanel;

	/// <summary>
	/// Raised before the popup hides itself. Nothing here removes subscribers, so a handler added
	/// for one showing is still attached for later ones.
	/// </summary>
	public event System.Action OnAcceptButtonClicked;
	public event System.Action OnCancelButtonClicked;

	public UITexture m_DisplayImage = null;
	public UITexture m_IconColour = null;

	/// <summary>
	/// Plain-message mode. Type, cost, coin icon and description are switched on up front without
	/// null checks, so those four must be assigned, and every other optional widget is hidden. An
	/// empty a_Cost then hides the coin icon and its background again, and an empty a_ButtonText
	/// hides the button, which is the label's parent object.
	/// </summary>
	public void InitPopup( string a_Title, string a_Description, Texture a_DisplayImage = null, string a_ButtonText = "", string a_Type = "", string a_Cost = "" )
	{
		m_Type.gameObject.SetActive( true );
		m_CoinIcon.gameObject.SetActive( true );
		m_Cost.gameObject.SetActive( true );
		m_Description.gameObject.SetActive( true );

		if( m_WeightIcon != null )
		{
			m_WeightIcon.gameObject.SetActive( false );
		}

		if( m_BuffIcon != null )
		{
			m_BuffIcon.gameObject.SetActive( false );
		}

		if( m_PerkIcon != null )
		{
			m_PerkIcon.gameObject.SetActive( false );
		}

		if( m_ComparisonIcon != null )
		{
			m_ComparisonIcon.gameObject.SetActive( false );
		}

		if( m_NotEnoughQuestPanel != null )
		{
			m_NotEnoughQuestPanel.gameObject.SetActive( false );
		}

		if( m_RarityLabel != null )
		{
			m_RarityLabel.gameObject.SetActive( false );
		}

		if( m_IdenticalEquipmentWarning != null )
		{
			m_IdenticalEquipmentWarning.gameObject.SetActive( false );
		}

		m_Title.text = a_Title;
		m_Description.text = a_Description;

		// A null image leaves whatever texture an earlier call set.
		if( a_DisplayImage != null )
		{
			m_DisplayImage.mainTexture = a_DisplayImage;
		}
		
		m_ButtonText.text = a_ButtonText;
		
		m_Type.text = a_Type;
		m_Cost.text = a_Cost;
		
		if( m_NotEnoughGoldParent != null )
		{
			m_NotEnoughGoldParent.SetActive( false );
		}
		if( m_NotEnoughTokensParent != null )
		{
			m_NotEnoughTokensParent.SetActive( false );
		}

		if( m_CoinIcon != null )
		{
			// Example: an a_Cost of "250" keeps the coin icon and background visible, while "" or
			// null hides both and m_Cost shows empty text.
			if( string.IsNullOrEmpty( a_Cost ) )
			{
				m_CoinIcon.gameObject.SetActive( false );
				if( m_CostBackground != null )
				{
					m_CostBackground.gameObject.SetActive( false );
				}
			}
			else
			{
				m_CoinIcon.gameObject.SetActive( true );
				if( m_CostBackground != null )
				{
					m_CostBackground.gameObject.SetActive( true );
				}
			}
		}

		if( m_Level != null )
		{
			m_Level.gameObject.SetActive( false );
		}
		
		gameObject.SetActive( true );

		// The button's visibility follows only a comparison with the empty string, so a null
		// button text leaves the button shown.
		if( a_ButtonText == string.Empty )
		{
			m_ButtonText.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			m_ButtonText.transform.parent.gameObject.SetActive( true );
		}

		if( m_WeaponsParent != null )
		{
			m_WeaponsParent.SetActive( false );
		}
		if( m_ArmourParent != null )
		{
			m_ArmourParent.SetActive( false );
		}
	}
	
	/// <summary>
	/// Item mode. The title comes from the item name. Equipment gets rarity, stats, perks, required
	/// level and comparison icons; other items get their description. Unlike InitPopup, it does not
	/// re-enable m_Type or m_Cost first, and it keeps the coin icon shown whatever a_Cost is.
	/// a_CostTokens picks the token sprite instead of the coin sprite.
	/// </summary>
	public void InitItemPopup( adv_Item a_Item, Texture a_DisplayImage = null, string a_ButtonText = "", string a_Type = "", string a_Cost = "", bool a_CostTokens = false, bool a_Identical = false )
	{
		m_Title.text = a_Item.m_Name;
		
		if( a_DisplayImage != null )
		{
			m_DisplayImage.mainTexture = a_DisplayImage;
		}
		m_ButtonText.text = a_ButtonText;
		
		m_Type.text = a_Type;
		m_Cost.text = a_Cost;

		if( m_NotEnoughGoldParent != null )
		{
			m_NotEnoughGoldParent.SetActive( false );
		}
		if( m_NotEnoughTokensParent != null )
		{
			m_NotEnoughTokensParent.SetActive( false );
		}

		if( m_WeightIcon != null )
		{
			m_WeightIcon.gameObject.SetActive( false );
		}

		if( m_BuffIcon != null )
		{
			m_BuffIcon.gameObject.SetActive( false );
		}

		if( m_PerkIcon != null )
		{
			m_PerkIcon.gameObject.SetActive( false );
		}

		if( m_ComparisonIcon != null )
		{
			m_ComparisonIcon.gameObject.SetActive( false );
		}

		if( m_CoinIcon != null )
		{
			m_CoinIcon.gameObject.SetActive( true );
		}

		if( m_Level != null )
		{
			m_Level.gameObject.SetActive( false );
		}

		if( m_RarityLabel != null )
		{
			m_RarityLabel.gameObject.SetActive( false );
		}

		if( m_IdenticalEquipmentWarning != null )
		{
			m_IdenticalEquipmentWarning.gameObject.SetActive( false );
		}

		if( a_CostTokens )
		{
			m_CoinIcon.spriteName = "Icon_GreenToken";
		}
		else
		{
			m_CoinIcon.spriteName = "Icon_Coin";
		}

		// An identical item shows the warning and hides the button; the final button check repeats
		// the hiding so the button stays hidden.
		if( a_Identical )
		{
			m_IdenticalEquipmentWarning.gameObject.SetActive( true );
			m_ButtonText.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			if( m_IdenticalEquipmentWarning != null )
			{
				m_IdenticalEquipmentWarning.gameObject.SetActive( false );
			}
		}

		// Level requirements are compared against the hero level capped at 40. A level 45 hero
		// counts as 40, so an item requiring 42 gets the colored text and one requiring 40 does
		// not.
		int t_HeroLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int t_CapLevel = Mathf.Min( t_HeroLevel, 40 );

		if( a_Item is adv_Equipment )
		{
			// HoverTooltip sets the buff and perk sprites for any equipment, before the weapon or
			// armour branch runs.
			HoverTooltip.SetBuffSprite( m_BuffIcon, a_Item as adv_Equipment );
			HoverTooltip.SetPerkSprite( m_PerkIcon, a_Item as adv_Equipment );

			m_RarityLabel.gameObject.SetActive( true );

			// The rarity text uses NGUI color tags closed by [-]. CAPTAIN_EQUIPMENT shows the same
			// label as UNIQUE, and an unmatched rarity keeps the label's previous text.
			if( a_Item.m_Rarity == adv_ItemStructs.Rarity.COMMON )
			{
				m_RarityLabel.text = "[888888]Common[-]";
			}
			else if( a_Item.m_Rarity == adv_ItemStructs.Rarity.RARE )
			{
				m_RarityLabel.text = "[42A9CC]Rare[-]";
			}
			else if( a_Item.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY )
			{
				m_RarityLabel.text = "[C879FF]Legendary[-]";
			}
			else if( a_Item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE )
			{
				m_RarityLabel.text = "[D8BF00]Unique[-]";
			}
			else if( a_Item.m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT )
			{
				m_RarityLabel.text = "[D8BF00]Unique[-]";
			}

			if( a_Item is adv_Weapon )
			{
				adv_Weapon t_Weapon = a_Item as adv_Weapon;

				// Weapons show the stats block instead of the description, and m_Type keeps the
				// a_Type passed in.
				m_WeaponsParent.SetActive( true );
				m_ArmourParent.SetActive( false );
				m_Description.gameObject.SetActive( false );

				m_DPS.text = "DPS: [FFFFFF]" + t_Weapon.GetDPS().ToString( "F1" ) + "[-]";
				m_Damage.text = "Damage: [FFFFFF]" + Mathf.CeilToInt( t_Weapon.DamagePerHit ).ToString() + "[-]";
				// Attack speed is 100 divided by the swing duration, rounded by N0: a swing
				// duration of 0.8 gives 125.
				m_AttackSpeed.text = "Attack Speed: [FFFFFF]" + (100f / t_Weapon.SwingDuration).ToString( "N0" ) + "[-]";
				// The critical value is treated as a fraction and rounded up, so 0.125 becomes
				// 12.5 and shows 13%. The bonuses go into the same label on a new line, joined
				// with "," and no space, unlike the armour bonuses.
				m_CriticalChance.text = "Critical Chance: [FFFFFF]" + Mathf.CeilToInt( t_Weapon.CalculateCriticalValue() * 100f ).ToString() + "%[-]";
				m_CriticalChance.text += "\nBonuses: [FFFFFF]" + t_Weapon.ReturnBonusStatsString( "," ) + "[-]";

				m_WeaponPerkType.text = "Perks: [FFFFFF]" + t_Weapon.ReturnPerksString() + "[-]";

				m_WeaponPerkDescription.text = t_Weapon.GetPerkDescription();

				m_Level.gameObject.SetActive( true );

				// The comparison is strictly below, so a capped level equal to the requirement
				// gets plain text.
				if( t_CapLevel < t_Weapon.m_Level )
				{
					m_Level.text = "[FF2222]Required Level: " + t_Weapon.m_Level.ToString() + "[-]";
				}
				else
				{
					m_Level.text = "Required Level: " + t_Weapon.m_Level.ToString();
				}

				if( m_IconColour != null )
				{
					m_IconColour.mainTexture = HoverTooltip.GetIconColour( t_Weapon );
				}

				if( m_ComparisonIcon != null )
				{
					m_ComparisonIcon.gameObject.SetActive( true );
					m_ComparisonIcon.spriteName = HoverTooltip.GetComparisonSpriteName( t_Weapon );
				}
			}
			else if( a_Item is adv_Armour )
			{
				adv_Armour t_Armour = a_Item as adv_Armour;

				// Talismans always read Unique, overriding the rarity text set above.
				if( t_Armour.m_Slot == EquipmentSlot.TALISMAN )
				{
					m_RarityLabel.text = "[D8BF00]Unique[-]";
				}

				m_WeaponsParent.SetActive( false );
				m_ArmourParent.SetActive( true );
				m_Description.gameObject.SetActive( false );

				m_Defence.text = "Armor: [FFFFFF]" + Mathf.CeilToInt( t_Armour.OverallArmour() ).ToString( "N0" )+ "[-]";
				m_SpeedMod.text = "Speed Modifier: [FFFFFF]" + t_Armour.GetSpeedModString() + "[-]";
				m_SlotType.text = "Slot: [FFFFFF]" + DatabaseBaseObject.ToCamelCase( t_Armour.m_Slot.ToString() ) + "[-]";
				m_Bonuses.text = "Bonuses: [FFFFFF]" + t_Armour.ReturnBonusStatsString( ", " ) + "[-]";

				m_ArmourPerkType.text = "Perks: [FFFFFF]" + t_Armour.ReturnPerksString() + "[-]";

				m_ArmourPerkDescription.text = t_Armour.GetPerkDescription();

				// Armour replaces the caller's a_Type with its weight class; any weight other than
				// LIGHT reads Heavy Armor.
				m_Type.text = t_Armour.m_WeightClass == ArmourWeight.LIGHT ? "Light" : "Heavy";
				m_Type.text += " Armor";

				m_Level.gameObject.SetActive( true );
				
				if( t_CapLevel < t_Armour.m_Level )
				{
					m_Level.text = "[FF2222]Required Level: " + t_Armour.m_Level.ToString() + "[-]";
				}
				else
				{
					m_Level.text = "Required Level: " + t_Armour.m_Level.ToString();
				}

				if( m_IconColour != null )
				{
					m_IconColour.mainTexture = HoverTooltip.GetIconColour( t_Armour );
				}

				if( m_ComparisonIcon != null )
				{
					m_ComparisonIcon.gameObject.SetActive( true );
					m_ComparisonIcon.spriteName = HoverTooltip.GetComparisonSpriteName( t_Armour );
				}

				if( m_WeightIcon != null )
				{
					m_WeightIcon.gameObject.SetActive( true );
					m_WeightIcon.spriteName = HoverTooltip.GetArmourWeightSpriteName( t_Armour );
				}
			}
		}
		else
		{
			// Non-equipment items hide both stat blocks, show the description and hide the icon
			// colour texture.
			m_WeaponsParent.SetActive( false );
			m_ArmourParent.SetActive( false );
			
			m_Description.gameObject.SetActive( true );
			m_Description.text = a_Item.m_Description;

			if( a_Item is adv_Furniture )
			{
				adv_Furniture t_Furniture = a_Item as adv_Furniture;

				m_Level.gameObject.SetActive( true );

				if( t_CapLevel < t_Furniture.m_LevelReq )
				{
					m_Level.text = "[FF2222]Required Level: " + t_Furniture.m_LevelReq.ToString( "N0" ) + "[-]";
				}
				else
				{
					m_Level.text = "Required Level: " + t_Furniture.m_LevelReq.ToString( "N0" );
				}
				
				// Furniture replaces the description with its bond points, and N0 adds the current
				// culture's group separator, for example to 1500.
				m_Description.text = "Bond Points: " + t_Furniture.m_BondAmount.ToString( "N0" );
			}
			else
			{
				m_Level.text = "Required Level: [FFFFFF]No level requirement[-]";
			}

			if( m_IconColour != null )
			{
				m_IconColour.gameObject.SetActive( false );
			}
		}

		gameObject.SetActive( true );

		// a_Identical hides the button even when button text is given.
		if( a_ButtonText == string.Empty || a_Identical )
		{
			m_ButtonText.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			m_ButtonText.transform.parent.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Shows the popup with the quest panel and either the gold or the tokens notice, then starts
	/// DelayedCancel. The panel and both parents are used without null checks here, so they must be
	/// assigned.
	/// </summary>
	public void InitNotEnoughCoins( bool a_IsCoin )
	{
		// Activation comes first because Unity cannot start a coroutine on an inactive object.
		gameObject.SetActive( true );
		m_NotEnoughQuestPanel.gameObject.SetActive( true );

		if( a_IsCoin )
		{
			m_NotEnoughGoldParent.SetActive( true );
			m_NotEnoughTokensParent.SetActive( false );
		}
		else
		{
			m_NotEnoughGoldParent.SetActive( false );
			m_NotEnoughTokensParent.SetActive( true );
		}
		
		StartCoroutine ( DelayedCancel() );
	}
	
	/// <summary>
	/// Waits one frame, then takes the cancel path, which raises OnCancelButtonClicked and
	/// deactivates the popup, so cancel subscribers fire without any click.
	/// </summary>
	IEnumerator DelayedCancel()
	{
		yield return null;
		OnCancelButtonClick();
	}

	/// <summary>
	/// Always shows the icon. true picks the coin sprite and false the token sprite, the reverse of
	/// the meaning of InitItemPopup's a_CostTokens.
	/// </summary>
	public void SetCoinIcon( bool a_Coin )
	{
		if( m_CoinIcon != null )
		{
			m_CoinIcon.gameObject.SetActive( true );

			if( a_Coin )
			{
				m_CoinIcon.spriteName = "Icon_Coin";
			}
			else
			{
				m_CoinIcon.spriteName = "Icon_GreenToken";
			}
		}
	}

	private void OnAcceptButtonClick()
	{
		if( OnAcceptButtonClicked != null )
		{	
			OnAcceptButtonClicked();
		}

		gameObject.SetActive( false );
	}
	
	private void OnCancelButtonClick()
	{
		if( OnCancelButtonClicked != null )
		{
			OnCancelButtonClicked();
		}

		gameObject.SetActive( false );
	}
}
