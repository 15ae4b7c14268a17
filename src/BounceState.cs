/// <summary>
/// Bounce states numbered 0 to 4: None, then Upper, Bottom, Left, Right.
/// </summary>
public enum BounceState
{
	None,
	Upper,
	Bottom,
	Left,
	Right
}
