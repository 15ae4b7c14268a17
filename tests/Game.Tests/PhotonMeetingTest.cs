/*
 * Two players meet through the game's PhotonConnector and the cloud process started for the test,
 * each created inside its own AppDomain and driven from the test through a remote reference. The
 * host's Start connects as server and opens a room. The guest connects as client, reads the room
 * list and joins the first room. Both then wrap the event handler, the guest sends a sync-wait
 * command, and the test checks that only the host notes it. Nothing moves unless frames run, so
 * every wait goes through Until, which runs each given player's frame in turn.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Mirabex;
using UnityEngine;
using Xunit;

/// <summary>
/// Two players meet through the game's PhotonConnector and the cloud stand-in on this machine.
/// Each player runs in its own AppDomain, so each has its own engine, Toolbox and Photon client.
/// </summary>
[Collection("Game")]
public class PhotonMeetingTest : IDisposable
{
	/// <summary>
	/// Deriving from MarshalByRefObject makes each call from the test run inside the player's own
	/// domain, with only the results passed back.
	/// </summary>
	public class Player : MarshalByRefObject
	{
		PhotonConnector connector;
		string received;

		public void Start(bool host)
		{
			EngineHost.Reset();
			new GameObject("GameSystem").AddComponent<GarbezaAssetBundleLoader>();
			Data.Initialize();
			// The startup response comes from the mock generator, with no server process, before
			// the connector is created.
			new MockTask().Run(new NetworkMockGenerator().Get(NetworkManager.Type.Startup));
			connector = new GameObject("PhotonConnector").AddComponent<PhotonConnector>();
			// One frame lets the new components start before ConnectType is set and the connection
			// begins.
			EngineHost.RunFrame();
			connector.ConnectType = host ? PhotonConnector.ConnectTypes.Server : PhotonConnector.ConnectTypes.Client;
			connector.Connect();
		}

		public void Frame() { EngineHost.RunFrame(); }
		public string[] Rooms() { return NtMultiRoom.GetRooms().Select(room => room.RoomId).ToArray(); }
		public void Join(string room) { connector.PhotonConnectServer(room); }
		public int PlayersInRoom() { return PhotonNetwork.room == null ? 0 : PhotonNetwork.playerList.Length; }
		public void SendSyncWait() { connector.Command.SendClientSyncWaitSend(); }

		/// <summary>Notes each event that reaches the game's own handler, set when the lobby was joined.</summary>
		public void Listen()
		{
			// The earlier handler is kept and called after the note, so the game still handles
			// every event; Received holds only the latest one.
			PhotonNetwork.EventCallback game = PhotonNetwork.OnEventCall;
			PhotonNetwork.OnEventCall = (code, content, sender) => { received = code + ":" + content; game(code, content, sender); };
		}
		public string Received() { return received; }
		public void Stop() { connector.PhotonDisconnect(); }
	}

	/// <summary>
	/// Exists only to reach the base class's RequestResponce.
	/// </summary>
	class MockTask : NetworkTaskBase
	{
		public EndCode Run(string text) { return RequestResponce(text); }
	}

	readonly Process cloud;
	readonly AppDomain hostDomain, guestDomain;

	public PhotonMeetingTest()
	{
		cloud = GameRun.StartCloud();
		var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
		hostDomain = AppDomain.CreateDomain("host", null, setup);
		guestDomain = AppDomain.CreateDomain("guest", null, setup);
	}

	public void Dispose()
	{
		AppDomain.Unload(hostDomain);
		AppDomain.Unload(guestDomain);
		cloud.Kill();
	}

	static Player In(AppDomain domain)
	{
		return (Player)domain.CreateInstanceAndUnwrap(typeof(Player).Assembly.FullName, typeof(Player).FullName);
	}

	static bool Until(Func<bool> done, params Player[] players)
	{
		// Polls for at most 300 rounds, sleeping 10 ms between them, so a failed wait takes at
		// least about 3 s.
		for (int i = 0; i < 300 && !done(); i++) {
			foreach (Player player in players) player.Frame();
			Thread.Sleep(10);
		}
		// The condition is checked once more so that the last round's frames count.
		return done();
	}

	[Fact]
	public void HostOpensARoomThatAGuestFindsJoinsAndTalksIn()
	{
		Player host = In(hostDomain), guest = In(guestDomain);
		host.Start(true);
		Assert.True(Until(() => host.PlayersInRoom() == 1, host), "host in its room");

		guest.Start(false);
		Assert.True(Until(() => guest.Rooms().Length == 1, host, guest), "guest sees the room");
		guest.Join(guest.Rooms()[0]);
		Assert.True(Until(() => host.PlayersInRoom() == 2 && guest.PlayersInRoom() == 2, host, guest), "both in the room");

		host.Listen();
		guest.Listen();
		guest.SendSyncWait();
		// An event with no content adds nothing after the colon, so the host's note is just the
		// status code and ":".
		Assert.True(Until(() => host.Received() == (int)NetworkMultiplayClientStatus.Status.ClientSyncWaitSend + ":", host, guest), "host gets the event");
		// The sender's own event never reaches its handler, so the guest notes nothing.
		Assert.Null(guest.Received());

		host.Stop();
		guest.Stop();
	}
}
