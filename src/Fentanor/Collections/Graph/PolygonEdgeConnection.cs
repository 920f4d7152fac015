namespace Fentanor.Collections.Graph
{
	/// <summary>
	/// Link between two navmesh polygons: the index of the shared edge in the start polygon
	/// (inputArcId) and in the end polygon (outputArcId).
	/// </summary>
	public class PolygonEdgeConnection : IEdgeConnection
	{
		public int inputArcId = 0;
		public int outputArcId = 0;

		private IEdgeConnection _mirror = null;

		public IEdgeConnection mirror { get { return _mirror; } set { _mirror = value; } }

		public PolygonEdgeConnection(int inputArcId, int outputArcId)
		{
			Set(inputArcId, outputArcId);
		}

		public void Set(int inputArcId, int outputArcId)
		{
			this.inputArcId = inputArcId;
			this.outputArcId = outputArcId;
		}

		/// <summary>
		/// The same shared edge seen from the end polygon: the two indexes swapped.
		/// </summary>
		public IEdgeConnection Mirror()
		{
			return new PolygonEdgeConnection(outputArcId, inputArcId);
		}
	}
}
