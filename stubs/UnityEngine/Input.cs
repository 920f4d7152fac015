// Stand-in for the Unity engine's input (UnityEngine.Input): the touches the player's device reports.
// The Player sets them from its input lines; a touch begun, moved or ended is seen so in the next frame,
// then stays still, and an ended touch is gone the frame after. As the engine does by default, finger 0
// also drives the mouse: its position, and button 0 down when it begins and up when it ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly List<Touch> _touches = new List<Touch>();
        static readonly List<int> _frames = new List<int>();
        static int _downFrame = -1, _upFrame = -1;
        static Vector3 _mousePosition;

        /// <summary>Reports a finger at a screen position, from the next frame on.</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            int i = _touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) { i = _touches.Count; _touches.Add(new Touch()); _frames.Add(0); }
            _touches[i] = new Touch { fingerId = fingerId, position = position, phase = phase };
            _frames[i] = Time.frameCount + 1;
            if (fingerId != 0) return;
            _mousePosition = position;
            if (phase == TouchPhase.Began) _downFrame = Time.frameCount + 1;
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) _upFrame = Time.frameCount + 1;
        }

        public static Touch[] touches
        {
            get
            {
                for (int i = _touches.Count - 1; i >= 0; i--)
                {
                    if (_frames[i] >= Time.frameCount) continue;
                    Touch t = _touches[i];
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { _touches.RemoveAt(i); _frames.RemoveAt(i); continue; }
                    t.phase = TouchPhase.Stationary;
                    _touches[i] = t;
                }
                List<Touch> now = new List<Touch>();
                for (int i = 0; i < _touches.Count; i++) if (_frames[i] <= Time.frameCount) now.Add(_touches[i]);
                return now.ToArray();
            }
        }

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>A new run starts with no finger down.</summary>
        internal static void Reset() { _touches.Clear(); _frames.Clear(); _downFrame = _upFrame = -1; }

        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _upFrame == Time.frameCount; }
    }
}
