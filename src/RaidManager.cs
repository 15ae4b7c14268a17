/*
 * Sums facts about the selected quest's maps and holds one raid damage value in a single shared
 * instance. GetAddAreaNo and GetTotalDeadRaidBossHp both walk the quest's maps by 1-based map
 * number and pick boss entries whose Hp is at or below zero. The second also stops after the
 * current area from StageManager and turns each such boss into an HP amount through DataConverter.
 * GetCurrentRaidBossStartHp instead reads the live HP of the boss placed in the current area.
 */
using UnityEngine;

public class RaidManager {
    private int raidDamage;
    private RaidManager() {
    }

    private static RaidManager instance = new RaidManager();
    public static RaidManager GetInstance() {
        return instance;
    }

    /// <summary>
    /// Counts defeated bosses across every map. For example, two maps that each hold one boss entry
    /// at Hp 0 give 2. Entries with EnemyMId 0 are skipped before the type check.
    /// </summary>
    public int GetAddAreaNo() {
        int total = 0;
        QuestId questId = Mirabex.Data.UserStatus.SelectQuestId;
        Mirabex.SelectQuestInfo info = Mirabex.Data.SelectQuestInfo;
        
        for (int i = 0; i < info.GetMapCount(); i++) {
            // getMapParamUnit takes a 1-based map number, hence i + 1.
            QuestMapParamUnit unit = info.getMapParamUnit(i + 1);
            QuestMapParamUnit.MapEnemyInfo[] list = unit.MapEnemyInfoList;
            
            foreach (QuestMapParamUnit.MapEnemyInfo data in list) {
                if (data.EnemyMId == 0) {
                    continue;
                }

                if (data.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss && data.Hp <= 0) {
                    total += 1;
                }
            }
        }

        return total;
    }

    public int GetTotalDeadRaidBossHp() {
        QuestId questId = Mirabex.Data.UserStatus.SelectQuestId;
        Mirabex.SelectQuestInfo info = Mirabex.Data.SelectQuestInfo;

        int total = 0;
        for (int i = 0; i < info.GetMapCount(); i++) {
            // Index i is compared with the current area id, so maps 0 through the current area are
            // included. With current area 1, indices 0 and 1 (map numbers 1 and 2) are summed.
            if (i > StageManager.GetInstance().GetCurrentAreaId()) {
                break;
            }

            QuestMapParamUnit unit = info.getMapParamUnit(i + 1);
            QuestMapParamUnit.MapEnemyInfo[] list = unit.MapEnemyInfoList;
            foreach (QuestMapParamUnit.MapEnemyInfo data in list) {
                if (data.EnemyMId == 0) {
                    continue;
                };

                if (data.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss && data.Hp <= 0) {
                    BossData bossData = DataConverter.GetInstance().MakeBoss((BossId)data.EnemyMId);
                    // MaxHp times HpRate is truncated toward zero per boss. For example, MaxHp
                    // 1000 and HpRate 0.25 add 250.
                    float hp = bossData.MaxHp * data.HpRate;
                    total += (int)hp;
                }
            }
        }

        return total;
    }

    public int GetCurrentRaidBossStartHp() {
        AreaBean currentAreaBean = StageManager.GetInstance().GetCurrentAreaBean();
        foreach (StageEnemyBean bean in currentAreaBean.EnemyBeanList) {
            MonsterData data = DataConverter.GetInstance().MakeMonster(bean.EnemyId, bean.EnemyInfo.Type);
            if (data is BossData) {
                return bean.CurrentHp;
            }
        }
        // Returns 1 when no enemy in the current area converts to BossData.
        return 1;
    }
    
    public int RaidDamage {
        get {
            return raidDamage;
        }
        set {
            raidDamage = value;
        }
    }
}
