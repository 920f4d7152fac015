/*
 * Renames the horse object the HorseEvent carries, in place; HorsesModel is not consulted.
 */
using Ownion.Controller;
using Prisaro.Event;

namespace Prisaro.Controller
{
	public class SetHorseNameController : AbstractController
	{
		public override void CreationComplete()
		{
		}

		public override void Execute()
		{
			HorseEvent horseEvent = GetEvent<HorseEvent>();
			horseEvent.horse.name = horseEvent.name;
		}

		public override void Reset()
		{
		}
	}
}
