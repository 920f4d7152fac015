/*
 * Builds a Graphviz DOT description of the search tree as an undirected graph, one labelled node
 * per visited tree node and one edge per child link. GetData joins the header, the collected body
 * and the closing brace.
 */
using UnityEngine;
using Fentanor.Collections;

namespace Fentanor.AI.Terrain
{
	public class DotVisitor : IVisitor<UnitBloc>
	{
		public string GetData(){
			return _preData + _midData + _postData;
		}

		int _width = 0;
		int _height = 0;
		string _preData = "";
		string _midData = "";
		string _postData = "";

		public DotVisitor (int width, int height)
		{
			_width = width;
			_height = height;
			_preData = "graph myGraph {\n ";
			_postData = "}\n";
		}
		
		public bool IsValid (TreeNode<UnitBloc> node)
		{
			return true;
		}
		
		public void Apply (TreeNode<UnitBloc> node)
		{
			string name = "";

			string color = "green";

			// A node with no content is labelled as the root with its position only; others also
			// show the bloc name and its start and end atoms.
			TerrainBlocNode tnode = node as TerrainBlocNode;
			if(node.content == null)
			{
				name+= "Root\n";

				name+= "position  " + tnode.currentX + ":" + tnode.currentY;
			}
			else
			{
				name = "";
				name += node.content.name;
				name += "\n";
				
				name += "position  " + tnode.currentX + ":" + tnode.currentY;

				name += "\n";
				name += "start  " + node.content.start.positionX + ":" + node.content.start.positionY;
				name += "\n";
				name += "end  " + node.content.end.positionX + ":" + node.content.end.positionY;
			}
			// TerrainBlocNodes marked invalid are drawn red; all others stay green.
			if(tnode != null)
				color = (tnode.isValid) ? "green" : "red";

			_midData += node.id + " [label=\"" + name + "\" color=\"" + color + "\"] \n";
			foreach(TreeNode<UnitBloc> child in node.children)
			{
				_midData += node.id + " -- " + child.id + "\n";
			}
		}
		
		/// <summary>
		/// Returning null makes VisitorBasedTraversal stop after one node; the other Tree
		/// traversals do not call this.
		/// </summary>
		public TreeNode<UnitBloc> GetNextNode (TreeNode<UnitBloc> node)
		{
			return null;
		}
	}
}
