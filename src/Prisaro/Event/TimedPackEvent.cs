using Ownion.Event;

namespace Prisaro.Event
{
	/// <summary>
	/// Asks to offer the player's next timed pack; origin tells what asked.
	/// </summary>
	public class TimedPackEvent : MVCEvent
	{
		public static readonly int CHECK_TIMED_PACK = EventIdProvider.GetNextId("TimedPackEvent.CHECK_TIMED_PACK");

		public string origin;

		public TimedPackEvent(int eventId, string origin) : base(eventId)
		{
			this.origin = origin;
		}
	}
}
