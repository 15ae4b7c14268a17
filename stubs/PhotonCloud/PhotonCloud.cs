// Stand-in for Photon's cloud (a game server): keeps rooms with their properties and players, lists the visible rooms to the clients in the lobby, and passes player properties, raised events and RPCs between the players of a room. It listens on 127.0.0.1 at the port given as the first argument, else the port of PHOTON_CLOUD (host:port), else 5055; port 0 takes a free one. It prints the port it listens on. The clients (the PhotonNetwork stand-in) speak one JSON object a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Each client connection gets its own background thread that reads JSON lines and passes each one
/// to Handle while holding the shared lock. Handle, Enter and Leave change the room table and the
/// peers' rooms, actors and properties. Each change then goes out through SendOthers or SendAll.
/// PushLobby sends a fresh room list to the lobby peers of the same version.
/// </summary>
static class PhotonCloud
{
	class Peer
	{
		public StreamWriter writer;
		public string version;
		public string name = "";
		public JObject props = new JObject();
		public CloudRoom room;
		public int actor;
		public bool inLobby;

		public void Send(JObject message)
		{
			try
			{
				writer.WriteLine(message.ToString(Formatting.None));
			}
			catch (Exception)
			{
				// A peer that has gone is removed by its own reading thread.
			}
		}
	}

	class CloudRoom
	{
		public string name;
		public string version;
		public int maxPlayers;
		public bool open;
		public bool visible;
		public JObject props;
		public string[] lobbyKeys;
		public readonly List<Peer> players = new List<Peer>();
		public int nextActor = 1;
		public int master;
	}

	// One lock over all rooms and peers: every message is handled under it, in arrival order.
	static readonly object gate = new object();
	static readonly List<Peer> peers = new List<Peer>();
	static readonly Dictionary<string, CloudRoom> rooms = new Dictionary<string, CloudRoom>();

	static void Main(string[] args)
	{
		int port = 5055;
		string address = Environment.GetEnvironmentVariable("PHOTON_CLOUD");
		if (args.Length > 0) port = int.Parse(args[0]);
		else if (!string.IsNullOrEmpty(address) && address.Contains(":")) port = int.Parse(address.Substring(address.LastIndexOf(':') + 1));
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("Photon cloud stand-in listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		while (true)
		{
			TcpClient tcp = listener.AcceptTcpClient();
			new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient tcp)
	{
		var peer = new Peer();
		try
		{
			NetworkStream stream = tcp.GetStream();
			peer.writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
			var reader = new StreamReader(stream, new UTF8Encoding(false));
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JObject m = JObject.Parse(line);
				lock (gate) Handle(peer, m);
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("peer dropped: " + e.Message);
		}
		lock (gate)
		{
			Leave(peer);
			peers.Remove(peer);
		}
		tcp.Close();
	}

	static void Handle(Peer peer, JObject m)
	{
		CloudRoom room = peer.room;
		switch ((string)m["op"])
		{
		case "hello":
			peer.version = (string)m["version"];
			peer.name = (string)m["name"] ?? "";
			peer.inLobby = true;
			peers.Add(peer);
			peer.Send(new JObject { ["op"] = "welcome", ["rooms"] = RoomList(peer.version) });
			break;
		case "name":
			peer.name = (string)m["name"] ?? "";
			if (room != null) SendOthers(room, peer, new JObject { ["op"] = "name", ["id"] = peer.actor, ["name"] = peer.name });
			break;
		case "create":
			if (room != null) break;
			string created = (string)m["room"];
			if (rooms.ContainsKey(created))
			{
				peer.Send(new JObject { ["op"] = "createFailed", ["code"] = 32766, ["msg"] = "A room named '" + created + "' already exists" });
				break;
			}
			room = new CloudRoom
			{
				name = created,
				version = peer.version,
				maxPlayers = (int)m["maxPlayers"],
				open = (bool)m["open"],
				visible = (bool)m["visible"],
				props = (JObject)m["props"],
				lobbyKeys = m["lobbyKeys"].ToObject<string[]>(),
			};
			rooms[created] = room;
			Enter(peer, room, (JObject)m["player"], true);
			break;
		case "join":
			if (room != null) break;
			string wanted = (string)m["room"];
			CloudRoom found;
			string refusal = null;
			short code = 0;
			if (wanted == null || !rooms.TryGetValue(wanted, out found) || found.version != peer.version) { code = 32758; refusal = "No room named '" + wanted + "'"; found = null; }
			else if (!found.open) { code = 32764; refusal = "The room is closed"; }
			else if (found.maxPlayers > 0 && found.players.Count >= found.maxPlayers) { code = 32765; refusal = "The room is full"; }
			if (refusal != null) peer.Send(new JObject { ["op"] = "joinFailed", ["code"] = code, ["msg"] = refusal });
			else Enter(peer, found, (JObject)m["player"], false);
			break;
		case "props":
			if (room == null) break;
			Peer target = room.players.FirstOrDefault(p => p.actor == (int)m["id"]);
			if (target == null) break;
			foreach (JProperty p in ((JObject)m["props"]).Properties())
			{
				if (p.Value.Type == JTokenType.Null) target.props.Remove(p.Name);
				else target.props[p.Name] = p.Value;
			}
			SendAll(room, new JObject { ["op"] = "props", ["id"] = target.actor, ["props"] = m["props"] });
			break;
		// This only changes the room's size and its open and visible flags. Room custom properties
		// stay as they were at creation, whereas Photon also lets clients set them later.
		case "room":
			if (room == null) break;
			room.maxPlayers = (int)m["maxPlayers"];
			room.open = (bool)m["open"];
			room.visible = (bool)m["visible"];
			SendOthers(room, peer, new JObject { ["op"] = "room", ["maxPlayers"] = room.maxPlayers, ["open"] = room.open, ["visible"] = room.visible });
			PushLobby(room.version);
			break;
		case "event":
			// Events always go to the other players and are never cached. Photon's
			// RaiseEventOptions can instead target all players, the master client or chosen
			// actors, and can cache events for players who join later.
			if (room == null) break;
			SendOthers(room, peer, new JObject { ["op"] = "event", ["code"] = m["code"], ["content"] = m["content"], ["sender"] = peer.actor });
			break;
		case "rpc":
			if (room == null) break;
			m["sender"] = peer.actor;
			int to = (int)m["to"];
			if (to == 0) SendOthers(room, peer, m);
			else
			{
				Peer receiver = room.players.FirstOrDefault(p => p.actor == to);
				if (receiver != null) receiver.Send(m);
			}
			break;
		}
	}

	static void Enter(Peer peer, CloudRoom room, JObject playerProps, bool created)
	{
		peer.room = room;
		peer.inLobby = false;
		peer.actor = room.nextActor++;
		peer.props = playerProps ?? new JObject();
		room.players.Add(peer);
		if (room.master == 0) room.master = peer.actor;
		Console.WriteLine((created ? "created " : "joined ") + room.name + ": #" + peer.actor + " '" + peer.name + "'");
		SendOthers(room, peer, new JObject { ["op"] = "playerJoined", ["player"] = PlayerJson(peer) });
		peer.Send(new JObject
		{
			["op"] = "joined",
			["created"] = created,
			["actor"] = peer.actor,
			["room"] = new JObject
			{
				["name"] = room.name,
				["props"] = room.props,
				["maxPlayers"] = room.maxPlayers,
				["open"] = room.open,
				["visible"] = room.visible,
				["players"] = new JArray(room.players.Select(PlayerJson)),
			},
		});
		PushLobby(room.version);
	}

	static void Leave(Peer peer)
	{
		CloudRoom room = peer.room;
		if (room == null) return;
		peer.room = null;
		room.players.Remove(peer);
		Console.WriteLine("left " + room.name + ": #" + peer.actor);
		if (room.players.Count == 0)
		{
			rooms.Remove(room.name);
		}
		else
		{
			var left = new JObject { ["op"] = "playerLeft", ["id"] = peer.actor };
			if (room.master == peer.actor)
			{
				room.master = room.players[0].actor;
				left["newMaster"] = room.master;
			}
			SendAll(room, left);
		}
		PushLobby(room.version);
	}

	static JObject PlayerJson(Peer p)
	{
		return new JObject { ["id"] = p.actor, ["name"] = p.name, ["props"] = p.props };
	}

	/// <summary>The visible rooms of one game version, each with only the properties its creator named for the lobby.</summary>
	static JArray RoomList(string version)
	{
		return new JArray(rooms.Values.Where(r => r.visible && r.version == version).Select(r => new JObject
		{
			["name"] = r.name,
			["props"] = new JObject(r.props.Properties().Where(p => r.lobbyKeys.Contains(p.Name)).Select(p => new JProperty(p.Name, p.Value))),
			["players"] = r.players.Count,
			["maxPlayers"] = r.maxPlayers,
			["open"] = r.open,
		}));
	}

	static void PushLobby(string version)
	{
		JArray list = null;
		foreach (Peer p in peers.Where(p => p.inLobby && p.version == version))
		{
			if (list == null) list = RoomList(version);
			p.Send(new JObject { ["op"] = "lobby", ["rooms"] = list });
		}
	}

	static void SendOthers(CloudRoom room, Peer sender, JObject message)
	{
		foreach (Peer p in room.players)
			if (p != sender) p.Send(message);
	}

	static void SendAll(CloudRoom room, JObject message)
	{
		foreach (Peer p in room.players) p.Send(message);
	}
}
