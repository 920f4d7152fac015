/*
 * Turns the owner's transform toward a stored target rotation using one of the three update modes.
 * INTERPOLATION slerps from the rotation captured at StartTimeline to the target over
 * interpolatedTime seconds. FIXED sets the target for that long. Otherwise the animation curve,
 * read in seconds, gives the slerp factor until its last key. Termination is reported through the
 * inherited signal.
 */
using Signal;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    public class RotationFixedTimeline : AbstractCutSceneTimeline
    {
        public override TimelineTypeEnum TimelineType()
        {
            return TimelineTypeEnum.ROTATION_FIXED;
        }

        public override void Initialize(GameObject owner)
        {
            if (owner != null)
                _transform = owner.transform;
        }

        public override void StartTimeline(float realTimeSinceStartup)
        {
            _time = 0f;
            _lt = realTimeSinceStartup;
            // The starting rotation is read after the delay, so it includes any changes made while
            // the timeline waited.
            _startRotation = _transform.rotation;

            started.Execute(this);
        }

        public override void UpdateTimeline(float deltaTime, float currentKeyTime, Fentanor.Collections.CubicHermiteSpline spline)
        {
            // Without a transform, terminated fires on every update until the module removes the
            // timeline.
            if (_transform == null)
            {
                terminated.Execute(this);
                return;
            }

            _time += deltaTime;
            float ratio = _time / interpolatedTime;

            if (mode == TimelineUpdateMethod.INTERPOLATION)
            {
                // Example: with interpolatedTime 2, 0.5 s elapsed and a linear timeCurve, the
                // rotation is a quarter of the way from the start rotation to _rotation.
                _transform.rotation = Quaternion.Slerp(_startRotation, _rotation, _timeCurve.Evaluate(ratio));
                if (ratio >= 1f)
                {
                    terminated.Execute(this);
                }
            }
            else if (mode == TimelineUpdateMethod.FIXED)
            {
                // The rotation is set again every frame, so other writers to this transform are
                // overwritten for as long as the timeline runs.
                _transform.rotation = _rotation;
                // The value holds until interpolatedTime seconds have passed.
                if (ratio > 1f)
                {
                    terminated.Execute(this);
                }
            }
            else
            {
                // The curve's value is the slerp factor, so a curve ending at 1 leaves the
                // transform at _rotation.
                _transform.rotation = Quaternion.Slerp(_startRotation, _rotation, animationCurve.Evaluate(_time));
                if (_time >= animationCurve.keys[animationCurve.keys.Length - 1].time)
                {
                    terminated.Execute(this);
                }
            }
        }

        public override void TerminateTimeline()
        {
        }

        Transform _transform = null;
        float _lt = 0f;
        float _time = 0f;
        Quaternion _startRotation = Quaternion.identity;
    }
}
