/*
 * Drives one creature on the NavMesh from its EntityData. Update turns the body every frame and
 * feeds the animator, then decides only every 0.1–0.25 s: a passive, afraid creature flees when
 * the player is close, an aggressive one chases a player in its view cone, and otherwise it
 * alternates Idle and Walk on timerAction. Flee, Chase and Wander queue currentMoveTarget and a
 * look target; the destination reaches the agent only once HandleRotation finishes the turn, or
 * when SetLookTarget finds no turn is needed. Wait runs Search, so the next Wander heads for a
 * trap it saw, and DestroyEntity rolls loot once.
 */
using UnityEngine;
using UnityEngine.AI;

public class EntityInWorld : MonoBehaviour, ISerializable
{
    /// <summary>
    /// Start reads speed and size from this, so it must be set, in the inspector or through Init,
    /// before the first frame.
    /// </summary>
    [SerializeField] EntityData entityData;
    private Animator animator;
    private EntityAction currentAction;

    private float timerAction;
    private Transform player;
    private NavMeshAgent agent;

    private bool hasDroppedLoot = false;

    float visionAngle = 60f; // cone de détection en degrés
    float cosAngle;           // cos(visionAngle)
    /// <summary>
    /// Counts down between decisions; decisions run only when it reaches zero.
    /// </summary>
    float thinkTimer;        // timer IA
    Vector3 currentLookTarget;
    float currentRotationSpeed = 4f;
    bool shouldRotate = false;


    /// <summary>
    /// Vector3.zero means no trap was seen by the last Search.
    /// </summary>
    private Vector3 trapFound = Vector3.zero;

    /// <summary>
    /// A destination queued until the body faces it.
    /// </summary>
    bool hasMoveTarget = false;
    Vector3 currentMoveTarget;

    /// <summary>
    /// Static, so every creature fills the same buffer; a single Search sees at most 10 colliders.
    /// </summary>
    static Collider[] foundCollider = new Collider[10];

    float baseOffset;
    float tesselationHeight = 0f;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        agent = GetComponent<NavMeshAgent>();

        agent.updatePosition = true;
        // Rotation comes from HandleRotation instead, so the agent never turns the body itself.
        agent.updateRotation = false;
        agent.speed = entityData.speed;
        // This value also sets the arrival test in Update and the early return in Wander.
        agent.stoppingDistance = 3f;

        tesselationHeight = 0f;
        baseOffset = agent.baseOffset;
        float sizeAdjust = 1f;

        switch (entityData.size)
        {
            case EntitySize.Small:
                sizeAdjust = 1.2f;
                break;
            case EntitySize.Medium:
                sizeAdjust = 1f;
                break;
            case EntitySize.Large:
                sizeAdjust = 0.8f;
                break;
        }

        float tesselationMulti = 0.36f;
        // With tesselationHeight at 0 the size factor has no effect: a baseOffset of 0.5 becomes
        // 0.4.
        agent.baseOffset = baseOffset + tesselationHeight * tesselationMulti * sizeAdjust - 0.1f;

        animator = GetComponent<Animator>();

        // Half the 60° cone: cos(30°) ≈ 0.866, so the dot-product tests in Update and Search pass
        // only within 30° either side of forward.
        cosAngle = Mathf.Cos(visionAngle * 0.5f * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Adds the components the creature needs when they are missing. The collider is a trigger and
    /// the rigidbody is kinematic, so the NavMeshAgent alone moves the body.
    /// </summary>
    public void Init(EntityData data)
    {
        entityData = data;
        if (entityData.fbxAsset == null)
        {
            if (GetComponent<MeshFilter>() == null)
                gameObject.AddComponent<MeshFilter>();

            if (GetComponent<MeshRenderer>() == null)
                gameObject.AddComponent<MeshRenderer>();
        }

        if (GetComponent<BoxCollider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
            gameObject.GetComponent<BoxCollider>().isTrigger = true;
        }

        if (GetComponent<Rigidbody>() == null)
        {
            gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }

        if (GetComponent<NavMeshAgent>() == null)
        {
            agent = gameObject.AddComponent<NavMeshAgent>();
        }
        else
        {
            agent = GetComponent<NavMeshAgent>();
        }

        if (GetComponent<Animator>() == null)
        {
            gameObject.AddComponent<Animator>();
        }
    }

    public void DestroyEntity()
    {
        // A second call, such as two hits in one frame, returns here and drops no loot twice.
        if (hasDroppedLoot) return;
        hasDroppedLoot = true;

        if (entityData.loot.Count == 0)
        {
            Destroy(gameObject);
            return;
        }

        for (int i = 0; i < entityData.nbOfLootPerKill; i++)
        {
            // For each roll the list is walked with a running total. With entries of 30 and 50, a
            // roll of 42 fails at 30 and passes at 80, so the second entry drops. A roll above the
            // sum drops nothing that time.
            float roll = Random.Range(0f, 100f);
            float cumulative = 0f;

            foreach (var loot in entityData.loot)
            {
                cumulative += loot.percent;

                if (roll <= cumulative)
                {
                    // An entry with no prefab still uses up the roll.
                    if (loot.prefab != null)
                    {
                        for (int j = 0; j < loot.nbOfItem; j++)
                        {
                            Vector3 offset = new Vector3(
                                Random.Range(-0.5f, 0.5f),
                                0.2f,
                                Random.Range(-0.5f, 0.5f)
                            );

                            // Items scatter up to 0.5 units sideways and start 0.2 units up.
                            Instantiate(loot.prefab, transform.position + offset, Quaternion.identity);
                        }
                    }
                    break;
                }
            }
        }

        Destroy(gameObject);
    }

    public EntityData getData()
    {
        return entityData;
    }

    public void Update()
    {
        // Skips frames before Start has found the player and the agent.
        if (player == null || agent == null)
            return;

        HandleRotation();

        float speed = agent.velocity.magnitude;
        if (speed < 0.1f) speed = 0f;

        // --- Animator ---
        bool isArrived = false;
        if (animator != null)
        {
            // Computed only when an Animator exists; without one, isArrived stays false.
            isArrived = !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance + 0.05f && speed < 0.05f;
            // Wander halves agent.speed, so a walking creature at its reduced top speed reads 1,
            // the same as a running one at full speed.
            float animSpeed = agent.velocity.magnitude / agent.speed;
            animator.SetFloat("Speed", isArrived ? 0f : animSpeed, 0.1f, Time.deltaTime);
        }

        // --- Throttling thinkTimer ---
        thinkTimer -= Time.deltaTime;
        // The action timer counts every frame's time, so waits and actions last their seconds.
        timerAction -= Time.deltaTime;
        if (thinkTimer > 0f) return;
        // Every decision below runs at this rate, while rotation and animation still update each
        // frame.
        thinkTimer = Random.Range(0.1f, 0.25f);
        // -----------------------------

        Vector3 toPlayer = player.position - transform.position;

        // Passif
        if (entityData.isPassive)
        {
            // Compares squared lengths: a distFromPlayer of 5 tests against 25.
            if (entityData.isAfraidPlayer && toPlayer.sqrMagnitude < entityData.distFromPlayer * entityData.distFromPlayer)
            {
                Flee();
                return;
            }
        }
        // Agressif
        else if (toPlayer.sqrMagnitude < entityData.distFromPlayer * entityData.distFromPlayer && toPlayer.sqrMagnitude > 11f)
        {
            // The lower bound 11 turns the chase off within about 3.3 units (√11), just outside
            // the 3-unit stopping distance.
            Vector3 toPlayerNormalized = toPlayer.normalized;

            if (Vector3.Dot(transform.forward, toPlayerNormalized) > cosAngle)
            {
                Chase();
                return;
            }
        }

        // --- Normal action management ---
        if (currentAction == EntityAction.Idle || currentAction == EntityAction.NbOfActionWithNone || isArrived)
        {
            // Only Idle and Walk advance on the timer below; a Run state goes back to Idle here
            // once isArrived is true.
            SetAction(EntityAction.Idle);
        }

        if (timerAction <= 0)
        {
            // Idle leads to Wander, which sets Walk and a new timer; Walk leads to Wait, which
            // sets Idle and timeIdle.
            if (currentAction == EntityAction.Idle)
            {
                Wander();
            }
            else if (currentAction == EntityAction.Walk)
            {
                Wait();
            }
        }
    }

    /// <summary>
    /// Turns at rotationSpeed × 360° per second, so a speed of 4 turns 1440° per second. Within 3°
    /// of the target it stops turning and sends any queued destination to the agent.
    /// </summary>
    void HandleRotation()
    {
        if (!shouldRotate)
            return;

        Vector3 dir = currentLookTarget - transform.position;
        dir.y = 0;

        // A target almost directly under the creature gives LookRotation no direction, so the turn
        // is skipped.
        if (dir.sqrMagnitude < 0.001f)
            return;

        Quaternion targetRot = Quaternion.LookRotation(dir);

        transform.rotation = Quaternion.RotateTowards(
            transform.rotation,
            targetRot,
            currentRotationSpeed * 360f * Time.deltaTime
        );

        if (Quaternion.Angle(transform.rotation, targetRot) < 3f)
        {
            shouldRotate = false;
            if (hasMoveTarget)
            {
                agent.SetDestination(currentMoveTarget);
                hasMoveTarget = false;
            }
        }
    }




    /// <summary>
    /// Ignored while a turn is running, but callers have already replaced currentMoveTarget, so the
    /// newest move is the one sent when the turn ends.
    /// </summary>
    void SetLookTarget(Vector3 targetPos, float rotationSpeed = 4f)
    {
        // Ne pas spammer si on est déjà en rotation
        if (shouldRotate) return;

        // Seuil pour ignorer les petites variations de target
        float distanceThreshold = 0.5f;

        // A target within 0.5 units of the current look target starts no turn, so a move queued
        // for it starts here: a lured animal that stopped on its way goes on to the trap.
        if (Vector3.Distance(currentLookTarget, targetPos) < distanceThreshold)
        {
            if (hasMoveTarget)
            {
                agent.SetDestination(currentMoveTarget);
                hasMoveTarget = false;
            }
            return;
        }

        currentLookTarget = targetPos;
        currentRotationSpeed = rotationSpeed;
        shouldRotate = true;
    }





    /// <summary>
    /// Aims wanderRadius units straight away from the player. If no NavMesh point lies within that
    /// radius, nothing new is queued, but the state is still Run.
    /// </summary>
    void Flee()
    {
        SetAction(EntityAction.Run);
        agent.isStopped = false;

        Vector3 fleeDir = (transform.position - player.position).normalized;

        if (NavMesh.SamplePosition(
            transform.position + fleeDir * entityData.wanderRadius,
            out NavMeshHit hit,
            entityData.wanderRadius,
            NavMesh.AllAreas))
        {
            currentMoveTarget = hit.position;
            hasMoveTarget = true;

            // Full speed, where Wander uses half.
            agent.speed = entityData.speed;

            // on regarde là où on va, pas le joueur
            SetLookTarget(hit.position, 8f);
        }
    }

    void Chase()
    {
        SetAction(EntityAction.Run);
        agent.speed = entityData.speed;
        agent.isStopped = false;

        // The player's position is taken now; each decision tick that still meets the chase test
        // refreshes it.
        currentMoveTarget = player.position;
        hasMoveTarget = true;

        // petite rotation vers le joueur
        SetLookTarget(player.position, 5f); // rotationSpeed modérée
    }

    void Wander()
    {
        // Still walking a path, so no new target is chosen; timerAction is not reset, so the next
        // tick tries again.
        if (agent.hasPath && agent.remainingDistance > agent.stoppingDistance) return;

        SetAction(EntityAction.Walk);
        agent.isStopped = false;

        Vector3 targetPoint;

        if (trapFound != Vector3.zero)
        {
            targetPoint = trapFound;
        }
        else
        {
            // A random heading within ±60° of forward, 3 units to wanderRadius away.
            float angle = Random.Range(-visionAngle, visionAngle);
            Vector3 dir = Quaternion.Euler(0f, angle, 0f) * transform.forward;
            float dist = Random.Range(3f, entityData.wanderRadius);
            targetPoint = transform.position + dir * dist;
        }

        if (NavMesh.SamplePosition(targetPoint, out NavMeshHit hit, entityData.wanderRadius, NavMesh.AllAreas))
        {
            currentMoveTarget = hit.position;
            hasMoveTarget = true;

            agent.speed = entityData.speed / 2f;

            // rotation douce vers la destination
            SetLookTarget(hit.position, 2f);
        }

        // Set even when sampling fails, so the creature still goes to Wait later.
        timerAction = Random.Range(entityData.minActionTime, entityData.maxActionTime);
    }



    void Wait()
    {
        // Search runs before the stop, so the trap it sees becomes the next Wander target.
        Search();

        SetAction(EntityAction.Idle);
        timerAction = entityData.timeIdle;
        if (agent.hasPath) agent.ResetPath();
    }


    /// <summary>
    /// Clears trapFound, then keeps the first trap in collider order that fits this size, lies
    /// within wanderRadius and is inside the view cone.
    /// </summary>
    void Search()
    {
        trapFound = Vector3.zero;

        int nb = Physics.OverlapSphereNonAlloc(transform.position, entityData.wanderRadius, foundCollider);


        for (int i = 0; i < nb; i++)
        {
            Trap trap = foundCollider[i].GetComponent<Trap>();
            // Compares by enum order as Trap does: this size must be the trap's size or smaller.
            if (trap != null && entityData.size <= trap.acceptableSize)
            {
                Vector3 dir = trap.transform.position - transform.position;
                // The sphere returns colliders that only touch it, so the trap's centre can still
                // lie outside the radius.
                if (dir.sqrMagnitude > entityData.wanderRadius * entityData.wanderRadius) continue;
                if (Vector3.Dot(transform.forward, dir.normalized) < cosAngle) continue;
                trapFound = trap.transform.position;
                break;
            }
        }
    }

    /// <summary>
    /// The animator's State integer is the enum value, and it is sent only when the action changes.
    /// </summary>
    void SetAction(EntityAction action)
    {
        if (currentAction == action) return;

        currentAction = action;
        if (animator != null)
            animator.SetInteger("State", (int)action);
    }
}
