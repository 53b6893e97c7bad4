/*
 * Marks a scene object as an item lying in the world. Init stores its item data and sets the
 * Interactible layer. It also adds a mesh filter, renderer, trigger box and convex mesh collider
 * where missing, and removes any rigidbody. Saving writes the item's name and pose into
 * GlobalSave, and loading destroys this copy.
 */
using UnityEngine;

public class ItemInWorld : MonoBehaviour, ISerializable
{
    [SerializeField]
    private ItemData itemData;

    void Start()
    {
        
    }

    public void Init(ItemData data)
    {
        itemData = data;
        int interactable = LayerMask.NameToLayer("Interactible");

        // NameToLayer returns -1 for an unknown layer, so the layer only changes when it exists.
        if (interactable == -1)
        {
            UnityEngine.Debug.LogError("Layer 'Interactible' does not exist!");
        }
        else gameObject.layer = interactable;

        if(GetComponent<MeshFilter>() == null)
        {
            gameObject.AddComponent<MeshFilter>();
        }

        if(GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }

        if(GetComponent<BoxCollider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
            // Only a newly added box becomes a trigger; a BoxCollider already present keeps its
            // settings, and the same holds for convexity on the mesh collider.
            gameObject.GetComponent<BoxCollider>().isTrigger = true;
        }

        if(GetComponent<MeshCollider>() == null)
        {
            gameObject.AddComponent<MeshCollider>();
            gameObject.GetComponent<MeshCollider>().convex = true;
        }

        // Removing the rigidbody leaves the item static wherever Init was called.
        if(GetComponent<Rigidbody>() != null)
        {
            Destroy(GetComponent<Rigidbody>());
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
    public ItemData getData()
    {
        return itemData;
    }

    public virtual bool Serialize(GlobalSave save)
    {
        // Items named "tent" are left out of the save but still report success.
        if (itemData.name == "tent") return true;
        ItemSave itemSave = new ItemSave();

        itemSave.nameItem = itemData.name;
        itemSave.position = transform.position;
        itemSave.rotation = transform.rotation;

        save.itemOnMap.Add(itemSave);

        return true;
    }

    public virtual bool Deserialize(GlobalSave save)
    {
        Destroy();
        return true;
    }
}
