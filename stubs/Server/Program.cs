// The game server's stand-in: the console start. Options: --port N (else the port of GAME_SERVER_URL, default 8085), --max-level N.
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			GameServerOptions options = new GameServerOptions();
			int port = 8085;
			string env = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Uri uri;
			if (!string.IsNullOrEmpty(env) && Uri.TryCreate(env, UriKind.Absolute, out uri)) port = uri.Port;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--max-level") options.MaxLevel = int.Parse(args[++i]);
			}
			GameServer server = new GameServer(options).Start(port);
			Console.WriteLine("Game server stand-in listening on " + server.Url + " (new players start at level " + server.State.NewPlayerMaxLevel + ")");
			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
		}
	}
}
