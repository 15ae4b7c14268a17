// Stand-in for the game's application server: the program. Listens on 127.0.0.1 and answers the actions that
// NetworkManager posts; the game's WWW reaches it through GAME_HOSTS="app.game-server.example=127.0.0.1:PORT".
// Usage: GameServer.exe [port] [master.json]; the port defaults to GAME_SERVER_PORT, else 8080.
using System;
using System.IO;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!int.TryParse(portText ?? "8080", out port))
			{
				Console.Error.WriteLine("bad port: " + portText);
				return 2;
			}
			string masterPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "master.json");
			var server = new Server(Master.Load(masterPath));
			server.Run(port);
			return 0;
		}
	}
}
