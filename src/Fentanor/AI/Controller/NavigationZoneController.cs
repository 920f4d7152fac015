using System.Collections.Generic;
using UnityEngine;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Pathfinding;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;

namespace Fentanor.AI.Controller
{
	[AddComponentMenu("Fentanor/Waypoints/NavigationZoneController")]
	public class NavigationZoneController : AbstractPathController
	{
		/// <summary>
		/// The navigation graph ( lazy built on first use).
		/// </summary>
		public Graph<Capsule> navigationZone { get { if (_navgraph == null) BuildGraph(); return _navgraph; } }

		/// <summary>
		/// Clean the children after execution, this will break all links.
		/// </summary>
		public bool cleanChildren = false;
		
		/// <summary>
		/// The size of the capsule (default = 1f).
		/// </summary>
		public float radius = 1f;
		
		/// <summary>
		/// The orientation smoothness (default = 0).
		/// </summary>
		public float orientationCorrectionScale = 0f;
		
		/// <summary>
		/// The name of the graph.
		/// </summary>
		public string graphKey = "";
		
		/// <summary>
		/// Tell if the graph have to be shwon during the game.
		/// </summary>
		public bool displayOnGame = false;
		
		/// <summary>
		/// Tell if distance between two node need to be shown during the game.
		/// </summary>
		public bool displayDistance = false;
		
		/// <summary>
		/// Tell if directions between two node need to be shown during the game.
		/// </summary>
		public bool displayDirection = false;

		/// <summary>
		/// sub graph to import on this graph instance.
		/// </summary>
		public List<NavigationZoneName> mergeGraph = new List<NavigationZoneName>();
		
		/// <summary>
		/// Built lazily by the navigationZone getter or by BuildGraph; the getter rebuilds it only
		/// while it is still null.
		/// </summary>
		private Graph<Capsule> _navgraph = null;
		private Environment _environment = null;
		private GameObject _debugRoot = null;
		
		/// <summary>
		/// Shared by every instance so generated graph keys stay distinct within one run.
		/// </summary>
		private static int _id = 0;

		/// <summary>
		/// Reset the navization graph.
		/// </summary>
		public override void BuildGraph()
		{
			base.BuildGraph();
			// The current navigation graph is passed back in, so a rebuild hands the previous
			// instance to NavigationZone.BuildGraphFrom.
			_navgraph = NavigationZone.BuildGraphFrom(_graph, radius, orientationCorrectionScale, _navgraph);
		}

		/// <summary>
		/// Does the navigation graph is oriented?
		/// </summary>
		/// <returns> true </returns>
		public override bool GetOrientedPropery()
		{
			return true;
		}

		/// <summary>
		/// Add the subgraph to the environment mannager.
		/// </summary>
		public virtual void Awake()
		{
			// May be null if no environment exists yet for this layer; registration is then
			// deferred to EnvironmentAddedHandler.
			_environment = EnvironmentManager.instance.GetEnvironment(gameObject.layer);

			// An empty key gets a generated one, e.g. the first two unnamed controllers become
			// "navigationGraph_0" and "navigationGraph_1".
			if (graphKey.Equals(""))
			{
				graphKey = "navigationGraph_" + _id;
				++_id;
			}

			if (_environment == null)
				EnvironmentManager.instance.environmentAdded.Bind(EnvironmentAddedHandler);
			else
			{
				// Reading navigationZone here forces the graph build, which also fills _graph for
				// the path manager on the next line.
				_environment.navzoneManager.AddWaypointsGraph(graphKey, navigationZone);
				_environment.pathManager.AddWaypointsGraph(graphKey, _graph);
			}

			// Runs after registration, and builds the graphs first where registration waits for an
			// environment, so they are built before the children are cleaned.
			if (cleanChildren)
			{
				if (_navgraph == null)
					BuildGraph();
				CleanChildren();
			}
		}

		/// <summary>
		/// Generate and merge the submeshes on the subgraph.
		/// </summary>
		public virtual void Start()
		{
			// Start relies on Awake or EnvironmentAddedHandler having found an environment by now;
			// otherwise it throws.
			if (_environment == null)
				throw new System.Exception("No environment available for this waypoint graph.");

			// Each listed zone is looked up by its pathName, so it must already be registered
			// under that key by its own controller's Awake.
			foreach (NavigationZoneName zone in mergeGraph)
				_environment.navzoneManager.RegisterSubGraph(graphKey, zone.pathName,
				                                             _environment.navzoneManager.GetWaypointsGraph(zone.pathName));

			// Merging happens only after every sub graph of this key has been registered.
			_environment.navzoneManager.MergeSubGraphOf(graphKey);

			if (displayOnGame)
			{
				_debugRoot = new GameObject();
				_debugRoot.transform.parent = transform;
				
				DrawDebug();
				
				// Both a general change and a node lock rebuild the debug objects through the same
				// handler.
				_navgraph.changed.Bind(NavGraphChangedHandler);
				_navgraph.graphNodeLocked.Bind(NavGraphChangedHandler);
			}
		}

		/// <summary>
		/// Check for updates (a modification tell if the graph must be updated).
		/// </summary>
		public void Update()
		{
			if (_navgraph != null)
				_navgraph.CheckForUpdates();
		}

		/// <summary>
		/// If a graph node is locked rebuild the debug draw.
		/// </summary>
		/// <param name="graphId"></param>
		private void NavGraphChangedHandler(int graphId)
		{
			// The whole debug hierarchy is destroyed and recreated rather than patched.
			Destroy(_debugRoot);

			_debugRoot = new GameObject();
			_debugRoot.transform.parent = transform;

			DrawDebug();
		}

		/// <summary>
		/// Draw the visual representation of the navigation graph.
		/// </summary>
		public void DrawDebug()
		{
			//Just declare the debug gameobjects render materials
			Material material = new Material(Shader.Find("Transparent/Diffuse"));
			Material lockedMaterial = new Material(Shader.Find("Transparent/Diffuse"));

			material.color = new Color(0.2f, 0.2f, 0.8f, 0.2f);
			lockedMaterial.color = new Color(0.8f, 0.2f, 0.2f, 0.2f);

			// Breadth first walk seeded with every node, so unconnected parts of the graph are
			// drawn too; the id set keeps each node drawn once.
			Queue<GraphNode<Capsule>> nodes = new Queue<GraphNode<Capsule>>();
			HashSet<int> hash = new HashSet<int>();

			for (int i = 0; i < _navgraph.Nodes.Count; ++i)
				nodes.Enqueue(_navgraph.Nodes[i]);

			while (nodes.Count > 0)
			{
				GraphNode<Capsule> node = nodes.Dequeue();

				if (hash.Contains(node.id))
					continue;
				hash.Add(node.id);

				//Create the capsule shape.

				GameObject navZone = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
				// The cylinder primitive is two units tall, so a height scale of half the segment
				// length spans p0 to p1; e.g. points 4 apart give scale 2.
				navZone.transform.localScale = new Vector3(node.Content.radius * 2f, Vector3.Distance(node.Content.p0, node.Content.p1)/2f, node.Content.radius * 2f);
				navZone.transform.position = (node.Content.p0 + node.Content.p1)/2f;
				navZone.transform.LookAt(node.Content.p1);
				// LookAt aligns the local Z axis with the segment; this rotation lays the
				// cylinder's Y axis along it instead.
				navZone.transform.Rotate(new Vector3(0, 90, -90));

				// Colliders are removed so the debug shapes do not take part in physics.
				if (navZone.GetComponent<Collider>() != null)
					Destroy(navZone.GetComponent<Collider>());

				navZone.transform.parent = _debugRoot.transform;

				if (!node.locked)
					navZone.GetComponent<Renderer>().material = material;
				else
					navZone.GetComponent<Renderer>().material = lockedMaterial;

				//Ceate the first point
				GameObject point0 = GameObject.CreatePrimitive(PrimitiveType.Sphere);

				point0.transform.localScale = new Vector3(node.Content.radius * 2f, node.Content.radius * 2f, node.Content.radius * 2f);
				point0.transform.position = node.Content.p0;

				if (!node.locked)
					point0.GetComponent<Renderer>().material = material;
				else
					point0.GetComponent<Renderer>().material = lockedMaterial;

				point0.transform.parent = _debugRoot.transform;

				if (point0.GetComponent<Collider>() != null)
					Destroy(point0.GetComponent<Collider>());

				//Create the second point
				GameObject point1 = GameObject.CreatePrimitive(PrimitiveType.Sphere);

				point1.transform.localScale = new Vector3(node.Content.radius * 2f, node.Content.radius * 2f, node.Content.radius * 2f);
				point1.transform.position = node.Content.p1;

				if (!node.locked)
					point1.GetComponent<Renderer>().material = material;
				else
					point1.GetComponent<Renderer>().material = lockedMaterial;

				point1.transform.parent = _debugRoot.transform;

				if (point1.GetComponent<Collider>() != null)
					Destroy(point1.GetComponent<Collider>());


				//Continue the graph cross
				for (int i = 0; i < node.Edges.Count; ++i)
				{
					if (!hash.Contains(node.Edges[i].endNode.id))
						nodes.Enqueue(node.Edges[i].endNode);
				}
			}
		}

		/// <summary>
		/// When the environment is added add the subgraph to the environment manager.
		/// </summary>
		/// <param name="layerId"> id of the added layer </param>
		private void EnvironmentAddedHandler(int layerId)
		{
			// Other layers' environments are ignored; the handler stays bound until its own layer
			// appears.
			if (layerId == gameObject.layer)
			{
				_environment = EnvironmentManager.instance.GetEnvironment(gameObject.layer);
				
				_environment.navzoneManager.AddWaypointsGraph(graphKey, navigationZone);
				_environment.pathManager.AddWaypointsGraph(graphKey, _graph);
				
				EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
			}
		}

		/// <summary>
		/// Unlink all callbacks.
		/// </summary>
		private void OnDestroy()
		{
			// The handlers are bound only when displayOnGame was set in Start, so they are checked
			// before unbinding.
			if (_navgraph != null && _navgraph.changed.HasCallback(NavGraphChangedHandler))
			{
				_navgraph.changed.Unbind(NavGraphChangedHandler);
				_navgraph.graphNodeLocked.Unbind(NavGraphChangedHandler);
			}

			if (EnvironmentManager.instance.environmentAdded.HasCallback(EnvironmentAddedHandler))
				EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
		}
	}
}
