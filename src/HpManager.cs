/*
 * Holds the player's HP for a battle in a single MonoBehaviour instance and mirrors every change
 * onto ScreenBattle's text and gauge. Total HP is read from UserDataManager on the first Update
 * rather than in Awake. Until then, both the current and the maximum HP are 0, and IsDead returns
 * true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HpManager : MonoBehaviour
{
    private int totalHp;
    private int currentHp;

    private int max;
    private int start;
    private int end;

    private bool initFlag = false;

    private GameObject hpGauge;

    public HpManager()
    {}

    private static HpManager instance = null;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }else 
        {
            Destroy(this);
            return;
        }
    }

    public static HpManager GetInstance()
    {
        return instance;
    }

    void Start()
    {
    }

    void Update()
    {
        // The flag makes Init run exactly once, on the first frame this component updates.
        if (initFlag == false) {
            initFlag = true;
            Init();
        }
    }

    private void Init() {
        totalHp = UserDataManager.GetInstance().GetTotalHp();
        currentHp = totalHp;
    }

    private void MinusHp(int minus) {
        int startHp = currentHp;
        currentHp -= minus;

        // 0以下にはさせない
        if (currentHp < 0) {
            currentHp = 0;
        }

        // デバッグ用
        if (Toolbox.DebugManager.Programer["easy_kill"].flag && Input.GetMouseButton(0)) {
            currentHp = 0;
        }

        // チュートリアルだったら死なない
        if (TutorialManager.GetInstance().IsTutorialQuest() && currentHp < 10) {
            currentHp = 10;
        }

        // テキストのHPを変更する
        if (ScreenBattle.Instance) ScreenBattle.Instance.SetPlayerHpText(totalHp, currentHp);
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangePlayerHpGauge(totalHp, startHp, currentHp, true, true);

        // These values are saved so WaitDecisionHp can redraw the same change one frame later with
        // the fourth argument false.
        max = totalHp;
        start = startHp;
        end = currentHp;
    }

    private void DecisionHp() {
        StartCoroutine(WaitDecisionHp());
    }

    private IEnumerator WaitDecisionHp() {
        yield return 0;
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangePlayerHpGauge(max, start, end, false, true);
    }

    // プレイヤーのHPを回復させる
    private void PlusHp(int plus) {
        int startHp = currentHp;
        currentHp += plus;

        // Healing is capped at the total, so 90 HP out of 100 healed by 30 ends at 100.
        if (currentHp > totalHp) {
            currentHp = totalHp;
        }

        // テキストのHPを変更する
        if (ScreenBattle.Instance) ScreenBattle.Instance.SetPlayerHpText(totalHp, currentHp);
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangePlayerHpGauge(totalHp, startHp, currentHp, false, false);
        if (ScreenBattle.Instance) ScreenBattle.Instance.ChangePlayerHpGauge(totalHp, startHp, currentHp, true, false);
    }

    // 死亡判定
    public bool IsDead() {

        // Using <= rather than == means a currentHp of 0 counts as dead.
        return currentHp <= 0;
    }

    public int GetCurrentHp() {
        return currentHp;
    }

    public int GetMaxHp() {
        return totalHp;
    }
}
