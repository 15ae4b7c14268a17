using UnityEngine;

/// <summary>
/// Empty test behaviour with no state.
/// </summary>
public class TestSave : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () {

	}
}
