/*
 * Sets the shared bag inventory's haveBagPack flag when PickUp is called.
 */
using UnityEngine;

public class BackpackPickUp : MonoBehaviour
{
    public void PickUp()
    {
        InventaireBag.instance.haveBagPack = true;
    }
}
