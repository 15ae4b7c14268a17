/// <summary>
/// Side of an intersection, numbered 0 to 3: Up, Bottom, Left, Right.
/// </summary>
public enum IntersectionDirection
{
	Up,
	Bottom,
	Left,
	Right
}
