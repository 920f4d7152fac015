/*
 * Collects PAD stimuli and applies them in one batch on the next environment update, then reports
 * the resulting mood. Inject queues a stimulus and binds Update to the updated signal once per
 * batch. Update unbinds itself, adds the queued stimuli to the PAD values, re-sorts the moods,
 * raises moodChanged when the nearest mood differs, then raises changed. Initialize must run
 * before Inject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Signal;
using Fentanor.Type;
using Fentanor.AI.Core.Msa;

namespace Fentanor.AI.Core.Msa.Module {

	/// <summary>
	/// Inject stimulus to the mind set. Don't forget to bind the MindSetModule Update method to 
	/// update the module according to you needs.
	/// </summary>
	public class MindSetModule:AbstractModule {

		private PAD _pad = null;
		private Signal<Environment> _updateSignal = null;
		private List<Stimulus> _stimuli = new List<Stimulus>();
		/// <summary>
		/// Prevents binding Update twice when several stimuli arrive before the next update.
		/// </summary>
		private bool _nextFrameBound = false;
		private Signal<MindSetModule> _changed = new Signal<MindSetModule>();
		private Signal<MindSetModule> _moodChanged = new Signal<MindSetModule>();
		private string _lastMood = string.Empty;
		private float _stimuliScale = 1f;

		public PAD pad {
			get {
				return _pad;
			}
		}
		
		public Signal<MindSetModule> changed {
			get {
				return _changed;
			}
		}

		public Signal<MindSetModule> moodChanged {
			get {
				return _moodChanged;
			}
		}
		public float stimuliScale {
			get {
				return _stimuliScale;
			}
			set {
				_stimuliScale = value;
			}
		}
		public MindSetModule (PAD pad) {
			_pad = pad;
		}

		public override void Initialize(Environment environment) {
			_updateSignal = environment.updated;
		}

		public void Inject(Stimulus stimulus) {
			_stimuli.Add(stimulus);
			if (!_nextFrameBound) {
				_updateSignal.Bind(Update);
				_nextFrameBound = true;
			}
		}

		/// <summary>
		/// Pushes the PAD point toward a named mood: a pad at (0,0,0), a mood at (1,0,0) and force
		/// 0.5 with scale 1 add 0.5 to P. Unknown mood names are ignored.
		/// </summary>
		public void Inject(string moodName, float force) {
			if (_pad.moodToPosition.ContainsKey(moodName)) {
				Stimulus emotion = new Stimulus();
				Vector3 direction = _pad.moodToPosition[moodName] - _pad.pad;
				direction.Normalize();
				emotion.SetP(direction.x*force*_stimuliScale,0f,0f);
				emotion.SetA(direction.y*force*_stimuliScale,0f,0f);
				emotion.SetD(direction.z*force*_stimuliScale,0f,0f);
				Inject(emotion);
			}
		}

		public override void Update (Environment environment) {
			_updateSignal.Unbind(Update);
			_nextFrameBound = false;
			// Only the x component of each axis is added; null stimuli are skipped.
			foreach (Stimulus stimulus in _stimuli) {
				if (stimulus != null) {
					_pad.p += stimulus.p.x;
					_pad.a += stimulus.a.x;
					_pad.d += stimulus.d.x;
				}
			}
			_stimuli.Clear();
			_pad.SortMood();

			if (_pad.nearestMoodName.Count > 0 && _pad.nearestMoodName[0] != _lastMood) {
				_lastMood = _pad.nearestMoodName[0];
				_moodChanged.Execute(this);
			}
			_changed.Execute(this);
		}

		public override void Pause() {
		}
		public override void Resume() {
		}
		public override void Reset() {
			_changed.Dispose();
			_stimuli.Clear();
			_moodChanged.Dispose();
		}
		public override System.Type Type() {
			return typeof(Fentanor.AI.Core.Msa.Module.MindSetModule);
		}
	}
}
