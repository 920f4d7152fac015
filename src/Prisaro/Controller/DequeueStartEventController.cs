using Ownion.Controller;
using Prisaro.Model;

namespace Prisaro.Controller
{
	/// <summary>
	/// Sends the next start event; nothing once the queue is empty.
	/// </summary>
	public class DequeueStartEventController : AbstractController
	{
		private StartingApplicationModel _startingApplicationModel;

		public override void CreationComplete()
		{
			_startingApplicationModel = GetModel<StartingApplicationModel>();
		}

		public override void Execute()
		{
			if (_startingApplicationModel.startEvents.Count > 0)
				Dispatcher.Dispatch(_startingApplicationModel.startEvents.Dequeue());
		}

		public override void Reset()
		{
		}
	}
}
