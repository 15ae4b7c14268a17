/*
 * Creates effect prefabs from comma-separated parameter strings. The four string parsers differ
 * only in how they build the prefab name (one fixed name or a random pick of three, with or
 * without Element appended) and in their field offsets. Each one hands off to the six-argument
 * BattleSpEffect, which spawns the object under a transform, attaches an EffectEraser with the
 * given lifetime and applies the parsed offsets.
 */
using UnityEngine;

public class AnimationEffect : MonoBehaviour {

    public GameObject[] EffectData;
    public GameObject Enemy;
    /// <summary>
    /// Appended as text to the prefab name by the Element variants, so a value of 0 turns "Hit"
    /// into "Hit0".
    /// </summary>
    public int Element = 0;

    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Returns 0 when the text is not a valid float, so a malformed field becomes a zero offset or
    /// lifetime instead of an exception.
    /// </summary>
    float PaseFloat(string data)
    {
        float value = 0f;
        float.TryParse(data, out value);
        return value;
    }


 /// <summary>
 /// Expects at least twelve fields: three candidate names, position x,y,z, rotation x,y,z,
 /// lifetime, a target field and an attach child name; Random.Range with int bounds picks index 0,
 /// 1 or 2.
 /// </summary>
 void RndBattleSpEffectElement(string e)
    {
        string[] eArray = e.Split(',');
        string EffectName = eArray[Random.Range(0, 3)] + Element.ToString();
        Vector3 position = new Vector3(PaseFloat(eArray[3]), PaseFloat(eArray[4]), PaseFloat(eArray[5]));
        Vector3 rotation = new Vector3(PaseFloat(eArray[6]), PaseFloat(eArray[7]), PaseFloat(eArray[8]));
        float eTime = PaseFloat(eArray[9]);
        GameObject target = ((eArray[10]).Equals("0"))? TurnManager.GetInstance().GetAttackPlayer() : TurnManager.GetInstance().GetAttackPlayer();
        string attach = eArray[11];
        BattleSpEffect(EffectName, position, rotation, eTime, target, attach);
    }

    void RndBattleSpEffect(string e)
    {
        string[] eArray = e.Split(',');
        string EffectName = eArray[Random.Range(0, 3)];
        Vector3 position = new Vector3(PaseFloat(eArray[3]), PaseFloat(eArray[4]), PaseFloat(eArray[5]));
        Vector3 rotation = new Vector3(PaseFloat(eArray[6]), PaseFloat(eArray[7]), PaseFloat(eArray[8]));
        float eTime = PaseFloat(eArray[9]);
        GameObject target = ((eArray[10]).Equals("0"))? TurnManager.GetInstance().GetAttackPlayer() : TurnManager.GetInstance().GetAttackPlayer();
        string attach = eArray[11];
        BattleSpEffect(EffectName, position, rotation, eTime, target, attach);
    }

    /// <summary>
    /// Uses the same ten-field layout as BattleSpEffect(string), but appends Element's number to
    /// the name in field 0.
    /// </summary>
    void BattleSpEffectElement(string e)
    {
        string[] eArray = e.Split(',');
        string EffectName = eArray[0] + Element.ToString();
        Vector3 position = new Vector3(PaseFloat(eArray[1]), PaseFloat(eArray[2]), PaseFloat(eArray[3]));
        Vector3 rotation = new Vector3(PaseFloat(eArray[4]), PaseFloat(eArray[5]), PaseFloat(eArray[6]));
        float eTime = PaseFloat(eArray[7]);
        GameObject target = ((eArray[8]).Equals("0"))? TurnManager.GetInstance().GetAttackPlayer() : TurnManager.GetInstance().GetAttackPlayer();
        string attach = eArray[9];
        BattleSpEffect(EffectName, position, rotation, eTime, target, attach);
    }

    void BattleSpEffect(string e)
    {
        string[] eArray = e.Split(',');
        string EffectName = eArray[0];
        Vector3 position = new Vector3(PaseFloat(eArray[1]), PaseFloat(eArray[2]), PaseFloat(eArray[3]));
        Vector3 rotation = new Vector3(PaseFloat(eArray[4]), PaseFloat(eArray[5]), PaseFloat(eArray[6]));
        float eTime = PaseFloat(eArray[7]);
        GameObject target = ((eArray[8]).Equals("0"))? TurnManager.GetInstance().GetAttackPlayer() : TurnManager.GetInstance().GetAttackPlayer();
        string attach = eArray[9];
        BattleSpEffect(EffectName, position, rotation, eTime, target, attach);
    }


	// エフェクト（バトル演出編)
	void BattleSpEffect(string effectName, Vector3 position, Vector3 rotation, float ereaseTime, GameObject target, string attach)
	{
		// The spawn parent defaults to this object; when a target and a non-empty child name are
		// both given, the child found under the target is used instead.
		Transform t = gameObject.transform;
		if (target != null && attach != string.Empty) {
			t = target.transform.FindChild(attach);
		}
		GameObject obj = Toolbox.ObjectManager.CreateObject(effectName, t.position, t.rotation) as GameObject;
        if (obj != null)
        {
            EffectEraser eraser = obj.AddComponent<EffectEraser>();
            eraser.SetEraseTime(ereaseTime);
            // Parenting happens before the offsets below are applied, so the added rotation and
            // position are measured in t's local space.
            obj.transform.parent = t;
        }
		if (obj != null) {
			// Rotation is added as Euler angles to the current local rotation, so a local rotation
			// of (0,90,0) plus (0,0,45) gives (0,90,45).
			obj.transform.localRotation = Quaternion.Euler(obj.transform.localRotation.eulerAngles + rotation);
			obj.transform.localPosition += position;
		}
	}
}
