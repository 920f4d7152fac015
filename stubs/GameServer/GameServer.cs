// Stand-in for the game's server: an HTTP server on this machine (localhost) that answers every request
// with an empty JSON object and records it as "VERB /route body". Run alone it prints each request:
//   dotnet run --project stubs/GameServer -- [port]
// and the game is pointed at it with the setting GAME_SERVER_URL=http://localhost:<port>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly List<string> _received = new List<string>();

        /// <summary>The address to give the game.</summary>
        public readonly string url;

        /// <summary>Called with each request as it is recorded.</summary>
        public Action<string> onReceived;

        public Server(int port)
        {
            url = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(url);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The requests received so far.</summary>
        public List<string> received { get { lock (_received) return new List<string>(_received); } }

        /// <summary>A port that no one listens on now.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body;
                lock (_received) _received.Add(request);
                if (onReceived != null) onReceived(request);
                byte[] answer = Encoding.UTF8.GetBytes("{}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : FreePort()))
            {
                server.onReceived = request => Console.WriteLine(request);
                Console.WriteLine("game server stand-in listening on " + server.url + " (end with Ctrl+D)");
                while (Console.ReadLine() != null) { }
            }
        }
    }
}
