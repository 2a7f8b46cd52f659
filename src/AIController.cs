using UnityEngine;

/// <summary>
/// This class is used to keep track of key data used in accessing/despawning/spawning bots in the object pools (via EnemyManager)
/// </summary>
public class AIController : InputController 
{
	/// <summary>
	/// The unit tag: this should be the same as the GameObjectPool tag the AI is pulled out of
	/// </summary>
    private string m_UnitTag;
    private AIManager m_AIManager;

	/// <summary>
	/// Must match the EnemyManager pool key, since despawn and lookup are keyed by this tag.
	/// </summary>
	private int m_TileIndex; // this isn't used currently - it would be to remove the enemy AI from its GameObjectPool when a tile is destroyed
    public string GetUnitTag() { return m_UnitTag; }
	public int GetTileIndex() { return m_TileIndex; }
	public AIManager GetAIManager() { return m_AIManager; }
    
    public void SetUnitTag( string a_Tag) { m_UnitTag = a_Tag; }
	public void SetTileIndex( int a_Index) { m_TileIndex = a_Index; }

    void Awake()
    {
    	// Calls the base Awake explicitly, because this Awake hides the InputController one.
    	base.Awake();
        // Null when no AIManager is attached; DeactivateAI then does nothing.
        m_AIManager = GetComponent<AIManager>();
    }

    /// <summary>
    /// Deactivates the game object and sets the AI as inactive
    /// </summary>
    public void DeactivateAI()
    {
        if (m_AIManager != null)
        {
            m_AIManager.DisableAI();
        }
    }
}
