/*
 * Maps global status types to sprite asset names, shows the matching text on the battle screen and
 * hides it again after two seconds. It registers itself in Container on Start so other code can
 * reach it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlobalStatusController : MonoBehaviour {
	private Dictionary<GlobalStatusType, string> spriteDict = new Dictionary<GlobalStatusType, string>();
	
	void Awake() {
		spriteDict.Add(GlobalStatusType.AttackUp, "ktin_19");
		spriteDict.Add(GlobalStatusType.EnemyDelay, "ktin_18");
		spriteDict.Add(GlobalStatusType.SpeedUp, "ktin_20");
		spriteDict.Add(GlobalStatusType.Shield, "ktin_21");
		spriteDict.Add(GlobalStatusType.HpUp, "ktin_22");
	}

	void Start () {
		Container.GlobalStatusController = this;
	}
	
	void Update () {
	
	}
	
	public void ShowGlobalStatusText(GlobalStatusType type){
		if(ScreenBattle.Instance) {
			ScreenBattle.Instance.HideGlobalStatusText();
			string assetName = string.Empty;
			// An unmapped type is shown with an empty asset name.
			if(spriteDict.ContainsKey(type)) {
				assetName = spriteDict[type];
			}
			ScreenBattle.Instance.ShowGlobalStatusText(assetName);
		}
		
		// Each call starts its own two-second timer, even when no battle screen exists.
		StartCoroutine("HideGlobalStatusTextProc");
	}
	
	private IEnumerator HideGlobalStatusTextProc() {
		yield return new WaitForSeconds(2.0f);
		if(ScreenBattle.Instance) {
			ScreenBattle.Instance.HideGlobalStatusText();
		}
	}
}
