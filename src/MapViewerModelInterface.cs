/*
 * Builds a map model from a ModelResource object found in the scene, outside the bundle loader
 * path. Update runs NextModel once whenever mModelIndex is negative, a state that Start and Reset
 * set. NextModel picks the next GameObject in the resource and looks up its far and near lightmap
 * textures by name. It removes the old model and hands these to a new ModelPrefab instance.
 */
using UnityEngine;

/** 
 * @file MapViewerModelInterface.cs
 * @brief マップビューワのモデルインターフェース.
 */

/**
 * @class MapViewerModelInterface
 * マップビューワのモデルインターフェース.
 */
public class MapViewerModelInterface : MonoBehaviour
{
	public GameObject ModelPrefab;						/// モデルプレファブ.
    private int mModelIndex;							/// モデルのインデックス.
	
	// Use this for initialization
	void Start()
	{
        mModelIndex = -1;
	}

    /// マップモデルビューワをリセット.
    public void Reset()
	{
		mModelIndex = -1;
	}
	
	// Update is called once per frame
	void Update()
	{
		// リソースをよみこんでいなかった
		if (mModelIndex < 0)
		{
			// Set to 0 before NextModel, whose guard skips negative indices; this also limits the
			// build to one per Reset.
			mModelIndex = 0;
			NextModel();
			return;
		}
	}

	/**
	 * モデルの切り替えボタン同様の処理.
	 */
	void NextModel()
	{
		if (mModelIndex < 0)
		{
			return;
		}
		GameObject createModel = GetCreateModelObject();
		if (createModel == null)
		{
			return;
		}
		GameObject MapObject = GameObject.Find("ModelForMapViewer(Clone)");
		if (MapObject)
		{
			Destroy(MapObject);
			MapObject = null;
		}
		
		MapObject = Instantiate(ModelPrefab) as GameObject;
		Object FarLightMap = GetFarLightMap(createModel);
		Object NearLightMap = GetNearLightMap(createModel);
		ModelForMapViewer model = MapObject.GetComponent<ModelForMapViewer>();
		if (model)
		{
			model.CreateModel(createModel, FarLightMap, NearLightMap);
		}
	}

	/**
	 * マップのモデルオブジェクトを取得.
	 */
	GameObject GetCreateModelObject()
	{
		GameObject resourceObject = GameObject.Find("ModelResource(Clone)");
		if (resourceObject == null)
		{
			return null;
		}
		ModelResource resource = resourceObject.GetComponent<ModelResource>();

		GameObject createObject = null;
		int tryCount = 0;
		//読み込めるのになるまで繰り返す
		while (createObject == null && tryCount < resource.GetModelObjectNum())
		{
			tryCount++;
			Object getData = resource.GetModelObject(mModelIndex);
			if(getData is GameObject)
			{
				createObject = getData as GameObject;
			}
			mModelIndex++;
			if (mModelIndex >= resource.GetModelObjectNum())
			{
				mModelIndex = 0;
			}
		}
		return createObject;
	}

	/**
	 * ファーライトマップを取得.
	 * @param createModel マップモデル
	 */
	Object GetFarLightMap(GameObject createModel)
	{
		string createMapName = createModel.name;
		// A model named Stage looks for the texture StageLMFar-0.
		string findName = createMapName + "LMFar-0";

		GameObject resourceObject = GameObject.Find("ModelResource(Clone)");
		if (resourceObject == null)
		{
			return null;
		}
		ModelResource resource = resourceObject.GetComponent<ModelResource>();

		return resource.GetTextureObject(findName);
	}

	/**
	 * ニアライトマップを取得.
	 * @param createModel マップモデル
	 */
	Object GetNearLightMap(GameObject createModel)
	{
		string createMapName = createModel.name;
		string findName = createMapName + "LMNear-0";

		GameObject resourceObject = GameObject.Find("ModelResource(Clone)");
		if (resourceObject == null)
		{
			return null;
		}
		ModelResource resource = resourceObject.GetComponent<ModelResource>();

		return resource.GetTextureObject(findName);
	}
}
