using System.Collections.Generic;
using Ownion.Controller;
using Ownion.Event;
using Prisaro.Service;

namespace Prisaro.Controller
{
	/// <summary>
	/// Posts a log line, already escaped for a JSON string, to the game server.
	/// </summary>
	public class DebugLogController : AbstractController
	{
		private static readonly string DEBUG_LOG_ROUTE = "debug_log";

		private NetworkService _networkService;
		private Dictionary<string, string> _parameters = new Dictionary<string, string>();

		public override void CreationComplete()
		{
			_networkService = GetService<NetworkService>();
			_parameters[NetworkHttpService.VERB] = NetworkRestfulVerb.POST.ToString();
		}

		public override void Execute()
		{
			_networkService.Send(DEBUG_LOG_ROUTE, _parameters, "{\"log\":\"" + GetEvent<MVCEvent<string>>().content + "\"}");
		}

		public override void Reset()
		{
		}
	}
}
