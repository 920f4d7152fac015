namespace Prisaro.Type.Enum
{
	/// <summary>
	/// Why an item came into the inventory: SET_ITEM when the inventory reply sets the items the
	/// player already owns, ADD_ITEM when the player gets a new one.
	/// </summary>
	public enum SourceType
	{
		SET_ITEM,
		ADD_ITEM
	}
}
