using Ownion.Controller;
using Ownion.Event;
using Prisaro.Model;
using Prisaro.Type;

namespace Prisaro.Controller
{
	/// <summary>
	/// Heals the given horse with an apple: the horse is no longer sick and is shielded for a while.
	/// The event then goes down to the listeners waiting for it.
	/// </summary>
	public class HealHorseController : AbstractController
	{
		private HorsesModel _horsesModel;
		private InventoryModel _inventoryModel;

		public override void CreationComplete()
		{
			_horsesModel = GetModel<HorsesModel>();
			_inventoryModel = GetModel<InventoryModel>();
		}

		public override void Execute()
		{
			Horse horse = _horsesModel.GetHorseById(GetEvent<MVCEvent<uint>>().content);
			horse.isSick = false;
			horse.sicknessShield = Timestamp.now + SicknessModel.APPLE_SHIELD_DURATION;
			_inventoryModel.RemoveItem(SicknessModel.APPLE_ID);
			Dispatcher.BroadcastDown(evt);
		}

		public override void Reset()
		{
		}
	}
}
