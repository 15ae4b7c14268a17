/// <summary>
/// Bit flags: SS_NONE is 0, each attribute is its own bit, and POSITION, ROTATION, SCALE and
/// SS_ALL join them, as the tracer tests each with (updateTarget & attr) == attr.
/// </summary>
public enum SSAnimTraceAttr : int
{
	SS_NONE		= 0,
	SS_POS_X	= 1,
	SS_POS_Y	= 2,
	SS_ROT		= 4,
	SS_SCALE_X	= 8,
	SS_SCALE_Y	= 16,
	SS_TRANS	= 32,
	POSITION	= SS_POS_X | SS_POS_Y,
	ROTATION	= SS_ROT,
	SCALE		= SS_SCALE_X | SS_SCALE_Y,
	SS_ALL		= POSITION | ROTATION | SCALE | SS_TRANS,
}
