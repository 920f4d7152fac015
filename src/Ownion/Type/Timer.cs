/*
 * Counts elapsed time fed in by its context and raises signals for ticks, loops, start and stop.
 * The context current at construction is kept; Start registers the timer with it and Stop removes
 * it, and while the timer is registered, Update advances a tick clock and a total clock.
 */
using Ownion.Context;
using Signal;
using System;
using UnityEngine;

namespace Ownion.Type
{
	public class Timer
	{
		Signal<Timer> _ticked = new Signal<Timer>();
		public Signal<Timer> looped { get { return _looped; } }
		public Signal<Timer> ticked { get { return _ticked; } }
		public Signal<Timer> started { get { return _started; } }
		public Signal<Timer> stopped { get { return _stopped; } }
		Signal<Timer> _started = new Signal<Timer>();
		Signal<Timer> _stopped = new Signal<Timer>();
		Signal<Timer> _looped = new Signal<Timer>();
		
        int _numLoop = 0;
        public int numLoop { get { return _numLoop; } }

        float _time = 0;
        float _tickTime = 0;
        float _currentTime = 0;
        float _totalTime = 0;

        float _initialTime = 0;

        int _numTick = 0;
        public bool isRunning { get { return _isRunning; } }
        bool _isRunning = false;

        public int numTick { get { return _numTick; } }
        public float currentTime { get { return _currentTime; } }
        public float totalTime { get { return _totalTime; } }
        public float time { get { return _time; } }

        AbstractContext _context = null;

		bool _loop = false;
        /// <summary>
        /// 時間を指定して、タイマーを作成する。ティックは指定時間ごとに呼ばれる。マルチスレッドの場合の安全性は考慮していない
        /// </summary>
		public Timer(float time, bool loop)
		{
			// With no tick interval given, one tick fires per full duration.
			_time = time;
            _initialTime = time;
			_loop = loop;
			_tickTime = time;
            _context = ContextHandler.GetInstance().CurrentContext;
		}
        /// <summary>
        /// 時間とティック間隔を指定して、タイマーを作成する。マルチスレッドの場合の安全性は考慮していない
        /// </summary>
        public Timer(float time, float tickTime, bool loop)
        {
            _time = time;
            _initialTime = time;
            _loop = loop;
            _tickTime = tickTime;
            _context = ContextHandler.GetInstance().CurrentContext;
        }
        /// <summary>
        /// ストップしているタイマーを含め、タイマーの時間をnumSeconds（絶対値）だけ延長する
        /// </summary>

        public void AddTime(float numSeconds)
        {
            // Reset, and so Start, restore the initial time, so time added before them is dropped.
            _time += Mathf.Abs(numSeconds);
        }
        /// <summary>
        /// タイマーを完全に止める
        /// </summary>
        public void Stop()
        {
            _isRunning = false;
            _numLoop = 0;
            _context.RemoveTimer(this);
            _stopped.Execute(this);
        }
        /// <summary>
        /// シグナルを開放する
        /// </summary>
        public void Dispose()
        {
            _stopped.Dispose();
            _started.Dispose();
            _ticked.Dispose();
            _looped.Dispose();
        }
        /// <summary>
        /// タイマーを一時停止する
        /// </summary>
        public void Pause()
        {
            // Only the flag changes, so the timer stays registered and Update returns early until
            // Resume.
            _isRunning = false;
        }
        /// <summary>
        /// 再生する
        /// </summary>
        public void Resume()
        {
            _isRunning = true;
        }
        /// <summary>
        /// タイマーをコンテキストに登録してスタートさせる
        /// </summary>
		public void Start()
		{
            _context.AddTimer(this);
			// Passing false fires started without the immediate tick that a plain Reset would also
			// fire.
			Reset(false);
		}
        /// <summary>
        /// タイマーをリセットする
        /// </summary>
        public void Reset(bool forceTick = true)
        {
            _time = _initialTime;
            _currentTime = 0;
            _totalTime = 0;
            _numTick = 0;
            _isRunning = true;

            _numLoop = 0;

            _started.Execute(this);
            if(forceTick)
                _ticked.Execute(this);

        }
        /// <summary>
        /// タイマーのアップデート処理
        /// </summary>

		internal void Update(float deltaTime)
		{
            if (!_isRunning)
                return;
            
            _currentTime += deltaTime;
			_totalTime += deltaTime;

			// At most one tick fires per Update, and the overshoot carries over: with tickTime 1,
			// currentTime 0.9 and deltaTime 0.3, one tick fires and currentTime becomes 0.2.
			if (_currentTime >= _tickTime)
			{
				_currentTime -= _tickTime;
				_numTick ++;
				_ticked.Execute(this);
			}

			// Checked after the tick, so a tick that falls on the end is raised before the loop or
			// stop.
			if (_totalTime >= _time)
			{
				if (_loop)
				{
					// Any overshoot past the duration is dropped here, and the tick clock is not
					// reset, so tick timing carries across loops.
					_totalTime = 0;
					_looped.Execute(this);
					_numLoop ++;
				}
				else
					Stop();
			}
		}
	}
}
