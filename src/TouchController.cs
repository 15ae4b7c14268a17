/*
 * Runs the drag-to-aim, release-to-fire touch input for the current attacking character in battle.
 * Each Update reads the first touch and steps a TouchStatus state machine: a press above the
 * bottom button band goes Idle to Start, the next frame goes to ShowRayMove, a drag past 15 pixels
 * goes to Move, and a release (or losing the touch during Move, via Out) fires through the Delay
 * coroutine. The pull arrow, the base yaw and the aimed yaw are fields shared across frames, and
 * ClearVarbs resets the drag fields between pulls. In Photon or Bluetooth play, SendTouchData
 * streams the aimed angles every 0.1 s while aiming. After firing, a single release packet is
 * sent, with bounce data for Reflect characters, and SetTouchData applies received angles to the
 * attacker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Toolbox;

/**
 * タッチ処理クラス
 */
public class TouchController : MonoBehaviour {
	
	// ステータス
	private TouchStatus status;

	// スタイル
	private GUIStyle style;
	
	// タッチ情報
	private Touch touch;

	// 跳ね返り
	private BounceController bounce;

	// スワイプ開始位置
	private Vector2d startPosition;
	
	// スワイプ移動位置
	private Vector2d movePosition;

	// 引っ張り位置
	private Vector2d pullPosition;

	// テンポラリ向き
	private Vector3d templocalEulerAngles;

	// 引っ張り距離
	private double pullDistance;

	// 移動距離
	private double moveDistance;

	// 角度
	private double angle;

	// 矢印ゲームオブジェクト
	private GameObject currentArrow = null;

	// 操作ロックフラグ
	private bool lockFlag = false;

	// バトル画面メイン
	private GameObject battleMain = null;

	// 下アンカーノード
	private Transform ancherBottom = null;
	
	// scaler情報
	private Transform scaler = null;

	// タッチ開始位置
	private Vector2d tempPosition;

	// 操作キャラクタ
	private GameObject mPlayer;

	// プレイヤー向き
	private Vector3d playerEulerAngles = Vector3d.zero;

	/** 開始 */
	private void Start() {
		// TouchStatus begins in Idle, which is the state the first Update expects.
		status = new TouchStatus();
		style = new GUIStyle();
		style.normal.textColor = Color.yellow;
		style.alignment = TextAnchor.MiddleLeft;
		style.fontSize = 20;

		// Each arrow is created only while its Container slot is null, so later instances reuse
		// it; both are parented to the battle screen and start hidden until a pull shows one.
		if (Container.Arrow1 == null) {
			Container.Arrow1 = Toolbox.ObjectManager.CreateObject("e0100a") as GameObject;
			Container.Arrow1.transform.parent = Container.ScreenBattle.transform;
			Container.Arrow1.SetActive(false);
		}
		if (Container.Arrow2 == null) {
			Container.Arrow2 = Toolbox.ObjectManager.CreateObject("e0101a") as GameObject;
			Container.Arrow2.transform.parent = Container.ScreenBattle.transform;
			Container.Arrow2.SetActive(false);
		}

		// Publishes this instance on Container.
		Container.TouchController = this;
	}
	
	/** 更新 */
	private void Update() {
		// 操作禁止なら何も無し
		if (lockFlag) {
			// lockFlag is set by DisableTouch and cleared by EnableTouch; while it is set, the
			// state machine does not advance at all.
			return;
		}
		
		// 通信対戦
		if (Toolbox.PhotonConnector.IsMultiplay) {
			// データが無い場合何も無し
			if (Toolbox.PhotonStateManager.MultiplayBattleSyncData == null || Toolbox.PhotonStateManager.MultiplayBattleSyncData.BattleCharacters.Count < 1) {
				// In networked play, input is handled only when sync data holds at least one
				// character and IsPlayerMe is true; the Bluetooth branch below applies the same
				// rule.
				return;
			} else if (!Toolbox.PhotonStateManager.IsPlayerMe) {
				return;
			}
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			if (Toolbox.BlueToothStateManager.MultiplayBattleSyncData == null || Toolbox.BlueToothStateManager.MultiplayBattleSyncData.BattleCharacters.Count < 1) {
				return;
			} else if (!Toolbox.BlueToothStateManager.IsPlayerMe) {
				return;
			}
		}

		// During the tutorial step flagged StepMenchiLockPull, pulling is blocked: the menchi
		// start button is re-enabled if locked, and the rest of Update is skipped every frame.
		if (TutorialManager.GetInstance().IsTutorialQuest() &&
		    TutorialManager.GetInstance().StepMenchiLockPull) {
			if (Container.MenchiController.IsLocked()) {
				Container.MenchiController.EnableMenchiStart();
			}
			return;
		}

		// ストーリー中はタッチ処理を行わない
		if (RunningManager.GetInstance().Story) {
			return;
		}
		
		// 必殺技発動タイミングはタッチ操作不能
		if (RunningManager.GetInstance().ReadySpecialAttack) {
			return;
		}
		
		// 現在の状態
		TouchState curSts = status.GetCurrentStatus();
		
		// 操作キャラクタの取得
		GameObject player = null;
		// The attacker comes from the turn manager that matches the play mode; the same three-way
		// choice recurs for character data and controllers further down.
		if (Toolbox.PhotonConnector.IsMultiplay) {
			player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			player = MultiTurnManager.GetInstance().GetAttackPlayer();
		} else {
			player = TurnManager.GetInstance().GetAttackPlayer();
		}

		// 操作キャラが存在しない場合は何も無し
		if (player == null) {
			return;
		}
		
		// AUTOの場合（キャラは射出しない）
		if ((GameConst.IsAutoMode) 
		    && !Toolbox.BlueToothConnector.IsMultiplay && !Toolbox.PhotonConnector.IsMultiplay) {
			// テスト用キャラ設定（操作状態）
			PlayerController mpc = UserDataManager.GetInstance().GetController(player.name);
			// Auto mode applies only offline; once the attacker reaches Pull_ready_wait, it gets a
			// random yaw between -180 and 180 and is sent ReadyForPull and then Fire in the same
			// frame, without any arrow or ray.
			if (mpc.GetMyState() == (int)PlayerState.Pull_ready_wait) {
				// 射出場合（ランダム）
				ClearVarbs();
				Vector3d eulerAngles = new Vector3d(0, Random.Range(-180f, 180f), 0);
				player.transform.eulerAngles = (Vector3)eulerAngles;
				player.SendMessage("ReadyForPull");
				player.SendMessage("Fire");
			}
			return;
		}
		
		// タッチが0の場合で移動中の場合は矢印が消える
		// （地上数ミリになると移動したままスカってしまうので、ここで射出する）
		if (Input.touchCount == 0 && curSts == TouchState.Move) {
			// curSts was read before this change, so this frame still returns at the next check,
			// and the Out case runs on the following Update.
			status.ChangeStatus(TouchState.Out);
		}
		
		// タッチが0の場合で移動中の場合以外は何も無し
		if (Input.touchCount == 0 && curSts != TouchState.Out) {
			// Only Out may proceed without a touch; the touch field then keeps the previous
			// frame's value, which the Out case does not read.
			return;
		}
		
		// タッチを取得
		if (Input.touchCount > 0) {
			touch = Input.GetTouch(0);
		}
		
		// タッチ操作前の状態
		switch (curSts) {
		// IDLE
		case TouchState.Idle:
			if (ScreenBattle.Instance != null) {
				// While idle, the skill-change icons are hidden on every frame.
				ScreenBattle.Instance.HideFriendlyFireSkillIcons();
			}
			// タッチ開始で状態（START）へ
			if (touch.phase == TouchPhase.Began) {
				// The screen position is carried into the double-precision vector types used
				// throughout the drag maths.
				tempPosition = (Vector2d)new Vector3d(touch.position);

				// ボタンリスト表示中はタッチ爆無効
				if (!CanPullStart(tempPosition)) {
					// CanPullStart rejects presses at or below the bottom button band, so tapping
					// those buttons never starts a pull.
					return;
				} 

				// メンヒプルボタン無効
				Container.MenchiController.DisableMenchiStart();
				if (Toolbox.PhotonConnector.IsMultiplay) {
					NetworkMultiPlayerController ntmpc = UserDataManager.GetInstance().GetNtMultiController(player.name);
					// A pull can start only while the attacker's controller reports
					// Pull_ready_wait; the controller type depends on the play mode.
					if (ntmpc.GetMyState() != (int)PlayerState.Pull_ready_wait) {
						return;
					}
				} else if (Toolbox.BlueToothConnector.IsMultiplay) {
					MultiPlayerController mpc = UserDataManager.GetInstance().GetMultiController(player.name);
					if (mpc.GetMyState() != (int)PlayerState.Pull_ready_wait) {
						return;
					}
				} else {
					// テスト用キャラ設定（操作状態）
					PlayerController mpc = UserDataManager.GetInstance().GetController(player.name);
					if (mpc.GetMyState() != (int)PlayerState.Pull_ready_wait) {
						return;
					}
				}
				status.ChangeStatus(TouchState.Start);

				// Both arrows are moved 0.1 above the attacker, although only one of them is shown
				// later.
				Vector3 pos = player.transform.position;
				pos.y += 0.1f;
				
				// 引っ張り矢印ゲームオブジェクトの場所変更
				Container.Arrow1.transform.position = pos;
				Container.Arrow2.transform.position = pos;

				if (ScreenBattle.Instance != null) {
					// スキルチェンジ アイコン表示
					ScreenBattle.Instance.ShowFriendlyFireSkillIcons();
				}
			}
			break;
		// START
		case TouchState.Start:
			// タッチスライド開始の場合は、引っ張り矢印の表示状態となる（ SHOW_RAY_MOVE）
			status.ChangeStatus(TouchState.ShowRayMove);
			
			// スワイプ開始時の座標を取得
			startPosition = (Vector2d)new Vector3d(touch.position);
			
			// 引っ張り矢印ゲームオブジェクトの取得
			if (currentArrow == null) {
				// The arrow is chosen once per pull and kept until Delay, CancelPull, TimeOutReset
				// or ClearReleaseData sets it back to null: Arrow1 for a Reflect character, Arrow2
				// otherwise.
				BasicCharacterData bcd = null;
				if (Toolbox.PhotonConnector.IsMultiplay) {
					bcd = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
				} else if (Toolbox.BlueToothConnector.IsMultiplay) {
					bcd = MultiTurnManager.GetInstance().GetAttackPlayerData();
				} else {
					bcd = TurnManager.GetInstance().GetAttackPlayerData();	
				}
				if (bcd.AdvanceType == AdvanceType.Reflect) {
					currentArrow = Container.Arrow1;
				} else {
					currentArrow = Container.Arrow2;
				}
			}
			
			// タッチ中止の場合は、IDLEに戻す
			if (touch.phase == TouchPhase.Ended) {
				// A release before any real drag returns to Idle without firing.
				status.ChangeStatus(TouchState.Idle);
				ClearVarbs();	
				// メンヒプルボタン有効
				Container.MenchiController.EnableMenchiStart();
			}
			break;
		// SHOW_RAY_MOVE
		case TouchState.ShowRayMove:
			// スライド中
			if (touch.phase == TouchPhase.Moved) {
				// 移動後の座標を取得
				pullPosition = (Vector2d)new Vector3d(touch.position); 
				// pullDistance is measured in screen pixels and keeps its last value on frames
				// with no movement.
				pullDistance = Vector2d.Distance(startPosition, pullPosition);
			} 

			// スワイプ距離が規定値を超えた場合は、引っ張り矢印展開状態に移行
			if (pullDistance > 15) {
				status.ChangeStatus(TouchState.Move);
				player.SendMessage("ReadyForPull");
				
				// 移動ベクトル
				Vector3d st = CameraManager.GetInstance().ConvertVector2ToVector3(CameraType.Main, startPosition, Vector3d.zero);
				Vector3d pu = CameraManager.GetInstance().ConvertVector2ToVector3(CameraType.Main, pullPosition, Vector3d.zero);
				// Both screen points are projected through the main camera, so their difference is
				// the drag direction in world space.
				Vector3d vector = pu - st;

				// 引っ張り矢印を表示
				currentArrow.SetActive(true);
				// 引っ張り矢印の目標点設定
				currentArrow.transform.LookAt((Vector3)(new Vector3d(player.transform.position) + -vector * 1.5));

				// 引っ張り矢印のサイズを変更
				currentArrow.transform.localScale = (Vector3)new Vector3d(1, 1, pullDistance / 25);
				
				// 操作キャラの向きを変更
				player.transform.LookAt((Vector3)(new Vector3d(player.transform.position) + -vector * 1.5));
				
				// ローテーション変更前の値を取っておく
				templocalEulerAngles = new Vector3d(player.transform.localEulerAngles);

				if (ScreenBattle.Instance != null) {
					// スキルチェンジ アイコン表示
					ScreenBattle.Instance.ShowFriendlyFireSkillIcons();
				}

				// マルチ
				// 他プレイヤーに引っ張り情報送信
				if (Toolbox.PhotonConnector.IsMultiplay) {
					// endSend must be true before the coroutine starts, or its loop exits at once;
					// playerEulerAngles seeds the first packet. The coroutine is started by name
					// so that StopCoroutine("SendTouchData") can stop it.
					endSend = true;
					playerEulerAngles = templocalEulerAngles;
					StartCoroutine("SendTouchData");
				} else if (Toolbox.BlueToothConnector.IsMultiplay) {
					endSend = true;
					playerEulerAngles = templocalEulerAngles;
					StartCoroutine("SendTouchData");
				}
			}

			// スライド終了時
			if (touch.phase == TouchPhase.Ended) {
				// 状態をタッチ中止に移行
				status.ChangeStatus(TouchState.Idle);
				ClearVarbs();	
				HideRay(player);
				// Releasing here cancels the pull, so the character is sent ReadyForAttack rather
				// than Fire.
				player.SendMessage("ReadyForAttack");
				// メンヒプルボタン有効
				Container.MenchiController.EnableMenchiStart();
			}
			break;
		// HOLD
		case TouchState.Hold:
			break;
		case TouchState.Move:
			// In Move, the swipe origin stays fixed and the aim follows the angle between the
			// first pull direction and the current one.
			if (touch.phase == TouchPhase.Moved) {
				// 移動後の座標を取得
				movePosition = (Vector2d)new Vector3d(touch.position); 
				// 移動後との距離を取得
				moveDistance = Vector2d.Distance(startPosition, movePosition);
				 
				// 開始座標から引っ張り座標へのベクトル
				Vector2d vpull = pullPosition - startPosition;
				// 開始座標から移動座標へのベクトル
				Vector2d vmove = movePosition - startPosition;
				// なす角を求める
				angle = Vector2d.Angle(vpull, vmove);
				// 外積を求める
				Vector3d cross = Vector3d.Cross((Vector3d)vpull, (Vector3d)vmove);
				// 外積のZの値が正（マイナス）の時、0°～360°に変換
				if (cross.z > 0) {
					angle = 360 - angle;
				}
				
				// 引っ張り矢印ゲームオブジェクトの位置と向きを変更
				currentArrow.transform.localEulerAngles = (Vector3)new Vector3d(0, templocalEulerAngles.y + angle, 0);
				
				// 引っ張り矢印ゲームオブジェクトのサイズを変更
				double length = moveDistance / 25;
				// The length is clamped to at least 1: 10 px gives 0.4, raised to 1, while 100 px
				// gives 4.
				currentArrow.transform.localScale = (Vector3)new Vector3d(1, 1, length < 1 ? 1 : length);

				// 操作キャラクタの向きを変更
				player.transform.localEulerAngles = (Vector3)new Vector3d(0, templocalEulerAngles.y + angle, 0);

				// 回転させる前の値を保存する
				playerEulerAngles = new Vector3d(player.transform.localEulerAngles);

				// レイのスプライトを表示する
                DrawRay(player);
				
				Vector3d cv = new Vector3d(movePosition.x, 0, movePosition.y);
				Vector3d sv = new Vector3d(startPosition.x, 0, startPosition.y);
				// Screen x and y are placed into x and z for the hit-circle test of radius 20
				// around the origin; when it succeeds, the pull is abandoned and the character
				// returns to ReadyForAttack.
				if (PhysicsCalculator.GetInstance().InHitCircle(cv, sv, 20)) {
					// 状態をタッチ中止に移行
					status.ChangeStatus(TouchState.Idle);
					ClearVarbs();		
					// 引っ張り矢印を消す
					currentArrow.SetActive(false);

					if (ScreenBattle.Instance != null) {
						// スキルチェンジ アイコン非表示
						ScreenBattle.Instance.HideFriendlyFireSkillIcons();
					}
					
					// レイのスプライトを消す					
					HideRay(player);
					player.SendMessage("ReadyForAttack");
					// メンヒプルボタン有効
					Container.MenchiController.EnableMenchiStart();
				}
			}
			
			// 射出
            if (touch.phase == TouchPhase.Ended) {
				// StartCoroutine runs Delay up to its first yield immediately, so the state is
				// already Hold before this Update returns, and the Hold case ignores further
				// frames.
				StartCoroutine(Delay(player));
			}
			break;
		// タッチ中止時
		case TouchState.Out:
			// Out is left only inside Delay, which moves the state to Hold before waiting a frame.
			StartCoroutine(Delay(player));
			break;
		}
	}

	/**
	 * 射出時の遅延
	 */
	private IEnumerator Delay(GameObject player) {
		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン非表示
			ScreenBattle.Instance.HideFriendlyFireSkillIcons();
		}
		status.ChangeStatus(TouchState.Hold);
		// Yielding 0 defers the rest of the method to the next frame.
		yield return 0;	
	
		CameraManager.GetInstance().SetFireCamera();
		
		// 状態をタッチ中止に移行
		status.ChangeStatus(TouchState.Idle);

		ClearVarbs();		
		
		// レイのスプライトを消す
		HideRay(player);
		
		// プレイヤー向き変更
		player.transform.localEulerAngles = (Vector3)playerEulerAngles;
		
		// プレイヤー射出
		player.SendMessage("Fire");

		// 引っ張り矢印を消す
		currentArrow.SetActive(false);

		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン非表示
			ScreenBattle.Instance.HideFriendlyFireSkillIcons();
		}
		
		// 引っ張り矢印ゲームオブジェクトを解除
		currentArrow = null;

		// 通信対戦時はデータを送信する
		if (Toolbox.PhotonConnector.IsMultiplay) {
			SendReleaseDataNT();
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			SendReleaseData();
		}

	}
	
	/**
	 * 引っ張りキャンセル
	 */
	private void CancelPull(GameObject player) {
		// 状態をタッチ中止に移行
		status.ChangeStatus(TouchState.Idle);

		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン非表示
			ScreenBattle.Instance.HideFriendlyFireSkillIcons();
		}

		ClearVarbs();
		
		// 引っ張り矢印を消す
		currentArrow.SetActive(false);
		currentArrow = null;
		
		// レイのスプライトを消す
		HideRay(player);
		player.SendMessage("ReadyForAttack");
	}

	/**
	 * タイムアウト用リセット
	 */
	private void TimeOutReset(GameObject player) {
		
		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン非表示
			ScreenBattle.Instance.HideFriendlyFireSkillIcons();
		}

		// 状態をタッチ中止に移行
		status.ChangeStatus(TouchState.Idle);
		
		ClearVarbs();
		
		// 引っ張り矢印を消す
		if (currentArrow != null) {
			currentArrow.SetActive(false);
			currentArrow = null;
		}
	
		HideRay(player);
	}

	/**
	 * レイを隠す
	 */
	private void HideRay(GameObject player) {
		// The character must carry a CharacterGuide component; ShowRay and DrawRay rely on the
		// same requirement.
		CharacterGuide guide = player.GetComponent<CharacterGuide>();
        guide.HideRay();
	}
	
	/**
	 * レイを表示する
	 */
	private void ShowRay(GameObject player) {
		CharacterGuide guide = player.GetComponent<CharacterGuide>();
        guide.ShowRay();
	}
	
	/**
	 * ワーク変数クリア
	 */
	private void ClearVarbs() {
		// Resets the drag positions, pullDistance, base yaw and angle; moveDistance,
		// playerEulerAngles, currentArrow and the state are left as they are.
		startPosition = Vector2d.zero;
		movePosition = Vector2d.zero;
		pullPosition = Vector2d.zero;
		pullDistance = 0;
		templocalEulerAngles = Vector3d.zero;
		angle = 0;
	}
	
	/** 文字描画 */
	private void OnGUI() {
	}

	/**
	 * プレイヤの操作情報をサーバに送信する
	 */
	private bool endSend = true;
	/// <summary>
	/// Every 0.1 s, sends a Hold packet with the current playerEulerAngles, which Move refreshes
	/// each frame. The packet is tagged Remote on a client and Local on the master, and sent
	/// through the server or client call as appropriate. The loop stops when endSend is false or
	/// the coroutine is stopped.
	/// </summary>
	private System.Collections.IEnumerator SendTouchData() {
		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン表示
			ScreenBattle.Instance.ShowFriendlyFireSkillIcons();
		}
		while (endSend) {
			// マルチの場合は情報を送信
			if (Toolbox.PhotonConnector.IsMultiplay) {
				int dataType = Toolbox.PhotonConnector.IsClient ? (int)MultiLocalRemote.Remote : (int)MultiLocalRemote.Local;	// マスタはローカル、クライアントはリモート
				int status = (int)MultiReleaseStatus.Hold;	// 移動中
				MultiplayBattlePlayerTouchData data = new MultiplayBattlePlayerTouchData(dataType, status, playerEulerAngles);
				if (Toolbox.PhotonConnector.IsServer) {
					Toolbox.PhotonStateManager.StartServerBattleSendTouch(data);
				} else {
					Toolbox.PhotonStateManager.StartClientBattleSendTouch(data);
				}
			} else if (Toolbox.BlueToothConnector.IsMultiplay) {
				int dataType = Toolbox.BlueToothConnector.IsClient ? (int)MultiLocalRemote.Remote : (int)MultiLocalRemote.Local;	// マスタはローカル、クライアントはリモート
				int status = (int)MultiReleaseStatus.Hold;	// 移動中
				MultiplayBattlePlayerTouchData data = new MultiplayBattlePlayerTouchData(dataType, status, playerEulerAngles);
				if (Toolbox.BlueToothConnector.IsServer) {
					Toolbox.BlueToothStateManager.StartServerBattleSendTouch(data);
				} else {
					Toolbox.BlueToothStateManager.StartClientBattleSendTouch(data);
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/**
	 * プレイヤが射出した情報をサーバに送信する(ネットワーク対戦)
	 */
	private void SendReleaseDataNT() {
		// Stops the countdown and the streaming coroutine first, so no Hold packet can follow the
		// single Release packet.
		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン非表示
			ScreenBattle.Instance.HideFriendlyFireSkillIcons();
		}
		NetworkMultiPlayerController ntmpc = UserDataManager.GetInstance().GetNtMultiController(NetworkMultiTurnManager.GetInstance().GetAttackPlayer().name);
		// カウントダウン停止
		ntmpc.StopCountDown();
		// 座標データ送信停止
		StopCoroutineSendTouchData();
		int dataType = Toolbox.PhotonConnector.IsClient ? (int)MultiLocalRemote.Remote :  (int)MultiLocalRemote.Local;	// マスタはローカル、クライアントはリモート
		int status = (int)MultiReleaseStatus.Release;	// 射出状態
		MultiplayBattlePlayerTouchData data = new MultiplayBattlePlayerTouchData(dataType, status, playerEulerAngles);
		// 跳弾情報取得
		BasicCharacterData cd = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
		// For a Reflect character, the first bounce is computed from the attacker's position and
		// forward against the enemy list. The enemy's model name and position are added only when
		// the bounce is an EnemyBounceInfo.
		if (cd.AdvanceType == AdvanceType.Reflect) {
			BounceController bounce = new BounceController(AdvanceType.Reflect);
			GameObject attackPlayer = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
			NetworkMultiPlayerController mpc = UserDataManager.GetInstance().GetNtMultiController(attackPlayer.name);
			BounceBean result = bounce.GetReflection(new Vector3d(attackPlayer.transform.position), new Vector3d(attackPlayer.transform.forward), mpc.GetEnemyBeanListMod());
			if (result is EnemyBounceInfo) {
				EnemyBounceInfo ebi = (EnemyBounceInfo)result;
				data.SetBounceData(ebi.Intersection, ebi.Refraction, (int)ebi.BounceTarget, (int)ebi.Direction, ebi.EnemyBean.ModelName, ebi.EnemyBean.Position);
			} else {
				data.SetBounceData(result.Intersection, result.Refraction, (int)result.BounceTarget, (int)result.Direction);
			}
		}
		if (Toolbox.PhotonConnector.IsServer) {
			Toolbox.PhotonStateManager.StartServerBattleSendTouch(data);
		} else {
			Toolbox.PhotonStateManager.StartClientBattleSendTouch(data);
		}
		// Once the release is sent, the turn object is switched to waiting for the player to stop.
		Container.Turn.SendMessage("ChangeStateToWaitPlayerStop");
	}

	/**
	 * プレイヤが射出した情報をサーバに送信する(Bluetooth対戦)
	 */
	private void SendReleaseData() {
		// Bluetooth counterpart of SendReleaseDataNT, with the same order: stop the countdown and
		// the stream, build the Release packet, add bounce data for Reflect characters, send, then
		// hand off to the turn object.
		if (ScreenBattle.Instance != null) {
			// スキルチェンジ アイコン非表示
			ScreenBattle.Instance.HideFriendlyFireSkillIcons();
		}
		MultiPlayerController mpc = UserDataManager.GetInstance().GetMultiController(MultiTurnManager.GetInstance().GetAttackPlayer().name);
		// カウントダウン停止
		mpc.StopCountDown();
		// 座標データ送信停止
		StopCoroutineSendTouchData();
		int dataType = Toolbox.BlueToothConnector.IsClient ? (int)MultiLocalRemote.Remote :  (int)MultiLocalRemote.Local;	// マスタはローカル、クライアントはリモート
		int status = (int)MultiReleaseStatus.Release;	// 射出状態
		MultiplayBattlePlayerTouchData data = new MultiplayBattlePlayerTouchData(dataType, status, playerEulerAngles);
		// 跳弾情報取得
		BasicCharacterData cd = MultiTurnManager.GetInstance().GetAttackPlayerData();
		if (cd.AdvanceType == AdvanceType.Reflect) {
			BounceController bounce = new BounceController(AdvanceType.Reflect);
			GameObject attackPlayer = MultiTurnManager.GetInstance().GetAttackPlayer();
			MultiPlayerController attackMpc = UserDataManager.GetInstance().GetMultiController(attackPlayer.name);
			BounceBean result = bounce.GetReflection(new Vector3d(attackPlayer.transform.position), new Vector3d(attackPlayer.transform.forward), attackMpc.GetEnemyBeanListMod());
			if (result is EnemyBounceInfo) {
				EnemyBounceInfo ebi = (EnemyBounceInfo)result;
				data.SetBounceData(ebi.Intersection, ebi.Refraction, (int)ebi.BounceTarget, (int)ebi.Direction, ebi.EnemyBean.ModelName, ebi.EnemyBean.Position);
			} else {
				data.SetBounceData(result.Intersection, result.Refraction, (int)result.BounceTarget, (int)result.Direction);
			}
		}
		if (Toolbox.BlueToothConnector.IsServer) {
			Toolbox.BlueToothStateManager.StartServerBattleSendTouch(data);
		} else {
			Toolbox.BlueToothStateManager.StartClientBattleSendTouch(data);
		}
		Container.Turn.SendMessage("ChangeStateToWaitPlayerStop");
	}
	
	/**
	 * プレイヤ操作同期を停止
	 */
	private void StopCoroutineSendTouchData() {
		// Clearing the flag as well as stopping by name ends the loop even if the coroutine is
		// still pending.
		endSend = false;
		StopCoroutine("SendTouchData");
	}
	
	/**
	 * プレイヤのリリース情報をクリアする
	 */
	private void ClearReleaseData() {
		// 状態をタッチ中止に移行
		status.ChangeStatus(TouchState.Idle);
		// 引っ張り矢印を消す
		if (currentArrow != null) {
			// The icons are hidden only when an arrow was active, so a call with no pull in
			// progress just sets Idle.
			currentArrow.SetActive(false);
			currentArrow = null;

			if (ScreenBattle.Instance != null) {
				// スキルチェンジ アイコン非表示
				ScreenBattle.Instance.HideFriendlyFireSkillIcons();
			}
		}
	}

	/**
	 * プレイヤの移動情報を設定する
	 */
	private void SetTouchData(MultiplayBattlePlayerTouchData touch) {
		// Applies a received touch packet to the attacker. If no arrow is shown, it picks one by
		// advance type and shows it at a fixed length of 5. Entering Hold makes the local switch
		// ignore input.
		if (currentArrow == null) {
            BasicCharacterData bcd = null;
            if (Toolbox.PhotonConnector.IsMultiplay) {
                bcd = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
            } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                bcd = MultiTurnManager.GetInstance().GetAttackPlayerData();
            } else {
                bcd = TurnManager.GetInstance().GetAttackPlayerData();	
            }
			if (bcd.AdvanceType == AdvanceType.Reflect) {
				currentArrow = Container.Arrow1;
			} else {
				currentArrow = Container.Arrow2;
			}
			currentArrow.SetActive(true);
			currentArrow.transform.localScale = new Vector3(1, 1, 5);

			if (ScreenBattle.Instance != null) {
				// スキルチェンジ アイコン表示
				ScreenBattle.Instance.ShowFriendlyFireSkillIcons();
			}
		}
		status.ChangeStatus(TouchState.Hold);
		
		if (Toolbox.PhotonConnector.IsMultiplay) {
			mPlayer = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			mPlayer = MultiTurnManager.GetInstance().GetAttackPlayer();
		} else {
			mPlayer = TurnManager.GetInstance().GetAttackPlayer();
		}
		PlayerControllerBase mpc = null;
		if (Toolbox.PhotonConnector.IsMultiplay) {
			mpc = UserDataManager.GetInstance().GetNtMultiController(mPlayer.name);
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			mpc = UserDataManager.GetInstance().GetMultiController(mPlayer.name);
		} else {
			mpc = UserDataManager.GetInstance().GetController(mPlayer.name);
		}
		// 射出状態なら引っ張り開始の処理を実行しない
		if (mpc.GetMyState() != (int)PlayerState.Release_wait) {
			mPlayer.SendMessage("ReadyForPull");
		}
	
		Vector3 pos = mPlayer.transform.position;
		pos.y += 0.1f;
		
		// 引っ張り矢印ゲームオブジェクトの場所変更
		currentArrow.transform.position = pos;
		
		// The received angles replace playerEulerAngles as well as the arrow and character
		// rotation, so a later Delay on this side would fire with them.
		playerEulerAngles = new Vector3d(touch.EulerAnglesX, touch.EulerAnglesY, touch.EulerAnglesZ);
		currentArrow.transform.localEulerAngles = (Vector3)playerEulerAngles;
		mPlayer.transform.localEulerAngles = (Vector3)playerEulerAngles;
	}

	private bool CanPullStart(Vector2d position) {
		// Looks up BattleMain, AnchorBottom and UIScaler on first use and caches them; without
		// BattleMain, no pull can start.
		if (battleMain == null) {
			battleMain = GameObject.Find("BattleMain");
		}

		if (battleMain == null) {
			return false;
		}

		if (ancherBottom == null) {
			ancherBottom = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "AnchorBottom");
		}

		if (scaler == null) {
			scaler = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "UIScaler");
		}

		GameObject camera = CameraManager.GetInstance().GetCamera (CameraType.Main);

		// The touch is projected to the world through the main camera and back to screen space,
		// then shifted so that the screen centre is the origin.
		Vector3d rawPoint = CameraManager.GetInstance().ConvertVector2ToVector3 (CameraType.Main, position, Vector3d.zero);
		Vector3d screenPoint = new Vector3d (camera.camera.WorldToScreenPoint ((Vector3)rawPoint));

		Vector3d p = new Vector3d (
			screenPoint.x - GarbezaUIResolution.screenCenter.x,
			screenPoint.y - GarbezaUIResolution.screenCenter.y,
			0
		);

		float btnSize = scaler.localScale.y * 176;
		float offsetSize = scaler.localScale.y * 30;
		// The rejected band ends at the anchor's y plus (176 + 30) times the scaler's y scale. For
		// example, scale 1 and anchor y -320 give -114, so a centred y of -200 is rejected and
		// -100 is accepted.
		float cameraY = ancherBottom.localPosition.y + btnSize + offsetSize;

		if (p.y <= cameraY) {
			return false;
		}

		return true;
	}

    private void DrawRay(GameObject player) {
        // Called on each Move frame while the finger moves, keeping the guide ray visible during
        // aiming.
        CharacterGuide entity = player.GetComponent<CharacterGuide>();
        entity.ShowRay();
    }
	
	/** レイデータの作成 */
	private RayBean MakeRayBean(GameObject player) {
		
		// Builds a ray from the character's position to the first bounce intersection and on along
		// the refraction, storing the BounceController it uses in the bounce field.
		CharacterModelBean ccm = UserModelManager.GetInstance().GetCharacterModelBean(player.name);
		bounce = new BounceController(ccm.CharacterData.AdvanceType);
		
		BounceBean bb = bounce.GetReflection(new Vector3d(player.transform.position)
                                             , new Vector3d(player.transform.forward)
                                             , GetEnemyBeanList());
		
		return new RayBean(new Vector3d(player.transform.position)
		                   , bb.Intersection
		                   , bb.Intersection + bb.Refraction);
	}
	
	/** 敵情報のリストを取得 */
	private List<EnemyBean> GetEnemyBeanList() {
		return MonsterModelManager.GetInstance().GetEnemyBeanList();
	}

	/**
	 * タッチ操作ON
	 */
	private void EnableTouch() {
		lockFlag = false;
	}
	
	/**
	 * タッチ操作OFF
	 */
	private void DisableTouch() {
		// Only the lock flag, the state and the drag fields change here; arrow and ray visibility
		// are left as they are.
		lockFlag = true;
		status.ChangeStatus(TouchState.Idle);
		ClearVarbs();
	}
}

/**
 * タッチ操作ステータス
 */
public class TouchStatus {
	private TouchState state;
	
	public TouchStatus() {
		state = TouchState.Idle;
	}
	
	public TouchState GetCurrentStatus() {
		return state; 
	}
	
	public void ChangeStatus(TouchState state) {
		this.state = state;
	}
}
