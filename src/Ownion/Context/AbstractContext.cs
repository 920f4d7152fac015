using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ownion.Model;
using Ownion.Mediator;
using Ownion.EventDispatcher;
using Ownion.Service;
using Ownion.Controller;

using Ownion.Debug;

namespace Ownion.Context
{
    /// <summary>
    /// This class is an abstract class that a developper needs to implement
    /// in order to defines its context build.<p/>
    /// </summary>
    public abstract class AbstractContext : MonoBehaviour
    {
        private List<AbstractService>      _services = new List<AbstractService>();
        private EventDispatcher.Dispatcher _dispatcher = new EventDispatcher.Dispatcher();
        private ModelCollection            _models = new ModelCollection();

        private List<Type.Timer>      _timers           = new List<Type.Timer>();
        private List<Type.Timer>      _removeTimers     = new List<Type.Timer>();
        private List<Type.Timer>      _addTimers        = new List<Type.Timer>();

        private List<AbstractContext> _slaves = new List<AbstractContext>();
        private Boolean               _isSlave = false;

        private List<uint>            _ctrlKeys = new List<uint>();
        private int                   _lastKey = 0;

        private List<AbstractContextExtension> _extensions = new List<AbstractContextExtension>();

        internal List<AbstractMediator> _mediatorReady = new List<AbstractMediator>();

        private float _deltaTime = 0;
        private float _lastFrameTime = 0;

        /// <summary>
        /// This is the contructor. Do not implement it! Use method <c>Awaked</c> instead.
        /// </summary>
        protected AbstractContext(){}

        /// <summary>
        /// Method in which the context binds its models and controllers.
        /// </summary>
        public abstract void Bind();

        ///<summary>
        ///This is the Unity's Awake method in which the context is initalized. It triggers
        ///the call of methods <c>Awaked</c>, <c>Bind</c> and <c>BindServices</c>
        ///of the context in this exact order. <p/>
        ///</summary>
        public void Awake()
        {
            // Awaked runs before the context is registered, so at this point
            // ContextHandler.CurrentContext may still be null or refer to another context.
            Awaked();
            // Registration comes before Bind so the context is listed in the handler while its
            // models and controllers are being bound.
            ContextHandler.GetInstance().RegisterNewContext( this );
            Bind();
            // Activation comes after Bind: the first context to activate becomes current and any
            // later one becomes its slave, and waiting mediators are initialized against models
            // that are already bound.
            ContextHandler.GetInstance().ActivateContext( this );
            // Services are bound last, once the context is active, so they can reach its models
            // and dispatcher through the handler.
            BindServices();
        }

        /// <summary>
        /// Property returning the context's dispatcher.
        /// </summary>
        /// <returns>dispatcher as a Dispatcher<p/></returns>
        public EventDispatcher.Dispatcher dispatcher { get { return _dispatcher; } }

        /// <summary>
        /// Property returning the context's model collection.
        /// </summary>
        /// <returns>models as a ModelCollection<p/></returns>
        public ModelCollection models { get { return _models; } }

        internal List<AbstractContext> slaves { get { return _slaves; } }

        /// <summary>
        /// Timers are queued here and only enter the live list on the next LateUpdate, so a timer
        /// can be added or removed from inside a timer callback without touching the list being
        /// iterated.
        /// </summary>
        internal void AddTimer( Type.Timer timer ) { _addTimers.Add( timer ); }
        internal void RemoveTimer( Type.Timer timer ) { _removeTimers.Add( timer ); }

        /// <summary>
        /// A slave's dispatcher is linked into this dispatcher's slave list, which lets events pass
        /// from this context to the nested one.
        /// </summary>
        internal void AddSlaveContext( AbstractContext context )
        {
            _slaves.Add( context );
            context._isSlave = true;
            _dispatcher.slaves.Add( context.dispatcher );
        }

        internal void RemoveSlaveContext( AbstractContext context )
        {
            _slaves.Remove( context );
            context._isSlave = false;
            _dispatcher.slaves.Remove( context.dispatcher );
        }

        /// <summary>
        /// The method Start() is the Unity method that call the coroutine <c>WaitFullInitialization</c>.
        /// <p/>
        /// </summary>
        public void Start()
        {
            StartCoroutine( WaitFullInitialization() );
        }

        /// <summary>
        /// The method LateUpdate() is the Unity method responsible for udpating all services marked
        /// with the 'FRAME_UPDATE' mode (singleton services <b>only if</b> the context is not a slave context),
        /// notifying ready mediators and updating timers.
        /// <p/>
        /// </summary>
        public void LateUpdate()
        {
            // Frame time comes from realtimeSinceStartup, so it ignores Time.timeScale. On the
            // first frame _lastFrameTime is 0, so the delta is the full time since startup.
            _deltaTime = Time.realtimeSinceStartup - _lastFrameTime;
            _lastFrameTime = Time.realtimeSinceStartup;

            for ( int i = 0; i < _services.Count; ++i )
            {
                if ( _services[i].running && _services[i].updateMode == AbstractService.ServiceUpdateMode.FRAME_UPDATE )
                    _services[i].Update();
            }

            // Singleton services are updated only by non-slave contexts, so they are advanced once
            // per frame and not once for every nested context.
            if ( !_isSlave )
                for ( int i = 0; i < ContextHandler.GetInstance()._singletonServices.Count; ++i )
                {
                    AbstractService service = ContextHandler.GetInstance()._singletonServices[i];
                    if ( service.running && service.updateMode == AbstractService.ServiceUpdateMode.FRAME_UPDATE )
                        service.Update();
                }

            if ( _mediatorReady.Count > 0 )
            {
                // The ready list is copied and cleared before notifying, so mediators that become
                // ready during ModelsReady are kept for the next frame.
                List<AbstractMediator> mediatorReady = new List<AbstractMediator>( _mediatorReady );
                _mediatorReady.Clear();
                foreach ( AbstractMediator mediator in mediatorReady )
                    mediator.ModelsReady();
            }

            // Pending adds are applied before pending removes, so a timer added and removed in the
            // same frame never updates.
            if ( _addTimers.Count > 0 )
            {
                foreach ( Type.Timer timer in _addTimers )
                    _timers.Add( timer );
                _addTimers.Clear();
            }

            if ( _removeTimers.Count > 0 )
            {
                foreach ( Type.Timer timer in _removeTimers )
                    _timers.Remove( timer );
                _removeTimers.Clear();
            }

            if ( _timers.Count > 0 )
            {
                // No timer may be added or removed directly inside this loop. Doing so would
                // change the list during foreach and throw, which is why changes go through the
                // queues.
                foreach ( Type.Timer timer in _timers )
                    timer.Update( _deltaTime );
            }
        }

        /// <summary>
        /// This is a Getter on the services currently running on the context and it's owned contexts.
        /// </summary>
        /// <returns>A list of AbstractService's</returns>
        public List<AbstractService> services
        {
            get
            {
                // The result is a new list each call that includes the services of all nested
                // slaves, so changing the returned list does not change the registered services.
                List<AbstractService> list = new List<AbstractService>( _services );
                for ( int i = 0; i < _slaves.Count; ++i )
                    list.AddRange( _slaves[i].services );

                return list;
            }
        }

        /// <summary>
        /// The method OnApplicationQuit() is the Unity method responsible for
        /// stopping and destroying all services running in the singleton domain.<p/>
        /// </summary>
        public void OnApplicationQuit()
        {
            // Every context that receives this callback stops and destroys the shared singleton
            // services, so Stop and Destroy can run more than once per service.
            for ( int i = 0; i < ContextHandler.GetInstance()._singletonServices.Count; ++i )
            {
                ContextHandler.GetInstance()._singletonServices[i].Stop();
                ContextHandler.GetInstance()._singletonServices[i].Destroy();
            }

            OwnionDebug.Dispose();
        }

        /// <summary>
        /// The method OnDestroy() is the Unity method responsible for call the <c>DispatchDestroyEvents</c>
        /// and destroy all services. It also assure the unregistering of the context from the ContextHandler
        /// and the destruction of all necessary items.
        /// </summary> 
        public void OnDestroy()
        {
            // Timers are disposed before the destroy events are dispatched, so timers cannot fire
            // during teardown.
            for ( int i = 0; i < _timers.Count; ++i )
                _timers[i].Dispose();

            // Destroy events go out while services, models and the dispatcher are still alive.
            DispatchDestroyEvents();

            for ( int i = 0; i < _services.Count; ++i )
            {
                _services[i].Stop();
                _services[i].Destroy();
            }
            _services.Clear();

            // The context leaves the handler before its models and dispatcher are disposed. If it
            // was current, its first slave takes over as the current context.
            ContextHandler.GetInstance().RemoveContext( this );
            _models.Dispose();
            _dispatcher.Dispose();
        }

        /// <summary>
        /// Method that is called on the Awake() method. This is the the first method to be
        /// of the context lifecycle.
        /// It is responsible for creating everything that the context requires to work.
        /// </summary>
        public virtual void Awaked()
        {
        }

        /// <summary>
        /// Coroutine waiting for all implicit intalization before dispatching <c>Start</c>
        /// and starting services.
        /// </summary>
        /// <returns> IEnumerator </returns>
        private IEnumerator WaitFullInitialization()
        {
            // Waiting two frames lets the Awake and Start of other objects, such as mediators and
            // slave contexts, finish before start events are sent and services start.
            yield return null;
            yield return null;
            
            DispatchStartEvents();

            // Singleton services are started again each time a context finishes initializing.
            // StartAsSingleton is expected to cope with being called more than once.
            for ( int i = 0; i < ContextHandler.GetInstance()._singletonServices.Count; ++i )
                ContextHandler.GetInstance()._singletonServices[i].StartAsSingleton();

            for ( int i = 0; i < _services.Count; ++i )
                _services[i].Start();

            // Extension start events run after the context's own start events and after services
            // have started.
            for ( int i=0; i < _extensions.Count; ++i )
                _extensions[i].DispatchStartEvents( _dispatcher );
        }

        /// <summary>
        /// Method that is called just after Bind(). This is the method to call
        /// in order to bind all services.
        /// </summary>
        public virtual void BindServices()
        {
        }

        /// <summary>
        /// This method is called after initalization and bindings is done, it allows
        /// the developper to send events at the start of the context.
        /// </summary>
        public virtual void DispatchStartEvents()
        {
        }

        /// <summary>
        ///  This method is called at the begining of Ondestroy, it allows
        /// the developper to send events just before the destruction of the context.
        /// </summary>
        public virtual void DispatchDestroyEvents()
        {
        }

        /// <summary>
        /// This Method allows you to plug an extension into the context. The extension
        /// then binds its models, controllers and services on the context.
        /// </summary>   
        /// <param name='extension'>the extension to plug</param>
        public void PlugExtension( AbstractContextExtension extension )
        {
            // The extension must be initialized before the bind wrappers run, because every bind
            // call goes through the stored context. The order is models, then controllers, then
            // services.
            extension.Initialize( this );
            _extensions.Add( extension );
            extension.BindExtensionModelsWrapper();
            extension.BindExtensionControllersWrapper();
            extension.BindExtensionServicesWrapper();
        }

        /// <summary>
        /// This method binds a model of the type specified.<p/>
        /// </summary>
        /// <param name='T'>
        /// <c>T</c> is a type that implements <c>IModel</c>.
        /// </param>
        public void BindModel<T>() where T : class, IModel, new()
        {
            _models.AddModel<T>();
        }

        /// <summary>
        /// This method binds a model of the type specified with the one
        /// specified as generic.
        /// </summary>
        /// <param name='T'>
        /// <c>T</c> is an interface that implements <c>IModel</c>.
        /// </param>
        /// <param name='T2'>
        /// <c>T2</c> is an interface that implements <c>T</c>.
        /// </param>
        public void BindModel<T, T2>() where T : IModel where T2 : class, T, new()
        {
            // Only the concrete type T2 is stored, so a lookup by the interface T depends on how
            // ModelCollection resolves types.
            _models.AddModel<T2>();
        }

        /// <summary>
        /// This method duplicates a model of the generic type. This is used
        /// when you want more than one instance of the model.
        /// </summary>
        /// <param name='T'>
        /// <c>T</c> is an interface that implements <c>IModel</c>.
        /// </param>
        public void DuplicateModel<T>() where T : class, IModel, new()
        {
            _models.DuplicateModel<T>();
        }

        /// <summary>
        /// This method unbinds a model of the generic type.
        /// </summary>
        /// <param name='T'>
        /// <c>T</c> is an interface that implements <c>IModel</c>.
        /// </param>
        public void UnbindModel<T>() where T : class, IModel, new()
        {
            _models.RemoveModel<T>();
        }

        /// <summary>
        /// This method binds a model of the type specified as a singleton.
        /// A singleton mean that the model won't be destroyed be destroyed during context switch.
        /// </summary>
        /// <param name='T'>
        /// <c>T</c> is an interface that implements <c>IModel</c>.
        /// </param>
        public void BindModelAsSingleton<T>() where T : class, IModel, new()
        {
            ContextHandler.GetInstance().models.AddModel<T>();
        }

        /// <summary>
        /// This method duplicates a singleton model.
        /// </summary>
        /// <param name='T'>
        /// <c>T</c> is an interface that implements <c>IModel</c>.
        /// </param>
        public void DuplicateModelAsSingleton<T>() where T : class, IModel, new()
        {
            ContextHandler.GetInstance().models.DuplicateModel<T>();
        }

        public void RegisterService( AbstractService service )
        {
            _services.Add( service );
        }

        /// <summary>
        /// Registration is skipped if any singleton service is already assignable to T, including a
        /// subclass of T, so at most one such service is created.
        /// </summary>
        public void RegisterServiceAsSingleton<T>() where T : AbstractService, new()
        {
            for ( int i = 0; i < ContextHandler.GetInstance()._singletonServices.Count; ++i )
                if ( ( ContextHandler.GetInstance()._singletonServices[i] as T ) != null )
                    return;

            ContextHandler.GetInstance()._singletonServices.Add( new T() );
        }

        public void RegisterService( AbstractService service, int serviceID )
        {
            service._serviceId = serviceID;
            RegisterService( service );
        }

        public void UnregisterService( AbstractService service )
        {
            _services.Remove( service );
        }

        public void UnregisterSingletonService( AbstractService service )
        {
            ContextHandler.GetInstance()._singletonServices.Remove( service );
        }

        public AbstractContext BindController<T>( int key ) where T : AbstractController, new()
        {
            // The key is remembered so that a following HookScene call applies to this controller
            // binding.
            _dispatcher.BindController( key, new T() );
            _lastKey = key;
            return this;
        }

        /// <summary>
        /// This only selects the key for later HookScene calls and binds nothing.
        /// </summary>
        public AbstractContext GetControllerBinding( int key )
        {
            _lastKey = key;
            return this;
        }

        public delegate bool HookSceneFunction( Event.IEvent evt );

        /// <summary>
        /// The hook goes to whichever key was last bound or selected. If none has been, that is key
        /// 0.
        /// </summary>
        public AbstractContext HookScene(string name, bool sync = true, HookSceneFunction fct=null)
        {
            _dispatcher.AddHookScene( _lastKey, name, sync, fct );
            return this;
        }

        public void UnBindController<T>( int key ) where T : AbstractController, new()
        {
            if ( _dispatcher.keyToController.ContainsKey( key ) )
            {
                foreach ( AbstractController ctrl in _dispatcher.keyToController[key] )
                {
                    if ( ctrl as T != null )
                    {
                        // Returning right after removing one entry keeps the foreach from
                        // continuing over a list it has changed. Only the first matching
                        // controller is removed.
                        _dispatcher.keyToController[key].Remove( ctrl );
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Focus loss pauses and focus gain resumes both the local services and the shared
        /// singleton services. Slaves get their own callback, so singleton services can be paused
        /// or resumed more than once.
        /// </summary>
        public virtual void OnApplicationFocus( bool focusStatus )
        {
            if ( focusStatus )
            {
                for ( int i = 0; i < _services.Count; ++i )
                    _services[i].Resume();

                for ( int i = 0; i < ContextHandler.GetInstance()._singletonServices.Count; ++i )
                    ContextHandler.GetInstance()._singletonServices[i].Resume();
            }
            else
            {
                for ( int i = 0; i < _services.Count; ++i )
                    _services[i].Pause();

                for ( int i = 0; i < ContextHandler.GetInstance()._singletonServices.Count; ++i )
                    ContextHandler.GetInstance()._singletonServices[i].Pause();
            }
        }
    }
}
