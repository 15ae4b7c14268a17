/*
 * Runs multiplayer turns on top of ATurnManagerBase through one shared instance. Player order
 * comes from NetworkMultiPlay.PlayerCharacters, while the current player index is read from the
 * Photon sync data instead of being stored here. Enemy attack turns sit in enemyTurnDictionary,
 * which SyncEnemyTurnInfo rebuilds from the survivors that SyncEnemy reports and RemoveEnemy trims
 * one name at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;

/// <summary>
/// Turnの管理を行う
/// </summary>
public class NetworkMultiTurnManager : ATurnManagerBase {

	/// <summary>
	/// コンストラクタ
	/// </summary>
	private NetworkMultiTurnManager() { }

	private static NetworkMultiTurnManager instance = new NetworkMultiTurnManager();

	// プレイヤーターン順リスト
	private List<NtPlayer> playerTurnList;

	private List<Character> playerCharaList;

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static NetworkMultiTurnManager GetInstance() {
		return NetworkMultiTurnManager.instance;
	}

	/// <summary>
	/// このクラス毎の初期化処理
	/// </summary>
	protected override void OnInit() {
		// Starts each battle with empty enemy turns and player lists.
		enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();

		playerTurnList = new List<NtPlayer>();

		playerCharaList = new List<Character>();
	}

	/// <summary>
	/// プレイヤー用のターン情報をセットする
	/// </summary>
	public override void SetPlayerTurnInfo() {
		// Appends without clearing; OnInit is what empties these lists.
		foreach (NtPlayer player in NetworkMultiPlay.PlayerCharacters) {
			playerTurnList.Add(player);
			playerCharaList.Add(player.GetCharacter());
		}
	}

	/// <summary>
	/// 生きてるモンスターがいるかどうかを取得
	/// </summary>
	public override bool IsEnemyAlive() {

		// 敵がエリアにいない場合falseを返す
		if(enemyTurnDictionary.Count == 0) {
			return false;
		}

		// シールドは含まない
		Dictionary<string, NetworkMultiMonsterController> monsterControllerDictionary =
				MonsterDataManager.GetInstance().GetNtMultiControllerDictionary();
		// Returns true on the first monster whose controller is in any other state; no entries, or
		// only skipped ones, give false.
		foreach(KeyValuePair<string, EnemyAttackTurn> kvp in enemyTurnDictionary) {
			if(monsterControllerDictionary.ContainsKey(kvp.Key)) {
				NetworkMultiMonsterController mc = monsterControllerDictionary[kvp.Key];

				if(mc != null) {
					// CommitDead, Dead and WaitDead count as not alive; a monster with no controller is
					// skipped, and so are shields.
					if(mc.GetMyState() != MultiMonsterState.CommitDead &&
							mc.GetMyState() != MultiMonsterState.Dead &&
							mc.GetMyState() != MultiMonsterState.WaitDead) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// プレイヤーターン数を更新する
	/// </summary>
	protected override void UpdatePlayerTurn() {
		// Writes the current character index into the shared sync data, which
		// GetCurrentPlayerIndex reads back.
		Toolbox.PhotonStateManager.MultiplayBattleSyncData.Player = GetCurrentCharacterIndex();
	}

	/// <summary>
	/// 攻撃を受けるキャラクターを取得します
	/// </summary>
	public override GameObject GetAttackPlayer() {
		List<CharacterModelBean> playerModelBeanList = UserModelManager.GetInstance().GetPlayerModelList();
		// Indexes the player models by the synced player index.
		CharacterModelBean model = playerModelBeanList[GetCurrentPlayerIndex()];
		return model.Body;
	}

	public void ResetEnemyTurnInfo() {
		// Discards the current turns and refills them through the base SetEnemyTurnInfo.
		enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();
		SetEnemyTurnInfo();
	}

	public void SyncEnemyTurnInfo(List<string> aliveList) {
		enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();
		Dictionary<string, EnemyModelBean> enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		foreach(string name in aliveList) {
			// Shields are left out. Every other name must exist in the model dictionary, and the
			// stored value is that monster's own EnemyAttackTurn object.
			if(name.StartsWith(GameConst.ShieldNamePrefix)) {
				continue;
			}
			enemyTurnDictionary.Add(name, enemyModelDictionary[name].MonsterData.EnemyAttackTurn);
		}

	}

	/// <summary>
	/// 防御を行う際のプレイヤーのステータスを取得
	/// </summary>
	public override BasicCharacterData GetAttackPlayerData() {
		List<CharacterModelBean> playerModelBeanList = UserModelManager.GetInstance().GetPlayerModelList();
		return playerModelBeanList[GetCurrentPlayerIndex()].CharacterData;
	}

	/// <summary>
	/// プレイヤーの人数を取得する
	/// </summary>
	public int GetPlayerListCount() {
		return playerTurnList.Count;
	}

	/// <summary>
	/// プレイヤーの順番を取得する
	/// </summary>
	public override int GetCurrentPlayerIndex() {
		return Toolbox.PhotonStateManager.MultiplayBattleSyncData.Player;
	}
	/// <summary>
	/// キャラクターの順番を取得する
	/// </summary>
	public int GetCurrentCharacterIndex() {
		// ConvertTurnNum gives a 1-based slot, so subtracting 1 makes it zero-based: 1 becomes
		// index 0.
		return EnemyTurnTextManager.GetInstance().ConvertTurnNum(playerTurnList.Count, GetCurrentTurn()) - 1;
	}
	public bool IsMyTurn() {
		return Toolbox.PhotonStateManager.IsPlayerMe;
	}

	/// <summary>
	/// 特攻のターンを足します
	/// </summary>
	protected override void OnAddSpecialTurn() {
	}

	/// <summary>
	/// 指定された敵を消します
	/// </summary>
	/// <param name="name"></param>
	public void RemoveEnemy(string name) {
		// Unknown names are ignored.
		if(enemyTurnDictionary.ContainsKey(name)) {
			enemyTurnDictionary.Remove(name);
		}
	}
}
