namespace Prisaro.Type
{
	/// <summary>
	/// A horse sold in the store, shown by its thumbnail and translated name.
	/// </summary>
	public class BuyableHorse
	{
		public static readonly string BUYABLE_HORSES_TRANSLATION_FILE = "BuyableHorses";

		public uint id;
		public string thumbnailName;
		public string localizedNameKey;
	}
}
