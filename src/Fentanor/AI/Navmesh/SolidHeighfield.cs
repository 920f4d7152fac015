using UnityEngine;
using Fentanor.Type;
using System;
using System.Collections.Generic;

namespace Fentanor.AI.Navmesh
{
	/// <summary>
	/// Array of HeightfieldColumn storing data used in pathfinding 
	/// made of SolidSpan typed Columns
	/// </summary>
	public class SolidHeighfield {
		public HeightfieldColumn<SolidSpan>[,] matrix { get { return _matrix; } }
		public Vector3 origin 	{ 	get { return _origin; } 	}
		public float width 		{ get { return _width; }}
		public float depth 		{ get { return _depth; }}
		public float height 	{ get { return _height; }}
		public float cellSize 	{ get { return _cellSize; }}
		public float cellheight { get { return _cellheight; }}
		
		private Vector3 _origin = Vector3.zero;
		private float 	_width = 0f;
		private float 	_depth = 0f;
		private float 	_height = 0f;
		// Width and depth of a single cell (in the grid)
		private float 	_cellSize = 0f;
		// Height  ""
		private float 	_cellheight = 0f;
		
		// Agent parmeters
		private float _maxDot = 0f;
		private float _solidSpanDelta = 0f;
		private float _minWalkableY= float.MinValue;

		// Mask (if needed)
		private Texture2D _mask = null;
		
		// Column array
		private HeightfieldColumn<SolidSpan>[,] _matrix = null;
		
		public SolidHeighfield(float width, float depth, float height, float cellSize, float cellHeight, float maxDot, Vector3 origin, float solidSpanDelta, float minWalkableY) { 
			_width 			= width;
			_height 		= height;
			_depth 			= depth;
			_cellSize 		= cellSize;
			_cellheight 	= cellHeight;
			_maxDot			= maxDot;
			_solidSpanDelta = solidSpanDelta;
			_minWalkableY	= minWalkableY;
			_origin.Set(origin.x, origin.y, origin.z);
			
			Initialize();
		}
		
		void Initialize() {
			// Cell counts round up, so a width of 10 with cellSize 3 gives 4 columns; the last
			// column extends past the width.
			_matrix = new HeightfieldColumn<SolidSpan> [(int)(Mathf.Ceil(_width / _cellSize)), (int)(Mathf.Ceil(_depth / _cellSize))];
		}
		
		public void SetMask(Texture2D mask) {
			_mask = mask;
		}
		
		/// <summary>
		/// Fill this instance using the height values of a terrain
		/// </summary>
		public void FillFromTerrain(UnityEngine.Terrain terrain) {
			// i and j are world offsets from the origin and cpt_i, cpt_j are the matching matrix
			// indices; both step together so each cell is sampled once, at its centre.
			for (float i = 0f, cpt_i = 0f; cpt_i < _matrix.GetLength(0); i += _cellSize, cpt_i++) {
				for (float j = 0f, cpt_j = 0f; cpt_j < _matrix.GetLength(1); j += _cellSize, cpt_j++) {
					Vector3 p 								= _origin + new Vector3(i + _cellSize / 2, 0f, j + _cellSize / 2);
					float y 								= terrain.SampleHeight(p);
					HeightfieldColumn<SolidSpan> column 	=  new HeightfieldColumn<SolidSpan>(_cellSize, _cellheight);
					Vector3 normal							= ExtractNormalFromHeighmap(terrain.terrainData,  p);

					// With a mask, a cell is walkable terrain only when the green channel at pixel
					// (i, j) is exactly 1; i and j are world offsets, so the mask is read one
					// pixel per world unit, not per cell.
					if ( _mask == null || (_mask != null && _mask.GetPixel((int)i, (int)j).g == 1f))
						column.spans.Add(new SolidSpan((int)cpt_i	// x in heighfield
								, (int)cpt_j			// z in heighfield
								, p.x // Xw
								, y + _origin.y // y smin (floor)
								, p.z // z smin
								, _origin.y  // y smax
								, y + _origin.y // y smax
								, Vector3.Dot(normal, Vector3.up) // Avg normal
								, _maxDot
								, _minWalkableY
						));
					else
						column.spans.Add(new SolidSpan((int)cpt_i	// x in heighfield
								, (int)cpt_j			// z in heighfield
								, p.x // Xw
								, _origin.y		// y smin (floor)
								, p.z				// z smin
								, 0	// y smax
								, 1	// y smax
								, 0
								, _maxDot
								, _minWalkableY
						));
					// Every column is replaced here, so this must run before the Add* methods,
					// which index into _matrix and would otherwise find null columns.
					_matrix[(int)cpt_i, (int)cpt_j] = column;
				}
			}
		}
		
		/// <summary>
		/// Extracts the normal from heighmap at a given world position on it
		/// </summary>
		/// <returns>The normal from heighmap.</returns>
		/// <param name="terrainData">Terrain data.</param>
		/// <param name="worldPosition">World position.</param>
		Vector3 ExtractNormalFromHeighmap (TerrainData terrainData,Vector3 worldPosition)
   		{
			// GetInterpolatedNormal takes coordinates normalised to 0..1 over the terrain size;
			// this assumes the terrain starts at _origin.
			return terrainData.GetInterpolatedNormal (  
			    (worldPosition.x - _origin.x) / terrainData.size.x
				,(worldPosition.z - _origin.z) / terrainData.size.z );
   		}
         
		/// <summary>
		/// Add static objects using box primitive as guide
		/// </summary>
		public void AddStaticFromHole(System.Collections.Generic.List<Fentanor.Type.Transform3D> transforms) {
			foreach (Type.Transform3D t in transforms) { // foreach hole made in terrain
				// Vertices of the box
				Vector3 v1 	 = t.position +  new Vector3 (-t.size.x/2, -t.size.y/2, -t.size.z/2),
						v2 	 = t.position +  new Vector3 ( t.size.x/2, -t.size.y/2, -t.size.z/2),
						v3 	 = t.position +  new Vector3 ( t.size.x/2,  t.size.y/2, -t.size.z/2),
						v4   = t.position +  new Vector3 (-t.size.x/2,  t.size.y/2, -t.size.z/2),
						v5   = t.position +  new Vector3 (-t.size.x/2, -t.size.y/2,  t.size.z/2),
						v6	 = t.position +  new Vector3 ( t.size.x/2, -t.size.y/2,  t.size.z/2),
						v7	 = t.position +  new Vector3 ( t.size.x/2,  t.size.y/2,  t.size.z/2),
						v8   = t.position +  new Vector3 (-t.size.x/2,  t.size.y/2,  t.size.z/2);
				
				// Rotate with euler angle rotation
				Quaternion boxRotation = Quaternion.Euler(t.angles);
				// The corners are moved to the box centre, rotated about it, then moved back, so
				// the rotation pivots on t.position rather than the world origin.
				v1 -= t.position;
				v2 -= t.position;
				v3 -= t.position;
				v4 -= t.position;
				v5 -= t.position;
				v6 -= t.position;
				v7 -= t.position;
				v8 -= t.position;

				v1 = boxRotation * v1;
				v2 = boxRotation * v2;
				v3 = boxRotation * v3;
				v4 = boxRotation * v4;
				v5 = boxRotation * v5;
				v6 = boxRotation * v6;
				v7 = boxRotation * v7;
				v8 = boxRotation * v8;

				v1 += t.position;
				v2 += t.position;
				v3 += t.position;
				v4 += t.position;
				v5 += t.position;
				v6 += t.position;
				v7 += t.position;
				v8 += t.position;
				
				
				// AABB Bounding box
				float boxXMin = Mathf.Min(new float[8]{v1.x, v2.x, v3.x, v4.x, v5.x, v6.x, v7.x, v8.x})
					, 	boxYMin = Mathf.Min(new float[8]{v1.y, v2.y, v3.y, v4.y, v5.y, v6.y, v7.y, v8.y})
					,	boxZMin = Mathf.Min(new float[8]{v1.z, v2.z, v3.z, v4.z, v5.z, v6.z, v7.z, v8.z})
					, 	boxXMax = Mathf.Max(new float[8]{v1.x, v2.x, v3.x, v4.x, v5.x, v6.x, v7.x, v8.x})
					, 	boxYMax = Mathf.Max(new float[8]{v1.y, v2.y, v3.y, v4.y, v5.y, v6.y, v7.y, v8.y})
					,	boxZMax = Mathf.Max(new float[8]{v1.z, v2.z, v3.z, v4.z, v5.z, v6.z, v7.z, v8.z});

				// Index ranges subtract half a cell because cell i is centred at origin + i *
				// cellSize + cellSize / 2; flooring the minimum and ceiling the maximum widens the
				// range by up to one cell on each side so no touched cell is missed.
				int iMin = Mathf.FloorToInt((boxXMin - _origin.x - _cellSize / 2) / _cellSize),
					jMin = Mathf.FloorToInt((boxYMin - _origin.y - _cellheight / 2) / _cellheight),
					kMin = Mathf.FloorToInt((boxZMin - _origin.z - _cellSize / 2) / _cellSize),
					iMax = Mathf.CeilToInt((boxXMax - _origin.x - _cellSize / 2) / _cellSize),
					jMax = Mathf.CeilToInt((boxYMax - _origin.y - _cellheight / 2) / _cellheight),
					kMax = Mathf.CeilToInt((boxZMax - _origin.z - _cellSize / 2) / _cellSize);

				// X, Y, Z in world
				float xBegin = _origin.x + iMin * _cellSize + _cellSize / 2,
					yBegin = _origin.y + jMin * _cellheight + _cellheight / 2,
					zBegin = _origin.z + kMin * _cellSize + _cellSize / 2;

				// Float i,j,k
				float fI, fJ, fK = 0f;
				// Cell indices
				int i, j, k;

				// Box plan
				UnityEngine.Plane plane1 = new UnityEngine.Plane(v8, v3, v7), 
					plane2   = new UnityEngine.Plane(v5, v2, v1),
					plane3   = new UnityEngine.Plane(v1, v8, v5),
					plane4   = new UnityEngine.Plane(v2, v7, v3),
					plane5   = new UnityEngine.Plane(v1, v3, v4),
					plane6   = new UnityEngine.Plane(v5, v7, v6);

				// TestPlanesAABB treats these six planes like a frustum, so their winding decides
				// which side counts as inside the box.
				UnityEngine.Plane[] boxPlanes = new UnityEngine.Plane[6]{ plane1, plane2, plane3, plane4, plane5, plane6 };

				// Test bounding box first
				for(fI = xBegin, i = iMin; i <= iMax && i < _matrix.GetLength(0); fI += _cellSize, i++) {
					// The x and z bounds stop at the grid's last column and row; the y bound
					// compares world centres with _height.
					for(fJ = yBegin, j = jMin; j <= jMax && fJ < _height; fJ += _cellheight, j++) {
						for(fK = zBegin, k = kMin; k <= kMax && k < _matrix.GetLength(1); fK += _cellSize, k++) {
							// Indices below zero fall off the grid; the loop still advances so
							// that fI, fJ, fK stay in step with i, j, k.
							if (i < 0 || j < 0 || k < 0 ) continue;
							Bounds cellBounds = new Bounds(new Vector3(fI, fJ, fK), new Vector3(_cellSize / 2, _cellheight / 2, _cellSize / 2));
							if (GeometryUtility.TestPlanesAABB(boxPlanes, cellBounds)) {
								// Ok X, Y, Z are inside the hole
								// Add new span
								HeightfieldColumn<SolidSpan> column = _matrix[i, k];
								// A span here covers one cell height centred on fJ; its normal
								// value is 1 for a walkable hole and 0 otherwise, and AddOrMerge
								// is given _solidSpanDelta as its merge tolerance.
								column.AddOrMerge(new SolidSpan(
									i 				// x in heighfield
									,k				// z in heighfield
									, fI				// Xw
									, fJ				// y smin (floor)
									, fK				// z smin
									, fJ - _cellheight / 2	// y smax
									, fJ + _cellheight / 2	// y smax
									, t.walkable ? 1f : 0f
									, _maxDot
									, _minWalkableY
								), _solidSpanDelta);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Adds static using mesh as guide
		/// </summary>
		public void AddStaticFromBoundsMeshObject(GameObject gameObject) {
			Renderer r = gameObject.GetComponent<Renderer>();
			if (r != null) {
				Bounds b = r.bounds;
				
				// Cell indices are taken from the lower corner of the renderer bounds; the Min and
				// Max calls keep the loops working whichever of min and max is smaller.
				int i = (int)((Mathf.Min(b.min.x, b.max.x) - _origin.x) / _cellSize),
				j = (int)((Mathf.Min(b.min.z, b.max.z) - _origin.z) / _cellSize);
				
				for (float wX = Mathf.Min(b.min.x, b.max.x); wX <= Mathf.Max(b.min.x, b.max.x) && i < _matrix.GetLength(0); wX += _cellSize, i++) {
					for (float wZ = Mathf.Min(b.min.z, b.max.z), cellZ = j; wZ <= Mathf.Max(b.min.z, b.max.z) && cellZ < _matrix.GetLength(1); wZ += _cellSize, cellZ++) {
						// Cells left of or below the grid are skipped, while i and cellZ keep
						// advancing with the world coordinates.
						if (i < 0 || cellZ < 0) continue;
						HeightfieldColumn<SolidSpan> column = _matrix[i, (int)cellZ];
						// This merges into the first span of the column, so FillFromTerrain must
						// have run first and left at least one span there.
						column.spans[0].Merge(new SolidSpan(i 			// x in heighfield
							,(int)cellZ 			// z in heighfield
							, wX				// Xw
							, 0	// y smin (floor)
							, wZ				// z smin
							, 0f // y smax
							, Mathf.Max(b.min.y, b.max.y) // y smax
							, 1f // Avg normal
							, _maxDot
							, _minWalkableY
						));
					}
				}
			}
		}
		
		
		/// <summary>
		/// Adds static from the triangles of the object's child meshes
		/// </summary>
		public void AddStaticFromTrianglesMeshObject(GameObject gameObject, bool walkable) {
			List<MeshFilter> meshFilters = new List<MeshFilter>(gameObject.GetComponentsInChildren<MeshFilter>());
			foreach (MeshFilter m in meshFilters) {
				Mesh mesh 			= m.sharedMesh;
				int [] triangles 	= mesh.triangles;
				Vector3 [] vertices= mesh.vertices;
				Vector3 [] normals	= mesh.normals;
				Transform currentT	= m.transform;

				for (int vId = 0; vId < triangles.Length; vId+= 3) {
					Vector3 a 	= vertices[triangles[vId]],
						b 	= vertices[triangles[vId+1]],
						c	= vertices[triangles[vId+2]];

					// TransformVector applies rotation and scale, so the normals are normalised
					// only after they are averaged.
					Vector3 normalA = currentT.TransformVector(normals[triangles[vId]]),
						normalB = currentT.TransformVector(normals[triangles[vId+1]]),
						normalC	= currentT.TransformVector(normals[triangles[vId+2]]);
					
					// Apply local transformation (translation and rotation)
					a = currentT.localToWorldMatrix * a;
					b = currentT.localToWorldMatrix * b;
					c = currentT.localToWorldMatrix * c;
					
					// From local to global space
					a+= currentT.position;
					b+= currentT.position;
					c+= currentT.position;
					
					// Bounding box for 3 verticles
					float xMin = Mathf.Min(new float[3]{a.x, b.x, c.x})
					, 	yMin = Mathf.Min(new float[3]{a.y, b.y, c.y})
					, 	zMin = Mathf.Min(new float[3]{a.z, b.z, c.z})
					, 	xMax = Mathf.Max(new float[3]{a.x, b.x, c.x})
					, 	yMax = Mathf.Max(new float[3]{a.y, b.y, c.y})
					, 	zMax = Mathf.Max(new float[3]{a.z, b.z, c.z});
					
					// The same half-cell offset and floor/ceil widening as the hole boxes, applied
					// to each triangle's bounding box.
					int iMin = Mathf.FloorToInt((xMin - _origin.x - _cellSize / 2) / _cellSize),
					jMin = Mathf.FloorToInt((yMin - _origin.y - _cellheight / 2) / _cellheight),
					kMin = Mathf.FloorToInt((zMin - _origin.z - _cellSize / 2) / _cellSize),
					iMax = Mathf.CeilToInt((xMax - _origin.x - _cellSize / 2) / _cellSize),
					jMax = Mathf.CeilToInt((yMax - _origin.y - _cellheight / 2) / _cellheight),
					kMax = Mathf.CeilToInt((zMax - _origin.z - _cellSize / 2) / _cellSize);
		
					// X, Y Z in world
					float xBegin = _origin.x + iMin * _cellSize + _cellSize / 2,
					yBegin = _origin.y + jMin * _cellheight + _cellheight / 2,
					zBegin = _origin.z + kMin * _cellSize + _cellSize / 2;
					
					// Avg normal
					Vector3 avgNormal = (normalA + normalB + normalC) / 3;
					avgNormal.Normalize(); // Avg normal not normalized :(
					// Temp plane
					Type.Plane facePlan = new Type.Plane();
					
					// i, j, k are world cell centres and fI, fJ, fK the matching indices, held as
					// floats and cast when indexing.
					for (float i = xBegin, fI = iMin; i <= xMax && fI < _matrix.GetLength(0); i+=_cellSize, fI++){ // X
						for (float j = yBegin, fJ = jMin; j <= yMax && j < _height; j+=_cellheight, fJ++) { // Y
							for (float k = zBegin, fK = kMin; k <= zMax  && fK < _matrix.GetLength(1); k+=_cellSize, fK++) { // Z
								// Only cells whose centre falls inside the triangle seen from
								// above get a span; height is checked next.
								if (fI < 0 || fK < 0 
							    	|| ! Type.Utils.PointInsideTriangleXZ(new Vector2( a.x, a.z ), new Vector2( b.x, b.z ), new Vector2( c.x, c.z ), new Vector2(i, k)))
									continue;
								Vector3 planeNormal = Vector3.up,
									planePoint = new Vector3(i, j + _cellheight, k);
								facePlan.SetNormalAndPoint (ref planeNormal, ref planePoint);
								// A cell is kept when any triangle vertex is at or below the
								// horizontal plane one cell height above the cell centre.
								bool verticesBelow = facePlan.Distance (ref a) <= 0  || facePlan.Distance (ref b) <= 0  || facePlan.Distance (ref c) <= 0;
								if (verticesBelow) {
									HeightfieldColumn<SolidSpan> column = _matrix[(int)fI, (int)fK];
									column.AddOrMerge(new SolidSpan((int)fI 			// x in heighfield
										,(int)fK 			// z in heighfield
										, i	// Xw
										, j		// y smin (floor)
										, k				// z smin
										, j	// y smax
										, j + _cellheight	// y smax
										, walkable ? Vector3.Dot(avgNormal, Vector3.up) : 0 // Avg normal
										, _maxDot
										, _minWalkableY
									), _solidSpanDelta);
								}
							}
						}
					}
				}
			}
		}
		
		
	}
}
