/*
 * Tests the LocomotionModule on walkers: moving to a point or forward, reporting the logic-layer
 * effects under foot, and choosing paces that drive an AuditionModule's looping clips. Each test
 * calls Restore before giving a move, then runs the simulation and checks positions, speeds and
 * signals.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Parser;
using Fentanor.Type;
using Json.Parser;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	public class LocomotionTests : Sim
	{
		[Fact]
		public void MovesToAPointAtItsTopSpeedAndStopsThere()
		{
			Agent agent = Walker(Vector3.zero);
			env.AddAgent(agent);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();
			float topSpeed = 0f;
			int reached = 0;
			locomotion.Actor.destinationReached.Bind(a => reached++);
			// Samples the speed after every environment step to find the highest speed reached.
			env.updated.Bind(e => topSpeed = Mathf.Max(topSpeed, locomotion.engine.speed));

			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 10f));

			Assert.True(RunUntil(() => reached > 0, 10f));
			// The walker tops out at or just under 2 and stops within 0.5 of z = 10 without
			// drifting off x = 0.
			Assert.InRange(topSpeed, 1.95f, 2f);
			Vector3 p = locomotion.Actor.gameObject.transform.position;
			Assert.InRange(p.z, 9.5f, 10.5f);
			Assert.InRange(Mathf.Abs(p.x), 0f, 0.01f);
			Run(2f);
			// Two seconds after arriving, the module is no longer running and its speed is 0.
			Assert.False(locomotion.running);
			Assert.Equal(0f, locomotion.engine.speed);
		}

		[Fact]
		public void MovingForwardStopsWithinTheBodyRadiusOfTheFarPoint()
		{
			Agent agent = Walker(Vector3.zero, 100f);
			agent.GetModule<BodyModule>().Body.SetBoundingSphereRadius(5f);
			env.AddAgent(agent);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();
			float reachedAt = 0f;
			locomotion.Actor.destinationReached.Bind(a => { if (reachedAt == 0f) reachedAt = a.position.z; });

			locomotion.Restore();
			locomotion.MoveForward();
			Run(12f);

			// The range puts the far point at z = 1000; the walker counts as arrived once it is
			// within the 5 radius set above.
			Assert.InRange(reachedAt, 995f, 1000f);
		}

		[Fact]
		public void AWalkerFeelsTheEffectsOfTheLogicLayerCellsItCrosses()
		{
			JSON header = new JSON();
			header.serialized = "{\"width\":10,\"height\":1,\"numSample\":1,\"origin\":[0,0,0],\"floor\":-1,\"ceil\":1,\"channel\":\"FX\","
				+ "\"effects\":[{\"id\":1,\"name\":\"grass\",\"color\":[0,1,0,1]},{\"id\":2,\"name\":\"mud\",\"color\":[1,0,0,1],\"data\":{\"slow\":0.5}}]}";
			// One row of ten cells: the first five hold effect 1 (grass) and the last five hold
			// effect 2 (mud), which carries slow = 0.5.
			LogicLayer layer = LogicLayerParser.Parse(header, new List<byte> { 1, 1, 1, 1, 1, 2, 2, 2, 2, 2 });
			layer.ComputeLayerEffect();
			env.AddLogicLayer(layer);
			Agent agent = Walker(new Vector3(0.5f, 0f, 0.5f));
			env.AddAgent(agent);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();
			List<LayerEffect> felt = new List<LayerEffect>();
			locomotion.BindLogicLayer(LogicLayerChannelEnum.FX, felt.Add);

			locomotion.Restore();
			locomotion.MoveTo(new Vector3(8f, 0f, 0.5f));
			Run(6f);

			// Going from x = 0.5 to x = 8 crosses several grass cells into mud, yet each effect is
			// reported once, when the walker enters it.
			Assert.Equal(new[] { "grass", "mud" }, felt.ConvertAll(e => e.effectName));
			Assert.Equal(0.5f, felt[1].dataContainer.Get<float>("slow"));
		}

		[Fact]
		public void ThePaceOfAWalkerPicksItsLoopingClipAtItsVolumeAndItPlaysOnAfterAPause()
		{
			Agent agent = Walker(Vector3.zero);
			AudioSource source = agent.actor.gameObject.AddComponent<AudioSource>();
			AudioClip walk = new AudioClip(), run = new AudioClip();
			Audition audition = new Audition { listenPace = true };
			audition.layerEffectPaceId.AddRange(new[] { 1, 2 });
			audition.layerEffectName.AddRange(new[] { "walk", "run" });
			audition.layerEffectClips.AddRange(new[] { walk, run });
			audition.layerEffectVolume.AddRange(new[] { 1f, 0.5f });
			agent.AddModule(new AuditionModule(audition, source));
			env.AddAgent(agent);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();
			// Pace 1 (walk) covers 0 to 1 and pace 2 (run) covers 1 to 3; the audition maps the
			// same ids to the clips and volumes set above.
			locomotion.AddPace(1, "walk", 0f, 1f);
			locomotion.AddPace(2, "run", 1f, 3f);
			List<string> paces = new List<string>();
			locomotion.paceIdChanged.Bind(p => paces.Add(p.name));

			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 50f));
			Run(0.2f);
			Assert.Equal(walk, source.clip);
			Run(1f);
			Assert.Equal(new[] { "walk", "run" }, paces);
			Assert.Equal(run, source.clip);
			Assert.True(source.loop && source.isPlaying);
			Assert.Equal(0.5f, source.volume);

			audition.SetVolume(0.5f);
			// SetVolume scales the clip's own volume: 0.5 × 0.5 = 0.25.
			Assert.Equal(0.25f, source.volume);
			env.Pause(Time.realtimeSinceStartup);
			Assert.False(source.isPlaying);
			env.Resume(Time.realtimeSinceStartup);

			// Resuming the environment starts the paused clip again.
			Assert.True(source.isPlaying);
		}
	}
}
