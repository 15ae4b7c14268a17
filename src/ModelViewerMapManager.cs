/*
 * Loads, shows and unloads one stage map at a time from the stage list in ResourceTable.
 * SwitchDraw and NextMap only set the mode to Loading. Update then deletes the previous map,
 * requests the bundle and waits for the download callback. After that it reads the bundle's
 * assets, derives the map name and instantiates the map prefab with its lightmaps. IsWait lets the
 * GUI ignore clicks until a load completes.
 */
using UnityEngine;
using System.Collections.Generic;

public	class ModelViewerMapManager : MonoBehaviour
{
	private enum nMode
	{
		Wait,
		Loading,//Resource Load中
		LoadingWait,//ファイルリクエスト中
	};
	
	public GameObject MapModelPrefab;//マップ描画用プレハブ
	
	private bool mIsDraw;//画面に描画する
	
	private nMode mMode;
	
	/// <summary>
	/// Index into mFileText; NextMap wraps it to 0 after the last entry.
	/// </summary>
	private int mModelIndex;

	private string[] mFileText;
	
	private bool isLoadFinish;

	private string mMapName;
	
	private List<Object> mObjectList;
	
	private AssetBundleHandle  mapBundle;
	
	private	GameObject modelObject;
	
	public	bool IsDraw
	{
		get { return mIsDraw; }
	}

	private	int	MapNum()
	{
		return mFileText.Length;
	}
	
	private string GetMapBundleName(int index)
	{
		return mFileText[index];
	}
	
	public	void SwitchDraw()
	{
		// Turning drawing on starts a load of the current index; turning it off clears the GUI
		// name and unloads the current map.
		mIsDraw = mIsDraw ? false : true;
		
		if ( mIsDraw ) {
			mMode = nMode.Loading;
		} else {
			SetDispName(null);
			Delete();
		}
	}
	
	public	void NextMap()
	{
		// Ignored while drawing is off, so the index changes only while a map is shown.
		if ( mIsDraw == false )
			return;

		int num = MapNum();
		
		mModelIndex += 1;
		if ( mModelIndex >= num )
		{
			mModelIndex = 0;
		}
		
		mMode = nMode.Loading;
	}

	public	void	SetBundle( string name )
	{
	}

	public bool IsWait()
	{
		return mMode == nMode.Wait ? true : false;
	}
	
	// Use this for initialization
	void Start ()
	{
		mIsDraw = false;
		mMode = nMode.Wait;
		
		mModelIndex = 0;
		mFileText = ResourceTable.GetSplitString(ResourceTable.ResourceType.Stage);
	}

	// リクエスト⇒リクエスト完了⇒ロード⇒破棄　を不定期に繰り返す
	// Update is called once per frame
	void Update ()
	{
		switch( mMode )
		{
		case nMode.Wait:
			break;
		case nMode.Loading:
			UpdateLoading();
			break;
		case nMode.LoadingWait:
			if( isLoadFinish )
			{
				Setup();
				CreateMap();
				mMode = nMode.Wait;
			}
			break;
		}
	}
	
	private void UpdateLoading()
	{
		isLoadFinish = false;
		
		string AssetBundleName = GetMapBundleName( mModelIndex );

		//前回ロードしたマップを削除
		Delete();

		//Resourceマップ
		mapBundle = Toolbox.AssetManager.Dictionary[AssetBundleName];

		// A false return from Download is treated as already available, so the next frame goes
		// straight to setup.
		if( mapBundle.Download( true, DownloadCB ) == false )
			isLoadFinish = true;
		
		mMode = nMode.LoadingWait;
	}

	private void CreateMap()
	{
		// If the bundle has no GameObject with the map name, the GUI shows the bundle name with a
		// note and nothing is instantiated.
		GameObject createModel = GetMapObject( mModelIndex );
		
		if ( createModel == null )
		{
			SetDispName ( GetMapBundleName( mModelIndex ) + " prefab none map data" );
			return;
		}
		
		Object farLightMap  = GetFarLightMap ( createModel );
		Object nearLightMap = GetNearLightMap( createModel );
		
		modelObject = Instantiate(MapModelPrefab) as GameObject;
		
		//モデルビュワーのGameObject作成
		ModelForMapViewer ModelView = modelObject.GetComponent<ModelForMapViewer>();
		ModelView.CreateModel(createModel, farLightMap, nearLightMap);
		
		SetDispName( createModel.name );
	}
	
	private void DownloadCB(AssetBundleHandle handle)
	{
		isLoadFinish = true;
	}
	
	/// <summary>
	/// The map name is the text before LM in the first texture that contains it, so a texture named
	/// Town01LMFar-0 gives Town01. Without such a texture, ResourceTable derives the name from the
	/// assets; that fallback runs only when mMapName is null, which Delete ensures before each
	/// load.
	/// </summary>
	private	void	Setup()
	{
		AssetBundle ab = mapBundle.AssetBundle;
		
		Object[] assets = ab.LoadAll();
		
		bool isNameSet = false;
		
		mObjectList = new	List<Object>();
		foreach(Object item in assets)
		{
			mObjectList.Add( item );

			if(item is Texture2D)
			{
				Texture2D	tex = item as Texture2D;
				
				int findPos = tex.name.IndexOf("LM");
				if ( findPos >= 0 && !isNameSet )
				{
					string mapName = tex.name.Substring( 0, findPos );
					mMapName = mapName;
					isNameSet = true;
				}
			}
		}

		if( mMapName == null )
		{
			mMapName = ResourceTable.GetMapObjectNameFromTextAsset( assets );	
		}
	}
	
	public GameObject GetMapObject ( int index )
	{
		//データを確認
		int num = MapNum();
		if ( num <= index )
		{
			return null;
		}
		
		GameObject result = null;
		foreach(Object item in mObjectList)
		{
			//マップ本体
			if(item is GameObject)
			{
				GameObject	go = item as GameObject;
				if(go.name == mMapName)
				{
					result = go;
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Lightmaps are found by a naming rule, map name plus LMFar-0 or LMNear-0; a missing texture
	/// yields null.
	/// </summary>
	public Object GetFarLightMap(GameObject createModel)
	{
		string name = createModel.name;

		string FarLightFileName = name + "LMFar-0";
		
		return GetTextureObject(FarLightFileName);
	}
	
	public Object GetNearLightMap(GameObject createModel)
	{
		string name = createModel.name;
		
		string FarLightFileName = name + "LMNear-0";
		
		return GetTextureObject(FarLightFileName);
	}
	
	private Object GetTextureObject(string name)
	{
		Object Result = null;
		
		foreach(Object item in mObjectList)
		{
			if(item is Texture2D)
			{
				Texture2D	tex = item as Texture2D;
				
				if(name == tex.name)
				{
					Result = tex;
					break;
				}
			}
		}
		
		return Result;
	}
	
	/// <summary>
	/// Runs before each load and when drawing is turned off. It drops asset references, clears the
	/// map name, destroys the shown map objects, unloads the bundle and restores the default
	/// ambient settings.
	/// </summary>
	private	void	Delete()
	{
		//参照切り
		if ( mObjectList != null )
		{
			for(int i = 0; i < mObjectList.Count; ++i )
			{
				mObjectList[i] = null;
			}
		}
		if ( mMapName != null )
		{
			mMapName = null;
		}
		
		GameObject go = GameObject.Find("ModelForMapViewer(Clone)");
		if ( go ) {
			Destroy( go );
		}
		
		if ( modelObject != null )
		{
			Destroy( modelObject );
		}
		
		
		if( mapBundle != null )
		{
			mapBundle.Unload( true );
		}
		
		//デフォルト値をセット
		AmbientSetting.SetDefault();
	}

	private	void	SetDispName( string name )
	{
		//GUIを取得し名前を表示
		GameObject obj = GameObject.Find("ModelViewerGUI(Clone)");
		// Does nothing if the GUI object or its component is absent.
		if (obj == null) {
			return;
		}
		ModelViewerGUI GUI = obj.GetComponent<ModelViewerGUI>();
		if (GUI == null) {
			return;
		}
		GUI.MapName = name;
	}
}
