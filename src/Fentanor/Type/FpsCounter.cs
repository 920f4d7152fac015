namespace Fentanor.Type
{
    /// <summary>
    /// Frame rate measured over the last frames. It is fed scaled frame times and reports the real
    /// rate, so with timeScale 0.5 frames of 1/60 scaled seconds read 30.
    /// </summary>
    public class FpsCounter
    {
        private const int NUM_SAMPLES = 10;

        private float[] _deltas = new float[NUM_SAMPLES];
        private int _next = 0;
        private float _timeScale = 1f;

        public FpsCounter()
        {
            fps = 30f;
        }

        /// <summary>
        /// Setting it fills every sample with that rate.
        /// </summary>
        public float fps
        {
            get
            {
                float sum = 0f;
                for (int i = 0; i < NUM_SAMPLES; i++)
                    sum += _deltas[i];
                return NUM_SAMPLES / sum;
            }
            set
            {
                for (int i = 0; i < NUM_SAMPLES; i++)
                    _deltas[i] = 1f / value;
            }
        }

        public float timeScale
        {
            set { _timeScale = value; }
        }

        /// <summary>
        /// A frame of no real time, or any frame while the time scale is 0, is not counted.
        /// </summary>
        public void Update(float scaledDeltaTime)
        {
            if (_timeScale <= 0f || scaledDeltaTime <= 0f)
                return;
            _deltas[_next] = scaledDeltaTime / _timeScale;
            _next = (_next + 1) % NUM_SAMPLES;
        }
    }
}
