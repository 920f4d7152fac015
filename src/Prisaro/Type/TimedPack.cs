namespace Prisaro.Type
{
	/// <summary>
	/// A pack offered for a limited time; identifier is its product id in the store.
	/// </summary>
	public class TimedPack
	{
		public uint id;
		public uint itemPackId;
		public string identifier;
		public string longTitleLocalizedFileName;
		public string longTitleLocalizedNameKey;
		public bool showBonusPanel;
		public int pourcent;
		public string[] largePicture;
	}
}
