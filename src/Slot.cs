/*
 * Represents one inventory slot that holds up to maxItem copies of a single item, each shown as a
 * separate 3D object under visualRoot. AddItem checks capacity and matches items by display name,
 * then spawns one visual per copy through SpawnVisual. SpawnVisual places the copy with
 * PostionItem and gives it a mesh, box collider, kinematic rigidbody, hover outline and drag
 * handler. RemoveItem deletes visuals from the end of visualItems, or all of them once the count
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class Slot : MonoBehaviour
{
    public SlotType slotType;
    private ItemData item;
    public int nbItemPerSlot;
    public int maxItem;

    [Header("Visual 3D")]
    public Transform visualRoot;
    public int ItemCount 
    {
        get
        {
            return nbItemPerSlot;
        }
    }

    private void Awake()
    {
        // visualScale is shared by every visual this slot spawns. Awake and PostionItem set it to
        // double size, and PostionItem shrinks it for campfires and traps.
        visualScale = Vector3.one * 2f;
    }

    /// <summary>
    /// Returns the held item's key, or null for an empty slot.
    /// </summary>
    public string getNameItem()
    {
        if (item == null)
        {
            return null;
        }

        return item.Key;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawSphere(transform.position, gizmoSize);
    }

    private void SpawnVisual(ItemData data)
    {
        // The visual is parented to visualRoot before positioning, so PostionItem works in local
        // coordinates.
        GameObject visual = new GameObject(data.nameItem);
        visual.transform.SetParent(visualRoot);
        PostionItem(data, visual);

        MeshFilter meshFilter = visual.AddComponent<MeshFilter>();
        // Uses the item's mesh if one is set, otherwise the first MeshFilter mesh found in
        // fbxAsset.
        meshFilter.sharedMesh = data.meshItem != null ? data.meshItem : data.fbxAsset.GetComponentInChildren<MeshFilter>()?.sharedMesh;

        MeshRenderer meshRenderer = visual.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = data.materialItem;
        meshRenderer.shadowCastingMode = ShadowCastingMode.Off;

        BoxCollider boxCollider = visual.AddComponent<BoxCollider>();
        // The box covers the mesh bounds scaled by 1.5, so bounds of size (1, 0.2, 1) give a (1.5,
        // 0.3, 1.5) box.
        boxCollider.center = meshFilter.sharedMesh.bounds.center;
        boxCollider.size = meshFilter.sharedMesh.bounds.size;
        boxCollider.size = boxCollider.size * 1.5f;

        // A kinematic rigidbody without gravity keeps the visual where PostionItem put it.
        Rigidbody rb = visual.AddComponent<Rigidbody>();
        rb.useGravity = false;
        rb.isKinematic = true;

        HoverOutline3D outline = visual.AddComponent<HoverOutline3D>();
        outline.normalMat = data.materialItem;
        outline.outlineMat = data.outlineMaterial;
        outline.itemData = data;
        outline.slot = this;

        visual.AddComponent<DragItem>().slot = this;

        // Order in visualItems matters: RemoveItem deletes from the end, and PostionItem raises
        // each new copy by the current count.
        visualItems.Add(visual);
    }

    private float RandomRotation()
    {
        return UnityEngine.Random.Range(-rotationRandomRange, rotationRandomRange);
    }

    public void PostionItem(ItemData item, GameObject go)
    {
        // x and z are jittered within ±spacing, so the default spacing (0.2, 0, 0) gives x in
        // -0.2..0.2 and no z jitter. y rises 0.01 per existing visual, so the fourth copy sits
        // 0.03 above the first.
        Vector3 position = startOffset;
        position.x += UnityEngine.Random.Range(-spacing.x, spacing.x);
        position.z += UnityEngine.Random.Range(-spacing.z, spacing.z);
        position.y += visualItems.Count * 0.01f;
        go.transform.localPosition = position;

        visualScale = Vector3.one * 2f;
        // Rotation and scale are picked by display name; an unlisted name keeps its spawn rotation
        // and double scale.
        switch (item.nameItem)
        {
            case "Campfire":
                go.transform.Rotate(90f, RandomRotation(), RandomRotation());
                visualScale = Vector3.one;
                break;
            case "Trap":
                visualScale = Vector3.one;
                break;
            case "Bow":
            case "Arrow":
                go.transform.Rotate(RandomRotation(), 90f, RandomRotation());
                break;
            case "Bag of soup":
                go.transform.Rotate(RandomRotation(), 180f, RandomRotation());
                break;
            case "Antenna":
            case "Clothe":
            case "Frying pan":
            case "Matches":
            case "Rope":
            case "Snow shoes":
            case "Cereal bar":
            case "Meat":
            case "Suspicious stew":
            case "Survival stew":
            case "Fish stew":
            case "Mushroom stew":
            case "Berry compote":
            case "Meat stew":
            case "Nourishing stew":
            case "Herbal infusion":
                go.transform.Rotate(90f, RandomRotation(), RandomRotation());
                break;
        }

        go.transform.localScale = visualScale;
        go.layer = LayerMask.NameToLayer("InventoryItem");
    }

    public bool AddItem(ItemData newItem, int addNbItem)
    {
        // Capacity is checked before the item match: 3 of a maximum 4 plus 2 more fails even for
        // the same item.
        if (nbItemPerSlot + addNbItem > maxItem)
        {
            return false;
        }

        // An empty slot adopts the first item; after that, only items with the same display name
        // are accepted.
        if (item == null)
        {
            item = newItem;
        }
        else if (item.nameItem != newItem.nameItem)
        {
            return false;
        }

        for (int i = 0; i < addNbItem; i++)
        {
            SpawnVisual(item);
        }

        nbItemPerSlot += addNbItem;
        return true;
    }

    public void RemoveItem(ItemData item, int removeNbItem)
    {
        // Reaching zero or below empties the slot completely and destroys every visual, however
        // many were asked for.
        nbItemPerSlot -= removeNbItem;

        if (nbItemPerSlot <= 0)
        {
            this.item = null;
            nbItemPerSlot = 0;

            foreach (GameObject visual in visualItems)
            {
                Destroy(visual);
            }

            visualItems.Clear();
            return;
        }

        // Otherwise one visual per removed unit is destroyed, taken from the end of the list.
        for (int i = 0; i < removeNbItem; i++)
        {
            if (visualItems.Count > 0)
            {
                GameObject last = visualItems[visualItems.Count - 1];
                visualItems.RemoveAt(visualItems.Count - 1);
                Destroy(last);
            }
        }
    }

    [Header("Gizmo")]
        public Color gizmoColor = Color.cyan;
        public float gizmoSize = 0.05f;

        public Vector3 startOffset = Vector3.zero;
        /// <summary>
        /// Awake and PostionItem overwrite visualScale, so a value set in the inspector does not
        /// persist.
        /// </summary>
        public Vector3 visualScale = Vector3.one * 2f;
        public Vector3 spacing = new Vector3(0.2f, 0f, 0f);

    [Header("Randomization")]
        public float positionRandomRange = 0.2f;
        /// <summary>
        /// Bound for the random extra rotations, in degrees on either side of zero.
        /// </summary>
        public float rotationRandomRange = 10f;

    public List<GameObject> visualItems = new List<GameObject>();
}
