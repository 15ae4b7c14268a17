/*
 * Gives a character one special skill object chosen by its SkillType and passes init, launch,
 * per-frame update and turn reset calls on to it. Only types 4 and 5 produce a skill; for any
 * other type the skill stays null, and the guarded methods do nothing or return 0. The static
 * ExecuteTurnReset picks the active connection mode and resets every registered player's skill.
 */
using UnityEngine;

public class FireSkillController : MonoBehaviour
{
    private AFireSkill Skill;

    public void
    InitSkillController(BasicCharacterData characterData)
    {
        Skill = GetSkillFromSkillType((int)characterData.SkillType);
        if (Skill != null)
        {
            // SkillAttack is treated as a percentage, so 150 becomes a 1.5f multiplier.
            Skill.Init(gameObject, characterData.SkillAttack / 100f, false);
        }
    }

    public void
    SetLaunchPositionAndRotation()
    {
        // This call has no null check, so it needs a skill of type 4 or 5.
        Skill.SetLaunchPositionAndRotation();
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

    /// <summary>
    /// Maps the numeric skill type to a concrete class; the result stays null for any other value.
    /// </summary>
    AFireSkill
    GetSkillFromSkillType(int skillTypeIndex)
    {
        AFireSkill skill = null;

        if (skillTypeIndex == 4)
        {
            skill = System.Activator.CreateInstance(typeof(SpecialSkillLaserSingle)) as AFireSkill;
        }
        if (skillTypeIndex == 5)
        {
            skill = System.Activator.CreateInstance(typeof(SpecialSkillLaserCross)) as AFireSkill;
        }

        return skill;
    }

    /// <summary>
    /// Each player object in the dictionary must carry a FireSkillController, since the
    /// GetComponent result is used directly.
    /// </summary>
    static void
    ExecuteSkillReset_SOLO()
    {
        var dict = UserDataManager.GetInstance().GetControllerDictionary();
        foreach (var pair in dict)
        {
            var player = pair.Value;
            var fireSkillCtrl = player.GetComponent<FireSkillController>();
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
            var fireSkillCtrl = player.GetComponent<FireSkillController>();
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
            var fireSkillCtrl = player.GetComponent<FireSkillController>();
            fireSkillCtrl.TurnReset();
        }
    }

    #region publikkusu-api

    /// <summary>
    /// Photon multiplay is checked before Bluetooth multiplay, so if both report true only the
    /// Photon dictionary is reset; solo is used only when neither does.
    /// </summary>
    public static void
    ExecuteTurnReset()
    {
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            FireSkillController.ExecuteSkillReset_NTMULTI();
        }
        else
        if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            FireSkillController.ExecuteSkillReset_MULTI();
        }
        else
        {
            FireSkillController.ExecuteSkillReset_SOLO();
        }
    }

    #endregion
}
