using Fentanor.AI.Core.Msa;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	public class EnvironmentTests : Sim
	{
		[Fact]
		public void F1_StepsAtItsFrequencyAndRunsTimers()
		{
			PlayerLoop.frameTime = 0.017f;
			int steps = 0, stopped = 0;
			env.updated.Bind(e => steps++);
			Timer timer = new Timer(1f, false, env);
			timer.stopped.Bind(t => stopped++);
			timer.Start();

			Run(2f);

			Assert.InRange(steps, 58, 60);
			Assert.Equal(1, stopped);
		}
	}
}
