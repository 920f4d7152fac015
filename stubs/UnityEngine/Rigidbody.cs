// Stand-in for the Unity engine (UnityEngine): rigid bodies. A plain holder: no physics step moves
// it; its pose is the pose of its transform.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }
}
