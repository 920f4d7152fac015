/*
 * Keeps a point in a three-axis space (p, a, d) and a table of named moods placed in that space.
 * Setting an axis through its property clamps it to [-1, 1]. Moods are registered alone or in
 * pairs, and each pair is also recorded as a couple. After moods are registered or the point
 * moves, SortMood must be called to rebuild the distance table and the two parallel lists ordered
 * from nearest mood to farthest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Fentanor.Util;
using Fentanor.File;
using Fentanor.File.Json;
using Fentanor.Systems;
using Fentanor.Interface;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Data;

namespace Fentanor.AI.Core.Msa.Module
{
    [Serializable]
    public class PAD
    {
        public Dictionary<string, Vector3> moodToPosition
        {
            get{ return _moodToPADPosition;}
        }


        public Dictionary<string, float> moodToDistance
        {
            get{ return _moodToDistance;}
        }


        public List<string> nearestMoodName
        {
            get{ return _nearestMoodName;}
        }


        public List<float> nearestMoodDistance
        {
            get { return _nearestMoodDistance; }
        }


        public float p
        {
            get { return _pad.x; }
            // Clamps to [-1, 1], so setting 1.7 stores 1 and setting -3 stores -1. The a and d
            // setters below follow the same rule.
            set { _pad.x = Mathf.Max(-1, Mathf.Min(1, value)); }
        }


        public float a
        {
            get { return _pad.y; }
            set { _pad.y = Mathf.Max(-1, Mathf.Min(1, value)); }
        }


        public float d
        {
            get { return _pad.z; }
            set { _pad.z = Mathf.Max(-1, Mathf.Min(1, value)); }
        }


        public Vector3 pad
        {
            // Vector3 is a struct, so this returns a copy and changing it does not move the point.
            // The public _pad field can also be written directly, which skips the clamp.
            get { return _pad; }   
        }


        public Vector3 _pad = new Vector3();


        private Dictionary<string, Vector3> _moodToPADPosition = new Dictionary<string, Vector3>();
        private Dictionary<string, float> _moodToDistance = new Dictionary<string, float>();
        private List<string> _nearestMoodName = new List<string>();
        private List<float> _nearestMoodDistance = new List<float>();
        private List<Fentanor.Type.Tuple<string, string>> _emotionCouples = new List<Fentanor.Type.Tuple<string, string>>();


        // p : [-1.0..1.0]
        // a : [-1.0..1.0]
        // d : [-1.0..1.0]
        public PAD()
        { }

        public PAD(float p, float a, float d)
        {
            // Writes the components directly rather than through the setters, so arguments outside
            // [-1, 1] are stored unchanged.
            _pad.x = p;
            _pad.y = a;
            _pad.z = d;
        }

        public void RegisterMood(string moodName, Vector3 moodPADPosition)
        {
            // Registering a name that already exists replaces its earlier position instead of
            // throwing.
            _moodToPADPosition[moodName] = moodPADPosition;
        }

        public void RegisterMoodCouple(string positiveEmotion, string negativeEmotion, Vector3 positivePosition, Vector3 negativePosition)
        {
            // Appends the pair on every call, even when the same names were paired before. The two
            // positions overwrite any earlier entry for either name.
            _emotionCouples.Add(new Fentanor.Type.Tuple<string, string>(positiveEmotion, negativeEmotion));
            _moodToPADPosition[positiveEmotion] = positivePosition;
            _moodToPADPosition[negativeEmotion] = negativePosition;
        }


        /// <summary>
        /// Rebuilds both lists by insertion sort on each call, so nearestMoodName[i] and
        /// nearestMoodDistance[i] always describe the same mood.
        /// </summary>
        public void SortMood()
        {
            _nearestMoodDistance.Clear();
            _nearestMoodName.Clear();

            float sqrDistance;
            int i;
            foreach (string name in _moodToPADPosition.Keys)
            {
                // Squared distance gives the same order as true distance but stores squared
                // values, so a mood 0.5 away is recorded as 0.25.
                sqrDistance = Vector3.SqrMagnitude(_moodToPADPosition[name] - _pad);
                i = 0;
                while (i < _nearestMoodDistance.Count && _nearestMoodDistance[i] < sqrDistance) ++i;
                // Every key here comes from _moodToPADPosition, so each entry is refreshed even
                // though this dictionary is never cleared.
                _moodToDistance[name] = sqrDistance;
                _nearestMoodDistance.Insert(i, sqrDistance);
                _nearestMoodName.Insert(i, name);
            }
        }

    }
}
