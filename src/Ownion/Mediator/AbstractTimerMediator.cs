/*
 * Mediator that owns the timers created through RegisterNewEvent, pausing and resuming them with
 * application focus and stopping them on destroy. Each timer is listed here and leaves the list
 * through its stopped signal.
 */
using Ownion.Context;
using Ownion.Type;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ownion.Mediator
{
    public abstract class AbstractTimerMediator : AbstractMediator
    {
        List<Ownion.Type.Timer> _timers = new List<Ownion.Type.Timer>();

        public Ownion.Type.Timer RegisterNewEvent(float tickTime, bool loop, params Action<Ownion.Type.Timer>[] values)
        {
            Ownion.Type.Timer timer = new Ownion.Type.Timer(tickTime, loop);
            _timers.Add(timer);
            for (int A = 0; A < values.Length; A ++)
                timer.ticked.Bind(values[A]);

            // The coroutine waits one frame before Start registers the timer with its context and
            // resets it.
            StartCoroutine(StartTimer(timer));
            timer.stopped.Bind(TimerStopped);
            return timer;
        }

        void TimerStopped(Ownion.Type.Timer timer)
        {
            int index = _timers.IndexOf(timer);
            if (index >= 0)
                _timers.RemoveAt(index);
        }

        public void OnApplicationFocus(bool focusState)
        {
            if(!focusState)
            {
                foreach(Ownion.Type.Timer timer in _timers)
                    timer.Pause();
            }
            else
            {
                foreach (Ownion.Type.Timer timer in _timers)
                    timer.Resume();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stopping fires stopped, which removes the timer from this list through TimerStopped,
            // so the loop runs backwards to keep the next index valid.
            for(int A = _timers.Count-1; A >= 0; A --)
            {
                _timers[A].Stop();
            }
            _timers.Clear();
        }
        IEnumerator StartTimer(Ownion.Type.Timer timer)
        {
            yield return null;
            timer.Start();

        }
    }

}
