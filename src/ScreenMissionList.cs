/*
 * Runs the mission list screen. It builds the list rows and the overlay prefabs, registers their
 * parts roots in one shared dictionary keyed by prefab name, and fills each row from the mission
 * data. Tapping a row opens a reward popup whose OK button, depending on the mission's status,
 * starts the linked quest, claims the reward over the network, or is hidden. FuncInitialize has to
 * create and register the parts before anything looks them up, and it has to create the slide
 * manager before sliding is toggled. The flags isPopUp and tappedPopUpButton are shared by every
 * tap handler and keep taps from being handled twice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

public class ScreenMissionList : ScreenControllerBase 
{
	/// <summary>
	/// シーン上にアタッチされているプレファブ名の列挙
	/// </summary>
	public enum AttachedPrefabName
	{
		/// <summary>
		/// 背景
		/// </summary>
		HomeBg,	
		/// <summary>
		/// タイトル表記のUIプレファブ
		/// </summary>
		HomeTitle,
	};

	/// <summary>
	/// プレハブ名の列挙
	/// </summary>
	public enum PrefabName
	{
		MissionList,
		MissionRewardPopup,
		MissionUnplayableQuestPopup,
		TapBlocker,
	}

	/// <summary>
	/// NG button layout: beside a visible OK button it sits at x -120 and is 160 wide; alone it is
	/// centred at x 0 and is 320 wide; its height is 56 in both cases.
	/// </summary>
	private const float NGBUTTON_DEFAULT_X = -120f;
	private const float NGBUTTON_SINGLE_X = 0f;
	private const int NGBUTTON_DIMENSION_H = 56;
	private const int NGBUTTON_DEFAULT_DIMENSION_W = 160;
	private const int NGBUTTON_SINGLE_DIMENSION_W = 320;	

	/// <summary>
	/// Reward sprite names: ITEM_NAME is joined with a parts picture id, so id 5 gives "item_L_5";
	/// orb rewards use ORB_NAME as it is.
	/// </summary>
	private const string ITEM_NAME = "item_L_";
	private const string ORB_NAME = "item_L_17";

	/// <summary>
	/// Row i (0-based) is placed at y = LIST_START_POSITION - LIST_OFFSET * i. GetPageSize adds
	/// LIST_PAGESIZE to an extra height that depends on the aspect ratio.
	/// </summary>
	private const float LIST_START_POSITION = -250;
	private const float LIST_PAGESIZE = 500;
	private const float LIST_OFFSET = 140;

	// Params
	private bool isInit = false;
	/// <summary>
	/// Filled by SetPrefabInitParams. Row keys "MissionList_n" run from 1 to missionListNum, and
	/// row n maps to missionList[n - 1].
	/// </summary>
	private Mission[] missionList;
	private int missionListNum;
	/// <summary>
	/// Set when the reward popup opens. The challenge and receive handlers and both stamina checks
	/// read it.
	/// </summary>
	private Mission currentMission;
	/// <summary>
	/// True when opening the popup sent a MissionCheck request for a New mission; closing the popup
	/// then reloads the screen instead of just hiding it.
	/// </summary>
	private bool needReflesh;
	/// <summary>
	/// While true, taps on list rows are ignored.
	/// </summary>
	private bool isPopUp;
	/// <summary>
	/// Guards every popup and window button against repeated taps. It is cleared when the popup
	/// closes without a reload, when a message box is dismissed, or when the back button on the
	/// unplayable popup is tapped.
	/// </summary>
	private bool tappedPopUpButton;

	/// <summary>
	/// Holds whichever message box was last created or found. Each window method overwrites it, and
	/// the dismiss handlers destroy whatever it points to.
	/// </summary>
	private MirabexCommonMessageBox staminaBox = null;
	private MirabexUISlideManager slideManager;
	private MirabexCommonScrollbar scrollBar;
	/// <summary>
	/// Set in MakeScrollBar. The scroll callback divides the slide position by it to get the bar
	/// rate.
	/// </summary>
	private float scrollRange;
	private float scrollBarSize = 640f;

	// PartsRootManager
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Per-prefab parameters passed to MirabexUIUtility.CreateUIPrefabInstance: "num" for the list
	/// (the mission count) and "depth" 1 for each overlay.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// Uses Dictionary.Add, so a second call on the same instance throws on the duplicate keys. It
	/// is meant to run once, through CreateUIPrefabInstance.
	/// </summary>
	public void SetPrefabInitParams()
	{
		this.missionList = MissionList.List;
		this.missionListNum = MissionList.getMissionListNum();
		// The count is stored as a float only because the info dictionary holds float values.
		this.PartsRootInitInfo.Add(PrefabName.MissionList, new Dictionary<string, float>(){{"num", (float)missionListNum}});
		this.PartsRootInitInfo.Add(PrefabName.MissionRewardPopup, new Dictionary<string, float>(){{"depth", 1}});
		this.PartsRootInitInfo.Add(PrefabName.MissionUnplayableQuestPopup, new Dictionary<string, float>(){{"depth", 1}});
		this.PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>(){{"depth", 1}});
	}

	public override bool FuncInitialize()
	{
		// Must come first: every later step looks up entries that this call and the next one put
		// into PartsRootDictionary.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();

		// The three top-menu calls below quietly do nothing when no HomeTitle parts root was found
		// in the scene.
		SetGlobalSlideMessage();

		SetTopMenuBackButton();
		SetTopMenuButtonText();
		SetTopMenuSwitchButtonVisible();

		// Rows are filled and shown before they are handed to the slide manager.
		ShowMission();

		// Creates slideManager. SetCanSlide and DestroyUIPrefabInstance both use it, so they
		// depend on this having run.
		SetSlideObject();

		this.isInit = true;
		return true;
	}

	public bool IsInit()
	{
		return isInit;
	}

	public override bool FuncFinalize()
	{
		DestroyUIPrefabInstance();
		return true;
	}

	/// <summary>
	/// Uiプレファブの生成
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();

		PrefabName[] prefablist = this.PartsRootInitInfo.Keys.ToArray();
		
		foreach(PrefabName element in prefablist)
		{
			string key = element.ToString();
			
			// The helper gets the prefab name, its parameters and the shared dictionary that the
			// created parts are registered into.
			MirabexUIUtility.CreateUIPrefabInstance(key, PartsRootInitInfo[element], PartsRootDictionary);
		}
	}

	/// <summary>
	/// Uiプレファブの破棄
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		// Needs slideManager from SetSlideObject. This method is also the global menu delegate and
		// the screen-change callback, so it can run more than once; after the first run the
		// dictionary below is empty and the loop does nothing.
		slideManager.canSlide = false;
		UserStatus.IsSelectQuestEvent = false;
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> pair in this.PartsRootDictionary)
		{
			pair.Value.DestroyUIObject();
		}
		// A fresh dictionary means later lookups by key fail their ContainsKey checks instead of
		// reaching destroyed objects.
		this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

		// スタミナ確認ボックスの破棄
		if (staminaBox != null)
		{
			DestroyObject(staminaBox.gameObject);
		}
	}

	/// <summary>
	/// シーン上にアタッチされているプレファブの
	/// MirabexUIPartsRootManagerコンポーネントを取得、格納する
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// Finds the screen root by object name. If the root or its scene config is missing,
		// nothing is registered.
		GameObject screenObj = GameObject.Find("ScreenMissionList_screen");
		
		if (screenObj != null)
		{
			GarbezaSceneConfig sceneConfig = screenObj.GetComponent<GarbezaSceneConfig>();
			
			if (sceneConfig != null)
			{
				foreach (KeyValuePair<string, GameObject> scenePair in sceneConfig.objLists)
				{
					// Each configured scene object is searched recursively for a "PartsRoot"
					// child. Its manager is initialised with StartUpInit and then registered under
					// the scene config key, which must match an AttachedPrefabName such as
					// "HomeTitle". Dictionary.Add throws if that key is already present.
					Transform trans = GarbezaUIUtility.FindChildRecursively(scenePair.Value.transform, "PartsRoot");
					
					if (trans != null)
					{
						MirabexUIPartsRootManager component = trans.GetComponent<MirabexUIPartsRootManager>();
						
						if (component != null)
						{
							component.StartUpInit();
							this.PartsRootDictionary.Add(scenePair.Key, component);
						}
					}
				}
				
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		var GlobalMenu = GlobalMenuFactory.instance;
		if(GlobalMenu != null)
		{
			// Any global menu button tap tears down this screen's UI first.
			GlobalMenu.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		var GlobalMenu = GlobalMenuFactory.instance;
		if(GlobalMenu != null)
		{
			GlobalMenu.SetSlideMenuTextId("mission_scroll_01");
		}
	}

	public void SetTopMenuSwitchButtonVisible()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key) == true) 
		{
			// Hides the system button and its background in the title bar.
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	public void SetTopMenuButtonText()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		string idText = "screen_mission_01";
		if (PartsRootDictionary.ContainsKey(key) == true) 
		{
			this.PartsRootDictionary[key].SetChildTextId("TitleText", idText);
		}
	}

	public void SetTopMenuBackButton()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key) == true) 
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("BackButton"); 
			if( button != null)
			{
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// Returns to the home screen and passes DestroyUIPrefabInstance as the teardown callback.
		UI.SetNextScreen("ScreenHome", DestroyUIPrefabInstance, null, true, false);
	}

	/// <summary>
	/// ミッションの表示
	/// </summary>
	public void ShowMission()
	{
		// Walks missions from last to first, building 1-based keys: i = 0 uses "MissionList_1".
		// Rows whose key was never registered are skipped.
		for(int i = missionListNum - 1; 0 <= i; i--)
		{
			string key = PrefabName.MissionList.ToString() + "_" + (i + 1).ToString();

			if (PartsRootDictionary.ContainsKey(key) == true)
			{
				// Example: i = 0 is placed at y -250 and i = 3 at -250 - 420 = -670.
				this.PartsRootDictionary[key].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * i);
				this.PartsRootDictionary[key].SetChildText("ListBoardText1", missionList[i].MissionName);
				this.PartsRootDictionary[key].SetChildTextId("ListBoardText2", "screen_mission_05");
				// The reward amount is formatted into the localized "screen_mission_06" template.
				this.PartsRootDictionary[key].SetChildText("ListBoardText3", string.Format(Toolbox.SystemText.Get("screen_mission_06") , missionList[i].Item.ItemNum));

				// Exactly one marker is shown for New, Recive and Unrecive; a Read mission shows
				// none of the three.
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("ListBoardNew", (missionList[i].Status == Mission.MissionStatus.New));
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("ClearBadge", (missionList[i].Status == Mission.MissionStatus.Recive));
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("badge", (missionList[i].Status == Mission.MissionStatus.Unrecive));
				this.PartsRootDictionary[key].SetChildTextId("badgeText", "screen_mission_08");
				// A parts reward takes priority over an orb. When neither applies, the row's
				// BonusObject sprite is left as it was.
				if (missionList[i].GetPartsParam() != null)
				{
					string itemImageName = ITEM_NAME + missionList[i].GetPartsParam().GetPicId();
					this.PartsRootDictionary[key].GetUIParts()["BonusObject"].Sprite.spriteName = itemImageName;
				}
				else if(missionList[i].IsOrb())
				{
					string itemImageName = ORB_NAME;
					this.PartsRootDictionary[key].GetUIParts()["BonusObject"].Sprite.spriteName = itemImageName;
				}

				GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("ListBoard");
				if(button != null)
				{
					// Every row shares one handler, which works out which row was tapped from its
					// parts root name.
					button.OnTapDelegate = TappedMissionList;
				}

				this.PartsRootDictionary[key].SetActive(true);
			}
		}
	}

	/// <summary>
	/// タップ時：ミッション詳細の表示
	/// </summary>
	private void TappedMissionList(GameObject obj)
	{
		// Only one popup can be open at a time.
		if(isPopUp == true)
		{
			return;
		}

		// The tapped button's parent carries the row's parts root. The number taken from its name
		// is used as a 1-based row index, so 3 selects missionList[2].
		MirabexUIPartsRootManager uiRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if(uiRoot != null)
		{
			int listNumber = MirabexUIUtility.ExtractNameToInt(uiRoot.GetName());
			Mission selectedMission = missionList[listNumber -1];

			string key = ScreenMissionList.PrefabName.MissionRewardPopup.ToString();
			if (PartsRootDictionary.ContainsKey(key) == true)
			{
				// isPopUp and currentMission are only set when the popup prefab exists, so without
				// it the tap has no effect.
				isPopUp = true;
				currentMission = selectedMission;

				this.PartsRootDictionary[key].SetChildText("missionName", selectedMission.MissionName);
				if (selectedMission.GetPartsParam() != null)
				{
					string itemImageName = ITEM_NAME + selectedMission.GetPartsParam().GetPicId();
					this.PartsRootDictionary[key].GetUIParts()["rewardObj"].Sprite.spriteName = itemImageName;
					this.PartsRootDictionary[key].SetChildText("rewardName" , string.Format(Toolbox.SystemText.Get("screen_mission_07") , selectedMission.GetPartsParam().Name , selectedMission.Item.ItemNum));
				}
				else if(selectedMission.IsOrb())
				{
					string itemImageName = ORB_NAME;
					this.PartsRootDictionary[key].GetUIParts()["rewardObj"].Sprite.spriteName = itemImageName;
					this.PartsRootDictionary[key].SetChildText("rewardName" , string.Format(Toolbox.SystemText.Get("screen_mission_07") , Toolbox.SystemText.Get("screen_mission_03") , selectedMission.Item.ItemNum));
				}
				
				GlobalMenuFactory GlobalMenu = GlobalMenuFactory.instance;
				if(GlobalMenu != null)
				{
					// The orb effect starts from the world position of the popup's reward sprite.
					GlobalMenu.SetOrbEffectStartPosition(PartsRootDictionary[key].GetUIParts()["rewardObj"].transform.position);
				}

				// Decides which NG button layout is used further down.
				bool hideOkButton = false;
				// New or Read missions (or any status when the debug flag dev_a is set) get a
				// challenge button only if they are Quest type; otherwise OK is hidden. Unrecive
				// gets a receive button and Recive hides OK. Any other status leaves ButtonOk as
				// it was and keeps the two-button layout.
				if(selectedMission.Status == Mission.MissionStatus.New || selectedMission.Status == Mission.MissionStatus.Read || Toolbox.DebugManager.Programer["dev_a"].flag == true)
				{
					if(selectedMission.Type == Mission.MissionType.Quest)
					{
						this.PartsRootDictionary[key].SetChildTextId("comitTextOk", "lbl_btn_0016");
						GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("ButtonOk");
						if(button != null)
						{
							button.OnTapDelegate = TappedPopupButtonChallenge;
						}
						this.PartsRootDictionary[key].SetActiveSpecifiedObject("ButtonOk", true);
					}
					else
					{
						this.PartsRootDictionary[key].SetActiveSpecifiedObject("ButtonOk", false);
						hideOkButton = true;
					}
				}
				else if(selectedMission.Status == Mission.MissionStatus.Unrecive)
				{
					this.PartsRootDictionary[key].SetChildTextId("comitTextOk", "lbl_btn_0017");
					GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("ButtonOk");
					if(button != null)
					{
						button.OnTapDelegate = TappedPopupButtonRecive;
					}
					this.PartsRootDictionary[key].SetActiveSpecifiedObject("ButtonOk", true);
				}
				else if(selectedMission.Status == Mission.MissionStatus.Recive)
				{
					this.PartsRootDictionary[key].SetActiveSpecifiedObject("ButtonOk", false);
					hideOkButton = true;
				}
				
				
				GarbezaUICommonButton button2 = PartsRootDictionary[key].GetButtonComponent("ButtonNg");
				if(button2 != null)
				{
					button2.OnTapDelegate = TappedPopupButtonNg;
					UISprite uiSprite = button2.GetComponent<UISprite>();
					if(uiSprite != null)
					{
						// With OK hidden, NG becomes one wide centred button; otherwise it returns
						// to the left half so the two sit side by side.
						if(hideOkButton == true)
						{
							Vector3 localPosition = button2.transform.localPosition;
							localPosition.x = NGBUTTON_SINGLE_X;
							button2.transform.localPosition = localPosition;
							uiSprite.SetDimensions(NGBUTTON_SINGLE_DIMENSION_W, NGBUTTON_DIMENSION_H);
						}
						else
						{
							Vector3 localPosition = button2.transform.localPosition;
							localPosition.x = NGBUTTON_DEFAULT_X;
							button2.transform.localPosition = localPosition;
							uiSprite.SetDimensions(NGBUTTON_DEFAULT_DIMENSION_W, NGBUTTON_DIMENSION_H);
						}
					}
				}

				this.PartsRootDictionary[key].SetActive(true);


				// Reset on every open. A New mission sends a MissionCheck request with no
				// completion callback and marks the screen for a reload when the popup closes.
				needReflesh = false;
				if (selectedMission.Status == Mission.MissionStatus.New && Toolbox.NetworkManager != null)
				{
					Toolbox.NetworkManager.Setup(NetworkManager.Type.MissionCheck, true);
					Toolbox.NetworkManager.SetParam_MissionCheck(selectedMission.Id);
					Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
					needReflesh = true;
				}

		// While the popup is open, list sliding is stopped and the tap blocker covers the screen.
		// HideMissionRewardPopup undoes both.
		SetCanSlide(false);
		EnableTapBlocker(true);
			}
		}
	}

	/// <summary>
	/// ミッション詳細：NGボタンの押下
	/// </summary>
	public void TappedPopupButtonNg(GameObject gameObject)
	{
		if (tappedPopUpButton == true)
		{
			return;
		}

		tappedPopUpButton = true;
		// When needReflesh is true the screen reloads and tappedPopUpButton stays set until then.
		HideMissionRewardPopup (needReflesh);
	}

	/// <summary>
	/// ミッション詳細チャレンジボタン
	/// </summary>
	public void TappedPopupButtonChallenge(GameObject obj)
	{
		// Runs only for a chosen mission and only if no popup button tap is already pending.
		if(currentMission != null && tappedPopUpButton == false)
		{
			tappedPopUpButton = true;
			
			// The box-capacity check runs before any quest lookup, and clears
			// tappedPopUpButton before returning.
			if (IsCharacterBoxMax() == true)
			{
				ShowCharacterBoxMax();
				tappedPopUpButton = false;
				return;
			}
			
			string questId = currentMission.QuestId;
			QuestParamUnit unit = Static.QuestParam.getQuestParam(questId);
			
			if(unit != null)
			{
				// Setting dev_a forces the unplayable path even for playable quests.
				bool isPlayable = unit.IsPlayable() && Toolbox.DebugManager.Programer["dev_a"].flag == false;
				
				// 次に進める場合
				if(isPlayable == true)
				{
					// There are three outcomes. With enough stamina, the quest is stored in
					// UserStatus and the helper list screen opens. If the quest needs more than
					// maximum stamina, a limit notice is shown. Otherwise a window offers stamina
					// recovery.
					if(IsStamina(obj))
					{
						UserStatus.IsSelectQuestMulti = false;
						UserStatus.QuestMode = SelectedQuestMode.Single;
						UserStatus.SelectQuestChapterId = (int)unit.ChapterId;
						UserStatus.SelectQuestId = unit.Id;
						
						// tappedPopUpButton is not cleared here, so further popup taps are ignored
						// until the screen changes.
						Toolbox.UIManager.SetNextScreen("ScreenHelperList", DestroyUIPrefabInstance, null, false);
					}
					else if(IsStaminaLimit(obj) == false)
					{
						// Reached when IsStaminaLimit reports that NeedStamina exceeds StaminaMax.
						CreateStaminaLimitWindow();
						EnableTapBlocker(true);
						SetCanSlide(false);
					}
					else
					{
						CreateStaminaWindow();
						EnableTapBlocker(true);
						SetCanSlide(false);
					}
				}
				else
				{
					// tappedPopUpButton stays true here; TappedWindowButtonBack clears it when the
					// warning is dismissed.
					string key = PrefabName.MissionUnplayableQuestPopup.ToString();
					if (PartsRootDictionary.ContainsKey(key) == true)
					{
						GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("ButtonBack");
						if( button != null)
						{
							button.OnTapDelegate = TappedWindowButtonBack;
						}

						this.PartsRootDictionary[key].SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// ミッション詳細ポップアップの非表示
	/// </summary>
	private void HideMissionRewardPopup(bool needRefresh = false)
	{
		// Reverses what TappedMissionList set up when it opened the popup.
		isPopUp = false;
		EnableTapBlocker(false);
		SetCanSlide(true);

		string key = PrefabName.MissionRewardPopup.ToString();
		if (PartsRootDictionary.ContainsKey(key) == true)
		{
			this.PartsRootDictionary[key].SetActive(false);
		}

		// Either reloads the whole screen, so rows show the new status, or lets popup buttons
		// respond again.
		if(needRefresh == true)
		{
			UI.SetNextScreen("ScreenMissionList");
		}
		else
		{
			tappedPopUpButton = false;
		}
	}

	/// <summary>
	/// タップ時：ミッション受け取りボタン
	/// </summary>
	public void TappedPopupButtonRecive(GameObject gameObject)
	{
		if(currentMission != null && tappedPopUpButton == false)
		{
			tappedPopUpButton = true;
			// The receive request starts only after the fade to black finishes.
			UI.FadeOut(GarbezaUIValues.DefaultAnimeTime, Color.black, "FadeGUI", ReciveStart);
		}
	}

	/// <summary>
	/// 受け取り処理を行う
	/// </summary>
	private void ReciveStart()
	{
		// Sends a MissionClear request and calls ReciveEnd when it completes. With no network
		// manager, ReciveEnd is called at once with ErrorConnect.
		if (Toolbox.NetworkManager != null)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.MissionClear, true);
			Toolbox.NetworkManager.SetParam_MissionClear(currentMission.Id);
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(ReciveEnd));
		}
		else
		{
			ReciveEnd(NetworkTaskBase.EndCode.ErrorConnect);
		}
	}

	/// <summary>
	/// 受け取り終了処理を行う
	/// </summary>
	private void ReciveEnd(NetworkTaskBase.EndCode endCode)
	{
		// The end code is not checked: the popup closes and the screen reloads in every case.
		HideMissionRewardPopup(true);
	}
	/// <summary>
	/// 受注不可のクエストだった場合の警告ポップアップ：戻るボタンタップ
	/// </summary>
	public void TappedWindowButtonBack(GameObject gameObject)
	{
		// Acts only while a tap is pending, which is the state the challenge handler leaves on the
		// unplayable path.
		if(tappedPopUpButton == false)
		{
			return;
		}

		string key = ScreenMissionList.PrefabName.MissionUnplayableQuestPopup.ToString();
		tappedPopUpButton = false;

		if (PartsRootDictionary.ContainsKey(key) == true)
		{
			this.PartsRootDictionary[key].SetActive(false);
		}
	}

	public void EnableTapBlocker(bool enable)
	{
		// The tap blocker is an overlay prefab switched on whenever a popup or window is open.
		string key = ScreenMissionList.PrefabName.TapBlocker.ToString();
		
		if (PartsRootDictionary.ContainsKey(key) == true)
		{
			this.PartsRootDictionary[key].SetActive(enable);
		}
	}

	/// <summary>
	/// Returns false when any data is missing or the box limit is not positive. Otherwise it is
	/// true only when the count is strictly over the limit: 101 characters with a limit of 100 is
	/// true, exactly 100 is false.
	/// </summary>
	private bool IsCharacterBoxMax()
	{
		if(UserCharacter == null)
		{ 
			return false;
		}
		
		if(UserCharacter.CharacterList == null)
		{ 
			return false;
		}
		
		if(UserStatus == null)
		{ 
			return false;
		}
		
		if(UserStatus.MaxMonsterBoxNum <= 0)
		{ 
			return false;
		}
		
		return (UserCharacter.CharacterList.Length > UserStatus.MaxMonsterBoxNum);
	}
	
	private void ShowCharacterBoxMax()
	{
		var GlobalMenu = GlobalMenuFactory.instance;
		if(GlobalMenu != null)
		{
			GlobalMenu.CreateBoxMaxPopup();
		}
	}

	private float GetPageSize()
	{
		// Example: aspectRateY 1 gives 500; aspectRateY 1.2 with baseSize.y 960 gives 0.2 * 960 +
		// 500 = 692.
		return ((GarbezaUIResolution.aspectRateY - 1f) * GarbezaUIResolution.baseSize.y) + LIST_PAGESIZE;
	}

	public void SetSlideObject()
	{
		CreateSlideManager();
		
		// Registers rows 1 through missionListNum with the slide manager, skipping keys that are
		// absent.
		for(int i = 1; missionListNum >= i; i++)
		{
			string key = PrefabName.MissionList.ToString() + "_" + i.ToString();
			
			if (PartsRootDictionary.ContainsKey(key) == true)
			{
				slideManager.SetSlideObject(this.PartsRootDictionary[key].gameObject);
			}
		}

		// Sliding starts enabled only when the list is longer than one page.
		slideManager.canSlide = CheckCanSlide();
	}

	private void CreateSlideManager()
	{
		// Adds a new component on every call; only SetSlideObject calls it.
		slideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
		slideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		slideManager.ListStartPosition = LIST_START_POSITION;
		// At a page size of 500 the list can slide from -250 to -750, and both enable bounds sit
		// at -500.
		slideManager.ListEndPosition = LIST_START_POSITION - GetPageSize();
		slideManager.ListEnableStartPosition = (LIST_START_POSITION - GetPageSize() / 2);
		slideManager.ListEnableEndPosition = (LIST_START_POSITION - GetPageSize() / 2);

		MakeScrollBar();
	}

	public bool CheckCanSlide()
	{
		return CheckCanSlide(missionListNum);
	}

	public bool CheckCanSlide(int count)
	{
		// Sliding is allowed once the span between the first and last row reaches the page size.
		// With a page of 500, 5 rows span 560 and can slide; 4 rows span 420 and cannot.
		if(LIST_OFFSET * (count-1) < GetPageSize())
		{
			return false;
		}

		return true;
	}

	public void SetCanSlide(bool value)
	{
		// A true value cannot enable sliding for a list that is too short.
		slideManager.canSlide = (CheckCanSlide() && value);
	}

	public void MakeScrollBar()
	{
		GameObject guiPanel = Toolbox.UIManager.GetPanel("GUI", false);
		if(guiPanel != null)
		{
			// The bar is created on the "GUI" panel and pinned to the right edge at (308, 320).
			scrollBar = MirabexCommonScrollbar.Create(guiPanel, -1);
			Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);

			scrollBar.transform.localPosition = new Vector3(308, 320, 0);
			
			scrollBar.SetBarSize(Mathf.FloorToInt(scrollBarSize), 0);

			// Converts the slide position into a 0 to 1 bar rate using scrollRange, clamped so
			// overscrolling does not push the bar past its ends.
			this.slideManager.scrollRate = ((float pos )=>{
				var rate = (pos / scrollRange);
				rate = Mathf.Clamp(rate, 0f, 1f);
				scrollBar.SetRate(rate);
			});

			// Example: 10 missions with a page of 500 give 140 * 9 - 500 - 70 = 690.
			scrollRange = (LIST_OFFSET * (missionListNum-1) - GetPageSize()) - 70;		// lastメッセ分を入れてなかったためアレ
			// The thumb length is the visible share of the list: 640 * 500 / 1260 is about 253.97,
			// floored to 253.
			scrollBar.SetBarSize(Mathf.FloorToInt(scrollBarSize), Mathf.FloorToInt(scrollBarSize * GetPageSize() / (LIST_OFFSET * (missionListNum-1))));
		}

		// This registration sits outside the panel check and uses scrollBar unconditionally.
		Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
	}
#region ストーリースタート ストーリー
	/// <summary>
	/// スタミナ追加確認のメッセージ
	/// </summary>
	public void CreateStaminaWindow()
	{
		// Looks up an existing window by name and, if one is found, resets its buttons instead of
		// creating a second window.
		var foundObject = GameObject.Find("StaminaStartWindow");
		if (foundObject == null)
		{
			var root = Toolbox.UIManager.GetPanel("TopGUI", false);
			
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", root);
			
			if(staminaBox != null)
			{
				var buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				var addButtonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
				
				var description = Toolbox.SystemText.Get("lbl_shop_0001");
				// Two buttons are added: the first closes the window and the second goes on to
				// CheckStaminaRecovery.
				addButtonState.buttonText = "lbl_btn_0001";
				addButtonState.buttonTap = TapWindowDestroy;
				buttonList.Add(addButtonState);
				// The same state object is changed after being added; the two entries stay
				// distinct only if MirabexMessageButtonState is a value type, otherwise both
				// buttons would share the last settings.
				addButtonState.buttonText = "lbl_btn_0000";
				addButtonState.buttonTap = CheckStaminaRecovery;
				buttonList.Add(addButtonState);
				
				staminaBox.SetMessageBoxTitleFromID("lbl_shop_0007");
				staminaBox.SetMessageBoxMessageFromText(description);
				staminaBox.SetMessageBoxButtonFromID(buttonList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
				
				// Registered as a fade part; TapWindowDestroy removes it again.
				Toolbox.ScreenSlideManager.AddFadeParts(staminaBox.gameObject);
			}
		}
		else
		{
			staminaBox = foundObject.GetComponent<MirabexCommonMessageBox>();
			if(staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}
	
	/// <summary>
	/// Uses the same object name as the recovery window, so an open one of either kind is reused
	/// instead.
	/// </summary>
	public void CreateStaminaLimitWindow()
	{
		var foundObject = GameObject.Find("StaminaStartWindow");
		if (foundObject == null)
		{
			var root = Toolbox.UIManager.GetPanel("TopGUI", false);
			
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", root);
			
			if(staminaBox != null)
			{
				var buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				var addButtonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
				
				var description = Toolbox.SystemText.Get("lbl_mission_0003");
				addButtonState.buttonText = "lbl_btn_0010";
				addButtonState.buttonTap = TapWindowDestroy;
				buttonList.Add(addButtonState);
				
				staminaBox.SetMessageBoxTitleFromID("lbl_mission_0002");
				staminaBox.SetMessageBoxMessageFromText(description);
				staminaBox.SetMessageBoxButtonFromID(buttonList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
				
				Toolbox.ScreenSlideManager.AddFadeParts(staminaBox.gameObject);
			}
		}
		else
		{
			staminaBox = foundObject.GetComponent<MirabexCommonMessageBox>();
			if(staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}
	
	/// <summary>
	/// Closes the prompt, then chooses: stamina already at or above the maximum shows the max
	/// window; no orbs shows the no-stone window; otherwise a ShopStaminaMax request is sent and
	/// CreateStaminaRecoveryWindow runs when it completes. Without a network manager, nothing is
	/// shown.
	/// </summary>
	public void CheckStaminaRecovery(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if(staminaBox != null)
		{
			Destroy(staminaBox.gameObject);
		}
		
		int orbNum = UserStatus.GetOrbNum();
		int stamina = UserStatus.Stamina;
		int staminaMax = UserStatus.StaminaMax;
		
		if(stamina >= staminaMax)
		{ // スタミナが限界値を超えていたらストーン消費は行わない
			CreateStaminaMaxWindow();
		}
		else if(orbNum <= 0)
		{ // オーブを持っていなかったら
			CreateNoExistStoneWindow();
		}
		else if(Toolbox.NetworkManager != null)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopStaminaMax, true);
			Toolbox.NetworkManager.SetParam_ShopStaminaMax();
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateStaminaRecoveryWindow));
		}
	}
	
	public void CreateStaminaMaxWindow()
	{
		var foundObject = GameObject.Find("StaminaMaxWindow");
		if(foundObject == null)
		{
			var root = Toolbox.UIManager.GetPanel("TopGUI", false);
			
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaMaxWindow", root);
			
			if(staminaBox != null)
			{
				var buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				var addButtonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
				
				var description = Toolbox.SystemText.Get("lbl_shop_0002");
				addButtonState.buttonText = "lbl_btn_0010";
				addButtonState.buttonTap = TapWindowDestroy;
				buttonList.Add(addButtonState);
				
				staminaBox.SetMessageBoxMessageFromText(description);
				staminaBox.SetMessageBoxButtonFromID(buttonList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
				Toolbox.ScreenSlideManager.AddFadeParts(staminaBox.gameObject);
			}
		}
		else
		{
			staminaBox = foundObject.GetComponent<MirabexCommonMessageBox>();
			if(staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}
	
	/// <summary>
	/// The end code is ignored, so the same result message appears whatever the request returned.
	/// </summary>
	public void CreateStaminaRecoveryWindow(NetworkTaskBase.EndCode endCode)
	{
		string obj1 = "StaminaRecovery";
		
		var foundObject = GameObject.Find(obj1);
		if(foundObject == null)
		{
			var root = Toolbox.UIManager.GetPanel("TopGUI", false);
			
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaRecovery", root);
			
			if(staminaBox != null)
			{
				var buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				var addButtonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
				
				var description = Toolbox.SystemText.Get("lbl_shop_0003");
				
				addButtonState.buttonText = "lbl_btn_0010";
				addButtonState.buttonTap = TapWindowDestroy;
				buttonList.Add(addButtonState);
				
				staminaBox.SetMessageBoxMessageFromText(description);
				staminaBox.SetMessageBoxButtonFromID(buttonList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
				Toolbox.ScreenSlideManager.AddFadeParts(staminaBox.gameObject);
			}
		}
		else
		{
			staminaBox = foundObject.GetComponent<MirabexCommonMessageBox>();
			if(staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}
	
	/// <summary>
	/// Destroy in Unity is deferred to the end of the frame, so staminaBox.gameObject can still be
	/// passed to RemoveFadeParts right after it. Unlike TapGoItemMenu, this leaves the tap blocker
	/// and slide state unchanged.
	/// </summary>
	public void TapWindowDestroy(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if(staminaBox != null)
		{
			Destroy(staminaBox.gameObject);
			Toolbox.ScreenSlideManager.RemoveFadeParts(staminaBox.gameObject);
		}

		tappedPopUpButton = false;
	}
	
	/// <summary>
	/// Dismisses the box and also restores the list to its normal interactive state.
	/// </summary>
	public void TapGoItemMenu(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if(staminaBox != null)
		{
			Destroy(staminaBox.gameObject);
			Toolbox.ScreenSlideManager.RemoveFadeParts(staminaBox.gameObject);
		}

		this.EnableTapBlocker(false);
		tappedPopUpButton = false;
		this.SetCanSlide(true);
	}
	
	public void CreateNoExistStoneWindow()
	{
		// The object name is used as spelled for both the lookup and the creation, so they match.
		string obj1 = "NoExistStoneWiondow";
		
		var foundObject = GameObject.Find(obj1);
		if (foundObject == null)
		{
			var root = Toolbox.UIManager.GetPanel("TopGUI", false);
			
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("NoExistStoneWiondow", root);
			
			if(staminaBox != null)
			{
				var buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				var addButtonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
				
				var description = Toolbox.SystemText.Get("lbl_battle_0005");
				addButtonState.buttonText = "lbl_btn_0010";
				addButtonState.buttonTap = TapGoItemMenu;
				buttonList.Add(addButtonState);
				
				staminaBox.SetMessageBoxMessageFromText(description);
				staminaBox.SetMessageBoxButtonFromID(buttonList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = foundObject.GetComponent<MirabexCommonMessageBox>();
			if(staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}
	
	/// <summary>
	/// Returns true when the tapped button's parent has no parts root manager. Otherwise it
	/// compares current stamina with the quest's NeedStamina: 8 against 10 returns false.
	/// </summary>
	private bool IsStamina(GameObject obj)
	{
		MirabexUIPartsRootManager uiRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if(uiRoot != null)
		{
			string questId = currentMission.QuestId;
			QuestParamUnit unit = Static.QuestParam.getQuestParam(questId);

			if(UserStatus.GetStaminaCalc () < unit.NeedStamina)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns false only when the quest needs more than maximum stamina, for example a cost of 60
	/// against a maximum of 50, so no recovery can make it playable.
	/// </summary>
	private bool IsStaminaLimit(GameObject obj)
	{
		MirabexUIPartsRootManager uiRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if(uiRoot != null)
		{
			string questId = currentMission.QuestId;
			QuestParamUnit unit = Static.QuestParam.getQuestParam(questId);
			
			if(UserStatus.StaminaMax < unit.NeedStamina)
			{
				return false;
			}
		}
		
		return true;
	}

	#endregion
}
