/*
 * Provides a MonoBehaviour base that turns inspector settings into an AI agent when the scene
 * starts. Start looks up the Environment registered under environmentLayerId and does nothing more
 * if none exists, so agent stays null. Otherwise it may build a blackboard DataContainer from
 * serialized entries, then calls the subclass's CreateAgent, applies a job and a team by 1-based
 * index, and fires agentCreated. OnDestroy disposes the signal and removes the agent from its
 * environment.
 */
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.Type;
using Signal;
using UnityEngine;

namespace Fentanor.AI.Controller
{
    [HideInInspector]
    public abstract class AbstractAgentController : MonoBehaviour
    {
        /// <summary>
        /// These are bit flags combined with | in modules and tested with &amp;. Values are not in
        /// declaration order; for example, Navigation uses bit 6.
        /// </summary>
        public enum ModulesEnum
        {
            Body = 1 << 0,
            Locomotion = 1 << 1,
            Navigation = 1 << 6,
            Vision = 1 << 2,
            Audition = 1 << 3,
            Animation = 1 << 4,
            Blackboard = 1 << 5,
            Behaviour = 1 << 7,
            Activation = 1 << 8,
            Mailbox = 1 << 9,
            CutScene = 1 << 10,
            Particles = 1 << 11,
            Contact = 1 << 12
        }
        public Body                     body                    = new Body();
        public Vision                   vision                  = new Vision();
        public Engine                   engine                  = new Engine();
        public Audition                 audition                = new Audition();
        public AnimationCollection      animations              = new AnimationCollection();
        public Gps                      gps                     = new Gps();
        public BlackboardRawDataCollection blackboardData       = new BlackboardRawDataCollection();
        public Behaviour                behaviour               = new Behaviour();
        public Activation               activation              = new Activation();
        public CutScene                 cutScene                = new CutScene();
        public Particles                particles               = new Particles();
        public Contact                  contact                 = new Contact();
        /// <summary>
        /// Zero means no module flag is set, so CreateAgent adds no modules.
        /// </summary>
        public ModulesEnum              modules                 = (ModulesEnum)0;
        public string                   agentTag                = "";
        /// <summary>
        /// This is only built in Start when the Blackboard flag is set, and before CreateAgent
        /// runs, so subclasses can hand it to their blackboard module.
        /// </summary>
        protected DataContainer         dataContainer           = null;

        /// <summary>
        /// This index is 1-based and 0 means no job; jobIndex 2 applies GetJobByIndex(1) if at
        /// least two jobs exist. teamIndex works the same way.
        /// </summary>
        [HideInInspector]
        public int                      jobIndex                = 0;
        [HideInInspector]
        public int                      teamIndex               = 0;
        // The layer Id corresponding to the layer mask set in the controller.
        [HideInInspector]
        public int                      environmentLayerId      = 0;

        private Agent                   _agent                  = null;
        private Environment             _environment            = null;
        /// <summary>
        /// This fires once, at the end of a successful Start; listeners bound afterwards must check
        /// agent instead.
        /// </summary>
        private Signal<Agent>           _agentCreated           = new Signal<Agent>();
        public Signal<Agent>            agentCreated
        {
            get { return _agentCreated; }
        }

        public Agent                    agent
        {
            get { return _agent;        }
        }

        public virtual void Start()
        {
            _environment            = EnvironmentManager.instance.GetEnvironment(environmentLayerId);

            if (_environment == null)
                return ;
            if ((modules & ModulesEnum.Blackboard) != 0)
            {
                dataContainer       = new DataContainer();
                // The generic Set method is fetched once by reflection and made concrete per
                // entry, because each entry's type is only known at run time from typeId.
                var mi              = typeof(DataContainer).GetMethod("Set");
                var type            = typeof(BlackboardRawData);

                foreach (var raw in blackboardData.rawList)
                {
                    int typeId     = raw.typeId;
                    var dataType   = BlackboardRawData.types[typeId];

                    // Built-in ids read the field named after the type's Name plus "Value". For
                    // example, typeId 2 resolves to float, whose Name is Single, so SingleValue is
                    // read. Higher ids index customData from zero, so typeId 10 passes
                    // customData[0].
                    if (typeId <= BlackboardRawData.basicType)
                        mi.MakeGenericMethod(dataType).Invoke(dataContainer, new object[] { raw.key, type.GetField(dataType.Name + "Value").GetValue(raw) });
                    else
                        mi.MakeGenericMethod(dataType).Invoke(dataContainer, new object[] { raw.key, raw.customData[typeId - BlackboardRawData.basicType - 1] });
                }
            }
                
            _agent                  = CreateAgent(_environment);
            // An index beyond the environment's job count is ignored silently.
            if (jobIndex            != 0 && _environment.NumJobs() >= jobIndex)
                _environment.GetJobByIndex(jobIndex - 1).Apply(_agent);
            if (teamIndex           != 0 && _environment.NumTeams() >= teamIndex)
                _environment.GetTeamByIndex(teamIndex - 1).Add(_agent);

            _agentCreated.Execute(_agent);
        }

        public void OnDestroy()
        {
            // The signal is disposed first; the agent is then removed only if the environment
            // still holds it, which avoids a second removal.
            _agentCreated.Dispose();

            if (_environment != null && _agent != null && _environment.HasAgent(_agent) == true)
                _environment.RemoveAgent(_agent);
        }

        public abstract Agent CreateAgent(Environment environment);
    }
}
