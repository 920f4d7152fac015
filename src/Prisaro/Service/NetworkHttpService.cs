using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Ownion.Service;

namespace Prisaro.Service
{
	public enum NetworkRestfulVerb
	{
		GET,
		POST
	}

	/// <summary>
	/// Sends HTTP requests without waiting for their answer. The parameters give the request's
	/// verb under VERB; the body is JSON text.
	/// </summary>
	public abstract class NetworkHttpService : AbstractService
	{
		public static readonly string VERB = "VERB";

		private static readonly HttpClient _client = new HttpClient();

		protected void SendRequest(string url, Dictionary<string, string> parameters, string body)
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(parameters[VERB]), url);
			request.Content = new StringContent(body, Encoding.UTF8, "application/json");
			// A request that fails is dropped: its exception is read so that it is not raised later.
			_client.SendAsync(request).ContinueWith(task => task.Exception);
		}
	}
}
