namespace Fentanor.Collections
{
	/// <summary>
	/// An object that a pool hands out again; Reset brings it back to its defaults.
	/// </summary>
	public interface IPoolItem
	{
		void Reset();
	}
}
