/// <summary>
/// SS_NONE is 0, and the attributes run from 1 to 6.
/// </summary>
public enum SSAnimTraceAttr : int
{
	SS_NONE		= 0,
	SS_POS_X	= 1,
	SS_POS_Y	= 2,
	SS_ROT		= 3,
	SS_SCALE_X	= 4,
	SS_SCALE_Y	= 5,
	SS_TRANS	= 6,
}
