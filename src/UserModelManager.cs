/*
 * Keeps the character model beans for the current battle and offers lookups over their Body
 * GameObjects. Setting the list also has UserDataManager build the controller dictionary for the
 * active play mode, checking Photon before Bluetooth.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserModelManager
{
    List<CharacterModelBean> list;

    private UserModelManager()
    {
    }

    private static UserModelManager instance = new UserModelManager();

    public static UserModelManager GetInstance()
    {
        return instance;
    }

    public void SetPlayerModelList(List<CharacterModelBean> list)
    {
        // The caller's list is kept by reference, so later changes to it show up in every lookup
        // here.
        this.list = list;

        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            UserDataManager.GetInstance().MakeNtMultiControllerDict(list);
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            UserDataManager.GetInstance().MakeMultiControllerDict(list);
        }
        else
        {
            UserDataManager.GetInstance().MakeControllerDict(list);
        }

    }

    public List<CharacterModelBean> GetPlayerModelList()
    {
        return list;
    }

    public CharacterModelBean GetCharacterModelBean(string name)
    {
        foreach (CharacterModelBean bean in list)
        {

            // Linear search returning the first exact name match, or null when none matches.
            if (bean.Body.name.Equals(name))
            {
                return bean;
            }
        }

        return null;
    }

    public GameObject GetRandomPlayer()
    {
        // Random.Range with int arguments excludes the upper bound, giving indexes 0 to Count-1;
        // with an empty list, list[0] throws.
        int rand = Random.Range(0, list.Count);
        return list[rand].Body;
    }

    public List<EnemyBean> GetEnemyBeanList()
    {
        List<EnemyBean> beanList = new List<EnemyBean>();

        foreach (CharacterModelBean bean in list)
        {
            // The height is dropped, so each position lies flat at y 0.
            Vector3d vec = new Vector3d(bean.Body.transform.position.x, 0, bean.Body.transform.position.z);
            beanList.Add(new EnemyBean(bean.Body.name, vec));
        }

        return beanList;
    }

    public void ResetBondsCombo()
    {
        foreach (CharacterModelBean bean in list)
        {
            // SendMessage calls the method of this name on each script of the body; by default
            // Unity logs an error when no receiver exists.
            bean.Body.SendMessage("ResetBondsComobo");
        }
    }
}
