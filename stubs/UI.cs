// Stand-in of Unity's UnityEngine.Events (UnityEvent with code listeners and the persistent listeners a scene
// sets), UnityEngine.UI (Graphic, Image, Selectable states, Button, Slider, LayoutRebuilder) and
// UnityEngine.EventSystems (EventSystem.current, pointer events delivered by the host program).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    /// <summary>An event with persistent listeners (a target object, a method name, an optional fixed argument) and code listeners.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall { public Object target; public string method; public object argument; public bool dynamic; }
        [SerializeField] internal List<PersistentCall> persistent = new List<PersistentCall>();
        public int GetPersistentEventCount() => persistent.Count;
        /// <summary>Adds a listener as a scene file holds it: target and method by name, with a fixed argument or none.</summary>
        public void AddPersistentListener(Object target, string method, object argument = null) =>
            persistent.Add(new PersistentCall { target = target, method = method, argument = argument });
        internal void CopyPersistent(UnityEventBase from, Dictionary<Object, Object> map)
        {
            persistent = from.persistent.Select(p => new PersistentCall
            {
                target = p.target != null && map.TryGetValue(p.target, out var t) ? t : p.target,
                method = p.method, argument = p.argument, dynamic = p.dynamic
            }).ToList();
        }
        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var p in persistent.ToList())
            {
                if (!Object.Alive(p.target)) continue;
                object[] args = p.dynamic ? eventArgs : p.argument != null ? new[] { p.argument } : new object[0];
                var m = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == p.method && x.GetParameters().Length == args.Length
                        && x.GetParameters().Select((pp, i) => args[i] == null || pp.ParameterType.IsInstanceOfType(args[i])).All(b => b));
                if (m == null) { Debug.LogError($"Persistent listener {p.target.GetType().Name}.{p.method} not found"); continue; }
                try { m.Invoke(m.IsStatic ? null : p.target, args); }
                catch (TargetInvocationException ex) { Engine.LogException(ex.InnerException ?? ex); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var c in calls.ToList())
                try { c(); } catch (Exception ex) { Engine.LogException(ex); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void RemoveListener(UnityAction<T0> a) => calls.Remove(a);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 v)
        {
            InvokePersistent(new object[] { v });
            foreach (var c in calls.ToList())
                try { c(v); } catch (Exception ex) { Engine.LogException(ex); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }

    public class BaseEventData { public BaseEventData(EventSystem es) { } }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
        public void SetSelectedGameObject(GameObject go)
        {
            var old = currentSelectedGameObject;
            currentSelectedGameObject = go;
            // Sets the selected flag directly instead of sending deselect and select events as
            // Unity's EventSystem does, so only Selectable components notice a selection.
            if (old != null && old != go) foreach (var s in old.GetComponents<UI.Selectable>()) s.selected = false;
            if (go != null) foreach (var s in go.GetComponents<UI.Selectable>()) s.selected = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public bool interactable = true;
        public Graphic targetGraphic;
        [NonSerialized] bool inside, down;
        [NonSerialized] internal bool selected;
        /// <summary>
        /// Computed but never applied: this stub tints nothing, unlike Unity's Selectable, which
        /// fades targetGraphic to the ColorBlock colour of the current state.
        /// </summary>
        protected SelectionState currentSelectionState =>
            !interactable ? SelectionState.Disabled : down ? SelectionState.Pressed : selected ? SelectionState.Selected : inside ? SelectionState.Highlighted : SelectionState.Normal;
        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnPointerEnter(PointerEventData e) { inside = true; }
        public virtual void OnPointerExit(PointerEventData e) { inside = false; }
        /// <summary>
        /// Any mouse button presses and selects here; Unity's Selectable ignores buttons other than
        /// the left one in OnPointerDown and OnPointerUp.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData e) { down = true; if (interactable) Select(); }
        public virtual void OnPointerUp(PointerEventData e) { down = false; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData e)
        {
            if (e.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !interactable) return;
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : Events.UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0, maxValue = 1;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        float Clamp(float v) { v = Mathf.Clamp(v, minValue, maxValue); return wholeNumbers ? Mathf.Round(v) : v; }
        public float value
        {
            get => m_Value;
            set { float v = Clamp(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
        public void SetValueWithoutNotify(float v) => m_Value = Clamp(v);
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which recalculates the layout of the given
        /// RectTransform and its children at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform rt) { }
    }
}
