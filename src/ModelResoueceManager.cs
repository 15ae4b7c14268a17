/*
 * Turns a bundle name into a displayed model through a three-state machine that Update advances
 * each frame. SetBundle destroys any "ModelResource(Clone)" object and enters LoadingData.
 * UpdataLoadingData waits for the bundle loader and a short countdown, then fills a new
 * ModelInstanceData from the bundle. UpdateCreateModel instantiates the resource prefab with that
 * data and returns to Wait, which IsWait reports so callers can hold off new requests. The class
 * also builds name lists of body textures, of head textures matching the current head texture, and
 * of motion bundles; their getters return empty or zero values when out of range or unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelResoueceManager : MonoBehaviour
{
	//ViewerObjectファクトリ
	public string ModelInterfaceObject;

    //インスタンス化するプレハブ
    public GameObject ModelResouecePrefab;

    //インスタンスを作ったか
    bool mIsCreateObject;
    //モードの状態
    enum nMode {
        /// <summary>
        /// Wait idles; LoadingData polls the loader and counts down; CreateModel instantiates once
        /// and goes back to Wait.
        /// </summary>
        Wait,
        LoadingData,
        CreateModel,
    };
    nMode mMode;
    //バグルが現在のバグルがカレントのバブル
    string mCurrentBundle;

    //ウエイト処理
    int mWaitCount;
	
	ModelInstanceData mModelInstanceData;

	ModelInstanceData mWeponModelInstanceData;

    bool mIsLoadWepon;

    /// <summary>
    /// Filled by CreateHeadBundleList and read through GetHeadTextureCount and GetHeadTextureName.
    /// </summary>
    List< string > HeadTextureBundleList = new List<string>();
	
	List< string > MotionBundleList = new List<string>();
	
	//!-モデルのセット
	//!-param（in）bundleName バンドルネーム
	public void SetBundle( string bundleName )
	{
		// Removes the previously built model by its clone name before the next bundle is prepared.
		GameObject work = GameObject.Find( "ModelResource(Clone)" );
		if (work) {
			Destroy( work );
		}
		
    	mCurrentBundle = bundleName;
    
	    // The countdown only runs on frames where the loader reports not loading. From 3 it goes
	    // 2, 1, 0, -1, so the model data is built on the fourth such frame.
	    mWaitCount = 3;
    
    	mMode = nMode.LoadingData;
	}

	
	public void Unload()
	{
		GameObject work = GameObject.Find( "ModelResource(Clone)" );
		if (work) {
			Destroy( work );
		}
		
		// With the data cleared, GetModelTextureCount returns 0 and GetModelTextureName returns
		// empty until the next load.
		if( mModelInstanceData != null )
			mModelInstanceData = null;
	}

	//! 待機しているか
	public bool IsWait()
	{
		return mMode == nMode.Wait;
	}

		//!--------------------------------------------------------------------------------------------
	//! START
	//!--------------------------------------------------------------------------------------------
	void Start()
	{
		mMode = nMode.Wait;
        mIsLoadWepon = false;
        mWeponModelInstanceData = new ModelInstanceData();
	}

	//!--------------------------------------------------------------------------------------------
	//! UPDATE
	//!--------------------------------------------------------------------------------------------
	void Update()
	{
		// オブジェクトを作る
		if (!mIsCreateObject)
		{
			// The flag is set before the name check, so the factory is tried at most once per
			// component.
			mIsCreateObject = true;
			if (ModelInterfaceObject != null)
			{
				ModelViewerObjectFctory.CreateObject(ModelInterfaceObject);
			}
		}

        if (!mIsLoadWepon)
        {
            mIsLoadWepon = true;
        }

		switch (mMode)
		{
			case nMode.Wait :
				break;

			case nMode.LoadingData :
				UpdataLoadingData();
				break;

			case nMode.CreateModel :
				UpdateCreateModel();
				break;
		}

	}

	//!-------------------------- --------------------------------------------------------------------
	//! loading中の処理
	//!--------------------------------------------------------------------------------------------
	void UpdataLoadingData()
	{
		//! ローデイングが終わったかを待つ
		bool isLoading = false;

		// If no loader object exists, loading counts as finished and the countdown proceeds.
		GameObject loader = GameObject.Find("ModelViewerBundleLoader(Clone)");
		if( loader ){
			ModelViewerBundleLoader bundleLoader = loader.GetComponent<ModelViewerBundleLoader>();
			isLoading = bundleLoader.IsLoading();
		}
		
		if( isLoading ) return;

        mWaitCount--;
        if (mWaitCount < 0)
        {
            //! キャラ生成
            mModelInstanceData = new ModelInstanceData();
	        // LoadData reads the bundle named by the last SetBundle call.
	        mModelInstanceData.LoadData( mCurrentBundle );

            mWaitCount = 0;
			
			mMode = nMode.CreateModel;
        }
	}

    //!--------------------------------------------------------------------------------------------
    //! モデルの作成
    //!--------------------------------------------------------------------------------------------
    void UpdateCreateModel()
    {
        // A fresh prefab instance is made on each pass through CreateModel; SetBundle and Unload
        // remove it by its clone name.
        GameObject child = (GameObject)GameObject.Instantiate(ModelResouecePrefab);

        ModelResource mr = child.GetComponent<ModelResource>();

        // Bundles whose name contains "ModelHead" also receive the weapon resources from
        // mWeponModelInstanceData. All other bundles pass null, which ModelResource reports as
        // zero weapon objects.
        if (mCurrentBundle.IndexOf("ModelHead") >= 0)
        { //ヘッドの場合はプレイヤーの現在の武器を持たせる
            mr.SetModelObject(mModelInstanceData.ModelResource, mWeponModelInstanceData.ModelResource);
        }
        else {
            mr.SetModelObject(mModelInstanceData.ModelResource, null);
		}
        // Returning to Wait makes IsWait true, which the bundle loader requires before it accepts
        // the next bundle or texture request.
        mMode = nMode.Wait;
    }
    //!--------------------------------------------------------------------------------------------
    //! テクスチャ一覧
    //!--------------------------------------------------------------------------------------------
    public int GetModelTextureCount()
    {
        if( mModelInstanceData == null ) return 0;
		return mModelInstanceData.ModelTextureBundleList.Count;
    }
    //テクスチャ名を取る
    public string GetModelTextureName(int i)
    {
        if( mModelInstanceData == null ) return string.Empty;
		
		// Callers treat the empty string returned here as nothing to load.
		if( i < 0 || i >= GetModelTextureCount() ) return string.Empty;
		
        return mModelInstanceData.ModelTextureBundleList[i];
	}
	
	//!--------------------------------------------------------------------------------------------
	//! 顔テクスチャ
	//!--------------------------------------------------------------------------------------------
	private SkinnedMeshRenderer headRenderer = null;
	/// <summary>
	/// Keeps the renderer for GetHeadRenderer, then takes three characters starting at index 1 of
	/// its main texture name. For example, "x123" gives "123". It collects every dictionary bundle
	/// whose name contains both "TextureHead" and that text. The name needs at least four
	/// characters or Substring throws.
	/// </summary>
	public void CreateHeadBundleList(SkinnedMeshRenderer renderer)
	{
		//! rendererをセットしておく
		headRenderer = renderer;
		string texturename = renderer.material.mainTexture.name;
		string texturenumber = string.Empty;
		texturenumber = texturename.Substring(1, 3);
        HeadTextureBundleList.Clear();

        if (texturename.Length > 0)
        {

			AssetBundleDictionary bundleList = Toolbox.AssetManager.Dictionary;
			string[] allbundles = bundleList.GetAllBundleNames();

			foreach( string s in allbundles )
			{
				if( s.Contains("TextureHead")  == true && s.Contains(texturenumber) == true )
				{
					// Stores only the bare name, so "a/TextureHead123.unity3d" becomes
					// "TextureHead123".
					HeadTextureBundleList.Add( System.IO.Path.GetFileNameWithoutExtension(s) );
				}
			}
        }
    }
    public int GetHeadTextureCount()
    {
        if (HeadTextureBundleList == null) return 0;
        return HeadTextureBundleList.Count;
    }
    public string GetHeadTextureName(int i)
    {
        if (HeadTextureBundleList == null) return string.Empty;

        if (i < 0 || i >= GetHeadTextureCount()) return string.Empty;

        return HeadTextureBundleList[i];
    }
    /// <summary>
    /// Returns the renderer from the last CreateHeadBundleList call, or null if that method has not
    /// run.
    /// </summary>
    public SkinnedMeshRenderer GetHeadRenderer() 
    { 
        if (HeadTextureBundleList == null) return null;
        return headRenderer;
    }

	//!--------------------------------------------------------------------------------------------
	//! モーション取得
	//!--------------------------------------------------------------------------------------------
	public void CreateMotionBundleList()
	{
		// The list is rebuilt from the whole dictionary on each call, so repeated SetUp calls do
		// not add duplicates.
		MotionBundleList.Clear();
		
		AssetBundleDictionary bundleList = Toolbox.AssetManager.Dictionary;
		string[] allbundles = bundleList.GetAllBundleNames();

		foreach( string s in allbundles )
		{
			// The match is case-sensitive and checks the start of the full bundle name, so a name
			// with a folder prefix does not match.
			if( s.StartsWith("Motion") )
			{
				MotionBundleList.Add( System.IO.Path.GetFileNameWithoutExtension(s) );
			}
		}
	}
	public int GetMotionBundleCount()
	{
		if( MotionBundleList == null ) return 0;
		return MotionBundleList.Count;
	}
	public string GetMotionBundleName(int i)
	{
		if( MotionBundleList == null ) return string.Empty;
		
		if( i < 0 || i >= GetMotionBundleCount() ) return string.Empty;
		
		return MotionBundleList[i];
	}
}
