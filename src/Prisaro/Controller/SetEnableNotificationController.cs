/*
 * Copies the event's bool into UserModel.enableNotification; no signal is sent, so readers see it
 * only when they next read it.
 */
using Ownion.Controller;
using Ownion.Event;
using Prisaro.Model;

namespace Prisaro.Controller
{
	public class SetEnableNotificationController : AbstractController
	{
		private UserModel _userModel;

		public override void CreationComplete()
		{
			_userModel = GetModel<UserModel>();
		}

		public override void Execute()
		{
			_userModel.enableNotification = GetEvent<MVCEvent<bool>>().content;
		}

		public override void Reset()
		{
		}
	}
}
