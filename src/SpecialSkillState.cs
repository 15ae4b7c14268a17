/// <summary>
/// Values run from Idle 0 to HitBack 7.
/// </summary>
public enum SpecialSkillState : int
{
	Idle			= 0,	//敵が特別な攻撃をしていない
	ShowName		= 1,	//特殊攻撃名表示(表示演出中)
	ShowNameWait	= 2,	//特殊攻撃名表示上部停止
	Cutin			= 3,	//特殊攻撃カットイン表示(表示演出中)
	CutinWait		= 4,	//特殊攻撃カットイン表示上部停止
	End				= 5,	//特殊攻撃演出終了
	HitBackReady	= 6,	//キャラ吹き飛ばし開始連出
	HitBack			= 7		//キャラ吹き飛ばし
}
