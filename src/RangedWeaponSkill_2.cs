/*
 * Aims and fires a ranged weapon skill for a combatant, with separate paths for the player and for
 * enemies or towers. StartSkill works out a normalized aim direction in m_Dir and, for the player,
 * does a first hitscan whose target turns the owner in Update while m_isFiring is set.
 * CreateProjectile is the firing step: for the player it rescans along the owner's forward, spawns
 * a visual arrow effect that carries the hit and damage, and adds perk arrows; for other owners it
 * spawns a real projectile aimed at the target. CalcDamage and CalcEnemyDamage supply the damage,
 * and the other public methods forward turning, weapon switching and phase timing to the owner.
 */
using UnityEngine;

public class RangedWeaponSkill_2 : WeaponSkill_2
{
	public Combatant m_TargettedEnemy;
	/// <summary>
	/// Normalized aim direction set by StartSkill; the enemy path of CreateProjectile recomputes it
	/// just before spawning.
	/// </summary>
	public Vector3 m_Dir;
	/// <summary>
	/// Arrow origin offsets in the owner's local frame; they are turned by the owner's yaw through
	/// OffsetRotate before being added to a position.
	/// </summary>
	public Vector3 m_BowArrowOriginOffset = new Vector3(-0.125f, 0.85f, -0.1f);
	private Vector3 m_CrossBowArrowOriginOffset = new Vector3(0.08f, 0.85f, -0.5f);
	public string[] m_ArrowHitSounds;

	protected bool m_isPlayerWeapon;
	public GameObject m_PrefabToInstantiate, m_EnemyPrefabToInstantiate;
	public GameObject m_PlayerArrowEffectPrefab;
	protected bool m_isFiring;
	private bool m_NextIsCrit;
	public Transform m_TowerArcher;
	protected Combatant m_TargetedCombatant;
	public bool m_UseBowOffsetForEnemy;

	/// <summary>
	/// Range of follow projectiles fired by owners whose allegiance is not Allegiance.Player.
	/// </summary>
	public float m_CustomMaxTravelDist = 10;
	/// <summary>
	/// A mask with only bit 21 set, so every raycast, sphere cast and overlap in this class tests
	/// only physics layer 21.
	/// </summary>
	private const int GREENCLOAK_LAYERMASK = 1 << 21;
	/// <summary>
	/// Index into the equipped-items arrays where the ranged weapon and its perk are read.
	/// </summary>
	private const int RANGED_WEAPON_SLOT = 9;
	private int m_LayerMask = GREENCLOAK_LAYERMASK;

	/// <summary>
	/// Hitscan results shared between StartSkill and CreateProjectile; CreateProjectile clears the
	/// target and hit object after handing them to the arrow effect.
	/// </summary>
	protected Transform m_HitscanTargetTransform;
	protected Transform m_HitscanHitObject;
	protected float m_HitscanDistance;

	public override void StartSkill( SkillInput a_SkillInput )
	{
		base.StartSkill( a_SkillInput );
		m_TargetedCombatant = a_SkillInput.m_TargetedCombatant;
		if ( a_SkillInput.m_TargetedCombatant != null && a_SkillInput.m_TargetedPostion == Vector3.zero )
		{
			// Owner-to-target vector including height difference; it is normalized below.
			m_Dir = ( m_TargetedCombatant.m_Transform.position - m_Owner.m_Transform.position );
		}
		else if ( a_SkillInput.m_TargetedObject != null )
		{
			// The target object's position plus m_TargetedPostion used as an offset, measured from
			// the rotated bow origin rather than the owner's feet.
			Vector3 arrowOrigin = m_BowArrowOriginOffset;
			arrowOrigin = OffsetRotate( arrowOrigin );
			arrowOrigin += m_Owner.m_Transform.position;
			Vector3 p = a_SkillInput.m_TargetedObject.transform.position;
			p += a_SkillInput.m_TargetedPostion;
			m_Dir = p - arrowOrigin;
		}
		else
		{
			m_Dir = a_SkillInput.m_TargetedPostion - m_Owner.m_Transform.position;
			// Flattened so a clicked ground point never tilts the shot up or down; if the point
			// equals the owner's position the vector is zero and Normalize leaves it zero.
			m_Dir.y = 0;
		}
		m_Dir.Normalize();

		if ( m_isPlayerWeapon )
		{
			// Player-only first hitscan: a range-8 ray from a quarter of the collider height, and
			// if that misses, a radius-1 sphere cast from half height.
			m_HitscanDistance = 0;
			bool hasHit = false;
			RaycastHit hit;
			if (Physics.Raycast(new Ray(
				m_Owner.m_Transform.position + Vector3.up * (m_Owner.GetComponent<Collider>().bounds.size.y * 0.25f), m_Dir), out hit, 8, m_LayerMask))
			{
				hasHit = true;
			}
			else
				hasHit = Physics.SphereCast(new Ray(
				m_Owner.m_Transform.position + Vector3.up * (m_Owner.GetComponent<Collider>().bounds.size.y * 0.5f), m_Dir), 1,out hit, 8, m_LayerMask);
			
			if (hasHit)
			{
				Combatant combatant = hit.transform.GetComponent<Combatant>();
				if (combatant != null)
				{
					// Only non-pet, non-tower combatants of another allegiance become the look-at
					// target; any hit, even scenery, still records distance and hit object.
					if (!(combatant is PetCombatant) && !(combatant is TowerCombatant))
					{
						if (combatant.m_Allegiance != m_Owner.m_Allegiance)
						{
							m_HitscanTargetTransform = combatant.m_Transform;
						}
					}
				}
				// Distance was just reset to 0, so this stores the plain hit distance.
				m_HitscanDistance += hit.distance;
				m_HitscanHitObject = hit.transform;
			}
			// Turns on the per-frame facing in Update until CreateProjectile clears it.
			m_isFiring = true;
		}
	}

	protected void Start()
	{
		// m_Owner must already be assigned when Unity calls Start, or the skill is treated as an
		// enemy weapon.
		if ( m_Owner is PlayerCombatant )
		{
			m_isPlayerWeapon = true;
		}
	}

	public override void Update()
	{
		base.Update();

		if ( m_isFiring && m_IsActive )
		{
			// While the shot is being drawn, keeps the owner facing the hitscan target each frame.
			if ( m_HitscanTargetTransform != null )
			{
				m_Owner.m_Transform.LookAt( m_HitscanTargetTransform, Vector3.up );
			}

		}
	}

	protected override void PopulateAttackInstances( Combatant a_Combatant )
	{

		base.PopulateAttackInstances( a_Combatant );
	}

	protected Vector3 OffsetRotate( Vector3 a_Offset )
	{
		// Rotates the offset by the owner's yaw θ: x' = cos θ·x − sin θ·z, z' = sin θ·x − cos θ·z,
		// y kept. With θ = 0 the bow offset (-0.125, 0.85, -0.1) becomes (-0.125, 0.85, 0.1); with
		// θ = 90 it becomes (0.1, 0.85, -0.125).
		Vector3 offset = a_Offset;

		offset.x = Mathf.Cos( Mathf.Deg2Rad * m_Owner.m_Transform.rotation.eulerAngles.y ) * a_Offset.x - Mathf.Sin( Mathf.Deg2Rad * m_Owner.m_Transform.rotation.eulerAngles.y ) * a_Offset.z;
		offset.z = Mathf.Sin( Mathf.Deg2Rad * m_Owner.m_Transform.rotation.eulerAngles.y ) * a_Offset.x - Mathf.Cos( Mathf.Deg2Rad * m_Owner.m_Transform.rotation.eulerAngles.y ) * a_Offset.z;
		offset.y = a_Offset.y;
		return offset;
	}

	protected void CreateProjectile()
	{
		// Stops Update from turning the owner once the arrow is released.
		m_isFiring = false;
		// For the player this instance is only a template: its LinearRangedSkillInstance supplies
		// speed and range, and it is destroyed at the end of the player branch.
		GameObject prefab = Instantiate( m_isPlayerWeapon ? m_PrefabToInstantiate : m_EnemyPrefabToInstantiate ) as GameObject;

		// Stays NONE for non-player owners; both multiplayer and single-player read the perk from
		// the same ranged slot.
		DatabaseEquipment.UniquePerks unquePerk = DatabaseEquipment.UniquePerks.NONE;

		FollowTargetRangedSkillInstance followSkill = prefab.GetComponent<FollowTargetRangedSkillInstance>();
		if ( followSkill != null )
		{
			followSkill.m_Parent = m_Owner;
		}

		if ( m_Owner is PlayerCombatant )
		{
			if ( Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) ) 
			{
				PlayerCombatant playerCombatant = ( m_Owner as PlayerCombatant );
				unquePerk = playerCombatant.PlayerEquipmentData.m_EquippedItems[ RANGED_WEAPON_SLOT ].m_Perk;
			}
			else
			{ 
				PlayerCombatant playerCombatant = ( m_Owner as PlayerCombatant );
				unquePerk = playerCombatant.PlayerEquipmentData.m_EquippedItems[ RANGED_WEAPON_SLOT ].m_Perk;
			}

		}
		// The player rescans along the owner's current forward, not m_Dir, so a target found here
		// replaces the one from StartSkill.
		if (m_isPlayerWeapon)
		{
			RaycastHit hit;
			if (Physics.Raycast(new Ray(
				m_Owner.m_Transform.position + Vector3.up * (m_Owner.GetComponent<Collider>().bounds.size.y * 0.25f),
				m_Owner.m_Transform.forward), out hit, 8, m_LayerMask))
			{
				Combatant combatant = hit.transform.GetComponent<Combatant>();
				if (combatant != null)
				{
					if (!(combatant is PetCombatant))
					{
						// Same-allegiance combatants count only when they are a BellBehaviour;
						// towers are not excluded on this ray, unlike the other checks.
						if (combatant.m_Allegiance != m_Owner.m_Allegiance || combatant is BellBehaviour)
						{
							m_HitscanTargetTransform = combatant.m_Transform;
							m_HitscanDistance = 0;
							// Stores center-to-center distance to the combatant, not the ray's hit
							// distance.
							m_HitscanDistance += Vector3.Distance(m_Owner.m_Transform.position, combatant.m_Transform.position);
							m_HitscanHitObject = combatant.m_Transform.transform;
						}
					}
				}
			}
			else
			{
				// Ray missed: try a small overlap sphere half a unit ahead at half height, then a
				// sphere cast, then the seeker-perk search, in that order.
				Vector3 sphere = m_Owner.m_Transform.position + Vector3.up * (m_Owner.GetComponent<Collider>().bounds.size.y * 0.5f);

				//sphere + forward cast from higher up
				Collider[] cols = Physics.OverlapSphere(sphere+m_Owner.m_Transform.forward *0.5f, 0.25f, m_LayerMask);
				
				//check and remove if only trigger
				for (int i = 0; i < cols.Length; i++)
				{
					if (cols[i] == null) continue;
					
					// Triggers are nulled in place, not removed, so Length still counts them and
					// the sphere cast below runs only when the overlap found no colliders at all.
					if (cols[i].isTrigger) cols[i] = null;
				}
				
				if (cols.Length > 0)
				{
					for (int i = 0; i < cols.Length; i++)
					{
						if (cols[i] != null)
						{
							if (cols[i].transform != null)
							{
								Combatant combatant = cols[i].transform.GetComponent<Combatant>();
								if (combatant != null)
								{
									if (!(combatant is PetCombatant) && !(combatant is TowerCombatant))
									{
										if (combatant.m_Allegiance != m_Owner.m_Allegiance)
										{
											m_HitscanTargetTransform = combatant.m_Transform;
											m_HitscanDistance = 0;
											m_HitscanDistance += Vector3.Distance(m_Owner.m_Transform.position, combatant.m_Transform.position);
											m_HitscanHitObject = combatant.m_Transform.transform;
											// Takes the first qualifying enemy in the array order
											// returned by the overlap.
											break;
										}
									}
								}
							}
						}
					}
				}
				else if (Physics.SphereCast(new Ray(
					sphere,
					m_Owner.m_Transform.forward), 0.25f, out hit, 8, m_LayerMask))
				{
					Combatant combatant = hit.transform.GetComponent<Combatant>();
					if (combatant != null)
					{
						if (!(combatant is PetCombatant) && !(combatant is TowerCombatant))
						{
							if (combatant.m_Allegiance != m_Owner.m_Allegiance)
							{
								m_HitscanTargetTransform = combatant.m_Transform;
								m_HitscanDistance = 0;
								m_HitscanDistance += Vector3.Distance(m_Owner.m_Transform.position, combatant.m_Transform.position);
								m_HitscanHitObject = combatant.m_Transform.transform;
							}
						}
					}
				}
				else 	if ( m_Owner is PlayerCombatant && unquePerk == DatabaseEquipment.UniquePerks.RANGED_SeekerArrow  )
				{
					// Cleared so the radius loop can tell when a target was found.
					m_HitscanHitObject = null;


					// Grows the search radius 3, 4, 5, 6, 7 around the owner and stops at the
					// first radius holding a non-pet enemy; an enemy 5.5 units away is found at
					// radius 6.
					for( int i =3;i<8;i++){
						Collider[] seekerCols = Physics.OverlapSphere((m_Owner.m_Transform.position), (float)i , m_LayerMask);
						
						//Check and remove triggers for Overlap Sphere
						for (int ct = 0; ct < seekerCols.Length; ct++)
						{
							if (seekerCols[ct] == null) continue;
							if (seekerCols[ct].isTrigger) seekerCols[ct] = null;
						}
						
						if (seekerCols.Length > 0)
						{
						for (int j = 0; j < seekerCols.Length; j++)
						{
							if (seekerCols[j] != null)
							{
								if (seekerCols[j].transform != null)
								{
									Combatant combatant = seekerCols[j].transform.GetComponent<Combatant>();
									if (combatant != null)
									{
										if (!(combatant is PetCombatant))
										
										{
											if (combatant.m_Allegiance != m_Owner.m_Allegiance)
											{
												m_HitscanTargetTransform = combatant.m_Transform;
												m_HitscanDistance = 0;
												m_HitscanDistance += Vector3.Distance(m_Owner.m_Transform.position, combatant.m_Transform.position);
												m_HitscanHitObject = combatant.m_Transform.transform;
												break;
											}
										}
									}
								}
							}
						}
						}
						if(m_HitscanHitObject != null){
							break;
						}
				}
				}
			}
			// Spawns the visible player arrow at the owner, faces it forward, then shifts it to
			// the bow or crossbow origin read from persistent player data.
			Transform effect = ( Instantiate( m_PlayerArrowEffectPrefab, m_Owner.m_Transform.position, Quaternion.identity ) as GameObject ).transform;

			effect.LookAt( effect.position + m_Owner.m_Transform.forward );
			if ( ( (adv_Weapon)PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[RANGED_WEAPON_SLOT] ).m_WeaponType == WeaponClass.BOW )
			{
			    effect.localPosition+= OffsetRotate( m_BowArrowOriginOffset );
			} else {			
				effect.localPosition+= OffsetRotate( m_CrossBowArrowOriginOffset );
			}

			PlayerArrowEffectInstance arrowEffect = effect.gameObject.AddComponent<PlayerArrowEffectInstance>();
			LinearRangedSkillInstance component = prefab.GetComponent<LinearRangedSkillInstance>();
			// Speed and range come from the template; direction is the aim from StartSkill.
			arrowEffect.m_MaxSpeed = component.m_MaxSpeed;
			arrowEffect.m_TravelDir = m_Dir;
			arrowEffect.m_MaximumTravelDistance = component.m_MaximumTravelDistance;
			// Only an enemy target gets a seek target and an attack instance; a hit on scenery
			// just shortens the arrow's range.
			if ( m_HitscanHitObject != null)
			{
				if ( m_HitscanTargetTransform != null )
				{
					arrowEffect.m_SeekTarget = m_HitscanTargetTransform;
					m_HitscanDistance = Vector3.Distance(m_Owner.m_Transform.position, m_HitscanTargetTransform.position);
					m_HitscanTargetTransform = null;

					arrowEffect.m_instantlyDestroyOnHit = false;
					arrowEffect.m_AttackInstance = m_AttackInstances[0].Clone();
					arrowEffect.m_AttackInstance.m_Allegiance = m_Owner.m_Allegiance;
					// CalcDamage runs before m_NextIsCrit is read, so the crit flag set during
					// this call belongs to this arrow and is then reset.
					arrowEffect.m_AttackInstance.m_PureDamage = CalcDamage();
					arrowEffect.m_AttackInstance.m_SkillType = this;
					arrowEffect.m_AttackInstance.m_IsCritical = m_NextIsCrit;
					m_NextIsCrit = false;

					if (PlayerCombatant.m_Instance.PlayerEquipmentData.m_EquippedItems[RANGED_WEAPON_SLOT].m_Perk == DatabaseEquipment.UniquePerks.RANGED_SeekerArrow)
					{
						// Seeker arrows bend through a point 90 percent of the way along forward;
						// at a distance of 6 that is 5.4 units ahead.
						arrowEffect.m_CurvePoint = m_Owner.m_Transform.position + m_Owner.m_Transform.forward * (m_HitscanDistance * 0.9f);
					}
				}


				// Range is the hit distance plus 1.5, so an arrow that hits a wall at 4 units
				// flies 5.5.
				arrowEffect.m_MaximumTravelDistance = m_HitscanDistance + 1.5f;
				arrowEffect.m_HitObject = m_HitscanHitObject;
				m_HitscanHitObject = null;

			}

			if ( m_Owner is PlayerCombatant && unquePerk == DatabaseEquipment.UniquePerks.RANGED_TripleArrows )
			{
				// Two extra real projectiles at −25 and +25 degrees about the up axis, with range
				// 7, speed 7, hidden collider and renderer and a child effect for visuals.
				for ( int i = 0; i < 2; ++i )
				{
					Vector3 travelDir = Quaternion.AngleAxis( 25 * ( i == 0 ? -1 : 1 ), Vector3.up ) * m_Owner.m_Transform.forward;
					GameObject instance = Instantiate( m_PrefabToInstantiate, m_Owner.m_Transform.position, Quaternion.identity ) as GameObject;
					LinearRangedSkillInstance instanceComp = instance.GetComponent<LinearRangedSkillInstance>();
					instanceComp.m_TravelDir = travelDir;
					instanceComp.m_MaximumTravelDistance = 7;
					instanceComp.m_MaxSpeed = 7;
					instanceComp.m_MaximumLifeSpan = 0;
					instanceComp.m_MiniumDeadlyDistance = 1;
					instance.GetComponent<BoxCollider>().enabled = false;
					instance.GetComponent<Renderer>().enabled = false;

					Transform sideEffect = ( Instantiate( m_PlayerArrowEffectPrefab, m_Owner.m_Transform.position, Quaternion.identity ) as GameObject ).transform;
					sideEffect.parent = instance.transform;
					instance.transform.LookAt( m_Owner.m_Transform.position + travelDir );
					if ( ( (adv_Weapon)PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[RANGED_WEAPON_SLOT] ).m_WeaponType == WeaponClass.BOW )
					{
						instance.transform.localPosition += OffsetRotate( m_BowArrowOriginOffset );
					} else {			
						instance.transform.localPosition += OffsetRotate( m_CrossBowArrowOriginOffset );
					}
					instanceComp.EnableSkillInstance(m_AttackInstances[0].Clone(), null);
					// Side arrows call CalcDamage(false), so they never crit and never set
					// m_NextIsCrit.
					instanceComp.m_AttackInstance.m_PureDamage = CalcDamage(false);
					instanceComp.m_AttackInstance.m_SkillType = this;
					// Starts the side arrow half a unit ahead of its offset origin.
					instance.transform.position = instance.transform.position + m_Owner.m_Transform.forward * .5f;
				}
			}

			if ( m_Owner is PlayerCombatant && unquePerk == DatabaseEquipment.UniquePerks.RANGED_SpiritArrows )
			{

				// Computed once for all three spirit arrows: 1 plus 35 percent of non-crit damage,
				// so 20 damage gives 8.
				float frostDamage = 1 + CalcDamage(false) * 0.35f;
				for ( int i = 0; i < 3; ++i )
				{
					Transform spiritEffect = ( Instantiate( m_PlayerArrowEffectPrefab, m_Owner.m_Transform.position, Quaternion.identity ) as GameObject ).transform;
					(spiritEffect.GetChild(0).Find("arrow01_mesh")).GetComponent<Renderer>().enabled = false;
					TrailRenderer arrowTrail = (spiritEffect.GetChild(0).Find("trail")).GetComponent<TrailRenderer>();
					arrowTrail.time = 0.5f;
					arrowTrail.material.color = Color.cyan;
					arrowTrail.transform.localPosition = Vector3.zero;

					GameObject trailParent = new GameObject("trailParent");
					trailParent.transform.position = arrowTrail.transform.position;
					trailParent.transform.parent = arrowTrail.transform.parent;
					arrowTrail.transform.parent = trailParent.transform;
					arrowTrail.transform.localPosition = new Vector3( 0.15f, 0, 0 );
					Spin spin = trailParent.AddComponent< Spin >();
					spin.rotationsPerSecond = new Vector3( 5, 0, 5 );

					if ( ( (adv_Weapon)PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[RANGED_WEAPON_SLOT] ).m_WeaponType == WeaponClass.BOW )
					{
						spiritEffect.localPosition += OffsetRotate( m_BowArrowOriginOffset );
					} else {
						spiritEffect.localPosition += OffsetRotate( m_CrossBowArrowOriginOffset );
					}
					PlayerArrowEffectInstance spiritArrowEffect = spiritEffect.gameObject.AddComponent<PlayerArrowEffectInstance>();
					Transform target = null;
					// Fisher–Yates shuffle of colliders within 8 units, then the first non-pet
					// enemy in shuffled order becomes this spirit arrow's target.
					Collider[] spiritCols = Physics.OverlapSphere( m_Owner.m_Transform.position, 8, m_LayerMask );
					if ( spiritCols.Length > 0 )
					{
						System.Random rNG = new System.Random();
						int n = spiritCols.Length;
						while (n > 1) {
							n--;
							int k = rNG.Next(n + 1);
							Collider value = spiritCols[k];
							spiritCols[k] = spiritCols[n];
							spiritCols[n] = value;
						}

						for ( int j = 0; j < spiritCols.Length; j++ )
						{
							Combatant combatant = spiritCols[j].transform.GetComponent<Combatant>();
							if ( combatant != null )
							{
								if ( !( combatant is PetCombatant ) )
								{
									if ( combatant.m_Allegiance != m_Owner.m_Allegiance )
									{
										target = combatant.m_Transform;
										break;
									}
								}
							}
						}
					}

					if(target != null){
						spiritArrowEffect.m_instantlyDestroyOnHit = false;
						spiritArrowEffect.m_AttackInstance = m_AttackInstances[0].Clone();
						spiritArrowEffect.m_AttackInstance.m_Allegiance = m_Owner.m_Allegiance;
						spiritArrowEffect.m_AttackInstance.m_PureDamage = frostDamage;
						spiritArrowEffect.m_AttackInstance.m_SkillType = this;
						spiritArrowEffect.m_AttackInstance.m_IsCritical = false;
						spiritArrowEffect.m_SeekTarget = target;
						spiritArrowEffect.m_HitObject = target;
	
						// Curve radius is the last hitscan distance, never below 4; a distance of
						// 2.5 becomes 4. Arrows bend behind, to the right and to the left.
						float dist = m_HitscanDistance;
	
						if(dist < 4){
							dist = 4;
						}
	
						if ( i == 0 )
						{
							spiritArrowEffect.m_CurvePoint = m_Owner.m_Transform.position - m_Owner.m_Transform.forward * dist;
						}
						else if ( i == 1 )
						{
							spiritArrowEffect.m_CurvePoint = m_Owner.m_Transform.position + m_Owner.m_Transform.right * dist;
						}

						else if ( i == 2 )
						{

							spiritArrowEffect.m_CurvePoint = m_Owner.m_Transform.position - m_Owner.m_Transform.right * dist;
						}



					}

					// Applied with or without a target: range 12, speed 5, leaving backward, right
					// and left.
					spiritArrowEffect.m_MaximumTravelDistance = 12;
					spiritArrowEffect.m_MaxSpeed = 5;
					spiritArrowEffect.m_TravelDir = i == 0 ? -m_Owner.m_Transform.forward :
						(i == 1 ? m_Owner.m_Transform.right : -m_Owner.m_Transform.right);

					spiritEffect.LookAt( spiritEffect.position + spiritArrowEffect.m_TravelDir );
				}


			}


			// The template from the start of the method is no longer needed.
			Destroy( prefab );
		}
		else
		{
			// Enemy shots fall back to the player instance when no combatant was targeted.
			if ( m_TargetedCombatant == null )
			{
				m_TargetedCombatant = PlayerCombatant.m_Instance;
			}

			if ( m_TargetedCombatant != null )
			{
				// The optional bow offset is added unrotated here, unlike the OffsetRotate calls
				// elsewhere.
				m_Dir = ( ( m_TargetedCombatant.m_Transform.position ) - ( m_Owner.m_Transform.position + (m_UseBowOffsetForEnemy ? m_BowArrowOriginOffset : Vector3.zero) ) ).normalized;
			}
			// Cloak and tower owners discard the enemy template and fire a follow projectile from
			// m_PrefabToInstantiate; towers launch from m_TowerArcher when it is set.
			if ( m_Owner is GreencloakCombatant || m_Owner is RedcloakCombatant || m_Owner is TowerCombatant)
			{
				Destroy( prefab );
				Transform spawnTransform;
				if ( m_Owner is TowerCombatant && m_TowerArcher != null )
				{
					spawnTransform = m_TowerArcher;
					if ( spawnTransform == null )
					{
						spawnTransform = m_Owner.m_Transform;
					}
					m_Dir = ( ( m_TargetedCombatant.m_Transform.position ) - spawnTransform.position ).normalized;
				}
				else
				{
					spawnTransform = m_Owner.m_Transform;
				}

				GameObject instance = Instantiate( m_PrefabToInstantiate, spawnTransform.position, Quaternion.identity ) as GameObject;
				followSkill = instance.GetComponent<FollowTargetRangedSkillInstance>();
				if ( followSkill != null )
				{
					followSkill.m_Parent = m_Owner;
				}
				// The prefab must carry a FollowTargetRangedSkillInstance; this reference is used
				// without a null check.
				FollowTargetRangedSkillInstance followInstance = instance.GetComponent<FollowTargetRangedSkillInstance>();
				followInstance.m_TravelDir = m_Dir;
				// Allegiance.Player uses a fixed range of 9.5. All other owners use
				// m_CustomMaxTravelDist.
				followInstance.m_MaximumTravelDistance = m_Owner.m_Allegiance == Allegiance.Player ? 9.5f : m_CustomMaxTravelDist;
				followInstance.m_MaxSpeed = 7;
				followInstance.m_MaximumLifeSpan = 0;
				followInstance.m_MiniumDeadlyDistance = 1;
				followInstance.m_TargetedEnemy = m_TargetedCombatant;
				instance.GetComponent<Renderer>().enabled = false;

				Transform effect = (Instantiate(m_PlayerArrowEffectPrefab, spawnTransform.position, Quaternion.identity) as GameObject).transform;
				effect.parent = instance.transform;
				instance.transform.LookAt( spawnTransform.position + m_Dir );
				if ( m_Owner.m_RangedWeapon.m_WeaponType == WeaponClass.BOW )
				{
					instance.transform.localPosition += OffsetRotate( m_BowArrowOriginOffset );
				} else {
					instance.transform.localPosition += OffsetRotate( m_CrossBowArrowOriginOffset );
				}
				// The instance is enabled with one clone and then given a second clone that
				// carries the enemy damage and skill type.
				followInstance.EnableSkillInstance(m_AttackInstances[0].Clone(), null);
				followInstance.m_AttackInstance = m_AttackInstances[ 0 ].Clone();
				followInstance.m_AttackInstance.m_PureDamage = CalcEnemyDamage();
				followInstance.m_AttackInstance.m_SkillType = this;
				// Only Conqueror owners tint the bile particles with their bile colour.
				if ( m_Owner.m_Allegiance == Allegiance.Conqueror )
				{
					for ( int i = 0; i < followInstance.m_BileParticles.Length; ++i )
					{
						followInstance.m_BileParticles[i].startColor = m_Owner.m_BileColour;
					}
				}

				instance.transform.position = instance.transform.position + spawnTransform.forward * .5f;
			}
			else
			{
				// Other enemies fire the instantiated enemy prefab itself, always tinting its bile
				// particles and placing it at the owner.
				LinearRangedSkillInstance enemyInstance = prefab.GetComponent<LinearRangedSkillInstance>();
				enemyInstance.m_HitSounds = m_ArrowHitSounds;

				AttackInstance attackInstance = m_AttackInstances[0].Clone();
				attackInstance.m_PureDamage = CalcEnemyDamage();
				attackInstance.m_SkillType = this;
				enemyInstance.m_TravelDir = m_Dir;
				enemyInstance.m_MaxSpeed = 7;
				enemyInstance.EnableSkillInstance(attackInstance.Clone(), null);
				for ( int i = 0; i < enemyInstance.m_BileParticles.Length; ++i )
				{
					enemyInstance.m_BileParticles[i].startColor = m_Owner.m_BileColour;
				}
				prefab.transform.position = m_Owner.m_Transform.position;
			}
		}
	}

	protected float CalcDamage(bool a_canCrit = true)
	{
		// Clears the crit flag on the shared template attack instance before each roll.
		m_AttackInstances[0].m_IsCritical = false;
		adv_Weapon weapon = m_Owner.m_RangedWeapon;

		float percentage = weapon.CalculateCriticalValue();
		string eventTag = "weaponDamage_ranged";
		// The pseudo-random entry is rebuilt when missing or when the weapon's crit chance has
		// changed, then an outcome is drawn on every call, even when a_canCrit is false.
		if (!PseudoRandomDistributionManager.instance.TagExists(eventTag) || PseudoRandomDistributionManager.instance.GetTagDetails(eventTag).m_BaseChance != percentage)
		{
			PseudoRandomDistributionManager.instance.RemoveEntry(eventTag);
			PseudoRandomDistributionManager.instance.SetupEntry(eventTag, percentage);
		}
		bool bCritical = PseudoRandomDistributionManager.instance.GetEventOutcome(eventTag);

		//If Tutorial
		if (JALVIBEXApplication.loadedLevelName == "scTutorial")
		{
			//overwrite random critical effects 
			bCritical = false;
		}


		float attackValue;
		// A crit deals three times the weaker non-crit damage and marks the next player arrow as
		// critical.
		if (a_canCrit == true && bCritical == true)
		{
			float weakAttackValue = weapon.CalculateWeakerDamageNoCrit();
			attackValue = weakAttackValue * 3;
			m_NextIsCrit = true;
		}
		else
		{
			attackValue = adv_Weapon.CalculateDamage(weapon.m_Level, weapon.m_BaseDamage, weapon.m_DamageSpread);
		}

		// Halved, boosted and scaled: attack 10, add 2, mult 1, ranged mult 1.5 gives 0.5 × 12 ×
		// 1.5 = 9, or 18 with double damage, before the level bonus and rounding up.
		float damage = 0.5f * ((attackValue + m_Owner.m_DamageAdd) * (m_Owner.m_DamageMult * m_Owner.m_RangedDamageMultiplier));
		if ( m_Owner is PlayerCombatant && ( m_Owner as PlayerCombatant ).m_DoubleDamage )
		{
			damage *= 2;
		}
		damage = PlayerBaseCombatData.CalculateBonusForLevel( m_Owner.GetLevel(), damage, 0.2f );
		return Mathf.CeilToInt( damage );
	}

	protected float CalcEnemyDamage()
	{
		// Uniform roll within DamageRange of DamageAdd; with add 10 and range 2 the roll lies
		// between 8 and 12.
		float Damage = UnityEngine.Random.Range( m_Owner.m_DamageAdd - m_Owner.m_DamageRange, m_Owner.m_DamageAdd + m_Owner.m_DamageRange );

		//DAMAGE MOD FOR TOWERS
		if ( m_Owner is TowerCombatant )
		{
			Damage *= m_Owner.m_DamageMod;

			//TEAMVSTEAM MOD
			if ( MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame )
			{
				// Team-vs-team balance applies to allegiance values 0 and 1 only; others keep the
				// tower-modded damage.
				switch ( m_Owner.m_Allegiance )
				{
				case 0:
					Damage *= AnD_RoomManager.Instance.m_GreencloakBalanceMod;
					break;
				case 1:
					Damage *= AnD_RoomManager.Instance.m_ConquorerBalanceMod;
					break;
				}
			}
		}

		Damage += (float)m_SumModifier;

		// Flat modifier then multiplier then round up: a roll of 9.3 with sum 1 and mult 1.5 gives
		// 15.45, rounded to 16.
		Damage = Mathf.CeilToInt( Damage * m_MultModifier );

		return Damage;
	}

	public override void InterruptSkill(bool a_ForceOverride)
	{
		if ( m_Owner is PlayerCombatant )
		{
			// Drops pending mouse orders before the base interrupt runs.
			PlayerCombatant playerOwner = ( PlayerCombatant )m_Owner;
			playerOwner.CancelMouseInputOrders();
		}
		base.InterruptSkill( a_ForceOverride );
	}

	public void RotateToTargetPosition()
	{
		// Conqueror towers and Greencloak owners never turn; others turn over 0.1 toward this
		// object's position plus m_Dir.
		if ( m_Owner is TowerCombatant && m_Owner.m_Allegiance == Allegiance.Conqueror )
		{
			return;
		}
		if ( m_Owner is GreencloakCombatant == false )
		{
			StartCoroutine( m_Owner.TurnToFaceTarget( transform.position + m_Dir, 0.1f ) );
		}
	}

	public void SwitchToMelee()
	{
		// Weapon switching is only forwarded for player owners; other owners ignore the call.
		if ( m_Owner is PlayerCombatant )
		{
			( ( PlayerCombatant )m_Owner ).SwitchToMelee();
		}
	}

	public void SwitchToRange()
	{
		if ( m_Owner is PlayerCombatant )
		{
			( ( PlayerCombatant )m_Owner ).SwitchToRange();
		}
	}

	public void ScaleAnimationSpeed()
	{
		if ( m_Owner is PlayerCombatant )
		{
			// Player phase timing follows attack speed with D = swing duration / attack speed:
			// phase 0 lasts D, phase 1 starts at 0.65 D and phase 2 at D + 0.1. Swing 1.0 at speed
			// 2 gives 0.5, 0.325 and 0.6. At least three phases must exist.
			m_SkillPhases[0].m_Duration = m_Owner.m_RangedWeapon.SwingDuration / m_Owner.RangedAttackSpeed;
			m_SkillPhases[1].m_StartTime = m_Owner.m_RangedWeapon.SwingDuration / m_Owner.RangedAttackSpeed * 0.65f;
			m_SkillPhases[2].m_StartTime = m_Owner.m_RangedWeapon.SwingDuration / m_Owner.RangedAttackSpeed + 0.1f;
		}
	}
}
