/*
 * Singleton panel that lets the player drop food from the inventory bag into a cooking pot.
 * Opening it with a CookingZone groups the bag's FOOD items with their counts, fills the ordered
 * placement zones for the current page and slides the panel into view. While it is open, each
 * left-click release raycasts the Cooking layer to press cook, press reset, or take one unit from
 * the clicked zone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;

public class InvFood : MonoBehaviour
{
    [SerializeField] private List<InvFoodZone> foodZones;
    [SerializeField] private List<(ItemData, Vector2Int)> foodOwned;

    private float localPoseX;

    private short currentPage;
    private short pageSize;

    public static InvFood Instance { get; private set; }
    public bool active;

    [SerializeField] private GameObject placementZones;
    [SerializeField] private GameObject cookButton;
    [SerializeField] private GameObject resetButton;

    private Camera cam;
    private LayerMask layerToHit;
    private string    tagToHit;
    private CookingZone cookingZone;

    /// <summary>
    /// A second instance destroys its own object and returns, so only the first one survives and
    /// persists across scene loads.
    /// </summary>
    private void Awake()
    {
        // Singleton + DontDestroyOnLoad
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // A child named PlacementZones is needed here. Zones are ordered by parsing each zone's
        // object name as an integer, so names 0, 1, 2, 3 set the display order and a non-numeric
        // name makes int.Parse throw.
        placementZones = transform.Find("PlacementZones")?.gameObject;
        foodZones = new List<InvFoodZone>();

        foodZones = placementZones
            .GetComponentsInChildren<InvFoodZone>()
            .OrderBy(zone => int.Parse(zone.gameObject.name))
            .ToList();

        foodOwned = new List<(ItemData, Vector2Int)>();

        cam = Camera.main;
        layerToHit = LayerMask.GetMask("Cooking");
        tagToHit = "FoodItem";

        // The authored x is stored before CloseInventoryFood shifts the panel, so opening returns
        // it to this spot.
        localPoseX = transform.localPosition.x;
        currentPage = 0;
        pageSize = 4;
        active = false;
        CloseInventoryFood();
    }

    void Update()
    {
        if (!active)
            return;

        if (Mouse.current == null)
            return;

        // On lit la position de la souris
        Vector2 mousePos = Mouse.current.position.ReadValue();

        // On crée un rayon depuis la caméra sous la souris
        Ray ray = cam.ScreenPointToRay(mousePos);

        // Si on vient de cliquer une fois (release)
        if (Mouse.current.leftButton.wasReleasedThisFrame)
        {

            // Hits reach 3 units along the mouse ray and include trigger colliders. RaycastAll
            // does not order its results by distance.
            RaycastHit[] hits = Physics.RaycastAll(ray, 3f, layerToHit, QueryTriggerInteraction.Collide);

            // Buttons are checked across every hit before any zone, so a ray that meets both a
            // button and a zone acts on the button only.
            foreach (var h in hits)
            {
                if (cookButton != null && h.transform == cookButton.transform)
                {
                    cookingZone.TryCook();
                    return;
                }
                if(resetButton != null && h.transform == resetButton.transform)
                {
                    cookingZone.ClearAndRefund();
                    return;
                }
            }
            // The first hit whose collider carries an InvFoodZone is taken.
            InvFoodZone intersectionZone = null;
            foreach (var h in hits)
            {
                var zone = h.collider.GetComponent<InvFoodZone>();
                if (zone != null)
                {
                    intersectionZone = zone;
                    break; 
                }
            }
            if (intersectionZone == null)
                return;

            // Vérif que la zone contient bien un item validé
            if (intersectionZone.objectToDisplay == null)
            {
                Debug.Log("[InvFood] Zone vide, rien à ajouter.");
                return;
            }

            // Récupère les données de l’aliment dans l’inventaire
            ItemData itemToAdd = intersectionZone.objectToDisplay;

            // Vérification du stock
            if (InventaireBag.instance.GetItemCount(itemToAdd) <= 0)
            {
                Debug.Log("[InvFood] Plus de stock pour : " + itemToAdd.nameItem);
                // The shown stock is stale, so the list and the zones are rebuilt before
                // returning.
                GetFoodItemsWeOwned();
                SetAllZones();
                return;
            }

            Debug.Log(
                $"[InvFood] Zone touchée : {intersectionZone.gameObject.name} | " +
                $"Item : {itemToAdd.nameItem}"
            );
            // One unit leaves the bag only when AddFoodToThePot returns non-null; otherwise the
            // bag and the display stay as they were.
            if (cookingZone.AddFoodToThePot(itemToAdd) != null)
            {
                // Retrait du stock
                InventaireBag.instance.RemoveItemFromInventory(itemToAdd);
                GetFoodItemsWeOwned();
                SetAllZones();
            }
        }
    }

    /// <summary>
    /// Rebuilds foodOwned from the bag. Each FOOD entry either adds 1 to the y of its existing
    /// tuple or appends a new tuple with y = 1, in order of first appearance; x stays 0. Example:
    /// [apple, bread, apple] gives [(apple, (0,2)), (bread, (0,1))].
    /// </summary>
    private void GetFoodItemsWeOwned()
    {
        if (foodOwned == null)
            foodOwned = new List<(ItemData, Vector2Int)>();
        else
            foodOwned.Clear();

        if (InventaireBag.instance == null)
        {
            Debug.LogError("InventaireBag.instance est null");
            return;
        }

        if (InventaireBag.instance.itemsInInventory == null)
        {
            Debug.LogError("itemsInInventory est null");
            return;
        }

        foreach (var item in InventaireBag.instance.itemsInInventory)
        {
            if (item == null) continue;

            if (item.type == ItemType.FOOD)
            {
                bool alreadyInList = false;
                int indexInList = 0;

                for (int i = 0; i < foodOwned.Count; i++)
                {
                    if (foodOwned[i].Item1 == item)
                    {
                        alreadyInList = true;
                        indexInList = i;
                        break;
                    }
                }

                if (alreadyInList)
                {
                    int newCount = foodOwned[indexInList].Item2.y + 1;
                    foodOwned[indexInList] = (
                        foodOwned[indexInList].Item1,
                        new Vector2Int(foodOwned[indexInList].Item2.x, newCount)
                    );
                }
                else
                {
                    foodOwned.Add((item, new Vector2Int(0, 1)));
                }
            }
        }
    }

    private void SetAllZones()
    {
        // Zones are filled in sorted order starting at currentPage * pageSize, and zones past the
        // end of the list are emptied. Example: page 0, three foods and four zones fill zones 0 to
        // 2 and clear zone 3.
        int indexStart = currentPage * pageSize;

        foreach (var zone in foodZones)
        {
            if (indexStart < foodOwned.Count)
            {
                zone.objectToDisplay = foodOwned[indexStart].Item1;
                zone.numberOfFoodOwned = foodOwned[indexStart].Item2.y;
                zone.FillZone2D();
                indexStart++;
            }
            else
            {
                zone.objectToDisplay = null;
                zone.numberOfFoodOwned = 0;
                zone.FillZone2D();
                indexStart++;
            }
        }
    }

    /// <summary>
    /// This must run before clicks are handled, because it sets the cookingZone that Update calls.
    /// It also resets to page 0 and rebuilds the display from the current bag.
    /// </summary>
    public void OpenInventoryFood(CookingZone _cookingZone)
    {
        currentPage = 0;
        cookingZone = _cookingZone;
        GetFoodItemsWeOwned();
        SetAllZones();
        transform.localPosition = new Vector3(localPoseX, transform.localPosition.y, transform.localPosition.z);
        active = true;
    }

    public void CloseInventoryFood()
    {
        // Closing slides the panel 1 unit left of its authored local x and stops click handling.
        transform.localPosition = new Vector3(localPoseX - 1, transform.localPosition.y, transform.localPosition.z);
        active = false;
    }
}
