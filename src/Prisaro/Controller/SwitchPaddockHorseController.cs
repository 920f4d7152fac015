/*
 * Passes the event's horse id to HorsesModel.SetCurrentPaddockHorse, which stores it and signals
 * paddock listeners with the matching horse.
 */
using Ownion.Controller;
using Ownion.Event;
using Prisaro.Model;

namespace Prisaro.Controller
{
	/// <summary>
	/// Shows the given horse in the paddock.
	/// </summary>
	public class SwitchPaddockHorseController : AbstractController
	{
		private HorsesModel _horsesModel;

		public override void CreationComplete()
		{
			_horsesModel = GetModel<HorsesModel>();
		}

		public override void Execute()
		{
			// An unknown id is still stored, and listeners then receive null.
			_horsesModel.SetCurrentPaddockHorse(GetEvent<MVCEvent<uint>>().content);
		}

		public override void Reset()
		{
		}
	}
}
