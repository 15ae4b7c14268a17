/*
 * Runs a screen where the player edits their user name and sends it to the server. FuncInitialize
 * first creates the prefabs listed in PartsRootInitInfo and collects the PartsRoot components
 * placed in the scene into PartsRootDictionary, keyed by name strings; every later setup step
 * finds its parts through that dictionary. Edits in the input field are copied into inputText. The
 * OK button passes inputText through Hyphenation, raises the tap blocker and starts an UpdateName
 * network coroutine, then shows a success or failure message box. isTapped and m_isSuccess track
 * whether a result box is open and whether the send worked, and they decide what the back button
 * does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 父名変換画面クラス
/// </summary>
public class ScreenChangeUserName : ScreenControllerBase
{
    /// <summary>
    /// 画面に配置されたプレハブの名前
    /// </summary>
    public enum AttachedPrefabName
    {
        /// <summary>
        /// Only HomeTitle is looked up in this class, through HomeTitle.ToString(); that string
        /// must equal a key in the scene's objLists, because SetScreenAttachedPrefabsPartsRoot
        /// registers parts under those keys.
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
        /// Each member name serves two purposes: it is the prefab path given to
        /// CreateUIPrefabInstance, and it is the PartsRootDictionary key that later lookups such as
        /// SetInputTextLabel and EnableTapBlocker use.
        /// </summary>
        InputCommonWindow,
        TapBlocker,
    }

    /// <summary>
    /// GameObject.Find searches for this name. If nothing matches, no scene-attached parts are
    /// registered, and every HomeTitle-based setup silently does nothing because of its ContainsKey
    /// check.
    /// </summary>
    private const string SCREEN_NAME = "ScreenChangeUserName_screen";

    // プレハブに保持させるパラメータの設定
    //--------------------------------------------------
    // Key.Value : 父名変換画面で使用するプレハブの指定(PrefabName)
    // Value     : プレハブに保持させる初期化情報群

    //--------------------------------------------------
    // プレハブに保持させる初期化情報群
    //---------------------------
    // Key   : プレハブに保持させる情報群の識別名.
    // Value : 識別名に該当する情報.

    /// <summary>
    /// Prefabパーツの生成時に与えるべきパラメータをクラスのフィールドに追加する
    /// </summary>
    public void SetPrefabInitParams()
    {
        // 各種プレハブに保持させるパラメータ
        PartsRootInitInfo.Add(PrefabName.InputCommonWindow, new Dictionary<string, float>());

        // TapBlocker
        PartsRootInitInfo.Add(PrefabName.TapBlocker,
            new Dictionary<string, float> {
                {"depth",1},
            }
        );
    }

    /// <summary>
    /// 画面基底からの関数の上書き.
    /// 画面初期化の過程でコールされる.
    /// </summary>
    /// <returns></returns>
    public override bool FuncInitialize()
    {
        // 画面スライド無効
        Toolbox.ScreenSlideManager.IsSlide = false;

        // 初期化
        inputText = string.Empty;
        // The part references are cleared first, so a lookup that fails in SetInputTextLabel
        // leaves null rather than a reference kept from an earlier visit.
        inputTextTitle = null;
        inputTextMyId = null;
        inputTextLabel = null;
        isTapped = false;
        m_isSuccess = false;

        // Both registration calls must come before the setup calls, because every Set* method
        // below reads PartsRootDictionary and skips its work when a key is absent.
        CreateUIPrefabInstance();				// プレハブのインスタンスを生成し, 自身の保持対象へ登録完了:<PrefabName, MirabexUIPartsRootManager>
        SetScreenAttachedPrefabsPartsRoot();	// 画面に配置されたプレハブ(GarbezaSceneConfigのobjListsで定義されたもの)のPartsRootコンポーネントを取得し, 自身の保持対象へ登録

        SetGlobalMenuDelegate();				// ヘルプ/共通メニューボタンの関数登録
        SetGlobalSlideMessage();				// ヘルプ/共通メニューのスライドメニューのメッセージ設定処理
        // SetInputTextLabel must run before ShowInputBox, because ShowInputBox builds the input
        // component on inputTextLabel and starts it with that label's text.
        SetInputTextLabel();
        SetTopMenuBackButton();					// 戻るボタンの設定
        SetTopMenuButtonText();					// タイトルテキスト設定
        SetTopMenuSwitchButtonVisible();		// スイッチボタンを非表示に設定
        ShowInputBox();
        SetUserNameButton();
        // Always reports success; a missing part only leaves that feature unset.
        return true;
    }

    /// <summary>
    /// UI配置用のPrefabのインスタンスを生成し, 自身の保持対象へ登録を行う
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // 各UIに付加させたいパラメータ情報を, 固有情報クラスにセット
        SetPrefabInitParams();

        // Prefabのインスタンスを生成&初期化&登録する
        //-----------------------------
        // Prefabのインスタンスを生成&初期化.
        // 各Prefabが自身のコンポーネント内に保持する, 子階層のPartsオブジェクトの情報を登録.
        // 本画面クラス内に保持する.
        PrefabName[] prefabName = PartsRootInitInfo.Keys.ToArray();

        // Iterates over a copied key array. The enum name becomes both the prefab path and the
        // dictionary key under which the utility registers the new instance in
        // PartsRootDictionary.
        for (int prefabIndex = 0; prefabIndex < prefabName.Length; prefabIndex++)
        {
            PrefabName name = prefabName[prefabIndex];
            string path = name.ToString();

            MirabexUIUtility.CreateUIPrefabInstance(path, PartsRootInitInfo[name], PartsRootDictionary, false);
        }

        // Cleared so that DestroyUIPrefabInstance does not try to destroy a message box left over
        // from before this initialization.
        messageBox = null;
    }

    /// <summary>
    /// UI配置用のPrefabのインスタンスの解体
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // Any open result box is removed first, because it lives under the FrontGUI panel, outside
        // the dictionary's prefabs.
        if (messageBox != null) Destroy(messageBox.gameObject);
        // 生成したprefabインスタンスを全て削除.
        foreach (KeyValuePair<string, MirabexUIPartsRootManager> kv in PartsRootDictionary)
        {
            // This also covers the scene-attached parts, since SetScreenAttachedPrefabsPartsRoot
            // added them to the same dictionary.
            kv.Value.DestroyUIObject();
        }

        // Both dictionaries are replaced, not kept, so the next FuncInitialize starts empty;
        // otherwise its Add calls would throw on the duplicate keys.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    }

    /// <summary>
    /// 画面へ直接配置されたプレハブに付与された、PartsRootコンポーネントから保持用データを取得する
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // 画面にアタッチされたゲームオブジェクトから, 情報を抜き取る処理.
        // 父名変換画面のゲームオブジェクトであるScreenChangeUserName_screenを検索.
        GameObject go = GameObject.Find(SCREEN_NAME);
        // If the screen object is missing or has no GarbezaSceneConfig, nothing is registered and
        // the title-bar setup steps quietly skip their work.
        if (go != null)
        {
            GarbezaSceneConfig sceneConfig = go.GetComponent<GarbezaSceneConfig>();

            // 父名変換画面のゲームオブジェクト内に含まれる子オブジェクトを列挙し
            // PartsRootを子階層に保持しているオブジェクトに紐付いているPartsRootを取得し保持する.
            if (sceneConfig != null)
            {
                // Each objLists key becomes a PartsRootDictionary key. Dictionary.Add throws if
                // that key is already present, for example when it matches a created prefab name
                // such as "TapBlocker".
                foreach (KeyValuePair<string, GameObject> kv in sceneConfig.objLists)
                {
                    // obj直下にアタッチされているobjまでを検索し取得する.
                    Transform rootTransform = GarbezaUIUtility.FindChildRecursively(kv.Value.transform, "PartsRoot");

                    // 子以下にpartsの情報を持っているrootは列挙対象.
                    if (rootTransform != null)
                    {
                        // PartsRootプレハブからコンポーネントを取得
                        MirabexUIPartsRootManager partsRoot = rootTransform.GetComponent<MirabexUIPartsRootManager>();
                        // Objects without a PartsRoot child, or whose PartsRoot lacks the manager
                        // component, are skipped. Those that pass are initialized with
                        // StartUpInit(true) before they are stored.
                        if (partsRoot != null)
                        {
                            // 登録
                            partsRoot.StartUpInit(true);
                            PartsRootDictionary.Add(kv.Key, partsRoot);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// グローバルメニューのデリゲート
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        // グローバルメニューのUIボタンに対するデリゲートにUIを破棄する関数をセットする
        GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            // Tapping a global menu button tears down this screen's prefabs. This assignment
            // replaces any handler set before it.
            globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    /// <summary>
    /// グローバルメニューのスライドメニューのメッセージ設定処理
    /// </summary>
    public void SetGlobalSlideMessage()
    {
        // 拡張メニューのスライドメニューに文言を設定する
        GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            // The slide menu text is given as a text ID, not as literal text.
            globalMenuFactory.SetSlideMenuTextId("other_scroll_04");	// 文言IDより文言を取得
        }
    }

    /// <summary>
    /// 入力欄のテキストラベルを初期化
    /// </summary>
    public void SetInputTextLabel()
    {
        // Each of the three parts is checked for null on its own, so a prefab missing one of them
        // still gets the others set up.
        string key = ScreenChangeUserName.PrefabName.InputCommonWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            inputTextTitle = PartsRootDictionary[key].GetUIParts("myIdTextTitle");
            if (inputTextTitle != null)
            {
                inputTextTitle.Label.Text = Toolbox.SystemText.Get("lbl_other_005");
            }
            inputTextMyId = PartsRootDictionary[key].GetUIParts("myIdText");
            if (inputTextMyId != null)
            {
                inputTextMyId.Label.Text = Toolbox.SystemText.Get("lbl_other_006");
            }
            inputTextLabel = PartsRootDictionary[key].GetUIParts("inputText");

            if (inputTextLabel != null)
            {
                // inputText is filled with the current name, so pressing OK without editing sends
                // that name again. If this part is missing, inputText stays empty from
                // FuncInitialize and OK goes to the failure box.
                inputTextLabel.Label.Text = Mirabex.Data.UserStatus.UserName;
                inputText = Mirabex.Data.UserStatus.UserName;
            }
        }
    }

    /// <summary>
    /// ヘルプ画面に遷移させる戻るボタンの設定
    /// </summary>
    public void SetTopMenuBackButton()
    {
        // 上部に配置されたトップメニューに対する基本設定
        string key = ScreenChangeUserName.AttachedPrefabName.HomeTitle.ToString();

        // The empty else branches mean a missing title bar or button only leaves the back button
        // without a handler.
        if (PartsRootDictionary.ContainsKey(key))
        {
            // 戻るボタンの設定
            // ボタンデリゲートを登録
            GarbezaUICommonButton backButton = PartsRootDictionary[key].GetButtonComponent("BackButton");
            if (backButton != null)
            {
                // While a result box is open, SetTopCancelButton overwrites this binding. The
                // box's close handlers call this method again to restore it.
                backButton.OnTapDelegate = TappedTopMenuBackButton;
            }
            else
            {
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// ヘルプ画面に遷移させる戻るボタンが押された際のハンドリング関数
    /// </summary>
    /// <param name="gameObject"></param>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // イベント解放はここで実施.
        Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance);
    }

    /// <summary>
    /// 上部に配置されたトップメニューのテキストを設定する
    /// </summary>
    public void SetTopMenuButtonText()
    {
        // 「父名の変換」の文言に対するテキスト設定
        string key = ScreenChangeUserName.AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(key))
        {
            // Sets the child TitleText through a text ID.
            PartsRootDictionary[key].SetChildTextId("TitleText", "screen_changeusername_title01");
        }
        else
        {
        }
    }

    /// <summary>
    /// 上部に配置されたトップメニューのスイッチボタンの表示設定
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        // スイッチボタンを非表示に設定する
        string key = ScreenChangeUserName.AttachedPrefabName.HomeTitle.ToString();

        // Both the switch button and its background are hidden, so no empty background is left
        // showing.
        if (PartsRootDictionary.ContainsKey(key))
        {
            // 表示の切り替え
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
        else
        {
        }
    }
    /// <summary>
    /// トップメニューの戻るボタンにキャンセル処理を設定する
    /// </summary>
    public void SetTopCancelButton()
    {
        // The same BackButton is reused. While a result box is open, tapping it closes the box
        // instead of leaving the screen at once.
        string key = ScreenChangeUserName.AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUICommonButton cancelButton = PartsRootDictionary[key].GetButtonComponent("BackButton");
            if (cancelButton != null)
            {
                cancelButton.OnTapDelegate = TappedButtonCancel;
            }
        }
    }

    /// <summary>
    /// Closes the box, clears isTapped, restores the normal back handler and lowers the blocker. It
    /// leaves for ScreenHelp only after a successful send; after a failure the player stays here to
    /// try again.
    /// </summary>
    private void TappedButtonCancel(GameObject obj)
    {
        if (messageBox != null) Destroy(messageBox.gameObject);
        isTapped = false;
        SetTopMenuBackButton();
        EnableTapBlocker(false);

        // When the send succeeded, DestroyUIPrefabInstance is passed to SetNextScreen so the
        // prefabs are torn down as the screen changes.
        if (m_isSuccess)
        {
            Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance);
        }

    }

    /// <summary>
    /// 名前の入力欄を表示する
    /// </summary>
    public void ShowInputBox()
    {
        // Before the input component is built, the window is made active.
        string key = ScreenChangeUserName.PrefabName.InputCommonWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(true);

            if (inputTextLabel != null)
            {
                //入力ウィンドウに入力部品を生成する
                GameObject goUIInput = GarbezaUIParts.CreateInput(inputTextLabel.gameObject);
                // The editable input is created on the label's GameObject. If creation or
                // GetComponent fails, the label still shows the name but cannot be edited.
                if (goUIInput != null)
                {
                    GarbezaUIInput component = goUIInput.GetComponent<GarbezaUIInput>();
                    if (component != null)
                    {
                        // Switches the label to a single line, in keeping with a name field.
                        inputTextLabel.Label.Label.multiLine = false;
                        // The starting value is the label text, which is the current user name.
                        // The same method receives both callbacks, so every edit or commit
                        // overwrites inputText. Input is capped at 12 characters.
                        component.SetInputParam(
                            inputTextLabel.Label.Text,
                            UsernameFromInputText,
                            UsernameFromInputText,
                            12   // 最大文字数.
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// 入力欄に入力された名前を保存する
    /// </summary>
    /// <param name="text"></param>
    public void UsernameFromInputText(string text)
    {
        // Stores the text without checking it; all checks happen in TappedOkButton.
        this.inputText = text;
    }

    /// <summary>
    /// 名前の送信ボタンを設定する
    /// </summary>
    public void SetUserNameButton()
    {
        string key = ScreenChangeUserName.PrefabName.InputCommonWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUICommonButton okButton = PartsRootDictionary[key].GetButtonComponent("ButtonOk");
            if (okButton != null)
            {
                // Without this binding the OK button does nothing, and no send can start.
                okButton.OnTapDelegate = TappedOkButton;
            }
        }
    }

    /// <summary>
    /// 送信が押された時の挙動
    /// </summary>
    /// <param name="gameObject"></param>
    public void TappedOkButton(GameObject gameObject)
    {
        string key = ScreenChangeUserName.PrefabName.InputCommonWindow.ToString();
        // The result of Hyphenation is what gets checked for emptiness and what gets sent, so the
        // send and the check always use the same value.
        inputText = MirabexStringUtility.Hyphenation(inputText);
        // The blocker goes up before any checks. After a send it stays up until the result box is
        // closed. With no NetworkManager it comes down straight away. After an empty-input failure
        // it waits for the failure box's OK.
        EnableTapBlocker(true);
        // A send starts only if the input window exists, inputText is not empty and no result box
        // is open. For example, an empty inputText with isTapped false shows the failure box; with
        // isTapped true the call does nothing more.
        if (PartsRootDictionary.ContainsKey(key) && inputText != string.Empty && !isTapped)
        {
            // This uses Unity's object-to-bool conversion, so a destroyed or null manager takes
            // the failure branch.
            if (Toolbox.NetworkManager)
            {
                // Setup, then SetParam_UpdateName, then Connect, in that order. The coroutine runs
                // on this MonoBehaviour and calls SuccessChangeUserName when it ends.
                Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateName);
                Toolbox.NetworkManager.SetParam_UpdateName(inputText);
                StartCoroutine(Toolbox.NetworkManager.Connect(SuccessChangeUserName));
            }
            else
            {
                // There is no manager to send with, so the failure box appears and the blocker
                // comes down right away.
                FailedChangeUserName();
                EnableTapBlocker(false);
            }
        }else if (!isTapped)
        {
            FailedChangeUserName();
        }
    }

    /// <summary>
    /// Marks the send as successful and shows the success box; endCode is not read here. isTapped
    /// stops further OK taps while the box is open.
    /// </summary>
    public void SuccessChangeUserName(NetworkTaskBase.EndCode endCode)
    {
        isTapped = true;
        m_isSuccess = true;

        // Because m_isSuccess is true, the back button now closes the box and also moves to
        // ScreenHelp.
        SetTopCancelButton();

        // GameObject.Find only finds active objects. If an active box with this name exists, it is
        // reused and its buttons are reset, so no second box is created.
        GameObject tmpGameObject = GameObject.Find("SuccessChangeUserName");
        if (tmpGameObject == null)
        {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI");
            // The box is parented under the FrontGUI panel, and the messageBox field keeps it so
            // that later close and teardown code can destroy it.
            messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("SuccessChangeUserName", panel);

            if (messageBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> msgButtonParams = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState buttonParam;
                // buttonParam is a struct, filled field by field. Its single OK button is bound to
                // TappedEndMenu.
                buttonParam.buttonText = "lbl_btn_0010";			// 「OK」ボタンの文言ID.
                buttonParam.buttonTap = TappedEndMenu;	// ボタンに関数を設定する
                msgButtonParams.Add(buttonParam);

                // メッセージの設定
                string msg = Toolbox.SystemText.Get("lbl_other_009");
                messageBox.SetMessageBoxMessageFromText(msg);
                messageBox.SetMessageBoxButtonFromID(msgButtonParams.ToArray());

                messageBox.TransformRoot.transform.transform.localPosition = new Vector2
                    (
                    messageBox.TransformRoot.transform.localPosition.x,
                    messageBox.TransformRoot.transform.localPosition.y
                    );
            }
        }
        else
        {
            // The reused box's component is stored in messageBox, so the close handlers destroy
            // this box and not a stale one.
            messageBox = tmpGameObject.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// Follows the same steps as SuccessChangeUserName but shows the failure text. Because
    /// m_isSuccess is false, the cancel button keeps the player on this screen.
    /// </summary>
    public void FailedChangeUserName()
    {
        isTapped = true;
        m_isSuccess = false;

        SetTopCancelButton();

        GameObject tmpGameObject = GameObject.Find("FailedChangeUserName");
        if (tmpGameObject == null)
        {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI");
            messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("FailedChangeUserName", panel);

            if (messageBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> msgButtonParams = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState buttonParam;
                buttonParam.buttonText = "lbl_btn_0010";			// 「OK」ボタンの文言ID.
                // The failure box's OK button leads to TappedEndMenuErorr, which stays on this
                // screen.
                buttonParam.buttonTap = TappedEndMenuErorr;	// ボタンに関数を設定する
                msgButtonParams.Add(buttonParam);

                // メッセージの設定
                string msg = Toolbox.SystemText.Get("lbl_other_008");
                messageBox.SetMessageBoxMessageFromText(msg);
                messageBox.SetMessageBoxButtonFromID(msgButtonParams.ToArray());

                messageBox.TransformRoot.transform.transform.localPosition = new Vector2
                    (
                    messageBox.TransformRoot.transform.localPosition.x,
                    messageBox.TransformRoot.transform.localPosition.y
                    );
            }
        }
        else
        {
            messageBox = tmpGameObject.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// Closes the box and asks for ScreenHelp, passing the teardown step. It then lowers the
    /// blocker and restores the back handler on the parts that still exist.
    /// </summary>
    public void TappedEndMenu(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        isTapped = false;
        if (messageBox != null) Destroy(messageBox.gameObject);
        Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance);
        EnableTapBlocker(false);

        SetTopMenuBackButton();
    }

    /// <summary>
    /// Clears isTapped and lowers the blocker, so the player can edit the name and press OK again.
    /// </summary>
    public void TappedEndMenuErorr(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        isTapped = false;
        if (messageBox != null) Destroy(messageBox.gameObject);
        EnableTapBlocker(false);
        SetTopMenuBackButton();
    }

    /// <summary>
    /// Does nothing when no TapBlocker instance is registered, for example after
    /// DestroyUIPrefabInstance has replaced the dictionary.
    /// </summary>
    public void EnableTapBlocker(bool enable)
    {
        string key = PrefabName.TapBlocker.ToString();

        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(enable);
        }
    }

    //--------------------------------------------------
    // 識別名について
    //---------------------------
    // PartsRootクラスの持つDictionaryには
    // プレハブに定義したルートオブジェクトにアタッチした
    // PartsRootを通してアクセスが可能なオブジェクトの情報が登録されている.
    // このDictionaryに登録する際にKeyとして設定した文字列を識別名と定義する.
    private GarbezaUIParts								inputTextTitle;
    /// <summary>
    /// After setup these labels show fixed text only; they are not read again.
    /// </summary>
    private GarbezaUIParts								inputTextMyId;
    /// <summary>
    /// This label both shows the current name and hosts the editable input component that
    /// ShowInputBox creates.
    /// </summary>
    private GarbezaUIParts								inputTextLabel;
    // 画面構成に使用するプレファブをグループ化して、画面スクリプト側で保持する.
    // プレファブが持つ自身のパーツを階層データとして保持している、
    // PartsRootコンポーネントへの参照.
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    //---------------------------

    /// <summary>
    /// PartsRootDictionaryの初期化時に与えるパラメータ.
    /// プレハブにインスタンスに保持させたい情報が格納されている
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    /// <summary>
    /// 送信ボタンが押された状態か。
    /// </summary>
    private bool isTapped = false;
    /// <summary>
    /// 送信成功したか
    /// </summary>
    private bool m_isSuccess = false;
    /// <summary>
    /// 入力欄に入力された名前
    /// </summary>
    private string inputText = string.Empty; 

    /// <summary>
    /// メッセージボックス
    /// </summary>
    private MirabexCommonMessageBox messageBox = null;
}
