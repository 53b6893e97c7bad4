/*
 * Stores the player's inventory as typed slots with 3D visuals and switches the view between the
 * player camera and an inventory camera. An item reaches a slot by lowercasing ItemData.Key,
 * mapping it through itemToSlot and taking the first slot of that SlotType; add and remove both
 * follow this path and mirror their changes in itemsInInventory. Update toggles the inventory when
 * the Inventory action fires and a bag is owned, then raycasts the InventoryItem layer to record
 * the hovered item's slot as slotSelected and to start or end drags on left click. Drop, eat and
 * drink all act on slotSelected, and Serialize and Deserialize store and rebuild the slot contents
 * as name and count pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;
using System;

/// <summary>
/// Stock les items de l'inventaire sous forme de slots + visuel.
/// </summary>
public class InventaireBag : MonoBehaviour, ISerializable
{
    //Création d'une instance static de Inventory
    [field: Header("Singelton Inventaire")]
    static public InventaireBag instance { get; private set; }

    /// <summary>
    /// Every lookup here returns at the first slot with a matching SlotType, so any later slot of
    /// the same type is never reached.
    /// </summary>
    [Header("Slots")]
    public List<Slot> slots = new List<Slot>();
    
    /// <summary>
    /// Slot actuellement sélectionné par le joueur (utilisé pour drop/use).
    /// </summary>
    private Slot slotSelected;

    [Header("Input")]
    private InputAction actionInventory;

    /// <summary>
    /// Parent 3D regroupant tous les items visuels de l'inventaire.
    /// </summary>
    [Header("Références")]
    public Transform inventory3DRoot;
    public GameObject buttonCraft;
    public GameObject buttonEndCraft;

    /// <summary>
    /// Contrôleur de caméra du joueur.
    /// </summary>
    [Header("Camera")]
    public MonoBehaviour cameraController;
    public Transform playerCamera;
    public Camera inventoryCamera;

    [Header("Info inventaire")]
    public bool isInventoryOpen = false;
    public List<ItemData> itemsInInventory = new List<ItemData>();

    /// <summary>
    /// Set on a left press over an item and cleared on release, so EndDrag reaches the item that
    /// started the drag even if the cursor has left it.
    /// </summary>
    DragItem currentDragged = null;

    /// <summary>
    /// Gates the inventory toggle and is saved and restored with the inventory.
    /// </summary>
    public bool haveBagPack = false;

    /// <summary>
    /// Keys are lowercase because every lookup lowercases ItemData.Key first; an item whose key is
    /// missing here makes the indexer throw KeyNotFoundException in add, remove and count.
    /// </summary>
    public Dictionary<string,SlotType> itemToSlot = new Dictionary<string, SlotType>
    { 
        { "antenna", SlotType.ANTENNA },
        { "bottle", SlotType.BOTTLE },
        { "campfire", SlotType.CAMPFIRE },
        { "can", SlotType.TIN_CAN },
        { "clothe", SlotType.CLOTHE },
        { "fiber", SlotType.FIBER },
        { "fish", SlotType.FISH },
        { "fishingrod", SlotType.FISHINGROD },
        { "mushroom", SlotType.MUSHROOM },
        { "fryingpan", SlotType.FRYINGPAN },
        { "matches", SlotType.MATCHES },
        { "radio", SlotType.RADIO },
        { "camping_stove", SlotType.RECHAUD },
        { "rope", SlotType.ROPE },
        { "sleepingbag", SlotType.SLEEPING_BAG },
        { "snowshoes", SlotType.SNOWSHOES },
        { "stick", SlotType.STICK },
        { "stone", SlotType.STONE},
        {"torch",SlotType.TORCH},
        {"trap", SlotType.TRAP},
        {"bow",SlotType.BOW},
        {"arrow", SlotType.ARROW},
        {"berry",SlotType.BERRY},
        {"cerealbar", SlotType.CEREALBAR},
        {"bagofsoup",SlotType.BAGOFSOUP},
        {"meat",SlotType.MEAT},
        {"suspiciousstew",SlotType.SUSPICIOUS_STEW},
        {"survivalstew",SlotType.SURVIVAL_STEW},
        {"fishstew",SlotType.FISH_STEW},
        {"mushroomstew",SlotType.MUSHROOM_STEW},
        {"berrycompote",SlotType.BERRY_COMPOTE},
        {"meatstew",SlotType.MEAT_STEW},
        {"nourishingstew",SlotType.NOURISHING_STEW},
        {"herbalinfusion",SlotType.HERBAL_INFUSION}
    };

    private void Awake()
    {
        // The first bag to wake becomes the shared instance that other scripts reach; any later
        // bag destroys its GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        //On désactive le root 3D dès le démarrage.
        inventory3DRoot.gameObject.SetActive(false);

        // The craft buttons are visible only while the inventory is open, and ToggleInventory
        // keeps them in step.
        buttonCraft.SetActive(false);
        buttonEndCraft.SetActive(false);
    }

    private void Start()
    {
        // Starts in gameplay mode, with the cursor locked and only the player camera rendering.
        Cursor.lockState = CursorLockMode.Locked;
        inventoryCamera.enabled = false;
        if (actionInventory == null)
        {
            // Looks the action up by name in the project-wide Input System actions.
            actionInventory = InputSystem.actions.FindAction("Inventory");
        }

        ItemInBagDebut();
    }

    private void Update()
    {
        // The toggle does nothing until haveBagPack is true.
        if (actionInventory != null && actionInventory.WasPressedThisDynamicUpdate() && haveBagPack)
        {
            ToggleInventory();

            // isInventoryOpen already holds the new state here: opening plays the open sound and
            // closes other interfaces through GameManager, and closing plays the close sound.
            if(isInventoryOpen)
            {
                AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference("InventoryEvents", AudioData.Type.ONESHOT, "InventoryOpen"), 
                    AudioManager.PrimarySFX, Vector3.zero);
                GameManager.instance.CloseInterface();
            }
            else if(!isInventoryOpen)
            {
                AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference("InventoryEvents", AudioData.Type.ONESHOT, "InventoryClose"),
                    AudioManager.PrimarySFX, Vector3.zero);
            }
        }

        // Hover picking runs every frame and always uses the inventory camera's ray.
        Vector2 mousePos = Mouse.current.position.ReadValue();
        Ray ray = inventoryCamera.ScreenPointToRay(new Vector3(mousePos.x, mousePos.y, 0));
        RaycastHit hit;

        DragItem hoveredItem = null;
        int mask = LayerMask.GetMask("InventoryItem");
        if(Physics.Raycast(ray, out hit, 100f , mask))
        {
            DragItem drag = hit.collider.GetComponent<DragItem>();
            if(drag != null)
            {
                hoveredItem = drag;
                // Hovering alone sets the slot that eat, drink and drop act on, and it stays set
                // after the cursor moves off every item.
                slotSelected = drag.slot;
            }
        }

        if(Mouse.current.leftButton.wasPressedThisFrame)
        {
            if(hoveredItem != null)
            {
                // Only a press over an item starts a drag.
                currentDragged = hoveredItem;
                currentDragged.StartDrag();
            }
        }
        if(Mouse.current.leftButton.wasReleasedThisFrame)
        {
            if(currentDragged != null)
            {
                currentDragged.EndDrag();
                currentDragged = null;
            }
        }
    }
    
    /// <summary>
    /// Returns the first slot of the given type, or null if no slot matches.
    /// </summary>
    public Slot GetSlot(SlotType _slotType)
    {
        foreach(Slot slot in slots)
        {
            if(slot.slotType == _slotType)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the count from the first slot mapped from the item's key and returns 0 when no slot of
    /// that type exists.
    /// </summary>
    public int GetItemCount(ItemData item)
    {
        SlotType slotType = itemToSlot[item.Key.ToLower()];

        foreach(Slot slot in slots)
        {
            if(slot == null)
            {
                continue;
            }
            if(slot.slotType == slotType)
            {
                return slot.ItemCount;
            }
        }
        return 0;
    }

    /// <summary>
    /// Appelé par DragItem avant de déposer un item de l'inventaire.
    /// </summary>
    public void SetCurrentSlot(Slot slot)
    {
        slotSelected = slot;
    }

    /// <summary>
    /// Retourne le slot dont l'item est actuellement survolé.
    /// </summary>
    public Slot GetSelectedSlot()
    {
        return slotSelected;
    }

    /// <summary>
    /// Initialise l'inventaire avec les items de départ.
    /// </summary>
    private void ItemInBagDebut()
    {
        // Two separate calls, each adding one unit, so the bag starts with two matches.
        AddItemToInventory(ItemDatabase.Instance.Get("matches"));
        AddItemToInventory(ItemDatabase.Instance.Get("matches"));
    }

    /// <summary>
    /// Ouvre/Ferme l'inventaire
    /// </summary>
    private void ToggleInventory()
    {
        // The state is flipped first, and every setting below follows the new value.
        isInventoryOpen = !isInventoryOpen;

        if(!isInventoryOpen)
        {
            // Closing clears the selection, so eat, drink and drop return early until hovering
            // selects a slot again.
            slotSelected = null;
        }

        // Exactly one of the two cameras renders at a time.
        inventoryCamera.enabled = isInventoryOpen;
        playerCamera.GetComponent<Camera>().enabled = !isInventoryOpen;
        if (cameraController != null)
        {
            cameraController.enabled = !isInventoryOpen;
        }

        inventory3DRoot.gameObject.SetActive(isInventoryOpen);

        buttonCraft.SetActive(isInventoryOpen);
        buttonEndCraft.SetActive(isInventoryOpen);

        //Bloquer/Débloquer la souris
        Cursor.lockState = isInventoryOpen ? CursorLockMode.None : CursorLockMode.Locked;
    }

    public void CloseInventory()
    {
        // Does nothing when the inventory is already closed, so callers need not check the state
        // first.
        if (!isInventoryOpen) return;
        ToggleInventory();
    }

    /// <summary>
    /// Ajoute un item dans le slot correspondant à son type.
    /// </summary>
    public bool AddItemToInventory(ItemData item)
    {
        // Adds one unit to the first slot of the item's type; itemsInInventory grows only when
        // Slot.AddItem succeeds, and false is returned both when that slot refuses and when no
        // slot of the type exists.
        SlotType slotType = itemToSlot[item.Key.ToLower()];

        foreach(Slot slot in slots)
        {
            if(slot == null)
            {
                continue;
            }
            if(slot.slotType == slotType)
            {
                if(slot.AddItem(item, 1))
                {
                    itemsInInventory.Add(item);
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// supprime un item dans le slot correspondant à son type.
    /// </summary>
    public void RemoveItemFromInventory(ItemData item)
    {
        // Removes one matching entry from itemsInInventory and one unit from the first slot of the
        // type; if no slot has that type, nothing changes.
        SlotType slotType = itemToSlot[item.Key.ToLower()];

        foreach(Slot slot in slots)
        {
            if(slot == null)
            {
                continue;
            }
            if(slot.slotType == slotType)
            {
                itemsInInventory.Remove(item);
                slot.RemoveItem(item,1);
                return;
            }
        }
    }

    /// <summary>
    /// Jette un item dans le monde se sont les physiques qui s'occupe du jeter
    /// </summary>
    public void DropCurrentSlotItem()
    {
        //Verification des info du slot et item du slot
        if (slotSelected == null) { return; }

        string nameItem = slotSelected.getNameItem();

        ItemData itemData = ItemDatabase.Instance.Get(nameItem);

        // An empty selected slot yields no drop.
        if(slotSelected.nbItemPerSlot <= 0) { return; }

        //Enleve de l'inventaire
        RemoveItemFromInventory(itemData);

        //Creer devant joueur
        Vector3 spawnPos = playerCamera.position + playerCamera.forward * 1.5f;
        // Spawn point is 1.5 units along the camera's forward, then raised 0.5: a camera at (0,
        // 1.7, 0) facing +z gives (0, 2.2, 1.5).
        spawnPos.y += 0.5f;
        GameObject go = Instantiate(itemData.WorldPrefab, spawnPos, Quaternion.identity);

        ItemInWorld itemIn = go.GetComponent<ItemInWorld>();
        if(itemIn != null)
        {
            itemIn.Init(itemData);
        }
        //Physique
        Rigidbody rb = go.GetComponent<Rigidbody>();
        if (rb != null)
        {
            // The spawned body is made dynamic and given a 2-unit impulse along the view, so
            // physics carries it away from the player.
            rb.isKinematic = false;
            rb.useGravity = true;
            rb.AddForce(playerCamera.forward * 2f, ForceMode.Impulse);
        }
        //Attribut layer Interactible
        go.layer = LayerMask.NameToLayer("Interactible");
        //Supprime dragItem du Item deposé
        DragItem drag = go.GetComponent<DragItem>();
        // The dropped object is a world item, so any DragItem on the prefab is removed to keep it
        // out of inventory dragging.
        if(drag != null)
        {
            Destroy(drag);
        }
    }
    //Manger Item de l'inventaire
    public void EatCurrentSlotItem()
    {
        //Verification des info du slot et item du slot
        if (slotSelected == null) { return; }

        if(slotSelected.nbItemPerSlot <= 0){ return; }

        // Only these food slot types are eaten; each one removes a single unit and heals by 10,
        // while any other slot type leaves the inventory unchanged.
        if(slotSelected.slotType == SlotType.MUSHROOM
            || slotSelected.slotType == SlotType.TIN_CAN
            || slotSelected.slotType == SlotType.FISH
            || slotSelected.slotType == SlotType.CEREALBAR
            || slotSelected.slotType == SlotType.MEAT
            || slotSelected.slotType == SlotType.SUSPICIOUS_STEW
            || slotSelected.slotType == SlotType.SURVIVAL_STEW
            || slotSelected.slotType == SlotType.FISH_STEW
            || slotSelected.slotType == SlotType.MUSHROOM_STEW
            || slotSelected.slotType == SlotType.BERRY_COMPOTE
            || slotSelected.slotType == SlotType.MEAT_STEW
            || slotSelected.slotType == SlotType.NOURISHING_STEW
            || slotSelected.slotType == SlotType.HERBAL_INFUSION
            || slotSelected.slotType == SlotType.BERRY)
        {
            ItemData food = ItemDatabase.Instance.Get(slotSelected.getNameItem());
            RemoveItemFromInventory(food);
            GameManager.instance.Heal(10f);

            AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference("PlayerEvents", AudioData.Type.ONESHOT, "EatPlaceholder"), 
                AudioManager.PrimarySFX, Vector3.zero);
        }
    }
    //Drink Item de l'inventaire
    public void DrinkCurrentSlotItem()
    {
        //Verification des info du slot et item du slot
        if (slotSelected == null) { return; }

        if (slotSelected.nbItemPerSlot <= 0) { return; }

        // Only BOTTLE slots count as drinks. Each drink removes one bottle and gives 30 to Drink.
        if (slotSelected.slotType == SlotType.BOTTLE)
        {
            ItemData drink = ItemDatabase.Instance.Get(slotSelected.getNameItem());
            RemoveItemFromInventory(drink);
            GameManager.instance.Drink(30f);

            AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference("PlayerEvents", AudioData.Type.ONESHOT, "DrinkPlaceholder"),
                AudioManager.PrimarySFX, Vector3.zero);
        }
    }

    /// <summary>
    /// Vide l'inventaire
    /// </summary>
    private void ClearBackPack()
    {
        // Each slot's count is read once before its loop because every removal lowers ItemCount; a
        // slot holding 3 items gets exactly 3 removals.
        foreach(Slot _slot in slots)
        {
            int count = _slot.ItemCount;
            for (int i = 0; i < count; i++) 
            {
                RemoveItemFromInventory(ItemDatabase.Instance.Get(_slot.getNameItem()));
            }
        }
    }

    /// <summary>
    /// Sauvegarde les Items dans le global save
    /// </summary>
    public bool Serialize(GlobalSave save)
    {

        // Appends one name and count pair per non-empty slot to save.inventory.items, so a slot
        // holding 2 matches becomes (matches, 2).
        for (int i = 0; i < slots.Count; i++)
        {
            if(slots[i].ItemCount > 0) //sauvegarde seulement si marchandise dans sac
            {
                save.inventory.items.Add(new(slots[i].getNameItem(), slots[i].ItemCount));
            }
        }

        save.inventory.haveBagPack = haveBagPack;
        return true;
    }

    /// <summary>
    /// Met dans le sac les item grace au Global save speciale
    /// </summary>
    public bool Deserialize(GlobalSave save)
    {
        // Restores the bag flag, empties every slot, then replays each saved pair as Item2 single
        // adds, so (matches, 2) calls AddItemToInventory twice.
        haveBagPack = save.inventory.haveBagPack;

        ClearBackPack();
        foreach(TuplePerso<string, int> itemCouple in save.inventory.items)
        {
            for (int i = 0; i < itemCouple.Item2; i++)
            {
                AddItemToInventory(ItemDatabase.Instance.Get(itemCouple.Item1));
            }
        }

        return true;
    }
}
