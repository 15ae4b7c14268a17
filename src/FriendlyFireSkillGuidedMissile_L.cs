/*
 * Sets DamageFactor to 0.8 before the base missile set-up runs.
 */
using UnityEngine;
using static Mirabex.Data;

public class FriendlyFireSkillGuidedMissile_L : FriendlyFireSkillGuidedMissile
{
    protected override void OnInit()
    {
        DamageFactor = 0.8f;
        base.OnInit();
    }
}
