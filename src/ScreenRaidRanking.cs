/// <summary>
/// Builds the raid ranking screen: a header part with two mode buttons, above up to 100 reusable
/// ranking rows. The rows show either the top ranking list or the list around the player.
/// FuncInitialize creates the prefabs, registers the attached title bar parts, sets up the title
/// bar, adds a MirabexUISlideManager, binds the mode buttons and draws the first list. Each mode
/// button sets rankMode, clears the slide objects, scroll bar anchor and character icons, then
/// calls ShowRankingList. ShowRankingList refills rows from the chosen data, highlights the
/// player's own row, rebuilds the icons and decides on sliding and the scroll bar.
/// DestroyUIPrefabInstance clears everything; it runs on the back button and on a global menu tap.
/// </summary>
public class ScreenRaidRanking : ScreenControllerBase
{
    #region ///////// Public定数 /////////
    /// <summary>
    /// Added in FuncInitialize before the mode buttons are bound and the first list is drawn,
    /// because ShowRankingList and both tap handlers use it.
    /// </summary>
    public MirabexUISlideManager SlideManager;
    #endregion ///////// Public定数 /////////

    #region ///////// Private定数 /////////
    private const string SCREEN_NAME = "ScreenRaidRanking";
    /// <summary>
    /// Sets how many row slots the hide loop in ShowRankingList walks; it equals the "num" of 100
    /// passed for RaidRankingList.
    /// </summary>
    private const int RANKING_LIST_NUM = 100;
    private const int MY_RANKING_LIST_NUM = 10;
    #endregion ///////// Private定数 /////////

    #region ///////// Private変数 /////////
    //表示物の辞書(レイドホームのプレハブ名 / イベントホームの画面付属プレハブ名と分けて辞書を作っている)
    private UnityEngine.GameObject anchorObj;

    /// <summary>
    /// Holds the header under RaidRankingTop, the rows under RaidRankingList_1 …
    /// RaidRankingList_100, and the attached parts under the scene config's keys.
    /// </summary>
    private System.Collections.Generic.Dictionary<string,MirabexUIPartsRootManager> PartsRootDictionary = new System.Collections.Generic.Dictionary <string,MirabexUIPartsRootManager>();
    private System.Collections.Generic.Dictionary<PrefabName,System.Collections.Generic.Dictionary <string,float>> PartsRootInitInfo = new System.Collections.Generic.Dictionary <PrefabName,System.Collections.Generic.Dictionary <string,float>>();
    /// <summary>
    /// Holds the character icons made by ShowRankingList under keys friendIcon_1 … friendIcon_N.
    /// Their parent objects are destroyed and the dictionary replaced on every mode switch and on
    /// teardown, so the next draw can add the same keys again.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, MirabexBundleIconSprite> IconDictionary = new System.Collections.Generic.Dictionary<string, MirabexBundleIconSprite>();
    //プレハブに必要な初期化情報

    //作成するPrefabの識別用Enum
    public enum PrefabName
    {
        RaidRankingTop,         //レイド戦ランキングTop
        RaidRankingList,        //レイド戦ランキング
    }
    //画面付属Prefabの識別用Enum
    public enum AttachedPrefabName
    {
        HomeTitle,              //タイトルパーツ
        RaidBg,						//レイドのBG
    }

    //表示モード切替用
    private enum RankingMode
    {
        Top100Ranking,			//Top100ランキング
        MyRanking,				//自分の周辺のランキング
    }
    /// <summary>
    /// Starts at Top100Ranking, the enum's first value, so the first draw shows the top list.
    /// </summary>
    private ScreenRaidRanking.RankingMode rankMode;
    /// <summary>
    /// Replaced only when the selected list is non-null; otherwise the previous data stays, which
    /// is null after teardown.
    /// </summary>
    private RaidRankingInfo[] rankingData; //ランキングデータ
    /// <summary>
    /// Drives the row loop; like rankingData, it keeps its previous value when the selected list is
    /// null and is 0 after teardown.
    /// </summary>
    private int rankingNum;					//表示するランキングの数

    //ランキングの上限
    //ランキングリスト1つのY座標のオフセット
    //トップ100表示時のリスト開始Y位置
    private readonly float LIST_START_POSITION = 300.0f;
    /// <summary>
    /// The visible range is 300 down to this value, so its height is 400 plus
    /// GarbezaUIResolution.differenceScreenHeight.
    /// </summary>
    private readonly float LIST_END_POSITION = -100.0f - GarbezaUIResolution.differenceScreenHeight;
    private readonly float LIST_OFFSET = 140.0f;
    /// <summary>
    /// Space reserved for the header: row i is placed at 300 - 200 - 140 * (i - 1), so row 1 sits
    /// at 100 and row 3 at -180.
    /// </summary>
    private readonly float RANKING_TOP_OFFSET = 200.0f;
    #endregion ///////// Private変数 /////////

    #region ///////// Publicメソッド /////////
    //誰かの初期化から呼ばれるのが良い
    public void SetPrefabInitParams()
    {
        // Topの初期化情報
        PartsRootInitInfo.Add(PrefabName.RaidRankingTop, new System.Collections.Generic.Dictionary <string,float>());
        // A fixed 100 row slots are requested whatever the data length; ShowRankingList shows only
        // as many as the current list holds.
        PartsRootInitInfo.Add(PrefabName.RaidRankingList,new System.Collections.Generic.Dictionary <string,float>{ {"num",100} });
    }

    //画面の初期化メソッド
    public override bool FuncInitialize()
    {
        // Prefabのインスタンスを作る
        CreateUIPrefabInstance();

        // 画面付属Prefabのルートパーツ取得
        SetScreenAttachedPrefabsPartsRoot();

        // GlobalMenuを開いたときに内包しているUIPrefabを削除する
        SetGlobalMenuDelegate();

        // 管理しているUIPrefabのパーツのテキストを変更する
        //TopMenuのタイトルパーツ
        SetTopMenuButtonText();
        //TopMenuのBackボタン
        SetTopMenuBackButton();
        //TopMenuのSwitchボタン
        SetTopMenuSwitchButtonVisible();

        // The manager has to exist before the buttons can trigger tap handlers and before
        // ShowRankingList registers objects on it.
        SlideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
        //自分周辺ランキングボタン
        SetMyRankingButton();
        //Top100ランキングボタン
        SetTop100RankingButton();
        //初回リスト表示
        ShowRankingList();

        return true;
    }

    //PrefabのインスタンスをPrefabsRootに作成
    public void CreateUIPrefabInstance()
    {
        // PartsRootInitInfo must be filled first, otherwise the loop below has no keys to create.
        this.SetPrefabInitParams();
        foreach (PrefabName prefabName in System.Linq.Enumerable.ToArray(PartsRootInitInfo.Keys))
        {
            string prefabNameStr = prefabName.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabNameStr, PartsRootInitInfo[prefabName], PartsRootDictionary);
        }
    }

    //PrefabのインスタンスをPrefabsRootから削除
    public void DestroyUIPrefabInstance()
    {
        // Sliding is switched off before the rows, icons and scroll bar are destroyed.
        SlideManager.canSlide = false;
        foreach (System.Collections.Generic.KeyValuePair <string,MirabexUIPartsRootManager> dicElement in PartsRootDictionary)
        {
            dicElement.Value.DestroyUIObject();
        }
        foreach (System.Collections.Generic.KeyValuePair <string, MirabexBundleIconSprite> dicElement in IconDictionary)
        {
            // Each icon's parent object is destroyed, not only the icon component.
            UnityEngine.Object.Destroy(dicElement.Value.transform.parent.gameObject);
        }
        PartsRootDictionary = new System.Collections.Generic.Dictionary <string,MirabexUIPartsRootManager>();
        PartsRootInitInfo = new System.Collections.Generic.Dictionary <PrefabName,System.Collections.Generic.Dictionary <string,float>>();
        IconDictionary = new System.Collections.Generic.Dictionary<string, MirabexBundleIconSprite>();
        // The anchor exists only if the last draw created a scroll bar.
        if (anchorObj != null)
        {
            UnityEngine.GameObject.Destroy(anchorObj);
        }
        // Resetting the data to null and the count to 0 means a later draw with a null list shows
        // no rows.
        rankingData = null;
        rankingNum = 0;
    }

    //管理しているUIPrefabのパーツのテキストを変更する
    //画面に付随しているPrefabの
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // GameObject.Find returns only an active object with exactly this name; if none is found,
        // no attached parts are registered and the title bar steps do nothing.
        UnityEngine.GameObject screenPanel = UnityEngine.GameObject.Find("ScreenRaidRanking_screen");
        if (screenPanel != null)
        {
            GarbezaSceneConfig sceneConfig = screenPanel.GetComponent<GarbezaSceneConfig>();
            if (sceneConfig != null)
            {
                foreach (System.Collections.Generic.KeyValuePair <string,UnityEngine.GameObject> element in sceneConfig.objLists)
                {
			        UnityEngine.Transform partsRootObj = GarbezaUIUtility.FindChildRecursively(element.Value.transform, "PartsRoot");
			        if (partsRootObj != null)
			        {
				        MirabexUIPartsRootManager partsRootManager = partsRootObj.GetComponent<MirabexUIPartsRootManager>();
				        if (partsRootManager != null)
				        {
                            partsRootManager.StartUpInit(true);
                            // HomeTitle lookups depend on the scene config using that key, and a
                            // key that matches a prefab key would make Add throw.
                            PartsRootDictionary.Add(element.Key, partsRootManager);
				        }
			        }
                }
            }
        }
    }

    // GlobalMenuを開いた時のUIPrefab削除
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
        if (globalMenu != null)
        {
            // This replaces any earlier handler, so a global menu tap tears this screen down.
            globalMenu.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
        }
    }
    // TopMenuのスイッチボタンの非表示
    public void SetTopMenuSwitchButtonVisible()
    {
        string prefabName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            // Both the system button and its background are hidden.
            PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    // TopMenuの画面名の置き換え
    public void SetTopMenuButtonText()
    {
        string prefabName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetChildTextId("TitleText", "screen_raidranking_title01");
        }
    }

    // TopMenuの戻るボタン再登録
    public void SetTopMenuBackButton()
    {
        string prefabName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            GarbezaUICommonButton backButton = PartsRootDictionary[prefabName].GetButtonComponent("BackButton");
            if (backButton != null)
            {
	            // Tapping the back button now runs this screen's teardown before the screen
	            // change.
	            backButton.OnTapDelegate = this.TappedTopMenuBackButton;
            }
        }
    }

    public void TappedTopMenuBackButton(UnityEngine.GameObject gameObject)
    {
        // Rows, icons and the scroll bar are removed before the move to ScreenRaidTop is
        // requested.
        DestroyUIPrefabInstance();

        Toolbox.UIManager.SetNextScreen("ScreenRaidTop", null, null, true);
    }

    //Top100ランキングボタン作成
    public void SetTop100RankingButton()
    {
        string prefabName = PrefabName.RaidRankingTop.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            // If the header or its button is missing, the top-list mode cannot be chosen again
            // once the other mode is active.
            GarbezaUICommonButton top100Button = PartsRootDictionary[prefabName].GetButtonComponent("top100Button");
            if (top100Button != null)
            {
                top100Button.OnTapDelegate = this.TappedTop100RankingButton;
            }
        }
    }

    //Top100ランキングボタンが押されたときの処理
    public void TappedTop100RankingButton(UnityEngine.GameObject gameObject)
    {
        // rankMode is set before ShowRankingList reads it, and the slide manager's objects are
        // cleared so the redraw can register the header and rows afresh.
        rankMode = RankingMode.Top100Ranking;
        SlideManager.RemoveSlideObject();
        if (anchorObj != null)
        {
            // The old scroll bar is removed; ShowRankingList creates a new one only if the new
            // list overflows.
            UnityEngine.GameObject.Destroy(anchorObj);
        }
        foreach (System.Collections.Generic.KeyValuePair <string,MirabexBundleIconSprite> dicElement in IconDictionary)
        {
            UnityEngine.Object.Destroy(dicElement.Value.transform.parent.gameObject);
        }
        // A fresh dictionary lets the redraw add friendIcon_1 … keys again without a duplicate-key
        // exception.
        IconDictionary = new System.Collections.Generic.Dictionary<string, MirabexBundleIconSprite>();
        //ランキングリストを表示
        ShowRankingList();
    }

    //自分周辺ランキングボタン作成
    public void SetMyRankingButton()
    {
        string prefabName = PrefabName.RaidRankingTop.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            // The header's own-rank label is set here, together with the button binding.
            PartsRootDictionary[prefabName].SetChildTextId("myRankText","screen_raidranking_myrank");
            GarbezaUICommonButton myRankButton = PartsRootDictionary[prefabName].GetButtonComponent("myRankButton");
            if (myRankButton != null)
            {
                myRankButton.OnTapDelegate = this.TappedMyRankingButton;
            }
        }
    }

    //自分周辺ランキングボタンが押されたときの処理
    public void TappedMyRankingButton(UnityEngine.GameObject gameObject)
    {
        // Same teardown as the top-list handler, but the next draw reads MyRankingList.
        rankMode = RankingMode.MyRanking;
        SlideManager.RemoveSlideObject();
        if (anchorObj != null)
        {
            UnityEngine.GameObject.Destroy(anchorObj);
        }
        foreach (System.Collections.Generic.KeyValuePair <string,MirabexBundleIconSprite> dicElement in IconDictionary)
        {
            UnityEngine.Object.Destroy(dicElement.Value.transform.parent.gameObject);
        }
        IconDictionary = new System.Collections.Generic.Dictionary<string, MirabexBundleIconSprite>();
        //ランキングリストを表示
        ShowRankingList();
    }

    //レイドランキングを表示
    public void ShowRankingList()
    {
        //モードによって表示するランキングデータを変える
        switch (rankMode)
        {
            //Top100ランキング
            case RankingMode.Top100Ranking:
                // A null TopRankingList leaves the previous data and count in place.
                if (Mirabex.Data.DataRaidEventInfo.TopRankingList != null)
                {
                    rankingData = Mirabex.Data.DataRaidEventInfo.TopRankingList;
                    rankingNum = Mirabex.Data.DataRaidEventInfo.TopRankingList.Length;
                }
                break;
            //自分周辺ランキング
            case RankingMode.MyRanking:
                // A null MyRankingList leaves the previous data and count in place.
                if (Mirabex.Data.DataRaidEventInfo.MyRankingList != null)
                {
					rankingData = Mirabex.Data.DataRaidEventInfo.MyRankingList;
					rankingNum = Mirabex.Data.DataRaidEventInfo.MyRankingList.Length;
                }
                break;
            default:
                break;
        }
        //上限値の数だけランキング情報を非表示
        for (int i = 1; i <= RANKING_LIST_NUM; i++)
        {
            // All 100 slots are hidden first because rows are reused between modes, so a shorter
            // list must not leave rows from the previous draw visible.
            string name = PrefabName.RaidRankingList + "_" + i.ToString();
            if (PartsRootDictionary.ContainsKey(name))
            {
                PartsRootDictionary[name].SetActive(false);
            }
        }
        string nameTop = PrefabName.RaidRankingTop.ToString();
        if (PartsRootDictionary.ContainsKey(nameTop))
        {
            // The header sits at the top of the range and is registered before the rows, so the
            // slide order is header, then rows 1..N.
            PartsRootDictionary[nameTop].transform.localPosition = new UnityEngine.Vector2(0.0f,LIST_START_POSITION);
            PartsRootDictionary[nameTop].SetActive(true);
            SlideManager.SetSlideObject(PartsRootDictionary[nameTop].gameObject);
            //表示するランキングデータの数だけ情報を表示する
            for (int i = 1; i <= rankingNum; i++)
            {
                // Rows past the created slots are skipped, so at most 100 entries are shown even
                // if the data is longer.
                string name = PrefabName.RaidRankingList + "_" + i.ToString();
                if (PartsRootDictionary.ContainsKey(name))
                {
                    // Example: with the header at 300, row 1 is placed at 100 and row 2 at -40.
                    PartsRootDictionary[name].transform.localPosition = new UnityEngine.Vector2(0.0f, LIST_START_POSITION - RANKING_TOP_OFFSET - LIST_OFFSET * (i - 1));
                    // Rank, score and user rank are each inserted as argument 0 of a localized
                    // format string.
                    PartsRootDictionary[name].SetChildText("loginTime1Text", string.Format(Toolbox.SystemText.Get("screen_raidranking01"), rankingData[i-1].Rank));
                    PartsRootDictionary[name].SetChildText("loginTime2Text", string.Format(Toolbox.SystemText.Get("screen_raidranking02"), rankingData[i-1].Score));
                    PartsRootDictionary[name].SetChildText("playerLevelText", string.Format(Toolbox.SystemText.Get("screen_raidranking03"), rankingData[i-1].UserRank));
                    PartsRootDictionary[name].SetChildText("playerNameText", rankingData[i-1].UserName);
                    //自身の場合は色付きで表示
                    if(rankingData[i-1].UserID == Mirabex.Data.UserStatus.UserId)
                    {
                        // The player's row gets the expand clip only when it has no Animation yet,
                        // so redraws do not stack components; if the clip fails to load, nothing
                        // is added.
                        UnityEngine.Animation animation = PartsRootDictionary[name].gameObject.GetComponent<UnityEngine.Animation>();
                        if (animation == null)
                        {
                            UnityEngine.AnimationClip anim = UnityEngine.Resources.Load("UI/Anim/expand") as UnityEngine.AnimationClip;
                            if (anim != null)
                            {
                                animation = PartsRootDictionary[name].gameObject.AddComponent<UnityEngine.Animation>();
                                animation.AddClip(anim, anim.name);
                                animation.clip = anim;
                                animation.Play();
                            }
                        }
                        GarbezaUIParts partsLabel = PartsRootDictionary[name].GetUIParts("loginTime1Text");
                        // While its TweenColor exists, the rank label ping-pongs between red and
                        // green every 0.3 s; an existing tween is kept rather than recreated.
                        TweenColor colorTween = partsLabel.GetComponent<TweenColor>();
                        if (colorTween == null)
                        {
                            partsLabel.Label.TextColor = UnityEngine.Color.white;
                            TweenColor tween = partsLabel.gameObject.AddComponent<TweenColor>();
                            tween.from = UnityEngine.Color.red;
                            tween.to = UnityEngine.Color.green;
                            tween.duration = 0.3f;
                            tween.style = UITweener.Style.PingPong;
                        }
                    }
                    else
                    {
                        // Rows are reused, so a row that showed the player in the other mode loses
                        // its tween, label animation and row animation here.
                        GarbezaUIParts partsLabel = PartsRootDictionary[name].GetUIParts("loginTime1Text");
                        TweenColor colorTween = partsLabel.gameObject.GetComponent<TweenColor>();
                        if (colorTween != null)
                        {
                            UnityEngine.Object.Destroy(colorTween);
                            partsLabel.Label.TextColor = UnityEngine.Color.white;
                            // This is the label's own Animation, separate from the row-level
                            // Animation handled below.
                            UnityEngine.Animation removeAnimation = partsLabel.GetComponent<UnityEngine.Animation>();
                            if (removeAnimation != null)
                            {
                                UnityEngine.Object.Destroy(removeAnimation);
                            }
                        }
                        // The row's expand animation is stopped and rewound before the component
                        // is destroyed, so other players' rows do not keep it.
                        UnityEngine.Animation animation = PartsRootDictionary[name].gameObject.GetComponent<UnityEngine.Animation>();
                        if (animation != null)
                        {
                            animation.Stop();
                            animation.Rewind();
                            UnityEngine.Object.Destroy(animation);
                        }
                    }
                    // The row is shown only after its text and highlight state have been set.
                    PartsRootDictionary[name].SetActive(true);
                    //アバターアイコンの表示
                    CharacterParam charaSetting = Mirabex.Data.Static.CharacterParamList.List[rankingData[i - 1].CharaId];
                    // An icon is built only when a CharacterParam is found for the entry's
                    // CharaId.
                    if (charaSetting != null)
                    {
                        // A new holder child is created for each row on each draw; it is tracked
                        // in IconDictionary under friendIcon_i so mode switches and teardown can
                        // destroy it before the next draw adds the same key.
                        UnityEngine.GameObject friendIconSpriteObj = GarbezaUIUtility.AddChild(PartsRootDictionary[name].gameObject, null);
                        friendIconSpriteObj.name = "friendIcon_" + i;
                        GarbezaUIParts charaIconParts = PartsRootDictionary[name].GetUIParts("charaIcon");
                        // x is the charaIcon part's x, y is its y plus its parent's y, and z is 10
                        // less than the row's z.
                        UnityEngine.Vector3 charaIconPos = new UnityEngine.Vector3(charaIconParts.transform.localPosition.x, charaIconParts.transform.localPosition.y + charaIconParts.transform.parent.localPosition.y, PartsRootDictionary[name].transform.localPosition.z -10);

                        MirabexBundleIconSprite charaIcon = MirabexBundleIconSprite.CreateBundleIconParts("icon",charaIconPos,charaIconParts.transform.localScale, friendIconSpriteObj);
                        charaIcon.SetIcon(Mirabex.Data.Static.CharacterParamList.List[rankingData[i - 1].CharaId].ResourceIdInt(), null, (int)MirabexIconSpriteManager.Size.M);
                        // The frame follows the character's rarity and the badge follows its
                        // attribute, both as int ids.
                        charaIcon.SetFrame((int)charaSetting.RarityId);
                        charaIcon.SetAttr((int)charaSetting.AttributeId);
                        IconDictionary.Add(friendIconSpriteObj.name, charaIcon);
                    }
                    // Each row is registered after the header, in index order.
                    SlideManager.SetSlideObject(PartsRootDictionary[name].gameObject);
                }
            }
            //UISlideManagerに情報を渡す
            SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;

            SlideManager.ListStartPosition = LIST_START_POSITION;
            // When rankingNum is 0, the block below is skipped and canSlide keeps whatever value
            // it had.
            SlideManager.ListEndPosition = LIST_END_POSITION;
            
			//リストが0個であればリストが動かないようにする
			if (0 < rankingNum)
			{
				// Row 1's List part serves as the size sample for all rows.
				string name = PrefabName.RaidRankingList + "_1".ToString();
				UnityEngine.Vector3 listSize = (UnityEngine.Vector3)PartsRootDictionary[name].GetUIParts("List").GetPartsSize();
				float listOffset = LIST_OFFSET - listSize.y;
				// This works out to LIST_OFFSET * (n - 1) + RANKING_TOP_OFFSET: with 10 rows,
				// 140*9 + 200 = 1460.
				float calcSize = listOffset * (rankingNum - 1) + (listSize.y * (rankingNum - 1) + RANKING_TOP_OFFSET);
				// In the 10-row example with no extra height, 400 / 1460 ≈ 0.27; a single row
				// gives 400 / 200 = 2, which turns sliding off.
				float barRate = (LIST_START_POSITION - LIST_END_POSITION) / calcSize;
				if (barRate < 1)
				{
					//スクロールバー
					UnityEngine.GameObject basePanel = Toolbox.UIManager.GetPanel("GUI", false);
					if (basePanel != null)
					{
						anchorObj = GarbezaUIUtility.AddChild(basePanel, null);
						UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
						anchor.side = UIAnchor.Side.Top;
						anchor.runOnlyOnce = true;

						MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1, true);
						Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true);
						// x is 20 in from half the base width; y is half the visible range minus
						// half the base height, for example 200 - 480 = -280 for a base height of
						// 960.
						scrollBar.transform.localPosition = new UnityEngine.Vector3(GarbezaUIResolution.baseSize.x / 2.0f - 20.0f, (int)(LIST_START_POSITION - LIST_END_POSITION) / 2 - GarbezaUIResolution.baseSize.y / 2.0f, -10.0f);
						// The track is the visible range, 400, and the thumb is that times
						// barRate, (int)(400 * 0.274) = 109 in the example.
						scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION), (int)((int)(LIST_START_POSITION - LIST_END_POSITION) * barRate));
						// max is the scrollable distance, 1460 - 400 = 1060, so slide position 530
						// sets the bar to 0.5, and positions past either end are clamped to 0..1.
						SlideManager.scrollRate = (pos) => {
							float max = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
							float rate = (float)pos / max;
							rate = UnityEngine.Mathf.Clamp(rate, 0.0f, 1.0f);
							scrollBar.SetRate(rate);
						};
						Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
					}
					// Sliding is turned on whenever the list overflows, even if no GUI panel was
					// found for the scroll bar.
					SlideManager.canSlide = true;
				}
				else
				{
					//スクロールバーが必要ないくらいに画面内に収まってるならスライド無効
					SlideManager.canSlide = false;
				}
			}
        }
    }
    #endregion ///////// Publicメソッド /////////
}
