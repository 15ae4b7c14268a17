using UnityEngine;



/// <summary>
/// 衝突先の情報のデータ構造体.
/// </summary>
public class TemporaryReflectionEnemyBean {
	/** 名前.*/
	private string name;

	/** 衝突方向.*/
	private IntersectionDirection direction;

	/// <summary>
	/// Identifies the hit target by name rather than by object reference.
	/// </summary>
	public TemporaryReflectionEnemyBean(string name, IntersectionDirection direction) {
		this.name = name;
		this.direction = direction;
	}

	/// <summary>
	/// 名前.
	/// </summary>
	/// <value>The name.</value>
	public string Name { get { return name; } set { name = value; } }

	/// <summary>
	/// 衝突方向.
	/// </summary>
	/// <value>The direction.</value>
	public IntersectionDirection Direction { get { return direction; } set { direction = value; } }
}
