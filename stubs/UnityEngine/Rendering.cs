// Stand-in for the Unity engine (UnityEngine): cameras. Nothing is drawn; the settings are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float[] _layerCullDistances = new float[32];
        public float farClipPlane = 1000f;
        public float nearClipPlane = 0.3f;
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;
        public RenderTexture targetTexture;

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }

        /// <summary>Ray from the camera through a screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (2f * position.x / Screen.width - 1f) * tan * aspect, y = (2f * position.y / Screen.height - 1f) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
        /// <summary>The camera drawing now: the stand-in draws with the main camera.</summary>
        public static Camera current { get { return main; } }
        public static Camera main { get { foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; } }

        /// <summary>A copy, as the engine returns.</summary>
        public float[] layerCullDistances { get { return (float[])_layerCullDistances.Clone(); } set { _layerCullDistances = (float[])value.Clone(); } }
    }
}
