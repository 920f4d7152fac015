namespace Prisaro.Type
{
	/// <summary>
	/// The store's tabs.
	/// </summary>
	public enum InventoryUIMainState
	{
		HORSE_ITEM_TAB,
		CONSUMABLE_TAB
	}
}
