/*
 * Explosion variant that sets DamageFactor to 1.2 before base OnInit runs.
 */
using UnityEngine;

public class FriendlyFireSkillExplosion_XXL : FriendlyFireSkillExplosion {

    protected override void OnInit() {
        DamageFactor = 1.2f;
		base.OnInit();
	}
}
