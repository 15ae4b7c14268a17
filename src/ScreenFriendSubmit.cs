/*
 * Drives the screen for searching for a player by numeric code and sending a friend request.
 * FuncInitialize resets per-visit state, builds the three PrefabName prefabs, registers the
 * prefabs attached to the screen, and wires their buttons. Typed text is cleaned into inputText by
 * SearchFromInputText. TappedFriendSearchButton then sends a search, and FriendSearchCallBack
 * either shows a not-found box or fills the FriendSubmit panel and stores userId and
 * selectedFriend. TappedSubmitButton sends the request for that userId, and SubmitFinishCallBack
 * picks the result text from the friend-list status. Every screen change this class requests
 * passes DestroyUIPrefabInstance, which destroys all parts and resets the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// フレンド申請画面
/// </summary>
public class ScreenFriendSubmit : ScreenControllerBase
{
    /// <summary>
    /// スクリーンアセット名
    /// </summary>
    private const string SCREEN_NAME = "ScreenFriendSubmit";

    /// <summary>
    /// 検索文字最大値
    /// </summary>
    private const int TEXT_MAX_LENGTH = 12;

    /// <summary>
    /// 付属プレハブ名
    /// </summary>
    public enum AttachedPrefabName
    {
        /// <summary>
        /// Member names are used through ToString() as keys into PartsRootDictionary, so they must
        /// match the keys the screen's scene config registers; only HomeTitle is looked up in this
        /// class.
        /// </summary>
        HomeBg,
        HomeTitle,
    }

    /// <summary>
    /// プレハブ名
    /// </summary>
    public enum PrefabName
    {
        /// <summary>
        /// Each name's ToString() form is passed to MirabexUIUtility.CreateUIPrefabInstance, and
        /// the rest of the class looks the part up in PartsRootDictionary under that same string,
        /// so renaming a member changes both.
        /// </summary>
        friendSearchWindow,
        FriendSubmit,
        TapBlocker
    }

    #region member
    /// <summary>
    /// 各部品のマネージャーをセットするテーブル
    /// </summary>
    Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>
    /// 読み込みUIの初期化パラメータ保存用
    /// </summary> 
    Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    /// <summary>
    /// 入力された検索文字列
    /// </summary>
    private string inputText = string.Empty;
                
    /// <summary>
    /// 入力テキストラベル
    /// </summary>
    private GarbezaUIParts inputTextLabel = null;

	/// <summary>
    /// ユーザーIDの確定用
    /// </summary>
    private string userId = string.Empty;
    
    /// <summary>
    /// フレンド申請送信終了フラグ
    /// </summary>
    private bool isSendFinish = false;

    /// <summary>
    /// 選択したフレンド情報
    /// </summary>
    private Friend selectedFriend = null;
    
    /// <summary>
    /// アイコンのタップを受け付けるか
    /// </summary>
    private bool enableIconTap = true;
    #endregion

    /// <summary>
    /// プレハブの初期化パラメータ作成
    /// </summary>
    public void SetPrefabInitParams()
    {
        // Uses Add, so a second call while the old table is still in place would throw on a
        // duplicate key; DestroyUIPrefabInstance replaces the table so the next visit starts
        // empty.
        PartsRootInitInfo.Add(PrefabName.friendSearchWindow, new Dictionary<string, float>());
        PartsRootInitInfo.Add(PrefabName.FriendSubmit, new Dictionary<string, float>());
        // Only TapBlocker gets a parameter, a "depth" of 1; the other two prefabs get an empty
        // table.
        PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>() { {"depth", 1}});
    }

    /// <summary>
    /// 画面初期化
    /// </summary>
    /// <returns>終了</returns>
    public override bool FuncInitialize()
    {
        //スクロールを使用しているのでスライドを一旦止める
        Toolbox.ScreenSlideManager.IsSlide = false;

        // The search result and per-visit fields are cleared first, because the callbacks below
        // read Mirabex.Data.SearchFriend and userId to decide what to show and what to send.
        Mirabex.Data.SearchFriend = null;
        this.inputText = string.Empty;
        this.inputTextLabel = null;
        this.userId = string.Empty;
        this.enableIconTap = true;

        {
            //プレハブを生成
            CreateUIPrefabInstance();

            //貼り付けられているプレハブのセットアップ
            SetScreenAttachedPrefabsPartsRoot();

            //共通メニューのデリゲート登録
            SetGlobalMenuDelegate();
            
            //トップメニューのタイトルを設定
            SetTopMenuButtonText();

            //トップメニューのボタンの設定
            SetTopMenuBackButton();

            //トップメニューのSWボタンを非表示
            SetTopMenuSwitchButtonVisible();
            
            
            //フレンド検索
            string name = PrefabName.friendSearchWindow.ToString();
            // inputTextLabel must be fetched before ShowFriendSearchWindow, which attaches the
            // input field only when this label was found.
            if (PartsRootDictionary.ContainsKey(name))
            {
                this.inputTextLabel = PartsRootDictionary[name].GetUIParts("inputText");
            }

            SetFriendSearchButton();
            ShowFriendSearchWindow();



            //フレンド申請
            SetSubmitButton();

            //キャンセルボタン
            SetCancelButton();
        }
        // Returns true whether or not any part was found; missing parts only make the matching
        // setup steps do nothing.
        return true;
    }

    /// <summary>
    /// 画面UIプレハブ作成
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        //プレハブの初期化パラメータ作成
        SetPrefabInitParams();

        // Each prefab is created with its own parameter table and the shared PartsRootDictionary,
        // under which the rest of the class then looks it up by the same name string.
        PrefabName[] prefabName = PartsRootInitInfo.Keys.ToArray();
        foreach (var name in prefabName)
        {
            string prefabStr = name.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabStr, PartsRootInitInfo[name], PartsRootDictionary, false);
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        {
            // フレンド申請画面CommonMessageBoxのDestroy
            GameObject anObj = GameObject.Find("friendSubmitWindow");
            // The message boxes are found by the names SubmitFinishCallBack and
            // FriendSearchCallBack gave them; GameObject.Find returns only active objects.
            if (anObj != null)
            {
                Destroy(anObj);
            }

            // 検索不能時のフレンド申請画面CommonMessageBoxのDestroy
            GameObject anObj2 = GameObject.Find("friendNotFoundWindow");
            if (anObj2 != null)
            {
                Destroy(anObj2);
            }


            // Each part manager destroys its own UI objects. The dictionaries are then replaced
            // rather than cleared, so a later FuncInitialize can Add the same keys again.
            foreach (var prefab in PartsRootDictionary)
            {
                prefab.Value.DestroyUIObject();
            }
            PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
            PartsRootInitInfo = new Dictionary<ScreenFriendSubmit.PrefabName, Dictionary<string, float>>();
            // Resetting isSendFinish here lets submit, cancel and the board handlers respond on
            // the next visit; FuncInitialize itself does not reset it.
            this.isSendFinish = false;
        }
    }

    /// <summary>
    /// 画面に貼り付けられたプレハブのセットアップ
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // The screen object is found by SCREEN_NAME plus "_screen". If it or its
        // GarbezaSceneConfig is missing, no attached parts are registered and every HomeTitle
        // lookup below does nothing.
        GameObject screenObject = GameObject.Find(SCREEN_NAME + "_screen");
        if (screenObject != null)
        {
            //シーンコンフィグコンポーネント取得
            GarbezaSceneConfig sceneConfig = screenObject.GetComponent<GarbezaSceneConfig>();
            if (sceneConfig != null)
            {
                //画面内のプレハブごとに部品をセットアップ
                foreach (var objs in sceneConfig.objLists)
                {
                    // Each objLists entry is searched for a child named PartsRoot; entries without
                    // one, or without a manager on it, are skipped. StartUpInit runs before
                    // registration, and a key that is already present makes Add throw.
                    Transform partsRoot = GarbezaUIUtility.FindChildRecursively(objs.Value.transform, "PartsRoot");
                    if (partsRoot != null)
                    {
                        MirabexUIPartsRootManager partsRootManager = partsRoot.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRootManager != null)
                        {
                            partsRootManager.StartUpInit(true);
                            PartsRootDictionary.Add(objs.Key, partsRootManager);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 共通メニュー作成用のデリゲートセット
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            // Leaving through the global menu also runs DestroyUIPrefabInstance, so this screen's
            // parts are torn down on that path too.
            globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    /// <summary>
    /// トップメニューのSWボタンの可視を制御
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // Both the button and its background are hidden; the other SetTopMenu steps only need
            // HomeTitle to be registered.
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /// <summary>
    /// トップメニューのタイトルの文字列を設定
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // フレンドフォロー
            PartsRootDictionary[name].SetChildTextId("TitleText", "screen_friendsubmit_title01");
        }
    }

    /// <summary>
    /// トップメニューの戻るボタンのデリゲートを登録
    /// </summary>
    public void SetTopMenuBackButton()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("BackButton");
            if (commonButton != null)
            {
                // Disable is cleared here because EnableUIInput reuses this method to undo
                // DisableTopMenuBackButton, which nulls the delegate and disables the button.
                commonButton.OnTapDelegate = TappedTopMenuBackButton;
                commonButton.Disable = false;
            }
        }
    }

    /// <summary>
    /// トップメニューの戻るボタンをタップした時のデリゲート
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Back and Cancel both go to ScreenFriendTop with the same arguments; only Cancel checks
        // isSendFinish first.
        Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
    }





    /// <summary>
    /// 申請ボタンのデリゲート設定
    /// </summary>
    public void SetSubmitButton()
    {
        string name = PrefabName.FriendSubmit.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("UIButton1");
            if (commonButton != null)
            {
                // UIButton1 on FriendSubmit is the send button. UIButton2 on the same prefab is
                // wired to cancel in SetCancelButton.
                commonButton.OnTapDelegate = TappedSubmitButton;
            }
            PartsRootDictionary[name].SetChildTextId("UILabel1", "screen_multiresultfriend02");
        }
    }

    /// <summary>
    /// フレンド申請ボタンをタップしたら申請を送るダイアログを出した状態にする
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedSubmitButton(GameObject gameObject)
    {
        // isSendFinish is set before the request starts, and only DestroyUIPrefabInstance clears
        // it in this class, so later taps of submit, cancel or the board are ignored while the
        // screen stays.
        if (false == this.isSendFinish)
        {
            string name = PrefabName.FriendSubmit.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("UIButton1");
                // userId stays empty until FriendSearchCallBack fills the panel with a found
                // player, so tapping before a successful search does nothing.
                if (commonButton != null && this.userId != string.Empty)
                {
                    //フレンド申請の通信終了まで閉じさせない
                    commonButton.Disable = true;
                    this.isSendFinish = true;

                    // Indexed without ContainsKey, so the TapBlocker prefab must have been created
                    // in CreateUIPrefabInstance. After the blocker is shown, the request runs in
                    // order: Setup selects the request type, SetParam stores the user id, and
                    // Connect runs as a coroutine that reports to SubmitFinishCallBack.
                    PartsRootDictionary[PrefabName.TapBlocker.ToString()].SetActive(true);

                    //通信クラスの用意
                    Toolbox.NetworkManager.Setup(NetworkManager.Type.RequestFriend);

                    //フレンド申請用パラメータ
                    Toolbox.NetworkManager.SetParam_RequestFriend(this.userId);

                    //送信通信開始
                    StartCoroutine( Toolbox.NetworkManager.Connect(this.SubmitFinishCallBack));
                }
            }
        }
    }

    /// <summary>
    /// フレンド申請送信後完了コールバック
    /// </summary>
    /// <param name="code">結果</param>
    public void SubmitFinishCallBack(NetworkTaskBase.EndCode code)
    {
        // Only Success is handled; any other end code falls to default and changes nothing here.
        switch (code)
        {
            //正常終了でポップアップ出して戻る
            case NetworkTaskBase.EndCode.Success:
                {
                    // If a friendSubmitWindow box already exists, its buttons are reset instead of
                    // a second box being created under the same name.
                    GameObject anObj = GameObject.Find("friendSubmitWindow");
                    if (anObj == null)
                    {
                        // ポップアップを出す親となるゲームオブジェクトを取得
                        const string basicPanelTag = "FrontGUI";
                        GameObject aParentObject = Toolbox.UIManager.GetPanel(basicPanelTag);
                        
                        MirabexCommonMessageBox cmv = MirabexCommonMessageBox.CreateCommonMessageBox("friendSubmitWindow", aParentObject);
                        if (cmv != null)
                        {
                            List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStatusList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                            MirabexCommonMessageBox.MirabexMessageButtonState buttonStatus;

                            // The message names the player from the earlier search. If
                            // SearchFriend is null, the box is created but gets no title, text or
                            // buttons here.
                            Friend friend = Mirabex.Data.SearchFriend;
                            if (friend != null)
                            {
                                // 表示メッセージのテーブル
                                // メッセージを差し替えられるように
                                string buttonMessageID = "OK";
                                string textMessageID = string.Empty;
                                // The text ID follows UserFriendList.Status; for example,
                                // Error_already_send picks screen_friendsubmit09. Any other status
                                // leaves textMessageID empty, and that empty ID is still passed to
                                // SystemText.Get.
                                switch (Mirabex.Data.UserFriendList.Status)
                                {
                                    case Mirabex.UserFriendList.FriendListStatus.Success:
                                        textMessageID = "screen_friendsubmit02";
                                        break;
                                    case Mirabex.UserFriendList.FriendListStatus.Error_over_friend:
                                        textMessageID = "screen_friendsubmit06";
                                        break;
                                        // 申請する相手のフレンド枠が最大の場合
                                    case Mirabex.UserFriendList.FriendListStatus.Error_over_partner_friend:
                                        textMessageID = "screen_friendsubmit07";
                                        break;
                                    case Mirabex.UserFriendList.FriendListStatus.Error_already_send:
                                        textMessageID = "screen_friendsubmit09";
                                        break;
                                    default:
                                        break;
                                }

                                cmv.SetMessageBoxTitleFromID("screen_friendsubmit01");

                                // The system text is used as a format string, with the searched
                                // player's UserName as its single argument.
                                string message = String.Format(Toolbox.SystemText.Get(textMessageID), friend.FriendPlayerStatus.UserName);
                                cmv.SetMessageBoxMessageFromText(message);

                                buttonStatus.buttonText = buttonMessageID;
                                // OK leads to TappedFriendSearchPopUpButton, which returns to
                                // ScreenFriendTop.
                                buttonStatus.buttonTap = TappedFriendSearchPopUpButton;
                                buttonStatusList.Add(buttonStatus);

                                cmv.SetMessageBoxButtonFromText(buttonStatusList.ToArray());
                            }
                        }
                    }
                    else if(anObj != null)
                    {
                        MirabexCommonMessageBox msgBox = anObj.GetComponent<MirabexCommonMessageBox>();
                        if (msgBox != null)
                        {
                            msgBox.ButtonReset();
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// キャンセルボタンのデリゲート
    /// </summary>
    public void SetCancelButton()
    {
        string name = PrefabName.FriendSubmit.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("UIButton2");
            if (commonButton != null)
            {
                // Cancel sits on the same FriendSubmit prefab as the send button, so it exists
                // only when that prefab was created.
                commonButton.OnTapDelegate = TappedCancelButton;
            }
        }
    }

    /// <summary>
    /// キャンセルボタンをタップしたら戻る
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedCancelButton(GameObject gameObject)
    {
        // Cancel is ignored once a request has been sent. Otherwise enableIconTap is cleared
        // first, so the board handlers stop opening character info during the transition.
        if (false == this.isSendFinish)
        {
            this.enableIconTap = false;
            Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
        } 
    }

    /// <summary>
    /// フレンド検索ウィンドウを表示
    /// </summary>
    public void ShowFriendSearchWindow()
    {
        // フレンド検索プレハブを取得しテキストを表示させる
        string keyName = PrefabName.friendSearchWindow.ToString();
        if (PartsRootDictionary.ContainsKey(keyName))
        {
            // Both the window title and the top menu title use screen_friendsubmit_title01.
            PartsRootDictionary[keyName].SetChildTextId("titleText", "screen_friendsubmit_title01");
            PartsRootDictionary[keyName].SetChildTextId("text2", "screen_friendsubmit_text2");
            // Shows the player's own FriendCode in the window, next to the search field.
            PartsRootDictionary[keyName].SetChildText("myId", Mirabex.Data.UserStatus.FriendCode);

            // The window is activated before the input is attached, so the input is created on a
            // visible label.
            PartsRootDictionary[keyName].SetActive(true);

            if (this.inputTextLabel != null)
            {
                // CreateInput builds an input object on the label. Single-line mode and Integer
                // validation restrict typing, and both callback slots go to SearchFromInputText
                // with a limit of TEXT_MAX_LENGTH (12).
                GameObject uiInputObject = GarbezaUIParts.CreateInput(inputTextLabel.gameObject);
                if (uiInputObject != null)
                {
                    GarbezaUIInput uiInput = uiInputObject.GetComponent<GarbezaUIInput>();
                    if (uiInput != null)
                    {
                        inputTextLabel.Label.Label.multiLine = false;
                        uiInput.UiInput.validation = UIInput.Validation.Integer;

                        uiInput.SetInputParam(inputTextLabel.Label.Text, SearchFromInputText, SearchFromInputText, TEXT_MAX_LENGTH);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 入力文字列で検索する
    /// </summary>
    /// <param name="text">入力した文字列</param>
    public void SearchFromInputText(string text)
    {
        // Strips every non-digit and then cuts the text to 12 characters. For example, "12-34 5678
        // 90123" becomes "1234567890123" (13 digits) and then "123456789012". An input with no
        // digits leaves inputText empty.
        Regex every = new Regex("[^0-9]");
        text = every.Replace(text, string.Empty);
        if (TEXT_MAX_LENGTH < text.Length)
        {
            text = text.Substring(0, TEXT_MAX_LENGTH);
        }

        this.inputText = text;
    }

    /// <summary>
    /// フレンド検索ボタンのデリゲート設定
    /// </summary>
    public void SetFriendSearchButton()
    {
        string name = PrefabName.friendSearchWindow.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("ButtonOk");
            if (commonButton != null)
            {
                commonButton.OnTapDelegate = TappedFriendSearchButton;
            }
        }
    }

    /// <summary>
    /// フレンド検索ボタンをタップしたら入力された文字列でフレンドを検索する
    /// </summary>
    /// <param name="gameObject">押されたオブジェクト</param>
    public void TappedFriendSearchButton(GameObject gameObject)
    {
        string keyName = PrefabName.friendSearchWindow.ToString();
        // Needs a non-empty inputText, so the button does nothing until SearchFromInputText has
        // stored at least one digit.
        if (PartsRootDictionary.ContainsKey(keyName) && this.inputText != string.Empty)
        {
            // The back button and global menu stay locked during the request. FriendSearchCallBack
            // unlocks them on a found result, and the not-found box's OK handler unlocks them
            // before reloading the screen.
            DisableUIInput();

            // Applies the same rule as SearchFromInputText again, so the value sent is digits only
            // and at most 12 characters long.
            Regex every = new Regex("[^0-9]");
            this.inputText = every.Replace(this.inputText, string.Empty);
            if (TEXT_MAX_LENGTH < this.inputText.Length)
            {
                this.inputText = this.inputText.Substring(0, TEXT_MAX_LENGTH);
            }

            //通信クラスの用意
            Toolbox.NetworkManager.Setup(NetworkManager.Type.SearchFriend);

            //フレンド検索用パラメータ
            Toolbox.NetworkManager.SetParam_SearchFriend(this.inputText);

            //送信通信開始
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(this.FriendSearchCallBack));
        }
    }

    /// <summary>
    /// フレンド検索完了コールバック
    /// </summary>
    /// <param name="code">結果</param>
    public void FriendSearchCallBack(NetworkTaskBase.EndCode code)
    {
        // The search window is hidden whatever the end code. The outcome is read from Mirabex.Data
        // rather than from code, so SearchFriend still null (FuncInitialize sets it so) leads to
        // the not-found box.
        string keyName = PrefabName.friendSearchWindow.ToString();
        if (PartsRootDictionary.ContainsKey(keyName))
        {
            PartsRootDictionary[keyName].SetActive(false);
        }

        Friend searchFriend = Mirabex.Data.SearchFriend;
        // A player whose SearchFriendStatu is is_friend is treated the same as no match and gets
        // the not-found box.
        if (searchFriend == null || Mirabex.Data.SearchFriendStatu == nSearchFriendStatu.is_friend)
        {
            GameObject anObj = GameObject.Find("friendNotFoundWindow");
            if (anObj == null)
            {
                //フレンド検索用ポップアップ
                GameObject aParentObject = Toolbox.UIManager.GetPanel("FrontGUI");

                MirabexCommonMessageBox cmv = MirabexCommonMessageBox.CreateCommonMessageBox("friendNotFoundWindow", aParentObject);

                if (cmv != null)
                {
                    // The not-found text is formatted with the digits that were searched for.
                    string mess = String.Format(Toolbox.SystemText.Get("screen_friendsubmit05"), inputText);

                    List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStatusList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                    MirabexCommonMessageBox.MirabexMessageButtonState buttonStatus;

                    // タイトルとメッセージは決め打ちでPopUpのタイトルはローカライズでメッセージはInputで入力された文字列が入る
                    cmv.SetMessageBoxTitleFromID("screen_friendsubmit04");
                    cmv.SetMessageBoxMessageFromText(mess);

                    // OK
                    buttonStatus.buttonText = "OK";
                    // OK calls TappedFriendNotFoundWindowButton, which reloads this same screen so
                    // the search starts over.
                    buttonStatus.buttonTap = TappedFriendNotFoundWindowButton;
                    buttonStatusList.Add(buttonStatus);

                    cmv.SetMessageBoxButtonFromText(buttonStatusList.ToArray());
                }
            }
            else if(anObj != null)
            {
                MirabexCommonMessageBox msgBox = anObj.GetComponent<MirabexCommonMessageBox>();
                if (msgBox != null)
                {
                    msgBox.ButtonReset();
                }
            }
        }
        else
        {
            //データが見つかったので画面に反映させる
            string friendName = PrefabName.FriendSubmit.ToString();
            if (PartsRootDictionary.ContainsKey(friendName))
            {
                // selectedFriend and userId are stored here: the board handlers need
                // selectedFriend, and TappedSubmitButton needs a non-empty userId.
                this.selectedFriend = searchFriend;
                PartsRootDictionary[friendName].SetChildText("playerNameText", searchFriend.FriendPlayerStatus.UserName);
                // The level line uses screen_friendsubmit03 as a format string, with the player's
                // Rank as its argument.
                PartsRootDictionary[friendName].SetChildText("playerLevelText", String.Format(Toolbox.SystemText.Get("screen_friendsubmit03"), searchFriend.FriendPlayerStatus.Rank));
                PartsRootDictionary[friendName].SetChildText("loginTime2Text", searchFriend.FriendPlayerStatus.GetLastLoginTimeStr());

                PartsRootDictionary[friendName].SetActive(true);

                // The icon goes on a new child named submitIcon under the FriendSubmit root, not
                // under charaIcon itself.
                GameObject iconObject = GarbezaUIUtility.AddChild(PartsRootDictionary[friendName].gameObject, null);
                iconObject.name = "submitIcon";
           
                GarbezaUIParts tmp = PartsRootDictionary[friendName].GetUIParts("charaIcon");
                // The icon's x is charaIcon's local x. Its y adds charaIcon's parent's local y to
                // charaIcon's own y, and its z is 10 less than the root's z. For example,
                // charaIcon at y -40 inside a parent at y 100 gives y 60.
                Vector3 parm = new Vector3(
                    tmp.transform.localPosition.x,
                    tmp.transform.localPosition.y + tmp.transform.parent.localPosition.y,
                    PartsRootDictionary[friendName].transform.localPosition.z - 10);

                MirabexBundleIconSprite iconSP = MirabexBundleIconSprite.CreateBundleIconParts("icon", parm, tmp.transform.localScale, iconObject);

                iconSP.SetIconFromCharacter(
                    searchFriend.FriendPlayerStatus.Character,
                    MirabexBundleIconSprite.IconLabelTextType.Lv,
                    null,
                    MirabexBundleIconSprite.IconSize.Size120);

                this.userId = searchFriend.FriendPlayerStatus.UserID;

                //スクロールを使用しているこのスクリーンのデザインで親のオブジェクトが移動するとスクロールが効かなくなるので、
                //スライドが動く前に自分のプレハブはスライドマネージャーに入れて一緒に移動させる
                Toolbox.ScreenSlideManager.AddSlideObject(iconObject);


                // ListBoard is wired three ways: a tap goes to TappedFriendList, pressedProc to
                // PressingFriendList, and OnPressDelegate to PressedFriendList.
                GarbezaUICommonButton commonButton = PartsRootDictionary[friendName].GetButtonComponent("ListBoard");
                if (commonButton != null)
                {
                    commonButton.OnTapDelegate = TappedFriendList;
                    commonButton.pressedProc = PressingFriendList;
                    commonButton.OnPressDelegate = PressedFriendList;
                }

                // Undoes the DisableUIInput call made when the search was sent.
                EnableUIInput();
            }
        }
    }

    /// <summary>
    /// フレンドが見つからなかったメッセージウィンドウをタップされた時の処理
    /// </summary>
    /// <param name="obj">ボタンオブジェクト</param>
    public void TappedFriendNotFoundWindowButton(GameObject obj, MirabexCommonMessageBox msg)
    {
        EnableUIInput();
        // DestroyUIPrefabInstance runs before the reload, and FuncInitialize then clears the
        // search state and rebuilds the prefabs.
        Toolbox.UIManager.SetNextScreen(SCREEN_NAME, DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// フレンド検索ポップアップでOKボタンを押された時の処理
    /// </summary>
    /// <param name="obj">ボタンオブジェクト</param>
    public void TappedFriendSearchPopUpButton(GameObject obj, MirabexCommonMessageBox msg)
    {
        // Leaves for ScreenFriendTop after a request result has been shown.
        Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// フレンドリストを押していた間の処理
    /// </summary>
    /// <param name="obj"></param>
    public void PressingFriendList(GameObject obj)
    {
        // enableIconTap is cleared by Cancel, so a press during that transition does nothing.
        if (enableIconTap == false)
        {
            return;
        }

        if (this.isSendFinish == false)
        {
            // Nothing is shown before a search has found a player.
            if (null == this.selectedFriend)
            {
                return;
            }

            GarbezaUICommonButton commonButton = obj.GetComponent<GarbezaUICommonButton>();
            if (commonButton != null)
            {
                // Disable works as a latch: the first press callback disables the board and opens
                // character info, so repeated press callbacks open it only once.
                // ForceButtonRelease then ends the press.
                if (false == commonButton.Disable)
                {
                    commonButton.Disable = true;
                    this.ShowCharacterInfo(this.selectedFriend.FriendPlayerStatus.Character);
                    commonButton.ForceButtonRelease();
                }
            }
        }
    }

    /// <summary>
    /// フレンドリストを押した後の処理
    /// </summary>
    /// <param name="obj"></param>
    public void PressedFriendList(GameObject obj)
    {
        if (enableIconTap == false)
        {
            return;
        }

        GarbezaUICommonButton commonButton = obj.GetComponent<GarbezaUICommonButton>();
        if (commonButton != null)
        {
            // Clears the latch that PressingFriendList set, so the next press can open character
            // info again.
            if (commonButton.Disable)
            {
                commonButton.Disable = false;
            }
        }
    }

    /// <summary>
    /// フレンドリストをタッチした時の処理
    /// </summary>
    /// <param name="obj"></param>
    public void TappedFriendList(GameObject obj)
    {
        if (enableIconTap == false)
        {
            return;
        }

        if (this.isSendFinish == false)
        {
            if (null == this.selectedFriend)
            {
                return;
            }

            // A plain tap opens character info without the press latch.
            this.ShowCharacterInfo(this.selectedFriend.FriendPlayerStatus.Character);
        }
    }

    /// <summary>
    /// キャラクター情報表示
    /// </summary>
    /// <param name="selectedCharacter"></param>
    private void ShowCharacterInfo(Character selectedCharacter)
    {
        CharacterInfomationFactory factory = CharacterInfomationFactory.instance;
        if (factory != null)
        {
            var panel = Toolbox.UIManager.GetPanel("GUI");
            // Every child of the GUI panel is hidden before character info opens. FinishDelegate
            // SetSlideEnableForDelegate reactivates all of them afterwards, including any that
            // were already inactive.
            foreach (Transform child in panel.transform)
            {
                child.gameObject.SetActive(false);
            }

            factory.FinishDelegate = SetSlideEnableForDelegate;
            factory.ShowCharacterInfomation(selectedCharacter, false);
        }
    }


    /// <summary>
    /// キャラクター情報が閉じた時にGUIパネルの子を再表示する
    /// </summary>
    public void SetSlideEnableForDelegate()
    {
        // Sets every child active, whatever state it was in before ShowCharacterInfo ran.
        var panel = Toolbox.UIManager.GetPanel("GUI");
        foreach (Transform child in panel.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// UIの入力受付：無効化
    /// </summary>
    public void DisableUIInput()
    {
        // Counterpart of EnableUIInput: it locks the back button and the global menu buttons
        // together.
        DisableTopMenuBackButton();
        GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
        if (globalMenu != null)
        {
            globalMenu.SetButtonActive(false);
        }
    }

    /// <summary>
    /// UIの入力受付：有効化
    /// </summary>
    public void EnableUIInput()
    {
        SetTopMenuBackButton();
        GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
        if (globalMenu != null)
        {
            globalMenu.SetButtonActive(true);
        }
    }

    /// <summary>
    /// HomeTitleカテゴリの戻るボタンを無効にする
    /// </summary>
    public void DisableTopMenuBackButton()
    {
        string titleName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(titleName))
        {
            GarbezaUICommonButton commonButton = PartsRootDictionary[titleName].GetButtonComponent("BackButton");
            if (commonButton != null)
            {
                // Both the delegate and the button are turned off, so SetTopMenuBackButton must
                // run to restore both.
                commonButton.OnTapDelegate = null;
                commonButton.Disable = true;
            }
        }
    }
}
