/*
 * Runs a timed area-of-effect zone that damages every enemy inside a sphere trigger at fixed
 * intervals and can turn the damage dealt into heals for allies in the same sphere. Init must run
 * first: it places the zone, sizes the trigger, splits total damage and duration into equal ticks
 * and starts the particle coroutine. Until Init runs, Start keeps the trigger off and the trigger
 * callbacks ignore contacts. OnTriggerEnter and OnTriggerExit keep two target sets that Update
 * works through each tick. The damage total from DoDamageTick feeds DoHealTick, and the object
 * destroys itself when its duration runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeechSkillInstance : SkillInstance
{
    // Need to know these from Init().
    private float m_Radius;
    private bool m_CanHealAllies;
    private float m_DamageToHealModifier;

    /// <summary>
    /// Set only at the end of Init; Start and both trigger callbacks check it, so an instance that
    /// was never initialised collects no targets.
    /// </summary>
    private bool m_HasInit = false;
    private float m_DurationTimer = 0f;
    private float m_TickTimer = 0f;
    private float m_TickInterval = 0f;
    private float m_DamagePerTick = 0f;
    private Condition[] m_TickConditions;

    public SphereCollider m_SphereTrigger;
    public string m_TargetHitSFX;
    public ParticleSystem[] m_DamageArea_Small;
    public ParticleSystem[] m_DamageArea_Large;
    public GameObject m_DamageInflictParticles;
    /// <summary>
    /// Share of the whole effect that one tick stands for (1 / tick count); DoHealTick uses it to
    /// spread the heal cap across ticks.
    /// </summary>
    private float m_fTickHealMultiplier;

    // Keep track of enemies/allies within the damage area.
    private HashSet<Combatant> m_EnemiesInAOE = new HashSet<Combatant>();
    private HashSet<Combatant> m_AlliesInAOE = new HashSet<Combatant>();

    private SoundManager m_SoundManager;
    void Start()
    {
        // Start runs after an Init made in the spawning frame, so an initialised zone keeps its
        // trigger on and only an uninitialised one is switched off.
        if (!m_HasInit)
        {
            m_SphereTrigger.enabled = false;
        }
    }

    public void Init(Vector3 a_TargetedPosition, float a_Radius, float a_Duration, float a_TotalDamage, int a_NumOfDamageTicks, bool a_CanHealAllies, float a_DamageToHealModifier, ref AttackInstance a_AtkInstance,
        ref SoundManager a_SoundManager)
    {
        transform.position = a_TargetedPosition;
        SetRadius(a_Radius);
        m_Duration = a_Duration;
        m_CanHealAllies = a_CanHealAllies;
        m_DamageToHealModifier = a_DamageToHealModifier;


        m_AttackInstance = a_AtkInstance;
        if (a_AtkInstance.m_Owner != null)
        {
            // With an owner, the attack takes the owner's allegiance; without one, the allegiance
            // already on the attack is kept.
            m_AttackInstance.m_Allegiance = a_AtkInstance.m_Owner.m_Allegiance;
        }

        m_SoundManager = a_SoundManager;
        // A null condition list becomes an empty array, so each tick assigns a non-null array to
        // the attack.
        m_TickConditions = a_AtkInstance.m_Conditions ?? new Condition[0];

        m_SphereTrigger.enabled = true;

        m_DurationTimer = 0f;
        m_TickTimer = 0f;
        // Example: duration 6 s, 4 ticks, 100 total damage gives a tick every 1.5 s for 25 damage
        // each.
        m_TickInterval = m_Duration / (float)a_NumOfDamageTicks;
        m_DamagePerTick = a_TotalDamage / (float)a_NumOfDamageTicks;

        m_HasInit = true;
        // Example: 4 ticks gives 0.25.
        m_fTickHealMultiplier = 1.0f / (float)a_NumOfDamageTicks;


        StartCoroutine(ShowAoEParticles());
    }

    protected override void Update()
    {
        m_TickTimer += scrTimeKeeper.Instance.f_deltaTime;
        m_DurationTimer += scrTimeKeeper.Instance.f_deltaTime;

        // At most one tick per frame, and subtracting the interval below carries any overshoot
        // forward; with a 0.5 s interval and 0.6 s accumulated, 0.1 s remains toward the next
        // tick.
        if (m_TickTimer >= m_TickInterval)
        {
            float damageDone = DoDamageTick();
            if (m_CanHealAllies)
            {
                DoHealTick(damageDone);
            }

            m_TickTimer -= m_TickInterval;
        }

        // The expiry check comes after the tick, so a tick due in the same frame as expiry still
        // lands before the object is destroyed.
        if (m_DurationTimer >= m_Duration)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Keeps the stored radius and the trigger size in step; the stored value also picks the
    /// particle set in ShowAoEParticles.
    /// </summary>
    private void SetRadius(float a_Radius)
    {
        m_Radius = a_Radius;
        m_SphereTrigger.radius = a_Radius; 
    }

    private IEnumerator ShowAoEParticles()
    {
        ParticleSystem[] arrEmitters = null;
        Debug.LogError("leechskillinstance radius = [" + m_Radius + "]");
        // Example: radius 2.0 plays the small emitters, and radius 2.2 or more plays the large
        // ones.
        if (m_Radius < 2.2f)
        {
            arrEmitters = m_DamageArea_Small;
        } else
        {
            arrEmitters = m_DamageArea_Large;
        }

        for (int i = 0; i < arrEmitters.Length; i++)
        {
            arrEmitters[i].Play();
        }

        yield return new WaitForSeconds(m_Duration);

        for (int i = 0; i < arrEmitters.Length; i++)
        {
            arrEmitters[i].Stop();
        }
    }

    // Returns total damage done.
    private float DoDamageTick()
    {
        float totalDamage = 0f;

        if (m_EnemiesInAOE.Count > 0)
        {
            // Every enemy is hit with the same flat per-tick damage and the conditions given at
            // Init(). The reported total assumes full damage landed on each one.
            m_AttackInstance.m_PureDamage = m_DamagePerTick;
            m_AttackInstance.m_FinalDamage = m_DamagePerTick;
            m_AttackInstance.m_Conditions = m_TickConditions;

            // Dead enemies are gathered in a separate set and removed after the loop, because
            // removing from a HashSet while enumerating it throws.
            HashSet<Combatant> deadEnemies = new HashSet<Combatant>();
            foreach (Combatant enemy in m_EnemiesInAOE)
            {
                if (enemy.IsDead())
                {
                    deadEnemies.Add(enemy);
                    continue;
                }

                enemy.GetAttacked(m_AttackInstance);
                m_SoundManager.PlaySound(m_TargetHitSFX, transform);

                // Counts the per-tick damage once per living enemy; three living enemies at 25
                // each return 75 for healing.
                totalDamage += m_DamagePerTick;

                // The hit effect is parented to the enemy so it follows them, and it is destroyed
                // after its particle duration plus 1 s, or after 5 s if it has no ParticleSystem.
                GameObject damageInflictParticlesGO = (GameObject)Instantiate(m_DamageInflictParticles, enemy.transform.position, Quaternion.identity);
                damageInflictParticlesGO.transform.parent = enemy.transform;

                float destroyTime = 5.0f;
                ParticleSystem psTemp = damageInflictParticlesGO.GetComponentInChildren<ParticleSystem>();
                if (psTemp != null)
                {
                    destroyTime = psTemp.duration + 1f;
                }
                Destroy(damageInflictParticlesGO, destroyTime);

            }

            // If there were any enemies that died, remove them from our AoE collection.
            if (deadEnemies.Count > 0)
            {
                foreach (Combatant deadEnemy in deadEnemies)
                {
                    m_EnemiesInAOE.Remove(deadEnemy);
                }
            }

            Debug.Log("Leech Skill: Damage tick damaged " + m_EnemiesInAOE.Count + " enemies for a total of " + totalDamage + " damage!");
        }

        return totalDamage;
    }

    private void DoHealTick(float a_DamageDealt)
    {
        // No heal when this tick damaged nothing or no ally is tracked.
        if (a_DamageDealt > 0 && m_AlliesInAOE.Count > 0)
        {
            HashSet<Combatant> deadAllies = new HashSet<Combatant>();
            foreach (Combatant ally in m_AlliesInAOE)
            {
                if (ally.IsDead())
                {
                    deadAllies.Add(ally);
                    continue;
                }

                // Every ally receives the full converted amount; it is not divided among allies.
                float healAmount = a_DamageDealt * m_DamageToHealModifier;

                // Cap the heal at half of the ally's max health, split across the ticks.
                float fMaxHP = ally.MaxHealth; 
                fMaxHP *= m_fTickHealMultiplier;
                fMaxHP *= 0.5f;
                // Example: 100 max health over 4 ticks caps each heal at 100 × 0.25 × 0.5 = 12.5;
                // 75 damage at modifier 0.5 would give 37.5, so 12.5 is healed.
                healAmount = Mathf.Min(healAmount, fMaxHP);

                ally.Heal(healAmount);
                Debug.Log("Leech Skill: Heal tick healed ally " + ally.name + " for " + healAmount + " health!");
            }

            // If there were any allies that died, remove them from our AoE collection.
            if (deadAllies.Count > 0)
            {
                foreach (Combatant deadAlly in deadAllies)
                {
                    m_AlliesInAOE.Remove(deadAlly);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!m_HasInit)
        {
            return;
        }

        // NOTE: Expressly NOT checking for instance of collider's combatant script being PlayerCombatant/EnemyCombatant, just in case this implementation changes in the future.
        Component component = other.GetComponentInChildren<Combatant>();
        if (component != null)
        {
            // Ignore Drina's damage 'rig'.
            if (component.name.StartsWith("Drina"))
            {
                return; 
            }
            
            // Ignore tower units.
            if ((component is TowerCombatant))
            {
                return; 
            }

            // The cast succeeds because the component was fetched as a Combatant.
            Combatant combatant = (Combatant)component;

            // Ally
            if (combatant == m_AttackInstance.m_Owner || combatant.m_Allegiance == m_AttackInstance.m_Owner.m_Allegiance)
            {
                if (m_CanHealAllies && !m_AlliesInAOE.Contains(combatant))
                {
                    m_AlliesInAOE.Add(combatant);
                }
            }
            else
            {
                // In PvP scenes, opposing pets are neither damaged nor tracked.
                if (component is PetCombatant && Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
                {
                    return; 
                }

                m_EnemiesInAOE.Add(combatant);
            }

        }
    }

    /// <summary>
    /// Exit removes the combatant from both sets without the type filters used on entry; removing
    /// something never added has no effect.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (!m_HasInit)
        {
            return;
        }

        // NOTE: Expressly NOT checking for instance of collider's combatant script being PlayerCombatant/EnemyCombatant, just in case this implementation changes in the future.
        Component component = other.GetComponentInChildren<Combatant>();
        if (component != null)
        {
            Combatant combatant = (Combatant)component;

            if (m_AlliesInAOE.Contains(combatant))
            {
                m_AlliesInAOE.Remove(combatant);
            }

            if (m_EnemiesInAOE.Contains(combatant))
            {
                m_EnemiesInAOE.Remove(combatant);
            }
        }
    }
}
