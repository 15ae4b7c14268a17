/*
 * Keeps one instantiated light rig, chosen by character category, from the prefabs in the light
 * bundle. Start indexes the bundle's GameObjects by name and shows the Player rig, so the light
 * bundle loader must have finished first.
 */
using UnityEngine;
using System.Collections.Generic;

public	class ModelViewerLightManager : MonoBehaviour
{
	public enum nLight
	{
		Player,
		Enemy,
		NPC,
		Boss,
		None,
	};
	
	private Dictionary<nLight, GameObject> mLightObject;
	
	private GameObject mCurrentObject;
	
	public void	ChangeLight(nLight lightType)
	{
		if ( mCurrentObject )
		{			
			Object.Destroy ( mCurrentObject );
			mCurrentObject = null;
		}

		// Throws if no prefab of that type was loaded.
		mCurrentObject = Instantiate( mLightObject[ lightType ] ) as GameObject;
	}
	
	
	// Use this for initialization
	void Start ()
	{
		mCurrentObject = null;

		mLightObject = new Dictionary<nLight, GameObject>();
		
		LoadData();

		ChangeLight(nLight.Player);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	private void LoadData()
	{
		GameObject go = GameObject.Find("ModelViewerLightBundleLoader(Clone)");
		ModelViewerLightBundleLoader Loader = go.GetComponent<ModelViewerLightBundleLoader>();
		
		AssetBundle ab = Loader.GetAssetBundle();
		
		var assets = ab.LoadAll(typeof(GameObject));
		foreach(Object item in assets)
		{
			if(item is GameObject)
			{
				var asset = item as GameObject;
				AddData(asset);
			}
		}
	}
	
	private void AddData(GameObject AddData)
	{
		nLight lightType = nLight.None;
		// Order matters: a name containing NPC also contains PC, so NPC is tested before PC. Names
		// matching none are ignored, and a second prefab of the same type makes Add throw.
		if(AddData.name.IndexOf("Boss") >= 0 )
		{
			lightType = nLight.Boss;
		}
		else if(AddData.name.IndexOf("Enemy") >= 0 )
		{
			lightType = nLight.Enemy;			
		}
		else if(AddData.name.IndexOf("NPC") >= 0 )
		{
			lightType = nLight.NPC;			
		}
		else if(AddData.name.IndexOf("PC") >= 0 )
		{
			lightType = nLight.Player;			
		}
		if(lightType != nLight.None)
		{
			mLightObject.Add( lightType, AddData);
		}
	}

}
