using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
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
			System.Console.SetOut(Printed = new Tee(System.Console.Out));
			return Program.Main(args);
		}

		/// <summary>What the player printed, as it also reaches the test's output.</summary>
		public static Tee Printed;
		public class Tee : StringWriter
		{
			readonly TextWriter original;
			public Tee(TextWriter original) { this.original = original; }
			public override void Write(char value) { base.Write(value); original.Write(value); }
		}

		/// <summary>Asks the player's side something after the run (a static or capture-free lambda).</summary>
		public object Ask(Func<object> question) { return question(); }
	}

	readonly Process server;
	AppDomain domain;
	public Player Game;

	public static string Repository([CallerFilePath] string file = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
	}

	public GameRun()
	{
		server = StartServer();
		NewPlayer();
	}

	/// <summary>A fresh player against the same server, as Player.exe started again (the one before, if any, stopped).</summary>
	public void NewPlayer()
	{
		if (domain != null) AppDomain.Unload(domain);
		domain = AppDomain.CreateDomain("player", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
		Game = (Player)domain.CreateInstanceAndUnwrap(typeof(Player).Assembly.FullName, typeof(Player).FullName);
	}

	/// <summary>Starts the game server stand-in on a free port and points the game's server names at it (GAME_HOSTS).</summary>
	public static Process StartServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		var server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "GameServer.exe") + "\" " + port + " \"" + Path.Combine(Repository(), "stubs", "GameServer", "master.json") + "\"")
			{ UseShellExecute = false, RedirectStandardOutput = true });
		server.StandardOutput.ReadLine();
		Environment.SetEnvironmentVariable("GAME_HOSTS", "app.game-server.example=127.0.0.1:" + port + ",resource.game-server.example=127.0.0.1:" + port);
		return server;
	}

	/// <summary>Starts Photon's cloud stand-in on a free port and points the game's Photon client at it (PHOTON_CLOUD).</summary>
	public static Process StartCloud()
	{
		var cloud = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhotonCloud.exe") + "\" 0")
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
		string line = cloud.StandardOutput.ReadLine();
		if (line == null) throw new Exception(cloud.StandardError.ReadToEnd());
		Environment.SetEnvironmentVariable("PHOTON_CLOUD", "127.0.0.1:" + line.Substring(line.LastIndexOf(':') + 1));
		return cloud;
	}

	/// <summary>Runs Player.exe's command line; its exit code (0: the --until screen opened).</summary>
	public int Start(params string[] args)
	{
		return Game.Start(Path.Combine(Repository(), "Resources"), args);
	}

	public object Ask(Func<object> question) { return Game.Ask(question); }

	/// <summary>The texts that the Player's "labels" items printed, by "Part/Name" (the last print of a name wins).</summary>
	public Dictionary<string, string> Labels()
	{
		var labels = new Dictionary<string, string>();
		foreach (string line in ((string)Ask(() => Player.Printed.ToString())).Split('\n'))
			if (line.StartsWith("[Label] ")) labels[line.Substring(8, line.IndexOf(": ") - 8)] = line.Substring(line.IndexOf(": ") + 2).TrimEnd('\r');
		return labels;
	}

	/// <summary>Player.exe's command line from the title to the home screen: a new user's first run, with the terms agreed, the
	/// name Mika typed, the first first character chosen (a look at its card before OK), the prologue skipped, the tutorial
	/// battle played as its windows teach (each closed with OK: four straight pulls, the item's and the special's windows, the
	/// leader's card and a pull for its special, the boss's drop), its result and last window, and the notice closed.</summary>
	public static readonly string[] ToHome = { "--frames", "2500", "--until", "ScreenHome", "--tap", "TitleBg", "TOSWindow/button2", "InputUsename=Mika",
		"ButtonOk", "UIButton1", "320,568:0.5", "UIButtonOK", "SkipButton", "ButtonOk", "320,800>320,600:2", "ButtonOk", "320,800>320,600:6.5",
		"320,800>320,600:7.5", "320,800>320,600:7.5", "ButtonOk", "ButtonOk", "CardDummy1", "320,800>320,600:1", "ButtonOk", "ButtonOk",
		"button1", "ScreenTouch", "320,300:1", "ScreenTouch", "ButtonOk", "ButtonClose" };

	/// <summary>Player.exe's command line that takes ToHome's way to the home screen, then these taps: the frames are counted
	/// from the home screen, and the run ends when the screen named opens (null: when the frames run out).</summary>
	public static string[] FromHome(int frames, string until, params string[] taps)
	{
		var args = new List<string> { "--frames", (frames + 2200).ToString() };
		if (until != null) args.AddRange(new[] { "--until", until });
		args.AddRange(ToHome.Skip(4));
		args.AddRange(taps);
		return args.ToArray();
	}

	/// <summary>Runs frames as the player does, waiting for the server between them (on the player's side).</summary>
	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineHost.RunFrame();
			while (EngineHost.PendingRequests > 0) Thread.Sleep(5);
		}
	}

	/// <summary>Posts one action as the game's screens do (on the player's side); its end code, or "Error" while the game shows its error window.</summary>
	public static object Post(NetworkManager.Type type, Action setParams)
	{
		string end = null;
		Toolbox.NetworkManager.Setup(type);
		setParams();
		Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(code => end = code.ToString()));
		for (int i = 0; i < 200 && end == null && Toolbox.NetworkManager.ConnectProcess() != NetworkTaskBase.ConnectProcessType.Error; i++) Frames(1);
		return end ?? Toolbox.NetworkManager.ConnectProcess().ToString();
	}

	public void Dispose()
	{
		AppDomain.Unload(domain);
		server.Kill();
	}
}
