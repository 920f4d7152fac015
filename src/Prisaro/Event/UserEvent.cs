using Ownion.Event;

namespace Prisaro.Event
{
	/// <summary>
	/// SET_ENABLE_NOTIFICATION carries the new setting.
	/// </summary>
	public class UserEvent
	{
		public static readonly int SET_ENABLE_NOTIFICATION = EventIdProvider.GetNextId("UserEvent.SET_ENABLE_NOTIFICATION");
	}
}
