/*
 * Routes events by id to controllers and to callback signals, and loads scenes hooked to events.
 * Dispatch first forwards the event to slave dispatchers, handing them its loaded-scene set, then
 * merges pending controller bindings, fires matching scene hooks, runs the bound controllers and
 * finally applies pending unbindings. BroadcastDown takes the same path down through the slaves
 * but executes the callback signal instead. Controller changes go through pending lists so that
 * the active list is not altered while it is being run.
 */
using System;
using System.Collections.Generic;
using Ownion.Event;
using Signal;
using Ownion.Controller;
using Ownion.Context;
using Ownion.Debug;
using UnityEngine.SceneManagement;
using System.Linq;

namespace Ownion.EventDispatcher
{
    public class Dispatcher
    {
        /// <summary>
        /// Three parallel tables: active controllers, controllers waiting to be added at the start
        /// of the next Dispatch, and controllers waiting to be removed at its end.
        /// </summary>
        Dictionary<int, List<AbstractController>> _keyToController = new Dictionary<int, List<AbstractController>>();
        Dictionary<int, List<AbstractController>> _keyToAddController = new Dictionary<int, List<AbstractController>>();
        Dictionary<int, List<AbstractController>> _keyToRemoveController = new Dictionary<int, List<AbstractController>>();

        /// <summary>
        /// Scene hooks are kept as three lists per key, aligned by index: scene name, load mode
        /// flag and optional condition.
        /// </summary>
        Dictionary<int, List<string>> _keyToHookScene = new Dictionary<int, List<string>>();
        Dictionary<int, List<bool>> _keyToHookSceneSync = new Dictionary<int, List<bool>>();
        Dictionary<int, List<AbstractContext.HookSceneFunction>> _keyToHookSceneCondition = new Dictionary<int, List<AbstractContext.HookSceneFunction>>();
        Dictionary<int, Signal<IEvent>> _keyToCallback = new Dictionary<int, Signal<IEvent>>();
        public Dictionary<int, List<AbstractController>> keyToController { get { return _keyToController; } }
        public Dictionary<int, Signal<IEvent>> keyToCallback { get { return _keyToCallback; } }
        List<Dispatcher> _slaves = new List<Dispatcher>();
        
        internal List<Dispatcher> slaves { get { return _slaves; } }

        HashSet<string> _loadedScene = new HashSet<string>();

        private void CheckKey(int key)
        {
            // The callback table is the marker: a key missing from it gets all four tables created
            // together, so later lookups by that key do not fail.
            if (!_keyToCallback.ContainsKey(key))
            {
                _keyToCallback[key] = new Signal<IEvent>();
                _keyToController[key] = new List<AbstractController>();
                _keyToAddController[key] = new List<AbstractController>();
                _keyToRemoveController[key] = new List<AbstractController>();
            }
        }

        public void BindCallback(int key, Action<IEvent> callback)
        {
            CheckKey(key);
            _keyToCallback[key].Bind(callback);
        }
        public void BindController(int key, AbstractController controller)
        {
            CheckKey(key);
            // Takes effect at the next Dispatch of any key, which moves the controller into the
            // active list before controllers run.
            _keyToAddController[key].Add(controller);
        }

        public void UnbindCallback(int key, Action<IEvent> callback)
        {
            CheckKey(key);
            if(_keyToCallback[key].HasCallback(callback))
                _keyToCallback[key].Unbind(callback);
        }
        public void UnbindController(int key, AbstractController controller)
        {
            CheckKey(key);
            // Applied after the controllers of the next Dispatch have run, so an active controller
            // still runs during that Dispatch if its key matches.
            _keyToRemoveController[key].Add(controller);
        }
        
        public void AddHookScene(int key, string name, bool sync, AbstractContext.HookSceneFunction fct)
        {
            if(!_keyToHookScene.ContainsKey(key))
            {
                _keyToHookScene[key] = new List<string>();
                _keyToHookSceneSync[key] = new List<bool>();
                _keyToHookSceneCondition[key] = new List<AbstractContext.HookSceneFunction>();
            }
            _keyToHookScene[key].Add(name);
            _keyToHookSceneSync[key].Add(sync);
            _keyToHookSceneCondition[key].Add(fct);
        }
        public void Dispose()
        {
            foreach(var s in _keyToCallback.Values)
                s.Dispose();
            _keyToCallback.Clear();
            _keyToController.Clear();
            _keyToAddController.Clear();
            _keyToRemoveController.Clear();
            foreach (var s in _slaves)
                s.Dispose();
            _slaves.Clear();
        }
        
        public void Dispatch(IEvent evt)
        {
            int ident = evt.id;
            for (int A = 0; A < _slaves.Count; A ++ )
            {
                // Each slave is given this dispatcher's set, so the whole tree shares one record
                // of loaded scenes.
                _slaves[A]._loadedScene = _loadedScene;
                _slaves[A].Dispatch(evt);
            }

            foreach (int s in _keyToAddController.Keys)
            {
                foreach(AbstractController controller in _keyToAddController[s])
                {
                    _keyToController[s].Add(controller);
                }
                _keyToAddController[s].Clear();

            }

            // Hooks and controllers are considered only for keys set up by a bind or unbind call;
            // hooks on other keys are kept but not fired.
            if (!_keyToController.ContainsKey(ident))
            {
            }
            else
            {
                if(_keyToHookScene.ContainsKey(ident))
                {
                    List<int> remove = new List<int>();
                    for (int A = 0; A < _keyToHookScene[evt.id].Count; A ++)
                    {
                        string name = _keyToHookScene[ident][A];
                        bool sync = _keyToHookSceneSync[ident][A];
                        AbstractContext.HookSceneFunction condition = _keyToHookSceneCondition[ident][A];
                        // A null condition fires the hook on every event with this key.
                        if(condition == null || (condition != null && condition(evt)))
                        {
                            // A scene already in the set is not loaded again, but the hook is
                            // still removed.
                            if (!_loadedScene.Contains(name))
                            {
                                if (sync)
                                    SceneManager.LoadScene(name, LoadSceneMode.Additive);
                                else
                                    SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
                                _loadedScene.Add(name);
                            }
                            // Inserting at the front leaves the indices in descending order, so
                            // each RemoveAt does not shift those still to come; matches at 0 and 2
                            // give [2, 0].
                            remove.Insert(0, A);
                        }
                    }
                    for(int A = 0; A < remove.Count; A ++)
                    {
                        _keyToHookScene[ident].RemoveAt(remove[A]);
                        _keyToHookSceneSync[ident].RemoveAt(remove[A]);
                        _keyToHookSceneCondition[ident].RemoveAt(remove[A]);
                    }
                    if(_keyToHookScene[evt.id].Count == 0)
                    {
                        _keyToHookScene.Remove(ident);
                        _keyToHookSceneSync.Remove(ident);
                        _keyToHookSceneCondition.Remove(ident);
                    }
                }

                List<AbstractController> loopable = _keyToController[ ident];

                for (int A = 0; A < loopable.Count; A++)
                {
                    AbstractController controller = loopable[A];
                    // Initialize, and through it CreationComplete, runs once per controller;
                    // Reset, the event assignment and Execute run on every dispatch.
                    if (!controller.initialized)
                        controller.Initialize();
                    controller.Reset();
                    controller.evt = evt;
                    controller.Execute();
                }
            }
            foreach (int s in _keyToRemoveController.Keys)
            {
                foreach (AbstractController controller in _keyToRemoveController[s])
                {
                    int index = _keyToController[s].IndexOf(controller);
                    // A controller that was never active for this key is skipped.
                    if (index == -1)
                    {
                        continue;
                    }
                    _keyToController[s].RemoveAt(index);
                }
                _keyToRemoveController[s].Clear();
            }
             
        }
        public void BroadcastDown(IEvent evt)
        {
            for (int A = 0; A < _slaves.Count; A++)
            {
                _slaves[A].BroadcastDown(evt);
            }

            if (!_keyToCallback.ContainsKey(evt.id))
            {
            }
            else
            {
                // Only the callbacks bound to this event id run; controllers are not touched.
                _keyToCallback[evt.id].Execute(evt);
            }
        }

    }
}
