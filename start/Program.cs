using System;
using UnityEngine;

/// <summary>
/// dotnet run --project start -- [Menu|MapGame]: loads the scene (Menu by default), then reads one player
/// command a line from standard input and runs until input ends or the game quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Menu";
        if (scene != "Menu" && scene != "MapGame")
        {
            Console.Error.WriteLine($"Unknown scene: {scene} (Menu or MapGame)");
            return 1;
        }
        Host.Boot(scene);
        Engine.Step();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Host.Do(line);
        return 0;
    }
}
