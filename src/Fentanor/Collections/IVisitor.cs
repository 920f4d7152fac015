namespace Fentanor.Collections
{
	/// <summary>
	/// Visitor of Tree traversals: Apply runs on the nodes IsValid accepts; GetNextNode picks the
	/// next node of a visitor-based traversal (null ends it).
	/// </summary>
	public interface IVisitor<T>
	{
		bool IsValid(TreeNode<T> node);
		void Apply(TreeNode<T> node);
		TreeNode<T> GetNextNode(TreeNode<T> node);
	}
}
