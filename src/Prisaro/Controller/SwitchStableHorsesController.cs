using Ownion.Controller;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Type;

namespace Prisaro.Controller
{
	/// <summary>
	/// Swaps horses between the stable and the paddock, then switches the current horse if asked,
	/// and tells that the stable changed.
	/// </summary>
	public class SwitchStableHorsesController : AbstractController
	{
		private HorsesModel _horsesModel;

		public override void CreationComplete()
		{
			_horsesModel = GetModel<HorsesModel>();
		}

		public override void Execute()
		{
			StableEvent stableEvent = GetEvent<StableEvent>();
			for (int i = 0; i < stableEvent.horseIds.Count; i++)
			{
				Horse horse = _horsesModel.GetHorseById(stableEvent.horseIds[i]);
				if (horse != null)
					horse.isInPaddock = !horse.isInPaddock;
			}

			if (stableEvent.newCurrentHorseId != 0)
				_horsesModel.SetCurrentHorse(stableEvent.newCurrentHorseId);

			_horsesModel.stableUpdated.Execute(true);
		}

		public override void Reset()
		{
		}
	}
}
