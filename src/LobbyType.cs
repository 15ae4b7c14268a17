/// <summary>
/// Byte-sized lobby kinds: Default 0 and SqlLobby 2; no member has 1.
/// </summary>
public enum LobbyType : byte
{
	Default,
	SqlLobby=2
}
