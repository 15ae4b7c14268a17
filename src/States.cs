/// <summary>
/// Player states as NetworkMultiPlayerController names them, in CharacterState's numbering.
/// </summary>
public static class States
{
	public const int Race			= CharacterState.StartRun;				// 滑走中
	public const int PullReady		= CharacterState.Pull;					// 溜め
	public const int Attack			= CharacterState.Move;					// レース攻撃
	public const int RaceReflect	= CharacterState.FriendlyFire;			// 反射滑走/衝突待ち
	public const int Reflect		= CharacterState.FriendlyFireTurnReady;	// 反射
	public const int Slider			= CharacterState.FriendlyFireMove;		// 反射滑走
	public const int SliderRace		= CharacterState.FriendlyFireMove;
	public const int Idle			= CharacterState.WaitTurn;				// 行動済み・待機
	public const int Damaged		= CharacterState.Damage;				// ダメージ演出
	public const int SubAttackInit	= CharacterState.ItemUse;				// 追加攻撃処理開始ウェイト
	public const int TankaPart		= CharacterState.SpecialReady;			// 短冊を読む
	public const int SpAttackInit	= CharacterState.SpecialMove;
	public const int Lose			= CharacterState.Lose;
	public const int Hitback		= CharacterState.HitBack;				// ぶっ飛び
	public const int SpSubAttack	= CharacterState.SpecialAttackLockWait;
}
