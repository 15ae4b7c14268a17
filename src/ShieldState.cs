/// <summary>
/// Shield states 0 to 6: None, Idle, show-in and show-out steps, Shake.
/// </summary>
public enum ShieldState : int
{
	None		= 0,
	Idle		= 1,
	ShowInMove	= 2,
	ShowInEnd	= 3,
	ShowOutMove	= 4,
	ShowOutEnd	= 5,
	Shake		= 6
}
