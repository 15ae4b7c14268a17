/*
 * Builds and runs the screen that lists incoming friend requests. It reads the request array from
 * Mirabex.Data.UserFriendList.ReciveList, creates one list row per request plus a detail panel and
 * a tap blocker, and lays the rows out in a vertical slide list, adding a scrollbar when they
 * overrun the view. FuncInitialize must run first, because it fills PartsRootDictionary and
 * creates the SlideManager that nearly every other method reads. Tapping a row hides the list and
 * fills the detail panel. The panel's accept and refuse buttons, and the top-menu button that
 * refuses every request, send a network request and on success reload this same screen. While a
 * request or popup is pending, DisableUIInput and the canDecide flag block taps, sliding and the
 * back button, and EnableUIInput restores them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;
using System;

/// <summary>
/// フレンド申請一覧画面管理クラス
/// </summary>
public class ScreenFriendAcceptance : ScreenControllerBase
{
	// 画面の名前
	private const string SCREEN_NAME = "ScreenFriendAcceptance";

	/// <summary>
	/// Replaced by a new component in SetSlideObject, so it is only usable once FuncInitialize has
	/// reached that call; EnableUIInput, DisableUIInput and several handlers dereference it.
	/// </summary>
	public MirabexUISlideManager SlideManager;
	/// <summary>
	/// Anchor under the GUI panel that parents the scrollbar; set only when FuncInitialize creates
	/// a scrollbar, and destroyed in DestroyUIPrefabInstance.
	/// </summary>
	private GameObject anchorObj;
	
	// ユーザーのフレンド情報リスト
	private Friend[] friendList;
    // 各フレンドプレイヤーのリスト要素パーツ作成用
    private int friendListNum;
	/// <summary>
	/// True while the detail panel for one request replaces the list; the back button uses it to
	/// choose between leaving the screen and returning to the list.
	/// </summary>
	private bool isInfoWindow = false;

    // 作成したパーツが格納されているパーツルートの参照
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    // プレハブの名前を列挙
    public enum PrefabName
    {
        /// <summary>
        /// Member names are passed as prefab keys, and rows are looked up as MyFriendList_1 up to
        /// MyFriendList_ plus the count, where suffix 1 holds friendList[0].
        /// </summary>
        MyFriendList,
        FriendInfo,
        /// <summary>
        /// Input-blocking overlay toggled by EnableTapBlocker, created with a depth parameter of 1.
        /// </summary>
        TapBlocker,
    }

    /// <summary>
    /// Keys of the parts roots registered from the scene config in
    /// SetScreenAttachedPrefabsPartsRoot; HomeTitle carries the title text, the back button and the
    /// top-menu switch button.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg, // 画面自身に添付されたプレハブ名
        HomeTitle, // 画面自身に添付されたプレハブ名
    }

	/// <summary>
    ///　プレハブの初期化情報作成
    /// </summary>
    Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    // スライド最初の場所
    private float LIST_START_POSITION = 200;
    // スライド移動終わり
    private float LIST_END_POSITION = -200 - GarbezaUIResolution.differenceScreenHeight;
    // リスト間隔
    private readonly float LIST_OFFSET = 140f;
    // アイコンのサイズ
    public const int ICON_SIZE = 96;

    /// <summary>
    /// プレハブの初期化情報設定
    /// </summary>
    public void SetPrefabInitParams()
    {
        // ユーザーのフレンド情報リスト
		friendList = Mirabex.Data.UserFriendList.ReciveList;
		// With a null ReciveList, friendListNum is left unchanged, which is 0 on a new instance,
		// so the MyFriendList entry asks for zero rows.
		if ( friendList != null )
		{
			// 各フレンドプレイヤーのリスト要素パーツ作成用
			friendListNum = friendList.Length;
		}
        // フレンド一覧設定
        PartsRootInitInfo.Add(PrefabName.MyFriendList, new Dictionary<string, float>() { { "num", (float)friendListNum } });
        // 選択したアイコンの詳細情報設定
        PartsRootInitInfo.Add(PrefabName.FriendInfo, new Dictionary<string, float>());
        // フレンド受付画面用タップブロッカー設定
        PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>() { { "depth", 1 } });
    }

    /// <summary>
    /// 起動時の初期化処理
    /// </summary>
    public override bool FuncInitialize()
    {
        // UIプレハブの取得、インスタンス作成
        CreateUIPrefabInstance();
        // ScreenにAttachされたUIプレハブを登録
        SetScreenAttachedPrefabsPartsRoot();

        // 共通メニュー画面のDelegate設定
        SetGlobalMenuDelegate();

        // 上部メニュービューの画面名表示
        SetTopMenuButtonText();
        // 上部メニュービューの戻るボタン
        SetTopMenuBackButton();
        // 上部メニュービュー切り替えボタン
        SetTopMenuSwitchButton();
        // 上部メニュービュー切り替えボタンテキスト
        SetTopMenuSwitchButtonText();

        // ShowFriend needs friendList, friendListNum and the row roots made by
        // CreateUIPrefabInstance above.
        ShowFriend();

        // 受諾ボタン
        SetFriendAcceptButton();
        // 拒否ボタン
        SetFriendRefuseButton();
        // スライド管理
        SetSlideObject();

        // The scrollbar is sized from the first row's ListBoard part, so it needs at least one
        // request and the MyFriendList_1 root; SetSlideObject must already have run because the
        // scrollRate delegate is set on the SlideManager it creates.
        string name = PrefabName.MyFriendList.ToString() + "_1";
        if (PartsRootDictionary.ContainsKey(name) && friendListNum > 0)
        {
            Vector3 listSize = (Vector3)PartsRootDictionary[name].GetUIParts("ListBoard").GetPartsSize();

            // With the start at 200 and a 120-high board, listCenter is 260 and the bar's y
            // becomes 260 - 480 = -220.
            float listCenter = LIST_START_POSITION + (listSize.y / 2);
            // margin plus the board height always equals LIST_OFFSET, so calcSize reduces to
            // LIST_OFFSET * (count - 1), the distance from the first row to the last.
            float margin = LIST_OFFSET - listSize.y;
            float calcSize = (margin * (friendListNum - 1)) + (listSize.y * (friendListNum - 1));
            // Visible span over list length: with 5 rows, a 120-high board and an end of -200 (no
            // screen height difference), 460 / 560 ≈ 0.82, so a scrollbar is made; with 4 rows it
            // is 460 / 420 ≈ 1.10 and none is.
            float scrollPer = (LIST_START_POSITION - LIST_END_POSITION + (listSize.y / 2)) / calcSize;

            if (scrollPer < 1)
            {
                // If the GUI panel is not returned, no scrollbar is made, even though
                // SetSlideObject may already have enabled sliding.
                GameObject guiObj = Toolbox.UIManager.GetPanel("GUI", false);
                if (guiObj != null)
                {
                    anchorObj = GarbezaUIUtility.AddChild(guiObj, null);
                    UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
                    // NGUI's UIAnchor pins the bar's parent to the top side, and runOnlyOnce
                    // limits that positioning to a single pass.
                    anchor.side = UIAnchor.Side.Top;
                    anchor.runOnlyOnce = true;

                    MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj);
                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
                    scrollBar.transform.localPosition = new Vector3(280, listCenter - 480, 0);
                    // Track length is the visible span plus one board height, and the thumb is
                    // that times scrollPer: 520 and (int)(520 * 0.8214) = 427 in the example
                    // above.
                    scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + listSize.y), (int)((LIST_START_POSITION - LIST_END_POSITION + listSize.y) * scrollPer));

                    // スクロールバーの設定.
                    SlideManager.scrollRate = delegate (float pos)
                    {
                        // 足りない分を補うためのもの
                        float offset = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
                        // offset is how far the list can slide beyond the visible span, 560 - 400
                        // = 160 in the example, so a slide position of 80 gives rate 0.5; Clamp
                        // keeps overscroll from pushing the thumb past either end.
                        float rate = pos / offset;
                        rate = Mathf.Clamp(rate, 0, 1);
                        scrollBar.SetRate(rate);
                    };

                    // Registered with the screen-wide slide manager in the same way as the row
                    // icons in ShowFriend.
                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }

        return true;
    }

	/// <summary>
    /// プレハブの取得、インスタンス作成
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // プレハブの初期化情報設定
        SetPrefabInitParams();

        // 設定したプレハブの数分ループ
        foreach (var prefabName in PartsRootInitInfo.Keys.ToArray())
        {
            // Each enum name serves as the prefab key, and PartsRootDictionary is passed in so the
            // created roots can be found later under names such as MyFriendList_1.
            string key = prefabName.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(key, PartsRootInitInfo[prefabName], PartsRootDictionary);
        }
    }

    /// <summary>
    /// プレハブのインスタンス削除
    /// 
    /// 主に UIの作成と削除、遷移を担うmanagerから命令が飛ぶ
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // Sliding is switched off before the rows it moves are destroyed.
        SlideManager.canSlide = false;

        // The refuse-all confirmation is found by the object name TappedTopMenuSwitchButton gives
        // it, since no field keeps a reference to it.
        GameObject allRefObj = GameObject.Find("AllRefuseWindow");
        if( allRefObj != null )
        {
            Destroy( allRefObj );
        }
		
        // 配置したUI削除
        foreach (var uiPrefabData in PartsRootDictionary)
        {
            uiPrefabData.Value.DestroyUIObject();
        }

        // Both dictionaries are replaced so the next initialization can Add the same keys again;
        // Dictionary.Add throws on a key that is already present.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

		if ( anchorObj != null )
		{
			Destroy( anchorObj );
		}

		// Resetting isAccept returns the back button and FriendAcceptanceFinishCallBack to their
		// refuse-side behaviour.
		isAccept = false;
	}

    /// <summary>
    /// ScreenにAttachされたUIプレハブを登録
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // ヒエラルキー内のScreen名で指定した子GameObjectを探す
        GameObject obj = GameObject.Find(SCREEN_NAME + "_screen");
        // If the ScreenFriendAcceptance_screen object or its GarbezaSceneConfig is missing, no
        // HomeTitle root is registered, and the top-menu setters do nothing because they check
        // ContainsKey first.
        if (obj != null)
        {
            // ヒエラルキー内のScreen名で指定にAttachされたコンフィグを探し添付されたプレハブを登録する
            GarbezaSceneConfig sceneConfig = obj.GetComponent<GarbezaSceneConfig>();
            if (sceneConfig != null)
            {
                // PartsRootをアサインする
                foreach (KeyValuePair<string, GameObject> item in sceneConfig.objLists)
                {
                    // Each configured object needs a descendant named PartsRoot carrying a
                    // MirabexUIPartsRootManager; objects without one are skipped.
                    Transform partsRootTransform = GarbezaUIUtility.FindChildRecursively(item.Value.transform, "PartsRoot");
                    if (partsRootTransform != null)
                    {
                        MirabexUIPartsRootManager partsRootManager = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
                        // The config key must differ from the prefab keys already stored, because
                        // Dictionary.Add throws on a duplicate.
                        if (partsRootManager != null)
                        {
                            // ユーザデータ作成前に動かす動きはあらかじめ作られているアニメーションがあれば再生
                            partsRootManager.StartUpInit(true);

                            // ディクショナリにぶち込む
                            PartsRootDictionary.Add(item.Key, partsRootManager);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 共通メニュー画面のDelegate設定
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory globalMenuFactoryInstance = GlobalMenuFactory.instance;
        // A tap on any global menu button then tears down this screen's UI through
        // DestroyUIPrefabInstance; without a factory instance nothing is registered.
        if (globalMenuFactoryInstance != null)
        {
            // プレハブのインスタンス削除を共通メニュー画面のボタンタップ後に設定
            globalMenuFactoryInstance.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    /// <summary>
    /// スライドマネージャー初期化
    /// </summary>
    public void SetSlideObject()
    {
        // A new MirabexUISlideManager is added on each call, overwriting whatever the public field
        // held.
        SlideManager = base.gameObject.AddComponent<MirabexUISlideManager>();

        // リスト作成後の下から順にシーンルートのリストにスライド可能オブジェクトとして登録.
        for (int i = friendListNum; i >= 1; i--)
        {
            // Rows are registered from the highest suffix down to 1; missing keys are skipped.
            string name = PrefabName.MyFriendList.ToString() + "_" + i.ToString();
            if (PartsRootDictionary.ContainsKey(name))
            {
                SlideManager.SetSlideObject(PartsRootDictionary[name].gameObject);
            }
        }

        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
        SlideManager.ListStartPosition = LIST_START_POSITION;
        SlideManager.ListEndPosition = LIST_END_POSITION;
        // Sliding is on only when the rows overrun the visible span, the same test FuncInitialize
        // uses for the scrollbar.
        SlideManager.canSlide = CheckCanSlide();
    }

    /// <summary>
    /// Returns true only when there is at least one row and scrollPer &lt; 1; for example, 4 rows
    /// of a 120-high board give about 1.10 and no sliding. It indexes MyFriendList_1 directly, so
    /// with a positive count that root must exist or the indexer throws KeyNotFoundException.
    /// </summary>
    public bool CheckCanSlide()
    {
        if (friendListNum < 1)
        {
            return false;
        }

        string name = PrefabName.MyFriendList.ToString() + "_1";
        Vector2 listSize = PartsRootDictionary[name].GetUIParts("ListBoard").GetPartsSize();

        float margin = LIST_OFFSET - listSize.y;
        float calcSize = (margin * (friendListNum - 1)) + (listSize.y * (friendListNum - 1));
        // With one row calcSize is 0, and the float division yields positive infinity, which is >=
        // 1 and returns false.
        float scrollPer = (LIST_START_POSITION - LIST_END_POSITION + (listSize.y / 2)) / calcSize;

        if (scrollPer >= 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 上部メニュービュー切り替えボタン
    /// </summary>
    public void SetTopMenuSwitchButton()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // The refuse-all button and its background are shown only when there is at least one
            // request; a null ReciveList counts as zero.
            int receiveListNum = Mirabex.Data.UserFriendList.ReciveList == null ? 0 : Mirabex.Data.UserFriendList.ReciveList.Length;
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButton", ( receiveListNum > 0 ));
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButtonBg", ( receiveListNum > 0 ));

            GarbezaUIParts buttonObject = PartsRootDictionary[name].GetUIParts("SystemButton");
            if (buttonObject != null)
            {
                // The button gets the button_02 sprite and loses its Animation component;
                // resetting localScale to 1 afterwards discards any scale an animation had
                // applied.
                buttonObject.Sprite.spriteName = "button_02";

                Animation anim = buttonObject.GetComponent<Animation>();
                if ( anim != null )
                {
                    Destroy( anim );
                }

				buttonObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
            }

            GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("SystemButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedTopMenuSwitchButton;
            }
        }
    }

    /// <summary>
    /// Opens the confirmation for refusing every request, only while canDecide is true; if a window
    /// named AllRefuseWindow already exists, its buttons are reset instead of a second window being
    /// opened.
    /// </summary>
    public void TappedTopMenuSwitchButton(GameObject obj)
    {
		if ( canDecide )
		{
			GameObject allRefObj = GameObject.Find("AllRefuseWindow");
	        if ( allRefObj == null )
	        {
	            GameObject frontGUIPanelObject = Toolbox.UIManager.GetPanel("FrontGUI", false );
	
	        	MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("AllRefuseWindow", frontGUIPanelObject);
	            if (msgBox != null)
	            {
					// Input is disabled only once the box exists, and both Yes and No call
					// EnableUIInput again.
					DisableUIInput();

	                List<MirabexCommonMessageBox.MirabexMessageButtonState> inputBtns = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
	                MirabexCommonMessageBox.MirabexMessageButtonState inputBtn;
	                // The button state is filled field by field without new, which C# allows only
	                // for a struct, so each Add stores a copy and the same variable can be reused
	                // for the second button.
	                inputBtn.buttonText = "lbl_btn_0000";
	                inputBtn.buttonTap = this.TappedAllRefuseButtonYes;
	                inputBtns.Add(inputBtn);
	
	                inputBtn.buttonText = "lbl_btn_0001";
	                inputBtn.buttonTap = this.TappedAllRefuseButtonNo;
	                inputBtns.Add(inputBtn);
	
	                // ポップアップ表示
	                msgBox.SetMessageBoxTitleFromID("lbl_friend_0007");
	                msgBox.SetMessageBoxMessageFromID("lbl_friend_0008");
	                msgBox.SetMessageBoxButtonFromID(inputBtns.ToArray());
	            }
	        }
	        else
	        {
	            MirabexCommonMessageBox msgBox = allRefObj.GetComponent<MirabexCommonMessageBox>();
	            if (msgBox != null)
	            {
	                msgBox.ButtonReset();
	            }
	        }
		}
    }
	
	/// <summary>
	/// Restores input, closes the box and sends RefuseFriends, whose parameter setter takes no
	/// argument; the result goes to FriendAcceptanceFinishCallBack, so when isAccept is false a
	/// success reloads the screen.
	/// </summary>
	public void TappedAllRefuseButtonYes(GameObject obj, MirabexCommonMessageBox msgBox)
    {
		EnableUIInput();

		Destroy(msgBox.gameObject);

		Toolbox.NetworkManager.Setup(NetworkManager.Type.RefuseFriends, true);
        Toolbox.NetworkManager.SetParam_RefuseFriends();
        StartCoroutine(Toolbox.NetworkManager.Connect(FriendAcceptanceFinishCallBack));
    }

	/// <summary>
	/// Restores input and closes the box without sending any request.
	/// </summary>
	public void TappedAllRefuseButtonNo(GameObject obj, MirabexCommonMessageBox msgBox)
    {
		EnableUIInput();

		Destroy( msgBox.gameObject );
    }
	
    /// <summary>
    /// 上部メニュービュー切り替えボタンテキスト
    /// </summary>
    public void SetTopMenuSwitchButtonText()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetActiveSpecifiedObject("SystemButtonText", true);
            
            // The label is shown and set whatever the request count, while SetTopMenuSwitchButton
            // hides the button itself when there are no requests.
            PartsRootDictionary[name].SetChildTextId("SystemButtonText", "screen_friendacceptance01");
        }
    }

    /// <summary>
    /// 上部メニュービューの画面名表示
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // TappedTopMenuBackButton calls this again to put back the list title after
            // TappedFriendList switched it to screen_friendacceptance04.
            PartsRootDictionary[name].SetChildTextId("TitleText", "screen_friendacceptance_title01_half");
        }
    }

    /// <summary>
    /// 上部メニュービューの戻るボタン
    /// </summary>
    public void SetTopMenuBackButton()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedTopMenuBackButton;
                // Clearing Disable undoes DisableTopMenuBackButton; EnableUIInput relies on this
                // to restore the button.
                button.Disable = false;
            }
        }
    }

    /// <summary>
    /// 上部メニュービューの戻るボタン押下処理
    /// </summary>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
		// Leaves for ScreenFriendTop when the list is showing or an accept has been sent;
		// otherwise the tap closes the detail panel and shows the list again.
		if ( isInfoWindow == false || isAccept )
		{
	        Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance);
		}
		else
		{
			// フレンド一覧表示に戻す
            string name = PrefabName.FriendInfo.ToString();
            if (PartsRootDictionary.ContainsKey(name))
            {
				isInfoWindow = false;
				
                // Destroying the detail icon and clearing the field also makes the accept and
                // refuse buttons ignore taps until another row is opened.
                if (goIconRoot != null)
                {
                    Destroy(goIconRoot);
                    goIconRoot = null;
                }

                PartsRootDictionary[name].SetActive(false);
				
				for (int i = friendListNum; i >= 1; i--)
				{
                    // Uses the indexer without a ContainsKey check, so every root from
                    // MyFriendList_1 to the count must exist.
                    PartsRootDictionary[PrefabName.MyFriendList.ToString() + "_" + i.ToString()].SetActive(true);
				}

				SetTopMenuButtonText();
			}
		}
    }

    /// <summary>
    /// Fills the rows from the last request to the first. friendList[i] goes to MyFriendList_(i +
    /// 1) at y = LIST_START_POSITION - LIST_OFFSET * (count - 1 - i), so the last request sits at
    /// the top: with 3 requests, _3 is at 200, _2 at 60 and _1 at -80.
    /// </summary>
    public void ShowFriend()
    {
        for (int i = friendListNum - 1; i >= 0; i--)
        {  
            string name = PrefabName.MyFriendList.ToString() + "_" + (i + 1).ToString();
            if (PartsRootDictionary.ContainsKey(name))
            {
	            PartsRootDictionary[name].transform.localPosition = new Vector2(0, LIST_START_POSITION - (LIST_OFFSET * (friendListNum - 1 - i)));

                // プレイヤー名
                PartsRootDictionary[name].SetChildText("playerNameText", friendList[i].FriendPlayerStatus.UserName);
                // プレイヤーレベル
                PartsRootDictionary[name].SetChildText("playerLevelText",
					string.Format(Toolbox.SystemText.Get("screen_friendlist01"), friendList[i].FriendPlayerStatus.Rank));
                // 最終ログイン
                PartsRootDictionary[name].SetChildText("loginTime2Text", friendList[i].FriendPlayerStatus.GetLastLoginTimeStr());

				// 非表示
				PartsRootDictionary[name].SetActiveSpecifiedObject("ListBoardNew", false);
				// Both badges start hidden; ChangeBoardLabelState below turns ListBoardNew back on
				// for favourite or new entries.
				PartsRootDictionary[name].SetActiveSpecifiedObject("okiniiri", false);

				// The friend's CharaId is later looked up with the dictionary indexer, which
				// throws KeyNotFoundException for an id missing from this table, so the null check
				// below only covers a null entry.
				Dictionary<CharaId, CharacterParam> characterParamList = Static.CharacterParamList.List;
                
                // リストタップした際
				GarbezaUICommonButton listButton = PartsRootDictionary[name].GetButtonComponent("ListBoard");
				if (listButton != null)
				{
					// A tap opens the detail panel, a held press runs PressingFriendList to open
					// the character information view, and OnPressDelegate re-enables the button
					// that the press disabled.
					listButton.OnTapDelegate = TappedFriendList;
					listButton.pressedProc = PressingFriendList;
					listButton.OnPressDelegate = PressedFriendList;
				}

                // New表示の切り替え
				ChangeBoardLabelState(i);
                
                // リストを表示中かどうか
                PartsRootDictionary[name].SetActive(true);

                // アイコンを生成
				CharacterParam character = characterParamList[(CharaId)friendList[i].FriendPlayerStatus.Character.CharaId];
				
				if( character != null )
				{
					GameObject childRoot = GarbezaUIUtility.AddChild(PartsRootDictionary[name].gameObject, null);
                    // The icon gets its own child root named friendIcon_ plus the zero-based
                    // index, with z set 10 below the row's z.
                    childRoot.name = "friendIcon_"+i;
					// IconSpriteの配置位置を決める
					GarbezaUIParts partsPos = PartsRootDictionary[name].GetUIParts("charaIcon");
                    Vector3 iconPos = new Vector3(partsPos.transform.localPosition.x, partsPos.transform.localPosition.y, PartsRootDictionary[name].transform.localPosition.z - 10);
					// IconSpriteを配置する
					MirabexBundleIconSprite iconSprite = MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPos, partsPos.transform.localScale, childRoot);
                    // キャラクター情報からアイコンを設定する
					iconSprite.SetIconFromCharacter(friendList[i].FriendPlayerStatus.Character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 2);

					Toolbox.ScreenSlideManager.AddSlideObject(childRoot);
				}
            }
        }
    }

    // リストアイコンタッチ時
    private void TappedFriendList(GameObject obj)
    {
		// Runs only while canDecide is true and the FriendInfo root exists; it hides every row,
		// then fills the panel for the tapped request.
		if ( canDecide )
		{
			string name = PrefabName.FriendInfo.ToString();
	        if (PartsRootDictionary.ContainsKey(name))
	        {
				for (int i = friendListNum; i >= 1; i--)
				{
	                PartsRootDictionary[PrefabName.MyFriendList.ToString() + "_" + i.ToString()].SetActive(false);
				}
				
	            // フレンドの情報を左に表示させる
	            int index = MirabexUIUtility.ExtractObjectNameToInt(obj.transform.parent.parent.parent.parent.gameObject);

	            // index is the number in the name of the tapped object's fourth ancestor, 1-based
	            // like the row suffixes, hence friendList[index - 1]. HP, attack and speed show
	            // base and bonus as text, e.g. 1200+300, while luck is summed first, so 50 and 10
	            // show as 60 after the screen_home_03 text.
	            PartsRootDictionary[name].SetChildText ("paramHp", (friendList [index - 1].FriendPlayerStatus.Character.HitPoint) + "+" + (friendList [index - 1].FriendPlayerStatus.Character.HitPointBonusPoint));
	            PartsRootDictionary[name].SetChildText ("paramAtk", (friendList [index - 1].FriendPlayerStatus.Character.AttackPoint + "+" + friendList [index - 1].FriendPlayerStatus.Character.AttackBonusPoint));
	            PartsRootDictionary[name].SetChildText ("paramSpeed", friendList [index - 1].FriendPlayerStatus.Character.SpeedPoint + "+" + friendList [index - 1].FriendPlayerStatus.Character.SpeedBonusPoint);
	            PartsRootDictionary [name].SetChildText ("Luck", Toolbox.SystemText.Get ("screen_home_03") + (friendList [index - 1].FriendPlayerStatus.Character.LuckPoint + friendList [index - 1].FriendPlayerStatus.Character.LuckBonusPoint));
	            PartsRootDictionary[name].SetChildText("SsName", Static.CharacterParamList.List[(CharaId)friendList[index - 1].FriendPlayerStatus.Character.CharaId].SkillName);
				PartsRootDictionary[name].SetChildText("SsExplain",
					Static.CharacterParamList.List[(CharaId)friendList[index - 1].FriendPlayerStatus.Character.CharaId].SkillInfomation);
				// スキルのターン数
	            PartsRootDictionary[name].SetChildText("SsTurn", 
					string.Format(Toolbox.SystemText.Get("screen_friendlist02"), Static.CharacterParamList.List[(CharaId)friendList[index - 1].FriendPlayerStatus.Character.CharaId].SkillTurn));
	            // When the character has no Ability, the screen_characterbox_22 text is shown in
	            // place of an ability name.
	            PartsRootDictionary[name].SetChildText("AbilityName", Static.CharacterParamList.List[(CharaId)friendList[index - 1].FriendPlayerStatus.Character.CharaId].Ability == null ? Toolbox.SystemText.Get ("screen_characterbox_22") : (Static.CharacterParamList.List[(CharaId)friendList[index - 1].FriendPlayerStatus.Character.CharaId].Ability.AbilityName));

                // New状態を解除する
                if (friendList[index - 1].IsNew == true)
                {
                    // IsNew is cleared locally before the UpdateFriendInfo request is sent with
                    // the entry; UpdateFriendCallBack then refreshes the row badge whatever the
                    // result code.
                    friendList[index - 1].IsNew = false;
                    
                    Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateFriendInfo, true);
                    Toolbox.NetworkManager.SetParam_UpdateFriendInfo(friendList[index - 1]);
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(UpdateFriendCallBack));
                }

                PartsRootDictionary[name].SetActive(true);
                // 承認/拒否時に今どのキャラアイコンを
                goIconRoot = GarbezaUIUtility.AddChild(PartsRootDictionary[name].gameObject, null);
                // The detail icon's name carries the zero-based index without an underscore;
                // UpdateFriendCallBack and the accept and refuse handlers read it back with
                // ExtractObjectNameToInt.
                goIconRoot.name = "friendIcon" + (index - 1);
                // IconSpriteの配置位置を決める
                GarbezaUIParts partsPos = PartsRootDictionary[name].GetUIParts("charaIcon");
                // Unlike the row icons, y also includes the local y of charaIcon's parent.
                Vector3 iconPos = new Vector3(
                                      partsPos.transform.localPosition.x,
                                      partsPos.transform.localPosition.y + partsPos.transform.parent.localPosition.y,
                                      PartsRootDictionary[name].transform.localPosition.z - 10);
                // IconSpriteを配置する
                MirabexBundleIconSprite iconSprite = MirabexBundleIconSprite
                    .CreateBundleIconParts("icon", iconPos, partsPos.transform.localScale, goIconRoot);
                // キャラクター情報からアイコンを設定する
                iconSprite.SetIconFromCharacter(friendList[index - 1].FriendPlayerStatus.Character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 10);

				Toolbox.ScreenSlideManager.AddSlideObject(goIconRoot);

                // Adding a button plus an ICON_SIZE square BoxCollider (96 by 96, zero depth)
                // makes the icon tappable.
                GarbezaUICommonButton button = iconSprite.gameObject.AddComponent<GarbezaUICommonButton>();
				button.TapAnimation = false;
				
				BoxCollider box = iconSprite.gameObject.AddComponent<BoxCollider>();			
				box.size = new Vector3( ICON_SIZE, ICON_SIZE, 0f );
				
	            // A tap and a held press both open the character information view for
	            // selectedFriend; PressedFriendList re-enables the button after a press disabled
	            // it.
	            button.OnTapDelegate = TappedIcon;
                button.pressedProc = PressingIcon;
                
                button.OnPressDelegate = PressedFriendList;
				
				// Kept 1-based; 0 means no request has been opened, which TappedIcon and
				// PressingIcon check before indexing friendList.
				selectedFriend = index;

	            // 承認/拒否の「決定/盗む」ボタンのテキスト変更
				PartsRootDictionary[name].SetChildTextId("UILabelSubmit", "screen_friendacceptance02");
				PartsRootDictionary[name].SetChildTextId("UILabelErase", "screen_friendacceptance03");
				
				// name is reused for the title root so the heading changes while the panel is
				// open.
				name = AttachedPrefabName.HomeTitle.ToString();
                if (PartsRootDictionary.ContainsKey(name))
                {
                    PartsRootDictionary[name].SetChildTextId("TitleText", "screen_friendacceptance04");
                }
                
				isInfoWindow = true;
	        }
		}
    }

    /// <summary>
    /// Root of the icon in the detail panel; set when a request is opened and cleared by the back
    /// button. The accept and refuse handlers do nothing while it is null.
    /// </summary>
    private GameObject goIconRoot = null;
    /// <summary>
    /// Set true by the accept button and false by the refuse button; FriendAcceptanceFinishCallBack
    /// uses it to choose between a result message and an immediate reload.
    /// </summary>
    private bool isAccept = false;
    /// <summary>
    /// 1-based index of the opened request; 0 until a row has been tapped.
    /// </summary>
    private int selectedFriend;

    /// <summary>
    /// Reads the zero-based index back from goIconRoot's name to refresh that row's badge; it is
    /// skipped if the panel was closed before the response arrived.
    /// </summary>
    private void UpdateFriendCallBack(NetworkTaskBase.EndCode code)
    {
        if (goIconRoot != null)
        {
            int index = MirabexUIUtility.ExtractObjectNameToInt(goIconRoot);
            ChangeBoardLabelState(index);
        }
    }

	/// <summary>
	/// Takes a zero-based index and updates row MyFriendList_(index + 1): a favourite shows
	/// list_clear, otherwise a new entry shows list_new, and anything else hides the badge.
	/// Favourite wins even when IsNew is also true.
	/// </summary>
	private void ChangeBoardLabelState(int friendListKeyNum)
	{
        string name = PrefabName.MyFriendList.ToString() + "_" + (friendListKeyNum + 1).ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // Newラベルが表示されているか違うかで変える
            if (friendList[friendListKeyNum].IsFavorite == true)
            {
                PartsRootDictionary[name].GetUIParts("ListBoardNew").Sprite.spriteName = "list_clear";
                PartsRootDictionary[name].SetActiveSpecifiedObject("ListBoardNew", true);
            }
            else if (friendList[friendListKeyNum].IsFavorite == false && friendList[friendListKeyNum].IsNew == true)
            {
                PartsRootDictionary[name].GetUIParts("ListBoardNew").Sprite.spriteName = "list_new";
                PartsRootDictionary[name].SetActiveSpecifiedObject("ListBoardNew", true);
            }
            else
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("ListBoardNew", false);
            }
        }
    }

    /// <summary>
    /// 承認/拒否の「決定/盗む」ボタン
    /// </summary>
    public void SetFriendAcceptButton()
    {
        string name = PrefabName.FriendInfo.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // 決定ボタンのタップ設定
            GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("friendSubmitButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedFriendAcceptButton;
            }
        }
    }

    /// <summary>
    /// Ignored unless a request is open and canDecide is true. It marks the action as an accept,
    /// blocks input until the response, and sends GrantFriend with the user id of friendList at the
    /// zero-based index taken from goIconRoot's name.
    /// </summary>
    public void TappedFriendAcceptButton(GameObject obj)
    {
		if ( goIconRoot != null && canDecide )
		{
			isAccept = true;

			DisableUIInput();

	        int index = MirabexUIUtility.ExtractObjectNameToInt(goIconRoot);

	        Toolbox.NetworkManager.Setup(NetworkManager.Type.GrantFriend, true);
	        Toolbox.NetworkManager.SetParam_GrantFriend(friendList[index].FriendPlayerStatus.UserID);
	        StartCoroutine(Toolbox.NetworkManager.Connect(FriendAcceptanceFinishCallBack));
		}
    }

    /// <summary>
    /// 承認/拒否の「決定/盗む」ボタン
    /// </summary>
    public void SetFriendRefuseButton()
    {
        string name = PrefabName.FriendInfo.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // 拒否ボタンのタップ設定
            GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("friendEraseButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedFriendRefuseButton;
            }
        }
    }

    /// <summary>
    /// Same flow as accept, but it sets isAccept to false and sends RefuseFriend, so a successful
    /// response reloads the screen without a message.
    /// </summary>
    public void TappedFriendRefuseButton(GameObject obj)
    {
		if ( goIconRoot != null && canDecide )
		{
			isAccept = false;

			DisableUIInput();

	        int index = MirabexUIUtility.ExtractObjectNameToInt(goIconRoot);

	        Toolbox.NetworkManager.Setup(NetworkManager.Type.RefuseFriend, true);
	        Toolbox.NetworkManager.SetParam_RefuseFriend(friendList[index].FriendPlayerStatus.UserID);
	        StartCoroutine(Toolbox.NetworkManager.Connect(FriendAcceptanceFinishCallBack));
		}
    }

    public void FriendAcceptanceFinishCallBack(NetworkTaskBase.EndCode code)
    {
		// Input is restored for every result code; on anything other than Success nothing further
		// happens and the current view stays.
		EnableUIInput();
		
		if( code == NetworkTaskBase.EndCode.Success )
		{
			if (isAccept == true)
			{
				string messageStr = string.Empty;

				// Maps the list status to a message id; for any other status messageStr stays
				// empty, and the popup opens without message text because CreatePopup skips empty
				// ids.
				switch (Mirabex.Data.UserFriendList.Status)
				{
					case Mirabex.UserFriendList.FriendListStatus.Success:
						messageStr = "screen_friendsubmit08";
						break;
					case Mirabex.UserFriendList.FriendListStatus.Error_over_friend:
						messageStr = "screen_friendsubmit06";
						break;
					case Mirabex.UserFriendList.FriendListStatus.Error_over_partner_friend:
						messageStr = "screen_friendsubmit07";
						break;
					default:
						break;
				}

				ShowMessage(string.Empty, messageStr);
			}
			else
			{
				FriendAcceptanceFinishedCallBack();
			}
		}
    }

	public void FriendAcceptanceFinishedCallBack()
	{
		// Reloads this screen by naming SCREEN_NAME as the next screen with
		// DestroyUIPrefabInstance as the teardown; accept, refuse and refuse-all all end here on
		// success.
		Toolbox.UIManager.SetNextScreen( SCREEN_NAME, DestroyUIPrefabInstance );
	}

    /// <summary>
    /// 入力断ち用のタップブロッカー有効・無効切り替え（タップブロッカー自体もScreenでなくCommonのPartsRootDictionaryで管理）
    /// </summary>
    public void EnableTapBlocker(bool enable)
    {
        // Does nothing if the TapBlocker root was not created.
        string name = PrefabName.TapBlocker.ToString();

        // タップブロッカー自体もScreenでなくCommonのPartsRootDictionaryで管理
        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetActive(enable);
        }
    }
	
    /// <summary>
    /// ポップアップを作る
    /// </summary>
    private void CreatePopup(string popupTitleText = "", string popupMessageText = "", List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = null)
    {
        // ターン制アクション選択ウィンドウを作る
        popupWindow = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI"));
        
        // メッセージが存在していたならば
        if (popupMessageText != string.Empty)
        {
            // Empty strings mean not given, so with the default arguments the message, title and
            // buttons are left unset.
            popupWindow.SetMessageBoxMessageFromID(popupMessageText);
        }
        // タイトルが存在していたら
        if (popupTitleText != string.Empty)
        {
            popupWindow.SetMessageBoxTitleFromID(popupTitleText);
        }

        // ボタンが存在していたら
        if (buttons != null)
        {
            popupWindow.SetMessageBoxButtonFromID(buttons.ToArray());
        }

        Toolbox.ScreenSlideManager.AddFadeParts(popupWindow.gameObject);
    }
    /// <summary>
    /// The open result popup; DestroyPopupWindow destroys it and clears the field, so a second call
    /// does nothing.
    /// </summary>
    private MirabexCommonMessageBox popupWindow;

    // ポップアップを破棄する
    private void DestroyPopupWindow()
    {
        if (popupWindow != null)
        {
            Destroy(popupWindow.gameObject);
            popupWindow = null;
        }
    }

    /// <summary>
    /// Freezes sliding and turns on the tap blocker before opening a popup with a single
    /// lbl_btn_0010 button; HideMessage reverses both and then reloads the screen.
    /// </summary>
    private void ShowMessage(string popupTitleText, string popupMessageText)
    {
		SlideManager.canSlide = false;
	
        EnableTapBlocker(true);

        List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
        MirabexCommonMessageBox.MirabexMessageButtonState button;

        // Unlike in TappedTopMenuSwitchButton, the struct is created with new, so any field not
        // set here keeps its default.
        button = new MirabexCommonMessageBox.MirabexMessageButtonState();
        button.buttonText = "lbl_btn_0010";
        button.buttonTap = this.HideMessage;

        buttons.Add(button);

        CreatePopup(popupTitleText, popupMessageText, buttons);
    }

    private void HideMessage(GameObject obj, MirabexCommonMessageBox messageBox)
    {
        DestroyPopupWindow();

        EnableTapBlocker(false);

        SlideManager.canSlide = true;
		
        FriendAcceptanceFinishedCallBack();
    }

    /// <summary>
    /// Long-press handler for a row. It acts only while canDecide is true, the finger is not
    /// sliding the list and the button is enabled. The row number comes from the parent parts
    /// root's name (1-based), and disabling the button keeps the held press from opening the view
    /// again until PressedFriendList re-enables it.
    /// </summary>
    public void PressingFriendList(GameObject obj)
    {
		if ( canDecide )
		{
			GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
			if (button != null && SlideManager.isFingerMoving == false && button.Disable == false)
			{
				MirabexUIPartsRootManager partsRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
				if (partsRoot != null)
				{
					int num = MirabexUIUtility.ExtractNameToInt(partsRoot.GetName());
					Character character = friendList[num - 1].FriendPlayerStatus.Character;
					button.Disable = true;
					ShowCharacterInfo(character);
					button.ForceButtonRelease();
				}
			}
		}
    }

    /// <summary>
    /// Re-enables a button that a long-press handler disabled; buttons that are already enabled are
    /// left alone.
    /// </summary>
    public void PressedFriendList(GameObject obj)
    {
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if (button != null && button.Disable == true)
        {
            button.Disable = false;
        }
    }
    /// <summary>
    /// アイコンタッチ時
    /// </summary>
    private void TappedIcon(GameObject obj)
    {
		if ( canDecide )
		{
			// 0 means no request has been opened, so there is nothing to show.
			if (selectedFriend == 0)
			{
				return;
			}

			Character character = friendList[ selectedFriend - 1 ].FriendPlayerStatus.Character;
			ShowCharacterInfo(character);
		}
    }

    private void PressingIcon(GameObject obj)
    {
        if (canDecide)
        {
            if (selectedFriend == 0)
            {
                return;
            }

            GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
            if (button != null && button.Disable == false)
            {
                Character character = friendList[selectedFriend - 1].FriendPlayerStatus.Character;
                
                button.Disable = true;
                ShowCharacterInfo(character);
                button.ForceButtonRelease();
            }
        }
    }

    /// <summary>
    /// Acts only when a CharacterInfomationFactory instance exists. It stops sliding and
    /// deactivates every child of the GUI panel, such as the scrollbar anchor, then hands
    /// SetSlideEnableForDelegate to the factory to undo this when the view finishes.
    /// </summary>
    private void ShowCharacterInfo(Character selectedCharacter)
    {
        CharacterInfomationFactory charaInfoFacInstance = CharacterInfomationFactory.instance;

        // キャラクター情報画面ファクトリの設定
        if (charaInfoFacInstance != null)
        {
            SlideManager.canSlide = false;

            // スライドパーツは消す
            GameObject guiPanelObject = Toolbox.UIManager.GetPanel("GUI", false);
            foreach (Transform child in guiPanelObject.transform)
            {
                child.gameObject.SetActive(false);
            }

            charaInfoFacInstance.FinishDelegate = SetSlideEnableForDelegate;
            
            charaInfoFacInstance.ShowCharacterInfomation(selectedCharacter, false, true);
        }
    }

    /// <summary>
    /// Reactivates every GUI panel child, zeroes Inertia so the list does not carry on moving, and
    /// turns sliding on.
    /// </summary>
    public void SetSlideEnableForDelegate()
    {
        GameObject guiPanelObject = Toolbox.UIManager.GetPanel("GUI", false);
        foreach (Transform child in guiPanelObject.transform)
        {
            child.gameObject.SetActive(true);
        }

        SlideManager.Inertia = 0f;
        SlideManager.canSlide = true;
    }

    /// <summary>
    /// Sets canDecide to false, which the row, icon, accept, refuse and refuse-all handlers check.
    /// It also stops sliding, detaches and disables the back button, and turns off the global menu
    /// buttons; EnableUIInput reverses each step.
    /// </summary>
    public void DisableUIInput()
    {
        canDecide = false;
        SlideManager.canSlide = false;
        DisableTopMenuBackButton();
        
        GlobalMenuFactory instance = GlobalMenuFactory.instance;

        if (instance != null)
        {
            instance.SetButtonActive(false);
        }
    }

    public void EnableUIInput()
    {
        canDecide = true;
        // Sliding comes back only if the rows overrun the view.
        SlideManager.canSlide = CheckCanSlide();
        SetTopMenuBackButton();

        GlobalMenuFactory instance = GlobalMenuFactory.instance;

        if (instance != null)
        {
            instance.SetButtonActive(true);
        }
    }

    public void DisableTopMenuBackButton()
    {
        string name = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("BackButton");
            if (button != null)
            {
                // Clearing OnTapDelegate as well as setting Disable means taps do nothing until
                // SetTopMenuBackButton assigns the handler again.
                button.OnTapDelegate = null;
                button.Disable = true;
            }
        }
    }

	/// <summary>
	/// Gate for the tap handlers; it is false between DisableUIInput and EnableUIInput.
	/// </summary>
	private bool canDecide = true;
}
