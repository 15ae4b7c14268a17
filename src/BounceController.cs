/*
 * Works out where a moving shot goes next and what it touches on the way, for the attack type
 * given at construction. GetReflection picks the bounce. Pierce and thrust shots bounce off the
 * stage and carry every enemy the ray crosses. Reflecting shots bounce off the nearest enemy
 * inside the stage area, or else off the stage. Between calls the controller keeps per-shot state:
 * the last enemy face bounced off, the enemies already hit, the captured items, and three flags
 * that switch on frame subdivision. The Devide/Divide*Check methods set those flags, and the hit
 * methods read whatever value the last check left.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 反射管理クラス
 */
public class BounceController : BasicBounceController {

	/**
	 * 進行タイプ
	 */
	private AdvanceType advanceType;
	
	/**
	 * ヒットした敵のdic
	 */
	private Dictionary<string, bool> enemyHitDictionary = new Dictionary<string, bool>();
	
	/**
	 * 一時保存した、反射した敵 
	 * 貫通の物に同じ判定が起こるのに反射でも起きたら嫌なので
	 */
	private TemporaryReflectionEnemyBean tempEnemyBean;
	
	/**
	 * 分割したかどうかの判定
	 */
	private bool isDevideFrameHitEnemyCheck;
	/// <summary>
	/// The enemy, friend and item flags each start false. Each is set only by its matching check
	/// method and read by GetPierceHitEnemyList, GetFriendFireList or GetCapturedItem respectively.
	/// </summary>
	private bool isDevideFrameHitFriendCheck;
	private bool isDivideFrameHitItemCheck;
	
	/**
	 * 捕獲したアイテムのを保存しておくため
	 */
	private Dictionary<string, GameObject> tempCapturedItemDictionary;
	
	/**
	 * ログ処理
	 */
	private Logger logger;
	
	/**
	 * 補正値
	 */
	private double compCoeff = 2.0;

	/**
	 * 進行タイプでコンストラクタを分ける
	 */
	public BounceController(AdvanceType type) {
		// The logger stays null with this constructor, so ClearEnemyHitDictionary throws
		// NullReferenceException unless the logging constructor was used.
		this.advanceType = type;
	}
	
	/**
	 * ログつきのコンストラクタ
	 * 変数の値が常に欲しい場合はこっちを使う
	 */
	public BounceController(AdvanceType type, Logger logger) {
		// With a logger, GetPierceHitEnemyList traces each enemy's name, position and hit result,
		// and ClearEnemyHitDictionary logs its reset.
		this.advanceType = type;
		this.logger = logger;
	}

	/**
	 * 最も近い敵のIntersectionを取得
	 * 該当の敵がいない場合はnull
	 */
	public TemporaryIntersectionBean GetShortestEnemyIntersection(Vector3d position, Vector3d forward, List<EnemyBean> enemyList) {
		
		var startPosition = position;
		// The ray runs from position to an end point computed from forward. Every enemy sphere
		// test below uses this same segment.
		var endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
		
		var hitEnemyDictionary = new Dictionary<string, List<IntersectionBean>>();
		var enemyDictionary = new Dictionary<string, EnemyBean>();
		
		// 敵のループ
		foreach (var enemy in enemyList) {
			
			//　敵の重心の位置
			var enemyPosition = enemy.Position;
			
			// 進行ベクトルの直線と敵の当たり判定の球の交差する部分の座標を求める
			var intersectionList = PhysicsCalculator.GetInstance().GetEnemyIntersectionList(startPosition, endPosition, enemyPosition);
			
			// Enemies whose sphere the ray misses are dropped here, before any distance
			// comparison.
			if (intersectionList.Count == 0) {
				continue;
			}
			
			// ModelName is the key in both dictionaries, so two enemies with the same name in
			// enemyList make Add throw ArgumentException.
			hitEnemyDictionary.Add(enemy.ModelName, intersectionList);
			enemyDictionary.Add(enemy.ModelName, enemy);
		}
		
		// 直前に反射した敵の除去
		var intersectionBeanList = new List<TemporaryIntersectionBean>();
		foreach (var enemy in hitEnemyDictionary) {
			foreach (var v in enemy.Value) {
				// An intersection is excluded only when both the enemy name and the face direction
				// match the saved bounce. Other intersections with that same enemy stay eligible.
				if (!IsSameRelflectionEnemy(enemy.Key, v.Direction)) {
					intersectionBeanList.Add(new TemporaryIntersectionBean(enemyDictionary[enemy.Key], v));
				}
			}
		}

		// 近いかどうか
		return PhysicsCalculator.GetInstance().GetShortestIntersection(position, intersectionBeanList);
	}
	
	/**
	 * 反射先の情報を取得
	 */
	public BounceBean GetReflection(Vector3d position, Vector3d forward, List<EnemyBean> enemyList) {
		
		// 返却用のデータを用意
		BounceBean bean = null;
		
		// 反射先でベクトル方向を変える配列
		var vector = Vector3d.zero;
		
		// 攻撃の種類で処理を変える
		switch (advanceType) {
		
		// 貫通
		case AdvanceType.Pierce:
		// Pierce and Thrust share this path. All enemy intersections along the ray go into the
		// result, and the bounce itself is always off the stage.
		case AdvanceType.Thrust:
			
			/**
			 * 貫通は常に全ての敵のヒット判定に当たる
			 */
			var enemyBeanList = GetEnemyIntersectionList(position, forward, enemyList);
			/**
			 * 貫通なら全方位にわたって当たり判定が必要
			 * イメージは反射と逆
			 */
			var intersectionBean = GetStageIntersection(position, forward);

			// When GetStageIntersection returns null, the base class's ModifyStageInersection
			// supplies the intersection used for the bounce.
			if (intersectionBean == null) {
				intersectionBean = ModifyStageInersection(position, forward);
			}
			
			// 当たったステージの壁に対するベクトル反射を求める
			vector = PhysicsCalculator.GetInstance().GetReflectionVector(intersectionBean.Direction, forward);
			
			// The target is Stage even when enemies were crossed; the crossed enemies travel in
			// the bean's list instead.
			bean = new PierceBounceInfo(intersectionBean.Direction, intersectionBean.Intersection, vector, BounceTarget.Stage, enemyBeanList);
			
			break;

		// 反射
		case AdvanceType.Reflect:
		// Any advance type other than Pierce and Thrust falls through to reflecting behaviour.
		default:

			/**
			 * 直前に反射した敵は除去
			 * ステージで反射処理がされていたら問題ない
			 */
			var tempEnemyBeanIntersection = GetShortestEnemyIntersection (position, forward, enemyList);
			
			/**
			 * ステージの当たり判定と比較する必要がある
			 * 通常は進行不能のステージによる当たり判定が優先されることはほとんどない
			 * 移動先絶対風だと優先されることがある
			 */
			if (tempEnemyBeanIntersection != null) {
				var stagePointList = StageRangeManager.GetInstance ().GetStagePointList ();
				// An enemy hit whose intersection point lies outside the stage point list is
				// discarded, which hands the bounce to the stage branch below.
				if (!PhysicsCalculator.GetInstance ().InHitRange (stagePointList, tempEnemyBeanIntersection.IntersectionBean.Intersection)) {
					tempEnemyBeanIntersection = null;
				}
			}
	
			if (tempEnemyBeanIntersection == null) {
				/**
				 * 反射対象が敵ではなくステージ
				 */
				var stageIntersection = GetStageIntersection (position, forward);
				
				if (stageIntersection == null) {
					stageIntersection = ModifyStageInersection(position, forward);
				}
				
				// 当たったステージの壁に対するベクトル反射を求める
				vector = PhysicsCalculator.GetInstance ().GetReflectionVector (stageIntersection.Direction, forward);
				
				// Bouncing off the stage forgets the saved enemy face, so that face can stop the
				// shot again on a later reflection.
				bean = new StageBounceInfo (stageIntersection.Direction, stageIntersection.Intersection, vector, BounceTarget.Stage);
				
				// 一時データもクリア
				ClearTemporaryReflectionEnemyBean ();
			} else {
				/**
				 * 反射対象が敵
				 */
				// 敵の進行ベクトルの反射も求める
				vector = PhysicsCalculator.GetInstance().GetReflectionVector(tempEnemyBeanIntersection.IntersectionBean.Direction, forward);
				// The bean carries the enemy itself along with the bounce point and the reflected
				// vector. The save that follows makes the next GetShortestEnemyIntersection skip
				// this enemy face, so a ray leaving from it is not stopped by it again at once.
				bean = new EnemyBounceInfo(tempEnemyBeanIntersection.IntersectionBean.Intersection, vector, BounceTarget.Enemy, tempEnemyBeanIntersection.EnemyBean);

				// 一時的に直前にあたった敵のデータを保存しておく
				SaveTemporaryReflectionEnemyBean(tempEnemyBeanIntersection.EnemyBean.ModelName, tempEnemyBeanIntersection.IntersectionBean.Direction);
			}
			
			break;
		}
		
		return bean;
	}

	/**
	 * オーラエフェクト用に反射先の情報を取得
	 * 直前に反射した敵の一時データは更新しない
	 */
	public BounceBean GetReflectionForAuraEffect(Vector3d position, Vector3d forward, List<EnemyBean> enemyList) {
		// 返却用のデータを用意
		BounceBean bean = null;

		// 反射先でベクトル方向を変える配列
		var vector = Vector3d.zero;

		// 攻撃の種類で処理を変える
		switch (advanceType) {
			// 貫通
		case AdvanceType.Pierce:
		case AdvanceType.Thrust:

			/**
			 * 貫通は常に全ての敵のヒット判定に当たる
			 */
			var enemyBeanList = GetEnemyIntersectionList(position, forward, enemyList);
			/**
			 * 貫通なら全方位にわたって当たり判定が必要
			 * イメージは反射と逆
			 */
			var intersectionBean = GetStageIntersection(position, forward);

			if (intersectionBean == null) {
				intersectionBean = ModifyStageInersection(position, forward);
			}

			// 当たったステージの壁に対するベクトル反射を求める
			vector = PhysicsCalculator.GetInstance().GetReflectionVector(intersectionBean.Direction, forward);

			bean = new PierceBounceInfo(intersectionBean.Direction, intersectionBean.Intersection, vector, BounceTarget.Stage, enemyBeanList);

			break;

			// 反射
		case AdvanceType.Reflect:
		default:

			/**
			 * 直前に反射した敵は除去
			 * ステージで反射処理がされていたら問題ない
			 */
			var tempEnemyBeanIntersection = GetShortestEnemyIntersection (position, forward, enemyList);

			/**
			 * ステージの当たり判定と比較する必要がある
			 * 通常は進行不能のステージによる当たり判定が優先されることはほとんどない
			 * 移動先絶対風だと優先されることがある
			 */
			if (tempEnemyBeanIntersection != null) {
				var stagePointList = StageRangeManager.GetInstance ().GetStagePointList ();
				if (!PhysicsCalculator.GetInstance ().InHitRange (stagePointList, tempEnemyBeanIntersection.IntersectionBean.Intersection)) {
					tempEnemyBeanIntersection = null;
				}
			}

			// Unlike GetReflection, neither branch saves or clears tempEnemyBean, so calling this
			// between two GetReflection calls does not change what the second one returns. It
			// still reads the saved face through GetShortestEnemyIntersection.
			if (tempEnemyBeanIntersection == null) {
				/**
				 * 反射対象が敵ではなくステージ
				 */
				var stageIntersection = GetStageIntersection (position, forward);

				if (stageIntersection == null) {
					stageIntersection = ModifyStageInersection(position, forward);
				}

				// 当たったステージの壁に対するベクトル反射を求める
				vector = PhysicsCalculator.GetInstance ().GetReflectionVector (stageIntersection.Direction, forward);

				bean = new StageBounceInfo (stageIntersection.Direction, stageIntersection.Intersection, vector, BounceTarget.Stage);
			} else {
				/**
				 * 反射対象が敵
				 */
				// 敵の進行ベクトルの反射も求める
				vector = PhysicsCalculator.GetInstance().GetReflectionVector(tempEnemyBeanIntersection.IntersectionBean.Direction, forward);
				bean = new EnemyBounceInfo(tempEnemyBeanIntersection.IntersectionBean.Intersection, vector, BounceTarget.Enemy, tempEnemyBeanIntersection.EnemyBean);
			}

			break;
		}

		return bean;
	}
	
	/**
	 * 貫通（Target）したか判定する
	 */
	public List<EnemyBean> GetPierceHitEnemyList(Vector3d position, Vector3d forward, double speed, double delta, BounceBean bean) {
		
		var targetList = new List<EnemyBean>();
		// The cast throws InvalidCastException unless bean is a PierceBounceBean.
		var pierceBean = (PierceBounceBean) bean;
		
		if (logger != null) logger.Log("敵の当たり判定開始");
		
		foreach (var intersectionBean in pierceBean.IntersectionBeanList) {
			
			// 敵のデータを取得
			var enemyBean = intersectionBean.EnemyBean;

			// 敵の名前と位置をログに出す
			if (logger != null) logger.Log ("  >> 敵の名前:" + enemyBean.ModelName + " 敵の位置:" + enemyBean.Position);
			
			// ヒット判定用の四角を作成
			var stagePointList = HitRangeManager.GetInstance().MakeSquarePointList(enemyBean.Position);
			
			// 一度ヒット判定をぶっけた相手はやらない
			var flag = false;
			// Only true is ever stored, so the presence of a name is what matters. Entries stay
			// until ClearEnemyHitDictionary, which means each enemy is returned at most once until
			// then.
			if (enemyHitDictionary.ContainsKey(enemyBean.ModelName)) {
				flag = enemyHitDictionary[enemyBean.ModelName];
			}
			
			if (logger != null) logger.Log("  >> すでにヒット判定済み:" + flag);

			// 当たったら敵のBeanとして返す
			if (!flag && PhysicsCalculator.GetInstance().InHitRange(stagePointList, position)) {
				if (logger != null) logger.Log("  >> HIT判定!!");
				// flag being false means the name is absent, so this Add does not throw. The
				// frame-split test below is skipped for this enemy because its name is now
				// present.
				enemyHitDictionary.Add(enemyBean.ModelName, true);
				targetList.Add(enemyBean);
			}
			
			if (logger != null) logger.Log("フレーム分割で当たり判定開始");			
			
			// 当たり判定でできなかった場合はフレーム分割で判定
			if (!flag && isDevideFrameHitEnemyCheck && !enemyHitDictionary.ContainsKey(enemyBean.ModelName)) {
				
				// 分割した位置
				var dividePosition = position;
				
				// スピードと経過時間と反射した方向ベクトルを考慮して、分割した位置を更新していく
				var divideFramePosition = forward * speed * delta / GameConst.DividePerFrame;
				
				// フレーム分割で判定
				for (int i = 0; i < GameConst.DividePerFrame; i++) {
					
					// 分割した位置を進める
					dividePosition = dividePosition + divideFramePosition;
					// Step i tests position + forward*speed*delta*(i+1)/DividePerFrame, so the
					// last step reaches the full one-frame move. With 4 steps, the tests fall at a
					// quarter, a half, three quarters and the whole distance. This runs only when
					// the direct test missed, the enemy flag is set and the name is not yet
					// recorded.
					if (PhysicsCalculator.GetInstance().InHitRange(stagePointList, dividePosition)) {
						if (logger != null) logger.Log("  >> フレーム分割でHIT!!");
						// Stopping at the first hit records the enemy once and skips the remaining
						// steps.
						enemyHitDictionary.Add(enemyBean.ModelName, true);
						targetList.Add(enemyBean);
						break;
					}
				}
			}
			
			if (logger != null) logger.Log("フレーム分割で当たり判定終了");
		}
		
		if (logger != null) logger.Log("敵の当たり判定終了");
		
		return targetList;
	}

	/**
	 * フレンドファイアの発動対象を返す
	 */
	public Dictionary<string, GameObject> GetFriendFireList(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players) {
		
		// 返却用の配列
		var friendFireList = new Dictionary<string, GameObject>();
		
		// Each player is first tested at position against a circle of PlayerRadius. If that misses
		// and the friend flag is set, it is tested at subdivided points along this frame's move.
		// Players are keyed by GameObject name, so two players with the same name make Add throw.
		foreach (var player in players) {
			
			// プレイヤーのヒット判定を作成
			if (PhysicsCalculator.GetInstance().InHitCircle(position, new Vector3d(player.transform.position), GameConst.PlayerRadius)) {
				friendFireList.Add(player.name, player);
			}
			
			// フレーム分割もやる
			if (isDevideFrameHitFriendCheck && !friendFireList.ContainsKey(player.name)) {
				
				// 分割した位置
				var dividePosition = position;
				
				// スピードと経過時間と反射した方向ベクトルを考慮して、分割した位置を更新していく
				var divideFramePosition = forward * speed * delta / GameConst.DividePerFrame;
				
				// フレーム分割で判定
				for (int i = 0; i < GameConst.DividePerFrame; i++) {
					
					// 分割した位置を進める
					dividePosition = dividePosition + divideFramePosition;
					if (PhysicsCalculator.GetInstance().InHitCircle(dividePosition, new Vector3d(player.transform.position), GameConst.PlayerRadius)) {
						friendFireList.Add(player.name, player);
						break;
					}
				}
			}
		}
		
		return friendFireList;
	}
	
	/**
	 * アイテム捕獲のリスト
	 */
	public Dictionary<string, GameObject> GetCapturedItem(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> items) {
		
		// 返却用の配列
		var capturedItem = new Dictionary<string, GameObject>();
		
		// Uses the same two-stage circle test as GetFriendFireList, with ItemRadius and the item
		// flag. Two items with the same name make Add throw.
		foreach (var item in items) {
			
			// アイテムのヒット判定を作成
			if (PhysicsCalculator.GetInstance().InHitCircle(position, new Vector3d(item.transform.position), GameConst.ItemRadius)) {
				capturedItem.Add(item.name, item);
			}
			
			// フレーム分割もやる
			if (isDivideFrameHitItemCheck && !capturedItem.ContainsKey(item.name)) {

				// 分割した位置
				var dividePosition = position;
				
				// スピードと経過時間と反射した方向ベクトルを考慮して、分割した位置を更新していく
				var divideFramePosition = forward * speed * delta / GameConst.DividePerFrame;
				
				// フレーム分割で判定
				for (int i = 0; i < GameConst.DividePerFrame; i++) {
					
					// 分割した位置を進める
					dividePosition = dividePosition + divideFramePosition;
					if (PhysicsCalculator.GetInstance().InHitCircle(dividePosition, new Vector3d(item.transform.position), GameConst.ItemRadius)) {
						capturedItem.Add(item.name, item);
						break;
					}
				}
			}
		}
		
		return capturedItem;
	}

	/**
	 * アイテムをフレーム分割で取得できるかどうか
	 */
	public void DivideFrameHitItemCheck(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> items) {
		
		// レイの終端位置を取得
		var endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
		
		// レイターゲットと敵の当たり判定の交差判定
		var isRayCorssCircleTarget = IsRayCorssCircleTarget(position, endPosition, items, GameConst.ItemRadius);
		
		// If the ray crosses no item circle, subdivision is switched off and the speed test is
		// skipped.
		if (!isRayCorssCircleTarget) {
			// 当たり判定から見てアイテムを分割したかどうか
			// この時点で交差していなければそもそもフレーム分割もしない
			isDivideFrameHitItemCheck = false;
			return;
		}
		
		// 半径をスピードと経過時間と反射した方向と考慮して、進行したい値をセットする補正値を乗算
		var endPosition2 =  position + forward * speed * (delta * compCoeff);
		
		// 現在の位置から進行したい値だけ進んだ位置までの距離を取得
		var distance = Vector3d.Distance(position, endPosition2);
		
		// アイテムのコリジョン半径
		var collisionRadius = GameConst.ItemRadius;
		
		// 当たり判定から見てアイテムを分割するかどうか
		isDivideFrameHitItemCheck = (distance > collisionRadius ? true : false);
	}
	
	/**
	 * 味方がフレーム分割で当たるかどうか
	 */
	public void DevideFrameHitFriendCheck(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players) {
		
		// レイの終端位置を取得
		var endPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);
		
		// レイターゲットと敵の当たり判定の交差判定
		var isRayCorssCircleTarget = IsRayCorssCircleTarget(position, endPosition, players, GameConst.PlayerRadius);
		
		// Same rule as the item check, using PlayerRadius against the player list.
		if (!isRayCorssCircleTarget) {
			// 当たり判定から見て味方のプレイヤーを分割したかどうか
			// この時点で交差していなければそもそもフレーム分割もしない
			isDevideFrameHitFriendCheck = false;
			return;
		}
		
		// 半径をスピードと経過時間と反射した方向と考慮して、進行したい値をセットする補正値を乗算
		var endPosition2 =  position + forward * speed * (delta * compCoeff);
		
		// 現在の位置から進行したい値だけ進んだ位置までの距離を取得
		var distance = Vector3d.Distance(position, endPosition2);
		
		// プレイヤーのコリジョン半径
		var collisionRadius = GameConst.PlayerRadius;
		
		// 当たり判定から見て味方のプレイヤーを分割するかどうか
		isDevideFrameHitFriendCheck = (distance > collisionRadius ? true : false);
	}
	
	/**
	 * 敵がフレーム分割で当たるかどうか
	 *
	 */
	public void DevideFrameHitEnemyCheck(Vector3d position, Vector3d forward, double speed, double delta, BounceBean bean) {
		
		// Reflecting shots never use enemy subdivision, and returning here also keeps non-pierce
		// beans away from the cast below.
		if (advanceType == AdvanceType.Reflect) {
			// 当たり判定から見て敵を分割したかどうか
			isDevideFrameHitEnemyCheck = false;
			return;
		}
		
		// Throws InvalidCastException for any bean that is not a PierceBounceBean.
		var pierceBounceBean = (PierceBounceBean) bean;
		
		if (pierceBounceBean.IntersectionBeanList == null || pierceBounceBean.IntersectionBeanList.Count == 0) {
			// 当たり判定から見て敵を分割したかどうか
			// この時点で交差していなければそもそもフレーム分割もしない
			isDevideFrameHitEnemyCheck = false;
			return;
		}
		
		// 半径をスピードと経過時間と反射した方向と考慮して、進行したい値をセットする補正値を乗算
		var endPosition2 =  position + forward * speed * (delta * compCoeff);
		
		// 現在の位置から進行したい値だけ進んだ位置までの距離を取得
		var distance = Vector3d.Distance(position, endPosition2);
		
		// ヒットゾーン用の正方形の領域
		var squarePointList = HitRangeManager.GetInstance().MakeSquarePointList(position);
		// The distance between the first two points of the square built around position stands in
		// for the enemy hit size. The flag turns on when the doubled frame move is longer than
		// that.
		var hitZoneCollisionRadius = Vector3d.Distance(squarePointList[0], squarePointList[1]);
		
		// 当たり判定から見て敵を分割するかどうか
		isDevideFrameHitEnemyCheck = (distance > hitZoneCollisionRadius ? true : false);
	}
	
	/**
	 * ヒットした敵のディクショナリをクリア
	 */
	public void ClearEnemyHitDictionary() {
		logger.Log (">>> 敵ヒット管理ディクショナリをクリア!");
		// A new dictionary replaces the old one, so every enemy can be returned again by
		// GetPierceHitEnemyList.
		this.enemyHitDictionary = new Dictionary<string, bool>();
	}

	/**
	 * 一時保存しておいた敵のBeanをクリア
	 */
	public void ClearTemporaryReflectionEnemyBean() {
		this.tempEnemyBean = null;
	}
	
	/**
	 * 直前に反射した敵を保存しておく
	 */
	public void SaveTemporaryReflectionEnemyBean(string name, IntersectionDirection direction) {
		// Only the name and the face direction are kept; IsSameRelflectionEnemy compares both.
		this.tempEnemyBean = new TemporaryReflectionEnemyBean(name, direction);
	}
	
	/**
	 * 直前に反射した敵と同じかどうか
	 */
	private bool IsSameRelflectionEnemy(string name, IntersectionDirection direction) {
		
		if (tempEnemyBean == null) {
			return false;
		}
		
		return tempEnemyBean.Name == name && tempEnemyBean.Direction == direction;
	}
	
	/**
	 * 一時的に捕獲したアイテムを保存
	 */
	public void SaveTemporaryCapturedItem(Dictionary<string, GameObject> dict) {
		// The dictionary is stored by reference, so later changes the caller makes to it are
		// visible through GetTemporaryCapturedItem.
		this.tempCapturedItemDictionary = dict;
	}
	
	/**
	 * 一時的に捕獲したアイテムをクリア
	 */
	public void ClearTemporaryCapturedItem() {
		// The field starts null; after this call it is an empty dictionary instead.
		this.tempCapturedItemDictionary = new Dictionary<string, GameObject>();
	}
	
	/**
	 * 一時的に捕獲したアイテムを取得
	 */
	public Dictionary<string, GameObject> GetTemporaryCapturedItem() {
		return tempCapturedItemDictionary;
	}
	
	/**
	 * 一時的に捕獲したアイテムのタイプを取得
	 */
	public ItemType GetTemporaryCapturedItemType() {
		
		GameObject item = null;
		
		// Only the first entry is used; any other captured items are ignored. The field must first
		// be set by SaveTemporaryCapturedItem or ClearTemporaryCapturedItem, because foreach over
		// a null field throws NullReferenceException.
		foreach (KeyValuePair<string, GameObject> entry in tempCapturedItemDictionary) {
			item = entry.Value;
			break;
		}
		
		ItemModelBean bean = ItemManager.GetInstance().GetItemModelBean(item);
		
		return bean.ItemData.ItemType;
	}

	/**
	 * 敵の重力バリアに入っているかどうか
	 */
	public bool IsInGravityBarrier(Vector3d position, List<EnemyBean> enemyList) {
		
		// Returns true at the first enemy whose gravity radius is positive and whose circle of
		// that radius around the enemy contains position. Enemies with zero or negative radius
		// never count.
		foreach (var enemy in enemyList) {
			
			// 敵のモデルのデータを取得
			var target = MonsterModelManager.GetInstance().GetEnemyModelBean(enemy.ModelName);
			
			// 強制引力ブロックのデータ
			var gravityRadius = target.MonsterData.GravityRadius;
			
			// 重力判定がない場合はスルー
			if (gravityRadius <= 0) {
				continue;
			}
			
			// 当たり判定から見て重力判定に入っているか
			var result = PhysicsCalculator.GetInstance().InHitCircle(position, enemy.Position, gravityRadius);
			
			// どの敵か判定してループ終了
			if (result) {
				return true;
			}
		}
		
		return false;
	}

	public Vector3d GetOutRangePosition(Vector3d position, Vector3d forward, List<EnemyBean> enemyList) {
		// Passes this controller's advance type to the base class, so callers supply only the
		// position data.
		return base.GetOutRangePosition(this.advanceType, position, forward, enemyList);
	}
	
	public Vector3d GetOutRangePositionForSwitchStage(Vector3d position, List<EnemyBean> enemyList) {
		return base.GetOutRangePositionForSwitchStage(position, enemyList);
	}
}
