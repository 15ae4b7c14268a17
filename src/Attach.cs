/// <summary>
/// Enum with a single member, none, whose value is zero.
/// </summary>
public enum Attach : int
{
	none        = 0,
}
