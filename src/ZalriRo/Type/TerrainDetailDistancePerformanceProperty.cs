/*
 * Adjusts how far from the camera terrain detail objects are drawn, using the frame-rate
 * statistics passed to ComputeDelta. The curves turn expectation and variance into a distance
 * step. ApplyDelta adds that step to each tracked terrain when it reaches the threshold, and keeps
 * every distance between 50 and 250. The model holds the first terrain's distance, which Save
 * writes to PlayerPrefs and Load restores onto all tracked terrains.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZalriRo.Model;

namespace ZalriRo.Type
{
    // Note: How close should they be to the camera to get displayed
    public class TerrainDetailDistancePerformanceProperty : AbstractPerformanceProperty
    {
        /// <summary>
        /// Snapshots Terrain.activeTerrains once; the distance list and the terrain list stay
        /// index-aligned.
        /// </summary>
        public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
        {
            base.Initialize(parameters, model);
            _threshold = parameters.threshold;

            for (int i = 0; i < Terrain.activeTerrains.Length; i++)
            {
                _currentDistance.Add(Terrain.activeTerrains[i].detailObjectDistance);
                _terrains.Add(Terrain.activeTerrains[i]);
            }
            return this;
        }

        /// <summary>
        /// Only the first terrain is rated, and the limits are tested from index 0 down, so they
        /// must be in descending order; with no terrains the result is E. The cached rating is
        /// recomputed only after ApplyDelta or Load marks it dirty.
        /// </summary>
        public override DiscretResultEnum Discretize()
        {
            if (_dirty)
            {
                if (_currentDistance.Count == 0)
                {
                    _currentDiscretResult = DiscretResultEnum.E;
                }
                else if (_currentDistance[0] >= _discretLimits[0]) _currentDiscretResult = DiscretResultEnum.PP;
                else if (_currentDistance[0] >= _discretLimits[1]) _currentDiscretResult = DiscretResultEnum.P;
                else if (_currentDistance[0] >= _discretLimits[2]) _currentDiscretResult = DiscretResultEnum.E;
                else if (_currentDistance[0] >= _discretLimits[3]) _currentDiscretResult = DiscretResultEnum.M;
                else _currentDiscretResult = DiscretResultEnum.MM;

                _dirty = false;
            }
            return _currentDiscretResult;
        }

        public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
        {
            // Inputs past the last key are capped at that key's time before evaluation.
            fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length - 1].time);
            fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length - 1].time);

            float _deltaFromDeltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
            float _deltaFromVariance = _varianceCurve.Evaluate(fpsVariance);
            // For example, curve outputs of 20 and 0.5 give a step of 10 distance units.
            float _delta = _deltaFromDeltaEsperance * _deltaFromVariance;
            _lastDelta = _delta;
            return _delta;
        }

        public override void ApplyDelta()
        {
            // The threshold is compared with a distance step, so the default of 0.025 lets almost
            // any nonzero step through.
            if (Mathf.Abs(_lastDelta) >= _threshold)
            {
                for (int i = 0; i < _currentDistance.Count; i++)
                {
                    // For example, 240 + 20 clamps to 250, and 60 - 30 clamps to 50.
                    _currentDistance[i] = Mathf.Clamp(_currentDistance[i] + _lastDelta, 50.0f, 250.0f);

                    // Always records the first terrain's distance, whatever index the loop is on.
                    _model.detailDistance = _currentDistance[0];
                    _terrains[i].detailObjectDistance = _currentDistance[i];
                }
                _dirty = true;
            }
        }


        public override void Save()
        {
            // A model value of -1 is not stored.
            if (_model.detailDistance != -1.0f) PlayerPrefs.SetFloat("Terrain_perf_detailDistance", _model.detailDistance);
        }

        public override void Load()
        {
            if (PlayerPrefs.HasKey("Terrain_perf_detailDistance"))
            {
                for (int i = 0; i < _terrains.Count; i++)
                {
                    // The saved value is clamped to 50–250 before being pushed to each terrain,
                    // the cache and the model.
                    _model.detailDistance = _currentDistance[i] = _terrains[i].detailObjectDistance = Mathf.Clamp(PlayerPrefs.GetFloat("Terrain_perf_detailDistance"), 50.0f, 250.0f);
                }
                _dirty = true;
            }
        }


        List<float> _currentDistance = new List<float>();
        List<Terrain> _terrains = new List<Terrain>();

        /// <summary>
        /// Holds the last step from ComputeDelta until ApplyDelta consumes it.
        /// </summary>
        float _lastDelta = 0.0f;

        float _threshold = 0.025f;
    }
}
