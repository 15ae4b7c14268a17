/// <summary>
/// Brings every registered bundle of the list into the cache, for a full download ahead of play.
/// </summary>
public class AssetDownloader
{
	public enum DownloadType
	{
		All,
	}

	public delegate void DownloadDelegate(AssetDownloader downloader);

	private AssetManager manager;
	private int pending;
	private DownloadDelegate callback;

	public AssetDownloader(AssetManager manager)
	{
		this.manager = manager;
	}

	public bool IsDone { get; private set; }

	public void DownloadAll(DownloadType type, DownloadDelegate callback)
	{
		this.callback = callback;
		IsDone = false;
		AssetBundleDictionary dictionary = manager.Dictionary;
		System.Collections.Generic.HashSet<string> names = dictionary.HashSet();
		// pending counts one per bundle name plus one for the closing OnDownloaded(null), so the
		// callback cannot fire while the loop is still starting downloads. With 3 names pending
		// starts at 4, and if every handle is already cached it only reaches 0 at the final null
		// call.
		pending = names.Count + 1;
		foreach (string name in names) {
			AssetBundleHandle handle = dictionary.Find(name);
			// With load false the bundle is only cached; a false return means nothing was left to
			// do and the callback will not run, so it is counted here instead.
			if (!handle.Download(false, OnDownloaded)) {
				OnDownloaded(handle);
			}
		}
		OnDownloaded(null);
	}

	private void OnDownloaded(AssetBundleHandle handle)
	{
		if (--pending > 0) {
			return;
		}
		IsDone = true;
		if (callback != null) {
			callback(this);
		}
	}
}
