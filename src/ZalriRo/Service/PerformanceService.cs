/*
 * Adapts rendering settings to the measured frame rate. Start builds one performance property per
 * activated parameter set, loads their saved values, builds the resolution list and starts two
 * repeating timers. While a session runs, Update sums per-frame FPS. Every half second
 * TimerTickedHandler turns that sum into a ten-sample FPS history, raises each property's priority
 * and adjusts the properties above the cutoff. When the session ends (20 seconds the first time, 2
 * seconds afterwards), the properties are saved and sampling stops until the 60-second timer
 * restarts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ownion;
using Ownion.Model;
using Ownion.Service;
using Ownion.Type;
using Signal;
using ZalriRo;
using ZalriRo.Model;
using ZalriRo.Type;

namespace ZalriRo.Service
{
	public class PerformanceService : AbstractService
	{
		public PerformanceService(PerformanceParameterLibrary library)
		{
			_library = library;
		}

		/// <summary>
		/// Static, so the delay and the duration are shared by every instance; Update lowers the
		/// duration to 2 seconds after the first session.
		/// </summary>
		private static float _performanceComputationDelay = 60f;
		private static float _performanceComputationDuration = 20f;

		private PerformanceModel _performanceModel = null;
		private Timer _timer = null;
		private Timer _performanceComputationTimer = null;
		private int _numFrame = 0;
		private float _lastTime = 0f;
		private float _accu = 0f;
		/// <summary>
		/// Last ten half-second FPS averages, newest at index 0. The list is seeded with 30, so the
		/// first mean and variance are 30 and 0 and are not pulled down by empty slots.
		/// </summary>
		private List<float> _fps = new List<float>{30f,30f,30f,30f,30f,30f,30f,30f,30f,30f};
		

		private PerformanceParameterLibrary _library = null;
		private List<AbstractPerformanceProperty> _properties = new List<AbstractPerformanceProperty>();

		private float _totalTime = 0f;

		public override void Start()
		{

			_performanceModel = GetModel<PerformanceModel>();
			_performanceModel.terrains = new List<Terrain>(UnityEngine.Object.FindObjectsOfType<Terrain>());
			_performanceModel.state = ModelState.READY;

			if (_library != null)
			{
				//##################################################
				// QualitySettings
				//##################################################
				if (_library.qualitySettings.activate)
					_properties.Add(new GraphicsLevelPerformanceProperty().Initialize(_library.qualitySettings, _performanceModel));

				//##################################################
				// Terrain Detail Density
				//##################################################
				if (_library.detailDensity.activate)
					_properties.Add(new TerrainDetailDensityPerformanceProperty().Initialize(_library.detailDensity,_performanceModel));

				//##################################################
				// Terrain Detail Distance
				//##################################################
				if (_library.distanceDensity.activate)
					_properties.Add(new TerrainDetailDistancePerformanceProperty().Initialize(_library.distanceDensity,_performanceModel));

				//##################################################
				// Terrain BaseMap Distance
				//##################################################
				if (_library.baseMapDistance.activate)
					_properties.Add(new TerrainBaseMapDistPerformanceProperty().Initialize(_library.baseMapDistance,_performanceModel));

				//##################################################
				// Terrain Maximum LOD
				//##################################################
				if (_library.maximumLOD.activate)
					_properties.Add(new TerrainMaximumHeightLODPerformanceProperty().Initialize(_library.maximumLOD,_performanceModel));

				//##################################################
				// Terrain Pixel Error
				//##################################################
				if (_library.pixelError.activate)
					_properties.Add(new TerrainPixelErrorPerformanceProperty().Initialize(_library.pixelError, _performanceModel));


				//##################################################
				// Camera Far Plane
				//##################################################
				for (int i = 0; i < _library.cameraZFarLayer.Count; i++)
				{
					if (_library.cameraZFarLayer[i].activate)
						_properties.Add(new CameraLayerZFarPerformanceProperty().Initialize(_library.cameraZFarLayer[i], _performanceModel));
				}
			}

			// Load runs after every Initialize, because loading writes into the per-camera and
			// per-terrain lists that Initialize fills.
			for (int i = 0; i < _properties.Count; i++)
			{
				_properties[i].Load();
			}

			ComputePossibleResolution();

			_lastTime = Time.realtimeSinceStartup;

			// The 60-second timer restarts sampling, and the 0.5-second timer closes each FPS
			// sample.
			_performanceComputationTimer = new Timer(_performanceComputationDelay, true);
			_performanceComputationTimer.ticked.Bind(PerformanceComputationTimerTicked);
			_performanceComputationTimer.Start();

			_timer = new Timer(0.5f, true);
			_timer.ticked.Bind(TimerTickedHandler);
			_timer.Start();
		}

		private void PerformanceComputationTimerTicked(Timer timer)
		{
			// Starts a fresh session: the history is reseeded at 30, and _lastTime is reset so the
			// first frame time does not include the idle minute.
			_numFrame = 0;
			_accu = 0;
			for(int i = 0; i < 10; i++)
				_fps[i] = 30f;

			_lastTime = Time.realtimeSinceStartup;
			_timer.ticked.Bind(TimerTickedHandler);
			_timer.Start();
			ChangeUpdateMode(ServiceUpdateMode.FRAME_UPDATE);
		}

		private void ComputePossibleResolution()
		{
			if(!PerformanceModel.resolutionInitialized)
			{
				PerformanceModel.resolutionInitialized = true;
				PerformanceModel.startResolution = Screen.currentResolution;

				float width = PerformanceModel.startResolution.width;
				float height = PerformanceModel.startResolution.height;
				float factor = 1f;
				while(factor >= 0.7f)
				{
					PerformanceModel.resolutions.Add(new ScreenResolution((int)(height * factor), (int)(width * factor)));
					factor -= 0.1f;
				}
			}
		}

		public override void Update()
		{
			if(_timer != null)
			{
				// Adds this frame's instantaneous FPS. TimerTickedHandler later divides the sum by
				// _numFrame, so 15 frames of 1/30 s give 450 / 15 = 30.
				_accu += 1f / (Time.realtimeSinceStartup-_lastTime);
				_numFrame++;
				_totalTime += Time.realtimeSinceStartup-_lastTime;
				_lastTime = Time.realtimeSinceStartup;

				// Ends the session: properties persist their values and the half-second handler is
				// unbound, so the restart in PerformanceComputationTimerTicked does not bind it
				// twice.
				if(_totalTime > _performanceComputationDuration)
				{
					_totalTime = 0f;
					_performanceComputationDuration = 2f;
					for (int i = 0; i < _properties.Count; i++)
					{
						_properties[i].Save();
					}
					_timer.ticked.Unbind(TimerTickedHandler);
					_timer.Stop();
					ChangeUpdateMode(ServiceUpdateMode.MONITORING);
				}
			}
		}

		#region timer
		private void TimerTickedHandler(Timer timer)
		{
			// Inserting at the front and removing index 10 keeps exactly ten entries.
			_fps.Insert(0, _accu/_numFrame);
			_fps.RemoveAt(10);
			_numFrame = 0;
			_accu = 0;
			ComputeFpsIndicator();
			List<AbstractPerformanceProperty> active = new List<AbstractPerformanceProperty>();

			for (int i = 0; i < _properties.Count; i++)
			{
				// 30 minus the mean FPS is the shortfall against 30 FPS; it is 6 at 24 FPS and -5
				// at 35 FPS. A property below the 0.8 cutoff records a skip, which raises its
				// later priority gain.
				_properties[i].UpdatePriority(30f-_performanceModel.esperance);
				if(_properties[i].GetPriority() >= 0.8f)
					active.Add(_properties[i]);
				else
					_properties[i].Skipped();
			}


			for (int i = 0; i < active.Count; i++)
			{
				// Being adjusted clears the skip count, so the skip bonus builds only while a
				// property keeps losing out.
				active[i].ResetSkip();
				active[i].ComputeDelta(30f-_performanceModel.esperance,_performanceModel.variance);
				active[i].ApplyDelta();
			}

			// Resolution is only reconsidered during the first, 20-second session.
			if(_performanceComputationDuration == 20f)
				ComputeResolution();
		}
		#endregion

		#region performance

		private void ComputeFpsIndicator()
		{
			// Population mean and variance over the ten samples: five samples of 20 and five of 30
			// give a mean of 25 and a variance of 25.
			float fpsEsperance = (_fps[0]+_fps[1]+_fps[2]+_fps[3]+_fps[4]+_fps[5]+_fps[6]+_fps[7]+_fps[8]+_fps[9])/10f;
			float fpsVariance = 0f;
			for (int i = 0; i < 10; i++)
			{
				fpsVariance += (_fps[i]-fpsEsperance)*(_fps[i]-fpsEsperance);
			}
			fpsVariance /= 10f;

			_performanceModel.esperance = fpsEsperance;
			_performanceModel.variance = fpsVariance;

			_performanceModel.statisticDataChanged.Execute(true);
		}

		private void ComputeResolution()
		{
			// Only a steady (variance at most 0.5) but slow (below 21 FPS) frame rate can lower
			// the resolution, and only when at least one property exists to score.
			if(_performanceModel.variance <= 0.5f && _properties.Count > 0 && _performanceModel.esperance < 21f)
			{
				float discretResult =0;
				for (int i = 0; i < _properties.Count; i++)
				{
					// Each discrete result is cast to int and averaged; an average of 1 or less
					// lowers the resolution by one step.
					discretResult += (int)_properties[i].Discretize();
				}
				discretResult /= _properties.Count;
				_performanceModel.globalPerformanceScore = discretResult;

				if(discretResult <= 1f)
					_performanceModel.DowngradeResolution();
			}
		}
		
		#endregion

		#region state
		/// <summary>
		/// Stopping pauses both timers and saves every property, so the current settings persist
		/// even in the middle of a session.
		/// </summary>
		public override void Stop()
		{
			if (_performanceComputationTimer != null)
				_performanceComputationTimer.Pause();
			
			if (_timer != null)
				_timer.Pause();

			for (int i = 0; i < _properties.Count; i++)
			{
				_properties[i].Save();
			}
		}

		public override void Resumed()
		{
			if (_performanceComputationTimer != null)
				_performanceComputationTimer.Resume();

			if (_timer != null)
				_timer.Resume();
		}

		public override void Paused()
		{
			if (_performanceComputationTimer != null)
				_performanceComputationTimer.Pause();

			if (_timer != null)
				_timer.Pause();
		}

		public override void Destroy()
		{
			if (_performanceComputationTimer != null)
				_performanceComputationTimer.Dispose();

			if (_timer != null)
				_timer.Dispose();
		}
		#endregion
	}
}
