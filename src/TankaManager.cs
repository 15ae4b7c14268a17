/*
 * Creates the three text objects used for a word prompt and remembers whether the last attempt
 * succeeded. GetTangoList builds new objects on every call and places the three words at fixed
 * screen points in one of three rotations. Other code records success through SetTankaResult and
 * reads it back with IsSuccessTanka.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankaManager : MonoBehaviour {
    private List<Vector3> vecList;
    private bool successTanka;
    /// <summary>
    /// GUIText is placed by its transform in viewport space, so these are screen fractions from the
    /// bottom-left: two points near the top and one lower in the middle.
    /// </summary>
    private Vector3 vec1 = new Vector3(0.2f, 0.8f, 0f);
    private Vector3 vec2 = new Vector3(0.6f, 0.8f, 0f);
    private Vector3 vec3 = new Vector3(0.4f, 0.2f, 0f);

    public TankaManager() {
    }

    private static TankaManager instance = null;

	/// <summary>
	/// Only the first component to wake becomes the shared instance; later ones destroy themselves.
	/// </summary>
	void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(this);
        }
	}

	public static TankaManager GetInstance() {
        return instance;
	}

    public bool IsSuccessTanka() {
        return successTanka;
    }

    public void SetTankaResult(bool isSuccess) {
        successTanka = isSuccess;
    }

    public List<GameObject> GetTangoList() {
        List<GameObject> tangoList = new List<GameObject>();
        // Each call makes three new scene objects, and the caller receives them in the returned
        // list.
        GameObject go1 = new GameObject("tango_00_00");
        GUIText tango1 = go1.AddComponent<GUIText>();
        GameObject go2 = new GameObject("tango_00_01");
        GUIText tango2 = go2.AddComponent<GUIText>();
        GameObject go3 = new GameObject("tango_00_02");
        GUIText tango3 = go3.AddComponent<GUIText>();

        vecList = new List<Vector3>();
        vecList.Add(vec1);
        vecList.Add(vec2);
        vecList.Add(vec3);

        // Random.Range with int bounds excludes the upper bound, so num is 0, 1 or 2. Each case
        // shifts the three positions cyclically: case 1 puts the first word at vec2, the second at
        // vec3 and the third at vec1.
        int num = Random.Range(0, vecList.Count);
        switch (num) {
            case 0:
                tango1.transform.position = vecList[0];
                tango2.transform.position = vecList[1];
                tango3.transform.position = vecList[2];
                break;
            case 1:
                tango1.transform.position = vecList[1];
                tango2.transform.position = vecList[2];
                tango3.transform.position = vecList[0];
                break;
            case 2:
                tango1.transform.position = vecList[2];
                tango2.transform.position = vecList[0];
                tango3.transform.position = vecList[1];
                break;
        }

        tango1.fontSize = 40;
        tango2.fontSize = 40;
        tango3.fontSize = 40;
        tango1.color = Color.red;
        tango2.color = Color.red;
        tango3.color = Color.red;

        tango1.text = "びびっ";
        tango2.text = "てんじゃ";
        tango3.text = "ねえよ";

        tangoList.Add(go1);
        tangoList.Add(go2);
        tangoList.Add(go3);

        return tangoList;
    }


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
