/// <summary>
/// Attribute ids: none is 0, five colors 1 to 5, Max 6 follows them.
/// </summary>
public enum AttributeId : int
{
	none		= 0,
	red			= 1,
	blue		= 2,
	green		= 3,
	yellow		= 4,
	purple		= 5,
	Max			= 6
}
