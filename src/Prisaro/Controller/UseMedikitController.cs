using System;
using Ownion.Controller;
using Ownion.Event;
using Prisaro.Model;
using Prisaro.Type;

namespace Prisaro.Controller
{
	/// <summary>
	/// Uses up a medikit: the horses' shield lasts longer, from now if it had run out.
	/// </summary>
	public class UseMedikitController : AbstractController
	{
		private InventoryModel _inventoryModel;
		private UserModel _userModel;

		public override void CreationComplete()
		{
			_inventoryModel = GetModel<InventoryModel>();
			_userModel = GetModel<UserModel>();
		}

		public override void Execute()
		{
			_inventoryModel.RemoveItem(GetEvent<MVCEvent<uint>>().content);
			_userModel.sicknessShield = Math.Max(_userModel.sicknessShield, Timestamp.now) + SicknessModel.MEDIKIT_SHIELD_DURATION;
		}

		public override void Reset()
		{
		}
	}
}
