/*
 * Carries one Vector3 for each of p, a and d, and the Set methods pack each one as (force,
 * decrease, time). Add sums another stimulus into this one, and Reset zeroes all three.
 */
using UnityEngine;
using System;
using Fentanor.Util;

namespace Fentanor.AI.Core.Msa.Module
{
    [Serializable]
    public class Stimulus
    {
        public Vector3 p
        {
            get { return _p; }
        }

        public Vector3 a
        {
            get { return _a; }
        }

        public Vector3 d
        {
            get { return _d; }
        }

        /// <summary>
        /// SerializeField lets Unity save these private vectors, while code outside the class can
        /// only read them.
        /// </summary>
        [SerializeField]
        private Vector3 _p = new Vector3();
        [SerializeField]
        private Vector3 _a = new Vector3();
        [SerializeField]
        private Vector3 _d = new Vector3();

        public Stimulus()
        { }


        /// <summary>
        /// Adds component by component, so time sums as well: (0.5, 0.1, 2) plus (0.3, 0.2, 1)
        /// gives (0.8, 0.3, 3).
        /// </summary>
        public void Add(Stimulus stimulus)
        {
            _p += stimulus._p;
            _a += stimulus._a;
            _d += stimulus._d;
        }


        public void SetP(float force, float decrease, float time)
        {
            _p.Set(force, decrease, time);
        }


        public void SetA(float force, float decrease, float time)
        {
            _a.Set(force, decrease, time);
        }


        public void SetD(float force, float decrease, float time)
        {
            _d.Set(force, decrease, time);
        }


        public void Reset()
        {
            _p.Set(0, 0, 0);
            _a.Set(0, 0, 0);
            _d.Set(0, 0, 0);
        }

    }
}
