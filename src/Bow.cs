/*
 * Runs the bow while it is the item in hand. Holding the click action builds a charge that narrows
 * the camera field of view and pulls the two crosshair halves inward. Releasing spawns the arrow
 * prefab from the item database, removes one arrow from the inventory and launches it toward the
 * screen-centre aim point, with an impulse equal to the charge. With no arrow in the inventory and
 * ultraBow unset, the charge stays zero and a click queues a NoArrows thought.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Bow : MonoBehaviour
{
    
    // Charge and zoom
    private float maxCharge = 40f;
    private float speedLoading = 35f;

    private float multiplierZoom = 2f;

    private float maxSpreadAngle = 5f;

    private InputAction actionLeftClick;

    private ItemData arrowData;
    [HideInInspector]
    public GameObject bowCursor;

    /// <summary>
    /// With no charge the crosshair halves sit at x offsets of ±4000; at full charge they close to
    /// ±500.
    /// </summary>
    private float baseCursorPos = 4000;
    private float maxCursorPos = 500;
    private Transform spawnPos;

    private float currentCharge;
    private float baseZoom;
    private Camera cam;

    private DialogueQueue dialogueQueue;
    public ConditionalDialogue thoughtsDialogue;

    /// <summary>
    /// Set on the first charging frame and cleared on release, so the draw sound and the "start"
    /// event fire once per draw.
    /// </summary>
    bool bowChargeActive = false;

    void Start()
    {
        actionLeftClick = InputSystem.actions.FindAction("Click");
        
        cam = Camera.main;
        spawnPos = cam.transform;
        baseZoom = cam.fieldOfView;

        arrowData = ItemDatabase.Instance.Get("arrow");

        dialogueQueue = FindFirstObjectByType<DialogueQueue>();

        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("ItemsEvent", AudioData.Type.EVENT_INSTANCE, "BowDrawn"));
    }

    void Update()
    {
        if (UseItems.instance.currentItemInHand != gameObject) return;

        // GameManager's ultraBow flag lets the bow fire with no arrow in the inventory.
        bool haveArrow = InventaireBag.instance.itemsInInventory.Exists(item => item.name == "arrow") || GameManager.instance.ultraBow;

        float targetZoom = baseZoom;
        float targetCursor = baseCursorPos;

        float normalized = currentCharge / maxCharge;

        normalized = Mathf.Clamp01(normalized);

        // SmoothStep eases the charge curve: a charge of 20 of 40 gives 0.5 before and after,
        // while 10 of 40 gives 0.25, which becomes 0.15625.
        normalized = Mathf.SmoothStep(0f, 1f, normalized);

        // At full charge the target field of view is half the base, since multiplierZoom is 2.
        targetZoom = Mathf.Lerp(baseZoom, baseZoom / multiplierZoom, normalized);
        targetCursor = Mathf.Lerp(baseCursorPos, maxCursorPos, normalized);

        // Each frame the view moves a deltaTime×10 fraction of the way, so the zoom eases toward
        // the target rather than jumping.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetZoom, Time.deltaTime * 10);

        if (bowCursor != null)
        {
            // bowCursor must have the left half as child 0 and the right half as child 1.
            RectTransform left = bowCursor.transform.GetChild(0).GetComponent<RectTransform>();
            RectTransform right = bowCursor.transform.GetChild(1).GetComponent<RectTransform>();

            left.anchoredPosition = new Vector2(-targetCursor, 0);
            right.anchoredPosition = new Vector2(targetCursor, 0);
        }

        if (haveArrow)
        {
            if (actionLeftClick.IsPressed() && speedLoading > 0)
            {
                if (!bowChargeActive)
                {
                    AudioManager.Instance.PlayInstance("BowDrawn", AudioManager.PrimarySFX);
                    bowChargeActive = true;
                    GameManager.instance.BowEvent("start");
                }

                // At 35 per second, the charge reaches the cap of 40 after about 1.14 seconds of
                // holding.
                currentCharge += Time.deltaTime * speedLoading;
                currentCharge = Mathf.Clamp(currentCharge, 0, maxCharge);
            }

            if (actionLeftClick.WasReleasedThisDynamicUpdate())
            {
                AudioManager.Instance.StopEvent("BowDrawn", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                bowChargeActive = false;
                AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference("ItemsEvent", AudioData.Type.ONESHOT, "BowRelease"), AudioManager.PrimarySFX, default);

                // The spawn point is half a unit forward and half a unit right of the camera.
                Vector3 spawnOffset = spawnPos.forward * 0.5f;
                spawnOffset += spawnPos.right * 0.5f;

                GameManager.instance.BowEvent("release");

                Ray ray = cam.ViewportPointToRay(new Vector3(.5f, .5f, 0));

                normalized = Mathf.Clamp01(currentCharge / maxCharge);

                if (arrowData.WorldPrefab != null)
                {
                    GameObject arrow = Instantiate(arrowData.WorldPrefab, spawnPos.position + spawnOffset, spawnPos.rotation);

                    InventaireBag.instance.RemoveItemFromInventory(arrowData);

                    Rigidbody rb = arrow.GetComponent<Rigidbody>();
                    Vector3 targetPoint;

                    // The arrow spawns off-centre, so aiming at the raycast hit makes its path
                    // converge on the crosshair. With no hit within 1000 units, the point 1000
                    // units along the ray is used.
                    if (Physics.Raycast(ray, out RaycastHit hit, 1000))
                    {
                        targetPoint = hit.point;
                    }
                    else
                    {
                        targetPoint = ray.origin + ray.direction * 1000;
                    }

                    Vector3 direction = (targetPoint - (spawnPos.position + spawnOffset)).normalized;

                    // The impulse magnitude equals currentCharge, so a full draw gives an impulse
                    // of 40 along the aim direction.
                    rb.AddForce(direction * currentCharge, ForceMode.Impulse);

                }

                // The charge resets after every release, including when the prefab is missing and
                // nothing is launched.
                currentCharge = 0;
            }

        }
        else
        {
            // Holding the charge at zero while out of arrows also lets the zoom and crosshair
            // settle back to rest.
            currentCharge = 0;

            if (actionLeftClick.WasPressedThisFrame())
            {
                dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.NoArrows, 1);
            }
                
        }
    }

    private Vector3 ApplySpread(Vector3 direction, float angle)
    {
        float zAngle = Random.Range(-angle, angle);

        return Quaternion.Euler(Random.Range(-angle, angle), zAngle, 0f) * direction;
    }
}
