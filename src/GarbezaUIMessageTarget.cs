/// <summary>
/// Message targets numbered 0 to 2: NONE, MAINSCENE and UI.
/// </summary>
public enum GarbezaUIMessageTarget
{
	NONE,
	MAINSCENE,
	UI
}
