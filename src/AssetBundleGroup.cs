using System.Collections.Generic;

/// <summary>
/// The bundles that one profile names (AssetProfiles), opened and closed together. A group stays
/// in AssetBundleGroups until its last Open is matched by Close.
/// </summary>
public class AssetBundleGroup
{
	private AssetBundleGroups owner;
	private string profile;
	private int openCount;
	private bool locked;
	private bool downloadMode;
	private int pending;
	private bool isDone;
	private Dictionary<string, AssetBundleHandle> handles = new Dictionary<string, AssetBundleHandle>();

	public AssetBundleGroup(AssetBundleGroups owner, string profile)
	{
		this.owner = owner;
		this.profile = profile;

		// Each line of the profile names bundles; a name with * or ? picks every bundle it matches.
		AssetBundleDictionary dictionary = Toolbox.AssetManager.Dictionary;
		foreach (string[] args in CSVReader.Parser(AssetProfiles.GetProfile(profile), " ".ToCharArray(), CSVReader.Options.None)) {
			if (args[0].StartsWith("#")) {
				continue;
			}
			foreach (string name in args) {
				if (name.IndexOfAny("*?".ToCharArray()) >= 0) {
					foreach (AssetBundleHandle handle in dictionary.CollectAssetBundleHandles(name)) {
						handles[dictionary.FindKey(handle)] = handle;
					}
				} else if (name.Length > 0 && dictionary.Find(name) != null) {
					handles[name] = dictionary.Find(name);
				}
			}
		}
	}

	public Dictionary<string, AssetBundleHandle> Handles
	{
		get { return handles; }
	}

	/// <summary>
	/// True once every bundle of the group has been downloaded and loaded, until the group closes.
	/// </summary>
	public bool IsUsed { get; private set; }

	public bool IsDone
	{
		get { return isDone; }
	}

	/// <summary>
	/// The first error among the group's bundles in the last Download, or null.
	/// </summary>
	public string Error { get; private set; }

	/// <summary>
	/// A locked group keeps its bundles loaded through CloseDynamicAll and through other groups
	/// that share them.
	/// </summary>
	public bool Lock
	{
		get { return locked; }
		set {
			if (value == locked) {
				return;
			}
			locked = value;
			foreach (AssetBundleHandle handle in handles.Values) {
				if (locked) {
					handle.Lock();
				} else {
					handle.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// In download mode the bundles are only brought into the cache, not kept loaded.
	/// </summary>
	public void SetDownloadMode(bool mode)
	{
		downloadMode = mode;
	}

	public void Open()
	{
		++openCount;
	}

	public void Download()
	{
		isDone = false;
		Error = null;
		pending = handles.Count + 1;
		foreach (AssetBundleHandle handle in handles.Values) {
			if (!handle.Download(!downloadMode, OnDownloaded)) {
				OnDownloaded(handle);
			}
		}
		OnDownloaded(null);
	}

	private void OnDownloaded(AssetBundleHandle handle)
	{
		if (handle != null && handle.Error != null && Error == null) {
			Error = handle.Error;
		}
		if (--pending > 0) {
			return;
		}
		isDone = true;
		IsUsed = !downloadMode && Error == null;
	}

	/// <summary>
	/// The number of bundles that a Download would still have to fetch.
	/// </summary>
	public int CalcDownloadCount()
	{
		int count = 0;
		foreach (AssetBundleHandle handle in handles.Values) {
			if (downloadMode ? !handle.IsCached() : handle.AssetBundle == null) {
				++count;
			}
		}
		return count;
	}

	public void Close()
	{
		if (--openCount <= 0) {
			Release();
		}
	}

	/// <summary>
	/// Unloads the bundles that no lock holds and takes the group out of its owner.
	/// </summary>
	public void Release()
	{
		openCount = 0;
		Lock = false;
		IsUsed = false;
		isDone = false;
		foreach (AssetBundleHandle handle in handles.Values) {
			handle.Unload();
		}
		owner.Remove(profile);
	}

	public UnityEngine.Object Load(string name, System.Type type)
	{
		foreach (AssetBundleHandle handle in handles.Values) {
			if (handle.AssetBundle != null && handle.AssetBundle.Contains(name)) {
				UnityEngine.Object obj = handle.AssetBundle.Load(name);
				if (obj != null && (type == null || type.IsInstanceOfType(obj))) {
					return obj;
				}
			}
		}
		return null;
	}
}
