/*
 * Drives one player character in a networked multiplayer battle through a per-frame state machine.
 * Each Update stores the downforce speed and runs the stop check, then switches on myStatus to
 * play animations, step the character along its facing and change its state. The movement states
 * ask the bounce controller for walls, items, pierce hits, allies, gravity barriers and warps, and
 * end in a turn, a special attack or a plain move. A turn countdown coroutine shows the remaining
 * seconds. On expiry it sends a touch-end packet through Photon, tells the turn controller, and
 * finally calls TimeOutSkip to reset speed, caches and flags and finish the turn. Fire and FireMod
 * start a shot only from Pull and switch to the tanka path while the special-attack window is
 * open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkMultiPlayerController : PlayerControllerBase
{
    /// <summary>
    /// Countdown length in seconds for the next CountDown run; StartCountDown sets it to 15 and
    /// StartCountDownForSkip to 3 before each run.
    /// </summary>
    private int timeLimit = 15;//ターンカウント(秒)
    /// <summary>
    /// Whole seconds elapsed in the current countdown; CountDown resets it to 0 on entry.
    /// </summary>
    private int timeCount;
    /// <summary>
    /// Keeps the exact enumerator passed to StartCoroutine so StopCountDown can stop that instance;
    /// each Start call replaces it.
    /// </summary>
    private IEnumerator countDownRoutine;	// タイマー処理を行うコルーチン

    /// <summary>
    /// myStatus is created before any Update reads it, and the Run animation starts at once so the
    /// character runs from the first frame.
    /// </summary>
    void Start ()
	{
		// MultiPlayerStatusを生成した後、MultiplayerManagerの初期化処理とPlayerControllerBaseStartを呼びましょー＞関数に切り出しておくので使って下さい
		myStatus = new MultiPlayerStatus ();
		InitVarbs ();
		// ダメージエフェクトの位置補正
		InitDamageEffect ();
		// 技名表示の補正値設定
		SetWordAnimation ();

		animPlayer.Play (AnimationNamePlayer.Run);
	}

	/// <summary>
	/// speed is refreshed and Stop runs before the switch, so a turn can end in the same frame that
	/// the downforce slows the character to 1 or below.
	/// </summary>
	void Update ()
	{
        // 自機のスピードを保持しておく。
        speed = downForceController.GetSpeed();

        // 自機の停止判定(speedが1以下の時に停止)処理。
        Stop();

		// Movement uses the fixed GameConst.Delta rather than frame time, so each frame steps
		// speed × delta along the facing; only HitBack uses Time.deltaTime.
		double delta = GameConst.Delta;
		int currentStatus = myStatus.GetCurrentStatus ();
		// Begin, Turn, Attack and every Ready case change status on entry, so their actions run
		// for one frame; the remaining cases repeat each frame while the state holds.
		switch (currentStatus) {
		case MultiPlayerState.Begin:
			/// 滑走開始
			myStatus.ChangeStatus ((int)States.Race);

			animPlayer.CrossFade (AnimationNamePlayer.Run, 0.1f);
			break;
		case MultiPlayerState.StartRun:
			/// 滑走中
			break;
		case MultiPlayerState.Run:
			/// 飛行開始
			animPlayer.CrossFade (AnimationNamePlayer.Run, 0.1f);
			break;
		// HideActiveCircle runs every frame spent in WaitTurn, not just once.
		case MultiPlayerState.WaitTurn:
			///ダメージ演出終了/先行フラグ立て
			animPlayer.CrossFade (AnimationNamePlayer.Idle, 0.3f);

            // しゃぼん玉系を齧れていた場合に備えて、一応aura系もクリアする
            HideActiveCircle();
			break;
		// Stays in Damage until the Damage animation stops playing, then drops to Idle.
		case MultiPlayerState.Damage:
			///ダメージ演出
			if (!animPlayer.IsPlaying (AnimationNamePlayer.Damage)) {
				myStatus.ChangeStatus ((int)States.Idle);
			}
			break;
		case MultiPlayerState.Idle:
			///溜め待ち
			animPlayer.CrossFade (AnimationNamePlayer.Idle, 0.3f);
			break;
		case MultiPlayerState.Pull:
			/// 溜め開始
			animPlayer.CrossFade (AnimationNamePlayer.Pull, 0.3f);
			break;
		// Status changes first; the downforce then restarts over downForceSpanFrame frames for the
		// new shot.
		case MultiPlayerState.FriendlyFireReady:
			myStatus.ChangeStatus ((int)States.RaceReflect);
            // Gravityの効果を受けている可能性も無くはないので、発射時にDownforceをスタートさせる
            downForceController.StartDownForce(downForceSpanFrame);
			break;
        // Counts the captured item type in capturedItemDict, plays its effect, and after
        // itemUseWaitFrame frames enters tempItemUseState; the cached item is cleared only inside
        // that callback, so it stays readable during the wait.
        case MultiPlayerState.ItemUseReady:
            /// 攻撃開始（追加攻撃の表示を行う）
            // 追加攻撃アイテムの取込み
            BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);
			myStatus.ChangeStatus ((int)States.SubAttackInit);

                var usedItemType = bounce.GetTemporaryCapturedItemType();

                // First capture of a type adds it with count 1 and later ones increment it, so
                // capturing the same type twice leaves 2.
                if (!capturedItemDict.ContainsKey(usedItemType))
                {
                    capturedItemDict.Add(usedItemType, 1);
                }
                else
                {
                    capturedItemDict[usedItemType]++;
                }

                // エフェクト
                UseItem(bounce.GetTemporaryCapturedItem());

			// 攻撃を一定F後に開始する設定
			StartWaitFrame (itemUseWaitFrame, delegate() {
				// 攻撃開始できる状態にする
				myStatus.ChangeStatus(tempItemUseState);
                // 不要になったキャッシュをクリアしておく
                bounce.ClearTemporaryCapturedItem();
			});
			break;
        case MultiPlayerState.ItemUse:
            /// 追加攻撃処理開始ウェイト
            break;
        case MultiPlayerState.Move:
			/// レース攻撃開始
			animPlayer.CrossFade (AnimationNamePlayer.Attack1, 0.3f);

			// Next position is the current position plus forward × speed × delta; for example,
			// speed 20 and delta 0.05 advance 1 unit along forward.
			UnityEngine.Vector3d nextPosition = new UnityEngine.Vector3d ((Vector3)transform.position) + new UnityEngine.Vector3d (transform.forward) * speed * delta;
			// The whole segment from here to nextPosition is tested, and bounceBean is filled on a
			// hit; bouncedPos is then the intersection, otherwise the unobstructed next position.
			bool isBounce = bounce.InStopPosition (new UnityEngine.Vector3d (transform.position), nextPosition, bounceBean);
			Vector3 bouncedPos = (isBounce) ? (UnityEngine.Vector3)bounceBean.Intersection : (UnityEngine.Vector3)nextPosition;

			// liner特殊スキル中かどうかを判定するために、射線を作成する
			bool gravity = bounce.IsInGravityBarrier (new UnityEngine.Vector3d (transform.position), GetEnemyBeanList ());
			if (gravity) {
				// もし範囲内に入っていたらエフェクトを発生させる
				ShowGravityEffect ();
			}

            // The gravity downforce switch happens at most once per shot because
            // isSwitchedDownForceGravity latches, and never when the shot began inside gravity; if
            // any entry of AbilityIds is the gravity-disable ability it is skipped.
            if (!isFireInGravity && !isSwitchedDownForceGravity && gravity && myParameter.AbilityIds != null)
            {
                bool isLiner = false;
                for (int i = 0; i < myParameter.AbilityIds.Length; i++)
                {
                    if (myParameter.AbilityIds[i] == AbilityManager.CONST_ABILITY_GRAVITY_DISABLE)
                    {
                        isLiner = true;
                        break;
                    }
                }
                if (!isLiner)
                {
                    SwitchDownForceGravity();
                    isSwitchedDownForceGravity = true;
                }
            }
            else if (!isFireInGravity && !isSwitchedDownForceGravity && myParameter.AbilityId != AbilityManager.CONST_ABILITY_GRAVITY_DISABLE && gravity)
            { // VSと挙動の合わせ
                SwitchDownForceGravity();
                isSwitchedDownForceGravity = true;
            }

            // Items are looked up along the same swept segment and capped at bouncedPos. Any hit
            // moves the status to Attack, counts and plays the item, clears the cache and returns,
            // so the character does not move this frame.
            Dictionary<string, GameObject> dict = bounce.GetCapturedItem (new UnityEngine.Vector3d (transform.position), new UnityEngine.Vector3d (bouncedPos), new UnityEngine.Vector3d (transform.forward), speed, delta, ItemManager.GetInstance ().GetCurrentItemList ());

			// 攻撃対象を更新するためにdictを上書き
			if (dict.Count > 0) {
                bounce.SaveTemporaryCapturedItem(dict);

                // 追加攻撃を使用するタイミングでキACを流す
                BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);
				myStatus.ChangeStatus ((int)States.Attack);

                    var capturedItemType = bounce.GetTemporaryCapturedItemType();

                    if (!capturedItemDict.ContainsKey(capturedItemType))
                    {
                        capturedItemDict.Add(capturedItemType, 1);
                    }
                    else
                    {
                        capturedItemDict[capturedItemType]++;
                    }

                    // エフェクト
                    UseItem(bounce.GetTemporaryCapturedItem());
                    bounce.ClearTemporaryCapturedItem();

				return;
			}

			// 貫通系スキル
			if (myParameter.AdvanceType == AdvanceType.Pierce) {
				List<EnemyBean> list = bounce.GetPierceHitEnemyList (new UnityEngine.Vector3d (transform.position), new UnityEngine.Vector3d (transform.forward), speed, delta, bounceBean);
				foreach (EnemyBean eb in list) {
					SendDamage (speed, myParameter.Attack, eb.ModelName, false);
				}
			}
			// 貫通系スキル
			if (myParameter.AdvanceType == AdvanceType.Thrust) {
				List<EnemyBean> list = bounce.GetPierceHitEnemyList (new UnityEngine.Vector3d (transform.position), new UnityEngine.Vector3d (transform.forward), speed, delta, bounceBean);
				foreach (EnemyBean eb in list) {
					SendThrustDamage (speed, myParameter.Attack, new UnityEngine.Vector3d (transform.forward), eb.ModelName);
				}
			}

            // 完全に進む前に、飛び込めるかどうか判定を衝かせる。
            Dictionary<string, PlayerBounceController.FriendFireBean> friendFireDict = bounce.GetFriendFireListMod(new UnityEngine.Vector3d(transform.position), new UnityEngine.Vector3d(transform.forward), speed, delta, GetIdlePlayerList());
            if (friendFireDict.Count > 0)
            {
                FriendFireMod(friendFireDict, (int)States.Attack);
                // ここでリターンするとattackアニメのまま進んだ先で止めてしまうので、リターンしない。
            }


			
			// 自分の進行ベクトル補正
			if(isCessationAndHitstop){
				// The flag is cleared before moving so the hit-stop position is applied only once.
				isCessationAndHitstop = false;
				SetPosition(cessationAndHitstopPosition);
				DoTurn ();
				return;
			}else if (isBounce) {
				SetPosition (bounceBean.Intersection);
				DoTurn ();
				return;
			} else if (WarpController.Instance.IsActive) {

				// ワープポイントに触れたら、ワープする
				WarpPoint warpPoint = WarpController.Instance.GetTouchedPoint (bouncedPos);

					//ワープ封じのコード処理を追加
				var antiWarpBlock = false;

				// When AbilityIds exists it alone is searched; the single AbilityId is checked
				// only when the array is null. The anti-warp effect appears whenever the ability
				// is present, even if no warp point was touched.
				if (myParameter.AbilityIds != null)
				{
					foreach (var abilityId in myParameter.AbilityIds)
					{
						if (abilityId == AbilityManager.CONST_ABILITY_WARP_DISABLE)
						{
							antiWarpBlock = true;
							ShowAntiWarpEffect();
							break;
						}
					}
				}
				else
				{
					if (myParameter.AbilityId == AbilityManager.CONST_ABILITY_WARP_DISABLE)
					{
						antiWarpBlock = true;
						ShowAntiWarpEffect();
					}
				}

				// A warp needs both a touched point and no anti-warp ability.
				if (warpPoint != null && !antiWarpBlock) {

						// ワープポイント座標へ移動
						UnityEngine.Vector2 v2 = WarpController.Instance.GetNextPosition (warpPoint.ID);
						Debug.Log ("CurrentWarpPointId = " + warpPoint.ID.ToString () + " NextPosision = " + v2.ToString ());
						// The destination Vector2 maps x to x and y to z, with height 0.
						nextPosition = new UnityEngine.Vector3d (v2.x, 0f, v2.y);
						SetPosition (nextPosition);
						DoTurn ();
						return;
				}
				

			}

			SetPosition (bouncedPos);
			break;
		// A hit on an Enemy or the Stage switches to Reflect; other targets still stop the
		// character at the intersection, but the status stays the same.
		case MultiPlayerState.FriendlyFireMove:
			/// 反射滑走
			animPlayer.CrossFade (AnimationNamePlayer.Run, 0.3f);
			// 滑走先の座標を取得
			UnityEngine.Vector3d nextPosition1 = new UnityEngine.Vector3d (transform.position) + new UnityEngine.Vector3d (transform.forward) * speed * delta;
			// 滑走中の全範囲で引っかかるかどうかを判定するために、射線を作成する
			bool isB = bounce.InStopPosition (new UnityEngine.Vector3d (transform.position), nextPosition1, bounceBean);
			if (isB) {
				if (bounceBean.BounceTarget == BounceTarget.Enemy || bounceBean.BounceTarget == BounceTarget.Stage) {
					myStatus.ChangeStatus ((int)States.Reflect);
				}
				SetPosition (bounceBean.Intersection);
			} else {
				SetPosition (nextPosition1);
			}
			break;
		// Unlike FriendlyFireMove, any hit here switches to Reflect.
		case MultiPlayerState.FriendlyFire:
			animPlayer.CrossFade (AnimationNamePlayer.Run, 0.3f);
			/// 反射滑走/衝突待ち
			UnityEngine.Vector3d nextPosition2 = new UnityEngine.Vector3d (transform.position) + new UnityEngine.Vector3d (transform.forward) * speed * delta;
			bool isB2 = bounce.InStopPosition (new UnityEngine.Vector3d (transform.position), nextPosition2, bounceBean);
			if (isB2) {
				// 反射滑走
				myStatus.ChangeStatus ((int)States.Reflect);
				SetPosition (bounceBean.Intersection);
			} else {
				// 直進滑走
				SetPosition (nextPosition2);
			}
			break;
		// LookAt uses the old bounceBean's intersection plus refraction before GetReflection
		// replaces it; swapping these two lines would aim along the new bean.
		case MultiPlayerState.FriendlyFireTurnReady:
			/// 反射滑走開始
			myStatus.ChangeStatus ((int)States.Slider);
			transform.LookAt ((UnityEngine.Vector3)(bounceBean.Intersection + bounceBean.Refraction));
			bounceBean = bounce.GetReflection (new UnityEngine.Vector3d (transform.position), new UnityEngine.Vector3d (transform.forward), GetEnemyBeanList ());
			break;
		case MultiPlayerState.Turn:
			/// レース攻撃
			myStatus.ChangeStatus ((int)States.Attack);
			break;
		case MultiPlayerState.Attack:
			/// 反射レース攻撃
			myStatus.ChangeStatus ((int)States.SliderRace);
			break;
		// Mirrors Move but plays Attack1 when the special skill is locked and Special otherwise. A
		// captured item leads to SpAttackInit. There is no Thrust branch, and an aura follows the
		// path each frame.
		case MultiPlayerState.SpecialMove:
			if (isLockSpecialSkill) {
				animPlayer.CrossFade (AnimationNamePlayer.Attack1, 0.3f);
			} else {
				animPlayer.CrossFade (AnimationNamePlayer.Special, 0.3f);
			}

			UnityEngine.Vector3d nextPosition3 = new UnityEngine.Vector3d (transform.position) + new UnityEngine.Vector3d (transform.forward) * speed * delta;
			bool isBounce3 = bounce.InStopPosition (new UnityEngine.Vector3d (transform.position), nextPosition3, bounceBean);
			Vector3 bouncedPos3 = (isBounce3) ? (UnityEngine.Vector3)bounceBean.Intersection : (UnityEngine.Vector3)nextPosition3;

			// liner特殊スキル中かどうかを判定するために、射線を作成する
			bool gravity3 = bounce.IsInGravityBarrier (new UnityEngine.Vector3d (transform.position), GetEnemyBeanList ());
			if (gravity3) {
				// もし範囲内に入っていたらエフェクトを発生させる
				ShowGravityEffect ();
			}

	            if (!isFireInGravity && !isSwitchedDownForceGravity && gravity3 && myParameter.AbilityIds != null)
	            {
	                bool isLiner = false;
	                for (int i = 0; i < myParameter.AbilityIds.Length; i++)
	                {
	                    if (myParameter.AbilityIds[i] == AbilityManager.CONST_ABILITY_GRAVITY_DISABLE)
	                    {
	                        isLiner = true;
	                        break;
	                    }
	                }
	                if (!isLiner)
	                {
	                    SwitchDownForceGravity();
	                    isSwitchedDownForceGravity = true;
	                }
	            }
	            else if (!isFireInGravity && !isSwitchedDownForceGravity && myParameter.AbilityId != AbilityManager.CONST_ABILITY_GRAVITY_DISABLE && gravity3)
	            { // VSと挙動の合わせ
	                SwitchDownForceGravity();
	                isSwitchedDownForceGravity = true;
	            }

            // As in Move, a captured item counts, plays, clears the cache and returns without
            // moving.
            Dictionary<string, GameObject> dict3 = bounce.GetCapturedItem (new UnityEngine.Vector3d (transform.position), new UnityEngine.Vector3d (bouncedPos3), new UnityEngine.Vector3d (transform.forward), speed, delta, ItemManager.GetInstance ().GetCurrentItemList ());

			// 攻撃対象を更新するためにdictを上書き
			if (dict3.Count > 0) {
                bounce.SaveTemporaryCapturedItem(dict3);

                // 追加攻撃を使用するタイミングでキACを流す
                BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);

                myStatus.ChangeStatus ((int)States.SpAttackInit);

                    var capturedItemType = bounce.GetTemporaryCapturedItemType();

                    if (!capturedItemDict.ContainsKey(capturedItemType))
                    {
                        capturedItemDict.Add(capturedItemType, 1);
                    }
                    else
                    {
                        capturedItemDict[capturedItemType]++;
                    }

                    UseItem(bounce.GetTemporaryCapturedItem());
                    bounce.ClearTemporaryCapturedItem();

				return;
			}

			// 貫通系スキル
			if (myParameter.AdvanceType == AdvanceType.Pierce) {
				List<EnemyBean> list3 = bounce.GetPierceHitEnemyList (new UnityEngine.Vector3d (transform.position), new UnityEngine.Vector3d (transform.forward), speed, delta, bounceBean);
				foreach (EnemyBean eb in list3) {
					SendDamage (speed, myParameter.Attack, eb.ModelName, false);
				}
			}

            // 完全に進む前に、飛び込めるかどうか判定を衝かせる。
            Dictionary<string, PlayerBounceController.FriendFireBean> friendFireDict3 = bounce.GetFriendFireListMod(new UnityEngine.Vector3d(transform.position), new UnityEngine.Vector3d(transform.forward), speed, delta, GetIdlePlayerList());
            if (friendFireDict3.Count > 0)
            {
                // Allies on the path are handed SpAttackInit as their follow-up state.
                FriendFireMod(friendFireDict3, (int)States.SpAttackInit);
                // ここでリターンするとattackアニメのまま進んだ先で止めてしまうので、リターンしない。
            }

			// 自分の進行ベクトル補正
			if(isCessationAndHitstop){
				isCessationAndHitstop = false;
				// The aura is drawn at bounceBean's intersection even though the character is
				// placed at the hit-stop position.
				auraController.ShowAura(bounceBean.Intersection,transform.forward);
				SetPosition(cessationAndHitstopPosition);
				if (bounceBean.BounceTarget == BounceTarget.Stage) {
					DoSpecialTurn ();
				} else if (bounceBean.BounceTarget == BounceTarget.Enemy) {
					DoSpecialAttack ();
				}
				return;
			}else if (isBounce3) {
				auraController.ShowAura(bounceBean.Intersection,transform.forward);
				SetPosition (bounceBean.Intersection);
				if (bounceBean.BounceTarget == BounceTarget.Stage) {
					DoSpecialTurn ();
				} else if (bounceBean.BounceTarget == BounceTarget.Enemy) {
					DoSpecialAttack ();
				}
				return;
			} else if (WarpController.Instance.IsActive) {
					
					// ワープポイントに触れたら、ワープする
					WarpPoint warpPoint = WarpController.Instance.GetTouchedPoint (bouncedPos3);
					//ワープ封じのコード処理を追加

					var antiWarpBlock = false;

					if (myParameter.AbilityIds != null)
					{
						foreach (var abilityId in myParameter.AbilityIds)
						{
							if (abilityId == AbilityManager.CONST_ABILITY_WARP_DISABLE)
							{
								antiWarpBlock = true;
								ShowAntiWarpEffect();
								break;
							}
						}
					}
					else
					{
						if (myParameter.AbilityId == AbilityManager.CONST_ABILITY_WARP_DISABLE)
						{
							antiWarpBlock = true;
							ShowAntiWarpEffect();
						}
					}

					if (warpPoint != null && !antiWarpBlock) {

						// ワープポイント座標へ移動
						UnityEngine.Vector2 v2 = WarpController.Instance.GetNextPosition (warpPoint.ID);
						Debug.Log ("CurrentWarpPointId = " + warpPoint.ID.ToString () + " NextPosision = " + v2.ToString ());
						// After a warp, the aura is redrawn at the destination, facing the
						// direction left by DoSpecialTurn.
						nextPosition3 = new UnityEngine.Vector3d (v2.x, 0f, v2.y);
						SetPosition (nextPosition3);
						DoSpecialTurn ();

						auraController.ShowAura ((UnityEngine.Vector3)nextPosition3, transform.forward);
						return;
					}


			}

			SetPosition (bouncedPos3);
			auraController.ShowAura (bouncedPos3, transform.forward);
			break;
        // Waits for the Special animation to end, then goes to SpSubAttack when the shake effect
        // is on and to SpAttackInit otherwise.
        case MultiPlayerState.SpecialAttackLock:
            /// 攻撃開始（追加攻撃の表示を行う）
            if (isShakeEffect)
            {
                // 振ってる時だけ判定を実施する
                if (!animPlayer.IsPlaying(AnimationNamePlayer.Special))
                {
                    myStatus.ChangeStatus((int)States.SpSubAttack);
                }
            }
            else
            {
                if (!animPlayer.IsPlaying(AnimationNamePlayer.Special))
                {
                    myStatus.ChangeStatus((int)States.SpAttackInit);
                }
            }
			break;
		case MultiPlayerState.SpecialAttackLockWait:
            animPlayer.CrossFade(AnimationNamePlayer.Idle, 0.3f);
            break;
		// Once the Win animation finishes, WinIdle is cross-faded in every frame.
		case MultiPlayerState.Win:
			if (!animPlayer.IsPlaying(AnimationNamePlayer.Win)) {
				animPlayer.CrossFade (AnimationNamePlayer.WinIdle, 0.3f);
			}
			break;
		case MultiPlayerState.LoseReady:
			myStatus.ChangeStatus ((int)States.Lose);
			// 倒しに行くほう
			animPlayer.CrossFade (AnimationNamePlayer.LoseIdle, 0.3f);
            break;
		case MultiPlayerState.Lose:
			break;
		case MultiPlayerState.Menchi:
			animPlayer.CrossFade (AnimationNamePlayer.Menchi, 0.1f);
			break;
		// The status change makes this run once, so ReversalHitBack starts only one coroutine per
		// hit-back.
		case MultiPlayerState.HitBackReady:
			myStatus.ChangeStatus ((int)States.Hitback);
			animPlayer.CrossFade (AnimationNamePlayer.Dead, 0.3f);
            StartCoroutine(ReversalHitBack());
			break;
		case MultiPlayerState.HitBack:
			///ぶっ飛んで背中着くまで
			if (animPlayer.IsPlaying (AnimationNamePlayer.Dead)) {
				// Forward is flattened to the ground plane, and the character slides backwards at
				// 3 units per second while the Dead animation plays.
				UnityEngine.Vector3 vec = new UnityEngine.Vector3 (transform.forward.x, 0f, transform.forward.z);
				//ぶっ飛ぶ感じで移動。ほんとはもうちょい違うと思う
				transform.localPosition -= vec * 3 * Time.deltaTime;
			}
			break;
		// When the Reversal animation ends, the status returns to Idle and the turn controller is
		// told either that the enemy attack finished, if HP is empty, or to carry on the turn.
		case MultiPlayerState.Reversal:
			///ぶっ飛んで背中着いて起き上がるまで
			if (!animPlayer.IsPlaying (AnimationNamePlayer.Reversal)) {
				myStatus.ChangeStatus ((int)States.Idle);

				if (HpManager.GetInstance().IsDead()) {
					// turnコントローラーにhpが空の人が吹っ飛んだので、死んだことを伝える
					Container.Turn.SendMessage("FinishEnemyAttack");
				}
				else {
					// turnコントローラーに自分のターンが終わったことと次のプレイヤーを伝える
					Container.Turn.SendMessage("DoTurnFromReversal");
				}
			}
			break;
        case MultiPlayerState.WaitFrame:
            break;
        case MultiPlayerState.BondsAction:
            break;
		}
	}

	/// <summary>
	/// Timeline: 2 s after hit-back starts, the tanka-failure damage is applied; 0.5 s later HP is
	/// settled, Reversal plays and the status becomes Damaged, 2.5 s in all.
	/// </summary>
	private IEnumerator ReversalHitBack(){
		yield return new WaitForSeconds (2f);

        // 反転した際のダメージを与える
        this.TankaFailedDamage(DamageManager.GetInstance().CalcTankaFailedDamage());


		yield return new WaitForSeconds (0.5f);
		HpManager.GetInstance ().SendMessage ("DecisionHp");
		animPlayer.CrossFade (AnimationNamePlayer.Reversal, 0.1f);
		myStatus.ChangeStatus ((int)States.Damaged);
	}


	// 特殊技発射
	void FireSpecial ()
	{
		// 二重がけ防止
		Container.TouchController.SendMessage("DisableTouch");

		// 実処理
		FireSpecialProc ();

		RunningManager.GetInstance().ReadySpecialAttack = false;
	}



	// 停止
	void Stop ()
	{
		if (myStatus.IsEnabledStop () && speed <= 1) {
			// GameDirectorに滑走が終了したことを伝える
            StopProc();

            if (NetworkMultiTurnManager.GetInstance().GetAttackPlayer().name.Equals(gameObject.name))
            {
                 FinishTurn();
                 // 特殊防御だったら演出終了
                 if (isFiredSpecial)
                 {
                     auraController.HideAuraMod();
                 }
            }
		}
			
	}
	
	//タイムオーバー時の処理
	void TimeOutSkip(){
		
		myStatus.ChangeStatus ((int)States.Idle);
		bool skipDamage = false;

		// 自分のスピードを0にしする
		speed = 0;
		// downforceの速度をリセットする
		downForceController.SetSpeed (speed);
		
		// 反射用のキャッシュをクリアしておく
		bounce.ClearTemporaryReflectionEnemyBean();
        // 味方衝突判定のキャッシュもクリア
        bounce.ClearFriedFriendNameList();

        if (myParameter.AdvanceType == AdvanceType.Pierce)
        {
            bounce.ClearEnemyHitDictionary();
        }
		RangeOut();

		// 切り替えたアドバンタイプを戻す。
		if (switchAdvanceType)
        {
			myParameter.AdvanceType = tempAdvanceType;
			bounce = new PlayerBounceController(myParameter, logger);
			switchAdvanceType = false;
		}
		downForceController.StopDownForce();
		// フラグを切る
		isFireInGravity = false;
		isSwitchedDownForceGravity = false;
		// 演出がまだ実行されていたら止める
		if(capturedItemDict.Count > 0){
			HideEffects();
		}
		
		// 一定ターンでガイド原点移動を切る処理
		if (!skipDamage && guideEndTurn >0 && NetworkMultiTurnManager.GetInstance().GetCurrentTurn() + UserModelManager.GetInstance().GetPlayerModelList().Count + 1 >= guideEndTurn)
		{
			guide.SetRayActive(false);
			guideEndTurn = 0;
		}
		if(!skipDamage){
			// コンボできなくする
			bonds.ResetCombo();
		}

		// 現在アクションを行っているプレイヤーのターンを終了する
		FinishTurn();	
	}
	
	// ターン制限秒数開始(通常15秒)
	void StartCountDown () {
		timeLimit = 15;
		countDownRoutine = CountDown();
		StartCoroutine(countDownRoutine);
	}
	
	// ターン制限秒数開始(スキップ用)(3秒)
	void StartCountDownForSkip () {
		timeLimit = 3;
		countDownRoutine = CountDown();
		StartCoroutine(countDownRoutine);
	}


	/// <summary>
	/// Stops the coroutine stored by the latest Start call and hides the counter.
	/// </summary>
	public void StopCountDown()
	{
		StopCoroutine (countDownRoutine);
		ScreenBattle.Instance.HideTimeCount ();
	}
	
	// ターン制限秒数表示処理
	private IEnumerator CountDown() {

		timeCount = 0;
		while (timeCount <= timeLimit - 1) {
			ScreenBattle.Instance.SetTimeCount (NetworkMultiTurnManager.GetInstance().GetAttackPlayer(), (timeLimit - timeCount).ToString());
			yield return new WaitForSeconds(1.0f);
			timeCount++;
		}

		ScreenBattle.Instance.HideTimeCount ();

        // かっこいいメンチ実施中だったら阻止する
        NetworkMultiMenchiController menchiController = (NetworkMultiMenchiController) Container.MenchiController;
        // An active menchi is cancelled, with a 1 s pause before timeout handling continues.
        if (menchiController.NowMenchi()) {
            menchiController.CancelMenchi();
            yield return new WaitForSeconds(1.0f);
        }

		// 操作を受付ないようにする
		Container.TouchController.SendMessage ("StopCoroutineSendTouchData");
		
		// タイムオーバーしたプレイヤー名を伝えて、タッチコントローラーにリセットをメッセージする
		Container.TouchController.SendMessage ("TimeOutReset", NetworkMultiTurnManager.GetInstance().GetAttackPlayer());


        // ターンコントローラーから、PlayerStopコマンドに遷移してもらう
        yield return 0;

        // サーバとクライアントの判定(クライアント:1、サーバ:0)
        int talkerTypeParam = Toolbox.PhotonConnector.IsClient ? 1 : 0;
        
        // ダミーのタッチデータを送る(タッチを終了したことにする)
        MultiplayBattlePlayerTouchData newTouchData = 
            new MultiplayBattlePlayerTouchData(talkerTypeParam, 2, Vector3d.zero);

        // サーバ送信
        if (Toolbox.PhotonConnector.IsServer) {
            Toolbox.PhotonStateManager.StartServerBattleSendTouch (newTouchData);
        } else {
            Toolbox.PhotonStateManager.StartClientBattleSendTouch (newTouchData);
        }
        
        // コマンド処理が遷移してきたことを伝える
        if (Container.Turn) {
            Container.Turn.SendMessage("ChangeStateToWaitPlayerStop");
        }
        
        // 1フレーム待つ
        yield return 0;

		// 送信したタッチデータをクリアする
        if (Container.TouchController)
        {
            Container.TouchController.SendMessage("ClearReleaseData");
        }

        // 1フレーム待つ
        yield return 0;

        // ターン制御コントローラーにスキップしたことを伝える
        NetworkMultiTurnController ctrl = (NetworkMultiTurnController)Container.Turn;
        // The turn controller is flagged as skipped by timeout before TimeOutSkip finishes the
        // turn.
        if (ctrl != null) {
            ctrl.SetTurnSkipTimeOut(true);
        }

		// ダメージを受けて処理を終了させる
		TimeOutSkip();
	}



	// 攻撃終了
	void FinishTurn ()
	{
		logger.Log ("自身のターンのためターン切り替え処理実施");
		HideActiveCircle();
		myStatus.ChangeStatus ((int)States.Idle);
		Container.Turn.SendMessage ("WaitAllCharacterStop", gameObject);
	}

	// 溜め開始
	void Fire ()
	{
		// すでに押しているのにアタックを開始した場合は処理を行わないようにする
		if (myStatus.GetCurrentStatus () != MultiPlayerState.Pull) {
			return;
		}

		// 溜めムービー中かどうか
		// 溜めムービー中の場合は、攻撃は出さずに、短冊の読む処理に変更する。
		if (Container.MenchiController.isEnableKoukouSpecialAttack ()) {

			BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);

			animPlayer.Play (AnimationNamePlayer.Idle);

			myStatus.ChangeStatus ((int)States.TankaPart);
			RunningManager.GetInstance ().ReadySpecialAttack = true;
			// 特殊技ゲージ起動
			Container.MenchiController.SendMessage ("StartShowTanka");	
		} else {
			// 二重がけ防止
            Container.TouchController.SendMessage("DisableTouch");

			// Touch is disabled before FireProc so the shot cannot be triggered twice.
			FireProc ();
		}
	}

	// バウンド攻撃はバウンド位置を確定させないとエフェクトを出せない
	void FireMod(BounceBean bean) {
		// すでに押しているのにアタックを開始した場合は処理を行わないようにする
		if (myStatus.GetCurrentStatus () != MultiPlayerState.Pull) {
			return;
		}
		
		// 溜めムービー中かどうか
		// 溜めムービー中の場合は、攻撃は出さずに、短冊の読む処理に変更する。
		if (Container.MenchiController.isEnableKoukouSpecialAttack ()) {
			
			BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);
			
			//対戦相手視点でもIdleにしてほしかったので追記しました
			animPlayer.Play (AnimationNamePlayer.Idle);
			myStatus.ChangeStatus ((int)States.TankaPart);
			RunningManager.GetInstance ().ReadySpecialAttack = true;
			// 特殊技ゲージ起動
			Container.MenchiController.SendMessage ("StartShowTanka");	
		} else {
			
			// 二重がけ防止
			Container.TouchController.SendMessage("DisableTouch");

			FireProcMod(bean);
		}
	}
	
	public void SetIsHost (bool isHost) {
	}
}
