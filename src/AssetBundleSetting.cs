/*
 * Holds one asset bundle's editable contents as three parallel lists, in which index i of
 * unityObjectPath, unityObject and noTexAutoConvert describes the same entry, together with a
 * version number; ResourceUploadSetting keeps the upload path and flags separately. The sort
 * method and the XML loader both depend on these lists staying the same length and in the same
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  アセットバンドルの設定
/// </summary>
[System.Serializable]
public class AssetBundleSetting
{
    public string assetBundleName;          // アセットバンドル名
    public List<string> unityObjectPath;    // Unityオブジェクトのパス
    public List<Object> unityObject;        // uityオブジェクトの配列

    public float versionInfo = 0;           // バージョン情報
    public List<bool> noTexAutoConvert;     // VGAへのコンバート制限フラグリスト

    public Rect listRect;                   // Objectリスティング時のRect
    // コンストラクタ
    public AssetBundleSetting()
    {
        assetBundleName = "NewAssetBundle";
        unityObjectPath = new List<string>();
        unityObjectPath.Clear();
        unityObject = new List<Object>();
        unityObject.Clear();
        noTexAutoConvert = new List<bool>();
        noTexAutoConvert.Clear();
        versionInfo = 0;
        listRect = new Rect();
    }

    //--------------------------------------------------------------------------
    /// <summary>
    ///  バンドル名を取得する
    /// </summary>
    public string GetBundleFileName()
    {
		// Adds ".bytes" only when the name contains no dot: "bundle" becomes "bundle.bytes", while
		// "bundle.unity3d" and "bundle." are returned unchanged.
		string fileName = assetBundleName;
		string[] sp = assetBundleName.Split('.');
		if (sp.Length <= 1) {
			fileName += ".bytes";
		}
		return fileName;
    }

    //--------------------------------------------------------------------------
    /// <summary>
    ///  指定のオブジェクトがアセットバンドルリストに存在するか
    /// </summary>
    public bool IsExistInBundleList(Object target)
    {
        // This is a linear scan using the == operator, and only presence is reported, not the
        // index of the match.
        foreach (Object item in unityObject) {
            if (item == target) return true;
        }
        return false;
    }
    //--------------------------------------------------------------------------
    /// <summary>
    ///  アセットバンドルリストの並び替え
    /// </summary>
    public bool SortBundleObjectList()
    {
        // Snapshots of the three lists taken before sorting, used to look up which original entry
        // each sorted path came from.
        List<string> tmpList = new List<string>();
        List<Object> tmpList2 = new List<Object>();
        List<bool> tmpList3 = new List<bool>();
        
        tmpList.Clear();
        tmpList2.Clear();
        tmpList3.Clear();

        foreach (Object item in unityObject) tmpList2.Add(item);
        foreach (string item in unityObjectPath) tmpList.Add(item);
        foreach (bool item in noTexAutoConvert) tmpList3.Add(item);

        // パスで並び替え(単純なアルファベット順)
        unityObjectPath.Sort((obj1, obj2) =>
            {
                return System.String.Compare(obj1, obj2);
            });

        // オブジェクトをパスの並びに一致させる
        int i=0;
        bool[] used = new bool[tmpList.Count];
        foreach (string path in unityObjectPath) {
            int idx = -1;
            for (int k = 0; k < tmpList.Count; k++) {

                // With duplicate paths each copy takes the next original index not yet used, so
                // every duplicate keeps its own object and flag.
                if (!used[k] && System.String.Compare(path, tmpList[k]) == 0) {
                    idx = k;
                    break;
                }
            }
            if (idx != -1 ) {
                used[idx] = true;
                unityObject[i] = tmpList2[idx];
                noTexAutoConvert[i] = tmpList3[idx];
            }
            i++;
        }


        tmpList.Clear();
        tmpList2.Clear();
        tmpList3.Clear();

        // Always returns true, so the result carries no failure information.
        return true;
    }

};

//----------------------------------------------------------------------------
/// <summary>
///  リソースアップロードの設定
/// </summary>
[System.Serializable]
public class ResourceUploadSetting
{
    public string uploadPath;   // アップロード先のパス
    public bool autoUpload;     // 自動でアップロードするフラグ
    public bool uploadLocal;     // ローカルにアップロードするフラグ

    // コンストラクタ
    public ResourceUploadSetting()
    {
        uploadPath = System.String.Empty;
        autoUpload = false;
        uploadLocal = false;
    }
};
