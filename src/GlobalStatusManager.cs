/*
 * Keeps a list of global status effects and answers queries about it. UpdateTurns advances every
 * effect except Shield, and UpdateEnemyTurns advances only Shield. After advancing, each method
 * hides the matching ItemManager effects when the list holds no entry of that type.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalStatusManager
{
    /// <summary>
    /// Nothing here removes entries, and several entries of the same type can exist side by side.
    /// </summary>
    private List<GlobalStatus> list = new List<GlobalStatus>();

    public GlobalStatusManager()
    {}

    private static GlobalStatusManager instance = new GlobalStatusManager();
    public static GlobalStatusManager Instance
    {
        get {
            return instance;
        }
    }

    public void Add(GlobalStatus item) {
        list.Add(item);
    }

    public bool Contains(GlobalStatusType type) {
        foreach (GlobalStatus item in list) {
            if (item.Type == type) {
                return true;
            }
        }
        return false;
    }

    //係数（係数の和になる）
    public int GetCoefficient(GlobalStatusType type) {
        // The coefficients of every matching entry are summed, so entries of 10 and 5 give 15, and
        // a type with no entries gives 0.
        int sum = 0;
        foreach (GlobalStatus item in list) {
            if (item.Type == type) {
                sum += item.Coefficient;
            }
        }
        return sum;
    }

    //敵行動時以外更新処理
    public void UpdateTurns() {
        foreach (GlobalStatus item in list) {
            if (item.Type != GlobalStatusType.Shield) {
                item.UpdateTurn();
            }else {
                //シールドは行動時のみ更新
            }
        }

        //攻撃力アップ
        if (!this.Contains(GlobalStatusType.AttackUp)) {
            ItemManager.GetInstance().HideAttackUpEffectAll();
        }

        //すばやさアップ
        if (!this.Contains(GlobalStatusType.SpeedUp)) {
            ItemManager.GetInstance().HideSpeedUpEffectAll();
        }
    }

    //敵の行動時に更新する
    public void UpdateEnemyTurns() {
        foreach (GlobalStatus item in list) {
            //シールドは行動時のみ更新
            if (item.Type == GlobalStatusType.Shield) {
                item.UpdateTurn();
                Debug.Log("shilededturn degree!!残り:" + item.RemainTurn);
            }
        }

        //シールド
        if (!this.Contains(GlobalStatusType.Shield)) {
            ItemManager.GetInstance().HideShieldEffectAll();
        }
        
    }
}
