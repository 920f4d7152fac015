namespace Prisaro.Type
{
	/// <summary>
	/// The store's sub-tabs.
	/// </summary>
	public enum InventoryUISubState
	{
		HORSE_COAT
	}
}
