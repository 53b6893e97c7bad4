/*
 * Turns the selected inventory item into an action in the world. It can equip a torch, bow or
 * fishing rod in the player's hand, place a tent, campfire or trap on the ground ahead, or fit
 * snowshoes to both feet. UseItem looks the selected slot up in the item database and branches on
 * the item key, and every successful branch removes the item from the inventory and closes it. The
 * held item is tracked in currentItemInHand and currentItemData. ItemInHand, called on right click
 * or before equipping something new, returns the held item to the inventory and destroys its
 * object.
 */
using UnityEngine;
using UnityEngine.InputSystem;
public class UseItems : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; with more than one instance, the last one to wake is the one reachable here.
    /// </summary>
    public static UseItems instance { get; private set; }

    public GameObject tentObject;

    public GameObject torchObject;
    public bool hotTorch = false;
    public GameObject lightTorch;
    GameObject currentLightTorch;
    public float spawnDistance = 2f;
    /// <summary>
    /// Torch burn time carried between equips: ItemInHand stores the held torch's remaining
    /// timeLife here, and the next equip gives it back. For example, a torch put away at 40 comes
    /// back at 40 instead of the starting 100.
    /// </summary>
    float torchDurability = 100f;

    public GameObject bowObject;

    public GameObject campfirebject;
    public bool firecampPlaced;
    public GameObject fireVFXPrefab;
    /// <summary>
    /// Fire effect spawned under a placed campfire; while it still exists, later campfires get no
    /// new effect.
    /// </summary>
    GameObject currentVFX;

    public GameObject fishingrodeObject;

    public GameObject trapObject;

    public Transform playerFeetR;
    public Transform playerFeetL;
    public GameObject snowshoesObject;

    /// <summary>
    /// The held object and its item data are set together on equip and cleared together by
    /// ItemInHand, which does nothing unless both are set.
    /// </summary>
    public GameObject currentItemInHand;
    ItemData currentItemData;
    public Transform handPlayer;
    public Transform player;
    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        // Right click puts the held torch, bow or fishing rod back into the inventory.
        if (Mouse.current.rightButton.wasPressedThisFrame)
        {
            ItemInHand();
        }
    }
    public void UseItem()
    {
        // -----------------------------------------------------
        // --- Hand Stuff ------------------------------------
        // -------------------------------------------
        Slot selected = InventaireBag.instance.GetSelectedSlot();
        if (selected == null)
        {
            return;
        }
        // The slot's item name is the database key; an empty slot or an unknown name ends the call
        // with nothing used.
        ItemData data = ItemDatabase.Instance.Get(selected.getNameItem());
        if (data == null)
        {
            return;
        }
        if (data.Key == "sleepingbag")
        {
            // Casts from a point 2 units ahead of the player and 1 unit up, straight down for 5
            // units, so ground up to 4 units below the player's position is found. With no hit,
            // nothing is placed and the item stays in the inventory.
            if (Physics.Raycast(
           player.position + player.forward * 2f + Vector3.up,
           Vector3.down,
           out RaycastHit hit,
           5f))
            {
                // The right factor applies first: the tent is turned to the player's yaw, then
                // tilted so its up axis follows the surface normal on slopes.
                Quaternion groundRot = Quaternion.FromToRotation(
                    Vector3.up,
                    hit.normal
                ) * Quaternion.Euler(0f, player.eulerAngles.y, 0f);

                Vector3 spawnPos = hit.point + Vector3.up * 1.1f;

                GameObject placed = Instantiate(tentObject, spawnPos, groundRot);

                PlacedItems script = placed.GetComponent<PlacedItems>();
                if (script != null)
                {
                    script.itemData = data;
                    script.returnItemData = data;
                }

                InventaireBag.instance.RemoveItemFromInventory(data);
                InventaireBag.instance.CloseInventory();
            }
        }
        else if (data.Key == "torch")
        {
            // Without a hand transform or prefab, the call returns before the current held item is
            // touched.
            if (handPlayer == null || torchObject == null)
            {
                return;
            };
            // The item already in hand goes back to the inventory first.
            ItemInHand();

            // Instantiate the torch in the player's hand
            GameObject torchInHand =
                Instantiate(torchObject, handPlayer.position, handPlayer.rotation);

            // Set the parent to the player's hand
            torchInHand.transform.SetParent(handPlayer);

            // Set the local position and rotation to align with the hand
            torchInHand.transform.localPosition = new Vector3(0.1f, 0.013f, -0.103f); // Adjust as needed
            torchInHand.transform.localRotation = Quaternion.Euler(-108.7f, 0f, 0f);

            // Disable the collider if it has one
            Collider col = torchInHand.GetComponent<Collider>();
            // MeshCollider derives from Collider, so the first lookup can already return a mesh
            // collider. The second check then finds the same component or another one, and both
            // get disabled.
            if (col != null)
            {
                col.enabled = false;
            }
            MeshCollider meshCol = torchInHand.GetComponent<MeshCollider>();
            if (meshCol != null)
            {
                meshCol.enabled = false;
            }


            //Enable fire
            Torch fire = torchInHand.GetComponent<Torch>();
            if (fire != null)
            {
                fire.timeLife = torchDurability;
            }

            //Get things for itemInHand
            currentItemInHand = torchInHand;
            currentItemData = data;

            // hotTorch stays true until ItemInHand puts the torch away.
            hotTorch = true;
            InventaireBag.instance.RemoveItemFromInventory(data);
            InventaireBag.instance.CloseInventory();

            // The light is a child of the torch, so destroying the torch destroys it too. Unity's
            // null check then lets the next equip create a fresh light.
            if (currentLightTorch == null)
            {
                currentLightTorch = Instantiate(
                    lightTorch, torchInHand.transform);

                currentLightTorch.transform.localPosition =
                    new Vector3(-0.12f, 0.789f, -0.022f);
                currentLightTorch.transform.localRotation =
                    Quaternion.identity;
            }
        }
        else if (data.Key == "bow")
        {
            if (handPlayer == null || bowObject == null)
            {
                return;
            };
            // The item already in hand goes back to the inventory first.
            ItemInHand();

            // Instantiate the bow in the player's hand
            Debug.Log("Utilisation de l'arc");
            // Each hand item is spawned at the hand, parented to it, then given a fixed local
            // offset and rotation in the hand's space.
            GameObject bowInHand =
                Instantiate(bowObject, handPlayer.position, handPlayer.rotation);

            // Set the parent to the player's hand
            bowInHand.transform.SetParent(handPlayer);

            // Set the local position and rotation to align with the hand
            bowInHand.transform.localPosition = new Vector3(-6.6f, 1f, -5.2f); // Adjust as needed
            bowInHand.transform.localRotation = Quaternion.Euler(-173.331f, -87.77499f, 70.709f);

            // Disable the collider if it has one
            Collider col = bowInHand.GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = false;
            }
            MeshCollider meshCol = bowInHand.GetComponent<MeshCollider>();
            if (meshCol != null)
            {
                meshCol.enabled = false;
            }

            //Get things for itemInHand
            currentItemInHand = bowInHand;
            // Hands the bow the cursor object held by GameManager; this requires the bow prefab to
            // carry a Bow component.
            currentItemInHand.GetComponent<Bow>().bowCursor = GameManager.instance.cursorBow;
            currentItemData = data;

            InventaireBag.instance.RemoveItemFromInventory(data);
            InventaireBag.instance.CloseInventory();
        }
        else if (data.Key == "fishingrod")
        {
            if (handPlayer == null || fishingrodeObject == null)
            {
                return;
            };
            // The item already in hand goes back to the inventory first.
            ItemInHand();

            // Instantiate the fishing rod in the player's hand
            GameObject fishinRodInHand =
                Instantiate(fishingrodeObject, handPlayer.position, handPlayer.rotation);

            // Set the parent to the player's hand
            fishinRodInHand.transform.SetParent(handPlayer);

            // Set the local position and rotation to align with the hand
            fishinRodInHand.transform.localPosition = new Vector3(29.71f, 1f, -5.2f); // Adjust as needed
            fishinRodInHand.transform.localRotation = Quaternion.Euler(-173.331f, -87.77499f, 70.709f);

            // Disable the collider if it has one
            Collider col = fishinRodInHand.GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = false;
            }
            MeshCollider meshCol = fishinRodInHand.GetComponent<MeshCollider>();
            if (meshCol != null)
            {
                meshCol.enabled = false;
            }

            //Get things for itemInHand
            currentItemInHand = fishinRodInHand;
            currentItemData = data;

            // canFishing stays true while the rod is held, and ItemInHand sets it back to false.
            GameManager.instance.canFishing = true;
            InventaireBag.instance.RemoveItemFromInventory(data);
            InventaireBag.instance.CloseInventory();
        }
        else if (data.Key == "campfire")
        {
            if (Physics.Raycast(player.position + player.forward * 2f + Vector3.up, Vector3.down, out RaycastHit hit, 5f))
            {
                // Orienter selon la normale mais garder le yaw (direction) du joueur
                Quaternion groundRot = Quaternion.FromToRotation(Vector3.up, hit.normal) * Quaternion.Euler(0f, player.eulerAngles.y, 0f);

                // Unlike the tent and trap, the campfire sits on the hit point itself with no
                // upward offset.
                GameObject launchCampFire = Instantiate(campfirebject, hit.point, groundRot);

                PlacedItems fire = launchCampFire.GetComponent<PlacedItems>();
                if (fire != null)
                {
                    fire.itemData = data;
                    fire.returnItemData = data;
                }

                InventaireBag.instance.RemoveItemFromInventory(data);
                InventaireBag.instance.CloseInventory();

                firecampPlaced = true;
                if (currentVFX == null)
                {
                    // The effect is parented to the campfire at its origin, so it moves and is
                    // destroyed with it.
                    currentVFX = Instantiate(fireVFXPrefab, launchCampFire.transform);

                    currentVFX.transform.localPosition = Vector3.zero;
                    currentVFX.transform.localRotation = Quaternion.identity;
                }
            }
        }
        else if (data.Key == "trap")
        {
            if (Physics.Raycast(
             player.position + player.forward * 2f + Vector3.up,
             Vector3.down,
             out RaycastHit hit,
             5f))
            {
                Vector3 spawnPos = hit.point + Vector3.up * 1.1f;

                // The trap faces the player's forward direction, is not tilted to the ground
                // normal, and sits 1.1 units above the hit.
                GameObject launchTrap = Instantiate(
                    trapObject,
                    spawnPos,
                    Quaternion.LookRotation(player.forward));

                PlacedItems trapItem = launchTrap.GetComponent<PlacedItems>();
                if (trapItem != null)
                {
                    trapItem.itemData = data;
                    trapItem.returnItemData = data;
                }

                InventaireBag.instance.RemoveItemFromInventory(data);
                InventaireBag.instance.CloseInventory();
            }
        }

        // 1. Snowshoes
        else if (data.Key == "snowshoes")
        {
            // Snowshoes need two of the item in the inventory: with three, one use fits a pair and
            // leaves one behind. With fewer than two, nothing happens.
            if (InventaireBag.instance.GetItemCount(data) >= 2)
            {
                // A missing foot or prefab returns with both items still in the inventory.
                if (playerFeetL == null || playerFeetR == null || snowshoesObject == null)
                {
                    return;
                };

                // Instantiate the snowshoes on the player's feet
                GameObject snowshoesL =
                    Instantiate(snowshoesObject, playerFeetL.position, playerFeetL.rotation);
                GameObject snowshoesR =
                    Instantiate(snowshoesObject, playerFeetR.position, playerFeetR.rotation);

                // Set the parent to the player's feet
                snowshoesL.transform.SetParent(playerFeetL);
                snowshoesR.transform.SetParent(playerFeetR);

                // Set the local position and rotation to align with the feet
                snowshoesL.transform.localPosition = new Vector3(0.0094f, -0.0597f, 0.0192f); // Adjust as needed
                snowshoesR.transform.localPosition = new Vector3(0.0062f, 0.0619f, -0.0257f); // Adjust as needed

                snowshoesL.transform.localRotation = Quaternion.Euler(
                    0f,
                    174.899f,
                    0f
                );
                snowshoesR.transform.localRotation = Quaternion.Euler(
                    0.076f,
                    4.559f,
                    -181.909f
                );

                // Disable the collider if it has one
                Collider col = snowshoesL.GetComponent<Collider>();
                Collider col1 = snowshoesR.GetComponent<Collider>();
                // Colliders of each kind are disabled only when both shoes have one.
                if (col != null && col1 != null)
                {
                    col.enabled = false;
                    col1.enabled = false;
                }
                // Disable the collider if it has one
                MeshCollider meshCol = snowshoesL.GetComponent<MeshCollider>();
                MeshCollider meshCol1 = snowshoesR.GetComponent<MeshCollider>();
                if (meshCol != null && meshCol1 != null)
                {
                    meshCol.enabled = false;
                    meshCol1.enabled = false;
                }

                // Two removals, one per foot, matching the count check above.
                InventaireBag.instance.RemoveItemFromInventory(data);
                InventaireBag.instance.RemoveItemFromInventory(data);
                InventaireBag.instance.CloseInventory();

                GameManager.instance.hasSnowshoes = true;
            }
        }
    }
    public void ItemInHand()
    {
        if (currentItemInHand == null || currentItemData == null)
        {
            return;
        }

        // Only a torch, fishing rod or bow is returned: each branch adds the item back, destroys
        // the held object and clears both tracking fields.
        if (currentItemData.Key == "torch")
        {
            Torch fire = currentItemInHand.GetComponent<Torch>();
            if (fire != null)
            {
                // Reads the remaining timeLife before the object is destroyed, while the component
                // still exists.
                torchDurability = fire.timeLife;
            }
            InventaireBag.instance.AddItemToInventory(currentItemData);
            Destroy(currentItemInHand);
            currentItemInHand = null;
            currentItemData = null;
            hotTorch = false;
        }
        else if (currentItemData.Key == "fishingrod")
        {
            InventaireBag.instance.AddItemToInventory(currentItemData);
            Destroy(currentItemInHand);
            GameManager.instance.canFishing = false;
            currentItemInHand = null;
            currentItemData = null;
        }
        else if (currentItemData.Key == "bow")
        {
            // The bow branch resets no GameManager flag, unlike the fishing rod.
            InventaireBag.instance.AddItemToInventory(currentItemData);
            Destroy(currentItemInHand);
            currentItemInHand = null;
            currentItemData = null;
        }
    }
}
