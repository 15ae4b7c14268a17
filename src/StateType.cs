/// <summary>
/// Player states as PlayerControllerBase names them, in CharacterState's numbering, which the
/// player controllers' switches and the status classes use.
/// </summary>
public static class StateType
{
	public const int ReadytoME		= CharacterState.Begin;				// 滑走開始へ
	public const int Shot			= CharacterState.Idle;				// 溜め待ち
	public const int ReadytoShot	= CharacterState.Pull;				// 溜め
	public const int Avoid			= CharacterState.Move;				// 発射後の移動
	public const int Affected		= CharacterState.FriendlyFireReady;	// 味方に弾かれた
	public const int Thrust			= CharacterState.FriendlyFire;
	public const int Fixation		= CharacterState.FriendlyFireTurnReady;
	public const int BondsWait		= CharacterState.FriendlyFireTurn;
	public const int AffectedMove	= CharacterState.FriendlyFireMove;
	public const int Idle			= CharacterState.WaitTurn;			// 行動済み・待機
	public const int Damage			= CharacterState.Damage;
	public const int Special		= CharacterState.Special;
	public const int SpecialMove	= CharacterState.SpecialMove;
	public const int Mount			= CharacterState.SpecialAttack;
	public const int Win			= CharacterState.Win;
	public const int Lose			= CharacterState.LoseReady;
	public const int Hit			= CharacterState.Menchi;
	public const int HitBackReady	= CharacterState.HitBackReady;
	public const int LockSpecial	= CharacterState.SpecialAttackLock;
	public const int HitStop		= CharacterState.WaitFrame;
	public const int Bonds			= CharacterState.BondsAction;
}
