/*
 * Runs the deck-choice screen shown before a quest. It fills PartsRootDictionary with part roots,
 * both prefabs it creates and parts already placed in the scene. It lays the deck pages side by
 * side for horizontal swiping and fills each page with card icons, total HP and attack per
 * attribute. FuncInitialize must run first because SetSlideObject creates SlideManager, which
 * later steps and every tap handler read. FuncExec then watches SlideManager.selectedObjectNum,
 * copies it into UserStatus.UsingDeckId, and refreshes the arrows and the decide button. Decide
 * either leaves for a multiplayer list or runs ConnectQuestStart, and DestroyUIPrefabInstance is
 * called or passed as the callback on each way out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ScreenQuestDeck : ScreenControllerBase
{
    public const float EXP_GAUGE_FRAME      = 99;
    public const float STAMINA_GAUGE_FRAME	= 99;

    /// <summary>
    /// Records which deck-change arrow UpdateDeckChangeArrowState last hid: Left at the first deck,
    /// Right at the last, Center when both are shown. Center is first, so it is also the default
    /// before any update.
    /// </summary>
    public enum Angle
    {
        Center,
        Left,
        Right,
    }

    /// <summary>
    /// Keys for part roots already placed in the scene. They are looked up through ToString(), so
    /// each name has to equal a key in the scene config's objLists for the buttons and texts on
    /// that part to be wired.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg,
        HomeTitle,
        Deck,
    }

    /// <summary>
    /// Prefabs created at run time from PartsRootInitInfo. ShowPrefab, HidePrefab and the deck code
    /// build lookup keys from these names, such as DeckMember_3 for the third deck page.
    /// </summary>
    public enum PrefabName
    {
        DeckMember,
        TapBlocker,
    }

    /// <summary>
    /// Bounds the page loops and the right-arrow clamp, marks the last page for the arrow state,
    /// and is the "num" parameter given to the DeckMember prefab.
    /// </summary>
    public const int DECK_NUM               = 5;
    public const float BOTTOM_TEXT_SLIDE_SPEED = 1;

    /// <summary>
    /// Set true only as the last step of FuncInitialize, so IsInit stays false if any earlier step
    /// throws.
    /// </summary>
    private bool isInit = false;
    public MirabexUISlideManager SlideManager;
    
    /// <summary>
    /// Compared in UpdateDeckChangeArrowState to decide whether a hidden arrow must be shown again
    /// after the user leaves an end page.
    /// </summary>
    public Angle DisabledArrow;
    /// <summary>
    /// Slide index seen on the previous FuncExec. A different current value is how a swipe or arrow
    /// tap is detected.
    /// </summary>
    public int beforeSelectedDeckNum;

    /// <summary>
    /// Copy of UsingDeckId taken on entry, before FuncExec overwrites UsingDeckId on each deck
    /// change.
    /// </summary>
    public int startSelectedDeckNum;

    /// <summary>
    /// Scratch sums that SetAttributeAttack adds into. SetUserDeck zeroes them for each deck page,
    /// so after it finishes they hold the totals of the last page filled.
    /// </summary>
    public int redTotal;
    public int blueTotal;
    public int greenTotal;
    public int purpleTotal;
    public int yellowTotal;

    /// <summary>
    /// Holds either the box returned by CreateErrorMessage in ConnectQuestStart or the quest error
    /// window. CreateUIPrefabInstance and DestroyUIPrefabInstance destroy whichever is present.
    /// </summary>
    private MirabexCommonMessageBox questErrorMesBox;

    /// <summary>
    /// The one-button popup from ShowMessage. DestroyPopupWindow destroys it and nulls the field.
    /// </summary>
    private MirabexCommonMessageBox popupWindow;

    /// <summary>
    /// Every part root the screen touches, keyed by prefab or scene name. Most methods check
    /// ContainsKey first, so a missing part just skips that step.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>
    /// Start parameters per runtime prefab. It is filled by SetPrefabInitParams and emptied again
    /// by DestroyUIPrefabInstance.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    
    /// <summary>
    /// Guards TappedDeckDecideButton so a second tap cannot start another save or screen change.
    /// DisableUIInput clears it, while RestoreUIInput and DestroyUIPrefabInstance set it again.
    /// </summary>
    private bool canDecide = true;    

    /// <summary>
    /// Uses Dictionary.Add, so calling it again without emptying PartsRootInitInfo throws
    /// ArgumentException for a duplicate key. DestroyUIPrefabInstance swaps in an empty dictionary,
    /// which lets a later CreateUIPrefabInstance call this again.
    /// </summary>
    public void SetPrefabInitParams()
    {
        PartsRootInitInfo.Add(
            PrefabName.DeckMember,
            new Dictionary<string, float> {
                {"num",     DECK_NUM},
            }
        );

        // TapBlocker starts with depth 1. EnableTapBlocker turns it on and off around the message
        // popup.
        PartsRootInitInfo.Add(
            PrefabName.TapBlocker,
            new Dictionary<string, float> {
                {"depth",   1},
            }
        );
    }
    /// <summary>
    /// Order matters. Part roots must be registered before the button and text setters look them
    /// up. SetSlideObject creates SlideManager, which ShowDeck, SetDeckPageInfoPartsPosition, the
    /// beforeSelectedDeckNum copy and the arrow update all read. Returns true once everything is
    /// set up.
    /// </summary>
    public override bool FuncInitialize()
    {
        // Clears the screen-slide flag before any parts are built.
        Toolbox.ScreenSlideManager.IsSlide = false;
        
        // パーツ生成
        CreateUIPrefabInstance();

        // パネルにアタッチされたプレハブを取得
        SetScreenAttachedPrefabsPartsRoot();
        SetGlobalMenuDelegate();
        SetGlobalSlideMessage();

        startSelectedDeckNum = Mirabex.Data.UserStatus.UsingDeckId;

        // ウィンドウ初期化
        SetTopMenuBackButton();                 // 遷移元へ戻る
        SetTopMenuSwitchButtonVisible();        // デッキメニュー→進化合成画面へ遷移するボタンの表示設定
        SetTopMenuButtonText();                 // デッキメニュー→進化合成画面へ遷移するボタンのテキスト

        SetDeckDecideButton();                  // このデッキで出かけるボタン
        SetProvisionButton();                   // 「補給」ボタン
        SetPasswordButton();                    // 「パスワード」ボタン

        InitDeckSelectButton();                 // デッキ切り替えボタン(上スワイプと同じ動き)

        // 表示の初期化
        SetQuestName();                         // クエスト名
        SetProvisionText();                     // 「通常補給」
        SetPasswordText();                      // 「不明」

        SetSlideObject();                       // スワイプパーツの登録
        // Sets selectedObjectNum from UsingDeckId, so the swipe opens on the deck the user last
        // chose.
        ShowDeck();                             // 選択されたデッキを見せる(未補正)
        SetUserDeck();                          // デッキ内容セット

        // デッキ切り替えページ番号の位置
        SetDeckPageInfoPartsPosition();
        // スワイプの前回の位置保管
        beforeSelectedDeckNum = SlideManager.selectedObjectNum;

        // DisabledArrow is still Center here, so this only hides the left arrow on deck 1 or the
        // right arrow on the last deck.
        UpdateDeckChangeArrowState();
        
        UpdateDecideButtonState();

        isInit = true;

        return true;
    }

    public bool IsInit()
    {
        return isInit;
    }

    /// <summary>
    /// パーツ生成（プレハブ→オブジェクト化）
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // Fills PartsRootInitInfo first. The loop reads its keys into an array and passes each
        // name, its parameter table and PartsRootDictionary to the utility.
        SetPrefabInitParams();

        // パネルにアタッチされたプレハブから、パーツが必要なオブジェクトを特定する。
        // パーツが必要なオブジェクトはより、パーツの情報が必要。

        PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();

        foreach(PrefabName prefabName in keys)
        {
            string name = prefabName.ToString();

            MirabexUIUtility.CreateUIPrefabInstance(name, PartsRootInitInfo[prefabName], PartsRootDictionary);
        }

        // Clears any error box left over from an earlier quest-start attempt.
        if (questErrorMesBox != null)
        {
            Destroy(questErrorMesBox.gameObject);
            questErrorMesBox = null;
        }
    }

    ///
    /// パーツ消滅
    ///
    public void DestroyUIPrefabInstance()
    {
        // Swiping is stopped before the part roots it moves are destroyed.
        SlideManager.canSlide = false;

        foreach (KeyValuePair<string, MirabexUIPartsRootManager> kvp in PartsRootDictionary)
        {
            kvp.Value.DestroyUIObject();
        }
        // Fresh empty dictionaries, so a later init can run SetPrefabInitParams and the
        // registration Adds again without duplicate-key errors.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

        if( questErrorMesBox != null ) {
            Destroy( questErrorMesBox.gameObject );
            questErrorMesBox = null;
        }

        DestroyPopupWindow();

        // Resets the decide guard so the screen accepts a decide tap again when it is built next
        // time.
        canDecide = true;
    }

    /// <summary>
    /// Called when decide is accepted. It clears canDecide, stops swiping, removes the back
    /// button's tap delegate, disables both arrows and deactivates the global menu buttons.
    /// </summary>
    public void DisableUIInput()
    {
        canDecide = false;

        // スワイプを止める
        SlideManager.canSlide = false;
        
        // スワイプボタンを止める
        DisableTopMenuBackButton();

        DisableDeckSelectButtonLeft();
        DisableDeckSelectButtonRight();
        
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if( gmf != null ) {
            gmf.SetButtonActive( false );
        }
    }

    /// <summary>
    /// Reverses DisableUIInput after a failed deck save. It puts back the tap delegate and clears
    /// the Disable flags on the back button and both arrows. It also turns the loading display back
    /// on, which ConnectQuestStart switched off.
    /// </summary>
    private void RestoreUIInput()
    {
        canDecide = true;
        SlideManager.canSlide = true;

        // Needed because DisableTopMenuBackButton set the delegate to null. Setting Disable back
        // to false alone would leave a button that does nothing.
        SetTopMenuBackButton();
        string titleName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(titleName))
        {
            GarbezaUICommonButton backBut = PartsRootDictionary[titleName].GetButtonComponent("BackButton");
            if (backBut != null)
                backBut.Disable = false;
        }

        string deckName = AttachedPrefabName.Deck.ToString();
        if (PartsRootDictionary.ContainsKey(deckName))
        {
            foreach (string butName in new string[] { "UIButtonLeft", "UIButtonRight" })
            {
                GarbezaUICommonButton but = PartsRootDictionary[deckName].GetButtonComponent(butName);
                if (but != null)
                    but.Disable = false;
            }
        }

        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if( gmf != null ) {
            gmf.SetButtonActive( true );
        }

        Toolbox.NowLoadingManager.SetEnableNowLoading(true);
    }

    /// <summary>
    /// パネルにアタッチされたパーツのルート取得
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // If the screen object or its GarbezaSceneConfig is missing, nothing is registered. Every
        // later HomeTitle or Deck lookup then does nothing.
        GameObject screen = GameObject.Find("ScreenQuestDeck_screen");

        if (screen != null)
        {
            GarbezaSceneConfig psc = screen.GetComponent<GarbezaSceneConfig>();
            if (psc != null)
            {
                foreach (KeyValuePair<string,GameObject> kvp in psc.objLists)
                {
                    // Each object in objLists is searched recursively for a child named PartsRoot
                    // and registered under its objLists key. Add throws if that key is already in
                    // PartsRootDictionary.
                    Transform pRoot = GarbezaUIUtility.FindChildRecursively(kvp.Value.transform, "PartsRoot");

                    if (pRoot != null)
                    {
                        MirabexUIPartsRootManager ipm = pRoot.GetComponent<MirabexUIPartsRootManager>();

                        if (ipm != null)
                        {
                            ipm.StartUpInit(true);
                            PartsRootDictionary.Add(kvp.Key, ipm);
                        }
                    }
                }
            }
        }
    }

    public void SetGlobalMenuDelegate()
    {
        // ゴシックタップでのUIパーツ破棄を登録
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;

        if (gmf != null)
        {
            // Plain assignment, so it replaces any delegate another screen set. A global menu tap
            // then tears down this screen's parts.
            gmf.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    public void SetGlobalSlideMessage()
    {
        // ゴシックでのスワイプメッセージを変更
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;

        if( gmf != null )
            gmf.SetSlideMenuTextId("quest_scroll_06");
    }

    /// <summary>
    /// A positive PrefabNumber is appended to the name, for example (DeckMember, 3) gives
    /// DeckMember_3. Zero or a negative number uses the bare name, and an unknown key is ignored.
    /// </summary>
    public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
    {
        string prefabName = name.ToString();

        if (0 < PrefabNumber)
        {
            prefabName += "_" + PrefabNumber.ToString();
        }

        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetActive(true);
            PartsRootDictionary[prefabName].PlaySpritesAnimation(false);
        }
    }

    /// <summary>
    /// Builds the key the same way as ShowPrefab. It only deactivates the part and does not touch
    /// its animations.
    /// </summary>
    public void HidePrefab(PrefabName name, int PrefabNumber = 0)
    {
        string prefabName = name.ToString();

        if (0 < PrefabNumber)
        {
            prefabName += "_" + PrefabNumber.ToString();
        }

        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetActive(false);
        }
    }

    /// <summary>
    /// Adds a new slide manager component on each call. It registers DeckMember_1 to DeckMember_5
    /// in that order, so slide index n matches deck n, and selectedObjectNum is 1-based throughout
    /// the screen.
    /// </summary>
    public void SetSlideObject() {

        // スワイプ対象を取得
        SlideManager = gameObject.AddComponent<MirabexUISlideManager>();

        for (int i = 1; i <= DECK_NUM; ++i)
        {
            string pName = PrefabName.DeckMember + "_" + i;

            if (PartsRootDictionary.ContainsKey(pName))
            {
                SlideManager.SetSlideObject(PartsRootDictionary[pName].gameObject);
            }
        }

        SlideManager.SlideMode          = MirabexUISlideManager.SlideMethod.HorizontalFixed;
    }
    
    public void SetTopMenuSwitchButtonVisible()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            // この画面では要らないので、非表示
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    public void SetTopMenuButtonText()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetChildTextId("TitleText", "screen_questdeck_title01");
        }
    }

    /// <summary>
    /// Also called by RestoreUIInput to put back the delegate that DisableTopMenuBackButton
    /// removed.
    /// </summary>
    public void SetTopMenuBackButton() {
        string name = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("BackButton");
            if (but != null)
            {
                but.OnTapDelegate = this.TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// Hands DestroyUIPrefabInstance to the UI manager as the callback for going back to the
    /// previous screen.
    /// </summary>
    public void TappedTopMenuBackButton(GameObject gameObject) {
        Toolbox.UIManager.SetBackScreen(this.DestroyUIPrefabInstance);
    }

    /// <summary>
    /// Clears both the delegate and the enabled state. RestoreUIInput has to restore the two
    /// separately.
    /// </summary>
    public void DisableTopMenuBackButton() {
        string name = AttachedPrefabName.HomeTitle.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("BackButton");
            if (but != null)
            {
                but.OnTapDelegate   = null;
                but.Disable = true;
            }
        }
    }

    /// <summary>
    /// Only sets Disable and leaves the current tap delegate in place.
    /// </summary>
    public void DisableDeckDecideButton()
    {
        string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("mainButton");
            if (but != null)
            {
                but.Disable = true;
            }
        }
    }

    /// <summary>
    /// Used when the chosen deck has all three slots filled. ResetDeckDecideButton swaps in the
    /// handler that shows a message instead.
    /// </summary>
    public void SetDeckDecideButton()
    {
        string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("mainButton");
            if (but != null)
                but.OnTapDelegate = this.TappedDeckDecideButton;
        }
    }

    public void ResetDeckDecideButton()
    {
        string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name)) {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("mainButton");
            if (but != null)
                but.OnTapDelegate = this.TappedDeckDecideButtonDisable;
        }
    }

    /// <summary>
    /// With canDecide set, it locks input and stores the slide index as UsingDeckId. It then
    /// branches on QuestMode.
    /// </summary>
    public void TappedDeckDecideButton(GameObject gameObject)
    {
        // 設定したデッキでクエストを遊ぶ
        
        if (canDecide)
        {
            // 決定ボタンを押したので、画面の入力を止める
            DisableUIInput();

            // ゴシックを迂回しているのでここで選択づッキ処理
            Mirabex.Data.UserStatus.UsingDeckId = SlideManager.selectedObjectNum;

            // The multiplayer cases turn the global menu buttons back on, which DisableUIInput had
            // switched off, before moving to their list screens with DestroyUIPrefabInstance as
            // the callback.
            GlobalMenuFactory gmf = GlobalMenuFactory.instance;

            // 画面選択
            switch (Mirabex.Data.UserStatus.QuestMode)
            {
                // Input stays locked here. ConnectQuestStart either gives it back on a failed save
                // or leaves the screen.
                case SelectedQuestMode.Single:
                    // デッキ確保APIを呼ぶ(Connectの最後でエラー判定)
                    StartCoroutine(ConnectQuestStart());
                    break;
                case SelectedQuestMode.MultiRecruit:
                    if( gmf != null )
                        gmf.SetButtonActive( true );
                    Toolbox.UIManager.SetNextScreen("ScreenMultiRecruitList", DestroyUIPrefabInstance, null, false, true);
                    break;
                case SelectedQuestMode.MultiSearch:
                    if( gmf != null )
                        gmf.SetButtonActive( true );
                    Toolbox.UIManager.SetNextScreen("ScreenMultiSearchList", DestroyUIPrefabInstance, null, false, true);
                    break;
                case SelectedQuestMode.NetworkMultiRecruit:
                    if( gmf != null )
                        gmf.SetButtonActive( true );
                    Toolbox.UIManager.SetNextScreen("ScreenNtMultiRecruitList", DestroyUIPrefabInstance, null, false, true);
                    break;
                case SelectedQuestMode.NetworkMultiSearch:
                    if( gmf != null )
                        gmf.SetButtonActive( true );
                    Toolbox.UIManager.SetNextScreen("ScreenNetworkMultiSearchList", DestroyUIPrefabInstance, null, false, true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Bound while the deck has an empty slot. The empty title makes CreatePopup skip setting a
    /// title.
    /// </summary>
    public void TappedDeckDecideButtonDisable(GameObject gameObject)
    {
		// スタミナが足りませんが補給できません
        ShowMessage(string.Empty, "lbl_quest_001");
    }

    /// <summary>
    /// Only acts if the TapBlocker prefab was created and registered.
    /// </summary>
    public void EnableTapBlocker(bool enable)
    {
        string name = PrefabName.TapBlocker.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetActive(enable);
        }
    }

    ///メッセージ表示系
    private void CreatePopup( string popupTitleText = "", string popupMessageText = "", List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = null ) {
        // Builds a popup named "Popup" on the FrontGUI panel. The title and message are set only
        // when non-empty, and buttons only when a list is given.
        this.popupWindow = MirabexCommonMessageBox.CreateCommonMessageBox( "Popup", Toolbox.UIManager.GetPanel( "FrontGUI", false ) );

        if( popupMessageText != string.Empty )
            this.popupWindow.SetMessageBoxMessageFromID( popupMessageText );

        if( popupTitleText != string.Empty )
            this.popupWindow.SetMessageBoxTitleFromID( popupTitleText );

        if( buttons != null )
            this.popupWindow.SetMessageBoxButtonFromID( buttons.ToArray() );

        // Registers the popup with the screen-slide fade so it fades along with the screen.
        Toolbox.ScreenSlideManager.AddFadeParts( this.popupWindow.gameObject );
    }

    /// <summary>
    /// Safe to call with no popup: the null check makes it a no-op.
    /// </summary>
    private void DestroyPopupWindow() {
        if( this.popupWindow != null ) {
            Destroy( this.popupWindow.gameObject );
            this.popupWindow = null;
        }
    }

    /// <summary>
    /// Stops swiping and shows the tap blocker, then opens a popup with one button wired to
    /// HideMessage, which undoes both steps.
    /// </summary>
    private void ShowMessage(string popupTitleText, string popupMessageText) {
        SlideManager.canSlide = false;

        EnableTapBlocker(true);

        List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

        MirabexCommonMessageBox.MirabexMessageButtonState state;
        state   = new MirabexCommonMessageBox.MirabexMessageButtonState();
        state.buttonText    = "lbl_btn_0010";
        state.buttonTap     = this.HideMessage;
        buttons.Add( state );
        
        this.CreatePopup( popupTitleText, popupMessageText, buttons );
    }

    /// <summary>
    /// Undoes ShowMessage in reverse order: popup, then tap blocker, then swiping.
    /// </summary>
    private void HideMessage( GameObject obj, MirabexCommonMessageBox messageBox ) {
        DestroyPopupWindow();

        EnableTapBlocker(false);

        SlideManager.canSlide = true;
    }

    /// <summary>
    /// クエスト開始処理のコネクト(SignUpの残骸を分けて入れたので注意)
    /// </summary>
    public IEnumerator ConnectQuestStart()
    {
        // Both the event flag and the quest id are read once at the start, so the later QuestStart
        // request uses the values present when decide was tapped.
        bool is_event = Mirabex.Data.UserStatus.IsSelectQuestEvent;
        int quest_mid = (int)Mirabex.Data.UserStatus.SelectQuestId;

        // デッキ保管をここでやる
        // 設定したデッキで遊ぶ場合は、ここでサーバーにデッキを保存する。
        if (!Mirabex.Data.UserStatus.IsSelectQuestMulti)
        {
            // Runs only outside multiplayer. In multiplayer nothing is sent and the coroutine just
            // yields once. The 1-based slide index picks the deck: selected 2 gives DeckId 2 and
            // reads slots from DeckList[1].
            DeckId deckId = (DeckId)SlideManager.selectedObjectNum;

            // Stays off until RestoreUIInput on failure or the fade callback on success.
            Toolbox.NowLoadingManager.SetEnableNowLoading(false);   //プログレス表示無効化

            Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
            Toolbox.NetworkManager.SetParam_SaveDeck(deckId,
                                                     Mirabex.Data.UserDeck.DeckList[SlideManager.selectedObjectNum - 1].SlotId1,
                                                     Mirabex.Data.UserDeck.DeckList[SlideManager.selectedObjectNum - 1].SlotId2,
                                                     Mirabex.Data.UserDeck.DeckList[SlideManager.selectedObjectNum - 1].SlotId3);

            bool savedDeck = true;
            // Waits for the deck save to finish before going on, so the quest is only started with
            // a deck the server has accepted. Any end code other than Success stops the flow here,
            // shows no message and gives input back to the screen.
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code1) => {
                if (code1 != NetworkTaskBase.EndCode.Success) {
                    savedDeck = false;
                }
            }));

            // A failed save only unlocks the screen. The deck stays on the page, and UsingDeckId
            // keeps the value set in TappedDeckDecideButton.
            if (!savedDeck)
            {
                RestoreUIInput();
            }

            if (savedDeck)
            {
                //クエスト開始
                questErrorMesBox = MirabexUIUtility.CreateErrorMessage(MirabexSystem.SoftwareReset, true);
                // A non-null result means the quest-start request is not sent. The box is kept in
                // questErrorMesBox until a teardown destroys it.
                if (questErrorMesBox == null)
                {
                    Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStart, true);
                    Toolbox.NetworkManager.SetParam_QuestStart(is_event, quest_mid, 0);
                    // This Connect is not yielded, so the coroutine goes straight on to its final
                    // yield. Everything after the request happens inside the callback.
                    Toolbox.NetworkManager.StartCoroutine(
                        Toolbox.NetworkManager.Connect((code2) =>
                        {
                            // Success or failure is read from the debug menu flag and
                            // SelectQuestInfo.IsError.
                            if (GarbezaUIDebugMenu.IsQuestStartError ||
                                Mirabex.Data.SelectQuestInfo.IsError)
                            {
                                //クエスト開始入場失敗
                                CreateQuestErrorWindow();
                            }
                            else
                            {
                                // Records the current quest progress as the starting point for
                                // this run.
                                Mirabex.Data.UserStatus.QuestStartProgress = Mirabex.Data.UserStatus.QuestProgress;

                                QuestId questId    = Mirabex.Data.UserStatus.SelectQuestId;
                                QuestParamUnit qpu = Mirabex.Data.UserStatus.IsSelectQuestEvent ? Mirabex.Data.Static.EventQuestParam.getQuestParam(questId) : Mirabex.Data.Static.QuestParam.getQuestParam(questId);

                                bool goBattle   = false;
                                // Goes to battle when the quest has no opening story (StoryIdStart
                                // 0 or less) or a multiplayer link is active. For example,
                                // StoryIdStart 12 with no multiplayer goes to the story screen
                                // instead.
                                if( qpu.StoryIdStart <= 0 || Toolbox.PhotonConnector.IsMultiplay || Toolbox.BlueToothConnector.IsMultiplay ) {
                                    goBattle = true;

                                    // チュートリアルでなければセーブ可能
                                    if( !TutorialManager.GetInstance().IsTutorialQuest()
                                        && false == Toolbox.PhotonConnector.IsMultiplay
                                        && false == Toolbox.BlueToothConnector.IsMultiplay
                                        && false == Mirabex.Data.SelectQuestInfo.IsRaidEventQuest)
                                    {
                                        // すでに中断セーブデータがあるかチェック
                                        if (Toolbox.SaveLoadManager.IsExistsSaveData())
                                        {
                                            // If resume data already exists and is no longer
                                            // start-time data (afterStart is true), it is kept.
                                            // Otherwise start data is written.
                                            LocalSave localSave = InterruptionManager.GetInstance().LoadLocalData();

                                            // クエスト次第で操作するので、開始時の情報ではない場合はデータ保存しない
                                            if (!localSave.afterStart)
                                            {
                                                InterruptionManager.GetInstance().SaveStartLocalData();
                                            }
                                        }
                                        else
                                        {
                                            InterruptionManager.GetInstance().SaveStartLocalData();
                                        }
                                    }
                                }
                                else
                                {
                                    // Story path. Start data is written under the same tutorial,
                                    // multiplayer and raid conditions, but without checking for
                                    // existing resume data.
                                    goBattle    = false;

                                    if (!TutorialManager.GetInstance().IsTutorialQuest()
                                        && false == Toolbox.PhotonConnector.IsMultiplay
                                        && false == Toolbox.BlueToothConnector.IsMultiplay
                                        && false == Mirabex.Data.SelectQuestInfo.IsRaidEventQuest) {
                                        InterruptionManager.GetInstance().SaveStartLocalData();
                                    }
                                }

                                // クエスト開始成功
                                Toolbox.UIManager.FadeOut(1, Color.black, "FadeGUI", () => {
                                    
                                    // Runs only after the fade to black has finished. Parts are
                                    // torn down before the loading display is re-enabled and the
                                    // scene or screen changes.
                                    DestroyUIPrefabInstance();

                                    Toolbox.NowLoadingManager.SetEnableNowLoading(true);    // プログレス表示有効化

                                    if (goBattle)
                                    {
                                        // バトルへ進む
                                        Toolbox.SceneManager.ChangeScene("Battle");
                                    }
                                    else
                                    {
                                        // ストーリーへ進む
                                        Toolbox.UIManager.SetNextScreen("ScreenBeforeStoryView", null, null, false, false);
                                    }

                                }, false);
                            }
                        }));
                }
            }
        }
        // Final yield, reached on every path. In single play this happens right after the
        // QuestStart request is started.
        yield return 0;
    }

    /// <summary>
    /// If a window named QuestErrorWindow already exists, it is reused and its buttons are reset
    /// instead of building a second one. A new window takes its title from a text id and its
    /// message from text looked up first.
    /// </summary>
    public void CreateQuestErrorWindow()
    {
        GameObject obj = GameObject.Find("QuestErrorWindow");

        if (obj == null)
        {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI");
            questErrorMesBox = MirabexCommonMessageBox.CreateCommonMessageBox("QuestErrorWindow", panel);

            if (questErrorMesBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState> ();

                string message = Toolbox.SystemText.Get("screen_questdeck01");

                MirabexCommonMessageBox.MirabexMessageButtonState state;
                state = new MirabexCommonMessageBox.MirabexMessageButtonState();
                state.buttonText = "lbl_btn_0000";
                // The only button leads to TapQuestErrorWindow, which leaves for the Main scene.
                state.buttonTap = this.TapQuestErrorWindow;
                buttons.Add(state);

                questErrorMesBox.SetMessageBoxTitleFromID("screen_questdeck02");
                questErrorMesBox.SetMessageBoxMessageFromText(message);
                questErrorMesBox.SetMessageBoxButtonFromID(buttons.ToArray());
                
                questErrorMesBox.TransformRoot.transform.localPosition = new Vector2(questErrorMesBox.TransformRoot.transform.localPosition.x, questErrorMesBox.TransformRoot.transform.localPosition.y);
            }
        }else{
            questErrorMesBox = obj.GetComponent<MirabexCommonMessageBox>();
            if (questErrorMesBox != null)
            {
                questErrorMesBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// Destroys the error window, tears down all parts and changes to the Main scene.
    /// </summary>
    public void TapQuestErrorWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if( questErrorMesBox != null ) {
            Destroy( questErrorMesBox.gameObject );
        }

        DestroyUIPrefabInstance();

        Toolbox.SceneManager.ChangeScene("Main");
    }

    /// <summary>
    /// Binds the tap handler, then at once hides the button, its label and its background, so this
    /// screen shows no provision control.
    /// </summary>
    public void SetProvisionButton()
    {
        string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("DeckStatusButton1");

            if (but != null)
            {
                but.OnTapDelegate = this.TappedProvisionButton;
            }
            PartsRootDictionary[name].SetActiveSpecifiedObject("DeckStatusButton1", false);
            PartsRootDictionary[name].SetActiveSpecifiedObject("UIButtonLeftLabel", false);
            PartsRootDictionary[name].SetActiveSpecifiedObject("DeckStatusBg1", false);
        }
    }

    public void TappedProvisionButton(GameObject gameObject)
    {
        // 何もしない
    }

    /// <summary>
    /// Same pattern as SetProvisionButton for the second status button, its label and its
    /// background.
    /// </summary>
    public void SetPasswordButton()
    {
        string name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("DeckStatusButton2");

            if (but != null)
            {
                but.OnTapDelegate = this.TappedPasswordButton;
            }
            PartsRootDictionary[name].SetActiveSpecifiedObject("DeckStatusButton2", false);
            PartsRootDictionary[name].SetActiveSpecifiedObject("UIButtonRightLabel", false);
            PartsRootDictionary[name].SetActiveSpecifiedObject("DeckStatusBg2", false);
        }
    }

    public void TappedPasswordButton(GameObject gameObject)
    {
        // 何もしない
    }

    /// <summary>
    /// Search modes show fixed text ids. Every other mode formats the chapter and stage names into
    /// text templates. The selected chapter and quest ids must exist in the tables chosen.
    /// </summary>
    public void SetQuestName()
    {
        string name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            if (Mirabex.Data.UserStatus.QuestMode != SelectedQuestMode.MultiSearch && Mirabex.Data.UserStatus.QuestMode != SelectedQuestMode.NetworkMultiSearch)
            {
                // チャプターとクエスト名の取得
                string chapterName = string.Empty;
                string questName = string.Empty;
                // The event flag selects the event tables or the normal ones, for both the chapter
                // and the quest.
                if (false == Mirabex.Data.UserStatus.IsSelectQuestEvent)
                {
                    chapterName = Mirabex.Data.Static.QuestChapterParam.ChapterInfoList[Mirabex.Data.UserStatus.SelectQuestChapterId].ChapterName;
                    questName = Mirabex.Data.Static.QuestParam.QuestParamListNumber[Mirabex.Data.UserStatus.SelectQuestId].StageName;
                }
                else
                {
                    chapterName = Mirabex.Data.Static.EventQuestChapterParam.ChapterInfoList[Mirabex.Data.UserStatus.SelectQuestChapterId].ChapterName;
                    questName = Mirabex.Data.Static.EventQuestParam.QuestParamListNumber[Mirabex.Data.UserStatus.SelectQuestId].StageName;
                }

                PartsRootDictionary[name].SetChildText("ChapterTitle", string.Format(Toolbox.SystemText.Get("screen_questdeck03"), chapterName));
                PartsRootDictionary[name].SetChildText("QuestTitle", string.Format(Toolbox.SystemText.Get("screen_questdeck04"), questName));
            }
            else
            {
                PartsRootDictionary[name].SetChildTextId("ChapterTitle", "screen_questdeck05");
                PartsRootDictionary[name].SetChildTextId("QuestTitle", "screen_questdeck06");
            }
        }
    }

    /// <summary>
    /// Wires both arrows. The handlers only change selectedObjectNum, and FuncExec reacts to the
    /// change.
    /// </summary>
    public void InitDeckSelectButton()
    {
        SetDeckSelectButtonLeft();
        SetDeckSelectButtonRight();
    }

    public void SetDeckSelectButtonLeft()
    {
        string name = string.Empty;
        name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("UIButtonLeft");

            if (but != null)
            {
                but.OnTapDelegate = this.TappedDeckSelectButtonLeft;
                // The button's own sound is off. FuncExec plays the deck sound when the selection
                // changes, so an arrow tap gives just that one sound.
                but.isPlaySound = false;
            }
        }
    }

    /// <summary>
    /// Clamped at 1. From 3 it goes to 2, and from 1 it stays at 1.
    /// </summary>
    public void TappedDeckSelectButtonLeft(GameObject gameObject)
    {
        if (1 < SlideManager.selectedObjectNum)
        {
            --SlideManager.selectedObjectNum;
        }
    }

    public void DisableDeckSelectButtonLeft()
    {
        string name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("UIButtonLeft");

            if (but != null)
            {
                but.Disable = true;
            }
        }
    }

    public void SetDeckSelectButtonRight()
    {
        string name = string.Empty;
        name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("UIButtonRight");

            if (but != null)
            {
                but.OnTapDelegate = this.TappedDeckSelectButtonRight;
                but.isPlaySound = false;
            }
        }
    }

    /// <summary>
    /// Clamped at DECK_NUM. From 4 it goes to 5, and from 5 it stays at 5.
    /// </summary>
    public void TappedDeckSelectButtonRight(GameObject gameObject)
    {
        if (SlideManager.selectedObjectNum < DECK_NUM)
        {
            ++SlideManager.selectedObjectNum;
        }
    }

    public void DisableDeckSelectButtonRight()
    {
        string name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton but = PartsRootDictionary[name].GetButtonComponent("UIButtonRight");

            if (but != null)
            {
                but.Disable = true;
            }
        }
    }

    /// <summary>
    /// A null argument falls back to a system text id. Any other string, even an empty one, is
    /// shown as given.
    /// </summary>
    public void SetProvisionText(string provisionText = null)
    {
        string name = string.Empty;
        name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            if (provisionText == null)
            {
                provisionText = Toolbox.SystemText.Get("screen_questdeck07");
            }
            PartsRootDictionary[name].SetChildText("TextDeckStatusButton1", provisionText);
        }
    }

    /// <summary>
    /// Same fallback rule as SetProvisionText, for the second status text.
    /// </summary>
    public void SetPasswordText(string passwordText = null)
    {
        string name = string.Empty;
        name = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(name))
        {
            if (passwordText == null)
            {
                passwordText = Toolbox.SystemText.Get("screen_questdeck08");
            }
            PartsRootDictionary[name].SetChildText("TextDeckStatusButton2", passwordText);
        }
    }

    /// <summary>
    /// For each deck with a registered page, it overlays icons for the three slots and an optional
    /// helper. It sums HP and attack per attribute and writes them to the page. Pages whose slots
    /// are all empty show no HP and hide every attribute icon.
    /// </summary>
    public void SetUserDeck()
    {
        Deck[] deck = Mirabex.Data.UserDeck.DeckList;

        for (int i = 0; i < deck.Length; i++)
        {
            // The page key uses the deck's integer value, for example DeckId 2 gives DeckMember_2.
            string dName = PrefabName.DeckMember + "_" + (int)deck[i].DeckId;

            if (PartsRootDictionary.ContainsKey(dName))
            {
                // hpTotal and the attribute totals restart at zero for each page, so one deck's
                // sums never leak into the next.
                int hpTotal = 0;
                redTotal	 = 0;
                blueTotal	 = 0;
                greenTotal	 = 0;
                purpleTotal	 = 0;
                yellowTotal	 = 0;

                // スロット１
                int slot1 = Mirabex.Data.UserDeck.get(deck[i].DeckId).SlotId1;
                // getSlotId returning null is treated as an empty slot and skipped below.
                Character userCard1 = Mirabex.Data.UserCharacter.getSlotId(slot1);

                // デッキカード
                int deckidOnlyNumber = MirabexUIUtility.ExtractNameToInt(deck[i].DeckId.ToString());
                // The four placeholder icons are hidden. ChangeCardIconGraphic still reads their
                // position and scale to place the new icons over them.
                PartsRootDictionary[dName].SetActiveSpecifiedObject("DeckCharacterIcon1", false);
                PartsRootDictionary[dName].SetActiveSpecifiedObject("DeckCharacterIcon2", false);
                PartsRootDictionary[dName].SetActiveSpecifiedObject("DeckCharacterIcon3", false);
                PartsRootDictionary[dName].SetActiveSpecifiedObject("DeckCharacterIcon4", false);

                if (userCard1 != null)
                {
                    // カード
                    ChangeCardIconGraphic(deckidOnlyNumber, 1, userCard1);

                    // HP
                    hpTotal += userCard1.HitPoint + userCard1.HitPointBonusPoint;

                    // The attribute comes from the static character table, and the attack is base
                    // plus bonus.
                    SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)userCard1.CharaId].AttributeId, userCard1.AttackPoint + userCard1.AttackBonusPoint);
                }

                // スロット２
                int slot2 = Mirabex.Data.UserDeck.get(deck[i].DeckId).SlotId2;
                Character userCard2 = Mirabex.Data.UserCharacter.getSlotId(slot2);

                if (userCard2 != null)
                {
                    // カード
                    ChangeCardIconGraphic(deckidOnlyNumber, 2, userCard2);

                    // HP
                    hpTotal += userCard2.HitPoint + userCard2.HitPointBonusPoint;

                    SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)userCard2.CharaId].AttributeId, userCard2.AttackPoint + userCard2.AttackBonusPoint);
                }

                // スロット３
                int slot3 = Mirabex.Data.UserDeck.get(deck[i].DeckId).SlotId3;
                Character userCard3 = Mirabex.Data.UserCharacter.getSlotId(slot3);

                if (userCard3 != null)
                {
                    // カード
                    ChangeCardIconGraphic(deckidOnlyNumber, 3, userCard3);

                    // HP
                    hpTotal += userCard3.HitPoint + userCard3.HitPointBonusPoint;

                    SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)userCard3.CharaId].AttributeId, userCard3.AttackPoint + userCard3.AttackBonusPoint);
                }

                // A helper fills icon slot 4 and adds to HP and attack only when one is selected
                // and the quest is not multiplayer. Its sums are shown only if at least one of the
                // user's own slots is filled.
                if (Mirabex.Data.UserStatus.SelectHelper != null
                    && !Mirabex.Data.UserStatus.IsSelectQuestMulti    // マルチ以外
                    )
                {
                    // カード
                    ChangeCardIconGraphic(deckidOnlyNumber, 4, Mirabex.Data.UserStatus.SelectHelper.Character);

                    // 名前
                    PartsRootDictionary[dName].SetChildText("DeckStatusFriendName", string.Format(Toolbox.SystemText.Get("screen_questdeck09"), Mirabex.Data.UserStatus.SelectHelper.Name));

                    SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserStatus.SelectHelper.Character.CharaId].AttributeId, Mirabex.Data.UserStatus.SelectHelper.Character.AttackPoint + Mirabex.Data.UserStatus.SelectHelper.Character.AttackBonusPoint);

                    // HP
                    hpTotal += Mirabex.Data.UserStatus.SelectHelper.Character.HitPoint + Mirabex.Data.UserStatus.SelectHelper.Character.HitPointBonusPoint;
                }

                // キャラ所持している場合にのみ表示
                if (userCard1 != null || userCard2 != null || userCard3 != null)
                {
                    // Example: slot 1 with 1000+50 HP, slot 2 with 900+0, and a helper with
                    // 1200+100 gives 3250.
                    PartsRootDictionary[dName].SetChildText("DeckStatusHp", string.Format(Toolbox.SystemText.Get("screen_questdeck10"), hpTotal.ToString()));

                    // Attributes with a positive total take icon slots in red, blue, green,
                    // purple, yellow order. For example, red 500 and green 300 fill slots 1 and 2,
                    // and slots 3 and 4 are hidden.
                    int activeCount = 0;

                    if (0 < redTotal)
                    {
                        activeCount += 1;
                        PartsRootDictionary[dName].SetChildText("DeckStatusAttack" + activeCount, string.Format(Toolbox.SystemText.Get("screen_questdeck11"), redTotal));
                        PartsRootDictionary[dName].GetUIParts("DeckStatusIcon" + activeCount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.red);
                    }

                    if (0 < blueTotal)
                    {
                        activeCount += 1;
                        PartsRootDictionary[dName].SetChildText("DeckStatusAttack" + activeCount, string.Format(Toolbox.SystemText.Get("screen_questdeck11"), blueTotal));
                        PartsRootDictionary[dName].GetUIParts("DeckStatusIcon" + activeCount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.blue);
                    }

                    if (0 < greenTotal)
                    {
                        activeCount += 1;
                        PartsRootDictionary[dName].SetChildText("DeckStatusAttack" + activeCount, string.Format(Toolbox.SystemText.Get("screen_questdeck11"), greenTotal));
                        PartsRootDictionary[dName].GetUIParts("DeckStatusIcon" + activeCount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.green);
                    }

                    if (0 < purpleTotal)
                    {
                        activeCount += 1;
                        PartsRootDictionary[dName].SetChildText("DeckStatusAttack" + activeCount, string.Format(Toolbox.SystemText.Get("screen_questdeck11"), purpleTotal));
                        PartsRootDictionary[dName].GetUIParts("DeckStatusIcon" + activeCount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.purple);
                    }

                    if (0 < yellowTotal)
                    {
                        activeCount += 1;
                        PartsRootDictionary[dName].SetChildText("DeckStatusAttack" + activeCount, string.Format(Toolbox.SystemText.Get("screen_questdeck11"), yellowTotal));
                        PartsRootDictionary[dName].GetUIParts("DeckStatusIcon" + activeCount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.yellow);
                    }

                    // Hides the icon slots left over after the positive attributes are placed.
                    if (activeCount < 4)
                    {
                        for (int j = activeCount + 1; j <= 4; ++j)
                        {
                            PartsRootDictionary[dName].SetActiveSpecifiedObject("DeckStatusIcon" + j, false);
                        }
                    }
                }
                else
                {
                    for (int j = 1; j <= 4; ++j)
                    {
                        PartsRootDictionary[dName].SetActiveSpecifiedObject("DeckStatusIcon" + j, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds attackPoint to the total for the attribute. Any attribute outside the five cases is
    /// ignored.
    /// </summary>
    public void SetAttributeAttack(AttributeId attribute, int attackPoint)
    {
        switch(attribute)
        {
            case AttributeId.red:      redTotal    += attackPoint; break;
            case AttributeId.blue:     blueTotal   += attackPoint; break;
            case AttributeId.green:    greenTotal  += attackPoint; break;
            case AttributeId.purple:   purpleTotal += attackPoint; break;
            case AttributeId.yellow:   yellowTotal += attackPoint; break;
            default: break;
        }
    }

    /// <summary>
    /// Maps red to deck_color_1 through yellow to deck_color_5. Any other attribute gets the bare
    /// prefix with no digit.
    /// </summary>
    public string ChooseAttributeSprite(AttributeId attribute)
    {
        const string deck_id1 = "deck_color_";
        string resultSpriteId = deck_id1;
        switch (attribute)
        {
            case AttributeId.red:      resultSpriteId += "1"; break;
            case AttributeId.blue:     resultSpriteId += "2"; break;
            case AttributeId.green:    resultSpriteId += "3"; break;
            case AttributeId.purple:   resultSpriteId += "4"; break;
            case AttributeId.yellow:   resultSpriteId += "5"; break;
            default: break;
        }

        return resultSpriteId;
    }

    /// <summary>
    /// The icon is built on a new child of the deck page, at the placeholder's x, y and scale. The
    /// deckId must match the number in the page key, or the dictionary lookup throws.
    /// </summary>
    public void ChangeCardIconGraphic(int deckId, int slotId, Character chara)
    {
        string name = PrefabName.DeckMember + "_" + deckId.ToString();

        // 既存の親のスプライトの位置を採用
        GarbezaUIParts prefabSprite		    = PartsRootDictionary[name].GetUIParts("DeckCharacterIcon" + slotId.ToString());

        GameObject parentNodeObject		    = GarbezaUIUtility.AddChild(PartsRootDictionary[name].gameObject, null);
        // Depth is set per page: deck 2 gives z = -32.
        Vector3 position			        = new Vector3(prefabSprite.transform.localPosition.x, prefabSprite.transform.localPosition.y, -30 - deckId);
        MirabexBundleIconSprite ibi 	    = MirabexBundleIconSprite.CreateBundleIconParts("icon", position, prefabSprite.transform.localScale, parentNodeObject);
        // Passes 20 + deckId as the last argument, so deck 2 gives 22.
        ibi.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 20 + deckId);
        // Registers the icon with the screen-slide fade, like the popup.
        Toolbox.ScreenSlideManager.AddFadeParts( ibi.gameObject );
    }

    /// <summary>
    /// Places each page one screen width apart, with the selected deck at x = 0.
    /// </summary>
    public void ShowDeck()
    {
        SlideManager.selectedObjectNum = Mirabex.Data.UserStatus.UsingDeckId;

        // The width is scaled by the horizontal aspect rate only when that rate is above 1, so it
        // never shrinks below the base width.
        float aspect_min = 1;
        if (1 < GarbezaUIResolution.aspectRateX)
        {
            aspect_min = GarbezaUIResolution.aspectRateX;
        }

        for (int i = 1; i <= DECK_NUM; ++i)
        {
            string name = PrefabName.DeckMember + "_" + i;

            if (PartsRootDictionary.ContainsKey(name))
            {
                // Example: with UsingDeckId 3, page 1 sits at -2 widths, page 3 at 0 and page 5 at
                // +2 widths.
                PartsRootDictionary[name].transform.localPosition = new Vector2(GarbezaUIResolution.baseSize.x * aspect_min * (i - 1 - (Mirabex.Data.UserStatus.UsingDeckId - 1)), 0);
                PartsRootDictionary[name].SetActive(true);
            }
        }
    }

    // デッキ切り替えページ番号の位置
    public void SetDeckPageInfoPartsPosition()
    {
        // Moves the UIPageMain marker onto UIPage<n> for the current deck, for example UIPage3 for
        // deck 3. It runs on every FuncExec, so the marker follows swipes.
        string canvasName = AttachedPrefabName.Deck.ToString();

        if (PartsRootDictionary.ContainsKey(canvasName))
        {
            GarbezaUIParts moveIndicator = PartsRootDictionary[canvasName].GetUIParts("UIPage" + SlideManager.selectedObjectNum);

            if (moveIndicator != null)
            {
                GarbezaUIParts indicator = PartsRootDictionary[canvasName].GetUIParts("UIPageMain");

                if (indicator != null)
                {
                    // indicatorを取得したmoveIndicatorの位置に動かす
                    indicator.transform.localPosition = moveIndicator.transform.localPosition;
                }
            }
        }
    }

    /// <summary>
    /// Trace: selecting deck 1 hides the left arrow and sets Left. Moving to 2 then matches the
    /// third branch, which shows the arrow again and sets Center. Deck 5 and Right work the same
    /// way on the other side.
    /// </summary>
    private void UpdateDeckChangeArrowState()
    {
        // スワイプの矢印を消したり戻したり
        if (SlideManager.selectedObjectNum == 1)
        {
            string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("UIButtonLeft", false);

                DisabledArrow = Angle.Left;
            }
        }
        else if (SlideManager.selectedObjectNum == DECK_NUM)
        {
            string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("UIButtonRight", false);

                DisabledArrow = Angle.Right;
            }
        }
        else if (SlideManager.selectedObjectNum != 1 && DisabledArrow == Angle.Left)
        {
            string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("UIButtonLeft", true);

                DisabledArrow = Angle.Center;
            }
        }
        else if (SlideManager.selectedObjectNum != DECK_NUM && DisabledArrow == Angle.Right)
        {
            string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("UIButtonRight", true);

                DisabledArrow = Angle.Center;
            }
        }
    }

    /// <summary>
    /// Checks the deck in UsingDeckId, which FuncExec keeps equal to the slide index. All three
    /// slots must hold a character for the normal decide sprite and handler. Otherwise the other
    /// sprite and the message handler are set.
    /// </summary>
    private void UpdateDecideButtonState()
    {
        // デッキが１枚でも未入力だったらデッキボタンの絵が違うことで、クエストに進めないことを伝える
        if (Mirabex.Data.UserCharacter.getSlotId(Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).SlotId1) != null &&
            Mirabex.Data.UserCharacter.getSlotId(Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).SlotId2) != null &&
            Mirabex.Data.UserCharacter.getSlotId(Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).SlotId3) != null)
        {
            string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].GetUIParts("mainButton").Sprite.spriteName = "button_03";
            }

            // 一応再設定しておく
            SetDeckDecideButton();
        }
        else
        {
            string name = ScreenQuestDeck.AttachedPrefabName.Deck.ToString();

            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].GetUIParts("mainButton").Sprite.spriteName = "button_01";
            }

            ResetDeckDecideButton();
        }
    }

    /// <summary>
    /// Returns true. On each run it updates the page marker, then reacts only when the slide index
    /// differs from the last value seen.
    /// </summary>
    public override bool FuncExec()
    {
        SetDeckPageInfoPartsPosition();
        if (SlideManager.selectedObjectNum != beforeSelectedDeckNum)
        {
            // Plays the deck sound once per change, whether it came from a swipe or an arrow tap.
            MenuAudioManager.Play(MenuAudioManager.MenuSE.Deck);
            // Updated before the other refreshes, so the next run sees no change until the index
            // moves again.
            beforeSelectedDeckNum = SlideManager.selectedObjectNum;

            // ゴシックを迂回しているのでここで選択デッキ保管
            Mirabex.Data.UserStatus.UsingDeckId = SlideManager.selectedObjectNum;

            // 選択デッキ変更時に矢印と新規作成の状態を更新
            UpdateDeckChangeArrowState();

            // 選択デッキの状態を更新
            UpdateDecideButtonState();
        }

        return true;
    }
}
