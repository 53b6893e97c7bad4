/*
 * Shows one food item in a box. It lays copies of the item's world prefab in a grid inside the
 * zone's BoxCollider, up to the owned count or the grid's capacity, and shows the owned count as a
 * number sprite. InvFood sets objectToDisplay and numberOfFoodOwned, then calls FillZone2D, which
 * clears the previous copies first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InvFoodZone : MonoBehaviour
{
    [SerializeField] public ItemData objectToDisplay;
    [SerializeField] private List<GameObject> allObjects;
    [SerializeField] private GameObject numberDisplayZone;
    [SerializeField] public int numberOfFood;
    [SerializeField] public int numberOfFoodOwned;
    [SerializeField] private List<Sprite> numbers;

    private short maxDisplayedObjectNumber;


    [Header("References")]
    public BoxCollider zoneCollider;
    public GameObject objectPrefab;

    [Header("Settings")]
    public int maxObjectsToSpawn;
    public float padding = 0.02f;
    /// <summary>
    /// Holds a layer index from NameToLayer, which is assigned to the spawned objects' layer; it is
    /// not a bit mask.
    /// </summary>
    private LayerMask layerToGive;

    private List<GameObject> spawnedObjects = new List<GameObject>();

    [Tooltip("Si activé, place les objets sur le sol de la box (bas). Sinon au centre.")]
    public bool placeOnBottom = false;
    private short maxObjectNumber = 8;

    void Start()
    {
        layerToGive = LayerMask.NameToLayer("Cooking");
        zoneCollider = GetComponent<BoxCollider>();


        numbers = new List<Sprite>();

        // Sprite i stands for count i, so the Numbers resources folder needs at least
        // maxObjectNumber + 1 = 9 sprites or this loop throws an index error.
        Sprite[] numbersSP = Resources.LoadAll<Sprite>("Numbers");
        for (int i = 0; i <= maxObjectNumber; i++)
        {
            numbers.Add(numbersSP[i]);
        }
    }

    void Update()
    {
    }

    public void ClearZone()
    {
        foreach (var obj in spawnedObjects)
        {
            if (obj != null)
                Destroy(obj);
        }
        spawnedObjects.Clear();
    }

    public void FillZone2D()
    {
        if (zoneCollider == null)
        {
            Debug.LogError("ZoneCollider manquant !");
            return;
        }

        // Old copies are destroyed first, so an empty objectToDisplay leaves the zone bare and
        // only the number updates.
        ClearZone();

        if (objectToDisplay != null)
        {
            Vector3 zoneSize = zoneCollider.size;
            Vector3 zoneCenter = zoneCollider.center;
            Vector3 objectSize = GetObjectSize(objectToDisplay.WorldPrefab);

            float stepX = objectSize.x + padding;
            float stepZ = objectSize.z + padding;

            // Each cell is the object's size plus padding. Example: zone width 0.3, object width
            // 0.08 and padding 0.02 give a step of 0.1 and 3 columns. A zero count on either axis
            // spawns nothing.
            int xCount = Mathf.FloorToInt(zoneSize.x / stepX);
            int zCount = Mathf.FloorToInt(zoneSize.z / stepZ);

            if (xCount <= 0 || zCount <= 0)
            {
                Debug.Log("Zone trop petite pour contenir l'objet.");
                return;
            }

            int totalPossible = xCount * zCount;
            int objectsToSpawn = Mathf.Min(totalPossible, numberOfFoodOwned);

            // zoneMin starts at the box's lower corner in collider local space and moves half a
            // step in x and z, so each copy sits at the center of its cell.
            Vector3 zoneMin = zoneCenter - zoneSize / 2f;
            zoneMin.x += stepX / 2f;
            zoneMin.z += stepZ / 2f;

            // With placeOnBottom, the copy's center is raised half its height above the floor;
            // otherwise it sits at the box's mid-height.
            if (placeOnBottom)
            {
                zoneMin.y += (objectSize.y / 2f);
            }
            else
            {
                zoneMin.y += (zoneSize.y / 2f);
            }

            int spawned = 0;
            for (int z = 0; z < zCount; z++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    if (spawned >= objectsToSpawn) break;

                    Vector3 localPos = zoneMin + new Vector3(x * stepX, 0, z * stepZ);
                    Vector3 worldPos = zoneCollider.transform.TransformPoint(localPos);

                    GameObject obj = Instantiate(objectToDisplay.WorldPrefab, worldPos, Quaternion.identity);
                    ParentWithoutScale(obj.transform, transform);

                    // Each copy and all of its children get the Cooking layer and the FoodItem
                    // tag. That tag must exist in the project's tag list, or assigning it throws.
                    obj.layer = layerToGive;
                    obj.tag = "FoodItem";

                    Transform[] allChildren = obj.GetComponentsInChildren<Transform>();
                    foreach (Transform t in allChildren)
                    {
                        t.gameObject.layer = layerToGive;
                        t.gameObject.tag = "FoodItem";
                    }
                    spawnedObjects.Add(obj);
                    spawned++;
                }
            }
        }

        UpdateNumberDisplay();
    }

    void UpdateNumberDisplay()
    {
        if (numberDisplayZone == null)
            return;

        // Counts clamp to 0..8, so 12 owned shows the sprite for 8.
        int clampedNumber = Mathf.Clamp(numberOfFoodOwned, 0, maxObjectNumber);

        if (numbers == null || numbers.Count == 0)
        {
            Debug.LogWarning("[InvFoodZone] Liste de sprites 'numbers' vide !");
            return;
        }

        Sprite sprite = numbers[clampedNumber];

        // A MeshRenderer is tried first, then a UI Image. The display is switched on here but
        // never switched off.
        MeshRenderer mr = numberDisplayZone.GetComponentInChildren<MeshRenderer>();
        if (mr != null)
        {
            // The renderer's own material instance, made on the first refresh and reused after,
            // leaves renderers sharing the original material unchanged.
            mr.material.mainTexture = sprite.texture;

            numberDisplayZone.SetActive(true);
            return;
        }

        // Sinon si ton numberDisplayZone est un Canvas UI → on cherche un composant UI.Image
        Image img = numberDisplayZone.GetComponentInChildren<Image>();
        if (img != null)
        {
            img.sprite = sprite;
            numberDisplayZone.SetActive(true);
            return;
        }

        Debug.LogWarning("[InvFoodZone] numberDisplayZone n'a ni MeshRenderer ni Image !");
    }
    /// <summary>
    /// Keeps the child's world scale under a scaled parent by dividing its world scale by the
    /// parent's. Example: a world scale of 1 under a parent at 0.5 gives a local scale of 2. A
    /// parent axis at zero divides by zero.
    /// </summary>
    void ParentWithoutScale(Transform child, Transform parent)
    {
        Vector3 childScale = child.lossyScale;
        child.SetParent(parent);
        Vector3 parentScale = parent.lossyScale;
        child.localScale = new Vector3(
            childScale.x / parentScale.x,
            childScale.y / parentScale.y,
            childScale.z / parentScale.z
        );
    }

    /// <summary>
    /// Size comes from the prefab's first Renderer bounds, else its first Collider bounds, else one
    /// unit per axis.
    /// </summary>
    Vector3 GetObjectSize(GameObject prefab)
    {
        Renderer r = prefab.GetComponentInChildren<Renderer>();
        if (r != null)
            return r.bounds.size;

        Collider c = prefab.GetComponentInChildren<Collider>();
        if (c != null)
            return c.bounds.size;

        Debug.LogWarning("Prefab sans Renderer ni Collider, taille par défaut utilisée.");
        return Vector3.one;
    }
}
