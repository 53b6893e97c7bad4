/*
 * Holds the ingredients placed in a pot as child zone objects (at most maxFoodSlot), arranges them
 * on a circle around placementXZ, and cooks them through RecepieScript.Instance.Cook, which puts
 * the result into InventaireBag. foodSlots is the shared state: AddFoodToThePot,
 * RemoveFoodToThePot, TryCook and ClearAndRefund change it, and every add or remove is followed by
 * UpdateZonePlacement. OpenCookingMenu and CloseCookingMenu toggle the canvas, the food inventory,
 * the cursor lock and isActive. Update only acts while the menu is active, closing it on Escape or
 * repositioning the slots after placement or radius changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public class CookingZone : MonoBehaviour
{
    [Header("A rentrer en Editeur")]
    [SerializeField] private GameObject zonePrefab;

    [Range(0f, 8f)]
    [SerializeField] private float radius;
    /// <summary>
    /// Radius at the last repositioning; it starts at 0, so the first active Update with a nonzero
    /// radius lays the slots out again.
    /// </summary>
    private float radiusMemory;

    /// <summary>
    /// True while the menu is open; Campfire reads this flag to notice that the menu was closed
    /// here.
    /// </summary>
    [SerializeField] public bool isActive;

    [Header("UI")]
    [SerializeField] private GameObject cookingCanvas;

    [Header("Parameters")]
    [SerializeField] private Vector2 placementXZ = Vector2.zero;
    private Vector2 placementXZMemory = Vector2.zero;
    private int maxFoodSlot = 8;

    [Header("A ne pas rentrer en Editeur")]
    [SerializeField] private List<GameObject> foodSlots = new();

    private InputAction escapeInput;

    private void Start()
    {
        float hypothenuse = 0.05f;
        radius = hypothenuse * (float)System.Math.Sqrt(3);
        escapeInput = InputSystem.actions.FindAction("Escape");

        if (cookingCanvas == null)
        {
            // FindObjectsOfTypeAll also returns inactive objects, so a hidden panel named
            // "CookingPanel" can be found; the first match is used.
            GameObject[] allObjects = Resources.FindObjectsOfTypeAll<GameObject>();
            foreach (GameObject c in allObjects)
            {
                if (c.name == "CookingPanel")
                {
                    cookingCanvas = c;
                    break;
                }
            }
            if (cookingCanvas == null)
            {
                Debug.LogWarning("[CookingZone] CookingPanel introuvable !");
                return;
            }
            Debug.Log("[CookingZone] CookingPanel trouvé : " + cookingCanvas.name);
        }
    }

    private void Update()
    {
        if (!isActive) return;

        // Escape is checked before repositioning, and closing makes the following frames return
        // early.
        if (escapeInput.WasPressedThisFrame())
        {
            CloseCookingMenu();
            return;
        }

        // Placement edits are applied only while the menu is active.
        if (placementXZ != placementXZMemory || radius != radiusMemory)
        {
            UpdateZonePlacement();
            placementXZMemory = placementXZ;
            radiusMemory = radius;
        }
    }

    // ----------------------------------------------------------
    //                      FONCTIONS
    // ----------------------------------------------------------

    public void TryCook()
    {
        if (foodSlots.Count == 0)
        {
            Debug.Log("[CookingZone] Aucun ingrédient dans le chaudron.");
            return;
        }

        List<ItemData> foods = new List<ItemData>();
        foreach (GameObject foodSlot in foodSlots)
        {
            // Slots without a FoodZone or without food data are not passed to the recipe check.
            FoodZone foodZone = foodSlot.GetComponent<FoodZone>();
            if (foodZone != null && foodZone.foodData != null)
            {
                foods.Add(foodZone.foodData);
                Debug.Log("[CookingZone] Ingrédient : " + foodZone.foodData.nameItem);
            }
        }

        Debug.Log("[CookingZone] Nombre d'ingrédients : " + foods.Count);

        // A null result means no recipe matched these ingredients.
        ItemData result = RecepieScript.Instance.Cook(foods);

        if (result != null)
        {
            Debug.Log("[CookingZone] Résultat : " + result.nameItem);

            bool added = InventaireBag.instance.AddItemToInventory(result);
            Debug.Log("[CookingZone] Ajout inventaire : " + added);

            if (!added)
            {
                // The ingredients stay in the pot when the inventory refuses the result.
                Debug.LogWarning("[CookingZone] Inventaire plein !");
                return;
            }

            // The pot is emptied only after the result has been accepted by the inventory.
            ClearAllSlots();
        }
        else
        {
            Debug.Log("[CookingZone] Aucune recette trouvée.");
        }
    }

    private void ClearAllSlots()
    {
        foreach (GameObject foodSlot in foodSlots)
        {
            if (foodSlot != null)
                Destroy(foodSlot);
        }

        foodSlots.Clear();
    }

    private void UpdateZonePlacement()
    {
        // Relies on GenerateCirclePoints returning exactly one point per slot, in slot order.
        int i = 0;
        foreach (Vector3 position in GenerateCirclePoints())
        {
            foodSlots[i].transform.localPosition = position;
            i++;
        }
    }

    private List<Vector3> GenerateCirclePoints()
    {
        List<Vector3> positions = new List<Vector3>();

        // A single ingredient sits at the centre instead of on the circle.
        if (foodSlots.Count == 1)
        {
            positions.Add(new Vector3(
                placementXZ.x,
                0,
                placementXZ.y
            ));
            return positions;
        }

        for (int i = 0; i < foodSlots.Count; i++)
        {
            // Example with 4 slots: the angles are 0, π/2, π and 3π/2, so with placement (0,0) and
            // radius 0.0866 the second slot sits at (0, 0, 0.0866); an empty pot yields no points.
            float angle = 2f * Mathf.PI * i / foodSlots.Count;

            positions.Add(new Vector3(
                placementXZ.x + radius * (float)System.Math.Cos(angle),
                0,
                placementXZ.y + radius * (float)System.Math.Sin(angle)
            ));
        }

        return positions;
    }

    // ----------------------------------------------------------
    //                       FONCTIONS UTILISABLES
    // ----------------------------------------------------------

    public GameObject AddFoodToThePot(ItemData _item)
    {
        // A null item creates no zone, and a pot already holding maxFoodSlot zones makes
        // CreateZone return -1; both cases return null.
        int foodSlotIndex = _item != null ? CreateZone() : -1;
        if (foodSlotIndex >= 0)
        {
            foodSlots[foodSlotIndex].GetComponent<FoodZone>()?.AddFood(_item);
            UpdateZonePlacement();
            return foodSlots[foodSlotIndex];
        }
        return null;
    }

    private int CreateZone()
    {
        if (foodSlots.Count < maxFoodSlot)
        {
            GameObject foodSlot = Instantiate(zonePrefab);
            // Passing false keeps the prefab's local values, so the circle positions are relative
            // to this object.
            foodSlot.transform.SetParent(transform, false);
            foodSlots.Add(foodSlot);
            return foodSlots.Count - 1;
        }
        return -1;
    }

    public void RemoveFoodToThePot(GameObject _foodZone)
    {
        // DeleteZone returns the index of the last slot, which is the one that is destroyed.
        int foodSlotIndex = DeleteZone(_foodZone);
        if (foodSlotIndex < 0) return;

        Destroy(foodSlots[foodSlotIndex]);
        foodSlots.RemoveAt(foodSlotIndex);
        UpdateZonePlacement();
    }

    private int DeleteZone(GameObject _foodZone)
    {
        int index = foodSlots.IndexOf(_foodZone);
        if (index < 0)
        {
            Debug.LogWarning("[CookingZone] FoodZone introuvable.");
            return -1;
        }

        // Example: slots holding x, y and z, with the middle one removed: the middle slot takes z,
        // the last slot is destroyed, and the passed object survives holding z.
        for (int i = index; i < foodSlots.Count - 1; i++)
            foodSlots[i].GetComponent<FoodZone>().ChangeFood(foodSlots[i + 1].GetComponent<FoodZone>().foodData);

        return foodSlots.Count - 1;
    }

    public void OpenCookingMenu()
    {
        if (cookingCanvas != null)
            cookingCanvas.SetActive(true);

        if(InvFood.Instance != null) InvFood.Instance.OpenInventoryFood(this);
        else Debug.LogWarning("[CookingZone] InvFood.Instance est null !");

        isActive = true;
        // The cursor is freed for the menu and locked again by CloseCookingMenu.
        Cursor.lockState = CursorLockMode.None;
        if (GameManager.instance != null) GameManager.instance.TogglePlayerMouse(true);
        else Debug.LogWarning("[CookingZone] GameManager.instance est null !");
    }

    public void CloseCookingMenu()
    {
        if (cookingCanvas != null)
            cookingCanvas.SetActive(false);

        if(InvFood.Instance != null) InvFood.Instance.CloseInventoryFood();
        isActive = false;
        Cursor.lockState = CursorLockMode.Locked;
        if (GameManager.instance != null) GameManager.instance.TogglePlayerMouse(false);
        else Debug.LogWarning("[CookingZone] GameManager.instance est null !");
    }

    public void ClearAndRefund()
    {
        // The food inventory is marked inactive during the refund and set active again on both
        // exit paths.
        if(InvFood.Instance != null) InvFood.Instance.active = false;

        if (foodSlots.Count == 0)
        {
            Debug.Log("[CookingZone] Le chaudron est déjà vide.");
            if(InvFood.Instance != null) InvFood.Instance.active = true;
            return;
        }

        List<GameObject> kept = new List<GameObject>();
        foreach (GameObject foodSlot in foodSlots)
        {
            // Null entries are skipped and, since they are not kept, drop out of the list.
            if (foodSlot == null) continue;

            FoodZone foodZone = foodSlot.GetComponent<FoodZone>();

            // Slots with no food data are destroyed without any refund.
            if (foodZone?.foodData != null)
            {
                // An ingredient the inventory refuses stays in the pot.
                if (!InventaireBag.instance.AddItemToInventory(foodZone.foodData))
                {
                    kept.Add(foodSlot);
                    continue;
                }
            }

            Destroy(foodSlot);
        }

        foodSlots.Clear();
        // Only the refused ingredients remain, and they are laid out again below.
        foodSlots.AddRange(kept);
        UpdateZonePlacement();

        if (InvFood.Instance != null)
        {
            InvFood.Instance.active = true;
            // The food inventory is opened again for this pot after the refund.
            InvFood.Instance.OpenInventoryFood(this);
        }

        Debug.Log("[CookingZone] Chaudron vidé, items rendus à l'inventaire.");
    }
}
