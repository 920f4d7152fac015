/*
 * Moves the heightmap maximum LOD of the tracked terrains between 0 and 1 in whole steps driven by
 * frame-rate statistics. ComputeDelta computes a raw step from the two curves, but it stores only
 * -1, 0 or +1 for ApplyDelta. ApplyDelta applies that integer step when it meets the integer
 * threshold, and otherwise still copies the first terrain's LOD into the model. Discretize rates
 * lower LOD values higher, and Save and Load persist the value as an integer in PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZalriRo.Model;

namespace ZalriRo.Type
{
    public class TerrainMaximumHeightLODPerformanceProperty : AbstractPerformanceProperty
    {
        public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
        {
            base.Initialize(parameters, model);
            // The float threshold is truncated; for example, 1.7 becomes 1.
            _threshold = (int)parameters.threshold;

            for (int i = 0; i < Terrain.activeTerrains.Length; i++)
            {
                _currentLOD.Add(Terrain.activeTerrains[i].heightmapMaximumLOD);
                _terrains.Add(Terrain.activeTerrains[i]);
            }
            return this;
        }

        /// <summary>
        /// Uses &lt;= because a lower LOD value rates higher, so the limits must be in ascending
        /// order; only the first terrain is rated, and an empty list gives E.
        /// </summary>
        public override DiscretResultEnum Discretize()
        {
            if (_dirty)
            {
                if (_currentLOD.Count == 0)
                {
                    _currentDiscretResult = DiscretResultEnum.E;
                }
                else if (_currentLOD[0] <= _discretLimits[0]) _currentDiscretResult = DiscretResultEnum.PP;
                else if (_currentLOD[0] <= _discretLimits[1]) _currentDiscretResult = DiscretResultEnum.P;
                else if (_currentLOD[0] <= _discretLimits[2]) _currentDiscretResult = DiscretResultEnum.E;
                else if (_currentLOD[0] <= _discretLimits[3]) _currentDiscretResult = DiscretResultEnum.M;
                else _currentDiscretResult = DiscretResultEnum.MM;

                _dirty = false;
            }

            return _currentDiscretResult;
        }


        public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
        {
            fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length - 1].time);
            fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length - 1].time);

            float _deltaFromDeltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
            float _deltaFromVariance = _varianceCurve.Evaluate(fpsVariance);
            float _delta = _deltaFromDeltaEsperance * _deltaFromVariance;

            // Steps below 0.8 in size are treated as 0. Larger steps are rounded and limited to
            // one level: 0.9 gives 1, -1.7 rounds to -2 and then clamps to -1. The unrounded value
            // is still what the method returns.
            if (Mathf.Abs(_delta) >= 0.8f) _lastDelta = Mathf.Clamp((int)Mathf.Round(_delta), -1, 1);
            else _lastDelta = 0;

            return _delta;
        }

        public override void ApplyDelta()
        {
            if (Mathf.Abs(_lastDelta) >= _threshold)
            {
                for (int i = 0; i < _currentLOD.Count; i++)
                {
                    // Keeps the LOD within 0 and 1; for example, 1 + 1 stays at 1.
                    _currentLOD[i] = Mathf.Clamp(_currentLOD[i] + _lastDelta, 0, 1);

                    _model.heightmapMaximumLOD = _currentLOD[0];
                    _terrains[i].heightmapMaximumLOD = _currentLOD[i];
                }
                _dirty = true;
            }
            else if (_currentLOD.Count > 0)
            {
                _model.heightmapMaximumLOD = _currentLOD[0];
            }
        }


        public override void Save()
        {
            // The model's -1 value is skipped, and the value is stored as an integer key.
            if (_model.heightmapMaximumLOD != -1) PlayerPrefs.SetInt("Terrain_perf_heightmapLOD", _model.heightmapMaximumLOD);
        }

        public override void Load()
        {
            if (PlayerPrefs.HasKey("Terrain_perf_heightmapLOD"))
            {
                for (int i = 0; i < _terrains.Count; i++)
                {
                    // The stored integer is clamped to 0–1 and assigned to every terrain, the
                    // cache and the model.
                    _model.heightmapMaximumLOD = _currentLOD[i] = _terrains[i].heightmapMaximumLOD = Mathf.Clamp(PlayerPrefs.GetInt("Terrain_perf_heightmapLOD"), 0, 1);
                }
                _dirty = true;
            }
        }


        List<int> _currentLOD = new List<int>();
        List<Terrain> _terrains = new List<Terrain>();

        /// <summary>
        /// Always -1, 0 or 1 after ComputeDelta.
        /// </summary>
        int _lastDelta = 0;

        int _threshold = 1;
    }
}
