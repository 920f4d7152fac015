using System;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Enum;
using Signal;

namespace Fentanor.Type {

	/// <summary>
	/// This class represents an audiotry signal.
	/// </summary>
	[Serializable]
	public class Audition {

		public List<AudioClip> clips = new List<AudioClip>();
		public float receptionRange = 1.0f;
		public float emissionRange = 1.0f;
		public UpdateMethod auditionUpdateType = UpdateMethod.ON_CALL;

		public bool listenLogicLayers = false;

		public bool listenPace = false;
		public List<int> layerEffectPaceId = new List<int>();
		public List<string> layerEffectName = new List<string>();
		public List<AudioClip> layerEffectClips = new List<AudioClip>();
		/// <summary>
		/// The layer-effect lists are parallel and are meant to be read at the same index.
		/// </summary>
		public List<float> layerEffectVolume = new List<float>();

		/// <summary>
		/// Kept within 0 to 1 by SetVolume, e.g. 1.4 is stored as 1.
		/// </summary>
		internal float volume = 1.0f;

		private Signal<float> _volumeChanged = new Signal<float>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Audition"/> class.
        /// </summary>
        public Audition() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="Audition"/> class.
        /// </summary>
        /// <param name="audition">Audition.</param>
        public Audition(Audition audition) {
            // Only the ranges are copied; clips, layer effects, update method and volume keep
            // their defaults.
            receptionRange = audition.receptionRange;
            emissionRange = audition.emissionRange;
        }

        /// <summary>
        /// Gets the volume changed signal between 0 and 1.
        /// </summary>
        /// <value>The volume changed.</value>
		public Signal<float> volumeChanged { get { return _volumeChanged; }}

        /// <summary>
        /// Sets the volume between 0 and 1.
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetVolume(float value) {
            volume = Mathf.Clamp(value, 0.0f, 1.0f);
            _volumeChanged.Execute(volume);
        }
	}
}
