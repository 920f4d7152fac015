// Stand-in for the Unity engine (UnityEngine): terrains. Plain settings holders; nothing is drawn.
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

        /// <summary>The terrains on active objects.</summary>
        public static Terrain[] activeTerrains { get { return FindObjectsOfType<Terrain>(); } }
    }
}
