/*
 * Drives an actor's speed and movement on each environment update. Callers pick a destination, a
 * direction or a stop. Update then moves the engine's speed along an acceleration curve toward the
 * target speed, fires handlers when the speed crosses registered thresholds, and advances the
 * actor. Speed thresholds also back named paces, which report the band the speed last crossed
 * into. When the actor moves or turns beyond the engine's sync limits, the new pose is pushed to
 * the environment proxy and changed and moved are raised; changed can in turn recompute
 * per-channel logic layers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.Type;
using Signal;
using Fentanor.AI.Core.Msa;

namespace Fentanor.AI.Core.Msa.Module {
	using Terrain = UnityEngine.Terrain;
	
	/// <summary>
	/// This locomotion module let you control a basic avatar in an <see cref="Environment"/> ( that can be seen as 
	/// a GameObject that host the locomotion module to follow the Fentanor MSA design pattern). 
	/// It needs a <see cref="BodyModule"/> and a <see cref="NavigationModule"/> to op operate taking 
	/// into account the bounding radius of these body and the terrain consistency.
	/// </summary>
	public class LocomotionModule:AbstractModule {

		/// <summary>
		/// Pace thresholds sit this far inside each band: a pace from 2 to 5 registers speed events
		/// at 2.1 and 4.9.
		/// </summary>
		private static readonly float PACE_DELTA = 0.1f;

        private BodyModule _bodyModule = null;
		private NavigationModule _navigationModule = null;
		/// <summary>
		/// Squared so it can be compared with Vector3.SqrMagnitude without a square root; a sync
		/// distance of 0.5 gives 0.25.
		/// </summary>
		private float _syncDeltaPositionSqr = 0f;
		/// <summary>
		/// The pose last pushed to the environment proxy; later movement is measured against it to
		/// decide when to sync again.
		/// </summary>
		private Vector3 _lastPosition = new Vector3();
		private Quaternion _lastRotation = new Quaternion();
		private IActor _actor = null;
		private Engine _engine = null;

		/// <summary>
		/// Speed thresholds kept in ascending order; each index matches the signal at the same
		/// index in _eventSignals.
		/// </summary>
		private List<float> _eventSpeed = new List<float>();
		/// <summary>
		/// The threshold region the speed is in; Update moves it up or down by at most one step per
		/// frame.
		/// </summary>
		private int _currentEventIndex = 0;
		/// <summary>
		/// Set after the lowest threshold's handlers fire while the speed stays at or below it, so
		/// they fire once until the speed rises above it again.
		/// </summary>
		private bool _locked = false;
		private bool _deepSync = false;
		private bool _silenceSpeedEvents = false;
		private bool _autoCorrect = false;
		private List<Signal<LocomotionModule>> _eventSignals = new List<Signal<LocomotionModule>>();
		private Dictionary<uint, Pace> _pacesIdToPace = new Dictionary<uint, Pace>();

		private Signal<Environment> _changed = new Signal<Environment>();
		private Signal<bool> _autoCorrectChanged = new Signal<bool>();
		private Signal<Pace> _paceIdChanged = new Signal<Pace>();
		private Signal<LocomotionModule> _stopped = new Signal<LocomotionModule>();
		private Signal<LocomotionModule> _restored = new Signal<LocomotionModule>();
		private Signal<LocomotionModule> _moved = new Signal<LocomotionModule>();

		private Vector3 _target = new Vector3();
		private Pace _currentPace = null;
		private Rigidbody _rigidBody = null;
		private float _lastDeltaSpeed = 0f;
		/// <summary>
		/// Position along the acceleration curve, kept between zero and the engine's full-speed
		/// time; the speed is read from the curve at this point, not integrated.
		/// </summary>
		private float _time = 0f;
		private float _error = 0f;
		private float _lastError = 0f;
		private bool _stopWhenDestinationReached = true;

		private Dictionary<LogicLayerChannelEnum,LogicLayer> _currentLayer =
			new Dictionary<LogicLayerChannelEnum, LogicLayer>();
		private Dictionary<LogicLayerChannelEnum,LayerEffect> _currentLayerEffect =
			new Dictionary<LogicLayerChannelEnum, LayerEffect>();
		private Dictionary<LogicLayerChannelEnum,Signal<LayerEffect>> _layerEffectChangedSignals =
			new Dictionary<LogicLayerChannelEnum, Signal<LayerEffect>>();
		
		/// <summary>
		/// Both normals are reset to zero whenever autoCorrect is switched off.
		/// </summary>
		internal Vector3 _sectorNormal = new Vector3();
		internal Vector3 _normal = new Vector3();
		/// <summary>
		/// Set by Stop and cleared by Restore. While it is set, Update brakes toward zero and the
		/// forced MoveTo does nothing.
		/// </summary>
		internal bool _static = false;

        public bool stopWhenDestinationReached {
            get {
                return _stopWhenDestinationReached;
            }
            set {
                _stopWhenDestinationReached = value;
            }
        }

		public IActor Actor {
			get { return _actor; }
		}

		public Fentanor.Type.Engine engine {
			get { 
				return _engine; 
			}
		}
		public Signal<Environment> changed {
			get {
				return _changed;
			}
		}
		public Signal<bool> autoCorrectChanged {
			get {
				return _autoCorrectChanged;
			}
		}
		public Signal<Pace> paceIdChanged {
			get {
				return _paceIdChanged;
			}
		}

		public Pace currentPaceId {
			get {
				return _currentPace;
			}
		}
		public Signal<LocomotionModule> stopped {
			get {
				return _stopped;
			}
		}
		public Signal<LocomotionModule> restored {
			get {
				return _restored;
			}
		}
		public Signal<LocomotionModule> moved {
			get {
				return _moved;
			}
		}
		public bool running {
			get {
				return !_static;
			}
		}
		public bool autoCorrect {
			get {
				return _autoCorrect;
			}
			set {
				// Signals only on an actual change. While autoCorrect is true, the public MoveTo
				// and MoveForward calls return without moving.
				if (_autoCorrect != value) {
					_autoCorrect = value;
					_autoCorrectChanged.Execute(_autoCorrect);
					if (!_autoCorrect) {
						_sectorNormal.Set(0f,0f,0f);
						_normal.Set(0f,0f,0f);
					}
				}
			}
		}
		public bool silenceSpeedEvents {
			get {
				return _silenceSpeedEvents;
			}
			set {
				_silenceSpeedEvents = value;
			}
		}

		/// <summary>
		/// Creates the module.
		/// </summary>
		/// <param name="engine">The<see cref=" Fentanor.Type.Engine"/> class host all the 
		/// parameters for the module.</param>
		public LocomotionModule (Engine engine) {

			// ComputeLogicLayer is bound here only when the engine asks for it; otherwise
			// BindLogicLayer binds it on first use.
			_syncDeltaPositionSqr = Mathf.Pow (engine.syncDeltaPosition,2f);
			_engine = engine;
			_deepSync = engine.deepSync;
			if (engine.computeLogicLayers)
				_changed.Bind (ComputeLogicLayer);
			_engine.targetSpeedChanged.Bind(TargetSpeedChangedHandler);
		}

		/// <summary>
		/// Initialize the LocomotionModule with an <see cref="Environment"/>.
		/// </summary>
		/// <param name="environment">Parent <see cref="environment"/> ; the module will 
		/// updated every frame.</param>
		public override void Initialize(Environment environment) {

			_actor = Owner.actor;
			_lastPosition = _actor.position;
			_rigidBody = _actor == null ? null : _actor.gameObject.GetComponent<Rigidbody>();
			// if the actor has a rigidBody then the agent has direct access to it  
			if (_actor != null && _rigidBody != null) 
				_actor.rigidBody = _rigidBody;
			// The terrain is needed for terrain height or for rigid body updates. The
			// environment's own reference is used first, and otherwise the first Terrain found in
			// the scene.
			if (engine.useTerrainHeight || engine.updateRigidBody){
				if (environment.terrainReference != null) engine.terrain = environment.terrainReference;
				else engine.terrain = GameObject.FindObjectOfType<Terrain>();
			}
			BodyModule bodyModule = Owner.GetModule<BodyModule>();
			NavigationModule navigationModule = _owner.GetModule<NavigationModule>();
			if (_actor != null)
				_actor.destinationReached.Bind(ActorDestinationReachedHandler);

			// Update and UpdateStarted are bound only once a body module exists. If the body or
			// navigation module is still missing, OwnerModuleAddedHandler finishes the wiring when
			// that module is added.
			if (bodyModule != null) {
				_bodyModule = bodyModule;
				_actor.bodyRadius = _bodyModule.Body.boundingSphereRadius;
				environment.updated.Bind(Update);
				environment.updateStarted.Bind(UpdateStarted);
			}
			if (navigationModule != null) 
				_navigationModule = navigationModule;
			if (bodyModule == null || navigationModule == null) 
				Owner.moduleAdded.Bind(OwnerModuleAddedHandler);
			if (!_deepSync) 
				environment.Proxy.UnsyncAgent(_owner);
			if (engine.forceMapActorTransform) 
				environment.frameUpdated.Bind(MapActorTransformHandler);

			if (_rigidBody != null && engine.updateRigidBody) {
				environment.paused.Bind(EnvironmentPausedHandler);
			}
			// Registers the starting pose with the proxy before any movement. Moving at start also
			// raises the target speed to the engine's maximum.
			environment.Proxy.TryUpdateAgent(_owner, _actor.position, _actor.orientation);
			if (_engine.moveAtStart) {
				MoveForward();
				_engine.targetSpeed = _engine.maxSpeed;
			}else Stop();
		}

		/// <summary>
		/// Called when the actor arrives. It either stops the module or keeps it going straight
		/// ahead, depending on stopWhenDestinationReached.
		/// </summary>
		private void ActorDestinationReachedHandler(IActor actor) {
			if (_stopWhenDestinationReached)
			    Stop ();
			else MoveForward();
		}

		/// <summary>
		/// Keeps the throttle on exactly when the target is above the current speed: a target of 5
		/// at speed 3 accelerates, and a target of 3 at speed 5 decelerates.
		/// </summary>
		private void TargetSpeedChangedHandler(float targetSpeed) {
			if (targetSpeed > _engine.speed) {
				if (!_engine.throttle)
					_engine.throttle = true;
			}else{
				if (_engine.throttle)
					_engine.throttle = false;
			}
		}

		/// <summary>
		/// Completes the wiring skipped in Initialize. Once both modules are known it unbinds
		/// itself, so later module additions are ignored.
		/// </summary>
		private void OwnerModuleAddedHandler(Fentanor.Type.Tuple<Agent,IModule> addedModuleTuple) {

			if (addedModuleTuple.v1 is BodyModule) {
				_bodyModule = (BodyModule)addedModuleTuple.v1;
				Owner.environment.updated.Bind(Update);
				Owner.environment.updateStarted.Bind(UpdateStarted);
			}else if (addedModuleTuple.v1 is NavigationModule) {
				// Just checking for a navigational module 
				_navigationModule = (NavigationModule)addedModuleTuple.v1;
			}
			// Once we've auto initialized ourself, unbinding handler 
			if (_bodyModule != null && _navigationModule != null) 
				Owner.moduleAdded.Unbind(OwnerModuleAddedHandler);
		}

		/// <summary>
		/// Copies the GameObject's transform position into the actor each frame, so outside moves
		/// of the transform override the actor's position.
		/// </summary>
		public void MapActorTransformHandler(Environment environment) {
			_actor.position = _actor.gameObject.transform.position;
		}

		/// <summary>
		/// Move the owner of the LocomotionModule to an Agent.
		/// </summary>
		/// <param name="agent">The target Agent</param>
		public void MoveTo (Agent agent)
		{
			if (autoCorrect) return;

			// The target is the other actor's position when that agent has a locomotion module,
			// otherwise its body origin. The stopping distance is the squared sum of both bounding
			// radii: radii 0.5 and 1 give 2.25.
			BodyModule bodyModule = agent.GetModule <BodyModule>();
            LocomotionModule locomotionModule = agent.GetModule<LocomotionModule>();
            if (locomotionModule != null)
            {
                _target.Set(locomotionModule.Actor.position.x, locomotionModule.Actor.position.y, locomotionModule.Actor.position.z);
            }
            else
            {
                _target.Set(bodyModule.Origin.x, bodyModule.Origin.y, bodyModule.Origin.z);
            }
			// Each new command clears _locked, so the lowest speed threshold can fire again.
			_locked=false;
			_actor.MoveTo(ref _target,Mathf.Pow (_bodyModule.Body.boundingSphereRadius+
			                                     bodyModule.Body.boundingSphereRadius,2f) );
		}

		/// <summary>
		/// Move the owner of the LocomotionModule towards a position.
		/// </summary>
		/// <param name="position">The target position</param>
		public void MoveTo(Vector3 position) {

			if (autoCorrect) return;
			_locked=false;
			_target.Set(position.x,position.y, position.z);
			// Passes the squared bounding radius as the stopping distance: a radius of 0.5 gives
			// 0.25.
			_actor.MoveTo(ref _target,_bodyModule.Body.boundingSphereRadius*_bodyModule.Body.boundingSphereRadius);
		}

		internal void MoveTo(Vector3 position, bool force) {

			// With force, callers can move even under autoCorrect, but a stopped module or a
			// missing actor still makes the call do nothing.
			if ((autoCorrect && ! force) || _static || _actor == null) return;
			_locked=false;
			_target.Set(position.x,position.y, position.z);
			_actor.MoveTo(ref _target,_bodyModule.Body.boundingSphereRadius*_bodyModule.Body.boundingSphereRadius);
		}

		public void MoveTowards(Vector3 direction) {
			// Aims at a point 1000 times the direction away. The direction is not normalized, so
			// (0,0,2) targets a point 2000 units ahead.
			MoveTo (_actor.position + direction*1000f);
		}

		public void LookAt(Vector3 position) {
			_locked=false;
			_actor.LookAt(ref position);
		}
		
		/// <summary>
		/// Move forward the owner of the LocomotionModule.
		/// </summary>
		public void MoveForward() {

			if (_autoCorrect)
				return;
			_locked=false;
			_actor.MoveForward(_bodyModule.Body._sqrBoundingSphereRadius*
			                   (_autoCorrect ? 0f : 1f));
		}

		/// <summary>
		/// Stop only flags the module and the actor; Update then brakes the speed to zero using the
		/// stop factor. Restore clears the flag so the throttle logic runs again.
		/// </summary>
		public void Stop () {
			_static = true;
			_actor.Stop ();
			_stopped.Execute (this);
		}
		public void Restore() {
			_static = false;
			_actor.Restore();
			_restored.Execute (this);
		}

		/// <summary>
		/// Throws when the channel was never bound or the callback is not on it. The channel's
		/// layer and signal stay in place after an unbind.
		/// </summary>
		public void UnbindLogicLayer(LogicLayerChannelEnum channel, Action<LayerEffect> callback) {
			if (_layerEffectChangedSignals.ContainsKey (channel)) {
				if (_layerEffectChangedSignals [channel].HasCallback (callback))
					_layerEffectChangedSignals [channel].Unbind (callback);
				else
					throw new Exception ("This callback is not bound on the channel : " + channel);
			} else {
				throw new Exception ("No events are bound this channel : " + channel);
			}
		} 

		public bool HasLogicLayerBinding (LogicLayerChannelEnum channel, Action<LayerEffect> callback) {
			return _layerEffectChangedSignals.ContainsKey (channel) && 
				_layerEffectChangedSignals [channel].HasCallback (callback);
		}

		/// <summary>
		/// The first binding on a channel looks up its layer at the actor's height and leaves the
		/// effect null, so the next ComputeLogicLayer reports the current effect to the handlers.
		/// </summary>
		public void BindLogicLayer(LogicLayerChannelEnum channel, Action<LayerEffect> callback) {
			if (!_currentLayer.ContainsKey (channel)) {
				_currentLayer [channel] = _owner.environment.FindLayer (channel, _actor.position.y);
				_layerEffectChangedSignals [channel] = new Signal<LayerEffect> ();
				_currentLayerEffect [channel] = null;
			}
			_layerEffectChangedSignals [channel].Bind (callback);
			// Bound only once, even if the constructor already bound it.
			if (!_changed.HasCallback (ComputeLogicLayer))
				_changed.Bind (ComputeLogicLayer);
		}

		public LayerEffect GetCurrentLayerEffect(LogicLayerChannelEnum channel) {
			if (_currentLayerEffect.ContainsKey (channel))
				return _currentLayerEffect[channel];
			else return null;
		}

		/// <summary>
		/// The keys are copied first because the loop writes back into _currentLayer. A layer is
		/// looked up again only when it is missing or the actor's height has left it. Handlers fire
		/// only when no effect is stored yet or the effect id at the actor's position differs from
		/// the stored one.
		/// </summary>
		public void ComputeLogicLayer(Environment environment) {
			List<LogicLayerChannelEnum> channels = new List<LogicLayerChannelEnum> 
				(_currentLayer.Keys);
			foreach (LogicLayerChannelEnum channel in channels) {
				LogicLayer logicLayer = _currentLayer[channel];
				if (logicLayer == null || !logicLayer.Contains (_actor.position.y)) {
					_currentLayer [channel] = _owner.environment.FindLayer (channel, _actor.position.y);
					logicLayer = _currentLayer [channel];
				}
				if (logicLayer != null) {
					byte layerEffectId  = _currentLayer [channel].GetLayerEffectId (_actor.position);

					if (_currentLayerEffect [channel] == null || 
						_currentLayerEffect [channel].effectId != layerEffectId) {
						_currentLayerEffect [channel] = logicLayer.GetLayerEffect (layerEffectId);
						_layerEffectChangedSignals [channel].Execute (_currentLayerEffect [channel]);
					}
				}
			}
		}

		/// <summary>
		/// Finds the first threshold larger than the speed and inserts before it, keeping the list
		/// ascending. With [1, 3] and speed 2 the loop stops at index 1 and the list becomes [1, 2,
		/// 3]; with no larger value the speed is appended. The i-- cancels the loop's final
		/// increment.
		/// </summary>
		private int CreateSpeedEvent (float speed) {
			int i = 0;
			bool added = true;
			for (i = 0;i < _eventSpeed.Count && added;i++)  {
				if (_eventSpeed [i] > speed) {
					added = false;
					i--;
				}
			}
			_eventSpeed.Insert(i,speed);
			_eventSignals.Insert(i,new Signal<LocomotionModule>());
			return i;
		}

		/// <summary>
		/// Handlers on an existing speed share its signal, so the same value is never registered
		/// twice.
		/// </summary>
		public void Bind(float speed, Action<LocomotionModule> handler) {
			int index = _eventSpeed.IndexOf (speed);
			if (index == -1) index = CreateSpeedEvent (speed);
			_eventSignals[index].Bind(handler);
		}

		public bool HasSpeedCallback(float speed, Action<LocomotionModule> handler) {
			int index = _eventSpeed.IndexOf (speed);
			if (index != -1)
				return _eventSignals[index].HasCallback(handler);
			return false;
		}

		public Pace GetPaceInformationFrom(uint paceId) {
			if (_pacesIdToPace.ContainsKey (paceId)) 
				return _pacesIdToPace [paceId];
			return null;
		}

		/// <summary>
		/// Both band edges get a handler that makes this pace current and raises paceIdChanged, but
		/// only when the pace is not already current. Adding an id again replaces its Pace and
		/// binds two more handlers.
		/// </summary>
		public void AddPace(uint paceId, string paceName, float paceMinSpeed, float paceMaxSpeed) {
			_pacesIdToPace [paceId] = new Pace (paceId, paceName, paceMinSpeed, paceMaxSpeed);
			Bind (paceMinSpeed + PACE_DELTA, 
				(LocomotionModule locomotion) => {
					if (_currentPace == null || !_currentPace.Equal(_pacesIdToPace[paceId])) {
						_currentPace = _pacesIdToPace [paceId];
						_paceIdChanged.Execute (_currentPace);
                    }
				});
			Bind (paceMaxSpeed - PACE_DELTA,
				(LocomotionModule locomotion) => {
					if (_currentPace == null || !_currentPace.Equal(_pacesIdToPace[paceId])) {
						_currentPace = _pacesIdToPace [paceId];
						_paceIdChanged.Execute(_currentPace);
					}
				});
		}

		/// <summary>
		/// Disposes the whole signal at each edge speed, which also drops any other handler bound
		/// to that exact speed. Throws for an unknown id.
		/// </summary>
		public void RemovePace(uint paceId) {
			if (_pacesIdToPace.ContainsKey (paceId)) {
				Pace pace = _pacesIdToPace [paceId];
				UnbindAll (pace.minSpeed + PACE_DELTA);
				UnbindAll (pace.maxSpeed - PACE_DELTA);
				_pacesIdToPace.Remove (paceId);
			} else {
				throw new System.Exception("No pace registered with this id : "+paceId);
			}
		}

		/// <summary>
		/// The keys are copied because RemovePace edits the dictionary while they are walked.
		/// </summary>
		public void RemoveAllPaces() {
			List<uint> paceKeys = new List<uint> (_pacesIdToPace.Keys);
			foreach(uint paceId in paceKeys)
				RemovePace (paceId);
		}

		/// <summary>
		/// Expects the speed to be registered. The threshold stays in the list; only its signal is
		/// disposed.
		/// </summary>
		public void UnbindAll(float speed) {
			int index = _eventSpeed.IndexOf(speed);
			_eventSignals[index].Dispose();
		}

		public void Unbind(float speed, Action<LocomotionModule> handler) {
			int index = _eventSpeed.IndexOf(speed);
			if (index == -1) { 
				throw new Exception("No events are bound with the speed : "+speed);
			}
			_eventSignals[index].Unbind(handler);
		}
		
		/// <summary>
		/// Example with thresholds [2, 5] at index 0: reaching 5 fires the signal at 5 and moves to
		/// index 1, and falling back to 5 or below fires it again and returns to index 0. At index
		/// 0, the signal at 2 fires once while the speed is at or below 2, until the speed passes 2
		/// again.
		/// </summary>
		public override void Update (Environment environment)
		{
			// We check if an event is bound to the current speed
			if (_eventSpeed.Count > 0) {
				if (_currentEventIndex <= _eventSpeed.Count - 2 &&  
				    _engine.speed >= _eventSpeed[_currentEventIndex+1]) {
					if (!_silenceSpeedEvents) 
						_eventSignals[_currentEventIndex+1].Execute(this);
					_currentEventIndex++;
					_locked=false;
				}else if(_currentEventIndex != 0 && 
				         _engine.speed <= _eventSpeed[_currentEventIndex]) {
					if (!_silenceSpeedEvents) 
						_eventSignals[_currentEventIndex].Execute(this);
					_currentEventIndex--;
					_locked=false;
				}else if (_currentEventIndex == 0 &&
				          _engine.speed <= _eventSpeed[0] &&
				          !_locked) {
					if (!_silenceSpeedEvents) 
						_eventSignals[0].Execute(this);
					_locked = true;
				}else if (_currentEventIndex == 0 && _engine.speed > _eventSpeed[0])
					_locked = false;
			}
			
			// While moving, _time advances or retreats, scaled by the fuzzy factor. Speed is the
			// acceleration curve at _time over full-speed time, times the maximum speed. Epsilon
			// keeps the division defined when the full-speed time is zero.
			if (!_static) {
				float factor = UpdateFuzzyError ();
				if(_engine.throttle) {
					_time = Mathf.Min(_time+environment.fixedDeltaTime*
					                  _engine.accelerationFactor*factor,_engine.fullSpeedTime);
					
					_engine.speed = _engine.acceleration.Evaluate(_time/(_engine.fullSpeedTime + Mathf.Epsilon))
						*_engine.maxSpeed;
					// Overshooting the target turns the throttle off and undershooting turns it
					// back on, so the speed settles around the target.
					if (_engine.speed >= _engine.targetSpeed) {
						_lastDeltaSpeed = _engine.speed - _engine.targetSpeed;
						TargetSpeedChangedHandler(_engine.targetSpeed);
					}
				} else {
					_time = Mathf.Max (_time-environment.fixedDeltaTime*
					                   _engine.deccelerationFactor*factor,0f);
					
					_engine.speed = _engine.acceleration.Evaluate(_time/(_engine.fullSpeedTime + Mathf.Epsilon))
						*_engine.maxSpeed;

					
					if (_engine.speed < _engine.targetSpeed) {
						_lastDeltaSpeed = _engine.targetSpeed - _engine.speed;
						TargetSpeedChangedHandler(_engine.targetSpeed);
					}
				}
				_lastError = _error;
			}
			else {
				// While stopped, braking uses stopFactor without the fuzzy factor, and the speed
				// is forced to exactly zero once _time reaches zero.
				if (_engine.speed > 0f) {
					// We know how much time it takes to stop so we can compute it again bz inverting the stop rate
					_time = Mathf.Max (_time-environment.fixedDeltaTime*
					                   _engine.stopFactor,0f);
					_engine.speed = _engine.acceleration.Evaluate(_time/_engine.fullSpeedTime)
						*_engine.maxSpeed;
					if (_time <= 0f)
						_engine.speed = 0f;
				}
			}
			// The actor moves after the speed update, so the sync check below sees its new pose.
			_actor.Update(environment.fps, environment.fixedDeltaTime);
			// Updating AI Thread if needed
			UpdateAiThreadIfNeeded (environment);
		}

		/// <summary>
		/// With a rigid body, the physics position replaces the actor's position before the actor
		/// starts its frame.
		/// </summary>
		public void UpdateStarted (Environment environment) {
			if (_rigidBody)
				_actor.position = _rigidBody.position;
			_actor.StartUpdate();
		}

		/// <summary>
		/// An error below maxSpeed/fps counts as zero: a maximum speed of 6 at 60 fps ignores
		/// differences up to 0.1. The factor is 1 when the error and its change have the same sign
		/// (last error 2, error 1.5), 0.1 when both are zero, and 0.3 otherwise (last error 1,
		/// error 1.5).
		/// </summary>
		private float UpdateFuzzyError() {
			float factor = 1f;
			_error = _engine.targetSpeed - _engine.speed;
			
			// Camouflage the error if the difference is small enough; this feature should be used 
			// only for NPC that control the LocomotionModule
			if (Mathf.Abs(_error) <= _engine.maxSpeed  / _owner.environment.fps)
				_error = 0f;
			
			float derivedError = _lastError - _error;
			if ((_error < 0 && derivedError < 0) || (_error > 0 && derivedError > 0))
				factor = 1f;
			else if (_error == 0 && derivedError == 0)
				factor = 0.1f;
			else 
				factor = 0.3f;

			return factor;
		}

		/// <summary>
		/// Syncs when the actor has moved farther than the sync distance, or when the quaternion
		/// dot with the last pushed rotation drops below one minus the rotation tolerance. With a
		/// sync distance of 0.5, a 0.6 move gives 0.36 &gt; 0.25. After the push it raises changed,
		/// which may recompute logic layers, then moved.
		/// </summary>
		private void UpdateAiThreadIfNeeded(Environment environment) {
			if (Vector3.SqrMagnitude(_lastPosition - _actor.position) > _syncDeltaPositionSqr ||
			    Quaternion.Dot(_lastRotation,_actor.orientation) < 1f - _engine.syncDeltaRotation) {
				_owner.environment.Proxy.TryUpdateAgent(_owner, _actor.position, _actor.orientation);
				_lastPosition.Set(_actor.position.x,_actor.position.y,_actor.position.z);
				_lastRotation.Set(_actor.orientation.x,_actor.orientation.y,
				                  _actor.orientation.z,_actor.orientation.w);
				_changed.Execute(environment);
				_moved.Execute(this);
			}
		}

		/// <summary>
		/// Zeroes the rigid body's velocity so it does not drift while the environment is paused.
		/// </summary>
		private void EnvironmentPausedHandler(Environment environment) {
			if (_engine.updateRigidBody)
				_owner.actor.rigidBody.velocity = Vector3.zero;
		}

		/// <summary>
		/// Unbinds the frame handlers only if Update is bound; Resume binds them again when the
		/// owner still has an environment.
		/// </summary>
		public override void Pause() {
			if (_owner.environment.updated.HasCallback(Update)) {
				_owner.environment.updated.Unbind(Update);
				_owner.environment.updateStarted.Unbind(UpdateStarted);
			}
			if (engine.forceMapActorTransform) 
				_owner.environment.frameUpdated.Unbind(MapActorTransformHandler);
		}
		public override void Resume() {
			if (_owner != null && _owner.environment != null) {
				_owner.environment.updated.Bind(Update);
				_owner.environment.updateStarted.Bind(UpdateStarted);
				if (engine.forceMapActorTransform) 
					_owner.environment.frameUpdated.Bind(MapActorTransformHandler);
			}
		}
		/// <summary>
		/// Handlers are unbound and signals disposed before the references are cleared, since those
		/// steps still use _owner and _actor.
		/// </summary>
		public override void Reset() {
			if (_owner != null && _owner.environment.updated.HasCallback(Update)) {
				_owner.environment.updated.Unbind(Update);
				_owner.environment.updateStarted.Unbind(UpdateStarted);
			}
			if (_owner.moduleAdded.HasCallback(OwnerModuleAddedHandler))
				_owner.moduleAdded.Unbind(OwnerModuleAddedHandler);
			if (engine.forceMapActorTransform) 
				_owner.environment.frameUpdated.Unbind(MapActorTransformHandler);
			foreach (Signal<LocomotionModule> signal in _eventSignals)
				signal.Dispose();

			foreach (Signal<LayerEffect> signalLayer in _layerEffectChangedSignals.Values)
				signalLayer.Dispose();
			if (_owner.environment.paused.HasCallback(EnvironmentPausedHandler))
				_owner.environment.paused.Unbind(EnvironmentPausedHandler);
			if (_actor != null && _actor.destinationReached.HasCallback(ActorDestinationReachedHandler))
				_actor.destinationReached.Unbind(ActorDestinationReachedHandler);
			_changed.Dispose();
			_moved.Dispose();
			_stopped.Dispose();
			_restored.Dispose();

			_owner = null;
			_bodyModule = null;
			_actor = null;
		}

		public override System.Type Type () {
			return typeof(Fentanor.AI.Core.Msa.Module.LocomotionModule);
		}
	}
}
