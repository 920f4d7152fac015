using System.Collections.Generic;
using Ownion.Event;
using Ownion.Model;

namespace Prisaro.Model
{
	/// <summary>
	/// Initializing while the application starts; the start events are then dequeued one by one.
	/// </summary>
	public class StartingApplicationModel : AbstractStateModel
	{
		/// <summary>
		/// The events the application sends at start, each once the one before it is done.
		/// </summary>
		public Queue<IEvent> startEvents = new Queue<IEvent>();
	}
}
