/// <summary>
/// Server kinds numbered 0 to 2: MasterServer, GameServer and NameServer.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
