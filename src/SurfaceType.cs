/// <summary>
/// What NatureSpawner scatters over: a Terrain, or the colliders of a mesh object.
/// </summary>
public enum SurfaceType { Terrain, MeshObject }
