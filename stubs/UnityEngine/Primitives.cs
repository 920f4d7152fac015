// Stand-in for the Unity engine (UnityEngine): primitive shapes, colliders and line renderers. Nothing
// is drawn or collides; line renderers keep their points.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Collider : Component { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();
        public float startWidth, endWidth;

        public int positionCount { get { return _positions.Count; } }
        public void SetVertexCount(int count)
        {
            while (_positions.Count < count) _positions.Add(Vector3.zero);
            if (_positions.Count > count) _positions.RemoveRange(count, _positions.Count - count);
        }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) { return _positions[index]; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
}
