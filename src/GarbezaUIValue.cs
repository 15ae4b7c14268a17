/// <summary>
/// Value kinds: NONE, then int, bool, string and object lists.
/// </summary>
public enum GarbezaUIValue
{
	NONE,
	INT_LIST,
	BOOL_LIST,
	STRING_LIST,
	OBJECT_LIST
}
