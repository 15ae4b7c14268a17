/// <summary>
/// Enemy states as MonsterController names them, in SingleEnemyState's numbering that
/// SingleMonsterStatus checks. A state X that starts an action is X's Ready code and WaitX is X;
/// states with no counterpart there take codes from 100 on.
/// </summary>
public static class StateName
{
	/// <summary>
	/// As const fields these are copied into the code that uses them at compile time; callers in
	/// another assembly keep an old value until rebuilt.
	/// </summary>
	public const int Common						= SingleEnemyState.Begin;
	public const int Idle						= SingleEnemyState.Idle;
	public const int Damage						= SingleEnemyState.DamageReady;
	public const int WaitDamage					= SingleEnemyState.Damage;
	public const int Attack						= SingleEnemyState.AttackReady;
	/// <summary>
	/// Attack's plain code goes to ChangePlayerAttack; there is no WaitAttack.
	/// </summary>
	public const int ChangePlayerAttack			= SingleEnemyState.Attack;
	public const int Dead						= SingleEnemyState.DeadReady;
	public const int WaitDead					= SingleEnemyState.Dead;
	/// <summary>
	/// Scared breaks the pairing: it takes DeadWait's code, so a check for DeadWait also picks out
	/// Scared.
	/// </summary>
	public const int Scared						= SingleEnemyState.DeadWait;
	public const int Target						= SingleEnemyState.Targeting;
	public const int WaitTarget					= SingleEnemyState.WaitTargeting;
	public const int Explosion					= SingleEnemyState.ExplosionReady;
	public const int WaitExplosion				= SingleEnemyState.Explosion;
	public const int KonMenchi					= SingleEnemyState.Menchi;
	public const int InRange					= SingleEnemyState.Move;				// 攻撃移動
	public const int WaitChangePlayer			= SingleEnemyState.FriendlyFireReady;
	public const int ChangePlayer				= SingleEnemyState.FriendlyFire;
	public const int WaitChangeRandomSelect		= SingleEnemyState.FriendlyFireTurnReady;
	public const int OutRange					= SingleEnemyState.FriendlyFireMove;
	public const int Reset						= SingleEnemyState.Run;					// 退場
	public const int WaitToonReset				= SingleEnemyState.Reversal;
	public const int Anger						= SingleEnemyState.AngerReady;
	public const int WaitAnger					= SingleEnemyState.Anger;
	public const int AerialUp					= SingleEnemyState.AerialDamageUp;
	public const int AerialDown					= SingleEnemyState.AerialDamageDown;
	public const int AerialIdle					= SingleEnemyState.AerialDamageShake;
	/// <summary>
	/// These four take the Thrust codes in the order Ready, TurnReady, Move, Shake, whatever their
	/// names say.
	/// </summary>
	public const int MonsterDamage				= SingleEnemyState.ThrustReady;
	public const int WaitStop					= SingleEnemyState.ThrustTurnReady;
	public const int Thrust						= SingleEnemyState.ThrustMove;
	public const int Spin						= SingleEnemyState.ThrustShake;
	/// <summary>
	/// From here to Interval_ForServer the names do not follow SingleEnemyState's; each takes the
	/// code written beside it, two to a pair of Throw, Tutorial and WarpThrow codes.
	/// </summary>
	public const int WaitActionResult			= SingleEnemyState.ThrowStart;
	public const int Interval					= SingleEnemyState.ThrowWait;
	public const int StandbyTutorialBossDrop	= SingleEnemyState.WaitTutorial;
	public const int WaitGetReward				= SingleEnemyState.TutorialEnd;
	public const int WaitTargetingResult		= SingleEnemyState.WarpThrow;
	public const int Interval_ForServer			= SingleEnemyState.WarpThrowWait;
	/// <summary>
	/// The codes from 100 run one apart with no gaps; a new state here takes the next free code and
	/// must not equal any SingleEnemyState code, or it could not be told from that state.
	/// </summary>
	public const int WaitReset					= 100;
	public const int GoodBye					= 101;
	public const int BossDead					= 102;
	public const int WaitBossDead				= 103;
	public const int ShellBossDead				= 104;
	public const int Standby					= 105;
	public const int Common_ForServer			= 106;
}
