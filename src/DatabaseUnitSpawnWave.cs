/*
 * Holds one spawn wave: a difficulty band clamped to 0..1 and how many units of each of five
 * archetypes to spawn. Waves can be deep-copied, round-trip through a string-keyed dictionary for
 * saving and loading, and order themselves by band start, then band end, so a sorted list runs
 * from the lowest band upward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class holds the data for each unit spawn wave and provides a "CompareTo" method for mergesort
/// </summary>
[System.Serializable]
public class DatabaseUnitSpawnWave : DatabaseBaseObject
{
    /// <summary>
    /// x is the lower bound and y the upper; each setter clamps its own value into 0..1, so nothing
    /// keeps x at or below y.
    /// </summary>
    private Vector2 m_DifficultyRange = new Vector2( 0.0f, 1.0f);
    private int[] m_ArchetypesToSpawn = new int[5];

    #region Class constructors

    public DatabaseUnitSpawnWave() { }

    public DatabaseUnitSpawnWave( DatabaseUnitSpawnWave other)
    : base( (DatabaseBaseObject)other)
    {
        // Vector2 is a struct, so this copies the band by value.
        m_DifficultyRange = other.m_DifficultyRange;
        // Copies the array, so each wave keeps its own quantities.
        m_ArchetypesToSpawn = (int[])other.m_ArchetypesToSpawn.Clone();
    }

    #endregion // Class constructors

    #region Class accessors 

    public float GetDifficultyMin()
    {
        return m_DifficultyRange.x;
    }
    
    public float GetDifficultyMax()
    {
        return m_DifficultyRange.y;
    }

    public int[] GetArchetypesToSpawn()
    {
        // Returns the live array, so a caller's writes change this wave's counts.
        return m_ArchetypesToSpawn;
    }

    public int GetQuantityOfArchetypeToSpawn( SpawnArchetype a_Archetype)
    {
        // Archetype values are offset by one here: an archetype with value 1 reads slot 0, and
        // value 5 reads slot 4.
        return m_ArchetypesToSpawn[( (int)a_Archetype ) - 1];
    }

    public void SetDifficultyMin( float a_DifficultyMin)
    {
        m_DifficultyRange.x = Mathf.Clamp01( a_DifficultyMin);
    }

    public void SetDifficultyMax( float a_DifficultyMax)
    {
        m_DifficultyRange.y = Mathf.Clamp01( a_DifficultyMax);
    }

    public void SetQuantityOfArchetypeToSpawn( int a_Index, int a_Quantity)
    {
        // Takes a zero-based slot, not an archetype value, so the archetype with value 3 is
        // written at index 2.
        m_ArchetypesToSpawn[a_Index] = a_Quantity;
    }

    #endregion // Class accessors

    #region DatabaseBaseObject overrides

    public override string ToString()
    {
        return "Difficulty range: " + m_DifficultyRange + ", " + 
            SpawnArchetype.VERY_EASY + ": " + GetQuantityOfArchetypeToSpawn( SpawnArchetype.VERY_EASY ) + ", " +
            SpawnArchetype.EASY + ": " + GetQuantityOfArchetypeToSpawn( SpawnArchetype.EASY ) + ", " +
            SpawnArchetype.NORMAL + ": " + GetQuantityOfArchetypeToSpawn( SpawnArchetype.NORMAL ) + ", " +
            SpawnArchetype.HARD + ": " + GetQuantityOfArchetypeToSpawn( SpawnArchetype.HARD ) + ", " +
            SpawnArchetype.VERY_HARD + ": " + GetQuantityOfArchetypeToSpawn( SpawnArchetype.VERY_HARD );
    }

    #region Save to disk overrides

    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> dict = base.SaveToDictionary();
        dict["difficultyMin"] = GetDifficultyMin();
        dict["difficultyMax"] = GetDifficultyMax();
        dict["archetypes"] = m_ArchetypesToSpawn;

        return dict;
    }

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);
            // Missing values fall back to the full 0..1 band.
            SetDifficultyMin( DatabaseBaseObject.GetFloatValueFromDict( jsonDict, "difficultyMin", 0.0f, true));
            SetDifficultyMax( DatabaseBaseObject.GetFloatValueFromDict( jsonDict, "difficultyMax", 1.0f, true));
            // A missing key or a value that is not an int array throws here, leaving the band set
            // above and jumping to the logging catch.
            int[] _Waves = (int[])jsonDict["archetypes"];
            for ( int i = 0; i < _Waves.Length; i++)
            {
                // Copies into the existing five slots; a shorter source leaves later slots
                // unchanged, and a longer one throws after the fifth.
                m_ArchetypesToSpawn[i] = _Waves[i];
            }
        }
        catch ( Exception error)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + error.ToString());
        }
    }

    #endregion // Save to disk overrides

    #region IComparable overrides

    /// <summary>
    /// Sorts the objects first by difficulty lower point and then by difficulty upper point
    /// </summary>
    /// <param name="a_Other"></param>
    /// <returns></returns>
    public override int CompareTo(object a_Other)
    {
        DatabaseUnitSpawnWave _Other = a_Other as DatabaseUnitSpawnWave;

        if ( _Other == null)
        {
            // Anything that is not a wave, including null, compares as smaller, so this wave sorts
            // after it.
            return 1;
        }

        // Same start: the ends decide, so (0.2, 0.5) sorts before (0.2, 0.8). Different starts
        // ignore the ends, so (0.1, 0.9) sorts before (0.2, 0.3).
        if ( m_DifficultyRange.x == _Other.m_DifficultyRange.x)
        {
            return m_DifficultyRange.y.CompareTo( _Other.m_DifficultyRange.y);
        }
        else
        {
            return m_DifficultyRange.x.CompareTo( _Other.m_DifficultyRange.x);
        }
    }

    #endregion // IComparable overrides

    #endregion // DatabaseBaseObject overrides
}
