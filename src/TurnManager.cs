/*
 * Tracks single-play turn order on top of ATurnManagerBase: enemy attack turns keyed by enemy name
 * and an ordered list of player body names. OnInit clears both collections, and SetPlayerTurnInfo
 * then fills the player list. The name returned by GetAttackPlayerName is the key the other
 * getters use to find the player's body or data in UserModelManager's list. Enemies leave the
 * dictionary through RemoveEnemy, so the dictionary's keys are the enemies still in play.
 */
using UnityEngine;
using static Toolbox;
using System.Collections.Generic;

/// <summary>
/// ターン管理.
/// </summary>
public class TurnManager : ATurnManagerBase {
    private List<string> playerTurnList;

    private TurnManager() {
    }

	/** シングルトンインスタンス */
	private static TurnManager instance = new TurnManager();

    /// <summary>
    /// インスタンスを取得.
	/// </summary>
	public static TurnManager GetInstance() {
		return instance;
	}

    protected override void OnInit() {
        enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();
        // The player list starts empty here and is filled by SetPlayerTurnInfo.
        playerTurnList = new List<string>();
    }

    public void SetTurn(int turn) {
        this.turn = turn;
    }

    public void SetBossTurn(int turn) {
        this.bossTurn = turn;
    }

    public override void SetPlayerTurnInfo() {
        List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in beanList) {
            // Appends without clearing, so a second call without OnInit in between repeats every
            // name.
            this.playerTurnList.Add(bean.Body.name);
        }
    }

    public void RemoveEnemy(string name) {
        // Unknown names are ignored, so removing the same enemy twice is harmless.
        if (enemyTurnDictionary.ContainsKey(name)) {
            enemyTurnDictionary.Remove(name);
        }
    }

    public bool IsAliveEnemy(string name) {
        return enemyTurnDictionary.ContainsKey(name);
    }

    public int EnemyLeftCount() {
        return this.enemyTurnDictionary.Count;
    }

    public override bool IsEnemyAlive() {
        // Returns true as soon as one tracked enemy is in none of the three dead states. Every key
        // must also exist in MonsterDataManager's controller dictionary, or its indexer throws.
        if (this.enemyTurnDictionary.Count == 0) {
            return false;
        }

        foreach (KeyValuePair<string, EnemyAttackTurn> pair in this.enemyTurnDictionary) {
            Dictionary<string, MonsterController> dict = MonsterDataManager.GetInstance().GetControllerDictionary();
            MonsterController ctrl = dict[pair.Key];
            if (ctrl.GetMyState() != (int)SingleEnemyState.DeadReady &&
                ctrl.GetMyState() != (int)SingleEnemyState.DeadWait &&
                ctrl.GetMyState() != (int)SingleEnemyState.Dead) {
                return true;
            }
        }

        return false;
    }

    public void SpendEnemyTurn(string name) {
        // Throws KeyNotFoundException for an enemy that has already been removed.
        EnemyAttackTurn data = enemyTurnDictionary[name];
        data.SpendTurn();
    }

    public bool IsPlayerTurn() {
        return !IsEnemyTurn();
    }

    public string GetAttackPlayerName() {
        if (playerTurnList == null) {
            return string.Empty;
        } else {
            // The converted turn number is treated as 1-based: one is subtracted and the sign
            // dropped to get a list index. For example, 3 gives index 2, and 0 gives -1 and then
            // index 1.
            int tmp = EnemyTurnTextManager.GetInstance().ConvertTurnNum(this.playerTurnList.Count, GetCurrentTurn()) - 1;
            return this.playerTurnList[Mathf.Abs(tmp)];
        }
    }

    public string GetNextAttackPlayerName() {
        if (playerTurnList == null) {
            return string.Empty;
        } else {
            int tmp = EnemyTurnTextManager.GetInstance().ConvertTurnNum(this.playerTurnList.Count, GetCurrentTurn()) - 1;
            tmp = Mathf.Abs(tmp);
            tmp++;
            // Wraps to the first player. With three players, index 2 becomes 3 and then 0.
            if (tmp > playerTurnList.Count -1 ) {
                tmp = 0;
             }
            return this.playerTurnList[tmp];
        }   
    }

    public override GameObject GetAttackPlayer() {
        List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in beanList) {
            // GetAttackPlayerName is called again for each bean; null means no player body has
            // that name.
            if (bean.Body.name.Equals(GetAttackPlayerName())) {
                return bean.Body;
            }
        }
        return null;
    }

    public GameObject GetNextAttackPlayer() {
        List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in beanList) {
            if (bean.Body.name.Equals(GetNextAttackPlayerName())) {
                return bean.Body;
            }
        }
        return null;
    }

    public override BasicCharacterData GetAttackPlayerData() {
        List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in beanList) {
            if (bean.Body.name.Equals(GetAttackPlayerName())) {
                return bean.CharacterData;
            }
        }
        return null;
    }

    public BasicCharacterData GetNextAttackPlayerData() {
        List<CharacterModelBean> beanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in beanList) {
            if (bean.Body.name.Equals(GetNextAttackPlayerName())) {
                return bean.CharacterData;
            }
        }
        return null;
    }
    public int GetAttackPlayerIndex() {
        // This returns the raw value without the Mathf.Abs used by GetAttackPlayerName, so the two
        // can differ when the converted number is 0.
        return EnemyTurnTextManager.GetInstance().ConvertTurnNum(this.playerTurnList.Count, GetCurrentTurn()) - 1;
    }

    public override int GetCurrentPlayerIndex() {
        return GetAttackPlayerIndex();
    }

    public bool IsMyTurn(string name) {
        return GetAttackPlayerName().Equals(name);
    }
}
