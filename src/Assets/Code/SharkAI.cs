/*
 * Steers the shark by blending weighted steering tasks. Each frame, Update first handles the
 * raft-biting state. Otherwise it refreshes three forward raycasts and counts down to the next
 * possible raft attack. It then lets every task set its own weight, direction, speed and speed
 * weight through updateTask, and sums them into one heading and target speed that the shark eases
 * toward. Tasks are added in Start, by onPlayerHitShark (RunAway) and by startAttackingRaft
 * (AttackRaft). RunAway and AttackRaft entries are removed again by the shark's own code. The
 * static Singleton, set in Start, lets moveSharkSomewhereElse reach the shark.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharkAI : MonoBehaviour
{
    /// <summary>
    /// When false, Update stops counting down toward raft attacks.
    /// </summary>
    private bool bAllowAttack = true;

    /// <summary>
    /// Active steering tasks. Update updates them in reverse order so a task may remove itself,
    /// then blends all of them.
    /// </summary>
    private List<SharkTask> tasks = new List<SharkTask>();

    public Animator animator;

    enum SharkTaskType
    {
        FollowPlayerOnRaft,
        AttackPlayerIfInWater,
        AvoidForwardCollision,
        RoamAround,
        DontGoTooFar,
        RunAway,
        AttackRaft,
        BeScaredOfPlayerHoldingTorch,
    };

    /// <summary>
    /// One steering behaviour's output for the current frame. weight scales its influence on
    /// direction and speed, speedWeight is its share of the speed divisor, and speedChangeMult
    /// multiplies the speed-lerp rate. timeLeft, angle, b and runAwayDir hold per-type state.
    /// </summary>
    class SharkTask
    {
        public SharkTaskType type;
        public float weight;
        public float speed;
        public Vector3 dir;
        public float timeLeft;
        public Vector3 tgPos;
        public float angle;
        public float speedWeight = 1;
        public Buildable b;
        public float speedChangeMult;
        public Vector3 runAwayDir;
    }

    float idleSpeed = 2;
    float currentSpeed = 4;
    float attackSpeed = 6;

    /// <summary>
    /// Seconds left before startAttackingRaft may be tried. Update counts it down only while the
    /// player is out of the water, and it is re-rolled from getRandomNextRaftAttackTime whenever an
    /// attack ends.
    /// </summary>
    float timeUntilNextAttackPossibiltiy = 5;
    /// <summary>
    /// Seconds since the player was last seen low in the water. Starting at 20 means Update pushes
    /// it past 20 before the first sighting, so the warning shows.
    /// </summary>
    float timeAfterLastPlayerInWater = 20;

    /// <summary>
    /// Horizontal distance within which updatePlayerDamage hurts the player.
    /// </summary>
    float damageDist = 1.5f;

    /// <summary>
    /// Makes the UI raft-attack notice fire once per attack; startAttackingRaft resets it.
    /// </summary>
    bool bDidFirstRaftBite = false;
    int mood = 0;
    /// <summary>
    /// Shared cooldown for biting the player and for damaging the raft. Update counts it down.
    /// </summary>
    float timeUntilNextDamage = 0;
    /// <summary>
    /// Recomputed each frame in updateRayCasts as 1.5 times currentSpeed.
    /// </summary>
    float sharkRayDist = 10;

    /// <summary>
    /// Used as the distance threshold in several raft-attack checks: shark to floor, player to
    /// floor, and torch to floor.
    /// </summary>
    float torchDist = 9;

    /// <summary>
    /// Hitting the shark cancels any raft bite in progress and re-rolls the attack delay. In every
    /// case it queues a RunAway task heading opposite to the shark's facing, lasting 5 to 9 seconds
    /// (the int range excludes 10).
    /// </summary>
    public void onPlayerHitShark(ItemType wpn)
    {
        if(bAttackMode)
        {
            removeTasksOfType(SharkTaskType.AttackRaft);
            timeUntilNextAttackPossibiltiy = getRandomNextRaftAttackTime();
            bAttackMode = false;

            ScoreSystem.ReportFinishedAchievment(GameAchievment.DefendRaftFromShark);
        }
        else
        {
            ScoreSystem.ReportFinishedAchievment(GameAchievment.DefendYourselfFromShark);
        }

        SharkTask tsk_run = new SharkTask();
        tsk_run.type = SharkTaskType.RunAway;
        tsk_run.runAwayDir = -transform.forward;
        tsk_run.timeLeft = Random.RandomRange(5, 10);

        tasks.Add(tsk_run);
    }

    /// <summary>
    /// Distances to the nearest layer-11 hit straight ahead, and 45 degrees right and left. The
    /// value is 9999999 when nothing is hit within sharkRayDist.
    /// </summary>
    float d_forward;
    float d_fright45;
    float d_fleft45;

    private static Ray r = new Ray();
    /// <summary>
    /// Rays start at sea level (y forced to 0) and run along the flattened facing. Their length
    /// scales with speed, so currentSpeed 4 gives 6 units.
    /// </summary>
    public void updateRayCasts()
    {
        sharkRayDist = currentSpeed * 1.5f;
        Vector3 dir_forward = transform.forward;
        dir_forward.y = 0;
        dir_forward.Normalize();

        Vector3 ray_start = transform.position;
        ray_start.y = 0;

        Vector3 dir_fright45 = (transform.forward + transform.right);
        dir_fright45.y = 0;
        dir_fright45.Normalize();
        Vector3 dir_fleft45 = (transform.forward - transform.right);
        dir_fleft45.y = 0;
        dir_fleft45.Normalize();

        r.origin = ray_start;
        r.direction = dir_forward;
        RaycastHit h;
        // Only colliders on layer 11 count as obstacles.
        int mask = 1 << 11;
        if (Physics.Raycast(r, out h, sharkRayDist, mask))
        {
            d_forward = h.distance;
        }
        else{
            d_forward = 9999999f;
        }

        r.direction = dir_fright45;
        if (Physics.Raycast(r, out h, sharkRayDist, mask))
        {
            d_fright45 = h.distance;
        }
        else
        {
            d_fright45 = 9999999f;
        }

        r.direction = dir_fleft45;
        if (Physics.Raycast(r, out h, sharkRayDist, mask))
        {
            d_fleft45 = h.distance;
        }
        else
        {
            d_fleft45 = 9999999f;
        }
    }

    bool hasTaskOfType(SharkTaskType t)
    {
        for(int i=0; i<tasks.Count; ++i)
        {
            if(tasks[i].type == t){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Decrementing i after RemoveAt re-checks the element that shifted into slot i, so adjacent
    /// matches are all removed.
    /// </summary>
    void removeTasksOfType(SharkTaskType t)
    {
        for(int i=0; i<tasks.Count; ++i)
        {
            if(tasks[i].type == t)
            {
                tasks.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Adds an AttackRaft task only if none exists and every guard passes. There must be at least
    /// two floor pieces, and the nearest floor on level 0 must have no wall at its slot. The shark
    /// must be at least torchDist from that floor, the player within torchDist of it, and no
    /// standing torch within torchDist of it. A failed guard just returns, so Update retries every
    /// frame while the countdown stays at or below zero.
    /// </summary>
    void startAttackingRaft()
    {
        if(hasTaskOfType(SharkTaskType.AttackRaft))
        {
            return;
        }

        int buildableCount = BuildSystem.Singleton.countBuildablesForType(BuildableType.Floor);
        if(buildableCount < 2)
        {
            return;
        }

        Buildable b = BuildSystem.Singleton.getNearestBuildableOnLevel(transform.position, BuildableType.Floor, 0);
        if(b == null)
        {
            return;
        }

        if(BuildSystem.Singleton.isWallAtSlot(b.gridX, b.gridY, b.gridZ))
        {
            return;
        }

        float dist_to_cur_raft = Vector3.Distance(b.transform.position, this.transform.position);
        if(dist_to_cur_raft < torchDist)
        {
            return;
        }

        if(PlayerMovement.Singleton == null)
        {
            return;
        }

        float p_distToTorch = Vector3.Distance(b.transform.position, PlayerMovement.Singleton.transform.position);
        if (p_distToTorch > torchDist)
        {
            return;
        }
               
        float d = PlayerSystem.Singleton.findMinDistToNearestStandingTorch(b.transform.position);
        if (d < torchDist)
        {
            return;
        }
        
        bDidFirstRaftBite = false;
        SharkTask tsk = new SharkTask();
        tsk.type = SharkTaskType.AttackRaft;
        tsk.b = b;
        tasks.Add(tsk);
    }

    SharkTask findTaskByType(SharkTaskType t)
    {
         for(int i=0; i<tasks.Count; ++i)
        {
            if(tasks[i].type == t){
                return tasks[i];
            }
        }

        return null;
    }

	/// <summary>
	/// Creates the helper object that RoamAround uses for rotation and seeds the task list. The
	/// RunAway task added here has timeLeft 0, so it drops out on its first update.
	/// </summary>
	void Start ()
    {
        dummy = new GameObject("SharkDummy");
        Singleton = this;

        timeUntilNextAttackPossibiltiy = getRandomNextRaftAttackTime();
        
        SharkTask t = new SharkTask();
        
        t.type = SharkTaskType.AttackPlayerIfInWater;
        tasks.Add(t);

        t = new SharkTask(); t.type = SharkTaskType.AvoidForwardCollision; tasks.Add(t);
        t = new SharkTask(); t.type = SharkTaskType.RoamAround; tasks.Add(t);
        t = new SharkTask(); t.type = SharkTaskType.DontGoTooFar; tasks.Add(t);
        t = new SharkTask(); t.type = SharkTaskType.RunAway; tasks.Add(t);
        t = new SharkTask(); t.type = SharkTaskType.BeScaredOfPlayerHoldingTorch; tasks.Add(t);

	}

    /// <summary>
    /// Shifts the shark 50 units along world x and restarts the raft-attack countdown. Start must
    /// have run so that Singleton is set.
    /// </summary>
    public static void moveSharkSomewhereElse()
    {
        Vector3 p = Singleton.transform.position;
        p.x = p.x + 50;

        Singleton.transform.position = p;
        Singleton.timeUntilNextAttackPossibiltiy = Singleton.getRandomNextRaftAttackTime();
    }

    void rotateTowards(Vector3 tg)
    {
        Vector3 to_tg = (tg - transform.position);
        to_tg.y = 0;

        Quaternion nr = Quaternion.LookRotation(to_tg, Vector3.up);

        // Turns 7% of the remaining angle per call, ignoring height.
        transform.rotation = Quaternion.Slerp(transform.rotation, nr, 0.07f);
    }

    /// <summary>
    /// Bites only when the player is within 1 unit vertically and damageDist horizontally, and the
    /// shared cooldown has run out. The next bite then waits 0.5 to 1.9 seconds: Range(5,20) gives
    /// 5 to 19, divided by 10.
    /// </summary>
    void updatePlayerDamage()
    {	
        if(PlayerMovement.Singleton == null)
        {
            return;
        }

        if (CoreGameplay.Singleton != null)
		{
			if (CoreGameplay.Singleton.IsSharkAttackPlayerDisabled)
			{
				return;
			}
		}

        Vector3 playerPos = PlayerMovement.Singleton.transform.position;

        Vector3 to_player = (playerPos - transform.position);

        if(Mathf.Abs(to_player.y) > 1)
        {
            return;
        }

        to_player.y = 0;

        float dist = to_player.magnitude;

        if(dist < damageDist && timeUntilNextDamage <= 0)
        {
            PlayerLifeFunctionsSystem.Singleton.onSharkDamage();
            timeUntilNextDamage = Random.Range(5, 20) / 10f;
        }
    }

    float calcDist2D(Vector3 tg)
    {
        Vector3 delta = (tg - transform.position);
        delta.y = 0;
        float ret = delta.magnitude;

        return ret;
    }

    /// <summary>
    /// Sets t.dir to the flattened direction toward tg, or away from it when mult is negative.
    /// Returns the horizontal distance scaled by the absolute value of mult.
    /// </summary>
    float setupDir(SharkTask t, Vector3 tg, float mult = 1)
    {
        Vector3 delta = (tg - transform.position);
        delta.y = 0;
        delta *= mult;

        float ret = delta.magnitude;

        t.dir = delta.normalized;

        return ret;
    }

    public bool isPlayerReady()
    {
        if (PlayerMovement.Singleton == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Refreshes one task's weight, direction and speed for this frame. RunAway can remove its own
    /// entry at index ti.
    /// </summary>
    public void updateTask(int ti)
    {
        SharkTask t = tasks[ti];

        if(t.type == SharkTaskType.DontGoTooFar)
        {
            Vector3 p;
            if(PlayerMovement.Singleton != null)
            {
                p = PlayerMovement.Singleton.transform.position;
            }
            else
            {
                p = Vector3.zero;
            }

            float dist = calcDist2D(p);

            // Pulls back toward the player, or toward the world origin if there is no player, once
            // more than 100 units away. Weight rises linearly: 150 units gives (150-100)/100*10 =
            // 5, and it keeps growing past 200.
            float bottom = 100;
            float top = 200;

            t.speed = 4;
           
            if(dist < bottom)
            {
                t.weight = 0;
            }
            else{
                float v = (dist - bottom) / (top - bottom);
                t.weight = v * 10f;

                setupDir(t, p);
            }
        }
        else if(t.type == SharkTaskType.BeScaredOfPlayerHoldingTorch)
        {
            if(PlayerMovement.Singleton == null)
            {
                t.weight = 0;
            }
            else
            {
                if (PlayerSystem.Singleton.isPlayerHoldingFire() == false)
                {
                    t.weight = 0;
                }
                else
                {
                    t.speed = 4;
                    t.speedWeight = 1f;
                    // Flees away from the torch-holding player. Within 25 units the weight is
                    // 5000*(1-d/25), e.g. 2000 at 15 units, which swamps the other tasks. Beyond
                    // 25 units it fades by 5 per second.
                    float distToPlayer = setupDir(t, PlayerSystem.Singleton.transform.position, -1);
                    float mult = 25;
                    if(distToPlayer > mult)
                    {
                        t.weight -= Time.deltaTime * 5;
                        if(t.weight < 0)
                        {
                            t.weight = 0;
                        }
                    }
                    else{
                        float v = 1 - distToPlayer / mult;
                        t.weight = 5000 * v;
                    }
                }
            }
        }
        else if (t.type == SharkTaskType.RunAway)
        {
            t.weight = 100;
            t.dir = t.runAwayDir;
            t.speed = 4;
            
            // A speedWeight of 2 halves this task's pull on speed. Alone it gives 4*100/(100*2) =
            // 2.
            t.speedWeight = 2;
            
            t.timeLeft -= Time.deltaTime;
            if(t.timeLeft < 0)
            {
                // Removing by index is why Update walks the task list backwards.
                tasks.RemoveAt(ti);
            }
        }
        else if (t.type == SharkTaskType.AttackRaft)
        { 
            if(t.b == null)
            {
                removeTasksOfType(SharkTaskType.AttackRaft);
                return;
            }
           
            float dist = calcDist2D(t.b.transform.position);

            t.weight = 100;
            t.speedChangeMult = 1;

            // Within 1.25 units the shark stops and enters bite mode, and speedChangeMult 10 makes
            // the speed lerp ten times faster. Between 1.25 and 2 units it surges at 8. Further
            // out it heads for the floor piece at 4, but gives up if the player is in the water.
            if (dist < 1.25f)
            { 
                t.speed = 0;
                t.speedChangeMult = 10;

                if (bDidFirstRaftBite == false)
                {
                    UIGamePlayMain.Singleton.OnSharkAttackingRaft();
                    bDidFirstRaftBite = true;
                }

                bAttackMode = true;
            }
            else if (dist < 2f)
            {
                t.speed = 8;
            }
            else
            {
                if (PlayerMovement.Singleton != null && PlayerMovement.Singleton.isInWater())
                {
                    t.speedWeight = 0;
                    t.weight = 0;
                    removeTasksOfType(SharkTaskType.AttackRaft);
                    return;
                }

                setupDir(t, t.b.transform.position);
                                
                t.speed = 4;
            }
        }
        else if(t.type == SharkTaskType.RoamAround)
        {
            t.timeLeft -= Time.deltaTime;
            t.weight = 0.5f;
            t.speed = 4;
            if(t.timeLeft <= 0)
            {
                // Every 10 to 19 seconds, picks a new heading offset of up to 15 degrees either
                // side.
                t.angle = Random.Range(-15f, 15f);
                t.timeLeft = Random.Range(10, 20);
            }

            // The dummy transform rotates a copy of the shark's pose by t.angle, so the shark
            // itself is not turned here.
            Transform wh = dummy.transform;

            wh.position = transform.position;
            wh.rotation = transform.rotation;
            wh.RotateAround(transform.position, transform.up, t.angle);


            t.dir = wh.forward;
        }
        else if(t.type == SharkTaskType.FollowPlayerOnRaft)
        {
            if(PlayerMovement.Singleton == null)
            {
                t.weight = 0;
            }
            else if(PlayerMovement.Singleton.isInWater() == false)
            {
                setupDir(t, PlayerMovement.Singleton.transform.position);
                t.weight = 1;
                t.speed = 4;
            }
            else
            {
                t.weight = 0;
            }
        }
        else if(t.type == SharkTaskType.AvoidForwardCollision)
        {
            // While the player swims, this task fades out at 4 per second instead of steering.
            if(isPlayerReady() && PlayerMovement.Singleton.isInWater())
            {
                t.weight -= Time.deltaTime * 4;
                if(t.weight < 0)
                {
                    t.weight = 0;
                }
                return;
            }

            float avoidDist = 3;
            if(d_forward > avoidDist)
            {
                t.weight -= Time.deltaTime * 2;
                if(t.weight < 0)
                {
                    t.weight = 0;
                }
                return;
            }

            // Weight grows as the obstacle nears: an obstacle 1.5 units ahead gives (1-1.5/3)*8 =
            // 4. The shark turns toward the side with more clearance, defaulting to right when the
            // two sides differ by under one unit.
            float v = 1 - d_forward / avoidDist;
            t.weight = v * 8;

            float sideDiff = Mathf.Abs(d_fleft45 - d_fright45);
            if(sideDiff < 1)
            {
                t.dir = transform.right;
            }
            else if(d_fleft45 > d_fright45)
            {
                t.dir = -transform.right;
            }
            else
            {
                t.dir = transform.right;
            }

            t.speed = 4;
        }
        else if(t.type == SharkTaskType.AttackPlayerIfInWater)
        {
            if (CoreGameplay.Singleton != null)
			{
				if (CoreGameplay.Singleton.IsSharkAttackPlayerDisabled)
				{
					t.weight = 0;
					return;
				}
			}

            if(PlayerMovement.Singleton == null)
            {
                t.weight = 0;
                return;
            }

            if(PlayerMovement.Singleton.isInWater())
            {
                Vector3 pr = PlayerMovement.Singleton.transform.position;
                if(pr.y < 0.5f)
                {
                    // The warning shows only if more than 20 seconds have passed since the player
                    // was last below y 0.5.
                    if(timeAfterLastPlayerInWater > 20)
                    {
                        UIGamePlayMain.Singleton.ShowImportantNotification("Beware! There's a shark in the water!");
                    }

                    timeAfterLastPlayerInWater = 0;
                }

                float distToPlayer = setupDir(t, PlayerMovement.Singleton.transform.position);

                t.weight = 4;
                
                // Close in, a large speedWeight makes this task dominate the speed average. Under
                // 0.5 units the target speed drops to near 0, so the shark stays on the player.
                if(distToPlayer < 0.5f)
                {
                    t.speedWeight = 32;
                    t.speed = 0;
                }
                else if(distToPlayer < 1)
                {
                    t.speedWeight = 16;
                    t.speed = 3;
                }
                else if(distToPlayer < 2)
                {
                    t.speedWeight = 16;
                    t.speed = 4.5f;
                }
                else
                {
                   t.speedWeight = 1;
                   t.speed = 5;
                }
            }
            else
            {
                t.weight = 0;
            }
        }
    }

    /// <summary>
    /// Eases the shark's height 10% per frame toward -0.3 while biting the raft and toward -0.556
    /// otherwise. It runs before the pause check, so it still applies when timeScale is 0.
    /// </summary>
    void UpdateSharkAttackAnims()
    {
        Vector3 p = this.transform.position;

        if(bAttackMode)
        {
            p.y = Mathf.Lerp(p.y, -0.3f, 0.1f);
        }
        else
        {
            p.y = Mathf.Lerp(p.y, -0.556f, 0.1f);
        }

        this.transform.position = p;
    }

    float getRandomNextRaftAttackTime()
    {
        // Higher interpreted difficulty shortens the delay: 40 to 200 seconds at a value of 1, 20
        // to 100 at 2.
        float ret = Random.Range(40f, 200f) / Main.GetDifficulityInterpreted();

        return ret;
    }

    /// <summary>
    /// True while the shark is biting the raft. Update then only applies raft damage and skips
    /// steering.
    /// </summary>
    bool bAttackMode = false;

    GameObject dummy;
	void Update ()
    {
        UpdateSharkAttackAnims();

        if(Time.timeScale == 0)
        {
            return;
        }

        if(timeUntilNextDamage >= 0)
        {
            timeUntilNextDamage -= Time.deltaTime;
        }

        timeAfterLastPlayerInWater += Time.deltaTime;

        // In bite mode, the raft piece takes damage each time the cooldown expires. The attack
        // ends when the piece is gone or applySharkDamage returns true, which re-rolls the attack
        // countdown.
        if (bAttackMode)
        {
            if(CoreGameplay.Singleton != null && CoreGameplay.Singleton.IsSharkAttackRaftDisabled)
            {
                removeTasksOfType(SharkTaskType.AttackRaft);
                timeUntilNextAttackPossibiltiy = getRandomNextRaftAttackTime();
                bAttackMode = false;
                return;
            }

            SharkTask t = findTaskByType(SharkTaskType.AttackRaft);
            if (timeUntilNextDamage <= 0)
            {
                if (t.b == null || t.b.applySharkDamage())
                {
                    removeTasksOfType(SharkTaskType.AttackRaft);
                    timeUntilNextAttackPossibiltiy = getRandomNextRaftAttackTime();
                    bAttackMode = false;
                    return;
                }

                // The next raft bite comes in 0.6 to 1 seconds, divided by difficulty.
                timeUntilNextDamage = Random.Range(0.6f, 1f) / Main.GetDifficulityInterpreted();
            }

            return;
        }
        
        updateRayCasts();

        if (CoreGameplay.Singleton != null && CoreGameplay.Singleton.IsSharkAttackRaftDisabled == false)
        {
            if (bAllowAttack)
            {
                if (isPlayerReady())
                {
                    if (!PlayerMovement.Singleton.isInWater())
                    {
                        timeUntilNextAttackPossibiltiy -= Time.deltaTime;
                        if (timeUntilNextAttackPossibiltiy <= 0)
                        {
                            startAttackingRaft();
                        }
                    }
                }
            }
        }
        
        // Walking backwards means a task that removes itself does not cause the next one to be
        // skipped.
        for(int i=tasks.Count-1; i>=0; --i)
        {
            updateTask(i);
        }
        
        animator.SetBool("IsAttacking", bAttackMode);
        animator.SetBool("IsSwimming", !bAttackMode);

        // Direction is the weighted sum of task directions. Target speed is sum(speed*weight)
        // divided by sum(weight*speedWeight), so a high speedWeight pulls the result toward that
        // task's speed. RoamAround alone (weight 0.5, speed 4) gives 2/0.5 = 4.
        float weight = 0;
        float speedTotal = 0;
        float speedWeightTotal = 0;
        Vector3 dirTotal = Vector3.zero;

        float totalSpeedChange = 1;

        for (int i=0; i<tasks.Count; ++i)
        {
            SharkTask t = tasks[i];

            weight += t.weight;
            dirTotal += t.dir * t.weight;
            speedTotal += t.speed * t.weight;
            speedWeightTotal += t.weight * t.speedWeight;
            // Zero multipliers are skipped, so tasks that never set one do not stop the speed
            // change.
            if (t.speedChangeMult != 0)
            {
                totalSpeedChange *= t.speedChangeMult;
            }
        }

        if (weight == 0)
        {
            weight = 1;
        }

        // Guards the division when every task has zero weight. speedTotal is then 0 too, so the
        // target speed is 0.
        if (speedWeightTotal == 0)
        {
            speedWeightTotal = 1;
        }
        dirTotal.Normalize();

        float targetSpeed = speedTotal / speedWeightTotal;


        Quaternion rot = Quaternion.LookRotation(dirTotal, Vector3.up);
        // Speed and rotation each close 7% of the gap per frame, with speed scaled by the product
        // of the speedChangeMult values. The shark then moves forward along its own facing.
        currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, 0.07f * totalSpeedChange);

        transform.rotation = Quaternion.Slerp(transform.rotation, rot, 0.07f);

        transform.Translate(0, 0, Time.deltaTime * currentSpeed);

        if (PlayerMovement.Singleton != null)
        {
            if (PlayerMovement.Singleton.isInWater())
            {
                updatePlayerDamage();
            }
        }
	}

    /// <summary>
    /// Set by whichever SharkAI last ran Start, and read by the static moveSharkSomewhereElse.
    /// </summary>
    private static SharkAI Singleton;
}
