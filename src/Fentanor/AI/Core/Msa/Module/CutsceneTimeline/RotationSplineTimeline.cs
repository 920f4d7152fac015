/*
 * Turns the owner's transform to face along the module's current path segment, reading the
 * direction from the spline's tangent. The spline point is taken from the module's segment time
 * divided by this timeline's interpolatedTime. INTERPOLATION and the animation-curve mode slerp
 * from the rotation captured at StartTimeline toward that direction, while FIXED faces it
 * directly. Termination is reported through the inherited signal.
 */
using Signal;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    public class RotationSplineTimeline : AbstractCutSceneTimeline
    {
        public override TimelineTypeEnum TimelineType()
        {
            return TimelineTypeEnum.ROTATION_CURVE;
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
                // The tangent is sampled at the raw segment time ratio, not at the key's timeCurve
                // value the module uses for position. For example, 1 s into the segment with
                // interpolatedTime 4 samples it at 0.25.
                _transform.rotation = Quaternion.Slerp(_startRotation, Quaternion.LookRotation(Vector3.Normalize(spline.TangentAt(currentKeyTime/interpolatedTime))), _timeCurve.Evaluate(ratio));
                if (ratio >= 1f)
                {
                    terminated.Execute(this);
                }
            }
            else if (mode == TimelineUpdateMethod.FIXED)
            {
                // The spline passed in is the module's current segment, so after a key change the
                // direction comes from the new segment.
                _transform.rotation = Quaternion.LookRotation(Vector3.Normalize(spline.TangentAt(currentKeyTime / interpolatedTime)));
                if (ratio > 1f)
                {
                    terminated.Execute(this);
                }
            }
            else
            {
                // The target direction comes from the tangent as above; the curve, read in
                // seconds, gives the slerp factor.
                _transform.rotation = Quaternion.Slerp(_startRotation, Quaternion.LookRotation(Vector3.Normalize(spline.TangentAt(currentKeyTime / interpolatedTime))), animationCurve.Evaluate(_time));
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
