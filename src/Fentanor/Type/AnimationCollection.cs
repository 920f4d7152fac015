/*
 * Serializable animation data: animators, per-state clip information, locomotion steps, and flags
 * with the parameter key names for speed, pace and angle binding. The speeds list and the
 * per-animator state counts are hidden from the inspector.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Module;

namespace Fentanor.Type {

	[Serializable]
	public class ClipInformation {
		public String name = String.Empty;
		public float duration = 0.0f;
		public Animator animator = null;
	}

	[Serializable]
	public class AnimationCollection{
		public List<Animator> animators = new List<Animator>();
		public List<ClipInformation> stateToClipInformation = new List<ClipInformation>();
		public List<LocomotionStep> steps = new List<LocomotionStep>();
		//Don't show this feild on the inspector
		[HideInInspector]
		public List<float> speeds = new List<float>();
		public bool bindSpeed = false;
		public String speedKey = "Speed";
		public bool bindPace = false;
		public String paceKey = "Pace";
		public bool randomize = false;
		public bool bindAngle = false;
		public String angleKey = "Angle";
		public bool listenChangedStates = false;

		[HideInInspector]
		public List<int> numStatesPerAnimators = new List<int>();
	}
}
