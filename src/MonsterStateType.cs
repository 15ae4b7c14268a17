/// <summary>
/// Enemy states that count as no longer alive, in EnemyState's numbering (the turn managers test
/// the same 6, 7 and 8).
/// </summary>
public static class MonsterStateType
{
	public const int Damage				= EnemyState.DeadReady;
	public const int Dying				= EnemyState.Dead;
	public const int StandbyDestroyed	= EnemyState.DeadWait;
}
