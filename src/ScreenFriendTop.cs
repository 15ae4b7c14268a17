/*
 * Builds the friend hub screen from the prefabs attached to it. Each of its four entry buttons is
 * labelled and sends the player to another screen, passing DestroyUIPrefabInstance so the parts
 * are torn down on leaving. Two badges come from Mirabex.Data, the invite success count and the
 * length of the received-request list, and each is hidden when its count is below 1. When invites
 * are off, the invite button is hidden and the friendListTop root moves up by that button's
 * height. All parts come from PartsRootDictionary, which SetScreenAttachedPrefabsPartsRoot fills
 * and so must run before every other step.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンドトップ画面
/// </summary>
public class ScreenFriendTop : ScreenControllerBase
{
    /// <summary>
    /// スクリーンアセット名
    /// </summary>
    private const string SCREEN_NAME = "ScreenFriendTop";

    /// <summary>
    /// 付属プレハブ名
    /// </summary>
    public enum AttachedPrefabName
    {
        /// <summary>
        /// Member names are keys into PartsRootDictionary, matched against the keys in the screen's
        /// scene config; HomeBg is not looked up here.
        /// </summary>
        HomeBg,
        HomeTitle,
        /// <summary>
        /// friendListTop holds all four entry buttons and both badges, so without it none of them
        /// are set up.
        /// </summary>
        friendListTop,
    }

    #region member
    /// <summary>
    /// 各部品のマネージャーをセットするテーブル
    /// </summary>
    Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    #endregion

    /// <summary>
    /// 画面初期化
    /// </summary>
    /// <returns>終了</returns>
    public override bool FuncInitialize()
    {
        {
            //貼り付けられているプレハブのセットアップ
            SetScreenAttachedPrefabsPartsRoot();
            
            //共通メニューのデリゲート登録
            SetGlobalMenuDelegate();

            //共通メニューの右横の文字を設定
            SetGlobalSlideMessage();

            //トップメニューのタイトルを設定
            SetTopMenuButtonText();

            //トップメニューのボタンの設定
            SetTopMenuBackButton();

            //トップメニューのSWボタンを非表示
            SetTopMenuSwitchButtonVisible();

            //フレンドリストボタン
            SetFriendListButton();

            //フレンド招待ボタン
            SetFriendInviteButton();

            //フレンド検索ボタン
            SetFriendSearchButton();

            //フレンド申請ボタン
            SetFriendAcceptButton();

            //フレンド招待成功数の表示
            SetFriendInviteSuccessNum(Mirabex.Data.UserStatus.inviteCount);

            //フレンド申請人数表示
            int friendNum = 0;
            // ReciveList may be null, which counts as 0 and hides the request badge.
            Friend[] friendList = Mirabex.Data.UserFriendList.ReciveList;
            if (friendList != null)
            {
                friendNum = friendList.Length;
            }
            SetFriendAcceptNum(friendNum);

            //ステップでフレンド招待オフならフレンド招待のボタンが見えないようにして、その分を上げる
            if (Mirabex.Data.IsInviteOff())
            {
                // Runs last, after every button has been labelled and wired, and moves the whole
                // friendListTop root.
                HideInviteButton();
            }
        }
        // Returns true whether or not any part was found.
        return true;
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        {
            //プレハブの破棄
            foreach (var prefab in PartsRootDictionary)
            {
                // Each manager destroys its own UI objects, and the table is then replaced so a
                // later visit can Add the same keys again.
                prefab.Value.DestroyUIObject();
            }
            PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        }
    }

    /// <summary>
    /// 画面に貼り付けられたプレハブのセットアップ
    /// 画面に貼り付けられたプレハブ（シーンコンフィグ側にセットしたPrefabList）
    /// を取得し、取得後各プレハブに設置されている、MirabexUIPartsRootでセットアップする
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // The screen object is found by SCREEN_NAME plus "_screen"; if it or its config is
        // missing, no parts are registered and every setup step below does nothing.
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
                    Transform partsRoot = GarbezaUIUtility.FindChildRecursively(objs.Value.transform, "PartsRoot");
                    if (partsRoot != null)
                    {
                        MirabexUIPartsRootManager partsRootManager = partsRoot.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRootManager != null)
                        {
                            // StartUpInit runs before registration, and a key already present in
                            // the table makes Add throw.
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
            // Leaving through the global menu also runs DestroyUIPrefabInstance.
            globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    /// <summary>
    /// 共通メニューの部分に表示するテキストをセット
    /// </summary>
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            // Sets the slide-menu text by the ID friend_scroll_01.
            globalMenuFactory.SetSlideMenuTextId("friend_scroll_01");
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
            //フレンド一覧
            PartsRootDictionary[name].SetChildTextId("TitleText", "screen_friendtop_title01");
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
                // Only the delegate is set here; the button's Disable state is not changed.
                commonButton.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// トップメニューの戻るボタンをタップした時のデリゲート
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Goes back to ScreenHome with the last two arguments true and false, the reverse of the
        // forward transitions below.
        Toolbox.UIManager.SetNextScreen("ScreenHome", DestroyUIPrefabInstance, null, true, false);
    }

    /// <summary>
    /// フレンドリストボタンのデリゲート
    /// </summary>
    public void SetFriendListButton()
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // Each entry button has its own label set by text ID; UILabel1 to UILabel4 map to
            // invite, search, list and accept.
            PartsRootDictionary[name].SetChildTextId("UILabel3", "screen_friendlist_title01");

            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("friendList");
            if (commonButton != null)
            {
                commonButton.OnTapDelegate = TappedFriendListButton;
            }
        }
    }

    /// <summary>
    /// フレンドリストボタンをタップしたら、フレンドリストへ進む
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedFriendListButton(GameObject gameObject)
    {
        Toolbox.UIManager.SetNextScreen("ScreenFriendList", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// フレンド招待ボタンのデリゲート設定
    /// </summary>
    public void SetFriendInviteButton()
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetChildTextId("UILabel1", "screen_friendinvitation_title01");

            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("friendInvite");
            if (commonButton != null)
            {
                commonButton.OnTapDelegate = TappedFriendInviteButton;
            }
        }
    }

    /// <summary>
    /// フレンド招待ボタンをタップしら、フレンド招待画面へ
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedFriendInviteButton(GameObject gameObject)
    {
        Toolbox.UIManager.SetNextScreen("ScreenFriendInvitation", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// フレンド検索ボタンのデリゲート設定
    /// </summary>
    public void SetFriendSearchButton()
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetChildTextId("UILabel2", "screen_friendsubmit_title01");

            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("friendSearch");
            if (commonButton != null)
            {
                commonButton.OnTapDelegate = TappedFriendSearchButton;
            }
        }
    }

    /// <summary>
    /// フレンド検索ボタンをタップしたら、フレンド検索画面へ
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedFriendSearchButton(GameObject gameObject)
    {
        // Opens ScreenFriendSubmit, whose FuncInitialize clears any previous search.
        Toolbox.UIManager.SetNextScreen("ScreenFriendSubmit", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// フレンド招待成功数の可視を制御
    /// </summary>
    /// <param name="num">フレンド招待成功数</param>
    public void SetFriendInviteSuccessNum(int num)
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // A count of 0 or less hides the badge. A positive count, for example 3, sets its text
            // to "3" without setting the badge active, so it must already be active in the prefab.
            if (num < 1)
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("badge", false);
            }
            else
            {
                PartsRootDictionary[name].SetChildText("badgeText", num.ToString());
            }
        }
    }

    /// <summary>
    /// フレンド申請ボタンのデリゲート設定
    /// </summary>
    public void SetFriendAcceptButton()
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetChildTextId("UILabel4", "screen_friendacceptance_title01");

            GarbezaUICommonButton commonButton = PartsRootDictionary[name].GetButtonComponent("friendAccept");
            if (commonButton != null)
            {
                commonButton.OnTapDelegate = TappedFriendAcceptButton;
            }
        }
    }

    /// <summary>
    /// フレンド申請ボタンをタップしたら、フレンド申請一覧へ
    /// </summary>
    /// <param name="gameObject">コールバック用ゲームオブジェクト</param>
    public void TappedFriendAcceptButton(GameObject gameObject)
    {
        Toolbox.UIManager.SetNextScreen("ScreenFriendAcceptance", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// フレンド別リクエスト人数の可視を反映する
    /// </summary>
    /// <param name="num">フレンド別リクエスト人数</param>
    public void SetFriendAcceptNum(int num)
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            // Same rule as the invite badge: a count below 1 hides badgeNum, and anything else
            // only sets its text.
            if (num < 1)
            {
                PartsRootDictionary[name].SetActiveSpecifiedObject("badgeNum", false);
            }
            else
            {
                PartsRootDictionary[name].SetChildText("badgeNumText", num.ToString());
            }
        }
    }

    /// <summary>
    /// フレンド招待ボタンを消した分、ボタンを上に上げる
    /// </summary>
    public void HideInviteButton()
    {
        string name = AttachedPrefabName.friendListTop.ToString();
        if (PartsRootDictionary.ContainsKey(name))
        {
            PartsRootDictionary[name].SetActiveSpecifiedObject("friendInvite", false);

            // The hidden button's height is added to the root's y. For example, a root at y -200
            // with a 120-high button moves to y -80, which shifts every part in friendListTop, the
            // badges included.
            Vector2 inviteButtonPartsSize = PartsRootDictionary[name].GetUIParts("friendInvite").GetPartsSize();

            var parentTransform = PartsRootDictionary[name].transform;
            parentTransform.localPosition = new Vector3(
                parentTransform.localPosition.x,
                parentTransform.localPosition.y + inviteButtonPartsSize.y,
                parentTransform.localPosition.z);
        }
    }
}
