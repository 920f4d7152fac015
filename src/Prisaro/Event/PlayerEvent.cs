using Ownion.Event;

namespace Prisaro.Event
{
	/// <summary>
	/// Ids of the events on the player's horses; they travel as MVCEvent or MVCEvent&lt;uint&gt; (horse
	/// id) or MVCEvent&lt;bool&gt;.
	/// </summary>
	public class PlayerEvent
	{
		public static readonly int SWITCH_CURRENT_HORSE = EventIdProvider.GetNextId("PlayerEvent.SWITCH_CURRENT_HORSE");
		public static readonly int SWITCH_PADDOCK_HORSE = EventIdProvider.GetNextId("PlayerEvent.SWITCH_PADDOCK_HORSE");
		public static readonly int START_BRAKE_FULL = EventIdProvider.GetNextId("PlayerEvent.START_BRAKE_FULL");
		public static readonly int UPDATE_STATS = EventIdProvider.GetNextId("PlayerEvent.UPDATE_STATS");
	}
}
