/*
 * Drives the field of view of a camera found under the owner, using one of the three update modes.
 * In INTERPOLATION it blends from the start value to the end value over interpolatedTime seconds.
 * In FIXED it holds the end value for that long. Otherwise it follows the animation curve in
 * seconds. Each mode reports termination through the inherited signal once its time is used up.
 */
using Signal;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    public class CameraFovTimeline : AbstractCutSceneTimeline
    {
        public override TimelineTypeEnum TimelineType()
        {
            return TimelineTypeEnum.CAMERA_FOV;
        }

        /// <summary>
        /// The camera can be on the owner or any of its children. Without a camera, the timeline
        /// terminates on its first update.
        /// </summary>
        public override void Initialize(GameObject owner)
        {
            if (owner != null)
                _camera = owner.GetComponentInChildren<Camera>();
            if(_camera!=null)
                _originalFov = _camera.fieldOfView;
        }

        public override void StartTimeline(float realTimeSinceStartup)
        {
            // Elapsed time restarts at StartTimeline, after the delay, not when the key begins.
            _time = 0f;
            _lt = realTimeSinceStartup;
            started.Execute(this);
        }

        public override void UpdateTimeline(float deltaTime, float currentKeyTime, Fentanor.Collections.CubicHermiteSpline spline)
        {
            // With no camera, terminated fires on every update until the module removes the
            // timeline.
            if (_camera == null)
            {
                terminated.Execute(this);
                return;
            }

            _time += deltaTime;
            // An interpolatedTime of 0 makes the ratio infinite for any positive delta, so the
            // timeline ends on its first update.
            float ratio = _time / interpolatedTime;

            if (mode == TimelineUpdateMethod.INTERPOLATION)
            {
                // Example: start 60, end 40, interpolatedTime 2 and one second elapsed give a
                // ratio of 0.5. A linear timeCurve maps that to 0.5, so the field of view is 50.
                _camera.fieldOfView = Mathf.Lerp(_startValue, _endValue, _timeCurve.Evaluate(ratio));
                if (ratio >= 1f)
                {
                    terminated.Execute(this);
                }
            }
            else if(mode == TimelineUpdateMethod.FIXED)
            {
                _camera.fieldOfView = _endValue;
                // The value holds until interpolatedTime seconds have passed.
                if (ratio > 1f)
                {
                    terminated.Execute(this);
                }
            }
            else
            {
                // The curve's output is used directly as the field of view, and time is read in
                // seconds, not as a ratio.
                _camera.fieldOfView = animationCurve.Evaluate(_time);
                if (_time >= animationCurve.keys[animationCurve.keys.Length - 1].time)
                {
                    terminated.Execute(this);
                }
            }
        }

        public override void TerminateTimeline()
        {
        }

        Camera _camera = null;
        float _lt = 0f;
        float _time = 0f;
        float _originalFov = 0f;
    }
}
