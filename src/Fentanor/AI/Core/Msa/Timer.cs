/*
 * Measures time for the environment, which feeds Update with frame deltas while the timer is
 * registered. Ticks fire every tickTime seconds, and the run ends or loops once the total time
 * reaches time. Start registers the timer and resets it; Stop unregisters it.
 */
using UnityEngine;
using System;
using Signal;

namespace Fentanor.AI.Core.Msa {
	public class Timer {

		#region privateMembers

		private Signal<Timer> _ticked = new Signal<Timer>();
		private Signal<Timer> _started = new Signal<Timer>();
		private Signal<Timer> _stopped = new Signal<Timer>();
		private Signal<Timer> _looped = new Signal<Timer>();
		private int _numLoop = 0;
		private float _time = 0.0f;
		private float _tickTime = 0.0f;
		private float _currentTime = 0.0f;
		private float _totalTime = 0.0f;
		private float _initialTime = 0.0f;
		private int _numTick = 0;
		private bool _isRunning = false;
		private Environment _environment = null;
		private bool _loop = false;

		#endregion

		#region publicAccessors

		public Signal<Timer> looped { get { return _looped; } }
		public Signal<Timer> ticked { get { return _ticked; } }
		public Signal<Timer> started { get { return _started; } }
		public Signal<Timer> stopped { get { return _stopped; } }
		public int numLoop { get { return _numLoop; } }
		public bool isRunning { get { return _isRunning; } }
		public int numTick { get { return _numTick; } }
		public float currentTime { get { return _currentTime; } }
		public float totalTime { get { return _totalTime; } }
		public float time { get { return _time; } }

		#endregion

		#region publicMethods

		/// <summary>
		/// The tick interval equals the duration here, so there is one tick per run.
		/// </summary>
		public Timer(float time, bool loop, Environment environment) {
			_time = time;
			_initialTime = time;
			_loop = loop;
			_tickTime = time;
			_environment = environment;
		}

		public Timer(float time, float tickTime, bool loop, Environment environment) {
			_time = time;
			_initialTime = time;
			_loop = loop;
			_tickTime = tickTime;
			_environment = environment;
		}

		public void AddTime(float numSeconds) {
			// Negative values are made positive, so the duration can only grow; Reset restores the
			// initial duration.
			_time += System.Math.Abs(numSeconds);
		}

		public void Stop()
		{
			_isRunning = false;
			_numLoop = 0;
			_environment.RemoveTimer(this);
			_stopped.Execute(this);

		}

		public void Dispose()
		{
			_stopped.Dispose();
			_started.Dispose();
			_ticked.Dispose();
			_looped.Dispose();
		}

		public void Pause()
		{
			_isRunning = false;
		}

		public void Resume()
		{
			_isRunning = true;	
		}

		public void Start() {
			_environment.AddTimer(this);
			// Passes false, so starting raises started but no tick.
			Reset(false);
		}

		public void Reset(bool forceTick = true)
		{
			_time = _initialTime;
			_currentTime = 0.0f;
			_totalTime = 0.0f;
			_numTick = 0;
			_isRunning = true;
			_numLoop = 0;
			_started.Execute(this);
			if(forceTick)
				_ticked.Execute(this);
		}

		internal void Update(float deltaTime)
		{
			if(!_isRunning)
				return;

			_currentTime += deltaTime;
			_totalTime += deltaTime;
			// At most one tick fires per call. With tickTime 1, currentTime 0.8 and a delta of
			// 1.7, the sum 2.5 gives one tick and 1.5 carries over, which ticks again on the next
			// call.
			if(_currentTime >= _tickTime)
			{
				_currentTime -= _tickTime;
				++_numTick;
				_ticked.Execute(this);
			}
			if(_totalTime >= _time)
			{
				if(!_loop)
					Stop();
				else
				{
					// Any overshoot past time is discarded here, unlike the tick remainder, and
					// _numLoop is counted only after looped fires.
					_totalTime = 0.0f;
					_looped.Execute(this);
					++_numLoop;
				}
			}
		}

		#endregion
	}
}
