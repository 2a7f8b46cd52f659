/*
 * Boss fire breath: spawns a breath instance two units ahead of the owner, plays the breath
 * particles, and hands the instance a transform to follow, a lifetime and a growth length. Missing
 * particle systems and the follow transform are taken from SalamanderBossHelper.m_Instance when
 * the breath is spawned. Override values replace the serialized tuning, and two methods set the
 * owner's incoming damage multiplier.
 */
using UnityEngine;
using Json = JsonFx.Json;

public class SalamanderFireBreathSkill : Skill_2
{
    public Transform m_ForwardTransform;
	public GameObject m_SkillInstance;
	
	public float m_SkillInstanceLength = 5f;
	public float m_SkillInstanceRadius = 1f;
	public float m_DamagePerLvl;
	public float m_InstanceLifetime = 3.5f;
	public float m_RotationY;
	public float m_Damage;

	public ParticleSystem m_Particle1;
	public ParticleSystem m_Particle2;
	public ParticleSystem m_Particle3;
	
	private Combatant m_Target;
	
	public override void ReceiveOverrideDictionary(System.Collections.Generic.Dictionary<string, object> a_Overrides) {
		// Only these four fields take overrides; m_DamagePerLvl and m_SkillInstanceRadius keep
		// their serialized values.
		m_Damage = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_Damage", m_Damage);
		m_InstanceLifetime = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_InstanceLifetime", m_InstanceLifetime);
		m_SkillInstanceLength = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SkillInstanceLength", m_SkillInstanceLength);
		m_RotationY = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_RotationY", m_RotationY);
		
		base.ReceiveOverrideDictionary( a_Overrides);
	}
		
	public override void StartSkill(SkillInput a_SkillInput) {
		base.StartSkill(a_SkillInput);

		m_Target = a_SkillInput.m_TargetedCombatant;
	}

	protected void FaceTarget(){
		// Turns toward the target stored by StartSkill, passing 0.2 as the second argument.
		StartCoroutine(m_Owner.TurnToFaceTarget(m_Target.m_Transform.position, 0.2f));
	}
	
	protected override void PopulateAttackInstances(Combatant a_Combatant) {
		AttackInstance a_AttackAtk = new AttackInstance();
		a_AttackAtk.m_Owner = a_Combatant;
        a_AttackAtk.m_Allegiance = a_Combatant.m_Allegiance;
        a_AttackAtk.m_PureDamage = a_Combatant.m_DamageAdd;
        a_AttackAtk.m_FinalDamage = a_Combatant.m_DamageAdd;
        a_AttackAtk.m_AllowFriendlyFire = false;
        a_AttackAtk.m_IsNegative = true;

		// The level-scaled stat from m_Owner, rounded up, replaces the m_DamageAdd values set
		// above.
		a_AttackAtk.m_FinalDamage = a_AttackAtk.m_PureDamage = 
			Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_DamagePerLvl, false));

		m_AttackInstances = new AttackInstance[] { a_AttackAtk };
	}
	
	protected void CreateSkillInstance(){
		

		// Fixed at two units along the owner's forward, with no height lift.
		Vector3 _SkillInstPos = m_Owner.m_Transform.position + m_Owner.m_Transform.forward * 2;

		// Create a Particle Effect.
		GameObject go = GameObject.Instantiate(m_SkillInstance, _SkillInstPos, Quaternion.identity) as GameObject;
			// x and z take the radius; y is flattened to 0.1.
			go.transform.localScale = new Vector3(m_SkillInstanceRadius, 0.1f, m_SkillInstanceRadius);
		
		scrParticleEffect peEffect = go.GetComponent<scrParticleEffect>();
		if (peEffect != null) {
            peEffect.TriggerEffect(go.gameObject);
        }
		
		SalamanderFireBreathSkillInstance salaSkillInstance = go.GetComponent<SalamanderFireBreathSkillInstance>();
		
		AttackInstance a_AttackAtk = new AttackInstance();
		a_AttackAtk.m_Owner = m_Owner;
        a_AttackAtk.m_Allegiance = m_Owner.m_Allegiance;
		a_AttackAtk.m_FinalDamage = a_AttackAtk.m_PureDamage = 
			Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_DamagePerLvl, false));
        a_AttackAtk.m_AllowFriendlyFire = false;
		
		// Fallbacks are stored in the fields, so later calls reuse them without asking the helper
		// again.
		if(m_Particle1 == null){
			m_Particle1 = SalamanderBossHelper.m_Instance.m_Particle1;
		}

		if(m_Particle2 == null){
			m_Particle2 = SalamanderBossHelper.m_Instance.m_Particle2;
		}

		// The third particle is optional: it is taken only when the helper exists, and played only
		// when found.
		if(m_Particle3 == null && SalamanderBossHelper.m_Instance != null){
			if(SalamanderBossHelper.m_Instance.m_Particle3 != null){
				m_Particle3 = SalamanderBossHelper.m_Instance.m_Particle3;
			}
		}
		
		m_Particle1.Play();
		m_Particle2.Play();
		if(m_Particle3 != null){
			m_Particle3.Play();
		}
		
		if(m_ForwardTransform == null){
			if(SalamanderBossHelper.m_Instance != null){
				m_ForwardTransform = SalamanderBossHelper.m_Instance.m_FireBreathForwardTransform;
			}
		}
		
		// Lifetime drives both the duration and the transition time, with a field default of 3.5
		// for each.
		salaSkillInstance.m_Duration = m_InstanceLifetime;
		salaSkillInstance.m_TransitionTime = m_InstanceLifetime;
		salaSkillInstance.m_TransformToFollow = m_ForwardTransform;
		// The length can come from the override dictionary; its field default is 5.
		salaSkillInstance.m_EventualLength = m_SkillInstanceLength;
		salaSkillInstance.m_RotationY = m_RotationY;
		// The instance gets the flat m_Damage value and also the attack built above with
		// level-scaled damage.
		salaSkillInstance.m_Damage = m_Damage;
		salaSkillInstance.EnableSkillInstance(a_AttackAtk);
	}
	
	protected void NotifyVulnerable(){
		Debug.LogWarning("SALAMANDER IS NOW VULNERABLE ZOMG");
		// Doubles damage taken; StopVulnerable sets 1 rather than restoring an earlier value.
		m_Owner.m_IncomingDamageMult = 2f;
	}

	protected void StopVulnerable(){
		Debug.LogWarning("SALAMANDER IS NO LONGER VULNERABLE ZOMG");
		m_Owner.m_IncomingDamageMult = 1f;
	}
}
