// Stand-in for the game's resource server, which the client reaches at the same stand-in (GAME_HOSTS' resource name):
// under "/resource-v<n>/" the bundle index (the file named __INDEX__, its name hashed by the client) lists the bundles of
// the master's "resource_bundles" (master.quest.json) in the legacy format "_/<name>,<version>,0"; every other file there is a bundle, and
// as no art ships with this server each is an empty one (a blank placeholder that holds no assets).
using System;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		bool ServeResource(string path, HttpListenerContext context)
		{
			if (!path.StartsWith("/resource-v")) return false;
			byte[] answer = new byte[0];
			if (path.EndsWith("__INDEX__"))
			{
				var names = ((JArray)master.Setting("resource_bundles") ?? new JArray()).Select(n => "_/" + (string)n + ",1,0\n");
				answer = Encoding.UTF8.GetBytes(string.Concat(names));
			}
			Console.WriteLine(path + " ok resource");
			try
			{
				context.Response.ContentType = "application/octet-stream";
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
			catch (System.Exception e)
			{
				Console.WriteLine("answer not sent: " + e.Message);
			}
			return true;
		}
	}
}
