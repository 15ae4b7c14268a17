/*
 * Builds a vertically sliding list with one row per helper user and lets the player pick one
 * before moving to the quest deck screen. FuncInitialize drives setup in order: it creates one row
 * prefab per helper, collects the screen's attached PartsRoot managers, wires the global menu and
 * title bar, then fills and positions each row. It then creates the slide manager and, when the
 * rows are taller than the visible span, a scroll bar that follows the slide position.
 * PartsRootDictionary is the lookup every step shares. DestroyUIPrefabInstance tears everything
 * down and is passed as the callback for back, next-screen and global-menu navigation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class ScreenHelperList : ScreenControllerBase{
	
	public enum PrefabName {
		HelperList,
	}
	
	public enum AttachedPrefabName {
		HomeBg,
		HomeTitle,
	}

	public const float EXP_GAUGE_FRAME = 99.0f;
	public const float STAMINA_GAUGE_FRAME = 99.0f;

	public const float BOTTOM_TEXT_SLIDE_SPEED = 1.0f;
	
	bool isInit = false;
	/// <summary>
	/// Maps names to PartsRoot managers: helper rows are looked up as "HelperList_" plus a 1-based
	/// index, and attached objects by their scene-config key.
	/// </summary>
	Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Holds the helper count under "num" and is passed as-is to
	/// MirabexUIUtility.CreateUIPrefabInstance.
	/// </summary>
	Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	
	HelperUserInfo[] helperList;
	int helperListNum;
	
	/// <summary>
	/// The top row sits at y=200 and each later row 140 lower. The end position is lowered by
	/// GarbezaUIResolution.differenceScreenHeight, so with a difference of 0 the visible span is
	/// 200 - (-200) = 400.
	/// </summary>
	readonly float LIST_START_POSITION = 200;
	readonly float LIST_END_POSITION = -200 - GarbezaUIResolution.differenceScreenHeight;
	readonly float LIST_OFFSET = 140;
	
	GameObject anchorObj;
	
	public List<float>	speedList = new List<float>();

	public MirabexUISlideManager	SlideManager;
	
	/// <summary>
	/// Element i of the fetched array always maps to row "HelperList_(i+1)". This must run once per
	/// PartsRootInitInfo lifetime, because Dictionary.Add throws on a second HelperList key.
	/// </summary>
	public void SetPrefabInitParams() {
		
		helperList = Mirabex.Data.HelperList.getList(Mirabex.HelperList.SortType.None);
		helperListNum = helperList.Length;
		
		PartsRootInitInfo.Add(PrefabName.HelperList, new Dictionary<string, float>(){
			{"num", helperListNum},
		});
	}

	/// <summary>
	/// Rows must exist before they are filled by ShowHelper and registered by SetSlideObject, so
	/// prefab creation comes first.
	/// </summary>
	public override bool FuncInitialize() {
		
		CreateUIPrefabInstance();
		
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		
		SetTopMenuBackButton();
		SetTopMenuButtonText();
		SetTopMenuSwitchButtonVisible();
		
		ShowHelper();
		
		SetSlideObject();
		

		// Row 1 serves as the size sample for every row.
		string prefabName = PrefabName.HelperList + "_" + 1;

		if(PartsRootDictionary.ContainsKey( prefabName ) && helperListNum > 0){
			//縦スクロールバーの作成
			Vector3 size = (Vector3) PartsRootDictionary[prefabName].GetUIParts("ListBoard").GetPartsSize();
			
			float position = LIST_START_POSITION + size.y / 2;
			float offset = LIST_OFFSET - size.y;
			
			// This reduces to LIST_OFFSET * (n-1). For example, 5 helpers give 140 * 4 = 560.
			float calcSize = offset * (helperListNum-1) + size.y * (helperListNum-1);
			
			// The visible span plus half a row, divided by the list length. With a row height of
			// 120 and 5 helpers this is (400+60)/560 ≈ 0.82, so a bar is made. With 4 helpers it
			// is 460/420 > 1, so no bar is made.
			float barScale = (LIST_START_POSITION - LIST_END_POSITION + size.y / 2) / calcSize;
			
			if(barScale < 1.0f){
				GameObject parentObj = Toolbox.UIManager.GetPanel("GUI", false);
				if(parentObj != null){
					//どっちか座標のアンカーつけたくて
					anchorObj = GarbezaUIUtility.AddChild(parentObj, null );
					UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
					anchor.side = UIAnchor.Side.Top;
	                anchor.runOnlyOnce = true;

					var scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1.0f, true);
					
					Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
					scrollBar.transform.localPosition = new Vector3(280, position - 480, 0);
					// The full bar length is the span plus one row, and the thumb is that length
					// times barScale.
					scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + size.y), (int)((LIST_START_POSITION - LIST_END_POSITION + size.y) * barScale));
					
					SlideManager.scrollRate = (pos)=>{
						
						// The scrollable distance is the list length minus the visible span. With
						// the example above that is 560 - 400 = 160, so a pos of 80 maps to rate
						// 0.5.
						float lmt = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
					
						float rate = pos / lmt;
						rate = Mathf.Clamp(rate,0.0f,1.0f);
						
						scrollBar.SetRate(rate);
					};
					
					Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
				}
				
			}
		}
		
		// Set only after all setup has finished, so callers polling IsInit never see a half-built
		// screen.
		isInit = true;
		return true;
	}
	
	public bool IsInit() {
		return isInit;
	}

	public void CreateUIPrefabInstance() {
		
		SetPrefabInitParams();
		
		// The only key is HelperList, so this creates just the row prefabs.
		var nameArray = PartsRootInitInfo.Keys.ToArray();
		
		for (int i = 0; i < nameArray.Length; i++) {
			PrefabName e = nameArray[i];
			string prefix = e.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefix, PartsRootInitInfo[e], PartsRootDictionary, false);
		}
	}
	
	public void DestroyUIPrefabInstance() {
	
		// Sliding is stopped before the objects it moves are destroyed.
		SlideManager.canSlide = false;
		
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> pair in PartsRootDictionary) {
			pair.Value.DestroyUIObject();
		}
		
		// Fresh dictionaries let SetPrefabInitParams and SetScreenAttachedPrefabsPartsRoot Add
		// keys again on a later setup.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		
		if(anchorObj != null){
			Destroy(anchorObj);
		}
		
		// Clears the callback so the character info view no longer calls back into this torn-down
		// screen.
		CharacterInfomationFactory factory = CharacterInfomationFactory.instance;
		if (factory != null) {
			factory.FinishDelegate = null;
		}
	}

	/// <summary>
	/// Registers each attached object from the scene config, such as HomeTitle, under its config
	/// key after StartUpInit. A key already present makes Add throw.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot() {
		GameObject obj = GameObject.Find("ScreenHelperList_screen");
		if (obj != null) {
			GarbezaSceneConfig screenConfig = obj.GetComponent<GarbezaSceneConfig>();
			if (screenConfig != null) {
				foreach (KeyValuePair<string, GameObject> child in screenConfig.objLists) {
					Transform partsRootTransform = child.Value.transform.FindChildRecursively("PartsRoot");
					if (partsRootTransform != null) {
						MirabexUIPartsRootManager manager = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
						if (manager != null) {
							//PartsRootの初期化処理
							manager.StartUpInit(true);
							PartsRootDictionary.Add(child.Key, manager);
						}
					}
				}
			}
		}
	}
	
	public void SetGlobalMenuDelegate() {
		
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null) {
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}
	
	public void SetGlobalSlideMessage(){
	
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null){
			factory.SetSlideMenuTextId("quest_scroll_05");
		}
	}

	/// <summary>
	/// A PrefabNumber of 0 targets the unnumbered name, and a positive number appends "_N". For
	/// example, (HelperList, 2) gives "HelperList_2".
	/// </summary>
	public void ShowPrefab(PrefabName name, int PrefabNumber = 0) {
		string nameStr = name.ToString();
		if (0 < PrefabNumber) {
			nameStr = nameStr + "_" + PrefabNumber.ToString();
		}

		if (PartsRootDictionary.ContainsKey(nameStr)) {
			PartsRootDictionary[nameStr].SetActive(true);
			PartsRootDictionary[nameStr].PlaySpritesAnimation(false);
		}
	}
	
	public void HidePrefab(PrefabName name, int PrefabNumber = 0) {
		string nameStr = name.ToString();
		if (0 < PrefabNumber) {
			nameStr = nameStr + "_" + PrefabNumber.ToString();
		}
		if (PartsRootDictionary.ContainsKey(nameStr)) {
			PartsRootDictionary[nameStr].SetActive(false);
		}
	}
	
	/// <summary>
	/// Rows are registered from last to first; with 3 helpers the order is HelperList_3, _2, _1.
	/// </summary>
	public void SetSlideObject() {
		SlideManager = gameObject.AddComponent<MirabexUISlideManager>();
		for (int i = helperListNum;  1 <= i; i--) {
			string Key = PrefabName.HelperList + "_" + i.ToString();
			if (PartsRootDictionary.ContainsKey( Key )) {
				SlideManager.SetSlideObject(PartsRootDictionary[Key].gameObject);
			}
		}
		SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		
		
		SlideManager.ListStartPosition = LIST_START_POSITION;
		SlideManager.ListEndPosition = LIST_END_POSITION;
		
		SlideManager.canSlide = CheckCanSlide();
	}
	
	/// <summary>
	/// Repeats the barScale calculation from FuncInitialize and returns true only when barScale
	/// &lt; 1, which keeps sliding in step with whether a scroll bar is needed. It reads
	/// HelperList_1 without a ContainsKey check, so it relies on that row having been created.
	/// </summary>
	public bool CheckCanSlide() {
		
		if( helperListNum < 1 ){
			return false;
		}

        // 要素チェック
        string prefabName = PrefabName.HelperList + "_" + 1;

        //リストパネルのオフセットを取得
        Vector3 size = (Vector3)PartsRootDictionary[prefabName].GetUIParts("ListBoard").GetPartsSize();
        float offset = LIST_OFFSET - size.y;

        //リストパネル全体のサイズを計算
        float calcSize = offset * (helperListNum - 1) + size.y * (helperListNum - 1);

        float barScale = (LIST_START_POSITION - LIST_END_POSITION + size.y / 2) / calcSize;

        //プレイリスト表示がリストより小さいとき
        if(1.0f <= barScale){
			
			return false;
		};
		
		return true;
	}
	
	/// <summary>
	/// Hides the system button and its background in the title bar on this screen.
	/// </summary>
	public void SetTopMenuSwitchButtonVisible() {
		
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if (PartsRootDictionary.ContainsKey(prefabName)) {
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButton",false);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButtonBg",false);
		}
	}	

	public void SetTopMenuButtonText() {
		
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if (PartsRootDictionary.ContainsKey(prefabName)) {
			PartsRootDictionary[prefabName].SetChildText("TitleText", "フレンド選択");
		}
	}
	
	public void SetTopMenuBackButton() {
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName)) {
			GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("BackButton");
			if (button != null) {
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	/// <summary>
	/// The back navigation is given DestroyUIPrefabInstance as its teardown step.
	/// </summary>
	public void TappedTopMenuBackButton(GameObject gameObject) {
		
		Toolbox.UIManager.SetBackScreen(DestroyUIPrefabInstance, null, false, true);
	}
	
	public void ShowHelper(){
			
		// Row i+1 shows helperList[i] at y = 200 - 140*(n-1-i), so the last helper sits at the
		// top. With 3 helpers, row 3 is at 200, row 2 at 60 and row 1 at -80.
		for(int i = helperListNum - 1; 0 <= i; i--){
			string prefabName = PrefabName.HelperList + "_" + (i + 1).ToString();

			if (PartsRootDictionary.ContainsKey(prefabName)) 
			{
				PartsRootDictionary[prefabName].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * (helperListNum - 1 - i));
				
				PartsRootDictionary[prefabName].SetChildText("playerNameText", helperList[i].Name);
				
				string rankStr = string.Format(Toolbox.SystemText.Get("screen_helperlist_01"),helperList[i].Rank);
				PartsRootDictionary[prefabName].SetChildText("playerLevelText", rankStr);
				
				if(helperList[i].IsFriend){
					PartsRootDictionary[prefabName].SetChildTextId("friendText", "screen_helperlist_03");
				}
				else{
					PartsRootDictionary[prefabName].SetChildTextId("friendText", "screen_helperlist_02");
				}
				
				string friendPointStr = string.Format(Toolbox.SystemText.Get("screen_helperlist_04"),helperList[i].FriendPoint);
				PartsRootDictionary[prefabName].SetChildText("friendPointText", friendPointStr);
				
				Dictionary<CharaId,CharacterParam> charaParams = Mirabex.Data.Static.CharacterParamList.List;
								
				GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("ListBoard");
				if (button != null) {
					// A tap selects the helper, a press opens the character info, and the release
					// handler re-enables the button.
					button.OnTapDelegate = TappedHelperList;
					button.pressedProc = PressingHelperIcon;
					button.OnPressDelegate = PressedHelperIcon;
				}
				
				// The row is activated before the character check, so a helper with an unknown
				// CharaId still shows its text but gets no icon.
				PartsRootDictionary[prefabName].SetActive(true);
                if (!charaParams.ContainsKey((CharaId)helperList[i].Character.CharaId))
                {
                    UnityEngine.Debug.Log("Helper UserID:" + helperList[i].UserId + " is invalid!");
                    continue;
                }
				CharacterParam chara = charaParams[(CharaId)helperList[i].Character.CharaId];
				if (chara != null) {
					//チャラ表示
					GarbezaUIParts iconImg = PartsRootDictionary[prefabName].GetUIParts("charaIcon");
                    if (iconImg != null && chara != null) {
                        GameObject iconImgObject = GarbezaUIUtility.AddChild(PartsRootDictionary[prefabName].gameObject, null);
                        iconImgObject.name = "helperIcon_" + i;
						GarbezaUIParts iconSize = PartsRootDictionary[prefabName].GetUIParts("charaIcon");

						GarbezaUIParts PanelSize = PartsRootDictionary[prefabName].GetUIParts ("ListBoard");

						//ぱねる（絆Ver2～）のオフセット分だけ下にずらす
						Vector3 adjustIconPos = new Vector3(iconSize.transform.localPosition.x, iconSize.transform.localPosition.y + PanelSize.transform.localPosition.y, PartsRootDictionary[prefabName].transform.localPosition.z - 10);
	
					MirabexBundleIconSprite iconSprite = MirabexBundleIconSprite.CreateBundleIconParts(
    					"icon",
    					adjustIconPos,
    					iconSize.transform.localScale,
    					iconImgObject
					);

						iconSprite.SetIconFromCharacter(
							helperList[i].Character, MirabexBundleIconSprite.IconLabelTextType.Lv,null,2, false);
						
						// Registering the icon with AddFadeParts makes it fade together with the
						// screen.
						Toolbox.ScreenSlideManager.AddFadeParts(iconImgObject);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// The row's name number becomes a 1-based index; for example, "HelperList_3" gives 3, which
	/// selects helperList[2]. The selection is stored before moving to ScreenQuestDeck.
	/// </summary>
	private void TappedHelperList(GameObject obj){
		
		MirabexUIPartsRootManager Parent = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if (Parent != null) {
			int i = Parent.GetName().ExtractNameToInt();
		
			HelperUserInfo item = helperList[i-1];
			
			Mirabex.Data.UserStatus.SelectHelper = item;
			Toolbox.UIManager.SetNextScreen("ScreenQuestDeck", DestroyUIPrefabInstance, null, true, true);
		}
		
	}
	
	/// <summary>
	/// Runs while the button is held. It does nothing while the finger is moving or the button is
	/// already disabled, so one press opens the info view only once.
	/// </summary>
	public void PressingHelperIcon(GameObject obj) {
		
		//無駄な処理のような気もするけど・・・
		GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
		
		if(button != null 
		&& SlideManager.isFingerMoving == false
		&& button.Disable == false ){
			
			MirabexUIPartsRootManager Parent = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
			
			if (Parent != null) {
				int i = Parent.GetName().ExtractNameToInt();
				HelperUserInfo item = helperList[i-1];
				
				if (item != null) {
					//ボタンを押せないようにして押す
					button.Disable = true;
					
					CharacterInfomationFactory factory = CharacterInfomationFactory.instance;
					
					if (factory != null) {
						SlideManager.canSlide = false;
						
						GameObject parent = Toolbox.UIManager.GetPanel("GUI",false);
						
						// Every child of the GUI panel is hidden while the info view is shown, and
						// SetSlideEnableForDelegate shows them again.
						foreach (Transform child in parent.transform) {
							child.gameObject.SetActive(false);
						}
						
						factory.FinishDelegate = SetSlideEnableForDelegate;
						
						factory.ShowCharacterInfomation(item.Character, false, true);
					}
					
					// The button is released whenever the helper entry is non-null, even if the
					// factory instance is null.
					button.ForceButtonRelease();
				}
			}
		}
	}
	
	/// <summary>
	/// Undoes the Disable set in PressingHelperIcon so the row can be pressed again.
	/// </summary>
	public void PressedHelperIcon(GameObject obj) {
		
		GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
		
		if(button != null
		&& button.Disable == true){
			button.Disable = false;
		}
	}
	
	/// <summary>
	/// Called when the character info view finishes. It restores the GUI panel children, resets
	/// Inertia to 0 and then turns sliding back on.
	/// </summary>
	public void SetSlideEnableForDelegate(){
		
		GameObject parent = Toolbox.UIManager.GetPanel("GUI",false);
			
		foreach (Transform child in parent.transform) {
			child.gameObject.SetActive(true);
		}
		
		SlideManager.Inertia = 0;
		SlideManager.canSlide = true;
	}
}
