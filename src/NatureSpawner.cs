using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnRule
{
    public NatureAsset assetConfig;

    [Header("Orientation & Pente")]
    [Range(0, 1)] public float minAlignment = 0.1f;
    [Range(0, 1)] public float maxAlignment = 0.3f;

    [Header("Rotation Aleatoire")]
    [Tooltip("Permet a l'objet de tourner sur lui-meme (Axe Y)")]
    public bool randomYRotation = true;
}

// Cet attribut permet au script de "vivre" meme hors du mode Play dans l'editeur
[ExecuteInEditMode]
public class NatureSpawner : MonoBehaviour
{
    public List<SpawnRule> spawnRules = new List<SpawnRule>();

    public int seed = 42; // Changer cette valeur regenere un decor different

    [Header("Surface Cible")]
    public SurfaceType surfaceType;
    public Terrain terrain;
    public GameObject targetMesh;

    [Header("Temps Reel & Securite")]
    public bool autoUpdate = true;
    public int safetyLimit = 5000; // Max instances pour eviter le crash editeur

    [Header("Generation")]
    public Texture2D maskMap;

    // --- BOUCLE DE VIE (EDITOR) ---
    void OnEnable()
    {
        // On s'abonne a l'evenement statique. 
        // Cela signifie : "Si un fichier NatureAsset change quelque part, appelle-moi."
        NatureAsset.OnAnyAssetChanged += TriggerAutoUpdate;
    }

    void OnDisable()
    {
        // On se desabonne quand on quitte le jeu ou desactive le script
        NatureAsset.OnAnyAssetChanged -= TriggerAutoUpdate;
    }

    void OnValidate()
    {
        // Se declenche quand on change une valeur du Spawner lui-meme
        TriggerAutoUpdate();
    }

    void TriggerAutoUpdate()
    {
        if (autoUpdate && !Application.isPlaying)
        {
#if UNITY_EDITOR
            UnityEditor.EditorApplication.delayCall += SafeGenerate;
#endif
        }
    }

    void SafeGenerate()
    {
        // Verif pour eviter les erreurs si l'objet a ete detruit entre temps
        if (this != null)
        {
            Generate();
        }
    }

    public void Generate()
    {
        // Verifications
        if (surfaceType == SurfaceType.Terrain && terrain == null) return;
        if (surfaceType == SurfaceType.MeshObject && targetMesh == null) return;

        if (spawnRules.Count == 0)
        {
            // With no rule left, what the last rules spawned goes too.
            Clear();
            return;
        }

        Clear();

        UnityEngine.Random.InitState(seed);

        foreach (var rule in spawnRules)
        {
            if (rule.assetConfig == null || rule.assetConfig.prefab == null) continue;
            
            SpawnAssetType(rule);
        }
    }

    void SpawnAssetType(SpawnRule rule)
    {
        NatureAsset asset = rule.assetConfig;

        // 2. Determiner le cadre de spawn (Terrain ou Mesh)
        float minX = 0, maxX = 0, minZ = 0, maxZ = 0;
        float totalArea = 0;

        if (surfaceType == SurfaceType.Terrain)
        {
            minX = terrain.transform.position.x;
            maxX = minX + terrain.terrainData.size.x;
            minZ = terrain.transform.position.z;
            maxZ = minZ + terrain.terrainData.size.z;
            totalArea = terrain.terrainData.size.x * terrain.terrainData.size.z;
        }
        else if (surfaceType == SurfaceType.MeshObject)
        {
            // Pour un mesh, on calcule une boite englobante (Bounds) des colliders enfants
            Collider[] cols = targetMesh.GetComponentsInChildren<Collider>();
            if (cols.Length == 0) return;

            Bounds totalB = cols[0].bounds;
            foreach (var c in cols) totalB.Encapsulate(c.bounds);

            minX = totalB.min.x;
            maxX = totalB.max.x;
            minZ = totalB.min.z;
            maxZ = totalB.max.z;
            totalArea = totalB.size.x * totalB.size.z; // Approximation aire globale
        }

        // 3. Calcul de la densite
        int count = Mathf.FloorToInt(totalArea * (asset.density / 1000f));
        count = Mathf.Min(count, safetyLimit);
        if (count < 1 && asset.density > 0) count = 1;

        // 4. Iteration de placement
        for (int i = 0; i < count; i++)
        {
            float randomX = UnityEngine.Random.Range(minX, maxX);
            float randomZ = UnityEngine.Random.Range(minZ, maxZ);

            // UV Mapping pour le masque
            float u = Mathf.InverseLerp(minX, maxX, randomX);
            float v = Mathf.InverseLerp(minZ, maxZ, randomZ);

            // Test Masque Biome
            if (maskMap != null)
            {
                float maskVal = GetMaskValue(u, v, asset.maskChannel);
                if (UnityEngine.Random.value > maskVal) continue;
            }

            Vector3 rayOrigin = Vector3.zero;
            Vector3 surfaceNormal = Vector3.up;
            bool hitSuccess = false;

            if (surfaceType == SurfaceType.Terrain)
            {
                // Verifier pente via Terrain Data (plus precis)
                if (terrain.terrainData.GetSteepness(u, v) > asset.maxSlope) continue;

                float height = terrain.SampleHeight(new Vector3(randomX, 0, randomZ)) + terrain.transform.position.y;
                rayOrigin = new Vector3(randomX, height, randomZ);
                surfaceNormal = terrain.terrainData.GetInterpolatedNormal(u, v);
                hitSuccess = true;
            }
            else if (surfaceType == SurfaceType.MeshObject)
            {
                // Raycast physique sur le Mesh
                // On lance le rayon depuis une hauteur relative a l'objet cible pour etre sur
                float rayStart = targetMesh.transform.position.y + 1000f;
                Ray ray = new Ray(new Vector3(randomX, rayStart, randomZ), Vector3.down);
                
                if (Physics.Raycast(ray, out RaycastHit hit, 2000f))
                {
                    if (!hit.transform.IsChildOf(targetMesh.transform))
                    {
                        continue;
                    }
                    if (Vector3.Angle(Vector3.up, hit.normal) > asset.maxSlope) continue;
                    
                    rayOrigin = hit.point;
                    surfaceNormal = hit.normal;
                    hitSuccess = true;
                }
            }

            if (hitSuccess)
            {
                // Orientation
                float alignment = UnityEngine.Random.Range(rule.minAlignment, rule.maxAlignment);
                Vector3 targetUp = Vector3.Slerp(Vector3.up, surfaceNormal, alignment);
                Quaternion surfaceAlign = Quaternion.FromToRotation(Vector3.up, targetUp);

                // Rotation aleatoire Y
                Quaternion yRot = Quaternion.identity;
                if (rule.randomYRotation)
                {
                    yRot = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0);
                }

                Quaternion finalRotation = surfaceAlign * yRot;

                GameObject instance = Instantiate(
                    asset.prefab, 
                    rayOrigin, 
                    finalRotation, 
                    this.transform // Parenter au spawner pour le cleanup facile
                );

                instance.transform.localScale = Vector3.one * UnityEngine.Random.Range(asset.minScale, asset.maxScale);
            }
        }
    }

    float GetMaskValue(float x, float z, int channel)
    {
        // Note: Assurez-vous que la texture est en "Read/Write Enabled" dans l'inspecteur de l'image
        // ou utilisez une version compute shader pour les grandes textures.
        // Pour l'editor, GetPixelBilinear est acceptable.
        Color col = maskMap.GetPixelBilinear(x, z);
        return channel switch
        {
            2 => col.b,
            1 => col.g,
            0 => col.r,
            _ => col.a,
        };
    }

    public void Clear()
    {
        // Suppression securisee en editeur
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
