/*
 * Serializable record of a species to summon, its health threshold, difficulty and count, plus
 * hidden runtime combatant and summoned flag.
 */
using UnityEngine;

[System.Serializable]
public class BossSummonData
{
    public float m_RequiredHealthPercentage;
    public string m_SpeciesName;
    public SpawnArchetype m_Difficulty = SpawnArchetype.VERY_HARD;
    public int m_Quantity = 1;

    [HideInInspector]
    public Combatant m_Combatant;

    [HideInInspector]
    public bool m_HasBeenSummoned = false;
};
