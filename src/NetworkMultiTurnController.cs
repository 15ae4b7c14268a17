/*
 * Runs the turn flow of a networked multiplayer battle as a state machine that Update advances
 * once per frame. Most wait states poll a flag on Toolbox.PhotonStateManager and move on once the
 * exchange they wait for has finished. The host (IsServer) and the clients take mirrored paths:
 * the host waits for every client and sends the battle sync data, and a client reports to the host
 * and waits to receive that data. Coroutines play the timed effects and set the next state when
 * they finish. nextTurnWaitStatus lets DoTurnWait run its end-of-turn checks across several passes
 * without repeating a check that already fired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

public class NetworkMultiTurnController : MonoBehaviour {

    /// <summary>
    /// Holds the current MultiTurnState. Update branches on it every frame, and almost every method
    /// in this class moves it on through ChangeStatus.
    /// </summary>
    private MultiTurnStatus turnStatus;
	private Logger logger;
    /// <summary>
    /// Set by DoTurn and used once by the Turn case. When it is true, the enemy turn counter is not
    /// spent for that turn. The Turn case then sets it back to false.
    /// </summary>
    private bool isMoveStage;
    /// <summary>
    /// Set when a remote attacker's touch data has Status 2, or through SetTurnSkipTimeOut. While
    /// it is true, the Turn case skips the special-turn bonus and WaitHostTurnProc skips item
    /// spawning. The Turn case clears it.
    /// </summary>
    private bool turnSkipTimeOut;
    /// <summary>
    /// Stored as an int so that DoTurnWait can compare stages with &lt;=. Each check moves the
    /// stage past itself before it may return early, so the next DoTurnWait call resumes at the
    /// following check. The TurnWait case resets it to None once it reaches End.
    /// </summary>
    private int nextTurnWaitStatus;
    private MirabexCommonMessageBox waitMessageBox;

    /// <summary>
    /// The order of these members matters because DoTurnWait tests the stages with &lt;=. For
    /// example, None (0) passes every check and End (5) passes none.
    /// </summary>
    enum TurnWaitStatus
    {
        None,
        Begin,
        CheckBossAnger,
        CheckBossEscape,
        CheckAnnihilation,
        End,
    }

	/// <summary>
	/// Registers this instance in Container so that other components can reach it, and starts the
	/// turn-wait stage at None.
	/// </summary>
	void Start () {
		turnStatus = new MultiTurnStatus();	
		logger = new Logger("NetworkMultiTurnController");
        nextTurnWaitStatus = (int)TurnWaitStatus.None;
        Container.NetworkMultiTurnController = this;
	}

	/// <summary>
	/// In a single-player battle this controller does nothing. In multiplayer, any case that does
	/// work once first changes the status, so it does not repeat on the next frame. The pure wait
	/// cases only poll.
	/// </summary>
	void Update () {
        //マルチプレイでないなら抜ける
        if (!Toolbox.PhotonConnector.IsMultiplay)
        {
            return;
        }

		MultiTurnState state = turnStatus.GetCurrentStatus ();
		switch (state) {
		// The status changes to WaitStart before the camera is set up, so this setup runs once.
		// WaitStart then idles until FinishStartRun calls InitProc.
		case MultiTurnState.Begin:			
			turnStatus.ChangeStatus(MultiTurnState.WaitStart);
			CameraManager.GetInstance().Init();
            CameraManager.GetInstance().SetStartCamera();
			break;
		case MultiTurnState.WaitStart:	
			break;
        // Host side of the battle start. Once the start sync is ready, the host stops waiting,
        // builds the sync data and sends it. It then waits in WaitAllClientStartSync until every
        // client has acknowledged.
        case MultiTurnState.WaitEndStartHost:
            if (Toolbox.PhotonStateManager.IsBattleSync())
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitAllClientStartSync);
                if (ScreenBattle.Instance)
                {
                    ScreenBattle.Instance.HideWaitOtherMessageBox();
                }
                
                // The seed is generated before the sync data is gathered. The client reads
                // data.Seed from the received data and passes it to SetSeed, so both sides end up
                // with the seed generated here.
                NetworkMultiPlayManager.GetInstance().GenerateSeed();
				MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> data
                    = NetworkMultiPlayManager.GetInstance().GetMultiPlayBattleSyncData();

                // 現在の行動プレイヤーを設定する
                data.Player = NetworkMultiTurnManager.GetInstance().GetCurrentPlayerIndex();

                // クライアント側の同期フラグをオンにする
                Toolbox.PhotonStateManager.StartBattleSync(data, true);
            }
            break;
        // Client side of the battle start. The client applies the host's character data and seed,
        // acknowledges through StartSyncWait, and plays the same intro that the host starts in
        // WaitAllClientStartSync.
        case MultiTurnState.WaitEndStartClient:
            if (Toolbox.PhotonStateManager.IsBattleSyncReceived())
            {
                turnStatus.ChangeStatus(MultiTurnState.Idle);
                if (ScreenBattle.Instance)
                {
                    ScreenBattle.Instance.HideWaitOtherMessageBox();
                }
                
                // 同期データを受け取る
                var data = Toolbox.PhotonStateManager.MultiplayBattleSyncData;
                NetworkMultiPlayManager.GetInstance().ApplyMultiPlayCharacterSyncData(data, true);
                NetworkMultiPlayManager.GetInstance().SetSeed(data.Seed);

                // 帰ってきたクライアントから同期タイミングを取る
                Toolbox.PhotonStateManager.StartSyncWait();
                StartCoroutine(SyncStartPositionData());
            }
            break;
        case MultiTurnState.WaitAllClientStartSync:
            if (Toolbox.PhotonStateManager.IsBattleSyncEnd())
            {
                turnStatus.ChangeStatus(MultiTurnState.Idle);
                StartCoroutine(SyncStartPositionData());
            }
            break;
        // Host only: after the end-of-turn battle sync has been acknowledged by all clients, the
        // end-of-turn checks in DoTurnWait run once.
        case MultiTurnState.WaitAllClientSyncData:
            if (Toolbox.PhotonStateManager.IsBattleSyncEnd())
            {
                turnStatus.ChangeStatus(MultiTurnState.Idle);
                DoTurnWait();
            }
            break;
        // Client only: after the host's end-of-turn data arrives, WaitRecieveSyncDdataProc applies
        // it, acknowledges, and then runs DoTurnWait.
        case MultiTurnState.WaitRecieveSyncDdata:
            if (Toolbox.PhotonStateManager.IsBattleSyncReceived())
            {
                turnStatus.ChangeStatus(MultiTurnState.Idle);
                StartCoroutine(WaitRecieveSyncDdataProc());
            }
            break;
        // These three states share the mirroring logic. The code runs only on peers where the
        // attacker is not the local player, and it replays the remote player's input on the local
        // copy of the attacker.
        case MultiTurnState.SyncTouchData:
        case MultiTurnState.WaitMenchi:
        case MultiTurnState.WaitMenchiTarget:
            if (!Toolbox.PhotonStateManager.IsPlayerMe)
            {
                //発射開始の情報が降ってきたら
				if (Toolbox.PhotonStateManager.IsStartMove) 
                {
					turnStatus.ChangeStatus(MultiTurnState.WaitPlayerStop);

					Container.TouchController.SendMessage ("ClearReleaseData");

					BasicCharacterData attackPlayerData = NetworkMultiTurnManager.GetInstance ().GetAttackPlayerData ();
					// For a Reflect attacker, the bounce is rebuilt from the touch data fields:
					// the intersection point, the reflection vector, the direction and the target.
					// If the target is an enemy, the enemy's name and position are added, so the
					// local shot follows the bounce the remote side computed. Any other advance
					// type simply fires.
					if (attackPlayerData.AdvanceType == AdvanceType.Reflect) 
					{
						MultiplayBattlePlayerTouchData data = Toolbox.PhotonStateManager.MultiplayBattlePlayerTouchData;

						IntersectionDirection interDirection = (IntersectionDirection)data.InterDirection;
						BounceTarget bounceTarget = (BounceTarget)data.BounceTarget;
						Vector3d vector01 = new Vector3d (data.InterX, data.InterY, data.InterZ);
						Vector3d vector02 = new Vector3d (data.RefX, data.RefY, data.RefZ);
						BounceBean bounceInfo = null;
						if (bounceTarget == BounceTarget.Enemy) {
							EnemyBean enemyInfo = new EnemyBean (data.EnemyName, new Vector3d (data.EnemyX, data.EnemyY, data.EnemyZ));
							EnemyBounceInfo tmp = new EnemyBounceInfo (interDirection, vector01, vector02, bounceTarget, enemyInfo);
							bounceInfo = tmp;
						} else {
							StageBounceInfo tmp = new StageBounceInfo (interDirection, vector01, vector02, bounceTarget);
							bounceInfo = tmp;
						}

						NetworkMultiTurnManager.GetInstance ().GetAttackPlayer ().SendMessage ("FireMod", bounceInfo);
					} 
					else 
					{
						NetworkMultiTurnManager.GetInstance ().GetAttackPlayer ().SendMessage ("Fire");
					}
				} 
                else 
                {
                    // Before the shot, each touch update is forwarded to TouchController so the
                    // aim can be mirrored. Status 2 is handled as a timed-out turn: the turn ends
                    // without a shot, and turnSkipTimeOut is set for the Turn case and for
                    // WaitHostTurnProc.
                    if (Toolbox.PhotonStateManager.MultiplayBattlePlayerTouchData != null)
                    {
                        if (Toolbox.PhotonStateManager.MultiplayBattlePlayerTouchData.Status == 2)
                        {
                            turnStatus.ChangeStatus(MultiTurnState.WaitPlayerStop);
                            turnSkipTimeOut = true;
                            GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
                            Container.TouchController.SendMessage("TimeOutReset", player);
                            player.SendMessage("TimeOutSkip");
                        }
                        else
                        {
                            Container.TouchController.SendMessage("SetTouchData",  Toolbox.PhotonStateManager.MultiplayBattlePlayerTouchData);
                        }
                    }                                     
                }                
            }
            break;
        case MultiTurnState.Idle:
            break;
        // DoTurnWait sets the stage to End and enters TurnWait, so the next frame takes the End
        // branch. If DoTurnWait stopped at a boss check instead, a later return to TurnWait calls
        // it again, and it resumes at the next stage.
        case MultiTurnState.TurnWait:
            if (nextTurnWaitStatus == (int)TurnWaitStatus.End)
            {
                nextTurnWaitStatus = (int)TurnWaitStatus.None;
                if (GlobalStatusManager.Instance.Contains(GlobalStatusType.AdditionalAttack))
                {
                    // All three coroutines start now, so their delays count from this frame.
                    // Enemies are damaged at 1.5 s, the state becomes WaitAdditionalAtack at 3.0
                    // s, and TurnProc runs at 5.0 s.
                    turnStatus.ChangeStatus(MultiTurnState.AdditionalAtack);
                    StartCoroutine(WaitAdditionalAttack(1.5f));
                    StartCoroutine(WaitAdditionalAttackEnd(3.0f));
                    StartCoroutine(WaitTurnAction(5.0f));
                    ScreenBattle.Instance.ShowHammerEff();
                }
                else
                {
                    // Without an additional attack, TurnProc runs after 0.5 s.
                    turnStatus.ChangeStatus(MultiTurnState.TurnReady);
                    StartCoroutine(WaitTurnAction(0.5f));
                }
            }
            else
            {
                DoTurnWait();
            }
			break;
        case MultiTurnState.AdditionalAtack:
            break; 
        // No case changes the status here. These settle-and-clear calls therefore repeat every
        // frame from the 3.0 s mark until TurnProc, started with a 5.0 s delay, changes the
        // status.
        case MultiTurnState.WaitAdditionalAtack:
            EnemyHpGaugeManager.GetInstance().DecisionDamage();

            if (StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage()) 
            {
                EnemyHpGaugeManager.GetInstance().DecisionBossDamage();
            }

            EnemyHpGaugeManager.GetInstance().ClearDamageInfo();
            EnemyDamageTextManager.GetInstance().HideDamageText();
            ComboManager.GetInstance().Init();
            break;
        case MultiTurnState.WaitPlayerStop:
			break;
		case MultiTurnState.TurnReady:
			break;
        case MultiTurnState.WaitBossAnger:
            break;
        case MultiTurnState.WaitBossRun:
            break;
        case MultiTurnState.WaitMoveStage:
            break;
        case MultiTurnState.WaitDisconnectProc:
			break;
        case MultiTurnState.WaitEnemyAttackStartSyncEnd:
            if (Toolbox.PhotonStateManager.IsEnemyAttackSyncReceived())
            {
                StartEnemyAttack();
            }
            break;
        case MultiTurnState.WaitAllClientEnemyAttackStartEnd:
            if (Toolbox.PhotonStateManager.IsEnemyAttackSyncEnd())
            {
                StartEnemyAttack();
            }
            break;
        case MultiTurnState.WaitEnemyAttackEndSyncEnd:
            if (Toolbox.PhotonStateManager.IsEnemyAttackEndSyncReceived())
            {
                FinishEnemyAttackProc();
            }
            break;
        case MultiTurnState.WaitAllClientEnemyAttackEndEnd:
            if (Toolbox.PhotonStateManager.IsEnemyAttackEndSyncEnd())
            {
                FinishEnemyAttackProc();
            }
            break;
        case MultiTurnState.WaitEnemyAttack:
			break;
		// End-of-turn bookkeeping. The status changes to Idle at once, so this runs a single time.
		// isEnemyTurn is read before SpendTurn and SpendEnemyTurn are called, so the shield checks
		// below use the value from before them.
		case MultiTurnState.Turn:
			Container.MenchiController.setEnableKoukouSpecialAttack(false);

			turnStatus.ChangeStatus(MultiTurnState.Idle);
			bool isEnemyTurn = NetworkMultiTurnManager.GetInstance().IsEnemyTurn();
            
            NetworkMultiTurnManager.GetInstance().SpendTurn();
            // A turn entered through DoTurn(true) does not spend an enemy turn. The flag is then
            // cleared, so the next turn spends one again.
            if (!this.isMoveStage)
            {
                NetworkMultiTurnManager.GetInstance().SpendEnemyTurn();
            }
            this.isMoveStage = false;

			Toolbox.PhotonStateManager.MultiplayMenchiBeamData = null;

			// A turn that ended by timeout earns no special-turn progress.
			if (!this.turnSkipTimeOut)
            {
				NetworkMultiTurnManager.GetInstance().AddSpecialTurn ();
                NetworkMultiTurnManager.GetInstance().ShowSpecialTurn();
            }
			this.turnSkipTimeOut = false;

			NetworkMultiTurnManager.GetInstance ().LightAttackPlayerIcon (false);
			NetworkMultiTurnManager.GetInstance().ShowKiaiGauge(false);
            // The shield is placed at the first boss body in the list. It appears only when that
            // list is not empty and the turn just read was an enemy turn.
            if (StageManager.GetInstance().IsBossStage()) //ボスが出現したら
            {
                List<EnemyModelBean> enemyBeanList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
                if (enemyBeanList.Count > 0 && isEnemyTurn) 
				{
                    ShieldManager.GetInstance().ShowShield(new Vector3d(enemyBeanList[0].Body.transform.position));
                }

            }

			if (StageManager.GetInstance().IsMiddleBossStage()) //中ボスが出現したら
            {
                List<EnemyModelBean> enemyBeanList = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList();
                if (enemyBeanList.Count > 0 && isEnemyTurn) 
				{
                    ShieldManager.GetInstance().ShowShield(new Vector3d(enemyBeanList[0].Body.transform.position));
                }
			}

            if (StageManager.GetInstance().IsBossStage() && ScreenBattle.Instance != null)
            {
                ScreenBattle.Instance.SetMainMenuSpeedClearText(NetworkMultiTurnManager.GetInstance().GetBossTurnNum());
            }

			EnemyTurnTextManager.GetInstance().ShowEnemyTurnText();
			MonsterModelManager.GetInstance().UpdateAllEnemyPosition();
            
            // サーバークライアントを分岐して、ターンProcの終了を待つ
            if (Toolbox.PhotonConnector.IsServer)
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitAllClientTurnProcEnd);
                Toolbox.PhotonStateManager.StartTurnProcWait();

            }            
            else
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitTurnProcSyncEnd);
                Toolbox.PhotonStateManager.StartClientTurnProc();
            }
			break;

        case MultiTurnState.WaitAllClientTurnProcEnd:
            if (Toolbox.PhotonStateManager.IsTurnProcSyncEnd())
            {
                // The touch data is cleared before the status returns to SyncTouchData. That case
                // forwards any non-null touch data, so leftover data from the last attacker is not
                // replayed for the next one.
                Toolbox.PhotonStateManager.MultiplayBattlePlayerTouchData = null;
                turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
                GoNextTurn();
            }
            break;

        case MultiTurnState.WaitTurnProcSyncEnd:
            if (Toolbox.PhotonStateManager.IsTurnProcSyncReceived())
            {
                Toolbox.PhotonStateManager.MultiplayBattlePlayerTouchData = null;
                turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
                GoNextTurn();
            }
            break;

        // Host side, after the battle sync that follows the enemy attack. If the party is dead, it
        // waits for the clients to be ready for the continue flow. Otherwise it enters the normal
        // Turn bookkeeping.
        case MultiTurnState.WaitAllClientEnemyAttackEnd:
            if (Toolbox.PhotonStateManager.IsBattleSyncEnd())
            {
                //もし全滅なら
                if (HpManager.GetInstance().IsDead())
                {
					this.turnStatus.ChangeStatus (MultiTurnState.WaitClientCanRecieveContinue);
                    ContinueManager.GetInstance().SetCause(ContinueManager.AnnihilationCause.EnemyAttack);
                    Annihilation();
                }
                else
                {
                    turnStatus.ChangeStatus(MultiTurnState.Turn);
                }
            }
			break;

        // Client side of the same step. The status changes to WaitEnemyAttackEndSyncProcWait
        // before the coroutine starts, so the coroutine is started only once.
        case MultiTurnState.WaitEnemyAttackEndSync:
            if (Toolbox.PhotonStateManager.IsBattleSyncReceived())
            {
				this.turnStatus.ChangeStatus (MultiTurnState.WaitEnemyAttackEndSyncProcWait);
				StartCoroutine (WaitEnemyAttackEndSyncProc ());
            }
			break;

        case MultiTurnState.WaitEnemyAttackEndSyncProcWait:
            break;

        // The status changes to WaitEnd first, so the reward coroutine starts once. That coroutine
        // checks every 0.1 s whether the reward display has finished.
        case MultiTurnState.WaitReward:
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
		// Host only: once the clients are ready for the continue exchange, the continue dialog
		// opens after one second.
		case MultiTurnState.WaitClientCanRecieveContinue:
			if (Toolbox.PhotonStateManager.IsContinueSync ()) 
            {
				this.turnStatus.ChangeStatus (MultiTurnState.WaitSelectContinue);
				StartCoroutine (ShowBattleContinue ());
			}
			break;
		case MultiTurnState.WaitSelectContinue:
			break;
		// Client only: the client waits until the host's continue data has arrived with a non-zero
		// Status. While Status is 0, it keeps waiting.
		case MultiTurnState.WaitRecieveHostContinueData:
            if (Toolbox.PhotonStateManager.IsContinueSyncReceived() && Toolbox.PhotonStateManager.MultiplayContinueData.Status != 0)
            {
				this.turnStatus.ChangeStatus (MultiTurnState.Idle);
				ContinueManager.GetInstance ().Revive ();
				if (ScreenBattle.Instance) 
                {
					ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable (true);
				}
				BattleAudioManager.Play (BattleAudioManager.BattleSE.Restart);
			}
			break;    
		}
	}

    /// <summary>
    /// Both the host path and the client path reach this once the enemy-attack start sync
    /// completes. The status changes to WaitEnemyAttack first, so Update stops calling this method.
    /// The boss shield is hidden only on a boss stage.
    /// </summary>
    void StartEnemyAttack()
    {
        Console.LogCurrentMethod();
        turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttack);
        if (StageManager.GetInstance().IsBossStage())
        {
            ShieldManager.GetInstance().HideShield();
        }

        EnemyTurnTextManager.GetInstance().ShowEnemyTurnText(-1);
        Container.EnemyAttackController.SendMessage("StartEnemyAttack");        
    }

    /// <summary>
    /// Client-side handling of the host's end-of-turn data. Each yield return 0 puts one frame
    /// between applying the data, acknowledging it through StartSyncWait, and running the
    /// end-of-turn checks.
    /// </summary>
    IEnumerator WaitRecieveSyncDdataProc()
    {
        NetworkMultiPlayManager.GetInstance().ApplyMultiPlayCharacterSyncData(Toolbox.PhotonStateManager.MultiplayBattleSyncData, false);

        yield return 0;

        Toolbox.PhotonStateManager.StartSyncWait();

        yield return 0;

        DoTurnWait();
    }

    /// <summary>
    /// Client counterpart of the host's step after an enemy attack. If the party is dead, the
    /// client waits for the host's continue data; otherwise it goes to Turn. The host goes to
    /// WaitClientCanRecieveContinue in the same situation.
    /// </summary>
    IEnumerator WaitEnemyAttackEndSyncProc()
    {
        NetworkMultiPlayManager.GetInstance().ApplyMultiPlayCharacterSyncData(Toolbox.PhotonStateManager.MultiplayBattleSyncData, true);

        yield return 0;

        // 帰ってきたクライアントから同期タイミングを取る
        Toolbox.PhotonStateManager.StartSyncWait();

        yield return 0;

        //もし全滅なら
        if (HpManager.GetInstance().IsDead())
        {
            this.turnStatus.ChangeStatus (MultiTurnState.WaitRecieveHostContinueData);
            ContinueManager.GetInstance().SetCause(ContinueManager.AnnihilationCause.EnemyAttack);
            Annihilation();
        }
        else
        {
            this.turnStatus.ChangeStatus (MultiTurnState.Turn);
        }        
    }

    void ChangeStateToSyncTouchData()
    {
        turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
    }

	/// <summary>
	/// Checks every sec seconds until the rewards have finished. It then removes the enemy UI,
	/// waits 1.5 s, stops the music, plays the clear sound, locks the menu button, sets the win
	/// camera on the attacker and starts the win sequence.
	/// </summary>
	IEnumerator WaitRewardEnd(float sec)
	{
		while (!Toolbox.ItemRewardManager.IsRewardEnd ()) {
			yield return new WaitForSeconds (sec);
		}

		if(ScreenBattle.Instance) {
			ScreenBattle.Instance.DestroyEnemyUIObject();
		}

		yield return new WaitForSeconds (1.5f);//少し待つ

		Toolbox.AudioManager.StopMusic (0.5f);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.StageClear);
		
		if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable (false);
		}

		Toolbox.ItemRewardManager.Destory ();
		CameraManager.GetInstance().SetWinCamera(NetworkMultiTurnManager.GetInstance().GetAttackPlayer());
		StartCoroutine (ShowBattleWin ());		
	}

	/// <summary>
	/// Every player body except the attacker's is deactivated; bodies are matched by GameObject
	/// name. After one frame the attacker plays its win state. The BattleWin prefab appears after
	/// 0.7 s, and SendResult runs after a further 3.4 s.
	/// </summary>
	IEnumerator ShowBattleWin()
	{
		Container.StageController.SendMessage ("HideBarricade");
		ItemManager.GetInstance ().Clear ();
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(false);
		
		List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean bean in list)
		{
            if (!NetworkMultiTurnManager.GetInstance().GetAttackPlayer().name.Equals(bean.Body.name))
			{
				bean.Body.SetActive(false);
			}		
		}

        yield return 0;

		NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToWin");
		yield return new WaitForSeconds(0.7f);

		if(ScreenBattle.Instance) {
			ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleWin, 0);
		}
		yield return new WaitForSeconds(3.4f);

		SendResult ();	
	}

	/// <summary>
	/// Fills the static fields of QuestResultPostData: the boss turn count, the luck of each
	/// player, the drop items and the friend characters. It then opens the hint window.
	/// </summary>
	void SendResult()
	{
        //マルチフラグをここでtrueにしておく
        NetworkMultiPlay.IsGameEnd = true;

        StageBean stageBean = DataConverter.GetInstance().GetStageInfo();
		List<AreaBean> areaBeanList = stageBean.AreaList;
        QuestResultPostData.boss_turn = NetworkMultiTurnManager.GetInstance().GetBossTurnNum();
        List<Character> charaList = NetworkMultiPlay.PlayerCharacters.Select(pc => pc.GetCharacter()).ToList();
        // Each player's luck is LuckPoint plus LuckBonusPoint, so 30 + 5 gives 35. Only unique
        // player counts of 2, 3 and 4 write luck values; any other count writes none.
        switch (NetworkMultiPlayManager.GetInstance().GetUniquePlayerNum())
        {
        case 2:
            QuestResultPostData.player_luck_1 = charaList[0].LuckPoint + charaList[0].LuckBonusPoint;
            QuestResultPostData.player_luck_2 = charaList[1].LuckPoint + charaList[1].LuckBonusPoint;
            break;
        case 3:
            QuestResultPostData.player_luck_1 = charaList[0].LuckPoint + charaList[0].LuckBonusPoint;
            QuestResultPostData.player_luck_2 = charaList[1].LuckPoint + charaList[1].LuckBonusPoint;
            QuestResultPostData.player_luck_3 = charaList[2].LuckPoint + charaList[2].LuckBonusPoint;
            break;
        case 4:
            QuestResultPostData.player_luck_1 = charaList[0].LuckPoint + charaList[0].LuckBonusPoint;
            QuestResultPostData.player_luck_2 = charaList[1].LuckPoint + charaList[1].LuckBonusPoint;
            QuestResultPostData.player_luck_3 = charaList[2].LuckPoint + charaList[2].LuckBonusPoint;
            QuestResultPostData.player_luck_4 = charaList[3].LuckPoint + charaList[3].LuckBonusPoint;
            break;
        }

		// The drop entry of every enemy in every area of the stage is added. After that come the
		// spread drops, if the list is not null, and then the quest's SpreadMoney as money.
		foreach (AreaBean area in areaBeanList) {

			List<StageEnemyBean> enemyEntryList = area.EnemyBeanList;
			foreach (StageEnemyBean enemyBean in enemyEntryList) {

                QuestResultPostData.AddDropItem(enemyBean.EnemyInfo.DropItemType, enemyBean.EnemyInfo.DropItemParam);
			}
		}

		SpreadDropItemInfo[] spreditems = SelectQuestInfo.SpreadDropItemList;
		if (spreditems != null) {
			foreach (SpreadDropItemInfo spredItem in spreditems) {

                QuestResultPostData.AddDropItem(spredItem.DropItemType, spredItem.DropItemParam);
			}
		}
		QuestId questId = UserStatus.SelectQuestId;
		QuestParamUnit param = Static.QuestParam.getQuestParam(questId);
        QuestResultPostData.AddDropItem(DropItemType.money, param.SpreadMoney);
        // The CharaId of the first four entries in charaList are passed in order.
        QuestResultPostData.SetFriendChara((CharaId)charaList[0].CharaId,(CharaId)charaList[1].CharaId,(CharaId)charaList[2].CharaId,(CharaId)charaList[3].CharaId);

        if (ScreenBattle.Instance)
        {
            ScreenBattle.Instance.CreateHintWindow();
        }
    }

	void SendResultErrorHandler(NetworkTaskBase.EndCode code)
	{
		if (code == NetworkTaskBase.EndCode.ErrorConnect) {
		}
	}
	
	/// <summary>
	/// Runs on the host only. GrowUpItem runs every time. A new item is drawn from the current
	/// turn, the area's spawn span and the area's spawn rate, and the spawn sound plays only if
	/// SpawnItem reports success.
	/// </summary>
	void SpawnItem()
	{		
		if (Toolbox.PhotonConnector.IsServer) 
        {
			ItemManager.GetInstance ().GrowUpItem ();

			int spawnSpan = StageManager.GetInstance().GetCurrentAreaBean().ItemSpawnSpan;
			int spawnRate = StageManager.GetInstance ().GetCurrentAreaBean ().ItemSpawnRate;
			if (ItemManager.GetInstance ().IsHitSpawnItem (NetworkMultiTurnManager.GetInstance().GetCurrentTurn(), 
			                                               spawnSpan, spawnRate)) {
				logger.Log("アイテム抽選ヒット");
				bool success = ItemManager.GetInstance().SpawnItem();
				if(success) {
					BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemSpawn);
				}
			}
		}
	}

	/// <summary>
	/// Resets per-turn skill state and advances the global status turn counters. It hides the enemy
	/// HUD and the player numbers while the turn cut-in plays.
	/// </summary>
	void GoNextTurn()
	{
		FriendlyFireSkillController.ExecuteTurnReset ();
		FireSkillController.ExecuteTurnReset ();

		GlobalStatusManager.Instance.UpdateTurns ();
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText (false);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(false);

		StartCoroutine (ShowTurnCutIn ());
	}

	/// <summary>
	/// The HUD stays hidden for the 1.2 s cut-in. The damage walls then spend a turn, the HUD is
	/// shown again and the next attacker is activated.
	/// </summary>
	IEnumerator ShowTurnCutIn()
	{
		NetworkMultiPlayManager.GetInstance().ShowAttackTurnCutin();
		yield return new WaitForSeconds (1.2f);

        DamageWallManager.GetInstance().SpendWallTurn();

		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText (true);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(true);

        ActivePlayer();
	}

	/// <summary>
	/// No method in this class calls this. It starts the start-sync handshake through InitProc.
	/// </summary>
	void FinishStartRun()
	{
		InitProc ();
	}

    /// <summary>
    /// The flag is stored for the Turn case, which reads it once and resets it.
    /// </summary>
    void DoTurn(bool isMoveStage)
	{
        this.isMoveStage = isMoveStage;
		turnStatus.ChangeStatus (MultiTurnState.Turn);
	}
    
    /// <summary>
    /// Enters TurnWait instead of Turn, so the DoTurnWait checks run from the current
    /// nextTurnWaitStatus stage before the turn ends.
    /// </summary>
    void DoTurnFromReversal()
    {
        isMoveStage = false;
		turnStatus.ChangeStatus (MultiTurnState.TurnWait);
	}

	/// <summary>
	/// The host waits for all clients to finish the enemy attack; a client reports that it has
	/// finished. In both cases the global status enemy-turn counters are updated.
	/// </summary>
	void FinishEnemyAttack()
	{
		if (Toolbox.PhotonConnector.IsServer) 
        {
            turnStatus.ChangeStatus(MultiTurnState.WaitAllClientEnemyAttackEndEnd);
            Toolbox.PhotonStateManager.StartEnemyAttackEndWait();
		}
		else
        {
			turnStatus.ChangeStatus (MultiTurnState.WaitEnemyAttackEndSyncEnd);
			Toolbox.PhotonStateManager.StartEnemyAttackEnd ();
		}

		Debug.Log("敵攻撃終了:");
		GlobalStatusManager.Instance.UpdateEnemyTurns ();
	}

	/// <summary>
	/// Reached from Update once the enemy-attack end exchange completes, and after the status has
	/// moved on, so it runs once. The host gathers and sends fresh battle sync data. A client waits
	/// to receive that data.
	/// </summary>
	void FinishEnemyAttackProc()
	{
		if (Toolbox.PhotonConnector.IsServer) 
        {
			turnStatus.ChangeStatus (MultiTurnState.WaitAllClientEnemyAttackEnd);

			MultiplayBattleSyncData<MultiplayCharacterData,MultiplayItemData> data 
				= NetworkMultiPlayManager.GetInstance().GetMultiPlayBattleSyncData();
            Toolbox.PhotonStateManager.StartBattleSync(data, true);

		} 
        else 
        {
			turnStatus.ChangeStatus (MultiTurnState.WaitEnemyAttackEndSync);
		}
	}
    
	void Annihilation()
	{
		StartCoroutine (WaitAnnihilation ());
	}

	/// <summary>
	/// Polls every 0.1 s until all players have stopped moving. It then locks the menu, settles HP,
	/// puts every player model in its lose state and starts the continue handshake. The caller has
	/// already set the wait status.
	/// </summary>
	IEnumerator WaitAnnihilation()
	{
		while (!IsPlayerAllStop()) {
			yield return new WaitForSeconds(0.1f);
		}
		
		if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable (false);
		}

		HpManager.GetInstance().SendMessage ("DecisionHp");

		List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean bean in list)
		{
			bean.Body.SendMessage("ChangeStateToLose");
		}

        // 続ける判定を受け取る
        if(Toolbox.PhotonConnector.IsServer) 
        {
            Toolbox.PhotonStateManager.StartContinueSyncBeginWait();
        }
        else 
        {            
            Toolbox.PhotonStateManager.StartSyncContinueWait();
        }
	}

	IEnumerator ShowBattleContinue()
	{
		yield return new WaitForSeconds(1);
		if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ShowBattleContinue ();
		}
	}

    /// <summary>
    /// A client waits for the host's start sync. The host first sends RangeOutSwitchStage to every
    /// player model and then waits for the start sync itself. In both cases the waiting dialog
    /// opens, and Update closes it when the sync arrives.
    /// </summary>
    void InitProc()
    {
        BattleAudioManager.Stop(BattleAudioManager.BattleSE.Walk);

        Container.StageController.SendMessage("BarricadeIn");
        
        if (Toolbox.PhotonConnector.IsClient)
        {
            Toolbox.PhotonStateManager.StartSyncBeginWait();
            turnStatus.ChangeStatus(MultiTurnState.WaitEndStartClient);
        }
        else
        {
            List<CharacterModelBean> character = UserModelManager.GetInstance().GetPlayerModelList();
            foreach (CharacterModelBean child in character)
            {
                child.Body.SendMessage("RangeOutSwitchStage");
            }

            Toolbox.PhotonStateManager.StartBattleSyncBeginWait();
            turnStatus.ChangeStatus(MultiTurnState.WaitEndStartHost);
        }

        if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ShowWaitOtherMessageBox();
		}

        if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable (true);
		}
    }

    /// <summary>
    /// The battle intro runs the same way on host and client. Enemy positions are updated, the
    /// BattleStart logo shows, and after 1.5 s the enemy HUD is set up but kept hidden.
    /// StartSyncPositionData then plays the turn cut-in.
    /// </summary>
    IEnumerator SyncStartPositionData()
    {
        MonsterModelManager.GetInstance().UpdateAllEnemyPosition();
   
        if (ScreenBattle.Instance) {
			ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleStart, 0);
		}
		BattleAudioManager.Play(BattleAudioManager.BattleSE.LogoCutIn);
        yield return new WaitForSeconds(1.5f);
  
        EnemyHpGaugeManager.GetInstance().InitHpGauge();
		EnemyDamageTextManager.GetInstance().InitDamageText();
		EnemyTurnTextManager.GetInstance().InitTurnText();
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(false);

		StartCoroutine(StartSyncPositionData());
    }

    /// <summary>
    /// After the 1.2 s cut-in, the HUD and player numbers are shown. The status becomes
    /// SyncTouchData before ActivePlayer runs, so remote input is mirrored from the first turn.
    /// </summary>
    IEnumerator StartSyncPositionData()
    {
        NetworkMultiPlayManager.GetInstance().ShowAttackTurnCutin();
		yield return new WaitForSeconds (1.2f);
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(true);

		turnStatus.ChangeStatus(MultiTurnState.SyncTouchData);
        ActivePlayer();
    }

    /// <summary>
    /// Settles this turn's damage and returns to the main camera. If the turn hit a damage wall, HP
    /// is settled once and the wall flag is cleared. It then runs the staged checks: boss anger,
    /// boss escape and annihilation. The first check that fires sets a wait status and returns.
    /// </summary>
    void DoTurnWait()
    {
		EnemyHpGaugeManager.GetInstance().DecisionDamage();

		if (StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage()) 
        {
			EnemyHpGaugeManager.GetInstance().DecisionBossDamage();
		}

		EnemyHpGaugeManager.GetInstance().ClearDamageInfo();
		EnemyDamageTextManager.GetInstance().HideDamageText();
		ComboManager.GetInstance().Init();        
		CameraManager.GetInstance().SwitchCamera(CameraType.Main);

        if (DamageWallManager.GetInstance().GetHitDamageWallFlag())
        {
            DamageWallManager.GetInstance().SetHitDamageWallFlag(false);
            HpManager.GetInstance().SendMessage("DecisionHp");           
        }

        // The anger check applies only when a boss is present on the last stage. The stage moves
        // to CheckBossEscape before the check, so this check is skipped on the next pass whether
        // or not it fires.
        if (nextTurnWaitStatus <= (int)TurnWaitStatus.CheckBossAnger &&
           (MonsterModelManager.GetInstance().HasBossCharacter() && StageManager.GetInstance().IsLastStage())) 
        {
            nextTurnWaitStatus = (int)TurnWaitStatus.CheckBossEscape;
            List<EnemyModelBean> bossList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
                
            if (bossList.Count > 0)
            {
                EnemyModelBean boss = bossList[0];
                NetworkMultiMonsterController controllerGotRun = MonsterDataManager.GetInstance().GetNtMultiControllerDictionary()[boss.Body.name];

                //ボスが逃走してない
                if (controllerGotRun.GetMyState() != MultiMonsterState.CommitDead && controllerGotRun.GetMyState() != MultiMonsterState.Dead && controllerGotRun.GetMyState() != MultiMonsterState.WaitDead && controllerGotRun.GetMyState() != MultiMonsterState.NoOperation)
                {
                    BossData bossdata = (BossData)boss.MonsterData;
                    // Anger fires once, when HP reaches half of the maximum. With a MaxHp of 1000,
                    // an HP of 500 triggers it and 501 does not. The Anger flag set below blocks a
                    // second trigger.
                    if (boss.MonsterData.CurrentHp <= boss.MonsterData.MaxHp / 2 && !bossdata.Anger)
                    {
                        turnStatus.ChangeStatus(MultiTurnState.WaitBossAnger);
                        boss.Body.SendMessage("SetColorAnger");

                        Toolbox.AudioManager.StopMusic(0f);
                        
                        //ボス怒りBGMに切り替えて
                        Toolbox.AudioManager.PlayMusic("Bgm05");

                        bossdata.Anger = true;
                        boss.Body.SendMessage("ChangeStateToAngerReady");
                        BattleAudioManager.Play(BattleAudioManager.BattleSE.BossAnger);

                        // Returning leaves the status at WaitBossAnger. The checks resume at the
                        // escape stage when the status next returns to TurnWait.
                        return;
                    }
                }
            }
        }
        
        // The escape check applies only when a boss is present on a stage that is not the last
        // one. Both WaitBossRun branches start WaitBossDeadReadyToDeadWait, which sends
        // BossRunAway once the boss reaches WaitDead.
        if (nextTurnWaitStatus <= (int)TurnWaitStatus.CheckBossEscape &&
           (MonsterModelManager.GetInstance().HasBossCharacter() && !StageManager.GetInstance().IsLastStage()))
        {
            nextTurnWaitStatus = (int)TurnWaitStatus.CheckAnnihilation;
            List<EnemyModelBean> bossList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
            if (bossList.Count > 0) 
            {
                EnemyModelBean boss = bossList[0];
                NetworkMultiMonsterController bossController 
                = MonsterDataManager.GetInstance().GetNtMultiControllerDictionary() [boss.Body.name];

                //ボス逃走時
                if (bossController.GetMyState() == MultiMonsterState.CommitDead) 
                {
                    turnStatus.ChangeStatus (MultiTurnState.WaitBossRun);
                    StartCoroutine (this.WaitBossDeadReadyToDeadWait (boss));
                    return;
                }
                else if (bossController.GetMyState () == 8) 
                {
                    BattleAudioManager.Play (BattleAudioManager.BattleSE.BossEscape);
                    boss.Body.SendMessage ("BossRunAway");
                    return;
                }
                else if (boss.MonsterData.ForceDead && bossController.GetMyState() == MultiMonsterState.Dead) 
                {
                    turnStatus.ChangeStatus (MultiTurnState.WaitBossRun);
                    StartCoroutine (this.WaitBossDeadReadyToDeadWait (boss));
                    return;
                }
            }
        }
        
        // The stage jumps to End, so once the continue flow returns to TurnWait, the turn
        // finishes. The host waits for its clients; a client waits for the host's continue data.
        if (nextTurnWaitStatus <= (int)TurnWaitStatus.CheckAnnihilation && HpManager.GetInstance().IsDead()) 
        {
            nextTurnWaitStatus = (int)TurnWaitStatus.End;

            if(Toolbox.PhotonConnector.IsServer) 
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitClientCanRecieveContinue);
            }
            else 
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitRecieveHostContinueData);
            }
            
            ContinueManager.GetInstance().SetCause(ContinueManager.AnnihilationCause.DamageWall);
            Annihilation();
            return;
        }
        
        // No check fired. Update takes the End branch on the next frame.
        nextTurnWaitStatus = (int)TurnWaitStatus.End;
        turnStatus.ChangeStatus(MultiTurnState.TurnWait);      
    }

    IEnumerator WaitBossDeadReadyToDeadWait(EnemyModelBean boss) 
    {
        // The loop polls every frame until the boss controller reaches WaitDead.
        while (MonsterDataManager.GetInstance().GetNtMultiControllerDictionary()[boss.Body.name].GetMyState() != MultiMonsterState.WaitDead) 
        {
            yield return 0;
        }

        // The status stays WaitBossRun here. FinishBossRunEffect is what returns it to TurnWait.
        BattleAudioManager.Play(BattleAudioManager.BattleSE.BossEscape);
        boss.Body.SendMessage("BossRunAway");
    }

	/// <summary>
	/// Every peer readies the attacker, but only the peer that owns the attacker starts the
	/// countdown. Touch input and card taps are unlocked only when ScreenBattle exists and no menu
	/// dialog is open.
	/// </summary>
	void ActivePlayer()
	{
        NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ReadyForAttack");

        if (Toolbox.PhotonStateManager.IsPlayerMe) 
        {
            NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("StartCountDown");
        }

		Container.MenchiController.EnableMenchiStart();

		if (ScreenBattle.Instance != null && !ScreenBattle.Instance.IsShowMenuDialog())
		{
			Container.TouchController.SendMessage ("EnableTouch");  	
			ScreenBattle.Instance.SetCardIconTapLockFlag(false);
		}		
	}

	void ChangeStateToWaitPlayerStop()
	{
		turnStatus.ChangeStatus(MultiTurnState.WaitPlayerStop);
	}

	/// <summary>
	/// Delays TurnProc by sec seconds: 0.5 s on a normal turn and 5.0 s after an additional attack.
	/// </summary>
	IEnumerator WaitTurnAction(float sec)
	{
		yield return new WaitForSeconds(sec);
		TurnProc ();
	}

	/// <summary>
	/// Every enemy takes the coefficient divided by 100, times the attacker's Attack, truncated to
	/// an int. With a coefficient of 50 and an Attack of 1234 that is 617; with 30 and 1001 it is
	/// 300.3, which becomes 300.
	/// </summary>
	IEnumerator WaitAdditionalAttack(float wait)
	{
		yield return new WaitForSeconds (wait);

		ScreenBattle.Instance.HideHammerEff ();

		var elist = MonsterModelManager.GetInstance().GetEnemyBeanList();
		// The attack value is taken from NetworkMultiTurnManager.
		int atk = NetworkMultiTurnManager.GetInstance ().GetAttackPlayerData ().Attack;
		foreach (var enemy in elist) 
		{
			EnemyModelBean bean = MonsterModelManager.GetInstance().GetEnemyModelBean(enemy.ModelName);
			bean.Body.SendMessage("Damage", (int)(GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AdditionalAttack) / 100f * atk));
			Debug.Log(enemy.ModelName + ":" +  (int)(GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AdditionalAttack) / 100f * atk));
		}
	}

	IEnumerator WaitAdditionalAttackEnd(float wait)
	{
		yield return new WaitForSeconds (wait);

		turnStatus.ChangeStatus(MultiTurnState.WaitAdditionalAtack);
	}

	//停止後
	void TurnProc()
	{
		//敵全滅
		if (!NetworkMultiTurnManager.GetInstance ().IsEnemyAlive ()) {
            NetworkMultiPlayManager.GetInstance().ClearDeadEnemy();
            NetworkMultiPlayManager.GetInstance().ClearBrokenShield();
			ReadyForSwitchMap ();
		}
        //敵ターン
        else if (NetworkMultiTurnManager.GetInstance().IsEnemyTurn())
        {
            if (Toolbox.PhotonConnector.IsServer)
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitAllClientEnemyAttackStartEnd);
                Toolbox.PhotonStateManager.StartEnemyAttackWait();
            }
            else
            {
                turnStatus.ChangeStatus(MultiTurnState.WaitEnemyAttackStartSyncEnd);
                Toolbox.PhotonStateManager.StartEnemyAttack();
            }
        }
        else
        {
            turnStatus.ChangeStatus(MultiTurnState.Turn);
        }
	}

	/// <summary>
	/// On the last stage the battle moves to the final reward. On any other stage the status
	/// changes only if the party is still alive; if it is dead, the status is left as it is.
	/// </summary>
	void ReadyForSwitchMap()
	{
		if (StageManager.GetInstance ().IsLastStage ()) {
			turnStatus.ChangeStatus (MultiTurnState.WaitReward);
		}
		else if (!HpManager.GetInstance().IsDead()){
			turnStatus.ChangeStatus(MultiTurnState.WaitRewardNextReady);
		}
	}

	/// <summary>
	/// After the rewards finish, the bond combos, items and damage walls are reset. The area then
	/// advances and StageController receives DebugMove.
	/// </summary>
	IEnumerator WaitRewardEndForNextStage(float sec)
	{
		while (!Toolbox.ItemRewardManager.IsRewardEnd ()) {
			yield return new WaitForSeconds (sec);
		}

		UserModelManager.GetInstance().ResetBondsCombo();
		ItemManager.GetInstance ().Clear ();
        DamageWallManager.GetInstance().ClearDamageWall();
        StageManager.GetInstance ().MoveNextArea();
        Container.StageController.SendMessage("DebugMove");        
		
	}
	
	void WaitAllCharacterStop(GameObject go)
	{
        StartCoroutine(StartWaitAllCharacterStop(go));
	}
	
	/// <summary>
	/// Each yield return StartCoroutine waits for that coroutine to finish, so the damage counts
	/// finish first, then the dying enemies, then the player movement. After that, a client sends
	/// its stop data and waits for the host's sync. The host waits for the stop reports of all
	/// players.
	/// </summary>
	IEnumerator StartWaitAllCharacterStop(GameObject go)
	{
        // 敵のダメージカウント数を送信
        yield return StartCoroutine(WaitEnemyDamageCount());
		yield return StartCoroutine(WaitEnemyDead());
		yield return StartCoroutine(WaitAllPlayerStop());

        if (Toolbox.PhotonConnector.IsClient)
        {
            // 変更点のチェック
            MultiplayBattleStopData data = NetworkMultiPlayManager.GetInstance().GetMultiPlayBattleStopData();
            Toolbox.PhotonStateManager.StartBattleStop(data);
            turnStatus.ChangeStatus(MultiTurnState.WaitRecieveSyncDdata);
        }
        else
        {
            Toolbox.PhotonStateManager.StartBattleStopWait();
            StartCoroutine(WaitHostTurnProc());
        }
	}

    /// <summary>
    /// Polls every 0.1 s.
    /// </summary>
    IEnumerator WaitAllPlayerStop()
    {
        while(!IsPlayerAllStop()) 
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }

	/// <summary>
	/// The first pass does not yield, so when every damage count has already finished, the
	/// coroutine wastes no frame in this loop. After that, it rescans once per frame. If
	/// ScreenBattle.Instance is null, every count is taken as finished.
	/// </summary>
	IEnumerator WaitEnemyDamageCount()
	{
		List<EnemyBean> elist = MonsterModelManager.GetInstance ().GetEnemyBeanList ();
		bool flag = true;
		foreach (EnemyBean eb in elist) {
			//敵のHP取得
			EnemyModelBean enemyBean = MonsterModelManager.GetInstance()
				.GetEnemyModelBean (eb.ModelName);

			//シールドの場合、weight値がマイナスであるため、判定をスルーさせる
			if(enemyBean.MonsterData is ShieldData) {
				continue;
			}
			
			int number = EnemyDamageTextManager.GetInstance().GetPrefabNumber(eb.ModelName);

			if(ScreenBattle.Instance != null &&
			   !ScreenBattle.Instance.IsFinishedEnemyDamageCount(number)) {
				flag = false;
			}
		}
		
		while (!flag) {
			yield return 0;
			// The enemy list is fetched again on each pass, so enemies removed in the meantime no
			// longer hold up the wait.
			elist = MonsterModelManager.GetInstance ().GetEnemyBeanList ();
			flag = true;
			foreach (EnemyBean eb in elist) {
				//敵のHP取得
				EnemyModelBean enemyBean = MonsterModelManager.GetInstance()
					.GetEnemyModelBean (eb.ModelName);
				
				//シールドの場合、weight値がマイナスであるため、判定をスルーさせる
				if(enemyBean.MonsterData is ShieldData) {
					continue;
				}
				int number = EnemyDamageTextManager.GetInstance().GetPrefabNumber(eb.ModelName);
				
				if(ScreenBattle.Instance != null &&
				   !ScreenBattle.Instance.IsFinishedEnemyDamageCount(number)) {
					flag = false;
				}
			}
		}
		yield return null;
	}

	IEnumerator WaitEnemyDead()
	{
		bool isDeadOrRunAway = false;
		while (isDeadOrRunAway == false) 
		{
			yield return 0;
			var controllerDic = MonsterDataManager.GetInstance().GetNtMultiControllerDictionary();
			isDeadOrRunAway = true;
			foreach (var kvp in controllerDic) 
			{
				var controller = kvp.Value;
				// The loop keeps yielding while any monster controller is in CommitDead or Dead. It
				// always yields at least one frame before the first check.
				if (controller.GetMyState() == MultiMonsterState.CommitDead || controller.GetMyState() == MultiMonsterState.Dead) 
				{
					isDeadOrRunAway = false;
				}
			}
		}
		yield return null;
	}

    
    // ホストが戦闘後（ターン終了後〜次のターン開始前）の処理
    IEnumerator WaitHostTurnProc() 
    {
        turnStatus.ChangeStatus(MultiTurnState.WaitDisconnectProc);
        yield return 0;

        // 同期を送りうる処理終了を止める
        while (!Toolbox.PhotonStateManager.IsAllMoveStop())
        {
            yield return new WaitForSeconds(0.2f);
        }

        // The status changes before the data is sent, so Update is already waiting for the
        // clients' acknowledgement. SpawnItem runs before the sync data is gathered, so any item
        // it spawns can be part of what is sent.
        turnStatus.ChangeStatus(MultiTurnState.WaitAllClientSyncData);

        if (!turnSkipTimeOut)
        {
            SpawnItem();
        }

        MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> battleData = NetworkMultiPlayManager.GetInstance().GetMultiPlayBattleSyncData();
        Toolbox.PhotonStateManager.StartBattleSync(battleData, true);
    }

    bool IsPlayerAllStop()
	{
		Dictionary<string, NetworkMultiPlayerController> dic = UserDataManager.GetInstance().GetNtMultiControllerDictionary();
		foreach (KeyValuePair<string, NetworkMultiPlayerController> kvp in dic) {
			var controller = kvp.Value;
			// Logs the model name, state and speed of every player at each check.
			logger.Log("  >> モデル名:"+UserModelManager.GetInstance().GetCharacterModelBean(kvp.Key).Body.name +" 状態:"+ controller.GetMyState() + " 速度:" + controller.GetMySpeed());
			// A player counts as stopped if either the state is WaitTurn or the speed is zero. Only
			// a controller that fails both tests holds up the wait. An empty dictionary returns
			// true at once.
			if(controller.GetMyState() != MultiPlayerState.WaitTurn && controller.GetMySpeed() != 0) 
			{
				return false;
			}
		}
		return true;
	}

	void FinishBossRun()
	{
		BattleAudioManager.Stop (BattleAudioManager.BattleSE.BossEscape);
		StartCoroutine (FinishBossRunEffect());
	}

	/// <summary>
	/// If enemies remain, the HUD is hidden while the BattleOitsume prefab plays and shown again
	/// after 0.6 + 0.6 s. If none remain, the HUD is left alone and the wait is only 0.6 s. The
	/// return to TurnWait makes DoTurnWait resume its staged checks.
	/// </summary>
	IEnumerator FinishBossRunEffect()
	{
		if(NetworkMultiTurnManager.GetInstance().IsEnemyAlive()) 
		{
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
			yield return 0;
		}
		
		if(ScreenBattle.Instance) {
			ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleOitsume, 0);
		}
		yield return new WaitForSeconds (0.6f);
		
		if(NetworkMultiTurnManager.GetInstance().IsEnemyAlive()) 
		{
			yield return new WaitForSeconds (0.6f);
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
			yield return 0;
		}

		turnStatus.ChangeStatus(MultiTurnState.TurnWait);
	}

	void ChangeStateToWaitMenchi()
	{
		turnStatus.ChangeStatus (MultiTurnState.WaitMenchi);
	}

	void ChangeSateToIdle()
	{
		turnStatus.ChangeStatus (MultiTurnState.Idle);
	}


	void ChangeStateToTurnWait()
	{
		turnStatus.ChangeStatus (MultiTurnState.TurnWait);
	}

	void ChangeStateToTurn()
	{
		turnStatus.ChangeStatus (MultiTurnState.Turn);
	}

	/// <summary>
	/// Update has no case for the two Tanka states, so Update does nothing while the status is in
	/// either of them.
	/// </summary>
	void ChangeStateToWaitTankaFailedProc()
	{
		turnStatus.ChangeStatus (MultiTurnState.WaitTankaFailedProc);
	}

	void ChangeStateToWaitTankaSuccessProc()
	{
		turnStatus.ChangeStatus (MultiTurnState.WaitTankaSuccessProc);
	}

	void ChangeStateToWaitMenchiTarget()
	{
		turnStatus.ChangeStatus (MultiTurnState.WaitMenchiTarget);
	}

    /// <summary>
    /// Lets other components read or override the timeout flag that the Turn case and
    /// WaitHostTurnProc consult.
    /// </summary>
    public bool IsTurnSkipTimeOut()
    {
        return turnSkipTimeOut;
    }

    public void SetTurnSkipTimeOut(bool skip)
    {
        turnSkipTimeOut = skip;
    }

    public MultiTurnState GetCurrentStatus()
    {
        return turnStatus.GetCurrentStatus();
    }
}
