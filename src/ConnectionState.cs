/// <summary>
/// Connection lifecycle states numbered 0 to 4, starting from Disconnected.
/// </summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
