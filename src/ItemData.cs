/*
 * Asset describing one item: display name, sprite, weight, up to three types, and the mesh,
 * materials, FBX and prefab used to show it in the world or in a slot.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items")]
public class ItemData : ScriptableObject
{

    [SerializeField, HideInInspector] private string guid;

    [SerializeField, HideInInspector] private string key;

    [SerializeField, HideInInspector] private GameObject worldPrefab;

    public string Guid { get { return guid; } }
    /// <summary>
    /// Key returns the asset's object name, and ItemDatabase uses that name as its lookup key; the
    /// serialized key field is not read here.
    /// </summary>
    public string Key { get { return name; } }

    public GameObject WorldPrefab { get { return worldPrefab; } }

    public float weight = -1f;
    public string nameItem = "Not Yet Named";
    public Sprite spriteItem;

    public ItemType type;
    public ItemType type2;
    public ItemType type3;

    public Mesh meshItem;
    public Material materialItem;
    public Material outlineMaterial;
    public GameObject fbxAsset;
}
