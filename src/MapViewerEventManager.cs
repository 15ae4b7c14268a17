/*
 * Rebuilds the displayed map model each time the bundle loader finishes a load. Start builds the
 * first model at once. NextModel, reached by SendMessage from the GUI buttons, removes the current
 * model and asks the loader for the next bundle. Update waits until the loader is idle before it
 * calls CreateMap again. mIsCreateMap marks a pending rebuild and blocks further requests until
 * CreateMap clears it.
 */
using UnityEngine;

/** 
 * @file MapViewerEventManager.cs
 * @brief マップビューワのイベントマネージャー.
 */

/**
 * @class MapViewerEventManager
 * マップビューワのイベントマネージャー.
 */
public class MapViewerEventManager : MonoBehaviour 
{
	private bool mIsCreateMap;									/// マップ作成中？.
	public GameObject ModelObjectPrefab;						/// マップオブジェクトプレファブ.

	public void LoadMapData(string mapName)
	{
	}

	/// 開始.
	void Start()
	{
		mIsCreateMap = false;
		CreateMap();
	}
	
	/// 更新.
	void Update()
	{
		if (mIsCreateMap)
		{
			GameObject loaderObject = GameObject.Find("MapViewerBundleLoader(Clone)");
			MapViewerBundleLoader loader = loaderObject.GetComponent<MapViewerBundleLoader>();
			
			//　ローダー中は実行しない
			if (loader.IsLoading())
			{
				return;
			}
			CreateMap();
		}
	}

	/**
	 * マップオブジェクトの作成.
	 */
	void CreateMap()
	{
		//マップオブジェクトの作成
		GameObject resourceObject = GameObject.Find("MapViewerResourceManager(Clone)");
		MapViewerModelResoueceManager resource = resourceObject.GetComponent<MapViewerModelResoueceManager>();
		// The model may be null here, in which case ModelForMapViewer only shows a label.
		GameObject mapModelObject = resource.GetMapModelObject();
		Object farlightMap = resource.GetFarLightMap();
		Object nearLightMap = resource.GetNearLightMap();
		// マップオブジェクトがあったら削除
		GameObject mapObject = GameObject.Find("ModelForMapViewer(Clone)");
		// Removes any model left in the scene so only one copy exists.
		if (mapObject)
		{
			Destroy(mapObject.gameObject);
		}
		// マップオブジェクトを作成
		GameObject createObject = Instantiate(ModelObjectPrefab) as GameObject;
		ModelForMapViewer model = createObject.GetComponent<ModelForMapViewer>();
		model.CreateModel(mapModelObject, farlightMap, nearLightMap);
		mIsCreateMap = false;
	}

	/**
	 * 次のモデルへ.
	 * @param reverse 逆戻り中ならtrue
	 */
	void NextModel(bool reverse)
	{
		GameObject mapGUI = GameObject.Find("MapViewerGUI(Clone)");
		if (mapGUI != null)
		{
			MapViewerGUI gui = mapGUI.GetComponent<MapViewerGUI>();
			if (gui != null)
			{
				// Clears the GUI label first, even when the request below is then ignored.
				gui.SetModelName(null);
			}
		}

		GameObject loaderObject = GameObject.Find("MapViewerBundleLoader(Clone)");
		MapViewerBundleLoader loader = loaderObject.GetComponent<MapViewerBundleLoader>();
		

		// ロード中は実行しない
		if (loader.IsLoading())
		{
			return;
		}

		// モデル作成中は実行しない
		if (mIsCreateMap)
		{
			return;
		}

		// マップオブジェクトがあったら削除
		GameObject mapObject = GameObject.Find("ModelForMapViewer(Clone)");
		if (mapObject)
		{
			Destroy(mapObject.gameObject);
		}

		// ロード始める
		loader.NextBundle(reverse);
		// Set after NextBundle, since a bundle that is already downloaded finishes loading inside
		// that call and Update picks it up on the next frame.
		mIsCreateMap = true;
	}
}
