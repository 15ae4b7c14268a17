// Stand-in for Photon Unity Networking: the small types of the client (RPC targets, message info, stream, authentication, room and event options). The [RPC] attribute is the engine's (UnityEngine.RPC).
using System;
using ExitGames.Client.Photon;

public enum PhotonTargets
{
	All,
	Others
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	internal PhotonMessageInfo(PhotonPlayer sender)
	{
		this.sender = sender;
	}
}

/// <summary>What IPunObservable writes and reads; nothing in the game observes a view, so it carries nothing.</summary>
public class PhotonStream
{
}

/// <summary>Kept for the connection; the cloud stand-in has no authentication service, so it checks nothing.</summary>
public class AuthenticationValues
{
	public string AuthParameters { get; private set; }

	public void SetAuthParameters(string user, string token)
	{
		AuthParameters = "username=" + Uri.EscapeDataString(user ?? "") + "&token=" + Uri.EscapeDataString(token ?? "");
	}
}

public class RoomOptions
{
	public int maxPlayers;
	public bool isOpen = true;
	public bool isVisible = true;
	/// <summary>Only decides what happens to buffered events, and the game buffers none.</summary>
	public bool cleanupCacheOnLeave = true;
	public Hashtable customRoomProperties;
	/// <summary>The keys of customRoomProperties that the lobby's room list carries; the others are seen only inside the room.</summary>
	public string[] customRoomPropertiesForLobby;
}

/// <summary>A named lobby; null means the default lobby, the only one the cloud stand-in keeps.</summary>
public class TypedLobby
{
}

/// <summary>Default sends an event to the other players of the room, not back to the sender.</summary>
public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}
