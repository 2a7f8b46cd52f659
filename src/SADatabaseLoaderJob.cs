/*
 * Three jobs load SpiritAnimalsDatabaseData from JSON split files in m_FileLoadFolder and copy the
 * result into a caller-supplied m_DatabaseData: the whole set, one numbered piece of part one, or
 * part two. The caller fills the public fields before the job runs. ThreadFunction does the load
 * and then the copy. A failure is reported only through Debug.LogError, so the caller sees no
 * exception, and m_DatabaseData is left untouched if the load throws before the copy.
 */
using System;
using UnityEngine;
using System.Threading;
using SpiritAnimals;
using AssetBundles;

public class SADatabaseLoaderJob : ThreadedJob
{
    /// <summary>
    /// Target that receives the loaded data through CopyData. It must be non-null; otherwise the
    /// copy throws, and the catch below logs that with the missing-data message.
    /// </summary>
    public SpiritAnimalsDatabaseData m_DatabaseData;
    public string m_FileLoadFolder;

    protected override void ThreadFunction()
    {
        Debug.Log("Starting SADatabaseLoeaderJob Thread Function...");

        try {
            try {
                SpiritAnimalsDatabaseData newData = SpiritAnimalsDatabaseData.LoadFromJsonSplitFiles(m_FileLoadFolder, false);
                m_DatabaseData.CopyData(newData);
            }
            catch( Exception ex ) {
                // Any failure in loading or copying lands here. The message names the folder, so
                // the missing path can be found in the log.
                Debug.LogError("Error - trying to load web player database from [" + m_FileLoadFolder + "], but data does not exist! Error: " + ex);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading databases from disk. Error was: " + e);
        }

        Debug.Log("Finishing SADatabaseLoeaderJob Thread Function...");
    }

    protected override void OnFinished()
    {

    }
};

public class SADatabaseLoaderJobPart1 : ThreadedJob
{
    public SpiritAnimalsDatabaseData m_DatabaseData;
    public string m_FileLoadFolder;
    /// <summary>
    /// Which piece of part one to load and how many pieces it is split into. Both pass unchanged to
    /// LoadFromJsonSplitFilesPart1SplitUp, so this job applies no range check of its own.
    /// </summary>
    public int m_ThisPartNumber;
    public int m_NumParts;

    protected override void ThreadFunction()
    {
        Debug.Log("Starting SADatabaseLoeaderJob Thread Function...");

        try
        {
            try
            {
                SpiritAnimalsDatabaseData newData = SpiritAnimalsDatabaseData.LoadFromJsonSplitFilesPart1SplitUp(m_FileLoadFolder, false, m_ThisPartNumber, m_NumParts);
                m_DatabaseData.CopyDataPart1(newData);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error - trying to load web player database from [" + m_FileLoadFolder + "], but data does not exist! Error: " + ex);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading databases from disk. Error was: " + e);
        }

        Debug.Log("Finishing SADatabaseLoeaderJob Thread Function...");
    }

    protected override void OnFinished()
    {

    }
};


public class SADatabaseLoaderJobPart2 : ThreadedJob
{
    public SpiritAnimalsDatabaseData m_DatabaseData;
    public string m_FileLoadFolder;

    protected override void ThreadFunction()
    {
        Debug.Log("Starting SADatabaseLoeaderJob Thread Function...");

        try {
            try {
                SpiritAnimalsDatabaseData newData = SpiritAnimalsDatabaseData.LoadFromJsonSplitFilesPart2(m_FileLoadFolder, false);
                m_DatabaseData.CopyDataPart2(newData);
            }
            catch( Exception ex ) {
                Debug.LogError("Error - trying to load web player database from [" + m_FileLoadFolder + "], but data does not exist! Error: " + ex);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading databases from disk. Error was: " + e);
        }

        Debug.Log("Finishing SADatabaseLoeaderJob Thread Function...");
    }

    protected override void OnFinished()
    {

    }
};
