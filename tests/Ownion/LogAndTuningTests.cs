/*
 * Tests the debug logger and the performance tuner. The logger should keep only the message types
 * whose flags are set, write kept messages to a file and throw at the exception level. The tuner
 * should lower terrain, quality, camera and resolution settings when frames are slow, save them,
 * raise them when frames are fast, and start a later run from the saved values. Each tuning test
 * calls NewRun, builds the main scene and drives frames at a fixed frame time, which is reset to
 * 1/60 s in finally.
 */
using System.IO;
using System.Reflection;
using Ownion.Debug;
using Player.Scenes;
using Prisaro.Context;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalriRo.Mediator;
using ZalriRo.Model;
using ZalriRo.Service;

namespace Tests.Ownion
{
	public class LogAndTuningTests : World
	{
		[Fact]
		public void LogKeepsTheFlagsOfTheLevelWritesTheFileAndThrowsOnException()
		{
			string console = "";
			// Only each message's text is gathered, so the asserts below show what reached the
			// console apart from the file.
			Application.LogCallback seen = (c, s, t) => console += c + "\n";
			Application.logMessageReceived += seen;
			try
			{
				// debugLevel is a bit mask: EVENT and ERROR are set and BINDINGS is not, so
				// "dropped" must be filtered out.
				OwnionDebug.debugLevel = (uint)(OwnionLogType.EVENT | OwnionLogType.ERROR);
				OwnionDebug.Log("kept", OwnionLogType.EVENT, LogLevel.LOG);
				OwnionDebug.Log("dropped", OwnionLogType.BINDINGS, LogLevel.LOG);
				Assert.Throws<UnityException>(() => OwnionDebug.Log("fatal", OwnionLogType.ERROR, LogLevel.EXCEPTION));
				MainScene.Build();
				PlayerLoop.Quit(); // the context's OnApplicationQuit closes the log file
				string file = File.ReadAllText("OwnionLog.txt");
				Assert.Contains("LOG EVENT : kept", file);
				Assert.Contains("EXCEPTION ERROR : fatal", file);
				Assert.DoesNotContain("dropped", file);
				Assert.Contains("kept", console);
				Assert.DoesNotContain("fatal", console);
			}
			finally
			{
				Application.logMessageReceived -= seen;
				// Clearing the mask keeps the flags set here out of later tests.
				OwnionDebug.debugLevel = 0;
			}
		}

		/// <summary>The first measuring period of a run lasts 20 s; later ones, in the same process, 2 s. A run
		/// starts at the screen's full resolution.</summary>
		static void NewRun()
		{
			// These private statics are set by reflection because a second run in the same process
			// would otherwise keep the short period and the last resolution step.
			typeof(PerformanceService).GetField("_performanceComputationDuration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 20f);
			typeof(PerformanceModel).GetField("resolutionIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			Screen.SetResolution(1920, 1080, true);
		}

		public override void Dispose()
		{
			base.Dispose();
			NewRun();
		}

		[Fact]
		public void TunerStepsDownAtTwentyFpsSavesAndStepsBackUp()
		{
			NewRun();
			MainScene.Build();
			Terrain terrain = Object.FindObjectOfType<Terrain>();
			Text panel = Object.FindObjectOfType<PerformanceDebugMediator>().t;
			PlayerLoop.frameTime = 0.05f;
			try
			{
				// 420 frames at 0.05 s take 21 s, just past the 20 s first period, so one
				// measurement at 20 fps has been made.
				PlayerLoop.RunFrames(420);
				Assert.StartsWith("FPS Esperance : 20", panel.text);
				Assert.Equal(0.1f, terrain.detailObjectDensity, 3);
				Assert.Equal(64f, terrain.heightmapPixelError, 3);
				Assert.Equal(0, QualitySettings.GetQualityLevel());
				Assert.Equal(0.1f, PlayerPrefs.GetFloat("Terrain_perf_detailObjectDensity"), 3);
				Assert.Equal(100f, Object.FindObjectOfType<Camera>().layerCullDistances[0], 3);
				Assert.True(Screen.width < 1920);

				PlayerLoop.frameTime = 1f / 60f;
				// 3700 frames at 1/60 s take about 62 s, which spans many 2 s periods for stepping
				// back up.
				PlayerLoop.RunFrames(3700);
				Assert.True(terrain.detailObjectDensity > 0.1f);
				Assert.True(terrain.heightmapPixelError < 64f);
			}
			finally { PlayerLoop.frameTime = 1f / 60f; }
		}

		[Fact]
		public void ASecondStartGoesOnFromTheSettingsTheFirstSaved()
		{
			NewRun();
			MainScene.Build();
			PlayerLoop.frameTime = 0.05f;
			try
			{
				PlayerLoop.RunFrames(420);
				// Preferences are not deleted between the two runs, so the second build reads what
				// the first one saved.
				PlayerLoop.Quit();

				NewRun();
				PlayerLoop.frameTime = 1f / 60f;
				MainScene.Build();
				Terrain terrain = Object.FindObjectOfType<Terrain>();
				Text panel = Object.FindObjectOfType<PerformanceDebugMediator>().t;
				PlayerLoop.RunFrames(3);
				Assert.Equal(0, QualitySettings.GetQualityLevel());
				Assert.Equal(0.1f, terrain.detailObjectDensity, 3);
				PlayerLoop.RunFrames(30);
				Assert.Contains("distance=50 density=0.1", panel.text);
				Assert.Contains("pixelError=64 maxLOD=1", panel.text);
				Assert.Contains("basemapDist=0", panel.text);
				PlayerLoop.RunFrames(30);
				Assert.True(terrain.detailObjectDensity < 0.5f);
				Assert.True(terrain.heightmapPixelError > 32f);
			}
			finally { PlayerLoop.frameTime = 1f / 60f; }
		}

		[Fact]
		public void TunerHoldsSettingsAtTheTargetFrameRate()
		{
			NewRun();
			MainScene.Build();
			Terrain terrain = Object.FindObjectOfType<Terrain>();
			PlayerLoop.frameTime = 1f / 30f;
			try
			{
				// 700 frames at 1/30 s take about 23 s, past the first period, and the settings
				// stay at their highest.
				PlayerLoop.RunFrames(700);
				Assert.Equal(1f, terrain.detailObjectDensity, 3);
				Assert.Equal(3, QualitySettings.GetQualityLevel());
			}
			finally { PlayerLoop.frameTime = 1f / 60f; }
		}
	}
}
