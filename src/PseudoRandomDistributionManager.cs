/*
 * Keeps named pseudo-random events whose chance of success rises by a fixed step on every failed
 * roll and drops back to zero on a success. Callers register a tag with SetupEntry, which maps the
 * requested chance onto one of the 41 slots of m_CValues, then roll it with GetEventOutcome;
 * RemoveEntry drops it. The registry is written through the static player-data save event as
 * nested JSON and merged back on load, and only the base and current chance are kept.
 * DetermineCValues is a long-running coroutine that searches by simulation for a step value for
 * each slot and writes its results to a text file.
 */
using Bus_Scripts;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PseudoRandomDistributionManager : MonoBehaviour
{
    /// <summary>
    /// Per-tag state: the requested chance, the step m_CValue added to m_CurrentChance on each
    /// roll, the slot chance m_CValueChance that the step belongs to, and poll counters that
    /// GetPRDMOutcome increments and DebugEntry reports.
    /// </summary>
    public class PRDMRegistrationData
    {
        public float m_BaseChance;
        public float m_CValue;
        public float m_CurrentChance;
        public float m_CValueChance;
        public int m_PollCount;
        public int m_PollSuccesses;

        public PRDMRegistrationData()
        {
        }

        /// <summary>
        /// Only the base and current chance are written; LoadFromJSON recomputes the step and slot
        /// chance from the base chance and resets both counters.
        /// </summary>
        public string ToJSON()
        {
            return JsonHelper.Serialize(new Dictionary<string, float>
                {
                    { "basechance", m_BaseChance },
                    { "currchance", m_CurrentChance }
                }, false);
        }
    }

    /* Get instance */
    static PseudoRandomDistributionManager _instance;
    /// <summary>
    /// Falls back to a scene search when Awake has not run yet or the stored instance was
    /// destroyed, because Unity's overloaded null check makes a destroyed component compare equal
    /// to null.
    /// </summary>
    public static PseudoRandomDistributionManager instance
    {
        get
        {
            if (_instance == null)
                _instance = (PseudoRandomDistributionManager)FindObjectOfType(typeof(PseudoRandomDistributionManager));
            return _instance;
        }
    }

    /// <summary>
    /// Width of each table slot: slot i of m_CValues belongs to chance i * 0.025, so slots 0 to 40
    /// cover chances 0 to 1.
    /// </summary>
    public const float PRD_BASE_INDEX = 0.025f;
    Dictionary<string, PRDMRegistrationData> m_RegisteredEvents = new Dictionary<string, PRDMRegistrationData>();
    /// <summary>
    /// Indexed by the slot computed in SetupEntry and LoadFromJSON; both clamp the chance to 1
    /// first, so the index stays within 0 to 40.
    /// </summary>
    float[] m_CValues = new float[41] 
    { 0f, 0.0009999999f, 0.003800001f, 0.008399993f, 0.01479998f, 0.02269997f, 0.03219997f, 0.04330016f, 0.05580037f, 0.0696006f,
      0.08460086f, 0.1012011f, 0.1190014f, 0.1378018f, 0.1581021f, 0.1794025f, 0.2014028f, 0.2251032f, 0.2490036f, 0.2760002f,
      0.3021967f, 0.3285933f, 0.3600891f, 0.3922848f, 0.4226808f, 0.4524769f, 0.4810731f, 0.5189738f, 0.5706823f, 0.6199905f,
      0.6669983f, 0.7096054f, 0.7499121f, 0.7881184f, 0.8235243f, 0.8573299f, 0.8890352f, 0.9191402f, 0.9473448f, 0.9742493f, 1f };

    /// <summary>
    /// Collects one result line per chance in DetermineCValues; the whole string is rewritten to
    /// the file after each chance, so lines already finished survive an abort.
    /// </summary>
    string m_SaveString = string.Empty;

    void Awake()
    {
        _instance = this;

        // The events are static, so OnDestroy has to remove these handlers or the events keep
        // references to a destroyed manager.
        PersistentPlayerData.OnAboutToSave += SaveToPlayerData;
        PersistentPlayerData.OnJustLoadedSaveGame += LoadFromPlayerData;
    }

    void OnDestroy()
    {
        PersistentPlayerData.OnAboutToSave -= SaveToPlayerData;
        PersistentPlayerData.OnJustLoadedSaveGame -= LoadFromPlayerData;
    }

    /// <summary>
    /// For each chance from 0.025 to 1.0, tries every step from 0.0001 up to just below that chance
    /// and simulates 2,499,999 increment-and-reset rolls. It keeps the steps whose mean run of
    /// misses between hits is within 15% of 1/p - 1, and among those picks the step whose hit rate
    /// is closest to p.
    /// </summary>
    IEnumerator DetermineCValues()
    {
        float _LastTimeCheck = Time.realtimeSinceStartup;

        int _Checks = 2500000;
        float _DroughtViabilityThreshold = 0.15f;

        for (int i = 1; i <= 40; ++i)
        {
            float _BaseChance = i * PRD_BASE_INDEX;
            // Expected misses between hits for independent rolls at this chance: for p = 0.25 this
            // is 1/0.25 - 1 = 3, so a viable step needs a mean drought between 2.55 and 3.45.
            float _IdealDroughtAverage = (1.0f / _BaseChance) - 1.0f;

            float _PracticalClosestC = 0.0f;
            int _MaxDrought = 0;
            int _MaxFlood = 0;

            // Starting at -1000 puts this placeholder far from any chance, so the selection loop
            // below always takes the first viable result.
            float _ClosestAverage = -1000.0f;
            float _ClosestDroughtAverage = -1000.0f;
            float _CurFloodAverage = -1000.0f;

            List<PRDMCTestResult> _ViableList = new List<PRDMCTestResult>();

            for (float j = 0.0001f; j < _BaseChance; j += 0.0001f)
            {
                int _MaxFloodForJ = 0;
                int _MaxDroughtForJ = 0;

                int _CurrentDrought = 0;
                int _CurrentFlood = 0;

                int _CurrentHits = 0;
                float _CurrentProb = 0;

                int _DroughtCumul = 0;
                int _NumDroughts = 0;

                int _FloodCumul = 0;
                int _NumFloods = 0;

                for (int k = 1; k < _Checks; ++k)
                {
                    // Uses real time, so a progress line is logged and a frame is yielded about
                    // every 120 wall-clock seconds whatever the time scale.
                    if (Time.realtimeSinceStartup > _LastTimeCheck + 120.0f)
                    {
                        Debug.Log("I'm still working. Finding C for " + _BaseChance + ", C Progress: " + (int)((j / _BaseChance) * 100.0f) + "%, Check progress: " + (int)(((float)k / (float)_Checks) * 100.0f) + "%");
                        _LastTimeCheck = Time.realtimeSinceStartup;
                        yield return 0;
                    }

                    // Holding P ends the whole search; lines already written to the file remain.
                    if (Input.GetKey(KeyCode.P))
                        yield break;

                    _CurrentProb += j;

                    // The chance builds up by j per roll: with j = 0.01 the third roll in a row
                    // succeeds when the draw is at most 0.03.
                    if (Random.value <= _CurrentProb)
                    {
                        _CurrentHits++;
                        _CurrentFlood++;

                        if (_CurrentDrought > _MaxDroughtForJ)
                            _MaxDroughtForJ = _CurrentDrought;

                        _DroughtCumul += _CurrentDrought;
                        _NumDroughts++;

                        // Reset
                        _CurrentDrought = 0;
                        _CurrentProb = 0;
                    }

                    else
                    {
                        _CurrentDrought++;

                        if (_CurrentFlood > _MaxFloodForJ)
                            _MaxFloodForJ = _CurrentFlood;

                        // Only runs of two or more consecutive hits count toward the flood
                        // average; a single hit followed by a miss is not counted.
                        if (_CurrentFlood > 1)
                        {
                            _FloodCumul += (_CurrentFlood);
                            _NumFloods++;
                        }

                        // Reset
                        _CurrentFlood = 0;
                    }
                }

                float _DroughtAverage = (float)_DroughtCumul / (float)_NumDroughts;
                float _FloodAverage = (float)_FloodCumul / (float)_NumFloods;

                // Is viable? Within 15%
                if (_DroughtAverage / _IdealDroughtAverage < 1.0f + _DroughtViabilityThreshold && _DroughtAverage / _IdealDroughtAverage > 1.0f - _DroughtViabilityThreshold)
                {
                    PRDMCTestResult _TestResult = new PRDMCTestResult();
                    _TestResult.m_C = j;
                    // Hit rate over the whole run, compared later with the target chance.
                    _TestResult.m_Average = (float)_CurrentHits / (float)_Checks;
                    _TestResult.m_MaxDrought = _MaxDroughtForJ;
                    _TestResult.m_MaxFlood = _MaxFloodForJ;
                    _TestResult.m_AverageDrought = _DroughtAverage;
                    _TestResult.m_AverageFlood = _FloodAverage;

                    _ViableList.Add(_TestResult);
                }
            }

            if (_ViableList.Count == 0)
                Debug.LogWarning("No viable entries for Base Chance: " + (_BaseChance * 100.0f).ToString("0.0"));

            foreach (PRDMCTestResult _TestResult in _ViableList)
            {
                // Strict less-than means that of two equally close results the earlier, smaller
                // step is kept.
                if (Mathf.Abs(_TestResult.m_Average - _BaseChance) < Mathf.Abs(_ClosestAverage - _BaseChance))
                {
                    _ClosestAverage = _TestResult.m_Average;
                    _PracticalClosestC = _TestResult.m_C;
                    _MaxDrought = _TestResult.m_MaxDrought;
                    _MaxFlood = _TestResult.m_MaxFlood;
                    _ClosestDroughtAverage = _TestResult.m_AverageDrought;
                    _CurFloodAverage = _TestResult.m_AverageFlood;
                }
            }

            Debug.Log("For Chance: " + (_BaseChance * 100.0f).ToString("0.0") + "%, C = " + _PracticalClosestC + " - with MF:"
                        + _MaxFlood + ", MD:" + _MaxDrought + ", A:" + _ClosestAverage + ", DA: " + _ClosestDroughtAverage + ", FA: " + _CurFloodAverage);
            m_SaveString += "For Chance: " + (_BaseChance * 100.0f).ToString("0.0") + "%, C = " + _PracticalClosestC + " - with MF:"
                        + _MaxFlood + ", MD:" + _MaxDrought + ", A:" + _ClosestAverage + ", DA: " + _ClosestDroughtAverage + ", FA: " + _CurFloodAverage + '\n';

            // Written to C_Values.txt under the persistent data path after every chance, not only
            // at the end.
            EditorStorage.SaveString(Application.persistentDataPath + "/C_Values.txt", m_SaveString);

            yield return 0;
        }
    }
    
    /// <summary>
    /// Re-registering an existing tag with the same chance returns early and keeps its built-up
    /// chance; a new tag or a changed chance resets it to zero and picks the slot again.
    /// </summary>
    public void SetupEntry(string a_Tag, float a_BaseChance)
    {
        if (!m_RegisteredEvents.ContainsKey(a_Tag))
        {
            m_RegisteredEvents[a_Tag] = new PRDMRegistrationData();
        }
        
        else
        {
            if (m_RegisteredEvents[a_Tag].m_BaseChance == a_BaseChance) return;
        }

        m_RegisteredEvents[a_Tag].m_CurrentChance = 0.0f;
        a_BaseChance = Mathf.Min(1.0f, a_BaseChance);
        m_RegisteredEvents[a_Tag].m_BaseChance = a_BaseChance;

        // Now, we need to work out where our CValue index is
        float _Index = ((m_RegisteredEvents[a_Tag].m_BaseChance - 0.000001f) / PRD_BASE_INDEX);
        // Subtracting 0.000001 before taking the ceiling keeps exact multiples in their own slot:
        // 0.05 gives 1.99996, ceiling 2, slot 2, while 0.01 gives 0.39996, ceiling 1, slot 1. A
        // zero or negative chance gives a ceiling of 0 or less and is clamped to slot 0.
        int _IndexIntCeil = Mathf.CeilToInt(_Index);
        int _IndexChoice = Mathf.Max(0, _IndexIntCeil);

        m_RegisteredEvents[a_Tag].m_CValue = m_CValues[_IndexChoice];
        // Chance of the chosen slot, at or above the requested chance; GetPRDMOutcome uses the gap
        // between the two to thin out successes.
        m_RegisteredEvents[a_Tag].m_CValueChance = PRD_BASE_INDEX * _IndexChoice;
    }

    public void RemoveEntry(string a_Tag)
    {
        if (m_RegisteredEvents.ContainsKey(a_Tag))
        {
            m_RegisteredEvents.Remove(a_Tag);
        }
    }

    /// <summary>
    /// Before any poll the float division 0/0 prints NaN as the poll average.
    /// </summary>
    public void DebugEntry(string a_Tag)
    {
        if (!m_RegisteredEvents.ContainsKey(a_Tag))
        {
            Debug.LogWarning("No entry of " + a_Tag + " in the database");
            return;
        }

        Debug.Log("Results for: " + a_Tag + "\nPoll Average: " + (float)m_RegisteredEvents[a_Tag].m_PollSuccesses / (float)m_RegisteredEvents[a_Tag].m_PollCount + " for chance: " + m_RegisteredEvents[a_Tag].m_BaseChance
                    + ". Attempts [" + m_RegisteredEvents[a_Tag].m_PollCount + "], Success [" + m_RegisteredEvents[a_Tag].m_PollSuccesses + "], Current Chance [" + m_RegisteredEvents[a_Tag].m_CurrentChance + "].");
    }

    // JSON Methods
    public string ToJSON()
    {
        // Each tag is first serialised to its own JSON string, so the outer document maps tag
        // names to strings that LoadFromJSON deserialises a second time.
        Dictionary<string, Dictionary<string,string>> d = new Dictionary<string, Dictionary<string, string>>();

        Dictionary<string, string> data = new Dictionary<string, string>();

        foreach (KeyValuePair<string, PRDMRegistrationData> _Pair in m_RegisteredEvents)
        {
            data.Add(_Pair.Key, _Pair.Value.ToJSON());
        }

        d.Add("pseudorandomdistrib", data);

        return JsonHelper.Serialize(d, false);
    }

    public void LoadFromJSON(string a_JSON)
    {
        Dictionary<string, Dictionary<string, string>> d = JsonHelper.Deserialize<Dictionary<string, Dictionary<string, string>>>(a_JSON);
        // Needs the same top-level key that ToJSON writes.
        Dictionary<string, string> json = d["pseudorandomdistrib"];

        foreach (KeyValuePair<string, string> _Pair in json)
        {
            Dictionary<string,float> _Data = JsonHelper.Deserialize<Dictionary<string, float>>(_Pair.Value);
            PRDMRegistrationData _Registrar = new PRDMRegistrationData();

            _Registrar.m_BaseChance = _Data["basechance"];
            _Registrar.m_CurrentChance = _Data["currchance"];

            // Clamped before the slot lookup, so a saved chance above 1 cannot index past slot 40.
            _Registrar.m_BaseChance = Mathf.Min(_Registrar.m_BaseChance, 1.0f);

            // Now, we need to work out where our CValue index is
            float _Index = ((_Registrar.m_BaseChance - 0.000001f) / PRD_BASE_INDEX);
            int _IndexIntCeil = Mathf.CeilToInt(_Index);
            int _IndexChoice = Mathf.Max(0, _IndexIntCeil);

            _Registrar.m_CValue = m_CValues[_IndexChoice];
            _Registrar.m_CValueChance = PRD_BASE_INDEX * _IndexChoice;

            _Registrar.m_PollCount = 0;
            _Registrar.m_PollSuccesses = 0;

            // Tags already registered before the load keep their live state; saved values only
            // fill in tags that are not present yet.
            if (!m_RegisteredEvents.ContainsKey(_Pair.Key))
                m_RegisteredEvents.Add(_Pair.Key, _Registrar);
        }
    }

    // Player Data Callbacks
    public void SaveToPlayerData(PlayerData a_Data)
    {
        // Key shared with LoadFromPlayerData.
        a_Data.AddToSaveDict("PseudoRandomData", ToJSON());
    }

    public void LoadFromPlayerData(Dictionary<string, string> a_Deserialized)
    {
        if (a_Deserialized.ContainsKey("PseudoRandomData"))
        {
            LoadFromJSON(a_Deserialized["PseudoRandomData"]);
        }
    }

    public bool TagExists(string a_Tag)
    {
        return m_RegisteredEvents.ContainsKey(a_Tag);
    }

    /// <summary>
    /// Returns the stored object itself, so changes a caller makes to it alter the live entry;
    /// unknown tags give null.
    /// </summary>
    public PRDMRegistrationData GetTagDetails(string a_Tag)
    {
        if (TagExists(a_Tag))
        {
            return m_RegisteredEvents[a_Tag];
        }

        return null;
    }

    /// <summary>
    /// Checks the tag first, because GetPRDMOutcome indexes the dictionary directly and throws
    /// KeyNotFoundException for an unknown tag.
    /// </summary>
    public bool GetEventOutcome(string a_Tag)
    {
        if (!m_RegisteredEvents.ContainsKey(a_Tag))
        {
            Debug.LogWarning("No entry of " + a_Tag + " in the database");
            return false;
        }

        return GetPRDMOutcome(a_Tag);
    }

    public bool GetPRDMOutcome(string a_Tag)
    {
        m_RegisteredEvents[a_Tag].m_PollCount++;

        // The step is added before the draw, so the first roll after a reset already has chance
        // m_CValue.
        m_RegisteredEvents[a_Tag].m_CurrentChance += m_RegisteredEvents[a_Tag].m_CValue;

        if (Random.value <= m_RegisteredEvents[a_Tag].m_CurrentChance)
        {
            m_RegisteredEvents[a_Tag].m_CurrentChance = 0.0f;
            m_RegisteredEvents[a_Tag].m_PollSuccesses++;

            // When the requested chance is below its slot's chance, a success is kept only with
            // probability base/slot: a base of 0.01 in slot 1 (0.025) keeps 40% of successes. The
            // built-up chance has already been reset in either case.
            if (m_RegisteredEvents[a_Tag].m_BaseChance < m_RegisteredEvents[a_Tag].m_CValueChance && !Mathf.Approximately(m_RegisteredEvents[a_Tag].m_BaseChance, m_RegisteredEvents[a_Tag].m_CValueChance))
            {
                float _Ratio = m_RegisteredEvents[a_Tag].m_BaseChance / m_RegisteredEvents[a_Tag].m_CValueChance;
                float _RNG = Random.value;
                if (_RNG > _Ratio) return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Result of simulating one candidate step in DetermineCValues.
    /// </summary>
    class PRDMCTestResult
    {
        public float m_Average;
        public float m_C;
        public int m_MaxDrought;
        public int m_MaxFlood;

        public float m_AverageDrought;
        public float m_AverageFlood;
    }
}
