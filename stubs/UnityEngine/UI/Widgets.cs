// Stand-in for the Unity engine's UI widgets (UnityEngine.UI) and the canvas they draw in:
// widgets keep their values and run their listeners; nothing is drawn.
using System;

namespace UnityEngine
{
    /// <summary>The root a UI is drawn in; it only holds whether it is shown.</summary>
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEngine.Events.UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        float _value;

        /// <summary>Clamped to the slider's range; a change runs the listeners, as a drag does.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string _text = "";

        /// <summary>A change runs the listeners, as typing does.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? "";
                if (v == _text) return;
                _text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour { }
}
