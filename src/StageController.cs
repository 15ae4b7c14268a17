/*
 * Drives a battle stage through a per-frame state machine held in StageStatus. Once the stage
 * object exists, it either restores an interrupted solo battle from local save data or builds the
 * barricade and the turn manager for the current play mode. In the Begin and MoveReady states it
 * records target positions 16 units ahead on z. BeginMove and Move then slide both areas and every
 * enemy forward each frame until Area1 passes its target, snap the coordinates and return to Idle.
 * After an area switch, a delayed step heals half the missing HP, resets enemy gauges and turns,
 * shows boss gauges and sends DoTurn. Photon, Bluetooth and solo are checked in that order
 * wherever turn managers or UI text are set up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Other code reaches this instance through Container.StageController, which InitProc assigns last.
/// No method here moves the state to Begin, and only the debug helpers move it to MoveReady.
/// </summary>
public class StageController : MonoBehaviour 
{
	// ステータス
	private StageStatus stageStatus;
	
	// 次のページの位置
	private Vector3 area1Position;
	/// <summary>
	/// Move targets, each taken as the area's position at the start of a move plus 16 on z. Only
	/// Area1's target ends a move, and Area2 is snapped to its own target at the same moment.
	/// </summary>
	private Vector3 area2Position;
	// 敵位置Dictionary
	private Dictionary<string, Vector3> enemyPositionDict = new Dictionary<string, Vector3>();
	
	/// <summary>
	/// The stage child named g01, found in InitProc. It is parked at y 10 while hidden and moved to
	/// the origin when shown.
	/// </summary>
	private GameObject barricade;
		
	/// <summary>
	/// Units per step along +z, multiplied by GameConst.Delta. For example, with Delta at 1/60 a
	/// 16-unit move takes 16 / (20 / 60) = 48 frames.
	/// </summary>
	private float speed = 20;
	
	/// <summary>
	/// Never assigned anywhere here, so BarricadeIn and BarricadeOut always act.
	/// </summary>
	private bool enableBarricade = true;
	
	/// <summary>
	/// Runs as a coroutine so it can wait one frame at a time until Container.Stage exists before
	/// anything touches it.
	/// </summary>
	IEnumerator Start() 
	{
		stageStatus = new StageStatus();
		
		while (Container.Stage == null) {
			yield return 0;
		}
		
		// セーブデータから読み込み(中断してからそのままフォアグラウンドで実行した場合に備えて何度も読み込む)
		// (オフラインでデータロードあるときのチュートリアルは除外)
		if (TutorialManager.GetInstance().IsTutorialQuest() == false && Mirabex.Data.SelectQuestInfo.IsRaidEventQuest == false &&
		!(Toolbox.PhotonConnector.IsMultiplay == true || Toolbox.BlueToothConnector.IsMultiplay == true))
		{
			// The load happens before the IsInterrupted check below. It has the same exclusions:
			// tutorial, raid event and either multiplayer mode.
			InterruptionManager.GetInstance().LoadLocalData();
		}
		// 中断させられた時に呼ばれる
		if (TutorialManager.GetInstance().IsTutorialQuest() == false && Mirabex.Data.SelectQuestInfo.IsRaidEventQuest == false &&
		InterruptionManager.GetInstance().IsInterrupted() && 
		!(Toolbox.PhotonConnector.IsMultiplay == true || Toolbox.BlueToothConnector.IsMultiplay == true))
		{
			// Idle keeps Update from running any move logic while the restore waits one frame and
			// then rebuilds the stage from saved data.
			stageStatus.ChangeStatus(StageState.Idle);
			yield return 0;
			InterrputionStart();
		}
		// 通常時
		else
		{
			// Every other case, including multiplayer, tutorials and raids, builds the stage
			// fresh.
			InitProc();
		}
	}
	
	/// <summary>
	/// Setup shared by fresh and restored starts. It loads the two barricade clips, hides the
	/// barricade above the stage, initialises enemy creation and the turn manager for the current
	/// mode, then registers this instance in Container.
	/// </summary>
	private void InitProc()
	{
		AnimationClip barricadeAnimationIn = (AnimationClip)Toolbox.ObjectManager.CreateObject("m10_0001_000");
		AnimationClip barricadeAnimationOut = (AnimationClip)Toolbox.ObjectManager.CreateObject("m10_0001_001");
		
		barricade = GarbezaUIUtility.FindChildRecursively(Container.Stage.transform, "g01").gameObject;
		// The clips are registered under the names in and out, which BarricadeIn and
		// WaitForBarricadeOut play.
		barricade.AddComponent<Animation>();
		barricade.animation.AddClip( barricadeAnimationIn, "in" );
		barricade.animation.AddClip( barricadeAnimationOut, "out" );
		// y 10 is the hidden position, the same one WaitForBarricadeOut restores.
		barricade.transform.position = new Vector3(0, 10, 0);
				
		Container.EnemyMaker.Init();
		
		// Photon is checked before Bluetooth, so if both report multiplayer, the network turn
		// manager is used.
		if (Toolbox.PhotonConnector.IsMultiplay == true)
		{
			NetworkMultiTurnManager.GetInstance().Init();
		}
		else if (Toolbox.BlueToothConnector.IsMultiplay == true)
		{
			MultiTurnManager.GetInstance().Init();
		}
		else
		{
			TurnManager.GetInstance().Init();
		}

		Container.StageController = this;
	}
	
	/// <summary>
	/// Advances the state machine once per frame. Begin and MoveReady are one-frame setup states
	/// that switch straight to their moving state, while BeginMove and Move return to Idle once the
	/// move ends.
	/// </summary>
	void Update() 
	{
		StageState currentStatus = stageStatus.GetCurrentStatus();
		
		switch (currentStatus)
		{
			case StageState.Idle:
				break;
			case StageState.Begin:
				// ステート移行
				stageStatus.ChangeStatus(StageState.BeginMove);
							
				// セーブデータに戦闘状況を保存(オフラインでデータロードあるときのチュートリアルは除外)
				if (TutorialManager.GetInstance().IsTutorialQuest() == false &&
				!(Toolbox.PhotonConnector.IsMultiplay == true || Toolbox.BlueToothConnector.IsMultiplay == true) && Mirabex.Data.SelectQuestInfo.IsRaidEventQuest == false)
				{
					// Progress is saved each time Begin runs, under the same exclusions as the
					// load in Start.
					InterruptionManager.GetInstance().SaveLocalData();
				}
				// ボスステージの場合
				if (StageManager.GetInstance().IsBossStage() == true)
				{
					StartCoroutine( ShowBanchoCommingFirstStage() );
				}
				
				// Targets lie 16 units ahead of the current area positions. For example, an area
				// at z 0 stops at z 16.
				area1Position = Container.Area1.transform.position;
				area2Position = Container.Area2.transform.position;
				area1Position.z += 16.0f;
				area2Position.z += 16.0f;
				
				if (Toolbox.PhotonConnector.IsMultiplay == true)
				{
					StartCoroutine ( InitGameTextForNtMulti() );
				}
				else if (Toolbox.BlueToothConnector.IsMultiplay == true)
				{
					StartCoroutine ( InitGameTextForMulti() );
				}
				else
				{
					StartCoroutine ( InitGameTextForSolo() );
				}
				
				BattleAudioManager.Play(BattleAudioManager.BattleSE.Walk);
				
								
				// 敵位置を後ろにする
				Dictionary<string, EnemyModelBean> enemyDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
								
				// Each enemy's position is stored by key, then its body is pushed 16 back so the
				// forward slide brings it back to the start. Dictionary.Add throws on a repeated
				// key and enemyPositionDict is never cleared, so each key may pass through Begin
				// only once per instance.
				foreach (KeyValuePair<string, EnemyModelBean> pair in enemyDictionary) {
					EnemyModelBean enemyBean = pair.Value;
					
					enemyPositionDict.Add( pair.Key, enemyBean.Body.transform.position );

					Vector3 position = enemyBean.Body.transform.position;
					position.z -= 16.0f;
					enemyBean.Body.transform.position = position;
				}
				
				// This is the same resume action the restore path sets at the end of
				// InitGameTextForInterrputedSolo.
				Toolbox.TaskSuspendWatcher.SetResumeAction(Mirabex.Data.CancelPullState);
				break;
			case StageState.BeginMove:
				// Areas and enemies get the same offset each frame, so they keep their layout
				// relative to each other.
				Vector3 movePosition = (speed * Vector3.forward * GameConst.Delta);
				Container.Area1.transform.position = Container.Area1.transform.position + movePosition;
				Container.Area2.transform.position = Container.Area2.transform.position + movePosition;
				
				// 敵も移動
				Dictionary<string, EnemyModelBean> enemyDictionary2 = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
				
				foreach (KeyValuePair<string, EnemyModelBean> pair in enemyDictionary2) {
					EnemyModelBean enemyBean = pair.Value;
					enemyBean.Body.transform.position = enemyBean.Body.transform.position + movePosition;
				}

				// Only Area1's z ends the move. The last step usually overshoots, so both areas
				// are snapped to their targets with y forced to 0.
				if (Container.Area1.transform.position.z > area1Position.z) 
				{
					// ステート移行
					stageStatus.ChangeStatus(StageState.Idle);
				
					Vector3 position = new Vector3(Container.Area1.transform.position.x, 0, area1Position.z);
					Container.Area1.transform.position = position;
					
					Vector3 position2 = new Vector3(Container.Area2.transform.position.x, 0, area2Position.z);
					Container.Area2.transform.position = position2;
					
					// 敵位置を元に戻す
					enemyDictionary2 = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
				
					foreach (KeyValuePair<string, EnemyModelBean> pair in enemyDictionary2) {
						// Enemies return to their saved x and z with y 0. This lookup requires
						// every current enemy key to have been recorded in Begin.
						Vector3 enemyPosition = enemyPositionDict[pair.Key];
						pair.Value.Body.transform.position = new Vector3(enemyPosition.x, 0, enemyPosition.z);
					}
					
					
					
					// IdleStateに移行
					List<CharacterModelBean> idlePlayerModelList = UserModelManager.GetInstance().GetPlayerModelList();
							
					foreach (CharacterModelBean model in idlePlayerModelList) {
						model.Body.SendMessage("SetIdleState");
					}
					
					// Index 0 is read, so the boss list must be non-empty on a boss stage.
					if (StageManager.GetInstance().IsBossStage() == true)
					{
						EnemyModelBean enemyBean = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
						BasicBossData enemyData = (BasicBossData)enemyBean.MonsterData;
						
						EnemyHpGaugeManager.GetInstance().ShowBossHpGauge(enemyData, Mirabex.Data.SelectQuestInfo.IsRaidEventQuest);
						ShieldManager.GetInstance().MakeShield(enemyData);
						
						// レイドボスの場合にボスHP1%の所にする為に（本来なら0%になってしまう為）
						if (Mirabex.Data.SelectQuestInfo.IsRaidEventQuest == true && enemyData.MaxHp != enemyData.CurrentHp) 
						{
							// For a damaged raid boss the gauge is called with MaxHp, CurrentHp +
							// 1 and CurrentHp, once with true and once with false. For example,
							// max 1000 and current 400 pass 1000, 401, 400. A boss at full HP
							// skips this.
							if(ScreenBattle.Instance){ScreenBattle.Instance.ChangeBossHpGauge(
								enemyData.MaxHp, enemyData.CurrentHp + 1, enemyData.CurrentHp, true);}
							if(ScreenBattle.Instance){ScreenBattle.Instance.ChangeBossHpGauge(
								enemyData.MaxHp, enemyData.CurrentHp + 1, enemyData.CurrentHp, false);}		
						}
					}
					if (StageManager.GetInstance().IsMiddleBossStage() == true)
					{
						EnemyModelBean enemyBean = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList()[0];
						BasicMiddleBossData enemyData = (BasicMiddleBossData)enemyBean.MonsterData;
						
						EnemyHpGaugeManager.GetInstance().ShowMiddleBossHpGauge(enemyData);
						ShieldManager.GetInstance().MakeShield(enemyData);		
					}
					
					// FinishStartRun and MakeNextMap are sent only after all positions are
					// snapped, which ends the opening walk.
					Container.Turn.SendMessage("FinishStartRun");
					StageMaker.GetInstance().SendMessage("MakeNextMap");	
				}
				break;
			// One-frame setup for moving between areas: the barricade leaves, new 16-unit targets
			// are taken, players turn to -z and get ReadyForRun, and the next field's enemies are
			// requested before Move starts.
			case StageState.MoveReady:
				// ステート移行
				stageStatus.ChangeStatus(StageState.Move);
				
				BarricadeOut();
				
				area1Position = Container.Area1.transform.position;
				area2Position = Container.Area2.transform.position;
				area1Position.z += 16.0f;
				area2Position.z += 16.0f;
							
				// エフェクト出すのは手前側なので逆方向にしておく
				List<CharacterModelBean> playerModelList = UserModelManager.GetInstance().GetPlayerModelList();
						
				foreach (CharacterModelBean model in playerModelList) {
					model.Body.transform.LookAt(model.Body.transform.position + Vector3.back);
					model.Body.SendMessage("ReadyForRun");
				}
				
				// 次のフィールドの敵を作っておく
				StageMaker.GetInstance().SendMessage("SetNextEnemy");
				
				// The anger check runs one frame later in GetRaidBossAnger.
				if(Mirabex.Data.SelectQuestInfo.IsRaidEventQuest == true && StageManager.GetInstance().IsBossStage() == true)
				{
					StartCoroutine( GetRaidBossAnger() );
				}

				BattleAudioManager.Play(BattleAudioManager.BattleSE.Walk);

				// ボスの演出
				if ( StageManager.GetInstance().IsFirstBoss == true )
				{
					Toolbox.AudioManager.StopMusic(1.0f);
					
					StartCoroutine( ShowBanchoComming() );
				}
				break;
			// Unlike BeginMove, enemies are not offset beforehand, so they slide 16 forward with
			// the areas and are not put back here. WaitForActive calls UpdateAllEnemyPosition
			// afterwards.
			case StageState.Move:
				// 1.フィールド移行
				Vector3 mPosition = (speed * Vector3.forward * GameConst.Delta);
				Container.Area1.transform.position = Container.Area1.transform.position + mPosition;
				Container.Area2.transform.position = Container.Area2.transform.position + mPosition;
				
				// 敵も移動
				Dictionary<string, EnemyModelBean> moveEnemyDictionary = 
				MonsterModelManager.GetInstance().GetEnemyModelDictionary();
				
				foreach (KeyValuePair<string, EnemyModelBean> pair in moveEnemyDictionary) {
					EnemyModelBean enemyBean = pair.Value;
					enemyBean.Body.transform.position = enemyBean.Body.transform.position + mPosition;
				}
				
				// 2.フィールド交換
				if (Container.Area1.transform.position.z > area1Position.z) 
				{
					// ステート移行
					stageStatus.ChangeStatus(StageState.Idle);
					
					// The walk sound stops here. BeginMove leaves it playing.
					BattleAudioManager.Stop(BattleAudioManager.BattleSE.Walk);
				
					Vector3 position = new Vector3(Container.Area1.transform.position.x, 0, area1Position.z);
					Container.Area1.transform.position = position;
					
					Vector3 position2 = new Vector3(Container.Area2.transform.position.x, 0, area2Position.z);
					Container.Area2.transform.position = position2;
					
					StageMaker.GetInstance().SendMessage("MakeNextMap");	
					
					// After the switch, a 0.7 second pause runs before the next area's battle
					// continues in ContinueWaitForActive.
					StartCoroutine (WaitForActive(0.7f));
				}
				break;
		}
	}
	
	/// <summary>
	/// Restores a suspended solo battle. It builds the stage, schedules the UI restore for the next
	/// frame, moves up to four players to their saved coordinates and sets them idle. It then sends
	/// FinishStartRun with no walk-in. Players past index 3 keep their positions but still go idle.
	/// </summary>
	void InterrputionStart()
	{
		InitProc();
		
		StartCoroutine ( InitGameTextForInterrputedSolo() );
		
		LocalSave data = InterruptionManager.GetInstance().LoadData;
		
		List<CharacterModelBean> playerModelList = UserModelManager.GetInstance().GetPlayerModelList();
		for(int i = 0; i < playerModelList.Count; i++)
		{
			CharacterModelBean model = playerModelList[i];
			
			switch(i)
			{
				case 0:
					model.Body.transform.position = new Vector3(data.player1x,data.player1y,data.player1z);					
					break;
				case 1:
					model.Body.transform.position = new Vector3(data.player2x,data.player2y,data.player2z);	
					break;
				case 2:
					model.Body.transform.position = new Vector3(data.player3x,data.player3y,data.player3z);		
					break;
				case 3:
					model.Body.transform.position = new Vector3(data.player4x,data.player4y,data.player4z);	
					break;
			}
									
			model.Body.SendMessage("SetIdleState");
		}
		
		Container.Turn.SendMessage("FinishStartRun");
	}
	
	/// <summary>
	/// Waits one frame, then sets anger once when the boss is alive and at or below half its max
	/// HP. For example, with MaxHp 1000, a CurrentHp of 500 qualifies and 501 does not. The Anger
	/// flag prevents repeats.
	/// </summary>
	private IEnumerator GetRaidBossAnger()
	{
		yield return 0;
		
		EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
		BossData data = (BossData)boss.MonsterData;
		
		if(boss.MonsterData.CurrentHp > 0 && 
		boss.MonsterData.CurrentHp <= (boss.MonsterData.MaxHp / 2) && data.Anger == false)
		{
			data.Anger = true;
			boss.Body.SendMessage("SetAnger");
		}
	}
	
	/// <summary>
	/// Plays the encounter sound and banner 0.3 s after the call. Unlike the first-stage version it
	/// leaves the music alone, and ContinueWaitForActive starts the boss music later on boss
	/// stages.
	/// </summary>
	private IEnumerator ShowBanchoComming()
	{
		yield return new WaitForSeconds(0.3f);

        BattleAudioManager.Play(BattleAudioManager.BattleSE.BossEncount);
		
		if(ScreenBattle.Instance){ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleBantyou, 0);}
	}
	// 最初のボスステージ専用処理
	private IEnumerator ShowBanchoCommingFirstStage()
	{		
		yield return new WaitForSeconds(0.3f);
		
		BattleAudioManager.Play(BattleAudioManager.BattleSE.BossEncount);
				
		if(ScreenBattle.Instance){ScreenBattle.Instance.ShowPrefab(ScreenBattle.PrefabName.BattleBantyou, 0);}
		
		// After the banner, this waits 3.2 s, stops the encounter sound and starts boss music. In
		// sound-test mode the music is replaced by debug set 1.
		yield return new WaitForSeconds(3.2f);
		
		BattleAudioManager.Stop(BattleAudioManager.BattleSE.BossEncount);
		
		string bgm = DataConverter.GetInstance().GetBossBgmName();
		
		if(Toolbox.DebugManager.IsSoundTest)
		{
			bgm = Toolbox.DebugManager.GetCurrentBgmSet(1);
		}
					
		Toolbox.AudioManager.PlayMusic(bgm);
	}
	
	/// <summary>
	/// Starts the next area after a move. It shows the barricade, resets enemy gauges, damage text
	/// and enemy turns for the current mode, sets up boss gauges, shield and music, clears the
	/// story flag and sends DoTurn with true.
	/// </summary>
	private void ContinueWaitForActive()
	{
		BarricadeIn();
	
		EnemyHpGaugeManager.GetInstance().ResetHpGauge();
		EnemyDamageTextManager.GetInstance().InitDamageText();
		
		if (Toolbox.PhotonConnector.IsMultiplay == true)
		{
			NetworkMultiTurnManager.GetInstance().ResetEnemyTurn();
		}
		else if (Toolbox.BlueToothConnector.IsMultiplay == true)
		{
			MultiTurnManager.GetInstance().ResetEnemyTurn();
		}
		else
		{
			TurnManager.GetInstance().ResetEnemyTurn();
		}
		
		EnemyTurnTextManager.GetInstance().InitTurnText();

		// Area ids start at 0, so area 0 shows round 1.
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuRoundText(
		StageManager.GetInstance().GetCurrentAreaId() + 1);}
		
		if (StageManager.GetInstance().IsBossStage() == true)
		{
			EnemyModelBean enemyBean = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
			BasicBossData enemyData = (BasicBossData)enemyBean.MonsterData;
			
			EnemyHpGaugeManager.GetInstance().ShowBossHpGauge(enemyData, Mirabex.Data.SelectQuestInfo.IsRaidEventQuest);
			ShieldManager.GetInstance().MakeShield(enemyData);
			
			// レイドボスの場合にボスHP1%の所にする為に（本来なら0%になってしまう為）
			if (Mirabex.Data.SelectQuestInfo.IsRaidEventQuest == true && enemyData.MaxHp != enemyData.CurrentHp) 
			{
				if(ScreenBattle.Instance){ScreenBattle.Instance.ChangeBossHpGauge(
				enemyData.MaxHp, enemyData.CurrentHp + 1, enemyData.CurrentHp, true);}
				if(ScreenBattle.Instance){ScreenBattle.Instance.ChangeBossHpGauge(
				enemyData.MaxHp, enemyData.CurrentHp + 1, enemyData.CurrentHp, false);}		
			}
			
			string bgm = DataConverter.GetInstance().GetBossBgmName();
				
			if(Toolbox.DebugManager.IsSoundTest)
			{
				bgm = Toolbox.DebugManager.GetCurrentBgmSet(1);
			}
					
			Toolbox.AudioManager.PlayMusic(bgm);
		}
		if (StageManager.GetInstance().IsMiddleBossStage() == true)
		{
			EnemyModelBean enemyBean = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList()[0];
			BasicMiddleBossData enemyData = (BasicMiddleBossData)enemyBean.MonsterData;
			
			EnemyHpGaugeManager.GetInstance().ShowMiddleBossHpGauge(enemyData);
			ShieldManager.GetInstance().MakeShield(enemyData);		
		}	
		
		// ストーリーパートフラグ初期化
		RunningManager.GetInstance().Story = false;
		
		Container.Turn.SendMessage("DoTurn", true);
	}
	
	/// <summary>
	/// Re-places enemies, sends RangeOutForSwitchMap to players and heals at once. It waits sec
	/// seconds, then stops the encounter sound and calls ContinueWaitForActive.
	/// </summary>
	private IEnumerator WaitForActive(float sec)
	{
		MonsterModelManager.GetInstance().UpdateAllEnemyPosition();
		
		List<CharacterModelBean> playerModelList = UserModelManager.GetInstance().GetPlayerModelList();
		
		foreach (CharacterModelBean bean in playerModelList) 
		{
			bean.Body.SendMessage("RangeOutForSwitchMap");
		}
		
		// 入れ替わった時に少しHP回復
		int recHp = (HpManager.GetInstance().GetMaxHp() - HpManager.GetInstance().GetCurrentHp()) / 2;
		// Integer division rounds down, so max 100 and current 35 heal 32. Full HP heals 0.
		HpManager.GetInstance().SendMessage("PlusHp", recHp);
		
		yield return new WaitForSeconds(sec);
		
		BattleAudioManager.Stop(BattleAudioManager.BattleSE.BossEncount);
		
		ContinueWaitForActive();
	}
	
	/// <summary>
	/// Plays in and moves the barricade to the origin at unit scale.
	/// </summary>
	private void BarricadeIn()
	{
		if( enableBarricade == true)
		{
			barricade.animation.Play( "in" );
			barricade.transform.position = Vector3.zero;
			barricade.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	private void BarricadeOut()
	{
		if( enableBarricade == true)
		{
			StartCoroutine( WaitForBarricadeOut() );
		}
	}
	
	/// <summary>
	/// Lets the out clip play for 0.2 s before parking the barricade at y 10.
	/// </summary>
	private IEnumerator WaitForBarricadeOut()
	{
		barricade.animation.Play( "out" );
		
		yield return new WaitForSeconds(0.2f);
		barricade.transform.position = new Vector3(0, 10, 0);
		barricade.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	/******************************************************************/
	/* デバック用*/
	/******************************************************************/
	private void DebugMove()
	{
		StartCoroutine (WaitForSwitchStart(0.5f));
	}
	
	private void DebugTest()
	{
		// Jumps straight to MoveReady, which starts an area switch on the next Update.
		// WaitForSwitchStart does the same after a delay.
		stageStatus.ChangeStatus(StageState.MoveReady);
	}
	
	private void HideBarricade()
	{
		// Deactivates g01. BarricadeIn and WaitForBarricadeOut still move it but do not reactivate
		// it.
		barricade.SetActive(false);
	}
	
	private IEnumerator WaitForSwitchStart(float sec)
	{	
		yield return new WaitForSeconds(sec);
			
		stageStatus.ChangeStatus(StageState.MoveReady);
	}
	
	/// <summary>
	/// Restores solo UI and battle values from the interruption save, one frame after InitProc ran.
	/// </summary>
	private IEnumerator InitGameTextForInterrputedSolo(){
		yield return 0; // ScreenBattleの初期化が終わるまでちょっと待つ
		
		// HP
		if(HpManager.GetInstance().GetCurrentHp() != InterruptionManager.GetInstance().LoadData.hp)
		{
			// Current HP is lowered by the difference to reach the saved value. For example,
			// current 100 and saved 70 send MinusHp 30, while a saved value above current sends a
			// negative amount.
			HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetCurrentHp() - InterruptionManager.GetInstance().LoadData.hp);
			HpManager.GetInstance().SendMessage("DecisionHp");
		}
		
		// ターン
		TurnManager.GetInstance().SetTurn(InterruptionManager.GetInstance().LoadData.turn);
		
		// SSターン
		List<int> spendSSTurn = InterruptionManager.GetInstance().LoadData.playerSpendTurn;
		// Saved special-skill turns go to players by index, so this list must not be longer than
		// the player list.
		for(int i = 0; i < spendSSTurn.Count; i++)
		{
			BasicCharacterData data = UserModelManager.GetInstance().GetPlayerModelList()[i].CharacterData;
			data.Turn = spendSSTurn[i];
		}
		
		// 表示
		TurnManager.GetInstance().ShowSpecialTurn();
		TurnManager.GetInstance().LightAttackPlayerIcon(false);
		TurnManager.GetInstance().ShowKiaiGauge(false);
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetPlayerHpText(HpManager.GetInstance().GetMaxHp(), HpManager.GetInstance().GetCurrentHp());}
		// The round uses the saved area id plus one, so a saved 2 shows 3.
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuRoundText(InterruptionManager.GetInstance().LoadData.areaId+1);}
		
		// アイテムドロップ情報
		InterruptionManager.GetInstance().RestoreDropItem();
		
		// ボス登場
		if(StageManager.GetInstance().IsBossStage())
		{
			EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0];
			BasicBossData bossData = (BasicBossData)boss.MonsterData;
			
			EnemyHpGaugeManager.GetInstance().ShowBossHpGauge(bossData, Mirabex.Data.SelectQuestInfo.IsRaidEventQuest);
			ShieldManager.GetInstance().MakeShield(bossData);
			
			// The saved boss turn count is restored before the speed-clear text reads it back.
			TurnManager.GetInstance().SetBossTurn(InterruptionManager.GetInstance().LoadData.bossTurn);
			if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuSpeedClearText(TurnManager.GetInstance().GetBossTurnNum());}
		}
		if (StageManager.GetInstance().IsMiddleBossStage() == true)
		{
			EnemyModelBean boss = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList()[0];
			BasicMiddleBossData bossData = (BasicMiddleBossData)boss.MonsterData;
			
			EnemyHpGaugeManager.GetInstance().ShowMiddleBossHpGauge(bossData);
			ShieldManager.GetInstance().MakeShield(bossData);		
		}
		
		// バトル終了メッセージを出している時にアプリを直接終了させた場合はpushstart前にスキップ
		Toolbox.TaskSuspendWatcher.SetResumeAction(Mirabex.Data.CancelPullState);
	}
	
	/// <summary>
	/// Fresh solo UI: round 1, zero money, zero in item slots 1 to 3, and boss turn 1 on a boss
	/// stage.
	/// </summary>
	private IEnumerator InitGameTextForSolo(){
		yield return 0; // ScreenBattleの初期化が終わるまでちょっと待つ
		
		TurnManager.GetInstance().ShowSpecialTurn();
		TurnManager.GetInstance().LightAttackPlayerIcon(false);
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetPlayerHpText(HpManager.GetInstance().GetMaxHp(), HpManager.GetInstance().GetCurrentHp());}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuRoundText(1);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuMoneyText(0);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 1);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 2);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 3);}
		
		if(StageManager.GetInstance().IsBossStage())
		{
			TurnManager.GetInstance().SetBossTurn(1);
			if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuSpeedClearText(TurnManager.GetInstance().GetBossTurnNum());}
		}
	}
	
	/// <summary>
	/// Photon version of the same default UI. It also sets player names and numbers, shows the
	/// gauge off, and does no boss-turn setup.
	/// </summary>
	private IEnumerator InitGameTextForNtMulti(){
		yield return 0; // ScreenBattleの初期化が終わるまでちょっと待つ
		
		NetworkMultiPlayManager.GetInstance().SetPlayerName();
		NetworkMultiPlayManager.GetInstance().SetPlayerNumber(true);
		NetworkMultiTurnManager.GetInstance().ShowSpecialTurn();
		NetworkMultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
		NetworkMultiTurnManager.GetInstance().ShowKiaiGauge(false);
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetPlayerHpText(HpManager.GetInstance().GetMaxHp(), HpManager.GetInstance().GetCurrentHp());}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuRoundText(1);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuMoneyText(0);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 1);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 2);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 3);}
	}
	
	/// <summary>
	/// Bluetooth version, using MultiPlayManager and MultiTurnManager in place of the network
	/// managers.
	/// </summary>
	private IEnumerator InitGameTextForMulti(){
		yield return 0; // ScreenBattleの初期化が終わるまでちょっと待つ
		
		MultiPlayManager.GetInstance().SetPlayerName();
		MultiPlayManager.GetInstance().SetPlayerNumber(true);
		MultiTurnManager.GetInstance().ShowSpecialTurn();
		MultiTurnManager.GetInstance().LightAttackPlayerIcon(false);
		MultiTurnManager.GetInstance().ShowKiaiGauge(false);
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetPlayerHpText(HpManager.GetInstance().GetMaxHp(), HpManager.GetInstance().GetCurrentHp());}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuRoundText(1);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuMoneyText(0);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 1);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 2);}
		if(ScreenBattle.Instance){ScreenBattle.Instance.SetMainMenuItemText(0, 3);}
	}
}
