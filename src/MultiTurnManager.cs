/*
 * Runs turn order for a multiplayer battle on top of ATurnManagerBase, as a single shared
 * instance. SetPlayerTurnInfo copies players and their characters from the matching data. The
 * current player index is read from the Bluetooth sync data. MultiPlayManager rebuilds or trims
 * the enemy turn dictionary when it applies a host snapshot. OnInit must run before
 * SetPlayerTurnInfo, because it creates the lists that method fills.
 */
using System.Collections.Generic;
using System;
using static Mirabex.Data;

public class MultiTurnManager : ATurnManagerBase
{
    private List<MatchingData<Character>> playerTurnList;
    private List<Character> playerCharaList;

    private MultiTurnManager()
    {
    }

    private static MultiTurnManager instance = new MultiTurnManager();

    public static MultiTurnManager GetInstance()
    {
        return instance;
    }

    protected override void OnInit()
    {
        // Clears enemy turns and both player lists; SetPlayerTurnInfo only appends, so repeated
        // setup needs this reset to avoid duplicates.
        enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();
        playerTurnList = new List<MatchingData<Character>>();
        playerCharaList = new List<Character>();
    }

    public override void SetPlayerTurnInfo()
    {
        foreach (MatchingData<Character> item in Mirabex.Data.Multiplay.MultiPlayers)
        {
            playerTurnList.Add(item);
        }

        foreach (Character item in Mirabex.Data.Multiplay.MultiCharacters)
        {
            playerCharaList.Add(item);
        }
    }

    /// <summary>
    /// True if any enemy in the turn dictionary has a controller in a state other than Dead,
    /// DeadReady or REST. An empty dictionary, or enemies that have no controller, give false.
    /// </summary>
    public override bool IsEnemyAlive()
    {
        if (enemyTurnDictionary.Count == 0)
        {
            return false;
        }

        foreach (var item in enemyTurnDictionary)
        {
            Dictionary<string, MultiMonsterController> cont = MonsterDataManager.GetInstance().GetMultiControllerDictionary();
            if (cont.ContainsKey(item.Key))
            {
                MultiMonsterController monster = cont[item.Key];

                if (monster.GetMyState() != MultiEnemyState.Dead &&
                    monster.GetMyState() != MultiEnemyState.DeadReady &&
                    monster.GetMyState() != MONSTER_STATUS.REST)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected override void UpdatePlayerTurn()
    {
        // Publishes the current character index as the turn owner in the shared sync data.
        Toolbox.BlueToothStateManager.MultiplayBattleSyncData.Player = GetCurrentCharacterIndex();
    }

    public override UnityEngine.GameObject GetAttackPlayer()
    {
        List<CharacterModelBean> characterBeanList = UserModelManager.GetInstance().GetPlayerModelList();
        // Indexes the model list with the player index from the sync data, not with the character
        // index.
        CharacterModelBean bean = characterBeanList[GetCurrentPlayerIndex()];
        return bean.Body;
    }

    public void ResetEnemyTurnInfo()
    {
        enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();
        SetEnemyTurnInfo();
    }

    /// <summary>
    /// Rebuilds enemy turns from the alive list, skipping shield names; every other name must exist
    /// in the model dictionary, or the lookup throws.
    /// </summary>
    public void SyncEnemyTurnInfo(List<string> aliveList)
    {
        enemyTurnDictionary = new Dictionary<string, EnemyAttackTurn>();
        Dictionary<string, EnemyModelBean> monsterModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        foreach (string enemyName in aliveList)
        {
            if (enemyName.StartsWith(GameConst.ShieldNamePrefix))
            {
                continue;
            }
            enemyTurnDictionary.Add(enemyName, monsterModelDictionary[enemyName].MonsterData.EnemyAttackTurn);
        }
    }

    public override BasicCharacterData GetAttackPlayerData()
    {
        List<CharacterModelBean> characterBeanList = UserModelManager.GetInstance().GetPlayerModelList();

        return characterBeanList[GetCurrentPlayerIndex()].CharacterData;
    }

    public int GetPlayerListCount()
    {
        return playerTurnList.Count;
    }

    public override int GetCurrentPlayerIndex()
    {
        return Toolbox.BlueToothStateManager.MultiplayBattleSyncData.Player;
    }

    public int GetCurrentCharacterIndex()
    {
        // ConvertTurnNum gives a 1-based slot for the player count and current turn; subtracting 1
        // turns it into a list index.
        return EnemyTurnTextManager.GetInstance().ConvertTurnNum(playerTurnList.Count, this.GetCurrentTurn()) - 1;
    }

    public bool IsMyTurn()
    {
        return Toolbox.BlueToothStateManager.IsPlayerMe;
    }

    protected override void OnAddSpecialTurn()
    {
        // マルチではブルートゥースの通信でスペシャルの時間管理をしている
    }

    /// <summary>
    /// Missing names are ignored, and AddEnemy keeps the existing entry when a name is already
    /// present.
    /// </summary>
    public void RemoveEnemy(string name)
    {
        if (enemyTurnDictionary.ContainsKey(name))
        {
            enemyTurnDictionary.Remove(name);
        }
    }

    public void AddEnemy(string name, EnemyAttackTurn turn)
    {
        if(!enemyTurnDictionary.ContainsKey(name))
        {
            enemyTurnDictionary.Add(name, turn);
        }
    }
}
