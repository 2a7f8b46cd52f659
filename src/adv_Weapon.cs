/*
 * Weapon data built on adv_Equipment, with damage, DPS and crit maths driven by per-class base
 * stats and shared constants. Attack speed and crit chance use -1 to mean "not computed yet" and
 * are filled in on first use. The static constants load from ConstantsHolder on the first damage
 * calculation. Crit chance is chosen so that the plain stats plus crits average out to the DPS the
 * stats would give with the crit factor folded in.
 */
using UnityEngine;
using System;

[Serializable]
public class adv_Weapon : adv_Equipment
{
    /// <summary>
    /// -1 means not yet computed. SwingDuration fills it in from the base stats and keeps the
    /// result.
    /// </summary>
    public float m_AttackSpeed          = -1.0f;
    /// <summary>
    /// -1 means not yet computed. CalculateCriticalValue stores a fraction here, for example 0.1.
    /// </summary>
    public float m_CritChance			= -1.0f;
	public WeaponClass m_WeaponType;
    public DatabaseWeaponAsset m_WeaponModularAsset;
    public string[] m_SwingSounds		= new string[0];
    public string[] m_HitSounds			= new string[0];

    public float m_BaseDamage;
    public float m_DamageSpread;
    public float m_SpeedFactor;
    public float m_CritFactor;

    private float m_DamagePerHit;

    public adv_Weapon() : base()
    {

    }
   
    // Copy constructor.
    public adv_Weapon(adv_Weapon a_Copy) : base(a_Copy)
    {
        m_WeaponType	= a_Copy.m_WeaponType;
        m_BaseDamage    = a_Copy.m_BaseDamage;
        m_AttackSpeed   = a_Copy.m_AttackSpeed;
        m_DamageSpread  = a_Copy.m_DamageSpread;
        m_CritChance	= a_Copy.m_CritChance;
        m_SpeedFactor   = a_Copy.m_SpeedFactor;
        m_CritFactor    = a_Copy.m_CritFactor;
        // The sound arrays are assigned by reference, so the copy and the source share the same
        // arrays.
        m_SwingSounds	= a_Copy.m_SwingSounds;
        m_HitSounds		= a_Copy.m_HitSounds;
        m_WeaponModularAsset = a_Copy.m_WeaponModularAsset;
    }

    static bool _HasInitialised = false;
    private static float _ModifierDPSLevel;
    private static float _ModifierDPSScaling;
    private static int _LevelCap;

    /// <summary>
    /// ConstantsHolder.instance must be ready before the first damage calculation, because that
    /// calculation triggers this.
    /// </summary>
    private static void Init()
    {
        _HasInitialised = true;
        _ModifierDPSLevel = ConstantsHolder.instance.GetByTag("MODIFIER_PLAYER_DAMAGE_LEVEL").m_Float;
        _ModifierDPSScaling = ConstantsHolder.instance.GetByTag("MODIFIER_PLAYER_DAMAGE_SCALING").m_Float;
        _LevelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
    }

    public const float m_CritDamageMult = 3.0f;

    public float GetDPS()
    {
        adv_WeaponBaseStat baseStat = BaseStatsManager.instance.GetWeaponBaseStat(m_WeaponType);
        float damage = baseStat.m_Damage;
        // Uses the class base-stat damage, not m_BaseDamage.
        return CalculateSameDPSOfWeaponNoCrit(baseStat.m_MinDuration, baseStat.m_MaxDuration, damage);
    }
    public float DamagePerHit
    {
        get
        {
            return CalculateWeakerDamageNoCrit();
        }
    }
    public float SwingDuration
    {
        get
        {
            if(m_AttackSpeed == -1.0f)
            {
                adv_WeaponBaseStat baseStat = BaseStatsManager.instance.GetWeaponBaseStat(m_WeaponType);
                // m_SpeedFactor 0 gives the maximum duration and 1 the minimum; Mathf.Lerp clamps
                // the factor to 0..1.
                m_AttackSpeed =  Mathf.Lerp(baseStat.m_MaxDuration, baseStat.m_MinDuration, m_SpeedFactor);
            }

            // The cached value, computed once or copied from the source weapon.
            return m_AttackSpeed;
        }
    }

    public static float CalculateAverageDamage(int a_WeaponLevel, float a_DamageBase, float a_DamageSpread)
    {
        if(!_HasInitialised)
        {
            Init();
        }
        // Level scaling is base × level modifier^(level−1) × scaling^(level−cap). With base 10,
        // modifier 1.1, level 3 and scaling 1: 10 × 1.21 × 1 = 12.1. Spread 0.4 then gives 12.1 ×
        // (1 + 0.2) = 14.52.
        float modLevelDamage    = a_DamageBase * (Mathf.Pow(_ModifierDPSLevel, a_WeaponLevel - 1));
        float modScaleDamage    = modLevelDamage * (Mathf.Pow(_ModifierDPSScaling, (_LevelCap - a_WeaponLevel) * -1));
        // Adds half the spread, which is the mean of the Random.Range(0, spread) term in
        // CalculateDamage.
        float modScaleLevel     = a_DamageSpread * modScaleDamage * 0.5f + modScaleDamage;

        return modScaleLevel;
    }

    public static float CalculateDamage(int a_WeaponLevel, float a_DamageBase, float a_DamageSpread)
    {
        if (!_HasInitialised)
        {
            Init();
        }
        float modLevelDamage = a_DamageBase * (Mathf.Pow(_ModifierDPSLevel, a_WeaponLevel - 1));
        float modScaleDamage = modLevelDamage * (Mathf.Pow(_ModifierDPSScaling, (_LevelCap - a_WeaponLevel) * -1));
        // The float Random.Range includes both ends, so the result lies between modScaleDamage and
        // modScaleDamage × (1 + spread).
        float modScaleLevel     = UnityEngine.Random.Range(0.0f, a_DamageSpread) * modScaleDamage + modScaleDamage;

        return modScaleLevel;
    }

    public static float CalculateDPS(float a_Damage, float a_DurationMin, float a_DurationMax, float a_SpeedScalar)
    {
        // The lerp runs from max to min, so a higher scalar means a shorter duration and higher
        // DPS. This is the same direction used in SwingDuration.
        return a_Damage / Mathf.Lerp(a_DurationMax, a_DurationMin, a_SpeedScalar);
    }

    public float CalculateCriticalValue()
    {
        try
        {
            if (m_CritChance == -1.0f)
            {
                adv_WeaponBaseStat baseStat = BaseStatsManager.instance.GetWeaponBaseStat(m_WeaponType);
                float minDuration = baseStat.m_MinDuration;
                float maxDuration = baseStat.m_MaxDuration;
                float damage = baseStat.m_Damage;
                // This is the weaker DPS, from the weapon's own spread and speed with no crit
                // share.
                float weakerDPS = CalculateAverageDamage(OriginalLevel, damage, m_DamageSpread) / (Mathf.Lerp(maxDuration, minDuration, m_SpeedFactor));
                float sameDPS = CalculateSameDPSOfWeaponNoCrit(minDuration, maxDuration, damage);
                if (weakerDPS == sameDPS)
                {
                    m_CritChance = 0.0f;
                }
                else
                {
                    float exceptedDPS = weakerDPS * m_CritDamageMult;
                    float critChanceInverse = (exceptedDPS - weakerDPS) / (sameDPS - weakerDPS);
                    // Together with the next line this gives (sameDPS − weakerDPS) / (2 ×
                    // weakerDPS), the chance p at which weakerDPS × (1 + 2p) equals sameDPS. For
                    // weaker 10 and same 12, p = 0.1.
                    m_CritChance = 100.0f / critChanceInverse;
                    m_CritChance = m_CritChance / 100.0f;
                }
            }
        }
        catch (Exception)
        {
        }

        // Any exception inside the try leaves the field unchanged, so it stays -1 if it was never
        // computed.
        return m_CritChance;
    }

    public float CalculateWeakerDamageNoCrit()
    {
        adv_WeaponBaseStat baseStat = BaseStatsManager.instance.GetWeaponBaseStat(m_WeaponType);
        float damage = baseStat.m_Damage;
        return CalculateAverageDamage(OriginalLevel, damage, m_DamageSpread);
    }

    public float WeaponCritDamage
    {
        get {
            return CalculateWeakerDamageNoCrit() * m_CritDamageMult;
        }
    }

    public float CalculateSameDPSOfWeaponNoCrit(float a_DurationMin, float a_DurationMax, float a_BaseDamage)
    {
        // Half the crit factor goes to both spread and speed. A speed above 1 is clamped by Lerp
        // to the minimum duration.
        float damageSpread = m_DamageSpread + (m_CritFactor / 2.0f);
        float speedFactor = m_SpeedFactor + (m_CritFactor / 2.0f);
        var dmg = CalculateAverageDamage(OriginalLevel, a_BaseDamage, damageSpread);
        return dmg / (Mathf.Lerp(a_DurationMax, a_DurationMin, speedFactor));
    }


    public static float GenCalculateCriticalValue(float a_NoCritWeakerDPS, float a_NoCritSameDPS)
    {
        if (a_NoCritWeakerDPS == a_NoCritSameDPS)
        {
            return 0.0f;
        }
        else
        {
            float exceptedDPS = a_NoCritWeakerDPS * m_CritDamageMult;
            float critChanceInverse = (exceptedDPS - a_NoCritWeakerDPS) / (a_NoCritSameDPS - a_NoCritWeakerDPS);
            // Returns a percentage, for example 10 for weaker 10 and same 12.
            // CalculateCriticalValue instead stores the fraction 0.1.
            return 100.0f / critChanceInverse;
        }
    }
}
