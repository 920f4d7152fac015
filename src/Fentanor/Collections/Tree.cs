/*
 * Tree traversals driven by a visitor: IsValid decides whether Apply runs on a node, but that
 * node's children are visited either way.
 */
using System.Collections.Generic;

namespace Fentanor.Collections
{
	public class Tree<T>
	{
		protected TreeNode<T> _root = null;
		public TreeNode<T> root{ get { return _root; } set { _root = value; } }

		/// <summary>
		/// The node comes first, then each child's subtree in list order; a null node ends that
		/// branch.
		/// </summary>
		public void PreOrderTraversal(TreeNode<T> node, IVisitor<T> visitor)
		{
			if(node != null)
			{
				if(visitor.IsValid(node))
					visitor.Apply(node);
				for( int i = 0; i < node.numChildren ; i++ )
					PreOrderTraversal(node.children[i], visitor);
			}
		}
		
		/// <summary>
		/// The first child's subtree, then the node, then the remaining children; a node with no
		/// children is just applied.
		/// </summary>
		public void InOrderTraversal(TreeNode<T> node, IVisitor<T> visitor)
		{
			if(node != null)
			{
				if(node.numChildren > 0)
					InOrderTraversal(node.children[0], visitor);

				if(visitor.IsValid(node))
					visitor.Apply(node);
				
				for( int i = 1; i < node.numChildren ; i++ )
					InOrderTraversal(node.children[i], visitor);
			}
		}

		public void PostOrderTraversal(TreeNode<T> node, IVisitor<T> visitor)
		{
			if(node != null)
			{
				for( int i = 0; i < node.numChildren ; i++ )
					PostOrderTraversal(node.children[i], visitor);

				if(visitor.IsValid(node))
					visitor.Apply(node);
			}
		}

		/// <summary>
		/// Breadth-first with a queue, so nodes are applied level by level, each level in child
		/// order.
		/// </summary>
		public void LevelOrderTraversal(TreeNode<T> node, IVisitor<T> visitor)
		{
			Queue<TreeNode<T>> queue = new Queue<TreeNode<T>>();
			queue.Enqueue(node);

			while(queue.Count > 0)
			{
				TreeNode<T> n = queue.Dequeue();

				if(visitor.IsValid(n))
					visitor.Apply(n);

				foreach(TreeNode<T> child in n.children)
					queue.Enqueue(child);
			}
		}

		/// <summary>
		/// Follows a chain chosen by the visitor: each call applies to one node, then recurses into
		/// GetNextNode until it returns null, one stack frame per step.
		/// </summary>
		public void VisitorBasedTraversal(TreeNode<T> node, IVisitor<T> visitor)
		{
			if(visitor.IsValid(node))
				visitor.Apply(node);

			TreeNode<T> nextNode = visitor.GetNextNode(node);
			if(nextNode != null)
				VisitorBasedTraversal(nextNode, visitor);
		}
	}

}
