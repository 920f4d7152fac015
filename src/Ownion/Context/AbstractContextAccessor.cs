using System;

using Ownion.EventDispatcher;
using Ownion.Model;
using Ownion.Service;

namespace Ownion.Context
{
    // Object that holds all accessors to singletons from the main context
    /// <summary>
    /// This abstract class is a helper that allows the developper to get access to the
    /// current context, to models singleton, to extension singleton and dispatcher.
    /// Any Actor, Controller, Service and ContextExtension are able to use this class.
    /// </summary>
    public abstract class AbstractContextAccessor
    {
        /// <summary>
        /// The dispatcher is read again on each use, so the accessor follows the current context
        /// when it changes.
        /// </summary>
        private Dispatcher _dispatcher = null;

        /// <summary>
        ///  Returns the dispatcher of the current context.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get
            {
                _dispatcher = ContextHandler.GetInstance().CurrentContext.dispatcher;
                return _dispatcher;
            }
        }

        /// <summary>
        /// Lookup order is the singleton models, then the current context, then its slaves in
        /// order. The first non-null result wins, and null means none was found.
        /// </summary>
        public T GetModel<T>() where T : IModel
        {
            T model = default(T);
            model = ContextHandler.GetInstance().models.GetModel<T>(  );

            // This throws if no context has been activated yet.
            AbstractContext context = ContextHandler.GetInstance().CurrentContext;
            
            if ( model == null )
                model = context.models.GetModel<T>();

            if (model == null)
            {
                for ( int i = 0; i < context.slaves.Count && model == null; ++i )
                    model = context.slaves[i].models.GetModel<T>();
            }
            return model;
        }

        public T GetDuplicate<T>( int index ) where T : IModel
        {
            T model = default( T );
            model = ContextHandler.GetInstance().models.GetDuplicate<T>( index );

            AbstractContext context = ContextHandler.GetInstance().CurrentContext;

            if ( model == null )
                model = context.models.GetDuplicate<T>( index );

            if ( model == null )
            {
                for ( int i = 0; i < context.slaves.Count && model == null; ++i )
                    model = context.slaves[i].models.GetDuplicate<T>( index );
            }
            return model;
        }

        public bool ModelExists<T>() where T : IModel
        {
            return GetModel<T>() != null;
        }

        /// <summary>
        /// Singleton services come before context services. The current context's services list
        /// also includes its slaves' services.
        /// </summary>
        public T GetService<T>() where T : AbstractService
        {
            foreach ( AbstractService service in ContextHandler.GetInstance()._singletonServices )
                if ( service as T != null ) return service as T;

            foreach ( AbstractService service in ContextHandler.GetInstance().CurrentContext.services )
                if ( service as T != null ) return service as T;

            return default(T);
        }

        /// <summary>
        /// This returns the first service that is both a T and has the given id. It returns null if
        /// none matches.
        /// </summary>
        public T GetServiceById<T>( int id ) where T : AbstractService
        {
            foreach ( AbstractService service in ContextHandler.GetInstance()._singletonServices )
                if ( service as T != null && service.serviceId == id ) return service as T;

            foreach ( AbstractService service in ContextHandler.GetInstance().CurrentContext.services )
                if ( service as T != null && service.serviceId == id ) return service as T;

            return default(T);
        }
    }
}
