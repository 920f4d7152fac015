/*
 * Store navigation event: CHANGE_STORE_MAIN_STATE selects a main tab and CHANGE_STORE_SUB_STATE a
 * sub-tab.
 */
using Ownion.Event;
using Prisaro.Type;

namespace Prisaro.Event
{
	/// <summary>
	/// Opens a tab or a sub-tab of the store.
	/// </summary>
	public class InventoryUIEvent : MVCEvent
	{
		public static readonly int CHANGE_STORE_MAIN_STATE = EventIdProvider.GetNextId("InventoryUIEvent.CHANGE_STORE_MAIN_STATE");
		public static readonly int CHANGE_STORE_SUB_STATE = EventIdProvider.GetNextId("InventoryUIEvent.CHANGE_STORE_SUB_STATE");

		public InventoryUIMainState mainState;
		public InventoryUISubState subState;

		/// <summary>
		/// Only mainState is set; subState keeps its enum default.
		/// </summary>
		public InventoryUIEvent(int eventId, InventoryUIMainState mainState) : base(eventId)
		{
			this.mainState = mainState;
		}

		/// <summary>
		/// Only subState is set; mainState keeps its enum default.
		/// </summary>
		public InventoryUIEvent(int eventId, InventoryUISubState subState) : base(eventId)
		{
			this.subState = subState;
		}
	}
}
