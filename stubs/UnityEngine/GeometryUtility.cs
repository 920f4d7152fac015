// Stand-in for the Unity engine (UnityEngine): geometry tests, computed for real.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>The camera's six frustum planes, facing inward: left, right, bottom, top, near, far.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.rotation * Vector3.right, u = t.rotation * Vector3.up;
            float tanY = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tanX = tanY * camera.aspect;
            return new Plane[]
            {
                new Plane(Vector3.Cross(u, f - r * tanX), p),
                new Plane(Vector3.Cross(f + r * tanX, u), p),
                new Plane(Vector3.Cross(f - u * tanY, r), p),
                new Plane(Vector3.Cross(r, f + u * tanY), p),
                new Plane(f, p + f * camera.nearClipPlane),
                new Plane(-f, p + f * camera.farClipPlane)
            };
        }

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
