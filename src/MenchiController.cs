/*
 * Runs a per-battle state machine for the attacking player's special sequence. MenchiStart arms or
 * cancels it, Update steps through the states, and StartShowTanka sets up the close-up scene and
 * hands off to the tanka controller. MenchiEnd triggers the wrap-up, which heals, restores the HUD
 * and, on tanka success, fires the special. The menchiStatus field is shared by all of these and
 * by coroutines, so transitions come from messages, frame updates and delayed routines.
 * SetMenchiPosition saves the attacker's position and facing, which SetMainPosition later
 * restores, so the two must run in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MenchiController : MenchiControllerBase {
	
	private MenchiStatus menchiStatus;										// 現在の状態管理
	
	private Touch touch;
	private Vector2d touchPosition;
	private Vector3d vec3Position;
	private GameObject target;
	private Vector3 end;

	private Vector3d playerTempPosition;
	private Vector3d playerTempForward;
	private Vector3d enemyTempPosition;
	private Vector3d enemyTempForward;
	
	private Dictionary<string, Vector3> tempForwardDict;

	private Transform uiRoot;
	private Transform battleMain;
	private Transform scaler;
	private Transform partsRoot;
	
	private float rangeWidth = 450f;
	private float rangeHeight = 100f;
	
	private bool isShowTankaStart = false;
	private bool enableKoukouSpecialAttack = false;

	/// <summary>
	/// Set when the sequence is armed, and cleared on cancel and in Start.
	/// </summary>
	public override void setEnableKoukouSpecialAttack(bool flag) { enableKoukouSpecialAttack = flag; }
	public override bool isEnableKoukouSpecialAttack() { return enableKoukouSpecialAttack; }

	void Start () {
		// 状態遷移クラス生成
		menchiStatus = new MenchiStatus();

		// スケーラー
		uiRoot = GameObject.Find("UI_Root").transform;
		// battleMain.transform is used at once, so BattleTankaStart must be found under UI_Root.
		battleMain = GarbezaUIUtility.FindChildRecursively(uiRoot, "BattleTankaStart");
		scaler = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "UIScaler");
		partsRoot = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "PartsRoot");

		Container.MenchiController = this;
		
		setEnableKoukouSpecialAttack(false);
	}

	// Update is called once per frame
	void Update () {
		MenchiState state = menchiStatus.GetCurrentStatus();
		switch(state) {
			// Begin only passes through to Idle on the next frame.
			case MenchiState.Begin:
				menchiStatus.ChangeStatus(MenchiState.Idle);
				break;
			case MenchiState.Idle:
				break;
			case MenchiState.Start:
				// The turn object is told to wait, and touches are read every frame while in
				// TapTarget.
				menchiStatus.ChangeStatus(MenchiState.TapTarget);
				Container.Turn.SendMessage("ChangeStateToWaitMenchi");
				break;
			case MenchiState.TapTarget:
				// Leaves Update when no finger is down; only the first touch is kept.
				if(Input.touchCount == 0) return;
				touch = Input.GetTouch(0);
				
				break;
			case MenchiState.Menchi:
				// Menchi returns to Start and shows the tanka start UI.
				menchiStatus.ChangeStatus(MenchiState.Start);
				
				if(ScreenBattle.Instance) {
					ScreenBattle.Instance.ShowTankaStart();
				}
				break;
			case MenchiState.End:
				// HP回復
				HpUp();
				// The state goes to Idle in this same frame, so healing and the delayed special
				// run once per MenchiEnd.
				menchiStatus.ChangeStatus(MenchiState.Idle);
				EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
				EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
				Container.TouchController.SendMessage("EnableTouch");
				if(TankaManager.GetInstance().IsSuccessTanka()){
					StartCoroutine(FireSpecialWait(0.5f));	// 必殺技
				}
				isShowTankaStart = false;
				
				
				if(ScreenBattle.Instance) {
					ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(true);
				}
				
				break;
            case MenchiState.Cancel:
                // Cancel stops the beam sound and gives control back to touch without healing or
                // firing.
                BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
                menchiStatus.ChangeStatus(MenchiState.Idle);
                Container.TouchController.SendMessage("EnableTouch");
                isShowTankaStart = false;
                break;
			case MenchiState.Wait:
				break;
			case MenchiState.WaitTutorial:
				break;
		}
	}

	// HP回復
	public void HpUp(){
		BasicCharacterData data = TurnManager.GetInstance().GetAttackPlayerData();
		// Only heal-type skills restore HP; SkillHp is a percentage of max HP.
		if (data.SkillType == SkillType.Heal){
			// A SkillHp of zero or less is replaced by a random 30..100 (the int maximum of
			// Random.Range is exclusive) and written back to the data, so later calls reuse it.
			if (data.SkillHp <= 0){
				// ランダム回復
				data.SkillHp = UnityEngine.Random.Range(30,101);
			}
			// Rounded up: max HP 1234 at 30% gives 370.2, which heals 371.
			int hp = Mathf.CeilToInt(HpManager.GetInstance().GetMaxHp() * data.SkillHp * 0.01f);
			HpManager.GetInstance().SendMessage("PlusHp", hp);
		}
	}

	/// <summary>
	/// Returns false when the tap lands inside the tanka start area while that area is shown, and
	/// true otherwise.
	/// </summary>
	private bool CanTapTankaStart( Vector2d touchPosition ) {

		if(isShowTankaStart) {
			// The area scales with the UIScaler. At scale 1 it is 450 by 100, so a tap counts as
			// inside when x is within -225..225 and y is within PartsRoot's local y ±50.
			float width  = scaler.localScale.x * rangeWidth;
			float height = scaler.localScale.y * rangeHeight;
			float halfWidth = width * .5f;
			float halfHeight = height * .5f;
			GameObject cameraObj = CameraManager.GetInstance().GetCamera(CameraType.Main);

			// 座標変換
			Vector3d worldposition = CameraManager.GetInstance().ConvertVector2ToVector3(CameraType.Main, touchPosition, Vector3d.zero);
			// The touch goes from screen to world and back to screen, and is then offset by the
			// screen centre, so (0,0) is the middle of the screen.
			Vector3d cameraPosition = new Vector3d(cameraObj.camera.WorldToScreenPoint(worldposition));
			
			// タップ位置をグローバル座標系から画面左下原点の座標系に変換
			Vector3d touchGlobalPosition = new Vector3d( cameraPosition.x - GarbezaUIResolution.screenCenter.x, cameraPosition.y - GarbezaUIResolution.screenCenter.y, 0.0f);
			
			// 影響するかチェック
			if( (touchGlobalPosition.x >= -halfWidth && touchGlobalPosition.x <= halfWidth) &&
				(touchGlobalPosition.y >= partsRoot.localPosition.y - halfHeight && touchGlobalPosition.y <=  partsRoot.localPosition.y + halfHeight)
			) {
				return false;
			}
		}

		return true;
	}
	
	
	/// <summary>
	/// Stores each enemy's facing flattened to the horizontal plane, with y set to 0, under its
	/// enemy dictionary key; every call replaces the dictionary with a new one.
	/// </summary>
	private void SaveOldForward(){
		tempForwardDict = new Dictionary<string, Vector3>();
		Dictionary<string, EnemyModelBean> enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		foreach (KeyValuePair<string, EnemyModelBean> pair in enemyModelDictionary){
			EnemyModelBean bean = pair.Value;
			tempForwardDict.Add(pair.Key, new Vector3(bean.Body.transform.forward.x,0,bean.Body.transform.forward.z));
		}
	}

	public override void MenchiStart(int no) {
		// Ignored while locked through DisableMenchiStart.
		if (LockFlag) return;

		// no is 1-based and is compared with the 0-based attack player index, so index 0 matches
		// no 1.
		if (TurnManager.GetInstance().GetAttackPlayerIndex() + 1 == no){
			// ゲージチェック
			BasicCharacterData data = TurnManager.GetInstance().GetAttackPlayerData();
			// Requires a full special gauge, meaning Turn has reached SpecialTurn.
			if(data.SpecialTurn - data.Turn <= 0) {
				// A second call while waiting for a target tap works as a toggle and cancels back
				// to Idle.
				if(menchiStatus.GetCurrentStatus() == MenchiState.TapTarget) {
					BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
					menchiStatus.ChangeStatus(MenchiState.Idle);
					Container.MenchiDrawer.SendMessage("HideMenchi");
					Container.Turn.SendMessage("ChangeSateToIdle");
					Container.TouchController.SendMessage("EnableTouch");
					Container.BattleMapColor.OnEnd();
					setEnableKoukouSpecialAttack(false);
					
					if(ScreenBattle.Instance) {
						ScreenBattle.Instance.HideTankaStart();
					}
				}
				else {
					BattleAudioManager.Play(BattleAudioManager.BattleSE.MenchiReady);
					// Otherwise the sequence is armed, and Update moves it to TapTarget on the
					// next frame.
					menchiStatus.ChangeStatus(MenchiState.Start);
					Container.BattleMapColor.OnStart();
					setEnableKoukouSpecialAttack(true);
				}
			}
		}
	}

	public override void EnableMenchiStart() {
		LockFlag = false;
	}
	public override void DisableMenchiStart() {
		LockFlag = true;
	}

	public override void MenchiEnd() {
		// Update performs the wrap-up on its next frame.
		menchiStatus.ChangeStatus(MenchiState.End);
	}

	// 必殺技
	private IEnumerator FireSpecialWait(float sec){
		// In a tutorial quest, the first special shows story 996 and fires only after that story
		// ends, through TutorialEndProc; later specials fire at once.
		yield return new WaitForSeconds(sec);
		if(TutorialManager.GetInstance().IsTutorialQuest() && !TutorialManager.GetInstance().StepSpecialSkill) {
			TutorialManager.GetInstance().StepSpecialSkill = true;
			// チュートリアルメッセージ
			TutorialManager.GetInstance().ShowTutorialStory(996, TutorialEndProc);
		}
		else {
			TurnManager.GetInstance().GetAttackPlayer().SendMessage("FireSpecial");
		}
	}

	private void TutorialEndProc() {
		StartCoroutine(WaitTutorialEndProc());
	}

	private IEnumerator WaitTutorialEndProc() {
		// Clears the tutorial flags after 0.8 seconds, then fires the special.
		yield return new WaitForSeconds(0.8f);
		TutorialManager.GetInstance().StepMenchiLockPull = false;
		TutorialManager.GetInstance().TappedMenchiIcon = false;
		TurnManager.GetInstance().GetAttackPlayer().SendMessage("FireSpecial");
	}
	
	protected override void SetMainPosition() {
		List<CharacterModelBean> llyPlayerModelList = UserModelManager.GetInstance().GetPlayerModelList();
		Dictionary<string, EnemyModelBean> enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();

		GameObject attackPlayer = TurnManager.GetInstance().GetAttackPlayer();

		// プレイヤー再生成
		foreach (CharacterModelBean bean in llyPlayerModelList){
			// Players are matched to the attacker by object name, so every player except the
			// attacker is shown again.
			if (!bean.Body.name.Equals(attackPlayer.name)){
				bean.Body.SetActive(true);
				bean.Head.SetActive(true);
			}
		}

		// 敵キャラ再生成
		foreach (KeyValuePair<string, EnemyModelBean> pair in enemyModelDictionary){
			EnemyModelBean bean = pair.Value;
			bean.Body.SetActive(true);
			bean.Head.SetActive(true);

			// 弾速遅を使用中なら
			if (bean.MonsterData.BodyType == EnemyParam.DesignBody_ZakoKemono){
				bean.Head.SetActive(false);
			}
		}
		
		// Restores the values saved by SetMenchiPosition, so it relies on that call having run
		// first.
		attackPlayer.transform.position = playerTempPosition;
		attackPlayer.transform.forward = playerTempForward;

		// カメラをメインに変更
		CameraManager.GetInstance().SwitchCamera(CameraType.Main);
	}

	protected override void SetMenchiPosition() {
		List<CharacterModelBean> llyPlayerModelList = UserModelManager.GetInstance().GetPlayerModelList();
		Dictionary<string, EnemyModelBean> enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();

		GameObject attackPlayer = TurnManager.GetInstance().GetAttackPlayer();

		// プレイヤー破棄
		foreach (CharacterModelBean bean in llyPlayerModelList){
			if (!bean.Body.name.Equals(attackPlayer.name)){
				bean.Body.SetActive(false);
				bean.Head.SetActive(false);
			}
		}

		// 敵キャラ破棄
		foreach (KeyValuePair<string, EnemyModelBean> pair in enemyModelDictionary){
			EnemyModelBean bean = pair.Value;
			bean.Body.SetActive(false);
			bean.Head.SetActive(false);
		}

		// 座標のバックアップ
		playerTempPosition = new Vector3d(attackPlayer.transform.position);
		playerTempForward = new Vector3d(attackPlayer.transform.forward);

		// 座標の再設定
		PlayerControllerBase.SetPosition(attackPlayer, Vector3.forward/1.75f);
		Vector3 look = Vector3.back/1.75f;
		attackPlayer.transform.LookAt(look);
	}
	
	public override void StartShowTanka() {
		
		if(ScreenBattle.Instance) {
			ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
		}
		
		StartCoroutine(StartShowTankaProc());
	}
	
	private IEnumerator StartShowTankaProc() {
		// In Wait, Update does nothing while the scene is being set up.
		menchiStatus.ChangeStatus(MenchiState.Wait);
		SetMenchiPosition();

		GameObject player = TurnManager.GetInstance().GetAttackPlayer();
		CameraManager.GetInstance().SetSpecialCamera(new SpecialCameraBean(player, true));

		// ゲージを消す
		EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
		EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);

		yield return 0; //1フレーム待たないと、バグる

		Container.TankaController.SendMessage("ChangeStateToTankaShow", new MenchiDrawerBean(player, target));
	}
	
	/// <summary>
	/// Puts the machine in Wait and runs func after the given number of frames.
	/// </summary>
	protected void StartWaitFrame(int frame, Action func){
		menchiStatus.ChangeStatus(MenchiState.Wait);
		StartCoroutine(WaitFrame(frame, func));
	}
	
	private IEnumerator WaitFrame(int frame, Action func){
		int count = 0;
		int safety = 30;
		while(true){
			// Caps the wait at 31 frames: frame 3 waits 3 frames, frame 100 waits 31, and frame 0
			// or less runs func without yielding.
			if (count > safety){
				break;
			}
			if (count >= frame){
				break;
			}
			yield return 0;
			count++;
		}
		// func is called without a check, so it must not be null.
		func();
	}

}
