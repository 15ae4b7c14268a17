/*
 * Casts rays for a bouncing player against the stage outline and against square hit ranges built
 * around each enemy. It turns the crossings into bounce points, stop decisions and escape
 * positions. Each ray runs from a start point to an end point given by PhysicsCalculator, and its
 * crossings come back as IntersectionBean lists that are cut down to the nearest or the farthest
 * one. The escape helpers walk a point in 0.01 steps, up to 1000 per walk, until it is outside
 * every enemy range and still inside the stage. They report Vector3d.zero when they find no such
 * point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BasicBounceController
{
    /// <summary>
    /// The stage outline is read from StageRangeManager once, when the controller is constructed,
    /// and every stage containment test below uses it.
    /// </summary>
    protected List<Vector3d> stagePointList = StageRangeManager.GetInstance().GetStagePointList();
	// 範囲外に出させないためのmargin値
	private double outRangeSpan = 0.01;
    /// <summary>
    /// Returns the stage crossing farthest from the start along the ray, or null when the ray
    /// crosses nothing except the start point itself.
    /// </summary>
    protected IntersectionBean GetStageIntersection(Vector3d position, Vector3d forward)
    {
        // 始点と始点ベクトルから終点を算出
        Vector3d startPosition = position;
        Vector3d endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
        List<IntersectionBean> intersectionList = PhysicsCalculator.GetInstance().GetStageIntersectionList(startPosition, endPosition);
        // 交点なしの場合はnullを返す
        if (intersectionList.Count == 0)
        {
            return null;
        }
        // 視点と交点が同じ場合は排除する（壁と同じ視点の場合の判定に利用）
        int targetIndex = -1;
        for (int i = 0; i < intersectionList.Count; i++)
        {
            IntersectionBean bean = intersectionList[i];
            // The match is exact equality, so a start point a hair off the wall keeps its
            // crossing; if several crossings equal the start, only the last one found is removed.
            if (position.Equals(bean.Intersection))
            {
                targetIndex = i;
            }
        }
        if (targetIndex > -1)
        {
            intersectionList.RemoveAt(targetIndex);
        }
        // If the only crossing was the start point, the list is now empty and null is returned.
        if (intersectionList.Count == 0)
        {
            return null;
        }
        IntersectionBean rtnBean = intersectionList[0];
        if (intersectionList.Count > 1)
        {
            // A single remaining crossing is returned as is; only two or more go through the
            // farthest-distance choice.
            rtnBean = PhysicsCalculator.GetInstance().GetFarthestIntersection(position, intersectionList);
        }
        return rtnBean;
    }
	// 始点から最も近いStage外と交差する点を取得
	protected IntersectionBean GetShortestStageIntersection(Vector3d position, Vector3d forward)
	{
		// 始点と始点ベクトルから終点を算出
		Vector3d startPosition = position;
		Vector3d endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
		List<IntersectionBean> intersectionList = PhysicsCalculator.GetInstance().GetStageIntersectionList(startPosition, endPosition);
		// 交点なしの場合はnullを返す
		if (intersectionList.Count == 0)
		{
			return null;
		}
		// 視点と交点が同じ場合は排除する（壁と同じ視点の場合の判定に利用）
		int targetIndex = -1;
		for (int i = 0; i < intersectionList.Count; i++)
		{
			IntersectionBean bean = intersectionList[i];
			if (position.Equals(bean.Intersection))
			{
				targetIndex = i;
			}
		}
		if (targetIndex > -1)
		{
			intersectionList.RemoveAt(targetIndex);
		}
		if (intersectionList.Count == 0)
		{
			return null;
		}
		IntersectionBean rtnBean = intersectionList[0];
		if (intersectionList.Count > 1)
		{
			// Same filtering as GetStageIntersection, but here the crossing nearest the start
			// wins, which gives ModifyStageInersection the first wall ahead.
			rtnBean = PhysicsCalculator.GetInstance().GetShortestIntersection(position, intersectionList);
		}
		
		return rtnBean;
	}
	// 範囲外位置を取得する
	protected Vector3d GetOutRangePosition(AdvanceType type, Vector3d position, Vector3d forward, List<EnemyBean>enemyList)
	{

        // A null result means the position is outside every enemy range, and in that case
        // Vector3d.zero is returned.
        EnemyBean bean = GetRangeOutTargetEnemy(position, enemyList);

        Vector3d outRangePosition = Vector3d.zero;
		Vector3d targetForward = Vector3d.zero;

		// 範囲内の場合対象敵の初期反射位置を算出しておく
		if (bean != null)
		{
			// On a range border the point is backed off one step and walked in reverse; otherwise
			// the walk starts at the nearest crossing of the containing enemy's border along
			// forward.
			if (IsOnHitRangeLine(position, enemyList))
			{
				// 180度反転した方向の指定
				outRangePosition = position + (-forward * outRangeSpan);
				targetForward = -forward;
			}
			else
			{
				outRangePosition = GetRangeOutPosition(position, forward, enemyList);
				targetForward = forward;
			}
			// outRangeSpanを加えながら範囲外になるように補正
			for (int i = 0; i < 1000; i++)
			{
				// At most 1000 steps of 0.01, so the point moves no more than 10 units; if it is
				// still inside a range after that, it is kept anyway.
				if (GetRangeOutTargetEnemy(outRangePosition, enemyList) == null)
				{
					break;
				}
				else
				{
					outRangePosition += (targetForward * outRangeSpan); 
				}
			}
			//ステージ外だったら内側にめり込むように再計算
			if (!IsInStage(outRangePosition))
			{
				// Steps back toward where it came from until it is inside the stage again, then
				// tries the four-direction search; a zero result from that search leaves the
				// backed-off point in place.
				for(int i = 0; i <1000; i++)
				{
					outRangePosition +=(-targetForward*outRangeSpan);
					if(IsInStage(outRangePosition))
						break;
				}
				Vector3d recalPos = CalcRangeOutPosition (outRangePosition, enemyList);
				if (!recalPos.Equals (Vector3d.zero)) {
					outRangePosition = recalPos;
				}
			}
		}

        return outRangePosition;
	}
	/// <summary>
	/// Tries forward, right, left and back in that order, looking for the first point that is
	/// outside every enemy range and inside the stage. The walk is not reset between directions, so
	/// each direction continues from wherever the previous one stopped. A direction ends early when
	/// its first out-of-range point lies outside the stage. For example, if the forward walk leaves
	/// the range 0.3 units ahead but outside the stage, the right walk starts from that point.
	/// </summary>
	protected Vector3d CalcRangeOutPosition(Vector3d position, List<EnemyBean>enemyList)
	{
		Vector3d basePoint = position;

		List<Vector3d>focusList = new List<Vector3d>();
		focusList.Add (Vector3d.forward);
		focusList.Add (Vector3d.right);
		focusList.Add (Vector3d.left);
		focusList.Add (Vector3d.back);

		foreach (Vector3d focusDirection in focusList)
		{
			for (int i = 0; i < 1000; i++)
			{
				basePoint =basePoint+ (focusDirection* outRangeSpan); 
				
				if (GetRangeOutTargetEnemy (basePoint, enemyList) == null)
				{
					if (!IsInStage (basePoint)) {
						break;
					}
					return basePoint;
				}
			}
		}
		//ステージ外にも敵でもない場所がなかった
		return Vector3d.zero;

	}
	/// <summary>
	/// Returns zero both when the position is already outside every range and when the search finds
	/// nothing, so callers cannot tell these two cases apart.
	/// </summary>
	protected Vector3d GetOutRangePositionForSwitchStage(Vector3d position, List<EnemyBean>enemyList){
		EnemyBean bean = GetRangeOutTargetEnemy(position, enemyList);
		if(bean != null){
			return CalcRangeOutPosition (position, enemyList);
		}
		//不正なポジションの場合stageを切り替えた際に同色を共有する通常の敵に当たってしまう場合があるのでそれを避ける
		//範囲外の場所がstage内だったらシークエンスに突入してしまう
		return Vector3d.zero;
	}

	// 一番近い敵の交点を取得
	protected TemporaryIntersectionBean GetShortestEnemyIntersection(Vector3d position, Vector3d forward, EnemyBean bean)
	{
		// 始点と始点ベクトルから終点を算出
		Vector3d startPosition = position;
		Vector3d endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
		// Both maps are keyed by the enemy's ModelName and hold only this one enemy, so the
		// flattening below yields one TemporaryIntersectionBean per crossing of its range.
		Dictionary<string, List<IntersectionBean>> keyValuePair = new Dictionary<string, List<IntersectionBean>>();
		Dictionary<string, EnemyBean> beanVP = new Dictionary<string, EnemyBean>();
		// Enemy毎の交点グループと交点系を用意する
		List<IntersectionBean> intersectionList = PhysicsCalculator.GetInstance().GetEnemyIntersectionList(startPosition, endPosition, bean.Position);
		keyValuePair.Add(bean.ModelName, intersectionList);
		beanVP.Add(bean.ModelName, bean);
		// Enemy毎の交点グループと交点系を一つのList にまとめる
		List<TemporaryIntersectionBean> temporaryIntersectionList = new List<TemporaryIntersectionBean>();
		foreach (KeyValuePair<string, List<IntersectionBean>> pair in keyValuePair)
		{
			foreach (IntersectionBean bn in pair.Value)
			{
				temporaryIntersectionList.Add(new TemporaryIntersectionBean(beanVP[pair.Key], bn));
			}
		}
		// 交点一覧から一番近い交点を取得
		return PhysicsCalculator.GetInstance().GetShortestIntersection(position, temporaryIntersectionList);
	}
	// 交点のあった敵情報をリストで返す
	protected List<TemporaryIntersectionBean> GetEnemyIntersectionList(Vector3d position, Vector3d forward, List<EnemyBean> enemyList)
	{
		// Only the nearest crossing is kept for each enemy the ray hits; enemies it misses are
		// skipped, and the result follows enemyList order.
		Vector3d startPosition = position;
		Vector3d endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
		List<TemporaryIntersectionBean> intersectionList = new List<TemporaryIntersectionBean>();
		foreach (EnemyBean bean in enemyList)
		{
			List<IntersectionBean> innerIntersectionList = PhysicsCalculator.GetInstance().GetEnemyIntersectionList(startPosition, endPosition, bean.Position);
			if (innerIntersectionList.Count == 0)
			{
				continue;
			}
			IntersectionBean tmpIntersectionBean = PhysicsCalculator.GetInstance().GetShortestIntersection(position, innerIntersectionList);
			intersectionList.Add(new TemporaryIntersectionBean(bean, tmpIntersectionBean));
		}
		return intersectionList;
	}
	// Playerの進行方向がstageから出ていくかどうかの判定
	public bool InStopPosition(Vector3d position, Vector3d update, BounceBean bounce)
	{
		bool stopStatus = false;
		// A stage bounce stops when the next position leaves the stage outline, and an enemy
		// bounce stops when the move would reach or pass the bounce point. For example, with the
		// crossing 3.0 from position, an update 3.5 away stops and one 2.9 away does not. Other
		// targets never stop.
		switch (bounce.BounceTarget)
		{
			case BounceTarget.Stage:
				// Stageの当たり判定内だったら停止
				stopStatus = !PhysicsCalculator.GetInstance().InHitRange(stagePointList, update);
                break;
            case BounceTarget.Enemy:
                // 特殊射撃のPlayerの進行方向がEnemyの交点より違い場合は停止させる
                double positionDis = Vector3d.Distance(position, bounce.Intersection);
                double updateDis = Vector3d.Distance(position, update);
                if (updateDis >= positionDis)
                {
                    stopStatus = true;
                }
                break;
		}
		
		return stopStatus;
	}
	// PlayerがHitRangeから出ているかどうか判定
	public EnemyBean GetRangeOutTargetEnemy(Vector3d position, List<EnemyBean> list)
	{
		// Returns the first enemy in list order whose square range contains the position; an empty
		// list or no match gives null.
		foreach (EnemyBean bean in list)
		{
			List<Vector3d> outRangePoint = HitRangeManager.GetInstance().MakeSquarePointList(bean.Position);
			if (PhysicsCalculator.GetInstance().InHitRange(outRangePoint, position))
			{
				return bean;
			}
		}
		return null;
	}
	// Playerの現在地がEnemyの反射用ラインに存在するかの判定
	public bool IsOnHitRangeLine(Vector3d position, List<EnemyBean> list)
	{
		foreach (EnemyBean bean in list)
		{
			List<Vector3d> outRangePoint = HitRangeManager.GetInstance().MakeSquarePointList(bean.Position);
			// Uses the same list order as GetRangeOutTargetEnemy and returns true as soon as the
			// position lies on any enemy's square border.
			if (PhysicsCalculator.GetInstance().IsOnLine(position, outRangePoint))
			{
				return true;
			}
		}
		return false;
	}
	// 範囲外位置を取得する
	public Vector3d GetRangeOutPosition(Vector3d position, Vector3d forward, EnemyBean bean)
	{
		// Expects the ray to cross this enemy's border, because the result's IntersectionBean is
		// read without a check.
		TemporaryIntersectionBean tempBean = GetShortestEnemyIntersection(position, forward, bean);
		return tempBean.IntersectionBean.Intersection;
	}
	// 範囲外位置を取得する
	public Vector3d GetRangeOutPosition(Vector3d position, Vector3d forward, List<EnemyBean> list)
	{
		foreach (EnemyBean bean in list)
		{
			// 対象のEnemyの判定円を取得
			List<Vector3d> outRangePoint = HitRangeManager.GetInstance().MakeSquarePointList(bean.Position);
			// Only the first enemy that contains the position is used; zero is returned when the
			// position lies in no range.
			if (PhysicsCalculator.GetInstance().InHitRange(outRangePoint, position))
			{
				TemporaryIntersectionBean tempBean = GetShortestEnemyIntersection(position, forward, bean);
				return tempBean.IntersectionBean.Intersection;
			}
		}
		// 位置が見つからない場合はゼロを返す
		return Vector3d.zero;
	}
	// 指定した位置と対象の夕HitRange範囲にいる敵の弾リストを取得する
	public List<GameObject> GetHitEnemyBullet(Vector3d position, GameObject[] bullets)
	{
		List<GameObject> rtnList = new List<GameObject>();
		foreach (GameObject bullet in bullets)
		{
			// A bullet counts as a hit when the player circle and the bullet circle overlap, using
			// the radii from GameConst.
			if (PhysicsCalculator.GetInstance().InHitFellowCircle(position, GameConst.PlayerRadius, new Vector3d(bullet.transform.position), GameConst.EnemyBulletRadius))
			{
				rtnList.Add(bullet);
			}
		}
		return rtnList;
	}
	// Stageの内部PositionからStage外への交点を算出する
	protected IntersectionBean ModifyStageInersection(Vector3d position, Vector3d forward)
	{
		// 始点に始点ベクトルを加えた値から始点を0.01刻みでズラしていく
		Vector3d pt = position + (-forward * 0.01f);
		// The point starts one step behind the given position and keeps moving back by 0.01 until
		// it is inside the stage, giving up after 1001 more steps. From there the nearest stage
		// crossing along forward is returned.
		int loopMax = 0;
		// ステージ内に入ったら終了
		while (!IsInStage(pt))
		{
			// 最大値確認
			if (loopMax > 1000)
			{
				break;
			}
			pt += (-forward * 0.01f);
			loopMax++;
		}
		
		// 現在の点から最も近い交差する点を取得する
		return GetShortestStageIntersection(pt, forward);
	}
	
	// 線分が対象の円を交差しているか判定する
	protected bool IsRayCorssCircleTarget(Vector3d start, Vector3d end, List<GameObject> list, double radius)
	{
		// Returns true at the first object whose circle of the given radius the segment crosses;
		// an empty list gives false.
		bool hit = false;
		foreach (GameObject gm in list)
		{
			if (PhysicsCalculator.GetInstance().IsCircleCorss(start, end, new Vector3d(gm.transform.position), radius))
			{
				hit = true;
				break;
			}
		}
		return hit;
	}
	
	public bool IsInStage(Vector3d position)
	{
		// Point-in-outline test against the stage points cached at construction.
		return PhysicsCalculator.GetInstance().InHitRange(stagePointList, position);
	}
}
