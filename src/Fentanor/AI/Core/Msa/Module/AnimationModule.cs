using System.Collections.Generic;
using UnityEngine;
using Fentanor;
using Fentanor.Type;
using Signal;

namespace Fentanor.AI.Core.Msa.Module
{
	public class AnimationModule : AbstractModule {
		#region Attributes

		/// <summary>
		/// Gets the last trigger that was activated.
		/// </summary>
		/// <value>The last trigger.</value>
		public string lastTrigger {
			get { return _lastTrigger; }
		}

		/// <summary>
		/// Gets the signal emited when an in-place animation starts.
		/// Refer to the documentation on how to signal in-place animations on your animator.
		/// </summary>
		/// <value>The in place animation started.</value>
		public Signal<int> inPlaceAnimationStarted {
			get { return _inPlaceAnimationStarted; }
		}

		/// <summary>
		/// Gets the signal emited when an in-place animation ends.
		/// Refer to the documentation on how to signal in-place animations on your animator.
		/// </summary>
		/// <value>The in place animation ended.</value>
		public Signal<int> inPlaceAnimationEnded {
			get { return _inPlaceAnimationEnded; }
		}

		/// <summary>
		/// Gets the animator state changed signal.
		/// </summary>
		/// <value>The animator state changed.</value>
		public Signal<Tuple<Animator, int>> animatorStateChanged {
			get { return _animatorStateChanged; }
		}

		/// <summary>
		/// Gets the animation collection.
		/// </summary>
		/// <value>The animation collection.</value>
		public AnimationCollection animationCollection {
			get { return _animations; }
		}

		/// <summary>
		/// Sets the animation speed.
		/// </summary>
		/// <value>The animation speed.</value>
		public float animationSpeed {
			set {
				foreach (var animator in _animations.animators)
					animator.speed = value;
			}
		}

		private BodyModule _body = null;
		private LocomotionModule _locomotion = null;
		private AnimationCollection _animations = null;
		private Signal<Environment> _updatedSignal = null;
		private Dictionary<string, bool> _locked = new Dictionary<string, bool>();

        private List<List<AnimatorStateInfo>> _currentStates = new List<List<AnimatorStateInfo>>();
        private bool _listenStateChanged = false;
        private Signal<Tuple<Animator, int>> _animatorStateChanged = new Signal<Tuple<Animator, int>>();

        private Dictionary<int, Signal<Tuple<Animator, int>>> _animatorNameToStateChanged = new Dictionary<int, Signal<Tuple<Animator, int>>>();
        private Dictionary<int, Signal<Tuple<Animator, int>>> _animatorNameToStateEnd = new Dictionary<int, Signal<Tuple<Animator, int>>>();

        private List<Dictionary<int, ClipInformation>> _stateToClipInformation = new List<Dictionary<int, ClipInformation>>();

        private Dictionary<int, Vector3> _animationHashToPositionOffset = new Dictionary<int, Vector3>();
        private Dictionary<int, Quaternion> _animationHashToRotationOffset = new Dictionary<int, Quaternion>();
        private Dictionary<int, string> _animationHashToTrigger = new Dictionary<int, string>();

        private Signal<int> _inPlaceAnimationStarted = new Signal<int>();
		private Signal<int> _inPlaceAnimationEnded = new Signal<int>();
        private int _currentNonInPlaceAnimation = -1;

		private Dictionary<float, LocomotionStep> _speedToLocomotionStep = new Dictionary<float, LocomotionStep>();

		/// <summary>
		/// Gets the last trigger that was activated.
		/// </summary>
		internal string _lastTrigger = string.Empty;
		internal string _triggerCandidate = string.Empty;

		private Environment _currentEnvironment = null;
		private bool _environmentPaused = false;

		private bool _toPause = false;
		private bool _toResume = false;
		private int _skippedFrame = 0;
		private bool _restoreNextUpdate = false;

		private ActivationModule _activation = null;

		private bool _locomotionBound = false;
		#endregion

		#region Abstract Module Implementation
		/// <summary>
		/// Initializes a new instance of the <see cref="AnimationModule"/> class.
		/// </summary>
		/// <param name="animations">Animations.</param>
		public AnimationModule( AnimationCollection animations ) {

            // Read once here; Initialize binds Update from this copy.
            _listenStateChanged = animations.listenChangedStates;

            _animations = animations;
			// One state list per animator; the lists are filled by ComputeStates during
			// Initialize.
			foreach (var animator in _animations.animators)
				_currentStates.Add(new List<AnimatorStateInfo>());
		}

		/// <summary>
		/// Sets a value indicating whether to listen new states.
		/// </summary>
		/// <value><c>true</c> if listen states; otherwise, <c>false</c>.</value>
		public bool listenStateChanged {
			set {
				// Binding only on a false-to-true change keeps Update from being bound twice;
				// setting this before Initialize dereferences a null updated signal.
				if (!_listenStateChanged && value) {
					_listenStateChanged = true;
					_updatedSignal.Bind(Update);
				} else if (_listenStateChanged && !value) {
					_listenStateChanged = false;
					_updatedSignal.Unbind(Update);
				}
			}
			get { return _listenStateChanged; }
		}

		/// <summary>
		/// Gets the animator identifier.
		/// </summary>
		/// <returns>The animator identifier.</returns>
		/// <param name="animator">
		/// A Unity Animator component.
		/// </param>
		public int GetAnimatorId(Animator animator) {
			return _animations.animators.IndexOf(animator);
		}

		/// <summary>
		/// Adds an animator
		/// </summary>
		/// <param name="animator">Animator.</param>
		public void AddAnimator(Animator animator) {
			_animations.animators.Add(animator);
			_currentStates.Add(new List<AnimatorStateInfo>());
			// Rebuilds every animator's state list and the clip maps, not only the new one's.
			ComputeStates();
		}

		/// <summary>
		/// Removes an animator.
		/// </summary>
		/// <param name="animator">Animator.</param>
		public void RemoveAnimator(Animator animator) {
			int animatorId = _animations.animators.IndexOf(animator);

			if (animatorId == -1) {
				throw new System.Exception("This animator is not registered.");
			}
			
			_animations.animators.RemoveAt(animatorId);
			// The state list is removed by the same index so both lists stay aligned; the
			// animator's clip information leaves the collection and the clip maps are rebuilt.
			_currentStates.RemoveAt(animatorId);
			if (animatorId < _animations.numStatesPerAnimators.Count) {
				int first = animatorId == 0 ? 0 : _animations.numStatesPerAnimators[animatorId - 1];
				int count = _animations.numStatesPerAnimators[animatorId] - first;
				_animations.stateToClipInformation.RemoveRange(first, count);
				_animations.numStatesPerAnimators.RemoveAt(animatorId);
				for (int i = animatorId; i < _animations.numStatesPerAnimators.Count; ++i)
					_animations.numStatesPerAnimators[i] -= count;
				ComputeStates();
			}
		}

		/// <summary>
		/// Initialize the object at the environment creation.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize( Environment environment ) {

			_updatedSignal = environment.updated;
            _currentEnvironment = environment;

            environment.paused.Bind(EnvironmentPaused);
            environment.resumed.Bind(EnvironmentResumed);

            if (_listenStateChanged)
                _updatedSignal.Bind(Update);

            _body = _owner.GetModule<BodyModule>();
			_locomotion = _owner.GetModule<LocomotionModule>();
			_activation = _owner.GetModule<ActivationModule>();

			// Missing sibling modules are picked up as they are added; the handler unbinds itself
			// once all three are present.
			if (_body == null || _locomotion == null || _activation == null)
				_owner.moduleAdded.Bind(ModuleAddedHandler);

			// The flag keeps steps and update keys from being bound twice if locomotion becomes
			// available both here and through the handler.
			if (_locomotion != null && !_locomotionBound)
				BindLocomotionSteps();

			ComputeStates();

			//Enable the animator components and disable the culling
            for (int i=0;i<_animations.animators.Count;i++)
            {
                // Animators are forced on and set to AlwaysAnimate so state queries stay valid off
                // screen.
                _animations.animators[i].enabled = true;
                _animations.animators[i].cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}

			// One shared clip, chosen at random, is started on every animator at a random
			// normalized time, so agents do not all play in step.
			if (_animations.stateToClipInformation.Count > 0 && _animations.randomize) {
				ClipInformation theChosenOne = _animations.stateToClipInformation[UnityEngine.Random.Range(0,_animations.stateToClipInformation.Count)];
				for ( int i = 0 ; i < _animations.animators.Count ; ++ i) {
	                // Layer -1 lets the animator pick the first layer that holds the state.
	                _animations.animators[i].Play(Animator.StringToHash(theChosenOne.name),-1,UnityEngine.Random.Range(0f,1f));
	            }
			} else if (_animations.randomize) {
				for ( int i = 0 ; i < _animations.animators.Count ; ++i) {
	                // Without clip information, each layer restarts its current state at a random
	                // time; the state is addressed by its full path hash.
	                for ( int j = 0 ; j < _currentStates[i].Count ; ++j)
	                    _animations.animators[i].Play(_currentStates[i][j].fullPathHash, j, UnityEngine.Random.Range(0f,1f));
	            }
			}
		}

		void ModuleAddedHandler (Tuple<Agent, IModule> t)
		{
			if (t.v1 is LocomotionModule)
				_locomotion = t.v1 as LocomotionModule;
			else if (t.v1 is BodyModule)
				_body = t.v1 as BodyModule;
			else if (t.v1 is ActivationModule)
				_activation = t.v1 as ActivationModule;

			if (_body != null && _locomotion != null && _activation != null) {
				_owner.moduleAdded.Unbind(ModuleAddedHandler);
			}

			if (_locomotion != null && !_locomotionBound)
				BindLocomotionSteps();
		}

		private void BindLocomotionSteps() {
			_locomotionBound = true;

			//If the agent has the locomotion module, then bind the animation and the locomotion module.
			foreach (var step in _animations.steps)
				BindTriggerOnSpeed(step);

			if (_animations.bindSpeed)
				_updatedSignal.Bind(UpdateSpeedKey);

			if (_animations.bindPace)
				_updatedSignal.Bind(UpdatePaceKey);

			if (_animations.bindAngle)
				_updatedSignal.Bind(UpdateAngleKey);
		}

		private void UpdateAngleKey(Environment environment) {
			// Only the first animator's enabled flag is checked, so a paused agent skips the
			// write; this throws if the collection has no animators.
			if (_animations.animators[0].enabled)
				SetFloat(_animations.angleKey, _locomotion.engine.angle);
		}

		private void UpdateSpeedKey(Environment environment) {
			if (_animations.animators[0].enabled)
				SetFloat(_animations.speedKey, _locomotion.engine.speed);
		}

		private void UpdatePaceKey(Environment environment) {
			// The pace id is nullable; no value is written until locomotion has one.
			if (_locomotion.currentPaceId != null && _animations.animators[0].enabled)
				SetInteger(_animations.paceKey, (int) _locomotion.currentPaceId.paceId);
		}

		private void ComputeStates( ) {

			// The offset runs across all animators: numStatesPerAnimators holds cumulative end
			// indices into the flat list, e.g. [3, 5] gives animator 0 entries 0 to 2 and animator
			// 1 entries 3 to 4.
			int stateOffsetId = 0;

            // Find all states in the animation controllers
            for ( int i = 0; i < _animations.animators.Count ; ++ i) {

                Animator animator = _animations.animators[i];
				// Snapshot of each layer's current state, compared against in Update to detect
				// changes.
				_currentStates[i] = new List<AnimatorStateInfo>();

                for ( int j = 0; j < animator.layerCount ; ++j ) // Get the state in each layers
                    _currentStates[i].Add(animator.GetCurrentAnimatorStateInfo(j));
            }

            // Find all states associated to custom clip information
			_stateToClipInformation.Clear();
			for (int i = 0 ; i < _animations.numStatesPerAnimators.Count; ++i) {
				_stateToClipInformation.Add(new Dictionary<int, ClipInformation>());

				while(stateOffsetId < _animations.numStatesPerAnimators[i]) {

					ClipInformation clipInformation = _animations.stateToClipInformation[stateOffsetId];
	                // Dictionary.Add throws on a repeated state name within one animator.
	                _stateToClipInformation[i].Add(Animator.StringToHash(clipInformation.name), clipInformation);
	                stateOffsetId ++;

					clipInformation.animator = _animations.animators[i];
				}
			}
        }

        /// <summary>
        /// Gets the clips information associated with a state name.
        /// </summary>
        /// <returns>The clips information.</returns>
        /// <param name="stateName">State name.</param>
        public List<ClipInformation> GetClipsInformation( string stateName ) {
        	List<ClipInformation> clipInformations = new List<ClipInformation>();

        	int stateHash = Animator.StringToHash(stateName);

        	for (int i = 0 ; i < _animations.animators.Count ; ++i) {
        		// Animators with no entry for the state are skipped, so the result can be shorter
        		// than the animator count or empty.
        		if (i < _stateToClipInformation.Count && _stateToClipInformation[i].ContainsKey(stateHash))
        			clipInformations.Add(_stateToClipInformation[i][stateHash]);
        	}

        	return clipInformations;
        }

        /// <summary>
        /// Gets the clip information associated with a state name.
        /// </summary>
        /// <returns>The clip information.</returns>
        /// <param name="animatorId">The animator identity.</param>
        /// <param name="stateName">The state name.</param>
        public ClipInformation GetClipInformation(int animatorId, string stateName) {
            int stateHash = Animator.StringToHash(stateName);

			if (_stateToClipInformation[animatorId].ContainsKey(stateHash))
				return _stateToClipInformation[animatorId][stateHash];
			else {
				throw new UnityException("This state name does not exist.");
			}
        }

        /// <summary>
        /// Locks the trigger.
        /// </summary>
        /// <param name="triggerName">Trigger name.</param>
		public void LockTrigger(string triggerName) {
			// Locks are kept per parameter name and block the Trigger and Set calls below for that
			// name.
			_locked[triggerName] = true;
		}

		/// <summary>
		/// Unlocks the trigger right now.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		public void UnlockTrigger(string triggerName) {
			_locked[triggerName] = false;
		}

		/// <summary>
		/// Triggers an animation.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		public void Trigger(string triggerName) {

			if (IsLocked(triggerName))
				return;

			for (int i=0;i<_animations.animators.Count;++i)
				_animations.animators[i].SetTrigger(triggerName);
		}

		/// <summary>
		/// Triggers an animation for a specific animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="animatorId">Animator identifier.</param>
		public void Trigger(string triggerName, int animatorId) {

			if (IsLocked(triggerName))
				return;

			_animations.animators[animatorId].SetTrigger(triggerName);
		}

		/// <summary>
		/// Sets the value of a float in the animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="value">Value.</param>
		public void SetFloat(string triggerName, float value) {

			if (IsLocked(triggerName))
				return;

			for (int i=0;i<_animations.animators.Count;++i)
				_animations.animators[i].SetFloat(triggerName, value);
		}

		/// <summary>
		/// Sets the value of a float for a specific animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="value">Value.</param>
		/// <param name="animatorId">Animator identifier.</param>
		public void SetFloat(string triggerName, float value, int animatorId) {

			if (IsLocked(triggerName))
				return;
			
			_animations.animators[animatorId].SetFloat(triggerName, value);
		}

		/// <summary>
		/// Sets the value of an integer in the animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="value">Value.</param>
		public void SetInteger(string triggerName, int value) {

			if (IsLocked(triggerName))
				return;
			
			for (int i=0;i<_animations.animators.Count;++i)
				_animations.animators[i].SetInteger(triggerName, value);
		}

		/// <summary>
		/// Sets the value of an integer for a specific animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="value">Value.</param>
		/// <param name="animatorId">Animator identifier.</param>
		public void SetInteger(string triggerName, int value, int animatorId) {

			if (IsLocked(triggerName))
				return;
			
			_animations.animators[animatorId].SetInteger(triggerName, value);
		}

		/// <summary>
		/// Sets the value of a boolean in the animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="value">Value.</param>
		public void SetBool(string triggerName, bool value) {

			if (IsLocked(triggerName))
				return;
			
			for (int i=0;i<_animations.animators.Count;++i)
				_animations.animators[i].SetBool(triggerName, value);
		}

		/// <summary>
		/// Sets the value of a boolean for a specific animator.
		/// </summary>
		/// <param name="triggerName">Trigger name.</param>
		/// <param name="value">Value.</param>
		/// <param name="animatorId">Animator identifier.</param>
		public void SetBool(string triggerName, bool value, int animatorId) {

			if (IsLocked(triggerName))
				return;
			
			_animations.animators[animatorId].SetBool(triggerName, value);
		}

		/// <summary>
		/// Retruns true if the trigger was locked.
		/// </summary>
		/// <returns><c>true</c> if is locked the specified triggerName; otherwise, <c>false</c>.</returns>
		/// <param name="triggerName">Trigger name.</param>
		public bool IsLocked(string triggerName) {

			// Querying a name records it as unlocked, so the dictionary grows with every name ever
			// used.
			if (!_locked.ContainsKey(triggerName))
				_locked[triggerName] = false;

			return _locked[triggerName];
		}

		/// <summary>
		/// Binds a callback to a state when it starts.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="callback">Callback.</param>
		public void BindAnimationChanged(string animationName, System.Action<Tuple<Animator, int>> callback) {

			// The key is the animator hash of the name, so it must match a state's full path hash
			// as compared in Update.
			if (!_animatorNameToStateChanged.ContainsKey(Animator.StringToHash(animationName)))
				_animatorNameToStateChanged[Animator.StringToHash(animationName)] = new Signal<Tuple<Animator, int>>();

			_animatorNameToStateChanged[Animator.StringToHash(animationName)].Bind(callback);
		}

		/// <summary>
		/// Returns true if the callback is already bounded to that state.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="callback">Callback.</param>
		public bool HasAnimationChanged(string animationName, System.Action<Tuple<Animator, int>> callback) {

			if (_animatorNameToStateChanged.ContainsKey(Animator.StringToHash(animationName)))
				return _animatorNameToStateChanged[Animator.StringToHash(animationName)].HasCallback(callback);
			else
				return false;
		}

		/// <summary>
		/// Unbinds the callback from the state.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="callback">Callback.</param>
		public void UnbindAnimationChanged(string animationName, System.Action<Tuple<Animator, int>> callback) {
			// An unknown name gets an empty signal first, so the throw below still happens but the
			// entry remains.
			if (!_animatorNameToStateChanged.ContainsKey(Animator.StringToHash(animationName)))
				_animatorNameToStateChanged[Animator.StringToHash(animationName)] = new Signal<Tuple<Animator, int>>();

			if (_animatorNameToStateChanged[Animator.StringToHash(animationName)].HasCallback(callback)) {
				_animatorNameToStateChanged[Animator.StringToHash(animationName)].Unbind(callback);
			} else {
				throw new UnityException("This callback does not exist on animation: " + animationName);
			}
		}

		/// <summary>
		/// Binds a callback to the state when it ends.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="callback">Callback.</param>
		public void BindAnimationEnded(string animationName, System.Action<Tuple<Animator, int>> callback) {
			if (!_animatorNameToStateEnd.ContainsKey(Animator.StringToHash(animationName)))
				_animatorNameToStateEnd[Animator.StringToHash(animationName)] = new Signal<Tuple<Animator, int>>();
			
			_animatorNameToStateEnd[Animator.StringToHash(animationName)].Bind(callback);
		}

		/// <summary>
		/// Returns true if the callback is already bounded to the state ending.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="callback">Callback.</param>
		public bool HasAnimationEnded(string animationName, System.Action<Tuple<Animator, int>> callback) {

			if (_animatorNameToStateEnd.ContainsKey(Animator.StringToHash(animationName)))
				return _animatorNameToStateEnd[Animator.StringToHash(animationName)].HasCallback(callback);
			else
				return false;
		}

		/// <summary>
		/// Unbinds the callback from the state ending.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="callback">Callback.</param>
		public void UnbindAnimationEnded(string animationName, System.Action<Tuple<Animator, int>> callback) {
			if (!_animatorNameToStateEnd.ContainsKey(Animator.StringToHash(animationName)))
				_animatorNameToStateEnd[Animator.StringToHash(animationName)] = new Signal<Tuple<Animator, int>>();
			
			if (_animatorNameToStateEnd[Animator.StringToHash(animationName)].HasCallback(callback)) {
				_animatorNameToStateEnd[Animator.StringToHash(animationName)].Unbind(callback);
			} else {
				throw new UnityException("This callback does not exist on animation: " + animationName);
			}
		}

		/// <summary>
		/// Registers a non-in-place animation once and for all.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="positionOffset">Position offset.</param>
		/// <param name="rotationOffset">Rotation offset.</param>
		/// <param name="lockName">Lock name.</param>
		public void RegisterNonInPlaceAnimation(string animationName, Vector3 positionOffset, Quaternion rotationOffset, string lockName) {
			int animationHash = Animator.StringToHash(animationName);
			// Registering again overwrites all three entries for that hash.
			_animationHashToPositionOffset[animationHash] = positionOffset;
			_animationHashToRotationOffset[animationHash] = rotationOffset;
			_animationHashToTrigger[animationHash] = lockName;
		}

		/// <summary>
		/// Sets the non in place animation position change.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="positionOffset">Position offset.</param>
		public void SetNonInPlaceAnimation(string animationName, Vector3 positionOffset) {
			int animationHash = Animator.StringToHash(animationName);
			SetNonInPlaceAnimation(animationHash, positionOffset);
		}

		/// <summary>
		/// Sets the non in place animation position change.
		/// </summary>
		/// <param name="animationHash">Animation hash.</param>
		/// <param name="positionOffset">Position offset.</param>
		public void SetNonInPlaceAnimation(int animationHash, Vector3 positionOffset) {
			// Only the position is stored; without an earlier registration, reaching this state
			// throws on the missing lock name.
			_animationHashToPositionOffset[animationHash] = positionOffset;
		}

		/// <summary>
		/// Sets the non in place animation rotation change.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <param name="rotationOffset">Rotation offset.</param>
		public void SetNonInPlaceAnimation(string animationName, Quaternion rotationOffset) {
			int animationHash = Animator.StringToHash(animationName);
			_animationHashToRotationOffset[animationHash] = rotationOffset;
		}

		private void NonInPlaceAnimationStarted( AnimatorStateInfo state ) {

			// The timer runs the state length plus 0.1 seconds, e.g. a 1.2 s clip ends at 1.3 s,
			// so the offset is applied after the clip has finished.
			Timer timer = new Timer(state.length + 0.1f, false, _owner.environment as Environment);

			// The lookup throws KeyNotFoundException unless a lock name was registered for this
			// hash, which SetNonInPlaceAnimation alone does not do.
			if (_locked.ContainsKey(_animationHashToTrigger[state.fullPathHash]) && _locked[_animationHashToTrigger[state.fullPathHash]])
				return;
			
			// The lock stops further SetBool calls on this name while the animation plays; it is
			// lifted when the timer stops.
			LockTrigger(_animationHashToTrigger[state.fullPathHash]);

			timer.stopped.Bind(TimerStoppedHandler);
			// Only one hash is kept, so a second non-in-place animation started before the first
			// timer stops makes both timers apply the second offset.
			_currentNonInPlaceAnimation = state.fullPathHash;
			timer.Start();

			_inPlaceAnimationStarted.Execute(state.fullPathHash);
		}

		private void TimerStoppedHandler( Timer timer ) {

			int animationHash = _currentNonInPlaceAnimation;
			_inPlaceAnimationEnded.Execute(animationHash);

			Transform actorObject = _locomotion.Actor.gameObject.transform;

			// The position offset is in the actor's local frame and is rotated by the orientation
			// before the rotation offset is applied; swapping these two lines changes where the
			// actor lands.
			actorObject.position += actorObject.rotation * _animationHashToPositionOffset[animationHash];
			actorObject.rotation *= _animationHashToRotationOffset[animationHash];

			// The locomotion actor state is copied from the transform so both agree once the
			// animation has moved the character.
			_locomotion.Actor.position = actorObject.position;
			_locomotion.Actor.orientation = actorObject.rotation;

			UnlockTrigger(_animationHashToTrigger[animationHash]);
            // The lock is removed first; otherwise the SetBool that clears the flag would be
            // ignored by IsLocked.
            SetBool(_animationHashToTrigger[animationHash], false);
		}

		/// <summary>
		/// Binds an animation trigger on a locomotion speed.
		/// </summary>
		/// <param name="locomotionStep">Locomotion step.</param>
		public void BindTriggerOnSpeed(LocomotionStep locomotionStep) {

			locomotionStep.SetAnimationModule(this);
			// Steps are keyed by bottom speed, so two steps sharing one bottom speed replace each
			// other here and in UnbindTriggerOnSpeed.
			_speedToLocomotionStep[locomotionStep.bottomSpeed] = locomotionStep;

			if (_animations.steps.IndexOf(locomotionStep) == -1) 
				_animations.steps.Add(locomotionStep);

			// The step fires on crossing either bound of its speed band.
			_locomotion.Bind(locomotionStep.bottomSpeed, locomotionStep.Trigger);
			_locomotion.Bind(locomotionStep.topSpeed, locomotionStep.Trigger);
		}

		/// <summary>
		/// Locks the trigger on speed.
		/// </summary>
		public void LockTriggerOnSpeed() {
			LocomotionStep.Lock();
		}

		/// <summary>
		/// Unlocks the trigger on speed.
		/// </summary>
		public void UnlockTriggerOnSpeed() {
			LocomotionStep.UnLock();
		}

		/// <summary>
		/// Unbinds the trigger on speed.
		/// </summary>
		/// <param name="bottomSpeed">Bottom speed.</param>
		public void UnbindTriggerOnSpeed(float bottomSpeed) {
			// Throws KeyNotFoundException if no step was bound at this bottom speed.
			_animations.steps.Remove(_speedToLocomotionStep[bottomSpeed]);
			_locomotion.Unbind(bottomSpeed, _speedToLocomotionStep[bottomSpeed].Trigger);
			_locomotion.Unbind(_speedToLocomotionStep[bottomSpeed].topSpeed, _speedToLocomotionStep[bottomSpeed].Trigger);
			_speedToLocomotionStep.Remove(bottomSpeed);
		}

		/// <summary>
		/// The update call from the environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
        public override void Update( Environment environment ) {

            for ( int i = 0; i < _animations.animators.Count; ++i ) {

                Animator animator = _animations.animators[i];

				for ( int j = 0; j < animator.layerCount; ++j ) { // Get the state in each layers

                    // Entries are indexed by animator then layer; the lists are filled by
                    // ComputeStates, so an animator added without a recompute, or whose layer
                    // count grew, would index past the end here.
                    AnimatorStateInfo old = _currentStates[i][j];
                    AnimatorStateInfo newOne = animator.GetCurrentAnimatorStateInfo(j);
                  
					// Only a change of full path hash counts as a new state; re-entering the same
					// state from itself goes unnoticed.
					if (old.fullPathHash != newOne.fullPathHash) {
        
						_currentStates[i][j] = newOne; // Update current state

						// Order per change: the start callbacks of the new state, then the
						// non-in-place handling, then the end callbacks of the old state, then the
						// general signal.
						if (_animatorNameToStateChanged.ContainsKey(newOne.fullPathHash))
							_animatorNameToStateChanged[newOne.fullPathHash].Execute(new Tuple<Animator, int>(animator, j));

                        if (_animationHashToPositionOffset.ContainsKey(newOne.fullPathHash))
                            NonInPlaceAnimationStarted(newOne);

                        if (_animatorNameToStateEnd.ContainsKey(old.fullPathHash))
                            _animatorNameToStateEnd[old.fullPathHash].Execute(new Tuple<Animator, int>(animator, j));
                        
						_animatorStateChanged.Execute(new Tuple<Animator, int>(animator, j));
                    }
                }
            }
			// The candidate set by the locomotion steps is published once per update, so
			// lastTrigger lags the step that fired by up to one update.
			_lastTrigger = _triggerCandidate;

			// Set on resume when state listening is on, so animators come back only on the update
			// after the resume rather than inside the resume handler.
			if (_restoreNextUpdate) {
				for (int i=0; i < _animations.animators.Count; ++i)
	                _animations.animators[i].enabled = true;

				_restoreNextUpdate = false;
			}
		}

		private void ForceNextFrameUpdate( Environment environment ) {
			// Counts down five updates after Pause or Resume before acting; the post-decrement
			// means the body runs on the sixth call.
			if (_skippedFrame-- > 0)
				return;

			if (_toPause) {
				for (int i = 0; i < _animations.animators.Count; ++i)
					_animations.animators[i].enabled = false;
			}

			if (_toResume) {
				for (int i = 0; i < _animations.animators.Count; ++i)
					_animations.animators[i].enabled = true;
			}
			
			_toPause = false;
			_toResume = false;

			// Culling set to AlwaysAnimate in Initialize is relaxed here after the first pause or
			// resume.
			for ( int i = 0 ; i < _animations.animators.Count ; ++i)
                _animations.animators[i].cullingMode = AnimatorCullingMode.CullUpdateTransforms;

			if (_updatedSignal.HasCallback(ForceNextFrameUpdate))
				_updatedSignal.Unbind(ForceNextFrameUpdate);
		}

		private void EnvironmentPaused( Environment environment ) {

			if (_environmentPaused)
				return;

			_environmentPaused = true;

			// Disables animators without waiting for the skipped-frame countdown that Pause uses.
			for ( int i = 0, j=_animations.animators.Count; i < j;++i)
                _animations.animators[i].enabled = false;
            
			// Cancels a restore still pending from an earlier resume, so a quick pause after
			// resume keeps animators off.
			_restoreNextUpdate = false;
		}

		private void EnvironmentResumed( Environment environment ) {

			if (!_environmentPaused)
				return;

			_environmentPaused = false;

			// Reads the collection's flag rather than the listenStateChanged property, so toggling
			// the property later does not change this choice.
			if (_animations.listenChangedStates)
				_restoreNextUpdate = true;
			else {
				// With no activation module yet, animators are re-enabled unconditionally.
				if (_activation == null || _activation.active) {
					for ( int i = 0, j=_animations.animators.Count; i < j;++i)
		                _animations.animators[i].enabled = true;
				}
			}
		}

		/// <summary>
		/// Pause this instance.
		/// </summary>
		public override void Pause() {
			
			// The same flags must hold as when binding, so Pause and Resume stay symmetric;
			// changing bindSpeed, bindPace or bindAngle between them leaves a callback bound or
			// unbinds one never bound.
			if (_listenStateChanged)
				_updatedSignal.Unbind(Update);

			if (_animations.bindSpeed)
				_updatedSignal.Unbind(UpdateSpeedKey);

			if (_animations.bindPace)
				_updatedSignal.Unbind(UpdatePaceKey);
			
			if (_animations.bindAngle)
				_updatedSignal.Unbind(UpdateAngleKey);

			_toResume = false;
			_toPause = true;
			// Pause and Resume overwrite each other's pending request; only the last one takes
			// effect once the countdown ends.
			_skippedFrame = 5;


			// The HasCallback guard keeps repeated calls from binding the handler twice.
			if (!_updatedSignal.HasCallback(ForceNextFrameUpdate))
				_updatedSignal.Bind(ForceNextFrameUpdate);
		}

		/// <summary>
		/// Resume this instance.
		/// </summary>
		public override void Resume() {

			if (_listenStateChanged)
				_updatedSignal.Bind(Update);

			if (_animations.bindSpeed)
				_updatedSignal.Bind(UpdateSpeedKey);

			if (_animations.bindPace)
				_updatedSignal.Bind(UpdatePaceKey);
			
			if (_animations.bindAngle)
				_updatedSignal.Bind(UpdateAngleKey);

			_toPause = false;
			_toResume = true;
			_skippedFrame = 5;

			if (!_updatedSignal.HasCallback(ForceNextFrameUpdate))
				_updatedSignal.Bind(ForceNextFrameUpdate);
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void Reset() {

        	//Reset, clean callback, etc...
			_owner = null;
			// Only the start signals are disposed and cleared; the end-state signals and the
			// general state-changed signal are left bound.
			foreach (var animatorNameToState in _animatorNameToStateChanged.Values)
				animatorNameToState.Dispose();

            // Reads the environment kept by Initialize, so Reset before Initialize throws.
            _currentEnvironment.paused.Unbind(EnvironmentPaused);
            _currentEnvironment.resumed.Unbind(EnvironmentResumed);

			_animatorNameToStateChanged.Clear();
			_inPlaceAnimationEnded.Dispose();
			_inPlaceAnimationStarted.Dispose();

			// Unbinding is guarded because which of these callbacks are bound depends on flags and
			// on pause state.
			if (_updatedSignal.HasCallback(Update))
				_updatedSignal.Unbind(Update);

			if (_updatedSignal.HasCallback(UpdateSpeedKey))
				_updatedSignal.Unbind(UpdateSpeedKey);

			if (_updatedSignal.HasCallback(UpdatePaceKey))
				_updatedSignal.Unbind(UpdatePaceKey);
			
			if (_updatedSignal.HasCallback(UpdateAngleKey))
				_updatedSignal.Unbind(UpdateAngleKey);

			if (_updatedSignal.HasCallback(ForceNextFrameUpdate))
				_updatedSignal.Unbind(ForceNextFrameUpdate);
        }

        /// <summary>
        /// Returns module type.
        /// </summary>
        /// <returns>The type.</returns>
        public override System.Type Type() {
            return typeof(AnimationModule);
        }

	#endregion
	}

	/// <summary>
	/// Locomotion step that allows for the switch between state machine state.
	/// </summary>
	[System.Serializable]
	public class LocomotionStep {

		/// <summary>
		/// Static, so the lock is shared by every step of every agent.
		/// </summary>
		private static bool _lock = false;
		public static void Lock() { _lock = true; }
		public static void UnLock() { _lock = false; }

        public string trigger = string.Empty;
		public float bottomSpeed = 0.0f;
		public float topSpeed = 0.0f;
        public float animationScale = 1.0f;
		public string name = string.Empty;
		public bool defaultStep = false;

		AnimationModule _animation = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="LocomotionStep"/> struct.
		/// </summary>
		public LocomotionStep() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="LocomotionStep"/> struct.
        /// </summary>
        /// <param name="nameValue">Name value.</param>
        /// <param name="triggerValue">Trigger value.</param>
        /// <param name="bottomSpeedValue">Bottom speed value.</param>
        /// <param name="topSpeedValue">Top speed value.</param>
        /// <param name="animationScaleValue">Animation scale value.</param>
		/// <param name="defaultStepValue">Default step value.</param>
		public LocomotionStep( string nameValue, string triggerValue, float bottomSpeedValue, float topSpeedValue, float animationScaleValue, bool defaultStepValue = false) {
            name = nameValue;
            trigger = triggerValue;
            bottomSpeed = bottomSpeedValue;
            topSpeed = topSpeedValue;
            animationScale = animationScaleValue;
			defaultStep = defaultStepValue;
        }

		/// <summary>
		/// Sets the animation module associated to this locomotion step.
		/// </summary>
		/// <param name="animationModule">Animation module.</param>
		public void SetAnimationModule(AnimationModule animationModule) {
			_animation = animationModule;
		}

		/// <summary>
		/// Trigger the animation associated with this locomotion step.
		/// </summary>
		/// <param name="locomotionModule">Locomotion module.</param>
		public void Trigger(LocomotionModule locomotionModule) {

			// A default step always clears the shared lock and so always fires.
			if (defaultStep)
				_lock = false;

				if (!_lock) {
					// Every other step's flag is cleared before this one is set, so at most one
					// step flag is true.
					foreach(var step in _animation.animationCollection.steps) {
						if (step != this)
                                _animation.SetBool (step.trigger, false);
					}

					_animation.SetBool(trigger, true);

					// Scales the speed of all animators to this step's animation scale.
					_animation.animationSpeed = animationScale;
				}

				// Recorded even when locked; Update publishes it as lastTrigger.
				_animation._triggerCandidate = name;
		}
	}
}
