/*
 * Lets a placed object be picked back up: returnItemData goes into the inventory and the object is
 * removed. The static instance holds the last one awoken.
 */
using UnityEngine;

public class PlacedItems : MonoBehaviour
{
    public ItemData itemData;
    public ItemData returnItemData;
    public static PlacedItems instance;

    private void Awake()
    {
        instance = this;
    }

    public void Pickup()
    {
        InventaireBag.instance.AddItemToInventory(returnItemData);
        Destroy(gameObject);
    }
}
