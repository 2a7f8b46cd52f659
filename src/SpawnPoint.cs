using UnityEngine;

// SpawnLayer enum that defines which type(s) of object the spawner will spawn
// This is a bitmask, which means individual values double relative to the last
// (i.e. 1, 2, 4, 8 for first 4 bits)
// This allows them to be added together, within the dropdown single selection and added in editor
[System.Flags]
public enum SpawnLayer
{
    /// <summary>
    /// Values are single bits so a spawn point can carry several layers; None means it spawns
    /// nothing.
    /// </summary>
    None                = 0,
    Boss                = 1 << 0,  // 1
    MiniBoss            = 1 << 1,  // 2
    Enemy               = 1 << 2,  // 4
    CollectableNatural  = 1 << 3,  // 8
    CollectableUnnatural= 1 << 4,  // 16
    Chest               = 1 << 5,  // 32
    QuestSpecial        = 1 << 6,  // 64
    QuestInteractive    = 1 << 7,  // 128
    FlavourObject       = 1 << 8,  // 256
    Transition          = 1 << 9,  // 512
    GenericTrigger      = 1 << 10, // 1024
    PassiveTrigger      = 1 << 11  // 2048
}

public class SpawnPoint : MonoBehaviour 
{
    public SpawnLayer m_SpawnLayer;

    private Transform m_Transform;
    public float m_Difficulty;
    public float m_Radius = 2.0f;

    // Return the transform of which the spawner consists.
    public Transform GetTransform()
    {
        // Null until Awake has cached the transform.
        return m_Transform;
    }

    // Returns whether all flags of the given layer are set
    private bool IsLayerActive(SpawnLayer spawnLayerToCheck)
    {
        // With a multi-bit argument this is true only when every bit is set, and with None it is
        // always true.
        return (m_SpawnLayer & spawnLayerToCheck) == spawnLayerToCheck;
    }
    // Sets the state of a given spawn layer
    private void SetLayerActive(SpawnLayer spawnLayerToSet, bool valueToSet)
    {
        // Grab the current state
        bool currentLayerValue = IsLayerActive(spawnLayerToSet);

        // If we're setting to true and that's not the current value, add the flag
        if (valueToSet && !currentLayerValue)
        {
            // Bitwise OR to add flag
            m_SpawnLayer |= spawnLayerToSet;
        }
        // If we're setting to false and that's not the current value, remove the flag
        else if (!valueToSet && currentLayerValue)
        {
            // Bitwise AND the layers with the inverted flag to turn the flag off
            m_SpawnLayer &= ~spawnLayerToSet;
        }
    }
    #region Bool getter/setters for individual layer checks and controls
    public bool IsBossSpawn
    {
        get { return IsLayerActive(SpawnLayer.Boss); }
        set { SetLayerActive(SpawnLayer.Boss, value); }
    }

    public bool IsMiniBossSpawn
    {
        get { return IsLayerActive(SpawnLayer.MiniBoss); }
        set { SetLayerActive(SpawnLayer.MiniBoss, value); }
    }

    public bool IsEnemySpawn
    {
        get { return IsLayerActive(SpawnLayer.Enemy); }
        set { SetLayerActive(SpawnLayer.Enemy, value); }
    }

    public bool IsCollectableNaturalSpawn
    {
        get { return IsLayerActive(SpawnLayer.CollectableNatural); }
        set { SetLayerActive(SpawnLayer.CollectableNatural, value); }
    }

    public bool IsCollectableUnnaturalSpawn
    {
        get { return IsLayerActive(SpawnLayer.CollectableUnnatural); }
        set { SetLayerActive(SpawnLayer.CollectableUnnatural, value); }
    }

    public bool IsChestSpawn
    {
        get { return IsLayerActive(SpawnLayer.Chest); }
        set { SetLayerActive(SpawnLayer.Chest, value); }
    }

    public bool IsQuestSpecialSpawn
    {
        get { return IsLayerActive(SpawnLayer.QuestSpecial); }
        set { SetLayerActive(SpawnLayer.QuestSpecial, value); }
    }

    public bool IsQuestInteractiveSpawn
    {
        get { return IsLayerActive(SpawnLayer.QuestInteractive); }
        set { SetLayerActive(SpawnLayer.QuestInteractive, value); }
    }

    public bool IsFlavourObjectSpawn
    {
        get { return IsLayerActive(SpawnLayer.FlavourObject); }
        set { SetLayerActive(SpawnLayer.FlavourObject, value); }
    }

    public bool IsTransitionSpawn
    {
        get { return IsLayerActive(SpawnLayer.Transition); }
        set { SetLayerActive(SpawnLayer.Transition, value); }
    }

    public bool IsGenericTriggerSpawn
    {
        get { return IsLayerActive(SpawnLayer.GenericTrigger); }
        set { SetLayerActive(SpawnLayer.GenericTrigger, value); }
    }

    public bool IsPassiveTriggerSpawn
    {
        get { return IsLayerActive(SpawnLayer.PassiveTrigger); }
        set { SetLayerActive(SpawnLayer.PassiveTrigger, value); }
    }
    #endregion

    // Return area that the spawner activates objects within
    public float GetRadius ()
    {
        return m_Radius;
    }

    public float GetDifficulty()
    {
        return m_Difficulty;
    }

    // Use this for initialization
    private void Awake () 
    {
        // Cache our Transform component
        m_Transform = transform;
    }

    // Gizmo
    private void OnDrawGizmos() {     
        // Draws in the editor for every spawn point, selected or not, sized by the activation
        // radius.
        Gizmos.DrawSphere(transform.position, m_Radius);
    }
}
