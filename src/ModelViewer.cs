/*
 * Makes sure a "UI_Root" object exists at startup by instantiating the "Prefabs/UI_Root" resource
 * and keeping it across scene loads. When run as a coroutine Start, it then waits one frame if
 * Toolbox.BootSystem is still null.
 */
using UnityEngine;
using System.Collections;

public class ModelViewer : MonoBehaviour {
	GameObject viewModel;

	
	private IEnumerator Start ()
	{
		GameObject goUIRoot = GameObject.Find("UI_Root");
		if( goUIRoot == null )
		{
			GameObject prefab = ( GameObject )Resources.Load( "Prefabs/UI_Root" );
			if( prefab != null )
			{
				goUIRoot = ( GameObject )GameObject.Instantiate( prefab );
				// Renaming drops the "(Clone)" suffix so later lookups by "UI_Root" find it.
				goUIRoot.name = "UI_Root";
				GameObject.DontDestroyOnLoad( goUIRoot );
			}
		}
		
	    if (Toolbox.BootSystem == null)
	        yield return 0;
	}
	
	
	void Update ()
	{
	
	}
}
