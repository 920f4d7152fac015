using Ownion.Controller;
using Prisaro.Model;

namespace Prisaro.Controller
{
	/// <summary>
	/// Leaves the activities on the navigation stack.
	/// </summary>
	public class CancelActivitiesController : AbstractController
	{
		private NavigationModel _navigationModel;

		public override void CreationComplete()
		{
			_navigationModel = GetModel<NavigationModel>();
		}

		public override void Execute()
		{
			_navigationModel.CancelActivities();
		}

		public override void Reset()
		{
		}
	}
}
