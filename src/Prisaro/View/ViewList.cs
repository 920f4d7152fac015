namespace Prisaro.View
{
	/// <summary>
	/// Ids of the views that the popup manager pushes by name.
	/// </summary>
	public enum ViewList
	{
		TimedPackPopup
	}
}
