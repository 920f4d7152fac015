using UnityEngine;

namespace Fentanor.Type
{
    /// <summary>
    /// Ground height and slope under a world point of a terrain.
    /// </summary>
    public static class TerrainUtils
    {
        /// <summary>
        /// World height of the ground at (worldX, worldZ); without interpolation, the height of the
        /// nearest height map sample.
        /// </summary>
        public static float GetHeight(UnityEngine.Terrain terrain, float worldX, float worldZ, bool interpolate)
        {
            Vector3 origin = terrain.transform.position, size = terrain.terrainData.size;
            if (!interpolate)
            {
                int last = terrain.terrainData.heightmapResolution - 1;
                worldX = origin.x + Mathf.Round((worldX - origin.x) / size.x * last) * size.x / last;
                worldZ = origin.z + Mathf.Round((worldZ - origin.z) / size.z * last) * size.z / last;
            }
            return terrain.SampleHeight(new Vector3(worldX, 0f, worldZ)) + origin.y;
        }

        /// <summary>
        /// Unit normal of the ground at (worldX, worldZ).
        /// </summary>
        public static Vector3 GetNormal(UnityEngine.Terrain terrain, float worldX, float worldZ)
        {
            Vector3 origin = terrain.transform.position, size = terrain.terrainData.size;
            return terrain.terrainData.GetInterpolatedNormal((worldX - origin.x) / size.x, (worldZ - origin.z) / size.z);
        }
    }
}
