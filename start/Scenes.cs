using UnityEngine;

/// <summary>
/// The scene builders: each creates what the scene file holds (objects, components, serialized values, listeners).
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Menu", () => { });
        Engine.RegisterScene("MapGame", () => { });
    }
}
