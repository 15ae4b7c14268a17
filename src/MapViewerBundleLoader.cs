/*
 * Loads map bundles one at a time from a list of names taken from the MapViewer resource text.
 * SetUp builds the list and loads the first entry, and NextBundle moves the shared index with
 * wraparound before loading again. Each load unloads the previous bundle and downloads the new one
 * only when its handle has no AssetBundle yet. It then passes the name to the resource manager
 * object. mIsLoading stays true from LoadBundle until DownloadCallback, and other objects poll it
 * through IsLoading.
 */
using UnityEngine;
using System.Collections.Generic;

/** 
 * @file MapViewerBundleLoader.cs
 * @brief マップビューワのモデルバンドルローダー.
 */

/**
 * @class MapViewerBundleLoader
 * マップビューワのモデルバンドルローダー.
 */
public class MapViewerBundleLoader : MonoBehaviour
{
	string[] mSplitText;										/// 検索文字列.
	int mFileIndex;												/// ファイルのインデックス.
	bool mIsLoading;											/// ロード中？.
	string mLastLoadMapModelName;								/// 最後にロードしたモデル.
	/// <summary>
	/// Holds, in text order, only the split entries that contain no "LM" and are at least three
	/// characters long.
	/// </summary>
	List<string> mMapFileNameList;								/// マップ名のリスト.

	/**
	 * 次のマップ.
	 * @param reverse 逆走中？
	 */
	public void NextBundle(bool reverse)
	{
		// A load in progress blocks stepping, so the index cannot move while DownloadCallback
		// still reads it.
		if (IsLoading())
		{
			return;
		}
		if (reverse)
		{
			mFileIndex--;
			// With four entries, going back from index 0 gives index 3.
			if (mFileIndex < 0)
			{
				mFileIndex = mMapFileNameList.Count - 1;
			}
		}
		else
		{
			mFileIndex++;
			if (mFileIndex >= mMapFileNameList.Count)
			{
				mFileIndex = 0;
			}
		}
		// Steps forward past any empty entry before loading.
		while (mMapFileNameList[mFileIndex] == string.Empty)
		{
			mFileIndex++;
			if (mFileIndex >= mMapFileNameList.Count)
			{
				mFileIndex = 0;
			}
		}
		LoadBundle();
	}

	/**
	 * ロード中？.
	 */
    public bool IsLoading()
	{
		return mIsLoading;
	}

	/// 開始.
	void Start()
	{
		SetUp();
	}

	/// 更新.
	void Update()
	{
		if (mIsLoading)
		{
			Toolbox.DebugManager.Log1(mSplitText[mFileIndex] + "\n");
			Toolbox.DebugManager.Log2("[00ff00]Downloading...\n");
		}
		else
		{
			Toolbox.DebugManager.Log1(string.Empty);
			Toolbox.DebugManager.Log2(string.Empty);
		}
	}

	/**
	 * 各種設定.
	 */
	void SetUp()
	{
		mFileIndex = 0;
		mIsLoading = false;
		mSplitText = ResourceTable.GetSplitString(ResourceTable.ResourceType.MapViewer);
		CreateMapList();
		LoadBundle();
	}

	/**
	 * マップリストの作成.
	 */
	void CreateMapList()
	{
		mMapFileNameList = new List<string>();
		foreach (string fileName in mSplitText)
		{
			if (IsMapName(fileName))
			{
				if (fileName.Length >= 3)
				{
					mMapFileNameList.Add(fileName);
				}
			}
		}
	}

	/**
	 * マップの名前か調べるメソッド.
	 * @param fileName 解析対象のテキスト
	 */
	bool IsMapName(string fileName)
	{
		if (fileName.IndexOf("LM") < 0)
		{
			return true;
		}
		return false;
	}

	/**
	 * バンドルのロード.
	 */
	void LoadBundle()
	{
		mIsLoading = true;
		if (mLastLoadMapModelName != null)
		{
			// The first call has no previous name, so nothing is unloaded; later calls unload the
			// last bundle before the next one is fetched.
			Toolbox.AssetManager.Dictionary[mLastLoadMapModelName].Unload(true);
		}
		string mapName = mMapFileNameList[mFileIndex].Trim();
		mLastLoadMapModelName = mapName;
		// A bundle that its handle already holds skips the download and goes straight to the
		// callback, so mIsLoading is cleared within this same call.
		if (Toolbox.AssetManager.Dictionary[mapName].AssetBundle == null)
		{
			Toolbox.AssetManager.Dictionary[mapName].Download(true, new AssetBundleHandle.DownloadCallback(DownloadCallback));
		}
		else
		{
			DownloadCallback(null);
		}
	}

	/**
	 * ダウンロード後の処理
	 * @param handle バンドルのハンドル
	 */
	void DownloadCallback(AssetBundleHandle handle)
	{
		// リソースマネジャーにモデルバンドルを送信
		GameObject resourceManager = GameObject.Find("MapViewerResourceManager(Clone)");
		MapViewerModelResoueceManager manager = resourceManager.GetComponent<MapViewerModelResoueceManager>();
		// The resource manager trims the list entry itself; clearing the flag afterwards lets the
		// event manager build the model from the loaded data.
		manager.LoadMapData(mMapFileNameList[mFileIndex]);
		mIsLoading = false;
	}

	/**
	 * ダウンロード後の処理(ライトマップ用)
	 * @param handle バンドルのハンドル
	 */
	void LightMapDownloadCallback(AssetBundleHandle handle)
	{
		// リソースマネジャーにモデルバンドルを送信
		GameObject resourceManager = GameObject.Find("MapViewerResourceManager(Clone)");
		MapViewerModelResoueceManager manager = resourceManager.GetComponent<MapViewerModelResoueceManager>();
		manager.LoadMapData(mMapFileNameList[mFileIndex]);
		mIsLoading = false;
	}

	/**
	 * ロードしたマップのバンドル名を提供するメソッド.
	 */
	public string GetBundleName()
	{
		return mMapFileNameList[mFileIndex];
	}
}
