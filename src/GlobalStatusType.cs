/// <summary>
/// None is 0; every other value is an effect.
/// </summary>
public enum GlobalStatusType : int
{
	None			= 0,		//効果無し
	AttackUp		= 1,		//味方全員の攻撃UP
	SpeedUp			= 2,		//味方全員の移動速度UP
	Shield			= 3,		//受けるダメージを減らす、フィールド上に複数枚ある場合は枚数分無効化
	EnemyDelay		= 4,		//敵が襲ってくるまでの時間を減らす
	HpUp			= 5,		//味方全員のHP回復
	AdditionalAttack= 6			//追加攻撃
}
