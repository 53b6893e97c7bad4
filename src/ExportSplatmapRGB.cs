/*
 * At Start, reads every alphamap of the assigned terrain and packs the weights of its first four
 * layers into the red, green, blue and alpha channels of a texture, then saves it as
 * splatmap_RGB.png in the project's data folder, overwriting any earlier file. Missing layers give
 * 0 for color and 1 for alpha; layers past the fourth are dropped.
 */
using System; // Classes essentielles comme Byte, Int32, etc.
using System.IO; // Cette classe permet d'utiliser File.WriteAllBytes()
using UnityEngine;

public class ExportSplatmapRGB : MonoBehaviour
{
    public Terrain terrain;

    void Start()
    {
        if (terrain != null)
        {
            TerrainData terrainData = terrain.terrainData;

            int w = terrainData.alphamapWidth;
            int h = terrainData.alphamapHeight;
            int layers = terrainData.alphamapLayers;

            float[,,] alphamaps = terrainData.GetAlphamaps(0, 0, w, h);

            Texture2D splatmapRGB = new Texture2D(w, h, TextureFormat.RGBA32, false);

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // GetAlphamaps is indexed [y, x, layer], the reverse order of SetPixel's (x,
                    // y).
                    float r = layers > 0 ? alphamaps[y, x, 0] : 0;
                    float g = layers > 1 ? alphamaps[y, x, 1] : 0;
                    float b = layers > 2 ? alphamaps[y, x, 2] : 0;
                    float a = layers > 3 ? alphamaps[y, x, 3] : 1;

                    splatmapRGB.SetPixel(x, y, new Color(r, g, b, a));
                }
            }

            splatmapRGB.Apply();
            
            byte[] bytes = splatmapRGB.EncodeToPNG();

            File.WriteAllBytes(Application.dataPath + "/splatmap_RGB.png", bytes); 
        }
    }
}
