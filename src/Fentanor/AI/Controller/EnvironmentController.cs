/*
 * Owns the Environment for its GameObject's layer and drives it from Unity's update loop. Awake
 * builds the environment from inspector values, loads logic layers, parses behaviour files, copies
 * jobs and teams, and registers it with EnvironmentManager. Because this happens in Awake, agent
 * controllers can find it in their Start. Start then starts the environment, FixedUpdate and
 * LateUpdate feed it real time, and OnDestroy disposes and unregisters it.
 */
using System.Collections;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.Enum;
using Fentanor.Type;
using Fentanor.Parser;
using Json.Parser;
using UnityEngine;

namespace Fentanor.AI.Controller
{
    [AddComponentMenu("Fentanor/Environment/EnvironmentController")]
    public class EnvironmentController : MonoBehaviour
    {
        private Environment     _environment    = null;
        public Environment      environment     { get { return _environment; } }
        public List<Job>        jobs            = new List<Job>();
        public List<Team>       teams           = new List<Team>();
        
        /// <summary>
        /// initialSize and depth are passed to the Environment constructor; initialSize is also the
        /// map size given to RawMap in OnEnable.
        /// </summary>
        public int              initialSize     = 64;
        public int              depth           = 5;
        public int              frequency       = 30;
        public float            timeScale       = 1.0f;
        
        // Because the engine is event sourced based, agent wont wake up to the first event.
        // This variable was added to erase that problem.
        public int              skippedFrame    = 10;

        public UnityEngine.Terrain terrainReference= null;

        public Shader           depthShader     = null;
        // Base for on all objects that must not be inclothing layer comp.
        public List<GameObject> nonOccluders    = new List<GameObject>();
        public TextAsset        occludersMap    = null;
        public RenderTexture    renderTexture   = null;
        public LineOfSight      losTechnic      = LineOfSight.CameraDepth;

        // Resources
        public List<TextAsset>  behaviourFiles  = new List<TextAsset>();
        public List<TextAsset>  logicLayersHeader = new List<TextAsset>();
        public List<TextAsset>  logicLayersData   = new List<TextAsset>();

        public void Awake()     // All file should be on memory, so no background loading task
        {
            // The GameObject's layer becomes the key under which the environment is registered and
            // looked up.
            _environment        = new Environment(initialSize, depth, gameObject.layer);
            _environment.skippedFrames = skippedFrame;
            _environment.updateFrequency = frequency;
            _environment.timeScale  = timeScale;

            // Header and data lists are paired by index, so logicLayersHeader must be at least as
            // long as logicLayersData. For example, data[1] is parsed with header[1]. Null data
            // entries are skipped.
            if (logicLayersData.Count > 0) { // There are layer loaded
                int count           = 0;
                while (count        < logicLayersData.Count) {
                    if (logicLayersData[count] != null) {
                        var json    = new JSON();
                        json.serialized = logicLayersHeader[count].text;
                        var logicLayer = LogicLayerParser.Parse(json, new List<byte>(logicLayersData[count].bytes));
                        // Each layer's effect is computed before the layer is added to the
                        // environment.
                        logicLayer.ComputeLayerEffect();
                        _environment.AddLogicLayer(logicLayer);
                    }
                    count++;
                }
            }

            int index           = 0;            
            while (index        < behaviourFiles.Count)
            {
                // Every behaviour file is parsed during Awake, before any agent controller's Start
                // runs.
                BehaviourParser.Parse(behaviourFiles[index].text);
                index++;
            }

            foreach (Job job in jobs)
            {
                // Only the name is carried over; a new Job and Team are built for the environment
                // rather than sharing the inspector instances.
                _environment.AddJob(new Job(job.name));
            }

            foreach (Team team in teams)
            {
                _environment.AddTeam(new Team(team.name));
            }

            _environment.terrainReference = terrainReference;
            EnvironmentManager.instance.AddEnvironment(_environment.layer, _environment);
        }

        private void Start()
        {
            // Starting is deferred to Start so every Awake, including this registration, has
            // already run.
            _environment.Start();
        }

        // Used when the chunk is created
        private void OnEnable()
        {
            // OnEnable runs after Awake, so _environment exists here. renderTexture must be
            // assigned whenever occludersMap is.
            if (occludersMap != null)
                _environment.occluderRawMap = new RawMap(occludersMap.bytes, initialSize, renderTexture.width, losTechnic);
        }

        private void FixedUpdate()
        {
            // Real time since startup is passed rather than scaled time; scaling is left to the
            // environment's own timeScale.
            _environment.Update(Time.realtimeSinceStartup);
        }

        private void LateUpdate()
        {
            _environment.FrameUpdate(Time.realtimeSinceStartup);
        }

        private IEnumerator WaitForEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
        }

        private void OnDisable()
        {
        }
        
        public void OnApplicationPause(bool pause)
        {
        }

        private void OnDestroy()
        {
            // The environment is disposed before it is removed from the manager.
            _environment.Dispose();
            EnvironmentManager.instance.RemoveEnvironment(_environment);
        }

        private void OnApplicationQuit()
        {
        }
    }
}
