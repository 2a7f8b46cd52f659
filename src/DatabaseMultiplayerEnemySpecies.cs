/*
 * Describes one multiplayer enemy set: a wave tag plus six ordered lists of sub-species names, one
 * each for green, white, yellow, orange, red and boss. Each list is written to and read from the
 * base dictionary format under its own key, after the base fields. IsSameAs checks the tag and
 * every list in order before deferring to the base comparison. CompareTo orders instances by wave
 * tag alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DatabaseMultiplayerEnemySpecies : DatabaseBaseObject
{
    private string m_EnemyWaveTag = string.Empty;

    private List <string> m_GreenEnemySubSpecies = new List<string>();

    private List <string> m_WhiteEnemySubSpecies = new List<string>();

    private List <string> m_YellowEnemySubSpecies = new List<string>();

    private List <string> m_OrangeEnemySubSpecies = new List<string>();

    private List <string> m_RedEnemySubSpecies = new List<string>();

    private List <string> m_BossEnemySubSpecies = new List<string>();



    public DatabaseMultiplayerEnemySpecies()
    {
    }


    /// <summary>
    /// Each list is rebuilt from an array snapshot, so adding to or removing from the copy's lists
    /// leaves the source's lists unchanged; the strings themselves are shared, which strings'
    /// immutability makes harmless.
    /// </summary>
    public DatabaseMultiplayerEnemySpecies(DatabaseMultiplayerEnemySpecies other) : base(other)
    {
        m_EnemyWaveTag = other.m_EnemyWaveTag;
        m_GreenEnemySubSpecies = new List <string>(other.m_GreenEnemySubSpecies.ToArray());
        m_WhiteEnemySubSpecies = new List <string>(other.m_WhiteEnemySubSpecies.ToArray());
        m_YellowEnemySubSpecies = new List <string>(other.m_YellowEnemySubSpecies.ToArray());
        m_OrangeEnemySubSpecies = new List <string>(other.m_OrangeEnemySubSpecies.ToArray());
        m_RedEnemySubSpecies = new List <string>(other.m_RedEnemySubSpecies.ToArray());
        m_BossEnemySubSpecies = new List <string>(other.m_BossEnemySubSpecies.ToArray());
    }


    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["waveTag"] = m_EnemyWaveTag;
        // The live list objects go into the dictionary, not copies, so changes made to this
        // object's lists before the dictionary is serialized show up in the output.
        baseDict["greenSpecies"] = m_GreenEnemySubSpecies;
        baseDict["whiteSpecies"] = m_WhiteEnemySubSpecies;
        baseDict["yellowSpecies"] = m_YellowEnemySubSpecies;
        baseDict["orangeSpecies"] = m_OrangeEnemySubSpecies;
        baseDict["redSpecies"] = m_RedEnemySubSpecies;
        baseDict["bossSpecies"] = m_BossEnemySubSpecies;

        return baseDict;
    }


    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            m_EnemyWaveTag = GetValueFromDict<string>(jsonDict, "waveTag", string.Empty, true);
            // If GetValueFromDict returns null here, new List<string>(null) throws
            // ArgumentNullException. The catch below logs it, so this list and every list after it
            // keep their previous contents, while the fields already assigned stay updated.
            m_GreenEnemySubSpecies = new List <string>(GetValueFromDict<string[]>(jsonDict, "greenSpecies", null, true));
            m_WhiteEnemySubSpecies = new List <string>(GetValueFromDict<string[]>(jsonDict, "whiteSpecies", null, true));
            m_YellowEnemySubSpecies = new List <string>(GetValueFromDict<string[]>(jsonDict, "yellowSpecies", null, true));
            m_OrangeEnemySubSpecies = new List <string>(GetValueFromDict<string[]>(jsonDict, "orangeSpecies", null, true));
            m_RedEnemySubSpecies = new List <string>(GetValueFromDict<string[]>(jsonDict, "redSpecies", null, true));
            m_BossEnemySubSpecies = new List <string>(GetValueFromDict<string[]>(jsonDict, "bossSpecies", null, true));
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }

    public string GetEnemyWaveTag()
    {
        return m_EnemyWaveTag;
    }

    /// <summary>
    /// Each getter hands out the stored list itself, so a caller that edits it changes this object
    /// and what the next SaveToDictionary writes.
    /// </summary>
    public List<string> GetGreenEnemySubSpecies()
    {
        return m_GreenEnemySubSpecies;
    }

    public List<string> GetWhiteEnemySubSpecies()
    {
        return m_WhiteEnemySubSpecies;
    }

    public List<string> GetYellowEnemySubSpecies()
    {
        return m_YellowEnemySubSpecies;
    }

    public List<string> GetOrangeEnemySubSpecies()
    {
        return m_OrangeEnemySubSpecies;
    }

    public List<string> GetRedEnemySubSpecies()
    {
        return m_RedEnemySubSpecies;
    }

    public List<string> GetBossEnemySubSpecies()
    {
        return m_BossEnemySubSpecies;
    }

    public void SetEnemyWaveTag(string a_Tag)
    {
        m_EnemyWaveTag = a_Tag;
    }

    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseMultiplayerEnemySpecies other = baseOther as DatabaseMultiplayerEnemySpecies;
        if (other == null)
        {
            return false;
        }

        // Own fields are checked before base.IsSameAs, so the first mismatch returns false without
        // reaching the base comparison.
        if (m_EnemyWaveTag != other.m_EnemyWaveTag)
        {
            return false;
        }

        if (!SameSpecies(m_GreenEnemySubSpecies, other.m_GreenEnemySubSpecies))
        {
            return false;
        }
        if (!SameSpecies(m_WhiteEnemySubSpecies, other.m_WhiteEnemySubSpecies))
        {
            return false;
        }
        if (!SameSpecies(m_YellowEnemySubSpecies, other.m_YellowEnemySubSpecies))
        {
            return false;
        }
        if (!SameSpecies(m_OrangeEnemySubSpecies, other.m_OrangeEnemySubSpecies))
        {
            return false;
        }
        if (!SameSpecies(m_RedEnemySubSpecies, other.m_RedEnemySubSpecies))
        {
            return false;
        }
        if (!SameSpecies(m_BossEnemySubSpecies, other.m_BossEnemySubSpecies))
        {
            return false;
        }

        return base.IsSameAs(baseOther);
    }

    /// <summary>
    /// Order-sensitive: the lists match only with equal counts and equal strings at every index, so
    /// ["a","b"] and ["b","a"] differ, and two empty lists match.
    /// </summary>
    protected bool SameSpecies(List <string> a_SpeciesListA, List <string> a_SpeciesListB)
    {
        if (a_SpeciesListA.Count != a_SpeciesListB.Count)
        {
            return false;
        }

        for (int i = 0; i < a_SpeciesListA.Count; i++)
        {
            if (a_SpeciesListA[i] != a_SpeciesListB[i])
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// An argument that is not this type, null included, returns 1, so this instance sorts after
    /// it. Otherwise the result is string.Compare on the wave tags, and the species lists play no
    /// part.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        DatabaseMultiplayerEnemySpecies otherSelf = a_Other as DatabaseMultiplayerEnemySpecies;

        if (otherSelf == null)
        {
            return 1;
        }

        return string.Compare(m_EnemyWaveTag, otherSelf.m_EnemyWaveTag);
    }
}
