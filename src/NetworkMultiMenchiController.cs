/*
 * Runs the network-multiplayer "menchi" action as a per-frame state machine held in menchiStatus.
 * A local button press through MenchiStart, or beam data received through MenchiStartOther, goes
 * to MenchiButton. MenchiButton either starts the action (state Start) or cancels it (state Idle),
 * and the sending player broadcasts the beam status over Photon. Update then moves Start to
 * TapTarget and tells the turn controller to wait for a target. StartShowTanka parks the state in
 * Wait, poses the attacker alone in front of the special camera and hands over to the tanka
 * controller. MenchiEnd sets End, and in that state Update restores the hidden UI, applies any
 * heal and fires the special if the tanka succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class NetworkMultiMenchiController : MenchiControllerBase {
	/// <summary>
	/// Created in Start; Update and every public entry point read it, so none of them can run
	/// before Start.
	/// </summary>
	private MenchiStatus menchiStatus;

	private Touch touch;
	private Vector2d touchPosition;
	private Vector3d vec3Position;
	private GameObject target;
	private Vector3 end;

	private GUIStyle style;

	/// <summary>
	/// Filled by SetMenchiPosition and read back by SetMainPosition, so SetMainPosition relies on a
	/// SetMenchiPosition call having come first.
	/// </summary>
	private Vector3d playerTempPosition;
	private Vector3d playerTempForward;
	private Vector3d enemyTempPosition;
	private Vector3d enemyTempForward;

	/// <summary>
	/// Unscaled size of the box CanTapTankaStart checks; both values are multiplied by the scaler's
	/// local scale before use.
	/// </summary>
	private float rangeWidth = 450f;
	private float rangeHeight = 100f;


	// 一時退避用
	private Dictionary<string, Vector3> tempForwardDict;

	private Transform uiRoot;
	private Transform battleMain;
	private Transform scaler;
	private Transform partsRoot;

	/// <summary>
	/// Gates the tap-exclusion check in CanTapTankaStart; both End and Cancel reset it.
	/// </summary>
	private bool isShowTankaStart = false;

	/// <summary>
	/// True from the moment a menchi starts in MenchiButton until a cancel or the next Start, and
	/// read by other code through the overrides below.
	/// </summary>
	private bool enableKoukouSpecialAttack = false;


	public override void setEnableKoukouSpecialAttack(bool flag) {
		enableKoukouSpecialAttack = flag;
	}

	public override bool isEnableKoukouSpecialAttack() {
		return enableKoukouSpecialAttack;
	}

	/// <summary>
	/// Looks up the tanka-start UI by object name, so a missing "UI_Root" makes the .transform
	/// access throw. It then registers this instance in Container so other controllers can reach
	/// it.
	/// </summary>
	void Start() {
		menchiStatus = new MenchiStatus();
		
		uiRoot = GameObject.Find("UI_Root").transform;
		battleMain = GarbezaUIUtility.FindChildRecursively(uiRoot, "BattleTankaStart");
		scaler = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "UIScaler");
		partsRoot = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "PartsRoot");

		Container.MenchiController = this;

		this.setEnableKoukouSpecialAttack(false);
	}

	/// <summary>
	/// In most cases a state advances once per frame: Begin and End go to Idle, Start goes to
	/// TapTarget, Menchi goes to Start. Idle, TapTarget and Wait only change when other methods are
	/// called.
	/// </summary>
	void Update() {
		MenchiState status = menchiStatus.GetCurrentStatus();
		switch (status) {
			case MenchiState.Begin:
				menchiStatus.ChangeStatus(MenchiState.Idle);
				break;
			case MenchiState.Idle:
				break;
			case MenchiState.Start:
				menchiStatus.ChangeStatus(MenchiState.TapTarget);
				// Sent only once, because by the next frame the state is already TapTarget.
				Container.Turn.SendMessage("ChangeStateToWaitMenchiTarget");
				break;
			case MenchiState.TapTarget:
				break;
			case MenchiState.Menchi:
				// Returning to Start means the next frame re-enters TapTarget and notifies the
				// turn controller again.
				menchiStatus.ChangeStatus(MenchiState.Start);
				if (ScreenBattle.Instance) {
					ScreenBattle.Instance.ShowTankaStart();
				}
				break;
			case MenchiState.End:
				// Runs before the return to Idle, so each completed menchi heals the attacker at
				// most once.
				this.HpUp();

				menchiStatus.ChangeStatus(MenchiState.Idle);

				// These four calls undo what StartShowTankaWait hid or disabled.
				EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
				EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
				NetworkMultiPlayManager.GetInstance().SetPlayerNumber(true);
				Container.TouchController.SendMessage("EnableTouch");

				// 短歌が急所のタッチを行った時だけ技を発動
				if (TankaManager.GetInstance().IsSuccessTanka()) {
					StartCoroutine(FireSpecialWait(0.5f));
				}

				isShowTankaStart = false;

				if (ScreenBattle.Instance) {
					ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(true);
				}

				// Cleared so the next start broadcast sends an empty target name.
				target = null;
				break;
			case MenchiState.Cancel:
				// 効果音を停止
				BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);

				menchiStatus.ChangeStatus(MenchiState.Idle);

				Container.TouchController.SendMessage("EnableTouch");

				isShowTankaStart = false;

				target = null;
				break;
			case MenchiState.Wait:
				break;
		}
	}

	/// <summary>
	/// Heals only when the attacker's skill is Heal. A SkillHp of 0 or less is replaced with a
	/// random 30–100 (int Range excludes 101) and written back, so later heals reuse it. Heal =
	/// ceil(maxHp × SkillHp / 100); for example, maxHp 850 and SkillHp 35 give 297.5, which rounds
	/// up to 298.
	/// </summary>
	public void HpUp() {
		BasicCharacterData data = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
		if (data.SkillType == SkillType.Heal) {
			if (data.SkillHp <= 0) {
				data.SkillHp = UnityEngine.Random.Range(30, 101);
			}
			int hp = Mathf.CeilToInt(HpManager.GetInstance().GetMaxHp() * data.SkillHp * 0.01f);
			HpManager.GetInstance().SendMessage("PlusHp", hp);
		}
	}

	/// <summary>
	/// Returns false only while the tanka-start panel is shown and the touch lands inside a box
	/// centred horizontally on the screen centre and vertically on partsRoot's local y. The touch
	/// goes to world space, then to a screen point on the main camera, then to an offset from the
	/// screen centre. At scale 1 with partsRoot y = -200, the box is x in [-225, 225] and y in
	/// [-250, -150].
	/// </summary>
	private bool CanTapTankaStart(Vector2d touchPosition) {
		if (isShowTankaStart) {
			float width = scaler.localScale.x * rangeWidth;
			float height = scaler.localScale.y * rangeHeight;
			
			float halfWidth = width / 2f;
			float halfHeight = height / 2f;

			GameObject mainCamera = CameraManager.GetInstance().GetCamera(CameraType.Main);
			Vector3d worldPosition = CameraManager.GetInstance().ConvertVector2ToVector3(CameraType.Main, touchPosition, Vector3d.zero);
			Vector3d startPosition = new Vector3d(mainCamera.camera.WorldToScreenPoint((Vector3)worldPosition));
			Vector3d screenPosition = new Vector3d(startPosition.x - GarbezaUIResolution.screenCenter.x, startPosition.y - GarbezaUIResolution.screenCenter.y, 0);

			if (screenPosition.x >= -halfWidth && screenPosition.x <= halfWidth) {
				if (screenPosition.y >= partsRoot.localPosition.y - halfHeight && screenPosition.y <= partsRoot.localPosition.y + halfHeight) {
					return false;
				}
			}
		}
		
		return true;
	}

	private void SaveOldForward() {
		// A new dictionary is built on each call, so any earlier snapshot is dropped.
		tempForwardDict = new Dictionary<string, Vector3>();

		Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		foreach (var pair in dict) {
			EnemyModelBean bean = pair.Value;

			Vector3 forward = new Vector3(bean.Body.transform.forward.x, 0, bean.Body.transform.forward.z);
			tempForwardDict.Add(pair.Key, forward);
		}
	}

	public override void EnableMenchiStart() {
		// MenchiStart returns immediately while LockFlag is set.
		LockFlag = false;
	}

	public override void DisableMenchiStart() {
		LockFlag = true;
	}

	/// <summary>
	/// True only while the player is choosing a target, not during the tanka or after it.
	/// </summary>
	public bool NowMenchi() {
		return menchiStatus.GetCurrentStatus() == MenchiState.TapTarget;
	}

	public void CancelMenchi() {
		this.MenchiButton(true);
	}

	/// <summary>
	/// no is a 1-based character slot: the button fires only if it matches the current character
	/// index + 1 (index 0 → button 1), it is this client's turn and the special countdown has
	/// reached zero (SpecialTurn − Turn ≤ 0). Pressing again while in TapTarget cancels.
	/// </summary>
	public override void MenchiStart (int no) {
		if (LockFlag) {
			return;
		}

		// 自分のターン && このメンチを押せる人
		if (NetworkMultiTurnManager.GetInstance().IsMyTurn() && NetworkMultiTurnManager.GetInstance().GetCurrentCharacterIndex() + 1 == no) {
			BasicCharacterData data = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
			if (data.SpecialTurn - data.Turn <= 0) {
				this.MenchiButton(menchiStatus.GetCurrentStatus() == MenchiState.TapTarget);
			}
		}
	}

	/// <summary>
	/// Used both for local presses and for replaying remote data. On cancel it stops the beam
	/// sound, returns to Idle, hides the drawing, resumes touch sync and broadcasts status 2. On
	/// start it broadcasts status 0 with the target's name, or an empty name.
	/// </summary>
	public void MenchiButton(bool cancel) {
		if(cancel) {
			BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);

			menchiStatus.ChangeStatus(MenchiState.Idle);
			Container.MenchiDrawer.SendMessage("HideMenchi");
			Container.Turn.SendMessage("ChangeStateToSyncTouchData");
			Container.TouchController.SendMessage("EnableTouch");
			Container.BattleMapColor.OnEnd();
			this.setEnableKoukouSpecialAttack(false);

			if (ScreenBattle.Instance) {
				ScreenBattle.Instance.HideTankaStart();
			}

			// Status 2 is the value MenchiStartOther treats as a cancel on receiving clients.
			SendMenchiBeam(new MultiplayMenchiBeamData(2, "1", 0));

			target = null;
		} else {
			BattleAudioManager.Play(BattleAudioManager.BattleSE.MenchiReady);

			menchiStatus.ChangeStatus(MenchiState.Start);
			// On a client whose turn it is not, the attacker may still be mid-pull, so that pull
			// is force-cancelled before the menchi proceeds.
			if (!NetworkMultiTurnManager.GetInstance().IsMyTurn()) {
				CancelPullState();
			}
			Container.BattleMapColor.OnStart();
			// SendMenchiBeam sends nothing unless IsPlayerMe, so a client replaying received data
			// does not broadcast it back.
			SendMenchiBeam(new MultiplayMenchiBeamData(0, target == null ? string.Empty : target.name, 0));

			// タッチの同期送信を止める
			Container.TouchController.SendMessage("StopCoroutineSendTouchData");

			this.setEnableKoukouSpecialAttack(true);
		}
	}

	private void CancelPullState() {
		GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();

		// ひっぱり状態で他キャラにターンが移った場合は、強制キャンセルする
		NetworkMultiPlayerController controller = UserDataManager.GetInstance().GetNtMultiController(player.name);
		if (controller.GetMyState() == (int)MultiPlayerState.Pull) {
			Container.TouchController.SendMessage("CancelPull", player);
		}
	}

	/// <summary>
	/// Runs when beam data arrives and is ignored on the sending player's own client. While already
	/// in TapTarget, only a cancel (status 2) is applied, so a repeated start message does not
	/// toggle the menchi off.
	/// </summary>
	public void MenchiStartOther() {
		if (Toolbox.PhotonStateManager.IsPlayerMe) {
			return;
		}

		if (menchiStatus.GetCurrentStatus() == MenchiState.TapTarget &&
			Toolbox.PhotonStateManager.MultiplayMenchiBeamData.Status != 2) {
			return;
		}

		this.MenchiButton(Toolbox.PhotonStateManager.MultiplayMenchiBeamData.Status == 2);
	}

	private void SendMenchiBeam(MultiplayMenchiBeamData data) {
		if (!Toolbox.PhotonStateManager.IsPlayerMe) {
			return;
		}

		// The same data goes through the server or client path depending on this client's Photon
		// role.
		if (Toolbox.PhotonConnector.IsServer) {
			Toolbox.PhotonStateManager.StartServerMenchiBeam(data);
		} else {
			Toolbox.PhotonStateManager.StartClientMenchiBeam(data);
		}
	}

	public override void MenchiEnd () {
		// Only sets the state; Update does the wrap-up on its next frame.
		menchiStatus.ChangeStatus(MenchiState.End);
	}

	/// <summary>
	/// The attacker is looked up again after the wait, so FireSpecial goes to whoever is the attack
	/// player at that moment.
	/// </summary>
	private IEnumerator FireSpecialWait(float sec) {
		yield return new WaitForSeconds(sec);
		NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("FireSpecial");
	}

	#region プレイヤーとモンスターの座標操作関連

	// プレイヤーをメインポジションにする
	protected override void SetMainPosition() {
		// Reverses SetMenchiPosition: shows the other players and every enemy again, puts the
		// attacker back at the saved pose, and switches to the main camera.
		List<CharacterModelBean> players = UserModelManager.GetInstance().GetPlayerModelList();
		Dictionary<string, EnemyModelBean> enemys = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();

		foreach (CharacterModelBean bean in players) {
			if (!bean.Body.name.Equals(player.name)) {
				bean.Body.SetActive(true);
				bean.Head.SetActive(true);
			}
		}

		foreach (var pair in enemys) {
			EnemyModelBean bean = pair.Value;
			bean.Body.SetActive(true);
			bean.Head.SetActive(true);
			// Heads of BodyType 4 enemies are switched back off right after the activation above.
			if (bean.MonsterData.BodyType == 4) {
				bean.Head.SetActive(false);
			}
		}

		player.transform.position = (Vector3)playerTempPosition;
		player.transform.forward = (Vector3)playerTempForward;

		CameraManager.GetInstance().SwitchCamera(CameraType.Main);
	}
	
	// プレイヤーをメンチポジションにする
	protected override void SetMenchiPosition() {
		// Hides every model but the attacker, saves its pose, then places it at z = 1/1.75 ≈ 0.571
		// facing the point at z ≈ -0.571, so it looks toward -z through the origin.
		List<CharacterModelBean> players = UserModelManager.GetInstance().GetPlayerModelList();
		Dictionary<string, EnemyModelBean> enemys = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
		
		foreach (CharacterModelBean bean in players) {
			if (!bean.Body.name.Equals(player.name)) {
				bean.Body.SetActive(false);
				bean.Head.SetActive(false);
			}
		}
		
		foreach (var pair in enemys) {
			EnemyModelBean bean = pair.Value;
			bean.Body.SetActive(false);
			bean.Head.SetActive(false);
		}
		
		// Must be saved before the move below, or SetMainPosition would restore the menchi pose.
		playerTempPosition = new Vector3d(player.transform.position);
		playerTempForward = new Vector3d(player.transform.forward);

		player.transform.position = Vector3.forward / 1.75f;

		Vector3 temp = Vector3.back / 1.75f;

		player.transform.LookAt(temp);
	}

	#endregion

	public override void StartShowTanka() {
		StartCoroutine(StartShowTankaWait());
	}

	/// <summary>
	/// The body never reaches a yield, so StartCoroutine runs all of it at once inside the
	/// StartShowTanka call.
	/// </summary>
	private IEnumerator StartShowTankaWait() {
		if (false) {
			yield return 0;
		}

		if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
		}

		// Wait has no transition in Update, so the state stays put until MenchiEnd sets End.
		menchiStatus.ChangeStatus(MenchiState.Wait);
		SetMenchiPosition();
		GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
		CameraManager.GetInstance().SetSpecialCamera(new SpecialCameraBean(player, true));

		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(false);
		// target can be null here when no target was set before the tanka starts.
		Container.TankaController.SendMessage("ChangeStateToTankaShow", new MenchiDrawerBean(player, target));
	}
}
