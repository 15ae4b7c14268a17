using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One asset bundle of the list: its name, the path and version on the resource server, and the
/// bundle once it is loaded. Downloads run through the dictionary's job queue.
/// </summary>
public class AssetBundleHandle
{
	public delegate void DownloadCallback(AssetBundleHandle handle);

	/// <summary>
	/// URL and version of every bundle fetched in this run, so IsCached can tell what a new
	/// download would cost.
	/// </summary>
	private static Dictionary<string, int> cachedVersions = new Dictionary<string, int>();

	private string name;
	private string path;
	private int version;
	private bool mark;
	private AssetBundle assetBundle;
	private bool isDone;
	private bool downloading;
	private bool keepLoaded;
	private string error;
	private int lockCount;
	private List<DownloadCallback> callbacks = new List<DownloadCallback>();

	public static AssetBundleHandle Create(string name, string path, int version, bool mark)
	{
		AssetBundleHandle handle = new AssetBundleHandle();
		handle.name = name;
		handle.path = path;
		handle.version = version;
		handle.mark = mark;
		return handle;
	}

	/// <summary>
	/// ソフトウェアリセット: forgets which bundles were fetched in this run.
	/// </summary>
	public static void ResetStaticProperty()
	{
		cachedVersions.Clear();
	}

	public string Name
	{
		get { return name; }
	}

	public string Path
	{
		get { return path; }
	}

	public int Version
	{
		get { return version; }
	}

	public bool Registered { get; set; }

	public AssetBundle AssetBundle
	{
		get { return assetBundle; }
	}

	/// <summary>
	/// True once the last download has ended, whether it succeeded or set Error.
	/// </summary>
	public bool IsDone
	{
		get { return isDone; }
	}

	public string Error
	{
		get { return error; }
	}

	public void ChangeUrl(string path, int version)
	{
		this.path = path;
		this.version = version;
	}

	/// <summary>
	/// Local bundles are read from the local bundle folder, all others from the resource server.
	/// </summary>
	public string GetURL()
	{
		if (CustomPreference.UseLocalBundle || PlayerPreference.UsePreInBundle) {
			return "file://" + CustomPreference.GetLocalBundlePath() + path;
		}
		return CustomPreference.GetResourceServerURL() + path;
	}

	public bool IsCached()
	{
		int cached;
		return cachedVersions.TryGetValue(GetURL(), out cached) && cached == version;
	}

	public bool Download()
	{
		return Download(true, null);
	}

	public bool Download(bool load)
	{
		return Download(load, null);
	}

	/// <summary>
	/// Fetches the bundle; with load false it is only brought into the cache and not kept. False
	/// when nothing is left to do: then IsDone is already true and the callback does not run.
	/// Otherwise the callback runs when the download ends.
	/// </summary>
	public bool Download(bool load, DownloadCallback callback)
	{
		if (assetBundle != null || (!load && isDone && error == null && IsCached())) {
			isDone = true;
			return false;
		}

		if (callback != null) {
			callbacks.Add(callback);
		}
		keepLoaded |= load;
		if (downloading) {
			return true;
		}

		downloading = true;
		isDone = false;
		error = null;
		Toolbox.AssetManager.Dictionary.AddJob(DownloadCoroutine(), Cancel);
		return true;
	}

	private IEnumerator DownloadCoroutine()
	{
		string url = GetURL();
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		yield return www;

		// Unload or a cancel during the download leaves nothing to keep.
		if (!downloading) {
			www.Dispose();
			yield break;
		}

		if (www.error != null) {
			error = www.error;
		} else {
			cachedVersions[url] = version;
			if (keepLoaded) {
				assetBundle = www.assetBundle;
				// A sound bank's items go into the audio controller under the bank's name (AudioManager.LoadBank waits for this).
				if (name.EndsWith(".se")) {
					Toolbox.AudioManager.Load(name, assetBundle);
				}
			} else if (www.assetBundle != null) {
				www.assetBundle.Unload(false);
			}
		}
		www.Dispose();
		Finish();
	}

	private void Cancel()
	{
		if (downloading) {
			error = "canceled";
			Finish();
		}
	}

	private void Finish()
	{
		downloading = false;
		keepLoaded = false;
		isDone = true;
		List<DownloadCallback> list = callbacks;
		callbacks = new List<DownloadCallback>();
		foreach (DownloadCallback callback in list) {
			callback(this);
		}
	}

	/// <summary>
	/// A locked bundle stays loaded through Unload until every Lock is matched by Unlock.
	/// </summary>
	public void Lock()
	{
		++lockCount;
	}

	public void Unlock()
	{
		if (lockCount > 0) {
			--lockCount;
		}
	}

	public void Unload()
	{
		Unload(false);
	}

	public void Unload(bool unloadAllLoadedObjects)
	{
		if (lockCount > 0) {
			return;
		}
		Release(unloadAllLoadedObjects);
	}

	public void UnloadForce()
	{
		lockCount = 0;
		Release(true);
	}

	private void Release(bool unloadAllLoadedObjects)
	{
		if (assetBundle != null) {
			if (name.EndsWith(".se")) {
				Toolbox.AudioManager.Unload(name);
			}
			assetBundle.Unload(unloadAllLoadedObjects);
			assetBundle = null;
		}
		downloading = false;
		keepLoaded = false;
		isDone = false;
		error = null;
		callbacks.Clear();
	}

	public override string ToString()
	{
		return string.Format("{0} {1} v{2}{3}{4}{5}", name, path, version,
		                     Registered ? " registered" : string.Empty,
		                     mark ? " marked" : string.Empty,
		                     assetBundle != null ? " loaded" : (isDone ? " done" : string.Empty));
	}
}
