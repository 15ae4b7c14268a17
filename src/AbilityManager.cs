/// <summary>
/// Ability ids that the bounce checks of a player look for: 2 keeps gravity barriers off, 151
/// blocks warps.
/// </summary>
public static class AbilityManager
{
	public const int CONST_ABILITY_GRAVITY_DISABLE	= (int)AbilityId.INVALID_GRAVITY_BARRIER;	// 重力無効化 (2)
	public const int CONST_ABILITY_WARP_DISABLE		= 151;										// ワープ無効化
}
