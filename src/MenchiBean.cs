using UnityEngine;

/// <summary>
/// アニメーションの開始座標、終了座標を保持するクラス.
/// </summary>
public class MenchiBean {
	public MenchiBean() {

	}

	/// <summary>
	/// This overload leaves Rotate false.
	/// </summary>
	public MenchiBean(Vector3 myPosition, Vector3 enemyPosition, 
		Vector3 endPosition, GameObject enemy) {
		this.myStartPosition = myPosition;
		this.enemyStartPosition = enemyPosition;
		this.endPosition = endPosition;
		this.enemy = enemy;
	}

	public MenchiBean(Vector3 myPosition, Vector3 enemyPosition, 
		Vector3 endPosition, GameObject enemy, bool rotate) {
		this.myStartPosition = myPosition;
		this.enemyStartPosition = enemyPosition;
		this.endPosition = endPosition;
		this.enemy = enemy;
		this.rotate = rotate;
	}

	/// <summary>
	/// アニメーションのスタート座標.
	/// </summary>
	private Vector3 myStartPosition;

	/// <summary>
	/// アニメーションの終了座標.
	/// </summary>
	private Vector3 endPosition;

	/// <summary>
	/// アニメーションのスタート座標.Enemy
	/// </summary>
	private Vector3 enemyStartPosition;

	/// <summary>
	/// 衝突先のエネミー.
	/// </summary>
	private GameObject enemy;

	/// <summary>
	/// アニメーション開始と終了地点を回転させるか.
	/// </summary>
	private bool rotate;
	/// <summary>
	/// Gets or sets the position of my start.
	/// </summary>
	/// <value>The position of my start.</value>
	public Vector3 MyStartPosition { get { return myStartPosition; } set { myStartPosition = value; } }

	/// <summary>
	/// Gets or sets the end position.
	/// </summary>
	/// <value>The end position.</value>
	public Vector3 EndPosition { get { return endPosition; } set { endPosition = value; } }

	/// <summary>
	/// Gets or sets the start position of the enemy.
	/// </summary>
	/// <value>The start position of the enemy.</value>
	public Vector3 EnemyStartPosition { get { return enemyStartPosition; } set { enemyStartPosition = value; } }

	/// <summary>
	/// Gets or sets the enemy.
	/// </summary>
	/// <value>The enemy.</value>
	public GameObject Enemy { get { return enemy; } set { enemy = value; } }

	/// <summary>
	/// アニメーション開始と終了地点を回転させるか.
	/// </summary>
	/// <value><c>true</c> if rotate; otherwise, <c>false</c>.</value>
	public bool Rotate { get { return rotate; } set { rotate = value; } }
}
