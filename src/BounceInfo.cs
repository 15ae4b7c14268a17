using static QuestMapParamUnit;
using System.Collections.Generic;
using UnityEngine;

// 反射の衝突点とか、反射後の方向ベクトルとか、相手の種別とか.
public class StageBounceInfo : BounceBean, StageBounceBean {
	/// <summary>
	/// Intersection
	/// </summary>
	private Vector3d intersection;
	/// <summary>
	/// Refraction
	/// </summary>
	private Vector3d refraction;
	/// <summary>
	/// BounceTarget
	/// </summary>
	private BounceTarget target;
	/// <summary>
	/// 衝突した方向（軸+向き）
	/// </summary>
	private IntersectionDirection direction;

	/// <summary>
	/// The constructor takes the post-bounce vector as reflection and stores it in the field named
	/// refraction.
	/// </summary>
	public StageBounceInfo(IntersectionDirection direction, Vector3d intersection, Vector3d reflection, BounceTarget target) {
		this.intersection = intersection;
		this.refraction = reflection;
		this.target = target;
		this.direction = direction;
	}

	/// <summary>
	/// 衝突時の位置
	/// </summary>
	/// <value>The intersection.</value>
	public Vector3d Intersection { get { return intersection; } set { intersection = value; } }

	/// <summary>
	/// 反射後のベクトル
	/// </summary>
	/// <value>The refraction.</value>
	public Vector3d Refraction { get { return refraction; } set { refraction = value; } }

	/// <summary>
	/// 衝突したのが、敵なのか、味方なのか、アイテムなのか.
	/// </summary>
	/// <value>The bounce target.</value>
	public BounceTarget BounceTarget { get { return target; } set { target = value; } }

	public IntersectionDirection Direction { get { return direction; } set { direction = value; } }
}

// 敵との衝突時の反射情報.
public class EnemyBounceInfo : BounceBean, EnemyBounceBean {
	/// <summary>
	/// Intersection
	/// </summary>
	private Vector3d intersection;
	/// <summary>
	/// Refraction
	/// </summary>
	private Vector3d refraction;
	/// <summary>
	/// BounceTarget
	/// </summary>
	private BounceTarget target;
	/// <summary>
	/// 衝突した方向（軸+向き）
	/// </summary>
	private IntersectionDirection direction;
	/// <summary>
	/// 衝突した敵の情報.
	/// </summary>
	private EnemyBean bean;

	/// <summary>
	/// This overload leaves direction at the enum's default value.
	/// </summary>
	public EnemyBounceInfo(Vector3d intersection, Vector3d reflection, BounceTarget target, EnemyBean bean) {
		this.intersection = intersection;
		this.refraction = reflection;
		this.target = target;
		this.bean = bean;
	}

	public EnemyBounceInfo(IntersectionDirection direction, Vector3d intersection, Vector3d reflection, BounceTarget target, EnemyBean bean) {
		this.direction = direction;
		this.intersection = intersection;
		this.refraction = reflection;
		this.target = target;
		this.bean = bean;
	}

	/// <summary>
	/// 衝突時の位置
	/// </summary>
	/// <value>The intersection.</value>
	public Vector3d Intersection { get { return intersection; } set { intersection = value; } }

	/// <summary>
	/// 反射後のベクトル
	/// </summary>
	/// <value>The refraction.</value>
	public Vector3d Refraction { get { return refraction; } set { refraction = value; } }

	/// <summary>
	/// 衝突したのが、敵なのか、味方なのか、アイテムなのか.
	/// </summary>
	/// <value>The bounce target.</value>
	public BounceTarget BounceTarget { get { return target; } set { target = value; } }

	public IntersectionDirection Direction { get { return direction; } set { direction = value; } }

	/// <summary>
	/// 衝突した敵の情報.
	/// </summary>
	/// <value>The enemy bean.</value>
	public EnemyBean EnemyBean { get { return bean; } set { bean = value; } }
}

// 貫通時の反射情報.
public class PierceBounceInfo : BounceBean, PierceBounceBean {
	/// <summary>
	/// Intersection
	/// </summary>
	private Vector3d intersection;
	/// <summary>
	/// Refraction
	/// </summary>
	private Vector3d refraction;
	/// <summary>
	/// BounceTarget
	/// </summary>
	private BounceTarget target;
	/// <summary>
	/// 衝突した方向（軸+向き）
	/// </summary>
	private IntersectionDirection direction;
	/// <summary>
	/// 貫通した敵との衝突情報のリスト.
	/// </summary>
	private List<TemporaryIntersectionBean> list;

	public PierceBounceInfo(IntersectionDirection direction, Vector3d intersection, Vector3d reflection, BounceTarget target, List<TemporaryIntersectionBean> list) {
		this.intersection = intersection;
		this.refraction = reflection;
		this.target = target;
		this.list = list;
		this.direction = direction;
	}

	/// <summary>
	/// 衝突時の位置
	/// </summary>
	/// <value>The intersection.</value>
	public Vector3d Intersection { get { return intersection; } set { intersection = value; } }

	/// <summary>
	/// 反射後のベクトル
	/// </summary>
	/// <value>The refraction.</value>
	public Vector3d Refraction { get { return refraction; } set { refraction = value; } }

	/// <summary>
	/// 衝突したのが、敵なのか、味方なのか、アイテムなのか.
	/// </summary>
	/// <value>The bounce target.</value>
	public BounceTarget BounceTarget { get { return target; } set { target = value; } }

	public IntersectionDirection Direction { get { return direction; } set { direction = value; } }

	/// <summary>
	/// 貫通した敵との衝突情報のリスト.
	/// </summary>
	/// <value>The intersection bean list.</value>
	public List<TemporaryIntersectionBean> IntersectionBeanList { get { return list; } set { list = value; } }

	/// <summary>
	/// 衝突情報のリストに要素があるか.
	/// </summary>
	/// <returns><c>true</c> if the list has elements; otherwise, <c>false</c>.</returns>
	public bool IsAvailableIntersectionList() {
		// False for both a null list and an empty one.
		return list != null && list.Count > 0;
	}
}
