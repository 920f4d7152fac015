namespace Prisaro.Type.Enum
{
	/// <summary>
	/// Ids of the popups that the popup manager pushes.
	/// </summary>
	public static class PopupType
	{
		public const int INFORMATIVE = 1;
		public const int CHANGE_HORSE_NAME = 2;
	}
}
