// Stand-in for the Unity engine (UnityEngine): audio. Plain holders; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object { }

    /// <summary>Keeps what it is told to play; isPlaying tells whether it would be heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float maxDistance = 500f;
        public float time;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        bool _paused;

        public void Play() { isPlaying = clip != null; _paused = false; }
        public void Pause() { _paused = isPlaying; isPlaying = false; }
        /// <summary>Plays on only a source that Pause stopped.</summary>
        public void UnPause() { isPlaying |= _paused; _paused = false; }
        public void Stop() { isPlaying = false; time = 0f; _paused = false; }
    }
}
