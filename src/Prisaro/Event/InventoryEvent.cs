using Ownion.Event;

namespace Prisaro.Event
{
	/// <summary>
	/// USE_MEDIKIT carries the medikit's item id.
	/// </summary>
	public class InventoryEvent
	{
		public static readonly int USE_MEDIKIT = EventIdProvider.GetNextId("InventoryEvent.USE_MEDIKIT");
	}
}
