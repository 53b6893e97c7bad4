using UnityEngine;

/// <summary>
/// The game's assets that a Unity project keeps in files: registered in the Resources registry and shared by the scenes.
/// </summary>
public static class Assets
{
    public static void Register()
    {
    }
}
