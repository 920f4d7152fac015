using Ownion.Controller;
using Ownion.Event;
using Prisaro.Model;

namespace Prisaro.Controller
{
	/// <summary>
	/// Makes the given horse the one the player rides.
	/// </summary>
	public class SwitchCurrentHorseController : AbstractController
	{
		private HorsesModel _horsesModel;

		public override void CreationComplete()
		{
			_horsesModel = GetModel<HorsesModel>();
		}

		public override void Execute()
		{
			_horsesModel.SetCurrentHorse(GetEvent<MVCEvent<uint>>().content);
		}

		public override void Reset()
		{
		}
	}
}
