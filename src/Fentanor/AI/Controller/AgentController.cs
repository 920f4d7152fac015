/*
 * Builds a concrete agent from the controller's serialized settings. The actor wraps this
 * GameObject and the engine settings. One module is added for each flag set in modules, and
 * behaviour trees are attached by name. The agent is then added to the environment and optionally
 * tagged.
 */
using System;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.Type;
using Fentanor.Parser;
using UnityEngine;

namespace Fentanor.AI.Controller
{
    /// <summary>
    /// Holds settings for the behaviour module: tree names to attach and the JSON file that is
    /// parsed when a name is not yet known to the provider.
    /// </summary>
    [Serializable]
    public class Behaviour
    {
        public List<string>     behaviourNames  = new List<string>();
        public TextAsset        aiJsonFile      = null;
        public bool             printDebug      = false;
    }

    [AddComponentMenu("Fentanor/Agent/AgentController")]
    public sealed class AgentController : AbstractAgentController
    {
        public override AI.Core.Msa.Agent CreateAgent(AI.Core.Msa.Environment environment)
        {
            AI.Core.Msa.Agent agent             = new AI.Core.Msa.Agent();
            // The actor is given the engine settings even when the Locomotion flag is not set.
            agent.actor                         = new AI.Core.Actor(this.gameObject, engine);

            // The body starts from the GameObject's current transform position and rotation.
            if ((modules & ModulesEnum.Body) != 0)
                agent.AddModule<BodyModule>(new BodyModule(transform.position, transform.rotation, body));
            if ((modules & ModulesEnum.Locomotion) != 0)
                agent.AddModule<LocomotionModule>(new LocomotionModule(engine));
            if ((modules & ModulesEnum.Audition) != 0)
                agent.AddModule<AuditionModule>(new AuditionModule(audition, GetComponent<AudioSource>()));
            // dataContainer was filled by the base Start under this same flag, so it is set here.
            if ((modules & ModulesEnum.Blackboard) != 0)
                agent.AddModule<BlackboardModule>(new BlackboardModule(dataContainer));
            if ((modules & ModulesEnum.Vision) != 0)
                agent.AddModule<VisionModule>(new VisionModule(vision));
            if ((modules & ModulesEnum.Animation) != 0)
                agent.AddModule<AnimationModule>(new AnimationModule(animations));
            if ((modules & ModulesEnum.Navigation) != 0)
                agent.AddModule<NavigationModule>(new NavigationModule(gps));
            if ((modules & ModulesEnum.Activation) != 0)
                agent.AddModule<ActivationModule>(new ActivationModule(activation));
            if ((modules & ModulesEnum.Mailbox) != 0)
                agent.AddModule<MailboxModule>(new MailboxModule());
            if ((modules & ModulesEnum.CutScene) != 0)
                agent.AddModule<CutSceneModule>(new CutSceneModule(cutScene));
            if ((modules & ModulesEnum.Particles) != 0)
                agent.AddModule<ParticlesModule>(new ParticlesModule(particles));
            if ((modules & ModulesEnum.Contact) != 0)
                agent.AddModule<TouchModule>(new TouchModule(contact));
            
            // All three conditions must hold; otherwise no BehaviourModule is added at all.
            if ((modules & ModulesEnum.Behaviour) != 0 && behaviour.aiJsonFile != null && behaviour.behaviourNames.Count > 0) {
                List<BehaviourTree>  behaviours  = new List<BehaviourTree>();

                foreach (string name in behaviour.behaviourNames) {
                    // The whole JSON file is parsed each time a requested name is missing. The
                    // list keeps the order of behaviourNames.
                    if (Provider<BehaviourTree>.instance.Contains(name) == false)  // Load AI
                        BehaviourParser.Parse(behaviour.aiJsonFile.text);             // Interpret JSON

                    behaviours.Add(Provider<BehaviourTree>.instance.Get(name));    // Apply AI the the agent
                }

                agent.AddModule<BehaviourModule>(new BehaviourModule(behaviours.ToArray()));
            }
            // The agent is added to the environment before tagging, so SetTag refers to an agent
            // the environment already holds.
            environment.AddAgent(agent);

            if (agentTag != "" && agentTag != string.Empty)
                environment.SetTag(agentTag, agent);
            return agent;
        }
    }
}
