using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Fentanor.Type;
using Fentanor.Type.Shape;
using Fentanor.Debug;
using Fentanor.Collections;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.ThreadProxy;
using Module = Fentanor.AI.Core.Msa.Module;

namespace Fentanor.AI.Core.Msa
{
	using Signal;
	using Terrain = UnityEngine.Terrain;

	/// <summary>Class for all the entities within an environment.</summary>
	/// <remarks>An environment hold all the agents within the simulation.all when it updates all the agents which are inside it will also get updated.
	/// An environment also holds the graphs used for pathfinding.With the <c>PathManager</c> you have the control of the graph/mesh. 
	/// </remarks>
	public class Environment : IEnvironment
	{
			#region properties
		public List<Agent>	agents						{	get { return _agents;				}}
		public int			layer						{	get { return _layer;				}}
		public float		fixedDeltaTime				{	get { return _fixedDeltaTime;		}}
		public float		frameDeltaTime				{	get { return _deltaTime;		}}
		/// <summary>
		/// Multiplies by 1/timeScale, so at timeScale 0.5 a counter reading of 30 reports 60; at
		/// timeScale 0 the result is infinite or NaN.
		/// </summary>
		public float		fps							{	get { return _fpsCounter.fps * (1f / _timeScale);		}}
		public int			NumAgents					{	get { return _agents.Count;			}}

		public Signal<Environment>	updateStarted		{	get { return _updateStarted;		}}
		public Signal<Environment>	updated				{	get { return _updated;				}}
		public Signal<Environment>	updateEnded			{	get { return _updateEnded;			}}
		public Signal<Environment>	frameUpdated		{	get { return _frameUpdated;			}}
		public Signal<Environment>	paused				{	get { return _paused;				}}
		public Signal<Environment>	resumed				{	get { return _resumed;				}}
		public Signal<Agent>		AgentAdded			{	get { return _agentAdded;			}}
		public Signal<Agent>		AgentRemoved		{	get { return _agentRemoved;			}}

		public IAiThreadDecorator	Proxy				{	get { return _proxy;				}}
		public PathManager<Vector3>	pathManager			{	get { return _pathManager;			}}
		public PathManager<Capsule>	navzoneManager		{	get { return _navzoneManager;		}}
		public PathManager<Polygon>	navmeshManager		{	get { return _navmeshManager;		}}
		public bool			running						{	get { return !_pause;				}}
		
		public Terrain		terrainReference	
		{
			get { return _terrainReference;  }
			set { _terrainReference = value;  }
		}
		public float		timeScale	
		{
			// Also writes Unity's global Time.timeScale, so every environment and all scaled Unity
			// time follow the last value set here.
			set 
			{
				_timeScale = value;
				_fpsCounter.timeScale = value;
				Time.timeScale = value;
			}
			get { return _timeScale;  }
		}
		public int		updateFrequency	
		{
			get { return _updateFrequency;}
			// The counter is seeded with the target rate. A value of 0 makes 1f / _updateFrequency
			// infinite, so no fixed update ever becomes due.
			set 
			{
				_fpsCounter.fps = value; 
				_updateFrequency = value;
			}
		}
		public RawMap	occluderRawMap
		{
			set 	
			{  	
				// The proxy gets the same map reference, so both stay in step only through this
				// setter.
				_occluderRawMap = value;
				_proxy.occluderMap = value;
			}
			get { return _occluderRawMap;  }
		}
		public int		skippedFrames	
		{
			get { return _skippedFrames;  }
			set { _skippedFrames = value; }
		}
			#endregion

		/// <summary>Queue a timer to be added at the next environment update.</summary>
		internal void AddTimer(Timer timer)
		{
			// Queued rather than added directly so a timer can schedule timers from its own Update
			// while _timers is being enumerated.
			_addTimers.Add(timer);
		}

		/// <summary>Queue a timer to be removed at the next environment update.</summary>
		internal void RemoveTimer(Timer timer)
		{
			// Removal is also deferred: Update applies queued additions before queued removals, so
			// a timer both added and removed before one step ends up removed.
			_removeTimers.Add(timer);
		}

			#region private/protected/internal attributes
		/// <summary>Dispatched when the update loop starts</summary>
		private Signal<Environment>		_updateStarted				= new Signal<Environment>();
		/// <summary>Dispatched when the environment gets updated</summary>
		private Signal<Environment>		_updated					= new Signal<Environment>();
		/// <summary>Dispatched when the update loop ends</summary>
		private Signal<Environment>		_updateEnded				= new Signal<Environment>();
		/// <summary>Dispatched when the frame gets updated</summary>
		private Signal<Environment>		_frameUpdated				= new Signal<Environment>();


		/// <summary>Dispatched when an agent gets added</summary>
		private Signal<Agent>			_agentAdded					= new Signal<Agent>();
		/// <summary>Dispatched when an agent gets removed</summary>
		private Signal<Agent>			_agentRemoved				= new Signal<Agent>();

		/// <summary>Dispatched when an environment gets paused</summary>
		private Signal<Environment>		_paused						= new Signal<Environment>();
		/// <summary>Dispatched when an environment gets resumed</summary>
		private Signal<Environment>		_resumed					= new Signal<Environment>();

		/// <summary>The navmesh/or waypoint graph we use for pathfinding.</summary>
		private PathManager<Vector3>	_pathManager					= null;
		private PathManager<Capsule>	_navzoneManager					= null;
		private PathManager<Polygon>	_navmeshManager					= null;

		/// <summary>The map itself of the obstacles.</summary>
		private RawMap					_occluderRawMap					= null;
		/// <summary>A list containing the agents belong to this environment.</summary>
		private List<Agent> 			_agents 						= new List<Agent>();
		/// <summary>A list of jobs.</summary>
		private List<Job>				_jobs							= new List<Job>();
		/// <summary>A list of teams.</summary>
		private List<Team>				_teams							= new List<Team>();
		/// <summary>A dictionary of agents by id.</summary>
		private Dictionary<uint,Agent>	_agentIdToAgent					= new Dictionary<uint,Agent>();
		/// <summary>A dictionary of agents by tag.</summary>
		private Dictionary<string,Agent>_tagToAgent						= new Dictionary<string,Agent>();
		/// <summary>A dictionary of jobs.</summary>
		private Dictionary<string,Job>	_jobNameToJob					= new Dictionary<string,Job>();
		/// <summary>A dictionary of teams.</summary>
		private Dictionary<string,Team>	_teamNameToTeam					= new Dictionary<string,Team>();
		/// <summary>This is a dictionary of Logical layers</summary>
		private Dictionary<LogicLayerChannelEnum, List<LogicLayer>> _logicLayers = new Dictionary<LogicLayerChannelEnum, List<LogicLayer>>();

		/// <summary>Number of frames to skip before we can run the simulation. 
		/// Usefull to let the agents the time to move freely on navmesh if initially they are out of the navmesh. </summary>
		private int						_skippedFrames					= 10;

		/// <summary>calculate the environment's frame rate using this _fpsCounter.</summary>
		private FpsCounter				_fpsCounter						= null;
		//update phase info
		/// <summary>the delta time computed using the last frame time</summary>
		private float					_deltaTime						= 0f;
		/// <summary>the last frame time since the startup</summary>
		private float					_lastFrameTime					= -0.02f;
		/// <summary>fixed delta time of the previous environment update call </summary>
		private float					_fixedDeltaTime					= 0f;
		/// <summary>the last environment update call since the startup</summary>
		private float					_fixedLastFrameTime				= -0.02f;

		/// <summary>the environment update deltatime</summary>
		private float 					_envUpdateDeltaTime				= 0f;
		/// <summary>the last environment time since the startup</summary>
		private float					_lastEnvUpdateTime				= 0f;

		/// <summary>To bridge an agent ai with another thread</summary>
		private IAiThreadDecorator		_proxy							= null;
		/// <summary>Layer bind to this environment</summary>
		private int						_layer							= -1;

		/// <summary>The time in real time at which the environment is not up to date. And the environment need to get updated.
		/// This variable works in real time mode since the startup up the application.</summary>
		private	float					_nextFixedUpdateTime			= 0f;
		/// <summary>The environment update frequency. By default the environment gets updated 30 times per second.</summary>
		private int						_updateFrequency				= 30;
		/// <summary>The amount of time steps that passes during each frame count.
		/// default value : 1f</summary>
		private float			 		_timeScale						= 1f;

		/// <summary>A list of timers which will be updated at each <c>Environment.Update</c>.</summary>
		private List<Timer>				_timers							= new List<Timer>();
		/// <summary>A list of timers that wait to be removed from <c>_timers</c>.</summary>
		private List<Timer>				_removeTimers					= new List<Timer>();
		/// <summary>A list of timers that wait to be added to <c>_timers</c>.</summary>
		private List<Timer>				_addTimers						= new List<Timer>();
		/// <summary>Indicates wether the targeted environment is suspended.</summary>
		private bool					_pause							= true;
		/// <summary>The time at which this environment time stopped.</summary>
		private float					_pauseTime						= 0f;
		/// <summary>The number of frame since the call of <c>Environment.Pause</c>.</summary>
		private int						_numFrame						= 0;

		private Terrain					_terrainReference				= null;
		#endregion


		/// <summary>Initialize a new environment.</summary>
		/// <remarks>The default update frequency is 30 times per second.</remarks>
		public Environment(int layer)
		{
			_layer				= layer;
			_fpsCounter			= new FpsCounter();

			_proxy				= new AiThreadDecorator(64,5);
			_pathManager		= new PathManager<Vector3>();
			_navzoneManager		= new PathManager<Capsule>();
			_navmeshManager		= new PathManager<Polygon>();

			// The 0.02 s offset makes the first measured delta about 0.02 s instead of 0, like a
			// 50 Hz frame.
			_lastFrameTime		= Time.realtimeSinceStartup 	- 0.02f;
			// At the default 30 Hz the first fixed update is due about 0.033 s from now.
			_nextFixedUpdateTime= Time.realtimeSinceStartup 	+ 1f / _updateFrequency;
			_lastEnvUpdateTime	= Time.realtimeSinceStartup		- 0.02f;
			_fixedLastFrameTime	= Time.realtimeSinceStartup		- 0.02f;
		}
		

		/// <summary>Initialize a new environment.</summary>
		public Environment(int size, int depth, int layer)
		{
			_layer				= layer;
			_fpsCounter			= new FpsCounter();

			_proxy				= new AiThreadDecorator(size, depth);
			_pathManager		= new PathManager<Vector3>();

			_lastFrameTime		= Time.realtimeSinceStartup - 0.02f;
			_lastEnvUpdateTime	= Time.realtimeSinceStartup - 0.02f;
			_nextFixedUpdateTime= Time.realtimeSinceStartup + 1f / _updateFrequency;
			_fixedLastFrameTime	= Time.realtimeSinceStartup - 0.02f;
			
			_navzoneManager		= new PathManager<Capsule>();
			_navmeshManager		= new PathManager<Polygon>();
		}

		/// <summary>Start the environment up.</summary>
		/// <remarks>At the starting point the environment is entirely up to date.</remarks>
		public void Start()
		{
			// Pushes the stored scale to Unity here because the global Time.timeScale may have
			// been changed since this instance last set it.
			Time.timeScale		= _timeScale;
			// All clocks are rebased to now so time spent between construction and Start does not
			// show up as one large first delta.
			_nextFixedUpdateTime= Time.realtimeSinceStartup + 1f / _updateFrequency;
			_lastFrameTime		= Time.realtimeSinceStartup  - 0.02f;
			_lastEnvUpdateTime	= Time.realtimeSinceStartup  - 0.02f;
			_fixedLastFrameTime	= Time.realtimeSinceStartup - 0.02f;

			_proxy.Start();
		}

		public Agent GetAgentById(uint id)
		{
			if(_agentIdToAgent.ContainsKey(id)) return _agentIdToAgent[id];
			else return null;
		}

		/// <summary>Find an agent by its gameObject property.</summary>
		/// <returns>Return the agent. If no agent is found, return NULL</returns>
		public Agent GetAgentByGameObject(GameObject gameObject)
		{
			foreach(Agent a in _agents)
				if(a.actor != null && a.actor.gameObject == gameObject) return a;
			return null;
		}

		public IEnvironment SetTag(string tag, Agent agent)
		{
			// Overwrites any agent already holding this tag. Entries are not cleared by
			// RemoveAgent, so a removed agent can still be returned here.
			_tagToAgent[tag] = agent;
			return this;
		}

		public Agent GetAgentByTag(string tag)
		{
			if(_tagToAgent.ContainsKey(tag)) return _tagToAgent[tag];
			else return null;
		}

		/// <summary>Add an agent to this environment.</summary>
		/// <param = "agent"> The agent we add to the environment.</param>
		/// <exception cref="System.Exception"> An exception is triggered if the agent is already belonged to this environment. </exception>
		public IEnvironment AddAgent(Agent agent)
		{
			// Membership is checked by reference in the list. A different agent with an id already
			// present makes the dictionary Add throw after the check has passed.
			if(!HasAgent(agent))
			{
				_agentIdToAgent.Add(agent.id,agent);
				
				_agents.Add(agent);
				// Listeners of AgentAdded run before the proxy sync and before agent.environment
				// is set to this.
				_agentAdded.Execute(agent);

				_proxy.SyncAgent(agent);

				// Module handlers are bound so modules added later reinitialize the agent with
				// this environment; RemoveAgent must unbind the same handlers.
				agent.moduleAdded.Bind(ModuleAddedHandler);
				agent.moduleRemoved.Bind(ModuleRemovedHandler);
				agent.environment = this;
				agent.added.Execute(agent);
			}
			else throw new System.Exception("This agent is already inside the environment");
			return this;
		}

		/// <summary>Remove an agent from this environment.</summary>
		/// <param = "agent"> The agent we remove to the environment.</param>
		/// <exception cref="System.Exception"> An exception is triggered if the agent does not belong to this environment. </exception>
		public IEnvironment RemoveAgent(Agent agent)
		{			
			// Teardown mirrors AddAgent: maps first, then signal, proxy and handlers, then the
			// agent's own removed signal.
			if(HasAgent(agent))
			{
				_agentIdToAgent.Remove(agent.id);
				_agents.Remove(agent);
				_agentRemoved.Execute(agent);

				_proxy.UnsyncAgent(agent);

				agent.moduleAdded.Unbind(ModuleAddedHandler);
				agent.moduleRemoved.Unbind(ModuleRemovedHandler);
				agent.removed.Execute(agent);
				// The agent is reset before its job and team are notified, so Quit and team
				// removal see the reset state.
				agent.Reset();
				
				// invoke the quit event if he has a job
				if(agent.job != null) agent.job.Quit(agent);
				if(agent.team != null) agent.team.Remove(agent);
			}
			else throw new System.Exception("This agent is already outside the environment");
			return this;
		}	
		
		protected void ModuleAddedHandler(Fentanor.Type.Tuple<Agent, Module.IModule> t)
		{
			t.v1.Initialize(this);
		}

		protected void ModuleRemovedHandler(Fentanor.Type.Tuple<Agent, Module.IModule> t)
		{
			t.v1.Reset();
		}

		/// <summary>Check wether an agent is in this environment or not.</summary>
		/// <param = "agent"> The agent we check the existence.</param>
		public bool HasAgent(Agent agent)
		{
			return _agents.IndexOf(agent) != -1;
		}

		/// <summary >Pause the execution.</summary>
		/// <param = "realTime"> The actual time when the environment is paused.</param>
		public void Pause(float realTime)
		{
			// One past _skippedFrames so the startup-skip branch in Update (which tests ==) can
			// never fire while explicitly paused; only Resume unpauses.
			_numFrame					= _skippedFrames + 1;
			_pauseTime					= realTime;

			_pause 						= true;
			
			_paused.Execute(this);
		}

		/// <summary>Resume the execution.</summary>
		/// <param = "realTime"> The realtime at which the environment resumes</param>
		public void Resume(float realTime)
		{
			// Still inside the startup skip window: clocks are rebased to now and no resumed
			// signal is sent.
			if(_numFrame <= _skippedFrames)
			{
				_nextFixedUpdateTime	= Time.realtimeSinceStartup + 1f / _updateFrequency;
				_lastFrameTime			= Time.realtimeSinceStartup - 0.02f;
				_lastEnvUpdateTime		= Time.realtimeSinceStartup - 0.02f;
				_fixedLastFrameTime		= Time.realtimeSinceStartup - 0.02f;
				_pause 						= false;
			}
			else
			{	
				// Shifts the schedule by the pause length, e.g. paused at 10 s and resumed at 13 s
				// moves a step due at 10.02 s to 13.02 s.
				_nextFixedUpdateTime	+= (realTime - _pauseTime);
				// Zeroed so the first frame after resuming does not carry the paused interval as
				// movement time.
				_deltaTime				= 0f;
				_lastEnvUpdateTime		= realTime;
				// Keeps the next fixed delta equal to the one before the pause once the shifted
				// step time is reached.
				_fixedLastFrameTime		= _nextFixedUpdateTime - _fixedDeltaTime;
				
				_envUpdateDeltaTime		+= realTime - _pauseTime;
				_pause 					= false;
				
				_resumed.Execute(this);
			}
		}
		
		
		/// <summary>Update the enviroment frame (computation of the delta time).</summary>
		/// <param = "time">The time since the application startup.</param>
		public void FrameUpdate(float time)
		{
			// Frame delta is scaled; with timeScale 2 a real 0.016 s frame yields 0.032 s.
			_deltaTime 					= (time - _lastFrameTime) * _timeScale;
			_lastFrameTime 				= time;
			
			_fpsCounter.Update(_deltaTime);
			if(!_pause)_frameUpdated.Execute(this);
		}

		/// <summary>Update the environment (the agents inside and other elements).</summary>
		/// <remarks>This method should be put into an update method. </remarks>
		/// <param = "time">The time since the application startup.</param>
		public void Update(float time)
		{
			// The environment starts paused with _numFrame at 0, so the first _skippedFrames + 1
			// calls (11 by default) only count frames before the simulation runs.
			if(_pause)
			{
				
				if(_numFrame++ == _skippedFrames)
				{
					_nextFixedUpdateTime	= Time.realtimeSinceStartup + 1f / _updateFrequency;
					_lastFrameTime			= Time.realtimeSinceStartup - 0.02f;
					_lastEnvUpdateTime		= Time.realtimeSinceStartup- 0.02f;
					_fixedLastFrameTime		= Time.realtimeSinceStartup - 0.02f;
					_pause 						= false;
				}
			}
			else
			{
				// The fixed delta is measured only when a step is due, so it covers the time since
				// the previous step.
			if(time >= _nextFixedUpdateTime)
			{
				_fixedDeltaTime				= (time - _fixedLastFrameTime) * _timeScale;
				_fixedLastFrameTime			= time;
				// Unscaled real time since the last step; timers receive this value, so timeScale
				// does not speed them up.
				_envUpdateDeltaTime 			= time - _lastEnvUpdateTime;
				_lastEnvUpdateTime 			= time;
				// The next step is scheduled from the current time, not from the previous due
				// time, so late frames push later steps back instead of catching up.
				_nextFixedUpdateTime		= time + 1f / _updateFrequency;
				

				// Subscribers always see started, updated, ended in this order, all before timers
				// and the proxy run for the same step.
				_updateStarted.Execute(this);
				_updated.Execute(this);
				_updateEnded.Execute(this);
				
				//update the timers
				if(_addTimers.Count > 0)
				{
					foreach(Timer t in _addTimers)
						_timers.Add(t);
					_addTimers.Clear();
				}
				if(_removeTimers.Count > 0)
				{
					foreach(Timer t in _removeTimers)
						_timers.Remove(t);
					_removeTimers.Clear () ;	
				}

				if(_timers.Count > 0)
					foreach(Timer t in _timers)t.Update(_envUpdateDeltaTime);
				
				_proxy.Update();
			}
			}
		}

				//################//################//
			/*					GAME LOGIC SECTION
			 *	AREA ZONES, BARRIERS,
			 *	JOBS, TEAMS
			 */
				//################//################//
		public void AddLogicLayer(LogicLayer layer)
		{
			// Creates the channel list on first use; several layers may share a channel.
			if(!_logicLayers.ContainsKey(layer.channel))
				_logicLayers[layer.channel] = new List<LogicLayer>();
			
			_logicLayers[layer.channel].Add(layer);
		}

		public LogicLayer FindLayer(LogicLayerChannelEnum channel)
		{
			if(!_logicLayers.ContainsKey(channel) || _logicLayers[channel].Count == 0)
				return null;
			// Returns the earliest added layer of the channel regardless of height.
			return _logicLayers[channel][0];
		}

		public LogicLayer FindLayer(LogicLayerChannelEnum channel, float y)
		{
			if(!_logicLayers.ContainsKey(channel)) return null;
			// Layers are tried in insertion order with inclusive bounds, so where ranges overlap
			// the earlier layer wins.
			foreach(LogicLayer layer in _logicLayers[channel])
			{
				if(layer.Contains(y)) return layer;
			}
			return null;
		}
				//################//################//
			/*
			 *				GAME LOGIC SECTION
			 *	channels, AREA ZONES, BARRIERS,
			 *          JOBS, TEAMS
			 */
				//################//################//

		#region Teams
		public Team AddTeam(Team team)
		{
			_teams.Add(team);
			// A second team with the same name replaces the first in the name lookup but both stay
			// in the list.
			_teamNameToTeam[team.name] = team;
			return team;
		}
		public void RemoveTeam(Team team)
		{
			int index = _teams.IndexOf(team);
			if(index == -1)
			{
				throw new Exception("This team does not exist.");
			}
			
			_teams.RemoveAt(index);
			Team registeredTeam;
			// The name entry is removed only if it still points at this team, so removing a
			// shadowed team leaves the newer one findable.
			if(team.name != null && _teamNameToTeam.TryGetValue(team.name, out registeredTeam) && registeredTeam == team)
				_teamNameToTeam.Remove(team.name);
			team.Dispose();
		}
		public int NumTeams()
		{
			return _teams.Count;
		}
		public Team GetTeamByIndex(int index)
		{
			return _teams[index];
		}
		#endregion
		
		#region Jobs
		public Job AddJob(Job job)
		{
			_jobs.Add(job);
			// Same name rule as teams: the latest job with a name owns the lookup entry.
			_jobNameToJob[job.name] = job;
			return job;
		}
		public void RemoveJob(Job job)
		{
			int index = _jobs.IndexOf(job);
			if(index == -1)
			{
				throw new Exception("This job does not exist.");
			}
			
			_jobs.RemoveAt(index);
			Job registeredJob;
			if(job.name != null && _jobNameToJob.TryGetValue(job.name, out registeredJob) && registeredJob == job)
				_jobNameToJob.Remove(job.name);
			job.Dispose();
		}
		public int NumJobs()
		{
			return _jobs.Count;
		}
		public Job GetJobByIndex(int index)
		{
			return _jobs[index];	
		}
		public Job GetJobByName(string jobName)
		{
			// Throws KeyNotFoundException for an unknown name; use HasJob first.
			return _jobNameToJob[jobName];
		}
		public Team GetTeamByName(string teamName)
		{
			// Throws KeyNotFoundException for an unknown name; use HasTeam first.
			return _teamNameToTeam[teamName];
		}		
		public bool HasJob(Job job)
		{
			return (_jobs.IndexOf(job) != -1);
		}
		public bool HasJob(string jobname)
		{
			return _jobNameToJob.ContainsKey(jobname);
		}
		public bool HasTeam(Team team)
		{
			return (_teams.IndexOf(team) != -1);
		}
		public bool HasTeam(string teamname)
		{
			return _teamNameToTeam.ContainsKey(teamname);
		}
		#endregion		
		//################//################//




		public override string ToString ()
		{
			return "Num agents : " + _agents.Count; 
		}

		/// <summary>Dispose the environment by destroying the agents and cleanning the navigation mesh.</summary>
		public void Dispose()
		{
			// Agents go first and in reverse, so RemoveAgent can shrink the list during the loop
			// and each agent quits its job and leaves its team before those are disposed below.
			for(int i = _agents.Count-1 ; i >= 0 ; --i) 
				RemoveAgent(_agents[i]);

			_pathManager.Dispose();
			_agentAdded.Dispose();
			_agentRemoved.Dispose();
			_updated.Dispose();
			_proxy.Stop();
			// Restores Unity's global time scale that the timeScale setter changed.
			Time.timeScale		= 1f;
			for(int i = _jobs.Count-1 ; i >= 0 ; --i) 
				RemoveJob(_jobs[i]);
            for (int i = _teams.Count - 1; i >= 0; --i)
                RemoveTeam(_teams[i]);
			FentanorDebug.Dispose();
		}

	}
}
