/*
 * Explosion2 variant that sets DamageFactor to 0.8 before the base setup.
 */
using UnityEngine;

public class FriendlyFireSkillExplosion2_L : FriendlyFireSkillExplosion2 {

	protected override void OnInit() {
		DamageFactor = 0.8f;
		base.OnInit();
	}
}
