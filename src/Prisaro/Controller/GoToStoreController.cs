using Ownion.Controller;
using Ownion.Event;
using Prisaro.Event;
using Prisaro.Model;
using Prisaro.Type;

namespace Prisaro.Controller
{
	/// <summary>
	/// Opening a tab of the store puts the application in the STORE state.
	/// </summary>
	public class GoToStoreController : AbstractController
	{
		private ApplicationModel _applicationModel;

		public override void CreationComplete()
		{
			_applicationModel = GetModel<ApplicationModel>();
		}

		public override void Execute()
		{
			if (_applicationModel.applicationState != ApplicationState.STORE)
				Dispatcher.Dispatch(new MVCEvent<ApplicationState>(ApplicationEvent.CHANGE_STATE, ApplicationState.STORE));
		}

		public override void Reset()
		{
		}
	}
}
