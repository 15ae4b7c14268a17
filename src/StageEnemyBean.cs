/*
 * Describes one enemy placed in an area: its map enemy info, its transform, and optional HP and
 * stat multipliers.
 */
using UnityEngine;
using static QuestMapParamUnit;

/// <summary>
/// ステージに配置する敵の情報.
/// </summary>
public class StageEnemyBean
{
	/** 配置する敵ID.*/
	private int enemyId;

	/** 配置座標.*/
	private Vector3 position;

	/** 角度.*/
	private Vector3 rotation;

	/** HP数.*/
	private int currentHp;

	/** 体力倍率.*/
	private float hpRate;

	/** 攻撃力倍率.*/
	private float attackRate;

	private MapEnemyInfo info;

	/// <summary>
	/// This shorter constructor leaves currentHp at 0 and both multipliers at 0f, so callers that
	/// read them need the longer overload.
	/// </summary>
	public StageEnemyBean(MapEnemyInfo info, Vector3 position, Vector3 rotation)
	{
		this.info = info;
		// The ID is copied from info when the object is built. A null info throws here, and
		// assigning EnemyInfo later does not refresh EnemyId.
		this.enemyId = info.EnemyMId;
		this.position = position;
		this.rotation = rotation;
	}

	/// <summary>
	/// Stores hp, hpRate and attackRate as given, with no range checks. The info and ID are handled
	/// as in the shorter constructor.
	/// </summary>
	public StageEnemyBean(MapEnemyInfo info,
		Vector3 position, 
		Vector3 rotation, 
		int hp, 
		float hpRate, 
		float attackRate)
		{
		this.info = info;
		this.enemyId = info.EnemyMId;
		this.position = position;
		this.rotation = rotation;
		this.currentHp = hp;
		this.hpRate = hpRate;
		this.attackRate = attackRate;
	}

			public int EnemyId { get { return enemyId; } set { enemyId = value; } }
			public Vector3 EnemyPosition { get { return position; } set { position = value; } }
			public Vector3 EnemyRotation { get { return rotation; } set { rotation = value; } }
			public MapEnemyInfo EnemyInfo { get { return info; } set { info = value; } }
			public int CurrentHp { get { return currentHp; } set { currentHp = value; } }
			public float HpRate { get { return hpRate; } set { hpRate = value; } }
			public float AttackRate { get { return attackRate; } set { attackRate = value; } }
}
