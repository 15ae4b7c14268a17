using UnityEngine;

public class ModelViewerInput : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Space mirrors the Change Model button but keeps the weapon. C sends NextMotion with no
		// direction argument.
		if ( Input.GetKeyDown( KeyCode.Space ) )
		{
			GameObject go = GameObject.Find("LoadmodelInterface(Clone)");
			if (go) {
				go.SendMessage("NextModel");
			}
		}
		
		if ( Input.GetKeyDown( KeyCode.C ) ) 
		{
			GameObject go = GameObject.Find("ModelForViewer(Clone)");
			if (go) {
				go.SendMessage("NextMotion");
			}			
		}
	}
}
