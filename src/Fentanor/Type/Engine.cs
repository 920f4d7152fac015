/*
 * Holds serializable movement settings together with a small amount of runtime steering state,
 * namely the target speed, throttle, target angle and current angle. Every field is plain data
 * except targetSpeed. Assigning a new target speed marks it as enabled and broadcasts the value
 * through targetSpeedChanged.
 */
using System;
using UnityEngine;
using Type = System.Type;

namespace Fentanor.Type
{
    using Signal;

    [Serializable]
    public class Engine
    {
        public float maxSpeed = 1f;
        public float speed = 0f;

        public float angularSpeed = 0.1f;
        public float angularSpeedFactor = 1f;

        public bool linearRotation = false;
        public float fullSpeedTime = 2f;
        public float stopFactor = 1f;
        public float deccelerationFactor = 1f;
        /// <summary>
        /// Defaults to a flat curve returning 1 from time 0 to 1.
        /// </summary>
        public AnimationCurve acceleration = AnimationCurve.Linear(0,1f,1f,1f);
        public float accelerationFactor = 1f;
        public bool deepSync = false;
        public bool forceMapActorTransform=false;

        public float syncDeltaPosition = 0.01f;
        public float syncDeltaRotation = 1f;

        public bool moveAtStart = false;

        public bool syncTargetAngle = false;
        public bool syncAngle = false;
        public float angleInterpolateFactor = 1f;

        public bool updateRigidBody = false;

        public bool useTerrainHeight = false;
        public bool useTerrainRotation = false;
        public Terrain terrain = null;

        public bool showDebug = false;

        public bool computeLogicLayers = false;

        public float skidDotAngle = 1f;
        public float skidYdelta = 2f;

        /// <summary>
        /// Starts at 1, which matters for the equality check in the targetSpeed setter.
        /// </summary>
        private float _targetSpeed = 1f;
        private bool _throttle = false;
        /// <summary>
        /// Only the targetSpeed setter changes this field, and only to true, so the flag never
        /// turns off again within this class.
        /// </summary>
        private bool _targetSpeedEnable = false;

        private float _targetAngle = 0f;
        private float _angle = 0f;

        public bool targetSppedEnable
        {
            get { return _targetSpeedEnable; }
        }

        public float targetAngle
        {
            get { return _targetAngle; }
            set { _targetAngle = value; }
        }

        public float angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public float targetSpeed
        {
            get { return _targetSpeed; }
            set 
            { 
                // An equal value returns before the flag is set or listeners run. Because the
                // field starts at 1, assigning 1 first leaves targetSppedEnable false.
                if (value == _targetSpeed) return;
                _targetSpeedEnable = true;
                _targetSpeed = value;
                // Listeners receive the new value after the field is stored, so reading
                // targetSpeed inside a callback gives the same number.
                _targetSpeedChanged.Execute(_targetSpeed); 
            }
        }

        public bool throttle
        {
            get { return _throttle; }
            set { _throttle = value; }
        }

        private Signal<float> _targetSpeedChanged = new Signal<float>();

        public Signal<float> targetSpeedChanged
        {
            get { return _targetSpeedChanged; }
        }
    }
}
