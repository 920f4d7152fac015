using UnityEngine;

using System;
using System.Collections.Generic;
using Ownion.Mediator;
using Ownion.Model;
using Ownion.Service;

namespace Ownion.Context
{
    /// <summary>
    /// Handle the different contexts of the application. Is aimed to be used as a
    /// singleton in the application.
    /// </summary>
    public class ContextHandler
    {
        private List<AbstractContext>      _contexts = new List<AbstractContext>();
        private List<AbstractMediator>     _waitingMediators = new List<AbstractMediator>();
        private ModelCollection            _models = new ModelCollection();

        private AbstractContext            _currentContext = null;

        internal List<AbstractService>     _singletonServices = new List<AbstractService>();
        private static ContextHandler      _instance = null;

        /// <summary>
        /// Private constructor. Use method <c>GetInstance</c> instead.
        /// </summary>        
        private ContextHandler(){}

        /// <summary>
        /// Returns the singleton instance of the context handler.
        /// </summary>
        public static ContextHandler GetInstance()
        {
            // The instance is created lazily and without a lock, which assumes it is only used
            // from Unity's main thread.
            if ( _instance == null ) {
                _instance = new ContextHandler();
            }
            
            return _instance;
        }

        /// <summary>
        /// Returns the singleton models.
        /// </summary>
        public ModelCollection models { get { return _models; } }

        /// <summary>
        /// Returns the list of mediators waiting for registration.
        /// </summary>
        public List<AbstractMediator> waitingMediators { get { return _waitingMediators; } }

        /// <summary>
        /// Returns the current context.
        /// </summary>
        public AbstractContext CurrentContext { get { return _currentContext; } }

        /// <summary>
        /// Removes the context.
        /// </summary>
        /// <param name="context">
        /// <c>AbstractContext</c> is the context to remove of the middleware.
        /// </param>
        public void RemoveContext( AbstractContext context )
        {
            _contexts.Remove( context );
            // When the current context is removed, its first slave is promoted and leaves the removed
            // context's list, so it keeps its dispatcher. The other slaves stay in that list.
            if( context == _currentContext )
            {
                _currentContext = null;
                if ( context.slaves.Count > 0 )
                {
                    _currentContext = context.slaves[0];
                    context.RemoveSlaveContext( _currentContext );
                }
            }
            else if ( _currentContext != null )
                _currentContext.RemoveSlaveContext( context );
        }

        /// <summary>
        /// Adds a new context in the middleware.
        /// </summary>
        /// <param name="context">
        /// <c>AbstractContext</c> is the context to add.
        /// </param>
        public void RegisterNewContext( AbstractContext context )
        {
            // Registering the same context twice is ignored.
            if( _contexts.IndexOf( context ) == -1 )
            {
                _contexts.Add( context );
            }
        }

        /// <summary>
        /// Activates the context and initializes the waiting mediators.
        /// </summary>
        /// <param name="context">
        /// <c>AbstractContext</c> is the context to activate.
        /// </param>        
        public void ActivateContext( AbstractContext context )
        {
            // Only the first activated context becomes current. Every later one is nested as a
            // slave under it.
            if ( _currentContext == null ) {
                _currentContext = context;
            }
            else {
                _currentContext.AddSlaveContext( context );
            }

            // Mediators created before any context was active are bound to the current context,
            // which is the master and not necessarily the context being activated.
            foreach( AbstractMediator mediator in _waitingMediators ) {
                mediator._context = _currentContext;
                mediator.Initialize();
            }
            _waitingMediators.Clear();
        }

        /// <summary>
        /// Resets all the singleton models, removing all singleton models.
        /// </summary>
        public void ResetSingletonModel()
        {
            // This does the same as Dispose: both dispose the singleton model collection.
            _models.Dispose();
        }

        /// <summary>
        /// Disposes the singleton models.
        /// </summary>
        public void Dispose()
        {
            _models.Dispose();
        }
    }
}
