/// <summary>
/// Helper class that contains a Tile and its parent
/// </summary>
public class TileNode
{
    /// <summary>
    /// Tile type
    /// </summary>
    public Tile_2 m_CurrentTile;

    /// <summary>
    /// Parent of the current tile
    /// </summary>
    public TileNode m_PrevTile;

    public TileNode(Tile_2 currentTile, TileNode prevTile)
    {
        m_CurrentTile = currentTile;
        m_PrevTile = prevTile;
    }
}
