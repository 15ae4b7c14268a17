/// <summary>
/// Sub-item kind: either a Clip, value 0, or an Item, value 1.
/// </summary>
public enum AudioSubItemType : int
{
	Clip					= 0,
	Item					= 1
}
