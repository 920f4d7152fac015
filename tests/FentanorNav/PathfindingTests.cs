/*
 * Runs AStar over small waypoint graphs and FlatAStar over byte grids, checks FlatMatrix reads and
 * clones, and turns waypoint graphs into capsule graphs with NavigationZone.BuildGraphFrom.
 * Waypoints builds each graph with straight-line distances. The capsule tests then read back the
 * radii, links, locks and data set on the waypoints.
 */
using System.Collections.Generic;
using System.Linq;
using Fentanor.AI.Pathfinding;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;
using UnityEngine;
using Xunit;

namespace Tests.FentanorNav
{
	public class PathfindingTests
	{
		/// <summary>A directed waypoint graph measured the way AbstractPathController measures it.</summary>
		static Graph<Vector3> Waypoints(params Vector3[] points)
		{
			// The graph is directed: each BindNodes below links one way only, so the reverse
			// search from n[2] to n[0] finds nothing.
			Graph<Vector3> graph = new Graph<Vector3>(true);
			foreach (Vector3 p in points)
				graph.AddNode(new GraphNode<Vector3>(p));
			graph.SetDistanceFunction((a, b) => Vector3.Distance(a.Content, b.Content));
			// The contains function scores a node by its distance to the point.
			graph.SetContainsFunction((n, p) => Vector3.Distance(p, n.Content));
			return graph;
		}

		[Fact]
		public void AStarOnAWaypointGraphGivesTheStepsAfterTheStart()
		{
			Graph<Vector3> graph = Waypoints(Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f), new Vector3(0f, 0f, 10f));
			List<GraphNode<Vector3>> n = graph.Nodes;
			graph.BindNodes(n[0], n[1]);
			graph.BindNodes(n[1], n[2]);
			// Both routes from n[0] to n[2] measure 20 by distance, and the expected path avoids
			// the route whose edges carry the extra 5.
			graph.BindNodes(n[0], n[3], 5f);
			graph.BindNodes(n[3], n[2], 5f);

			// The path leaves out the start node.
			Assert.Equal(new[] { n[1], n[2] }, AStar<Vector3>.GetPath(n[0], n[2]));
			Assert.Null(AStar<Vector3>.GetPath(n[2], n[0]));
		}

		[Fact]
		public void AStarCacheTellsApartIdsPast16Bits()
		{
			Graph<Vector3> graph = Waypoints(Vector3.zero, Vector3.one, Vector3.right);
			GraphNode<Vector3> a = graph.Nodes[0], a2 = graph.Nodes[1], b = graph.Nodes[2];
			graph.BindNodes(a2, b);
			// Searching from a2 to b first leaves a result for that pair, which the later search
			// must not mix up with its own.
			Assert.Single(AStar<Vector3>.GetPath(a2, b));
			GraphNode<Vector3> d = null;
			// Each new GraphNode takes a higher id, so nodes are made until one is at least 65536
			// past b. Because d has no edges, a path from a to d could only come from the earlier
			// a2-to-b result.
			while (d == null || d.id < b.id + 65536)
				d = new GraphNode<Vector3>(Vector3.up);
			graph.AddNode(d);

			Assert.Null(AStar<Vector3>.GetPath(a, d));
		}

		[Fact]
		public void GridReachabilityGoesAroundAWallAndFailsWhenItIsClosed()
		{
			FlatMatrix<byte> grid = new FlatMatrix<byte>(5, 5);
			for (int y = 0; y < 4; y++)
				grid.Set(2, y, 1);
			bool exists = false;

			// Column x 2 is walled from y 0 to 3, so the way round goes up 4, across 4 and down 4.
			// That gives 12 points, with the start left out and the goal (4, 0) at the bottom of
			// the stack.
			Stack<Point> path = FlatAStar<byte>.PathExist(new Point(0, 0), new Point(4, 0), grid, true, ref exists);

			Assert.True(exists);
			Assert.Equal(12, path.Count);
			Assert.Equal(new[] { 4, 0 }, new[] { path.Last().x, path.Last().y });
			// Get returns 7 for cells off the grid, so this check also rules out steps outside it.
			Assert.DoesNotContain(path, p => grid.Get(p.x, p.y, 7) != 0);
			// With false no path is returned, yet exists is still set to true.
			Assert.Null(FlatAStar<byte>.PathExist(new Point(0, 0), new Point(4, 0), grid, false, ref exists));
			Assert.True(exists);
			// Closing y 4 seals the wall, so no path is returned and exists becomes false.
			grid.Set(2, 4, 1);
			Assert.Null(FlatAStar<byte>.PathExist(new Point(0, 0), new Point(4, 0), grid, true, ref exists));
			Assert.False(exists);
		}

		[Fact]
		public void GridCellsOutsideReadAsTheGivenValueAndClonesAreApart()
		{
			FlatMatrix<byte> grid = new FlatMatrix<byte>(3, 2, new List<byte> { 1, 2, 3, 4, 5, 6 });
			FlatMatrix<byte> clone = grid.Clone();
			clone.Set(0, 0, 9);

			// Values are laid out row by row, so (2, 1) is index 1 × 3 + 2 = 5, which holds the
			// sixth value.
			Assert.Equal(6, grid.Get(2, 1, 7));
			Assert.Equal(7, grid.Get(3, 0, 7));
			Assert.Equal(7, grid.Get(0, -1, 7));
			// Writing 9 into the clone leaves the original's (0, 0) at 1.
			Assert.Equal(1, grid.Get(0, 0, 7));
		}

		[Fact]
		public void WaypointEdgesBecomeLinkedCapsules()
		{
			Graph<Vector3> graph = Waypoints(Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f), new Vector3(20f, 0f, 0f));
			List<GraphNode<Vector3>> n = graph.Nodes;
			graph.BindNodes(n[0], n[1]);
			graph.BindNodes(n[1], n[2]);
			graph.BindNodes(n[1], n[3]);
			n[0].DataContainer.Set("navZoneSize", 3f);
			n[1].locked = true;

			// Judging by the assertions, one capsule is made per waypoint edge. Its radius is 1.5
			// unless the start waypoint sets navZoneSize, and 2 is stored as
			// orientationCorrectionScale.
			Graph<Capsule> zones = NavigationZone.BuildGraphFrom(graph, 1.5f, 2f);

			Assert.Equal(3, zones.NumNodes);
			Capsule ab = zones.Nodes[0].Content;
			Assert.Equal(new[] { Vector3.zero, new Vector3(10f, 0f, 0f) }, new[] { ab.p0, ab.p1 });
			Assert.Equal(3f, ab.radius);
			// The capsule from n[0] to n[1] links to the two capsules that start at n[1].
			Assert.Equal(new[] { zones.Nodes[1], zones.Nodes[2] }, zones.Nodes[0].Edges.Select(e => e.endNode));
			Assert.Equal(new[] { 1.5f, 1.5f }, new[] { zones.Nodes[1].Content.radius, zones.Nodes[2].Content.radius });
			// Locking n[1] locks the two capsules that start there, not the one that ends there.
			Assert.Equal(new[] { false, true, true }, zones.Nodes.Select(z => z.locked));
			Assert.Equal(2f, zones.Nodes[0].DataContainer.Get<float>("orientationCorrectionScale"));
		}

		[Fact]
		public void WaypointReachedTwiceGivesItsCapsulesOnceAndAGraphIsReused()
		{
			Graph<Vector3> graph = Waypoints(Vector3.zero, Vector3.right, Vector3.forward, Vector3.one, Vector3.one * 2f);
			List<GraphNode<Vector3>> n = graph.Nodes;
			graph.BindNodes(n[0], n[1]);
			graph.BindNodes(n[0], n[2]);
			graph.BindNodes(n[1], n[3]);
			graph.BindNodes(n[2], n[3]);
			graph.BindNodes(n[3], n[4]);
			// This first graph has one waypoint and no edge, so it starts with no capsule.
			Graph<Capsule> zones = NavigationZone.BuildGraphFrom(Waypoints(Vector3.zero), 1f, 1f);

			// Passing zones as the last argument returns the same graph. The five edges give five
			// capsules, and the capsule from n[3] is made only once, although n[3] is reached from
			// both n[1] and n[2].
			Assert.Same(zones, NavigationZone.BuildGraphFrom(graph, 1f, 1f, zones));
			Assert.Equal(5, zones.NumNodes);
		}
	}
}
