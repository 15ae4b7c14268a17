/*
 * Computes where a moving monster bounces next and whom it hits on the way. GetReflection picks
 * the bounce point. Piercing monsters bounce off the stage and keep a list of the enemies the ray
 * crosses. Reflecting monsters bounce off the nearest enemy inside the hit area, or else off the
 * stage. The damage methods then test each frame's position against those enemies and nearby
 * allies, adding sub-frame steps only when the DevideFrame checks have set their flags for the
 * current path. playerHitDictionary and tempPlayerBean carry state between calls until they are
 * cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterBounceController : BasicBounceController
{
	private MonsterData parameter;
	/// <summary>
	/// Model names of enemies already damaged on the current path. Entries are only ever added, so
	/// each enemy is hit at most once until ClearEnemyHitDictionary replaces the dictionary.
	/// </summary>
	private Dictionary<string, bool> playerHitDictionary = new Dictionary<string, bool>();
	/// <summary>
	/// Name and face of the enemy from the last enemy bounce. GetShortestEnemyIntersection skips
	/// that exact face, so the monster does not re-hit the surface it has just left.
	/// </summary>
	private TemporaryReflectionEnemyBean tempPlayerBean;
	/// <summary>
	/// Multiplies delta when estimating travel, so the sub-frame checks compare two frames of
	/// movement against the size of the target.
	/// </summary>
	private double compCoeff = 2f;
	/// <summary>
	/// Set by DevideFrameHitEnemyCheck and read by GetPierceHitEnemyList; the friend flag below
	/// pairs the same way with DevideFrameHitFriendCheck and GetFriendFireList.
	/// </summary>
	private bool isDevideFrameHitEnemyCheck;
	private bool isDevideFrameHitFriendCheck;
	private BounceController bounce;
	private Logger logger;
	
	public MonsterBounceController (MonsterData parameter)
	{
		this.parameter = parameter;
	}
	public MonsterBounceController (MonsterData parameter,Logger logger)
	{
		this.parameter = parameter;
		this.logger = logger;
	}
	

	#region Enemy Refraction Calc
	/// <summary>
	/// Casts a ray from position to the ray end along forward and gathers every enemy it crosses.
	/// It drops the face remembered in tempPlayerBean, then returns the crossing that
	/// PhysicsCalculator picks as shortest from position.
	/// </summary>
	public TemporaryIntersectionBean GetShortestEnemyIntersection (Vector3d position, Vector3d forward, List<EnemyBean> enemyList)
	{
		Vector3d rayPost1 = position;
		Vector3d rayPost2 = PhysicsCalculator.GetInstance ().GetRayEndPosition (position, forward);
		
		Dictionary<string, List<IntersectionBean>> IBItemlist = new Dictionary<string, List<IntersectionBean>> ();
		Dictionary<string, EnemyBean> EnemyList = new Dictionary<string, EnemyBean> ();
		foreach (EnemyBean temp in enemyList) {
			List<IntersectionBean> intersectionList = PhysicsCalculator.GetInstance ().GetEnemyIntersectionList (rayPost1, rayPost2, temp.Position);
			if (intersectionList.Count == 0) {
				continue;
			}			
			// Both dictionaries are keyed by ModelName, so enemy model names must be distinct:
			// Dictionary.Add throws on a repeated key.
			IBItemlist.Add (temp.ModelName, intersectionList);
			EnemyList.Add (temp.ModelName, temp);
		}

		List<TemporaryIntersectionBean> tempList = new List<TemporaryIntersectionBean> ();
		foreach (KeyValuePair<string, List<IntersectionBean>> item in IBItemlist) {
			foreach (IntersectionBean ib in item.Value) {
				// An enemy whose only crossing is the remembered face drops out entirely, which
				// lets the monster move away from an enemy it just bounced off.
				if (IsSameRelflectionEnemy (item.Key, ib.Direction)) {
					continue;
				}
				tempList.Add (new TemporaryIntersectionBean (EnemyList [item.Key], ib));
			}
		}
		return PhysicsCalculator.GetInstance ().GetShortestIntersection (position, tempList);		
	}

	/// <summary>
	/// Returns the next bounce as a bean whose Intersection and Refraction the caller uses to turn
	/// and move. The Reflect branch also updates or clears tempPlayerBean as a side effect.
	/// </summary>
	public BounceBean GetReflection (Vector3d position, Vector3d forward, List<EnemyBean> enemyList)
	{
		BounceBean bounceBean = null;
		Vector3d reflection = Vector3d.zero;

		switch (parameter.AdvanceType) {
		case AdvanceType.Pierce:

			List<TemporaryIntersectionBean> IBItemlist = GetEnemyIntersectionList(position,forward,enemyList);
			IntersectionBean StageTarget = GetStageIntersection (position, forward);
			
			if (StageTarget == null) {
				// When the ray finds no stage intersection, ModifyStageInersection supplies the
				// stage point used for the reflection below.
				StageTarget = ModifyStageInersection (position, forward);
			}

			reflection = PhysicsCalculator.GetInstance ().GetReflectionVector (StageTarget.Direction, forward);
			// A Pierce monster never stops at an enemy: it bounces off the stage and carries the
			// crossed enemies along for GetPierceHitEnemyList.
			bounceBean = new PierceBounceInfo (StageTarget.Direction, StageTarget.Intersection, reflection,BounceTarget.Stage,IBItemlist);

			break;
		case AdvanceType.Reflect:
		default:
			
			TemporaryIntersectionBean target = GetShortestEnemyIntersection (position, forward, enemyList);
			if (target != null) {
				//ヒットエリア
				List<Vector3d> hitArea = StageRangeManager.GetInstance ().GetStagePointList ();
				// A nearest enemy hit that lies outside the stage hit area counts as no hit, so
				// the stage bounce is used instead.
				if (!PhysicsCalculator.GetInstance ().InHitRange (hitArea, target.IntersectionBean.Intersection)) {
					target = null;
				}
			}
			
			// 敵に当たらないなら、ステージに当たり判定
			if (target == null) {
		
				IntersectionBean StageTarget2 = GetStageIntersection (position, forward);
				if (StageTarget2 == null) {
					StageTarget2 = ModifyStageInersection (position, forward);
				}
				
				reflection = PhysicsCalculator.GetInstance ().GetReflectionVector (StageTarget2.Direction, forward);		
				bounceBean = new StageBounceInfo (StageTarget2.Direction, StageTarget2.Intersection, reflection, BounceTarget.Stage);
				// A stage bounce forgets the last enemy face, so the next path may hit any enemy
				// again.
				ClearTemporaryReflectionEnemyBean ();
				
			} else {
				
				// 敵にあたる通常反射
				reflection = PhysicsCalculator.GetInstance ().GetReflectionVector (target.IntersectionBean.Direction, forward);		
				bounceBean = new EnemyBounceInfo (target.IntersectionBean.Intersection, reflection, BounceTarget.Enemy, target.EnemyBean);
				// Remembered so that the next GetReflection call, made from this intersection
				// point, does not pick the same enemy face again.
				SaveTemporaryReflectionEnemyBean (target.EnemyBean.ModelName, target.IntersectionBean.Direction);
			}
			break;
		}
		
		return bounceBean;
	}
	
	#endregion
	
	#region Damage Calc

	/// <summary>
	/// bean must be a PierceBounceBean, as built for Pierce monsters; any other bean fails the cast
	/// here.
	/// </summary>
	public List<EnemyBean> GetPierceHitEnemyList (Vector3d position, Vector3d forward, double speed, double delta, BounceBean bean)
	{
		List<EnemyBean> hitEnemyList = new List<EnemyBean> ();
		PierceBounceBean pierceBean = (PierceBounceBean)bean;

		// 敵レイ当たり判定
		logger.Log("敵の当たり判定開始");
		foreach (TemporaryIntersectionBean temp in pierceBean.IntersectionBeanList) {
			EnemyBean enemy = temp.EnemyBean;
			
			logger.Log("  >> 敵の名前:"+enemy.ModelName+" 敵の位置:"+enemy.Position);
			// 当たり判定処理
			List<Vector3d> enemyHitRenge = HitRangeManager.GetInstance ().MakeSquarePointList (enemy.Position);
			
			// 判定済みか判定
			bool hasHitPlayer = false;
			if (playerHitDictionary.ContainsKey (enemy.ModelName)) {
				hasHitPlayer = playerHitDictionary [enemy.ModelName];
			}
			logger.Log("  >> すでにヒット判定済み:"+hasHitPlayer);
			
			// Pierceの当たり
			if (!hasHitPlayer && PhysicsCalculator.GetInstance ().InHitRange (enemyHitRenge, position)) {
				logger.Log("  >> HIT判定!!");
				playerHitDictionary.Add (enemy.ModelName, true);
				hitEnemyList.Add (enemy);
			}
			
			// フレーム分割で当たったか判定
			logger.Log("フレーム分割で当たり判定開始");
			// Sub-frame steps split the frame's travel into DividePerFrame equal steps and test
			// each point ahead. For example, with 4 steps and a travel of 0.8, the points 0.2,
			// 0.4, 0.6 and 0.8 ahead are checked. The ContainsKey test skips an enemy that was
			// just hit by the direct test above.
			if (!hasHitPlayer && isDevideFrameHitEnemyCheck && !playerHitDictionary.ContainsKey (enemy.ModelName)) {
				
				Vector3d rayPosition = position;
				Vector3d moveDistance = forward * speed * delta / GameConst.DividePerFrame;
				for (int i = 0; i < (int)GameConst.DividePerFrame; i++) {
					rayPosition += moveDistance;
					if (PhysicsCalculator.GetInstance ().InHitRange (enemyHitRenge, rayPosition)) {
						logger.Log("  >> フレーム分割でHIT!!");
						playerHitDictionary.Add (enemy.ModelName, true);
						hitEnemyList.Add (enemy);
						break;
					}
				}					
			}
			logger.Log("フレーム分割で当たり判定終了");
		}
		logger.Log("敵の当たり判定終了");
		return hitEnemyList;
	}
	
	/// <summary>
	/// Returns the allies whose circle of PlayerRadius around their transform holds the current
	/// position, or, when isDevideFrameHitFriendCheck is set, one of the sub-frame points ahead.
	/// Keys are GameObject names, so ally names must be distinct.
	/// </summary>
	public Dictionary<string, GameObject> GetFriendFireList (Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players)
	{
		Dictionary<string, GameObject> friendFireList = new Dictionary<string, GameObject> ();
		
		// 当たり判定
		foreach (GameObject temp in players) {
			
			if (PhysicsCalculator.GetInstance ().InHitCircle (position, new Vector3d (temp.transform.position), GameConst.PlayerRadius)) {
				friendFireList.Add (temp.name, temp);
			}

			// フレーム分割で当たったか判定
			if (isDevideFrameHitFriendCheck && !friendFireList.ContainsKey (temp.name)) {
				Vector3d rayPosition = position;
				Vector3d moveDistance = forward * speed * delta / GameConst.DividePerFrame;
				
				for (int i = 0; i < (int)GameConst.DividePerFrame; i++) {
					rayPosition += moveDistance;
					
					if (PhysicsCalculator.GetInstance ().InHitCircle (rayPosition, new Vector3d (temp.transform.position), GameConst.PlayerRadius)) {
						friendFireList.Add (temp.name, temp);
						break;
					}
				}
			}
		}
		return friendFireList;		
	}
	
	/// <summary>
	/// Turns sub-frame friend checks on only when the current path's ray crosses some ally circle
	/// and two frames of travel exceed PlayerRadius. For example, speed 10, delta 0.02 and a unit
	/// forward give 0.4, which exceeds a radius of 0.3.
	/// </summary>
	public void DevideFrameHitFriendCheck (Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players)
	{
		Vector3d frontPosition = PhysicsCalculator.GetInstance ().GetRayEndPosition (position, forward);	
		bool hasCross = IsRayCorssCircleTarget (position, frontPosition, players, GameConst.PlayerRadius);
		if (!hasCross) {
			isDevideFrameHitFriendCheck = false;
			return;
		}
		
		// フレーム分割判定
		Vector3d speedPosition = position + forward * speed * (delta * compCoeff);		
		double moveDistance = Vector3d.Distance (position, speedPosition);
		double squareLength = GameConst.PlayerRadius;
		isDevideFrameHitFriendCheck = (moveDistance > squareLength) ? true : false;
		return;
	}
	
	/// <summary>
	/// Applies the same test to enemies, but only for Pierce monsters whose path crosses at least
	/// one enemy. Here the threshold is the side of the square hit area, measured between its first
	/// two points.
	/// </summary>
	public void DevideFrameHitEnemyCheck (Vector3d position, Vector3d forward, double speed, double delta, BounceBean bean)
	{
		if (parameter.AdvanceType != AdvanceType.Pierce) {
			isDevideFrameHitEnemyCheck = false;
			return;
		}
		
		PierceBounceBean bounceBean = (PierceBounceBean)bean;
		if (bounceBean.IntersectionBeanList == null || bounceBean.IntersectionBeanList.Count == 0) {
			isDevideFrameHitEnemyCheck = false;
			return;
		}
		
		// フレーム分割判定
		Vector3d speedPosition = position + forward * speed * (delta * compCoeff);		
		double moveDistance = Vector3d.Distance (position, speedPosition);
		List<Vector3d> hitCheckList = HitRangeManager.GetInstance ().MakeSquarePointList (position);
		double squareLength = Vector3d.Distance (hitCheckList [0], hitCheckList [1]);
		isDevideFrameHitEnemyCheck = (moveDistance > squareLength) ? true : false;
		return;
	}
	#endregion
	
	/// <summary>
	/// Called once per new path, so every enemy can be hit again after a bounce.
	/// </summary>
	public void ClearEnemyHitDictionary ()
	{
		playerHitDictionary = new Dictionary<string, bool> ();
	}
	
	public void ClearTemporaryReflectionEnemyBean ()
	{
		tempPlayerBean = null;
	}
	
	public void SaveTemporaryReflectionEnemyBean (string name, IntersectionDirection direction)
	{
		tempPlayerBean = new TemporaryReflectionEnemyBean (name, direction);
	}
	
	private bool IsSameRelflectionEnemy (string name, IntersectionDirection direction)
	{
		if (tempPlayerBean == null)
			return false;
		
		return (tempPlayerBean.Name == name && tempPlayerBean.Direction == direction);
	}
	
	/// <summary>
	/// Forwards to the base overload, passing this monster's advance type.
	/// </summary>
	public Vector3d GetOutRangePosition(Vector3d position,Vector3d forward,List<EnemyBean> enemyList){
		return GetOutRangePosition (parameter.AdvanceType,position,forward,enemyList);
	}
}
