/*
 * Lays out a prefab-based message box whose height follows its body text. Awake caches the
 * window's named child parts and the starting Y of the body text and inner background. Every
 * public setter routes to SetMessageBoxString, SetMessageBoxTitle or SetMessageBoxButton, and each
 * of these ends with SetPos. SetPos clamps the text height and resizes and repositions everything
 * from that height plus textPosOffset, which the title setter derives. Buttons are spawned from a
 * prefab and named button1 to N; a tap is matched by that name to the callback at the same index
 * of buttonState. Static factories build the window, optionally with a text scroller and scroll
 * bar wired in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 茨城UIのメッセージボックスクラス
/// </summary>
public class MirabexCommonMessageBox : MonoBehaviour {

    /// <summary>
    /// ボタンの状態を格納する構造体
    /// </summary>
    public struct MirabexMessageButtonState
    {
        /// <summary>
        /// Shown as given, or used as a key for Toolbox.SystemText.Get when the fromID variant of
        /// the button setter is called.
        /// </summary>
        public string buttonText;
        /// <summary>
        /// Called by OnTapButton with the tapped button's GameObject and this message box.
        /// </summary>
        public System.Action<GameObject, MirabexCommonMessageBox> buttonTap;
    }

    //パディングサイズ
    const int textHeightMin = 130;
    /// <summary>
    /// SetPos clamps the body label height to textHeightMin..textHeightMax, so the window grows by
    /// 0 to 120 pixels over its minimum.
    /// </summary>
    const int textHeightMax = 250;
    /// <summary>
    /// Outer window height when the text is at its minimum height and a title is shown.
    /// </summary>
    const int windowBaseMin = 340;
    /// <summary>
    /// Inner text background height at the minimum text height.
    /// </summary>
    const int windowInMin = 152;
    /// <summary>
    /// Gap kept above the text when the title is hidden; see the offset worked out in
    /// SetMessageBoxTitle.
    /// </summary>
    const int windowInMargin = 15;

    //ボタン余白の設定
    const int btnMargin = 30;

    //メッセージボックス本体のサイズ
    int windowWidth;
    /// <summary>
    /// Starts at windowBaseMin in Awake and is updated by SetPos.
    /// </summary>
    int windowHeight;

    /// <summary>
    /// Zero when a title is shown, negative when it is empty; SetPos subtracts it from the stored Y
    /// positions and adds it to the outer height, so a negative value moves the content up and
    /// shortens the window.
    /// </summary>
    int textPosOffset;
    /// <summary>
    /// Baselines captured in Awake. SetPos always offsets from these rather than from the current
    /// positions, so repeated layouts do not drift.
    /// </summary>
    int textPosY;
    int windowInPosY;

    //メッセージボックスのサイズを外部参照するためのアクセサ
    public int Width{get{return windowWidth;}}
    /// <summary>
    /// Valid after the first SetPos; before that, Width is 0 and Height is windowBaseMin.
    /// </summary>
    public int Height{get{return windowHeight;}}

    //メッセージボックス本体を配置するためのコンテナ
    GarbezaUIParts windowSpriteIn;
    GarbezaUIParts windowSpriteOut;
    GarbezaUIParts windowTitle;
    GarbezaUIParts windowText;
    /// <summary>
    /// Buttons spawned by SetMessageBoxButton, in the same order as buttonState.
    /// </summary>
    List<GarbezaUIParts> windowButtons;

    /// <summary>
    /// The array passed to SetMessageBoxButton; OnTapButton indexes it with a button's position in
    /// windowButtons.
    /// </summary>
    MirabexMessageButtonState[] buttonState;

    /// <summary>
    /// Parent for spawned buttons and the place where SetPos looks for a ScrollBar child.
    /// </summary>
    GameObject goTransformRoot;

    //中身を配置するための基点となるゲームオブジェクトへの参照
    public GameObject TransformRoot { get { return goTransformRoot; } }

    /// <summary>
    /// Child parts are found by name anywhere below this object. The baselines must be read here,
    /// before any setter moves the parts.
    /// </summary>
    void Awake()
    {
        Transform t;

        //メッセージボックス本体各所にアクセスするためのポインタを取得
        t = GarbezaUIUtility.FindChildRecursively(transform,"windowIn");
        if (null != t)
        {
            windowSpriteIn = t.GetComponent<GarbezaUIParts>();
        }

        t = GarbezaUIUtility.FindChildRecursively(transform,"windowOut");
        if (null != t)
        {
            windowSpriteOut = t.GetComponent<GarbezaUIParts>();
        }

        t = GarbezaUIUtility.FindChildRecursively(transform, "text");
        if (null != t)
        {
            windowText = t.GetComponent<GarbezaUIParts>();
        }

        t = GarbezaUIUtility.FindChildRecursively(transform, "titleText");
        if (null != t)
        {
            windowTitle = t.GetComponent<GarbezaUIParts>();
        }
        
        t = GarbezaUIUtility.FindChildRecursively(transform, "WindowTransformRoot");
        if (null != t)
        {
            goTransformRoot = t.gameObject;
        }

        windowButtons = new List<GarbezaUIParts>();

        windowWidth = 0;
        // A windowWidth of 0 means not yet measured; SetMessageBoxButton then falls back to the
        // outer sprite's width.
        windowHeight = windowBaseMin;

        buttonState = null;


        textPosOffset = 0;
        // The prefab's layout positions, which SetPos offsets from.
        textPosY = (int)windowText.transform.localPosition.y;
        windowInPosY = (int)windowSpriteIn.transform.localPosition.y;
    }
    

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// メッセージボックスが見た目のサイズが変更されたときに中身を再配置する
    /// </summary>
    void SetPos()
    {
        //ボックスの本文のテキストのサイズを取得する
        int width = windowText.Label.Label.width;
        // The label's current size drives the whole layout.
        int height = windowText.Label.Label.height;

        // Clamp, for example: a label 300 tall becomes 250 and one 80 tall becomes 130.
        if(textHeightMax < height)
        {
            height = textHeightMax;
        }
        else if(height < textHeightMin)
        {
            height = textHeightMin;
        }

        // The clamped height is written back so the label matches the background sized below.
        windowText.Label.Label.SetDimensions(width, height);

        // Extra height over the minimum, for example 250 - 130 = 120.
        int textDiff = height - textHeightMin;

        //本文の背景画像のサイズを調整する
        width = windowSpriteIn.Sprite.width;
        // The inner background keeps its width; its height becomes 152 + textDiff.
        windowSpriteIn.Sprite.SetDimensions(width, windowInMin + textDiff);

        width = windowSpriteOut.Sprite.width;
        // Example: textDiff 50 with no title and a title label 40 tall gives offset -40 + 15 =
        // -25, so the height is 340 + 50 - 25 = 365.
        windowSpriteOut.Sprite.SetDimensions(width, windowBaseMin + textDiff + textPosOffset);
        
        //メッセージボックス本体のサイズを更新
        //メッセージボックス外部から参照できるようにする
        windowWidth = width;
        // The stored width is the outer sprite's width, so the button layout below spans the whole
        // window.
        windowHeight = windowBaseMin + textDiff + textPosOffset;

        //本文の背景の位置の調整
        Vector3 windowInPos = windowSpriteIn.transform.localPosition;
        // Moved from the baseline, not the current position; a negative offset raises the part.
        windowInPos.y = windowInPosY - textPosOffset;
        windowSpriteIn.transform.localPosition = windowInPos;

        Vector3 textPos = windowText.transform.localPosition;
        textPos.y = textPosY - textPosOffset;
        windowText.transform.localPosition = textPos;

        // Buttons share the outer width with btnMargin gaps between them and at both edges. For
        // width 600 and 2 buttons, btnWidth is (600 - 90) / 2 = 255; the first centre is -300 + 30
        // + 127 = -143 and the next is -143 + 285 = 142, relative to the window centre.
        if(0 < windowButtons.Count)
        {
            //ボタンの配置をここで行う
            int btnWidth = (windowWidth - btnMargin * (windowButtons.Count + 1)) / windowButtons.Count;
            int btnHeight = 58;

            //ボタンの基準の配置座標
            int iPosX = -(windowWidth / 2) + btnMargin + (btnWidth / 2);
            // All buttons share one row, placed below the inner background by its height, half a
            // button height and half a margin.
            int iPosY = (int)windowSpriteIn.transform.localPosition.y - windowSpriteIn.Sprite.height - (btnHeight / 2) - (btnMargin/2);

            foreach(GarbezaUIParts button in windowButtons)
            {
                //水平位置を調整
                button.transform.localPosition = new Vector3(iPosX,iPosY,0.0f);

                //現在のボタンの位置を更新
                iPosX += btnWidth + btnMargin;
            }
        }

        //スクロールバーの位置とサイズを更新
        Transform goScrollBar = goTransformRoot.transform.FindChild("ScrollBar");
        if(null != goScrollBar)
        {
            Transform goBaseBar = goScrollBar.FindChild("Base");
            if(null != goBaseBar)
            {
                UISprite baseSprite = goBaseBar.GetComponent<UISprite>();
                if(null != baseSprite)
                {
                    Vector3 scrollVec = windowSpriteIn.transform.localPosition;
                    // The bar is placed at the inner background's right edge less half its own
                    // width, lowered by half the background's height, and drawn 10 units nearer in
                    // z.
                    scrollVec.x = scrollVec.x + (windowSpriteIn.Sprite.width / 2) - (baseSprite.width / 2);
                    scrollVec.y = scrollVec.y - (windowSpriteIn.Sprite.height/2);
                    scrollVec.z = scrollVec.z - 10;
                    // The base height is also matched to the background, because that sprite
                    // otherwise stays one size whatever the text length.
                    goScrollBar.localPosition = scrollVec;

                    //なぜかscrollBarじゃなくて、ScrollBar.Baseのスプライトの背景が
                    //文章の長さと関係なく一定の大きさなので合わせる
                    baseSprite.height = windowSpriteIn.Sprite.height;
                }
            }
        }
    }

    /// <summary>
    /// メッセージボックスのタイトルの設定
    /// </summary>
    void SetMessageBoxTitle(string title, bool fromID)
    {
        // Without a title part or label nothing changes, not even the layout.
        if(null != windowTitle)
        {
            if(null != windowTitle.Label)
            {
                // In ID mode the string is stored as the label's SystemID and UpdateParam
                // refreshes the shown text.
                if(!fromID)
                {
                    windowTitle.Label.Label.text = title;
                }
                else
                {
                    windowTitle.Label.SystemID = title;
                    windowTitle.Label.UpdateParam(false);
                }

                //タイトルの文字が無いつまりは空文字列ならばタイトルを表示しない
                textPosOffset = (0 < title.Length) ? 0 : -windowTitle.Label.Label.height + windowInMargin;

                // The offset was computed from the string passed in, even in ID mode, so an empty
                // ID also hides the title. With a title label 40 tall, an empty title gives -40 +
                // 15 = -25.
                SetPos();
            }
        }
    }

    /// <summary>
    /// The same fromID split as the title setter; SetPos then resizes the window to the new text's
    /// clamped height.
    /// </summary>
    void SetMessageBoxString(string msg, bool fromID)
    {
        if(null != windowText)
        {
            if(null != windowText.Label)
            {
                if(!fromID)
                {
                    //メッセージボックスのテキストの設定
                    windowText.Label.Label.text = msg;
                }
                else
                {
                    windowText.Label.SystemID = msg;
                    windowText.Label.UpdateParam(false);
                }

                SetPos();
            }
        }
    }


    /// <summary>
    /// Each call replaces the whole button set. With null or empty buttons, or a missing prefab or
    /// root, the old buttons are still removed, but buttonState keeps its last array and no layout
    /// runs.
    /// </summary>
    void SetMessageBoxButton(MirabexMessageButtonState[] buttons, bool fromID)
    {
        // Buttons created by an earlier call are destroyed and the tracking list is cleared, so
        // the new buttons can be named from "button1" again.
        foreach (GarbezaUIParts oldBtn in windowButtons)
        {
            Object.Destroy(oldBtn.gameObject);
        }
        windowButtons.Clear();

        // The prefab is loaded again on each call.
        GameObject goBtn = Resources.Load("UI/PartsPrefabs/CommonButtonParts") as GameObject;

        Transform t = GarbezaUIUtility.FindChildRecursively(transform, "WindowTransformRoot");
        if(null != buttons && 0 < buttons.Length && null != goBtn && null != t)
        {
            // Stored only when new buttons will be built, so its indices line up with
            // windowButtons.
            buttonState = buttons;

            //ボタンのサイズを生成
            //コンテナの横幅内に収まるように生成したボタンの数に依存してサイズを決定する
            if (0 == windowWidth)
            {
                // Covers a first call made before SetPos has measured the window.
                windowWidth = windowSpriteOut.Sprite.width;
            }
            
            // Same formula as in SetPos; here it only sizes each button's label.
            int btnWidth = (windowWidth - (btnMargin * (buttons.Length + 1))) / buttons.Length;
            int btnHeight = 58;

            // Starts at 1 for the button1, button2, ... names.
            int btnCnt = 1;

            //コンテナ内にボタンを生成していく
            foreach (MirabexMessageButtonState btnState in buttons)
            {
                //生成
                GameObject goCommonBtn = GarbezaUIUtility.AddChild(t.gameObject, goBtn);
                // OnTapButton finds the tapped button by this name, so names must stay unique
                // within the window.
                goCommonBtn.name = "button" + btnCnt;
                
                GarbezaUIParts btnParts = goCommonBtn.GetComponent<GarbezaUIParts>();
                // Every button shares one handler, which tells them apart by name.
                btnParts.Button.OnTapDelegate = OnTapButton;
                // The first button to start its animation disables all buttons; ButtonReset is the
                // public way to re-enable them.
                btnParts.Button.AnimStartFunc = (GameObject go) => {
                    ButtonDisable(true);
                };
                // Added without a position; SetPos places it.
                windowButtons.Add(btnParts);

                //リストに追加しただけなため
                //配置はSetPos()で行う                    
                
                //ボタン文字の配置
                UILabel lbl = goCommonBtn.GetComponentInChildren<UILabel>();
                // The label gets the computed share of the width and the fixed height of 58.
                lbl.SetDimensions(btnWidth, btnHeight);

                //文字列指定モードかそうでないかで処理分け
                if (!fromID)
                {
                    lbl.text = btnState.buttonText;
                }
                else
                {
                    // In ID mode buttonText is a key for the system text table.
                    lbl.text = Toolbox.SystemText.Get(btnState.buttonText);
                }
                
                //ボタンカウント
                btnCnt++;
            }

            // Runs once, after every button exists, so btnWidth and positions use the final count.
            SetPos();
        }
    }

    /// <summary>
    /// Order matters: the title step sets textPosOffset before the buttons' final SetPos, which
    /// lays the buttons out against the final height.
    /// </summary>
    public void SetMessageBoxState(string msg, string title, MirabexMessageButtonState[] buttons)
    {
        SetMessageBoxString(msg, false);
        SetMessageBoxTitle(title, false);
        SetMessageBoxButton(buttons, false);
    }

    /// <summary>
    /// IDで指定する
    /// </summary>
    public void SetMessageBoxStateFromID(string msg, string title, MirabexMessageButtonState[] buttons)
    {
        // Same order as SetMessageBoxState, with each string treated as an ID.
        SetMessageBoxString(msg, true);
        SetMessageBoxTitle(title, true);
        SetMessageBoxButton(buttons, true);
    }

    /// <summary>
    /// テキストから
    /// </summary>
    public void SetMessageBoxStringFromText(string msg, string title)
    {        
        SetMessageBoxString(msg, false);
        SetMessageBoxTitle(title, false);
    }

    /// <summary>
    /// Updates text and title but leaves the existing buttons and their callbacks.
    /// </summary>
    public void SetMessageBoxStringFromID(string msg, string title)
    {
        SetMessageBoxString(msg, true);
        SetMessageBoxTitle(title, true);
    }
    
    /// <summary>
    /// Body text only; the layout is recomputed from the new text height.
    /// </summary>
    public void SetMessageBoxMessageFromText(string msg)
    {
        SetMessageBoxString(msg, false);
    }

    /// <summary>
    /// Body text by ID only.
    /// </summary>
    public void SetMessageBoxMessageFromID(string msg)
    {
        SetMessageBoxString(msg, true);
    }

    /// <summary>
    /// Title only; an empty string hides it and shifts the content up.
    /// </summary>
    public void SetMessageBoxTitleFromText(string title)
    {
        SetMessageBoxTitle(title, false);
    }

    /// <summary>
    /// Title by ID only.
    /// </summary>
    public void SetMessageBoxTitleFromID(string title)
    {
        SetMessageBoxTitle(title, true);
    }

    /// <summary>
    /// Replaces the buttons; text and title stay.
    /// </summary>
    public void SetMessageBoxButtonFromText(MirabexMessageButtonState[] buttons)
    {
        SetMessageBoxButton(buttons, false);
    }

    /// <summary>
    /// Replaces the buttons, with labels looked up by ID.
    /// </summary>
    public void SetMessageBoxButtonFromID(MirabexMessageButtonState[] buttons)
    {
        SetMessageBoxButton(buttons, true);
    }

    /// <summary>
    /// Returns null when the title part or its label is missing.
    /// </summary>
    public UILabel GetMessageBoxTitleUILabel()
    {
        UILabel ret = null;

        if(null != windowTitle)
        {
            if(null != windowTitle.Label)
            {
                ret = windowTitle.Label.Label;
            }
        }

        return ret;
    }

    /// <summary>
    /// ボタンのダブルタップ対策として無効化する
    /// </summary>
    void ButtonDisable(bool flag)
    {
        // Parts without a Button component are skipped.
        foreach(GarbezaUIParts item in windowButtons)
        {
            if(null == item.Button)
            {
                continue;
            }

            item.Button.Disable = flag;
        }
    }

    /// <summary>
    /// ボタンをリセットする
    /// </summary>
    public void ButtonReset()
    {
        // Undoes the disable applied when a button's animation starts.
        ButtonDisable(false);
    }

    void OnTapButton(GameObject goBtn)
    {
        // cnt is the position in windowButtons, which matches the index into buttonState. For
        // example, a tap on button2 matches windowButtons[1] and runs buttonState[1].buttonTap.
        int cnt = 0;

        foreach(GarbezaUIParts item in windowButtons)
        {
            //名前が一致するか
            if(goBtn.name.CompareTo(item.name) == 0)
            {
                //登録されているイベントを実行する
                buttonState[cnt].buttonTap(goBtn, this);
                // Stops after the first name match.
                break;
            }

            cnt++;
        }
    }

    /// <summary>
    /// コルーチンを呼ぶ
    /// </summary>
    public void SetCoroutineCallback(float sec, GameObject obj, System.Action callback = null)
    {
        // The coroutine runs on this component, so it stops if the message box is destroyed before
        // the wait ends.
        StartCoroutine(WaitForGameObjectDelete(sec, obj, callback));
    }

    /// <summary>
    /// 指定した秒数待ってから指定したゲームオブジェクトを抹消する
    /// </summary>
    public IEnumerator WaitForGameObjectDelete(float sec, GameObject obj, System.Action callback = null)
    {
        // Scaled game time; sec 0 still waits until the next frame.
        yield return new WaitForSeconds(sec);

        // コールバックがあるか
        if (null != callback)
        {
            // The callback runs before the object is destroyed, so it can still use it.
            callback();
        }

        Object.DestroyObject(obj);
    }
    
    /// <summary>
    /// メッセージボックスの生成
    /// </summary>
    public static MirabexCommonMessageBox CreateCommonMessageBox(string name, GameObject parent)
    {
        // Returns null when the prefab cannot be loaded; otherwise the component on the new
        // instance's root.
        MirabexCommonMessageBox res = null;

        GameObject goWindowPrefab = Resources.Load("UI/PartsPrefabs/CommonWindow") as GameObject;

        if(null == goWindowPrefab)
        {
            return null;
        }

        GameObject goWindow = GarbezaUIUtility.AddChild(parent, goWindowPrefab);
        // The caller's name lets the instance be found later in the hierarchy.
        goWindow.name = name;

        res = goWindow.GetComponent<MirabexCommonMessageBox>();
        
        return res;
    }

    /// <summary>
    /// スクロールバー付きメッセージボックスの生成
    /// </summary>
    public static MirabexCommonMessageBox CreateCommonMessageBoxWithScroller(string name, GameObject parent)
    {
        // Each missing prefab, component or child ends the build with a null result.
        MirabexCommonMessageBox res = null;

        GameObject goWindowPrefab = Resources.Load("UI/PartsPrefabs/CommonWindow") as GameObject;
        if (null == goWindowPrefab)
        {
            return null;
        }

        GameObject goScrollerPrefab = Resources.Load("UI/PartsPrefabs/TextScroller") as GameObject;
        if (null == goScrollerPrefab)
        {
            return null;
        }

        GameObject goScrollBarPrefab = Resources.Load("UI/PartsPrefabs/MessageScrollBar") as GameObject;
        if (null == goScrollBarPrefab)
        {
            return null;
        }

        GameObject goWindow = GarbezaUIUtility.AddChild(parent, goWindowPrefab);
        goWindow.name = name;

        res = goWindow.GetComponent<MirabexCommonMessageBox>();

        GameObject goScroller = GarbezaUIUtility.AddChild(goWindow, goScrollerPrefab);
        goScroller.name = "TextScroller";
        // Placed at -20 in z, in front of the window.
        goScroller.transform.localPosition = new Vector3(0.0f, 0.0f,-20.0f);
        TextScroller scroller = goScroller.GetComponent<TextScroller>();
        if (null == scroller)
        {
            return null;
        }

        Transform goWindowScaler = goWindow.transform.FindChild("WindowScaler");
        if(null == goWindowScaler)
        {
            return null;
        }

        Transform goWindowTransformRoot = goWindowScaler.FindChild("WindowTransformRoot");
        if (null == goWindowTransformRoot)
        {
            return null;
        }

        // The scroller gets a new MirabexUIPartsRootManager on the window's
        // WindowScaler/WindowTransformRoot.
        scroller.standardPartsRoot = goWindowTransformRoot.gameObject.AddComponent<MirabexUIPartsRootManager>();

        GameObject goScrollBar = GarbezaUIUtility.AddChild(goWindowTransformRoot.gameObject, goScrollBarPrefab);
        // SetPos looks up this exact name to position and size the bar.
        goScrollBar.name = "ScrollBar";
        scroller.scrollBar = goScrollBar;

        Transform goScrollBarBase = goScrollBar.transform.FindChild("Base");
        if(null == goScrollBarBase)
        {
            return null;
        }

        UISprite scrollSprite = goScrollBarBase.GetComponent<UISprite>();
        if (null == scrollSprite)
        {
            return null;
        }

        // A centred pivot matches SetPos, which positions the base by half its width and its
        // centre.
        scrollSprite.pivot = UISprite.Pivot.Center;

        Transform goStdSprite = goWindowTransformRoot.FindChild("windowIn");
        if(null == goStdSprite)
        {
            return null;
        }

        // The scroller is given the inner background as its reference.
        scroller.standardSprite = goStdSprite.GetComponent<UISprite>();

        Transform goStdText = goWindowTransformRoot.FindChild("text");
        if (null == goStdText)
        {
            return null;
        }

        scroller.standardText = goStdText.GetComponent<GarbezaUIText>();
        // The message box's own text part is scaled to zero so it is not drawn; the scroller is
        // handed it as standardText.
        goStdText.localScale = Vector3.zero;
        
        return res;
    }

    /// <summary>
    /// Changes only the button sprites' width; the labels and positions are not updated.
    /// </summary>
    public void SetButtonWidth(int width)
    {
        foreach (GarbezaUIParts btnParts in windowButtons)
        {
            btnParts.Sprite.width = width;
        }
    }
}
