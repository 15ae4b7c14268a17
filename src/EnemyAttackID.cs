/// <summary>
/// none is 0; WarpPoint 4 is the warp point placing attack.
/// </summary>
public enum EnemyAttackID : int
{
	none		= 0,	//何も攻撃しない
	Attack		= 1,	//敵の通常攻撃
	Explode		= 2,	//敵の自爆
	DamageWall	= 3,	//ダメージウォール
	WarpPoint	= 4,	//ワープポイントの設置
}
