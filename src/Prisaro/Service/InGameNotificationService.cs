using Ownion.Service;

namespace Prisaro.Service
{
	/// <summary>
	/// Notifications shown inside the game.
	/// </summary>
	public class InGameNotificationService : AbstractService
	{
		public override void Start()
		{
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		public override void Update() {}

		public override void Stop() {}
	}
}
