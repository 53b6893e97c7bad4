/*
 * Gives inventory items a material outline and a tooltip while the mouse is over them. Each
 * instance adds itself to the static AllItems list in Awake and removes itself in OnDestroy. In
 * Update, every instance resets all registered items to their normal material and raycasts the
 * InventoryItem layer. It then puts the outline material back on the hovered item and shows or
 * hides InventoryUI for it. Items flagged isInCraft never get the outline or the tooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class HoverOutline3D : MonoBehaviour
{
    static public List<HoverOutline3D> AllItems = new List<HoverOutline3D>();

    public Material normalMat;
    public Material outlineMat;

    public ItemData itemData;

    private MeshRenderer rend;

    private Camera inventoryCamera;

    public Slot slot;

    //Variable dans l'ui crafting
    public bool isInCraft = false;

    private void Awake()
    {
        rend = GetComponent<MeshRenderer>();
        normalMat = rend.material;

        // The bag singleton must already be assigned when this Awake runs, because the camera is
        // read from it here.
        inventoryCamera = InventaireBag.instance.inventoryCamera;
        AllItems.Add(this);
    }

    private void OnDestroy()
    {
        HoverOutline3D.AllItems.Remove(this);
    }

    private HoverOutline3D currentHover;

    private void Update()
    {
        Vector2 mouse = Mouse.current.position.ReadValue();

        Ray ray = inventoryCamera.ScreenPointToRay(new Vector3(mouse.x, mouse.y, 0));
        int mask = LayerMask.GetMask("InventoryItem");
        RaycastHit hit;

        //Enleve le hover de tous les items
        foreach(HoverOutline3D h in AllItems)
        {
            h.rend.material = h.normalMat;
        }

        HoverOutline3D hoverItem = null;
        if(Physics.Raycast(ray, out hit, 100f, mask))
        {
            hoverItem = hit.collider.GetComponent<HoverOutline3D>();
        }

        // currentHover is per instance, so each instance detects the change on its own and Show is
        // called once per instance for the same new item.
        if(hoverItem != currentHover)
        {
            currentHover = hoverItem;

            if(currentHover != null && !currentHover.isInCraft)
            {
                InventoryUI.instance.Show(currentHover, new Vector3(mouse.x, mouse.y, 0));
            }
            else
            {
                InventoryUI.instance.Hide();
            }
        }

        // Every outline was reset above, so the hovered item gets its outline back each frame it
        // stays hovered.
        if(currentHover != null && !currentHover.isInCraft)
        {
            currentHover.rend.material = currentHover.outlineMat;
        }

        if(currentHover == null)
        {
            InventoryUI.instance.Hide();
        }
    }
}
