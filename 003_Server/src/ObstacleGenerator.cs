/*
 * Places barrier and cavern obstacles on a circle of spawn points as the player moves around it.
 * Start reads the level's obstacle models, builds 12 points 30 degrees apart, and fills a pool of
 * inactive obstacles, while InitGenerator sets the spacing and the probabilities, which are 0
 * until it runs. While the battle is Running, Update takes the tutorial path on level 1 or the
 * random path otherwise. Both paths map the player's angle to a slot, return obstacles left behind
 * to the pool, and activate a pooled obstacle in a newly entered slot once enough moving time has
 * passed. SpawnCave and DestroyCave manage one ground object placed ahead of actor 3.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;

public class ObstacleGenerator : MonoBehaviour
{
    private const float MinAngleBetween = 30.0f;
    private const int MaxSpawnerCount = 12;

    /// <summary>
    /// Counts slot changes in a row that rolled no obstacle; once it is above 1, the next decision
    /// always places one.
    /// </summary>
    private int missCount = 0;
    /// <summary>
    /// On the random path these two counters limit runs of one type, and on the tutorial path their
    /// parity alternates the types.
    /// </summary>
    private int barrierShowCount = 0;
    private int cavernShowCount = 0;
    private float interval = 0.0f;
    private float obstacleProb;
    private float barrierProb;
    private string barrierModel;
    private string cavernModel;
    /// <summary>
    /// Moving time since the last placement decision, compared against interval.
    /// </summary>
    private float tempInterval;

    private List<Obstacle> obstacle = new List<Obstacle>();
    private List<Vector3> spawners = new List<Vector3>();
    /// <summary>
    /// The slot index at the previous frame; a placement decision happens only when the slot
    /// changes.
    /// </summary>
    private int lastIndex = -1;
    /// <summary>
    /// Stays true on levels other than 1, where Update never recomputes it.
    /// </summary>
    private bool tutorialPassed = true;

    void Start()
    {
        Level level = Common.AssetLoader.Instance.levels.Find(l => { return l.ID == Global.WillEnter; });
        barrierModel = level.barrier;
        cavernModel = level.cavern;
        CalculateSpawners();
        SpawnObstacles();
    }

    public void InitGenerator(int enterLevel)
    {
        Level level = Common.AssetLoader.Instance.levels.Find(l => { return l.ID == enterLevel; });
        this.interval = level.interval;
        this.obstacleProb = level.obstacleProb;
        this.barrierProb = level.barrierProb;
    }

    void Update()
    {
        if(Battle.CurrentPhase == Battle.Phase.Running)
        {
            if (Global.WillEnter == 1)
            {
                tutorialPassed = RookieGuide.IsPass(RookieGuide.Phase.DodgeDown) && RookieGuide.IsPass(RookieGuide.Phase.DodgeUp);
            }

            // The tutorial path is used only on level 1, with at most two actors, while either
            // dodge phase is still unpassed.
            if(Global.WillEnter != 1 || ActorManager.Count > 2 || tutorialPassed)
            {
                UpdateObstacleTransform();
            }
            else
            {
                UpdateTeachingObstacle();
            }
        }
    }

    void UpdateTeachingObstacle()
    {
        Actor player = ActorManager.Get(0);
        if (ActorManager.Count == 0 || player == null || player.ai == null)
        {
            return;
        }
        // Calculate angle refers to local forward vector
        float angle = Vector3.Angle(Vector3.forward, player.transform.up);
        // Vector3.Angle only yields 0 to 180 degrees, so when the camera is below y = 0 the angle
        // is mirrored to cover 180 to 360.
        if (Camera.main.transform.position.y < 0.0f)
        {
            angle = 360.0f - angle;
        }
        // Shifting back one 30-degree step and wrapping turns 75 degrees into 45, which is slot 1,
        // and 10 degrees into 340, which is slot 11.
        angle -= ObstacleGenerator.MinAngleBetween;
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }

        BecameInvisible();

        int index = (int)(angle / ObstacleGenerator.MinAngleBetween);
        if (lastIndex != index)
        {
            if (tempInterval >= interval)
            {
                Obstacle.Type type = Obstacle.Type.Cavern;

                // Until DodgeDown is passed the types alternate starting with a cavern; then,
                // until DodgeUp is passed, they alternate starting with a barrier; after both are
                // passed the type is a cavern.
                if (!RookieGuide.IsPass(RookieGuide.Phase.DodgeDown))
                {
                    type = Obstacle.Type.Cavern;
                    if (cavernShowCount % 2 != 0)
                    {
                        type = Obstacle.Type.Barrier;
                    }
                    cavernShowCount++;
                }
                else if (!RookieGuide.IsPass(RookieGuide.Phase.DodgeUp))
                {
                    type = Obstacle.Type.Barrier;
                    if (barrierShowCount % 2 != 0)
                    {
                        type = Obstacle.Type.Cavern;
                    }
                    barrierShowCount++;
                }

                // Takes an inactive pooled obstacle of that type. If all of them are active
                // nothing is placed, but the timer still resets.
                Obstacle emptyObstacle = obstacle.Find(o => { return o.type == type && !o.gameObject.activeSelf; });
                if (emptyObstacle != null)
                {
                    emptyObstacle.SetActive(spawners[index]);
                }
                tempInterval = 0.0f;
            }
            lastIndex = index;
        }

        // Time accumulates only while the player is moving, so standing, idling or melee does not
        // bring the next obstacle closer.
        if(player.ai.CurrentBehavior != AI.Behavior.Standing &&
            player.ai.CurrentBehavior != AI.Behavior.Idle &&
            player.ai.CurrentBehavior != AI.Behavior.Melee)
        {
            tempInterval += Time.deltaTime;
        }
    }

    private void UpdateObstacleTransform()
    {
        Actor player = ActorManager.Get(0);
        if (ActorManager.Count == 0 || player == null || player.ai == null)
        {
            return;
        }
        // Calculate angle refers to local forward vector
        float angle = Vector3.Angle(Vector3.forward, player.transform.up);
        if (Camera.main.transform.position.y < 0.0f)
        {
            angle = 360.0f - angle;
        }
        angle -= ObstacleGenerator.MinAngleBetween;
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }

        BecameInvisible();

        int index = (int)(angle / ObstacleGenerator.MinAngleBetween);
        if(lastIndex != index)
        {
            if (tempInterval >= interval)
            {
                // Places an obstacle with probability obstacleProb, or for certain after two
                // misses in a row.
                if (UnityEngine.Random.value < obstacleProb || missCount > 1)
                {
                    float prob = UnityEngine.Random.Range(0.0f, 1.0f);
                    Obstacle.Type type = Obstacle.Type.Cavern;
                    // A barrier roll becomes a cavern once barrierShowCount exceeds 2, and the
                    // count then restarts at 1: from 0, three barrier rolls place barriers and the
                    // fourth places a cavern. Each barrier also lowers cavernShowCount and each
                    // cavern lowers barrierShowCount, so each type gives the other more room
                    // before its limit is reached.
                    if (prob < barrierProb)
                    {
                        if (barrierShowCount > 2)
                        {
                            type = Obstacle.Type.Cavern;
                            barrierShowCount = 0;
                        }
                        else
                        {
                            type = Obstacle.Type.Barrier;
                            cavernShowCount--;
                        }
                        barrierShowCount ++;
                    }
                    else
                    {
                        if (cavernShowCount > 2)
                        {
                            type = Obstacle.Type.Barrier;
                            cavernShowCount = 0;
                        }
                        else
                        {
                            type = Obstacle.Type.Cavern;
                            barrierShowCount--;
                        }
                        cavernShowCount++;
                    }

                    Obstacle emptyObstacle = obstacle.Find(o => { return o.type == type && !o.gameObject.activeSelf; });
                    if (emptyObstacle != null)
                    {
                        emptyObstacle.SetActive(spawners[index]);
                    }
                    missCount = 0;
                }
                else
                {
                    missCount ++;
                }

                tempInterval = 0.0f;
            }

            lastIndex = index;
        }

        if(player.ai.CurrentBehavior != AI.Behavior.Standing &&
            player.ai.CurrentBehavior != AI.Behavior.Idle &&
            player.ai.CurrentBehavior != AI.Behavior.Melee)
        {
            tempInterval += Time.deltaTime;
        }
    }

    void BecameInvisible()
    {
        // Deactivating an obstacle returns it to the pool. An obstacle is dropped when its
        // direction from the point EarthRadii above the player is more than 100 degrees from the
        // player's forward.
        for (int i = 0; i < obstacle.Count; i++)
        {
            if (obstacle[i].gameObject.activeSelf)
            {
                Vector3 point = ActorManager.Get(0).transform.position + ActorManager.Get(0).transform.up * Global.EarthRadii;
                Vector3 dir = (obstacle[i].transform.position - point).normalized;
                float angleDir = Vector3.Angle(ActorManager.Get(0).transform.forward, dir);
                if(angleDir > 100.0f) {
                    obstacle[i].gameObject.SetActive(false);
                }
            }
        }
    }

    private void CalculateSpawners()
    {
        spawners.Clear();
        // The first point is forward * EarthRadii, and each later point is the previous one
        // rotated -30 degrees about the x axis through the origin, so the 12 points close the full
        // circle.
        for (int i = 0; i < MaxSpawnerCount; i++)
        {
            Vector3 pos = new Vector3();
            if (i == 0)
            {
                pos = Vector3.forward * Global.EarthRadii;
            }
            else
            {
                pos = Helper.RotateAroundPoint(spawners[i - 1], Vector3.zero, Quaternion.AngleAxis(-MinAngleBetween, Vector3.right));
            }
            spawners.Add(pos);
        }
    }

    private void SpawnObstacles()
    {
        // Four loads of alternating models, each duplicated, give a pool of four barriers and four
        // caverns, all inactive.
        for (int i = 0; i < 4; i++)
        {
            bool isBarrier = i % 2 == 0;
            GameObject obj = Instantiate(Resources.Load(isBarrier ? barrierModel : cavernModel)) as GameObject;
            obj.transform.position = spawners[i];
            obj.transform.up = spawners[i].normalized;
            Obstacle o = obj.AddComponent<Obstacle>();
            o.type = isBarrier ? Obstacle.Type.Barrier : Obstacle.Type.Cavern;
            obj.SetActive(false);
            obstacle.Add(o);

            GameObject copyObj = Instantiate(obj) as GameObject;
            Obstacle copy = copyObj.GetComponent<Obstacle>();
            copyObj.SetActive(false);
            obstacle.Add(copy);
        }
    }

    private static GameObject caveObject = null;
    public static void DestroyCave()
    {
        if(caveObject != null)
        {
            UnityEngine.Object.Destroy(caveObject);
            caveObject = null;
        }
    }

    public static void SpawnCave()
    {
        Actor bird = ActorManager.Get(3);
        if(bird != null)
        {
            // The target is 6.5 speed units along actor 3's forward, moved onto the x = 0 plane,
            // and dir points from it to the origin.
            Vector3 pos = bird.transform.TransformPoint(Vector3.forward * bird.property.speed * 6.5f);
            pos.x = 0.0f;
            Vector3 dir = (new Vector3(pos.x, 0.0f, 0.0f) - pos).normalized;

            // The start point is backed off outward by HitMaxDist before casting toward the
            // origin. Only a Ground-layer hit within 50.4 units places the object, at the hit
            // point with its up along the outward direction.
            pos += -dir * Global.HitMaxDist;

            RaycastHit hit;
            if(Physics.Raycast(pos, dir, out hit, 50.4f, 1 << LayerMask.NameToLayer("Ground")))
            {
                pos = hit.point;
                Level level = Common.AssetLoader.Instance.levels.Find(l => { return l.ID == Global.WillEnter; });

                if (level != null)
                {
                    caveObject = UnityEngine.Object.Instantiate(Resources.Load(level.ground)) as GameObject;
                    caveObject.transform.up = pos.normalized;
                    caveObject.transform.position = pos;
                }
            }
        }
    }
}
