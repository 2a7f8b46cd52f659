/*
 * Boss skill that, after a delay, spawns one of three attack objects ahead of its owner and sends
 * it along this object's flattened forward direction. StartSkill stores the targeted combatant,
 * and FaceTarget turns the owner toward it. CreateSkillInstance starts the CreateProjectile
 * coroutine, and m_ProjectileType picks its branch: a fire trail follower, a linear projectile, or
 * a projectile with an added thorn component. Each branch builds its own AttackInstance with
 * level-scaled damage, and two more methods set the owner's incoming damage multiplier.
 */
using System.Collections;
using UnityEngine;
using Json = JsonFx.Json;

public class SalaFireTrailSkill : Skill_2
{
	public GameObject m_SkillInstance1;
	public GameObject m_SkillInstance2;
	public GameObject m_Projectile1;
	public GameObject m_Projectile2;
	
	public float m_SkillInstance1Speed = 1.5f;
	public float m_SkillInstance1BlightDropSpeed = 0.5f;
	public float m_SkillInstance1Radius = 1f;
	public float m_SkillInstance1DamagePerLvl = 1f;
	public float m_SkillInstance2Radius = 1f;
	public float m_SkillInstance2DamagePerSecPerLvl = 1f;
	public float m_SkillInstance2LifeTime = 4f;
	/// <summary>
	/// Compared with 0, 1 and 2 exactly; any other value spawns nothing after the delay.
	/// </summary>
	public float m_ProjectileType;
	public float m_DelayProjectile;
	public float m_ForwardOffset = 2;
	
	private Combatant m_Target;

	public override void StartSkill(SkillInput a_SkillInput) {
		base.StartSkill(a_SkillInput);

		m_Target = a_SkillInput.m_TargetedCombatant;
	}
	
	protected void FaceTarget(){
		// The turn targets the position at call time and passes 0.2 as the second argument.
		StartCoroutine(m_Owner.TurnToFaceTarget(m_Target.m_Transform.position, 0.2f));
	}
	
	protected override void PopulateAttackInstances(Combatant a_Combatant) {
		// instance for Skill 1
		AttackInstance a_SkillInstanceAtk = new AttackInstance();
		a_SkillInstanceAtk.m_Owner = a_Combatant;
        a_SkillInstanceAtk.m_Allegiance = a_Combatant.m_Allegiance;
        a_SkillInstanceAtk.m_PureDamage = a_Combatant.m_DamageAdd;
        a_SkillInstanceAtk.m_FinalDamage = a_Combatant.m_DamageAdd;
        a_SkillInstanceAtk.m_AllowFriendlyFire = false;
        a_SkillInstanceAtk.m_IsNegative = true;

		// The level-scaled stat from m_Owner, rounded up, replaces the m_DamageAdd values set
		// above: 4.2 becomes 5.
		a_SkillInstanceAtk.m_FinalDamage = a_SkillInstanceAtk.m_PureDamage = 
			Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_SkillInstance1DamagePerLvl, false));

		m_AttackInstances = new AttackInstance[] { a_SkillInstanceAtk };
	}

	public override void ReceiveOverrideDictionary(System.Collections.Generic.Dictionary<string, object> a_Overrides) {
		// Each lookup passes the current value as the fallback; the base class then reads the
		// rest.
		m_DelayProjectile = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DelayProjectile", m_DelayProjectile);
		m_ProjectileType = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ProjectileType", m_ProjectileType);
		m_ForwardOffset = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ForwardOffset", m_ForwardOffset);

		base.ReceiveOverrideDictionary( a_Overrides);
	}

	protected IEnumerator CreateProjectile() {
		// WaitForSeconds pauses the coroutine for m_DelayProjectile seconds of scaled game time.
		yield return new WaitForSeconds(m_DelayProjectile);

		// Read after the delay: an owner at the origin facing +z with offset 2 gives (0, 0.75, 2).
		Vector3 _SkillInstPos = m_Owner.m_Transform.position + m_Owner.m_Transform.forward * m_ForwardOffset + Vector3.up * 0.75f;
		if(m_ProjectileType == 0){
			
			// Create a Particle Effect.
			GameObject go = GameObject.Instantiate(m_SkillInstance1, _SkillInstPos, Quaternion.identity) as GameObject;
			// x and z take the trail radius; y is flattened to 0.1.
			go.transform.localScale = new Vector3(m_SkillInstance1Radius, 0.1f, m_SkillInstance1Radius);
			
			// Only triggered when the prefab has a scrParticleEffect.
			scrParticleEffect peEffect = go.GetComponent<scrParticleEffect>();
			if (peEffect != null) {
	            peEffect.TriggerEffect(go.gameObject);
	        }
			
			// Trail branch: the follower gets its direction, speed and every second-stage setting,
			// and EnableSkillInstance is called last.
			SalaFireTrailSkillInstance1 a_FollowerSkillInstance = go.GetComponent<SalaFireTrailSkillInstance1>();
			
			AttackInstance a_FireTrailSkillInstanceAtk = new AttackInstance();
			a_FireTrailSkillInstanceAtk.m_Owner = m_Owner;
	        a_FireTrailSkillInstanceAtk.m_Allegiance = m_Owner.m_Allegiance;
			a_FireTrailSkillInstanceAtk.m_FinalDamage = a_FireTrailSkillInstanceAtk.m_PureDamage = 
				Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_SkillInstance1DamagePerLvl, false));
	        a_FireTrailSkillInstanceAtk.m_AllowFriendlyFire = false;
	
			// Get the vector towards target:
			Vector3 a_FireTravelDir = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
			a_FireTravelDir.Normalize();
			
			a_FollowerSkillInstance.m_Duration = 9999;
			a_FollowerSkillInstance.m_DirectionToTravel = a_FireTravelDir;
			a_FollowerSkillInstance.m_MaxSpeed = m_SkillInstance1Speed;
			a_FollowerSkillInstance.m_SkillInstance2 = m_SkillInstance2;
			// Per-second damage is rounded up here, then handed on together with the second-stage
			// prefab, radius and lifetime.
			a_FollowerSkillInstance.m_SkillInstance2DamagePerSecPerLvl = 
				Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_SkillInstance2DamagePerSecPerLvl, false));;
			a_FollowerSkillInstance.m_SkillInstance2Radius = m_SkillInstance2Radius;
			a_FollowerSkillInstance.m_BlightDropSpeed = m_SkillInstance1BlightDropSpeed;
			a_FollowerSkillInstance.m_SkillInstance2Duration = m_SkillInstance2LifeTime;
			a_FollowerSkillInstance.EnableSkillInstance(a_FireTrailSkillInstanceAtk);
		}
		
		// Unlike the trail, no scale is applied here, and the speed is doubled.
		if(m_ProjectileType == 1){
			
			// Create a Particle Effect.
			GameObject go = GameObject.Instantiate(m_Projectile1, _SkillInstPos, Quaternion.identity) as GameObject;
			
			scrParticleEffect peEffect = go.GetComponent<scrParticleEffect>();
			if (peEffect != null) {
	            peEffect.TriggerEffect(go.gameObject);
	        }
			
			// The projectile branch reuses the trail branch's spawn position and direction logic.
			LinearRangedSkillInstance a_Projectilel = go.GetComponent<LinearRangedSkillInstance>();
			
			AttackInstance a_FireTrailSkillInstanceAtk = new AttackInstance();
			a_FireTrailSkillInstanceAtk.m_Owner = m_Owner;
	        a_FireTrailSkillInstanceAtk.m_Allegiance = m_Owner.m_Allegiance;
			a_FireTrailSkillInstanceAtk.m_FinalDamage = a_FireTrailSkillInstanceAtk.m_PureDamage = 
				Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_SkillInstance1DamagePerLvl, false));
	        a_FireTrailSkillInstanceAtk.m_AllowFriendlyFire = false;
	
			// Get the vector towards target:
			Vector3 a_FireTravelDir = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
			a_FireTravelDir.Normalize();
			
			a_Projectilel.m_TravelDir = a_FireTravelDir;
			a_Projectilel.m_MaxSpeed = m_SkillInstance1Speed*2;
			a_Projectilel.EnableSkillInstance(a_FireTrailSkillInstanceAtk);
		}
		
		
		if(m_ProjectileType == 2){
			
			// Create a Particle Effect.
			GameObject go = GameObject.Instantiate(m_Projectile2, _SkillInstPos, Quaternion.identity) as GameObject;
			go.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			float damageMultMin = 0.5f;
			float damageMultMax = 2.5f;
			float ZeroDamageBlightSize = 0.5f;
			
			LinearRangedSkillInstance a_Projectilel = go.GetComponent<LinearRangedSkillInstance>();
			
			AttackInstance a_FireTrailSkillInstanceAtk = new AttackInstance();
			a_FireTrailSkillInstanceAtk.m_Owner = m_Owner;
	        a_FireTrailSkillInstanceAtk.m_Allegiance = m_Owner.m_Allegiance;
			a_FireTrailSkillInstanceAtk.m_FinalDamage = a_FireTrailSkillInstanceAtk.m_PureDamage = 
				Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_SkillInstance1DamagePerLvl, false));
	        a_FireTrailSkillInstanceAtk.m_AllowFriendlyFire = false;
			// Of the three branches, only this one marks its attack negative.
			a_FireTrailSkillInstanceAtk.m_IsNegative = true;
	
			// Get the vector towards target:
			Vector3 a_FireTravelDir = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
			a_FireTravelDir.Normalize();
			
			a_Projectilel.m_TravelDir = a_FireTravelDir;
			a_Projectilel.m_MaxSpeed = m_SkillInstance1Speed*2;
			// The projectile is enabled before the thorn component is added and enabled.
			a_Projectilel.EnableSkillInstance(a_FireTrailSkillInstanceAtk);
			
			// Added at runtime and enabled with the same AttackInstance object that the projectile
			// received.
			WallOfThornsSkillInstance thornSkillInstance = go.AddComponent<WallOfThornsSkillInstance>();
			thornSkillInstance.Initialise(damageMultMin, damageMultMax, ZeroDamageBlightSize);
			thornSkillInstance.EnableSkillInstance(a_FireTrailSkillInstanceAtk);
		}
	}

	protected void CreateSkillInstance(){
		StartCoroutine(CreateProjectile());
	}
	
	protected void NotifyVulnerable(){
		Debug.LogWarning("SALAMANDER IS NOW VULNERABLE ZOMG");
		// Doubles damage taken; StopVulnerable sets 1, not whatever value was there before.
		m_Owner.m_IncomingDamageMult = 2f;
	}

	protected void StopVulnerable(){
		Debug.LogWarning("SALAMANDER IS NO LONGER VULNERABLE ZOMG");
		m_Owner.m_IncomingDamageMult = 1f;
	}
}
