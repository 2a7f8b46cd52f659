using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Drives the compass arrow: points at the nearest live objective, or else walks the tile layout
/// toward the far end and back.
/// </summary>
public class QuestArrowManager : MonoBehaviour
{
    public static QuestArrowManager m_Instance = null;

    public Combatant m_Owner = null;
    public TileManager_2 m_TileManager;
    protected Vector3 m_TileDest;
    protected bool m_GuidingToEnd = true;
    bool canStart = false;
    bool m_NoDestination = false;
    int m_FrameCounter = 0;
    public const int m_FramesPerCheck = 15;
    public UILabel m_RegionLabel;

    public ParticleSystem m_QuestArrowParticles;
    public float m_TimeTillShowParticles = 30f;
    private float m_CountdownTimer;

    public GameObject m_3DSpaceArrow;
    public Transform m_TreasureRoomTeleport;
    private Vector3 m_LastPlayerPosition;
    private bool m_FirstObjective = true;
    private Quaternion m_Last3DAngle = Quaternion.identity;

    void Awake()
    {
        // The last enabled instance becomes the static instance; there is no duplicate check.
        m_Instance = this;
        m_CountdownTimer = m_TimeTillShowParticles;
        TurnOff3DArrow();
    }

    void OnEnable()
    {
        //register events
        TileManager_2.EnteredTile += OnTileEntered;
        TileManager_2.TileSetLoadFinished += CanStartCalculating;
        QuestManager.QuestObjectiveCompletedEvent += OnQuestObjectiveCompleted;
        QuestManager.QuestObjectiveStartedEvent += OnQuestObjectiveStarted;

        // Turns the region tag into a label, e.g. "lower_caves" becomes spaced words passed to
        // ToCamelCase.
        m_RegionLabel.text = DatabaseBaseObject.ToCamelCase(QuestManager.m_Instance.GetMainQuest().GetActiveRegionTag().Replace("_", " "));

        TurnOn3DArrow();
        UIWidget qaWidget = m_3DSpaceArrow.GetComponent<UIWidget>();
        // The 3D arrow starts nearly transparent; the stand-still hint fades it up to full alpha.
        qaWidget.color = new Color(1, 1, 1, 0.1f);
        if (m_QuestArrowParticles != null)
        {
            m_QuestArrowParticles.gameObject.SetActive(true);
            TurnOffParticleEffects();
        }
    }

    void OnDisable()
    {
        // Reset so that a re-enable waits again for the tile set before pointing.
        canStart = false;
        m_NoDestination = false;
        TileManager_2.EnteredTile -= OnTileEntered;
        TileManager_2.TileSetLoadFinished -= CanStartCalculating;
        QuestManager.QuestObjectiveCompletedEvent -= OnQuestObjectiveCompleted;
        QuestManager.QuestObjectiveStartedEvent -= OnQuestObjectiveStarted;

        TurnOff3DArrow();
    }

    void Update()
    {
        if (canStart)
        {
            m_FrameCounter++; //frame skip
            // Objective targets are only searched every 15 frames, but the arrow still turns every
            // frame toward the last destination.
            if (m_FrameCounter >= m_FramesPerCheck)
            {
                PollObjectiveTransforms();
                m_FrameCounter = 0;
            }

            PointToPosition(m_TileDest); //if the destination is avail, constantly pointing

            // Dungeon Scene Only
            if (JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon")
            {
                // No movement from last frame
                if (m_LastPlayerPosition == PlayerCombatant.m_Instance.transform.position)
                {
                    // Countdown to turn on particles and turn them off after 5 seconds
                    m_CountdownTimer -= scrTimeKeeper.Instance.f_deltaTime;
                    if (m_CountdownTimer <= 0)
                    {
                        TurnOnParticleEffects();
                        // The countdown is reset at once, so with the default 30 s a still player
                        // gets a 5 s hint about every 30 s.
                        StartCoroutine(TurnOffParticles(5f));
                        // Reset countdown
                        m_CountdownTimer = m_TimeTillShowParticles;
                    }
                }
                else
                {
                    // Set the new player position and reset countdown
                    m_LastPlayerPosition = PlayerCombatant.m_Instance.transform.position;
                    m_CountdownTimer = m_TimeTillShowParticles;
                }
            }
        }
        else if (!canStart)
        {
            // With no tile manager there is no layout to wait for, so pointing starts at once.
            if (m_TileManager == null || m_TileManager.IsTileSetLoadFinished())
            {
                canStart = true;
            }
        }
    }

    public void RefreshQuestArrow()
    {
        PollObjectiveTransforms();
    }

    #region test
    /// <summary>
    /// Get the tile of the nearest transform, returns null if it cannot find anything
    /// </summary>
    /// <returns></returns>
    private Transform GetNearestTransformTarget()
    {
        // Exception case for treasure room scene
        if (JALVIBEXApplication.loadedLevelName != "TreasureRoom")
        {
            List<DatabaseQuestObjective> l_AllActiveObjectives = QuestManager.m_Instance.GetAllActiveObjectives(true);
            if (l_AllActiveObjectives != null && l_AllActiveObjectives.Count > 0)
            {
                DatabaseQuestObjective l_CurrentObjective = l_AllActiveObjectives[0];
                // Only the first active objective is considered, even when several are active.
                List<Transform> l_TransformList = l_AllActiveObjectives[0].GetObjectiveTransforms();
                if (l_TransformList != null && l_TransformList.Count > 0)
                {
                    int l_Index = 0;
                    float l_Distance = float.PositiveInfinity;
                    bool l_IsDestroyed = true;
                    for (int i = 0; i < l_TransformList.Count; i++)
                    {
                        // Missing, inactive and destroyed (zero health) targets are skipped; if
                        // all are skipped the method returns null.
                        if (l_TransformList[i] == null || !l_TransformList[i].gameObject.activeInHierarchy)
                            continue;

                        DestructibleObject l_DestructibleObject = l_TransformList[i].GetComponent<DestructibleObject>();
                        if (l_DestructibleObject != null && l_DestructibleObject.m_CurrentHealth <= 0)
                            continue;

                        float l_CurrentDistance = Vector3.Distance(m_Owner.m_Transform.position, l_TransformList[i].position);
                        if (l_Distance > l_CurrentDistance)
                        {
                            l_Index = i;
                            l_Distance = l_CurrentDistance;
                            l_IsDestroyed = false;
                        }
                    }

                    if (!l_IsDestroyed)
                        return l_TransformList[l_Index];
                }
            }
        }
        else
        {
            // In the treasure room the teleport is the only target, and null when it is not set.
            if (m_TreasureRoomTeleport != null)
                return m_TreasureRoomTeleport;
        }
        return null;
    }

    /// <summary>
    /// Will find nearest objective transform and point towards if it exists, else resume to calculate the path to the end or path to start
    /// </summary>
    protected void PollObjectiveTransforms()
    {
        if (canStart)
        {
            Transform l_Target = GetNearestTransformTarget();

            // Set objective arrow
            if (l_Target != null)
            {
                OnNewPositionToPointTo(l_Target);
                base.GetComponentInChildren<UISprite>().spriteName = "Ingame_Compass_Arrow";
                m_NoDestination = false;
                // Points right away instead of waiting for the next frame check.
                PointToPosition(m_TileDest); //for immediate change in dest when qObjective is acquired and stuff
            }
            else
            {
                m_NoDestination = false;
                // With no objective the arrow alternates: toward the far end until a local
                // maximum, then back toward the start.
                if (m_GuidingToEnd)
                    CalculateNewDir();
                else
                    CalculateNewDirToStart();
            }
        }
    }
    #endregion
    
    //called when list has changed(tile entered)
    protected void OnTileEntered(int a_NewTile, Vector3 a_PlayerPos)
    {
        PollObjectiveTransforms();
    }

    /// <summary>
    /// Recalculates the arrow target once an objective was completed
    /// </summary>
    /// <param name="dqo"></param>
    protected void OnQuestObjectiveCompleted(DatabaseQuestObjective dqo)
    {
        canStart = true;
        PollObjectiveTransforms();
        m_FirstObjective = false;
    }


    protected void OnQuestObjectiveStarted(DatabaseQuestObjective dqo)
    {
        m_CountdownTimer = m_TimeTillShowParticles;
        // for displaying the first objective completed
        if (dqo is DatabaseQuestObjectiveInteract && (dqo as DatabaseQuestObjectiveInteract).GetInteractionType() == InteractionTypes.SCENE_TRANSITION)
        {
            DatabaseQuestStep step = dqo.GetStep();
            DatabaseQuest quest = step.GetQuest();
            if (quest.GetCurrentStep() == 0) return;

            DungeonTutorial.instance.ShowFirstObjectiveCompletedScreen();
        }
    }


    protected void CanStartCalculating()
    {
        canStart = true;
    }





    //finds the neighbouring tile farther from the start, marks an end destination to calculate
    protected void CalculateNewDir()
    {
        if (m_TileManager == null) return;

        Tile_2 curTile = m_TileManager.m_PlayerTile;
        Tile_2[] neiTile = m_TileManager.GetNeighboursToTile(curTile);


        int index = -1;
        int currHighest = curTile.DistFromStart;

        // On a dead end any open neighbour beats it, so the player is led back out.
        if (curTile.TileType == DungeonStructure.DEAD_END)
            currHighest = 0;
        //find the next tile with the biggest distance from start
        for (int i = 0; i < neiTile.Length; i++)
        {
            Tile_2 tile = neiTile[i];
            // Dead ends are never chosen as the next step.
            if (tile != null && tile.TileType != DungeonStructure.DEAD_END)
            {
                int val = tile.DistFromStart;


                //get the tile with the highest number
                if (val > currHighest)
                {
                    index = i;
                    currHighest = val;
                }
            }
        }


        //if it is the max distance, stop
        if (index == -1)
        {
            m_TileDest = curTile.Position;
            // No neighbour is farther from the start, so the direction flips and the next search
            // goes back toward the start.
            m_GuidingToEnd = false;
        }
        else
        {
            m_TileDest = neiTile[index].Position;
        }
        
        m_NoDestination = false;
        base.GetComponentInChildren<UISprite>().spriteName = "Ingame_Compass_Arrow";
        canStart = true;
        PointToPosition(m_TileDest);
    }

    //finds the neighbouring tile nearer to the start, marks an end destination to calculate
    protected void CalculateNewDirToStart()
    {
        if (m_TileManager == null) return;

        Tile_2 curTile = m_TileManager.m_PlayerTile;
        Tile_2[] neiTile = m_TileManager.GetNeighboursToTile(curTile);


        int index = -1;
        int currHighest = curTile.DistFromStart;
        // Setting the floor to 0 here means no neighbour can be lower, so a dead end here stops
        // the search at once.
        if (curTile.TileType == DungeonStructure.DEAD_END)
            currHighest = 0;
        //find the next tile with the smallest distance from start
        for (int i = 0; i < neiTile.Length; i++)
        {
            Tile_2 tile = neiTile[i];
            if (tile != null && tile.TileType != DungeonStructure.DEAD_END)
            {
                int val = tile.DistFromStart;


                //get the tile with the lowest number
                if (val < currHighest)
                {
                    index = i;
                    currHighest = val;
                }
            }
        }


        //if it is the min distance, stop
        if (index == -1)
        {
            m_TileDest = curTile.Position;
            // The start end is reached; the next search heads out toward the far end again.
            m_GuidingToEnd = true;
        }
        else
        {
            m_TileDest = neiTile[index].Position;
        }

        m_NoDestination = false;
        base.GetComponentInChildren<UISprite>().spriteName = "Ingame_Compass_Arrow";
        canStart = true;
        PointToPosition(m_TileDest);
    }

    protected int GetIndexOfTile(Tile_2 m_Tile)
    {
        //find the index of that tile
        Tile_2[] tileV = m_TileManager.GetTileArray();
        for (int i = 0; i < tileV.Length; i++)
        {
            if (tileV[i] == m_Tile)
            {
                return i;//index of tile
            }
        }
        // Returns -1 when the tile is not in the tile array.
        return -1;
    }

    /// <summary>
    /// Main method on how the arrow points to its destination
    /// </summary>
    /// <param name="dest"></param>
    public void PointToPosition(Vector3 dest)
    {
        if (!m_NoDestination)
        {
            Vector3 vectorToTarget = dest - m_Owner.m_Transform.position;
            float dirAngle = Vector3.Angle(vectorToTarget, Vector3.forward);

            //rotate back to top left
            Vector3 cross = Vector3.Cross(Vector3.up, Vector3.forward);
            // The sign tells left from right, since Vector3.Angle alone only gives 0..180 degrees.
            float dir = Vector3.Dot(vectorToTarget, cross) > 0 ? 1 : -1;
            dirAngle *= dir;

            // The -30 offset matches the sprite's drawn angle; the lerp turns the arrow smoothly
            // rather than snapping.
            transform.eulerAngles = new Vector3(0, 0, Mathf.LerpAngle(transform.eulerAngles.z, (-dirAngle) - 30, Time.deltaTime * 2f));


            //for 3d arrow~~~
            if (m_3DSpaceArrow != null && SettingsHelper.Quest3DArrow)
            {
                Quaternion targetRotation = new Quaternion();
                // The angle comes from the XZ plane: a target along +X gives 0 degrees and along
                // +Z gives 90.
                targetRotation = Quaternion.Euler(0.0f, 0.0f, 180 / Mathf.PI * Mathf.Atan2(vectorToTarget.z, vectorToTarget.x));

                m_3DSpaceArrow.transform.rotation = Quaternion.Lerp(m_Last3DAngle, targetRotation, Time.deltaTime * 3f);
                // The lerped value is stored before the fixed axis turns below, so the next frame
                // lerps from the unturned angle.
                m_Last3DAngle = m_3DSpaceArrow.transform.rotation;
                // These three fixed turns line up the model's axes with the computed heading.
                m_3DSpaceArrow.transform.Rotate(Vector3.up, -90.0f);
                m_3DSpaceArrow.transform.Rotate(Vector3.forward, 90.0f);
                m_3DSpaceArrow.transform.Rotate(Vector3.up, 180.0f);
            }
        }
    }

    /// <summary>
    /// set the new position of m_TileDest
    /// </summary>
    /// <param name="newDest"></param>
    private void OnNewPositionToPointTo(Transform newDest)
    {
        if (m_TileManager != null)
        {
            int tileIndex = m_TileManager.WorldSpaceToTileIndex(newDest.position);
            Tile_2 tileToGo = m_TileManager.GetTileArray()[tileIndex];
            Tile_2 tileUp = m_TileManager.m_PlayerTile;

            // On the same tile the arrow aims straight at the target.
            if (tileToGo.TileSerial() == tileUp.TileSerial())
            {
                m_TileDest = newDest.position;
            }
            else
            {
                //use BFS to get shortest distance to tile
                List<TileNode> queue = new List<TileNode>();

                TileNode startNode = new TileNode(tileToGo, null);
                queue.Add(startNode);

                int ii = 0;
                while (queue.Count > 0)
                {
                    TileNode currentNode = queue[ii];

                    if (currentNode.m_CurrentTile.TileSerial() == tileUp.TileSerial())
                    {
                        break;
                    }

                    Tile_2[] neiTile = m_TileManager.GetNeighboursToTile(currentNode.m_CurrentTile);

                    //get neighbour tiles + use this tile as the previous tile
                    //insert only if neighbour exists                    
                    for (int i = 0; i < neiTile.Length; i++)
                    {
                        if (neiTile[i] != null)
                        {
                            TileNode neighbourNode = new TileNode(neiTile[i], currentNode);
                            // There is no visited set, so tiles can be queued more than once; the
                            // first match is still a shortest path.
                            queue.Add(neighbourNode);
                        }
                    }

                    ii++;
                }

                TileNode playerNode = queue[ii];

                //if the second to the last tile is the destination tile, then set last tile as dest or else do nothing
                Tile_2 TileDest = playerNode.m_PrevTile.m_CurrentTile;
                if(TileDest.TileSerial() == tileUp.TileSerial())
                {
                    //just go to desired position
                    TileDest = tileToGo;
                }
                m_TileDest = TileDest.Position;
            }

        }
        else
        {
            m_TileDest = newDest.position;
        }
    }



    /// <summary>
    /// Runs a coroutine to turn off the particles after a set delay.
    /// </summary>
    /// <param name="a_Delay">Delay Time (seconds).</param>
    /// <returns></returns>
    private IEnumerator TurnOffParticles(float a_Delay)
    {
        // At 3 alpha per second the fade up from 0.1 takes about 0.3 s.
        float fadeSpeed = 3.0f;
        UIWidget qaWidget = m_3DSpaceArrow.GetComponent<UIWidget>();

        // Turn on opacity for the red arrow if 3d objectives are turned on
        if (SettingsHelper.Quest3DArrow)
        {
            while (qaWidget.color.a < 1) //turn on arrow particles
            {
                qaWidget.color = new Color(1, 1, 1, qaWidget.color.a + scrTimeKeeper.Instance.f_deltaTime * fadeSpeed);
                yield return null;
            }
        }

        // Wait a few seconds before fading it out
        yield return new WaitForSeconds(a_Delay);

        // Turn off opacity for the red arrow if 3d objectives are turned on
        if (SettingsHelper.Quest3DArrow)
        {
            while (qaWidget.color.a > 0.1f) //turn OOFFF arrow particles
            {
                qaWidget.color = new Color(1, 1, 1, qaWidget.color.a - scrTimeKeeper.Instance.f_deltaTime * fadeSpeed);
                yield return null;
            }
        }

        TurnOffParticleEffects();
    }

    private void TurnOnParticleEffects()
    {
        SetParticleEffectStartAlpha(1.0f);
    }

    private void TurnOffParticleEffects()
    {
        // A small alpha rather than 0 keeps the system playing but nearly invisible.
        SetParticleEffectStartAlpha(0.01f);
    }

    private void SetParticleEffectStartAlpha(float a_Alpha)
    {
        if (m_QuestArrowParticles != null)
        {
            Color particleColor = m_QuestArrowParticles.startColor;
            particleColor.a = a_Alpha;
            m_QuestArrowParticles.startColor = particleColor;
        }
    }

    private void SetParticleEffectStartColor(Color a_Color)
    {
        if (m_QuestArrowParticles != null)
        {
            m_QuestArrowParticles.startColor = a_Color;
        }
    }

    public void TurnOn3DArrow()
    {
        if (SettingsHelper.Quest3DArrow && m_3DSpaceArrow != null)
        {
            m_3DSpaceArrow.SetActive(true);

            scrFollower_TransformOffset followerScript = m_3DSpaceArrow.GetComponent<scrFollower_TransformOffset>();
            // Snaps the arrow onto its follow target with no offset so it does not lag behind when
            // shown.
            followerScript.offset = Vector3.zero;
            m_3DSpaceArrow.transform.position = followerScript.target.transform.position;
        }
    }

    public void TurnOff3DArrow()
    {
    }
}
