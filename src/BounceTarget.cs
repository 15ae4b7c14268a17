/// <summary>
/// What a bounce struck: Stage, value 0, or Enemy, value 1.
/// </summary>
public enum BounceTarget
{
	Stage,
	Enemy
}
