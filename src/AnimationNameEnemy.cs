/// <summary>
/// Same values as the enemy body and head enums, plus ThrowWarp at 11.
/// </summary>
public enum AnimationNameEnemy : int
{
	Idle		= 0,		//待機
	Run			= 1,		//走る
	Attack4		= 2,		//攻撃１
	Damage		= 3,		//ダメージ
	Dead		= 4,		//死亡
	Reversal	= 5,		//逆転する
	BossIdle	= 6,		//ボス待機
	Anger		= 7,		//怒る
	Explosion	= 8,		//爆発
	Menchi		= 9,		//目押し
	Throw		= 10,		//敵がキャラを投げる
	ThrowWarp	= 11,		//敵がワープでキャラを投げる
}
