using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	public class LocomotionTests : Sim
	{
		[Fact]
		public void F2_MovesToAPointAtItsTopSpeedAndStopsThere()
		{
			Agent agent = Walker(Vector3.zero);
			env.AddAgent(agent);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();
			float topSpeed = 0f;
			int reached = 0;
			locomotion.Actor.destinationReached.Bind(a => reached++);
			env.updated.Bind(e => topSpeed = Mathf.Max(topSpeed, locomotion.engine.speed));

			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 10f));

			Assert.True(RunUntil(() => reached > 0, 10f));
			Assert.Equal(2f, topSpeed, 2);
			Vector3 p = locomotion.Actor.gameObject.transform.position;
			Assert.InRange(p.z, 9.5f, 10.5f);
			Assert.InRange(Mathf.Abs(p.x), 0f, 0.01f);
			Run(2f);
			Assert.False(locomotion.running);
			Assert.Equal(0f, locomotion.engine.speed);
		}
	}
}
