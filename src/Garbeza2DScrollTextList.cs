/*
 * Plays a scripted scroll in which text entries from a JSON asset in an asset bundle rise up the
 * screen, one every timeMargin seconds, with pictures shown and hidden between them. Update moves
 * through three phases. First it waits for the text bundle, then it parses the JSON and requests
 * every picture bundle the entries name. Once the loader reports done, it calls SetNextScrollText
 * on a timer and shows the skip button. ScrollTextFinish notifies ScrollEnd and releases the
 * bundles, either when the End entry's text has scrolled past the top or after a skip fade.
 */
#define CPLUSPLUS
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class Garbeza2DScrollTextList : MonoBehaviour
{
    public string textName = "PrologueText";
    public int scrolltime = 10;
    public float timeMargin = 1.5f;
    public System.Action ScrollEnd = null;

    GarbezaAssetBundleLoader bundleMngr = null;
    bool play;
    bool init;
    int currentID;
    int startY;
    int endY;
    float startTime;

    enum eScrollTextAction
    {
        Text = 0,
        PicIn = 1,
        PicOut = 2,
        End = 3
    }

    struct tScrollTextData
    {
        public string text;
        public eScrollTextAction act;
        public Vector3 pos;
    }
    /// <summary>
    /// Both collections are static, so all instances share them; Start and LoadScrollTextData clear
    /// them on each run.
    /// </summary>
    static Dictionary<int, tScrollTextData> textListData = null;
    static List<string> strPicLists = null;

    GameObject goPict = null;
    public int posX = 0;

    bool skip = false;

    GameObject skipButtonRoot = null;
    GarbezaUICommonButton skipButton = null;

    // 初期化
    void Start()
    {
        // 初期化
        currentID = 0;
        // realtimeSinceStartup is unscaled real time, so the pacing ignores Time.timeScale.
        startTime = Time.realtimeSinceStartup;
        // Texts travel from the bottom edge to the top edge of the base resolution; a height of
        // 640 gives -320 to 320.
        startY = -(int)GarbezaUIResolution.baseSize.y / 2;
        endY = (int)GarbezaUIResolution.baseSize.y / 2;
        play = false;
        init = false;

        // データ用領域の確保
        if (strPicLists == null) {
            strPicLists = new List<string>();
        }
        strPicLists.Clear();

        // テキストデータの読み込み
        bundleMngr = GarbezaAssetBundleLoader.GetBundleLoader();
        if (bundleMngr != null) {
            string[] data = { textName };
            bundleMngr.LoadBundleFromList(data, null);
        }

        GameObject pref = Resources.Load("Story/StorySkipButton") as GameObject;
        GameObject panel = Toolbox.UIManager.GetPanel("GUI");
        if (pref != null && panel != null) {
            skipButtonRoot = GarbezaUIUtility.AddChild(panel, pref);
            skipButton = skipButtonRoot.GetComponentInChildren<GarbezaUICommonButton>();
            if (skipButton != null) {
                skipButton.OnTapDelegate = new Action<GameObject>(TapSkipButton);
                skipButton.gameObject.SetActive(false);
            }
        }
    }

    // 更新
    void Update()
    {
        // スクロールテキストの再生
        if (play) {
            float current = Time.realtimeSinceStartup;
            // Each Text or End entry takes one timeMargin slot, while picture entries are handled
            // within the same call.
            if (current - startTime > timeMargin) {
                SetNextScrollText();
                startTime = Time.realtimeSinceStartup;
            }
        } else if (init) {
            if (bundleMngr != null) {
                // startTime is reset on every frame while the picture bundles load, so the first
                // text appears timeMargin seconds after loading ends.
                play = bundleMngr.isDone;
                startTime = Time.realtimeSinceStartup;
            } else {
                // どう立ち回ってもエラーな場合は空読みで進行させる
                play = true;
            }

            if (skipButton != null) {
                skipButton.gameObject.SetActive(true);
            }
        }
        // データの読み込み
        else if (bundleMngr.isDone) {
            LoadScrollTextData(textName);
            
            // 必要バンドルを読み込んでいく
            string[] data = strPicLists.ToArray();
            bundleMngr.LoadBundleFromList(data, null);

            init = true;
        }
    }

    void SetNextScrollText() {
        if (currentID >= textListData.Count) {
            return;
        }

        // すでにスキップされていた場合は起こさない
        if( skip ) {
            return;
        }

        // 次のテキストを取得
        tScrollTextData data;
        bool res = textListData.TryGetValue(currentID, out data);
        if (!res) {
            // 終了イベントを送る
            ScrollTextFinish();
        }
        currentID++;

        // 画像表示
        if (data.act == eScrollTextAction.PicIn) {
            if (goPict != null) {
                UnityEngine.Object.Destroy(goPict);
            }

            if (bundleMngr != null) {
                AssetBundleHandle handle = bundleMngr.GetBundleHandle(data.text);
                // The entry's text serves both as the bundle name and as the texture asset name.
                Texture2D text = handle.AssetBundle.Load(data.text) as Texture2D;
                if (text != null) {
                    goPict = Garbeza2DScrollTextParts.CreateScrollPicture(this.gameObject, text, data.pos);
                }
            }
            SetNextScrollText();
        }
        // 画像消去
        else if (data.act == eScrollTextAction.PicOut) {
            if (goPict != null) {
                Garbeza2DCutsceneCharaTracer tracer = goPict.GetComponent<Garbeza2DCutsceneCharaTracer>();
                if (tracer != null) {
                    tracer.SetFadeTracer(() => {
                        GarbezaUIUtility.SafeDestroy(goPict);
                        goPict = null;
                    }, SsAnimePlayDirection.Reverse);
                }
                else {
                    GarbezaUIUtility.SafeDestroy(goPict);
                    goPict = null;
                }
            }
            SetNextScrollText();
        }
        // スクロールテキスト終了
        else if (data.act == eScrollTextAction.End) {
            // 表示物作成
            Garbeza2DScrollTextParts obj = Garbeza2DScrollTextParts.CreateScrollParts(
                this.gameObject, data.text, startY, endY, posX, scrolltime);
            // Only the End entry's text part reports back, so the sequence finishes when that text
            // has passed the top.
            obj.scrollFinished = new Action(ScrollTextFinish);
        }
        // スクロールテキスト表示
        else {
            // 表示物作成
            Garbeza2DScrollTextParts.CreateScrollParts(this.gameObject, data.text, startY, endY, posX, scrolltime);
        }
    }

	/// <summary>
	/// Reached from the End text's scroll completion or from the skip path. It removes the skip
	/// button, notifies ScrollEnd, then releases the text bundle and every collected picture
	/// bundle.
	/// </summary>
	void ScrollTextFinish() {
        // スキップボタンの除去
        if( skipButtonRoot != null ) {
            GarbezaUIUtility.SafeDestroy(skipButtonRoot);
        }

        // 終了イベントを送る
        if (ScrollEnd != null) {
            ScrollEnd();
        }

        // 開放
        if (bundleMngr != null) {
            string[] data = { textName };
            bundleMngr.RemoveBundleFromList(data);
            bundleMngr.RemoveBundleFromList(strPicLists.ToArray());
        }
    }

    // 読み込んだテキストデータの解析
    void LoadScrollTextData(string strText) {
        if (textListData == null) {
            textListData = new Dictionary<int, tScrollTextData>();
        }
        textListData.Clear();
        
        // テキストデータ像の構築
        AssetBundleHandle handle = bundleMngr.GetBundleHandle(strText);
        // The JSON asset is named after the bundle with JSon appended. Its root object holds one
        // table keyed by the TextAsset's own name.
        TextAsset text = handle.AssetBundle.Load(strText + "JSon") as TextAsset;

        // テキストファイルの解析
        IDictionary table = (IDictionary)JsonFx.Json.JsonReader.Deserialize(text.text);
        IDictionary tbl = (IDictionary)table[text.name];

        int no = 0;
        tScrollTextData data = new tScrollTextData();
        // Entries get ids 0, 1, 2… in the order tbl.Keys enumerates them, and SetNextScrollText
        // plays them in that id order. data is a struct, so each Add stores a copy even though the
        // variable is reused.
        foreach( string k in tbl.Keys) {
            IDictionary S = (IDictionary)tbl[k]; // 対象文字列のキーから項目を取る
            data.text = (string)S["Text"];
            switch ((string)S["Action"]) {
                case "画像表示": data.act = eScrollTextAction.PicIn; 
                    // Each picture name is collected once however many entries show it; these are
                    // the bundles Update requests next.
                    if (strPicLists.Contains(data.text) == false) { 
                        strPicLists.Add(data.text); 
                    }
                    break;
                case "画像消去": data.act = eScrollTextAction.PicOut; break;
                case "End": data.act = eScrollTextAction.End; break;
                default: data.act = eScrollTextAction.Text; break;
            }
            string strX = (string)S["X"];
            string strY = (string)S["Y"];
            // An empty X or Y means 0; any other text must parse as an integer, or int.Parse
            // throws.
            int x = strX.Length > 0 ? int.Parse(strX) : 0; 
            int y = strY.Length > 0 ? int.Parse(strY) : 0;
            data.pos = new Vector3(x, y, 0);
            textListData.Add(no++, data);
        }
    }

    void TapSkipButton(GameObject skipButtonObj)
    {
        // Set first so the timer stops spawning entries while the fade-out runs.
        skip = true;

        // テキストのフェードアウト
        Garbeza2DScrollTextParts[] textParts = GetComponentsInChildren<Garbeza2DScrollTextParts>();
        foreach( Garbeza2DScrollTextParts textPart in textParts) {
            textPart.SetFadeOut(0.5f);
        }
        // The last text part's fade completion ends the sequence; with no text on screen it ends
        // at once.
        if( textParts.Length > 0 ) {
            textParts[textParts.Length-1].fadeFinish = () => {
                ScrollTextFinish();
            };
        }
        else {
            ScrollTextFinish();
        }

        // 画像のフェードアウト
        Garbeza2DCutsceneCharaTracer[] tracers = GetComponentsInChildren<Garbeza2DCutsceneCharaTracer>();
        foreach (Garbeza2DCutsceneCharaTracer tracer in tracers) {
            // Pictures fade out with no callback and are not destroyed here.
            tracer.SetFadeTracer(null, SsAnimePlayDirection.Reverse);
        }

        // スキップボタンは即切る
        if (skipButton != null) {
            // The skip button gets its own tracer so it fades out too; ScrollTextFinish later
            // destroys its root.
            Garbeza2DCutsceneCharaTracer tracer = skipButton.gameObject.AddComponent<Garbeza2DCutsceneCharaTracer>();
            if (tracer != null) {
                tracer.SetFadeTracer(null, SsAnimePlayDirection.Reverse);
            }
        }
    }
}
