/*
 * Builds a dungeon layout on a grid as a random walk of WorkingTile steps, then branches dead ends
 * off that walk and shifts every position so that none is negative. Generate drives the walk: it
 * asks the last tile for a successor and drops one tile whenever no successor can be made. The
 * list m_Tiles and the position map m_TileDictionary are kept in step through AddTileToArray and
 * queried through HasTileAtPos. When too few dead ends can be placed, Generate calls itself again,
 * and the start time kept across those calls bounds all the retries together. The static helpers
 * do the direction arithmetic: turning a facing by an action, stepping a position one cell, and
 * rotating or un-rotating a direction by a tile rotation.
 */
using UnityEngine;
using System.Collections.Generic;

// The generator class, which contains all the necessary functions for a complete generation.
public class DungeonLevelGenerator_2 : MonoBehaviour
{
    /// <summary>
    /// Tuning values that are not read inside this class; each WorkingTile is constructed with a
    /// reference to this generator.
    /// </summary>
    public bool m_DisableTurningBack;
    public float m_ForwardFavour = 0.5f;
    public int m_MaxStraightString = 3;
    public int m_MaxCornerString = 3;

    private float[] m_Rotations = new float[] { 0.0f, 90.0f, 180.0f, 270.0f };

    /// <summary>
    /// Maps each grid position to its tile, so an occupancy check is a key lookup. It is emptied
    /// and refilled after the final shift because its keys are positions.
    /// </summary>
    private Dictionary<TilePoint, WorkingTile> m_TileDictionary = new Dictionary<TilePoint, WorkingTile>();
    /// <summary>
    /// Tiles in creation order: the main path from start to finish first, then any dead ends
    /// appended after it.
    /// </summary>
    private List<WorkingTile> m_Tiles = new List<WorkingTile>();

    /// <summary>
    /// Seconds of real time, counted from m_StartTime. Past this, a failed dead-end placement
    /// returns null instead of regenerating.
    /// </summary>
    private float m_TimeOut = 15f;
    private float m_StartTime = 0;
    /// <summary>
    /// True from the first call of Generate until it returns a result or gives up. Recursive
    /// retries therefore keep the first start time and share one time budget.
    /// </summary>
    private bool m_IsGenerating = false;
   
    private void Awake()
    {
        // The generator stays active only in the dungeon and quick-nav scenes or in a courtyard
        // scene; anywhere else the whole object is switched off.
        if (JALVIBEXApplication.loadedLevelName != "scGameLevel_Dungeon" &&
            JALVIBEXApplication.loadedLevelName != "scQuickNavWindow" &&
            Helper.InCourtyardScene() == false)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// This function is the main workhorse in terms of generation. It uses the  other classes to get
    /// a nicely generated maze, and it returns the array of nicely ordered tiles as output.
    /// </summary>
    public WorkingTile[] Generate(int a_MaxSize, int a_MinSize, int a_RequiredDeadEnds, out int a_XSize, out int a_YSize, out int a_DungeonLength)
    {
        if (!m_IsGenerating)
        {
            m_StartTime = Time.realtimeSinceStartup;
            m_IsGenerating = true;
        }

        // Both collections are reset on every call, including each recursive retry, so a retry
        // starts from an empty grid.
        m_TileDictionary.Clear();
        m_Tiles.Clear();

        int currentCount = 0;
        // Index of the last walked tile; the walk stops when currentCount reaches it. A closing
        // step may add one more tile, so the main path holds desiredLength plus one or two tiles.
        int desiredLength = PRNG.Range(a_MinSize - 1, a_MaxSize);

        // These are what we need to check if we're doing to make too many straights/corners in one go. We don't bother with
        // forward check because it's built into the functions.
        int currentStraightString = 0;
        // Length of the current run of turns. Together with currentStraightString it is passed to
        // CreateNextTile on every step.
        int currentCornerString = 0;

        // Create the first tile in the array. Note that it is at (0, 0) - The lowest value we want to deal with.
        WorkingTile tile = new WorkingTile(this, DungeonDirection.UP, DungeonAction.FORWARD, new TilePoint(0, 0), 0);
        // The first tile faces UP with a FORWARD action at (0, 0) and distance 0. Later tiles may
        // take negative coordinates, which the shift near the end removes.
        AddTileToArray(tile);

        Debug.LogWarning("Started Generation - Desired Dungeon Length: " + (desiredLength + 1).ToString());

        // This only warns. With a minimum of 10 and 4 required dead ends, 8 is below 10, so the
        // warning is logged.
        if (a_MinSize - 2 < a_RequiredDeadEnds * 2.5f)
        {
            Debug.LogWarning("Warning: Generation may need to be repeated a few times due to a low Dungeon Length : Required Dead Ends ratio. Length = " + a_MinSize + ", required dead ends = " + a_RequiredDeadEnds + ".");
        }

        do
        {
            // While the walk runs, currentCount is the index of the last tile in the list, and
            // that tile proposes its successor.
            WorkingTile newTile = m_Tiles[currentCount].CreateNextTile(currentStraightString, currentCornerString);

            if (newTile != null)
            {
                // AddTileToArray would throw on a duplicate dictionary key, so an occupied
                // position is logged instead of added.
                if (HasTileAtPos(newTile.m_TilePos) == false)
                {
                    AddTileToArray(newTile);
                }
                else
                {
                    Debug.LogWarning("Critical Error in Generation - Two tiles trying to co-exist in same position.");
                    // Dumps the whole path to the log for diagnosis.
                    foreach (var maze in m_Tiles)
                    {
                        Debug.Log("Tile: X: " + maze.m_TilePos.x + ", Z: " + maze.m_TilePos.z + ", Action: " + maze.m_ActionTaken.ToString());
                    }

                    Debug.LogWarning("Error Tile: X: " + newTile.m_TilePos.x + ", Z: " + newTile.m_TilePos.z + ", Action: " + newTile.m_ActionTaken.ToString());
                }
            }
            else // We hit a dead end, so delete the last tile we made and then go back up to the beginning of the loop to test again.
            {
                // Backtracking drops the tile that could not continue, so its predecessor is asked
                // again on the next pass. The processed counter shared on WorkingTile is wound
                // back by one to match.
                m_Tiles.RemoveAt(m_Tiles.Count - 1);
                currentCount--;
                WorkingTile.m_TilesProcessed--;

                // Figure out our string length so we can avoid corner/straight strings
                int tempStraightString = 0;
                int tempCornerString = 0;
                bool cornerUncounted = true;
                bool straightUncounted = true;

                // Scans back from the new end and counts only the trailing run: straights until
                // the first turn, or turns until the first straight. For the actions FORWARD,
                // TURN_LEFT, FORWARD, FORWARD the scan gives 2 straights and 0 corners.
                for (int i = m_Tiles.Count - 1; i > -1; i--)
                {
                    if (m_Tiles[i].m_ThisAction == DungeonAction.FORWARD)
                    {
                        if (straightUncounted)
                        {
                            tempStraightString++;
                        }
                        cornerUncounted = false;
                    }
                    else
                    {
                        if (cornerUncounted)
                        {
                            tempCornerString++;
                        }
                        straightUncounted = false;
                    }
                }
                currentCornerString = tempCornerString;
                currentStraightString = tempStraightString;
                // Skips the counter update below, because currentCount already points at the new
                // last tile.
                continue;
            }

            // Time to get the next tile ready
            
            currentCount++;
            // Extends the run that the new tile belongs to and restarts the other run.
            if (m_Tiles[currentCount].m_ThisAction == DungeonAction.FORWARD)
            {
                currentCornerString = 0;
                currentStraightString++;
            }
            else
            {
                currentCornerString++;
                currentStraightString = 0;
            }

        } while (currentCount < desiredLength);

        // When the cell the last tile leads into is free, one closing tile is added there with the
        // same action. Otherwise the path ends on the last walked tile.
        if (HasTileAtPos(m_Tiles[currentCount].GetNextTilesPos()) == false)
        {
            WorkingTile tempTile = new WorkingTile(this, m_Tiles[currentCount].GetNextTilesEnterDir(), m_Tiles[currentCount].m_ActionTaken, m_Tiles[currentCount].GetNextTilesPos(), m_Tiles[currentCount].m_DistFromStart + 1);
            AddTileToArray(tempTile);
        }

        // Start and finish are flagged before dead ends are appended. The finish is therefore the
        // end of the main path, and a_DungeonLength counts main-path tiles only.
        m_Tiles[m_Tiles.Count - 1].m_Finish = true;
        m_Tiles[0].m_Start = true;
        a_DungeonLength = m_Tiles.Count;

        // Making sure I keep those precious dead ends! Or at least ensuring that there
        // are those if we really need them! WARNING: DO NOT DISABLE DEAD ENDS!
        if (a_RequiredDeadEnds > 0)
        {
            List<WorkingTile> deadEndCreationPool = new List<WorkingTile>();

            // Starting at -2 lets tile 0 join the pool; after that, a tile directly after the last
            // pooled one is skipped. Candidates 3, 4, 5 and 7 give a pool of 3, 5 and 7.
            int lastPoolAdd = -2;

            for (int i = 0; i < m_Tiles.Count; i++)
            {
                if (m_Tiles[i].CanHaveDeadEnd() && i != (lastPoolAdd + 1))
                {
                    deadEndCreationPool.Add(m_Tiles[i]);
                    lastPoolAdd = i;
                }
            }

            // Test if we need to try again to get more dead ends. (Luck is a funny thing)
            if (deadEndCreationPool.Count < a_RequiredDeadEnds)
            {
                // The timeout is measured from the first call of this generation run, not from the
                // start of this retry.
                if (Time.realtimeSinceStartup > m_StartTime + m_TimeOut)
                {
                    Debug.LogWarning("You have angered the God of Luck. Please sacrifice a goat and try again");
                    m_IsGenerating = false;
                    a_XSize = -1;
                    a_YSize = -1;
                    a_DungeonLength = -1;
                    return null;
                }
                Debug.LogWarning("This maze cannot make enough dead ends! Trying to generate again!");
                // Regenerates the whole path; the recursive call fills every out parameter.
                return Generate(a_MaxSize, a_MinSize, a_RequiredDeadEnds, out a_XSize, out a_YSize, out a_DungeonLength);
            }

            // If it does, we divide the pool into the required number of divisions and then
            // take a random entry from each of those pools.
            float poolRatio = (float)deadEndCreationPool.Count / (float)a_RequiredDeadEnds;
            // Each division gets floor(pool / required) entries, and the last division also takes
            // the remainder. A pool of 7 for 3 dead ends gives a ratio of 2.33, a size of 2, and
            // divisions of 2, 2 and 3. Because the pool is at least as large as the requirement
            // here, the size is at least 1.
            int poolSize = (int)poolRatio;

            List<List<WorkingTile>> poolDivisions = new List<List<WorkingTile>>();

            for (int i = 0; i < a_RequiredDeadEnds; i++)
            {
                poolDivisions.Add(new List<WorkingTile>());
                poolDivisions[i].AddRange(deadEndCreationPool.GetRange(0, Mathf.Min(poolSize, deadEndCreationPool.Count)));
                deadEndCreationPool.RemoveRange(0, Mathf.Min(poolSize, deadEndCreationPool.Count));
            }

            poolDivisions[poolDivisions.Count - 1].AddRange(deadEndCreationPool);
            deadEndCreationPool.Clear();

            // Grabbing appropriately for the dead end.
            int createdDeadEnds = 0;
            int currentPool = 0;
            // Round-robin over the divisions, one attempt per pass, so dead ends are spread along
            // the path instead of bunched together.
            while (createdDeadEnds < a_RequiredDeadEnds)
            {
                int i = 0;

                // Every division was used up before enough dead ends were made, so the same
                // timeout-or-regenerate rule as above applies.
                if (poolDivisions.Count == 0)
                {
                    if (Time.realtimeSinceStartup > m_StartTime + m_TimeOut)
                    {
                        Debug.LogWarning("You have angered the God of Luck. Please sacrifice a goat and try again");
                        m_IsGenerating = false;
                        a_XSize = -1;
                        a_YSize = -1;
                        a_DungeonLength = -1;
                        return null;
                    }
                    Debug.LogWarning("This maze cannot make enough dead ends! Trying to generate again!");
                    return Generate(a_MaxSize, a_MinSize, a_RequiredDeadEnds, out a_XSize, out a_YSize, out a_DungeonLength);
                }

                // Dead ends made earlier can take cells that a candidate needed, so candidates are
                // rechecked and dropped before one is chosen.
                while (i < poolDivisions[currentPool].Count)
                {
                    if (poolDivisions[currentPool][i].CanHaveDeadEnd())
                    {
                        i++;
                    }
                    else
                    {
                        poolDivisions[currentPool].RemoveAt(i);
                    }
                }

                if (poolDivisions[currentPool].Count == 0)
                {
                    // Removing a division shifts the next one into currentPool, so the index only
                    // needs wrapping when it runs past the end.
                    poolDivisions.RemoveAt(currentPool);
                    if (currentPool >= poolDivisions.Count)
                    {
                        currentPool = 0;
                    }
                }
                else
                {
                    int index = PRNG.Range(0, poolDivisions[currentPool].Count);
                    WorkingTile newTile = poolDivisions[currentPool][index].CreateDeadEnd();
                    if (newTile != null)
                    {
                        AddTileToArray(newTile);
                        createdDeadEnds++;
                    }
                    // The candidate is removed whether or not CreateDeadEnd succeeded, so a
                    // failing tile is not tried again. The number of divisions does not change in
                    // this branch, so the modulo never divides by zero.
                    poolDivisions[currentPool].RemoveAt(index);
                    currentPool = (currentPool + 1) % poolDivisions.Count;
                }
            }
        }

        // The minimums start at 0 because the first tile sits at (0, 0), so the shift below is
        // never negative.
        int lowestXPos = 0;
        int lowestZPos = 0;
        int highestXPos = 0;
        int highestZPos = 0;

        // We go through our tiles and check for the lowest X and Z values:
        foreach (var mazeTile in m_Tiles)
        {
            if (mazeTile.m_TilePos.x < lowestXPos)
            {
                lowestXPos = mazeTile.m_TilePos.x;
            }

            if (mazeTile.m_TilePos.z < lowestZPos)
            {
                lowestZPos = mazeTile.m_TilePos.z;
            }
        }

        // The shift changes every key, so the map is emptied here and refilled with the new
        // positions.
        m_TileDictionary.Clear();
        // Shifting by the negated minimum makes the smallest coordinate 0 on each axis; x
        // positions from -2 to 3 become 0 to 5.
        TilePoint offsetBy = new TilePoint(-lowestXPos, -lowestZPos);

        // And now we use these to get our final maze position.
        foreach (var mazeTile in m_Tiles)
        {
            mazeTile.AddToPos(offsetBy);

            if (mazeTile.m_TilePos.x > highestXPos)
            {
                highestXPos = mazeTile.m_TilePos.x;
            }

            if (mazeTile.m_TilePos.z > highestZPos)
            {
                highestZPos = mazeTile.m_TilePos.z;
            }

            m_TileDictionary.Add(mazeTile.m_TilePos, mazeTile);
        }

        int tempX, tempY;
        // The size is the highest index plus one: with x from 0 to 5 the width is 6.
        tempX = highestXPos + 1;
        tempY = highestZPos + 1;
        a_XSize = tempX;
        a_YSize = tempY;

        Debug.Log("Width: " + tempX.ToString() + " Height: " + tempY.ToString());
        // Some old debug code
        for (int i = 0; i < m_Tiles.Count; i++)
        {
            // Checks only main-path indices below desiredLength, since dead ends come after them
            // and are not in sequence. It only logs.
            if (i > 0 && i < desiredLength)
            {
                if (m_Tiles[i].m_ThisAction == m_Tiles[i - 1].m_ThisAction && m_Tiles[i].m_ThisAction != DungeonAction.FORWARD)
                {
                    Debug.LogWarning("FOUND ERROR, TWO CORNERS IN A ROW");
                }
            }
        }

        for (int i = 0; i < m_Tiles.Count; i++)
        {
            // This runs only after every position is final and the map has been rebuilt.
            m_Tiles[i].CalculateIndex();
        }

        // Cleared on success here and on the timed-out null returns above, so the next call
        // takes a fresh start time.
        m_IsGenerating = false;

        // Returns a copy of the list as an array, with the main path first and dead ends after it.
        return m_Tiles.ToArray();
    }

    // Legacy functions from our first level gen version.

    public void AddTileToArray(WorkingTile a_NewTile)
    {
        // Keeps the list and the map in step. Every tile must be added through here for
        // HasTileAtPos to see it.
        m_Tiles.Add(a_NewTile);
        m_TileDictionary.Add(a_NewTile.m_TilePos, a_NewTile);
    }

    public bool HasTileAtPos(TilePoint a_Pos)
    {
        // -99999 is the x of the position AddDirToPos returns for a non-cardinal direction.
        // Reporting it as occupied makes such a step unusable.
        if (a_Pos.x == -99999)
        {
            return true;
        }

        if (m_TileDictionary.ContainsKey(a_Pos) == true)
        {
            return true;
        }

        return false;
    }

    // These are our action based math functions, to keep things easy to work with.

    public static DungeonAction[] GetPossibleActions(DungeonAction a_CurrentAction)
    {
        // After a turn, the same turn is not offered, so two left or two right turns never follow
        // each other. Any other action yields only ERROR.
        if (a_CurrentAction == DungeonAction.FORWARD)
        {
            return new DungeonAction[3] { DungeonAction.TURN_LEFT, DungeonAction.TURN_RIGHT, DungeonAction.FORWARD };
        }
        else if (a_CurrentAction == DungeonAction.TURN_LEFT)
        {
            return new DungeonAction[2] { DungeonAction.TURN_RIGHT, DungeonAction.FORWARD };
        }
        else if (a_CurrentAction == DungeonAction.TURN_RIGHT)
        {
            return new DungeonAction[2] { DungeonAction.TURN_LEFT, DungeonAction.FORWARD };
        }

        return new DungeonAction[1] { DungeonAction.ERROR };
    }

    /// <summary>
    /// Returns the action that turns facing a_Dir1 into a_Dir2; opposite directions give ERROR. It
    /// inverts GetActionAddedToDir: going from UP to LEFT is TURN_LEFT, and UP plus TURN_LEFT is
    /// LEFT.
    /// </summary>
    public static DungeonAction GetDirAddition(DungeonDirection a_Dir1, DungeonDirection a_Dir2)
    {
        if (a_Dir1 == a_Dir2)
        {
            return DungeonAction.FORWARD;
        }

        if (a_Dir1 == DungeonDirection.UP)
        {
            if (a_Dir2 == DungeonDirection.LEFT)
            {
                return DungeonAction.TURN_LEFT;
            }
            else if (a_Dir2 == DungeonDirection.RIGHT)
            {
                return DungeonAction.TURN_RIGHT;
            }
        }
        else if (a_Dir1 == DungeonDirection.DOWN)
        {
            if (a_Dir2 == DungeonDirection.LEFT)
            {
                return DungeonAction.TURN_RIGHT;
            }
            else if (a_Dir2 == DungeonDirection.RIGHT)
            {
                return DungeonAction.TURN_LEFT;
            }
        }
        else if (a_Dir1 == DungeonDirection.LEFT)
        {
            if (a_Dir2 == DungeonDirection.UP)
            {
                return DungeonAction.TURN_RIGHT;
            }
            else if (a_Dir2 == DungeonDirection.DOWN)
            {
                return DungeonAction.TURN_LEFT;
            }
        }
        else
        {
            if (a_Dir2 == DungeonDirection.UP)
            {
                return DungeonAction.TURN_LEFT;
            }
            else if (a_Dir2 == DungeonDirection.DOWN)
            {
                return DungeonAction.TURN_RIGHT;
            }
        }

        return DungeonAction.ERROR;
    }

    /// <summary>
    /// Turns are relative to the facing: from DOWN a left turn gives RIGHT, and from LEFT it gives
    /// DOWN. Repeated left turns cycle UP, LEFT, DOWN, RIGHT.
    /// </summary>
    public static DungeonDirection GetActionAddedToDir(DungeonDirection a_Dir, DungeonAction a_Action)
    {
        if (a_Action == DungeonAction.FORWARD)
        {
            return a_Dir;
        }

        if (a_Dir == DungeonDirection.UP)
        {
            if (a_Action == DungeonAction.TURN_LEFT)
            {
                return DungeonDirection.LEFT;
            }
            else if (a_Action == DungeonAction.TURN_RIGHT)
            {
                return DungeonDirection.RIGHT;
            }
        }
        else if (a_Dir == DungeonDirection.DOWN)
        {
            if (a_Action == DungeonAction.TURN_LEFT)
            {
                return DungeonDirection.RIGHT;
            }
            else if (a_Action == DungeonAction.TURN_RIGHT)
            {
                return DungeonDirection.LEFT;
            }
        }
        else if (a_Dir == DungeonDirection.LEFT)
        {
            if (a_Action == DungeonAction.TURN_LEFT)
            {
                return DungeonDirection.DOWN;
            }
            else if (a_Action == DungeonAction.TURN_RIGHT)
            {
                return DungeonDirection.UP;
            }
        }
        else
        {
            if (a_Action == DungeonAction.TURN_LEFT)
            {
                return DungeonDirection.UP;
            }
            else if (a_Action == DungeonAction.TURN_RIGHT)
            {
                return DungeonDirection.DOWN;
            }
        }

        return DungeonDirection.ERROR;
    }

    /// <summary>
    /// Turns first, then steps one cell in the new facing: from (2, 5) facing UP, TURN_RIGHT gives
    /// (3, 5).
    /// </summary>
    public static TilePoint GetActionAdditionToPos(TilePoint a_CurrentPos, DungeonDirection a_Dir, DungeonAction a_Action)
    {
        DungeonDirection newDir = GetActionAddedToDir(a_Dir, a_Action);
        return AddDirToPos(a_CurrentPos, newDir);
    }

    /// <summary>
    /// Anything other than the four directions maps to DirBits.ERROR.
    /// </summary>
    public static DirBits DungeonDirToDirBits(DungeonDirection a_Input)
    {
        if (a_Input == DungeonDirection.DOWN)
        {
            return DirBits.DOWN;
        }

        if (a_Input == DungeonDirection.UP)
        {
            return DirBits.UP;
        }

        if (a_Input == DungeonDirection.LEFT)
        {
            return DirBits.LEFT;
        }

        if (a_Input == DungeonDirection.RIGHT)
        {
            return DirBits.RIGHT;
        }

        return DirBits.ERROR;
    }

    public static DungeonDirection InvertDir(DungeonDirection a_Dir)
    {
        if (a_Dir == DungeonDirection.UP)
        {
            return DungeonDirection.DOWN;
        }
        else if (a_Dir == DungeonDirection.DOWN)
        {
            return DungeonDirection.UP;
        }
        else if (a_Dir == DungeonDirection.LEFT)
        {
            return DungeonDirection.RIGHT;
        }
        else if (a_Dir == DungeonDirection.RIGHT)
        {
            return DungeonDirection.LEFT;
        }
        return DungeonDirection.ERROR;
    }

    /// <summary>
    /// UP lowers z and DOWN raises it; LEFT lowers x and RIGHT raises it. Any other direction gives
    /// the (-99999, -99999) marker that HasTileAtPos treats as occupied.
    /// </summary>
    public static TilePoint AddDirToPos(TilePoint a_Pos, DungeonDirection a_Dir)
    {
        if (a_Dir == DungeonDirection.UP)
        {
            return new TilePoint(a_Pos.x, a_Pos.z - 1);
        }
        else if (a_Dir == DungeonDirection.DOWN)
        {
            return new TilePoint(a_Pos.x, a_Pos.z + 1);
        }
        else if (a_Dir == DungeonDirection.LEFT)
        {
            return new TilePoint(a_Pos.x - 1, a_Pos.z);
        }
        else if (a_Dir == DungeonDirection.RIGHT)
        {
            return new TilePoint(a_Pos.x + 1, a_Pos.z);
        }

        return new TilePoint(-99999, -99999);
    }

    /// <summary>
    /// Undoes a tile's rotation to find which of its unrotated sides faces a_Dir. For a tile
    /// rotated CW, world LEFT turned CCW gives DOWN, and rotating DOWN CW gives LEFT back.
    /// </summary>
    public static DungeonDirection GetOriginalDirection(DungeonDirection a_Dir, DungeonRotation a_Rot)
    {
        return RotateDirection(a_Dir, GetCounterRotation(a_Rot));
    }

    /// <summary>
    /// CW turns the direction right, CCW (the final branch) turns it left, and INV turns it half
    /// way.
    /// </summary>
    public static DungeonDirection RotateDirection(DungeonDirection a_Dir, DungeonRotation a_Rot)
    {
        if (a_Rot == DungeonRotation.NONE)
        {
            return a_Dir;
        }
        else if (a_Rot == DungeonRotation.INV)
        {
            return InvertDir(a_Dir);
        }
        else if (a_Rot == DungeonRotation.CW)
        {
            return GetActionAddedToDir(a_Dir, DungeonAction.TURN_RIGHT);
        }
        else
        {
            return GetActionAddedToDir(a_Dir, DungeonAction.TURN_LEFT);
        }

    }

    /// <summary>
    /// Returns the rotation that cancels a_Rot: the two quarter turns swap, and a half turn cancels
    /// itself.
    /// </summary>
    public static DungeonRotation GetCounterRotation(DungeonRotation a_Rot)
    {
        if (a_Rot == DungeonRotation.CCW)
        {
            return DungeonRotation.CW;
        }
        else if (a_Rot == DungeonRotation.CW)
        {
            return DungeonRotation.CCW;
        }
        else if (a_Rot == DungeonRotation.INV)
        {
            return DungeonRotation.INV;
        }
        else
        {
            return DungeonRotation.NONE;
        }
    }

    /// <summary>
    /// Adds a half turn: CW and CCW swap, and NONE and INV swap.
    /// </summary>
    public static DungeonRotation GetInverseRotation(DungeonRotation a_Rot)
    {
        if (a_Rot == DungeonRotation.CCW)
        {
            return DungeonRotation.CW;
        }
        else if (a_Rot == DungeonRotation.CW)
        {
            return DungeonRotation.CCW;
        }
        else if (a_Rot == DungeonRotation.INV)
        {
            return DungeonRotation.NONE;
        }
        else
        {
            return DungeonRotation.INV;
        }
    }
}
