/*
 * Adjusts the heightmap pixel error of the terrains tracked at Initialize from frame-rate
 * statistics, and keeps each value between 8 and 64. ComputeDelta combines the two curve outputs
 * into a step for ApplyDelta, which applies it only when it reaches the threshold and then marks
 * the rating dirty. Discretize treats a lower error as a better rating. The model holds the first
 * terrain's error, which Save stores and Load restores onto all tracked terrains.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZalriRo.Model;

namespace ZalriRo.Type
{
    public class TerrainPixelErrorPerformanceProperty : AbstractPerformanceProperty
    {
        /// <summary>
        /// Fills the error list and the terrain list in step, one entry per active terrain.
        /// </summary>
        public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
        {
            base.Initialize(parameters, model);
            _threshold = parameters.threshold;

            for (int i = 0; i < Terrain.activeTerrains.Length; i++)
            {
                _currentPixelError.Add(Terrain.activeTerrains[i].heightmapPixelError);
                _terrains.Add(Terrain.activeTerrains[i]);
            }
            return this;
        }

        /// <summary>
        /// A lower error rates higher, so the limits are checked with &lt;= and must be ascending;
        /// only the first terrain counts, and an empty list gives E.
        /// </summary>
        public override DiscretResultEnum Discretize()
        {
            if (_dirty)
            {
                if (_currentPixelError.Count == 0)
                {
                    _currentDiscretResult = DiscretResultEnum.E;
                }
                else if (_currentPixelError[0] <= _discretLimits[0]) _currentDiscretResult = DiscretResultEnum.PP;
                else if (_currentPixelError[0] <= _discretLimits[1]) _currentDiscretResult = DiscretResultEnum.P;
                else if (_currentPixelError[0] <= _discretLimits[2]) _currentDiscretResult = DiscretResultEnum.E;
                else if (_currentPixelError[0] <= _discretLimits[3]) _currentDiscretResult = DiscretResultEnum.M;
                else _currentDiscretResult = DiscretResultEnum.MM;

                _dirty = false;
            }
            return _currentDiscretResult;
        }

        public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
        {
            // Each input is capped at the time of its curve's last key.
            fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length - 1].time);
            fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length - 1].time);

            float _deltaFromDeltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
            float _deltaFromVariance = _varianceCurve.Evaluate(fpsVariance);
            // The step is the product of the expectation-curve output and the variance-curve
            // output.
            float _delta = _deltaFromDeltaEsperance * _deltaFromVariance;
            _lastDelta = _delta;
            return _delta;
        }

        public override void ApplyDelta()
        {
            // Steps smaller than the threshold leave every terrain and the cached rating
            // unchanged.
            if (Mathf.Abs(_lastDelta) >= _threshold)
            {
                for (int i = 0; i < _currentPixelError.Count; i++)
                {
                    // For example, 60 + 10 clamps to 64, and 10 - 5 clamps to 8.
                    _currentPixelError[i] = Mathf.Clamp(_currentPixelError[i] + _lastDelta, 8.0f, 64.0f);

                    _model.pixelError = _currentPixelError[0];
                    _terrains[i].heightmapPixelError = _currentPixelError[i];
                }
                _dirty = true;
            }
        }

        public override void Save()
        {
            // Skipped while the model holds -1.
            if (_model.pixelError != -1.0f) PlayerPrefs.SetFloat("Terrain_perf_pixelError", _model.pixelError);
        }

        public override void Load()
        {
            if (PlayerPrefs.HasKey("Terrain_perf_pixelError"))
            {
                for (int i = 0; i < _terrains.Count; i++)
                {
                    // The stored value is clamped to 8–64 and applied everywhere at once, then the
                    // rating is marked dirty.
                    _model.pixelError = _currentPixelError[i] = _terrains[i].heightmapPixelError = Mathf.Clamp(PlayerPrefs.GetFloat("Terrain_perf_pixelError"), 8.0f, 64.0f);
                }
                _dirty = true;
            }
        }

        List<float> _currentPixelError = new List<float>();
        List<Terrain> _terrains = new List<Terrain>();

        /// <summary>
        /// Carries the step from ComputeDelta to ApplyDelta; it is not cleared after use.
        /// </summary>
        float _lastDelta = 0.0f;

        float _threshold = 0.025f;
    }
}
