/*
 * Keeps the battle's turn counters and drives the per-turn card and gauge display, leaving
 * player-side details to subclasses. Init resets the counters, then calls OnInit,
 * SetPlayerTurnInfo and SetEnemyTurnInfo in that order, so enemyTurnDictionary must be non-null by
 * the time SetEnemyTurnInfo runs. Enemy timing is held as one EnemyAttackTurn per enemy body name,
 * and the loops here advance, rewind, reset or query all of them together. Card highlighting turns
 * the subclass's zero-based player index into one-based places 1 to 4 and remembers the lit place
 * in tempPlayerNo between lighting and switching off.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ATurnManagerBase
{
	protected int turn;
	/// <summary>
	/// Starts at 0 while turn starts at 1, and SpendTurn raises both by one.
	/// </summary>
	protected int spendTurn;
	/// <summary>
	/// Counts only the SpendTurn calls made while StageManager reports a boss stage.
	/// </summary>
	protected int bossTurn;
	protected int enemyTurn;	// 敵ターンの回数（１体以上でも１カウント）
	protected Dictionary<string, EnemyAttackTurn> enemyTurnDictionary;
	/// <summary>
	/// Zero means no card is lit; LightAttackPlayerIcon stores the lit place and
	/// ExtinguishAttackPlayerIcon sets it back to 0.
	/// </summary>
	protected int tempPlayerNo;		// 攻撃を開始したプレイヤー
	protected abstract void OnInit();
	public abstract void SetPlayerTurnInfo();
	public abstract bool IsEnemyAlive();
	public abstract GameObject GetAttackPlayer();
	public abstract BasicCharacterData GetAttackPlayerData();
	public abstract int GetCurrentPlayerIndex();

	public void Init(){
		this.turn = 1;
		this.spendTurn = 0;
		// Starts at 1 here, but ResetEnemyTurn sets it to 0.
		this.enemyTurn = 1;
		this.bossTurn = 0;
		OnInit();
		SetPlayerTurnInfo();
		SetEnemyTurnInfo();
	}

	/// <summary>
	/// 敵のターン情報をの初期化
	/// </summary>
	public virtual void SetEnemyTurnInfo()
	{
		Dictionary<string, EnemyModelBean> enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();

		foreach(KeyValuePair<string, EnemyModelBean> pair in enemyModelDictionary)
		{
			EnemyModelBean enemyModelBean = pair.Value;
			MonsterData monsterData = enemyModelBean.MonsterData;
			// Shields get no attack timer, so they never make IsEnemyTurn true or appear in the
			// attacker list.
			if (monsterData is ShieldData){
				continue;
			}
			// Keyed by body name: an entry already present is kept, so a second call adds only new
			// names, and two bodies with the same name share the first one's timer.
			if (!this.enemyTurnDictionary.ContainsKey(enemyModelBean.Body.name))
			{
				this.enemyTurnDictionary.Add(enemyModelBean.Body.name, enemyModelBean.MonsterData.EnemyAttackTurn);
			}
		}
	}
	public Dictionary<string, EnemyAttackTurn> GetEnemyTurnDictionary()
	{
		// Returns the live dictionary, so a caller's changes show up in every loop of this class.
		return this.enemyTurnDictionary;
	}
	
	public void SpendTurn()
	{
		this.turn++;
		this.spendTurn++;
		this.enemyTurn++;
		// The hook runs after the counters have risen, so an override sees the new turn value.
		UpdatePlayerTurn();

		if(StageManager.GetInstance().IsBossStage())
			bossTurn++;
	}
	protected virtual void UpdatePlayerTurn()
	{
	}
	public void SpendEnemyTurn()
	{
		foreach(KeyValuePair<string, EnemyAttackTurn> pair in this.enemyTurnDictionary)
		{
			// Advances each enemy's own timer, which is separate from the enemyTurn field that
			// SpendTurn raises.
			pair.Value.SpendTurn();
		}
	}
	public void ResetEnemysTurn()
	{
		foreach(KeyValuePair<string, EnemyAttackTurn> pair in enemyTurnDictionary)
		{
			pair.Value.ResetTurn();
		}
	}

	/// <summary>
	/// すべての敵のターンを逆行させる（判定ターンでファンブルが発生した時）
	/// </summary>
	public void ReverseEnemysTurn(int subNum)
	{
		foreach(KeyValuePair<string, EnemyAttackTurn> pair in enemyTurnDictionary)
		{
			pair.Value.ReverseEnemyTurn(subNum);
		}
	}

	public int GetBossTurnNum()
	{
		return bossTurn;
	}
	public int GetCurrentTurn()
	{
		return this.turn;
	}
	public bool IsEnemyTurn()
	{
		// Returns true as soon as any one enemy reports an attack turn; an empty dictionary gives
		// false.
		foreach(KeyValuePair<string, EnemyAttackTurn> pair in enemyTurnDictionary)
		{
			EnemyAttackTurn enemyTurnInfo = pair.Value;
			if(enemyTurnInfo.IsAttackTurn()){
				return true;
			}
		}
		return false;
	}
	public List<string> GetAttackEnemyNameList()
	{
		List<string> attackEnemyNameList = new List<string>();
		foreach(KeyValuePair<string, EnemyAttackTurn> pair in enemyTurnDictionary)
		{
			EnemyAttackTurn enemyTurnInfo = pair.Value;
			if(enemyTurnInfo.IsAttackTurn()){
				// Names come out in dictionary enumeration order; the list is empty when no enemy
				// attacks.
				attackEnemyNameList.Add(pair.Key);
			}
		}

		return attackEnemyNameList;
	}

	/// <summary>
	/// 必殺技のターンを加算する
	/// </summary>
	public void AddSpecialTurn()
	{
		for(int j = 0; j < UserModelManager.GetInstance().GetPlayerModelList().Count; j++) {
			CharacterModelBean characterModelBean = UserModelManager.GetInstance().GetPlayerModelList()[j];
			BasicCharacterData userdata = characterModelBean.CharacterData;
			userdata.Turn++;

			// Runs once per player, inside the loop, after that player's Turn has risen.
			OnAddSpecialTurn();
		}
	}

	protected virtual void OnAddSpecialTurn() {}

	/// <summary>
	/// 必殺技までのターン数を取得し、チェックバーに反映する。
	/// </summary>
	public void ShowSpecialTurn()
	{
		for(int j = 0; j < UserModelManager.GetInstance().GetPlayerModelList().Count; j++) {
			CharacterModelBean characterModelBean = UserModelManager.GetInstance().GetPlayerModelList()[j];
			BasicCharacterData userdata = characterModelBean.CharacterData;

			// Slots are one-based (j + 1) and the value is turns left, SpecialTurn - Turn, which
			// reaches zero or goes negative once the special is ready; for example SpecialTurn 5
			// and Turn 3 shows 2.
			if(ScreenBattle.Instance)
				ScreenBattle.Instance.SetMainMenuSSTurn(j + 1, userdata.SpecialTurn - userdata.Turn);
		}
	}

	// 次に攻撃するプレイヤーの場所(placeNo)を取得
	private int GetNextIconNo(bool showNext = false)
	{
		// Turns the zero-based index into a place; with showNext, index 3 gives place 4, then 5,
		// which wraps to 1.
		int placeNo = GetCurrentPlayerIndex() + 1;		//現在攻撃中のプレイヤーの場所(placeNo)を取得

		// ダメージ予測時次の操作プレイヤー予測
		if (showNext) {
			placeNo++;
			if (placeNo > 4) {
				placeNo = 1;
			}
		}
		return placeNo;
	}

	// 1つ前に攻撃したプレイヤーの場所(placeNo)を取得
	private int GetPrevIconNo()
	{
		// 次に攻撃するプレイヤーの場所(placeNo)を取得
		int placeNo = this.GetCurrentPlayerIndex() + 1;
		
		// 1つ前のプレイヤー場所を取得
		placeNo--;
		// After the +1 and -1 the value equals the zero-based index, read as the previous place;
		// index 0 wraps to place 4, and index 2 gives place 2.
		if(placeNo == 0){
			// 場所は１始まり。0が来たら前は4番目のプレイヤー
			return 4;
		}
		
		return placeNo;
	}

	// 攻撃するプレイヤーのカードアイコンを光らせる
	public void LightAttackPlayerIcon(bool showNext = false)
	{
		// 1つ前の攻撃したプレイヤーの場所番号
		int prevPlaceNo = GetPrevIconNo();
		// Places run 1 to 4, so the player list needs at least four entries. The previous player's
		// data is passed on, so the switch-off check counts that player's Turn one lower.
		BasicCharacterData prevPlayerData = UserModelManager.GetInstance().GetPlayerModelList()[prevPlaceNo-1].CharacterData ;

		// 1つ前の攻撃者のアイコンが光っていたら光を消す
		ExtinguishAttackPlayerIcon(prevPlayerData);

		// 次の攻撃アイコンの場所番号を取得
		int no = GetNextIconNo(showNext);
		BasicCharacterData currentPlayerData = UserModelManager.GetInstance().GetPlayerModelList()[no-1].CharacterData ;

		// アイコン下のメーターを光らせる
		if(currentPlayerData.SpecialTurn - currentPlayerData.Turn <= 0){	// 必殺技使用可
			if(ScreenBattle.Instance)
				ScreenBattle.Instance.BlinkCardIcon(true, no);
		}else{																// 必殺技使用不可
			if(ScreenBattle.Instance)
				ScreenBattle.Instance.LambentCardIcon(true, no);
		}

		// カーソルをアイコンの下に持ってくる
		if(ScreenBattle.Instance)
			ScreenBattle.Instance.SetTankaGaugeCursorPosition(no);

		// 一時的に攻撃プレイヤーの場所番号を保持
		tempPlayerNo = no;
	}

	/// <summary>
	/// 攻撃するプレイヤーのカードアイコンを消灯させる
	/// </summary>
	public void ExtinguishAttackPlayerIcon(BasicCharacterData currentData = null)
	{
		BasicCharacterData nextPlayerData = null;
		// Without data, the check uses the current player at full Turn; with data, Turn counts one
		// lower, so SpecialTurn 5 and Turn 5 switches off the blink in the first case (0) and the
		// steady glow in the second (1).
		if(currentData == null){
			int no = GetNextIconNo();
			nextPlayerData = UserModelManager.GetInstance().GetPlayerModelList()[no-1].CharacterData;
		}else{
			nextPlayerData = currentData;
		}

		int specialTurn = nextPlayerData.SpecialTurn;
		int turn  = (currentData == null) ? nextPlayerData.Turn : nextPlayerData.Turn - 1;
		// Nothing is switched off when no card is lit, but tempPlayerNo is reset either way.
		if(tempPlayerNo > 0){
			if(specialTurn - turn <= 0){	// 必殺技使用可
				if(ScreenBattle.Instance)
					ScreenBattle.Instance.BlinkCardIcon(false, tempPlayerNo);
			}else{								// 必殺技不可
				if(ScreenBattle.Instance)
					ScreenBattle.Instance.LambentCardIcon(false, tempPlayerNo);
			}
		}
		tempPlayerNo = 0;
	}

	/// <summary>
	/// 気合ゲージ描画
	/// </summary>
	public void ShowKiaiGauge(bool showNext = false)
	{
		BasicCharacterData playerData = GetAttackPlayerData();

		// ダメージ予測時次の操作プレイヤー予測
		if (showNext) {
			// Unlike the place numbers, this wraps the zero-based index, so index 3 moves to 0.
			int characterIndex = GetCurrentPlayerIndex() + 1;
			if ( characterIndex > 3) {
				characterIndex = 0;
			}
			
			playerData = UserModelManager.GetInstance().GetPlayerModelList()[characterIndex].CharacterData;
		}

		int turn = playerData.Turn;

		// A ready special fills the gauge: turn becomes GameConst.MaxKiaiGaugeLen instead of the
		// player's count, and the gauge receives turn - 1 and turn.
		if(playerData.SpecialTurn - playerData.Turn <= 0){
			turn = GameConst.MaxKiaiGaugeLen;
		}

		if(ScreenBattle.Instance)
			ScreenBattle.Instance.ChangeTankaGauge(playerData.SpecialTurn, turn-1, turn);
	}

	public int GetCurrentEnemyTurn()
	{
		return this.enemyTurn;
	}
	public void ResetEnemyTurn()
	{
		this.enemyTurn = 0;
	}
}
