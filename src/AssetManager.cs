/*
 * Tracks asset bundle downloads and exposes progress counts for a loading display. Start hands
 * this object to the bundle dictionary and registers it in Toolbox, and Update then advances the
 * dictionary every frame while it watches the job count. DownloadIndexCoroutine must finish before
 * group downloads can resolve bundle names; it builds the file index from the server or from a
 * local folder. Group downloads open named groups in the AssetBundleGroups registry, call
 * Download, and poll IsDone once per frame. The progress getters share LoadCount, LoadCountMax and
 * generalLoadCountMax, which Update, SetLoadCountMonitor and the getters keep rewriting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// 実行中のダウンロードを集約して監視するクラスです.
/// </summary>
public class AssetManager : MonoBehaviour, IManager
{
	/// <summary>
	/// Set once the index has been registered; later index requests then return at once, and
	/// DownloadAllCoroutine uses it to decide whether to fetch the index first.
	/// </summary>
	private bool initialized;
	private bool dictionaryInitialized;
	/// <summary>
	/// True while the dictionary has pending jobs, as sampled in Update; the load-count monitor
	/// only refreshes while it is set.
	/// </summary>
	private bool dispLoading;
	private DownloadRequest downloadRequest_;
	private int LoadCount;
	private int LoadCountMax;
	private int generalLoadCountMax;
	private AssetBundleDictionary dictionary = new AssetBundleDictionary();
	private AssetBundleGroups group = new AssetBundleGroups();
	/// <summary>
	/// Names of groups fully downloaded by the one-argument DownloadGroup; CalcDownloadCount
	/// reports 0 for them and DownloadGroup skips them.
	/// </summary>
	private HashSet<string> downloadList = new HashSet<string>();

	/// <summary>
	/// アセットの内部データを保持したマネージャーです.
	/// </summary>
	/// <value>アセットの内部データを保持します.</value>
	public AssetBundleDictionary Dictionary
	{
		get { return dictionary; }
	}

	/// <summary>
	/// アセットのグループ管理を行うマネージャーです.
	/// </summary>
	/// <value>グループ管理を行うマネージャーを取得します.</value>
	public AssetBundleGroups Group
	{
		get { return group; }
	}

	/// <summary>
	/// 管理クラスに登録された、アセットのダウンロード命令を処理するタイミングです.
	/// </summary>
	private void Update()
	{
		// The dictionary is advanced before the job count is checked, so the checks below see this
		// frame's count.
		dictionary.Update();

		if (dispLoading) {
			UpdateLoadCountMonitor();

			if (Dictionary.JobCount <= 0) {
				dispLoading = false;
			}
		} else {
			if (Dictionary.JobCount > 0) {
				dispLoading = true;
				// A new batch of jobs starts with a fresh high-water mark, so the previous batch's
				// total does not inflate the displayed maximum.
				generalLoadCountMax = 0;
			}
		}
	}

	/// <summary>
	/// アセットをダウンロードするのに使用する初期化を実行するタイミングです.
	/// </summary>
	private void Start()
	{
		// The dictionary gets this component before it is published, and CalcDownloadCount reaches
		// groups through Toolbox.AssetManager, so that path needs Start to have run.
		dictionary.Start(this);

		Toolbox.AssetManager = this;
	}

	/// <summary>
	/// シングルトンのリソースを破棄するタイミングです.
	/// </summary>
	private void OnDestroy()
	{
		dictionary.Destroy();
	}

	/// <summary>
	/// アセットを操作する命令が実行中かを返します.
	/// </summary>
	/// <returns>実行中の場合は<c> true</c>. それ以外は<c> false</c>.</returns>
	public bool IsLoading()
	{
		// The monitored request is assigned only in SetLoadCountMonitor, so this stays true until
		// SetLoadCountMonitor(null) is called, even after all jobs finish.
		return (downloadRequest_ != null) || (Dictionary.JobCount > 0);
	}

	/// <summary>
	/// ダウンロード数を監視する要求を設定します.
	/// </summary>
	/// <param name="request">ダウンロードする要求.</param>
	public void SetLoadCountMonitor(DownloadRequest request)
	{
		downloadRequest_ = request;
		LoadCountMax = 0;
	}

	/// <summary>
	/// 要求しているダウンロード数を更新します.
	/// </summary>
	private void UpdateLoadCountMonitor()
	{
		// With no monitored request, LoadCountMax is 0 after SetLoadCountMonitor(null), so
		// LoadCount drops to 0 as well.
		if (downloadRequest_ == null) {
			LoadCount = LoadCountMax;
		} else {
			LoadCount = 0;
			LoadCountMax = 0;

			foreach (AssetBundleGroup group in downloadRequest_.Groups) {
				LoadCountMax += group.Handles.Count;

				foreach (KeyValuePair<string, AssetBundleHandle> handle in group.Handles) {
					if (handle.Value.IsDone) {
						++LoadCount;
					}
				}
			}

			// Shows the item in progress as one more than the finished count. For example, groups
			// of 3 and 2 handles with 2 done give LoadCount 3 of 5; with all 5 done it becomes 6
			// and is clamped back to 5.
			++LoadCount;

			if (LoadCount > (LoadCountMax)) {
				LoadCount = LoadCountMax;
			}
		}
	}

	/// <summary>
	/// 全体で要求しているダウンロード数を更新します.
	/// </summary>
	private void UpdateGeneralLoadCountMax()
	{
		// The maximum is the larger of the monitored request's total and the current job count,
		// kept as a high-water mark until Update resets it.
		if (downloadRequest_ != null) {
			generalLoadCountMax = LoadCountMax;
		}

		int count = Dictionary.JobCount;

		if (count > generalLoadCountMax) {
			generalLoadCountMax = count;
		}
	}

	/// <summary>
	/// 全体で要求しているダウンロード数の最大値を取得します.
	/// </summary>
	/// <returns>取得した最大値.</returns>
	public int GetGeneralLoadCountMax()
	{
		UpdateGeneralLoadCountMax();

		return generalLoadCountMax;
	}

	/// <summary>
	/// 全体で要求しているダウンロードの現在数を取得します.
	/// </summary>
	/// <returns>取得したダウンロード数.</returns>
	public int GetGeneralLoadCount()
	{
		if (downloadRequest_ != null) {
			return LoadCount;
		}

		UpdateGeneralLoadCountMax();

		int count = Dictionary.JobCount;
		// Counts the job in progress as loaded. For example, a maximum of 5 with 3 jobs left gives
		// 3; with 0 left, 6 is clamped to 5.
		int load_count = generalLoadCountMax - count + 1;

		if (load_count > generalLoadCountMax) {
			load_count = generalLoadCountMax;
		}

		return load_count;
	}

	/// <summary>
	/// ダウンロードのインデックスを取得します.
	/// </summary>
	/// <param name="callback">完了時に実行されるコールバック.</param>
	/// <returns>アセットマネージャーの処理要求.</returns>
	public AssetManagerRequest DownloadIndex(System.Action callback = null)
	{
		AssetManagerRequest request = new AssetManagerRequest();
		StartCoroutine(DownloadIndexCoroutine(request, callback));

		return request;
	}

	/// <summary>
	/// ダウンロードするファイルリストのURLを作成します.
	/// </summary>
	/// <returns>ファイルリストのURL.</returns>
	string MakeFileListURL()
	{
		// Matches a server URL ending in "/resource", an optional run of lowercase letters, digits
		// or hyphens, and a slash, such as ".../resource-dev/". Such servers get a versioned path
		// to a hashed index file, and any other URL gets a per-platform list.php.
		Regex regex = new Regex("/resource[-0-9a-z]*/$");

		if (regex.IsMatch(CustomPreference.GetResourceServerURL())) {
			return CustomPreference.GetResourceServerURL() + Mirabex.Data.DataVersionInformation.Resource + "/" + SystemSetting.GetPlatform().ToStringShort() + "/_/" + dictionary.MakeHashFilename("__INDEX__");
		}

		return CustomPreference.GetResourceServerURL() + SystemSetting.GetPlatform().ToString() + "/list.php";
	}

	/// <summary>
	/// Appends one "relativePath,seconds,1" line for each non-.meta file, recursing through
	/// subdirectories. Only files inside subdirectories of the starting folder are listed, not
	/// files directly in it.
	/// </summary>
	void DumpDirFiles(string orgPath, string targetPath, ref string list)
	{
		string[] dirs = Directory.GetDirectories(targetPath);

		foreach (string dir in dirs) {
			string[] files = Directory.GetFiles(dir);

			foreach (string file in files) {
				if (file.EndsWith(".meta")) {
					continue;
				}

				// Backslashes become slashes so that stripping the orgPath prefix also yields
				// forward-slash relative names.
				string name = file.Replace("\\", "/");

				System.DateTime dt = System.IO.File.GetLastWriteTimeUtc(name);
				System.DateTime start = new System.DateTime(1970, 1, 1);
				System.TimeSpan span = new System.TimeSpan(dt.Ticks - start.Ticks);
				// Whole seconds between the file's UTC write time and 1970-01-01, truncated to
				// int.
				int sec = (int)span.TotalSeconds;

				list += string.Format("{0},{1},{2}\n", name.Replace(orgPath + "/", string.Empty), sec, 1);
			}

			// 再帰でディレクトリを探す.
			DumpDirFiles(orgPath, dir, ref list);
		}
	}

	string MakeLoaclFileList()
	{
		string list = string.Empty;
		// The local root is the bundle path plus the platform name, and it serves both as the
		// prefix to strip and as the start of the walk.
		string dir = CustomPreference.GetLocalBundlePath() + SystemSetting.GetPlatform().ToString();

		DumpDirFiles(dir, dir, ref list);

		return list;
	}

	/// <summary>
	/// ダウンロードするリソースの一覧を取得します.
	/// </summary>
	/// <param name="request">アセットマネージャーの処理要求.</param>
	/// <param name="callback">完了時のコールバック.</param>
	/// <returns>コルーチン.</returns>
	public IEnumerator DownloadIndexCoroutine(AssetManagerRequest request, System.Action callback)
	{
		// Later calls finish at once without re-fetching. The callback is still invoked on this
		// path.
		if (dictionaryInitialized) {
			if (callback != null) {
				callback();
			}

			request.isDone = true;

			yield break;
		}

		/* bundleList を何で作るかのスイッチ. */
		string bundleList = string.Empty;
		/* 通常時はこちら.
		 * サーバーから bundleList を取得し構築する場合.
		 */
		if (!CustomPreference.UseLocalBundle && !PlayerPreference.UsePreInBundle) {
			WWW www;

			// Requests are repeated until one returns no error, with no limit on attempts and no
			// delay beyond the frame the request takes.
			while (true) {
				/* ダウンロードリストを取得する. 失敗した場合は再試行する. */
				www = new WWW(MakeFileListURL());
				yield return www;

				if (www.error == null) {
					break;
				}
			}

			bundleList = www.text;
		} else {
			/* デバッグ : ローカルフォルダのリソースを見に来る場合はこちらを経路する. */
			bundleList = MakeLoaclFileList();
		}

		// インデックスの登録
		Dictionary.RegisterList(bundleList);
		// The flag is set after the list is registered and before the profiles step, so a call
		// arriving meanwhile takes the early-return path.
		dictionaryInitialized = true;
		Dictionary.EnableWarning();

		yield return StartCoroutine(AssetProfiles.DownloadProfiles());

		if (callback != null) {
			callback();
		}

		request.isDone = true;
	}

	/// <summary>
	/// ダウンロードインデックスをダウンロードしたかどうかを取得します.
	/// </summary>
	/// <returns><c> true</c> ダウンロード済 <c> false</c> 未ダウンロード.</returns>
	public bool IsDownloadIndexDone()
	{
		return dictionaryInitialized;
	}

	/// <summary>
	/// 指定したAssetBundles名群のAssetBundlesをenqueueしてDownloadする
	/// </summary>
	/// <param name="callback">完了時のコールバック.</param>
	/// <param name="profiles">ダウンロード対象のAssetBundle群を指定文字列で取得しておく.</param>
	/// <returns>アセットマネージャーの処理要求.</returns>
	public DownloadRequest DownloadGroupSet(DownloadCallback callback, params string[] profiles)
	{
		DownloadRequest request = new DownloadRequest();

		List<AssetBundleGroup> groups = new List<AssetBundleGroup>();

		foreach (string profile in profiles) {
			groups.Add(group.Open(profile));
		}

		request.Groups = groups.ToArray();

		// The groups are opened before the coroutine starts, so the returned request already lists
		// them for SetLoadCountMonitor.
		StartCoroutine(DownloadGroupSetCoroutine(request, profiles, callback));

		return request;
	}

	/// <summary>
	/// AssetBundles群の入ったgroupを任意に集めDownload
	/// </summary>
	/// <param name="request">アセットマネージャーの処理要求.</param>
	/// <param name="profiles">ダウンロードするAssetBundleの指定文字列.</param>
	/// <param name="callback">完了時のコールバック.</param>
	/// <returns>コルーチン.</returns>
	private IEnumerator DownloadGroupSetCoroutine(DownloadRequest request , string[] profiles, DownloadCallback callback)
	{
		foreach (string profile in profiles) {
			AssetBundleGroup group = this.group[profile];

			// Groups already in use are not downloaded again, though they are still closed below
			// if a later group fails.
			if (group.IsUsed) {
				continue;
			}

			yield return StartCoroutine(DownloadGroupCoroutine(profile, null));

			// Downloads run one at a time, and the first group error stops the loop and is copied
			// to the request.
			if (group.Error != null) {
				request.Error = group.Error;

				break;
			}
		}

		if (request.Error != null) {
			/* エラー発生時にグループを解放する.
			 */
			foreach (string profile in profiles) {
				// On error every listed profile is closed, including the ones that had downloaded
				// successfully.
				group.Close(profile);
			}
		}

		request.isDone = true;

		// The callback runs one frame after isDone is set, so pollers may see completion first.
		yield return 0;

		if (callback != null) {
			callback(request);
		}
	}

	/// <summary>
	/// AssetBundles の入ったgroupをDownload
	/// </summary>
	/// <param name="profile">ダウンロードするAssetBundleの指定文字列.</param>
	/// <param name="callback">完了時のコールバック.</param>
	/// <returns>アセットマネージャーの処理要求.</returns>
	public AssetBundleGroup DownloadGroup(string profile, DownloadGroupCallback callback)
	{
		AssetBundleGroup group = this.group.Open(profile);

		// For a group already in use the callback runs synchronously, before this method returns.
		if (group.IsUsed) {
			if (callback != null) {
				callback(group);
			}
		} else {
			StartCoroutine(DownloadGroupCoroutine(profile, callback));
		}

		return group;
	}

	/// <summary>
	/// AssetBundles の入ったgroupをDownload 本体部分
	/// </summary>
	/// <returns>AssetBundles の入ったgroupをDownloadを行うコルーチン.</returns>
	/// <param name="profile">ダウンロードするAssetBundleの指定文字列.</param>
	/// <param name="callback">完了時のコールバック.</param>
	private IEnumerator DownloadGroupCoroutine(string profile, DownloadGroupCallback callback)
	{
		AssetBundleGroup group = this.group[profile];

		group.Download();

		while (!group.IsDone) {
			yield return 0;
		}

		if (callback != null) {
			callback(group);
		}
	}

	/// <summary>
	/// AssetBundles の入ったgroupをunload
	/// </summary>
	/// <param name="profile">グループリストの中から指定する文字列.</param>
	public void UnloadGroup(string profile)
	{
		group.Close(profile);
	}

	/// <summary>
	/// AssetBundles情報Profileを全てダウンロードし、実行
	/// </summary>
	/// <param name="type">アセットのダウンロード用型. <see cref="AssetDownloader.DownloadType"/></param>
	/// <param name="callback">完了時のコールバック.</param>
	public void DownloadAll(AssetDownloader.DownloadType type, AssetDownloader.DownloadDelegate callback)
	{
		StartCoroutine(DownloadAllCoroutine(type, callback));
	}

	/// <summary>
	/// AssetBundles情報Profileを全てダウンロードし、実行 本体部分
	/// </summary>
	/// <param name="type">アセットのダウンロード用型. <see cref="AssetDownloader.DownloadType"/></param>
	/// <param name="callback">完了時のコールバック.</param>
	/// <returns>コルーチン.</returns>
	public IEnumerator DownloadAllCoroutine(AssetDownloader.DownloadType type, AssetDownloader.DownloadDelegate callback)
	{
		if (!dictionaryInitialized) {
			AssetManagerRequest request = new AssetManagerRequest();
			yield return StartCoroutine(DownloadIndexCoroutine(request, null));
		}

		// The frame rate read here is restored after the download, so any change made to it while
		// downloading is undone.
		TimeChecker t0 = new TimeChecker("DownloadTime");
		int defaultFrameRate = Application.targetFrameRate;
		AssetDownloader downloader = new AssetDownloader(this);
		downloader.DownloadAll(type, null);

		while (!downloader.IsDone) {
			yield return 0;
		}

		// Assets left unused by the bulk download are released before the callback runs.
		Resources.UnloadUnusedAssets();

		Application.targetFrameRate = defaultFrameRate;

		t0.Stop();

		if (callback != null) {
			callback(downloader);
		}
	}

	/// <summary>
	/// 全てのAssetBundles情報のWWW Downloadをキャンセル
	/// </summary>
	public void CancelDownload()
	{
		Dictionary.CancelJobs();
	}

	/// <summary>
	/// ダウンロードを試行します.
	/// </summary>
	/// <param name="scene">読み込まれる予定のシーン名.</param>
	/// <param name="sceneId">現在のシーンId.</param>
	/// <param name="beforeScene">読み込みシーンの前に読み込まれていたシーン名.</param>
	/// <returns>コルーチン.</returns>
	private System.Collections.IEnumerator Download(string scene, int sceneId, string beforeScene)
	{
		if (scene == "Main") {
			// This one-argument call binds to the IEnumerator DownloadGroup(string) overload, not
			// the callback overload.
			yield return StartCoroutine(DownloadGroup("AllMenu"));
		} else if (scene == "QuestField") {
			if ((beforeScene == "Main") || (beforeScene == "World") || (beforeScene == "Entry")) {
				// The scene id is padded to two digits, so scene id 3 gives "AllMission03".
				yield return StartCoroutine(DownloadGroup(string.Format("AllMission{0:00}", sceneId)));
			}
		}
	}

	/// <summary>
	/// ダウンロードするファイル数を取得します.
	/// </summary>
	/// <returns>ファイル数.</returns>
	/// <param name="groupName">グループのインデックスを示す文字列.</param>
	public int CalcDownloadCount(string groupName)
	{
		if (downloadList.Contains(groupName)) {
			return 0;
		}

		// The group is opened only to count, with download mode switched on for the count and off
		// before closing.
		AssetBundleGroup group = Toolbox.AssetManager.Group.Open(groupName);
		group.SetDownloadMode(true);
		int count = group.CalcDownloadCount();
		group.SetDownloadMode(false);
		group.Close();

		return count;
	}

	/// <summary>
	/// ダウンロードの属性
	/// </summary>
	public class DownloadRequest
	{
		/// <summary>
		/// フラグ(ダウンロード完了通知)
		/// </summary>
		public bool isDone;

		/// <summary>
		/// エラー文字列
		/// </summary>
		public string Error;

		/// <summary>
		/// Groups
		/// </summary>
		public AssetBundleGroup[] Groups;
	}

	/// <summary>
	/// ダウンロード完了時のコールバック
	/// </summary>
	public delegate void DownloadCallback(DownloadRequest request);

	/// <summary>
	/// グループのダウンロード完了時のコールバック
	/// </summary>
	public delegate void DownloadGroupCallback(AssetBundleGroup group);

	public IEnumerator DownloadGroup(string groupName)
	{
		if (downloadList.Contains(groupName)) {
			yield break;
		}

		int count = CalcDownloadCount(groupName);

		if (count <= 0) {
			yield break;
		}

		if (groupName.Equals("AllMenu")) {
			yield break;
		}

		// Two frames pass before the group is opened for the real download.
		yield return 0;
		yield return 0;

		AssetBundleGroup group = Toolbox.AssetManager.Group.Open(groupName);
		group.SetDownloadMode(true);

		group.Download();

		while (!group.IsDone) {
			yield return 0;
		}

		group.Close();
		group.SetDownloadMode(false);

		Resources.UnloadUnusedAssets();

		// The group is recorded only after a completed download, so early exits leave it eligible
		// for later calls.
		downloadList.Add(groupName);
		yield break;
	}
}
