/*
 * Keeps a reference-counted table of AssetBundleHandles on top of Toolbox.AssetManager.Dictionary,
 * keyed by the name callers pass without its file extension. LoadBundleObject adds an entry before
 * starting the download, so a later request for the same name finds it and waits for that download
 * instead of starting another. Each completed request adds one to the entry's counter.
 * RemoveBundleData subtracts one, and it unloads the handle and drops the entry only when the
 * counter reaches zero. ClearBundlData unloads everything regardless of counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GarbezaAssetBundleLoader : MonoBehaviour
{  
	/// <summary>
	/// False while a LoadBundleFromList batch is running; single loads leave it unchanged.
	/// </summary>
	public bool isDone = true;
	private Dictionary<string, tDownloadBundle> bundleDictionary = new Dictionary<string, tDownloadBundle>();
	
	/// <summary>
	/// A struct, so values read from the dictionary are copies, and any change must be written back
	/// with the indexer.
	/// </summary>
	struct tDownloadBundle
	{
		public AssetBundleHandle handle;	// ハンドル
		public int counter;					// アンロードカウンタ

		public void Reset()
		{
			handle = null;
			counter = 0;
		}
	}
	
	public static GarbezaAssetBundleLoader GetBundleLoader()
	{
		GarbezaAssetBundleLoader bundleMngr = null;
		
		// Returns null when no GameSystem object exists; otherwise it reuses or adds the loader
		// component there.
		GameObject goObj = GameObject.Find ("GameSystem");
		
		if (goObj != null)
		{
			bundleMngr = goObj.GetComponent<GarbezaAssetBundleLoader>();
			if (bundleMngr == null)
			{
				bundleMngr = goObj.AddComponent<GarbezaAssetBundleLoader>();
			}
		}
		
		return bundleMngr;
	}
	
	// 単一のアセットバンドルデータのロード
	public void LoadBundleObject(string loadFile, System.Action<AssetBundleHandle> delegate_func, string fileExt = ".bytes")
	{
		StartCoroutine(LoadBundleObjectStart(loadFile, delegate_func, fileExt));	
	}

	private IEnumerator LoadBundleObjectStart(string loadFile, System.Action<AssetBundleHandle> delegate_func, string fileExt)
	{
		if ( loadFile == null )
		{
			yield break;
		}
		if ( loadFile.Length == 0 )
		{
			yield break;
		}

		bool chk = false;
		AssetBundleHandle loadedHandle = GetBundleHandle (loadFile);
		if (loadedHandle != null)
		{	
			// ロードが終わるまでループ
			while(IsLoadingBundleData(loadFile, out chk) == false)
			{
				// エラー
				if(chk == false)
				{
					delegate_func(null);
					yield break;
				}
				
				yield return new WaitForSeconds(1.0f);
			}
			
			// A reuse counts as one more reference, matched by one later RemoveBundleData call.
			AddCounter (loadFile);
			delegate_func(loadedHandle);
			yield break;
		}
 
		//---
		string bundleName = string.Empty;
		bundleName = loadFile + fileExt;

		AssetBundleHandle bundleHandle = Toolbox.AssetManager.Dictionary.Find (bundleName);
		if (bundleHandle == null)
		{
			// Names missing from the asset dictionary give the caller a null handle and leave no
			// entry behind.
			delegate_func(null);
			yield break;
		}
		
		tDownloadBundle bundleData;
		bundleData.handle = bundleHandle;
		bundleData.counter = 0;
		// Registered before Download so other requests for this name wait on it. No yield runs
		// between the lookup above and this Add, so the key cannot have been added meanwhile.
		bundleDictionary.Add (loadFile, bundleData);
		
		// ダウンロード
		bundleHandle.Download (true);

		while (!bundleHandle.IsDone)
		{
			yield return 0;
		}
		
		AddCounter (loadFile);
		delegate_func (bundleHandle);
	}
	
	//------------------
	public void LoadBundleFromList(string[] strBundleNames, System.Action delegate_func, string fileExt = ".bytes")
	{
		isDone = false;
		StartCoroutine(LoadBundleFromListStart(strBundleNames, delegate_func, fileExt));	
	}

	private IEnumerator LoadBundleFromListStart(string[] strBundleNames, System.Action delegate_func, string fileExt)
	{
		// Shared with the per-name callbacks through the closure; the loop below waits until it
		// equals the array length.
		int finished = 0;
		foreach (var name in strBundleNames)
		{
			if (string.IsNullOrEmpty(name))
			{
				finished++;
				continue;
			}
			LoadBundleObject(name, 
			                 delegate(AssetBundleHandle handle)
			{
				finished++;
			},
			fileExt);
		}

		// Every name is counted once its load ends, whether or not it produced a handle.
		while (finished < strBundleNames.Length)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		isDone = true;
		if (delegate_func != null)
		{
			delegate_func();
		}
	}

	//------------------

	// リストに格納されているBundle破棄要求
	public void RemoveBundleFromList(string[] strBundleNames)
	{			
		foreach (var name in strBundleNames)
		{
			RemoveBundleData(name);
		}
	}
	
	// 対象のBundleを取得
	public AssetBundleHandle GetBundleHandle(string bundleName)
	{
		AssetBundleHandle handle = null;
		tDownloadBundle downloadBundle;
		if (bundleDictionary.TryGetValue(bundleName, out downloadBundle))
		{
			handle = downloadBundle.handle;
		}
		
		return handle;
	}

	
	// アセットバンドルの破棄
	public bool RemoveBundleData(string bundleName)
	{
		if (bundleName == null)
		{
			return false;
		}
		
		AssetBundleHandle targetBundle = GetBundleHandle(bundleName);
		if (targetBundle == null)
		{
			return false;
		}
		
		// Example: a bundle loaded twice has counter 2. The first call leaves 1 and returns false,
		// and the second reaches 0, unloads the handle and returns true.
		if (!SubCounter(bundleName))
		{
			return false;
		}
		
		// 開放
		targetBundle.Unload();
		
		// D&Dから削除
		bundleDictionary.Remove (bundleName);
		
		return true;
	}
	
	
	// ハンドルのクリアを行う
	public bool ClearBundlData()
	{
		// Ignores counters, so later RemoveBundleData calls for these names return false.
		foreach (var pair in bundleDictionary)
		{
			if (pair.Value.handle != null)
			{
				pair.Value.handle.Unload();
			}
		}
		
		bundleDictionary.Clear();
		
		return true;
	}

	// アセットバンドルの有無
	public bool IsExistBundle(string bundleName, string fileExt = ".bytes")
	{
		// Checks the asset catalog, not what this loader has loaded.
		AssetBundleHandle handle = Toolbox.AssetManager.Dictionary.Find (bundleName + fileExt);
		return (handle != null) ? true : false;
	}

	//------------------------------------------------------
	// protected/private
	//------------------------------------------------------
	// プラットフォーム取得
		string GetPlatform()
		{
			return "android";
		}

	// アセットバンドルからのデータロードが終わった？	
	private bool IsLoadingBundleData(string bundleName, out bool ret)
	{
		// Returns true once the download is done; ret is false only when no entry exists for the
		// name.
		ret = true;
		
		AssetBundleHandle targetBundle =  GetBundleHandle(bundleName);
		if (targetBundle == null)
		{
			ret = false;
			return false;
		}
		
		return targetBundle.IsDone;
	}
	
	void AddCounter(string name)
	{
		// すでに存在していたら加算
		if (!bundleDictionary.ContainsKey(name))
		{
			return;
		}
		
		// Dictionaryからアクセスして格納されているカウンタを加算
		bool ret;
		tDownloadBundle retData;
		
		ret = bundleDictionary.TryGetValue(name, out retData);
		if (!ret)
		{
			return;
		}
		
		retData.counter++;
		// Writes the modified copy back; changing retData alone would leave the stored counter
		// unchanged.
		bundleDictionary[name] = retData;
	}

	bool SubCounter(string name)
	{
		if (!bundleDictionary.ContainsKey(name))
		{
			return false;
		}
		
		// Dictionaryからアクセスして格納されているカウンタを減算
		bool ret;
		tDownloadBundle retData;
		
		ret = bundleDictionary.TryGetValue(name, out retData);
		if (!ret)
		{
			return false;
		}
		
		retData.counter--;
		bundleDictionary[name] = retData;
		
		// True once the counter is zero or below, meaning no references remain.
		return (retData.counter > 0) ? false : true;
	}

}
