// Stand-in for Photon Unity Networking: RoomInfo (a room as the lobby's list shows it) and Room (the room this client is in).
using ExitGames.Client.Photon;

public class RoomInfo
{
	protected int maxPlayersValue;
	protected bool visibleValue = true;
	protected int listedPlayerCount;

	public string name { get; internal set; }
	/// <summary>In the lobby's list only the keys the creator named for the lobby; inside the room, all of them.</summary>
	public Hashtable customProperties { get; internal set; }
	public int playerCount { get { return listedPlayerCount; } }
	public int maxPlayers { get { return maxPlayersValue; } }
	public bool visible { get { return visibleValue; } }
	public bool open { get; internal set; }

	internal RoomInfo(string name, Hashtable properties, int playerCount, int maxPlayers, bool open, bool visible)
	{
		this.name = name;
		customProperties = properties ?? new Hashtable();
		listedPlayerCount = playerCount;
		maxPlayersValue = maxPlayers;
		this.open = open;
		visibleValue = visible;
	}
}

public class Room : RoomInfo
{
	internal Room(string name, Hashtable properties, int maxPlayers, bool open, bool visible)
		: base(name, properties, 0, maxPlayers, open, visible)
	{
	}

	public new int playerCount { get { return PhotonNetwork.playerList.Length; } }

	/// <summary>Setting it tells the cloud, which then lets no more players than this join (0 for no limit).</summary>
	public new int maxPlayers
	{
		get { return maxPlayersValue; }
		set
		{
			maxPlayersValue = value;
			PhotonNetwork.SendRoomSettings(this);
		}
	}

	/// <summary>Setting it to false takes the room out of the lobby's list; players who know the name can still join.</summary>
	public new bool visible
	{
		get { return visibleValue; }
		set
		{
			visibleValue = value;
			PhotonNetwork.SendRoomSettings(this);
		}
	}

	internal void Apply(int maxPlayers, bool open, bool visible)
	{
		maxPlayersValue = maxPlayers;
		this.open = open;
		visibleValue = visible;
	}
}
