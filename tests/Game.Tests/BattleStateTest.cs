using Xunit;

/// <summary>
/// Battle status rules under the state names that the controllers set.
/// </summary>
public class BattleStateTest
{
	[Fact]
	public void EnemyTakesNoDamageOnceItsDeathHasBegun()
	{
		// The single and multi statuses take states from different enums, and both must refuse
		// damage once death begins.
		var single = new SingleMonsterStatus();
		single.ChangeStatus(StateName.Idle);
		Assert.True(single.IsAvailableDamage());
		single.ChangeStatus(EnemyState.DeadReady);
		Assert.False(single.IsAvailableDamage());

		var multi = new MultiMonsterStatus();
		multi.ChangeStatus(MONSTER_STATUS.IDLE);
		Assert.True(multi.IsAvailableDamage());
		multi.ChangeStatus(MONSTER_STATUS.COMMIT_DEAD);
		Assert.False(multi.IsAvailableDamage());
	}

	[Fact]
	public void OnlyAMovingCharacterCanBeStopped()
	{
		var player = new SinglePlayerStatus();
		player.ChangeStatus(SinglePlayerState.Move);
		Assert.True(player.IsEnabledStop());
		player.ChangeStatus(SinglePlayerState.WaitTurn);
		Assert.False(player.IsEnabledStop());

		var enemy = new SingleMonsterStatus();
		enemy.ChangeStatus(EnemyState.ThrustMove);
		Assert.True(enemy.IsEnabledStop());
		// A thrusting enemy can be stopped but cannot start another thrust.
		Assert.False(enemy.IsAvailableThrust());
	}
}
