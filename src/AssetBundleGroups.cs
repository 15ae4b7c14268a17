using System.Collections.Generic;

/// <summary>
/// The open asset bundle groups by profile name.
/// </summary>
public class AssetBundleGroups
{
	private Dictionary<string, AssetBundleGroup> groups = new Dictionary<string, AssetBundleGroup>();

	/// <summary>
	/// The open group of that profile, or null.
	/// </summary>
	public AssetBundleGroup this[string profile]
	{
		get {
			AssetBundleGroup group;
			groups.TryGetValue(profile, out group);
			return group;
		}
	}

	/// <summary>
	/// Opens the group of a profile, building it from the profile on its first Open; each Open
	/// needs one Close.
	/// </summary>
	public AssetBundleGroup Open(string profile)
	{
		AssetBundleGroup group = this[profile];
		if (group == null) {
			group = new AssetBundleGroup(this, profile);
			groups.Add(profile, group);
		}
		group.Open();
		return group;
	}

	public void Close(string profile)
	{
		AssetBundleGroup group = this[profile];
		if (group != null) {
			group.Close();
		}
	}

	public void CloseAll()
	{
		foreach (AssetBundleGroup group in new List<AssetBundleGroup>(groups.Values)) {
			group.Release();
		}
	}

	/// <summary>
	/// Closes every group that is not locked.
	/// </summary>
	public void CloseDynamicAll()
	{
		foreach (AssetBundleGroup group in new List<AssetBundleGroup>(groups.Values)) {
			if (!group.Lock) {
				group.Release();
			}
		}
	}

	public void Remove(string profile)
	{
		groups.Remove(profile);
	}

	public UnityEngine.Object Load(string name)
	{
		return Load(name, null);
	}

	/// <summary>
	/// The first asset of that name and type in the loaded bundles of the open groups.
	/// </summary>
	public UnityEngine.Object Load(string name, System.Type type)
	{
		foreach (AssetBundleGroup group in groups.Values) {
			UnityEngine.Object obj = group.Load(name, type);
			if (obj != null) {
				return obj;
			}
		}
		return null;
	}
}
