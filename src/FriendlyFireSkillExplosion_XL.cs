/*
 * Explosion variant that sets DamageFactor to 1.0 before base OnInit runs.
 */
using UnityEngine;

public class FriendlyFireSkillExplosion_XL : FriendlyFireSkillExplosion {
   
    protected override void OnInit() {
        DamageFactor = 1.0f;
		base.OnInit();
	}
}
