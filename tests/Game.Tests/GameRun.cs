using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The start as the README runs it: the game server stand-in in a process of its own, and the
/// player (stubs/Player) in an AppDomain of its own, so each run has a fresh engine, Toolbox and Data.
/// </summary>
public sealed class GameRun : IDisposable
{
	/// <summary>Runs in the player's AppDomain.</summary>
	public class Player : MarshalByRefObject
	{
		public int Start(string resources, string[] args)
		{
			EngineHost.ResourcesFolder = resources;
			return Program.Main(args);
		}

		/// <summary>Asks the player's side something after the run (a static or capture-free lambda).</summary>
		public object Ask(Func<object> question) { return question(); }
	}

	readonly Process server;
	readonly AppDomain domain;
	public readonly Player Game;

	public static string Repository([CallerFilePath] string file = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
	}

	public GameRun()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "GameServer.exe") + "\" " + port + " \"" + Path.Combine(Repository(), "stubs", "GameServer", "master.json") + "\"")
			{ UseShellExecute = false, RedirectStandardOutput = true });
		server.StandardOutput.ReadLine();
		Environment.SetEnvironmentVariable("GAME_HOSTS", "app.game-server.example=127.0.0.1:" + port + ",resource.game-server.example=127.0.0.1:" + port);
		domain = AppDomain.CreateDomain("player", null, new AppDomainSetup { ApplicationBase = dir });
		Game = (Player)domain.CreateInstanceAndUnwrap(typeof(Player).Assembly.FullName, typeof(Player).FullName);
	}

	/// <summary>Runs Player.exe's command line; its exit code (0: the --until screen opened).</summary>
	public int Start(params string[] args)
	{
		return Game.Start(Path.Combine(Repository(), "Resources"), args);
	}

	public object Ask(Func<object> question) { return Game.Ask(question); }

	public void Dispose()
	{
		AppDomain.Unload(domain);
		server.Kill();
	}
}
