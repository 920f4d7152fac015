/*
 * Models one walkable open span in a grid cell. It links to at most four side neighbours in fixed
 * directions and to the region it belongs to. Side neighbours are stored in both spans: whoever
 * links two spans must fill both sides, and Destroy clears both sides. Diagonal neighbours are not
 * stored but found through two side links, so GetNeighbour can give an eight-way view. The cached
 * neighbour count is only refreshed by ComputeNumNeighbours. Callers must run it after they change
 * the array returned by neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentanor.AI.Navmesh {
	// Span in a column defined by it's floor only.
	// Neigbours span of an open span are open span.
	// If span has less than 4 neigbours then it's part of the navmesh border (might not be the case for huge slope)
	public class OpenSpan : SolidSpan {

		/// <summary>
		/// Starting value of borderDistance, so every span has this value until some code sets it.
		/// </summary>
		public static readonly int NO_INFORMATION = -2;
		public static readonly int NEED_INIT = -1;
		public static readonly int BORDER = 0;


		#region properties
		/// <summary>
		/// The position given to the constructor; worldPosition can move the span later without
		/// changing this.
		/// </summary>
		public Vector3 originalPosition { get { return _originalPosition; } }
		public Vector3 worldPosition { get { return new Vector3(_xposition, _yposition, _zposition); } set { _xposition = value.x; _yposition = value.y; _zposition = value.z; } }
		public bool regionBorder { get { return _regionBorder; } set { _regionBorder = value; } }
		public int id { get { return _id; } }
		/// <summary>
		/// The setter keeps the cached region id in step, with -1 meaning no region, so
		/// relatedRegionId never needs the Region object.
		/// </summary>
		public Region relatedRegion { get { return _relatedRegion; } set { _relatedRegion = value; _relatedRegionId = _relatedRegion == null ?  -1 : _relatedRegion.id; } }
		public int relatedRegionId { get { return _relatedRegionId; } }
		public int borderDistance { get { return _borderDistance; } set { _borderDistance = value; } }
		public int numNeighbours { get { return _numNeighbours; } }
		/// <summary>
		/// This returns the live array, so writes into it change links directly and leave
		/// numNeighbours stale.
		/// </summary>
		public OpenSpan[] neighbours { get { return _neighbours; } }
		#endregion


		#region protected members
		private OpenSpan[] _neighbours = new OpenSpan[4] { null, null, null, null }; //ordered in clockwise order starting with 0 to the left
		private int _numNeighbours = 0;
		private int _borderDistance = NO_INFORMATION; // Only Open Span have this field because it is used for filltering and maybe other stuff.
		private Region _relatedRegion = null;
		private int _relatedRegionId = -1;
		private bool _regionBorder = false; // for closing regions
		/// <summary>
		/// The static counter is shared by all instances and never reset here, so each span built
		/// in a run gets the next number.
		/// </summary>
		private int _id = _ids++;
		private Vector3 _originalPosition = Vector3.zero;
		private static int _ids = 0;
		#endregion


		#region public methods
		/// <summary>
		/// Only the default base constructor runs. walkable is taken as given, and normalDot, the
		/// slope limit and minWalkableY keep their defaults.
		/// </summary>
		public OpenSpan(int x, int z, float xposition, float yposition, float zposition, float floor, float ceil, bool walkable) {
			_x = x;
			_z = z;
			_xposition = xposition;
			_zposition = zposition;
			_yposition = yposition;
			_floor = floor;
			_ceil = ceil;
			_walkable = walkable;
			_neighbours[0] = null;_neighbours[1] = null;_neighbours[2] = null;_neighbours[3] = null;
			_originalPosition.Set (xposition, yposition, zposition);
		}

		/// <summary>
		/// Both tests must pass. The floors must differ by strictly less than stepHeight, and the
		/// vertical overlap must be at least deltaHeight. The overlap is the lower ceil minus the
		/// higher floor. Example: floors 1.0 and 1.2, ceils 3.0 and 2.5, stepHeight 0.5 and
		/// deltaHeight 1.0 give 0.2 &lt; 0.5 and 1.3 &gt;= 1.0, so true.
		/// </summary>
		public bool IsNeigbours(OpenSpan potential, float deltaHeight, float stepHeight) {
			if(Mathf.Abs(potential._floor - _floor) < stepHeight && Mathf.Min(_ceil, potential._ceil) - Mathf.Max(_floor, potential._floor) >= deltaHeight)
				return true;
			else
				return false;
		}

		public void ComputeNumNeighbours() {
			_numNeighbours = 0;
			_numNeighbours = _neighbours[0] == null ? _numNeighbours : _numNeighbours+1;
			_numNeighbours = _neighbours[1] == null ? _numNeighbours : _numNeighbours+1;
			_numNeighbours = _neighbours[2] == null ? _numNeighbours : _numNeighbours+1;
			_numNeighbours = _neighbours[3] == null ? _numNeighbours : _numNeighbours+1;
		}

		/// <summary>
		/// Direction diagId and the next direction clockwise (3 wraps to 0) are tried by two
		/// routes. Example: diagId 3 tries neighbour 3's neighbour 0, then neighbour 0's neighbour
		/// 3. It returns null only when both routes are broken.
		/// </summary>
		public OpenSpan GetDiag(int diagId) {
			int i = (diagId == 3 ? 0 : diagId +1);
			if(_neighbours[diagId] != null && _neighbours[diagId].neighbours[i] != null)
				return _neighbours[diagId].neighbours[i];
			else if(_neighbours[i] != null && _neighbours[i].neighbours[diagId] != null)
				return _neighbours[i].neighbours[diagId];
			else
				return null;
		}

		/// <summary>
		/// Indices 0 to 7 go round the cell: even ones map to side slot index/2, odd ones to the
		/// diagonal between slot index/2 and the next slot.
		/// </summary>
		public OpenSpan GetNeighbour(int neighbourhoodId) {
			if(neighbourhoodId % 2 == 0)
				return _neighbours[neighbourhoodId / 2];
			else
				return GetDiag(neighbourhoodId/2);
		}

		/// <summary>
		/// Each neighbour loses its opposite slot (0 with 2, 1 with 3) and recounts, so no live
		/// span keeps a link to this one.
		/// </summary>
		public void Destroy() {
			if(_neighbours[0] != null) {
				_neighbours[0].neighbours[2] = null;
				_neighbours[0].ComputeNumNeighbours();
			}
			if(_neighbours[1] != null) {
				_neighbours[1].neighbours[3] = null;
				_neighbours[1].ComputeNumNeighbours();
			}
			if(neighbours[2] != null) {
				_neighbours[2].neighbours[0] = null;
				_neighbours[2].ComputeNumNeighbours();
			}
			if(neighbours[3] != null) {
				_neighbours[3].neighbours[1] = null;
				_neighbours[3].ComputeNumNeighbours();
			}
			_neighbours[0] = null;_neighbours[1] = null;_neighbours[2] = null;_neighbours[3] = null;
			_numNeighbours = 0;
			// The span is taken out of both the region's span list and its border list before the
			// region link is cleared.
			if(_relatedRegion != null) {
				_relatedRegion.spans.Remove(this);
				int i = _relatedRegion.borders.IndexOf(this);
				if(i != -1)
					_relatedRegion.borders.RemoveAt(i);
			}
			_relatedRegion = null;
			_relatedRegionId = -1;
		}
		#endregion
	}
}
