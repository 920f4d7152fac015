/*
 * Turns a set of grid spans grouped into one region into convex polygons. Spans join through
 * AddSpan, which also queues them for wave-by-wave growth that ReverseQueues advances. The later
 * methods pass work to one another through shared fields. FindBorderSpans and FixBorderConsistency
 * fill _borders, and DetectContour traces them into _contours. SearchHolesAndIslands sorts
 * contours into main, holes and islands, SplitIsland moves islands into new regions, and
 * DetectMandatoriesVertices simplifies the main contour into _mandatoryVertices[0].
 * FindConvexSubRegions cuts that outline into triangles, which ComputeSubRegionGraph links and
 * MergeConvexSubRegions joins, each step reading fields the earlier ones wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fentanor.Type;
using Fentanor.Type.Shape;
using Fentanor.Collections;
using Fentanor.Collections.Graph;

namespace Fentanor.AI.Navmesh
{
  public class Region
  {
    private List<OpenSpan> _spans = new List<OpenSpan>();
    /// <summary>
    /// The field initializer runs for every instance, so each Region, including those created by
    /// SplitIsland, takes the next value of the static counter as its id.
    /// </summary>
    private int _id = Region._ids++;
    private Color _color = new Color();
    /// <summary>
    /// Current growth wave; AddSpan queues spans here unless their borderDistance equals
    /// OpenSpan.BORDER.
    /// </summary>
    private Queue<OpenSpan> _toExpandSpans = new Queue<OpenSpan>();
    /// <summary>
    /// Next growth wave; ReverseQueues makes it the current one and starts an empty replacement.
    /// </summary>
    private Queue<OpenSpan> _nextExpand = new Queue<OpenSpan>();
    private List<OpenSpan> _borders = new List<OpenSpan>();
    private List<List<OpenSpan>> _contours = new List<List<OpenSpan>>();
    /// <summary>
    /// Indexes into _contours of the contours SearchHolesAndIslands marks as holes.
    /// </summary>
    private List<int> _contourHoleId = new List<int>();
    /// <summary>
    /// Index into _contours of the largest contour; it stays 0 when there are zero or one contours.
    /// </summary>
    private int _mainContourId = 0;
    /// <summary>
    /// Indexes into _contours of island contours, read by SplitIsland to know which contours to
    /// move out.
    /// </summary>
    private List<int> _islandId = new List<int>();
    /// <summary>
    /// Only element 0 is built and read in this class; the outer list stays empty until
    /// DetectMandatoriesVertices runs.
    /// </summary>
    private List<List<OpenSpan>> _mandatoryVertices = new List<List<OpenSpan>>();
    private List<Polygon> _subRegions = new List<Polygon>();
    /// <summary>
    /// Stays null until ComputeSubRegionGraph runs, and MergeConvexSubRegions reads it.
    /// </summary>
    private Graph<Polygon> _subRegionGraph = null;
    private List<Region> _connectedRegion = new List<Region>();
    private static int _ids = 0;

    public List<Region> connectedRegions
    {
      get
      {
        return this._connectedRegion;
      }
    }

    public int mainContourId
    {
      get
      {
        return this._mainContourId;
      }
    }

    public Graph<Polygon> subRegionGraph
    {
      get
      {
        return this._subRegionGraph;
      }
    }

    public List<List<OpenSpan>> mandatoryVertices
    {
      get
      {
        return this._mandatoryVertices;
      }
    }

    public List<List<OpenSpan>> contours
    {
      get
      {
        return this._contours;
      }
    }

    public List<OpenSpan> borders
    {
      get
      {
        return this._borders;
      }
    }

    public Color color
    {
      get
      {
        return this._color;
      }
    }

    public int id
    {
      get
      {
        return this._id;
      }
    }

    public Queue<OpenSpan> toExpandSpans
    {
      get
      {
        return this._toExpandSpans;
      }
    }

    public Queue<OpenSpan> nextExpand
    {
      get
      {
        return this._nextExpand;
      }
    }

    public List<OpenSpan> spans
    {
      get
      {
        return this._spans;
      }
    }

    public List<Polygon> subRegions
    {
      get
      {
        return this._subRegions;
      }
    }

    /// <summary>
    /// Each colour channel is drawn from 0.1 to 1, so no channel falls below 0.1, and alpha is
    /// fully opaque.
    /// </summary>
    public Region()
    {
      this._color.r = UnityEngine.Random.Range(0.1f, 1f);
      this._color.b = UnityEngine.Random.Range(0.1f, 1f);
      this._color.g = UnityEngine.Random.Range(0.1f, 1f);
      this._color.a = 1f;
    }

    public void ReverseQueues()
    {
      // The wave just processed is cleared, and a new queue is then created rather than cleared,
      // because _toExpandSpans now refers to the old _nextExpand object.
      this._toExpandSpans.Clear();
      this._toExpandSpans = this._nextExpand;
      this._nextExpand = new Queue<OpenSpan>();
    }

    public void AddSpan(OpenSpan span)
    {
      // The back-reference is set before storing, so later region comparisons on this span see
      // this region.
      span.relatedRegion = this;
      this._spans.Add(span);
      if (span.borderDistance != OpenSpan.BORDER)
        this._toExpandSpans.Enqueue(span);
    }

    public List<Vector3> GetPolygonPoints()
    {
      List<Vector3> points = new List<Vector3>();
      // Indexes _mandatoryVertices[0], so before DetectMandatoriesVertices has run the outer list
      // is empty and this throws ArgumentOutOfRangeException.
      foreach (OpenSpan mandatoryVertex in this._mandatoryVertices[0])
        points.Add(new Vector3(mandatoryVertex.xposition, mandatoryVertex.yposition, mandatoryVertex.zposition));
      return points;
    }

    public void FindBorderSpans()
    {
      foreach (OpenSpan span in this._spans)
      {
        span.ComputeNumNeighbours();
        // The count test comes first, so by short-circuiting the four neighbour reads only run
        // when numNeighbours is 4; a neighbour in any other region also makes the span a border.
        if (span.numNeighbours != 4 || span.relatedRegion != span.neighbours[0].relatedRegion || (span.relatedRegion != span.neighbours[1].relatedRegion || span.relatedRegion != span.neighbours[2].relatedRegion) || span.relatedRegion != span.neighbours[3].relatedRegion)
        {
          span.regionBorder = true;
          this._borders.Add(span);
        }
      }
    }

    /// <summary>
    /// Links missing side neighbours by walking around a corner, then removes from _borders any
    /// span that ends up surrounded on all four sides by this region.
    /// </summary>
    public void FixBorderConsistency()
    {
      List<OpenSpan> noLongerBorders = new List<OpenSpan>();
      foreach (OpenSpan border in this._borders)
      {
        for (int dir = 0; dir < 4; ++dir)
        {
          // Directions are cyclic, so for dir 3 next is 0, opposite is 1 and previous is 2.
          int side = dir;
          int next = (dir + 1) % 4;
          int opposite = (dir + 2) % 4;
          int previous = (dir + 3) % 4;
          if (border.neighbours[side] == null)
          {
            // Reaches the cell on the missing side by going to the previous-side neighbour,
            // stepping toward the side, then stepping in the next direction; the link is made only
            // when that cell is in this region, and it is written both ways so the two spans
            // agree.
            if (border.neighbours[previous] != null && border.neighbours[previous].neighbours[side] != null && (border.neighbours[previous].neighbours[side].neighbours[next] != null && border.neighbours[previous].neighbours[side].neighbours[next].relatedRegionId == this.id))
            {
              border.neighbours[side] = border.neighbours[previous].neighbours[side].neighbours[next];
              border.neighbours[side].neighbours[opposite] = border;
              border.ComputeNumNeighbours();
              border.neighbours[side].ComputeNumNeighbours();
            }
            else if (border.neighbours[next] != null && border.neighbours[next].neighbours[side] != null && (border.neighbours[next].neighbours[side].neighbours[previous] != null && border.neighbours[next].neighbours[side].neighbours[previous].relatedRegionId == this.id))
            {
              // Same detour mirrored, going through the next-side neighbour and stepping back in
              // the previous direction.
              border.neighbours[side] = border.neighbours[next].neighbours[side].neighbours[previous];
              border.neighbours[side].neighbours[opposite] = border;
              border.ComputeNumNeighbours();
              border.neighbours[side].ComputeNumNeighbours();
            }
            // A border span whose four neighbours are now all in this region stops being a border;
            // the span just linked on this side is tested the same way on the next condition.
            if (border.numNeighbours == 4 && border.neighbours[side].relatedRegionId == this.id && (border.neighbours[next].relatedRegionId == this.id && border.neighbours[opposite].relatedRegionId == this.id) && border.neighbours[previous].relatedRegionId == this.id)
              noLongerBorders.Add(border);
            if (border.neighbours[side] != null && border.neighbours[side].numNeighbours == 4 && (border.neighbours[side].neighbours[side].relatedRegionId == this.id && border.neighbours[side].neighbours[next].relatedRegionId == this.id && border.neighbours[side].neighbours[opposite].relatedRegionId == this.id) && border.neighbours[side].neighbours[previous].relatedRegionId == this.id)
              noLongerBorders.Add(border.neighbours[side]);
          }
        }
      }
      // Removal waits until enumeration ends, since changing _borders inside the foreach would
      // throw; a span can be listed twice or may not be in _borders, which the -1 check covers,
      // while its regionBorder flag is still cleared.
      foreach (OpenSpan span in noLongerBorders)
      {
        int index = this._borders.IndexOf(span);
        span.regionBorder = false;
        if (index != -1)
          this._borders.RemoveAt(index);
      }
    }

    /// <summary>
    /// Traces chains of border spans into _contours, keeping only chains of at least four spans
    /// that IsClockWise accepts.
    /// </summary>
    public void DetectContour()
    {
      Dictionary<int, OpenSpan> spansById = new Dictionary<int, OpenSpan>();
      HashSet<int> remainingIds = new HashSet<int>();
      foreach (OpenSpan border in this._borders)
      {
        remainingIds.Add(border.id);
        spansById[border.id] = border;
      }
      OpenSpan restartSpan = null;
      List<OpenSpan> excludedStarts = new List<OpenSpan>();
      bool firstStep = true;
      // Once fewer than four unused border spans remain they can no longer form a kept contour, so
      // they are left untraced.
      while (remainingIds.Count >= 4)
      {
        // HashSet order is unspecified, so the start is whichever id the set yields first; a
        // pending restartSpan replaces it.
        OpenSpan current = spansById[remainingIds.ElementAt<int>(0)];
        List<OpenSpan> contour = new List<OpenSpan>();
        firstStep = true;
        if (restartSpan != null)
          current = restartSpan;
        contour.Add(current);
        remainingIds.Remove(current.id);
        int direction = 0;
        while (current != null)
        {
          OpenSpan nextSpan = null;
          bool found = false;
          // Neighbours are tried from the current direction downward through all eight, wrapping
          // below zero; for direction 2 the order is 2, 1, 0, 7, 6, 5, 4, 3.
          for (int ndx = 0; ndx < 8 && !found; ++ndx)
          {
            int neighbourDir = direction - ndx;
            if (neighbourDir < 0)
              neighbourDir += 8;
            OpenSpan neighbour = current.GetNeighbour(neighbourDir);
            // On the first move from the start, spans in excludedStarts are skipped so a retry
            // leaves in another direction; only same-region spans not yet used qualify.
            if (neighbour != null && (!firstStep || excludedStarts.IndexOf(neighbour) == -1) && (neighbour.relatedRegionId == current.relatedRegionId && remainingIds.Contains(neighbour.id)))
            {
              found = true;
              nextSpan = neighbour;
              // The next scan starts three steps past the direction just taken; finding direction
              // 6 makes the next scan start at (6 + 3) % 8 = 1.
              direction = (neighbourDir + 3) % 8;
            }
          }
          firstStep = false;
          if (found)
          {
            contour.Add(nextSpan);
            remainingIds.Remove(nextSpan.id);
            current = nextSpan;
          }
          else
            current = null;
        }
        // A clockwise chain clears the retry state and is kept if it has four or more spans; a
        // shorter one is dropped and its spans stay used.
        if (this.IsClockWise(contour))
        {
          restartSpan = null;
          excludedStarts.Clear();
          if (contour.Count >= 4)
            this._contours.Add(contour);
        }
        else if (contour.Count >= 4)
        {
          // A counter-clockwise chain of four or more is undone: its spans return to remainingIds
          // and tracing restarts from the same start while barring the span it first stepped to,
          // and excludedStarts keeps growing across retries.
          restartSpan = contour[0];
          excludedStarts.Add(contour[1]);
          for (int index = 0; index < contour.Count; ++index)
            remainingIds.Add(contour[index].id);
        }
      }
    }

    public void SearchHolesAndIslands()
    {
      // With zero or one contour it returns early, leaving _mainContourId and the hole and island
      // lists as they were.
      if (this._contours.Count <= 1)
        return;
      this._contourHoleId = new List<int>();
      int mainId = -1;
      for (int index = 0; index < this._contours.Count; ++index)
      {
        // The main contour is the one with the most spans; the strict comparison keeps the first
        // one on ties.
        if (mainId == -1 || this._contours[index].Count > this._contours[mainId].Count)
          mainId = index;
      }
      this._mainContourId = mainId;
      HashSet<int> mainContourIds = new HashSet<int>();
      for (int index = 0; index < this._contours[mainId].Count; ++index)
        mainContourIds.Add(this._contours[mainId][index].id);
      // From each main-contour span, walk along neighbour 1 until a span has none. If that end
      // span is not on the main contour, every other contour containing it is marked a hole.
      // Scanning stops once all non-main contours are holes.
      for (int i = 0; i < this._contours[mainId].Count && this._contourHoleId.Count != this._contours.Count - 1; ++i)
      {
        OpenSpan current = this._contours[mainId][i];
        while (current != null)
        {
          OpenSpan next = current.neighbours[1];
          if (next == null && !mainContourIds.Contains(current.id))
          {
            int foundIndex = -1;
            for (int contourIndex = 0; contourIndex < this._contours.Count; ++contourIndex)
            {
              if (contourIndex != mainId)
              {
                foundIndex = this._contours[contourIndex].IndexOf(current);
                if (foundIndex != -1 && this._contourHoleId.IndexOf(contourIndex) == -1)
                  this._contourHoleId.Add(contourIndex);
              }
            }
          }
          current = next;
        }
      }
      // Every contour that is neither the main one nor a hole is recorded as an island.
      for (int index = 0; index < this._contours.Count; ++index)
      {
        if (index != mainId && this._contourHoleId.IndexOf(index) == -1)
          this._islandId.Add(index);
      }
    }

    /// <summary>
    /// Shoelace sum over x and z, wrapping from last to first. For (0,0),(1,0),(1,1),(0,1) the
    /// terms are 0, 1, 1, 0, summing to 2, so it returns false; the reverse order sums to -2 and
    /// returns true. A zero sum, as for an empty or straight chain, also counts as clockwise.
    /// </summary>
    public bool IsClockWise(List<OpenSpan> contour)
    {
      float area = 0f;
      for (int index = 0; index < contour.Count; ++index)
      {
        int next = (index + 1) % contour.Count;
        area = area + contour[index].x * contour[next].z - contour[next].x * contour[index].z;
      }
      return area <= 0.0;
    }

    /// <summary>
    /// Moves each island contour, and the spans flooded from it, into a new Region and returns
    /// those regions; it reads _islandId, so SearchHolesAndIslands must run first.
    /// </summary>
    public List<Region> SplitIsland()
    {
      List<Region> islands = new List<Region>();
      for (int islandIndex = 0; islandIndex < this._islandId.Count; ++islandIndex)
      {
        int contourIndex = this._islandId[islandIndex];
        List<OpenSpan> contour = this._contours[contourIndex];
        Region island = new Region();
        HashSet<int> visited = new HashSet<int>();
        Queue<OpenSpan> queue = new Queue<OpenSpan>();
        // Contour spans seed the flood and are marked visited up front; spans of other regions are
        // dequeued but neither expanded nor moved.
        foreach (OpenSpan contourSpan in contour)
        {
          queue.Enqueue(contourSpan);
          visited.Add(contourSpan.id);
        }
        while (queue.Count > 0)
        {
          OpenSpan span = queue.Dequeue();
          visited.Add(span.id);
          if (span.relatedRegionId == this.id)
          {
            for (int dir = 0; dir < 4; ++dir)
            {
              if (span.neighbours[dir] != null && !visited.Contains(span.neighbours[dir].id))
                queue.Enqueue(span.neighbours[dir]);
            }
            // Every moved span is added to the island's _borders as well as its spans, and AddSpan
            // repoints its relatedRegion to the island.
            island.AddSpan(span);
            island._borders.Add(span);
            this._spans.Remove(span);
          }
        }
        island._contours.Add(contour);
        // The island's contour slot is set to null, so the indexes in _islandId still point at
        // the same contours until the null slots are dropped below.
        this._contours[contourIndex] = null;
        islands.Add(island);
      }
      int contourCount = this._contours.Count;
      // The bound shrinks and the index steps back after each removal, so the element shifted into
      // the freed slot is also checked.
      for (int index = 0; index < contourCount; ++index)
      {
        if (this._contours[index] == null)
        {
          // mainContourId moves down with the main contour when a slot before it is dropped.
          this._contours.RemoveAt(index);
          if (index < this._mainContourId)
            --this._mainContourId;
          --index;
          --contourCount;
        }
      }
      return islands;
    }

    /// <summary>
    /// Keeps main-contour spans where the surrounding regions change. Stretches between them that
    /// touch no other region are then refined until no span lies farther than maxEdgeDistance from
    /// the simplified edge.
    /// </summary>
    public void DetectMandatoriesVertices(float maxEdgeDistance)
    {
      this._mandatoryVertices = new List<List<OpenSpan>>();
      if (this._mainContourId == -1)
        UnityEngine.Debug.Log("pouet");
      if (this._mainContourId >= this._contours.Count)
        UnityEngine.Debug.Log("pouet2");
      int contourCount = this._contours[this._mainContourId].Count;
      this._mandatoryVertices.Add(new List<OpenSpan>());
      for (int index = 0; index < this._contours[this._mainContourId].Count; ++index)
      {
        // The first pair compares the last span with the first, so a change across the wrap point
        // is also caught.
        OpenSpan lhs = this._contours[this._mainContourId][index - 1 >= 0 ? index - 1 : contourCount - 1];
        OpenSpan rhs = this._contours[this._mainContourId][index];
        bool skipNext = false;
        if (this.BorderConnectionChange(lhs, rhs, out skipNext))
        {
          // When the two neighbour sets differ in size, the following span is skipped and not
          // compared with its predecessor.
          if (skipNext)
            ++index;
          this._mandatoryVertices[0].Add(rhs);
        }
      }
      List<OpenSpan> vertices = new List<OpenSpan>();
      int mandatoryCount = this._mandatoryVertices[0].Count;
      for (int index = 0; index < this._mandatoryVertices[0].Count; ++index)
      {
        OpenSpan start = this._mandatoryVertices[0][index];
        OpenSpan end = this._mandatoryVertices[0][index == mandatoryCount - 1 ? 0 : index + 1];
        int startIndex = this._contours[this._mainContourId].IndexOf(start);
        int endIndex = this._contours[this._mainContourId].IndexOf(end);
        // endIndex is unwrapped past the end: with 20 spans, start 18 and end 2 become 18 and 22,
        // and the middle is (18 + 22) / 2 % 20 = 0.
        if (endIndex < startIndex)
          endIndex += contourCount;
        vertices.Add(start);
        OpenSpan middle = this._contours[this._mainContourId][(startIndex + endIndex) / 2 % contourCount];
        HashSet<int> neighbourRegions = new HashSet<int>();
        for (int dir = 0; dir < 4; ++dir)
        {
          int regionId = -1;
          if (middle.neighbours[dir] != null)
            regionId = middle.neighbours[dir].relatedRegionId;
          if (!neighbourRegions.Contains(regionId))
            neighbourRegions.Add(regionId);
        }
        // With this region's own id removed, a set of only -1 means the middle span touches only
        // this region and missing neighbours.
        if (neighbourRegions.Contains(this._id))
          neighbourRegions.Remove(this._id);
        if (neighbourRegions.Count == 1 && neighbourRegions.Contains(-1))
        {
          List<OpenSpan> newContourSpan = new List<OpenSpan>();
          this.SplitNullBorder(start, end, newContourSpan, maxEdgeDistance);
          foreach (OpenSpan span in newContourSpan)
            vertices.Add(span);
        }
      }
      // The refined list replaces the first one; each start vertex is followed by the spans
      // inserted between it and the next.
      this._mandatoryVertices[0] = vertices;
    }

    /// <summary>
    /// Splits the contour stretch from startVertice to endVertice recursively. The span farthest
    /// from the start–end segment in XZ, as measured by Type.Utils.DistanceSegmentPoint, becomes a
    /// vertex when that distance exceeds maxEdgeDist. The left half is recursed before the farthest
    /// span is added, so newContourSpan comes out in contour order.
    /// </summary>
    private void SplitNullBorder(OpenSpan startVertice, OpenSpan endVertice, List<OpenSpan> newContourSpan, float maxEdgeDist)
    {
      int startIndex = this._contours[this._mainContourId].IndexOf(startVertice);
      int endIndex = this._contours[this._mainContourId].IndexOf(endVertice);
      if (endIndex < startIndex)
        endIndex += this._contours[this._mainContourId].Count;
      float maxDistance = 0.0f;
      OpenSpan farthest = null;
      for (int index = startIndex; index < endIndex; ++index)
      {
        OpenSpan openSpan = this._contours[this._mainContourId][index % this._contours[this._mainContourId].Count];
        float distance = Type.Utils.DistanceSegmentPoint(new Vector2(startVertice.x, startVertice.z), new Vector2(endVertice.x, endVertice.z), new Vector2(openSpan.x, openSpan.z));
        if (distance > maxDistance)
        {
          maxDistance = distance;
          farthest = openSpan;
        }
      }
      // An empty stretch leaves maxDistance at 0, so it also stops here for any non-negative
      // maxEdgeDist.
      if (maxDistance <= maxEdgeDist)
        return;
      this.SplitNullBorder(startVertice, farthest, newContourSpan, maxEdgeDist);
      newContourSpan.Add(farthest);
      this.SplitNullBorder(farthest, endVertice, newContourSpan, maxEdgeDist);
    }

    /// <summary>
    /// Compares the sets of region ids around two spans, with a missing neighbour counted as -1.
    /// For example, {3, 7} against {3, 7, -1} has sizes 2 and 3, so it returns true with skipNext.
    /// {3, 7} against {3, 9} returns true without a skip.
    /// </summary>
    private bool BorderConnectionChange(OpenSpan span, OpenSpan nextSpan, out bool skipNext)
    {
      HashSet<int> spanRegions = new HashSet<int>();
      HashSet<int> nextRegions = new HashSet<int>();
      for (int index = 0; index < 4; ++index)
      {
        int regionId = -1;
        if (span.neighbours[index] != null)
          regionId = span.neighbours[index].relatedRegionId;
        if (!spanRegions.Contains(regionId))
          spanRegions.Add(regionId);
        int nextRegionId = -1;
        if (nextSpan.neighbours[index] != null)
          nextRegionId = nextSpan.neighbours[index].relatedRegionId;
        if (!nextRegions.Contains(nextRegionId))
          nextRegions.Add(nextRegionId);
      }
      if (spanRegions.Count != nextRegions.Count)
      {
        skipNext = true;
        return true;
      }
      skipNext = false;
      foreach (int regionId in spanRegions)
      {
        if (!nextRegions.Contains(regionId))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Cuts the outline of mandatory-vertex world positions into triangles by repeated ear clipping
    /// in XZ. myPoints is a new list, so removing points from remaining leaves _mandatoryVertices
    /// untouched.
    /// </summary>
    public void FindConvexSubRegions()
    {
      List<Vector3> myPoints = new List<Vector3>();
      foreach (OpenSpan mandatoryVertex in this._mandatoryVertices[0])
        myPoints.Add(mandatoryVertex.worldPosition);
      Polygon remaining = new Polygon(myPoints);
      remaining.color = this._color;
      this._subRegions.Clear();
      while (remaining.points.Count >= 3)
      {
        float bestDistance = float.MaxValue;
        int bestIndex = -1;
        for (int i = 0; i < remaining.points.Count; ++i)
        {
          Vector3 previous = remaining.points[i - 1 < 0 ? remaining.points.Count - 1 : i - 1];
          Vector3 current = remaining.points[i];
          Vector3 next = remaining.points[(i + 1) % remaining.points.Count];
          // Corner test on the cross product's y: previous (1,0,1), current (1,0,0), next (0,0,0)
          // give (-1,0,0) and (0,0,1), so y = 0 - (-1)(1) = 1 and the corner passes. Reversed
          // order gives -1, and collinear corners give 0 and pass.
          if (Vector3.Cross(next - current, previous - current).y >= 0.0)
          {
            bool isEar = true;
            for (int j = 0; j < remaining.points.Count && isEar; ++j)
            {
              Vector3 other = remaining.points[j];
              // A corner is an ear only if no other vertex lies in its triangle; Unity's Vector3
              // inequality is approximate, so points at nearly the same position as a corner are
              // not tested.
              if (other != previous && other != current && (other != next && Type.Utils.PointInsideTriangleXZ(new Vector2(previous.x, previous.z), new Vector2(current.x, current.z), new Vector2(next.x, next.z), new Vector2(other.x, other.z))))
                isEar = false;
            }
            if (isEar)
            {
              // Among all ears, the one with the shortest cutting diagonal from previous to next
              // is clipped.
              float distance = Vector3.Distance(previous, next);
              if (distance < bestDistance)
              {
                bestIndex = i;
                bestDistance = distance;
              }
            }
          }
        }
        // If no ear is found the loop breaks, leaving any remaining points untriangulated.
        if (bestIndex != -1)
        {
          int previousIndex = bestIndex - 1 < 0 ? remaining.points.Count - 1 : bestIndex - 1;
          int nextIndex = (bestIndex + 1) % remaining.points.Count;
          Vector3 previous = remaining.points[previousIndex];
          Vector3 current = remaining.points[bestIndex];
          Vector3 next = remaining.points[nextIndex];
          Polygon triangle = new Polygon(new Vector3[3]
          {
            previous,
            current,
            next
          });
          triangle.color = this._color;
          this._subRegions.Add(triangle);
          remaining.points.RemoveAt(bestIndex);
        }
        else
          break;
      }
    }

    /// <summary>
    /// Builds an undirected-style graph with one node per sub-region and links two polygons when an
    /// edge of one runs along an edge of the other in reverse.
    /// </summary>
    public void ComputeSubRegionGraph()
    {
      Dictionary<int, GraphNode<Polygon>> nodesById = new Dictionary<int, GraphNode<Polygon>>();
      this._subRegionGraph = new Graph<Polygon>(false);
      foreach (Polygon subRegion in this._subRegions)
      {
        nodesById[subRegion.id] = new GraphNode<Polygon>(subRegion);
        this._subRegionGraph.AddNode(nodesById[subRegion.id]);
      }
      foreach (GraphNode<Polygon> nodeA in this._subRegionGraph.Nodes)
      {
        foreach (GraphNode<Polygon> nodeB in this._subRegionGraph.Nodes)
        {
          if (nodeA != nodeB)
          {
            bool connected = false;
            for (int i = 0; i < nodeA.Content.points.Count && !connected; ++i)
            {
              Vector3 startA = nodeA.Content.points[i];
              Vector3 endA = nodeA.Content.points[(i + 1) % nodeA.Content.points.Count];
              for (int j = 0; j < nodeB.Content.points.Count && !connected; ++j)
              {
                Vector3 startB = nodeB.Content.points[j];
                Vector3 endB = nodeB.Content.points[(j + 1) % nodeB.Content.points.Count];
                // Both ends must coincide within Mathf.Epsilon, which is near zero, so shared
                // positions must match almost exactly; the connection records i as the arc on A
                // and j as the arc on B.
                if (Vector3.Distance(startA, endB) < Mathf.Epsilon && Vector3.Distance(endA, startB) < Mathf.Epsilon)
                {
                  connected = true;
                  // Each pair is visited in both orders; the GetEdgeTo check binds only when no
                  // edge exists yet.
                  if (nodeA.GetEdgeTo(nodeB) == null)
                    this._subRegionGraph.BindNodes(nodeA, nodeB, 0.0f, new PolygonEdgeConnection(i, j));
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Each round picks, over all edges, the longest shared side whose merge stays convex, folds
    /// the end polygon into the start one and rewires the graph. Rounds go on until no merge
    /// qualifies or 1000 rounds have run.
    /// </summary>
    public void MergeConvexSubRegions()
    {
      GraphEdge<Polygon> bestEdge = null;
      float bestLength = 0.0f;
      int remainingIterations = 1000;
      bool keepGoing;
      do
      {
        bestLength = 0.0f;
        bestEdge = null;
        foreach (GraphNode<Polygon> node in this._subRegionGraph.Nodes)
        {
          if (node != null)
          {
            Polygon polygon = node.Content;
            foreach (GraphEdge<Polygon> edge in node.Edges)
            {
              PolygonEdgeConnection connection = edge.content as PolygonEdgeConnection;
              int arcId = connection.inputArcId;
              float arcLength = Vector3.Distance(polygon.points[arcId], polygon.points[(arcId + 1) % polygon.points.Count]);
              List<Vector3> insertedPoints = new List<Vector3>();
              List<Vector3> mergedPoints = new List<Vector3>(polygon.points);
              // Copies the end polygon's points except the two on the shared side, starting just
              // after them: with 4 points and outputArcId 1, indexes 3 and 4 give points 3 and 0.
              // These are inserted after inputArcId so the outline runs around both shapes.
              for (int index = connection.outputArcId + 2; index < edge.endNode.Content.points.Count + connection.outputArcId; ++index)
                insertedPoints.Add(edge.endNode.Content.points[index % edge.endNode.Content.points.Count]);
              mergedPoints.InsertRange(connection.inputArcId + 1, insertedPoints);
              bool isConvex = true;
              for (int i = 0; i < mergedPoints.Count && isConvex; ++i)
              {
                Vector3 current = mergedPoints[i];
                if (mergedPoints.Count >= 3)
                {
                  Vector3 previous = mergedPoints[i - 1 < 0 ? mergedPoints.Count - 1 : i - 1];
                  Vector3 next = mergedPoints[(i + 1) % mergedPoints.Count];
                  // Uses the ear-clipping corner test, so any corner turning the other way rejects
                  // the merge; fewer than three points also reject it.
                  if (Vector3.Cross(next - current, previous - current).y < 0.0)
                    isConvex = false;
                }
                else
                  isConvex = false;
              }
              // Candidates are ranked by the length of the shared side, measured on the start
              // polygon's arc inputArcId.
              if (arcLength > bestLength && isConvex && mergedPoints.Count != 0)
              {
                bestLength = arcLength;
                bestEdge = edge;
              }
            }
          }
        }
        if (bestEdge != null)
        {
          PolygonEdgeConnection bestConnection = bestEdge.content as PolygonEdgeConnection;
          GraphNode<Polygon> startNode = bestEdge.startNode;
          GraphNode<Polygon> endNode = bestEdge.endNode;
          List<Vector3> insertedPoints = new List<Vector3>();
          // Same point selection as in the scoring pass, now applied to the start polygon itself,
          // whose normals are then recomputed.
          for (int index = bestConnection.outputArcId + 2; index < endNode.Content.points.Count + bestConnection.outputArcId; ++index)
            insertedPoints.Add(endNode.Content.points[index % endNode.Content.points.Count]);
          startNode.Content.points.InsertRange(bestConnection.inputArcId + 1, insertedPoints);
          startNode.Content.ComputeNormals();
          foreach (GraphEdge<Polygon> edge in startNode.Edges)
          {
            if (edge != bestEdge)
            {
              PolygonEdgeConnection connection = edge.content as PolygonEdgeConnection;
              PolygonEdgeConnection mirror = connection.mirror as PolygonEdgeConnection;
              // Start-polygon arcs at or after the insertion point shift by the inserted count,
              // and the mirror's outputArcId shifts with them so both sides agree.
              if (connection.inputArcId >= bestConnection.inputArcId)
              {
                connection.Set(connection.inputArcId + insertedPoints.Count, connection.outputArcId);
                mirror.Set(mirror.inputArcId, mirror.outputArcId + insertedPoints.Count);
              }
            }
          }
          foreach (GraphEdge<Polygon> edge in endNode.Edges)
          {
            if (edge.endNode != startNode)
            {
              PolygonEdgeConnection connection = edge.content as PolygonEdgeConnection;
              PolygonEdgeConnection mirror = connection.mirror as PolygonEdgeConnection;
              GraphNode<Polygon> neighbourNode = edge.endNode;
              // Each other neighbour of the end polygon has its shared side found again in the
              // merged start polygon by matching its arc in reverse; both the connection and its
              // mirror are set to that arc index.
              for (int i = 0; i < startNode.Content.points.Count; ++i)
              {
                if (Vector3.Distance(startNode.Content.points[i], neighbourNode.Content.points[(connection.outputArcId + 1) % neighbourNode.Content.points.Count]) <= Mathf.Epsilon && Vector3.Distance(startNode.Content.points[(i + 1) % startNode.Content.points.Count], neighbourNode.Content.points[connection.outputArcId]) <= Mathf.Epsilon)
                {
                  connection.Set(i, connection.outputArcId);
                  mirror.Set(mirror.inputArcId, i);
                }
              }
            }
          }
          // Those neighbours are bound to the start node with the same connection object, and only
          // then is the end node unbound and removed.
          foreach (GraphEdge<Polygon> edge in endNode.Edges)
          {
            if (edge.endNode != startNode)
              this._subRegionGraph.BindNodes(startNode, edge.endNode, 0.0f, edge.content);
          }
          this._subRegionGraph.UnbindNodes(startNode, endNode);
          this._subRegionGraph.RemoveNode(endNode);
        }
        --remainingIterations;
        // The countdown caps the loop at 1000 rounds even if merges keep being found.
        keepGoing = bestEdge != null && remainingIterations > 0;
      }
      while (keepGoing);
    }
  }
}
