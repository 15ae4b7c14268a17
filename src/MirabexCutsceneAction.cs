/*
 * Runs named cutscene actions as static methods that share one cutscene reference and one finish
 * callback, so the last values set by any instance apply to all. CharaShake shakes the target's
 * MessageSprite child and then reports the action name through the callback.
 */
using UnityEngine;
using System;

public class MirabexCutsceneAction : MonoBehaviour {

    static Mirabex2DCutscene cutscene = null;
    protected static Action<string> finishCallback;
    
	void Start () {
        cutscene = GetComponent<Mirabex2DCutscene>();
        return;
	}
	
	void Update () {
	}

    public void SetFinishCallback(Action<string> func) {
        finishCallback = func;
        return;
    }

    public static void SampleFunc(string actionName, GameObject goTarget) {
        return;
    }

    public static void MessageOff(string actionName, GameObject goTarget) {
        return;
    }

    public static void CharaShake(string actionName, GameObject goTarget) {
        // Until Start has stored a cutscene component, this returns silently without calling the
        // finish callback.
        if(cutscene == null) {
            return;
        }
        Transform trMessage = GarbezaUIUtility.FindChildRecursively(goTarget.transform, "MessageSprite");
        if(trMessage == null) {
            return;
        }

        MirabexCutsceneFade fade = trMessage.gameObject.GetComponent<MirabexCutsceneFade>();
        if(fade == null) {
            return;
        }
        fade.Shake(0.3f, 9f, () => {
            if(finishCallback != null) {
                finishCallback(actionName);
            }
            return;
        });

        return;
    }
}
