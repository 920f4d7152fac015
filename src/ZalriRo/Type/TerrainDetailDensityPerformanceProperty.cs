/*
 * Tunes the detail object density of the terrains that were active at Initialize from frame-rate
 * statistics, and rates the result on the five-level scale. ComputeDelta turns the expected frame
 * delta and the variance into a density step through two curves and stores it. ApplyDelta then
 * adds that step to every tracked terrain, but only when it reaches the threshold, clamps the
 * result to 0.1–1.0 and marks the rating dirty. Save and Load persist the first terrain's density
 * through PlayerPrefs, and Load writes the stored value back to all tracked terrains. Initialize
 * must run first because it fills the lists the other methods walk.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZalriRo.Model;

namespace ZalriRo.Type
{
    // Note: object density, like, randomness in objects (rocks, grass, bush, etc.)
    public class TerrainDetailDensityPerformanceProperty : AbstractPerformanceProperty
    {
        /// <summary>
        /// Records each active terrain together with its current density, so the two lists share
        /// indices; terrains activated later are never tracked.
        /// </summary>
        public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
        {
            base.Initialize(parameters, model);
            // Replaces the 0.025 field default with the configured minimum step.
            _threshold = parameters.threshold;

            for (int i = 0; i < Terrain.activeTerrains.Length; i++)
            {
                _currentDensity.Add(Terrain.activeTerrains[i].detailObjectDensity);
                _terrains.Add(Terrain.activeTerrains[i]);
            }
            return this;
        }

        /// <summary>
        /// Rates only the first terrain's density, testing the highest limit first, so the limits
        /// are expected in descending order. The rating is recomputed only after ApplyDelta or Load
        /// sets the dirty flag.
        /// </summary>
        public override DiscretResultEnum Discretize()
        {
            if (_dirty)
            {
                if (_currentDensity.Count == 0)
                {
                    _currentDiscretResult = DiscretResultEnum.E;
                }
                else if (_currentDensity[0] >= _discretLimits[0]) _currentDiscretResult = DiscretResultEnum.PP;
                else if (_currentDensity[0] >= _discretLimits[1]) _currentDiscretResult = DiscretResultEnum.P;
                else if (_currentDensity[0] >= _discretLimits[2]) _currentDiscretResult = DiscretResultEnum.E;
                else if (_currentDensity[0] >= _discretLimits[3]) _currentDiscretResult = DiscretResultEnum.M;
                else _currentDiscretResult = DiscretResultEnum.MM;

                _dirty = false;
            }

            return _currentDiscretResult;
        }

        public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
        {
            // Caps each input at the time of its curve's last key, which requires each curve to
            // have at least one key.
            fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length - 1].time);
            fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length - 1].time);

            float _deltaFromDeltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
            float _deltaFromVariance = _varianceCurve.Evaluate(fpsVariance);
            // The two curve outputs multiply, so a zero from either curve cancels the step; for
            // example 0.5 and 0.2 give 0.1.
            float _delta = _deltaFromDeltaEsperance * _deltaFromVariance;
            _lastDelta = _delta;
            return _delta;
        }

        public override void ApplyDelta()
        {
            // Smaller steps are ignored: with a threshold of 0.025, a delta of 0.02 changes no
            // terrain and leaves the rating clean.
            if (Mathf.Abs(_lastDelta) >= _threshold)
            {
                for (int i = 0; i < _currentDensity.Count; i++)
                {
                    // For example, 0.95 + 0.1 clamps to 1.0.
                    _currentDensity[i] = Mathf.Clamp(_currentDensity[i] + _lastDelta, 0.1f, 1.0f);

                    // The model mirrors the first terrain, which is the one Discretize rates.
                    _model.detailDensity = _currentDensity[0];
                    _terrains[i].detailObjectDensity = _currentDensity[i];
                }
                _dirty = true;
            }
        }

        public override void Save()
        {
            // A model value of -1 is skipped, so nothing is stored in that case.
            if (_model.detailDensity != -1.0f) PlayerPrefs.SetFloat("Terrain_perf_detailObjectDensity", _model.detailDensity);
        }

        public override void Load()
        {
            if (PlayerPrefs.HasKey("Terrain_perf_detailObjectDensity"))
            {
                for (int i = 0; i < _terrains.Count; i++)
                {
                    // A single stored value, clamped to the same 0.1–1.0 range, is assigned to
                    // every terrain, its cached density and the model.
                    _model.detailDensity = _currentDensity[i] = _terrains[i].detailObjectDensity = Mathf.Clamp(PlayerPrefs.GetFloat("Terrain_perf_detailObjectDensity"), 0.1f, 1.0f);
                }
                _dirty = true;
            }
        }


        /// <summary>
        /// Index i holds the density last applied to terrain i in _terrains.
        /// </summary>
        List<float> _currentDensity = new List<float>();
        List<Terrain> _terrains = new List<Terrain>();

        /// <summary>
        /// Set by ComputeDelta and read by ApplyDelta; it is not reset, so a second ApplyDelta
        /// without a new ComputeDelta applies the same step again.
        /// </summary>
        float _lastDelta = 0.0f;

        float _threshold = 0.025f;
    }
}
