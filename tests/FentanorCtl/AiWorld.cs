using Fentanor.AI.Controller;
using Fentanor.AI.Core.Msa;
using Player.Scenes;
using UnityEngine;

namespace Tests.FentanorCtl
{
	/// <summary>The ai scene as the Player builds it; the frame time is put back after each test.</summary>
	public abstract class AiWorld : World
	{
		protected EnvironmentController controller;
		protected Environment env;

		protected void StartAi(int frames)
		{
			controller = AiScene.Build();
			env = controller.environment;
			PlayerLoop.RunFrames(frames);
		}

		protected Agent AgentOf(string name)
		{
			return GameObject.Find(name).GetComponent<AgentController>().agent;
		}

		public override void Dispose()
		{
			base.Dispose();
			PlayerLoop.frameTime = 1f / 60f;
		}
	}
}
