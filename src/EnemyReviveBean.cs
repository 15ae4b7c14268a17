using UnityEngine;
using static QuestMapParamUnit;

/// <summary>
/// 敵リキャスト情報格納.
/// </summary>
public class EnemyReviveBean {
	/** 敵名.*/
	private string name;

	/** 生成する敵ID.*/
	private int enemyId;

	/** 敵キャラタイプ.*/
	private MapEnemyInfo.EnemyType enemyType;

	/** ポジション.*/
	private Vector3d position;

	/** 角度.*/
	private Vector3d rotation;

	/** ゲージ番号.*/
	private int hpGaugeNo; 

	/// <summary>
	/// Initializes a new instance of the <see cref="EnemyReviveBean"/> class.
	/// </summary>
	public EnemyReviveBean() {

	}

	/// <summary>
	/// Initializes a new instance of the <see cref="EnemyReviveBean"/> class.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="enemyId">Enemy identifier.</param>
	/// <param name="enemyType">Enemy type.</param>
	/// <param name="position">Position.</param>
	/// <param name="rotation">Rotation.</param>
	/// <param name="hpGaugeNo">Hp gauge no.</param>
	public EnemyReviveBean(string name, int enemyId, MapEnemyInfo.EnemyType enemyType, 
		Vector3d position, Vector3d rotation, int hpGaugeNo) {
		// The parameterless constructor leaves every field at its default, including a null name
		// and null vectors.
		this.name = name;
		this.enemyId = enemyId;
		this.enemyType = enemyType;
		this.position = position;
		this.rotation = rotation;
		this.hpGaugeNo = hpGaugeNo;
	}

	public string Name { get { return name; } set { name = value; } }
	public int EnemyId { get { return enemyId; } set { enemyId = value; } }
	public MapEnemyInfo.EnemyType EnemyType { get { return enemyType; } set { enemyType = value; } }
	public Vector3d Position { get { return position; } set { position = value; } }
	public Vector3d Rotation { get { return rotation; } set { rotation = value; } }
	public int HpGaugeNo { get { return hpGaugeNo; } set { hpGaugeNo = value; } }
}
