/*
 * Moves a straight-line projectile along m_TravelDir each frame once EnableSkillInstance has given
 * it an attack and a start time. Update moves it, destroys it past its travel distance or
 * lifetime, and polls an overlap sphere for combatants. The first enemy found is attacked, with a
 * poison condition added by AddPoisonCondition when the projectile is poisonous. A player whose
 * reflection chance is above the threshold instead makes SpawnReflectedProjectile clone the
 * projectile and aim it at a random nearby opponent, with a cloned attack owned by that player.
 * DestroyMe detaches some child effects and spawns a final explosion before removing the object.
 */
using System;
using UnityEngine;

public class LinearRangedSkillInstance : SkillInstance
{
    public float m_MaxSpeed;

    private Transform m_Transform;
	[HideInInspector]
    public Vector3 m_TravelDir;
    private Vector3 m_StartPosition;

	/// <summary>
	/// Set in Start only when a maximum distance is given; zero means no distance limit.
	/// </summary>
	private bool m_testMaxDistance;
	public float m_MaximumTravelDistance;
	public float m_MaximumLifeSpan;
    public string[] m_HitSounds;

    public ParticleSystem[] m_BileParticles;
    public bool m_isDrina = true;

    public bool m_isPoisonous;
    public float m_MiniumDeadlyDistance;
    public GameObject m_FinalExplosion;

    protected Combatant m_IgnoreTarget;

    [HideInInspector]
    public bool m_isReflect;

    // Use this for initialization
    void Start()
    {
        m_Transform = this.transform;
        m_StartPosition = m_Transform.position;

		if (m_MaximumTravelDistance != 0)
		{
			m_testMaxDistance = true;
		}

        if (m_isPoisonous && m_isDrina)
        {
            DrinaPhaseController.PlayBowSound();
        }
	}

    protected void DestroyMe()
    {
        // Cleared first so the next Update skips movement and hit checks before the deferred
        // Destroy takes effect.
        m_IsEnabled = false;

        //add logic for Drinas "KomodoBolt" projectile 
        if (this.name.Contains("EnemyProjectileInstance"))
        {
            Transform child = null; 
            if (m_Transform.childCount > 0)
            {
                child = m_Transform.GetChild(0);
            }
          
            if (child != null)
            {
                // The child is unparented so it outlives the projectile; its two named emitters go
                // at once and the rest lingers for 0.75 s.
                child.parent = null;
                Destroy(child.Find("emtBilePulse").gameObject);
                Destroy(child.Find("emtBileSwirls").gameObject);
                Destroy(child.gameObject, 0.75f);
            }
        }


        if (m_FinalExplosion != null)
        {
            // The explosion object is removed after 2 s.
            Destroy((GameObject)Instantiate(m_FinalExplosion, transform.position, transform.rotation), 2);
        }

        Destroy(this.gameObject);
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (m_IsEnabled)
        {
            // Example: speed 10 and a 0.02 s frame move 0.2 units times the direction's length.
            m_Transform.position += m_TravelDir * (m_MaxSpeed * scrTimeKeeper.Instance.f_deltaTime);

			// Distance is measured in a straight line from the spawn point; the lifetime limit
			// applies only when it is above zero.
			if ((m_testMaxDistance && Vector3.Distance(m_Transform.position, m_StartPosition) > m_MaximumTravelDistance) ||
				(m_MaximumLifeSpan > 0f && scrTimeKeeper.Instance.f_time > m_StartTime + m_MaximumLifeSpan))
			{
				DestroyMe();
			}

            // By default it probes a 0.25 radius on layer 12; projectiles owned by a player probe
            // radius 1 on layers 12 and 21.
            float dist = 0.25f;
            int mask = 1 << 12;
            //make it easier to hit players
            if (m_AttackInstance.m_Owner is PlayerCombatant)
            {
                dist = 1f;
                mask = 1 << 12 | 1 << 21;
            }

            // Have to check if it's 0, since OnTriggerEnter doesn't get fired for objects that spawn on top of a collider... HA!
            if ((m_MiniumDeadlyDistance <= 0) || (Vector3.Distance(m_Transform.position, m_StartPosition) > m_MiniumDeadlyDistance))
            {
                Collider[] hitColliders = Physics.OverlapSphere(m_Transform.position, dist, mask);

                for (int i = 0; i < hitColliders.Length; i++)
                {
                    Combatant combatant = hitColliders[i].GetComponentInChildren<Combatant>();
                    // Pets and the ignore target passed to EnableSkillInstance are skipped.
                    if (combatant != null && !(combatant is PetCombatant) && combatant != m_IgnoreTarget)
                    {
                        // The reflection chance is a threshold, not a roll: a player above 0.5
                        // reflects every non-poisonous, non-reflected projectile that reaches
                        // them.
                        if(!m_isReflect && !m_isPoisonous && combatant is PlayerCombatant && ((PlayerCombatant)combatant).chanceOfProjectileReflection > 0.5f)
                        {
                            SpawnReflectedProjectile(combatant);
                            // Plain Destroy rather than DestroyMe, so no final explosion or child
                            // detach happens, and return stops the scan.
                            Destroy(gameObject);
                            return;
                        }
                        // Enemy!
                        if (combatant.m_Allegiance != m_AttackInstance.m_Allegiance)
                        {
                            if (m_HitSounds != null && m_HitSounds.Length > 0)
                            {
                                SoundManager.Instance.PlaySound(m_HitSounds[UnityEngine.Random.Range(0, m_HitSounds.Length)], transform.position, 0f);
                            }
                            combatant.GetAttacked(AddPoisonCondition(m_AttackInstance, combatant));
                            DestroyMe();
                            // Breaks after the first enemy, so one projectile damages at most one
                            // target.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the attack unchanged when the projectile is not poisonous, the target shares the
    /// owner's allegiance, or a "poisonEffect" object already sits under the target's named child.
    /// Otherwise it returns a poisoned clone.
    /// </summary>
    protected AttackInstance AddPoisonCondition(AttackInstance a_AttackInstance, Combatant a_Enemy)
    {
        Combatant owner = a_AttackInstance.m_Owner;

        Transform t2 = a_Enemy.m_Transform.Find("t2-light-GreenWeave");

        if (!m_isPoisonous || a_Enemy.m_Allegiance == owner.m_Allegiance
            || (t2 != null && t2.Find("poisonEffect") != null))
        {
            return a_AttackInstance;
        }

        // Working on a clone leaves the projectile's own attack untouched; the clone's conditions
        // are replaced by the single poison condition.
        AttackInstance atTemp = a_AttackInstance.Clone();
        atTemp.m_Conditions = new Condition[1];
        atTemp.m_Conditions[0] = new OnTickCondition();
        atTemp.m_Conditions[0].m_ConditionID = "KomodoPoison";
        atTemp.m_Conditions[0].m_RefreshDuration = true;
        atTemp.m_Conditions[0].m_DoesStack = false;
        atTemp.m_Conditions[0].m_Actions = new ConditionAction[1];
        // Each tick deals the owner's skill stat for their level, rounded up and negated as a
        // health change.
        atTemp.m_Conditions[0].m_Actions[0] = new StatChangeAction("HEALTH", false, -Mathf.Ceil(owner.CalculateSkillStat(owner.m_Level, 1.0f, false)));
        // Targets at level 4 or below take 2 ticks 2 s apart; higher levels take 10 ticks 1 s
        // apart.
        if (a_Enemy.m_Level <= 4)
        {
            ((OnTickCondition)atTemp.m_Conditions[0]).m_TickInterval = 2;
            ((OnTickCondition)atTemp.m_Conditions[0]).m_TickNumber = 2;
        }
        else
        {
            ((OnTickCondition)atTemp.m_Conditions[0]).m_TickInterval = 1f;
            ((OnTickCondition)atTemp.m_Conditions[0]).m_TickNumber = 10;
        }


        ((OnTickCondition)atTemp.m_Conditions[0]).m_TickAtTimeZero = false;
        ((OnTickCondition)atTemp.m_Conditions[0]).m_ChanceToOccur = 1f;
        ((OnTickCondition)atTemp.m_Conditions[0]).m_IsBuff = false;

        // For players the effect goes under the child that the early-return check searches, so
        // further hits during its 10 s lifetime return the attack without new poison.
        GameObject particles = (GameObject)Instantiate(ScriptReferenceConnector.Instance.m_PoisonedEffectPrefab, a_Enemy.m_Transform.position, Quaternion.identity);
        Destroy(particles, 10);

        if (a_Enemy is PlayerCombatant)
        {
            particles.transform.parent = a_Enemy.m_Transform.Find("t2-light-GreenWeave");
        }
        else
        {
            particles.transform.parent = a_Enemy.m_Transform;
        }
        
        particles.name = "poisonEffect";

        if (a_Enemy is PlayerCombatant)
        {
            ((PlayerCombatant)a_Enemy).StartPoisonedHealthBar(10f);
        }

        return atTemp;
    }

    /// <summary>
    /// Must be called before Update does anything, with an attack whose owner is set; m_TravelDir
    /// should be assigned first because the facing is taken from it.
    /// </summary>
    public void EnableSkillInstance(AttackInstance atk, Combatant a_IgnoreTarget=null)
    {
        m_IgnoreTarget = a_IgnoreTarget;

        m_IsEnabled = true;
        m_AttackInstance = atk;
        m_AttackInstance.m_Allegiance = m_AttackInstance.m_Owner.m_Allegiance;
        // Start time for the lifespan check in Update.
        m_StartTime = scrTimeKeeper.Instance.f_time;

        transform.forward = m_TravelDir;
    }

    protected void SpawnReflectedProjectile(Combatant a_ReflectOwner)
    {
        Transform target = null;
        // Looks for combatants within 8 units of the reflecting player on layers 12 and 21.
        Collider[] enemies = Physics.OverlapSphere(a_ReflectOwner.m_Transform.position, 8, 1 << 12 | 1 << 21);

        if (enemies.Length > 0)
        {
            // Shuffle!
            System.Random rng = new System.Random();
            int n = enemies.Length;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                Collider value = enemies[k];
                enemies[k] = enemies[n];
                enemies[n] = value;
            }

            for (int i = 0; i < enemies.Length; i++)
            {
                Combatant combatant = enemies[i].transform.GetComponent<Combatant>();
                if (combatant != null && combatant.m_Allegiance != a_ReflectOwner.m_Allegiance)
                {
                    target = combatant.m_Transform;
                    break;
                }
            }
        }
        // The copy runs its own Start, so its distance is measured from the point of reflection.
        GameObject newProjectile = (GameObject)Instantiate(this.gameObject, this.transform.position, Quaternion.identity);
        LinearRangedSkillInstance reflectedProjectile = newProjectile.GetComponent<LinearRangedSkillInstance>();
        reflectedProjectile.m_HitSounds = m_HitSounds;

        for (int i = 0; i < reflectedProjectile.m_BileParticles.Length; i++)
        {
            reflectedProjectile.m_BileParticles[i].startColor = m_AttackInstance.m_Owner.m_BileColour;
        }

        // Without a target the shot flies straight back; with one it heads from the reflecting
        // player toward that target.
        Vector3 travelDir = target == null ? -m_TravelDir : (target.position - a_ReflectOwner.m_Transform.position).normalized;
        reflectedProjectile.m_TravelDir = travelDir;
        reflectedProjectile.m_MaxSpeed = 7.0f;
        AttackInstance ai = m_AttackInstance.Clone();
        ai.m_Owner = a_ReflectOwner;
        ai.m_Allegiance = a_ReflectOwner.m_Allegiance;
        // Marked as reflected so the reflection check in Update never bounces this copy again.
        reflectedProjectile.m_isReflect = true;
        reflectedProjectile.m_AttackInstance = ai;
        reflectedProjectile.EnableSkillInstance(ai);
        PopupTextManager.ShowMessage("Reflect!", Color.green, PopupTextType.FLOATUP, transform.position + Vector3.up, 1);
    }
}
