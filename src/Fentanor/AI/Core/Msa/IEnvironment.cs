/*
 * Declares what agents and modules may call on the environment: the worker proxy, the frame rate,
 * step signals passing the concrete Environment, agent lookup by id or tag, layer lookup and named
 * jobs.
 */
using Fentanor.Type;
using Fentanor.AI.Core.Msa.ThreadProxy;

namespace Fentanor.AI.Core.Msa
{
	using Signal;

	/// <summary>The environment as an agent and its modules see it.</summary>
	public interface IEnvironment
	{
		IAiThreadDecorator	Proxy					{ get; }
		float				fps						{ get; }
		Signal<Environment>	updateStarted			{ get; }
		Signal<Environment>	updated					{ get; }
		Signal<Environment>	frameUpdated			{ get; }
		Signal<Environment>	paused					{ get; }

		/// <summary>
		/// Adding and removing return the environment, so calls can be chained.
		/// </summary>
		IEnvironment AddAgent(Agent agent);
		IEnvironment RemoveAgent(Agent agent);
		Agent GetAgentById(uint id);
		Agent GetAgentByTag(string tag);
		LogicLayer FindLayer(LogicLayerChannelEnum channel, float y);
		bool HasJob(string jobName);
		Job AddJob(Job job);
		Job GetJobByName(string jobName);
	}
}
