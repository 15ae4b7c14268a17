using UnityEngine;

/// <summary>
/// 敵キャラ用の3Dモデルを取得するためのデータ構造.
/// </summary>
/// <remarks>敵キャラ用の3Dモデルを取得するためのデータ構造です.</remarks>
public class EnemyModelBean : ModelBean {
	/** モンスターデータ.*/
	private MonsterData data;

	/** 胴体部分のGameObject.*/
	private GameObject body;

	/** 首から上のGameObject.*/
	private GameObject head;
	
	/// <summary>
	/// Same shape as CharacterModelBean, but holds MonsterData instead of character data.
	/// </summary>
	public EnemyModelBean(MonsterData data, GameObject body, GameObject head) {
		this.data = data;
		this.body = body;
		this.head = head;
	}

	/// <summary>
	/// モンスターデータ.
	/// </summary>
	public MonsterData MonsterData { get { return data; } set { data = value; } }

	/// <summary>
	/// 胴体部分のGameObject.
	/// </summary>
	public GameObject Body { get { return body; } set { body = value; } }

	/// <summary>
	/// 首から上のGameObject.
	/// </summary>
	public GameObject Head { get { return head; } set { head = value; } }
}
