/*
 * Holds attribute parameters in a dictionary keyed by integer, which the constructor creates
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 属性パラメータ管理用クラス
/// </summary>
public class AttachParamManager
{
    public AttachParamManager()
    {
        this.DataList = new Dictionary<int, AttachParam>();
    }
    public Dictionary<int, AttachParam> DataList { get; set; }
}
