/*
 * Keeps the party data for a battle and, for each play mode, a dictionary from character
 * GameObject names to that mode's controller component. InitUserData wraps four character data
 * objects into a UserData with a single deck. The total methods ignore that stored data and ask
 * DataConverter for a fresh list chosen by the connector flags. The controller dictionaries are
 * built by the Make methods and stay null until then, so the matching Get methods and
 * IsFinishStartRun need them built first.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserDataManager
{
    private Dictionary<string, PlayerController> controllerDict;
    private Dictionary<string, MultiPlayerController> multiControllerDict;
    private Dictionary<string, NetworkMultiPlayerController> ntmultiControllerDict;
    private UserData userData;

    private UserDataManager()
    {

    }

    private static UserDataManager instance = new UserDataManager();

    public static UserDataManager GetInstance()
    {
        return instance;
    }

    public void InitUserData(BasicCharacterData yankee1, BasicCharacterData yankee2,BasicCharacterData yankee3,BasicCharacterData helper)
    {
        List<BasicCharacterData> list1 = new List<BasicCharacterData>();

        list1.Add(yankee1);
        list1.Add(yankee2);
        list1.Add(yankee3);
        list1.Add(helper);

        List<List<BasicCharacterData>> lists = new List<List<BasicCharacterData>>();

        lists.Add(list1);

        // The four entries form one inner list, so the deck data holds exactly one deck; each call
        // replaces the previous UserData.
        userData = new UserData(new DeckData(lists), 0);
    }

    public UserData GetPlayerData()
    {
        return userData;
    }

    List<BasicCharacterData> GetPlayerDataList()
    {
        // Same order as DataConverter: Photon, then Bluetooth, then single play.
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            return DataConverter.GetInstance().GetNetworkMultiPlayerDataList();
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            return DataConverter.GetInstance().GetMultiPlayerDataList();
        }
        else
        {
            return DataConverter.GetInstance().GetSinglePlayerDataList();
        }

    }

    public int GetTotalHp()
    {
        // Each total rebuilds the list from the current Data; with fewer than four network players
        // the list is empty and the total is 0.
        List<BasicCharacterData> list = GetPlayerDataList();
        int hp = 0;
        foreach (BasicCharacterData data in list)
        {
            hp += data.MaxHp;
        }
        return hp;
    }

    public int GetTotalAttack()
    {
        List<BasicCharacterData> list = GetPlayerDataList();
        int attack = 0;
        foreach (BasicCharacterData data in list)
        {
            attack += data.Attack;
        }
        return attack;
    }

    public int GetTotalSpeed()
    {
        List<BasicCharacterData> list = GetPlayerDataList();
        // Summed as a double and cut toward zero on return: a sum of 12.9 returns 12.
        double speed = 0;
        foreach (BasicCharacterData data in list)
        {
            speed += data.Speed;
        }
        return (int)speed;
    }


    public void MakeControllerDict(List<CharacterModelBean> list)
    {
        controllerDict = new Dictionary<string, PlayerController>();

        foreach (CharacterModelBean bean in list)
        {
            // Dictionary.Add throws on a repeated name, so bodies need distinct names; a body
            // without the component is stored with a null value.
            controllerDict.Add(bean.Body.name, bean.Body.GetComponent<PlayerController>());
        }
    }

    public void MakeNtMultiControllerDict(List<CharacterModelBean> list)
    {
        ntmultiControllerDict = new Dictionary<string, NetworkMultiPlayerController>();

        foreach (CharacterModelBean bean in list)
        {
            ntmultiControllerDict.Add(bean.Body.name, bean.Body.GetComponent<NetworkMultiPlayerController>());
        }
    }

    public void MakeMultiControllerDict(List<CharacterModelBean> list)
    {
        multiControllerDict = new Dictionary<string, MultiPlayerController>();

        foreach (CharacterModelBean bean in list)
        {
            multiControllerDict.Add(bean.Body.name,bean.Body.GetComponent<MultiPlayerController>());
        }
    }

    public PlayerController GetController(string name)
    {
        // An unknown name throws KeyNotFoundException; before MakeControllerDict has run, the
        // dictionary itself is null.
        return controllerDict[name];
    }

    public MultiPlayerController GetMultiController(string name)
    {
        return multiControllerDict[name];
    }

    public NetworkMultiPlayerController GetNtMultiController(string name)
    {
        return ntmultiControllerDict[name];
    }

    public Dictionary<string,PlayerController> GetControllerDictionary()
    {
        return controllerDict;
    }

    public Dictionary<string,MultiPlayerController> GetMultiControllerDictionary()
    {
        return multiControllerDict;
    }

    public Dictionary<string,NetworkMultiPlayerController> GetNtMultiControllerDictionary()
    {
        return ntmultiControllerDict;
    }

    public bool IsFinishStartRun()
    {
        // Checks only single-play controllers; returns true once none is still in StartRun, and
        // also when the dictionary is empty.
        foreach (KeyValuePair<string, PlayerController> pair in controllerDict)
        {
            if (pair.Value.GetMyState() == SinglePlayerState.StartRun)
            {
                return false;
            }
        }

        return true;
    }
}
