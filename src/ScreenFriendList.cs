/*
 * Builds and runs the friend list screen: it reads the user's friend array, creates one list board
 * per friend plus a detail panel, stacks the boards vertically under a slide manager, and adds a
 * scrollbar when the boards overflow the visible range. Tapping a board hides the list, fills the
 * detail panel for that friend and records the friend's 1-based number both in selectedFriend and
 * in the name of goIconRoot, which the favourite, delete, icon and network callbacks later read
 * back. Favourite toggles and views of a friend still marked new are sent to the server, and the
 * board badge is refreshed in the reply callback. Deleting a friend blocks input, sends the
 * request and requests this same screen again when it completes. The back button, the global menu
 * and the post-delete reload all hand over DestroyUIPrefabInstance, which tears down the parts
 * roots and resets the dictionaries.
 */
using static Mirabex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// フレンド一覧画面
/// </summary>
public class ScreenFriendList : ScreenControllerBase
{
    // 画面名
    private const string SCREEN_NAME = "ScreenFriendList";

    // アイコンのサイズ
    public const int ICON_SIZE = 96;
    // 使用するPrefabの名前
    public enum PrefabName
    {
        /// <summary>
        /// Enum names double as lookup names: the list boards are found as MyFriendList_1 to
        /// MyFriendList_N and the detail panel under FriendInfo.
        /// </summary>
        MyFriendList, // フレンドリスト
        FriendInfo,   // フレンド情報
    };

    // 付属するPrefabの名前
    public enum AttachedPrefabName
    {
        /// <summary>
        /// These names are used as PartsRootDictionary keys, so they must match the entry names in
        /// the scene config's objLists that SetScreenAttachedPrefabsPartsRoot stores.
        /// </summary>
        HomeBg,
        HomeTitle,
    };

    // PartsRootDictionary
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    // 初期化情報
    private Dictionary<PrefabName, Dictionary<string, float> > PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float> >();

    // ゲーム中のスライド
    public MirabexUISlideManager SlideManager;
    // フレンドリスト開始位置
    private readonly float LIST_START_POSITION = 200;
    // フレンドリスト最大下方向位置
    private readonly float LIST_END_POSITION = -200 - GarbezaUIResolution.differenceScreenHeight;
    // フレンドリストオフセット
    private readonly float LIST_OFFSET = 140;

    // アンカー
    private GameObject anchorObj;

    // フレンドリスト
    private Friend[] friendList;
    // フレンド数
    private int friendListNum;
    // フレンド詳細画面フラグ
    private bool isInfoWindow;
    // フレンドアイコン
    private GameObject goIconRoot;
    // 選択したフレンド
    private int selectedFriend;
    // アイコンのタップ可能
    private bool enableIconTap = true;
    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns></returns>
    public override bool FuncInitialize()
    {
        // Prefabの作成
        enableIconTap = true;
        // Must run first: it loads friendList and friendListNum, which SetGlobalSlideMessage,
        // ShowFriend, SetSlideObject and the scrollbar block below all read.
        CreateUIPrefabInstance();
        // 作成したPrefabのPartsRoot群を取得してくる
        SetScreenAttachedPrefabsPartsRoot();
        // グローバルメニューをアニメーション後に破棄する
        SetGlobalMenuDelegate();
        // スライド下側にフレンド登録枠アイコンを設定
        SetGlobalSlideMessage();
        // 上部メニューをフレンド一覧表示に変更する
        SetTopMenuButtonText();
        // Wires the back button to TappedTopMenuBackButton; EnableUIInput calls this again to
        // restore the handler that DisableTopMenuBackButton removes.
        SetTopMenuBackButton();
        SetTopMenuSwitchButtonVisible();
        // フレンドを表示する
        ShowFriend();
        // フレンドお気に入りを切り替える
        SetFriendFavoriteStateChangeButton();
        // フレンド削除
        SetFriendDeleteButton();
        // Slide設定
        SetSlideObject();

        {
            // Enum plus string concatenation yields MyFriendList_1. The scrollbar is built only
            // when that board exists and there is at least one friend, and SetSlideObject must
            // already have created SlideManager because its scrollRate is assigned below.
            string firstListName = PrefabName.MyFriendList + "_1";
            if (PartsRootDictionary.ContainsKey(firstListName) && 0 < friendListNum)
            {
                // フレンドリストの背景画像のサイズを取得
                Vector3 postion = (Vector3)PartsRootDictionary[firstListName].GetUIParts("ListBoard").GetPartsSize();
                // フレンドリストの背景画像のサイズから上側の位置を算出
                float startPosY = LIST_START_POSITION + postion.y / 2;
                // フレンドリストの背景画像のサイズから動かせる長さから不動の長さを算出
                float calcSize = (LIST_OFFSET - postion.y) * (friendListNum - 1) + postion.y * (friendListNum - 1);
                // 最上部から最下部まで移動されたとして表示されているフレンドリストの割合を算出
                float residBarScale = ((LIST_START_POSITION - LIST_END_POSITION + postion.y / 2.0f) / calcSize);

                // The size formula reduces to LIST_OFFSET * (friendListNum - 1), the distance from
                // the top board to the bottom one. With differenceScreenHeight 0 and a board
                // height of 120, five friends give calcSize 560 and residBarScale (400 + 60) / 560
                // ≈ 0.82, so a bar is built; one friend gives calcSize 0, the float division
                // yields infinity and no bar is built. This matches the test in CheckCanSlide.
                if (residBarScale < 1.0f)
                {
                    // When no GUI panel is found the scrollbar is skipped and the list can still
                    // slide without it.
                    GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
                    if (panel != null)
                    {
                        // anchorObj is a child of the GUI panel anchored to the top edge once;
                        // DestroyUIPrefabInstance destroys this object.
                        anchorObj = GarbezaUIUtility.AddChild(panel);
                        UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
                        anchor.side = UIAnchor.Side.Top;
                        anchor.runOnlyOnce = true;

                        MirabexCommonScrollbar bar = MirabexCommonScrollbar.Create(anchorObj, -1, true);
                        Toolbox.UIManager.AddObject("GUI", bar.gameObject, true);
                        // The bar sits at x 280, and its y follows the top edge of the first board
                        // (startPosY) shifted down by 480.
                        bar.transform.localPosition = new Vector3(280, startPosY -480, 0);
                        // Track length is the visible range plus one board height, 400 +
                        // differenceScreenHeight + board height; the thumb is that length times
                        // residBarScale, so in the example above a 520 track gets a thumb of about
                        // 427.
                        bar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + postion.y), (int)((LIST_START_POSITION - LIST_END_POSITION + postion.y) * residBarScale));

                        // Called by the slide manager with the current list offset pos. The
                        // scrollable distance is calcSize minus the visible range, 560 - 400 = 160
                        // in the example, so pos 80 gives rate 0.5; results outside 0 to 1 are
                        // clamped.
                        SlideManager.scrollRate = (float pos) =>
                        {
                            // フレンドリストのスクロール時、現在のフレンドリストの長さから画面に映っている長さを減算して算出
                            float setScrollRate = calcSize - (float)(LIST_START_POSITION - LIST_END_POSITION);
                            // 現在のフレンドリスト上部位置をスクロールさせる長さで算出
                            float scrollRate = pos / setScrollRate;
                            // 0.0f以下にならないように補正
                            scrollRate = Mathf.Clamp(scrollRate, 0.0f, 1.0f);
                            // 算出したスクロールバーの割合を設定
                            bar.SetRate(scrollRate);
                        };
                        // The bar joins Toolbox.ScreenSlideManager, where ShowFriend and
                        // TappedFriendList also register their icons.
                        Toolbox.ScreenSlideManager.AddSlideObject(bar.gameObject);
                    }
                }
            }
        }

        // Initialization reports success in every case.
        return true;
    }

    /// <summary>
    /// Prefabの作成
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // 初期化情報を設定
        SetPrefabInitParams();
        // 使うPrefabの名前を取得
        var useConfigNames = PartsRootInitInfo.Keys.ToArray();
        // 個々のPrefabを作成
        foreach (PrefabName configName in useConfigNames)
        {
            // Each key of PartsRootInitInfo is used as a prefab name; the utility puts the created
            // parts roots into PartsRootDictionary, and later code looks them up by names such as
            // MyFriendList_N and FriendInfo.
            string prefabName = configName.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[configName], PartsRootDictionary);
        }
    }

    /// <summary>
    /// Prefabの破棄
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // 下部の固定メッセージを削除
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        // Clears the friend-count text set by SetGlobalSlideMessage, then stops sliding before the
        // parts are destroyed.
        if (gmf != null)
        {
            gmf.SetUnderText(String.Empty);
        }

        // スクリーン管理からPartsRootを削除する
        SlideManager.canSlide = false;

        // Each stored parts root, including any attached header or background ones, destroys its
        // UI objects.
        foreach (KeyValuePair<string, MirabexUIPartsRootManager> elem in PartsRootDictionary)
        {
            elem.Value.DestroyUIObject();
        }
        // Fresh dictionaries are needed because SetPrefabInitParams and
        // SetScreenAttachedPrefabsPartsRoot use Add, which throws on a key that is already present
        // if initialization runs again.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float> >();
        // anchorObj stays null when no scrollbar was built.
        if (anchorObj != null)
        {
            Destroy(anchorObj);
        }
    }

    /// <summary>
    /// 画面にアタッチされているPrefabのPartsRoot群を作成されたクローン群から設定する
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // Looks up the scene object by name; when it or its config is missing nothing is added,
        // and the HomeTitle setters below skip their work because they check ContainsKey first.
        GameObject screenObj = GameObject.Find("ScreenFriendList_screen");
        if (screenObj != null)
        {
            GarbezaSceneConfig config = screenObj.GetComponent<GarbezaSceneConfig>();
            if (config != null)
            {
                foreach (KeyValuePair<string, GameObject> elem in config.objLists)
                {
                    // Each config entry is searched recursively for a PartsRoot child; entries
                    // without one, or without the manager component, are skipped.
                    Transform root = GarbezaUIUtility.FindChildRecursively(elem.Value.transform, "PartsRoot");
                    if (root != null)
                    {
                        MirabexUIPartsRootManager script = root.GetComponent<MirabexUIPartsRootManager>();
                        if (script != null)
                        {
                            // The manager is started up and then stored under the config entry
                            // name, which the AttachedPrefabName lookups expect.
                            script.StartUpInit(true);
                            PartsRootDictionary.Add(elem.Key, script);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// グローバルメニューのアニメーション後破棄イベントを設定
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if (gmf != null)
        {
            // Passes DestroyUIPrefabInstance to the global menu as its button-tap callback, so
            // leaving through the menu also releases this screen's parts.
            gmf.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
        }
    }

    /// <summary>
    /// スライド下側にフレンド登録枠アイコンを設定
    /// </summary>
    public void SetGlobalSlideMessage()
    {
        // Shows count/maximum under the slide, such as 30/30; the first number gets one markup
        // prefix when friendNum >= maxFriendNum and another otherwise, and a null list counts as
        // 0.
        int friendNum = 0;
        if (friendList != null)
        {
            friendNum = friendList.Length;
        }
        int maxFriendNum = Mirabex.Data.UserStatus.MaxFriendNum;

        string msg = (friendNum >= maxFriendNum) ? "[990000]" : "[FFFFFF]";

        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if (gmf != null)
        {
            // The slide menu text is cleared so only the count line remains.
            gmf.SetSlideMenuText(string.Empty);
            gmf.SetUnderText(msg + friendNum + "[FFFFFF]/" + maxFriendNum);
        }
    }

    /// <summary>
    /// Slide設定
    /// </summary>
    public void SetSlideObject()
    {
        // A new MirabexUISlideManager is added on every call; FuncInitialize later sets its
        // scrollRate and DestroyUIPrefabInstance turns off its sliding.
        SlideManager = gameObject.AddComponent<MirabexUISlideManager>();

        // Boards are registered from MyFriendList_N down to MyFriendList_1; names missing from the
        // dictionary are skipped.
        for (int idx = friendListNum; 1 <= idx; idx--)
        {
            string friendObjName = PrefabName.MyFriendList + "_" + idx.ToString();
            if (PartsRootDictionary.ContainsKey(friendObjName))
            {
                SlideManager.SetSlideObject(PartsRootDictionary[friendObjName].gameObject);
            }
        }
        // Vertical sliding between LIST_START_POSITION 200 and LIST_END_POSITION -200 -
        // differenceScreenHeight; sliding is switched on only when CheckCanSlide finds the boards
        // overflow.
        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
        SlideManager.ListStartPosition = LIST_START_POSITION;
        SlideManager.ListEndPosition = LIST_END_POSITION;

        // フレンドリストがある場合、表示されるフレンド数の判定を行い、表示される数より多くあればスライド可能
        SlideManager.canSlide = CheckCanSlide();
    }

    /// <summary>
    /// プレハブに対する、初期化情報を設定する
    /// </summary>
    public void SetPrefabInitParams()
    {
        // フレンドリストを取得する
        friendList = Mirabex.Data.UserFriendList.FriendList;
        // A null friend list leaves friendListNum unchanged, 0 for a new instance, so no boards
        // are shown or registered.
        if (friendList != null)
        {
            // The count is also passed as the num init value of the MyFriendList prefab; the
            // FriendInfo prefab gets no values.
            friendListNum = friendList.Length;
        }

        // フレンド表示
        PartsRootInitInfo.Add(PrefabName.MyFriendList, new Dictionary<string, float>(){ { "num", friendListNum } });
        // フレンド情報
        PartsRootInitInfo.Add(PrefabName.FriendInfo, new Dictionary<string, float>());
    }

    /// <summary>
    /// スライド可能か判定する
    /// </summary>
    public bool CheckCanSlide()
    {
        // No friends means nothing to slide. Otherwise this is the same test as in FuncInitialize:
        // sliding is allowed only when residBarScale < 1, meaning the stack of boards is longer
        // than the visible range plus half a board; with one friend calcSize is 0, the ratio is
        // infinite and sliding stays off.
        if (friendListNum < 1)
        {
            return false;
        }
        string firstListName = PrefabName.MyFriendList + "_1";
        Vector3 postion = (Vector3)PartsRootDictionary[firstListName].GetUIParts("ListBoard").GetPartsSize();
        // フレンドリストの背景画像のサイズから動かせる長さから不動の長さを算出
        float calcSize = (LIST_OFFSET - postion.y) * (friendListNum - 1) + postion.y * (friendListNum - 1);
        // 最上部から最下部まで移動されたとして表示されているフレンドリストの割合を算出
        float residBarScale = ((LIST_START_POSITION - LIST_END_POSITION + postion.y / 2.0f) / calcSize);

        if (1.0f <= residBarScale)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 上部メニューのスリープモード切り替えボタン表示切り替え
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        // Hides both the system button and its background in the HomeTitle header; does nothing
        // when the header was not attached.
        string partsName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            PartsRootDictionary[partsName].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[partsName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /// <summary>
    /// 上部メニューをフレンド一覧表示に変更する
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string partsName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            // Sets the list title; TappedTopMenuBackButton calls this again on leaving the detail
            // view, which replaced it with screen_friendlist05.
            PartsRootDictionary[partsName].SetChildTextId("TitleText", "screen_friendlist_title01");
        }
    }

    /// <summary>
    /// 戻るボタンの設定
    /// </summary>
    public void SetTopMenuBackButton()
    {
        string partsName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("BackButton");
            if (button != null)
            {
                // Routes taps to TappedTopMenuBackButton and enables the button;
                // DisableTopMenuBackButton undoes both.
                button.OnTapDelegate = this.TappedTopMenuBackButton;
                button.Disable = false;
            }
        }
    }

    /// <summary>
    /// 戻るボタンタップイベント
    /// </summary>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // フレンドトップ画面への遷移イベントを発生させる
        if (isInfoWindow)
        {
            // While the detail panel is open the back button only returns to the list: the icon is
            // destroyed, the FriendInfo root hidden, every board MyFriendList_1 to N shown again
            // and the title restored, and the method returns without changing screen. From the
            // list view it moves to ScreenFriendTop with DestroyUIPrefabInstance as the teardown.
            string changePartsName = PrefabName.FriendInfo.ToString();
            if (PartsRootDictionary.ContainsKey(changePartsName))
            {
                isInfoWindow = false;

                // フレンドアイコン破棄
                if (goIconRoot != null)
                {
                    // Clearing goIconRoot also makes the favourite, delete and update callbacks
                    // skip their work, since they read the friend number from this object's name.
                    Destroy(goIconRoot);
                    goIconRoot = null;
                }

                // フレンド情報用PartsRootを閉じる
                PartsRootDictionary[changePartsName].SetActive(false);

                // フレンド画面用PartsRootを開く
                for (int idx = friendListNum; 1 <= idx; idx--)
                {
                    string partsName = PrefabName.MyFriendList + "_" + idx;
                    // フレンド一覧表示用PartsRoot表示
                    PartsRootDictionary[partsName].SetActive(true);
                }
                // ヘッダテキスト表示
                SetTopMenuButtonText();
            }
            return;
        }
        // フレンドトップ画面への遷移演出
        Toolbox.UIManager.SetNextScreen("ScreenFriendTop", this.DestroyUIPrefabInstance);
    }

    /// <summary>
    /// 画面の初期セットアップ
    /// </summary>
    public void ShowFriend()
    {
        // friendList[idx] fills board MyFriendList_(idx+1) at y = 200 - 140 * (n - 1 - idx), so
        // the last friend sits at the top: with three friends, idx 2, 1 and 0 land at 200, 60 and
        // -80.
        for (int idx = friendListNum - 1; 0 <= idx; idx--)
        {
            string partsName = PrefabName.MyFriendList + "_" + (idx + 1).ToString();
            if (PartsRootDictionary.ContainsKey(partsName))
            {
                // フレンドリスト表示位置移動
                PartsRootDictionary[partsName].transform.localPosition = new Vector2(0 , LIST_START_POSITION - LIST_OFFSET * (friendListNum - 1 - idx));

                // プレイヤー名
                PartsRootDictionary[partsName].SetChildText("playerNameText", friendList[idx].FriendPlayerStatus.UserName);
                // ランク
                PartsRootDictionary[partsName].SetChildText("playerLevelText", string.Format(Toolbox.SystemText.Get("screen_friendlist01"), friendList[idx].FriendPlayerStatus.Rank));
                // 最終ログイン時間
                PartsRootDictionary[partsName].SetChildText("loginTime2Text", friendList[idx].FriendPlayerStatus.GetLastLoginTimeStr());

                // キャラクターパラメータの取得
                Dictionary<CharaId, CharacterParam> characterParam = Static.CharacterParamList.List;

                // フレンド情報ボタンイベントの設定
                GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("ListBoard");
                // A tap opens the detail panel, a long press shows the character info, and release
                // re-enables a button that the long press disabled.
                if (button != null)
                {
                    button.OnTapDelegate = this.TappedFriendList;
                    button.pressedProc = this.PressingFriendList;
                    button.OnPressDelegate = this.PressedFriendList;
                }
                // ボードの表示状態切り替え
                ChangeBoardLabelState(idx);

                // リスト表示
                PartsRootDictionary[partsName].SetActive(true);

                // アイコンの表示
                CharacterParam characterInfo = characterParam[(CharaId)friendList[idx].FriendPlayerStatus.Character.CharaId];
                // The dictionary indexing on the previous line throws if the character id has no
                // entry; this check only skips an entry stored as null.
                if (characterInfo != null)
                {
                    GameObject iconObj = GarbezaUIUtility.AddChild(PartsRootDictionary[partsName].gameObject);
                    // Board icons are named friendIcon_ plus the 0-based index, unlike the detail
                    // icon, whose name carries the 1-based number that other handlers parse back.
                    iconObj.name = "friendIcon_" + idx;

                    // アイコン用のPartsを探して位置を合わせる
                    GarbezaUIParts parts = PartsRootDictionary[partsName].GetUIParts("charaIcon");
                    // The icon takes the charaIcon part's x and y and a z 10 less than the board
                    // root's.
                    Vector3 position = new Vector3(parts.transform.localPosition.x,
                                                    parts.transform.localPosition.y,
                                                    PartsRootDictionary[partsName].transform.localPosition.z - 10);
                    MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon",
                                                                                                 position,
                                                                                                 parts.transform.localScale,
                                                                                                 iconObj);
                    icon.SetIconFromCharacter(friendList[idx].FriendPlayerStatus.Character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 2);
                    Toolbox.ScreenSlideManager.AddSlideObject(iconObj);
                }
            }
        }
    }

    /// <summary>
    /// フレンドリストをタップした時に呼ばれるイベント
    /// </summary>
    private void TappedFriendList(GameObject obj)
    {
        // フレンド情報へ展開するイベント
        string partsName = PrefabName.FriendInfo.ToString();
        // Nothing happens unless the FriendInfo panel exists; all boards are hidden before the
        // panel is filled.
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            // フレンドリスト表示用PartsRootを閉じる
            for (int idx = friendListNum; 1 <= idx; idx--)
            {
                string friendPartsName = PrefabName.MyFriendList + "_" + idx;
                PartsRootDictionary[friendPartsName].SetActive(false);
            }

            // テキストセットアップ
            int prefabInstanceNum = MirabexUIUtility.ExtractObjectNameToInt(obj.transform.parent.parent.parent.parent.gameObject);
            // prefabInstanceNum is the 1-based friend number parsed from the name of the object
            // four levels above the tapped ListBoard button, so friendList[prefabInstanceNum - 1]
            // is the tapped friend. Each stat is shown as base + bonus, such as 1200+50, while
            // luck is a label followed by the sum of both.
            PartsRootDictionary[partsName].SetChildText("paramHp", friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.HitPoint + "+" + friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.HitPointBonusPoint);
            PartsRootDictionary[partsName].SetChildText("paramAtk", friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.AttackPoint + "+" + friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.AttackBonusPoint);
            PartsRootDictionary[partsName].SetChildText("paramSpeed", friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.SpeedPoint + "+" + friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.SpeedBonusPoint);
            PartsRootDictionary[partsName].SetChildText("Luck", Toolbox.SystemText.Get("screen_home_03") + (friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.LuckPoint + friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.LuckBonusPoint));
            // Skill name, description and turn count come from the static character table keyed by
            // the friend's character id.
            PartsRootDictionary[partsName].SetChildText("SsName", Static.CharacterParamList.List[(CharaId)friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.CharaId].SkillName);
            PartsRootDictionary[partsName].SetChildText("SsExplain", Static.CharacterParamList.List[(CharaId)friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.CharaId].SkillInfomation);
            PartsRootDictionary[partsName].SetChildText("SsTurn", string.Format(Toolbox.SystemText.Get("screen_friendlist02"),  Static.CharacterParamList.List[(CharaId)friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.CharaId].SkillTurn));
            // When the character has no ability, the text for screen_characterbox_22 is shown
            // instead of a name.
            PartsRootDictionary[partsName].SetChildText("AbilityName", Static.CharacterParamList.List[(CharaId)friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.CharaId].Ability != null ? Static.CharacterParamList.List[(CharaId)friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character.CharaId].Ability.AbilityName : Toolbox.SystemText.Get("screen_characterbox_22"));
            
            // The static labels are set by text id each time the panel opens.
            PartsRootDictionary[partsName].SetChildTextId("HP", "screen_friendlist_hp");
            PartsRootDictionary[partsName].SetChildTextId("ATK", "screen_friendlist_atk");
            PartsRootDictionary[partsName].SetChildTextId("SPEED", "screen_friendlist_spd");
            PartsRootDictionary[partsName].SetChildTextId("UILabelErase", "screen_friendlist06");
            PartsRootDictionary[partsName].SetChildTextId("SsTitle", "screen_friendlist07");

            // フレンド情報に変更して以下が実行されるのであれば、サーバに最後に見たステータスを送信する
            if (friendList[prefabInstanceNum - 1].IsNew)
            {
                // IsNew is cleared locally before the request is sent, so the board's new badge is
                // gone when UpdateFriendCallBack calls ChangeBoardLabelState. The request is sent
                // only while the friend is still marked new.
                friendList[prefabInstanceNum - 1].IsNew = false;

                Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateFriendInfo, true);
                Toolbox.NetworkManager.SetParam_UpdateFriendInfo(friendList[prefabInstanceNum - 1]);
                // The coroutine runs on NetworkManager; UpdateFriendCallBack later finds the
                // friend through goIconRoot's name.
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(UpdateFriendCallBack));
            }
            // フレンド情報用PartsRoot表示
            PartsRootDictionary[partsName].SetActive(true);

            // アイコン表示
            goIconRoot = GarbezaUIUtility.AddChild(PartsRootDictionary[partsName].gameObject);
            // The name friendIcon plus the 1-based number is the shared key: UpdateFriendCallBack,
            // the favourite toggle and the delete handler parse it back with
            // ExtractObjectNameToInt.
            goIconRoot.name = "friendIcon" + prefabInstanceNum;

            // アイコン用のPartsを探して位置を合わせる
            GarbezaUIParts parts = PartsRootDictionary[partsName].GetUIParts("charaIcon");
            // charaIcon is nested inside the panel, so its parent's y is added to place the icon
            // in the root's space, again with a z 10 less than the root's.
            Vector3 position = new Vector3(parts.transform.localPosition.x,
                                            parts.transform.localPosition.y + parts.transform.parent.localPosition.y,
                                            PartsRootDictionary[partsName].transform.localPosition.z - 10);
            MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon",
                                                                                         position,
                                                                                         parts.transform.localScale,
                                                                                         goIconRoot);
            icon.SetIconFromCharacter(friendList[prefabInstanceNum - 1].FriendPlayerStatus.Character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 10);
            Toolbox.ScreenSlideManager.AddSlideObject(goIconRoot);

            // CommonButtonを作成
            GarbezaUICommonButton button = icon.gameObject.AddComponent<GarbezaUICommonButton>();
            button.TapAnimation = false;
            BoxCollider collider = icon.gameObject.AddComponent<BoxCollider>();
            collider.size = new Vector3(ICON_SIZE, ICON_SIZE, 0);

            // アイコンのタップイベント設定
            button.OnTapDelegate = this.TappedIcon;
            button.pressedProc = this.PressingIcon;
            button.OnPressDelegate = this.PressedFriendList;

            // 選択したフレンドを保持
            selectedFriend = prefabInstanceNum;

            // フレンド登録ボタンのテキスト差し替え
            string registrationText = Toolbox.SystemText.Get("screen_friendlist03");
            // selectedFriend, set just above as 1-based with 0 meaning none, is what TappedIcon
            // and PressingIcon read. The submit button shows screen_friendlist04 for a favourite
            // and screen_friendlist03 otherwise.
            if (friendList[prefabInstanceNum - 1].IsFavorite)
            {
                registrationText = Toolbox.SystemText.Get("screen_friendlist04");
            }
            PartsRootDictionary[partsName].SetChildText("UILabelSubmit", registrationText);

            // 上部テキストを変更する
            string attached = AttachedPrefabName.HomeTitle.ToString();
            if (PartsRootDictionary.ContainsKey(attached))
            {
                // The header switches to the detail title, and isInfoWindow then makes the back
                // button return to the list instead of leaving the screen.
                PartsRootDictionary[attached].SetChildTextId("TitleText", "screen_friendlist05");
            }

            // フレンド情報画面フラグをTrueに
            isInfoWindow = true;
        }
    }

    /// <summary>
    /// フレンド情報更新（最終ステータス更新を行ったうえで同期をとるための通信）後、フレンドリストボードの最新情報表示を行う
    /// </summary>
    private void UpdateFriendCallBack(NetworkTaskBase.EndCode code)
    {
        // Runs after an UpdateFriendInfo request, whatever its end code. If the detail view was
        // closed meanwhile, goIconRoot is null and the board is left as is; otherwise the 1-based
        // number from the icon name becomes the 0-based index that ChangeBoardLabelState expects.
        if (goIconRoot!= null)
        {
            int iconFriendListNum = MirabexUIUtility.ExtractObjectNameToInt(goIconRoot);
            // ボードの表示状態切り替え
            ChangeBoardLabelState(iconFriendListNum - 1);
        }
    }

    /// <summary>
    /// フレンドリストボードの状態を切り替える
    /// </summary>
    /// <param name="friendListKeyNum">表示を行うフレンドリストのインデックス番号</param>
    private void ChangeBoardLabelState(int friendListKeyNum)
    {
        // friendListKeyNum is 0-based and maps to board MyFriendList_(index+1); boards not in the
        // dictionary are ignored. Three states: a favourite shows okiniiri and hides the new
        // badge; a non-favourite that is new shows the badge with the list_new sprite and hides
        // okiniiri; anything else hides both. Favourite therefore takes priority over new.
        string objPartsName = PrefabName.MyFriendList + "_" + (friendListKeyNum + 1).ToString();
        if (PartsRootDictionary.ContainsKey(objPartsName))
        {
            // フレンドがお気に入りならばお気に入りを表示して、細かいものは表示しない
            if (friendList[friendListKeyNum].IsFavorite)
            {
                PartsRootDictionary[objPartsName].SetActiveSpecifiedObject("ListBoardNew", false);
                PartsRootDictionary[objPartsName].SetActiveSpecifiedObject("okiniiri", true);
            }
            // フレンドがお気に入りではなくNewならばNewを表示する
            else if (!friendList[friendListKeyNum].IsFavorite && friendList[friendListKeyNum].IsNew)
            {
                // お気に入りではないがNewではある
                string newImgPath = "list_new";
                // お気に入りではないのでお気に入り表示を消して
                PartsRootDictionary[objPartsName].GetUIParts("ListBoardNew").Sprite.spriteName = newImgPath;
                PartsRootDictionary[objPartsName].SetActiveSpecifiedObject("ListBoardNew", true);
                PartsRootDictionary[objPartsName].SetActiveSpecifiedObject("okiniiri", false);
            }
            else
            {
                PartsRootDictionary[objPartsName].SetActiveSpecifiedObject("ListBoardNew", false);
                PartsRootDictionary[objPartsName].SetActiveSpecifiedObject("okiniiri", false);
            }
        }
    }

    /// <summary>
    /// フレンドお気に入りを切り替える
    /// </summary>
    public void SetFriendFavoriteStateChangeButton()
    {
        string partsName = PrefabName.FriendInfo.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            // The submit button on the FriendInfo panel toggles the favourite state of the friend
            // shown there.
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("friendSubmitButton");
            if (button != null)
            {
                button.OnTapDelegate = this.TappedFriendFavoriteStateChangeButton;
            }
        }
    }
    
    /// <summary>
    /// フレンドお気に入りの切り替えボタンが押された際
    /// </summary>
    public void TappedFriendFavoriteStateChangeButton(GameObject obj)
    {
        // Acts only while the detail view is open, finding the friend through goIconRoot's name.
        // The flag is flipped locally first, the button text updated to match, and the new state
        // sent; the board badge is refreshed in UpdateFriendCallBack.
        if (goIconRoot != null)
        {
            // 選択中のフレンド番号を取得
            int iconFriendListNum = MirabexUIUtility.ExtractObjectNameToInt(goIconRoot);
            // お気に入りを切り替える
            friendList[iconFriendListNum - 1].IsFavorite = !(friendList[iconFriendListNum - 1].IsFavorite);

            // 変更後のボタン表示の切り替え
            string partsName = PrefabName.FriendInfo.ToString();
            if (PartsRootDictionary.ContainsKey(partsName))
            {
                // フレンド登録ボタンのテキスト差し替え
                string registrationText = Toolbox.SystemText.Get("screen_friendlist03");
                if (friendList[iconFriendListNum - 1].IsFavorite)
                {
                    registrationText = Toolbox.SystemText.Get("screen_friendlist04");
                }
                PartsRootDictionary[partsName].SetChildText("UILabelSubmit", registrationText);
            }

            // ステータス同期及び、ボードの表示切り替え
            Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateFriendInfo, true);
            Toolbox.NetworkManager.SetParam_UpdateFriendInfo(friendList[iconFriendListNum - 1]);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(UpdateFriendCallBack));
        }
    }

    /// <summary>
    /// フレンド削除
    /// </summary>
    public void SetFriendDeleteButton()
    {
        string partsName = PrefabName.FriendInfo.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            // The erase button on the FriendInfo panel removes the friend shown there.
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("friendEraseButton");
            if (button != null)
            {
                button.OnTapDelegate = this.TappedFriendDeleteButton;
            }
        }
    }

    /// <summary>
    /// フレンド削除ボタンが押された際
    /// </summary>
    public void TappedFriendDeleteButton(GameObject obj)
    {
        // Input is blocked before the cancel request, so the back button, icon taps and global
        // menu buttons stay inactive until FriendDeleteFinishCallBack; the request carries the
        // friend's user ID.
        if (goIconRoot != null)
        {
            DisableUIInput();
            // フレンド削除
            int iconFriendListNum = MirabexUIUtility.ExtractObjectNameToInt(goIconRoot);

            //キャンセルフレンド送信
            Toolbox.NetworkManager.Setup(NetworkManager.Type.CancelFriend, true);
            Toolbox.NetworkManager.SetParam_CancelFriend(friendList[iconFriendListNum - 1].FriendPlayerStatus.UserID);
            StartCoroutine(Toolbox.NetworkManager.Connect(FriendDeleteFinishCallBack));
        }
    }

    /// <summary>
    /// フレンド削除が終了した時
    /// </summary>
    public void FriendDeleteFinishCallBack(NetworkTaskBase.EndCode code)
    {
        // Runs for any end code: input is unblocked and this same screen is requested again, with
        // DestroyUIPrefabInstance as the teardown.
        EnableUIInput();
        // フレンドリスト画面の再リロード
        Toolbox.UIManager.SetNextScreen(SCREEN_NAME, this.DestroyUIPrefabInstance);
    }

    /// <summary>
    /// フレンドリストのボタンを長押しした時に呼ばれるイベント
    /// </summary>
    public void PressingFriendList(GameObject obj)
    {
        // Long press on a board: ignored while a finger is sliding the list or the button is
        // already disabled. The board number comes from the name of the button's parent parts
        // root; the button is disabled so the info opens once per press, then force-released, and
        // PressedFriendList enables it again.
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if ((button != null) && !SlideManager.isFingerMoving)
        {
            if (!button.Disable)
            {
                MirabexUIPartsRootManager script = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
                if (script != null)
                {
                    // フレンド情報を取得
                    int num = MirabexUIUtility.ExtractNameToInt(script.GetName());
                    Character character = friendList[num - 1].FriendPlayerStatus.Character;

                    button.Disable = true;
                    ShowCharacterInfo(character);
                    button.ForceButtonRelease();
                }
            }
        }
    }

    /// <summary>
    /// フレンドリストのボタンをタップした時に呼ばれるイベント
    /// </summary>
    public void PressedFriendList(GameObject obj)
    {
        // While input is blocked for a delete, a disabled button stays disabled; otherwise a
        // button disabled by a long press is enabled again.
        if (!enableIconTap)
        {
            return;
        }
        
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if (button != null && button.Disable)
        {
            button.Disable = false;
        }
    }

    /// <summary>
    /// スクロールを再び有効にする
    /// </summary>
    public void SetSlideEnableForDelegate()
    {
        // 描画状態を元に戻す
        GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
        // Finish callback of the character info view: every direct child of the GUI panel is set
        // active, whatever its state before ShowCharacterInfo, and sliding resumes with inertia
        // reset to zero.
        foreach (Transform t in panel.transform)
        {
            t.gameObject.SetActive(true);
        }

        SlideManager.Inertia = 0.0f;
        SlideManager.canSlide = true;
    }

    /// <summary>
    /// アイコンタップ時に呼ばれるコールバック。
    /// キャラクター情報を表示する
    /// </summary>
    private void TappedIcon(GameObject obj)
    {
        // Both icon handlers do nothing while input is blocked or before any friend was selected
        // (selectedFriend 0).
        if (!enableIconTap)
        {
            return;
        }

        if (selectedFriend == 0)
        {
            return;
        }

        Character character = friendList[selectedFriend - 1].FriendPlayerStatus.Character;
        ShowCharacterInfo(character);
    }

    /// <summary>
    /// アイコン長押し時に呼ばれるコールバック。
    /// キャラクター情報を表示する
    /// </summary>
    private void PressingIcon(GameObject obj)
    {
        if (!enableIconTap)
        {
            return;
        }

        if (selectedFriend == 0)
        {
            return;
        }

        // Same disable, show and force-release sequence as PressingFriendList, so one long press
        // opens the info once.
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if (button != null && !button.Disable)
        {
            Character character = friendList[selectedFriend - 1].FriendPlayerStatus.Character;

            button.Disable = true;
            ShowCharacterInfo(character);
            button.ForceButtonRelease();
        }
    }
    
    private void ShowCharacterInfo(Character selectedCharacter)
    {
        // Does nothing when no character info factory exists. Otherwise sliding stops and every
        // direct child of the GUI panel is hidden while the info is shown;
        // SetSlideEnableForDelegate is registered to undo both when the factory finishes.
        CharacterInfomationFactory factory = CharacterInfomationFactory.instance;
        if (factory != null)
        {
            SlideManager.canSlide = false;

            // 描画状態だけ一時的にオフにしておく
            GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
            foreach (Transform t in panel.transform)
            {
                t.gameObject.SetActive(false);
            }
            factory.FinishDelegate = this.SetSlideEnableForDelegate;
            factory.ShowCharacterInfomation(selectedCharacter, false, true);
        }
    }

    /// <summary>
    /// UIInputのブロックを行います
    /// </summary>
    public void DisableUIInput()
    {
        // Blocks icon taps, removes the back button's handler and disables the global menu
        // buttons; EnableUIInput reverses each step, restoring the back handler through
        // SetTopMenuBackButton.
        enableIconTap = false;

        // 上部メニューの戻るボタンを押せないようにする
        DisableTopMenuBackButton();

        // 下部グローバルメニュータブへの遷移不可
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if (gmf != null)
        {
            gmf.SetButtonActive(false);
        }
    }

    /// <summary>
    /// UIInputのブロックを解除します
    /// </summary>
    public void EnableUIInput()
    {
        enableIconTap = true;
        SetTopMenuBackButton();

        // 下部グローバルメニュータブへの遷移可能
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if (gmf != null)
        {
            gmf.SetButtonActive(true);
        }
    }

    /// <summary>
    /// 上部メニューの戻るボタンを押せないようにする
    /// </summary>
    public void DisableTopMenuBackButton()
    {
        string partsName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("BackButton");
            if (button != null)
            {
                // Removing the delegate as well as disabling the button means a tap cannot reach
                // TappedTopMenuBackButton until SetTopMenuBackButton runs again.
                button.OnTapDelegate = null;
                button.Disable = true;
            }
        }
    }
}
