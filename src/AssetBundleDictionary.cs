/*
 * Keeps a table of asset bundle handles keyed by each bundle's relative path. The table is filled
 * from a version list text and then used for lookups, unloading, loading by asset name and
 * wildcard collection. RegisterList reads the list's optional "Format:" header and decodes file
 * names where the format needs it. It passes each row to Register, which keeps only rows whose
 * branch prefix matches the branches chosen for the device, and builds the download path. Start
 * must run first: it creates the job queue that AddJob, CancelJobs and JobCount use, and it sets
 * the branch strings that Register compares against.
 */
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.IO;
using System.Text; //I/O処理に必要

using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class AssetBundleDictionary
{

    //-------------------------------------------------------------------------
    // 辞書
    //-------------------------------------------------------------------------
    private Dictionary<string, AssetBundleHandle> assetBundleDictionary
        = new Dictionary<string, AssetBundleHandle>();
    //-------------------------------------------------------------------------

    private const int JobSize = 1;
    /// <summary>
    /// Created in Start from JobSize; it is null until then, so AddJob, CancelJobs and JobCount
    /// need Start to have run.
    /// </summary>
    private Job job;

    private int LoadCount = 0;
    /// <summary>
    /// Encodes file names in MakeHashFilename; RegisterList decodes names with its own EzCrypt(9)
    /// instance instead.
    /// </summary>
    private EzCrypt ezCrypt = new EzCrypt(1);

    /// <summary>
    /// Two-character branch prefixes ending in '/', set by InitializeDeviceBranch; Register drops
    /// any list row whose branch matches none of them.
    /// </summary>
    private string deviceDefault, deviceBranch, deviceBranchSub, deviceMovie;

    //-------------------------------------------------------------------------
    public bool dispLog = false;
    /// <summary>
    /// Format number read from the header of the last list passed to RegisterList; 0 when that list
    /// had no header.
    /// </summary>
    private int listFormat = 0;
    //-------------------------------------------------------------------------

    private string bundleList;

    /// <summary>
    /// Null until GetBundleFileList builds it, and not refreshed when more bundles are registered
    /// later.
    /// </summary>
    public string BundleList
    {
        get
        {
            return bundleList;
        }
    }

    /// <summary>
    /// Prefixes "!" to the EzCrypt(1) encoding of the name's characters; RegisterList trims leading
    /// '!' characters before decoding a format 2 name.
    /// </summary>
    public string MakeHashFilename(string name)
    {
        return "!" + new string(ezCrypt.Encode(name.ToCharArray()));
    }

    /// <summary>
    /// Parses one list path into a branch, a relative key and a download path, then adds a new
    /// handle or returns null. Format 0 takes an optional two-character branch: "o/ui/title" gives
    /// branch "o/", key "ui/title" and path "&lt;platform&gt;/o/ui/title", while a path with no
    /// slash at index 1 has a null branch and is kept whole as the key. Other formats split on the
    /// first three slashes and use the third segment as the branch: "x/y/o/ui/title" gives branch
    /// "o/" and key "ui/title".
    /// </summary>
    private AssetBundleHandle Register(string path_, int version, bool mark, int format)
    {
        string branch;
        string path, relative;
        if (format == 0)
        {
            if (path_[1] == '/')
            {
                branch = path_.Substring(0, 2);
                if ((branch != deviceBranch)
                    && (branch != deviceBranchSub)
                    && (branch != deviceDefault)
                    && (branch != deviceMovie)
                    )
                {
                    //-------------------------------------------------
                    return null;
                    //-------------------------------------------------
                }
                relative = path_.Substring(2);
            }
            else
            {
                branch = null;
                relative = path_;
            }
            path = SystemSetting.GetPlatform().ToString() + "/" + path_;
        }
        else
        {
            string[] texts = path_.Split("/".ToCharArray(), 4);
            branch = texts[2] + '/';
            relative = texts[3];
            if ((branch != deviceBranch)
                && (branch != deviceBranchSub)
                && (branch != deviceDefault)
                && (branch != deviceMovie)
                )
            {
                //-------------------------------------------------
                return null;
                //-------------------------------------------------
            }
            // Format 1 hashes the whole file name; format 2 and above hash only the part before
            // the extension and keep the extension, so "tex.png" becomes "!" plus the encoding of
            // "tex", then ".png".
            string filename = Path.GetFileName(path_);
            if (format <= 1)
            {
                path = path_.Replace(filename, MakeHashFilename(filename));
            }
            else
            {
                var extension = Path.GetExtension(path_);
                var filenameWithoutExt = Path.GetFileNameWithoutExtension(path_);
                var newFilename = MakeHashFilename(filenameWithoutExt) + extension;
                path = path_.Replace(filename, newFilename);
            }
        }

        // Rows ending in ".php", "__" or ".banner" are never registered, whatever their branch.
        if (relative.EndsWith(".php") || relative.EndsWith("__"))
        {
            return null;
        }

        if (relative.EndsWith(".banner"))
        {
            return null;
        }


        AssetBundleHandle handle;

        // 登録済みなら、バージョンを更新する。
        if (assetBundleDictionary.TryGetValue(relative, out handle))
        {
            // A key seen earlier keeps its first handle. Only a row from the device's own branch
            // rebases that handle's URL and version, so device-specific files win over default or
            // sub-branch rows for the same key. Null is returned either way, so callers set
            // Registered only on the first occurrence.
            if (branch == deviceBranch)
            {
                handle.ChangeUrl(path, version);
            }
            //-----------------------------------------------------
            return null;
            //-----------------------------------------------------
        }

        // 登録する。
        handle = AssetBundleHandle.Create(relative, path, version, mark);
        // Keys have the branch and hashing removed, so Find and the indexer take names like
        // "ui/title", not download paths.
        assetBundleDictionary.Add(relative, handle);
        return handle;
    }

    //-------------------------------------------------------------------------
    // （更新情報）
    //-------------------------------------------------------------------------
    private void RegisterListLegacy(string text)
    {
        // 解析する。
        foreach (string[] tokens
            in CSVReader.Parser(text, CSVReader.DefaultSeparator, CSVReader.Options.Sort))
        {
            // Legacy rows are path, version, mark. The first row with any other column count ends
            // parsing and later rows are ignored, and int.Parse throws on a non-numeric version or
            // mark.
            if (tokens.Length != 3)
            {
                break;
            }

            string path = tokens[0];
            int version = int.Parse(tokens[1]);
            // Any nonzero mark value counts as true.
            bool mark = (int.Parse(tokens[2]) == 0) ? false : true;

            AssetBundleHandle handle = Register(path, version, mark, 0);
            if (handle != null)
            {
                handle.Registered = true;
            }
        }
    }

    /// <summary>
    /// Takes the whole list text. When the first line does not start with "Format:", the text goes
    /// to the legacy three-column parser and listFormat becomes 0.
    /// </summary>
    public void RegisterList(string text)
    {
        // Splits only at the first CR or LF, so texts[0] is the header line and texts[1] is the
        // rest of the list; a header of "Format:2" parses to format 2.
        string[] texts = text.Split("\r\n".ToCharArray(), 2);

        if (!texts[0].StartsWith("Format:"))
        {
            listFormat = 0;
            RegisterListLegacy(text);
            return;
        }
        listFormat = int.Parse(texts[0].Substring("Format:".Length));

        EzCrypt ezCrypt09 = new EzCrypt(9);

        // 解析する。
        foreach (string[] tokens
            in CSVReader.Parser(texts[1], CSVReader.DefaultSeparator, CSVReader.Options.Sort))
        {
            // Formatted rows have two columns, path and version. The mark is always passed as
            // false, and the first row of another width stops the loop.
            if (tokens.Length != 2)
            {
                break;
            }

            string path = tokens[0];
            // From format 2 on, the list stores the last path segment in encoded form. Its leading
            // '!' characters are trimmed and the rest is decoded with EzCrypt(9), and the segments
            // are joined again so Register sees the plain name.
            if (listFormat >= 2)
            {
                string[] pathElems = path.Split(new char[] { '/' });
                pathElems[pathElems.Length - 1] = 
                    new string(ezCrypt09.Decode(pathElems[pathElems.Length - 1].TrimStart(new char[] { '!' }).ToCharArray()));

                path = String.Join("/", pathElems);
            }

            int version = int.Parse(tokens[1]);

            // Register receives listFormat, so for format 1 and above it re-hashes the file name
            // with MakeHashFilename for the download path while the key stays plain.
            AssetBundleHandle handle = Register(path, version, false, listFormat);
            if (handle != null)
            {
                handle.Registered = true;
            }
        }
    }

    private bool enableWarning = false;
    public void EnableWarning()
    {
        enableWarning = true;
    }
    //-------------------------------------------------------------------------

    //---------------------------------------------------------------------
    // モード。
    //---------------------------------------------------------------------
    public bool DevelopmentMode
    {
        get;
        set;
    }

    //-------------------------------------------------------------------------
    // インデクサ。
    //-------------------------------------------------------------------------
    public AssetBundleHandle this[string name]
    {
        get
        {
            return Find(name);
        }
    }

    //-------------------------------------------------------------------------
    //リソースファイルを求める
    public AssetBundleHandle Find(string name)
    {
        AssetBundleHandle handle;
        // Returns null rather than throwing when the key is absent; the indexer goes through the
        // same lookup.
        if (assetBundleDictionary.TryGetValue(name, out handle))
        {
            return handle;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Run this once before the job methods and before RegisterList, since it creates the job queue
    /// and sets the device branches that Register filters by. It also turns DevelopmentMode on.
    /// </summary>
    public void Start(MonoBehaviour mono)
    {
        // ジョブを生成する。
        job = new Job(mono, JobSize);

        // ジョブを開始する。
        job.Start();

        // デバイスを初期化する。
        InitializeDeviceBranch();

        // 開発モードを設定する。
        DevelopmentMode = true;
    }
    /// <summary>
    /// Forces an unload of every handle but leaves the handles in the table, so Find still returns
    /// them afterwards.
    /// </summary>
    public void Destroy()
    {
        foreach (KeyValuePair<string, AssetBundleHandle> keyValuePair in assetBundleDictionary)
        {
            keyValuePair.Value.UnloadForce();
        }
    }

    /// <summary>
    /// Resets all four branches, then picks the device branch and sub-branch by platform. On any
    /// other platform both stay empty, and an unmatched compression or quality setting leaves
    /// deviceBranch empty. An empty string never equals a two-character branch, so rows from those
    /// branches are dropped.
    /// </summary>
    public void InitializeDeviceBranch()
    {
        deviceDefault = "_/";
        deviceBranch = "";
        deviceBranchSub = "";
        deviceMovie = "m/";

        //-------------------------------------------------------------
        // アセットの品質、解像度を反映する。
        //-------------------------------------------------------------
        // Android の場合はテクスチャ圧縮形式で、
        // Windows の場合は解像度でブランチを選ぶ。
        if (SystemSetting.GetPlatform() == PlatformType.android)
        {
            //（以下、テクスチャ圧縮が対象です。）
            //		"a/" = ATC
            //		"d/" = DXT
            //		"o/" = ETC
            //		"o/" = PVRTC
            deviceBranchSub = "a/";

            // テクスチャ画像の形式で分ける。
            switch (QualityManager.GetTextureCompression())
            {
                // ETC and PVRTC share the "o/" branch.
                case QualityManager.TextureCompression.ETC:
                    deviceBranch = "o/";
                    break;
                case QualityManager.TextureCompression.ATC:
                    deviceBranch = "a/";
                    break;
                case QualityManager.TextureCompression.DXT:
                    deviceBranch = "d/";
                    break;
                case QualityManager.TextureCompression.PVRTC:
                    deviceBranch = "o/";
                    break;
                default: break;
            }
        }
        else if (SystemSetting.GetPlatform() == PlatformType.pc)
        {

            // （以下、テクスチャ解像度が対象です。）
            //		通常and/or低解像度-->"4/"
            //		高解像度-->"5/"
            deviceBranchSub = "4/";

            // テクスチャ画像の品質で分ける。
            switch (QualityManager.GetAssetQuality())
            {
                case QualityManager.AssetQuality.Low:
                    deviceBranch = "4/";
                    break;
                case QualityManager.AssetQuality.High:
                    deviceBranch = "5/";
                    break;
                default: break;
            }

        }
    }

    public void AddJob(IEnumerator enumerator)
    {
        job.Add(enumerator);
    }

    public void AddJob(IEnumerator enumerator, Action cancelAction)
    {
        job.Add(enumerator, cancelAction);
    }

    public void CancelJobs()
    {
        job.Cancel();
    }

    /// <summary>
    /// Calls Unload on every handle; each handle decides for itself what it releases.
    /// </summary>
    public void UnloadUnused()
    {
        foreach (KeyValuePair<string, AssetBundleHandle> keyValuePair in assetBundleDictionary)
        {
            keyValuePair.Value.Unload();
        }
    }

    //-------------------------------------------------------------------------
    //! アセットバンドルのリクエスト
    //-------------------------------------------------------------------------
    public void RequestUnloadUnusedAssets()
    {
    }

    public void Update()
    {
    }

    /// <summary>
    /// アセットバンドルに含まれるアセット名での検索
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public AssetBundleHandle FindContaints(string name)
    {
        // Scans the whole table in the dictionary's enumeration order and returns the first loaded
        // bundle that holds the asset. The implicit bool of the Unity object skips handles whose
        // bundle is null or destroyed, so bundles that are not loaded are never searched.
        foreach (KeyValuePair<string, AssetBundleHandle> keyValuePair in assetBundleDictionary)
        {
            AssetBundleHandle handle = keyValuePair.Value;
            if (handle.AssetBundle && handle.AssetBundle.Contains(name))
            {
                return handle;
            }
        }
        return null;
    }



    /// <summary>
    /// アセット名にて、アセットバンドルをロードします。
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Object Load(string name)
    {
        // Returns null when no loaded bundle contains the name, so the bundle has to be loaded
        // before this is called.
        AssetBundleHandle handle = FindContaints(name);
        if (handle == null)
        {
            return null;
        }
        return handle.AssetBundle.Load(name);
    }

    //-------------------------------------------------------------------------
    public HashSet<string> HashSet()
    {
        // Collects the keys of handles flagged Registered by a list, leaving out keys that start
        // with "Debug".
        var hashset = new HashSet<string>();
        foreach (var pair in assetBundleDictionary)
        {
            if (pair.Value.Registered)
            {
                if (!pair.Key.StartsWith("Debug"))
                {
                    hashset.Add(pair.Key);
                }
            }
        }
        return hashset;
    }
    //-------------------------------------------------------------------------
    public string FindKey(AssetBundleHandle handle)
    {
        // Matches on Path rather than on the handle reference, and returns the first key whose
        // handle has the same path, or null.
        foreach (var pair in assetBundleDictionary)
        {
            if (pair.Value.Path == handle.Path)
            {
                return pair.Key;
            }
        }
        return null;
    }
    //-------------------------------------------------------------------------
    public string CalcID(string name)
    {
        // Builds a six-digit ID from a name. The generator starts at seed 1 and is reseeded with
        // its next value plus each character in turn, so the result depends on both the characters
        // and their order.
        EzRandom ezRandom = new EzRandom();
        ezRandom.SetSeed(1);

        foreach (char c in name)
        {
            ezRandom.SetSeed(ezRandom.Next() + c);
        }

        int codeNumber = ezRandom.Next() % 999999;

        // Pads to six digits with leading zeros; for example, 42 becomes "000042".
        return string.Format("{0:000000}", codeNumber);
    }
    //-------------------------------------------------------------------------
    public int JobCount
    {
        get
        {
            return job.Count;
        }
    }

    //----------------------------------------------------------
    public void Dump()
    {
        string text = "";
        foreach (var pair in assetBundleDictionary)
        {
            text += pair.Value.ToString() + "\n";
        }
    }

    //-----------------------------------------------------
    public void DumpNoCached()
    {
        string text = "";
        foreach (var pair in assetBundleDictionary)
        {
            var item = pair.Value;
            if (item.IsCached() == false)
            {
                text += item.Name + "\n";
            }
        }
    }
    //-------------------------------------------------------------------------
    // （アセットバンドルのファイル名の一覧を取得する）
    //-------------------------------------------------------------------------
    public void GetBundleFileList()
    {
        // Rebuilds BundleList from scratch as the table's keys, each followed by "\n".
        bundleList = "";
        foreach (var pair in assetBundleDictionary)
        {
            bundleList += pair.Key.ToString() + "\n";
        }
    }
    //-------------------------------------------------------------------------
    // アセットバンドルのファイル名の一覧を配列で取得する
    //-------------------------------------------------------------------------
    public string[] GetAllBundleNames()
    {
        // This local list shadows the bundleList field, so the method returns the keys as an array
        // and leaves BundleList unchanged.
        var bundleList = new List<string>();

        foreach (var pair in assetBundleDictionary)
        {
            bundleList.Add(pair.Key);
        }

        return bundleList.ToArray();
    }

    /// <summary>
    /// 変換テーブル
    /// </summary>
    static MatchEvaluator qw = delegate(Match m)
    {
        // WildcardToRegexPattern calls this once per character: "?" becomes ".", "*" becomes ".*",
        // and any other character is escaped so it matches itself.
        string value = m.Value;
        if (value.Equals("?"))
        {
            return ".";
        }
        else if (value.Equals("*"))
        {
            return ".*";
        }
        else
        {
            return Regex.Escape(value);
        }
    };

    private static string WildcardToRegexPattern(string wildcard)
    {
        return Regex.Replace(wildcard, @".", qw);
    }

    //
    // ワイルドカードで、アセットバンドルを集める。
    //
    public AssetBundleHandle[] CollectAssetBundleHandles(string wildcard)
    {
        string pattern = WildcardToRegexPattern(wildcard);

        // The pattern has no ^ or $ anchors, so a key matches when any part of it fits: "title"
        // matches "ui/title_bg" as well as "title".
        Regex regex = new Regex(pattern);
        List<AssetBundleHandle> list = new List<AssetBundleHandle>();
        foreach (var pair in assetBundleDictionary)
        {
            if (regex.IsMatch(pair.Key))
            {
                list.Add(pair.Value);
            }
        }
        return list.ToArray();
    }
}
