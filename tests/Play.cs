using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads a scene of the start in a fresh temporary save folder, collects the log, and plays the start's commands.
/// </summary>
public class Play : IDisposable
{
    public readonly List<string> Log = new List<string>();
    public readonly string Folder;
    readonly bool owned;

    /// <summary>Boots the scene; a given folder is reused (a restart of the game on the same machine). built changes
    /// the loaded scene before its first frame: after Awake, before Start.</summary>
    public Play(string scene = "MapGame", Action before = null, string folder = null, Action built = null)
    {
        owned = folder == null;
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
        Engine.LogSink = (level, text) => Log.Add($"{level}: {text}");
        // A new process of the game: its static settings start from their defaults.
        GameManager.GameState = GameManager.GAME_STATE.PLAY;
        GameManager.MouseSensitivity = 0.17f; GameManager.TextColor = Color.white; GameManager.TextSize = 25;
        AudioManager.MasterVolume = AudioManager.AmbianceVolume = AudioManager.InterfaceVolume = AudioManager.MusicVolume = AudioManager.PrimarySFX = 1;
        JournalToggleUI.IsJournalOpen = false;
        ControlButton.optionPanel = null; ControlButton.inGameOptionPanel = null;
        Engine.Reset();
        before?.Invoke();
        Host.Boot(scene, reset: false);
        built?.Invoke();
        Engine.Step();
    }

    /// <summary>Turns the view toward a world point with mouse moves, as a player aims.</summary>
    public Play LookAt(Vector3 target)
    {
        for (int pass = 0; pass < 2; pass++)
        {
            var cam = Camera.main.transform;
            Vector3 d = target - cam.position;
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            float sens = GameManager.MouseSensitivity;
            float dyaw = Mathf.DeltaAngle(Player.eulerAngles.y, yaw), dpitch = pitch - Find<PlayerController>().rotationY;
            Do(FormattableString.Invariant($"turn {dyaw / sens} {-dpitch / sens}"), "wait 0.1");
        }
        return this;
    }
    /// <summary>Looks at the named object (at what is seen of it) and presses Interact.</summary>
    public Play Interact(string name) => Interact(GameObject.Find(name));
    public Play Interact(GameObject go) =>
        LookAt(go.GetComponent<Renderer>() is Renderer r ? r.bounds.center : go.transform.position).Do("key e");
    /// <summary>Where the active camera shows a world point, as "X Y" for point.</summary>
    public static string PointOf(Vector3 world)
    {
        var cam = Camera.main ?? UnityEngine.Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).First(c => c.isActiveAndEnabled);
        Vector3 p = cam.WorldToScreenPoint(world);
        return FormattableString.Invariant($"{p.x:0} {p.y:0}");
    }

    /// <summary>Lets the opening story beat (the crash, told where the player wakes) finish, so thoughts show at once.</summary>
    public Play AfterIntro() => Do("wait 8.5");

    /// <summary>Skips the opening cinematic point by point with the Watch key.</summary>
    public Play SkipCinematic()
    {
        for (int i = 0; i < 20 && GameManager.GameState == GameManager.GAME_STATE.CINEMATIC; i++) Do("key t");
        return Do("wait 0.1");
    }

    public Play Do(params string[] commands)
    {
        foreach (var c in commands) if (!Host.Do(c)) throw new ArgumentException("command refused: " + c);
        return this;
    }

    public IEnumerable<string> Errors => Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception"));
    public string Screen => Host.Screen();
    public string Slot(int n) => Path.Combine(Folder, "Saves", "Slot" + n);
    public GameManager Game => GameManager.instance;
    public Transform Player => GameObject.FindWithTag("Player").transform;
    public string Said => DynamicDialogueManager.Instance.dialogueText.text;
    /// <summary>The scene object with that name, shown or hidden.</summary>
    public static GameObject Named(string name) =>
        UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Include, FindObjectsSortMode.None).FirstOrDefault(g => g.name == name);
    public static bool Shown(string name) => Named(name) is GameObject g && g.activeInHierarchy;
    /// <summary>An instance of the event plays and is not paused (it would be heard).</summary>
    public static bool Playing(string fragment) =>
        FMODUnity.RuntimeManager.Instances.Any(i => i.path.Contains(fragment) && i.state == FMOD.Studio.PLAYBACK_STATE.PLAYING && !i.paused);
    public static float Volume(string fragment) => FMODUnity.RuntimeManager.Instances.First(i => i.path.Contains(fragment)).volume;
    public T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();

    public void Dispose()
    {
        if (owned) try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
