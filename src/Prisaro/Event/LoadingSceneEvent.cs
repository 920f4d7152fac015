/*
 * Event carrying only its id, LOAD_CURRENT_MAP_SCENE, taken from EventIdProvider.
 */
using Ownion.Event;

namespace Prisaro.Event
{
	public class LoadingSceneEvent : MVCEvent
	{
		public static readonly int LOAD_CURRENT_MAP_SCENE = EventIdProvider.GetNextId("LoadingSceneEvent.LOAD_CURRENT_MAP_SCENE");

		public LoadingSceneEvent(int eventId) : base(eventId)
		{
		}
	}
}
