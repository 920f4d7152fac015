/*
 * Defines a context extension whose four overrides for binding controllers, models and services
 * and for start events all have empty bodies, so it binds nothing and dispatches nothing.
 */
using Ownion;
using Ownion.Context;
using Ownion.EventDispatcher;

namespace OwnionMusic.Context {
	public class MusicContextExtension : AbstractContextExtension {
		#region implemented abstract members of AbstractContextExtension
		override public void BindExtensionControllers () {
		}
		override public void BindExtensionModels () {
		}
		override public void BindExtensionServices () {
		}
		override public void DispatchStartEvents (Dispatcher dispatcher) {
		}
		#endregion
	}
}
