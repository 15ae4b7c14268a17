/*
 * Captures a frame-zero snapshot of each non-root part of a sprite's animation into a serializable
 * list, then answers lookups on it by id or by name. Each entry holds the number from the part's
 * first user-data key as id, plus the part's name, position, angle, and picture-area size scaled
 * by its frame-zero scale. SetSsSprite binds an SsSprite, or a GameObject carrying one, and at
 * once rebuilds the list through GetSsPosData. Dump rebuilds the list and sorts it by id. The
 * lookups return false until both the object and its SsSprite are bound; position lookups flip the
 * stored y sign, while size lookups return stored values as they are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 情報のアタッチ。
// 取得方法と再利用

/// <summary>
/// ユーザー拡張データを使って、位置情報を特定・登録を行い、情報を利用する
/// (ランタイムで利用する場合はSTATIC化して、時間効率を良くしておく)
/// </summary>
[System.Serializable]
public class SsPosData {
    // 登録するユーザー数値
    public int      id;
    // 現在の設定を見るための保管場所
    public string   name;
    /// <summary>
    /// Frame-zero PosX and PosY of the part, with z fixed at 0; the y sign is only flipped later,
    /// by GetPartsPos.
    /// </summary>
    public Vector3  pos;
    public float    angle;
    /// <summary>
    /// Picture-area width times the frame-zero ScaleX; for example, an area 32 wide at scale 1.5
    /// stores 48.
    /// </summary>
    public float    width ;
    public float    height;
}

//1.0スケールでの位置情報を保管しておく
//↑とHIERACHYのNAMEを見て、全部調べておくと、スクリプトから座標をあとで取得できる。
[System.Serializable]
public class SsDispPosition{

    /// <summary>
    /// Object whose SsSprite is scanned; GetSsPosData reads the component from here, and every
    /// lookup returns false while this is null.
    /// </summary>
    public GameObject      spriteStudioData;
    public List<SsPosData> ssPosData;

    /// <summary>
    /// Cached SsSprite, fetched again from spriteStudioData on each GetSsPosData call.
    /// </summary>
    private SsSprite spriteData;

    //--------------------------------------------------
    /// 1.0スケールの座標を保管しておく
    /// ただし、エディタを使わないとANIMのデータからは
    /// paをとれないので無意味・・・
    /// 
    /// __deprecated__
    /// __2015/12/26__
    //--------------------------------------------------
    public SsDispPosition(){
        ssPosData = new List<SsPosData>();
    }

    /// <summary>
    /// Orders entries by ascending id. Parts without user data carry -1 and so sort ahead of
    /// numbered ones; for example, ids 3, -1, 0 sort to -1, 0, 3.
    /// </summary>
    private static int Compare(SsPosData x, SsPosData y) {
        return x.id - y.id;
    }

    /// Prefabから情報を吸出しを行う。
    /// __deprecated__
    public bool Dump(){
        // The list is sorted only when the scan found at least one part; otherwise it stays empty
        // from the Clear in GetSsPosData.
        bool ret = GetSsPosData();
        if(ret){
            ssPosData.Sort(Compare);
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// 取得したデータの順序を揃える
    /// </summary>
    //--------------------------------------------------
    public bool Sort(){
        ssPosData.Sort(Compare);
        return true;
    }

    //--------------------------------------------------
    /// <summary>
    /// SpriteStudioAnimを情報から設定する
    /// </summary>
    //--------------------------------------------------
    public bool SetSsSprite(SsSprite sprite ) {
        if ( sprite == null ) {
            return false;
        }
        spriteData        = sprite;
        spriteStudioData  = sprite.gameObject;
        // The scan's result is not checked, so this returns true even when the sprite has no
        // non-root parts and the list ends up empty.
        GetSsPosData();
        return true;
    }
    //--------------------------------------------------
    /// <summary>
    /// SpriteStudioAnimを情報から設定する
    /// </summary>
    //--------------------------------------------------
    public bool SetSsSprite(GameObject go ) {
        if ( go == null ) {
            return false;
        }
        // spriteData is overwritten before the check, so it is null after a failed call even if a
        // sprite was bound before.
        spriteData = go.GetComponent<SsSprite>();
        if ( spriteData == null ) {
            return false;
        }
        spriteStudioData  = go;
        GetSsPosData();
        return true;
    }

    //--------------------------------------------------
    /// <summary>
    /// PartsにつけられているIdから座標を取得する
    /// </summary>
    //--------------------------------------------------
    public bool GetPartsPos(int id, out Vector3 pos){
        bool ret = false;
        pos = Vector3.zero;
        if( spriteStudioData == null ){
            return false;
        }
        if ( spriteData == null ) {
            return false;
        }
        // Linear scan where the first entry with this id wins, so with duplicate ids the list
        // order decides which entry is returned.
        foreach(var mat in ssPosData){
            if(mat.id == id){
                pos = mat.pos;
                // Only y changes sign; for example, a stored y of 10 comes back as -10, with x and
                // z unchanged.
                pos.y *= -1;
                ret = true;
                break;
            }
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// PartsにつけられているNameから座標を取得する
    /// </summary>
    //--------------------------------------------------
    public bool GetPartsPos(string name, out Vector3 pos){
        bool ret = false;
        pos = Vector3.zero;
        if( spriteStudioData == null ){
            return false;
        }
        if ( spriteData == null ) {
            return false;
        }
        foreach(var mat in ssPosData){
            // A match needs string.CompareTo to return zero, a culture-sensitive comparison; a
            // null name throws here instead of returning false.
            if(name.CompareTo(mat.name) == 0){
                pos = mat.pos;
                pos.y *= -1;
                ret = true;
                break;
            }
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// PartsにつけられているIdから幅と高さを取得する
    /// </summary>
    //--------------------------------------------------
    public bool GetPartsWH(int id, out Vector2 wh){
        bool ret = false;
        wh = Vector2.zero;
        if( spriteStudioData == null ){
            return false;
        }
        if ( spriteData == null ) {
            return false;
        }
        foreach(var mat in ssPosData){
            if(mat.id == id){
                // Width and height come back as stored, with no sign flip, unlike the position
                // lookups.
                wh.x = mat.width;
                wh.y = mat.height;
                ret = true;
                break;
            }
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// PartsにつけられているNameから幅と高さを取得する
    /// </summary>
    //--------------------------------------------------
    public bool GetPartsWH(string name, out Vector2 wh){
        bool ret = false;
        wh = Vector2.zero;
        if( spriteStudioData == null ){
            return false;
        }
        if ( spriteData == null ) {
            return false;
        }
        foreach(var mat in ssPosData){
            if(name.CompareTo(mat.name) == 0){
                wh.x = mat.width;
                wh.y = mat.height;
                ret = true;
                break;
            }
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// SpriteStudioからPartsの座標情報のみを取り出す
    /// 
    /// __NOTICE__
    /// UserDataの設定はpositionに対してのみ有効
    /// </summary>
    //--------------------------------------------------
    bool GetSsPosData() {
        // Clearing first means a failed scan leaves an empty list rather than old entries.
        ssPosData.Clear();
        if( spriteStudioData == null ){
            return false;
        }

        //Animationへのポインタ
        spriteData = spriteStudioData.GetComponent<SsSprite>();

        if ( spriteData == null ) {
            return false;
        }

        foreach (var res in spriteData._animation.PartList) {
            // The root part is skipped, so each entry stands for a non-root part.
            if ( res.Type == SsPartType.Root) {
                continue;
            }
            // UserDataKeyは一番頭にあるものしか使っていない

            SsUserDataKeyFrame _uderDataKey;
            // A part with no user keys gets a placeholder key with Num -1; GetUserInfo in the
            // tracer drops such entries.
            if(res.UserKeys.Count == 0){
                _uderDataKey = new SsUserDataKeyFrame();
                _uderDataKey.Value = new SsUserDataKeyValue();
                _uderDataKey.Value.Num = -1;
            }else{
                _uderDataKey = res.UserKeys[0];
            }

            SsPosData tmp = new SsPosData();
            tmp.id = _uderDataKey.Value.Num;
            tmp.name = res.Name;
            Vector3 pos;
            // Values are sampled at frame 0 only, so the snapshot does not follow later animation
            // frames.
            pos.x = res.PosX(0);
            pos.y = res.PosY(0);
            pos.z = 0;
            tmp.pos = pos;
            tmp.angle  = res.Angle(0);
            tmp.width  = res.PicArea.Width  * res.ScaleX(0);
            tmp.height = res.PicArea.Height * res.ScaleY(0);
            ssPosData.Add(tmp);

        }
        // Returns false on an empty result, which makes Dump skip its sort.
        if( ssPosData.Count == 0 ){
            return false;
        }
        return true;
    }
}
