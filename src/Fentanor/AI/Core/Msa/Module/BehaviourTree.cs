/*
 * Drives a tree of behaviour nodes for many agents at once, saving per agent the node where its
 * walk stopped on the previous tick. Registering an agent clears its saved node and lets the root
 * set up per-agent state. Update resumes from the saved node, or resets and starts at the root,
 * then initializes and updates nodes. It climbs to the nearest in-progress ancestor when a node
 * finishes, and descends through nextNode while a node is in progress. A static data container is
 * shared by every tree.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Enum;
using Fentanor.Type;
using Fentanor.Collections;

namespace Fentanor.AI.Core.Msa.Module
{

    public class BehaviourTree
    {
        #region Members
        private static DataContainer _globalData = new DataContainer();
        private AbstractBehaviourNode _root = null;
        /// <summary>
        /// Saved resume node per agent id; null means the next Update starts from the root.
        /// </summary>
        private Dictionary<uint, AbstractBehaviourNode> _agentIdToBehaviorNode = new Dictionary<uint, AbstractBehaviourNode>();
        #endregion

        #region Properties
        public static DataContainer globalData
        {
            get
            {
                return _globalData;
            }
        }

        public AbstractBehaviourNode root
        {
            get
            {
                return _root;
            }    
            set
            {
                _root = value;
            }
        }
        #endregion

        public BehaviourTree()
        {

        }

        public BehaviourTree(AbstractBehaviourNode root)
        {
            _root = root;
        }

        public void RegisterAgent(Agent agent)
        {
            _agentIdToBehaviorNode[agent.id] = null;
            _root.InitializeAgent(agent);
        }

        public void RemoveAgent(Agent agent)
        {
            _agentIdToBehaviorNode.Remove(agent.id);
            _root.RemoveAgent(agent);
        }

        public void Update(Agent agent)
        {
            if (_root == null) 
                return;

            // Agents the root has not initialized are skipped, so Update on an unregistered agent
            // does nothing.
            if (!_root._initializedAgent.Contains(agent.id))
                return;

            AbstractBehaviourNode currentNode = _agentIdToBehaviorNode[agent.id];
            if (currentNode == null)
            {
                _agentIdToBehaviorNode[agent.id] = _root;
                currentNode = _root;
                currentNode.currentAgent = agent;
                currentNode.Reset();
            }

            do
            {
                // The agent is set on every visited node because nodes keep their data keyed by
                // the agent id.
                currentNode.currentAgent = agent;
                if (currentNode.state == BehaviourState.INITIALIZE)
                    currentNode.Initialize();

                currentNode.Update();

                // A finished node hands control back up by walking parents until one is still
                // IN_PROGRESS, and that parent re-reads its child's state on the next pass. If no
                // ancestor is in progress, currentNode becomes null and the walk ends.
                if (currentNode.state != BehaviourState.IN_PROGRESS)
                {
                    bool inProgress = false;
                    while (currentNode != null && !inProgress)
                    {
                        currentNode = currentNode.parent;
                        if (currentNode != null)
                        {
                            currentNode.currentAgent = agent;
                            inProgress = currentNode.state == BehaviourState.IN_PROGRESS;
                        }
                    }
                }
                else
                    currentNode = currentNode.nextNode;
             } while (currentNode != null && (currentNode.children.Count != 0 || currentNode.state != BehaviourState.IN_PROGRESS));

            // The walk halts either at an in-progress leaf, which resumes next tick, or at null
            // after the root finishes, which makes the next tick restart at the root.
            _agentIdToBehaviorNode[agent.id] = currentNode;
        }
    }
}
