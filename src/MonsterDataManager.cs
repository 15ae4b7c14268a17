/*
 * Maps enemy body names to their controller components, with one map per connection mode, and also
 * keeps a separate name-to-MapEnemyInfo map; one instance is created eagerly and shared. The Make
 * methods build a whole map from an EnemyModelBean dictionary, and the Add methods append single
 * entries. RemoveController and IsAllMonsterIdle pick their map by checking
 * Toolbox.PhotonConnector first, then Toolbox.BlueToothConnector, and otherwise fall back to the
 * single-player map. Every map field starts null, so a map's Make method, or ClearMapEnemyInfo for
 * the info map, must run before any Add, Get or Remove reaches it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterDataManager
{
    private Dictionary<string, MonsterController> controllerDict;
    private Dictionary<string, MultiMonsterController> multiControllerDict;
    private Dictionary<string, NetworkMultiMonsterController> ntmultiControllerDict;

    private Dictionary<string, QuestMapParamUnit.MapEnemyInfo> infoDict;

    private static MonsterDataManager instance = new MonsterDataManager();

    private MonsterDataManager() { }

    /***** static method *****/
    public static MonsterDataManager GetInstance()
    {
        return instance;
    }

    /***** manager method *****/
    public void MakeControllerDict(Dictionary<string, EnemyModelBean> dict)
    {
        // Assigns a new map, so entries from any earlier build are dropped rather than merged.
        controllerDict = new Dictionary<string, MonsterController>();

        foreach (KeyValuePair<string, EnemyModelBean> entry in dict)
        {
            EnemyModelBean bean = entry.Value;

            // Keys are the body GameObject names, not the keys of the incoming dictionary, so two
            // beans whose bodies share a name make Add throw ArgumentException.
            controllerDict.Add(bean.Body.name, bean.Body.GetComponent<MonsterController>());
        }
    }

    public void MakeNtMultiControllerDict(Dictionary<string, EnemyModelBean> dict)
    {
        ntmultiControllerDict = new Dictionary<string, NetworkMultiMonsterController>();

        foreach (KeyValuePair<string, EnemyModelBean> entry in dict)
        {
            EnemyModelBean bean = entry.Value;

            ntmultiControllerDict.Add(bean.Body.name, bean.Body.GetComponent<NetworkMultiMonsterController>());
        }
    }

    public void MakeMultiControllerDict(Dictionary<string, EnemyModelBean> dict)
    {
        multiControllerDict = new Dictionary<string, MultiMonsterController>();

        foreach (KeyValuePair<string, EnemyModelBean> entry in dict)
        {
            EnemyModelBean bean = entry.Value;

            multiControllerDict.Add(bean.Body.name, bean.Body.GetComponent<MultiMonsterController>());
        }
    }

    public void AddNetworkMultiController(string name, EnemyModelBean bean)
    {
        // The caller supplies the key, which need not be the body name; a name already present
        // makes Add throw.
        ntmultiControllerDict.Add(name, bean.Body.GetComponent<NetworkMultiMonsterController>());
    }

    public void AddMultiController(string name, EnemyModelBean bean)
    {
        multiControllerDict.Add(name, bean.Body.GetComponent<MultiMonsterController>());
    }

    public void AddMapEnemyInfo(string name, QuestMapParamUnit.MapEnemyInfo info)
    {
        infoDict.Add(name, info);
    }

    public void ClearMapEnemyInfo()
    {
        // This is the only place infoDict is created, so it must run before AddMapEnemyInfo is
        // first called.
        infoDict = new Dictionary<string, QuestMapParamUnit.MapEnemyInfo>();
    }

    public QuestMapParamUnit.MapEnemyInfo GetMapEnemyInfo(string name)
    {
        // An unknown name throws KeyNotFoundException instead of returning null; the other Get
        // methods behave the same way.
        return (QuestMapParamUnit.MapEnemyInfo)infoDict[name];
    }

    public MonsterController GetMonsterController(string name)
    {
        return (MonsterController)controllerDict[name];
    }

    public NetworkMultiMonsterController GetNtMultiMonsterController(string name)
    {
        return (NetworkMultiMonsterController)ntmultiControllerDict[name];
    }

    public MultiMonsterController GetMultiMonsterController(string name)
    {
        return (MultiMonsterController)multiControllerDict[name];
    }

    public Dictionary<string, MonsterController> GetControllerDictionary()
    {
        // Returns the manager's own map instead of a copy, so changes callers make through it also
        // change the manager's map.
        return controllerDict;
    }

    public Dictionary<string, MultiMonsterController> GetMultiControllerDictionary()
    {
        return multiControllerDict;
    }

    public Dictionary<string, NetworkMultiMonsterController> GetNtMultiControllerDictionary()
    {
        return ntmultiControllerDict;
    }

    public void RemoveController(string name)
    {
        // Photon is checked before Bluetooth, and the mode must match the one used when the maps
        // were built, or the removal hits a different map; Remove on a missing name just returns
        // false.
        if (Toolbox.PhotonConnector.IsMultiplay)
        {

            ntmultiControllerDict.Remove(name);

        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {

            multiControllerDict.Remove(name);

        }else
        {

            controllerDict.Remove(name);

        }
    }

    /// <summary>
    /// 全てのモンスターがIdle状態かどうかを判定
    /// </summary>
    public bool IsAllMonsterIdle()
    {
        // With an empty map no loop body runs and the method reaches the final true, so a stage
        // with no monsters counts as all idle.
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            // The Photon controllers report MultiMonsterState, while the Bluetooth and
            // single-player ones report EnemyState, so each branch compares against its own Idle
            // value.
            foreach (KeyValuePair<string, NetworkMultiMonsterController> entry in ntmultiControllerDict)
            {
                NetworkMultiMonsterController controller = entry.Value;

                // Any state other than Idle makes the whole check false at once.
                if (controller.GetMyState() != MultiMonsterState.Idle)
                {
                    return false;
                }
            }
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            foreach (KeyValuePair<string, MultiMonsterController> entry in multiControllerDict)
            {
                MultiMonsterController controller = entry.Value;

                if (controller.GetMyState() != EnemyState.Idle)
                {
                    return false;
                }
            }
        }
        else {
            foreach (KeyValuePair<string, MonsterController> entry in controllerDict)
            {
                MonsterController controller = entry.Value;

                if (controller.GetMyState() != EnemyState.Idle)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
