/*
 * Records an edge's exit index and enter index (0 unless given) and has no mirror: both Mirror and
 * the mirror getter return null and the setter discards its value.
 */
using UnityEngine;
using Fentanor.Collections.Graph;

namespace GalsaVex.Tools.NodeEditor
{
	public class NodeConnection : IEdgeConnection
	{
		int _exitIndex = 0;
		int _enterIndex = 0;

		public int exitIndex { get { return _exitIndex; } }
		public int enterIndex { get { return _enterIndex; } }

		public NodeConnection(int exitIndex, int enterIndex = 0) {
			_exitIndex = exitIndex;
			_enterIndex = enterIndex;
		}
		public IEdgeConnection Mirror() {
			return null;
		}

		public IEdgeConnection mirror { get { return null; } set{} }
	};
}
