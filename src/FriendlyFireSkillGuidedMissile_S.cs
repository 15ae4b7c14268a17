/*
 * Sets DamageFactor to 0.4 before the base missile set-up runs.
 */
using UnityEngine;
using static Mirabex.Data;

public class FriendlyFireSkillGuidedMissile_S : FriendlyFireSkillGuidedMissile
{
    protected override void OnInit()
    {
        DamageFactor = 0.4f;
        base.OnInit();
    }
}
