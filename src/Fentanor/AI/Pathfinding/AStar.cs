/*
 * Finds low-cost routes between GraphNode<T> values with A*, and stores each found route in a
 * static cache shared by every caller using the same T. GetPath puts the start in the open list,
 * closes it and opens its neighbours. It then repeatedly closes the open record with the lowest
 * fCost and opens that record's unclosed neighbours, until the end is closed or nothing stays
 * open. nodeIdToNode maps record ids back to graph nodes so that FindPath can follow parent ids
 * from the end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.Collections;
using Fentanor.Type;

namespace Fentanor.AI.Pathfinding {
	/// <summary>
	/// A star node.
	/// </summary>
	public class AStarNode {
		/// <summary>
		/// hCost is the weighted estimate to the goal, gCost is the accumulated weighted edge cost,
		/// and fCost is their sum, which orders the open list.
		/// </summary>
		public float hCost = 0f;
		public float gCost = 0f;
		public float fCost = 0f;
		public int nodeId = 0;
		/// <summary>
		/// Id of the node this record was reached from, which FindPath follows backwards. It stays
		/// 0 for the start record.
		/// </summary>
		public int parent = 0;
		
		public AStarNode(int relatedNode) {
			this.nodeId = relatedNode;
		}
	}
	
	/// <summary>
	/// Generic AStar algorithm that uses Graph.
	/// </summary>
	public class AStar<T> {
		/// <summary>
		/// Routes keyed by the packed start and end ids. Only successful searches are stored, so an
		/// unreachable pair is searched again on every call.
		/// </summary>
		private static Dictionary<long , Stack<GraphNode<T>>> _nodeTupleToPath	= new Dictionary<long , Stack<GraphNode<T>>>();
	
		/// <summary>
		/// The node must already be open; otherwise the dictionary indexer throws before Remove
		/// runs.
		/// </summary>
		private static void AddInCloseList(AStarNode node, Dictionary<int, AStarNode> closeList, Dictionary<int, AStarNode> openList, Dictionary<int, GraphNode<T>> nodeIdToNode) {
			closeList[node.nodeId ] = node;
			if (openList[node.nodeId ] == null) throw new Exception("Trying to delete GraphNode that does not exist.");
			openList.Remove(node.nodeId );
		}//end: AddInCloseList
		
		private static bool IsNodeInList(AStarNode node, Dictionary<int, AStarNode> list, Dictionary<int, GraphNode<T>> nodeIdToNode) {
			return AStar<T>.IsNodeInList(nodeIdToNode[node.nodeId ], list);
		}//end: IsNodeInList
		
		private static bool IsNodeInList(GraphNode<T> node, Dictionary<int, AStarNode> list) {
			return list.ContainsKey(node.id );
		}
		/// <summary>
		/// The edge weight scales both costs. For example, a record with gCost 2 reached over an
		/// edge of Size 3 and weight 2, whose neighbour is at Distance 4 from the goal, gets gCost
		/// 2+3·2=8, hCost 4·2=8 and fCost 16. A neighbour that is already open is replaced only
		/// when its new fCost is lower.
		/// </summary>
		private static void AddInOpenList(AStarNode node, GraphNode<T> arrival,  Dictionary<int, AStarNode> closeList, Dictionary<int, AStarNode> openList, Dictionary<int, GraphNode<T>> nodeIdToNode) {
			GraphNode<T> current = nodeIdToNode[node.nodeId];
			int length = current.Edges.Count;
			for (int j = 0; j < length; j++) {
				GraphNode<T> neighbor = current.Edges[j].endNode ;
				float weight = current.Edges[j].weight;
				if (!IsNodeInList(neighbor, closeList)) {	
					AStarNode newNode = new AStarNode(neighbor.id );
					// Registers the neighbour so that its id resolves when the path is rebuilt.
					nodeIdToNode[neighbor.id ] = neighbor;
					newNode.hCost = GraphEdge<T>.Distance.Invoke(neighbor, arrival) * weight;
					newNode.gCost = node.gCost + current.Edges[j].Size() * weight ;
					newNode.fCost = newNode.hCost + newNode.gCost ;
					newNode.parent = node.nodeId ;
					if (AStar<T>.IsNodeInList(neighbor, openList)) {
						if (newNode.fCost < openList[neighbor.id].fCost) 
							openList[neighbor.id] = newNode;
					} else {
						openList[neighbor.id] = newNode;
					}	
				}
			}
		}//end: AddInOpenList
		
		/// <summary>
		/// Linear scan in which ties keep the first entry enumerated. An empty list yields null.
		/// </summary>
		private static AStarNode GetBestNode(Dictionary<int, AStarNode> openList) {
			float low 			= float.MaxValue;
			AStarNode returned 	= null;
			foreach (int gnId in openList.Keys) {
				if (openList[gnId].fCost < low) {
					low = openList[gnId].fCost;
					returned = openList[gnId];
				}
			}
			return returned;
		}//end: GetBestNode
		
		private static bool IsDicNotEmpty(Dictionary<int, AStarNode> dict) {
			return !(dict.Keys.Count == 0);
		}//end: IsDicNotEmpty
		
		/// <summary>
		/// Pushes the end first and then each parent above it, stopping before the start. Popping
		/// therefore gives the steps from just after the start up to the end.
		/// </summary>
		private static Stack<GraphNode<T>> FindPath(GraphNode<T> start, GraphNode<T> end, Dictionary<int, AStarNode> closeList, Dictionary<int, AStarNode> openList, Dictionary<int, GraphNode<T>> nodeIdToNode) {
			AStarNode fn = closeList[end.id ];
			GraphNode<T> parent = nodeIdToNode.ContainsKey(fn.parent ) ? nodeIdToNode[fn.parent ] : null;
			var lsn  = new Stack<GraphNode<T>>();
			lsn.Push(nodeIdToNode[fn.nodeId ]);
			while (parent != null && parent.id != start.id ) {
				lsn.Push(parent);
				int parentInt = closeList[parent.id ].parent ;	
				parent = nodeIdToNode.ContainsKey(parentInt ) ? nodeIdToNode[parentInt ] : null;
			}
			return lsn;
		}	//end: FindPath
		
		public static Stack<GraphNode<T>> GetPath(GraphNode<T> start, GraphNode<T> end) {
			// The start id fills the high 32 bits and the end id the low bits; for example start 3
			// and end 5 give 0x0000000300000005.
			long pathKey = ((long)start.id << 32) + end.id;
			if (AStar<T>._nodeTupleToPath.ContainsKey (pathKey)) 
				return  new Stack<GraphNode<T>>(AStar<T>._nodeTupleToPath[pathKey]); // A copy of the stack

			// Prepare start and end nodes
			Dictionary<int, GraphNode<T>> nodeIdToNode 	= new Dictionary<int, GraphNode<T>>();
			Dictionary<int, AStarNode> openList 		= new Dictionary<int, AStarNode>();
			Dictionary<int, AStarNode> closeList 		= new Dictionary<int, AStarNode>();
			nodeIdToNode[start.id]	= start;
			nodeIdToNode[end.id]	= end;
			
			AStarNode startNode = new AStarNode(start.id);
			openList[start.id] = startNode;
			
			AddInCloseList(startNode, closeList, openList, nodeIdToNode);
			AddInOpenList(startNode, end, closeList, openList, nodeIdToNode);
			AStarNode fn = startNode;
			while (fn.nodeId != end.id && openList.Keys.Count > 0) {
				fn = GetBestNode(openList);
				AddInCloseList(fn, closeList, openList, nodeIdToNode);
				AddInOpenList(fn, end, closeList, openList, nodeIdToNode);
			}
			
			if (fn.nodeId == end.id) // Path found
			{
				Stack<GraphNode<T>> pathStackCopy 					= FindPath(start, end, closeList, openList, nodeIdToNode);
				AStar<T>._nodeTupleToPath[pathKey] 	= new Stack<GraphNode<T>>(pathStackCopy);
				return pathStackCopy;
			}
			// No path was found, and nothing is cached.
			return null; // No path
		}//end: GetPath
		
		public AStar ()  {
		}
	}
}
