/*
 * Builds and drives a tree of debug menus: each menu is a list of ButtonData entries (label and
 * name) passed to UIDebug.CreateDebugMenu with this component's GameObject as the target, anchored
 * at the top and shifted by DispX and DispY. Button names line up with the OnTap handlers below
 * ('Home' with OnTapHome, '_dev_a' with OnTap_dev_a), and submenu handlers build the next list.
 * Handlers change scenes, toggle shared debug settings, or send test requests through
 * Toolbox.NetworkManager in the order Setup, an optional SetParam_ call, then Connect.
 * CreateDebugMenu is the public entry and builds the top menu once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デバッグメニュー本体
/// </summary>
public class GarbezaUIDebugMenu : MonoBehaviour
{
    /// <summary>
    /// Startup flows a tester can pick from the network menu. Values 0, 1 and 2 are the selectable
    /// flows; max (3) is never selected and only marks where OnTapStartupType wraps back to ok.
    /// </summary>
    public enum nDebugStartupType
    {
        ok = 0,     //通常フロー
        questSuspended,     //クエスト中断
        tutorial,           //チュートリアル開始
        max
    }

    /// <summary>
    /// The selected startup flow, kept as an int so it can be compared with the nDebugStartupType
    /// values cast to int. It is static, so the choice outlives this component and other code can
    /// read it without an instance. It starts at 0, the ok flow.
    /// </summary>
    public static int DebugStartupType = 0;

    /// <summary>
    /// Copied from the debug UI's Instance once, when this component is created. A later
    /// replacement of Instance is not seen through this field, while some methods below go through
    /// the Instance property directly instead.
    /// </summary>
    private GarbezaUIDebug UIDebug = GarbezaUIDebug.Instance;

    /// <summary>
    /// ボタン表示位置X
    /// </summary>
    private float DispX
    {
        get
        {
            // Horizontal offset applied to each menu after it is created. Both divisions are
            // integer divisions done before the result becomes a float: a 1080-pixel-wide screen
            // gives 216 - 540 = -324, and a 1081-pixel-wide one gives the same -324.
            return Screen.width / 5 - Screen.width / 2;
        }
    }

    /// <summary>
    /// ボタン表示位置Y
    /// </summary>
    private float DispY
    {
       get
       {
            // Vertical offset of one tenth of the screen height downward, for example -192 on a
            // 1920-pixel-tall screen. Unlike DispX this is float math, so an odd height keeps its
            // fraction.
            return -Screen.height * 0.1f;
       }
    }

    /// <summary>
    /// トップメニュー作成完了
    /// </summary>
    private bool CreateTopMenu_ = false;


    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// トップメニュー
    /// </summary>
    private void CreateTopMenu()
    {
        // The top-level entries. Each name is the suffix of a handler in this class: Main runs
        // OnTapMain, NetworkMenu runs OnTapNetworkMenu, Exit runs OnTapExit.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "メイン", name = "Main" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ホーム", name = "Home" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "クエスト", name = "QuestSelect" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "オプション", name = "Option" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ツール", name = "Tool" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "通信メニュー>", name = "NetworkMenu" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "BlueToothテスト", name = "BlueToothTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "GPSテスト", name = "GPSTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "データベース>", name = "Database" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "リセット", name = "SoftwareReset" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "アプリ終了", name = "Exit"});
        // The menu title is the version and server summary from AppendTitle, with Top added after
        // it.
        string title = AppendTitle();

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        // The menu is built from the list above with this GameObject as its target. Unlike the
        // submenus, this call checks the result for null before moving it into place.
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, title + "Top", buttonDataList, 1, false);
        // ボタン表示位置調整
        if (debugMenu != null)
        {
            debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
        }

        // このメニューが作成された
        CreateTopMenu_ = true;

        SetDebugLogFunc_DataBase_UserStatus();
        // Registers the text for the Network page of the debug panel. The lambda reads the user
        // id, the mock and encryption settings, the server URL and the connection process each
        // time it runs, so the panel shows current values rather than a snapshot from when the top
        // menu was built. DebugNetworkInfo.GetLogText adds the request history at the end.
        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.Network, () =>
        {
            string logText = "";
            logText += "UserId:" + Mirabex.Data.UserStatus.UserId + "\nMockNetwork:" + CustomPreference.MockNetwork +
                    "\ncryption:enable=" + !Toolbox.NetworkManager.DebugIsNotEncrypted + " key=" + PlayerPreference.AuthKey;
            logText += "\nNetworkInfo\n-url :" + CustomPreference.GetApplicationServerURL();
            logText += "\n-ConnectProcess :" + Toolbox.NetworkManager.ConnectProcess();
            logText += "\n" + DebugNetworkInfo.GetLogText();
            return logText;
        });
    }

    /// <summary>
    /// Joins five label and value blocks in a fixed order: client revision, resource version,
    /// resource server URL, application server URL and a fixed build identifier. Each block comes
    /// from CreateInfomationItem, so each value sits on its own indented line under its label.
    /// </summary>
    private string AppendTitle()
    {
        string title = "";
        title += CreateInfomationItem("Client Version", Mirabex.Data.Static.SystemParam.ClientRevision.ToString());
        title += CreateInfomationItem("Resource Version", Mirabex.Data.DataVersionInformation.Resource.ToString());
        title += CreateInfomationItem("ResourceServer", CustomPreference.GetResourceServerURL());
        title += CreateInfomationItem("ApplicationServer", CustomPreference.GetApplicationServerURL());
        title += CreateInfomationItem("Jenkins", "jenkins-NX-KO-Client-v1-Android64-27");
        return title;
    }

    private string CreateInfomationItem(string title, string body)
    {
        // Formats one block as the title, a colon and newline, four spaces, the body and a final
        // newline: ("Resource Version", "3") becomes "Resource Version:\n    3\n". A null body
        // joins as empty text.
        return title + ":\n    " + body + "\n";
    }

    /// <summary>
    /// メインで遷移する
    /// </summary>
    private void OnTapMain()
    {
        // The menu is hidden before the scene manager is asked for the Entry scene, so the request
        // for the new scene is made with the menu already off.
        UIDebug.SetVisibleMenu(false);
        Toolbox.SceneManager.ChangeScene("Entry");
    }

    private void SelectScene(string scene)
    {
        // Shared by the 3D viewer and sound test entries. It goes through ChangeLevel with the
        // scene name given, while OnTapMain and OnTapHome use ChangeScene.
        UIDebug.SetVisibleMenu(false);
        Toolbox.SceneManager.ChangeLevel(scene);
    }

    /// <summary>
    /// ホームへ遷移する
    /// </summary>
    private void OnTapHome()
    {
        // Sets the shared multiplayer quest id to 1 before leaving for the Main scene. The menu is
        // hidden through both the cached UIDebug field and the live Instance, which also covers
        // the case where the two no longer refer to the same object.
        Mirabex.Data.Multiplay.QuestId = 1;
        UIDebug.SetVisibleMenu(false);
        GarbezaUIDebug.Instance.SetVisibleMenu(false);
        Toolbox.SceneManager.ChangeScene("Main");
    }

    /// <summary>
    /// クエスト選択
    /// </summary>
    private void OnTapQuestSelect()
    {
        // Quest entry points: solo, manual multiplayer, the automatic multiplayer test, and three
        // stage shortcuts that each run StartKoukouStage with map 4 and time type 1, 2 or 3.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ソロ", name = "SoloPlayer" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "マルチ", name = "Multiplayer" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "マルチテスト", name = "MultiplayerTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "コウコウ緑", name = "KoukouStage1" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "コウコウ紫", name = "KoukouStage2" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "コウコウ赤", name = "KoukouStage3" });
        

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "QuestSelect", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// ローカルで進行するクエストを開始する
    /// </summary>
    private void OnTapSoloPlayer()
    {
        // ENTRYを飛ばしゲームを開始する
        GarbezaUIObject.SetDebugAtlasAppend();
        // Goes straight to the QuestSelector screen instead of the normal entry flow. The atlas
        // prefix is set before the screen change so the new screen is built with it, and the menu
        // is hidden before leaving.
        UIDebug.SetVisibleMenu(false);
        Toolbox.UIManager.SetNextScreen("QuestSelector", null, null, true, false);
    }

    /// <summary>
    /// マルチプレイのデバッグ
    /// </summary>
    private void OnTapMultiplayer()
    {
        // Starts from a clean multiplayer state: earlier matching data is cleared and a live
        // Bluetooth link is dropped before the host and join menu appears.
        Mirabex.Data.Multiplay.AllClear();

        if (Toolbox.BlueToothConnector.IsConnected)
        {
            Toolbox.BlueToothConnector.BlueToothDisconnect();
        }

        // With the dev_a programmer flag on, the debug panel also switches to its Bluetooth page.
        if (Toolbox.DebugManager.Programer["dev_a"].flag)
        {
            GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.BlueTooth);
        }

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // ServerPeer registers this device as host and opens the quest selector; ClientPeer opens
        // the client menu with only a disconnect entry.
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "募集", name = "ServerPeer" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "参加", name = "ClientPeer" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Multi", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void StartKoukouStage(int mapID, int mapType)
    {
        // Turns map testing on with the given map number and time type. These flags stay set
        // whether or not the request below succeeds.
        Toolbox.DebugManager.IsMapTest = true;
        Toolbox.DebugManager.MapTestNumber = mapID;
        Toolbox.DebugManager.MapTestType = mapType;

        Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStart, true);
        // Looks up the quest parameters by the string key 1-1 and casts their Id to int for the
        // request; all three stage buttons use this same quest and differ only in time type.
        int questId = (int)Mirabex.Data.Static.QuestParam.getQuestParam("1-1").Id;
        Toolbox.NetworkManager.SetParam_QuestStart(false, questId, 0);
        // Connect runs as a coroutine owned by this component, so it stops if this menu object is
        // disabled or destroyed before the response arrives.
        StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode ret)
        {
            // Only a Success end code hides the menu and loads the Battle scene; any other end
            // code leaves the menu open and the scene unchanged.
            if (ret == NetworkTaskBase.EndCode.Success)
            {
                GarbezaUIDebug.Instance.SetVisibleMenu(false);
                Toolbox.SceneManager.ChangeScene("Battle");
            }
        }));
    }

    private void OnTapKoukouStage1()
    {
        // Map 4 with time type 1; stages 2 and 3 pass types 2 and 3. Types run 1 to 3, the same
        // range OnTapMapTestType cycles through.
        StartKoukouStage(4, 1);
    }

    private void OnTapKoukouStage2()
    {
        StartKoukouStage(4, 2);
    }

    private void OnTapKoukouStage3()
    {
        StartKoukouStage(4, 3);
    }

    /// <summary>
    /// サーバー側に立って進行するクエストを開始する
    /// </summary>
    private void OnTapServerPeer()
    {
        // 自分をリストに加える
        MatchingData<Character> myData = new MatchingData<Character>(
            BlueToothPluginBinding.BlueToothGetMyPeerID(),
            Mirabex.Data.UserStatus.UserId,
            Mirabex.Data.UserStatus.UserName,
            Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter,
            Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckSecondCharacter,
            true, 1, 1);
        // Adds this player's own entry to the matching list, built from the Bluetooth peer id, the
        // user id and name, and the first two characters of the deck in use. OnTapHost and
        // OnTapAutoHost build the same entry with the same trailing arguments.
        Mirabex.Data.Multiplay.MatchingPlayers.Add(myData);

        // ENTRYを飛ばしゲームホストを開始する
        GarbezaUIObject.SetDebugAtlasAppend();
        UIDebug.SetVisibleMenu(false);
        // As in OnTapSoloPlayer, the entry flow is skipped; QuestSelector opens with the host
        // entry already in the matching list.
        Toolbox.UIManager.SetNextScreen("QuestSelector", null, null, true, false);
    }

    /// <summary>
    /// クライアント側に立って進行するクエストを開始する
    /// </summary>
    private void OnTapClientPeer()
    {
        // Only a disconnect entry is offered; ClientDisable runs OnTapClientDisable, which clears
        // the automatic multiplayer flag and rebuilds the top menu.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "切断", name = "ClientDisable" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Multi", buttonDataList, 2, false);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// オートマルチテスト
    /// </summary>
    private void OnTapMultiplayerTest()
    {
        // Turns automatic multiplayer off first so a RoomSearch coroutine still running exits at
        // its next check. Then the multiplayer data is cleared, the Bluetooth page is shown, and
        // the console log level is raised to 3, the highest value OnTapLogLevel cycles through.
        Toolbox.DebugManager.USE_BATTLE_AUTOMULTIPLAY_DEBUG = false;

        Mirabex.Data.Multiplay.AllClear();

        GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.BlueTooth);
        Console.LogLevel = 3;

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // Manual host and client (Host, Client) and their automatic variants (AutoHost,
        // AutoClient); only the automatic ones set USE_BATTLE_AUTOMULTIPLAY_DEBUG.
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "募集する", name = "Host" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "探す", name = "Client" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "募集（オート）", name = "AutoHost" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "探す（オート）", name = "AutoClient" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "MPTest", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// オートテスト用ホスト
    /// </summary>
    private void OnTapHost()
    {
        // 自分をリストに加える
        MatchingData<Character> myData = new MatchingData<Character>(
            BlueToothPluginBinding.BlueToothGetMyPeerID(),
            Mirabex.Data.UserStatus.UserId,
            Mirabex.Data.UserStatus.UserName,
            Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter,
            Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckSecondCharacter,
            true, 1, 1);
        // Same self entry as OnTapServerPeer, but the host stays in the menu with send, start and
        // disconnect entries instead of leaving for the quest selector.
        Mirabex.Data.Multiplay.MatchingPlayers.Add(myData);

        // 通信ボタン
        List<GarbezaUIDebug.ButtonData> listMenu = new List<GarbezaUIDebug.ButtonData>();
        listMenu.Add(new GarbezaUIDebug.ButtonData { label = "ユーザーデータ送信", name = "HostSendUserData" });
        listMenu.Add(new GarbezaUIDebug.ButtonData { label = "スタート", name = "HostGameStart" });
        listMenu.Add(new GarbezaUIDebug.ButtonData { label = "切断", name = "HostDisable" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Host", listMenu, 2, false);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapHostSendUserData()
    {
    }

    /// <summary>
    /// 手動ホストのゲームスタート
    /// </summary>
    private void OnTapHostGameStart()
    {
        // Fixes the quest id at 1 and hides the menu before the request is prepared.
        Mirabex.Data.Multiplay.QuestId = 1;
        UIDebug.SetVisibleMenu(false);

        Mirabex.Data.QuestResultPostData.Reset();
        // The host is taken from the first entry of MultiPlayers, so that list must hold at least
        // one player when this is tapped. The start timestamp is a fixed 10, and both values are
        // passed on to the multiplayer quest start request.
        Mirabex.Data.QuestResultPostData.host_userId = Mirabex.Data.Multiplay.MultiPlayers[0].UserId;
        Mirabex.Data.QuestResultPostData.quest_start_timestamp = 10;
        Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStartMlt, true);
        Toolbox.NetworkManager.SetParam_QuestStartMulti(false, Mirabex.Data.Multiplay.QuestId, Mirabex.Data.QuestResultPostData.host_userId,
            Mirabex.Data.QuestResultPostData.quest_start_timestamp);
        // Unlike StartKoukouStage, the success path does not hide the menu again because it was
        // already hidden at the top of this method.
        StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode ret)
        {
            if (ret == NetworkTaskBase.EndCode.Success)
            {
                Toolbox.SceneManager.ChangeScene("Battle");
            }
        }));
    }

    /// <summary>
    /// 手動ホストの切断
    /// </summary>
    private void OnTapHostDisable()
    {
        // Empties MultiPlayers and rebuilds the top menu directly. CreateTopMenu runs even though
        // CreateTopMenu_ is already true, because only the public CreateDebugMenu checks that
        // flag.
        Mirabex.Data.Multiplay.MultiPlayers.Clear();
        CreateTopMenu();
    }

    /// <summary>
    /// 自動ホスト
    /// </summary>
    private void OnTapAutoHost()
    {
        // Same self entry as the manual host, with quest id 1 set first.
        Mirabex.Data.Multiplay.QuestId = 1;

        // 自分をリストに加える
        MatchingData<Character> myData = new MatchingData<Character>(
            BlueToothPluginBinding.BlueToothGetMyPeerID(),
            Mirabex.Data.UserStatus.UserId,
            Mirabex.Data.UserStatus.UserName,
            Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter,
            Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckSecondCharacter,
            true, 1, 1);
        Mirabex.Data.Multiplay.MatchingPlayers.Add(myData);

        // 通信ボタン
        List<GarbezaUIDebug.ButtonData> listMenu = new List<GarbezaUIDebug.ButtonData>();
        // The only entry is HostDisable, which clears MultiPlayers but not
        // USE_BATTLE_AUTOMULTIPLAY_DEBUG; that flag stays true until OnTapClientDisable or
        // OnTapMultiplayerTest sets it to false.
        listMenu.Add(new GarbezaUIDebug.ButtonData { label = "切断", name = "HostDisable" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "AutoHost", listMenu, 2, false);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        // The automatic flag is set as the last step, after the menu is built.
        Toolbox.DebugManager.USE_BATTLE_AUTOMULTIPLAY_DEBUG = true;
    }

    /// <summary>
    /// 自動クライアントボタンタップ
    /// </summary>
    private void OnTapAutoClient()
    {
        // 通信ボタン
        List<GarbezaUIDebug.ButtonData> listMenu = new List<GarbezaUIDebug.ButtonData>();
        // Disconnect-only menu; ClientDisable also ends the room search below by clearing the
        // automatic flag.
        listMenu.Add(new GarbezaUIDebug.ButtonData { label = "切断", name = "ClientDisable" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "AutoClient", listMenu, 2, false);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        // Must be set before RoomSearch starts, because its loop runs only while this flag is
        // true; with the flag false the coroutine would end at once without searching.
        Toolbox.DebugManager.USE_BATTLE_AUTOMULTIPLAY_DEBUG = true;

        // Roomをさがす
        StartCoroutine(RoomSearch());
    }

    /// <summary>
    /// ルーム探す
    /// </summary>
    /// <returns></returns>
    private IEnumerator RoomSearch()
    {
        // Polls once per frame until the lobby's server list has at least one entry or the
        // automatic flag is cleared.
        while (Toolbox.DebugManager.USE_BATTLE_AUTOMULTIPLAY_DEBUG)
        {
            if (Mirabex.Data.Multiplay.Lobby.ServerList.Count > 0)
                break;

            // Yielding 0 waits one frame, as yielding null would.
            yield return 0;
        }

        // 見つかったので接続開始
        if (Toolbox.DebugManager.USE_BATTLE_AUTOMULTIPLAY_DEBUG)
        {
            OnTapClientSendRoom1();
        }
    }

    /// <summary>
    /// 手動クライアントボタンタップ
    /// </summary>
    private void OnTapClient()
    {
        // Manual client menu: three fixed room entries, a user data send entry and disconnect.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Room1", name = "ClientSendRoom1" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Room2", name = "ClientSendRoom2" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Room3", name = "ClientSendRoom3" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ユーザーデータ送信", name = "ClientSendUserData" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "切断", name = "ClientDisable" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Client", buttonDataList, 2, false);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapClientSendRoom1()
    {
    }

    private void OnTapClientSendRoom2()
    {
    }

    private void OnTapClientSendRoom3()
    {
    }

    private void OnTapClientSendUserData()
    {
    }

    /// <summary>
    /// クライアントの切断
    /// </summary>
    private void OnTapClientDisable()
    {
        // Clearing the flag first stops a pending RoomSearch at its next frame, before the top
        // menu is rebuilt.
        Toolbox.DebugManager.USE_BATTLE_AUTOMULTIPLAY_DEBUG = false;
        CreateTopMenu();
    }

    /// <summary>
    /// オプションを開く
    /// </summary>
    private void OnTapOption()
    {
        // Several labels are built from current state (bundle source, character scale, audio on or
        // off), so they are right when the menu opens; the matching handlers rewrite the same
        // labels after each change.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "環境設定", name = "Environment" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "開発者フラグ", name = "User" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "キャッシュ削除", name = "CleanCache" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = GetBundleTestLabel(), name = "BundleTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "CharaScale * " + (Toolbox.DebugManager.BattleCharacterScale.x), name = "CharaScale" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "デバッグカメラ", name = "DebugCamera" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FogTest", name = "FogTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = GetEnableAudioLabelName(), name = "EnableAudio" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Volume", name = "Volume" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "LogSetting", name = "LogSetting" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Option", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// クリーンキャッシュしてみる
    /// </summary>
    private void OnTapCleanCache()
    {
        // Empties Unity's cache of downloaded asset bundles.
        Caching.CleanCache();
    }

    /// <summary>
    /// バンドル用ソース取得テスト用ラベル取得
    /// </summary>
    /// <returns></returns>
    private string GetBundleTestLabel()
    {
        // Two-line label: AssetBundle, then PreIn or Network depending on UsePreInBundle. The menu
        // and the toggle both call this, so both show the same text.
        string label = string.Format("AssetBundle\n{0}",
            PlayerPreference.UsePreInBundle ? "PreIn" : "Network");
        return label;
    }

    /// <summary>
    /// バンドル用ソース取得テスト切り替え
    /// </summary>
    private void OnTapBundleTest()
    {
        // Flips the preference and then rewrites the label in place.
        PlayerPreference.UsePreInBundle = !PlayerPreference.UsePreInBundle;
        // バンドル用テスト切り替えボタン表示
        GameObject goButton = GameObject.Find("BundleTest");
        if (goButton != null)
        {
            // This looks for the first UILabel anywhere under the button, while SetButtonLabel
            // expects the exact child path Button/Label. A missing button or label is skipped
            // without error.
            UILabel label = goButton.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = GetBundleTestLabel();
            }
        }
    }

    /// <summary>
    /// バトルキャラクタースケール
    /// </summary>
    private void OnTapCharaScale()
    {
        if ((Toolbox.DebugManager != null))
        {
            // Steps the scale type through 0 to 4: the increment and % 5 turn 4 into 5 and then 0.
            Toolbox.DebugManager.BattleCharacterScaleType++;
            Toolbox.DebugManager.BattleCharacterScaleType = Toolbox.DebugManager.BattleCharacterScaleType % 5;
            // Reads BattleCharacterScale back after the change, so the label shows whatever scale
            // DebugManager gives for the new type.
            SetButtonLabel("CharaScale", "CharaScale * " + Toolbox.DebugManager.BattleCharacterScale.x);
        }
    }
    /// <summary>
    /// デバッグカメラ
    /// </summary>
    private void OnTapDebugCamera()
    {
        if ((Toolbox.DebugManager != null))
        {
            // Off to on: the scene cameras are switched off and a free debug camera is added. On
            // to off: the added objects are destroyed and the saved camera states are put back.
            // BattleDebugCamera records which of the two states is current.
            if (Toolbox.DebugManager.BattleDebugCamera == false)
            {
                // オンにする
                // カメラ取得
                // 取得したカメラを停止する
                Toolbox.DebugManager.BattleDebugCameraEnables = new bool[Camera.allCameras.Length];
                // The index advances before the name checks, so skipped cameras still take their
                // slot and the saved array stays aligned with the order of Camera.allCameras.
                int idx = 0;
                foreach (Camera camera in Camera.allCameras)
                {
                    Toolbox.DebugManager.BattleDebugCameraEnables[idx] = camera.enabled;
                    ++idx;
                    // Cameras whose names contain Camera2D or ClearCamera are left as they are and
                    // are not considered for the main camera.
                    if (camera.name.Contains("Camera2D"))   // カメラ名
                        continue;
                    if (camera.name.Contains("ClearCamera"))// カメラ名
                        continue;

                    // When more than one of the remaining cameras is enabled, the last one in the
                    // list is remembered, because each match overwrites the previous one.
                    if (camera.enabled == true)
                    {
                        Toolbox.DebugManager.BattleDebugCameraMain = camera.gameObject;
                    }

                    // Each camera that reaches this line is switched off, whether it was on or
                    // not.
                    camera.enabled = false;
                }

                // 画面スクロール可能     
                Instantiate(Resources.Load("Gesture"));

                // デバッグカメラに切り替える
                GameObject goCamera = new GameObject();
                // The fixed name is how the off branch finds this object again with
                // GameObject.Find.
                goCamera.name = "DebugBattleCamera";

                Camera debugCamera = goCamera.AddComponent<Camera>();
                // The new camera becomes the current one before the viewer component is
                // configured.
                Camera.SetupCurrent(debugCamera);

                ModelViewerCamera mc = goCamera.AddComponent<ModelViewerCamera>();
                // Only the first debug point is configured: centre, starting distance and
                // rotation, and the allowed distance and height ranges. The viewer is marked as
                // starting up before the camera is enabled and OnViewerEnable is called.
                mc.debug_points_[0].point_name = "DebugCamera";
                mc.debug_points_[0].center = new Vector3(0.0f, 0.5f, 0.0f);
                mc.debug_points_[0].start_distance = -2.0f;
                mc.debug_points_[0].start_rotate = new Vector3(0.0f, 180.0f, 0.0f);
                mc.debug_points_[0].distance_limit = new Vector2(-200.0f, -0.1f);
                mc.debug_points_[0].y_limit = new Vector3(-200.0f, 200.0f, 0.0f);
                mc.is_startup_ = true;
                debugCamera.enabled = true;
                mc.OnViewerEnable();
                // Set last, so the flag is true only once the whole setup has run.
                Toolbox.DebugManager.BattleDebugCamera = true;
            }
            else
            {
                // Off branch: the viewer gets OnViewerDisable before its object is destroyed.
                GameObject goCamera = GameObject.Find("DebugBattleCamera");
                ModelViewerCamera debugCamera = goCamera.GetComponent<ModelViewerCamera>();
                if (debugCamera != null)
                {
                    debugCamera.OnViewerDisable();
                }
                GameObject.DestroyObject(goCamera);

                // Instantiate names the copy of the Gesture prefab with a (Clone) suffix, which is
                // why that name is searched for here.
                goCamera = GameObject.Find("Gesture(Clone)");
                GameObject.DestroyObject(goCamera);
                

                // カメラを元に戻す
                for (int i = 0; i < Camera.allCameras.Length; ++i)
                {
                    // Each camera gets the flag saved at the same index, which relies on
                    // Camera.allCameras listing the same cameras in the same order as when the
                    // debug camera was turned on.
                    Camera camera = Camera.allCameras[i];
                    camera.enabled = Toolbox.DebugManager.BattleDebugCameraEnables[i];
                }

                // The remembered camera is made current and switched on again even if its saved
                // flag was false.
                if (Toolbox.DebugManager.BattleDebugCameraMain != null)
                {
                    Camera mainCamera = Toolbox.DebugManager.BattleDebugCameraMain.GetComponent<Camera>();
                    Camera.SetupCurrent(mainCamera);
                    mainCamera.enabled = true;
                }

                // フラグをおとす
                Toolbox.DebugManager.BattleDebugCamera = false;
            }
        }
    }

    /// <summary>
    /// 音を有効化する
    /// </summary>
    private void OnTapEnableAudio()
    {
        // Toggles audio through the audio manager's setter rather than writing EnableAudio
        // directly, then rewrites the button label from the new value.
        Toolbox.AudioManager.SetEnableAudio(!Toolbox.AudioManager.EnableAudio);

        GameObject goEnableAudio = GameObject.Find("EnableAudio");
        // The label is found on the button named EnableAudio through a utility lookup with true as
        // its second argument, and is used without a null check.
        UILabel label = GarbezaUIUtility.GetComponent<UILabel>(goEnableAudio, true);
        label.text = GetEnableAudioLabelName();
    }

    /// <summary>
    /// 音出すラベル名前
    /// </summary>
    /// <returns></returns>
    private string GetEnableAudioLabelName()
    {
        return Toolbox.AudioManager.EnableAudio ? "音あり" : "音なし";
    }

    /// <summary>
    /// 音量調整表示
    /// </summary>
    private void OnTapVolume()
    {
        // The menu is hidden before the volume editor opens.
        UIDebug.SetVisibleMenu(false);
        Toolbox.AudioManager.DispVolumeEditor();
    }

    /// <summary>
    /// 環境設定
    /// </summary>
    private void OnTapEnvironment()
    {
        // Server and revision entries show the current value in brackets, built from the same text
        // the handlers below write back after each change.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData
        {
            label = "リソースサーバー\n[" + CustomPreference.GetResourceServerLabel() + "]",
            name = "ResourceServer"
        });

        buttonDataList.Add(new GarbezaUIDebug.ButtonData
        {
            label = "アプリサーバー\n[" + CustomPreference.GetApplicationServerLabel() + "]",
            name = "ApplicationServer"
        });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Special Res", name = "SpecialResource" });

        buttonDataList.Add(new GarbezaUIDebug.ButtonData
        {
            label = "ResourceRevision\n"+ "[" + Mirabex.Data.DataVersionInformation.Resource + "]",
            name = "TestResourceRevision"
        });

        // The reset entry is offered only while the dev_b programmer flag is on.
        if (Toolbox.DebugManager.Programer["dev_b"].flag)
        {
            buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Special Res\nReset", name = "SpecialResourceReset" });
        }

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Environment", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// テスト用のリソースバージョン
    /// </summary>
    private void OnTapTestResourceRevision()
    {
        // Cycles the resource version through 1 to 10: from 10 the increment gives 11, which is
        // above 10 and becomes 1. A starting value of 0 becomes 1 on the first tap.
        Mirabex.Data.DataVersionInformation.Resource++;
        if (Mirabex.Data.DataVersionInformation.Resource > 10)
            Mirabex.Data.DataVersionInformation.Resource = 1;

        SetButtonLabel("TestResourceRevision", "ResourceRevision\n"+"["+Mirabex.Data.DataVersionInformation.Resource+"]");
    }

    /// <summary>
    /// リソースサーバー切り替え
    /// </summary>
    private void OnTapResourceServer()
    {
        // Moves to the next resource server setting by casting to int, adding one and taking % 9,
        // so the integer value runs 0 to 8 and wraps from 8 to 0. The label is then rebuilt from
        // the label text for the new setting.
        PlayerPreference.ResourceServer = (PlayerPreference.ResourceServerType)((((int)PlayerPreference.ResourceServer) + 1) % 9);
        SetButtonLabel("ResourceServer", "リソースサーバー\n[" + CustomPreference.GetResourceServerLabel() + "]");
    }

    /// <summary>
    /// アプリサーバー切り替え
    /// </summary>
    private void OnTapApplicationServer()
    {
        // Same stepping as the resource server over four values, 0 to 3: 3 + 1 = 4, and 4 % 4 = 0.
        PlayerPreference.ApplicationServer = (PlayerPreference.ApplicationServerType)((((int)PlayerPreference.ApplicationServer) + 1) % 4);
        SetButtonLabel("ApplicationServer", "アプリサーバー\n[" + CustomPreference.GetApplicationServerLabel() + "]");
    }

    /// <summary>
    /// Special Resourceに変更する
    /// </summary>
    private void OnTapSpecialResource()
    {
        // Starts the download on this component's coroutine; the results are written to
        // PlayerPreference when the response arrives, and no label is updated.
        StartCoroutine(OnTapSelectSpecialResourceEnumerator());
    }
    /// <summary>
    /// Special Resourceをリセットする
    /// </summary>
    private void OnTapSpecialResourceReset()
    {
        PlayerPreference.SpecialServer = "";
        PlayerPreference.SpecialResource = "";
    }

    /// <summary>
    /// Special Resourceに切り替えるcsvを読み込む
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnTapSelectSpecialResourceEnumerator()
    {
        // The current time in month, day, hour, minute and second form is added as a query value,
        // so each request URL differs from the previous one.
        string url = "http://203.0.113.10/resource/ExtraData/resource_list.csv?time=" + DateTime.Now.ToString("MMddHHmmss");

        WWW www = new WWW(url);
        // Yielding the WWW object suspends the coroutine until the download finishes.
        yield return www;
        // Only a download without an error is parsed; on error neither preference is changed.
        if (www.error == null)
        {
            // Each CSV row is split into tokens. A row whose first token is resource or
            // application stores its second token; other rows are ignored. If a key appears twice,
            // the later row wins because it is written last.
            foreach (string[] tokens in CSVReader.Parser(www.text))
            {
                switch (tokens[0])
                {
                    case "resource":
                        PlayerPreference.SpecialResource = tokens[1];
                        break;
                    case "application":
                        PlayerPreference.SpecialServer = tokens[1];
                        break;
                }
            }
            // 後片付け
            www.Dispose();
        }
    }

    /// <summary>
    /// フォグテスト
    /// </summary>
    private void OnTapFogTest()
    {
        // Fog test menu: FogReset turns fog off, the three mode entries configure a FogSetting on
        // this object, and FogFromMap reapplies the first FogSetting found under the Stage object.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FogReset", name = "FogReset" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FogLinear", name = "FogModeLinear" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FogExp", name = "FogModeExp" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FogExp2", name = "FogModeExp2" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FogFromMap", name = "FogFromMap" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "FogTest", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapFogReset()
    {
        // Only switches fog off in RenderSettings; a FogSetting already added to this object stays
        // and is reused by the next mode entry.
        RenderSettings.fog = false;
    }

    private void OnTapFogModeLinear()
    {
        // Reuses the FogSetting on this object if one exists, otherwise adds one, so repeated taps
        // do not stack components. Linear mode uses start 10 and end 40.
        FogSetting fog = gameObject.GetComponent<FogSetting>();
        if (fog == null)
        {
            fog = gameObject.AddComponent<FogSetting>();
        }
        fog.fogStart = true;
        fog.fogColor = new Color(0.584313750f, 0.70980394f, 0.7215686f);
        fog.fogDensity = 0.01f;
        fog.fogStartDistance = 10;
        fog.fogEndDistance = 40;
        fog.fogMode = FogMode.Linear;
        fog.SetFog();
    }

    private void OnTapFogModeExp()
    {
        // Same color as the linear test, with start 20, end 100, and halo and flare values set as
        // well. Only the mode differs from OnTapFogModeExp2.
        FogSetting fog = gameObject.GetComponent<FogSetting>();
        if (fog == null)
        {
            fog = gameObject.AddComponent<FogSetting>();
        }
        fog.fogStart = true;
        fog.fogColor = new Color(0.584313750f, 0.70980394f, 0.7215686f);
        fog.fogDensity = 0.010f;
        fog.fogStartDistance = 20;
        fog.fogEndDistance = 100;
        fog.haloStrength = 0.2f;
        fog.flareStrength = 0.5f;
        fog.flareFadeSpeed = 300.0f;
        fog.fogMode = FogMode.Exponential;
        fog.SetFog();
    }

    private void OnTapFogModeExp2()
    {
        // Identical to the exponential test except for ExponentialSquared mode.
        FogSetting fog = gameObject.GetComponent<FogSetting>();
        if (fog == null)
        {
            fog = gameObject.AddComponent<FogSetting>();
        }
        fog.fogStart = true;
        fog.fogColor = new Color(0.584313750f, 0.70980394f, 0.7215686f);
        fog.fogDensity = 0.010f;
        fog.fogStartDistance = 20;
        fog.fogEndDistance = 100;
        fog.haloStrength = 0.2f;
        fog.flareStrength = 0.5f;
        fog.flareFadeSpeed = 300.0f;
        fog.fogMode = FogMode.ExponentialSquared;
        fog.SetFog();
    }

    private void OnTapFogFromMap()
    {
        FogSetting fog = null;
        // Looks for an object named Stage, logs each FogSetting below it and reapplies the first
        // one. Nothing is applied when there is no Stage object or no FogSetting under it.
        GameObject goStage = GameObject.Find("Stage");
        if (goStage != null)
        {
            FogSetting[] fogs = goStage.GetComponentsInChildren<FogSetting>();
            foreach (FogSetting o in fogs)
            {
                Debug.LogWarning(o.gameObject);
            }
            if (fogs.Length > 0)
            {
                fog = fogs[0];
                if (fog != null)
                {
                    fog.SetFog();
                }
            }
        }
    }

    /// <summary>
    /// ログ設定
    /// </summary>
    private void OnTapLogSetting()
    {
        // Both labels show the current Console settings when the menu opens.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "LogEnable : " + Console.LogEnable, name = "LogEnable" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "LogLevel : " + Console.LogLevel, name = "LogLevel" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "LogSetting", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapLogEnable()
    {
        // Toggles logging and writes the new value into the label.
        Console.LogEnable = !Console.LogEnable;
        SetButtonLabel("LogEnable", "LogEnable : " + Console.LogEnable);
    }

    private void OnTapLogLevel()
    {
        // Cycles the log level through 0 to 3: 3 + 1 = 4, and 4 % 4 = 0.
        Console.LogLevel++;
        Console.LogLevel %= 4;
        SetButtonLabel("LogLevel", "LogLevel : " + Console.LogLevel);
    }

    /// <summary>
    /// UI編集
    /// </summary>
    private void OnTapUIEdit()
    {
        // UI tools: UICreate enters edit mode and UITestMode opens the UI test submenu.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "UI編集", name = "UICreate" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "UI機能テスト", name = "UITestMode" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "UI", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// UI編集
    /// </summary>
    private void OnTapUICreate()
    {
        // Hides both the menu and the debug info panel and sets the atlas prefix before switching
        // the UI manager into edit mode.
        UIDebug.SetVisibleMenu(false);
        UIDebug.SetVisibleDebugInfo(false);
        GarbezaUIObject.SetDebugAtlasAppend();// debug用プレフィックスをアトラス名にセットする
        Toolbox.UIManager.IsEditMode = true;
    }

    /// <summary>
    /// ツール
    /// </summary>
    private void OnTapTool()
    {
        // Tools menu. The sound set label is built from the current BGM sets when the menu opens.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "UI", name = "UIEdit" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ストーリー", name = "Story" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "カットシーン\nテスト", name = "StoryTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "3DViewer", name = "Viewer3D" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "サウンドモード", name = "SoundTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ストップウォッチ", name = "StopWatch" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "マップテスト", name = "MapTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Tipsテスト", name = "TipsTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = GetSoundSetLabel(), name = "SoundSet" });

        // The TEST Screen entry is offered only while the dev_a flag is on.
        if (Toolbox.DebugManager.Programer["dev_a"].flag)
        {
            buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "TEST Screen", name = "TestMakeScreen" });
        }

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        // The title passed here is Option, the same title the options menu uses.
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Option", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapTestMakeScreen()
    {
        // Opens the screen while the debug menu stays visible; unlike the other screen entries it
        // does not hide the menu first, and its fourth argument is false where the others pass
        // true.
        Toolbox.UIManager.SetNextScreen("ScreenRaidResultWin", null, null, false, false);
    }

    /// <summary>
    /// サウンドセット変更
    /// </summary>
    private void OnTapSoundSet()
    {
        // Advances the sound set and rewrites the label from GetSoundSetLabel.
        Toolbox.DebugManager.SoundSet++;
        SetButtonLabel("SoundSet", GetSoundSetLabel());
    }
    private string GetSoundSetLabel()
    {
        // While sound testing is on, shows the two current BGM sets (indexes 0 and 1) joined by a
        // comma; otherwise shows Default.
        string label = string.Format("バトルBGM\n{0}", Toolbox.DebugManager.IsSoundTest ? Toolbox.DebugManager.GetCurrentBgmSet(0) + "," + Toolbox.DebugManager.GetCurrentBgmSet(1) : "Default");
        return (label);
    }

    /// <summary>
    /// tipsテスト
    /// </summary>
    private void OnTapTipsTest()
    {

        // Both labels reflect the current tip test settings. The menu is created with the title
        // MapLoadTest, the same title the map test menu uses.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "TipsTest:" + Toolbox.DebugManager.IsTipsTest, name = "IsTipsTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "TIPS番号:" + Toolbox.DebugManager.TipsTestNumber, name = "TipsTestNum" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "MapLoadTest", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }


    /// <summary>
    /// tipsテスト「ONにしたら1に戻す」
    /// </summary>
    private void OnTapIsTipsTest()
    {
        // Turning the test on also restarts the tip number at 1 and refreshes its label; turning
        // it off leaves the number as it was.
        Toolbox.DebugManager.IsTipsTest = !Toolbox.DebugManager.IsTipsTest;
        SetButtonLabel("IsTipsTest", "TipsTest:" + Toolbox.DebugManager.IsTipsTest);
        if (Toolbox.DebugManager.IsTipsTest == true)
        {
            Toolbox.DebugManager.TipsTestNumber = 1;
            SetButtonLabel("TipsTestNum", "TIPS番号:" + Toolbox.DebugManager.TipsTestNumber);
        }
    }

    /// <summary>
    /// TIP番号
    /// </summary>
    private void OnTapTipsTestNum()
    {
        // Cycles the tip number through 1 to 19: the increment and % 20 turn 19 into 20 and then
        // 0, and 0 is replaced by 1.
        Toolbox.DebugManager.TipsTestNumber++;
        Toolbox.DebugManager.TipsTestNumber = Toolbox.DebugManager.TipsTestNumber % 20;
        if (Toolbox.DebugManager.TipsTestNumber == 0)
        {
            Toolbox.DebugManager.TipsTestNumber = 1;
        }
        SetButtonLabel("TipsTestNum", "TIPS番号:" + Toolbox.DebugManager.TipsTestNumber);
    }

    /// <summary>
    /// マップのロード用デバック
    /// </summary>
    private void OnTapMapTest()
    {
        // Map test entries: on or off, map number, time type and the Koukou flag, each labelled
        // with its current value.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "MapTest:" + Toolbox.DebugManager.IsMapTest, name = "IsMapTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "マップ番号:" + Toolbox.DebugManager.MapTestNumber, name = "MapTestNum" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "時間帯:" + Toolbox.DebugManager.MapTestType, name = "MapTestType" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "コウコウ:" + Toolbox.DebugManager.IsKoukouTest, name = "IsKoukouTest" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "MapLoadTest", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// マップ切り替えデバック「ONにしたら1に戻す」
    /// </summary>
    private void OnTapIsMapTest()
    {

        // Turning map testing on resets both the map number and the time type to 1 and refreshes
        // their labels; turning it off keeps their values.
        Toolbox.DebugManager.IsMapTest = !Toolbox.DebugManager.IsMapTest;
        SetButtonLabel("IsMapTest", "MapTest:" + Toolbox.DebugManager.IsMapTest);
        if (Toolbox.DebugManager.IsMapTest == true)
        {
            Toolbox.DebugManager.MapTestNumber = 1;
            Toolbox.DebugManager.MapTestType = 1;
            SetButtonLabel("MapTestNum", "マップ番号:" + Toolbox.DebugManager.MapTestNumber);
            SetButtonLabel("MapTestType", "時間帯:" + Toolbox.DebugManager.MapTestType);
        }
    }

    /// <summary>
    /// マップ番号「逆のとこも見る」
    /// </summary>
    private void OnTapMapTestNum()
    {
        // Cycles the map number through 1 to 6: 6 becomes 7, 7 % 7 = 0, and 0 is replaced by 1.
        Toolbox.DebugManager.MapTestNumber++;
        Toolbox.DebugManager.MapTestNumber = Toolbox.DebugManager.MapTestNumber % 7;
        if (Toolbox.DebugManager.MapTestNumber == 0)
        {
            Toolbox.DebugManager.MapTestNumber = 1;
        }
        SetButtonLabel("MapTestNum", "マップ番号:" + Toolbox.DebugManager.MapTestNumber);
    }

    /// <summary>
    /// マップ構成テストの時間帯「逆のとこも見る」
    /// </summary>
    private void OnTapMapTestType()
    {
        // Cycles the time type through 1 to 3 the same way: 3 becomes 4, 4 % 4 = 0, and 0 is
        // replaced by 1.
        Toolbox.DebugManager.MapTestType++;
        Toolbox.DebugManager.MapTestType = Toolbox.DebugManager.MapTestType % 4;
        if (Toolbox.DebugManager.MapTestType == 0)
        {
            Toolbox.DebugManager.MapTestType = 1;
        }
        SetButtonLabel("MapTestType", "時間帯:" + Toolbox.DebugManager.MapTestType);
    }

    /// <summary>
    /// マップ構成テストのコウコウ
    /// </summary>
    private void OnTapIsKoukouTest()
    {

        Toolbox.DebugManager.IsKoukouTest = !Toolbox.DebugManager.IsKoukouTest;
        SetButtonLabel("IsKoukouTest", "コウコウ:" + Toolbox.DebugManager.IsKoukouTest);
    }


    private void SetButtonLabel(string buttonName, string label)
    {
        // Rewrites a button's text after its menu exists: finds the button object by its name,
        // then the child at Button/Label, then its UILabel. It depends on the button's GameObject
        // carrying the ButtonData name, so it has to run after CreateDebugMenu; when no object of
        // that name exists it does nothing. GameObject.Find searches the whole scene.
        GameObject go = GameObject.Find(buttonName);
        if (go != null)
        {
            GameObject goLabel = go.transform.FindChild("Button/Label").gameObject;
            if (goLabel != null)
            {
                UILabel comp = goLabel.GetComponent<UILabel>();
                if (comp != null)
                {
                    comp.text = label;
                }
            }
        }
    }

    /// <summary>
    /// ストップウォッチ
    /// </summary>
    private void OnTapStopWatch()
    {
        // Prints the stopwatch log under the OptionStopWatch key when a stopwatch exists;
        // otherwise nothing happens.
        if ((Toolbox.StopWatch != null))
        {
            Toolbox.StopWatch.ShowLog("OptionStopWatch");
        }
    }

    /// <summary>
    /// ストーリー
    /// </summary>
    private void OnTapStory()
    {
        // Same sequence as the solo quest entry: atlas prefix, hide the menu, then open
        // StoryViewer.
        GarbezaUIObject.SetDebugAtlasAppend();
        UIDebug.SetVisibleMenu(false);
        Toolbox.UIManager.SetNextScreen("StoryViewer", null, null, true, false);
    }

    /// <summary>
    /// ストーリー(カットシーン）
    /// </summary>
    private void OnTapStoryTest()
    {
        GarbezaUIObject.SetDebugAtlasAppend();
        UIDebug.SetVisibleMenu(false);
        // Creates a temporary StoryData object holding the cutscene player.
        GameObject goData = new GameObject("StoryData");
        Mirabex2DCutscene cutscene = goData.AddComponent<Mirabex2DCutscene>();
        // The finish callback is assigned before setup so it is in place before playback can
        // start; it destroys the StoryData object.
        cutscene.PlayFinished = delegate
        {
            GarbezaUIUtility.SafeDestroy(goData);
        };
        // PlayEvent runs only from the setup completion callback, after SetupCutscene signals it
        // is done.
        cutscene.SetupCutscene("StoryData", delegate
        {
            cutscene.PlayEvent("0", false);
        });
    }

    /// <summary>
    /// 3Dビューワ
    /// </summary>
    private void OnTapViewer3D()
    {
        SelectScene("ModelViewer");
    }

    /// <summary>
    /// サウンドテストへ
    /// </summary>
    private void OnTapSoundTest()
    {
        UIDebug.SetVisibleMenu(false);
        SelectScene("SoundViewer");
    }

    /// <summary>
    /// ネットワークメニュー
    /// </summary>
    private void OnTapNetworkMenu()
    {
        // Loads the _Network scene additively only when no object named _Network exists, so
        // repeated visits do not load a second copy.
        if ((GameObject.Find("_Network") == null))
            Application.LoadLevelAdditive("_Network");

        // Shows the Network page, whose text callback was registered by CreateTopMenu.
        GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.Network);

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "全通信チェック", name = "NetworkAllCheck" });
        // The encryption label shows true when NotEncrypted is 1. The error test and startup
        // labels are fixed text that their handlers replace after the first tap.
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "通信暗号化しない\n" + (PlayerPreference.NotEncrypted == 1), name = "NetworkNotEncrypted" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "通信エラーテスト  0/" + 8 + "\n正常", name = "DebugErrorCode" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "接続エラーテスト\n" + Toolbox.NetworkManager.DebugIsErrorConnect, name = "NetworkIsErrorConnect" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "返り値エラーテスト\n" + Toolbox.NetworkManager.DebugIsErrorResponse, name = "NetworkIsErrorResponse" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "起動フロー 1/3\n正常", name = "StartupType" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "テスト通信", name = "NetworkTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "スタートアップ", name = "NetworkStartup" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "デッキ更新", name = "SaveDeck" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "助っ人リスト", name = "HelperList" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "クエストスタート", name = "QuestStart" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "マルチクエストスタート", name = "QuestStartMulti" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "クエストリザルト", name = "QuestResult" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "クエストコンティニュー", name = "QuestContinue" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "強化合成通信", name = "StrongCompose" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "進化合成通信", name = "EvolveCompose" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "売却通信", name = "SellCharacter" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "進化アイテム進化通信>", name = "PartsEvolve" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ガチャ通信>", name = "Gacha" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ショップBOX拡張通信>", name = "ShopBox" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ショップスタミナ回復通信", name = "ShopStamina" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ショップオーブ追加\norb_f=1,orb_p=2", name = "ShopOrb" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "レイドリザルト通信", name = "RaidResult" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "チュートリアル初期設定通信", name = "Tutorial" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "名前変更通信", name = "UpdateName" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "データ引き継ぎ>", name = "TakeOver" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "初顔合わせ", name = "FirstMeeting" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "シリアルコード", name = "UserSerialCode" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "お知らせ取得", name = "GetInfomation" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "サスペンド復帰通信", name = "SuspendReturn" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "購入履歴通信", name = "PaymentLog" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "チュートリアルログ通信", name = "TutorialLog" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "お知らせバージョン取得", name = "GetInfomationVer" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "チュートリアル突破通信", name = "TutorialClear" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "メンテナンスページ", name = "OpenMaintenance" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "NetworkMenu", buttonDataList, 3);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// テスト通信
    /// </summary>
    private void OnTapNetworkTest()
    {
        // The implicit bool test on Toolbox.NetworkManager is Unity's object check, so a destroyed
        // manager counts as absent and no request is sent.
        if (Toolbox.NetworkManager)
        {
            // Sends a RaidRanking request with a post test parameter of 1.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidRanking, true);
            Toolbox.NetworkManager.SetParam_Posttest("1");
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 通信を一通り行う
    /// </summary>
    private void OnTapNetworkAllCheck()
    {
        // Runs the single request handlers one after another in the order below without waiting
        // for any of them: each calls Setup and starts its own Connect before the next one calls
        // Setup. The quest result step also adds drop items to the shared result data, and the
        // favorite friend step needs a friend list with at least one entry.
        if (!Toolbox.NetworkManager)
            return;

        // 通信テスト
        this.OnTapNetworkTest();
        // スタートアップ
        this.OnTapNetworkStartup();
        // デッキ更新
        this.OnTapSaveDeck();
        // 助っ人リスト
        this.OnTapHelperList();
        // クエストスタート
        this.OnTapQuestStart();
        // マルチクエストスタート
        this.OnTapQuestStartMulti();
        // クエストリザルト
        this.OnTapQuestResult();
        // クエストコンティニュー
        this.OnTapQuestContinue();
        // フレンド申請
        this.OnTapRequestFriend();
        // フレンド許可
        this.OnTapGrantFriend();
        // フレンド拒否
        this.OnTapRefuseFriend();
        // フレンド一括拒否
        this.OnTapRefuseFriends();
        // フレンド解除
        this.OnTapCancelFriend();
        // フレンド情報保存
        this.OnTapSetFavoriteFriend();
        // 強化合成通信
        this.OnTapStrongCompose();
        // 進化合成通信
        this.OnTapEvolveCompose();
        // レイドリザルト
        this.OnTapRaidResult();
    }

    /// <summary>
    /// 通信を暗号化しない
    /// </summary>
    private void OnTapNetworkNotEncrypted()
    {
        // Flips the stored value between 0 and 1; any value other than 0 becomes 0. The label
        // shows true when the value is 1.
        PlayerPreference.NotEncrypted = PlayerPreference.NotEncrypted == 0 ? 1 : 0;
        SetButtonLabel("NetworkNotEncrypted", "通信暗号化しない\n"+ (PlayerPreference.NotEncrypted ==1));
    }

    /// <summary>
    /// 次のエラーチェックを行う
    /// </summary>
    private void OnTapDebugErrorCode()
    {
        if (Toolbox.NetworkManager)
        {
            // Steps the simulated server error code by decrementing the enum; a value equal to max
            // is replaced by ok.
            Toolbox.NetworkManager.DebugErrorCode--;
            if (Toolbox.NetworkManager.DebugErrorCode == NetworkManager.ServerErrorCode.max)
            {
                Toolbox.NetworkManager.DebugErrorCode = NetworkManager.ServerErrorCode.ok;
            }
        }
        // メンテナンスフラグリセット
        Mirabex.Data.DataVersionInformation.Maintenance = false;

        // The label shows the code's position out of eight and a description; codes not listed
        // here leave the label unchanged.
        switch (Toolbox.NetworkManager.DebugErrorCode)
        {
            case NetworkManager.ServerErrorCode.ok:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト  0/" + 8 + "\n正常");
                break;
            case NetworkManager.ServerErrorCode.serverError:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -1/" + 8 + "\nサーバー内部エラー");
                break;
            case NetworkManager.ServerErrorCode.timeOut:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -2/" + 8 + "\nタイムアウト");
                break;
            case NetworkManager.ServerErrorCode.appliVersionUp:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -3/" + 8 + "\nアプリのVUが必要");
                break;
            case NetworkManager.ServerErrorCode.resourceVersionUp:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -4/" + 8 + "\nリソースのVUが必要");
                break;
            case NetworkManager.ServerErrorCode.maintenance:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -5/" + 8 + "\nメンテナンスモード");
                Mirabex.Data.DataVersionInformation.Maintenance = true;
                break;
            case NetworkManager.ServerErrorCode.loginLimit:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -6/" + 8 + "\nログイン制限");
                break;
            case NetworkManager.ServerErrorCode.ngUser:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -7/" + 8 + "\n停止ユーザー");
                break;
            case NetworkManager.ServerErrorCode.nonce:
                SetButtonLabel("DebugErrorCode", "通信エラーテスト -8/" + 8 + "\nノンスエラー");
                break;
        }
    }

    /// <summary>
    /// 接続エラーをテストする
    /// </summary>
    private void OnTapNetworkIsErrorConnect()
    {
        // Toggles the simulated connection error and writes the new value into the label.
        Toolbox.NetworkManager.DebugIsErrorConnect = !Toolbox.NetworkManager.DebugIsErrorConnect;
        SetButtonLabel("NetworkIsErrorConnect", "通信接続エラーテスト\n" + Toolbox.NetworkManager.DebugIsErrorConnect);
    }
    /// <summary>
    /// 返り値エラーテスト
    /// </summary>
    private void OnTapNetworkIsErrorResponse()
    {
        // Toggles the simulated response error and writes the new value into the label.
        Toolbox.NetworkManager.DebugIsErrorResponse = !Toolbox.NetworkManager.DebugIsErrorResponse;
        SetButtonLabel("NetworkIsErrorResponse", "通信返り値エラーテスト\n" + Toolbox.NetworkManager.DebugIsErrorResponse);
    }

    /// <summary>
    /// 次のスタートアップタイプ
    /// </summary>
    private void OnTapStartupType()
    {
        // Cycles DebugStartupType through the three flows: tutorial (2) plus one equals max (3),
        // which wraps to ok (0).
        DebugStartupType++;
        if (DebugStartupType == (int)nDebugStartupType.max)
        {
            DebugStartupType = (int)nDebugStartupType.ok;
        }

        // The label shows the flow's position out of three, with ok as 1/3.
        if (DebugStartupType == (int)nDebugStartupType.questSuspended)
        {
            SetButtonLabel("StartupType", "起動フロー 2/3\nクエスト中断");
        }
        else if (DebugStartupType == (int)nDebugStartupType.tutorial)
        {
            SetButtonLabel("StartupType", "起動フロー 3/3\nチュートリアル開始");
        }
        else
        {
            SetButtonLabel("StartupType", "起動フロー 1/3\n正常");
        }
    }

    /// <summary>
    /// スタートアップ通信テスト
    /// </summary>
    private void OnTapNetworkStartup()
    {
        if (Toolbox.NetworkManager)
        {
            // Startup takes no extra parameters, so only Setup and Connect are called.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.Startup, true);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }


    /// <summary>
    /// セーブ
    /// </summary>
    private void OnTapSaveDeck()
    {
        if (Toolbox.NetworkManager)
        {
            // Resends the deck in use with its three slot ids as they are stored locally, fetching
            // the deck once for each slot.
            DeckId deckId = (DeckId)Mirabex.Data.UserStatus.UsingDeckId;
            int slot1 = Mirabex.Data.UserDeck.get(deckId).SlotId1;
            int slot2 = Mirabex.Data.UserDeck.get(deckId).SlotId2;
            int slot3 = Mirabex.Data.UserDeck.get(deckId).SlotId3;

            Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
            Toolbox.NetworkManager.SetParam_SaveDeck(deckId, slot1, slot2, slot3);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// 助っ人リスト
    /// </summary>
    private void OnTapHelperList()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.HelperList, true);
            Toolbox.NetworkManager.SetParam_HelperList();
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// クエストスタート
    /// </summary>
    private void OnTapQuestStart()
    {
        if (Toolbox.NetworkManager)
        {
            // Fixed request values: not an event, quest 1, and 0 for the third parameter.
            bool is_event = false;
            int quest_id = 1;

            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStart, true);
            Toolbox.NetworkManager.SetParam_QuestStart(is_event, quest_id, 0);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// マルチクエスト開始
    /// サーバー：host_userId,quest_start_timestamp
    /// クライアント：なし
    /// </summary>
    private void OnTapQuestStartMulti()
    {
        if (Toolbox.NetworkManager)
        {
            // Uses this user as the host with a fixed start timestamp of 10, quest 1 and no event.
            int quest_start_timestamp = 10;
            bool is_event = false;
            int quest_id = 1;

            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStartMlt, true);
            Toolbox.NetworkManager.SetParam_QuestStartMulti(is_event, quest_id, Mirabex.Data.UserStatus.UserId, quest_start_timestamp);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// クエスト終了
    /// </summary>
    private void OnTapQuestResult()
    {
        if (Toolbox.NetworkManager)
        {
            int is_event = 0;
            int quest_id = 1;

            // Adds a fixed set of drops (four parts, 100 money and five characters) to the shared
            // result data before the request is built from it.
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 1);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 2);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 3);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 4);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.money, 100);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 1);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 2);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 3);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 4);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 5);

            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestResult, true);
            Toolbox.NetworkManager.SetParam_QuestResult(is_event, quest_id, Mirabex.Data.QuestResultPostData);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// クエストコンティニュー
    /// </summary>
    private void OnTapQuestContinue()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestContinue, true);
            Toolbox.NetworkManager.SetParam_QuestContinue();
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// 強化合成通信
    /// </summary>
    private void OnTapStrongCompose()
    {
        if (Toolbox.NetworkManager)
        {
            // Fixed test values: base slot 1, material count 2, and 0 for each of the four
            // material slots.
            int base_slot_id = 1;
            int material_num = 2;
            int material_slot_id_1 = 0;
            int material_slot_id_2 = 0;
            int material_slot_id_3 = 0;
            int material_slot_id_4 = 0;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.StrongCompose, true);
            Toolbox.NetworkManager.SetParam_StrongCompose(base_slot_id, material_num,
                material_slot_id_1, material_slot_id_2, material_slot_id_3, material_slot_id_4);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 進化合成通信
    /// </summary>
    private void OnTapEvolveCompose()
    {
        if (Toolbox.NetworkManager)
        {
            // Base slot 1, cast to the SlotId type.
            SlotId base_slot_id = (SlotId)1;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.EvolveCompose, true);
            Toolbox.NetworkManager.SetParam_EvolveCompose(base_slot_id);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// 売却してみる
    /// </summary>
    private void OnTapSellCharacter()
    {
        if (Toolbox.NetworkManager)
        {
            // Sells the characters at positions 4 and 5.
            List<int> delPosList = new List<int>();
            delPosList.Add(4);
            delPosList.Add(5);
            Toolbox.NetworkManager.Setup(NetworkManager.Type.SellCharacter, true);
            Toolbox.NetworkManager.SetParam_SellCharacter(delPosList);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }

    }

    /// <summary>
    /// パーツ進化
    /// </summary>
    private void OnTapPartsEvolve()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // One entry per part item the user holds, named PartsEvolve plus the item's Id; for Ids 1
        // to 14 these names match the OnTapPartsEvolve1 to OnTapPartsEvolve14 handlers below.
        foreach (User.PartsItem o in Mirabex.Data.UserStatus.PartsItemList)
        {
            buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = o.Name, name = "PartsEvolve" + o.Id.ToString() });
        }

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "PartsEvolve", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        // Labels are filled after the menu is created because SetButtonLabel finds the buttons by
        // name.
        UpdatePartsLavel();
    }

    private void UpdatePartsLavel()
    {
        foreach (User.PartsItem o in Mirabex.Data.UserStatus.PartsItemList)
        {
            // Example: an item named X with Num 3 that can evolve shows X, a newline, then
            // "3個:進化可能"; without evolution the suffix after the count is left off.
            SetButtonLabel("PartsEvolve" + o.Id.ToString(), o.Name + "\n" + o.Num + "個" + (o.IsCanEvolve() ? ":進化可能" : ""));
        }
    }

    private IEnumerator PartsEvolveConnect(PartsId parts_id)
    {
        // Yields on a coroutine started on the network manager, so this one resumes only after
        // Connect ends. The labels are refreshed afterwards in every case, including when there is
        // no network manager and nothing was sent.
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PartsEvolve, true);
            Toolbox.NetworkManager.SetParam_PartsEvolve(parts_id);
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
        UpdatePartsLavel();
    }

    /// <summary>
    /// パーツ進化1
    /// </summary>
    private void OnTapPartsEvolve1()
    {
        // Each numbered handler passes its matching PartsId to the same coroutine.
        StartCoroutine(PartsEvolveConnect(PartsId.ID1));
    }
    /// <summary>
    /// パーツ進化2
    /// </summary>
    private void OnTapPartsEvolve2()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID2));
    }
    /// <summary>
    /// パーツ進化3
    /// </summary>
    private void OnTapPartsEvolve3()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID3));
    }
    /// <summary>
    /// パーツ進化4
    /// </summary>
    private void OnTapPartsEvolve4()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID4));
    }
    /// <summary>
    /// パーツ進化5
    /// </summary>
    private void OnTapPartsEvolve5()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID5));
    }
    /// <summary>
    /// パーツ進化6
    /// </summary>
    private void OnTapPartsEvolve6()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID6));
    }
    /// <summary>
    /// パーツ進化7
    /// </summary>
    private void OnTapPartsEvolve7()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID7));
    }
    /// <summary>
    /// パーツ進化8
    /// </summary>
    private void OnTapPartsEvolve8()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID8));
    }
    /// <summary>
    /// パーツ進化9
    /// </summary>
    private void OnTapPartsEvolve9()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID9));
    }
    /// <summary>
    /// パーツ進化10
    /// </summary>
    private void OnTapPartsEvolve10()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID10));
    }
    /// <summary>
    /// パーツ進化11
    /// </summary>
    private void OnTapPartsEvolve11()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID11));
    }
    /// <summary>
    /// パーツ進化12
    /// </summary>
    private void OnTapPartsEvolve12()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID12));
    }
    /// <summary>
    /// パーツ進化13
    /// </summary>
    private void OnTapPartsEvolve13()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID13));
    }
    /// <summary>
    /// パーツ進化14
    /// </summary>
    private void OnTapPartsEvolve14()
    {
        StartCoroutine(PartsEvolveConnect(PartsId.ID14));
    }

    /// <summary>
    /// ガチャ通信テスト
    /// </summary>
    private void OnTapGacha()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ノーマル\nあと回", name = "GachaNormal" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ノーマル10連続", name = "GachaNormal10" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレミアム\nあと回", name = "GachaPremium" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレミアム10連", name = "GachaPremium10" });

        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        // The placeholder labels are replaced right after creation by UpdateGachaButtonLabel with
        // the remaining counts.
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Gacha", buttonDataList, 1);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        UpdateGachaButtonLabel();
    }

    private void UpdateGachaButtonLabel()
    {
        // Shows the remaining normal pulls and caps the multi-pull label at 10: with 25 left the
        // labels read "あと25回" and "ノーマル10連続"; with 3 left the second reads "ノーマル3連続". The premium
        // count is shown uncapped, and the premium ten-pull keeps its fixed label.
        int num = Mirabex.Data.GachaInfo.GetNomalGachaCount();
        SetButtonLabel("GachaNormal", "ノーマル\nあと" + num + "回");

        if (10 < num)
        {
            num = 10;
        }
        SetButtonLabel("GachaNormal10", "ノーマル" + num + "連続");

        SetButtonLabel("GachaPremium", "プレミアム\nあと" + Mirabex.Data.GachaInfo.GetPremiumGachaCount() + "回");
    }

    /// <summary>
    /// ノーマルガチャ１
    /// </summary>
    private void OnTapGachaNormal()
    {
        if (Toolbox.NetworkManager)
        {
            // Requests one normal pull. Connect runs on the network manager's coroutine rather
            // than this component's, so it is not stopped by this menu object being disabled; the
            // callback ignores the end code and refreshes the labels whenever it is called.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.NormalGacha, true);
            Toolbox.NetworkManager.SetParam_NormalGacha(1);
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
                UpdateGachaButtonLabel();
            }));
        }
    }

    /// <summary>
    /// ノーマルガチャ10連続
    /// </summary>
    private void OnTapGachaNormal10()
    {
        if (Toolbox.NetworkManager)
        {
            // Pulls up to 10 at once, capped by the remaining count; with 0 left no request is
            // sent.
            int num = Mirabex.Data.GachaInfo.GetNomalGachaCount();
            if (10 < num)
            {
                num = 10;
            }

            if( 0 < num)
            {
                Toolbox.NetworkManager.Setup(NetworkManager.Type.NormalGacha, true);
                Toolbox.NetworkManager.SetParam_NormalGacha(num);
                // コールバック
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
                {
                    UpdateGachaButtonLabel();
                }));
            }
        }
    }

    /// <summary>
    /// プレミアムガチャ１
    /// </summary>
    private void OnTapGachaPremium()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PremiumGacha, true);
            Toolbox.NetworkManager.SetParam_PremiumGacha();
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
                UpdateGachaButtonLabel();
            }));
        }
    }

    /// <summary>
    /// プレミアム10連
    /// </summary>
    private void OnTapGachaPremium10()
    {
        if (Toolbox.NetworkManager)
        {
            // The premium ten-pull has its own request type and takes no count parameter.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PremiumGacha10, true);
            Toolbox.NetworkManager.SetParam_PremiumGacha10();
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
                UpdateGachaButtonLabel();
            }));
        }
    }

    /// <summary>
    /// ショップボックス拡張
    /// </summary>
    private void OnTapShopBox()
    {
        if (Toolbox.NetworkManager)
        {
            // Sends the box extension request; the empty callback ignores the result.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopBoxExt, true);
            Toolbox.NetworkManager.SetParam_ShopBoxExt();
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
            }));
        }
    }

    /// <summary>
    /// ショップスタミナ回復
    /// </summary>
    private void OnTapShopStamina()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopStaminaMax, true);
            Toolbox.NetworkManager.SetParam_ShopStaminaMax();
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
            }));
        }
    }

    /// <summary>
    /// ショップオーブ追加通信
    /// </summary>
    private void OnTapShopOrb()
    {
        if (Toolbox.NetworkManager)
        {
            // Purchase amounts for the two orb kinds, matching the orb_f=1, orb_p=2 text on the
            // button.
            int purchaseF = 1;
            int purchaseP = 2;

            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopUpdateItem, true);
            Toolbox.NetworkManager.SetParam_ShopUpdateItem(purchaseF, purchaseP);
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
            }));
        }
    }

    /// <summary>
    /// レイドリザルト
    /// </summary>
    private void OnTapRaidResult()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidEventResult, true);
            Toolbox.NetworkManager.SetParam_RaidResult("1"/* raid_id*/, "1319"/* quest_id*/, true/* is_clear*/, 100/* score*/, 1/* time*/);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// チュートリアル初期設定通信
    /// </summary>
    private void OnTapTutorial()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.TutorialSetting, true);
            Toolbox.NetworkManager.SetParam_TutorialSetting("ねーむ", 2/* deck_type*/);
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 名前変更通信
    /// </summary>
    private void OnTapUpdateName()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateName, true);
            Toolbox.NetworkManager.SetParam_UpdateName("名前変更したよ");
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// データ引き継ぎ処理
    /// </summary>
    private void OnTapTakeOver()
    {
        // Switches the panel to the database page and registers a view of the takeover fields. The
        // lambda reads them each time it runs, so it shows whatever the fields hold at that
        // moment, including results of the issue, check and decide requests.
        GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.DataBase);
        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";
            logText += "データ引き継ぎ情報\n結果 " + Mirabex.Data.DataTakeoverInformation.Resut +
                "\nコード " + Mirabex.Data.DataTakeoverInformation.Code +
                "\n期限 " + Mirabex.Data.DataTakeoverInformation.LimitDate +
                "\n名前 " + Mirabex.Data.DataTakeoverInformation.Name +
                "\nランク " + Mirabex.Data.DataTakeoverInformation.Rank +
                    "\n" + logText;
            return logText;
        });

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "引き継ぎコード発行", name = "TakeOverIssue" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "引き継ぎコード確認", name = "TakeOverCheck" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "引き継ぎコード決定", name = "TakeOverDecide" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "TakeOver", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// 引き継ぎコード発行通信
    /// </summary>
    private void OnTapTakeOverIssue()
    {
        if (Toolbox.NetworkManager)
        {
            // Like the other takeover requests, Connect runs on the network manager's coroutine
            // without a callback.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.TakeOverIssue, true);
            Toolbox.NetworkManager.SetParam_TakeOverIssue();
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 引き継ぎコード確認通信
    /// </summary>
    private void OnTapTakeOverCheck()
    {
        if (Toolbox.NetworkManager)
        {
            string user_id = string.Empty;
            string pass_word = string.Empty;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.TakeOverCheck, true);
            Toolbox.NetworkManager.SetParam_TakeOverCheck(user_id, pass_word);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 引き継ぎコード決定通信
    /// </summary>
    private void OnTapTakeOverDecide()
    {
        if (Toolbox.NetworkManager)
        {
            string user_id = string.Empty;
            string pass_word = string.Empty;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.TakeOverDecide, true);
            Toolbox.NetworkManager.SetParam_TakeOverDecide(user_id, pass_word);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 初顔合わせ
    /// </summary>  
    private void OnTapFirstMeeting()
    {
        if (Toolbox.NetworkManager)
        {
            string user_id = "1300"; // 初顔合わせユーザーID

            //パーティーチャート
            string result_status = "1365"; // チャート

            string user_name = string.Empty;    // ユーザー名
            string talk_id = string.Empty;      // 会話ID

            Toolbox.NetworkManager.Setup(NetworkManager.Type.FirstMeeting, true);
            Toolbox.NetworkManager.SetParam_FirstMeeting(
                user_id,
                result_status,
                user_name,
                talk_id
            );
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// シリアルコード
    /// </summary>  
    private void OnTapUserSerialCode()
    {
        if (Toolbox.NetworkManager)
        {
            // シリアルコード
            string serial_cord = "1365";

            // Sends a fixed serial code; the callback logs the success flag from SerialCodeResult
            // whatever the end code.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.SerialCode, true);
            Toolbox.NetworkManager.SetParam_SerialCode(serial_cord);

            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
                // シリアル成功
                Debug.Log("Serial " + Mirabex.Data.SerialCodeResult.IsSuccess);
            }
            ));
        }
    }

    /// <summary>
    /// お知らせ取得
    /// </summary>  
    private void OnTapGetInfomation()
    {
        if (Toolbox.NetworkManager)
        {
            // お知らせ取得
            Toolbox.NetworkManager.Setup(NetworkManager.Type.Information, true);
            // Passes 10 and 1 as its two parameters, the same pair the payment log request uses.
            Toolbox.NetworkManager.SetParam_Information(10, 1);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// サスペンド復帰
    /// </summary>  
    private void OnTapSuspendReturn()
    {
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.SuspendReturn, true);

            // パラメータ設定
            Toolbox.NetworkManager.SetParam_SuspendReturn();

            // 通信コネクト
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 決済ログ
    /// </summary>
    private void OnTapPaymentLog()
    {
        // The request is sent only when a network manager exists, but the page switch and view
        // registration below happen in either case.
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PaymentLog, true);

            // パラメータ設定
            Toolbox.NetworkManager.SetParam_PaymentLog(10, 1);

            // 通信コネクト
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }

        GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.DataBase);
        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";
            // The view reads DataList each time it runs and prints one line per entry with date,
            // product id and name; while DataList is null only the header appears.
            if (Mirabex.Data.DataPaymentLogManager.DataList != null)
            {
                foreach (DataPaymentLog data in Mirabex.Data.DataPaymentLogManager.DataList)
                {
                    logText += " " + data.GetDateStr() + " id=" + data.ProductInfo.Id + " " + data.ProductInfo.Name + "\n";
                }
            }
            // The bracketed hex code is a color tag for the label text; the header shows the
            // current page out of the page count.
            return
                "[FFFFFF]購入履歴\nページ " + Mirabex.Data.DataPaymentLogManager.PageNow + "/" + Mirabex.Data.DataPaymentLogManager.PageMax
                + "\n" +
                logText;

        });

    }

    /// <summary>
    /// チュートリアルログ
    /// </summary>
    private void OnTapTutorialLog()
    {
        int progress = 1;// クリア通信。
        // Reports progress 1 only while the user's tutorial progress is still below 1; otherwise
        // nothing is sent.
        if (Mirabex.Data.UserStatus.TutorialProgress < progress)
        {
            if (Toolbox.NetworkManager)
            {
                // 通信セットアップ
                Toolbox.NetworkManager.Setup(NetworkManager.Type.TutorialLog, true);
                Toolbox.NetworkManager.SetParam_TutorialLog(progress);
                // 通信コネクト
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
            }
        }
    }
    /// <summary>
    /// インフォメーションバージョンチェック
    /// </summary>
    private void OnTapGetInfomationVer()
    {
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.InformationCheck, true);
            Toolbox.NetworkManager.SetParam_InformationCheck();
            // 通信コネクト
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// チュートリアルクリア
    /// </summary>
    private void OnTapTutorialClear()
    {
        StartCoroutine(CoroutineTutorialClear());
    }

    /// <summary>
    /// Runs four requests strictly in order, each waiting on a coroutine started on the network
    /// manager: startup, tutorial setting with a name built from the user id and type 1, the start
    /// of quest 999, and its result with fixed drops. End codes are not checked, so a failed step
    /// does not stop the later ones, and the software reset follows whether or not any request was
    /// sent.
    /// </summary>
    private IEnumerator CoroutineTutorialClear()
    {
        // スタートアップ
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.Startup, true);

            // 通信コネクト
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }

        // 初期設定
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.TutorialSetting, true);

            // パラメータ設定
            Toolbox.NetworkManager.SetParam_TutorialSetting("名前：" + Mirabex.Data.UserStatus.UserId
                , 1);

            // 通信コネクト
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }

        // クエスト開始
        if (Toolbox.NetworkManager)
        {
            bool is_event = false;
            int quest_mid = 999; // チュートリアル。
            
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStart, true);

            // パラメータ設定
            Toolbox.NetworkManager.SetParam_QuestStart(is_event, quest_mid, 0);

            // 通信コネクト
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }


        // クエスト終了
        if (Toolbox.NetworkManager)
        {
            int is_event = 0;// 0 or 1をセットすれば大丈夫なはず。
            int quest_id = 999; // チュートリアル？

            // パラメータ追加
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 1);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 2);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.parts, 3);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.money, 1000);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 5);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 105);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 7);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 9);
            Mirabex.Data.QuestResultPostData.AddDropItem(DropItemType.character, 11);

            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestResult, true);

            // パラメータ設定
            Toolbox.NetworkManager.SetParam_QuestResult(is_event, quest_id, Mirabex.Data.QuestResultPostData);

            // 通信コネクト
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }

        // ソフトリセット
        MirabexSystem.SoftwareReset();
        // Yields one frame after the reset has been requested.
        yield return 0;
    }

    private void OnTapOpenMaintenance()
    {
        MirabexUIUtility.OpenMaintenancePage();
    }

    /// <summary>
    /// データベースページ
    /// </summary>
    private void OnTapDatabase()
    {
        // Like the network menu, loads _Network additively only when it is not already present.
        if ((GameObject.Find("_Network") == null))
            Application.LoadLevelAdditive("_Network");

        GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.DataBase);
        // Shows the database page before its submenu is built.
        SetDebugLogFunc_DataBase_UserStatus();

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // Each entry opens a database submenu; most of them replace the database page's text
        // callback with their own view, so the page shows whichever view was opened last.
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ユーザー情報>", name = "DBUserstatus" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "アイテム>", name = "DBItem" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "選択クエスト情報>", name = "DBSelectQuestInfo" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "クエストリスト>", name = "DBQuestList" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "キャラクター情報>", name = "DBCharacter" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "アビリティ情報>", name = "DBAbility" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ミッション情報>", name = "DBMission" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ガチャ情報>", name = "DBGacha" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレゼント情報>", name = "DBPresent" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド情報>", name = "DBFriend" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ショップ情報>", name = "DBShop" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "レイドイベント>", name = "DBRaidEvent" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "アタッチ（所属）情報>", name = "DBAttach" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Database", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// ユーザーステータス
    /// </summary>
    private static void SetDebugLogFunc_DataBase_UserStatus()
    {
    }

    /// <summary>
    /// データベースページ / ユーザーステータス
    /// </summary>
    private void OnTapDBUserstatus()
    {
        SetDebugLogFunc_DataBase_UserStatus();

        // User data tools: DBUInitialize deletes the user status on the server and resets the
        // software, and DBUDelAuthKey clears the stored authentication key.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ユーザーデータ初期化", name = "DBUInitialize" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "認証キー削除", name = "DBUDelAuthKey" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Userstatus", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// ユーザー情報初期化
    /// </summary>
    private void OnTapDBUInitialize()
    {
        StartCoroutine(DEUInitialize());
    }

    /// <summary>
    /// Deletes the user status and waits for it, then runs a startup request and waits again, then
    /// resets the software. Each request step is skipped when there is no network manager, but the
    /// reset always happens.
    /// </summary>
    private IEnumerator DEUInitialize()
    {
        //　ユーザー情報初期化
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.DeleteUserstatus, true);

            // ユーザー情報削除
            Toolbox.NetworkManager.SetParam_DeleteUserstatus();

            // 通信コネクト
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }

        // スタートアップ通信
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.Startup, true);

            // 通信コネクト
            yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }

        MirabexSystem.SoftwareReset();
        yield return 0;
    }

    /// <summary>
    /// ユーザーデータ全リリース
    /// </summary>
    private void OnTapDBUReleaseAllData()
    {
        if (Toolbox.NetworkManager)
        {
            // 通信セットアップ
            Toolbox.NetworkManager.Setup(NetworkManager.Type.ReleaseAllData, true);

            // パラメータを決める
            Toolbox.NetworkManager.SetParam_ReleaseAllData();

            // 通信コネクト
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 認証キー削除
    /// </summary>
    private void OnTapDBUDelAuthKey()
    {
        // Only the stored preference is cleared; no request is sent.
        PlayerPreference.AuthKey = string.Empty;
    }

    /// <summary>
    /// アイテムページ
    /// </summary>
    private void OnTapDBItem()
    {
        // Item adjustment entries; each handler sends a CustomItem request with a goods type
        // string and a signed amount.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "全部なくす", name = "DBIAllDelete" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "全部+100", name = "DBIAddSome" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "オーブ（無料）減少-5", name = "DBIFOrbm" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "オーブ（無料）追加+5", name = "DBIFOrbp" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "オーブ（有料）減少-5", name = "DBIPOrbm" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "オーブ（有料）追加+5", name = "DBIPOrbp" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "お金減少-100000", name = "DBIMoneym" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "お金追加+100000", name = "DBIMoneyp" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ガチャ(フレンド)P減少-1000", name = "DBIFPm" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ガチャ(フレンド)P追加+1000", name = "DBIFPp" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "UserItem", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// ユーザーカスタム Item情報
    /// </summary>
    private void OnTapDBIAllDelete()
    {
        if (Toolbox.NetworkManager)
        {
            // all_delete with amount 0 and add_some with 100 are the two bulk forms; the other
            // handlers each name one goods type.
            string goods_type = "all_delete";
            int goods_point = 0;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// ユーザーカスタム Item情報
    /// </summary>
    private void OnTapDBIAddSome()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "add_some";
            int goods_point = 100;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIFOrbm()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "orb_f";
            int goods_point = -5;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIFOrbp()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "orb_f";
            int goods_point = 5;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIPOrbm()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "orb_p";
            int goods_point = -10;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIPOrbp()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "orb_p";
            int goods_point = 10;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIMoneym()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "money";
            int goods_point = -100000;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIMoneyp()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "money";
            int goods_point = 100000;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIFPm()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "f_point";
            int goods_point = -1000;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }
    /// <summary>
    /// ユーザーカスタム アイテム情報
    /// </summary>
    private void OnTapDBIFPp()
    {
        if (Toolbox.NetworkManager)
        {
            string goods_type = "f_point";
            int goods_point = 1000;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CustomItem, true);
            Toolbox.NetworkManager.SetParam_CustomItem(goods_type, goods_point);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }


    /// <summary>
    /// データベースページ / ユーザーステータス 選択クエスト情報
    /// </summary>
    private void OnTapDBSelectQuestInfo()
    {
    }

    /// <summary>
    /// データベース > クエストリストをリストを表示する
    /// </summary>
    private void OnTapDBQuestList()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // The OFF labels are placeholders, overwritten at the end of this method with the actual
        // values of IsOpenAllQuest and IsQuestStartError.
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "リスト解放:OFF", name = "DBQOpenAllQuest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "クエスト開始エラー:OFF", name = "DBQQuestStartError" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBQuestList", buttonDataList, 3);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";
            return "[FFFFFF]クエストリスト\n" + logText;
        });

        SetButtonLabel("DBQOpenAllQuest", "リスト解放\n" + IsOpenAllQuest);
        SetButtonLabel("DBQQuestStartError", "クエスト開始エラー\n" + IsQuestStartError);
    }

    /// <summary>
    /// Public static toggles that other code can read without a menu instance; they keep their
    /// values when the menu is rebuilt.
    /// </summary>
    public static bool IsOpenAllQuest = false;
    private void OnTapDBQOpenAllQuest()
    {
        IsOpenAllQuest = !IsOpenAllQuest;
        SetButtonLabel("DBQOpenAllQuest", "リスト解放\n" + IsOpenAllQuest);
    }

    public static bool IsQuestStartError = false;
    private void OnTapDBQQuestStartError()
    {
        IsQuestStartError = !IsQuestStartError;
        SetButtonLabel("DBQQuestStartError", "クエスト開始エラー\n" + IsQuestStartError);
    }

    /// <summary>
    /// データベースページ / キャラクター情報
    /// </summary>
    private void OnTapDBCharacter()
    {
        // Loads _Network when it is missing, as the database menu does, before showing the
        // character tools.
        if ((GameObject.Find("_Network") == null))
            Application.LoadLevelAdditive("_Network");

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();

        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "BOXに全種追加>", name = "DBCAddAll" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "BOX上限追加+100>", name = "DBCAddMax" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Slot1のNewLockテスト>", name = "DBCNewLock" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "経験値キャラ追加>", name = "DBCAddEXPChara" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBCharactera", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// アビリティ情報
    /// </summary>
    private void OnTapDBAbility()
    {
        if ((GameObject.Find("_Network") == null))
            Application.LoadLevelAdditive("_Network");

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        // An empty menu titled DBAbility; the mission menu below uses the same title.
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBAbility", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// ミッション情報
    /// </summary>
    private void OnTapDBMission()
    {
        if ((GameObject.Find("_Network") == null))
            Application.LoadLevelAdditive("_Network");

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ミッション確認通信 ID=2", name = "DBMCheck" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "報酬受け取り通信 ID=1>", name = "DBMRecive" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBAbility", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// ミッション情報
    /// </summary>
    private void OnTapDBMCheck()
    {
        // Checks mission 2 and claims mission 1, matching the ID=2 and ID=1 button labels.
        if (Toolbox.NetworkManager)
        {
            // ミッション確認
            MissionId mission_id = (MissionId)2;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.MissionCheck, true);
            Toolbox.NetworkManager.SetParam_MissionCheck(mission_id);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// ミッション報酬受け取り
    /// </summary>
    private void OnTapDBMRecive()
    {
        if (Toolbox.NetworkManager)
        {
            // ミッション受け取り
            MissionId mission_id = (MissionId)1;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.MissionClear, true);
            Toolbox.NetworkManager.SetParam_MissionClear(mission_id);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 全部追加
    /// </summary>
    private void OnTapDBCAddAll()
    {
        if (Toolbox.NetworkManager)
        {
            // 全キャラ追加
            Toolbox.NetworkManager.Setup(NetworkManager.Type.AddCharacterAll, true);
            Toolbox.NetworkManager.SetParam_AddCharacterAll();
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 最大ボックス増やす
    /// </summary>
    private void OnTapDBCAddMax()
    {
        if (Toolbox.NetworkManager)
        {
            // BOX上限追加
            Toolbox.NetworkManager.Setup(NetworkManager.Type.DebugCommand, true);
            // Sends the generic debug command add_box_max with 100 as its value.
            Toolbox.NetworkManager.SetParam_DebugCommand("add_box_max", "100");
            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// ロックのデバッグ
    /// </summary>
    private void OnTapDBCNewLock()
    {
        if (Toolbox.NetworkManager)
        {
            // スロット1のキャラクターを取得する
            Character character = Mirabex.Data.UserCharacter.getSlotId(1);

            //ロックと解除を反転させる
            character.IsLock = !character.IsLock;
            character.IsNew = !character.IsNew;

            Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateBoxChara, true);
            Toolbox.NetworkManager.SetParam_UpdateBoxChara(character);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    private void OnTapDBCAddEXPChara()
    {
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.AddCharacter, true);

            // 経験値キャラ検証 %1,キャラ番号、kRaritySSR、red、210
            Toolbox.NetworkManager.SetParam_AddCharacter(261, 5);

            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// データベースページ / ガチャ情報
    /// </summary>
    private void OnTapDBGacha()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        // An empty menu; the content is the text view below, which lists the banner names and then
        // one line per gacha schedule with id, type, dates and its IsEnable result.
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBGacha", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);


        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";

            logText += "ガチャバナー名リスト\n";
            foreach (string o in Mirabex.Data.GachaInfo.GetBannerNameList())
            {
                logText += "　" + o + "\n";
            }

            foreach (GachaSchedule o in Mirabex.Data.GachaInfo.GachaScheduleList.Values)
            {
                logText += "id:" + o.Id + " ";
                logText += "GachaType:" + o.GachaType + " ";
                logText += "StartDate:" + o.StartDate + " ";
                logText += "EndDate:" + o.EndDate + " ";
                logText += "IsEnable:" + o.IsEnable() + " ";
                logText += "\n";
            }

            return "[FFFFFF]ガチャ\n" + logText;
        });
    }

    /// <summary>
    /// データベースページ / プレゼント情報
    /// </summary>
    private void OnTapDBPresent()
    {
        // Selects the last present when a list exists: a list of 5 gives index 4. An empty but
        // non-null list gives -1, and a null list gives 0.
        if (Mirabex.Data.PresentBox.PresentList != null)
        {
            SelectPresentIndex = Mirabex.Data.PresentBox.PresentList.Length - 1;
        }
        else
        {
            SelectPresentIndex = 0;
        }

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();

        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレゼントID選択=0", name = "DBPSelectId" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレゼント受け取り通信", name = "DBPRecive" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレゼント保護切替通信", name = "DBPProtected" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレゼント削除通信", name = "DBPDelete" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "プレゼント一括削除通信", name = "DBPDeleteAll" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBPresent", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);


        // The view marks the selected present by switching to the red color tag before its line
        // and back to white after, so only that line is red.
        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";

            if (Mirabex.Data.PresentBox.PresentList != null)
            {
                for (int i = 0; i < Mirabex.Data.PresentBox.PresentList.Length; i++)
                {
                    Present present = Mirabex.Data.PresentBox.GetPresentByIndex(i);
                    if (i == SelectPresentIndex)
                    {
                        logText += "[FF0000]";
                    }

                    logText += "■id:" + present.PresentId + " ";
                    logText += "st:" + present.Status + " ";
                    logText += "title:" + present.PresentTitle + " ";
                    logText += "text:" + present.PresentText + " ";
                    logText += "date:" + present.ReciveDate + " ";
                    logText += "isProtect:" + present.IsProtected() + " ";
                    logText += "ReciveDate:" + present.GetReciveDateStr() + " ";
                    logText += "\n";
                    logText += "[FFFFFF]";
                }
            }

            return "[FFFFFF]プレゼント\n" + logText;
        });

        // Writes the selected index into the first entry's label, replacing its placeholder value
        // 0.
        UpdateDBPresent();
    }

    private void UpdateDBPresent()
    {
        SetButtonLabel("DBPSelectId", "プレゼントID選択=" + SelectPresentIndex);
    }

    /// <summary>
    /// Static, so the selection survives menu rebuilds; OnTapDBPresent resets it each time the
    /// present menu opens.
    /// </summary>
    private static int SelectPresentIndex = 0;
    private void OnTapDBPSelectId()
    {
        int max = 0;
        // Cycles the selection through 0 to Length - 1: with 3 presents, 2 becomes 3 and 3 % 3 =
        // 0. A null or empty list forces 0.
        if (Mirabex.Data.PresentBox.PresentList != null && Mirabex.Data.PresentBox.PresentList.Length > 0)
        {
            max = Mirabex.Data.PresentBox.PresentList.Length;
            SelectPresentIndex++;
            SelectPresentIndex = SelectPresentIndex % max;
        }
        else
        {
            SelectPresentIndex = 0;
        }
        UpdateDBPresent();

    }

    private void OnTapDBPRecive()
    {
        if (Toolbox.NetworkManager)
        {
            // Acts only when GetPresentByIndex returns a present; the label refresh in the
            // callback runs on the network manager's coroutine.
            Present present = Mirabex.Data.PresentBox.GetPresentByIndex(SelectPresentIndex);
            if (present != null)
            {
                Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentRecive, true);
                Toolbox.NetworkManager.SetParam_PresentRecive(present);
                // コールバック
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode ret)
                {
                    UpdateDBPresent();
                }));
            }
        }
    }

    private void OnTapDBPDelete()
    {
        if (Toolbox.NetworkManager)
        {
            Present present = Mirabex.Data.PresentBox.GetPresentByIndex(SelectPresentIndex);
            if (present != null)
            {

                Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentDelete, true);
                Toolbox.NetworkManager.SetParam_PresentDelete(present);
                // コールバック
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode ret)
                {
                    UpdateDBPresent();
                }));
            }
        }
    }

    private void OnTapDBPDeleteAll()
    {
        if (Toolbox.NetworkManager)
        {
            // Needs no selected present, and the selection index is left as it was after the
            // request.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentDeleteAll, true);
            Toolbox.NetworkManager.SetParam_PresentDeleteAll();
            // コールバック
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode ret)
            {
                UpdateDBPresent();
            }));
        }
    }

    private void OnTapDBPProtected()
    {
        if (Toolbox.NetworkManager)
        {
            Present present = Mirabex.Data.PresentBox.GetPresentByIndex(SelectPresentIndex);
            if (present != null)
            {
                // The protection flag is flipped on the local present first, so the request
                // carries the new state.
                present.SetProtected(!present.IsProtected());
                Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentProtect, true);
                Toolbox.NetworkManager.SetParam_PresentProtect(present);
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode ret)
                {
                    UpdateDBPresent();
                }));
            }
        }
    }

    /// <summary>
    /// フレンド情報
    /// </summary>
    private void OnTapDBFriend()
    {
        // Friend tools; the view below shows the last search result, the friend list and the
        // received requests.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド申請", name = "RequestFriend" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド許可", name = "GrantFriend" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド拒否", name = "RefuseFriend" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド一括拒否", name = "RefuseFriends" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド解消", name = "CancelFriend" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド情報保存", name = "SetFavoriteFriend" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレンド検索", name = "SearchFriend" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBFriend", buttonDataList, 3);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        // Each friend line shows id, name, last login text and character name; a null list prints
        // only its heading.
        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";

            logText += "検索結果 " + Mirabex.Data.SearchFriendStatu + "\n";
            Friend friend = Mirabex.Data.SearchFriend;
            if (friend != null)
            {
                logText += "id:" + friend.FriendPlayerStatus.UserID + " ";
                logText += "name:" + friend.FriendPlayerStatus.UserName + " ";
                logText += "" + friend.FriendPlayerStatus.GetLastLoginTimeStr() + " ";
                logText += "chara" + friend.FriendPlayerStatus.Character.getCharacterParam().CharaName + " ";
                logText += "\n";
            }

            logText += "フレンドリスト\n";
            if (Mirabex.Data.UserFriendList.FriendList != null)
            {
                foreach (Friend o in Mirabex.Data.UserFriendList.FriendList)
                {
                    logText += "id:" + o.FriendPlayerStatus.UserID + " ";
                    logText += "name:" + o.FriendPlayerStatus.UserName + " ";
                    logText += "" + o.FriendPlayerStatus.GetLastLoginTimeStr() + " ";
                    logText += "chara" + o.FriendPlayerStatus.Character.getCharacterParam().CharaName + " ";
                    logText += "\n";
                }
            }

            logText += "受付リスト\n";
            if (Mirabex.Data.UserFriendList.ReciveList != null)
            {
                foreach (Friend o in Mirabex.Data.UserFriendList.ReciveList)
                {
                    logText += "id:" + o.FriendPlayerStatus.UserID + " ";
                    logText += "name:" + o.FriendPlayerStatus.UserName + " ";
                    logText += "" + o.FriendPlayerStatus.GetLastLoginTimeStr() + " ";
                    logText += "chara" + o.FriendPlayerStatus.Character.getCharacterParam().CharaName + " ";
                    logText += "\n";
                }
            }

            return "[FFFFFF]フレンド\n" + logText;
        });
    }

    /// <summary>
    /// フレンド申請
    /// </summary>
    private void OnTapRequestFriend()
    {
        // Request, grant, refuse and cancel all target the same fixed other user id.
        if (Toolbox.NetworkManager)
        {
            // ユーザーステータスリクエスト
            string other_userId = "90000000";

            Toolbox.NetworkManager.Setup(NetworkManager.Type.RequestFriend, true);

            Toolbox.NetworkManager.SetParam_RequestFriend(other_userId);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// フレンド許可
    /// </summary>
    private void OnTapGrantFriend()
    {
        if (Toolbox.NetworkManager)
        {
            // ユーザーステータスリクエスト
            string other_userId = "90000000";

            Toolbox.NetworkManager.Setup(NetworkManager.Type.GrantFriend, true);

            Toolbox.NetworkManager.SetParam_GrantFriend(other_userId);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// フレンド拒否
    /// </summary>
    private void OnTapRefuseFriend()
    {
        if (Toolbox.NetworkManager)
        {
            // ユーザーステータスリクエスト
            string other_userId = "90000000";

            Toolbox.NetworkManager.Setup(NetworkManager.Type.RefuseFriend, true);

            Toolbox.NetworkManager.SetParam_RefuseFriend(other_userId);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// フレンド一括拒否
    /// </summary>
    private void OnTapRefuseFriends()
    {
        if (Toolbox.NetworkManager)
        {
            // Refuses all pending requests at once, so no user id is passed.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.RefuseFriends, true);

            Toolbox.NetworkManager.SetParam_RefuseFriends();

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// キャンセルフレンド
    /// </summary>
    private void OnTapCancelFriend()
    {
        if (Toolbox.NetworkManager)
        {
            // ユーザーステータスリクエスト
            string other_userId = "90000000";

            Toolbox.NetworkManager.Setup(NetworkManager.Type.CancelFriend, true);

            Toolbox.NetworkManager.SetParam_CancelFriend(other_userId);

            StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// フレンド情報保存
    /// </summary>
    private void OnTapSetFavoriteFriend()
    {
        // ユーザーから全フレンドを持ってくる
        if (Toolbox.NetworkManager && Mirabex.Data.UserFriendList.FriendList != null)
        {
            // Uses the first friend in the list, which must hold at least one entry; its favorite
            // and new flags are flipped locally before the update request is sent.
            Friend friend = Mirabex.Data.UserFriendList.FriendList[0];
            friend.IsFavorite = !friend.IsFavorite;
            friend.IsNew = !friend.IsNew;

            Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateFriendInfo, true);

            Toolbox.NetworkManager.SetParam_UpdateFriendInfo(friend);

            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());

        }
    }

    /// <summary>
    /// フレンド検索
    /// </summary>
    private void OnTapSearchFriend()
    {
        if (Toolbox.NetworkManager)
        {
            string invitation_code = "400000890001";//（一番最初の0(大丈夫判定)をつける。全部で１３ケタ（通常移行時は１５ケタ））
            Toolbox.NetworkManager.Setup(NetworkManager.Type.SearchFriend, true);
            Toolbox.NetworkManager.SetParam_SearchFriend(invitation_code);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// ショップ
    /// </summary>
    private void OnTapDBShop()
    {
        // An empty menu whose text view lists shop products and then the same friend and received
        // lists as the friend page.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "DBShop", buttonDataList, 3);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";

            // The count shown is the array length, null slots included, while the listing below
            // skips null slots; a null array shows 0.
            int notnullNum = 0;
            if (Mirabex.Data.DataShopInfo.ProductInfoList != null)
            {
                notnullNum = Mirabex.Data.DataShopInfo.ProductInfoList.Length;
            }
            logText += "商品リスト " + notnullNum + "個\n";
            if (Mirabex.Data.DataShopInfo.ProductInfoList != null)
            {
                foreach (ProductInfo shop in Mirabex.Data.DataShopInfo.ProductInfoList)
                {
                    if (shop != null)
                    {
                        logText += "id:" + shop.Id + " ";
                        logText += "name:" + shop.Name + " ";
                        logText += "num_p:" + shop.Num_p + " ";
                        logText += "num_f:" + shop.Num_f + " ";
                        logText += "price:" + shop.Price + " ";
                        logText += "ProductId:" + shop.ProductId + " ";
                        logText += "ResultsPointId:" + shop.ResultsPointId + " ";
                        logText += "\n";
                    }
                }
            }

            logText += "フレンドリスト\n";
            if (Mirabex.Data.UserFriendList.FriendList != null)
            {
                foreach (Friend o in Mirabex.Data.UserFriendList.FriendList)
                {
                    logText += "id:" + o.FriendPlayerStatus.UserID + " ";
                    logText += "name:" + o.FriendPlayerStatus.UserName + " ";
                    logText += "" + o.FriendPlayerStatus.GetLastLoginTimeStr() + " ";
                    logText += "chara" + o.FriendPlayerStatus.Character.getCharacterParam().CharaName + " ";
                    logText += "\n";
                }
            }

            logText += "受付リスト\n";
            if (Mirabex.Data.UserFriendList.ReciveList != null)
            {
                foreach (Friend o in Mirabex.Data.UserFriendList.ReciveList)
                {
                    logText += "id:" + o.FriendPlayerStatus.UserID + " ";
                    logText += "name:" + o.FriendPlayerStatus.UserName + " ";
                    logText += "" + o.FriendPlayerStatus.GetLastLoginTimeStr() + " ";
                    logText += "chara" + o.FriendPlayerStatus.Character.getCharacterParam().CharaName + " ";
                    logText += "\n";
                }
            }

            return "[FFFFFF]フレンド\n" + logText;
        });
    }

    /// <summary>
    /// データベースページ / レイドイベント
    /// </summary>
    private void OnTapDBRaidEvent()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();

        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "開催イベントID\n", name = "DBRRaidEventId" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "救援要請", name = "SendRaidHelp" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "救援リスト", name = "RaidHelpList" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "RaidEvent", buttonDataList, 3);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);


        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";
            // Shows the open raid event, if any, and the raid this user found with its level,
            // quest, end time, finder, HP and score; both parts are read fresh each time the view
            // runs.
            RaidEventParamUnit eventParam = Mirabex.Data.DataRaidEventInfo.GetOpenEvent();
            if (eventParam == null)
            {
                logText += "開催中のレイドイベント無し\n";
            }
            else
            {
                logText += "開催中のレイドイベントID=" + eventParam.EventId + "\n";
                logText += "name=" + eventParam.EventName + "\n";
                logText += "chapter=" + eventParam.ChapterId + "\n";
                logText += "enable=" + eventParam.TimeFlag.IsEnable() + "\n";

                if (Mirabex.Data.DataRaidEventInfo.MyRaidInfo != null)
                {
                    logText += "発生中のレイドID=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.RaidId + "\n";
                    logText += "　レベル=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.Level + "\n";
                    logText += "　クエストID=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.QuestId + "\n";
                    logText += "　終了時刻=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.EndDate + "\n";
                    logText += "　発見者=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.HostUserName + "\n";
                    logText += "　HP=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.HpNow + "/" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.HpMax + "\n";
                    logText += "　スコア=" + Mirabex.Data.DataRaidEventInfo.MyRaidInfo.Score + "\n";
                }
            }

            return "[FFFFFF]レイドイベント情報\n" + logText;
        });
        UpdateRaidEventLabel();
    }

    /// <summary>
    /// Selected raid event id, public and static so other code can read it; 0 is one of the values
    /// it cycles through.
    /// </summary>
    public static int RaidEventId = 0;
    private void OnTapDBRRaidEventId()
    {
        // Cycles through 0 to Length of the raid event table: with 3 events the values go 0, 1, 2,
        // 3 and back to 0, since max is Length + 1. With no table the value stays as it is, but
        // the label is still refreshed.
        if (Mirabex.Data.Static.RaidEventParam.DataList != null)
        {
            int max = Mirabex.Data.Static.RaidEventParam.DataList.Length + 1;
            RaidEventId++;
            RaidEventId = RaidEventId % max;
        }
        UpdateRaidEventLabel();
    }

    private void UpdateRaidEventLabel()
    {
        SetButtonLabel("DBRRaidEventId", "開催イベントID\n" + RaidEventId);
    }

    /// <summary>
    /// 救援要請を送る
    /// </summary>
    private void OnTapSendRaidHelp()
    {
        if (Toolbox.NetworkManager)
        {
            // Sends a help request for raid 1 to a fixed list of three user ids.
            string raid_id = "1";
            string[] send_user_id_list = new string[3] { "1300", "1314", "90000000" };

            Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidSendHelp, true);
            Toolbox.NetworkManager.SetParam_RaidSendHelp(raid_id, send_user_id_list);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
        }
    }

    /// <summary>
    /// 救援リスト
    /// </summary>
    private void OnTapRaidHelpList()
    {
        // Replaces the database view with the raids others asked for help with; a null list prints
        // the no-request line.
        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            string logText = "";
            if (Mirabex.Data.DataRaidEventInfo.HelpRaidInfo == null)
            {
                logText += "救援要請無し\n";
            }
            else
            {
                foreach (UserRaidInfo info  in Mirabex.Data.DataRaidEventInfo.HelpRaidInfo)
                {
                    logText += "発見者=" + info.HostUserId + " " + info.HostUserName + "";
                    logText += "レイド=" + info.RaidId + " " + info.GetRaidBossParam().Name + "";
                    logText += "レベル=" + info.Level + " " + info.HpNow + "/" + info.HpMax + "\n";
                    logText += "新着=" + info.IsNew + "\n";
                    logText += info.GetTimeText()  + "\n";                    
                }
            }
            return "[FFFFFF]レイドイベント救援情報\n" + logText;
        });
    }

    /// <summary>
    /// アタッチ情報
    /// </summary>
    private void OnTapDBAttach()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Attach", buttonDataList, 3);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);

        // The attachment text is built once, when this menu opens, and the lambda returns that
        // same string afterwards, whereas the other views rebuild their text on each call.
        string parts_str = string.Empty;
        foreach(AttachParam parts in Mirabex.Data.Static.AttachParamManager.DataList.Values)
        {
            parts_str += "ID=" + parts.Id + " ";
            parts_str += "Name=" + parts.Name + " ";
            parts_str += "Abirity=" + parts.AbirityName + "\n";
        }

        GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.DataBase, () =>
        {
            return "[FFFFFF]アタッチ（所属）情報\n"  + parts_str;
        });
        UpdateRaidEventLabel();
    }

    /// <summary>
    /// Bluetoothテスト
    /// </summary>
    private void OnTapBlueToothTest()
    {
        // Bluetooth tools: become host, join a host, send data and disconnect.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();

        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ホストになる", name = "BlueToothConnectServer" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ホストに繋ぐ", name = "BlueToothConnectClient" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "データを送る", name = "BlueToothSendData" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "接続を切る", name = "BlueToothDisconnect" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "BlueTooth", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapBlueToothConnectServer()
    {
    }

    private void OnTapBlueToothConnectClient()
    {
    }

    private void OnTapBlueToothSendData()
    {
    }

    private void OnTapBlueToothDisconnect()
    {
    }

    /// <summary>
    /// GPSテスト
    /// </summary>
    private void OnTapGPSTest()
    {
        // GPS tools, per their labels: insert the current position, search the area, hide this
        // user's lobby entry and count recent recruiting nearby.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "現在の位置情報をインサート", name = "GPSInsert" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "現在の位置情報で範囲検索", name = "GPSSelectArea" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "自分のロビー情報を非表示化", name = "GPSDelete" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "現在の位置情報付近で最近仲間を募集していた数をカウント", name = "GPSCountArea" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "GPS", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapGPSInsert()
    {
    }

    private void OnTapGPSSelectArea()
    {
    }

    private void OnTapGPSDelete()
    {
    }

    private void OnTapGPSCountArea()
    {
    }

    /// <summary>
    /// ソフトウェアをリセットする
    /// </summary>
    private void OnTapSoftwareReset()
    {
        MirabexSystem.SoftwareReset();
    }

   
    /// <summary>
    /// ユーザーメニュー
    /// </summary>
    private void OnTapUser()
    {
        // One entry per programmer key, named with a leading underscore: the key dev_a gives the
        // button _dev_a, which lines up with OnTap_dev_a below. Each label shows the entry's name
        // and current flag.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        foreach (string name in Toolbox.DebugManager.Programer.Keys)
        {
            buttonDataList.Add(new GarbezaUIDebug.ButtonData
            {
                label = Toolbox.DebugManager.Programer[name].name + " " + Toolbox.DebugManager.Programer[name].flag,
                name = "_" + name
            });
        }

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "User", buttonDataList, 2);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// プログラマーのフラグを変更する
    /// </summary>
    /// <param name="key"></param>
    private void SetProgramerFlag(string key)
    {
        // Flips the flag of the entry stored under key and writes its name and new flag into the
        // first UILabel under the button named underscore plus key, which is expected to exist
        // when this runs.
        DebugManager.ProgramerData user = Toolbox.DebugManager.Programer[key];
        user.flag = !user.flag;

        GameObject go = GameObject.Find("_" + key);
        UILabel label = go.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.text = user.name + " " + user.flag;
        }
    }

    private void OnTap_dev_a()
    {
        // Each of these handlers toggles the programmer flag whose key follows OnTap_ in its own
        // name.
        SetProgramerFlag("dev_a");
    }

    private void OnTap_dev_b()
    {
        SetProgramerFlag("dev_b");
    }

    private void OnTap_dev_c()
    {
        SetProgramerFlag("dev_c");
    }

    private void OnTap_dev_d()
    {
        SetProgramerFlag("dev_d");
    }

    private void OnTap_dev_e()
    {
        SetProgramerFlag("dev_e");
    }

    private void OnTap_dev_f()
    {
        SetProgramerFlag("dev_f");
    }

    private void OnTap_dev_g()
    {
        SetProgramerFlag("dev_g");
    }

    private void OnTap_dev_h()
    {
        SetProgramerFlag("dev_h");
    }

    /// <summary>
    /// コウコウデバッグ01
    /// </summary>
    private void OnTap_koukou_dbg01()
    {
        SetProgramerFlag("koukou_dbg01");
    }
    
    /// <summary>
    /// コウコウデバッグ02
    /// </summary>
    private void OnTap_koukou_dbg02()
    {
        SetProgramerFlag("koukou_dbg02");
    }
    /// <summary>
    /// コウコウデバッグ03
    /// </summary>
    private void OnTap_koukou_dbg03()
    {
        SetProgramerFlag("koukou_dbg03");
    }
    /// <summary>
    /// コウコウデバッグ04
    /// </summary>
    private void OnTap_koukou_dbg04()
    {
        SetProgramerFlag("koukou_dbg04");
    }
    /// <summary>
    /// コウコウコモン
    /// </summary>
    private void OnTap_koukou_common()
    {
        SetProgramerFlag("koukou_common");
    }
    /// <summary>
    /// チュートリアルのデバッグ
    /// </summary>
    private void OnTap_tutorial_dbg()
    {
        SetProgramerFlag("tutorial_dbg");
    }
    /// <summary>
    /// ベータ版フラグ
    /// </summary>
    private void OnTap_beta_garbeza()
    {
        SetProgramerFlag("beta_garbeza");
    }
    /// <summary>
    /// ベータ版フラグ
    /// </summary>
    private void OnTap_beta_sc()
    {
        SetProgramerFlag("beta_sc");
    }
    /// <summary>
    /// かんたんにコロスモード
    /// </summary>
    private void OnTap_easy_kill()
    {
        SetProgramerFlag("easy_kill");
    }

    /// <summary>
    /// アプリを終了する
    /// </summary>
    private void OnTapExit()
    {
        // Application.Quit ends the player; in the editor it has no effect.
        Application.Quit();
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    private void OnTapDebugMenuBackButton()
    {
        // The back action is handed to the debug UI.
        UIDebug.PressBackButton();
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // On Android with the dev_b flag on, releasing Escape, which Unity reports for the Android
        // back button, quits the app. The dev_b lookup runs every frame before the platform check.
        if (Toolbox.DebugManager.Programer["dev_b"].flag && Application.platform == RuntimePlatform.Android)
        {
            // ソフトウェア終了
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                this.OnTapExit();
            }
        }
    }

    /// <summary>
    /// デバッグメニュー再表示
    /// </summary>
    public void CreateDebugMenu()
    {
        // Builds the top menu only the first time; afterwards this does nothing, because
        // CreateTopMenu sets CreateTopMenu_ and nothing in this class sets it back. Handlers that
        // return to the top call CreateTopMenu directly instead.
        if (!CreateTopMenu_)
        {
            CreateTopMenu();
        }
    }


    /// <summary>
    /// UIテスト
    /// </summary>
    private void OnTapUITestMode()
    {
        // UI test entries in one column; most of them create a test object once and change or
        // remove it on a later tap.
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "画面遷移", name = "UITest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "FontTest", name = "FontTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "ScrollText", name = "TestScrollText" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "バンドルテスト", name = "BundleLoadTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Icon", name = "TestIcon" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Card", name = "TestCardMenu" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "MsgWnd", name = "TestMessage" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Movie", name = "TestMovie" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "キャラ2", name = "ResultGet2" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "グローバルメニュー", name = "GlobalMenu" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "入力テスト", name = "InputLabel" });


        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "UITest", buttonDataList, 1);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapInputLabel()
    {
        // First tap creates InputTestLabel from the LabelInputTest prefab under the FrontGUI panel
        // and gives it sample text. Later taps find that object, hide the menu and open an input
        // field on its text with two empty callbacks.
        GameObject go = GameObject.Find("InputTestLabel");
        if (go == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
            if (goRoot != null)
            {
                GameObject prefab = Resources.Load("Prefabs/LabelInputTest") as GameObject;
                if (prefab != null)
                {
                    go = GarbezaUIUtility.AddChild(goRoot, prefab);
                    go.name = "InputTestLabel";

                    GarbezaUIText garbezaText = go.GetComponentInChildren<GarbezaUIText>();
                    if (garbezaText != null)
                    {
                        if (garbezaText.Label != null)
                        {
                            garbezaText.Label.text = "ぬぉっしゃーぃ";
                        }
                    }
                }
            }
        }
        else
        {
            // 編集を呼ぶ
            GarbezaUIDebug.Instance.SetVisibleMenu(false);
            GarbezaUIText garbezaText = go.GetComponentInChildren<GarbezaUIText>();
            if (garbezaText != null)
            {
                if (garbezaText.Label != null)
                {
                    GameObject goChild = GarbezaUIParts.CreateInput(garbezaText.gameObject);
                    if (goChild != null)
                    {
                        GarbezaUIInput input = goChild.GetComponent<GarbezaUIInput>();
                        if (input != null)
                        {
                            input.SetInputParam(garbezaText.Label.text, (string str) =>
                            {
                            }, (string str) =>
                            {
                            });
                        }
                    }
                }
            }
        }
    }
    private void OnTapUITest()
    {
        UIDebug.SetVisibleMenu(false);
        GarbezaUIObject.SetDebugAtlasAppend();
        Toolbox.UIManager.SetNextScreen("TestScreen1", null, null, true, false);
    }

    private void OnTapFontTest()
    {
        UIDebug.SetVisibleMenu(false);
        Toolbox.UIManager.SetNextScreen("FontTest", null, null, true, false);
    }

    private void OnTapTestScrollText()
    {
        UIDebug.SetVisibleMenu(false);
        // Creates the scroll text list from the Story/ScrollLabelRoot prefab under the GUI panel
        // only when none exists. Its ScrollEnd callback destroys it, so a tap after that creates a
        // new one; the menu is hidden in either case.
        GameObject go = GameObject.Find("ScrollLabelRoot");
        if (go == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("GUI", false);
            if (goRoot != null)
            {
                GameObject prefab = Resources.Load("Story/ScrollLabelRoot") as GameObject;
                GameObject goData = GarbezaUIUtility.AddChild(goRoot, prefab);
                goData.name = "ScrollLabelRoot";
                Garbeza2DScrollTextList garbezaText = goData.GetComponent<Garbeza2DScrollTextList>();
                garbezaText.ScrollEnd = delegate
                {
                    GarbezaUIUtility.SafeDestroy(goData);
                };
            }
        }
    }

    private void OnTapBundleLoadTest()
    {
        UIDebug.SetVisibleMenu(false);

        // First tap creates a TextureFromBundle2 container under PanelTopGUI with a bundle texture
        // sprite created as chara_test and sets one texture on it. A tap while an object named
        // chara_test exists swaps it to another texture of the same set.
        GameObject go = GameObject.Find("chara_test");
        if (go == null)
        {
            GameObject goRoot = GameObject.Find("PanelTopGUI");
            if (goRoot != null)
            {
                GameObject goMain = GarbezaUIUtility.AddChild(goRoot);
                goMain.name = "TextureFromBundle2";
                goMain.AddComponent<GarbezaUIScaler>();
                GarbezaBundleTextureSprite sprite = GarbezaBundleTextureSprite.CreateBundleTextureParts("chara_test",
                    Vector3.zero, Vector3.one, goMain);
                if (sprite != null)
                {
                    sprite.InitBundleTextureParts(delegate
                    {
                    });
                    sprite.SetTexture("MirabexCharaAll", "card_00031");
                }
            }
        }
        else
        {
            GarbezaBundleTextureSprite sprite = go.GetComponent<GarbezaBundleTextureSprite>();
            sprite.SetTexture("MirabexCharaAll", "card_00021");
        }
    }

    private void OnTapTestIcon()
    {
        // The iconroot container and a bundle icon created as icontest are made only once; the
        // icon menu is shown on every tap, and the icon handlers below look the icon up by the
        // name icontest.
        GameObject go = GameObject.Find("iconroot");
        if (go == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
            GameObject goMain = GarbezaUIUtility.AddChild(goRoot);
            goMain.name = "iconroot";
            goMain.AddComponent<GarbezaUIScaler>();

            MirabexBundleIconSprite sprite = MirabexBundleIconSprite.CreateBundleIconParts("icontest",
                Vector3.zero, Vector3.one, goMain);
            if (sprite != null)
            {
                // バンドル生成が完了したら
                sprite.SetIcon("cardicon_00401", delegate
                {
                });
            }
        }

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "キャラ", name = "IconChara" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "フレーム", name = "IconFrame" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "属性", name = "IconAttr" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "バッジ", name = "IconBadge" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "グレー表示", name = "IconGray" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Dummy", name = "IconDummy" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Text", name = "IconText" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Newマーク", name = "IconNew" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Icon", buttonDataList, 1);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    /// <summary>
    /// Waits frame by frame until the icon manager reports IsInit and then runs the callback; with
    /// a null manager it ends at once and the callback never runs.
    /// </summary>
    private IEnumerator IsSetupIconManager(MirabexBundleIconManager iconMngr, Action callback)
    {
        if (iconMngr == null)
            yield break;

        while (iconMngr.IsInit == false)
        {
            yield return 0;
        }

        if (callback != null)
        {
            callback();
        }
    }

    private void OnTapTestCardMenu()
    {
        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "カードテスト", name = "TestCard" });
        // The effect test entry is offered only while the dev_b flag is on.
        if (Toolbox.DebugManager.Programer["dev_b"].flag)
        {
            buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "エフェクトテスト", name = "TestCardEffect" });
        }

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Card", buttonDataList, 1);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapTestCardEffect()
    {
        // Sends DebugSetNextEffect to the first home character component under the GUI panel, if
        // one is found.
        GameObject goRoot = Toolbox.UIManager.GetPanel("GUI", false);
        MirabexHomeCharacter card = goRoot.GetComponentInChildren<MirabexHomeCharacter>();
        if (card != null)
        {
            card.SendMessage("DebugSetNextEffect");
        }
    }

    private void OnTapTestCard()
    {
        // First tap creates cardroot with a bundle card placed 256 units down; later taps load
        // card_00041 straight through the bundle loader and set it on the card. Either way the
        // panel switches to the User page and the card submenu is shown.
        GameObject go = GameObject.Find("cardroot");
        if (go == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
            GameObject goMain = GarbezaUIUtility.AddChild(goRoot);
            goMain.name = "cardroot";
            goMain.AddComponent<GarbezaUIScaler>();
            MirabexBundleCardSprite card = MirabexBundleCardSprite.CreateBundleCard("cardtest",
                new Vector3(0f, -256f, 0f), Vector3.one, goMain);
            card.SetCard("card_00000", delegate
            {
            });
        }
        else
        {
            // ここからバンドルなしカード表示の実験
            MirabexBundleCardSprite cardParts = go.GetComponentInChildren<MirabexBundleCardSprite>();
            if (cardParts != null)
            {
                GarbezaAssetBundleLoader loader = GarbezaAssetBundleLoader.GetBundleLoader();
                if (loader == null)
                    return;


                string strName = "card_00041";

                // Loads the bundle with the .bytes suffix; a missing handle, bundle or texture
                // ends the callback without changing the card.
                loader.LoadBundleObject(strName, (AssetBundleHandle handle) =>
                {
                    Texture2D texture = null;
                    if (handle == null)
                        return;

                    AssetBundle assetBundle = handle.AssetBundle;
                    if (assetBundle == null)
                        return;

                    texture = assetBundle.Load(strName) as Texture2D;
                    if (texture == null)
                        return;

                    cardParts.SetCardDirect(texture, null, 0);
                }, ".bytes");

            }
        }

        GarbezaUIDebug.Instance.SetCurrentPage(GarbezaUIDebugItem.PageType.User);

        List<GarbezaUIDebug.ButtonData> buttonDataList = new List<GarbezaUIDebug.ButtonData>();
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Chara", name = "CardCharaTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Attr", name = "CardAttrTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Effect", name = "CardEffectTest" });
        buttonDataList.Add(new GarbezaUIDebug.ButtonData { label = "Test BG", name = "CardBGTest" });

        // メニュー作成
        GameObject panel = UIDebug.GetAnchor(GarbezaUIValues.Anchor.Top);
        GameObject debugMenu = UIDebug.CreateDebugMenu(panel, gameObject, "Icon", buttonDataList, 1);
        debugMenu.transform.localPosition = new Vector3(DispX, DispY, 0);
    }

    private void OnTapCardCharaTest()
    {
        GameObject go = GameObject.Find("cardroot");
        if (go != null)
        {
            MirabexBundleCardSprite icon = go.GetComponentInChildren<MirabexBundleCardSprite>();
            if (icon != null)
            {
                // Advances DebugCharaID and wraps it to 0 once it reaches GetCardBundleNum(), so
                // it runs 0 to count - 1.
                icon.DebugCharaID++;
                if (icon.DebugCharaID >= icon.GetCardBundleNum())
                {
                    icon.DebugCharaID = 0;
                }
                // The menu is shown again from the SetCard completion callback.
                icon.SetCard(icon.DebugCharaID, delegate
                {
                    GarbezaUIDebug.Instance.SetVisibleMenu(true);
                });

                // 自動遷移は解除。スキップ時に、デバッグメニューにも行くため、ここで遷移は辞める。
                GarbezaUIDebug.Instance.SetVisibleMenu(false);
            }
        }
    }

    private void OnTapCardAttrTest()
    {
        GameObject go = GameObject.Find("cardroot");
        if (go != null)
        {
            MirabexBundleCardSprite icon = go.GetComponentInChildren<MirabexBundleCardSprite>();
            if (icon != null)
            {
                // Steps the attribute bar through the AttributeId values and wraps from the last
                // one before Max to none.
                int attrID = icon.AttrID;
                AttributeId useAttr = (AttributeId)attrID;
                useAttr = (AttributeId)((int)useAttr + 1);
                if (useAttr == AttributeId.Max)
                {
                    useAttr = AttributeId.none;
                }

                icon.SetAttributeBar(useAttr);
            }
        }
    }

    private void OnTapCardEffectTest()
    {
        GameObject go = GameObject.Find("cardroot");
        if (go != null)
        {
            MirabexBundleCardSprite icon = go.GetComponentInChildren<MirabexBundleCardSprite>();
            if (icon != null)
            {
                // The attribute advances by one each tap; reaching Max restarts it at red and
                // raises rarity by one. Rarity starts no lower than 4, and once it passes 6 the
                // effect is removed and rarity returns to 4. Example: with the last attribute
                // before Max and rarity 6, the attribute becomes Max then red, rarity becomes 7,
                // and the effect is removed.
                AttributeId attr = (AttributeId)icon.EffectID;
                attr = (AttributeId)((int)attr + 1);
                int rarityNum = icon.RarityID;
                if (rarityNum < 4)
                {
                    rarityNum = 4;
                }

                if (attr == AttributeId.Max)
                {
                    attr = AttributeId.red;
                    rarityNum++;
                }

                // レアリティの上限を超えたらエフェクトを外す
                if (rarityNum > 6)
                {
                    icon.RemoveEffect();
                    rarityNum = 4;
                }
                else
                {
                    icon.AddEffect(attr, (RarityId)rarityNum);
                }

                // The lambda captures attr and rarityNum, so it shows the values left at the end
                // of this tap, including rarity 4 after a removal.
                GarbezaUIDebug.Instance.SetDebugLogFunc(GarbezaUIDebugItem.PageType.User, () =>
                {
                    return "Effect > " + attr + " : " + (RarityId)rarityNum;
                });
            }
        }
    }

    private void OnTapCardEffectScaleTest()
    {
        GameObject go = GameObject.Find("cardroot");
        if (go != null)
        {
            MirabexBundleCardSprite icon = go.GetComponentInChildren<MirabexBundleCardSprite>();
            if (icon != null)
            {
                icon.SetParticleScale(0.2f);
            }
        }
    }

    private void OnTapCardBGTest()
    {
        // Toggles the ClearCamera background between black and blue: any color with a blue part
        // above 0 becomes black, otherwise it becomes blue.
        GameObject go = GameObject.Find("ClearCamera");
        if (go != null)
        {
            Camera camera = go.camera;
            if (camera != null)
            {
                Color color = camera.backgroundColor;
                color = color.b > 0 ? Color.black : Color.blue;
                color.a = camera.backgroundColor.a;// アルファは元の値を保持する

                camera.backgroundColor = color;
            }
        }
    }

    private void OnTapResultGet1()
    {
        // Toggles the test object: creates it from the UI/PartsPrefabs/ResultGet prefab under the
        // GUI panel when absent, destroys it when present.
        GameObject go = GameObject.Find("ResultGet_test");
        if (go == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("GUI", false);
            GameObject prefab = Resources.Load("UI/PartsPrefabs/ResultGet") as GameObject;
            go = GarbezaUIUtility.AddChild(goRoot, prefab);
            go.name = "ResultGet_test";
        }
        else
        {
            GarbezaUIUtility.SafeDestroy(go);
        }
    }

    private void OnTapResultGet2()
    {
        // Same toggle as OnTapResultGet1, but after creation a card texture is loaded from a
        // bundle into the SsSprite of the object named ResultGet.
        GameObject goGet = GameObject.Find("ResultGet_test");
        if (goGet == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("GUI", false);
            GameObject prefab = Resources.Load("UI/PartsPrefabs/ResultGet") as GameObject;
            goGet = GarbezaUIUtility.AddChild(goRoot, prefab);
            goGet.name = "ResultGet_test";

            GameObject resGet = GameObject.Find("ResultGet");
            if (resGet == null)
                return;

            SsSprite ssGet = resGet.GetComponent<SsSprite>();
            if (ssGet == null)
                return;

            // The new object is hidden only after both lookups succeed; if ResultGet or its
            // SsSprite is missing, it stays visible without a texture. It is shown again by
            // OnLoaded.
            goGet.SetActive(false);
            GarbezaAssetBundleLoader loader = GarbezaAssetBundleLoader.GetBundleLoader();
            if (loader == null)
                return;


            string strName = "card_00031";

            // キャラクターが取得できた時
            Action<AssetBundleHandle> OnLoaded = (AssetBundleHandle handle) =>
            {
                // Shown again first, so the object becomes visible even when the texture checks
                // below fail.
                goGet.SetActive(true);

                Texture2D texture = null;
                if (handle == null)
                    return;

                AssetBundle assetBundle = handle.AssetBundle;
                if (assetBundle == null)
                    return;

                texture = assetBundle.Load(strName) as Texture2D;
                if (texture == null)
                    return;

                SpriteStudioAnimUtility.SetSSAnimTexture2D(ssGet, texture, "MirabexCardAtlasTexture");
            };

            loader.LoadBundleObject(strName, (AssetBundleHandle handle) =>
            {
                // A failed load of card_00031 is retried once with card_00000 through the same
                // OnLoaded, which also handles a null handle from that retry.
                if (handle == null)
                {
                    // ロードに失敗した場合は、代替えのリソース
                    loader.LoadBundleObject("card_00000", OnLoaded, ".bytes");
                    return;
                }

                OnLoaded(handle);
            }, ".bytes");
        }
        else
        {
            GarbezaUIUtility.SafeDestroy(goGet);
        }
    }

    private void OnTapIconChara()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        // Steps through the icon's character table and wraps to 0 at GetIconListNum(), so the
        // index runs 0 to count - 1.
        int charaTableID = icon.GetCharaTableID();
        charaTableID++;
        if (charaTableID >= icon.GetIconListNum())
        {
            charaTableID = 0;
        }

        icon.SetCharaFromTableID(charaTableID);
    }

    private void OnTapIconFrame()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        int frame = icon.FrameID;
        // フレームは6まで。7以上はダミー？
        frame++;
        // Example: frame 6 plus one is 7, which is above 6, so it wraps to 1.
        if (frame > 6)
        {
            frame = 1;
        }

        icon.SetFrame(frame);
    }

    private void OnTapIconAttr()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        int attr = icon.AttrID;
        // 属性は5まで
        attr++;
        // Example: attribute 5 plus one is 6, which wraps to 1, so values run 1 to 5.
        if (attr > 5)
        {
            attr = 1;
        }

        icon.SetAttr(attr);
    }

    private void OnTapIconBadge()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        bool badge = icon.Badge;
        icon.ShowBadge(!badge);
    }

    private void OnTapIconGray()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        bool gray = icon.Gray;
        icon.SetGray(!gray);
    }

    private void OnTapIconDummy()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        icon.SetDummy();
    }

    private void OnTapIconText()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        // Toggles a fixed text overlay: removes it when present, otherwise sets No.012.
        if (icon.IsIconString())
        {
            icon.RemoveIconString();
        }
        else
        {
            icon.SetIconString("No.012");
        }
    }

    private void OnTapIconNew()
    {
        GameObject go = GameObject.Find("icontest");
        if (go == null)
            return;

        MirabexBundleIconSprite icon = go.GetComponent<MirabexBundleIconSprite>();
        if (icon == null)
            return;

        // Shows whichever badge GetNextBadgeType names; any other value hides the new badge
        // instead.
        string type = icon.GetNextBadgeType();
        switch (type)
        {
            case "badge_new":
                icon.ShowNewBadge(true);
                break;
            case "badge_lock":
                icon.ShowLockBadge(true);
                break;
            case "badge_siyouchu":
                icon.ShowSiyouchuBadge(true);
                break;
            case "badge_taishou":
                icon.ShowTaishouBadge(true);
                break;
            default:
                icon.ShowNewBadge(false);
                break;
        }
    }

    private void OnTapTestMovie()
    {
        // Creates MovieTest and plays the test movie only when none exists; the finish callback
        // destroys it, so taps during playback do nothing.
        GameObject goMovie = GameObject.Find("MovieTest");
        if (goMovie == null)
        {
            goMovie = new GameObject("MovieTest");
            GarbezaMoviePlay play = goMovie.AddComponent<GarbezaMoviePlay>();
            // 再生する
            play.PlayCutsceneMovie("movie_test", delegate
            {
                GarbezaUIUtility.SafeDestroy(goMovie);
            }, false);
        }
    }

    private void OnTapTestMessage()
    {
        GameObject go = GameObject.Find("MsgWindowTest");
        if (go == null)
        {
            GameObject goRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);

            MirabexCommonMessageBox msgWnd = MirabexCommonMessageBox.CreateCommonMessageBox("MsgWindowTest", goRoot);

            if (msgWnd != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonState = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                // The button state type is a struct (it is declared without new and filled field
                // by field), so each Add stores a copy and reusing buttonStateData for the second
                // button leaves the first entry unchanged.
                MirabexCommonMessageBox.MirabexMessageButtonState buttonStateData;

                buttonStateData.buttonText = "lbl_btn_0005";
                buttonStateData.buttonTap = delegate(GameObject goButton, MirabexCommonMessageBox wnd)
                {
                };
                // リストに保存
                buttonState.Add(buttonStateData);

                buttonStateData.buttonText = "lbl_btn_0004";
                buttonStateData.buttonTap = delegate(GameObject goButton, MirabexCommonMessageBox wnd)
                {
                };
                // リストに保存
                buttonState.Add(buttonStateData);

                // メッセージ作成
                msgWnd.SetMessageBoxStateFromID("sys_msg_0001", "debug_msg_0000", buttonState.ToArray());

                // 中央にでるようにテスト
                msgWnd.TransformRoot.transform.localPosition = new Vector3(0, -150, 0);
            }
        }
        else
        {
            // On a later tap the existing box only has its buttons reset.
            MirabexCommonMessageBox cmnMsgBox = go.GetComponent<MirabexCommonMessageBox>();
            if (cmnMsgBox != null)
            {
                cmnMsgBox.ButtonReset();
            }
        }
    }

    private void OnTapGlobalMenu()
    {
        // Creates HomeGlobalMenu with a GlobalMenuFactory only when no object of that name exists.
        GameObject goMenu = GameObject.Find("HomeGlobalMenu");
        if (goMenu == null)
        {
            goMenu = new GameObject("HomeGlobalMenu");
            goMenu.AddComponent<GlobalMenuFactory>();
        }
    }


    /// <summary>
    /// Static, capped history of network log lines, shown on the Network page through GetLogText
    /// with the newest line first.
    /// </summary>
    public class DebugNetworkInfo
    {
        /// <summary>
        /// Created on the first AddLogText call; before that GetLogText returns only its header
        /// line.
        /// </summary>
        private static List<string> logTextList;

        /// <summary>
        /// ログ追加
        /// </summary>
        /// <param name="str"></param>
        public static void AddLogText(string str)
        {
            if (logTextList == null)
                logTextList = new List<string>();
            // Inserting at 0 keeps the newest line first. When a 41st line arrives the count
            // becomes 41 and the line at the end, the oldest, is removed.
            logTextList.Insert(0, str);
            // 表示履歴は最大４０件
            if (40 < logTextList.Count)
            {
                logTextList.RemoveAt(logTextList.Count - 1);
            }
        }

        /// <summary>
        /// ログテキストを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetLogText()
        {
            // Header line, then each stored line on its own line with a leading space, newest
            // first.
            string logText = "log action：code：time\n";
            if (logTextList != null)
            {
                foreach (string o in logTextList)
                {
                    logText += " " + o + "\n";
                }
            }
            return logText;
        }
    }
}
