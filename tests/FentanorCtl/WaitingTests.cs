/*
 * Checks that path controllers, agents and their hooks wait for what they need. Graphs built on a
 * layer with no environment are registered once an environment arrives there. Cleaned child
 * waypoints stay in graphs that reach an environment a frame later. An environment destroyed at
 * once leaves its layer free, and a follower hook waits for its agent. Most objects use layer 9 or
 * the two after it, except in the last test, which joins the scene's AI layer.
 */
using Fentanor.AI.Controller;
using Fentanor.AI.Core.Msa;
using Fentanor.Collections;
using Player.Scenes;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCtl
{
	public class WaitingTests : AiWorld
	{
		/// <summary>
		/// A layer with no environment until a test adds one. The offsets +1 and +2 keep the tests
		/// from sharing it.
		/// </summary>
		const int LAYER = 9;

		/// <summary>
		/// Puts a path controller on an object on LAYER with two child waypoints at x 0 and 1. The
		/// first is the start node and is joined to the second without a mirror. The optional
		/// set-up runs before the object is activated.
		/// </summary>
		static T PathObject<T>(string name, System.Action<T> setUp = null) where T : AbstractPathController
		{
			GameObject go = Scene.Object(name);
			go.layer = LAYER;
			T controller = go.AddComponent<T>();
			for (int i = 0; i < 2; i++)
			{
				GameObject point = new GameObject(name + i);
				point.transform.SetParent(go.transform, false);
				point.transform.localPosition = new Vector3(i, 0f, 0f);
				point.AddComponent<WaypointController>().startNode = i == 0;
			}
			// Passing true makes GetComponentsInChildren find components on inactive objects as
			// well.
			go.GetComponentsInChildren<WaypointController>(true)[0].AddConnexion(new Waypoint { waypointController = go.GetComponentsInChildren<WaypointController>(true)[1] }, false);
			if (setUp != null) setUp(controller);
			go.SetActive(true);
			return controller;
		}

		[Fact]
		public void PathControllersRegisterOnceTheEnvironmentOfTheirLayerComes()
		{
			WaypointGraphController waypoints = PathObject<WaypointGraphController>("Waypoints");
			NavigationZoneController zone = PathObject<NavigationZoneController>("Zone");
			PathNavigationController grid = PathObject<PathNavigationController>("Grid");
			GameObject mesh = Scene.Object("Mesh");
			mesh.layer = LAYER;
			mesh.AddComponent<NavigationMeshController>();
			NavigationAreaController area = new GameObject("Area").AddComponent<NavigationAreaController>();
			area.transform.SetParent(mesh.transform, false);
			area.points.AddRange(new[] { Vector3.zero, Vector3.forward, Vector3.one, Vector3.right });
			// The four points form a unit square, which is expected to become the mesh's single
			// polygon.
			area.ComputePolygon();
			mesh.SetActive(true);
			GameObject later = Scene.Object("LaterEnvironment");
			later.layer = LAYER;
			EnvironmentController controller = later.AddComponent<EnvironmentController>();
			later.SetActive(true);

			// Every graph built before the environment existed is found in it straight after
			// activation, with no frame run in between.
			Environment env = controller.environment;
			Assert.Same(waypoints.graph, env.pathManager.GetWaypointsGraph(waypoints.graphKey));
			Assert.Same(zone.navigationZone, env.navzoneManager.GetWaypointsGraph(zone.graphKey));
			Assert.Equal(1, zone.navigationZone.NumNodes);
			Assert.Same(grid.graph, env.pathManager.navMesh);
			Assert.Equal(1, env.navmeshManager.GetWaypointsGraph("").NumNodes);
			// The scene's AI layer has no environment, as this test never starts the scene.
			Assert.Null(EnvironmentManager.instance.GetEnvironment(AiScene.LAYER));
		}

		[Fact]
		public void CleanedChildrenStayInTheGraphsOfAnEnvironmentThatComesAFrameLater()
		{
			// On a layer of their own, and disabled until the environment is there.
			WaypointGraphController waypoints = PathObject<WaypointGraphController>("Waypoints", c => { c.gameObject.layer = LAYER + 1; c.cleanChildren = true; c.enabled = false; });
			NavigationZoneController zone = PathObject<NavigationZoneController>("Zone", c => { c.gameObject.layer = LAYER + 1; c.cleanChildren = true; c.enabled = false; });
			// After one frame the zone's child waypoints are gone, yet the graphs built from them
			// must still reach the environment that comes later.
			PlayerLoop.RunFrame();
			Assert.Empty(zone.GetComponentsInChildren<WaypointController>());
			GameObject later = Scene.Object("LaterEnvironment");
			later.layer = LAYER + 1;
			EnvironmentController controller = later.AddComponent<EnvironmentController>();
			later.SetActive(true);
			waypoints.enabled = zone.enabled = true;
			PlayerLoop.RunFrame();

			Environment env = controller.environment;
			// The two waypoints give two nodes in the path graph and one node in the zone graph.
			Assert.Equal(2, env.pathManager.GetWaypointsGraph(waypoints.graphKey).NumNodes);
			Assert.Equal(1, env.navzoneManager.GetWaypointsGraph(zone.graphKey).NumNodes);
		}

		[Fact]
		public void AnEnvironmentDestroyedBeforeItsFirstFrameLeavesItsLayer()
		{
			GameObject brief = Scene.Object("BriefEnvironment");
			brief.layer = LAYER + 2;
			brief.AddComponent<EnvironmentController>();
			brief.SetActive(true);
			// DestroyImmediate removes the object before any frame runs, so its layer must already
			// be free.
			Object.DestroyImmediate(brief);
			Assert.Null(EnvironmentManager.instance.GetEnvironment(LAYER + 2));
		}

		[Fact]
		public void APostCreationHookWaitsForTheAgent()
		{
			StartAi(1);
			GameObject go = Scene.Object("Late");
			FollowerController hook = go.AddComponent<FollowerController>();
			hook.leaderTag = "guard";
			AgentController agent = go.AddComponent<AgentController>();
			agent.modules = AbstractAgentController.ModulesEnum.Body | AbstractAgentController.ModulesEnum.Locomotion;
			agent.environmentLayerId = AiScene.LAYER;
			go.SetActive(true);
			// Only Body and Locomotion are flagged, so the reactive module comes from the hook,
			// which runs once the agent exists and removes itself within one frame.
			PlayerLoop.RunFrame();
			Assert.Null(go.GetComponent<FollowerController>());
			Assert.NotNull(agent.agent.GetModule<Fentanor.AI.Core.Msa.Module.ReactiveModule>());
		}
	}
}
