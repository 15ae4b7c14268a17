/*
 * Explosion variant that sets FXName before base OnInit creates the effect.
 */
using UnityEngine;

public class FriendlyFireSkillExplosion2 : FriendlyFireSkillExplosion {

	protected override void OnInit() {
		FXName = "e504";
		base.OnInit();
	}
}
