/*
 * Places a set of warp point objects on a grid map and decides where a character that steps on one
 * comes out. Init seeds the map, builds hidden point objects and fills a 128-entry table of random
 * destination indices; GenerateWarpPoints then shows each point on a free map cell, and
 * RemoveWarpPoints frees the cells and hides the points again. During play, GetTouchedPoint finds
 * the point under the character and GetNextPosition reads the next table entry for the exit. Both
 * share lastExitId, so a point the character just came out of does not send it back until it has
 * stepped off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ワープポイントコントローラクラス
/// </summary>
public class WarpController
{
    // 接続用の配列要素数
    const   int     NEXT_POINT_ARRAY_SIZE   = 128;

    // ワープポイント数
    const   int     WARP_POINT_NUM_MIN      = 2;

    // ワープポイントID無し
    const   int     WARP_POINT_ID_NONE      = -1;


    // シングルトンオブジェクト
    static  WarpController      instance                = null;

    // ワープポイントマップフラグ
    bool                        warpFlagOn      = false;

    // 次接続ポイント配列
    int[]                       nextPointArray;

    // 次接続ポイント配列の読み出し位置
    int                         nextPointCount;

    // ワープポイントマップ
    WarpPointMap                map             = new WarpPointMap();

    // ワープポイント数
    int                         warpPointNum    = WARP_POINT_NUM_MIN;

    // ワープポイントオブジェクトリスト
    List<GameObject>            warpPointList   = new List<GameObject>();

    // 前回出たワープポイントID
    int                         lastExitId      = -1;


    /// <summary>
    /// Creates the single instance on first access and returns that same object afterwards; nothing
    /// in this class resets it.
    /// </summary>
    public  static  WarpController    Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new WarpController();
            }
            return instance;
        }
    }

    /// <summary>
    /// True only between GenerateWarpPoints and the next Init, RemoveWarpPoints or
    /// DestroyWarpPointObjects, unless a caller sets it directly.
    /// </summary>
    public  bool    IsActive
    {
        get { return warpFlagOn; }
        set { warpFlagOn = value; }
    }

	void Start() {
        
	}
	
	void Update() {
		
	}

    // ワークコントローラー初期化
    public void Init(int seed)
    {
        // Points stay inactive until GenerateWarpPoints. The clamp below keeps their count within
        // the map's cells, so 15 requested on a 10-cell map gives 10; new objects are appended to
        // warpPointList without clearing it.
        warpFlagOn = false;

        // マップ初期化
        map.Init(seed);

        // ワープポイント数の調節
        warpPointNum = Mathf.Clamp(warpPointNum, 0, map.Count);

        // ワープポイントオブジェクトを作る
        CreateWarpPointObjects();

        // 次接続ポイント配列を作る
        nextPointArray = new int[NEXT_POINT_ARRAY_SIZE];
        // Reseeds Unity's global generator, so the same seed and point count give the same
        // destination table; other code drawing from UnityEngine.Random afterwards continues from
        // this seed.
        UnityEngine.Random.seed = seed;
        for(int i=0; i<nextPointArray.Length; i++)
        {
            // The integer Range excludes its upper bound, so each entry is a list index from 0 to
            // Count-1; with 3 points entries are 0, 1 or 2. An entry may equal the current point,
            // which GetNextPointId skips.
            nextPointArray[i] = UnityEngine.Random.Range(0, warpPointList.Count);
        }
        // Reading restarts at the table's first entry.
        nextPointCount  = 0;

        Debug.Log("[WarpController] Init done!");
    }

    // ワープポイント数を設定
    public  void    SetWarpPointNum(int num)
    {
        // Read only at the next Init, where it is clamped to the map's cell count.
        warpPointNum    = num;
    }

    // ワープポイントオブジェクトを作る
    private void CreateWarpPointObjects()
    {
        // If the prefab is missing, no points are created and the list keeps its previous
        // contents.
        UnityEngine.Object  prefab      = Resources.Load("WarpPoint");
        if(prefab == null)
        {
            Debug.Log("WarpPoint prefab is not found!");
            return;
        }

        // ポイント数分ワープポイントオブジェクトを作る
        for(int i=0; i<warpPointNum; i++)
        {
            GameObject  point   = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            point.name          = "WarpPoint" + i;

            // エフェクト作成
            GameObject  location= GameObject.Find(point.name + "/Base");
            WarpPoint   param   = point.GetComponent<WarpPoint>();
            // The ID equals the list index, which GetWarpPointById relies on to find a point by
            // its ID.
            param.ID            = i;
            param.PositionID    = 0;

            GameObject eff = Toolbox.ObjectManager.CreateObject("e0411") as GameObject;

            eff.transform.parent  = location.transform;
            eff.transform.localPosition   = Vector3.zero;
            eff.transform.localRotation   = Quaternion.identity;
            // The effect is scaled by the point's radius on x and z and by its height on y.
            eff.transform.localScale      = new Vector3(param.EffectRadius, param.EffectHeight, param.EffectRadius);

            // Deactivated only after the GameObject.Find above, because Find does not return
            // inactive objects; GenerateWarpPoints shows the point later.
            point.SetActive(false);
            warpPointList.Add(point);
        }
    }

    // ワープポイントオブジェクトを削除する
    public void DestroyWarpPointObjects()
    {
        warpFlagOn = false;
        foreach(GameObject point in warpPointList)
        {
            // Map cells are not released here; RemoveWarpPoints is the step that frees them.
            UnityEngine.Object.Destroy(point);
        }
        warpPointList.Clear();
    }

    // ワープポイントを生成
    public void GenerateWarpPoints()
    {
        foreach(GameObject point in warpPointList)
        {
            point.SetActive(true);

            // 空きのグリッドマップを取って場所を決め、位置を取る
            WarpPoint   param   = point.GetComponent<WarpPoint>();
            // Each point takes its own free cell, and the 2D map position becomes world x and z
            // with y at zero.
            param.PositionID    = map.GetFreeCell(true);
            Vector2     pos     = map.GetPosition(param.PositionID);
            point.transform.position = new Vector3(pos.x, 0f, pos.y);
        }
        // Clearing the last exit lets the first touch of any point count.
        lastExitId      = -1;
        warpFlagOn      = true;
    }

    // ワープポイントを削除
    public void RemoveWarpPoints()
    {
        warpFlagOn = false;

        foreach(GameObject point in warpPointList)
        {
            // 場所解放
            WarpPoint   param   = point.GetComponent<WarpPoint>();
            // Freeing the cell lets a later GenerateWarpPoints reuse it; the objects stay in the
            // list, hidden, for that reuse.
            map.ReleaseCell(param.PositionID);

            // 見えなくする
            point.SetActive(false);
        }
    }

    // ワープポイント取得
    private WarpPoint   GetWarpPointById(int id)
    {
        // 無いIDならば何もしない
        if(id < 0 || id >= warpPointList.Count)
        {
            // This also covers WARP_POINT_ID_NONE, -1, so callers get null when no point is
            // touched.
            return null;
        }

        return warpPointList[id].GetComponent<WarpPoint>();
    }

    // 入出口判定
    private int     GetTouchedPointId(Vector3 charaPos)
    {
        bool    onPoint = false;
        foreach(GameObject o in warpPointList)
        {
            WarpPoint   param   = o.GetComponent<WarpPoint>();
            // Points are checked in list order; the first one containing the position and
            // differing from the last exit is returned.
            if(param.IsInside(charaPos))
            {
                onPoint = true;
                Debug.Log("Now character is in WarpPoint " + param.ID + ", LastExitID=" + lastExitId);
                // 前回出たワープポイントではない
                if(param.ID != lastExitId)
                {
                    return param.ID;
                }
                Debug.Log("Same WarpPointID");
            }
        }
        // ポイントを出た
        if(onPoint == false)
        {
            // The last exit is forgotten only once the character is inside no point at all.
            // Example: after warping out at point 1, standing on it returns -1 and keeps
            // lastExitId at 1; stepping off resets it to -1, and entering point 1 again then
            // returns 1.
            lastExitId = -1;
        }

        return WARP_POINT_ID_NONE;
    }

    // 現在マップ上でキャラが入っているワープポイントを見つける
    public  WarpPoint   GetTouchedPoint(Vector3 charaPosition)
    {
        // Returns null when the character is on no point, or only on the one it last came out of.
        return GetWarpPointById(GetTouchedPointId(charaPosition));
    }


    // 現在のワープポイントから次に接続するポイントを探す
    private int     GetNextPointId(int currentId)
    {
        int destId  = WARP_POINT_ID_NONE;
        int tries   = 0;
        // Reads entries in order, skips any equal to currentId, and wraps after 128. Example: with
        // entries 2,0,1 and currentId 2 it returns 0 and moves the counter forward by two. After
        // 128 reads all equal to currentId (a single point) it returns currentId itself.
        do
        {
            // 配列から取る
            destId = nextPointArray[nextPointCount];
            
            // カウンタを進める
            nextPointCount = (nextPointCount + 1);
            if(nextPointCount >= NEXT_POINT_ARRAY_SIZE)
            {
                // カウンタが終端にきたら先頭に戻す
                nextPointCount = 0;
            }
        }
        // 現在と同じポイントでないことをチェック
        while(destId == currentId && ++tries < NEXT_POINT_ARRAY_SIZE);
        // Recording the destination as the last exit keeps GetTouchedPointId from sending the
        // character straight back from where it lands.
        lastExitId  = destId;

        return destId;
    }

    private WarpPoint   GetNextPoint(int currentId)
    {
        return GetWarpPointById(GetNextPointId(currentId));
    }

    public  Vector2 GetNextPosition(int currentId)
    {
        WarpPoint   param       = GetNextPoint(currentId);
        // Returns map coordinates; as in GenerateWarpPoints, x maps to world x and y maps to world
        // z.
        return map.GetPosition(param.PositionID);
    }
}
