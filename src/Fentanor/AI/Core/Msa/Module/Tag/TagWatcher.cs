using UnityEngine;
using Fentanor.Enum;
using Fentanor.Type;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.AI.Core.Msa.Module;
namespace Fentanor.AI.Core.Msa.Module.Tag {
	/// <summary>
	/// Tag watcher is a class that watch agent and apply a tag following the implement of evaluate
	/// </summary>
	public abstract class TagWatcher {
		/// <summary>
		/// Evaluate the specified owner and tagModule.
		/// </summary>
		/// <param name="owner">Owner.</param>
		/// <param name="tagModule">Tag module.</param>
		public abstract void Evaluate( Agent owner, TagModule tagModule);

		/// <summary>
		/// Read by TagModule to pick the watcher list; fixed at construction.
		/// </summary>
		public UpdateMethod updateMethod{ get{ return _updateMethod; } }
		
		/// <summary>
		/// The tag module is reset and used to apply tag on evaluate function.
		/// </summary>
		private TagModule _tagModule = null;
		
		/// <summary>
		/// The update method is used to determines what kind of call should be made when agent change 
		/// </summary>
		/// <value>The update method.</value>
		private UpdateMethod _updateMethod = UpdateMethod.ON_UPDATE;

		/// <summary>
		/// Initializes a new instance of the <see cref="Fentanor.AI.Core.Msa.Module.Tag.TagWatcher"/> class.
		/// </summary>
		/// <param name="updateMode">Update mode.</param>
		public TagWatcher( UpdateMethod updateMode ) {
			// Determines which TagModule list holds the watcher and therefore when Evaluate is
			// called.
			_updateMethod = updateMode;
		} // ctor TagWatcher
	} // class TagWatcher
}// Fentanor.AI.Core.Msa.Module.Tag
