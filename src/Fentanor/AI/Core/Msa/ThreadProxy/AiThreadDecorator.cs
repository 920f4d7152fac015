/*
 * Connects the host thread to an AiThread worker, which is built with this decorator and runs on a
 * thread of its own. Host-side methods write agent, capsule and polygon data into the internal
 * dictionaries under agentPropertyLock. They then enqueue a Message on the worker's messagesQueue
 * under messagesQueueLock. Update, called on the host, pulses locker when that queue holds
 * messages, flushes navigation zone and navmesh load and unload requests made since its last call,
 * and hands answers from _answersQueue to callbacks registered per agent id and message type.
 * Initialize builds the worker, Start launches it and Stop ends it.
 */
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;
using Fentanor.Enum;
// Ai Dependencies
using Fentanor.FFI;
using Fentanor.AI.Core.Msa.Module;

using Anomaly;

using Signal;

namespace Fentanor.AI.Core.Msa.ThreadProxy
{
    public class AiThreadDecorator : IAiThreadDecorator
    {
        /// <summary>
        /// Returns the live queue, not a copy. Any code that touches it outside Update must hold
        /// answersQueueLock, as Update does when it drains the queue.
        /// </summary>
        public Queue<Message> answersQueue
        { 
            get
            {
                return _answersQueue;
            }
        }
        /// <summary>
        /// Stored and returned as is, with no lock.
        /// </summary>
        public RawMap occluderMap
        {
            get
            {
                return _occluderMap;
            }
            set
            {
                _occluderMap = value;
            }
        }
        //These container will shared Ai Module agent property;
        internal readonly object locker = new object();
        /// <summary>
        /// Held around every Enqueue on _aiThread.messagesQueue. Methods here release
        /// agentPropertyLock before they take this lock, so the two are never held together.
        /// </summary>
        internal readonly object messagesQueueLock = new object();
        /// <summary>
        /// Guards _answersQueue. Update holds it only while it moves entries into a local queue.
        /// </summary>
        internal readonly object answersQueueLock = new object();
        /// <summary>
        /// Guards every dictionary in the shared block below.
        /// </summary>
        internal readonly object agentPropertyLock = new object();

        /// <summary>
        /// Update only drains this queue; nothing in this class enqueues into it.
        /// </summary>
        private Queue<Message> _answersQueue = new Queue<Message>();

        /// <summary>
        /// Load and unload requests are keyed by graph id. The ToLoad and ToUnLoad sets reject a
        /// second request for an id that is already pending, and the matching lists keep the graphs
        /// until Update flushes both. The Uploaded sets gain an id in Sync and lose it in Unsync.
        /// All of these are used on the host thread only, with no lock.
        /// </summary>
        private HashSet<int> _navZoneUploaded = new HashSet<int>();
        private HashSet<int> _navZoneToUnLoad = new HashSet<int>();
        private HashSet<int> _navzoneToLoad = new HashSet<int>();
        private List<Graph<Capsule>> _graphToUnload = new List<Graph<Capsule>>();
        private List<Graph<Capsule>> _graphToLoad = new List<Graph<Capsule>>();

        /// <summary>
        /// Same scheme as the navigation zone fields above, for polygon navmeshes.
        /// </summary>
        private HashSet<int> _navMeshUploaded = new HashSet<int>();
        private HashSet<int> _navMeshToUnLoad = new HashSet<int>();
        private HashSet<int> _navMeshToLoad = new HashSet<int>();
        private List<Graph<Polygon>> _navGraphToUnload = new List<Graph<Polygon>>();
        private List<Graph<Polygon>> _navGraphToLoad = new List<Graph<Polygon>>();

        //----- SHARED PROPERTY -------
        internal Dictionary<uint, Vector3> _agentIdToPosition = new Dictionary<uint, Vector3>();
        internal Dictionary<uint, Activation> _agentIdToActivation = new Dictionary<uint, Activation>();
        internal Dictionary<uint, Quaternion> _agentIdToOrientation = new Dictionary<uint, Quaternion>();
        internal Dictionary<uint, Gps> _agentIdToGps = new Dictionary<uint, Gps>();
        internal Dictionary<uint, Body> _agentIdToBody = new Dictionary<uint, Body>();
        internal Dictionary<uint, Vision> _agentIdToVision = new Dictionary<uint, Vision>();
        internal Dictionary<uint, Audition> _agentIdToAudition = new Dictionary<uint, Audition>();
        internal Dictionary<uint, Capsule> _capsuleIdToCapsule = new Dictionary<uint, Capsule>();
        internal Dictionary<uint, Polygon> _polygonIdToPolygon = new Dictionary<uint, Polygon>();
        /// <summary>
        /// NearAgentsList copies this dictionary and the distance dictionary below under one lock,
        /// so the two lists it returns come from the same locked state.
        /// </summary>
        internal Dictionary<uint, List<uint>> _agentIdToNearAgentsId = new Dictionary<uint, List<uint>>();
        internal Dictionary<uint, List<float>> _agentIdToNearAgentsDistance = new Dictionary<uint, List<float>>();
        internal Dictionary<uint, List<Tuple<uint, float>>> _agentIdToAudioNearAgent = new Dictionary<uint, List<Tuple<uint, float>>>();
        internal Dictionary<uint, List<uint>> _agentIdToCapsules = new Dictionary<uint, List<uint>>();

        //--- HOST THREAD VARIABLE NO LOCK ---

        private Dictionary<uint, Dictionary<MessageType, List<Signal<uint>>>> _agentIdToMsgCallback = new Dictionary<uint, Dictionary<MessageType, List<Signal<uint>>>>();
        /// <summary>
        /// Created by Initialize, started only by Start.
        /// </summary>
        private Thread _thread = null;
        private AiThread _aiThread = null;

        private RawMap _occluderMap = null;

        /// <summary>
        /// Builds the worker and its thread but does not start them. Start must follow.
        /// </summary>
        public AiThreadDecorator(int size, int depth)
        {
            Initialize(size, depth);
        }

        /// <summary>
        /// size and depth go to AiThread unchanged. Calling this again replaces both the worker and
        /// the thread, and the previous thread is left as it is.
        /// </summary>
        public void Initialize(int size, int depth)
        {
            _aiThread = new AiThread(this, size, depth);
            // As in the engine, an exception on the worker is logged and ends the worker only.
            _thread = new Thread(() => { try { _aiThread.Process(); } catch (System.Exception e) { UnityEngine.Debug.LogException(e); } });
        }

        /// <summary>
        /// Host thread only. Duplicates are kept, so a callback registered twice for the same id
        /// and type runs twice for each answer.
        /// </summary>
        public void RegisterMessageCallback(Agent agent, MessageType type, Signal<uint> callback)
        {
            if (!_agentIdToMsgCallback.ContainsKey(agent.id))
                _agentIdToMsgCallback[agent.id] = new Dictionary<MessageType, List<Signal<uint>>>();
            if (!_agentIdToMsgCallback[agent.id].ContainsKey(type))
                _agentIdToMsgCallback[agent.id][type] = new List<Signal<uint>>();

            _agentIdToMsgCallback[agent.id][type].Add(callback);
        }

        /// <summary>
        /// Removes one occurrence of the callback. It then prunes an emptied list and an emptied
        /// per-agent map, so the ContainsKey checks in Update only find ids and types that still
        /// have callbacks. Unknown ids, types or callbacks are ignored.
        /// </summary>
        public void RemoveMessageCallback(Agent agent, MessageType type, Signal<uint> callback)
        {
            if (_agentIdToMsgCallback.ContainsKey(agent.id))
                if (_agentIdToMsgCallback[agent.id].ContainsKey(type))
                {
                    int index = _agentIdToMsgCallback[agent.id][type].IndexOf(callback);
                    if (index != -1)
                        _agentIdToMsgCallback[agent.id][type].RemoveAt(index);

                    if (_agentIdToMsgCallback[agent.id][type].Count == 0)
                        _agentIdToMsgCallback[agent.id].Remove(type);

                    if (_agentIdToMsgCallback[agent.id].Count == 0)
                        _agentIdToMsgCallback.Remove(agent.id);
                }
        }

        /// <summary>
        /// Replaces the contents of both lists with the stored lists for agentId, copied inside one
        /// lock. The agent must have an entry in both dictionaries, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void NearAgentsList(uint agentId, ref List<uint> ids, ref List<float> distances)
        {
            lock (agentPropertyLock)
            {
                ids.Clear();
                distances.Clear();

                ids.InsertRange(0, _agentIdToNearAgentsId[agentId]);
                distances.InsertRange(0, _agentIdToNearAgentsDistance[agentId]);
            }
        }

        /// <summary>
        /// Same clear-and-copy pattern as NearAgentsList. It throws KeyNotFoundException if agentId
        /// has no capsule list.
        /// </summary>
        public void NearCapsuleList(uint agentId, ref List<uint> capsuleIds)
        {
            lock (agentPropertyLock)
            {
                capsuleIds.Clear();
                capsuleIds.InsertRange(0, _agentIdToCapsules[agentId]);
            }
        }

        /// <summary>
        /// Unlike the other Near methods, res is not cleared and a missing agent is not an error.
        /// Stored entries are inserted ahead of what res already holds. Example: res [x] with
        /// stored [a, b] gives [a, b, x], and an unknown id leaves [x].
        /// </summary>
        public void NearAudioAgentsList(uint agentId, List<Tuple<uint, float>> res)
        {
            lock (agentPropertyLock)
            {
                if (_agentIdToAudioNearAgent.ContainsKey(agentId))
                    res.InsertRange(0, _agentIdToAudioNearAgent[agentId]);
            }
        }

        /// <summary>
        /// Must run on the host thread, because it reads the callback map and the pending
        /// navigation lists without any lock.
        /// </summary>
        public void Update()
        {
            // The count is read without messagesQueueLock. Locking locker is required because
            // Monitor.Pulse throws SynchronizationLockException unless the caller owns the
            // monitor. Pulse wakes at most one thread waiting on locker.
            if (_aiThread.messagesQueue.Count > 0)
            {
                lock (locker)
                {
                    Monitor.Pulse(locker);
                }
            }

            // Unloads run before loads, and zones before meshes. A graph that was both unloaded
            // and loaded since the last call therefore ends up registered, because its UNSYNC
            // messages are queued ahead of its SYNC messages. Every node visited takes the
            // property lock and the queue lock.
            if (_graphToUnload.Count > 0)
            {
                for (int i = 0; i < _graphToUnload.Count; i++)
                {
                    UnsyncNavigationZone(_graphToUnload[i]);
                }
                // Clearing the id set together with the list lets the same graph be requested
                // again before the next Update.
                _graphToUnload.Clear();
                _navZoneToUnLoad.Clear();
            }

            if (_graphToLoad.Count > 0)
            {
                for (int i = 0; i < _graphToLoad.Count; i++)
                {
                    SyncNavigationZone(_graphToLoad[i]);
                }
                _graphToLoad.Clear();
                _navzoneToLoad.Clear();
            }

            if (_navGraphToUnload.Count > 0)
            {
                for (int i = 0; i < _navGraphToUnload.Count; i++)
                {
                    UnsyncNavMesh(_navGraphToUnload[i]);
                }
                _navGraphToUnload.Clear();
                _navMeshToUnLoad.Clear();
            }

            if (_navGraphToLoad.Count > 0)
            {
                for (int i = 0; i < _navGraphToLoad.Count; i++)
                {
                    SyncNavMesh(_navGraphToLoad[i]);
                }
                _navGraphToLoad.Clear();
                _navMeshToLoad.Clear();
            }

            //Dispatch Aswers within the Game Thread.
            if (_answersQueue.Count > 0)
            {
                int count = 0;
                // Answers are moved to a local queue under the lock, and callbacks then run with
                // no lock held. Other holders of answersQueueLock therefore never wait on a
                // callback.
                Queue<Message> answerList = new Queue<Message>();

                lock (answersQueueLock)
                {
                    count = _answersQueue.Count;
                    while (count-- > 0)
                        answerList.Enqueue(_answersQueue.Dequeue());

                    // count becomes the number of answers actually moved, which is the bound of
                    // the dispatch loop.
                    count = answerList.Count;
                }

                Message m = null;
                for (int i = 0; i < count; i++)
                {
                    m = answerList.Dequeue();

                    uint id = m.targetId;

                    // An answer whose target has no callback for its type is dropped. Callbacks
                    // receive feedbackId, not targetId.
                    if (m != null && _agentIdToMsgCallback.ContainsKey(id))
                    {
                        if (_agentIdToMsgCallback[id].ContainsKey(m.type))
                        {
                            // A copy is walked, so a callback may register or remove a callback for
                            // this same id and type.
                            foreach (Signal<uint> s in new List<Signal<uint>>(_agentIdToMsgCallback[id][m.type]))
                                s.Execute(m.feedbackId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false before Start, and again once Process returns or throws, because the thread
        /// body catches and logs the exception.
        /// </summary>
        public bool IsAlive()
        {
            return _thread.IsAlive;
        }

        /// <summary>
        /// The flag is set before Thread.Start, so it is already true when Process begins. A Thread
        /// can be started only once, so starting again after Stop needs a new Initialize first.
        /// </summary>
        public void Start()
        {
            _aiThread.Initialize();
            _aiThread._running = true;
            _thread.Start();
        }

        /// <summary>
        /// Clears _running, then pulses so a worker waiting on locker wakes up, sees the flag and
        /// exits. Join blocks the caller until the thread ends; a thread never started has none.
        /// </summary>
        public void Stop()
        {
            _aiThread._running = false;
            lock (locker)
            {
                Monitor.Pulse(locker);
            }
            if (_thread.IsAlive)
                _thread.Join();
        }

        /// <summary>
        /// Overwrites both position and orientation, then queues an UPDATE for the agent. The two
        /// locks are taken one after the other and never nested.
        /// </summary>
        public void TryUpdateAgent(Agent agent, Vector3 position, Quaternion orientation)
        {
            lock (agentPropertyLock)
            {
                _agentIdToPosition[agent.id] = position;
                _agentIdToOrientation[agent.id] = orientation;
            }

            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.UPDATE, agent.id));
            }
        }

        /// <summary>
        /// Seeds a position only for an agent that has none stored. It tries the actor's transform
        /// first, then BodyModule.Origin, then Vector3.zero, and leaves an existing position
        /// unchanged. The UPDATE message is queued in every case.
        /// </summary>
        public void TryUpdateAgent(Agent agent)
        {
            lock (agentPropertyLock)
            {
                if (!_agentIdToPosition.ContainsKey(agent.id))
                {
                    if (agent.actor != null)
                        _agentIdToPosition[agent.id] = agent.actor.gameObject.transform.position;
                    else
                        if (agent.GetModule<BodyModule>() != null)
                        _agentIdToPosition[agent.id] = agent.GetModule<BodyModule>().Origin;
                    else
                        _agentIdToPosition[agent.id] = Vector3.zero;
                }
            }

            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.UPDATE, agent.id));
            }
        }

        /// <summary>
        /// The Register methods for body, gps, vision, audition and activation store an instance
        /// built from the argument, not the caller's object, and queue no message.
        /// </summary>
        public void RegisterBody(Agent agent, Body body)
        {
            lock (agentPropertyLock)
            {
                _agentIdToBody[agent.id] = new Body(body);
            }
        }

        public void RegisterGps(Agent agent, Gps gps)
        {
            lock (agentPropertyLock)
            {
                _agentIdToGps[agent.id] = gps.Clone();
            }
        }

        /// <summary>
        /// Stores the Clone result under the given id, then queues SYNC_CAPSULE. Registering an id
        /// that already exists replaces the stored capsule and queues another SYNC.
        /// </summary>
        public void RegisterCapsule(uint capsuleId, Capsule capsule)
        {
            lock (agentPropertyLock)
            {
                _capsuleIdToCapsule[capsuleId] = capsule.Clone();
            }

            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.SYNC_CAPSULE, capsuleId));
            }
        }

        /// <summary>
        /// Removing an unknown id leaves the dictionary unchanged but still queues UNSYNC_CAPSULE.
        /// The polygon pair below follows the same pattern.
        /// </summary>
        public void RemoveCapsule(uint capsuleId)
        {
            lock (agentPropertyLock)
            {
                _capsuleIdToCapsule.Remove(capsuleId);
            }

            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.UNSYNC_CAPSULE, capsuleId));
            }
        }

        public void RegisterPolygon(uint polygonId, Polygon polygon)
        {
            lock (agentPropertyLock)
            {
                _polygonIdToPolygon[polygonId] = polygon.Clone();
            }

            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.SYNC_POLYGON, polygonId));
            }
        }

        public void RemovePolygon(uint polygonId)
        {
            lock (agentPropertyLock)
            {
                _polygonIdToPolygon.Remove(polygonId);
            }

            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.UNSYNC_POLYGON, polygonId));
            }
        }

        /// <summary>
        /// The enable and disable methods set locked on the stored instance, not on a graph node,
        /// and queue nothing. The id must already be registered, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void EnableCapsule(uint capsuleId)
        {
            lock (agentPropertyLock)
            {
                _capsuleIdToCapsule[capsuleId].locked = false;
            }
        }

        public void DisableCapsule(uint capsuleId)
        {
            lock (agentPropertyLock)
            {
                _capsuleIdToCapsule[capsuleId].locked = true;
            }
        }

        public void EnablePolygon(uint polygonId)
        {
            lock (agentPropertyLock)
            {
                _polygonIdToPolygon[polygonId].locked = false;
            }
        }

        public void DisablePolygon(uint polygonId)
        {
            lock (agentPropertyLock)
            {
                _polygonIdToPolygon[polygonId].locked = true;
            }
        }

        public void RegisterVision(Agent agent, Vision vision)
        {
            lock (agentPropertyLock)
            {
                _agentIdToVision[agent.id] = new Vision(vision);
            }
        }

        public void RegisterAudition(Agent agent, Audition audition)
        {
            lock (agentPropertyLock)
            {
                _agentIdToAudition[agent.id] = new Audition(audition);
            }
        }

        /// <summary>
        /// These wrappers only queue a message of the named type for agent.id. They take
        /// messagesQueueLock alone and touch no shared dictionary.
        /// </summary>
        public void SyncAgent(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.SYNC_VISUAL, agent.id));
            }
        }

        public void UnsyncAgent(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.UNSYNC_VISUAL, agent.id));
            }
        }

        public void ComputeVision(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.COMPUTE_VISION, agent.id));
            }
        }

        public void ComputeNavZone(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.COMPUTE_NAVZONE, agent.id));
            }
        }

        public void ComputeNavMesh(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.COMPUTE_NAVMESH, agent.id));
            }
        }

        public void ComputeAudition(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.COMPUTE_AUDIO, agent.id));
            }
        }

        public void SyncAgentAudio(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.SYNC_AUDIO, agent.id));
            }
        }

        public void UnsyncAgentAudio(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.UNSYNC_AUDIO, agent.id));
            }
        }

        /// <summary>
        /// Only records the request; the graph is processed in the next Update. A repeat request
        /// for an id already pending is ignored, and the graph object is held until that Update.
        /// </summary>
        public void UnLoadNavigationZone(Graph<Capsule> navigationZone)
        {
            if (!_navZoneToUnLoad.Contains(navigationZone.id))
            {
                _navZoneToUnLoad.Add(navigationZone.id);
                _graphToUnload.Add(navigationZone);
            }
        }

        public void LoadNavigationZone(Graph<Capsule> navigationZone)
        {
            if (!_navzoneToLoad.Contains(navigationZone.id))
            {
                _navzoneToLoad.Add(navigationZone.id);
                _graphToLoad.Add(navigationZone);
            }
        }

        public void UnLoadNavMesh(Graph<Polygon> navmesh)
        {
            if (!_navMeshToUnLoad.Contains(navmesh.id))
            {
                _navMeshToUnLoad.Add(navmesh.id);
                _navGraphToUnload.Add(navmesh);
            }
        }

        public void LoadNavMesh(Graph<Polygon> navmesh)
        {
            if (!_navMeshToLoad.Contains(navmesh.id))
            {
                _navMeshToLoad.Add(navmesh.id);
                _navGraphToLoad.Add(navmesh);
            }
        }

        /// <summary>
        /// Visits every node reachable from the graph's node list, breadth first. All listed nodes
        /// are queued up front and edge targets are queued as they are found, so nodes reached only
        /// through edges are processed too. visited ensures each id is handled once: for nodes A
        /// and B with an edge from A to B, the queue A, B, B handles A and B and skips the second
        /// B.
        /// </summary>
        private void UnsyncNavMesh(Graph<Polygon> navMesh)
        {
            _navMeshUploaded.Remove(navMesh.id);
            Queue<GraphNode<Polygon>> queue = new Queue<GraphNode<Polygon>>();
            HashSet<int> visited = new HashSet<int>();
            GraphNode<Polygon> current = null;
            for (int i = 0; i < navMesh.NumNodes; i++)
                queue.Enqueue(navMesh.Nodes[i]);
            while (queue.Count > 0)
            {
                current = queue.Dequeue();
                // skip node already processed
                if (visited.Contains(current.id))
                    continue;
                // The id is marked before the node is processed, so a cycle through edges cannot
                // requeue the same node forever.
                visited.Add(current.id);
                // insert node here
                RemovePolygon((uint)current.id);
                // insert neighbours
                for (int i = 0; i < current.Edges.Count; i++)
                    queue.Enqueue(current.Edges[i].endNode);
            }
        }

        /// <summary>
        /// Capsule counterpart of UnsyncNavMesh: each reached node id is removed and UNSYNC_CAPSULE
        /// is queued for it.
        /// </summary>
        private void UnsyncNavigationZone(Graph<Capsule> navigationZone)
        {
            _navZoneUploaded.Remove(navigationZone.id);
            Queue<GraphNode<Capsule>> queue = new Queue<GraphNode<Capsule>>();
            HashSet<int> visited = new HashSet<int>();
            GraphNode<Capsule> current = null;
            for (int i = 0; i < navigationZone.NumNodes; i++)
                queue.Enqueue(navigationZone.Nodes[i]);
            while (queue.Count > 0)
            {
                current = queue.Dequeue();
                // skip node already processed
                if (visited.Contains(current.id))
                    continue;
                visited.Add(current.id);
                // insert node here
                RemoveCapsule((uint)current.id);
                // insert neighbours
                for (int i = 0; i < current.Edges.Count; i++)
                    queue.Enqueue(current.Edges[i].endNode);
            }
        }

        /// <summary>
        /// Registers each reached node's Content under its node id, cast to uint, using the same
        /// walk as UnsyncNavMesh. A SYNC_POLYGON message is queued for each node.
        /// </summary>
        private void SyncNavMesh(Graph<Polygon> navMesh)
        {
            _navMeshUploaded.Add(navMesh.id);
            Queue<GraphNode<Polygon>> queue = new Queue<GraphNode<Polygon>>();
            HashSet<int> visited = new HashSet<int>();
            GraphNode<Polygon> current = null;
            for (int i = 0; i < navMesh.NumNodes; i++)
                queue.Enqueue(navMesh.Nodes[i]);
            while (queue.Count > 0)
            {
                current = queue.Dequeue();
                // skip node already processed
                if (visited.Contains(current.id))
                    continue;
                // DisablePolygon must follow RegisterPolygon, because it sets locked on the
                // instance that registration stored and throws for an id not yet registered.
                visited.Add(current.id);
                // insert node here
                RegisterPolygon((uint)current.id, current.Content);
                // set node status
                if (current.locked)
                    DisablePolygon((uint)current.id);
                // insert neighbours
                for (int i = 0; i < current.Edges.Count; i++)
                    queue.Enqueue(current.Edges[i].endNode);
            }
        }

        /// <summary>
        /// Capsule counterpart of SyncNavMesh, queuing SYNC_CAPSULE per reached node.
        /// </summary>
        private void SyncNavigationZone(Graph<Capsule> navigationZone)
        {
            _navZoneUploaded.Add(navigationZone.id);
            Queue<GraphNode<Capsule>> queue = new Queue<GraphNode<Capsule>>();
            HashSet<int> visited = new HashSet<int>();
            GraphNode<Capsule> current = null;
            for (int i = 0; i < navigationZone.NumNodes; i++)
                queue.Enqueue(navigationZone.Nodes[i]);
            while (queue.Count > 0)
            {
                current = queue.Dequeue();
                // skip node already processed
                if (visited.Contains(current.id))
                    continue;
                // As in SyncNavMesh, DisableCapsule only works after RegisterCapsule has stored
                // the id.
                visited.Add(current.id);
                // insert node here
                RegisterCapsule((uint)current.id, current.Content);
                // set node status
                if (current.locked)
                    DisableCapsule((uint)current.id);
                // insert neighbours
                for (int i = 0; i < current.Edges.Count; i++)
                {
                    queue.Enqueue(current.Edges[i].endNode);
                }
            }
        }

        /// <summary>
        /// Keyed by a raw id rather than an Agent, and queues nothing. ComputeActivation is the
        /// call that queues work.
        /// </summary>
        public void RegisterActivation(uint agentId, Activation activation)
        {
            lock (agentPropertyLock)
            {
                _agentIdToActivation[agentId] = activation.Clone();
            }
        }

        /// <summary>
        /// SET_ACTIVE and SET_PASSIVE only queue messages; no state in this class changes.
        /// </summary>
        public void SetActiveAgent(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.SET_ACTIVE, agent.id));
            }
        }

        public void SetPassiveAgent(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.SET_PASSIVE, agent.id));
            }
        }

        public void ComputeActivation(Agent agent)
        {
            lock (messagesQueueLock)
            {
                _aiThread.messagesQueue.Enqueue(new Message(MessageType.COMPUTE_ACTIVATION, agent.id));
            }
        }
    }
}
