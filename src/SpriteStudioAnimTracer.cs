/*
 * Keeps a list of traced sprite parts and, on request, samples them at each sprite's current
 * AnimFrame. Each SSTraceTarget pairs an SsSprite with one part resource, a name and an
 * SSAnimTraceAttr flag mask. AddSSAnim traces the part at index 1 of a sprite and AddSSAnimEx
 * traces a part found by name; each first removes a matching earlier entry. GetCurrentAnimState
 * adds or multiplies the flagged channels over every matching entry, while GetCurrentAnimState2
 * instead looks the part up by name inside each sprite. The print helpers and GetUserInfo build
 * debug text, GetUserInfo by reusing the frame-zero scan of SsDispPosition.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SpriteStudioのアニメーション情報を追跡することができるスクリプト
/// 
/// 使い方:
///     このスクリプトをルートにして、SpriteStudioをアタッチされたオブジェクトを子に入れる
///     SpriteStudioがアタッチされたオブジェクトをルートに持つスクリプトから「AddSSAnim」メソッドで登録を行う
///     現在のアニメーションの情報を得たいタイミングで「GetCurrentAnimState」メソッドを呼ぶ
///     
///     現在追っているアニメの一覧を得たいときは「PrintAllParts」を呼ぶ
/// </summary>
public class SpriteStudioAnimTracer : MonoBehaviour {

    #region インナークラス

    #endregion

    #region プロパティ
    /// <summary>
    /// Traced entries in insertion order; adding again moves an entry to the end, because the old
    /// one is removed before the new one is appended.
    /// </summary>
    List<SSTraceTarget> traceList = new List<SSTraceTarget> ();

    #endregion

    #region デリゲート

    #endregion

    #region コンストラクタ

    #endregion

    #region デストラクタ

    #endregion

    #region メソッド
    /// <summary>
    /// Each component instance starts with an empty list before any registration.
    /// </summary>
    void Awake(){
        traceList.Clear();
    }

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
    }

    //--------------------------------------------------
    /// <summary>
    /// 登録された全てのパーツ名を表示する
    /// </summary>
    //--------------------------------------------------
    public void PrintAllParts(){
        int no = 0;
        string full_message = string.Empty;
        foreach(var target in traceList){
            full_message = "["+no+"]: "+target.name+"\n";
            no++;
            
            // 全てのパーツ
            var parts = target.sprite.PartResList;
            // Parts are numbered by their index in PartResList, the same index that GetPart and
            // GetSSPartsID use.
            for(int part_no = 0; part_no < parts.Length; part_no++){
                var part = parts[part_no];
                full_message += " > "+part_no+": "+part.Name+"\n";
            }
        }
        Debug.Log(full_message);
    }

    //--------------------------------------------------
    /// <summary>
    /// 登録された全ansなどにアタッチしたUserInfoを表示する
    /// 
    /// 後で使う単位で分かれてない。
    /// </summary>
    //--------------------------------------------------
    public void PrintUserInfo(){
        string full_message = string.Empty;
        for(int traceIndex = 0; traceIndex < traceList.Count; traceIndex++ ) {
            var target = traceList[traceIndex];
            full_message += "["+traceIndex+"]: "+target.name+"\n";
            // GetUserInfo scans the sprite again on each call, so the listing reflects the
            // sprite's current animation data.
            var info = GetUserInfo(traceIndex);
            for(int userinfo_id = 0; userinfo_id < info.Count; userinfo_id++){
                var info_text = info[userinfo_id];
                full_message += " > ["+userinfo_id+"]  "+info_text+"\n";
            }
        }
        Debug.Log(full_message);
    }

    //--------------------------------------------------
    /// <summary>
    /// 設定されているUserInfoの一覧を返す
    /// </summary>
    //--------------------------------------------------
    public List<string> GetUserInfo(int aTraceListIndex){
        
        // パーツの名前を番号のための文字列を作る
        var our_target = traceList[aTraceListIndex];
        // A temporary SsDispPosition does the frame-zero scan; an index outside traceList throws
        // at the list access above.
        SsDispPosition data = new SsDispPosition();
        data.SetSsSprite(our_target.sprite);
        List<SsPosData> pos_list = data.ssPosData;
        List<string> parts_name_list = new List<string>();
        foreach(var pos in pos_list){
            var parts_name = pos.name;
            var id = pos.id;
            // Parts without a user key carry -1 from the scan and are left out, as is any other
            // negative number.
            if(id < 0){
                continue;
            }
            
            // Entries take the form id:name, for example 2:arm; the sort below parses the number
            // back out of this prefix.
            string userInfo_plus_name = string.Empty + id + ":"+parts_name;
            parts_name_list.Add(userInfo_plus_name);
        }

        // 接頭辞の数値を付けて並び替える
        parts_name_list.Sort(delegate(string a, string b){
            var a_sep = a.IndexOf(":");
            var b_sep = b.IndexOf(":");
            // Every entry built above contains a colon, and IndexOf finds the one after the number
            // even when the part name holds more colons.
            if(a_sep < 0 || b_sep < 0){
                return 1;
            }

            string a_num_str = a.Substring(0, a_sep);
            string b_num_str = b.Substring(0, b_sep);
            int a_num = int.Parse(a_num_str);
            int b_num = int.Parse(b_num_str);

            // Sorts by the parsed id in ascending order, so 2:b comes before 10:a, which a plain
            // string sort would put the other way round.
            return (a_num - b_num);
        });

        return parts_name_list;
    }

    //--------------------------------------------------
    /// <summary>
    /// 対象にした追跡データから現在の状態を取り出す
    /// </summary>
    //--------------------------------------------------
    public bool GetCurrentAnimState2( out Vector3 pos, out float rot, out Vector3 scale, out float trans, string parts_name = "", string ssax_name = "" ){
        // An empty part name falls back to tracing the registered parts, with ssax_name used as
        // the target-name filter.
        if(parts_name == string.Empty){
            return GetCurrentAnimState(out pos, out rot, out scale, out trans, ssax_name);
        }
        // The defaults are the neutral values of the combining steps below: zero for the sums, one
        // for the products.
        pos   = Vector3.zero;
        rot   = 0.0f;
        scale = Vector3.one;
        trans = 1.0f;
        bool ret = false;
        foreach(var target in traceList){
            int current_frame;
            // An empty ssax_name matches every target; otherwise only targets whose name compares
            // equal are used.
            if(ssax_name != string.Empty && target.name.CompareTo(ssax_name) != 0 ){
                continue;
            }
            foreach(var part in target.sprite.PartResList){
                // Only the first part with this name in each sprite is sampled, because of the
                // break below, but several sprites can each add to the result.
                if(part.Name != parts_name){
                    continue;
                }
                // The frame is cut down to an int; for example, an AnimFrame of 12.7 samples frame
                // 12.
                current_frame = (int)target.sprite.AnimFrame;
                if ( (target.updateTarget & SSAnimTraceAttr.SS_POS_X) == SSAnimTraceAttr.SS_POS_X ) {
                    pos.x += part.PosX(current_frame);
                }
                if ( (target.updateTarget & SSAnimTraceAttr.SS_POS_Y) == SSAnimTraceAttr.SS_POS_Y ) {
                    // Y is subtracted, so the sign of the sprite's y is turned round, as in the
                    // SsDispPosition position lookups.
                    pos.y -= part.PosY(current_frame);
                }
                if ( (target.updateTarget & SSAnimTraceAttr.SS_ROT) == SSAnimTraceAttr.SS_ROT ) {
                    rot   +=  part.Angle(current_frame);
                }
                if( (target.updateTarget & SSAnimTraceAttr.SS_SCALE_X) == SSAnimTraceAttr.SS_SCALE_X ) {
                    // Scale and transparency multiply across matches; for example, two matched
                    // parts at ScaleX 2 and 0.5 give 1.
                    scale.x *= part.ScaleX(current_frame);
                }
                if( (target.updateTarget & SSAnimTraceAttr.SS_SCALE_Y) == SSAnimTraceAttr.SS_SCALE_Y ) {
                    scale.y *= part.ScaleY(current_frame);
                }
                if( (target.updateTarget & SSAnimTraceAttr.SS_TRANS) == SSAnimTraceAttr.SS_TRANS ) {
                    trans *= part.Trans(current_frame);
                }
                ret = true;
                break;
            }
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// 対象にした追跡データから現在の状態を取り出す
    /// </summary>
    //--------------------------------------------------
    public bool GetCurrentAnimState( out Vector3 pos, out float rot, out Vector3 scale, out float trans, string name = "" ){
        pos   = Vector3.zero;
        rot   = 0.0f;
        scale = Vector3.one;
        trans = 1.0f;
        bool ret = false;
        // With no name, every traced entry adds in; for example, two targets at x 10 and 5 give a
        // pos.x of 15.
        foreach(var target in traceList){
            int current_frame;
            if(name != string.Empty && target.name.CompareTo(name) != 0 ){
                continue;
            }
            // Entries without a part resource are skipped and do not make the result true.
            if (target.partRes != null) {
                current_frame = (int)target.sprite.AnimFrame;
                if ( (target.updateTarget & SSAnimTraceAttr.SS_POS_X) == SSAnimTraceAttr.SS_POS_X ) {
                    pos.x += target.partRes.PosX(current_frame);
                }
                if ( (target.updateTarget & SSAnimTraceAttr.SS_POS_Y) == SSAnimTraceAttr.SS_POS_Y ) {
                    pos.y -= target.partRes.PosY(current_frame);
                }
                if ( (target.updateTarget & SSAnimTraceAttr.SS_ROT) == SSAnimTraceAttr.SS_ROT ) {
                    rot   +=  target.partRes.Angle(current_frame);
                }
                if( (target.updateTarget & SSAnimTraceAttr.SS_SCALE_X) == SSAnimTraceAttr.SS_SCALE_X ) {
                    scale.x *= target.partRes.ScaleX(current_frame);
                }
                if( (target.updateTarget & SSAnimTraceAttr.SS_SCALE_Y) == SSAnimTraceAttr.SS_SCALE_Y ) {
                    scale.y *= target.partRes.ScaleY(current_frame);
                }
                if( (target.updateTarget & SSAnimTraceAttr.SS_TRANS) == SSAnimTraceAttr.SS_TRANS ) {
                    trans *= target.partRes.Trans(current_frame);
                }
                ret = true;
            }
        }
        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// SSAnimの追跡を開始する
    /// </summary>
    //--------------------------------------------------
    public bool AddSSAnim( SsSprite anim, SSAnimTraceAttr target ){
        // 親に登録無しを確認しておく
        SSTraceTarget old_one = null;
        // Only the first entry with the same sprite is replaced, and an entry added through
        // AddSSAnimEx for that sprite also counts as a match here.
        foreach(var check_anim in traceList){
            if( check_anim.sprite == anim ){
                old_one = check_anim;
                break;
            }
        }

        // 登録済みなら上書きしたい
        if(old_one != null){
            // Removal happens before the part check, so a sprite without part 1 loses its old
            // entry and gets no new one.
            this.traceList.Remove(old_one);
        }

        // The part at index 1 is the one traced; a null from GetPart fails the registration.
        SsPart part = anim.GetPart(1);
        if( part == null ){
            return false;
        }

        // アニメ情報の生成
        SSTraceTarget item = new SSTraceTarget();
        item.sprite      = anim;
        item.updateTarget = target;
        // The part resource and name come from index 1 of PartResList, the same index used in the
        // GetPart check.
        item.partRes = anim.PartResList[1];
        item.name   = item.partRes.Name;

        // リストに追加
        traceList.Add(item);

        return true;
    }

    //--------------------------------------------------
    /// <summary>
    /// SSAnimの追跡を開始する(既存Animに対して処理を行う)
    /// </summary>
    //--------------------------------------------------
    public bool AddSSAnimEx( SsSprite anim, SSAnimTraceAttr target, string name ){
        // 親に登録無しを確認しておく
        SSTraceTarget old_one = null;
        foreach(var check_anim in traceList){
            // Matching needs both the sprite and the name, so one sprite can have several traced
            // parts under different names.
            if( (check_anim.sprite == anim) && (check_anim.name == name) ){
                old_one = check_anim;
                break;
            }
        }

        // 登録済みなら上書きしたい
        if(old_one != null){
            this.traceList.Remove(old_one);
        }
        // アニメ情報の生成
        SSTraceTarget item = new SSTraceTarget();
        item.sprite      = anim;
        item.updateTarget = target;
        // With no match, partRes stays null and the item is thrown away below; item.name is still
        // set from the argument, not from the part.
        int new_id = GetSSPartsID( anim, name, out item.partRes );
        item.name   = name;
        // A null sprite or an unknown name gives -1; an existing entry of that name has already
        // been removed above.
        if(new_id == -1){
            return false;
        }

        // リストに追加
        traceList.Add(item);

        return true;
    }
    
    //--------------------------------------------------
    /// <summary>
    /// 追跡を止める
    /// </summary>
    //--------------------------------------------------
    public bool RemoveSSAnim( SsSprite anim ){
        SSTraceTarget item = null;
        bool ret = false;
        // Removes only the first entry for this sprite; further entries for the same sprite stay
        // in the list.
        foreach(var target in traceList){
            if( target.sprite == anim ){
                item = target;
                break;
            }
        }

        if( item != null ){
            traceList.Remove(item);
            ret = true;
        }

        return ret;
    }

    //--------------------------------------------------
    /// <summary>
    /// 全て追跡を止める
    /// </summary>
    //--------------------------------------------------
    public bool RemoveAllSSAnim(){
        // Returns false when nothing was traced, so the result says whether anything was cleared.
        if(traceList.Count > 0){
            traceList.Clear();
            return true;
        }
        return false;
    }
    #endregion

    #region プライベートメソッド
    //--------------------------------------------------
    /// <summary>
    /// アニメからリストに登録されているID番号を返す
    /// </summary>
    //--------------------------------------------------
    private int GetSSPartsID( SsSprite anim, string name, out SsPartRes partRes ){
        // -1 is the not-found value that AddSSAnimEx checks for.
        int ID = -1;
        partRes = null;
        if( anim == null ){
            return ID;
        }

        for( int i = 0 ; i < anim.PartResList.Length ; i++ ){
            SsPartRes check_parts = anim.PartResList[i];
            // The first part whose name compares equal wins, and its index is returned; for
            // example, a match at position 3 gives 3.
            if( check_parts.Name.CompareTo(name) == 0 ){
                partRes = check_parts;
                ID = i;
                break;
            }
        }

		return ID;
    }
    #endregion
}
