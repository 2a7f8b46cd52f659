/*
 * Runs a seed that waits m_GermTime, then burns the combatants inside its collider for m_BurnTime,
 * hitting each one every quarter second. Initialise sets the timings and turns the collider off.
 * Update watches the shared clock and ignites the seed once. Ignition turns the collider on,
 * spawns the plant effect and adds combatants already inside to m_InTriggerList. OnTriggerEnter
 * and OnTriggerExit keep that list current, and DamageTickTargets reads it each frame. After germ
 * plus burn time the seed stops dealing damage and destroys itself half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmberSeedSkillInstance : SkillInstance
{
    private float m_DPS;

    private float m_DamageRandomFactor;

    private float m_GermTime;

    private float m_BurnTime;

    private bool m_BurnStarted;

    private GameObject m_PlantPrefab;

    private float m_DamageTicker;

    private const float DAMAGE_TICK_LENGTH = 0.25f;

    protected bool m_isUpgraded;

    // Allegiance
    protected int m_Allegiance = -5;
    protected bool m_bHitAllies = true;

    // List of targets currently standing in the area, needed since OnTriggerEnter is only called once
    protected List<Combatant> m_InTriggerList = new List<Combatant>();

    public void Initialise(float a_DPS, float a_RandomFactor, float a_germTime, float a_burnTime, GameObject a_PlantPrefab, bool a_isUpgraded, int a_Allegiance, bool a_bHitAllies)
    {
        m_PlantPrefab = a_PlantPrefab;

        m_DPS = a_DPS;
        m_DamageRandomFactor = a_RandomFactor;
        m_GermTime = a_germTime;
        m_BurnTime = a_burnTime;
        // m_Duration spans both phases, so Update's end check measures from m_StartTime across
        // germination and burning: germ 2 and burn 4 end the seed after 6 seconds.
        m_Duration = a_burnTime + a_germTime;

        m_isUpgraded = a_isUpgraded;

        m_Allegiance = a_Allegiance;
        m_bHitAllies = a_bHitAllies;

        // The collider stays off during germination, so nothing joins the burn list until Update
        // turns it on at ignition.
        GetComponent<Collider>().enabled = false;
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (m_BurnStarted && m_IsEnabled)
        {
            Combatant c = other.GetComponent<Combatant>();
            if (c == null)
            {
                return;
            }

            // Combatants of the seed's own allegiance are skipped unless m_bHitAllies is set, and
            // the Contains check keeps a combatant from being listed twice, which would double its
            // damage per tick.
            if (c.m_Allegiance == m_Allegiance && !m_bHitAllies)
            {
                return;
            }

            if (m_InTriggerList.Contains(c))
            {
                return;
            }

            string name = c.gameObject.name;

            // For an object with this name the parent's name is logged instead; the name is used
            // only for logging.
            if (name == "MalePlayerInGame")
            {
                name = c.gameObject.transform.parent.name;
            }

            Debug.Log("-- Adding target [" + name + "] to burn list - OnTriggerEnter()");

            m_InTriggerList.Add(c);
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        // Removal happens whatever the burn state, so a combatant that leaves stops taking ticks;
        // removing one that is not listed changes nothing.
        Combatant c = other.GetComponent<Combatant>();
        if (c != null)
        {
            Debug.Log("-- Removing target [" + c.gameObject.name + "] to burn list");
            m_InTriggerList.Remove(c);
        }
    }

    protected void DamageTickTargets()
    {
        // A tick fires only on frames where m_DamageTicker has passed DAMAGE_TICK_LENGTH. Update
        // subtracts one length after this call, so leftover time carries over: with a ticker of
        // 0.3 this frame deals damage, then the ticker drops to 0.05 and gains deltaTime.
        if (m_BurnStarted && m_IsEnabled && m_DamageTicker > DAMAGE_TICK_LENGTH)
        {
            for (int i = 0; i < m_InTriggerList.Count; i++)
            {
                Combatant target = m_InTriggerList[i];

                // Null or dead entries are skipped but stay in the list.
                if (target != null && !target.IsDead())
                {
                    AttackInstance atk = m_AttackInstance.Clone();
                    if(m_bHitAllies)
                    {
                        atk.m_AllowFriendlyFire = true;
                    }

                    // Each tick deals a quarter of the DPS, scaled by a random fraction between
                    // minus and plus m_DamageRandomFactor and rounded up. DPS 40 with factor 0.2
                    // gives a base of 10. A roll of 0.15 gives 11.5, so 12; a roll of -0.15 gives
                    // 8.5, so 9.
                    float fDamage = m_DPS * DAMAGE_TICK_LENGTH;
                    float fPercentDamage = Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor);
                    fDamage += fPercentDamage * fDamage;
                    
                    atk.m_FinalDamage = atk.m_PureDamage = Mathf.CeilToInt(fDamage);
                    atk.m_Target = target;

                    string name = target.name;

                    if (name == "MalePlayerInGame")
                    {
                        name = target.transform.parent.name;
                    }


                    Debug.Log("Applying damage to target [" + name + "] - DamageTickTargets()");

                    target.GetAttacked(atk, false);
                }
            }
        }
    }
    
    protected override void Update()
    {
        DamageTickTargets();

        if (m_IsEnabled)
        {
            if (m_DamageTicker > DAMAGE_TICK_LENGTH)
            {
                m_DamageTicker -= DAMAGE_TICK_LENGTH;
            }
            m_DamageTicker += Time.deltaTime;

            // Ignition happens once, on the first enabled frame where the time since m_StartTime
            // exceeds m_GermTime. After that, m_BurnStarted sends later frames to the end check
            // below.
            if (!m_BurnStarted && (scrTimeKeeper.Instance.f_time - m_StartTime) > m_GermTime)
            {
                m_BurnStarted = true;
                GetComponent<Collider>().enabled = true;

                GameObject effect = Instantiate(m_PlantPrefab, transform.position, Quaternion.identity) as GameObject;
                effect.transform.parent = transform;

                scrParticleEffect effectComponent = effect.GetComponent<scrParticleEffect>();
                if (effectComponent != null)
                {
                    effectComponent.TriggerEffect(gameObject);
                }

                // Enable fire particle system based on skill level and fire AoE based on various skill modifications
                ParticleSystem[] childSystems = effect.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < childSystems.Length; i++)
                {
                    // A non-upgraded seed shows the first set when m_BurnTime is under 5 and the
                    // second set when it is over 5. An upgraded seed shows the third set. At
                    // exactly 5 a non-upgraded seed activates none of the six systems, and systems
                    // with other names are left as they are.
                    if (childSystems[i].name == "fire")
                    {
                        childSystems[i].gameObject.SetActive(m_isUpgraded == false && m_BurnTime < 5);
                    }
                    else if (childSystems[i].name == "fire2")
                    {
                        childSystems[i].gameObject.SetActive(m_isUpgraded == false && m_BurnTime > 5);
                    }
                    else if (childSystems[i].name == "fire3")
                    {
                        childSystems[i].gameObject.SetActive(m_isUpgraded == true);
                    }
                    else if (childSystems[i].name == "fireAOE")
                    {
                        childSystems[i].gameObject.SetActive(m_isUpgraded == false && m_BurnTime < 5);
                    }
                    else if (childSystems[i].name == "fireAOE2")
                    {
                        childSystems[i].gameObject.SetActive(m_isUpgraded == false && m_BurnTime > 5);
                    }
                    else if (childSystems[i].name == "fireAOE3")
                    {
                        childSystems[i].gameObject.SetActive(m_isUpgraded == true);
                    }
                }

                // Wake up the player's rigidbody
                PlayerCombatant.m_Instance.m_RigidBody.WakeUp();
                
                // Find any combatants that are currently standing within the collider bounds and store them in a list
                Collider[] hitColliders = Physics.OverlapSphere(transform.position, 6f);
                foreach (Collider col in hitColliders)
                {
                    Combatant c = col.GetComponent<Combatant>();
                    if (c == null)
                    {
                        continue;
                    }

                    string name = c.name;

                    if (name == "MalePlayerInGame")
                    {
                        name = c.transform.parent.name;
                    }


                    Debug.Log("Checking whether target [" + name + "] needs to be added to burn list - Update()");

                    if (c.m_Allegiance == m_Allegiance && !m_bHitAllies)
                    {
                        continue;
                    }

                    if (m_InTriggerList.Contains(c))
                    {
                        continue;
                    }
                    if (GetComponent<Collider>().bounds.Contains(col.transform.position))
                    {
                        Debug.Log("-- Adding target [" + name + "] to burn list - Update()");
                        m_InTriggerList.Add(c);
                    }
                }
            }
            else if ((scrTimeKeeper.Instance.f_time - m_StartTime) > m_Duration)
            {
                // Disabling stops ticks and trigger additions at once, while DelayedDestroy
                // removes the object half a second later.
                m_IsEnabled = false;

                StartCoroutine(DelayedDestroy(0.5f));
            }
        }
    }

    IEnumerator DelayedDestroy(float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        Destroy(gameObject);
    }
}
