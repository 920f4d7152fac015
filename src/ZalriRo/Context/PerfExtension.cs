/*
 * Plugs the performance feature into a context: it binds a PerformanceModel and registers a
 * PerformanceService built from the parameter library given to the constructor, and it adds no
 * controllers or start events.
 */
using UnityEngine;
using Ownion;
using Ownion.Context;
using Ownion.EventDispatcher;
using ZalriRo.Model;
using ZalriRo.Service;
using ZalriRo.Mediator;
using ZalriRo.Type;

namespace ZalriRo.Context
{
	public class PerfExtension : AbstractContextExtension
	{
		private PerformanceParameterLibrary _library = null;

		public PerfExtension(PerformanceParameterLibrary library)
		{
			_library = library;
		}

		public override void BindExtensionControllers()
		{

		}

		public override void BindExtensionModels()
		{
			base.BindModel<PerformanceModel>();
		}

		public override void BindExtensionServices()
		{
			base.RegisterService(new PerformanceService(_library));
		}

		public override void DispatchStartEvents(Dispatcher dispatcher)
		{
		}
	}
}
