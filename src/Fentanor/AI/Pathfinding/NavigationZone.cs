/*
 * Converts a waypoint graph into a graph of capsule-shaped zones, one capsule per waypoint edge,
 * by walking the waypoints breadth-first from the first node. Each capsule spans an edge from its
 * start to its end waypoint and is remembered under the end waypoint's id. When that end waypoint
 * is later dequeued, its capsule is bound to every capsule leaving it, so zones that meet at a
 * waypoint are linked in travel order. A graph passed in by the caller is cleared and refilled
 * instead of allocating a new one.
 */
using UnityEngine;
using Fentanor.Extension;
using Fentanor.AI.Pathfinding;
using Fentanor.Type.Shape;
using System;
using System.Collections.Generic;

using Fentanor.Collections;

namespace Fentanor.AI.Pathfinding
{
	public class NavigationZone
	{
		static public Graph<Capsule> BuildGraphFrom(Graph<Vector3> waypointGraph, float defaultRadiusValue, float orientationCorrectionScale, Graph<Capsule> navgraph = null)
		{
			if(navgraph == null)
				navgraph = new Graph<Capsule>(true);
			else
				navgraph.Clear();

			// Waypoint id to the capsule that ends there; a later edge into the same waypoint
			// overwrites the entry, so the last one wins.
			Dictionary<int, GraphNode<Capsule>> mapping = new Dictionary<int, GraphNode<Capsule>>();
			Dictionary<int, List<GraphNode<Vector3>>> revertMapping = new Dictionary<int, List<GraphNode<Vector3>>>();

			List<GraphNode<Capsule>> adjacents = new List<GraphNode<Capsule>>();


			Queue<GraphNode<Vector3>> q = new Queue<GraphNode<Vector3>>();
			HashSet<int> visited = new HashSet<int>();

			q.Enqueue(waypointGraph.Nodes[0]);

			while(q.Count > 0)
			{
				GraphNode<Vector3> node = q.Dequeue();

				visited.Add(node.id);

				adjacents.Clear();

				foreach(GraphEdge<Vector3> edge in node.Edges)
				{
					GraphNode<Vector3> endNode = edge.endNode;
					GraphNode<Vector3> startNode = edge.startNode;
					GraphNode<Capsule> navkernel = new GraphNode<Capsule>(
						new Capsule( 	startNode.Content, 
										endNode.Content,
										startNode.DataContainer.Get<float>("navZoneSize", defaultRadiusValue))
					);
					mapping[endNode.id] = navkernel;
					navkernel.locked = startNode.locked;


					if(!revertMapping.ContainsKey(navkernel.id))
						revertMapping[navkernel.id] = new List<GraphNode<Vector3>>();

					revertMapping[navkernel.id].Add(endNode);


					navgraph.AddNode(navkernel);

					adjacents.Add(navkernel);

					// Marked when queued, so a node reached from two others is processed once.
					if(visited.Add(edge.endNode.id))
						q.Enqueue(edge.endNode);
				}

				// Example: edges A to B and B to C. Processing A stores capsule AB under B;
				// processing B creates BC, finds AB under B and binds AB to BC with weight 1. The
				// start node has no entry when it is dequeued first, so nothing is bound into its
				// outgoing capsules.
				if(mapping.ContainsKey(node.id))
				{
					GraphNode<Capsule> zoneRef = mapping[node.id];

					foreach(GraphNode<Capsule> adjacent in adjacents)
					{
						navgraph.BindNodes(zoneRef, adjacent, 1.0f);
					}
				}
			}


			// The correction scale is stored only on the first capsule node.
			if(navgraph.Nodes.Count > 0)
				navgraph.Nodes[0].DataContainer.Set("orientationCorrectionScale", orientationCorrectionScale);

			navgraph.SetAsDirty();
			return navgraph;
		}
	}
}
