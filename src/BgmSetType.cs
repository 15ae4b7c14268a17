/// <summary>
/// Columns of DebugManager.BgmSet, the tracks of the sound test.
/// </summary>
public static class BgmSetType
{
	public const int BattleMain = 0;
}
