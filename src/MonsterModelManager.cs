/*
 * Keeps the current stage's name-to-EnemyModelBean dictionary behind one eagerly created instance,
 * plus a lazily built list of EnemyBean snapshots holding each body's x and z position with y set
 * to 0. SetEnemyModelDictionary installs the dictionary, has MonsterDataManager build the
 * controller map for the active connection mode and records whether any bean holds BossData.
 * AddEnemyModel and RemoveEnemyModelBean keep both managers in step for later changes. Snapshot
 * positions only change when UpdateAllEnemyPosition runs or the list is first built, so between
 * refreshes they can lag behind moving bodies.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// モンスターBeanを管理するクラス
/// シングルトンです
/// </summary>
public class MonsterModelManager
{

    // <name, bean>
    private Dictionary<string, EnemyModelBean> dictionary;
    private List<EnemyBean> enemyBeanList;
    
    private bool isBossStage;

    private static MonsterModelManager instance = new MonsterModelManager();

    private MonsterModelManager()
    {

    }

    /***** static method *****/

    public static MonsterModelManager GetInstance()
    {
        return instance;
    }

    /***** manager method *****/

    public void AddEnemyModel(string name, EnemyModelBean bean)
    {
        // SetEnemyModelDictionary must have run first, since dictionary starts null; a duplicate
        // name throws before any controller is registered.
        dictionary.Add(name, bean);

        // Shield beans get no controller entry. With neither connector in multiplay mode no branch
        // runs, so the single-player controllerDict is not extended. Neither isBossStage nor the
        // snapshot list is updated here.
        if (!(bean.MonsterData is ShieldData))
        {
            if (Toolbox.PhotonConnector.IsMultiplay)
            {
                MonsterDataManager.GetInstance().AddNetworkMultiController(name, bean);
            }
            else if (Toolbox.BlueToothConnector.IsMultiplay)
            {
                MonsterDataManager.GetInstance().AddMultiController(name,bean);
            }
        }
    }

    public void SetEnemyModelDictionary(Dictionary<string, EnemyModelBean> dict)
    {
        // Stores the caller's dictionary by reference, so later changes the caller makes to it
        // show up here too.
        dictionary = dict;

        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            MonsterDataManager.GetInstance().MakeNtMultiControllerDict(dict);
        }else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            MonsterDataManager.GetInstance().MakeMultiControllerDict(dict);
        }else
        {
            MonsterDataManager.GetInstance().MakeControllerDict(dict);
        }

        // Has to follow the assignment above because CheckBossStage iterates the new dictionary.
        CheckBossStage();
    }

    private void CheckBossStage()
    {
        foreach (KeyValuePair<string, EnemyModelBean> entry in dictionary)
        {
            EnemyModelBean bean = entry.Value;

            if (bean.MonsterData is BossData)
            {
                // Returning at the first BossData skips the remaining beans; only an empty or
                // boss-free dictionary reaches the false below.
                isBossStage = true;
                return;
            }
        }

        isBossStage = false;
    }

    public Dictionary<string, EnemyModelBean> GetEnemyModelDictionary()
    {
        return dictionary;
    }

    public EnemyModelBean GetEnemyModelBean(string name)
    {
        // Unlike MonsterDataManager's getters, an unknown name yields null instead of an
        // exception.
        if (!dictionary.ContainsKey(name))
        {
            return null;
        }

        return dictionary[name];
    }

    public void RemoveEnemyModelBean(string name)
    {
        dictionary.Remove(name);
        // Removal touches the bean dictionary, the snapshot list and the mode's controller map,
        // but isBossStage keeps the value from the last full set.
        RemoveEnemyFromList(name);
        MonsterDataManager.GetInstance().RemoveController(name);
    }

    public List<EnemyBean> GetEnemyBeanList()
    {
        // Built only once, so beans added afterwards are missing until UpdateAllEnemyPosition
        // rebuilds the list.
        if (enemyBeanList == null)
        {
            enemyBeanList = new List<EnemyBean>();
            foreach (KeyValuePair<string, EnemyModelBean> entry in dictionary)
            {
                EnemyModelBean bean = entry.Value;
                // Zeroing y makes each snapshot a ground-plane position; a body at (3, 5, 7) is
                // stored as (3, 0, 7).
                Vector3d v = new Vector3d(bean.Body.transform.position.x, 0f, bean.Body.transform.position.z);
                enemyBeanList.Add(new EnemyBean(bean.Body.name, v));
            }
        }

        return enemyBeanList;
    }
    public void UpdateAllEnemyPosition()
    {
        // Builds a new list instead of clearing the old one, so lists handed out earlier keep
        // their older snapshots.
        enemyBeanList = new List<EnemyBean>();
        foreach (KeyValuePair<string, EnemyModelBean> entry in dictionary)
        {
            EnemyModelBean bean = entry.Value;
            Vector3d v = new Vector3d(bean.Body.transform.position.x, 0f, bean.Body.transform.position.z);
            enemyBeanList.Add(new EnemyBean(bean.Body.name, v));
        }
    }

    public void RemoveEnemyFromList(string name)
    {
        if (enemyBeanList != null)
        {
            int index = -1;

            for (int i = 0; i < enemyBeanList.Count; i++)
            {
                EnemyBean bean = enemyBeanList[i];

                if (bean.ModelName.Equals(name))
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                // Copying before RemoveAt leaves any list earlier returned by GetEnemyBeanList
                // unchanged; only the first entry with a matching name is removed.
                enemyBeanList = new List<EnemyBean>(enemyBeanList);
                enemyBeanList.RemoveAt(index);
            }
        }
    }

    public EnemyBean GetEnemyBean(string name)
    {
        if (enemyBeanList == null)
        {
            // Called for its side effect of filling enemyBeanList; a name missing from the
            // snapshots returns null below.
            GetEnemyBeanList();
        }

        foreach (EnemyBean bean in enemyBeanList)
        {
            if (bean.ModelName.Equals(name))
            {
                return bean;
            }
        }
        return null;
    }

    public bool HasBossCharacter()
    {
        // Reflects the last SetEnemyModelDictionary call only, since adding or removing beans does
        // not recompute it.
        return isBossStage;
    }

    /// <summary>
    /// BossDataを持つキャラクターの一覧を取得
    /// </summary>
    /// <returns>EnemyModelBeanのリスト</returns>
    public List<EnemyModelBean> GetBossEnemyBeanList()
    {
        List<EnemyModelBean> list = new List<EnemyModelBean>();

        foreach (KeyValuePair<string, EnemyModelBean> entry in dictionary)
        {
            EnemyModelBean bean = entry.Value;

            if (bean.MonsterData is BossData)
            {
                list.Add(bean);
            }
        }

        return list;
    }

    public List<EnemyModelBean> GetMiddleBossEnemyBeanList()
    {
        List<EnemyModelBean> list = new List<EnemyModelBean>();

        foreach (KeyValuePair<string, EnemyModelBean> entry in dictionary)
        {
            EnemyModelBean bean = entry.Value;

            // Matches by runtime type of MonsterData, the same way the boss list does with
            // BossData.
            if (bean.MonsterData is MiddleBossData)
            {
                list.Add(bean);
            }
        }

        return list;
    }
}
