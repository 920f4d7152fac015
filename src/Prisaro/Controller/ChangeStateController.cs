/*
 * Stores the ApplicationState carried by the event in ApplicationModel, then signals
 * applicationStateChanged with it, even when the state is unchanged.
 */
using Ownion.Controller;
using Ownion.Event;
using Prisaro.Model;
using Prisaro.Type;

namespace Prisaro.Controller
{
	public class ChangeStateController : AbstractController
	{
		private ApplicationModel _applicationModel;

		public override void CreationComplete()
		{
			_applicationModel = GetModel<ApplicationModel>();
		}

		public override void Execute()
		{
			_applicationModel.applicationState = GetEvent<MVCEvent<ApplicationState>>().content;
			// The field is set first, so listeners that read applicationState see the new value.
			_applicationModel.applicationStateChanged.Execute(_applicationModel.applicationState);
		}

		public override void Reset()
		{
		}
	}
}
