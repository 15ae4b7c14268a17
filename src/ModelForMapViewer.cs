/*
 * Places one copy of a map model under this object and sets up the scene around it. CreateModel
 * shows the name in the GUI, instantiates the model as a child and installs the lightmaps. It then
 * points ViewerCamera at the model, adds AttachBillBoardY and applies settings found on named
 * children. A null model only sets a label taken from the bundle loader.
 */
using UnityEngine;

/** 
 * @file ModelForMapViewer.cs
 * @brief マップビューワ用のモデルクラス.
 */

/**
 * @class ModelForMapViewer
 * マップビューワ用のモデルクラス.
 */
public class ModelForMapViewer : MonoBehaviour 
{
	GameObject mModel;								/// マップモデル.
	
	/// 開始.
	void Start()
	{
	}

	/// 更新.
	void Update()
	{
	}

	/**
	 * 作成したモデルを取得.
	 */
	public GameObject GetModel()
	{
		return mModel;
	}

	/**
     * 表示するモデルの名前を変更.
     * @param name 名前
     */
    private void SetDispMapName(string name)
	{
		// 表示するモデルの名前を変更
		GameObject mapGUI = GameObject.Find("MapViewerGUI(Clone)");
		if (mapGUI == null)
		{
			return;
		}
		MapViewerGUI gui = mapGUI.GetComponent<MapViewerGUI>();
		if (gui == null)
		{
			return;
		}
		gui.SetModelName(name);
    }

    /**
     * モデル作成
     * @param modelObject モデルリソース
     * @param farlightMap ファーライトマップ
     * @param nearLightMap ニアライトマップ
     */
    public void CreateModel(GameObject modelObject, Object farlightMap, Object nearLightMap)
    {
		// With no model, mModel stays unset and no camera, lightmap or light change is made.
		if (modelObject == null)
		{
			// モデル表示名をつくる
			string modelName = null;
			GameObject loaderObject = GameObject.Find("MapViewerBundleLoader(Clone)");
			if (loaderObject != null)
			{
				MapViewerBundleLoader loader = loaderObject.GetComponent<MapViewerBundleLoader>();
				if (loader != null)
				{
					modelName = loader.GetBundleName();
				}
			}
			// 表示するモデルの名前を変更
			if (modelName == null)
			{
				SetDispMapName(modelName);
			}
			else
			{
				SetDispMapName(modelName + " prefab none map data");
			}
			return;
		}
		// 表示するモデルの名前を変更
		SetDispMapName(modelObject.name);

        mModel = Instantiate(modelObject) as GameObject;
        // The later steps search the children of mModel, so it must be set before them.
        mModel.transform.parent = transform;

		SetLightMap(farlightMap, nearLightMap);
		// カメラセット
		CameraSet();
		// ビルボードコンポーネント付与
		gameObject.AddComponent<AttachBillBoardY>();
		// ライトセットを切る
		DisableLightSet();
		// 環境光を設定
		SetAmbientLight();
    }

    /**
     * モデルの座標を設定.
     * @param pos 座標
     */
	public void SetModelPos(Vector3 pos)
	{
        // Requires a prior CreateModel call with a non-null model.
        mModel.transform.position = pos;
    }

    /**
     * ライトマップ設定.
     * @param farlightMap ファーライトマップ
     * @param nearLightMap ニアライトマップ
     */
    private void SetLightMap(Object farlightMap, Object nearLightMap)
    {
        // 最初のライトマップをクリア
        LightmapData[] lightmap = new LightmapData[0];
        // Clears the global lightmaps and light probes before the new ones are set.
        LightmapSettings.lightmaps = lightmap;
        LightmapSettings.lightProbes = null;
        //ライトマップ準備
        int nFarLightMapCount = 0;
        if (farlightMap != null)
        {
            nFarLightMapCount = 1;
        }
        int nNearLightMapCount = 0;
        if (nearLightMap != null)
        {
            nNearLightMapCount = 1;
        }
        // Each entry gets every texture present. Both maps give two entries that each hold far and
        // near, one map gives one entry, and none gives an empty array.
        LightmapData[] lightmapData = new LightmapData[nFarLightMapCount + nNearLightMapCount];
        for (int i = 0; i < nFarLightMapCount + nNearLightMapCount; ++i)
        {
            LightmapData newData = new LightmapData();
            if (farlightMap != null)
            {
                newData.lightmapFar = farlightMap as Texture2D;
            }
            if (nearLightMap != null)
            {
                newData.lightmapNear = nearLightMap as Texture2D;
            }

            lightmapData[i] = newData;
        }
        //ライトマップを割り当て
        LightmapSettings.lightmaps = lightmapData;
        LightmapSettings.lightmapsMode = LightmapsMode.Single;
    }

    /**
     * カメラ設定.
     */
	private void CameraSet()
	{
		Transform viewer = mModel.transform.FindChild("debugviewer");
		GameObject cameraObject = GameObject.Find("ViewerCamera");
		ModelViewerCamera camera = cameraObject.GetComponent<ModelViewerCamera>();
		if (viewer != null)
		{
			// With a debugviewer child, the camera takes that child's rotation turned 180 degrees
			// about Y. It centers on a point 1 unit above the child, with dist set to -3.
			cameraObject.transform.rotation = viewer.rotation * Quaternion.AngleAxis(180.0f, Vector3.up);
			camera.debug_points_[0].center = viewer.position;
			camera.debug_points_[0].center += new Vector3(0.0f, 1.0f, 0.0f);
			camera.dist = -3.0f;
		}
		else
		{
			// Without that child the center is fixed at (0, 1, 0.1).
			camera.debug_points_[0].center = new Vector3(0.0f, 1.0f, 0.0f);
			camera.debug_points_[0].center.z += 0.1f;
		}
	}

    /**
     * ライトセットを無効にする.
     */
	private void DisableLightSet()
	{
		if (mModel == null)
		{
			return;
		}
		Transform lightset = mModel.transform.FindChild("lightset");
		if (lightset == null)
		{
			return;
		}
		// A lightset child, if present, is deactivated.
		lightset.gameObject.SetActive(false);
	}

	/**
     * 環境光の設定.
     */
	private void SetAmbientLight()
	{
		if (mModel == null)
		{
			return;
		}
		Transform setTransform = mModel.transform.FindChild("AmbientLight");
		if (setTransform == null)
		{
			return;
		}
		Light ambient = setTransform.GetComponent<Light>();
		if (ambient == null)
		{
			return;
		}
		// The AmbientLight child's color goes to AmbientSetting, and then the child itself is
		// switched off.
		AmbientSetting.SetAmbient(ambient.color);
		setTransform.gameObject.SetActive(false);
    }
}
