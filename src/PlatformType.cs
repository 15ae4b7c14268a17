/// <summary>
/// Platform kinds numbered 0 to 2: ios, android and pc.
/// </summary>
public enum PlatformType
{
	ios,
	android,
	pc
}
