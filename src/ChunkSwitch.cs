/*
 * Turns a chunk's dig-particle emitters on or off depending on whether the player is near that
 * chunk. Start collects the emitters from the object's children, finds the player by tag and reads
 * the chunk's grid cell from its name. Update builds the chunk center in the X/Z plane and tests
 * the player against the chunk rectangle widened by an activation margin with rounded corners.
 * Emitters are switched only when that result differs from the stored state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

public class ChunkSwitch : MonoBehaviour
{
    [Header("Informations")]
    [SerializeField] private float worldSizeX = 2000;
    [SerializeField] private float worldSizeY = 3500;
    [SerializeField] bool activated = false;
    
    [Header("Settings")]
    [SerializeField] float disctanceOfActivation = 200;
    
    
    /// <summary>
    /// Emitters found under this object; the list is rebuilt in Start, so inspector entries are
    /// replaced.
    /// </summary>
    [SerializeField] List<GameObject> particlesChildrens;
    [SerializeField] Transform playerTransform;
    [SerializeField] float chunkPlaceX;
    [SerializeField] float chunkPlaceY;
    [SerializeField] float chunkSizeX;
    [SerializeField] float chunkSizeY;
    
    private void Start()
    {
        particlesChildrens = new List<GameObject>();
        List<GameObject> childrens = new List<GameObject>();
        Unity.XR.CoreUtils.GameObjectUtils.GetChildGameObjects(gameObject, childrens);
        OnlyGetParticleGameObjects(childrens);
        
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;

        // Extraire le numéro en utilisant Split et parse
        string[] names = gameObject.name.Split('_');
        
        // Expects a name like "Chunk_2_3": parts 1 and 2 become grid cell (2, 3). With fewer parts
        // or unparsable numbers, the serialized chunkPlace values are kept.
        if (names.Length >= 3 && int.TryParse(names[1], out int chunkXIndex) && int.TryParse(names[2], out int chunkYIndex))
        {
            chunkPlaceX = chunkXIndex;
            chunkPlaceY = chunkYIndex;
        }
        
        worldSizeX = 2000;
        worldSizeY = 3500;
        
        // The world is split into a 5x5 grid, giving cells of 400 by 700 units.
        chunkSizeX = worldSizeX/5;
        chunkSizeY = worldSizeY/5;
    }

    private void OnlyGetParticleGameObjects(List<GameObject> _gameObjects)
    {
        foreach (GameObject obj in _gameObjects)
        {
            // Searches each child's whole hierarchy, inactive objects included, and keeps the
            // first match only if it is on the Particles layer.
            GameObject child = GetNamedChildIn(obj, "DigPaticlesEmitterPrefab");
            if (child != null)
            {
                if (child.layer == LayerMask.NameToLayer("Particles"))
                {
                    particlesChildrens.Add(child);
                }
            }
        }
    }
    
    public GameObject GetNamedChildIn(GameObject go, string name) {
        var allChildren = new List<Transform>();
        go.GetComponentsInChildren<Transform>(true, allChildren);
        // Returns the first Transform whose name matches exactly; the list also contains go
        // itself, so go can be the result.
        var result = allChildren.Find((currentTransform) => { 
            return currentTransform.name == name; 
        });
        if (result != null) 
            return result.gameObject;
        else
            return null;
    }

    private void Update()
    {
        // Cell origin plus half a cell: cell (2, 3) gives center (1000, 2450).
        Vector2 chunkCenter = new Vector2(
            chunkPlaceX * chunkSizeX + chunkSizeX / 2,
            chunkPlaceY * chunkSizeY + chunkSizeY / 2
        );

        // World Z is used as the second 2D coordinate, so height is ignored.
        Vector2 playerPos = new Vector2(playerTransform.position.x, playerTransform.position.z);
        bool isInChunk = IsPlayerInChunkArea(playerPos, chunkCenter);

        if (isInChunk != activated)
        {
            SetParticlesTo(isInChunk);
            activated = isInChunk;
        }
    }
    
    private bool IsPlayerInChunkArea(Vector2 playerPos, Vector2 chunkCenter)
    {
        float halfX = chunkSizeX / 2;
        float halfY = chunkSizeY / 2;
        float margin = disctanceOfActivation;

        Vector2 delta = playerPos - chunkCenter;
        float absX = Mathf.Abs(delta.x);
        float absY = Mathf.Abs(delta.y);

        // Vérification dans le rectangle élargi horizontalement
        if (absX <= halfX + margin && absY <= halfY)
            return true;

        // Vérification dans le rectangle élargi verticalement
        if (absX <= halfX && absY <= halfY + margin)
            return true;

        // Vérification des 4 coins arrondis
        float outsideX = absX - halfX;
        float outsideY = absY - halfY;

        // Si le joueur est dans un coin
        if (outsideX > 0 && outsideY > 0)
        {
            // With half sizes 200 and 350 and margin 200, an offset of (300, 400) fails both
            // straight tests but lies 100 and 50 past the corner; 100²+50² = 12500 ≤ 40000, so it
            // counts as inside. Squares avoid a square root.
            float dist = outsideX * outsideX + outsideY * outsideY;
            if (dist <= margin * margin)
                return true;
        }

        return false;
    }

    private void SetParticlesTo(bool _state)
    {
        foreach (GameObject child in particlesChildrens)
        {
            child.SetActive(_state);
        }
    }
}
