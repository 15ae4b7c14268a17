/*
 * Explosion2 variant that sets DamageFactor to 1.0 before the base setup.
 */
using UnityEngine;

public class FriendlyFireSkillExplosion2_XL : FriendlyFireSkillExplosion2 {
   
    protected override void OnInit() {
        DamageFactor = 1.0f;
		base.OnInit();
	}
}
