namespace Fentanor.Collections.Graph
{
	/// <summary>
	/// Data carried by a graph edge. Mirror makes the data of the reverse edge; an undirected
	/// bind links the two through mirror. Mirror may return null when there is no counterpart.
	/// </summary>
	public interface IEdgeConnection
	{
		IEdgeConnection Mirror();
		IEdgeConnection mirror { get; set; }
	}
}
