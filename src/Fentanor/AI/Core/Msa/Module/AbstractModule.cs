/*
 * Base for agent modules: it holds the owning agent in a protected field that subclasses read, and
 * leaves the lifecycle, pause and type hooks to each subclass.
 */
using UnityEngine;
using System;

namespace Fentanor.AI.Core.Msa.Module {
	public abstract class AbstractModule : IModule{

		#region privateMembers

		protected Agent _owner = null;

		#endregion
		
		#region publicAccessors

		public Agent Owner { get{ return _owner;} set{ _owner = value;} }

		#endregion

		#region publicMethods

		public abstract void Initialize(Environment environment);

		public abstract void Update(Environment environment);

		public abstract void Reset();

		public abstract void Pause();

		public abstract void Resume();

		public abstract System.Type Type();

		#endregion
	}
}
