using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.Enum;
using Fentanor.Type;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.AI.Core.Msa.Module;
using Signal;
namespace Fentanor.AI.Core.Msa.Module.Tag {
	/// <summary>
	/// A tag module is used to give information about an agent like if he is a predator or a preys, or if he is in a specific group ( a specific kind of fishes )
	/// It also define how the agent can be tag by another, see TagWatcher.
	/// </summary>
	public class TagModule : AbstractModule {
		/// <summary>
		/// This section is responsible of the object's tag data storage and accessor
		/// The static key dictionary associate int to string
		/// </summary>
		private static int _nextTagId = 0;
		/// <summary>
		/// Tag to name allow us to found the name from the id, usefull for serialization
		/// </summary>
		private static Dictionary<int, string> _tagIdToTagName = new Dictionary<int, string>();
		/// <summary>
		/// Tag name to allow us to found the id of the tag from its name
		/// </summary>
		private static Dictionary<string, int> _tagNameToTagId = new Dictionary<string, int>();

		/// <summary>
		/// Does the emitter has particular binding for performance sake
		/// The dictionary that store signal for event triggered when the agent receive a specific tag.
		/// </summary>
		private Dictionary<int, Signal<TagModule>> _tagIdAddedToSignal = new Dictionary<int, Signal<TagModule>>();
		/// <summary>
		/// Does the emitter has particular binding for performance sake
		/// The dictionary that store signal for event triggered when the agent lose a specific tag.
		/// </summary>
		private Dictionary<int, Signal<TagModule>> _tagIdRemovedToSignal = new Dictionary<int, Signal<TagModule>>();
		
		/// <summary>
		/// The tag card associate to this module used to pass data, you should not let modify any information in the tag card as it is used only if the setup is made only for his agent.
		/// </summary>
		private TagCard _tagCard = null;
	
		/// <summary>
		/// Signal dispatch on Tag added activated when an agent receive a new tag.
		/// </summary>
		private Signal<TagModule> _tagAdded = new Signal<TagModule>();
		/// <summary>
		/// Signal dispatch on Tag removed activated when an agent lose a new tag.
		/// </summary>
		private Signal<TagModule> _tagRemoved = new Signal<TagModule>();
		/// <summary>
		/// The update used by the module to update all watchers
		/// </summary>
		private Signal<Environment> _updated = null;
		/// <summary>
		/// This is the list of the watcher that manage our agent tag.
		/// </summary>
		private List<TagWatcher> _onCallWatchers = new List<TagWatcher>();
		/// <summary>
		/// Watchers are split by update method so each trigger iterates only its own list.
		/// </summary>
		private List<TagWatcher> _onUpdateWatchers = new List<TagWatcher>();
		private List<TagWatcher> _onActivateWatchers = new List<TagWatcher>();
		private List<TagWatcher> _onMovedWatchers = new List<TagWatcher>();
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Fentanor.AI.Core.Msa.Module.Tag.TagModule"/> class.
		/// </summary>
		/// <param name="tagCard">Tag card.</param>
		public TagModule( TagCard tagCard ) {
			_tagCard = tagCard;
		} // ctor TagModule
		
		/// <summary>
		/// Adds a TagWatcher to this instance.
		/// </summary>
		/// <returns>The tag watcher.</returns>
		/// <param name="tagwatcher">The Tagwatcher.</param>
		public TagModule AddTagWatcher( TagWatcher tagwatcher ) {
			// Any method other than the three checked, ON_ACTIVATE among them, goes to the
			// activate list.
			if( tagwatcher.updateMethod == UpdateMethod.ON_UPDATE )
				_onUpdateWatchers.Add( tagwatcher );
			else if( tagwatcher.updateMethod == UpdateMethod.ON_CALL )
				_onCallWatchers.Add( tagwatcher );
			else if( tagwatcher.updateMethod == UpdateMethod.ON_MOVE )
				_onMovedWatchers.Add( tagwatcher );
			else
				_onActivateWatchers.Add( tagwatcher );
			return this;
		} // AddTagWatcher
		
		/// <summary>
		/// Removes the tag watcher from this instance.
		/// </summary>
		/// <returns>The tag watcher.</returns>
		/// <param name="tagwatcher">The Tagwatcher.</param>
		public TagModule RemoveTagWatcher( TagWatcher tagwatcher ) {
			// Must use the same routing as AddTagWatcher, so a watcher whose updateMethod changed
			// would not be found.
			if( tagwatcher.updateMethod == UpdateMethod.ON_UPDATE )
				_onUpdateWatchers.Remove( tagwatcher );
			else if( tagwatcher.updateMethod == UpdateMethod.ON_CALL )
				_onCallWatchers.Remove( tagwatcher );
			else if( tagwatcher.updateMethod == UpdateMethod.ON_MOVE )
				_onMovedWatchers.Remove( tagwatcher );
			else
				_onActivateWatchers.Remove( tagwatcher );
			return this;
		} // RemoveTagWatcher
		
		/// <summary>
		/// Determines if this instance has the tag watcher specified.
		/// </summary>
		/// <returns><c>true</c> if this instance has the specified tagwatcher; otherwise, <c>false</c>.</returns>
		/// <param name="tagwatcher">The TagWatcher.</param>
		public bool HasTagWatcher( TagWatcher tagwatcher ) {
			if( tagwatcher.updateMethod == UpdateMethod.ON_UPDATE )
				return _onUpdateWatchers.IndexOf( tagwatcher ) != -1;
			else if( tagwatcher.updateMethod == UpdateMethod.ON_CALL )
				return _onCallWatchers.IndexOf( tagwatcher ) != -1;
			else if( tagwatcher.updateMethod == UpdateMethod.ON_MOVE )
				return _onMovedWatchers.IndexOf( tagwatcher ) != -1;
			else
				return _onActivateWatchers.IndexOf( tagwatcher ) != -1;
		} // HasTagWatcher

		/// <summary>
		/// Determines if this instance hastag the specific tag.
		/// </summary>
		/// <returns><c>true</c> if this instance has tag the specified tagId; otherwise, <c>false</c>.</returns>
		/// <param name="tagId">find if the tag is associated to this agent</param>
		public bool HasTag( int tagId ) {
			// Ids come from the shared static registry, so an id means the same tag across all
			// TagModules.
			return _tagCard._tagCloud.Contains( tagId );
		} // HasTag
		
		/// <summary>
		/// Removes a tag from this module.
		/// </summary>
		/// <param name="tagId">The tagId to remove.</param>
		public void RemoveTag( int tagId ) {
			// Removing an absent tag is silent: no signal fires.
			if( _tagCard._tagCloud.Contains( tagId ) ) {
				_tagCard._tagCloud.Remove( tagId );
				// The general signal fires before the per-tag one.
				_tagRemoved.Execute( this );
				if( _tagIdRemovedToSignal.ContainsKey( tagId ) )
					_tagIdRemovedToSignal[ tagId ].Execute( this );
			} // if
		} // RemoveTag
		
		/// <summary>
		/// Adds a tag to this module.
		/// </summary>
		/// <param name="tagId">The tagId to add.</param>
		public void AddTag( int tagId ) {
			// Adding a tag already held fires nothing, so listeners see each change only once.
			if( !_tagCard._tagCloud.Contains( tagId ) ) {
				_tagCard._tagCloud.Add( tagId );
				_tagAdded.Execute( this );
				if( _tagIdAddedToSignal.ContainsKey( tagId ) )
					_tagIdAddedToSignal[ tagId ].Execute( this );
			} // if
		} // AddTag
		
		/// <summary>
		/// Binds the TagModule callback on tag added with a tag id.
		/// This methods prevent us to connect to the signal and then manage the tag on the callback solving performance but mostly performance on big scale somulations like flocking.
		/// </summary>
		/// <param name="tagId">Tag identifier.</param>
		/// <param name="callback">Callback.</param>
		public void BindTagAdded( int tagId, Action<TagModule> callback ) {
			// Per-tag signals are created lazily, so only tags someone listens to cost a
			// dictionary entry.
			if( !_tagIdAddedToSignal.ContainsKey( tagId ) )
				_tagIdAddedToSignal[ tagId ] = new Signal<TagModule>();
			_tagIdAddedToSignal[ tagId ].Bind( callback );
		} // BindTagAdded
		
		/// <summary>
		/// Unbinds the TagModule callback on tag added with a tag id.
		/// Refer to BindTagAdded for more informations
		/// </summary>
		/// <param name="tagId">Tag identifier.</param>
		/// <param name="callback">Callback.</param>
		public void UnbindTagAdded( int tagId, Action<TagModule> callback ) {
			// Unlike Bind, this throws for a tag id that never had a binding.
			if( _tagIdAddedToSignal.ContainsKey( tagId ) )
				_tagIdAddedToSignal[ tagId ].Unbind( callback );
			else
				throw new System.Exception( "This binding does not exist" );
		} // UnbindTagAdded
		
		/// <summary>
		/// Determines if this TagModule instance has a specific binding on tag added with a tag id.
		/// Refer to BindTagAdded for more informations
		/// </summary>
		/// <returns><c>true</c> if this instance has tag added binding the specified tagId and callback; otherwise, <c>false</c>.</returns>
		/// <param name="tagId">Tag identifier.</param>
		/// <param name="callback">Callback.</param>
		public bool HasTagAddedBinding( int tagId, Action<TagModule> callback ) {
			return _tagIdAddedToSignal.ContainsKey( tagId ) && _tagIdAddedToSignal[ tagId ].HasCallback( callback );
		} // HasTagAddedBinding
		
		/// <summary>
		/// Binds the TagModule callback on tag removed with a tag id.
		/// This methods prevent us to connect to the signal and then manage the tag on the callback solving performance but mostly performance on big scale somulations like flocking.
		/// </summary>
		/// <param name="tagId">Tag identifier.</param>
		/// <param name="callback">Callback.</param>
		public void BindTagRemoved( int tagId, Action<TagModule> callback ) {
			if( !_tagIdRemovedToSignal.ContainsKey( tagId ) )
				_tagIdRemovedToSignal[ tagId ] = new Signal<TagModule>();
			_tagIdRemovedToSignal[ tagId ].Bind( callback );
		} // BindTagRemoved
		
		/// <summary>
		/// Unbinds the TagModule callback on tag removed with a tag id.
		/// Refer to BindTagRemoved for more informations
		/// </summary>
		/// <param name="tagId">Tag identifier.</param>
		/// <param name="callback">Callback.</param>
		public void UnbindTagRemoved( int tagId, Action<TagModule> callback ) {
			if( _tagIdRemovedToSignal.ContainsKey( tagId ) )
				_tagIdRemovedToSignal[ tagId ].Unbind( callback );
			else
				throw new System.Exception( "This binding does not exist" );
		} // UnbindTagRemoved
		
		/// <summary>
		/// Determines if this TagModule instance has a specific binding on tag removed with a tag id.
		/// Refer to BindTagRemoved for more informations
		/// </summary>
		/// <returns><c>true</c> if this instance has tag removed binding the specified tagId and callback; otherwise, <c>false</c>.</returns>
		/// <param name="tagId">Tag identifier.</param>
		/// <param name="callback">Callback.</param>
		public bool HasTagRemovedBinding( int tagId, Action<TagModule> callback ) {
			return _tagIdRemovedToSignal.ContainsKey( tagId ) && _tagIdRemovedToSignal[ tagId ].HasCallback( callback );
		} // HasTagRemovedBinding

		/// <summary>
		/// Initialize the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize ( Environment environment ) {
			// we get the update signal of the environment in order to update the module
			_updated = environment.updated;
			
			// Names are mapped to ids through static maps shared by every TagModule, so ids are
			// assigned in order of first sight across all agents, starting at 0.
			for( int i = 0; i < _tagCard.tags.Count; i++ ) {
				int tagId;
				if( !_tagNameToTagId.ContainsKey( _tagCard.tags[i] ) ) {
					// The post-increment gives the current counter as the id and then advances it;
					// ids are never reused.
					tagId = _nextTagId++;
					_tagIdToTagName[ tagId ] = _tagCard.tags[i];
					_tagNameToTagId[ _tagCard.tags[i] ] = tagId;
				} // if
				int tagIdFound = _tagNameToTagId[ _tagCard.tags[i] ]; // added so we could add both way tag. see the using statement to unparse tag for serialization
				
				// Duplicate names in the card collapse to a single id in the cloud.
				if( !_tagCard._tagCloud.Contains( tagIdFound ) )
					_tagCard._tagCloud.Add( tagIdFound );
			} // for
			// we bind it after otherwise it could cause a exception at this call because of a tag removed...
			_updated.Bind( Update );
		} // Initialize
		
		/// <summary>
		/// Gets the tag identifier from a tag name.
		/// </summary>
		/// <returns>The tag identifier.</returns>
		/// <param name="tagName">Name to search the associated id.</param>
		public int GetTagId( string tagName ) {
			// -1 is never assigned as an id, so it safely means "unknown".
			if( _tagNameToTagId.ContainsKey( tagName ) )
				return _tagNameToTagId[ tagName ];
			else
				return -1;
		} // GetTagId
		
		/// <summary>
		/// Gets the tag name from a tag identifier.
		/// </summary>
		/// <returns>The tag name.</returns>
		/// <param name="tagId">Identifier to search the associated name.</param>
		public string GetTagName( int tagId ) {
			if( _tagIdToTagName.ContainsKey( tagId ) )
				return _tagIdToTagName[ tagId ];
			else
				return null;
		} // GetTagName

		/// <summary>
		/// Pause this instance.
		/// </summary>
		public override void Pause () {
			if( _updated != null && _updated.HasCallback( Update ) )
				_updated.Unbind( Update );
		} // Pause

		/// <summary>
		/// Resume this instance.
		/// </summary>
		public override void Resume () {
			if( _updated != null && !_updated.HasCallback( Update ) )
				_updated.Bind( Update );
			// Activate watchers run on every Resume, even when Update was already bound.
			EvaluateWatcher( _onActivateWatchers );
		} // Resume
		
		/// <summary>
		/// Update the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Update (Environment environment) {
			// Only ON_UPDATE watchers run per tick; the call and activate lists need an explicit
			// trigger.
			EvaluateWatcher( _onUpdateWatchers );
		} // Update
		
		/// <summary>
		/// Evaluates on update watchers.
		/// </summary>
		public void EvaluateAllWatchers() {
			EvaluateWatcher( _onActivateWatchers );
			EvaluateWatcher( _onUpdateWatchers );
			EvaluateWatcher( _onCallWatchers );
			EvaluateWatcher( _onMovedWatchers );
		}
		
		/// <summary>
		/// Evaluates on call watchers.
		/// </summary>
		public void EvaluateOnCallWatchers() {
			EvaluateWatcher( _onCallWatchers );
		}
		
		private void EvaluateWatcher( List<TagWatcher> watchers ) {
			// A watcher that adds or removes watchers of the same method while being evaluated
			// would break the foreach.
			foreach( TagWatcher watcher in watchers )
				watcher.Evaluate( _owner, this );
		}
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void Reset (){
			if( _updated != null && _updated.HasCallback( Update ) )
				_updated.Unbind( Update );
			// dispose all signals
			// The keys are only read while iterating; the dictionaries are cleared after the loop
			// to avoid changing them mid-enumeration.
			foreach( int key in _tagIdAddedToSignal.Keys ) {
				_tagIdAddedToSignal[key].Dispose();
			}
			foreach( int key in _tagIdRemovedToSignal.Keys ) {
				_tagIdRemovedToSignal[key].Dispose();
			}
			_tagIdAddedToSignal.Clear();
			_tagIdRemovedToSignal.Clear();
		} // Reset

		/// <summary>
		/// Type the specified environment.
		/// </summary>
		/// <returns>The type.</returns>
		public override System.Type Type (){
			return typeof( TagModule );
		}
	}// TagModule : AbstractModule
}// Fentanor.AI.Core.Msa.Module.Tag
