using Prisaro.Type.Enum;

namespace Prisaro.Type
{
	/// <summary>
	/// An item of the catalogue. A setId of -1 means the item belongs to no customization set.
	/// </summary>
	public class Item
	{
		public uint uniqueId;
		public int setId = -1;
		public ItemMainCategoryType mainCategory;
		public ItemSubCategoryType subCategory;
		public string translationFile;
		public string localizedNameId;

		/// <summary>
		/// One thumbnail per rider gender, indexed by the user's gender id.
		/// </summary>
		public string[] thumbnailNames;
	}
}
