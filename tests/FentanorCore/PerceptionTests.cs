using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Enum;
using Fentanor.Type;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	/// <summary>Sight, hearing and activation, answered by the worker thread.</summary>
	public class PerceptionTests : Sim
	{
		VisionModule Watcher(Vector3 position, float range, float fieldOfView)
		{
			Agent agent = Body(position);
			VisionModule vision = new VisionModule(new Vision { visionSphereRadius = range, visionFieldOfView = fieldOfView, visionType = UpdateMethod.ON_UPDATE });
			agent.AddModule(vision);
			env.AddAgent(agent);
			return vision;
		}

		AuditionModule Listener(Vector3 position, float reception, float emission)
		{
			Agent agent = Body(position);
			AuditionModule audition = new AuditionModule(new Audition { receptionRange = reception, emissionRange = emission, auditionUpdateType = UpdateMethod.ON_UPDATE }, null);
			agent.AddModule(audition);
			env.AddAgent(agent);
			return audition;
		}

		[Fact]
		public void F4_AnAgentSeesAndHearsOthersThroughTheWorkerThread()
		{
			VisionModule vision = Watcher(Vector3.zero, 10f, 90f);
			AuditionModule ears = Listener(Vector3.zero, 10f, 1f);
			Agent still = Body(new Vector3(0f, 0f, 5f));
			env.AddAgent(still);
			Agent singer = Walker(new Vector3(3f, 0f, 0f), 1f);
			singer.AddModule(new AuditionModule(new Audition { emissionRange = 1f }, null));
			env.AddAgent(singer);
			singer.GetModule<LocomotionModule>().Restore();
			singer.GetModule<LocomotionModule>().MoveTo(new Vector3(3f, 0f, 6f));
			List<Agent> seen = new List<Agent>();
			vision.onSightChanged.Bind(seen.Add);

			Assert.True(RunUntil(() => seen.Count > 0 && ears.NearAgents.Exists(t => t.v0 == singer.id)));
			Assert.Equal(new List<Agent> { still }, seen);
			Assert.Equal(5f, vision.IsOnSight(still), 3);
			Assert.InRange(ears.NearAgents.Find(t => t.v0 == singer.id).v1, 3f, 7f);
		}
	}
}
