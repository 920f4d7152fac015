using System;
using Fentanor.Collections.Graph;

namespace Fentanor.Collections
{
	/// <summary>
	/// What an edge carries whatever its node type.
	/// </summary>
	public class EdgeConnection
	{
		public IEdgeConnection content = null;
		public float weight = 1f;
	}

	/// <summary>
	/// Edge from startNode to endNode.
	/// </summary>
	public class GraphEdge<T> : EdgeConnection
	{
		/// <summary>
		/// Distance between two nodes of T, set by Graph.SetDistanceFunction; A* reads it.
		/// </summary>
		public static Func<GraphNode<T>, GraphNode<T>, float> Distance = null;

		public GraphNode<T> startNode = null;
		public GraphNode<T> endNode = null;

		public GraphEdge(GraphNode<T> startNode, GraphNode<T> endNode, float weight, IEdgeConnection content)
		{
			this.startNode = startNode;
			this.endNode = endNode;
			this.weight = weight;
			this.content = content;
		}

		/// <summary>
		/// Length of the edge: the distance between its two nodes.
		/// </summary>
		public float Size()
		{
			return Distance(startNode, endNode);
		}
	}
}
