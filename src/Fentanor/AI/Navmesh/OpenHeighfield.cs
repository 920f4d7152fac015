/*
 * Turns a solid voxel heightfield into open walkable spans, groups those spans into regions, and
 * builds a graph of polygons for navigation. The constructor fills the grid from the solid data.
 * The public steps then share that grid, the region lists and the id lookups, and most of them
 * expect the earlier steps to have run: neighbour linking and trimming, border detection, the
 * distance field, sorting by distance, region growing, region clean-up, borders, contours, holes
 * and islands, mandatory vertices, sub-regions, and finally the convex mesh. Spans are linked in
 * four directions, with 0 and 2 along the second grid axis and 3 and 1 along the first. Later
 * steps walk those links rather than grid indexes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Fentanor.AI.Navmesh;
using Fentanor.Collections;
using Fentanor.Collections.Graph;
using Fentanor.Type.Shape;

namespace Fentanor.AI.Navmesh
{
	/// <summary>
	/// Grid cells are addressed as [x, z]. Each column keeps its open spans in a list, and later
	/// steps shrink that list by removing spans.
	/// </summary>
	public class OpenHeighfield
	{
//---PUBLIC_MEMBER

//------get/set

        public HeightfieldColumn<OpenSpan>[,] matrix { get { return _matrix; } }
        public Vector3 origin { get { return _origin; } }
        /// <summary>
        /// The largest distance written by the back pass of ComputeDistanceField. It stays 0 until
        /// then, and FindRegions starts its descent from it.
        /// </summary>
        public int maxBorderDist { get { return _maxBorderDist; } }

        /// <summary>
        /// Without deleted regions, the internal list itself is returned, so changes the caller
        /// makes reach this heightfield. With them, a new list holds the live regions followed by
        /// the regions that FindSubRegions set aside.
        /// </summary>
        public List<Region> GetRegions(bool includeDeleted) 
        {
            if (_regions == null) return new List<Region>();
            else if (!includeDeleted) return _regions;
            else { List<Region> regions = new List<Region>(); regions.AddRange(_regions); regions.AddRange(_deletedRegions); return regions; }
        }

//------make

        public OpenHeighfield(SolidHeighfield solidHeighfield, float deltaHeight, float stepHeight)
        {
            // The dimensions must be copied before Initialize runs, because it sizes the grid from
            // _width, _depth and _cellSize and filters spans with _deltaHeight and _height.
            _origin = solidHeighfield.origin;
            _width = solidHeighfield.width;
            _depth = solidHeighfield.depth;
            _height = solidHeighfield.height;
            _cellSize = solidHeighfield.cellSize;
            _cellheight = solidHeighfield.cellheight;
            _deltaHeight = deltaHeight;
            _stepHeight = stepHeight;
            
            Initialize(solidHeighfield);
        }

		
//---PRIVATE_MEMBER

//------Heightfield

		private Vector3 _origin = Vector3.zero;

		private float _width = 0f;
		private float _depth = 0f;
		private float _height = 0f;

		private float _cellSize = 0f;
		private float _cellheight = 0f;

		/// <summary>
		/// Minimum clearance: an open span is kept only when the free height above a walkable solid
		/// span is strictly greater than this value. It is also passed to IsNeigbours.
		/// </summary>
		private float _deltaHeight = 0f;
		/// <summary>
		/// Passed to IsNeigbours when spans of adjacent columns are linked.
		/// </summary>
		private float _stepHeight = 0f;

        private int _maxBorderDist = 0;

        /// <summary>
        /// Live regions. FindRegions and ComputeHolesAndIslands add entries, and several clean-up
        /// steps remove them.
        /// </summary>
        private List<Region> _regions = new List<Region>();
        /// <summary>
        /// Regions dropped by FindSubRegions because they ended up with no connection. They are
        /// kept here so that GetRegions can still return them.
        /// </summary>
        private List<Region> _deletedRegions = new List<Region>();

        private HeightfieldColumn<OpenSpan>[,] _matrix = null;

        /// <summary>
        /// All spans sorted by ascending borderDistance, filled by OrderSpans. FindRegions walks it
        /// from the end, highest distance first.
        /// </summary>
        private List<OpenSpan> _orderedSpan = null;

        /// <summary>
        /// Lookup by region id, used when a span joins the region of a neighbour. FindRegions adds
        /// to it and MergeSmallRegions removes from it.
        /// </summary>
        private Dictionary<int, Region> _regionIdToRegion = new Dictionary<int, Region>();

//------NavMesh building

        private Dictionary<int, GraphNode<Polygon>> _regionIdToGraphNode = new Dictionary<int, GraphNode<Polygon>>();
        /// <summary>
        /// Keyed by graph node id, not by region id. It is never cleared, so entries from earlier
        /// graph builds remain.
        /// </summary>
        private Dictionary<int, Region> _graphNodeToRegion = new Dictionary<int, Region>();

        /// <summary>
        /// Built by GenerateRegionGraph and then edited by FitRegionGraphBorders.
        /// </summary>
        private Graph<Polygon> _regionGraph = null;

//---PRIVATE_METHOD

//------Heightfield initialization

		private void Initialize(SolidHeighfield solidHeightfield)
		{
			// The grid has one column per started cell, for example width 10 and cellSize 3 give 4
			// columns at x = 0, 3, 6 and 9. The loops below count their i and j up to these bounds;
			// stepping world coordinates by cellSize in floats can overshoot or fall short of them.
			_matrix = new HeightfieldColumn<OpenSpan>[(int)Mathf.Ceil(_width / _cellSize), (int)Mathf.Ceil(_depth / _cellSize)];

			for (float i = 0; i < _matrix.GetLength(0); i++)
			{
				for (float j = 0; j < _matrix.GetLength(1); j++)
				{
					HeightfieldColumn<OpenSpan> column = new HeightfieldColumn<OpenSpan>(_cellSize, _cellheight);

					// The solid grid is read at the same indexes, so it needs at least these
					// dimensions.
					HeightfieldColumn<SolidSpan> solidSpans = solidHeightfield.matrix[(int)i, (int)j];

					for (int n = 0; n < solidSpans.spans.Count; n++)
					{
						SolidSpan span = solidSpans.spans[n];

						// Only walkable solid spans produce open space; the gap above a
						// non-walkable span is dropped.
						if (!span.walkable)
							continue;

						// The last span of the column is open up to the heightfield's total
						// height. For example, with _height 10, ceil 7 and _deltaHeight 1.5, the
						// clearance is 3 and a span from 7 to 10 is added. With ceil 9, the
						// clearance of 1 is too small.
						if (n == solidSpans.spans.Count - 1)
						{
							if (_deltaHeight < _height - span.ceil)
								column.spans.Add(new OpenSpan(span.x, span.z, span.xposition, span.yposition, span.zposition, span.ceil, _height, span.walkable));
						}
						else
						{
							// Otherwise the open space ends at the floor of the next span in the
							// list, so the clearance is positive only when that span lies above
							// this one.
							SolidSpan nextSpan = solidSpans.spans[n + 1];

							if (_deltaHeight < nextSpan.floor - span.ceil)
								column.spans.Add(new OpenSpan(span.x, span.z, span.xposition, span.yposition, span.zposition, span.ceil, nextSpan.floor, span.walkable));
						}
					}

					// Every cell gets a column, possibly an empty one, so later loops never meet a
					// null column.
					_matrix[(int)i, (int)j] = column;
				}
			}
		}

//------Spans processing

        public void LinkNeighboursSpans()
        {
            for (float i = 0; i < _matrix.GetLength(0); i++)
            {
                for (float j = 0; j < _matrix.GetLength(1); j++)
                {
                    HeightfieldColumn<OpenSpan> column = _matrix[(int)i, (int)j];
                    // Columns outside the grid are null, so spans on the grid edge get no link on
                    // that side.
                    HeightfieldColumn<OpenSpan> upColumn = j - 1 < 0 ? null : _matrix[(int)i, (int)(j - 1)];
                    HeightfieldColumn<OpenSpan> downColumn = j + 1 >= _matrix.GetLength(1) ? null : _matrix[(int)i, (int)(j + 1)];
                    HeightfieldColumn<OpenSpan> leftColumn = i - 1 < 0 ? null : _matrix[(int)(i - 1), (int)j];
                    HeightfieldColumn<OpenSpan> rightColumn = i + 1 >= _matrix.GetLength(0) ? null : _matrix[(int)(i + 1), (int)j];

                    // Removal is deferred so that the indexes of column.spans stay stable while
                    // the loop runs.
                    List<OpenSpan> toRemove = new List<OpenSpan>();

                    for (int s = 0; s < column.spans.Count; s++)
                    {
                        OpenSpan span = column.spans[s];

                        if (upColumn != null)
                        {
                            for (int n = 0; n < upColumn.spans.Count; n++)
                            {
                                OpenSpan candidate = upColumn.spans[n];

                                // Each direction keeps the first candidate that passes
                                // IsNeigbours. Once the slot is filled, later candidates are
                                // ignored, including when the slot was filled earlier from the
                                // other span. The link is written on both spans in opposite slots:
                                // 0 pairs with 2, and 3 with 1.
                                if (span.neighbours[0] == null && candidate.walkable && span.IsNeigbours(candidate, _deltaHeight, _stepHeight))
                                {
                                    span.neighbours[0] = candidate;
                                    candidate.neighbours[2] = span;
                                }
                            }
                        }

                        if (downColumn != null)
                        {
                            for (int n = 0; n < downColumn.spans.Count; n++)
                            {
                                OpenSpan candidate = downColumn.spans[n];

                                if (span.neighbours[2] == null && candidate.walkable && span.IsNeigbours(candidate, _deltaHeight, _stepHeight))
                                {
                                    span.neighbours[2] = candidate;
                                    candidate.neighbours[0] = span;
                                }
                            }
                        }

                        if (leftColumn != null)
                        {
                            for (int n = 0; n < leftColumn.spans.Count; n++)
                            {
                                OpenSpan candidate = leftColumn.spans[n];

                                if (span.neighbours[3] == null && candidate.walkable && span.IsNeigbours(candidate, _deltaHeight, _stepHeight))
                                {
                                    span.neighbours[3] = candidate;
                                    candidate.neighbours[1] = span;
                                }
                            }
                        }

                        if (rightColumn != null)
                        {
                            for (int n = 0; n < rightColumn.spans.Count; n++)
                            {
                                OpenSpan candidate = rightColumn.spans[n];

                                if (span.neighbours[1] == null && candidate.walkable && span.IsNeigbours(candidate, _deltaHeight, _stepHeight))
                                {
                                    span.neighbours[1] = candidate;
                                    candidate.neighbours[3] = span;
                                }
                            }
                        }

                        // The count is taken only after all four directions are tried. A span with
                        // at most one link is treated as a dead end and removed.
                        span.ComputeNumNeighbours();

                        if (span.numNeighbours <= 1)
                        {
                            toRemove.Add(span);
                        }
                    }

                    foreach (OpenSpan span in toRemove)
                    {
                        span.Destroy();
                        column.spans.Remove(span);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every span that lacks a link in any of the four directions.
        /// </summary>
        public void Trimspans()
        {
            List<OpenSpan> toRemove = new List<OpenSpan>();
            // Parallel to toRemove: entry s is the column that holds span s.
            List<HeightfieldColumn<OpenSpan>> columnToRemove = new List<HeightfieldColumn<OpenSpan>>();

            for (float i = 0; i < _matrix.GetLength(0); i++)
            {
                for (float j = 0; j < _matrix.GetLength(1); j++)
                {
                    HeightfieldColumn<OpenSpan> column = _matrix[(int)i, (int)j];

                    for (int s = 0; s < column.spans.Count; s++)
                    {
                        OpenSpan span = column.spans[s];
                        
                            int n = 0;
                            // n counts missing links, and a single missing link is enough for
                            // removal.
                            for (int t = 0; t < 4; t++) { if (span.neighbours[t] == null) n++; }

                            if (n >= 1)
                            {
                                toRemove.Add(span);
                                columnToRemove.Add(column);
                            }
                    }
                }
            }

            // Spans are destroyed only after the scan, so the check above sees the links as they
            // were before any removal in this call.
            for (int s = 0; s < toRemove.Count; s++)
            {
                toRemove[s].Destroy();
                columnToRemove[s].spans.Remove(toRemove[s]);
            }
        }

//------Distnce computation
        
        public void BorderDetection()
        {
            // Init the distance and detect border
		    for (float i = 0; i < _matrix.GetLength(0); i++)
			{
				for (float j = 0; j < _matrix.GetLength(1); j++)
				{
					HeightfieldColumn<OpenSpan> column = _matrix[(int)i, (int)j];
					
					foreach (OpenSpan span in column.spans)
					{            
					    bool border = false;
					    int n = 0;

					    while (n < 4 && !border)
					    {
					        OpenSpan neighbour = span.neighbours[n];

					        // For neighbour n, the test also reads that neighbour's link n+1 (3
					        // wraps to 0), which reaches a diagonal cell. From the span at (i, j),
					        // neighbour 0 is (i, j-1) and its link 1 is (i+1, j-1). A span is a
					        // border when any of its four neighbours or these four diagonals is
					        // missing.
					        if (neighbour == null || neighbour.neighbours[n == 3 ? 0 : n + 1] == null){
					            border = true;
					        }

					        n++;
					    }

					    // Every span that is not a border therefore has all four neighbours
					    // linked. ComputeDistanceField relies on this when it reads them without
					    // null checks.
					    span.borderDistance = border ? OpenSpan.BORDER : OpenSpan.NEED_INIT;
					}
				}
			}
        }

        /// <summary>
        /// Two-pass distance to the border: an orthogonal step costs 2 and a diagonal step costs 3,
        /// so a diagonal is cheaper than two orthogonal steps (4). The forward pass reads
        /// neighbours already visited in row order. The backward pass reads those on the other side
        /// and keeps the smaller value.
        /// </summary>
        public void ComputeDistanceField()
        {
	        //Front propagation
            float x = 0f; float z = 0f;

            // Y+ propagation 
            for (float j = 0f; j < _matrix.GetLength(1); j++)
		    {
			    // Rows along the second index form the outer loop, so for a span at (i, j), the
			    // row j-1 and the cell i-1 are already done.
			    for (float i = 0f; i < _matrix.GetLength(0); i++)
			    {
				    HeightfieldColumn<OpenSpan> column = _matrix[(int)i, (int)j];

				    foreach (OpenSpan span in column.spans)
				    {
					    //Skip computation if already border distance
					    if (span.borderDistance == OpenSpan.BORDER)
						    continue;

					    //Y+ Propagation
					    OpenSpan neighbourX0 = span.neighbours[0];
					    // neighbours[0] is the cell at j-1 and neighbours[3] is the cell at i-1.
					    // The links 1 and 3 of neighbourX0 are the diagonals at (i+1, j-1) and
					    // (i-1, j-1).
					    OpenSpan neighbourZ3 = span.neighbours[3];

					    OpenSpan neighbourX0Z3 = neighbourX0.neighbours[1];
					    OpenSpan neighbourX0Z0 = neighbourX0.neighbours[3];

					    int dNeighbourZ3 = neighbourZ3.borderDistance + 2;
					    int dNeighbourX0 = neighbourX0.borderDistance + 2;
					    // A missing diagonal gives int.MaxValue, so Mathf.Min never picks it.
					    int dNeighbourX0Z3 = neighbourX0Z3 == null ? int.MaxValue : neighbourX0Z3.borderDistance + 3;
					    int dNeighbourX0Z0 = neighbourX0Z0 == null ? int.MaxValue : neighbourX0Z0.borderDistance + 3;
						
					    // The forward pass replaces the initial value rather than comparing
					    // against it.
					    span.borderDistance = Mathf.Min(dNeighbourZ3, dNeighbourX0, dNeighbourX0Z3, dNeighbourX0Z0);
				    }
			    }
		    }

	        //Back propagation
		    _maxBorderDist = 0;
		    // The back pass visits cells in reverse, so the neighbours at i+1 and j+1 are already
		    // updated.
		    z = _matrix.GetLength(1) - 1;

		    for (; z >= 0; z--)
		    {
			    for (x = _matrix.GetLength(0) - 1; x >= 0; x--)
			    {
				    HeightfieldColumn<OpenSpan> column = _matrix[(int)x, (int)z];

				    foreach (OpenSpan span in column.spans)
				    {
					    //Skip computation if already border distance
					    if (span.borderDistance == OpenSpan.BORDER)
						    continue;

					    OpenSpan neighbourX1 = span.neighbours[1];
					    OpenSpan neighbourZ2 = span.neighbours[2];

					    // The diagonals are taken from the j+1 neighbour: its links 1 and 3 are
					    // (i+1, j+1) and (i-1, j+1).
					    OpenSpan neighbourZ2X1 = neighbourZ2.neighbours[1];
					    OpenSpan neighbourZ2X3 = neighbourZ2.neighbours[3];

					    int dBorderMin = span.borderDistance;
					    int dNeighbourX1 = neighbourX1.borderDistance + 2;
					    int dNeighbourZ2 = neighbourZ2.borderDistance + 2;
					    int dNeighbourZ2X1 = neighbourZ2X1 == null ? int.MaxValue : neighbourZ2X1.borderDistance + 3;
					    int dNeighbourZ2X3 = neighbourZ2X3 == null ? int.MaxValue : neighbourZ2X3.borderDistance + 3;
						
					    // Unlike the forward pass, the current value takes part in the minimum, so
					    // each span ends with the smaller of the two passes' results.
					    span.borderDistance = Mathf.Min(dBorderMin, dNeighbourX1, dNeighbourZ2, dNeighbourZ2X1, dNeighbourZ2X3);
					    // Border spans are skipped, so the maximum covers only inner spans and
					    // stays 0 if there are none.
					    _maxBorderDist = Mathf.Max(span.borderDistance, _maxBorderDist);
				    }
			    }
		    }
        }

        /// <summary>
        /// Insertion sort that needs ComputeDistanceField to have run. Each span goes at the index
        /// SearchOrderedIndex returns, which keeps the list ascending by borderDistance. A span of
        /// equal distance lands next to an existing match.
        /// </summary>
        public void OrderSpans()
        {
            _orderedSpan = new List<OpenSpan>();

            int maxX = _matrix.GetLength(0);
            int maxZ = _matrix.GetLength(1);

            for (int z = 0; z < maxZ; z++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    HeightfieldColumn<OpenSpan> column = _matrix[x, z];

                    foreach (OpenSpan span in column.spans)
                    {
                        if (_orderedSpan.Count == 0)
                            _orderedSpan.Add(span);
                        else
                            _orderedSpan.Insert(SearchOrderedIndex(span), span);
                    }
                }
            }
        }

        /// <summary>
        /// Binary search over _orderedSpan that returns the index of any span with the same
        /// distance, or else the insertion point. For distances [2, 4, 6] and a span at 5: mid 1 (4
        /// &lt; 5) moves min to 2, mid 2 (6 &gt; 5) moves max to 1, and 2 is returned, placing the
        /// span before 6.
        /// </summary>
        private int SearchOrderedIndex(OpenSpan span)
        {
            int min = 0;
            int max = _orderedSpan.Count - 1;
            int mid = 0;

            while (min <= max)
            {
                mid = (min + max) / 2;

                if (_orderedSpan[mid].borderDistance == span.borderDistance)
                    return mid;
                else if (_orderedSpan[mid].borderDistance < span.borderDistance)
                    min = mid + 1;
                else
                    max = mid - 1;
            }

            // On an empty list, min stays 0.
            return min;
        }

//------Regions processing

        public void FindRegions()
        {
            // Grows regions from the spans farthest from the border down to distance 0. Spans with
            // a negative distance are never taken here.
            int currentDist = _maxBorderDist;
            int currentSpansIndex = _orderedSpan.Count - 1;

            while (currentDist >= 0)
            {
                // Existing regions grow first at each level, so spans they can reach are claimed
                // before any new region is started.
                foreach (Region region in _regions)
                    ExpandRegion(region, currentDist);

                // Walks the sorted list from the end and takes every span whose distance is at
                // least the current level. The index persists across levels, so each span is
                // visited once.
                while (currentSpansIndex >= 0 && _orderedSpan[currentSpansIndex].borderDistance >= currentDist)
                {
                    OpenSpan span = _orderedSpan[currentSpansIndex];

                    if (span.relatedRegion == null)
                    {
                        int neighbourRegionId = -1;

                        // A relatedRegionId of -1 means unassigned. The span joins the region of
                        // the first of its eight neighbours that has one, in GetNeighbour order.
                        for (int i = 0; i < 8 && neighbourRegionId == -1; i++)
                        {
                            OpenSpan neighbour = span.GetNeighbour(i);
                            neighbourRegionId = neighbour == null ? -1 : neighbour.relatedRegionId;
                        }

                        // With no assigned neighbour, a new region is started and registered in
                        // both the list and the id lookup before it grows.
                        if (neighbourRegionId == -1)
                        {
                            Region newRegion = new Region();

                            _regionIdToRegion[newRegion.id] = newRegion;
                            _regions.Add(newRegion);
                            newRegion.AddSpan(span);
                            
                            ExpandRegion(newRegion, currentDist);
                        }
                        else
                        {
                            // The id must be present in _regionIdToRegion; every region created
                            // above is registered there.
                            Region relatedRegion = _regionIdToRegion[neighbourRegionId];

                            relatedRegion.AddSpan(span);
                            ExpandRegion(relatedRegion, currentDist);
                        }
                    }

                    currentSpansIndex--;
                }

                currentDist--;
            }
        }

        /// <summary>
        /// Drains the region's queue of spans to expand. A span whose distance is at least maxDepth
        /// - 1 hands every unassigned neighbour among its eight to the region. A shallower span is
        /// set aside in nextExpand for a later, lower level. For example, at level 5 a span at
        /// distance 4 expands, while a span at distance 3 waits.
        /// </summary>
        private void ExpandRegion(Region region, int maxDepth)
        {
            while (region.toExpandSpans.Count > 0)
            {
                OpenSpan span = region.toExpandSpans.Dequeue();

                // Only expand inner spans
                if (span.borderDistance >= maxDepth - 1)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        OpenSpan neighbour = span.GetNeighbour(i);

                        if (neighbour != null && neighbour.relatedRegionId == -1)
                        {
                            region.AddSpan(neighbour);
                        }
                    }
                }
                else
                    region.nextExpand.Enqueue(span);
            }

            region.ReverseQueues();
        }

//------Regions post processing

        public void MergeSmallRegions(int regionMinSize)
        {
            // Small regions are collected here and removed after the loop, since _regions cannot
            // change while it is being enumerated.
            List<Region> toMerge = new List<Region>();

            foreach (Region region in _regions)
            {
                // Each span of a region smaller than regionMinSize is handed off through its four
                // neighbours.
                if (region.spans.Count < regionMinSize)
                {
                    Queue<OpenSpan> queue = new Queue<OpenSpan>();

                    for (int i = 0; i < region.spans.Count; i++)
                        queue.Enqueue(region.spans[i]);

                    while (queue.Count > 0)
                    {
                        OpenSpan span = queue.Dequeue();
                        int regionId = OpenSpan.NO_INFORMATION;

                        // Neighbours are checked in order from 0 to 3, and the first decisive one
                        // wins. A missing neighbour marks the span for deletion, and a neighbour
                        // in another region names the receiver. For example, a span whose
                        // neighbour 0 is missing is deleted even when neighbour 1 lies in another
                        // region.
                        for (int i = 0; i < 4 && regionId == OpenSpan.NO_INFORMATION; i++)
                        {
                            if (span.neighbours[i] == null)
                                regionId = -1;
                            else if (span.neighbours[i].relatedRegionId != region.id)
                                regionId = span.neighbours[i].relatedRegionId;
                        }

                        // A span surrounded by its own region goes back into the queue, to be
                        // retried after its neighbours have moved.
                        if (regionId == OpenSpan.NO_INFORMATION)
                            queue.Enqueue(span);
                        else
                        {
                            if (regionId == -1)
                            {
                                span.relatedRegion = null;

                                // The span is also removed from its column, so later grid scans do
                                // not see it.
                                _matrix[span.x, span.z].spans.Remove(span);
                                span.Destroy();
                            }
                            else
                            {
                                Region regionReceiver = _regionIdToRegion[regionId];

                                regionReceiver.AddSpan(span);
                            }
                        }
                    }

                    // The region's own span list is not emptied here. The region only leaves the
                    // list and the id lookup, and it is not added to _deletedRegions.
                    toMerge.Add(region);
                }
            }

            foreach (Region region in toMerge)
            {
                _regionIdToRegion.Remove(region.id);
                _regions.Remove(region);
            }
        }

        /// <summary>
        /// Deletes spans that are one cell wide along either axis, meaning those missing both
        /// neighbours 1 and 3, or both 0 and 2.
        /// </summary>
        public void FixOnePathSpans()
        {
            int maxX = _matrix.GetLength(0);
            int maxZ = _matrix.GetLength(1);

            Queue<OpenSpan> queue = new Queue<OpenSpan>();

            for (int z = 0; z < maxZ; z++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    HeightfieldColumn<OpenSpan> column = _matrix[x, z];

                    foreach (OpenSpan span in column.spans)
                    {
                        if ((span.neighbours[1] == null && span.neighbours[3] == null) || 
                            (span.neighbours[0] == null && span.neighbours[2] == null))
                            queue.Enqueue(span);
                    }
                }
            }

            // The condition is tested again on dequeue because links may have changed since the
            // span was queued.
            while (queue.Count > 0)
            {
                OpenSpan span = queue.Dequeue();

                if ((span.neighbours[1] == null && span.neighbours[3] == null) ||
                    (span.neighbours[0] == null && span.neighbours[2] == null))
                {
                    // Linked neighbours are queued before Destroy, so they are checked again once
                    // this span is gone.
                    for (int i = 0; i < 4; i++)
                    {
                        if (span.neighbours[i] != null)
                            queue.Enqueue(span.neighbours[i]);
                    }

                    span.Destroy();
                    HeightfieldColumn<OpenSpan> column = _matrix[span.x, span.z];
                    column.spans.Remove(span);
                }
            }
        }

        /// <summary>
        /// Reassigns spans whose sides mostly touch another region, and deletes them when most of
        /// their sides are open.
        /// </summary>
        public void FixOrphansSpans()
        {
            int maxX = _matrix.GetLength(0);
            int maxZ = _matrix.GetLength(1);

            Queue<OpenSpan> queue = new Queue<OpenSpan>();

            for (int z = 0; z < maxZ; z++)
            {
                for (int x = 0; x < maxX; x++)
                {
                    HeightfieldColumn<OpenSpan> column = _matrix[x, z];

                    foreach (OpenSpan span in column.spans)
                    {
                        // Only spans whose four neighbours all lie in their own region are
                        // skipped; every other span is queued.
                        if (span.numNeighbours == 4)
                        {
                            if (span.neighbours[0].relatedRegion == span.relatedRegion && 
                                span.neighbours[1].relatedRegion == span.relatedRegion &&
                                span.neighbours[2].relatedRegion == span.relatedRegion &&
                                span.neighbours[3].relatedRegion == span.relatedRegion)
                                continue;
                        }

                        queue.Enqueue(span);
                    }
                }
            }

            while (queue.Count > 0)
            {
                OpenSpan span = queue.Dequeue();

                int idX0 = (span.neighbours[0] == null) ? -1 : span.neighbours[0].relatedRegionId;
                int idZ1 = (span.neighbours[1] == null) ? -1 : span.neighbours[1].relatedRegionId;
                int idX1 = (span.neighbours[2] == null) ? -1 : span.neighbours[2].relatedRegionId;
                int idZ3 = (span.neighbours[3] == null) ? -1 : span.neighbours[3].relatedRegionId;

                Dictionary<int, int> occurrence = new Dictionary<int, int>();
                // The span's own id starts at 0, so its count reflects only neighbours in the same
                // region. A missing neighbour counts under -1.
                occurrence[span.relatedRegionId] = 0;
                occurrence[idX0] = !occurrence.ContainsKey(idX0) ? 1 : occurrence[idX0] + 1;
                occurrence[idZ1] = !occurrence.ContainsKey(idZ1) ? 1 : occurrence[idZ1] + 1;
                occurrence[idX1] = !occurrence.ContainsKey(idX1) ? 1 : occurrence[idX1] + 1;
                occurrence[idZ3] = !occurrence.ContainsKey(idZ3) ? 1 : occurrence[idZ3] + 1;

                int max = 0;
                int maxRegion = 0;

                // The strict comparison means that on a tie, the first id to reach the largest
                // count in the dictionary's enumeration order wins.
                foreach(KeyValuePair<int, int> region in occurrence)
                {
                    if (region.Value > max)
                    {
                        max = region.Value;
                        maxRegion = region.Key;
                    }
                }

                // A span moves only when exactly one neighbour shares its region and the most
                // frequent id is not its own. For example, own region 3 with neighbours 7, 7, -1,
                // 3 counts {3: 1, 7: 2, -1: 1}, so the span moves to region 7.
                if (maxRegion != span.relatedRegionId && occurrence[span.relatedRegionId] == 1)   
                {
                    Region emitterRegion = span.relatedRegion;
                    Region receiverRegion = null;

                    // Moving to another region removes the span from its old list first.
                    // Neighbours are not requeued in this case.
                    if (maxRegion != -1)
                    {
                        receiverRegion = _regionIdToRegion[maxRegion];

                        emitterRegion.spans.Remove(span);
                        receiverRegion.AddSpan(span);
                    }
                    else
                    {
                        // When missing sides are the most frequent, the span is deleted and its
                        // neighbours are queued for another check.
                        span.relatedRegion = null;

                        for (int i = 0; i < 4; i++)
                        {
                            if (span.neighbours[i] != null)
                                queue.Enqueue(span.neighbours[i]);
                        }

                        span.Destroy();
                        emitterRegion.spans.Remove(span);
                        HeightfieldColumn<OpenSpan> column = _matrix[span.x, span.z];
                        column.spans.Remove(span);
                    }
                }
            }
        }


        /// <summary>
        /// Runs both border steps for each region, in this order.
        /// </summary>
        public void ComputeRegionBorder()
        {
            foreach (Region region in _regions)
            {
                region.FindBorderSpans();
                region.FixBorderConsistency();
            }
        }

        public void ComputeRegionsContours()
        {
            foreach (Region region in _regions)
                region.DetectContour();
        }

        public void ComputeHolesAndIslands()
        {
            // Compute the holes and islands
            foreach (Region region in _regions)
            {
                region.SearchHolesAndIslands();
            }

            // Compute the splitted island regions
            List<Region> newIslandRegions = new List<Region>();

            foreach (Region region in _regions)
            {
                // Regions split off as islands are collected and appended after the loop, since
                // _regions cannot change while it is being enumerated. They are not searched for
                // holes in this call.
                List<Region> newIslands = region.SplitIsland();

                foreach (Region island in newIslands)
                    newIslandRegions.Add(island);
            }

            foreach (Region newRegion in newIslandRegions)
                _regions.Add(newRegion);

            newIslandRegions.Clear();

            // Remove the island main region
            foreach (Region regionI in _regions)
            {
                // Regions with no main contour or no contours at all are dropped from the live
                // list only. They stay in _regionIdToRegion and are not added to _deletedRegions.
                if (regionI.mainContourId == -1 || regionI.contours.Count == 0)
                    newIslandRegions.Add(regionI);
            }

            foreach (Region region in newIslandRegions)
                _regions.Remove(region);
        }

//------Mandatories regions contours

        public void ComputeMandatoriesVertices(float maxEdgeDistance)
        {
            foreach (Region region in _regions)
            {
                region.DetectMandatoriesVertices(maxEdgeDistance);
            }
        }


//------NavMesh building

        private Graph<Polygon> GenerateRegionGraph()
        {
            // Builds one node per region that has spans and a main contour, then binds nodes whose
            // regions touch along an arc of the first mandatory-vertex list.
            Graph<Polygon> graph = new Graph<Polygon>(false);
            Dictionary<int, Region> graphRegionById = new Dictionary<int, Region>();

            // _regionIdToGraphNode is rebuilt on each call, while _graphNodeToRegion is only ever
            // added to.
            _regionIdToGraphNode.Clear();

            // Create the graph nodes
            foreach (Region region in _regions)
            {
                if (region.spans.Count == 0 || region.mainContourId == -1)
                    continue;

                Polygon polygon = new Polygon(region.GetPolygonPoints());
                GraphNode<Polygon> node = new GraphNode<Polygon>(polygon);

                polygon.color = region.color;

                _regionIdToGraphNode[region.id] = node;
                graphRegionById[region.id] = region;

                _graphNodeToRegion[node.id] = region;

                graph.AddNode(node);
            }

            // Connect the nodes
            foreach (Region region in _regions)
            {
                if (region.spans.Count == 0 || region.mainContourId == -1)
                    continue;

                // Only the first mandatory-vertex list and the main contour are used to find
                // neighbours.
                List<OpenSpan> mandatoriesVertices = region.mandatoryVertices[0];

                List<OpenSpan> contour = region.contours[region.mainContourId];
                
                for (int i = 0; i < mandatoriesVertices.Count; i++)
                {
                    OpenSpan a = mandatoriesVertices[i];
                    OpenSpan b = mandatoriesVertices[(i + 1) % mandatoriesVertices.Count];
                    
                    int indexMA = contour.IndexOf(a);
                    int indexMB = contour.IndexOf(b);

                    // An arc that wraps past the end of the contour is unrolled, so the midpoint
                    // lands between its two vertices. For example, with 20 contour spans, a at 18
                    // and b at 4, indexMB becomes 24 and the midpoint (18 + 24) / 2 = 21 wraps to
                    // 1.
                    if (indexMB < indexMA) indexMB += contour.Count;

                    int indexA = ((indexMA + indexMB) / 2) % contour.Count;
                    OpenSpan span = contour[indexA];

                    // The midpoint span stands for the whole arc. Each distinct region id among
                    // its four neighbours is a candidate, with -1 for a missing side.
                    List<int> connectedRegionsId = new List<int>();

                    // Search connected regions
                    for (int j = 0; j < 4; j++)
                    {
                        if (span.neighbours[j] == null)
                        {
                            if (connectedRegionsId.IndexOf(-1) == -1)
                                connectedRegionsId.Add(-1);
                        }
                        else if (span.neighbours[j].relatedRegionId != region.id)
                        {
                            if (connectedRegionsId.IndexOf(span.neighbours[j].relatedRegionId) == -1)
                                connectedRegionsId.Add(span.neighbours[j].relatedRegionId);
                        }
                    }

                    foreach(int connectedId in connectedRegionsId)
                    {
                        EdgeConnection edgeConnection = null;

                        GraphNode<Polygon> node = _regionIdToGraphNode.ContainsKey(connectedId)? _regionIdToGraphNode[connectedId] : null;
                        GraphNode<Polygon> emitter = _regionIdToGraphNode.ContainsKey(region.id) ? _regionIdToGraphNode[region.id] : null;

                        // Regions without a node, because they have no spans or no main contour,
                        // cannot emit edges.
                        if (emitter == null) continue;

                        if (connectedId != -1)
                            edgeConnection = _regionIdToGraphNode[region.id].GetEdgeTo(node);

                        // A binding is made unless the existing edge to that node already carries
                        // this arc as its input. A missing side (-1) never binds.
                        if (connectedId != -1 && (edgeConnection == null || ((edgeConnection.content as PolygonEdgeConnection).inputArcId != i)))
                        {
                            Region connectedRegion = graphRegionById.ContainsKey(connectedId) ? graphRegionById[connectedId] : null;

                            int arcIdA = i;
                            int arcIdB = FindMirrorArcId(region, connectedRegion, arcIdA);

                            // Pairs whose mirrored arc cannot be found are left unconnected.
                            if (arcIdB == -1) continue;

                            // The edge stores both arc ids so that FitRegionGraphBorders can match
                            // the shared border. Both regions also record each other as connected.
                            graph.BindNodes(_regionIdToGraphNode[region.id], _regionIdToGraphNode[connectedId], 1, new PolygonEdgeConnection(arcIdA, arcIdB));
                            region.connectedRegions.Add(graphRegionById[connectedId]);
                            graphRegionById[connectedId].connectedRegions.Add(region);
                        }
                    }
                }
            }

            _regionGraph = graph;
            return graph;
        }

        /// <summary>
        /// Looks for the arc of connectedRegion that lies along arc arcId of region. Each end of
        /// that arc is snapped to the nearest mandatory vertex of the other region, by squared
        /// distance in grid x and z; ties keep the earlier vertex.
        /// </summary>
        private int FindMirrorArcId(Region region, Region connectedRegion, int arcId)
        {
            if (connectedRegion == null) return -1;

		    List<OpenSpan> mandatoriesVertices = region.mandatoryVertices[0];
		    List<OpenSpan> connectedMandatoriesVertices = connectedRegion.mandatoryVertices[0];
		    
		    OpenSpan A_A = mandatoriesVertices[arcId];
		    OpenSpan A_B = mandatoriesVertices[(arcId + 1) % mandatoriesVertices.Count];

		    OpenSpan nearest_1 = null;
            OpenSpan nearest_2 = null;
            
            float minDist_1 = float.MaxValue;
            float minDist_2 = float.MaxValue;

            Vector2 diff = new Vector2();
            float dist_1 = 0f;
            
		    foreach (OpenSpan spanB in connectedMandatoriesVertices)
		    {
			    diff.x = A_A.x - spanB.x;
                diff.y = A_A.z - spanB.z;

                dist_1 = diff.sqrMagnitude;

                if (dist_1 < minDist_1)
                {
                    minDist_1 = dist_1;
                    nearest_1 = spanB;
                }

                diff.x = A_B.x - spanB.x;
                diff.y = A_B.z - spanB.z;

                dist_1 = diff.sqrMagnitude;

                if (dist_1 < minDist_2)
                {
                    minDist_2 = dist_1;
                    nearest_2 = spanB;
                }
		    }

		    // Both ends must snap to different vertices. The result is the index of the vertex
		    // nearest the arc's end, because the shared border runs the opposite way around the
		    // other region. -1 means no match, which includes the case where the other region has
		    // no mandatory vertices.
		    if (nearest_2 != null && nearest_1 != null && nearest_1 != nearest_2)
		    {
			    return connectedMandatoriesVertices.IndexOf(nearest_2);
		    }
    	
    	    return -1;
        }

        /// <summary>
        /// Must run after GenerateRegionGraph, which fills _regionGraph and the node lookups.
        /// </summary>
        private void FitRegionGraphBorders()
        {
            // Destroy useless nodes
            foreach(Region region in _regions)
            {
                if (!_regionIdToGraphNode.ContainsKey(region.id)) continue;

                GraphNode<Polygon> node = _regionIdToGraphNode[region.id];

                // A node whose polygon has at most two points and exactly two edges is bridged.
                // Its two neighbours are bound directly, each using the arc id on its own side
                // (outputArcId), and the node is unbound from both.
                if (node.Content.points.Count > 2) continue;
                if (node.Edges.Count != 2) continue;

                GraphNode<Polygon> left = node.Edges[0].endNode;
                GraphNode<Polygon> right = node.Edges[1].endNode;

                PolygonEdgeConnection edgeLeft = node.Edges[0].content as PolygonEdgeConnection;
                PolygonEdgeConnection edgeRight = node.Edges[1].content as PolygonEdgeConnection;

                _regionGraph.UnbindNodes(left, node);
                _regionGraph.UnbindNodes(right, node);

                _regionGraph.BindNodes(left, right, 1, new PolygonEdgeConnection(edgeLeft.outputArcId, edgeRight.outputArcId));

                // With no connections left, FindSubRegions later moves this region to
                // _deletedRegions.
                region.connectedRegions.Clear();
                _regionIdToGraphNode.Remove(region.id);
            }

            // Synchronise the borders
            foreach (Region region in _regions)
            {
                if (!_regionIdToGraphNode.ContainsKey(region.id)) continue;

                GraphNode<Polygon> node = _regionIdToGraphNode[region.id];

                if (node == null) continue;

                foreach(GraphEdge<Polygon> edge in node.Edges)
                {
                    PolygonEdgeConnection connection = edge.content as PolygonEdgeConnection;
                    GraphNode<Polygon> end = edge.endNode;

                    Region connectedRegion = _graphNodeToRegion[end.id];

                    int connectedSize = connectedRegion.mandatoryVertices[0].Count;
                    int size = region.mandatoryVertices[0].Count;

                    // The arc runs from vertex inputArcId to the next vertex in this region. The
                    // other region traverses the same border in reverse, so its outputArcId vertex
                    // takes A_1 and the vertex after it takes A_0, giving both regions identical
                    // positions.
                    OpenSpan vertice_A_0 = region.mandatoryVertices[0][connection.inputArcId];
                    OpenSpan vertice_A_1 = region.mandatoryVertices[0][(connection.inputArcId + 1) % size];

                    connectedRegion.mandatoryVertices[0][connection.outputArcId].worldPosition = vertice_A_1.worldPosition;
                    connectedRegion.mandatoryVertices[0][(connection.outputArcId + 1) % connectedSize].worldPosition = vertice_A_0.worldPosition;

                    // The node's polygon points are indexed with the same arc ids and count, so
                    // they must line up one to one with the first mandatory-vertex list.
                    end.Content.points[connection.outputArcId] = vertice_A_1.worldPosition;
                    end.Content.points[(connection.outputArcId + 1) % connectedSize] = vertice_A_0.worldPosition;
                }
            }
        }

        /// <summary>
        /// Regions left without any connection after the graph is fitted are taken out of the live
        /// list before sub-region processing. They are added to _deletedRegions only afterwards.
        /// </summary>
        public void FindSubRegions()
        {
            GenerateRegionGraph();

            FitRegionGraphBorders();

            List<Region> toRemove = new List<Region>();
            
            foreach(Region region in _regions)
            {
                if (region.connectedRegions.Count == 0)
                    toRemove.Add(region);
            }

            foreach(Region remove in toRemove)
            {
                _regions.Remove(remove);
            }

            foreach(Region region in _regions)
            {
                // The three sub-region steps run in this order for each remaining region.
                region.FindConvexSubRegions();
                region.ComputeSubRegionGraph();
                region.MergeConvexSubRegions();
            }

            foreach(Region deletedRegion in toRemove)
            {
                _deletedRegions.Add(deletedRegion);
            }
        }

        /// <summary>
        /// Merges the sub-region graphs of every region with more than two mandatory vertices into
        /// one graph, then links sub-polygons of connected regions that share an edge.
        /// </summary>
        public Graph<Polygon> GenerateConvexNavMesh()
        {
            Dictionary<int, Graph<Polygon>> regionIdToSubGraph = new Dictionary<int, Graph<Polygon>>();
            Graph<Polygon> newGraph = new Graph<Polygon>(false);

            foreach(Region region in _regions)
            {
                if (region.mandatoryVertices[0].Count > 2)
                {
                    regionIdToSubGraph[region.id] = region.subRegionGraph;
                    newGraph.MergeGraph(region.subRegionGraph);
                }
            }

            foreach(Region region in _regions)
            {
                if (region.mandatoryVertices[0].Count <= 2 && _regionIdToGraphNode.ContainsKey(region.id)) continue;

                GraphNode<Polygon> node = _regionIdToGraphNode[region.id];
                Graph<Polygon> subGraph = regionIdToSubGraph[region.id];

                foreach(Region connectedRegion in region.connectedRegions)
                {
                    // Connected regions without a merged sub-graph are skipped.
                    if (!regionIdToSubGraph.ContainsKey(connectedRegion.id)) continue;

                    Graph<Polygon> connectedSubGraph = regionIdToSubGraph[connectedRegion.id];

                    foreach(GraphNode<Polygon> subNode in subGraph.Nodes)
                    {
                        if (subNode == null)
                            continue;

                        Polygon subPolygon = subNode.Content;

                        // A sub-polygon whose edge count already equals its point count minus one
                        // is skipped.
                        if (subNode.Edges.Count == subPolygon.points.Count - 1)
                            continue;

                        foreach(GraphNode<Polygon> connectedSubNode in connectedSubGraph.Nodes)
                        {
                            if (connectedSubNode == null)
                                continue;

                            Polygon connectedSubPolygon = connectedSubNode.Content;

                            if (connectedSubNode.Edges.Count == connectedSubPolygon.points.Count - 1)
                                continue;

                            for (int i = 0; i < subPolygon.points.Count; i++)
                            {
                                Vector3 a = subPolygon.points[i];
                                Vector3 b = subPolygon.points[(i + 1) % subPolygon.points.Count];

                                for (int j = 0; j < connectedSubPolygon.points.Count; j++)
                                {
                                    Vector3 c = connectedSubPolygon.points[j];
                                    Vector3 d = connectedSubPolygon.points[(j + 1) % connectedSubPolygon.points.Count];

                                    // Two edges match when they run in opposite directions, so a
                                    // meets d and b meets c. For example, edge a to b from (0,0,0)
                                    // to (1,0,0) matches edge c to d from (1,0,0) to (0,0,0).
                                    // Mathf.Epsilon is the smallest positive float, so the shared
                                    // points must be practically identical.
                                    if (Vector3.Distance(a, d) <= Mathf.Epsilon && Vector3.Distance(b, c) <= Mathf.Epsilon)
                                    {
                                        // This check keeps the same pair from being bound twice
                                        // when the two polygons share several edges. The edge
                                        // records the edge index on each polygon.
                                        if (subNode.GetEdgeTo(connectedSubNode) == null)
                                        {
                                            newGraph.BindNodes(subNode, connectedSubNode, 1, new PolygonEdgeConnection(i, j));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return newGraph;
        }
	}
}
