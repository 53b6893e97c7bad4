/*
 * Shows a tooltip panel for the inventory item under the mouse and turns the InventoryUse action
 * into that item's action. HoverOutline3D calls Show with the hovered item and a screen position;
 * Show keeps the panel on screen and fills in the name, the count and one action prompt. While an
 * item is held, a press in Update is routed by ItemData.type to eating, drinking, crafting or
 * using, and the panel is then hidden. Hide clears the held item, so Update does nothing until the
 * next Show.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InventoryUI : MonoBehaviour
{
    public static InventoryUI instance;

    //Base Panel
    public GameObject panel;
    public TMP_Text nameItem;
    public TMP_Text count;
    public TMP_Text pressEat;
    public TMP_Text pressDrink;
    public TMP_Text pressCraft;
    public TMP_Text pressUse;

    private InputAction inventoryUseAction;

    private HoverOutline3D currentHover;

    private void Awake()
    {
        instance = this;

        //Debut le panel n'est pas visible
        panel.SetActive(false);

        inventoryUseAction = InputSystem.actions.FindAction("InventoryUse");
    }

    private void Update()
    {
        if(currentHover == null)
        {
            return;
        }

        // At most one branch runs per press, chosen by the item's type; items of any other type
        // ignore the key.
        if(inventoryUseAction.WasPressedThisFrame() && currentHover.itemData.type == ItemType.FOOD)
        {
            InventaireBag.instance.EatCurrentSlotItem();
            Hide();
        }
        else if(inventoryUseAction.WasPressedThisFrame() && currentHover.itemData.type == ItemType.DRINK)
        {
            InventaireBag.instance.DrinkCurrentSlotItem();
            Hide();
        }
        else if(inventoryUseAction.WasPressedThisFrame() && currentHover.itemData.type == ItemType.CRAFT)
        {
            CraftZone.instance.AddItem(currentHover);
            Hide();
        }
        else if(inventoryUseAction.WasPressedThisFrame() && currentHover.itemData.type == ItemType.USE)
        {
            UseItems.instance.UseItem();
            Hide();
        }

        // Closing the bag hides the panel even when no key was pressed.
        if(!InventaireBag.instance.isInventoryOpen)
        {
            Hide();
        }
    }
    public void Show(HoverOutline3D hover, Vector3 pos)
    {
        currentHover = hover;
        panel.SetActive(true);

        RectTransform rect = panel.GetComponent<RectTransform>();
       
        Vector3 screenPos = pos;

        // Forces a layout pass so that the size read below is up to date.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);

        Vector2 size = rect.rect.size;

        Vector2 pivot = rect.pivot;

        // Edge distances measured from the pivot: a 200x100 panel with pivot (0, 1) gets left 0,
        // right 200, bottom 100 and top 0, so x is clamped to 0..Screen.width-200 and y to
        // 100..Screen.height.
        float leftDist = size.x * pivot.x;
        float rightDist = size.x * (1f - pivot.x);
        float bottomDist = size.y * pivot.y;
        float topDist = size.y * (1f - pivot.y);

        // Clamp dans l’écran
        screenPos.x = Mathf.Clamp(screenPos.x, leftDist, Screen.width - rightDist);
        screenPos.y = Mathf.Clamp(screenPos.y, bottomDist, Screen.height - topDist);

        panel.transform.position = screenPos;

        nameItem.text = hover.itemData.nameItem;

        if(hover.slot != null)
        {
            count.text = hover.slot.ItemCount.ToString();
        }

        // Exactly one prompt gets text for a matching type, and the other prompts are emptied.
        pressEat.text = (hover.itemData.type == ItemType.FOOD) ? "Press X to Eat" : "";
        pressDrink.text = (hover.itemData.type == ItemType.DRINK) ? "Press X to Drink" : "";
        pressCraft.text = (hover.itemData.type == ItemType.CRAFT) ? "Press X to Craft" : "";
        pressUse.text = (hover.itemData.type == ItemType.USE) ? "Press X to Use" : "";
    }

    public void Hide()
    {
        panel.SetActive(false);
        currentHover = null;
    }
}
