/*
 * Walks through a list of bundle names for a model type, loading one bundle at a time and handing
 * each name to ModelResoueceManager, and swaps body or head textures on the displayed model. SetUp
 * fetches the list and loads the first entry. NextBundle moves forward or back with wrap-around,
 * skipping empty entries. LoadBundle unloads the previous bundle, then downloads or reuses the
 * next one, and DownloadCallBack passes its name to the manager through SetBundle. Names starting
 * with "_" count as common data: they are never unloaded, and their loading state comes from the
 * dictionary entry itself. Each public action returns early while a load is running or the manager
 * is not in Wait.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelViewerBundleLoader : MonoBehaviour
{

	public bool IsDrawDebug = true;

	
	/// <summary>
	/// Bundle names from ResourceTable for the chosen type; entries may be empty and are trimmed
	/// before lookup.
	/// </summary>
	string[] mFileText;	
	int mFileIndex;
	bool mIsLoading;
	string mLastLoadString;
	/// <summary>
	/// Indices into the manager's body and head texture lists; they reset to 0 whenever a new
	/// bundle is chosen.
	/// </summary>
	int mBodyTextureIndex = 0;
	int mHeadTextureIndex = 0;
	bool isLoadingTexture = false;

	//! SETUP処理をコールする
	public void SetUp( ModelViewerModelTypeEvent.nModelType type )
	{
		//! すでにSETUPしている
		if( IsLoading() ) return;
		
		//! 待機中で無い
		GameObject objResourceNamager = GameObject.Find( "ModelResourceManager(Clone)" );
		// The manager object must exist; it is found by its clone name.
		ModelResoueceManager manager = objResourceNamager.GetComponent<ModelResoueceManager>();
		if( !manager.IsWait() ) return;

		// Restarts at the first entry and rebuilds the manager's motion list before the first
		// load.
		mFileIndex = 0;
		mBodyTextureIndex = 0;
		mHeadTextureIndex = 0;
		
		//! リストを作る
		manager.CreateMotionBundleList();
		
		//! 指定したファイルパスからテキストバンドル名を検出
		mFileText = ResourceTable.GetSplitString( (ResourceTable.ResourceType)type );

		//! ロードを開始
		LoadBundle();
	}

	//!--------------------------------------------------------------------------------------------
	//! 次のバンドル
	//!--------------------------------------------------------------------------------------------
	public void NextBundle( bool reverse )
	{
		//! ロード中の時は処理しない
		if( IsLoading() ) return;
		
		//! 待機中以外は処理しない
		GameObject objResourceNamager = GameObject.Find( "ModelResourceManager(Clone)" );
		ModelResoueceManager manager = objResourceNamager.GetComponent<ModelResoueceManager>();
		if( !manager.IsWait() ) return;

		//! モーションの脱着
		GameObject motionObj = GameObject.Find("ModelForViewer(Clone)");
		// The current viewer model has its motion set reset and is destroyed before the next
		// bundle is chosen.
		if (motionObj)
		{
			ModelForViewer mfv = motionObj.GetComponent<ModelForViewer>();
			if (mfv != null) {
				mfv.ResetMotionSet();
			}
			GameObject.Destroy(motionObj);
			motionObj = null;
		}

		//! 次のインデックスを指定
		if( !reverse )
		{
			// Wraps at both ends. With 5 entries, index 4 moves forward to 0, and index 0 moves
			// back to 4.
			mFileIndex++;
			if( mFileIndex >= mFileText.Length )
			{
				mFileIndex = 0;
			}
		}
		else
		{
			mFileIndex--;
			if( mFileIndex < 0 )
			{
				mFileIndex = mFileText.Length - 1;
			}
		}

        //テクスチャのレベルをリセットする。
        mBodyTextureIndex = 0;
        mHeadTextureIndex = 0;
        // Empty entries are skipped in the same direction, with the same wrap-around.
        while (mFileText[mFileIndex] == string.Empty)
        {
            if (!reverse)
            {
                mFileIndex++;
                if (mFileIndex >= mFileText.Length)
                {
                    mFileIndex = 0;
                }
            }
            else
            {
                mFileIndex--;
                if (mFileIndex < 0)
                {
                    mFileIndex = mFileText.Length - 1;
                }
            }
        }
        //! ロードを開始
        LoadBundle(reverse);
	}



	//! ロード中かどうか
	public bool IsLoading()
	{
		// Before the first load, only the flag decides.
		if( mLastLoadString == null )
		{
			return mIsLoading;
		}

		bool isLoading = mIsLoading;
		// For a common bundle, loading lasts until its dictionary entry has an AssetBundle,
		// whatever mIsLoading says.
		if( IsCommonData( mLastLoadString ) )
		{
			return (Toolbox.AssetManager.Dictionary[ mLastLoadString ].AssetBundle == null);
		}
		return isLoading;
	}

	//!--------------------------------------------------------------------------------------------
	//! START
	//!--------------------------------------------------------------------------------------------
	void Start ()
	{
		mFileIndex = 0;
		mBodyTextureIndex = 0;
		mHeadTextureIndex = 0;
	}
	
	//!--------------------------------------------------------------------------------------------
	//! UPDATE
	//!--------------------------------------------------------------------------------------------
	void Update ()
	{
		// While a load runs, shows the current entry name and a status line each frame; otherwise
		// both debug lines are cleared.
		if( IsDrawDebug )
		{
			if( mIsLoading )
			{
				Toolbox.DebugManager.Log1( mFileText[ mFileIndex ] + "\n" );
				Toolbox.DebugManager.Log2( "[00ff00]" + "Downloading...\n"  );
			}
			else
			{
				Toolbox.DebugManager.Log1( string.Empty );
				Toolbox.DebugManager.Log2( string.Empty );
			}
		}
	}

	//!--------------------------------------------------------------------------------------------
	//! ファイルロード
	//!--------------------------------------------------------------------------------------------
	void LoadBundle( bool reverse = false )
	{
		// The flag is set first, so IsLoading blocks SetUp and NextBundle while this load runs.
		mIsLoading = true;
		// 前のバンドルがあるか？
		if( mLastLoadString != null )
		{
			if( !IsCommonData( mLastLoadString ) )
			{
				// ModelResouceManagerのバンドルクリアー
				GameObject objResouecManager = GameObject.Find( "ModelResourceManager(Clone)" );
				// A non-common previous bundle first has its built model removed through the
				// manager's Unload and is then unloaded from the dictionary.
				objResouecManager.SendMessage( "Unload" );
				
				// バンドルのアンロード
				Toolbox.AssetManager.Dictionary[ mLastLoadString ].Unload( true );
			}
		}

		//! バンドル名を取得
		string bundleName = mFileText[ mFileIndex ].Trim();
		
		// A name missing from the dictionary clears the flag and moves on through NextBundle in
		// the same direction. This can recurse until an entry is found.
		if( Toolbox.AssetManager.Dictionary.Find( bundleName ) == null )
		{
			mIsLoading = false;
            //! 次のバンドルを検出してロード
            NextBundle(reverse);
			return;
		}
		
		// Recorded before the download starts, so IsLoading and the next LoadBundle refer to this
		// bundle.
		mLastLoadString = bundleName;
		// A bundle that is already loaded calls the callback at once with a null handle, which
		// DownloadCallBack does not read.
		if( !IsCommonData(bundleName) )
		{
			//! まだロードしていない
			if( Toolbox.AssetManager.Dictionary[ bundleName ].AssetBundle == null )
			{
				//CF_Resousecのバンドルを読み込む
				Toolbox.AssetManager.Dictionary[ bundleName ].Download( true , DownloadCallBack );
			}
			else	//! すでにロード済み
			{
				//! この時点でロードできたことにする
				DownloadCallBack( null );
			}
		}
		else
		{
			DownloadCallBack( null );
		}
	}


	//!--------------------------------------------------------------------------------------------
	void DownloadCallBack(AssetBundleHandle handle)
	{
		//! ロードが終了
		mIsLoading = false;
		
		//ロードしたバンドル名をＺＷモデルリソースマネージャーに送る
		GameObject objResouecManager = GameObject.Find( "ModelResourceManager(Clone)" );
		ModelResoueceManager manager = objResouecManager.GetComponent< ModelResoueceManager >();
		// SetBundle puts the manager into LoadingData; the manager then polls IsLoading before
		// building the model.
		manager.SetBundle( mLastLoadString );
	}
	

	//! 共通ファイルかどうか
	bool IsCommonData( string str )
	{
		// For example, "_shared" is common data and "Body01" is not.
		return str.StartsWith( "_" );
	}
	//バンドル内のテクスチャを変更する
    public void NextTexture(bool reverse = false)
	{
        if (isLoadingTexture) return;

        GameObject objResouecManager = GameObject.Find("ModelResourceManager(Clone)");
        if (objResouecManager == null)
        {
            return;
        }
		
		ModelResoueceManager RM = objResouecManager.GetComponent<ModelResoueceManager>();
        if (RM == null)
        {
            return;
        }
        if( !RM.IsWait() )
        {
            return;
        }

        int textureCount = RM.GetModelTextureCount();

        if( textureCount == 0 )
        {
            return;
        }



		if( !reverse )
		{
			// With 3 textures, index 2 wraps to 0. Because the index starts at 0, the first
			// forward call shows entry 1.
			mBodyTextureIndex = mBodyTextureIndex+1 >= textureCount ? 0 : mBodyTextureIndex+1;
		}
		else
		{
			// Moving back from 0 wraps to the last entry, for example 2 when there are 3 textures.
			mBodyTextureIndex = mBodyTextureIndex == 0 ? textureCount - 1 : mBodyTextureIndex-1;
		}

		string textureName = RM.GetModelTextureName( mBodyTextureIndex );

        if( textureName == string.Empty )
        {
			return;
		}


		// The named bundle is loaded with the ".bytes" suffix, and DownloadTexture receives the
		// handle.
		GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();

		if( bundleLoader == null )
		{
			return;
		}
		
		
		bundleLoader.LoadBundleObject( textureName , DownloadTexture ,".bytes");
	}
	//! テクスチャのバンドルをロード
	void DownloadTexture( AssetBundleHandle handle )
	{
        isLoadingTexture = false;
		
        SetBundleModelTexture( handle.AssetBundle );
	}
	//! バンドルに入っているテクスチャをセットする
	void SetBundleModelTexture( AssetBundle bundle )
	{
		Texture2D texture = null;
		//バンドルからテクスチャを取る
		Object[] objectlist = bundle.LoadAll();
		// The first object whose type is exactly Texture2D is used. If there is none, null is
		// applied to the materials.
		foreach (Object obj in objectlist)
        {
			

			if(obj.GetType() == typeof(Texture2D) )
			{
				texture = obj as Texture2D;
				break;
			}
		}
		
		//モデルを検索してテクスチャのセットを行う
		GameObject objForMap = GameObject.Find( "ModelForViewer(Clone)");
		if( objForMap != null)
		{
			// Only renderers whose name contains "body" get the new main texture; the others keep
			// theirs.
			SkinnedMeshRenderer[] mfrlist = objForMap.GetComponentsInChildren< SkinnedMeshRenderer >();
			foreach( SkinnedMeshRenderer mfr in mfrlist)
			{

				if(mfr.material == null)
				{
					continue;
				}
				if(mfr.name.Contains( "body"))
				{
					mfr.material.SetTexture( "_MainTex", texture );
				}
			}
		}
	}
    //!--------------------------------------------------------------------------------------------
    //! 顔テクスチャ
    //!--------------------------------------------------------------------------------------------
    public void NextHeadTexture()
    {
        if (isLoadingTexture) return;

        GameObject objResouecManager = GameObject.Find("ModelResourceManager(Clone)");
        if (objResouecManager == null)
        {
            return;
        }

        ModelResoueceManager RM = objResouecManager.GetComponent<ModelResoueceManager>();
        if (RM == null)
        {
            return;
        }
        if (!RM.IsWait())
        {
            return;
        }

        int textureCount = RM.GetHeadTextureCount();

        if (textureCount == 0)
        {
            return;
        }

		// Head textures only step forward, wrapping to 0 after the last one.
		mHeadTextureIndex = mHeadTextureIndex+1 >= textureCount ? 0 : mHeadTextureIndex+1;

        
        string textureName = RM.GetHeadTextureName(mHeadTextureIndex);

        if (textureName == string.Empty)
        {
            return;
        }
        // The renderer is captured when the request is made, so the callback writes to that
        // renderer.
        headRenderer = RM.GetHeadRenderer();
        GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();

        if (bundleLoader == null)
        {
            return;
        }


        bundleLoader.LoadBundleObject(textureName, SetHeadTexture, ".bytes");
    }
    void SetHeadTexture(AssetBundleHandle handle)
    {
        Texture2D texture = null;
        isLoadingTexture = false;
        // With no head renderer stored, the loaded bundle is left unused.
        if (headRenderer == null)
        {
            return;
        }


        //バンドルからテクスチャを取る
        Object[] objectlist = handle.AssetBundle.LoadAll();
        foreach (Object obj in objectlist)
        {


            if (obj.GetType() == typeof(Texture2D))
            {
                texture = obj as Texture2D;
                break;
            }
        }
        headRenderer.material.SetTexture("_MainTex", texture);
    }
    
	/// <summary>
	/// Separate from the manager's own head renderer field; it is set only by NextHeadTexture.
	/// </summary>
	SkinnedMeshRenderer headRenderer = null;
}
