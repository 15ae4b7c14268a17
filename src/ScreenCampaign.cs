/*
 * Shows a single text field for a serial code, sends the code through NetworkManager, and reports
 * the result in a message box. FuncInitialize builds the input window and a tap blocker and wires
 * the title bar and the OK button. It also creates the input field, whose callbacks store the
 * typed text in inputText. TappedOkButton raises the blocker and either starts the SerialCode
 * request or shows the failure box at once. EndCampaignCode then sets isTapped, turns the back
 * button into a cancel button and opens the success or failure box. Closing any box clears
 * isTapped, hides the blocker and restores the back button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenCampaign : ScreenControllerBase
{
    public enum AttachedPrefabName
    {
        HomeBg,                 // ホーム背景.

        HomeTitle,              // タイトル.
    }

    public enum PrefabName
    {
        InputCommonWindow,      // 入力表示.

        TapBlocker,             // 操作防止.
    }
    
    private const string SCREEN_NAME = "ScreenCampaign_screen";

    /// <summary> コード入力メッセージボックスの生成先 </summary>
    private MirabexCommonMessageBox messageBox;
    
    /// <summary>
    /// Looked up in SetInputTextLabel; each of these part fields stays null when its part is
    /// missing, and every use checks for that.
    /// </summary>
    private GarbezaUIParts inputTextTitle;
    
    private GarbezaUIParts inputTextMyId;
    
    /// <summary>
    /// The label the input field is created on; after a success its text is cleared along with
    /// inputText.
    /// </summary>
    private GarbezaUIParts inputTextLabel;
    
    /// <summary>
    /// Latest typed text, updated by the input callbacks and rewritten by Hyphenation when OK is
    /// tapped.
    /// </summary>
    private string inputText = string.Empty;
    
    /// <summary>
    /// True from the arrival of a server reply until its box is closed or cancelled; while true, OK
    /// taps are ignored.
    /// </summary>
    private bool isTapped;
    
    /// <summary>
    /// Input component made by ShowInputBox; DestroyUIPrefabInstance destroys it separately from
    /// the parts roots.
    /// </summary>
    private GarbezaUIInput inputObj;
    
    /// <summary>
    /// Holds the created InputCommonWindow and TapBlocker, plus the scene-attached parts under
    /// their config keys. Add throws on a repeated key, so teardown replaces the map.
    /// </summary>
    Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    Dictionary<ScreenCampaign.PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<ScreenCampaign.PrefabName, Dictionary<string, float>>();
    
    /// <summary>
	/// Prefabの初期化設定をセットする.
	/// </summary>
    public void SetPrefabInitParams()
    {
        // The window needs no parameters; the blocker gets depth 1.
        this.PartsRootInitInfo.Add(ScreenCampaign.PrefabName.InputCommonWindow, new Dictionary<string, float> { });
        
        this.PartsRootInitInfo.Add(ScreenCampaign.PrefabName.TapBlocker, new Dictionary<string, float> { {"depth", 1f}});
    }
    
    /// <summary>
    /// 更新処理を記述する
    /// </summary>
    public override bool FuncInitialize()
    {
        // スライドを操作不可に
        Toolbox.ScreenSlideManager.IsSlide = false;

        // Clearing this state before building the UI keeps references from an earlier run of the
        // screen out of the new one.
        this.inputText = string.Empty;
        
        this.isTapped = false;
        
        this.inputTextTitle = null;
        
        this.inputTextMyId = null;
        
        this.inputTextLabel = null;
        
        this.messageBox = null;
        
        CreateUIPrefabInstance();
        
        SetScreenAttachedPrefabsPartsRoot();
        
        SetGlobalMenuDelegate();
        SetGlobalSlideMessage();
        // Must precede ShowInputBox, which builds the input field on the inputTextLabel found
        // here.
        SetInputTextLabel();
        SetInputTextLabelVisible();
        SetTopMenuBackButton();
        SetTopMenuButtonText();
        SetTopMenuSwitchButtonVisible();
        
        ShowInputBox();
        
        // Wires the OK button last, once the input field that fills inputText exists.
        SetCampaignCode();

        return true;
    }
    
    /// <summary>
    /// Prefabの読み込みとインスタンス生成処理
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // 生成するUIPrefabの初期化
        SetPrefabInitParams();
        
        // Dictionaryのキーの配列を生成
        var prefabList = this.PartsRootInitInfo.Keys.ToArray();
        
        // Each entry's name and parameters go to the utility together with PartsRootDictionary,
        // which later lookups read by the same names.
        foreach (var prefabName in prefabList) {
            var tempPrefabName = prefabName.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(tempPrefabName, this.PartsRootInitInfo[prefabName], this.PartsRootDictionary, false);
        }
    }
    
    /// <summary>
    /// プレハブのインスタンスを削除
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // The message box and input field are destroyed by hand because they are not among the
        // parts roots.
        if (this.messageBox != null) {
            Destroy(this.messageBox.gameObject);
        }
        
        if (this.inputObj != null) {
            Destroy(this.inputObj.gameObject);
        }
        
        foreach (var obj in this.PartsRootDictionary) {
            obj.Value.DestroyUIObject();
        }
        // Fresh maps let a later initialisation Add the same keys again without a duplicate-key
        // exception.
        this.PartsRootDictionary        = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo          = new Dictionary<ScreenCampaign.PrefabName, Dictionary<string, float>>();
        
    }
    
    /// <summary>
	/// 各種登録ライブラリUIパーツのセット.
	/// シーンデータ内にアタッチされているプレハブのListを取得する
	/// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // GameObject.Find returns only an active object with this name; without it or its config,
        // no HomeTitle part is registered, and the title methods do nothing.
        var prefabsRoot = GameObject.Find(SCREEN_NAME);
        
        if (prefabsRoot != null) {
            var config = prefabsRoot.GetComponent<GarbezaSceneConfig>();
            
            if (config != null) {
                foreach (var obj in config.objLists) {
                    // Each attached prefab's PartsRoot descendant is initialised and stored under
                    // its config key, which the title methods read as HomeTitle.
                    var child = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
                    
                    if (child != null) {
                        var prm = child.GetComponent<MirabexUIPartsRootManager>();
                        
                        if (prm != null) {
                            prm.StartUpInit(true);
                            this.PartsRootDictionary.Add(obj.Key, prm);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// コールバックの設定
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory gbMenuFct = GlobalMenuFactory.instance;
        
        if (gbMenuFct != null) {
            // Any global menu button tap tears this screen's UI down first.
            gbMenuFct.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }
    
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory gbMenuFct = GlobalMenuFactory.instance;
        
        if (gbMenuFct != null) {
            gbMenuFct.SetSlideMenuTextId("other_scroll_02");
        }
    }
    
    /// <summary>
    /// 入力画面にラベルをセット
    /// </summary>
    public void SetInputTextLabel()
    {
        string tempBoxObjName = ScreenCampaign.PrefabName.InputCommonWindow.ToString();
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            // Title and ID labels get system text; a missing part leaves its field null and is
            // skipped.
            this.inputTextTitle = PartsRootDictionary[tempBoxObjName].GetUIParts("myIdTextTitle");
            
            if (this.inputTextTitle != null) {
                this.inputTextTitle.Label.Text = Toolbox.SystemText.Get("lbl_other_001");
            }
            
            this.inputTextMyId = PartsRootDictionary[tempBoxObjName].GetUIParts("myIdText");
            
            if (this.inputTextMyId != null) {
                this.inputTextMyId.Label.Text = Toolbox.SystemText.Get("lbl_other_002");
            }
            
            // Only looked up here; ShowInputBox builds the input field on it.
            this.inputTextLabel = PartsRootDictionary[tempBoxObjName].GetUIParts("inputText");
        }
    }
    
    /// <summary>
    /// 入力画面-サブテキストを非表示にする
    /// </summary>
    public void SetInputTextLabelVisible()
    {
        string tempBoxObjName = ScreenCampaign.PrefabName.InputCommonWindow.ToString();
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            // Hides the window's text2 child, which this screen does not use.
            PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("text2", false);
        }
    }
    
    /// <summary>
    /// メニューのバックボタンセット
    /// </summary>
    public void SetTopMenuBackButton()
    {
        string tempBoxObjName = ScreenCampaign.AttachedPrefabName.HomeTitle.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            GarbezaUICommonButton prefabBackButton = PartsRootDictionary[tempBoxObjName].GetButtonComponent("BackButton");
            
            if (prefabBackButton != null) {
                // Until a result arrives, the back button leaves the screen; SetTopCancelButton
                // later replaces this handler.
                prefabBackButton.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }
    
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Back leads to ScreenHelp, with the teardown as the callback.
        Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance, null, false, true);
    }
    
    /// <summary>
    /// トップメニューのテキストをセット
    /// </summary>
    public void SetTopMenuButtonText()
    {
        // トップメニューのテキストをセット
        string tempBoxObjName = ScreenCampaign.AttachedPrefabName.HomeTitle.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            PartsRootDictionary[tempBoxObjName].SetChildTextId("TitleText", "screen_campaign_title01");
        }
    }
    
    /// <summary>
    /// 画面切り替えボタンを表示しない
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        string tempBoxObjName = ScreenCampaign.AttachedPrefabName.HomeTitle.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("SystemButton",   false);
            PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }
    
    /// <summary>
    /// Points the back button at TappedButtonCancel, so once a result is shown, back closes the box
    /// instead of leaving the screen.
    /// </summary>
    public void SetTopCancelButton()
    {
        string tempBoxObjName = ScreenCampaign.AttachedPrefabName.HomeTitle.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            GarbezaUICommonButton prefabBackButton = PartsRootDictionary[tempBoxObjName].GetButtonComponent("BackButton");
            
            if (prefabBackButton != null) {
                prefabBackButton.OnTapDelegate = TappedButtonCancel;
            }
        }
    }
    
    /// <summary>
    /// 入力をやり直す
    /// </summary>
    private void TappedButtonCancel(GameObject obj)
    {
        // Closes the open box, keeps the typed code, lowers the blocker and restores the back
        // button so it leaves the screen again.
        if (this.messageBox != null) {
            DestroyObject(this.messageBox.gameObject);
        }
        
        this.isTapped = false;
        EnableTapBlocker(false);
        SetTopMenuBackButton();
    }
    
    /// <summary>
    /// 入力BOXを表示
    /// </summary>
    public void ShowInputBox()
    {
        string tempBoxObjName = ScreenCampaign.PrefabName.InputCommonWindow.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            // The window is shown first; without an inputTextLabel part, no input field is made.
            PartsRootDictionary[tempBoxObjName].SetActive(true);
            
            if (this.inputTextLabel != null) {
                var tempObj = GarbezaUIParts.CreateInput(this.inputTextLabel.gameObject);
                
                if (tempObj != null) {
                    this.inputObj = tempObj.GetComponent<GarbezaUIInput>();
                    
                    if (this.inputObj != null) {
                        // The label is kept to one line, and the field starts from the label's
                        // current text; both callbacks given store the text in inputText.
                        this.inputTextLabel.Label.Label.multiLine = false;
                        
                        this.inputObj.SetInputParam(this.inputTextLabel.Label.Text, UsernameFromInputText, UsernameFromInputText, 32);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// ユーザーネームを取得
    /// </summary>
    /// <param name="text">Text. テキスト</param>
    public void UsernameFromInputText(string text)
    {
        // Stores the latest text for TappedOkButton without any checking.
        this.inputText = text;
    }

    /// <summary>
    /// 確認ボタンセット
    /// </summary>
    public void SetCampaignCode()
    {
        string tempBoxObjName = ScreenCampaign.PrefabName.InputCommonWindow.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            GarbezaUICommonButton prefabInputButton = PartsRootDictionary[tempBoxObjName].GetButtonComponent("ButtonOk");
            
            if (prefabInputButton != null) {
                prefabInputButton.OnTapDelegate = TappedOkButton;  
            }
        }
    }
    
    /// <summary>
    /// コード入力のチェックの為にネットワーク的な処理が存在しても良い.
    /// </summary>
    public void TappedOkButton(GameObject gameObject)
    {
        // Hyphenation runs before the isTapped check, so inputText is rewritten even on an ignored
        // tap.
        this.inputText = MirabexStringUtility.Hyphenation(this.inputText);
        
        // Ignored while a result box is open.
        if (this.isTapped) {
            return;
        }
        
        // Raised before the request and lowered only by a box button or the cancel button.
        // isTapped stays false until the reply, so meanwhile only the blocker holds off further
        // taps.
        EnableTapBlocker(true);
        
        string tempBoxObjName = ScreenCampaign.PrefabName.InputCommonWindow.ToString();
        
        // An empty code, or a missing input window, goes straight to the failure box without a
        // request; closing that box still resets the state.
        if (PartsRootDictionary.ContainsKey(tempBoxObjName) && this.inputText != string.Empty) {
            if (Toolbox.NetworkManager && !this.isTapped) {
                // Sets up a SerialCode request with the code and runs it as a coroutine on this
                // component, with EndCampaignCode as the callback.
                Toolbox.NetworkManager.Setup(NetworkManager.Type.SerialCode, true);
                Toolbox.NetworkManager.SetParam_SerialCode(this.inputText);
                StartCoroutine(Toolbox.NetworkManager.Connect(EndCampaignCode));
            }
        }
        else {
            FailedCampaignCode();
        }
    }
    
    /// <summary>
    /// コード入力完了処理
    /// </summary>
    public void EndCampaignCode(NetworkTaskBase.EndCode endCode)
    {
        // The end code is not consulted; success is read from SerialCodeResult.IsSuccess.
        this.isTapped = true;
        SetTopCancelButton();
        
        if (Mirabex.Data.SerialCodeResult.IsSuccess) {
            SuccessCampaignCode();
        }
        else {
            FailedCampaignCode();
        }
    }
    
    /// <summary>
    /// コード入力の成功
    /// </summary>
    public void SuccessCampaignCode()
    {
        // GameObject.Find sees only active objects. If a box with this name is already up, it is
        // reused and its buttons are reset; otherwise a new one is made on the FrontGUI panel.
        var successMsgBox = GameObject.Find("SuccessCampaignCode");
        
        if (null == successMsgBox) {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI");
            this.messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("SuccessCampaignCode", panel);
            
            if (null != this.messageBox) {
                var msgButtonState                  = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                // A struct filled field by field: the button text ID and SuccessInputCode as its
                // tap handler.
                MirabexCommonMessageBox.MirabexMessageButtonState msgBtnStatus;
                
                msgBtnStatus.buttonText              = "lbl_btn_0010";    // とじる
                msgBtnStatus.buttonTap               = SuccessInputCode;
                
                msgButtonState.Add(msgBtnStatus);
                
                // The message is resolved to text here and set as text, while the button text is
                // passed as an ID for the box to resolve.
                string mesID = Toolbox.SystemText.Get("lbl_other_003");
                
                this.messageBox.SetMessageBoxMessageFromText(mesID);
                this.messageBox.SetMessageBoxButtonFromID(msgButtonState.ToArray());

                // メッセージボックスの表示位置を調整
                this.messageBox.TransformRoot.transform.localPosition = new Vector2(this.messageBox.TransformRoot.transform.localPosition.x, this.messageBox.TransformRoot.transform.localPosition.y);
            }
        }
        else {
            this.messageBox = successMsgBox.GetComponent<MirabexCommonMessageBox>();
            
            if (this.messageBox != null) {
                this.messageBox.ButtonReset();
            }
        }
    }
    
    /// <summary>
    /// コード入力の失敗
    /// </summary>
    public void FailedCampaignCode()
    {
        // Mirrors the success path with the same name-based reuse, but shows lbl_other_004 and
        // closes through FailedInputCode.
        var failMsgBox = GameObject.Find("FailedCampaignCode");
        
        if (null == failMsgBox) {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI");
            this.messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("FailedCampaignCode", panel);
            
            if (null != this.messageBox) {
                var msgButtonState                  = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState msgBtnStatus;
                
                msgBtnStatus.buttonText              = "lbl_btn_0010";    // とじる
                msgBtnStatus.buttonTap               = FailedInputCode;
                
                msgButtonState.Add(msgBtnStatus);
                
                string mesID = Toolbox.SystemText.Get("lbl_other_004");
                
                this.messageBox.SetMessageBoxMessageFromText(mesID);
                this.messageBox.SetMessageBoxButtonFromID(msgButtonState.ToArray());
                
                // メッセージボックスの表示位置を調整
                this.messageBox.TransformRoot.transform.localPosition = new Vector2(this.messageBox.TransformRoot.transform.localPosition.x, this.messageBox.TransformRoot.transform.localPosition.y);
            }
        }
        else {
            this.messageBox = failMsgBox.GetComponent<MirabexCommonMessageBox>();
            
            if (this.messageBox != null) {
                this.messageBox.ButtonReset();
            }
        }
    }
    
    /// <summary>
    /// コード入力の成功から入力へ
    /// </summary>
    public void SuccessInputCode(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Closes the box and clears the label text, the stored code and the field's value, so the
        // next code starts blank.
        if (this.messageBox != null) {
            Destroy(this.messageBox.gameObject);
        }
        
        if (this.inputTextLabel != null) {
            this.inputTextLabel.Label.Text = string.Empty;
            this.inputText                 = string.Empty;
            
            if (this.inputObj != null) {
                this.inputObj.ClearInputValue();
            }
        }
        
        // Reopens input: clears the flag, lowers the blocker and restores the back button to
        // leaving the screen.
        this.isTapped = false;
        EnableTapBlocker(false);
        SetTopMenuBackButton();
    }
    
    /// <summary>
    /// コード入力の失敗から入力へ
    /// </summary>
    public void FailedInputCode(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Unlike after a success, the typed code is kept so it can be corrected and sent again.
        if (this.messageBox != null) {
            Destroy(this.messageBox.gameObject);
        }
        
        this.isTapped = false;
        EnableTapBlocker(false);
        SetTopMenuBackButton();
    }
    
    /// <summary>
    /// 非アクティヴで操作を無効にする
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    public void EnableTapBlocker(bool enable)
    {
        // Toggles the TapBlocker prefab (depth 1); nothing happens if it was not created.
        string tempBoxObjName = ScreenCampaign.PrefabName.TapBlocker.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            PartsRootDictionary[tempBoxObjName].SetActive(enable);
        }
    }
}
