/*
 * Shared combat component for fighting units: it keeps health, armour, damage and speed stats and
 * turns incoming AttackInstance objects into health changes, popups, conditions and death. Stats
 * come either from equipment (ReceiveEquipment, run from Awake for the player) or from database
 * species data scaled by level, quest tier and multiplayer room settings (Reinitialise). Hits go
 * through GetAttacked or NetworkGetAttacked, then ApplyHit, ReallyApplyHit and
 * UnitCurrentHealthChanged, which raises CurrentHealthChanged and may end in Death. Awake builds
 * the static stat-name table and the health bar, Start loads skill assets whose callback fills
 * m_SkillDictionary for DoSkill, and Update drives movement animation, late death detection, stun
 * expiry and client-side position smoothing. In multiplayer a second "local" health pair scales
 * the shown bar and numbers to the viewing player's level.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

using ExitGames.Client.Photon;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Behaviour branches on the runtime subtype throughout (player, pet, tower and the two cloak
/// types), so a change to one path often needs the matching change in a parallel branch;
/// GetAttacked and NetworkGetAttacked in particular repeat the same damage pipeline.
/// </summary>
public class Combatant : AttackableObject2
{
	public bool m_ArcherMoving;
    /// <summary>
    /// Flat points removed from every hit a PlayerCombatant takes; in the damage formula only this
    /// term is scaled by m_IncomingDamageMult, and a further fixed 3 points is subtracted after it.
    /// </summary>
    public const int BASIC_PLAYER_DAMAGE_REDUCTION = 2;

    /// <summary>
    /// Difficulty tier. SetArchetype uses it to pick icons, ring and colours, its int value feeds
    /// the level formula in Reinitialise, and pet hits on HARD and tougher units are re-credited to
    /// the owning player.
    /// </summary>
    public SpawnArchetype m_Archetype;

	/// <summary>
	/// Sent with host archer attacks in DoSkill; -1 until assigned.
	/// </summary>
	public int m_ArcherID = -1;

	/// <summary>
	/// Copy of the archetype highlight colour chosen in SetArchetype.
	/// </summary>
	[NonSerialized]
    public Color m_BileColour;

	public SteeringAgentComponent m_SteeringAgent;
	public NavigationAgentComponent m_NavAgent;
	public PositionPredictor m_PositionPredictor;

	public int m_Level = 0; // Overall "Combat Level" applies scaling to health/damage (and perhaps some other stats)

	public int m_LocalLevel = 0; // used to determine the amount of hp local player has. this is the player's level

	/// <summary>
	/// Guards Death so its body runs once; OnEnable clears it so a pooled unit can die again, and
	/// Update calls Death whenever the unit is dead and this is still false.
	/// </summary>
	public bool m_DeathFired;

    public bool m_InDeadZone;

	[NonSerialized]
	public Transform m_Transform;
	[NonSerialized]
	public GameObject m_GameObject;

	/// <summary>
	/// Countdown to the next out-of-combat regen tick in RegenHealth; m_HealthRegenDelay refills
	/// it, and m_HealthRegen is a percent of max health per tick.
	/// </summary>
	protected float m_HealthRegenTimeLeft = 0f;
	public float m_HealthRegenDelay = 3f;
    public float m_HealthRegen;

	/// <summary>
	/// Countdown for in-combat regen, which adds the flat m_CombatHealthRegen every
	/// m_CombatHealthRegenDelay seconds while the unit has been hit recently.
	/// </summary>
	protected float m_CombatHealthRegenTimeLeft = 0f;
	public float m_CombatHealthRegenDelay = 5f;
    public float m_CombatHealthRegen;

	/// <summary>
	/// Time of the last hit taken, stamped in GetAttacked; zero means never hit, which keeps
	/// InCombat false. m_LastAttackDurationForCombat is the window in seconds after this, or after
	/// m_LastAttackTime, that still counts as combat.
	/// </summary>
	protected float m_LastTimeAttacked = 0f;
	public float m_LastAttackDurationForCombat = 2f;

    public Transform m_ChargeEffectPosition;

	/// <summary>
	/// Damage modifiers. ReceiveEquipment resets m_DamageMult to 1 and multiplies it by percentage
	/// DAMAGE mods, while flat mods add to m_DamageAdd; for enemies Reinitialise overwrites
	/// m_DamageAdd with level-scaled base damage. m_DamageMod enters CalculateSkillStat only for
	/// non-player, non-pet units.
	/// </summary>
	public float m_DamageMult = 1f;
	public float m_DamageAdd;
	public float m_DamageMod = 1f; // modifier depending on unit
	public float m_MeleeDamageMultiplier = 1f;
	public float m_RangedDamageMultiplier = 1f;
	/// <summary>
	/// Multiplies only the flat player reduction in the damage formula, not the incoming damage
	/// itself.
	/// </summary>
	public float m_IncomingDamageMult = 1f;

	public float m_Armour;

	public float m_DamageRange = 2f;
	public float m_CritChance = 0f;
	public float m_CritDamage = 0f;
	public float m_LowHPPercentage = 0.25f;

	protected bool m_PreventRegen = false;

	/// <summary>
	/// Blocks RegenHealth while set. Clearing it stamps m_LastAttackTime with the current time,
	/// which InCombat reads, so a unit that has been hit before counts as in combat for another
	/// m_LastAttackDurationForCombat seconds.
	/// </summary>
	public bool PreventRegen
	{
		get { return m_PreventRegen; }
		set
		{
			m_PreventRegen = value;
			if (!m_PreventRegen)
			{
				m_LastAttackTime = scrTimeKeeper.Instance.f_time;
			}
		}
	}

	[HideInInspector]
	private float m_AttackSpeed = 1f;
	private float m_MeleeAttackSpeedMultiplier = 1f;
	private float m_RangedAttackSpeedMultiplier = 1f;
	/// <summary>
	/// Effective speed is base times the per-type multiplier, e.g. base 1.2 with a melee multiplier
	/// of 1.5 gives 1.8.
	/// </summary>
	public float MeleeAttackSpeed { get { return m_AttackSpeed * m_MeleeAttackSpeedMultiplier; } }
	public float RangedAttackSpeed { get { return m_AttackSpeed * m_RangedAttackSpeedMultiplier; } }

    public bool m_IsFrozen = false;
    public bool m_GodMode = false;

    public float AttackSpeed
	{
		get { return m_AttackSpeed; }
        set
        {
            m_AttackSpeed = value;
        }
	}

    [NonSerialized]
    public float m_MeleeAttackRange = 0.5f;
	public float m_MoveSpeed;
	public float MoveSpeed
	{
		get { return m_MoveSpeed; }
        set
        {
            m_MoveSpeed = value;
        }
	}
    /// <summary>
    /// Current move speed as a fraction of m_OriginalMoveSpeed, e.g. 3 over an original 2 gives
    /// 1.5; the animation manager receives it to scale playback. Assigned values are ignored by the
    /// setter.
    /// </summary>
    public float m_MoveSpeedFactor
    {
        get
        {
            return m_MoveSpeed / m_OriginalMoveSpeed;
        }
        set
        {
        }
    }
	/// <summary>
	/// Baselines that RestoreMoveSpeed and RestoreAttackSpeed return to; InitialiseVariables,
	/// ReceiveStats and Reinitialise set them. m_OriginalMass is the Rigidbody mass read in
	/// InitialiseVariables before that method overwrites it, and ShoveHack restores it while
	/// pathing.
	/// </summary>
	public float m_OriginalMoveSpeed;
	public float m_OriginalAttackSpeed = 1f;
    private float m_OriginalMass = 0f;

    /// <summary>
    /// Fraction removed from each hit after armour (damage is multiplied by one minus this), e.g.
    /// 0.2 turns a 50-point hit into 40; RestoreArmourFromSkills resets it to
    /// m_OriginalArmourFromSkills, which is 0.
    /// </summary>
    public float m_ArmourFromSkills = 0f;
    public float m_OriginalArmourFromSkills
    {
        get
        {
            return 0f;
        }
    }

    /// <summary>
    /// Thresholds for Update's idle, walk or run choice; Update compares them squared against the
    /// squared Rigidbody velocity.
    /// </summary>
    public float m_WalkMinVelocity = 0.15f;
    public float m_RunMinVelocity = 2f;

    public adv_Weapon m_Weapon;
	public adv_Weapon m_RangedWeapon;
	public List<adv_Armour> m_ArmourSlots;


	/// <summary>
	/// Time keeper read by the protected TurnToFaceTarget.
	/// </summary>
	protected scrTimeKeeper m_TK;
	public AnimationManager m_AnimManager;
	public Rigidbody m_RigidBody;
	public RigidbodyConstraints m_Constraints;

	/// <summary>
	/// Weapon skill pools: DoBasicAttack picks a random melee entry and DoRangedAttack uses the
	/// ranged list. InitWeaponSkill registers both into m_SkillDictionary by tag, and the first
	/// skill holding a tag is the one kept.
	/// </summary>
	public List<WeaponSkill_2> m_WeaponSkills = new List<WeaponSkill_2>();
	public List<WeaponSkill_2> m_RangedWeaponSkills = new List<WeaponSkill_2>();

    public int m_CurrentWeaponSkillUsed = 0;
	public int m_CurrentRangedWeaponSkillUsed = 0;

	public List<Skill_2> m_Skills;
	/// <summary>
	/// Tag-to-skill lookup used by DoSkill, ReallyDoSkill and GetSkill; InitSkills rebuilds it from
	/// m_Skills and the two weapon lists, so skills added later are not found until it runs again.
	/// </summary>
	protected Dictionary<string, Skill_2> m_SkillDictionary = new Dictionary<string, Skill_2>();

	public WeaponTriggerDetect m_WeaponDetector;

	public CombatantSoundManager m_CSoundManager;

	public string m_SpeciesName = "Human";
	public string m_SubSpeciesName = "Earthling";

	public Material m_OutlineMaterial;
    
	public Texture MyTexture { get { return m_Texture2D; } set { m_Texture2D = value; } }
	/// <summary>
	/// m_ImmuneToRanged stops ranged weapon-skill hits entirely (only LastAttackedBy is raised),
	/// while m_ImmuneToDamage zeroes the hit's damage but still lets conditions and bookkeeping
	/// run.
	/// </summary>
	public bool m_ImmuneToRanged, m_ImmuneToDamage;
	/// <summary>
	/// Set after the first hit on the single-player PlayerCombatant so the tutorial first-damage
	/// screen shows once.
	/// </summary>
	private bool m_GotAttacked = false;

    private Texture m_Texture2D;


	/// <summary>
	/// Index of the loading-screen stage opened in Start while skill assets load, -1 when none;
	/// SkillsAssetBundlesLoaded closes it.
	/// </summary>
	private int m_LoadingScreenID = -1;
    /// <summary>
    /// When set, GetAttacked forwards a copy of each hit to this partner, without conditions and
    /// flagged so the partner does not forward it back.
    /// </summary>
    [NonSerialized]
	public Combatant m_DoubleBossFightPartner;
    /// <summary>
    /// Attacker holding the WeakenTargetForAllies mark on this unit and the time it last refreshed
    /// it; while the mark is held, hits from anyone else deal 15% more.
    /// </summary>
    protected Combatant m_Perk_MELEE_WeakenTargetForAllies_Marker;
    protected float m_Perk_MELEE_WeakenTargetForAllies_Time;


	// Chain Config stuff
	protected float m_ChainInterval;
	public float m_ChainAttackFactor = 0.7f;
	/// <summary>
	/// Time of this unit's own last skill use, stamped by ReallyDoSkill and by clearing
	/// PreventRegen; InCombat reads it.
	/// </summary>
	protected float m_LastAttackTime = 0f;
	protected float m_Cooldown;     // time left on cooldown
	public float m_NumOfChains;

	// Used for Equipment (Item) Modifiers
	private Dictionary<string, List<StatChangeAction>> m_EquipmentModDictionary;
	private Dictionary<string, List<StatChangeAction>> m_TimedStatModDictionary;

    protected bool m_AwakeCalled = false;

	protected scrGui_BarGraph m_HealthBar;
	public scrGui_BarGraph healthBar { get { return m_HealthBar; } }
	public bool m_UseEnemyHealthBarStaticReference;
	public scrGui_BarGraph m_HealthBarPrefab;
	public Transform m_HealthBarParent;
	public LookAtTarget m_LookAtTarget;

  	/// <summary>
  	/// Network identity; -1 means not networked, so OnEnable and OnDisable skip the multiplayer
  	/// manager.
  	/// </summary>
  	public int m_MultiplayerCombatantID = -1;
	public bool IsNetworkedCombatant { get { return m_MultiplayerCombatantID >= 0; } }

    public bool m_IsStunned;
    protected Transform m_SelectionRingParent;

    private AIDetection m_AIDetection;
    /// <summary>
    /// Looked up lazily and cached; the null test uses Unity's object equality, so a destroyed
    /// component is looked up again. AIManager below works the same way.
    /// </summary>
    public AIDetection AIDetection
    {
        get
        {
            if (m_AIDetection == null)
            {
                m_AIDetection = GetComponent<AIDetection>();
            }
            return m_AIDetection;
        }
    }
    private AIManager m_AIManager;
    public AIManager AIManager
    {
        get
        {
            if (m_AIManager == null)
            {
                m_AIManager = GetComponent<AIManager>();
            }
            return m_AIManager;
        }
    }
    public scrParticleEffectManager m_ParticleEffectDeath, m_ParticleEffectHeal, m_ParticleEffectStun, m_ParticleEffectSlowdown,
                                    m_ParticleEffectBurst, m_ParticleEffectCharge;
    public bool m_WaitingForDeathSmokeToClear;

    protected bool m_CollideDetect = true;

	public int GetLevel()
    {
        return m_Level;
    }

    public SpawnArchetype GetArchetype()
    {
        return m_Archetype;
    }

    /// <summary>
    /// Outline colours for the highlight methods, which compare the current outline colour against
    /// these to tell a targeted outline from a hovered one.
    /// </summary>
    private Color m_TargettedColor = ClassExtensions.FromHex(new Color(), "#FF0000FF"); //red
    private Color m_DefaultColor = ClassExtensions.FromHex(new Color(), "#FF000000"); 
    private Color m_MouseOverColor = ClassExtensions.FromHex(new Color(), "#FF000080"); 

    /// <summary>
    /// Applies archetype visuals: one difficulty icon on the health bar, heading and bile colour, a
    /// coloured glow child on the selection ring and, the first time, a capsule collider on the
    /// ring's cylinder sized to the mesh. It reads m_HealthBar and m_Transform, so Awake and
    /// SetupHealthBar must have run; it returns before touching the ring if the bar has no heading
    /// label.
    /// </summary>
    public void SetArchetype(SpawnArchetype a_Archetype)
    {
		m_Archetype = a_Archetype;

		UILabel l_Label = m_HealthBar.headingLabel;
        if (l_Label == null)
        {
            Debug.LogError("No label found under the health bar!");
            return;
        }

        Material l_RingMat = null;
        Color l_Highlight;

        // Name of the ring child to show: the two easy tiers keep the plain circle, normal and
        // hard use glow1, the top three tiers glow2.
        string l_ObjectString = "circle";
        GameObject l_NormalObject = m_HealthBar.transform.Find("1-skull").gameObject;
        GameObject l_HardObject = m_HealthBar.transform.Find("2-skull").gameObject;
        GameObject l_VeryHardObject = m_HealthBar.transform.Find("3-skull").gameObject;
        GameObject l_BossObject = m_HealthBar.transform.Find("4-boss").gameObject;

        // All icons start hidden so that switching archetype on a reused unit leaves only the new
        // one visible.
        l_NormalObject.SetActive(false);
        l_HardObject.SetActive(false);
        l_VeryHardObject.SetActive(false);
        l_BossObject.SetActive(false);

        switch (m_Archetype)
        {
            case SpawnArchetype.VERY_EASY:
                l_Highlight = new Color(0.5019608F, 1, 0.5019608F);
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Grey;
                break;
            case SpawnArchetype.EASY:
                l_Highlight = new Color(0.5019608F, 1, 0.5019608F);
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Green;
                break;
            case SpawnArchetype.NORMAL:
                l_Highlight = new Color(1, 1, 0);
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Yellow;
                l_ObjectString = "glow1";

				l_NormalObject.SetActive(true);
                break;
            case SpawnArchetype.HARD:
                l_Highlight = new Color(1, 0.627451F, 0); //orange
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Orange;
                l_ObjectString = "glow1";

				l_HardObject.SetActive(true);
                break;
            case SpawnArchetype.VERY_HARD:
                l_Highlight = new Color(1, 0, 0); //red
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Red;
                l_ObjectString = "glow2";

				l_VeryHardObject.SetActive(true);
                break;
            case SpawnArchetype.MINIBOSS:
                l_Highlight = new Color(0.3333333F, 0.7372549F, 1f); //blue
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Lilac;
                l_ObjectString = "glow2";

                l_BossObject.SetActive(true);

                break;
            // Any archetype not listed falls through to the boss visuals.
            case SpawnArchetype.BOSS:
            default:
                l_Highlight = new Color(1, 0, 1); //purple
                l_RingMat = ScriptReferenceConnector.Instance.m_SelectionRingMaterial_Purple;
                l_ObjectString = "glow2";

                l_BossObject.SetActive(true);
                break;
        }

        l_Label.color = l_Highlight;
		m_BileColour = l_Highlight;

		// The ring may be a scene child or a runtime clone, hence the second name.
		Transform l_RingParent = m_Transform.Find("util_selectionRing_prefab");

        if (l_RingParent == null)
        {
            l_RingParent = m_Transform.Find("util_selectionRing_prefab(Clone)");
        }

        m_SelectionRingParent = l_RingParent;


        // Only the chosen child is needed; the rest of the ring setup is skipped if that name is
        // missing under util_selectionRing.
        Transform l_ObjectTransform = l_RingParent.Find("util_selectionRing").Find(l_ObjectString);

        if (l_ObjectTransform != null)
        {
            GameObject l_CylU = l_RingParent.Find("Cylinder").gameObject;

            if (l_CylU != null)
            {
                // The MeshCollider is destroyed here and replaced by a capsule, so this block runs
                // only while the cylinder still has one, in practice on the first call.
                if (l_CylU.GetComponent<MeshCollider>() != null)
                {
                    Destroy(l_CylU.GetComponent<MeshCollider>());
                    Destroy(l_CylU.GetComponent<MeshFilter>());

                    Transform l_Trans = l_CylU.transform;
                    CapsuleCollider l_Collider = l_CylU.GetComponent<CapsuleCollider>();
					if (l_Collider == null) { l_Collider = l_CylU.AddComponent<CapsuleCollider>(); }

                    SkinnedMeshRenderer l_Smr = m_GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (l_Smr != null)
                    {
                        Bounds l_Bounds = l_Smr.bounds;

                        l_Collider.radius = 0.5f;
                        // Height is the mesh bounds height corrected for scale, divided when the
                        // world y scale is below 1 and multiplied otherwise; bounds 2 at scale 0.5
                        // gives 4, and bounds 2 at scale 2 also gives 4.
                        if (l_Trans.lossyScale.y < 1.0f)//lossyScale fetches total scale of object in world space
                        {
                            l_Collider.height = l_Bounds.size.y / l_Trans.lossyScale.y; //Note - this may make the ring camera's view slightly skewed as the larger enemies get a larger ring.
                        }
                        else
                        {
                            l_Collider.height = l_Bounds.size.y * l_Trans.lossyScale.y;
                        }
                    }

                    l_Collider.center = Vector3.zero;
                    // For the two named units the capsule centre is raised by half its height so
                    // the collider sits above the origin instead of around it.
                    if (m_SpeciesName == "Conqueror" || m_SubSpeciesName == "Devin")
                    {
                        Vector3 l_CenterPoint = new Vector3(0, (l_Collider.height / 2f), 0);
                        l_Collider.center = l_CenterPoint;
                    }
                }
            }

            // SetColor writes to the material referenced from ScriptReferenceConnector before it
            // is assigned to the glow renderer.
            l_RingMat.SetColor("_Color", l_Highlight);

            l_ObjectTransform.GetComponent<Renderer>().material = l_RingMat;
            l_ObjectTransform.transform.localPosition = Vector3.one * 0.1f;
            // Every sibling glow is hidden first and the chosen one re-enabled, so exactly one
            // ring style shows.
            foreach (Transform l_Child in l_ObjectTransform.parent)
            {
                l_Child.gameObject.SetActive(false);
            }

            l_ObjectTransform.GetComponent<Renderer>().enabled = true;
            l_ObjectTransform.gameObject.SetActive(true);

            if (l_ObjectTransform.GetComponent<SelectionRingFacing>() == null)
            {
                l_ObjectTransform.gameObject.AddComponent<SelectionRingFacing>();
            }

            BileManager l_BileManager = m_GameObject.GetComponent<BileManager>();
            if (l_BileManager != null)
            {
                l_BileManager.SetColorByArchetype(m_Archetype);
            }
        }
    }

    /// <summary>
    /// Copies precomputed stats onto the unit and labels its health bar; health is set full and
    /// both speed baselines take the received values. The bar shows level plus 2, so a level 5 unit
    /// shows 7. On a PlayerCombatant it logs an error and still proceeds.
    /// </summary>
    public void ReceiveStats(CombatantStats a_Stats, string a_Translation)
    {
        if (this is PlayerCombatant)
        {
            Debug.LogError("WOOOOOP WOOOOP!~");
        }
        m_Level = a_Stats.m_Level;
		m_MaxHealth = a_Stats.m_Health;
		m_CurrentHealth = a_Stats.m_Health;
        m_HealthRegen = a_Stats.m_RegenAmount;
        m_HealthRegenDelay = a_Stats.m_RegenDelay;
        m_CombatHealthRegen = a_Stats.m_CombatRegenAmount;
        m_CombatHealthRegenDelay = a_Stats.m_CombatRegenDelay;
        m_DamageAdd = a_Stats.m_Damage;
        m_Armour = a_Stats.m_Armour;
		m_OriginalAttackSpeed = m_AttackSpeed = a_Stats.m_AttackSpeed;
        m_OriginalMoveSpeed = m_MoveSpeed = a_Stats.m_MoveSpeed;
        m_Archetype = (SpawnArchetype)a_Stats.m_Archetype;

        UILabel label = m_HealthBar.headingLabel;
        if (label == null)
        {
            Debug.LogError("No label found under the health bar!");
            return;
        }
        label.text = a_Translation;

        //level
        m_HealthBar.LevelValue = m_Level + 2;
    }

    /// <summary>
    /// Folds equipment into stats in two passes: every flat modifier from all items first, then
    /// every multiplier, so percentages act on flat-boosted values; 100 max health with +20 flat
    /// and a 0.1 multiplier ends at 132. Armour items also add OverallArmour and scale move speed.
    /// Most stats add onto current values, so base values must be set first; m_CritChance and
    /// m_DamageMult are reset here, and current health ends at the new max.
    /// </summary>
    public void ReceiveEquipment(adv_Equipment[] a_Equipment)
    {
        m_CritChance = 0;

        // Armour slots are rebuilt from this call's items only; null entries in the array are
        // skipped.
        m_ArmourSlots = new List<adv_Armour>();
        List<StatModifier> l_BonusMods = new List<StatModifier>();
        List<StatModifier> l_NormalMods = new List<StatModifier>();
        foreach (adv_Equipment l_Gear in a_Equipment)
        {
            if (l_Gear != null)
            {
                foreach (StatModifier l_Stat in l_Gear.m_StatMods)
                {
                    if (l_Stat.m_IsMultiplier == false) { l_NormalMods.Add(l_Stat); }
                    else { l_BonusMods.Add(l_Stat); }
                }
                foreach (StatModifier l_Stat in l_Gear.m_BonusStatMods)
                {
                    if (l_Stat.m_IsMultiplier == false) { l_NormalMods.Add(l_Stat); }
                    else { l_BonusMods.Add(l_Stat); }
                }

                if (l_Gear is adv_Weapon)
                {
                    adv_Weapon l_Weapon = l_Gear as adv_Weapon;
                    if (l_Weapon.m_Slot == EquipmentSlot.WEAPON)
                    {
                        m_Weapon = l_Weapon;
                        // A zero base damage makes BaseStatsManager load the weapon's base stats;
                        // armour uses the same zero check below.
                        if (m_Weapon.m_BaseDamage == 0) { BaseStatsManager.instance.LoadInWeaponBaseStat(m_Weapon); }
                    }
                    else if (l_Weapon.m_Slot == EquipmentSlot.RANGED_WEAPON)
                    {
                        m_RangedWeapon = l_Weapon;
                        if (m_RangedWeapon.m_BaseDamage == 0) { BaseStatsManager.instance.LoadInWeaponBaseStat(m_RangedWeapon); }
                    }
                }
                else if (l_Gear is adv_Armour)
                {
                    adv_Armour l_Armour = l_Gear as adv_Armour;
                    if (l_Armour.m_BaseArmour == 0) { BaseStatsManager.instance.LoadInArmourBaseStat(l_Armour); }
                    m_ArmourSlots.Add(l_Armour);
                    m_Armour += l_Armour.OverallArmour();
                    // Speed modifiers multiply, so two items at 0.9 leave 0.81 of the move speed.
                    if (l_Armour.m_SpeedModifier != 1.0F) { m_MoveSpeed *= l_Armour.m_SpeedModifier; }
                }
            }
        }

        foreach (StatModifier l_Stat in l_NormalMods)
        {
            switch (l_Stat.m_StatType)
            {
                case Stats.HEALTH: case Stats.MAX_HEALTH:
                    m_MaxHealth += l_Stat.m_Intensity;
                    break;
                case Stats.DAMAGE: case Stats.RANGED_DAMAGE:
                    m_DamageAdd += l_Stat.m_Intensity;
                    break;
                case Stats.ARMOUR:
                    m_Armour += l_Stat.m_Intensity;
                    break;
                case Stats.RANGED_SPEED:
                    m_RangedAttackSpeedMultiplier += l_Stat.m_Intensity;
                    break;
                case Stats.MELEE_SPEED:
                    m_MeleeAttackSpeedMultiplier += l_Stat.m_Intensity;
                    break;
                case Stats.ATK_SPEED:
                    m_AttackSpeed += l_Stat.m_Intensity;
                    break;
                case Stats.MOVE_SPEED:
                    m_MoveSpeed += l_Stat.m_Intensity;
                    break;
                case Stats.CRIT_CHANCE:
                    m_CritChance += l_Stat.m_Intensity;
                    break;
            }
        }
        // Reset before the multiplier pass so percentage DAMAGE mods compound from 1, e.g. 1.1 and
        // 1.2 give 1.32.
        m_DamageMult = 1f;
        foreach (StatModifier l_Stat in l_BonusMods)
        {
            switch (l_Stat.m_StatType)
            {
                case Stats.HEALTH: case Stats.MAX_HEALTH:
                    // Here intensities are fractions added on top, so 0.1 on 200 max health adds
                    // 20; DAMAGE alone multiplies m_DamageMult directly. Flat DAMAGE and
                    // RANGED_DAMAGE both went into m_DamageAdd, while this pass keeps melee and
                    // ranged separate.
                    m_MaxHealth += m_MaxHealth * l_Stat.m_Intensity;
					break;

				case Stats.RANGED_DAMAGE:
					m_RangedDamageMultiplier += l_Stat.m_Intensity;
					break;
				case Stats.MELEE_DAMAGE:
                    m_MeleeDamageMultiplier += l_Stat.m_Intensity;
					break;
				case Stats.DAMAGE:
                    m_DamageMult *= l_Stat.m_Intensity;
					break;
				case Stats.ARMOUR:
                    m_Armour += m_Armour * l_Stat.m_Intensity;
					break;
				case Stats.MELEE_SPEED:
                    m_MeleeAttackSpeedMultiplier += m_MeleeAttackSpeedMultiplier * l_Stat.m_Intensity;
					break;
				case Stats.RANGED_SPEED:
                    m_RangedAttackSpeedMultiplier += m_RangedAttackSpeedMultiplier * l_Stat.m_Intensity;
					break;
				case Stats.ATK_SPEED:
					m_AttackSpeed += m_AttackSpeed * l_Stat.m_Intensity;
					break;
				case Stats.MOVE_SPEED:
					m_MoveSpeed += m_MoveSpeed * l_Stat.m_Intensity;
                    break;
			    case Stats.CRIT_CHANCE:
				    m_CritChance += l_Stat.m_Intensity; // critmod is flat additive. no multiplier is possible.
				    break;
            }

        }

        // Weapon crit is set to -1 before CalculateCriticalValue, and the gear crit total from
        // both passes is added to its result; the ranged weapon is handled the same way.
        if (m_Weapon != null)
        {
            m_Weapon.m_CritChance = -1;
            float l_WeaponCritChance = m_Weapon.CalculateCriticalValue();
            l_WeaponCritChance += m_CritChance;
            m_Weapon.m_CritChance = l_WeaponCritChance;
        }

        if (m_RangedWeapon != null)
        {
            m_RangedWeapon.m_CritChance = -1;
            float l_RangedWeaponCritChance = m_RangedWeapon.CalculateCriticalValue();
            l_RangedWeaponCritChance += m_CritChance;
            m_RangedWeapon.m_CritChance = l_RangedWeaponCritChance;
        }

        // Health fills to the new maximum, so re-equipping also heals.
        m_CurrentHealth = m_MaxHealth;
    }

    /// <summary>
    /// Turns a pooled enemy into the given sub-species and archetype. Level is the archetype value
    /// plus the capped scaling level minus 3 plus a difficulty term; health and damage then scale
    /// from that level with species data, quest-tier or multiplayer multipliers follow, and
    /// visuals, highlights, health and bar are reset before melee range is fitted to the selection
    /// ring. It needs Awake to have run, since it uses m_Transform, m_GameObject and the health
    /// bar.
    /// </summary>
    public virtual void Reinitialise(DatabaseEnemySubSpecies a_SubSpecies, SpawnArchetype a_Archetype)
    {
        // Layer 21 is also the mask the explode-on-kill perk queries with its overlap sphere.
        if (a_SubSpecies.m_SubSpeciesName != "Marching Greencloak") { m_GameObject.layer = 21; }

        // Sub-species data is populated before its 2D asset and stats are read below.
        a_SubSpecies.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
        Database2DAsset l_2DAsset = a_SubSpecies.m_2DAsset;
        if (l_2DAsset != null)
        {
            m_Texture2D = l_2DAsset.Asset2DTexture;
        }    
		m_Archetype = a_Archetype;

		int l_ScalingLevel;
        int l_DifficultyMod;
		DatabaseEnemySubSpecies l_SpeciesData;
		// Multiplayer uses a fixed scaling level of 40 and a difficulty term of -2.
		if(Helper.InMultiplayerScene())
        {
            l_ScalingLevel = 40;
            l_DifficultyMod = -2;
           	l_SpeciesData = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySpeciesFromSubSpecies(a_SubSpecies.m_SubSpeciesName);
        }
		else
        {
            // The difficulty term is 3 minus the quest difficulty's integer value, so 1 gives +2,
            // 3 gives 0 and 5 gives -2.
            l_DifficultyMod = ((int)QuestManager.m_Instance.GetMainQuest().GetQuestDifficulty() - 3) * -1;
            l_ScalingLevel = QuestManager.m_Instance.GetPlayerLevelInitial();
			l_SpeciesData = QuestManager.m_Instance.GetSpeciesDataForSubspecies(a_SubSpecies);
        }

        // For tier 5 of series 1 the scaling level becomes tier-5 quests completed in the series
        // plus 2, e.g. 4 completed gives 6.
        if (!Helper.InMultiplayerScene() && QuestManager.m_Instance.GetMainQuest().GetActiveTier() == QuestTier.Tier5 && QuestManager.m_Instance.GetMainQuest().GetSeries() == QuestSeries.Series1)
        {
            l_ScalingLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetTier5QuestsCompletedForSeries(QuestManager.m_Instance.GetMainQuest().GetSeries()) + 2;
        }

		// Worked case: an archetype whose int value is 2, in multiplayer, gives 2 + 40 - 3 - 2 =
		// 37.
		m_Level = (int)a_Archetype + Mathf.Min(l_ScalingLevel, 40) - 3 + l_DifficultyMod;

        // Skills are initialised before health and damage are computed.
        InitSkills();

		// Health and damage share one shape: base constant times species and sub-species factors
		// times levelModifier^(level-1) times scalingModifier^(level-cap); at level 1 the first
		// power is 1 and at the cap the second is 1.
		m_MaxHealth = GetEnemyMaxHealth(m_Level, l_SpeciesData, a_SubSpecies, l_DifficultyMod);

        // Non-hosts take multipliers from the Photon room properties when present so their numbers
        // match the host's; otherwise local constants are used. Wave rooms raise the multiplier by
        // the wave increase to a per-wave power, e.g. 1.5 times 1.1^2 gives 1.815.
        if (Helper.InMultiplayerScene())
        {
            float l_HealthMultiplier = 1f;
            if (!MultiplayerPhotonManager.IsHost && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("MPHealthMultiplier"))
            {
                l_HealthMultiplier = (float)PhotonNetwork.room.customProperties["MPHealthMultiplier"];
            }
            else
            {
                l_HealthMultiplier = ConstantsHolder.instance.GetByTag("Multiplayer_EnemyHPMult").m_Float;
            }

            float l_HealthWaveIncrease;
            if (!MultiplayerPhotonManager.IsHost && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("MPHealthWaveIncrease"))
            {
                l_HealthWaveIncrease = (float)PhotonNetwork.room.customProperties["MPHealthWaveIncrease"];
            }
            else
            {
                l_HealthWaveIncrease = ConstantsHolder.instance.GetByTag("Multiplayer_HP_Wave_Increase").m_Float;
            }
        	if (Helper.InMultiplayerScene(MultiplayerRoomType.Wave))
            { 
	            float l_Pow = MultiplayerRoomManager.Instance.GetCombatantMultiplierPowerForCurrentWave();
	            l_HealthMultiplier *= Mathf.Pow(l_HealthWaveIncrease, l_Pow);

	            if (l_HealthMultiplier > 0f)
	            {
	                m_MaxHealth *= l_HealthMultiplier;
	            }
            }

            // Local max health repeats the health formula with m_LocalLevel in place of the
            // scaling level and always takes the multiplier, including outside wave rooms where
            // m_MaxHealth is left unmultiplied.
            m_LocalMaxHealth = l_HealthMultiplier * GetEnemyMaxHealth((int)a_Archetype + m_LocalLevel - 3 + l_DifficultyMod, l_SpeciesData, a_SubSpecies, l_DifficultyMod);
            m_LocalCurrentHealth = m_LocalMaxHealth;
        }

     	// A.) Enemy Damage
		int l_LevelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
        float l_LevelModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag("MODIFIER_ENEMY_DAMAGE_LEVEL").m_Float, m_Level - 1f);
        // (l_LevelCap - m_Level) * -1 equals m_Level - l_LevelCap, so below the cap this exponent
        // is negative.
        float l_ScalingModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag("MODIFIER_ENEMY_DAMAGE_SCALING").m_Float, (l_LevelCap - m_Level) * -1f);
        float l_BaseDamage = ConstantsHolder.instance.GetByTag("BASE_ENEMY_DAMAGE").m_Float;
        m_DamageAdd = l_BaseDamage * l_SpeciesData.m_Stats.m_Damage * a_SubSpecies.m_Stats.m_Damage * l_LevelModifier * l_ScalingModifier;

        // B.) Enemy Movement and Attack Speed
        m_OriginalMoveSpeed = m_MoveSpeed = l_SpeciesData.m_Stats.m_MoveSpeed * a_SubSpecies.m_Stats.m_MoveSpeed;
        m_OriginalAttackSpeed = m_AttackSpeed = l_SpeciesData.m_Stats.m_AttackSpeed * a_SubSpecies.m_Stats.m_AttackSpeed;

		m_SpeciesName = l_SpeciesData.m_SpeciesName;
		m_SubSpeciesName = a_SubSpecies.m_SubSpeciesName;

        //Enemy Multipliers
        if (!Helper.InMultiplayerScene())
        {
	        // Tiers 2 and 3 share one constant pair and later tiers read the next tag down, so
	        // tier 5 uses the Tier_4 constants. A multiplier of zero or less leaves the value
	        // unchanged, here and in the wave branch.
	        float l_HealthMultiplier = 1f;
	        float l_DamageMultiplier = 1f;
	        switch (QuestManager.m_Instance.GetMainQuest().GetActiveTier())
	        {
	            case QuestTier.Tier1:
	                l_HealthMultiplier = ConstantsHolder.instance.GetByTag("Tier_1_EnemyHPMult").m_Float;
	                l_DamageMultiplier = ConstantsHolder.instance.GetByTag("Tier_1_EnemyAtkMult").m_Float;
	                break;
	            case QuestTier.Tier2:
	            case QuestTier.Tier3:
	                l_HealthMultiplier = ConstantsHolder.instance.GetByTag("Tier_2_EnemyHPMult").m_Float;
	                l_DamageMultiplier = ConstantsHolder.instance.GetByTag("Tier_2_EnemyAtkMult").m_Float;
	                break;
	            case QuestTier.Tier4:
	                l_HealthMultiplier = ConstantsHolder.instance.GetByTag("Tier_3_EnemyHPMult").m_Float;
	                l_DamageMultiplier = ConstantsHolder.instance.GetByTag("Tier_3_EnemyAtkMult").m_Float;
	                break;
	            case QuestTier.Tier5:
	                l_HealthMultiplier = ConstantsHolder.instance.GetByTag("Tier_4_EnemyHPMult").m_Float;
	                l_DamageMultiplier = ConstantsHolder.instance.GetByTag("Tier_4_EnemyAtkMult").m_Float;
	                break;
	        }
	        
			if (l_HealthMultiplier > 0f)
	        {
	        	m_MaxHealth *= l_HealthMultiplier;
	        }

	        if (l_DamageMultiplier > 0f)
	        {
	        	m_DamageAdd *= l_DamageMultiplier;
	        }
        }
        else if(Helper.InMultiplayerScene(MultiplayerRoomType.Wave))
        {
	        float l_DamageMultiplier = 1f;
            // Wave rooms scale damage like health: base multiplier times wave increase raised to
            // the wave power, with room properties overriding constants on clients.
            if (!MultiplayerPhotonManager.IsHost && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("MPAttackMultiplier"))
            {
                l_DamageMultiplier = (float)PhotonNetwork.room.customProperties["MPAttackMultiplier"];
            }
            else
            {
                l_DamageMultiplier = ConstantsHolder.instance.GetByTag("Multiplayer_EnemyAtkMult").m_Float;
            }

            float l_DamageWaveMultiplier;
            if (!MultiplayerPhotonManager.IsHost && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("MPAttackWaveIncrease"))
            {
                l_DamageWaveMultiplier = (float)PhotonNetwork.room.customProperties["MPAttackWaveIncrease"];
            }
            else
            { 
                l_DamageWaveMultiplier = ConstantsHolder.instance.GetByTag("Multiplayer_ATK_Wave_Increase").m_Float;
            }
        	float l_ApplicationRateWaveMultiplier = MultiplayerRoomManager.Instance.GetCombatantMultiplierPowerForCurrentWave();
        	l_DamageMultiplier *= Mathf.Pow(l_DamageWaveMultiplier, l_ApplicationRateWaveMultiplier);
            
            if (l_DamageMultiplier > 0f)
            {
                m_DamageAdd *= l_DamageMultiplier;
            }
        }
		// Everywhere but the lobby the unit becomes an enemy.
		if(!Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
		{
			m_Allegiance = Allegiance.ENEMY;
		}
		

		// Order matters: SetArchetype swaps in the ring capsule that the melee range below reads,
		// and Reset fills current health from the m_MaxHealth computed above before
		// ReloadHealthBar shows it.
		SetArchetype(a_Archetype);

		if (a_Archetype != SpawnArchetype.BOSS) { CheckSkillAnimations(); }
        TurnOffHighlighting();
        TurnOffMouseOverHighlight();
        Reset();
        ReloadHealthBar();

        // Melee reach is the ring capsule's world radius plus 1, e.g. x scale 2 and radius 0.5
        // gives 2; the value goes to the AI melee behaviour, m_MeleeAttackRange and any melee or
        // horn skill in children.
        MeleeAtkBehaviour l_Atk = this.GetComponent<AIManager>().GetBehaviour<MeleeAtkBehaviour>();
        if (l_Atk != null)
        {
            Transform l_SelectionRing = m_Transform.Find("util_selectionRing_prefab").Find("Cylinder");
            float l_Size = l_SelectionRing.lossyScale.x * l_SelectionRing.GetComponent<CapsuleCollider>().radius;
            l_Atk.m_MeleeRange = l_Size + 1f;
            m_MeleeAttackRange = l_Atk.m_MeleeRange;
            MeleeWeaponSkill_2 l_Skill = this.GetComponentInChildren<MeleeWeaponSkill_2>();
            if (l_Skill != null)
            {
                l_Skill.m_AttackRange = l_Size + 1f;
            }

            RhinoHornAttackSkill l_RhinoSkill = this.GetComponentInChildren<RhinoHornAttackSkill>();
            if (l_RhinoSkill != null)
            {
                l_RhinoSkill.m_AttackRange = l_Size + 1f;
            }
        }
    }

	/// <summary>
	/// Returns health for a level with the same shape as enemy damage: base health times species
	/// and sub-species health times the level and scaling powers. For a PlayerCombatant the base is
	/// first raised by CalculateBonusForLevel at this unit's own level, not a_Level.
	/// </summary>
	public float GetEnemyMaxHealth(int a_Level, DatabaseEnemySubSpecies a_Species, DatabaseEnemySubSpecies a_SubSpecies, int a_DifficultyMod)
	{
		int l_LevelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
        float l_LevelModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag("MODIFIER_ENEMY_HEALTH_LEVEL").m_Float, a_Level - 1f);
        float l_ScalingModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag("MODIFIER_ENEMY_HEALTH_SCALING").m_Float, (l_LevelCap - a_Level) * -1f);
        float l_BaseHealth = ConstantsHolder.instance.GetByTag("BASE_ENEMY_HEALTH").m_Float;

        if(this is PlayerCombatant)
        {
			l_BaseHealth = PlayerBaseCombatData.CalculateBonusForLevel(GetLevel(), l_BaseHealth, 0.2f);
        }
        return l_BaseHealth * a_Species.m_Stats.m_Health * a_SubSpecies.m_Stats.m_Health * l_LevelModifier * l_ScalingModifier;
    }

    private void CheckSkillAnimations()
    {
		foreach(Skill_2 l_Skill in m_Skills)
		{
		}
    }


    /// <summary>
    /// Returns a unit to a living state for reuse: full health, collider on, feet at y 0,
    /// network-death and death-smoke flags cleared, death animation stopped. m_DeathFired is left
    /// for OnEnable to clear.
    /// </summary>
    public void Reset()
    {
        m_CurrentHealth = m_MaxHealth;

		if(GetComponent<Collider>() != null)
		{
			GetComponent<Collider>().enabled = true;
		}

		m_Transform.position = new Vector3(m_Transform.position.x, 0, m_Transform.position.z);
		m_WaitingForDeathSmokeToClear = false;

		m_HasDiedFromNetwork = false;
		m_AnimManager.StopDeathAnimation();
	}

	/// <summary>
	/// While the nav agent has no active path request the body gets a huge mass so collisions
	/// cannot shove it; while pathing the mass returns to the value saved in InitialiseVariables.
	/// </summary>
	protected void ShoveHack()
	{
		if(m_NavAgent == null)
		{
			m_NavAgent = GetComponent<NavigationAgentComponent>();
		}

		if (m_NavAgent.PathAgent.HasActiveRequest())
		{
			m_RigidBody.mass = m_OriginalMass;
		} else
		{
			m_RigidBody.mass = 100000000;
		}
	}

    /// <summary>
    /// Returns null when the tag is not registered.
    /// </summary>
    public Skill_2 GetSkill(string a_SkillTag)
    {
        if (m_SkillDictionary.ContainsKey(a_SkillTag))
        {
            return m_SkillDictionary[a_SkillTag];
        }

        return null;
    }

    /// <summary>
    /// Caches components and baselines during Awake. Original speeds come from inspector values
    /// here and are later replaced by ReceiveStats or Reinitialise; non-players start with local
    /// health equal to max health.
    /// </summary>
    protected override void InitialiseVariables()
    {
		m_SteeringAgent = GetComponent<SteeringAgentComponent>();
		m_PositionPredictor = GetComponent<PositionPredictor>();

		m_OriginalMoveSpeed = m_MoveSpeed;
		m_OriginalAttackSpeed = m_AttackSpeed;

		m_RigidBody = GetComponent<Rigidbody>();

		// Update : Health now set in Awake
		if (!(this is PlayerCombatant))
		{
			m_LocalCurrentHealth = m_LocalMaxHealth = m_MaxHealth;
		}

		if (m_RigidBody != null)
		{
			m_OriginalMass = m_RigidBody.mass;
        }

		// Non-player bodies get mass from collider bounds: each side plus 1, multiplied together,
		// times 10, then squared; bounds of 1 by 2 by 1 give 2*3*2*10 = 120, so mass 14400.
		if (m_RigidBody != null && !(this is PlayerCombatant) && GetComponent<Collider>() != null)
		{
			Vector3 l_Max = GetComponent<Collider>().bounds.max;
			Vector3 l_Min = GetComponent<Collider>().bounds.min;

			m_RigidBody.mass = (Mathf.Abs(l_Max.x - l_Min.x) + 1) * (Mathf.Abs(l_Max.y - l_Min.y) + 1) * (Mathf.Abs(l_Max.z - l_Min.z) + 1)  * 10;
			m_RigidBody.mass *= m_RigidBody.mass;
		}

		m_Conditions = new Dictionary<string, Condition>();
		m_CanGetConditions = true;

		// Reading materials gives per-renderer instances, whose names end in "(Instance)"; the
		// last outline material found is the one the highlight methods recolour.
		Renderer[] l_Renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer l_r in l_Renderers)
		{
			for (int i = 0; i < l_r.materials.Length; i++)
			{
				if (l_r.materials[i].name == "Outline (Instance)")
				{
					m_OutlineMaterial = l_r.materials[i];
				}
			}
		}
	}


    /// <summary>
    /// Stat events carry previous and new values. Start subscribes UnitMoveSpeedChanged to
    /// MoveSpeedChanged, which is how MoveSpeedChangedEvent ends up changing m_MoveSpeed.
    /// </summary>
    public event Action<float, float> MaxHealthChanged;
    public event Action<float, float> CurrentHealthChanged;
    public event Action<float, float> AttackChanged;
    public event Action<float, float> ArmourChanged;
    public event Action<float, float> ArmourFromSkillsChanged;
    public event Action<float, float> AttackSpeedChanged;
    public event Action<float, float> MoveSpeedChanged;
    public event Action<float, float> HPRegenChanged;
    public event Action<float, float> CritChanceChanged;
    public event Action<float, float> CritDamageChanged;
    public event Action<Combatant> LastAttackedByChanged;
    public event Action<Combatant> CombatantHasDied;
    protected void MaxHealthChangedEvent(float prevHP, float newHP)
    {
        if (MaxHealthChanged != null)
        {
            MaxHealthChanged(prevHP, newHP);
        }
    }

    /// <summary>
    /// Sets current and max health together without raising any event or refreshing the bar.
    /// </summary>
    public void HealthOverrideHack(float a_NewMaxHealth)
    {
        m_CurrentHealth = m_MaxHealth = a_NewMaxHealth;
    }

    /// <summary>
    /// Shows a floating heal or damage number, then raises CurrentHealthChanged; the number only
    /// appears when the event has a subscriber and the object is active.
    /// </summary>
    protected void CurrentHealthChangedEvent(float prevHP, float newHP)
    {
        if (CurrentHealthChanged != null)
        {
			float l_DeltaHealth = newHP - prevHP;
            // Multiplying the magnitude by the sign rebuilds the same value.
            l_DeltaHealth = Mathf.Abs(l_DeltaHealth) * ((l_DeltaHealth > 0) ? 1 : -1);
                
			int l_LocalLevel = m_LocalLevel;
			if (m_GameObject.activeSelf)
			{
				// In multiplayer below max level the change is rescaled to the local health scale,
				// e.g. -100 on a 1000 max with a local max of 200 shows 20. Gains show a plus
				// number except for pets and towers; losses show the magnitude rounded up.
				if (l_LocalLevel < Constants.MAX_LEVEL && Helper.InMultiplayerScene())
				{
                    //PvE floaty text
					float l_DeltaHealthPercentage = ((newHP - prevHP) / m_MaxHealth);
					l_DeltaHealth = m_LocalMaxHealth * l_DeltaHealthPercentage;
					l_DeltaHealth = Mathf.Abs(l_DeltaHealth) * ((l_DeltaHealth > 0) ? 1 : -1);

					Color l_color = GetHPChangeColour(l_DeltaHealth);

					if(l_DeltaHealth > 0f && !(this is PetCombatant) && !(this is TowerCombatant))
					{
						PopupTextManager.ShowMessage("+" + Mathf.CeilToInt(l_DeltaHealth), l_color, PopupTextType.FLOATUP, m_Transform.position, 1.0f);
					}
					else if(l_DeltaHealth < 0f)
					{
                        PopupTextManager.ShowMessage(Mathf.CeilToInt(Mathf.Abs(l_DeltaHealth)).ToString(), l_color, PopupTextType.BOUNCE, m_Transform.position, 1.0f);
					}
                }
                else
                {
                    // Single player shows the real change, with gains rounded up for the plus
                    // text.
                    Color l_color = GetHPChangeColour(l_DeltaHealth);
					if(l_DeltaHealth > 0f && !(this is PetCombatant) && !(this is TowerCombatant))
					{
						PopupTextManager.ShowMessage("+" + Mathf.CeilToInt(l_DeltaHealth), l_color, PopupTextType.FLOATUP, m_Transform.position, 1.0f);
					}
					else if(l_DeltaHealth <= -1f)
					{
                        // Only whole points of lost health are shown.
                        PopupTextManager.ShowMessage(Mathf.FloorToInt(Mathf.Abs(l_DeltaHealth)).ToString(), l_color, PopupTextType.BOUNCE, m_Transform.position, 1.0f);
                    }
                }
            }

            // Raised after the popup with the values as passed in.
            CurrentHealthChanged(prevHP, newHP);
        }
    }



    protected void AttackChangedEvent(float prevVal, float newVal)
    {
        if (AttackChanged != null)
        {
            AttackChanged(prevVal, newVal);
        }
    }

    protected void ArmourChangedEvent(float prevVal, float newVal)
    {
        if (ArmourChanged != null)
        {
            ArmourChanged(prevVal, newVal);
        }
    }

    protected void ArmourFromSkillsChangedEvent(float prevVal, float newVal)
    {
        if (ArmourFromSkillsChanged != null)
        {
            ArmourFromSkillsChanged(prevVal, newVal);
        }
    }

    protected void AttackSpeedChangedEvent(float prevVal, float newVal)
    {
        if (AttackSpeedChanged != null)
        {
            AttackSpeedChanged(prevVal, newVal);
        }
    }

    protected void MoveSpeedChangedEvent(float prevVal, float newVal)
    {
        if (MoveSpeedChanged != null)
        {
            MoveSpeedChanged(prevVal, newVal);
        }
    }

    protected void HPRegenChangedEvent(float prevVal, float newVal)
    {
        if (HPRegenChanged != null)
        {
            HPRegenChanged(prevVal, newVal);
        }
    }

	protected void CritChanceChangedEvent(float prevVal, float newVal)
	{
		if (CritChanceChanged != null)
		{
			CritChanceChanged(prevVal, newVal);
		}
	}

	protected void CritDamageChangeddEvent(float prevVal, float newVal)
	{
		if (CritDamageChanged != null)
		{
			CritDamageChanged(prevVal, newVal);
		}
	}

    public void LastAttackedByChangedEvent(Combatant lastAttackedBy)
    {
        if (LastAttackedByChanged != null)
        {
            LastAttackedByChanged(lastAttackedBy);
        }
    }

    protected void CombatantHasDiedEvent(Combatant combatant)
    {
        if (CombatantHasDied != null)
        {
            CombatantHasDied(combatant);
        }
    }

    /// <summary>
    /// Setting raises MaxHealthChanged directly; current health and the bar are left as they are.
    /// </summary>
    public float MaxHealth
    {
        get { return m_MaxHealth; }
        set
        {
            float prevMaxHP = m_MaxHealth;
            this.m_MaxHealth = value;
            if (MaxHealthChanged != null)
            {
                MaxHealthChanged(prevMaxHP, m_MaxHealth);
            }
        }
    }
    /// <summary>
    /// In multiplayer, other clients' PlayerCombatant copies show a floating number rescaled to the
    /// local health scale, and local current health is set to the same fraction of local max, e.g.
    /// 300 of 600 becomes 100 of 200.
    /// </summary>
    public float CurrentHealth
    {
        get { return m_CurrentHealth; }
        set
        {
			if(Helper.InMultiplayerScene())
			{
				
				if (this != PlayerCombatant.m_Instance && m_CurrentHealth != value)
				{
					if(this is PlayerCombatant)
					{
                        // form floaty text here for PvE - floaty text adjustment
						float l_DeltaHealthPercentage = ((value - m_CurrentHealth) / m_MaxHealth);
						float l_DeltaHealth = m_LocalMaxHealth * l_DeltaHealthPercentage;
						l_DeltaHealth = Mathf.Abs(l_DeltaHealth) * ((l_DeltaHealth > 0) ? 1 : -1);
						Color l_color = GetHPChangeColour(l_DeltaHealth);

						if(l_DeltaHealth > 0f)
						{
							PopupTextManager.ShowMessage("+" + Mathf.CeilToInt(l_DeltaHealth), l_color, PopupTextType.FLOATUP, m_Transform.position, 1.0f);
						}
						else if(l_DeltaHealth < 0f)
						{
							PopupTextManager.ShowMessage(Mathf.CeilToInt(Mathf.Abs(l_DeltaHealth)).ToString(), l_color, PopupTextType.BOUNCE, m_Transform.position, 1.0f);
						}	
					}
				}
				
                float l_CurrentHealthPercentage = value / this.MaxHealth;
				m_LocalCurrentHealth = l_CurrentHealthPercentage * m_LocalMaxHealth;
            }
            m_CurrentHealth = value;
            
            if (CurrentHealthChanged != null)
            {
                CurrentHealthChanged(m_CurrentHealth, value);
            }
        }
    }

	/// <summary>
	/// Colour of floating health numbers as seen by the local player: units on the local player's
	/// side get green for gains and red for losses, others light blue and white; magenta while no
	/// local player exists. A change of exactly zero counts as a gain.
	/// </summary>
	private Color GetHPChangeColour(float a_fDelta)
	{
		if(PlayerCombatant.m_Instance == null)
		{
			return Color.magenta;
		}
		
		if(m_Allegiance == PlayerCombatant.m_Instance.m_Allegiance)
		{
			if(a_fDelta >= 0f)
			{
				return Color.green;
			}
			else
			{
				return Color.red;
			}	
		}
		else
		{
			if(a_fDelta >= 0f)
			{
				return new Color(0.30f, 0.70f, 1.00f);
			}
			else
			{
				return Color.white;
			}	
		}
	}

	/// <summary>
	/// The stored value is raised by CalculateBonusForLevel at this unit's level; RegenHealth
	/// divides the result by 100 and multiplies by max health, so 5 on 200 max heals 10 per tick.
	/// </summary>
	public float HealthRegen //percentageHP as whole number between 1 and 100. updated to include Player's stat increase for HP regen
	{
		get { return PlayerBaseCombatData.CalculateBonusForLevel(GetLevel(), m_HealthRegen, 0.2f); }
	}

    /// <summary>
    /// True once the unit has been hit and either the last hit or its own last skill use is within
    /// m_LastAttackDurationForCombat; with the default 2, a hit at t=10 keeps it true until just
    /// before t=12.
    /// </summary>
    public bool InCombat
    {
        get
        {
            float l_time = scrTimeKeeper.Instance.f_time;
            return m_LastTimeAttacked != 0 && (l_time - m_LastTimeAttacked < m_LastAttackDurationForCombat || l_time - this.m_LastAttackTime < m_LastAttackDurationForCombat);
        }
    }

    public float CurrentVelocitySqrMagnitude
    {
        get { return m_RigidBody.velocity.sqrMagnitude; }
    }
    /// <summary>
    /// Pets never count as low; others do when the health fraction is strictly below
    /// m_LowHPPercentage, so at the default 0.25, 24 of 100 is low and 25 of 100 is not.
    /// </summary>
    public bool HasLowHealth()
    {
        if (!(this is PetCombatant) && ((m_CurrentHealth / m_MaxHealth) < m_LowHPPercentage))
        {
            return true;
        }

        return false;
    }

    public bool CanAttack()
    {
        if (!IsDead() && !m_IsStunned)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates the health bar from the prefab (or the shared enemy prefab), attaches it under the
    /// HealthBarHelper root so it follows m_HealthBarParent through the 2D and 3D cameras, binds it
    /// to this unit and tints it by allegiance outside the lobby. Runs from Awake; m_HealthBar
    /// stays null when no prefab is set.
    /// </summary>
    protected virtual void SetupHealthBar()
    {
        if (m_UseEnemyHealthBarStaticReference)
        {
            m_HealthBarPrefab = ScriptReferenceConnector.Instance.m_EnemyHealthBarPrefab;
        }

        if (m_HealthBarPrefab == null)
        {
            Debug.LogWarning("HealthBarPrefab is null for object [" + m_GameObject.name + "]", m_GameObject);
        }
        else
        {
            GameObject l_HealthBarInstance = Instantiate(m_HealthBarPrefab.gameObject) as GameObject;

            FollowTransformWithProjectionOffset l_FollowScript = l_HealthBarInstance.GetComponent<FollowTransformWithProjectionOffset>();

            // Prefabs without a follow script are converted: their UIPanel is removed, a follow
            // script is added and the whole tree moves to the NGUI layer.
            if (l_FollowScript == null)
            {
                UIPanel l_Panel = l_HealthBarInstance.GetComponent<UIPanel>();
                if (l_Panel != null) { Destroy(l_Panel); }

                l_FollowScript = l_HealthBarInstance.AddComponent<FollowTransformWithProjectionOffset>();
                l_FollowScript.m_IgnoreZValue = true;
                l_FollowScript.m_OffsetYOverride = -0.01f;

                Helper.SetLayerRecursively(l_HealthBarInstance.transform, LayerMask.NameToLayer("NGUI"));
            }

            if (l_FollowScript != null)
            {
                l_HealthBarInstance.transform.parent = HealthBarHelper.Instance.m_Transform;
                l_HealthBarInstance.transform.localRotation = Quaternion.identity;

                l_FollowScript.m_ViewCamera = HealthBarHelper.Instance.m_2DCamera;
                l_FollowScript.m_TargetViewCamera = HealthBarHelper.Instance.m_3DCamera;

                l_FollowScript.SetTargetTransform(m_HealthBarParent);
            }

            else
            {
                Debug.LogError("Health bar does not have a follow transform script on it on [" + gameObject.name + "].", this);
            }

            m_HealthBar = l_HealthBarInstance.GetComponent<scrGui_BarGraph>();

            if (m_HealthBar != null)
            {
                m_HealthBar.SetCombatant(this);

                if (m_HealthBarParent != null)
                {
                    m_HealthBar.transform.localScale = Vector3.one;
                    m_HealthBar.transform.localRotation = Quaternion.identity;
                    m_HealthBar.transform.localPosition = Vector3.zero;
                    // The bar parent's parent is recentred horizontally, keeping only its height.
                    m_HealthBarParent.transform.parent.localPosition = new Vector3(0f, m_HealthBarParent.transform.parent.localPosition.y, 0f);
                    if (m_Allegiance == Allegiance.Player && !Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
                    {
                        (m_HealthBar.guiBar.foreground.gameObject.GetComponent <UISprite>().color) = new Color32(85, 188,81, 255);   // Creep allegiance = Green (player = Green)
                    } else if (m_Allegiance == Allegiance.ENEMY && !Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
                    {
                        (m_HealthBar.guiBar.foreground.gameObject.GetComponent<UISprite>().color) = new Color32(231, 112, 112, 255);
                    }
                }

                else
                {
                    Debug.LogWarning("No health bar parent specified - cannot setup the health bar properly!");
                }

            }
            else
            {
                Debug.LogWarning("Health bar instance doesnt have a component of guiBarGraph!", l_HealthBarInstance);
            }

            // Hidden while the courtyard map is open.
            l_HealthBarInstance.SetActive(!CourtyardMapManager.m_InMapMode);
        }
    }

    /// <summary>
    /// Hides the bar one frame later through a coroutine, which needs the object active; nothing
    /// happens while inactive.
    /// </summary>
    public virtual void HideHealthBar()
    {
        if (gameObject.activeSelf && m_HealthBarPrefab != null)
        {
            StartCoroutine(DelayedHealthBarHide());
        }
    }

    IEnumerator DelayedHealthBarHide()
    {
        yield return null;
        m_HealthBar.gameObject.SetActive(false);
    }

    public virtual void ShowHealthBar()
    {
        if (gameObject.activeInHierarchy && m_HealthBar != null)
        {
            m_HealthBar.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides or shows every bar child except the one named Title, so the name stays visible; when
    /// hiding, children that are already inactive are destroyed.
    /// </summary>
    public void HideShowHealthBarRetainName(bool a_Hide)
    {
        foreach (Transform l_Child in m_HealthBar.transform)
        {
            GameObject l_GameObject = l_Child.gameObject;

            if (a_Hide && !l_GameObject.gameObject.activeSelf)
            {
                Destroy(l_GameObject);
            }

            if (l_Child.name != "Title")
            {
                l_GameObject.SetActive(!a_Hide);
            }
        }
    }

    /// <summary>
    /// Does nothing until the ring parent has been found.
    /// </summary>
    public void HideShowSelectionRing(bool a_Show)
    {
        if (m_SelectionRingParent != null)
        {
            m_SelectionRingParent.gameObject.SetActive(a_Show);
        }
    }

    /// <summary>
    /// Stores the new max and raises MaxHealthChanged; current health is not adjusted.
    /// </summary>
    public virtual void UnitMaxHealthChanged(float prevValue, float newValue)
    {
        m_MaxHealth = newValue;
        MaxHealthChangedEvent(prevValue, newValue);
    }

    /// <summary>
    /// Central health setter for heals, regen, stat changes and hits: clamps to [0, max], sets
    /// multiplayer local health to the same fraction, then raises the health event with the
    /// requested value rather than the clamped one, so healing 30 when 10 below max stores max but
    /// reports +30.
    /// </summary>
    protected virtual void UnitCurrentHealthChanged(float prevValue, float newValue)
    {
        m_CurrentHealth = newValue;
        m_CurrentHealth = Mathf.Clamp(m_CurrentHealth, 0, m_MaxHealth);

		// Update to assign MultiplayerHealth
		if(Helper.InMultiplayerScene())
        {
		 	float l_CurrentHealthPercentage = (float)this.CurrentHealth / (float)this.MaxHealth;
			m_LocalCurrentHealth = l_CurrentHealthPercentage * m_LocalMaxHealth;
        }
        
        CurrentHealthChangedEvent(prevValue, newValue);
    }

    /// <summary>
    /// Heals to max through the same clamped path.
    /// </summary>
    public void HealFullHealth()
    {
        UnitCurrentHealthChanged(m_CurrentHealth, m_MaxHealth);
    }

    /// <summary>
    /// Goes through UnitCurrentHealthChanged, so the clamp applies; a negative value lowers health
    /// without armour, and a resulting death is picked up later by Update.
    /// </summary>
    public void Heal(float a_Value)
    {
        UnitCurrentHealthChanged(m_CurrentHealth, m_CurrentHealth + a_Value);
    }

    /// <summary>
    /// Runs only for living units with regen not blocked.
    /// </summary>
    protected void RegenHealth()
    {
        if (!IsDead() && !m_PreventRegen)
        {
            float l_dt = scrTimeKeeper.Instance.f_deltaTime;
            // Both timers count down every call whichever mode is active, so after combat ends the
            // out-of-combat tick can fire at once if its timer has already run out.
            m_HealthRegenTimeLeft -= l_dt;
            m_CombatHealthRegenTimeLeft -= l_dt;

            // Combat mode lasts m_LastAttackDurationForCombat after the last hit and needs
            // m_CanTakeDamage; otherwise the percentage regen runs. Timers refill even when health
            // is already full.
            if (scrTimeKeeper.Instance.f_time - m_LastTimeAttacked < m_LastAttackDurationForCombat && m_CanTakeDamage)
            {
                if (m_CombatHealthRegenTimeLeft <= 0f)
                {
                    if (m_CurrentHealth < this.MaxHealth)
                    {
                        UnitCurrentHealthChanged(m_CurrentHealth, m_CurrentHealth + m_CombatHealthRegen);
                    }
                    m_CombatHealthRegenTimeLeft = m_CombatHealthRegenDelay;

                }
            }
            else if (m_HealthRegenTimeLeft <= 0f)
            {
                if (m_CurrentHealth < this.MaxHealth)
                {
                    UnitCurrentHealthChanged(m_CurrentHealth, m_CurrentHealth + (this.HealthRegen/100)*this.MaxHealth);
                }
                m_HealthRegenTimeLeft = m_HealthRegenDelay;
            }
		}
	}

    /// <summary>
    /// Start subscribes this to MoveSpeedChanged; the new speed also rescales the move animation
    /// through m_MoveSpeedFactor.
    /// </summary>
    public virtual void UnitMoveSpeedChanged(float prevValue, float newValue)
    {
        m_MoveSpeed = newValue;

        if (m_AnimManager != null)
        {
            m_AnimManager.UpdateMoveAnimationSpeed(m_MoveSpeedFactor);
        }
    }

    protected virtual void UnitAttackSpeedChanged(float prevValue, float newValue)
    {
        m_AttackSpeed = newValue;

        if (m_AnimManager != null)
        {
            m_AnimManager.UpdateAttackAnimationSpeed(m_MoveSpeedFactor);
        }
    }

    public void UnitArmourFromSkillsChanged(float prevValue, float newValue)
    {
        m_ArmourFromSkills = newValue;
    }

	/// <summary>
	/// Variant of GetAttacked for hits reported over the network: perk checks read the equipment of
	/// a_NetworkAttackOwner instead of the local saved data, pet hits on tough units are credited
	/// to that remote owner, and damage reports name the attacking account. Criticals against
	/// towers are cut to a third, towers skip condition popups, and there is no lobby PvP early
	/// return.
	/// </summary>
	public void NetworkGetAttacked(AttackInstance atk, MultiplayerPlayerCharacter a_NetworkAttackOwner, bool a_DontPassAttack )
	{
        // Damage immunity only zeroes damage from another allegiance; conditions are still
        // processed below.
        if (m_ImmuneToDamage)
        {
            if (atk.m_Owner.m_Allegiance != m_Allegiance)
            {
                PopupTextManager.ShowMessage("Immune!", Color.white, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 1.0f);
                atk.m_PureDamage = 0.0f;
                atk.m_FinalDamage = 0.0f;
            }
        }

        // Ranged immunity ends processing here, so such hits apply neither damage nor conditions.
        if(m_ImmuneToRanged && atk.m_SkillType is RangedWeaponSkill_2)
        {
            if(JALVIBEXApplication.loadedLevelName != "scTutorial")
			{
				PopupTextManager.ShowMessage("Immune!", Color.white, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 1.0f);	
			}

            LastAttackedByChangedEvent(atk.m_Owner);
            return;
        }

        // Pet hits on HARD and tougher units are re-credited to the pet's owner, so LastAttackedBy
        // and reports point at the player.
        if (atk.m_Owner is PetCombatant)
        {
            if (m_Archetype == SpawnArchetype.BOSS || m_Archetype == SpawnArchetype.MINIBOSS || m_Archetype == SpawnArchetype.VERY_HARD || m_Archetype == SpawnArchetype.HARD)
            {
                if (!(this is PetCombatant) && !(this is PlayerCombatant))
                {
                    atk.m_Owner = a_NetworkAttackOwner.m_PlayerCombatant;
                }
            }
        }

        if (!m_GodMode)
        {
            // Self-hits only refresh the combat timer when already in combat.
            if (atk.m_Owner != this || InCombat)
            {
                this.m_LastTimeAttacked = scrTimeKeeper.Instance.f_time;
            }

            ShowHealthBar();

            bool l_IsFriendlyAttack = (atk.m_Allegiance == this.m_Allegiance);

            // && binds before ||: damage is handled for hostile negative attacks, any
            // friendly-fire attack and non-negative attacks from the same side. Hostile
            // non-negative or same-side negative attacks without friendly fire skip this block but
            // still reach the condition loop.
            if (!l_IsFriendlyAttack && atk.m_IsNegative || atk.m_AllowFriendlyFire || (!atk.m_IsNegative && l_IsFriendlyAttack))
            {
                if (atk.m_IsCritical)
                {
                    if (atk.m_Target is TowerCombatant)
                    {
                        atk.m_FinalDamage = atk.m_FinalDamage / 3;
                    }
                    else
                    {
                        PopupTextManager.ShowMessage("CRITICAL!", Color.white, PopupTextType.FLOATUP, atk.m_Owner.m_Transform.position + Vector3.up, 1.0F);
                    }
                }

                // Units that cannot take damage only show Immune!, pets without a popup; the
                // damage block below also needs m_CanTakeDamage.
                if (!m_CanTakeDamage && !(this is PetCombatant))
                {
					if(JALVIBEXApplication.loadedLevelName != "scTutorial")
					{
                    	PopupTextManager.ShowMessage("Immune!", Color.red, PopupTextType.FLOATUP, m_Transform.position + Vector3.up, 1.0F);
					}
				}

                //towers can never get conditions. this is in place to prevent double addition to the sync list so the server doesnt crash.
                if (this is TowerCombatant)
                {
                    if (atk.m_Conditions != null && atk.m_Conditions.Length > 0)
                    {
                        atk.m_Conditions = new Condition[0];
                    }
                }

                if (atk.m_PureDamage > 0f && m_CanTakeDamage)
                {
                    // Armour reduction is gradient times ln(armour) minus intercept, with ln(5)
                    // used when armour is 0; a player's armour is first raised by
                    // CalculateBonusForLevel at its level.
                    float l_DamageReductionGradient = (float)StaticVarAccessor.GetVariable("Damage_Reduction_Gradient");
                    float l_DamageReductionIntercept = (float)StaticVarAccessor.GetVariable("Damage_Reduction_Intercept");
                    float l_TargetArmour = this.m_Armour;
                    if (this is PlayerCombatant)
                    {
                        l_TargetArmour = PlayerBaseCombatData.CalculateBonusForLevel(GetLevel(), m_Armour, 0.2f);
                    }
                    float l_DmgReductionPercentage = l_DamageReductionGradient * (float)Math.Log(l_TargetArmour != 0 ? l_TargetArmour : 5) - l_DamageReductionIntercept;

                    // With a reduction of 0.3, 100 pure damage to a player with
                    // m_IncomingDamageMult 1 gives 100*0.7 - 2 - 3 = 65; skill armour of 0.2 then
                    // makes 52. The result is rounded up and never below 1.
                    float l_finalHealth = atk.m_PureDamage * (1f - l_DmgReductionPercentage) - (this is PlayerCombatant ? BASIC_PLAYER_DAMAGE_REDUCTION : 0) * m_IncomingDamageMult - (this is PlayerCombatant ? 3 : 0);

                    l_finalHealth *= (1f - this.m_ArmourFromSkills);
                    
					int l_HealthInt = Mathf.CeilToInt((l_finalHealth));
                    if (l_HealthInt < 1) { l_HealthInt = 1; }

                    atk.m_FinalDamage = l_HealthInt;

                    // The perk is read from the first equipped item. A fresh mark restarts the
                    // timeout coroutine by name, which a string StopCoroutine can cancel, so
                    // repeated hits extend one running timer.
                    if (atk.m_Owner is PlayerCombatant && a_NetworkAttackOwner.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_WeakenTargetForAllies)
                    {
                        this.m_Perk_MELEE_WeakenTargetForAllies_Marker = atk.m_Owner;
                        this.m_Perk_MELEE_WeakenTargetForAllies_Time = scrTimeKeeper.Instance.f_time;

                        if (m_GameObject.activeInHierarchy)
                        {
                            StopCoroutine("Perk_MELEE_WeakenTargetForAllies_TimeOut");
                            StartCoroutine("Perk_MELEE_WeakenTargetForAllies_TimeOut");
                        }
                    }
                    else if (this.m_Perk_MELEE_WeakenTargetForAllies_Marker != null && atk.m_Owner != this.m_Perk_MELEE_WeakenTargetForAllies_Marker)
                    {
                        // 15% extra, rounded up: 40 becomes 46. atk.m_FinalDamage keeps the value
                        // set before this boost; the boosted l_HealthInt is what is reported and
                        // applied.
                        l_HealthInt = Mathf.CeilToInt(l_HealthInt * 1.15f);
                    }

                    // Explode-on-kill fires when the hit would at least empty current health and
                    // a_DontPassAttack is false; the spawned hits pass true so they cannot chain.
                    if (!a_DontPassAttack && l_HealthInt >= CurrentHealth && atk.m_Owner is PlayerCombatant)
                    {
                        if (a_NetworkAttackOwner.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_ExplodeEnemiesOnKill)
                        {
                            Destroy(Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_ExplodeEnemiesPrefab, m_Transform.position, Quaternion.identity) as GameObject, 1.5f);
                            // Every other Combatant on layer 21 within 3 units gets a hit of 10%
                            // of this unit's max health, 50 for a 500 HP unit; the effect object
                            // is destroyed after 1.5 seconds.
                            Collider[] l_HitColliders = Physics.OverlapSphere(m_Transform.position, 3f, 1 << 21);
                            for (int i = 0; i < l_HitColliders.Length; i++)
                            {
                                Combatant l_Combatant = l_HitColliders[i].GetComponent<Combatant>();

                                if (l_Combatant == this || l_Combatant == null)
                                {
                                    continue;
                                }

                                AttackInstance l_AI = new AttackInstance();
                                l_AI.m_Owner = atk.m_Owner;
                                l_AI.m_Allegiance = atk.m_Owner.m_Allegiance;
                                l_AI.m_FinalDamage = l_AI.m_PureDamage = (this.m_MaxHealth * 0.1f);
                                l_AI.m_AllowFriendlyFire = false;
                                l_AI.m_Target = l_Combatant;

                                l_Combatant.GetAttacked(l_AI, true);
                            }
                        }
                    }

                    #region CHC reporting
                    // Reports to DungeonStateManager; an enemy counts as provoked when hit by a
                    // player other than its AI's current enemy, and a kill is reported when the
                    // hit reaches zero health.
                    if (atk.m_Owner is PlayerCombatant)
                    {
                        string l_AttackerName = (atk.m_Owner as PlayerCombatant).PlayerProfile.m_AccountName;
                        bool l_ThisEnemyWasProvoked = false;
                        AIManager l_Mgr = GetComponent<AIManager>();
                        if (l_Mgr != null)
                        {
                            if (atk.m_Owner != l_Mgr.m_Detection.CurrentEnemy)
                            {
                                l_ThisEnemyWasProvoked = true;
                            }
                        }

                        DungeonStateManager.instance.IGotHurtByPlayer(l_HealthInt, l_AttackerName, m_SubSpeciesName, l_ThisEnemyWasProvoked, m_Archetype == SpawnArchetype.BOSS);

                        if ((m_CurrentHealth - l_HealthInt) <= 0)
                        {
                            DungeonStateManager.instance.EnemyDied(m_SubSpeciesName, l_AttackerName);
                            // In the lobby the local player's kills of non-tower, non-player units
                            // increment the CreepKills Photon player property.
                            if (atk.m_Owner == PlayerCombatant.m_Instance && Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
                            {
                                if (!(this is TowerCombatant) && !(this is PlayerCombatant))
                                {
                                    Hashtable l_NewHashtable = new Hashtable();
                                    l_NewHashtable.Add("CreepKills", (int)PhotonNetwork.player.customProperties["CreepKills"] + 1);
                                    PhotonNetwork.player.SetCustomProperties(l_NewHashtable);
                                }
                            }
                        }

                        if (atk.m_SkillType is MeleeWeaponSkill_2)
                        {
                            DungeonStateManager.instance.IGotHurtByPlayerNormalAttack(true, l_HealthInt, l_AttackerName);
                        }
                        else if (atk.m_SkillType is RangedWeaponSkill_2)
                        {
                            DungeonStateManager.instance.IGotHurtByPlayerNormalAttack(false, l_HealthInt, l_AttackerName);
                        }
                    }
                    else if (this is PlayerCombatant)
                    {
                        // An attacker still carrying the default sub-species name is logged and
                        // not reported.
                        if (atk.m_Owner.m_SubSpeciesName == "Earthling") //stupid backup default
                        {
                            Debug.LogError("Is this an enemy? It seems to not have its sub species name set (in Combatant)", this.gameObject);
                        }
                        else if (!Helper.InMultiplayerScene())
                        {
                            DungeonStateManager.instance.IGotHurtByEnemy(l_HealthInt, atk.m_Owner.m_SpeciesName, "");
                        }
                        else
                        {
                            DungeonStateManager.instance.IGotHurtByEnemy(l_HealthInt, atk.m_Owner.m_SubSpeciesName, (this as PlayerCombatant).PlayerProfile.m_AccountName);
                        }
                    }
                    else if (atk.m_Owner is PetCombatant)
                    {
                        string l_AttackerName = (atk.m_Owner as PetCombatant).Owner.PlayerProfile.m_AccountName;
                        DungeonStateManager.instance.IGotHurtByPet(l_HealthInt, l_AttackerName);

                        if ((m_CurrentHealth - l_HealthInt) <= 0)
                        {
                            string l_OwnerName = (atk.m_Owner as PetCombatant).Owner.PlayerProfile.m_AccountName;
                            DungeonStateManager.instance.EnemyDied(m_SubSpeciesName, l_OwnerName);
                        }
                    }

                    if (CheatManager.m_DebugCombatInfo)
                    {
                        string l_DefenderName = string.Empty;
                        if (this is PlayerCombatant)
                        {
                            l_DefenderName = "Player got hurt with " + l_HealthInt + " damage!";
                            MessageManager.Instance().Submit(l_DefenderName, new Color(1, 0.5f, 0, 1));
                        }
                        else
                        {
                            l_DefenderName = m_SubSpeciesName + " got hurt with " + l_HealthInt + " damage";
                            MessageManager.Instance().Submit(l_DefenderName);
                        }
                    }
                    #endregion CHC reporting

                    // Health changes only after all reporting; the condition count decides in
                    // ReallyApplyHit whether the plain hit particle plays.
                    ApplyHit(m_CurrentHealth - l_HealthInt, atk.m_Conditions.Length, atk.m_Owner);

                    // Pet damage feeds the owner's regen-on-pet-attack perk with the damage dealt,
                    // with a 1.5 second effect on pet and owner.
                    if (atk.m_Owner is PetCombatant)
                    {
                        PlayerCombatant l_PetOwner = (atk.m_Owner as PetCombatant).m_PetManager.m_PetOwner;
                        l_PetOwner.Perk_MELEE_RegenHPOnPetAttacks_VampireNotify(l_HealthInt);

                        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_RegenHPOnPetAttack, atk.m_Owner.m_Transform.position, Quaternion.identity) as GameObject, 1.5f);
                        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_RegenHPOnPetAttack, l_PetOwner.m_Transform.position, Quaternion.identity) as GameObject, 1.5f);
                    }

                    // Can only attack pets when it is the only enemy
                    if (atk.m_Owner is PetCombatant && EnemyManager.m_isOnlyOneEnemyVisible) // Attack Owner if the Pet Can't be attacked
                    {
                        PlayerCombatant l_Player = (atk.m_Owner as PetCombatant).m_PetManager.m_PetOwner;
                        atk.m_Owner = l_Player;
                    }

                    LastAttackedByChangedEvent(atk.m_Owner);
                }

                // Condition popups only while alive; burn and poison text appears from the second
                // tick on, read through OnTickCondition's tick count.
                if (m_CurrentHealth > 0f && !(this is TowerCombatant))
                {
                    for (int i = 0; i < atk.m_Conditions.Length; i++)
                    {
                        for (int j = 0; j < atk.m_Conditions[i].m_Actions.Length; j++)
                        {
                            Color l_ScreenColour = (this is PlayerCombatant) ? new Color32(155, 0, 255, 255) : new Color(1, 0, 1);
                            if (atk.m_Conditions[i].m_Actions[j] is StatusChangeAction && (atk.m_Conditions[i].m_Actions[j] as StatusChangeAction).StatusType == StatusChangeTypes.STUN)
                            {
                                PopupTextManager.ShowMessage("Stunned!", l_ScreenColour, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 0.75f);
                            }
                            else if (atk.m_Conditions[i].m_Actions[j] is StatChangeAction && (atk.m_Conditions[i].m_Actions[j] as StatChangeAction).Stat == "MOVE_SPEED")
                            {
                                PopupTextManager.ShowMessage("Slowed!", l_ScreenColour, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 0.75f);
                            }
                            else if (atk.m_Conditions[i].m_Actions[j] is StatChangeAction && (atk.m_Conditions[i].m_Actions[j] as StatChangeAction).Stat == "HEALTH" && (atk.m_Conditions[i].m_Actions[j] as StatChangeAction).intensity < 0f && ((OnTickCondition)atk.m_Conditions[i]).m_TickNumber >= 2)
                            {
                                if ((atk.m_Conditions[i].m_Actions[j] as StatChangeAction).StatType == StatusChangeTypes.BURN)
                                {
                                    l_ScreenColour = new Color(0.9f, 0.2f, 0f, 1);
                                    PopupTextManager.ShowMessage("BURNT!", l_ScreenColour, PopupTextType.FLOATUP, m_Transform.position + Vector3.up * 0.5f, 1f);
                                }
                                else
                                {
                                    PopupTextManager.ShowMessage("POISONED!", l_ScreenColour, PopupTextType.FLOATUP, m_Transform.position + Vector3.up * 0.5f, 1f);
                                }
                            }
                        }
                    }
                }
				
                if (!m_GotAttacked && this is PlayerCombatant && !Helper.InMultiplayerScene())
                {
                    DungeonTutorial.instance.ShowFirstDamageScreen();
                    m_GotAttacked = true;
                }
            }
            // Conditions are applied even when the damage gate failed, as long as god mode is off.
            // Without friendly fire, same-side attacks give only buffs and other sides only
            // debuffs; with friendly fire, same-side attacks give all conditions and other sides
            // only debuffs.
            foreach (Condition l_Cond in atk.m_Conditions)
            {
                if (!atk.m_AllowFriendlyFire)
                {
                    if (((atk.m_Allegiance == m_Allegiance) && l_Cond.m_IsBuff) || ((atk.m_Allegiance != m_Allegiance) && !l_Cond.m_IsBuff))
                    {
                        AddCondition(l_Cond.m_ConditionID, l_Cond);

                        // In multiplayer a health buff from a player is reported as a heal from
                        // that ally; only the condition's first action is checked.
                        if(Helper.InMultiplayerScene())
                        {
                            StatChangeAction l_Stat = l_Cond.m_Actions[0] as StatChangeAction;
                            if(atk.m_Owner is PlayerCombatant && l_Cond.m_IsBuff && l_Stat != null && l_Stat.Stat == "HEALTH")
                            {
                                DungeonStateManager.instance.IGotHealedByAlly((atk.m_Owner as PlayerCombatant).PlayerProfile.m_AccountName);
                            }
                        }
                    }
                }
                else if ((atk.m_Allegiance == m_Allegiance) || (!l_Cond.m_IsBuff))
                {
                    AddCondition(l_Cond.m_ConditionID, l_Cond);
                }

            }

        }
	}

    /// <summary>
    /// Entry point for local hits. Towers take only basic melee or ranged weapon-skill hits, and
    /// dead units ignore all hits. In multiplayer, player or pet hits on other units go to
    /// MultiplayerPhotonManager instead of being applied here. The rest repeats
    /// NetworkGetAttacked's pipeline using the local player's saved equipment for perks, plus a
    /// lobby PvP early return.
    /// </summary>
    public override void GetAttacked(AttackInstance atk, bool a_dontPassAttack = false)
    {
        if (this is TowerCombatant && !(atk.m_SkillType is MeleeWeaponSkill_2) && !(atk.m_SkillType is RangedWeaponSkill_2))
        {
            return;
        }

        if (IsDead())
        {
            return;
        }
        // In multiplayer, hits on non-player units from players or pets are routed through the network manager
        if(Helper.InMultiplayerScene() && !(this is PlayerCombatant) && !(this is PetCombatant))
		{
            // A pet attacker is resolved to its owner. Only attackers whose IsNetworkedPlayer is
            // false are forwarded to the manager; either way the hit is not applied here.
            if(atk.m_Owner is PlayerCombatant || atk.m_Owner is PetCombatant)
            {
                bool l_IsPet = false;
				PlayerCombatant l_PlayerAttacker = atk.m_Owner as PlayerCombatant;
				if(l_PlayerAttacker == null)
                {
					l_IsPet = true;
					PetCombatant l_PetAttacker = atk.m_Owner as PetCombatant;
					if(l_PetAttacker != null)
					{
                        l_PlayerAttacker = l_PetAttacker.m_PetManager.m_PetOwner;
					}
					else
					{
                        Debug.LogError("Pet and Player is null! The unit [" + this.name + "] was just attacked by an unknown combatant [" + atk.m_Owner + "]!", atk.m_Owner);
						return;
					}
                }

                if (!l_PlayerAttacker.IsNetworkedPlayer)
                {
                    MultiplayerPhotonManager.Instance.MultiplayerCombatantGetAttacked(this, atk, a_dontPassAttack, l_IsPet);
                }

				return;
			}
		}
		
		
		
		// Here immunity also covers friendly-fire hits from the same side.
		if (m_ImmuneToDamage)
        {
            if (atk.m_Owner.m_Allegiance != m_Allegiance || atk.m_AllowFriendlyFire)
            {
                PopupTextManager.ShowMessage("Immune!", Color.white, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 1.0f);
                atk.m_PureDamage = 0.0f;
                atk.m_FinalDamage = 0.0f;
            }
        }

        if(m_ImmuneToRanged && atk.m_SkillType is RangedWeaponSkill_2)
        {
            if(JALVIBEXApplication.loadedLevelName != "scTutorial")
            {
                PopupTextManager.ShowMessage("Immune!", Color.white, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 1.0f);   
            }

            LastAttackedByChangedEvent(atk.m_Owner);
            return;
        }
		
		// The partner receives a clone credited to the local player unless a decoy is active, with
		// conditions stripped and a_dontPassAttack true so it is not sent back. Because of the
		// else, the pet re-credit below is skipped whenever a partner exists.
		if(m_DoubleBossFightPartner != null && !a_dontPassAttack)
		{
            AttackInstance l_NewAtk = atk.Clone();
            if(!PlayerCombatant.m_Instance.m_isDecoyActive) l_NewAtk.m_Owner = PlayerCombatant.m_Instance;
            l_NewAtk.m_Conditions = new Condition[0]; // Don't pass conditions, So don't do that Decoy Skill Stun/Slow debuff.
            m_DoubleBossFightPartner.GetAttacked(l_NewAtk, true);
		}
        else if (atk.m_Owner is PetCombatant) 
        {
            if(m_Archetype == SpawnArchetype.BOSS || m_Archetype == SpawnArchetype.MINIBOSS || m_Archetype == SpawnArchetype.VERY_HARD || m_Archetype == SpawnArchetype.HARD)
            {
                if(!(this is PetCombatant) && !(this is PlayerCombatant))
                {
                    atk.m_Owner = PlayerCombatant.m_Instance;
                }
            }
         }
         
        // God mode skips everything below, conditions included.
        if (!m_GodMode)
        {
            if (atk.m_Owner!= this || InCombat)
            {
                this.m_LastTimeAttacked = scrTimeKeeper.Instance.f_time;
            }

            ShowHealthBar();

            bool l_IsFriendlyAttack = (atk.m_Allegiance == this.m_Allegiance);

            if (!l_IsFriendlyAttack && atk.m_IsNegative || atk.m_AllowFriendlyFire || (!atk.m_IsNegative && l_IsFriendlyAttack))
            {
                if (atk.m_IsCritical)
                {
                    PopupTextManager.ShowMessage("CRITICAL!", Color.white, PopupTextType.FLOATUP, atk.m_Owner.m_Transform.position + Vector3.up, 1.0F);
                }

                if (!m_CanTakeDamage && !(this is PetCombatant))
                {
					if(JALVIBEXApplication.loadedLevelName != "scTutorial")
					{
                    	PopupTextManager.ShowMessage("Immune!", Color.red, PopupTextType.FLOATUP, m_Transform.position + Vector3.up, 1.0f);
					}
				}


                //towers can never get conditions. this is in place to prevent double addition to the sync list so the server doesnt crash.
                if (this is TowerCombatant)
                {
                    if (atk.m_Conditions != null && atk.m_Conditions.Length > 0)
                    {
                        atk.m_Conditions = new Condition[0];
                    }
                }

                // Same armour curve and flat player reduction as in NetworkGetAttacked.
                if (atk.m_PureDamage > 0.0f && m_CanTakeDamage)
                {
                    float l_DamageReductionGradient = (float)StaticVarAccessor.GetVariable("Damage_Reduction_Gradient");
                    float l_DamageReductionIntercept = (float)StaticVarAccessor.GetVariable("Damage_Reduction_Intercept");
                    float l_TargetArmour = this.m_Armour;
                    if (this is PlayerCombatant)
                    {
                        l_TargetArmour = PlayerBaseCombatData.CalculateBonusForLevel(GetLevel(), m_Armour, 0.2f);
                    }
                    float l_DmgReductionPercentage = l_DamageReductionGradient * (float)Math.Log(l_TargetArmour != 0 ? l_TargetArmour : 5) - l_DamageReductionIntercept;

                    float l_finalHealth = atk.m_PureDamage * (1f - l_DmgReductionPercentage) - (this is PlayerCombatant ? BASIC_PLAYER_DAMAGE_REDUCTION : 0) *  m_IncomingDamageMult - (this is PlayerCombatant ? 3 : 0);
					
					l_finalHealth *= (1f - this.m_ArmourFromSkills);
					
					int l_HealthInt = Mathf.CeilToInt((l_finalHealth));
                    if (l_HealthInt < 1) { l_HealthInt = 1; }

                    atk.m_FinalDamage = l_HealthInt;

                    // Receiver Perks (WeakenTargetForAllies)
                    if (atk.m_Owner is PlayerCombatant && PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_WeakenTargetForAllies)
                    {
                        // The perk is read from the local player's saved equipment, first slot.
                        this.m_Perk_MELEE_WeakenTargetForAllies_Marker = atk.m_Owner;
                        this.m_Perk_MELEE_WeakenTargetForAllies_Time = scrTimeKeeper.Instance.f_time;

                        if (m_GameObject.activeInHierarchy)
                        {
                            StopCoroutine("Perk_MELEE_WeakenTargetForAllies_TimeOut");
                            StartCoroutine("Perk_MELEE_WeakenTargetForAllies_TimeOut");
                        }
                    }
                    // Attacker Perks (WeakenTargetForAllies)
                    else if (this.m_Perk_MELEE_WeakenTargetForAllies_Marker != null && atk.m_Owner != this.m_Perk_MELEE_WeakenTargetForAllies_Marker)
                    {
                        // Increase the Damage by 15%
                        l_HealthInt = Mathf.CeilToInt(l_HealthInt * 1.15f);
                    }
                    // Attacker Perks
                    if (!a_dontPassAttack) // DoT/Stun/Slow do not receive and should not send this perk
                    {
                        // The explode-on-kill perk is also read from the local saved equipment;
                        // spawned hits pass a_dontPassAttack so they do not chain.
                        if (l_HealthInt >= CurrentHealth && atk.m_Owner is PlayerCombatant)
                        {
                            if (PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[0].m_Perk == DatabaseEquipment.UniquePerks.MELEE_ExplodeEnemiesOnKill)
                            {
                                Destroy(Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_ExplodeEnemiesPrefab, m_Transform.position, Quaternion.identity) as GameObject, 1.5f);
                                Collider[] l_HitColliders = Physics.OverlapSphere(m_Transform.position, 3f, 1 << 21);
                                for (int i = 0; i < l_HitColliders.Length; i++)
                                {
                                    Combatant l_Combatant = l_HitColliders[i].GetComponent<Combatant>();

                                    if (l_Combatant == this || l_Combatant == null)
                                    {
                                        continue;
                                    }

                                    AttackInstance l_AI = new AttackInstance();
                                    l_AI.m_Owner = atk.m_Owner;
                                    l_AI.m_Allegiance = atk.m_Owner.m_Allegiance;
                                    l_AI.m_FinalDamage = l_AI.m_PureDamage = (this.m_MaxHealth * 0.1f);
                                    l_AI.m_AllowFriendlyFire = false;
                                    l_AI.m_Target = l_Combatant;

                                    l_Combatant.GetAttacked(l_AI, true);
                                }
                            }
                        }
                    }

                    if (atk.m_Owner is PlayerCombatant)
                    {
                        // Single-player reports carry empty names and use the species name for the
                        // kill; the multiplayer branch reports the attacker's account, the
                        // sub-species and whether the enemy was provoked.
                        if(!Helper.InMultiplayerScene())
						{
                        DungeonStateManager.instance.IGotHurtByPlayer(l_HealthInt, string.Empty, string.Empty, false, false);
                        if((m_CurrentHealth - l_HealthInt) <= 0)
                        {
							DungeonStateManager.instance.EnemyDied(m_SpeciesName, string.Empty);
						}

						if (atk.m_Owner == PlayerCombatant.m_Instance && Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
						{
							if(!(this is TowerCombatant) && !(this is PlayerCombatant))
							{
								Hashtable l_NewHashtable = new Hashtable();
								l_NewHashtable.Add("CreepKills", (int)PhotonNetwork.player.customProperties["CreepKills"] + 1);
								PhotonNetwork.player.SetCustomProperties(l_NewHashtable);
							}
						}
					
                        if(atk.m_SkillType is MeleeWeaponSkill_2)
						{
							DungeonStateManager.instance.IGotHurtByPlayerNormalAttack(true, l_HealthInt, string.Empty);
						}
						else if(atk.m_SkillType is RangedWeaponSkill_2)
						{
							DungeonStateManager.instance.IGotHurtByPlayerNormalAttack(false, l_HealthInt, string.Empty);
						}
					}
					else
					{
                        string l_AttackerName = (atk.m_Owner as PlayerCombatant).PlayerProfile.m_AccountName;

                        bool l_ThisEnemyWasProvoked = false;
                        AIManager l_Mgr = GetComponent<AIManager>();
                        if (l_Mgr != null)
                        {
                            if (atk.m_Owner != l_Mgr.m_Detection.CurrentEnemy) { l_ThisEnemyWasProvoked = true; }
                        }

						DungeonStateManager.instance.IGotHurtByPlayer(l_HealthInt, l_AttackerName, m_SubSpeciesName, l_ThisEnemyWasProvoked, m_Archetype == SpawnArchetype.BOSS);
						if((m_CurrentHealth - l_HealthInt) <= 0)
						{
	                     	DungeonStateManager.instance.EnemyDied(m_SubSpeciesName, l_AttackerName);
						}
						
						if(atk.m_SkillType is MeleeWeaponSkill_2)
						{
							DungeonStateManager.instance.IGotHurtByPlayerNormalAttack(true, l_HealthInt, l_AttackerName);
						}
						else if(atk.m_SkillType is RangedWeaponSkill_2)
						{
							DungeonStateManager.instance.IGotHurtByPlayerNormalAttack(false, l_HealthInt, l_AttackerName);
						}
					}
                    }
                    else if (this is PlayerCombatant)
                    {
						// Attackers with the default sub-species name are logged outside the lobby
						// only.
						if(atk.m_Owner.m_SubSpeciesName == "Earthling") //stupid backup default
						{
							if(!Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
							{
								Debug.LogError("Is this an enemy? It seems to not have its sub species name set (in Combatant)", this.gameObject);
							}
						}
						
						else if(!Helper.InMultiplayerScene())
						{
							DungeonStateManager.instance.IGotHurtByEnemy(l_HealthInt, atk.m_Owner.m_SpeciesName, "");
						}
						else
						{
							DungeonStateManager.instance.IGotHurtByEnemy(l_HealthInt, atk.m_Owner.m_SubSpeciesName, (this as PlayerCombatant).PlayerProfile.m_AccountName);
						}
                    }
				else if(atk.m_Owner is PetCombatant)
				{
						string l_AttackerName = (atk.m_Owner as PetCombatant).Owner.PlayerProfile.m_AccountName;
					    DungeonStateManager.instance.IGotHurtByPet(l_HealthInt, l_AttackerName);
				}
					
                    if (CheatManager.m_DebugCombatInfo)
                    {
						string l_DefenderName = string.Empty;
						if(this is PlayerCombatant)
						{
							l_DefenderName = "Player got hurt with " + l_HealthInt + " damage!";
							MessageManager.Instance().Submit(l_DefenderName,new Color(1,0.5f,0,1));
						}
						else
						{
							l_DefenderName = m_SubSpeciesName + " got hurt with " + l_HealthInt + " damage";
							MessageManager.Instance().Submit(l_DefenderName);
						}
                    }

                    // Returning here also skips health, conditions and LastAttackedBy for this
                    // hit.
                    if (Helper.InMultiplayerScene(MultiplayerRoomType.Lobby) && atk.m_Owner != this && this is PlayerCombatant)
                    {
						// pvp is calculated by attacker
						if(atk.m_Owner is PlayerCombatant || atk.m_Owner is PetCombatant)
						{
							Debug.Log("constants PVP_CALCULATED_BY_ATTACKER check...");
							return;
						}
                    }


                    ApplyHit(m_CurrentHealth - l_HealthInt, atk.m_Conditions.Length, atk.m_Owner);

                    // Pet damage goes to the local player's regen perk, with effects on the pet
                    // and the local player.
                    if (atk.m_Owner is PetCombatant)
                    {
                        PlayerCombatant.m_Instance.Perk_MELEE_RegenHPOnPetAttacks_VampireNotify(l_HealthInt);
                        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_RegenHPOnPetAttack, atk.m_Owner.m_Transform.position, Quaternion.identity) as GameObject, 1.5f);
                        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_RegenHPOnPetAttack, PlayerCombatant.m_Instance.m_Transform.position, Quaternion.identity) as GameObject, 1.5f);
                    }

                    // Can only attack pets when it is the only enemy
                    if (atk.m_Owner is PetCombatant && EnemyManager.m_isOnlyOneEnemyVisible) // Attack Owner if the Pet Can't be attacked
                    {
                        atk.m_Owner = PlayerCombatant.m_Instance;
                    }


                    LastAttackedByChangedEvent(atk.m_Owner);
                }

				// Towers are not excluded here, but their condition list was emptied above.
				if (m_CurrentHealth > 0f)
				{
					for (int i = 0; i < atk.m_Conditions.Length; i++)
					{
						for (int j = 0; j < atk.m_Conditions[i].m_Actions.Length; j++)
						{
                            Color l_ScreenColour = (this is PlayerCombatant) ? new Color32(155, 0, 255, 255) : new Color(1, 0, 1);
							if (atk.m_Conditions[i].m_Actions[j] is StatusChangeAction && (atk.m_Conditions[i].m_Actions[j] as StatusChangeAction).StatusType == StatusChangeTypes.STUN)
							{
								PopupTextManager.ShowMessage("Stunned!", l_ScreenColour, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 0.75f);
							}
							else if (atk.m_Conditions[i].m_Actions[j] is StatChangeAction && (atk.m_Conditions[i].m_Actions[j] as StatChangeAction).Stat == "MOVE_SPEED")
							{
								PopupTextManager.ShowMessage("Slowed!", l_ScreenColour, PopupTextType.BOUNCE, m_Transform.position + Vector3.up * 0.5f, 0.75f);
							}
                            else if (atk.m_Conditions[i].m_Actions[j] is StatChangeAction && (atk.m_Conditions[i].m_Actions[j] as StatChangeAction).Stat == "HEALTH" && (atk.m_Conditions[i].m_Actions[j] as StatChangeAction).intensity < 0 && ((OnTickCondition)atk.m_Conditions[i]).m_TickNumber >= 2 )
                            {
                                if ((atk.m_Conditions[i].m_Actions[j] as StatChangeAction).StatType == StatusChangeTypes.BURN)
                                {
                                    l_ScreenColour = new Color(0.9f, 0.2f, 0f, 1);
                                    PopupTextManager.ShowMessage("BURNT!",  l_ScreenColour, PopupTextType.FLOATUP, m_Transform.position + Vector3.up * 0.5f, 1f);
                                }
                              
                                else
                                {
                                    PopupTextManager.ShowMessage("POISONED!",  l_ScreenColour, PopupTextType.FLOATUP, m_Transform.position + Vector3.up * 0.5f, 1f);
                                }
                            }
                        }
					}
				}

                if (!m_GotAttacked && this is PlayerCombatant && !Helper.InMultiplayerScene())
                {
                    DungeonTutorial.instance.ShowFirstDamageScreen();
                    m_GotAttacked = true;
                }
            }

            // Same buff and debuff filter as in NetworkGetAttacked.
            foreach (Condition l_Cond in atk.m_Conditions)
            {
                if (!atk.m_AllowFriendlyFire)
                {
                    if (((atk.m_Allegiance == m_Allegiance) && l_Cond.m_IsBuff) || ((atk.m_Allegiance != m_Allegiance) && !l_Cond.m_IsBuff))
                    {
                        AddCondition(l_Cond.m_ConditionID, l_Cond);
						if(Helper.InMultiplayerScene())
						{
							StatChangeAction l_Stat = l_Cond.m_Actions[0] as StatChangeAction;
							if(atk.m_Owner is PlayerCombatant && l_Cond.m_IsBuff && l_Stat != null && l_Stat.Stat == "HEALTH")
							{
								DungeonStateManager.instance.IGotHealedByAlly((atk.m_Owner as PlayerCombatant).PlayerProfile.m_AccountName);
							}
						}

                    }
                }
                else if ((atk.m_Allegiance == m_Allegiance) || (!l_Cond.m_IsBuff))
                {
                    AddCondition(l_Cond.m_ConditionID, l_Cond);
                }

            }

        }
    }

    /// <summary>
    /// Passes straight through to ReallyApplyHit.
    /// </summary>
    public void ApplyHit(float a_finalHealth, int a_attackConditionsLength, Combatant a_Attacker)
    {
        ReallyApplyHit(a_finalHealth, a_attackConditionsLength, a_Attacker);
    }

    /// <summary>
    /// Sets health to a_finalHealth, plays hit animation and sound, and starts Death when the unit
    /// is dead. A unit already killed over the network ignores further hits. A unit with
    /// m_AllowedToDie off is held at 1 health, and the killer's account name, or "Other", goes to
    /// MultiplayerPhotonManager.OnCombatantKilled.
    /// </summary>
    public void ReallyApplyHit(float a_finalHealth, int a_attackConditionsLength, Combatant a_Attacker)
    {
		if(m_HasDiedFromNetwork)
		{
			return;
		}

        bool l_InterruptCurrentActions = false;
        if (!m_AllowedToDie && a_finalHealth <= 0)
        {
            a_finalHealth = 1f;
            l_InterruptCurrentActions = true;
        }

        UnitCurrentHealthChanged(m_CurrentHealth, a_finalHealth);

        if (m_AnimManager != null)
        {
            m_AnimManager.PlayOnHitAnimation();
        }
        
        // PvP kill credit is sent only when the local player instance dies to a player attacker.
        // The hit particle plays only for hits without conditions.
        if (IsDead() && !m_DeathFired)
        {
            if (a_Attacker is PlayerCombatant && this is PlayerCombatant && this == PlayerCombatant.m_Instance)
            {
                MultiplayerPhotonManager.Instance.SendPvPKillCredit(m_MultiplayerCombatantID, a_Attacker.m_MultiplayerCombatantID);
            }

            Death();
        }
        else if (m_ParticleEffectHit != null && a_attackConditionsLength == 0)
        {
            ShowHitParticleEffect();
        }

        if (m_CSoundManager != null)
        {
            m_CSoundManager.PlayOnHitSound();
        }

        if (l_InterruptCurrentActions)
        {
            string l_KillerName = "Other";
            if (a_Attacker is PlayerCombatant)
            {
                l_KillerName = (a_Attacker as PlayerCombatant).PlayerProfile.m_AccountName;
            }
            else if (a_Attacker is PetCombatant)
            {
                l_KillerName = (a_Attacker as PetCombatant).Owner.PlayerProfile.m_AccountName;
            }
            else if (a_Attacker != null)
            {
                PetManager l_PetManager = a_Attacker.GetComponent<PetManager>();
                if (l_PetManager != null)
                {
                    l_KillerName = l_PetManager.m_PetOwner.PlayerProfile.m_AccountName;
                }
            }

            MultiplayerPhotonManager.Instance.OnCombatantKilled(this, l_KillerName);
        }
    }
    
    #region GetAttack Delayed

    /// <summary>
    /// Applies a hit after numFrames frames; with 0 the loop is skipped and the hit lands during
    /// StartCoroutine's first step, in the same frame.
    /// </summary>
    public void GetAttackedDelayedFrames(AttackInstance atk, int numFrames = 1)
    {
        StartCoroutine(DoAttackedDelayedFrames(atk, numFrames));
    }
    
    protected IEnumerator DoAttackedDelayedFrames(AttackInstance atk, int numFrames = 1)
    {
        for (var i = 0; i < numFrames; i++)
        {
            yield return null;
        }
        GetAttacked(atk);
    }

    public void GetAttackedDelayedEndOfFrame(AttackInstance atk)
    {
        StartCoroutine(DoAttackedDelayedEndOfFrame(atk));
    }
    
    /// <summary>
    /// Applies the hit after the current frame has rendered.
    /// </summary>
    protected IEnumerator DoAttackedDelayedEndOfFrame(AttackInstance atk)
    {
        yield return new WaitForEndOfFrame();
        GetAttacked(atk);
    }
    #endregion
    
    /// <summary>
    /// Ends combat state once: resets highlights, speed, stun and conditions, plays the defeat
    /// sound and raises CombatantHasDied. Move speed is restored even on repeat calls.
    /// </summary>
    protected virtual void Death()
    {
        RestoreMoveSpeed();

        if (!m_DeathFired)
        {
            TurnOffHighlighting();
            TurnOffMouseOverHighlight();
            RestoreMoveSpeed();
            Unstun();

            m_Conditions.Clear();
            m_DeathFired = true;

            if (m_CSoundManager != null)
            {
                m_CSoundManager.PlayOnDefeatedSound();
            }

            RemoveAllNegativeConditions();

            CombatantHasDiedEvent(this);
        }
    }

	/// <summary>
	/// Flags death smoke as pending for the length of the thank-you animation, then plays the
	/// defeat sound.
	/// </summary>
	protected IEnumerator DelayedDeathSequence()
	{
        m_WaitingForDeathSmokeToClear = true;
        yield return new WaitForSeconds(m_AnimManager.GetThankYouAnimationTime());

        if (m_CSoundManager != null)
        {
            m_CSoundManager.PlayOnDefeatedSound();
        }

        m_WaitingForDeathSmokeToClear = false;
    }

    /// <summary>
    /// Reports the finished death to EnemyManager through the unit's AIController, warning when
    /// there is none.
    /// </summary>
    public void DoEnemyManagerDeath()
    {
		EnemyManager l_EM = EnemyManager.m_Instance;
		if (l_EM != null)
		{
			AIController l_AI = GetComponent<AIController>();
			if (l_AI != null)
			{
                l_EM.UnitDied(l_AI);
            }
            else
            {
                Debug.LogWarning("Combatant::DoEnemManagerDeath() - cannot call UnitDied event: unable to find AIController component on [ " + gameObject.name + " ]");
            }
        }
	}

    /// <summary>
    /// Plays the death particle, then reports the start of the death to EnemyManager through the
    /// AIController.
    /// </summary>
    public void DoEnemyManagerStartDeath()
    {
        if (m_ParticleEffectDeath != null)
        {
            ShowDeathParticleEffect();
        }

        EnemyManager l_EM = EnemyManager.m_Instance;
        if (l_EM != null)
        {
			AIController l_AI = GetComponent<AIController>();
			if (l_AI != null)
			{
                l_EM.UnitStartDeath(l_AI);
            }
        }
    }

    // Turns towards the target here instead of in the SteeringAgent; rotation is disabled on the agent meanwhile.
    protected IEnumerator TurnToFaceTarget(float a_TurnTime, Vector3 a_TargetPosition)
    {
        float _Timer = 0;
        Vector3 _TargetPoint = a_TargetPosition;
        m_SteeringAgent.DisableRotation();

        do
        {
            _Timer += m_TK.f_deltaTime;
            // t is elapsed time over turn time, so with 0.5 s and 0.1 s frames it runs 0.2, 0.4 up
            // to 1.0; each step slerps from the current rotation, and t at or past 1 lands on the
            // target.
            FaceTarget(_TargetPoint, _Timer / a_TurnTime);

            yield return 0;
        } while (_Timer < a_TurnTime);
        m_SteeringAgent.EnableRotation();
    }


    /// <summary>
    /// Skips DoSkill's dead check and archer routing.
    /// </summary>
    public void ForcedAttack(string a_SkillTag, Combatant a_Target)
    {
        ReallyDoSkill(a_SkillTag, new SkillInput(a_Target));
    }

    /// <summary>
    /// Returns false for dead units. In multiplayer, cloak archers act only on the host, which
    /// sends the attack with the target's network ID; clients return false so they never predict
    /// it. a_SkillInput must carry a target in that case.
    /// </summary>
    public bool DoSkill(string a_SkillTag, SkillInput a_SkillInput = null)
    {

        if (!IsDead())
        {
			if(this is GreencloakCombatant && Helper.InMultiplayerScene())
			{
                if (MultiplayerPhotonManager.IsHost)
                {
					MultiplayerPhotonManager.Instance.OnArcherAttack(m_ArcherID, a_SkillInput.m_TargetedCombatant.m_MultiplayerCombatantID, a_SkillTag);
                    return true;
                }
                else
                {
                    return false; // Cancel a client from predicting an archer attack.
                }
			}
			
			return ReallyDoSkill(a_SkillTag, a_SkillInput);	
		}
		return false;
	}
	
	/// <summary>
	/// Two-step skill use: without input the skill starts visualising and the attack time is
	/// stamped; with input ConfirmSkill runs and its result is returned. While any skill in
	/// m_Skills is visualising, a call cancels the named skill if it is the one visualising. Heal
	/// stamps the attack time only in combat, so healing alone does not start combat. Unknown tags
	/// log an error and return false.
	/// </summary>
	public bool ReallyDoSkill(string a_SkillTag, SkillInput a_SkillInput = null)
    {
        if (!IsVisualisingSkill())
        {
            if (m_SkillDictionary.ContainsKey(a_SkillTag))
            {
                if (a_SkillInput == null)
                {
                    m_SkillDictionary[a_SkillTag].StartVisualisingSkill(this);
                }

                else
                {
                    return m_SkillDictionary[a_SkillTag].ConfirmSkill(a_SkillInput);
                } 
                
                if ((a_SkillTag != "heal" || InCombat))
                {
                    this.m_LastAttackTime = scrTimeKeeper.Instance.f_time;
                }
                
            }
            else
            {
				Debug.LogError("Trying to use skill that doesn't exist - WAARRRK?? Skill is ["+ a_SkillTag +"] on unit [" + this.gameObject.name + "].", this.gameObject);
            }
        }
        else
        {
            if (m_SkillDictionary[a_SkillTag].m_IsVisualising)
            {
                m_SkillDictionary[a_SkillTag].CancelVisualisation();
            }
        }

        return false;
    }

    /// <summary>
    /// Reports a ranged attack for a local, non-networked player, then uses the ranged skill at
    /// m_CurrentRangedWeaponSkillUsed with the target as input.
    /// </summary>
    public void DoRangedAttack(Combatant a_Target)
    {
        m_CurrentWeaponSkillUsed = Random.Range(0, m_RangedWeaponSkills.Count);

        if (this is PlayerCombatant && (this as PlayerCombatant).IsNetworkedPlayer == false)
        {
            DungeonStateManager.instance.AttackDone(false);
        }

        DoSkill(m_RangedWeaponSkills[m_CurrentRangedWeaponSkillUsed].m_SkillTag, new SkillInput(a_Target));
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so each melee skill is equally likely; the
    /// skill gets an empty SkillInput, so ConfirmSkill runs straight away.
    /// </summary>
    public void DoBasicAttack()
    {
        m_CurrentWeaponSkillUsed = Random.Range(0, m_WeaponSkills.Count);

        if (this is PlayerCombatant && (this as PlayerCombatant).IsNetworkedPlayer == false)
        {
            DungeonStateManager.instance.AttackDone(true);
        }

        DoSkill(m_WeaponSkills[m_CurrentWeaponSkillUsed].m_SkillTag, new SkillInput());
    }

    /// <summary>
    /// One basic attack plus 1 damage to the portcullis per call; wave-room collisions call this on
    /// enter and on every stay, so contact keeps damaging it.
    /// </summary>
    public void AttackPortcullis(PortcullisDamage a_Target)
    {
        if (m_WeaponSkills.Count > 0)
        {
            m_CurrentWeaponSkillUsed = Random.Range(0, m_WeaponSkills.Count);

            DoSkill(m_WeaponSkills[m_CurrentWeaponSkillUsed].m_SkillTag, new SkillInput());
            a_Target.GetDamage(1f);
        }
    }

    public virtual void InterruptCurrentActions()
    {
    }

    public void PlayAnimation(string animationName, float skillDuration)
    {
        if (m_AnimManager != null)
        {
            m_AnimManager.PlaySkillAnimation(animationName, skillDuration);
        }
    }

    public bool IsAttacking()
    {
        return m_AnimManager.IsPlayingAttack();
    }

    /// <summary>
    /// Raised after AddSkillWhenAvailable attaches a new skill.
    /// </summary>
    public event System.Action ReceivedASkill;
    public void ReceivedASkillEvent()
    {
        if (ReceivedASkill != null)
        {
            ReceivedASkill();
        }
    }

    /// <summary>
    /// The helper hooks itself to the asset loader callback in its constructor, so the local is not
    /// used further.
    /// </summary>
    public void ReceiveSkillTag(string a_SkillTag, int a_SkillLevel, Dictionary<string, object> a_Overrides)
    {
        AddSkillWhenAvailable l_AddSkillHelper = new AddSkillWhenAvailable(a_SkillTag, a_SkillLevel, a_Overrides, this);
    }

    /// <summary>
    /// Loads one skill's assets, instantiates its prefab under the combatant and files it into the
    /// ranged, melee or general list. It does not touch m_SkillDictionary, so DoSkill finds the
    /// skill only after InitSkills runs again.
    /// </summary>
    private class AddSkillWhenAvailable
    {
        private string m_SkillTag;
        private int m_SkillLevel;
        private Dictionary<string, object> m_Overrides;
        private Combatant m_Combatant;
        private int m_LoadingScreenIndex = -1;

        public AddSkillWhenAvailable(string a_SkillTag, int a_SkillLevel, Dictionary<string, object> a_Overrides, Combatant a_Combatant)
        {
            m_SkillTag = a_SkillTag;
            m_SkillLevel = a_SkillLevel;
            m_Overrides = a_Overrides;
            m_Combatant = a_Combatant;

            // A loading-screen stage is added only if the screen is already up, and is closed when
            // loading finishes.
            if (LoadingScreen.IsLoadingScreenActive)
            {
                m_LoadingScreenIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
            }

            DatabaseSkill l_Skill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetSkillByTag(a_SkillTag);
            SpiritAnimalsDatabaseData.FireCallbackWhenAssetsAreAvailable(new List<DatabaseBaseObject> { l_Skill }, AssetBundlesLoaded);
        }

        private void AssetBundlesLoaded(bool a_Success)
        {
            if (m_LoadingScreenIndex >= 0)
            {
                LoadingScreen.NotifyLoadingComplete(m_LoadingScreenIndex);
                m_LoadingScreenIndex = -1;
            }

            DatabaseSkill l_Info = DatabaseManagerSpiritAnimals.m_DatabaseData.GetSkillByTag(m_SkillTag);
            l_Info.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);

            Database3DAsset l_3DAsset = l_Info.Get3DAsset();
            GameObject l_NewSkillBase = l_3DAsset.Asset3DGameObject;
            if (l_NewSkillBase != null)
            {
                GameObject l_NewSkill = Instantiate(l_NewSkillBase) as GameObject;
                l_NewSkill.transform.parent = m_Combatant.m_Transform;
                l_NewSkill.transform.localPosition = Vector3.zero;
                l_NewSkill.transform.localEulerAngles = Vector3.zero;

                Skill_2 l_Skill_2 = l_NewSkill.GetComponent<Skill_2>();
                l_Skill_2.m_SkillTag = l_Info.GetSkillTag();
                l_Skill_2.m_IconName = l_Info.Get2DIconName();
                l_Skill_2.m_SkillLevel = m_SkillLevel;
                l_Skill_2.ReceiveOverrideDictionary(m_Overrides);

                // RangedWeaponSkill_2 is tested first, so ranged skills go to the ranged list and
                // other weapon skills to the melee list.
                if (l_Skill_2 is RangedWeaponSkill_2)
                {
                    m_Combatant.m_RangedWeaponSkills.Add(l_Skill_2 as RangedWeaponSkill_2);
                }
                else if (l_Skill_2 is WeaponSkill_2)
                {
                    m_Combatant.m_WeaponSkills.Add(l_Skill_2 as WeaponSkill_2);
                }
                else
                {
                    m_Combatant.m_Skills.Add(l_Skill_2);
                }

                m_Combatant.ReceivedASkillEvent();
            }
            else
            {
                Debug.LogError("Couldnt load skill [" + m_SkillTag + "] from the database! for unit [" + m_Combatant.m_GameObject.name + "].", m_Combatant);
            }
        }
    }

    protected virtual void SetupSkills() { }

    // Stat Changing Functions
    public static Dictionary<string, Stats> m_StatConversionDictionary = new Dictionary<string, Stats>();
    /// <summary>
    /// Stats.COUNT doubles as "not found", which ReceiveStatChange's switch ignores.
    /// </summary>
    public static Stats GetStatFromString(string a_StatID)
    {
        if (m_StatConversionDictionary.ContainsKey(a_StatID))
        {
            return m_StatConversionDictionary[a_StatID];
        }
        else
        {
            return Stats.COUNT;
        }
    }

    /// <summary>
    /// Applies a condition's stat change by name, exact or lowercase. Health goes through
    /// UnitCurrentHealthChanged, so it is clamped and a death is caught by Update; move speed only
    /// raises the event, reaching m_MoveSpeed through the handler Start subscribes; for attack
    /// speed the non-multiplier case takes a_Intensity as the new value. Other stats are ignored.
    /// </summary>
    public void ReceiveStatChange(string a_Stat, bool a_IsMultiplier, float a_Intensity)
    {
        switch (GetStatFromString(a_Stat))
        {
            case Stats.HEALTH:
                if (a_IsMultiplier)
                {
                    UnitCurrentHealthChanged(m_CurrentHealth, m_CurrentHealth * a_Intensity);
                }
                else
                {
                    UnitCurrentHealthChanged(m_CurrentHealth, m_CurrentHealth + a_Intensity);
                }

                break;
            case Stats.MOVE_SPEED:
                if (a_IsMultiplier)
                {
                    MoveSpeedChangedEvent(m_MoveSpeed, m_MoveSpeed * a_Intensity);
                }
                else
                {
                    MoveSpeedChangedEvent(m_MoveSpeed, m_MoveSpeed + a_Intensity);
                }
                break;
            case Stats.ATK_SPEED:
                if (a_IsMultiplier)
                {
                    UnitAttackSpeedChanged(m_AttackSpeed, m_AttackSpeed * a_Intensity);
                }
                else
                {
                    UnitAttackSpeedChanged(m_AttackSpeed, a_Intensity);
                }
                break;
        }
    }

    public void ReceiveStatusChange(StatusChangeTypes a_StatusChange, float a_Duration)
    {
        if (a_StatusChange == StatusChangeTypes.STUN)
        {
            GetStunned(a_Duration);
        }
    }

    /// <summary>
    /// Towers and dead units ignore stuns. AI units have their AI disabled; players lose movement
    /// and skills, with the stun meter for a local player or a health-bar stun event for a
    /// networked one. Other units get a warning but are still marked stunned. Update clears the
    /// stun once no KnockbackStunCondition remains, so a_Duration only drives the meter or bar.
    /// </summary>
    protected void GetStunned(float a_Duration)
    {
        if (this is TowerCombatant)
        {
            return;
        }
		AIManager l_SubClassAIManager = GetComponentInChildren<AIManager>();

        if (!IsDead())
        {
            if (l_SubClassAIManager != null)
            {
				l_SubClassAIManager.DisableAI();
            }
            else if (this is PlayerCombatant)
            {
                PlayerCombatant l_Player = this as PlayerCombatant;

                if (!l_Player.IsNetworkedPlayer)
                {
                    if (StunMeter.m_Instance != null)
                    {
                        StunMeter.m_Instance.TriggerStun(a_Duration);
                    }
                }
                else
                {
                    m_HealthBar.StunnedEvent(a_Duration);
                }

                l_Player.ToggleMovement(false);
                l_Player.m_CanDoSkill = false;
                m_AnimManager.PlayIdleAnimation();
            }
            else
            {
				Debug.LogWarning("WTF is this thing!? It doesn't appear to be AI or a player. Why are you stunning an NPC!?");
            }

			ShowStunParticleEffect();
			m_IsStunned = true;

        }
    }

    /// <summary>
    /// Re-enables AI or player control without checking whether the unit was stunned; Death also
    /// calls it.
    /// </summary>
    public void Unstun()
    {
		AIManager l_SubClassAIManager = GetComponentInChildren<AIManager>();

        if (l_SubClassAIManager != null)
        {
			l_SubClassAIManager.EnableAI();
        }
        else if (this is PlayerCombatant)
        {
            PlayerCombatant l_Player = (PlayerCombatant)this;
            l_Player.ToggleMovement(true, true);
            l_Player.m_CanDoSkill = true;
        }

		m_IsStunned = false;
    }

    /// <summary>
    /// Moves queued conditions into m_Conditions. A condition with an existing key replaces the old
    /// one after the old one's effects are removed, so reapplying refreshes instead of stacking.
    /// Each is initialised against this unit, slowdowns show their particle, and the queue is
    /// cleared at the end.
    /// </summary>
    protected override void AddToConditionsDict()
    {
        foreach (KeyValuePair<string, Condition> l_Condition in ConditionsToAdd)
        {
            if (m_Conditions.ContainsKey(l_Condition.Key)) 
            { 
                m_Conditions[l_Condition.Key].RemoveEffectsFromCombatant();
                m_Conditions[l_Condition.Key] = l_Condition.Value;
            }
            else { m_Conditions.Add(l_Condition.Key, l_Condition.Value); }

            l_Condition.Value.Init(this);

            if (l_Condition.Value is SlowDownCondition)
            {
                ShowSlowdownParticleEffect();
            }
        }

        ConditionsToAdd.Clear();
    }

    /// <summary>
    /// Only raises MoveSpeedChanged; m_MoveSpeed changes through the handler Start subscribes.
    /// Attack speed and skill armour below are also set directly after their events.
    /// </summary>
    public void RestoreMoveSpeed()
    {
        MoveSpeedChangedEvent(m_MoveSpeed, m_OriginalMoveSpeed);
    }

    public void RestoreAttackSpeed()
    {
        AttackSpeedChangedEvent(m_AttackSpeed, m_OriginalAttackSpeed);
        m_AttackSpeed = m_OriginalAttackSpeed;
    }

    public void RestoreArmourFromSkills()
    {
        this.ArmourFromSkillsChangedEvent(m_ArmourFromSkills, m_OriginalArmourFromSkills);
        m_ArmourFromSkills = m_OriginalArmourFromSkills;
    }

    protected virtual void CleanupOnDestroy() { }

    /// <summary>
    /// Fills the static stat-name table once for all units and sets m_LocalLevel by unit kind; on
    /// the first call only, it computes player health and equipment stats, then runs
    /// InitialiseVariables and SetupHealthBar, copies allegiance to the detection trigger and finds
    /// the selection ring. OnEnable calls it if it has not run.
    /// </summary>
    protected override void Awake()
    {
        m_Transform = transform;
        m_GameObject = gameObject;
        #region Convert StatsEnum strings into Stats Dictionary
        // Each Stats value below COUNT is keyed by its exact and its lowercase name, so
        // "MOVE_SPEED" and "move_speed" both resolve.
        if (m_StatConversionDictionary.Count == 0)
        {
            for (int i = 0; i < (int)Stats.COUNT; ++i)
            {
                m_StatConversionDictionary.Add(((Stats)i).ToString(), (Stats)i);
                m_StatConversionDictionary.Add(((Stats)i).ToString().ToLower(), (Stats)i);
            }
        }


		// Local level is the player's own level, the saved player level capped at 40 for other
		// non-tower units, or 40 for towers.
		if (this is PlayerCombatant)
		{
			m_LocalLevel = (this as PlayerCombatant).PlayerCombatData.m_Level;
        }
        else if (!(this is TowerCombatant))
        {
			if(PersistentPlayerData.m_PlayerData != null && PersistentPlayerData.m_PlayerData.m_PlayerCombat != null)
			{
				m_LocalLevel = Mathf.Min(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, 40);
			}
		    
		}
		else
		{
			m_LocalLevel = 40; //I don't have a playerlevel, so i will assume the highest level of the game.
		}

        #endregion


        if (!m_AwakeCalled)
        {

            if (this is PlayerCombatant) // Mimicking player's health generation 
			{
				PlayerCombatant l_Player = this as PlayerCombatant;
				// In multiplayer the real max is the level-40 health, the local max comes from the
				// real level, and each equipped item is raised by 40 minus the local level, e.g.
				// +15 at level 25. Outside multiplayer level health is multiplied by the
				// ally-bonus perk.
				if (Helper.InMultiplayerScene())
				{
                    m_MaxHealth = PlayerCombatant.GetPlayerHealth(40); //Gets max HP at level 40 (for aesthetic Multiplayer health bars)
                    m_LocalMaxHealth = PlayerCombatant.GetPlayerHealthStatic(m_LocalLevel, l_Player.PlayerEquipmentData); // Does not adjust player stats for Lv40 (gear bonuses)

                    adv_Equipment[] l_EquippedItems = l_Player.PlayerEquipmentData.m_EquippedItems;

                    int l_LevelModifier = 40 - Mathf.Min(m_LocalLevel, 40);
                    foreach (adv_Equipment l_Item in l_EquippedItems)
                    {
                        if (l_Item != null)
                        {
                            l_Item.m_Level = l_Item.OriginalLevel + l_LevelModifier;
                        }
                    }
				}
				else
				{
                    m_MaxHealth = PlayerCombatant.GetPlayerHealth(m_LocalLevel) * l_Player.getPerk_AllyBonusHPMultiplier;
                }

                // Equipment is applied after base health so its flat and percentage health mods
                // build on it; both maxima are then rounded up to whole numbers.
                ReceiveEquipment(l_Player.PlayerEquipmentData.m_EquippedItems);

                m_MaxHealth = Mathf.CeilToInt(m_MaxHealth);
                m_LocalMaxHealth = Mathf.CeilToInt(m_LocalMaxHealth);
            }

            m_AwakeCalled = true;
            // Set before the rest of setup; later Awake calls skip this block.
            InitialiseVariables();
            SetupHealthBar();

            // Copying the Team Value in Awake.
            if (AIDetection)
            {
                this.AIDetection.m_TriggerSphere.m_AIAllegiance = m_Allegiance;
            }

            // Found here as well as in SetArchetype, so HideShowSelectionRing works before any
            // archetype is set.
            Transform l_RingParent = m_Transform.Find("util_selectionRing_prefab");
            
		    if (l_RingParent == null)
		    {
		        l_RingParent = m_Transform.Find("util_selectionRing_prefab(Clone)");
		    }
		
		    m_SelectionRingParent = l_RingParent;
        }  
    }

	/// <summary>
	/// Rebuilds m_SkillDictionary: each non-null skill in m_Skills is initialised with this unit
	/// and registered by tag, then the weapon skills; the first skill holding a tag wins.
	/// </summary>
	public void InitSkills()
	{
        m_SkillDictionary = new Dictionary<string, Skill_2>();
		foreach (Skill_2 l_Skill in m_Skills)
		{
			if (l_Skill != null)
			{
				l_Skill.Initialise(this);
                if (!m_SkillDictionary.ContainsKey(l_Skill.m_SkillTag)){
                    m_SkillDictionary.Add(l_Skill.m_SkillTag, l_Skill);
                }
			}
		}
        
        InitWeaponSkill();
    }

    public void InitWeaponSkill()
    {
        foreach (WeaponSkill_2 l_Skill in m_WeaponSkills)
        {
            l_Skill.Initialise(this);
            if (!m_SkillDictionary.ContainsKey(l_Skill.m_SkillTag))
            {
                m_SkillDictionary.Add(l_Skill.m_SkillTag, l_Skill);
            }
        }

        foreach (WeaponSkill_2 l_Skill in m_RangedWeaponSkills)
        {
            l_Skill.Initialise(this);
            if (!m_SkillDictionary.ContainsKey(l_Skill.m_SkillTag))
            {
                m_SkillDictionary.Add(l_Skill.m_SkillTag, l_Skill);
            }
        }
	}

    /// <summary>
    /// Finishes setup: level for players and pets, pet health from the lair bond, full local
    /// health, bar refresh, default particle effects, the move-speed handler, then skill asset
    /// loading whose callback builds the skill dictionary. It ends by starting ToggleTargetable.
    /// </summary>
    public virtual void Start()
    {

		// Multiplayer fixes players at level 40 and pets at 43; otherwise the saved player level
		// is used, plus 3 for pets.
		if(this is PetCombatant || this is PlayerCombatant)
		{
            if (Helper.InMultiplayerScene())
            {
				m_Level = 40 + ((this is PetCombatant) ? 3 : 0);
			}
			else
			{
				m_Level = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + ((this is PetCombatant) ? 3 : 0); 
			}
		}
        if (this is PetCombatant && PersistentPlayerData.m_PlayerData != null && PersistentPlayerData.m_PlayerData.m_LairData != null)
        {
                float l_BondAmount = PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount;
                // Pet health becomes the bond amount; 40 is passed as the previous value to both
                // handlers.
                UnitMaxHealthChanged(40f, l_BondAmount);
                UnitCurrentHealthChanged(40f, l_BondAmount);
        }

        // The LookAtTarget component is removed if one was assigned.
        if (m_LookAtTarget != null)
        {
            Destroy(m_LookAtTarget);
        }
		
		m_LocalCurrentHealth = m_LocalMaxHealth; // this should always generate a full bar after player perks are finalised.
		
        ReloadHealthBar();

        // Missing effects come from shared defaults; players and pets get the good hit effect, all
        // other units the bad one.
        if (m_ParticleEffectHit == null)
        {
            if (this is PlayerCombatant || this is PetCombatant)
            {
                m_ParticleEffectHit = ScriptReferenceConnector.GetGoodGetHitEffect();
            }
            else
            {
                m_ParticleEffectHit = ScriptReferenceConnector.GetBadGetHitEffect();
            }
        }

        if (m_ParticleEffectHeal == null)
        { m_ParticleEffectHeal = ScriptReferenceConnector.GetHealEffect(); }
        if (m_ParticleEffectStun == null)
        { m_ParticleEffectStun = ScriptReferenceConnector.GetStunEffect(); }
        if (m_ParticleEffectSlowdown == null)
        { m_ParticleEffectSlowdown = ScriptReferenceConnector.GetSlowdownEffect(); }
        if (m_ParticleEffectDeath == null)
        { m_ParticleEffectDeath = ScriptReferenceConnector.GetFireEffect(); }
        if (m_ParticleEffectBurst == null)
        { m_ParticleEffectBurst = ScriptReferenceConnector.GetBurstEffect(); }
        if (m_ParticleEffectCharge == null)
        { m_ParticleEffectCharge = ScriptReferenceConnector.GetChargeEffect(); }

        m_IsStunned = false;

        // This handler is what turns MoveSpeedChangedEvent and RestoreMoveSpeed into a change of
        // m_MoveSpeed.
        this.MoveSpeedChanged +=  new Action<float, float>(UnitMoveSpeedChanged);

        // Announces full health to listeners as a rise from 0.
        CurrentHealthChangedEvent(0, this.m_MaxHealth);
        List<DatabaseBaseObject> l_GearToLoad = new List<DatabaseBaseObject>();
        // Each combatant queues the saved player's equipped skills plus a ranged skill picked by
        // slot 9's weapon type: a bow picks "ranged", any other weapon "ranged_xbow".
        string[] l_SkillTags = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills;

        foreach (string l_SkillTag in l_SkillTags)
        {
            DatabaseSkill l_Skill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill(l_SkillTag);
            if (l_Skill != null)
            {
                l_GearToLoad.Add(l_Skill);
            }
        }

        // When slot 9 holds no weapon the cast yields null and the exception is swallowed, so no
        // ranged skill is queued.
        try
        {
            if ((PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[9] as adv_Weapon).m_WeaponType == WeaponClass.BOW)
            {
                DatabaseSkill l_Skill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill("ranged");
                if (l_Skill != null) { l_GearToLoad.Add(l_Skill); }
            }
            else
            {
                DatabaseSkill l_Skill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill("ranged_xbow");
                if (l_Skill != null) { l_GearToLoad.Add(l_Skill); }
            }
        }
        catch (Exception) { } //Just means we haven't equipped a weapon.

		// When the loader returns false and a loading screen is up, a loading stage stays open
		// until SkillsAssetBundlesLoaded closes it.
		if (!SpiritAnimalsDatabaseData.FireCallbackWhenAssetsAreAvailable(l_GearToLoad, SkillsAssetBundlesLoaded))
		{
			if (LoadingScreen.IsLoadingScreenActive)
			{
				m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
			}
		}

        CorrectSMRMaterialsRenderQueue(gameObject, this is PlayerCombatant || this is PetCombatant, this);

        LastHealAuraTime = scrTimeKeeper.Instance.f_time;

        StartCoroutine(ToggleTargetable());
	}

    /// <summary>
    /// Marks the selection ring friendly or hostile once the local player's Photon "tm" team
    /// property exists, and in the lobby attaches a unit icon to units that are not players, towers
    /// or pets. It stops early without a local player or Photon owner; Start and OnEnable both
    /// start it.
    /// </summary>
    public IEnumerator ToggleTargetable()
	{
		yield return new WaitForSeconds(0.5f); // Hotfix to let PlayerCombatant.m_Instance to initialise.
		

        if(PlayerCombatant.m_Instance != null ) 
		{ 
			if( PlayerCombatant.m_Instance.m_MultiplayerController == null || PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner == null ){ yield break; }
			// Polls once per frame until the team property arrives.
			while (!PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("tm"))
			{
				yield return null;
			}

			Transform l_RingParent = m_Transform.Find("util_selectionRing_prefab");
			
			if (l_RingParent == null)
			{
				l_RingParent = m_Transform.Find("util_selectionRing_prefab(Clone)");
			}
			m_SelectionRingParent = l_RingParent;
			
			if (m_SelectionRingParent != null)
			{
				SelectionRingID l_RingID = m_SelectionRingParent.GetComponentInChildren<SelectionRingID>();
				if (l_RingID != null)
				{
					int l_TeamInt = 0;
					if(PlayerCombatant.m_Instance.m_MultiplayerController != null && PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner != null && PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("tm"))
					{
						l_TeamInt = (int)PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"];				//Host is always team 0 and client is team 1
					}
					
					// The ring is friendly when the team number equals this unit's allegiance
					// value.
					if( l_TeamInt != this.m_Allegiance )
					{
						l_RingID.ToggleFriendly(false);
					}
					else
					{
						l_RingID.ToggleFriendly(true);
					}
				}
				HideShowSelectionRing(true);
			}
			if(Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
			{
				if(this is PlayerCombatant || this is TowerCombatant || this is PetCombatant)
				{
					yield break;
				}
				else
				{
					MultiplayerRoomManager_Base.Instance.AttachUnitIcon(this);
				}
			}
		}
	}

	/// <summary>
	/// Adjusts skinned mesh materials, leaving bile meshes alone: for players, pets and towers the
	/// render queue becomes 2506 except on meshes whose name contains SMC; for other units a
	/// silhouette colour is set only when the passed combatant is a pet or player. Reading
	/// materials makes per-renderer copies.
	/// </summary>
	public static void CorrectSMRMaterialsRenderQueue(GameObject a_GameObject, bool a_isPlayer = false, Combatant a_ThisCombatant = null)
	{
        SkinnedMeshRenderer[] l_SMRs = a_GameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < l_SMRs.Length; ++i)
        {
            for (int j = 0; j < l_SMRs[i].materials.Length; ++j)
            {
                // This is so that we don't muck with the render queue on 
                // bile because the mesh has a different render queue.
                if (!l_SMRs[i].name.Contains("bile") && !l_SMRs[i].name.Contains("Bile"))
                {
                    // Enemy silhouettes
                    if (!a_isPlayer && !(a_ThisCombatant is TowerCombatant))
                    {
						if (!l_SMRs[i].materials[j].name.StartsWith("Outline") && (a_ThisCombatant != null))
						{
							if (a_ThisCombatant is PetCombatant || a_ThisCombatant is PlayerCombatant)
							{
								l_SMRs[i].materials[j].SetColor("_SilhouetteColor", PLAYER_SILHOUETTE_COLOUR);
							}
						}
					}
					else if (!l_SMRs[i].name.Contains("SMC"))
					{
                        l_SMRs[i].materials[j].renderQueue = 2506;
					}
                }
            }
        }

    }

    public void TutorialReloadHealthBar()
    {
        ReloadHealthBar();
    }

    /// <summary>
    /// In multiplayer the bar shows local health, so each viewer sees values at their own level.
    /// The level text is m_Level plus 2 with a floor of 1, set only outside multiplayer and the
    /// courtyard.
    /// </summary>
    private void ReloadHealthBar()
    {
        if (m_HealthBar != null)
        {
			if(Helper.InMultiplayerScene())
			{
                m_HealthBar.rangeMax = m_LocalMaxHealth;
                m_HealthBar.rangeMin = 0;
                m_HealthBar.CurrValue = m_LocalCurrentHealth;
			}
			else
			{
                m_HealthBar.rangeMax = m_MaxHealth;
                m_HealthBar.rangeMin = 0;
                m_HealthBar.CurrValue = m_CurrentHealth;
			}
            if(!Helper.InMultiplayerScene() && !Helper.InCourtyardScene())
            {
                m_HealthBar.LevelValue = Math.Max(-1,m_Level) + 2;
            }

        }
    }

    public event Action LoadedSkillsFromDB;
    protected void LoadedSkillsFromDBEvent()
    {
        if (LoadedSkillsFromDB != null)
        {
            LoadedSkillsFromDB();
        }
    }

    /// <summary>
    /// Runs once skill assets are ready: closes the loading stage if one was opened, then runs
    /// DoSkillSetup.
    /// </summary>
    private void SkillsAssetBundlesLoaded(bool a_Success)
    {
		if (m_LoadingScreenID >= 0)
		{
			LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
			m_LoadingScreenID = -1;
		}

		DoSkillSetup();
    }

    /// <summary>
    /// Subclass SetupSkills first, then InitSkills when m_Skills exists, then LoadedSkillsFromDB
    /// for listeners.
    /// </summary>
    private void DoSkillSetup()
    {
        SetupSkills();
		
		if (m_Skills != null)
		{
			InitSkills();
		}

		LoadedSkillsFromDBEvent();
    }

	
	/// <summary>
	/// Stores a network target that Update moves toward on non-host clients.
	/// </summary>
	public void MultiplayerLerp(Vector3 a_DesiredPos, Quaternion a_DesiredRotation)
	{
		m_LerpTarget = a_DesiredPos;
		m_LerpRotationTarget = a_DesiredRotation;
		m_ToLerpToPosition = true;
	}
	
	public Vector3 m_LerpTarget;
	public bool m_ToLerpToPosition;
	Quaternion m_LerpRotationTarget;
	
    /// <summary>
    /// Per frame: client smoothing toward the network position, animation by speed, late death
    /// detection, stun expiry and the debug health label.
    /// </summary>
    protected override void Update()
    {
		base.Update();
		if(m_ToLerpToPosition)
		{
			if(Helper.InMultiplayerScene())
			{
				if(!MultiplayerPhotonManager.IsHost)
				{
					if (!(this is PlayerCombatant) && !(this is PetCombatant) && !(this is GreencloakCombatant) && !(this is RedcloakCombatant))
					{
						// Lerping by deltaTime times the lerp amount closes a fixed fraction of
						// the gap each frame, e.g. 0.1 of 10 units moves 1, then 0.9.
						m_Transform.position = Vector3.Lerp(m_Transform.position, m_LerpTarget, Time.deltaTime * MultiplayerPhotonManager.Instance.m_MultiplayerEnemyLerpAmount);
						m_Transform.localRotation = Quaternion.Lerp(m_Transform.localRotation, m_LerpRotationTarget, Time.deltaTime * MultiplayerPhotonManager.Instance.m_MultiplayerEnemyLerpAmount);
                        // Unity's Vector3 and Quaternion equality compare approximately, so
                        // smoothing stops once close enough.
                        if (m_Transform.position == m_LerpTarget && m_Transform.localRotation == m_LerpRotationTarget)
						{
							m_ToLerpToPosition = false;
							
						}
					}
				}
			}
		}
        // Players choose their own animations, and stunned or still-smoothing units keep what is
        // playing. With the defaults a squared speed under 0.0225 idles, under 4 walks, and 4 or
        // more runs.
        if (!IsDead() && m_AnimManager != null && !(this is PlayerCombatant))
        {
            float l_CurrentVelocitySqrMagnitude = CurrentVelocitySqrMagnitude;
            if (!m_IsStunned && !m_ToLerpToPosition)
            {
                if (l_CurrentVelocitySqrMagnitude < m_WalkMinVelocity * m_WalkMinVelocity)
                {
                    m_AnimManager.PlayIdleAnimationIfNone();
                }
                else if (l_CurrentVelocitySqrMagnitude < m_RunMinVelocity * m_RunMinVelocity)
                {
                    m_AnimManager.PlayWalkAnimation();
                }
                else
                {
                    m_AnimManager.PlayRunAnimation();
                    m_SteeringAgent.UpdateAnimationSpeed();
                }
            }
        }

        // Catches deaths from health changes that did not pass through ReallyApplyHit, such as
        // negative heals or stat changes.
        if (!m_DeathFired && IsDead())
        {
            Death();
        }

        // A stun lasts only while a KnockbackStunCondition is in m_Conditions.
        if (m_IsStunned)
        {
            bool l_StunFound = false;
            foreach (KeyValuePair<string, Condition> l_Condition in m_Conditions)
            {
                if (l_Condition.Value is KnockbackStunCondition)
                {
                    l_StunFound = true;
                }
            }

            if (!l_StunFound)
            {
                Unstun();
            }
        }

        // In debug combat mode the health bar's Value label is forced visible for non-players.
        if (CheatManager.m_DebugCombatInfo && m_HealthBar != null && !(this is PlayerCombatant))
        {
            Transform l_HealthBarLabel = m_HealthBar.transform.Find("Value");
            if (l_HealthBarLabel != null && !l_HealthBarLabel.gameObject.activeInHierarchy)
            {
                l_HealthBarLabel.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Towers leave the multiplayer manager here rather than in OnDisable. In multiplayer the bar
    /// is destroyed because it lives under the health bar root, not under this object.
    /// </summary>
    void OnDestroy()
    {
		if(this is TowerCombatant)
		{
            MultiplayerPhotonManager.Instance.CombatantDeactivated(this);
		}
		
		
        CleanupOnDestroy();

        if (m_HealthBar != null)
        {
            m_HealthBar.gameObject.SetActive(false);
        }

        // Needs to go after clean up on destroy, since this thing ain't a network object and thus ainna be destroyed in cleanup.
        if (m_HealthBar != null && Helper.InMultiplayerScene())
        {
            Destroy(m_HealthBar.gameObject);
        }
    }

    //particle effects aka visual effects (particles)
    public  virtual void ShowDeathParticleEffect()
    {
        // The death effect is a clone placed at ground level under the unit, in world space, and
        // destroys itself after a while.
        if (m_ParticleEffectDeath != null)
		{
            scrParticleEffect l_Effect = m_ParticleEffectDeath.GetClonedEffect();

            if (l_Effect != null)
            {
                l_Effect.gameObject.SetActive(true);
                l_Effect.transform.position = new Vector3(m_Transform.position.x, 0, m_Transform.position.z);
                l_Effect.targetPos = new Vector3(m_Transform.position.x, 0, m_Transform.position.z);
                l_Effect.useWorldPosition = true;

                l_Effect.TriggerEffect(m_GameObject);
                l_Effect.destroyAfterSomeTime = true;
            }
		}
    }

    /// <summary>
    /// The heal effect follows the unit, parented to a movement interpolator found in the hierarchy
    /// when there is one.
    /// </summary>
    public void ShowHealParticleEffect()
    {
        if (m_ParticleEffectHeal != null)
        {
            scrParticleEffect l_Effect = m_ParticleEffectHeal.GetClonedEffect();
            if (l_Effect != null)
            {
                l_Effect.gameObject.SetActive(true);

                l_Effect.target = m_Transform;
                l_Effect.TriggerEffect(m_GameObject);
                l_Effect.transform.parent = m_Transform;
                PlayerMovementInterpolator l_MovementInterpolator = Helper.GetComponentInHierarchyDown<PlayerMovementInterpolator>(m_GameObject);
                if (l_MovementInterpolator != null)
                {
                    l_Effect.transform.parent = l_MovementInterpolator.transform;
                }

                l_Effect.destroyAfterSomeTime = true;
            }
        }
    }

    /// <summary>
    /// The stun effect is parented to the unit without destroyAfterSomeTime.
    /// </summary>
    protected virtual void ShowStunParticleEffect()
    {
        if (m_ParticleEffectStun != null)
        {
            scrParticleEffect l_Effect = m_ParticleEffectStun.GetClonedEffect();
            if (l_Effect != null)
            {
                l_Effect.gameObject.SetActive(true);

                l_Effect.target = m_Transform;
                l_Effect.TriggerEffect(m_GameObject);
                l_Effect.transform.parent = m_Transform;
            }
        }
    }

    protected virtual void ShowSlowdownParticleEffect()
    {
        if (m_ParticleEffectSlowdown != null)
        {
            scrParticleEffect l_Effect = m_ParticleEffectSlowdown.GetClonedEffect();
            if (l_Effect != null)
            {
                l_Effect.gameObject.SetActive(true);
                l_Effect.target = m_Transform;
                l_Effect.TriggerEffect(m_GameObject);
                l_Effect.transform.parent = m_Transform;

                l_Effect.destroyAfterSomeTime = true;
            }
        }
    }

    /// <summary>
    /// The second timed particle is enabled only for a big burst.
    /// </summary>
    public void ShowBurstParticleEffect(bool a_BigBurst = false)
    {
        if (m_ParticleEffectBurst != null)
        {
            scrParticleEffect l_Effect = m_ParticleEffectBurst.GetClonedEffect();
            if (l_Effect != null)
            {
                l_Effect.particlesTimed[1].gameObject.SetActive(a_BigBurst);

                l_Effect.gameObject.SetActive(true);
                l_Effect.target = m_Transform;
                l_Effect.TriggerEffect(m_GameObject);
                l_Effect.destroyAfterSomeTime = true;
            }
        }
    }

    /// <summary>
    /// Target priority is m_ChargeEffectPosition, then a child movement interpolator, then the
    /// unit. Without an explicit position the offset comes from renderer bounds, with one formula
    /// for the player and three named units and another for everything else.
    /// </summary>
    public void ShowChargeParticleEffect()
    {
        if (m_ParticleEffectCharge != null)
        {
            scrParticleEffect l_Effect = m_ParticleEffectCharge.GetClonedEffect();

            if (l_Effect != null)
            {
                PlayerMovementInterpolator l_MovementInterpolator = m_GameObject.GetComponentInChildren<PlayerMovementInterpolator>();

                Transform l_Target = (l_MovementInterpolator != null) ? l_MovementInterpolator.transform : m_Transform;

                if (m_ChargeEffectPosition != null)
                {
                    l_Target = m_ChargeEffectPosition;
                }

                l_Effect.gameObject.SetActive(true);

                l_Effect.target = l_Target;
                l_Effect.TriggerEffect(m_GameObject);
                l_Effect.transform.parent = l_Target;
                l_Effect.destroyAfterSomeTime = true;

                // Move the effect forward a bit so its not stuck in the floor.
                if (m_ChargeEffectPosition == null)
                {
                    if (this is PlayerCombatant || m_SpeciesName == "Conqueror" || m_SubSpeciesName == "Devin" || (m_SpeciesName == "Bosses" && m_SubSpeciesName == "Wildebeest"))
                    {
                        l_Effect.SetOffset(m_Transform.position - m_GameObject.GetComponentInChildren<Renderer>().bounds.center);
                    }
                    else
                    {
                        l_Effect.SetOffset(m_GameObject.GetComponentInChildren<Renderer>().bounds.center + m_Transform.forward * 0.6f + m_Transform.up * -0.7f + m_Transform.right * -0.3f);
                    }
                }
                else
                {
                    l_Effect.SetOffset(Vector3.zero);
                }
            }
        }
    }

    /// <summary>
    /// Prepares a reused unit: runs Awake if needed, announces full health for living non-pets,
    /// clears m_DeathFired, shows the bar, registers networked units with the multiplayer manager
    /// and restarts the targetable check.
    /// </summary>
    void OnEnable()
    {
        if (!m_AwakeCalled)
        {
            Awake();
        }

        if (m_CurrentHealth > 0 && !(this is PetCombatant))
        {
            CurrentHealthChangedEvent(0, this.m_MaxHealth);
        }
        m_DeathFired = false;

        if (m_HealthBar != null)
		{
            m_HealthBar.gameObject.SetActive(true);
		}

		if (IsNetworkedCombatant)
		{
			MultiplayerPhotonManager.Instance.CombatantActivated(this);
		}

        StartCoroutine(ToggleTargetable());
	}

    /// <summary>
    /// Hides the bar and unregisters networked non-tower units.
    /// </summary>
    void OnDisable()
    {
        if (m_HealthBar != null)
        {
            m_HealthBar.gameObject.SetActive(false);
        }
		
		if(IsNetworkedCombatant && !(this is TowerCombatant))
		{
		MultiplayerPhotonManager.Instance.CombatantDeactivated(this);
		}
    }
	
	/// <summary>
	/// When false, the collision handlers skip velocity damping for this unit, both as the mover
	/// and as the unit hit.
	/// </summary>
	public void SetCollideDetection(bool a_CollideDetect)
	{
		m_CollideDetect = a_CollideDetect;
	}

	public bool GetCollideDetection()
	{
		return m_CollideDetect;
	}

    /// <summary>
    /// In wave rooms, units other than players, pets and cloak units damage a touched portcullis
    /// every physics step. When both sides have collide detection on and the other combatant lies
    /// within 25 degrees of forward, horizontal velocity is zeroed, keeping vertical, unless the
    /// steering agent is locked.
    /// </summary>
    void OnCollisionStay(Collision collisionInfo)
    {
        if(Helper.InMultiplayerScene(MultiplayerRoomType.Wave))
        {
            PortcullisDamage l_Portcullis = collisionInfo.transform.GetComponent<PortcullisDamage>();

            if(l_Portcullis != null)
            {
                if(this is PlayerCombatant || this is PetCombatant || this is GreencloakCombatant || this is RedcloakCombatant )
                {

                }
                else
                {
                    AttackPortcullis(l_Portcullis);
                }
            }
        }
		
		
		
        if (m_CollideDetect)
        {
            Combatant l_Combatant = collisionInfo.gameObject.GetComponentInChildren<Combatant>();

            if (l_Combatant != null && l_Combatant.GetCollideDetection() && !IsDead())
            {
                
                float l_AngleBetween = Vector3.Angle(m_Transform.forward, collisionInfo.transform.position - m_Transform.position);
                if (l_AngleBetween < 25f)
                {
					
					Vector3 l_relativeVelocity = GetComponent<Rigidbody>().velocity;
                    l_relativeVelocity.x = 0;
                    l_relativeVelocity.z = 0;

                    if (m_SteeringAgent != null && !m_SteeringAgent.IsLocked())
                    {
                        GetComponent<Rigidbody>().velocity = l_relativeVelocity;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as OnCollisionStay without the angle check, and only for a non-kinematic Rigidbody.
    /// </summary>
    void OnCollisionEnter(Collision collisionInfo)
    {
		if(Helper.InMultiplayerScene(MultiplayerRoomType.Wave))
		{
			PortcullisDamage l_Portcullis = collisionInfo.transform.GetComponent<PortcullisDamage>();

			if(l_Portcullis != null)
			{
				if(this is PlayerCombatant || this is PetCombatant || this is GreencloakCombatant || this is RedcloakCombatant )
				{

				}
				else
				{
					AttackPortcullis(l_Portcullis);
				}
			}
		}
        if (m_CollideDetect)
        {
            Combatant l_Combatant = collisionInfo.gameObject.GetComponentInChildren<Combatant>();

            if (l_Combatant != null && l_Combatant.GetCollideDetection() && this.GetComponent<Rigidbody>() != null && GetComponent<Rigidbody>().isKinematic == false)
            {
                Vector3 l_relativeVelocity = GetComponent<Rigidbody>().velocity;
                l_relativeVelocity.x = 0;
                l_relativeVelocity.z = 0;

                if (m_SteeringAgent != null && !m_SteeringAgent.IsLocked())
                {
                    GetComponent<Rigidbody>().velocity = l_relativeVelocity;
                }
            }
        }
    }

    /// <summary>
    /// Only m_Skills is checked; weapon skills are not.
    /// </summary>
    public bool IsVisualisingSkill()
    {
        for (int i = 0; i < m_Skills.Count; i++)
        {
			if(m_Skills[i] == null)
			{
				continue;
			}
			
            if (m_Skills[i].m_IsVisualising)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same turn as the protected overload but reads the global time keeper and leaves steering
    /// rotation enabled.
    /// </summary>
    public IEnumerator TurnToFaceTarget(Vector3 a_FacePosition, float a_TurnTime)
    {
        float _Timer = 0;
        Vector3 _TargetPoint = a_FacePosition;

        do
        {
            _Timer += scrTimeKeeper.Instance.f_deltaTime;
            FaceTarget(_TargetPoint, _Timer / a_TurnTime);

            yield return 0;
        } while (_Timer < a_TurnTime);
    }

    /// <summary>
    /// Turns only around the vertical: target height is ignored and pitch and roll are zeroed after
    /// the slerp.
    /// </summary>
    protected void FaceTarget(Vector3 a_Point, float a_T)
    {
        Vector3 lookPos = a_Point - m_Transform.position;
        lookPos.y = 0;

        m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, Quaternion.LookRotation(lookPos), a_T);
        m_Transform.eulerAngles = new Vector3(0, m_Transform.eulerAngles.y, 0);
    }

    /// <summary>
    /// TurnOn always sets the targeted colour. Mouse-over and its removal leave a targeted outline
    /// alone, and TurnOffHighlighting leaves a mouse-over outline alone, so each state survives the
    /// other's reset.
    /// </summary>
    public void TurnOnHighlighting()
    {
        if (m_OutlineMaterial != null)
        {
            m_OutlineMaterial.SetColor("_OutlineColor", m_TargettedColor);
        }
    }

    public void MouseOverHighlighting()
    {
        if (m_OutlineMaterial != null && m_OutlineMaterial.GetColor("_OutlineColor") != m_TargettedColor)
        {
            m_OutlineMaterial.SetColor("_OutlineColor", m_MouseOverColor);
        }
    }

    public void TurnOffMouseOverHighlight()
    {
        if (m_OutlineMaterial != null && m_OutlineMaterial.GetColor("_OutlineColor") != m_TargettedColor)
        {
            m_OutlineMaterial.SetColor("_OutlineColor", m_DefaultColor);
        }
    }

    public void TurnOffHighlighting()
    {
        if (m_OutlineMaterial != null && m_OutlineMaterial.GetColor("_OutlineColor") != m_MouseOverColor)
        {
            m_OutlineMaterial.SetColor("_OutlineColor", m_DefaultColor);
        }
    }

    /// <summary>
    /// Scales a skill's base stat by level, capped at 40 or fixed at 40 in the lobby. Players and
    /// pets average two shares of the chosen constants with one share of the player constants, (2A
    /// + P) / 3, which equals P when a_usePlayerScaling is true; other units multiply by
    /// m_DamageMod. The result then goes through CalculateBonusForLevel at the uncapped level.
    /// </summary>
    public float CalculateSkillStat(int a_UnitLevel, float a_StatBase, bool a_usePlayerScaling = false)
    {
        int l_CombatLevel = Mathf.Min(a_UnitLevel, 40);
        
		
		if(Helper.InMultiplayerScene(MultiplayerRoomType.Lobby))
		{
			l_CombatLevel = 40;
		}
		
		int l_LevelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;

        // A.) Damage from the enemy
        string l_LevelConst = a_usePlayerScaling ? "MODIFIER_PLAYER_DAMAGE_LEVEL" : "MODIFIER_ENEMY_DAMAGE_LEVEL";
        string l_ScalingConst = a_usePlayerScaling ? "MODIFIER_PLAYER_DAMAGE_SCALING" : "MODIFIER_ENEMY_DAMAGE_SCALING";
        float l_LevelModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(l_LevelConst).m_Float, l_CombatLevel - 1f);
        float l_ScalingModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(l_ScalingConst).m_Float, (l_LevelCap - l_CombatLevel) * -1f);

        float baseModifier = 0;

        if (this is PlayerCombatant || this is PetCombatant) // Player
        {
            // Player level scaling is slightly different due to perks
            string l_PlayerLevelConst = "MODIFIER_PLAYER_DAMAGE_LEVEL";
            string l_PlayerScalingConst = "MODIFIER_PLAYER_DAMAGE_SCALING";
            float l_PlayerLevelModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(l_PlayerLevelConst).m_Float, l_CombatLevel - 1f);
            float l_PlayerScalingModifier = Mathf.Pow(ConstantsHolder.instance.GetByTag(l_PlayerScalingConst).m_Float, (l_LevelCap - l_CombatLevel) * -1f);

            baseModifier = (a_StatBase * l_LevelModifier * l_ScalingModifier + a_StatBase * l_LevelModifier * l_ScalingModifier + a_StatBase * l_PlayerLevelModifier * l_PlayerScalingModifier) / 3;
        }
        else
        {
            baseModifier = a_StatBase * m_DamageMod * l_LevelModifier * l_ScalingModifier; // Use this for OTHER combatants
        }


		baseModifier = PlayerBaseCombatData.CalculateBonusForLevel(a_UnitLevel, baseModifier, 0.2f);

        return baseModifier; 
    }
    /// <summary>
    /// Collects sound tags from every skill in children, inactive ones included, plus the sound
    /// manager's lists; duplicates are kept.
    /// </summary>
    public virtual string[] GetAllCombatantSkillSounds()
    {
        Skill_2[] l_Skills = GetComponentsInChildren<Skill_2>(true);

        List<string> l_SoundList = new List<string>();
        foreach (Skill_2 l_Skill in l_Skills)
        {
            l_SoundList.AddRange(l_Skill.GetAllSkillSounds());
        }

        if (m_CSoundManager != null)
        {
            l_SoundList.AddRange(m_CSoundManager.m_OtherSoundTags);
            l_SoundList.AddRange(m_CSoundManager.m_OnHitSoundTags);
            l_SoundList.AddRange(m_CSoundManager.m_OnDefeatedSoundTags);
        }

        return l_SoundList.ToArray();
    }

    #region Perk Related
    // Receiving end of Perk_MELEE_WeakenTargetForAllies
    protected IEnumerator Perk_MELEE_WeakenTargetForAllies_TimeOut()
    {
        // Shows the marked icon until the loop ends; with a 0.5 s poll the mark clears between 3
        // and 3.5 seconds after the last refresh.
        m_HealthBar.ShowMarkedIcon(true);

        while (m_Perk_MELEE_WeakenTargetForAllies_Marker != null)
        {
            yield return new WaitForSeconds(0.5f);

            // The mark expires once no attacker has refreshed it for 3 seconds
            if (m_Perk_MELEE_WeakenTargetForAllies_Time <= scrTimeKeeper.Instance.f_time - 3.0f)
            {
                m_Perk_MELEE_WeakenTargetForAllies_Marker = null;
            }
        }

        m_HealthBar.ShowMarkedIcon(false);
    }
    #endregion
    #region HealAura

    public float LastHealAuraTime
    {
        get;
        set;
    }

    /// <summary>
    /// True once more than a_TickDuration has passed since LastHealAuraTime, e.g. last 10 and tick
    /// 2 gives true after 12; Start and UpdateLastHealAuraTime set the time.
    /// </summary>
    public bool CanReceiveHealAuraPulse(float a_TickDuration)
    {
        return LastHealAuraTime + a_TickDuration < scrTimeKeeper.Instance.f_time;
    }

    #endregion

    #region Strength Aura

    private bool m_CanReceiveStrengthAura = true;

    public bool CanReceiveStrengthAuraPulse(float a_TickDuration)
    {
        return m_CanReceiveStrengthAura;
    }

    public void UpdateLastHealAuraTime()
    {
        LastHealAuraTime = scrTimeKeeper.Instance.f_time;
    }

    /// <summary>
    /// One boost at a time: damage rises by 25% and is later multiplied by 0.8, which returns it
    /// exactly, e.g. 10 to 12.5 and back to 10. Other changes to m_DamageAdd during the boost are
    /// also scaled by the 0.8.
    /// </summary>
    public void ReceiveStrengthBoost(float a_TickDuration)
    {
        if (m_CanReceiveStrengthAura)
        {
            StartCoroutine(IncreaseStrengthRoutine(a_TickDuration));
        }
    }
 
    private IEnumerator IncreaseStrengthRoutine(float a_Duration)
    {
        m_CanReceiveStrengthAura = false;
        m_DamageAdd *= 1.25f;
        yield return new WaitForSeconds(a_Duration);
        m_DamageAdd *= 0.8f;
        m_CanReceiveStrengthAura = true;
    }

    #endregion

    /// <summary>
    /// Silhouette colour given to pet and player materials in CorrectSMRMaterialsRenderQueue.
    /// </summary>
    public static Color PLAYER_SILHOUETTE_COLOUR = new Color(0.25f, 0.25f, 0.25f);
}
