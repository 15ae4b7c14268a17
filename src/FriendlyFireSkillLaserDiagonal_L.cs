/*
 * Sets DamageFactor to 1.25 before the base diagonal laser set-up.
 */
using UnityEngine;
using static Mirabex.Data;

public class FriendlyFireSkillLaserDiagonal_L : FriendlyFireSkillLaserDiagonal
{
    protected override void OnInit()
    {
        DamageFactor = 1.25f;
        base.OnInit();
    }
}
