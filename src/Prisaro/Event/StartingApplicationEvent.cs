/*
 * Holds only the DEQUEUE_START_EVENT id; the class is not an event type.
 */
using Ownion.Event;

namespace Prisaro.Event
{
	public class StartingApplicationEvent
	{
		public static readonly int DEQUEUE_START_EVENT = EventIdProvider.GetNextId("StartingApplicationEvent.DEQUEUE_START_EVENT");
	}
}
