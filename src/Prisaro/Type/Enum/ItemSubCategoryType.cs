namespace Prisaro.Type.Enum
{
	/// <summary>
	/// An item's sub-category; the rider's clothes each have one.
	/// </summary>
	public enum ItemSubCategoryType
	{
		undefined,
		HELMET,
		JACKET,
		PANTS,
		BOOTS
	}
}
