/*
 * Drives a three-level help browser: a list of large categories, a list of middle categories for
 * the chosen large one, and a detail window for the chosen middle one. FuncInitialize builds the
 * vertical slide manager and scroll bar, creates and shows the large list, and wires the title bar
 * and global menu. Tapping a list row hides the current level and builds the next one. The back
 * button or detail OK button steps back one level, while selectedLarge and showDetail record which
 * level is showing. Every list and window is a prefab instance kept in a name-keyed dictionary,
 * and its text comes from SystemText keys built by format strings.
 */
using UnityEngine;
using System.Collections.Generic;
//--------------------------------------------
// ヘルプメニュー
//--------------------------------------------
public class ScreenHelpMenu : ScreenControllerBase
{
    public enum PrefabName
    {
        HelpLargeList,
        HelpMiddleList,
        HelpWindow,
    }
    public enum AttachedPrefabName
    {
        HomeBg,
        HomeTitle,
    }

    /// <summary>
    /// Holds the scene's already-attached prefabs (for example HomeTitle), keyed by their
    /// sceneConfig name. SetScreenAttachedPrefabsPartsRoot fills it, and DestroyUIPrefabInstance
    /// destroys them and replaces the dictionary.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Creation settings for the most recent prefab build. CreateDictionary and CreateDetail
    /// replace the whole dictionary each time rather than adding to it.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    
    // アタッチフレーム名
    private readonly string SCREEN_NAME = "ScreenHelpMenu_screen";

    // ディスプレイサイズ基準値
    private const float LIST_START_POSITION = -250.0f;

    // ディスプレイサイズ基準値
    private const float LIST_PAGESIZE       = 500.0f;     // 1ページのサイズ
    private const float LIST_OFFSET         = 140.0f;      // スライドオフセット

    //システム基準値 - 大カテゴリ
    private const string LARGE_CATEGORY     = "help_class_lage{0:D2}";      // helpText_xml 大カテゴリ文言
    /// <summary>
    /// CreateCategoryList probes indices 1 to LARGE_MAX - 1, so 1 to 19; with index 7 the key is
    /// "help_class_lage07".
    /// </summary>
    private const int LARGE_MAX             = 20;                           // 大カテゴリ数

    //システム基準値 - 中カテゴリ
    private const string LABEL_PARTS_NAME   = "UILabel";                    // ラベルパーツ名
    private const string MIDDLE_CATEGORY    = "help_class_middle{0}{1:D2}"; // helpText_xml 中カテゴリ文言
    private const int MIDDLE_MAX            = 20;                           // 中カテゴリ数

    //システム基準値 - 詳細
    private const string DETAIL             = "help_detail{0}{1:D2}";   // helpText_xml 詳細文言
    private const string DETAIL_TEXT_PARTS_NAME = "helpText";            // 詳細テキストパーツ名
    private const string DETAIL_TITLE_PARTS_NAME = "titleText";          // 詳細タイトルパーツ名
    private const string DETAIL_BUTTON_PARTS_NAME = "ButtonOk";          // 詳細戻るボタンパーツ名

    private MirabexUISlideManager slideManager;    //スライド管理
    private MirabexCommonScrollbar scrollBar;      //スクロールバー

    private float scrollRange = 0;          //スクロールバー範囲

    /// <summary>
    /// These dictionaries are static, so they are shared by every instance of the screen. Each
    /// Create or Destroy method replaces them with a new dictionary rather than clearing them.
    /// </summary>
    static Dictionary<string, MirabexUIPartsRootManager> largeDictionary = new Dictionary<string, MirabexUIPartsRootManager>();        // 大項目
    List<KeyValuePair<int, string>> largeCategoryList;
    /// <summary>
    /// 0 means the large list is showing. Category keys start at 1, so any nonzero value is a
    /// chosen large category, and MiddleFormat reads it.
    /// </summary>
    int selectedLarge = 0;

    static Dictionary<string, MirabexUIPartsRootManager> middleDictionary = new Dictionary<string, MirabexUIPartsRootManager>();        // 中項目
    List<KeyValuePair<int, string>> middleCategoryList;

    static Dictionary<string, MirabexUIPartsRootManager> detailDictionary = new Dictionary<string, MirabexUIPartsRootManager>();        // 詳細

    /// <summary>
    /// Set by ShowDetail and cleared by DestroyDetail. While true, back goes to the middle list and
    /// middle-row taps are ignored.
    /// </summary>
    bool showDetail = false;    // 詳細表示するか。


    /// <summary>
    /// Full track length in pixels handed to the scroll bar. ShowCategory scales the thumb from
    /// this value.
    /// </summary>
    float scrollBarSize = 640.0f;

    //初期化呼出
    public override bool FuncInitialize()
    {

        //スライドマネージャーを初期化
        CreateSlideManager();


		// The slide manager must already exist, because ShowLargeCategory feeds it rows and
		// MakeScrollBar sets its scrollRate. The attached-prefab dictionary must be filled before
		// the SetTopMenu calls below read the HomeTitle entry.
		CreateLargeCategory();
        SetScreenAttachedPrefabsPartsRoot();
        SetGlobalMenuDelegate();
        SetGlobalSlideMessage();

        SetTopMenuBackButton();
        SetTopMenuButtonText();
        SetTopMenuSwitchButtonVisible();

        ShowLargeCategory(true);

        return true;
    }

    /// <summary>
    /// シーン上にアタッチされているPartsRootを管理し、初回起動に適切な設定を行っていく
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {

        // If the frame, its GarbezaSceneConfig or a PartsRoot child is missing, that entry is
        // skipped. The dictionary may stay empty, and then the title-bar setup methods do nothing.
        GameObject screen = GameObject.Find(SCREEN_NAME);

        if (screen != null)
        {
            GarbezaSceneConfig sceneConfig = screen.GetComponent<GarbezaSceneConfig>();
            if (sceneConfig != null)
            {
                foreach (var item in sceneConfig.objLists)
                {
                    Transform parts = GarbezaUIUtility.FindChildRecursively(item.Value.transform, "PartsRoot");
                    if(parts != null)
                    {
                        var comp = parts.GetComponent<MirabexUIPartsRootManager>();
                        if (comp != null)
                        {
                            comp.StartUpInit(true);
                            // Dictionary.Add throws on a key already present. Filling works once
                            // per dictionary, and DestroyUIPrefabInstance supplies a fresh one.
                            PartsRootDictionary.Add(item.Key, comp);
                        }
                    }
                }
            }
        }
    }

    //すべてのグロバルメニューの戻るボタンにハンドラを設定
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory global = GlobalMenuFactory.instance;
        if(global != null)
        {
            // Any global menu button tap tears down this screen's prefabs through
            // DestroyUIPrefabInstance.
            global.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }

    //すべてのグロバルメニューのスライドテキストを切替
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory global = GlobalMenuFactory.instance;
        if (global != null)
        {
            global.SetSlideMenuTextId("other_scroll_03");
        }
    }

    // トップメニューの戻るボタンにハンドラを設定
    public void SetTopMenuBackButton()
    {
        string key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// Steps back one level. From detail it returns to the middle list. From the large list
    /// (selectedLarge == 0) it leaves for ScreenHelp and destroys everything. From the middle list
    /// it destroys the middle rows and reshows the large list.
    /// </summary>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {

		if (showDetail)
        {
			TappedDetailButton ();
		}else if (selectedLarge == 0)
        {
            Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance);
		} else
        {
			DestroyMiddleInstance ();
			ShowLargeCategory(true);
            selectedLarge = 0;
		}
    }
    
    // トップメニューのタイトル文言を設定
    public void SetTopMenuButtonText()
    {
        string key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetChildTextId("TitleText", "screen_helpmenu_01");
        }
    }
    
	// トップメニューの切替ボタンを非表示
    public void SetTopMenuSwitchButtonVisible()
    {
        string key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /// <summary>
    /// プレファブの削除
    /// </summary>
    private void DestroyUIPrefabInstance()
    {
        // Teardown order: attached prefabs, then detail, middle and large instances. The three
        // Destroy methods only walk their current dictionaries, so levels never built are skipped.
        foreach (var item in PartsRootDictionary)
        {
            item.Value.DestroyUIObject();
        }
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

		DestroyDetail();
		DestroyMiddleInstance();
		DestroyLargeInstance();

    }

    /// <summary>
    /// スワイプカテゴリメニューの初期設定
    /// </summary>
    private void CreateSlideManager()
    {

        //スライドマネージャー
        slideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
        // With aspectRateY = 1 the end position is -250 - 500 = -750, and both enable positions
        // are -250 - 250 = -500.
        slideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
        slideManager.ListStartPosition = LIST_START_POSITION;
        slideManager.ListEndPosition = LIST_START_POSITION - LIST_PAGESIZE * GarbezaUIResolution.aspectRateY;
        slideManager.ListEnableStartPosition = LIST_START_POSITION - LIST_PAGESIZE * GarbezaUIResolution.aspectRateY / 2f;
        slideManager.ListEnableEndPosition = LIST_START_POSITION - LIST_PAGESIZE * GarbezaUIResolution.aspectRateY / 2f;

        //スクロールバーの生成
        MakeScrollBar();
    }

    /// <summary>
    /// スワイプカテゴリの表示範囲から、カテゴリ数が足りない場合はスライドできないようにする
    /// </summary>
    /// <param name="count">表示数</param>
	/// <returns>スライド可能か</returns>
    public bool CheckCanSlide(int count)
    {
        // Compares the distance from the first row to the last row with one page. With aspectRateY
        // = 1, 4 rows span 140 * 3 = 420, which is less than 500, so there is no sliding. 10 rows
        // span 1260, so sliding is allowed.
        if ((LIST_OFFSET * (count - 1)) < LIST_PAGESIZE * GarbezaUIResolution.aspectRateY)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// スクロールバーの生成
    /// </summary>
    public void MakeScrollBar()
    {
        GameObject p = Toolbox.UIManager.GetPanel("FrontGUI", false);

        if (p != null)
        {
            // Placed on the FrontGUI panel. If that panel is absent, no scroll bar is made and
            // scrollRate is never assigned.
            scrollBar = MirabexCommonScrollbar.Create( p, -1f, true );
            Toolbox.UIManager.AddObject("FrontGUI", scrollBar.gameObject, true, true);
            scrollBar.transform.localPosition = new Vector3(280f, 320f, 0f);
            scrollBar.SetBarSize( Mathf.FloorToInt( scrollBarSize ), 0 );
            // Maps the slide position onto 0..1 for the bar using scrollRange from ShowCategory.
            // For example, pos 345 with scrollRange 690 gives 0.5. Values outside the range are
            // clamped.
            slideManager.scrollRate = (float pos)=> {

                float rate = pos / scrollRange;
                rate = Mathf.Clamp(rate, 0f, 1f);
                scrollBar.SetRate(rate);

            };
        }
    }


	private delegate string SystemTextFormat(int index);

	/// <summary>
	/// ヘルプカテゴリ文言のキーを取得
	/// </summary>
	/// <param name="categoryList">設定先</param>
	/// <param name="categoryMax">見出し数</param>
	/// <param name="systemTextFormat">文字列生成メソッド</param>
	private void CreateCategoryList(List<KeyValuePair<int, string>> categoryList, int categoryMax, SystemTextFormat systemTextFormat ) {
		// Only keys whose text is non-empty become entries, so the list keeps its 1-based key in
		// Key and its order. Gaps in the text table shrink the list without renumbering the keys.
		for (int i = 1; i < categoryMax; i++)
		{
			string category = systemTextFormat(i);
			string text = Toolbox.SystemText.Get(category);
			if (text.Length > 0)
			{
				categoryList.Add(new KeyValuePair<int, string>(i, category));
			}
		}
	}

	/// <summary>
	/// ディクショナリを作成します
	/// </summary>
	/// <param name="dictionary">辞書</param>
	/// <param name="categoryList">初期化情報</param>
	/// <param name="prefabName">プレファブ名</param>
	private void CreateDictionary(Dictionary<string, MirabexUIPartsRootManager> dictionary, List<KeyValuePair<int, string>> categoryList, PrefabName prefabName)
	{
		if (categoryList.Count == 0) {
			return;
		}

		// Replaces the whole settings table, so only the prefab being built has an entry. "num"
		// asks for one instance per list entry.
		this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        // プレファブインスタンスの作成
		this.PartsRootInitInfo.Add(prefabName, new Dictionary<string, float>() {
			{ "loop", 1 },       // loop の有り無し
			{ "isClear", 0 },    // 開始と終了を自分で設定できるのでこのパラメータ使わない
			{ "startFrame", -1 },// プレイアニメーションの開始位置
			{ "endFrame", -1 },  // プレイアニメーションの終了位置
			{ "num", categoryList.Count },  // 生成数
		});

		MirabexUIUtility.CreateUIPrefabInstance ( prefabName.ToString(), PartsRootInitInfo[prefabName], dictionary, false);
	}

	/// <summary>
	/// ディクショナリのリストを初期化します
	/// </summary>
	private void SetDictionary (Dictionary<string, MirabexUIPartsRootManager> dictionary, List<KeyValuePair<int, string>> categoryList, System.Action<GameObject> tapDelegate)
    {
		if(categoryList.Count == 0)
        {
			return;
		}
        foreach (var item in dictionary)
        {
            MirabexUIPartsRootManager comp = item.Value;
            // The number in the instance name, minus one, is the zero-based row. It selects both
            // the Y position and the list entry, so names must run 1..count in list order. Row 3
            // (num 2) sits at -250 - 140 * 2 = -530.
            int num = MirabexUIUtility.ExtractNameToInt(comp.GetName()) - 1;
            comp.transform.localPosition = new Vector2(0, LIST_START_POSITION - (LIST_OFFSET * num)); // リストの位置を調整

			comp.SetChildTextId( LABEL_PARTS_NAME, categoryList[num].Value );
            GarbezaUICommonButton button = comp.GetButtonComponent("ListBoard");
            if (button != null)
            {
                button.OnTapDelegate = tapDelegate;
            }
        }
    }
   
    
    private void ShowCategory(Dictionary<string, MirabexUIPartsRootManager> dictionary, bool value = true)
    {
        // Clears the previous level's slide objects and disables sliding before anything else. A
        // hidden list therefore never stays attached to the slide manager.
        slideManager.RemoveSlideObject();
		slideManager.canSlide = false;

		if (dictionary.Count == 0) {
			scrollBar.gameObject.SetActive (false);
            return;
        }

		// スクロールバーのActive
		scrollBar.gameObject.SetActive (value);

        // Rows are placed in the array by their name number, so the slide manager receives them in
        // list order regardless of dictionary enumeration order.
        GameObject[] obj = new GameObject[dictionary.Count];
        foreach (var item in dictionary)
        {
            item.Value.SetActive(value);
            if (value == true)
            {
                int num = MirabexUIUtility.ExtractNameToInt(item.Value.GetName()) - 1;
                obj[num] = item.Value.gameObject;
            }
        }

        if (value == true)
        {
            // スライドさせるオブジェクトを管理クラスに教える
            for (int i = 0; i < obj.Length; i++)
            {
                slideManager.SetSlideObject(obj[i]);
            }

			slideManager.canSlide = CheckCanSlide(dictionary.Count);
			// With aspectRateY = 1 and 10 rows, count is 9. scrollRange is 1260 - 500 - 70 = 690,
			// and the thumb is floor(640 * 500 / 1260) = 253. A single row uses count 1 to avoid
			// dividing by zero.
			int count = dictionary.Count == 1 ? 1 : dictionary.Count - 1;
			this.scrollRange = LIST_OFFSET * count - LIST_PAGESIZE * GarbezaUIResolution.aspectRateY - 70f;
			scrollBar.SetBarSize( Mathf.FloorToInt(this.scrollBarSize), Mathf.FloorToInt( this.scrollBarSize * LIST_PAGESIZE * GarbezaUIResolution.aspectRateY / (LIST_OFFSET * count ) ) );
        }
    }

    /// <summary>
	/// 大カテゴリの作成
    /// </summary>
    private void CreateLargeCategory()
    {
        selectedLarge = 0;

		// Dictionary初期化
        largeDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        // Reset here so that rebuilding the large level starts from empty state.
        largeCategoryList = new List<KeyValuePair<int, string>>(); ;

		// カテゴリリストの取得
		CreateCategoryList(largeCategoryList, LARGE_MAX, LargeFormat);

        // プレファブインスタンスの作成
		CreateDictionary(largeDictionary, largeCategoryList, PrefabName.HelpLargeList);

        // プレファブインスタンスの中身を設定
		SetDictionary(largeDictionary, largeCategoryList, TappedLarge);
    }

	/// <summary>
	/// 大カテゴリインスタンスの削除
	/// </summary>
	private void DestroyLargeInstance()
	{
		// Sliding is switched off before the rows it moves are destroyed.
		this.slideManager.canSlide = false;

		foreach (var item in largeDictionary) {
			item.Value.DestroyUIObject();
		}
		largeCategoryList = new List<KeyValuePair<int, string>>();
		largeDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	}

    /// <summary>
	/// 大カテゴリの表示
    /// </summary>
    /// <param name="value">表示ON/OFF</param>
    private void ShowLargeCategory(bool value = true)
    {
        ShowCategory(largeDictionary, value);
    }

	/// <summary>
	/// 大カテゴリがタップされた
	/// </summary>
    private void TappedLarge(GameObject obj)
    {
        // The tap arrives on the row's ListBoard button. Its parent carries the parts-root manager
        // whose name gives the row index.
        MirabexUIPartsRootManager comp = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
        if (comp != null)
        {
            // 大カテゴリを非表示
            int categoryId = largeCategoryList[MirabexUIUtility.ExtractNameToInt(comp.GetName()) - 1].Key;
			// Must be set before CreateMiddleCategory, because MiddleFormat builds the middle keys
			// from this field. The large rows are only hidden, not destroyed, so back can reshow
			// them.
			selectedLarge = categoryId;
            ShowLargeCategory(false);

			// 中カテゴリの作成
			CreateMiddleCategory(selectedLarge);
			ShowMiddleCategory(true);
		}
    }


	/// <summary>
	/// 大カテゴリ文言のキーを生成
	/// </summary>
	string LargeFormat(int index) {
		return  string.Format( LARGE_CATEGORY, index );
	}

    /// <summary>
	/// 中カテゴリの作成
    /// </summary>
	/// <param name="largeId">大カテゴリID</param>
	private void CreateMiddleCategory(int largeId)
    {

		// Dictionary初期化
		middleDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		// Middle keys combine the large key and the index. With selectedLarge 3 and index 5 the
		// key is "help_class_middle305".
		middleCategoryList = new List<KeyValuePair<int, string>>();

		// カテゴリリストの取得
		CreateCategoryList(middleCategoryList, MIDDLE_MAX, MiddleFormat);

		// プレファブインスタンスの作成
		CreateDictionary(middleDictionary, middleCategoryList, PrefabName.HelpMiddleList);

		// プレファブインスタンスの中身を設定
		SetDictionary(middleDictionary, middleCategoryList, TappedMiddle);

    }

    /// <summary>
	/// 中カテゴリインスタンスの削除
    /// </summary>
    private void DestroyMiddleInstance()
    {

		// Both the middle list and the middle dictionary are replaced. A later middle tap can
		// therefore only index rows that exist.
		this.slideManager.canSlide = false;

        foreach (var item in middleDictionary)
        {
            item.Value.DestroyUIObject();
        }

		this.middleCategoryList = new List<KeyValuePair<int, string>>();

		middleDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    }

	/// <summary>
	/// 中カテゴリの表示
	/// </summary>
	/// <param name="value">表示ON/OFF</param>
	public void ShowMiddleCategory(bool value = true)
	{
		ShowCategory(middleDictionary, value);
	}

	/// <summary>
	/// 中カテゴリがタップされた
	/// </summary>
	private void TappedMiddle(GameObject obj)
	{

		// 詳細表示中ならタップ処理しない
		if(showDetail ){
			// Ignores taps on middle rows that may still receive input while the detail window is
			// open.
			return;
		}

		MirabexUIPartsRootManager comp = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if (comp != null)
		{
			// 中カテゴリを非表示
			int categoryId = middleCategoryList[MirabexUIUtility.ExtractNameToInt(comp.GetName()) - 1].Key;
			// The middle rows are hidden but kept, so TappedDetailButton can reshow them without
			// rebuilding.
			ShowMiddleCategory(false);

			// 詳細表示
			CreateDetail(selectedLarge, categoryId);
			ShowDetail(true);
		}
	}

	/// <summary>
	/// 中カテゴリ文言のキーを生成
	/// </summary>
	string MiddleFormat(int index) {
		// Reads the field, not a parameter. With selectedLarge 3 and index 12 the key is
		// "help_class_middle312".
		return  string.Format( MIDDLE_CATEGORY, this.selectedLarge, index );
	}

	/// <summary>
	/// 詳細の作成
	/// </summary>
	/// <param name="largeId">大カテゴリID</param>
	/// <param name="middleId">中カテゴリID</param>
	private void CreateDetail(int largeId, int middleId)
	{

		// Dictionary初期化
		detailDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

		// プレファブインスタンスの作成
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		// An empty settings dictionary is passed, with no "num" entry, unlike the list prefabs.
		PartsRootInitInfo.Add(ScreenHelpMenu.PrefabName.HelpWindow, new Dictionary<string, float>());

		// プレファブインスタンスインスタンスの作成
		string prefabName = ScreenHelpMenu.PrefabName.HelpWindow.ToString();
		MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[ScreenHelpMenu.PrefabName.HelpWindow], detailDictionary, false);

		// プレファブインスタンスの中身を設定
		foreach (var item in detailDictionary)
		{

			MirabexUIPartsRootManager comp = item.Value;

			// The title reuses the middle-category key, so it matches the row that was tapped. For
			// example, large 3 and middle 5 give title "help_class_middle305" and body
			// "help_detail305".
			comp.SetChildTextId(DETAIL_TITLE_PARTS_NAME, string.Format(MIDDLE_CATEGORY, largeId, middleId));
			comp.SetChildTextId(DETAIL_TEXT_PARTS_NAME, string.Format(DETAIL, largeId, middleId) );

			// 戻るボタンON
			GarbezaUICommonButton button = comp.GetButtonComponent(DETAIL_BUTTON_PARTS_NAME);
			if (button != null)
			{
				button.OnTapDelegate = TappedDetailButton;
			}

		}
	}

	/// <summary>
	/// 詳細インスタンスの削除
	/// </summary>
	private void DestroyDetail()
	{

		foreach (var item in detailDictionary){
			item.Value.DestroyUIObject();
		}

		detailDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		// Clearing the flag here returns back-button handling and middle-row taps to the middle
		// level.
		showDetail = false;
	}

	/// <summary>
	/// 詳細の表示
	/// </summary>
	/// <param name="value">表示ON</param>
	public void ShowDetail(bool value = true)
	{
		showDetail = value;
		foreach (var item in detailDictionary) {
			item.Value.SetActive(value);
		}
	}

	/// <summary>
	/// 詳細画面の戻るボタンがタップされた
	/// </summary>
	private void TappedDetailButton(GameObject obj = null)
	{
		// Destroys the window rather than hiding it. The next middle tap builds a fresh one
		// through CreateDetail.
		DestroyDetail();
		ShowMiddleCategory(true);
	}

}
