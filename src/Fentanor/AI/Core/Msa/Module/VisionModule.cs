/*
 * Tracks which other agents this agent can see and raises enter and leave signals for them. A
 * vision pass is requested from the environment proxy on each environment update or on each
 * locomotion change, depending on the vision's update method, or else only when ComputeVision is
 * called. The proxy answers through the COMPUTE_VISION callback registered in Initialize, which
 * runs SynchronizedVision. That method refreshes the near-agent lists, then compares them with the
 * set already in sight to fire per-agent or general on-sight and off-sight signals. Initialize
 * must run first, since it stores the environment and the module dependencies.
 */
using System;
using System.Collections.Generic;
using Type = Fentanor.Type;
using Fentanor.Collections;
using Fentanor.Collections.Graph;
using Fentanor.Type.Shape;
using Fentanor.Enum;

namespace Fentanor.AI.Core.Msa.Module
{
  public class VisionModule : AbstractModule
  {
    public List<uint> nearAgentsId { get{ return _nearAgentsId; } }
    public List<float> nearAgentsDistance { get{ return _nearAgentsDistance; } }

    /// <summary>
    /// Bound to SynchronizedVision in the constructor and handed to the proxy in Initialize for
    /// COMPUTE_VISION messages.
    /// </summary>
    public Signal.Signal<uint> synchronized { get{ return _synchronized; } }
    /// <summary>
    /// Fires when an agent enters sight and has no per-agent on-sight signal of its own.
    /// </summary>
    public Signal.Signal<Agent> onSightChanged { get{ return _onSightChanged; } }
    public Signal.Signal<Agent> offSightChanged { get{ return _offSightChanged; } }
    /// <summary>
    /// Fires after every refresh of the near-agent lists, before any enter or leave signal.
    /// </summary>
    public Signal.Signal<VisionModule> changed { get{ return _changed; } }
    public Type.Vision vision { get{ return _vision; } }

    private Type.Vision _vision = null;
    private BodyModule _bodyModule = null;
    private LocomotionModule _locomotionModule = null;

    private Environment _env = null;

    private Signal.Signal<VisionModule> _changed = new Signal.Signal<VisionModule>();
    private Signal.Signal<uint> _synchronized = new Signal.Signal<uint>();

    /// <summary>
    /// Parallel with _nearAgentsDistance: index i of both lists holds one agent id and its distance
    /// from the last SynchronizedVision.
    /// </summary>
    private List<uint> _nearAgentsId = new List<uint>();
    private List<float> _nearAgentsDistance = new List<float>();

    private Signal.Signal<Agent> _onSightChanged = new Signal.Signal<Agent>();
    private Signal.Signal<Agent> _offSightChanged = new Signal.Signal<Agent>();

    /// <summary>
    /// An agent with an entry here is reported only through its own signal, never through
    /// onSightChanged, and only within the distance stored for it in _agentIdToOnSightDistance.
    /// </summary>
    private Dictionary<uint, Signal.Signal<Agent>> _agentIdToOnSightCallback = new Dictionary<uint, Signal.Signal<Agent>>();
    private Dictionary<uint, float> _agentIdToOnSightDistance = new Dictionary<uint, float>();
    private Dictionary<uint, Signal.Signal<Agent>> _agentIdToOffSightCallback = new Dictionary<uint, Signal.Signal<Agent>>();
    /// <summary>
    /// Ids currently counted as in sight; SynchronizedVision compares each new near list against it
    /// to find who entered and who left.
    /// </summary>
    private HashSet<uint> _onSightAgents = new HashSet<uint>();

    public VisionModule(Type.Vision vision)
    {
      _vision = vision;
      _synchronized.Bind(SynchronizedVision);
    }

    /// <summary>
    /// Several callbacks can share one agent's signal, but only one distance is kept per agent, so
    /// the latest call sets it for all of them.
    /// </summary>
    public void BindOnSight(uint agentId, Action<Agent> callback, float visionDistance = -1f)
    {
      if(!_agentIdToOnSightCallback.ContainsKey(agentId))
        _agentIdToOnSightCallback[agentId] = new Signal.Signal<Agent>();

      // Example with radius 2: -1 or 5 become 2, while 1.5 stays 1.5.
      visionDistance = (visionDistance < 0f || visionDistance > _vision.visionSphereRadius) ? _vision.visionSphereRadius : visionDistance;
      _agentIdToOnSightCallback[agentId].Bind(callback);
      _agentIdToOnSightDistance[agentId] = visionDistance;
    }

    public bool HasOnSight(uint agentId, Action<Agent> callback)
    {
      if(_agentIdToOnSightCallback.ContainsKey(agentId))
        return _agentIdToOnSightCallback[agentId].HasCallback(callback);
      else
        return false;
    }

    /// <summary>
    /// Throws only when no on-sight signal was ever created for agentId; the signal and its
    /// distance entry stay in place after unbinding.
    /// </summary>
    public void UnbindOnSight(uint agentId, Action<Agent> callback)
    {
      if(_agentIdToOnSightCallback.ContainsKey(agentId))
        _agentIdToOnSightCallback[agentId].Unbind(callback);
      else
        throw new Exception("This callback does not exist.");
    }

    public void BindOffSight(uint agentId, Action<Agent> callback)
    {
      if(!_agentIdToOffSightCallback.ContainsKey(agentId))
        _agentIdToOffSightCallback[agentId] = new Signal.Signal<Agent>();

      _agentIdToOffSightCallback[agentId].Bind(callback);
    }

    public bool HasOffSight(uint agentId, Action<Agent> callback)
    {
      if(_agentIdToOffSightCallback.ContainsKey(agentId))
        return _agentIdToOffSightCallback[agentId].HasCallback(callback);
      else
        return false;
    }

    public void UnbindOffSight(uint agentId, Action<Agent> callback)
    {
      if(_agentIdToOffSightCallback.ContainsKey(agentId))
        _agentIdToOffSightCallback[agentId].Unbind(callback);
      else
        throw new Exception("This callback does not exist.");
    }

    public override void Initialize(Environment environment)
    {
      _env = environment;
      // Set when BodyModule, or for ON_MOVE vision LocomotionModule, is missing; the owner's
      // moduleAdded handler then picks them up once they are added.
      bool errorDependency = false;

      if(_owner.GetModule<BodyModule>() != null)
        _bodyModule = Owner.GetModule<BodyModule>();
      else
        errorDependency = true;


      if(_vision.visionType == UpdateMethod.ON_MOVE)
      {
        if(_owner.GetModule<LocomotionModule>() != null)
        {
          _locomotionModule = Owner.GetModule<LocomotionModule>();
          _locomotionModule.changed.Bind(Update);
        }
        else
          errorDependency = true;
      }

      if(errorDependency)
        Owner.moduleAdded.Bind(OwnerModuleAddedHandler);

      if(_vision.visionType == UpdateMethod.ON_UPDATE)
        environment.updated.Bind(Update);

      // These registrations let ComputeVision requests come back into SynchronizedVision through
      // _synchronized.
      environment.Proxy.RegisterVision(_owner, _vision);
      environment.Proxy.RegisterMessageCallback(_owner, MessageType.COMPUTE_VISION, _synchronized);

    }

    /// <summary>
    /// Stays subscribed until both the body and locomotion modules are known, then unbinds itself;
    /// a late locomotion module drives Update only for ON_MOVE vision.
    /// </summary>
    private void OwnerModuleAddedHandler(Type.Tuple<Agent, IModule> addedModuleTuple)
    {
      if(addedModuleTuple.v1 is LocomotionModule)
      {
        if (_bodyModule != null)
          Owner.moduleAdded.Unbind(OwnerModuleAddedHandler);

        _locomotionModule = (LocomotionModule)addedModuleTuple.v1;
        if(_vision.visionType == UpdateMethod.ON_MOVE)
          _locomotionModule.changed.Bind(Update);

      }
      else if(addedModuleTuple.v1 is BodyModule)
      {
        if (_locomotionModule != null)
          Owner.moduleAdded.Unbind(OwnerModuleAddedHandler);

        _bodyModule = (BodyModule)addedModuleTuple.v1;
      }
    }

    private void SynchronizedVision(uint feedbackId)
    {
      // Both lists are passed by ref, so the public getters see whatever the proxy leaves in them.
      _owner.environment.Proxy.NearAgentsList(_owner.id, ref _nearAgentsId, ref _nearAgentsDistance);

      _changed.Execute(this);

      // compute hashset differences
      HashSet<uint> offSightAgents = new HashSet<uint>(_onSightAgents);

      // loop on near agents
      for(int i = 0; i < _nearAgentsId.Count; i++)
      {
        uint nearAgent = _nearAgentsId[i];
        float distance = _nearAgentsDistance[i];
        // onsight if the agent was not onsight before
        if(!_onSightAgents.Contains(nearAgent))
        {
          // An agent with its own on-sight signal enters sight only within its bound distance;
          // outside it stays unmarked and is tested again on the next refresh. Example: bound
          // distance 1.5 and reported 1.8 gives no event, while reported 1.2 marks it and fires
          // the signal.
          if(_agentIdToOnSightCallback.ContainsKey(nearAgent))
          {
            if(_agentIdToOnSightDistance[nearAgent] >= distance)
            {
              _onSightAgents.Add(nearAgent);
              _agentIdToOnSightCallback[nearAgent].Execute(_env.GetAgentById(nearAgent));
            }
          }
          else
          {
            // Without a per-agent signal any near agent counts, and only the general
            // onSightChanged fires.
            _onSightAgents.Add(nearAgent);
            _onSightChanged.Execute(_env.GetAgentById(nearAgent));
          }
        }
        else
          offSightAgents.Remove(nearAgent);
      }

      // loop on the remaining agents that does not satisfy the constraint "isnear" anymore
      foreach(uint offsighters in offSightAgents)
      {
        // Whatever is left in offSightAgents was in sight before but is absent from the near list now, so it
        // leaves sight.
        _onSightAgents.Remove(offsighters);
        // run the specialized callbacks
        if(_agentIdToOffSightCallback.ContainsKey(offsighters))
          _agentIdToOffSightCallback[offsighters].Execute(_env.GetAgentById(offsighters));
        else
          _offSightChanged.Execute(_env.GetAgentById(offsighters));
      }
    }

    /// <summary>
    /// Determines whether this agent is in sight of the current agent and compute the distance
    /// </summary>
    /// <param name="agent">Near agent.</param>
    public float IsOnSight(Agent agent)
    {
      // Reads the lists from the last SynchronizedVision, so the answer is only as fresh as that
      // refresh; -1 means the agent was not in the near list.
      int idx = _nearAgentsId.IndexOf(agent.id);

      if(idx == -1)
        return -1f;

      return _nearAgentsDistance[idx];
    }

    public override void Update(Environment environment)
    {
      ComputeVision();
    }

    /// <summary>
    /// trigger compute perception
    /// </summary>
    public void ComputeVision()
    {
      // Nothing is returned here; the outcome reaches this module through SynchronizedVision.
      _env.Proxy.ComputeVision(_owner);
    }

    public override void Pause()
    {
      if(_vision.visionType == UpdateMethod.ON_UPDATE)
        _owner.environment.updated.Unbind(Update);
      
      else if(_vision.visionType == UpdateMethod.ON_MOVE)
      {
        // The HasCallback guards keep Pause and Resume from unbinding a missing handler or binding
        // Update twice on the locomotion signal.
        if(_locomotionModule != null && _locomotionModule.changed.HasCallback(Update))
          _locomotionModule.changed.Unbind(Update);
      }

    }

    public override void Resume()
    {
      // These null checks let Resume run even after Reset has cleared _vision and _owner.
      if(_vision != null)
      {
        if(_vision.visionType == UpdateMethod.ON_UPDATE)
        {
          if(_owner != null && _owner.environment != null)
            _owner.environment.updated.Bind(Update);
        }
        else if(_vision.visionType == UpdateMethod.ON_MOVE)
        {
          if(_locomotionModule != null && !_locomotionModule.changed.HasCallback(Update))
            _locomotionModule.changed.Bind(Update);
        }
      }
    }

    public override void Reset()
    {
      if(_vision.visionType == UpdateMethod.ON_UPDATE)
      {
        if(_owner.environment.updated.HasCallback(Update))
          _owner.environment.updated.Unbind(Update);
      }
      else if(_vision.visionType == UpdateMethod.ON_MOVE)
      {
        if(_locomotionModule != null && _locomotionModule.changed.HasCallback(Update))
          _locomotionModule.changed.Unbind(Update);
      }
      if(_owner.moduleAdded.HasCallback(OwnerModuleAddedHandler))
        _owner.moduleAdded.Unbind(OwnerModuleAddedHandler);

      // Owner and vision are dropped only after all unbinding, because the unbinding above reads
      // both.
      _owner = null;
      _vision = null;

      _synchronized.Dispose();
      _changed.Dispose();
      _onSightChanged.Dispose();
      _offSightChanged.Dispose();

      foreach(var sig in _agentIdToOffSightCallback.Values)
        sig.Dispose();

      foreach(var sig in _agentIdToOnSightCallback.Values)
        sig.Dispose();

      _agentIdToOffSightCallback.Clear();
      _agentIdToOnSightCallback.Clear();
    }

    public override System.Type Type()
    {
      return typeof(VisionModule);
    }
  }

}
