/*
 * Spawns weighted-random prefabs as children of this object at random points in a circle, each
 * dropped by a downward raycast onto the ground layer. The child count is the cap, so a destroyed
 * child frees a slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour
{
    [System.Serializable]
    public class SpawnEntry
    {
        public GameObject prefab;
        public float weight = 1f;
    }

    [Header("Spawn Objects")]
    [SerializeField] private List<SpawnEntry> spawnables = new List<SpawnEntry>();

    [Header("Spawn Settings")]
    [SerializeField] private int numberConcurrentEntities = 5;
    [SerializeField] private float areaRadius = 10f;
    [SerializeField] private float timeInBetween = 3f;

    [SerializeField] private LayerMask groundLayer;
    [Header("Ground Detection")]
    [SerializeField] private float height = 20f;

    private float currentTiming = 0f;

    void Start()
    {
        // An empty mask would make every raycast miss, so it falls back to the Walkable layer.
        if (groundLayer.value == 0)
        {
            Debug.LogWarning("Ground layer not set! Defaulting to 'Walkable'");
            groundLayer = LayerMask.GetMask("Walkable");
        }
    }

    void Update()
    {
        if (spawnables.Count == 0) return;

        // Keeps counting while the spawner is full, so a spawn follows the first frame a slot
        // frees.
        currentTiming += Time.deltaTime;

        if (transform.childCount < numberConcurrentEntities && currentTiming >= timeInBetween)
        {
            Spawn();
            currentTiming = 0f;
        }
    }

    private void Spawn()
    {
        GameObject prefab = GetWeightedPrefab();
        if (prefab == null) return;

        Vector2 rnd = Random.insideUnitCircle * areaRadius;
        Vector3 spawnPoint = transform.position + new Vector3(rnd.x, height, rnd.y);

        // Starts height above the spawner and reaches height below it.
        RaycastHit[] hits = Physics.RaycastAll(spawnPoint, Vector3.down, height * 2f, groundLayer);

        if (hits.Length > 0)
        {
            // The hits come in no set order; the nearest to the ray's start is the topmost ground.
            RaycastHit firstHit = hits[0];
            foreach (RaycastHit hit in hits) if (hit.distance < firstHit.distance) firstHit = hit;
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, firstHit.normal);
            // Parented here so the child count counts it.
            Instantiate(prefab, firstHit.point + Vector3.up * 0.1f, rotation, transform);
        }
    }

    /// <summary>
    /// With weights 1 and 3, a draw of 2.5 fails the first entry, drops to 1.5 and picks the
    /// second. A draw equal to the total falls through to the first entry.
    /// </summary>
    private GameObject GetWeightedPrefab()
    {
        float totalWeight = 0f;
        foreach (var s in spawnables)
            totalWeight += s.weight;

        float rnd = Random.Range(0f, totalWeight);
        foreach (var s in spawnables)
        {
            if (rnd < s.weight) return s.prefab;
            rnd -= s.weight;
        }

        return spawnables[0].prefab;
    }
}
