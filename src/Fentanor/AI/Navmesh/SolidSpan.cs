/*
 * Holds one vertical span of a column with its grid cell, world position, floor, ceil and surface
 * slope value. Walkability is derived in two places by the same rule: the slope value must be at
 * least the limit and the ceil above minWalkableY. Mergeable decides whether two spans in a column
 * touch or nest, and Merge folds one into this one.
 */
using UnityEngine;

namespace Fentanor.AI.Navmesh {
	//Span in a column defined by a floor and a ceil.
	public class SolidSpan : ISpan {
		
		#region properties
		public float normalDot { get{return _normalDot; } set { _normalDot = value; }}
		public float yposition {get{ return _yposition;} }
		public float xposition { get { return _xposition; } }
		public float zposition {get{ return _zposition;} }
		public float floor {get{ return _floor;} set { _floor = value; }}
		public float ceil {get{ return _ceil;} set { _ceil = value; }}
		public int x {get{ return _x;} set { _x = value; }}
		public int z {get{ return _z;} set { _z = value; }}
		public bool walkable {get{ return _walkable;} set { _walkable = value; }}
		public float minWalkableY { get { return _minWalkableY; } set { _minWalkableY = value; } }
		#endregion
		
		
		
		#region protected attributes
		//neigbourhood information
		protected int _x = 0;
		protected int _z = 0;
		
		//position infos
		protected float _ceil = 0;
		protected float _floor = 0;
		protected bool _walkable = true;
		protected float _maxDot = 0;
		protected float _normalDot = 1.0f;
		protected float _xposition = 0.0f;
		protected float _zposition = 0.0f;
		protected float _yposition = 0.0f;
		/// <summary>
		/// float.MinValue means that, by default, any ceil passes the height half of the
		/// walkability test.
		/// </summary>
		protected float _minWalkableY = float.MinValue;
		#endregion
		
		
		
		#region public methods
		/// <summary>
		/// Leaves the slope limit at 0, so later Merge calls test normalDot against 0.
		/// </summary>
		public SolidSpan() {}
		public SolidSpan(int x, int z, float xposition, float yposition, float zposition, float floor, float ceil, float normalDot, float maxDot, float minWalkableY) {
			_xposition = xposition;
			_zposition = zposition;
			_yposition = yposition;
			_x = x;
			_z = z;
			_floor = floor;
			_ceil = ceil;
			_normalDot = normalDot;
			_minWalkableY = minWalkableY;
			// Example: normalDot 0.9 with maxDot 0.7 and ceil 2 over minWalkableY 0 gives walkable
			// true; normalDot 0.5 would give false.
			_walkable = _normalDot >= maxDot && _ceil > _minWalkableY;
			_maxDot = maxDot;
		}

		/// <summary>
		/// The span with the higher ceil is top; on equal ceils this is top. The spans merge if the
		/// gap from top floor down to bottom ceil is at most spanMergeDelta, or top fully contains
		/// bottom. Example: bottom 0 to 1, top 1.2 to 2, delta 0.3 gives 0.2, so true.
		/// </summary>
		public bool Mergeable(ISpan ispan, float spanMergeDelta) {
			SolidSpan span = ispan as SolidSpan;
			SolidSpan top = span._ceil > _ceil ? span : this;
			SolidSpan bot = span._ceil <= _ceil ? span : this;
			return top._floor - bot._ceil <= spanMergeDelta || (top._ceil >= bot._ceil && top._floor <= bot._floor);
		}

		public void Merge(ISpan ispan) {
			SolidSpan span = ispan as SolidSpan;
			_floor = Mathf.Min(_floor, span._floor);
			// The slope value comes from whichever span has the higher ceil, its top surface, and
			// the larger one on a tie. It must be read before _ceil is widened below.
			if (_ceil == span._ceil)
				_normalDot = Mathf.Max(_normalDot, span._normalDot);
			else
				_normalDot = _ceil > span._ceil ? _normalDot : span._normalDot;
			_ceil = Mathf.Max(_ceil, span._ceil);
			_yposition = Mathf.Max(_yposition, span._yposition);
			_minWalkableY = Mathf.Min (_minWalkableY, span._minWalkableY);
			// Walkability is rebuilt with this span's own slope limit, not the other span's.
			_walkable = _normalDot >= _maxDot && _ceil > _minWalkableY;
		}
		#endregion
	}
}
