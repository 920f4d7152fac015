/*
 * Evaluates a cubic Hermite curve between two points with given end tangents: At gives the
 * position and TangentAt its derivative in t. Set replaces all four inputs on an existing
 * instance.
 */
using UnityEngine;

namespace Fentanor.Collections
{
	public class CubicHermiteSpline
	{
		private Vector3 _start = Vector3.zero;
		private Vector3 _end = Vector3.zero;
		
		private Vector3 _tangentStart = Vector3.zero;
		private Vector3 _tangentEnd = Vector3.zero;

		//http://en.wikipedia.org/wiki/Cubic_Hermite_spline


		public CubicHermiteSpline( Vector3 start, Vector3 end, Vector3 tangentStart, Vector3 tangentEnd)
		{
			_start = start;
			_end = end;
			
			_tangentEnd = tangentEnd;
			_tangentStart = tangentStart;
		}

		public void Set( Vector3 start, Vector3 end, Vector3 tangentStart, Vector3 tangentEnd)
		{
			_start = start;
			_end = end;
			
			_tangentEnd = tangentEnd;
			_tangentStart = tangentStart;
		}

		/// <summary>
		/// t is not clamped. At t = 0.5 the weights are 0.5, 0.125, 0.5 and -0.125, giving the
		/// midpoint of the ends shifted by an eighth of the tangent difference.
		/// </summary>
		public Vector3 At(float t)
		{
			// The basis is 2t³−3t²+1, t³−2t²+t, −2t³+3t², t³−t².
			float t3 = t * t * t;
			float t2 = t * t;

			return (2f*t3 - 3f*t2 + 1) * _start +
				(t3 - 2*t2 + t) * _tangentStart + 
				(-2*t3 + 3*t2) * _end + 
					(t3 - t2) * _tangentEnd; 
		}

		/// <summary>
		/// Derivative of the basis used in At; it returns tangentStart at t = 0 and tangentEnd at t
		/// = 1.
		/// </summary>
		public Vector3 TangentAt(float t)
		{
			float t3 = t * t * t;
			float t2 = t * t;
			
			return (6f*t2 - 6*t) * _start +
				(3f*t2 - 4*t+ 1) * _tangentStart + 
					(-6f*t2 + 6*t) * _end + 
					(3*t2 - 2*t) * _tangentEnd; 
		}
	}
}
