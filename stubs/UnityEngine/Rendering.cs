// Stand-in for the Unity engine (UnityEngine): cameras. Nothing is drawn; the settings are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float[] _layerCullDistances = new float[32];
        public float farClipPlane = 1000f;
        public float aspect = 16f / 9f;
        public RenderTexture targetTexture;

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
        public static Camera main { get { foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; } }

        /// <summary>A copy, as the engine returns.</summary>
        public float[] layerCullDistances { get { return (float[])_layerCullDistances.Clone(); } set { _layerCullDistances = (float[])value.Clone(); } }
    }
}
