/*
 * Moves an actor's transform along a cubic Hermite path through a cutscene's keys, one segment per
 * key, and runs each key's timelines alongside the movement. Initialize takes the environment's
 * frame signal, then PlayCutScene saves the starting pose, builds a spline toward the next key and
 * binds UpdateCubic to that signal. Each frame advances the segment time, moves to the next key
 * when the current key's time is used up, samples the spline and updates the running timelines.
 * The _keyChanged signal drives KeyChangedHandler, which starts a key's timelines. Timelines
 * report their own end through their terminated signal.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Module.CutsceneTimeline;
using Fentanor.AI.Core.Msa.State.Input;
using Fentanor.AI.Core.Msa.State.Output;
using Fentanor.Collections;
using Fentanor.Type;
using Signal;
using UnityEngine;

namespace Fentanor.AI.Core.Msa.Module
{
    public class CutSceneModule : AbstractModule
    {

        private CutScene _cutScene = null;
        private Signal<Environment> _frameUpdate = null;
        /// <summary>
        /// Index of the key whose segment is playing; a segment runs from this key's pose to the
        /// next key's pose and lasts this key's time.
        /// </summary>
        private int _currentKey = 0;
        private bool _isPlaying = false;

        #region properties
        private Signal<CutSceneModule> _cutSceneStarted = new Signal<CutSceneModule>();
        private Signal<CutSceneModule> _keyChanged = new Signal<CutSceneModule>();
        private Signal<CutSceneModule> _cutSceneTerminate = new Signal<CutSceneModule>();

        public Signal<CutSceneModule> keyChanged
        {
            get { return _keyChanged; }
        }
        public Signal<CutSceneModule> cutSceneTerminate
        {
            get { return _cutSceneTerminate; }
        }

        public Signal<CutSceneModule> cutSceneStarted
        {
            get { return _cutSceneStarted; }
        }

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public int currentKey
        {
            get { return _currentKey; }
        }

        public CutScene cutScene {
            get { return _cutScene; }
        }
        #endregion properties

        #region custom methods
        public CutSceneModule(CutScene cutScene)
        {
            _cutScene = cutScene;
        }
        #endregion custom methods

        #region methods

        private Actor _actor = null;
        /// <summary>
        /// Must run before PlayCutScene so the frame signal and _transform are set. Without a frame
        /// signal, playback still starts but nothing drives it unless UpdateCubicFromDeltaTime is
        /// called by hand.
        /// </summary>
        public override void Initialize(Environment environment)
        {
            _frameUpdate = environment.frameUpdated;
            _actor = _owner.actor as Actor;
            _transform = _actor.gameObject.transform;

            // Every timeline of every key is bound to the actor's game object up front, not only
            // those of the starting key.
            for (int i = 0; i < _cutScene.cutSceneKeys.Count; ++i)
            {
                for (int j = 0; j < _cutScene.cutSceneKeys[i].timelines.Count; ++j)
                {
                    var timeline = _cutScene.cutSceneKeys[i].timelines[j];
                    timeline.Initialize(_owner.actor.gameObject);
                }
            }

            // The HasCallback check stops a second Initialize or SetTargetTransform from binding
            // the handler twice, which would start each timeline twice per key change.
            if (!_keyChanged.HasCallback(KeyChangedHandler))
                _keyChanged.Bind(KeyChangedHandler);

            // PlayCutScene needs _transform and _frameUpdate, so it can only run after the
            // assignments above.
            if (_cutScene.playAtStart)
                PlayCutScene();
        }

        /// <summary>
        /// Starts every timeline of the current key at the current segment time and adds it to the
        /// running list. Timelines from earlier keys stay in the list until they terminate, so
        /// several keys' timelines can overlap.
        /// </summary>
        private void KeyChangedHandler(CutSceneModule module)
        {
            for (int j = 0; j < cutScene.cutSceneKeys[_currentKey].timelines.Count; ++j)
            {
                var timeline = cutScene.cutSceneKeys[_currentKey].timelines[j];
                timeline.Start(_currentTime);
                _runningTimelines.Add(timeline);

                if (!timeline.terminated.HasCallback(TimelineTerminatedHandler))
                    timeline.terminated.Bind(TimelineTerminatedHandler);
            }
        }

        /// <summary>
        /// Removal is deferred because terminated fires from inside UpdateTimelines while it
        /// iterates _runningTimelines. Removing the timeline there would change the list mid-loop.
        /// </summary>
        private void TimelineTerminatedHandler(AbstractCutSceneTimeline timeline)
        {
            _toRemoveTimelines.Add(timeline);
        }

        /// <summary>
        /// Disposes the signals of every running timeline and empties the list. Timelines of keys
        /// that have not started yet are left untouched.
        /// </summary>
        private void CleanTimelines()
        {
            foreach (var t in _runningTimelines)
            {
                t.Dispose();
            }
            _runningTimelines.Clear();
        }

        /// <summary>
        /// Points both the movement and every timeline at another transform. The running timelines
        /// are disposed first, and the next PlayCutScene records its starting pose from this
        /// transform.
        /// </summary>
        public void SetTargetTransform(Transform transform)
        {
            _transform = transform;

            CleanTimelines();

            for (int i = 0; i < _cutScene.cutSceneKeys.Count; ++i)
            {
                for (int j = 0; j < _cutScene.cutSceneKeys[i].timelines.Count; ++j)
                {
                    var timeline = _cutScene.cutSceneKeys[i].timelines[j];
                    timeline.Initialize(transform.gameObject);
                }
            }

            if (!_keyChanged.HasCallback(KeyChangedHandler))
                _keyChanged.Bind(KeyChangedHandler);
        }

        public void PlayCutScene()
        {
            _runningTimelines.Clear();
            _toRemoveTimelines.Clear();
            PlayCutScene(0);
        }

        /// <summary>
        /// Playback starts at keyId, which needs a key after it, read as the first target.
        /// </summary>
        public void PlayCutScene(int keyId)
        {
            // While a cutscene is playing, this call does nothing; StopCutScene must run first to
            // restart from another key.
            if (!_isPlaying)
            {
                _isPlaying = true;
                CleanTimelines();

                // This pose is what RestorePositionBeforeLastCutScene returns the transform to.
                _originalPosition = _transform.position;
                _originalRotation = _transform.rotation;
                _originalDataInitialized = true;

                // Listeners run before _currentKey and the path are set, so they still see the
                // previous key index.
                _cutSceneStarted.Execute(this);

                _currentKey = keyId;
                _currentTime = 0f;

                // With interpolatePosition set, the path starts from the actor's current pose;
                // otherwise it starts from the starting key's stored pose.
                _lastPosition = _cutScene.interpolatePosition ? _transform.position : _cutScene.cutSceneKeys[_currentKey].position;
                _lastRotation = _cutScene.interpolatePosition ? _transform.rotation : _cutScene.cutSceneKeys[_currentKey].rotation;

                // The starting key needs a following key. With 3 keys, keyId can be 0 or 1; keyId
                // 2 reads past the end of the list.
                _nextPosition = _cutScene.cutSceneKeys[_currentKey + 1].position;
                _nextRotation = _cutScene.cutSceneKeys[_currentKey + 1].rotation;

                // This is called directly instead of through _keyChanged, so the starting key's
                // timelines start without notifying outside listeners of a key change.
                KeyChangedHandler(this);

                // A tangent is the key's forward direction scaled by its tangent value. For
                // example, an identity rotation with tangent 3 gives (0, 0, 3).
                _lastTangent = _lastRotation * Vector3.forward * _cutScene.cutSceneKeys[_currentKey].tangent;
                _nextTangent = _nextRotation * Vector3.forward * cutScene.cutSceneKeys[_currentKey + 1].tangent;

                _spline = new CubicHermiteSpline(_lastPosition, _nextPosition, _lastTangent, _nextTangent);

                // Bind is not guarded by HasCallback here; the _isPlaying check above is what
                // keeps UpdateCubic from being bound twice.
                if (_frameUpdate != null)
                    _frameUpdate.Bind(UpdateCubic);
            }
        }

        /// <summary>
        /// Only unbinds the frame update and resets the key index. Running timelines stay in their
        /// list until the next PlayCutScene or Reset disposes them.
        /// </summary>
        public void StopCutScene()
        {
            if (_isPlaying)
            {
                _isPlaying = false;
                if (_frameUpdate != null)
                    _frameUpdate.Unbind(UpdateCubic);
                _currentKey = 0;
            }
        }
        
        /// <summary>
        /// Does nothing until a cutscene has been played at least once.
        /// </summary>
        public void RestorePositionBeforeLastCutScene()
        {
            if (_originalDataInitialized)
            {
                _transform.position = _originalPosition;
                _transform.rotation = _originalRotation;
            }
        }

        /// <summary>
        /// Update from environment delta time (call bind to frame update normally)
        /// </summary>
        /// <param name="environment"></param>
        public void UpdateCubic(Environment environment)
        {
            UpdateCubicFromDeltaTime(environment.frameDeltaTime);
        }

        /// <summary>
        /// Update from deltaTime (as a helper for Timeline from Timeline preview)
        /// </summary>
        /// <param name="deltaTime"></param>
        public void UpdateCubicFromDeltaTime(float deltaTime)
        {
            // Example: with key 0 time 2, _currentTime 1.9 and deltaTime 0.2, the total reaches
            // 2.1. The carry is 0.1 and the key becomes 1. With 3 keys, 1 is below 2, so a new
            // segment toward key 2 is built.
            _currentTime += deltaTime;

            // At most one key is passed per call. If the carried time exceeds the new key's time,
            // the curve below is evaluated past 1 for that frame, and the next call advances
            // again.
            if (_currentTime >= _cutScene.cutSceneKeys[_currentKey].time)
            {
                _currentTime -= _cutScene.cutSceneKeys[_currentKey].time;
                _currentKey++;
                // The last key only ever serves as an end point. Reaching it ends playback, so its
                // own time is never used.
                if (_currentKey < _cutScene.cutSceneKeys.Count - 1)
                {
                    // The new segment starts from where the transform actually is, not from the
                    // stored key position, so any overshoot carries into the path. The previous
                    // end tangent is reused so the path stays smooth across the key.
                    _lastPosition = _transform.position;
                    _lastRotation = _transform.rotation;

                    _lastTangent = _nextTangent;
                    _nextTangent = cutScene.cutSceneKeys[_currentKey + 1].rotation * Vector3.forward * cutScene.cutSceneKeys[_currentKey + 1].tangent;
                    _nextPosition = cutScene.cutSceneKeys[_currentKey + 1].position;

                    _spline.Set(_lastPosition, _nextPosition, _lastTangent, _nextTangent);
                    _keyChanged.Execute(this);
                }
                else
                {
                    // Listeners of the end signal run while _isPlaying is still true and before
                    // the frame update is unbound.
                    _cutSceneTerminate.Execute(this);
                    StopCutScene();
                    return;
                }
            }

            // The time ratio within the segment is shaped by the key's curve before it picks a
            // spline point. For example, 0.1 s into a 4 s key gives 0.025, which is then passed to
            // timeCurve.
            var evaluate = _cutScene.cutSceneKeys[_currentKey].timeCurve.Evaluate(_currentTime / _cutScene.cutSceneKeys[_currentKey].time);
            _transform.position = _spline.At(evaluate);

            // Timelines update after the position is set, so look-at and spline rotations read
            // this frame's position.
            UpdateTimelines(deltaTime);
        }

        public override void Update(Environment environment)
        {

        }

        /// <summary>
        /// Timelines currently being updated, and those that reported termination during the
        /// current update and are removed after the loop.
        /// </summary>
        private List<AbstractCutSceneTimeline> _runningTimelines = new List<AbstractCutSceneTimeline>();
        private List<AbstractCutSceneTimeline> _toRemoveTimelines = new List<AbstractCutSceneTimeline>();

        Dictionary<int, List<int>> _keyToTimelines = new Dictionary<int, List<int>>();

        private void UpdateTimelines(float deltaTime)
        {
            for (int i = 0; i < _runningTimelines.Count; ++i)
            {
                _runningTimelines[i].Update(deltaTime, _currentTime, _spline);
            }

            if (_toRemoveTimelines.Count > 0)
            {
                for (int i = 0; i < _toRemoveTimelines.Count; ++i)
                {
                    _toRemoveTimelines[i].Terminate();
                    _runningTimelines.Remove(_toRemoveTimelines[i]);
                }
                _toRemoveTimelines.Clear();
            }
        }

        /// <summary>
        /// Pose captured at the start of the last PlayCutScene; the flag tells whether a capture
        /// has happened.
        /// </summary>
        private Vector3 _originalPosition = Vector3.zero;
        private Quaternion _originalRotation = Quaternion.identity;
        bool _originalDataInitialized = false;

        Vector3 _lastPosition = Vector3.zero;
        Vector3 _nextPosition = Vector3.zero;
        Vector3 _lastTangent = Vector3.zero;
        Vector3 _nextTangent = Vector3.zero;

        Quaternion _lastRotation = Quaternion.identity;
        Quaternion _nextRotation = Quaternion.identity;

        /// <summary>
        /// Seconds elapsed in the current key's segment; it carries the remainder over when a key
        /// is passed.
        /// </summary>
        float _currentTime = 0f;

        Transform _transform = null;
        CubicHermiteSpline _spline = null;

        /// <summary>
        /// Besides stopping playback, this disposes the module's own three signals and the running
        /// timelines' signals.
        /// </summary>
        public override void Reset()
        {
            CleanTimelines();

            _isPlaying = false;
            _currentKey = 0;

            if (_frameUpdate.HasCallback(Update))
                _frameUpdate.Unbind(Update);

            if (_frameUpdate.HasCallback(UpdateCubic))
                _frameUpdate.Unbind(UpdateCubic);

            _cutSceneStarted.Dispose();
            _cutSceneTerminate.Dispose();
            _keyChanged.Dispose();
        }

        /// <summary>
        /// Pausing only unbinds the per-frame update, so _currentTime and the running timelines
        /// keep their state for Resume.
        /// </summary>
        public override void Pause()
        {
            if(_isPlaying)
                _frameUpdate.Unbind(UpdateCubic);
        }

        public override void Resume()
        {
            if(_isPlaying)
                _frameUpdate.Bind(UpdateCubic);
        }

        public override System.Type Type()
        {
            return typeof(CutSceneModule);
        }

        #endregion methods


    }
}
