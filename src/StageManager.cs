/*
 * Tracks the stage being played and the current area index within its AreaList. It answers boss
 * questions for the current, previous and next area by converting each enemy entry through
 * DataConverter and testing for BossData or MiddleBossData. Init or InterruptionInit must run
 * first, because every other member reads currentStageBean. These two set the area and the
 * first-boss flag and then build the HP gauge colour table once. Moving forward with MoveNextArea
 * or AddAreaId updates isFirstBoss before the index changes, since the checks compare the area
 * being left with the one being entered.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージ管理.
/// </summary>
public class StageManager {
    private StageBean currentStageBean;
    private int currentAreaId;
    /// <summary>
    /// Set only by IsFirstBossContact and kept between calls.
    /// </summary>
    private int bossFirstContactAreaId;
    private Dictionary<int, ScreenBattle.GaugeColor> bossHpColorDict; // <エリアId, カラー>
    /// <summary>
    /// Order matters: InitColorDict picks from this list by position, so index 0 is Yellow and
    /// index 3 is Purple.
    /// </summary>
    private List<ScreenBattle.GaugeColor> colorList;
    /// <summary>
    /// True while the area just entered is the first boss area after non-boss areas; see
    /// MoveNextArea.
    /// </summary>
    private bool isFirstBoss;

    public bool IsFirstBoss {
        get {
            return isFirstBoss;
        }
        set {
            isFirstBoss = value;
        }
    }

    private StageManager() {
        colorList = new List<ScreenBattle.GaugeColor>();
        colorList.Add(ScreenBattle.GaugeColor.Yellow);
        colorList.Add(ScreenBattle.GaugeColor.Green);
        colorList.Add(ScreenBattle.GaugeColor.Blue);
        colorList.Add(ScreenBattle.GaugeColor.Purple);
    }

    /** シングルトンインスタンス */
    private static StageManager instance = new StageManager();

    /// <summary>
    /// First pass: each boss area starts Red and each middle-boss area Yellow. Second pass: boss
    /// areas get colours from colorList by how many areas remain. The first boss area at index i
    /// uses index size-i-1, and each later boss area moves one step lower. For example, with 5
    /// areas and bosses in areas 3 and 4, area 3 gets colorList[1] Green and area 4 gets
    /// colorList[0] Yellow. The index is held within the list: the first boss area uses at most
    /// the last entry, and later boss areas no lower than the first. The counter steps down once
    /// per boss area, not once per entry.
    /// </summary>
    private void InitColorDict() {
        // ボスエリア、中ボスエリアを抜き出し、赤と黄色を設定する
        bossHpColorDict = new Dictionary<int, ScreenBattle.GaugeColor>();
        // Only the first boss or middle boss entry in an area counts, thanks to the break. An area
        // whose first match is a middle boss keeps Yellow, even if a boss appears later in the
        // same area.
        for (int i = 0; i < currentStageBean.AreaList.Count; i++) {
            AreaBean areaBean = currentStageBean.AreaList[i];

            foreach (StageEnemyBean stageEnemyBean in areaBean.EnemyBeanList) {
                MonsterData data = DataConverter.GetInstance().MakeMonster(stageEnemyBean.EnemyId, stageEnemyBean.EnemyInfo.Type);
                if (data is BossData) {
                    bossHpColorDict.Add(i, ScreenBattle.GaugeColor.Red);
                    break;
                } else if (data is MiddleBossData) {
                    bossHpColorDict.Add(i, ScreenBattle.GaugeColor.Yellow);
                    break;
                }
            }
        }

        // ボスの場所を見つけ、配列から色を決める
        int size = currentStageBean.AreaList.Count;
        int firstIndex = -1; // ボスの初登場エリアのid
        int colorListCount = 0;
        for (int i = 0; i < currentStageBean.AreaList.Count; i++) {
            AreaBean areaBean = currentStageBean.AreaList[i];

            foreach (StageEnemyBean stageEnemyBean in areaBean.EnemyBeanList) {
                MonsterData data = DataConverter.GetInstance().MakeMonster(stageEnemyBean.EnemyId, stageEnemyBean.EnemyInfo.Type);
                if (data is BossData) {
                    if (firstIndex == -1) {
                        firstIndex = i;
                        int intData = Mathf.Min(size - i - 1, colorList.Count - 1);
                        colorListCount = intData;
                        bossHpColorDict[i] = colorList[intData];
                    } else {
                        colorListCount = Mathf.Max(colorListCount - 1, 0);
                        bossHpColorDict[i] = colorList[colorListCount];
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 現在のエリアIDのボスのゲージカラーを返す
    /// </summary>
    /// <returns>The current boss hp gauge color.</returns>
    public ScreenBattle.GaugeColor GetCurrentBossHpGaugeColor() {
        // Throws KeyNotFoundException when the current area has no boss or middle boss entry in
        // the table.
        return bossHpColorDict[currentAreaId];
    }

    /// <summary>
    /// 次のエリアIDのボスのゲージカラーを返す
    /// </summary>
    /// <returns>The next boss hp gauge color.</returns>
    public ScreenBattle.GaugeColor GetNextBossHpGaugeColor() {
        // Red is the fallback when the next area is missing from the table or lies past the end of
        // the stage.
        if (!bossHpColorDict.ContainsKey(currentAreaId + 1)) {
            return ScreenBattle.GaugeColor.Red;
        }
        return bossHpColorDict[currentAreaId + 1];
    }

    /// <summary>
    /// インスタンスを取得.
    /// </summary>
    public static StageManager GetInstance() {
        return instance;
    }

    /// <summary>
    /// マップの最後に到達したか判定
    /// </summary>
    public bool IsLastStage() {
        // Compares against AreaNum, not AreaList.Count, so the two must agree for this to mark the
        // final area.
        return currentStageBean.AreaNum - 1 == currentAreaId;
    }

    /// <summary>
    /// 次のエリアに移動
    /// </summary>
    public void MoveNextArea() {
        // Entering a boss area from a non-boss area sets the flag. Leaving a boss area for another
        // boss area clears it. With areas normal, boss, boss: moving from 0 sets it and moving
        // from 1 clears it.
        if (!IsBossStage() && IsNextBossStage() && !isFirstBoss) {
            isFirstBoss = true;
        }

        if (IsBossStage() && IsNextBossStage() && isFirstBoss) {
            isFirstBoss = false;
        }

        // The area index is bumped only after both checks have read the current area, and no upper
        // bound is enforced.
        currentAreaId++;
        Debug.Log("Moving to next area");
        WarpController.Instance.RemoveWarpPoints();
    }

    /// <summary>
    /// 引数分のエリアに移動
    /// </summary>
    public void AddAreaId(int add) {
        // Applies the same flag rules as MoveNextArea, but tests the area add steps ahead; it does
        // not remove warp points.
        if (!IsBossStage() && IsNextBossStage(add) && !isFirstBoss) {
            isFirstBoss = true;
        }

        if (IsBossStage() && IsNextBossStage(add) && isFirstBoss) {
            isFirstBoss = false;
        }

        currentAreaId += add;
    }

    /// <summary>
	/// 現在のエリア数を取得
    /// </summary>
    public int GetCurrentAreaId() {
        return currentAreaId;
    }

    public void Init(StageBean bean) {
        currentStageBean = bean;
        currentAreaId = 0;
        isFirstBoss = false;
        // The colour table is built after currentStageBean is assigned, because it reads the area
        // list.
        InitColorDict();
    }

    public void InterruptionInit(StageBean bean, int areaId) {
        currentStageBean = bean;
        currentAreaId = areaId;
        // When resuming, the flag is true only if the resumed area is the first area that contains
        // a boss.
        isFirstBoss = IsFirstBossContact();
        InitColorDict();
    }

    public AreaBean GetCurrentAreaBean() {
        return currentStageBean.AreaList[currentAreaId];
    }

    /// <summary>
    /// Scans areas in order and stores the index of the first area with a boss. If no area has one,
    /// the comparison uses the value stored earlier, which is 0 until a boss is found.
    /// </summary>
    public bool IsFirstBossContact() {
        for (int i = 0; i < currentStageBean.AreaList.Count; i++) {
            AreaBean areaBean = currentStageBean.AreaList[i];

            foreach (StageEnemyBean stageEnemyBean in areaBean.EnemyBeanList) {
                MonsterData data = DataConverter.GetInstance().MakeMonster(stageEnemyBean.EnemyId, stageEnemyBean.EnemyInfo.Type);
                if (data is BossData) {
                    bossFirstContactAreaId = i;
                    return currentAreaId == bossFirstContactAreaId;
                }
            }
        }

        return currentAreaId == bossFirstContactAreaId;
    }

    public bool IsBossStage() {
        AreaBean areaBean = currentStageBean.AreaList[currentAreaId];

        foreach (StageEnemyBean bean in areaBean.EnemyBeanList) {
            MonsterData data = DataConverter.GetInstance().MakeMonster(bean.EnemyId, bean.EnemyInfo.Type);
            if (data is BossData) {
                return true;
            }
        }

        return false;
    }

    public bool IsMiddleBossStage() {
        AreaBean areaBean = currentStageBean.AreaList[currentAreaId];

        foreach (StageEnemyBean bean in areaBean.EnemyBeanList) {
            MonsterData data = DataConverter.GetInstance().MakeMonster(bean.EnemyId, bean.EnemyInfo.Type);
            if (data is MiddleBossData) {
                return true;
            }
        }

        return false;
    }

    public bool IsPrevBossStage() {
        // Needs currentAreaId of at least 1; area 0 would index -1 and throw.
        AreaBean areaBean = currentStageBean.AreaList[currentAreaId - 1];

        foreach (StageEnemyBean bean in areaBean.EnemyBeanList) {
            MonsterData data = DataConverter.GetInstance().MakeMonster(bean.EnemyId, bean.EnemyInfo.Type);
            if (data is BossData) {
                return true;
            }
        }

        return false;
    }

    public bool IsNextBossStage(int add = 1) {
        // Offsets that reach past the last area return false instead of throwing. For example,
        // with 4 areas and current area 3, add 1 gives false.
        if (currentStageBean.AreaList.Count <= currentAreaId + add) {
            return false;
        }
        AreaBean areaBean = currentStageBean.AreaList[currentAreaId + add];

        foreach (StageEnemyBean bean in areaBean.EnemyBeanList) {
            MonsterData data = DataConverter.GetInstance().MakeMonster(bean.EnemyId, bean.EnemyInfo.Type);
            if (data is BossData) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// currentAreaIdをセットする
    /// </summary>
    /// <param name="areaId">Area identifier.</param>
    public void SetCurrentAreaId(int areaId) {
        // Sets the index directly, without the isFirstBoss updates that MoveNextArea and AddAreaId
        // perform.
        this.currentAreaId = areaId;
    }
}
