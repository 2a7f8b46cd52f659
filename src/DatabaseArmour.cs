/*
 * Describes an armour item record that stores weight class, defence, tier, armour type and pet
 * restriction on top of the equipment data it inherits. SaveToDictionary and LoadFromDictionary
 * round-trip these fields under fixed keys, and IsSameAs compares them before deferring to the
 * base comparison. ToItem builds a runtime armour item from the record. For body slots outside
 * development rarity, ToItem also derives a 2D icon path, which it gets by matching the 3D asset
 * tag against two index-aligned name tables. GetAllRequiredAssetBundleTags uses the same path and
 * the same slot and rarity test to add that icon's asset bundle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static adv_ItemStructs;
using SpiritStructs;

[Serializable]
public class DatabaseArmour : DatabaseEquipment
{
	public const string ARMOUR_JSON_TAG = "IsArmour";
	
	private int 	m_ArmourWeightClass; 
	private float 	m_ArmourDefence;
	private int 	m_Tier;
	private int 	m_ArmourType;
	/// <summary>
	/// Defaults to 3, and LoadFromDictionary uses the same default when the key is absent, so a
	/// record that never set it keeps 3.
	/// </summary>
	private int 	m_PetRestriction = 3;
	
	/// <summary>
	/// Static, so switching it changes the names that GetSingularName returns for every armour
	/// instance at once.
	/// </summary>
	public static bool m_ShowEnchantmentEndings = true;

	
    /// <summary>
    /// Short set names parsed from the 3D asset tag; entry i pairs with armourIconSetNames[i], so
    /// both arrays must keep the same order and length (31 each). The empty entry at index 0
    /// matches an empty parsed name and yields "LT1Cotton".
    /// </summary>
    private string[] armourAssetSetNames = new string[] 
	{
		"",

	    //Tier 1
		"rough",

	    //Tier 2
		"greenWeave",
		"mercenary",
		"rogue",

	    //Tier 3
		"kabuto",
		"lm",
		"scale",

	    //Tier 4
		"brig",
		"raid",
		"reptilian",

	    //Tier 5
		"eche",
		"horned",
		"overGrowth",
		"van",
		"wander",

		//Tier 2 HEAVY
		"ranger",
		"scout",
		"thug",
		
		//Tier 3 HEAVY
		"chivalry",
		"footsoldier",
		"knight",

		//Tier 4 HEAVY
		"beserker",
		"dragonbin",
		"warrior",

		//Tier 5 HEAVY
		"guard",
		"legion",
		"pain",
		"saviour",
		"trooper",
		"dragonkin"
    };
    
    
	/// <summary>
	/// Icon base names, looked up only by the index found in armourAssetSetNames; inserting or
	/// removing an entry in one array without the other shifts every later mapping.
	/// </summary>
	private string[] armourIconSetNames = new string[] 
	{
		//Tier 1
		"LT1Cotton",
		"LT1Rough",

	    //Tier 2
		"LT2GreenWeave",
		"LT2Mercenary",
		"LT2Rogue",

	    //Tier 3
		"LT3Kabuto",
		"LT3LightMail",
		"LT3Scale",

	    //Tier 4
		"LT4Brigand",
		"LT4Raid",
		"LT4Reptilian",

	    //Tier 5
		"LT5Echelon",
		"LT5Horned",
		"LT5OverGrowth",
		"LT5Vanguard",
		"LT5Wanderer",
		
		//Tier 2 HEAVY
		"HT2Ranger",
		"HT2Sentry",
		"HT2Thug",
		
		//Tier 3 HEAVY
		"HT3Chivalry",
		"HT3FootSoldier",
		"HT3Knight",

		//Tier 4 HEAVY
		"HT4Bezerker",
		"HT4Dragonbin",
		"HT4Warrior",

		//Tier 5 HEAVY
		"HT5Guardian",
		"HT5Legion",
		"HT5PainKiller",
		"HT5Savior",
		"HT5Trooper",
		"HT4Dragonbin"
	};

	
	
	public DatabaseArmour():base()
	{
	}		
	
	/// <summary>
	/// Lets the base copy its fields first, then copies the five armour fields.
	/// </summary>
	public DatabaseArmour(DatabaseArmour other):base(other)
	{
		m_ArmourWeightClass = other.m_ArmourWeightClass;
		m_ArmourDefence 	= other.m_ArmourDefence;
		m_Tier				= other.m_Tier;
		m_ArmourType		= other.m_ArmourType;
		m_PetRestriction	= other.m_PetRestriction;
	}
	
	
    public override string ToString()
    {
        return ("Armour - {Tag = " + this.GetItemTag() + ", WeightClass = " + m_ArmourWeightClass + "}");
    }
	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> json_Dict = base.SaveToDictionary();

		// Writes a true flag under ARMOUR_JSON_TAG next to the armour fields; the keys below must
		// stay identical to those read in LoadFromDictionary.
		json_Dict[ARMOUR_JSON_TAG] = true;
		json_Dict["armorWeightClass"] = m_ArmourWeightClass;
		json_Dict["armourDefence"] = m_ArmourDefence;
		json_Dict["tier"] = m_Tier;
		json_Dict["armourType"] = m_ArmourType;
		json_Dict["petRestriction"] = m_PetRestriction;

		return json_Dict;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// Loads the base fields first; if any read throws, fields already assigned keep their
			// new values and the rest keep their old ones, and only a warning is logged.
			base.LoadFromDictionary(jsonDict, mainThread);

			m_ArmourWeightClass = GetValueFromDict<int>(jsonDict, "armorWeightClass", 0);
			// Absent keys fall back to 0, except petRestriction, which falls back to 3.
			m_ArmourDefence = GetFloatValueFromDict(jsonDict, "armourDefence", 0);
			m_Tier = GetValueFromDict<int>(jsonDict, "tier", 0);
			m_ArmourType = GetValueFromDict<int>(jsonDict, "armourType", 0);
			m_PetRestriction = GetValueFromDict<int>(jsonDict, "petRestriction", 3);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
	
	public int GetArmourWeightClass()
	{
		return m_ArmourWeightClass;
	}
	
	public float GetArmourDefence()
	{
		return m_ArmourDefence; 
	}
	
	public int GetTier()
	{
		return m_Tier;
	}
	
	public int GetArmourType()
	{
		return m_ArmourType;
	}
	
	public int GetPetRestriction()
	{
		return m_PetRestriction;
	}
	
	public override string GetSingularName()
	{
		string suffix = string.Empty;
		
		// A suffix is added only for common items while the static flag is on, and this assumes at
		// least one base stat mod exists, because index 0 is read. LIGHT picks the first name and
		// any other weight class picks the second. For example, a light common item whose first
		// stat is DEX gets " of the Lion". A stat type not listed here adds no suffix.
		if(m_ShowEnchantmentEndings && GetItemRarity() == (int)adv_ItemStructs.Rarity.COMMON)
		{
			if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.STR)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Elk";
				}
				else
				{
					suffix = " of the Elephant";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.DEX)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Lion";
				}
				else
				{
					suffix = " of the Ape";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.INT)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Swan";
				}
				else
				{
					suffix = " of the Octopus";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.AGI)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Wolf";
				}
				else
				{
					suffix = " of the Leopard";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.WIS)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Serpent";
				}
				else
				{
					suffix = " of the Serpent";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.VIT)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Boar";
				}
				else
				{
					suffix = " of the Ram";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.SPD)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Falcon";
				}
				else
				{
					suffix = " of the Eagle";
				}
			}
			else if(GetBaseStatMods()[0].GetStatType() == (int)adv_ItemStructs.StatType.LUCK)
			{
				if(m_ArmourWeightClass == (int)ArmourWeight.LIGHT)
				{
					suffix = " of the Panda";
				}
				else
				{
					suffix = " of the Polar Bear";
				}
			}
		}
		
		return base.GetSingularName() + suffix;
	}

	public void SetArmourWeightClass(int a_ArmourWeightClass)
	{
		m_ArmourWeightClass = a_ArmourWeightClass;
	}

	public void SetArmourDefence(float a_ArmourDefence)
	{
		m_ArmourDefence = a_ArmourDefence; 
	}

	public void SetTier(int a_Tier)
	{
		m_Tier = a_Tier;
	}
	
	public void SetArmourType(int a_ArmourType)
	{
		m_ArmourType = a_ArmourType;
	}
	
	public void SetPetRestriction(int a_PetRestriction)
	{
		m_PetRestriction = a_PetRestriction;
	}
	
	private string Get2DAssetNameForPlayer()
	{
		string result = string.Empty;

		string specificShirtName = Get3DAssetTag();
		// Keeps the text before the first '_' and then the text after the last '-'. For example, a
		// tag "armour-scale_chest" becomes "armour-scale" and then "scale".
		string[] splitShirtName = specificShirtName.Split('_');
		specificShirtName = splitShirtName[0];
		splitShirtName = specificShirtName.Split('-');
		string shortShirtName = splitShirtName[splitShirtName.Length-1];

		for(int i= 0; i < armourAssetSetNames.Length; i++)
		{
			// Case-insensitive, and the first match wins.
			if(armourAssetSetNames[i].ToLower() == shortShirtName.ToLower())
			{
				result = armourIconSetNames[i];
				break;
			}
		}

		if(result != string.Empty)
		{
			// For a match, the path is weight folder + "Icon_" + icon name + "_" + slot text, e.g.
			// "Light/Icon_LT3Scale_" followed by the formatted slot.
			string weightFolder = m_ArmourWeightClass == (int)ArmourWeight.LIGHT ? "Light/" : "Heavy/";
			string resultPath = weightFolder + "Icon_" + result + "_" + ((FormattedSlotString)GetEQSlot()).ToString();
			return resultPath;
		}
		else
		{
			// For no match, the fallback name uses tier+1 with a floor of 1 for light and 2 for
			// other weights, has no folder and no underscore before the slot. For example, tier 0
			// heavy gives max(1, 2) = 2, so "Icon_T2H" plus the slot; tier 3 light gives
			// "Icon_T4L" plus the slot.
			return "Icon_T" + Mathf.Max(m_Tier+1,  m_ArmourWeightClass == (int)ArmourWeight.LIGHT ?  1  :  2 ).ToString() + (m_ArmourWeightClass == (int)ArmourWeight.LIGHT ? "L" : "H") + ((FormattedSlotString)GetEQSlot()).ToString();
		}
	}
	
	public override ItemType GetAdvItemType ()
	{
		return adv_ItemStructs.ItemType.ARMOR;
	}	
	
	public override adv_Item ToItem()
	{
		adv_Armour itemToReturn = new adv_Armour();
		
		// Fills the shared equipment fields first, so the armour-specific assignments below are
		// applied after them.
		ToEquipment(itemToReturn);
		
		itemToReturn.m_Type 				= this.GetAdvItemType();
		itemToReturn.m_WeightClass 			= (ArmourWeight)m_ArmourWeightClass;
		// Defence is passed through ClampStatValueByRarity with the item's rarity rather than
		// copied directly.
		itemToReturn.m_BaseArmourFactor 	= ClampStatValueByRarity(this.m_ArmourDefence, this.GetItemRarity());
		itemToReturn.m_Tier					= this.m_Tier;
		itemToReturn.m_ArmourType			= (ArmourType)m_ArmourType;
		itemToReturn.m_PetRestriction		= m_PetRestriction;
		
		// Head, gauntlets, boots and development-rarity items get no 2D path; this condition must
		// match the one in GetAllRequiredAssetBundleTags so that the bundle list covers the icon
		// that is set here.
		if(GetEQSlot() != ((int)PaperDollSlotID.HEAD) 
		&& GetEQSlot() != ((int)PaperDollSlotID.GAUNTLETS) 
		&& GetEQSlot() != ((int)PaperDollSlotID.BOOTS) 
		&& GetItemRarity() != ((int)adv_ItemStructs.Rarity.DEVELOPMENT))
		{
			itemToReturn.m_2DDataID = "Assets/Resources/2D-Assets/Armour/PNG/" + Get2DAssetNameForPlayer();
		}

		return itemToReturn;
	}
	
	public override bool IsSameAs(DatabaseBaseObject baseOther)
	{
		// A non-armour or null argument returns false before the base is called. Defence is
		// compared with exact float equality.
		DatabaseArmour other = baseOther as DatabaseArmour;
		
		if(other == null)
		{
			return false;
		}
		
		if(m_ArmourWeightClass 	!= other.m_ArmourWeightClass)
		{
			return false;
		}
		
		if(m_ArmourDefence 		!= other.m_ArmourDefence )
		{
			return false;
		}
		
		if(m_Tier				!= other.m_Tier)
		{
			return false;
		}
		
		if(m_ArmourType			!= other.m_ArmourType)
		{
			return false;
		}
		
		if(m_PetRestriction		!= other.m_PetRestriction)
		{
			return false;
		}
		
		return base.IsSameAs(baseOther);
	}
	
	public override List<string> GetAllRequiredAssetBundleTags()
	{
		List<string> returnList = base.GetAllRequiredAssetBundleTags();
		
		if(GetEQSlot() != ((int)PaperDollSlotID.HEAD) 
		&& GetEQSlot() != ((int)PaperDollSlotID.GAUNTLETS) 
		&& GetEQSlot() != ((int)PaperDollSlotID.BOOTS) 
		&& GetItemRarity() != ((int)adv_ItemStructs.Rarity.DEVELOPMENT))
		{
			// Adds a bundle tag only when the derived icon name exists in the shared 2D asset
			// database; an unknown name adds nothing.
			Database2DAsset dataBase2d = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase2DAsset(Get2DAssetNameForPlayer());
			
			if(dataBase2d != null)
			{
				returnList.Add(dataBase2d.GetBelongsToAssetBundleTag());
			}
		}
		
		return returnList;
	}
}
