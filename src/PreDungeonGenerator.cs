/*
 * Turns the generator's WorkingTile layout into Tile_2 tiles and picks a database tile piece for
 * each one. GenerateDungeon runs Generate, wraps each result, and indexes the tiles by grid
 * position. With the spirit-animals database open, it then calls GetAppropriateTilePiece for every
 * tile in array order, so each tile is matched against a neighbour whose piece was chosen earlier.
 * The results go into static fields shared by all instances, and only a successful generation
 * replaces the tile array.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hijacking the generation script and repurposing it to handle spawning tiles.
/// You can even see the remnants of generation in the start and finish code...
/// </summary>
public class PreDungeonGenerator : MonoBehaviour
{
    public DungeonLevelGenerator_2 m_Generator;
    /// <summary>
    /// These are static, so other code can read the last generated dungeon without holding a
    /// reference to this component.
    /// </summary>
    public static Tile_2[] m_Tiles;
    public static int m_XSize;
    public static int m_YSize;
    public static int m_DungeonLength;

    private Dictionary<DungeonStructure, string> m_LastUsedTileTagForStructure = new Dictionary<DungeonStructure, string>();
    private Dictionary<TilePoint, Tile_2> m_TilePosDictionary = new Dictionary<TilePoint, Tile_2>();
    private string m_TileSetString;
    private bool m_LowerEndDevice = false;

    public void GenerateDungeon(int a_MinLength, int a_MaxLength, int a_NumDeadEnds, string a_TileSetString)
    {
        m_TileSetString = a_TileSetString;
        // Fresh maps on each call keep tags and positions from an earlier dungeon out of this one.
        m_LastUsedTileTagForStructure = new Dictionary<DungeonStructure,string>();
        m_TilePosDictionary = new Dictionary<TilePoint, Tile_2>();

        // Generate takes the maximum length first, then the minimum.
        WorkingTile[] workingTiles = m_Generator.Generate(a_MaxLength, a_MinLength, a_NumDeadEnds, out m_XSize, out m_YSize, out m_DungeonLength);
        if (workingTiles == null)
        {
            Debug.LogError("Wuh oh. Generation failed!");
            // After a failure, m_Tiles still holds the previous dungeon, while Generate has set
            // the sizes and length to -1.
            return;
        }

        m_Tiles = new Tile_2[workingTiles.Length];

        for (int i = 0; i < m_Tiles.Length; i++)
        {
            m_Tiles[i] = new Tile_2(workingTiles[i], null);

            // When two tiles share a position, the first one stays in the map.
            if (m_TilePosDictionary.ContainsKey(m_Tiles[i].m_TilePos) == false)
            {
                m_TilePosDictionary.Add(m_Tiles[i].m_TilePos, m_Tiles[i]);
            }
        }

        bool WeOpenedTheDatabase = false;

        // Opens the database only when it is closed, and closes it afterwards only if this call
        // opened it, so an already open connection is left as it was.
        if (DatabaseManagerSpiritAnimals.IsDatabaseOpen() == false)
        {
            DatabaseManagerSpiritAnimals.OpenDatabase();
            WeOpenedTheDatabase = true;
        }
        for (int i = 0; i < m_Tiles.Length; i++)
        {
            // We find the ones we know, then we find the new ones.
            if (m_Tiles[i].TileType == DungeonStructure.DEAD_END)
            {
                // A dead end is matched to its first neighbour in direction order. In the order
                // Generate returns, dead ends follow the whole main path, so a main-path neighbour
                // already has its piece.
                GetAppropriateTilePiece(GetNeighboursForTile(m_Tiles[i])[0], m_Tiles[i], m_Tiles[i].m_EnterDir);
            }
            else if (i == 0)
            {
                // The start tile is matched with no predecessor; with a null previous tile, the
                // direction is not used for the side lookup.
                GetAppropriateTilePiece(null, m_Tiles[i], DungeonDirection.COUNT);
            }
            else
            {
                // Main-path tiles are matched to the tile before them, through the direction they
                // were entered by.
                GetAppropriateTilePiece(m_Tiles[i - 1], m_Tiles[i], m_Tiles[i].m_EnterDir);
            }
        }

        if (WeOpenedTheDatabase == true)
        {
            DatabaseManagerSpiritAnimals.CloseDatabase();
        }
    }

    private void GetAppropriateTilePiece(Tile_2 a_PreviousTile, Tile_2 a_ThisTile, DungeonDirection a_PrevDirToThis, bool a_SecondTry = false)
    {
        DungeonDirection prevSide = DungeonDirection.ERROR;
        DungeonDirection thisSide = DungeonDirection.ERROR;

        if (a_PreviousTile != null)
        {
            // Both sides are converted into each tile's unrotated frame, so the database is
            // queried with sides as they are on unrotated pieces. Travelling RIGHT from a tile
            // rotated CW gives a prevSide of UP. The opposite direction, LEFT, into an unrotated
            // tile gives a thisSide of LEFT.
            prevSide = DungeonLevelGenerator_2.GetOriginalDirection(a_PrevDirToThis, a_PreviousTile.DungeonRotation);
            thisSide = DungeonLevelGenerator_2.GetOriginalDirection(DungeonLevelGenerator_2.InvertDir(a_PrevDirToThis), a_ThisTile.DungeonRotation);
        }

        SpiritAnimalsDatabaseData database = DatabaseManagerSpiritAnimals.m_DatabaseData;

        List<DatabaseTile> tiles = null;

        if (a_PreviousTile != null)
        {
            tiles = database.GetAllValidConnectionsToDatabaseTile(database.GetDatabaseTile(a_PreviousTile.TileDBTag),
                                                                        prevSide, a_ThisTile.TileType, thisSide,
                                                                        m_TileSetString);
        }
        else //Will return all valid connections of a start tile
        {
            // With no previous tile, both sides stay ERROR.
            tiles = database.GetAllValidConnectionsToDatabaseTile(null, prevSide, a_ThisTile.TileType, thisSide,
                                                                        m_TileSetString);

        }

        List<string> possibleTags = new List<string>();
        for (int i = 0; i < tiles.Count; i++)
        {
            // In lower-end mode, only pieces flagged as required are kept.
            if (m_LowerEndDevice &&
                tiles[i].GetRequiredPiece() == false)
            {
                continue; //to the next item in the loop.
            }
            possibleTags.Add(tiles[i].GetTileTag());
        }

        bool UsingTyping = database.GetDatabaseTileSet(m_TileSetString).GetUsesTyping();

        if (possibleTags.Count == 0)
        {
            // A corner or a straight (whose rotation is one of two at random) with no match is
            // tried once more with its rotation turned half way; the flag stops endless recursion.
            if ((a_ThisTile.TileType == DungeonStructure.CORNER || a_ThisTile.TileType == DungeonStructure.STRAIGHT)
                && a_SecondTry == false)
            {
                a_ThisTile.DungeonRotation = DungeonLevelGenerator_2.GetInverseRotation(a_ThisTile.DungeonRotation);
                GetAppropriateTilePiece(a_PreviousTile, a_ThisTile, a_PrevDirToThis, true);
                return;
            }
            Debug.LogWarning("No tile connections for Tile: " + a_ThisTile.TileType + "'s (" + a_ThisTile.DungeonRotation + ") " + thisSide + " side from " +
                                a_PreviousTile.TileType + "'s (" + a_PreviousTile.TileSceneTag + ", " +
                                a_PreviousTile.DungeonRotation + ") " + prevSide + " side. Direction of Travel: " +
                                a_PrevDirToThis);
            Debug.LogError("Check that your tileset has enough pieces, with regards to whether it uses the Cliff Typing System or not.");
        }

        string tileTag = possibleTags[PRNG.Range(0, possibleTags.Count)];
        string sceneTag = database.GetDatabaseTile(tileTag).GetSceneName();

        m_LastUsedTileTagForStructure[a_ThisTile.TileType] = tileTag;
        // The next tile's lookup reads this TileDBTag to fetch its previous piece from the
        // database.
        a_ThisTile.TileDBTag = tileTag;
        a_ThisTile.TileSceneTag = sceneTag;

    }

    public Tile_2[] GetNeighboursForTile(Tile_2 a_Tile)
    {
        List<Tile_2> returnArray = new List<Tile_2>();

        // Checks the first four DungeonDirection values in enum order and keeps only neighbours
        // present in the position map, so the array can be shorter than the number of flagged
        // sides.
        for (int i = 0; i < 4; i++)
        {
            if (a_Tile.HasNeighbourAt((DungeonDirection)i))
            {

                TilePoint tempPos = DungeonLevelGenerator_2.AddDirToPos(a_Tile.m_TilePos, (DungeonDirection)i);
                if (GetTile(tempPos) != null)
                {
                    returnArray.Add(GetTile(tempPos));
                }

            }
        }

        return returnArray.ToArray();
    }

    public Tile_2 GetTile(TilePoint a_TilePos)
    {
        // Returns null for a position with no tile instead of throwing.
        if (m_TilePosDictionary.ContainsKey(a_TilePos) == false)
        {
            return null;
        }
        return m_TilePosDictionary[a_TilePos];
    }

    
}
