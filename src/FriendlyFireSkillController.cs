/*
 * Builds a friendship-combo skill for a character from its combo id, creating the skill class
 * named in a static parameter table. Launch, update and turn reset calls are then passed on to
 * that skill. When the id is missing or has no skill data, the skill stays null and the guarded
 * calls do nothing or return 0. ExecuteTurnReset resets every player's combo skill in the active
 * connection mode. Separately, FriendlyFireSkillDataList builds an id-to-class table of fifteen
 * entries during static initialization.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendlyFireSkillController : MonoBehaviour
{
    /// <summary>
    /// Holds the combo id even when no skill could be built for it.
    /// </summary>
    public int SkillType { get; private set; }

    // スキルの設定
    private AFriendlyFireSkill Skill;

    // スキルパラメータ一覧
    public static FriendlyFireSkillDataList SkillDataList = new FriendlyFireSkillDataList();

    public void
    InitSkillController(BasicCharacterData characterData)
    {
        // The same id both selects the skill and is stored in SkillType.
        Skill = GetSkillFromSkillType(characterData.FriendshipCombo.FriendshipComboId);
        SkillType = characterData.FriendshipCombo.FriendshipComboId;
        if (Skill != null)
        {
            Skill.Init(gameObject, characterData.FriendshipCombo);
        }
    }

    public int
    LaunchSkill()
    {
        int damage = 0;
        if (Skill != null)
        {
            damage = Skill.LaunchSkill();
        }
        return damage;
    }

    public void
    TurnReset()
    {
        if (Skill != null)
        {
            Skill.TurnReset();
        }
    }

    void
    Update()
    {
        if (Skill != null)
        {
            Skill.Update();
        }
    }

    AFriendlyFireSkill
    GetSkillFromSkillType(int skillTypeIndex)
    {
        AFriendlyFireSkill skill = null;

        // Both the key and its skill data are checked, so a combo without skill data gives null
        // rather than an exception.
        if (Mirabex.Data.Static.FriendshipComboParamList.DataList.ContainsKey(skillTypeIndex) 
        && Mirabex.Data.Static.FriendshipComboParamList.DataList[skillTypeIndex].FriendlyFireSkillData != null)
        {
            System.Type skillType = Mirabex.Data.Static.FriendshipComboParamList.DataList[skillTypeIndex].FriendlyFireSkillData.SkillType;
            // Activator needs a parameterless constructor on the stored type; a type that does not
            // derive from AFriendlyFireSkill turns into null through the as cast.
            skill = System.Activator.CreateInstance(skillType) as AFriendlyFireSkill;
        }

        return skill;
    }

    /// <summary>
    /// Every player object must have a FriendlyFireSkillController, since the GetComponent result
    /// is used without a check.
    /// </summary>
    static void
    ExecuteSkillReset_SOLO()
    {
        var dict = UserDataManager.GetInstance().GetControllerDictionary();
        foreach (var pair in dict)
        {
            var player = pair.Value;
            var fireSkillCtrl = player.GetComponent<FriendlyFireSkillController>();
            fireSkillCtrl.TurnReset();
        }
    }

    static void
    ExecuteSkillReset_MULTI()
    {
        var dict = UserDataManager.GetInstance().GetMultiControllerDictionary();
        foreach (var pair in dict)
        {
            var player = pair.Value;
            var fireSkillCtrl = player.GetComponent<FriendlyFireSkillController>();
            fireSkillCtrl.TurnReset();
        }
    }

    static void
    ExecuteSkillReset_NTMULTI()
    {
        var dict = UserDataManager.GetInstance().GetNtMultiControllerDictionary();
        foreach (var pair in dict)
        {
            var player = pair.Value;
            var fireSkillCtrl = player.GetComponent<FriendlyFireSkillController>();
            fireSkillCtrl.TurnReset();
        }
    }

    #region publikkusu-api

    /// <summary>
    /// Photon takes precedence over Bluetooth; solo is the fallback when neither reports multiplay.
    /// </summary>
    public static void
    ExecuteTurnReset()
    {
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            FriendlyFireSkillController.ExecuteSkillReset_NTMULTI();
        }
        else
        if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            FriendlyFireSkillController.ExecuteSkillReset_MULTI();
        }
        else
        {
            FriendlyFireSkillController.ExecuteSkillReset_SOLO();
        }
    }

    #endregion
}


/// <summary>
/// Ids are grouped in tens, and each group of three maps to one class family with suffixes such as
/// _L, _XL and _XXL.
/// </summary>
public class FriendlyFireSkillDataList
{
    // スキルのデータ一覧
    public Dictionary<int, FriendlyFireSkillData> FriendlySkillDatas = new Dictionary<int, FriendlyFireSkillData>();

    public
    FriendlyFireSkillDataList()
    {
        AddSkillData(10, typeof(FriendlyFireSkillExplosion_L), "icon1", "ExplosionL");
        AddSkillData(11, typeof(FriendlyFireSkillExplosion_XL), "icon1", "ExplosionXL");
        AddSkillData(12, typeof(FriendlyFireSkillExplosion_XXL), "icon1", "ExplosionXXL");
        AddSkillData(20, typeof(FriendlyFireSkillExplosion2_L), "icon2", "Explosion2L");
        AddSkillData(21, typeof(FriendlyFireSkillExplosion2_XL), "icon2", "Explosion2XL");
        AddSkillData(22, typeof(FriendlyFireSkillExplosion2_XXL), "icon2", "Explosion2XXL");
        AddSkillData(30, typeof(FriendlyFireSkillLaserVertical_M), "icon3", "LaserVerticalM");
        AddSkillData(31, typeof(FriendlyFireSkillLaserVertical_L), "icon3", "LaserVerticalL");
        AddSkillData(32, typeof(FriendlyFireSkillLaserVertical_XL), "icon3", "LaserVerticalXL");
        AddSkillData(40, typeof(FriendlyFireSkillLaserDiagonal_M), "icon4", "LaserCrossM");
        AddSkillData(41, typeof(FriendlyFireSkillLaserDiagonal_L), "icon4", "LaserCrossL");
        AddSkillData(42, typeof(FriendlyFireSkillLaserDiagonal_XL), "icon4", "LaserCrossXL");
        AddSkillData(50, typeof(FriendlyFireSkillGuidedMissile_S), "icon5", "HomingS");
        AddSkillData(51, typeof(FriendlyFireSkillGuidedMissile_M), "icon5", "HomingM");
        AddSkillData(52, typeof(FriendlyFireSkillGuidedMissile_L), "icon5", "HomingL");
    }

    /// <summary>
    /// Stores the id and class keyed by the id; Dictionary.Add throws ArgumentException on a
    /// repeated id.
    /// </summary>
    void
    AddSkillData(int id, System.Type skillType, string iconName, string skillName)
    {
        var d = new FriendlyFireSkillData();
        d.SkillId = id;
        d.SkillType = skillType;
        FriendlySkillDatas.Add(d.SkillId, d);
    }
}

/// <summary>
/// Plain record of id and class; SkillId stays -1 until AddSkillData assigns it.
/// </summary>
public class FriendlyFireSkillData
{
    // スキルID
    public int SkillId = -1;

    // スキルクラス
    public System.Type SkillType;

    // 初期化値
    public FriendlyFireSkillData()
    {
    }
}
