using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;

/// <summary>
/// Caches the armour and weapon base stats read from the database and applies them to items. The
/// caches are cleared on return to the main menu and rebuilt on the next lookup.
/// </summary>
public class BaseStatsManager : MonoBehaviour
{
	private static BaseStatsManager _instance;
	
	private adv_ArmourBaseStat[] m_ArmourBaseStats = null;
	private adv_WeaponBaseStat[] m_WeaponBaseStats = null;
	
	private bool _OpenedDB = false;
	
	public static BaseStatsManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (BaseStatsManager) FindObjectOfType(typeof(BaseStatsManager));
			}
			
			return _instance;
		}
	}
	
	void Awake()
	{
		// Awake sets the instance directly, so the instance getter only falls back to a scene
		// search before Awake has run.
		_instance = this;
		
		// Upon database load, store our database's base stats type (we'll open/close db...).
		ListenForDatabaseOpenedEvent(OnDatabaseOpened);
	}
	
	void OnLevelWasLoaded(int level)
	{
		if (JALVIBEXApplication.loadedLevelName == "scMainMenu")
		{
			// Clear base stat data on unload
			m_ArmourBaseStats = null;
			m_WeaponBaseStats = null;
		}
	}
	
	public adv_ArmourBaseStat[] GetAllArmourBaseStats()
	{
		return m_ArmourBaseStats;
	}
	
	public adv_WeaponBaseStat[] GetAllWeaponBaseStats()
	{
		return m_WeaponBaseStats;
	}
	
	/// <summary>
	/// Returns the first entry that matches both weight class and slot, or null if none matches.
	/// </summary>
	public adv_ArmourBaseStat GetArmourBaseStat(ArmourWeight a_WeightClass, EquipmentSlot a_EqType)
	{
		CheckArmourBaseStats();
		
		foreach (adv_ArmourBaseStat ArmourBaseStat in m_ArmourBaseStats)
		{
			if (ArmourBaseStat.m_WeightClass == a_WeightClass &&
			    ArmourBaseStat.m_EqType == a_EqType)
			{
				return ArmourBaseStat;
			}
		}
		
		return null;
	}

	public adv_WeaponBaseStat GetWeaponBaseStat(WeaponClass a_WeaponType)
	{
		CheckWeaponBaseStats();
		
		foreach (adv_WeaponBaseStat WeaponBaseStat in m_WeaponBaseStats)
		{
			if (WeaponBaseStat.m_WeaponType == a_WeaponType)
			{
				return WeaponBaseStat;
			}
		}
		
		return null;
	}
	
	public void LoadInArmourBaseStat(adv_Armour a_Armour)
	{
		adv_ArmourBaseStat ArmourBaseStat = GetArmourBaseStat(a_Armour.m_WeightClass, a_Armour.m_Slot);

		if (ArmourBaseStat != null)
		{
			a_Armour.m_BaseArmour = ArmourBaseStat.m_Defence;
			a_Armour.m_SpeedModifier = ArmourBaseStat.m_SpeedMod;
		}
		else
		{
			Debug.LogError("Armour Base Stat is null for weight class [" + a_Armour.m_WeightClass + "] in slot [" + a_Armour.m_Slot + "].");
		}
	}
	
	public void LoadInWeaponBaseStat(adv_Weapon a_Weapon)
	{
		adv_WeaponBaseStat WeaponBaseStat = GetWeaponBaseStat(a_Weapon.m_WeaponType);
		// There is no null check here, unlike the armour version. A weapon class with no base stat
		// entry throws.
		a_Weapon.m_BaseDamage = WeaponBaseStat.m_Damage;
		// SpeedFactor 0 gives MaxDuration and 1 gives MinDuration, so a higher factor means faster
		// attacks. Lerp clamps the factor to the 0 to 1 range.
		a_Weapon.m_AttackSpeed = Mathf.Lerp(WeaponBaseStat.m_MaxDuration, WeaponBaseStat.m_MinDuration, a_Weapon.m_SpeedFactor);
	}

	private void CheckArmourBaseStats()
	{
		// An empty array counts as not loaded, so a database with no armour types is re-queried on
		// every lookup.
		if (m_ArmourBaseStats == null ||
		    m_ArmourBaseStats.Length == 0)
		{
			// Ensure the db is open.
			OpenDatabase();
			
			List<adv_ArmourBaseStat> baseStatList = new List<adv_ArmourBaseStat>();
			
			// Load in stats from db
			foreach (DatabaseArmourType DbArmourType in DatabaseManagerSpiritAnimals.m_DatabaseData.m_ArmourTypes)
			{
				baseStatList.Add(DbArmourType.ToArmourBaseStat());
			}
			
			m_ArmourBaseStats = baseStatList.ToArray();
			
			// If we opened the db, close it...
			CloseDatabase();
		}
	}
	
	private void CheckWeaponBaseStats()
	{
		if (m_WeaponBaseStats == null ||
		    m_WeaponBaseStats.Length == 0)
		{
			OpenDatabase();
			
			List<adv_WeaponBaseStat> baseStatList = new List<adv_WeaponBaseStat>();
			
			// Load in stats from db
			foreach (DatabaseWeaponType DbWeaponType in DatabaseManagerSpiritAnimals.m_DatabaseData.m_WeaponTypes)
			{
				baseStatList.Add(DbWeaponType.ToWeaponBaseStat());
			}
			
			m_WeaponBaseStats = baseStatList.ToArray();
			
			CloseDatabase();
		}
	}
	
	private void OnDatabaseOpened()
	{
		CheckArmourBaseStats();
		CheckWeaponBaseStats();
	}
	
	private void OpenDatabase()
	{
		// Records whether this call opened the database, so CloseDatabase only closes a connection
		// it opened itself.
		_OpenedDB = false;
		
		if (!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			_OpenedDB = true;
			DatabaseManagerSpiritAnimals.OpenDatabase();
		}
	}
	
	private void CloseDatabase()
	{
		if (_OpenedDB)
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
		}
	}
	
	/// <summary>
	/// This listens for database opened event to call an action
	/// or, if the database is already open, it'll call the listener right away since it missed the event.
	/// NOTE: This is because the event "OnDatabaseOpened" is often
	/// invoked right when the database opens (since it happens so quick) and the listener may not have time to latch onto
	/// the event. This method will always call the action as soon as the listener is registered if the db is already loaded!
	/// </summary>
	/// <param name='a_ActionToCall'>
	/// The action to call.
	/// </param>
	public void ListenForDatabaseOpenedEvent(System.Action a_ActionToCall)
	{
		if (a_ActionToCall == null)
			return;
		
		if (DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			a_ActionToCall();
		}
		else
		{
			DatabaseManagerSpiritAnimals.OnDatabaseOpened += a_ActionToCall;
		}
	}
}
