global using ItemSubCategory = Prisaro.Type.Enum.ItemSubCategoryType;

namespace Prisaro.Type.Enum
{
	/// <summary>
	/// An item's sub-category, also named ItemSubCategory; the rider's clothes each have one.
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
