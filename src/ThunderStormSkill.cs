/*
 * Drives a ground-targeted lightning storm around its owner. StartSkill picks or reads back a seed
 * for the skill's own System.Random, so every position and strike order drawn from it repeats for
 * any instance given the same seed. It then sets the three phase timings. UseThunderstorm scatters
 * one strike point per angular sector and starts a LightningEffect coroutine for each, 0.1 s
 * apart. Each coroutine shows a warning, strikes, damages hostile combatants in range through
 * MakeAttack and, from the shock level on, AddStun, then leaves a ground effect. Level bonuses
 * compare m_SkillLevel against each "AppliedAtLevel" value minus one.
 */
using UnityEngine;
using System.Collections;

public class ThunderStormSkill : Skill_2
{
	// Effects.
	public string		m_StrikeEffectSFX;
	public GameObject	m_SmallWarningEffectPrefab;
	public GameObject	m_LargeWarningEffectPrefab;
	public GameObject	m_LightningStrikePrefab;
	public GameObject	m_GroundRecoilEffectPrefab;
	public GameObject	m_ShockInflictionEffectPrefab;
	/// <summary>
	/// Physics mask for the strike overlap test; Start sets it to every layer, and until then its
	/// value 0 matches no layer.
	/// </summary>
	private int			m_bfLayerMask;

	// Data Variable.
	public float		m_SkillRadius_Base								= 2.0f;
	public float		m_SkillRadius_Bonus								= 1.0f;
	public int			m_SkillRadius_BonusAppliedAtLevel				= 2;
	
	public int			m_StrikeCount_Base								= 3;
	public int			m_StrikeCount_Bonus								= 2;
	public int			m_StrikeCount_BonusAppliedAtLevel				= 2;
	
	public float		m_StrikeRadius_Base								= 1.0f;
	public float		m_StrikeRadius_Bonus							= 0.5f;
	public int			m_StrikeRadius_BonusAppliedAtLevel				= 3;
	
	public float		m_DamageMultiplier_Base							= 1.0f;
	public float		m_DamageMultiplier_Bonus						= 0.25f;
	public int			m_DamageMultiplier_BonusAppliedAtLevel			= 4;
	
	public float		m_ShockDuration_Base							= 1.0f;
	public int			m_ShockStatus_AppliedAtLevel					= 4;
	
	public float		m_WarningEffect_PreDisplayDelay					= 0.2f;
	public float		m_WarningEffect_DisplayDuration					= 1.5f;
		
	// Other option.
	private int 		m_CurrentRandomSeed=-1;
	/// <summary>
	/// Seeded in StartSkill and drawn from only through the two SafeRandom helpers, so strike
	/// positions and strike order follow from the seed alone.
	/// </summary>
	private System.Random m_CurrentRandom=new System.Random();
		
	// Use this for initialization
	void Start () 
	{
		m_bfLayerMask = ~0;
	}

	/// <summary>
	/// Phase 1 starts 0.3 s before phase 0 ends, so with the defaults phases run 0–0.5, 0.2–1.7 and
	/// 1.7–2.2 s; phase 1 follows the warning display duration when it is overridden.
	/// </summary>
	void UpdateSkillData()
	{
		m_SkillPhases[0].m_StartTime = 0.000f;
		m_SkillPhases[0].m_Duration = 0.500f;

		m_SkillPhases[1].m_StartTime = (m_SkillPhases[0].m_StartTime + m_SkillPhases[0].m_Duration) - 0.300f;
		m_SkillPhases[1].m_Duration = m_WarningEffect_DisplayDuration;

		m_SkillPhases[2].m_StartTime = m_SkillPhases[1].m_StartTime + m_SkillPhases[1].m_Duration;
		m_SkillPhases[2].m_Duration = 0.500f;
	}
	
	public override void StartSkill(SkillInput a_SkillInput)
	{
		// A real cast draws a seed from 0 to 9999 and stores it in the input's targeted position
		// x; a cosmetic cast rounds that x back to the same seed, so both build the same storm.
		if(!m_isCosmetic){
			m_CurrentRandomSeed=Random.Range(0,10000);
			a_SkillInput.m_TargetedPostion.x=(float)m_CurrentRandomSeed;
		}else{
			m_CurrentRandomSeed=Mathf.RoundToInt(a_SkillInput.m_TargetedPostion.x);
		}
		m_CurrentRandom=new System.Random(m_CurrentRandomSeed);
		
		base.StartSkill(a_SkillInput);
		
		// Runs after the base StartSkill, so the phase timings are written over whatever the base
		// set.
		UpdateSkillData();
	}

	private void SpoolUp()
	{
		StartCoroutine( ToggleMovement(false, 0.0f) );


	}

	/// <summary>
	/// NextDouble lies in [0, 1), so the result lies in [min, max); for min 1.2 and max 2.0 a draw
	/// of 0.5 gives 1.6.
	/// </summary>
	private float SafeRandomFloatRange(float a_MinValue, float a_MaxValue)
	{
		float diff=a_MaxValue-a_MinValue;
		float r=(float)m_CurrentRandom.NextDouble();
		r*=diff;
		r+=a_MinValue;
		return r;
	}
	private int SafeRandomIntRange(int a_MinValue, int a_MaxValue)
	{
		// The upper bound is exclusive, so passing a list's Count always yields a valid index
		// while the list is not empty.
		return m_CurrentRandom.Next(a_MinValue, a_MaxValue);
	}

	private void UseThunderstorm()
	{
		// PET: Change cooldown of all pet skills and trigger pet skill.
		if(m_Owner is PlayerCombatant){
			PetSkillTriggered(true);
		}

		// Each bonus applies one level before its "AppliedAtLevel" value: with the defaults, level
		// 1 gives radius 3.0 and 5 strikes, and level 2 raises the strike radius to 1.5.
		float radiusOfEffect = m_SkillRadius_Base;
		if (m_SkillLevel >= (m_SkillRadius_BonusAppliedAtLevel-1))
		{
			radiusOfEffect += m_SkillRadius_Bonus;
		}
		
		int strikeCount = m_StrikeCount_Base;
		if (m_SkillLevel >= (m_StrikeCount_BonusAppliedAtLevel-1))
		{
			strikeCount += m_StrikeCount_Bonus;
		}
		
		float strikeRadius = m_StrikeRadius_Base;
		if (m_SkillLevel >= (m_StrikeRadius_BonusAppliedAtLevel-1))
		{
			strikeRadius += m_StrikeRadius_Bonus;
		}
		
		ArrayList strikePattern=new ArrayList();
		
		// Strikes land at least 0.2 beyond their own radius from the centre, so a strike circle
		// never covers the caster's spot; at level 0 that is a distance between 1.2 and 2.0.
		float minDistance=0.2f+strikeRadius;
		// Splits the circle into one sector per strike and places each strike at a random angle
		// inside its own sector; with 5 strikes, strike 2 falls between 144 and 216 degrees.
		float angleStep=360.0f/(float)strikeCount;
		
		Vector3 basePosition=this.gameObject.transform.position;
		if(m_Owner!=null){
			basePosition=m_Owner.gameObject.transform.position;
		}
		for(int strikeNum=0; strikeNum<strikeCount; strikeNum++)
		{
			// Builds a forward vector of random length, rotates it about the vertical axis and
			// offsets it by the owner's position, or this object's if there is no owner.
			Vector3 vec=Vector3.forward*SafeRandomFloatRange(minDistance, radiusOfEffect);
			float angle=angleStep*(float)strikeNum + ( SafeRandomFloatRange(0,angleStep));
			Quaternion rot=Quaternion.AngleAxis(angle ,Vector3.up);
			vec=(rot*vec);
			vec+=basePosition;
			strikePattern.Add(vec);
		}
		
		float delayTimer=0.0f;
		// Strike one location at a time.
		for(int strikeNum=0; strikeNum<strikeCount; strikeNum++)
		{
			int whichPos=SafeRandomIntRange(0, strikePattern.Count);
			StartCoroutine( LightningEffect((Vector3)strikePattern[whichPos], strikeRadius,delayTimer) );
			strikePattern.RemoveAt(whichPos);
			delayTimer+=(0.1f);
		}
	}

	private void SpoolDown()
	{
		StartCoroutine(ToggleMovement(true, 0.0f));
	}


	/*************************************************************************/
	/* COROUTINES. */
	/*************************************************************************/
	// This will deal with aoe, damage and visual effects of lightning.
	protected IEnumerator LightningEffect(Vector3 a_vPosition, float a_fScalar, float a_fDelay)
	{
		// Display 
		yield return new WaitForSeconds(m_WarningEffect_PreDisplayDelay+ a_fDelay);
		// Waits the pre-display delay plus this strike's stagger, then holds the warning for the
		// display duration before the strike is shown, so the warning vanishes as the bolt
		// appears.
		DisplayEffect_Warning(a_vPosition, a_fScalar);


		yield return new WaitForSeconds(m_WarningEffect_DisplayDuration);
		DisplayEffect_LightningStrike(a_vPosition, a_fScalar);

		yield return new WaitForSeconds(0.1f);

		// Damage is tested 0.1 s after the bolt appears, using the strike radius as the sphere
		// radius.
		Collider[] hitColliders = Physics.OverlapSphere(a_vPosition, a_fScalar, m_bfLayerMask);
		
		foreach( Collider col in hitColliders )
		{
			if(col==null){
				continue;
			}
			
			Combatant cTargetCombatant = col.GetComponent<Combatant>();
			
			if(cTargetCombatant == null){
				continue;
			}
			
			// Skips colliders without a Combatant, allies of the owner, towers and names beginning
			// with the checked prefix; with no owner the allegiance test is skipped.
			if(m_Owner!=null && cTargetCombatant.m_Allegiance == m_Owner.m_Allegiance){
				continue;
			}
			
			if(cTargetCombatant is TowerCombatant){
				continue;
			}

			// New: don't target players
			if(cTargetCombatant.name.StartsWith("Drina")){
				continue;
			}
			
	
			// Inflict damage and apply conditions if stun has been unlocked, to the target.
			AttackInstance attack = MakeAttack(cTargetCombatant);
			
			if(attack==null){
				continue;
			}
			
			// Check if we can apply the stun status.
			if(m_SkillLevel >= (m_ShockStatus_AppliedAtLevel-1))
			{
				// The stun and its visual are added even on a cosmetic instance, but only a
				// non-cosmetic instance delivers the attack.
				AddStun(ref attack);
				DisplayEffect_ShockInfliction( cTargetCombatant.transform.position);
			}

			if(!this.m_isCosmetic){
				cTargetCombatant.GetAttacked(attack);
			}
		}	// End of foreach.
		
		yield return new WaitForSeconds(0.1f);
		
		// Leaves the ground effect 0.1 s after damage, scaled to the strike radius.
		DisplayEffect_GroundRecoil(a_vPosition, a_fScalar);
	}

	protected AttackInstance MakeAttack(Combatant a_Target)
	{
		// Check damage multiplier is appropriate (if available).
		float damageMultiplier = m_DamageMultiplier_Base;
		// Damage starts from the level-scaled multiplier, goes through the owner's skill stat
		// rounded up, then the skill modifier, then a random swing of up to ±m_DamageRandomFactor,
		// then doubling. For example, a stat of 12.3 becomes 13, and with modifier 1 and factor
		// 0.1 it ends between 11.7 and 14.3.
		if(m_SkillLevel >= (m_DamageMultiplier_BonusAppliedAtLevel-1))
		{
			damageMultiplier += m_DamageMultiplier_Bonus;
		}
		
		// Create AOE physical damage instance of damage.
		AttackInstance thisAttack = new AttackInstance();
		
		thisAttack.m_Owner = m_Owner;
		if(m_Owner!=null)
		{
			thisAttack.m_Allegiance = m_Owner.m_Allegiance;
		}
		else
		{
			// With no owner the attack carries allegiance -1 and its damage is just the multiplier
			// times the modifier.
			thisAttack.m_Allegiance=(-1);
		}

		thisAttack.m_AllowFriendlyFire = false;
		
		float damage = damageMultiplier;

		if(m_Owner!=null){
			damage=Mathf.Ceil(m_Owner.CalculateSkillStat(m_Owner.m_Level, damage));
		}
		damage*=m_SkillDamageModifier;
		damage+=damage*Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor);

		if (m_Owner != null && m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
		{
			damage *= 2;
		}

		// Both pure and final damage receive the same value, which is not rounded after the random
		// swing.
		thisAttack.m_FinalDamage = thisAttack.m_PureDamage = damage;
		
		return thisAttack;
	}
	
	protected void AddStun(ref AttackInstance a_refAttack)
	{
		// This adds a persistent stun effect, this could cause a problem in PvP if the
		// user ever dies.  This will need to be updated/changed if that becomes an issue.
		
		// Setup the stun ailments properties.
		KnockbackStunCondition attackStun = new KnockbackStunCondition();
		// The ID assigned last is the one kept on the condition.
		attackStun.m_ConditionID = "Thunderstorm Shock Condition";

		// Create the action.
		attackStun.m_Actions = new ConditionAction[1];
		// One stun action lasting m_ShockDuration_Base, matching the condition length.
		attackStun.m_Actions[0] = new StatusChangeAction(StatusChangeTypes.STUN, m_ShockDuration_Base);
		
		// Apply data to condition state.
		attackStun.m_ConditionLength = m_ShockDuration_Base;
		attackStun.m_isHidden = false;
		attackStun.m_IsBuff = false;
		attackStun.m_DoesStack = false;
		attackStun.m_StacksInPower = false;
		// The shock never stacks; a repeat hit refreshes its duration instead.
		attackStun.m_RefreshDuration = true;
		attackStun.m_ConditionIntensity = 0;
		
		// Set the chance to occur and the target.
		attackStun.m_ChanceToOccur = 1.0f;
		attackStun.m_Target = a_refAttack.m_Target;
		
		attackStun.m_ConditionID = "stun";
		
		// Add this stun to the attack.
		a_refAttack.m_Conditions = new Condition[1];
		a_refAttack.m_Conditions[0] = attackStun;
	}

	#region Data Override Functions
	public override void ReceiveOverrideDictionary(System.Collections.Generic.Dictionary<string, object> a_Overrides)
	{
		// Each field passes its current value as the fallback, so a missing key keeps the
		// inspector or default value; the base class reads its own keys afterwards.
		m_SkillRadius_Base 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SkillRadius_Base", m_SkillRadius_Base);
		m_SkillRadius_Bonus 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SkillRadius_Bonus", m_SkillRadius_Bonus);
		m_SkillRadius_BonusAppliedAtLevel 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_SkillRadius_BonusAppliedAtLevel", m_SkillRadius_BonusAppliedAtLevel);
		
		m_StrikeCount_Base 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_StrikeCount_Base", m_StrikeCount_Base);
		m_StrikeCount_Bonus 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_StrikeCount_Bonus", m_StrikeCount_Bonus);
		m_StrikeCount_BonusAppliedAtLevel 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_StrikeCount_BonusAppliedAtLevel", m_StrikeCount_BonusAppliedAtLevel);
		
		m_StrikeRadius_Base 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StrikeRadius_Base", m_StrikeRadius_Base);
		m_StrikeRadius_Bonus 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StrikeRadius_Bonus", m_StrikeRadius_Bonus);
		m_StrikeRadius_BonusAppliedAtLevel 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_StrikeRadius_BonusAppliedAtLevel", m_StrikeRadius_BonusAppliedAtLevel);
		
		m_DamageMultiplier_Base 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DamageMultiplier_Base", m_DamageMultiplier_Base);
		m_DamageMultiplier_Bonus 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DamageMultiplier_Bonus", m_DamageMultiplier_Bonus);
		m_DamageMultiplier_BonusAppliedAtLevel 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_DamageMultiplier_BonusAppliedAtLevel", m_DamageMultiplier_BonusAppliedAtLevel);
		
		m_ShockDuration_Base 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ShockDuration_Base", m_ShockDuration_Base);
		m_ShockStatus_AppliedAtLevel 		= DatabaseBaseObject.GetValueFromDict<int>(a_Overrides, "m_ShockStatus_AppliedAtLevel", m_ShockStatus_AppliedAtLevel);
		
		m_WarningEffect_PreDisplayDelay 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_WarningEffect_PreDisplayDelay", m_WarningEffect_PreDisplayDelay);
		m_WarningEffect_DisplayDuration 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_WarningEffect_DisplayDuration", m_WarningEffect_DisplayDuration);
		
		base.ReceiveOverrideDictionary(a_Overrides);
	}
	#endregion

	/*************************************************************************/
	/* EFFECTS HELPER FUNCTIONS. */
	/*************************************************************************/
	private void DisplayEffect_Warning(Vector3 a_vPosition, float a_fScalar)
	{
		Vector3 warningOffset = Vector3.up * 0.02f;
		// Get Prefab selection.
		GameObject warningEffect = m_SmallWarningEffectPrefab;
		// Uses the same level threshold as the strike radius bonus, so the large warning appears
		// exactly when strikes grow.
		if(m_SkillLevel >= (m_StrikeRadius_BonusAppliedAtLevel-1))
		{
			warningEffect = m_LargeWarningEffectPrefab;
		}
		
		GameObject effectObject =  (GameObject)Instantiate(warningEffect, a_vPosition+warningOffset, Quaternion.identity);
		
		// Scales the warning by half the strike radius, and lifts it slightly above the ground.
		effectObject.transform.localScale *= (a_fScalar*0.5f);
		
		// Lives exactly as long as the warning wait in LightningEffect.
		Destroy(effectObject, m_WarningEffect_DisplayDuration);
	}
	
	private void DisplayEffect_LightningStrike(Vector3 a_vPosition, float a_fScalar)
	{
		GameObject effectObject =  (GameObject)Instantiate(m_LightningStrikePrefab, a_vPosition, Quaternion.identity);
		
		effectObject.transform.localScale *= a_fScalar;
		
		Destroy(effectObject, 2.0f);
	}
	
	private void DisplayEffect_GroundRecoil(Vector3 a_vPosition, float a_fScalar)
	{
		GameObject effectObject =  (GameObject)Instantiate(m_GroundRecoilEffectPrefab, a_vPosition, Quaternion.identity);
		
		effectObject.transform.localScale *= a_fScalar;

		Destroy(effectObject, 5.0f);
	}
	
	private void DisplayEffect_ShockInfliction(Vector3 a_vPosition)
	{
		GameObject effectObject =  (GameObject)Instantiate(m_ShockInflictionEffectPrefab, a_vPosition, Quaternion.identity);
		
		// Unlike the other effects, the shock effect keeps a fixed unit scale whatever the strike
		// radius.
		effectObject.transform.localScale = Vector3.one*1.0f;
		
		Destroy(effectObject, 3.0f);
	}
}
