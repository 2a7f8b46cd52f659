/*
 * Runs a pet-delivered poison burst: override values and skill level set the burst damage and two
 * upgrade flags, StartSkill stores the aimed ground point, and UseSpit starts the PetEffect
 * coroutine that carries out the cast. PetEffect locks the pet, may teleport it near its owner,
 * starts TurnToFaceTarget to swing it toward the target, then spawns the spit prefab and hands the
 * finished damage and flags to its PoisonChainSkillInstance. StartSkill must run before UseSpit,
 * since PetEffect reads the stored target position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KomodoPoisonChainSkill_g : Skill_2
{
    /// <summary>
    /// Must carry a PoisonChainSkillInstance component, because PetEffect calls Initialise on it
    /// straight after instantiating.
    /// </summary>
    public GameObject m_PoisonSpitPrefab;


    /// <summary>
    /// Both flags are set only by Initialise from the skill level and are passed unchanged to the
    /// spawned chain instance.
    /// </summary>
    protected bool m_canChainOnKill;
    protected bool m_canAccumulateBurstDamage;

    public float m_InitialBurstBaseDamage = 5;
    public float m_PoisonPerSecondBaseDamage = 1;


    protected Vector3 m_TargetedPosition;
    protected Vector3 m_PetLookPoint;


    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        // Each value falls back to its current value when the key is absent, so the defaults above
        // survive partial override tables.
        m_InitialBurstBaseDamage = GetFloatValueFromDict(a_Overrides, "m_InitialBurstBaseDamage", m_InitialBurstBaseDamage);
        m_PoisonPerSecondBaseDamage = GetFloatValueFromDict(a_Overrides, "m_PoisonPerSecondBaseDamage", m_PoisonPerSecondBaseDamage);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);

        // Level checks are cumulative, so level 3 gets chain-on-kill, doubled burst damage and
        // accumulation together.
        if (m_SkillLevel >= 1)
        {
            m_canChainOnKill = true;
        }

        if (m_SkillLevel >= 2)
        {
            // Doubles whatever value is current, including an overridden one (7 becomes 14), and
            // each further call doubles it again.
            m_InitialBurstBaseDamage *= 2.0f;
        }

        if (m_SkillLevel >= 3)
        {
            m_canAccumulateBurstDamage = true;
        }
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);

        m_TargetedPosition = a_SkillInput.m_TargetedPostion;
    }

    protected void UseSpit()
    {
        StartCoroutine(PetEffect());
    }

    protected IEnumerator PetEffect()
    {
        SeriouslyDisablePet();
        m_PetGameObject.GetComponent<Collider>().enabled = false;

        // && binds tighter than ||, so the pet teleports when it is more than 2 from the target
        // and more than 3 from its owner, or when it is within 1 of the target; at 5 from the
        // target and 2 from the owner it stays put.
        if (Vector3.Distance(m_PetTransform.position, m_TargetedPosition) > 2 && Vector3.Distance(m_PetTransform.position, m_Owner.m_Transform.position) > 3 || Vector3.Distance(m_PetTransform.position, m_TargetedPosition) < 1)
        {

            // The teleport effect plays once at the old spot and once at the new one.
            ShowPetQuickTeleportEffect(m_PetTransform, false);
            m_PetManager.MovePetToValidRespawnPosition(3.0f);
            ShowPetQuickTeleportEffect(m_PetTransform, true);

        }

        m_PetLookPoint = m_TargetedPosition;
        // Matching the pet's height keeps the later look rotation horizontal.
        m_PetLookPoint.y = m_PetTransform.position.y;
        // Started by name so the string form of StopCoroutine below can stop it; that overload
        // only stops coroutines started by name.
        StartCoroutine("TurnToFaceTarget");

        // Play Pet Anim
        yield return new WaitForSeconds(0.2f);

        m_PetManager.PetPlayAnimation(string.Empty, 1.0f);

        yield return new WaitForSeconds(0.3f);


        // Damage In Area Expanding Outwards
        float fBaseDMG = m_InitialBurstBaseDamage * m_SkillDamageModifier;
        fBaseDMG += fBaseDMG * UnityEngine.Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor);
        fBaseDMG = PlayerBaseCombatData.CalculateBonusForLevel( m_Owner.GetLevel(), fBaseDMG);

        if( m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage )
            fBaseDMG *= 2;

        
        Vector3 vSpawnPoint = Vector3.zero;
        
        // Under AnD_RoomManager the spit starts 0.75 in front of the pet's owner; otherwise 0.75
        // in front of the pet.
        if (MultiplayerRoomManager_Base.Instance is AnD_RoomManager)
        {
            vSpawnPoint = m_PetManager.m_PetOwner.transform.position + ((m_PetManager.m_PetOwner.transform.forward)* 0.75f);
        }
        else
        {
            vSpawnPoint = (m_PetTransform.position + (m_PetTransform.forward) * 0.75f);
        }
        
        GameObject poisonChain = GameObject.Instantiate(m_PoisonSpitPrefab, vSpawnPoint, Quaternion.identity) as GameObject;
        poisonChain.GetComponent<PoisonChainSkillInstance>().Initialise(m_Owner, m_canChainOnKill, m_canAccumulateBurstDamage, fBaseDMG, m_TargetedPosition);

        // TurnToFaceTarget loops forever pinning the pet's position, so it has to be stopped
        // before the pet is released.
        StopCoroutine("TurnToFaceTarget");
        SeriouslyDisablePet();
        yield return new WaitForSeconds(0.5f);
        m_PetGameObject.GetComponent<Collider>().enabled = true;
        SeriouslyEnablePet();

        PetSkillTriggered();

    }


    /// <summary>
    /// Captures position and rotation once, then every frame re-locks the pet, pins it to that
    /// position and lerps a fraction of deltaTime*3 toward the fixed rotation; the target is not
    /// re-read afterwards.
    /// </summary>
    protected IEnumerator TurnToFaceTarget()
    {
        Vector3 petPos = m_PetTransform.position;

        Quaternion lookRotation = Quaternion.LookRotation(m_PetLookPoint - m_PetTransform.position, Vector3.up);
        while (true)
        {

            SeriouslyDisablePet();
            m_PetTransform.position = petPos;
            m_PetTransform.rotation = Quaternion.Lerp(m_PetTransform.rotation, lookRotation, Time.deltaTime * 3.0f);

            yield return new WaitForEndOfFrame();
        }
    }
}
