/// <summary>
/// Log levels numbered 0 to 2: ErrorsOnly, Informational and Full.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
