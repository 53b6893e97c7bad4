/*
 * Drives a first-person player on a Rigidbody. Each frame, Update checks ground contact and turns
 * move, sprint and jump input into a velocity adjusted for slopes and stamina. When no menu is
 * open it also applies mouse look and looked-at object interaction. It then updates survival
 * effects, the bow cursor and cheats. Hunger, thirst, cold and health are read from and written to
 * GameManager.instance, while stamina and the exhaustion flag live here. Serialize and Deserialize
 * copy tunables, flags, stamina, pitch and transform to and from a GlobalSave.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour, ICanInterract, ISerializable
{
    private InputAction actionMove;
    private InputAction actionJump;
    private InputAction actionLook;
    private InputAction actionSprint;
    /// <summary>
    /// Interact and Sleep map to the two G_Interract calls; EquipBow is only read by Cheats while
    /// cheat mode is on.
    /// </summary>
    private InputAction actionInteractE, actionInteractA, actionCheatEquip;
    private InputAction actionTest;

    [Header("Player Data")]
    [SerializeField]
    [Tooltip("Time to go from 100HP to 0HP in seconds")]
    private float healthLooseSpeed = 20;
    [SerializeField]
    private float staminaPoints = 100;

    [Header("Player Settings")]
    [SerializeField]
    private float walkSpeed = 3;
    [SerializeField]
    private float runSpeed = 6;
    [SerializeField]
    private float jumpForce = 5;
    [Min(0)]
    public float sensitivity = 1;
    [Min(0)]
    [SerializeField]
    public float speedMultiplier = 0.25f;

    [SerializeField]
    private float defaultSpeedMult = 0.75f;
    [SerializeField]
    private float snowShoesSpeedMult = 1.5f;

    [SerializeField]
    private float runningCost = 2.5f;
    [SerializeField]
    private float staminaThreshold = 30;

    [SerializeField]
    private float pickupRange = 4.0f;
    [SerializeField]
    private float groundedOffset = 1f;
    [SerializeField]
    private float groundedRadius = 0.5f;
    [SerializeField]
    private float jumpTimeout = 0.1f;
    [SerializeField]
    private float playerHeight = 2.0f;
    [SerializeField]
    private float slopeFriction = 0.25f;

    [Header("Slope Settings")]
    [SerializeField]
    private float maxSlopeAngle = 60f;

    [Header("View Settings")]
    [SerializeField]
    private float minRotationY = 70;
    /// <summary>
    /// Passed to Mathf.Clamp as the lower bound and minRotationY as the upper one, so with the
    /// defaults the pitch stays within -70..70 degrees.
    /// </summary>
    [SerializeField]
    private float maxRotationY = -70;


    private Rigidbody rb;
    private Animator animator;

    [Header("Player Dialogue")]
    public ConditionalDialogue thoughtsDialogue;
    public DialogueQueue dialogueQueue;
    /// <summary>
    /// These four flags latch a condition so its thought dialogue is queued once per crossing, not
    /// every frame; they are also saved and restored.
    /// </summary>
    private bool isThirsty = false;
    private bool isHunger = false;
    private bool isCold = false;
    private bool isExhausted = false;

    [Header("Player Grounded")]
    [SerializeField]
    private bool isGrounded;
    [SerializeField]
    private LayerMask groundLayers;
    [SerializeField]
    private PhysicsMaterial slopePhysicMaterial;
    /// <summary>
    /// Only used to choose the slope material's friction; isGrounded comes from this class's own
    /// sphere check.
    /// </summary>
    [SerializeField]
    private OnGroundDetection onGroundDetection;
    /// <summary>
    /// Accumulated vertical look angle. Look only stores it here and never applies it to a
    /// transform.
    /// </summary>
    public float rotationY;


    [Header("Canvas and UI")]
    [SerializeField]
    private GameObject interactPrompt;

    [SerializeField]
    private GameObject bowForAnim;
    [SerializeField]
    private GameObject bowStringForAnim;

    private float speed;
    /// <summary>
    /// Counts down while grounded and is refilled to jumpTimeout while airborne or after a jump; a
    /// jump is allowed once it reaches zero.
    /// </summary>
    private float jumpTimeoutDelta;

    [Header("LookedObject")]
    [SerializeField]
    private GameObject interractMemory;

    /// <summary>
    /// Runs once before the first Update: finds input actions by name in the project-wide action
    /// set, caches components, subscribes to GameManager events and creates the audio instances
    /// played by name later.
    /// </summary>
    void Start()
    {
        //Transfert mouse sensitivity
        sensitivity = GameManager.MouseSensitivity;
        //Get actions
        actionMove = InputSystem.actions.FindAction("Move");
        actionJump = InputSystem.actions.FindAction("Jump");
        actionLook = InputSystem.actions.FindAction("Look");
        actionSprint = InputSystem.actions.FindAction("Sprint");
        actionInteractE = InputSystem.actions.FindAction("Interact");
        actionInteractA = InputSystem.actions.FindAction("Sleep");
        actionTest = InputSystem.actions.FindAction("Test");
        actionCheatEquip = InputSystem.actions.FindAction("EquipBow");

        rb = GetComponent<Rigidbody>();
        animator = transform.GetComponentInChildren<Animator>();

        //Get mouse toggle trigger from the GameManager
        if (GameManager.instance != null)
        {
            // Subscriptions are guarded by the same null check used in OnDestroy, so they are
            // removed when the player is destroyed.
            GameManager.instance.onMouseToggle += ToggleCursor;
            GameManager.instance.onBowEvent += BowEvent;
        }


        if (interactPrompt != null)
        {
            //Update interactPrompt text with binding actionInteract display string
            interactPrompt.GetComponentInChildren<TMP_Text>().text = "[" + actionInteractE.GetBindingDisplayString(0) + "] to pick up";
        }
        //Create player audio event instances
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("PlayerEvents", AudioData.Type.EVENT_INSTANCE, "WalkSnow"));
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("PlayerEvents", AudioData.Type.EVENT_INSTANCE, "RunSnow"));
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("PlayerEvents", AudioData.Type.EVENT_INSTANCE, "OutOfBreathEvent"));    

        // The prop bow and string in the hand start hidden until a bow "start" event shows them.
        ToggleBow(false);
    }

    /// <summary>
    /// Order matters: ground detection runs before Movement so jumping and slope handling use this
    /// frame's isGrounded.
    /// </summary>
    void Update()
    {
        //Check if player is on the ground
        GroundDetection();
        //Movements manager
        Movement();
        if (actionTest.WasPressedThisFrame())
        {
            animator.SetTrigger("Bow");
        }
        //Manage animator parameters
        animator.SetFloat("Velocity", rb.linearVelocity.magnitude);
        animator.SetFloat("VelocityY", rb.linearVelocity.y);
        animator.SetBool("isGrounded", isGrounded);

        //Only do the calculation if the inventory is close
        if (InventaireBag.instance != null && !InventaireBag.instance.isInventoryOpen && GameManager.GameState != GameManager.GAME_STATE.PAUSE && !JournalToggleUI.IsJournalOpen)
        {
            Look();
            InteractWith();
        }

        //If player pick up the snowshoes set the new values for speedMultiplier and defaultSpeedMult
        if (GameManager.instance.hasSnowshoes)
        {
            UpdateDialogue(DialogueCondition.HasSnowshoes);
            speedMultiplier = snowShoesSpeedMult;
            defaultSpeedMult = snowShoesSpeedMult;
            GameManager.instance.hasSnowshoes = false;
        }

        UpdateDataPlayer();
        UpdateUIPlayer();
        Cheats();
    }

    /// <summary>
    /// Shows the bow crosshair only while the item in hand carries a Bow component.
    /// </summary>
    private void UpdateUIPlayer()
    {
        if (GameManager.instance.cursorBow != null) //Si on a la réference du cursor du bow
        {
            if (UseItems.instance.currentItemInHand != null && UseItems.instance.currentItemInHand.GetComponent<Bow>()) //Si on a le bow dans les mains
            {
                GameManager.instance.cursorBow.SetActive(true); //On met le viseur du bow
            }
            else
            {
                GameManager.instance.cursorBow.SetActive(false); //On retire le viseur du bow
            }
        }
    }

    /// <summary>
    /// For hunger, thirst and cold, 30 is the threshold. A value going from 31 to 30 queues one
    /// thought, and nothing more is queued until it rises above 30 and drops again.
    /// </summary>
    private void UpdateDataPlayer()
    {
        //Protection stats if their damaging the player
        if (GameManager.instance.HungerPoints <= 30 && !isHunger)
        {
            isHunger = true;
            UpdateDialogue(DialogueCondition.Hungry);
        }
        else if (GameManager.instance.HungerPoints > 30 && isHunger)
        {
            isHunger = false;

        }

        if (GameManager.instance.ThirstPoints <= 30 && !isThirsty)
        {
            isThirsty = true;
            UpdateDialogue(DialogueCondition.Thirsty);
        }
        else if (GameManager.instance.ThirstPoints > 30 && isThirsty)
        {
            isThirsty = false;

        }

        if (GameManager.instance.ColdPoints <= 30 && !isCold)
        {
            isCold = true;
            UpdateDialogue(DialogueCondition.Cold);
        }
        else if (GameManager.instance.ColdPoints > 30 && isCold)
        {
            isCold = false;

        }

        // The product is zero when any one of the three stats is zero, so a single empty stat is
        // enough to drain health. A healthLooseSpeed of 0 disables the drain instead of dividing
        // by zero.
        if (GameManager.instance.ColdPoints * GameManager.instance.ThirstPoints * GameManager.instance.HungerPoints <= 0 && healthLooseSpeed != 0)
        {
            // Health is floored at 0 so the check below sees exactly zero.
            GameManager.instance.healthPoints = Mathf.Max(GameManager.instance.healthPoints - 100 / healthLooseSpeed * Time.deltaTime, 0);
        }

        //Update player condition
        if (GameManager.instance.healthPoints <= 0)
        {
            // Called every frame while health stays at or below 0.
            Die();
        }

    }


    /// <summary>
    /// Each recognised condition queues the thoughts dialogue with that condition. The third
    /// argument is 2 for every condition except HasSnowshoes, which passes 1, and any other
    /// condition queues nothing.
    /// </summary>
    private void UpdateDialogue(DialogueCondition playerCondition)
    {
        if (playerCondition == DialogueCondition.Hungry)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Hungry, 2);
        }

        if (playerCondition == DialogueCondition.Thirsty)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Thirsty, 2);
        }

        if (playerCondition == DialogueCondition.Cold)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Cold, 2);
        }

        if (playerCondition == DialogueCondition.InventoryFull)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.InventoryFull, 2);
        }

        if (playerCondition == DialogueCondition.OutOfBreath)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.OutOfBreath, 2);
        }

        if (playerCondition == DialogueCondition.HasSnowshoes)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.HasSnowshoes, 1);
        }
    }


    /// <summary>
    /// Horizontal mouse movement yaws the whole body, while vertical movement only changes the
    /// stored pitch; the sign is flipped so moving the mouse up lowers rotationY.
    /// </summary>
    private void Look()
    {
        //Read input actions
        Vector2 mouseVal = actionLook.ReadValue<Vector2>();

        transform.Rotate(0f, mouseVal.x * sensitivity, 0f);
        //View Settings
        rotationY += -mouseVal.y * sensitivity;
        rotationY = Mathf.Clamp(rotationY, maxRotationY, minRotationY);
    }

    /// <summary>
    /// Fed by GameManager.onMouseToggle: a free cursor disables the look action so the view stays
    /// still while the pointer is used.
    /// </summary>
    private void ToggleCursor(bool isUnlocked)
    {
        if(isUnlocked)
        {
            actionLook.Disable();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            actionLook.Enable();
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    /// <summary>
    /// Builds the Rigidbody velocity for this frame. It picks a speed from sprint, walk or idle
    /// with stamina and exhaustion rules, applies speedMultiplier and facing, then adjusts for
    /// slopes, jump timing and death.
    /// </summary>
    private void Movement()
    {
        //Read input actions
        Vector3 direction = actionMove.ReadValue<Vector2>();
        // The 2D stick or WASD value is moved from x/y into x/z so it lies on the ground plane.
        direction.z = direction.y;
        direction.y = 0;

        //Set the slope materials behaviour depending on slope angle
        if(slopePhysicMaterial != null)
            slopePhysicMaterial.dynamicFriction = onGroundDetection.isOnGround && CalculateAngle() < maxSlopeAngle ? slopeFriction : 0;

        /* Sprint calculate
         * 2 func= staminaCost + speed
         * Check each sprint pressed and calcucate
         * */

        // An open journal or inventory stops the player: no sprint, and no speed below.
        bool menuOpen = JournalToggleUI.IsJournalOpen || (InventaireBag.instance != null && InventaireBag.instance.isInventoryOpen);
        // Sprinting needs the button held, some move input, ground contact, stamina above zero and
        // no exhaustion; failing any one falls through to the walk and recovery branch.
        if (actionSprint.IsPressed() && direction.magnitude > 0 && isGrounded && staminaPoints > 0 && !isExhausted && !menuOpen)
        {

            speed = runSpeed;
            animator.SetBool("Run", true);
            //When player presses sprint set stamina cost depletion
            if (GameManager.GameState != GameManager.GAME_STATE.PAUSE)
            {
                //On joue le son de run
                AudioManager.Instance.PlayInstance("RunSnow", AudioManager.PrimarySFX);
                AudioManager.Instance.StopEvent("WalkSnow", FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
            // Frame-rate independent drain: at the default 2.5 per second, a full bar of 100 lasts
            // 40 seconds of sprinting.
            staminaPoints -= runningCost * Time.deltaTime;

            if (staminaPoints <= 0)
            { 
                // Exhaustion blocks sprinting until stamina climbs back to staminaThreshold, even
                // though a little stamina returns right away.
                isExhausted = true;
                AudioManager.Instance.StopEvent("RunSnow", FMOD.Studio.STOP_MODE.IMMEDIATE);
                // The global audio parameter is 0 while exhausted and goes back to 1 when recovery
                // reaches the threshold.
                AudioManager.Instance.SetGlobalContinuousParameter("StaminaTresholdMet", 0);
                //Plays following sound instance
                AudioManager.Instance.PlayInstance("OutOfBreathEvent", AudioManager.PrimarySFX);
                UpdateDialogue(DialogueCondition.OutOfBreath);
            }
            }
        else {
            AudioManager.Instance.StopEvent("RunSnow", FMOD.Studio.STOP_MODE.IMMEDIATE);
            animator.SetBool("Run", false);
            //Else when he is not sprinting restore stamina 
            staminaPoints += runningCost * Time.deltaTime * 2;

            //If exhausted wait for threshold of stamina before resetting player stamina
            if (isExhausted)
            {
                if(staminaPoints >= staminaThreshold)
                {
                    isExhausted = false;
                    AudioManager.Instance.SetGlobalContinuousParameter("StaminaTresholdMet", 1);
                }
            }

            // Speed is forced to 0 while the journal or inventory is open. This is done here, in
            // the non-sprint branch, which an open journal or inventory always takes.
            if (direction == Vector3.zero || menuOpen)
            {
                speed = 0;
                AudioManager.Instance.StopEvent("WalkSnow", FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
            else
            {
                speed = walkSpeed;
            }
        }
        // The walk sound is started every frame while there is input, sprint is not held, health
        // is above zero and the game is not paused.
        if (direction!= Vector3.zero && !actionSprint.IsPressed()  && GameManager.instance.healthPoints > 0 && GameManager.GameState!=GameManager.GAME_STATE.PAUSE)
        {
            AudioManager.Instance.PlayInstance("WalkSnow", AudioManager.PrimarySFX);
        }
        //Clamp stamina points 
        speed *= speedMultiplier;
        // The clamp runs after both branches, so a drain below zero or a refill above 100 is
        // trimmed in the same frame.
        staminaPoints = Mathf.Clamp(staminaPoints, 0, 100);
        //On calcule la direction grâce à la rotation de la caméra
        direction = transform.rotation * direction * speed;
        //Avec la direction calculée on met la valeur du saut
        direction.y = rb.linearVelocity.y;

        if (isGrounded)
        {
            float angle = CalculateAngle();

            bool canJump = true;
            // An angle of exactly 0 counts as flat ground and keeps the falling velocity. A
            // walkable angle replaces the move with the input direction projected on the ground.
            if (angle < maxSlopeAngle && angle != 0)
            {
                direction.y = 0;
                // GetSlopeMoveDirection returns a unit vector, so multiplying by speed restores
                // the intended magnitude along the slope; zero input stays zero.
                direction = GetSlopeMoveDirection(direction) * speed;
            }
            else
            {
                // Too steep a slope removes horizontal motion, pushes down at 5 units per second
                // and forbids jumping.
                if (angle >= maxSlopeAngle)
                {
                    direction.x = 0;
                    direction.z = 0;
                    direction.y = -5;
                    canJump = false;
                }
            }

            if (jumpTimeoutDelta >= 0.0f)
            {
                jumpTimeoutDelta -= Time.deltaTime;
                // While the timeout is still running, the Rigidbody's vertical velocity overrides
                // the slope values set above.
                direction.y = rb.linearVelocity.y;
            }

            //Saut + gestion des collisions caméra
            if ((actionJump.WasPressedThisFrame() && jumpTimeoutDelta <= 0.0f) && canJump && GameManager.instance.healthPoints > 0)
            {
                // Jumping adds to the current vertical velocity, and the timeout is re-armed so a
                // held or repeated press cannot jump again for jumpTimeout seconds.
                direction.y += jumpForce;
                animator.SetTrigger("Jump");
                jumpTimeoutDelta = jumpTimeout;
            }
        }
        else
        {
            // Being airborne keeps the timeout full, so after landing the player waits jumpTimeout
            // before jumping.
            jumpTimeoutDelta = jumpTimeout;
        }
        if (GameManager.instance.healthPoints > 0)
        {
            rb.linearVelocity = direction;
        }
        else
        {
            // A dead player keeps falling under gravity but gets no horizontal movement.
            direction = Vector3.zero;
            direction.y = rb.linearVelocity.y;
            rb.linearVelocity = direction;
        }

    }

    /// <summary>
    /// Returns the angle in degrees between up and the nearest ground surface under the player, or
    /// 0 when the ground sphere touches nothing.
    /// </summary>
    private float CalculateAngle()
    {
        RaycastHit hit = new RaycastHit();
        // Starts at 10 so any contact found by the 0.5-radius sphere is closer and replaces it.
        float closestDistance = 10;
        float closestAngle = 0;

        Vector3 playerPos = transform.position;
        playerPos.y -= groundedOffset;

        Collider[] hitColliders = Physics.OverlapSphere(playerPos, groundedRadius, groundLayers);
        foreach (Collider collider in hitColliders)
        {
            System.Type colliderType = collider.GetType();
            // Box, sphere and capsule colliders support ClosestPoint, so their normal is taken
            // from the contact point toward the sphere centre; other collider types fall back to a
            // downward raycast.
            if (colliderType == typeof(BoxCollider) || colliderType == typeof(SphereCollider) || colliderType == typeof(CapsuleCollider))
            {
                Debug.DrawLine(playerPos, collider.ClosestPoint(playerPos), Color.red);
                float distance = Vector3.Distance(playerPos, collider.ClosestPoint(playerPos));
                if (distance < closestDistance)
                {
                    hit.normal = (playerPos - collider.ClosestPoint(playerPos)).normalized;
                    Debug.DrawLine(playerPos, playerPos + hit.normal, Color.green);
                    closestDistance = distance;
                    closestAngle = Vector3.Angle(hit.normal, Vector3.up);
                }
            }
            else
            {
                // The ray starts at the pivot and reaches half the player height plus 0.5, which
                // is 1.5 units with the defaults.
                if (Physics.Raycast(transform.position, Vector3.down, out hit, playerHeight / 2 + 0.5f, groundLayers))
                {
                    float distance = Vector3.Distance(playerPos, hit.point);
                    if (distance < closestDistance)
                    {
                        Debug.DrawLine(playerPos, playerPos + hit.normal, Color.green);
                        closestDistance = distance;
                        closestAngle = Vector3.Angle(hit.normal, Vector3.up);
                    }
                }
            }
        }

        return closestAngle;
    }

    private Vector3 GetSlopeMoveDirection(Vector3 direction)
    {
        // Projects the move onto the surface under the player and normalizes it. With no hit
        // within reach, the input is returned unchanged.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, playerHeight / 2 + 0.5f, groundLayers))
        {
            return Vector3.ProjectOnPlane(direction, hit.normal).normalized;
        }

        return direction;
    }

    /// <summary>
    /// The player counts as grounded when any collider on groundLayers overlaps the sphere below
    /// the pivot; the flag is cleared first so losing contact takes effect at once.
    /// </summary>
    private void GroundDetection()
    {
        Vector3 playerPos = transform.position;
        playerPos.y -= groundedOffset;
        //On reset la valeur pour vérifier
        isGrounded = false;
        Collider[] hitColliders = Physics.OverlapSphere(playerPos, groundedRadius, groundLayers);
        foreach (Collider collider in hitColliders)
        {
            isGrounded = true;
            Debug.DrawLine(playerPos, playerPos - new Vector3(0, groundedRadius, 0));
        }
    }

    //Première fonction pour gérer le contact avec ObjectInteractible
    private void InteractWith()
    {
        // Casts from the main camera along its view across all layers up to pickupRange, ignoring
        // trigger colliders. hit.transform is the Rigidbody's transform when the collider has one.
        if (Physics.Raycast(new Ray(Camera.main.gameObject.transform.position, Camera.main.gameObject.transform.forward), out RaycastHit hit, pickupRange, ~0, QueryTriggerInteraction.Ignore))
        {
            GameObject objectOnView = hit.transform.gameObject;
            G_Interract objectToMemorise = interractMemory != null ? interractMemory.GetComponent<G_Interract>() : null;
            if (objectOnView != null)
            {
                // A new target first tells the previous G_Interract it is no longer looked at,
                // then tells the new one, and is remembered even if it has no G_Interract.
                if (interractMemory != objectOnView)
                {
                    G_Interract objectOnViewScript = objectOnView.GetComponent<G_Interract>();
                    if (objectToMemorise != null)
                        objectToMemorise.AgentDontLookAtMeAnymore();
                    if (objectOnViewScript != null)
                        objectOnViewScript.AgentLookAtMe(gameObject);
                    interractMemory = objectOnView;
                }
                else
                {
                    // Presses only count on a frame when the same object was already remembered,
                    // so the first frame on a new target cannot interact; Interact takes priority
                    // over Sleep.
                    if (actionInteractE.WasPressedThisDynamicUpdate())
                    {
                        if (objectToMemorise != null)
                            objectToMemorise.Interract_E();
                    }
                    else if (actionInteractA.WasPressedThisDynamicUpdate())
                    {
                        if (objectToMemorise != null)
                            objectToMemorise.Interract_A();
                    }
                }
            }
        }
        else
        {
            // Nothing is hit (the sky, or out of reach): the last object is not looked at anymore.
            G_Interract objectToMemorise = interractMemory != null ? interractMemory.GetComponent<G_Interract>() : null;
            if (interractMemory != null)
            {
                if (objectToMemorise != null)
                    objectToMemorise.AgentDontLookAtMeAnymore();
                interractMemory = null;
            }
        }
    }

    //Deuxième fonction pour gérer le contact avec ItemInWorld
    private void InteractWithObject()
    {
        // Unlike InteractWith, this ray only hits the Interactible layer and looks for an
        // ItemInWorld on the hit object or its parents.
        LayerMask layerMask = LayerMask.GetMask("Interactible");

        if (Physics.Raycast(new Ray(Camera.main.gameObject.transform.position, Camera.main.gameObject.transform.forward), out RaycastHit hit, pickupRange, layerMask))
        {
            ItemInWorld itemInWorld = hit.collider.GetComponentInParent<ItemInWorld>();

            if (itemInWorld != null)
            {
                if (interactPrompt != null)
                {
                    interactPrompt.gameObject.SetActive(true);
                }
                if (actionInteractE.WasPressedThisDynamicUpdate())
                {
                    ItemData itemData = itemInWorld.getData();

                    // The item's transform is kept so its prefab can be respawned at the same
                    // position when the inventory refuses it.
                    Transform oldTransform = itemInWorld.transform;
                    itemInWorld.Destroy();

                    // A bagpack or tent is handled by its own system and never reaches
                    // AddItemToInventory.
                    if (itemData.Key == "bagpack")
                    {
                        InventaireBag.instance.haveBagPack = true;
                    }
                    else if (itemData.Key == "tent")
                    {
                        PlacedItems.instance.Pickup();
                    }
                    else if (InventaireBag.instance.AddItemToInventory(itemData))
                    {
                        if (itemData.Key == "radio")
                        {
                            // A radio or antenna pickup also shows its story dialogue through
                            // DynamicDialogueManager.
                            DynamicDialogueManager.Instance.ShowStoryDialogue(thoughtsDialogue, StoryEvent.PickUpRadio);
                        }
                        if (itemData.Key == "antenna")
                        {
                            DynamicDialogueManager.Instance.ShowStoryDialogue(thoughtsDialogue, StoryEvent.PickUpAntenna);
                        }
                        else
                        {
                            UpdateDialogue(DialogueCondition.FoundItem);
                        }

                    }
                    else
                    {
                        // AddItemToInventory returned false, so the world item is recreated at its
                        // old position and the full-inventory thought is queued.
                        Instantiate(itemData.WorldPrefab, oldTransform.position, Quaternion.identity);
                        UpdateDialogue(DialogueCondition.InventoryFull);
                    }
                }
            }
            else if (interactPrompt != null)
            {
                interactPrompt.gameObject.SetActive(false);
            }
        }
        else if (interactPrompt != null)
        {
            //On met le background de l'interact prompt à inactif sinon
            interactPrompt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the prop bow and its string used by the draw animation; either may be
    /// unassigned.
    /// </summary>
    private void ToggleBow(bool _equip)
    {
        //Check if there is a prop bow at our hand
        if (bowForAnim != null)
        {
            //Set prop bow activity according to the bool given
            bowForAnim.SetActive(_equip);
        }
        //Check if there is a prop bow string at our hand
        if (bowStringForAnim != null)
        {
            //Set prop bow string activity according to the bool given
            bowStringForAnim.SetActive(_equip);
        }
    }
    private void BowEvent(string eventType)
    {
        // Lowercasing lets "Start" and "START" match the same case labels.
        eventType = eventType.ToLower();

        switch (eventType)
        {
            //When player press the button
            case "start":
                BowStart();
                break;
            //When player released the button 
            case "release":
                BowRelease();
                break;
            default:
                Debug.LogWarning("Unknown Bow Event: " + eventType);
                break;
        }
    }

    /// <summary>
    /// Hides the real held item's mesh and shows the prop bow so only one bow is visible while the
    /// draw animation plays.
    /// </summary>
    private void BowStart()
    {
        //On désactive le modèle avant de lancer l'anim
        UseItems.instance.currentItemInHand.GetComponent<MeshRenderer>().enabled = false;
        
        //Met le bow pour l'anim quoi
        ToggleBow(true);

        //Anim 
        animator.SetBool("Bow", true);
        // Resets the animator speed to normal playback for the draw.
        animator.speed = 1;
    }

    private void BowRelease()
    {
        //Déclenche l'anim quoi
        animator.SetBool("Bow", false);
    }

    /// <summary>
    /// Public so it can be called when the release animation ends. It hides the prop bow and shows
    /// the held item's mesh again.
    /// </summary>
    public void BowRemove()
    {
        //Enlève le bow à la fin de l'anim quoi
        ToggleBow(false);
        UseItems.instance.currentItemInHand.GetComponent<MeshRenderer>().enabled = true;
    }

    private void Die()
    {
        // The loadSaveOnStart flag decides whether death quits the application or goes through the
        // save system.
        SaveManager saveManager = FindAnyObjectByType<SaveManager>();

        //If we're in tutorial, quit the game
        if (!saveManager.loadSaveOnStart)
        {
            Application.Quit();
            return;
        }
        //Auto save mode off so all modes are on auto save
        if (GameManager.instance.difficulty < 3)
        {
            saveManager.Load();
        }//Manual mode on so the game restarts by destroying save and going to menu
        else
        {
            SaveManager.DeleteSave(SaveManager.getDirectoryName(saveManager.SavePath));
            SceneManager.LoadScene("Menu");
        }
    }

    /// <summary>
    /// Only active in cheat mode. It spawns a bow into an empty hand, forces speedMultiplier every
    /// frame, and handles teleport requests.
    /// </summary>
    private void Cheats()
    {
        if (GameManager.instance.cheatMode)
        {
            if (actionCheatEquip.IsPressed() && UseItems.instance.currentItemInHand == null)
            {
                UseItems.instance.currentItemInHand = Instantiate(ItemDatabase.Instance.Get("bow").WorldPrefab);
                // The ultraBow flag is flipped each time a bow is spawned this way, not set.
                GameManager.instance.ultraBow = !GameManager.instance.ultraBow;
                if (GameManager.instance.cursorBow != null)
                {
                    UseItems.instance.currentItemInHand.GetComponent<Bow>().bowCursor = GameManager.instance.cursorBow;
                }
            }

            if (GameManager.instance.superSpeed)
            {
                speedMultiplier = 5;
            }
            else
            {
                speedMultiplier = defaultSpeedMult;
            }

            if (GameManager.instance.spawn)
            {
                // Each spawn flag teleports to a fixed world position and is then cleared, so a
                // request moves the player once.
                transform.position = new Vector3(531.18f, 455.77f, 3056.74f);
                GameManager.instance.spawn = false;
            }

            if (GameManager.instance.spawn1)
            {
                transform.position = new Vector3(1099.638f, 389.68f, 3113.411f);
                GameManager.instance.spawn1 = false;
            }

            if (GameManager.instance.spawn2)
            {
                transform.position = new Vector3(1139.46f, 300.89f, 2395.71f);
                GameManager.instance.spawn2 = false;
            }

            if (GameManager.instance.spawn3)
            {
                transform.position = new Vector3(815.75f, 234.94f, 1164.45f);
                GameManager.instance.spawn3 = false;
            }

            if (GameManager.instance.spawn4)
            {
                transform.position = new Vector3(642.356f, 251.146f, 1355.911f);
                GameManager.instance.spawn4 = false;
            }
        }
    }

    /// <summary>
    /// Writes tunables, condition flags, stamina, pitch and the world transform into save.player
    /// and always reports success.
    /// </summary>
    public virtual bool Serialize(GlobalSave save)
    {
        save.player.healthLooseSpeed = healthLooseSpeed;
        save.player.staminaPoints = staminaPoints;

        save.player.isThirsty = isThirsty;
        save.player.isHunger = isHunger;
        save.player.isCold = isCold;
        save.player.isExhausted = isExhausted;

        save.player.walkSpeed = walkSpeed;
        save.player.runSpeed = runSpeed;

        save.player.jumpForce = jumpForce;

        save.player.sensitivity = sensitivity;
        save.player.speedMultiplier = speedMultiplier;

        save.player.runningCost = runningCost;
        // The save field named staminaRestoreValue holds staminaThreshold, and Deserialize reads
        // it back the same way.
        save.player.staminaRestoreValue = staminaThreshold;
        save.player.rotationY = rotationY;
        save.player.position = transform.position;
        save.player.rotation = transform.rotation;

        return true;
    }

    /// <summary>
    /// Restores the same fields written by Serialize. The condition flags come back too, so a
    /// condition still below its threshold does not queue its thought again after loading.
    /// </summary>
    public virtual bool Deserialize(GlobalSave save)
    {
        healthLooseSpeed = save.player.healthLooseSpeed;
        staminaPoints = save.player.staminaPoints;

        isThirsty = save.player.isThirsty;
        isHunger = save.player.isHunger;
        isCold = save.player.isCold;
        isExhausted = save.player.isExhausted;

        walkSpeed = save.player.walkSpeed;
        runSpeed = save.player.runSpeed;

        jumpForce = save.player.jumpForce;

        sensitivity = save.player.sensitivity;
        speedMultiplier = save.player.speedMultiplier;

        runningCost = save.player.runningCost;
        staminaThreshold = save.player.staminaRestoreValue;
        rotationY = save.player.rotationY;
        transform.position = save.player.position;
        transform.rotation = save.player.rotation;

        return true;
    }

    /// <summary>
    /// Removes both GameManager handlers added in Start so the manager does not call into a
    /// destroyed player.
    /// </summary>
    private void OnDestroy()
    {
        if(GameManager.instance != null)
        {
            //Unsubsribe the mouse toggle and bow event functions
            GameManager.instance.onMouseToggle -= ToggleCursor;
            GameManager.instance.onBowEvent -= BowEvent;
        }
    }
}
