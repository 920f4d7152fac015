/*
 * Base for scene components that read models and services from the current context and report when
 * their models are ready. Start takes the current context and calls Initialize, where a subclass
 * may call WaitModel or WaitDuplicate; each such call on a model still initializing raises a
 * counter and binds ModelReadyHandler. When the counter is zero the mediator is added to the
 * context's ready list, either directly in Start or later from the handler. Without a current
 * context, Start places the mediator in the handler's waiting list instead.
 */
using UnityEngine;
using Ownion.Model;
using Ownion.Context;
using Ownion.Controller;
using Ownion.EventDispatcher;
using Ownion.Service;

namespace Ownion.Mediator
{
	public abstract class AbstractMediator : MonoBehaviour
    {
        public abstract void Initialize();

        private Dispatcher _dispatcher=null;
        /// <summary>
        /// 現在の文脈にあるディスパッチャを手に入れる
        /// </summary>
        public Dispatcher Dispatcher
        {
            get
            {
                // Cached on first access, so the dispatcher of the context current at that moment
                // is kept even if the current context changes later.
                if (_dispatcher == null)
                    _dispatcher = ContextHandler.GetInstance().CurrentContext.dispatcher;
                return _dispatcher;
            }
        }

        /// <summary>
        /// 文脈からモデルを手に入れる
        /// </summary>
        public T GetModel<T>() where T : IModel
        {
            T model = default(T);
            AbstractContext context = ContextHandler.GetInstance().CurrentContext;
            // Lookup order: the handler's global models, then the current context, then each slave
            // context in turn; the first match wins, and default(T) is returned if none has it.
            model = ContextHandler.GetInstance().models.GetModel<T>();

            if (model == null)
                model = context.models.GetModel<T>();

            if (model == null)
            {
                for (int A = 0; A < context.slaves.Count && model == null; A++)
                    model = context.slaves[A].models.GetModel<T>();
            }
            return model;

        }
        /// <summary>
        /// 文脈からモデルを手に入れる、初期化中の場合は準備完了を待つ
        /// </summary>
        public T WaitModel<T>() where T : IWaitableModel, IModel
        {
            T model = GetModel<T>();

            // The model must exist, since its state is read without a check.
            if (model.state == ModelState.INITALIZE)
            {
                _numModelInitializing++;
                model.stateChanged.Bind(ModelReadyHandler);
            }

            return model;
        }


        /// <summary>
        /// インデックスを指定して、文脈からモデルを手に入れる
        /// </summary>
        public T GetDuplicate<T>(int index) where T : IModel
        {
            T model = default(T);
            model = ContextHandler.GetInstance().models.GetDuplicate<T>(index);

            AbstractContext context = ContextHandler.GetInstance().CurrentContext;
            if (model == null)
                model = context.models.GetDuplicate<T>(index);

            if (model == null)
            {
                for (int A = 0; A < context.slaves.Count && model == null; A++)
                    model = context.slaves[A].models.GetDuplicate<T>(index);
            }

            return model;
        }

        /// <summary>
        /// インデックスを指定して、文脈からモデルを手に入れる、初期化中の場合は準備完了を待つ
        /// </summary>
        public T WaitDuplicate<T>(int index) where T : IWaitableModel, IModel
        {
            T model = GetDuplicate<T>(index);

            if (model.state == ModelState.INITALIZE)
            {
                _numModelInitializing++;
                model.stateChanged.Bind(ModelReadyHandler);
            }

            return model;
        }
        /// <summary>
        /// モデルが存在するかどうかを調べる
        /// </summary>
        public bool ModelExists<T>() where T : IModel
        {
            return GetModel<T>() != null;
        }
        int _numModelInitializing = 0;

        private void ModelReadyHandler(ModelState modelState)
        {
            // Only a READY state lowers the count; the mediator is queued once the count reaches
            // zero, and _queued keeps this handler from adding it twice.
            if (modelState == ModelState.READY)
                _numModelInitializing--;
            if (_numModelInitializing == 0 && !_queued)
            {
                _queued = true;
                _context._mediatorReady.Add(this);
            }
        }

        public T GetService<T>() where T : AbstractService
        {
            // Singleton services are searched before the current context's services, so a
            // singleton of the same type hides a context one.
            foreach(AbstractService service in ContextHandler.GetInstance()._singletonServices)
            {
                if (service is T)
                    return (T)service;
            }

            foreach (AbstractService service in ContextHandler.GetInstance().CurrentContext.services)
            {
                if (service is T)
                    return (T)service;
            }
            return default(T);
        }
        public T GetServiceById<T>(int id) where T : AbstractService
        {
            // Only the current context's services are searched; singletons are not matched by id.
            foreach (AbstractService service in ContextHandler.GetInstance().CurrentContext.services)
            {
                if (service is T && service.serviceId == id)
                    return (T)service;
            }
            return default(T);
        }


        internal AbstractContext _context = null;
        bool _queued = false;


        public virtual void Start()
        {
            if (ContextHandler.GetInstance().CurrentContext != null)
            {
                _context = ContextHandler.GetInstance().CurrentContext;
                Initialize();
                // If Initialize started no waits, the mediator is ready at once; otherwise
                // ModelReadyHandler adds it later.
                if (_numModelInitializing == 0)
                    _context._mediatorReady.Add(this);
            }
            else
                ContextHandler.GetInstance().waitingMediators.Add(this);
        }

        public virtual void ModelsReady()
        {
        }

        public virtual void Destroy()
        {
        }
        protected virtual void OnDestroy()
        {
            Destroy();
        }

    }

}
