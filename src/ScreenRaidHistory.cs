/// <summary>
/// Builds the raid history screen, which shows one row per history entry, stacked vertically and
/// able to slide, with a scroll bar added only when the rows overflow the visible range.
/// FuncInitialize runs the steps in order. It reads the entry count, creates the row prefabs and
/// collects the screen's attached parts into the same PartsRootDictionary. It then sets up the
/// title bar, fills and positions each row, and registers the rows with a new
/// MirabexUISlideManager. DestroyUIPrefabInstance destroys the rows and resets both dictionaries;
/// it runs from the back button and from any global menu button tap.
/// </summary>
public class ScreenRaidHistory : ScreenControllerBase
{
    #region ///////// Public定数 /////////
    /// <summary>
    /// Created by SetSlideObject during FuncInitialize and null before then, while
    /// DestroyUIPrefabInstance reads it, so teardown relies on initialization having run first.
    /// </summary>
    public MirabexUISlideManager SlideManager;
    #endregion ///////// Public定数 /////////

    #region ///////// Private定数 /////////
    private const string SCREEN_NAME = "ScreenRaidHistory";
    #endregion ///////// Private定数 /////////

    #region ///////// Private変数 /////////
    //表示物の辞書(レイドホームのプレハブ名 / イベントホームの画面付属プレハブ名と分けて辞書を作っている)
    private UnityEngine.GameObject anchorObj;

    /// <summary>
    /// Holds the row instances under keys RaidHistory_1 … RaidHistory_N and, beside them, the
    /// screen-attached parts under the scene config's keys such as HomeTitle.
    /// </summary>
    private System.Collections.Generic.Dictionary<string,MirabexUIPartsRootManager> PartsRootDictionary = new System.Collections.Generic.Dictionary <string,MirabexUIPartsRootManager>();
    //プレハブに必要な初期化情報
private System.Collections.Generic.Dictionary<PrefabName,System.Collections.Generic.Dictionary <string,float>> PartsRootInitInfo = new System.Collections.Generic.Dictionary<PrefabName,System.Collections.Generic.Dictionary <string,float>>();
    //作成するPrefabの識別用Enum
    public enum PrefabName
    {
        RaidHistory,            //レイド戦リスト
    }
    //画面付属Prefabの識別用Enum
    public enum AttachedPrefabName
    {
        HomeTitle,              //タイトルパーツ
        RaidBg,						//レイドのBG
    }
    /// <summary>
    /// Stays 0 when RaidHistoryList is null, and every row loop, the scroll bar block and
    /// CheckCanSlide treat 0 as "nothing to show".
    /// </summary>
    private int historyNum;					//XXバトル情報
    //XXバトル情報リストの上限
    //XXバトル情報リスト1つのY座標のオフセット
    private readonly float LIST_START_POSITION = 200.0f;
    /// <summary>
    /// The visible range runs from 200 down to this value, so its height is 400 plus
    /// GarbezaUIResolution.differenceScreenHeight.
    /// </summary>
    private readonly float LIST_END_POSITION = -200.0f - GarbezaUIResolution.differenceScreenHeight;
    /// <summary>
    /// Row i is placed at 200 - 140 * (i - 1), so row 1 sits at 200 and row 3 at -80.
    /// </summary>
    private readonly float LIST_OFFSET = 140.0f;
    #endregion ///////// Private変数 /////////

    #region ///////// Publicメソッド /////////
    //誰かの初期化から呼ばれるのが良い
    public void SetPrefabInitParams()
    {
        //表示したいレイド戦履歴の件数を取得
        if (Mirabex.Data.DataRaidHistory.RaidHistoryList != null)
        {
            // Only a non-null list updates the count; otherwise historyNum keeps its previous
            // value.
            historyNum = Mirabex.Data.DataRaidHistory.RaidHistoryList.Length;
        }
        // The entry count is passed as the "num" init value; Dictionary.Add throws if this runs
        // again before DestroyUIPrefabInstance replaces the dictionary.
        PartsRootInitInfo.Add(PrefabName.RaidHistory, new System.Collections.Generic.Dictionary <string,float>{ {"num",historyNum} });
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

        //XXバトル情報を表示
        this.ShowHistoryList();

        //UISlideManagerにオブジェクトを登録
        SetSlideObject();

        // Row 1 serves as the size sample for all rows; the block is skipped when there are no
        // rows or row 1 was not created.
        string name = PrefabName.RaidHistory.ToString() + "_" + 1;
        if (PartsRootDictionary.ContainsKey(name) && 0 < historyNum)
        {
            UnityEngine.Vector3 listSize = (UnityEngine.Vector3)PartsRootDictionary[name].GetUIParts("ListBoard").GetPartsSize();
            // Top edge of row 1: with a ListBoard height of 120, this is 200 + 60 = 260.
            float topPos = LIST_START_POSITION + listSize.y / 2.0f;

            float listOffset = LIST_OFFSET - listSize.y;
            // This works out to LIST_OFFSET * (historyNum - 1), the distance from the first row's
            // centre to the last; with 5 rows of height 120, 20*4 + 120*4 = 560.
            float calcSize = listOffset * (historyNum - 1) + listSize.y * (historyNum - 1);
            // In the 5-row example with no extra height, (400 + 60) / 560 ≈ 0.82, so a bar is
            // made; with one row the divisor is 0 and a positive numerator gives infinity, which
            // fails the check below.
            float barRate = (LIST_START_POSITION - LIST_END_POSITION + listSize.y / 2.0f) / calcSize;	//バーの表示割合
            if (barRate < 1)
            {
                //スクロールバー
                UnityEngine.GameObject basePanel = Toolbox.UIManager.GetPanel("GUI", false);
                if (basePanel != null)
                {
                    // The scroll bar gets its own child under the GUI panel, with a UIAnchor that
                    // places it against the top edge and runs only once.
                    anchorObj = GarbezaUIUtility.AddChild(basePanel, null);
                    UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
                    anchor.side = UIAnchor.Side.Top;
                    anchor.runOnlyOnce = true;

                    MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1, true);
                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true);
                    // X is fixed at 280; Y is 480 below row 1's top edge, for example 260 - 480 =
                    // -220.
                    scrollBar.transform.localPosition = new UnityEngine.Vector3(280.0f, topPos - 480.0f, 0.0f);
                    // The track is the visible range plus one row height, 520 in the example, and
                    // the thumb is that length times barRate: (int)(520 * 0.821…) = 427.
                    scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + listSize.y), (int)((LIST_START_POSITION - LIST_END_POSITION + listSize.y) * barRate));
                    // SlideManager already exists here because SetSlideObject ran above. max is
                    // the scrollable distance, 560 - 400 = 160 in the example, so slide position
                    // 80 sets the bar to 0.5, and positions past either end are clamped to 0..1.
                    SlideManager.scrollRate = (pos) => {
                        float max = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
                        float rate = (float)pos / max;
                        rate = UnityEngine.Mathf.Clamp(rate, 0.0f, 1.0f);
                        scrollBar.SetRate(rate);
                    };
                    // The scroll bar is also registered with the screen-wide slide manager,
                    // separately from this screen's SlideManager.
                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }
        // Always returns true: missing panels, parts or data only skip the steps that need them.
        return true;
    }

    //PrefabのインスタンスをPrefabsRootに作成
    public void CreateUIPrefabInstance()
    {
        // PartsRootInitInfo must be filled first, otherwise the loop below has no keys to create.
        this.SetPrefabInitParams();
        // The loop walks a copied array of the keys rather than the live key collection.
        foreach (PrefabName prefabName in System.Linq.Enumerable.ToArray(PartsRootInitInfo.Keys))
        {
            string prefabNameStr = prefabName.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabNameStr, PartsRootInitInfo[prefabName], PartsRootDictionary);
        }
    }

    //PrefabのインスタンスをPrefabsRootから削除
    public void DestroyUIPrefabInstance()
    {
        // Sliding is switched off before the row objects are destroyed.
        SlideManager.canSlide = false;
        foreach (System.Collections.Generic.KeyValuePair <string,MirabexUIPartsRootManager> dicElement in PartsRootDictionary)
        {
            dicElement.Value.DestroyUIObject();
        }
        // Fresh dictionaries let a later CreateUIPrefabInstance add its init entry again without a
        // duplicate-key exception.
        PartsRootDictionary = new System.Collections.Generic.Dictionary <string,MirabexUIPartsRootManager>();
        PartsRootInitInfo = new System.Collections.Generic.Dictionary <PrefabName,System.Collections.Generic.Dictionary <string,float>>();
    }

    //管理しているUIPrefabのパーツのテキストを変更する
    //画面に付随しているPrefabの
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // GameObject.Find returns only an active object with exactly this name; if none is found,
        // no attached parts are registered and the title bar setup methods do nothing.
        UnityEngine.GameObject screenPanel = UnityEngine.GameObject.Find("ScreenRaidHistory_screen");
        if (screenPanel != null)
        {
            GarbezaSceneConfig sceneConfig = screenPanel.GetComponent<GarbezaSceneConfig>();
            if (sceneConfig != null)
            {
                foreach (System.Collections.Generic.KeyValuePair <string,UnityEngine.GameObject> element in sceneConfig.objLists)
                {
			        // An attached object is registered only if it has a PartsRoot descendant that
			        // carries MirabexUIPartsRootManager; others are skipped without error.
			        UnityEngine.Transform partsRootObj = GarbezaUIUtility.FindChildRecursively(element.Value.transform, "PartsRoot");
			        if (partsRootObj != null)
			        {
				        MirabexUIPartsRootManager partsRootManager = partsRootObj.GetComponent<MirabexUIPartsRootManager>();
				        if (partsRootManager != null)
				        {
                            partsRootManager.StartUpInit(true);
                            // HomeTitle lookups work only if the scene config uses that key, and a
                            // key equal to an existing row key would make Add throw.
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
            // This replaces any earlier handler, so a global menu button tap destroys this
            // screen's rows.
            globalMenu.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
        }
    }

    // TopMenuのスイッチボタンの非表示
    public void SetTopMenuSwitchButtonVisible()
    {
        string prefabName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            // Both the system button and its background are hidden, so no empty backing is left on
            // the title bar.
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
            // The title is set from a text id rather than a literal string.
            PartsRootDictionary[prefabName].SetChildTextId("TitleText", "screen_raidhistory_title01");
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
	            // The back button's tap handler is replaced, so tapping it runs this screen's
	            // teardown before the screen change.
	            backButton.OnTapDelegate = this.TappedTopMenuBackButton;
            }
        }
    }

    public void TappedTopMenuBackButton(UnityEngine.GameObject gameObject)
    {
        // Rows are destroyed before the move to ScreenRaidTop is requested.
        DestroyUIPrefabInstance();

        Toolbox.UIManager.SetNextScreen("ScreenRaidTop", null, null, true);
    }
    // TopMenuの戻るボタンの挙動
    #endregion ///////// Publicメソッド /////////

    #region ///////// Privateメソッド ///////
    // UISlideManager用の親オブジェクト登録
    public void SetSlideObject()
    {
        // Each call adds another MirabexUISlideManager component, and the field then points to the
        // newest one.
        SlideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
        // Rows are registered in order 1..N; missing keys are skipped.
        for (int i = 1; i <= historyNum; i++)
        {
            string name = PrefabName.RaidHistory + "_" + i.ToString();
            if(PartsRootDictionary.ContainsKey(name))
            {
                SlideManager.SetSlideObject(PartsRootDictionary[name].gameObject);
            }
        }
        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;

        SlideManager.ListStartPosition = LIST_START_POSITION;
        SlideManager.ListEndPosition = LIST_END_POSITION;
        // The bounds are set before canSlide, which CheckCanSlide computes using the same ratio as
        // FuncInitialize.
        SlideManager.canSlide = CheckCanSlide();
    }
	//スライドが可能かチェックする
	public bool CheckCanSlide()
	{
		//プレハブの数が１未満であればfalse
		if (historyNum < 1)
		{
			return false;
		}
		//一つ目のプレハブを指定
		string name = PrefabName.RaidHistory + "_1";
		//サイズを取得
        UnityEngine.Vector3 listSize = (UnityEngine.Vector3)PartsRootDictionary[name].GetUIParts("ListBoard").GetPartsSize();
        float listOffset = LIST_OFFSET - listSize.y;
        float calcSize = listOffset * (historyNum - 1) + listSize.y * (historyNum - 1);
        // As in FuncInitialize, one row gives a zero divisor and infinity; any value of 1 or more
        // means everything fits, so sliding stays off.
        float barRate = (LIST_START_POSITION - LIST_END_POSITION + listSize.y / 2.0f) / calcSize;	//バーの表示割合
		if (1 <= barRate)
		{
			return false;
		}
		return true;
	}

    // XXバトル情報を表示
    public void ShowHistoryList()
    {
        // Row i reads RaidHistoryList[i-1], so the list must hold at least historyNum entries.
        for (int i = 1; i <= historyNum; i++)
        {
			string name = PrefabName.RaidHistory + "_" + i.ToString();
            if(PartsRootDictionary.ContainsKey(name))
            {
                // Row 1 is placed at y = 200 and row 2 at y = 60, 140 apart.
                PartsRootDictionary[name].transform.localPosition = new UnityEngine.Vector2(0.0f,LIST_START_POSITION - LIST_OFFSET * (i - 1)); 
                PartsRootDictionary[name].SetChildText("playerNameText", Mirabex.Data.DataRaidHistory.RaidHistoryList[i-1].PlayerName);
                // Point and level values are each inserted as argument 0 of a localized format
                // string.
                PartsRootDictionary[name].SetChildText("getPointText", string.Format(Toolbox.SystemText.Get("screen_raidhistory01"), Mirabex.Data.DataRaidHistory.RaidHistoryList[i-1].GetPoint));
                PartsRootDictionary[name].SetChildText("raidLevelText", string.Format(Toolbox.SystemText.Get("screen_raidhistory02"), Mirabex.Data.DataRaidHistory.RaidHistoryList[i-1].RaidBossLevel));
                PartsRootDictionary[name].SetChildText("raidNameText", Mirabex.Data.DataRaidHistory.RaidHistoryList[i-1].RaidBossName);

                // The failure sprite is the default, and is replaced by the clear sprite only when
                // isBeatDown is true.
                string winloseName = "raid_crush_failure";
                if (Mirabex.Data.DataRaidHistory.RaidHistoryList[i-1].isBeatDown)
                {
                    winloseName = "raid_crush_clear";
                }
                GarbezaUIParts winLoseLabel = PartsRootDictionary[name].GetUIParts("winLoseLabel");
                winLoseLabel.Sprite.spriteName = winloseName;

                // Tapping a row's ListBoard calls TappedHistoryList.
                GarbezaUICommonButton rankingListButton = PartsRootDictionary[name].GetButtonComponent("ListBoard");
				if (rankingListButton != null)
				{
					rankingListButton.OnTapDelegate = this.TappedHistoryList;
				}
                // A row is shown only after its text, sprite and button have been set.
                PartsRootDictionary[name].SetActive(true);
            }
        }
    }

    //リストのボタンタップ時の処理
    void TappedHistoryList(UnityEngine.GameObject obj)
    {
    }
    #endregion ///////// Privateメソッド ///////
}
