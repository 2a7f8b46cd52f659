/*
 * Tracks combatants that enter and leave this trigger, splitting them into enemies and allies by
 * comparing their allegiance with m_AIAllegiance and skipping the owner found on the parent.
 * OnTriggerEnter adds enemies and sets m_EnemyDetected, with extra exclusions in the online
 * multiplayer scene, and may play a vocalization. OnTriggerExit removes them. Update prunes
 * destroyed, inactive or dead enemies each frame and clears the flag once the list is empty. In
 * the courtyard scene, Start destroys the whole object, so nothing is tracked there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Marshals enemies entering its trigger zone, detecting when an enemy is
/// within range.
/// </summary>
public class TriggerSphere : MonoBehaviour
{

    public bool m_EnemyDetected = false;
    public List<Combatant> m_EnemiesDetected;
    public List<Combatant> m_AlliesDetected;

    public int m_AIAllegiance;
    public Combatant m_SelfCombatant;
    /// <summary>
    /// Looks the collider up on every access rather than caching it.
    /// </summary>
    public SphereCollider ColliderSphere
    {
        get
        {
            return GetComponent<SphereCollider>();
        }
    }
    /// <summary>
    /// Clears only the enemy list and flag; allies stay listed.
    /// </summary>
    public void Reset()
    {
        m_EnemiesDetected.Clear();
        m_EnemyDetected = false;
    }
    private void Start()
    {
        if (Helper.InCourtyardScene())
        {
            Destroy(this.gameObject);
            return;
        }

        m_EnemiesDetected = new List<Combatant>();
        // The owner comes from the parent transform and is used both to skip self-detection and to
        // pick the online filters.
        m_SelfCombatant = this.transform.parent.gameObject.GetComponent<Combatant>();
    }

    private void Update()
    {
        for (int i = 0; i < m_EnemiesDetected.Count; i++ )
        {
            Combatant combatant = m_EnemiesDetected[i];
            if (combatant == null || !combatant.gameObject.active || combatant.IsDead())
            {
                m_EnemiesDetected.Remove(combatant);
                // Stepping i back revisits the slot the next entry shifted into, so consecutive
                // stale entries are all removed in one pass.
                i--;
            }
        }

        if (m_EnemiesDetected.Count <= 0)
        {
            m_EnemyDetected = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Any exception during entry handling is swallowed, leaving the lists and flag as they
        // were at that moment.
        try
        { 
            Combatant c = other.GetComponentInChildren<Combatant>();
            // Cloak combatants are ignored on both the enemy and the ally branch.
            if (c != null && !(c is GreencloakCombatant) && !(c is RedcloakCombatant) && c.m_Allegiance != m_AIAllegiance && c != m_SelfCombatant)
            {
                // In the online scene, a chain of early returns drops pairings by combatant type
                // and by object-name substrings before anything is recorded.
                if (Helper.InMultiplayerScene(MULTIPLAYER_SCENE_ENUM_TYPE.ONLINE_SCENE))
                {

                    if (c is PetCombatant || c.gameObject.name.Contains("Gary"))
                    {
                        return;
                    }

                    if (m_SelfCombatant is TowerCombatant && c is JungleCombatant)
                    {
                        return;
                    }

                    if ((m_SelfCombatant is JungleCombatant || m_SelfCombatant is TowerCombatant) && c is TowerCombatant)
                    {
                        return;
                    }

                    // A jungle owner records only player combatants here.
                    if (m_SelfCombatant is JungleCombatant && !(c is PlayerCombatant))
                    {
                        return;
                    }

                    if (!m_SelfCombatant.gameObject.name.Contains("Follower") && c is JungleCombatant)
                    {
                        return;
                    }

                    if (m_SelfCombatant.gameObject.name.Contains("Gary") && !(c is TowerCombatant))
                    {
                        return;
                    }
                }

                m_EnemyDetected = true;
                // The flag is set even for a combatant already listed, but this path never adds
                // duplicates.
                if (!m_EnemiesDetected.Contains(c))
                {
                    m_EnemiesDetected.Add(c);
                }


                // The chance falls back to 0.2 when the constant is missing, so by default about
                // one entry in five plays a sound. The level named in the condition always plays
                // it.
                adv_Constant constant = ConstantsHolder.instance.GetByTag("VOCALIZATION_CHANCE");
                float chance = 0.2f;
                if (constant != null)
                {
                    chance = constant.m_Float;
                }
                
                if (PRNG.value < chance || JALVIBEXApplication.loadedLevelName == "scGameLevel_Room")
                {
                    if (m_SelfCombatant != null && m_SelfCombatant.m_CSoundManager != null)
                    {
                        m_SelfCombatant.m_CSoundManager.PlayOtherSound();
                    }
                }
            }
            else if (c != null && !(c is GreencloakCombatant) && !(c is RedcloakCombatant) && c.m_Allegiance == m_AIAllegiance)
            {
                m_AlliesDetected.Add(c);
            }
        }
        catch
        {
        }
    }

    void OnTriggerExit(Collider other)
    {
        Combatant c = other.GetComponentInChildren<Combatant>();
        // Enemies are removed only while the flag is set. Allies are removed by allegiance alone,
        // without the cloak check used on entry.
        if (m_EnemyDetected && c != null && c.m_Allegiance != m_AIAllegiance)
        {
            if (m_EnemiesDetected.Contains(c))
            {
                m_EnemiesDetected.Remove(c);
            }

            if (m_EnemiesDetected.Count <= 0)
            {
                m_EnemyDetected = false;
            }
        }
        else if (c != null && c.m_Allegiance == m_AIAllegiance)
        {

            m_AlliesDetected.Remove(c);
        }
    }
}
