/*
 * Pairs a model name with a map position, so a defeated enemy or shield can be respawned.
 */
using static QuestMapParamUnit;
using UnityEngine;

//Zakoとしてリポップさせる際に、モデル名と位置を返却するクラス.enemy、Shieldの双方で利用する.
public class EnemyBean {
	/** モデル名.*/
	private string modelName;
	/** 座標.*/
	private Vector3d position;

	public EnemyBean(string name, Vector3d position) {
		this.modelName = name;
		this.position = position;
	}

	public string ModelName { get { return modelName; } set { modelName = value; } }
	/// <summary>
	/// Has no setter, so the position cannot be reassigned after construction.
	/// </summary>
	public Vector3d Position { get { return position; } }
}
