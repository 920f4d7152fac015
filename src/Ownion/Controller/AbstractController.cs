/*
 * Base for controllers run by the dispatcher: on each matching event it calls Initialize once,
 * which sets initialized and calls CreationComplete, then calls Reset, assigns evt and calls
 * Execute; GetEvent casts evt, and a wrong type throws.
 */
using Ownion.Context;
using Ownion.Event;
using Signal;

namespace Ownion.Controller
{
	public abstract class AbstractController : AbstractContextAccessor
	{
        public bool initialized { get { return _initialized; } }
		public abstract void CreationComplete();

		EventDispatcher.Dispatcher _dispatcher=null;
		bool _initialized = false;

		public abstract void Execute();

		public Event.IEvent evt { get { return _event; } set { _event = value; } }
		
		public T GetEvent<T>() where T : Event.IEvent
		{
			return (T)evt;
        }
		
		public void Initialize()
		{
			_initialized = true;
			CreationComplete();
		}
		
		Event.IEvent _event = null;

		public abstract void Reset();
	}
}
