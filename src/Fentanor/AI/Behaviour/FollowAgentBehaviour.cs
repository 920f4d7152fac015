/*
 * Keeps the owning agent near another agent, either trailing it or holding an offset slot beside
 * it. The constructor turns the optimal distance and offset into squared thresholds. Initialize
 * caches both agents' modules and binds two actions, CheckDistance and SearchPath. CheckDistance
 * picks a target point and sets the target speed or stops. SearchPath moves toward that point
 * through the navmesh or directly. Each action ends by calling ActionTerminate with the other
 * action's name, so the two hand control back and forth.
 */
using Fentanor.AI.Core;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.AI.Core.Msa.Module.Reactive;
using UnityEngine;

namespace Fentanor.AI.Behaviour
{
    public class FollowAgentBehaviour : AbstractReactiveBehaviour
    {
        private Agent _followedAgent        = null;
        private float _sqrDistToStart       = 1f;
        private float _sqrOptimalDist       = 0f;

        private LocomotionModule _locomotion        = null;
        private NavigationModule _navigation        = null;
        private BodyModule       _followedBody      = null;
        private LocomotionModule _followedLocomotion = null;

        private float   _optimalDist            = 0f;
        private Vector3 _targetPosition         = new Vector3();
        private Vector3 _normalizedOffset       = new Vector3();
        private float   _magnitudeOffset        = 0f;
        private float   _bodySqrMagnitude       = 0f;

        public FollowAgentBehaviour(Agent followedAgent, float optimalDist, Vector3 offset)
        {
            _followedAgent      = followedAgent;
            // The offset is split into a unit direction and a length so it can be rotated by the
            // followed agent's orientation later. For example, optimalDist 3 with offset (0,0,4)
            // gives length 4, direction (0,0,1), _optimalDist 7 and _sqrOptimalDist 49.
            _magnitudeOffset    = Vector3.Magnitude(offset);
            _normalizedOffset   = offset.normalized;
            _optimalDist        = optimalDist + _magnitudeOffset;
            _sqrOptimalDist     = _optimalDist * _optimalDist;
        }

        public override void Initialize(Agent owner)
        {
            // Both agents are expected to carry BodyModule and LocomotionModule, because their
            // fields are dereferenced here and in CheckDistance; NavigationModule may be absent
            // and is null-checked in SearchPath.
            _followedLocomotion = _followedAgent.GetModule<LocomotionModule>();
            _locomotion         = owner.GetModule<LocomotionModule>();
            _navigation         = owner.GetModule<NavigationModule>();
            _followedBody       = _followedAgent.GetModule<BodyModule>();

            BodyModule body     = owner.GetModule<BodyModule>();
            // A bounding radius of 0.5 gives 0.25; this is the inner dead zone where a running
            // agent is stopped.
            _sqrDistToStart     = body.Body.boundingSphereRadius * body.Body.boundingSphereRadius;

            // This is the squared contact distance: both radii plus one unit. For example, radii
            // 0.5 and 0.5 give (0.5+0.5+1)^2 = 4, so the owner halts within 2 units of the
            // followed agent.
            _bodySqrMagnitude   = Mathf.Pow(body.Body.boundingSphereRadius + _followedBody.Body.boundingSphereRadius + 1f, 2f);

            bindAction(CheckDistance,   "checkDistance");
            bindAction(SearchPath,      "searchPath");
        }

        private void CheckDistance(Agent owner)
        {
            float distToTarget;
            // All distances stay squared so they compare against the squared thresholds without a
            // square root.
            float distToFollowed        = Vector3.SqrMagnitude(owner.actor.position - _followedLocomotion.Actor.position);
            // When farther than the optimal distance, the owner heads straight for the followed
            // agent; otherwise it aims at the offset slot rotated into the followed agent's
            // facing.
            if (distToFollowed > _sqrOptimalDist)
                _targetPosition         = _followedLocomotion.Actor.position;
            else
                _targetPosition         = _followedLocomotion.Actor.position + (_followedLocomotion.Actor.orientation * _normalizedOffset) * _magnitudeOffset;
            // The target's height is replaced by the terrain height at its x and z, so the squared
            // distance ignores vertical offset from the ground.
            if (_locomotion.engine.useTerrainHeight)
               _targetPosition = new Vector3(_targetPosition.x, Type.TerrainUtils.GetHeight(_locomotion.engine.terrain, _targetPosition.x, _targetPosition.z, true), _targetPosition.z);
            distToTarget                = Vector3.SqrMagnitude(_targetPosition - _locomotion.Actor.position);
            // The branch order sets priority: being too close to the followed body wins over every
            // distance-to-target case.
            if (distToFollowed < _bodySqrMagnitude)
            {
                _locomotion.engine.targetSpeed = 0.0f;
                ActionTerminate("searchPath");
            }
            else if (distToTarget > _optimalDist * _optimalDist)
            {
                // When the target lies beyond the optimal range, the owner runs at max speed to
                // catch up.
                _locomotion.engine.targetSpeed = _locomotion.engine.maxSpeed;
                ActionTerminate("searchPath");
            }
            else if ((distToTarget < _optimalDist * _optimalDist && distToTarget > _sqrDistToStart) && _locomotion.running)
            {
                // In the band between the dead zone and the optimal range, while running, speed
                // matches the followed agent. Closer than the dead zone, a running owner is
                // stopped instead.
                _locomotion.engine.targetSpeed = _followedLocomotion.engine.speed;
                ActionTerminate("searchPath");
            }
            else if (_locomotion.running)
                _locomotion.Stop();
        }

        private void SearchPath(Agent owner)
        {
            // Without a NavigationModule or navmesh, the owner falls back to a straight MoveTo
            // followed by Restore.
            if (_navigation != null && _navigation.gps.navmesh != null)
            {
                _navigation.FindPathTo(_targetPosition, _navigation.gps.navmesh, true);
            }
            else
            {
                _locomotion.MoveTo(_targetPosition);
                _locomotion.Restore();
            }
            ActionTerminate("checkDistance");
        }
    }
}
