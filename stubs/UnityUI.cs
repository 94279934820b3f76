// Stand-in for Unity's UI and event types (UnityEngine.UI, UnityEngine.Events): components that keep their values;
// a click or an end of edit comes from the host.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
        internal override string Show() => enabled ? $"text \"{text}\"" : $"text (off) \"{text}\"";
    }

    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
        internal override string Show() => "image " + color + (sprite == null ? "" : " " + sprite.name);
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
        internal override string Show() => enabled ? "button" : "button (off)";
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
        internal override string Show() => $"field \"{text}\"";
    }

    /// <summary>
    /// cellSize is only kept and no child is placed, unlike Unity, which lays out each child in a
    /// grid cell.
    /// </summary>
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize { get; set; }
    }
}
