// Stand-in of Unity's Input System (UnityEngine.InputSystem): the project's actions asset loaded from its
// .inputactions file (maps, actions, bindings with composites and overrides), keyboard and mouse devices
// that the host program drives, actions evaluated once per frame (pressed, released, held, values,
// performed callbacks), and interactive rebinding that completes with the next key pressed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Keyboard and mouse controls hold state that the host sets through SetControl, MoveMouse and
    /// AddMouseDelta. BeginFrame applies that state once per frame, passes the first newly pressed
    /// button to any running rebinding, and then evaluates every action of the project-wide asset
    /// against the controls its binding paths resolve to.
    /// </summary>
    public class InputControl
    {
        public string name { get; internal set; }
        public string path { get; internal set; }
        public string displayName { get; internal set; }
        public InputDevice device { get; internal set; }
        internal virtual float Actuation => 0;
        internal virtual void Apply() { }
    }

    namespace Controls
    {
        public class ButtonControl : InputControl
        {
            internal bool target, current;
            internal int pressedFrame = -1, releasedFrame = -1;
            public bool wasPressedThisFrame => pressedFrame == Time.frameCount;
            public bool wasReleasedThisFrame => releasedFrame == Time.frameCount;
            public float ReadValue() => current ? 1 : 0;
            internal override float Actuation => current ? 1 : 0;
            internal override void Apply()
            {
                if (target == current) return;
                current = target;
                if (current) pressedFrame = Time.frameCount; else releasedFrame = Time.frameCount;
            }
        }
        public class KeyControl : ButtonControl { public Key keyCode { get; internal set; } }
        public class Vector2Control : InputControl
        {
            internal Vector2 value, pending; internal bool accumulate;
            public Vector2 ReadValue() => value;
            internal override float Actuation => value.magnitude;
            internal override void Apply() { if (accumulate) { value = pending; pending = Vector2.zero; } else value = pending; }
        }
    }

    /// <summary>
    /// Only these keys exist, and their order differs from Unity's Key enum, which has many more
    /// members, so a key's numeric value differs from Unity's.
    /// </summary>
    public enum Key { None, Space, Enter, Tab, Escape, LeftShift, LeftArrow, RightArrow, UpArrow, DownArrow, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Digit0, Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9 }

    public class InputDevice
    {
        internal readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public string name { get; internal set; }
        protected T Add<T>(string control, string display) where T : InputControl, new()
        {
            var c = new T { name = control, path = $"/{name}/{control}", displayName = display, device = this };
            controls[control] = c;
            return c;
        }
        internal InputControl Control(string n) => controls.TryGetValue(n, out var c) ? c : null;
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; internal set; }
        internal Keyboard()
        {
            name = "Keyboard";
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k == Key.None) continue;
                string n = k.ToString(), ctl = n.StartsWith("Digit") ? n.Substring(5) : char.ToLowerInvariant(n[0]) + n.Substring(1);
                string disp = n.StartsWith("Digit") ? n.Substring(5) : k == Key.Escape ? "Esc" : k == Key.LeftArrow ? "Left Arrow" : k == Key.RightArrow ? "Right Arrow"
                    : k == Key.UpArrow ? "Up Arrow" : k == Key.DownArrow ? "Down Arrow" : k == Key.LeftShift ? "Left Shift" : n;
                Add<Controls.KeyControl>(ctl, disp).keyCode = k;
            }
        }
        public Controls.KeyControl this[Key k] => (Controls.KeyControl)controls.Values.First(c => ((Controls.KeyControl)c).keyCode == k);
        public Controls.KeyControl rightArrowKey => this[Key.RightArrow];
        public Controls.KeyControl leftArrowKey => this[Key.LeftArrow];
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; }
        public Controls.Vector2Control position { get; }
        public Controls.Vector2Control delta { get; }
        public Controls.ButtonControl leftButton { get; }
        public Controls.ButtonControl rightButton { get; }
        internal Mouse()
        {
            name = "Mouse";
            position = Add<Controls.Vector2Control>("position", "Position");
            delta = Add<Controls.Vector2Control>("delta", "Delta"); delta.accumulate = true;
            leftButton = Add<Controls.ButtonControl>("leftButton", "LMB");
            rightButton = Add<Controls.ButtonControl>("rightButton", "RMB");
            position.pending = position.value = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }

    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string action { get; set; }
        public string groups { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;
        public override string ToString() => $"{action}:{effectivePath}";
    }

    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public struct ReadOnlyArray<T> : IEnumerable<T>
    {
        readonly T[] items;
        internal ReadOnlyArray(T[] a) { items = a; }
        public int Count => items.Length;
        public T this[int i] => items[i];
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction act;
            public InputAction action => act;
            public TValue ReadValue<TValue>() where TValue : struct => act.ReadValue<TValue>();
            public bool performed => act.phase == InputActionPhase.Performed;
            public bool started => act.phase == InputActionPhase.Started;
            public bool canceled => act.phase == InputActionPhase.Canceled;
        }

        internal InputBinding[] bindingList = new InputBinding[0];
        /// <summary>
        /// Actions start enabled here, including those of assets read with FromJson; in Unity only
        /// the project-wide actions are enabled on their own, and other actions wait for Enable.
        /// </summary>
        internal bool on = true, wasPressed;
        internal int pressedFrame = -1, releasedFrame = -1;
        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        /// <summary>
        /// A new id is made for every action each time it is created, whereas Unity keeps the id
        /// stored in the asset's JSON.
        /// </summary>
        public Guid id { get; } = Guid.NewGuid();
        public InputActionPhase phase { get; private set; } = InputActionPhase.Waiting;
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList);
        public bool enabled => on;
        public event Action<CallbackContext> started, performed, canceled;

        public void Enable() { if (on) return; on = true; wasPressed = Pressed(); }
        public void Disable() { on = false; phase = InputActionPhase.Disabled; }

        internal IEnumerable<(InputBinding b, InputControl c)> Controls()
        {
            foreach (var b in bindingList)
                if (!b.isComposite) { var c = InputSystem.Resolve(b.effectivePath); if (c != null) yield return (b, c); }
        }
        bool Pressed() => Controls().Any(x => x.c.Actuation >= 0.5f);
        public bool IsPressed() => on && Pressed();
        public bool WasPressedThisFrame() => on && pressedFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => on && releasedFrame == Time.frameCount;
        public bool WasPressedThisDynamicUpdate() => WasPressedThisFrame();
        public bool WasReleasedThisDynamicUpdate() => WasReleasedThisFrame();
        public bool triggered => WasPressedThisFrame();

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!on) return default;
            if (typeof(TValue) == typeof(Vector2))
            {
                Vector2 v = Vector2.zero; bool composite = false;
                foreach (var (b, c) in Controls())
                {
                    if (b.isPartOfComposite)
                    {
                        composite = true; float a = c.Actuation;
                        switch (b.name?.ToLowerInvariant())
                        {
                            case "up": v.y += a; break;
                            case "down": v.y -= a; break;
                            case "left": v.x -= a; break;
                            case "right": v.x += a; break;
                        }
                    }
                    else if (c is Controls.Vector2Control vc) v += vc.ReadValue();
                }
                if (composite && v.sqrMagnitude > 1) v = v.normalized;
                return (TValue)(object)v;
            }
            if (typeof(TValue) == typeof(float)) return (TValue)(object)(Controls().Select(x => x.c.Actuation).DefaultIfEmpty(0).Max());
            // Any other value type gives default here, while Unity throws when the requested type
            // does not match the control.
            return default;
        }

        /// <summary>
        /// Every action runs as a button, whatever its type: started and performed fire together
        /// when any bound control first reaches 0.5 actuation, and canceled fires when all drop
        /// below it. Unity instead performs a Value action on each change of its value.
        /// </summary>
        internal void Evaluate()
        {
            if (!on) return;
            bool now = Pressed();
            if (now && !wasPressed)
            {
                pressedFrame = Time.frameCount;
                phase = InputActionPhase.Started; started?.Invoke(new CallbackContext { act = this });
                phase = InputActionPhase.Performed; performed?.Invoke(new CallbackContext { act = this });
            }
            else if (!now && wasPressed)
            {
                releasedFrame = Time.frameCount;
                phase = InputActionPhase.Canceled; canceled?.Invoke(new CallbackContext { act = this });
                phase = InputActionPhase.Waiting;
            }
            wasPressed = now;
        }
        public override string ToString() => $"{actionMap?.name}/{name}";
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();
        public string name { get; internal set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(actionList.ToArray());
        public InputAction FindAction(string n) => actionList.FirstOrDefault(a => string.Equals(a.name, n, StringComparison.OrdinalIgnoreCase));
        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        public InputActionMap FindActionMap(string n) => maps.FirstOrDefault(m => string.Equals(m.name, n, StringComparison.OrdinalIgnoreCase));
        /// <summary>"Action" (first map that has it) or "Map/Action", ignoring case.</summary>
        public InputAction FindAction(string n)
        {
            // Unlike Unity, an action's id given as a string is not looked up; only names are
            // matched.
            int slash = n.IndexOf('/');
            if (slash > 0) return FindActionMap(n.Substring(0, slash))?.FindAction(n.Substring(slash + 1));
            return maps.Select(m => m.FindAction(n)).FirstOrDefault(a => a != null);
        }
        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }
        internal IEnumerable<InputAction> All => maps.SelectMany(m => m.actionList);

        /// <summary>Reads the Input System's .inputactions JSON (maps, actions, bindings).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JsonNode.Parse(json);
            asset.name = (string)root["name"] ?? "InputActions";
            foreach (var m in root["maps"].AsArray())
            {
                var map = new InputActionMap { name = (string)m["name"] };
                foreach (var a in m["actions"].AsArray())
                    map.actionList.Add(new InputAction
                    {
                        name = (string)a["name"], actionMap = map,
                        type = Enum.TryParse((string)a["type"], out InputActionType t) ? t : InputActionType.Button
                    });
                foreach (var b in m["bindings"].AsArray())
                {
                    var act = map.FindAction((string)b["action"]);
                    if (act == null) continue;
                    // Only these fields are read, so interactions, processors and control schemes
                    // in the JSON are ignored, unlike Unity, which applies them.
                    var bind = new InputBinding
                    {
                        name = (string)b["name"] ?? "", path = (string)b["path"] ?? "", action = act.name, groups = (string)b["groups"] ?? "",
                        isComposite = (bool?)b["isComposite"] ?? false, isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false
                    };
                    act.bindingList = act.bindingList.Append(bind).ToArray();
                }
                asset.maps.Add(map);
            }
            return asset;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        [SerializeField] InputAction m_Action;
        public InputAction action => m_Action;
        public static InputActionReference Create(InputAction a) { var r = CreateInstance<InputActionReference>(); r.m_Action = a; r.name = a?.name ?? ""; return r; }
    }

    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction a, int index, string path)
        {
            var b = a.bindingList[index]; b.overridePath = path; a.bindingList[index] = b;
            a.wasPressed = a.IsPressed();
        }
        public static string GetBindingDisplayString(this InputAction a, int index)
        {
            if (index < 0 || index >= a.bindingList.Length) return "";
            var c = InputSystem.Resolve(a.bindingList[index].effectivePath);
            // A composite binding resolves to no control, so its path is returned, where Unity
            // joins the display names of its parts.
            return c?.displayName ?? a.bindingList[index].effectivePath;
        }
        public static RebindingOperation PerformInteractiveRebinding(this InputAction a) => new RebindingOperation { action = a };

        public class RebindingOperation : IDisposable
        {
            internal InputAction action;
            int target;
            Action<RebindingOperation> onMatch, onComplete, onCancel;
            public InputControl selectedControl { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }
            public RebindingOperation WithTargetBinding(int i) { target = i; return this; }
            public RebindingOperation OnPotentialMatch(Action<RebindingOperation> cb) { onMatch = cb; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> cb) { onComplete = cb; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> cb) { onCancel = cb; return this; }
            public RebindingOperation Start() { InputSystem.rebinding = this; return this; }
            internal void Candidate(InputControl c)
            {
                selectedControl = c;
                if (onMatch != null) onMatch(this); else Complete();
            }
            public void Complete()
            {
                if (completed || canceled) return;
                completed = true;
                if (InputSystem.rebinding == this) InputSystem.rebinding = null;
                if (selectedControl != null) action.ApplyBindingOverride(target, $"<{selectedControl.device.name}>/{selectedControl.name}");
                onComplete?.Invoke(this);
            }
            public void Cancel()
            {
                if (completed || canceled) return;
                canceled = true;
                if (InputSystem.rebinding == this) InputSystem.rebinding = null;
                onCancel?.Invoke(this);
            }
            public void Dispose() { }
        }
    }

    public static class InputSystem
    {
        static InputActionAsset projectActions;
        internal static InputActionRebindingExtensions.RebindingOperation rebinding;
        /// <summary>The file the project-wide actions are read from (beside the game's assembly by default).</summary>
        public static string ActionsFile = Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions");

        public static InputActionAsset actions
        {
            get
            {
                // Read from ActionsFile once and then cached, and a missing file gives null; Unity
                // takes the project-wide actions from the project settings instead.
                if (projectActions == null && File.Exists(ActionsFile)) projectActions = InputActionAsset.FromJson(File.ReadAllText(ActionsFile));
                return projectActions;
            }
            set => projectActions = value;
        }

        static void EnsureDevices()
        {
            if (Keyboard.current == null) Keyboard.current = new Keyboard();
            if (Mouse.current == null) Mouse.current = new Mouse();
        }
        static IEnumerable<InputDevice> Devices { get { EnsureDevices(); yield return Keyboard.current; yield return Mouse.current; } }

        internal static InputControl Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            EnsureDevices();
            string p = path.Trim();
            int close = p.IndexOf('>');
            string dev, ctl;
            // Only a device and a single control name are understood, so Unity's wildcards, usages
            // and nested controls, such as one axis of a stick, resolve to null here.
            if (p.StartsWith("<") && close > 0) { dev = p.Substring(1, close - 1); ctl = p.Substring(close + 1).TrimStart('/'); }
            else { var parts = p.Trim('/').Split('/'); if (parts.Length < 2) return null; dev = parts[0]; ctl = parts[1]; }
            return Devices.FirstOrDefault(d => string.Equals(d.name, dev, StringComparison.OrdinalIgnoreCase))?.Control(ctl);
        }

        // ---------- the host's side ----------
        /// <summary>Sets a key or mouse button down or up ("w", "escape", "leftButton"...); seen from the next frame.</summary>
        public static bool SetControl(string control, bool down)
        {
            EnsureDevices();
            var c = Keyboard.current.Control(control) ?? Mouse.current.Control(control);
            if (!(c is Controls.ButtonControl b)) return false;
            b.target = down;
            return true;
        }
        public static void MoveMouse(Vector2 to) { EnsureDevices(); Mouse.current.position.pending = to; }
        public static void AddMouseDelta(Vector2 d) { EnsureDevices(); Mouse.current.delta.pending += d; }

        /// <summary>Applies the host's input to the devices and evaluates every enabled action.</summary>
        internal static void BeginFrame()
        {
            EnsureDevices();
            foreach (var d in Devices) foreach (var c in d.controls.Values) c.Apply();
            if (rebinding != null)
            {
                var pressed = Devices.SelectMany(d => d.controls.Values).OfType<Controls.ButtonControl>().FirstOrDefault(b => b.wasPressedThisFrame);
                if (pressed != null) rebinding.Candidate(pressed);
            }
            var asset = actions;
            if (asset != null) foreach (var a in asset.All.ToList()) a.Evaluate();
        }
        internal static void ResetHost() { projectActions = null; rebinding = null; Keyboard.current = null; Mouse.current = null; }
    }
}
