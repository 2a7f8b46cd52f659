/*
 * Builds an endless three-lane runner track ahead of the player on every unpaused frame and
 * removes whatever falls behind. Update runs the steps in a fixed order. GenerateTrack appends
 * segments until the sight limit is covered. Obstacles (only once the game has started), coins and
 * powerups are then placed by raycasting down onto those segments, and side scenery is spawned for
 * the segments the track builder queued. Last, DestroyOffscreenObjects trims each list from its
 * front. Lanes are the indexes -1, 0 and 1, chosen by TrackSegment and scaled by distBetweenRoads
 * into x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TrackGenerator : MonoBehaviour {

    /// <summary>
    /// Lateral spacing between lanes: a lane index times this gives x, so with the default 1.3,
    /// lane -1 sits at x -1.3.
    /// </summary>
    public float distBetweenRoads = 1.3f;
    public float horizon = 0.5f;
    public float trackSegmentLength = 16f;

    /// <summary>
    /// Minimum z gap between consecutive obstacles when player.timer is 0. GenerateObstacles moves
    /// it toward endDifficultyLevel over timeToChangeDifficulty seconds, so the gap shrinks and
    /// obstacles get denser.
    /// </summary>
    public float startDifficultyLevel = 30f;
	public float endDifficultyLevel = 8f;
	public float timeToChangeDifficulty = 300f;


    public TrackSegment[] trackSegmentPrefabs;

    public GameObject[] environmentPrefabs;
    public GameObject[] backgroundPrefabs;

    public Obstacle[] obstaclePrefabs;

    public GameObject coinPrefab;
    /// <summary>
    /// Seconds of player.timer between coin runs; GenerateCoins sets its next due time to the
    /// current timer plus this.
    /// </summary>
    private float timeBetweenGoldLines = 2f;

    public Powerup[] powerupPrefabs;

    public Camera cam;

    /// <summary>
    /// Spawned objects of each kind, appended as they are created so index 0 is the oldest.
    /// DestroyOffscreenObjects trims from that end.
    /// </summary>
    private List<GameObject> track;
    private List<GameObject> foreground;
    private List<GameObject> obstacles;
    private List<GameObject> coins;
    private List<GameObject> powerups;

    /// <summary>
    /// Segments waiting for side scenery. GenerateTrack fills both queues and GenerateEnvironment
    /// drains them in the same frame. Bridge pieces are queued for background scenery only.
    /// </summary>
    private Queue<GameObject> foregroundQueue;
    private Queue<GameObject> backgroundQueue;

    /// <summary>
    /// Number of Middle pieces still to come in the current pit or bridge run. It drops to -1 after
    /// the End piece, and a negative value tells GenerateTrack to return to road.
    /// </summary>
    private int specialSegmentSequenceLength = 0;

    private List<TrackSegment> roadSegments;
    private List<TrackSegment> pitSegments;
    private List<TrackSegment> bridgeSegments;
 
    private PlayerController player;

    /// <summary>
    /// Timer values at which the next powerup and coin runs are due. Both start at 0, so each runs
    /// on the first unpaused frame.
    /// </summary>
    private float timeToGeneratePowerup;
    private float timeToGenerateCoins;

    /// <summary>
    /// Cached transform, used as the parent of track segments and obstacles.
    /// </summary>
    protected Transform m_Transform;

    void Start()
    {
        // Cached before Initialise, because Initialise parents the first segment under it.
        m_Transform = transform;
        Initialise();
    }

    // Update is called once per frame
    void Update()
    {
        if (!PlayerController.instance.GamePaused)
        {
            // The track is extended first; obstacle, coin and powerup placement all look for a
            // segment under a point near the sight limit.
            GenerateTrack();
            if (PlayerController.instance.GameStarted)
            {
                GenerateObstacles();
            }

            GenerateCoins();
            GeneratePowerups();

            GenerateEnvironment();

            DestroyOffscreenObjects();
        }
    }

    /// <summary>
    /// Resets every list and queue, sorts the segment prefabs by type, finds the player and places
    /// one random road segment. GenerateTrack reads the last element of track, so this first
    /// segment must exist before Update runs. Because track was just emptied, the segment lands at
    /// z 0.
    /// </summary>
    public void Initialise()
    {
        track = new List<GameObject>();
        foreground = new List<GameObject>();
        obstacles = new List<GameObject>();
        coins = new List<GameObject>();
        powerups = new List<GameObject>();

        foregroundQueue = new Queue<GameObject>();
        backgroundQueue = new Queue<GameObject>();

        // GenerateTrack uses First to find Middle and End pieces by Layout in these lists. First
        // throws when nothing matches, so every Start layout needs matching Middle and End
        // prefabs.
        roadSegments = trackSegmentPrefabs.Where(s => s.Type == TrackSegmentType.Road).ToList();
        pitSegments = trackSegmentPrefabs.Where(s => s.Type == TrackSegmentType.Pit).ToList();
        bridgeSegments = trackSegmentPrefabs.Where(s => s.Type == TrackSegmentType.Bridge).ToList();
        player = (PlayerController)FindObjectOfType(typeof(PlayerController));

        GameObject firstSegment = (GameObject)Instantiate(roadSegments[Random.Range(0, roadSegments.Count)].gameObject, new Vector3(0, 0, (track.Count > 0) ? (track[track.Count - 1].transform.position.z + trackSegmentLength) : 0), Quaternion.identity);
        track.Add(firstSegment);
        foregroundQueue.Enqueue(firstSegment);
        backgroundQueue.Enqueue(firstSegment);

        firstSegment.transform.parent = m_Transform;

        if (PlayerController.instance.GameStarted)
        {
            GenerateObstacles();
        }
    }



    /// <summary>
    /// Appends segments one trackSegmentLength apart while the far edge of the last one (its z plus
    /// half a length) falls short of player.SightLimit(). After a pit or bridge piece, the run
    /// continues with Middle pieces of the same Layout while the counter is positive, then one End
    /// piece, then road. For example, a pit Start with a counter of 2 is followed by Middle, Middle
    /// and End, then a random road segment.
    /// </summary>
    void GenerateTrack()
    {
        GameObject currentSegment = track[track.Count - 1];

        while (currentSegment.transform.position.z + trackSegmentLength / 2 < player.SightLimit())
        {
            if (currentSegment.GetComponent<TrackSegment>().Type == TrackSegmentType.Pit)
            {
                if (specialSegmentSequenceLength > 0)
                {
                    specialSegmentSequenceLength--;
                    currentSegment = (GameObject)Instantiate(pitSegments.First(s => s.Layout == currentSegment.GetComponent<TrackSegment>().Layout && s.Plot == Plot.Middle).gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;
                    track.Add(currentSegment);
                    foregroundQueue.Enqueue(currentSegment);
                }
                else if (specialSegmentSequenceLength == 0)
                {
                    // The decrement takes the counter to -1, so the segment after this End piece
                    // is road.
                    specialSegmentSequenceLength--;
                    currentSegment = (GameObject)Instantiate(pitSegments.First(s => s.Layout == currentSegment.GetComponent<TrackSegment>().Layout && s.Plot == Plot.End).gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;
                    track.Add(currentSegment);
                    foregroundQueue.Enqueue(currentSegment);
                }
                else
                {
                    currentSegment = (GameObject)Instantiate(roadSegments[Random.Range(0, roadSegments.Count)].gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;
                    track.Add(currentSegment);
                    foregroundQueue.Enqueue(currentSegment);
                }
            }
            else if (currentSegment.GetComponent<TrackSegment>().Type == TrackSegmentType.Bridge)
            {
                if (specialSegmentSequenceLength > 0)
                {
                    specialSegmentSequenceLength--;
                    currentSegment = (GameObject)Instantiate(bridgeSegments.First(s => s.Layout == currentSegment.GetComponent<TrackSegment>().Layout && s.Plot == Plot.Middle).gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;
                    track.Add(currentSegment);
                }
                else if (specialSegmentSequenceLength == 0)
                {
                    specialSegmentSequenceLength--;
                    currentSegment = (GameObject)Instantiate(bridgeSegments.First(s => s.Layout == currentSegment.GetComponent<TrackSegment>().Layout && s.Plot == Plot.End).gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;
                    track.Add(currentSegment);
                }
                else
                {
                    currentSegment = (GameObject)Instantiate(roadSegments[Random.Range(0, roadSegments.Count)].gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;

                    track.Add(currentSegment);
                    foregroundQueue.Enqueue(currentSegment);
                }
            }
            else
            {
                // From road, 10% of new segments start a special run. 30% of those are bridges
                // with 0 to 2 middles and the rest are pits with 0 to 4, since Random.Range with
                // ints excludes the maximum. That works out to about 3% bridges and 7% pits per
                // road segment.
                float random = Random.value;

                if (random < 0.1f)
                {
                    random = Random.value;
                    if (random < 0.3f)
                    {
                        specialSegmentSequenceLength = Random.Range(0, 3);
                        // The Start piece may have any layout; the Middle and End pieces that
                        // follow must match it.
                        List<TrackSegment> startSegments = bridgeSegments.Where(s => s.Plot == Plot.Start).ToList();
                        currentSegment = (GameObject)Instantiate(startSegments[Random.Range(0, startSegments.Count())].gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                        currentSegment.transform.parent = m_Transform;
                        track.Add(currentSegment);
                    }
                    else
                    {
						specialSegmentSequenceLength = Random.Range(0, 5);
                        List<TrackSegment> startSegments = pitSegments.Where(s => s.Plot == Plot.Start).ToList();
                        currentSegment = (GameObject)Instantiate(startSegments[Random.Range(0, startSegments.Count())].gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                        currentSegment.transform.parent = m_Transform;
                        track.Add(currentSegment);
                        foregroundQueue.Enqueue(currentSegment);
                    }
                }
                else
                {
                    currentSegment = (GameObject)Instantiate(roadSegments[Random.Range(0, roadSegments.Count)].gameObject, new Vector3(0, 0, track[track.Count - 1].transform.position.z + trackSegmentLength), Quaternion.identity);
                    currentSegment.transform.parent = m_Transform;
                    track.Add(currentSegment);
                    foregroundQueue.Enqueue(currentSegment);
                }
            }

            // Every new segment, whatever its type, gets background scenery.
            backgroundQueue.Enqueue(currentSegment);
        }
    }

    /// <summary>
    /// For each queued segment, instantiates one left and one right scenery prefab at the segment's
    /// position, without a parent. The index runs from 0 to Length/2 - 1 within the filtered side,
    /// so each side needs at least half the array's prefabs: with 6 prefabs the index is 0 to 2.
    /// Every prefab needs a Foreground component for the filter. Background pieces also go into the
    /// foreground list, so they are removed along with it.
    /// </summary>
    void GenerateEnvironment()
    {
        while (foregroundQueue.Count > 0)
        {
            GameObject segment = foregroundQueue.Dequeue();
            GameObject leftPrefab = environmentPrefabs.Where(e => e.GetComponent<Foreground>().type == ForegroundType.LeftSide).ElementAt(Random.Range(0, environmentPrefabs.Length / 2));
            GameObject rightPrefab = environmentPrefabs.Where(e => e.GetComponent<Foreground>().type == ForegroundType.RightSide).ElementAt(Random.Range(0, environmentPrefabs.Length / 2));
            foreground.Add((GameObject)Instantiate(leftPrefab, segment.transform.position, Quaternion.identity));
            foreground.Add((GameObject)Instantiate(rightPrefab, segment.transform.position, Quaternion.identity));
        }

        while (backgroundQueue.Count > 0)
        {
            GameObject segment = backgroundQueue.Dequeue();
            GameObject leftPrefab = backgroundPrefabs.Where(e => e.GetComponent<Foreground>().type == ForegroundType.LeftSide).ElementAt(Random.Range(0, backgroundPrefabs.Length / 2));
            GameObject rightPrefab = backgroundPrefabs.Where(e => e.GetComponent<Foreground>().type == ForegroundType.RightSide).ElementAt(Random.Range(0, backgroundPrefabs.Length / 2));
            foreground.Add((GameObject)Instantiate(leftPrefab, segment.transform.position, Quaternion.identity));
            foreground.Add((GameObject)Instantiate(rightPrefab, segment.transform.position, Quaternion.identity));
        }
    }

    void GenerateObstacles()
    {
        // Obstacles spawn one segment length short of the sight limit, where track already exists.
        float spawnZPosition = player.SightLimit() - trackSegmentLength;
		// The gap is measured from the most recently added obstacle, or from z 0 when there are
		// none.
		float lastZPosition = (obstacles.Count > 0) ? obstacles[obstacles.Count - 1].transform.position.z : 0;
		// Mathf.Lerp clamps t to 0..1, so with the defaults the required gap is 30 at timer 0, 19
		// at 150, and stays at 8 from 300 on.
		float obstacleDistance = Mathf.Lerp(startDifficultyLevel, endDifficultyLevel, player.timer/timeToChangeDifficulty );
		
		
        // Even when there is room, about 19% of calls skip the spawn.
        if (obstacleDistance < spawnZPosition - lastZPosition && Random.value < 0.81f) 
		{
            RaycastHit hit;

            // Casts 20 units down from the player's x and y at the spawn z. The hit collider's
            // parent must carry a TrackSegment, and bridges never receive obstacles.
            if (Physics.Raycast(new Vector3(player.transform.position.x, player.transform.position.y, spawnZPosition), -player.transform.up, out hit, 20))
            {
                TrackSegment ts = hit.collider.transform.parent.GetComponent<TrackSegment>();

                if (ts != null && ts.Type != TrackSegmentType.Bridge)
                {
                    GameObject obstacle;
                    Obstacle prefabObstacle = obstaclePrefabs[Random.Range(0, obstaclePrefabs.Length)];

                    if (prefabObstacle.Type == ObstacleType.Standalone)
                    {
                        // A standalone obstacle is skipped if an obstacle still ahead of the
                        // player already sits at exactly this lane's x. Otherwise it is placed at
                        // height 1.
                        int line = ts.GetPositionForObstacle();
                        IEnumerable<GameObject> sameLineObstacle = obstacles.Where(obs => obs.transform.position.x == line * distBetweenRoads && obs.transform.position.z > player.transform.position.z);

                        if (!sameLineObstacle.Any())
                        {
                            obstacle = (GameObject)Instantiate(prefabObstacle.gameObject, new Vector3(line * distBetweenRoads, 1, spawnZPosition), Quaternion.identity);
                            obstacle.transform.parent = m_Transform;
                            obstacles.Add(obstacle);
                        }

                    }
                    else
                    {
                        // Non-standalone obstacles sit at height 0, at x 0 when centered and
                        // otherwise in the chosen lane.
                        int firstLine = ts.GetPositionForObstacle();
                        

                      obstacle = (GameObject)Instantiate(prefabObstacle.gameObject, new Vector3(prefabObstacle.isCentered ? 0 : firstLine * distBetweenRoads, 0, spawnZPosition), Quaternion.identity);
                           
                            obstacle.transform.parent = m_Transform;
                            obstacles.Add(obstacle);
                       





            

                        // Half the time, a non-centered first obstacle gets a partner in the same
                        // row. The partner is a newly drawn prefab that is neither centered nor
                        // standalone and sits in a different lane; if the draw fails that test,
                        // the row keeps one obstacle.
                        if (Random.value < 0.5f && !prefabObstacle.isCentered)
                        {
                            prefabObstacle = obstaclePrefabs[Random.Range(0, obstaclePrefabs.Length)];

                            int secondLine = ts.GetPositionForObstacle();
                            if (!prefabObstacle.isCentered && firstLine != secondLine && prefabObstacle.Type != ObstacleType.Standalone)
                            {
                                    obstacle = (GameObject)Instantiate(prefabObstacle.gameObject, new Vector3(prefabObstacle.isCentered ? 0 : secondLine * distBetweenRoads, 0, spawnZPosition), Quaternion.identity); 
                                
                                obstacle.transform.parent = m_Transform;
                                obstacles.Add(obstacle);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// When due, lays up to five coins 4 units apart, starting halfway along the sight distance.
    /// The lane comes from the first segment hit and is re-picked on entering a segment where it is
    /// not open. A coin is lifted to height 1.5 when a non-standalone obstacle lies below it or
    /// within 4 units ahead or behind; otherwise it sits at 0.5. rayZ advances only when a coin is
    /// placed, so an iteration that places nothing leaves the next one at the same z.
    /// </summary>
    void GenerateCoins()
    {
        if (player.timer < timeToGenerateCoins)
        {
            return;
        }

        if (player.timer >= timeToGenerateCoins)
        {
            // Five attempts, so at most five coins per run.
            int rayX = 5;
            float rayZ = player.SightLimit() - player.sightDistance / 2;
            bool isNotFirstRay = false;

            TrackSegment tmpSegment = null;
            int line = 0;

            for (int i = 0; i < rayX; i++)
            {
                RaycastHit hit;
                if (Physics.Raycast(new Vector3(line, 0.7f, rayZ), -player.transform.up, out hit, 3f, 1 << LayerMask.NameToLayer("TrackSegment")))
                {
                    TrackSegment ts = hit.collider.transform.parent.GetComponent<TrackSegment>();

                    if (ts != null)
                    {
                        if (!isNotFirstRay)
                        {
                            line = ts.GetPositionForObstacle();
                            
                            isNotFirstRay = true;
                        }

                        // The lane is rechecked only when the ray reaches a different segment, so
                        // it holds steady within one segment.
                        if (tmpSegment != ts)
                        {
                            tmpSegment = ts;
                            
                            if (!ts.IsLineEmpty(line))
                            {
                                line = ts.GetPositionForObstacle();
                                
                            }
                        }


                        // Looks for an obstacle directly below, within 1 unit, on the Obstacle
                        // layer.
                        if (Physics.Raycast(new Vector3(line, 0.7f, rayZ), -player.transform.up, out hit, 1, 1 << LayerMask.NameToLayer("Obstacle")))
                        {
                            Obstacle obs = hit.collider.transform.parent.GetComponent<Obstacle>();

                            if (obs != null && obs.Type != ObstacleType.Standalone)
                            {
                                GameObject coin = (GameObject)Instantiate(coinPrefab, new Vector3(line * distBetweenRoads, 1.5f, rayZ), Quaternion.identity);
                                rayZ += 4;

                                coins.Add(coin);
                            }
                        }
                        else if (Physics.Raycast(new Vector3(line, 0.5f, rayZ), player.transform.forward, out hit, 4, 1 << LayerMask.NameToLayer("Obstacle")) ||
                            Physics.Raycast(new Vector3(line, 0.5f, rayZ), -player.transform.forward, out hit, 4, 1 << LayerMask.NameToLayer("Obstacle")))
                        {
                            Obstacle forwardObs = hit.collider.transform.parent.GetComponent<Obstacle>();

                            if (forwardObs != null && forwardObs.Type != ObstacleType.Standalone)
                            {
                                GameObject coin = (GameObject)Instantiate(coinPrefab, new Vector3(line * distBetweenRoads, 1.5f, rayZ), Quaternion.identity);
                                rayZ += 4;

                                coins.Add(coin);
                            }
                        }
                        else
                        {
                            GameObject coin = (GameObject)Instantiate(coinPrefab, new Vector3(line * distBetweenRoads, 0.5f, rayZ), Quaternion.identity);
                            rayZ += 4;

                            coins.Add(coin);
                        }
                    }
                }
            }

            // The next run is scheduled even when no coin was placed.
            timeToGenerateCoins = player.timer + timeBetweenGoldLines;
        }
    }

    /// <summary>
    /// When due, places one random powerup at the same mid-sight z, in a lane from the segment
    /// under the player's x. Unlike coins, it is lifted to 1.5 by any obstacle below or within 4
    /// units, standalone included.
    /// </summary>
    void GeneratePowerups()
    {
        if (player.timer < timeToGeneratePowerup)
        {
            return;
        }

        if (player.timer >= timeToGeneratePowerup)
        {
            RaycastHit hit;
            float rayZ = player.SightLimit() - player.sightDistance / 2;

            if (Physics.Raycast(new Vector3(player.transform.position.x, 0.7f, rayZ), -player.transform.up, out hit, 3f, 1 << LayerMask.NameToLayer("TrackSegment")))
            {
                TrackSegment ts = hit.collider.transform.parent.GetComponent<TrackSegment>();

                if (ts != null)
                {
                    int line = ts.GetPositionForObstacle();
                    if (Physics.Raycast(new Vector3(line, 1, rayZ), -player.transform.up, out hit, 1, 512))
                    {
                        Obstacle obs = hit.collider.transform.parent.GetComponent<Obstacle>();

                        if (obs != null)
                        {
                            GameObject powerup = (GameObject)Instantiate(powerupPrefabs[Random.Range(0, powerupPrefabs.Length)].gameObject, new Vector3(line * distBetweenRoads, 1.5f, rayZ), Quaternion.identity);
                            powerups.Add(powerup);
                        }
                    }
                    else if (Physics.Raycast(new Vector3(line, 0.5f, rayZ), player.transform.forward, out hit, 4, 1 << LayerMask.NameToLayer("Obstacle")) ||
                        Physics.Raycast(new Vector3(line, 0.5f, rayZ), -player.transform.forward, out hit, 4, 1 << LayerMask.NameToLayer("Obstacle")))
                    {
                        Obstacle forwardObs = hit.collider.transform.parent.GetComponent<Obstacle>();

                        if (forwardObs != null)
                        {
                            GameObject powerup = (GameObject)Instantiate(powerupPrefabs[Random.Range(0, powerupPrefabs.Length)].gameObject, new Vector3(line * distBetweenRoads, 1.5f, rayZ), Quaternion.identity);
                            rayZ += 4;

                            coins.Add(powerup);
                        }
                    }
                    else
                    {
                        GameObject powerup = (GameObject)Instantiate(powerupPrefabs[Random.Range(0, powerupPrefabs.Length)].gameObject, new Vector3(line * distBetweenRoads, 0.5f, rayZ), Quaternion.identity);
                        powerups.Add(powerup);
                    }
                }
            }

            // With int arguments the maximum is excluded, so the next powerup comes 15 to 19
            // seconds later.
            timeToGeneratePowerup = player.timer + Random.Range(15, 20);
        }
    }

    /// <summary>
    /// Removes from the front of each list every object more than 20 units behind the player,
    /// stopping at the first one that is not. This relies on each list being in ascending z order.
    /// </summary>
    void DestroyOffscreenObjects()
    {
        // If the first element in the track is offscreen destroy it
        if (track.Count > 0)
        {
            while (track[0].transform.position.z < player.transform.position.z - 20)
            {
                Destroy(track[0]);
                track.RemoveAt(0);
            }
        }


        if (foreground.Count > 0)
        {
            while (foreground[0].transform.position.z < player.transform.position.z - 20)
            {
                Destroy(foreground[0]);
                foreground.RemoveAt(0);
            }
        }

        // At least one obstacle is kept, so GenerateObstacles measures spacing from a real
        // obstacle rather than from z 0.
        if (obstacles.Count > 1)
        {
            // Get all prefabs in scene that are completely off screen
            while (obstacles[0].transform.position.z < player.transform.position.z - 20)
            {
                // DestroyImmediate removes the object at once, not at the end of the frame as
                // Destroy does.
                DestroyImmediate(obstacles[0]);
                obstacles.RemoveAt(0);
                if (obstacles.Count <= 1)
                {
                    break;
                }
            }
        }

        if (coins.Count > 0)
        {
            // Get all prefabs in scene that are completely off screen
            while (coins[0].transform.position.z < player.transform.position.z - 20)
            {
                DestroyImmediate(coins[0]);
                coins.RemoveAt(0);

                // Stops once the list is empty, so the loop condition never indexes an empty list.
                if (coins.Count <= 0)
                {
                    break;
                }
            }
        }

        if (powerups.Count > 0)
        {
            // Get all prefabs in scene that are completely off screen
            while (powerups[0].transform.position.z < player.transform.position.z - 20)
            {
                DestroyImmediate(powerups[0]);
                powerups.RemoveAt(0);

                if (powerups.Count <= 0)
                {
                    break;
                }
            }
        }
    }
}
