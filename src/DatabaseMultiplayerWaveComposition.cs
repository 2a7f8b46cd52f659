/*
 * Stores one multiplayer wave as a compact composition string and expands it on demand into a list
 * of sub-waves. '0' to '4' and 'B' each count one spawn of the matching kind. ',' closes a
 * sub-wave followed by the TIME_TO_WAIT delay, and 'w' closes one flagged to wait for kills. The
 * parsed list is cached in m_SubWaves and set back to null whenever the string changes, so the
 * getters re-parse lazily. SetSubWaves flattens sub-waves back into the string, while saving,
 * comparison and the max-alive queries read the string directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class DatabaseMultiplayerWaveComposition : DatabaseBaseObject
{
    public const char GREEN_SPAWN_CHAR = '0';
    public const char WHITE_SPAWN_CHAR = '1';
    public const char YELLOW_SPAWN_CHAR = '2';
    public const char ORANGE_SPAWN_CHAR = '3';
    public const char RED_SPAWN_CHAR = '4';
    public const char BOSS_SPAWN_CHAR = 'B';
    public const char WAIT_TIME_CHAR = ',';
    public const char WAIT_TILL_KILLED_CHAR = 'w';
    public const float TIME_TO_WAIT = 15.0f;



    private string m_MultiplayerWaveTag = string.Empty;

    private string m_WaveCompositionString = string.Empty;

    private int m_WaveNumber = -1;

    /// <summary>
    /// Parse cache of m_WaveCompositionString; null means not yet parsed or stale.
    /// </summary>
    private List<SubWaveSpawnCount> m_SubWaves = null;



    public DatabaseMultiplayerWaveComposition()
    {
    }


    /// <summary>
    /// m_SubWaves is left null, so the copy parses its own sub-wave objects on first use instead of
    /// sharing the source's.
    /// </summary>
    public DatabaseMultiplayerWaveComposition(DatabaseMultiplayerWaveComposition other) : base(other)
    {
        m_MultiplayerWaveTag = other.m_MultiplayerWaveTag;
        m_WaveCompositionString = other.m_WaveCompositionString;
        m_WaveNumber = other.m_WaveNumber;
    }


    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["mpWaveTag"] = m_MultiplayerWaveTag;
        baseDict["composition"] = m_WaveCompositionString;
        // Written as an int; LoadFromDictionary reads it back through GetLongValueFromDict and
        // casts it down to int.
        baseDict["waveNumber"] = m_WaveNumber;

        return baseDict;
    }


    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            m_MultiplayerWaveTag = GetValueFromDict<string>(jsonDict, "mpWaveTag", string.Empty, true);
            m_WaveCompositionString = GetValueFromDict<string>(jsonDict, "composition", string.Empty, true);
            // Dropping the cache makes the next sub-wave query parse the newly loaded composition.
            m_SubWaves = null;
            m_WaveNumber = (int)GetLongValueFromDict(jsonDict, "waveNumber", -1, true);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }

    public string GetMultiplayerWaveTag()
    {
        return m_MultiplayerWaveTag;
    }

    public string GetWaveCompositionString()
    {
        return m_WaveCompositionString;
    }

    public int GetWaveNumber()
    {
        return m_WaveNumber;
    }

    public void SetMultiplayerWaveTag(string a_Tag)
    {
        m_MultiplayerWaveTag = a_Tag;
    }

    /// <summary>
    /// Resets m_SubWaves, so the next read parses the new string's sub-waves.
    /// </summary>
    public void SetWaveCompositionString(string a_Composition)
    {
        m_WaveCompositionString = a_Composition;
        m_SubWaves = null;
    }

    public void SetWaveNumber(int a_WaveNumber)
    {
        m_WaveNumber = a_WaveNumber;
    }



    /// <summary>
    /// Splits on ',' first, then splits each piece on 'w'; every piece that a 'w' follows is
    /// flagged to wait for kills. An empty piece is skipped only when it is the very last one,
    /// which is the tail left by a trailing terminator; an empty piece elsewhere, as in ",,", still
    /// yields a sub-wave with zero spawns. Example: "00,1w2," gives "00", "1w2" and "", producing
    /// two green (timed), one white (wait) and one yellow, with the trailing "" dropped. An empty
    /// string gives no sub-waves.
    /// </summary>
    private void ProcessData()
    {
        if (m_SubWaves == null)
        {
            m_SubWaves = new List<SubWaveSpawnCount>();

            string[] subWaves = m_WaveCompositionString.Split(WAIT_TIME_CHAR);

            for (int i = 0; i < subWaves.Length; ++i)
            {
                string subWave = subWaves[i];
                string[] waitKilledSplit = subWave.Split(WAIT_TILL_KILLED_CHAR);

                for (int j = 0; j < waitKilledSplit.Length; ++j)
                {
                    string substring = waitKilledSplit[j];
                    if (string.IsNullOrEmpty(substring) && i == subWaves.Length - 1 && j == waitKilledSplit.Length - 1)
                    {
                        continue;
                    }

                    SubWaveSpawnCount subWaveSpawn = new SubWaveSpawnCount(substring);
                    if (j < waitKilledSplit.Length - 1)
                    {
                        subWaveSpawn.MustWaitTillEnemiesKilled();
                    }

                    m_SubWaves.Add(subWaveSpawn);
                }
            }

            // The guard covers the no-sub-wave case. Otherwise the last sub-wave is flagged
            // whatever its terminator was, so "00," parsed and passed back through SetSubWaves
            // comes out as "00w".
            if (m_SubWaves.Count > 0)
            {
                m_SubWaves[m_SubWaves.Count - 1].MustWaitTillEnemiesKilled();
            }
        }
    }

	public int GetNumSubWaves()
    {
		ProcessData ();
		return m_SubWaves.Count;
	}

	/// <summary>
	/// ProcessData runs first so the cache exists; an index outside 0 to GetNumSubWaves() - 1
	/// throws ArgumentOutOfRangeException from the list indexer.
	/// </summary>
	public SubWaveSpawnCount GetSubWave(int a_Index)
    {
		ProcessData ();
		return m_SubWaves [a_Index];
	}

	/// <summary>
	/// Returns the cached list itself. Edits to it or its items are not written back to
	/// m_WaveCompositionString, so saving, IsSameAs and the max-alive counts ignore them until the
	/// list is passed to SetSubWaves.
	/// </summary>
	public List<SubWaveSpawnCount> GetSubWaves()
    {
		ProcessData ();
		return m_SubWaves;
	}

	/// <summary>
	/// Concatenates each sub-wave's ConvertToCompositionString, whose spawns come out grouped by
	/// kind, so character order within a sub-wave is not kept: a sub-wave parsed from "101" is
	/// written as "011" plus its terminator.
	/// </summary>
	public void SetSubWaves(List<SubWaveSpawnCount> a_SubWaves)
    {
		StringBuilder newWaveString = new StringBuilder ();

		for (int i = 0; i < a_SubWaves.Count; i++) 
        {
			newWaveString.Append(a_SubWaves[i].ConvertToCompositionString());
		}

		SetWaveCompositionString(newWaveString.ToString());

		m_SubWaves = null;
	}

    /// <summary>
    /// Works on the raw string, not m_SubWaves, and splits only on 'w', so timed sub-waves joined
    /// by ',' are counted together up to the next 'w'. It returns the largest per-segment count of
    /// a_UnitTypeChar. Example for '0' on "00,0w0": the segments "00,0" and "0" count 3 and 1,
    /// giving 3; an empty string gives 0.
    /// </summary>
    private int GetMaxUnitsAliveAtOnce(char a_UnitTypeChar)
    {
        string[] bothMustDieSubWaves = m_WaveCompositionString.Split(WAIT_TILL_KILLED_CHAR);

		int maxValue = 0;

		for (int i = 0; i < bothMustDieSubWaves.Length; i++)
        {
			int runningTotal = 0;

            for (int j = 0; j < bothMustDieSubWaves[i].Length; ++j)
            {
                if (bothMustDieSubWaves[i][j] == a_UnitTypeChar)
                {
                    runningTotal++;
                }
			}

            if (runningTotal > maxValue)
            {
                maxValue = runningTotal;
            }
		}

		return maxValue;
    }

    public int GetMaxGreenUnitsAlive()
    {
        return GetMaxUnitsAliveAtOnce(GREEN_SPAWN_CHAR);
    }

    public int GetMaxWhiteUnitsAlive()
    {
        return GetMaxUnitsAliveAtOnce(WHITE_SPAWN_CHAR);
    }

    public int GetMaxYellowUnitsAlive()
    {
        return GetMaxUnitsAliveAtOnce(YELLOW_SPAWN_CHAR);
    }

    public int GetMaxOrangeUnitsAlive()
    {
        return GetMaxUnitsAliveAtOnce(ORANGE_SPAWN_CHAR);
    }

    public int GetMaxRedUnitsAlive()
    {
        return GetMaxUnitsAliveAtOnce(RED_SPAWN_CHAR);
    }

    public int GetMaxBossUnitsAlive()
    {
        return GetMaxUnitsAliveAtOnce(BOSS_SPAWN_CHAR);
    }

    /// <summary>
    /// Compares the composition string rather than parsed sub-waves, so edits made through
    /// GetSubWaves without SetSubWaves do not affect the result.
    /// </summary>
    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseMultiplayerWaveComposition other = baseOther as DatabaseMultiplayerWaveComposition;
        if (other == null)
        {
            return false;
        }

        if (m_MultiplayerWaveTag != other.m_MultiplayerWaveTag)
        {
            return false;
        }

        if (m_WaveCompositionString != other.m_WaveCompositionString)
        {
            return false;
        }

        if (m_WaveNumber != other.m_WaveNumber)
        {
            return false;
        }

        return base.IsSameAs(baseOther);
    }


    /// <summary>
    /// Other types and null return 1; otherwise ordering is by multiplayer wave tag only, not by
    /// wave number.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        DatabaseMultiplayerWaveComposition otherSelf = a_Other as DatabaseMultiplayerWaveComposition;

        if (otherSelf == null)
        {
            return 1;
        }

        return string.Compare(m_MultiplayerWaveTag, otherSelf.m_MultiplayerWaveTag);
    }


    public class SubWaveSpawnCount
    {
        public int m_NumGreenSpawns = 0;
        public int m_NumWhiteSpawns = 0;
        public int m_NumYellowSpawns = 0;
        public int m_NumOrangeSpawns = 0;
        public int m_NumRedSpawns = 0;
        public int m_NumBossSpawns = 0;

        public bool m_WaitTillEnemiesKilledAfterSpawning = false;

        public SubWaveSpawnCount()
        {
        }

        public SubWaveSpawnCount(string a_SubWaveString)
        {
            Parse(a_SubWaveString);
        }

		public float TimeToWaitAfterSpawning
        {
			get
            {
                if (m_WaitTillEnemiesKilledAfterSpawning)
                {
                    return 0.0f;
                }

				return TIME_TO_WAIT;
			}
		}

		/// <summary>
		/// Resets every count and the wait flag before counting, so an object can be re-parsed;
		/// because the flag is cleared here, ProcessData sets it after construction.
		/// </summary>
		public void Parse(string a_SubWaveString)
        {
            m_NumGreenSpawns = 0;
            m_NumWhiteSpawns = 0;
            m_NumYellowSpawns = 0;
            m_NumOrangeSpawns = 0;
            m_NumRedSpawns = 0;
            m_NumBossSpawns = 0;

            m_WaitTillEnemiesKilledAfterSpawning = false;

            for (int i = 0; i < a_SubWaveString.Length; i++)
            {
                ParseChar(a_SubWaveString[i]);
            }
        }

        public void ParseChar(char a_Char)
        {
            switch (a_Char)
            {
                case GREEN_SPAWN_CHAR:
                {
                    m_NumGreenSpawns++;
                    break;
                }

                case WHITE_SPAWN_CHAR:
                {
                    m_NumWhiteSpawns++;
                    break;
                }

                case YELLOW_SPAWN_CHAR:
                {
                    m_NumYellowSpawns++;
                    break;
                }

                case ORANGE_SPAWN_CHAR:
                {
                    m_NumOrangeSpawns++;
                    break;
                }

                case RED_SPAWN_CHAR:
                {
                    m_NumRedSpawns++;
                    break;
                }

                case BOSS_SPAWN_CHAR:
                {
                    m_NumBossSpawns++;
                    break;
                }

                // The separators ',' and 'w' also land here if passed in, since this switch has no
                // case for them; ProcessData splits them out before building sub-waves.
                default:
                {
                    Debug.LogError("Unknown character [" + a_Char + "] being parsed for a subwave, skipping it!");
                    break;
                }
            }
        }

        public void MustWaitTillEnemiesKilled()
        {
            m_WaitTillEnemiesKilledAfterSpawning = true;
        }

        /// <summary>
        /// Emits spawn characters grouped in fixed order, green through boss, then 'w' or ','.
        /// Example: two green and one boss, flagged to wait, gives "00Bw"; with no spawns and no
        /// flag it gives just ",".
        /// </summary>
        public string ConvertToCompositionString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < m_NumGreenSpawns; i++)
            {
				stringBuilder.Append(GREEN_SPAWN_CHAR);
            }

			for (int i = 0; i < m_NumWhiteSpawns; i++) 
			{
				stringBuilder.Append(WHITE_SPAWN_CHAR);
			}

			for (int i = 0; i < m_NumYellowSpawns; i++) 
			{
				stringBuilder.Append(YELLOW_SPAWN_CHAR);
			}

			for (int i = 0; i < m_NumOrangeSpawns; i++) 
			{
				stringBuilder.Append(ORANGE_SPAWN_CHAR);
			}

			for (int i = 0; i < m_NumRedSpawns; i++) 
			{
				stringBuilder.Append(RED_SPAWN_CHAR);
			}

			for (int i = 0; i < m_NumBossSpawns; i++) 
			{
				stringBuilder.Append(BOSS_SPAWN_CHAR);
			}
			
            if (m_WaitTillEnemiesKilledAfterSpawning)
            {
                stringBuilder.Append(WAIT_TILL_KILLED_CHAR);
            }
            else
            {
                stringBuilder.Append(WAIT_TIME_CHAR);
            }

            return stringBuilder.ToString();
        }
    }
}
