// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems): widgets keep their
// values and run their listeners; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// In this stub only listeners added in code are kept and run; Unity's UnityEvent also runs the
    /// persistent listeners set up in the editor.
    /// </summary>
    public class UnityEvent
    {
        readonly List<Action> _listeners = new List<Action>();
        public void AddListener(Action call) { _listeners.Add(call); }
        public void RemoveListener(Action call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (Action a in _listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> _listeners = new List<Action<T0>>();
        public void AddListener(Action<T0> call) { _listeners.Add(call); }
        public void RemoveListener(Action<T0> call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke(T0 arg) { foreach (Action<T0> a in _listeners.ToArray()) a(arg); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string _text = "";
        /// <summary>Null is kept as an empty text, as the engine does.</summary>
        public string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
