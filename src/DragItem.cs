/*
 * Lets an inventory item be moved with the mouse and decides where it lands when released.
 * InventaireBag's Update picks the item under the cursor and calls StartDrag on press and EndDrag
 * on release. Between those calls, Update here keeps the item on a plane that faces the inventory
 * camera and passes through its start position. The trigger callbacks track the DropZone the item
 * overlaps, and that zone sets both the highlight colour and what EndDrag does: with no zone the
 * item snaps back into its slot, and with an Outside zone the bag drops the slot's item into the
 * world.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

public class DragItem : MonoBehaviour
{
    public Slot slot;

    /// <summary>
    /// Set by StartDrag and cleared by EndDrag; while false, Update only refreshes the highlight.
    /// </summary>
    private bool isDragging = false;
    /// <summary>
    /// World position captured at drag start; it fixes the drag plane and the z the item keeps
    /// while dragged.
    /// </summary>
    private Vector3 startPosition;
    private Camera inventoryCamera;
    /// <summary>
    /// Last DropZone whose trigger the item entered; cleared when that same zone is exited and at
    /// the end of every drag.
    /// </summary>
    private DropZone currentZone;

    public float dragDistance = 2f;

    //HighLight
    private Renderer itemRenderer;
    /// <summary>
    /// Colour read in Start and restored whenever the item is neither hovered nor over a zone
    /// during a drag.
    /// </summary>
    private Color originalColor;
    public Color hoverColor = Color.yellow;

    private void Start()
    {
        //Recupere la cam d'inventaire
        if (InventaireBag.instance != null)
        {
            // Update and HandleHover use this camera without checking it, so the bag singleton
            // must exist before this Start runs.
            inventoryCamera = InventaireBag.instance.inventoryCamera;
        }
        //Recuperer le rendder pour highlight
        itemRenderer = GetComponent<MeshRenderer>();
        if(itemRenderer != null)
        {
            // Reading material in Unity gives this renderer its own material instance, so the
            // colour changes below tint only this item.
            originalColor = itemRenderer.material.color;
        }
    }

    private void Update()
    {
        HandleHover();

        if(!isDragging)
        {
            return;
        }

        Ray ray = inventoryCamera.ScreenPointToRay(Mouse.current.position.ReadValue());

        //Deplacement Item avec la souris
        Plane plane = new Plane(-inventoryCamera.transform.forward, startPosition);
        // The ray meets the plane at the item's original depth; if the ray runs parallel to the
        // plane, Raycast returns false and the item stays put this frame.
        if (plane.Raycast(ray, out float distance))
        {
            // Only x and y follow the hit point, so a hit at (1.2, 0.4, 3.1) with a start z of 3
            // moves the item to (1.2, 0.4, 3).
            Vector3 screenPoint = ray.GetPoint(distance);
            //Deplace l'objet seulement en x et y
            transform.position = new Vector3(screenPoint.x, screenPoint.y, startPosition.z);
        }
    }
    /// <summary>
    /// Colour priority: the zone's colour while dragging over a zone, then hoverColor if the
    /// InventoryItem-layer ray first hits this object within 100 units, otherwise originalColor.
    /// </summary>
    private void HandleHover()
    {
        if(itemRenderer == null)
        {
            return;
        }
        //Highlight si on drag avec drop zone
        if (isDragging && currentZone != null )
        {
            itemRenderer.material.color = currentZone.hoverColor;
            return;
        }
        //Verification si hover raycast
        Ray ray = inventoryCamera.ScreenPointToRay(Mouse.current.position.ReadValue());
        RaycastHit hit;
        int layerMask = LayerMask.GetMask("InventoryItem");
        if(Physics.Raycast(ray, out hit, 100f, layerMask))
        {
            // The raycast stops at the nearest item on the layer, so an item hidden behind another
            // one is not highlighted.
            if(hit.collider.gameObject == gameObject)
            {
                itemRenderer.material.color = hoverColor;
                return;
            }
        }
        //Revenir au normal si Hover ailleur
        itemRenderer.material.color = originalColor;
    }
    /// <summary>
    /// Each newly entered zone replaces the current one, so when zones overlap the last one entered
    /// wins.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        DropZone zone = other.GetComponent<DropZone>();

        if(zone != null)
        {
            currentZone = zone;

        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving a zone other than the current one keeps currentZone unchanged.
        if(other.GetComponent<DropZone>() == currentZone )
        {
            currentZone = null;
        }
    }

    /// <summary>
    /// Registers this slot as the bag's selection first because DropCurrentSlotItem acts on the
    /// selected slot; zone types other than Outside trigger nothing more here.
    /// </summary>
    private void HandleDropZone()
    {
        //que slot on veut drop
        InventaireBag.instance.SetCurrentSlot(slot);

        string nameItem = slot.getNameItem();

        ItemData itemData = ItemDatabase.Instance.Get(nameItem);

        if(currentZone.zoneType == DropZoneType.Outside)
        {
            InventaireBag.instance.DropCurrentSlotItem();
        }
    }
    /// <summary>
    /// Appelé quand le joueur clique sur l'item.
    /// </summary>
    public void StartDrag()
    {
        isDragging = true;
        InventoryUI.instance.Hide();
        startPosition = transform.position;
    }

    /// <summary>
    /// Appelé quand le joueur relache le clic.
    /// </summary>
    public void EndDrag()
    {
        isDragging = false;

        if(currentZone != null)
        {
            HandleDropZone();
        }
        else
        {
            //Retour au slot d'origine
            transform.SetParent(slot.visualRoot);

            // The item's index in the slot's visual list sets its place: with startOffset (0,0,0)
            // and spacing (0.2,0,0), index 2 returns to local (0.4, 0, 0), and y is then forced to
            // 0.
            int index = slot.visualItems.IndexOf(gameObject);

            Vector3 originalLocalPos = slot.startOffset + slot.spacing * index;
            originalLocalPos.y = 0f;
            transform.localPosition = originalLocalPos;
        }
        // Cleared after both branches so the next drag does not start with a stale zone.
        currentZone = null;
    }
}
