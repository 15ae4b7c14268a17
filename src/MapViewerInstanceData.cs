using UnityEngine;
using System.Collections.Generic;

/** 
 * @file MapViewerInstanceData.cs
 * @brief マップビューワのデータ検索.
 */

/**
 * @class MapViewerInstanceData
 * マップビューワのデータ検索.
 */
public class MapViewerInstanceData
{
    /** 名前プロパティ. */
    public string Name { get; private set; }

    /** リソースプロパティ. */
    public Object[] ModelResource { get; private set; }

    /**
     * リソースロード.
     * @param name ロードするバンドルの名前
     */
    public void LoadData(string name)
    {
        Name = name;
        AssetBundle assetBundle = Toolbox.AssetManager.Dictionary[Name].AssetBundle;
        // Fails if the bundle for this name has not been downloaded. The loader calls this only
        // from its download callback.
        ModelResource = assetBundle.LoadAll();
    }
}
