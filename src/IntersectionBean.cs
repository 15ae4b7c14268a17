using UnityEngine;

/// <summary>
/// 衝突判定で生成するデータ構造.
/// </summary>
public class IntersectionBean {
	/** 衝突方向.*/
	private IntersectionDirection direction;
	/** 衝突場所.*/
	private Vector3d intersection;

	/// <summary>
	/// The parameterless form leaves Intersection null and Direction at its enum default.
	/// </summary>
	public IntersectionBean() {
	}

	public IntersectionBean(Vector3d intersection, IntersectionDirection direction) {
		this.direction = direction;
		this.intersection = intersection;
	}

	/// <summary>
	/// 衝突方向のプロパティ.
	/// </summary>
	/// <value>The direction.</value>
	public IntersectionDirection Direction { get { return direction; } set { direction = value; } }

	/// <summary>
	/// 衝突場所のプロパティ.
	/// </summary>
	/// <value>The intersection.</value>
	public Vector3d Intersection { get { return intersection; } set { intersection = value; } }
}
