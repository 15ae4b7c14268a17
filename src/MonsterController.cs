/*
 * Drives one monster's behaviour frame by frame as a state machine. Each Update reads the state
 * from myStatus, runs that state's step and often switches to the next state. One-shot actions
 * therefore sit in a state that immediately changes itself to a waiting state. Movement states
 * advance the monster by speed times a fixed delta and snap it onto the current bounce point once
 * a step reaches it; the bounce controller then supplies the next path. Death states hand out
 * rewards, clear shared managers and destroy the object, with separate variants for bosses, the
 * tutorial quest and the last stage.
 */
using System.Collections.Generic;
using UnityEngine;

using static Mirabex.Data;

public class MonsterController : MonsterControllerBase {
	
	public MonsterController ()
	{
	}
	
	/// <summary>
	/// Creates the status holder before the rest of setup, because Update reads it every frame; the
	/// monster then starts in the Idle animation.
	/// </summary>
	private void Start ()
	{
		myStatus = new SingleMonsterStatus ();
		InitVarbs (); // 初期化全般
		InitDamageEffect (); // ダメージエフェクト
		SetWordAnimation ();
		animPlayer.Play (AnimationNameEnemy.Idle);
	}
	
	private void Update ()
	{
		// Speed is re-read from the down-force controller every frame, so slowing applies to
		// whichever movement state runs below.
		speed = downForceController.GetSpeed ();
		Stop ();
		int state = myStatus.GetCurrentStatus ();
		// A fixed step from GameConst rather than the measured frame time; every movement below
		// moves speed times this value per Update.
		double delta = GameConst.Delta;
		switch (state) {
		// One-shot states change state first, so their actions run once and the next Update sees
		// the following state.
		case StateName.Common:
			myStatus.ChangeStatus (StateName.Idle);
			HideCircle ();
			break;	
		case StateName.Idle:
			animPlayer.CrossFade (AnimationNameEnemy.Idle, 0.3f);
			break;		
		case StateName.Damage:
			myStatus.ChangeStatus (StateName.WaitDamage);
			// Stopping a Damage clip that is still playing before the cross-fade lets a repeated
			// hit play it again.
			if (animPlayer.IsPlaying (AnimationNameEnemy.Damage)) {
				animPlayer.Stop (AnimationNameEnemy.Damage);
			}
			animPlayer.CrossFade (AnimationNameEnemy.Damage, 0.1f);
			StartDamageShake ();
				
			break;	
		case StateName.MonsterDamage:
			// A monster hit by another monster is knocked along: it enters Thrust with the down
			// force started for downForceSpanFrame.
			myStatus.ChangeStatus (StateName.Thrust);
			if (animPlayer.IsPlaying (AnimationNameEnemy.Damage)) {
				animPlayer.Stop (AnimationNameEnemy.Damage);
			}
			animPlayer.CrossFade (AnimationNameEnemy.Damage, 0.1f);
			downForceController.StartMonsterDownForce (downForceSpanFrame);
			break;
		case StateName.WaitDamage:
			if (!animPlayer.IsPlaying (AnimationNameEnemy.Damage)) {
				myStatus.ChangeStatus (StateName.Idle);
			}
			break;		
		case StateName.Attack:
		case StateName.ChangePlayerAttack:
			// state has not changed yet, so these tests repeat the case label. Attack damages the
			// enemy the last bounce struck, which requires bounceBean to be an EnemyBounceInfo.
			// ChangePlayerAttack only plays the bounce sound.
			if (myStatus.GetCurrentStatus () == StateName.Attack) {
				EnemyBounceInfo attackBean = (EnemyBounceInfo)bounceBean;
				SendDamage (speed, myParameter.EnemyAttackTurn.GetCurrentAttackPower (), attackBean.EnemyBean.ModelName);
			}
			if (myStatus.GetCurrentStatus () == StateName.ChangePlayerAttack) {
				BattleAudioManager.Play (BattleAudioManager.BattleSE.Bound);
			}
			myStatus.ChangeStatus (StateName.InRange);
			// The turn must come before GetReflection, which reads transform.forward as the new
			// ray. Both sub-frame checks then run against the new path.
			transform.LookAt ((Vector3)(bounceBean.Intersection + bounceBean.Refraction));
			bounceBean = bounce.GetReflection (
                new Vector3d (transform.position), 
                new Vector3d (transform.forward),
			    GetPlayerBeanList ());
			bounce.DevideFrameHitEnemyCheck (
                new Vector3d (transform.position), 
                new Vector3d (transform.forward), 
                speed, 
                delta, 
                bounceBean);
			bounce.DevideFrameHitFriendCheck (
                new Vector3d (transform.position), 
                new Vector3d (transform.forward), 
                speed, 
                delta, 
                GetIdleEnemyList ());
			// Enemies hit on the previous path may be damaged again on this one.
			bounce.ClearEnemyHitDictionary ();
			break;
		case StateName.Dead:
			myStatus.ChangeStatus (StateName.WaitDead);
			animPlayer.CrossFade (AnimationNameEnemy.Dead, 0.1f);
			break;
		case StateName.WaitDead:
			if (!animPlayer.IsPlaying(AnimationNameEnemy.Dead)) {
				// Runs once the Dead animation ends; until then the monster stays in WaitDead.
				EnemyHpGaugeManager.GetInstance ().SwitchShowEnemyHpGauge (gameObject.name, false);
				TurnManager.GetInstance ().RemoveEnemy (gameObject.name);
				Destroy (damageEffect);
				EnemyDamageTextManager.GetInstance().HideDamageText(gameObject.name);
				EnemyTurnTextManager.GetInstance().HideEnemyTurnText(gameObject.name);
                if(myParameter is BossData || myParameter is MiddleBossData)
				{                 
                    if (ScreenBattle.Instance) {
						ScreenBattle.Instance.BreakBossHpGauge ();
					}                    
					ShieldManager.GetInstance().Clear();
				}

				// A boss on an earlier stage is kept alive as Scared and is not destroyed here.
				if (myParameter is BossData && !StageManager.GetInstance ().IsLastStage ()) {
					myStatus.ChangeStatus (StateName.Scared);
					return;
				}
			
				// シェルクエストの時はボスの表示をして待機状態に入る。
				else if(myParameter is BossData && StageManager.GetInstance().IsLastStage() && TutorialManager.GetInstance().IsTutorialQuest() && !TutorialManager.GetInstance().StepBossDrop){
					// The tutorial boss drop runs once, because StepBossDrop is set before the
					// story is shown. The story callback moves to WaitGetReward, which hands out
					// the reward.
					myStatus.ChangeStatus(StateName.StandbyTutorialBossDrop);
					TutorialManager.GetInstance().StepBossDrop = true;
					TutorialManager.GetInstance().ShowTutorialStory(997,()=>{
						myStatus.ChangeStatus(StateName.WaitGetReward);
					});
					return;
				}

				// ラスト周クエスト時はスキップして、報酬を出す。
                else if (myParameter is BossData && StageManager.GetInstance().IsLastStage())
				{
                    QuestId questId = UserStatus.SelectQuestId;
                    // Event quests read their parameters from the event table, other quests from
                    // the normal table.
                    QuestParamUnit quest = UserStatus.IsSelectQuestEvent ? Static.EventQuestParam.getQuestParam(questId) : Static.QuestParam.getQuestParam(questId);
                    Toolbox.ItemRewardManager.InitializeBossReward(transform,quest.SpreadMoney,SelectQuestInfo.SpreadDropItemList,MonsterDataManager.GetInstance ().GetMapEnemyInfo (gameObject.name));
                    if (angerEffect != null)
                    {
                        Destroy(angerEffect);
                    }
				}
				// Every non-boss, middle bosses included, gets the minnow reward.
				if(!(myParameter is BossData)){
					Toolbox.ItemRewardManager.InitializeMinnowReward(transform,MonsterDataManager.GetInstance ().GetMapEnemyInfo (gameObject.name));
				}
				characterCircle.HideAllCircle();
				MonsterModelManager.GetInstance ().RemoveEnemyModelBean (gameObject.name);
				// Positions are refreshed after this model is removed, and then the object is
				// destroyed.
				MonsterModelManager.GetInstance ().UpdateAllEnemyPosition ();
				Destroy (gameObject);
			}
			break;
		case StateName.StandbyTutorialBossDrop:
			break;	
		case StateName.WaitGetReward:
			// Leaves this state first, so the reward is created only once. Unlike WaitDead, this
			// case reads only the normal quest table and marks the boss as destroyed for the
			// tutorial.
			myStatus.ChangeStatus(StateName.StandbyTutorialBossDrop);
            QuestId questId2 = UserStatus.SelectQuestId;
            QuestParamUnit quest2 = Static.QuestParam.getQuestParam(questId2);
            Toolbox.ItemRewardManager.InitializeBossReward(transform, quest2.SpreadMoney, SelectQuestInfo.SpreadDropItemList, MonsterDataManager.GetInstance().GetMapEnemyInfo(gameObject.name));
            if (angerEffect != null)
            {
                Destroy(angerEffect);
            }
			characterCircle.HideAllCircle();
			MonsterModelManager.GetInstance ().RemoveEnemyModelBean (gameObject.name);
			TutorialManager.GetInstance().DestoryBoss = true;
			Destroy (gameObject);        
			break;
		case StateName.Scared:
			break;
		case StateName.Reset:
			if(!animPlayer.IsPlaying(AnimationNameEnemy.Reversal)){
				myStatus.ChangeStatus(StateName.WaitReset);
				// A point 1.5 behind along world back, so the monster turns and runs toward
				// negative z.
				Vector3d lookPosition = new Vector3d(transform.position)+ Vector3d.back*1.5;
				transform.LookAt((Vector3)lookPosition);
				animPlayer.CrossFade (AnimationNameEnemy.Run, 0.1f);
        
			}
			break;
		case StateName.WaitToonReset:
			if(!animPlayer.IsPlaying(AnimationNameEnemy.Reversal)){	
				myStatus.ChangeStatus(StateName.Idle);
			}
			break;	
		case StateName.WaitReset:
			// Runs at eight times runSpeed. Once past z −5.2, its model is dropped from the
			// manager and it waits in GoodBye without being destroyed here.
			transform.position +=  (Vector3)(new Vector3d(transform.forward)*(GameConst.runSpeed*8)*delta);
			if(transform.position.z < -5.2f){
				MonsterModelManager.GetInstance ().RemoveEnemyModelBean (gameObject.name);
				myStatus.ChangeStatus(StateName.GoodBye);
			}
			break;
		case StateName.Target:
			myStatus.ChangeStatus (StateName.WaitTarget);
			StartCoroutine (Targeting ());
			break;
		case StateName.WaitTarget:
			break;
		// Attack run: piercing monsters damage each enemy first reached this frame, allies in
		// reach take friendly fire, and then the monster steps forward.
		case StateName.InRange:
			animPlayer.CrossFade (AnimationNameEnemy.Attack4, 0.3f);
			if (myParameter.AdvanceType == AdvanceType.Pierce) {
				
				// 貫通系エネミー、当たり位置計算
				List<EnemyBean> hitEnemyList = bounce.GetPierceHitEnemyList (
                    new Vector3d (transform.position), 
                    new Vector3d (transform.forward), 
                    speed, 
                    delta, 
                    bounceBean);
			
				foreach (EnemyBean bean in hitEnemyList) {
					SendDamage (speed, myParameter.EnemyAttackTurn.GetCurrentAttackPower (), bean.ModelName);
				}
			}
			
			// 味方に当たった場合の当たり位置計算
			Dictionary<string, GameObject> friendFireList = bounce.GetFriendFireList (
                new Vector3d (transform.position), 
                new Vector3d (transform.forward), 
                speed, 
                delta, 
                GetIdleEnemyList ());	
			if (friendFireList.Count > 0) {
				SendFriendlyFire (friendFireList, new Vector3d (transform.forward));
			}
			
			// 現在位置計算
			Vector3d movePosition = new Vector3d (transform.position) + new Vector3d (transform.forward) * speed * delta;
			// When this step reaches the bounce point, the monster is placed exactly on the
			// intersection and DoTurn is called instead of stepping past it.
			bool inStopPosition = bounce.InStopPosition (new Vector3d (transform.position), movePosition, bounceBean);
			if (inStopPosition) {
				transform.position = (Vector3)bounceBean.Intersection;
				DoTurn ();
			} else {
				transform.position = (Vector3)movePosition;
			}	
			break;
		case StateName.WaitChangePlayer:
			// ターン待たずに再行動
			myStatus.ChangeStatus (StateName.ChangePlayer);
			downForceController.StartMonsterDownForce (downForceSpanFrame);
			break;
		case StateName.ChangePlayer:
			animPlayer.CrossFade (AnimationNameEnemy.Run, 0.3f);

			Vector3d movePosition1 = new Vector3d (transform.position) + new Vector3d (transform.forward) * speed * delta;
			bool inStopPosition1 = bounce.InStopPosition (new Vector3d (transform.position), movePosition1, bounceBean);
			if (inStopPosition1) {
				myStatus.ChangeStatus (StateName.WaitChangeRandomSelect);
				transform.position = (Vector3)bounceBean.Intersection;
			} else {
				transform.position = (Vector3)movePosition1;
			}	
			break;
		case StateName.Thrust:
			
			// Knockback moves along tempThrustForward rather than the facing; reaching the bounce
			// point leads to WaitStop.
			Vector3d movePosition2 = new Vector3d (transform.position) + tempThrustForward * speed * delta;
			bool inStopPosition2 = bounce.InStopPosition (new Vector3d (transform.position), movePosition2, bounceBean);
			if (inStopPosition2) {
				myStatus.ChangeStatus (StateName.WaitStop);
				transform.position = (Vector3)bounceBean.Intersection;
			} else {
				transform.position = (Vector3)movePosition2;
			}	
			break;
		case StateName.OutRange:
			animPlayer.CrossFade (AnimationNameEnemy.Run, 0.3f);
		
			Vector3d movePosition3 = new Vector3d (transform.position) + new Vector3d (transform.forward) * speed * delta;
			bool inStopPosition3 = bounce.InStopPosition (new Vector3d (transform.position), movePosition3, bounceBean);
			if (inStopPosition3) {
				// Other bounce targets snap onto the point but stay in OutRange.
				if (bounceBean.BounceTarget == BounceTarget.Enemy || bounceBean.BounceTarget == BounceTarget.Stage) {
					myStatus.ChangeStatus (StateName.WaitChangeRandomSelect);
				}
				transform.position = (Vector3)bounceBean.Intersection;
			} else {
				transform.position = (Vector3)movePosition3;
			}	
			break;
		case StateName.WaitChangeRandomSelect:
			// Together with OutRange this forms a loop: run to the bounce point, turn toward the
			// reflection, compute the next path, and run again.
			myStatus.ChangeStatus (StateName.OutRange);
			transform.LookAt ((Vector3)(bounceBean.Intersection + bounceBean.Refraction));
			bounceBean = bounce.GetReflection (
                new Vector3d (transform.position), 
                new Vector3d (transform.forward), 
                GetPlayerBeanList ());
			break;
		case StateName.WaitStop:

			// A stage bounce ends the knockback with the Spin bob and the ThrustMove coroutine;
			// any other target restarts Thrust.
			if (bounceBean.BounceTarget == BounceTarget.Stage) {
				myStatus.ChangeStatus (StateName.Spin);
				StartCoroutine(ThrustMove());
			} else {
				myStatus.ChangeStatus (StateName.Thrust);
				ThrustMoveReady ();
			}
			
			break;
		case StateName.Spin:
			// x is a phase that advances by a full turn every aerialSpan units of time and wraps
			// below 2π; y bobs by sin(x)·aerialScale. For example, aerialSpan 1 and delta 0.25
			// starting from x 0 give y = scale, 0, −scale, 0 over four frames.
			x += delta * Mathd.PI * 2 / aerialSpan;
			x = x % (Mathd.PI * 2);
			y = Mathd.Sin (x) * aerialScale;
			transform.position = new Vector3 (transform.position.x, (float)y, transform.position.z);
			break;		
		case StateName.AerialIdle:
			x += delta * Mathd.PI * 2 / aerialSpan;
			x = x % (Mathd.PI * 2);
			y = Mathd.Sin(x) * aerialScale;
			transform.position = new Vector3(transform.position.x,  (float)y, transform.position.z);
			break;	
		case StateName.Anger:
			myStatus.ChangeStatus (StateName.WaitAnger);
			animPlayer.CrossFade (AnimationNameEnemy.Anger, 0.3f);
			angerEffect.SetActive (true);
			StartCoroutine (TestWaitAnger ());
			break;
		case StateName.WaitAnger:
			if (!animPlayer.IsPlaying (AnimationNameEnemy.Anger)) {
				myStatus.ChangeStatus (StateName.Idle);
				Container.Turn.SendMessage ("ChangeStateToTurnWait");
			}
			break;
		case StateName.BossDead:
			myStatus.ChangeStatus (StateName.WaitBossDead);
			animPlayer.CrossFade (AnimationNameEnemy.Dead, 0.1f);
			break;
		case StateName.WaitBossDead:
			if (animPlayer.IsPlaying (AnimationNameEnemy.Dead)) {
				// While the Dead animation plays, the boss slides backward along the horizontal
				// part of its facing at 3 units per delta.
				Vector3 velocity = new Vector3(transform.forward.x,0f,transform.forward.z);
				transform.localPosition += (- velocity)*3f*(float)delta;
			}
			break;
		case StateName.AerialUp:
			Vector3d upPosition = new Vector3d (transform.position);
			// Rises by 26·delta per frame and later falls by 30·delta. With a delta of 1/60, a
			// rise from 0 passes 1 on the third frame (0.43, 0.87, 1.30).
			upPosition.y += 0.2 * delta * 130;
			transform.position = (Vector3)upPosition;
			if (upPosition.y >= 1) {
				myStatus.ChangeStatus (StateName.AerialDown);
			}
			break;
		case StateName.AerialDown:
			Vector3d downPosition = new Vector3d (transform.position);
			downPosition.y -= 0.2 * delta * 150;
			transform.position = (Vector3)downPosition;
			if (downPosition.y <= 0) {
				// Landing starts AerialIdle bobbing and the AerialShake coroutine.
				myStatus.ChangeStatus (StateName.AerialIdle);
				StartCoroutine(AerialShake());
			}
			break;
		//ボスの爆発処理
		case StateName.Explosion:
			// The state changes first, so the effect, the sound and the Explosion call happen only
			// once.
			myStatus.ChangeStatus(StateName.WaitExplosion);
			animPlayer.CrossFade(AnimationNameEnemy.Explosion,0.3f);
			InitExplosionEffect();
			explosionEffect.SetActive(true);
			BattleAudioManager.Play(BattleAudioManager.BattleSE.Explosion);
			Explosion();
			break;
		case StateName.WaitExplosion:
			if(!animPlayer.IsPlaying(AnimationNameEnemy.Explosion)){
				myStatus.ChangeStatus(StateName.Idle);
				explosionEffect.SetActive(false);
			}
			break;
		case StateName.KonMenchi:
			animPlayer.CrossFade(AnimationNameEnemy.Menchi,0.1f);
			break;
		case StateName.WaitActionResult:
			if(!animPlayer.IsPlaying(AnimationNameEnemy.Throw)) myStatus.ChangeStatus(StateName.Interval);
			break;
		case StateName.Interval:
			animPlayer.CrossFade(AnimationNameEnemy.Idle,0.7f);
			break;
		case StateName.ShellBossDead:
			// Moves to Standby as soon as the Dead animation is playing.
			if(animPlayer.IsPlaying(AnimationNameEnemy.Dead)) myStatus.ChangeStatus(StateName.Standby);
			break;
		case StateName.Standby:
			break;
		case StateName.WaitTargetingResult:
			if(!animPlayer.IsPlaying(AnimationNameEnemy.Throw)) myStatus.ChangeStatus(StateName.Interval);
			break;
		case StateName.Common_ForServer:
			myStatus.ChangeStatus (StateName.Idle);
			break;			
		case StateName.Interval_ForServer:
			animPlayer.CrossFade(AnimationNameEnemy.Idle,0.7f);
			break;
		}
	}
	
	/// <summary>
	/// Creates the anger effect only on first use, then attaches it to this monster 0.2 above its
	/// origin with no rotation.
	/// </summary>
	private void SetAnger ()
	{
		if (angerEffect == null) {
			angerEffect = Toolbox.ObjectManager.CreateObject ("e0050") as GameObject;
		}
		
		angerEffect.transform.parent = transform;
		angerEffect.transform.localPosition = new Vector3 (0f, 0.2f, 0f);
		angerEffect.transform.localRotation = Quaternion.identity;
		SetColorAnger ();
	}

    /// <summary>
    /// Exposes the raw state value to callers outside the state machine.
    /// </summary>
    public int GetMyState()
    {
        return myStatus.GetCurrentStatus();
    }
}
