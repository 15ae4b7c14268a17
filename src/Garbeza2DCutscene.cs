/*
 * Plays scripted 2D dialogue cutscenes. SetupCutscene loads one story asset bundle and parses
 * three JSON assets into the event, text and speaker-name tables; on the next frame Update sets
 * init and runs the init callback. PlayEvent loads a bundle for each character the event uses,
 * then NextState walks the rows keyed "eventID_0", "eventID_1", and so on. For each row,
 * SetNextStateObject sets up the character texture, fade, slide, scrolling message and an optional
 * reflected action. A row advances on a tap while Idle, on finishFlag for Finish rows, or stops
 * the event on an End row; the `current` state, finishFlag and the two screen slots are shared by
 * all of these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Start fetches this component from the same GameObject to register CustomActionFinish, and
/// SetNextStateObject looks up action methods by name on its type.
/// </summary>
[RequireComponent(typeof(MirabexCutsceneAction))]
public class Garbeza2DCutscene : MonoBehaviour {

    /// <summary>
    /// Placeholder that ReplacePlayerName swaps for the user's name, in both message text and
    /// speaker names.
    /// </summary>
    private const string playerTag = "%PLAYER%";

    /// <summary>
    /// NextState sets Init, and SetNextStateObject sets Exec once the row is staged. For rows that
    /// are not Finish rows, Update turns Exec into Idle on the next frame. OnTapCutsceneCollider
    /// ignores taps in every phase except Idle.
    /// </summary>
    public enum ePlayState
    {
        Init,
        Exec,
        Idle
    }

    public enum eFadeType
    {
        None,
        FadeIn,
        FadeOut
    }

    public enum eCharaPosition
    {
        Top,
        Bottom,
        Custom
    }

    public enum eCharaDirection
    {
        None,
        LeftIn,
        LeftOut,
        RightIn,
        RightOut,
        Custom
    }

    /// <summary>
    /// Tap waits for a tap once the row is Idle. Finish waits in Update for finishFlag. End stops
    /// the whole event as soon as that row is reached.
    /// </summary>
    public enum eStateTrigger
    {
        Tap,
        Finish,
        End,
        Wait
    }

    public struct tStoryEvent
    {
        public string storyId;//この行番号
        public eStateTrigger stateTrigger;//イベント発生条件（3種類）
        public string charaID;
        public string textID;
        public eCharaPosition charaPos;//キャラクター表示位置（上、下、カスタム）
        public eCharaDirection charaDirection;//キャラクター方向（なしあり、イン、アウト）
        public eFadeType fadeType;
        public string action;//追加したいアクション名

        /// <summary>
        /// These defaults are also what ImportData keeps when a JSON field holds an unmatched
        /// string. For example, an unknown StateTrigger leaves End, an unknown Position leaves Top,
        /// and an unknown Direction leaves None.
        /// </summary>
        public void Reset()
        {
            storyId = string.Empty;
            stateTrigger = eStateTrigger.End;
            charaID = string.Empty;
            textID = string.Empty;
            charaPos = eCharaPosition.Top;
            charaDirection = eCharaDirection.None;
            fadeType = eFadeType.None;
            action = string.Empty;
        }
    }

    public struct tStoryText
    {
        public string chara;//キャラ名
        public string text;//出したいメッセージ

        public void Reset()
        {
            chara = string.Empty;
            text = string.Empty;
        }
    }

    /// <summary>
    /// The active row key is always playTarget + "_" + currentStateID, for example "A_2" when
    /// playing event "A" at index 2.
    /// </summary>
    public struct tCurrentEventState
    {
        public string playTarget;
        public int currentStateID;
        public ePlayState playState;
        public tStoryEvent currentEvent;

        public void Reset()
        {
            playTarget = string.Empty;
            currentStateID = 0;
            playState = ePlayState.Init;
            currentEvent.Reset();
        }
    }

    /// <summary>
    /// イベント再生時、キャラクター表示アトラス毎に必要なパラメータをまとめるための構造体
    /// </summary>
    private class tCutSceneCharaset
    {
        /// <summary>
        /// There is one instance per screen slot, upper and lower. InitCharaset fills it from scene
        /// objects, and each slot gets its own Material copy, so the two slots can hold different
        /// character textures at the same time.
        /// </summary>
        public GameObject goMsg;//キャラクターの喋る画面
        public GarbezaUIText label;//喋るセリフ入るテキスト部分
        public GameObject goChara;//キャラクター表示の画面部分
        public UIAtlas atlas;//キャラ用アトラス
        public Material material;//キャラ用マテリアル
        public Texture2D texture;//キャラクターのテクスチャーたち
        /// <summary>
        /// SetCharacter compares this with the row's charaID and reloads the texture only when they
        /// differ.
        /// </summary>
        public string strPrevTexture;//前のテクスチャー
        public GarbezaUIText charaName;//喋るキャラクターの名前
        public Garbeza2DCutsceneCharaTracer charaTracer;//キャラマネージャクラス
        public Garbeza2DCutsceneCharaTracer msgTracer;//喋るキャラマネージャクラス

        public tCutSceneCharaset()
        {
            Reset();
        }
        public void Reset()
        {
            goMsg = null;
            label = null;
            goChara = null;
            atlas = null;
            material = null;
            texture = null;
            strPrevTexture = string.Empty;
            charaName = null;
            charaTracer = null;
            msgTracer = null;
        }
    }

    /// <summary>
    /// Keyed "storyId_n", where n counts rows within one story id in JSON order. ImportData clears
    /// and rebuilds this table.
    /// </summary>
    public Dictionary<string, tStoryEvent> StoryEventData;
    /// <summary>
    /// Story ids in the order ImportData first meets them, one entry each time the id changes
    /// between consecutive rows.
    /// </summary>
    public List<string> EventList;
    /// <summary>
    /// Keyed by the JSON entry key; event rows refer to it through textID.
    /// </summary>
    public Dictionary<string, tStoryText> StoryTextData;
    /// <summary>
    /// Maps the text table's chara value to the display name shown in the name label.
    /// </summary>
    public Dictionary<string, string> StoryCharaName;

    public bool IsEventPlay
    {
        get { return bEventPlay; }
    }

    /// <summary>
    /// Set only by Update after startFlag, which happens once all three tables have loaded
    /// non-empty; PlayEvent returns early while this is false.
    /// </summary>
    private bool init = false;
    private bool startFlag = false;
    public Action CutsceneInit;
    public Action<string> OutputLog;//Debug用
    public Action PlayFinished;//カットシーン再生終了コールバック

    private MirabexCutsceneAction actionFunc;//アクションクラスへの参照
    private bool bEventPlay = false;//イベント再生中のフラグ
    private tCurrentEventState current;
    /// <summary>
    /// Raised by MsgTraceFinish, by CustomActionFinish, or by CharaSlideFinish when the row has no
    /// text. Update advances a Finish row only once this is true, and NextState clears it for every
    /// new row.
    /// </summary>
    private bool finishFlag;
    /// <summary>
    /// A full-screen trigger collider that is active only while an event plays, so taps reach
    /// OnTapCutsceneCollider.
    /// </summary>
    private GameObject goCutsceneTap;//カットシーンの為だけのタップ判定
    private GameObject goCutRoot;

    /// <summary>
    /// The distinct character bundle names that PlayEvent loads; StopEvent passes the same list
    /// back to the loader for removal.
    /// </summary>
    private List<string> strCharaList;//ロードしてきたアトラステクスチャ一体何人？リスト

    private GarbezaAssetBundleLoader bundleMngr;
    private string strStoryName;

    private tCutSceneCharaset charaUpper;
    private tCutSceneCharaset charaLower;


    /// <summary>
    /// Custom rows have no message window, so null is returned for them.
    /// </summary>
    public GameObject GetMessageObject( eCharaPosition pos )
    {
        if( pos == eCharaPosition.Custom ) return null;

        return ( pos == eCharaPosition.Top ) ? charaUpper.goMsg : charaLower.goMsg;
    }

    void Awake()
    {
        StoryEventData = new Dictionary<string, tStoryEvent>();
        StoryEventData.Clear();
        StoryTextData = new Dictionary<string, tStoryText>();
        StoryTextData.Clear();
        StoryCharaName = new Dictionary<string, string>();
        StoryCharaName.Clear();
        EventList = new List<string>();
        EventList.Clear();
        startFlag = false;
        init = false;
        PlayFinished = null;
		OutputLog = null;
        // Both bundle lookups and bundle loading go through this loader. If it is null,
        // SetupCutscene and PlayEvent do nothing.
        bundleMngr = GarbezaAssetBundleLoader.GetBundleLoader();
        strCharaList = new List<string>();
        strStoryName = string.Empty;
    }

    /// <summary>
    /// Sets up the objects every cutscene shares. The tap collider and CutSceneRoot are looked up
    /// by name first and built only when missing, so several instances reuse one of each.
    /// </summary>
    void Start () {
	    bEventPlay = false;
        current.Reset();
        finishFlag = false;

        charaUpper = new tCutSceneCharaset();
        charaLower = new tCutSceneCharaset();

        GameObject goTopGui = GameObject.Find("PanelTopGUI");

        goCutsceneTap = GameObject.Find("CutsceneTap");
        if( goCutsceneTap == null )
        {
            // The collider is parented to PanelTopGUI with z -1, so it sits in front of that
            // panel's children.
            goCutsceneTap = GarbezaUIUtility.AddChild(goTopGui, null);
            goCutsceneTap.transform.localPosition = new Vector3(0f,0f,-1f);
            goCutsceneTap.name = "CutsceneTap";
            BoxCollider bc = goCutsceneTap.AddComponent<BoxCollider>();
            // 2048 by 2048 units is meant to cover the whole screen; as a trigger it only catches
            // clicks and does not block physics.
            bc.size = new Vector3(2048f,2048f, 1f);
            bc.isTrigger = true;
            UIEventTrigger trigger = goCutsceneTap.AddComponent<UIEventTrigger>();
            trigger.onClick.Add(new EventDelegate(OnTapCutsceneCollider));
        }
        // It stays hidden until PlayEvent's bundle callback activates it.
        goCutsceneTap.SetActive(false);


        GameObject goFrontGui = GameObject.Find("PanelFrontGUI");

        goCutRoot = GameObject.Find("CutSceneRoot");
        if (goCutRoot == null)
        {
            // The root prefab is loaded from Resources and instantiated under PanelFrontGUI.
            GameObject goRoot = (GameObject)(Resources.Load("Prefabs/CutSceneRoot"));
            goCutRoot = GarbezaUIUtility.AddChild(goFrontGui, goRoot);
            goCutRoot.name = "CutSceneRoot";
        }

        // These calls must run after charaUpper and charaLower are created above. The tap handler
        // and NextState later use the labels found here.
        InitCharaset(ref charaUpper, eCharaPosition.Top);
        InitCharaset(ref charaLower, eCharaPosition.Bottom);

        actionFunc = this.gameObject.GetComponent<MirabexCutsceneAction>();//カットシーンアクションクラス初期化
        if (actionFunc != null)
        {
            actionFunc.SetFinishCallback(CustomActionFinish);
        }
    }

    /// <summary>
    /// カットシーンマネージャクラスの初期化
    /// </summary>
    /// <param name="charaset"></param>
    /// <param name="pos"></param>
    void InitCharaset(ref tCutSceneCharaset charaset, eCharaPosition pos)
    {
        // The slot suffix selects the scene objects, for example "MessageUpper",
        // "MessageUpperLabel", "NameUpper" and "CharaUpper".
        string strName = ( pos == eCharaPosition.Top ) ? "Upper" : "Lower";
        GameObject goAtlas = Resources.Load("CutSceneChara/CutSceneCharaAtlas") as GameObject;
        Material mt = Resources.Load("CutSceneChara/CutSceneMaterial") as Material;

        charaset.goMsg = GameObject.Find("Message" + strName);
        if( charaset.goMsg != null )
        {
            GameObject obj = GarbezaUIUtility.FindChild(charaset.goMsg, "Message" + strName + "Label");
            charaset.label = obj.GetComponent<GarbezaUIText>();

            obj = GarbezaUIUtility.FindChild(charaset.goMsg, "Name" + strName);
            charaset.charaName = obj.GetComponent<GarbezaUIText>();

            // The message window gets its own tracer, which SetMsgFadeTracer and SetCharaSlide use
            // to fade it in and out.
            charaset.msgTracer = charaset.goMsg.AddComponent<Garbeza2DCutsceneCharaTracer>();

            charaset.goMsg.SetActive(false);
        }

        charaset.goChara = GameObject.Find("Chara" + strName);
        if (charaset.goChara != null)
        {
            charaset.goChara.SetActive(false);

            UISprite charaSprite = charaset.goChara.GetComponent<UISprite>();


            // A fresh atlas instance per slot, given a private copy of the shared material. This
            // way, setting mainTexture in SetCharacter changes only this slot's sprite. OnDestroy
            // destroys the copy.
            GameObject obj = GarbezaUIUtility.AddChild(this.gameObject, goAtlas);
            charaset.atlas = obj.GetComponent<UIAtlas>();
            charaset.material = new Material(mt);
            charaset.atlas.spriteMaterial = charaset.material;
            charaSprite.atlas = charaset.atlas;

            charaset.charaTracer = charaset.goChara.AddComponent<Garbeza2DCutsceneCharaTracer>();
        }
    }

    /// <summary>
    /// Runs once per frame. It first completes setup that SetupCutscene requested from the bundle
    /// callback, then drives row advancement.
    /// </summary>
    void Update () {

        if( startFlag )
        {
            init = true;
            startFlag = false;
            if( CutsceneInit != null )
            {
                CutsceneInit();
                // The callback is cleared after one call, so each SetupCutscene's initFunc runs at
                // most once.
                CutsceneInit = null;
            }
        }

        if (OutputLog != null)
        {
            // Example output while playing: "ID = A_2 , state = Exec"; when no event is playing,
            // the ID part is empty.
            OutputLog(String.Format("ID = {0} , state = {1}", ((bEventPlay ? current.playTarget + "_" + current.currentStateID : string.Empty)) , current.playState ));
        }

        if( IsEventPlay )
        {
            if( current.playState == ePlayState.Exec )
            {
                // Finish rows stay in Exec until finishFlag, then advance without a tap. All other
                // rows drop to Idle here, which is what allows a tap to be accepted.
                if (current.currentEvent.stateTrigger == eStateTrigger.Finish )
                {
                    if( finishFlag )
                    {
                        NextState();
                    }
                }
                else
                {
                    current.playState = ePlayState.Idle;
                }
            }
        }
    }

    void OnDestroy()
    {
        if( goCutsceneTap != null )
        {
            GarbezaUIUtility.SafeDestroy(goCutsceneTap);
        }

        if( goCutRoot != null)
        {
            GarbezaUIUtility.SafeDestroy(goCutRoot);
        }

        // The material copies made in InitCharaset are destroyed here.
        if (charaUpper.material != null)
            Destroy(charaUpper.material);

        if (charaLower.material != null)
            Destroy(charaLower.material);
    }

    /// <summary>
    /// Reads "&lt;storyName&gt;JSon" from the story bundle. The JSON's top-level key must equal the
    /// asset name, and each entry under it becomes one event row. If the bundle or asset is
    /// missing, the table stays empty, which later keeps SetupCutscene from setting startFlag.
    /// </summary>
    void ImportData(string storyName)
    {
        StoryEventData.Clear();

        TextAsset txtData = null;

        AssetBundleHandle storyHandle = bundleMngr.GetBundleHandle(storyName);
        if ( storyHandle != null && storyHandle.AssetBundle != null )
        {
            txtData = storyHandle.AssetBundle.Load(storyName + "JSon") as TextAsset;
        }
        if ( txtData == null )
        {
            return;
        }

        System.Collections.IDictionary idata = (System.Collections.IDictionary)JsonFx.Json.JsonReader.Deserialize(txtData.text);
        System.Collections.IDictionary dict = (System.Collections.IDictionary)idata[txtData.name];
        int cnt = 0;
        // "-1" only serves to make the first row count as a new story id.
        string prevStoryID = "-1";

        foreach (string key in dict.Keys)
        {
            System.Collections.IDictionary oneData = (System.Collections.IDictionary)dict[key];
                       
            string id = (string)oneData["StoryID"];
            tStoryEvent obj;
            obj = new tStoryEvent();
            obj.Reset();
            obj.storyId = id;
            obj.charaID = (string)oneData["CharaID"];
            obj.textID = (string)oneData["TextID"];
            switch ((string)oneData["StateTrigger"])
            {
                case "Tap":    obj.stateTrigger = eStateTrigger.Tap; break;
                case "Finish": obj.stateTrigger = eStateTrigger.Finish; break;
                case "End":    obj.stateTrigger = eStateTrigger.End; break;
            }
            switch ( (string)oneData["Position"] )
            {
                case "上段": obj.charaPos = eCharaPosition.Top; break;
                case "下段": obj.charaPos = eCharaPosition.Bottom; break;
                case "カスタム": obj.charaPos = eCharaPosition.Custom; break;
            }

            switch ( (string)oneData["Direction"] )
            {
                case "なし": obj.charaDirection = eCharaDirection.None; break;
                case "左イン": obj.charaDirection = eCharaDirection.LeftIn; break;
                case "左アウト": obj.charaDirection = eCharaDirection.LeftOut; break;
                case "右イン": obj.charaDirection = eCharaDirection.RightIn; break;
                case "右アウト": obj.charaDirection = eCharaDirection.RightOut; break;
                case "カスタム": obj.charaDirection = eCharaDirection.Custom; break;
            }
            switch ( (string)oneData["Fade"] )
            {
                case "フェードイン": obj.fadeType = eFadeType.FadeIn; break;
                case "フェードアウト": obj.fadeType = eFadeType.FadeOut; break;
                default: obj.fadeType = eFadeType.None; break;
            }
            obj.action = (string)oneData["Action"];

            // Rows of one story id must be consecutive. For StoryID values A, A, B the keys are
            // A_0, A_1 and B_0. If A appeared again later, its count would restart at 0, and
            // Dictionary.Add would throw on the duplicate key.
            if (obj.storyId != prevStoryID)
            {
                prevStoryID = obj.storyId;
                cnt = 0;
                EventList.Add(string.Format("{0}",prevStoryID) );
            }

            StoryEventData.Add(obj.storyId + "_" + cnt, obj);
            cnt++;
        }
    }

    /// <summary>
    /// Reads "&lt;storyName&gt;TextJSon" and keeps each entry under its own JSON key, with CharaID
    /// as the speaker key and TextID as the message string itself.
    /// </summary>
    void ImportTextData( string storyName )
    {
        StoryTextData.Clear();

        TextAsset txtData = null;
        AssetBundleHandle storyHandle = bundleMngr.GetBundleHandle(storyName);
        if (storyHandle != null && storyHandle.AssetBundle != null)
        {
            txtData = storyHandle.AssetBundle.Load(storyName + "TextJSon") as TextAsset;
        }
        if (txtData == null)
        {
            return;
        }

        System.Collections.IDictionary idata = (System.Collections.IDictionary)JsonFx.Json.JsonReader.Deserialize(txtData.text);
        System.Collections.IDictionary dict = (System.Collections.IDictionary)idata[txtData.name];

        foreach (string key in dict.Keys)
        {
            System.Collections.IDictionary oneData = (System.Collections.IDictionary)dict[key];

            tStoryText obj;
            obj = new tStoryText();
            obj.Reset();
            obj.chara = (string)oneData["CharaID"];
            obj.text = (string)oneData["TextID"];

            StoryTextData.Add( key , obj);
        }
    }

    /// <summary>
    /// The asset is loaded from the current story's bundle (strStoryName), not from a bundle named
    /// after storyChara; only the asset name "&lt;storyChara&gt;TextJson" comes from the argument.
    /// </summary>
    void ImportCharaName(string storyChara)
    {
        StoryCharaName.Clear();

        TextAsset txtData = null;
        AssetBundleHandle storyHandle = bundleMngr.GetBundleHandle(strStoryName);
        if (storyHandle != null && storyHandle.AssetBundle != null)
        {
            txtData = storyHandle.AssetBundle.Load(storyChara + "TextJson") as TextAsset;
        }
        if (txtData == null)
        {
            return;
        }

        System.Collections.IDictionary idata = (System.Collections.IDictionary) JsonFx.Json.JsonReader.Deserialize(txtData.text);
        System.Collections.IDictionary dict = (System.Collections.IDictionary)idata[txtData.name];

        foreach (string key in dict.Keys)
        {
            System.Collections.IDictionary oneData = (System.Collections.IDictionary)dict[key];
            string name = (string) oneData["CharaName"];

            StoryCharaName.Add(key, name);
        }
    }

    public void DumpData()
    {
        foreach (KeyValuePair<string, tStoryEvent> kvp in StoryEventData)
        {
        }
    }

    /// <param name="eventID"></param>
    public void DumpData( string eventID )
    {
        foreach( KeyValuePair<string, tStoryEvent> kvp in StoryEventData )
        {
            if( !kvp.Key.StartsWith(eventID + "_") )
            {
                continue;
            }
        }
    }

    /// <summary>
    /// カットシーンの初期化
    /// </summary>
    /// <param name="strName"></param>
    /// <param name="initFunc"></param>
    public void SetupCutscene(string strName, Action initFunc = null)
    {
        // Clearing init first makes PlayEvent refuse to start until the new bundle has loaded and
        // Update has run.
        init = false;

        if ( IsEventPlay )
        {
            StopEvent();
        }

        //シナリオ名を保存
        strStoryName = strName;

        if (bundleMngr != null)
        {
            List<string> lst = new List<string>();

            lst.Add(strName);

            // Parsing runs only in the loader's completion callback; the final argument is the
            // file extension the loader uses for the bundle.
            bundleMngr.LoadBundleFromList(
                lst.ToArray(),
                () =>
                {
                    ImportData(strName);
                    ImportTextData(strName);
                    ImportCharaName("StoryCharacter");

                    // If any of the three tables is empty, startFlag is never raised and init
                    // stays false, so nothing can be played.
                    if (StoryEventData.Count > 0 && StoryTextData.Count > 0 && StoryCharaName.Count > 0)
                    {
                        //初期設定終了！
                        startFlag = true;

                        // A null initFunc leaves any previously assigned CutsceneInit in place.
                        if( initFunc != null )
                            CutsceneInit = initFunc;
                        
                    }
                },
                ".bytes"
                );
        }
    }

    /// <summary>
    /// カットシーン起動
    /// </summary>
    /// <param name="eventID"></param>
    public void PlayEvent( string eventID )
    {
        // PlayEvent is ignored before setup completes, while another event plays, or when the
        // event has no row 0.
        if( !init )
            return;

        if (IsEventPlay)
            return;

        if (!StoryEventData.ContainsKey(eventID + "_0"))
            return;

        if (bundleMngr != null)
        {
            strCharaList.Clear();
            // Collects each distinct non-empty charaID from the event's rows. For example, rows
            // with charaIDs X, "", X, Y give the list [X, Y], and these bundle names are loaded
            // before playback.
            foreach (KeyValuePair<string, tStoryEvent> kvp in StoryEventData)
            {
                if (!kvp.Key.StartsWith(eventID + "_"))
                {
                    continue;
                }

                if (kvp.Value.charaID == string.Empty) continue;
                   
                if( !strCharaList.Contains( kvp.Value.charaID ) ) strCharaList.Add(kvp.Value.charaID);
            }

            bundleMngr.LoadBundleFromList(
                strCharaList.ToArray(),
                () =>
                {
                    //カットシーン初期設定終了
                    bEventPlay = true;
                    // bEventPlay must be true before NextState, because SetNextStateObject returns
                    // immediately while no event is playing.
                    goCutsceneTap.SetActive(true);

                    NextState(eventID);
                },
                ".bytes"
                );
        }
    }

    /// <summary>
    /// カットシーン終了処理
    /// </summary>
    public void StopEvent()
    {
        // Resets the row state, hides both slots, rewinds their character fades, fires
        // PlayFinished once, and then removes the character bundles.
        current.Reset();
        bEventPlay = false;
        goCutsceneTap.SetActive(false);

        if (charaUpper.goMsg != null)
        {  
            charaUpper.goMsg.SetActive(false);
        }

        if (charaLower.goMsg != null)
        {  
            charaLower.goMsg.SetActive(false);
        }

        if (charaUpper.goChara != null)
        {
            charaUpper.goChara.SetActive(false);            
        }

        if (charaLower.goChara != null)
        {        
            charaLower.goChara.SetActive(false);
        }

        if (charaUpper.charaTracer != null)
        {
            charaUpper.charaTracer.ResetFadeTrace();        
        }

        if (charaLower.charaTracer != null)
        {           
            charaLower.charaTracer.ResetFadeTrace();
        }

        if (PlayFinished != null)
        {            
            PlayFinished();
            // PlayFinished is cleared after the call, so each registered callback fires once.
            PlayFinished = null;
        }

        if (bundleMngr != null)
        {
            bundleMngr.RemoveBundleFromList(strCharaList.ToArray());
        }
    }

    void OnTapCutsceneCollider()
    {
        if (IsEventPlay)
        {
            // Taps are ignored while a row is being staged or waiting on Finish; only Idle accepts
            // them.
            if( current.playState != ePlayState.Idle )
            {
                //演出中はタップ判定は無効(1秒ルールを無視するのでダメ)
                return;
            }

            bool skipAnim = false;
            // The first tap while either label is still scrolling only completes the text. A later
            // tap is needed to advance.
            if (charaUpper.label.IsScrollPlay())
            {
                charaUpper.label.StopScroll();
                skipAnim = true;
            }
            if (charaLower.label.IsScrollPlay())
            {
                charaLower.label.StopScroll();
                skipAnim = true;
            }
            if (skipAnim)
            {
                //文字が流れている途中は文字の表示を優先する
                return;
            }

            // Only Tap rows advance on a tap. Finish rows advance from Update, and End rows have
            // already stopped the event.
            if (current.currentEvent.stateTrigger == eStateTrigger.Tap)
            {
                NextState();
            }
            else
            {
                //何もしない
            }
        }
        else
        {
            //何もしない
        }
    }

    /// <summary>
    /// 次のIDステートに進める
    /// </summary>
    /// <param name="eventID">指定IDにジャンプしたい場合はここに</param>
    private void NextState( string eventID="")
    {
        // With an id, playback jumps to that event's row 0. With no id, it moves to the next index
        // of the current event.
        if (eventID.Length > 0)
        {
            //指定したイベントIDに変更する
            current.currentEvent = StoryEventData[eventID+"_0"];
            current.playTarget = eventID;
            current.currentStateID = 0;
        }
        else
        {
            current.currentStateID++;
        }

        string eventStateID = current.playTarget + "_" + current.currentStateID;

        // When the next key is missing, the method returns without staging anything and leaves
        // playState and bEventPlay as they were. Playback is expected to end through an End row
        // instead.
        if (!StoryEventData.ContainsKey(eventStateID))
        {
            //終了
            return;
        }

        current.currentEvent = StoryEventData[eventStateID];
        current.playState = ePlayState.Init;

        // Hiding both continue arrows here means SetMessageText and the label itself control when
        // an arrow shows for the new row.
        charaUpper.label.ArrowHide();
        charaLower.label.ArrowHide();

        // Must be cleared before SetNextStateObject, because that method can raise the flag again
        // synchronously through CharaSlideFinish.
        finishFlag = false;
        SetNextStateObject();
    }

    /// <summary>
    /// 新規進行IDに対してオブジェクトを初期設定
    /// </summary>
    private void SetNextStateObject()
    {
        if (!IsEventPlay)
        {
            return;
        }

        //以下の場合は終了する
        if (current.currentEvent.stateTrigger == eStateTrigger.End)
        {
            // An End row is not displayed; reaching it stops the event at once.
            StopEvent();
            return;
        }

        //キャラクターセット
        if (current.currentEvent.charaID.Length > 0)
        {
            // Rows that do not name a direction get a default entrance: LeftIn for the top slot
            // and RightIn for the bottom. Custom rows get neither a character nor a default.
            if (current.currentEvent.charaPos == eCharaPosition.Top)//上段セット
            {
                SetCharacter( ref charaUpper );

                if( current.currentEvent.charaDirection == eCharaDirection.None)
                {
                    current.currentEvent.charaDirection = eCharaDirection.LeftIn;
                }
            }
            else if (current.currentEvent.charaPos == eCharaPosition.Bottom) // 下段セット
            {
                SetCharacter( ref charaLower );
                if (current.currentEvent.charaDirection == eCharaDirection.None)
                {
                    current.currentEvent.charaDirection = eCharaDirection.RightIn;
                }
            }
            
        }

        // The fade is set up before the slide, and the slide may synchronously show the message or
        // raise finishFlag through CharaSlideFinish.
        SetCharaFade();
        SetCharaSlide();

        //アクションセット
        if (current.currentEvent.action.Length > 0)
        {
            Type classType = typeof( MirabexCutsceneAction );
            // GetMethod looks up a public method by the row's action name. Invoke is called with
            // no instance, so the method must be static, and it must take the action name and the
            // eCharaPosition as its arguments.
            MethodInfo mi = classType.GetMethod(current.currentEvent.action);
            object[] param = new object[]{
                current.currentEvent.action,current.currentEvent.charaPos
            };
            if (mi != null)
            {
                if ( current.currentEvent.stateTrigger == eStateTrigger.Finish )
                {
                    // This reset comes after SetCharaSlide, so any flag raised there by
                    // CharaSlideFinish is discarded. A Finish row with an action therefore waits
                    // for the action's own finish callback through CustomActionFinish.
                    finishFlag = false;
                }
                mi.Invoke(null, param);
            }
        }

        // Update will move this row to Idle next frame unless it is a Finish row.
        current.playState = ePlayState.Exec;
    }

    void CustomActionFinish( string actionName )
    {
        finishFlag = true;
    }

    /// <summary>
    /// Runs when the message window's fade-in completes, or directly when a row has no text; either
    /// way, Update can now advance a Finish row.
    /// </summary>
    void MsgTraceFinish()
    {
        finishFlag = true;
    }

    /// <summary>
    /// Character fades never take part in advancing a row.
    /// </summary>
    void CharaTraceFinish()
    {
        //キャラのトレース終了時はなにもしない
    }

    /// <summary>
    /// Called by the slide tracer when the slide ends, or directly by SetCharaSlide when there is
    /// no slide. The message therefore always appears after the character is in place.
    /// </summary>
    void CharaSlideFinish()
    {
        if (current.currentEvent.textID.Length> 0)
        {
            SetMessageText();
        }
        else
        {
            MsgTraceFinish();
        }
    }

    /// <summary>
    /// キャラのセットアップ
    /// </summary>
    /// <param name="charaset"></param>
    void SetCharacter(ref tCutSceneCharaset charaset )
    {
        //テクスチャセット
        if (string.Compare(charaset.strPrevTexture, current.currentEvent.charaID) != 0)
        {
            // The old texture is unloaded before the new one is fetched from the bundle whose name
            // equals the charaID; the asset inside has that same name.
            if (charaset.texture != null)
            {
                Resources.UnloadAsset(charaset.texture);
            }
            if (bundleMngr != null)
            {
                AssetBundleHandle charaHandle = bundleMngr.GetBundleHandle(current.currentEvent.charaID);
                if (charaHandle != null)
                {
                    AssetBundle charaBundle = charaHandle.AssetBundle;
                    charaset.texture = charaBundle.Load(current.currentEvent.charaID) as Texture2D;
                }
            }

            if (charaset.texture != null && charaset.material != null)
            {
                charaset.material.mainTexture = charaset.texture;
            }
            // This is recorded even when no texture was found, so the same charaID is not looked
            // up again on later rows.
            charaset.strPrevTexture = current.currentEvent.charaID;
        }


        if (charaset.goChara != null)
        {
            // キャラ表示をONにして立ち位置を初期位置にしておく。
            charaset.goChara.SetActive(true);

            if (charaset.charaTracer != null)
            {
                // Each row resets the character to its default position and default fade for the
                // row's slot, and then the slide and fade tracers animate from there.
                charaset.goChara.transform.localPosition = charaset.charaTracer.GetDefaultPos(current.currentEvent.charaPos);
                charaset.charaTracer.SetDefaultFade();
            }
        }
    }

    /// <summary>
    /// 指定したIDのメッセージを返す
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    string GetStoryText( string id )
    {
        // An unknown id gives an empty string rather than throwing.
        string ret = string.Empty;
        if( !StoryTextData.ContainsKey(id) )
            return ret;

        ret = ReplacePlayerName(StoryTextData[id].text);

        return ret;
    }

    /// <summary>
    /// 指定された文字列にプレイヤー名の置き換えを行い返す
    /// </summary>
    /// <param name="strTarget">置換対象の文字列</param>
    /// <returns></returns>
    private string ReplacePlayerName(string strTarget)
    {
        // A null input becomes an empty string, so callers can pass a failed TryGetValue result
        // straight in.
        if (strTarget == null)
        {
            return string.Empty;
        }
        if ( strTarget.Length == 0 )
        {
            return strTarget;
        }

        return strTarget.Replace(playerTag, Mirabex.Data.UserStatus.UserName);
    }

    /// <summary>
    /// メッセージをセットアップ
    /// </summary>
    void SetMessageText()
    {
        if( current.currentEvent.textID.Length == 0 )
            return;
        
        if( !StoryTextData.ContainsKey(current.currentEvent.textID) )
            return;

        // The window's visibility is read before it is activated, so the fade-in, and through it
        // finishFlag, runs only when the window was hidden. A window that is already visible gets
        // its text updated with no fade.
        bool isMsgDisp = false;
        string strName = string.Empty;

        if (current.currentEvent.charaPos == eCharaPosition.Top)
        {
            if (charaUpper.goMsg == null || charaUpper.label == null)
                return;

            isMsgDisp = charaUpper.goMsg.gameObject.activeSelf;
            charaUpper.goMsg.SetActive( true );

            charaUpper.label.useScrollDisp = true;
            charaUpper.label.useArrow = true;

            // Scrolling is switched on here, and OnTapCutsceneCollider checks it to decide whether
            // a tap only completes the text.
            charaUpper.label.PlayScroll();

            charaUpper.label.Text = GetStoryText(current.currentEvent.textID);
            if (charaUpper.charaName != null)
            {
                // The speaker key comes from the text row, not the event row. If it is missing
                // from StoryCharaName, strName becomes null and the name label is set to an empty
                // string.
                StoryCharaName.TryGetValue(StoryTextData[current.currentEvent.textID].chara, out strName);
                charaUpper.charaName.Text = ReplacePlayerName(strName);
                charaUpper.charaName.UpdateParam(true);
            }

            if (!isMsgDisp)
            {
                SetMsgFadeTracer(ref charaUpper);
            }
        }
        else if (current.currentEvent.charaPos == eCharaPosition.Bottom)
        {
            if (charaLower.goMsg == null || charaLower.label == null)
                return;

            isMsgDisp = charaLower.goMsg.gameObject.activeSelf;
            charaLower.goMsg.gameObject.SetActive( true );

            charaLower.label.useScrollDisp = true;
            charaLower.label.useArrow = true;

            charaLower.label.PlayScroll();

            charaLower.label.Text = GetStoryText(current.currentEvent.textID);
            if (charaLower.charaName != null)
            {
                StoryCharaName.TryGetValue(StoryTextData[current.currentEvent.textID].chara, out strName);
                charaLower.charaName.Text = ReplacePlayerName(strName);
                charaLower.charaName.UpdateParam(true);
            }

            if (!isMsgDisp)
            {
                SetMsgFadeTracer(ref charaLower);
            }
        }
    }

    /// <summary>
    /// The fade callback is MsgTraceFinish, so a Finish row advances once the window has faded in.
    /// </summary>
    void SetMsgFadeTracer(ref tCutSceneCharaset charaset)
    {
        charaset.msgTracer.SetFadeTracer(MsgTraceFinish, SsAnimePlayDirection.Forward);
    }

    /// <summary>
    /// キャラクターのフェードのセットアップ
    /// </summary>
    void SetCharaFade()
    {
        // FadeIn plays the tracer forward and FadeOut plays it in reverse. Custom rows get no fade
        // because neither slot branch below matches.
        SsAnimePlayDirection dir = SsAnimePlayDirection.Forward;

        if( current.currentEvent.fadeType == eFadeType.None )
        {
            //フェードしない場合は終了
            return;
        }
        else if( current.currentEvent.fadeType == eFadeType.FadeIn )
        {
            dir = SsAnimePlayDirection.Forward;
        }
        else if( current.currentEvent.fadeType == eFadeType.FadeOut )
        {
            dir = SsAnimePlayDirection.Reverse;
        }

        if (current.currentEvent.charaPos == eCharaPosition.Top)
        {
            charaUpper.charaTracer.SetFadeTracer( CharaTraceFinish, dir );
        }
        else if (current.currentEvent.charaPos == eCharaPosition.Bottom)
        {
            charaLower.charaTracer.SetFadeTracer( CharaTraceFinish, dir );
        }
    }

    /// <summary>
    /// キャラスライドのセットアップ
    /// </summary>
    void SetCharaSlide()
    {
        // Direction None reaches here only for rows with no charaID or with a Custom position,
        // because SetNextStateObject replaces None for top and bottom character rows.
        eCharaDirection dir = current.currentEvent.charaDirection;

        // With no slide, the message (or finishFlag) is handled right away, within the same
        // SetNextStateObject call.
        if( dir == eCharaDirection.None )
        {
            //そのままイベントを終了する
            CharaSlideFinish();
            return;
        }
        else if (current.currentEvent.charaPos == eCharaPosition.Top)
        {
            // When the slide completes, the tracer calls CharaSlideFinish, which shows the text. A
            // Custom row that has a direction matches neither branch, so it shows no message from
            // here.
            charaUpper.charaTracer.SetSlideTracer(CharaSlideFinish, dir, current.currentEvent.charaPos);

            if (dir == eCharaDirection.LeftOut
                || dir == eCharaDirection.RightOut)
            {
                // On an exit slide, the slot's message window is faded out at the same time with
                // no callback, so this fade does not raise finishFlag.
                charaUpper.msgTracer.SetFadeTracer(null, SsAnimePlayDirection.Reverse);
            }
        }
        else if (current.currentEvent.charaPos == eCharaPosition.Bottom)
        {
            charaLower.charaTracer.SetSlideTracer(CharaSlideFinish, dir, current.currentEvent.charaPos);

            if (dir == eCharaDirection.LeftOut
                || dir == eCharaDirection.RightOut)
            {
                charaLower.msgTracer.SetFadeTracer(null, SsAnimePlayDirection.Reverse);
            }
        }
    }
}
