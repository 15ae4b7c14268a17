/*
 * Shows, for each enemy, how many turns remain before it acts. InitTurnText numbers every enemy
 * from 1 and draws the texts at once. ShowEnemyTurnText reads the attack-turn counters from the
 * Photon multiplayer turn manager, the Bluetooth one, or the single-player TurnManager, and turns
 * each counter into a displayed count. Lookups by name assume InitTurnText has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyTurnTextManager
{
    private static EnemyTurnTextManager instance = new EnemyTurnTextManager();

    private Dictionary<string, int> noDict;

    private EnemyTurnTextManager()
    {}

    public static EnemyTurnTextManager GetInstance()
    {
        return instance;
    }

    public void InitTurnText() {
        Dictionary<string, EnemyModelBean> monsterDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        noDict = new Dictionary<string, int>();
        int count = 1;
        foreach (KeyValuePair<string, EnemyModelBean> monster in monsterDictionary) {
            noDict.Add(monster.Key, count);
            ++count;
        }
        ShowEnemyTurnText();
    }

    public Dictionary<string, int> GetEnemyAttackTurn(int currentTurn) {
        // ターンテキストを作成する
        Dictionary<string, int> returnDict = new Dictionary<string, int>();
        Dictionary<string, EnemyAttackTurn> dictionary;
        // Photon is checked first, so if both connectors report multiplay, the network turn
        // manager's counters are used.
        if(Toolbox.PhotonConnector.IsMultiplay)
        {
            dictionary = NetworkMultiTurnManager.GetInstance().GetEnemyTurnDictionary();
        }
        else if(Toolbox.BlueToothConnector.IsMultiplay)
        {
            dictionary = MultiTurnManager.GetInstance().GetEnemyTurnDictionary();
        }
        else
        {
            dictionary = TurnManager.GetInstance().GetEnemyTurnDictionary();
        }
        foreach (KeyValuePair<string, EnemyAttackTurn> data in dictionary) {
            EnemyAttackTurn enemyAttackTurn = data.Value;
            // With an attack turn of 3 and 1 turn spent, the count is 3 - 1 + 1 = 3. When the
            // spent turns equal the attack turn, it shows 1.
            int turnNum = enemyAttackTurn.GetCurrentAttackTurn() - enemyAttackTurn.GetCurrentSpendTurn() + 1;
            returnDict.Add(data.Key, turnNum);
        }

        return returnDict;
    }

    public void ShowEnemyTurnText() {
        Dictionary<string, int> turnDictionary;
        if(Toolbox.PhotonConnector.IsMultiplay)
        {
            turnDictionary = GetEnemyAttackTurn(NetworkMultiTurnManager.GetInstance().GetCurrentEnemyTurn());
        }
        else if(Toolbox.BlueToothConnector.IsMultiplay)
        {
            turnDictionary = GetEnemyAttackTurn(MultiTurnManager.GetInstance().GetCurrentEnemyTurn());
        }
        else
        {
            turnDictionary = GetEnemyAttackTurn(TurnManager.GetInstance().GetCurrentEnemyTurn());
        }
        foreach (KeyValuePair<string, int> data in turnDictionary) {
            EnemyModelBean bean = MonsterModelManager.GetInstance().GetEnemyModelBean(data.Key);
            // Enemies with no model bean are skipped. An enemy that has counters but was not
            // numbered by InitTurnText makes the noDict lookup throw.
            if (ScreenBattle.Instance && bean != null) ScreenBattle.Instance.SetEnemyTurn(MonsterModelManager.GetInstance().GetEnemyModelBean(data.Key).Body, noDict[data.Key], data.Value);
        }
    }

    public void ShowEnemyTurnText(int add) {
        Dictionary<string, int> turnDictionary;
        if(Toolbox.PhotonConnector.IsMultiplay)
        {
            turnDictionary = GetEnemyAttackTurn(NetworkMultiTurnManager.GetInstance().GetCurrentEnemyTurn());
        }
        else if(Toolbox.BlueToothConnector.IsMultiplay)
        {
            turnDictionary = GetEnemyAttackTurn(MultiTurnManager.GetInstance().GetCurrentEnemyTurn());
        }
        else
        {
            turnDictionary = GetEnemyAttackTurn(TurnManager.GetInstance().GetCurrentEnemyTurn());
        }
        foreach (KeyValuePair<string, int> data in turnDictionary) {
            EnemyModelBean bean = MonsterModelManager.GetInstance().GetEnemyModelBean(data.Key);
            // Adds the offset to every count, so with add = 1 an enemy that would show 3 shows 4.
            if (ScreenBattle.Instance && bean != null) ScreenBattle.Instance.SetEnemyTurn(MonsterModelManager.GetInstance().GetEnemyModelBean(data.Key).Body, noDict[data.Key], data.Value + add);
        }
    }

    public void HideEnemyTurnText(string name) {
        int no = noDict[name];
        if (ScreenBattle.Instance) ScreenBattle.Instance.HideEnemyTurn(no);
    }

    public int ConvertTurnNum(int turnBase, int current) {

		// 通算の敵の行動回数を遅れ分のターンを時達し、
		// 遅れ分のターンを現在ターンの遅れ分のターンとし、加算したターンを更新
		// これにより、現在のターンにあわせた敵行動回数が出る
		// もし、遅れ分のターン分のターンが経過したら、遅れ分のターンをリセット
		int countTurn = 0;
		// The counter restarts each time i reaches a multiple of turnBase, so turnBase 3 and
		// current 5 runs 1, 2, 3, 1, 2 and returns 2. A current of 0 or less returns 0, and a
		// turnBase of 0 throws DivideByZeroException.
		for (int i = 0; i < current; i++) {
			if ((i % turnBase) == 0) {
				countTurn = 0;
			}
			++countTurn;
		}

		// 調整した行動回数を返す
        return countTurn;
    }

    public void SwitchShowEnemyTurnText(bool show) {
        Dictionary<string, EnemyModelBean> monsterDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        foreach (KeyValuePair<string, EnemyModelBean> monster in monsterDictionary) {
            // Only enemies that were numbered at initialisation and are still in the model
            // dictionary are switched.
            if (noDict.ContainsKey(monster.Key)) {
                if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyTurnVisibleState(noDict[monster.Key], show);
            }
        }
    }
}
