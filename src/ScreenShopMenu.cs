/*
 * Drives the shop top screen. It builds a list of three or four menu rows and sends each row tap
 * to one of four places: the item screen, a stamina dialog, a character box extension dialog or an
 * offer call. FuncInitialize must run first, because it fixes MENU_NUM, and both the prefab init
 * parameters and the label list depend on that count. PartsRootDictionary holds the UI parts by
 * name, shopBox holds the dialog currently open, and isTaped blocks further row taps until a flow
 * ends. While a dialog is up, the title's back button is rewired to a cancel handler and the tap
 * blocker is shown; the handlers that end a flow on this screen restore both.
 */
#region UsingDirectives
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
#endregion

public class ScreenShopMenu : ScreenControllerBase
{
    #region Enums
    /// <summary>
    /// Member names are used as text: ShopTopList plus "_" and a row number forms the row lookup
    /// keys, and TapBlocker is the key the blocker toggle searches for.
    /// </summary>
    public enum PrefabName
    {
        ShopTopList,    //ショップトップメニュー
        TapBlocker,    //タップブロッカー
    };

    /// <summary>
    /// Its names, via ToString, are the PartsRootDictionary keys of parts that already sit in the
    /// screen object; the shown code reads only HomeTitle.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg,
        HomeTitle,
    };

    #endregion

    #region Const
    /// <summary>
    /// The row tapped, turned into a 0-based index, is matched against these values; row 1 maps to
    /// 0, row 4 to 3.
    /// </summary>
    const int SHOP_GO_NO = 0;
    const int STAMINA_GO_NO = 1;
    const int BOX_GO_NO = 2;
    const int OFFER_GO_NO = 3;
    #endregion

    #region Classvariables
    //メニュー数
    int MENU_NUM;
    #endregion

    #region Instancevariables
    /// <summary>
    /// Maps a part name to its root manager, filled both by CreateUIPrefabInstance and by
    /// SetScreenAttachedPrefabsPartsRoot; DestroyUIPrefabInstance swaps in an empty map, so later
    /// lookups miss rather than reach destroyed parts.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Init parameters per created prefab; SetPrefabInitParams uses Add, which throws on a key
    /// already present, so it must not run twice unless DestroyUIPrefabInstance has reset this map.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    private readonly string SCREEN_NAME = "ScreenShopMenu_screen";
    private List<string> menuNameList = new List<string>();
    private List<string> menuLinkList = new List<string>();
    /// <summary>
    /// Row layout in local units: the first row sits at this y, and each following row is
    /// LIST_OFFSET lower.
    /// </summary>
    private float LIST_START_POSITION = 200;
    private float LIST_OFFSET = 140;
    private int itemNo;
    /// <summary>
    /// Box capacity read just before the extension request, so the result dialog can show the
    /// before and after values.
    /// </summary>
    private int nowCharaBox;
    /// <summary>
    /// Set on the first row tap and cleared when a flow ends back on this screen, so repeated taps
    /// cannot open two flows at once.
    /// </summary>
    private bool isTaped = false;
    /// <summary>
    /// The single dialog currently shown; every dialog-creating method overwrites it, and the close
    /// handlers destroy whatever it points to at that moment.
    /// </summary>
    private MirabexCommonMessageBox shopBox;
    #endregion

    #region PublicMethods

    #region Unity
    public void SetPrefabInitParams()
    {
        // MENU_NUM must already be set here, because it is copied as the row count; FuncInitialize
        // sets it before calling CreateUIPrefabInstance.
        PartsRootInitInfo.Add(
            PrefabName.ShopTopList,
            new Dictionary<string, float>() { { "num", MENU_NUM } }
        );
        PartsRootInitInfo.Add(
            PrefabName.TapBlocker,
            new Dictionary<string, float>() { { "depth", 1 } }
        );
    }

    public override bool FuncInitialize()
    {
        // Three fixed rows, plus a fourth offer row under the same condition MakeMenuNameList
        // tests, so menuNameList always has MENU_NUM entries and ShowMenu's index i-1 stays in
        // range.
        MENU_NUM = 3;
        if (Mirabex.Data.UserStatus.canUseNoah && !Mirabex.Data.IsOfferOff()) { MENU_NUM++; }
        LIST_START_POSITION = 200;
        LIST_OFFSET = 140;
        // Prefabs are created and attached parts are registered before any button wiring, since
        // the setters below look parts up by name and skip silently when a name is missing.
        CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();
        SetGlobalMenuDelegate();
        //画面下部中央に「画面スライド導線」テキストを表示
        SetGlobalSlideMessage();

        // Back-button wiring, title text and hiding the switch buttons all act on the HomeTitle
        // part.
        SetTopMenuBackButton();
        SetTopMenuButtonText();
        SetTopMenuSwitchButtonVisible();
        // Labels must exist before ShowMenu, which reads menuNameList by row index.
        MakeMenuNameList();
        ShowMenu();

        //タップブロッカーを削除
        this.EnableScreenBlocker(false);
        return true;
    }
    #endregion

    /// <summary>
    /// Builds the row labels in the same order as the *_GO_NO constants, so row label i matches
    /// what a tap on row i does.
    /// </summary>
    private void MakeMenuNameList()
    {
        menuNameList.Add(Toolbox.SystemText.Get("screen_shopmenu01"));
        menuNameList.Add(Toolbox.SystemText.Get("screen_shopmenu02"));
        menuNameList.Add(Toolbox.SystemText.Get("screen_shopmenu03"));
        menuLinkList.Add("GoItem");
        menuLinkList.Add("Stamina");
        menuLinkList.Add("CharaBox");
        Debug.Log("noah: Shop: canUseNoah=" + Mirabex.Data.UserStatus.canUseNoah + " IsOfferOff=" + Mirabex.Data.IsOfferOff());
        // Same condition as in FuncInitialize; if the two ever differ, the label count and
        // MENU_NUM no longer agree.
        if (Mirabex.Data.UserStatus.canUseNoah && !Mirabex.Data.IsOfferOff()) {
            menuNameList.Add(Toolbox.SystemText.Get("screen_help02"));
            menuLinkList.Add("GoOffer");
        }
    }

    //プレハブのインスタンス生成
    public void CreateUIPrefabInstance()
    {
        //初期化情報を設定
        SetPrefabInitParams();

        // The keys are copied to an array before the loop, so the map is not enumerated while the
        // utility works with the parts map.
        ScreenShopMenu.PrefabName[] prefabNameArray = this.PartsRootInitInfo.Keys.ToArray();
        foreach (ScreenShopMenu.PrefabName name in prefabNameArray)
        {
            string prefabName = name.ToString();
            // Each prefab is created by its enum name, with its parameter set, and is expected to
            // be registered into PartsRootDictionary by the utility.
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, this.PartsRootInitInfo[name], this.PartsRootDictionary, false);
        }
        // Starts with no dialog open, so the close and cancel handlers have nothing to destroy.
        shopBox = null;
    }

    //画面に備わるUIオブジェクトとそのルートクラスを画面クラスのルートクラスにセットする（起動時１回）
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        //画面オブジェクトを取得
        GameObject ui_root = GameObject.Find(SCREEN_NAME);
        // If the screen root or its config is missing, nothing is registered, and every later
        // lookup of an attached part simply finds no key.
        if (ui_root != null)
        {
            GarbezaSceneConfig script = ui_root.GetComponent<GarbezaSceneConfig>();

            if (script != null)
            {
                //画面オブジェクト内のUIオブジェクトを走査
                foreach (var list in script.objLists)
                {
                    // Each entry's UI is reached through a descendant named "PartsRoot"; entries
                    // without one, or without a manager on it, are skipped.
                    Transform child = GarbezaUIUtility.FindChildRecursively(list.Value.transform, "PartsRoot");

                    if (child != null)
                    {
                        MirabexUIPartsRootManager partsRoot = child.GetComponent<MirabexUIPartsRootManager>();

                        if (partsRoot != null)
                        {
                            partsRoot.StartUpInit(true);
                            // Registered under the config list's key, which is the same string the
                            // setters build from AttachedPrefabName, such as "HomeTitle".
                            PartsRootDictionary.Add(list.Key, partsRoot);
                        }
                        else
                        {
                        }
                    }
                }
            }
        }
        else
        {
        }
    }

    //メニュー一覧を表示
    public void ShowMenu()
    {
        // Rows are numbered from 1. For example, with LIST_START_POSITION 200 and LIST_OFFSET 140,
        // rows 1 to 4 land at y 200, 60, -80 and -220.
        for (int i = 1; i <= MENU_NUM; i++)
        {
            string attachedPrefabName = PrefabName.ShopTopList.ToString() + "_" + i.ToString();

            if (this.PartsRootDictionary.ContainsKey(attachedPrefabName))
            {
                this.PartsRootDictionary[attachedPrefabName].transform.localPosition = new Vector2(0, (LIST_START_POSITION - (LIST_OFFSET * (i - 1))));
                this.PartsRootDictionary[attachedPrefabName].SetChildText("UILabel", menuNameList[i-1]);
                // The badge is always hidden, and the ListBoard button of every row shares one
                // handler, which tells rows apart by the parent part's name.
                this.PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("badge", false);
                GarbezaUICommonButton button = this.PartsRootDictionary[attachedPrefabName].GetButtonComponent("ListBoard");

                if (button != null)
                {
                    button.OnTapDelegate = TappedListButton;
                }
            }
        }
        // Rows are shown only in a second pass, after every row has been placed, labelled and
        // wired; unlike the first pass, this one does not check that the key exists.
        for (int i = 1; i <= MENU_NUM; i++)
        {
            string attachedPrefabName = PrefabName.ShopTopList.ToString() + "_" + i.ToString();
            this.PartsRootDictionary[attachedPrefabName].SetActive(true);
        }
    }

    //メニューボタンが押された際のデリゲート
    public void SetGlobalMenuDelegate()
    {
        // If the factory instance is absent, neither the teardown delegate nor the slide text is
        // set.
        GlobalMenuFactory global_menu_factory = GlobalMenuFactory.instance;

        if (global_menu_factory != null)
        {
            //グローバルメニュー生成インスタンスにメニューボタンが押された際のデリゲートをセットする
            global_menu_factory.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
        }
    }

    //画面スライド時に表示するテキストのテキストIDを変更する場合に使用
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory global_menu_factory = GlobalMenuFactory.instance;

        if (global_menu_factory != null)
        {
            global_menu_factory.SetSlideMenuTextId("shop_scroll_01");
        }
    }

    //プレハブのインスタンスの破棄
    public void DestroyUIPrefabInstance()
    {
        // Each registered part is destroyed, both created prefabs and attached screen parts.
        foreach (KeyValuePair<string, MirabexUIPartsRootManager> pair in this.PartsRootDictionary)
        {
            pair.Value.DestroyUIObject();
        }
        // Unity's bool test on an Object is false for a destroyed object as well as for null, so a
        // dialog that was already closed is not destroyed again.
        if (shopBox)
        {
            Destroy(shopBox.gameObject);
        }

        // New maps rather than Clear, so the next SetPrefabInitParams can Add without
        // duplicate-key errors.
        this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    }

    private void TappedListButton(GameObject goObj)
    {
        // Ignores taps while a flow is in progress; each branch below either leaves the flag set
        // until its flow finishes or clears it at once.
        if (isTaped) { return; }
        isTaped = true;
        // The tapped object is the ListBoard button, and its parent holds the row's manager, whose
        // name carries the row number.
        MirabexUIPartsRootManager itemUIList = goObj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
        if (itemUIList != null)
        {
            int no = MirabexUIUtility.ExtractNameToInt(itemUIList.GetName());
            // Converts the 1-based row number to the 0-based constants; for example, a number of 3
            // gives BOX_GO_NO.
            itemNo = no - 1;
            switch (itemNo)
            {
                case SHOP_GO_NO:
                    GoItemMenu();
                    break;

                case STAMINA_GO_NO:
                    CreateStaminaWindow();
                    // Stamina and box flows open a dialog here, so the back button becomes a
                    // cancel button and the blocker covers the list until the dialog closes.
                    SetTopCancelButton();
                    EnableScreenBlocker(true);
                    break;
                case BOX_GO_NO:
                    CheckExexCharaBox();
                    SetTopCancelButton();
                    EnableScreenBlocker(true);
                    break;
                case OFFER_GO_NO:
                    GoOffer();
                    break;
                default:
                    // An unknown row releases the guard at once, so the list stays usable.
                    isTaped = false;
                    break;
            }
        }
    }

    //トップメニュー背面の「戻る」ボタン設定
    public void SetTopMenuBackButton()
    {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(attachedPrefabName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");

            if (button != null)
            {
                // Restores the normal back action; the cancel and close paths call this again to
                // undo SetTopCancelButton.
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
            else { }
        }
        else { }
    }

    //トップメニュー背面の「戻る」ボタンタップ時の挙動
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Parts are destroyed before the switch, so nothing from this screen outlives the move to
        // the home screen.
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenHome", null, null, true, false);
    }

    //トップメニュー背面のラベル設定
    public void SetTopMenuButtonText()
    {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(attachedPrefabName))
        {
            PartsRootDictionary[attachedPrefabName].SetChildTextId("TitleText", "screen_shopmenu_titile01");
        }
        else { }
    }

    //トップメニューボタンのキャンセル処理
    public void SetTopCancelButton()
    {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(attachedPrefabName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");

            if (button != null)
            {
                // Replaces the back action while a dialog is open, so the back button closes the
                // dialog instead of leaving the screen.
                button.OnTapDelegate = TappedButtonCancel;
            }
            else { }
        }
        else { }
    }

    //トップメニュー背面のキャンセルボタンタップ時の挙動
    private void TappedButtonCancel(GameObject obj)
    {
        // Undoes what CreatePopup registered: fade registration, TopGUI membership, then the
        // object itself. It then gives the back button its normal action, hides the blocker and
        // accepts row taps again.
        if (shopBox != null)
        {
            Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
            UI.RemoveObject("TopGUI", shopBox.gameObject);
            DestroyObject(shopBox.gameObject);
        }
        SetTopMenuBackButton();
        this.EnableScreenBlocker(false);
        isTaped = false;
    }

    public void SetTopMenuSwitchButtonVisible()
    {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(attachedPrefabName))
        {
            // Both system button objects on the title part are hidden while this screen is active.
            PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
        else { }
    }

    public void GoItemMenu()
    {
        // Any dialog still open is destroyed first, since this path can start from the no-stone
        // dialog.
        if (shopBox != null)
        {
            Destroy(shopBox.gameObject);
        }
        // The server parameter is parsed as an integer; a value below 1 runs the user-info request
        // and possible age check, and any other value skips straight to the item screen. int.Parse
        // throws if the text is not a number.
        if (int.Parse(Mirabex.Data.Static.ServerSystemParam.getParam("shop_close")) < 1) {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.GetUserInfo, true);
            Toolbox.NetworkManager.SetParam_GetUserInfo();
            StartCoroutine(Toolbox.NetworkManager.Connect(
              (endCode) =>
              {
                  // The age popups appear when the refreshed status asks for an age check or
                  // carries a positive payment limit; otherwise the item screen opens directly.
                  if (Mirabex.Data.UserStatus.DoCheckAge || Mirabex.Data.UserStatus.PaymentLimit > 0)
                  {
                      this.CheckAgePopup1();
                  }
                  else
                  {
                      GoItemScreen();
                  }
              }
          ));
        }
        else
        {
            GoItemScreen();
        }
    }

    private void GoItemScreen()
    {
        // Passes DestroyUIPrefabInstance with the switch request, so this screen's parts can be
        // torn down as part of it.
        Toolbox.UIManager.SetNextScreen("ScreenItemMenu", DestroyUIPrefabInstance,null,false,true);
    }
    private void CheckAgePopup1()
    {
        // Two-button popup. The first button closes this popup, posts PaymentSetAge with 0, and
        // shows CheckAgePopup2 when the reply arrives. The second posts PaymentSetAge with 20 and
        // then opens the item screen.
        this.CreatePopup(
            Toolbox.SystemText.Get("sys_msg_0035")
            ,Toolbox.SystemText.Get("sys_msg_0029")
            ,Toolbox.SystemText.Get("lbl_btn_0001")
            ,(GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                // The close steps mirror CreatePopup's setup in reverse; shopBox still points at
                // this popup because nothing else has replaced it yet.
                Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
                UI.RemoveObject("TopGUI", shopBox.gameObject);
                DestroyObject(shopBox.gameObject);
                this.EnableScreenBlocker(false);
                Toolbox.NetworkManager.Setup(NetworkManager.Type.PaymentSetAge, true);
                Toolbox.NetworkManager.SetParam_PaymentSetAge(0);
                StartCoroutine(Toolbox.NetworkManager.Connect(
                    (endCode) =>
                    {
                        this.CheckAgePopup2();
                    }
                ));
            }
            ,Toolbox.SystemText.Get("lbl_btn_0000")
            ,(GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                Toolbox.NetworkManager.Setup(NetworkManager.Type.PaymentSetAge, true);
                Toolbox.NetworkManager.SetParam_PaymentSetAge(20);
                StartCoroutine(Toolbox.NetworkManager.Connect(
                    (endCode) =>
                    {
                        GoItemScreen();
                    }
                ));
            });
    }
    private void CheckAgePopup2()
    {
        // Two-button popup: the first button leads to CheckAgePopup3 and the second to
        // CheckAgePopup4, each after closing this popup.
        this.CreatePopup(
            Toolbox.SystemText.Get("sys_msg_0035")
            , Toolbox.SystemText.Get("sys_msg_0030")
            , Toolbox.SystemText.Get("lbl_btn_0000")
            , (GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
                UI.RemoveObject("TopGUI", shopBox.gameObject);
                DestroyObject(shopBox.gameObject);
                this.EnableScreenBlocker(false);
                this.CheckAgePopup3();
            }
            , Toolbox.SystemText.Get("lbl_btn_0001")
            , (GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
                UI.RemoveObject("TopGUI", shopBox.gameObject);
                DestroyObject(shopBox.gameObject);
                this.EnableScreenBlocker(false);
                this.CheckAgePopup4();
            });
    }
    private void CheckAgePopup3()
    {
        // Remaining amount is the limit minus this month's amount; for example, limit 5000 and
        // month 3200 gives 1800. It is shown as 0 if negative, while the close check still tests
        // the raw value.
        var pay = Mirabex.Data.UserStatus.PaymentLimit - Mirabex.Data.UserStatus.PaymentMonth;
        string msgText = string.Format(Toolbox.SystemText.Get("sys_msg_0032")
            ,Mirabex.Data.UserStatus.PaymentLimit
            ,(pay > 0)? pay:0);
        this.CreatePopup(
            Toolbox.SystemText.Get("sys_msg_0035")
            , msgText
            , Toolbox.SystemText.Get("lbl_btn_0010")
            , (GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
                UI.RemoveObject("TopGUI", shopBox.gameObject);
                DestroyObject(shopBox.gameObject);
                this.EnableScreenBlocker(false);
                // Zero or less remaining leads to CheckAgePopup5, which ends the flow on this
                // screen; otherwise the item screen opens.
                if (pay <= 0){
                    this.CheckAgePopup5();
                }else{
                    GoItemScreen();
                }
            }
            , string.Empty
            , null
            );
    }
    private void CheckAgePopup4()
    {
        // One-button popup: CreatePopup adds the second button only when its callback is not null,
        // and here it is null.
        this.CreatePopup(
            Toolbox.SystemText.Get("sys_msg_0035")
            , Toolbox.SystemText.Get("sys_msg_0031")
            , Toolbox.SystemText.Get("lbl_btn_0010")
            , (GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
                UI.RemoveObject("TopGUI", shopBox.gameObject);
                DestroyObject(shopBox.gameObject);
                this.EnableScreenBlocker(false);
                // This closing path ends the flow here, so it restores the back button and
                // releases the row tap guard as well as the blocker.
                SetTopMenuBackButton();
                this.isTaped = false;
            }
            , string.Empty
            , null
            );
    }
    private void CheckAgePopup5()
    {
        // Same single-button, flow-ending close as CheckAgePopup4, shown when nothing remains
        // under the payment limit.
        this.CreatePopup(
            Toolbox.SystemText.Get("sys_msg_0035")
            , Toolbox.SystemText.Get("sys_msg_0033")
            , Toolbox.SystemText.Get("lbl_btn_0010")
            , (GameObject obj, MirabexCommonMessageBox messageBox) =>
            {
                Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
                UI.RemoveObject("TopGUI", shopBox.gameObject);
                DestroyObject(shopBox.gameObject);
                this.EnableScreenBlocker(false);
                SetTopMenuBackButton();
                this.isTaped = false;
            }
            , string.Empty
            , null
            );
    }
    public void CreateStaminaWindow()
    {
        // If a window with this name is already found, it is reused with its buttons reset instead
        // of a second copy being created.
        GameObject staninaStartobj = GameObject.Find("StaminaStartWindow");
        if (staninaStartobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow",frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                // MirabexMessageButtonState is a struct, since its fields are assigned before any
                // initialisation. Each Add therefore stores a copy, so refilling stabody for the
                // next button leaves the earlier entry unchanged.
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;
                
                string desctext = Toolbox.SystemText.Get("lbl_shop_0001");
                stabody.buttonText = "lbl_btn_0001";
                stabody.buttonTap = this.TapWindowDestroy;
                buttonlabel.Add(stabody);
                // はい
                stabody.buttonText = "lbl_btn_0000"; 
                // The button labelled lbl_btn_0000 runs the stamina checks, and the other button
                // only closes the window.
                stabody.buttonTap = this.CheckStaminaRecovery;
                buttonlabel.Add(stabody);

                shopBox.SetMessageBoxTitleFromID("lbl_shop_0007");
                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = staninaStartobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            { 
                shopBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// Checks run in order: stamina already at maximum, then no orbs, and only then the purchase
    /// request, so a full bar is reported even when orbs are zero.
    /// </summary>
    public void CheckStaminaRecovery(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (shopBox != null)
        {
            // The confirm dialog is destroyed before any result window is created, so shopBox can
            // take the next window.
            Destroy(shopBox.gameObject);
        }
        int orbNum = Mirabex.Data.UserStatus.GetOrbNum();
        int staNum = Mirabex.Data.UserStatus.Stamina;
        int staMax = Mirabex.Data.UserStatus.StaminaMax;
        if (staNum >= staMax)
        {
            CreateStaminaMaxWindow();
        }
        else if (orbNum <= 0)
        {
            //  ストーンが無い場合はストン不足扱い
            CreateNoExistStoneWindow();
        }
        else if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopStaminaMax, true);
            Toolbox.NetworkManager.SetParam_ShopStaminaMax();

            // The request is run on the network manager's coroutine, and its end code is handed to
            // CreateStaminaRecoveryWindow, which shows the result window without reading it.
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateStaminaRecoveryWindow));

        }
        else
        {
        }

    }

    /// <summary>
    /// Shown when stamina is at or above its maximum; its only button closes it through
    /// TapWindowDestroy.
    /// </summary>
    public void CreateStaminaMaxWindow()
    {
        GameObject staninaMaxobj = GameObject.Find("StaminaMaxWindow");
        if (staninaMaxobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaMaxWindow", frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;


                string desctext = Toolbox.SystemText.Get("lbl_shop_0002");
                stabody.buttonText = "lbl_btn_0010";
                stabody.buttonTap = this.TapWindowDestroy;
                buttonlabel.Add(stabody);


                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = staninaMaxobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            {
                shopBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// The end code is accepted for the Connect callback signature, but the window text is the same
    /// whatever its value.
    /// </summary>
    public void CreateStaminaRecoveryWindow(NetworkTaskBase.EndCode endCode)
    {
        GameObject staninaRecoveryobj = GameObject.Find("StaminaRecovery");
        if (staninaRecoveryobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaRecovery", frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;

                string desctext = Toolbox.SystemText.Get("lbl_shop_0003");
                stabody.buttonText = "lbl_btn_0010";
                stabody.buttonTap = this.TapWindowDestroy;
                buttonlabel.Add(stabody);

                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = staninaRecoveryobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            {
                shopBox.ButtonReset();
            }
        }
            
    }

    /// <summary>
    /// Compares the user's box capacity with the server's maximum; for example, 100 against a
    /// server value of 100 shows the no-extension window, while 99 offers the extension.
    /// </summary>
    public void CheckExexCharaBox()
    {
        int nowBoxMax = Mirabex.Data.UserStatus.MaxMonsterBoxNum;
        int svrBoxMax = Mirabex.Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.characterbox_max);
        if (nowBoxMax >= svrBoxMax)
        {
            CreateNoAddCharaBoxWindow();
        }
        else
        {
            CreateCharaBoxWindow();
        }
    }

    /// <summary>
    /// Confirm dialog: the button labelled lbl_btn_0000 goes to CheckCharaBoxAdd, and the other
    /// closes the dialog.
    /// </summary>
    public void CreateCharaBoxWindow()
    { 
        GameObject charaBoxobj = GameObject.Find("CharaBoxWindow");
        if (charaBoxobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("CharaBoxWindow", frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;

                string desctext = Toolbox.SystemText.Get("lbl_shop_0005");
                stabody.buttonText = "lbl_btn_0001";
                stabody.buttonTap = this.TapWindowDestroy;
                buttonlabel.Add(stabody);

                stabody.buttonText = "lbl_btn_0000";
                stabody.buttonTap = this.CheckCharaBoxAdd;
                buttonlabel.Add(stabody);

                shopBox.SetMessageBoxTitleFromID("lbl_shop_0008");
                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = charaBoxobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            {
                shopBox.ButtonReset();
            }
        }            
    }

    /// <summary>
    /// The orb check comes before the request, so an empty balance shows the no-stone window and no
    /// request is sent.
    /// </summary>
    public void CheckCharaBoxAdd(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (shopBox != null)
        {
            Destroy(shopBox.gameObject);
        }
        int orbNum = Mirabex.Data.UserStatus.GetOrbNum();
        if (orbNum <= 0) 
        {
            //  ストーンが無い場合はストン不足扱い
            CreateNoExistStoneWindow();
        }
        else
        {
            // The capacity is captured before the request, so CharaBoxAdd can compare it with the
            // value read after the reply.
            this.nowCharaBox = Mirabex.Data.UserStatus.MaxMonsterBoxNum;

            if (Toolbox.NetworkManager)
            {
                Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopBoxExt, true);
                Toolbox.NetworkManager.SetParam_ShopBoxExt();
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CharaBoxAdd));
            }
            else
            {
            }
        }
    }

    public void CharaBoxAdd(NetworkTaskBase.EndCode endCode)
    {
        GameObject charaBoxAddobj = GameObject.Find("CharaBoxAddWindow");
        if (charaBoxAddobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("CharaBoxAddWindow", frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;

                string desctext = Toolbox.SystemText.Get("lbl_shop_0006");
                // The placeholders are filled with the earlier snapshot and the value read now;
                // for example, 50 before and 55 after turns the text into a 50-to-55 message.
                desctext = desctext.Replace("%boxNumBefore%", this.nowCharaBox.ToString() );
                desctext = desctext.Replace("%boxNumAfter%", Mirabex.Data.UserStatus.MaxMonsterBoxNum.ToString());
                stabody.buttonText = "lbl_btn_0010";
                stabody.buttonTap = this.TapWindowDestroy;
                buttonlabel.Add(stabody);

                shopBox.SetMessageBoxTitleFromID("lbl_shop_0008");
                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = charaBoxAddobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            {
                shopBox.ButtonReset();
            }
        }
    }
    /// <summary>
    /// Shown when capacity has reached the server maximum; a single button closes it.
    /// </summary>
    public void CreateNoAddCharaBoxWindow()
    {
        GameObject NoCharaBoxobj = GameObject.Find("CreateNoAddCharaBoxWindow");
        if (NoCharaBoxobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateNoAddCharaBoxWindow", frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;

                string desctext = Toolbox.SystemText.Get("lbl_shop_0004");
                stabody.buttonText = "lbl_btn_0010";
                stabody.buttonTap = this.TapWindowDestroy;
                buttonlabel.Add(stabody);

                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = NoCharaBoxobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            {
                shopBox.ButtonReset();
            }
        }
    }
    /// <summary>
    /// Ends a stamina or box flow: the dialog is closed, the back button and blocker are restored,
    /// and row taps are accepted again.
    /// </summary>
    public void TapWindowDestroy(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (shopBox != null)
        {
            Destroy(shopBox.gameObject);
            Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
        }
        SetTopMenuBackButton();
        EnableScreenBlocker(false);
        isTaped = false;
    }

    /// <summary>
    /// Leaves isTaped set, because control goes on to GoItemMenu and its item-screen flow rather
    /// than back to the list.
    /// </summary>
    public void TapGoItemMenu(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (shopBox != null)
        {
            Destroy(shopBox.gameObject);
            Toolbox.ScreenSlideManager.RemoveFadeParts(shopBox.gameObject);
        }
        EnableScreenBlocker(false);
        GoItemMenu();
    }
    /// <summary>
    /// Shown when no orbs are left; its only button goes to TapGoItemMenu instead of just closing.
    /// </summary>
    public void CreateNoExistStoneWindow()
    {
        GameObject noExistBoxobj = GameObject.Find("NoExistStoneWiondow");
        if (noExistBoxobj == null)
        {
            GameObject frontGUI = Toolbox.UIManager.GetPanel("FrontGUI", false);
            shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("NoExistStoneWiondow", frontGUI);
            if (shopBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState stabody;

                string desctext = Toolbox.SystemText.Get("lbl_battle_0005");
                stabody.buttonText = "lbl_btn_0010";
                stabody.buttonTap = this.TapGoItemMenu;
                buttonlabel.Add(stabody);

                shopBox.SetMessageBoxMessageFromText(desctext);
                shopBox.SetMessageBoxButtonFromID(buttonlabel.ToArray());
                shopBox.TransformRoot.transform.localPosition = new Vector2(shopBox.TransformRoot.transform.localPosition.x, shopBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            shopBox = noExistBoxobj.GetComponent<MirabexCommonMessageBox>();
            if (shopBox != null)
            {
                shopBox.ButtonReset();
            }
        }
    }

    //タップブロッカーのオンオフ
    public void EnableScreenBlocker(bool enable)
    {
        string attachedPrefabName = PrefabName.TapBlocker.ToString();
        // Does nothing when the blocker part is not registered, for example after
        // DestroyUIPrefabInstance has emptied the map.
        if (this.PartsRootDictionary.ContainsKey(attachedPrefabName))
        {
            this.PartsRootDictionary[attachedPrefabName].SetActive(enable);
        }
    }
    #endregion

    public void GoOffer()
    {
        // The offer call runs and the guard is cleared at once, since this branch opens no dialog
        // on this screen.
        NoahUnity.Noah.Instance.Offer(Mirabex.Data.UserStatus.UserId, NoahUnity.Noah.Orientation.Portrait);
        isTaped = false;
    }
    public void CreatePopup(string popupTitleText, string popupMessageText, string popupButtonText, Action<GameObject, MirabexCommonMessageBox> callback = null, string popupButtonText2 = "", Action<GameObject, MirabexCommonMessageBox> callback2 = null)
    {
        // Unlike the window methods, this always creates a new "Popup" box, and its title, message
        // and buttons are given as ready text rather than text IDs.
        shopBox = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI", false));
        shopBox.SetMessageBoxMessageFromText(popupMessageText);
        shopBox.SetMessageBoxTitleFromText(popupTitleText);
        List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonlabel = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

        MirabexCommonMessageBox.MirabexMessageButtonState stabody;
        stabody = new MirabexCommonMessageBox.MirabexMessageButtonState();
        stabody.buttonText = popupButtonText;
        stabody.buttonTap = callback;
        buttonlabel.Add(stabody);
        // A second button is added only when its callback is given, so passing string.Empty and
        // null gives a one-button popup.
        if (callback2 != null)
        {
            stabody.buttonText = popupButtonText2;
            stabody.buttonTap = callback2;
            buttonlabel.Add(stabody);
        }
        shopBox.SetMessageBoxButtonFromText(buttonlabel.ToArray());
        // The popup takes over the back button and blocker and is registered with TopGUI and the
        // slide fade. Each close handler undoes these three in reverse order.
        SetTopCancelButton();
        EnableScreenBlocker(true);
        UI.AddObject("TopGUI", shopBox.gameObject, true, true);
        Toolbox.ScreenSlideManager.AddFadeParts(shopBox.gameObject);
    }
}
