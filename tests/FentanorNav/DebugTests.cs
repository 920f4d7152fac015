/*
 * Checks debug output: FentanorDebug writing to the Unity console and to FentanorLog.txt,
 * including an exception level that throws. It also checks that DebugLineRenderer draws the lines
 * it holds on each frame.
 */
using System.IO;
using System.Reflection;
using Fentanor.AI.Controller;
using Fentanor.Debug;
using Player.Scenes;
using UnityEngine;
using Xunit;

namespace Tests.FentanorNav
{
	public class DebugTests : World
	{
		/// <summary>Closes the log file, as the environment does when it is disposed.</summary>
		static void CloseLog()
		{
			// Dispose is private and static, so reflection invokes it with no instance and no
			// arguments.
			typeof(FentanorDebug).GetMethod("Dispose", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		[Fact]
		public void LogWritesTheConsoleAndTheFileAndThrowsOnException()
		{
			string console = "";
			Application.LogCallback seen = (c, s, t) => console += c + "\n";
			Application.logMessageReceived += seen;
			try
			{
				FentanorDebug.debugLevel = FentanorDebug.ALL;
				FentanorDebug.hideConsole = false;
				FentanorDebug.Log("hello", FentanorLogType.CUSTOM, LogLevel.LOG);
				// Even with the priority raised to ERROR, the warning must still be written to the
				// file.
				FentanorDebug.priorityLevel = (uint)LogLevel.ERROR;
				FentanorDebug.Log("careful", FentanorLogType.CUSTOM, LogLevel.WARNING);
				// The exception level throws UnityException. The message reaches the file but not
				// the console.
				Assert.Throws<UnityException>(() => FentanorDebug.Log("fatal", FentanorLogType.CUSTOM, LogLevel.EXCEPTION));
				// Closing the log first lets File.ReadAllText see everything written to it.
				CloseLog();

				string file = File.ReadAllText("FentanorLog.txt");
				Assert.Contains(" LOG CUSTOM : hello", file);
				Assert.Contains(" WARNING CUSTOM : careful", file);
				Assert.Contains(" EXCEPTION CUSTOM : fatal", file);
				Assert.Contains("LOG CUSTOM : hello", console);
				Assert.DoesNotContain("fatal", console);
			}
			finally
			{
				Application.logMessageReceived -= seen;
				// These settings are static, so they are reset for the other tests.
				FentanorDebug.debugLevel = 0;
				FentanorDebug.priorityLevel = FentanorDebug.ALL;
				FentanorDebug.hideConsole = true;
			}
		}

		[Fact]
		public void LinesAddedBeforeTheFirstFrameAreDrawnEachFrame()
		{
			GameObject go = Scene.Object("debug lines");
			DebugLineRenderer lines = go.AddComponent<DebugLineRenderer>();
			lines.AddLine(Vector3.zero, Vector3.up, Color.red);
			lines.AddLine(Vector3.zero, Vector3.right, Color.green);
			go.SetActive(true);
			int drawn = UnityEngine.Debug.drawnLines;

			PlayerLoop.RunFrame();
			lines.AddLine(Vector3.zero, Vector3.forward, Color.blue);
			PlayerLoop.RunFrame();

			Assert.Same(lines, DebugLineRenderer.instance);
			// The expected 4 matches the two lines added before activation being drawn in both
			// frames.
			Assert.Equal(4, UnityEngine.Debug.drawnLines - drawn);
		}
	}
}
