/*
 * ScriptableObject holding one kind of creature's settings: visuals, size class, temperament,
 * movement and idle timings, health and a loot table. EntityInWorld reads it at Start and during
 * its update loop for NavMesh movement, fleeing or chasing, and the loot rolled when the creature
 * is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Entity")]
public class EntityData : ScriptableObject
{
    [SerializeField, HideInInspector] private string guid;
    [SerializeField, HideInInspector] private string key;
    [SerializeField, HideInInspector] private GameObject worldPrefab;

    public string Guid => guid;
    /// <summary>
    /// Returns the asset's own name, not the serialized key field.
    /// </summary>
    public string Key => name;
    public GameObject WorldPrefab => worldPrefab;

    public Sprite spriteEntity;
    public Mesh meshEntity;
    public Material materialEntity;
    public GameObject fbxAsset;

    public bool isAfraidPlayer = false;
    public EntitySize size;
    public string nameEntity = "Not Yet Named";

    public bool isPassive = true;
    /// <summary>
    /// One radius for both behaviours: passive, afraid creatures flee inside it and aggressive ones
    /// may chase inside it.
    /// </summary>
    public float distFromPlayer = 1f;
    public float timeIdle = 1f;

    //Idle

    public float wanderRadius = 10f;
    public float minActionTime = 2f;
    public float maxActionTime = 5f;

    public int hp = 10;
    public float speed = 1f;

    [System.Serializable]
    public class LootEntry
    {
        public int nbOfItem;
        public GameObject prefab;
        /// <summary>
        /// Chances are summed in list order when loot is rolled, so once the running total passes
        /// 100 the later entries can never be picked.
        /// </summary>
        [Range(0f, 100f)] public float percent;
    }

    [Header("Loots")]

    [SerializeField] public List<LootEntry> loot = new();
    public int nbOfLootPerKill = 1;
}
