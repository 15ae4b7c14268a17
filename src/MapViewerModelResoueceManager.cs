/*
 * Holds the assets of one map bundle and finds the map model and its two lightmap textures among
 * them. LoadMapData must run first: it loads every asset of the named bundle and works out a base
 * map name. The getters then match that name exactly against object names. A later call replaces
 * both the data and the name.
 */
using UnityEngine;

/** 
 * @file MapViewerModelResoueceManager.cs
 * @brief マップビューワのモデルリソースの管理.
 */

/**
 * @class MapViewerModelResoueceManager
 * マップビューワのモデルリソースの管理.
 */
public class MapViewerModelResoueceManager : MonoBehaviour
{
    private MapViewerInstanceData mModelData;                   /// マップのデータ.
    private string mMapName;                                    /// マップの名前.

    /**
     * マップのデータを提供.
     * @param fileName バンドルの名前
     */
    public void LoadMapData(string fileName)
    {
        mMapName = null;
		string loadName = fileName;
		string bundleName  = loadName;
		// データロード
		mModelData = new MapViewerInstanceData();
		mModelData.LoadData(bundleName.Trim());
		
		// 検索
        // モデルの名前を覚えておく
		foreach (Object obj in mModelData.ModelResource)
		{
			// The base name is the part of the first Texture2D name that comes before "LM", so
			// StageLMFar-0 gives Stage.
			if (obj is Texture2D)
			{
				Texture2D texture = obj as Texture2D;
				int findPos = texture.name.IndexOf("LM");
				if (findPos >= 0)
				{
					string mapName = texture.name.Substring(0, findPos);
					mMapName = mapName;
					break;
				}
			}
		}
        // モデルの名前を覚えておく
        if (mMapName == null)
        {
            foreach (Object obj in mModelData.ModelResource)
            {
                if (obj is Texture2D)
                {
                    Texture2D texture = obj as Texture2D;
                    // Fallback for texture names without "LM": StageFar-0 also gives Stage.
                    int findPos = texture.name.IndexOf("Far-");
                    if (findPos >= 0)
                    {
                        string mapName = texture.name.Substring(0, findPos);
                        mMapName = mapName;
                        break;
                    }
                }
            }
        }
        // モデルの名前を覚えておく
        if (mMapName == null)
        {
            // Used only when no texture name gave a base name.
            mMapName = ResourceTable.GetMapObjectNameFromTextAsset(mModelData.ModelResource);
        }
    }

    /**
     * マップのモデルを取得する.
     */
	public GameObject GetMapModelObject()
	{
        GameObject mapModelObject = null;
        // モデルを探す
        foreach (Object obj in mModelData.ModelResource)
        {
            // マップが来た
            if (obj is GameObject)
            {
                GameObject model = obj as GameObject;
                // The first GameObject named exactly as the base name wins; with none the result
                // is null.
                if (model.name == mMapName)
                {
                    mapModelObject = model;
                    break;
                }
            }
        }
        return mapModelObject;
	}

    /**
     * ファーライトマップを検索&取得する.
     */
	public Object GetFarLightMap()
	{
		string createMapName = mMapName;
		// With base name Stage this looks for StageLMFar-0, and a missing texture gives null.
		string findName = createMapName + "LMFar-0";
		return GetTextureObject(findName);
	}

    /**
     * ニアライトマップを検索&取得する.
     */
	public Object GetNearLightMap()
	{
		string createMapName = mMapName;
		string findName = createMapName + "LMNear-0";
		return GetTextureObject(findName);
	}

	/// 開始.
	void Start()
	{
	}

	/// 更新.
	void Update()
	{
	}

	/**
     * テクスチャを検索.
     */
	private Object GetTextureObject(string name)
	{
		Object mapModelObject = null;
		// モデルを探す
		foreach (Object obj in mModelData.ModelResource)
		{
			// マップが来た
			if (obj is Texture2D)
			{
				Texture2D texture = obj as Texture2D;
				// Returns the first Texture2D whose name is exactly equal, otherwise null.
				if (name == texture.name)
				{
					mapModelObject = texture;
					break;
				}
			}
		}
		return mapModelObject;
	}
}
