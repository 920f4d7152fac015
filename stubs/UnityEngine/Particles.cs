// Stand-in for the Unity engine (UnityEngine): particle systems. Plain holders; nothing is emitted or drawn.
// A system plays from the start, and keeps whether it is playing, paused or stopped.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem _system;
            public MinMaxCurve rate { get { return _system._rate; } set { _system._rate = value; } }
        }

        internal MinMaxCurve _rate = new MinMaxCurve(10f);
        bool _paused, _stopped;

        public EmissionModule emission { get { return new EmissionModule { _system = this }; } }
        public float time { get; set; }
        public bool isPaused { get { return _paused; } }
        public bool isStopped { get { return _stopped; } }
        public void Play() { _paused = false; _stopped = false; }
        public void Pause() { _paused = true; }
        public void Stop() { _stopped = true; _paused = false; }
        /// <summary>No particle is kept, so there is nothing to drop.</summary>
        public void Clear() { }

        /// <summary>Runs the system t seconds on (from 0 when restart), then leaves it paused.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            _paused = true;
            _stopped = false;
        }
    }
}
