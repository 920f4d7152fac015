using Ownion.Model;

namespace Prisaro.Model
{
	/// <summary>
	/// Initializing while the application starts; the start events are then dequeued one by one.
	/// </summary>
	public class StartingApplicationModel : AbstractStateModel
	{
	}
}
