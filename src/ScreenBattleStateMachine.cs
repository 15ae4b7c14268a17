/*
 * Holds the small state holders used across a battle. Stage, turn, tanka, camera, menchi, bounce,
 * shield, special-skill and multiplayer-turn status each wrap one enum value with a starting
 * value, a getter and a setter. Player and monster status store plain int codes taken from the
 * constant classes CharacterState and EnemyState and their single and multi subclasses. Those
 * classes number their added codes so that no two states share a value. The status classes answer
 * questions such as whether damage, thrust or stopping applies by checking membership in fixed
 * sets of codes. GlobalStatus counts down a typed effect's remaining turns. No ChangeStatus method
 * checks transitions; any value is accepted.
 */
using UnityEngine;

#region STAGE

/// <summary>
/// Starts at StageState.Begin.
/// </summary>
public class StageStatus
{
    private StageState state;

    public StageStatus()
    {
        state = StageState.Begin;
    }

    public StageState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(StageState state)
    {
        this.state = state;
    }
}
#endregion

#region TURN

public class TurnStatus
{
    private TurnState state;

    public TurnStatus()
    {
        state = TurnState.Begin;
    }

    public TurnState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(TurnState state)
    {
        this.state = state;
    }
}
#endregion

#region TANKA

/// <summary>
/// Starts at TankaState.Idle rather than a Begin value.
/// </summary>
public class TankaStatus
{
	private TankaState state;


	public TankaStatus()
	{
		state = TankaState.Idle;
	}

	public TankaState GetCurrentStatus()
	{
		return state;
	}

	public void ChangeStatus(TankaState state)
	{
		this.state = state;
	}
}
#endregion

#region CAMERA

public class CameraStatus
{
    /// <summary>
    /// This field is public, so callers can write it directly as well as through ChangeStatus. It
    /// starts at WaitInit.
    /// </summary>
    public CameraState state;

    public CameraStatus()
    {
        state = CameraState.WaitInit;
    }

    public CameraState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(CameraState state)
    {
        this.state = state;
    }
}
#endregion

#region PLAYER

/// <summary>
/// Shared player state codes 0 to 41. Subclasses inherit them, so SinglePlayerState.Move and
/// CharacterState.Move are the same value. Added codes must start above 41 to stay distinct.
/// </summary>
public abstract class CharacterState
{
    public const int Begin = 0;
    public const int StartRun = 1;
    public const int Run = 2;
    public const int Idle = 3;
    public const int Pull = 4;
    public const int MoveReady = 5;
    public const int Move = 6;
    public const int TurnReady = 7;
    public const int Turn = 8;
    public const int AttackReady = 9;
    public const int Attack = 10;
    public const int FriendlyFireReady = 11;
    public const int FriendlyFire = 12;
    public const int FriendlyFireTurnReady = 13;
    public const int FriendlyFireTurn = 14;
    public const int FriendlyFireMove = 15;
    public const int RangeOutReady = 16;
    public const int RangeOut = 17;
    public const int WaitTurn = 18;
    public const int DamageReady = 19;
    public const int Damage = 20;
    public const int ItemUseReady = 21;
    public const int ItemUse = 22;
    public const int SpecialReady = 23;
    public const int Special = 24;
    public const int SpecialTurnReady = 25;
    public const int SpecialTurn = 26;
    public const int SpecialMoveReady = 27;
    public const int SpecialMove = 28;
    public const int SpecialAttackReady = 29;
    public const int SpecialAttack = 30;
    public const int Win = 31;
    public const int LoseReady = 32;
    public const int Lose = 33;
    public const int Menchi = 34;
    public const int HitBackReady = 35;
    public const int HitBack = 36;
    public const int Reversal = 37;
    public const int SpecialAttackLock = 38;
    public const int SpecialAttackLockWait = 39;
    public const int WaitFrame = 40;
    public const int BondsAction = 41;

}

public class SinglePlayerState : CharacterState
{
    /// <summary>
    /// 42 is the first code after the shared range, used only in single player.
    /// </summary>
    public const int WaitTutorial = 42;
}
/// <summary>
/// Multiplayer uses only the shared codes.
/// </summary>
public class MultiPlayerState : CharacterState { }
#endregion

#region ENEMY

public class EnemyAttackStatus
{
    private EnemyAttackState state;

    public EnemyAttackStatus()
    {
        state = EnemyAttackState.Idle;
    }

    public EnemyAttackState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(EnemyAttackState state)
    {
        this.state = state;
    }
}

/// <summary>
/// Shared enemy codes run 0 to 42, then skip to 49. The gap 43 to 48 is filled by the single and
/// multi subclasses.
/// </summary>
public abstract class EnemyState
{
    public const int Begin = 0;
    public const int Idle = 1;
    public const int DamageReady = 2;
    public const int Damage = 3;
    public const int AttackReady = 4;
    public const int Attack = 5;
    public const int DeadReady = 6;
    public const int Dead = 7;
    public const int DeadWait = 8;
    public const int Targeting = 9;
    public const int WaitTargeting = 10;
    public const int ExplosionReady = 11;
    public const int Explosion = 12;
    public const int Menchi = 13;
    public const int MoveReady = 14;
    public const int Move = 15;
    public const int TurnReady = 16;
    public const int Turn = 17;
    public const int FriendlyFireReady = 18;
    public const int FriendlyFire = 19;
    public const int FriendlyFireTurnReady = 20;
    public const int FriendlyFireTurn = 21;
    public const int FriendlyFireMove = 22;
    public const int Run = 23;
    public const int Reversal = 24;
    public const int AngerReady = 25;
    public const int Anger = 26;
    public const int HitBackReady = 27;
    public const int HitBack = 28;
    public const int AerialDamageUp = 29;
    public const int AerialDamageDown = 30;
    public const int AerialDamageShake = 31;
    public const int ThrustReady = 32;
    public const int Thrust = 33;
    public const int ThrustTurnReady = 34;
    public const int ThrustTurn = 35;
    public const int ThrustMove = 36;
    public const int ThrustShake = 37;
    public const int ThrowStart = 38;
    public const int ThrowWait = 39;
    public const int MountWait = 40;
    public const int MountDamage = 41;
    public const int MountReversal = 42;

    /// <summary>
    /// 49 and 50 come after the subclass codes, so every enemy code stays unique across both
    /// subclasses.
    /// </summary>
    public const int WarpThrow = 49;
    public const int WarpThrowWait = 50;
}

public class SingleEnemyState : EnemyState
{
    /// <summary>
    /// 43 to 45 exist only for single play.
    /// </summary>
    public const int FinishRun = 43;
    public const int WaitTutorial = 44;
    public const int TutorialEnd = 45;
}
public class MultiEnemyState : EnemyState
{
    /// <summary>
    /// 46 to 48 exist only for multiplayer and do not overlap the single-play codes.
    /// </summary>
    public const int None = 46;
    public const int WaitCommitDead = 47;
    public const int ForceDead = 48;
}
#endregion

#region MENCHI

public class MenchiStatus
{
    private MenchiState state;

    public MenchiStatus()
    {
        state = MenchiState.Begin;
    }

    public MenchiState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(MenchiState state)
    {
        this.state = state;
    }
}
#endregion

#region MONSTER

/// <summary>
/// The int state starts at 0, which is EnemyState.Begin.
/// </summary>
public class SingleMonsterStatus : MonsterStatus
{
    private int state;


    public SingleMonsterStatus()
    {
        state = 0;
    }


    public void ChangeStatus(int state)
    {
        this.state = state;
    }

    public int GetCurrentStatus()
    {
        return state;
    }

    /// <summary>
    /// False while the monster is in any of these five thrust phases. ThrustShake is not listed, so
    /// that phase reports true.
    /// </summary>
    public bool IsAvailableThrust()
    {
		return (state != EnemyState.ThrustReady
				&& state != EnemyState.ThrustMove
				&& state != EnemyState.ThrustTurn
				&& state != EnemyState.ThrustTurnReady
				&& state != EnemyState.Thrust);
    }

    /// <summary>
    /// Damage is refused in the three death phases and in the two tutorial states.
    /// </summary>
    public bool IsAvailableDamage()
    {
        return (state != SingleEnemyState.Dead
                && state != SingleEnemyState.DeadReady
                && state != SingleEnemyState.DeadWait
                && state != SingleEnemyState.WaitTutorial
                && state != SingleEnemyState.TutorialEnd);
    }

    /// <summary>
    /// ThrustMove is included here but not in MultiMonsterStatus.IsEnabledStop, so a single-play
    /// monster can be stopped mid-thrust.
    /// </summary>
    public bool IsEnabledStop()
    {
        return (state == SingleEnemyState.Move
                || state == SingleEnemyState.FriendlyFireMove
                || state == SingleEnemyState.FriendlyFire
                || state == SingleEnemyState.ThrustMove);
    }
}

public class MultiMonsterStatus : MonsterStatus
{
    private int state;


    public MultiMonsterStatus()
    {
        state = 0;
    }


    public void ChangeStatus(int state)
    {
        this.state = state;
    }

    public int GetCurrentStatus()
    {
        return state;
    }

    public bool IsAvailableThrust()
    {
		return (state != EnemyState.ThrustReady
				&& state != EnemyState.ThrustMove
				&& state != EnemyState.ThrustTurn
				&& state != EnemyState.ThrustTurnReady
				&& state != EnemyState.Thrust);
    }

    /// <summary>
    /// WaitCommitDead takes the place of the tutorial states. ForceDead is not listed, so it
    /// reports true.
    /// </summary>
    public bool IsAvailableDamage()
    {
        return (state != MultiEnemyState.Dead
                && state != MultiEnemyState.DeadReady
                && state != MultiEnemyState.DeadWait
                && state != MultiEnemyState.WaitCommitDead);
    }

    public bool IsEnabledStop()
    {
        return state == MultiEnemyState.Move
                || state == MultiEnemyState.FriendlyFireMove
                || state == MultiEnemyState.FriendlyFire;
    }
}

/// <summary>
/// Starts at MultiTurnState.Begin.
/// </summary>
public class MultiTurnStatus
{
    private MultiTurnState state;

    public MultiTurnStatus()
    {
        state = MultiTurnState.Begin;
    }

    public MultiTurnState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(MultiTurnState state)
    {
        this.state = state;
    }
}
#endregion

#region GLOBAL STATUS

/// <summary>
/// Type, strength and remaining turns are set only through the constructor; UpdateTurn is the only
/// thing that changes them afterwards.
/// </summary>
public class GlobalStatus
{
    public GlobalStatus(GlobalStatusType type, int coef, int duration)
    {
        Type = type;
        Coefficient = coef;
        RemainTurn = duration;
    }

    public GlobalStatusType Type { get; private set; }

    public int Coefficient { get; private set; }

    public int RemainTurn { get; private set; }

    /// <summary>
    /// Example: duration 2 goes to 1 after the first call, then to 0 after the second, when Type
    /// becomes None. A negative duration is never decremented, so its Type never clears. Once at 0,
    /// the next call leaves -1 and no further change.
    /// </summary>
    public void UpdateTurn()
    {
        if (RemainTurn >= 0)
        {
            if (--RemainTurn < 1)
            {
                Type = GlobalStatusType.None;
            }
        }
    }
}
#endregion

#region BOUNCE

public class BounceStatus
{
    private BounceState state;

    public BounceStatus()
    {
        state = BounceState.None;
    }

    public BounceState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(BounceState state)
    {
        this.state = state;
    }
}
#endregion

#region SINGLE PLAYER

/// <summary>
/// The state starts at 0, which is CharacterState.Begin.
/// </summary>
public class SinglePlayerStatus : PlayerStatus
{
    private int state;

    public SinglePlayerStatus()
    {
        state = 0;
    }

    public int GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(int state)
    {
        this.state = state;
    }

    /// <summary>
    /// True only in the four moving or friendly-fire states. MultiPlayerStatus uses the same set.
    /// </summary>
    public bool IsEnabledStop()
    {
        return state == CharacterState.Move
            || state == CharacterState.SpecialMove
            || state == CharacterState.FriendlyFireMove
            || state == CharacterState.FriendlyFire;
    }
}
#endregion

#region MULTI PLAYER

public class MultiPlayerStatus : PlayerStatus
{
    private int state;

    public MultiPlayerStatus()
    {
        state = 0;
    }

    public int GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(int state)
    {
        this.state = state;
    }

    public bool IsEnabledStop()
    {
        return state == CharacterState.Move
            || state == CharacterState.SpecialMove
            || state == CharacterState.FriendlyFireMove
            || state == CharacterState.FriendlyFire;
    }
}
#endregion

#region SHIELD

/// <summary>
/// Starts at ShieldState.Idle.
/// </summary>
public class ShieldStatus
{
    private ShieldState state;

    public ShieldStatus()
    {
        state = ShieldState.Idle;
    }

    public void ChangeStatus(ShieldState state)
    {
        this.state = state;
    }

    public ShieldState GetCurrentStatus()
    {
        return state;
    }
}
#endregion

#region SPECIAL SKILL

/// <summary>
/// Starts at SpecialSkillState.Idle.
/// </summary>
public class SpecialSkillStatus
{
    private SpecialSkillState state;

    public SpecialSkillStatus()
    {
        state = SpecialSkillState.Idle;
    }

    public SpecialSkillState GetCurrentStatus()
    {
        return state;
    }

    public void ChangeStatus(SpecialSkillState state)
    {
        this.state = state;
    }
}
#endregion
