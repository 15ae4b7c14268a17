using UnityEngine;

/// <summary>
/// Creates a Bluetooth title data string and reads it back into a second object.
/// </summary>
public class TestBitFlag : MonoBehaviour
{
    MirabexBluetoothTitleData mirabexNameData;
	// Use this for initialization
	void Start ()
    {
        mirabexNameData = new MirabexBluetoothTitleData();

        string ddd = mirabexNameData.Create(2, 1, 720, "はなまる1574世");

        MirabexBluetoothTitleData mirabexNameData2 = new MirabexBluetoothTitleData();
        mirabexNameData2.Deserialize(ddd);
	}

	// Update is called once per frame
	void Update () {
	}

}
