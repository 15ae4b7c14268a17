/*
 * Sets DamageFactor to 1.5 before the base diagonal laser set-up.
 */
using UnityEngine;
using static Mirabex.Data;

public class FriendlyFireSkillLaserDiagonal_XL : FriendlyFireSkillLaserDiagonal
{
    protected override void OnInit()
    {
        DamageFactor = 1.5f;
        base.OnInit();
    }
}
