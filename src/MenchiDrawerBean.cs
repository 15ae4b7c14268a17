using UnityEngine;


/// <summary>
/// MenchiDrawerの情報をまとめるクラス.
/// </summary>
public class MenchiDrawerBean {
	/** プレイヤー.*/
	private GameObject player;

	/** 敵のオブジェクト.*/
	private GameObject enemy;

	/// <summary>
	/// Pairs a player with the enemy it faces for MenchiDrawer.
	/// </summary>
	public MenchiDrawerBean(GameObject player, GameObject enemy) {
		this.player = player;
		this.enemy = enemy;
	}

	/// <summary>
	/// プレイヤー.
	/// </summary>
	/// <value>The player.</value>	
	public GameObject Player { get { return player; } set { player = value; } }

	/// <summary>
	/// 敵のオブジェクト.
	/// </summary>
	/// <value>The enemy.</value>	
	public GameObject Enemy { get { return enemy; } set { enemy = value; } }
}
