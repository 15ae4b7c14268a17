using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Mirabex;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the README runs it: the player's boot against the game server stand-in, from the
/// title screen to the home screen, in an AppDomain of its own.
/// </summary>
[Collection("Game")]
public class StartTest : IDisposable
{
	public class Run : MarshalByRefObject
	{
		public int ExitCode;
		public string UserName;
		public int Rank;
		public bool HomeOpen;

		public void Start(string resources, string[] args)
		{
			EngineHost.ResourcesFolder = resources;
			ExitCode = Program.Main(args);
			UserName = Data.UserStatus.UserName;
			Rank = Data.UserStatus.Rank;
			HomeOpen = UnityEngine.Object.FindObjectOfType<ScreenHome>() != null;
		}
	}

	readonly Process server;
	readonly AppDomain domain;

	static string Repository([CallerFilePath] string file = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
	}

	public StartTest()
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
	}

	public void Dispose()
	{
		AppDomain.Unload(domain);
		server.Kill();
	}

	[Fact]
	public void NewUserComesFromTheTitleToTheHomeScreen()
	{
		var run = (Run)domain.CreateInstanceAndUnwrap(typeof(Run).Assembly.FullName, typeof(Run).FullName);
		run.Start(Path.Combine(Repository(), "Resources"), new[] { "--frames", "600", "--until", "ScreenHome", "--tap", "TitleBg", "ButtonClose" });

		Assert.Equal(0, run.ExitCode);
		Assert.True(run.HomeOpen);
		Assert.Equal("Player", run.UserName);
		Assert.Equal(1, run.Rank);
	}

	[Fact]
	public void WithoutATapTheTitleScreenStays()
	{
		var run = (Run)domain.CreateInstanceAndUnwrap(typeof(Run).Assembly.FullName, typeof(Run).FullName);
		run.Start(Path.Combine(Repository(), "Resources"), new[] { "--frames", "120", "--until", "ScreenHome" });

		Assert.Equal(1, run.ExitCode);
		Assert.False(run.HomeOpen);
	}
}
