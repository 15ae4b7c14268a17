/*
 * Runs the multiplayer battle as a state machine that is polled once per frame over a
 * MultiTurnStatus. Update reads the current state and either waits for a Bluetooth sync flag or
 * runs one step, while coroutines carry the timed steps and move the state on when they finish. At
 * each handshake (battle start, end of a shot, enemy attack start and end, continue) host and
 * client take paired but different states: the host broadcasts battle sync data and the client
 * applies it. After each shot, DoTurnWait runs ordered boss-anger, boss-escape and annihilation
 * checks and resumes through nextTurnWaitStatus. TurnProc then picks an enemy attack, the next
 * turn or rewards.
 */
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;
using UnityEngine;

public class MultiTurnController : MonoBehaviour {

	/// <summary>
	/// Holds the single current MultiTurnState; every transition in this class goes through
	/// ChangeStatus on it, and Update branches on its value each frame.
	/// </summary>
	private MultiTurnStatus turnStatus;
	private Logger logger;

	/// <summary>
	/// Set by DoTurn and read once in the Turn step, where true skips SpendEnemyTurn; the Turn step
	/// then resets it to false, and DoTurnFromReversal clears it as well.
	/// </summary>
	private bool isMoveStage;

	/// <summary>
	/// True when the shot ended by timeout: set when the remote touch data carries Status 2, or
	/// through SetTurnSkipTimeOut. While true, WaitHostTurnProc skips SpawnItem and the Turn step
	/// skips AddSpecialTurn and ShowSpecialTurn; the Turn step then resets it.
	/// </summary>
	private bool turnSkipTimeOut;

	/// <summary>
	/// Progress marker for DoTurnWait, kept as an int so it can be compared with &lt;= against
	/// TurnWaitStatus values; a check runs only while the marker has not passed it, so a check that
	/// paused the turn is not repeated when DoTurnWait is called again.
	/// </summary>
	private int nextTurnWaitStatus;

	/// <summary>
	/// The numeric order matters: DoTurnWait compares against CheckBossAnger, CheckBossEscape and
	/// CheckAnnihilation with &lt;=, and End is what makes the TurnWait step stop calling
	/// DoTurnWait.
	/// </summary>
	private enum TurnWaitStatus {
		None = 0,
		Begin = 1,
		CheckBossAnger = 2,
		CheckBossEscape = 3,
		CheckAnnihilation = 4,
		End = 5,
	}

	private MirabexCommonMessageBox waitMessageBox;

	/// <summary>
	/// Starts in the status object's initial state with no DoTurnWait progress and registers this
	/// instance in Container.MultiTurnController.
	/// </summary>
	private void Start() {
		turnStatus = new MultiTurnStatus();
		logger = new Logger("MultiTurnController");
		nextTurnWaitStatus = (int)TurnWaitStatus.None;
		Container.MultiTurnController = this;
	}

    /// <summary>
    /// Reads the state once into s and feeds that snapshot to two switches, so a state set by the
    /// first switch is not acted on by the second until the next frame. The first switch covers
    /// battle start, post-shot sync and replay of remote touches; the second covers the turn cycle,
    /// enemy attack, rewards and continue.
    /// </summary>
    private void Update() {

		// Nothing below runs unless the Bluetooth connector reports multiplay.
		if(!Toolbox.BlueToothConnector.IsMultiplay) {
			return;
		}
		MultiTurnState s = this.turnStatus.GetCurrentStatus();
		switch(s) {
		// ----------------------
		case MultiTurnState.Begin:
			// The state moves to WaitStart before the camera is set up, so this runs once;
			// WaitStart does nothing here and is left only when another call, such as InitProc,
			// sets a start-handshake state.
			this.turnStatus.ChangeStatus(MultiTurnState.WaitStart);
			CameraManager.GetInstance().Init();
			CameraManager.GetInstance().SetStartCamera ();
			break;
		case MultiTurnState.WaitStart:
			break;

		// ----------------------
		case MultiTurnState.WaitEndStartHost:
			// Host side of the start handshake: once the battle sync is ready, the host hides the
			// waiting box, creates the seed, stamps the sync data with the current player index
			// and sends it; WaitAllClientStartSync then waits for every client.
			if(Toolbox.BlueToothStateManager.IsBattleSync()) {
				this.turnStatus.ChangeStatus(MultiTurnState.WaitAllClientStartSync);
				if(ScreenBattle.Instance) ScreenBattle.Instance.HideWaitOtherMessageBox();
				MultiPlayManager.GetInstance().GenerateSeed();
				MultiplayBattleSyncData<MultiplayCharacterData,MultiplayItemData> d = MultiPlayManager.GetInstance().GetMultiPlayBattleSyncData();
				d.Player = MultiTurnManager.GetInstance().GetCurrentPlayerIndex();
				Toolbox.BlueToothStateManager.StartBattleSync(d,true);
			}
			break;
		case MultiTurnState.WaitEndStartClient:
			// Client side of the start handshake: once the host's data arrives, the client applies
			// the character data, adopts the host's Seed so both sides use the same value, arms
			// the next sync wait and plays the same opening as the host.
			if(Toolbox.BlueToothStateManager.IsBattleSyncReceived()) {
				this.turnStatus.ChangeStatus(MultiTurnState.Idle);
				if(ScreenBattle.Instance) ScreenBattle.Instance.HideWaitOtherMessageBox();
				MultiplayBattleSyncData<MultiplayCharacterData,MultiplayItemData> d = Toolbox.BlueToothStateManager.MultiplayBattleSyncData;
				MultiPlayManager.GetInstance().ApplyMultiPlayCharacterSyncData(d,true);
				MultiPlayManager.GetInstance().SetSeed(d.Seed);
				Toolbox.BlueToothStateManager.StartSyncWait();
				StartCoroutine(SyncStartPositionData());
			}
			break;


		// ----------------------
		case MultiTurnState.WaitAllClientStartSync:
			// Host only, after sending the start data: when every client has confirmed, the
			// opening sequence runs.
			if(Toolbox.BlueToothStateManager.IsBattleSyncEnd()) {
				this.turnStatus.ChangeStatus(MultiTurnState.Idle);
				StartCoroutine(SyncStartPositionData());
			}
			break;

		// ----------------------
		case MultiTurnState.WaitAllClientSyncData:
			// Host after a shot: WaitHostTurnProc broadcast the sync data, and once every client
			// has confirmed, the post-shot checks in DoTurnWait run.
			if(Toolbox.BlueToothStateManager.IsBattleSyncEnd()) {
				this.turnStatus.ChangeStatus(MultiTurnState.Idle);

				DoTurnWait();
			}
			break;
		case MultiTurnState.WaitRecieveSyncDdata:
			// Client after a shot: StartWaitAllCharacterStop sent the stop data; when the host's
			// sync data arrives it is applied in WaitRecieveSyncDdataProc, which then calls
			// DoTurnWait.
			if(Toolbox.BlueToothStateManager.IsBattleSyncReceived()) {
				this.turnStatus.ChangeStatus(MultiTurnState.Idle);
				StartCoroutine(WaitRecieveSyncDdataProc());
			}
			break;

		// ----------------------
		case MultiTurnState.SyncTouchData:
		case MultiTurnState.WaitMenchi:
		case MultiTurnState.WaitMenchiTarget:
			// Only devices watching another player's shot replay it here; the shooter's own device
			// skips this block.
			if(!Toolbox.BlueToothStateManager.IsPlayerMe ) {
				// On launch the state moves to WaitPlayerStop first, so the launch is replayed
				// only once. A Reflect attacker receives FireMod with bounce info rebuilt from the
				// touch packet: an EnemyBounceInfo carrying the enemy name and position when the
				// target is Enemy, otherwise a StageBounceInfo. Any other attacker just receives
				// Fire.
				if(Toolbox.BlueToothStateManager.IsStartMove) {
					this.turnStatus.ChangeStatus(MultiTurnState.WaitPlayerStop);
					Container.TouchController.SendMessage("ClearReleaseData");
					BasicCharacterData attackData = MultiTurnManager.GetInstance().GetAttackPlayerData();
					if(attackData.AdvanceType == AdvanceType.Reflect) {
						MultiplayBattlePlayerTouchData d = Toolbox.BlueToothStateManager.MultiplayBattlePlayerTouchData;
						IntersectionDirection dir = (IntersectionDirection)d.InterDirection;
						BounceTarget target = (BounceTarget)d.BounceTarget;
						Vector3d interPos = new Vector3d(d.InterX,d.InterY,d.InterZ);
						Vector3d refPos = new Vector3d(d.RefX,d.RefY,d.RefZ);
						BounceBean progInfo = null;
						if(target == BounceTarget.Enemy) {
							EnemyBean enemy = new EnemyBean(d.EnemyName,new Vector3d(d.EnemyX,d.EnemyY,d.EnemyZ));
							EnemyBounceInfo enemyProgInfo = new EnemyBounceInfo(dir,interPos,refPos,target,enemy);
							progInfo = enemyProgInfo;
						}
						else {
							StageBounceInfo stageProgInfo = new StageBounceInfo(dir,interPos,refPos,target);
							progInfo = stageProgInfo;
						}
						MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("FireMod",progInfo);
					}
					else {
						MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("Fire");
					}
					return; 
				}
				else {
					// Before launch, each touch packet is forwarded to the touch controller as it
					// arrives; Status 2 instead ends the shot as a timeout skip, resets the touch
					// controller for the attacker and sets turnSkipTimeOut for the Turn step and
					// item spawn.
					if(Toolbox.BlueToothStateManager.MultiplayBattlePlayerTouchData != null) {
						if(Toolbox.BlueToothStateManager.MultiplayBattlePlayerTouchData.Status == 2) {
							this.turnStatus.ChangeStatus(MultiTurnState.WaitPlayerStop);
							this.turnSkipTimeOut = true;
							GameObject attack = MultiTurnManager.GetInstance().GetAttackPlayer();
							Container.TouchController.SendMessage("TimeOutReset",attack);
							attack.SendMessage("TimeOutSkip");
						}
						else {
							Container.TouchController.SendMessage("SetTouchData",Toolbox.BlueToothStateManager.MultiplayBattlePlayerTouchData);
						}
					}
				}
			}
			break;
		}
		switch(s) {

		// ----------------------
		
		case MultiTurnState.Idle:
			break;
		case MultiTurnState.TurnWait:
			// DoTurnWait is called each frame the state is TurnWait until its marker reaches End;
			// for example, after a boss-run pause sets TurnWait again, the next call resumes at
			// the annihilation check.
			if(this.nextTurnWaitStatus != (int)TurnWaitStatus.End) {
				DoTurnWait();
				return;
			}

			// Clearing the marker lets the next shot's DoTurnWait start again from the first
			// check.
			this.nextTurnWaitStatus = (int)TurnWaitStatus.None;

			// With an additional attack active, three timers start now: damage at 1.5 s, the
			// WaitAdditionalAtack state at 3.0 s and TurnProc at 5.0 s. Without one, TurnProc runs
			// after 0.5 s.
			if(GlobalStatusManager.Instance.Contains(GlobalStatusType.AdditionalAttack)) {
				turnStatus.ChangeStatus(MultiTurnState.AdditionalAtack);
				StartCoroutine(WaitAdditionalAttack(1.5f));
				StartCoroutine(WaitAdditionalAttackEnd(3.0f));
				StartCoroutine(WaitTurnAction(5.0f));
				ScreenBattle.Instance.ShowHammerEff();
			}
			else {
				turnStatus.ChangeStatus(MultiTurnState.TurnReady);
				StartCoroutine(WaitTurnAction(0.5f));
			}
			break;
		case MultiTurnState.AdditionalAtack:
			// TurnManagerのコルーチン終了待ち
			break;
		case MultiTurnState.WaitAdditionalAtack:
			// Runs every frame from the 3.0 s timer until TurnProc at 5.0 s changes the state,
			// committing pending enemy damage and resetting the combo and damage text the same way
			// DoTurnWait does.
			EnemyHpGaugeManager.GetInstance().DecisionDamage();
			if(StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage()) {
				EnemyHpGaugeManager.GetInstance().DecisionBossDamage();
			}
			EnemyHpGaugeManager.GetInstance().ClearDamageInfo();
			EnemyDamageTextManager.GetInstance().HideDamageText();
			ComboManager.GetInstance().Init();
			break;
		case MultiTurnState.WaitPlayerStop:
			// プレイヤーのストップ待ち
			break;
		case MultiTurnState.TurnReady:
			// 待機
			break;

		case MultiTurnState.WaitBossAnger:
			// ボス怒り待ち
			break;
		case MultiTurnState.WaitBossRun:
			// ボス逃げ待ち
			break;
		case MultiTurnState.WaitMoveStage:
			// 次のステージ移動
			break;
		
		case MultiTurnState.WaitDisconnectProc:
			// 切断済みを弾いて処理完了待ち
			break;

		// ----------------------
		case MultiTurnState.WaitEnemyAttackStartSyncEnd:
			if(Toolbox.BlueToothStateManager.IsEnemyAttackSyncReceived()) {
				StartEnemyAttack();
			}
			break;
		case MultiTurnState.WaitAllClientEnemyAttackStartEnd:
			if(Toolbox.BlueToothStateManager.IsEnemyAttackSyncEnd()) {
				StartEnemyAttack();
			}
			break;
		case MultiTurnState.WaitEnemyAttackEndSyncEnd:
			if(Toolbox.BlueToothStateManager.IsEnemyAttackEndSyncReceived()) {
				FinishEnemyAttackProc();
			}
			break;
		case MultiTurnState.WaitAllClientEnemyAttackEndEnd:
			if(Toolbox.BlueToothStateManager.IsEnemyAttackEndSyncEnd()) {
				FinishEnemyAttackProc();
			}
			break;
		case MultiTurnState.WaitEnemyAttack:
			// 敵の攻撃終了待ち
			break;

		// ----------------------			
		case MultiTurnState.Turn:
			// Closes one player's turn, advances the counters and starts the turn-end handshake;
			// the state goes to Idle first so this runs only once.
			Container.MenchiController.setEnableKoukouSpecialAttack(false);
			turnStatus.ChangeStatus(MultiTurnState.Idle);

			// Read before SpendTurn, so the shield below follows the enemy-turn state as it was
			// when this turn ended.
			bool isEnemyTurn = MultiTurnManager.GetInstance().IsEnemyTurn();
			
			MultiTurnManager.GetInstance().SpendTurn();

			// A turn that moved to a new stage does not count down the enemy attack turn.
			if(isMoveStage == false) {
				MultiTurnManager.GetInstance().SpendEnemyTurn();
			}

			isMoveStage = false;

			Toolbox.BlueToothStateManager.MultiplayMenchiBeamData = null;

			// A timed-out shot earns no special turn.
			if(turnSkipTimeOut == false) {
				MultiTurnManager.GetInstance().AddSpecialTurn();
				MultiTurnManager.GetInstance().ShowSpecialTurn();
			}
			turnSkipTimeOut = false;

			MultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
			MultiTurnManager.GetInstance().ShowKiaiGauge(false);

			// On an enemy turn a shield appears at the first boss in the list, and an empty list
			// shows none; the middle-boss stage does the same with its own list.
			if(StageManager.GetInstance().IsBossStage()) {
				List<EnemyModelBean> list = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
				if(list.Count > 0 && isEnemyTurn) ShieldManager.GetInstance().ShowShield(new Vector3d(list[0].Body.transform.position));
			}
			if(StageManager.GetInstance().IsMiddleBossStage()) {
				List<EnemyModelBean> list = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList();
				if(list.Count > 0 && isEnemyTurn) ShieldManager.GetInstance().ShowShield(new Vector3d(list[0].Body.transform.position));
			}

			if(StageManager.GetInstance().IsBossStage() && ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuSpeedClearText(MultiTurnManager.GetInstance().GetBossTurnNum());
			EnemyTurnTextManager.GetInstance().ShowEnemyTurnText();
			MonsterModelManager.GetInstance().UpdateAllEnemyPosition();

			// The host waits for every client to finish its turn processing, while a client
			// reports its own and waits for the host; both then reach GoNextTurn below.
			if(Toolbox.BlueToothConnector.IsServer) {
				turnStatus.ChangeStatus(MultiTurnState.WaitAllClientTurnProcEnd);
				Toolbox.BlueToothStateManager.StartTurnProcWait();
			}
			else {
				turnStatus.ChangeStatus(MultiTurnState.WaitTurnProcSyncEnd);
				Toolbox.BlueToothStateManager.StartClientTurnProc();
			}
			break;
		case MultiTurnState.WaitAllClientTurnProcEnd:
			// Touch data is cleared before SyncTouchData, so the replay step in the first switch,
			// which ignores null, cannot forward the previous shot's data to the next attacker.
			if(Toolbox.BlueToothStateManager.IsTurnProcSyncEnd()) {
				Toolbox.BlueToothStateManager.MultiplayBattlePlayerTouchData = null;
				turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
				GoNextTurn();
			}
			break;

		case MultiTurnState.WaitTurnProcSyncEnd:
			if(Toolbox.BlueToothStateManager.IsTurnProcSyncReceived()) {
				Toolbox.BlueToothStateManager.MultiplayBattlePlayerTouchData = null;
				turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
				GoNextTurn();
			}
			break;

		case MultiTurnState.WaitAllEnemyDeadSync:
			// Moves to rewards only once battle sync data has arrived and no enemy is left alive.
			if(Toolbox.BlueToothStateManager.IsBattleSyncReceived() && MultiTurnManager.GetInstance().IsEnemyAlive() == false) {
				ReadyForSwitchMap();
			}
			break;
		case MultiTurnState.WaitAllClientEnemyAttackEnd:
			// Host after an enemy attack: once every client has confirmed the sync, a dead party
			// leads to annihilation with the EnemyAttack cause; otherwise the next Turn step runs.
			if(Toolbox.BlueToothStateManager.IsBattleSyncEnd()) {
				if(HpManager.GetInstance().IsDead()) {
					turnStatus.ChangeStatus(MultiTurnState.WaitClientCanRecieveContinue);
					ContinueManager.GetInstance().SetCause(ContinueManager.AnnihilationCause.EnemyAttack);
					Annihilation();
				}
				else {
					turnStatus.ChangeStatus(MultiTurnState.Turn);
				}
			}
			break;
		case MultiTurnState.WaitEnemyAttackEndSync:
			// Client after an enemy attack: the host's sync data is applied in
			// WaitEnemyAttackEndSyncProc, which makes the same dead-or-Turn choice.
			if(Toolbox.BlueToothStateManager.IsBattleSyncReceived()) {
				turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttackEndSyncProcWait);
				StartCoroutine(WaitEnemyAttackEndSyncProc());
			}
			break;
		case MultiTurnState.WaitEnemyAttackEndSyncProcWait:
			// 処理終わるの待ち
			break;

		// ----------------------
		case MultiTurnState.WaitReward:
			// Each reward state changes at once to its waiting state, so its coroutine starts only
			// once; that coroutine polls every 0.1 s until the reward display ends.
			turnStatus.ChangeStatus(MultiTurnState.WaitEnd);
			StartCoroutine(WaitRewardEnd(0.1f));
			break;
		case MultiTurnState.WaitEnd:
			break;
		case MultiTurnState.WaitRewardNextReady:
			turnStatus.ChangeStatus(MultiTurnState.WaitRewardNext);
			StartCoroutine(WaitRewardEndForNextStage(0.1f));
			break;
		case MultiTurnState.WaitRewardNext:
			break;

		// ----------------------
		case MultiTurnState.WaitClientCanRecieveContinue:
			// Host during annihilation: the continue choice appears one second after the continue
			// sync is ready.
			if(Toolbox.BlueToothStateManager.IsContinueSync()) {
				turnStatus.ChangeStatus(MultiTurnState.WaitSelectContinue);
				StartCoroutine(ShowBattleContinue());
			}
			break;
		case MultiTurnState.WaitSelectContinue:
			break;
		case MultiTurnState.WaitRecieveHostContinueData:
			// Client during annihilation: the revive happens only once the host's continue data
			// has arrived with a nonzero Status; a zero Status keeps the client waiting here.
			if(Toolbox.BlueToothStateManager.IsContinueSyncReceived() && Toolbox.BlueToothStateManager.MultiplayContinueData.Status != 0) {
				turnStatus.ChangeStatus(MultiTurnState.Idle);
				ContinueManager.GetInstance().Revive();
				if(ScreenBattle.Instance) ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(true);	// コンティニューした場合はメニューボタン押下を許可する
				BattleAudioManager.Play (BattleAudioManager.BattleSE.Restart);
			}
			break;
		}
	}

	/// <summary>
	/// Called from both attack-start handshake states. The state moves to WaitEnemyAttack first so
	/// the polling states stop calling it, then the boss shield is removed on boss stages and the
	/// enemy attack controller is told to begin.
	/// </summary>
	private void StartEnemyAttack() {
		logger.Log("敵の攻撃開始");
		turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttack);

		if(StageManager.GetInstance().IsBossStage()) {
			ShieldManager.GetInstance().HideShield();
		}

		EnemyTurnTextManager.GetInstance().ShowEnemyTurnText(-1);
		Container.EnemyAttackController.SendMessage("StartEnemyAttack");
	}
	
	/// <summary>
	/// Client step after a shot, passing false where the end-of-attack step passes true; each yield
	/// waits a frame, so the apply, the next sync wait and DoTurnWait happen on separate frames.
	/// </summary>
	private IEnumerator WaitRecieveSyncDdataProc() {
		MultiplayBattleSyncData<MultiplayCharacterData,MultiplayItemData> syncData = Toolbox.BlueToothStateManager.MultiplayBattleSyncData;
		MultiPlayManager.GetInstance().ApplyMultiPlayCharacterSyncData(syncData,false);
		yield return 0;
		Toolbox.BlueToothStateManager.StartSyncWait();
		yield return 0;
		DoTurnWait();
	}

	/// <summary>
	/// Client end of an enemy attack: applies the host data and arms the next sync wait, then sends
	/// a dead party to annihilation in WaitRecieveHostContinueData or moves on to Turn.
	/// </summary>
	private IEnumerator WaitEnemyAttackEndSyncProc() {
		MultiplayBattleSyncData<MultiplayCharacterData,MultiplayItemData> syncData = Toolbox.BlueToothStateManager.MultiplayBattleSyncData;
		MultiPlayManager.GetInstance().ApplyMultiPlayCharacterSyncData(syncData,true);
		yield return 0;
		Toolbox.BlueToothStateManager.StartSyncWait();
		yield return 0;

		if(HpManager.GetInstance().IsDead()) {
			turnStatus.ChangeStatus(MultiTurnState.WaitRecieveHostContinueData);
			ContinueManager.GetInstance().SetCause(ContinueManager.AnnihilationCause.EnemyAttack);
			Annihilation();
		}
		else {
			turnStatus.ChangeStatus(MultiTurnState.Turn);
		}
	}
	
	private void ChangeStateToSyncTouchData() {
		turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
	}

	/// <summary>
	/// Last-stage clear: waits for the reward display, removes the enemy UI, pauses 1.5 s, fades
	/// the music over 0.5 s with the clear sound, locks the menu button, destroys the reward
	/// manager and aims the win camera at the last attacker.
	/// </summary>
	private IEnumerator WaitRewardEnd(float sec) {
		while(Toolbox.ItemRewardManager.IsRewardEnd() == false) {
			yield return new WaitForSeconds (sec);
		}
		
		if(ScreenBattle.Instance) ScreenBattle.Instance.DestroyEnemyUIObject();

		yield return new WaitForSeconds (1.5f);
		
		Toolbox.AudioManager.StopMusic(0.5f);
		BattleAudioManager.Play (BattleAudioManager.BattleSE.StageClear);
		
		if(ScreenBattle.Instance) ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
		
		Toolbox.ItemRewardManager.Destory();
		
		//報酬画面用処理
		CameraManager.GetInstance().SetWinCamera(MultiTurnManager.GetInstance().GetAttackPlayer());
		StartCoroutine(ShowBattleWin());
	}

	/// <summary>
	/// Keeps only the attacker's model visible by matching GameObject names against every player
	/// model, switches it to the win state, shows the win banner after 0.7 s and calls SendResult
	/// 3.4 s later.
	/// </summary>
	private IEnumerator ShowBattleWin() {
		Container.StageController.SendMessage("HideBarricade");
		
		ItemManager.GetInstance().Clear();
		
		MultiPlayManager.GetInstance().SetPlayerNumber(false);
		
		List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean bean in list) {
			if(MultiTurnManager.GetInstance().GetAttackPlayer().name.Equals(bean.Body.name) == false) {
				bean.Body.SetActive(false);
			}
		}
		yield return 0;
		
		MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToWin");
		
		yield return new WaitForSeconds (0.7f);
		
		if(ScreenBattle.Instance) ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleWin,0);
		
		yield return new WaitForSeconds (3.4f);
		
		SendResult();
	}

	/// <summary>
	/// Fills the quest result data: marks the lobby game as ended, then records the boss turn
	/// count, each player's luck, the drop items and the friend characters before opening the hint
	/// window.
	/// </summary>
	private void SendResult() {
		Mirabex.Data.Multiplay.Lobby.IsGameEnd = true;

		StageBean sb = DataConverter.GetInstance().GetStageInfo();
		List<AreaBean> list = sb.AreaList;
		
		Mirabex.Data.QuestResultPostData.boss_turn = MultiTurnManager.GetInstance().GetBossTurnNum();

		// マルチではフレンド含む4人のLUC
		List<Character> charaList = Mirabex.Data.Multiplay.MultiCharacters;
		// Each luck value is LuckPoint plus LuckBonusPoint, one per unique player in list order;
		// counts other than 2, 3 or 4 set no luck field, and with 3 players player_luck_4 keeps
		// its earlier value.
		switch(MultiPlayManager.GetInstance().GetUniquePlayerNum()) {
		case 2:
			Mirabex.Data.QuestResultPostData.player_luck_1 = charaList[0].LuckPoint + charaList[0].LuckBonusPoint;
			Mirabex.Data.QuestResultPostData.player_luck_2 = charaList[1].LuckPoint + charaList[1].LuckBonusPoint;
			break;
		case 3:
			Mirabex.Data.QuestResultPostData.player_luck_1 = charaList[0].LuckPoint + charaList[0].LuckBonusPoint;
			Mirabex.Data.QuestResultPostData.player_luck_2 = charaList[1].LuckPoint + charaList[1].LuckBonusPoint;
			Mirabex.Data.QuestResultPostData.player_luck_3 = charaList[2].LuckPoint + charaList[2].LuckBonusPoint;
			break;
		case 4:
			Mirabex.Data.QuestResultPostData.player_luck_1 = charaList[0].LuckPoint + charaList[0].LuckBonusPoint;
			Mirabex.Data.QuestResultPostData.player_luck_2 = charaList[1].LuckPoint + charaList[1].LuckBonusPoint;
			Mirabex.Data.QuestResultPostData.player_luck_3 = charaList[2].LuckPoint + charaList[2].LuckBonusPoint;
			Mirabex.Data.QuestResultPostData.player_luck_4 = charaList[3].LuckPoint + charaList[3].LuckBonusPoint;
			break;
		}

		// Every enemy in every area adds the drop from its EnemyInfo; two areas of three enemies
		// each add six drops.
		foreach(AreaBean area in list) {
			List<StageEnemyBean> enemys = area.EnemyBeanList;
			foreach(StageEnemyBean enemy in enemys) {
				Mirabex.Data.QuestResultPostData.AddDropItem(enemy.EnemyInfo.DropItemType,enemy.EnemyInfo.DropItemParam);
			}
		}

		// Spread drops are skipped when the list is null; the quest's SpreadMoney is then added as
		// a money drop.
		SpreadDropItemInfo[] list3 = Mirabex.Data.SelectQuestInfo.SpreadDropItemList;
		if(list3 != null) {
			foreach(SpreadDropItemInfo info in list3) {
				Mirabex.Data.QuestResultPostData.AddDropItem(info.DropItemType, info.DropItemParam);
			}
		}

		QuestId selectQuestID = Mirabex.Data.UserStatus.SelectQuestId;
		QuestParamUnit qPU = Mirabex.Data.Static.QuestParam.getQuestParam (selectQuestID);
		Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.money,qPU.SpreadMoney);

		// Indexes 0 to 3 are read directly, so MultiCharacters must hold at least four entries
		// here.
		Mirabex.Data.QuestResultPostData.SetFriendChara(
			(CharaId)Mirabex.Data.Multiplay.MultiCharacters[0].CharaId,
			(CharaId)Mirabex.Data.Multiplay.MultiCharacters[1].CharaId,
			(CharaId)Mirabex.Data.Multiplay.MultiCharacters[2].CharaId,
			(CharaId)Mirabex.Data.Multiplay.MultiCharacters[3].CharaId);
		if(ScreenBattle.Instance) ScreenBattle.Instance.CreateHintWindow();
	}

	private void SendResultErrorHandler( NetworkTaskBase.EndCode code ) {
		if( code == NetworkTaskBase.EndCode.ErrorConnect ) {
		}
	}

	/// <summary>
	/// Only the host rolls for items: items grow first, then the lottery uses the current turn with
	/// the area's spawn span and rate, and the spawn sound plays only when SpawnItem returns true.
	/// </summary>
	private void SpawnItem() {
		if(Toolbox.BlueToothConnector.IsServer) {
			ItemManager.GetInstance().GrowUpItem();
			int span = StageManager.GetInstance().GetCurrentAreaBean().ItemSpawnSpan;
			int rate = StageManager.GetInstance().GetCurrentAreaBean().ItemSpawnRate;
			
			if(ItemManager.GetInstance().IsHitSpawnItem(MultiTurnManager.GetInstance().GetCurrentTurn(),span,rate)) {
				logger.Log("アイテム抽選ヒット");
				bool useMelon = ItemManager.GetInstance().SpawnItem();
				if(useMelon) BattleAudioManager.Play (BattleAudioManager.BattleSE.ItemSpawn);
			}
		}
	}

	/// <summary>
	/// Resets per-turn skill state and global status turns, and hides the enemy turn text, HP gauge
	/// and player numbers during the cut-in; ShowTurnCutIn shows them again 1.2 s later, ticks the
	/// damage walls and activates the next attacker.
	/// </summary>
	private void GoNextTurn() {
		FriendlyFireSkillController.ExecuteTurnReset();
		FireSkillController.ExecuteTurnReset();
		GlobalStatusManager.Instance.UpdateTurns ();

		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		MultiPlayManager.GetInstance().SetPlayerNumber(false);
		StartCoroutine(ShowTurnCutIn());
	}

	private IEnumerator ShowTurnCutIn() {
		MultiPlayManager.GetInstance().ShowAttackTurnCutin();
		yield return new WaitForSeconds (1.2f);
		
		DamageWallManager.GetInstance().SpendWallTurn();
		
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		MultiPlayManager.GetInstance().SetPlayerNumber(true);
		
		ActivePlayer();
	}

	/// <summary>
	/// Begins the battle-start handshake through InitProc.
	/// </summary>
	private void FinishStartRun() {
		InitProc();
	}

	/// <summary>
	/// Hands the turn-end work to the Turn step in Update; the isMoveStage value stored here
	/// decides there whether the enemy turn count is spent.
	/// </summary>
	private void DoTurn(bool isMoveStage) {
		this.isMoveStage = isMoveStage;
		turnStatus.ChangeStatus(MultiTurnState.Turn);
	}
	
	/// <summary>
	/// Resumes at TurnWait rather than Turn, so DoTurnWait's checks run before TurnProc.
	/// </summary>
	private void DoTurnFromReversal() {
		isMoveStage = false;
		turnStatus.ChangeStatus(MultiTurnState.TurnWait);
	}

	/// <summary>
	/// End of the enemy attack: the host waits for every client's attack-end signal, while a client
	/// sends its own and waits; both then reach FinishEnemyAttackProc from Update. Enemy-side
	/// global status turns advance here.
	/// </summary>
	private void FinishEnemyAttack() {
		if(Toolbox.BlueToothConnector.IsServer) {
			turnStatus.ChangeStatus(MultiTurnState.WaitAllClientEnemyAttackEndEnd);
			Toolbox.BlueToothStateManager.StartEnemyAttackEndWait();
		}
		else {
			turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttackEndSyncEnd);
			Toolbox.BlueToothStateManager.StartEnemyAttackEnd();
		}
		Debug.Log ("敵攻撃終了:");
		GlobalStatusManager.Instance.UpdateEnemyTurns ();
	}
	
	/// <summary>
	/// The host sends full battle sync data and waits for all clients in
	/// WaitAllClientEnemyAttackEnd; a client only switches to waiting for that data.
	/// </summary>
	void FinishEnemyAttackProc() {
		if(Toolbox.BlueToothConnector.IsServer) {
			turnStatus.ChangeStatus(MultiTurnState.WaitAllClientEnemyAttackEnd);
			Toolbox.BlueToothStateManager.StartBattleSync(MultiPlayManager.GetInstance().GetMultiPlayBattleSyncData(),true);
		}
		else {
			turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttackEndSync);

		}

	}

	private void Annihilation() {
		StartCoroutine(WaitAnnihilation());
	}
	
	/// <summary>
	/// Polls every 0.1 s until all players have stopped, then locks the menu, commits HP, puts
	/// every player model in the lose state and starts the host or client continue wait.
	/// </summary>
	private IEnumerator WaitAnnihilation() {
		while(IsPlayerAllStop() == false) {
			yield return new WaitForSeconds(0.1f);
		}

		if(ScreenBattle.Instance) ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);	// 全滅と同時にメニューボタンを禁止する
		
		HpManager.GetInstance().SendMessage("DecisionHp");
		List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean bean in list) {
			bean.Body.SendMessage("ChangeStateToLose");
		}

		if(Toolbox.BlueToothConnector.IsServer) Toolbox.BlueToothStateManager.StartContinueSyncBeginWait();
		else Toolbox.BlueToothStateManager.StartSyncContinueWait();
	}

	private IEnumerator ShowBattleContinue() {
		yield return new WaitForSeconds (1.0f);
		
		if(ScreenBattle.Instance) ScreenBattle.Instance.ShowBattleContinue();
	}

	/// <summary>
	/// Starts the battle-start handshake. The client begins the sync-begin wait and enters
	/// WaitEndStartClient; the host sends RangeOutSwitchStage to every player model, begins its
	/// battle-sync wait and enters WaitEndStartHost. Both show the waiting box, which the Update
	/// start steps hide.
	/// </summary>
	private void InitProc() {
		BattleAudioManager.Stop (BattleAudioManager.BattleSE.Walk);
		
		Container.StageController.SendMessage("BarricadeIn");

		if(Toolbox.BlueToothConnector.IsClient) {
			Toolbox.BlueToothStateManager.StartSyncBeginWait();
			turnStatus.ChangeStatus(MultiTurnState.WaitEndStartClient);
		}
		else {
			List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
			foreach(CharacterModelBean bean in list) {
				bean.Body.SendMessage("RangeOutSwitchStage");
			}
			Toolbox.BlueToothStateManager.StartBattleSyncBeginWait();
			turnStatus.ChangeStatus(MultiTurnState.WaitEndStartHost);

		}

		if(ScreenBattle.Instance) ScreenBattle.Instance.ShowWaitOtherMessageBox();
		if(ScreenBattle.Instance) ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(true);	// バトル中は、ポーズボタン・リタイアボタンを押下可能にする
	}

	/// <summary>
	/// Opening shared by host and client: positions the enemies, shows the start logo, waits 1.5 s,
	/// then sets up the enemy HP gauge, damage text and turn text, keeping them hidden until
	/// StartSyncPositionData.
	/// </summary>
	private IEnumerator SyncStartPositionData() {
		MonsterModelManager.GetInstance().UpdateAllEnemyPosition();
		
		if(ScreenBattle.Instance) ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleStart,0);
		BattleAudioManager.Play (BattleAudioManager.BattleSE.LogoCutIn);
		
		yield return new WaitForSeconds (1.5f);
		
		EnemyHpGaugeManager.GetInstance().InitHpGauge();
		EnemyDamageTextManager.GetInstance().InitDamageText();
		EnemyTurnTextManager.GetInstance().InitTurnText();

		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		MultiPlayManager.GetInstance().SetPlayerNumber(false);
		
		StartCoroutine(StartSyncPositionData());
	}
	
	/// <summary>
	/// Uses the same 1.2 s cut-in timing as ShowTurnCutIn; the state enters SyncTouchData before
	/// ActivePlayer, so remote touches for the first shot are replayed.
	/// </summary>
	private IEnumerator StartSyncPositionData() {
		MultiPlayManager.GetInstance().ShowAttackTurnCutin();
		yield return new WaitForSeconds (1.2f);
		
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		MultiPlayManager.GetInstance().SetPlayerNumber(true);
		
		turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);	
		ActivePlayer();
	}

	/// <summary>
	/// On every call, commits enemy damage, clears the per-shot display and settles damage-wall HP,
	/// then runs the anger, escape and annihilation checks in order. A check that starts a pause
	/// returns with the marker already on the next check; when none pauses, the marker reaches End
	/// and the state becomes TurnWait.
	/// </summary>
	private void DoTurnWait() {
		EnemyHpGaugeManager.GetInstance().DecisionDamage();
		if(StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage()) {
			EnemyHpGaugeManager.GetInstance().DecisionBossDamage();
		}
		EnemyHpGaugeManager.GetInstance().ClearDamageInfo();
		EnemyDamageTextManager.GetInstance().HideDamageText();
		ComboManager.GetInstance().Init();
		
		CameraManager.GetInstance().SwitchCamera(CameraType.Main);
		// A damage-wall hit is committed here, before the annihilation check reads IsDead.
		if(DamageWallManager.GetInstance().GetHitDamageWallFlag()) {
			DamageWallManager.GetInstance().SetHitDamageWallFlag(false);
			HpManager.GetInstance().SendMessage("DecisionHp");
		}
		
		// Runs only on the last stage with a boss. The first boss, when its state is none of
		// DeadReady, Dead, REST or WaitCommitDead, turns angry at or below half its MaxHp by
		// integer division: with MaxHp 1001 the limit is 500, so 500 triggers and 501 does not.
		// Setting Anger stops it firing again.
		if(nextTurnWaitStatus <= (int)TurnWaitStatus.CheckBossAnger && MonsterModelManager.GetInstance().HasBossCharacter() && StageManager.GetInstance().IsLastStage()) {
			this.nextTurnWaitStatus = (int)TurnWaitStatus.CheckBossEscape;

			List<EnemyModelBean> list2 = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
			if(list2.Count > 0) {
				EnemyModelBean bean = list2[0];

				int state = MonsterDataManager.GetInstance().GetMultiControllerDictionary()[bean.Body.name].GetMyState();

				if(state != MultiEnemyState.DeadReady && state != MultiEnemyState.Dead && state != MONSTER_STATUS.REST && state != MultiEnemyState.WaitCommitDead) {
					BossData data = (BossData)bean.MonsterData;
					if(bean.MonsterData.CurrentHp <= (bean.MonsterData.MaxHp/2) && data.Anger == false) {
						turnStatus.ChangeStatus(MultiTurnState.WaitBossAnger);
						bean.Body.SendMessage("SetColorAnger");
				
						Toolbox.AudioManager.StopMusic(0f);
						Toolbox.AudioManager.PlayMusic("Bgm05");
				
						data.Anger = true;
						bean.Body.SendMessage("ChangeStateToAngerReady");
				
						BattleAudioManager.Play (BattleAudioManager.BattleSE.BossAnger);
						return;
					}
				}
			}
		}

		// Runs only on earlier stages that hold a boss. A Dead boss, or a ForceDead boss in
		// DeadReady, sets WaitBossRun and is waited on until REST; a REST boss runs at once and
		// returns without changing the state.
		if(nextTurnWaitStatus <= (int)TurnWaitStatus.CheckBossEscape && MonsterModelManager.GetInstance().HasBossCharacter() && StageManager.GetInstance().IsLastStage() == false) {
			this.nextTurnWaitStatus = (int)TurnWaitStatus.CheckAnnihilation;

			List<EnemyModelBean> list = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
			if(list.Count > 0) {
				EnemyModelBean bean = list[0];
				if(MonsterDataManager.GetInstance().GetMultiControllerDictionary()[bean.Body.name].GetMyState() == MultiEnemyState.Dead) {
					turnStatus.ChangeStatus(MultiTurnState.WaitBossRun);
					StartCoroutine(WaitBossDeadReadyToDeadWait(bean));
					return;
				}
				else if(MonsterDataManager.GetInstance().GetMultiControllerDictionary()[bean.Body.name].GetMyState() == MONSTER_STATUS.REST) {
					BattleAudioManager.Play (BattleAudioManager.BattleSE.BossEscape);
					bean.Body.SendMessage("BossRunAway");
 					return;
				}	
				else if(bean.MonsterData.ForceDead && MonsterDataManager.GetInstance().GetMultiControllerDictionary()[bean.Body.name].GetMyState() == MultiEnemyState.DeadReady) {
					turnStatus.ChangeStatus(MultiTurnState.WaitBossRun);
					StartCoroutine(WaitBossDeadReadyToDeadWait(bean));
 					return;
				}
			}
		}

		// A dead party after the shot starts annihilation with the DamageWall cause; the host
		// waits in WaitClientCanRecieveContinue and a client in WaitRecieveHostContinueData.
		if(nextTurnWaitStatus <= (int)TurnWaitStatus.CheckAnnihilation && HpManager.GetInstance().IsDead()) {
			this.nextTurnWaitStatus = (int)TurnWaitStatus.End;

			if(Toolbox.BlueToothConnector.IsServer) {
				turnStatus.ChangeStatus(MultiTurnState.WaitClientCanRecieveContinue);
			}
			else {
				turnStatus.ChangeStatus(MultiTurnState.WaitRecieveHostContinueData);
			}
			ContinueManager.GetInstance().SetCause(ContinueManager.AnnihilationCause.DamageWall);
			Annihilation();
			return;
		}

		this.nextTurnWaitStatus = (int)TurnWaitStatus.End;
		turnStatus.ChangeStatus(MultiTurnState.TurnWait);
	}

	/// <summary>
	/// Polls each frame until the boss controller reports REST, then plays the escape sound and
	/// tells the boss to run.
	/// </summary>
	private IEnumerator WaitBossDeadReadyToDeadWait(EnemyModelBean boss) {
		while(MonsterDataManager.GetInstance().GetMultiControllerDictionary()[boss.Body.name].GetMyState() != MONSTER_STATUS.REST) {
			yield return 0;
		}
		BattleAudioManager.Play (BattleAudioManager.BattleSE.BossEscape);
		boss.Body.SendMessage("BossRunAway");
	}

	/// <summary>
	/// Readies the attacker; the countdown starts only on the device whose player is attacking, and
	/// touch and card icons unlock only while no menu dialog is open.
	/// </summary>
	private void ActivePlayer() {
		MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ReadyForAttack");
		if(Toolbox.BlueToothStateManager.IsPlayerMe) {
			MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("StartCountDown");
		}
		Container.MenchiController.EnableMenchiStart();
		
		// タップ禁止解除
		if(ScreenBattle.Instance && !ScreenBattle.Instance.IsShowMenuDialog()) {
            Container.TouchController.SendMessage("EnableTouch");
			ScreenBattle.Instance.SetCardIconTapLockFlag(false);			
		}		
	}

	private void ChangeStateToWaitPlayerStop() {
		turnStatus.ChangeStatus(MultiTurnState.WaitPlayerStop);
	}

	/// <summary>
	/// Delay before TurnProc: 0.5 s normally, or 5.0 s when an additional attack plays first.
	/// </summary>
	private IEnumerator WaitTurnAction(float sec) {
		yield return new WaitForSeconds (sec);

		TurnProc();
	}

	/// <summary>
	/// Each enemy takes the coefficient as a percentage of the attacker's Attack, truncated to int:
	/// a coefficient of 30 with Attack 1234 gives 370.2, so 370 damage.
	/// </summary>
	private IEnumerator WaitAdditionalAttack(float wait)
	{
		yield return new WaitForSeconds(wait);

		ScreenBattle.Instance.HideHammerEff();

		List<EnemyBean> elist = MonsterModelManager.GetInstance().GetEnemyBeanList();
		int atk = MultiTurnManager.GetInstance().GetAttackPlayerData().Attack;
		
		foreach(EnemyBean enemy in elist)
		{
			EnemyModelBean bean = MonsterModelManager.GetInstance().GetEnemyModelBean(enemy.ModelName);
			bean.Body.SendMessage("Damage",(int)(GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AdditionalAttack) / 100f * atk));
			Debug.Log(enemy.ModelName + ":" + (int)(GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AdditionalAttack) / 100f * atk));
		}
	}

	private IEnumerator WaitAdditionalAttackEnd(float wait)
	{
		yield return new WaitForSeconds(wait);
		turnStatus.ChangeStatus(MultiTurnState.WaitAdditionalAtack);
	}

	/// <summary>
	/// With no enemy alive, clears dead enemies and broken shields and goes to rewards. On an enemy
	/// turn, host and client enter their attack-start handshake; otherwise the Turn step runs.
	/// </summary>
	private void TurnProc() {
		if(MultiTurnManager.GetInstance().IsEnemyAlive() == false) {
			MultiPlayManager.GetInstance().ClearDeadEnemy();
			MultiPlayManager.GetInstance().ClearBrokenShield();
			ReadyForSwitchMap();
		}
		else {
			if(MultiTurnManager.GetInstance().IsEnemyTurn()) {
				logger.Log("敵の攻撃開始");

				if(Toolbox.BlueToothConnector.IsServer) {
					turnStatus.ChangeStatus(MultiTurnState.WaitAllClientEnemyAttackStartEnd);
					Toolbox.BlueToothStateManager.StartEnemyAttackWait();
				}
				else {
					turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttackStartSyncEnd);
					Toolbox.BlueToothStateManager.StartEnemyAttack();
				}
			}
			else {
				turnStatus.ChangeStatus(MultiTurnState.Turn);
			}
		}
	}

	/// <summary>
	/// The last stage goes to the final reward; an earlier stage goes to the between-stage reward
	/// only while the party is alive, otherwise the state is left unchanged.
	/// </summary>
	private void ReadyForSwitchMap() {
		if(StageManager.GetInstance().IsLastStage()) {
			turnStatus.ChangeStatus(MultiTurnState.WaitReward);
		}
		else {
			if(!HpManager.GetInstance().IsDead()) {
				turnStatus.ChangeStatus(MultiTurnState.WaitRewardNextReady);
			}
		}
	}

	/// <summary>
	/// After the reward display ends, resets the bonds combo, items and damage walls and moves to
	/// the next area.
	/// </summary>
	private IEnumerator WaitRewardEndForNextStage(float sec) {
		while(Toolbox.ItemRewardManager.IsRewardEnd() == false) {
			yield return new WaitForSeconds(sec);
		}
		
		UserModelManager.GetInstance().ResetBondsCombo();

		ItemManager.GetInstance().Clear();
		DamageWallManager.GetInstance().ClearDamageWall();
		StageManager.GetInstance().MoveNextArea();
		Container.StageController.SendMessage("DebugMove");
	}
	
	/// <summary>
	/// Post-shot entry point: the coroutine waits in order for damage counters, dying enemies and
	/// all players to settle before the host-client exchange.
	/// </summary>
	private void WaitAllCharacterStop(GameObject go) {
		StartCoroutine(StartWaitAllCharacterStop(go));
	}
	
	/// <summary>
	/// A client sends its stop data and waits for the host's sync in WaitRecieveSyncDdata; the host
	/// instead waits in WaitHostTurnProc for every device to stop, then broadcasts.
	/// </summary>
	private IEnumerator StartWaitAllCharacterStop(GameObject go) {
		yield return StartCoroutine(WaitEnemyDamageCount());
		yield return StartCoroutine(WaitEnemyDead());
		yield return StartCoroutine(WaitAllPlayerStop());
		
		if(Toolbox.BlueToothConnector.IsClient) {
			MultiplayBattleStopData data = MultiPlayManager.GetInstance().GetMultiPlayBattleStopData();
			Toolbox.BlueToothStateManager.StartBattleStop(data);
			turnStatus.ChangeStatus(MultiTurnState.WaitRecieveSyncDdata);
		}
		else {
			Toolbox.BlueToothStateManager.StartBattleStopWait();
			StartCoroutine (WaitHostTurnProc());
		}
	}

	private IEnumerator WaitAllPlayerStop() {
		while(IsPlayerAllStop() == false) {
			yield return new WaitForSeconds(0.1f);
		}
		yield return null;
	}

	/// <summary>
	/// Yields first, so each check happens on a new frame; shield enemies are skipped, and without
	/// a ScreenBattle instance nothing blocks, so the loop ends at the first check.
	/// </summary>
	private IEnumerator WaitEnemyDamageCount() {
		while(true) {
			yield return 0;
			List<EnemyBean> list = MonsterModelManager.GetInstance().GetEnemyBeanList();
			bool goNext = true;
			foreach(EnemyBean b in list) {
				EnemyModelBean emBean = MonsterModelManager.GetInstance().GetEnemyModelBean(b.ModelName);				
				if(emBean.MonsterData is ShieldData) {continue;}
				
				int no = EnemyDamageTextManager.GetInstance().GetPrefabNumber(b.ModelName);
				
				if(ScreenBattle.Instance && !ScreenBattle.Instance.IsFinishedEnemyDamageCount(no)) {
					goNext = false;
				}
			}
			if(goNext) {
				break;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Continues only once no enemy controller is in DeadReady or Dead.
	/// </summary>
	private IEnumerator WaitEnemyDead() {
		while(true) {
			yield return 0;
			Dictionary<string,MultiMonsterController> dict = MonsterDataManager.GetInstance().GetMultiControllerDictionary();
			bool goNext = true;
			foreach(KeyValuePair<string,MultiMonsterController> pair in dict) {
				if(pair.Value.GetMyState() == MultiEnemyState.DeadReady || pair.Value.GetMyState() == MultiEnemyState.Dead) {
					goNext = false;
				}
			}
			if(goNext) {
				break;
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Update does nothing in WaitDisconnectProc. The host polls every 0.2 s until IsAllMoveStop,
	/// then enters WaitAllClientSyncData and broadcasts the sync data.
	/// </summary>
	private IEnumerator WaitHostTurnProc() {
		this.turnStatus.ChangeStatus(MultiTurnState.WaitDisconnectProc);

		yield return 0;
		
		while(Toolbox.BlueToothStateManager.IsAllMoveStop() == false) {
			yield return new WaitForSeconds(0.2f);
		}

		this.turnStatus.ChangeStatus(MultiTurnState.WaitAllClientSyncData);
		
		if(turnSkipTimeOut == false) {
			SpawnItem(); // 時間オーバーの時五いつは出ない
		}
		
		MultiplayBattleSyncData<MultiplayCharacterData,MultiplayItemData> battleData = MultiPlayManager.GetInstance().GetMultiPlayBattleSyncData();
		Toolbox.BlueToothStateManager.StartBattleSync(battleData,true);
	}

	// 全プレイヤーの止まりチェック
	private bool IsPlayerAllStop() {
		// A player counts as stopped when it is in WaitTurn or its speed is 0; the first player
		// that is neither makes the result false, and an empty dictionary gives true.
		Dictionary<string,MultiPlayerController> dict = UserDataManager.GetInstance().GetMultiControllerDictionary();
		foreach(KeyValuePair<string,MultiPlayerController> pair in dict) {
			MultiPlayerController c = pair.Value;
			logger.Log("  >> モデル名:" + UserModelManager.GetInstance().GetCharacterModelBean(pair.Key).Body.name + " 状態:" + c.GetMyState() + " 速度:" + c.GetMySpeed());
			if(c.GetMyState() != MultiPlayerState.WaitTurn && c.GetMySpeed() != 0) {
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// FinishBossRunEffect hides the enemy HUD while enemies remain and shows it again 1.2 s later,
	/// then sets TurnWait so DoTurnWait resumes at the annihilation check.
	/// </summary>
	private void FinishBossRun() {
		BattleAudioManager.Stop (BattleAudioManager.BattleSE.BossEscape);
		StartCoroutine(FinishBossRunEffect());
	}

	private IEnumerator FinishBossRunEffect() {
		if(MultiTurnManager.GetInstance().IsEnemyAlive()) {
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
			yield return 0;
		}
		if(ScreenBattle.Instance) ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleOitsume,0);
		yield return new WaitForSeconds (0.6f);
		if(MultiTurnManager.GetInstance().IsEnemyAlive()) {
			yield return new WaitForSeconds (0.6f);
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
			yield return 0;
		}
		turnStatus.ChangeStatus(MultiTurnState.TurnWait);
	}

	/// <summary>
	/// Each ChangeStateTo method only sets one state; Unity's SendMessage can invoke such private
	/// methods by name.
	/// </summary>
	private void ChangeStateToWaitMenchi() {
		turnStatus.ChangeStatus(MultiTurnState.WaitMenchi);
	}
	
	private void ChangeSateToIdle() {
		turnStatus.ChangeStatus(MultiTurnState.Idle);
	}
	
	private void ChangeStateToTurnWait() {
		turnStatus.ChangeStatus(MultiTurnState.TurnWait);
	}
	
	private void ChangeStateToTurn() {
		turnStatus.ChangeStatus(MultiTurnState.Turn);
	}

	private void ChangeStateToWaitTankaFailedProc() {
		turnStatus.ChangeStatus(MultiTurnState.WaitTankaFailedProc);
	}
	
	private void ChangeStateToWaitTankaSuccessProc() {
		turnStatus.ChangeStatus(MultiTurnState.WaitTankaSuccessProc);
	}
	
	private void ChangeStateToWaitMenchiTarget() {
		turnStatus.ChangeStatus(MultiTurnState.WaitMenchiTarget);
	}

	/// <summary>
	/// The Turn step clears this flag at the end of each turn.
	/// </summary>
	public bool IsTurnSkipTimeOut() {
		return turnSkipTimeOut;
	}

	public void SetTurnSkipTimeOut(bool skip) {
		turnSkipTimeOut = skip;
	}

	public MultiTurnState GetCurrentStatus() {
		return turnStatus.GetCurrentStatus();
	}
}
