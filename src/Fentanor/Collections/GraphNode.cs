using System.Collections.Generic;
using System.Threading;
using Signal;

namespace Fentanor.Collections
{
	/// <summary>
	/// Node of a Graph. Ids are unique among the nodes of one T, across graphs, and start at 1.
	/// </summary>
	public class GraphNode<T>
	{
		private static int _ids = 0;

		private int _id = Interlocked.Increment(ref _ids);
		private T _content = default(T);
		private List<GraphEdge<T>> _edges = new List<GraphEdge<T>>();
		private DataContainer _dataContainer = new DataContainer();
		private bool _locked = false;
		private Signal<int> _lockedChanged = new Signal<int>();

		public int id { get { return _id; } }
		public T Content { get { return _content; } set { _content = value; } }
		public List<GraphEdge<T>> Edges { get { return _edges; } }
		public DataContainer DataContainer { get { return _dataContainer; } }
		public string tag = "";

		/// <summary>
		/// A node inserted for path smoothing rather than given by the user.
		/// </summary>
		public bool ghost = false;

		/// <summary>
		/// A change is announced with the node id on graphNodeLocked of the graphs holding it.
		/// </summary>
		public bool locked
		{
			get { return _locked; }
			set
			{
				if (_locked == value) return;
				_locked = value;
				_lockedChanged.Execute(_id);
			}
		}

		internal Signal<int> lockedChanged { get { return _lockedChanged; } }

		public GraphNode(T content)
		{
			_content = content;
		}

		public GraphNode(T content, string tag)
		{
			_content = content;
			this.tag = tag;
		}

		/// <summary>
		/// The first edge to node, or null.
		/// </summary>
		public GraphEdge<T> GetEdgeTo(GraphNode<T> node)
		{
			foreach (GraphEdge<T> edge in _edges)
				if (edge.endNode == node)
					return edge;
			return null;
		}

		public void RemoveAllEdges()
		{
			_edges.Clear();
		}
	}
}
