/*
 * Explosion variant that sets DamageFactor to 0.8 before base OnInit runs.
 */
using UnityEngine;

public class FriendlyFireSkillExplosion_L : FriendlyFireSkillExplosion {

	protected override void OnInit() {
		DamageFactor = 0.8f;
		base.OnInit();
	}
}
