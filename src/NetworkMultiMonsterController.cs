/*
 * Drives one enemy in a network-multiplayer battle through an int-coded state machine held in
 * MultiMonsterStatus. Each frame Update refreshes speed from downForceController and then runs one
 * step for the current state. That step may play or wait on an animation, move the enemy, or
 * switch state. The movement states advance speed × delta along a direction and snap to
 * bounceBean.Intersection when that segment reaches it. Bound and InitOverMove then turn along the
 * refraction and compute the next reflection. Damage arrives through FroceDamageForSyncDead or
 * ForceWaitCommitDead. When the Dead animation ends, the enemy is recorded with the multiplay
 * manager, its UI is cleared, any rewards are spawned and the object is destroyed. TargetingNoWait
 * and TargetingWithFrame aim at the nearest target and start the homing run.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NetworkMultiMonsterController : MonsterControllerBase {

	public NetworkMultiMonsterController() : base() {
	}

	void Start() {
		// myStatus stays null until here, which is why GetMyState checks for null.
		myStatus = new MultiMonsterStatus();
		InitVarbs();
		InitDamageEffect();
		SetWordAnimation();
		animPlayer.Play(AnimationNameEnemy.Idle);
	}

	void OnDestroy() {
	}

	void Update() {
		// Taken from downForceController each frame, so the movement states below use the
		// controller's current speed rather than the parameter value.
		speed = downForceController.GetSpeed();
		this.Stop();

		int status = myStatus.GetCurrentStatus();
		double delta = GameConst.Delta;

		switch (status) {
			// 停止状態
			case (int)MultiMonsterState.Stop:
				this.myStatus.ChangeStatus((int)MultiMonsterState.Idle);
				HideCircle();
				break;
			// 待機
			case (int)MultiMonsterState.Idle:
				AnimationNameEnemy aniName = AnimationNameEnemy.Idle;
				this.animPlayer.CrossFade(aniName, 0.3f);
				break;
			// ダメージを受ける
			case (int)MultiMonsterState.Damage:
				// The state changes first so this case runs once per hit. Stopping a playing
				// Damage clip makes the crossfade restart it from the beginning.
				this.myStatus.ChangeStatus((int)MultiMonsterState.WaitDamageEnd);
				if (this.animPlayer.IsPlaying(AnimationNameEnemy.Damage)) {
					this.animPlayer.Stop(AnimationNameEnemy.Damage);
				}
				this.animPlayer.CrossFade(AnimationNameEnemy.Damage, 0.1f);
				this.StartDamageShake();
				break;
			// ダメージを受けた時の待機
			case (int)MultiMonsterState.WaitDamageEnd:
				if (!(this.animPlayer.IsPlaying(AnimationNameEnemy.Damage))) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.Idle);
				}
				break;
			// 反射開始待機
			case (int)MultiMonsterState.Bound:
			// Bound and InitBound share one path. Bound damages the enemy just hit, and InitBound
			// only plays the bounce sound. Both then face along the refraction from the hit point,
			// compute the next reflection against GetPlayerBeanList, and pre-check this frame's
			// segment for enemy and friendly hits.
			case (int)MultiMonsterState.InitBound:
				if (this.myStatus.GetCurrentStatus() == (int)MultiMonsterState.Bound) {
					// In Bound the bounce result must be an EnemyBounceInfo, or this cast throws.
					EnemyBounceInfo hit = (EnemyBounceInfo)this.bounceBean;
					SendDamage(this.speed, this.myParameter.Attack, hit.EnemyBean.ModelName);
				}
				if (this.myStatus.GetCurrentStatus() == (int)MultiMonsterState.InitBound) {
					BattleAudioManager.Play(BattleAudioManager.BattleSE.Bound);
				}
				this.myStatus.ChangeStatus((int)MultiMonsterState.Horming);
				this.transform.LookAt((Vector3)(this.bounceBean.Intersection + this.bounceBean.Refraction));
				this.bounceBean = this.bounce.GetReflection(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), GetPlayerBeanList());
				this.bounce.DevideFrameHitEnemyCheck(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), this.speed, GameConst.Delta, this.bounceBean);
				this.bounce.DevideFrameHitFriendCheck(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), this.speed, GameConst.Delta, GetIdleEnemyList());
				this.bounce.ClearEnemyHitDictionary();
				break;
			case (int)MultiMonsterState.Recover:
				this.myStatus.ChangeStatus((int)MultiMonsterState.Idle);
				break;
			// 死亡
			case (int)MultiMonsterState.CommitDead:
				myStatus.ChangeStatus((int)MultiMonsterState.Dead);
				animPlayer.CrossFade(AnimationNameEnemy.Dead, 0.1f);
				break;
			case (int)MultiMonsterState.Dead:
				if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Dead)) {
					// Enemies flagged ForceDead are not recorded as dead for the multiplay manager
					// and are not removed from the turn order.
					if (myParameter.ForceDead != true) {
						// Strips Unity's instantiation suffix, so "Enemy3(Clone)" becomes
						// "Enemy3".
						string enemyId = this.gameObject.name.Replace("(Clone)", string.Empty);
						// Stays -1 unless the enemy is a minnow, because only minnows look up a
						// gauge number.
						int gaugeNo = -1;
						if (myParameter is BasicMinnowData) {
							gaugeNo = EnemyHpGaugeManager.GetInstance().GetGaugeNo(enemyId);
						}
						NetworkMultiPlayManager.GetInstance().AddDeadEnemy(
								enemyId,
								this.transform.position,
								this.transform.eulerAngles,
								gaugeNo
							);
						NetworkMultiTurnManager.GetInstance().RemoveEnemy(this.gameObject.name);
					}

					EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(this.gameObject.name, false);
					GameObject.Destroy(damageEffect);
					EnemyDamageTextManager.GetInstance().HideDamageText(this.gameObject.name);
					EnemyTurnTextManager.GetInstance().HideEnemyTurnText(this.gameObject.name);
					if (this.myParameter is BossData || this.myParameter is MiddleBossData) {
						if (ScreenBattle.Instance) {
							ScreenBattle.Instance.BreakBossHpGauge();
						}
						ShieldManager.GetInstance().Clear();
					}
					// A boss on any stage but the last waits in WaitDead and returns here,
					// skipping rewards, model removal and Destroy.
					if (this.myParameter is BossData && !StageManager.GetInstance().IsLastStage()) {
						myStatus.ChangeStatus((int)MultiMonsterState.WaitDead);
						return;
					}

					if (this.myParameter is BossData && StageManager.GetInstance().IsLastStage()) {
						if (myParameter.ForceRevived != true) {
							QuestId qid = Mirabex.Data.UserStatus.SelectQuestId;
							QuestParamUnit param = Mirabex.Data.Static.QuestParam.getQuestParam(qid);
							Toolbox.ItemRewardManager.InitializeBossReward(this.transform, param.SpreadMoney, Mirabex.Data.SelectQuestInfo.SpreadDropItemList, MonsterDataManager.GetInstance().GetMapEnemyInfo(this.gameObject.name));
						}
						if (angerEffect != null) {
							GameObject.Destroy(angerEffect);
						}
					}
					// Covers every non-boss, including middle bosses, unless the enemy was
					// force-revived.
					if (!(this.myParameter is BossData)) {
						if (myParameter.ForceRevived != true) {
							Toolbox.ItemRewardManager.InitializeMinnowReward(this.transform, MonsterDataManager.GetInstance().GetMapEnemyInfo(gameObject.name));
						}
					}
					characterCircle.HideAllCircle();
					// The model bean is removed before positions are recomputed, so the dying
					// enemy is left out of that layout.
					MonsterModelManager.GetInstance().RemoveEnemyModelBean(this.gameObject.name);
					MonsterModelManager.GetInstance().UpdateAllEnemyPosition();
					GameObject.Destroy(this.gameObject);
				}
				break;
			// 戦闘不能2
			case (int)MultiMonsterState.WaitDead:
				break;
			case (int)MultiMonsterState.NoCharge:
				break;
			case (int)MultiMonsterState.ReadyBound:
				if (!(this.animPlayer.IsPlaying(AnimationNameEnemy.Reversal))) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.EndForceRun);
					// Once the Reversal animation ends, the boss faces a point 1.5 units toward -z
					// and starts running, and EndForceRun then carries it off.
					Vector3d targetPos = new Vector3d(this.transform.position) + Vector3d.back * 1.5d;
					this.transform.LookAt((Vector3)targetPos);
					this.animPlayer.CrossFade(AnimationNameEnemy.Run, 0.1f);
				}
				break;
			case (int)MultiMonsterState.JumpEnd:
				if (!(this.animPlayer.IsPlaying(AnimationNameEnemy.Reversal))) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.Idle);
				}
				break;
			case (int)MultiMonsterState.EndForceRun:
				// Moves at runSpeed × 8 per second; once z passes below -5.2 the enemy is removed,
				// the turn controller is told and the object is destroyed.
				this.transform.position += (Vector3)(new Vector3d(this.transform.forward) * (GameConst.runSpeed * 8.0d) * delta);
				if (this.transform.position.z < -5.2f) {
					MonsterModelManager.GetInstance().RemoveEnemyModelBean(this.gameObject.name);
					Container.Turn.SendMessage("FinishBossRun");
					GameObject.Destroy(this.gameObject);
				}
				break;
			case (int)MultiMonsterState.Wait:
				// Overlooking has no action, so the enemy holds there while TargetingWithFrame's
				// 15-frame wait runs.
				this.myStatus.ChangeStatus((int)MultiMonsterState.Overlooking);
				TargetingWithFrame();
				break;
			case (int)MultiMonsterState.Overlooking:
				break;
			case (int)MultiMonsterState.Horming: {
				this.animPlayer.CrossFade(AnimationNameEnemy.Attack4, 0.3f);

				// A piercing attacker damages every enemy crossed in this frame's segment without
				// stopping at them.
				if (this.myParameter.AdvanceType == AdvanceType.Pierce) {
					List<EnemyBean> hitEnemyList = bounce.GetPierceHitEnemyList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), this.speed, GameConst.Delta, this.bounceBean);

					foreach (EnemyBean bean in hitEnemyList) {
						SendDamage(this.speed, this.myParameter.Attack, bean.ModelName);
					}
				}

				Dictionary<string, GameObject> friendFireList = bounce.GetFriendFireList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), this.speed, GameConst.Delta, GetIdleEnemyList());

				if (friendFireList.Count > 0) {
					SendFriendlyFire(friendFireList, new Vector3d(this.transform.forward));
				}

				//標的と軌跡が干渉したかどうかを調べる
				Vector3d goal = new Vector3d(this.transform.position) + new Vector3d(this.transform.forward) * this.speed * delta;
				// Speed 6 at delta 1/60 gives a 0.1-unit segment. If the bounce point lies on it,
				// the enemy snaps there and DoTurn decides what follows.
				bool hasIntersect = this.bounce.InStopPosition(new Vector3d(this.transform.position), goal, this.bounceBean);
				//干渉したら場所を指定
				if (hasIntersect) {
					this.transform.position = (Vector3)this.bounceBean.Intersection;
					DoTurn();
				}
				//特になにも起こらなかったときには線分(speed*delta)を進んで終わり
				else {
					this.transform.position = (Vector3)goal;
				}
				break;
			}
			// 加速する（移動速度が増える）
			case (int)MultiMonsterState.DownForce:
				myStatus.ChangeStatus((int)MultiMonsterState.Moving);
				downForceController.StartMonsterDownForce(this.downForceSpanFrame);
				break;
			// 移動
			case (int)MultiMonsterState.Moving: {
				this.animPlayer.CrossFade(AnimationNameEnemy.Run, 0.3f);
				//標的と軌跡が干渉したかどうかを調べる
				Vector3d goal = new Vector3d(this.transform.position) + new Vector3d(this.transform.forward) * this.speed * delta;
				bool hasIntersect = this.bounce.InStopPosition(new Vector3d(this.transform.position), goal, this.bounceBean);
				//干渉したら場所を指定
				if (hasIntersect) {
					// InitOverMove reflects on the next frame and then hands over to OverMove.
					this.myStatus.ChangeStatus((int)MultiMonsterState.InitOverMove);
					this.transform.position = (Vector3)this.bounceBean.Intersection;
				}
				//特になにも起こらなかったときには線分(speed*delta)を進んで終わり
				else {
					this.transform.position = (Vector3)goal;
				}
				break;
			}
			case (int)MultiMonsterState.OverMove: {
				this.animPlayer.CrossFade(AnimationNameEnemy.Run, 0.3f);
				Vector3d goal = new Vector3d(this.transform.position) + new Vector3d(this.transform.forward) * this.speed * delta;
				bool hasIntersect = this.bounce.InStopPosition(new Vector3d(this.transform.position), goal, this.bounceBean);
				//干渉したら場所を指定
				if (hasIntersect) {
					// Only enemy or stage hits cause another reflection; any other hit only snaps
					// the enemy to the intersection.
					if (this.bounceBean.BounceTarget == BounceTarget.Enemy || this.bounceBean.BounceTarget == BounceTarget.Stage) {
						this.myStatus.ChangeStatus((int)MultiMonsterState.InitOverMove);
					}
					this.transform.position = (Vector3)this.bounceBean.Intersection;
				}
				//特になにも起こらなかったときには線分(speed*delta)を進んで終わり
				else {
					this.transform.position = (Vector3)goal;
				}
				break;
			}
			case (int)MultiMonsterState.InitOverMove:
				this.myStatus.ChangeStatus((int)MultiMonsterState.OverMove);
				this.transform.LookAt((Vector3)(this.bounceBean.Intersection + this.bounceBean.Refraction));
				this.bounceBean = this.bounce.GetReflection(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), GetPlayerBeanList());
				break;
			case (int)MultiMonsterState.InitThrust:
				this.myStatus.ChangeStatus((int)MultiMonsterState.Thrusting); //YOSEI_UGOKI
				if (this.animPlayer.IsPlaying(AnimationNameEnemy.Damage)) {
					this.animPlayer.Stop(AnimationNameEnemy.Damage);
				}
				this.animPlayer.CrossFade(AnimationNameEnemy.Damage, 0.1f);
				downForceController.StartMonsterDownForce(downForceSpanFrame);
				break;
			//上昇状態
			case (int)MultiMonsterState.Thrusting: {
				//YOSEI_UGOKI
				Vector3d Goal = new Vector3d(this.transform.position) + this.tempThrustForward * this.speed * delta;
				bool intersectFlag = this.bounce.InStopPosition(new Vector3d(this.transform.position), Goal, this.bounceBean);
				if (intersectFlag) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.ReadyThrust); //YOSEI_UGOKI
					this.transform.position = (Vector3)this.bounceBean.Intersection;
				} else {
					this.transform.position = (Vector3)Goal;
				}
				break;
			}
			//上下降開始
			case (int)MultiMonsterState.ReadyThrust: {
				// Hitting the stage starts the aerial bob through ThrustMove. Any other hit
				// re-aims through ThrustMoveReady and resumes thrusting.
				if (this.bounceBean.BounceTarget == BounceTarget.Stage) {
					//上下降
					this.myStatus.ChangeStatus((int)MultiMonsterState.AerialMoving); //YOSEI_UGOKI
					StartCoroutine(ThrustMove());
				} else {
					this.myStatus.ChangeStatus((int)MultiMonsterState.Thrusting);
					ThrustMoveReady();
				}
				break;
			}
			case (int)MultiMonsterState.AerialMoving:
				// The phase advances 2π / aerialSpan per second and wraps into [0, 2π), and y =
				// sin(x) × aerialScale. With aerialSpan 2, one full bob takes 2 seconds.
				x += delta * Mathd.PI * 2.0f / this.aerialSpan;
				x = x % (2.0f * Mathd.PI);
				y = Mathd.Sin(x) * this.aerialScale;
				this.transform.position = new Vector3(this.transform.position.x, (float)y, this.transform.position.z);
				break;
			case (int)MultiMonsterState.Wave:
				break;
			//アンガーエフェクト起動
			case (int)MultiMonsterState.StartAnger:
				myStatus.ChangeStatus((int)MultiMonsterState.WaitAnger);
				animPlayer.CrossFade(AnimationNameEnemy.Anger, 0.3f);
				angerEffect.SetActive(true);
				StartCoroutine(TestWaitAnger());
				break;
			//アンガーエフェクト終了
			case (int)MultiMonsterState.WaitAnger:
				if (!(animPlayer.IsPlaying(AnimationNameEnemy.Anger))) {
					myStatus.ChangeStatus((int)MultiMonsterState.Idle);
					Container.Turn.SendMessage("ChangeStateToTurnWait");
				}
				break;
			//死亡前処理
			case (int)MultiMonsterState.PreDead:
				// Dead is not entered here, so the Dead-state cleanup does not run on this path.
				myStatus.ChangeStatus((int)MultiMonsterState.UnderCreate);
				this.animPlayer.CrossFade(AnimationNameEnemy.Dead, 0.1f);
				break;
			// 持ち上げられる
			case (int)MultiMonsterState.UnderCreate:
				if (this.animPlayer.IsPlaying(AnimationNameEnemy.Dead)) {
					Vector3 front = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
					// Slides backward along the horizontal forward at 3 units per second for as
					// long as the Dead clip plays.
					this.transform.localPosition = this.transform.localPosition + (-front) * 3.0f * (float)delta;
				}
				break;
			//上昇開始
			case (int)MultiMonsterState.PreThrust: {
				Vector3d result = new Vector3d(this.transform.position);
				// Rises 26 units per second (0.2 × 130); at delta 1/60 that is about 0.433 per
				// frame, so from y = 0 it passes 1 on the third frame.
				result.y += 0.2d * delta * 130.0d;
				this.transform.position = (Vector3)result;
				if (result.y >= 1.0f) {
					myStatus.ChangeStatus((int)MultiMonsterState.StartThrust);
				}
				break;
			}
			//上昇中
			case (int)MultiMonsterState.StartThrust: {
				Vector3d result = new Vector3d(this.transform.position);
				// Falls 30 units per second (0.5 per frame at 1/60) until it reaches the ground.
				result.y -= 0.2d * delta * 150.0d;
				this.transform.position = (Vector3)result;
				if (result.y <= 0.0f) {
					myStatus.ChangeStatus((int)MultiMonsterState.EndThrust);
					StartCoroutine(AerialShake());
				}
				break;
			}
			//上昇終了
			case (int)MultiMonsterState.EndThrust:
				x += delta * Mathd.PI * 2.0f / this.aerialSpan;
				x = x % (2.0f * Mathd.PI);
				y = Mathd.Sin(x) * this.aerialScale;
				this.transform.position = new Vector3(this.transform.position.x, (float)y, this.transform.position.z);
				break;
			//爆発開始
			case (int)MultiMonsterState.StartExplosion:
				myStatus.ChangeStatus((int)MultiMonsterState.WaitExplosion);
				animPlayer.CrossFade(AnimationNameEnemy.Explosion, 0.3f);
				// The effect is initialised before it is activated, because explosionEffect is
				// used on the next line.
				InitExplosionEffect();
				explosionEffect.SetActive(true);
				BattleAudioManager.Play(BattleAudioManager.BattleSE.Explosion);
				this.Explosion();
				break;
			//爆発終了
			case (int)MultiMonsterState.WaitExplosion:
				if (!(this.animPlayer.IsPlaying(AnimationNameEnemy.Explosion))) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.Idle);
					this.explosionEffect.SetActive(false);
				}
				break;
			case (int)MultiMonsterState.StartMenchi:
				this.animPlayer.CrossFade(AnimationNameEnemy.Menchi, 0.1f);
				break;
			//投げ物が飛んでくる
			case (int)MultiMonsterState.WaitThrowDamage:
				if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Throw)) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.WaitThrowDamageEnd);
				}
				break;
			//ダメージ終了
			case (int)MultiMonsterState.WaitThrowDamageEnd:
				// The crossfade is repeated every frame because this state has no exit in this
				// method.
				this.animPlayer.CrossFade(AnimationNameEnemy.Idle, 0.7f);
				break;
			case (int)MultiMonsterState.WaitPrepareRide:
				if (this.animPlayer.IsPlaying(AnimationNameEnemy.Dead)) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.WaitRide);
				}
				break;
			//プレイヤーの上に乗っている状態
			case (int)MultiMonsterState.WaitRide:
				break;
			//反射の結果ダメージを受けない
			case (int)MultiMonsterState.NotReceiveDamage:
				if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Throw)) {
					this.myStatus.ChangeStatus((int)MultiMonsterState.WaitThrowDamageEnd);
				}
				break;
			case (int)MultiMonsterState.NotReceiveDamageAfter:
				this.animPlayer.CrossFade(AnimationNameEnemy.Idle, 0.7f);
				break;
		}
	}

	private void CommitDead() {
		// Only sets the state; the Dead animation starts on the next Update.
		myStatus.ChangeStatus((int)MultiMonsterState.CommitDead);
	}

	/// <summary>
	/// Sets HP directly and returns to Idle without changing the HP gauge.
	/// </summary>
	private void Revive(int leftHp) {
		this.myParameter.CurrentHp = leftHp;
		myStatus.ChangeStatus((int)MultiMonsterState.Idle);
	}

	/// <summary>
	/// If the enemy can take damage, it moves to NoCharge and has HP and gauge cut by int.MaxValue.
	/// For example, HP 100 becomes -2147483547. Nothing here moves it on to CommitDead.
	/// </summary>
	private void ForceWaitCommitDead() {
		if (!this.myStatus.IsAvailableDamage()) {
			return;
		}
		this.myStatus.ChangeStatus((int)MultiMonsterState.NoCharge);
		this.myParameter.CurrentHp += -int.MaxValue;
		this.ShowDamageEffect(false);
		EnemyHpGaugeManager.GetInstance().MinusHpGauge(this.gameObject.name, int.MaxValue);
	}

	private void TargetingNoWait() {
		// Captured before LookAt so InitBounceBean gets the facing from before the turn.
		Vector3d oldForward = new Vector3d(this.transform.forward);
		logger.Log("name:" + this.gameObject.name + " oldForward:" + oldForward);
		GameObject target = GetShortestAttackTarget();
		this.transform.LookAt(target.transform);
		logger.Log("攻撃対象名:" + target.name);
		this.InitBounceBean(oldForward);
		myStatus.ChangeStatus((int)MultiMonsterState.Horming);
		this.speed = this.myParameter.Speed;
		downForceController.SetSpeed(this.speed);
		downForceController.StartMonsterDownForce(this.downForceSpanFrame);
		HideCircle();
	}

	/// <summary>
	/// Same as TargetingNoWait, but the enemy turns at once and the homing run starts 15 frames
	/// later through the WaitFrame callback.
	/// </summary>
	private void TargetingWithFrame() {
		Vector3d oldForward = new Vector3d(this.transform.forward);
		GameObject target = GetShortestAttackTarget();
		this.transform.LookAt(target.transform);
		WaitFrame(15, delegate(){
			InitBounceBean(oldForward);
			myStatus.ChangeStatus((int)MultiMonsterState.Horming);
			this.speed = this.myParameter.Speed;
			downForceController.SetSpeed(this.speed);
			downForceController.StartMonsterDownForce(this.downForceSpanFrame);
			HideCircle();
		});
	}
	public int GetMyState() {
		if (myStatus == null) {
			return (int)MultiMonsterState.NoOperation;
		}
		return myStatus.GetCurrentStatus();
	}

	/// <summary>
	/// Applies damage received for sync and hides the damage text. If this kills the enemy, it
	/// plays the knock-out sound and commits death. When the boss falls on the last stage, every
	/// other non-boss enemy is sent ForceDead; otherwise the enemy plays its damage reaction.
	/// </summary>
	private void FroceDamageForSyncDead(int damage) {
		if (!this.myStatus.IsAvailableDamage()) {
			return;
		}
		this.myParameter.CurrentHp -= damage;
		EnemyHpGaugeManager.GetInstance().MinusHpGauge(this.gameObject.name, damage);
		EnemyDamageTextManager.GetInstance().HideDamageText(this.gameObject.name);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Hit);
		if (this.IsDead()) {
			BattleAudioManager.Play((this.myParameter is BossData) ? BattleAudioManager.BattleSE.BossKnockOut : BattleAudioManager.BattleSE.KnockOut);
			this.myStatus.ChangeStatus((int)MultiMonsterState.CommitDead);
			if (this.myParameter is BossData && StageManager.GetInstance().IsLastStage()) {
				Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
				foreach (var pair in dict) {
					EnemyModelBean bean = pair.Value;
					if (!(bean.MonsterData is BossData)) {
						bean.Body.SendMessage("ForceDead");
					}
				}
			}
		} else {
			this.myStatus.ChangeStatus((int)MultiMonsterState.Damage);
		}
	}
}
