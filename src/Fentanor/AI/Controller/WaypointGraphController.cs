/*
 * Builds a Vector3 waypoint graph and registers it under graphKey with the path manager of the
 * environment for this object's layer, optionally drawing it at runtime with a LineRenderer. If no
 * such environment exists in Awake, EnvironmentAddedHandler registers once one is added for the
 * layer and then unbinds itself. Start requires the environment by then, and with displayOnGame
 * binds a redraw to each graph change; OnDestroy unbinds whatever is still bound.
 */
using UnityEngine;
using Fentanor.AI.Core.Msa;
using Fentanor.Collections;

namespace Fentanor.AI.Controller
{
	[AddComponentMenu("Fentanor/Waypoints/WaypointGraphController")]
	public class WaypointGraphController : AbstractPathController
	{
		/// <summary>
		/// Shared by every instance, so generated keys run waypointGraph_0, waypointGraph_1 and so
		/// on in Awake order; this class never resets it.
		/// </summary>
		private static int _id = 0;
		/// <summary>
		/// Reading this builds the graph on first access, so registering through it in Awake or the
		/// handler also triggers the build.
		/// </summary>
		public Graph<Vector3> WaypointsGraph { get { if (_graph == null) BuildGraph(); return _graph; } }
		
		public bool cleanChildren = false;
		[HideInInspector]
		public bool oriented = true;
		public string graphKey = "";
		public bool displayOnGame = false;
		public bool displayDistance = true;
		public bool displayDirection = true;
		
		private Environment _environment = null;
		
		public override bool GetOrientedPropery()
		{
			return oriented;
		}

		public virtual void Awake()
		{
			_environment = EnvironmentManager.instance.GetEnvironment(gameObject.layer);

			if (graphKey.Equals(""))
			{
				graphKey = "waypointGraph_" + _id;
				++_id;
			}

			if (_environment == null)
				EnvironmentManager.instance.environmentAdded.Bind(EnvironmentAddedHandler);
			else
				_environment.pathManager.AddWaypointsGraph(graphKey, WaypointsGraph);
			
			// DrawDebug reads this LineRenderer, so drawing relies on it being added here.
			if (displayOnGame)
				gameObject.AddComponent<LineRenderer>();
			
			// Where registration waits for an environment, the graph is built before the children go.
			if (cleanChildren)
			{
				if (_graph == null)
					BuildGraph();
				CleanChildren();
			}
		}
		
		public virtual void Start()
		{
			// Throws if neither Awake nor the environment-added event found an environment for the
			// layer before Start.
			if (_environment == null)
				throw new System.Exception("No environment available for this waypoint graph.");

			if (displayOnGame)
			{
				_graph.changed.Bind(GraphChangedHandler);
				
				DrawDebug();
			}
		}
		
		/// <summary>
		/// When the environment is added, add the waypoint graph to this environment.
		/// </summary>
		/// <param name="layerId"></param>
		private void EnvironmentAddedHandler(int layerId)
		{
			if (layerId == gameObject.layer)
			{
				_environment = EnvironmentManager.instance.GetEnvironment(gameObject.layer);
				_environment.pathManager.AddWaypointsGraph(graphKey, WaypointsGraph);

				EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
			}
		}

		/// <summary>
		/// Unbind the callbacks.
		/// </summary>
		private void OnDestroy()
		{
			if (_graph != null && _graph.changed.HasCallback(GraphChangedHandler))
				_graph.changed.Unbind(GraphChangedHandler);

			if (EnvironmentManager.instance.environmentAdded.HasCallback(EnvironmentAddedHandler))
				EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
		}
		
		public void DrawDebug()
		{
			LineRenderer lineR = gameObject.GetComponent<LineRenderer>();
			
			lineR.SetVertexCount(0);
			
			int VertexCount = 0;
			
			System.Collections.Generic.Queue<GraphNode<Vector3>> nodes = new System.Collections.Generic.Queue<GraphNode<Vector3>>();
			System.Collections.Generic.HashSet<int> hash = new System.Collections.Generic.HashSet<int>();
			
			// Only nodes reachable along edges from the current node are visited and drawn.
			nodes.Enqueue(_graph.CurrentNode);
			
			while (nodes.Count > 0)
			{
				GraphNode<Vector3> node = nodes.Dequeue();
				
				hash.Add(node.id);
				
				System.Collections.Generic.List<Vector3> circlePoints = new System.Collections.Generic.List<Vector3>();
				
				for (float angle = 0; angle < 2*Mathf.PI; angle += 0.1f)
				{
					float x = 0.2f * Mathf.Cos(angle);
					float z = 0.2f * Mathf.Sin(angle);
					
					circlePoints.Add(node.Content + new Vector3(x,0,z));
				}
				
				lineR.material = new Material(Shader.Find("Diffuse"));
				lineR.material.SetColor("_Color", new Color(0.2f,0.2f,0.7f,0.7f));
				
				lineR.SetWidth(0.1f,0.1f);
				// Each node adds its circle points, one closing point and two per edge; angles 0
				// to 6.2 in steps of 0.1 give 63 circle points, so a node with 2 edges adds 68
				// vertices.
				lineR.SetVertexCount(circlePoints.Count + 1 + node.Edges.Count * 2 + VertexCount);
				
				for (int i = 0; i < circlePoints.Count; i++)
					lineR.SetPosition(i + VertexCount, circlePoints[i]);
				
				lineR.SetPosition(circlePoints.Count + VertexCount, circlePoints[0]);
				
				// Edge pairs start after the closing point: with 63 circle points and VertexCount
				// 0 the closing point sits at 63 and the edges fill 64-65 and 66-67.
				int j = circlePoints.Count + VertexCount;
				VertexCount += circlePoints.Count + 1 + node.Edges.Count * 2;
				
				foreach(GraphEdge<Vector3> edge in node.Edges)
				{
					
					lineR.material = new Material(Shader.Find("Diffuse"));
					// Blue grows with weight: weight 12.5 gives 0.5 and weight 25 gives full blue.
					lineR.material.SetColor("_Color", new Color(0.0f,1f,edge.weight/25f,1f));
					
					lineR.SetPosition(j+1, node.Content);
					lineR.SetPosition(j+2, edge.endNode.Content);
					
					j = j + 2;
					
					if (!hash.Contains(edge.endNode.id))
						nodes.Enqueue(edge.endNode);
				}
			}
		}

		private void GraphChangedHandler(int graphId)
		{
			if (displayOnGame)
				DrawDebug();
		}
	}
}
