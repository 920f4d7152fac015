using System;
using System.Collections.Generic;

namespace Prisaro.Service
{
	/// <summary>
	/// Talks to the game server, whose address is the setting GAME_SERVER_URL (an environment
	/// variable); without it nothing is sent.
	/// </summary>
	public class NetworkService : NetworkHttpService
	{
		public static readonly string SERVER_URL_SETTING = "GAME_SERVER_URL";

		private string _serverUrl;

		public override void Start()
		{
			_serverUrl = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		/// <summary>
		/// Sends a request to the route of the game server.
		/// </summary>
		public void Send(string route, Dictionary<string, string> parameters, string body)
		{
			if (string.IsNullOrEmpty(_serverUrl))
				return;
			SendRequest(_serverUrl.TrimEnd('/') + "/" + route, parameters, body);
		}

		public override void Update() {}

		public override void Stop() {}
	}
}
