/*
 * Draws the HP gauges of ordinary enemies, those whose data is MinnowData, and of a boss on the
 * battle screen, using a single MonoBehaviour instance. InitHpGauge gives each minnow a gauge
 * number. MinusHpGauge draws a hit with the flag true and records it, either by gauge number or as
 * the one boss record. The Decision methods later redraw those recorded hits with the flag false.
 * The reset coroutines draw a gauge with true and again with false one frame later. Name lookups
 * that index gaugeDict directly assume InitHpGauge has already built it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHpGaugeManager : MonoBehaviour
{
    private Dictionary<string, int> gaugeDict;
    /// <summary>
    /// Holds at most one pending hit per gauge number, because a later hit on the same gauge
    /// replaces the earlier one.
    /// </summary>
    private Dictionary<int, DamageBean> damageDict = new Dictionary<int, DamageBean>();
    private DamageBean bossDamageBean;

    public EnemyHpGaugeManager()
    {}

    private static EnemyHpGaugeManager instance = null;

    private void Awake()
    {
        // The first instance to wake becomes the one GetInstance returns. Later copies destroy
        // only this component and leave their GameObject in place.
        if (instance == null)
        {
            instance = this;
        }else 
        {
            Destroy(this);
            return;
        }
    }

    public static EnemyHpGaugeManager GetInstance()
    {
        return instance;
    }

    public void InitHpGauge() {
        Dictionary<string, EnemyModelBean> monsterDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        gaugeDict = new Dictionary<string, int>();

        // Only MinnowData enemies are counted, so these numbers can differ from the text slots,
        // which count every enemy. For enemies in the order minnow, boss, minnow, the gauges are
        // numbered 1 and 2.
        int count = 1;
        foreach (KeyValuePair<string, EnemyModelBean> monster in monsterDictionary) {
            EnemyModelBean modelBean = monster.Value;
            if (modelBean.MonsterData is MinnowData) {
                if (ScreenBattle.Instance) ScreenBattle.Instance.SetEnemyHpGauge(modelBean.Body, count, (ScreenBattle.Attribute)modelBean.MonsterData.Attribute);
                gaugeDict.Add(monster.Key, count);
                ++count;
            }
        }
    }

    public int GetGaugeNo(string name) {
        return gaugeDict[name];
    }

    public void MinusHpGauge(string name, int damage) {
        // 通常の雑魚敵であったら
        if (gaugeDict.ContainsKey(name)) {
            // HPを減らす
            int no = gaugeDict[name];
            EnemyModelBean model = MonsterModelManager.GetInstance().GetEnemyModelBean(name);
            MonsterData monsterData = model.MonsterData;
            // The start value CurrentHp + damage and the end value CurrentHp assume the damage has
            // already been taken off CurrentHp. With MaxHp 100 and CurrentHp 70 after a 30 hit,
            // the gauge runs from 100 to 70.
            if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyHpGauge(monsterData.MaxHp, monsterData.CurrentHp + damage, monsterData.CurrentHp, no, true);

            // ダメージ情報を格納する
            DamageBean bean = new DamageBean(no, monsterData.MaxHp, damage, monsterData.CurrentHp + damage, monsterData.CurrentHp);
            // Overwriting keeps only the latest hit per gauge, so a commit redraws from that hit's
            // start value, not from an earlier one.
            if (damageDict.ContainsKey(no)) {
                damageDict[no] = bean;
            }else {
                damageDict.Add(no, bean);
            }
        }else {
            // Any name without a gauge number is handled as the boss.
            EnemyModelBean model = MonsterModelManager.GetInstance().GetEnemyModelBean(name);
            MonsterData monsterData = model.MonsterData;
            if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeBossHpGauge(monsterData.MaxHp, monsterData.CurrentHp + damage, monsterData.CurrentHp, true);
            // The boss record always uses number 0 and is replaced by each new boss hit.
            bossDamageBean = new DamageBean(0, monsterData.MaxHp, damage, monsterData.CurrentHp + damage, monsterData.CurrentHp);
        }
    }

    public void DecisionDamage() {
        // Replays every stored hit but keeps the entries, so calling this again redraws them until
        // ClearDamageInfo or ResetHpGauge replaces the dictionary.
        foreach (KeyValuePair<int, DamageBean> data in damageDict) {
            DamageBean bean = data.Value;
            if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyHpGauge(bean.MaxHp, bean.CurrentHp + bean.Damage, bean.CurrentHp, bean.No, false);
        }
    }

    public void DecisionBossDamage() {
        if (bossDamageBean != null) {
            if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeBossHpGauge(bossDamageBean.MaxHp, bossDamageBean.CurrentHp + bossDamageBean.Damage, bossDamageBean.CurrentHp, false);
        }
    }

    public void DecisionDamage(string name) {
        // Throws if the name has no gauge or no stored hit. The hit is removed afterwards, so only
        // this enemy's hit is committed and dropped.
        int no = gaugeDict[name];
        DamageBean bean = damageDict[no];
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyHpGauge(bean.MaxHp, bean.CurrentHp + bean.Damage, bean.CurrentHp, bean.No, false);
        damageDict.Remove(no);
    }

    public void ResetHpGauge(string name, int maxHp, int currentHp) {
        StartCoroutine(ResetHpGaugeProc(name, maxHp, currentHp));
    }

    private IEnumerator ResetHpGaugeProc(string name, int maxHp, int currentHp) {
        int no = gaugeDict[name];
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyHpGauge(maxHp, 0, currentHp, no, true);
        // Yielding 0 waits one frame, so the gauge is first drawn with true and then settled with
        // false on the next frame, both times from a start value of 0.
        yield return 0;
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyHpGauge(maxHp, 0, currentHp, no, false);
    }

    public void ResetBossHpGauge(int maxHp, int currentHp) {
        StartCoroutine(ResetBossHpGaugeProc(maxHp, currentHp));
    }

    private IEnumerator ResetBossHpGaugeProc(int maxHp, int currentHp) {
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeBossHpGauge(maxHp, 0, currentHp, true);
        yield return 0;
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeBossHpGauge(maxHp, 0, currentHp, false);
    }

    public void ClearHpGauge(string name) {
        if (gaugeDict.ContainsKey(name)) {
            int no = gaugeDict[name];
            if (ScreenBattle.Instance) ScreenBattle.Instance.ClearEnemyHpGauge(no);
        }
    }

    public void ClearHpGauge() {
        foreach (KeyValuePair<string, int> data in gaugeDict) {
            if (ScreenBattle.Instance) ScreenBattle.Instance.ClearEnemyHpGauge(data.Value);
        }
    }

    public void ResetHpGauge() {
        // The order matters. Old gauges are cleared by their old numbers before InitHpGauge
        // replaces the dictionary, and stored hits are dropped because their numbers may no longer
        // match.
        ClearHpGauge();
        InitHpGauge();
        damageDict = new Dictionary<int, DamageBean>();
    }

    public Dictionary<string, int> GetGaugeDictionary() {
        // Returns the dictionary this manager uses, not a copy, so changes made by the caller
        // affect every later lookup.
        return gaugeDict;
    }

    public void SwitchShowEnemyHpGauge(bool show) {
        Dictionary<string, EnemyModelBean> monsterDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        foreach (KeyValuePair<string, EnemyModelBean> monster in monsterDictionary) {
            if (gaugeDict.ContainsKey(monster.Key)) {
                if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyGaugeVisibleState(gaugeDict[monster.Key], show);
            }
        }
    }

    public void SwitchShowEnemyHpGauge(string name, bool show) {
        if (gaugeDict.ContainsKey(name)) {
            int no = gaugeDict[name];
            if (ScreenBattle.Instance) ScreenBattle.Instance.ChangeEnemyGaugeVisibleState(no, show);
        }
    }

    public void ShowBossHpGauge(BasicBossData data, bool isEvent) {
        if (ScreenBattle.Instance) {
            if (isEvent) {
                ScreenBattle.Instance.bossName = ScreenBattle.BossName.UraBantyou;
            }else {
                ScreenBattle.Instance.bossName = ScreenBattle.BossName.Bantyou;
            }
        }
        if (ScreenBattle.Instance) ScreenBattle.Instance.bossAttribute = (ScreenBattle.Attribute)data.Attribute;
        ScreenBattle.GaugeColor currentColor = StageManager.GetInstance().GetCurrentBossHpGaugeColor();
        // A Yellow current colour is always paired with Red as the next colour, the same pair
        // ShowMiddleBossHpGauge uses. Any other colour takes both the current and the next colour
        // from StageManager.
        if (currentColor == ScreenBattle.GaugeColor.Yellow) {
            if (ScreenBattle.Instance) ScreenBattle.Instance.ShowBossHpGauge(ScreenBattle.GaugeColor.Yellow, ScreenBattle.GaugeColor.Red);
        }else {
            if (ScreenBattle.Instance) ScreenBattle.Instance.ShowBossHpGauge(StageManager.GetInstance().GetCurrentBossHpGaugeColor(), StageManager.GetInstance().GetNextBossHpGaugeColor());
        }
    }

    public void ShowMiddleBossHpGauge(BasicMiddleBossData data) {
        if (ScreenBattle.Instance) ScreenBattle.Instance.bossName = ScreenBattle.BossName.Kyouteki;
        if (ScreenBattle.Instance) ScreenBattle.Instance.bossAttribute = (ScreenBattle.Attribute)data.Attribute;
        if (ScreenBattle.Instance) ScreenBattle.Instance.ShowBossHpGauge(ScreenBattle.GaugeColor.Yellow, ScreenBattle.GaugeColor.Red);
    }

    public void ClearDamageInfo() {
        damageDict = new Dictionary<int, DamageBean>();
        bossDamageBean = null;
    }
}
