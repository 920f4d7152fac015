/*
 * Drives an agent's audio. It registers the agent's hearing and sound source with the environment
 * proxy, plays looping effect clips chosen from the agent's locomotion pace and SFX logic layer,
 * and republishes the list of agents within hearing range. Initialize builds a table from pace and
 * layer ids to clip and volume, and PlayFX looks clips up with the same key formula, so the two
 * must stay in step. Locomotion and body modules may be added after Initialize;
 * ownerModuleAddedHandler then finishes the binding. Reset undoes the bindings and the proxy
 * registration, then clears the owner and audition.
 */
using System.Collections.Generic;

using UnityEngine;

using Json.Parser;

using Fentanor.Enum;
using Fentanor.Type;

using Signal;

namespace Fentanor.AI.Core.Msa.Module
{
    public class AuditionModule : AbstractModule
    {
        public List<Tuple<uint, float>> NearAgents
        {
            get { return _nearAgents; }
        }

        public Signal<uint> Synchronized
        {
            get { return _synchronized; }
        }

        public Signal<AuditionModule> Changed
        {
            get { return _changed; }
        }

        public Audition Audition
        {
            get { return _audition; }
        }

        public AudioSource AudioSource
        {
            get { return _audioSource; }
        }

        private Audition _audition = null;
        /// <summary>
        /// Filled by SynchronizedAudio from the proxy. The same list instance is reused, so anyone
        /// holding it sees it cleared and refilled on each synchronization.
        /// </summary>
        private List<Tuple<uint, float>> _nearAgents = new List<Tuple<uint, float>>();
        private Signal<AuditionModule> _changed = new Signal<AuditionModule>();
        private Environment _env = null;
        /// <summary>
        /// Bound to SynchronizedAudio in the constructor and handed to the proxy as the
        /// COMPUTE_AUDIO message callback, so each such feedback refreshes the near-agent list.
        /// </summary>
        private Signal<uint> _synchronized = new Signal<uint>();
        private LocomotionModule _locomotionModule = null;
        private AudioSource _audioSource = null;
        private BodyModule _bodyModule = null;

        /// <summary>
        /// Current pace and layer ids, combined into the lookup key in PlayFX. Both start at 0, so
        /// before any change event the key for pace 0 and layer 0 is used.
        /// </summary>
        private int _currentPaceId = 0;
        private byte _currentInternalFXAudioId = 0;

        /// <summary>
        /// Gives each distinct layer effect name a small id in first-seen order from 0. Byte ids
        /// stay below 10000, so they never spill into the pace part of a combined key.
        /// </summary>
        private Dictionary<string, byte> _layerNameToAudioId = new Dictionary<string, byte>();
        private Dictionary<int, AudioClip> _paceLayerTupleToAudioClip = new Dictionary<int, AudioClip>();
        private Dictionary<int, float> _paceLayerTupleToVolume = new Dictionary<int, float>();

        public AuditionModule(Audition audition, AudioSource audioSource)
        {
            _audition = audition;
            _audioSource = audioSource;

            _audition.volumeChanged.Bind(VolumeChangedHandler);

            // The source's own clip is appended to the clip list when absent, which makes it
            // reachable through Play and PlayRandom.
            if (audioSource != null && _audition.clips.IndexOf(audioSource.clip) == -1)
                _audition.clips.Add(audioSource.clip);

            // The audition's emission range becomes the source's maximum audible distance.
            if (audioSource != null)
                _audioSource.maxDistance = audition.emissionRange;

            _synchronized.Bind(SynchronizedAudio);
        }

        private void VolumeChangedHandler(float v)
        {
            PlayFX();
        }

        public override void Initialize(Environment environment)
        {
            bool bindFailed = false;
            _env = environment;

            // Bind pause and resume.
            environment.paused.Bind(EnvironmentPausedHandler);
            environment.resumed.Bind(EnvironmentResumedHandler);

            // Register agent audiosource.
            environment.Proxy.SyncAgentAudio(_owner);

            // Register agent audition.
            environment.Proxy.RegisterAudition(_owner, _audition);

            // Bind to the next feedback message to see if audio is available.
            environment.Proxy.RegisterMessageCallback(_owner, MessageType.COMPUTE_AUDIO, _synchronized);

            // Example with names A, B, A at paces 1, 1, 2. If both pace and layers are listened
            // to, the ids are A=0 and B=1 and the keys are 10000, 10001 and 20000. If only pace is
            // listened to, the keys are 1, 1 and 2, and the second entry for pace 1 overwrites the
            // first.
            byte inc = 0;
            for(int i = 0; i < _audition.layerEffectPaceId.Count; ++i)
            {
                if (!_layerNameToAudioId.ContainsKey(_audition.layerEffectName[i]))
                    _layerNameToAudioId[_audition.layerEffectName[i]] = inc++;

                int pId = _audition.layerEffectPaceId[i];
                int fxId = _layerNameToAudioId[_audition.layerEffectName[i]];

                AudioClip clip = _audition.layerEffectClips[i];

                int tupleId = -1;
                if (_audition.listenLogicLayers && _audition.listenPace)
                {
                    tupleId = pId * 10000 + fxId;
                }
                else if (_audition.listenPace)
                {
                    tupleId = pId;
                }
                else
                {
                    tupleId = fxId;
                }

                _paceLayerTupleToAudioClip[tupleId] = clip;
                _paceLayerTupleToVolume[tupleId] = _audition.layerEffectVolume[i];
            }

            _locomotionModule = _owner.GetModule<LocomotionModule>();
            _bodyModule = _owner.GetModule<BodyModule>();

            if (_locomotionModule != null)
                BindLocomotion();

            // Without a body module the position push is deferred: bindFailed makes
            // ownerModuleAddedHandler send it once the body is added.
            if (_bodyModule != null)
                environment.Proxy.TryUpdateAgent(_owner, _bodyModule.Origin, Quaternion.identity);
            else
                bindFailed = true;

            // Register the update callback if specified.
            if (_audition.auditionUpdateType == UpdateMethod.ON_MOVE)
            {
                // ON_MOVE needs the locomotion module's changed signal, so if locomotion is
                // missing the binding waits until that module is added.
                if (_locomotionModule != null)
                    _locomotionModule.changed.Bind(Update);
                else
                    bindFailed = true;
            }

            if (_audition.auditionUpdateType == UpdateMethod.ON_UPDATE)
                _env.updated.Bind(Update);
            
            // The module-added handler is bound only when the body is missing or an ON_MOVE update
            // lacks locomotion.
            if (bindFailed)
                _owner.moduleAdded.Bind(ownerModuleAddedHandler);

            // Send the update.
            environment.Proxy.TryUpdateAgent(_owner);
        }

        /// <summary>
        /// Finishes setup for a module added after Initialize, and unbinds itself once both
        /// locomotion and body are known.
        /// </summary>
        private void ownerModuleAddedHandler(Tuple<Agent, IModule> module)
        {
            if (module.v1 is LocomotionModule)
            {
                _locomotionModule = (LocomotionModule)module.v1;
                BindLocomotion();

                if (_bodyModule != null)
                    _owner.moduleAdded.Unbind(ownerModuleAddedHandler);

                if (_audition.auditionUpdateType == UpdateMethod.ON_MOVE)
                    _locomotionModule.changed.Bind(Update);
            }
            else if (module.v1 is BodyModule)
            {
                _bodyModule = (BodyModule)module.v1;

                if (_locomotionModule != null)
                    _owner.moduleAdded.Unbind(ownerModuleAddedHandler);

                ((Environment)_owner.environment).Proxy.TryUpdateAgent(_owner, _bodyModule.Origin, Quaternion.identity);
            }
        }

        private void BindLocomotion()
        {
            if (_audition.listenPace)
                _locomotionModule.paceIdChanged.Bind(PaceIdChanged);

            if (_audition.listenLogicLayers)
                _locomotionModule.BindLogicLayer(LogicLayerChannelEnum.SFX, LayerEffectChanged);
        }

        /// <summary>
        /// Setting time to 0 restarts the current loop from its start, even when PlayFX finds the
        /// same clip and does not call Play again.
        /// </summary>
        private void PaceIdChanged(Pace pace)
        {
            _currentPaceId = (int)pace.paceId;
            _audioSource.time = 0;
            PlayFX();
        }

        /// <summary>
        /// An effect name with no registered clip stops the source instead of keeping the previous
        /// clip playing.
        /// </summary>
        private void LayerEffectChanged(LayerEffect layerEffect)
        {
            if (_layerNameToAudioId.ContainsKey(layerEffect.effectName))
            {
                _currentInternalFXAudioId = _layerNameToAudioId[layerEffect.effectName];
                PlayFX();
            }
            else
                _audioSource.Stop();
        }

        /// <summary>
        /// When the clip for the key is already assigned, only the volume is refreshed, so the loop
        /// is not restarted. A missing key or a null clip stops playback.
        /// </summary>
        private void PlayFX()
        {
            int tupleId = -1;
            if (_audition.listenLogicLayers && _audition.listenPace)
            {
                tupleId = _currentPaceId * 10000 + _currentInternalFXAudioId;
            }
            else if (_audition.listenPace)
            {
                tupleId = _currentPaceId;
            }
            else
            {
                tupleId = _currentInternalFXAudioId;
            }
            
            if (_paceLayerTupleToAudioClip.ContainsKey(tupleId))
            {
                AudioClip clip = _paceLayerTupleToAudioClip[tupleId];
                if (clip != null)
                {
                    // The entry's volume is scaled by the audition's volume. For example, 0.5 and
                    // 0.8 give 0.4.
                    _audioSource.volume = _paceLayerTupleToVolume[tupleId] * _audition.volume;

                    if (_audioSource.clip != clip)
                    {
                        _audioSource.clip = clip;
                        _audioSource.loop = true;
                        _audioSource.Play();
                    }

                    return;
                }
            }

            _audioSource.Stop();
        }

        /// <summary>
        /// soundId indexes the clip list directly, so an id outside 0 to Count-1 throws.
        /// </summary>
        public void Play(int soundId)
        {
            _audioSource.clip = _audition.clips[soundId];
            _audioSource.Play();
        }

        public void PlayRandom()
        {
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1.
            _audioSource.clip = _audition.clips[UnityEngine.Random.Range(0, _audition.clips.Count)];
            _audioSource.Play();
        }

        public void Stop()
        {
            _audioSource.Stop();
        }

        /// <summary>
        /// Clears the list, lets the proxy fill it, then raises Changed with this module so
        /// listeners can read NearAgents.
        /// </summary>
        private void SynchronizedAudio(uint feedbackId)
        {
            _nearAgents.Clear();

            // Get agents in range.
            ((Environment)Owner.environment).Proxy.NearAudioAgentsList(Owner.id, _nearAgents);

            _changed.Execute(this);
        }

        public override void Update(Environment environment)
        {
            ComputeAudition();
        }

        /// <summary>
        /// Nothing is returned here. NearAgents is refreshed later, when the COMPUTE_AUDIO feedback
        /// fires _synchronized.
        /// </summary>
        public void ComputeAudition()
        {
            _env.Proxy.ComputeAudition(_owner);
        }

        private void EnvironmentPausedHandler(Environment env)
        {
            if (_audioSource != null)
                _audioSource.Pause();
        }

        private void EnvironmentResumedHandler(Environment env)
        {
            // An agent that only hears has no source to play.
            if (_audioSource == null)
                return;
            // The paused source plays on, then PlayFX re-applies the clip and volume for the
            // current pace and layer.
            _audioSource.UnPause();
            PlayFX();
        }
        
        /// <summary>
        /// Pause and Resume only toggle the Update binding chosen by auditionUpdateType. Sound
        /// playback is paused and resumed by the environment's paused and resumed handlers.
        /// </summary>
        public override void Pause()
        {
            if (_audition.auditionUpdateType == UpdateMethod.ON_MOVE)
                _locomotionModule.changed.Unbind(Update);
            else if (_audition.auditionUpdateType == UpdateMethod.ON_UPDATE)
                _env.updated.Unbind(Update);
        }

        public override void Resume()
        {
            if (_audition.auditionUpdateType == UpdateMethod.ON_MOVE)
                _locomotionModule.changed.Bind(Update);
            else if (_audition.auditionUpdateType == UpdateMethod.ON_UPDATE)
                _env.updated.Bind(Update);
        }

        /// <summary>
        /// _owner and _audition are nulled last because the earlier steps still read both. After
        /// this, any call that reads _audition dereferences null, so Reset must be the module's
        /// final call.
        /// </summary>
        public override void Reset()
        {
            _audition.volumeChanged.Dispose();

            _owner.environment.Proxy.UnsyncAgentAudio(_owner);

            _synchronized.Dispose();

            // Only the signal matching auditionUpdateType is checked, mirroring how Initialize and
            // Resume bound Update.
            if (_audition.auditionUpdateType == UpdateMethod.ON_UPDATE && _env.updated.HasCallback(Update))
                _env.updated.Unbind(Update);
            else if (_audition.auditionUpdateType == UpdateMethod.ON_MOVE && _locomotionModule != null && _locomotionModule.changed.HasCallback(Update))
                _locomotionModule.changed.Unbind(Update);

            _env.paused.Unbind(EnvironmentPausedHandler);
            _env.resumed.Unbind(EnvironmentResumedHandler);

            _owner = null;
            _audition = null;
        }

        public override System.Type Type()
        {
            return typeof(AuditionModule);
        }
    }
}
