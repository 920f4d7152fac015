/*
 * Collects, in traversal order, every TerrainBlocNode still marked valid; IsValid skips all other
 * nodes. GetNextNode returns null, so VisitorBasedTraversal collects at most its starting node.
 */
using System.Collections.Generic;
using Fentanor.Collections;

namespace Fentanor.AI.Terrain
{
	public class UnitBlocListVisitor : IVisitor<UnitBloc>
	{
		List<TerrainBlocNode> _nodes = new List<TerrainBlocNode>();
		

		public List<TerrainBlocNode> GetData()
		{
			return _nodes;
		}
		
		public bool IsValid (TreeNode<UnitBloc> node)
		{
			TerrainBlocNode tnode = node as TerrainBlocNode;
			return tnode != null && tnode.isValid;
		}

		public void Apply (TreeNode<UnitBloc> node)
		{
			_nodes.Add(node as TerrainBlocNode);
		}

		public TreeNode<UnitBloc> GetNextNode (TreeNode<UnitBloc> node)
		{
			return null;
		}
	}
	
	
}
