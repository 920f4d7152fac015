/*
 * Event carrying only its id, which EventIdProvider assigns by name.
 */
using Ownion.Event;

namespace Prisaro.Event
{
	public class ActivityEvent : MVCEvent
	{
		public static readonly int CANCEL_ACTIVITIES = EventIdProvider.GetNextId("ActivityEvent.CANCEL_ACTIVITIES");

		public ActivityEvent(int eventId) : base(eventId)
		{
		}
	}
}
