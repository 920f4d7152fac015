// Stand-in for the Unity engine (UnityEngine): shaders, found by name; nothing is drawn.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
