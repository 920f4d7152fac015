using System;
using System.Threading;
using Fentanor.AI.Core;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Type;
using UnityEngine;
using Environment = Fentanor.AI.Core.Msa.Environment;

namespace Tests.FentanorCore
{
	/// <summary>
	/// An environment run as its host runs it in a scene: each engine frame, Update then FrameUpdate
	/// on the real-time clock. Frames last a little more than the 1/30 s step, so each frame steps
	/// once. The environment is disposed after each test, so its worker thread ends whatever the
	/// outcome.
	/// </summary>
	public abstract class Sim : World
	{
		protected Environment env;

		protected Sim()
		{
			PlayerLoop.frameTime = 0.034f;
			env = new Environment(64, 5, 0);
			env.Start();
			env.Resume(Time.realtimeSinceStartup);
		}

		public override void Dispose()
		{
			try { env.Dispose(); }
			catch { env.Proxy.Stop(); throw; }
			finally { PlayerLoop.frameTime = 1f / 60f; base.Dispose(); }
		}

		protected void Frame()
		{
			PlayerLoop.RunFrame();
			env.Update(Time.realtimeSinceStartup);
			env.FrameUpdate(Time.realtimeSinceStartup);
		}

		protected void Run(float seconds)
		{
			for (float t = 0f; t < seconds; t += PlayerLoop.frameTime) Frame();
		}

		/// <summary>Runs frames until done, giving the worker thread time to answer; false after the seconds.</summary>
		protected bool RunUntil(Func<bool> done, float seconds = 5f)
		{
			for (float t = 0f; t < seconds; t += PlayerLoop.frameTime)
			{
				if (done()) return true;
				Thread.Sleep(2);
				Frame();
			}
			return done();
		}

		/// <summary>An agent with a body at a point, facing +z.</summary>
		protected Agent Body(Vector3 position, float radius = 0.5f)
		{
			Agent agent = new Agent();
			agent.AddModule(new BodyModule(position, Quaternion.identity, new Body { boundingSphereRadius = radius }));
			return agent;
		}

		/// <summary>A body that walks: an actor on an object at the point, facing +z, and a locomotion.</summary>
		protected Agent Walker(Vector3 position, float maxSpeed = 2f)
		{
			GameObject go = new GameObject("walker");
			go.transform.position = position;
			Engine engine = new Engine { maxSpeed = maxSpeed, angularSpeed = 6f, fullSpeedTime = 1f, acceleration = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
			Agent agent = Body(position);
			agent.actor = new Actor(go, engine);
			agent.AddModule(new LocomotionModule(engine));
			return agent;
		}
	}
}
