using UnityEngine;

public class CharacterCircle : MonoBehaviour
{
	/// <summary>
	/// エフェクトタイプ
	/// </summary>
	public enum CircleType
	{
		Player,
		Enemy,
		Boss,
	}

	/// <summary>
	/// Set this before Start runs; the effects are chosen once there.
	/// </summary>
	private CircleType type;
	public CircleType Type
	{
		get{ return type; }
		set{ type = value; }
	}
	
	private GameObject turnCircle;
	private GameObject spotCircle;
	/// <summary>
	/// Turn rings take indices 0 to 2 and spot rings take 3 to 5, both in CircleType order, so
	/// adding a CircleType needs an entry in each half.
	/// </summary>
	private string[] effectNames = new string[]
	{
		"e0000a",	// プレイヤーターン用エフェクト
		"e0000b",	// 敵ターン用エフェクト
		"e0000c",	// 強敵ターン用エフェクト
		"e0001a",	// プレイヤースポットエフェクト
		"e0001b",	// 敵スポットエフェクト
		"e0001c",	// ボススポットエフェクト
	};

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start()
	{
		// エフェクトの生成
		turnCircle = Toolbox.ObjectManager.CreateObject(effectNames[(int)type], gameObject.transform.localPosition, gameObject.transform.localRotation) as GameObject;
		// For a Boss, type is 2, so turnCircle uses index 2 and spotCircle uses index 5.
		spotCircle = Toolbox.ObjectManager.CreateObject(effectNames[(int)type + 3], gameObject.transform.localPosition, gameObject.transform.localRotation) as GameObject;

		// サークルを消す
		turnCircle.SetActive(false);
		spotCircle.SetActive(false);

		// キャラクターの子にしとく
		turnCircle.transform.parent = gameObject.transform;
		spotCircle.transform.parent = gameObject.transform;
	}

	/// <summary>
	/// サークルの表示
	/// </summary>
	public void ShowCircle()
	{
		turnCircle.SetActive(true);
		spotCircle.SetActive(true);
	}
	
	/// <summary>
	/// サークルを非表示(スポットサークルは表示のまま)
	/// </summary>
	public void HideCircle()
	{
		turnCircle.SetActive(false);
		spotCircle.SetActive(true);
	}

	/// <summary>
	/// サークルを非表示
	/// </summary>
	public void HideAllCircle()
	{
		turnCircle.SetActive(false);
		spotCircle.SetActive(false);
	}
}
