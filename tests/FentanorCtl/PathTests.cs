/*
 * Checks the navigation data the AI scene builds from its path controllers. This covers the patrol
 * graph the guard walks, mirrored connexions between two waypoints, the corridor turned into
 * capsules, and the grid that leaves out the rock. It also covers the hand-made and
 * terrain-generated navmeshes and the refusal of a second graph under an existing key. Every test
 * but the connexion test starts the scene, and most of them read graphs back by key from the
 * environment's managers.
 */
using System.Collections.Generic;
using System.Linq;
using Fentanor.AI.Controller;
using Fentanor.AI.Controller.Pathfinding;
using Fentanor.AI.Navmesh;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.Type.Shape;
using Player.Scenes;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCtl
{
	public class PathTests : AiWorld
	{
		[Fact]
		public void TheGuardWalksThePatrolGraph()
		{
			StartAi(1);
			Graph<Vector3> patrol = env.pathManager.GetWaypointsGraph("patrol");
			Assert.Equal(new Vector3(2f, 0f, 2f), patrol.CurrentNode.Content);
			// The point (13.5,0,2.5) is about 0.71 from the waypoint at (14,0,2), so that waypoint
			// must be the nearest node.
			Assert.Equal(new Vector3(14f, 0f, 2f), patrol.GetNearestNodeFrom(new Vector3(13.5f, 0f, 2.5f)).Content);
			Assert.True(GameObject.Find("Patrol").GetComponent<LineRenderer>().positionCount > 0);
			Assert.Same(patrol, AgentOf("Guard").GetModule<NavigationModule>().currentWaypointGraph);

			PlayerLoop.RunFrames(300);
			// After 300 frames the guard must have walked more than 2 away from the patrol's first
			// node.
			Assert.True(Vector3.Distance(AgentOf("Guard").actor.position, new Vector3(2f, 0f, 2f)) > 2f);
		}

		[Fact]
		public void AMirroredConnexionIsAddedAndRemovedOnBothWaypoints()
		{
			WaypointController a = new GameObject("A").AddComponent<WaypointController>();
			WaypointController b = new GameObject("B").AddComponent<WaypointController>();
			Waypoint edge = new Waypoint { waypointController = b, weight = 3f };
			// Passing true asks for the mirror: b gets a precedent back to a with the same weight
			// 3. Removing the edge from a then clears both sides.
			a.AddConnexion(edge, true);
			Assert.Same(edge, Assert.Single(a.connexions));
			Waypoint back = Assert.Single(b.precedents);
			Assert.Same(a, back.waypointController);
			Assert.Equal(3f, back.weight);
			a.RemoveConnexion(edge);
			Assert.Empty(a.connexions);
			Assert.Empty(b.precedents);
		}

		[Fact]
		public void TheCorridorBecomesCapsulesWideningPastTheDoor()
		{
			StartAi(1);
			Graph<Capsule> corridor = env.navzoneManager.GetWaypointsGraph("corridor");
			Assert.Equal(2, corridor.NumNodes);
			// The same key names two graphs: three waypoints in the path manager and two capsules
			// in the zone manager.
			Assert.Equal(3, env.pathManager.GetWaypointsGraph("corridor").NumNodes);
			Capsule first = corridor.Nodes[0].Content, second = corridor.Nodes[1].Content;
			Assert.Equal(new Vector3(2f, 0f, 8f), first.p0);
			Assert.Equal(new Vector3(8f, 0f, 8f), first.p1);
			Assert.Equal(1f, first.radius);
			Assert.Equal(2f, second.radius);
			// The debug cylinders are as wide as their capsules both ways.
			List<Vector3> cylinders = GameObject.Find("Corridor").GetComponentsInChildren<Transform>().Where(t => t.name == "Cylinder").Select(t => t.localScale).ToList();
			// A cylinder's x scale is twice its capsule's radius, so radii 1 and 2 give 2 and 4.
			// The z scale matches x.
			Assert.Equal(new[] { 2f, 4f }, cylinders.Select(s => s.x).OrderBy(x => x));
			Assert.All(cylinders, s => Assert.Equal(s.x, s.z));
		}

		[Fact]
		public void TheGridLeavesOutTheRockAndLinksBothWays()
		{
			StartAi(1);
			Graph<Vector3> grid = env.pathManager.navMesh;
			// The grid keeps 64 points less the 9 taken out around the rock.
			Assert.Equal(64 - 9, grid.NumNodes);
			Vector3 rock = new Vector3(1f, 0f, 1f);
			// The nearest kept point is 2 from the rock at (1,0,1), so no point closer than that
			// survives.
			Assert.Equal(2f, Vector3.Distance(grid.GetNearestNodeFrom(rock).Content, rock));
			GraphNode<Vector3> corner = grid.GetNearestNodeFrom(new Vector3(-4f, 0f, -4f));
			// The corner links to its straight and diagonal neighbours. Both sides are sorted by x
			// + 2z so that edge order does not matter.
			Assert.Equal(new[] { new Vector3(-4f, 0f, -3f), new Vector3(-3f, 0f, -4f), new Vector3(-3f, 0f, -3f) }.OrderBy(v => v.x + 2 * v.z), corner.Edges.Select(e => e.endNode.Content).OrderBy(v => v.x + 2 * v.z));
			// Each edge from the corner must have a matching edge back to it.
			Assert.All(corner.Edges, e => Assert.Contains(e.endNode.Edges, back => back.endNode == corner));
		}

		// The editor's grid button again, with the controller away from the origin or a finer grid.
		[Theory]
		[InlineData(20f, 1f)]
		[InlineData(0f, 0.5f)]
		public void TheRegeneratedGridLeavesOutAllOfTheRock(float x, float scale)
		{
			StartAi(1);
			PathNavigationController grid = GameObject.Find("Grid").GetComponent<PathNavigationController>();
			grid.transform.position = new Vector3(x, 0f, 0f);
			grid.scale = scale;
			grid.GeneratePathGraph();
			// After the controller moves to x 20 or the scale halves, no regenerated waypoint may
			// lie within 1.5 of the rock at (1,0,1).
			Assert.DoesNotContain(grid.GetComponentsInChildren<WaypointController>(), w => Vector3.Distance(w.transform.position, new Vector3(1f, 0f, 1f)) <= 1.5f);
		}

		[Fact]
		public void TheHandMadeNavmeshJoinsItsAreas()
		{
			StartAi(1);
			Graph<Polygon> navmesh = env.navmeshManager.GetWaypointsGraph("");
			Assert.Equal(2, navmesh.NumNodes);
			GraphNode<Polygon> east = navmesh.GetNearestNodeFrom(new Vector3(23f, 0f, 1f));
			Assert.True(east.Content.PointInside(new Vector3(23f, 0f, 1f)));
			// NearPolygon gives 0 for a point inside the node's polygon.
			Assert.Equal(0f, NavigationMeshController.NearPolygon(east, new Vector3(23f, 0f, 1f)));
			GraphNode<Polygon> west = Assert.Single(east.Edges.Select(e => e.endNode).Distinct());
			Assert.True(west.Content.PointInside(new Vector3(21f, 0f, 1f)));
			// Between two points of the joined areas, the path found holds only the end point.
			Assert.Equal(new[] { new Vector3(23.5f, 0f, 0.5f) }, NavmeshUtils.FindPath(new Vector3(20.5f, 0f, 0.5f), new Vector3(23.5f, 0f, 0.5f), navmesh, 0.3f));
			// The West area object is expected to be gone once the scene has started.
			Assert.Null(GameObject.Find("West"));
		}

		[Fact]
		public void TheNavmeshGeneratedFromTheTerrainIsHandedOn()
		{
			List<string> logs = new List<string>();
			// Messages are captured only while the scene starts, so the generation message must be
			// logged during startup.
			Application.LogCallback log = (text, trace, type) => logs.Add(text);
			Application.logMessageReceived += log;
			try { StartAi(20); }
			finally { Application.logMessageReceived -= log; }

			Assert.False(GameObject.Find("NavMeshGenerator").GetComponent<NavigationMeshGeneratorController>().computing);
			Assert.Contains(logs, l => l.StartsWith("NavMesh generation : "));
			Graph<Polygon> navmesh = env.navmeshManager.GetWaypointsGraph("terrain");
			Assert.Equal(3, navmesh.NumNodes);
			Assert.Contains(navmesh.Nodes, n => n.Content.PointInside(new Vector3(3f, 0f, 3f)));
			Assert.Contains(navmesh.Nodes, n => n.Content.PointInside(new Vector3(13f, 0f, 13f)));
			// The point (8,0,3) must lie outside all three generated polygons.
			Assert.DoesNotContain(navmesh.Nodes, n => n.Content.PointInside(new Vector3(8f, 0f, 3f)));
		}

		[Fact]
		public void ADuplicateGraphKeyIsRefused()
		{
			List<string> errors = new List<string>();
			// Only exception messages are kept, and the handler is attached only around activating
			// the copy, so the captured error comes from registering the duplicate key.
			Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
			StartAi(1);
			Graph<Vector3> patrol = env.pathManager.GetWaypointsGraph("patrol");
			GameObject copy = Scene.Object("PatrolCopy");
			copy.layer = AiScene.LAYER;
			copy.AddComponent<WaypointGraphController>().graphKey = "patrol";
			Application.logMessageReceived += log;
			try { copy.SetActive(true); }
			finally { Application.logMessageReceived -= log; }
			Assert.Contains("Exception: This waypointgraph already exists.", errors);
			// The first patrol graph stays registered under its key.
			Assert.Same(patrol, env.pathManager.GetWaypointsGraph("patrol"));
		}
	}
}
