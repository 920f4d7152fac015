/*
 * Exercises NavigationModule through the frame loop of Sim. Each test builds a walker with
 * Navigator and gives its navigation a waypoint graph, a polygon navmesh or a capsule zone. It
 * then runs frames until a signal fires or a position is reached. Waypoints and Square build
 * graphs that several tests share, and every graph handed to FindPathTo has its contains and
 * distance functions set first.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	public class NavigationTests : Sim
	{
		/// <summary>
		/// Adds the navigation before the agent joins the environment, and restores the locomotion
		/// only after the agent has joined.
		/// </summary>
		NavigationModule Navigator(Agent agent)
		{
			NavigationModule navigation = new NavigationModule(new Gps());
			agent.AddModule(navigation);
			env.AddAgent(agent);
			agent.GetModule<LocomotionModule>().Restore();
			return navigation;
		}

		/// <summary>
		/// Containment is scored as the plain distance to a node, so the nearest node wins; the
		/// origin, for example, is 1 from (0,0,1).
		/// </summary>
		static Graph<Vector3> Waypoints(params Vector3[] points)
		{
			Graph<Vector3> graph = new Graph<Vector3>(true);
			foreach (Vector3 p in points) graph.AddNode(new GraphNode<Vector3>(p));
			graph.SetContainsFunction((n, p) => Vector3.Distance(n.Content, p));
			graph.SetDistanceFunction((a, b) => Vector3.Distance(a.Content, b.Content));
			return graph;
		}

		[Fact]
		public void FindsAPathOnAWaypointGraphAndFollowsItToTheEnd()
		{
			Agent agent = Walker(Vector3.zero);
			NavigationModule navigation = Navigator(agent);
			Graph<Vector3> graph = Waypoints(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 6f), new Vector3(6f, 0f, 6f), new Vector3(6f, 0f, 0f));
			// Node 3 is bound only to node 0, so the one route to node 2 runs 0, 1, 2.
			graph.BindNodes(graph.Nodes[0], graph.Nodes[1], 1f);
			graph.BindNodes(graph.Nodes[1], graph.Nodes[2], 1f);
			graph.BindNodes(graph.Nodes[0], graph.Nodes[3], 1f);
			List<Vector3> passed = new List<Vector3>();
			int arrived = 0;
			navigation.WaypointChanged.Bind(n => passed.Add(n.Content));
			navigation.DestinationReached.Bind(n => arrived++);

			// The start (0,0,0) is 1 from node 0 and the goal (6,0,7) is 1 from node 2. The route
			// holds node contents only, not the goal point.
			List<Vector3> path = navigation.FindPathTo(new Vector3(6f, 0f, 7f), graph);

			Assert.Equal(new List<Vector3> { graph.Nodes[0].Content, graph.Nodes[1].Content, graph.Nodes[2].Content }, path);
			// The route is 1 + 6 + 6 = 13 units long, and the walker's top speed is 2.
			Assert.True(RunUntil(() => arrived > 0, 20f));
			// WaypointChanged is expected once per route point, in route order.
			Assert.Equal(path, passed);
			// The walker stops within 1 of the last node, not at the goal a unit beyond it.
			Assert.InRange(Vector3.Distance(agent.actor.gameObject.transform.position, new Vector3(6f, 0f, 6f)), 0f, 1f);
		}

		[Fact]
		public void NoPathOnAGraphGivesAnEmptyRoute()
		{
			NavigationModule navigation = Navigator(Walker(Vector3.zero));
			Graph<Vector3> graph = Waypoints(Vector3.zero, new Vector3(0f, 0f, 5f));

			// The two nodes share no edge, so even a goal lying exactly on the second node gives
			// an empty list.
			Assert.Empty(navigation.FindPathTo(new Vector3(0f, 0f, 5f), graph));
		}

		[Fact]
		public void APathOnANavmeshCrossesTheSharedEdgeToTheDestination()
		{
			// The walker starts inside a, which spans x and z from 0 to 4; b spans x from 4 to 8
			// and meets a along x = 4.
			Agent agent = Walker(new Vector3(2f, 0f, 2f));
			NavigationModule navigation = Navigator(agent);
			Graph<Polygon> navmesh = new Graph<Polygon>(false);
			GraphNode<Polygon> a = new GraphNode<Polygon>(new Polygon(new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 4f), new Vector3(4f, 0f, 4f), new Vector3(4f, 0f, 0f) }));
			GraphNode<Polygon> b = new GraphNode<Polygon>(new Polygon(new[] { new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 4f), new Vector3(8f, 0f, 4f), new Vector3(8f, 0f, 0f) }));
			navmesh.AddNode(a);
			navmesh.AddNode(b);
			navmesh.BindNodes(a, b, 1f, new Fentanor.Collections.Graph.PolygonEdgeConnection(2, 0));
			// A point inside a polygon scores 0 and any other point scores the distance to the
			// centre, so a containing polygon beats its neighbour.
			navmesh.SetContainsFunction((n, p) => n.Content.PointInside(p) ? 0f : Vector3.Distance(n.Content.center, p));
			navmesh.SetDistanceFunction((m, n) => Vector3.Distance(m.Content.center, n.Content.center));
			int arrived = 0;
			navigation.DestinationReached.Bind(n => arrived++);

			List<Vector3> path = navigation.FindPathTo(new Vector3(6f, 0f, 2f), navmesh);

			// On a navmesh the route ends on the goal point itself, unlike the waypoint route
			// above.
			Assert.Equal(new Vector3(6f, 0f, 2f), path[path.Count - 1]);
			Assert.True(RunUntil(() => arrived > 0, 20f));
			Assert.True(b.Content.PointInside(agent.actor.gameObject.transform.position));
		}

		[Fact]
		public void OnANavmeshTheWorkerTellsWhenTheWalkerLeavesIt()
		{
			Agent agent = Walker(new Vector3(2f, 0f, 2f));
			NavigationModule navigation = Navigator(agent);
			Graph<Polygon> navmesh = new Graph<Polygon>(false);
			navmesh.AddNode(new GraphNode<Polygon>(new Polygon(new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 4f), new Vector3(4f, 0f, 4f), new Vector3(4f, 0f, 0f) })));
			int left = 0;
			navigation.navmeshLeft.Bind(n => left++);

			// Only the navmesh is set, with no route. The walker goes straight along +z and
			// reaches the far edge at z = 4 after 2 units.
			navigation.NavMesh(navmesh);
			agent.GetModule<LocomotionModule>().MoveForward();

			Assert.True(RunUntil(() => left > 0));
			// The range lets the report land a little before or after that crossing.
			Assert.InRange(agent.actor.position.z, 3.5f, 6f);
		}

		/// <summary>
		/// A single 4 by 4 polygon at the origin, with no contains or distance function set.
		/// </summary>
		static Graph<Polygon> Square()
		{
			Graph<Polygon> navmesh = new Graph<Polygon>(false);
			navmesh.AddNode(new GraphNode<Polygon>(new Polygon(new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 4f), new Vector3(4f, 0f, 4f), new Vector3(4f, 0f, 0f) })));
			return navmesh;
		}

		[Fact]
		public void AWaypointPathTakenOnANavmeshLeavesTheNavmeshBehind()
		{
			Agent agent = Walker(new Vector3(2f, 0f, 2f));
			NavigationModule navigation = Navigator(agent);
			int arrived = 0;
			navigation.DestinationReached.Bind(n => arrived++);
			navigation.NavMesh(Square());
			Run(0.1f);

			// The one point lies 3 units past the square's far edge, and arrival is expected even
			// though the walker leaves the navmesh on the way.
			navigation.FollowPath(new List<Vector3> { new Vector3(2f, 0f, 7f) }, false);

			Assert.True(RunUntil(() => arrived > 0, 10f));
		}

		[Fact]
		public void AWalkerWhoseNavigationIsTurnedOffInAZoneWalksOn()
		{
			// The capsule runs along z from 0 to 40 with radius 1, so the walker starts 2 units
			// outside it.
			Agent agent = Walker(new Vector3(3f, 0f, 0f));
			NavigationModule navigation = Navigator(agent);
			Graph<Capsule> zone = new Graph<Capsule>(true);
			zone.AddNode(new GraphNode<Capsule>(new Capsule(Vector3.zero, new Vector3(0f, 0f, 40f), 1f)));
			zone.Nodes[0].DataContainer.Set<float>("orientationCorrectionScale", 3f);
			navigation.NavigationZone(zone);
			agent.GetModule<LocomotionModule>().MoveForward();
			// An x below 2.5 shows that the zone has begun steering the walker toward the axis.
			Assert.True(RunUntil(() => agent.actor.position.x < 2.5f));

			navigation.Disable();
			float z = agent.actor.position.z;

			// After Disable, the walker is expected to gain more than 1 in z from where it was.
			Assert.True(RunUntil(() => agent.actor.position.z > z + 1f));
		}

		[Fact]
		public void ANavmeshChangedAfterItsWalkerLeftTheEnvironmentNoLongerReachesIt()
		{
			Agent agent = Walker(new Vector3(2f, 0f, 2f));
			NavigationModule navigation = Navigator(agent);
			Graph<Polygon> navmesh = Square();
			navigation.NavMesh(navmesh);
			Run(0.1f);

			// The navmesh changes only after its walker has left. The following frames must run
			// without reaching the removed agent.
			env.RemoveAgent(agent);
			navmesh.SetAsDirty();
			navmesh.CheckForUpdates();
			Run(0.1f);

			Assert.Empty(env.agents);
		}
	}
}
