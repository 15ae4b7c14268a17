/// <summary>
/// Enemy states as MultiMonsterController names them, in MultiEnemyState's numbering that
/// MultiMonsterStatus checks. A COMMIT_ or BEHAVIOR_ state starts an action (its Ready code) and
/// the state it moves to is the action itself; states with no counterpart take codes from 100 on.
/// </summary>
public static class MONSTER_STATUS
{
	public const int BEGIN					= MultiEnemyState.Begin;
	public const int IDLE					= MultiEnemyState.Idle;
	/// <summary>
	/// DAMAGE is the Ready code and DAMAGE_WAIT the action itself, so a _WAIT suffix here does not
	/// match MultiEnemyState's own names.
	/// </summary>
	public const int DAMAGE					= MultiEnemyState.DamageReady;
	public const int DAMAGE_WAIT			= MultiEnemyState.Damage;
	public const int COMMIT_DEAD			= MultiEnemyState.DeadReady;
	public const int DEAD					= MultiEnemyState.Dead;
	public const int DEAD_WAIT				= MultiEnemyState.DeadWait;
	/// <summary>
	/// The plain TARGETING name is the waiting state, while the name with _WITH_FRAME is
	/// MultiEnemyState's Targeting.
	/// </summary>
	public const int TARGETING_WITH_FRAME	= MultiEnemyState.Targeting;
	public const int TARGETING				= MultiEnemyState.WaitTargeting;
	public const int COMMIT_EXPLOSION		= MultiEnemyState.ExplosionReady;
	public const int EXPLOSION				= MultiEnemyState.Explosion;
	public const int MENCHI					= MultiEnemyState.Menchi;
	public const int ATTACK					= MultiEnemyState.Move;				// 攻撃移動
	/// <summary>
	/// DEMON and BOUND are the ready and active halves of MultiEnemyState's turn.
	/// </summary>
	public const int DEMON					= MultiEnemyState.TurnReady;
	public const int BOUND					= MultiEnemyState.Turn;
	public const int BOSS_RUN				= MultiEnemyState.Run;				// 退場
	/// <summary>
	/// The run-off wait maps to Reversal and not to a Run-named code.
	/// </summary>
	public const int BOSS_RUN_WAIT			= MultiEnemyState.Reversal;
	public const int BEHAVIOR_ANGER			= MultiEnemyState.AngerReady;
	public const int ANGER_WAIT				= MultiEnemyState.Anger;
	/// <summary>
	/// The three aerial damage stages, up, down and landing, map to AerialDamageUp,
	/// AerialDamageDown and AerialDamageShake in that order.
	/// </summary>
	public const int BUNBUN_UP				= MultiEnemyState.AerialDamageUp;
	public const int BUNBUN_DOWN			= MultiEnemyState.AerialDamageDown;
	public const int BUNBUN_LAND			= MultiEnemyState.AerialDamageShake;
	public const int COMMIT_THRUST			= MultiEnemyState.ThrustReady;
	/// <summary>
	/// Thrust runs as ThrustReady, then ThrustTurnReady, ThrustTurn and ThrustMove, which are named
	/// COMMIT_THRUST, THRUST_WAIT, TURN and THRUST here.
	/// </summary>
	public const int THRUST_WAIT			= MultiEnemyState.ThrustTurnReady;
	public const int TURN					= MultiEnemyState.ThrustTurn;
	public const int THRUST					= MultiEnemyState.ThrustMove;
	public const int THROW					= MultiEnemyState.ThrowStart;
	/// <summary>
	/// UNKNOWN is MultiEnemyState.None.
	/// </summary>
	public const int UNKNOWN				= MultiEnemyState.None;
	public const int TEST_WAIT_COMMIT_DEAD	= MultiEnemyState.WaitCommitDead;
	/// <summary>
	/// The codes from here on run 100 to 113 without gaps, so a new state takes 114.
	/// </summary>
	public const int BOUND_WAIT				= 100;
	public const int REST					= 101;
	public const int BOSS_WAIT				= 102;
	public const int THRUST_COUNTER			= 103;
	public const int THRUST_COUNTER_WAIT	= 104;
	public const int THRUST_COUNTER_END		= 105;
	public const int THRUST_REBOUND_RUN		= 106;
	public const int THRUST_REBOUND_RUN_END	= 107;
	public const int COMMIT_BEHAVIOR_DEAD	= 108;
	public const int BEHAVIOR_DEAD			= 109;
	public const int OHENRO					= 110;
	public const int OHENRO_DEAD_WAIT		= 111;
	public const int OHENRO_DEAD_SEND		= 112;
	public const int OHENRO_DEAD_WAIT_IDLE	= 113;
}
