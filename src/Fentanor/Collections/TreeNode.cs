/*
 * Generic tree node holding content, a parent link and an ordered child list. The add and remove
 * methods update the child's parent link together with this node's list.
 */
using System.Collections.Generic;

namespace Fentanor.Collections
{
	public class TreeNode<T>
	{
		static protected int _ids = 0;
		/// <summary>
		/// Ids come from a static counter shared by every node of the same closed TreeNode&lt;T&gt;
		/// type, subclasses included, in creation order.
		/// </summary>
		protected int _id = _ids++;

		protected T _content = default(T);

		protected TreeNode<T> _parent = null;

		protected List<TreeNode<T>> _children = new List<TreeNode<T>>();

		public List<TreeNode<T>> children{ get { return _children; } }
		
		public int numChildren{ get { return _children.Count; } }
		
		public int id{ get { return _id; } }

		public TreeNode<T> parent{ get {return _parent;} set { _parent = value; } }
		
		public T content{ get { return _content; } 
			set{ 
				_content = value; 
			} 
		}
		
		public TreeNode(){
			
		}
		
		public TreeNode(T content){
			_content = content;
		}
		
		/// <summary>
		/// Inserts the way List.Insert does, so position must lie between 0 and the child count;
		/// returns this node for chaining.
		/// </summary>
		public virtual TreeNode<T> AddChildAt(TreeNode<T> child, int position)
		{
			_children.Insert(position, child);
			child._parent = this;
			
			return this;
		}
		
		public virtual TreeNode<T> AddChild(TreeNode<T> child)
		{	
			_children.Add(child);
			child._parent = this;

			return this;
		}
		
		/// <summary>
		/// Wraps the content in a plain TreeNode&lt;T&gt;, not a subclass.
		/// </summary>
		public virtual TreeNode<T> AddChild(T childContent){
			TreeNode<T> child = new TreeNode<T>();
			child.content = childContent;
			return AddChild(child);
		}
		
		public virtual TreeNode<T> AddChildAt(T childContent, int position){
			TreeNode<T> child = new TreeNode<T>();
			child.content = childContent;
			return AddChildAt(child, position);
		}
		
		/// <summary>
		/// Throws when child is not in this node's list; on success it clears the child's parent
		/// link and returns null.
		/// </summary>
		public virtual TreeNode<T> RemoveChild(TreeNode<T> child)
		{
			int pos = _children.IndexOf(child);

			if( pos != -1 ){
				TreeNode<T> node = _children[pos];
				node._parent = null;
				_children.RemoveAt(pos);
			}else{
				throw new System.Exception("This child does not exist.");
			}

			return null;
		}
		
		/// <summary>
		/// Removes only the first child whose content Equals childContent and returns null then;
		/// returns this node when nothing matches.
		/// </summary>
		public virtual TreeNode<T> RemoveChild(T childContent)
		{
			for(int i=0;i<numChildren;i++)
			{
				if(_children[i].content.Equals(childContent))
					return RemoveChild(_children[i]);
			}
			return this;
		}
	}
}
