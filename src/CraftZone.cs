using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds items taken out of the inventory for crafting and shows them in a row. The last instance
/// to run Awake becomes instance.
/// </summary>
public class CraftZone : MonoBehaviour
{
    public static CraftZone instance;
    [SerializeField] private Transform craftParent;//Parent des items dans le craft
    [SerializeField] private GameObject craftItemPrefab; //Prefab des items dans le craft

    public event Action OnCraftZoneChanged; //Actions à faire quand un item change dans craftzone
    private void Awake()
    {
        instance = this;
    }
    //Quand un item entre dans la craftzone
    public void AddItem(HoverOutline3D hover)
    {
        if (hover == null || hover.itemData == null) return;

        //items dans la liste itemsInCraft
        itemsInCraft.Add(hover.itemData);
        //retire l'item de l'inventaire du joueur
        InventaireBag.instance.RemoveItemFromInventory(hover.itemData);

        // Instanciation du prefab de l'item pour l'affichage dans la zone de craft
        GameObject craftItem = Instantiate(craftItemPrefab, craftParent);
        craftItem.transform.SetParent(craftParent);
        // The item is already in the list, so the third item has Count 3 and sits at x = 0.4.
        craftItem.transform.localPosition = new Vector3((itemsInCraft.Count - 1) * 0.2f, 0, 0); //placer les items les un a la suite des autres par rapport à l'indice de la liste
        craftItem.transform.localRotation = Quaternion.Euler(90, 0, 0); // rotation pour bien les afficher

        MeshFilter meshFilter = craftItem.GetComponent<MeshFilter>();
        MeshRenderer meshRenderer = craftItem.GetComponent<MeshRenderer>();

        if (meshFilter != null)
        {
            // The shared mesh and material assign the assets without making copies.
            meshFilter.sharedMesh = hover.itemData.meshItem;
        }

        if (meshRenderer != null)
        {
            meshRenderer.sharedMaterial = hover.itemData.materialItem;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        // Listeners run after the item's visual exists and the list includes it.
        OnCraftZoneChanged?.Invoke(); //event qui active la verification des items present dans la liste pour confirmer une recette

    }

    //reset la craftzone, les items vont retournée dans l'inventaire du joueur
    public void ResetCraft()
    {
        // Returns every non-null item to the inventory. ConsumeItems does not.
        foreach (var item in itemsInCraft)
        {
            if (item == null) continue;
            InventaireBag.instance.AddItemToInventory(item);
        }

        foreach (Transform child in craftParent)
        {
            // Destroy completes at the end of the frame, so the children still exist when
            // OnCraftZoneChanged fires below.
            Destroy(child.gameObject);
        }

        itemsInCraft.Clear();
        OnCraftZoneChanged?.Invoke();
    }

    //Efface les items de la craftzone, les items sont definitivement consommés
    public void ConsumeItems()
    {
        foreach (Transform child in craftParent)
        {
            Destroy(child.gameObject);
        }

        itemsInCraft.Clear();
        OnCraftZoneChanged?.Invoke();
    }

    /// <summary>
    /// Counts items by ItemData reference and skips nulls. For example, [wood, wood, rope] gives
    /// {wood: 2, rope: 1}.
    /// </summary>
    public Dictionary<ItemData, int> BuildCurrentIngredients()
    {
        Dictionary<ItemData, int> dict = new Dictionary<ItemData, int>();

        foreach (var item in itemsInCraft)
        {
            if (item == null) continue;

            if (dict.ContainsKey(item))
                dict[item] += 1;
            else
                dict.Add(item, 1);
        }

        return dict;
    }

    /// <summary>
    /// Changing the list directly skips the visuals, the inventory and OnCraftZoneChanged.
    /// </summary>
    public List<ItemData> itemsInCraft = new List<ItemData>();
}
