/*
 * Holds ability data. AbilityParam keeps a dictionary from AbilityId to Ability. Each Ability
 * carries an id, a name, an effect type and a target attribute, and turns its killer type into a
 * damage multiplier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Mirabex;

/// <summary>
/// アビリティパラメータ管理用クラス
/// </summary>
public class AbilityParam
{
    /// <summary>
    /// The dictionary is created empty, so DataList is non-null until someone assigns it.
    /// </summary>
    public AbilityParam()
    {
        this.DataList = new System.Collections.Generic.Dictionary<AbilityId, Ability>();
    }
    public System.Collections.Generic.Dictionary<AbilityId, Ability> DataList { get; set; }
}

/// <summary>
/// アビリティ情報
/// </summary>
public class Ability
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Ability()
    {
        // These defaults describe a placeholder ability of plain killer type with no target
        // attribute.
        this.AbilityId = AbilityId.BATTLE_PINCHIDE_BERSERKER;
        AbilityName = "ダミーアビリティ";
        Type = nType.killer;
        TargetAttach = Attach.none;
    }

    public AbilityId AbilityId { get; set; }//アビリティID
    public string AbilityName { get; set; }//アビリティ名
    public nType Type { get; set; }//種別
    public Attach TargetAttach { get; set; }//対象属性

    //キラーP
    public float GetKillerRate()
    {
        // killer gives 1.5, killerL gives 2.5 and killerXL gives 3.0. Every other type (none, ADW,
        // AGB, SB) falls through to the neutral 1.0.
        if (Type == nType.killer) { return 1.5f; }
        if (Type == nType.killerL) { return 2.5f; }
        if (Type == nType.killerXL) { return 3.0f; }

        return 1.0f;
    }

    //キラーレベル
    public enum nKillerLevel
    {
        none,
        N,
        L,
        EL,
    }

    //==========================================================================
    // 戦闘・沈静化効果
    //==========================================================================

    //種別
    public enum nType
    {
        none,
        ADW,                //防御効果
        AGB,                //足場効果
        SB,                 //GETUP効果
        killer,             //キラー効果
        killerL,            //キラー効果
        killerXL,           //キラー効果
    }
}
