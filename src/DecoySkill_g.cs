/*
 * Defensive skill whose strength depends on skill level. Every use raises the owner's skill armour
 * for a duration picked by level and shows a shield effect. From level 1 it also pushes the owner
 * backwards and moves it onto the decoy aggro layer. From level 3 it leaves a decoy behind.
 * Initialise turns the level into two flags that UseDecoy reads, and the timed parts run as
 * coroutines on this component.
 */
using SolvoVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecoySkill_g : Skill_2
{
    /// <summary>
    /// Set once in Initialise: dash back from skill level 1, decoy from level 3.
    /// </summary>
    private bool m_CanDashBack = false;
    private bool m_CanLeaveDecoy = false;

    /// <summary>
    /// Speed change applied straight backwards per push. UseDecoy pushes twice, 0.1 s apart, so
    /// with the default 10 and no other forces the owner ends up moving about 20 units per second
    /// backwards.
    /// </summary>
    public float m_ReverseSpeed = 10.0f;

    public Vector3 m_DecoyAggroColliderSize = new Vector3(2.0f, 2.0f, 2.0f);
    /// <summary>
    /// Indexed directly by m_SkillLevel in AddArmour and ShowArmourParticleEffect, so both arrays
    /// need more entries than the highest skill level.
    /// </summary>
    public float[] m_ArmourPercentageLvls;
    public float[] m_ArmourDurationLvls;
    public float m_DecoyLifespan = 3.0f;
    public GameObject m_ArmourPePrefab;
    public GameObject m_DecoyPrefab;

    /// <summary>
    /// Only the reverse speed and decoy lifespan can be overridden here. Each lookup passes the
    /// current value as its fallback before the base class handles its own keys.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_ReverseSpeed =       DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ReverseSpeed", m_ReverseSpeed);
        m_DecoyLifespan =      DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DecoyLifespan", m_DecoyLifespan);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);

        if (m_SkillLevel >= 1)
        {
            m_CanDashBack = true;
        }

        if (m_SkillLevel >= 3)
        {
            m_CanLeaveDecoy = true;
        }
    }

    protected void UseDecoy()
    {
        // Armour and its shield effect apply at every level; the two coroutines run side by side
        // from the same level duration.
        StartCoroutine(AddArmour());
        StartCoroutine(ShowArmourParticleEffect());

        if (m_CanLeaveDecoy)
        {
            ShowDecoyParticleEffect();
            SpawnDecoy();

        }

        if (m_CanDashBack)
        {
            // The first push is immediate; the delayed second one lands 0.1 s later with the same
            // speed.
            DashBack(m_Owner, m_ReverseSpeed);

            StartCoroutine(DelayedImpulse(m_Owner, m_ReverseSpeed, 0.1f));
        }
    }
    IEnumerator AddArmour()
    {
        PlayerCombatant player = (m_Owner as PlayerCombatant);

        // Armour change
        m_Owner.UnitArmourFromSkillsChanged(m_Owner.m_ArmourFromSkills, m_ArmourPercentageLvls[m_SkillLevel]);
        
        // Only players get the armoured health bar; other combatants just get the stat change.
        if (player != null)
        {
            player.StartArmouredHealthBar();
        }

        yield return new WaitForSeconds(m_ArmourDurationLvls[m_SkillLevel]);

        m_Owner.UnitArmourFromSkillsChanged(m_Owner.m_ArmourFromSkills, m_Owner.m_OriginalArmourFromSkills);

        if (player != null)
        {
            player.EndArmouredHealthBar();
        }
    }

    IEnumerator ShowArmourParticleEffect()
    {
         var armourSkillInstance = Instantiate(m_ArmourPePrefab, m_Owner.m_Transform.position, m_Owner.m_Transform.rotation) as GameObject;
         armourSkillInstance.transform.parent = m_Owner.m_Transform;

        var armourEffect = armourSkillInstance.GetComponent<DecoyArmourEffectReference>();
        ParticleSystem a_ShieldPs = armourEffect.m_ShieldPs;
        ParticleSystem a_SparklesPs = armourEffect.m_SparklesPs;
                
        // Shield particles live exactly as long as the armour. The sparkles loop until one second
        // before the end, then stop looping so the last ones fade out. With a 5 s duration the
        // sparkles stop repeating at 4 s, and the object is destroyed 10 s later, at 14 s.
        a_ShieldPs.startLifetime = m_ArmourDurationLvls[m_SkillLevel];
        a_SparklesPs.loop = true;

        float a_TimeBeforeEndToStopPs;
        a_TimeBeforeEndToStopPs = 1.0f;

        yield return new WaitForSeconds(m_ArmourDurationLvls[m_SkillLevel] - a_TimeBeforeEndToStopPs);

        a_SparklesPs.loop = false;

        float a_DelayBeforeDestroy;
        a_DelayBeforeDestroy = 10.0f;

        Destroy(armourSkillInstance, a_DelayBeforeDestroy);
    }

    private void ShowDecoyParticleEffect()
    {
        // Uses a clone from the shared decoy effect manager; if the manager or the clone is
        // missing, the effect is skipped with no error.
        scrParticleEffectManager decoyEffect = ScriptReferenceConnector.GetDecoyEffect();
        if (decoyEffect != null)
        {
            scrParticleEffect particleEffect = decoyEffect.GetClonedEffect();

            if (particleEffect != null)
            {
                particleEffect.gameObject.SetActive(true);
                particleEffect.target = m_Owner.m_Transform;
                particleEffect.TriggerEffect(m_Owner.m_GameObject);
                particleEffect.transform.parent = m_Owner.m_Transform;
                particleEffect.destroyAfterSomeTime = true;
            }
        }
    }

    IEnumerator DelayedImpulse(Combatant a_Owner, float a_ReverseSpeed, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);

      DashBack(a_Owner, a_ReverseSpeed);
    }

    protected void DashBack(Combatant a_Owner, float a_ReverseSpeed)
    {
        // The layer is set to the same one that the decoy enemy will agro to.
        // The Enemy AggroCollider script targets GameObjects on this layer. When enemies are close, they will begin attacking the gameobject on this layer (this one)
        a_Owner.gameObject.layer = LayerMask.NameToLayer("DecoyColliderLayer");

        // Drops the agent's active request so it is not still steering toward its old destination
        // while the push is applied.
        a_Owner.m_NavAgent.CancelActiveRequest(true);

        // VelocityChange adds the speed directly, ignoring mass; the negated forward points the
        // push straight behind the owner's facing.
        a_Owner.m_RigidBody.AddForce(a_Owner.m_Transform.forward * -1 * a_ReverseSpeed, ForceMode.VelocityChange);
    }

    protected void SpawnDecoy()
    {
        // An empty root holds the trigger collider and the DecoySkillInstance, with the visible
        // decoy parented under it.
        var decoyInstance = new GameObject("DecoyInstance").transform;
        decoyInstance.position = m_Owner.m_Transform.position;

        BoxCollider decoyAggroCollider = decoyInstance.gameObject.AddComponent<BoxCollider>();
        decoyAggroCollider.size = m_DecoyAggroColliderSize;
        decoyAggroCollider.isTrigger = true;

        // Keeps the prefab's pitch and roll and takes only the owner's yaw.
        var decoyAngles = m_DecoyPrefab.transform.rotation.eulerAngles;
        decoyAngles.y = m_Owner.m_Transform.rotation.eulerAngles.y; // match the decoy rotation to the player's
        GameObject decoy = (GameObject)Instantiate(m_DecoyPrefab, decoyInstance.position, Quaternion.Euler(decoyAngles));
        decoy.transform.parent = decoyInstance;

        var particleEffect = decoy.GetComponent<scrParticleEffect>();
        if (particleEffect != null)
        {
            particleEffect.TriggerEffect(decoyInstance.gameObject);
        }

        DecoySkillInstance skillInstance = decoyInstance.gameObject.AddComponent<DecoySkillInstance>();

        // The lifespan is scaled by the owner's level through CalculateBonusForLevel with a 0.2
        // factor, then handed to the decoy instance.
        float skillDelay = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), m_DecoyLifespan, 0.2f);

        skillInstance.Initialise(m_Owner, skillDelay);
        skillInstance.EnableSkillInstance(null);

        Combatant decoyCombatant = decoy.GetComponentInChildren<Combatant>();

        // The decoy takes the owner's allegiance; GetComponentInChildren also searches the decoy
        // object itself.
        decoyCombatant.m_Allegiance = m_Owner.m_Allegiance;

    }

    protected void Restore()
    {
        // Puts the owner back on the Player layer, undoing the layer change made in DashBack.
        m_Owner.gameObject.layer = LayerMask.NameToLayer("Player");
    }

}
