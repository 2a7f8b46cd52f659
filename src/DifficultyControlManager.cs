/*
 * Picks spawn waves whose difficulty range contains a requested value, and builds a difficulty
 * curve for the current quest. InitialiseSpawnWaves stores the list that GetRandomSpawnWave
 * filters. InitialiseRandomCurve picks a database curve by the static m_LastClickedTier, rescales
 * each key by the spawn archetype and the player's starting level, and stores the result in
 * m_Curve. GetDifficultyFromCurve samples m_Curve as it was last assigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DifficultyControlManager : MonoBehaviour
{
    /// <summary>
    /// Base of the archetype factor: each archetype step above 3 multiplies keys by 1.25 and each
    /// step below divides by it, so archetype value 5 gives 1.25^2 = 1.5625.
    /// </summary>
    public float m_DifficultyTierModifier = 1.25f;
    /// <summary>
    /// Base of the level factor, raised to -(40 - min(level, 40)) * 0.33; at level 10 that is
    /// 1.05^-9.9 ≈ 0.617, and at level 40 or above it is 1.
    /// </summary>
    public float m_DifficultyScalingModifier = 1.05f;
    public AnimationCurve m_Curve;

    private int m_ChosenCurve;

    /// <summary>
    /// Static and shared by every instance; InitialiseRandomCurve reads it to choose the curve tag,
    /// so it has to be set before that call.
    /// </summary>
    static public QuestTier m_LastClickedTier;

    private List<DatabaseUnitSpawnWave> m_SpawnWaves = new List<DatabaseUnitSpawnWave>();

    public DatabaseUnitSpawnWave GetRandomSpawnWave(float a_Difficulty)
    {
        List<DatabaseUnitSpawnWave> potentialWaves = new List<DatabaseUnitSpawnWave>();

        // Both bounds are inclusive, so a wave matches when min <= difficulty <= max.
        foreach (DatabaseUnitSpawnWave wave in m_SpawnWaves)
        {
            if (a_Difficulty >= wave.GetDifficultyMin() && a_Difficulty <= wave.GetDifficultyMax())
            {
                potentialWaves.Add(wave);
            }
        }

        if(potentialWaves.Count > 0)
        {
            // A new DatabaseUnitSpawnWave is built from the picked entry instead of returning the
            // stored entry itself.
            DatabaseUnitSpawnWave wavePick = new DatabaseUnitSpawnWave(potentialWaves[PRNG.Range(0, potentialWaves.Count)]);

            return wavePick;
        }
        else
        {
            Debug.LogError("DifficultyControlManager::GetRandomSpawnWave() - could not find any spawn waves for difficulty [ " + a_Difficulty + " ]: try adding more waves");
            // Callers get null when no wave covers the difficulty and must handle it.
            return null;
        }
    }
    public void InitialiseSpawnWaves(List<DatabaseUnitSpawnWave> a_SpawnWaves)
    {
        // Keeps the caller's list reference; later changes to that list show up here.
        m_SpawnWaves = a_SpawnWaves;
    }

    public void InitialiseRandomCurve(SpawnArchetype a_Difficulty)
    {
        // With no curves in the database the method does nothing, and m_Curve keeps its previous
        // value.
        if(DatabaseManagerSpiritAnimals.m_DatabaseData.m_DifficultyCurves.Count > 0)
        {
            int randomCurveIndex = -1;
            string whichTier;
            // Any tier not listed, such as Tier2, gets the default tag; if no curve carries it,
            // the random fallback below is used.
            switch (m_LastClickedTier)
            {
                case QuestTier.Tier1:
                    whichTier = "tier0";
                    break;
                case QuestTier.Tier3:
                    whichTier = "tier1";
                    break;
                case QuestTier.Tier4:
                    whichTier = "tier2";
                    break;
                case QuestTier.Tier5:
                    whichTier = "tier3";
                    break;
                default:
                    whichTier = "fail case";
                    break;
            }
            // The first curve whose m_IDTag equals the tag wins.
            for (int it = 0; it < DatabaseManagerSpiritAnimals.m_DatabaseData.m_DifficultyCurves.Count; it++)
            {
                if (DatabaseManagerSpiritAnimals.m_DatabaseData.m_DifficultyCurves[it].m_IDTag == whichTier)
                {
                    randomCurveIndex = it;
                    break;
                }
            }

            if (randomCurveIndex == -1)
            {
                // The integer Random.Range excludes its maximum, so any curve index can be picked.
                randomCurveIndex = UnityEngine.Random.Range(0, DatabaseManagerSpiritAnimals.m_DatabaseData.m_DifficultyCurves.Count);
                Debug.LogError(">>> QUEST TIER DIFFICULTY CURVE INITIALISATION FAILED #whoah #wow");
            }

            DatabaseDifficultyCurve chosenCurve = DatabaseManagerSpiritAnimals.m_DatabaseData.m_DifficultyCurves[randomCurveIndex];
            AnimationCurve originalAnimationCurve = new AnimationCurve(chosenCurve.GetKeyFrames().ToArray());

            AnimationCurve newAnimationCurve = new AnimationCurve();
            for (int keyIt = 0; keyIt < originalAnimationCurve.keys.Length; keyIt++)
            {
                float currentTime = originalAnimationCurve.keys[keyIt].time;

                float difficultyTierPower = Mathf.Pow(m_DifficultyTierModifier, (int)a_Difficulty - 3);
                int playerLevel = QuestManager.m_Instance.GetPlayerLevelInitial();
                int playerLevelAgainstHardCap = Mathf.Min(playerLevel, 40);
                float pow = Mathf.Pow(m_DifficultyScalingModifier, (40 - playerLevelAgainstHardCap) * 0.33f * (-1.0f));
                // Example: a key value of 0.5, archetype 5 and level 10 give 0.5 * 1.5625 * 0.617
                // ≈ 0.482; Clamp01 keeps the result in [0, 1].
                float newDifficulty = Mathf.Clamp01(originalAnimationCurve.keys[keyIt].value * difficultyTierPower * pow);

                // Only time and value are carried over, so the new keys have zero tangents instead
                // of the original ones.
                newAnimationCurve.AddKey(new Keyframe(currentTime, newDifficulty));
            }

            m_Curve = newAnimationCurve;
        }
    }

    public float GetDifficultyFromCurve(float a_LevelProgression)
    {
        return m_Curve.Evaluate(a_LevelProgression);
    }
}
