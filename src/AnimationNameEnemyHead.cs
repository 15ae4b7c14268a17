/// <summary>
/// Passed to GetHeadAnimationName; the values mirror AnimationNameEnemyBody.
/// </summary>
public enum AnimationNameEnemyHead : int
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
}
