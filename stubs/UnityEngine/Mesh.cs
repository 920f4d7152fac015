// Stand-in for the Unity engine (UnityEngine): meshes. Plain holders of the data the host gives; nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        /// <summary>Vertex indexes, three a triangle.</summary>
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
