/*
 * The main category an Item keeps in its mainCategory field.
 */
namespace Prisaro.Type.Enum
{
	public enum ItemMainCategoryType
	{
		HORSE_ITEM,
		RIDER_ITEM,
		CONSUMABLE
	}
}
