/*
 * Performs a melee swing: CheckDamage hits everything in a sphere ahead of the owner, filters
 * combatants by a view cone, and starts a short arcing knockback on each combatant it hits. For
 * player owners, damage comes from the equipped weapon, level and multipliers; pets and other
 * owners use a skill stat or the base calculation. CheckSoundDelay and SetWeaponAnimation tune the
 * first skill phase to the weapon class. Dictionary overrides can change the range, angle and
 * phase timings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RhinoHornAttackSkill : WeaponSkill_2
{
	public float m_ForwardOffset = 0.0f;
	public float m_AttackRange;
	public float m_AngleOfEffect;

	public float m_KnockBackHeight = 0.25f;
	public float m_KnockBackDistance = 0.5f;
	public float m_KnockBackTime = 0.25f;
	
	private float m_LastSwingDuration;
	
	private AttackInstance m_NextAtk;
	private bool m_SomethingWasHit;
	private bool m_NextIsCombatant = true;

	public override void StartSkill(SkillInput a_SkillInput) {
		
		base.StartSkill(a_SkillInput);
		
		
	}


	protected void Start () {

	}

	public override void Update() {
		base.Update();
	}


	public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides) {
		
		m_ForwardOffset = GetFloatValueFromDict(a_Overrides, "m_ForwardOffset", m_ForwardOffset);
		m_AttackRange = GetFloatValueFromDict(a_Overrides, "m_AttackRange", m_AttackRange);
		// Read second, so an "m_MeleeRange" key overrides "m_AttackRange".
		m_AttackRange = GetFloatValueFromDict(a_Overrides, "m_MeleeRange", m_AttackRange);
		m_AngleOfEffect = GetFloatValueFromDict(a_Overrides, "m_AngleOfEffect", m_AngleOfEffect);
		
		float forcedsmDur = GetFloatValueFromDict(a_Overrides, "Fore_Duration", -1.0f);
		float cueTiming = GetFloatValueFromDict(a_Overrides, "Process_Start", -1.0f);
		
		// -1 marks an absent key; for example, Fore_Duration 0.5 sets phase 0 to 0.5 and starts
		// phase 2 at 0.6.
		if (forcedsmDur != -1.0f) {
			m_SkillPhases[0].m_Duration = forcedsmDur;
			m_SkillPhases[2].m_StartTime = forcedsmDur + 0.1f;
		}
		if (cueTiming != -1.0f) {
			m_SkillPhases[1].m_StartTime = cueTiming;
		}
			
		base.ReceiveOverrideDictionary(a_Overrides);
	}

	protected override float CalcDamage() {

		if(m_Owner is PlayerCombatant) {
			
			float damage = 0.0f;
			
			adv_Weapon wep = m_Owner.m_Weapon;
			string wepType = wep.m_WeaponType.ToString().ToUpper();
			float swingDuration = wep.SwingDuration;
			swingDuration /= m_Owner.MeleeAttackSpeed;	
			
			float normalizedDelayFactor = 0.0f;
			// The tag is built from the upper-cased weapon type, such as
			// SWORD_DAMAGE_DELAY_FACTOR.
			normalizedDelayFactor = ConstantsHolder.instance.GetByTag(wepType + "_DAMAGE_DELAY_FACTOR").m_Float;
			
			// SetSkillCoef runs only when the speed-adjusted swing duration changes;
			// m_LastSwingDuration starts at 0.
			if(swingDuration != m_LastSwingDuration) {
				m_LastSwingDuration = swingDuration;
				SetSkillCoef(swingDuration, normalizedDelayFactor);
			}
			
			float wepBaseDamage = adv_Weapon.CalculateDamage(wep.m_Level, wep.m_BaseDamage, wep.m_DamageSpread);
			// The flat bonus is added first, then both multipliers apply, then the level bonus at
			// 0.2, and the result is rounded up.
			damage = (wepBaseDamage + m_Owner.m_DamageAdd) * (m_Owner.m_DamageMult*m_Owner.m_MeleeDamageMultiplier);
			damage = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), damage, 0.2f);
			return Mathf.CeilToInt(damage);
			
		} else if(m_Owner is PetCombatant) {
			return m_Owner.CalculateSkillStat(m_Owner.m_Level, 3.0f) ;
		}
		
		return base.CalcDamage();
	}

	protected override void PopulateAttackInstances( Combatant a_Combatant ) { 
		base.PopulateAttackInstances (a_Combatant);
	}

	protected void CheckDamage()
	{
		m_SomethingWasHit = false;
		if(m_Owner.CanAttack()) {
			if(m_AttackInstances[0] != null) {
				m_AttackInstances[0].m_IsCritical = false;
				Vector3 position = transform.position;
				
				// The sphere centre moves m_ForwardOffset along this object's forward.
				position += transform.forward * m_ForwardOffset;
				
				Collider[] hitColliders = Physics.OverlapSphere(position, m_AttackRange);
				
				Debug.DrawLine(position, position + (transform.forward*m_AttackRange), Color.red, 3.0f);
				Debug.DrawLine(position, position + (transform.right*m_AttackRange), Color.red, 3.0f);
				Debug.DrawLine(position, position + (-transform.forward*m_AttackRange), Color.red, 3.0f);
				Debug.DrawLine(position, position + (-transform.right*m_AttackRange), Color.red, 3.0f);
				
				foreach(Collider col in hitColliders) {
					Combatant c = col.GetComponent<Combatant>();
					// The owner is excluded, and combatants must also pass the cone check;
					// non-combatant attackables below are hit without it.
					if(c != null && c.m_GameObject != m_Owner.m_GameObject) {
						
						if(CheckIfInFOV(c.m_Transform)) {
							m_NextIsCombatant = true;
							m_NextAtk = m_AttackInstances[0].Clone();
							// Damage is recomputed for each target rather than taken from the
							// template.
							m_NextAtk.m_PureDamage = CalcDamage();
							m_NextAtk.m_Target = c;
							m_NextAtk.m_SkillType = this;
							c.GetAttacked(m_NextAtk, false);
							m_SomethingWasHit = true;
							StartCoroutine(DoRhinoKnockBack(transform, c.m_Transform));
						}
						
					} else {
						AttackableObject2 attackable = col.GetComponent<AttackableObject2>();
						if(attackable != null && !(attackable is Combatant)  && col.gameObject != m_Owner.m_GameObject) {
							m_NextIsCombatant = false;
							m_NextAtk = m_AttackInstances[0].Clone();
							m_NextAtk.m_PureDamage = CalcDamage();
							attackable.GetAttacked(m_NextAtk, false);
							m_SomethingWasHit = true;
						}
					}
				}
			}
		}
		
		if(!m_SomethingWasHit) {
			m_CancelPhaseSound = true;
		}
	}

	private IEnumerator DoRhinoKnockBack(Transform a_RhinoTransform, Transform a_TargetTransform) {

		Vector3 knockBackDirection = a_TargetTransform.position - a_RhinoTransform.position;
		// Flattened to the horizontal plane; if both positions coincide horizontally, Normalize
		// leaves zero and the target gets no sideways push.
		knockBackDirection.y = 0.0f;
		knockBackDirection.Normalize();

		Vector3 startPosition = a_TargetTransform.position;
		Vector3 endPosition = startPosition + (knockBackDirection * m_KnockBackDistance);

		float timeElapsed = 0.0f;
		float percentComplete = 0.0f;

		while(timeElapsed < m_KnockBackTime) {

			//if the target was destroyed, end coroutine.
			if(a_TargetTransform == null) yield break;

			percentComplete = timeElapsed / m_KnockBackTime;

			Vector3 currentPosition = Vector3.Lerp(startPosition, endPosition, percentComplete);
			// PingPong over 0.5 rises to 0.5 at the halfway point and falls back to 0 at the end,
			// so with a height of 0.25 the peak lift is 0.125.
			float yAddition = Mathf.PingPong(percentComplete, 0.5f);
			yAddition *= m_KnockBackHeight;
			currentPosition.y += yAddition;

			a_TargetTransform.position = currentPosition;

			timeElapsed += scrTimeKeeper.Instance.f_deltaTime;
			yield return null;
		}

		//if the target was destroyed, end coroutine.
		if(a_TargetTransform == null) yield break;
		
		// Snaps to the exact end point because the loop stops before percentComplete reaches 1.
		a_TargetTransform.position = endPosition;
	}


	protected bool CheckIfInFOV(Transform target)
	{
		// The cone is oriented by the owner's forward and receives half of m_AngleOfEffect, so 90
		// becomes 45.
		Quaternion orientationVector = Quaternion.LookRotation(m_Owner.m_Transform.forward);
		
		return Helper.CheckIfInFOV(transform, target, orientationVector, m_AngleOfEffect/2.0f);
	}

	public override void InterruptSkill(bool a_ForceOverride)
	{
		if(m_Owner is PlayerCombatant) {
			PlayerCombatant player = (PlayerCombatant) m_Owner;
			// Player mouse orders are cancelled before the base interrupt runs.
			player.CancelMouseInputOrders();
		}
		base.InterruptSkill( a_ForceOverride );
	}



	public void CheckSoundDelay()
	{

		if(m_Owner is PlayerCombatant) {
			
			adv_Weapon wep = m_Owner.m_Weapon;
			
			float swingDuration = wep.SwingDuration;
			// Unlike CalcDamage, this divides by AttackSpeed. A swing of 1.0 at speed 1.25 gives
			// 0.8, so a delay constant of 0.3 becomes 0.24.
			swingDuration /= m_Owner.AttackSpeed;
			
			float soundDelay;
			if(wep.m_WeaponType == WeaponClass.SWORD) {
				soundDelay = ConstantsHolder.instance.GetByTag("SWORD_SOUND_DELAY").m_Float;
			} else if(wep.m_WeaponType == WeaponClass.DAGGER || 
			          wep.m_WeaponType == WeaponClass.SPEAR) {
				soundDelay = ConstantsHolder.instance.GetByTag("DAGGER_SOUND_DELAY").m_Float;
			} else {
				soundDelay = ConstantsHolder.instance.GetByTag("NORMAL_SWING_SOUND_DELAY").m_Float;
			}
			
			soundDelay *= swingDuration;
			
			m_SkillPhases[0].m_SoundDelay = soundDelay;
		}
	}

	public void SetWeaponAnimation()
	{
		if(m_Owner is PlayerCombatant) {
				
			adv_Weapon wep = m_Owner.m_Weapon;
			
			// Random.Range with ints excludes the upper bound: swords pick 1 or 2, axes and spears
			// or staffs pick 1 to 3, and other weapons always get "attack1".
			if(wep.m_WeaponType == WeaponClass.DAGGER) {
				m_SkillPhases[0].m_AnimationToPlay = "Stab";
			} else if(wep.m_WeaponType == WeaponClass.SWORD) {
				m_SkillPhases[0].m_AnimationToPlay = "SwordAttack" + UnityEngine.Random.Range(1, 3);
			} else  if(wep.m_WeaponType == WeaponClass.AXE) {
				m_SkillPhases[0].m_AnimationToPlay = "AxeAttack" + UnityEngine.Random.Range(1, 4);
			} else  if(wep.m_WeaponType == WeaponClass.SPEAR || wep.m_WeaponType == WeaponClass.STAFF) {
				m_SkillPhases[0].m_AnimationToPlay = "SpearAttack" + UnityEngine.Random.Range(1, 4);
			} else {
				m_SkillPhases[0].m_AnimationToPlay = "attack" + UnityEngine.Random.Range(1, 2);
			}
		}
	}
}
