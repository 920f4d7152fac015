// Stand-in for the Unity engine (UnityEngine): audio. Plain holders; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object { }
}
