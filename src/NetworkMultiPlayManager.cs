/*
 * Keeps a multiplayer battle in step between the host and the other clients. A shared seed drives
 * a repeatable list of damage-floor directions and is also passed to WarpController, so peers with
 * the same seed draw the same values. On the host, GetMultiPlayBattleSyncData packs player,
 * monster and item positions, HP and attack-turn state into one snapshot. On a receiver,
 * ApplyMultiPlayCharacterSyncData writes that snapshot back and calls SyncEnemy to remove, rebuild
 * or correct monsters and shields, using two dictionaries that record where enemies died and
 * shields broke. The remaining methods drive player number labels, name cards and attack-turn
 * cut-ins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Mirabex.Data;

public class NetworkMultiPlayManager : MonoBehaviour {

	private NetworkMultiPlayManager() {}
	/// <summary>
	/// The one shared instance; every caller, including SyncEnemy's own AddDeadEnemy and
	/// AddBrokenShield calls, goes through GetInstance to reach it.
	/// </summary>
	private static NetworkMultiPlayManager instance = new NetworkMultiPlayManager();
	
	/// <summary>
	/// Set by SetSeed or GenerateSeed and copied into every host snapshot.
	/// </summary>
	private int seed;
	/// <summary>
	/// Holds 128 values drawn in order from the seeded generator; index is the next read position.
	/// Only MakeDirectionList fills it, so a seed must be set before any direction is read.
	/// </summary>
	private List<int> dwallDirectionList;
	private int index;
	
	/// <summary>
	/// Keyed by enemy object name; holds the last position, rotation and HP gauge number recorded
	/// when that enemy was removed, so SyncEnemy can rebuild it in the same place.
	/// </summary>
	private Dictionary<string, EnemyReviveBean> deadEnemyDict = new Dictionary<string, EnemyReviveBean>();
	/// <summary>
	/// Same role as deadEnemyDict, for shields, keyed by shield name.
	/// </summary>
	private Dictionary<string, ShieldReviveBean> brokenShieldDict = new Dictionary<string, ShieldReviveBean>();

	// ダメージ床のDirection用リストの作成
	private void MakeDirectionList() {
		// index初期化
		dwallDirectionList = new List<int>();
		// Resetting index here means every new seed restarts the reads from the first value.
		index = 0;
		// Seeding Unity's global generator makes the 128 draws identical on every peer using the
		// same seed; it also resets the sequence seen by any other UnityEngine.Random user.
		UnityEngine.Random.seed = seed;
		for(int count = 0; count < 128; count++) {
			// The integer overload excludes the upper bound, so each value is 1, 2, 3 or 4.
			int value = UnityEngine.Random.Range(1, 5);
			dwallDirectionList.Add(value);
		}

	}

	// インスタンスを取得
	public static NetworkMultiPlayManager GetInstance() {
		return instance;
	}

	// ダメージ床の進行方向を取得
	public int GetDamageWallDirectionRandomValue() {
		// Returns the current entry, then advances. With 128 entries, reading index 127 moves
		// index to 128; 128 + 1 > 128, so it wraps to 0 and the sequence repeats. Reading index
		// 126 moves it to 127, which is still read next.
		int value = dwallDirectionList[index];
		index++;
		if(index+1 > dwallDirectionList.Count) {
			index = 0;
		}
		return value;
	}

	// シードをセットする
	public void SetSeed(int seed) {
		this.seed = seed;
		MakeDirectionList();
		// The same seed goes to WarpController after the direction list is rebuilt.
		WarpController.Instance.Init(this.seed);
	}

	// シードを取得
	public int GetSeed() {
		return this.seed;
	}

	// シードの生成
	public void GenerateSeed() {
		// Ticks is a long; the cast keeps its low 32 bits, so the seed can be negative.
		this.seed = (int)DateTime.Now.Ticks;
		MakeDirectionList();
		WarpController.Instance.Init(this.seed);
	}

	// 死んだ敵の座標を追加
	public void AddDeadEnemy(string name, Vector3 position, Vector3 rotation, int hpGaugeNo) {


		// Records nothing unless name equals GameConst.EnemyNamePrefix plus an index into the
		// current area's EnemyBeanList. For example, the prefix followed by 2 takes EnemyId and
		// type from entry 2.
		EnemyReviveBean bean = null;
		AreaBean Temp = StageManager.GetInstance().GetCurrentAreaBean();
		for(int i = 0; i < Temp.EnemyBeanList.Count; i++) {
			StageEnemyBean seb = Temp.EnemyBeanList[i];
			string enemyName = GameConst.EnemyNamePrefix + i;
			if(enemyName.Equals(name)) {
				bean = new EnemyReviveBean();
				bean.Name = enemyName;
				bean.EnemyId = seb.EnemyId;
				bean.EnemyType = seb.EnemyInfo.Type;
				bean.Position = new Vector3d(position);
				bean.Rotation = new Vector3d(rotation);
				bean.HpGaugeNo = hpGaugeNo;
				// A second record for the same name replaces the first instead of throwing on a
				// duplicate key.
				if(deadEnemyDict.ContainsKey(enemyName)) {
					deadEnemyDict[enemyName] = bean;
				}
				else {
					deadEnemyDict.Add(enemyName, bean);
				}
			}
		}
	}

	//破壊された盾を追加
	public void AddBrokenShield(string name, Vector3 position, Vector3 rotation) {
		// A name matches only if it is GameConst.ShieldNamePrefix plus a number below the
		// ShieldNum of a boss in the current area. Every boss is checked, so with several bosses
		// the same name can match more than once and just overwrites.
		ShieldReviveBean bean = null;
		AreaBean Temp = StageManager.GetInstance().GetCurrentAreaBean();
		for(int i = 0; i < Temp.EnemyBeanList.Count; i++) {
			StageEnemyBean seb = Temp.EnemyBeanList[i];
			// Only boss entries are checked for shields; MakeMonster builds the boss data to read
			// ShieldNum, and the cast expects boss types to produce BasicBossData.
			if( seb.EnemyInfo.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss){
				//ボスが持っている盾の最大数を確認します
				MonsterData md = DataConverter.GetInstance().MakeMonster(seb.EnemyId, seb.EnemyInfo.Type);
				BasicBossData bassBossdata = (BasicBossData)md;
				for (int j = 0; j < bassBossdata.ShieldNum; j++){
					
					string enemyName = GameConst.ShieldNamePrefix + j;
					if (name.Equals(enemyName)) {
						bean = new ShieldReviveBean();
						bean.Name = enemyName;
						//盾(敵以外)のものは-1 がセットされます
						bean.EnemyId = -1;
						bean.Position = new Vector3d(position);
						bean.Rotation = new Vector3d(rotation);
						if (brokenShieldDict.ContainsKey(enemyName)) {
							brokenShieldDict[enemyName] = bean;
						} else {
							brokenShieldDict.Add(enemyName, bean);
						}
					}
			  }
			}
		}
	}

	// 座標管理辞書の初期化
	public void ClearDeadEnemy() {
		// Replaces the dictionary with a new one; anyone still holding the old one keeps the old
		// records.
		deadEnemyDict = new Dictionary<string, EnemyReviveBean>();
	}

	//盾の座標管理辞書の初期化
	public void ClearBrokenShield() {
		brokenShieldDict = new Dictionary<string, ShieldReviveBean>();
	}

	// ホストの同期用データを作成
	public MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> GetMultiPlayBattleSyncData() {
		// Players and monsters share BattleCharacters, keyed by GameObject name, so names must be
		// unique across both or Add throws. Receivers look every entry up by those same names.
		MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> battleSyncData = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
		// プレイヤーの同期情報を作成
		MakeMultiPlayCharacterSyncData(battleSyncData);
		// モンスターの同期情報を作成
		MakeMultiPlayMonsterSyncData(battleSyncData);
		// アイテムの同期情報を作成
		MakeMultiPlayItemSyncData(battleSyncData);
		// 現在のターンの更新
		battleSyncData.Player = NetworkMultiTurnManager.GetInstance().GetCurrentCharacterIndex();
		// HPの更新
		battleSyncData.Hp = HpManager.GetInstance().GetCurrentHp();
		// シードの更新
		battleSyncData.Seed = seed;

		return battleSyncData;
	}



	public MultiplayBattleStopData GetMultiPlayBattleStopData() {
		// Carries only the synced player index.
		return new MultiplayBattleStopData() {
			Player = NetworkMultiTurnManager.GetInstance().GetCurrentPlayerIndex()
		};
	}


	/// <summary>
	/// プレイヤーの同期情報を作成
	/// </summary>
	private void MakeMultiPlayCharacterSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict) {
		if(dict == null) {
			dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
		}
		// Each player model adds its position, current HP and special-turn count.
		// ApplyMultiPlayCharacterSyncData expects an entry for every local player body name.
		List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
		foreach(CharacterModelBean temp in list) {
			MultiplayCharacterData mpc = new MultiplayCharacterData(new Vector3d(temp.Body.transform.position),
				temp.CharacterData.CurrentHp,
				temp.CharacterData.SpecialTurn
			);
			dict.BattleCharacters.Add(temp.Body.name, mpc);
		}

	}

	/// <summary>
	/// モンスターの情報を作成
	/// </summary>
	private void MakeMultiPlayMonsterSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict) {
		if(dict == null) {
			dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
		}
		Dictionary<string, EnemyModelBean>  enemyDict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		foreach(KeyValuePair<string, EnemyModelBean> temp in enemyDict) {
			EnemyModelBean emb = temp.Value;
			Vector3d position = new Vector3d(emb.Body.transform.position);
			// Shield heights are sent as 0.
			if(emb.MonsterData is ShieldData) {
				position.y = 0;
			}
			// Shields have no attack-turn data, so they send a one-element array holding 0 with
			// index 0. Other monsters send their own SpendTurnList and Index, which SyncEnemy
			// copies onto receivers.
			int[] spendTurnList = new int[1];
			int index = 0;
			if(!(emb.MonsterData is ShieldData)) {
				spendTurnList = emb.MonsterData.EnemyAttackTurn.SpendTurnList;
				index = emb.MonsterData.EnemyAttackTurn.Index;
			}
			MultiplayCharacterData mpc = new MultiplayCharacterData(position,
				emb.MonsterData.CurrentHp,
				spendTurnList,
				index);
			dict.BattleCharacters.Add(emb.Body.name, mpc);
		}
	}

	/// <summary>
	/// アイテムの情報を作成
	/// </summary>
	private void MakeMultiPlayItemSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict) {
		if(dict == null) {
			dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
		}
		Dictionary<string, ItemModelBean> itemDict = ItemManager.GetInstance().GetCurrentItemDictionary();
		foreach(KeyValuePair<string, ItemModelBean> temp in itemDict) {

			ItemModelBean imb = temp.Value;
			// Each item sends its name, position, item Id, a fixed count of 1 and its IsNew flag,
			// keyed like ItemManager's dictionary.
			MultiplayItemData mid = new MultiplayItemData(imb.Item.name,
				new Vector3d(imb.Item.transform.position),
				imb.ItemData.Id,
				1,
				imb.IsNew);
			dict.BattleItem.Add(temp.Key, mid);
		}
	}

	/// <summary>
	/// 敵の同期
	/// </summary>
	private void SyncEnemy(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> hostDict) {

		// Compares local enemy models with the host snapshot and sorts names into removeNameList
		// (local only, or a boss the host has at 0 HP or below), makeNameList (host only) and
		// selectNameList (on both sides). All lists are filled before any model is created or
		// killed, so the scans see one consistent state.
		AreaBean Temp = StageManager.GetInstance().GetCurrentAreaBean();

		Dictionary<string, EnemyModelBean> ModelDict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();

		List<string> makeNameList = new List<string>();
		List<string> removeNameList = new List<string>();
		List<string> selectNameList = new List<string>();

		// まずは倒れているボスがいないか
		foreach(KeyValuePair<string, EnemyReviveBean> kvp in deadEnemyDict) {
			EnemyModelBean emb = MonsterModelManager.GetInstance().GetEnemyModelBean(kvp.Key);
			if(emb != null) {
				if(emb.MonsterData is BossData) {//ボスが間違っていたら死
					NetworkMultiMonsterController mc = MonsterDataManager.GetInstance().GetNtMultiMonsterController(kvp.Key);
					if(hostDict.BattleCharacters.ContainsKey(kvp.Key) && hostDict.BattleCharacters[kvp.Key].HP > 0) {//ホストのリストに居て死んでいないのに.
						if(mc.GetMyState() == MultiMonsterState.WaitDead || mc.GetMyState() == MultiMonsterState.EndForceRun) {//死んでいる
							MonsterModelManager.GetInstance().RemoveEnemyModelBean(kvp.Key);
							// Fetched again so the name checks below no longer see the removed
							// boss.
							ModelDict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
							GameObject.Destroy(emb.Body);
						}
					}
				}
			}

		}

		// One placeholder per shield of every boss in the area, used only for the count. Two
		// bosses with 3 shields each give names ending 0 to 5.
		List<StageEnemyBean> tempBossShieldBeanList = new List<StageEnemyBean>();
		for(int i = 0; i < Temp.EnemyBeanList.Count; i++ ) {
			StageEnemyBean seb = Temp.EnemyBeanList[i];
			if(seb.EnemyInfo.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss ) {
				//ボスが持っている盾の最大数を確認します
				MonsterData md = DataConverter.GetInstance().MakeMonster(seb.EnemyId, seb.EnemyInfo.Type);
				BasicBossData bassBossdata = (BasicBossData)md;
				for(int j = 0; j < bassBossdata.ShieldNum; j++) {
					QuestMapParamUnit.MapEnemyInfo MapEnemyInfo = new QuestMapParamUnit.MapEnemyInfo();
					MapEnemyInfo.EnemyMId = -1;
					StageEnemyBean bossShieldData = new StageEnemyBean(MapEnemyInfo, Vector3.zero, Vector3.zero);
					tempBossShieldBeanList.Add(bossShieldData);
				}
			}
		}

		//盾の数ループ
		for(int i = 0; i < tempBossShieldBeanList.Count; i++) {
			string enemyName = GameConst.ShieldNamePrefix + i;
			// The three checks are mutually exclusive; a name missing on both sides is skipped.
			if(ModelDict.ContainsKey(enemyName) && !hostDict.BattleCharacters.ContainsKey(enemyName)) {//ホストにいないので消す
				removeNameList.Add(enemyName);

			}
			if(!ModelDict.ContainsKey(enemyName) && hostDict.BattleCharacters.ContainsKey(enemyName)) {//ホストにいるので作る
				makeNameList.Add(enemyName);

			}
			if(ModelDict.ContainsKey(enemyName) && hostDict.BattleCharacters.ContainsKey(enemyName)) {//両方にいる
				// A boss the host reports at 0 HP or below is removed even though both sides have
				// it; anything else on both sides is kept so its HP and turns can be corrected.
				EnemyModelBean emb = ModelDict[enemyName];
				// ボスが倒れていたら死んだんだ…
				if(emb.MonsterData is BossData && hostDict.BattleCharacters[enemyName].HP <= 0) {
					removeNameList.Add(enemyName);
				}
				else {
					selectNameList.Add(enemyName);
				}
			}
		}

		//MONSTERの数ループ
		for(int i = 0; i < Temp.EnemyBeanList.Count; i++) {
			// Uses the same prefix-plus-index naming that AddDeadEnemy matches.
			string enemyName = GameConst.EnemyNamePrefix + i;
			if(ModelDict.ContainsKey(enemyName) && !hostDict.BattleCharacters.ContainsKey(enemyName)) {//ホストにいないので消す
				removeNameList.Add(enemyName);

			}
			if(!ModelDict.ContainsKey(enemyName) && hostDict.BattleCharacters.ContainsKey(enemyName)) {//ホストにいるので作る
				makeNameList.Add(enemyName);

			}
			if(ModelDict.ContainsKey(enemyName) && hostDict.BattleCharacters.ContainsKey(enemyName)) {//両方にいる
				EnemyModelBean emb = ModelDict[enemyName];
				// ボスが倒れていたら死んだんだ…
				if(emb.MonsterData is BossData && hostDict.BattleCharacters[enemyName].HP <= 0) {
					removeNameList.Add(enemyName);
				}
				else {
					selectNameList.Add(enemyName);
				}
			}
		}
		// 選ばれし勇者たちを放とう
		foreach(string name in makeNameList) {
			// 盾が消えてる
			if(brokenShieldDict.ContainsKey(name)) {
				ShieldReviveBean revive = brokenShieldDict[name];
				Shield shield = new Shield();
				// The rebuilt shield is given int.MaxValue both here and in ShieldManager's info.
				shield.SetParameter(int.MaxValue);
				GameObject enemy = Toolbox.ObjectManager.CreateObject("Item16_01") as GameObject;
				enemy.name = revive.Name;
				enemy.transform.position = (Vector3)revive.Position;
				enemy.transform.eulerAngles = (Vector3)revive.Rotation;
				ShieldController ec = enemy.AddComponent<ShieldController>();
				ec.SetParameter(shield);
				// シールド
				int shieldNo = int.Parse(name.Substring(name.Length - 1));
				ShieldManager.GetInstance().AddShieldObject(shieldNo, enemy);
				ShieldManager.GetInstance().AddShieldInfo(shieldNo, int.MaxValue);
				EnemyModelBean emb = new EnemyModelBean(shield, enemy, enemy);
				//モデルマネージャーに　ポン
				MonsterModelManager.GetInstance().AddEnemyModel(name, emb);
			}
			//体が消えてる
			if(deadEnemyDict.ContainsKey(name)) {
				EnemyReviveBean revive = deadEnemyDict[name];
				// Monster data is rebuilt from the saved EnemyId and type; body, head, scale,
				// gauges, animation and controller are then set up again before registration.
				MonsterData md = DataConverter.GetInstance().MakeMonster(revive.EnemyId, revive.EnemyType);

				// モデル作成
				GameObject enemy = Toolbox.ObjectManager.LoadAndTextureChange(
						string.Format(
								"Body{0}{1:d2}{2}",
								DataCharacterUtility.CharacterSpType(md.ModelSp),
								md.BodyId,
								DataCharacterUtility.IsCharacterSpType(md.ModelSp) ?
								string.Empty :
								DataCharacterUtility.CharacterBodyType(md.BodyType)
						),
						md.BodyColorTexture
				);

				GameObject head = Toolbox.ObjectManager.LoadAndTextureChange(
						string.Format(
								"Head{0}{1:d2}",
								DataCharacterUtility.CharacterSpType(md.ModelSp),
								md.HeadId
						),
						md.HeadColorTexture
				);

				// The accessory is placed at zero offset under the head's "acs" child; if the head
				// has no such child, the accessory is destroyed.
				if(DataCharacterUtility.IsDownloadAccessory(md.ModelAccessory)) {
					GameObject MODELACS = Toolbox.ObjectManager.CreateObject(string.Format("ModelAccessory{0:00}", DataCharacterUtility.DownloadAccessory(md.ModelAccessory))) as GameObject;
					Transform ACS = head.transform.FindChild("acs");
					if(ACS != null) {
						MODELACS.transform.parent = ACS;
						MODELACS.transform.localPosition = Vector3.zero;
					}
					else {
						DestroyObject(MODELACS);
					}
				}

				Transform HEAD_BONE = enemy.transform.FindChild("reference/root/spine/head");
				// The head follows the body's head bone at zero offset.
				head.transform.parent = HEAD_BONE;
				head.transform.localPosition = Vector3.zero;

				enemy.name = revive.Name;
				enemy.transform.position = (Vector3)revive.Position;
				enemy.transform.eulerAngles = (Vector3)revive.Rotation;
				enemy.tag = TagManager.GetInstance().GetTagName(Tag.Enemy);

				float temp;
				// The head's local scale is HeadScale divided by BodyScale, so inside the scaled
				// body it ends at HeadScale: body 1.25 with head 1 gives 0.8.
				temp = 1.0f / md.BodyScale * md.HeadScale;
				enemy.transform.localScale = new Vector3(md.BodyScale, md.BodyScale, md.BodyScale);
				head.transform.localScale = new Vector3(temp, temp, temp);

				Vector3 enemyScale = enemy.transform.localScale;
				Vector3 headScale = head.transform.localScale;
				Vector3 debugScale = Toolbox.DebugManager.BattleCharacterScale;
				// Keeps the head scale set just above, so HeadScale and the inverse BodyScale apply
				// once: body 2 and head 1.5 stay at 0.75.
				temp = headScale.x;
				// The debug scale multiplies only the body, axis by axis.
				enemy.transform.localScale = new Vector3(enemyScale.x * debugScale.x, enemyScale.y * debugScale.y, enemyScale.z * debugScale.z);
				head.transform.localScale = new Vector3(temp, temp, temp);

				//重力場が有効なら
				if(0 < md.GravityRadius) {
					//重力GameObjectを生成
					GameObject PrefabObj = Toolbox.ObjectManager.CreateObject("e0410") as GameObject;
					//子化し、ポジション初期化
					PrefabObj.transform.parent = enemy.transform;
					// Zero local position and identity rotation center the gravity object on the
					// enemy.
					PrefabObj.transform.localPosition = Vector3.zero;
					PrefabObj.transform.localRotation = UnityEngine.Quaternion.identity;
				}


				// 復活モンスターが墓場からたちあがる。
				enemy.transform.parent = Container.ScreenBattle.transform;

				// Marks this data as brought back through sync rather than normal spawning.
				md.ForceRevived = true;

				// The EnemyMaker helpers take dictionaries, so a one-entry dictionary feeds them
				// this enemy before it is registered.
				Dictionary<string, EnemyModelBean> dict = new Dictionary<string, EnemyModelBean>();
				EnemyModelBean emb = new EnemyModelBean(md, enemy, head);
				dict.Add(name, emb);

				if(md is MinnowData) { //ミニョン
					// HPゲージセット
					if(ScreenBattle.Instance) {
						// Minnows get their old HP gauge slot back: the slot from the dead record
						// is cleared and then bound to the new body.
						ScreenBattle.Instance.ClearEnemyHpGauge(revive.HpGaugeNo);
					}
					if(ScreenBattle.Instance) {
						ScreenBattle.Instance.SetEnemyHpGauge(enemy, revive.HpGaugeNo, (ScreenBattle.Attribute)md.Attribute);
					}
				}
				else if(md is BossData) { // ボス
					// HPゲージセット
					if(ScreenBattle.Instance) {
						ScreenBattle.Instance.bossName = ScreenBattle.BossName.Bantyou;
					}
					// For a Yellow current color the gauge shows Yellow then Red; otherwise it
					// shows the stage's current and next colors.
					ScreenBattle.GaugeColor gaugeColor = StageManager.GetInstance().GetCurrentBossHpGaugeColor();
					if(gaugeColor == ScreenBattle.GaugeColor.Yellow) {
						if(ScreenBattle.Instance) {
							ScreenBattle.Instance.ShowBossHpGauge(ScreenBattle.GaugeColor.Yellow, ScreenBattle.GaugeColor.Red);
						}
					}
					else {
						if(ScreenBattle.Instance) {
							ScreenBattle.Instance.ShowBossHpGauge(StageManager.GetInstance().GetCurrentBossHpGaugeColor(),
									StageManager.GetInstance().GetNextBossHpGaugeColor());
						}
					}
				}
				else if(md is MiddleBossData) { // 中ボス
					if(ScreenBattle.Instance) {
						ScreenBattle.Instance.bossName = ScreenBattle.BossName.Kyouteki;
					}
					ScreenBattle.GaugeColor gaugeColor = StageManager.GetInstance().GetCurrentBossHpGaugeColor();
					if(gaugeColor == ScreenBattle.GaugeColor.Yellow) {
						if(ScreenBattle.Instance) {
							ScreenBattle.Instance.ShowBossHpGauge(ScreenBattle.GaugeColor.Yellow, ScreenBattle.GaugeColor.Red);
						}
					}
					else {
						if(ScreenBattle.Instance) {
							ScreenBattle.Instance.ShowBossHpGauge(StageManager.GetInstance().GetCurrentBossHpGaugeColor(),
									StageManager.GetInstance().GetNextBossHpGaugeColor());
						}
					}
				}
				// アニメーションを付与
				Container.EnemyMaker.AddAnimation(dict);
				// コントローラー付与
				Container.EnemyMaker.AddNtMultiMonsterController(dict);
				//MaterialColorの変更用
				Container.EnemyMaker.AddChangeMaterialColor(dict);

				// モデルマネージャーに登録
				MonsterModelManager.GetInstance().AddEnemyModel(name, emb);

				if(md.BodyType == 4) {
					head.SetActive(false);
				}
				//選択された勇者へ
				selectNameList.Add(name);
			}
		}


		// 言い伝えの数だけ……
		foreach(string name in removeNameList){
			// ……逝け
			EnemyModelBean emb = ModelDict[name];
			// ForceDead is set before FroceDamageForSyncDead receives the current HP as its
			// damage. The body's position is then recorded so a later snapshot that still lists
			// the name can rebuild it.
			MonsterData monster = emb.MonsterData;
			monster.ForceDead = true;

			ModelDict[name].Body.SendMessage("FroceDamageForSyncDead",
					monster.CurrentHp);
			// 倒した後の座標を保存
			string setName = ModelDict[name].Body.name.Replace("(Clone)", string.Empty);
			// Only minnows have a gauge number, looked up by name without "(Clone)"; everything
			// else records -1.
			int gaugeNo = -1;
			if(monster is BasicMinnowData) { // ミニョン
				gaugeNo = EnemyHpGaugeManager.GetInstance().GetGaugeNo(setName);
			}

			// Shields go to brokenShieldDict and everything else to deadEnemyDict; the removed
			// name also leaves the turn dictionary.
			if(monster is BasicShieldData) { // 盾にも
				GetInstance().AddBrokenShield(name, ModelDict[name].Body.transform.position,
						ModelDict[name].Body.transform.eulerAngles);

			}else {
				GetInstance().AddDeadEnemy(setName, ModelDict[name].Body.transform.position,
					ModelDict[name].Body.transform.eulerAngles, gaugeNo);
			}
			NetworkMultiTurnManager.GetInstance().RemoveEnemy(name);
		}
		// 復活させた敵がいれば
		if(makeNameList.Count > 0)
		{
			// 辞書を取り直す
			ModelDict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		}
		// 生き残った君たちに質問（特に答える必要はない）
		foreach (string name in selectNameList) {
			// ほんと？　君たち本当に生き残ったと言えるの？
			EnemyModelBean emb = ModelDict[name];
			MonsterData monster = emb.MonsterData;
			// ホスト君は色々知ってるんだ……私の知らないくらい色々……
			MultiplayCharacterData hostDataeman = hostDict.BattleCharacters[emb.Body.name];

			// ホストの情報とHPが違う
			if(monster.CurrentHp != hostDataeman.HP) {
				// ホストの情報を受け入れましょ
				monster.CurrentHp = hostDataeman.HP;
				// ボスは特例で周囲に伝えられるのよ
				if(monster is BossData || monster is MiddleBossData) { // ボス
					EnemyHpGaugeManager.GetInstance().ResetBossHpGauge(monster.MaxHp, monster.CurrentHp);
				}
				else if(monster is MinnowData) {// ミニョン
					EnemyHpGaugeManager.GetInstance().ResetHpGauge(emb.Body.name, monster.MaxHp, monster.CurrentHp);
				}
			}
			// シールドじゃないよね？
			if(!(monster is ShieldData)) {
				// ほんとね？　間違ってないわよね。
				monster.EnemyAttackTurn.SpendTurnList = hostDataeman.SpendTurnList;
				monster.EnemyAttackTurn.Index = hostDataeman.AttackTurnIndex;
			}
		}
		// 誰が残ったか、記録しておきましょ
		NetworkMultiTurnManager.GetInstance().SyncEnemyTurnInfo(selectNameList);
	}

	/// <summary>
	/// プレイヤーの情報を同期
	/// </summary>
	public void ApplyMultiPlayCharacterSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict, bool syncShield = true) {
		//プレイヤのリストを取得
		List<CharacterModelBean> list = UserModelManager.GetInstance().GetPlayerModelList();
		// Each local player must appear in the snapshot, or the indexer throws. Order matters:
		// players, HP, enemies, enemy positions, shield anchor, items, turn, then the received
		// flag is cleared.
		foreach(CharacterModelBean temp in list) {//同期情報から該当するプレイヤ情報を取得
			MultiplayCharacterData mpc = dict.BattleCharacters[temp.Body.name];
			//情報をセット
			temp.Body.transform.position = (Vector3)new Vector3d(mpc.X, mpc.Y, mpc.Z);
			temp.CharacterData.SpecialTurn = mpc.SpecialTurn;
		}
		//HP情報の更新
		if(HpManager.GetInstance().GetCurrentHp() < dict.Hp) {
			// Moves HP by the difference. Local 80 and host 100 sends PlusHp 20; local 100 and
			// host 70 sends MinusHp 30 and then DecisionHp. Equal values do nothing.
			HpManager.GetInstance().SendMessage("PlusHp", dict.Hp - HpManager.GetInstance().GetCurrentHp());
		}else if(HpManager.GetInstance().GetCurrentHp() > dict.Hp) {
			HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetCurrentHp() - dict.Hp, SendMessageOptions.RequireReceiver);
			HpManager.GetInstance().SendMessage("DecisionHp", SendMessageOptions.RequireReceiver);
		}

		// 敵情報の更新
		SyncEnemy(dict);

		//盾があるか
		bool shield = false;


		//モンスターの情報を更新
		Dictionary<string, EnemyModelBean> dict2 = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		foreach(KeyValuePair<string, EnemyModelBean> kvp in dict2) {

			EnemyModelBean emb = kvp.Value;
			//ホストの同期情報にないので飛ばす
			if(!dict.BattleCharacters.ContainsKey(emb.Body.name)) {
				continue;
			}


			MultiplayCharacterData temp = dict.BattleCharacters[emb.Body.name];
			emb.Body.transform.position = (Vector3)new Vector3d(temp.X, temp.Y, temp.Z);
			// 盾だった
			if(emb.MonsterData is ShieldData) {
				shield = true;
			}
		}

		// 盾があったらポジション更新
		if(shield && syncShield) {
			Vector3d ShieldZeroPosition = Vector3d.zero;//シールドのゼロ座標値
			if(StageManager.GetInstance().IsBossStage()) {//ボスエリア
				List<EnemyModelBean> modelBossList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
				ShieldZeroPosition = new Vector3d(modelBossList[0].Body.transform.position);
			}else if(StageManager.GetInstance().IsMiddleBossStage()) {//中ボスエリア
				List<EnemyModelBean> modelMiddleBossList = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList();
				ShieldZeroPosition = new Vector3d(modelMiddleBossList[0].Body.transform.position);
			}
			ShieldManager.GetInstance().SetPosition(ShieldZeroPosition);
		}
		// アイテム同期
		ItemManager.GetInstance().SetHostItemOnStage(dict);

		//現在のターン情報を更新
		Toolbox.PhotonStateManager.MultiplayBattleSyncData.Player = dict.Player;

		// Cleared last, after every part of the snapshot has been applied.
		Toolbox.PhotonStateManager.ClearBattleSyncReceived();
	}

	// プレイヤーナンバーリストを初期化
	public void InitPlayerNumberList() {
		// Player numbers follow the order of NetworkMultiPlay.PlayerCharacters.
		playerNumberList = NetworkMultiPlay.PlayerCharacters.Select(p => p.PlayerNumber).ToList();

	}
	// プレイヤー名リストを初期化
	public void SetPlayerName() {
		List<NtPlayer> playersList = NetworkMultiPlay.PlayerCharacters;
		for (int i = 0; i < playersList.Count; i++) {
			var player = playersList[i];
			if (ScreenBattle.Instance) {
				// Name card slots are numbered from 1.
				ScreenBattle.Instance.SetCardIconPlayerName(player.UserName, i + 1);
			}
		}
	}
	// プレイヤーNO
	private List<int> playerNumberList = new List<int>();
	// プレイヤーNOをセット
	public void SetPlayerNumber(bool isShow) {
		// Filled on first use when empty. Entry i is paired with character model i, so both lists
		// are expected to be the same length.
		if (playerNumberList.Count == 0 ) {
			InitPlayerNumberList();
		}
		// プレイヤーキャラ達
		List<CharacterModelBean> characterBeans = UserModelManager.GetInstance().GetPlayerModelList();
		for (int i = 0; i < playerNumberList.Count; i++) {
			if (isShow) {
				if (ScreenBattle.Instance) {
					ScreenBattle.Instance.SetPlayerNumberOnCharacter(characterBeans[i].Body, playerNumberList[i], i + 1);
				}
			} else {
				if (ScreenBattle.Instance) {
					ScreenBattle.Instance.HidePlayerNumberOnCharacter(characterBeans[i].Body, i + 1);
				}
			}
		}
	}

	// 参加プレイヤーの人数（PCのみの人数）
	public int GetUniquePlayerNum() {
		// プレイヤー達
		List<NtPlayer> players = NetworkMultiPlay.PlayerCharacters;
		// Counts distinct UserIds, so one user with several characters counts once: users A, A, B
		// and C give 3.
		Dictionary<string,int> playerNumDic = new Dictionary<string, int>();

		foreach (var player in players) {
			if (!playerNumDic.ContainsKey(player.UserId)) {
				playerNumDic.Add(player.UserId, 1);
			}
		}

		return playerNumDic.Count;
	}

	// 操作キャラのアタックターンマークのカットインを出す
	public void ShowAttackTurnCutin() {
		// 自身のUserID
		string adImageId = UserStatus.UserId;
		// If the current character belongs to the local user, the player cut-in is shown.
		// Otherwise the code counts steps forward from the current index, wrapping past 3 to 0,
		// until it reaches a local character.
		if (NetworkMultiPlay.PlayerCharacters[NetworkMultiTurnManager.GetInstance().GetCurrentCharacterIndex()].UserId.Equals(adImageId)) {
			// 操作キャラがプレイヤー
			if (ScreenBattle.Instance) {
				ScreenBattle.Instance.ShowPlayerAttackTurnCutIn();
			}

		} else {
			// プレイヤーの情報
			List<NtPlayer> playersList = NetworkMultiPlay.PlayerCharacters;
			// 現在のキャラのインデックス
			int turnIndex = NetworkMultiTurnManager.GetInstance().GetCurrentCharacterIndex();
			
			// 操作権限のあるプレイヤーのインデックス
			int multiplayingPlayerIndex = 0;
			// For example, at turn index 2 with the local user owning index 0, indexes 2 and 3 are
			// passed, then 0 matches, giving 2. If no match is found in four steps, the result is
			// 4.
			for (int i = 0; i < 4; i++) {
				// ループ防止
				if (turnIndex > 3) {
					turnIndex = 0;
				}
				if (playersList[turnIndex].UserId.Equals(UserStatus.UserId)) {
					break;
				}
				multiplayingPlayerIndex++;
				turnIndex++;
			}
			// マルチプレイの画像表示
			if (ScreenBattle.Instance) {
				ScreenBattle.Instance.ShowMultiPlayerAttackTurnCutIn(multiplayingPlayerIndex);
			}

		}

	}
}
