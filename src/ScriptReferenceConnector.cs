/*
 * Gives scripts static access to one scene object that holds inspector-assigned scripts, effect
 * pools, a GUI camera, panels, materials and prefabs. The shared instance is taken by the first
 * connector to wake, or found in the scene on first use by any static getter through
 * CheckInstance, so getters work even before Awake runs. Each getter logs a warning and returns
 * null when no connector exists; an unassigned field also yields null, but with no warning.
 * Getters for the newer skill effects route through one shared helper instead of repeating the
 * null checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptReferenceConnector : MonoBehaviour
{
	/// <summary>
	/// Shared instance; Unity's overloaded null test makes a destroyed connector count as missing,
	/// so CheckInstance searches the scene again.
	/// </summary>
	private static ScriptReferenceConnector m_Instance;
	
	/// <summary>
	/// Searched in array order by GetScriptReference and GetScriptReferences; null slots are
	/// skipped, and a script matches any T it derives from.
	/// </summary>
	public MonoBehaviour[] m_ScriptReferences;

	public Camera m_3DWorldGUICamera;

	// Particle Emitters
	public scrParticleEffectManager m_BloodEffect;
	public scrParticleEffectManager m_FireEffect;
	public scrParticleEffectManager m_HealEffect;
	public scrParticleEffectManager m_StunEffect;
	public scrParticleEffectManager m_SlowdownEffect;
	public scrParticleEffectManager m_ChargeEffect;
	public scrParticleEffectManager m_BurstEffect;
	public scrParticleEffectManager m_BadGetHitEffect;
	public scrParticleEffectManager m_GoodGetHitEffect;
	public scrParticleEffectManager m_newskill_GetOverHereEffect;
	public scrParticleEffectManager m_newskill_FoxSpeedEffect;
	public scrParticleEffectManager m_newskill_FoxTailEffect;
	public scrParticleEffectManager m_newskill_DecoyEffect;
	public scrParticleEffectManager m_newskill_TigerClawEffect;
	
	// VFX
	public scrParticleEffectManager m_PetQuickTeleportEffect;

	public SettingsPanel m_SettingsPanel;

	public scrGui_BarGraph m_PetHPBar;

	/// <summary>
	/// The selection ring materials have no getter in this class and are read through Instance
	/// directly.
	/// </summary>
	public Material m_SelectionRingMaterial_Grey;
	public Material m_SelectionRingMaterial_Green;
	public Material m_SelectionRingMaterial_Yellow;
	public Material m_SelectionRingMaterial_Orange;
	public Material m_SelectionRingMaterial_Red;
	public Material m_SelectionRingMaterial_Lilac;
	public Material m_SelectionRingMaterial_Purple;
	
	public GameObject m_PetArriveEffect;
	public GameObject m_PetDepartEffect;
	public GameObject m_EvilPetArriveEffect;
	public GameObject m_EvilPetDepartEffect;
	
	public GameObject m_PoisonedEffectPrefab;
	
	public GameObject m_Player_Perk_FireTrailPrefab;
	public GameObject m_Player_Perk_ExplodeEnemiesPrefab;
	public GameObject m_Player_Perk_DamageAttackersPrefab;
	
	// Enemy Perk Related
	public GameObject m_Player_Perk_MoreEnemiesMoreDamage;
	public GameObject m_Player_Perk_SameTargetDamageAccumulator;
	public GameObject m_Player_Perk_LowHealthMoreDamage;
	
	// Pet Perk Related
	public GameObject m_Player_Perk_RegenHPOnPetAttack;
	
	public scrGui_BarGraph m_EnemyHealthBarPrefab;
	
	public AnimationClip m_BackupBileAnim;
	
	public ScriptReferenceConnector()
	{
	}
	
	/// <summary>
	/// Runs the lazy scene lookup first, so this can still return null when no connector exists;
	/// the callers below test the result.
	/// </summary>
	public static ScriptReferenceConnector Instance
	{
		get
		{
			CheckInstance();
			
			return m_Instance;
		}
	}
	
	/// <summary>
	/// A later connector never replaces an instance that is already set, whether it came from
	/// another Awake or from a scene lookup.
	/// </summary>
	void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}
	
	/// <summary>
	/// Returns the first array entry assignable to T, so with two matching scripts the earlier slot
	/// wins; logs a warning and returns null when none match or no connector exists.
	/// </summary>
	public static T GetScriptReference<T>() where T: MonoBehaviour
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			// Return the first object with matching type
			foreach (MonoBehaviour script in m_Instance.m_ScriptReferences)
			{
				if (script != null && script is T)
				{
					return script as T;
				}
			}
			
			// Couldn't find the specified type
			Debug.LogWarning("Script Reference Connector has no reference to a script of the specified type!.");
			return null;
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	/// <summary>
	/// Unlike the single lookup, no match gives an empty array with no warning, while a missing
	/// connector gives null, so callers must handle both.
	/// </summary>
	public static T[] GetScriptReferences<T>() where T: MonoBehaviour
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			List<T> scripts = new List<T>();
			
			// Collect all objects with the matching type
			foreach (MonoBehaviour script in m_Instance.m_ScriptReferences)
			{
				if (script != null && script is T)
				{
					scripts.Add(script as T);
				}
			}
			
			// ToArray builds a new array, so callers may keep the result while the inspector array
			// changes.
			return scripts.ToArray();
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	/// <summary>
	/// Warns only when no connector exists; an unassigned camera comes back as null silently.
	/// </summary>
	public static Camera Get3DWorldGUICamera()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			return m_Instance.m_3DWorldGUICamera;
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	/// <summary>
	/// FindObjectOfType returns only active objects, so an inactive connector is not picked up
	/// here.
	/// </summary>
	static void CheckInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = (ScriptReferenceConnector) FindObjectOfType(typeof(ScriptReferenceConnector));
		}
	}
	
	/// <summary>
	/// The per-effect getters share one shape: find the instance, return the field (null if
	/// unassigned, with no warning), or warn and return null when there is no connector.
	/// </summary>
	public static scrParticleEffectManager GetBloodEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_BloodEffect != null)
			{
				return m_Instance.m_BloodEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetFireEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_FireEffect != null)
			{
				return m_Instance.m_FireEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetHealEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_HealEffect != null)
			{
				return m_Instance.m_HealEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetStunEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_StunEffect != null)
			{
				return m_Instance.m_StunEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetSlowdownEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_SlowdownEffect != null)
			{
				return m_Instance.m_SlowdownEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetChargeEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_ChargeEffect != null)
			{
				return m_Instance.m_ChargeEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetBurstEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_BurstEffect != null)
			{
				return m_Instance.m_BurstEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetBadGetHitEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_BadGetHitEffect != null)
			{
				return m_Instance.m_BadGetHitEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager GetGoodGetHitEffect()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_GoodGetHitEffect != null)
			{
				return m_Instance.m_GoodGetHitEffect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	/// <summary>
	/// Takes a field already read by the caller; the Instance test in each caller has already run
	/// the lookup, so a missing connector arrives here as a null argument and is then reported by
	/// the warning below.
	/// </summary>
	static scrParticleEffectManager GetGenericEffect(scrParticleEffectManager effect)
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (effect != null)
			{
				return effect;
			}
			else
			{
				return null;
			}
		}
		
		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	public static scrParticleEffectManager	GetGetOverHereEffect()
	{
		// Reads m_Instance directly only after Instance has confirmed it exists, so the field
		// access cannot hit a null connector.
		return GetGenericEffect( Instance != null ? m_Instance.m_newskill_GetOverHereEffect : null );
	}

	public static scrParticleEffectManager	GetFoxSpeedEffect()
	{
		return GetGenericEffect( Instance != null ? m_Instance.m_newskill_FoxSpeedEffect : null );
	}

	public static scrParticleEffectManager	GetFoxTailEffect()
	{
		return GetGenericEffect( Instance != null ? m_Instance.m_newskill_FoxTailEffect : null );
	}
	
	public static scrParticleEffectManager	GetDecoyEffect()
	{
		return GetGenericEffect( Instance != null ? m_Instance.m_newskill_DecoyEffect : null );
	}
	
	public static scrParticleEffectManager	GetTigerClawEffect()
	{
		return GetGenericEffect( Instance != null ? m_Instance.m_newskill_TigerClawEffect : null );
	}
	
	public static scrParticleEffectManager GetPetQuickTeleportEffect()
	{
		return GetGenericEffect(Instance != null ? m_Instance.m_PetQuickTeleportEffect : null);
	}
	
	/// <summary>
	/// Follows the effect-getter pattern for the settings panel; callers get null with no warning
	/// when the panel is unassigned.
	/// </summary>
	public static SettingsPanel GetSettingsPanel()
	{
		CheckInstance();

		if (m_Instance != null)
		{
			if (m_Instance.m_SettingsPanel != null)
			{
				return m_Instance.m_SettingsPanel;
			}
			else
			{
				return null;
			}
		}

		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
	
	/// <summary>
	/// Same pattern for the pet health bar; a null result means either no connector (warned) or no
	/// bar assigned (silent).
	/// </summary>
	public static scrGui_BarGraph GetPetHPBar()
	{
		CheckInstance();
		
		if (m_Instance != null)
		{
			if (m_Instance.m_PetHPBar != null)
			{
				return m_Instance.m_PetHPBar;
			}
			else
			{
				return null;
			}
		}

		Debug.LogWarning("Script Reference Connector has no instance - please add it to the scene and hook up some scripts that need to be accessed!");
		return null;
	}
}
