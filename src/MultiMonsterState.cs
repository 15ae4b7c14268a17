/// <summary>
/// Enemy states as NetworkMultiMonsterController names them, in MultiEnemyState's numbering that
/// MultiMonsterStatus checks. States with no counterpart there take codes from 100 on.
/// </summary>
public static class MultiMonsterState
{
	/// <summary>
	/// Each name is an alias for a MultiEnemyState value, so a MultiMonsterState constant compares
	/// directly with a state held in MultiEnemyState numbering, with no conversion.
	/// </summary>
	public const int Stop					= MultiEnemyState.Begin;
	public const int Idle					= MultiEnemyState.Idle;
	/// <summary>
	/// Names are shifted against MultiEnemyState: Damage here is DamageReady there, and
	/// MultiEnemyState.Damage is WaitDamageEnd here, so mixing the two sets of names picks the
	/// wrong state.
	/// </summary>
	public const int Damage					= MultiEnemyState.DamageReady;
	public const int WaitDamageEnd			= MultiEnemyState.Damage;
	/// <summary>
	/// CommitDead, Dead and WaitDead pair with MultiEnemyState's DeadReady, Dead and DeadWait.
	/// </summary>
	public const int CommitDead				= MultiEnemyState.DeadReady;
	public const int Dead					= MultiEnemyState.Dead;
	public const int WaitDead				= MultiEnemyState.DeadWait;
	public const int Wait					= MultiEnemyState.Targeting;
	public const int Overlooking			= MultiEnemyState.WaitTargeting;
	public const int StartExplosion			= MultiEnemyState.ExplosionReady;
	public const int WaitExplosion			= MultiEnemyState.Explosion;
	public const int StartMenchi			= MultiEnemyState.Menchi;
	public const int Horming				= MultiEnemyState.Move;				// 攻撃移動
	public const int InitBound				= MultiEnemyState.TurnReady;
	public const int Bound					= MultiEnemyState.Turn;
	public const int DownForce				= MultiEnemyState.FriendlyFireReady;
	public const int Moving					= MultiEnemyState.FriendlyFire;
	public const int InitOverMove			= MultiEnemyState.FriendlyFireTurnReady;
	public const int OverMove				= MultiEnemyState.FriendlyFireMove;
	public const int EndForceRun			= MultiEnemyState.Run;				// 退場
	public const int JumpEnd				= MultiEnemyState.Reversal;
	public const int StartAnger				= MultiEnemyState.AngerReady;
	public const int WaitAnger				= MultiEnemyState.Anger;
	public const int ReadyBound				= MultiEnemyState.HitBackReady;
	public const int AerialMoving			= MultiEnemyState.AerialDamageUp;
	public const int Wave					= MultiEnemyState.AerialDamageShake;
	public const int InitThrust				= MultiEnemyState.ThrustReady;
	public const int Thrusting				= MultiEnemyState.Thrust;
	public const int ReadyThrust			= MultiEnemyState.ThrustTurnReady;
	public const int PreThrust				= MultiEnemyState.ThrustTurn;
	public const int StartThrust			= MultiEnemyState.ThrustMove;
	public const int EndThrust				= MultiEnemyState.ThrustShake;
	public const int WaitThrowDamage		= MultiEnemyState.ThrowStart;
	public const int WaitThrowDamageEnd		= MultiEnemyState.ThrowWait;
	public const int WaitPrepareRide		= MultiEnemyState.MountWait;
	public const int WaitRide				= MultiEnemyState.MountDamage;
	public const int NoOperation			= MultiEnemyState.None;
	/// <summary>
	/// NoCharge and PreDead take WaitCommitDead and ForceDead, not the dead values above, so a
	/// check for Dead does not catch them.
	/// </summary>
	public const int NoCharge				= MultiEnemyState.WaitCommitDead;
	public const int PreDead				= MultiEnemyState.ForceDead;
	/// <summary>
	/// Recover through NotReceiveDamageAfter are plain numbers with no MultiEnemyState name, so a
	/// switch written over MultiEnemyState's members has no case for them.
	/// </summary>
	public const int Recover				= 100;
	public const int UnderCreate			= 101;
	public const int NotReceiveDamage		= 102;
	public const int NotReceiveDamageAfter	= 103;
}
