/*
 * Turns the owner's transform to face the world point held in position, using one of the three
 * update modes. The facing direction is recomputed every frame from the transform's current
 * position, so the rotation follows the point while the module moves the actor along its path.
 * INTERPOLATION and the animation-curve mode slerp from the rotation captured at StartTimeline,
 * while FIXED faces the point directly. Termination is reported through the inherited signal.
 */
using Signal;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    public class RotationLookAtTimeline : AbstractCutSceneTimeline
    {
        public override TimelineTypeEnum TimelineType()
        {
            return TimelineTypeEnum.ROTATION_LOOKAT;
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
            // This captured rotation is the slerp origin; the target direction changes each frame.
            _startRotation = _transform.rotation;

            started.Execute(this);
        }

        public override void UpdateTimeline(float deltaTime, float currentKeyTime, Fentanor.Collections.CubicHermiteSpline spline)
        {
            if (_transform == null)
            {
                terminated.Execute(this);
                return;
            }

            _time += deltaTime;
            float ratio = _time / interpolatedTime;

            if (mode == TimelineUpdateMethod.INTERPOLATION)
            {
                // The target rotation points from the transform to _position. With
                // interpolatedTime 2, 1 s elapsed and a linear timeCurve, the transform turns
                // halfway from its start rotation to that direction.
                _transform.rotation = Quaternion.Slerp(_startRotation, Quaternion.LookRotation(Vector3.Normalize(_position - _transform.position)), _timeCurve.Evaluate(ratio));
                if (ratio >= 1f)
                {
                    terminated.Execute(this);
                }
            }
            else if (mode == TimelineUpdateMethod.FIXED)
            {
                // Facing is recomputed every frame, so the transform keeps tracking the point as
                // its position changes.
                _transform.rotation = Quaternion.LookRotation(Vector3.Normalize(_position - _transform.position));
                // The value holds until interpolatedTime seconds have passed.
                if (ratio > 1f)
                {
                    terminated.Execute(this);
                }
            }
            else
            {
                // The curve is read in seconds, and its value is the slerp factor toward the
                // current facing direction.
                _transform.rotation = Quaternion.Slerp(_startRotation, Quaternion.LookRotation(Vector3.Normalize(_position - _transform.position)), animationCurve.Evaluate(_time));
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
