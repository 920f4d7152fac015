using Ownion.Service;
using Signal;

namespace Prisaro.Service
{
	/// <summary>
	/// Removes the copies of items the player already owned; isWorking while some are left, and
	/// allDuplicateItemsRemoved tells how many were removed once none is.
	/// </summary>
	public class DuplicatedItemsService : AbstractService
	{
		public int duplicatedItemCount;
		public bool isWorking;
		public Signal<int> allDuplicateItemsRemoved = new Signal<int>();

		public override void Start()
		{
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		public override void Update() {}

		public override void Stop() {}
	}
}
