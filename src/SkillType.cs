/// <summary>
/// Values run from 1 to 13; 0 is not defined.
/// </summary>
public enum SkillType : int
{
	Refract	= 1,		//反射
	Pierce	= 2,		//貫通
	Lock	= 3,		//ロック付き
	LaserSingle= 4,		//レーザー単発
	LaserCross= 5,		//レーザー十字
	AttackUp = 6,		//攻撃UP
	SpeedUp = 7,		//移動速度UP
	Shield = 8,			//シールド
	Heal = 9,			//回復
	FriendMove = 10,	//味方キャラを一体移動させられる
	EnemyDelay = 11,	//敵が襲ってくるまでの時間が延びる
	AntiWarp = 12,		//ワープガード
	AdditionalAttack = 13,	//追加攻撃
}
