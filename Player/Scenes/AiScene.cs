using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fentanor.AI.Behaviour;
using Fentanor.AI.Controller;
using Fentanor.AI.Controller.Pathfinding;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Debug;
using Fentanor.Enum;
using Fentanor.Type;

namespace Player.Scenes
{
	/// <summary>
	/// The AI library's scene: an environment on the AI layer with its behaviour and logic-layer files, a
	/// terrain, a guard walking a waypoint patrol and a follower keeping close to it, a capsule corridor, a
	/// grid path graph, a hand-made navmesh and one generated from the terrain, a tile terrain, a spawner,
	/// the frame-rate controllers and the debug line overlay.
	/// </summary>
	public static class AiScene
	{
		/// <summary>The layer the AI objects sit on; the agents' environmentLayerId points at it.</summary>
		public const int LAYER = 8;

		public static EnvironmentController Build()
		{
			List<GameObject> roots = new List<GameObject>();

			GameObject terrainObject = Root("Terrain", roots);
			Terrain terrain = terrainObject.AddComponent<Terrain>();
			terrain.terrainData.heightmapResolution = 17;
			terrain.terrainData.size = new Vector3(16f, 10f, 16f);

			GameObject environmentObject = Root("Environment", roots);
			EnvironmentController environment = environmentObject.AddComponent<EnvironmentController>();
			environment.jobs.Add(new Job("miner"));
			environment.teams.Add(new Team("red"));
			environment.terrainReference = terrain;
			environment.behaviourFiles.Add(Resources.Load<TextAsset>("AI/Behaviours"));
			environment.logicLayersHeader.Add(Resources.Load<TextAsset>("AI/GroundHeader"));
			environment.logicLayersData.Add(Resources.Load<TextAsset>("AI/Ground"));
			environment.occludersMap = Resources.Load<TextAsset>("AI/Occluders");
			environment.renderTexture = new RenderTexture(16, 16, 0);

			Root("DebugLines", roots).AddComponent<DebugLineFeedbackController>();

			// The patrol: a loop round the terrain, started at its first corner.
			GameObject patrol = Root("Patrol", roots);
			WaypointGraphController patrolGraph = patrol.AddComponent<WaypointGraphController>();
			patrolGraph.graphKey = "patrol";
			patrolGraph.displayOnGame = true;
			Path(patrol.transform, true, new Vector3(2f, 0f, 2f), new Vector3(14f, 0f, 2f), new Vector3(14f, 0f, 14f), new Vector3(2f, 0f, 14f));

			GameObject corridor = Root("Corridor", roots);
			NavigationZoneController zone = corridor.AddComponent<NavigationZoneController>();
			zone.graphKey = "corridor";
			zone.radius = 1f;
			zone.displayOnGame = true;
			// Past the door the corridor widens.
			WaypointController door = Path(corridor.transform, false, new Vector3(2f, 0f, 8f), new Vector3(8f, 0f, 8f), new Vector3(14f, 0f, 8f))[1];
			door.overrideSize = true;
			door.navZoneSize = 2f;

			GameObject guard = AgentObject("Guard", new Vector3(2f, 0f, 2f), roots);
			AgentController guardAgent = guard.GetComponent<AgentController>();
			guardAgent.modules |= AbstractAgentController.ModulesEnum.Navigation | AbstractAgentController.ModulesEnum.Vision
				| AbstractAgentController.ModulesEnum.Behaviour | AbstractAgentController.ModulesEnum.Blackboard;
			guardAgent.agentTag = "guard";
			guardAgent.jobIndex = 1;
			guardAgent.teamIndex = 1;
			guardAgent.engine.maxSpeed = 2f;
			guardAgent.engine.moveAtStart = true;
			guardAgent.gps.startPath.enable = true;
			guardAgent.gps.startPath.followAtStart = true;
			guardAgent.gps.startPath.pathName = "patrol";
			guardAgent.vision.visionSphereRadius = 6f;
			guardAgent.behaviour.behaviourNames.Add("guard");
			guardAgent.behaviour.aiJsonFile = Resources.Load<TextAsset>("AI/Behaviours");
			guardAgent.blackboardData.rawList.Add(new BlackboardRawData { key = "hp", typeId = 2, SingleValue = 5f });

			GameObject follower = AgentObject("Follower", new Vector3(2f, 0f, 8f), roots);
			follower.GetComponent<AgentController>().engine.maxSpeed = 2.5f;
			FollowerController follow = follower.AddComponent<FollowerController>();
			follow.leaderTag = "guard";
			follow.optimalDist = 3f;
			follow.offset = new Vector3(0f, 0f, -1f);

			// A rock the grid is laid round, as the editor's grid button found it.
			GameObject obstacles = Root("Obstacles", roots);
			GameObject rock = AgentObject("Rock", new Vector3(1f, 0f, 1f), roots, obstacles.transform);
			rock.GetComponent<AgentController>().body.boundingSphereRadius = 1.5f;

			GameObject grid = Root("Grid", roots);
			PathNavigationController pathNavigation = grid.AddComponent<PathNavigationController>();
			pathNavigation.size = 8;
			pathNavigation.obstaclesRoot = obstacles;

			// The hand-made navmesh: two squares side by side, joined once along their shared edge
			// (the west area's arc 2, the east area's arc 0); the graph binds both directions.
			GameObject handMesh = Root("HandMesh", roots);
			handMesh.AddComponent<NavigationMeshController>();
			NavigationAreaController west = Area(handMesh.transform, "West", 20f), east = Area(handMesh.transform, "East", 22f);
			west.connections.Add(new AreaConnection { connectedArea = east, arcIdInput = 2, arcIdOutput = 0 });

			GameObject terrainMesh = Root("TerrainNavMesh", roots);
			terrainMesh.AddComponent<NavigationMeshController>().graphKey = "terrain";
			GameObject generatorObject = Root("NavMeshGenerator", roots);
			NavigationMeshGeneratorController generator = generatorObject.AddComponent<NavigationMeshGeneratorController>();
			generator.navmeshController = terrainMesh.GetComponent<NavigationMeshController>();
			generator.width = generator.depth = 16f;
			generator.height = 10f;
			generator.cellSize = 1f;
			generator.cellheight = 0.5f;
			generator.maxDot = 0.8f;
			generator.solidSpanDelta = 0.1f;
			generator.deltaHeight = 1.5f;
			generator.stepHeight = 0.5f;
			generator.regionMinSize = 4;
			generator.maxEdgeDistance = 1.5f;

			// A wall across the terrain with a door in its middle, and a walkable plank beside it.
			GameObject wall = Root("Wall", roots);
			wall.AddComponent<HoleNavigationController>().holes.AddRange(new[] {
				new Transform3D { position = new Vector3(8f, 0f, 3f), size = new Vector3(2f, 4f, 6f) },
				new Transform3D { position = new Vector3(8f, 0f, 13f), size = new Vector3(2f, 4f, 6f) } });
			GameObject plank = Root("Plank", roots);
			plank.AddComponent<StaticNavigationController>();
			GameObject plankMesh = Root("PlankMesh", roots, plank.transform);
			plankMesh.transform.position = new Vector3(13f, 0.2f, 4f);
			plankMesh.AddComponent<Renderer>();
			plankMesh.AddComponent<MeshFilter>().sharedMesh = new Mesh {
				vertices = new[] { new Vector3(-1f, 0f, -2f), new Vector3(-1f, 0f, 2f), new Vector3(1f, 0f, 2f), new Vector3(1f, 0f, -2f) },
				normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up },
				triangles = new[] { 0, 1, 2, 0, 2, 3 } };

			// Prefabs: objects of the project, not of the world, so nothing in them wakes.
			GameObject prefabs = Scene.Object("Prefabs");
			GameObject tile = new GameObject("StraightTile");
			tile.transform.SetParent(prefabs.transform, false);
			tile.layer = LAYER;
			UnitBlocController unitBloc = tile.AddComponent<UnitBlocController>();
			unitBloc.startDirection = unitBloc.endDirection = Direction.RIGHT;
			unitBloc.endX = 1;
			unitBloc.endY = 0;
			GameObject tilePath = new GameObject("TilePath");
			tilePath.transform.SetParent(tile.transform, false);
			tilePath.layer = LAYER;
			unitBloc.waypointController = tilePath.AddComponent<WaypointGraphController>();
			Path(tilePath.transform, false, new Vector3(0.5f, 0f, 0.5f), new Vector3(1.5f, 0f, 0.5f));
			GameObject tree = new GameObject("Tree");
			tree.transform.SetParent(prefabs.transform, false);
			tree.AddComponent<Renderer>();

			GameObject tiles = Root("Tiles", roots);
			tiles.transform.position = new Vector3(3f, 0f, 4f);
			TerrainBlocController terrainBloc = tiles.AddComponent<TerrainBlocController>();
			terrainBloc.unitBlocs.Add(unitBloc);
			terrainBloc.width = 10;
			terrainBloc.height = 3;
			terrainBloc.startY = terrainBloc.endY = 1;
			terrainBloc.endX = 9;
			terrainBloc.startDirection = terrainBloc.endDirection = Direction.RIGHT;
			terrainBloc.terrain = terrain;
			terrainBloc.waypointSelector.followAtStart = true;
			terrainBloc.waypointSelector.pathName = "patrol";

			GameObject forest = Root("Forest", roots);
			forest.transform.position = new Vector3(8f, 0f, 8f);
			GameObjectFactoryController factory = forest.AddComponent<GameObjectFactoryController>();
			factory.factoryItem = tree;
			factory.numItem = 10;
			factory.numItemPerFrame = 2;
			factory.skipFrame = 5;
			factory.targetFPS = 30;
			factory.creationAtStart = false;
			factory.randomSize = 6f;

			GameObject fps = Root("FPS", roots);
			fps.AddComponent<ForceFPSController>().targetFrameRate = 60;
			fps.AddComponent<Text>();
			fps.AddComponent<FPSGUIController>();

			// The editor's grid button, run on the scene as saved: the rock is in place, nothing else runs.
			obstacles.SetActive(true);
			pathNavigation.GeneratePathGraph();
			foreach (GameObject root in roots) root.SetActive(true);

			// The editor's navmesh button: the terrain is found, then each frame's render runs one stage.
			generator.FindTerrain();
			generator.BuildNavMesh();
			return environment;
		}

		static GameObject Root(string name, List<GameObject> roots, Transform parent = null)
		{
			GameObject go = Scene.Object(name, parent);
			go.layer = LAYER;
			if (parent == null) roots.Add(go);
			else go.SetActive(true);
			return go;
		}

		/// <summary>An agent with a body and locomotion, on the environment of the AI layer.</summary>
		static GameObject AgentObject(string name, Vector3 position, List<GameObject> roots, Transform parent = null)
		{
			GameObject go = Root(name, roots, parent);
			go.transform.position = position;
			AgentController agent = go.AddComponent<AgentController>();
			agent.modules = AbstractAgentController.ModulesEnum.Body | AbstractAgentController.ModulesEnum.Locomotion;
			agent.environmentLayerId = LAYER;
			agent.body.boundingSphereRadius = 0.5f;
			agent.engine.angularSpeed = 4f;
			return go;
		}

		/// <summary>Child waypoints at the given points, each joined to the next (and the last to the first
		/// when looped); the first is the start.</summary>
		static WaypointController[] Path(Transform parent, bool loop, params Vector3[] points)
		{
			WaypointController[] waypoints = new WaypointController[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				GameObject go = new GameObject(parent.name + "_" + i);
				go.layer = LAYER;
				go.transform.SetParent(parent, false);
				go.transform.localPosition = points[i];
				waypoints[i] = go.AddComponent<WaypointController>();
			}
			waypoints[0].startNode = true;
			for (int i = 0; i < points.Length; i++)
				if (i + 1 < points.Length || loop)
					waypoints[i].AddConnexion(new Waypoint { waypointController = waypoints[(i + 1) % points.Length] }, false);
			return waypoints;
		}

		/// <summary>A 2 by 2 area from x on, its polygon computed as the editor does when it is drawn.</summary>
		static NavigationAreaController Area(Transform parent, string name, float x)
		{
			GameObject go = new GameObject(name);
			go.layer = LAYER;
			go.transform.SetParent(parent, false);
			NavigationAreaController area = go.AddComponent<NavigationAreaController>();
			area.points.AddRange(new[] { new Vector3(x, 0f, 0f), new Vector3(x, 0f, 2f), new Vector3(x + 2f, 0f, 2f), new Vector3(x + 2f, 0f, 0f) });
			area.ComputePolygon();
			return area;
		}
	}

	/// <summary>
	/// The follower's set-up, as a game adds it once the agent exists: a reactive module that keeps it
	/// near the agent tagged leaderTag, and a debug line between the two.
	/// </summary>
	public class FollowerController : PostAgentCreationController
	{
		public string leaderTag = "";
		public float optimalDist = 3f;
		public Vector3 offset = Vector3.zero;

		public override void PostInitialization(Agent agent)
		{
			Agent leader = ((Environment)agent.environment).GetAgentByTag(leaderTag);
			ReactiveModule reactive = new ReactiveModule();
			agent.AddModule<ReactiveModule>(reactive);
			reactive.AddBehavior(new FollowAgentBehaviour(leader, optimalDist, offset));
			DebugLineFeedbackController.DrawLine(DebugLineFeedbackController.GetLineId(), agent.actor.position, leader.actor.position, Color.cyan);
			Debug.Log(name + " follows " + leaderTag);
		}
	}
}
