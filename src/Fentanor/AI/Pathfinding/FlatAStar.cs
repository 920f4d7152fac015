/*
 * Searches a 2D byte grid for a route between two cells. It moves only left, right, up or down,
 * and only into cells whose value from Get with third argument 7 equals 0. PathExist runs an
 * open/closed-list loop keyed by the id worldMatrix.ComputeId gives each cell, and reports
 * reachability through its ref flag. Every gCost is 0, so expansion order depends only on the
 * Manhattan distance to the end. The start cell's own value is never checked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;

namespace Fentanor.AI.Pathfinding
{
	/// <summary>
	/// A very basic point.
	/// </summary>
	public class Point {
		public int x = 0;
		public int y = 0;
		
		public Point(int xValue, int yValue) {
			this.x = xValue;
			this.y = yValue;
		}
		
		public void Set(int x, int y) {
			this.x = x;
			this.y = y;
		}
		
		public void Set(Point copy) {
			this.x = copy.x;
			this.y = copy.y;
		}
	}
	
	/// <summary>
	/// Very simple node, optimized for flat matrix processing.
	/// </summary>
	public class FlatAStar<T> {
		/// <summary>
		/// Search record for one cell: node is its coordinate, and parent is the coordinate of the
		/// cell it was reached from.
		/// </summary>
		private class AStarNode {
			public float hCost   = 0;
			public float gCost   = 0;
			public float fCost  = 0;
			public Point node 	= new Point(0,0);
			public Point parent 	= new Point(0,0);
			
			public AStarNode(Point position) {
				// Copies the values, so later changes to the caller's Point do not move this
				// record.
				this.node.Set(position);
			}
		}
	
		/// <summary>
		/// The record must be open under its cell id; otherwise the dictionary indexer throws.
		/// </summary>
		private static void AddInCloseList(AStarNode node, Dictionary<int, AStarNode> closeList, Dictionary<int, AStarNode> openList, FlatMatrix<byte> worldMatrix) {
			int relativeId = worldMatrix.ComputeId(node.node.x, node.node.y);
			closeList[relativeId] = node;
			if (openList[relativeId] == null) throw new Exception("Trying to delete GraphNode that does not exist.");
			openList.Remove(relativeId);
		}//end: AddInCloseList
		
		private static bool IsNodeInList(AStarNode node, Dictionary<int, AStarNode> list, FlatMatrix<byte> worldMatrix) {
			return FlatAStar<T>.IsNodeInList(node.node, list, worldMatrix);
		}//end: IsNodeInList
		
		private static bool IsNodeInList(Point node, Dictionary<int, AStarNode> list, FlatMatrix<byte> worldMatrix) {
			return list.ContainsKey(worldMatrix.ComputeId(node.x , node.y));
		}
		
		private static void AddInOpenList(AStarNode node, Point arrival, Dictionary<int, AStarNode> closeList, Dictionary<int, AStarNode> openList, FlatMatrix<byte> worldMatrix) {
			List<Point> neighbors = new List<Point>();
			// Each side is checked against the grid edge before reading. A cell at x 0 gets no
			// left neighbour, and a cell at x width-1 gets no right neighbour.
			if (node.node.x > 0 && worldMatrix.Get(node.node.x - 1, node.node.y, 7).Equals((byte)0))
				neighbors.Add(new Point(node.node.x - 1, node.node.y));
			if (node.node.x < worldMatrix.width - 1 && worldMatrix.Get(node.node.x + 1, node.node.y, 7).Equals((byte)0))
				neighbors.Add(new Point(node.node.x + 1, node.node.y));
			if (node.node.y > 0 && worldMatrix.Get(node.node.x, node.node.y - 1, 7).Equals((byte)0))
				neighbors.Add(new Point(node.node.x, node.node.y - 1));
			if (node.node.y < worldMatrix.height - 1 && worldMatrix.Get(node.node.x, node.node.y + 1, 7).Equals((byte)0))
				neighbors.Add(new Point(node.node.x, node.node.y + 1));
			int length = neighbors.Count;
			
			for (int j = 0; j < length; j++) {
				Point neighbor = neighbors[j];
				if (!FlatAStar<T>.IsNodeInList(neighbor, closeList, worldMatrix)) {
					AStarNode newNode = new AStarNode(neighbor);
					// Example: from (1,2) towards (4,0) this is 3+2=5.
					newNode.hCost = Mathf.Abs(neighbor.x - arrival.x) + Mathf.Abs(neighbor.y - arrival.y);
					newNode.gCost = 0f;
					newNode.fCost = newNode.hCost + newNode.gCost;
					// Shares the expanded record's Point rather than copying it.
					newNode.parent = node.node;
					// Id
					int relativeId = worldMatrix.ComputeId(neighbor.x, neighbor.y);
					if (FlatAStar<T>.IsNodeInList(neighbor, openList, worldMatrix)) {
						if (newNode.fCost < openList[relativeId].fCost) 
							openList[relativeId] = newNode;
					} else {
						openList[relativeId] = newNode;
					}
				}
			}
		}//end: AddInOpenList
		
		/// <summary>
		/// Linear scan in which ties keep the first entry enumerated. An empty list gives null.
		/// </summary>
		private static AStarNode GetBestNode(Dictionary<int, AStarNode> openList) {
			float low 			= float.MaxValue;
			AStarNode returned 	= null;
			foreach (int id in openList.Keys) {
				if (openList[id].fCost  < low) {
					low = openList[id].fCost;
					returned = openList[id];
				}
			}
			return returned;
		}//end: GetBestNode
		
		private static bool IsDicNotEmpty(Dictionary<int, AStarNode> dict) {
			return !(dict.Keys.Count == 0);
		}//end: IsDicNotEmpty
		
		/// <summary>
		/// For start (0,0), end (2,0) and a route through (1,0), this pushes (2,0) and then (1,0),
		/// and stops at (0,0). Pops give (1,0) then (2,0), and the start never appears.
		/// </summary>
		private static Stack<Point> FindPath(Point start, Point end, Dictionary<int, AStarNode> closeList, Dictionary<int, AStarNode> openList, FlatMatrix<byte> worldMatrix) {
			int endId = worldMatrix.ComputeId(end.x, end.y);
			AStarNode fn = closeList[endId];
			Point parent = fn.parent ;
			var lsn  = new Stack<Point>();
			var parentId = worldMatrix.ComputeId(parent.x, parent.y);
			var startId = worldMatrix.ComputeId(start.x, start.y);
			lsn.Push(fn.node);
			while (parent != null && parentId != startId) { // Test references
				lsn.Push(parent);
				parent = closeList[parentId].parent;
				parentId = worldMatrix.ComputeId(parent.x, parent.y);
			}
			return lsn;
		}	//end: FindPath
		
		/// <summary>
		/// pathExist tells whether the end was closed. A stack is returned only when the end was
		/// reached and computePath is true.
		/// </summary>
		public static Stack<Point> PathExist(Point start, Point end, FlatMatrix<byte> worldMatrix, bool computePath, ref bool pathExist) {
			// Prepare start and end nodes
			Dictionary<int, AStarNode> openList 	= new Dictionary<int, AStarNode>();
			Dictionary<int, AStarNode> closeList 	= new Dictionary<int, AStarNode>();
			AStarNode startNode = new AStarNode(start);
			openList[worldMatrix.ComputeId(start.x, start.y)] = startNode;
			FlatAStar<T>.AddInCloseList(startNode, closeList, openList, worldMatrix);
			FlatAStar<T>.AddInOpenList(startNode, end, closeList, openList, worldMatrix);
			AStarNode fn = startNode;
			int endId = worldMatrix.ComputeId(end.x, end.y);
			// A blocked end cell other than the start is never opened, so in that case the loop
			// drains every reachable cell before stopping.
			while (worldMatrix.ComputeId(fn.node.x, fn.node.y) != endId && openList.Keys.Count > 0) {
				fn = FlatAStar<T>.GetBestNode(openList);
				FlatAStar<T>.AddInCloseList(fn, closeList, openList, worldMatrix);
				FlatAStar<T>.AddInOpenList(fn, end, closeList, openList, worldMatrix);
			}
			if (worldMatrix.ComputeId(fn.node.x, fn.node.y) == endId) { // Path exists
				pathExist = true;
				if (computePath) 
					return FlatAStar<T>.FindPath(start, end, closeList, openList, worldMatrix);
				else return null;
			} else { // End node is unreachable
				pathExist = false;
				return null; // No path
			}
		}//end: PathExist
		
		public FlatAStar () {
			
		}//end: FlatAStar
	}
}
