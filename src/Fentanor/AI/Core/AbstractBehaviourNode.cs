using System;

using System.Collections.Generic;

using Fentanor.Enum;
using Fentanor.Collections;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;

using Json.Parser;

namespace Fentanor.AI.Core
{
    /// <summary>
    /// Behaviour node base class, all behaviour node should inherit this class.
    /// </summary>
    public abstract class AbstractBehaviourNode
    {
        /// <summary>
        /// Behaviour node id, default value is based on class instance numbers.
        /// </summary>
        public int id = ids++;

        /// <summary>
        /// State per agent id, because a single node instance is shared by every agent running the
        /// tree.
        /// </summary>
        private Dictionary<uint, BehaviourState> _agentIdToState = new Dictionary<uint, BehaviourState>();

        /// <summary>
        /// Parent of the node, if null it should be the root node.
        /// </summary>
        private AbstractBehaviourNode _parent = null;

        /// <summary>
        /// Returns the children list.
        /// </summary>
        private List<AbstractBehaviourNode> _children = new List<AbstractBehaviourNode>();

        /// <summary>
        /// Database containing data accessible for each node of the tree depending of the current active
        /// agent and only for that specific agent.
        /// </summary>
        private Dictionary<uint, DataContainer> _agentIdToData = null;

        /// <summary>
        /// Blackboard of the node, every agent have his own blackboard that every node can access. The
        /// blackboard is only for an agent and need to be initialize for all agents. Every node need to
        /// declare taht this variable is a blackboard.
        /// </summary>
        private Dictionary<uint, DataContainer> _agentIdToBlackboard = null;

        /// <summary>
        /// Database containig data accessible for each node of the tree and share between agents.
        /// </summary>
        private DataContainer _sharedData = null;

        /// <summary>
        /// Data container local for this node specifically.
        /// </summary>
        private DataContainer _nodeData = null;

        #region Variable Agent Instancing

        /// <summary>
        /// This is redundant with variablesSource by contains its keys.
        /// </summary>
        private HashSet<string> _variables = null;

        /// <summary>
        /// Variables in the value list that are actually an entrance.
        /// </summary>
        private HashSet<string> _entries = null;

        /// <summary>
        /// Used to get variable values for when they are initialized.
        /// </summary>
        private Dictionary<string, DataSourceEnum> _variablesSource = null;

        /// <summary>
        /// To keep track of which agent this node current set variables are about: a tracked agent
        /// id to, per agent that stores it, the variable name it is stored under.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, string>> _agentIdToKey = null;

        /// <summary>
        /// Maps a tracked agent id to the ids of agents that store it in a variable.
        /// </summary>
        private Dictionary<uint, HashSet<uint>> _agentVariableToAgents = null;

        /// <summary>
        /// Reverse of the previous map: an agent id to the ids of the agents it tracks.
        /// </summary>
        private Dictionary<uint, HashSet<uint>> _agentToAgentVariables = null;

        #endregion

        /// <summary>
        /// Indicate a node as being initialized.
        /// </summary>
        internal HashSet<uint> _initializedAgent = new HashSet<uint>();

        /// <summary>
        /// Currently active agent.
        /// </summary>
        protected Agent _currentAgent = null;

        /// <summary>
        /// Currently active node from the tree, typically this is only useful for complex node like sequences.
        /// </summary>
        protected AbstractBehaviourNode _activeNode = null;

        /// <summary>
        /// State of the node for the current agent.
        /// </summary>
        public BehaviourState state
        {
            // Throws if the current agent has no state yet; Reset or a setter must write it first.
            get { return _agentIdToState[_currentAgent.id]; }
            set { _agentIdToState[_currentAgent.id] = value; }
        }

        /// <summary>
        /// Get current active agent.
        /// </summary>
        public Agent currentAgent
        {
            get { return _currentAgent; }
            set { _currentAgent = value; }
        }

        /// <summary>
        /// Returns the parent node of this node.
        /// </summary>
        public AbstractBehaviourNode parent { get { return _parent; } }

        /// <summary>
        /// Returns the children list.
        /// </summary>
        public List<AbstractBehaviourNode> children { get { return _children; } }

        /// <summary>
        /// Must be executed when a new agents is created.
        /// </summary>
        internal void InitializeAgent(Agent agent)
        {
            // Every agent stores itself under "ME", which also starts tracking its own position
            // and speed.
            InitializeData("ME", agent, agent);
            _initializedAgent.Add(agent.id);
        }

        internal void SetVariablesList(List<string> entries, List<string> vars, List<DataSourceEnum> source)
        {
            _variables = new HashSet<string>();
            _variablesSource = new Dictionary<string, DataSourceEnum>();
            _entries = new HashSet<string>();
            _agentIdToKey = new Dictionary<uint, Dictionary<uint, string>>();
            _agentVariableToAgents = new Dictionary<uint, HashSet<uint>>();
            _agentToAgentVariables = new Dictionary<uint, HashSet<uint>>();

            // Appends "ME" to the caller's lists, so the passed lists are modified.
            entries.Add("ME");
            vars.Add("ME");
            source.Add(DataSourceEnum.BEHAVIOUR);

            int i = 0;
            for (; i < vars.Count; ++i)
            {
                _variablesSource[vars[i]] = source[i];
                _variables.Add(vars[i]);
            }

            for (i = 0; i < entries.Count; ++i)
                _entries.Add(entries[i]);
        }

        internal void AddVariable(string key, DataSourceEnum source, bool asEntry = false)
        {
            // An existing key keeps its first source and entry flag.
            if (!GetVariablesSet().Contains(key))
            {
                _variablesSource[key] = source;
                _variables.Add(key);

                if (asEntry)
                    _entries.Add(key);
            }
        }

        /// <summary>
        /// Node-local values come from the JSON fields; each field becomes a NODE-sourced variable.
        /// </summary>
        public void InitNodeData(JSON json)
        {
            _nodeData = new DataContainer();
            _nodeData._rawData = json;

            foreach(string jsonKey in json.fields.Keys)
                AddVariable(jsonKey, DataSourceEnum.NODE);
        }

        /// <summary>
        /// Non-root nodes share the root's dictionary, fetched lazily, so every node sees the same
        /// per-agent data.
        /// </summary>
        internal Dictionary<uint, DataContainer> GetAgentDatabase()
        {
            if (_agentIdToData == null)
            {
                if (_parent == null)
                    _agentIdToData = new Dictionary<uint, DataContainer>();
                else
                    _agentIdToData = _parent.GetAgentDatabase();
            }

            if (currentAgent != null && !_agentIdToData.ContainsKey(currentAgent.id))
                _agentIdToData[currentAgent.id] = new DataContainer();

            return _agentIdToData;
        }

        internal Dictionary<uint, DataContainer> GetAgentBlackBoard()
        {
            if (_agentIdToBlackboard == null)
            {
                if (_parent == null)
                    _agentIdToBlackboard = new Dictionary<uint, DataContainer>();
                else
                    _agentIdToBlackboard = _parent.GetAgentBlackBoard();
            }

            // A blackboard lives in the agent's BlackboardModule, which is created on first access
            // when absent.
            if (currentAgent != null && !_agentIdToBlackboard.ContainsKey(currentAgent.id))
            {
                BlackboardModule blackboard = currentAgent.GetModule<BlackboardModule>();
                if (blackboard == null)
                {
                    blackboard = new BlackboardModule();
                    currentAgent.AddModule<BlackboardModule>(blackboard);
                }
                _agentIdToBlackboard[currentAgent.id] = blackboard.data;
            }

            return _agentIdToBlackboard;
        }

        internal DataContainer GetShareDatabase()
        {
            if (_sharedData == null)
            {
                if (_parent == null)
                    _sharedData = new DataContainer();
                else
                    _sharedData = _parent.GetShareDatabase();
            }

            return _sharedData;
        }

        /// <summary>
        /// Only keys marked as entries are written per agent; non-entry GLOBAL keys are still
        /// written globally, and any other key only logs a warning.
        /// </summary>
        public void InitializeData<T>(string key, T value, Agent agent)
        {
            if (GetVariablesSet().Contains(key) && _entries.Contains(key))
            {
                if (_variablesSource[key] == DataSourceEnum.BEHAVIOUR)
                {
                    _agentIdToData = GetAgentDatabase();
                    if (!_agentIdToData.ContainsKey(agent.id))
                        _agentIdToData[agent.id] = new DataContainer();
                    _agentIdToData[agent.id].Set<T>(key, value);

                    InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.BEHAVIOUR, agent);
                }
                else if (_variablesSource[key] == DataSourceEnum.BLACKBOARD)
                {
                    _agentIdToBlackboard = GetAgentBlackBoard();
                    if (!_agentIdToBlackboard.ContainsKey(agent.id))
                    {
                        BlackboardModule blackboard = agent.GetModule<BlackboardModule>();
                        if (blackboard == null)
                        {
                            blackboard = new BlackboardModule();
                            agent.AddModule<BlackboardModule>(blackboard);
                        }
                        _agentIdToBlackboard[agent.id] = blackboard.data;
                    }
                    _agentIdToBlackboard[agent.id].Set<T>(key, value);

                    InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.BLACKBOARD, agent);
                }
                else
                {
                    BehaviourTree.globalData.Set<T>(key, value);

                    InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.GLOBAL, agent);
                }
            }
            else if (GetVariablesSet().Contains(key) && _variablesSource[key] == DataSourceEnum.GLOBAL)
            {
                BehaviourTree.globalData.Set<T>(key, value);

                InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.GLOBAL, agent);
            }
            else UnityEngine.Debug.LogWarning("The value : " + key + ", is not a behaviour tree variable"); 
        }

        /// <summary>
        /// When a stored value is an Agent, registers keys such as "&lt;key&gt;.position" so its
        /// movement is mirrored into the storing agent's data.
        /// </summary>
        private void InitializeAgentRelatedVariables(Agent agent, string agentKey, DataSourceEnum source, Agent sourceAgent)
        {
            if (agent == null)
                return;

            if (!GetAgentKeyTable().ContainsKey(agent.id))
                GetAgentKeyTable()[agent.id] = new Dictionary<uint, string>();
            
            // Find the root of the tree.
            AbstractBehaviourNode node = this;
            // Handlers are bound on the root node so that a single handler serves the whole tree.
            for (; node._parent != null; )
                node = node._parent;
            
            if (!_agentVariableToAgents.ContainsKey(agent.id))
                _agentVariableToAgents[agent.id] = new HashSet<uint>();

            if (!_agentToAgentVariables.ContainsKey(sourceAgent.id))
                _agentToAgentVariables[sourceAgent.id] = new HashSet<uint>();

            // Variables are created only the first time a given source agent tracks this agent.
            if (!_agentVariableToAgents[agent.id].Contains(sourceAgent.id))
            {
                BodyModule body = agent.GetModule<BodyModule>();
                LocomotionModule locomotion = agent.GetModule<LocomotionModule>();

                _agentVariableToAgents[agent.id].Add(sourceAgent.id);
                _agentToAgentVariables[sourceAgent.id].Add(agent.id);
                GetAgentKeyTable()[agent.id][sourceAgent.id] = agentKey;

                // An agent with a body but no locomotion only gets a static position.
                if (body != null && locomotion == null)
                {
                    AddVariable(agentKey + ".position", source, true);
                    InitializeData(agentKey + ".position", body.Origin, sourceAgent);
                }

                if (locomotion != null)
                {
                    AddVariable(agentKey + ".position", source, true);
                    AddVariable(agentKey + ".direction", source, true);
                    AddVariable(agentKey + ".maxSpeed", source, true);
                    AddVariable(agentKey + ".speed", source, true);
                    AddVariable(agentKey + ".targetSpeed", source, true);
                    AddVariable(agentKey + ".angularSpeed", source, true);
                    
                    InitializeData(agentKey + ".maxSpeed", locomotion.engine.maxSpeed, sourceAgent);
                    InitializeData(agentKey + ".speed", locomotion.engine.speed, sourceAgent);
                    InitializeData(agentKey + ".targetSpeed", locomotion.engine.targetSpeed, sourceAgent);
                    InitializeData(agentKey + ".angularSpeed", locomotion.engine.angularSpeed, sourceAgent);
                    InitializeData(agentKey + ".position", locomotion.Actor.position, sourceAgent);
                    InitializeData(agentKey + ".direction", locomotion.Actor.direction, sourceAgent);

                    if (!locomotion.moved.HasCallback(node.LocomotionModuleChangedHandler))
                        locomotion.moved.Bind(node.LocomotionModuleChangedHandler);
                }
            }

            if (!agent.removed.HasCallback(node.VariableAgentRemovedHandler))
                agent.removed.Bind(node.VariableAgentRemovedHandler);
        }

        /// <summary>
        /// Drops the removed agent from both tracking maps and unbinds its movement handler.
        /// </summary>
        private void VariableAgentRemovedHandler(Agent agent)
        {
            LocomotionModule locomotion = agent.GetModule<LocomotionModule>();

            AbstractBehaviourNode node = this;
            for (; node._parent != null; )
                node = node._parent;

            _agentVariableToAgents.Remove(agent.id);

            foreach (uint key in _agentToAgentVariables.Keys)
            {
                if (_agentToAgentVariables[key].Contains(agent.id))
                    _agentToAgentVariables[key].Remove(agent.id);
            }

            foreach (uint key in _agentVariableToAgents.Keys)
            {
                if (_agentVariableToAgents[key].Contains(agent.id))
                    _agentVariableToAgents[key].Remove(agent.id);
            }

            if (locomotion != null && locomotion.moved.HasCallback(node.LocomotionModuleChangedHandler))
                locomotion.moved.Unbind(node.LocomotionModuleChangedHandler);
        }

        /// <summary>
        /// Writes the moved agent's position and speed values into every tracking agent's data,
        /// then restores the current agent.
        /// </summary>
        private void LocomotionModuleChangedHandler(LocomotionModule locomotion)
        {
            Agent agentA = locomotion.Owner;
            Dictionary<uint, string> agentAKeys = GetAgentKeyTable()[agentA.id];

            // UpdateData writes for currentAgent, so it is swapped per tracking agent and restored
            // afterwards.
            Agent previousAgent = currentAgent;

            if (currentAgent != null && _initializedAgent.Contains(currentAgent.id))
            {
                List<uint> agentsToRemove = new List<uint>();

                // Agents that are gone are collected first and removed after the loop, because a
                // set cannot change while it is enumerated.
                foreach (uint agentBId in _agentVariableToAgents[locomotion.Owner.id])
                {
                    currentAgent = locomotion.Owner.environment.GetAgentById(agentBId);

                    // In this case it should have been removed before , so we remove it.
                    if (currentAgent == null)
                    {
                        agentsToRemove.Add(agentBId);
                    }
                    else
                    {
                        string agentAKey = agentAKeys[agentBId];
                        UpdateData<UnityEngine.Vector3>(agentAKey + ".position", locomotion.Actor.position);
                        UpdateData<UnityEngine.Vector3>(agentAKey + ".direction", locomotion.Actor.direction);
                        UpdateData<float>(agentAKey + ".maxSpeed", locomotion.engine.maxSpeed);
                        UpdateData<float>(agentAKey + ".speed", locomotion.engine.speed);
                        UpdateData<float>(agentAKey + ".targetSpeed", locomotion.engine.targetSpeed);
                        UpdateData<float>(agentAKey + ".angularSpeed", locomotion.engine.angularSpeed);
                    }
                }

                foreach (uint agentId in agentsToRemove)
                    _agentVariableToAgents[locomotion.Owner.id].Remove(agentId);
            }

            currentAgent = previousAgent;
        }

        /// <summary>
        /// Assumes the agent has registered key, data and tracking entries; a missing one throws.
        /// </summary>
        public void RemoveAgent(Agent agent)
        {
            LocomotionModule locomotion = agent.GetModule<LocomotionModule>();

            string agentKey = GetAgentKeyTable()[agent.id][agent.id];
            DataContainer container = GetAgentDatabase()[agent.id];
            
            if (locomotion != null && locomotion.moved.HasCallback(LocomotionModuleChangedHandler))
                locomotion.moved.Unbind(LocomotionModuleChangedHandler);

            foreach (uint dependentAgentId in _agentToAgentVariables[agent.id])
            {
                container.Remove<UnityEngine.Vector3>(GetAgentKeyTable()[dependentAgentId][agent.id] + ".position");
                container.Remove<UnityEngine.Vector3>(GetAgentKeyTable()[dependentAgentId][agent.id] + ".direction");
                container.Remove<float>(GetAgentKeyTable()[dependentAgentId][agent.id] + ".speed");
                container.Remove<float>(GetAgentKeyTable()[dependentAgentId][agent.id] + ".targetSpeed");
                container.Remove<float>(GetAgentKeyTable()[dependentAgentId][agent.id] + ".maxSpeed");
                container.Remove<float>(GetAgentKeyTable()[dependentAgentId][agent.id] + ".angularSpeed");
            }

            GetAgentDatabase().Remove(agent.id);
            GetAgentKeyTable().Remove(agent.id);

            _initializedAgent.Remove(agent.id);

            _agentVariableToAgents.Remove(agent.id);
            _agentToAgentVariables.Remove(agent.id);
        }

        /// <summary>
        /// Non-root nodes lazily alias the root's variable tables.
        /// </summary>
        private HashSet<string> GetVariablesSet()
        {
            if (_variables == null)
            {
                AbstractBehaviourNode node = this;
                for (; node._parent != null; )
                    node = node._parent;
                _variables = node._variables;
                _variablesSource = node._variablesSource;
                _entries = node._entries;
            }

            return _variables;
        }

        private Dictionary<uint, Dictionary<uint, string>> GetAgentKeyTable()
        {
            if (_agentIdToKey == null)
            {
                AbstractBehaviourNode node = this;
                for (; node._parent != null; )
                    node = node._parent;
                _agentToAgentVariables = node._agentToAgentVariables;
                _agentIdToKey = node._agentIdToKey;
                _agentVariableToAgents = node._agentVariableToAgents;
            }
        
            return _agentIdToKey;
        }

        /// <summary>
        /// Generic accessor to data container.
        /// 
        /// If agent is not null, it will first try to get the data using the 'key' for
        /// the agent database (Agent behaviour database), if not found seach for the
        /// blackboard database, and if not found search for the shared database.
        /// </summary>
        public T AccessData<T>(string key)
        {
            // Keys not declared as variables, and node keys this node does not hold, fall back to
            // the shared database.
            if (GetVariablesSet().Contains(key))
            {
                if (_variablesSource[key] == DataSourceEnum.BEHAVIOUR)
                    return GetAgentDatabase()[currentAgent.id].Get<T>(key);
                else if (_variablesSource[key] == DataSourceEnum.BLACKBOARD)
                    return GetAgentBlackBoard()[currentAgent.id].Get<T>(key);
                else if (_variablesSource[key] == DataSourceEnum.GLOBAL)
                    return BehaviourTree.globalData.Get<T>(key);
                else if (_nodeData != null && _nodeData.ContainKey<T>(key))
                    return _nodeData.Get<T>(key);
            }

            return GetShareDatabase().Get<T>(key);
        }

        /// <summary>
        /// Generic update to agent database.
        /// </summary>
        public void UpdateData<T>(string key, T value)
        {
            if (GetVariablesSet().Contains(key))
            {
                if (_variablesSource[key] == DataSourceEnum.BEHAVIOUR)
                {
                    GetAgentDatabase()[currentAgent.id].Set<T>(key, value);
                    InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.BEHAVIOUR, currentAgent);
                }
                else if (_variablesSource[key] == DataSourceEnum.BLACKBOARD)
                {
                    GetAgentBlackBoard()[currentAgent.id].Set<T>(key, value);
                    InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.BLACKBOARD, currentAgent);
                }
                else if (_variablesSource[key] == DataSourceEnum.GLOBAL)
                {
                    BehaviourTree.globalData.Set<T>(key, value);
                    InitializeAgentRelatedVariables(value as Agent, key, DataSourceEnum.GLOBAL, currentAgent);
                }
            }
        }

        /// <summary>
        /// Generic exist of key in the database.
        /// 
        /// If agent is not null, it will first try to get the data using the 'key' for
        /// the agent database (Agent behaviour database), if not found seach for the
        /// blackboard database, and if not found search for the shared database.
        /// </summary>
        public bool DataExists<T>(string key)
        {
            if (GetVariablesSet().Contains(key))
            {
                if (_variablesSource[key] == DataSourceEnum.BEHAVIOUR)
                    return GetAgentDatabase()[currentAgent.id].ContainKey<T>(key);
                else if (_variablesSource[key] == DataSourceEnum.BLACKBOARD)
                    return GetAgentBlackBoard()[currentAgent.id].ContainKey<T>(key);
                else if (_variablesSource[key] == DataSourceEnum.GLOBAL)
                    return BehaviourTree.globalData.ContainKey<T>(key);
                else if (_nodeData != null && _nodeData.ContainKey<T>(key))
                    return true;
            }

            return GetShareDatabase().ContainKey<T>(key);
        }

        /// <summary>
        /// Add a child node.
        /// </summary>
        public AbstractBehaviourNode AddChild(AbstractBehaviourNode child)
        {
            // A child that is already present is not added twice.
            if (IndexOf(child) == -1)
            {
                _children.Add(child);
                child._parent = this;
            }

            return this;
        }

        /// <summary>
        /// Remove the given node from the children list.
        /// </summary>
        public AbstractBehaviourNode RemoveChild(AbstractBehaviourNode child)
        {
            int index = IndexOf(child);
            if (index != -1)
                _children.RemoveAt(index);

            return this;
        }

        /// <summary>
        /// Replace given child.
        /// </summary>
        internal void ReplaceChild(AbstractBehaviourNode oldChild, AbstractBehaviourNode newChild)
        {
            int i = IndexOf(oldChild);
            // Throws if oldChild is not a child, because the index would be -1.
            _children[i] = newChild;
            newChild._parent = this;
        }

        /// <summary>
        /// Return the index of child node.
        /// </summary>
        public int IndexOf(AbstractBehaviourNode child)
        {
            return _children.IndexOf(child);
        }

        /// <summary>
        /// Called when the node is not active anymore. Mainly used to clear some state.
        /// Can be used to remove bind from cache.
        /// </summary>
        public virtual void Terminate()
        { }

        /// <summary>
        /// Reset the node and all sub children node.
        /// </summary>
        public void Reset()
        {
            // The current agent is passed down so that every child resets that agent's state.
            state = BehaviourState.INITIALIZE;
            
            for (int i = 0; i < _children.Count; ++i)
            {
                _children[i]._currentAgent = _currentAgent;
                _children[i].Reset();
            }
        }

        protected AbstractBehaviourNode()
        { }

        #region Abstract Methods

        /// <summary>
        /// Called once by the tree before the lifecycle of the node starts
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Handle the lifecycle of the node, called from the behaviour tree.
        /// </summary>
        public abstract BehaviourState Update();

        public abstract AbstractBehaviourNode nextNode { get; }

        #endregion

        /// <summary>
        /// Static counter, so ids are unique per process and not per tree.
        /// </summary>
        private static int ids = 0;
    }
}
