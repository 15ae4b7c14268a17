/*
 * Builds a vertical menu of seven rows, each leading to another screen, and tears it down again
 * when the screen is left. FuncInitialize creates the row prefabs and gathers the scene-attached
 * title and background into PartsRootDictionary, the one map every other method reads. The code
 * looks up rows by the keys characterList_1 to characterList_7. It labels, positions and wires the
 * rows to TappedMenuList, shows a new-character badge on row 2, and adds a slide manager. When the
 * rows overflow the visible span it also adds a scroll bar. DestroyUIPrefabInstance is hooked to
 * the global menu and to each screen change, and undoes all of this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenBoxMenu : ScreenControllerBase
{
    public enum AttachedPrefabName
    {
        HomeBg,        //　ホーム背景

        HomeTitle,     //　タイトル
    }

    public enum PrefabName
    {
        characterList, //  ボックスメニュー
    }
    
    /// <summary> 一律アンカーの取得 </summary>
    private GameObject anchorObj;
    /// <summary>
    /// Replaced by a fresh component in SetSlideObject; FuncInitialize assigns its scrollRate only
    /// after that call, and DestroyUIPrefabInstance turns its sliding off.
    /// </summary>
    public  MirabexUISlideManager      SlideManager;
    
    /// <summary>
    /// Every UI part the screen touches: created rows under characterList_N, scene-attached parts
    /// under their config key. Dictionary.Add throws on a repeated key, so teardown replaces the
    /// map rather than reusing it.
    /// </summary>
    Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Parameters per prefab to create; characterList gets num = 7, which the row lookups by
    /// characterList_1 to characterList_7 depend on.
    /// </summary>
    Dictionary<ScreenBoxMenu.PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<ScreenBoxMenu.PrefabName, Dictionary<string, float>>();
    
    const string SCREEN_NAME = "ScreenBoxMenu_screen";
    
    /// <summary> メニューの名前リスト </summary>
    List<string> menuNameList = new List<string>();
    /// <summary> メニューのリンクリスト </summary>
    List<string> menuLinkList = new List<string>();
    
	/// <summary>
	/// These values equal the menu positions that TappedMenuList stores in
	/// UserStatus.SelectedBoxMenuIndex. For example, EvolveItem = 3 matches the ScreenEvolveItem
	/// link at position 3, and DeckChange = 6 matches ScreenDeckChange at 6.
	/// </summary>
	public enum SelectedBoxMenu
	{
		Catalog			= 0,
		CharacterBox	= 1,
		Sale			= 2,
		EvolveItem		= 3,
		Evolution		= 4,
		Compose         = 5,
        DeckChange      = 6,
	}
	
    /// <summary> メニュー数 </summary>
    readonly int MENU_NUM = 7;
    /// <summary> バッジの最大数 </summary>
    readonly int MAX_BADGE_NUM = 99;
    
    /// <summary> リストの開始位置 </summary>
    readonly float LIST_START_POSITION = 200f;
    /// <summary> リストの終了位置 </summary>
    readonly float LIST_END_POSITION = -200f - GarbezaUIResolution.differenceScreenHeight;
    /// <summary> リストの間隔 </summary>
    readonly float LIST_OFFSET = 140f;
    
    /// <summary>
	/// Prefabの初期化設定をセットする.
	/// </summary>
    public void SetPrefabInitParams()
    {
        // The num of 7 is passed to MirabexUIUtility.CreateUIPrefabInstance. Add throws if this
        // runs twice unless DestroyUIPrefabInstance has replaced the map in between.
        this.PartsRootInitInfo.Add(ScreenBoxMenu.PrefabName.characterList, new Dictionary<string, float> { {"num", (float)MENU_NUM}});
    }

    /// <summary>
    /// 更新処理を記述する
    /// </summary>
    public override bool FuncInitialize()
    {
        // Order matters: parts must exist before labels, badges and sliding use them.
        // MakeMenuNameList must also precede ShowMenu, which indexes its lists.
        CreateUIPrefabInstance();
        
        SetScreenAttachedPrefabsPartsRoot();
        
        SetGlobalMenuDelegate();
        SetGlobalSlideMessage();
        SetTopMenuButtonText();
        SetTopMenuBackButton();
        SetTopMenuSwitchButtonVisible();
        
        MakeMenuNameList();
        ShowMenu();
        
        // Runs after ShowMenu because ShowMenu hides every badge; in the other order the badge
        // would be hidden again.
        SetNewCharacterNum();
        
        // Creates SlideManager, so the scrollRate assignment below needs this call to come first.
        SetSlideObject();
        string tempBoxObjName = ScreenBoxMenu.PrefabName.characterList +"_1";
        if (PartsRootDictionary.ContainsKey(tempBoxObjName))
        {
            // Row height h is taken from row 1's ListBoard; the scroll math below assumes all rows
            // share it.
            var size = (Vector3)PartsRootDictionary[tempBoxObjName].GetUIParts("ListBoard").GetPartsSize();
            
            // Top edge of the list: start position plus half a row, e.g. 200 + 50 = 250 for h =
            // 100.
            float scrollbarStart = LIST_START_POSITION + size.y / 2;
            
            // calcSize = (140 - h)*6 + h*6 always reduces to 6*140 = 840, the distance from the
            // top row to the bottom row. barSize is the visible span (400 + differenceScreenHeight
            // + h/2) over that distance; for example, h = 100 with no height difference gives
            // 450/840 ≈ 0.54.
            float calcAlignment = LIST_OFFSET - size.y;
            float calcSize      = calcAlignment * (MENU_NUM - 1) + size.y * (MENU_NUM - 1);
            
            float barSize = (LIST_START_POSITION - LIST_END_POSITION + size.y / 2) / calcSize;
            
            // A bar is made only when the rows do not all fit; CheckCanSlide applies the same test
            // to enable sliding.
            if(barSize < 1.0f)
            {
                GameObject obj = Toolbox.UIManager.GetPanel("GUI");
                if (obj != null)
                {
                    anchorObj = GarbezaUIUtility.AddChild(obj);
                    UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
                    // Anchored to the top of the screen; runOnlyOnce makes the anchor position it
                    // a single time.
                    anchor.side     = UIAnchor.Side.Top;
                    anchor.runOnlyOnce = true;
                    
                    var scrollBar = MirabexCommonScrollbar.Create(anchorObj);
                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
                    
                    // Placed relative to the top anchor: with h = 100 the bar sits at y = 250 -
                    // 480 = -230.
                    scrollBar.transform.localPosition = new Vector3(280f, scrollbarStart - 480, 0f);
                    // Track length is the visible span plus one full row, and the thumb is that
                    // length times barSize. For h = 100 and no height difference this gives 500
                    // and (int)267.86 = 267.
                    scrollBar.SetBarSize(
                        (int)(LIST_START_POSITION - LIST_END_POSITION + size.y),
                        (int)((LIST_START_POSITION - LIST_END_POSITION + size.y) * barSize)
                    );
                    
                    // Maps the slide position to a 0 to 1 rate over the overflow 840 - (400 +
                    // differenceScreenHeight). For example, 440: pos 220 gives 0.5, and anything
                    // past 440 clamps to 1.
                    SlideManager.scrollRate = ( pos ) => {
                        float calcStartPos = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
                        float calcPos      = ( pos ) / calcStartPos;
                        scrollBar.SetRate( Mathf.Clamp(calcPos, 0, 1.0f) );
                    };
                    
                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }
        
        return true;
    }
    
    
    /// <summary>
    /// メニューの名前リスト作成
    /// </summary>
    private void MakeMenuNameList()
    {
        // Both lists are written top-down and then reversed, so index listIndex - 1 serves row
        // characterList_N. After reversal, index 6 holds screen_boxmenu_02 with ScreenDeckChange,
        // and index 3 holds screen_boxmenu_05 with ScreenEvolveItem. Entries are appended, so this
        // expects to run once on empty lists.
        menuNameList.Add("screen_boxmenu_02");
        menuNameList.Add("screen_boxmenu_03");
        menuNameList.Add("screen_boxmenu_04");
        menuNameList.Add("screen_boxmenu_05");
        menuNameList.Add("screen_boxmenu_06");
        menuNameList.Add("screen_boxmenu_07");
        menuNameList.Add("screen_boxmenu_08");
        
        menuNameList.Reverse();
        
        menuLinkList.Add("ScreenDeckChange");
        menuLinkList.Add("ScreenCharacterBox");
        menuLinkList.Add("ScreenCharacterBox");
        menuLinkList.Add("ScreenEvolveItem");
        menuLinkList.Add("ScreenCharacterBox");
        menuLinkList.Add("ScreenCharacterBox");
        menuLinkList.Add("ScreenCharacterBox");
        
        menuLinkList.Reverse();
    }
    
    
    /// <summary>
    /// 新規取得キャラ数の設定
    /// </summary>
    private void SetNewCharacterNum()
    {
        // 新規取得キャラ数の取得
        var userData   = Mirabex.Data.UserCharacter;
        var characters = userData.CharacterList;
        var newCount   = 0;
        
        // Counts characters flagged as new; an empty list leaves the count at 0, and no badge is
        // shown.
        foreach (var character in characters) {
            if(character.IsNew) {
                newCount++;
            }
        }
        
        if(0 < newCount) {
            
            // The badge shows at most 99; for example, 150 new characters display as 99.
            if(MAX_BADGE_NUM < newCount) {
                newCount = MAX_BADGE_NUM;
            }

            // Only row 2 carries the badge, and it is indexed directly, so that row must exist.
            var tempBoxObjName = ScreenBoxMenu.PrefabName.characterList.ToString() + "_2";
            PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("badge", true);
            PartsRootDictionary[tempBoxObjName].SetChildText("badgeText", newCount.ToString());
        }
    }
    
    
    /// <summary>
	/// 各種登録ライブラリUIパーツのセット.
	/// シーンデータ内にアタッチされているプレハブのListを取得する
	/// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // GameObject.Find returns only an active object with this name. If it or its config is
        // absent, no attached parts are registered, and the HomeTitle setup methods do nothing.
        var prefabsRoot = GameObject.Find(SCREEN_NAME);
        
        if (prefabsRoot != null) {
            var config = prefabsRoot.GetComponent<GarbezaSceneConfig>();
            
            if (config != null) {
                foreach (var obj in config.objLists) {
                    // Each attached prefab's PartsRoot descendant is initialised and stored under
                    // its config key; the title methods look up the key HomeTitle here.
                    var child = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
                    
                    if (child != null) {
                        var prm = child.GetComponent<MirabexUIPartsRootManager>();
                        
                        if (prm != null) {
                            prm.StartUpInit(true);
                            this.PartsRootDictionary.Add(obj.Key, prm);
                        }
                    }
                }
            }
        }
    }
    
    
    /// <summary>
    /// ハンターリストメニューの表示
    /// </summary>
    public void ShowMenu()
    {
        // Row N goes to y = 200 - 140*(7 - N), so row 7 sits at 200, row 2 at -500 and row 1 at
        // -640; higher numbers sit higher.
        for (int listIndex = MENU_NUM; listIndex >= 1 ; --listIndex) {
            string tempBoxObjName = ScreenBoxMenu.PrefabName.characterList.ToString() +"_"+ listIndex.ToString();
            if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
                PartsRootDictionary[tempBoxObjName].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * (MENU_NUM - 1 - (listIndex - 1)));
                
                PartsRootDictionary[tempBoxObjName].SetChildTextId("UILabel", menuNameList[listIndex - 1]);
                // Badges start hidden; SetNewCharacterNum may show row 2's afterwards.
                PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("badge", false);
                
                GarbezaUICommonButton prefabMenu = PartsRootDictionary[tempBoxObjName].GetButtonComponent("ListBoard");
                if (prefabMenu != null) {
                    // Every row's tap goes to TappedMenuList, which finds the row from its parts
                    // root name.
                    prefabMenu.OnTapDelegate = TappedMenuList;
                }
            }
        }
        
        // Rows are shown only after all are placed and labelled. This loop indexes without a key
        // check, so all seven rows must exist.
        for (int listIndex = MENU_NUM; listIndex >= 1 ; --listIndex) {
            string tempBoxObjName = ScreenBoxMenu.PrefabName.characterList.ToString() +"_"+ listIndex.ToString();
            
            PartsRootDictionary[tempBoxObjName].SetActive(true);
        }
    }
    
    
    /// <summary>
    /// Prefabの読み込みとインスタンス生成処理
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // 生成するUIPrefabの初期化
        SetPrefabInitParams();
        
        // Dictionaryのキーの配列を生成
        PrefabName[] prefabList = this.PartsRootInitInfo.Keys.ToArray();
        
        // Each entry's name and parameters go to the utility together with PartsRootDictionary,
        // which the row lookups then read.
        foreach (var prefabName in prefabList) {
            var tempPrefabName = prefabName.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(tempPrefabName, this.PartsRootInitInfo[prefabName], this.PartsRootDictionary, false);
        }

    }
    
    /// <summary>
    /// プレハブのインスタンスを削除
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // Sliding stops before the objects it moves are destroyed.
        this.SlideManager.canSlide = false;
        
        foreach (var obj in this.PartsRootDictionary) {
            obj.Value.DestroyUIObject();
        }
        // Fresh maps let a later FuncInitialize Add the same keys again without a duplicate-key
        // exception.
        this.PartsRootDictionary        = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo          = new Dictionary<ScreenBoxMenu.PrefabName, Dictionary<string, float>>();
        
        // Removes the scroll bar's anchor, which exists only when a bar was made.
        if(anchorObj != null) Destroy(anchorObj);
    }
    
    /// <summary>
    /// コールバックの設定
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory gbMenuFct = GlobalMenuFactory.instance;
        
        if (gbMenuFct != null) {
            // Any global menu button tap tears this screen's UI down first.
            gbMenuFct.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory gbMenuFct = GlobalMenuFactory.instance;
        
        if (gbMenuFct != null) {
            gbMenuFct.SetSlideMenuTextId("yankee_scroll_01");
        }
    }
    
    /// <summary>
    /// トップメニューのテキストをセット
    /// </summary>
    public void SetTopMenuButtonText()
    {
        // トップメニューのテキストをセット
        string tempBoxObjName = ScreenBoxMenu.AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            PartsRootDictionary[tempBoxObjName].SetChildTextId("TitleText", "screen_boxmenu_01");
        }
    }
    
    /// <summary>
    /// タイトルバック処理
    /// </summary>
    public void SetTopMenuBackButton()
    {
        string tempBoxObjName = ScreenBoxMenu.AttachedPrefabName.HomeTitle.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            GarbezaUICommonButton prefabBackButton = PartsRootDictionary[tempBoxObjName].GetButtonComponent("BackButton");
            
            if (prefabBackButton != null) {
                prefabBackButton.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }
    
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Leaves for ScreenHome, passing the teardown as the callback.
        Toolbox.UIManager.SetNextScreen("ScreenHome", DestroyUIPrefabInstance, null, true, false);
    }
    
    /// <summary>
    /// 画面切り替えボタンを表示しない
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        string tempBoxObjName = ScreenBoxMenu.AttachedPrefabName.HomeTitle.ToString();
        
        if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
            PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("SystemButton",   false);
            PartsRootDictionary[tempBoxObjName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }
    
    /// <summary>
    /// スライドさせるオブジェクトの設定
    /// </summary>
    public void SetSlideObject()
    {
        // AddComponent adds a new manager on each call, and the public field now refers to it.
        this.SlideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
        
        // Rows are registered from 7 down to 1, and any row that was not created is skipped.
        for (int listIndex = MENU_NUM; listIndex >= 1 ; --listIndex) {
            string tempBoxObjName = ScreenBoxMenu.PrefabName.characterList.ToString() +"_"+ listIndex.ToString();
            if (PartsRootDictionary.ContainsKey(tempBoxObjName)) {
                SlideManager.SetSlideObject(PartsRootDictionary[tempBoxObjName].gameObject);
            }
        }

        SlideManager.SlideMode         = MirabexUISlideManager.SlideMethod.Vertical;
        SlideManager.ListStartPosition = LIST_START_POSITION;
        SlideManager.ListEndPosition   = LIST_END_POSITION;
        // Sliding is enabled only when the rows overflow the visible span.
        SlideManager.canSlide          = CheckCanSlide();
    }
    
    
    /// <summary>
    /// スライダーを表示するのか判定
    /// </summary>
    public bool CheckCanSlide()
    {
        string tempBoxObjName = ScreenBoxMenu.PrefabName.characterList.ToString() +"_1";
        
        // Same formula as FuncInitialize: barSize = (400 + differenceScreenHeight + h/2) / 840.
        // For example, a height difference of 400 with h = 100 gives 850/840 ≥ 1, so the list fits
        // and sliding stays off.
        var size = (Vector3)PartsRootDictionary[tempBoxObjName].GetUIParts("ListBoard").GetPartsSize();
        
        float calcAlignment = LIST_OFFSET - size.y;
        float calcSize      = calcAlignment * (MENU_NUM - 1) + size.y * (MENU_NUM - 1);
        
        float barSize = (LIST_START_POSITION - LIST_END_POSITION + size.y / 2) / calcSize;
        
        if(1.0f <= barSize) {
            return false;
        }
        
        return true;
    }
    
    
    /// <summary>
    /// メニューの詳細画面へ
    /// </summary>
    private void TappedMenuList(GameObject obj)
    {
        // The tapped object is the row's ListBoard; its parent holds the row's parts manager,
        // whose name carries the row number.
        var prefabRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
        
        if (prefabRoot != null) {
            
            // The number N taken from the row name selects index N - 1. If it yields 4, index 3 is
            // stored, which is EvolveItem and links to ScreenEvolveItem.
            var selectedIndex = MirabexUIUtility.ExtractNameToInt(prefabRoot.GetName()) as int?;
            
            Mirabex.Data.UserStatus.SelectedBoxMenuIndex = selectedIndex.GetValueOrDefault() - 1;
            
            // ScreenDeckChange and ScreenCharacterBox open with the flags true, false; every other
            // link, here only ScreenEvolveItem, opens with false, true.
            if (menuLinkList[selectedIndex.GetValueOrDefault() - 1] == "ScreenDeckChange")
            {
                Toolbox.UIManager.SetNextScreen(menuLinkList[selectedIndex.GetValueOrDefault() - 1], DestroyUIPrefabInstance, null, true, false);
            }
            else if (menuLinkList[selectedIndex.GetValueOrDefault() - 1] == "ScreenCharacterBox")
            {
                Toolbox.UIManager.SetNextScreen(menuLinkList[selectedIndex.GetValueOrDefault() - 1], DestroyUIPrefabInstance, null, true, false);
            }
            else
            {
                Toolbox.UIManager.SetNextScreen(menuLinkList[selectedIndex.GetValueOrDefault() - 1], DestroyUIPrefabInstance, null, false, true);
            }
        }
    }
}
