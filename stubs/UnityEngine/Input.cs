// Stand-in for the Unity engine (UnityEngine): touch and mouse input. The host (the Player's input
// reader or a test) reports a finger with Touch before a frame; during that frame the finger is in
// touches and, as the engine does by default, it also drives mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly List<Touch> _touches = new List<Touch>();
        static int _touchFrame = -1, _downFrame = -1, _upFrame = -1;
        static Vector3 _mousePosition;

        /// <summary>Host side: a finger at a screen point, in the given phase, for the next frame.</summary>
        public static void Touch(Vector2 position, TouchPhase phase)
        {
            int frame = Time.frameCount + 1;
            if (_touchFrame != frame) _touches.Clear();
            _touchFrame = frame;
            _touches.Add(new Touch { position = position, phase = phase });
            _mousePosition = position;
            if (phase == TouchPhase.Began) _downFrame = frame;
            if (phase == TouchPhase.Ended) _upFrame = frame;
        }

        public static int touchCount { get { return _touchFrame == Time.frameCount ? _touches.Count : 0; } }
        public static Touch[] touches { get { return _touchFrame == Time.frameCount ? _touches.ToArray() : new Touch[0]; } }
        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _upFrame == Time.frameCount; }
    }
}
