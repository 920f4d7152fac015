using UnityEngine;

using Ownion.Controller;
using Ownion.EventDispatcher;
using Ownion.Service;
using Ownion.Model;

namespace Ownion.Context
{
    /// <summary>
    /// AbstractContextExtension allows you to add bindings on the context passed during the registration.
    /// A context extension can bind models, controllers and services.
    /// </summary>
    public abstract class AbstractContextExtension
    {
        private AbstractContext _context = null;

        /// <summary>
        /// These scope flags make each bind method work only during its own wrapper. A call made
        /// outside the matching phase is silently ignored.
        /// </summary>
        private bool _modelScope = false;
        private bool _controllerScope = false;
        private bool _serviceScope = false;

        /// <summary>
        /// <b>BindExtensionModels</b> is a method called when the extension is plugged into its <b>parent</b>
        /// context. Models can only be bound from within this method.
        /// </summary>
        /// <returns><c>void</c></returns>
        public abstract void BindExtensionModels();

        /// <summary>
        /// BindExtensionControllers is a method called after BindExtensionModels. Controllers can only be
        /// bound from within this method.
        /// </summary>
        /// <returns><c>void</c></returns>
        public abstract void BindExtensionControllers();

        /// <summary>
        /// BindExtensionServices is a method called after BindExtensionControllers. Services can only be
        /// registered from within this method.
        /// </summary>
        /// <returns><c>void</c></returns>
        public abstract void BindExtensionServices();

        internal void Initialize( AbstractContext context ) { _context = context; }
        /// <summary>
        /// The scope flag is not reset if the bind method throws, so the scope would stay open
        /// afterwards.
        /// </summary>
        internal void BindExtensionModelsWrapper() { _modelScope = true;  BindExtensionModels(); _modelScope = false; }
        internal void BindExtensionControllersWrapper() { _controllerScope = true;  BindExtensionControllers(); _controllerScope = false; }
        internal void BindExtensionServicesWrapper() { _serviceScope = true; BindExtensionServices(); _serviceScope = false; }

        /// <summary>
        /// This optionnal method DispatchStartEvents is run after binding is done. DispatchStartEvents will be
        /// called when the parent context initialized successfully.Use this method to dispatch particular events
        /// when the extension is on top-level.
        /// </summary>
        /// <returns><c>void</c></returns>
        public virtual void DispatchStartEvents( Dispatcher dispatcher ){}


        ///<summary>
        /// This method allows you to bind a model on the context currently in use.
        ///</summary>
        public void BindModel<T>() where T : class, IModel, new()
        {
            // This binds on the context the extension was plugged into, not on the handler's
            // current context.
            if ( _modelScope ) _context.BindModel<T>();
        }

        public void BindModel<T, T2>() where T : IModel where T2 : class, T, new()
        {
            if (_modelScope) _context.BindModel<T, T2>();
        }

        /// <summary>
        /// This method allows you to duplicate a model on the context currently in use.
        /// Duplicating a model allows you to get several instances of a model.
        ///</summary>
        public void DuplicateModel<T>() where T : class, IModel, new()
        {
            if ( _modelScope ) _context.DuplicateModel<T>();
        }

        /// <summary>
        /// This method allows you to bind a model on a context currently in use as a singleton.
        /// Binding a singleton means that model won't be destroyed accross context switch.
        ///</summary>
        public void BindModelAsSingleton<T>() where T : class, IModel, new()
        {
            if ( _modelScope ) _context.BindModelAsSingleton<T>();
        }

        public void RegisterService( AbstractService service )
        {
            if ( _serviceScope ) _context.RegisterService( service );
        }

        public void RegisterServiceAsSingleton<T>() where T : AbstractService, new()
        {
            if ( _serviceScope ) _context.RegisterServiceAsSingleton<T>();
        }

        public void RegisterService( AbstractService service, int serviceID )
        {
            if ( _serviceScope ) _context.RegisterService( service, serviceID );
        }

        public AbstractContextExtension BindController<T>( int key ) where T : AbstractController, new()
        {
            if ( _controllerScope ) _context.BindController<T>( key );
            // The extension is returned even outside controller scope, so chained calls still
            // compile but do nothing.
            return this;
        }

        public AbstractContextExtension GetControllerBinding( int key )
        {
            if ( _controllerScope ) _context.GetControllerBinding( key );
            return this;
        }

        public AbstractContextExtension HookScene( string name, bool sync = true, AbstractContext.HookSceneFunction fct = null )
        {
            if ( _controllerScope ) _context.HookScene( name, sync, fct );
            return this;
        }
    }
}
