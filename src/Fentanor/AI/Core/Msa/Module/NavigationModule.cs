using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Signal;

using Fentanor.AI.Core;

using QuaneNia;
using Fentanor.Type;
using Fentanor.Type.Shape;
using Fentanor.Collections;
using Fentanor.Enum;

namespace Fentanor.AI.Core.Msa.Module {

	/// <summary>
	/// The navigation module takes care of computing and following the optimal path to follow toward a destination.
	/// This module solely intervene to change a given path direction in order to make smooth path correction.
	/// If path correction is not activated, this module does not intervene at all to change the moving actor direction.
	/// If you're looking for the moving object real direction, you should refer to the locomotion module. 
	/// </summary>
	public class NavigationModule : AbstractModule {
	
		#region variables
		
		BodyModule _body = null;
		Gps _gps = null;
		public Gps gps{get{return _gps;}}
		LocomotionModule _locomotion = null;
		
		Signal<Environment> _updateEndedSignal = null;
		Signal<Environment> _updateSignal = null;

		bool _enable = false;
		
		bool _manualCorrection = false;

		Graph<Vector3> _waypointsGraph = null;
		Graph<Capsule> _navigationZone = null;
		Graph<Polygon> _navmesh = null;
		float _directionCorrectionScale = 1f;
		
		float _originalAngularSpeed = 0f;
		GraphNode<Vector3> _currentTargetNode = null;
		GraphNode<Vector3> _lastNode = null;
		GraphNode<Vector3> _hermiteNextNode = null;
		GraphNode<Vector3> _hermiteLastNode = null;
		Graph<Vector3> _hermitePositionList = new Graph<Vector3>(true);
		HermiteCurve _hermite = new HermiteCurve(0, 0, 0, 0, 0, 0);
		
		List<uint> _nearCapsulesId = new List<uint>();
		
		public GraphNode<Polygon> currentPolygon{get{return _currentPolygon;}}
		GraphNode<Polygon> _currentPolygon = null;
		GraphNode<Polygon> _insidePolygon = null;
		GraphNode<Polygon> _lastStartPolygon = null;
		GraphNode<Polygon> _lastEndPolygon = null;
		int _currentPolygonSegment = 0;
		public int currentPolygonSegment{get{return _currentPolygonSegment;}}
		
		uint _currentSegmentId = 0;
		Vector3 _currentSectorNormal = default(Vector3);
		Vector3 _currentWaypointNormal = default(Vector3);
		
		Signal<uint> _synchronized = new Signal<uint>();
		
		Signal<uint> _enteredLockZone = new Signal<uint>();
		Signal<uint> _leftLockZone = new Signal<uint>();
		
		Signal<uint> _exitNavMesh = new Signal<uint>();
		Signal<uint> _enterNavMesh = new Signal<uint>();
		
		Signal<NavigationModule> _autoCorrectionChanged = new Signal<NavigationModule>();
		Signal<GraphNode<Vector3>> _currentWaypointChanged = new Signal<GraphNode<Vector3>>();
		Signal<NavigationModule> _destinationReached = new Signal<NavigationModule>();
		Signal<NavigationModule> _correctionLimitReached = new Signal<NavigationModule>();
		Signal<NavigationModule> _navmeshLeft = new Signal<NavigationModule>();
		Signal<NavigationModule> _navmeshEntered = new Signal<NavigationModule>();
		Signal<NavigationModule> _navAreaChanged = new Signal<NavigationModule>();

		#endregion

		#region Constructor

		/// <summary>
		/// This module handles the navigation associated to an actor.
		/// </summary>
		/// <param name="gps">Global positionning system definition.</param>
		public NavigationModule(Gps gps){
			_gps = gps;
		}

		#endregion

		#region Control & query

		/// <summary>
		/// This method disabled all smooth path following and path correction. The module will stop applying path correction on the locomotion.
		/// </summary>
		public void Disable() {
			// Auto-correction is switched off before the update callback is unbound.
			if(autoCorrect) autoCorrect = false;
			if(_enable){
				_enable = false;
				DisableNavigationZone();
				_updateSignal.Unbind(FixedUpdate);
			}
		}
		
		/// <summary>
		/// Use this method to enable path correction and smooth path finding for a given path.
		/// It will nonetheless not compute the path correction if the auto-correct property is set to false.
		/// </summary>
		public void Enable() {
			if(!_enable){
				_enable = true;
				_updateSignal.Bind(FixedUpdate);
			}
		}

		/// <summary>
		/// If true, the module will apply path correction on the locomotion.
		/// </summary>
		public bool autoCorrect{
			get{return _locomotion.autoCorrect;}
			set{
				if(_locomotion.autoCorrect != value){
					_locomotion.autoCorrect = value;
					_autoCorrectionChanged.Execute(this);
				}
			}
		}

		#endregion
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize(Environment environment){

			_body = Owner.GetModule<BodyModule>();
			_locomotion = _owner.GetModule<LocomotionModule>();
			_updateEndedSignal = environment.updateEnded;
			_updateSignal = environment.updated;
			environment.Proxy.RegisterGps(_owner, _gps);
			environment.Proxy.RegisterMessageCallback(_owner, MessageType.COMPUTE_NAVMESH, _synchronized);
			environment.Proxy.RegisterMessageCallback(_owner, MessageType.COMPUTE_NAVZONE, _synchronized);
			environment.Proxy.RegisterMessageCallback(_owner, MessageType.ENTER_NAVMESH, _enterNavMesh);
			environment.Proxy.RegisterMessageCallback(_owner, MessageType.EXIT_NAVMESH, _exitNavMesh);
			environment.Proxy.RegisterMessageCallback(_owner, MessageType.ENTER_LOCKED_ZONE, _enteredLockZone);
			environment.Proxy.RegisterMessageCallback(_owner, MessageType.EXIT_LOCKED_ZONE, _leftLockZone);
			
			//initialize path module
			//wait for all needed modules
			if(_body == null || _locomotion == null){
				_owner.moduleAdded.Bind(ModuleAddedHandler); 
			} else {
				_originalAngularSpeed = _locomotion.engine.angularSpeed;
				InitializePath();
			}
			
		}

		// triggered when an other module has been added to the parent actor
		void ModuleAddedHandler(Fentanor.Type.Tuple<Agent, IModule> tuple){
			if(tuple.v1 is LocomotionModule) _locomotion = (LocomotionModule)tuple.v1;
			if(tuple.v1 is BodyModule) _body = (BodyModule)tuple.v1;
			
			// as soon as all needed modules have been found, we can start the initialisation process.
			if(_body != null && _locomotion != null){
				_owner.moduleAdded.Unbind(ModuleAddedHandler);
				_originalAngularSpeed = _locomotion.engine.angularSpeed;
				InitializePath();
			}
		}

		// initialize the paths from the information in the GPS
		void InitializePath(){
			Environment env = _owner.environment as Environment;
			if(_gps.startPath.enable) {
				_gps.waypointGraph = env.pathManager.GetWaypointsGraph(_gps.startPath.pathName);
				if(_gps.waypointGraph != null && _gps.startPath.followAtStart) FollowPath(_gps.waypointGraph);
			} else if(_gps.startNavzone.enable) {
				_gps.navigationZone = env.navzoneManager.GetWaypointsGraph(_gps.startNavzone.pathName);
				if(_gps.navigationZone != null && _gps.startNavzone.followAtStart) NavigationZone(_gps.navigationZone);
			} else if(_gps.startNavmesh.enable) {
				_gps.navmesh = env.navmeshManager.GetWaypointsGraph(_gps.startNavmesh.pathName);
				if(_gps.navmesh != null && _gps.startNavmesh.followAtStart) NavMesh(_gps.navmesh);
			}
		}
		
		// state controlled locmotion methodS -----------------------------------------
		
		/// <summary>
		/// Follows a path described as a stack of vector3.
		/// </summary>
		/// <param name="waypoints">stack of vector 3 describing the path to follow.</param>
		/// <param name="loop">If set to <c>true</c> the path is looped.</param>
		public void FollowPath(Stack<GraphNode<Vector3>> waypoints, bool loop){
			
			// we create a graph graph that contains waypoints to follow
			Graph<Vector3> tempGraph = new Graph<Vector3>(true);
			int n = 0;
			// Popping yields the stack top first, so nodes are chained in pop order and the first
			// popped point is the start.
			while(waypoints.Count > 0) {
				tempGraph.AddNode(new GraphNode<Vector3>(waypoints.Pop().Content));
				if(n>0) tempGraph.BindNodes(tempGraph.Nodes[n-1], tempGraph.Nodes[n]);
				n ++;
			}
			
			// if loop, we link back the graph to close the loop
			if(tempGraph.Nodes.Count > 1 && loop) tempGraph.BindNodes(tempGraph.Nodes[tempGraph.Nodes.Count-1], tempGraph.Nodes[0]);
			
			FollowPath(tempGraph);
		}
		
		/// <summary>
		/// Follows the path described by an array of Vector3.
		/// </summary>
		/// <param name="waypoints">an array containing Vector3 describing the path.</param>
		/// <param name="loop">If set to <c>true</c> the path is looped.</param>
		public void FollowPath(List<Vector3> waypoints, bool loop){
			Graph<Vector3> tempGraph = new Graph<Vector3>(true);

			for(int i=0 ; i<waypoints.Count ; i++) {
				tempGraph.AddNode(new GraphNode<Vector3>(waypoints[i]));
				if(i>0) tempGraph.BindNodes(tempGraph.Nodes[i-1], tempGraph.Nodes[i]);
			}
			
			if(tempGraph.Nodes.Count > 1 && loop) tempGraph.BindNodes(tempGraph.Nodes[tempGraph.Nodes.Count-1], tempGraph.Nodes[0]);
			
			FollowPath(tempGraph);
		}

		/// <summary>
		/// Follows the specified waypoint Graph starting by its current node.
		/// </summary>
		/// <param name="waypointsGraph">Waypoint graph to follow.</param>
		public void FollowPath(Graph<Vector3> waypointsGraph) {
			FollowPath(waypointsGraph, waypointsGraph.CurrentNode);
		}
		
		/// <summary>
		/// Follows the specified waypoint Grah starting by the passed start node.
		/// </summary>
		/// <param name="waypointsGraph">Waypoints graph.</param>
		/// <param name="startNode">Starting graph node.</param>
		public void FollowPath(Graph<Vector3> waypointsGraph, GraphNode<Vector3> startNode) {
			
			// Make sure navzone and navmesh are disabled
			DisableNavigationZone();
			DisableNavMesh();
			
			Enable();
			autoCorrect = true;
			_navigationZone = null;
			_waypointsGraph = waypointsGraph;
			_currentTargetNode = startNode;
			_hermiteLastNode = startNode;
			_hermiteNextNode = null;
			
			// MoveTo is issued before binding so the arrival handler responds only to arrivals on
			// this path; unbinding first prevents duplicate bindings.
			_locomotion.MoveTo(startNode.Content, true);
			if(_locomotion.Actor.destinationReached.HasCallback(ActorStoppedOnPath)) _locomotion.Actor.destinationReached.Unbind(ActorStoppedOnPath);
			_locomotion.Actor.destinationReached.Bind(ActorStoppedOnPath);
		}

		/// <summary>
		/// Stop to follow the current path.
		/// </summary>
		public void StopCurrentPath() {
			DisableNavMesh();
			DisableWaypointsGraph();
			DisableNavigationZone();
		}
		
		/// <summary>
		/// Find and compute the next waypoint to move toward, according to the current path and hermite curve settings. 
		/// </summary>
		Vector3 ComputeNextWaypoint() {
			GraphNode<Vector3> nextNode = null;
			GraphNode<Vector3> targetNode = null;
			
			GraphNode<Vector3> currentNode = _currentTargetNode;
			float curWeight = float.MaxValue;
			// Picks the outgoing edge with the lowest weight. On ties a coin flip may replace the
			// earlier choice, so among several equal edges later ones are favoured. With no edges
			// the target becomes null, which ends the path.
			for(int i=0 ; i<currentNode.Edges.Count ; i++) {
				if(currentNode.Edges[i].weight < curWeight) {
					targetNode = currentNode.Edges[i].endNode;
					curWeight = currentNode.Edges[i].weight;
				} else if(currentNode.Edges[i].weight == curWeight){
					if(UnityEngine.Random.Range(0,2)==0)
						targetNode = currentNode.Edges[i].endNode;
				}
			}
			
			nextNode = targetNode;
			
			_lastNode = _currentTargetNode;
			_currentTargetNode = nextNode;
			
			// When the last sample of a hermite curve is passed (ghost nodes have no further
			// edge), jump to the real waypoint the curve was built toward.
			if(_gps.hermiteInterpolation && nextNode == null && _lastNode.ghost && _hermiteNextNode != null){
				nextNode = _hermiteNextNode;
				_currentTargetNode = _hermiteNextNode;
			}
			
			if(nextNode != null) return nextNode.Content;
			return Vector3.zero;
		}

		// triggered when the actor has stopped at a destination point on a path => path is over
		void ActorStoppedOnPath(IActor actor){
			if(_currentTargetNode != null){
				if(!_currentTargetNode.ghost) _currentWaypointChanged.Execute(_currentTargetNode);
				MoveToNextWaypoint();
			}
		}

		void LocomotionRestoredHandler(LocomotionModule locomotion){
		}

		// find next waypoint to move toward, according to hermite settings and current target node.
		void MoveToNextWaypoint() { 
			Vector3 target = ComputeNextWaypoint();
			
			// Hermite interpolation system
			if(_gps.hermiteInterpolation && _currentTargetNode != null && _currentTargetNode != _hermiteNextNode && !_currentTargetNode.ghost){
				_hermitePositionList.Clear();
				if(_hermiteNextNode != null) _hermiteLastNode = _hermiteNextNode;
				_hermiteNextNode = _currentTargetNode;
				// A waypoint tagged "breakSmoothness" is reached in a straight line instead of a
				// curve.
				if(!_currentTargetNode.DataContainer.Get<bool>("breakSmoothness", false)){
					// The start tangent is the actor's current heading times speed and
					// hermiteScale, so the curve leaves the previous waypoint in the direction the
					// actor already moves.
					_hermite.Set(	_hermiteLastNode.Content.x, _hermiteLastNode.Content.z,
						_hermiteNextNode.Content.x, _hermiteNextNode.Content.z,
						_hermiteLastNode.Content.x + _locomotion.Actor.direction.x * _locomotion.engine.speed * _gps.hermiteScale, _hermiteLastNode.Content.z + _locomotion.Actor.direction.z * _locomotion.engine.speed * _gps.hermiteScale);
					GraphNode<Vector3> previousNode = null;
					// Produces hermiteSample ghost nodes at s = 0, 1/n, ... below 1, for example 4
					// samples give s = 0, 0.25, 0.5, 0.75; the end point itself is not sampled and
					// is reached through _hermiteNextNode. A hermiteSample of zero or less would
					// never advance s.
					for(float s=0 ; s<1 ; s+=1f/_gps.hermiteSample){
						GraphNode<Vector3> nd = new GraphNode<Vector3>(new Vector3(_hermite.GetX( s ), _locomotion.Actor.position.y, _hermite.GetY( s )));
						nd.ghost = true;
						_hermitePositionList.AddNode(nd);
						if(previousNode != null){
							_hermitePositionList.BindNodes(previousNode, nd);
						}
						previousNode = nd;
					}
					
					_currentTargetNode = _hermitePositionList.Nodes[0];
					target = _currentTargetNode.Content;
				}
			}
			
			// DESTINATION REACHED!
			if(_currentTargetNode == null){
				DisableWaypointsGraph();
				
				if(_locomotion.stopWhenDestinationReached) _locomotion.Stop();
				else _locomotion.MoveForward();
				
				_destinationReached.Execute(this);
				
			} else {
				_locomotion.Restore();
				_locomotion.MoveTo(target, true);
			}
		}

		// Deactivate the waypoint graph
		void DisableWaypointsGraph() {
			_currentTargetNode = null;
			_hermiteLastNode = null;
			_lastNode = null;
			_hermiteNextNode = null;
			autoCorrect = false;
			_waypointsGraph = null;
			if(_locomotion.Actor.destinationReached.HasCallback(ActorStoppedOnPath)) _locomotion.Actor.destinationReached.Unbind(ActorStoppedOnPath);
		}

		// deactivate the navmesh
		void DisableNavMesh() {
			if(_navmesh != null) NavMesh(null);
			_navmesh = null;
		}

		// deactivate the navzone
		void DisableNavigationZone () {
			if(_navigationZone != null) NavigationZone(null);
			_navigationZone = null;
		}
		
		/// <summary>
		/// Copies the normals in place into the locomotion fields, keeping the same vector
		/// instances.
		/// </summary>
		void ReportNormals () {
			if(_locomotion!= null){
				_locomotion._normal.Set(_currentWaypointNormal.x, _currentWaypointNormal.y, _currentWaypointNormal.z);
				_locomotion._sectorNormal.Set(_currentSectorNormal.x, _currentSectorNormal.y, _currentSectorNormal.z);
			}
		}
		
		#region Navmesh methods ------------------------------------------
		
		/// <summary>
		/// Activates the navmesh smooth navigation engine for the current bipede.
		/// </summary>
		/// <param name="navmesh">Navmesh</param>
		public void NavMesh (Graph<Polygon> navmesh){
			Environment environment = _owner.environment as Environment;
			_directionCorrectionScale = 10;
			// If other type of navigation is activated, turn it off
			if(_navigationZone != null && navmesh != null) NavigationZone(null);
			
			// if a navmesh was previously set
			if(_navmesh != null){
				_navmesh.changed.Unbind(NavMeshChangedHandler);
				environment.Proxy.UnLoadNavMesh(_navmesh);
				
			} else {
				_synchronized.Bind(SynchronizedNavmeshNavigationHandler);
				_enterNavMesh.Bind(EnterNavMeshHandler);
				_exitNavMesh.Bind(ExitNavMeshHandler);
				_locomotion.changed.Bind(LocomotionChangedWithNavMeshHandler);
				_updateEndedSignal.Bind(Update);
			}
			
			_navmesh = navmesh;
			DisableWaypointsGraph();
			
			if(_navmesh != null){
				environment.Proxy.LoadNavMesh(_navmesh);
				_navmesh.changed.Bind(NavMeshChangedHandler);
				_locomotion.stopped.Bind(MoveActorForward);
				Enable();
			} else {
				_locomotion.stopped.Unbind(MoveActorForward);
				DisableNavMesh();
				_locomotion.changed.Unbind(LocomotionChangedWithNavMeshHandler);
				_synchronized.Unbind(SynchronizedNavmeshNavigationHandler);
				_enterNavMesh.Unbind(EnterNavMeshHandler);
				_exitNavMesh.Unbind(ExitNavMeshHandler);
				_updateEndedSignal.Unbind(Update);
			}
		}
		
		#endregion ---------------------------------------------------------
		
		#region Navzone methods ---------------------------------------------
		
		/// <summary>
		/// Activates navigation zone smooth navigation for computing smooth path.
		/// </summary>
		/// <param name="navigationZone">Navigation zone.</param>
		public void NavigationZone (Graph<Capsule> navigationZone){
			Environment environment = _owner.environment as Environment;
			
			
			if(_navmesh != null && navigationZone != null) NavMesh(null);
			
			// se the capsule tree
			if(_navigationZone != null){
				_navigationZone.changed.Unbind(NavigationZoneChangedHandler);
				environment.Proxy.UnLoadNavigationZone(_navigationZone);
				_navigationZone.graphNodeLocked.Unbind(NavigationZoneLockedHandler);
			}
			else {
				_synchronized.Bind(SynchronizedNavigationHandler);
				_locomotion.changed.Bind(LocomotionChangedWithNavZoneHandler);
				_updateEndedSignal.Bind(Update);
			}
				
			_navigationZone = navigationZone;
			DisableWaypointsGraph();
			
			if(_navigationZone != null){
				// The correction scale is read from the first capsule only; an empty zone gives 0,
				// so no push along the axis.
				_directionCorrectionScale = _navigationZone.Nodes.Count > 0 ? _navigationZone.Nodes[0].DataContainer.Get<float>("orientationCorrectionScale") : 0;
				environment.Proxy.LoadNavigationZone(_navigationZone);
				_navigationZone.changed.Bind(NavigationZoneChangedHandler);
				_locomotion.stopped.Bind(MoveActorForward);
				_navigationZone.graphNodeLocked.Bind(NavigationZoneLockedHandler);
				Enable();
			} else {
				_locomotion.stopped.Unbind(MoveActorForward);
				DisableNavigationZone();
				_locomotion.changed.Unbind(LocomotionChangedWithNavZoneHandler);
				_synchronized.Unbind(SynchronizedNavigationHandler);
				_updateEndedSignal.Unbind(Update);
			}
		}

		// Capsule activated or disable dynamically along graph
		void NavigationZoneLockedHandler (int graphNodeId) {
			GraphNode<Capsule> nd = _navigationZone.GetNodeById(graphNodeId);
			
			// cancel change initial transaction
			_navigationZone.graphNodeLocked.StopExecution();
			
			// actiavte/deactivate capsule inside engine
			if(!nd.locked) _owner.environment.Proxy.EnableCapsule((uint)graphNodeId);
			else _owner.environment.Proxy.DisableCapsule((uint)graphNodeId);
		}
		
		// The navigation zone was updated geometrically
		void NavigationZoneChangedHandler (int graphId) {
			// Unloading before reloading makes the engine rebuild from the updated geometry.
			_owner.environment.Proxy.UnLoadNavigationZone(_navigationZone);
			_owner.environment.Proxy.LoadNavigationZone(_navigationZone);
		}

		// The navmesh was updated geometrically
		void NavMeshChangedHandler (int graphId) {
			_owner.environment.Proxy.UnLoadNavMesh(_navmesh);
			_owner.environment.Proxy.LoadNavMesh(_navmesh);
		}

		// locomotion was changed	
		void LocomotionChangedWithNavZoneHandler (Environment environment) {
			environment.Proxy.ComputeNavZone(_owner);
		}
		
		void LocomotionChangedWithNavMeshHandler (Environment environment) {
			environment.Proxy.ComputeNavMesh(_owner);
		}
		
		void EnterNavMeshHandler (uint feedbackId){
			// stop correction while we are inside a polygon
			autoCorrect = false;
			_currentPolygon = null;
			_navmeshEntered.Execute(this);
		}
		
		// The actor is exiting a navmesh on the last segment of a polygon
		void ExitNavMeshHandler (uint feedbackId){
			// The feedback id packs two 16-bit fields: the upper half is the polygon id and the
			// lower half the segment id. For example 0x00030002 gives polygon 3, segment 2.
			uint polygonID = (feedbackId >> 16) & 65535;
			uint segmentID = feedbackId & 65535;
	
			_currentPolygon = _navmesh.GetNodeById((int)polygonID);
			_currentSegmentId = segmentID;
			
			Polygon poly = _currentPolygon.Content;
			Vector3 p0 = poly.points[(int)segmentID];
			// The modulo wraps the last segment back to the first point, so segment i always runs
			// from point i to point i+1 of a closed polygon.
			Vector3 p1 = poly.points[((int)segmentID+1)%poly.points.Count];
			Vector3 normal = poly.normals[(int)segmentID];
			
			_navmeshLeft.Execute(this);
			
			_insidePolygon = null;
			autoCorrect = _gps.startNavmesh.autoCorrect;
			
			// The polygon is kept only while correcting, since the synchronisation handler
			// corrects only against a non-null current polygon.
			if(!autoCorrect)
				_currentPolygon = null;
			else if(Vector3.Dot(normal, _locomotion.Actor.direction) > _gps.correctionLimitAngle){
					_currentPolygonSegment = (int)segmentID;
					_correctionLimitReached.Execute(this);
			}
		}
		
		void SynchronizedNavmeshNavigationHandler (uint feedbackId){
			// Only the upper 16 bits (the polygon id) are used here; the segment id in the lower
			// half is ignored, and the segment recorded on exit is reused below.
			uint polygonID = (feedbackId >> 16) & 65535;
			insidePolygon = _navmesh.GetNodeById((int)polygonID);
			
			if(_currentPolygon != null && !_locomotion._static && !_manualCorrection && autoCorrect){

				// let's go for correction
				// ------------------------
				Polygon poly = _currentPolygon.Content;
				Vector3 unitVector = poly.unitVectors[(int)_currentSegmentId];
				Vector3 p0 = poly.points[(int)_currentSegmentId];
				Vector3 p1 = poly.points[((int)_currentSegmentId+1)%poly.points.Count];
				Vector3 normal = poly.normals[(int)_currentSegmentId];
	
				p0.y = _locomotion.Actor.position.y;
				p1.y = p0.y;
				// The double cross product projects the actor-to-p1 offset onto the plane
				// perpendicular to the edge, giving the perpendicular offset from the edge line;
				// center is then the actor's foot point on that line.
				Vector3 v = Vector3.Cross(Vector3.Cross(p1 - _locomotion.Actor.position, unitVector), unitVector);
				
				Vector3 center = _locomotion.Actor.position - v;
	
				Vector3 mirrorA = p1 - center;
				
				Vector3 reflectVector = Vector3.Reflect(_locomotion.Actor.direction, -normal);
				Vector3 centerEdge = poly.center - (p0 + p1) / 2;
				float corrF = Mathf.Sign(Vector3.Dot(_locomotion.Actor.direction, mirrorA));
				
				// The steering point sits one unit back across the edge normal, on the edge line,
				// then moves along the edge by the correction scale, in the direction the actor
				// already faces along the edge (corrF is the sign).
				Vector3 wayPoint = _locomotion.Actor.position - normal - v + unitVector * _directionCorrectionScale * corrF;
				wayPoint.y = _locomotion.Actor.position.y;
				_locomotion.Restore();
				_locomotion.MoveTo(wayPoint, true);
			}
		}

		// Synchronization method for the navigation zone
		void SynchronizedNavigationHandler (uint feedbackId){
			// Look for near capsules.
			_owner.environment.Proxy.NearCapsuleList(_owner.id, ref _nearCapsulesId);
			
			// some capsules where found
			if(_nearCapsulesId.Count > 0) {
				
				// Search found capsule on selected tree (it could be one of the locked tree
				GraphNode<Capsule> capsuleNode = null;
				// The first near capsule that belongs to this zone is used; ids from other graphs
				// return null and are skipped.
				for(int i=0 ; i<_nearCapsulesId.Count && capsuleNode == null; i++) 
					capsuleNode = _navigationZone.GetNodeById((int)_nearCapsulesId[i]);
				
				if(capsuleNode == null) {
					return;
				}
				
				// let's takle capsule flow
				Capsule capsule = capsuleNode.Content;
				// Same perpendicular projection as in the navmesh handler, here onto the capsule
				// axis u, so center is the actor projected onto the axis.
				Vector3 v = Vector3.Cross(Vector3.Cross(capsule.p1 - _locomotion.Actor.position, capsule.u), capsule.u);
				Vector3 center = _locomotion.Actor.position - v;
				Vector3 mirrorA = capsule.p0 - center;
				Vector3 mirrorB = capsule.p1 - center;
				
				// capsule flow
				//------------
				if(Vector3.Dot(mirrorA, mirrorB) < 0) {
					
					float corrF = 1;
					
					// With flux correction on, corrF stays 1 and the actor is always pushed toward
					// p1; otherwise it keeps whichever axis direction it already faces.
					if(!_gps.navZoneFluxCorrection){
						corrF = Mathf.Sign(Vector3.Dot(_locomotion.Actor.direction, mirrorB));
					}
					
					_locomotion.MoveTo(_locomotion.Actor.position - v + capsule.u * _directionCorrectionScale * corrF, true);
					
				} else {
					
					float distA =  Vector3.Distance(capsule.p0, center);
					float distB =  Vector3.Distance(capsule.p1, center);
					
					// Actor looking at P0
					if(distA < distB) _locomotion.MoveTo(capsule.p0 + capsule.u * _directionCorrectionScale, true);
					
					// Actor looking at P1
					else {
						GraphNode<Capsule> unlockedNode = null;
						// Picks the first neighbouring capsule that is not locked; locked
						// neighbours are treated as impassable.
						for(int i=0 ; i<capsuleNode.Edges.Count && unlockedNode == null ; i++){
							if(!capsuleNode.Edges[i].endNode.locked) unlockedNode = capsuleNode.Edges[i].endNode;
						}

						// there are no other undisabled segment
						if(unlockedNode == null) _locomotion.MoveTo(capsule.p1 - capsule.u * _directionCorrectionScale, true);
						
						// a next segment is available
						else {
							GraphNode<Capsule> nextSeg = unlockedNode;
							_locomotion.MoveTo(nextSeg.Content.p0 + nextSeg.Content.u * _directionCorrectionScale, true);
						}
					}
				}
				
				_locomotion.Restore();
				
			}
		}
		
		#endregion ---------------------------------------------
		
		#region Path finding methods ------------------------------------------
		/// <summary>
		/// Find the optimal path toward a destination on the provided navmesh.
		/// </summary>
		/// <param name="destination">Destination point.</param>
		/// <param name="navmesh">Navmesh.</param>
		/// <param name="follow">Follow the computed path if true.</param>
		public List<Vector3> FindPathTo(Vector3 destination, Graph<Polygon> navmesh, bool follow = true) {
			
			// The previous start and end polygons seed the search, so repeated queries near the
			// same spot stay cheap; 50 bounds the exploration.
			GraphNode<Polygon> start = Navmesh.NavmeshUtils.ExploreNeighborhood(navmesh, _lastStartPolygon, _locomotion.Actor.position, 50);
			GraphNode<Polygon> end = Navmesh.NavmeshUtils.ExploreNeighborhood(navmesh, _lastEndPolygon, destination, 50);
			_lastStartPolygon = start;
			_lastEndPolygon = end;
			
			List<Vector3> result = Navmesh.NavmeshUtils.FindPath(start, end, _locomotion.Actor.position, destination, _body.Body.boundingSphereRadius);
			
			if(result.Count > 0 && follow){
				_locomotion.Restore();
				FollowPath(result, false);
			}
			
			return result;
		}
		
		/// <summary>
		/// Find the optimal path toward a destination on the provided navigation graph.
		/// </summary>
		/// <param name="destination">Destination point.</param>
		/// <param name="waypointGraph">Waypoint graph.</param>
		/// <param name="follow"><c>true</c> to follow the computed path.</param>
		public List<Vector3> FindPathTo(Vector3 destination, Graph<Vector3> waypointGraph, bool follow = true) {
			
			// nearest Graph Nodes
			GraphNode<Vector3> start = waypointGraph.GetNearestNodeFrom (_locomotion.Actor.position);
			GraphNode<Vector3> end = waypointGraph.GetNearestNodeFrom (destination);
			
			List<Vector3> result = new List<Vector3>();
			
			Stack<GraphNode<Vector3>> path = Pathfinding.AStar<Vector3>.GetPath(start, end);
			
			if(path == null || path.Count == 0) return result;
			
			// The start node is added first; the returned stack is expected to hold the remaining
			// nodes in walking order.
			result.Add(start.Content);
			while(path.Count > 0) {
				GraphNode<Vector3> pathSegment = path.Pop();
				result.Add(pathSegment.Content);
			}
			
			if(result.Count > 0 && follow){
				_locomotion.Restore();
				FollowPath(result, false);
			}
			
			return result;
		}
		
		#endregion

		#region Flux methods

		void MoveActorForward (LocomotionModule locomotion) {
			locomotion.Restore();
			locomotion.MoveForward();
		}
		
		#endregion
		
		/// <summary>
		/// This method has to be called on update
		/// </summary>
		public void FixedUpdate(Environment environment){
			if(_currentTargetNode != null) {
				if(_lastNode != null){
					while(_currentTargetNode.ghost && Vector3.Dot(_currentTargetNode.Content - _locomotion.Actor.position, _currentTargetNode.Content - _lastNode.Content) <= 0 ) MoveToNextWaypoint();
				} else {
					// With no previous node, the start node is skipped when it already lies behind
					// the actor relative to its first outgoing edge. The distance is compared
					// against the squared bounding radius as it stands.
					if(_currentTargetNode.Edges.Count > 0 && Vector3.Dot(_currentTargetNode.Content - _locomotion.Actor.position, _currentTargetNode.Edges[0].endNode.Content - _currentTargetNode.Content) <= 0
					   && Vector3.Distance(_currentTargetNode.Content, _locomotion.Actor.position) > _body.Body._sqrBoundingSphereRadius)
						MoveToNextWaypoint();
				}
			}
		} 

		public override void Update(Environment environment){
			
			if(_navigationZone != null || _navmesh != null) {
				if(_nearCapsulesId.Count > 0 || _currentPolygon != null){
					if(!autoCorrect){
						// Entering a correction area scales angular and target speed once; the
						// guard on autoCorrect keeps this from compounding every frame.
						_locomotion.engine.angularSpeed *= _gps.rotationCorrectionFactor;
						_locomotion.engine.targetSpeed *= _gps.speedCorrectionFactor;
						autoCorrect = true;
						
					}
				} else {
					if(autoCorrect){
						// Leaving divides by the same factors to undo the change; a factor of zero
						// would divide by zero.
						_locomotion.engine.angularSpeed /= _gps.rotationCorrectionFactor;
						_locomotion.engine.targetSpeed /= _gps.speedCorrectionFactor;
						autoCorrect = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns module navigation.
		/// </summary>
		public override System.Type Type(){
			return typeof(NavigationModule);
		}
		
		public override void Pause(){

		}
		
		public override void Resume(){

		}

		/// <summary>
		/// Reset this instance to its initial state.
		/// </summary>
		public override void Reset(){

			if(_owner.moduleAdded.HasCallback(ModuleAddedHandler)) _owner.moduleAdded.Unbind(ModuleAddedHandler);
			if(_navigationZone != null){
				if(_navigationZone.changed.HasCallback(NavigationZoneChangedHandler)) _navigationZone.changed.Unbind(NavigationZoneChangedHandler);
				if(_navigationZone.graphNodeLocked.HasCallback(NavigationZoneLockedHandler)) _navigationZone.graphNodeLocked.Unbind(NavigationZoneLockedHandler);
			}
			if(_locomotion != null && _locomotion.changed.HasCallback(LocomotionChangedWithNavZoneHandler)) _locomotion.changed.Unbind(LocomotionChangedWithNavZoneHandler);
			if(_locomotion != null && _locomotion.changed.HasCallback(LocomotionChangedWithNavMeshHandler)) _locomotion.changed.Unbind(LocomotionChangedWithNavMeshHandler);
			if(_navmesh != null && _navmesh.changed.HasCallback(NavMeshChangedHandler)) _navmesh.changed.Unbind(NavMeshChangedHandler);
			if(_updateEndedSignal != null && _updateEndedSignal.HasCallback(Update)) _updateEndedSignal.Unbind(Update);
			if(_locomotion != null && _locomotion.stopped.HasCallback(MoveActorForward)) _locomotion.stopped.Unbind(MoveActorForward);
			if(_owner.actor != null && _owner.actor.destinationReached.HasCallback(ActorStoppedOnPath)) _owner.actor.destinationReached.Unbind(ActorStoppedOnPath);
			
			_autoCorrectionChanged.Dispose();
			_destinationReached.Dispose();
			_synchronized.Dispose();
			_enteredLockZone.Dispose();
			_leftLockZone.Dispose();
			
			if(_updateSignal.HasCallback(FixedUpdate)) _updateSignal.Unbind(FixedUpdate);
		}
		
		/// <summary>
		/// Signal triggered when the current waypoint changed.
		/// </summary>
		public Signal<GraphNode<Vector3>> WaypointChanged {
			get{return _currentWaypointChanged;}
		}
		
		public Signal<NavigationModule> DestinationReached {
			get{return _destinationReached;}
		}
		
		public Signal<NavigationModule> autoCorrectChanged {
			get{return _autoCorrectionChanged;}
		}
		
		public Signal<NavigationModule> correctionLimitReached {
			get{return _correctionLimitReached;}
		}

		public Signal<uint> enteredLockZone{get{return _enteredLockZone;}}
		public Signal<uint> leftLockZone{get{return _leftLockZone;}}
		public Signal<NavigationModule> navmeshLeft{get{return _navmeshLeft;}}
		public Signal<NavigationModule> navmeshEntered{get{return _navmeshEntered;}}
		public bool insideNavZone{get{return _navigationZone != null;}}
		public bool manualCorrection{get{return _manualCorrection;} set{_manualCorrection = value;}}
		public Signal<NavigationModule> navAreaChanged{get{return _navAreaChanged;}}
		public Graph<Vector3> currentWaypointGraph{get{return _waypointsGraph;}}
		public GraphNode<Polygon> insidePolygon{
			get{return _insidePolygon;} 
			set{
				if(value != _insidePolygon){
					_insidePolygon = value;
					_navAreaChanged.Execute(this);
				}
			}
		}
	}
}
