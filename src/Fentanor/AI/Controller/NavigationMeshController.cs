/*
 * Builds a polygon navmesh from the NavigationAreaController children once the Environment for
 * this object's layer exists. Awake handles an existing environment at once, or it waits on
 * environmentAdded. The handler builds a Graph<Polygon> and registers it with the environment's
 * navmeshManager under graphKey. It then destroys the area objects.
 */
using System.Collections.Generic;

using UnityEngine;

using Fentanor.Collections;
using Fentanor.Type.Shape;
using Fentanor.AI.Core.Msa;

namespace Fentanor.AI.Controller
{
	[AddComponentMenu("Fentanor/Pathfinding/NavigationMeshController")]
	public class NavigationMeshController : MonoBehaviour
	{
	/*------------------------------------------------------------------------*/
	/* Attributes
	/*-----------*/

		[HideInInspector]
		public string graphKey = "";

		public float visualDistance = 100f;

		public float deltaHeight = 0f;

		public LayerMask layer = 0;

		private Environment _environment = null;

	/*------------------------------------------------------------------------*/
	/* Public Methods
	/*---------------*/

		public void Awake()
		{
			_environment = EnvironmentManager.instance.GetEnvironment(gameObject.layer);
			
			// The handler unbinds itself on the first matching layer, so the event triggers the
			// build only once.
			if( _environment == null )
				EnvironmentManager.instance.environmentAdded.Bind(EnvironmentAddedHandler);
			else
				EnvironmentAddedHandler(_environment.layer);			
		}

		public void EnvironmentAddedHandler(int layerId)
		{
			if ( layerId == gameObject.layer )
			{
				if ( _environment == null )
				{
					_environment = EnvironmentManager.instance.GetEnvironment(layerId);
					EnvironmentManager.instance.environmentAdded.Unbind(EnvironmentAddedHandler);
				}
			
				List<NavigationAreaController> areas = new List<NavigationAreaController>(gameObject.GetComponentsInChildren<NavigationAreaController>());
			
				// The areas' polygons must already be computed, because ComputeNavmesh reads
				// polygon.id.
				_environment.navmeshManager.AddWaypointsGraph(graphKey, ComputeNavmesh(areas));
			
				for( int i = 0; i < areas.Count; ++i )
					Destroy(areas[i].gameObject);
					
				areas.Clear();
			}
		}

		public Graph<Polygon> ComputeNavmesh(List<NavigationAreaController> areas)
		{
			// Passes false as the oriented flag; mapping turns a polygon id into its node id so
			// that the second pass can find the nodes once they all exist.
			Graph<Polygon> graph = new Graph<Polygon>(false);
			Dictionary<int,int> mapping = new Dictionary<int, int>();
			int i = 0;
			
			graph.SetDistanceFunction(Distance);
			graph.SetContainsFunction(NearPolygon);

		// Get all the polygons
			for( i = 0; i < areas.Count; ++i)
			{
				GraphNode<Polygon> node = new GraphNode<Polygon>(areas[i].polygon);
				if ( areas[i].forceBorder )
					node.DataContainer.Set<bool>("forceBorder", true);
				graph.AddNode(node);
				mapping[areas[i].polygon.id] = node.id;
			}
				
		// Bind to generate connections
			for( i = 0; i < areas.Count; ++i)
			{
				NavigationAreaController areaCtrl = areas[i];
				
				GraphNode<Polygon> orig = graph.GetNodeById(mapping[areaCtrl.polygon.id]);
				GraphNode<Polygon> dest = null;
				
				foreach(var connectionArea in areas[i].connections)
				{
					dest = graph.GetNodeById(mapping[connectionArea.connectedArea.polygon.id]);
					// Each connection gets weight 1 and carries its input and output arc ids on
					// the edge; a target area that is not among the children is missing from
					// mapping, and the lookup throws.
					graph.BindNodes( orig, dest, 1f, new Fentanor.Collections.Graph.PolygonEdgeConnection(connectionArea.arcIdInput, connectionArea.arcIdOutput) );
				}
			}

			return graph;
		}

		public static float NearPolygon(GraphNode<Polygon> node, Vector3 position)
		{
			// A position inside the polygon measures 0, so a containing polygon ranks ahead of any
			// polygon measured by centre distance.
			if( node.Content.PointInside(position) )
				return 0;
		
			return Vector3.Distance(node.Content.center, position);
		}

		public static float Distance(GraphNode<Polygon> node1, GraphNode<Polygon> node2)
		{
			return Vector3.Distance(node1.Content.center, node2.Content.center);
		}	

	}
}
