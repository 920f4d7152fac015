using Ownion.Event;
using Prisaro.Type;

namespace Prisaro.Event
{
	/// <summary>
	/// SET_HORSE_NAME travels as a HorseEvent with the new name; HEAL_HORSE as an MVCEvent&lt;uint&gt;
	/// with the horse id.
	/// </summary>
	public class HorseEvent : MVCEvent
	{
		public static readonly int SET_HORSE_NAME = EventIdProvider.GetNextId("HorseEvent.SET_HORSE_NAME");
		public static readonly int HEAL_HORSE = EventIdProvider.GetNextId("HorseEvent.HEAL_HORSE");

		public Horse horse;
		public string name;

		public HorseEvent(int eventId, Horse horse, string name) : base(eventId)
		{
			this.horse = horse;
			this.name = name;
		}
	}
}
