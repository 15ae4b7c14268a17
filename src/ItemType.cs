/// <summary>
/// Item kinds numbered from zero: HpUp 0 through TimeReduction 4.
/// </summary>
public enum ItemType : int
{
	HpUp			= 0,
	SpeedUp			= 1,
	AttackUp		= 2,
	ShowRay			= 3,
	TimeReduction	= 4
}
