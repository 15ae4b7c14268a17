/// <summary>
/// Byte-sized authentication kinds: Custom 0, Steam 1, Facebook 2, None 255.
/// </summary>
public enum CustomAuthenticationType : byte
{
	Custom,
	Steam,
	Facebook,
	None=byte.MaxValue
}
