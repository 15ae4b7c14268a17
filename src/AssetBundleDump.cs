/*
 * Loads Unity asset bundles from local files through WWW and keeps their loaded objects in
 * objectList, either one bundle at a time or as a batch that writes a text report. The batch runs
 * as a small state machine. DumpBundleList opens the report writer and starts the first DumpBundle
 * coroutine. Each DumpBundle advances iCurrentBundle and raises bNext when it ends, and Update
 * then starts the next bundle or, after the last one, closes the writer. Other methods load a
 * single bundle and can place its texture under the PanelTopGUI object as an NGUI UITexture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class AssetBundleDump : MonoBehaviour
{
	public Object mainAsset;
	public List<Object> objectList = new List<Object>();

	public string openPath = string.Empty;
	public string logText = string.Empty;
	public string subFolder = string.Empty;

	public List<string> bundleList = new List<string>();
	public System.IO.StreamWriter w;

	/// <summary>
	/// None means no batch is running, Idle waits for the current DumpBundle to raise bNext, and
	/// End closes the report on the next frame.
	/// </summary>
	enum LoadState
	{
		None = 0,
		Idle,
		End
	}

	private LoadState bundleLoadState;
	private int iCurrentBundle;
	/// <summary>
	/// Set only by DumpBundle when it ends, whether or not the load succeeded, and cleared by
	/// Update after it acts, so only one bundle is dumped at a time.
	/// </summary>
	private bool bNext;

    /// 特に限定されない一般的なAwake
	void Awake()
	{
		bundleLoadState = LoadState.None;
		iCurrentBundle = 0;
		bNext = false;
	}

	void Start ()
	{
	}
	
	void Update ()
	{
		switch(bundleLoadState)
		{
			case LoadState.None:
				break;
			case LoadState.Idle:
				if (bNext)
				{
					if (iCurrentBundle < bundleList.Count)
					{
						// With three names, DumpBundleList starts index 0 and each finished dump
						// bumps iCurrentBundle. Update then starts 1 and 2, and afterwards sees 3
						// == Count and moves to End.
						StartCoroutine ( DumpBundle ( bundleList[iCurrentBundle] ) );
					}
					else
					{
						bundleLoadState = LoadState.End;
					}
					
					bNext = false;
				}
				break;
			case LoadState.End:
				if(w != null)
				{
					w.Close ();
				}
				// Dropping to None after closing makes the writer close only once.
				bundleLoadState = LoadState.None;
				break;
		}
	}

	public void LoadTest(string LoadFile)
	{
		//キャッシュのクリア  アセットバンドルは常にキャッシュされている
		Caching.CleanCache ();

		StartCoroutine (LoadStart(LoadFile));
	}

	private IEnumerator LoadStart(string LoadFile)
	{
		// Because the cache was just cleared, this reads the file rather than an earlier cached
		// copy.
		WWW www = WWW.LoadFromCacheOrDownload("file://" + LoadFile, 0);
		//待ち
		yield return www;

		if (www.error == null)
		{
			objectList.Clear();

			// 中身を取得
			mainAsset = www.assetBundle.mainAsset;
			Object[] objList = www.assetBundle.LoadAll();

			foreach(Object obj in objList)
			{
				//スクリーン上に表示するテクスチャは、コレクションで覚えておく
				objectList.Add (obj);
			}
			
			// Unload(false) frees the bundle data but keeps the objects already loaded, so
			// mainAsset and objectList stay usable.
			www.assetBundle.Unload(false);
		}
	}

	//------------------------------------------------

	public void DumpBundleList()
	{
		Caching.CleanCache ();
		iCurrentBundle = 0;

		bundleLoadState = LoadState.Idle;

		string savePath;
		// A rooted logText is used as it is; otherwise it is appended to openPath with no
		// separator. For example, openPath "C:/data/" and logText "dump.txt" give
		// C:/data/dump.txt.
		if(System.IO.Path.IsPathRooted(logText))
		{
			savePath = logText;
		}
		else
		{
			savePath = System.IO.Path.GetFullPath(openPath + logText);
		}
		Encoding enc = Encoding.UTF8;
		// false overwrites any earlier report instead of appending to it.
		w = new StreamWriter(savePath, false, enc);	//上書 utf8 ファイル名URL指定

		// The first bundle is started here directly, so bundleList needs at least one name; Update
		// starts the later ones.
		StartCoroutine (DumpBundle(bundleList[iCurrentBundle] ));
	}

	private IEnumerator DumpBundle(string LoadFile)
	{
		// openPath and subFolder are joined as they are, so each needs its own trailing separator.
		string filename = openPath + subFolder + LoadFile;
		
		WWW www = WWW.LoadFromCacheOrDownload("file://" + filename, 0);
		//待ち
		yield return www;
		
		if (www.error == null)
		{
			objectList.Clear();

			if (w != null)
			{
				// dump !!
				w.WriteLine ( "------------------------>>"  + LoadFile + "<<------------------------" );
			}

			// 中身を取得
			mainAsset = www.assetBundle.mainAsset;
			Object[] objList = www.assetBundle.LoadAll();

			foreach(Object obj in objList)
			{
				//スクリーン上に表示するテクスチャは、コレクションで覚えておく
				objectList.Add (obj);
				
				// 型判定
				if(obj.GetType() == typeof(Texture2D))
				{
					Texture2D tex = (Texture2D)obj;

					if (w != null)
					{
						// dump !!
						w.WriteLine ( obj.name + " > " + tex.format + "(" + tex.width + "," + tex.height + ")");
					}
				}
			}
			
			www.assetBundle.Unload(false);

			if (w != null)
			{
				// dump !!
				w.WriteLine ( "---------------------------------------------------------------------\n" );
			}
		}

		// Runs even when the load failed, so a bad bundle is skipped and the batch still reaches
		// End.
		iCurrentBundle++;
		bNext = true;
	}

	//------------------------------------------
	// アセットバンドルから、直接loadしてTexture持ってくるデバッグ用
	// (バンドルの先頭にテクスチャがある場合、スクリーンにポンとテクスチャを置きます。ハイブリッドじゃない方向け）
	//  main Assetに画像ファイルのみ入っているアセットバンドルから、Textureを直接表示させるデバッグ用
	//-------------------------------------------

	public void LoadLocalBundle(string LoadFile)
	{
		//キャッシュのクリア  アセットバンドルは常にキャッシュされている
		Caching.CleanCache ();

		StartCoroutine (LoadLocalBundleStart(LoadFile));
	}

	private IEnumerator LoadLocalBundleStart(string LoadFile)
	{
		string loadPath = "file://" + LoadFile;
		
		WWW www = WWW.LoadFromCacheOrDownload(loadPath, 0);
		//待ち
		yield return www;
		
		if (www.error == null)
		{
			objectList.Clear();

			// 中身を取得
			mainAsset = www.assetBundle.mainAsset;

			// Only a main asset of exactly Texture2D is shown; any other main asset is released
			// without display.
			if (mainAsset.GetType() == typeof(Texture2D))
			{
				//表示先はUIROOt
				GameObject goGUI = GameObject.Find ("PanelTopGUI");

				if(goGUI != null)
				{
					//Texture用のゲームオブジェクトを生成
					UITexture texObj = NGUITools.AddWidget<UITexture >(goGUI);
					
					texObj.gameObject.name = "TextureFromBundle";
					texObj.mainTexture = (Texture2D)mainAsset;
					texObj.MakePixelPerfect ();
				}
			}
			
			www.assetBundle.Unload(false);
		}
	}

	//---------------------------------------------------------

	// PlayMakerActionからだと、System.Actionジェネリック型がエラーとなるから処理をここに封じる
	public void CreateTestTexObj(string texName)
	{
		// Passes false for useHybrid; the callback places the result under PanelTopGUI.
		LoadTestTexture(texName, false, delegate (Texture2D tex) {
			
			GameObject goGUI = GameObject.Find ("PanelTopGUI");
			
			if(goGUI != null)
			{
				UITexture texObj = NGUITools.AddWidget<UITexture >(goGUI);
				
				texObj.gameObject.name = "TextureFromBundle";
				texObj.mainTexture = tex;
				texObj.MakePixelPerfect ();
			}
		});
	}


	//------------------------------------------------------------
	// テクスチャは、指定のバンドル(キャッシュされてなければ、.bytesとみて取得)から取得
	//------------------------------------------------------------
	public void LoadTestTexture(string LoadFile,  bool useHybrid, System.Action<Texture2D> delegate_func)
	{
		StartCoroutine(LoadTestTextureStart(LoadFile, useHybrid, delegate_func));
	}

	private IEnumerator LoadTestTextureStart(string LoadFile, bool useHybrid, System.Action<Texture2D> delegate_func)
	{
		// Null or empty names end the coroutine without calling delegate_func, as do a name
		// missing from the asset dictionary and a bundle that comes back null.
		if ( LoadFile == null )
		{
			yield break;
		}
		if ( LoadFile.Length == 0 )
		{
			yield break;
		}

		string bundleName = string.Empty;
		bundleName = LoadFile + ".bytes";

		
		// The dictionary is keyed by the name with .bytes appended, while the asset inside is
		// looked up by the bare name.
		AssetBundleHandle bundleHandle = Toolbox.AssetManager.Dictionary.Find (bundleName);
		if (bundleHandle == null)
		{
			yield break;
		}
		
		bundleHandle.Download (true);
		while (!bundleHandle.IsDone)
		{
			yield return 0;
		}

		AssetBundle assetBundle = bundleHandle.AssetBundle;
		yield return 0;

		if (assetBundle != null)
		{
			Texture2D  texData = null;
			Object objTexture = assetBundle.Load(LoadFile);
			if (objTexture != null) 
			{
				texData = (Texture2D)objTexture;
			}
			
			// texData is null when the bundle holds no asset of that name, and the handle is
			// unloaded right after the callback returns.
			delegate_func.Invoke(texData);
			
			//アンロード
			bundleHandle.Unload();
		}
	}
}
