using Ownion.Event;

namespace Prisaro.Event
{
	/// <summary>
	/// CHANGE_STATE carries an ApplicationState, DEBUG_LOG a log line for the server.
	/// </summary>
	public class ApplicationEvent
	{
		public static readonly int CHANGE_STATE = EventIdProvider.GetNextId("ApplicationEvent.CHANGE_STATE");
		public static readonly int DEBUG_LOG = EventIdProvider.GetNextId("ApplicationEvent.DEBUG_LOG");
	}
}
