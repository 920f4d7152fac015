/*
 * Runs a worker loop that answers spatial queries for AI agents: visibility, hearing, activation
 * range, navigation zones and navmesh polygons. Producers put Message objects in messagesQueue,
 * and Process drains that queue once per wake-up. It runs the cheap bookkeeping types first (type
 * at or below UPDATE) and then the heavier queries. Each handler copies agent properties from the
 * shared AiThreadDecorator under agentPropertyLock and queries one of four octrees owned by this
 * thread. It writes results back under the same lock and posts a Message on the decorator's
 * answersQueue under answersQueueLock. Initialize must run before Process, because the octrees
 * stay null until then.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using System.Threading;

using Fentanor.Collections;
using Fentanor.Enum;
using Fentanor.Type;
using Fentanor.Type.Shape;

using Plane = Fentanor.Type.Plane;

namespace Fentanor.AI.Core.Msa.ThreadProxy
{
    using Utils = Fentanor.Type.Utils;

    /// <summary>
    /// Owns the octrees and per-agent bookkeeping that only the Process loop touches. It shares
    /// agent properties, results and answer messages with the decorator through that object's
    /// locks.
    /// </summary>
    internal class AiThread
    {

        /// <summary>
        /// Bit masks stored with each entry of _octTree and passed to its queries, so one tree can
        /// hold both visible bodies and sound emitters while a query picks only one kind. The other
        /// trees add and query with uint.MaxValue.
        /// </summary>
        private enum MASKS
        {
            VISIBILITY_MASK = 1,
            AUDIO_MASK = 2
        }

        /// <summary>
        /// Key offsets within _octTree: an agent's visual entry uses its own id and its audio entry
        /// uses id + 10000, so the two entries of one agent get different keys.
        /// </summary>
        private enum OFFSETS
        {
            VISIBILITY_OFFSET = 0,
            AUDIO_OFFSET = 10000,
        }

        #region Attributs

        /// <summary>
        /// Source of agent properties, capsules, polygons, result dictionaries, the answer queue
        /// and the locks that guard them; every read of its dictionaries here happens inside
        /// agentPropertyLock.
        /// </summary>
        private AiThreadDecorator _threadDecorator = null;

        /// <summary>
        /// Holds body boxes under VISIBILITY_MASK and hearing boxes under AUDIO_MASK. Update
        /// refreshes it, and ComputeVision and ComputeAudio query it.
        /// </summary>
        private BoundsOctree<uint> _octTree = null;
        /// <summary>
        /// Navmesh polygons keyed by polygon id, maintained by SyncPolygon/UnsyncPolygon and
        /// searched by ComputeNavArea.
        /// </summary>
        private BoundsOctree<uint> _navMeshOctTree = null;
        /// <summary>
        /// Navigation capsules keyed by capsule id, maintained by SyncCapsule/UnsyncCapsule and
        /// searched by ComputeNavZone.
        /// </summary>
        private BoundsOctree<uint> _navZoneOctTree = null;
        /// <summary>
        /// Activation boxes of agents whose Activation is not an active character, refreshed by
        /// Update and searched by ComputeActivation.
        /// </summary>
        private BoundsOctree<uint> _activationOctTree = null;

        /// <summary>
        /// Reference counts of sync and unsync messages per agent for the visual and audio
        /// channels. An agent is indexed on a channel only while its sync count is greater than its
        /// unsync count; the handlers create both counters of a channel together, at zero.
        /// </summary>
        private Dictionary<uint, int> _agentIdToNumSyncVisual = new Dictionary<uint, int>();
        private Dictionary<uint, int> _agentIdToNumUnsyncVisual = new Dictionary<uint, int>();
        private Dictionary<uint, int> _agentIdToNumSyncAudio = new Dictionary<uint, int>();
        private Dictionary<uint, int> _agentIdToNumUnsyncAudio = new Dictionary<uint, int>();

        /// <summary>
        /// Locked capsule id for which ENTER_LOCKED_ZONE was last posted per agent; the entry is
        /// removed when EXIT_LOCKED_ZONE is posted.
        /// </summary>
        private Dictionary<uint, uint> _agentIdToCurrentLockZone = new Dictionary<uint, uint>();
        /// <summary>
        /// Polygon id for which EXIT_NAVMESH was last posted per agent; the entry is removed when
        /// ENTER_NAVMESH is posted.
        /// </summary>
        private Dictionary<uint, uint> _agentIdToCurrentPolygon = new Dictionary<uint, uint>();

        /// <summary>
        /// For each agent registered by SetAgentAsPassive, how many active agents currently have it
        /// inside their activation box.
        /// </summary>
        private Dictionary<uint, uint> _agentIdToActiveCount = new Dictionary<uint, uint>();
        /// <summary>
        /// For each agent registered by SetAgentAsActive, the set of registered passive agents it
        /// counted at its last ComputeActivation.
        /// </summary>
        private Dictionary<uint, HashSet<uint>> _activeAgentToLastSeen = new Dictionary<uint, HashSet<uint>>();

        /// <summary>
        /// Cached view planes per agent, rebuilt by ComputeVisionPlane on each visual Update and
        /// used for box-shaped targets in ComputeVision.
        /// </summary>
        private Dictionary<uint, List<Plane>> _agentIdToVisionPlanes = new Dictionary<uint, List<Plane>>();
        /// <summary>
        /// Clone of the polygon the agent was last found inside, and its id, so ComputeNavArea can
        /// skip the search while the agent stays inside it.
        /// </summary>
        private Dictionary<uint, Polygon> _agentIdToLastPolygon = new Dictionary<uint, Polygon>();
        private Dictionary<uint, uint> _agentIdToLastPolygonId = new Dictionary<uint, uint>();

        /// <summary>
        /// Queue&lt;Message&gt; is not thread-safe, and Process drains it only while holding
        /// messagesQueueLock, so anything that enqueues here has to hold that same lock.
        /// </summary>
        public Queue<Message> messagesQueue { get { return _messagesQueue; } }
        private Queue<Message> _messagesQueue = new Queue<Message>();

        /// <summary>
        /// Size handed to each octree in Initialize.
        /// </summary>
        private int _size = 256;
        private int _depth = 5;

        /// <summary>
        /// Process keeps looping while this is true; it is checked again under locker before
        /// sleeping.
        /// </summary>
        internal bool _running = false;

        #endregion

        /// <summary>
        /// Stores the configuration only; the octrees are built later, in Initialize.
        /// </summary>
        public AiThread(AiThreadDecorator threadDecorator, int size, int depth)
        {
            _threadDecorator = threadDecorator;

            _size = size;
            _depth = depth;
        }

        /// <summary>
        /// Builds the four octrees centered on the world origin with size _size, replacing any
        /// trees and their contents from an earlier call.
        /// </summary>
        public void Initialize()
        {
            Vector3 center = Vector3.zero;
            _octTree = new BoundsOctree<uint>(_size, center, 2f, 2f);
            _navMeshOctTree = new BoundsOctree<uint>(_size, center, 2f, 2f);
            _navZoneOctTree = new BoundsOctree<uint>(_size, center, 2f, 2f);
            _activationOctTree = new BoundsOctree<uint>(_size, center, 2f, 2f);
        }

        /// <summary>
        /// Main loop of the worker thread. Each cycle takes every queued message under the queue
        /// lock and sorts it into high and low priority. It then handles each distinct (target,
        /// type) pair once, high priority first, and blocks on the decorator's locker until pulsed.
        /// Handlers run outside the queue lock, so producers can keep enqueueing during a cycle.
        /// </summary>
        public void Process()
        {
            // Keys already handled in this cycle. One set covers both passes, so a pair handled in
            // the high-priority pass is skipped if it appears again in the low-priority one.
            HashSet<int> lastMessages = new HashSet<int>();
            Queue<Message> messagesToProcess = new Queue<Message>();
            Queue<Message> lowPriorityMessages = new Queue<Message>();

            while (_running)
            {
                int count = 0;
                Message msg = null;

                //clean
                lastMessages.Clear();
                // Reused across cycles to avoid allocation; cleared first so nothing from the
                // previous cycle is handled twice.
                messagesToProcess.Clear();
                lowPriorityMessages.Clear();
                //get Messages

                lock (_threadDecorator.messagesQueueLock)
                {
                    // Takes the count once, so the loop dequeues exactly the messages present when
                    // the lock was taken.
                    count = _messagesQueue.Count;
                    while (count-- > 0)
                    {
                        msg = _messagesQueue.Dequeue();
                        // Types ordered at or below UPDATE are sync and update bookkeeping that
                        // must be current before the spatial queries of the same cycle run;
                        // everything else, null included, goes to the second pass.
                        if (msg != null && msg.type <= MessageType.UPDATE)
                            messagesToProcess.Enqueue(msg);
                        else
                            lowPriorityMessages.Enqueue(msg);
                    }
                }

                count = messagesToProcess.Count;
                while (count-- > 0)
                {
                    msg = messagesToProcess.Dequeue();

                    // Packs target and type into one int for deduplication, for example target 7
                    // with a type whose value is 3 gives 703. Only the first message of a pair in
                    // a cycle is handled, in queue order.
                    int key = (int)msg.targetId * 100 + (int)msg.type;
                    if (lastMessages.Contains(key))
                        continue;
                    lastMessages.Add(key);


                    switch (msg.type)
                    {

                        case MessageType.UPDATE:
                            Update(msg);
                            break;
                        case MessageType.SYNC_VISUAL:
                            SyncVisual(msg);
                            break;
                        case MessageType.UNSYNC_VISUAL:
                            UnsyncVisual(msg);
                            break;

                    }
                }

                // Second pass, run after all bookkeeping, so queries see octrees that already hold
                // this cycle's updates and syncs.
                count = lowPriorityMessages.Count;
                while (count-- > 0)
                {
                    msg = lowPriorityMessages.Dequeue();

                    int key = (int)msg.targetId * 100 + (int)msg.type;
                    if (lastMessages.Contains(key))
                        continue;
                    lastMessages.Add(key);

                    switch (msg.type)
                    {

                        case MessageType.COMPUTE_VISION:
                            ComputeVision(msg);
                            break;
                        case MessageType.COMPUTE_AUDIO:
                            ComputeAudio(msg);
                            break;
                        case MessageType.COMPUTE_ACTIVATION:
                            ComputeActivation(msg);
                            break;

                        case MessageType.COMPUTE_NAVZONE:
                            ComputeNavZone(msg);
                            break;

                        case MessageType.COMPUTE_NAVMESH:
                            ComputeNavArea(msg);
                            break;

                        case MessageType.SYNC_AUDIO:
                            SyncAudio(msg);
                            break;
                        case MessageType.UNSYNC_AUDIO:
                            UnsyncAudio(msg);
                            break;


                        case MessageType.SYNC_CAPSULE:
                            SyncCapsule(msg);
                            break;
                        case MessageType.UNSYNC_CAPSULE:
                            UnsyncCapsule(msg);
                            break;
                        case MessageType.SYNC_POLYGON:
                            SyncPolygon(msg);
                            break;
                        case MessageType.UNSYNC_POLYGON:
                            UnsyncPolygon(msg);
                            break;


                        case MessageType.SET_ACTIVE:
                            SetAgentAsActive(msg);
                            break;

                        case MessageType.SET_PASSIVE:
                            SetAgentAsPassive(msg);
                            break;

                    }
                }

                // Re-checks _running under the same lock before waiting, so the thread does not go
                // back to sleep after the flag has been cleared. Wait releases the lock and
                // returns after a Pulse on locker, then the next cycle starts.
                lock (_threadDecorator.locker)
                    if (_running)
                        Monitor.Wait(_threadDecorator.locker);
            }
        }



        #region Visual

        /// <summary>
        /// Only counts the sync; the body box enters _octTree on the next Update while the sync
        /// count exceeds the unsync count.
        /// </summary>
        public void SyncVisual(IMessage msg)
        {
            if (!_agentIdToNumSyncVisual.ContainsKey(msg.targetId))
            {
                _agentIdToNumSyncVisual[msg.targetId] = 0;
                _agentIdToNumUnsyncVisual[msg.targetId] = 0;
            }

            _agentIdToNumSyncVisual[msg.targetId]++;
        }

        /// <summary>
        /// Audio counterpart of SyncVisual; the hearing box is added on the next Update.
        /// </summary>
        public void SyncAudio(IMessage msg)
        {

            if (!_agentIdToNumSyncAudio.ContainsKey(msg.targetId))
            {
                _agentIdToNumSyncAudio[msg.targetId] = 0;
                _agentIdToNumUnsyncAudio[msg.targetId] = 0;
            }

            _agentIdToNumSyncAudio[msg.targetId]++;
        }

        /// <summary>
        /// Removes the body box once unsyncs catch up with syncs. For example, two syncs then one
        /// unsync leave the count at 2 &gt; 1 and the box stays; a second unsync gives 2 &gt;= 2
        /// and the box is removed. An unsync with no prior sync starts the counters at 0 and 1 and
        /// removes any existing entry.
        /// </summary>
        public void UnsyncVisual(IMessage msg)
        {
            if (!_agentIdToNumSyncVisual.ContainsKey(msg.targetId))
            {
                _agentIdToNumSyncVisual[msg.targetId] = 0;
                _agentIdToNumUnsyncVisual[msg.targetId] = 0;
            }

            _agentIdToNumUnsyncVisual[msg.targetId]++;

            if (_agentIdToNumUnsyncVisual[msg.targetId] >= _agentIdToNumSyncVisual[msg.targetId])
            {
                if (_octTree.ElementExist(msg.targetId))
                    _octTree.Remove(msg.targetId);
            }
        }

        /// <summary>
        /// Audio counterpart of UnsyncVisual, using the same threshold on the audio counters.
        /// </summary>
        public void UnsyncAudio(IMessage msg)
        {
            if (!_agentIdToNumSyncAudio.ContainsKey(msg.targetId))
            {
                _agentIdToNumSyncAudio[msg.targetId] = 0;
                _agentIdToNumUnsyncAudio[msg.targetId] = 0;
            }

            _agentIdToNumUnsyncAudio[msg.targetId]++;

            if (!(_agentIdToNumUnsyncAudio[msg.targetId] >= _agentIdToNumSyncAudio[msg.targetId]))
                return;

            // Audio entries are keyed with AUDIO_OFFSET added, so this removes the agent's hearing
            // box and leaves its body box alone.
            uint index = msg.targetId + (uint)OFFSETS.AUDIO_OFFSET;
            if (_octTree.ElementExist(index))
                _octTree.Remove(index);
        }


        /// <summary>
        /// Refreshes the agent's entries in _octTree and _activationOctTree from the decorator's
        /// current properties, and rebuilds its vision planes. Position is required for the agent,
        /// while body, audition, orientation, vision and activation are each read only if present.
        /// </summary>
        public void Update(IMessage msg)
        {

            Vector3 position = Vector3.zero;
            Body body = null;
            Audition audition = null;
            Vision vision = null;
            Quaternion orientation = Quaternion.identity;
            Activation activation = null;

            //process update
            uint id = msg.targetId;

            // Copies the property references under the lock; the tree updates below run on these
            // local copies without holding it.
            lock (_threadDecorator.agentPropertyLock)
            {
                position = _threadDecorator._agentIdToPosition[id];
                if (_threadDecorator._agentIdToAudition.ContainsKey(id))
                    audition = _threadDecorator._agentIdToAudition[id];
                if (_threadDecorator._agentIdToBody.ContainsKey(id))
                    body = _threadDecorator._agentIdToBody[id];
                if (_threadDecorator._agentIdToOrientation.ContainsKey(id))
                    orientation = _threadDecorator._agentIdToOrientation[id];
                if (_agentIdToVisionPlanes.ContainsKey(id))
                    vision = _threadDecorator._agentIdToVision[id];
                if (_threadDecorator._agentIdToActivation.ContainsKey(id))
                    activation = _threadDecorator._agentIdToActivation[id];
            }


            // Only agents currently synced on the visual channel get a body box, and only when
            // they have a Body.
            if (body != null && _agentIdToNumSyncVisual.ContainsKey(id) && _agentIdToNumSyncVisual[id] > _agentIdToNumUnsyncVisual[id])
            {
                // Moves the point by the body offset rotated into world space, so the tree stores
                // the body center rather than the agent origin. The audio box below is centered on
                // this shifted point as well.
                position += orientation * body.offset;
                if (_octTree.ElementExist(id + (uint)OFFSETS.VISIBILITY_OFFSET))
                    _octTree.Remove(id + (uint)OFFSETS.VISIBILITY_OFFSET);

                // Remove-then-add replaces the previous box. The cube's side is twice
                // boundingBoxRadius, so a radius of 0.5 gives a box of side 1.
                _octTree.Add(id + (uint)OFFSETS.VISIBILITY_OFFSET, new Bounds(position, Vector3.one * body.boundingBoxRadius * 2f), (uint)MASKS.VISIBILITY_MASK);


                // Rebuilds the view planes at the body center each update, so box targets are
                // tested against the viewer's current pose.
                if (vision != null)
                    ComputeVisionPlane(id, vision, body, position, orientation);

                // Only agents whose Activation is not an active character are put in the
                // activation tree, as a cube of side frustumSize with an all-bits mask so any mask
                // query finds them.
                if (activation != null && !activation.activeCharacter)
                {

                    if (_activationOctTree.ElementExist(id))
                        _activationOctTree.Remove(id);

                    _activationOctTree.Add(id, new Bounds(position, Vector3.one * activation.frustumSize), uint.MaxValue);
                }



            }

            // Hearing boxes are cubes of side 2 * emissionRange at the body center, keyed with
            // AUDIO_OFFSET and tagged AUDIO_MASK.
            if (audition != null && _agentIdToNumSyncAudio.ContainsKey(id) && _agentIdToNumSyncAudio[id] > _agentIdToNumUnsyncAudio[id])
            {
                if (_octTree.ElementExist(id + (uint)OFFSETS.AUDIO_OFFSET))
                    _octTree.Remove(id + (uint)OFFSETS.AUDIO_OFFSET);
                _octTree.Add(id + (uint)OFFSETS.AUDIO_OFFSET, new Bounds(position, Vector3.one * audition.emissionRange * 2f), (uint)MASKS.AUDIO_MASK);
            }
        }


        /// <summary>
        /// Indexes a capsule in _navZoneOctTree, replacing any earlier box; it returns without
        /// change if the stored capsule is null.
        /// </summary>
        public void SyncCapsule(IMessage msg)
        {
            uint id = msg.targetId;

            Capsule capsule = null;
            lock (_threadDecorator.agentPropertyLock)
                capsule = _threadDecorator._capsuleIdToCapsule[id];

            if (capsule == null)
                return;

            if (_navZoneOctTree.ElementExist(id))
                _navZoneOctTree.Remove(id);
            // The cube is centered on the capsule and its half side is the distance to endpoint p0
            // plus the radius, so it encloses the capsule. For example, with p0 at distance 3 and
            // radius 1 the cube side is (3 + 1) * 2 = 8.
            _navZoneOctTree.Add(id, new Bounds(capsule.center, Vector3.one * (Vector3.Distance(capsule.center, capsule.p0) + capsule.radius) * 2f), uint.MaxValue);

        }

        /// <summary>
        /// Indexes a polygon in _navMeshOctTree as a cube of side 2 * extends around its center,
        /// replacing any earlier box; a null polygon is ignored.
        /// </summary>
        public void SyncPolygon(IMessage msg)
        {
            uint id = msg.targetId;

            Polygon polygon = null;
            lock (_threadDecorator.agentPropertyLock)
                polygon = _threadDecorator._polygonIdToPolygon[id];

            if (polygon == null)
                return;

            if (_navMeshOctTree.ElementExist(id))
                _navMeshOctTree.Remove(id);
            _navMeshOctTree.Add(id, new Bounds(polygon.center, Vector3.one * polygon.extends * 2f), uint.MaxValue);
        }

        /// <summary>
        /// Removes the capsule box if present; repeated calls have no further effect.
        /// </summary>
        public void UnsyncCapsule(IMessage msg)
        {
            uint id = msg.targetId;
            if (_navZoneOctTree.ElementExist(id))
                _navZoneOctTree.Remove(id);
        }

        /// <summary>
        /// Removes the polygon box if present; repeated calls have no further effect.
        /// </summary>
        public void UnsyncPolygon(IMessage msg)
        {
            uint id = msg.targetId;
            if (_navMeshOctTree.ElementExist(id))
                _navMeshOctTree.Remove(id);
        }

        /// <summary>
        /// Finds the agents this agent can see and publishes them sorted by distance. The octree
        /// gives candidates whose body boxes overlap the vision cube, and each candidate is then
        /// tested by its shape. The id and distance lists are copied into the decorator and a
        /// COMPUTE_VISION answer is posted.
        /// </summary>
        public void ComputeVision(IMessage msg)
        {

            Vector3 position = Vector3.zero;
            Body body = null;
            Vision vision = null;
            Quaternion orientation = Quaternion.identity;

            uint id = msg.targetId;

            lock (_threadDecorator.agentPropertyLock)
            {
                position = _threadDecorator._agentIdToPosition[id];
                body = _threadDecorator._agentIdToBody[id];
                vision = _threadDecorator._agentIdToVision[id];
                orientation = _threadDecorator._agentIdToOrientation[id];
                // Eye position is the agent origin plus the rotated body offset plus the rotated
                // vision sphere offset.
                position = position + orientation * body.offset + orientation * vision.visionSphereOffset;
            }


            List<uint> agentIdsToReport = new List<uint>();


            List<float> distances = new List<float>();

            // Broad phase: only entries tagged VISIBILITY_MASK whose boxes overlap a cube of side
            // 2 * visionSphereRadius around the eye; audio entries in the same tree are excluded
            // by the mask.
            List<uint> collidings = _octTree.GetColliding(new Bounds(position, Vector3.one * vision.visionSphereRadius * 2f), (uint)MASKS.VISIBILITY_MASK);
            for (int i = 0; i < collidings.Count; i++)
            {
                // Center of the stored box, which Update placed at the target's position shifted
                // by its body offset.
                Vector3 targetPosition = _octTree.GetCenter(collidings[i]);
                float distance = Vector3.Distance(position, targetPosition);

                //find best place to insert
                int insertIndex = 0;
                Body targetBody = null;
                Quaternion targetOrientation = default(Quaternion);

                lock (_threadDecorator.agentPropertyLock)
                {
                    targetBody = _threadDecorator._agentIdToBody[collidings[i]];
                    targetOrientation = _threadDecorator._agentIdToOrientation[collidings[i]];
                }

                // cas sphere
                if (targetBody.shape == Shape.SPHERE)
                {
                    // Sphere targets count as in range when the gap between the eye and the
                    // target's surface is under the vision radius. For example, with radius 10, a
                    // target at distance 11 with sphere radius 2 passes because 11 - 2 = 9.
                    if (distance - targetBody.boundingSphereRadius < vision.visionSphereRadius)
                    {
                        Vector3 direction = position - targetPosition;
                        direction.Normalize();

                        // Refreshes dotOpening from the current orientation before the angular
                        // test against the direction vector computed above.
                        vision.ComputeDotOpening(orientation);
                        if (Vector3.Dot(orientation * Vector3.forward, direction) < vision.dotOpening)
                        {
                            // When an occluder map exists, the line of sight is tested in 2D on
                            // the X and Z coordinates only; without one, every target that passed
                            // the earlier tests is kept.
                            if (_threadDecorator.occluderMap == null || _threadDecorator.occluderMap.TestLineOfSight(position.x, position.z, targetPosition.x, targetPosition.z))
                            {
                                // Insertion sort: the new id goes before the first entry that is
                                // not closer, so both lists stay in ascending distance order and a
                                // tie is placed before the existing equal entry.
                                while (insertIndex < agentIdsToReport.Count && distances[insertIndex] < distance)
                                    insertIndex++;
                                agentIdsToReport.Insert(insertIndex, collidings[i]);
                                distances.Insert(insertIndex, distance);
                            }
                        }
                    }
                }
                else
                { // cas boite
                    // Builds the view planes here if no Update has built them yet for this agent;
                    // note that they are then placed at the eye position, while Update places them
                    // at the body center.
                    if (!_agentIdToVisionPlanes.ContainsKey(id))
                        ComputeVisionPlane(id, vision, body, position, orientation);

                    List<Plane> l_planes = _agentIdToVisionPlanes[id];

                    bool isInFrustum = true;

                    // Box targets stay in view until one plane has the whole box on its negative
                    // side; the loop stops at the first such plane.
                    for (int k = 0; k < l_planes.Count && isInFrustum; k++)
                    {
                        Plane plane = l_planes[k];

                        // Get critical point.
                        Vector3 c1 = targetPosition - targetBody.boxSize / 2f;
                        Vector3 c2 = targetPosition + targetBody.boxSize / 2f;

                        Vector3 min = c1;
                        Vector3 max = c2;
                        // Expresses the plane normal in the target's local axes, so its sign on
                        // each axis picks which face of the box lies toward or away from the
                        // plane.
                        Vector3 planeNormal = new Vector3(Vector3.Dot(targetOrientation * Vector3.right, plane.normal), Vector3.Dot(targetOrientation * Vector3.up, plane.normal), Vector3.Dot(targetOrientation * Vector3.forward, plane.normal));
                        planeNormal.Normalize();

                        // On each axis where the normal component is non-negative, min takes c2's
                        // coordinate and max takes c1's; elsewhere they keep c1 and c2. This gives
                        // one corner per side of the plane.
                        if (planeNormal.x >= 0)
                        {
                            min.x = max.x;
                            max.x = c1.x;
                        }
                        if (planeNormal.y >= 0)
                        {
                            min.y = max.y;
                            max.y = c1.y;
                        }
                        if (planeNormal.z >= 0)
                        {
                            min.z = max.z;
                            max.z = c1.z;
                        }


                        // Both chosen corners have negative distance to this plane, which the test
                        // reads as the box lying fully outside it, so the target is culled.
                        if (plane.Distance(ref max) < 0 && plane.Distance(ref min) < 0)
                        {
                            isInFrustum = false;
                        }
                    }

                    if (isInFrustum)
                    {
                        while (insertIndex < agentIdsToReport.Count && distances[insertIndex] < distance)
                            insertIndex++;
                        agentIdsToReport.Insert(insertIndex, collidings[i]);
                        distances.Insert(insertIndex, distance);
                    }
                }

            }

            // Creates the result lists on first use, then replaces their contents in place, so
            // readers holding the decorator's list objects see the new values.
            lock (_threadDecorator.agentPropertyLock)
            {
                if (!_threadDecorator._agentIdToNearAgentsDistance.ContainsKey(id))
                {
                    _threadDecorator._agentIdToNearAgentsId[id] = new List<uint>();
                    _threadDecorator._agentIdToNearAgentsDistance[id] = new List<float>();
                }
                _threadDecorator._agentIdToNearAgentsId[id].Clear();
                _threadDecorator._agentIdToNearAgentsDistance[id].Clear();
                _threadDecorator._agentIdToNearAgentsId[id].InsertRange(0, agentIdsToReport);
                _threadDecorator._agentIdToNearAgentsDistance[id].InsertRange(0, distances);
            }


            // Tells the consumer that this agent's vision results are ready.
            lock (_threadDecorator.answersQueueLock)
            {
                _threadDecorator.answersQueue.Enqueue(new Message(MessageType.COMPUTE_VISION, id));
            }

        }

        /// <summary>
        /// Replaces the agent's cached planes with four planes that bound its view. The plane named
        /// left passes through the eye with the forward direction as normal, and right lies
        /// visionSphereRadius ahead with the backward direction as normal. Up and bottom each
        /// contain one edge ray of the horizontal field of view.
        /// </summary>
        private void ComputeVisionPlane(uint agentId, Vision vision, Body body, Vector3 position, Quaternion orientation)
        {

            if (!_agentIdToVisionPlanes.ContainsKey(agentId))
                _agentIdToVisionPlanes[agentId] = new List<Plane>();
            else
                _agentIdToVisionPlanes[agentId].Clear();

            //fov frustum
            Vector3 viewVector = orientation * Vector3.forward;
            Vector3 invViewVector = orientation * Vector3.back;
            // Edge rays of the field of view, made by turning forward by plus and minus half the
            // angle about the agent's local up axis; a 90 degree field gives rays 45 degrees to
            // either side.
            Vector3 sp_l = orientation * Quaternion.AngleAxis(vision.visionFieldOfView / 2f, Vector3.up) * Vector3.forward;
            Vector3 sp_r = orientation * Quaternion.AngleAxis(-vision.visionFieldOfView / 2f, Vector3.up) * Vector3.forward;


            // Both depth planes are built so their normals face into the slab between the eye and
            // the far limit at visionSphereRadius.
            Vector3 rayVecLeft = viewVector;
            Vector3 rayPosLeft = position;

            Vector3 invRayVecRight = invViewVector;
            Vector3 rayPosRight = position + orientation * Vector3.forward * vision.visionSphereRadius;

            // Cross(Cross(a, f), a) for a unit edge ray a equals f minus its component along a.
            // That is the part of forward perpendicular to the edge ray, which serves as a normal
            // facing into the view wedge; the same construction is used for sp_r below.
            Vector3 rayVecUp = Vector3.Cross(Vector3.Cross(sp_l, orientation * Vector3.forward), sp_l);
            Vector3 rayPosUp = position;

            Vector3 invRayVecBottom = Vector3.Cross(Vector3.Cross(sp_r, orientation * Vector3.forward), sp_r);
            Vector3 rayPosBottom = position;

            invRayVecBottom.Normalize();
            rayVecUp.Normalize(); invRayVecRight.Normalize();
            rayVecLeft.Normalize();






            Plane left = new Plane();
            Plane right = new Plane();
            Plane up = new Plane();
            Plane bottom = new Plane();

            // Each plane is set from its normal and a point on it; the normals above were
            // normalized first, so the distances ComputeVision reads from these planes are built
            // on unit normals.
            left.SetNormalAndPoint(ref rayVecLeft, ref rayPosLeft);
            right.SetNormalAndPoint(ref invRayVecRight, ref rayPosRight);
            up.SetNormalAndPoint(ref rayVecUp, ref rayPosUp);
            bottom.SetNormalAndPoint(ref invRayVecBottom, ref rayPosBottom);


            _agentIdToVisionPlanes[agentId].Add(left);
            _agentIdToVisionPlanes[agentId].Add(right);
            _agentIdToVisionPlanes[agentId].Add(up);
            _agentIdToVisionPlanes[agentId].Add(bottom);
        }


        /// <summary>
        /// Finds which sound emitters this agent hears, sorted by distance, publishes them as
        /// (emitter id, distance) tuples and posts a COMPUTE_AUDIO answer. The listener point is
        /// the agent origin plus its rotated body offset.
        /// </summary>
        public void ComputeAudio(IMessage msg)
        {
            Vector3 position = Vector3.zero;
            Quaternion orientation = Quaternion.identity;
            Audition audition = null;
            Body body = null;

            uint id = msg.targetId;

            lock (_threadDecorator.agentPropertyLock)
            {
                position = _threadDecorator._agentIdToPosition[id];
                audition = _threadDecorator._agentIdToAudition[id];
                body = _threadDecorator._agentIdToBody[id];
                orientation = _threadDecorator._agentIdToOrientation[id];
                position = position + orientation * body.offset;
            }


            List<Tuple<uint, float>> agentIdsToReport = new List<Tuple<uint, float>>();
            // Broad phase on AUDIO_MASK entries only: emitter boxes of side 2 * emissionRange that
            // overlap a cube of side 2 * receptionRange around the listener.
            List<uint> collidings = _octTree.GetColliding(new Bounds(position, Vector3.one * audition.receptionRange * 2f), (uint)MASKS.AUDIO_MASK);
            for (int i = 0; i < collidings.Count; i++)
            {
                float distance = Vector3.Distance(position, _octTree.GetCenter(collidings[i]));

                //find best place to insert
                int insertIndex = 0;
                int max = agentIdsToReport.Count;


                // Narrow phase keeps emitters whose box center lies strictly within the reception
                // range; ties are inserted before equal entries, as in ComputeVision.
                if (distance < audition.receptionRange)
                {
                    while (insertIndex < max && agentIdsToReport[insertIndex].v1 < distance)
                        insertIndex++;
                    // Subtracts AUDIO_OFFSET to turn the tree key back into the emitter's agent
                    // id, for example key 10042 becomes agent 42.
                    agentIdsToReport.Insert(insertIndex, new Tuple<uint, float>(collidings[i] - (uint)OFFSETS.AUDIO_OFFSET, distance));
                }
            }

            // Publishes a newly built list that this thread no longer uses afterwards, replacing
            // the previous one.
            lock (_threadDecorator.agentPropertyLock)
                _threadDecorator._agentIdToAudioNearAgent[id] = agentIdsToReport;

            lock (_threadDecorator.answersQueueLock)
            {
                _threadDecorator.answersQueue.Enqueue(new Message(MessageType.COMPUTE_AUDIO, id));
            }
        }

        /// <summary>
        /// Picks the navigation capsule an agent should follow and reports locked-zone transitions.
        /// Nearby capsules are cloned under the lock, the nearest unlocked one is chosen as
        /// successor, and a check is made whether the agent is inside a usable or a locked capsule.
        /// The result goes to _agentIdToCapsules, followed by answer messages.
        /// </summary>
        public void ComputeNavZone(IMessage msg)
        {

            Vector3 position = Vector3.zero;
            Body body = null;
            Quaternion orientation = Quaternion.identity;
            Capsule currentCapsule = null;
            Gps gps = null;

            uint id = msg.targetId;
            lock (_threadDecorator.agentPropertyLock)
            {
                orientation = _threadDecorator._agentIdToOrientation[id];
                position = _threadDecorator._agentIdToPosition[id];
                body = _threadDecorator._agentIdToBody[id];
                position = position + orientation * body.offset;
                gps = _threadDecorator._agentIdToGps[id];
            }
            // First search uses a cube of side 2 * boundingSphereRadius around the body center.
            List<uint> collidings = _navZoneOctTree.GetColliding(new Bounds(position, Vector3.one * body.boundingSphereRadius * 2f), uint.MaxValue);
            List<Capsule> capsules = new List<Capsule>();
            List<uint> idCapsules = new List<uint>();

            int numUnlocked = 0;
            //copy capsules
            lock (_threadDecorator.agentPropertyLock)
            {
                for (int i = 0; i < collidings.Count; i++)
                {
                    // Clones are taken so the distance tests below read stable copies without
                    // holding agentPropertyLock.
                    capsules.Add(_threadDecorator._capsuleIdToCapsule[collidings[i]].Clone());
                    idCapsules.Add(collidings[i]);
                    if (!capsules[i].locked)
                        numUnlocked++;
                }
            }
            // If no unlocked capsule was found nearby, including when none were found at all, the
            // search widens to a 64-unit cube and reloads every capsule there, locked or not.
            if (numUnlocked == 0)
            {
                collidings = _navZoneOctTree.GetColliding(new Bounds(position, Vector3.one * 64f), uint.MaxValue);
                capsules.Clear();
                idCapsules.Clear();
                lock (_threadDecorator.agentPropertyLock)
                {
                    for (int i = 0; i < collidings.Count; i++)
                    {
                        capsules.Add(_threadDecorator._capsuleIdToCapsule[collidings[i]].Clone());
                        idCapsules.Add(collidings[i]);
                    }
                }

            }


            uint id_successor = 0;
            float distSuccessor = float.MaxValue;

            Capsule locomotionCapsule = null;
            float distLocomotionCapsule = float.MaxValue;

            bool wasLockingZone = false;
            uint idLockingZone = 0;
            uint idCapsule = 0;


            for (int i = 0; i < capsules.Count; i++)
            {
                currentCapsule = capsules[i];
                idCapsule = idCapsules[i];

                // A segment-to-segment distance with a degenerate first segment, which is the
                // distance from the point to the capsule axis p0-p1; the point is inside when this
                // is less than the radius.
                float distanceSegmentSegment = Utils.DistanceSegmentSegment(position, position, currentCapsule.p0, currentCapsule.p1);

                // if inside the zone
                if (distanceSegmentSegment < currentCapsule.radius)
                {
                    // Records the locked capsule containing the agent; if several contain it, the
                    // last one in list order is kept.
                    if (currentCapsule.locked)
                    {
                        wasLockingZone = true;
                        idLockingZone = idCapsule;

                    }
                    // if flux correction is enabled, mark the zone out if not oriented in the good direction
                    else if ((gps.navZoneFluxCorrection && Vector3.Dot(orientation * Vector3.forward, currentCapsule.u) < 0f) || !gps.navZoneFluxCorrection)
                        if (distanceSegmentSegment < distLocomotionCapsule)
                            locomotionCapsule = currentCapsule;
                }
                // The successor is the unlocked capsule whose axis is closest to the agent,
                // whether or not the agent is inside it; it stays 0 if no unlocked capsule was
                // loaded.
                if (distanceSegmentSegment < distSuccessor && !currentCapsule.locked)
                {
                    id_successor = idCapsule;
                    distSuccessor = distanceSegmentSegment;
                }
            }

            // The agent's capsule list is always cleared; it receives the successor id only when
            // no usable capsule contains the agent, so an empty list means the agent is already in
            // a usable zone.
            lock (_threadDecorator.agentPropertyLock)
            {
                if (!_threadDecorator._agentIdToCapsules.ContainsKey(id))
                    _threadDecorator._agentIdToCapsules[id] = new List<uint>();

                _threadDecorator._agentIdToCapsules[id].Clear();
                // A usable capsule is one the agent is inside that is unlocked and, when
                // navZoneFluxCorrection is on, whose u direction makes a negative dot product with
                // the agent's forward; with correction off every containing unlocked capsule is
                // usable.
                if (locomotionCapsule == null)
                    _threadDecorator._agentIdToCapsules[id].Add(id_successor);
            }


            lock (_threadDecorator.answersQueueLock)
            {
                _threadDecorator.answersQueue.Enqueue(new Message(MessageType.COMPUTE_NAVZONE, id));
                if (locomotionCapsule == null && wasLockingZone)
                {

                    // ENTER_LOCKED_ZONE is posted only when the zone differs from the one last
                    // reported. For example, standing in locked zone 5 posts ENTER(5) once, and
                    // later calls stay silent until the agent leaves.
                    if (!_agentIdToCurrentLockZone.ContainsKey(id) || _agentIdToCurrentLockZone[id] != idLockingZone)
                    {
                        _threadDecorator.answersQueue.Enqueue(new Message(MessageType.ENTER_LOCKED_ZONE, id, idLockingZone));
                        _agentIdToCurrentLockZone[id] = idLockingZone;
                    }
                }
                else if (_agentIdToCurrentLockZone.ContainsKey(id))
                {
                    // Reached when the agent is in a usable capsule or in no locked zone; it then
                    // posts EXIT_LOCKED_ZONE for the zone last entered and forgets it.
                    _threadDecorator.answersQueue.Enqueue(new Message(MessageType.EXIT_LOCKED_ZONE, id, _agentIdToCurrentLockZone[id]));
                    _agentIdToCurrentLockZone.Remove(id);
                }

            }
        }

        /// <summary>
        /// Finds whether the agent's body center lies on a navmesh polygon and, if not, the nearest
        /// polygon edge. It reports EXIT_NAVMESH and ENTER_NAVMESH transitions and a
        /// COMPUTE_NAVMESH answer. Polygons are cloned under the lock before testing.
        /// </summary>
        public void ComputeNavArea(IMessage msg)
        {

            Vector3 position = Vector3.zero;
            Body body = null;
            Quaternion orientation = Quaternion.identity;
            Polygon currentPolygon = null;
            Gps gps = null;

            uint id = msg.targetId;
            lock (_threadDecorator.agentPropertyLock)
            {
                orientation = _threadDecorator._agentIdToOrientation[id];
                position = _threadDecorator._agentIdToPosition[id];
                body = _threadDecorator._agentIdToBody[id];
                position = position + orientation * body.offset;
                gps = _threadDecorator._agentIdToGps[id];
            }

            // While the point stays inside the cached polygon the method returns at once, with no
            // answer message and no change to the cache.
            Polygon lastPolygon = _agentIdToLastPolygon.ContainsKey(id) ? _agentIdToLastPolygon[id] : null;
            if (lastPolygon != null && lastPolygon.PointInside(position))
                return;

            List<uint> collidings = null;
            List<Polygon> polygons = new List<Polygon>();
            List<uint> polygonIds = new List<uint>();


            // Widens the search in steps: a cube of side twice the bounding sphere radius, then
            // side 16, then side 64, stopping at the first step that finds any polygon.
            collidings = _navMeshOctTree.GetColliding(new Bounds(position, Vector3.one * body.boundingSphereRadius * 2f), uint.MaxValue);
            if (collidings.Count == 0)
            {
                collidings = _navMeshOctTree.GetColliding(new Bounds(position, Vector3.one * 16f), uint.MaxValue);
                if (collidings.Count == 0)
                    collidings = _navMeshOctTree.GetColliding(new Bounds(position, Vector3.one * 64f), uint.MaxValue);
            }



            //copy polygon
            lock (_threadDecorator.agentPropertyLock)
            {
                for (int i = 0; i < collidings.Count; i++)
                {
                    // Clones give stable copies, and the cached last polygon keeps a clone rather
                    // than the shared object.
                    polygons.Add(_threadDecorator._polygonIdToPolygon[collidings[i]].Clone());
                    polygonIds.Add(collidings[i]);
                }
            }

            Polygon neighborPolygon = null;

            float closestDistance = float.MaxValue;
            uint id_neighborPolygon = 0;
            int segment = -1;

            uint id_successor = 0;

            bool ok = false;
            // Stops at the first polygon that contains the point. Until then, the polygons that do
            // not contain it compete for the closest edge across all of them.
            for (int i = 0; i < polygons.Count && !ok; i++)
            {
                currentPolygon = polygons[i];
                id_successor = polygonIds[i];

                bool pointOutside = !currentPolygon.PointInside(position);

                int numPoints = currentPolygon.points.Count;

                // Containment wins over any edge found earlier: neighborPolygon is cleared, the
                // polygon id is kept for the answer, and the clone is cached for the early return.
                if (!pointOutside)
                {
                    ok = true;
                    neighborPolygon = null;
                    id_neighborPolygon = id_successor;


                    _agentIdToLastPolygonId[id] = id_neighborPolygon;
                    _agentIdToLastPolygon[id] = currentPolygon;
                }
                else
                {
                    // Clears the cache for each polygon that does not contain the point; a later
                    // containing polygon in the list sets it again.
                    _agentIdToLastPolygon[id] = null;
                    _agentIdToLastPolygonId[id] = 0;

                    // Walks each edge, wrapping the last point back to the first, and keeps the
                    // edge with the smallest point-to-segment distance.
                    for (int k = 0; k < numPoints; k++)
                    {
                        Vector3 p0 = currentPolygon.points[k];
                        Vector3 p1 = currentPolygon.points[(k + 1) % numPoints];
                        float dist = Utils.DistanceSegmentSegment(position, position, p0, p1);
                        if (dist < closestDistance)
                        {
                            neighborPolygon = currentPolygon;
                            segment = k;
                            closestDistance = dist;
                            id_neighborPolygon = id_successor;
                        }
                    }
                }
            }

            lock (_threadDecorator.answersQueueLock)
            {
                // A non-null neighborPolygon means the point lies in none of the polygons tested.
                // EXIT_NAVMESH is posted only when the nearest polygon differs from the one last
                // reported.
                if (neighborPolygon != null)
                {
                    if (!_agentIdToCurrentPolygon.ContainsKey(id) || _agentIdToCurrentPolygon[id] != id_neighborPolygon)
                    {
                        // Packs the polygon id in the upper bits and the edge index in the low 16
                        // bits, for example polygon 3 and edge 2 give 3 * 65536 + 2 = 196610.
                        _threadDecorator.answersQueue.Enqueue(new Message(MessageType.EXIT_NAVMESH, id, (id_neighborPolygon << 16) + (uint)segment));
                        _agentIdToCurrentPolygon[id] = id_neighborPolygon;
                    }
                }
                else if (_agentIdToCurrentPolygon.ContainsKey(id))
                {
                    // The point is back inside a polygon or none was found, and an exit was
                    // reported earlier, so ENTER_NAVMESH is posted with that earlier polygon id.
                    _threadDecorator.answersQueue.Enqueue(new Message(MessageType.ENTER_NAVMESH, id, _agentIdToCurrentPolygon[id]));
                    _agentIdToCurrentPolygon.Remove(id);
                }
                // Always posted. It carries the containing polygon id, or the nearest one when
                // outside, shifted into the upper bits with the low 16 bits zero; it is 0 when no
                // polygon was found.
                _threadDecorator.answersQueue.Enqueue(new Message(MessageType.COMPUTE_NAVMESH, id, id_neighborPolygon << 16));

            }

        }

        /// <summary>
        /// Registers the agent as a viewer for ComputeActivation, resetting its seen set to empty.
        /// ComputeActivation expects this entry for the agent it processes.
        /// </summary>
        public void SetAgentAsActive(IMessage msg)
        {
            _activeAgentToLastSeen[msg.targetId] = new HashSet<uint>();
        }

        /// <summary>
        /// Registers the agent as one that viewers can activate, resetting its viewer count to
        /// zero; unregistered agents are ignored by ComputeActivation.
        /// </summary>
        public void SetAgentAsPassive(IMessage msg)
        {
            _agentIdToActiveCount[msg.targetId] = 0;
        }

        /// <summary>
        /// Reference-counts how many active viewers see each passive agent and posts
        /// COMPUTE_ACTIVATION only on transitions from 0 to 1 and from 1 to 0. For example, if A
        /// then B see P, A gives P a count of 1 and posts (P, 1), and B raises it to 2 without a
        /// message. When A and then B leave, the count drops to 1 silently, then to 0 and posts (P,
        /// 0).
        /// </summary>
        public void ComputeActivation(IMessage msg)
        {
            Vector3 position = Vector3.zero;
            Body body = null;
            Quaternion orientation = Quaternion.identity;
            Activation activation = null;
            uint id = msg.targetId;

            lock (_threadDecorator.agentPropertyLock)
            {
                position = _threadDecorator._agentIdToPosition[id];
                body = _threadDecorator._agentIdToBody[id];
                orientation = _threadDecorator._agentIdToOrientation[id];
                activation = _threadDecorator._agentIdToActivation[id];
                position += orientation * body.offset;
            }

            // Queries with mask 1; activation entries are stored with every mask bit set, so each
            // overlapping box is returned.
            List<uint> collidings = _activationOctTree.GetColliding(new Bounds(position, Vector3.one * activation.frustumSize), 1);
            List<uint> agentIdsToActivate = new List<uint>();
            List<uint> agentIdsToDeactivate = new List<uint>();

            // Starts as a copy of the previous seen set; every agent seen again is removed from
            // it, so what remains afterwards is exactly the agents that left the box.
            HashSet<uint> lastSeen = new HashSet<uint>(_activeAgentToLastSeen[id]);

            for (int i = 0; i < collidings.Count; i++)
            {
                uint curAgent = collidings[i];
                if (!_agentIdToActiveCount.ContainsKey(curAgent))
                    continue;
                uint previousCount = _agentIdToActiveCount[curAgent];

                // Only a newly seen agent changes its count, so repeated computations while it
                // stays in view do not inflate the count.
                if (!_activeAgentToLastSeen[id].Contains(curAgent))
                {
                    _agentIdToActiveCount[curAgent] += 1;
                    _activeAgentToLastSeen[id].Add(curAgent);
                    if (previousCount == 0)
                        agentIdsToActivate.Add(curAgent);
                }
                else
                    lastSeen.Remove(curAgent);
            }

            // Drops this viewer's contribution for each agent that left; an agent whose count was
            // 1 now has no viewer and is queued for deactivation.
            foreach (uint agent in lastSeen)
            {
                uint previousCount = _agentIdToActiveCount[agent];
                _agentIdToActiveCount[agent] -= 1;
                _activeAgentToLastSeen[id].Remove(agent);
                if (previousCount == 1)
                    agentIdsToDeactivate.Add(agent);
            }


            // Both lists post the same message type; the third argument carries the current count,
            // which is 1 after an activation and 0 after a deactivation.
            lock (_threadDecorator.answersQueueLock)
            {
                foreach (uint currentAgentActivation in agentIdsToActivate)
                    _threadDecorator.answersQueue.Enqueue(new Message(MessageType.COMPUTE_ACTIVATION, currentAgentActivation, _agentIdToActiveCount[currentAgentActivation]));

                foreach (uint currentAgentActivation in agentIdsToDeactivate)
                    _threadDecorator.answersQueue.Enqueue(new Message(MessageType.COMPUTE_ACTIVATION, currentAgentActivation, _agentIdToActiveCount[currentAgentActivation]));
            }


        }

        #endregion
    }

}
