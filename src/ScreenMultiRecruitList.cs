/*
 * Runs the multiplayer recruit screen, where the local player hosts a Bluetooth lobby of up to
 * RECRUIT_NUM rows and starts a quest once at least two players are matched. FuncInitialize builds
 * the row prefabs and registers the screen's attached prefabs. It then wires the buttons and
 * starts the server connection, and WaitConnection either adds the local player's matching data or
 * returns to the quest list after about 20 seconds. Each frame, FuncExec rebuilds names, icons and
 * player numbers whenever the lobby flags an update, except while a character info panel opened
 * from a row is showing. The start button saves the deck, posts the quest start and switches to
 * the battle scene, and each screen change here is preceded by DestroyUIPrefabInstance.
 */
using JsonFx.Json;
using static Mirabex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 募集一覧
/// ScreenMultiRecruitList_screenのスクリプト
/// </summary>
public class ScreenMultiRecruitList : ScreenControllerBase
{
    /// <summary>スクリーン付属プレハブ名</summary>
    public enum AttachedPrefabName
    {
        /// <summary>
        /// These names, turned into strings, are the lookup keys for attached prefabs, so they must
        /// match the keys in the screen's scene config object list; otherwise every lookup that
        /// uses them is skipped by its ContainsKey guard.
        /// </summary>
        HomeBg,
        HomeTitle,
        RecruitButton,
    };
    /// <summary>通常プレハブ名</summary>
    public enum PrefabName
    {
        /// <summary>
        /// Rows are looked up under this name plus "_" and a number from 1 to RECRUIT_NUM, for
        /// example "QuestMultiRecruitList_3"; a missing row is silently skipped everywhere.
        /// </summary>
        QuestMultiRecruitList,
    }

    /// <summary>経験値ゲージのコマ数</summary>
    public const float EXP_GAUGE_FRAME     = 99;
    public const float STAMINA_GAUGE_FRAME = 99;
    
    /// <summary>募集一覧の初期Y座標</summary>
    public const float LIST_START_POSITION = 220;

    /// <summary>募集一覧の座標間隔</summary>
    public const float LIST_OFFSET = 125;

    /// <summary>テキストスクロールのスピード値</summary>
    public const float BOTTOM_TEXT_SLIDE_SPEED = 1;

    /// <summary>募集人数</summary>
    public const int RECRUIT_NUM = 4;

    /// <summary>アイコンオブジェクト名</summary>
    public const string ICON_NAME = "CharacterIcon";


    // 初期化が済んだか
    private bool isInit = false;

    // プレハブID
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    // プレハブ生成パラメータ
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    // アイコン
    private static Dictionary<string, MirabexBundleIconSprite> IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

    // キャラクター情報が表示中か
    private bool isCharaInfoOpen = false;

    /// <summary>
    /// Holds either the box returned by the error-message check in QuestStartConnect or the quest
    /// start error window; TapQuestErrorWindow destroys it.
    /// </summary>
    private MirabexCommonMessageBox questErrorMesBox = null;

    /// <summary>
    /// Guards against repeated start taps: DisableUIInput clears it before the quest start sequence
    /// runs, and only DestroyUIPrefabInstance sets it back to true.
    /// </summary>
    private bool canDecide = true;

    /// <summary>
    /// プレハブ生成パラメータの設定。
    /// プレハブ一つ一つに適用されるパラメータが決められる。
    /// </summary>
    public void SetPrefabInitParams()
    {
        // 募集リスト
        PartsRootInitInfo.Add(PrefabName.QuestMultiRecruitList, new Dictionary<string, float>(){ { "num", RECRUIT_NUM } });
    }

    /// <summary>
    /// スクリーンの初期化
    /// </summary>
    public override bool FuncInitialize()
    {
        // スクリーンの切り替え中を解除
        Toolbox.ScreenSlideManager.IsSlide = false;

        // 通常プレハブの生成
        CreateUIPrefabInstance();

        // スクリーンにつくUIのPartsRootを初期化
        SetScreenAttachedPrefabsPartsRoot();

        // グローバルメニューのデリゲート設定
        SetGlobalMenuDelegate();

        // グローバルメニューのスライドメッセージ設定
        SetGlobalSlideMessage();

        // トップメニューの戻るボタンの挙動設定
        SetTopMenuBackButton();

        // トップメニューのボタンテキスト設定
        SetTopMenuButtonText();

        // スイッチボタンの設定
        SetTopMenuSwitchButton();

        // スイッチボタン表示のセット
        SetTopMenuSwitchButtonVisible();

        // 出発ボタンの初期化
        SetBattleStartButton();

        // 通信切断ボタンの初期化
        SetDisconnectButton();

        // 募集リストの表示
        ShowRecruitList();

        // 募集リストのプレイヤー情報
        SetRecruitListPlayerInfo(1, UserStatus.UserName, UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter);

        // 出発先ステージID
        Multiplay.QuestId = (int)UserStatus.SelectQuestId;

        // 出発先ステージIDのチャプター
        Multiplay.ChapterId = UserStatus.SelectQuestChapterId;

        // Bluetooth通信の開始
        Toolbox.BlueToothStateManager.StartConnect(BlueToothConnector.ConnectTypes.Server);

        // 出発ボタンの一次ロック
        SetBattleStartButton("button_01");

        // プレイヤー番号
        for (int i = 1; i <= RECRUIT_NUM; i++)
        {
            // Row 1 is the host and gets player number 1; the other rows get 0, which selects the
            // "player_0" sprite until the lobby reports real numbers.
            SetPlayerNumber(i, i == 1 ? 1 : 0);
        }

        // プレイヤーキャラクターデータを取得できるまで待つ
        StartCoroutine(WaitConnection());

        // Returns before the connection is made; IsInit stays false until WaitConnection finishes
        // successfully, and never becomes true on timeout.
        return true;
    }

    /// <summary>
    /// プレイヤーキャラクターデータを取得できるまで待つ
    /// HACK:ＳｅｒｖｅｒとＣｌｉｅｎｔでデータの速度に差が生じるため仮処理、要調整
    /// </summary>
    private IEnumerator WaitConnection()
    {
        // The poll runs in 0.5-second steps and stops once the elapsed count passes 20, so a
        // timeout is reached after 41 steps, about 20.5 seconds.
        float WaitTime = 0.5f;
        float WaitNowTime = 0.0f;
        float WaitMaxTime = 20.0f;

        // In the OSX and Windows editors the third condition is false, so the loop is skipped and
        // setup continues at once without a connection.
        while (Toolbox.BlueToothConnector.IsConnected == false &&
               WaitNowTime <= WaitMaxTime &&
              (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor))
        {
            WaitNowTime += WaitTime;
            // WaitForSeconds uses scaled time, so a time scale of 0 would stall this wait.
            yield return new WaitForSeconds(WaitTime);
        }
        // タイムアウトしたら切断
        if (WaitMaxTime <= WaitNowTime)
        {
            // 通常プレハブの削除
            DestroyUIPrefabInstance();

            // シーン遷移の予約
            Toolbox.UIManager.SetNextScreen("ScreenQuestList");
            // Leaves isInit false; the screen is torn down and the quest list is queued instead.
            yield break;
        }

        // Adds the local player's own matching entry, which counts toward the two-player minimum
        // for the start button.
        SetPlayerCharacterData();

        // 初期化が済んだフラグをたてる
        isInit = true;
    }

    /// <summary>
    /// 初期化が済んだかの判定
    /// </summary>
    public bool IsInit() { return isInit; }

    /// <summary>
    /// アタッチされているプレハブから通常のプレハブを取得。
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // Uses Dictionary.Add, which throws on a duplicate key, so a second build needs
        // DestroyUIPrefabInstance to replace PartsRootInitInfo first.
        SetPrefabInitParams();

        // The keys are copied to an array before looping; SetPrefabInitParams adds a single entry,
        // so this builds only the recruit list rows with "num" set to RECRUIT_NUM.
        PrefabName[] values = PartsRootInitInfo.Keys.ToArray();
        foreach (PrefabName value in values)
        {
            // パーツのルートを生成
            string PrefabID = value.ToString();
            // The enum name is passed as the prefab id; the rest of the screen expects the created
            // rows under the numbered keys described on QuestMultiRecruitList.
            MirabexUIUtility.CreateUIPrefabInstance(PrefabID, PartsRootInitInfo[value], PartsRootDictionary);
        }
    }

    /// <summary>
    /// 読み込んだスプライトを削除
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // ゲーム開始前に移る時、切断処理
        if (Multiplay.Lobby.IsGameStart == false)
        {
            // Only when leaving before the game starts: the Bluetooth search is cancelled, the
            // link is dropped, and the state manager and shared multiplayer data are cleared. A
            // move into battle with the game flagged as started keeps the session.
            Toolbox.BlueToothConnector.BlueToothCancel();
            Toolbox.BlueToothConnector.BlueToothDisconnect();
            Toolbox.BlueToothStateManager.Clear();
            Multiplay.AllClear();
        }

        // Destroys both the rows built by CreateUIPrefabInstance and the attached prefabs
        // registered by SetScreenAttachedPrefabsPartsRoot, since both live in this one dictionary.
        foreach (KeyValuePair<string, MirabexUIPartsRootManager> pair in PartsRootDictionary)
        {
            // UIパーツルートの削除
            pair.Value.DestroyUIObject();
        }

        // IconDictionary is static, so these are the icons created by any instance of this screen
        // since the last reset.
        foreach (KeyValuePair<string, MirabexBundleIconSprite> pair in IconDictionary)
        {
            // アイコンの削除
            Destroy(pair.Value.gameObject);
        }

        // Fresh dictionaries let a later FuncInitialize call Add the same keys again without
        // throwing.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

        // Reopens FuncExec's lobby polling in case teardown happened while character info was
        // showing.
        isCharaInfoOpen = false;

        // 押下不可の解除
        canDecide = true;
    }

    /// <summary>
    /// スクリーンにアタッチされているプレハブのPartsRootを設定
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // スクリーンを取得
        GameObject screen = GameObject.Find("ScreenMultiRecruitList_screen");
        // The screen object is found by its exact name; if it is absent, nothing is registered and
        // all later attached-prefab lookups fall through their guards.
        if (screen != null)
        {
            // スクリーンにアタッチされているコンポーネントを取得
            GarbezaSceneConfig sceneComponent = screen.GetComponent<GarbezaSceneConfig>();
            if (sceneComponent != null)
            {
                // Each object list key becomes a PartsRootDictionary key; Add throws if a key is
                // already present, for example one equal to a row key.
                foreach (KeyValuePair<string, GameObject> attached in sceneComponent.objLists)
                {
                    // 各プレハブのPartsRootを取得して、グローバルに登録
                    Transform transform = GarbezaUIUtility.FindChildRecursively(attached.Value.transform, "PartsRoot");
                    // Prefabs without a "PartsRoot" child, or whose child has no manager
                    // component, are skipped without error.
                    if (transform != null)
                    {
                        MirabexUIPartsRootManager partsRoot = transform.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRoot != null)
                        {
                            partsRoot.StartUpInit(true);
                            PartsRootDictionary.Add(attached.Key, partsRoot);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// グローバルメニューのデリゲートを設定
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        // Global menu navigation then tears down this screen's prefabs and connection, as the
        // screen's own back button does.
        GlobalMenuFactory factory = GlobalMenuFactory.instance;
        if (factory != null)
        {
            // 戻るボタンを押した後の挙動を設定
            factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    /// <summary>
    /// グローバルメニューのスライドメッセージを設定
    /// </summary>
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory factory = GlobalMenuFactory.instance;
        if (factory != null)
        {
            // A text id for the sliding menu message, not literal text.
            factory.SetSlideMenuTextId("quest_scroll_08");
        }
    }

    /// <summary>
    /// プレハブの表示
    /// </summary>
    /// <param name="name">プレハブ名</param>
    /// <param name="PrefabNumber">リスト番号</param>
    public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
    {
        // Builds the same key the rows use: ShowPrefab(QuestMultiRecruitList, 2) looks up
        // "QuestMultiRecruitList_2", while 0 or a negative number looks up the bare name.
        string keyName = name.ToString();
        if(0 < PrefabNumber)
        {
            keyName = keyName + "_" + PrefabNumber;
        }

        if (PartsRootDictionary.ContainsKey(keyName))
        {
            // The object is activated before its sprite animation is played.
            PartsRootDictionary[keyName].SetActive(true);
            PartsRootDictionary[keyName].PlaySpritesAnimation(false);
        }
    }

    /// <summary>
    /// プレハブの非表示
    /// </summary>
    /// <param name="name">プレハブ名</param>
    /// <param name="PrefabNumber">リスト番号</param>
    public void HidePrefab(PrefabName name, int PrefabNumber = 0)
    {
        // Builds the same key as ShowPrefab; an unknown key does nothing.
        string keyName = name.ToString();
        if (0 < PrefabNumber)
        {
            keyName = keyName + "_" + PrefabNumber;
        }

        if (PartsRootDictionary.ContainsKey(keyName))
        {
            PartsRootDictionary[keyName].SetActive(false);
        }
    }

    /// <summary>
    /// ドロップの切り替えボタンの設定
    /// </summary>
    public void SetTopMenuSwitchButton()
    {
        // Shows the switch button and its background and hooks the tap handler. FuncInitialize
        // hides both again right after in SetTopMenuSwitchButtonVisible, so the button starts
        // hidden with its handler already set.
        string attachedKeyStr = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(attachedKeyStr))
        {
            // スイッチボタンの表示
            PartsRootDictionary[attachedKeyStr].SetActiveSpecifiedObject("SystemButton", true);
            PartsRootDictionary[attachedKeyStr].SetActiveSpecifiedObject("SystemButtonBg", true);

            // スイッチボタンのデリゲートがきれいに描けていないので補完処理
            GarbezaUICommonButton button = PartsRootDictionary[attachedKeyStr].GetButtonComponent("SystemButton");
            if (button != null)
            {
                // Overrides whatever tap delegate the prefab carries with this screen's handler.
                button.OnTapDelegate = TappedTopMenuSwitchButton;
            }
        }
    }

    /// <summary>
    /// トップメニュースイッチボタンをタップ
    /// </summary>
    /// <param name="obj">GameObject</param>
    public void TappedTopMenuSwitchButton(GameObject obj)
    {
        // Tears down before queuing the chapter list screen, so the Bluetooth session is also
        // dropped if the game has not started.
        DestroyUIPrefabInstance();

        // シーン遷移の予約
        Toolbox.UIManager.SetNextScreen("ScreenEventQuestChapterList");
    }

    /// <summary>
    /// スイッチボタンの表示設定
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        // Hides the same two objects that SetTopMenuSwitchButton shows; call order decides which
        // state remains.
        string attachedKeyStr = AttachedPrefabName.HomeTitle.ToString();
        // スイッチボタンの表示
        if (PartsRootDictionary.ContainsKey(attachedKeyStr))
        {
            // スイッチボタンの表示
            PartsRootDictionary[attachedKeyStr].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[attachedKeyStr].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /// <summary>
    /// トップメニューボタンのテキストを設定
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string attachedKeyStr = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(attachedKeyStr))
        {
            // Sets the title through a text id rather than literal text.
            PartsRootDictionary[attachedKeyStr].SetChildTextId("TitleText", "screen_multirecruitlist_title01");
        }
    }

    /// <summary>
    /// トップメニューの戻るボタンの設定
    /// </summary>
    public void SetTopMenuBackButton()
    {
        string attachedKeyStr = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(attachedKeyStr))
        {
            GarbezaUICommonButton button = PartsRootDictionary[attachedKeyStr].GetButtonComponent("BackButton");
            if (button != null)
            {
                // The same handler is also hooked to the recruit panel's back button in
                // SetDisconnectButton, so both buttons leave the screen the same way.
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// トップメニューの戻るボタンをタップ
    /// </summary>
    /// <param name="gameObject">GameObject</param>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // 通常プレハブの削除
        DestroyUIPrefabInstance();

        // バック送り
        Toolbox.UIManager.SetBackScreen();
    }

    /// <summary>
    /// 募集リストの表示
    /// </summary>
	public void ShowRecruitList()
	{
        // 待ち人数のぶんだけ表示
        for (int i = 1; i <= RECRUIT_NUM; ++i)
        {
            // Rows are numbered from 1 to match the keys created by CreateUIPrefabInstance.
            string prefabIdKeyStr = PrefabName.QuestMultiRecruitList.ToString();
            string keyStr = prefabIdKeyStr + "_" + i;
            if (PartsRootDictionary.ContainsKey(keyStr))
            {
                // Rows are stacked downward from the start position: with 220 and 125 the rows sit
                // at y = 220, 95, -30 and -155.
                PartsRootDictionary[keyStr].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * (i - 1));

                // 募集リストの押下デリゲート設定
                GarbezaUICommonButton button = PartsRootDictionary[keyStr].GetButtonComponent("ListBoard");
                if (button != null)
                {
                    // The pressing handler opens character info and disables the button, and the
                    // press delegate enables it again, so one hold opens the panel only once.
                    button.pressedProc = PressingRecruitList;
                    button.OnPressDelegate = PressedRecruitList;
                }

                // Only rows that exist are activated; missing numbers leave gaps in the list.
                PartsRootDictionary[keyStr].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 募集リストボタンの押下中
    /// </summary>
    /// <param name="obj">GameObject</param>
    public void PressingRecruitList(GameObject obj)
    {
        // A disabled button means info was already opened during this press, so nothing is
        // repeated.
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if(button != null && button.Disable == false)
        {
            // The row's manager sits on the button's parent, and its name carries the 1-based row
            // number.
            MirabexUIPartsRootManager partsRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
            if(partsRoot != null)
            {
                int prefabNumber = partsRoot.GetName().ExtractNameToInt();

                Character character = null;

                // Row n shows the nth shared multiplayer character when enough exist: with three
                // characters, row 2 uses index 1 and row 4 finds none and opens nothing.
                if (Multiplay.MultiCharacters.Count >= prefabNumber)
                {
                    // データがある場合使う
                    character = Multiplay.MultiCharacters[prefabNumber - 1];
                }
                else if(prefabNumber == 1)
                {
                    // マルチが募集していない場合は自分のキャラで表示
                    character = UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter;
                }

                // Disabling first stops the same press from opening the panel again until
                // PressedRecruitList clears the flag.
                if (character != null)
                {
                    // 押下不可にしておく
                    button.Disable = true;

                    // キャラクター情報を開く
                    CharacterInfomationFactory CharacterInfo = CharacterInfomationFactory.instance;
                    if (CharacterInfo != null)
                    {
                        // Every child of the GUI panel is hidden while the info panel is up;
                        // ResetRecruitListForDelegate shows them all again when it closes.
                        GameObject ownerObj = Toolbox.UIManager.GetPanel("GUI", false);
                        foreach(Transform child in ownerObj.transform)
                        {
                            child.gameObject.SetActive(false);
                        }

                        // コールバックの登録
                        CharacterInfo.FinishDelegate = ResetRecruitListForDelegate;

                        // キャラクター情報を開く
                        CharacterInfo.ShowCharacterInfomation(character);

                        // Pauses FuncExec's lobby polling so the hidden rows are not rebuilt under
                        // the panel.
                        isCharaInfoOpen = true;
                    }

                    // ボタンの押下解除
                    button.ForceButtonRelease();
                }
            }
        }
    }

    /// <summary>
    /// 募集リストボタンが押下されている状態
    /// </summary>
    /// <param name="obj">GameObject</param>
    public void PressedRecruitList(GameObject obj)
    {
        // Clears the disabled flag set by PressingRecruitList so the row can be pressed again.
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if (button != null && button.Disable == true)
        {
            button.Disable = false;
        }
    }

    /// <summary>
    /// 募集リストを非表示にしてないUIを表示する
    /// （ＤＩＡＬＯＧ状態などから復帰した場合に表示する、主にキャラクター情報用）
    /// </summary>
    public void ResetRecruitListForDelegate()
    {
        // Runs as the info panel's finish callback and shows every GUI child again, including any
        // that were hidden before the panel opened.
        GameObject ownerObj = Toolbox.UIManager.GetPanel("GUI", false);
        foreach (Transform child in ownerObj.transform)
        {
            child.gameObject.SetActive(true);
        }

        // A lobby update that arrived while polling was paused is still flagged, so it is applied
        // here right away.
        SetConnectPlayerData();
        isCharaInfoOpen = false;
    }

    /// <summary>
    /// 募集リストのプレイヤー情報のリセット
    /// </summary>
    private void ResetRecruitListPlayerInfo()
    {
        // 待ち人数のぶんだけ表示
        for (int i = 1; i <= RECRUIT_NUM; ++i)
        {
            string prefabIdKeyStr = PrefabName.QuestMultiRecruitList.ToString();
            string keyStr = prefabIdKeyStr + "_" + i;
            if (PartsRootDictionary.ContainsKey(keyStr))
            {
                // Blanks the name and shows the join text on every row; icons are not touched
                // here, and SetConnectPlayerData destroys them beforehand.
                PartsRootDictionary[keyStr].SetChildText("playernameText", string.Empty);
                PartsRootDictionary[keyStr].SetActiveSpecifiedObject("joinText", true);
            }
        }
    }
    /// <summary>
    /// 募集リストのプレイヤー情報設定
    /// </summary>
    public void SetRecruitListPlayerInfo(int listNumber, string playerName, Character character)
    {
        PrefabName prefab = PrefabName.QuestMultiRecruitList;

        // For example, listNumber 2 gives "QuestMultiRecruitList_2"; an unknown number does
        // nothing at all.
        string keyStr = prefab.ToString() + "_" + listNumber.ToString();

        if (PartsRootDictionary.ContainsKey(keyStr))
        {
            PartsRootDictionary[keyStr].SetChildText("playernameText", playerName);
            PartsRootDictionary[keyStr].SetActiveSpecifiedObject("joinText", false);
            // Icons are keyed "CharacterIcon" plus the row number, so a row keeps its first icon
            // until the dictionary is reset, even when its name text changes.
            string labelName = ICON_NAME + listNumber;
            if (IconDictionary.ContainsKey(labelName) == false)
            {
                // 目印プレハブを作成
                GameObject iconObj = GarbezaUIUtility.AddChild(PartsRootDictionary[keyStr].transform.parent.gameObject, null);
                // The icon object is a child of the row's parent, not of the row, and is named
                // after the dictionary key.
                iconObj.name = labelName;

                // 位置の算出
                GarbezaUIParts iconParts = PartsRootDictionary[keyStr].GetUIParts("charaIcon");
                GarbezaUIParts boardParts = PartsRootDictionary[keyStr].GetUIParts("ListBoard");
                // Because the icon is a sibling of the row, the row's and the board's y offsets
                // are added to the icon's own y to place it over that row; x is the icon's own x
                // and z is the row's z.
                Vector3 position = new Vector3(
                    iconParts.transform.localPosition.x,
                    iconParts.transform.localPosition.y + PartsRootDictionary[keyStr].transform.localPosition.y + boardParts.transform.localPosition.y,
                    PartsRootDictionary[keyStr].transform.localPosition.z);

                MirabexBundleIconSprite iconSprite = MirabexBundleIconSprite.CreateBundleIconParts(
                    "icon", position, iconParts.transform.localScale, iconObj);

                // The character may be null when a lobby entry has a slot id other than 1 or 2.
                iconSprite.SetIconFromCharacter(character, MirabexBundleIconSprite.IconLabelTextType.Lv);

                IconDictionary.Add(iconObj.name, iconSprite);
            }
        }
    }

    /// <summary>
    /// スクリーンの更新
    /// </summary>
    public override bool FuncExec()
    {
        // キャラクター情報表示中は、更新しない
        if (isCharaInfoOpen == false)
        {
            // 接続情報更新
            SetConnectPlayerData();
        }

        // Returns true every frame; the only work here is the polled lobby update.
        return true;
    }

    /// <summary>
    /// プレイヤーキャラクター情報の設定
    /// </summary>
    public void SetPlayerCharacterData()
    {
        // マッチングデータ
        MatchingData<Character> playerMatchingData = new MatchingData<Character>(
            BlueToothPluginBinding.BlueToothGetMyPeerID(),
            UserStatus.UserId,
            UserStatus.UserName,
            UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter,
            UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckSecondCharacter,
            true, 1, 1);

        // Each call adds another entry, and the entry count is what gates the start button and its
        // tap.
        Multiplay.MatchingPlayers.Add(playerMatchingData);
    }

    /// <summary>
    /// プレイヤー番号の設定
    /// </summary>
    public void SetPlayerNumber(int prefabNumber, int playerNumber)
    {
        // The number icon's sprite is named from the player number: player 3 shows "player_3" and
        // 0 shows "player_0".
        string keyStr = PrefabName.QuestMultiRecruitList.ToString() + "_" + prefabNumber.ToString();
        if (PartsRootDictionary.ContainsKey(keyStr))
        {
            // プレイヤー番号のアイコンのスプライトを切り替える
            PartsRootDictionary[keyStr].GetUIParts("playerNoIcon").Sprite.spriteName = "player_" + playerNumber;
        }
    }

    /// <summary>
    /// プレイヤー情報の更新
    /// </summary>
    public void SetConnectPlayerData()
    {
        // Nothing changes until the lobby raises its update flag, so the rows are rebuilt only
        // when the player list changes, not every frame.
        if (Multiplay.Lobby.IsUpdate == true)
        {
            // アイコンを消す
            foreach (KeyValuePair<string, MirabexBundleIconSprite> connectIconPair in IconDictionary)
            {
                // All icons are destroyed and the dictionary replaced so that
                // SetRecruitListPlayerInfo creates fresh ones for the new client order.
                Destroy(connectIconPair.Value.gameObject);
            }
            IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

            //ジョインテキストを出す
            ResetRecruitListPlayerInfo();

            //プレイヤー番号
            for (int i = 1; i <= RECRUIT_NUM; i++)
            {
                // Numbers are reset first so that rows no longer occupied do not keep a stale
                // player number.
                SetPlayerNumber(i, i == 1 ? 1 : 0);
            }

            // 情報を表示する
            List<MatchingData<Character>> clientList = Multiplay.Lobby.ClientList;
            int index = 0;
            Character character;

            // Clients fill rows in list order from row 1; with three clients, rows 1 to 3 are
            // filled and row 4 keeps its join text, while clients past RECRUIT_NUM have no row and
            // are skipped.
            foreach(MatchingData<Character> matchingData in clientList)
            {
                // Incremented before use, so the first client maps to row 1.
                index += 1;
                character = null;

                // The slot id picks which of the player's two deck characters shows on the icon;
                // any other value leaves it null.
                switch (matchingData.SlotId)
                {
                    case 1:
                        character = matchingData.Character1;
                        break;
                    case 2:
                        character = matchingData.Character2;
                        break;
                    default:
                        break;
                }

                SetRecruitListPlayerInfo(index, matchingData.UserName, character);

                SetPlayerNumber(index, matchingData.PlayerNumber);
            }

            // 更新中断
            Multiplay.Lobby.IsUpdate = false;

            // プレイヤー数によって出発ボタンをロック解除
            if (2 <= Multiplay.MatchingPlayers.Count)
            {
                // The button sprite follows the matching player count, not the lobby client count;
                // two or more players show "button_03" and fewer show "button_01", the same rule
                // TappedBattleStartButton checks.
                SetBattleStartButton("button_03");
            }
            else
            {
                SetBattleStartButton("button_01");
            }
        }
    }

    /// <summary>
    /// 出発ボタンの状態を設定
    /// </summary>
    /// <param name="sprite">"button_01"OFFビジュアル/"button_03"ONビジュアル</param>
    /// <example>
    /// new 通常:"button_01"/点滅:"button_02"/押下:"button_03"
    /// </example>
    public void SetBattleStartButton(string sprite)
    {
        // Changes only the sprite; whether a tap starts the quest is decided by
        // TappedBattleStartButton.
        string keyStr = AttachedPrefabName.RecruitButton.ToString();
        if (PartsRootDictionary.ContainsKey(keyStr))
        {
            GarbezaUIParts parts = PartsRootDictionary[keyStr].GetUIParts("RecruitButtonStart");
            if (parts != null)
            {
                parts.Sprite.spriteName = sprite;
            }
        }
    }

    /// <summary>
    /// 出発ボタンのデリゲートを登録する
    /// HACK: ボタンテキストのデリゲート位置がきれいに描けていないので補完。
    /// </summary>
    public void SetBattleStartButton()
    {
        // This parameterless overload hooks the tap handler, while the string overload only swaps
        // the sprite.
        string keyStr = AttachedPrefabName.RecruitButton.ToString();
        if (PartsRootDictionary.ContainsKey(keyStr))
        {
            GarbezaUICommonButton button = PartsRootDictionary[keyStr].GetButtonComponent("RecruitButtonStart");
            if (button != null)
            {
                button.OnTapDelegate = TappedBattleStartButton;
            }
        }
    }

    /// <summary>
    /// 出発ボタンをタップ
    /// </summary>
    /// <param name="gameObject">GameObject</param>
    public void TappedBattleStartButton(GameObject gameObject)
    {
        // プレイヤーが二人以上。そしてボタンの連打防止
        if (2 <= Multiplay.MatchingPlayers.Count && canDecide == true)
        {
            // ボタンの押下不可にする
            DisableUIInput();

            // DisableUIInput has already cleared canDecide, so further taps are ignored while this
            // sequence runs.
            StartCoroutine(QuestStartConnect());
        }
    }

    /// <summary>
    /// Saves the deck and stops on failure, checks for a pending error message, and seeds the
    /// shared drop seed. It then queues the start notice and posts the quest start, and the scene
    /// changes to battle only when that post succeeds with no error flags set.
    /// </summary>
    public IEnumerator QuestStartConnect()
    {
        // デッキは保存する
        int deckId = UserStatus.UsingDeckId;

        // ゲーム中では表示しない
        Toolbox.NowLoadingManager.SetEnableNowLoading(false);

        // デッキの保存
        Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
        // Deck ids start at 1 while DeckList is indexed from 0, so deck 2 reads DeckList[1].
        Toolbox.NetworkManager.SetParam_SaveDeck(
            (DeckId)deckId,
            UserDeck.DeckList[deckId - 1].SlotId1,
            UserDeck.DeckList[deckId - 1].SlotId2,
            UserDeck.DeckList[deckId - 1].SlotId3);

        // Set to false by the callback on any result other than Success; the sequence then stops
        // before anything else is sent.
        bool savedDeck = true;

        // Yielding on the manager's coroutine waits for the save request to finish before
        // continuing.
        yield return Toolbox.NetworkManager.StartCoroutine(
            Toolbox.NetworkManager.Connect(code =>
            {
                if (code != NetworkTaskBase.EndCode.Success) { savedDeck = false;}
            }));

        if(savedDeck == false)
        {
            yield break;
        }
        
        // エラーが発生していればクエストを開始しない
        questErrorMesBox = MirabexUIUtility.CreateErrorMessage(CancelMultiProc,true);
        // A non-null box means an error message is showing; the sequence stops here, and
        // CancelMultiProc, which is handed to it, tears down the screen and resets.
        if(questErrorMesBox != null)
        {
            // エラーボックスをタップするまで待っている
            yield break;
        }


        // シード値を生成
        int dropSeed = UnityEngine.Random.Range(1, 9999999);
        // Random.Range with ints excludes the upper bound, so the seed lies between 1 and 9999998;
        // the same value is sent as the quest start timestamp.
        Multiplay.DropSeed = dropSeed;

        // 出発通知予約
        Toolbox.BlueToothStateManager.StartBattleStart();

        // クエスト開始情報をセット
        UserStatus.QuestStartProgress = UserStatus.QuestProgress;
        // The post data is reset before filling, and the host id is taken from the first entry in
        // the shared player list.
        QuestResultPostData.Reset();
        QuestResultPostData.host_userId = Multiplay.MultiPlayers[0].UserId;
        QuestResultPostData.quest_start_timestamp = Multiplay.DropSeed;

        Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStartMlt, true);
        Toolbox.NetworkManager.SetParam_QuestStartMulti(
            UserStatus.IsSelectQuestEvent,
            Multiplay.QuestId,
            QuestResultPostData.host_userId,
            QuestResultPostData.quest_start_timestamp
            );

        // This request is not yielded on, so the coroutine ends here and the callback runs when
        // the request completes.
        StartCoroutine(Toolbox.NetworkManager.Connect(ret =>
        {
            // A debug menu flag or a quest selection error opens the error window regardless of
            // the request's result.
            if (GarbezaUIDebugMenu.IsQuestStartError || SelectQuestInfo.IsError)
            {
                CreateQuestErrorWindow();
            }
            else
            {
                // A non-Success result without either error flag does nothing here.
                if (ret == NetworkTaskBase.EndCode.Success)
                {
                    // 通常プレハブを削除
                    DestroyUIPrefabInstance();
                    // ロードを挟む
                    Toolbox.NowLoadingManager.SetEnableNowLoading(true);
                    // バトルシーンに移行
                    Toolbox.SceneManager.ChangeScene("Battle");
                }
            }
        }));
    }


    /// <summary>
    /// Tears down the screen, which also drops the connection if the game has not started, and then
    /// performs a software reset.
    /// </summary>
    public void CancelMultiProc()
    {
        DestroyUIPrefabInstance();
        MirabexSystem.SoftwareReset();
    }

    /// <summary>
    /// クエスト開始エラー発生時ウィンドウの生成
    /// </summary>
    public void CreateQuestErrorWindow()
    {
        // An existing window with this name is reused and its buttons reset instead of a second
        // one being created.
        GameObject obj = GameObject.Find("QuestErrorWindow");
        if (obj == null)
        {
            // New windows are created on the FrontGUI panel.
            GameObject ownerObj = Toolbox.UIManager.GetPanel("FrontGUI", false);
            questErrorMesBox = MirabexCommonMessageBox.CreateCommonMessageBox("QuestErrorWindow", ownerObj);
            if (questErrorMesBox != null)
            {
                // The window gets one button, with text id "lbl_btn_0000", which calls
                // TapQuestErrorWindow.
                List<MirabexCommonMessageBox.MirabexMessageButtonState> StateList =
                    new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                string text = Toolbox.SystemText.Get("screen_questdeck01");
                MirabexCommonMessageBox.MirabexMessageButtonState state;
                state.buttonText = "lbl_btn_0000";
                state.buttonTap = TapQuestErrorWindow;
                StateList.Add(state);

                questErrorMesBox.SetMessageBoxTitleFromID("screen_questdeck02");
                questErrorMesBox.SetMessageBoxMessageFromText(text);
                questErrorMesBox.SetMessageBoxButtonFromID(StateList.ToArray());
                // Assigning a Vector2 to localPosition keeps x and y and sets z to 0.
                questErrorMesBox.TransformRoot.transform.localPosition =
                    new Vector2(questErrorMesBox.TransformRoot.transform.localPosition.x, questErrorMesBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            questErrorMesBox = obj.GetComponent<MirabexCommonMessageBox>();
            if (questErrorMesBox != null)
            {
                // Resets the buttons of a window that already exists so it can be tapped again.
                questErrorMesBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// クエスト開始エラー発生時ウィンドウのボタンデリゲート
    /// </summary>
    /// <param name="obj">GameObject</param>
    /// <param name="msgBox">MirabexCommonMessageBox</param>
    public void TapQuestErrorWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (questErrorMesBox != null)
        {
            // Destroys whichever box is stored in the field, then tears down the screen and loads
            // the main scene.
            Destroy(questErrorMesBox.gameObject);
        }

        // 通常プレハブを削除
        DestroyUIPrefabInstance();

        // メインシーンに移行
        Toolbox.SceneManager.ChangeScene("Main");
    }

    /// <summary>
    /// 連携切断ボタンの設定
    /// </summary>
    public void SetDisconnectButton()
    {
        string keyStr = AttachedPrefabName.RecruitButton.ToString();
        if (PartsRootDictionary.ContainsKey(keyStr))
        {
            GarbezaUICommonButton button = PartsRootDictionary[keyStr].GetButtonComponent("RecruitButtonBack");
            if (button != null)
            {
                // The recruit panel's back button shares the top menu back handler, so it also
                // tears down and returns to the previous screen.
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// ボタンの入力を制御
    /// </summary>
    public void DisableUIInput()
    {
        // 押下不可
        canDecide = false;

        // 出発前は戻るボタンを押下不可
        DisableTopMenuBackButton();

        // メニューは押下不可
        GlobalMenuFactory gMenu = GlobalMenuFactory.instance;
        if (gMenu != null)
        {
            // Turns off the global menu buttons so that no other navigation starts during the
            // quest start sequence.
            gMenu.SetButtonActive(false);
        }
    }

    /// <summary>
    /// Removes the back button's tap handler and disables it; nothing in this screen hooks the
    /// handler again except SetTopMenuBackButton during FuncInitialize.
    /// </summary>
    public void DisableTopMenuBackButton()
    {
        string attachedKeyStr = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(attachedKeyStr))
        {
            GarbezaUICommonButton button = PartsRootDictionary[attachedKeyStr].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = null;
                button.Disable = true;
            }
        }
    }
}
