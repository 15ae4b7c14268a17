/*
 * Runs the multiplayer recruit lobby screen. It builds four numbered list slots, registers the
 * title and start/back button prefabs, wires their buttons and starts a Photon server connection
 * in FuncInitialize. FuncExec redraws slot names, icons and player-number sprites from
 * NetworkMultiPlay whenever its IsUpdate flag is set, unless a character info panel is open. The
 * start button runs QuestStartConnect, which saves the deck, closes the room and posts the quest
 * start before loading the Battle scene. The exit handlers shown here all go through
 * DestroyUIPrefabInstance, which tears down parts and icons and, unless the game has started,
 * disconnects Photon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;
using JsonFx.Json;
using System;

public class ScreenNtMultiRecruitList : ScreenControllerBase
{
    public const float EXP_GAUGE_FRAME              = 99.0f;
    public const float STAMINA_GAUGE_FRAME          = 99.0f;
    /// <summary>
    /// Slot i is placed at y = LIST_START_POSITION - LIST_OFFSET * (i - 1), so slots 1 to 4 sit at
    /// 220, 95, -30 and -155.
    /// </summary>
    public const float LIST_START_POSITION          = 220.0f;
    public const float LIST_OFFSET                  = 125.0f;
    public const float BOTTOM_TEXT_SLIDE_SPEED      = 1.0f;
    /// <summary>
    /// Number of recruit slots. Slot loops run from 1 to this value, and it is passed as the "num"
    /// init parameter. Lookups expect keys QuestMultiRecruitList_1 to QuestMultiRecruitList_4.
    /// </summary>
    public const int RECRUIT_NUM                    = 4;
    /// <summary>
    /// Prefix of the icon keys; for example, slot 3's icon holder object and IconDictionary key are
    /// both "CharacterIcon3".
    /// </summary>
    public const string ICON_NAME                   = "CharacterIcon";
    /// <summary>
    /// Set only at the end of FuncInitialize and read through IsInit; DestroyUIPrefabInstance does
    /// not clear it.
    /// </summary>
    private bool isInit                             = false;
    /// <summary>
    /// True while the character info panel is shown; FuncExec skips player refreshes until
    /// ResetRecruitListForDelegate clears it.
    /// </summary>
    private bool isCharaInfoOpen                    = false;
    /// <summary>
    /// Holds whichever message box QuestStartConnect or CreateQuestErrorWindow last produced, so
    /// TapQuestErrorWindow can destroy it.
    /// </summary>
    private MirabexCommonMessageBox questErrorMesBox = null;

    // 管理しているPartsRootリスト
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    // 生成するPartsRootのInit情報
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    // テクスチャキャッシュ用
    private static Dictionary<string, MirabexBundleIconSprite> IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

    /// <summary>
    /// Cleared by DisableUIInput once a start is under way, so a second tap cannot launch
    /// QuestStartConnect again; within this class only DestroyUIPrefabInstance sets it back to
    /// true.
    /// </summary>
    private bool canDecide = true;

    /// <summary>
    /// Unity calls this on pause and resume; pausing leaves the lobby exactly as the back button
    /// would, tearing down the UI and, before the game starts, the Photon connection.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Console.LogCurrentMethod();
            this.TappedTopMenuBackButton(null);
        }
    }

    // 作るプレハブ情報を設定
    public void SetPrefabInitParams()
    {
        // Dictionary.Add throws if the key is already present, so this must run once per setup;
        // DestroyUIPrefabInstance replaces the dictionary so the next FuncInitialize can add
        // again.
        PartsRootInitInfo.Add(PrefabName.QuestMultiRecruitList, new Dictionary<string, float>() { { "num", RECRUIT_NUM } });
    }

    /// <summary>
    /// Order matters: parts must be created and the attached prefab roots registered before any of
    /// the Set calls, since each looks its prefab up in PartsRootDictionary and silently does
    /// nothing when the key is missing.
    /// </summary>
    public override bool FuncInitialize()
    {
        // スクリーンスライドフラグを切る
        Toolbox.ScreenSlideManager.IsSlide = false;

        // パーツ生成
        CreateUIPrefabInstance();

        // ユーザデータ取得 & パーツセット
        // セット
        SetScreenAttachedPrefabsPartsRoot();

        // グローバルメニューデリゲートセット
        SetGlobalMenuDelegate();

        // グローバルメニュースライドテキスト設定
        SetGlobalSlideMessage();

        // トップメニュー戻るボタン
        SetTopMenuBackButton();

        // トップメニュータイトルボタン
        SetTopMenuButtonText();

        // トップメニュースイッチボタン
        SetTopMenuSwitchButton();

        // トップメニュースイッチボタンの表示(マルチは無効にしておく)
        SetTopMenuSwitchButtonVisible();

        // 出発ボタン
        SetBattleStartButton();

        // 切断ボタン
        SetDisconnectButton();

        // クエスト一覧
        ShowRecruitList();

        // 自分の情報
        SetRecruitListPlayerInfo(1, UserStatus.UserName, UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter);

        // 出発ボタンをスプライト名で変える
        Toolbox.PhotonStateManager.StartConnect(PhotonConnector.ConnectTypes.Server);
        // Starts with the one-player sprite; SetConnectPlayerData switches to button_03 once more
        // than one player is present.
        SetBattleStartButton("button_01");

        // Slot 1 shows player_1 for the local user, and slots 2 to 4 show player_0 until network
        // data arrives.
        for (int i = 1; i <= RECRUIT_NUM; i++)
        {
            SetPlayerNumber(i, (i == 1) ? 1 : 0);
        }

        isInit = true;

        // A failed Photon connection leaves the lobby through the back button handler, unless the
        // game has already started.
        Toolbox.PhotonConnector.FailedToConnectToPhoton = new Action(() =>
        {
            if (!NetworkMultiPlay.IsGameStart)
            {
                TappedTopMenuBackButton(null);
            }
        });

        return true;
    }

    public bool IsInit()
    {
        return isInit;
    }

    // UIプレハブを生成する
    public void CreateUIPrefabInstance()
    {
        // プレハブ管理情報を格納する
        SetPrefabInitParams();

        // プレハブインスタンスを生成する
        PrefabName[] PrefabArray = this.PartsRootInitInfo.Keys.ToArray();
        // Each PrefabName member is created with its own init parameters, and the resulting parts
        // roots are added to PartsRootDictionary.
        foreach (var prefabNameEnum in PrefabArray)
        {
            string ObjName = prefabNameEnum.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(ObjName, PartsRootInitInfo[prefabNameEnum], this.PartsRootDictionary);
        }
    }

    // UIプレハブを削除する
    public void DestroyUIPrefabInstance()
    {
        // Once the game has started, the Photon session and multiplayer state are kept for the
        // battle; otherwise leaving this screen drops the connection and clears that state.
        if (!NetworkMultiPlay.IsGameStart)
        {
            Toolbox.PhotonConnector.PhotonDisconnect();
            NetworkMultiPlay.AllClear();
        }

        foreach (var list in PartsRootDictionary)
        {
            list.Value.DestroyUIObject();
        }

        // IconDictionary is static, so icons left from an earlier run of this screen are destroyed
        // here too. All three dictionaries are then replaced rather than cleared.
        foreach (var icon in IconDictionary)
        {
            GameObject.Destroy(icon.Value.gameObject);
        }

        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

        // インフォウインドウフラグリセット
        isCharaInfoOpen = false;

        // 決定ボタン
        this.canDecide = true;
    }

    // 生成されたプレハブが保持しているパーツルートマネージャを管理者リストに登録
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // 生成されたパーツルートマネージャを探索する
        GameObject ScreenRoot = GameObject.Find("ScreenNtMultiRecruitList_screen");
        // Each objLists entry is registered under its key when its object has a PartsRoot child
        // with a MirabexUIPartsRootManager; the AttachedPrefabName lookups match those keys. Add
        // throws on a key that is already present.
        if (ScreenRoot != null)
        {
            GarbezaSceneConfig Config = ScreenRoot.GetComponent<GarbezaSceneConfig>();                                  // GarbezaSceneConfig設定スクリプトを取得する
            if (Config != null)
            {
                foreach (var record in Config.objLists)                                             // 設定スクリプトから指定されたオブジェクトを取り出す
                {
                    Transform PrefabRootChild = GarbezaUIUtility.FindChildRecursively(record.Value.transform, "PartsRoot");
                    if (PrefabRootChild != null)
                    {
                        MirabexUIPartsRootManager RootManager = PrefabRootChild.GetComponent<MirabexUIPartsRootManager>();
                        if (RootManager != null)
                        {
                            RootManager.StartUpInit(true);
                            PartsRootDictionary.Add(record.Key, RootManager);
                        }
                    }
                }
            }
        }
    }

    // グローバルメニューにデリゲートを登録する
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory Menu = GlobalMenuFactory.instance;
        if (Menu != null)
        {
            // Any global menu button tap first tears down this screen's UI, including the Photon
            // disconnect before game start.
            Menu.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    // グローバルメニューにスライドテキストを登録する
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory Menu = GlobalMenuFactory.instance;
        if (Menu != null)
        {
            Menu.SetSlideMenuTextId("quest_scroll_08");
        }
    }

    // 個別プレハブ表示
    public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
    {
        string stringName = name.ToString();
        // Numbered prefabs get a suffix: (QuestMultiRecruitList, 3) looks up
        // "QuestMultiRecruitList_3", while 0 or less uses the bare name. A key that is not
        // registered is ignored.
        if (0 < PrefabNumber)
        {
            stringName = stringName + "_" + PrefabNumber;
        }
        if (PartsRootDictionary.ContainsKey(stringName))
        {
            PartsRootDictionary[stringName].SetActive(true);
            PartsRootDictionary[stringName].PlaySpritesAnimation(false);
        }
    }
    // 個別プレハブ非表示
    public void HidePrefab(PrefabName name, int PrefabNumber = 0)
    {
        string stringName = name.ToString();
        if (0 < PrefabNumber)
        {
            stringName = stringName + "_" + PrefabNumber;
        }
        // Uses the same key rule as ShowPrefab but only deactivates, without touching sprite
        // animations.
        if (PartsRootDictionary.ContainsKey(stringName))
        {
            PartsRootDictionary[stringName].SetActive(false);
        }
    }

    // トップメニュー ==================================================================
    #region TopMenu

    // ソロボタンのセット
    public void SetTopMenuSwitchButton()
    {
        string AttachedPrefab = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(AttachedPrefab))
        {
            // 見える仕様になっていたら見えるようにする
            PartsRootDictionary[AttachedPrefab].SetActiveSpecifiedObject("SystemButton", true);
            PartsRootDictionary[AttachedPrefab].SetActiveSpecifiedObject("SystemButtonBg", true);
            // The tap handler is bound even though SetTopMenuSwitchButtonVisible, called right
            // after in FuncInitialize, hides the button and its background again.
            GarbezaUICommonButton Button = PartsRootDictionary[AttachedPrefab].GetButtonComponent("SystemButton");
            if (Button != null)
            {
                Button.OnTapDelegate = TappedTopMenuSwitchButton;
            }
        }
    }

    // ソロボタン押下
    public void TappedTopMenuSwitchButton(GameObject obj)
    {
        // Goes to the solo event quest chapter list after tearing down this screen.
        DestroyUIPrefabInstance();

        Toolbox.UIManager.SetNextScreen("ScreenEventQuestChapterList", null, null, true);
        return;
    }

    // ソロボタンの表示(マルチは表示しない)
    public void SetTopMenuSwitchButtonVisible()
    {
        string AttachedPrefab = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(AttachedPrefab))
        {
            // Runs after SetTopMenuSwitchButton and undoes its visibility, so the solo switch
            // stays hidden on this multiplayer screen.
            PartsRootDictionary[AttachedPrefab].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[AttachedPrefab].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    // タイトルテキストのセット
    public void SetTopMenuButtonText()
    {
        string AttachedPrefab = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(AttachedPrefab))
        {
            PartsRootDictionary[AttachedPrefab].SetChildTextId("TitleText", "screen_multirecruitlist_title01");
        }
    }

    // 戻るボタンのセット
    public void SetTopMenuBackButton()
    {
        string AttachedPrefab = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(AttachedPrefab))
        {
            GarbezaUICommonButton Button = PartsRootDictionary[AttachedPrefab].GetButtonComponent("BackButton");
            if (Button != null)
            {
                Button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    // 戻るボタン押下
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Shared by the title back button, the disconnect button, app pause and Photon connection
        // failure; teardown runs before the screen change.
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetBackScreen();
        return;
    }
    #endregion

    // 募集リスト周り ===================================================================
    #region RecruitList

    // 募集リスト
    public void ShowRecruitList()
    {
        for (int i = 1; i <= RECRUIT_NUM; i++)
        {
            // Enum plus number yields keys like QuestMultiRecruitList_2. PressingRecruitList opens
            // the info panel on press, and PressedRecruitList re-enables the board afterwards.
            string PrefabName = ScreenNtMultiRecruitList.PrefabName.QuestMultiRecruitList + "_" + i;
            if (PartsRootDictionary.ContainsKey(PrefabName))
            {
                PartsRootDictionary[PrefabName].transform.localPosition = new Vector2(0.0f, LIST_START_POSITION - LIST_OFFSET * (i - 1));
                GarbezaUICommonButton Button = PartsRootDictionary[PrefabName].GetButtonComponent("ListBoard");
                if (Button != null)
                {
                    Button.pressedProc = PressingRecruitList;
                    Button.OnPressDelegate = PressedRecruitList;
                }
                PartsRootDictionary[PrefabName].SetActive(true);
            }
        }
    }

    // 募集リスト押下
    public void PressingRecruitList(GameObject obj)
    {
        // Disabled boards are ignored, which keeps a held press from opening the panel twice.
        GarbezaUICommonButton Button = obj.GetComponent<GarbezaUICommonButton>();
        if (Button != null && !Button.Disable)
        {
            MirabexUIPartsRootManager Root = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
            if (Root != null)
            {
                // The slot number comes from the parts root's name via ExtractNameToInt and is
                // 1-based, so slot n reads PlayerCharacters[n - 1].
                int index = MirabexUIUtility.ExtractNameToInt(Root.GetName());
                Character character = null;
                // When the network list is too short for this slot, only slot 1 falls back to the
                // local user's deck leader. For example, index 2 with one entry leaves character
                // null, and nothing opens.
                if (NetworkMultiPlay.PlayerCharacters.Count >= index)
                {
                    var player = NetworkMultiPlay.PlayerCharacters[index - 1];
                    if (player != null)
                    {
                        character = player.GetCharacter();
                    }
                }
                else if (index == 1)
                {
                    character = UserDeck.get((DeckId)UserStatus.UsingDeckId).DeckFirstCharacter;
                }

                if (character != null)
                {
                    // ボタンを押せなくする
                    Button.Disable = true;
                    CharacterInfomationFactory CharacterInfo = CharacterInfomationFactory.instance;
                    if (CharacterInfo != null)
                    {
                        // パンくずを消す
                        GameObject gui = Toolbox.UIManager.GetPanel("GUI", false);
                        // Every child of the GUI panel is hidden while the info panel is open;
                        // ResetRecruitListForDelegate shows them again when it closes.
                        foreach (Transform t in gui.transform)
                        {
                            t.gameObject.SetActive(false);
                        }

                        // The close callback restores the GUI and refreshes slots; isCharaInfoOpen
                        // pauses FuncExec's refresh until then.
                        CharacterInfo.FinishDelegate = this.ResetRecruitListForDelegate;
                        CharacterInfo.ShowCharacterInfomation(character, false, true);
                        isCharaInfoOpen = true;
                    }
                    // ボタンをリリース状態にして操作できるようにする
                    Button.ForceButtonRelease();
                }
            }
        }
    }

    // 募集リスト押下終わり
    public void PressedRecruitList(GameObject obj)
    {
        GarbezaUICommonButton Button = obj.GetComponent<GarbezaUICommonButton>();
        // Clears the Disable set by PressingRecruitList so the board can be pressed again.
        if (Button != null && Button.Disable)
        {
            Button.Disable = false;
        }
    }
    #endregion RecruitList

    // インフォウインドウを閉じた時に呼んでもらう処理
    public void ResetRecruitListForDelegate()
    {
        // パンくずを表示する
        GameObject gui = Toolbox.UIManager.GetPanel("GUI", false);
        foreach (Transform t in gui.transform)
        {
            t.gameObject.SetActive(true);
        }
        // Runs the refresh at once so updates that arrived while the panel paused FuncExec are
        // shown; IsUpdate stays set until this call handles it.
        SetConnectPlayerData();

        isCharaInfoOpen = false;
    }

    // プレイヤーデータのリセット
    private void ResetRecruitListPlayerInfo()
    {
        // Blanks every slot's name and shows its joinText placeholder; icons are removed
        // separately by the caller.
        for (int i = 1; i <= RECRUIT_NUM; i++)
        {
            string PrefabName = ScreenNtMultiRecruitList.PrefabName.QuestMultiRecruitList + "_" + i;
            if (PartsRootDictionary.ContainsKey(PrefabName))
            {
                PartsRootDictionary[PrefabName].SetChildText("playernameText", string.Empty);
                PartsRootDictionary[PrefabName].SetActiveSpecifiedObject("joinText", true);
            }
        }
    }

    // 募集プレイヤーデータのセット
    public void SetRecruitListPlayerInfo(int listNumber, string playerName, Character character)
    {
        string PrefabName = ScreenNtMultiRecruitList.PrefabName.QuestMultiRecruitList + "_" + listNumber;
        if (PartsRootDictionary.ContainsKey(PrefabName))
        {
            // プレイヤー名
            PartsRootDictionary[PrefabName].SetChildText("playernameText", playerName);
            PartsRootDictionary[PrefabName].SetActiveSpecifiedObject("joinText", false);

            // アイコンを作る
            string iconName = ICON_NAME + listNumber.ToString();
            // An icon is built only once per slot key. To show a different character, the caller
            // must first empty IconDictionary, as SetConnectPlayerData does.
            if (!IconDictionary.ContainsKey(iconName))
            {
                // The icon's holder object is added under the parts root's parent, not under the
                // root itself.
                GameObject root = GarbezaUIUtility.AddChild(PartsRootDictionary[PrefabName].transform.parent.gameObject);
                root.name = iconName;

                GarbezaUIParts charaIconParts = PartsRootDictionary[PrefabName].GetUIParts("charaIcon");
                GarbezaUIParts listBoardParts = PartsRootDictionary[PrefabName].GetUIParts("ListBoard");
                // Because the icon is a sibling of the root, its y sums the charaIcon part, root
                // and ListBoard offsets, so for slot 2 the root's 95 is included. x comes from the
                // charaIcon part and z from the root.
                Vector3 newPosiiton = new Vector3(charaIconParts.transform.localPosition.x, charaIconParts.transform.localPosition.y + PartsRootDictionary[PrefabName].transform.localPosition.y + listBoardParts.transform.localPosition.y, PartsRootDictionary[PrefabName].transform.localPosition.z);
                MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon", newPosiiton, charaIconParts.transform.localScale, root);
                // Labels the icon with the character's level.
                icon.SetIconFromCharacter(character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 10);
                // Keyed by the holder's name, which equals iconName.
                IconDictionary.Add(root.name, icon);
            }
        }
    }

    /// <summary>
    /// Refreshes slots only while no info panel is open; SetConnectPlayerData itself does nothing
    /// unless NetworkMultiPlay.IsUpdate is set.
    /// </summary>
    public override bool FuncExec()
    {
        if (isCharaInfoOpen == false)
        {
            SetConnectPlayerData();
        }
        return true;
    }

    // プレイヤーナンバーをセット
    public void SetPlayerNumber(int prefabNumber, int playerNumber)
    {
        string PrefabName = ScreenNtMultiRecruitList.PrefabName.QuestMultiRecruitList + "_" + prefabNumber;
        if (PartsRootDictionary.ContainsKey(PrefabName))
        {
            // Picks sprite "player_" plus the number, so 2 gives player_2 and 0 gives player_0 for
            // an empty slot; the slot must have a playerNoIcon part.
            PartsRootDictionary[PrefabName].GetUIParts("playerNoIcon").Sprite.spriteName = "player_" + playerNumber;
        }
    }

    // 参加プレイヤー更新
    public void SetConnectPlayerData()
    {
        // Rebuilds from scratch: destroys all icons, blanks all slots, then fills slot i + 1 from
        // PlayerCharacters[i] for up to four entries. Null entries only reset the number sprite
        // and keep the joinText placeholder.
        if (NetworkMultiPlay.IsUpdate)
        {
            Console.LogCurrentMethod();
            // アイコンを削除
            foreach (var icon in IconDictionary)
            {
                GameObject.Destroy(icon.Value.gameObject);
            }
            IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

            // リセットしてから再度表示
            ResetRecruitListPlayerInfo();

            for (int i = 0; i < RECRUIT_NUM; i++)
            {
                if (NetworkMultiPlay.PlayerCharacters.Count > i)
                {
                    var player = NetworkMultiPlay.PlayerCharacters[i];
                    if (player != null)
                    {
                        SetRecruitListPlayerInfo(i + 1, player.UserName, player.GetCharacter());
                        SetPlayerNumber(i + 1, player.PlayerNumber);
                    }
                    else
                    {
                        SetPlayerNumber(i + 1, 0);
                    }
                }
            }
            // Clearing the flag makes later calls no-ops until the network side sets it again.
            NetworkMultiPlay.IsUpdate = false;

            // Counts Players, not PlayerCharacters: two players give button_03 and one gives
            // button_01.
            if (1 < NetworkMultiPlay.Players.Count)
            {
                SetBattleStartButton("button_03");
            }
            else
            {
                SetBattleStartButton("button_01");
            }
        }
    }

    // 出発ボタン画像を変える
    public void SetBattleStartButton(string sprite)
    {
        string PrefabName = AttachedPrefabName.RecruitButton.ToString();
        if (PartsRootDictionary.ContainsKey(PrefabName))
        {
            GarbezaUIParts Parts = PartsRootDictionary[PrefabName].GetUIParts("RecruitButtonStart");
            if (Parts != null)
            {
                Parts.Sprite.spriteName = sprite;
            }
        }
    }

    // 出発ボタン
    public void SetBattleStartButton()
    {
        string PrefabName = AttachedPrefabName.RecruitButton.ToString();
        if (PartsRootDictionary.ContainsKey(PrefabName))
        {
            GarbezaUICommonButton Button = PartsRootDictionary[PrefabName].GetButtonComponent("RecruitButtonStart");
            if (Button != null)
            {
                Button.OnTapDelegate = TappedBattleStartButton;
            }
        }
    }

    // 出発ボタン押下
    public void TappedBattleStartButton(GameObject gameObject)
    {
        // Without a joined room there is nothing to start.
        if (PhotonNetwork.room == null)
        {
            return;
        }

        // Starting needs at least two players in the room and no start already under way; UI input
        // is locked before the coroutine so repeated taps are ignored.
        if (1 < PhotonNetwork.room.playerCount && canDecide)
        {
            DisableUIInput();
            StartCoroutine(QuestStartConnect());
        }
    }

    // クエスト開始直前接続
    public IEnumerator QuestStartConnect()
    {
        Console.LogCurrentMethod();
        // Deck ids are 1-based: DeckList[deckId - 1] holds the slots saved for this id.
        int deckId = UserStatus.UsingDeckId;

        // 読み込みアイコンを非表示
        Toolbox.NowLoadingManager.SetEnableNowLoading(false);

        // デッキ保存
        Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
        Toolbox.NetworkManager.SetParam_SaveDeck((DeckId)deckId, UserDeck.DeckList[deckId - 1].SlotId1, UserDeck.DeckList[deckId - 1].SlotId2, UserDeck.DeckList[deckId - 1].SlotId3);

        // 接続処理
        bool savedDeck = true;
        // Waits for the deck save; any end code other than Success stops the coroutine, leaving UI
        // input disabled.
        yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode code1) =>
            {
                if (code1 != NetworkTaskBase.EndCode.Success)
                {
                    savedDeck = false;
                }
            }));

        if (!savedDeck)
        {
            yield break;
        }

        // エラーウィンドウ表示（NULLだった時はサーバー不正）
        questErrorMesBox = MirabexUIUtility.CreateErrorMessage(CancelMultiProc, true, true, false, true);
        if (questErrorMesBox != null)
        {
            yield break;
        }

        NtMultiRoom room = NtMultiRoom.GetCurrentRoom();

        // 部屋を解放しておく
        PhotonNetwork.room.visible = false;
        // Hiding the room and capping maxPlayers at the current count keeps anyone else from
        // joining; for example, three players cap the room at three.
        int rcount = PhotonNetwork.room.playerCount;
        PhotonNetwork.room.maxPlayers = rcount;

        yield return new WaitForSeconds(1.0f);

        Toolbox.PhotonStateManager.StartBattleStart();

        // マルチプレイ情報を保存
        UserStatus.QuestStartProgress = UserStatus.QuestProgress;

        // クエスト開始POSTデータ作成
        QuestResultPostData.Reset();

        // 仮のデフォルト応答
        QuestResultPostData.host_userId = room.UserId;
        // The host id is the room's UserId, and the start timestamp sent to the server is the
        // room's DropSeed.
        QuestResultPostData.quest_start_timestamp = room.DropSeed;

        // クエスト開始送信
        Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStartMlt, true);
        Toolbox.NetworkManager.SetParam_QuestStartMulti(room.IsEventQuest, (int) room.QuestId, QuestResultPostData.host_userId, QuestResultPostData.quest_start_timestamp);
        // This connect is not yielded, so the coroutine ends here and the callback alone decides
        // the outcome. A debug-menu or SelectQuestInfo error opens the error window, Success loads
        // the Battle scene, and any other code does nothing.
        StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode ret) =>
        {
            if (GarbezaUIDebugMenu.IsQuestStartError || SelectQuestInfo.IsError)
            {
                this.CreateQuestErrorWindow();
            }
            else if (ret == NetworkTaskBase.EndCode.Success)
            {
                DestroyUIPrefabInstance();
                Toolbox.NowLoadingManager.SetEnableNowLoading(true);
                Toolbox.SceneManager.ChangeScene("Battle");
            }
        }));
    }

    // 決定キャンセル
    public void CancelMultiProc()
    {
        // Tears down the UI and performs a software reset instead of returning to a screen.
        Debug.Log("ScreenNtMultiRecruitList CancelMultiProc");

        DestroyUIPrefabInstance();
        MirabexSystem.SoftwareReset();
    }

    // メッセージ表示処理
    public void CreateQuestErrorWindow()
    {
        // An existing QuestErrorWindow found by name is reused with its buttons reset, so repeated
        // errors do not stack windows. Otherwise one is built on FrontGUI with a single button.
        GameObject messageBox = GameObject.Find("QuestErrorWindow");

        if (messageBox == null)
        {
            GameObject Wnd = Toolbox.UIManager.GetPanel("FrontGUI", false);
            questErrorMesBox = MirabexCommonMessageBox.CreateCommonMessageBox("QuestErrorWindow", Wnd);
            if (questErrorMesBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> ButtonInfoList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState ButtonInfo;
                string text                 = Toolbox.SystemText.Get("screen_questdeck01");
                ButtonInfo.buttonText       = "lbl_btn_0000";
                ButtonInfo.buttonTap        = TapQuestErrorWindow;
                ButtonInfoList.Add(ButtonInfo);
                questErrorMesBox.SetMessageBoxTitleFromID("screen_questdeck02");
                questErrorMesBox.SetMessageBoxMessageFromText(text);
                questErrorMesBox.SetMessageBoxButtonFromID(ButtonInfoList.ToArray());
                // Assigning a Vector2 keeps x and y and sets local z to 0.
                questErrorMesBox.TransformRoot.transform.localPosition = new Vector2(questErrorMesBox.TransformRoot.transform.localPosition.x, questErrorMesBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            questErrorMesBox = messageBox.GetComponent<MirabexCommonMessageBox>();
            if (questErrorMesBox != null)
            {
                questErrorMesBox.ButtonReset();
            }
        }
    }

    // メッセージ表示タップ処理
    public void TapQuestErrorWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Destroys the box, tears down the screen and returns to the Main scene.
        if (questErrorMesBox != null)
        {
            GameObject.Destroy(questErrorMesBox.gameObject);
        }
        DestroyUIPrefabInstance();

        Toolbox.SceneManager.ChangeScene("Main");
    }

    // 切断ボタン
    public void SetDisconnectButton()
    {
        string PrefabName = AttachedPrefabName.RecruitButton.ToString();
        if (PartsRootDictionary.ContainsKey(PrefabName))
        {
            GarbezaUICommonButton Button = PartsRootDictionary[PrefabName].GetButtonComponent("RecruitButtonBack");
            if (Button != null)
            {
                // The disconnect button shares the back button handler.
                Button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    // UIを操作できないようにする(スライド時等)
    public void DisableUIInput()
    {
        // Locks the start button through canDecide, disables the title back button and deactivates
        // global menu buttons.
        canDecide = false;
        DisableTopMenuBackButton();
        GlobalMenuFactory Menu = GlobalMenuFactory.instance;
        if (Menu != null)
        {
            Menu.SetButtonActive(false);
        }
    }

    // 戻るボタンを押下できないようにする
    public void DisableTopMenuBackButton()
    {
        string AttachedPrefab = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(AttachedPrefab))
        {
            GarbezaUICommonButton Button = PartsRootDictionary[AttachedPrefab].GetButtonComponent("BackButton");
            if (Button != null)
            {
                // Clearing the delegate as well as disabling keeps a tap from reaching
                // TappedTopMenuBackButton.
                Button.OnTapDelegate = null;
                Button.Disable = true;
            }
        }
    }

    /// <summary>
    /// UIパーツルートにアタッチされたプレハブ名定義
    /// </summary>
    public enum AttachedPrefabName
    {
        /// <summary>
        /// Member names, via ToString, are matched against the scene config's objLists keys.
        /// </summary>
        HomeBg,
        HomeTitle,
        RecruitButton,
    }

    // プレハブ名定義
    public enum PrefabName
    {
        /// <summary>
        /// ToString plus "_" and a slot number forms the keys of the four list slots.
        /// </summary>
        QuestMultiRecruitList,
    }
}
