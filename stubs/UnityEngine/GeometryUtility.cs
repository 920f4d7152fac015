// Stand-in for the Unity engine (UnityEngine): geometry tests, computed for real.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>
        /// True unless the box lies wholly on the negative side of one plane (the planes face inward,
        /// as a frustum's do).
        /// </summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 min = bounds.min, max = bounds.max;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                Vector3 farthest = new Vector3(n.x >= 0f ? max.x : min.x, n.y >= 0f ? max.y : min.y, n.z >= 0f ? max.z : min.z);
                if (plane.GetDistanceToPoint(farthest) < 0f) return false;
            }
            return true;
        }
    }
}
