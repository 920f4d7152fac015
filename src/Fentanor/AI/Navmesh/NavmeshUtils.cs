using UnityEngine;
using System.Collections.Generic;
using Fentanor.Type;
using Fentanor.Type.Shape;
using Fentanor.Collections;
using Fentanor.Collections.Graph;
using Fentanor.AI.Pathfinding;

namespace Fentanor.AI.Navmesh
{
  /// <summary>
  /// Utility class for navmesh related path finding and position
  /// </summary>
  public class NavmeshUtils
  {
    public static List<Vector3> FindPath(Vector3 from, Vector3 destination, Graph<Polygon> navmesh, float walkerSize)
    {
      // get nearest node
      return FindPath(navmesh.GetNearestNodeFrom(from), navmesh.GetNearestNodeFrom(destination), from, destination, walkerSize);
    }

    public static List<Vector3> FindPath(GraphNode<Polygon> fromNode, GraphNode<Polygon> destinationNode, Vector3 from, Vector3 destination, float walkerSize)
    {
      // A destination outside its polygon is replaced by that polygon's center, so the path always
      // ends inside the mesh.
      if(!destinationNode.Content.PointInside(destination))
        destination = destinationNode.Content.center;

      // returned value
      List<Vector3> path = new List<Vector3>();
      // get actor path
      Stack<GraphNode<Polygon>> pathStack = AStar<Polygon>.GetPath(fromNode, destinationNode);
      // copy of the path used to restart from a corner point
      Stack<GraphNode<Polygon>> pathStackClone = pathStack != null ? new Stack<GraphNode<Polygon>>(new Stack<GraphNode<Polygon>>(pathStack)) : null;

      // Same start and end polygon means a straight move to the destination.
      if(fromNode.id == destinationNode.id)
      {
        path.Add(destination);
        return path;
      }

      if(pathStack == null || pathStack.Count < 1)
      {
        path.Add(destination);
        return path;
      }

      // add seed node. This algorithm needs to compute both on fromNode and on toNode
      pathStack.Push(fromNode);
      pathStackClone.Push(fromNode);

      // get current node
      GraphNode<Polygon> currentNodeLeft = pathStack.Pop();
      Polygon currentPolygon = currentNodeLeft.Content;
      GraphNode<Polygon> currentNodeRight = pathStack.Pop();
      GraphEdge<Polygon> edge = currentNodeLeft.GetEdgeTo(currentNodeRight);
      PolygonEdgeConnection connection = edge.content as PolygonEdgeConnection;
      int id = connection.inputArcId;

      // current left and right of the edge
      Vector3 left = currentPolygon.points[id] + currentPolygon.unitVectors[id] * walkerSize;
      Vector3 right = currentPolygon.points[(id+1) % currentPolygon.points.Count] - currentPolygon.unitVectors[id] * walkerSize;

      // left and right vectors from current position
      Vector3 lfrom = left - from;
      Vector3 rfrom = right - from;

      GraphNode<Polygon> firstFromNode = currentNodeRight;
      GraphNode<Polygon> firstToNode = currentNodeRight;

      do
      {
        Vector3 newLeft = Vector3.zero, newRight = Vector3.zero;
        GraphNode<Polygon> nextNode = null;

        // if last edge has not been reached
        if(pathStack.Count > 0)
        {
          nextNode = pathStack.Pop();
          Polygon nextPolygon = currentNodeRight.Content;
          GraphEdge<Polygon> nextEdge = currentNodeRight.GetEdgeTo(nextNode);
          PolygonEdgeConnection nextConnection = nextEdge.content as PolygonEdgeConnection;
          int nextId = nextConnection.inputArcId;

          newLeft = nextPolygon.points[nextId] + nextPolygon.unitVectors[nextId] * walkerSize;
          newRight = nextPolygon.points[(nextId+1) % nextPolygon.points.Count] - nextPolygon.unitVectors[nextId] * walkerSize;
        }
        else // otherwise ( reached the end of pathStack ) the destination closes the funnel
        {
          nextNode = pathStack.Count > 0 ? pathStack.Pop() : null;
          newLeft = destination;
          newRight = destination;
        }

        // keep firstFromNode and firstToNode as they were before this step's changes
        GraphNode<Polygon> previousFirstFromNode = firstFromNode;
        GraphNode<Polygon> previousFirstToNode = firstToNode;

        // new left / right from current position
        Vector3 nlfrom = newLeft-from;
        Vector3 nrfrom = newRight-from;

        // The sign of the y of these cross products tells on which side of the current left and
        // right rays the new portal points lie on the horizontal plane.
        Vector3 g1 = Vector3.Cross(lfrom, nlfrom);
        Vector3 g2 = Vector3.Cross(rfrom, nlfrom);
        Vector3 c1 = Vector3.Cross(lfrom, nrfrom);
        Vector3 c2 = Vector3.Cross(rfrom, nrfrom);

        // The new left point is between the current rays, so the funnel narrows on the left.
        if(g1.y >= 0f && g2.y <= 0f)
        {
          // Tighten the funnel
          left = newLeft;
          lfrom = nlfrom;

          firstFromNode = currentNodeRight;
        }
        else if(g1.y >= 0f && g2.y >= 0f)
        {
          // add point-R
          path.Add(right);
          from = right;

          // restart from the angle point. so everytime we consume a new version of the node list
          pathStack = new Stack<GraphNode<Polygon>>(new Stack<GraphNode<Polygon>>(pathStackClone));

          // ignore unwanted nodes
          while(pathStack.Peek().id != previousFirstToNode.id)
            pathStack.Pop();

          if(pathStack.Count > 1)
          {
            currentNodeLeft = pathStack.Pop();
            currentPolygon = currentNodeLeft.Content;
            currentNodeRight = pathStack.Pop();

            edge = currentNodeLeft.GetEdgeTo(currentNodeRight);
            connection = edge.content as PolygonEdgeConnection;
            id = connection.inputArcId;

            // After a restart the portal ends are shifted by walkerSize, as for the first portal.
            left = currentPolygon.points[id] + currentPolygon.unitVectors[id] * walkerSize;
            right = currentPolygon.points[(id+1) % currentPolygon.points.Count] - currentPolygon.unitVectors[id] * walkerSize;

            lfrom = left - from;
            rfrom = right - from;

            firstFromNode = currentNodeRight;
            firstToNode = currentNodeRight;
            continue;
          }
          else
          {
            path.Add(destination);
            return path;
          }
        }

        // The same test for the right side, applied only when the left side did not cause a
        // restart.
        if(c1.y >= 0f && c2.y <= 0f)
        {
          right = newRight;
          rfrom = nrfrom;

          firstToNode = currentNodeRight;
        }
        else if(c1.y <= 0f && c2.y <= 0f)
        {
          path.Add(left);

          from = left;

          pathStack = new Stack<GraphNode<Polygon>>(new Stack<GraphNode<Polygon>>(pathStackClone));

          while(pathStack.Peek().id != previousFirstFromNode.id)
            pathStack.Pop();

          if(pathStack.Count > 1)
          {
            currentNodeLeft = pathStack.Pop();
            currentPolygon = currentNodeLeft.Content;
            currentNodeRight = pathStack.Pop();

            edge = currentNodeLeft.GetEdgeTo(currentNodeRight);
            connection = edge.content as PolygonEdgeConnection;
            id = connection.inputArcId;

            left = currentPolygon.points[id] + currentPolygon.unitVectors[id] * walkerSize;
            right = currentPolygon.points[(id+1) % currentPolygon.points.Count] - currentPolygon.unitVectors[id] * walkerSize;

            lfrom = left - from;
            rfrom = right - from;
            firstFromNode = currentNodeRight;
            firstToNode = currentNodeRight;
            continue;
          }
          else
          {
            path.Add(destination);
            return path;
          }
        }

        // Advances to the next portal; the loop ends once the destination has closed the funnel.
        currentNodeRight = nextNode;
      }
      while(currentNodeRight != null);

      path.Add(destination);

      return path;
    }

    /// <summary>
    /// Return the distance between the position and the nearest wall
    /// </summary>
    public static float DistanceFromWall(GraphNode<Polygon> node, Vector3 position, Vector3 direction, float maxDistance)
    {
      // we don't want to go back where we were so we have to memorize where were we to not consider its plane
      float totalDistance = 0f;
      int lastPlaneId = -1;
      while(node != null)
      {
        int minPlaneId = -1;
        // Only intersections closer than the remaining budget count, e.g. maxDistance 10 with 4
        // already travelled allows 6, squared to 36.
        float sqMinDist = (maxDistance - totalDistance) * (maxDistance - totalDistance);
        Polygon polygon = node.Content;

        Vector3 nextNodePosition = default(Vector3);

        direction.y = 0f;
        direction.Normalize();

        for(int i = 0; i < polygon.points.Count; i++)
        {
          // Skips the edge just entered through so the ray does not hit it again at distance zero.
          if(i == lastPlaneId) continue;

          Vector3 start = polygon.points[i];
          Vector3 end = polygon.points[(i+1) % polygon.points.Count];

          Vector3 intersect = default(Vector3);

          Vector3 normal = polygon.normals[i];
          normal.y = 0f;
          normal.Normalize();

          bool hasIntersect = Fentanor.Type.Utils.SegmentPlaneIntersection(out intersect, position, direction, normal*-1f, start);

          // Only a hit on the edge itself counts: merged polygons have collinear edges, whose
          // planes the ray meets at the same point.
          if(hasIntersect && Fentanor.Type.Utils.DistanceSegmentPoint(new Vector2(start.x, start.z), new Vector2(end.x, end.z), new Vector2(intersect.x, intersect.z)) < 0.001f)
          {
            float dist = Vector3.SqrMagnitude(intersect-position);
            if(dist < sqMinDist)
            {
              sqMinDist = dist;
              minPlaneId = i;
              nextNodePosition = intersect;
            }
          }
        }

        GraphNode<Polygon> nextNode = null;
        float minDist = Mathf.Sqrt(sqMinDist);
        totalDistance += minDist;

        if(totalDistance > maxDistance)
          return maxDistance;

        for(int k = 0; k < node.Edges.Count && nextNode == null; k++)
        {
          GraphEdge<Polygon> edge = node.Edges[k];
          PolygonEdgeConnection connection = edge.content as PolygonEdgeConnection;
          // The nearest hit edge decides the next polygon; without a neighbour across that edge it
          // is a wall and the walk stops.
          if(connection.inputArcId == minPlaneId)
          {
            lastPlaneId = connection.outputArcId;
            nextNode = edge.endNode;
          }
        }
        if(nextNode == null)
        {
          return Mathf.Abs(totalDistance);
        }

        node = nextNode;
        // Moves the position to the hit point on the shared edge before continuing in the next
        // polygon.
        position += minDist * direction;
      }

      return totalDistance;
    }

    /// <summary>
    /// Explore neighborhood for persistence of the nav node.
    /// This is an BFS-limited exploration algorithm
    /// </summary>
    /// <returns>The neighborhood.</returns>
    /// <param name="lastNode">Last node.</param>
    /// <param name="position">Position.</param>
    /// <param name="explorationRadius">Exploration radius.</param>
    public static GraphNode<Polygon> ExploreNeighborhood(Graph<Polygon> navmesh, GraphNode<Polygon> lastNode, Vector3 position, float explorationRadius)
    {
      if(lastNode == null)
        return navmesh.GetNearestNodeFrom(position);

      if(lastNode.Content.PointInside(position))
        return lastNode;

      Queue<GraphNode<Polygon>> nodeQ = new Queue<GraphNode<Polygon>>();
      GraphNode<Polygon> neighbor = null;
      HashSet<int> explored = new HashSet<int>();

      nodeQ.Enqueue(lastNode);
      explored.Add(lastNode.id);
      do
      {
        GraphNode<Polygon> node = nodeQ.Dequeue();

        foreach(GraphEdge<Polygon> edge in node.Edges)
        {
          GraphNode<Polygon> n = edge.endNode;
          // A containing polygon ends the search after this node's edges; a later edge in the same
          // loop can overwrite it.
          if(n.Content.PointInside(position))
          {
            neighbor = n;
          }
          else if(Vector3.SqrMagnitude(n.Content.center-position) < explorationRadius*explorationRadius)
          {
            if(explored.Add(n.id))
              nodeQ.Enqueue(n);
          }
        }
      }
      while(neighbor == null && nodeQ.Count > 0);

      // return nearest node
      return neighbor != null ? neighbor : navmesh.GetNearestNodeFrom(position);
    }
  }
}
