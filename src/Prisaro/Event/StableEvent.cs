using System.Collections.Generic;
using Ownion.Event;

namespace Prisaro.Event
{
	/// <summary>
	/// Horses to move between the stable and the paddock; newCurrentHorseId, when not 0, is the
	/// horse to ride afterwards.
	/// </summary>
	public class StableEvent : MVCEvent
	{
		public static readonly int SWITCH_STABLE_HORSES = EventIdProvider.GetNextId("StableEvent.SWITCH_STABLE_HORSES");

		public List<uint> horseIds;
		public uint newCurrentHorseId;

		public StableEvent(int eventId, List<uint> horseIds, uint newCurrentHorseId = 0) : base(eventId)
		{
			this.horseIds = horseIds;
			this.newCurrentHorseId = newCurrentHorseId;
		}
	}
}
