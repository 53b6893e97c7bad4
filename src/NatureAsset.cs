/*
 * Holds one nature asset's prefab, visuals, mask channel and placement limits as a
 * ScriptableObject. Any inspector edit to any instance raises a single static event.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "NewNatureAsset", menuName = "NatureTool/AssetConfig")]
public class NatureAsset : ScriptableObject
{
    [Header("Visuals")]
    public GameObject prefab;
    public Mesh mesh;
    public Material[] materials;
    /// <summary>
    /// NatureSpawner's mask lookup reads 0 as red, 1 as green, 2 as blue and any other value as
    /// alpha.
    /// </summary>
    public int maskChannel;
    public static event Action OnAnyAssetChanged;

    void OnValidate()
    {
        // The event is static and carries no argument, so listeners learn that some asset changed
        // but not which one.
        OnAnyAssetChanged?.Invoke();
    }

    [Header("Placement Rules")]
    [Range(0, 100)] public float density = 10;
    public float minScale = 0.8f;
    public float maxScale = 1.2f;

    [Header("Rules (Slope & Mask)")]
    [Range(0, 90)] public float maxSlope = 30f;
}
