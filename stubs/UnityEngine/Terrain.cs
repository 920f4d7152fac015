// Stand-in for the Unity engine (UnityEngine): terrains. Settings are plain holders and nothing is drawn;
// heights and normals are computed for real from the height map the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Terrain : MonoBehaviour
    {
        public float detailObjectDensity = 1f;
        public float detailObjectDistance = 80f;
        public float heightmapPixelError = 5f;
        public float basemapDistance = 1000f;
        public int heightmapMaximumLOD = 0;
        public TerrainData terrainData = new TerrainData();

        /// <summary>Height of the ground under a world position, from the terrain's own height.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position, size = terrainData.size;
            return terrainData.Height(local.x / size.x, local.z / size.z);
        }

        /// <summary>The terrains on active objects.</summary>
        public static Terrain[] activeTerrains { get { return FindObjectsOfType<Terrain>(); } }
    }

    /// <summary>
    /// A square height map of heightmapResolution samples a side, heights from 0 to 1 scaled by size.y,
    /// stretched over size.x by size.z.
    /// </summary>
    public class TerrainData : Object
    {
        float[,] _heights = new float[33, 33];
        public Vector3 size = new Vector3(1000f, 600f, 1000f);

        public int heightmapResolution
        {
            get { return _heights.GetLength(0); }
            set { _heights = new float[value, value]; }
        }

        /// <summary>Heights[y, x] from sample (xBase, yBase) on.</summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    _heights[yBase + y, xBase + x] = heights[y, x];
        }

        /// <summary>Height (0 to size.y) at normalised coordinates, interpolated between samples.</summary>
        internal float Height(float u, float v)
        {
            int last = heightmapResolution - 1;
            float fx = Mathf.Clamp01(u) * last, fy = Mathf.Clamp01(v) * last;
            int x = Mathf.Min((int)fx, last - 1), y = Mathf.Min((int)fy, last - 1);
            float tx = fx - x, ty = fy - y;
            float h = Mathf.Lerp(Mathf.Lerp(_heights[y, x], _heights[y, x + 1], tx), Mathf.Lerp(_heights[y + 1, x], _heights[y + 1, x + 1], tx), ty);
            return h * size.y;
        }

        /// <summary>Unit normal of the ground at normalised coordinates.</summary>
        public Vector3 GetInterpolatedNormal(float u, float v)
        {
            float du = 1f / (heightmapResolution - 1);
            float dx = (Height(u + du, v) - Height(u - du, v)) / (2f * du * size.x);
            float dz = (Height(u, v + du) - Height(u, v - du)) / (2f * du * size.z);
            return new Vector3(-dx, 1f, -dz).normalized;
        }
    }
}
