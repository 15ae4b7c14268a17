using UnityEngine;

/// <summary>
/// キャラクター用の3Dモデルを取得するためのデータ構造.
/// </summary>
/// <remarks>キャラクター用の3Dモデルを取得するためのデータ構造です.</remarks>
public class CharacterModelBean : ModelBean {
	/** キャラクターデータ.*/
	private BasicCharacterData data;

	/** 胴体部分のGameObject.*/
	private GameObject body;

	/** 首から上のGameObject.*/
	private GameObject head;
	
	/// <summary>
	/// Stores the references as given; no copy is made.
	/// </summary>
	public CharacterModelBean(BasicCharacterData data, GameObject body, GameObject head) {
		this.data = data;
		this.body = body;
		this.head = head;
	}

	/// <summary>
	/// キャラクターデータ.
	/// </summary>
	public BasicCharacterData CharacterData { get { return data; } set { data = value; } }

	/// <summary>
	/// 胴体部分のGameObject.
	/// </summary>
	public GameObject Body { get { return body; } set { body = value; } }

	/// <summary>
	/// 首から上のGameObject.
	/// </summary>
	public GameObject Head { get { return head; } set { head = value; } }
}
