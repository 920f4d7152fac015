/*
 * Holds the shared state and lifecycle for one cutscene timeline: its value settings, its update
 * mode and its started and terminated signals. A subclass implements what a timeline drives
 * through the abstract members. The module calls Start when the timeline's key begins, then Update
 * every frame. Update counts down the delay, calls StartTimeline once when the delay has passed,
 * and then calls UpdateTimeline on every later frame. A subclass signals its own end through
 * terminated, after which the module calls Terminate and drops the timeline.
 */
using Fentanor.Collections;
using Signal;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    public abstract class AbstractCutSceneTimeline
    {
        /// <summary>
        /// Subclasses fire terminated when they finish; the module listens to it to schedule
        /// removal.
        /// </summary>
        private Signal<AbstractCutSceneTimeline> _terminated = new Signal<AbstractCutSceneTimeline>();
        private Signal<AbstractCutSceneTimeline> _started = new Signal<AbstractCutSceneTimeline>();

        /// <summary>
        /// Subclasses set their transform or component from the game object passed in here. This
        /// can run again when the module changes its target.
        /// </summary>
        public abstract void Initialize(GameObject owner);
        public abstract void StartTimeline(float realTimeSinceStartup);
        public abstract void UpdateTimeline(float deltaTime, float currentKeyTime, CubicHermiteSpline spline);
        public abstract void TerminateTimeline();
        public abstract TimelineTypeEnum TimelineType();

        /// <summary>
        /// In FIXED mode, _endValue is the value that is held.
        /// </summary>
        protected float _startValue = 0f;
        protected float _endValue = 0f;

        protected AnimationCurve _timeCurve = new AnimationCurve();
        protected AnimationCurve _animationCurve = new AnimationCurve();
        protected float _interpolatedTime = 0f;
        /// <summary>
        /// The mode is chosen by whichever Set*Data method was called last, or by the mode setter.
        /// </summary>
        TimelineUpdateMethod _mode = TimelineUpdateMethod.INTERPOLATION;
        protected float _delay = 0f;

        protected Vector3 _position = new Vector3();
        protected Quaternion _rotation = Quaternion.identity;

        /// <summary>
        /// Switches to INTERPOLATION. interpolatedTime is the duration in seconds; subclasses
        /// divide elapsed time by it to get the 0..1 input of timeCurve.
        /// </summary>
        public void SetInterpolateData(AnimationCurve timeCurve, float startValue, float endValue, float interpolatedTime)
        {
            _startValue = startValue;
            _endValue = endValue;
            _interpolatedTime = interpolatedTime;
            _mode = TimelineUpdateMethod.INTERPOLATION;
            _timeCurve = timeCurve;
        }

        /// <summary>
        /// Only _endValue and the mode change, so the interpolation duration from earlier calls
        /// still decides when a fixed timeline ends.
        /// </summary>
        public void SetFixedData(float fixedData)
        {
            _mode = TimelineUpdateMethod.FIXED;
            _endValue = fixedData;
        }

        /// <summary>
        /// In this mode, subclasses evaluate the curve at elapsed seconds. The timeline ends at the
        /// curve's last key time, so the curve needs at least one key.
        /// </summary>
        public void SetAnimationData(AnimationCurve animationCurve)
        {
            _mode = TimelineUpdateMethod.ANIMATION_CURVE;
            _animationCurve = animationCurve;
        }

        public Signal<AbstractCutSceneTimeline> terminated
        {
            get { return _terminated; }
        }

        public Signal<AbstractCutSceneTimeline> started
        {
            get { return _started; }
        }

        public float interpolatedTime
        {
            get { return _interpolatedTime; }
            set { _interpolatedTime = value; }
        }

        /// <summary>
        /// fixedValue and endValue both read and write _endValue, so setting one changes the other.
        /// </summary>
        public float fixedValue
        {
            get { return _endValue; }
            set { _endValue = value; }
        }

        public float startValue
        {
            get { return _startValue; }
            set { _startValue = value; }
        }

        public float endValue
        {
            get { return _endValue; }
            set { _endValue = value; }
        }

        public float delay
        {
            get { return _delay; }
            set { _delay = value; }
        }

        public Vector3 position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Quaternion rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public TimelineUpdateMethod mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public AnimationCurve timeCurve
        {
            get { return _timeCurve; }
            set { _timeCurve = value; }
        }

        public AnimationCurve animationCurve
        {
            get { return _animationCurve; }
            set { _animationCurve = value; }
        }

        /// <summary>
        /// _initialized records whether StartTimeline has run since the last Start; _currentDelay
        /// holds the seconds left before it does.
        /// </summary>
        bool _initialized = false;
        float _currentDelay = 0f;

        /// <summary>
        /// Resets the countdown; StartTimeline runs on the first update once the delay has passed.
        /// </summary>
        public void Start(float realTimeSinceStartup)
        {
           _currentDelay = _delay;
           _initialized = false;
        }

        /// <summary>
        /// Only resets the delay countdown; the signals stay bound.
        /// </summary>
        public void Terminate()
        {
            _currentDelay = _delay;
        }

        public void Update(float deltaTime, float currentKeyTime, CubicHermiteSpline spline)
        {
            // Example: with a delay of 0.5 and frames of 0.2, the countdown goes 0.3, 0.1, then
            // -0.1. On that third frame StartTimeline runs and UpdateTimeline gets the full 0.2,
            // not the 0.1 overshoot.
            _currentDelay -= deltaTime;

            if (_currentDelay > 0f)
                return;

            // This runs only for the first update after the delay since Start.
            if (!_initialized)
            {
                StartTimeline(Time.realtimeSinceStartup);
                _initialized = true;
            }
            UpdateTimeline(deltaTime, currentKeyTime, spline);
        }

        /// <summary>
        /// Disposes both signals; the module calls this when it clears its running list.
        /// </summary>
        public void Dispose()
        {
            _terminated.Dispose();
            _started.Dispose();
        }

    }
}
