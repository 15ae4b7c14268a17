using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battle status rules under the state names that the controllers set.
/// </summary>
public class BattleStateTest
{
	[Fact]
	public void EnemyTakesNoDamageOnceItsDeathHasBegun()
	{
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
		Assert.False(enemy.IsAvailableThrust());
	}

	/// <summary>A WarpPointManager (its four points made from the resource WarpPoint under its parent's parent as it wakes)
	/// places all four, each on a cell of its own of the map's 5 by 7 grid.</summary>
	[Fact]
	public void AWarpPointManagerPlacesItsPointsOnCellsOfTheirOwn()
	{
		// The resource as Resources/WarpPoint.view holds it.
		GameObject prefab = EngineHost.NewPrefab("WarpPoint");
		prefab.AddComponent<WarpPoint>();
		EngineHost.RegisterResource("WarpPoint", prefab);
		var root = new GameObject("WarpRoot");
		var parent = new GameObject("WarpParent");
		parent.transform.SetParent(root.transform);
		var holder = new GameObject("WarpManager");
		holder.transform.SetParent(parent.transform);
		var manager = holder.AddComponent<WarpPointManager>();
		manager.CreateWarpPoints();
		Assert.True(manager.IsActive);
		var cells = root.GetComponentsInChildren<WarpPoint>().Where(p => p.gameObject.activeSelf).Select(p => p.PositionID).Distinct();
		Assert.Equal(4, cells.Count());
		Object.Destroy(root);
	}
}
