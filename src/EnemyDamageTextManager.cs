/*
 * Keeps a slot number and a running damage total for each enemy name, and uses them to drive
 * ScreenBattle's enemy damage texts. InitDamageText must run first. It numbers every enemy from
 * MonsterModelManager and sets every total to zero. The other methods index both dictionaries
 * directly, so an unknown name, or a call made before initialisation, throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyDamageTextManager
{
    private static EnemyDamageTextManager instance = new EnemyDamageTextManager();

    private Dictionary<string, int> noDict;
    private Dictionary<string, int> damageDict;

    private EnemyDamageTextManager()
    {}

    public static EnemyDamageTextManager GetInstance()
    {
        return instance;
    }

    public void InitDamageText() {
        Dictionary<string, EnemyModelBean> monsterDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        noDict = new Dictionary<string, int>();
        damageDict = new Dictionary<string, int>();

        // Slots start at 1 and follow the dictionary's enumeration order, so three enemies get
        // slots 1, 2 and 3.
        int count = 1;
        foreach (KeyValuePair<string, EnemyModelBean> monster in monsterDictionary) {
            noDict.Add(monster.Key, count);
            damageDict.Add(monster.Key, 0);
            ++count;
        }
    }

    public void ShowDamageText(string name, int damage) {
        // ダメージを算出する
        EnemyModelBean enemyModelBean = MonsterModelManager.GetInstance().GetEnemyModelBean(name);
        int currentDamage = damageDict[name];
        // Each hit adds to the enemy's total until a hide resets it, so hits of 30 and then 20
        // display 30 and then 50.
        int inflict = currentDamage + damage;

        // ダメージを表示する
        if (ScreenBattle.Instance) ScreenBattle.Instance.SetEnemyDamage(enemyModelBean.Body, noDict[name], inflict);
        // The total is stored even when no ScreenBattle exists, so later hits still add onto it.
        damageDict[name] = inflict;
    }

    public void HideDamageText() {
        foreach (KeyValuePair<string, int> data in noDict) {
            int no = data.Value;
            if (ScreenBattle.Instance) ScreenBattle.Instance.HideEnemyDamage(no);
            // Hiding also zeroes the total, so the next hit on that enemy starts counting from its
            // own damage again.
            ResetCumulativeDamage(data.Key);
        }
    }

    public void HideDamageText(string name) {
        int no = noDict[name];
        if (ScreenBattle.Instance) ScreenBattle.Instance.HideEnemyDamage(no);
        ResetCumulativeDamage(name);
    }

    private void ResetCumulativeDamage(string name) {
        damageDict[name] = 0;
    }

    public int GetPrefabNumber(string name) {
        return noDict[name];
    }
}
