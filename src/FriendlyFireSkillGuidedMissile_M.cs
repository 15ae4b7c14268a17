/*
 * Sets DamageFactor to 0.6 before the base missile set-up runs.
 */
using UnityEngine;
using static Mirabex.Data;

public class FriendlyFireSkillGuidedMissile_M : FriendlyFireSkillGuidedMissile
{
    protected override void OnInit()
    {
        DamageFactor = 0.6f;
        base.OnInit();
    }
}
