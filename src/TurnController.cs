/*
 * Runs a battle's turn flow as a state machine stored in one TurnStatus object. Update reads the
 * current TurnState every frame but acts only in Begin, TurnWait, Turn, EnemyAttack, WaitReward,
 * WaitRewardNextReady and WaitAdditionalAtack; the other states are pauses that coroutines,
 * tutorial callbacks or outside messages end by calling ChangeStatus. A player's turn ends through
 * SpendPlayerTurn, which waits for enemy damage counts, death effects and player movement, then
 * DoTurnWait settles damage and TurnProc picks boss anger, boss escape, wipe-out or TurnWait. From
 * TurnWait, Wait calls DoTurnAction, which picks the reward flow, an enemy attack or the Turn
 * state that spends the turn and activates the next player. Methods with no caller in this class
 * can be invoked by name through Unity's SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Mirabex.Data;
public class TurnController : MonoBehaviour {

	/// <summary>
	/// The single owner of the current TurnState. A change made inside a coroutine or callback is
	/// acted on by Update on the next frame.
	/// </summary>
	private TurnStatus turnStatus = null;

	/// <summary>
	/// Set by DoTurn and read only by the next Turn case, which then skips SpendEnemyTurn and may
	/// save interruption data. That case resets it, so only one pass is affected.
	/// </summary>
	private bool isMoveStage = false;

	private Logger logger = null;

	void Start()
	{
		turnStatus = new TurnStatus();
		logger = new Logger("TurnController");
		// Publishes this instance through Container.TurnController.
		Container.TurnController = this;
	}

	/// <summary>
	/// Has no caller in this class and only forwards to InitProc.
	/// </summary>
	void FinishStartRun()
	{
		InitProc();
	}

	/// <summary>
	/// 開始実行処理
	/// </summary>
	void InitProc()
	{
        BattleAudioManager.Stop(BattleAudioManager.BattleSE.Walk);
		// The rest of the start sequence needs timed waits, so it runs as a coroutine.
		StartCoroutine(ContinueInitProc());
	}

	IEnumerator ContinueInitProc()
	{
        // Idle keeps Update from acting during the 1.5 s intro. Control goes on only through
        // ActiveTurnPlayer below.
        turnStatus.ChangeStatus(TurnState.Idle);

        //ステージフェンスをイン
        EnemyHpGaugeManager.GetInstance().InitHpGauge();
        EnemyDamageTextManager.GetInstance().InitDamageText();
        EnemyTurnTextManager.GetInstance().InitTurnText();
        Container.StageController.SendMessage("BarricadeIn");
        if (ScreenBattle.Instance)
        {
            ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleStart, 0);
        }
        BattleAudioManager.Play(BattleAudioManager.BattleSE.LogoCutIn);

        //画面内に入る様に敵のポジションを修正
        MonsterModelManager.GetInstance().UpdateAllEnemyPosition();

        //イン終了後にポジションが戻るもの対処
        foreach (CharacterModelBean bean in UserModelManager.GetInstance().GetPlayerModelList())
        {
            bean.Body.SendMessage("AvoidShield");
        }
        // ステージフェンスインの演出時間
        yield return new WaitForSeconds(1.5f);

        if (ScreenBattle.Instance)
        {
            //メインメニューボタン押下許可
            ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(true);
        }
        // In a tutorial quest the first turn starts only from the callback of story 990. Otherwise
        // it starts at once.
        if (TutorialManager.GetInstance().IsTutorialQuest())
        {
            TutorialManager.GetInstance().ShowTutorialStory(990, () =>
            {
                ActiveTurnPlayer();
            });
        }
        else 
        {
            ActiveTurnPlayer();
        }
        // Cleared once the branch returns, whether or not the tutorial callback has run yet.
        RunningManager.GetInstance().Story = false;
	}

	/// <summary>
	/// ターン管理
	/// </summary>
	void Update()
	{
		TurnState currentStatus = turnStatus.GetCurrentStatus();
		switch(currentStatus)
		{
		case TurnState.Begin:

			// The state is changed first so the camera and warp setup below runs on a single
			// frame, not on every frame.
			turnStatus.ChangeStatus(TurnState.WaitStart);
			CameraManager.GetInstance().Init();
			if(InterruptionManager.GetInstance().IsInterrupted())
			{
				CameraManager.GetInstance().SetInterruptionStartCamera();
			}
			else
			{
				CameraManager.GetInstance().SetStartCamera();
			}
			// Casting the tick count to int keeps only its low 32 bits, so the seed can be
			// negative.
			WarpController.Instance.Init((int)(DateTime.Now.Ticks) );
			break;

		case TurnState.WaitStart:
			break;

		case TurnState.Idle:
			break;

		case TurnState.TurnWait:
			// With AdditionalAttack active, three coroutines share one timeline: damage at 1.5 s,
			// state WaitAdditionalAtack at 3 s, and DoTurnAction at 5 s. Without it, DoTurnAction
			// runs after 0.5 s. Both branches leave TurnWait first, so the coroutines start only
			// once.
			if (GlobalStatusManager.Instance.Contains(GlobalStatusType.AdditionalAttack))
			{
				turnStatus.ChangeStatus(TurnState.AdditionalAtack);
				StartCoroutine(WaitAdditionalAttack(1.5f));
				StartCoroutine(WaitAdditionalAttackEnd(3f));
				StartCoroutine(Wait(5.0f));
				ScreenBattle.Instance.ShowHammerEff();
			}
			else
			{
				turnStatus.ChangeStatus(TurnState.TurnReady);
				StartCoroutine(Wait(0.5f));
			}
			break;

		case TurnState.WaitPlayerStop:
			break;

		case TurnState.TurnReady:
			break;

		case TurnState.Turn:
			logger.Log("次のプレイヤーへの切り替え開始");
			Debug.Log("次のプレイヤーへの切り替え開始");
            Container.MenchiController.setEnableKoukouSpecialAttack(false);
			turnStatus.ChangeStatus(TurnState.Idle);
			ItemManager.GetInstance().GrowUpItem();

			//---------------アイテム----------------
			int spanStage = StageManager.GetInstance().GetCurrentAreaBean().ItemSpawnSpan;
			int spawnRateStage = StageManager.GetInstance().GetCurrentAreaBean().ItemSpawnRate;
			// Draws for an item spawn using the current turn number and the area's spawn span and
			// rate.
			if(ItemManager.GetInstance().IsHitSpawnItem(TurnManager.GetInstance().GetCurrentTurn(), spanStage, spawnRateStage))
			{
				logger.Log("アイテム抽選ヒット");
				bool isItemSpawn = ItemManager.GetInstance().SpawnItem();
				if(isItemSpawn)
				{
					BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemSpawn);
				}

				// アイテム出現時：チュートリアルストーリー表示
				if(TutorialManager.GetInstance().IsTutorialQuest()
					&& !TutorialManager.GetInstance().StepItem
					&& isItemSpawn)
				{
					TutorialManager.GetInstance().StepItem = true;
					turnStatus.ChangeStatus(TurnState.WaitTutorial);

					TutorialManager.GetInstance().ShowTutorialStory(992, () => {
						turnStatus.ChangeStatus(TurnState.Idle);
							
						//ターン消費(was次のプレイヤーへの切り替え)
						TurnManager.GetInstance().SpendTurn();
						TurnManager.GetInstance().SpendEnemyTurn();

						//スピードクリアターンのテキスト更新
						if(StageManager.GetInstance().IsBossStage())
						{
							if(ScreenBattle.Instance)
							{
								ScreenBattle.Instance.SetMainMenuSpeedClearText(TurnManager.GetInstance().GetBossTurnNum());
							}
						}

						//敵ターンの表示更新
						EnemyTurnTextManager.GetInstance().ShowEnemyTurnText();

						//特技ターンを増加させる
						TurnManager.GetInstance().AddSpecialTurn();
						TurnManager.GetInstance().ShowSpecialTurn();
						TurnManager.GetInstance().LightAttackPlayerIcon(false);
						TurnManager.GetInstance().ShowKiaiGauge(false);

						//画面内に入る様に敵のポジションを修正(スタート演出により所定の場所から離れる為)
						MonsterModelManager.GetInstance().UpdateAllEnemyPosition();

						//次のプレイヤーへの切り替え
						ActiveTurnPlayer();
					});

					// Leaves Update. The story callback finishes this turn.
					break;
				}
			}

			//---------------アイテム----------------

			//敵のターンを終了した時、更にTurnが進むケースがある為、直前の値を取っておく
			bool isBeforeEnemyTurn = TurnManager.GetInstance().IsEnemyTurn();
			//ターン消費(was次のプレイヤーへの切り替え)
			TurnManager.GetInstance().SpendTurn();
			// After a stage move only the player turn is spent, so the enemy turn counter does not
			// advance.
			if(isMoveStage == false)
			{
				TurnManager.GetInstance().SpendEnemyTurn();
			}
			//特技ターンを増加させる
			TurnManager.GetInstance().AddSpecialTurn();
			TurnManager.GetInstance().ShowSpecialTurn();

			TurnManager.GetInstance().LightAttackPlayerIcon(false);
			TurnManager.GetInstance().ShowKiaiGauge(false);

			// Interruption data is saved only after a stage move, and only outside tutorial and
			// raid event quests.
			if(!TutorialManager.GetInstance().IsTutorialQuest() && isMoveStage && !Mirabex.Data.SelectQuestInfo.IsRaidEventQuest)
			{
				//中断情報を保存
				InterruptionManager.GetInstance().SaveLocalData();
			}

			//移動後のターンコントローラ通過時に、isMoveStageがtrueによる中断情報の更新が行われるのを防止する
			isMoveStage = false;

			logger.Log("ターン消費完了 >>次のプレイヤー名:" + TurnManager.GetInstance().GetAttackPlayerName());

			//スピードクリアターンのテキスト更新
			if(StageManager.GetInstance().IsBossStage())
			{
				if(ScreenBattle.Instance)
				{
					ScreenBattle.Instance.SetMainMenuSpeedClearText(TurnManager.GetInstance().GetBossTurnNum());
				}
			}

			//敵ターンの表示更新
			EnemyTurnTextManager.GetInstance().ShowEnemyTurnText();
			// ボス(及び中ボス)のシールドの演出開始
			if (StageManager.GetInstance().IsBossStage())
			{
				// Only the first boss in the list gets the shield, and only when the turn just
				// spent was the enemy's. An empty list shows nothing.
				var bossEnemyBeanList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
				if(bossEnemyBeanList.Count > 0)
				{
					if (isBeforeEnemyTurn)
					{
						ShieldManager.GetInstance().ShowShield(new Vector3d( bossEnemyBeanList[0].Body.transform.position ));
					}
				}
			}
			if (StageManager.GetInstance().IsMiddleBossStage())
			{
				var bossEnemyBeanList = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList();
				if (bossEnemyBeanList.Count > 0)
				{
					if (isBeforeEnemyTurn)
					{
						ShieldManager.GetInstance().ShowShield(new Vector3d(bossEnemyBeanList[0].Body.transform.position));
					}
				}
			}
			//画面内に入る様に敵のポジションを修正
			MonsterModelManager.GetInstance().UpdateAllEnemyPosition();

			//次のプレイヤーへの切り替え
			ActiveTurnPlayer();
			break;

		case TurnState.EnemyAttack:
			logger.Log("敵の攻撃開始");
			Debug.Log("敵の攻撃開始");

			if(StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage())
			{
				//ボスのみ、シールドは、敵攻撃開始と同時に消す ※ "敵攻撃開始演出終了"より少し早いみたい※（今の所）
				ShieldManager.GetInstance().HideShield();
			}

			BattleAudioManager.Play(BattleAudioManager.BattleSE.EnemyAttack);

			//敵ターンの表示更新
			EnemyTurnTextManager.GetInstance().ShowEnemyTurnText(-1);

			// The state changes before the attack starts so this case runs once. In this class,
			// FinishEnemyAttack is what moves on from WaitEnemyAttack, by setting Turn.
			turnStatus.ChangeStatus(TurnState.WaitEnemyAttack);

			//敵攻撃
			Container.EnemyAttackController.SendMessage("StartEnemyAttack");
			break;

		case TurnState.WaitEnemyAttack:
			break;

		case TurnState.WaitMenchi:
			break;

		case TurnState.WaitMoveStage:
			break;

		case TurnState.WaitBossRun:
			break;

		case TurnState.WaitEnd:
			break;

		case TurnState.WaitReward:
			// Moves to WaitEnd before starting the coroutine so it starts only once. The 0.1 s
			// value is that coroutine's polling interval.
			turnStatus.ChangeStatus(TurnState.WaitEnd);
			StartCoroutine(WaitRewardEnd(0.1f));
			break;

		case TurnState.WaitBossAnger:
			break;

		case TurnState.WaitRewardNextReady:
			// Same one-shot pattern as WaitReward, leading into the next-stage flow.
			turnStatus.ChangeStatus(TurnState.WaitRewardNext);
			StartCoroutine(WaitRewardForNextStage(0.1f));
			break;

		case TurnState.WaitRewardNext:
			break;

		case TurnState.WaitTutorial:
			break;

		case TurnState.AdditionalAtack:
			break;

		case TurnState.WaitAdditionalAtack:
			// ダメージの確定
			EnemyHpGaugeManager.GetInstance().DecisionDamage();
			if (StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage())
			{
				EnemyHpGaugeManager.GetInstance().DecisionBossDamage();
			}
			EnemyHpGaugeManager.GetInstance().ClearDamageInfo();
			EnemyDamageTextManager.GetInstance().HideDamageText();
			ComboManager.GetInstance().Init();
		break;
		}
	}
	/// <summary>
	/// Polls every sec seconds (0.1 from Update). A tutorial quest first waits until DestoryBoss is
	/// set. Every quest then waits until the reward effect reports that it has ended, removes the
	/// enemy UI and hands off to ContinueWaitRewardEnd.
	/// </summary>
	IEnumerator WaitRewardEnd(float sec)
	{
		// チュートリアルの場合、ボスモデルが削除されるまで何もしない
		if(TutorialManager.GetInstance().IsTutorialQuest())
		{
			while (true)
			{
				yield return new WaitForSeconds(sec);
				if(TutorialManager.GetInstance().DestoryBoss)
				{
					break;
				}
			}
		}

		//報酬の演出が表示完了するまで待つ
		while(Toolbox.ItemRewardManager.IsRewardEnd() == false)
		{
			yield return new WaitForSeconds(sec);
		}

		if(ScreenBattle.Instance)
		{
			ScreenBattle.Instance.DestroyEnemyUIObject();
		}
		StartCoroutine(ContinueWaitRewardEnd());
	}

	IEnumerator ContinueWaitRewardEnd()
	{
		//演出の最終コマが表示されるまで停止
		yield return new WaitForSeconds(1.5f);

		// After a 1.5 s pause, fades the music over 0.5 s, plays the clear sound and locks the
		// main menu. It then frees the reward resources, points the win camera at the attacking
		// player and starts ShowBattleWin.
		Toolbox.AudioManager.StopMusic(0.5f);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.StageClear);

		if(ScreenBattle.Instance)
		{
			//メインメニューボタン押下不許可
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
		}

		//報酬演出リソースをすべて解凍
		Toolbox.ItemRewardManager.Destory();

		CameraManager.GetInstance().SetWinCamera(TurnManager.GetInstance().GetAttackPlayer());
		StartCoroutine(ShowBattleWin());

		RunningManager.GetInstance().Story = false;
	}

	/// <summary>
	/// Has no caller in this class. It starts ShowBattleWin after 1.5 s.
	/// </summary>
	IEnumerator WinProc()
	{
		yield return new WaitForSeconds(1.5f);
		StartCoroutine(ShowBattleWin());
	}

	/// <summary>
	/// Hides the enemy turn text and HP gauge while the turn cut-in plays. ContinueActivePlayerProc
	/// shows them again.
	/// </summary>
	private void ActiveTurnPlayer()
	{
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		StartCoroutine(ActivePlayerProc());
	}

	IEnumerator ActivePlayerProc()
	{
		// 炎特技ターン数リセット
		FriendlyFireSkillController.ExecuteTurnReset();
        FireSkillController.ExecuteTurnReset();

        //ターン開始ステータスのターン開始処理を実行
        GlobalStatusManager.Instance.UpdateTurns();

		//次の人の攻撃開始の演出（味方キャラで表示）
		if(ScreenBattle.Instance)
		{
			ScreenBattle.Instance.ShowPlayerAttackTurnCutIn();
		}
		//ターン開始演出待ち合わせ時間
		yield return new WaitForSeconds(1.2f);

		//ダメージ床のターンを経過
		DamageWallManager.GetInstance().SpendWallTurn();

		ContinueActivePlayerProc();
	}

	/// <summary>
	/// In a tutorial quest where the special-attack step has not run yet, an attacker whose Turn
	/// has reached SpecialTurn (for example 3 of 3) triggers story 994 once. Its callback makes the
	/// player ready. Otherwise the normal path shows the UI, readies the attacker and enables the
	/// special-attack start button.
	/// </summary>
	void ContinueActivePlayerProc()
	{
		//特技演出を見せるチュートリアルの部分
		if(TutorialManager.GetInstance().IsTutorialQuest()
			&& !TutorialManager.GetInstance().StepMenchi)
		{
			BasicCharacterData data = TurnManager.GetInstance().GetAttackPlayerData();
			if(data.Turn >= data.SpecialTurn)
			{
				TutorialManager.GetInstance().StepMenchi = true;
				TutorialManager.GetInstance().StepMenchiLockPull = true;
				turnStatus.ChangeStatus(TurnState.WaitTutorial);
				TutorialManager.GetInstance().ShowTutorialStory(994, () => {

					turnStatus.ChangeStatus(TurnState.Idle);


					if(ScreenBattle.Instance)
					{
						// The gray-out call gets the attacker index plus one, while the
						// hand-cursor call below gets the raw index. For index 0 these are 1 and
						// 0.
						ScreenBattle.Instance.SetMainMenuGrayOut(TurnManager.GetInstance().GetAttackPlayerIndex() + 1);
					}

					EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
					EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);

					if(ScreenBattle.Instance)
					{
						ScreenBattle.Instance.SetMenchiButtonHandCursor(TurnManager.GetInstance().GetAttackPlayerIndex());
					}

					TurnManager.GetInstance().GetAttackPlayer().SendMessage("ReadyForAttack");

					TutorialManager.GetInstance().HoldDisableMenchi = false;
				});
				return;
			}
		}
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		TurnManager.GetInstance().GetAttackPlayer().SendMessage("ReadyForAttack");

		//メンチ開始ボタンを押せるようにする。
		Container.MenchiController.EnableMenchiStart();

		// Card-icon taps are unlocked only when no menu dialog is open.
		if(ScreenBattle.Instance && !ScreenBattle.Instance.IsShowMenuDialog())
		{
			ScreenBattle.Instance.SetCardIconTapLockFlag(false);
		}
	}

	/// <summary>
	/// Setting Turn makes the next Update spend the turn and activate the next player.
	/// </summary>
	void FinishEnemyAttack()
	{
		Debug.Log("敵攻撃終了:");
		turnStatus.ChangeStatus(TurnState.Turn);

		//ターン進行時にリセットされる敵側のステータスを更新
		GlobalStatusManager.Instance.UpdateEnemyTurns();
	}

	void DoTurn(bool isMoveStage)
	{
		// The parameter has the same name as the field, so this. is required to store it.
		this.isMoveStage = isMoveStage;
		turnStatus.ChangeStatus(TurnState.Turn);
	}

	void DoTurnFromReversal()
	{
		isMoveStage = false;
		// Goes to TurnWait rather than Turn, so the next Update first runs the additional-attack
		// check and DoTurnAction.
		turnStatus.ChangeStatus(TurnState.TurnWait);
	}

	/// <summary>
	/// Records the cause before the wipe-out sequence starts.
	/// </summary>
	void Annihilation(ContinueManager.AnnihilationCause cause)
	{
		ContinueManager.GetInstance().SetCause(cause);
		StartCoroutine(WaitAnnihilation());
	}

	/// <summary>
	/// Polls every 0.1 s until no player is moving. It then locks the main menu, settles HP and
	/// plays the lose motion on every player. After 2 s it shows the lose screen for raid quests
	/// and the continue screen for all other quests.
	/// </summary>
	IEnumerator WaitAnnihilation()
	{
		//プレイヤー側のステータスが止まっている状態になっているか
		while(!IsPlayerAllStop())
		{
			yield return new WaitForSeconds(0.1f);
		}

		//コンティニューやリトライを行ったかどうかフラグ セーブ終了時にFalseに戻す
		Toolbox.SaveLoadManager.IsContinueWindowOpend = true;
		//メインメニューボタン押下不許可
		if(ScreenBattle.Instance)
		{
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
		}
		
		//最終確認
		HpManager.GetInstance().SendMessage("DecisionHp");

		//戦闘負けモーション
		List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean bean in beanList)
		{
			bean.Body.SendMessage("ChangeStateToLose");
		}

		yield return new WaitForSeconds(2f);
		if (SelectQuestInfo.IsRaidEventQuest)
		{
			//レイドは負けてもコンティニューなしなので、リザルト画面に直接飛ばす
			if(ScreenBattle.Instance)
			{
				ScreenBattle.Instance.ShowBattleLose();
			}
		}
		else
		{
			//負けた時もCONTINUE(YES/NO/関係)画面に一度行く
			if(ScreenBattle.Instance)
			{
				ScreenBattle.Instance.ShowBattleContinue();
			}
		}
	}

	void SwitchStage()
	{
		// Skips the call when the state is already WaitMoveStage.
		if(turnStatus.GetCurrentStatus() != TurnState.WaitMoveStage)
		{
			turnStatus.ChangeStatus(TurnState.WaitMoveStage);
		}
		Debug.Log("Changing stages");
	}

	void SpendPlayerTurn()
	{
		// Runs after a player's action. Each step waits for the previous one to finish.
		StartCoroutine(SpendTurnProc());
	}

	IEnumerator SpendTurnProc()
	{
		//敵のダメージカウントが完了するまで待機
		yield return StartCoroutine(WaitEnemyDamageCount());
		//敵が断末魔を完了するまで待機
		yield return StartCoroutine(WaitEnemyDead());

		// If everyone has already stopped, DoTurnWait runs now and the state is left unchanged.
		// Otherwise WaitPlayerStop is set and CheckAllStop polls every 0.1 s.
		if(IsPlayerAllStop())
		{
			logger.Log("全員停止状態のため状態をTurnWaitへ遷移");
			DoTurnWait();
		}
		else
		{
			logger.Log("移動中キャラがいるため監視開始");
			turnStatus.ChangeStatus(TurnState.WaitPlayerStop);
			StartCoroutine(CheckAllStop(0.1f));
		}
	}

	// 全ての敵がダメージを受けている && ダメージカウントが完了している
	IEnumerator WaitEnemyDamageCount()
	{
		while(true)
		{
			yield return 0;

			var enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();
			var goNext = true;

			foreach(EnemyBean bean in enemyBeanList)
			{
				var emBean = MonsterModelManager.GetInstance().GetEnemyModelBean(bean.ModelName);
				if(emBean.MonsterData is ShieldData)
				{
					continue;
				}
				else
				{
					int no = EnemyDamageTextManager.GetInstance().GetPrefabNumber(bean.ModelName);
					if(ScreenBattle.Instance && !ScreenBattle.Instance.IsFinishedEnemyDamageCount(no))
					{
						goNext = false;
					}
				}
			}

			if(goNext)
			{
				break;
			}
		}

		yield return null;
	}

	// 全ての敵が死亡演出中 && 死亡演出に入って完了している
	IEnumerator WaitEnemyDead()
	{
		while(true)
		{
			yield return 0; 

			var monsterControllerDict = MonsterDataManager.GetInstance().GetControllerDictionary();
			var goNext = true;

			foreach(var pair in monsterControllerDict)
			{
				if(pair.Value.GetMyState() == SingleEnemyState.DeadReady || pair.Value.GetMyState() == SingleEnemyState.Dead)
				{
					goNext = false;
				}
			}

			if(goNext)
			{
				break;
			}
		}
		
		yield return null;
	}

	/// <summary>
	/// Settles pending enemy damage, clears the damage text and combo, and restores the main
	/// camera. It applies damage-wall HP and, in the tutorial, can lock the special-attack button.
	/// For raid bosses it updates the running damage total, then starts TurnProc.
	/// </summary>
	void DoTurnWait()
	{
		//ダメージの確定
		EnemyHpGaugeManager.GetInstance().DecisionDamage();
		if(StageManager.GetInstance().IsBossStage() || StageManager.GetInstance().IsMiddleBossStage())
		{
			EnemyHpGaugeManager.GetInstance().DecisionBossDamage();
		}
		EnemyHpGaugeManager.GetInstance().ClearDamageInfo();

		EnemyDamageTextManager.GetInstance().HideDamageText();
		ComboManager.GetInstance().Init();

		//カメラを戻す
		CameraManager.GetInstance().SwitchCamera(CameraType.Main);

		//ダメージ床の処理
		if(DamageWallManager.GetInstance().GetHitDamageWallFlag())
		{
			DamageWallManager.GetInstance().SetHitDamageWallFlag(false);
			HpManager.GetInstance().SendMessage("DecisionHp");
		}
		
		//特技直前だと特技が発動できなくなってしまうため、誰も攻撃できないようにして、ダメージ床、死亡演出がおいついたところでタップができるようにする

		//特技直前のキャラがいればタップを不許可にする
		if(TutorialManager.GetInstance().IsTutorialQuest() && !TutorialManager.GetInstance().StepMenchi)
		{
			//次に攻撃するキャラがいるかを取得
			 BasicCharacterData nextAttackData = TurnManager.GetInstance().GetNextAttackPlayerData();	
			
			//残りターン数が0の場合、不許可
			if(nextAttackData.SpecialTurn - (nextAttackData.Turn + 1) <= 0)
			{
				//チュートリアル用の特技不可条件を有効にする
				TutorialManager.GetInstance().HoldDisableMenchi = true;
				//入力を不許可にする。
				Container.MenchiController.DisableMenchiStart();
			}
		}

		if(SelectQuestInfo.IsRaidEventQuest && StageManager.GetInstance().IsBossStage())
		{
			var bossEnemyBeanList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
			int bossCurrentHp = 0;
			if(0 < bossEnemyBeanList.Count)
			{
				bossCurrentHp = bossEnemyBeanList[0].MonsterData.CurrentHp;
			}
			// Damage dealt is start HP minus current HP, plus HP from raid bosses already
			// defeated. For example, 1000 - 400 + 500 = 1100. With no boss left in the list,
			// current HP counts as 0, so the full start HP is counted.
			int damage_id = RaidManager.GetInstance().GetCurrentRaidBossStartHp() - bossCurrentHp;
			damage_id += RaidManager.GetInstance().GetTotalDeadRaidBossHp();
			RaidManager.GetInstance().RaidDamage = damage_id;
		}
		
		//ターン初期化処理を開始		
		StartCoroutine(TurnProc());
	}

	/// <summary>
	/// Picks at most one follow-up coroutine by name. Anger applies only on the last stage, when
	/// the boss is alive, not yet angry and at or below half HP; integer division means MaxHp 999
	/// gives a limit of 499. On other stages, once the boss leaves its Dead state and reaches
	/// DeadWait, it escapes. If nothing is picked, the state becomes TurnWait.
	/// </summary>
	IEnumerator TurnProc()
	{
		Debug.Log("[TurnController] TurnProc()");
		string coroutineName = string.Empty;
		bool isBossRun = false;

		if(MonsterModelManager.GetInstance().HasBossCharacter())
		{
			if(StageManager.GetInstance().IsLastStage())
			{
				if(MonsterModelManager.GetInstance().GetBossEnemyBeanList().Count > 0)
				{
					EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
				
					BossData data = boss.MonsterData as BossData;
					
					//ボスキャラが生存かつボスの怒り状態になる条件を満たしているかどうか
					if(boss.MonsterData.CurrentHp > 0
						&& boss.MonsterData.CurrentHp <= (boss.MonsterData.MaxHp / 2)
						&& data.Anger == false /* ボスキャラカラーを白から赤に変えた */)
					{
						coroutineName = "TurnProcBossAnger";
					}
				}
			}
			else
			{
					if(MonsterModelManager.GetInstance().GetBossEnemyBeanList().Count > 0)
					{
						EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
		
						//死亡演出終了まで待つ
						while(MonsterDataManager.GetInstance().GetControllerDictionary()[boss.Body.name].GetMyState() == SingleEnemyState.Dead)
						{
							yield return 0;
						}
		
		
						if(MonsterDataManager.GetInstance().GetControllerDictionary()[boss.Body.name].GetMyState() == SingleEnemyState.DeadWait)
						{
							isBossRun = true;
							coroutineName = "TurnProcBossRun";
						}
					}
			}
		}
		
		if(HpManager.GetInstance().IsDead())
		{
			// When the team is dead during a boss escape, the escape plays to the end first, and
			// then the wipe-out runs. The escape effect does not set TurnWait while the team is
			// dead.
			if(isBossRun)
			{	
				//逃走中なので先に逃走演出終わるまで待機
				yield return StartCoroutine(coroutineName);	
			}
		
			// A team wipe-out replaces any anger or escape chosen above.
			coroutineName = "TurnProcAnnihilation";
		}
		
		if(coroutineName.Equals(string.Empty) == false)
		{
			// Unity's string-based StartCoroutine finds the method by name, so these strings must
			// match the method names exactly. The chosen coroutine sets its own wait state.
			yield return StartCoroutine(coroutineName);
		}
		else
		{
			//これらすべてを突破した場合ターン発動
			turnStatus.ChangeStatus(TurnState.TurnWait);
		}

	}

	/// <summary>
	/// Setting Anger to true keeps TurnProc from choosing anger again. The state stays
	/// WaitBossAnger in this method.
	/// </summary>
	IEnumerator TurnProcBossAnger()
	{
		turnStatus.ChangeStatus(TurnState.WaitBossAnger);
		EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
		BossData data = boss.MonsterData as BossData;
		boss.Body.SendMessage("SetColorAnger");

		Toolbox.AudioManager.StopMusic(0);
		Toolbox.AudioManager.PlayMusic(AudioEnum.Bgm05.ToString());

		data.Anger = true;

		//怒り状態の即時実行をせず台詞表示を入れるので、ステートを怒り待機状態に飛ばす
		boss.Body.SendMessage("ChangeStateToAngerReady");

		//怒り音を鳴らす
		BattleAudioManager.Play(BattleAudioManager.BattleSE.BossAnger);

		yield return null;
	}

	/// <summary>
	/// Checks once per frame until the boss controller is gone or reports GoodBye. It then destroys
	/// the boss body and runs the finishing effect.
	/// </summary>
	IEnumerator TurnProcBossRun()
	{
		turnStatus.ChangeStatus(TurnState.WaitBossRun);
		EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];


		//逃走SE
		BattleAudioManager.Play(BattleAudioManager.BattleSE.BossEscape);

		boss.Body.SendMessage("BossRunAway");

		while(true)
		{
			yield return 0;

			//コントローラが破棄されれば逃走完了
			if(MonsterDataManager.GetInstance().GetControllerDictionary().ContainsKey(boss.Body.name) == false
				|| MonsterDataManager.GetInstance().GetControllerDictionary()[boss.Body.name].GetMyState() == StateName.GoodBye)
			{
				GameObject.Destroy(boss.Body);

				FinishBossRun();
				break;
			}
		}

		yield return null;
	}

	IEnumerator TurnProcAnnihilation()
	{
		Annihilation(ContinueManager.AnnihilationCause.DamageWall);
		yield return null;
	}

	void FinishBossRun()
	{
		//逃走SE停止
		BattleAudioManager.Stop(BattleAudioManager.BattleSE.BossEscape);
		StartCoroutine(FinishBossRunEffect());
	}

	/// <summary>
	/// Shows the escape banner. When enemies remain, their UI is hidden around it and the total
	/// wait grows from 0.6 s to 1.2 s. TurnWait is set only when the team is still alive, which
	/// leaves a wiped team to the TurnProcAnnihilation step.
	/// </summary>
	IEnumerator FinishBossRunEffect()
	{
		//倒して逃げたが残りが背後にいるとき
		if(TurnManager.GetInstance().IsEnemyAlive())
		{
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);

			yield return 0;	
		}

		//撤退おめでとうございますを掲げるエフェクト
		if(ScreenBattle.Instance)
		{
			ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleOitsume, 0);
		}

		//撤退おめでとうございますが出揃うまで待つ0.6秒
		yield return new WaitForSeconds(0.6f);

		//倒して逃げたが残りが背後にいるとき
		if(TurnManager.GetInstance().IsEnemyAlive())
		{ 	
			yield return new WaitForSeconds(0.6f);
			
			EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
			EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
		
			yield return 0;
		}

		if(HpManager.GetInstance().IsDead() == false)
		{
			turnStatus.ChangeStatus(TurnState.TurnWait);
		}
	}

	/// <summary>
	/// These setters have no caller in this class. They only switch the state.
	/// </summary>
	void ChangeStateToWaitMenchi()
	{
		turnStatus.ChangeStatus(TurnState.WaitMenchi);
	}

	void ChangeSateToIdle()
	{
		turnStatus.ChangeStatus(TurnState.Idle);
	}

	void ChangeStateToTurnWait()
	{
		turnStatus.ChangeStatus(TurnState.TurnWait);
	}

	void ChangeStateToWaitTankaFailedProc()
	{
	}

	void ChangeStateToWaitTankaSuccessProc()
	{
	}

	/// <summary>
	/// プレイヤーの全キャラが停止しているか
	/// </summary>
	bool IsPlayerAllStop()
	{
		// A character counts as moving only when it is out of WaitTurn and its speed is non-zero.
		// Either condition alone counts as stopped. An empty dictionary returns true.
		Dictionary<string, PlayerController> controllerDict = UserDataManager.GetInstance().GetControllerDictionary();
		foreach(KeyValuePair<string, PlayerController> pair in controllerDict)
		{
			PlayerController controller = pair.Value;
			// ラインスタートの行き先を逆転移動で指定していた場合、0以外の速度が設定されたまま残る為に状態を確認
			logger.Log("  >> モデル名:"+ UserModelManager.GetInstance().GetCharacterModelBean(pair.Key).Body.name + 
					   " 状態:" + controller.GetMyState() +
					   " 速度:" + controller.GetMySpeed());
			if(controller.GetMyState() != SinglePlayerState.WaitTurn
			   && controller.GetMySpeed() != 0)
			{
				return false;
			}
		}
		return true;
	}

	IEnumerator CheckAllStop(float wait)
	{
		// This loop exits when the state leaves WaitPlayerStop, or once DoTurnWait has run.
		// DoTurnWait itself does not change the state, so the loop stops after calling it once.
		// Any change here must keep that loop from firing it twice.
		while(turnStatus.GetCurrentStatus() == TurnState.WaitPlayerStop)
		{
			yield return new WaitForSeconds(wait);
			if(IsPlayerAllStop())
			{
				DoTurnWait();
				break;
			}

			logger.Log("移動中キャラの監視中");
			
			//該当キャラが移動中で止まった人がいる場合、繰り返される
		}
	}

	/// <summary>
	/// Used by TurnWait with 0.5 s, or with 5 s for an additional attack.
	/// </summary>
	IEnumerator Wait(float wait)
	{
		yield return new WaitForSeconds(wait);
		DoTurnAction();
	}

	/// <summary>
	/// Hides the hammer effect and damages every enemy by (int)(coefficient / 100 * attack). For
	/// example, coefficient 150 and attack 200 give 300; 33 and 10 give 3.3, which truncates to 3.
	/// </summary>
	IEnumerator WaitAdditionalAttack(float wait)
	{
		yield return new WaitForSeconds(wait);
		ScreenBattle.Instance.HideHammerEff();
		List<EnemyBean> elist = MonsterModelManager.GetInstance().GetEnemyBeanList();
		int atk = TurnManager.GetInstance().GetAttackPlayerData().Attack;
		foreach(EnemyBean enemy in elist)
		{
			var bean = MonsterModelManager.GetInstance().GetEnemyModelBean(enemy.ModelName);
			bean.Body.SendMessage("Damage", (int)((GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AdditionalAttack) / 100f) * atk));
			Debug.Log(enemy.ModelName + ":" + (int)((GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AdditionalAttack) / 100f) * atk));
		}
	}

	IEnumerator WaitAdditionalAttackEnd(float wait)
	{
		yield return new WaitForSeconds(wait);
		turnStatus.ChangeStatus(TurnState.WaitAdditionalAtack);
	}

	/// <summary>
	/// Hides the barricade, clears items and deactivates every player except the attacker. One
	/// frame later the attacker plays its win motion. The banner appears after 0.7 s and results
	/// are sent 3.4 s after that.
	/// </summary>
	IEnumerator ShowBattleWin()
	{
		//バリケード退場処理を呼ぶ
		Container.StageController.SendMessage("HideBarricade");

		ItemManager.GetInstance().Clear();

		List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean bean in beanList)
		{
			if(TurnManager.GetInstance().GetAttackPlayerName().Equals(bean.Body.name) == false)
			{
				bean.Body.SetActive(false);
			}
		}

		yield return 0;

		TurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToWin");

		//勝利SEと勝利画面テロップ表示までのタイムラグ(0.7秒)
		yield return new WaitForSeconds(0.7f);

		//勝利テロップ表示
		if(ScreenBattle.Instance)
		{
			ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleWin, 0);
		}
		if(TutorialManager.GetInstance().IsTutorialQuest())
		{
			UserStatus.LocalTutorialProgress = 10;
		}

		//勝利テロップ表示されている時間
		yield return new WaitForSeconds(3.4f);

		SendResult();
	}

	/// <summary>
	/// Fills QuestResultPostData with the boss turn count, the luck of the first player model and a
	/// drop from every enemy in every area. It adds any spread drops and the quest's money, reading
	/// the event or the normal quest table as the selected quest requires.
	/// </summary>
	void SendResult()
	{
		//ドロップ情報
		StageBean stageBean = DataConverter.GetInstance().GetStageInfo();

		List<AreaBean> areaBeanList = stageBean.AreaList;

		QuestResultPostData.boss_turn = TurnManager.GetInstance().GetBossTurnNum();

		List<CharacterModelBean> modelBeanList = UserModelManager.GetInstance().GetPlayerModelList();
		BasicCharacterData playerData = modelBeanList[0].CharacterData;
		QuestResultPostData.player_luck_1 = playerData.Luck;

		foreach(AreaBean areaBean in areaBeanList)
		{
			List<StageEnemyBean> enemyBeanList = areaBean.EnemyBeanList;
			foreach(StageEnemyBean enemyBean in enemyBeanList)
			{
				QuestMapParamUnit.MapEnemyInfo info = enemyBean.EnemyInfo;
				QuestResultPostData.AddDropItem(info.DropItemType, info.DropItemParam);
			}
		}
		//特定条件で取得できるアイテム情報追加
		SpreadDropItemInfo[] spreadDropItemList = SelectQuestInfo.SpreadDropItemList;
		if (spreadDropItemList != null)
		{
			foreach(SpreadDropItemInfo spreadDropItem in spreadDropItemList)
			{
				QuestResultPostData.AddDropItem(spreadDropItem.DropItemType, spreadDropItem.DropItemParam);
			}
		}

		QuestId questId = UserStatus.SelectQuestId;
		QuestParamUnit paramUnit = UserStatus.IsSelectQuestEvent ? Static.EventQuestParam.getQuestParam(questId) : Static.QuestParam.getQuestParam(questId);

		QuestResultPostData.AddDropItem(DropItemType.money, paramUnit.SpreadMoney);

		StartCoroutine(SendResultData());
	}

	IEnumerator SendResultData()
	{
		// Removes the save data, then shows the hint window on the next frame.
		Toolbox.SaveLoadManager.RemoveSaveData();
		
		yield return 0;
		//ヒントを出す
		if(ScreenBattle.Instance)
		{
			ScreenBattle.Instance.CreateHintWindow();
		}
	}

	private void SendResultErrorHandler(NetworkTaskBase.EndCode code)
	{
		if(code == NetworkTaskBase.EndCode.ErrorConnect)
		{
		}
	}
	
	/// <summary>
	/// When no enemy is alive, the last stage goes to WaitReward, and other stages go to
	/// WaitRewardNextReady only while the team lives; otherwise the state is left as it is. With
	/// enemies alive, an enemy turn leads to EnemyAttack and any other turn to Turn.
	/// </summary>
	void DoTurnAction()
	{
		Debug.Log("[TurnController] DoTurnAction()");
		if(!TurnManager.GetInstance().IsEnemyAlive())
		{
			Debug.Log("[TurnController] DoTurnAction() Enemy is dead");
			//全滅チェック
			if(StageManager.GetInstance().IsLastStage())
			{
				turnStatus.ChangeStatus(TurnState.WaitReward);
			}
			else if(HpManager.GetInstance().IsDead() == false)
			{
				Debug.Log("[TurnController]ChangeStatus to WaitRewardNextReady");
				turnStatus.ChangeStatus(TurnState.WaitRewardNextReady);
			}
			return;
		}

		if(TurnManager.GetInstance().IsEnemyTurn())
		{
			turnStatus.ChangeStatus(TurnState.EnemyAttack);
			return;
		}

		turnStatus.ChangeStatus(TurnState.Turn);
	}

	/// <summary>
	/// After the reward effect ends, clears combo, items and damage walls, then moves to the next
	/// area. In a raid, when the area before the boss is cleared and extra areas are set, it
	/// advances by 1 plus that count instead. For example, a count of 2 passes 3 to AddAreaId.
	/// </summary>
	IEnumerator WaitRewardForNextStage(float sec)
	{
		//報酬の演出が表示完了するまで待つ
		while(Toolbox.ItemRewardManager.IsRewardEnd() == false)
		{
			yield return new WaitForSeconds(sec);
		}
		turnStatus.ChangeStatus(TurnState.WaitMoveStage);

		UserModelManager.GetInstance().ResetBondsCombo();
		ItemManager.GetInstance().Clear();

		DamageWallManager.GetInstance().ClearDamageWall();

		//おまかせ2戦目に移行
		if(SelectQuestInfo.IsRaidEventQuest
		   && !StageManager.GetInstance().IsBossStage()
		   && StageManager.GetInstance().IsNextBossStage(1)
		   && RaidManager.GetInstance().GetAddAreaNo() > 0
		)
		{
			StageManager.GetInstance().AddAreaId(1 + RaidManager.GetInstance().GetAddAreaNo());
		}
		else
		{
			StageManager.GetInstance().MoveNextArea();
		}
		Container.StageController.SendMessage("DebugMove");
	}
}
