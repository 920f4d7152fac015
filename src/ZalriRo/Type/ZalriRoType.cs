/*
 * Defines the tunable parameter sets and the adjustable properties that the performance service
 * drives. Each property copies its curves and factors from a PerformancePropertyParameters entry
 * and accumulates priority from the FPS shortfall. It turns the shortfall and the variance into a
 * signed step through two AnimationCurves, applies that step to one engine setting, and reports a
 * cached five-level rating through Discretize. Save and Load keep the current value in PlayerPrefs
 * between runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalriRo.Model;

namespace ZalriRo.Type
{
	#region parameter
	[Serializable]
	public class PerformancePropertyParameters
	{
		public bool activate = true;
		public AnimationCurve deltaEsperanceCurve = new AnimationCurve();
		public AnimationCurve varianceCurve = new AnimationCurve();
		public AnimationCurve priorityCurve = new AnimationCurve();
		/// <summary>
		/// Up to four limits that Discretize checks in order. They must run from high to low for
		/// quality level and base map distance, and from low to high for camera far distance, so
		/// that every branch can be reached.
		/// </summary>
		public List<float> discretization = new List<float>();
		public float priorityFactor = 1f;
		public float threshold = 0f;
		/// <summary>
		/// Divides the skip count in the priority gain: with priorityFactor 1 and skipFactor 30,
		/// three skipped ticks raise the gain to 1.1.
		/// </summary>
		public float skipFactor = 30f;
		/// <summary>
		/// Camera layer whose cull distance a CameraLayerZFarPerformanceProperty adjusts; camera
		/// entries must set it to a valid index in the 32-entry layerCullDistances array.
		/// </summary>
		public int layer = -1;
	}

	public class PerformanceParameterLibrary : ScriptableObject
	{
		[Header("QualitySettings")]
		public PerformancePropertyParameters qualitySettings = new PerformancePropertyParameters();

		[Header("Terrain")]
		public PerformancePropertyParameters detailDensity = new PerformancePropertyParameters();
		public PerformancePropertyParameters distanceDensity = new PerformancePropertyParameters();
		public PerformancePropertyParameters baseMapDistance = new PerformancePropertyParameters();
		public PerformancePropertyParameters maximumLOD = new PerformancePropertyParameters();
		public PerformancePropertyParameters pixelError = new PerformancePropertyParameters();

		[Header("Camera Z Far")]
		public List<PerformancePropertyParameters> cameraZFarLayer = new List<PerformancePropertyParameters>();
	}
	#endregion

	#region abstract
	public abstract class AbstractPerformanceProperty
	{
		protected bool _dirty = false;
		/// <summary>
		/// Cached rating that Discretize returns while _dirty is false; it stays E until a load or
		/// an applied change marks the property dirty.
		/// </summary>
		protected DiscretResultEnum _currentDiscretResult = DiscretResultEnum.E;
		protected AnimationCurve _deltaEsperanceCurve = null;
		protected AnimationCurve _priorityCurve = null;
		protected AnimationCurve _varianceCurve = null;
		protected List<float> _discretLimits = null;
		protected PerformanceModel _model = null;
		protected float _priorityFactor = 1f;
		protected float _numSkip = 0f;
		protected float _skipFactor = 1f;
		protected float _priority = 0f;
		protected int _layerId = -1;
		public abstract DiscretResultEnum Discretize();
		public abstract float ComputeDelta(float fpsDeltaEsperance, float fpsVariance);
		public abstract void ApplyDelta();
		public abstract void Save();
		public abstract void Load();

		public virtual AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
		{
			_deltaEsperanceCurve = parameters.deltaEsperanceCurve;
			_varianceCurve = parameters.varianceCurve;
			_discretLimits = parameters.discretization;
			_priorityCurve = parameters.priorityCurve;
			_model = model;
			_priorityFactor = parameters.priorityFactor;
			_skipFactor = parameters.skipFactor;
			_layerId = parameters.layer;
			return this;
		}

		public virtual void UpdatePriority(float fpsDeltaEsperance)
		{
			// Adds the priority curve value at the shortfall, times priorityFactor plus
			// numSkip/skipFactor; this base class never lowers the total.
			_priority += _priorityCurve.Evaluate(fpsDeltaEsperance)*(_priorityFactor+_numSkip/_skipFactor);
		}

		public virtual float GetPriority()
		{
			return _priority;
		}

		public void Skipped()
		{
			_numSkip++;
		}

		public void ResetSkip()
		{
			_numSkip = 0f;
		}
	}
	#endregion

	public class CameraLayerZFarPerformanceProperty : AbstractPerformanceProperty
	{
		public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters,PerformanceModel model)
		{
			base.Initialize(parameters, model);
			// Snapshot of the enabled cameras; _currentZFar gets each camera's current cull
			// distance for the layer, so the two lists line up by index.
			_camera = new List<Camera>(Camera.allCameras);

			for(int i = 0; i < _camera.Count; i ++)
				_currentZFar.Add(_camera[i].layerCullDistances[parameters.layer]);

			return this;
		}

		private List<float> _currentZFar = new List<float>();
		private List<Camera> _camera = null;
		private float _lastDelta = 0;
		private float _threshold = 1f;

		public override DiscretResultEnum Discretize()
		{
			// Rates only the first camera's distance: shorter distances rate toward PP, longer
			// ones toward MM, and having no cameras rates E.
			if (_dirty)
			{
				if(_currentZFar.Count == 0)
					_currentDiscretResult = DiscretResultEnum.E;
				else if(_currentZFar[0] <= _discretLimits[0])
					_currentDiscretResult = DiscretResultEnum.PP;
				else if(_currentZFar[0] <= _discretLimits[1])
					_currentDiscretResult = DiscretResultEnum.P;
				else if(_currentZFar[0] <= _discretLimits[2])
					_currentDiscretResult = DiscretResultEnum.E;
				else if(_currentZFar[0] <= _discretLimits[3])
					_currentDiscretResult = DiscretResultEnum.M;
				else
					_currentDiscretResult = DiscretResultEnum.MM;

				_dirty = false;
			}
			return _currentDiscretResult;
		}
		
		public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
		{
			// Inputs above each curve's last key are clamped to that key's time, so each curve
			// needs at least one key. The step is the product of both curve values, for example
			// 0.5 times 2 gives 1.
			fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length-1].time);
			fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length-1].time);
			float deltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
			float deltaVariance = _varianceCurve.Evaluate(fpsVariance);
			float delta = deltaEsperance*deltaVariance;
			_lastDelta = delta;
			return delta;
		}

		public override void ApplyDelta()
		{
			// Only steps of magnitude 1 or more are applied, and each camera's distance is kept
			// within 100 to 250.
			if (Mathf.Abs(_lastDelta) >= _threshold)
			{
				for (int i = 0; i < _currentZFar.Count; i++)
				{
					// The cull distance array is copied, edited at the layer and assigned back
					// whole, because changes take effect only through the property setter.
					List<float> l = new List<float>(_camera[i].layerCullDistances);
					_currentZFar[i] = Mathf.Clamp(_currentZFar[i] + _lastDelta,100f,250f);
					l[_layerId] = _currentZFar[i];
					_camera[i].layerCullDistances = l.ToArray();
				}
				_dirty = true;
			}
		}

		public override void Save()
		{
			// Only the first camera's distance is stored, under a key built from the layer index.
			if(_currentZFar.Count > 0)PlayerPrefs.SetFloat("camera_"+_layerId+"_zFar", _currentZFar[0]);
		}

		public override void Load()
		{
			if(PlayerPrefs.HasKey("camera_"+_layerId+"_zFar"))
			{
				// The stored value, clamped to 100 to 250, is written to every camera and replaces
				// the values captured at initialization.
				for (int i = 0; i < _camera.Count; i++)
				{
					List<float> l = new List<float>(_camera[i].layerCullDistances);
					l[_layerId] = _currentZFar[i] = Mathf.Clamp(PlayerPrefs.GetFloat("camera_"+_layerId+"_zFar"),100f,250f);
					_camera[i].layerCullDistances = l.ToArray();
				}
				_dirty = true;
			}
		}
	}


	public class GraphicsLevelPerformanceProperty : AbstractPerformanceProperty
	{
		public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
		{
			base.Initialize(parameters, model);
			_threshold = parameters.threshold;
			// Starts from the model's quality level, which the model read from QualitySettings
			// when it was created.
			_currentLevel = model.graphicMode;
			return this;
		}

		private int _currentLevel = 0;
		private int _lastDelta = 0;
		private float _threshold = 1f;

		public override DiscretResultEnum Discretize()
		{
			if (_dirty)
			{
				// Higher levels rate toward PP: with limits 3, 2, 1, 0, level 3 is PP, level 1 is
				// E and level 0 is M.
				if(_currentLevel >=_discretLimits[0])
					_currentDiscretResult = DiscretResultEnum.PP;
				else if(_currentLevel >= _discretLimits[1])
					_currentDiscretResult = DiscretResultEnum.P;
				else if(_currentLevel >= _discretLimits[2])
					_currentDiscretResult = DiscretResultEnum.E;
				else if(_currentLevel >= _discretLimits[3])
					_currentDiscretResult = DiscretResultEnum.M;
				else
					_currentDiscretResult = DiscretResultEnum.MM;

				_dirty = false;
			}
			return _currentDiscretResult;
		}
		
		public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
		{
			fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length-1].time);
			fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length-1].time);
			float deltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
			float deltaVariance = _varianceCurve.Evaluate(fpsVariance);
			float delta = deltaEsperance*deltaVariance;
			// The step is truncated and clamped to -1..1, so 1.7 gives 1 and 0.9 gives 0.
			_lastDelta = Mathf.Clamp((int)delta, -1, 1);
			return delta;
		}
		
		public override void ApplyDelta()
		{
			if (Mathf.Abs(_lastDelta) >= _threshold)
			{
				// The new level is kept within 0 to 3 and written to QualitySettings, to this
				// property and to the model.
				int level = Mathf.Clamp(_currentLevel + _lastDelta, 0, 3);
				QualitySettings.SetQualityLevel(level);
				_currentLevel = level;
				_model.graphicMode = level;
				_dirty = true;
			}
			// Priority is cleared after every call, so this property must rebuild it from zero
			// before its next turn.
			_priority = 0f;
		}

		public override void Save()
		{
			PlayerPrefs.SetInt("GL_perf_lvl", _model.graphicMode);
		}

		/// <summary>
		/// Loading sets the model value, the current level and the quality level itself.
		/// </summary>
		public override void Load()
		{
			if(PlayerPrefs.HasKey("GL_perf_lvl"))
			{
				QualitySettings.SetQualityLevel(_currentLevel = _model.graphicMode = PlayerPrefs.GetInt ("GL_perf_lvl"));
				_dirty = true;
			}
		}
	}

	public class TerrainBaseMapDistPerformanceProperty : AbstractPerformanceProperty
	{
		public override AbstractPerformanceProperty Initialize(PerformancePropertyParameters parameters, PerformanceModel model)
		{
			base.Initialize(parameters, model);
			_threshold = parameters.threshold;
			// Captures Terrain.activeTerrains once; _currentBaseMapDist and _terrains line up by
			// index.
			for (int i = 0; i < Terrain.activeTerrains.Length; i++)
			{
				_currentBaseMapDist.Add(Terrain.activeTerrains[i].basemapDistance);
				_terrains.Add(Terrain.activeTerrains[i]);
			}

			return this;
		}

		private List<float> _currentBaseMapDist = new List<float>();
		private List<Terrain> _terrains = new List<Terrain>();
		private float _lastDelta = 0f;
		private float _threshold = 0.025f;

		public override DiscretResultEnum Discretize()
		{
			if (_dirty)
			{
				// Rates the first terrain's base map distance: longer distances rate toward PP,
				// and having no terrains rates E.
				if(_currentBaseMapDist.Count == 0)
					_currentDiscretResult = DiscretResultEnum.E;
				else if(_currentBaseMapDist[0] >= _discretLimits[0])
					_currentDiscretResult = DiscretResultEnum.PP;
				else if(_currentBaseMapDist[0] >= _discretLimits[1])
					_currentDiscretResult = DiscretResultEnum.P;
				else if(_currentBaseMapDist[0] >= _discretLimits[2])
					_currentDiscretResult = DiscretResultEnum.E;
				else if(_currentBaseMapDist[0] >= _discretLimits[3])
					_currentDiscretResult = DiscretResultEnum.M;
				else
					_currentDiscretResult = DiscretResultEnum.MM;

				_dirty = false;
			}
			return _currentDiscretResult;
		}
		
		public override float ComputeDelta(float fpsDeltaEsperance, float fpsVariance)
		{
			fpsDeltaEsperance = Mathf.Min(fpsDeltaEsperance, _deltaEsperanceCurve.keys[_deltaEsperanceCurve.keys.Length-1].time);
			fpsVariance = Mathf.Min(fpsVariance, _varianceCurve.keys[_varianceCurve.keys.Length-1].time);
			float deltaEsperance = _deltaEsperanceCurve.Evaluate(fpsDeltaEsperance);
			float deltaVariance = _varianceCurve.Evaluate(fpsVariance);
			float delta = deltaEsperance*deltaVariance;
			_lastDelta = delta;
			return delta;
		}
		
		public override void ApplyDelta()
		{
			if (Mathf.Abs(_lastDelta) >= _threshold)
			{
				for (int i = 0; i < _currentBaseMapDist.Count; i++)
				{
					// Each terrain moves by the step within 0 to 150, and the model mirrors the
					// first terrain's value for the debug display and for Save.
					_currentBaseMapDist[i] = Mathf.Clamp(_currentBaseMapDist[i]+_lastDelta,0f,150f);
					_model.basemapDistance = _currentBaseMapDist[0];
					_terrains[i].basemapDistance = _currentBaseMapDist[i];
				}
				_dirty = true;
			}
		}
		
		public override void Save()
		{
			// -1 is the model's starting value, so nothing is stored until a change has been
			// applied or loaded.
			if(_model.basemapDistance != -1f)
				PlayerPrefs.SetFloat("Terrain_perf_baseMapDist",_model.basemapDistance);
		}
		
		public override void Load()
		{
			if(PlayerPrefs.HasKey("Terrain_perf_baseMapDist"))
			{
				for (int i = 0; i < _terrains.Count; i++)
				{
					// The stored value, clamped to 0 to 150, is applied to every terrain and
					// mirrored in the model.
					_model.basemapDistance = _currentBaseMapDist[i] = _terrains[i].basemapDistance = Mathf.Clamp(PlayerPrefs.GetFloat("Terrain_perf_baseMapDist"),0f,150f);
				}
				_dirty = true;
			}
		}
	}

}
