/// <summary>
/// Same names and values as AnimationNamePlayer and AnimationNamePlayerHead.
/// </summary>
public enum AnimationNamePlayerBody : int
{
	Idle		= 0,		//待機
	Run			= 1,		//走る
	Attack1		= 2,		//攻撃１
	Damage		= 3,		//ダメージ
	Dead		= 4,		//死亡
	Pull		= 5,		//引く
	Special		= 6,		//必殺技
	Win			= 7,		//勝つ
	WinIdle		= 8,		//勝利待機
	Lose		= 9,		//負ける
	LoseIdle	= 10,		//負け待機
	Menchi		= 11,		//目押し
	Reversal	= 12,		//逆転する
	Bonds		= 13,		//絆演出
}
