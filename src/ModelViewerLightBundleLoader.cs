/*
 * Requests the light asset bundle on Start and reports loading until the download callback fires;
 * GetAssetBundle returns that same dictionary entry's bundle.
 */
using UnityEngine;

public	class ModelViewerLightBundleLoader : MonoBehaviour
{
	private bool mIsLoadEnd;
	
	
	public bool IsLoading()
	{
		return mIsLoadEnd ? false : true;
	}
	
	public AssetBundle GetAssetBundle()
	{
		return Toolbox.AssetManager.Dictionary["ModelViewerLight.bytes"].AssetBundle;
	}
	
	// Use this for initialization
	void Start ()
	{
		mIsLoadEnd = false;
		
		//ロードを要求
		LoadBundle();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	private void LoadBundle()
	{		
		Toolbox.AssetManager.Dictionary["ModelViewerLight.bytes"].Download(true, LoadBundleCallBuck);
	}
	
	private void LoadBundleCallBuck(AssetBundleHandle handle)
	{
		mIsLoadEnd = true;
	}
}
