/// <summary>
/// Values start at 1, so no member maps to 0.
/// </summary>
public enum AttackStyle : int
{
	Power	= 1,	/// 攻撃
	Speed	= 2,	/// スピード
	Balance	= 3		/// バランス
}
