/*
 * Lets the player put a frying pan from the inventory onto this object and take it back. Placing
 * removes one pan from InventaireBag, spawns its world prefab as a child at local origin, and
 * turns on E activation on both the pan and this object's G_Interract. Picking up returns the pan
 * to the inventory, destroys the spawned copy and turns this object's E flag off. Start must run
 * first to fetch the pan data and the G_Interract.
 */
using UnityEngine;

public class Cook_Addon : MonoBehaviour
{
    private ItemData fryingPanData;
    private GameObject fryingPanGameObject;
    private G_Interract g_Interract;
    private void Start()
    {
        fryingPanData = ItemDatabase.Instance.Get("fryingpan");
        g_Interract = GetComponent<G_Interract>();
    }
    public void CanPlayerPlacePot()
    {
        if(InventaireBag.instance != null && InventaireBag.instance.GetItemCount(fryingPanData) > 0)
        {
            InventaireBag.instance.RemoveItemFromInventory(fryingPanData);
            fryingPanGameObject = Instantiate(fryingPanData.WorldPrefab, this.transform);
            fryingPanGameObject.transform.localPosition = Vector3.zero;
            fryingPanGameObject.transform.localRotation = Quaternion.identity;
            fryingPanGameObject.GetComponent<G_Interract>().ChangeActivationTo_E(true);
            g_Interract.ChangeActivationTo_E(true);
        }
    }
    public void CanPlayerPickupPot()
    {
        if(InventaireBag.instance != null && fryingPanGameObject != null)
        {
            InventaireBag.instance.AddItemToInventory(fryingPanData);
            Destroy(fryingPanGameObject);
            g_Interract.ChangeActivationTo_E(false);
        }
    }
}
