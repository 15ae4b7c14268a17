/// <summary>
/// Values run in order from Idle 0 to Finish 6.
/// </summary>
public enum EnemyAttackState : int
{
	Idle			= 0,	//敵が特別な攻撃をしていない
	Begin			= 1,	//敵の攻撃開始演出
	ShowTelop		= 2,	//敵の攻撃テロッブ表示演出
	AttackReady		= 3,	//攻撃前の演出
	Attack			= 4,	//攻撃中
	FinishReady		= 5,	//攻撃終了前の演出
	Finish			= 6		//攻撃終了
}
