using static QuestMapParamUnit;
using UnityEngine;

/// <summary>
/// Shield復活用情報.
/// </summary>
public class ShieldReviveBean {
	/** 敵名.*/
	private string name;

	/// <summary>
	/// 生成する敵ID.
	/// </summary>
	private int enemyId;

	/// <summary>
	/// ポジション.
	/// </summary>
	private Vector3d position;

	/// <summary>
	/// 角度.
	/// </summary>
	private Vector3d rotation;

	/// <summary>
	/// Initializes a new instance of the <see cref="ShieldReviveBean"/> class.
	/// </summary>
	public ShieldReviveBean() {

	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ShieldReviveBean"/> class.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="enemyId">Enemy identifier.</param>
	/// <param name="position">Position.</param>
	/// <param name="rotation">Rotation.</param>
	public ShieldReviveBean(string name, int enemyId, Vector3d position, Vector3d rotation) {
		// Like EnemyReviveBean, but without an enemy type or a gauge number.
		this.name = name;
		this.enemyId = enemyId;
		this.position = position;
		this.rotation = rotation;
	}

	public string Name { get { return name; } set { name = value; } }
	public int EnemyId { get { return enemyId; } set { enemyId = value; } }
	public Vector3d Position { get { return position; } set { position = value; } }
	public Vector3d Rotation { get { return rotation; } set { rotation = value; } }
}
