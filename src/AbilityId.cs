/// <summary>
/// アビリティのマスターID (abilityparam の id)。0 はアビリティ無し
/// </summary>
public enum AbilityId : int
{
	ABILITY_ZERO				= 0,
	DamageBarrier				= 1,	// ダメージウォール無効
	AntiGravityBarrier			= 2,	// 重力バリア無効
	INVALID_GRAVITY_BARRIER		= 2,	// マルチ側の呼び名
	ANTI_WARP					= 3,	// ワープから脱出
	BATTLE_PINCHIDE_BERSERKER	= 4,
}
