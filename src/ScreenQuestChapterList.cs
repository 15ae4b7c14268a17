/*
 * Builds the quest chapter list screen. It makes one board per playable chapter, stacks the boards
 * in a vertical column, makes them swipeable, and adds a scroll bar when the column is taller than
 * the visible range. FuncInitialize runs the setup in a fixed order: create the chapter boards,
 * collect the title and background parts placed in the scene, wire the global and top menu
 * buttons, fill and place the boards, then register them with a slide manager. All parts live in
 * PartsRootDictionary under string keys, and every later step looks them up there. Tapping a board
 * stores its chapter ID and opens the quest list, and every screen change passes
 * DestroyUIPrefabInstance as the cleanup callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;



public class ScreenQuestChapterList :  ScreenControllerBase {
	public enum PrefabName {
		QuestChapterList,
	}

    public enum AttachedPrefabName {
        HomeBg,
        HomeTitle,
    }

    public const float EXP_GAUGE_FRAME = 99;
    public const float STAMINA_GAUGE_FRAME = 99;

    public const float BOTTOM_TEXT_SLIDE_SPEED = 1;

    private bool isInit = false;

	/// <summary>
	/// Number of playable chapters; boards are looked up as "QuestChapterList_1" up to
	/// "QuestChapterList_" plus this count.
	/// </summary>
	private                           int                                             QuestNum;

    /// <summary>
    /// Filled both by CreateUIPrefabInstance and by SetScreenAttachedPrefabsPartsRoot, whose
    /// Dictionary.Add throws if a scene key clashes with one already present.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Creation parameters per generated prefab; the "num" entry carries the chapter count.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    /// <summary>
    /// Parent of the scroll bar, kept so DestroyUIPrefabInstance can remove the bar with it.
    /// </summary>
    private GameObject anchorObj;

    public MirabexUISlideManager SlideManager;

	/// <summary>
	/// スワイプ可能な最大値（最下位）
	/// </summary>
	private readonly float LIST_START_POSITION = 200.0f; // CHECK: parts_root.prefabに合わせる

	/// <summary>
	/// スワイプ可能な最小値（最上位）
	/// </summary>
	private readonly float LIST_END_POSITION = -200.0f - GarbezaUIResolution.differenceScreenHeight; // CHECK: parts_root.prefabに合わせる

	/// <summary>
	/// (要素の一つ下の高さ - 要素1つのsizeY) 要調整。手入力した値を使用。
	/// </summary>
	private readonly float   LIST_OFFSET       = 140.0f; 	                        // CHECK: parts_root.prefabに合わせる

	public List<float> speedList = new List<float>();

	/// <summary>
	/// Chapter info keyed by int; ShowQuest and TappedQuestList index it with values from 1 to
	/// QuestNum, so the keys are expected to cover that range.
	/// </summary>
	private Dictionary<int, QuestChapterParamUnit> QuestList = new Dictionary<int, QuestChapterParamUnit>();

	/// <summary>
	/// 各変数の初期値を設定
	/// </summary>
	public void SetPrefabInitParams() {

		// The chapter list is reloaded each time the prefabs are created.
		QuestList = Static.QuestChapterParam.GetPlayableChapterInfoList();

		QuestNum = QuestList.Count;



		// Dictionary.Add throws on a repeated key, so this needs the empty dictionary left by
		// construction or by DestroyUIPrefabInstance.
		PartsRootInitInfo.Add( PrefabName.QuestChapterList, 	new Dictionary<string, float>{{"num", QuestNum}});

	}


    public override bool FuncInitialize() {

		CreateUIPrefabInstance();

		SetScreenAttachedPrefabsPartsRoot();

		SetGlobalMenuDelegate();

		SetGlobalSlideMessage();

		SetTopMenuBackButton();
        SetTopMenuButtonText();

        SetTopMenuSwitchButton();
        SetTopMenuSwitchButtonText();

        ShowQuest();

        // Must run before the scroll bar block, which assigns to SlideManager.scrollRate.
        SetSlideObject();


        #region MIRABEX_ADD スクロールバー
        string refKey = PrefabName.QuestChapterList.ToString() + "_1";

        // The ListBoard size of board 1 is used for the whole column.
        if (PartsRootDictionary.ContainsKey(refKey) && QuestNum > 0)
        {
            // CHECK:subcategoryList用にしか出来てないので、汎用的に使いたいならここから先の処理を変更する

            var singleBoardSize = (Vector3)PartsRootDictionary[refKey].GetUIParts("ListBoard").GetPartsSize();
            var start           = LIST_START_POSITION + singleBoardSize.y / 2;
            var offset          = LIST_OFFSET - singleBoardSize.y;
            // calcSize reduces to LIST_OFFSET * (QuestNum - 1), the distance between the first and
            // last board positions. Example: board height 100 and QuestNum 5 give offset 40 and
            // calcSize 40*4 + 100*4 = 560.
            var calcSize        = offset * (QuestNum - 1) + singleBoardSize.y * (QuestNum -1);
            // Fraction of the column that fits on screen. With the numbers above and
            // differenceScreenHeight 0, (200 + 200 + 50) / 560 ≈ 0.80, so a bar is made; with
            // QuestNum 4 it is 450 / 420 ≈ 1.07 and no bar is made. With QuestNum 1, calcSize is 0
            // and the float division gives infinity, so again there is no bar.
            var barSizeRate     = (LIST_START_POSITION - LIST_END_POSITION + singleBoardSize.y/2) / calcSize;

            if (barSizeRate < 1)
            {
                // 表示するsubListが1つ以上あり且つスクロールバーが必要ならスクロールバーを作る
                var parentObj = Toolbox.UIManager.GetPanel("GUI", false);
                if (parentObj != null)
                {
                    anchorObj = GarbezaUIUtility.AddChild(parentObj, null);
                    var uiAnchor = anchorObj.AddComponent<UIAnchor>();
                    uiAnchor.side = UIAnchor.Side.Top;
                    uiAnchor.runOnlyOnce = true;
                    var scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1, true);
                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);

                    scrollBar.transform.localPosition = new Vector3(280, start - 480, 0);
                    // Track length is the visible range plus one board height, and the thumb is
                    // that length times barSizeRate; in the example these are 500 and 401.
                    scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + singleBoardSize.y), (int)((LIST_START_POSITION - LIST_END_POSITION + singleBoardSize.y) * barSizeRate));

                    SlideManager.scrollRate = _pos => {
                        // Scroll distance beyond the visible range; in the example 560 - 400 =
                        // 160, so a slide position of 80 puts the thumb halfway, and positions
                        // outside 0 to 160 are clamped.
                        var maxMoveSpace = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
                        var rate = _pos / maxMoveSpace;
                        rate = Mathf.Clamp(rate, 0, 1);
                        scrollBar.SetRate(rate);
                    };

                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }
        #endregion MIRABEX_ADD

        // isInit turns true only after the whole setup, scroll bar included, has run.
        isInit = true;
        return true;
    }

	public bool IsInit(){

		return this.isInit;
	}


	/// <summary>
	/// Fills PartsRootInitInfo first, then creates one prefab set per PrefabName key.
	/// </summary>
	public void CreateUIPrefabInstance(){

		SetPrefabInitParams();
		
		var tmpList = PartsRootInitInfo.Keys.ToArray();
		
		// 各 *_parts_rootのプレハブを生成
		foreach( var key in tmpList){
			
			var  searchName  = key.ToString();
			
			// Passes the prefab name, its parameters from SetPrefabInitParams, and
			// PartsRootDictionary as the target to fill.
			MirabexUIUtility.CreateUIPrefabInstance(searchName, PartsRootInitInfo[key], PartsRootDictionary, false);
		}

		
	}



    public void DestroyUIPrefabInstance(){

        // Sliding is switched off before the boards are destroyed.
        SlideManager.canSlide = false;

        foreach (var parts in PartsRootDictionary)
        {
            parts.Value.DestroyUIObject();
        }

		// Fresh empty dictionaries let SetPrefabInitParams and SetScreenAttachedPrefabsPartsRoot
		// add their keys again on the next initialization.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo   = new Dictionary<PrefabName, Dictionary<string, float>>();

        // anchorObj is set only when a scroll bar was made.
        if (anchorObj != null)
        {
            Destroy(anchorObj);
        }
	}
		

    public  void   SetScreenAttachedPrefabsPartsRoot()                                     {

        // シーン側に置いてあるスクリーンオブジェクトから各PartsRootManagerの取得
        GameObject screenObj = GameObject.Find("ScreenQuestChapterList_screen");
        if (null != screenObj) {
            GarbezaSceneConfig sceneConfig = screenObj.GetComponent<GarbezaSceneConfig>();
            if (null != sceneConfig) {
                foreach (var parts in sceneConfig.objLists) {
	                // Each scene object needs a child named PartsRoot carrying a
	                // MirabexUIPartsRootManager; objects without one are skipped.
	                var prefabRoot = GarbezaUIUtility.FindChildRecursively(parts.Value.transform, "PartsRoot");
                    if (null != prefabRoot) {
                        var partsRoot = prefabRoot.GetComponent<MirabexUIPartsRootManager>();
                        if (null != partsRoot) {
                            partsRoot.StartUpInit(true);
                            // Stored under the scene config's own key; the top menu methods look
                            // up the HomeTitle key here.
                            PartsRootDictionary.Add(parts.Key, partsRoot);
                        }
                    }
                }
            }
        }

    }

	public void SetGlobalMenuDelegate(){

		var GlobalMenu = GlobalMenuFactory.instance ;
		
		if( GlobalMenu != null ){
			
			// Any global menu button tap tears down this screen's parts.
			GlobalMenu.ButtonTappedDelegate = DestroyUIPrefabInstance;
			
		}
	}

	public void SetGlobalSlideMessage(){
		
		var GlobalMenu = GlobalMenuFactory.instance;

		if (GlobalMenu != null) {
			
			GlobalMenu.SetSlideMenuTextId("quest_scroll_03");
		}
	}

    public  void   ShowPrefab(PrefabName name, int PrefabNumber = 0)                            {

		string searchKey = name.ToString();
		
		// The key is the enum name plus "_N" when N is positive: (QuestChapterList, 2) gives
		// "QuestChapterList_2", and 0 gives "QuestChapterList". Unknown keys are ignored.
		if( 0 < PrefabNumber ) { searchKey = searchKey + "_" + PrefabNumber.ToString() ; }

        if (PartsRootDictionary.ContainsKey(searchKey)) {

			PartsRootDictionary[searchKey].SetActive( true );
			PartsRootDictionary[searchKey].PlaySpritesAnimation( false );

        }
    }

    public  void   HidePrefab(PrefabName name, int PrefabNumber = 0)                            {

		string searchKey = name.ToString();
		
		if( 0 < PrefabNumber ) { searchKey = searchKey + "_" + PrefabNumber.ToString() ; }

        if (PartsRootDictionary.ContainsKey(searchKey))        {
            PartsRootDictionary[searchKey].SetActive(false);

        }
    }


    /// <summary>
    /// スワイプに必要な初期値、配列計算を行う
    /// </summary>
    public  void   SetSlideObject()                                 {

    	// Adds a new slide manager component on each call.
    	SlideManager = this.gameObject.AddComponent<MirabexUISlideManager>();

		// Boards are registered from the last chapter down to the first, the same order in which
		// ShowQuest places them.
		for( int i = QuestNum; i >= 1; i-- ){

			string instanceName = PrefabName.QuestChapterList + "_" + i;

			if( PartsRootDictionary.ContainsKey(instanceName) ){
				
				SlideManager.SetSlideObject( PartsRootDictionary[instanceName].gameObject );
			}
		}

		SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		SlideManager.ListStartPosition = LIST_START_POSITION;
		SlideManager.ListEndPosition = LIST_END_POSITION;

		// Sliding stays off when the column fits, using the same test that decides on the scroll
		// bar.
		SlideManager.canSlide = this.CheckCanSlide();
	}

	public bool CheckCanSlide(){

		// With at least one chapter, "QuestChapterList_1" must be in PartsRootDictionary, or the
		// indexer throws KeyNotFoundException.
		if( QuestNum < 1 ) { return false;}

		string instanceName = PrefabName.QuestChapterList + "_" + 1;
		UnityEngine.Vector3 listBoardSize = (UnityEngine.Vector3)PartsRootDictionary[instanceName].GetUIParts("ListBoard").GetPartsSize();
		float LIST_OFFSET_PER_INDEX = LIST_OFFSET - listBoardSize.y;

		float barMoveSize = LIST_OFFSET_PER_INDEX * (QuestNum -1 ) + listBoardSize.y * (QuestNum -1);
		// Same ratio as in FuncInitialize; with one chapter barMoveSize is 0, and a positive
		// numerator over 0 gives infinity, so the method returns false.
		float barSizeRate = (LIST_START_POSITION - LIST_END_POSITION + listBoardSize.y/2) / barMoveSize;

		if (1 <= barSizeRate) {
			return false;
		}
		return true;
	}

    public  void   SetTopMenuSwitchButton()                         {
    	
    	string searchName = AttachedPrefabName.HomeTitle.ToString();
    	if( PartsRootDictionary.ContainsKey(searchName) ){

    		PartsRootDictionary[searchName].SetActiveSpecifiedObject("SystemButton", true);
    		PartsRootDictionary[searchName].SetActiveSpecifiedObject("SystemButtonBg", true);

    		var button = PartsRootDictionary[searchName].GetButtonComponent("SystemButton");

    		if( button != null ){
    			// The switch button leads to the event chapter list.
    			button.OnTapDelegate = TappedTopMenuSwitchButton;
    		}
    	}
    }

    public  void   TappedTopMenuSwitchButton(GameObject obj)        {

        Toolbox.UIManager.SetNextScreen("ScreenEventQuestChapterList", this.DestroyUIPrefabInstance, null, false, true);

    }

    public  void   SetTopMenuSwitchButtonText()                     { 

    	string searchName = AttachedPrefabName.HomeTitle.ToString();
    	if( PartsRootDictionary.ContainsKey(searchName) ){
            PartsRootDictionary[searchName].SetActiveSpecifiedObject("SystemButtonText", true);
    		PartsRootDictionary[searchName].SetChildTextId("SystemButtonText", "screen_questchapterlist01");
    		PartsRootDictionary[searchName].GetUIParts("SystemButton").Sprite.spriteName = "system_button_ev";
        }

    }

    public  void   SetTopMenuButtonText()                           {

    	string searchName = AttachedPrefabName.HomeTitle.ToString();
    	if( PartsRootDictionary.ContainsKey(searchName) ){
            PartsRootDictionary[searchName].SetChildTextId("TitleText", "screen_questchapterlist_title01");

        }
    }

    public  void   SetTopMenuBackButton()                           {
    	
    	string searchName = AttachedPrefabName.HomeTitle.ToString();
    	if( PartsRootDictionary.ContainsKey(searchName) ){

    		var button = PartsRootDictionary[searchName].GetButtonComponent("BackButton");

    		if( button != null ){
    			button.OnTapDelegate = TappedTopMenuBackButton;
    		}
    	}
    }

    public  void   TappedTopMenuBackButton(UnityEngine.GameObject gameObject)        {

        // Back returns to the quest top screen with the same cleanup callback.
        Toolbox.UIManager.SetNextScreen("ScreenQuestTop", this.DestroyUIPrefabInstance, null, false, true);
    }

    public  void   ShowQuest()                          {

        for (int i = QuestNum; i >= 1; i--) {
	    	
	    	string instanceName = PrefabName.QuestChapterList + "_" + i;
	    	
	    	if( PartsRootDictionary.ContainsKey(instanceName) ){
	    		
	    		// Board i sits LIST_OFFSET * (QuestNum - i) below LIST_START_POSITION; with 3
	    		// chapters, boards 3, 2 and 1 get y = 200, 60 and -80.
	    		PartsRootDictionary[instanceName].transform.localPosition = 
	    			new Vector2(0, LIST_START_POSITION - (LIST_OFFSET * (QuestNum - 1 - (i-1) )));
	    		
	    		PartsRootDictionary[instanceName].SetChildText("ListBoardText1", QuestList[i].ChapterName);

                // The second text line keeps the prefab's own text when the comment is empty.
                if (QuestList[i].Comment != string.Empty)
                {
                    PartsRootDictionary[instanceName].SetChildText("ListBoardText2", QuestList[i].Comment);
                }
	    		
	    		QuestProgressType progress = QuestList[i].GetQuestProgressType();
	    		
	    		// Clear and New swap the badge sprite, Checked hides the badge, and any other
	    		// value leaves the badge as the prefab has it.
	    		switch (progress)
	    		{
	    			case QuestProgressType.Clear:
	    				PartsRootDictionary[instanceName].GetUIParts("ListBoardNew").Sprite.spriteName = "list_clear";
	    				break;
	    			case QuestProgressType.Checked:
	    				PartsRootDictionary[instanceName].SetActiveSpecifiedObject("ListBoardNew", false);
	    				break;
	    			case QuestProgressType.New:
	    				PartsRootDictionary[instanceName].GetUIParts("ListBoardNew").Sprite.spriteName = "list_new";
	    				break;
	    			default:
	    				break;
	    		}
	    		
	    		// Button 有効化
	    		GarbezaUICommonButton button = PartsRootDictionary[instanceName].GetButtonComponent("ListBoard");
	    		if ( null != button) {
	    			button.OnTapDelegate = TappedQuestList;
	    		}
	    		
	    		
	    		// The board is shown only after its text, badge and tap handler are set.
	    		PartsRootDictionary[instanceName].SetActive(true);

	    	}
	    	
        }
    }
    
    private void TappedQuestList(GameObject obj) {
    	
    	// The tapped object's parent must carry the parts root manager; otherwise the tap does
    	// nothing.
    	MirabexUIPartsRootManager rootManager = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
    	
    	if (null != rootManager) {
    		// The number taken from the root's name is used as the QuestList key, so it must match
    		// the index i the board was filled with in ShowQuest.
    		int rootManagerNum = MirabexUIUtility.ExtractNameToInt(rootManager.GetName());
    		
    		int selectChaperNum = (int)QuestList[rootManagerNum].ChapterId;
    		
    		// The selected chapter is stored in UserStatus before the screen change.
    		UserStatus.SelectQuestChapterId = selectChaperNum;
	    		
    		Toolbox.UIManager.SetNextScreen("ScreenQuestList", this.DestroyUIPrefabInstance, null, false, true);
    	}
    	
    	
    }
    
}
