/*
 * Points the network service at a local test server through an environment variable, starts the
 * main scene and checks which Debug.Log lines arrive as POST requests. Each test object has its
 * own server on a free port. Dispose clears the variable and stops the server.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GameServer;
using Prisaro.Service;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class LogToServerTest : GameWorld
	{
		private Server _server = new Server(Server.FreePort());

		public LogToServerTest()
		{
			// This is set in the constructor, before StartMain builds the scene.
			Environment.SetEnvironmentVariable(NetworkService.SERVER_URL_SETTING, _server.url);
		}

		public override void Dispose()
		{
			base.Dispose();
			Environment.SetEnvironmentVariable(NetworkService.SERVER_URL_SETTING, null);
			_server.Dispose();
		}

		private List<string> Received(int count)
		{
			// Waits up to 100 × 50 ms, or 5 seconds, for the count to be reached, then returns
			// whatever has arrived.
			for (int i = 0; i < 100 && _server.received.Count < count; i++)
				Thread.Sleep(50);
			return _server.received;
		}

		[Fact]
		public void ALogLineReachesTheServerEscaped()
		{
			StartMain();
			Debug.Log("horse \"Comet\" saddled\nand ready");
			PlayerLoop.RunFrame();
			string request = Assert.Single(Received(1));
			Assert.StartsWith("POST /debug_log {\"log\":\"[Log]   (", request);
			// The quotes arrive escaped, and the line break becomes ". ".
			Assert.EndsWith(") horse \\\"Comet\\\" saddled. and ready\"}", request);
		}

		[Fact]
		public void ABackslashAndATabReachTheServerAsValidJson()
		{
			StartMain();
			Debug.Log("stable at C:\\horses\\comet\tnow");
			PlayerLoop.RunFrame();
			string request = Assert.Single(Received(1));
			// The body from the first brace onward must parse as JSON and give back the
			// backslashes and the tab unchanged.
			string log = System.Text.Json.JsonDocument.Parse(request.Substring(request.IndexOf('{'))).RootElement.GetProperty("log").GetString();
			Assert.EndsWith(") stable at C:\\horses\\comet\tnow", log);
		}

		[Fact]
		public void LinesGoOutOneEveryHalfSecondErrorsWithTheirStackAndAnimatorWarningsNever()
		{
			StartMain();
			Debug.LogWarning("Animator has not been initialized.");
			Debug.LogError("lost");
			Debug.Log("found");
			PlayerLoop.RunFrames(29);
			// After 29 frames only the error has arrived, with its stack, and the animator warning
			// is never sent.
			string error = Assert.Single(Received(1));
			Assert.Contains("[Error]   (", error);
			Assert.Contains(") lost STACK ", error);
			PlayerLoop.RunFrames(4);
			// Four more frames bring the next line.
			Assert.Contains(") found\"}", Received(2)[1]);
		}
	}
}
