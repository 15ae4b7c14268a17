/*
 * Sets DamageFactor to 1.25 before the base vertical laser set-up.
 */
using UnityEngine;
using static Mirabex.Data;

public class FriendlyFireSkillLaserVertical_L : FriendlyFireSkillLaserVertical
{
    protected override void OnInit()
    {
        DamageFactor = 1.25f;
        base.OnInit();
    }
}
