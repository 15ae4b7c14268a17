/*
 * Starts the map viewer in two steps driven by Update. Mode 0 waits until Toolbox.BootNetwork
 * exists, then loads the resource table and creates the bundle loader and the resource manager.
 * Mode 1 polls the loader until its first bundle is loaded. It then creates the event manager and
 * GUI, turns off the DebugCamera camera and destroys this object.
 */
using UnityEngine;

/** 
 * @file MapViewerInitializeSystem.cs
 * @brief マップビューワの初期化システム.
 */

/**
 * @class MapViewerInitializeSystem
 * マップビューワの初期化システム.
 */
public class MapViewerInitializeSystem : MonoBehaviour
{
    int mMode;          /// 現在のモード.

	/// 開始.
	void Start()
	{
	    mMode = 0;
	}

	/// 更新.
	void Update()
	{
        if (mMode == 0)
        {
            // ネットワーク起動中
            if (Toolbox.BootNetwork != null)
            {
                // リソースデータファイルのロード
                ResourceTable.GetModelBundle();
                // UIManager初期化
                Toolbox.UIManager.SetScreen(string.Empty);
                // オブジェクト生成
                ModelViewerObjectFctory.CreateObject("MapViewerBundleLoader");
                ModelViewerObjectFctory.CreateObject("MapViewerResourceManager");
                mMode = 1;
            }
        }
        else if (mMode == 1)
        {
            // リソースデータファイルのロードが終わったか
            GameObject loaderObject = GameObject.Find("MapViewerBundleLoader(Clone)");
            MapViewerBundleLoader loader = loaderObject.GetComponent<MapViewerBundleLoader>();

            // The event manager builds a model in its Start, so it is created only after loading
            // ends.
            if (!loader.IsLoading())
            {
                // オブジェクト生成
                ModelViewerObjectFctory.CreateObject("MapViewerEventManager");
                ModelViewerObjectFctory.CreateObject("MapViewerGUI");
                if (GameObject.Find("DebugCamera"))
                {
                    GameObject.Find("DebugCamera").camera.enabled = false;
                }
                Destroy(gameObject);
            }
        }
	}
}
