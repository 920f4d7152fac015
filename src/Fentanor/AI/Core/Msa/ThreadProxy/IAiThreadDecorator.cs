/*
 * Declares the calls the game thread makes on the perception worker: Start, Stop and Update drive
 * it; the Sync, Register and Compute calls hand over agents, their modules and requests; the Near
 * queries answer into lists the caller passes in; and navigation zones and navmeshes are loaded
 * and unloaded as whole graphs.
 */
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;
using Fentanor.Enum;

using Signal;

namespace Fentanor.AI.Core.Msa.ThreadProxy
{
    /// <summary>
    /// The game thread's side of the perception worker: agents and navigation shapes are copied in,
    /// requests are queued, and answers come back through the callbacks registered per agent and
    /// message type when Update runs.
    /// </summary>
    public interface IAiThreadDecorator
    {
        RawMap occluderMap { get; set; }

        void Start();
        void Stop();
        void Update();

        void SyncAgent(Agent agent);
        void UnsyncAgent(Agent agent);
        void SyncAgentAudio(Agent agent);
        void UnsyncAgentAudio(Agent agent);
        void TryUpdateAgent(Agent agent);
        void TryUpdateAgent(Agent agent, Vector3 position, Quaternion orientation);

        void RegisterBody(Agent agent, Body body);
        void RegisterGps(Agent agent, Gps gps);
        void RegisterVision(Agent agent, Vision vision);
        void RegisterAudition(Agent agent, Audition audition);
        /// <summary>
        /// Activation is registered by agent id rather than by Agent, unlike the other Register
        /// calls.
        /// </summary>
        void RegisterActivation(uint agentId, Activation activation);
        void RegisterMessageCallback(Agent agent, MessageType type, Signal<uint> callback);

        void ComputeVision(Agent agent);
        void ComputeAudition(Agent agent);
        void ComputeActivation(Agent agent);
        void ComputeNavZone(Agent agent);
        void ComputeNavMesh(Agent agent);
        void SetActiveAgent(Agent agent);
        void SetPassiveAgent(Agent agent);

        /// <summary>
        /// The ids and distances lists are passed by ref, so the call can fill or replace the
        /// caller's lists.
        /// </summary>
        void NearAgentsList(uint agentId, ref List<uint> ids, ref List<float> distances);
        void NearCapsuleList(uint agentId, ref List<uint> capsuleIds);
        /// <summary>
        /// Results come as id and float pairs in res, which is passed without ref, so the caller's
        /// own list is the one filled.
        /// </summary>
        void NearAudioAgentsList(uint agentId, List<Tuple<uint, float>> res);

        void EnableCapsule(uint capsuleId);
        void DisableCapsule(uint capsuleId);
        void LoadNavigationZone(Graph<Capsule> navigationZone);
        void UnLoadNavigationZone(Graph<Capsule> navigationZone);
        void LoadNavMesh(Graph<Polygon> navmesh);
        void UnLoadNavMesh(Graph<Polygon> navmesh);
    }
}
