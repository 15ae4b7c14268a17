/// <summary>
/// Evolution levels numbered one to five; no member has value zero.
/// </summary>
public enum EvolveLevel : int
{
	Level1			= 1,
	Level2			= 2,
	Level3			= 3,
	Level4			= 4,
	Level5			= 5
}
