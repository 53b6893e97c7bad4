/*
 * Drives a running game the way a player would. Boot must run first: it resets the engine, hooks
 * up the animation-event relay and loads a scene. Do then parses one text command and turns it
 * into control changes in the input system, pointer events on named UI objects, or slider and
 * dropdown values. It advances the engine with Engine.Step or Engine.Run so the game sees each
 * change. The relay keeps one shared queue: Animator.ParameterSet adds timed entries to it, and
 * each end of frame delivers the entries that are due. Screen reads the live scene and prints one
 * line per visible text, control, object, effect, light and volume.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

/// <summary>
/// The player's side of the start: runs frames and turns each typed command into what a player does
/// (keys, mouse, clicks on UI elements, sliders, dropdowns, waiting), and shows what the screen shows.
/// </summary>
public static class Host
{
    /// <summary>
    /// The object the last Click entered. A later Click on another object sends it a pointer exit
    /// first, so enter and exit stay paired.
    /// </summary>
    static GameObject hovered;

    /// <summary>Animation clips that end after a parameter is set: (parameter, value, seconds, event sent to the animator's object).</summary>
    static readonly (string parameter, object value, float length, string animationEvent)[] ClipEvents = { ("Bow", false, 0.5f, "BowRemove") };
    /// <summary>
    /// Shared by AnimationEvents and DeliverAnimationEvents. Each entry holds the absolute
    /// Time.time at which its message is due.
    /// </summary>
    static readonly List<(Animator animator, float at, string message)> pendingEvents = new List<(Animator, float, string)>();

    /// <summary>Delivers the animation events of the clips that end, as the engine's animation does.</summary>
    static void AnimationEvents(Animator a, string parameter, object value)
    {
        // Equals compares boxed values, so a false set on Bow matches the table's false, where ==
        // on two objects would compare references. Example: Bow set to false at t = 3.0 queues
        // BowRemove for t = 3.5.
        foreach (var c in ClipEvents)
            if (c.parameter == parameter && Equals(c.value, value)) pendingEvents.Add((a, Time.time + c.length, c.animationEvent));
    }
    static void DeliverAnimationEvents()
    {
        // ToList takes a snapshot, because removing from pendingEvents while enumerating it would
        // throw. Entries that are not yet due stay for a later frame.
        foreach (var e in pendingEvents.Where(e => Time.time >= e.at).ToList())
        {
            pendingEvents.Remove(e);
            // An entry whose animator has become null is dropped without sending anything.
            if (e.animator != null) e.animator.gameObject.SendMessage(e.message);
        }
    }

    /// <summary>Clears the engine (unless the caller did), registers the game's assets and scenes, and loads a scene.</summary>
    public static void Boot(string scene, bool reset = true)
    {
        if (reset) Engine.Reset();
        // Without this, events queued during an earlier run would fire in the new scene.
        pendingEvents.Clear();
        // Removing before adding keeps exactly one subscription however often Boot runs, so each
        // parameter change queues its event only once.
        Animator.ParameterSet -= AnimationEvents;
        Animator.ParameterSet += AnimationEvents;
        Engine.EndOfFrame -= DeliverAnimationEvents;
        Engine.EndOfFrame += DeliverAnimationEvents;
        // Scenes.Register sets the opened-directly flag again, so the first scene built after each
        // Boot counts as opened directly. Registration has to come before LoadScene, which finds
        // the builder by scene name.
        Assets.Register();
        Scenes.Register();
        Engine.LoadScene(scene);
    }

    /// <summary>Runs one command line; returns false when the command is unknown or malformed.</summary>
    public static bool Do(string line)
    {
        // Extra spaces between words are ignored. Empty lines and lines starting with # count as
        // done, which lets command scripts carry comments.
        var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            // Only the command word is lowercased; control names, element names and numbers are
            // used exactly as typed.
            switch (w[0].ToLowerInvariant())
            {
                // A missing argument throws IndexOutOfRangeException and a non-number throws
                // FormatException; both lead to the Malformed message below. Example: "key w 20"
                // holds w for twenty frames.
                case "key": return Hold(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                case "mouse":
                    string button = w[1] == "left" ? "leftButton" : w[1] == "right" ? "rightButton" : "?";
                    // down and up change the button state and step one frame without releasing it,
                    // so a drag can be built from down, point and up. Any other third word is
                    // parsed as a frame count.
                    if (w.Length > 2 && (w[2] == "down" || w[2] == "up"))
                    {
                        if (!InputSystem.SetControl(button, w[2] == "down")) { Console.WriteLine($"Unknown mouse button: {w[1]}"); return false; }
                        Engine.Step();
                        return true;
                    }
                    return Hold(button, w.Length > 2 ? int.Parse(w[2]) : 1);
                // point sets the absolute pointer position and turn adds a movement delta; each
                // steps one frame so the game sees the change.
                case "point": InputSystem.MoveMouse(new Vector2(F(w[1]), F(w[2]))); Engine.Step(); return true;
                case "turn": InputSystem.AddMouseDelta(new Vector2(F(w[1]), F(w[2]))); Engine.Step(); return true;
                case "click": return Click(w[1]);
                // The number is parsed before the lookup, so a bad value is reported as malformed
                // even when the element exists.
                case "slide": { float v = F(w[2]); return SetOn<Slider>(w[1], "slider", sl => sl.value = v); }
                case "choose": { int i = int.Parse(w[2]); return SetOn<TMP_Dropdown>(w[1], "dropdown", d => d.value = i); }
                case "wait": Engine.Run(F(w[1])); return true;
                case "screen": Console.Write(Screen()); return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine($"Malformed command: {line.Trim()}");
            return false;
        }
        Console.WriteLine($"Unknown command: {line.Trim()} (key, mouse, point, turn, click, slide, choose, wait, screen)");
        return false;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same way under every system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Holds the controls (several joined by +, such as leftShift+w) together for the frames.</summary>
    static bool Hold(string controls, int frames)
    {
        // Every named control is pressed before any frame runs, so leftShift+w reaches the game as
        // one chord.
        var held = controls.Split('+');
        foreach (var control in held)
            if (!InputSystem.SetControl(control, true))
            {
                Console.WriteLine($"Unknown key: {control}");
                // An unknown name releases every control in the chord, including ones not pressed
                // yet. It then returns without stepping, so no key stays held.
                foreach (var c in held) InputSystem.SetControl(c, false);
                return false;
            }
        // At least one frame is held, even for a count of 0, and holding stops early once the game
        // asks to quit. Example: "key leftShift+w 30" steps 30 held frames plus one release frame,
        // 31 in all.
        for (int i = 0; i < Math.Max(1, frames) && !Engine.QuitRequested; i++) Engine.Step();
        foreach (var control in held) InputSystem.SetControl(control, false);
        Engine.Step();
        return true;
    }

    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects, so only elements active in the hierarchy
    /// are kept. If several share a name, the first one found wins.
    /// </summary>
    static GameObject FindUI(string name) =>
        Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        // Walks from the element up through its parents and calls every handler on the first
        // object that has any. A click on a label therefore reaches the button above it.
        for (var t = go.transform; t != null; t = t.parent)
        {
            var handlers = t.gameObject.GetComponents<T>();
            if (handlers.Length == 0) continue;
            foreach (var h in handlers)
                try { call(h); } catch (Exception e) { Engine.LogException(e); }
            return;
        }
    }

    /// <summary>Moves the pointer over the element, then presses and releases the left button on it.</summary>
    static bool Click(string name)
    {
        var go = FindUI(name);
        if (go == null) { Console.WriteLine($"Nothing named {name} on screen"); return false; }
        var e = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerEnter = go, pointerPress = go };
        if (hovered != null && hovered != go) Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(e));
        hovered = go;
        Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(e));
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        // The frame between press and release lets components see the pressed state during an
        // update.
        Engine.Step();
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
        Engine.Step();
        return true;
    }

    /// <summary>Sets the value of the slider or dropdown with that name, as a player drags or picks it.</summary>
    static bool SetOn<T>(string name, string kind, Action<T> set) where T : Selectable
    {
        // The control may sit on the named object or anywhere below it. For example, "slide
        // MasterVolume 0.5" finds the holder built by Scenes and then its child Slider.
        var control = FindUI(name)?.GetComponentInChildren<T>();
        if (control == null) { Console.WriteLine($"No {kind} named {name} on screen"); return false; }
        // A control that is not interactable keeps its value, but the frame still runs and the
        // command still counts as done.
        if (control.interactable) set(control);
        Engine.Step();
        return true;
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>What the screen shows: UI texts, images with their fill, 3D objects in view, and what colours the picture.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendLine($"== {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} t={Time.time:0.0}s timeScale={Time.timeScale} cursor={Cursor.lockState} ==");
        // Newlines are escaped so each text stays on one line. Alpha is printed only when the text
        // is shown below 0.99.
        foreach (var t in Engine.AllComponentsOf<TMP_Text>().Where(t => t.isActiveAndEnabled && t.text.Length > 0))
            sb.AppendLine($"text {(t.transform.parent != null ? t.transform.parent.name + "/" : "")}{t.name}: \"{t.text.Replace("\n", "\\n")}\"" + (t.ShownAlpha < 0.99f ? $" (alpha {t.ShownAlpha:0.00})" : ""));
        // Images are listed only when filled, partly filled or showing a sprite. A sprite with an
        // empty name is described by its texture size.
        foreach (var i in Engine.AllComponentsOf<Image>().Where(i => i.isActiveAndEnabled && (i.type == Image.Type.Filled || i.fillAmount < 1 || i.sprite != null)))
            sb.AppendLine($"image {i.name}" + (i.sprite == null ? "" : i.sprite.name != "" ? $" sprite {i.sprite.name}" : $" picture {i.sprite.texture.width}x{i.sprite.texture.height}") + $" fill {i.fillAmount:0.00}");
        foreach (var sl in Engine.AllComponentsOf<Slider>().Where(x => x.isActiveAndEnabled))
            sb.AppendLine($"slider {(sl.transform.parent != null ? sl.transform.parent.name + "/" : "")}{sl.name} value {sl.value:0.00}");
        foreach (var d in Engine.AllComponentsOf<TMP_Dropdown>().Where(x => x.isActiveAndEnabled))
            sb.AppendLine($"dropdown {d.name} " + (d.value >= 0 && d.value < d.options.Count ? $"\"{d.options[d.value].text}\"" : "(none)") + $" of {string.Join(", ", d.options.Select(o => o.text))}");
        foreach (var b in Engine.AllComponentsOf<Button>().Where(x => x.isActiveAndEnabled && !x.interactable))
            sb.AppendLine($"button {b.name} (disabled)");
        // Falls back to the first enabled camera when no camera is tagged main.
        var cam = Camera.main ?? Engine.AllComponentsOf<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
        if (cam != null)
        {
            var seen = new List<(string, Vector3)>();
            foreach (var r in Engine.AllComponentsOf<Renderer>().Where(r => r.isVisible))
            {
                Vector3 p = cam.WorldToScreenPoint(r.bounds.center);
                // The bounds centre must lie between the near and far planes and within the
                // display. This method is itself named Screen, so the display size is read through
                // UnityEngine.Screen.
                if (p.z > cam.nearClipPlane && p.z < cam.farClipPlane && p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height)
                    seen.Add((r.name + (r.sharedMaterial != null && r.sharedMaterial.name.Contains("Outline") ? " (outlined)" : ""), p));
            }
            // Sorted nearest first and capped at 40 objects, so a crowded view keeps the closest
            // ones.
            foreach (var (n, p) in seen.OrderBy(s => s.Item2.z).Take(40))
                sb.AppendLine($"object {n} at {p.x:0} {p.y:0} ({p.z:0.0} m)");
            // Effects are not filtered by view, so one behind the camera is still printed, with a
            // negative depth.
            var effects = Engine.AllComponentsOf<UnityEngine.VFX.VisualEffect>().Where(v => v.isActiveAndEnabled).Select(v => v.transform)
                .Concat(Engine.AllComponentsOf<ParticleSystem>().Where(ps => ps.gameObject.activeInHierarchy).Select(ps => ps.transform));
            foreach (var t in effects)
            {
                Vector3 p = cam.WorldToScreenPoint(t.position);
                sb.AppendLine($"effect {t.name} at {p.x:0} {p.y:0} ({p.z:0.0} m)");
            }
        }
        foreach (var g in Engine.AllComponentsOf<CanvasGroup>().Where(g => g.gameObject.activeInHierarchy && g.alpha > 0))
            sb.AppendLine($"canvas group {g.name} alpha {g.alpha:0.00}");
        foreach (var l in Engine.AllComponentsOf<Light>().Where(l => l.isActiveAndEnabled))
            sb.AppendLine($"light {l.name} intensity {l.intensity:0.00} shadows {l.shadows}");
        foreach (var v in Engine.AllComponentsOf<Volume>().Where(v => v.isActiveAndEnabled && v.sharedProfile != null))
        {
            if (v.sharedProfile.TryGet(out Fog fog)) sb.AppendLine($"fog {v.name} meanFreePath {fog.meanFreePath.value:0.0}");
            sb.AppendLine($"volume {v.name} weight {v.weight:0.00}");
        }
        foreach (var (effect, ps) in Volume.Rendered) sb.AppendLine($"post effect {effect}: {ps}");
        return sb.ToString();
    }
}
