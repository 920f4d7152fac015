/*
 * Moves and turns a Unity GameObject toward a target point each frame, using an Engine for speed,
 * turn rate and terrain settings. While engine speed is above zero, Update turns the actor toward
 * the move target, or keeps its current heading when not moving, and advances it along its forward
 * axis. At zero speed with a pending look-at, it only rotates in place. UpdateTransformFrom
 * applies the result in one of two ways: it writes the transform directly, optionally snapping to
 * terrain, or it sets the rigidbody's velocity and rotation. Update only flags arrival, and
 * destinationReached fires from the next StartUpdate call.
 */
using System;
using UnityEngine;

using Fentanor.Type;

using Signal;

namespace  Fentanor.AI.Core
{
	public class Actor : IActor
	{
		public bool applyTerrain {
			get { return _applyTerrain; }
			set { _applyTerrain = value; }
		}
		/// <summary>
		/// Passed by ref as the velocity for in-place look-at turns, so the direct-transform path
		/// adds no translation.
		/// </summary>
		static private Vector3 zeroVelocity = Vector3.zero;
		private GameObject _gameObject = null;
		private Engine _engine = null;
		private Rigidbody _rigidBody = null;

		private bool _available = true;
		private bool _isMoving = false;
		private bool _isRotating = false;
		/// <summary>
		/// Set by Update when the actor arrives and consumed by StartUpdate, which then fires
		/// destinationReached.
		/// </summary>
		private bool _stopNextUpdate = false;
		private Vector3 _target = new Vector3();
		private Vector3 _lookAtTarget = new Vector3();
		private Vector3 _currentDirection = Vector3.forward;
		private Vector3 _currentTargetDirection = Vector3.forward;
		private Quaternion _lastOrientation = Quaternion.identity;
		/// <summary>
		/// Compared with a squared distance, so passing 4 stops the actor within 2 units of the
		/// target.
		/// </summary>
		private float _sqrStopDistance = 0.0f;
		/// <summary>
		/// Shared counter; each new Actor takes the next value as its id, starting from 0.
		/// </summary>
		private static int _actorIds = 0;

		private Transform _transform = null;
		private Vector3 _lastPosition = new Vector3();
		private Vector3 _currentPosition = new Vector3();
		private Quaternion _currentRotation = new Quaternion();

		private Vector3 _steering = new Vector3();
		private float _bodyRadius = 0.0f;
		private Vector3 _velocity = Vector3.forward;
		private bool _applyTerrain = true;

		private Signal<IActor> _stopped = new Signal<IActor>();
		private Signal<IActor> _destinationReached = new Signal<IActor>();
		private Signal<IActor> _completeLookAt = new Signal<IActor>();

		private int _id = _actorIds++;

		/// <summary>
		/// Starts at zero speed with targetSpeed at maxSpeed, and seeds both the last and current
		/// position and rotation caches from the transform. With moveAtStart the actor is moving at
		/// once, but _target is still the zero vector until MoveTo is called.
		/// </summary>
		public Actor(GameObject gameObject, Engine engine)
		{
			_engine = engine;
			_gameObject = gameObject;
			_engine.targetSpeed = _engine.maxSpeed;
			_engine.speed = 0.0f;
			_transform = _gameObject.transform;
			_lastPosition.Set(_transform.position.x, _transform.position.y, _transform.position.z);
			_lastOrientation.Set(_transform.rotation.x, _transform.rotation.y, _transform.rotation.z, _transform.rotation.w);
			_currentRotation.Set(_lastOrientation.x, _lastOrientation.y, _lastOrientation.z, _lastOrientation.w);
			_currentPosition.Set(_lastPosition.x, _lastPosition.y, _lastPosition.z);
			if(_engine.moveAtStart) _isMoving = true;
		}

		/// <summary>
		/// Cached position, not read from the transform; the direct-transform path moves the actor
		/// from this value, so setting it relocates the actor on the next update.
		/// </summary>
		public Vector3 position 
		{ 
			get {return _currentPosition; } 
			set {_currentPosition = value;}
		
		}
		
		/// <summary>
		/// Only updates the cached rotation and direction; the next UpdateTransformFrom overwrites
		/// both with the rotation computed from the transform.
		/// </summary>
		public Quaternion orientation
		{ 
			get{return _currentRotation;}
			set 
			{
				_currentRotation = value;
				_currentDirection = _currentRotation*Vector3.forward;
			}
		}
		
		public Rigidbody rigidBody
		{ 
			get{ return _rigidBody; }
			set { _rigidBody = value; }
		}
		
		public Vector3 direction                 {get{return _currentDirection;}}
		public Vector3 target                   {get{return _target; }}
		public Engine engine                    {get{return _engine; }}
		public bool available                   {get{return _available;}}
		public bool moving                      {get{return _isMoving;}}
		public bool lookingAt                   {get{return _isRotating;}}
		public GameObject gameObject            {get{return _gameObject;}}
		public Signal<IActor> stopped           {get{return _stopped;}}
		public Signal<IActor> completeLookAt    {get{return _completeLookAt; }}
		public Signal<IActor> destinationReached{get{return _destinationReached;}}
		public int id                           { get{return _id; }}
		public Transform transform              {get {return _transform; } }

		public float bodyRadius {
			set { _bodyRadius = value; }
		}

		/// <summary>
		/// Look-at is cancelled only when the engine is already faster than 0.1; at lower speed a
		/// pending look-at survives, though it only runs while speed is zero.
		/// </summary>
		public void MoveTo(ref Vector3 position, float sqrStopDistance)
		{
			_target.Set(position.x, position.y, position.z);
			_isMoving = true;
			if(_engine.speed > 0.1f) CancelLookAt();
			_sqrStopDistance = sqrStopDistance;
		}

		/// <summary>
		/// Turning toward this point happens only in Update frames where engine speed is not above
		/// zero; while moving, the move target sets the heading.
		/// </summary>
		public void LookAt(ref Vector3 position)
		{
			_isRotating = true;
			_lookAtTarget.Set(position.x, position.y, position.z);
		}

		public void CancelLookAt()
		{
			_isRotating = false;
		}

		/// <summary>
		/// Resumes moving toward the previous target without changing it or firing a signal.
		/// </summary>
		public void Restore()
		{
			_isMoving = true;
		}

		/// <summary>
		/// Aims at a point 1000 units along the current forward, so the actor keeps going straight.
		/// </summary>
		public void MoveForward(float sqrStopDistance)
		{
			Vector3 result = _gameObject.transform.position + _gameObject.transform.forward*1000.0f;
			MoveTo(ref result, sqrStopDistance);
		}

		/// <summary>
		/// Engine speed is left unchanged, so while it stays above zero Update keeps driving the
		/// actor along its current forward.
		/// </summary>
		public void Stop()
		{
			_isMoving = false;
			_stopped.Execute(this);
		}

		public void Update(float fps, float deltaTime)
		{

			if(_engine.speed > 0.0f)
			{

			 	// While moving, the heading is the vector from the cached position to the target;
			 	// otherwise it is the current forward, so the heading is held.
			 	if(_isMoving) _currentTargetDirection.Set(_target.x-_currentPosition.x, _target.y-_currentPosition.y, _target.z-_currentPosition.z);
			 	else _currentTargetDirection = _transform.forward;

		 		// A zero vector means the actor sits exactly on the target. It is redirected
		 		// straight ahead and flagged as arrived, and no movement is applied this frame.
		 		if(_currentTargetDirection.sqrMagnitude <= Mathf.Epsilon)
		 		{
		 			// Reach position.
		 			MoveForward(_sqrStopDistance);
		 			_stopNextUpdate = true;	
		 		}
		 		else
		 		{
				
					Vector3 targetDirection = _currentTargetDirection;
					Vector3 steering = Vector3.zero;
					targetDirection.Normalize();

					Quaternion currentRotation = Quaternion.identity;
					Quaternion currentOrientation = _transform.rotation;
					Quaternion targetOrientation = Quaternion.LookRotation(targetDirection, Vector3.up);
					// For unit quaternions the dot is the cosine of half the angle between them;
					// above 0.99999 they are treated as equal and the current rotation is kept.
					float dot = Quaternion.Dot(currentOrientation, targetOrientation);
						
					if (dot > 0.99999f) 
					{
						currentRotation = currentOrientation;
					}
					else
					{
						
						// q and -q are the same rotation; negating makes the dot positive so the
						// interpolation takes the shorter arc.
						if(dot < 0)
						{
							
							currentOrientation.Set(
								currentOrientation.x * -1,      
								currentOrientation.y * -1,
								currentOrientation.z * -1,
								currentOrientation.w * -1);
							
							dot *= -1f;
						}
						
						float theta = Mathf.Acos(dot);
						
						// The per-frame turn step is angularSpeed*angularSpeedFactor/fps. With a
						// product of 3 at 60 fps the step is 0.05: theta 0.04 snaps to the target,
						// while theta 0.5 gives an interpolation factor of 0.1, i.e. one tenth of
						// the way. A NaN theta also snaps.
						if (theta < _engine.angularSpeed * _engine.angularSpeedFactor / fps || theta < Mathf.Epsilon || float.IsNaN(theta))
						{ 
							currentRotation = targetOrientation;							
						}
						else
						{			
							float interpolateSpeed = (_engine.angularSpeed * _engine.angularSpeedFactor / fps) / theta;
							
							if(_engine.linearRotation)
								currentRotation = Quaternion.Lerp(currentOrientation, targetOrientation, interpolateSpeed);
							else
								currentRotation = Quaternion.Slerp(currentOrientation, targetOrientation, interpolateSpeed);
						}
					
					
						if (_engine.syncAngle)
						{
							if(!float.IsNaN(theta))
							{
								// The sign comes from the y component of forward × target
								// direction: positive when the target is to the right. Mathf.Sign
								// returns 1 for zero.
								float sign = Mathf.Sign(_transform.forward.z*_currentTargetDirection.x - _transform.forward.x*_currentTargetDirection.z);
								_engine.angle = Mathf.Lerp(_engine.angle, theta*sign, _engine.angleInterpolateFactor);
							}
	                		else
	                			_engine.angle = Mathf.Lerp(_engine.angle, 0.0f, _engine.angleInterpolateFactor);
						}
					}

					// Accumulates desired velocity (direction times speed) minus the previous
					// velocity; the position terms cancel.
					_steering += _transform.position + targetDirection * _engine.speed - (_transform.position + _velocity);

					if (_steering.sqrMagnitude > 0)
					{
						// Steering is clamped to a length of maxSpeed.
						float maxSpeed = _engine.maxSpeed;
						float steeringLength = _steering.magnitude;
						// Example: maxSpeed 10 and steering length 20 give a factor of 0.5,
						// halving steering to length 10.
						float factor = maxSpeed / steeringLength;

						if (factor < 1)
							_steering *= factor;
					}
					
					// Velocity follows the transform's forward, not the target direction, so the
					// actor travels where it currently faces while turning.
					_velocity = _transform.forward * _engine.speed;

					if (_velocity.sqrMagnitude > 0)
					{
						float maxSpeed = _engine.maxSpeed;
						float velocityLength = _velocity.magnitude;
						// Caps velocity at maxSpeed minus steering/fps. With maxSpeed 10, steering
						// 6 and fps 60 the cap is 9.9, so a velocity of length 10 is scaled by
						// 0.99.
						float factor = (maxSpeed - (_steering.magnitude / fps)) / velocityLength;

						if (factor < 1)
							_velocity *= factor;
					}

					UpdateTransformFrom(ref _velocity, ref currentRotation, fps);
				}
			}
			else if(_isRotating)
			{
				// Look at.
				_currentTargetDirection.Set(_lookAtTarget.x-_currentPosition.x, _lookAtTarget.y-_currentPosition.y, _lookAtTarget.z-_currentPosition.z);

				Quaternion currentRotation = Quaternion.identity;
				Quaternion currentOrientation = _transform.rotation;
				// Same turn-rate logic as the moving branch, except that a near-identical rotation
				// snaps to the target here.
				Quaternion targetOrientation = Quaternion.LookRotation(_currentTargetDirection, Vector3.up);
				float dot = Quaternion.Dot(currentOrientation, targetOrientation);
				
				if (dot > 0.99999f) currentRotation = targetOrientation; 
				else
				{
					if(dot < 0)
					{
						currentOrientation.Set(
							currentOrientation.x * -1,      
							currentOrientation.y * -1,
							currentOrientation.z * -1,
							currentOrientation.w * -1);
						
						dot *= -1f;

					}
					
					float theta = Mathf.Acos(dot);
					
					if (theta < _engine.angularSpeed * _engine.angularSpeedFactor / fps || theta < Mathf.Epsilon || float.IsNaN(theta))
					{ 
						currentRotation = targetOrientation;
					}
					else
					{			
						float interpolateSpeed = (_engine.angularSpeed * _engine.angularSpeedFactor / fps) / theta;
						
						if(_engine.linearRotation)
							currentRotation = Quaternion.Lerp(currentOrientation, targetOrientation, interpolateSpeed);
						else
							currentRotation = Quaternion.Slerp(currentOrientation, targetOrientation, interpolateSpeed);
					}
				}

				// Uses zero velocity so the direct-transform path turns the actor without moving
				// it.
				UpdateTransformFrom(ref zeroVelocity, ref currentRotation, fps);

				// A dot of 0.9999 is about 0.81 degrees off. Clearing the flag makes
				// completeLookAt fire once per look-at.
				if(Vector3.Dot(Vector3.Normalize(_currentTargetDirection), _transform.forward) >= 0.9999f)
				{
					_isRotating = false;
					_completeLookAt.Execute(this);
				}

			}

			// Next Update will stop!
			if(_isMoving && !_stopNextUpdate && Vector3.SqrMagnitude(_target-_transform.position) < _sqrStopDistance) _stopNextUpdate = true; 
		}

		/// <summary>
		/// Fires destinationReached at most once per flagged arrival; moving is not cleared, so the
		/// actor keeps its target unless it is stopped.
		/// </summary>
		public void StartUpdate()
		{
			if(_stopNextUpdate)
			{
				_stopNextUpdate = false;
				_destinationReached.Execute(this);
			}
		}

		private void UpdateTransformFrom(ref Vector3 velocity, ref Quaternion orientation, float fps)
		{

			// Compute target angle.
			if (_engine.syncTargetAngle)
			{
				// Min(1, …) keeps rounding from pushing the cosine above 1; the result is
				// converted from radians to degrees and signed left or right like engine.angle.
				float acos = FastMathf.Acos(Mathf.Min(1, Vector3.Dot(Vector3.Normalize(_currentTargetDirection), _transform.forward)));
				float degAcos = acos*57.2957795f;
				float sign = Mathf.Sign(_transform.forward.z*_currentTargetDirection.x - _transform.forward.x*_currentTargetDirection.z);
				_engine.targetAngle = degAcos*sign;
			}

			// Previous values are saved before the caches take the new orientation.
			_lastOrientation.Set(_currentRotation.x, _currentRotation.y, _currentRotation.z, _currentRotation.w);
			_lastPosition.Set(_currentPosition.x, _currentPosition.y, _currentPosition.z);
			_currentRotation.Set(orientation.x, orientation.y, orientation.z, orientation.w);
			_currentDirection = orientation*Vector3.forward;

			// Direct mode writes the transform itself; rigidbody mode only sets velocity and
			// rotation and leaves integration to physics.
			if(!engine.updateRigidBody)
			{

				if(engine.terrain != null && _applyTerrain)
				{
					
					// Velocity is in units per second, so one frame moves velocity/fps: speed 5 at
					// 50 fps moves 0.1.
					Vector3 position = _currentPosition + (velocity / fps);
					Quaternion rotation = orientation;
					
					float height = TerrainUtils.GetHeight(engine.terrain, position.x, position.z, true);
					float dy = position.y - height;
					
					// Snaps to the terrain when the point is below it or less than 5 units above;
					// higher points keep their height.
					if(dy < 5f) position.y = height;
					
					
					// Without terrain rotation only the yaw is kept, so the actor stays upright.
					if(!engine.useTerrainRotation) rotation = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
					else
					{
						Vector3 normal = TerrainUtils.GetNormal(engine.terrain, position.x, position.z);
						Vector3 worldForward = rotation * Vector3.forward;
						// normal × (forward × normal) removes the part of forward along the
						// normal, giving a forward that lies in the terrain plane.
						Vector3 forward = Vector3.Cross(normal, Vector3.Cross(worldForward, normal));
						rotation = Quaternion.LookRotation(forward);
					}
					
					_transform.rotation = rotation;
					_transform.position = position;
				}
				else
				{
					_transform.rotation = orientation;
					_transform.position = _currentPosition + (velocity / fps);
				}

				// Reads the position back so terrain snapping is reflected in the cache.
				_currentPosition.Set(_transform.position.x, _transform.position.y, _transform.position.z);

			}
			else
			{

				// In this mode horizontal motion comes from the cached direction flattened to the
				// XZ plane, scaled by engine speed.
				Vector3 horizontalDirection = new Vector3(_currentDirection.x, 0, _currentDirection.z);
				horizontalDirection.Normalize();
				Vector3 currentVelocity = horizontalDirection * _engine.speed;

				// Below 0.05 speed the body gets no horizontal motion, only a small downward
				// velocity of -0.2.
				if(_engine.speed > 0.05f)
				{
					
					// Keeps the body's current vertical velocity, so physics still controls
					// vertical motion.
					float uplift = _rigidBody.velocity.y;
					
					if(_engine.useTerrainRotation && engine.terrain != null)
					{
						
						Vector3 normal = TerrainUtils.GetNormal(_engine.terrain, _transform.position.x, _transform.position.z);
						float height = TerrainUtils.GetHeight(engine.terrain, _transform.position.x, _transform.position.z, true);
						
						float dotNormalUp = Mathf.Abs(Vector3.Dot(Vector3.up, normal));
						float dy = Mathf.Abs(height - _transform.position.y);
						
						// Skids only on a steep slope, where |up·normal| is below skidDotAngle,
						// and when the body is more than skidYdelta but less than 5 units off the
						// terrain height.
						if(dotNormalUp < _engine.skidDotAngle && dy > _engine.skidYdelta && dy < 5f)
						{
							Vector3 skidRight = Vector3.Cross(normal, Vector3.up);
							// The cross of the normal with the horizontal slope-right vector lies
							// in the slope plane and points downhill, so the body slides down at
							// engine speed.
							Vector3 skidForward = Vector3.Normalize(Vector3.Cross(normal, skidRight.normalized));
							
							currentVelocity.x = skidForward.x * (_engine.speed);
							uplift = skidForward.y * (_engine.speed);
							currentVelocity.z = skidForward.z * (_engine.speed);
						}
					}
					
					_rigidBody.velocity = new Vector3(currentVelocity.x, uplift, currentVelocity.z);
				}
				else _rigidBody.velocity = new Vector3(0, -0.2f, 0);

				// Applies the rotation just cached from the orientation argument.
				_rigidBody.rotation = _currentRotation;
			}
		}

		Vector3 _tmp = Vector3.zero;
	}
}
