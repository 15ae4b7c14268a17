using UnityEngine;

/// <summary>
/// Pairs an enemy with one intersection, as collected in PierceBounceInfo's list.
/// </summary>
public class TemporaryIntersectionBean {
	/// <summary>
	/// エネミーのインスタンス情報.
	/// </summary>
	private EnemyBean enemy;

	/// <summary>
	/// 衝突した時の情報.
	/// </summary>
	private IntersectionBean intersection;

	public TemporaryIntersectionBean(EnemyBean enemy, IntersectionBean intersection) {
		this.enemy = enemy;
		this.intersection = intersection; 
	}

	/// <summary>
	/// エネミーのインスタンス情報のプロパティ.
	/// </summary>
	/// <value>The enemy bean.</value>
	public EnemyBean EnemyBean { get { return enemy; } set { enemy = value; } }

	/// <summary>
	/// 衝突した時の情報のプロパティ.
	/// </summary>
	/// <value>The intersection bean.</value>
	public IntersectionBean IntersectionBean { get { return intersection; } set { intersection = value; } }
}
