/*
 * Builds a vertical, scrollable list of menu rows and sends each row tap to another screen or to a
 * software reset. FuncInitialize runs a fixed sequence. It creates the numbered rows, registers
 * the scene's attached parts into the same PartsRootDictionary, and wires the title bar and the
 * global menu. It then labels and places the rows, attaches a slide manager and adds a scroll bar
 * when the list is longer than the visible span. When Mirabex.Data.IsInviteOff() is true, the row
 * count drops from 10 to 9 and delta shifts the tap mapping by one. DestroyUIPrefabInstance is the
 * teardown callback passed to the screen changes.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class ScreenHelp : ScreenControllerBase {
	
	/// <summary>
	/// ToString of these names serves as the prefab name and as the "ShopTopList_&lt;n&gt;" key
	/// prefix for the generated rows.
	/// </summary>
	public enum PrefabName : int {
		ShopTopList,
	}
	
	public enum AttachedPrefabName : int {
		HomeBg,
		HomeTitle,
	}
	
	/// <summary>
	/// A tapped row n maps to MENU_NUM - (n + delta), so with 10 rows and delta 0 the top row (n =
	/// 10) gives 0 and row 1 gives 9.
	/// </summary>
	private enum TappedList : int {
		Campaign,		//0
		Infomation,		//1
		Help,			//2
		Title,			//3
		ChangeUserName,	//4
		Option,			//5
		PurchaseInformation,//6
		TakeoverIssue,//7
		Terms,//8
		Privacy,//9
	}
	
	public MirabexUISlideManager helpSlideManager;
	
	private GameObject anchorObj;
	
	/// <summary>
	/// 0 normally, -1 when IsInviteOff is true, so the remaining rows keep their TappedList
	/// entries. With 9 rows, row 9 gives 9 - (9 - 1) = 1, Infomation.
	/// </summary>
	private int delta = 0;
	
	/// <summary>
	/// Holds both the generated rows and the scene-attached parts. Dictionary.Add throws on a
	/// duplicate key, so the two sources must not share a name.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	private readonly string SCREEN_NAME = "ScreenHelp_screen";

	private List<string> menuNameList = new List<string>();
	
	private List<string> menuLinkList = new List<string>();
	
	/// <summary>
	/// SetPrefabInitParams reads this value, so FuncInitialize must lower it before
	/// CreateUIPrefabInstance runs.
	/// </summary>
	private int MENU_NUM = 10;
	
	private readonly float TEST_LIST_START_POSITION = 200;
	
	/// <summary>
	/// Bottom edge of the visible list area. The visible span START - END is therefore 400 plus
	/// differenceScreenHeight.
	/// </summary>
	private readonly float TEST_LIST_END_POSITION = -200 - GarbezaUIResolution.differenceScreenHeight;
	
	private readonly float TEST_LIST_OFFSET = 140;

	public void SetPrefabInitParams()
	{
		// Dictionary.Add throws if this runs again before DestroyUIPrefabInstance replaces
		// PartsRootInitInfo.
		PartsRootInitInfo.Add(PrefabName.ShopTopList, new Dictionary<string, float>(){ {"num", (float)(MENU_NUM)}});
	}
	
	private MirabexCommonMessageBox shopBox = null;
	
	public override bool FuncInitialize()
	{
		if(Mirabex.Data.IsInviteOff()) {
			MENU_NUM = 9;
			delta = -1;
		}
		
		// The rows must be created and keyed before ShowMenu, SetSlideObject and CreateScrollBar
		// look them up. MakeMenuNameList must precede ShowMenu, which indexes menuNameList.
		// CreateScrollBar sets scrollRate on the manager that SetSlideObject creates.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		SetTopMenuBackButton();
		SetTopMenuButtonText();
		SetTopMenuSwitchButtonVisible();
		MakeMenuNameList();
		ShowMenu();
		SetSlideObject();
		CreateScrollBar();
		
		if(Mirabex.Data.DataInformationVersion.is_update) {
			SetNewBadge(TappedList.Help);
		}

		// Runs after ShowMenu, which activates every registered row, so this hide is not undone.
		if(Mirabex.Data.IsInviteOff()) {
			HideCampaignButton();
		}
		
		return true;
	}

	private void MakeMenuNameList()
	{
		if(!Mirabex.Data.IsInviteOff()) {
			menuNameList.Add(Toolbox.SystemText.Get("screen_help01"));
		}
		menuNameList.Add(Toolbox.SystemText.Get("screen_help03"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help04"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help05"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help06"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help07"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help08"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help09"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help10"));
		menuNameList.Add(Toolbox.SystemText.Get("screen_help11"));
		// Reversing makes index i - 1 match row i: with 10 names, row 10 gets the first text
		// added.
		menuNameList.Reverse();

		if(!Mirabex.Data.IsInviteOff()) {
			menuLinkList.Add("GoCampaign");
		}
		menuLinkList.Add("GoInformation");
		menuLinkList.Add("GoTitle");
		menuLinkList.Add("GoChangeUserName");
		menuLinkList.Add("GoOption");
		menuLinkList.Add("GoPurchaseInformation");
		menuLinkList.Add("GoTakeoverIssue");
		menuLinkList.Add("GoTerms");
		menuLinkList.Add("GoPrivacy");
		menuLinkList.Reverse();
	}

	public void SetScreenAttachedPrefabsPartsRoot(){
		// Registers each objLists entry that has a PartsRoot child with a manager, keyed by the
		// entry's key. The title bar is later read under the HomeTitle key. A missing node or
		// config leaves the dictionary unchanged.
		GameObject screenNode = GameObject.Find(SCREEN_NAME);
		if(screenNode != null){
			GarbezaSceneConfig config = screenNode.GetComponent<GarbezaSceneConfig>(); 
			if(config != null){
				foreach(KeyValuePair<string, GameObject> pair in config.objLists){
					Transform partsRootTransform = GarbezaUIUtility.FindChildRecursively(pair.Value.transform, "PartsRoot");
					if(partsRootTransform != null){
						MirabexUIPartsRootManager manager = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
						if(manager != null){
							manager.StartUpInit(true);
							PartsRootDictionary.Add(pair.Key, manager);
						}
					}
				}
			}
		}
	}

	public void ShowMenu()
	{
		// Row i sits at y = 200 - 140 * (MENU_NUM - i). With 10 rows, row 10 is at 200 and row 1
		// at -1060. Rows not in the dictionary are skipped.
		for(var i = MENU_NUM; 1 <= i; i--)
		{
			var prefabName = PrefabName.ShopTopList + "_" +i.ToString();
			if(PartsRootDictionary.ContainsKey(prefabName)) {
				PartsRootDictionary[prefabName].transform.localPosition = new Vector2(0,TEST_LIST_START_POSITION - TEST_LIST_OFFSET * (MENU_NUM - 1 - (i - 1)));
				PartsRootDictionary[prefabName].SetChildText("UILabel", menuNameList[i - 1]);
				PartsRootDictionary[prefabName].SetActiveSpecifiedObject("badge", false);
				GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("ListBoard");
				if(button != null) {
					// All rows share one handler, which identifies the row from its parts root
					// name.
					button.OnTapDelegate = TappedListButton;
				}
				PartsRootDictionary[prefabName].SetActive(true);
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if(factory != null){
			// Any global menu button tap tears down this screen's parts.
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if(factory != null){
			factory.SetSlideMenuTextId("other_scroll_01");
		}
	}
	

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		PrefabName[] keyArray = PartsRootInitInfo.Keys.ToArray();
		foreach (var prefabName in keyArray){
			string prefabNameString = prefabName.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefabNameString, 
				PartsRootInitInfo[prefabName], PartsRootDictionary, false);
		}
		shopBox = null;
	}

	public void DestroyUIPrefabInstance()
	{
		helpSlideManager.canSlide = false;
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> pair in PartsRootDictionary){
			pair.Value.DestroyUIObject();
		}
		if(shopBox)
		{
			Destroy(shopBox.gameObject);
		}
		
		// anchorObj is the parent of the scroll bar. Setting it to null makes a second call skip
		// it.
		if(anchorObj != null) {
			GameObject.Destroy(anchorObj);
			anchorObj = null;
		}
		
		// Fresh dictionaries let the later Add calls run again without duplicate-key errors.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	private void TappedListButton(GameObject goObj){
		// The tapped object must be a direct child of the parts root. If its parent has no
		// manager, the tap is ignored.
		MirabexUIPartsRootManager rootManager = goObj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if(rootManager != null){
			int num = MirabexUIUtility.ExtractNameToInt(rootManager.GetName());
			// Values outside TappedList fall to the default case and do nothing.
			TappedList  menuListNum = (TappedList)(MENU_NUM - (num + delta));

			switch(menuListNum){
			case TappedList.Campaign:
				GoCampaignMenu();
				break;
			case TappedList.Infomation:
				GoInfomationMenu();
				break;
			case TappedList.Help:
				GoHelpMenu();
				break;
			case TappedList.Title:
				GoTitleMenu();
				break;
			case TappedList.ChangeUserName:
				GoChageUserNameMenu();
				break;
			case TappedList.Option:
				GoOptionMenu();
				break;
			case TappedList.PurchaseInformation:
				GoPurchaseInformationMenu();
				break;
			case TappedList.TakeoverIssue:
				GoTakeoverIssue();
				break;
			case TappedList.Terms:
				GoTerms();
				break;
			case TappedList.Privacy:
				GoPrivacy();
				break;
			default:
				break;
			}
		}
	}

	public void SetTopMenuBackButton()
	{
		var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

		if(PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			GarbezaUICommonButton button = PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");

			if(button != null)
			{
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		Toolbox.UIManager.SetNextScreen("ScreenHome", DestroyUIPrefabInstance);
	}

	public void SetTopMenuButtonText()
	{
		var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

		if(PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			PartsRootDictionary[attachedPrefabName].SetChildTextId("TitleText", "screen_help_title01");
		}
	}

	public void SetTopMenuSwitchButtonVisible()
	{
		var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();

		if(PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	public void SetSlideObject()
	{
		// Adds a new component on every call and feeds it the registered rows from top to bottom.
		helpSlideManager = gameObject.AddComponent<MirabexUISlideManager>();

		for(var i = MENU_NUM; 1 <= i; i--)
		{
			var prefabName = PrefabName.ShopTopList + "_" + i.ToString();
			if(PartsRootDictionary.ContainsKey(prefabName))
			{
				helpSlideManager.SetSlideObject(PartsRootDictionary[prefabName].gameObject);
			}
		}

		helpSlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		helpSlideManager.ListStartPosition = TEST_LIST_START_POSITION;
		helpSlideManager.ListEndPosition = TEST_LIST_END_POSITION;
		helpSlideManager.canSlide = CheckCanSlide();
	}
	
	public void CreateScrollBar()
	{
		var prefabName = PrefabName.ShopTopList + "_1";

		if(PartsRootDictionary.ContainsKey(prefabName) && 0 < MENU_NUM)
		{
			// h below is the height of row 1's ListBoard, used as the height of every row.
			Vector3 listStartPosition = (Vector3)PartsRootDictionary[prefabName].GetUIParts("ListBoard").GetPartsSize();

			float initPos = TEST_LIST_START_POSITION + listStartPosition.y / 2;
			float offset = TEST_LIST_OFFSET - listStartPosition.y;
			// The h terms cancel, leaving TEST_LIST_OFFSET * (MENU_NUM - 1), which is 1260 for 10
			// rows.
			float calcSize = (offset) * (MENU_NUM-1) + listStartPosition.y * (MENU_NUM-1);
			// Visible span plus half a row, divided by the list length. With h = 100 and
			// differenceScreenHeight = 0: (400 + 50) / 1260 ≈ 0.357, so a bar is built. A rate of
			// 1 or more means the list fits.
			float rate = ((TEST_LIST_START_POSITION - TEST_LIST_END_POSITION) + listStartPosition.y / 2) / calcSize;

			if(rate < 1)
			{
				GameObject panel = Toolbox.UIManager.GetPanel("GUI");
				if(panel != null) {
					anchorObj = GarbezaUIUtility.AddChild(panel);
					UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
					anchor.side = UIAnchor.Side.Top;
					anchor.runOnlyOnce = true;
					
					MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1, true);
					
					Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
					scrollBar.transform.localPosition = new Vector3(280.0f, initPos - 480.0f, 0.0f);
					
					// The track is the span plus one row and the thumb is the track times rate. In
					// the example that is 500 and (int)178.57 = 178.
					scrollBar.SetBarSize((int)((TEST_LIST_START_POSITION - TEST_LIST_END_POSITION) + listStartPosition.y), 
						(int)(((TEST_LIST_START_POSITION - TEST_LIST_END_POSITION) + listStartPosition.y) * rate));
					
					helpSlideManager.scrollRate = (pos) => {
						// limitPos is the list length beyond the visible span, 1260 - 400 = 860 in
						// the example. The slide position is scaled into 0..1 and clamped so the
						// thumb stays on the track.
						float limitPos = calcSize - (TEST_LIST_START_POSITION - TEST_LIST_END_POSITION);
						float _rate = pos / limitPos;
				
						_rate = Mathf.Clamp(_rate, 0.0f, 1.0f);
						
						scrollBar.SetRate(_rate);
					};
				}
			}
		}
	}

	public bool CheckCanSlide()
	{
		// With no rows there is nothing to slide.
		if(MENU_NUM < 1) {
			return false;
		}
		var prefabName = PrefabName.ShopTopList + "_1";

		// Row 1 is indexed without a check, so "ShopTopList_1" must be registered or a
		// KeyNotFoundException is thrown.
		Vector3 listStartPosition = (Vector3)PartsRootDictionary[prefabName].GetUIParts("ListBoard").GetPartsSize();
		float offset = TEST_LIST_OFFSET - listStartPosition.y;
		float calcSize = (offset) * (MENU_NUM-1) + listStartPosition.y * (MENU_NUM-1);
		float rate = ((TEST_LIST_START_POSITION - TEST_LIST_END_POSITION) + listStartPosition.y / 2) / calcSize;
		
		// Same rate as CreateScrollBar, so sliding is enabled exactly when a scroll bar would be
		// built.
		if(1 <= rate) {
			return false;
		}
		return true;
	}

	public void GoCampaignMenu()
	{
		Toolbox.UIManager.SetNextScreen("ScreenCampaign", DestroyUIPrefabInstance, null, false, true);
	}
	
	public void GoInfomationMenu()
	{
		Toolbox.UIManager.SetNextScreen("ScreenNotice", DestroyUIPrefabInstance);
	}
	
	public void GoHelpMenu()
	{
		Toolbox.UIManager.SetNextScreen("ScreenHelpMenu", DestroyUIPrefabInstance, null, false, true);
	}
	
	public void GoTitleMenu()
	{
		// Unlike the other targets, this passes no teardown callback.
		MirabexSystem.SoftwareReset();
	}
	
	public void GoChageUserNameMenu()
	{
		Toolbox.UIManager.SetNextScreen("ScreenChangeUserName", DestroyUIPrefabInstance, null, false, true);
	}
	
	public void GoOptionMenu()
	{
		Toolbox.UIManager.SetNextScreen("ScreenOption", DestroyUIPrefabInstance, null, false, true);
		
	}

	public void GoPurchaseInformationMenu()
	{
		Toolbox.UIManager.SetNextScreen("ScreenPurchaseInformation", DestroyUIPrefabInstance, null, false, true);
	}

	public void GoTakeoverIssue()
	{
		Toolbox.UIManager.SetNextScreen("ScreenTakeoverIssue", DestroyUIPrefabInstance, null, false, true);
	}

	public void GoTerms()
	{
		Toolbox.UIManager.SetNextScreen("ScreenTerms", DestroyUIPrefabInstance, null, false, true);
	}

	public void GoPrivacy()
	{
		Toolbox.UIManager.SetNextScreen("ScreenPrivacy", DestroyUIPrefabInstance, null, false, true);
	}

	private void SetNewBadge(TappedList list)
	{
		// Counts all ten TappedList values whatever IsInviteOff returns.
		int listCount = System.Enum.GetNames(typeof(TappedList)).Length;
		// The row number is 11 - value, so Help (2) gives row 9.
		int prefabNameNumber = listCount - ((int)list - 1);
		var prefabName = PrefabName.ShopTopList + "_" + prefabNameNumber.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			Transform partsTransform = GarbezaUIUtility.FindChildRecursively(PartsRootDictionary[prefabName].transform, "newLabel");
			// If a part is missing, the method returns, leaving the parts already activated on.
			if(!partsTransform)
			{
				return;
			}
			partsTransform.gameObject.SetActive(true);
			
			partsTransform = GarbezaUIUtility.FindChildRecursively(PartsRootDictionary[prefabName].transform, "newLabelText");
			if(!partsTransform)
			{
				return;
			}

			GameObject newLabelTextObj = partsTransform.gameObject;
			newLabelTextObj.SetActive(true);

			GarbezaUIText textComponent = newLabelTextObj.GetComponent<GarbezaUIText>();
			if(!textComponent)
			{
				return;
			}
			textComponent.SystemID = "default";
			textComponent.Text = "!";
		}
	}

	public void HideCampaignButton()
	{
		// Row 10 is the top row. It is hidden only if it was registered.
		var prefabName = PrefabName.ShopTopList + "_10";
		
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(false);
		}
	}
}
