using Ownion.Model;
using Prisaro.Type;
using Signal;

namespace Prisaro.Model
{
	/// <summary>
	/// The screen the application is in.
	/// </summary>
	public class ApplicationModel : AbstractStateModel
	{
		public ApplicationState applicationState = ApplicationState.IN_GAME;
		public Signal<ApplicationState> applicationStateChanged = new Signal<ApplicationState>();
	}
}
