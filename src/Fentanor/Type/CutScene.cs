/*
 * Serializable data for a cutscene: playback flags and a list of keys. Each key holds a position
 * and rotation, a tangent, a time value with its curve, and the timelines attached to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentanor.Type
{


    [System.Serializable]
    public class CutScene
    {
        public bool interpolatePosition = true;
        public bool playAtStart = false;
        public List<CutSceneKey> cutSceneKeys = new List<CutSceneKey>();
    }

    [System.Serializable]
    public class CutSceneKey
    {
        public float tangent = 1.0f;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 position = new Vector3();

        public float time = 1.0f;
        /// <summary>
        /// Linear curve from (0,0) to (1,1), which maps normalized time to itself by default.
        /// </summary>
        public AnimationCurve timeCurve = AnimationCurve.Linear(0,0,1,1);

        public List<AI.Core.Msa.Module.CutsceneTimeline.AbstractCutSceneTimeline> timelines = new List<AI.Core.Msa.Module.CutsceneTimeline.AbstractCutSceneTimeline>();
    }
}
