namespace Prisaro.Type
{
	/// <summary>
	/// A store purchase that has been paid and consumed, handed on by MSDKPrimaryStoreService.consumed.
	/// </summary>
	public class InventoryTransaction
	{
	}
}
