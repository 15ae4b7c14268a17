/*
 * Runs the in-app item shop screen. On initialization it builds UI parts from prefabs and from the
 * scene's attached objects and gathers their part managers into PartsRootDictionary by name. When
 * the server parameter shop_close parses below 1, it lays out a sliding list of seven products
 * with a read-me row and a scrollbar; otherwise it shows a single shop-closed panel. A buy tap
 * records the product index and moves NowPhase out of NotStart, and each FuncExec call then
 * advances ExecPurchase, which sends the request to the purchase plugin and polls its numeric
 * state. The tap handlers, popups and result windows share isBuyNow, NowPhase and the single
 * itemBox reference, and they close the box and return to NotStart or leave for the shop menu
 * screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

/// <summary>
/// Screen controller whose base class calls FuncInitialize, FuncStartAnimation and FuncExec. UI
/// lookups go through PartsRootDictionary by string key, so the enum names below double as keys.
/// </summary>
public class ScreenItemMenu : ScreenControllerBase
{
	/// <summary>
	/// Prefabs created by CreateUIPrefabInstance. ToString of each value is a key or a key prefix
	/// in PartsRootDictionary; list rows are read as ShopList_1 to ShopList_7.
	/// </summary>
	public enum PrefabName
	{
		ShopList,
        ShopTopList,
        NewsWindow2,
        TapBlocker,
        KakinStop,
	}

	/// <summary>
	/// Names of scene-attached objects. HomeTitle is the key for the title bar that holds
	/// BackButton and TitleText.
	/// </summary>
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
	}

    /// <summary>
    /// UIButton is the part key checked on each list row before its buy button is wired.
    /// </summary>
    public enum ShopParts
    {
        UIButton,
    }

	public static readonly string SCREEN_NAME = "ScreenItemMenu_screen";

    /// <summary>
    /// Package name passed to RequestPurchasing together with the product and user id.
    /// </summary>
    public static string APK_NAME = "jp.co.garbeza.koukou";
    /// <summary>
    /// Relative endpoints appended to the application server URL in PurchaseInitialize; SAVE_FILE
    /// is handed to the plugin as a file name.
    /// </summary>
    public static readonly string CREATE_PAYLOAD_URL = "purchase/get_developer_payload";
    public static readonly string RECEIPT_CHECK_URL = "purchase/validate_purchase";
    public static readonly string CANCEL_URL = "purchase/usercancel";
    public static readonly string SAVE_FILE = "puchasedate.txt";

    /// <summary>
    /// Vertical layout in local units: the top row sits at 200 and each lower row sits 140 further
    /// down. LIST_END_POSITION moves the slide limit down by the screen-height difference, so a
    /// difference of 0 gives a range of 200 to -200.
    /// </summary>
    public static readonly float LIST_START_POSITION = 200;
    public static readonly float LIST_END_POSITION = -200 - GarbezaUIResolution.differenceScreenHeight;
    public static readonly float LIST_OFFSET = 140;

    /// <summary>
    /// Clamp bounds for itemNo. LAST_ITEMNO reads ITEM_NUM at type initialization, which gives 6.
    /// </summary>
    public static readonly int FIRST_ITEMNO = 0;
    public static readonly int LAST_ITEMNO = ITEM_NUM - 1;

    /// <summary>
    /// Fixed product count. Rows, product indices and scroll maths depend on it, and
    /// ProductInfoList needs at least 7 entries because indices 0 to 6 are read.
    /// </summary>
    public static int ITEM_NUM
    {
        get
        {
            return 7;
        }
    }

	private GarbezaUIParts goStoneList;
	private GarbezaUIParts goBackButton;

	/// <summary>
	/// Part managers by name. CreateUIPrefabInstance and SetScreenAttachedPrefabsPartsRoot fill it,
	/// and teardown replaces it with an empty dictionary.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	/// <summary>
	/// Numeric init parameters per prefab, built by SetPrefabInitParams; its keys decide which
	/// prefabs are created.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// Created in SetSlideObject, so it stays null when the shop is closed. Code that dereferences
	/// it has to stay on the open-shop path.
	/// </summary>
	public MirabexUISlideManager SlideManager;
	/// <summary>
	/// Anchor parent for the scrollbar, created by CreateScrollBar and destroyed on teardown.
	/// </summary>
	private GameObject anchorObj = null;

    /// <summary>
    /// Product index into ProductInfoList, 0 for the top row. TappedBuyButton sets it, and
    /// PurchaseRequest clamps it to 0..6 before use.
    /// </summary>
    private int itemNo = 0;
    /// <summary>
    /// Picks the prefabs from shop_close. A value below 1 gives the seven-row list ("num" =
    /// ITEM_NUM), the read-me row and two overlays at depth 1; otherwise only the shop-closed panel
    /// is built. int.Parse throws on a non-integer value, and Dictionary.Add throws on a repeated
    /// key. PartsRootInitInfo must therefore be empty here, as it is after construction or after
    /// DestroyUIPrefabInstance.
    /// </summary>
    public void SetPrefabInitParams()
    {
        if(int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)
        {
            PartsRootInitInfo.Add (PrefabName.ShopList, new Dictionary<string, float> () { { "num", ScreenItemMenu.ITEM_NUM } });
            PartsRootInitInfo.Add (PrefabName.ShopTopList, new Dictionary<string, float> () { });
            PartsRootInitInfo.Add (PrefabName.NewsWindow2, new Dictionary<string, float> () { { "depth", 1 } });
            PartsRootInitInfo.Add (PrefabName.TapBlocker, new Dictionary<string, float> () { { "depth", 1 } });
        }
        else
        {
            PartsRootInitInfo.Add (PrefabName.KakinStop, new Dictionary<string, float> () {{"depth", 1}});
        }
    }

    /// <summary>
    /// Purchase state is reset before any parts are built. Parts must be in PartsRootDictionary
    /// before the Set and Show calls, which look them up by key and skip missing ones.
    /// SetSlideObject has to precede CreateScrollBar, which assigns SlideManager.scrollRate. The
    /// blocker is switched off last so the screen starts tappable.
    /// </summary>
    public override bool FuncInitialize()
	{
        itemNo = 0;
        isBuyNow = false;
        NowPhase = PurchasePhase.NotStart;
        CreateUIPrefabInstance ();
        SetScreenAttachedPrefabsPartsRoot();
        SetGlobalMenuDelegate ();
        SetGlobalSlideMessage ();
        SetTopMenuButtonText ();
        SetTopMenuBackButton();
        SetTopMenuSwitchButtonVisible();

        if (int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)
        {
            SetMenuBuyButton ();
            SetReadMeButton ();
            ShowMenu ();
            ShowReadMe ();
            SetSlideObject ();
            CreateScrollBar ();
        }
        else
        {
            SetKakinStop ();
        }

        EnableScreenBlocker(false);

		return true;
	}
    /// <summary>
    /// Configures the purchase plugin; this can move NowPhase straight to ResultWait when the
    /// plugin reports a pending result.
    /// </summary>
    public override bool FuncStartAnimation()
	{
        PurchaseInitialize ();

		return true;
	}

	/// <summary>
	/// Advances the purchase state machine by one step per call.
	/// </summary>
	public override bool FuncExec()
    {
        ExecPurchase ();

        return true;
	}

	/// <summary>
	/// For every object in the scene config of SCREEN_NAME, finds a descendant called PartsRoot,
	/// initializes its manager and registers it under the config's key. A missing screen, config,
	/// child or component is skipped. Add throws if a key repeats one already present, including
	/// the prefab keys.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject scene = GameObject.Find(SCREEN_NAME);

		if (scene != null)
		{
			var sceneConfig = scene.GetComponent<GarbezaSceneConfig>();

			if (sceneConfig != null)
			{
				foreach (var pair in sceneConfig.objLists)
				{
					Transform tf = GarbezaUIUtility.FindChildRecursively(pair.Value.transform, "PartsRoot");

					if (tf != null)
					{
						MirabexUIPartsRootManager partsRoot = tf.GetComponent<MirabexUIPartsRootManager>();
						
						if (partsRoot != null)
						{
							partsRoot.StartUpInit(true);
							PartsRootDictionary.Add(pair.Key, partsRoot);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Lays out and fills rows from the highest index down. Row n gets y = 200 - 140 * (7 - n) and
	/// product 7 - n, so ShopList_7 sits at 200 showing product 0, and ShopList_1 sits at -640
	/// showing product 6.
	/// </summary>
	public void ShowMenu()
	{
        for (int index = ITEM_NUM; 1 <= index; index--)
		{
			string partsName = PrefabName.ShopList + "_" + index.ToString ();
			if (PartsRootDictionary.ContainsKey (partsName))
			{
				PartsRootDictionary[partsName].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * (ITEM_NUM - 1 - (index - 1)));
                PartsRootDictionary[partsName].SetChildText("nameText", DataShopInfo.ProductInfoList[ITEM_NUM - index].Name);
                PartsRootDictionary[partsName].SetChildText("priceText", string.Format(Toolbox.SystemText.Get("screen_itemmenu_01"), DataShopInfo.ProductInfoList[ITEM_NUM - index].Price));
                PartsRootDictionary[partsName].SetActiveSpecifiedObject("badge", false);
				PartsRootDictionary[partsName].SetActive (true);
            }
        }
    }

    /// <summary>
    /// Places the read-me row under the list. With index 0 the formula gives 200 - 140 * 7 - 20 =
    /// -800, which is 160 below ShopList_1 at -640.
    /// </summary>
    public void ShowReadMe()
    {
        int index = 0;
        string partsName = PrefabName.ShopTopList.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            float OFFSET = 20.0f;
            PartsRootDictionary[partsName].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * (ITEM_NUM - 1 - (index - 1)) - OFFSET);
			PartsRootDictionary[partsName].SetChildTextId("UILabel", "lbl_shop_0012");
			PartsRootDictionary[partsName].SetActive (true);
        }
    }

	/// <summary>
	/// Hooks the ListBoard tap on the read-me row. The hook is cleared while the notice window is
	/// open and restored by TappedOKButton.
	/// </summary>
	public void SetReadMeButton()
	{
		string partsName = PrefabName.ShopTopList.ToString ();
		if (PartsRootDictionary.ContainsKey (partsName))
		{
			GarbezaUICommonButton button = PartsRootDictionary [partsName].GetButtonComponent ("ListBoard");
			if (button != null)
			{
				button.OnTapDelegate = TappedReadMeButton; 
			}
		}
	}

    public void ResetReadMeButton()
    {
        string partsName = PrefabName.ShopTopList.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("ListBoard");
            if (button != null)
            {
                button.OnTapDelegate = null;
            }
        }
    }

	/// <summary>
	/// Blocks taps at once and unhooks the read-me button so repeat taps do nothing. The notice
	/// window then opens after a 0.25 s delay through WaitForCallback.
	/// </summary>
	public void TappedReadMeButton(GameObject obj)
	{
        EnableScreenBlocker(true);

        ResetReadMeButton();
        SetCanSlide(true);
        StartCoroutine(WaitForCallback(0.25f, () => { ShowNoticeWindow(); }));
	}

	/// <summary>
	/// Makes a global menu button tap tear down this screen's parts. When called from
	/// FuncInitialize the guard never returns, because that method clears isBuyNow first.
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
        if (isBuyNow) {
            return;
        }

		GlobalMenuFactory menuFactory = GlobalMenuFactory.instance;
        if (menuFactory != null)
        {
            menuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory menuFactory = GlobalMenuFactory.instance;
		if (menuFactory != null)
		{
			menuFactory.SetSlideMenuTextId ("shop_scroll_02");
		}
	}

	/// <summary>
	/// Builds the parameter table, then instantiates each prefab by its enum name and parameters,
	/// adding the resulting managers to PartsRootDictionary. The keys are copied to an array before
	/// the loop.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
        SetPrefabInitParams();

		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray ();
		foreach (PrefabName key in keys)
		{
			string prefabName = key.ToString ();
			MirabexUIUtility.CreateUIPrefabInstance (prefabName, PartsRootInitInfo[key], PartsRootDictionary);
		}
	}

	/// <summary>
	/// Tears down everything this screen created. SlideManager is touched only when shop_close is
	/// below 1, because it exists only on that path. Both dictionaries are replaced so that a later
	/// FuncInitialize can Add the same keys again.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
        if (int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)
        {
            SlideManager.canSlide = false;
        }

		foreach(var partsRoot in PartsRootDictionary)
		{
			partsRoot.Value.DestroyUIObject ();
		}

        // Unity's bool conversion is false for null or destroyed objects, so a box that is already
        // closed is skipped.
        if (itemBox)
        {
            Destroy(itemBox.gameObject);
        }

		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>> ();
		if (anchorObj != null)
		{
			Destroy (anchorObj);
		}
	}

	public void SetTopMenuButtonText()
	{
		string partsName = AttachedPrefabName.HomeTitle.ToString ();
		if (PartsRootDictionary.ContainsKey (partsName))
		{
			PartsRootDictionary [partsName].SetChildTextId ("TitleText", "screen_itemmenu_title01");
		}
	}

	public void SetTopMenuBackButton()
	{
		string partsName = AttachedPrefabName.HomeTitle.ToString ();
		if (PartsRootDictionary.ContainsKey (partsName))
		{
			GarbezaUICommonButton button = PartsRootDictionary [partsName].GetButtonComponent ("BackButton");
			if (button != null)
			{
				button.OnTapDelegate = TappedTopMenuBackButton; 
			}
		}
	}

	public void ResetTopMenuBackButton()
    { 
        string partsName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = null;
            }
        }
    }

	/// <summary>
	/// Leaves for ScreenShopMenu with DestroyUIPrefabInstance as the cleanup callback. The tap is
	/// ignored while a purchase runs. The shop-closed panel's button also uses this handler.
	/// </summary>
	public void TappedTopMenuBackButton(GameObject gameObject)
    {
        if (isBuyNow) {
            return;
        }

		Toolbox.UIManager.SetNextScreen("ScreenShopMenu", DestroyUIPrefabInstance, null, false, true);
    }

	/// <summary>
	/// Hides the system button and its background on the title bar.
	/// </summary>
	public void SetTopMenuSwitchButtonVisible()
	{
		string partsName = AttachedPrefabName.HomeTitle.ToString ();
		if (PartsRootDictionary.ContainsKey (partsName))
		{
			PartsRootDictionary [partsName].SetActiveSpecifiedObject ("SystemButton", false);
			PartsRootDictionary [partsName].SetActiveSpecifiedObject ("SystemButtonBg", false);
		}
	}

    /// <summary>
    /// Repoints the title bar's back button so it cancels the open box instead of leaving the
    /// screen; SetTopMenuBackButton restores the normal handler.
    /// </summary>
    public void SetTopCancelButton()
    {
        string partsName = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedButtonCancel;
            }
        }
    }

    /// <summary>
    /// Closes the current box and restores the back button, taps and sliding. NowPhase is not
    /// changed here.
    /// </summary>
    private void TappedButtonCancel(GameObject obj)
    {
        if (itemBox != null)
        {
            DestroyObject(itemBox.gameObject);
        }
        isBuyNow = false;
        SetTopMenuBackButton();
        EnableScreenBlocker(false);
        SetCanSlide(true);
    }

	/// <summary>
	/// Wires the buy button on every row. The row lookup uses the indexer without ContainsKey, so
	/// ShopList_1 to ShopList_7 must all exist, or a KeyNotFoundException is thrown.
	/// </summary>
	public void SetMenuBuyButton()
	{
		for (int index = ITEM_NUM; 1 <= index; index--)
		{
			string itemPartsName = PrefabName.ShopList.ToString() + "_" + index.ToString ();
			string buyButtonName = ShopParts.UIButton.ToString();
			if (PartsRootDictionary[itemPartsName].ContainsUIPartsKey (buyButtonName))
			{
				PartsRootDictionary[itemPartsName].SetChildTextId("UILabelBuy", "screen_itemmenu_02");
                PartsRootDictionary[itemPartsName].SetActiveSpecifiedObject("badge", false);
				GarbezaUICommonButton button = PartsRootDictionary [itemPartsName].GetButtonComponent ("UIButton");
				if (button != null)
				{
					button.OnTapDelegate = TappedBuyButton; 
				}
			}
		}
	}

    /// <summary>
    /// Opens the read-me window only when no purchase phase is active and no box is open. It
    /// rebuilds the scroll text, wires the close button and hides the paging buttons. The back
    /// button and sliding stay disabled until TappedOKButton undoes it.
    /// </summary>
    private void ShowNoticeWindow()
    {
        if (NowPhase != PurchasePhase.NotStart)
        {
            return;
        }
        if (itemBox != null)
        {
            return;
        }

        string UIName = PrefabName.NewsWindow2.ToString();

        if (PartsRootDictionary.ContainsKey(UIName))
        {
            PartsRootDictionary[UIName].SetActive(true);
            PartsRootDictionary[UIName].SetChildTextId("titleText", "lbl_shop_0012");

            //ReadMeテキスト用のスクロールバー
            scroller = PartsRootDictionary[UIName].transform.parent.parent.gameObject.GetComponentInChildren<TextScroller>();
            if (scroller != null)
            {
                scroller.DestroyObjects();

                // The scroller is cleared first so reopening the window does not stack labels. The
                // body is one left-aligned label, 500 wide, that grows in height; it is shifted 10
                // units left after Reset lays it out.
                GameObject textobj = CreateLabelObject("body_1", "\n" + "[000000]" + Toolbox.SystemText.Get("sys_msg_0014") + "\n",
                Color.white, scroller.GetFont(), 26, NGUIText.Alignment.Left, UILabel.Overflow.ResizeHeight, 500);
                scroller.AddObject(textobj, textobj.GetComponent<UILabel>());
                scroller.Reset();
                textobj.transform.localPosition += new Vector3(-10.0f, 0, 0);
            }
           
            GarbezaUICommonButton button = PartsRootDictionary[UIName].GetButtonComponent("ButtonClose");

            if (button != null)
            {
                button.OnTapDelegate = TappedOKButton;
            }

            PartsRootDictionary[UIName].SetActiveSpecifiedObject("ButtonPrev", false);
            PartsRootDictionary[UIName].SetActiveSpecifiedObject("ButtonNext", false);

            ResetTopMenuBackButton();
            SetCanSlide(false);
        }
    }

	/// <summary>
	/// Close handler for the read-me window. It unhooks the button at once so a second tap does
	/// nothing. After 0.25 s it hides the window and restores the read-me and back buttons, sliding
	/// and taps.
	/// </summary>
	private void TappedOKButton(GameObject gameObject)
    {
        string tmpprefabName = PrefabName.NewsWindow2.ToString();

        if (PartsRootDictionary.ContainsKey(tmpprefabName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[tmpprefabName].GetButtonComponent("ButtonClose");

            if (button != null)
            {
                button.OnTapDelegate = null;
            }
        }

        StartCoroutine(WaitForCallback(0.25f, () => { 

            string prefabName = PrefabName.NewsWindow2.ToString();

            if (PartsRootDictionary.ContainsKey(prefabName))
            {
                PartsRootDictionary[prefabName].SetActive(false);
            }

            SetReadMeButton();
            SetTopMenuBackButton();
            SetCanSlide(true);
            EnableScreenBlocker(false);
        }));      
    }

    //コールバックを待機し実行する
    private IEnumerator WaitForCallback(float second, System.Action callback)
    {
        // Runs as a coroutine on this component, so the callback is lost if the object is
        // destroyed or deactivated before the delay ends.
        yield return new WaitForSeconds(second);
        if (callback != null)
        {
            callback();
        }
    }

    //テキスト作成
    private GameObject CreateLabelObject(string name, string content, Color color, Font font, int size, NGUIText.Alignment alignment, UILabel.Overflow overflow, int labelWidth)
    {
        GameObject labelObject = GarbezaUIParts.CreateLabel(this.gameObject);		//ラベルの自動生成
        labelObject.name = name;
        // The returned components are used without null checks, so the created label must carry
        // both the text and the parts components.
        GarbezaUIText uiText = labelObject.GetComponent<GarbezaUIText>();
        uiText.TextColor = color;
        uiText.TruetypeFont = font;
        uiText.Size = size;
        uiText.Alignment = alignment; 		//UILabelで設定出来るのはLeftとCenterのみ
        uiText.Overflow = overflow;								//Overflowに設定すると綺麗に改行される
        uiText.Label.width = labelWidth;
        uiText.Text = content;
        uiText.Label.pivot = UIWidget.Pivot.Top;
        uiText.Label.MakePixelPerfect();	//ずれるのでピクセルをあわせる

        GarbezaUIParts parts = labelObject.GetComponent<GarbezaUIParts>();
        parts.UseSpecialRenderQueue = true;
        parts.SpecialRenderQueue = 210;     //インタフェースの描画キューから2-10にする

        return labelObject;
    }



    /// <summary>
    /// スライド設定
    /// </summary>
	public void SetSlideObject()
	{
		// Adds a new slide component, registers rows ShopList_7 down to ShopList_1 and then the
		// read-me row, and sets the vertical limits. canSlide starts from CheckCanSlide, so a list
		// that fits does not slide.
		SlideManager = this.gameObject.AddComponent<MirabexUISlideManager> ();

		string prefabName = string.Empty;
        for (int index = ITEM_NUM; 1 <= index; index--)
		{
			prefabName = PrefabName.ShopList.ToString () + "_" + index.ToString();
			if(PartsRootDictionary.ContainsKey(prefabName))
			{
				SlideManager.SetSlideObject (PartsRootDictionary[prefabName].gameObject);
			}
		}
		prefabName = PrefabName.ShopTopList.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			SlideManager.SetSlideObject (PartsRootDictionary[prefabName].gameObject);
		}
		SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		SlideManager.ListStartPosition = LIST_START_POSITION;
		SlideManager.ListEndPosition = LIST_END_POSITION;

		SlideManager.canSlide = CheckCanSlide ();
	}

    /// <summary>
    /// スクロールバー生成
    /// </summary>
    public void CreateScrollBar()
    {
        // Builds a scrollbar only when the list overflows the visible range. calcSize reduces to
        // 140 * 6 = 840 whatever the board height is. With a board 120 high and a difference of 0,
        // barScale = (400 + 60) / 840 ≈ 0.55, so a bar is made.
        string partsName = PrefabName.ShopList + "_1";
        if (PartsRootDictionary.ContainsKey(partsName) && 0 < ITEM_NUM)
        {
            Vector3 size = PartsRootDictionary[partsName].GetUIParts("ShopListBoard").GetPartsSize();
            float offsetY = LIST_START_POSITION + size.y / 2;
            float offsetSpace = LIST_OFFSET - size.y;
            float calcSize = offsetSpace * (ITEM_NUM - 1) + size.y * (ITEM_NUM - 1);
            float barScale = ((LIST_START_POSITION - LIST_END_POSITION + size.y / 2) / calcSize);
            if (barScale < 1)
            {
                GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
                if (panel != null)
                {
                    anchorObj = GarbezaUIUtility.AddChild(panel, null);
                    UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
                    anchor.side = UIAnchor.Side.Top;
                    anchor.runOnlyOnce = true;
                    MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1.0f);
                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject);

                    // The bar length is the visible range plus one board, and the second size is
                    // that length times barScale; the earlier example gives 520 and 284.
                    scrollBar.transform.localPosition = new Vector3(280, offsetY - 480, 0); //Anchorがあるので個々の差分を調整
                    scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + size.y), (int)((LIST_START_POSITION - LIST_END_POSITION + size.y) * barScale));

                    // Maps the slide position to a bar rate from 0 to 1 over calcSize minus the
                    // visible range. With 840 and 400 that distance is 440, so a position of 220
                    // gives 0.5, and values outside the range are clamped.
                    SlideManager.scrollRate = ((float pos) => {
                        float maxScrollRange = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
                        float rate = pos / maxScrollRange;
                        rate = Mathf.Clamp(rate, 0.0f, 1.0f);
                        scrollBar.SetRate(rate);
                    });

                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// スライド可能かどうか
    /// </summary>
	public bool CheckCanSlide()
	{
		// Repeats the barScale test from CreateScrollBar: sliding is allowed only when the list is
		// longer than the visible range. ShopList_1 must be present, or the indexer throws.
		if (ITEM_NUM < 1)
		{
			return false;
		}
		string partsName = PrefabName.ShopList + "_1";
		Vector3 size = PartsRootDictionary [partsName].GetUIParts ("ShopListBoard").GetPartsSize ();
		float offsetSpace = ScreenItemMenu.LIST_OFFSET - size.y;
		float calcSize = offsetSpace * (ITEM_NUM- 1) + size.y * (ITEM_NUM- 1);
		float barScale = ((ScreenItemMenu.LIST_START_POSITION - ScreenItemMenu.LIST_END_POSITION + (size.y) / 2) / calcSize);
		if (1 <= barScale)
		{
			return false;
		}
		return true;
	}

    /// <summary>
    /// SlideManagerのスライド設定
    /// </summary>
	public void SetCanSlide(bool value)
	{
        // Slides only if the caller allows it and the list overflows. SlideManager must exist, so
        // this works only on the open-shop path.
        SlideManager.canSlide = (CheckCanSlide() && value);
	}

    //ボタンタッチ初回通知
    private void TappedBuyButton(GameObject obj)
    {
        // Ignored while buying. The row manager is two parents above the tapped button, and the
        // number n in its name maps to product 7 - n, so ShopList_7 buys product 0. The world
        // position of the buy label becomes the start of the orb effect.
        if (isBuyNow) {
            return;
        }

        MirabexUIPartsRootManager partsRoot = obj.transform.parent.parent.GetComponent<MirabexUIPartsRootManager>();

        if (partsRoot != null) {
            int itemNo_parts = MirabexUIUtility.ExtractNameToInt(partsRoot.GetName());
            int no = ITEM_NUM - itemNo_parts;

            itemNo = no;
            StartPurchase();

            GlobalMenuFactory menuFactory = GlobalMenuFactory.instance;
            if (menuFactory != null) {
                GarbezaUIParts buttonParts = partsRoot.GetUIParts()["UILabelBuy"];
                if (buttonParts != null)
                {
                    menuFactory.SetOrbEffectStartPosition(partsRoot.GetUIParts()["UILabelBuy"].transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Moves to Start only from NotStart while no purchase runs; the request itself happens on
    /// later FuncExec calls.
    /// </summary>
    public void StartPurchase()
    {
        if (NowPhase == PurchasePhase.NotStart) {
            if (isBuyNow == false) {
                NowPhase = PurchasePhase.Start;
                isBuyNow = true;
            }
        }
    }

    /// <summary>
    /// Start and PurchaseRequest each advance once per call, and ResultWait polls the plugin on
    /// every call. NotStart, Finalize and FailedWindow do nothing here; leaving those phases
    /// depends on the tap handlers or on PurchaseInitialize.
    /// </summary>
    public void ExecPurchase()
    {
        switch(NowPhase) {
        case PurchasePhase.NotStart:
            break;
        case PurchasePhase.Start:
            PuchaseStart ();
            break;
        case PurchasePhase.PurchaseRequest:
            PurchaseRequest();
            break;
        case PurchasePhase.ResultWait:
            PucahseResultWait();
            break;
        case PurchasePhase.Finalize:
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Creates and configures the plugin with three server endpoints, the save file name,
    /// UserStatus.isSuper as text and the user id. A restorable purchase moves to ResultWait and
    /// runs the success path at once; itemNo is then still 0 from FuncInitialize. Plugin state 3
    /// moves to ResultWait so the next poll sees it, and any other state resets to NotStart.
    /// </summary>
    public void PurchaseInitialize()
    {
        CaesarPurchase.PluginCreate();
        CaesarPurchase.Initialize(CustomPreference.GetApplicationServerURL() + CREATE_PAYLOAD_URL,
            CustomPreference.GetApplicationServerURL() + RECEIPT_CHECK_URL,
            CustomPreference.GetApplicationServerURL() + CANCEL_URL,
            SAVE_FILE,
            UserStatus.isSuper.ToString (),
            UserStatus.UserId);
        CaesarPurchase.InitializeLibrary();

        if (CaesarPurchase.IsRestorePurchase()) {
            NowPhase = PurchasePhase.ResultWait;
            Debug.Log("@@@@@@@@ Shop Item Restoring");
            ExecPurchaseSuccess();
        } else if (CaesarPurchase.GetPurchaseState() == 3) {
            NowPhase = PurchasePhase.ResultWait;
        }
        else {
            NowPhase = PurchasePhase.NotStart;
        }
    }

    /// <summary>
    /// A one-call step, so the request runs on the following FuncExec.
    /// </summary>
    public void PuchaseStart()
    {
        NowPhase = PurchasePhase.PurchaseRequest;
    }

    /// <summary>
    /// Disables sliding and blocks taps, then checks the remaining allowance when a monthly limit
    /// is set. For example, a limit of 10000 with 9500 spent leaves 500, so a 980 product shows the
    /// limit popup with 500; a negative remainder is shown as 0. After the popup appears NowPhase
    /// stays PurchaseRequest, and later calls see itemBox set and return until the popup button
    /// sets NotStart.
    /// </summary>
    public void PurchaseRequest()
    {
        SetCanSlide(false);
        EnableScreenBlocker (true);

        if (UserStatus.PaymentLimit > 0)
        {
            if (itemNo <= FIRST_ITEMNO)
            {
                itemNo = FIRST_ITEMNO;
            }
            else if (LAST_ITEMNO <= itemNo)
            {
                itemNo = LAST_ITEMNO;
            }
            if (itemBox == null)
            {
                int price = DataShopInfo.ProductInfoList[itemNo].Price;
                int tmpPaymentLimit = UserStatus.PaymentLimit - UserStatus.PaymentMonth;
                string popupMessageText = string.Format(Toolbox.SystemText.Get("sys_msg_0034"), UserStatus.PaymentLimit, (tmpPaymentLimit > 0 ? tmpPaymentLimit : 0));
                if (tmpPaymentLimit < price)
                {
                    this.CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), popupMessageText, Toolbox.SystemText.Get("lbl_btn_0010"), (GameObject obj, MirabexCommonMessageBox messageBox) =>
                    {
                        Toolbox.ScreenSlideManager.RemoveFadeParts(itemBox.gameObject);
                        UI.RemoveObject("TopGUI", itemBox.gameObject);
                        DestroyObject(itemBox.gameObject);
                        EnableScreenBlocker(false);
                        isBuyNow = false;
                        SetCanSlide(true);
                        NowPhase = PurchasePhase.NotStart;
                    });
                    return;
                }
            }
            else
            {
                return;
            }   
        }
        
        //許容範囲内なら購入処理
        if (itemNo <= FIRST_ITEMNO)
        {
            itemNo = FIRST_ITEMNO;
        }
        else if (LAST_ITEMNO <= itemNo)
        {
            itemNo = LAST_ITEMNO;
        }

        string price_str = DataShopInfo.ProductInfoList[itemNo].Price.ToString();
        int result_point_id = DataShopInfo.ProductInfoList[itemNo].ResultsPointId;

        //購入情報送信
        CaesarPurchase.RequestPurchasing(DataShopInfo.ProductInfoList[itemNo].ProductId,UserStatus.UserId,APK_NAME);
        // From here the plugin is polled on each FuncExec until its state leaves 2.
        NowPhase = PurchasePhase.ResultWait;
    }

    /// <summary>
    /// State 2 keeps waiting, and any other state first repoints the back button to cancel. State 3
    /// runs the success path and 5 shows the cancel window. State 6 and unlisted values return to
    /// NotStart with taps and sliding restored. State 4 goes to FailedWindow when purchase_retry is
    /// 1.
    /// </summary>
    public void PucahseResultWait()
    {
        int state = CaesarPurchase.GetPurchaseState();
        if (state != 2)
        {
            SetTopCancelButton();
            if (state == 3)
            {
                ExecPurchaseSuccess();
            }
            else if (state == 5)
            {
                // isBuyNow stays true until the OK button on the cancel window clears it.
                CreateCancelWindow();
                NowPhase = PurchasePhase.NotStart;
                return;
            }
            else if (state == 6)
            {
                isBuyNow = false;
                NowPhase = PurchasePhase.NotStart;
                SetCanSlide(true);
                EnableScreenBlocker(false);
                return;
            }
            else if (state == 4)
            {
                if (int.Parse(Static.ServerSystemParam.getParam("purchase_retry")) == 1)
                {
                    ResetTopMenuBackButton();
                    NowPhase = PurchasePhase.FailedWindow;
                    return;
                }
            }
            else
            {
                isBuyNow = false;
                SetCanSlide(true);
                NowPhase = PurchasePhase.NotStart;
                EnableScreenBlocker(false);
                return;
            }
            // Reached for state 3 and for state 4 without retry; in both cases the phase ends as
            // Finalize.
            NowPhase = PurchasePhase.Finalize;
        }
    }

    /// <summary>
    /// Marks the purchase finalized and, when a network manager exists, sends a shop item update
    /// whose completion opens the success window. The counts sent are 0 and 0 unless a developer
    /// debug flag substitutes the product's counts. PaymentMonth grows by the price as soon as the
    /// request starts. Without a network manager, purchase_retry 1 selects FailedWindow.
    /// </summary>
    public void ExecPurchaseSuccess()
    {
        NowPhase = PurchasePhase.Finalize;

        if (Toolbox.NetworkManager)
        {
            //デバッグ用
            int buy_num_free = 0;
            int buy_num_paid = 0;
            if (Toolbox.DebugManager.Programer["dev_a"].flag)
            {
                buy_num_free = DataShopInfo.ProductInfoList[itemNo].Num_f;
                buy_num_paid = DataShopInfo.ProductInfoList[itemNo].Num_p;
            }

            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopUpdateItem, true);
            Toolbox.NetworkManager.SetParam_ShopUpdateItem(buy_num_free, buy_num_paid);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateSuccessWindow));

            int price = DataShopInfo.ProductInfoList[itemNo].Price;
            UserStatus.PaymentMonth += price;
        }
        else
        {
            if (int.Parse(Static.ServerSystemParam.getParam("purchase_retry")) == 1)
            {
                NowPhase = PurchasePhase.FailedWindow;
            }
            else
            {
                NowPhase = PurchasePhase.Finalize;
            }
        }
    }

	/// <summary>
	/// Network completion callback. It opens a success box unless one named CreateSuccessWindow
	/// already exists, in which case only that box's buttons are reset. The payment event is sent
	/// in both cases.
	/// </summary>
	public void CreateSuccessWindow(NetworkTaskBase.EndCode endCode)
	{
        GameObject panel = GameObject.Find("CreateSuccessWindow");
        if (panel == null)
        {
            GameObject parentObject = Toolbox.UIManager.GetPanel("FrontGUI", false);
            itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateSuccessWindow", parentObject);
            if (itemBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStateList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                string message = Toolbox.SystemText.Get("lbl_shop_0010");
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;
                // The button state is a struct filled field by field, and its tap handler binds to
                // the two-argument TappedOKButton overload.
                buttonState.buttonText = "lbl_btn_0010";
                buttonState.buttonTap = TappedOKButton;
                buttonStateList.Add(buttonState);

                itemBox.SetMessageBoxMessageFromText(message);
                itemBox.SetMessageBoxButtonFromID(buttonStateList.ToArray());
                // Rewrites the position with its own x and y; converting the Vector2 sets z to 0.
                itemBox.TransformRoot.transform.localPosition = new Vector2(itemBox.TransformRoot.transform.localPosition.x, itemBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            MirabexCommonMessageBox messageBox = panel.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }

        ExecArtLtv();
	}

    /// <summary>
    /// Follows the same pattern as CreateSuccessWindow for the cancel result and closes through
    /// TappedOKButton, without sending a payment event.
    /// </summary>
    public void CreateCancelWindow()
    {
        GameObject panel = GameObject.Find("ItemCancelWindow");
        if (panel == null)
        {
            GameObject parentObject = Toolbox.UIManager.GetPanel("FrontGUI", false);
            itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("ItemCancelWindow", parentObject);
            if (itemBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStateList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                string message = Toolbox.SystemText.Get("lbl_shop_0009");
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;
                buttonState.buttonText = "lbl_btn_0010";
                buttonState.buttonTap = TappedOKButton;
                buttonStateList.Add(buttonState);

                itemBox.SetMessageBoxMessageFromText(message);
                itemBox.SetMessageBoxButtonFromID(buttonStateList.ToArray());
                itemBox.TransformRoot.transform.localPosition = new Vector2(itemBox.TransformRoot.transform.localPosition.x, itemBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            MirabexCommonMessageBox messageBox = panel.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// Failure box whose button goes to TappedExistWindow, which either retries or leaves the
    /// screen.
    /// </summary>
    public void CreateFailedWindow()
    {
        GameObject panel = GameObject.Find("CreateFailedWindow");
        if (panel == null)
        {
            GameObject parentObject = Toolbox.UIManager.GetPanel("FrontGUI", false);
            itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateFailedWindow", parentObject);
            if (itemBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStateList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                string message = Toolbox.SystemText.Get("lbl_shop_0011");
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;
                buttonState.buttonText = "lbl_btn_0010";
                buttonState.buttonTap = TappedExistWindow;
                buttonStateList.Add(buttonState);

                itemBox.SetMessageBoxMessageFromText(message);
                itemBox.SetMessageBoxButtonFromID(buttonStateList.ToArray());
                itemBox.TransformRoot.transform.localPosition = new Vector2(itemBox.TransformRoot.transform.localPosition.x, itemBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            MirabexCommonMessageBox messageBox = panel.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }
    
    /// <summary>
    /// Result-box close handler: returns to NotStart, clears isBuyNow, destroys the box and
    /// restores sliding and taps.
    /// </summary>
    public void TappedOKButton(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        NowPhase = PurchasePhase.NotStart;
        isBuyNow = false;
        if (itemBox != null)
        {
            Destroy(itemBox.gameObject);
        }
        SetCanSlide(true);
        EnableScreenBlocker (false);
    }

    /// <summary>
    /// When purchase_retry is 1, the phase returns to NotStart and the plugin is reinitialized,
    /// which can move straight to ResultWait; isBuyNow is left set. Otherwise the purchase is
    /// finalized and the screen leaves for ScreenShopMenu.
    /// </summary>
    public void TappedExistWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (int.Parse(Static.ServerSystemParam.getParam("purchase_retry")) == 1) {
            NowPhase = PurchasePhase.NotStart;
        } else {
            NowPhase = PurchasePhase.Finalize;
            isBuyNow = false;
        }
        if (itemBox != null) {
            Destroy (itemBox.gameObject);
        }
        if (int.Parse (Static.ServerSystemParam.getParam ("purchase_retry")) == 1) {
            PurchaseInitialize ();
        } else {
            SetCanSlide(true);
            EnableScreenBlocker (false);

			Toolbox.UIManager.SetNextScreen("ScreenShopMenu", DestroyUIPrefabInstance, null, false, true);
        }
    }

    /// <summary>
    /// Does nothing when no TapBlocker prefab was created, as on the shop-closed path.
    /// </summary>
    public void EnableScreenBlocker(bool enable)
    {
        string partsName = PrefabName.TapBlocker.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            PartsRootDictionary[partsName].SetActive(enable);
        }
    }

    /// <summary>
    /// Sends a payment event for the product at itemNo, with quantity 1 in JPY, only when its
    /// ResultsPointId is nonzero.
    /// </summary>
    private void ExecArtLtv()
    {
        string price_str = DataShopInfo.ProductInfoList[itemNo].Price.ToString();
        int result_point_id = DataShopInfo.ProductInfoList[itemNo].ResultsPointId;

        if (result_point_id != 0)
        {
            string productId = DataShopInfo.ProductInfoList[itemNo].ProductId;
            double price = DataShopInfo.ProductInfoList[itemNo].Price;
            Partytrack.sendPayment(productId, 1, "JPY", price);
        }
    }

    /// <summary>
    /// Opens a titled popup with one or two buttons and stores it in itemBox, replacing any earlier
    /// reference. The button state is a struct, so adding it to the list copies it, and reusing
    /// state for the second button leaves the first entry intact. The second button is added only
    /// when callback2 is given. The back button then cancels, taps are blocked, and the box is
    /// registered with the TopGUI layer and with the screen fades; the limit popup's callback
    /// undoes both registrations.
    /// </summary>
    public void CreatePopup(
        string popupTitleText,
        string popupMessageText,
        string popupButtonText,
        System.Action<GameObject, MirabexCommonMessageBox> callback = null,
        string popupButtonText2 = "",
        System.Action<GameObject, MirabexCommonMessageBox> callback2 = null)
    {
        itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI", false));
        itemBox.SetMessageBoxMessageFromText(popupMessageText);
        itemBox.SetMessageBoxTitleFromText(popupTitleText);

        List<MirabexCommonMessageBox.MirabexMessageButtonState> stateList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

        MirabexCommonMessageBox.MirabexMessageButtonState state;
        state = new MirabexCommonMessageBox.MirabexMessageButtonState();
        state.buttonText = popupButtonText;
        state.buttonTap = callback;

        stateList.Add(state);

        if (callback2 != null)
        {
            state.buttonText = popupButtonText2;
            state.buttonTap = callback2;

            stateList.Add(state);
        }

        itemBox.SetMessageBoxButtonFromText(stateList.ToArray());
        SetTopCancelButton();

        EnableScreenBlocker(true);

        //アイテムボックスをフェード対象へ
        //フェード前方表示パーツ
        UI.AddObject("TopGUI", itemBox.gameObject);
        Toolbox.ScreenSlideManager.AddFadeParts(itemBox.gameObject);
    }

    /// <summary>
    /// Shop-closed path: the panel's button returns to ScreenShopMenu, just like the back button.
    /// </summary>
    private void SetKakinStop()
    {
        string partsName = PrefabName.KakinStop.ToString();
        if (PartsRootDictionary.ContainsKey(partsName))
        {
            GarbezaUICommonButton button = PartsRootDictionary[partsName].GetButtonComponent("KakinStopButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
            PartsRootDictionary[partsName].SetActive(true);
        }
    }

    /// <summary>
    /// Purchase steps advanced by ExecPurchase; FailedWindow has no step there.
    /// </summary>
    public enum PurchasePhase
    {
        NotStart,
        Start,
        PurchaseRequest,
        ResultWait,
        Finalize,
        FailedWindow,
    }

    /// <summary>
    /// Shared by the state machine and the tap handlers; setting it to NotStart lets a new purchase
    /// begin.
    /// </summary>
    public PurchasePhase NowPhase = PurchasePhase.NotStart;

    /// <summary>
    /// True from StartPurchase until a result or cancel handler clears it. It blocks buy taps, back
    /// navigation and the global menu hook.
    /// </summary>
    private bool isBuyNow = false;

    /// <summary>
    /// The one open message box: popups and result windows overwrite the reference, and the close
    /// handlers destroy it.
    /// </summary>
    private MirabexCommonMessageBox itemBox = null;

    /// <summary>
    /// Text scroller of the read-me window, looked up each time the window opens.
    /// </summary>
    TextScroller scroller;
}
