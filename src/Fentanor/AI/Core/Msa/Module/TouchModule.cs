using UnityEngine;
using System;
using Signal;
using Fentanor.Type;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.AI.Core.Msa.Module;
namespace Fentanor.AI.Core.Msa.Module { 
	/// <summary>
	/// Touch module is a module that enables an agent to make contact with the player.
	/// The mouse and toch are supported, for emulating a touch screen using the editor just do not use the CTRL modifier button,
	/// If a context zone is defined with a scale and a numtouch, the motor will be activated only event if the contact zone is touched or clicked( inverse if click is required )
	/// </summary>
	public class TouchModule : AbstractModule {
		/// <summary>
		/// The contact associate 
		/// </summary>
		private Contact _contact = null;
		/// <summary>
		/// The signal used to make the module update
		/// </summary>
		private Signal<Environment> _updateSignal = null;
		/// <summary>
		/// Locomotion component
		/// </summary>
		private LocomotionModule _locomotion = null;
		/// <summary>
		/// Body component
		/// </summary>
		private BodyModule _body = null;
		/// <summary>
		/// The collision box for test purpose
		/// </summary>
		private Bounds _bounds = new Bounds();

		/// <summary>
		/// The signal fired when a click is being performed.
		/// </summary>
		private Signal<Agent> _touchClick = new Signal<Agent>();
		/// <summary>
		/// The signal fired when a touch is being performed.
		/// </summary>
		private Signal<Agent> _touchDown = new Signal<Agent>();
		/// <summary>
		/// The signal fired when a touch ended.
		/// </summary>
		private Signal<Agent> _touchUp = new Signal<Agent>();
		/// <summary>
		/// The position of the touce.
		/// </summary>
		private Vector2 _touchPosition = new Vector2();
		/// <summary>
		/// The position of the mouse.
		/// </summary>
		private Vector3 _mousePosition = new Vector3();

		/// <summary>
		/// The signal dispatched when the boundingZone is crossed by the camera.
		/// </summary>
		private Signal<TouchModule> _enterClickZone = new Signal<TouchModule>();
		/// <summary>
		/// The signal dispatched when the boundingZone stop to be crossed by the camera.
		/// </summary>
		private Signal<TouchModule> _exitClickZone = new Signal<TouchModule>();
		/// <summary>
		/// determine if the touch is active or not
		/// </summary>
		private bool _insideClickZone = false;

		/// <summary>
		/// Gets the contact of the zone.
		/// </summary>
		/// <value>The contact.</value>
		public Contact contact{ get{ return _contact; } }

		/// <summary>
		/// Gets the touch click signal.
		/// </summary>
		/// <value>The touch click.</value>
		public Signal<Agent> touchClick{ get{ return _touchClick; } }
		/// <summary>
		/// Gets the touch down signal.
		/// </summary>
		/// <value>The touch down.</value>
		public Signal<Agent> touchDown{ get{ return _touchDown; } }
		/// <summary>
		/// Gets the touch up signal.
		/// </summary>
		/// <value>The touch up.</value>
		public Signal<Agent> touchUp{ get{ return _touchUp; } }
		/// <summary>
		/// Gets the enter click zone signal.
		/// </summary>
		/// <value>The enter click zone.</value>
		public Signal<TouchModule> enterClickZone{ get{ return _enterClickZone; } }
		/// <summary>
		/// Gets the exit click zone signal.
		/// </summary>
		/// <value>The exit click zone.</value>
		public Signal<TouchModule> exitClickZone{ get{ return _exitClickZone; } }
		
		/// <summary>
		/// Pause the pause on the next update from out of camera view statement. see update
		/// </summary>
		private bool _toPause = false;
		/// <summary>
		/// Determines whether ths module should skip next frame.
		/// </summary>
		private bool _skipNextFrame = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="Fentanor.AI.Core.Msa.Module.TouchModule"/> class.
		/// </summary>
		/// <param name="contact">You context.</param>
		public TouchModule( Contact contact ){
			_contact = contact;
		}// ctor TouchModule
		
		/// <summary>
		/// Skip the next computation of updating.
		/// </summary>
		public void SkipNextFrame(){
			_skipNextFrame = true;
		} // SkipNextFrame
		
		/// <summary>
		/// Force the computation of world coordinate.
		/// </summary>
		public void ForceClickAreaComputation() {
			// Clearing the flag makes the next visible update fire enterClickZone again.
			_insideClickZone = false;
		} // ForceClickAreaComputation

		/// <summary>
		/// Initialize the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize ( Environment environment ){
			// we get the update signal of the environment in order to update the module
			_updateSignal = environment.frameUpdated;
			_locomotion = _owner.GetModule<LocomotionModule>();
			_body = _owner.GetModule<BodyModule>();
			
			// Missing modules are picked up as they are added; the handler unbinds itself once
			// both are present.
			if( _locomotion == null || _body == null ) 
				_owner.moduleAdded.Bind( ModuleAddedHandler );
			// we bound it after otherwise it could cause a exception at this call because of a tag removed...
			if( _body != null ) {
				// Update is only bound once a body exists, since the bounds start from its origin.
				ComputeBounds();
				_updateSignal.Bind( Update );
			} // if
		} // Initialize
		
		/// <summary>
		/// Handle the addition of module to the owner.
		/// </summary>
		/// <param name="addedModuleTuple">Added module tuple.</param>
		private void ModuleAddedHandler( Fentanor.Type.Tuple<Agent, IModule> addedModuleTuple ){
			if( addedModuleTuple.v1 is LocomotionModule )
				_locomotion = addedModuleTuple.v1 as LocomotionModule;
			else if( addedModuleTuple.v1 is BodyModule ) {
				_body = addedModuleTuple.v1 as BodyModule;
				// The handler binds Update itself, so a body that arrives late still gets updated.
				if( _body != null ) {
					ComputeBounds();
					_updateSignal.Bind( Update );
				} // if
			} // else if
			if( _locomotion != null && _body != null )
				_owner.moduleAdded.Unbind( ModuleAddedHandler );
		} // ModuleAddedHandler
		
		/// <summary>
		/// Compute the bounding box.
		/// </summary>
		private void ComputeBounds(){
			// The box is centred at the body origin plus the offset and sized by scale, in world
			// units.
			_bounds.center = _body.Origin + _contact.offset;
			_bounds.size = _contact.scale;
		} // ComputeBounds
		
		/// <summary>
		/// Compute the new bounding box 
		/// </summary>
		public void ComputeBoundsPosition() {
			ComputeBounds();
		} // ComputeBoundsPosition

		/// <summary>
		/// Update the Module.
		/// </summary>
		public override void Update( Environment environment ) {
			// A skipped frame consumes the flag, so only one frame is skipped per request.
			if( Camera.main == null || _contact == null || _skipNextFrame ){
				_skipNextFrame = false;
				return;
			}
			
			// When an actor exists, the box follows it each frame; otherwise it stays where
			// ComputeBounds left it.
			if( _locomotion != null && _locomotion.Actor != null )
				_bounds.center = _locomotion.Actor.position + _contact.offset;
			// optimisation to prevent too much computation
			if( Vector3.SqrMagnitude( _bounds.center - Camera.main.transform.position ) >= _contact.clickableDistance * _contact.clickableDistance  || 
				!GeometryUtility.TestPlanesAABB( GeometryUtility.CalculateFrustumPlanes( Camera.main ), _bounds ) ) {
				if( _insideClickZone ) {
					_insideClickZone = false;
					_exitClickZone.Execute( this );
					// A deferred Pause completes here, once the zone has been left.
					if( _toPause )
						Pause();
				} // not visible but was visible
			} // if
			else {
				if( !_insideClickZone ) {
					_insideClickZone = true;
					_enterClickZone.Execute( this );
				} // visible but was not visible
				if( Application.isMobilePlatform ) {
					// Only single-finger touches count; multi-touch input is ignored.
					if( Input.touchCount == 1 ) {
						Touch touch = Input.touches[0];
						Vector2 position = Input.touches[0].position;
						Ray ray = Camera.main.ScreenPointToRay( position );
						if( touch.phase == TouchPhase.Began ) {
							_touchPosition.Set( position.x, position.y );
							if( _bounds.IntersectRay( ray ) )
								_touchDown.Execute( _owner );
						} // began
						
						if( touch.phase == TouchPhase.Ended ) {
							if( _bounds.IntersectRay( ray ) ) {
								_touchUp.Execute( _owner );
								// The tap counts as a click if the finger moved no more than
								// numPixelToClick pixels; with 2, that is at most 4 squared
								// pixels.
								if( Vector3.SqrMagnitude( _touchPosition - position ) <= _contact.numPixelToClick*_contact.numPixelToClick )
									_touchClick.Execute( _owner );
							} // inside the box
						} // ended
					} // single touch
				} // mobile
				else {
					Vector3 position;
					Ray ray;
					// On desktop, only the left button is used; the down position is kept to test
					// for a click on release.
					if( Input.GetMouseButtonDown( 0 ) ) {
						position = Input.mousePosition;
						ray = Camera.main.ScreenPointToRay( position );
						// mouse down
						_mousePosition.Set( position.x, position.y, position.z );
						if( _bounds.IntersectRay( ray ) )
							_touchDown.Execute( _owner );
					} // begin
					
					if( Input.GetMouseButtonUp( 0 ) ) {
						position = Input.mousePosition;
						ray = Camera.main.ScreenPointToRay( position );
						if( _bounds.IntersectRay( ray ) ) {
							_touchUp.Execute( _owner );
							// Touch down and up are tested separately, so a release inside the box
							// can click even if the press started elsewhere.
							if( Vector3.SqrMagnitude( _mousePosition - position ) <= _contact.numPixelToClick*_contact.numPixelToClick )
								_touchClick.Execute( _owner );
						} // if
					} // end
				} // desktop
			}//else
		} // Update
		
		/// <summary>
		/// Pause the the touch module.
		/// </summary>
		public override void Pause () {
			// we check if the mouse is outside this zone
			if( !_insideClickZone ) {
				// While inside the zone, unbinding is deferred so exitClickZone can still fire
				// before updates stop.
				if( _updateSignal.HasCallback( Update ) )
					_updateSignal.Unbind( Update );
				_toPause = false;
			} // 
			else{ 
				// wait for update, to check if the mouse is outside of the click zone, and only then stop the body
				_toPause = true;
			} // else
		} // Pause
		
		/// <summary>
		/// Resume the Touch module instance.
		/// </summary>
		public override void Resume () {
			if( !_updateSignal.HasCallback( Update ) )
				_updateSignal.Bind( Update );
			_toPause = false;
		} // Resume
		
		/// <summary>
		/// Reset this instance and dispose all signals.
		/// </summary>
		public override void Reset () {
			if( _updateSignal!= null && _updateSignal.HasCallback( Update ) )
				_updateSignal.Unbind( Update );
			// The handler may still be bound if the body or locomotion module never arrived.
			if( _owner.moduleAdded.HasCallback( ModuleAddedHandler ) )
				_owner.moduleAdded.Unbind( ModuleAddedHandler );
			
			_enterClickZone.Dispose();
			_exitClickZone.Dispose();
			// dispose all module's signal
			_touchUp.Dispose();
			_touchDown.Dispose();
			_touchClick.Dispose();
		} // Reset
		
		/// <summary>
		/// Type this instance.
		/// </summary>
		/// <returns>The type.</returns>
		public override System.Type Type (){
			return typeof( TouchModule );
		} // Type
	} // TouchModule : AbstractModule
} // Fentanor.AI.Core.Msa.Module
