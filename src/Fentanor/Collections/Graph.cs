using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Fentanor.Collections.Graph;
using Signal;

namespace Fentanor.Collections
{
	/// <summary>
	/// Nodes joined by weighted edges, directed or not. An undirected bind adds the reverse edge
	/// too, carrying the mirror of the connection. The contains function ranks nodes for a
	/// position (lowest wins); the distance function measures edges for A*.
	/// </summary>
	public class Graph<T> : IEnumerable<GraphNode<T>>
	{
		/// <summary>
		/// What PushGraph added, so that PopGraph can take it away.
		/// </summary>
		private class Merge
		{
			public List<GraphNode<T>> nodes;
			public GraphNode<T> attachAt, first, last;
		}

		private static int _ids = 0;

		private int _id = Interlocked.Increment(ref _ids);
		private bool _directed = true;
		private List<GraphNode<T>> _nodes = new List<GraphNode<T>>();
		private GraphNode<T> _currentNode = null;
		private Func<GraphNode<T>, Vector3, float> _contains = null;
		private bool _dirty = false;
		private Stack<Merge> _merges = new Stack<Merge>();
		private Signal<int> _changed = new Signal<int>();
		private Signal<int> _graphNodeLocked = new Signal<int>();

		public int id { get { return _id; } }
		public bool directed { get { return _directed; } }

		/// <summary>
		/// The nodes in the order they were added.
		/// </summary>
		public List<GraphNode<T>> Nodes { get { return _nodes; } }
		public int NumNodes { get { return _nodes.Count; } }

		/// <summary>
		/// Start node of the graph, e.g. where a route is followed from; the first node added until set.
		/// </summary>
		public GraphNode<T> CurrentNode { get { return _currentNode; } set { _currentNode = value; } }

		/// <summary>
		/// Number of graphs pushed and not popped yet.
		/// </summary>
		public int numMerge { get { return _merges.Count; } }

		/// <summary>
		/// Fired with the graph id by CheckForUpdates after SetAsDirty.
		/// </summary>
		public Signal<int> changed { get { return _changed; } }

		/// <summary>
		/// Fired with the node id when a node of this graph is locked or unlocked.
		/// </summary>
		public Signal<int> graphNodeLocked { get { return _graphNodeLocked; } }

		public Graph() { }

		public Graph(bool directed)
		{
			_directed = directed;
		}

		public void SetContainsFunction(Func<GraphNode<T>, Vector3, float> contains)
		{
			_contains = contains;
		}

		/// <summary>
		/// The distance is shared by every graph of T (GraphEdge&lt;T&gt;.Distance).
		/// </summary>
		public void SetDistanceFunction(Func<GraphNode<T>, GraphNode<T>, float> distance)
		{
			GraphEdge<T>.Distance = distance;
		}

		public void AddNode(GraphNode<T> node)
		{
			_nodes.Add(node);
			if (_currentNode == null)
				_currentNode = node;
			if (!node.lockedChanged.HasCallback(_graphNodeLocked.Execute))
				node.lockedChanged.Bind(_graphNodeLocked.Execute);
		}

		/// <summary>
		/// Removes the node and every edge of this graph leading to it.
		/// </summary>
		public void RemoveNode(GraphNode<T> node)
		{
			_nodes.Remove(node);
			node.lockedChanged.Unbind(_graphNodeLocked.Execute);
			foreach (GraphNode<T> other in _nodes)
				if (other != null)
					other.Edges.RemoveAll(e => e.endNode == node);
			if (_currentNode == node)
				_currentNode = null;
		}

		/// <summary>
		/// Adds an edge from a to b; in an undirected graph also one from b to a, whose connection
		/// is the mirror of the given one.
		/// </summary>
		public void BindNodes(GraphNode<T> a, GraphNode<T> b, float weight = 1f, IEdgeConnection connection = null)
		{
			a.Edges.Add(new GraphEdge<T>(a, b, weight, connection));
			if (_directed)
				return;
			IEdgeConnection mirror = connection != null ? connection.Mirror() : null;
			if (mirror != null)
			{
				connection.mirror = mirror;
				mirror.mirror = connection;
			}
			b.Edges.Add(new GraphEdge<T>(b, a, weight, mirror));
		}

		/// <summary>
		/// Removes the edges from a to b, and in an undirected graph those from b to a.
		/// </summary>
		public void UnbindNodes(GraphNode<T> a, GraphNode<T> b)
		{
			a.Edges.RemoveAll(e => e.endNode == b);
			if (!_directed)
				b.Edges.RemoveAll(e => e.endNode == a);
		}

		public GraphNode<T> GetNodeById(int id)
		{
			foreach (GraphNode<T> node in _nodes)
				if (node != null && node.id == id)
					return node;
			return null;
		}

		/// <summary>
		/// The node for which the contains function gives the lowest value; null for no node.
		/// </summary>
		public GraphNode<T> GetNearestNodeFrom(Vector3 position)
		{
			GraphNode<T> nearest = null;
			float best = float.MaxValue;
			foreach (GraphNode<T> node in _nodes)
			{
				if (node == null) continue;
				float value = _contains(node, position);
				if (nearest == null || value < best)
				{
					nearest = node;
					best = value;
				}
			}
			return nearest;
		}

		/// <summary>
		/// Adds the nodes of graph (the same objects, with their edges) that are not here yet,
		/// then binds from to to when both are given.
		/// </summary>
		public void MergeGraph(Graph<T> graph, GraphNode<T> from = null, GraphNode<T> to = null)
		{
			foreach (GraphNode<T> node in graph.Nodes)
				if (node != null && !_nodes.Contains(node))
					AddNode(node);
			if (from != null && to != null)
				BindNodes(from, to);
		}

		/// <summary>
		/// Merges graph as a detour from attachAt: attachAt leads to first, and last back to
		/// attachAt. PopGraph undoes it.
		/// </summary>
		public void PushGraph(Graph<T> graph, GraphNode<T> first, GraphNode<T> last, GraphNode<T> attachAt)
		{
			Merge merge = new Merge();
			merge.nodes = new List<GraphNode<T>>();
			foreach (GraphNode<T> node in graph.Nodes)
				if (node != null && !_nodes.Contains(node))
					merge.nodes.Add(node);
			merge.attachAt = attachAt;
			merge.first = first;
			merge.last = last;
			MergeGraph(graph, attachAt, first);
			if (attachAt != null && last != null)
				BindNodes(last, attachAt);
			_merges.Push(merge);
			SetAsDirty();
		}

		/// <summary>
		/// Takes away the nodes and links added by the last PushGraph.
		/// </summary>
		public void PopGraph()
		{
			if (_merges.Count == 0) return;
			Merge merge = _merges.Pop();
			if (merge.attachAt != null)
			{
				UnbindNodes(merge.attachAt, merge.first);
				UnbindNodes(merge.last, merge.attachAt);
			}
			foreach (GraphNode<T> node in merge.nodes)
				RemoveNode(node);
			SetAsDirty();
		}

		/// <summary>
		/// True when the nodes form one chain: from CurrentNode (else the first node) each node
		/// leads to exactly one node not met yet, until every node is met. With fill, list gets
		/// the chain in order.
		/// </summary>
		public bool IsList(bool fill, ref List<GraphNode<T>> list)
		{
			List<GraphNode<T>> chain = new List<GraphNode<T>>();
			HashSet<GraphNode<T>> met = new HashSet<GraphNode<T>>();
			GraphNode<T> node = _currentNode != null ? _currentNode : (_nodes.Count > 0 ? _nodes[0] : null);
			bool isList = true;
			while (node != null && isList)
			{
				chain.Add(node);
				met.Add(node);
				GraphNode<T> next = null;
				foreach (GraphEdge<T> edge in node.Edges)
				{
					if (met.Contains(edge.endNode) || edge.endNode == next) continue;
					if (next != null) isList = false;
					next = edge.endNode;
				}
				node = next;
			}
			isList = isList && chain.Count == _nodes.Count;
			if (fill)
			{
				if (list == null) list = new List<GraphNode<T>>();
				list.Clear();
				list.AddRange(chain);
			}
			return isList;
		}

		public void SetAsDirty()
		{
			_dirty = true;
		}

		/// <summary>
		/// Fires changed once after SetAsDirty.
		/// </summary>
		public void CheckForUpdates()
		{
			if (!_dirty) return;
			_dirty = false;
			_changed.Execute(_id);
		}

		/// <summary>
		/// Removes every node; the nodes keep their edges.
		/// </summary>
		public void Clear()
		{
			foreach (GraphNode<T> node in _nodes)
				if (node != null)
					node.lockedChanged.Unbind(_graphNodeLocked.Execute);
			_nodes.Clear();
			_merges.Clear();
			_currentNode = null;
		}

		public IEnumerator<GraphNode<T>> GetEnumerator()
		{
			return _nodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
