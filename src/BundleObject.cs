/*
 * Wraps one asset bundle lookup for a coroutine: Download finds the handle by name, downloads only
 * if its bundle is not loaded yet, and polls every second until the callback sets the finish flag.
 * A missing handle or an already loaded bundle sets that flag at once.
 */
using System.Collections;
using UnityEngine;

public class BundleObject
{
	private bool isLoad = false;

	private AssetBundleHandle handle;

	public BundleObject()
	{

	}

	public AssetBundleHandle Handle
	{
		get
		{
			return handle;
		}
	}

	public bool IsDownloadFinish()
	{
		return isLoad;
	}

	public IEnumerator Download(string name)
	{
		isLoad = false;
		handle = Toolbox.AssetManager.Dictionary.Find(name);
		if (handle == null)
		{
			isLoad = true;
			yield break;
		}
		
		if (handle.AssetBundle == null)
		{
			handle.Download(true, DownloadCB);
		}
		else
		{
			isLoad = true;
			yield break;
		}

		while (!isLoad)
		{
			yield return new WaitForSeconds (1.0f);
		}
	}

	public void Unload(bool unloadAllLoadedObjects)
	{
		if (handle == null)
		{
			return ;
		}
		handle.Unload(unloadAllLoadedObjects);
		handle = null;
	}

	private void DownloadCB(AssetBundleHandle handle)
	{
		isLoad = true;
	}
}
