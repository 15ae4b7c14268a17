/*
 * Builds and runs the raid event top screen. Initialization first finds every parts root in the
 * scene's prefab list and stores it by key; every later setup method looks up that dictionary and
 * does nothing when its key is missing, so that step has to come first. It then starts the ranking
 * request, whose end fills in rank, points and button handlers, and loads the event banner, whose
 * success in turn starts the history request that shows badges and fades the screen in. Each
 * button handler tears down the UI parts before asking the UI manager for the next screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;

public class ScreenRaidTop : ScreenControllerBase
{
    private const string SCREEN_NAME = "ScreenRaidTop";


    /// <summary>
    /// The event returned by DataRaidEventInfo.GetOpenEvent when the screen initializes; its
    /// EventId names the network parameters and the banner bundle, and its chapter decides whether
    /// a quest can start.
    /// </summary>
    private RaidEventParamUnit eventParam = null;
    /// <summary>
    /// Clone of the banner atlas prefab made by ChangeBanner; DestroyUIPrefabInstance destroys it
    /// when it is set.
    /// </summary>
    private GameObject atlasObj = null;
	
	public ScreenRaidTop()
	{
	}

    /// <summary>
    /// Each member's ToString() text ("HomeTitle", "RaidTop", "RaidBg") is compared with the keys
    /// of the scene config's objLists and used as the PartsRootDictionary key.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeTitle,
        RaidTop,
        RaidBg,
    };

    /// <summary>
    /// Filled once by SetScreenAttachedPrefabsPartsRoot and swapped for an empty dictionary on
    /// teardown, so an empty dictionary means the screen's parts are gone.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns></returns>
    public override bool FuncInitialize()
    {
        // The fade-in is run by hand at the end of the banner and history chain below.
        m_isAutoFadeIn = false;

        SetScreenAttachedPrefabsPartsRoot();

        SetGlobalMenuDelegate();
        SetTopMenuButtonText();
        SetTopMenuBackButton();
        SetTopMenuSwitchButtonVisible();

        SetGlobalSlideMessage();

        InitHelpBadge();
        InitLogBadge();

        // The ranking request is started before the banner loads; either may finish first, and
        // both only write to their own UI parts.
        eventParam = DataRaidEventInfo.GetOpenEvent();

        Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidRanking);
        Toolbox.NetworkManager.SetParam_RaidRankingData(eventParam.EventId.ToString());
        StartCoroutine(Toolbox.NetworkManager.Connect(SetDataAfterNetworkTaskEnd));

        UserStatus.IsSelectQuestMulti = false;
        UserStatus.QuestMode = SelectedQuestMode.Single;

        // Runs once per initialization; each call moves the part a further 10 units down.
        SetRaidTopPosition();

        // BG更新
        ChangeBanner(eventParam.EventId.ToString("000"), "02", () =>
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidHistory);
            Toolbox.NetworkManager.SetParam_RaidHistory(eventParam.EventId.ToString());
            StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
            {
                // On any other end code the badges stay hidden and the loading indicator is not
                // stopped here.
                if (code == NetworkTaskBase.EndCode.Success)
                {
                    SetHelpBadge();
                    SetLogBadge();

                    Toolbox.NowLoadingManager.StopNowLoading();
                    // After half a second the screen fades in, but only if it is still faded out
                    // and no other fade is running, so an already visible screen is left alone.
                    StartCoroutine(WaitForTime(0.5f, () =>
                    {
                        if (UI.IsFadeOut == true && UI.IsFading == false)
                        {
                            UI.FadeIn(0.2f, Color.black, "FadeGUI");
                        }
                    }));
                }
            }));
        });

        return true;
    }

    /// <summary>
    /// Waits the given scaled seconds, then invokes the callback; as a coroutine on this component
    /// it stops if the component is destroyed or its object deactivated.
    /// </summary>
    IEnumerator WaitForTime(float sec, Action callback)
    {
        yield return new WaitForSeconds(sec);
        callback();
    }

    /// <summary>
    /// Called before every screen change and set as the global menu tap handler, so each parts
    /// root's UI objects are freed whichever way the screen is left.
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        foreach (KeyValuePair<string, MirabexUIPartsRootManager> content in PartsRootDictionary)
        {
            content.Value.DestroyUIObject();
        }
        
        // A fresh dictionary, not Clear, so ContainsKey checks in pending callbacks fail and they
        // skip the destroyed parts.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

        if (atlasObj != null)
        {
            DestroyObject(atlasObj);
        }
    }

    /// <summary>
    /// オブジェクトにアタッチしてあるパーツルートを探しだし、UIPrefabを生成してアタッチする
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // A missing scene object, config component, "PartsRoot" child or manager just skips that
        // entry; no error is raised.
        GameObject PartsScreen = GameObject.Find("ScreenRaidTop_screen");
        if (PartsScreen != null)
        {
            GarbezaSceneConfig psc = PartsScreen.GetComponent<GarbezaSceneConfig>();
            if (psc != null)
            {
                foreach (KeyValuePair<string, GameObject> content in psc.objLists)
                {
                    Transform Parts = GarbezaUIUtility.FindChildRecursively(content.Value.transform, "PartsRoot");
                    if (Parts != null)
                    {
                        MirabexUIPartsRootManager ipm = Parts.GetComponent<MirabexUIPartsRootManager>();
                        if (ipm != null)
                        {
                            ipm.StartUpInit(true);
                            // Dictionary.Add throws on a duplicate key, so this must run on an
                            // empty dictionary, as it is after construction or teardown.
                            PartsRootDictionary.Add(content.Key, ipm);
                        }
                    }
                }
            }
        }
    }

    public void SetRaidTopPosition()
    {
        GameObject PartsScreen = GameObject.Find("ScreenRaidTop_screen");
        if (PartsScreen != null)
        {
            GarbezaSceneConfig psc = PartsScreen.GetComponent<GarbezaSceneConfig>();
            if (psc != null)
            {
                foreach (KeyValuePair<string, GameObject> content in psc.objLists)
                {
                    // Only the RaidTop entry is moved; a change of the enum member's name would
                    // stop it matching the config key.
                    if (content.Key.Equals(AttachedPrefabName.RaidTop.ToString()))
                    {
                        Transform Parts = GarbezaUIUtility.FindChildRecursively(content.Value.transform, "PartsRoot");
                        if (Parts != null)
                        {
                            Vector3 pos = Parts.transform.localPosition;
                            // Lowers the parts root by 10 local units, for example y 0 becomes
                            // -10.
                            pos.y += -10;
                            Parts.transform.localPosition = pos;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// メインメニューからのデリゲートを設定する
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory lgm = GlobalMenuFactory.instance;
        if (lgm != null)
        {
            // Replaces any handler set before, so the global menu tears down this screen's parts
            // when one of its buttons is tapped.
            lgm.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory gm = GlobalMenuFactory.instance;
        if (gm != null)
        {
            gm.SetSlideMenuTextId("raid_scroll_01");
        }
    }

    /// <summary>
    /// SwitchButtonを非表示にする
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        // Despite the method name, both the switch button and its background are always hidden.
        string switchButtonParent = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(switchButtonParent))
        {
            PartsRootDictionary[switchButtonParent].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[switchButtonParent].SetActiveSpecifiedObject("SystemButtonBg", false);
            
        }
    }

    /// <summary>
    /// TopUIのButton部分のテキストをセットする
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string textParent = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(textParent))
        {
            PartsRootDictionary[textParent].SetChildTextId("TitleText", "screen_raidtop_title01");
        }
    }
    public void SetTopMenuBackButton()
    {
        string buttonParent = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(buttonParent))
        {
            GarbezaUICommonButton button = PartsRootDictionary[buttonParent].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        DestroyUIPrefabInstance();
        // Parts are destroyed before the next screen is requested, the same order every tap
        // handler below uses.
        Toolbox.UIManager.SetNextScreen("ScreenHome");
    }
    public void SetRankingButton()
    {
        string buttonParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(buttonParent))
        {
            GarbezaUICommonButton button = PartsRootDictionary[buttonParent].GetButtonComponent("rankingButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedRankingButton;
            }
        }
    }
    public void TappedRankingButton(GameObject gameObject)
    {
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenRaidRanking");
    }

    public void SetRewardCheckButton()
    {
        string buttonParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(buttonParent))
        {
            GarbezaUICommonButton button = PartsRootDictionary[buttonParent].GetButtonComponent("rewardButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedRewardCheckButton;
            }
        }
    }
    public void TappedRewardCheckButton(GameObject gameObject)
    {
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenRaidReward");
    }

    public void SetRaidBattleStartButton()
    {
        string buttonParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(buttonParent))
        {
            PartsRootDictionary[buttonParent].SetChildTextId("goQuestText", "screen_raidtop_01");
            GarbezaUICommonButton button = PartsRootDictionary[buttonParent].GetButtonComponent("questButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedRaidBattleStartButton;
            }
        }
    }
    /// <summary>
    /// Returns without changing screens when the event has no chapter or the chapter is not
    /// playable, so the tap then has no visible effect.
    /// </summary>
    public void TappedRaidBattleStartButton(GameObject gameObject)
    {
        if (eventParam.GetChapterParam() == null)
        {
            return;
        }

        if ((eventParam.GetChapterParam()).IsPlayable())
        {
			DestroyUIPrefabInstance();
            // The quest list screen reads these status fields, so they are set before the screen
            // change is requested.
            UserStatus.SelectQuestChapterId = eventParam.ChapterId;
            Mirabex.Data.UserStatus.IsSelectQuestEvent = true;
            Mirabex.Data.UserStatus.IsSelectQuestMulti = false;
            Toolbox.UIManager.SetNextScreen("ScreenEventQuestList");
        }
    }

    public void SetRaidHelpButton()
    {
        string buttonParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(buttonParent))
        {
            GarbezaUICommonButton button = PartsRootDictionary[buttonParent].GetButtonComponent("helpButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedRaidHelpButton;
            }
        }
    }
    public void TappedRaidHelpButton(GameObject gameObject)
    {
        // Clears DataRaidEventInfo.IsHelpBadgeEnable before leaving for the help list.
        DataRaidEventInfo.IsHelpBadgeEnable = false;
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenRaidHelpList");
    }

    public void SetRaidHistoryButton()
    {
        string buttonParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(buttonParent))
        {
            GarbezaUICommonButton button = PartsRootDictionary[buttonParent].GetButtonComponent("logButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedRaidHistoryButton;
            }
        }
    }
    public void TappedRaidHistoryButton(GameObject gameObject)
    {
        // Clears DataRaidHistory.IsBadgeEnable before leaving for the history screen.
        DataRaidHistory.IsBadgeEnable = false;
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenRaidHistory");
    }

    /// <summary>
    /// Ranking request callback; it does not branch on the end code, so the texts and all five
    /// button handlers are set up whatever the request returned.
    /// </summary>
    public void SetDataAfterNetworkTaskEnd(NetworkTaskBase.EndCode code)
    {
        SetPlayerRaidPoint();
        SetRankingButton();
        SetRewardCheckButton();
        SetRaidBattleStartButton();
        SetRaidHelpButton();
        SetRaidHistoryButton();
    }

    /// <summary>
    /// ランキングとレイドポイントの更新
    /// </summary>
    public void SetPlayerRaidPoint()
    {
        string textParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(textParent))
        {
            // A rank of 0 or less is shown as "-", so rank 12 shows "12" and rank 0 shows "-"; the
            // score is always shown as its number.
            int playerRank = DataRaidEventInfo.GetMyRankingRank();
            int playerScore = DataRaidEventInfo.GetMyRankingScore();

            // Each system text is used as a format string, with the rank or score filling its {0}
            // placeholder.
            PartsRootDictionary[textParent].SetChildText("rankingText", string.Format(Toolbox.SystemText.Get("screen_raidtop01"), (0 < playerRank) ? playerRank.ToString() : "-"));
            PartsRootDictionary[textParent].SetChildText("pointText", string.Format(Toolbox.SystemText.Get("screen_raidtop02"), playerScore));
        }
    }

    /// <summary>
    /// Hides the badge at startup; SetHelpBadge may show it again after the history request
    /// succeeds.
    /// </summary>
    public void InitHelpBadge()
    {
        string textParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(textParent))
        {
            PartsRootDictionary[textParent].SetActiveSpecifiedObject("helpBadge", false);
        }
    }

    public void SetHelpBadge()
    {
        string textParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(textParent))
        {
            // Only turns the badge on; when there is nothing new it stays as InitHelpBadge left
            // it.
            if (DataRaidEventInfo.IsNewHelp())
            {
                PartsRootDictionary[textParent].SetChildText("helpBadgeText", "!");
                PartsRootDictionary[textParent].SetActiveSpecifiedObject("helpBadge", true);
            }
        }
    }

    /// <summary>
    /// Hides the log badge at startup, before any network result is known.
    /// </summary>
    public void InitLogBadge()
    {
        string textParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(textParent))
        {
            PartsRootDictionary[textParent].SetActiveSpecifiedObject("logBadge", false);
        }
    }
    public void SetLogBadge()
    {
        string textParent = AttachedPrefabName.RaidTop.ToString();
        if (PartsRootDictionary.ContainsKey(textParent))
        {
            // As with the help badge, this shows the badge when a new log exists and never hides
            // it.
            if (DataRaidEventInfo.IsNewLog())
            {
                PartsRootDictionary[textParent].SetChildText("logBadgeText", "!");
                PartsRootDictionary[textParent].SetActiveSpecifiedObject("logBadge", true);
            }
        }
    }

    /// <summary>
    /// バナー更新
    /// </summary>
    private void ChangeBanner(string eventId, string bannerId, System.Action callbackCreateEnd = null)
    {
        GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
        if (bundleLoader == null)
        {
            return;
        }

        Action<string, AssetBundleHandle> callback = (str, handle) =>
        {
            string textParent = AttachedPrefabName.RaidTop.ToString();
            Texture2D tex = null;
            if (handle == null)
            {
                return;
            }

            AssetBundle ab = handle.AssetBundle;
            if (ab == null)
            {
                return;
            }

            // The texture name is the bundle name plus bannerId, for example
            // "EventQuestBanner_007" and "02" give "EventQuestBanner_00702".
            tex = ab.Load(str + bannerId) as Texture2D;
            if (tex == null)
            {
                return;
            }

            // The screen may have been left before the load finished; its parts are gone then and
            // nothing is applied.
            if (!PartsRootDictionary.ContainsKey(textParent))
            {
                return;
            }
            GarbezaUIParts part = PartsRootDictionary[textParent].GetUIParts("eventBanner");
            if (part == null)
            {
                return;
            }

            UISprite sprite = part.GetComponent<UISprite>();
            if (sprite == null)
            {
                return;
            }

            // A fresh atlas clone and material clone take the texture, so the atlas and material
            // loaded from Resources keep their own texture.
            atlasObj = Instantiate(Resources.Load("UI/Atlas/raidbannerAtlas")) as GameObject;
            if (atlasObj == null)
            {
                return;
            }

            Material newAtlasMaterial = Instantiate(Resources.Load("UI/Atlas/raidbannerAtlasMaterial")) as Material;
            if (newAtlasMaterial == null)
            {
                return;
            }

            sprite.atlas = atlasObj.GetComponent<UIAtlas>();
            sprite.atlas.spriteMaterial = newAtlasMaterial;
            sprite.atlas.spriteMaterial.mainTexture = tex;

            // Reached only when every lookup above succeeded and the banner is applied.
            if (callbackCreateEnd != null)
            {
                callbackCreateEnd();
            }
        };

        string strName = "EventQuestBanner_" + eventId;
        string dummyName = "EventQuestBanner_001";
        bundleLoader.LoadBundleObject(strName, (handle) =>
        {
            if (handle == null)
            {
                // When the event's own bundle gives no handle, the bundle named by dummyName is
                // loaded instead and its name is passed on, so the texture lookup uses that name
                // too.
                bundleLoader.LoadBundleObject(dummyName, (handle2) =>
                {
                    callback(dummyName, handle2);
                }, ".bytes");
            }
            else
            {
                callback(strName, handle);
            }
        }, ".bytes");
    }
}
