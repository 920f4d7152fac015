/*
 * Turns a graph's waypoint sequence into a smoothed polyline on the x–z plane. ExtractOrderedList
 * cuts the waypoints into runs that move monotonically along x or z. InterpolateSubListCubicSpline
 * fits a natural cubic spline to each run of three or more points, in a frame where the run's axis
 * increases. InterpolateCubicSpline samples those splines back into world coordinates. _splines is
 * filled and consumed in the same run order, and output points have y = 0.
 */
using System.Collections.Generic;

using UnityEngine;

using Fentanor.Type;
using Fentanor.Debug;

namespace Fentanor.Collections
{
	public class WaypointCollection
	{
		/// <summary>
		/// Direction of a run; the Y members test the waypoints' z coordinate.
		/// </summary>
		private enum OrderedListType
		{
			INCREASE_X,
			DECREASE_X,
			INCREASE_Y,
			DECREASE_Y
		}
		
		public List< GraphNode< Vector3 > > waypoints{ get{ return _waypoints; } }
		
		/// <summary>
		/// The graph fills _waypoints through the ref argument, and every run index below refers to
		/// positions in that list.
		/// </summary>
		public WaypointCollection( Graph< Vector3 > waypoints )
		{
			_waypointsGraph = waypoints;
			_waypointsGraph.IsList( true, ref _waypoints );
		}
		
		/// <summary>
		/// Each entry is (first index, last index, direction). For example, x values 0,1,2,1 with
		/// constant z give (0,2,INCREASE_X) and then (2,3,DECREASE_X); with fewer than two
		/// waypoints the list stays empty.
		/// </summary>
		public void ExtractOrderedList()
		{
			_orderedList.Clear();
			
			Tuple< int, int, OrderedListType > increaseX	= new Tuple< int, int, OrderedListType >( 0, -1, OrderedListType.INCREASE_X );
			Tuple< int, int, OrderedListType > decreaseX	= new Tuple< int, int, OrderedListType >( 0, -1, OrderedListType.DECREASE_X );
			Tuple< int, int, OrderedListType > increaseY	= new Tuple< int, int, OrderedListType >( 0, -1, OrderedListType.INCREASE_Y );
			Tuple< int, int, OrderedListType > decreaseY	= new Tuple< int, int, OrderedListType >( 0, -1, OrderedListType.DECREASE_Y );
			
			// Each pass tracks four candidate runs starting at the same index; the first test that
			// fails closes that candidate at i-1, and the last waypoint closes a run it continues at i.
			// A breakSmoothness flag closes the runs at the flagged waypoint, unless a run starts there.
			for( int i = 1; i < _waypoints.Count; ++i )
			{
				Vector3 current = _waypoints[i].Content;
				Vector3 prev = _waypoints[i-1].Content;
				bool breakSmoothness = i-1 > increaseX.v0 && _waypoints[i-1].DataContainer.Get<bool>("breakSmoothness");
				
				// The "X" candidates compare x and the "Y" candidates compare z.
				if( increaseX.v1 == -1 && ( current.x <= prev.x || (i == _waypoints.Count-1) || breakSmoothness ) )
					increaseX.v1 = current.x > prev.x && !breakSmoothness ? i : i-1;
				
				if( decreaseX.v1 == -1 && ( current.x >= prev.x || (i == _waypoints.Count-1) || breakSmoothness ) )
					decreaseX.v1 = current.x < prev.x && !breakSmoothness ? i : i-1;
					
				if( increaseY.v1 == -1 && ( current.z <= prev.z || (i == _waypoints.Count-1) || breakSmoothness ) )
					increaseY.v1 = current.z > prev.z && !breakSmoothness ? i : i-1;
				
				if( decreaseY.v1 == -1 && ( current.z >= prev.z || (i == _waypoints.Count-1) || breakSmoothness ) )
					decreaseY.v1 = current.z < prev.z && !breakSmoothness ? i : i-1;				
					
					if( increaseX.v1 != -1 && increaseY.v1 != -1 && decreaseX.v1 != -1 && decreaseY.v1 != -1 )
					{
						// Once all four candidates have closed, the one reaching furthest wins;
						// ties go to INCREASE_X, DECREASE_X, INCREASE_Y, DECREASE_Y in that order.
						if( increaseX.v1 >= Mathf.Max( increaseY.v1, decreaseX.v1, decreaseY.v1) )
							_orderedList.Add( new Tuple<int, int, OrderedListType>( increaseX.v0, increaseX.v1, OrderedListType.INCREASE_X ) );
						else if( decreaseX.v1 >= Mathf.Max( increaseX.v1, increaseY.v1, decreaseY.v1) )
							_orderedList.Add( new Tuple<int, int, OrderedListType>( decreaseX.v0, decreaseX.v1, OrderedListType.DECREASE_X ) );
						else if( increaseY.v1 >= Mathf.Max( decreaseX.v1, increaseX.v1, decreaseY.v1 ) )
							_orderedList.Add( new Tuple<int, int, OrderedListType>( increaseY.v0, increaseY.v1, OrderedListType.INCREASE_Y  ) );
						else if( decreaseY.v1 >= Mathf.Max( increaseY.v1, decreaseX.v1, increaseX.v1 ) )
							_orderedList.Add( new Tuple<int, int, OrderedListType>( decreaseY.v0, decreaseY.v1, OrderedListType.DECREASE_Y  ) );
						
						// Stepping back one makes the next run start on this run's last waypoint,
						// so consecutive runs share an endpoint; a run that ends on the final
						// waypoint, or on its own start (a repeated waypoint), skips the overlap.
						if( Mathf.Max( increaseX.v1, increaseY.v1, decreaseX.v1, decreaseY.v1 ) == i - 1 && i - 1 > increaseX.v0 )
							i -= 1;
							
						increaseX.Set(i, -1);
						decreaseX.Set(i, -1);
						increaseY.Set(i, -1);
						decreaseY.Set(i, -1);
					}
			}
		}
		
		/// <summary>
		/// Returns about ten samples per spline segment, plus the first waypoint of each short run
		/// and the final waypoint once. Runs are reused when present, so ExtractOrderedList must be
		/// called again after the waypoints change.
		/// </summary>
		public List< Vector3 > InterpolateCubicSpline()
		{
			_splines.Clear();
			
			if( _orderedList.Count == 0 )
				ExtractOrderedList();
			
			List< Vector3 > subListWaypoints = new List< Vector3 >();
			
			for(int i = 0; i < _orderedList.Count; ++i)
			{
				// New Coordinate System Normalize.
				subListWaypoints.Clear();

				for(int j = _orderedList[i].v0; j <= _orderedList[i].v1; ++j)
				{
					// Maps each run into a frame whose x grows along the run and whose z is the
					// other world axis; for example, a DECREASE_Y point (3,0,5) becomes (-5,0,3).
					switch( _orderedList[i].v2 )
					{
						case OrderedListType.INCREASE_X:
							subListWaypoints.Add( new Vector3(  _waypoints[j].Content.x,  0,  _waypoints[j].Content.z ) );
							break;
						case OrderedListType.DECREASE_X:
							subListWaypoints.Add( new Vector3( -_waypoints[j].Content.x,  0,  _waypoints[j].Content.z ) );
						    break;
						case OrderedListType.INCREASE_Y:
							subListWaypoints.Add( new Vector3(  _waypoints[j].Content.z,  0,  _waypoints[j].Content.x ) );
						    break;
						case OrderedListType.DECREASE_Y:
							subListWaypoints.Add( new Vector3( -_waypoints[j].Content.z,  0,  _waypoints[j].Content.x ) );
						    break;
					}
				}
				
				InterpolateSubListCubicSpline( subListWaypoints );
			}
			
			List< Vector3 > vec = new List< Vector3 >();			
			int splineIdx = 0;
			
			// ReNormalize.
			for(int i = 0; i < _orderedList.Count; ++i)
			{
				// Runs of one or two waypoints got no spline, so only their first waypoint is
				// emitted; their end is the next run's start or the final waypoint. This test must
				// match the Count <= 2 check in InterpolateSubListCubicSpline, or splineIdx falls
				// out of step.
				if( _orderedList[i].v1 - _orderedList[i].v0 < 2 )
				{
					Vector3 begin = _waypoints[_orderedList[i].v0].Content;
					Vector3 end   = _waypoints[_orderedList[i].v1].Content;
					vec.Add( begin );
				}
				else
				{
					for( int j = _orderedList[i].v0; j < _orderedList[i].v1; ++j )
					{
						Vector3 begin = _waypoints[j].Content;
						Vector3 end   = _waypoints[j+1].Content;
						
						// Sampling steps by a tenth of the segment along the run's axis and stops
						// before end, which the next segment or the final append supplies. For
						// example, x from 2 to 4 steps by 0.2.
						float xStep = Mathf.Abs( end.x - begin.x );
						float yStep = Mathf.Abs( end.z - begin.z );
						float y, x;
						
						switch( _orderedList[i].v2 )
						{
							case OrderedListType.INCREASE_X:
								for( x = begin.x; x < end.x; x += xStep / 10 )
								{
									y = _splines[ splineIdx ].Evaluate( x );
									vec.Add( new Vector3( x, 0, y ) );
								}
								break;
							case OrderedListType.DECREASE_X:
								for( x = begin.x; x > end.x; x -= xStep / 10 )
								{
									// The spline was built on -x, so it is evaluated at -x while
									// the world x is kept.
									y = _splines[ splineIdx ].Evaluate( -x );
									vec.Add( new Vector3( x, 0, y ) );
								}
								break;
							case OrderedListType.INCREASE_Y:
								for( y = begin.z; y < end.z; y += yStep / 10 )
								{
									// For z runs the spline maps z to x.
									x = _splines[ splineIdx ].Evaluate( y );
									vec.Add( new Vector3( x, 0, y ) );
								}
								break;
							case OrderedListType.DECREASE_Y:
								for( y = begin.z; y > end.z; y -= yStep / 10 )
								{
									x = _splines[ splineIdx ].Evaluate( -y );
									vec.Add( new Vector3( x, 0, y ) );
								}
								break;
						}
						
						splineIdx++;
					}
				}
			}
			
			vec.Add( _waypoints[ _waypoints.Count - 1 ].Content );
			
			return vec;
		}
		
		/// <summary>
		/// Fits a natural cubic spline to points with strictly increasing x, using their z as the
		/// value, and appends one CubicSpline per gap to _splines; two or fewer points add nothing.
		/// </summary>
		private void InterpolateSubListCubicSpline( List< Vector3 > waypoints )
		{
			if( waypoints.Count <= 2 )
				return;
			
			float[] input  = new float[ waypoints.Count ];
			float[] output = new float[ waypoints.Count ];
			
			float[] c      = new float[ waypoints.Count ];
			float[] d      = new float[ waypoints.Count ];
			float[] k      = new float[ waypoints.Count ];
			
			float[] b      = new float[ waypoints.Count ];
			float[] e      = new float[ waypoints.Count ];
			float[] step   = new float[ waypoints.Count ];
			float[] error  = new float[ waypoints.Count ];
			
			c[0]  = 1.0f;
			d[0]  = 0f;
			k[0]  = 0f;
			input[0] = waypoints[0].z;
			input[ waypoints.Count-1] = waypoints[ waypoints.Count-1].z;
			
			// step holds the gaps between knot x values, which must be nonzero, and error holds
			// the right-hand side of the tridiagonal system.
			step[0] = waypoints[1].x - waypoints[0].x;
			
			for( int i = 1; i < waypoints.Count - 1; ++i )
			{
				input[i] = waypoints[i].z;
				step[i] = waypoints[i+1].x - waypoints[i].x;
				error[i] = 3 / step[i] * (waypoints[i+1].z - input[i]) - 3 / step[i-1] * (input[i] - input[i-1]);
			}
			
			// This is the forward sweep of the tridiagonal solve, with c as the pivot, d as the
			// normalised upper diagonal and k as the reduced right-hand side. The first and last
			// indexes are pinned for zero curvature at both ends.
			for( int i = 1; i < waypoints.Count - 1; ++i )
			{
				c[i] = 2.0f * ( waypoints[i+1].x - waypoints[i-1].x ) - step[i-1]*d[i-1];
				d[i] = step[i] / c[i];
				k[i] = (error[i] - step[i-1] * k[i-1]) / c[i];
			}
			
			c[ waypoints.Count -1] = 1.0f;
			k[ waypoints.Count -1] = 0f;
			output[ waypoints.Count -1] = 0f;
			
			// Back substitution gives output (quadratic coefficient), then b (linear) and e
			// (cubic). For example, points (0,0),(1,1),(2,0) give output 0,-1.5,0, b 1.5,0 and e
			// -0.5,0.5, so the first piece is 1.5t − 0.5t³.
			for( int i = waypoints.Count - 2; i >= 0; --i )
			{
				output[i] = k[i] - d[i]*output[i+1];
				b[i] = (input[i+1] - input[i]) / step[i] - step[i]*(output[i+1] + 2*output[i]) / 3.0f;
				e[i] = (output[i+1] - output[i]) / (3.0f*step[i]);
			}
			
			for(int i = 0; i < waypoints.Count-1; ++i )
			{
				// The arguments are the constant, linear, quadratic and cubic coefficients, and
				// the knot x that t is measured from.
				_splines.Add( new CubicSpline( input[i], b[i], output[i], e[i], waypoints[i].x ) );
			}
		}
		
		List< GraphNode< Vector3 > > _waypoints = new List<  GraphNode< Vector3 > >();
		Graph< Vector3 > _waypointsGraph = null;
		
		/// <summary>
		/// Runs found by ExtractOrderedList; InterpolateCubicSpline recomputes them only when this
		/// list is empty.
		/// </summary>
		List< Tuple< int, int, OrderedListType > > _orderedList = new List< Tuple< int, int, OrderedListType > >();
		/// <summary>
		/// Splines of all long runs laid end to end; cleared and rebuilt on each
		/// InterpolateCubicSpline call.
		/// </summary>
		List< CubicSpline > _splines = new List< CubicSpline >();
	}
}
