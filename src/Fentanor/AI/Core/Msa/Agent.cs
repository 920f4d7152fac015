/*
 * Holds an agent's modules, at most one per type, and links the agent to its actor, environment,
 * job and team. Adding or removing a module fires moduleAdded or moduleRemoved. Setting a non-null
 * environment replays moduleAdded for every current module, so listeners attached at that point
 * see modules added earlier. Reset resets each module and clears the environment, and Destroy also
 * drops the actor and the module list.
 */
using System.Collections.Generic;

using IPoolItem = Fentanor.Collections.IPoolItem;
using IModule = Fentanor.AI.Core.Msa.Module.IModule;

using Fentanor.Type;

using Signal;

namespace Fentanor.AI.Core.Msa
{
	public class Agent : IPoolItem
	{

		private Signal<Tuple<Agent, IModule>> _moduleAdded = null;
		private Signal<Tuple<Agent, IModule>> _moduleRemoved = null;
		private IEnvironment _environment = null;
		private static uint _ids = 0;
		/// <summary>
		/// Ids come from a shared counter and increase from 0 in creation order.
		/// </summary>
		private uint _id = _ids++;
		private IActor _actor = null;
		private List<IModule> _modules = null;
		private Job _job = null;
		private Team _team = null;
		private Signal<Agent> _removed = null;
		private Signal<Agent> _added = null;

		public Agent()
		{
			_modules = new List<IModule>();
			_moduleAdded = new Signal<Tuple<Agent, IModule>>();
			_moduleRemoved = new Signal<Tuple<Agent, IModule>>();
			_removed = new Signal<Agent>();
			_added = new Signal<Agent>();
		}

		public Team team
		{
			get { return _team; }
			internal set { _team = value; }
		}

		public Job job
		{
			get { return _job; }
			set { _job = value; }
		}

		public Signal<Agent> removed
		{
			get { return _removed; }
		}

		public Signal<Agent> added
		{
			get { return _added; }
		}

		public List<IModule> modules
		{
			get { return _modules; }
		}

		public Signal<Tuple<Agent, IModule>> moduleAdded
		{
			get {return _moduleAdded;}
		}

		public Signal<Tuple<Agent, IModule>> moduleRemoved
		{
			get {return _moduleRemoved;}
		}

		public uint id
		{
			get { return _id; }
		}

		public IActor actor
		{
			get {return _actor;}
			set {_actor = value;}
		}
		
		public IEnvironment environment
		{
			get {return _environment;}
			set 
			{
				_environment = value;
				if(_environment != null)
				{
					// Replays every existing module as added, once per assignment of a non-null
					// environment.
					foreach(IModule module in _modules) _moduleAdded.Execute(new Tuple<Agent, IModule>(this, module));
				}
			}
		}

		/// <summary>
		/// Duplicates are detected through GetModule&lt;T&gt;, so a module counts as present only
		/// if its Type() equals T exactly; a second module of the same type throws.
		/// </summary>
		public void AddModule<T>(T module) where T : IModule
		{
			if(GetModule<T>() == null) {
				module.Owner = this;
				_modules.Add(module);
				_moduleAdded.Execute(new Tuple<Agent, IModule>(this, module));
			}
			else
			{
				throw new UnityEngine.UnityException("A module can't be added twice.");
			}
		}

		/// <summary>
		/// Gets a module.
		/// </summary>
		/// <returns>The module.</returns>
		public T GetModule<T>() where T : IModule
		{
			System.Type memberType = typeof(T);
			// Linear scan returning the first module whose Type() equals typeof(T), or default
			// (null) when none matches.
			foreach(IModule module in _modules) if(memberType == module.Type()) return (T)module;
			return default(T);
		}

		/// <summary>
		/// Remove an existing module.
		/// </summary>
		public void RemoveModule<T>() where T : IModule
		{
			// Throws when no module of type T exists, instead of doing nothing.
			IModule module = GetModule<T>();
			
			if(module != null) 
			{
				_modules.Remove(module);
				_moduleRemoved.Execute(new Tuple<Agent, IModule>(this, module));
			}
			else
			{
				throw new UnityEngine.UnityException("No modules match the given type.");
			}
		}

		/// <summary>
		/// Modules stay in the list and no moduleRemoved signal fires.
		/// </summary>
		public virtual void Reset()
		{
			foreach(IModule module in _modules) module.Reset();
			_environment = null;
		}

		public void Destroy()
		{
			Reset();
			_actor = null;
			// The list is cleared without firing moduleRemoved.
			_modules.Clear();
		}

		public override string ToString()
		{
			return _id.ToString();
		}
	}
}
