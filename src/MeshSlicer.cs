/*
 * Splits every child mesh into square cells on the world XZ plane and rebuilds each cell as its
 * own GameObject under this transform, then hides the source renderers. Update turns each chunk on
 * or off by its horizontal distance to the player. SliceAndSave clears earlier chunks first, so it
 * can run again on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class MeshSlicer : MonoBehaviour
{
    public float chunkSize = 200f;
    public float viewDistance = 500f;
    public Transform playerTransform;

    public List<GameObject> generatedChunks = new List<GameObject>();

    void Update()
    {
        if (playerTransform == null || generatedChunks.Count == 0) return;

        foreach (GameObject chunk in generatedChunks)
        {
            if (chunk == null) continue;
            // Height is ignored: with the player at (0, y, 0) and a chunk at (300, y', 400) the
            // distance is 500, which still counts as in view at the default viewDistance.
            float dist = Vector2.Distance(new Vector2(playerTransform.position.x, playerTransform.position.z),
                                         new Vector2(chunk.transform.position.x, chunk.transform.position.z));
            chunk.SetActive(dist <= viewDistance);
        }
    }

    public void SliceAndSave()
    {
        // Old chunks are destroyed first so a second run does not stack copies.
        ClearChunks();
        MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
        string folder = "Assets/GeneratedChunks_" + gameObject.name;
        if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

        foreach (MeshFilter mf in filters)
        {
            // Skips filters without a mesh and any filter on this object itself.
            if (mf.sharedMesh == null || mf.gameObject == gameObject) continue;

            Mesh originalMesh = mf.sharedMesh;
            Vector3[] vertices = originalMesh.vertices;
            int[] originalTriangles = originalMesh.triangles;
            Matrix4x4 localToWorld = mf.transform.localToWorldMatrix;

            Dictionary<Vector3Int, List<int>> chunkDict = new Dictionary<Vector3Int, List<int>>();

            for (int i = 0; i < originalTriangles.Length; i += 3)
            {
                // Each triangle goes whole to the cell holding its world-space centroid; with
                // chunkSize 200, a centroid at x 450, z -10 falls in cell (2, 0, -1). Triangles
                // crossing a border stay whole, so chunks can reach slightly past their cell
                // edges.
                Vector3 worldCenter = localToWorld.MultiplyPoint3x4((vertices[originalTriangles[i]] + vertices[originalTriangles[i + 1]] + vertices[originalTriangles[i + 2]]) / 3f);
                Vector3Int coord = new Vector3Int(
                    Mathf.FloorToInt(worldCenter.x / chunkSize),
                    0,
                    Mathf.FloorToInt(worldCenter.z / chunkSize)
                );

                if (!chunkDict.ContainsKey(coord)) chunkDict[coord] = new List<int>();
                chunkDict[coord].Add(originalTriangles[i]);
                chunkDict[coord].Add(originalTriangles[i + 1]);
                chunkDict[coord].Add(originalTriangles[i + 2]);
            }

            int count = 0;
            int total = chunkDict.Count;
            Material mat = mf.GetComponent<MeshRenderer>().sharedMaterial;

            foreach (KeyValuePair<Vector3Int, List<int>> pair in chunkDict)
            {
                count++;
                List<Vector3> cv = new List<Vector3>();
                List<int> ct = new List<int>();
                // Maps source vertex indices to compact chunk indices, adding each vertex once.
                // For example, triangles (5,9,7) and (9,7,12) give vertices v5, v9, v7, v12 and
                // indices 0,1,2,1,2,3.
                Dictionary<int, int> map = new Dictionary<int, int>();

                for (int t = 0; t < pair.Value.Count; t++)
                {
                    int old = pair.Value[t];
                    if (!map.ContainsKey(old)) { map[old] = cv.Count; cv.Add(vertices[old]); }
                    ct.Add(map[old]);
                }

                // The chunk's own centre: its vertices are made relative to it, and the chunk is
                // placed there, so Update measures each chunk's own distance.
                Vector3 center = Vector3.zero;
                foreach (Vector3 v in cv) center += v;
                center /= cv.Count;
                for (int v = 0; v < cv.Count; v++) cv[v] -= center;

                Mesh chunkM = new Mesh();
                // 32-bit indices let a chunk hold more than 65,535 vertices.
                chunkM.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                chunkM.SetVertices(cv);
                chunkM.SetTriangles(ct, 0);
                chunkM.RecalculateBounds();
                chunkM.RecalculateNormals();

                GameObject chunkGO = new GameObject($"Chunk_{pair.Key}");
                chunkGO.transform.SetParent(this.transform);
                chunkGO.AddComponent<MeshFilter>().sharedMesh = chunkM;
                chunkGO.AddComponent<MeshRenderer>().sharedMaterial = mat;
                // Vertices are relative to the chunk's centre in the source's local space, so the
                // chunk sits at that centre with the source's rotation and scale. Update measures
                // distance from this point.
                chunkGO.transform.position = mf.transform.TransformPoint(center);
                chunkGO.transform.rotation = mf.transform.rotation;
                chunkGO.transform.localScale = mf.transform.lossyScale;

                generatedChunks.Add(chunkGO);
            }
            // The source object stays in place but no longer renders; only its chunks draw.
            mf.GetComponent<MeshRenderer>().enabled = false;
        }
        Debug.Log("TERMINÉ !");
    }

    public void ClearChunks()
    {
        // DestroyImmediate removes the chunks at once, in edit mode as well; entries already
        // destroyed are skipped.
        foreach (GameObject go in generatedChunks) if (go != null) DestroyImmediate(go);
        generatedChunks.Clear();
    }
}
