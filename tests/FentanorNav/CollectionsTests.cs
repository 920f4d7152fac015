/*
 * Checks the collections the navigation code builds on. These are waypoint routes smoothed into
 * cubic splines, the Hermite spline, visitor-driven tree traversals, and undirected binding and
 * removal. They also include the lock event, pushing and popping a merged graph, and the data
 * container with its JSON fallback. Routes come from Route as directed chains, so the spline tests
 * can count and index the sampled points.
 */
using System.Collections.Generic;
using System.Linq;
using Fentanor.Collections;
using Fentanor.Collections.Graph;
using UnityEngine;
using Xunit;

namespace Tests.FentanorNav
{
	public class CollectionsTests
	{
		/// <summary>
		/// Turns x,z pairs into a directed chain of points at y 0, binding each new node from the
		/// one before. It expects an even number of values.
		/// </summary>
		static Graph<Vector3> Route(params float[] xz)
		{
			Graph<Vector3> graph = new Graph<Vector3>(true);
			for (int i = 0; i < xz.Length; i += 2)
			{
				graph.AddNode(new GraphNode<Vector3>(new Vector3(xz[i], 0f, xz[i + 1])));
				if (i > 0)
					graph.BindNodes(graph.Nodes[i / 2 - 1], graph.Nodes[i / 2]);
			}
			return graph;
		}

		[Fact]
		public void ZigzagIsSmoothedByANaturalSpline()
		{
			// A points[1].x of 0.1 and points[10] landing on the waypoint (1,0,1) show ten samples
			// per segment.
			List<Vector3> points = new WaypointCollection(Route(0, 0, 1, 1, 2, 0, 3, 1, 4, 0)).InterpolateCubicSpline();

			Assert.Equal(43, points.Count);
			Assert.Equal(0.1f, points[1].x, 4);
			Assert.Equal(0.1707f, points[1].z, 3);
			Assert.Equal(1.022f, points[9].z, 3);
			Assert.Equal(new Vector3(1f, 0f, 1f), points[10]);
			Assert.Equal(new Vector3(4f, 0f, 0f), points.Last());
		}

		[Fact]
		public void ARouteTurningAtItsLastWaypointIsSmoothedWithoutNaN()
		{
			List<Vector3> points = new WaypointCollection(Route(0, 0, 1, 0, 2, 0, 2, 1)).InterpolateCubicSpline();

			// The last waypoint turns 90 degrees, which must not produce NaN. The first 20 samples
			// stay on the straight part at z 0.
			Assert.All(points, point => Assert.False(float.IsNaN(point.x) || float.IsNaN(point.z)));
			Assert.Equal(22, points.Count);
			Assert.All(points.Take(20), point => Assert.Equal(0f, point.z, 4));
			Assert.Equal(new Vector3(2f, 0f, 0f), points[20]);
			Assert.Equal(new Vector3(2f, 0f, 1f), points.Last());
		}

		[Fact]
		public void ARepeatedWaypointEndsARunAndTheNextStartsOnIt()
		{
			// The repeated (1,0,0) closes the first run and starts the next, so it appears twice
			// in a row among the samples.
			List<Vector3> points = new WaypointCollection(Route(0, 0, 1, 0, 1, 0, 2, 0, 3, 0)).InterpolateCubicSpline();

			Assert.Equal(24, points.Count);
			Assert.All(points, point => Assert.Equal(0f, point.z, 4));
			Assert.Equal(new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 0f) }, points.Take(3));
		}

		[Fact]
		public void AWaypointBreakingSmoothnessIsACornerOfTheRoute()
		{
			Graph<Vector3> route = Route(0, 0, 1, 0, 2, 0, 3, 1, 4, 0);
			// Marking the third waypoint with breakSmoothness splits the route there, so the part
			// before it is sampled as a straight line at z 0.
			route.Nodes[2].DataContainer.Set("breakSmoothness", true);

			List<Vector3> points = new WaypointCollection(route).InterpolateCubicSpline();

			Assert.Equal(43, points.Count);
			Assert.All(points.Take(20), point => Assert.Equal(0f, point.z, 4));
			Assert.Equal(new Vector3(2f, 0f, 0f), points[20]);
			Assert.Equal(new Vector3(4f, 0f, 0f), points.Last());
		}

		[Fact]
		public void HermiteSplineFollowsItsEndsAndTangents()
		{
			CubicHermiteSpline spline = new CubicHermiteSpline(Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, -10f));

			// At t 0.5 the Hermite basis weights the ends by 0.5 each and the tangents by 0.125
			// and -0.125. That gives x 5 and z 0.125*10 - 0.125*(-10) = 2.5.
			Assert.Equal(new Vector3(5f, 0f, 2.5f), spline.At(0.5f));
			Assert.Equal(new Vector3(10f, 0f, 0f), spline.At(1f));
			Assert.Equal(new Vector3(0f, 0f, 10f), spline.TangentAt(0f));
			Assert.Equal(new Vector3(0f, 0f, -10f), spline.TangentAt(1f));
		}

		/// <summary>
		/// Rejects the node holding 4, records every node it applies to, and for the visitor-based
		/// traversal steps to a node's last child.
		/// </summary>
		class Recorder : IVisitor<int>
		{
			public List<int> seen = new List<int>();
			public bool IsValid(TreeNode<int> node) { return node.content != 4; }
			public void Apply(TreeNode<int> node) { seen.Add(node.content); }
			public TreeNode<int> GetNextNode(TreeNode<int> node) { return node.numChildren > 0 ? node.children[node.numChildren - 1] : null; }
		}

		[Fact]
		public void TreeTraversalsVisitInTheirOrdersAndSkipRejectedNodes()
		{
			// AddChild returns the node it was called on, so two holds children 4 and 5 and root
			// holds 2 and 3.
			TreeNode<int> root = new TreeNode<int>(1);
			TreeNode<int> two = new TreeNode<int>(2).AddChild(4).AddChild(5);
			root.AddChild(two).AddChild(3);
			Tree<int> tree = new Tree<int>();
			tree.root = root;
			List<int> Run(System.Action<TreeNode<int>, IVisitor<int>> traversal) { Recorder r = new Recorder(); traversal(tree.root, r); return r.seen; }

			// IsValid drops 4 in every order. In-order visits a node after its first child, which
			// gives 2, 5 and then 1, 3.
			Assert.Equal(new[] { 1, 2, 5, 3 }, Run(tree.PreOrderTraversal));
			Assert.Equal(new[] { 2, 5, 1, 3 }, Run(tree.InOrderTraversal));
			Assert.Equal(new[] { 5, 2, 3, 1 }, Run(tree.PostOrderTraversal));
			Assert.Equal(new[] { 1, 2, 3, 5 }, Run(tree.LevelOrderTraversal));
			// GetNextNode alone drives this run: 1, then its last child 3, which has no children.
			Assert.Equal(new[] { 1, 3 }, Run(tree.VisitorBasedTraversal));
			root.RemoveChild(3);
			Assert.Equal(new[] { 1, 2, 5 }, Run(tree.PreOrderTraversal));
			// The node two.children[0] is 4, a grandchild of root, so removing it from root
			// throws.
			Assert.Throws<System.Exception>(() => root.RemoveChild(two.children[0]));
		}

		[Fact]
		public void UndirectedBindMirrorsTheConnectionAndRemovalDropsEdgesToTheNode()
		{
			Graph<int> graph = new Graph<int>(false);
			GraphNode<int> a = new GraphNode<int>(1), b = new GraphNode<int>(2), c = new GraphNode<int>(3);
			graph.AddNode(a); graph.AddNode(b); graph.AddNode(c);
			PolygonEdgeConnection ab = new PolygonEdgeConnection(1, 2);

			// In an undirected graph, binding a to b also creates the edge from b to a. Its
			// connection has the arc ids swapped and mirrors the original both ways.
			graph.BindNodes(a, b, 1f, ab);
			graph.BindNodes(b, c);

			PolygonEdgeConnection ba = Assert.IsType<PolygonEdgeConnection>(b.GetEdgeTo(a).content);
			Assert.Equal(new[] { 2, 1 }, new[] { ba.inputArcId, ba.outputArcId });
			Assert.Same(ab, ba.mirror);
			Assert.Same(ba, ab.mirror);
			// Removing b drops both edges into it and leaves a and c in order.
			graph.RemoveNode(b);
			Assert.Null(a.GetEdgeTo(b));
			Assert.Null(c.GetEdgeTo(b));
			Assert.Equal(new[] { a, c }, graph.Nodes);
			// Unbinding c and a, which were never bound, must leave a with no edges.
			graph.UnbindNodes(c, a);
			Assert.Empty(a.Edges);
		}

		[Fact]
		public void LockingANodeIsToldOnceByEachGraphHoldingIt()
		{
			Graph<int> graph = new Graph<int>(true), merged = new Graph<int>(true);
			GraphNode<int> node = new GraphNode<int>(1);
			graph.AddNode(node);
			// Merging the same graph twice must not add its node twice.
			merged.MergeGraph(graph);
			merged.MergeGraph(graph);
			List<int> told = new List<int>();
			graph.graphNodeLocked.Bind(told.Add);
			merged.graphNodeLocked.Bind(told.Add);

			// A second lock with the same value notifies no one. After the node leaves graph, only
			// merged hears the unlock, so there are 2 + 0 + 1 = 3 notifications.
			node.locked = true;
			node.locked = true;
			graph.RemoveNode(node);
			node.locked = false;

			Assert.Equal(new[] { node.id, node.id, node.id }, told);
			Assert.Equal(1, merged.NumNodes);
		}

		[Fact]
		public void PushedGraphIsADetourThatPopTakesAway()
		{
			Graph<Vector3> level = Route(0, 0, 10, 0), tiles = Route(0, 5, 5, 5);
			GraphNode<Vector3> attach = level.Nodes[0];
			List<int> changed = new List<int>();
			level.changed.Bind(changed.Add);

			// The two pushed tile nodes join the two level nodes, and the tile end leads to
			// attach, so level stops being a simple list until PopGraph.
			level.PushGraph(tiles, tiles.Nodes[0], tiles.Nodes[1], attach);
			List<GraphNode<Vector3>> chain = null;
			Assert.False(level.IsList(true, ref chain));
			Assert.Equal(4, level.NumNodes);
			Assert.Same(attach, tiles.Nodes[1].GetEdgeTo(attach).endNode);
			// The change is reported once. The second call finds nothing new, so changed holds a
			// single id.
			level.CheckForUpdates();
			level.CheckForUpdates();
			Assert.Equal(new[] { level.id }, changed);

			level.PopGraph();
			Assert.Equal(0, level.numMerge);
			Assert.True(level.IsList(true, ref chain));
			Assert.Equal(level.Nodes, chain);
			Assert.Null(attach.GetEdgeTo(tiles.Nodes[0]));
		}

		[Fact]
		public void DataIsSetThroughItsOnlySetAndReadBackOrFromJson()
		{
			DataContainer data = new DataContainer();
			data._rawData = new Json.Parser.JSON();
			data._rawData.serialized = "{\"speed\": 2, \"name\": \"bob\"}";
			List<string> changed = new List<string>(), removed = new List<string>();
			data.dataChanged.Bind(changed.Add);
			data.dataRemoved.Bind(removed.Add);

			// Calls the generic Set with float through reflection. Speed and name are read from
			// the JSON, and a missing key returns the default 5 given to Get.
			typeof(DataContainer).GetMethod("Set").MakeGenericMethod(typeof(float)).Invoke(data, new object[] { "size", 3f });

			Assert.Equal(3f, data.Get<float>("size"));
			Assert.Equal(2f, data.Get<float>("speed"));
			Assert.Equal("bob", data.Get<string>("name"));
			Assert.Equal(5, data.Get("missing", 5));
			Assert.True(data.ContainKey<float>("speed"));
			Assert.False(data.ContainKey<bool>("size"));
			// Removing size as bool does nothing. Removing it as float clears it, so Get returns 0
			// and each event fires once with size.
			data.Remove<bool>("size");
			data.Remove<float>("size");
			Assert.Equal(0f, data.Get<float>("size"));
			Assert.Equal(new[] { "size" }, changed);
			Assert.Equal(new[] { "size" }, removed);
		}
	}
}
