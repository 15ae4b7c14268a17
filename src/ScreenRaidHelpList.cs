/*
 * Builds and runs the raid help list screen. FuncInitialize creates a RaidList entry for each
 * HelpRaidInfo record plus a tap blocker, and collects the PartsRoot managers from scene-attached
 * prefabs. All of them land in PartsRootDictionary, keyed by name, which nearly every other method
 * reads. Each entry is then positioned, filled with raid text, registered with a vertical slide
 * manager, and linked to a scroll bar. Tapping an entry either starts the helper-list flow or
 * opens a chain of stamina message boxes. Those boxes share the staminaBox field, and the back
 * button's delegate is swapped to a cancel handler while one is open.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using static Mirabex.Data;

public class ScreenRaidHelpList : ScreenControllerBase
{
	private const string SCREEN_NAME = "ScreenRaidHelpList";

	private const float SLIDE_START_POSITION = 250f;
	/// <summary>
	/// Vertical layout values shared by SetSlideObject and SetScrollBar. Entry i is offset by
	/// LIST_START_POSITION - (i+1)*HELP_TEXT_HEIGHT - (i-1)*LIST_OFFSET, so with 250, 10 and 120,
	/// entry 1 gets 230 and entry 2 gets 100.
	/// </summary>
	private const float LIST_START_POSITION = 250f;
	private const float LIST_END_POSITION = -200f;
	private const float LIST_OFFSET = 120f;
	private const float HELP_TEXT_HEIGHT = 10f;

	public enum AttachedPrefabName
	{
		RaidBg,
		HomeTitle
	}

	public enum PrefabName
	{
		RaidList,
		TapBlocker
	}

	public MirabexUISlideManager SlideManager;

	private MirabexCommonMessageBox staminaBox;


	/// <summary>
	/// Maps each instantiated prefab name and each scene-attached object key to its parts manager.
	/// It is replaced with an empty map by DestroyUIPrefabInstance.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Creation parameters for each prefab. RaidList gets a "num" entry holding the number of help
	/// requests to build.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	public void SetPrefabInitParams()
	{
		// A null HelpRaidInfo counts as zero entries. This must not run twice before
		// DestroyUIPrefabInstance resets the map, because Dictionary.Add throws on a key that
		// already exists.
		int num = 0;
		if( DataRaidEventInfo.HelpRaidInfo != null)
		{
			num = DataRaidEventInfo.HelpRaidInfo.Length;
		}

		PartsRootInitInfo.Add(PrefabName.RaidList, new Dictionary<string, float>{{"num", num}});
		PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>());
	}


	public override bool FuncInitialize ()
	{
		// The order matters. The prefabs and attached parts must be in PartsRootDictionary before
		// the title, back button and list setup read them. SetSlideObject must also run before
		// SetScrollBar, which assigns SlideManager.scrollRate.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		SetTopMenuButtonText();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();
		SetSlideObject();
		SetScrollBar();
		return true;
	}

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();

		// The keys are copied into an array first. Each enum value's name ("RaidList",
		// "TapBlocker") is passed as the prefab to instantiate.
		PrefabName[] Keys = PartsRootInitInfo.Keys.ToArray();
		foreach (var key in Keys)
		{
			var prefab = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefab, this.PartsRootInitInfo[key], this.PartsRootDictionary, false);
		}
	}

	public void DestroyUIPrefabInstance()
	{
		// Sliding is stopped before the entries it moves are destroyed. This method is also wired
		// as the global menu tap callback and as the leave callback for the shop screen.
		if( this.SlideManager != null)
		{
			this.SlideManager.canSlide = false;
		}

		foreach( var item in this.PartsRootDictionary)
		{
			item.Value.DestroyUIObject();
		}

		// Fresh maps let CreateUIPrefabInstance run again without duplicate-key failures.
		this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

		this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	}

	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject go = GameObject.Find( "ScreenRaidHelpList_screen");
		if (go != null) {

			GarbezaSceneConfig garbezaSceneConfig = go.GetComponent<GarbezaSceneConfig>();
			if ((UnityEngine.Object)garbezaSceneConfig != null) {

				foreach (KeyValuePair<string, GameObject> objList in garbezaSceneConfig.objLists) {

					// Only objects that have a "PartsRoot" child with a manager are registered,
					// under the scene config's own key. Lookups by
					// AttachedPrefabName.HomeTitle.ToString() depend on that key.
					Transform partsRootTransform = GarbezaUIUtility.FindChildRecursively( objList.Value.transform, "PartsRoot");
					if( partsRootTransform != null)
					{
						MirabexUIPartsRootManager component = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
						if (component != null) {
							component.StartUpInit(true);
							this.PartsRootDictionary.Add(objList.Key, component);
						}
					}
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null) {
			// A global menu tap tears down this screen's UI before the menu navigates elsewhere.
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null) {
			factory.SetSlideMenuTextId( "raid_scroll_02");
		}
	}

	public void SetSlideObject()
	{
		// With no help data, no slide manager is created and SlideManager stays null. SetScrollBar
		// then skips as well, because it checks the same field.
		if( DataRaidEventInfo.HelpRaidInfo == null)
			return;

		int num = 0;
		if( DataRaidEventInfo.HelpRaidInfo != null)
		{
			num = DataRaidEventInfo.HelpRaidInfo.Length;
		}

		this.SlideManager = gameObject.AddComponent<MirabexUISlideManager>();
		// Indices are 1-based, so entry names run "RaidList_1" to "RaidList_num". Entry i shows
		// HelpRaidInfo[i - 1], and any name missing from the map is skipped.
		for(int i = 1;i <= num; ++i)
		{
			var key = PrefabName.RaidList + "_" + i.ToString();

			if( this.PartsRootDictionary.ContainsKey(key))
			{
				var am = DataRaidEventInfo.HelpRaidInfo[i - 1];

				// The y component follows the layout formula. For i = 1 it is 230 plus the entry's
				// current y.
				Vector3 vector = new Vector3(  this.PartsRootDictionary[key].transform.localPosition.x, 
				                             LIST_START_POSITION + this.PartsRootDictionary[key].transform.localPosition.y - ( i + 1) * HELP_TEXT_HEIGHT - (i - 1) * LIST_OFFSET,
				                             this.PartsRootDictionary[key].transform.localPosition.z );

				this.PartsRootDictionary[key].gameObject.transform.localPosition += vector;
				this.PartsRootDictionary[key].SetActive(true);
				this.PartsRootDictionary[key].SetChildText( "playerName", string.Format(Toolbox.SystemText.Get( "screen_raidhelplist01"), am.HostUserName));
				this.PartsRootDictionary[key].SetChildText( "raidName", string.Format(Toolbox.SystemText.Get( "screen_raidhelplist02"), am.GetRaidBossParam().Name, am.Level));
				this.PartsRootDictionary[key].SetChildText( "raidHP", string.Format(Toolbox.SystemText.Get( "screen_raidhelplist03"), am.HpNow, am.HpMax));
				this.PartsRootDictionary[key].SetChildText( "remainingTime", am.GetTimeText());
				// The cost shown is GetNeedStamina, which is half the quest's stamina, not the
				// full NeedStamina.
				this.PartsRootDictionary[key].SetChildText( "costText", string.Format(Toolbox.SystemText.Get( "screen_questlist02"), this.GetNeedStamina((QuestId)am.QuestId)));

				//NEWラベルを出すか
				var newLabel = this.PartsRootDictionary[key].GetUIParts( "NewLabel");
				if( newLabel != null)
				{
					newLabel.gameObject.SetActive(am.IsNew);
				}

				var rb = this.PartsRootDictionary[key].GetButtonComponent("ListBoard");
				// Every entry shares one tap handler. TappedHelpList works out which entry was
				// tapped from the object's ancestor name.
				rb.OnTapDelegate = this.TappedHelpList;

				this.SlideManager.SetSlideObject(this.PartsRootDictionary[key].gameObject);
			}
		}


		this.SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		this.SlideManager.ListStartPosition = LIST_START_POSITION;
		// Set to negative half of the base resolution height.
		this.SlideManager.ListEnableStartPosition = -(GarbezaUIResolution.baseSize.y / 2f);
		this.SlideManager.ListEndPosition = LIST_END_POSITION;
		this.SlideManager.canSlide = true;
	}

	public void SetScrollBar()
	{
		if( DataRaidEventInfo.HelpRaidInfo != null)
		{
			if (DataRaidEventInfo.HelpRaidInfo.Length > 0) {

				GameObject gameObject = Toolbox.UIManager.GetPanel("FrontGUI", false);
				if( gameObject != null)
				{
					int num = DataRaidEventInfo.HelpRaidInfo.Length;
					// Uses the layout formula for the last entry. With 3 entries this is 250 - 40
					// - 240 = -30.
					var contentHeight = LIST_START_POSITION - ( num + 1) * HELP_TEXT_HEIGHT - (num - 1) * LIST_OFFSET;

					var scrollBar = MirabexCommonScrollbar.Create(gameObject, -1f, true);
					Toolbox.UIManager.AddObject("FrontGUI", scrollBar.gameObject, true, true);
					scrollBar.transform.localPosition = new Vector3( 280f, 280f, 0);
					scrollBar.SetBarSize( 640, 450);

					// The slide position becomes a 0–1 bar rate. With 3 entries the divisor is 250
					// - (-30) = 280, so a position of 140 gives 0.5. Values outside the range are
					// clamped.
					SlideManager.scrollRate = (pos) =>
					{
						float rate = pos / (LIST_START_POSITION - contentHeight);
						rate = Mathf.Clamp( rate, 0f, 1f);
						scrollBar.SetRate(rate);
					};
				}
			}
		}
	}

	public void SetTopMenuSwitchButtonVisible()
	{
		// HomeTitle is the scene-attached title bar. Its system button and the button's background
		// are hidden on this screen.
		var key = AttachedPrefabName.HomeTitle.ToString();
		if( this.PartsRootDictionary.ContainsKey(key))
		{
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}


	/// <summary>
	/// タイトル文字列を書きかえる
	/// </summary>
	public void SetTopMenuButtonText()
	{
		var key = AttachedPrefabName.HomeTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(key)) {
			this.PartsRootDictionary[key].SetChildTextId( "TitleText", "screen_raidhelplist_title01");
		}
	}

	/// <summary>
	/// トップメニューのBackボタンの処理を上書きする
	/// </summary>
	public void SetTopMenuBackButton()
	{
		// Also called by TappedButtonCancel, to restore normal back behaviour after a stamina box
		// closes.
		var key = AttachedPrefabName.HomeTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(key)) {
			var rb = this.PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (rb != null) {
				rb.OnTapDelegate = this.TappedTopMenuBackButton;
			}
		}
	}

	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// The UI is torn down before the request to switch to the raid top screen.
		this.DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen("ScreenRaidTop", null, null, true, false);
	}

	public void TappedHelpList(GameObject gameObject)
	{
		// Takes the name of the tapped object's fourth ancestor, which is expected to be
		// "RaidList_N", and strips the prefix to get the 1-based index. A name of any other form
		// makes int.Parse throw.
		int index = int.Parse( gameObject.transform.parent.parent.parent.parent.name.Replace( "RaidList_", string.Empty));

		UserRaidInfo tmp = DataRaidEventInfo.HelpRaidInfo[index - 1];
		// Three outcomes. With enough current stamina, the flow proceeds. If the need is within
		// the stamina maximum, the recovery window opens. Otherwise, a window saying the need
		// exceeds the maximum opens.
		if( this.IsStamina( (QuestId)tmp.QuestId))
		{
			DataRaidEventInfo.SelectHelpRaidInfo = tmp;
			UserStatus.IsSelectQuestEvent = true;
			// The selected quest's chapter, id and the event flag are stored in UserStatus for the
			// screens that follow.
			UserStatus.SelectQuestChapterId = (int)( this.GetQuestParam((QuestId)tmp.QuestId)).ChapterId;
			UserStatus.SelectQuestId = (QuestId)tmp.QuestId;

			this.DestroyUIPrefabInstance();
			// The helper screen lists what quest/get_helper_list answered, so the helpers are asked for first.
			Toolbox.NetworkManager.Setup(NetworkManager.Type.HelperList, true);
			Toolbox.NetworkManager.SetParam_HelperList();
			// Moves to ScreenHelperList only when the request ends with Success.
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(code => { if (code == NetworkTaskBase.EndCode.Success) UI.SetNextScreen( "ScreenHelperList", null, null, true, false); }));
		}
		else if( this.IsStaminaLimit( (QuestId)tmp.QuestId))
		{
			this.CreateStaminaWindow();
			this.SetTopCancelButton();
			// The tap blocker and the cancel-wired back button stay active until the box is
			// closed.
			this.EnableScreenBlocker(true);
		}
		else
		{
			this.CreateStaminaLimitWindow();
			this.SetTopCancelButton();
			this.EnableScreenBlocker(true);
		}
	}

	private QuestParamUnit GetQuestParam( QuestId questId)
	{
		return Static.EventQuestParam.getQuestParam(questId);
	}

	private int GetNeedStamina( QuestId questId)
	{
		// Integer division, so a NeedStamina of 15 costs 7.
		return this.GetQuestParam( questId).NeedStamina / 2;
	}

	public void SetTopCancelButton()
	{
		var key = AttachedPrefabName.HomeTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(key)) {
			var rb = this.PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (rb != null)
			{
				// While a stamina box is open, the back button closes the box instead of leaving
				// the screen.
				rb.OnTapDelegate = this.TappedButtonCancel;
			}
		}
	}

	private void TappedButtonCancel( GameObject obj)
	{
		if( staminaBox != null)
		{
			UnityEngine.Object.DestroyObject( staminaBox.gameObject);
		}

		this.SetTopMenuBackButton();
		this.EnableScreenBlocker(false);
	}

	private bool IsStamina( QuestId questId)
	{
		int num = this.GetNeedStamina( questId);
		// GetStaminaCalc, not the stored Stamina field, is compared with the halved cost. An equal
		// value passes.
		if (UserStatus.GetStaminaCalc() < num) {
			return false;
		}
		return true;
	}

	private bool IsStaminaLimit( QuestId questId)
	{
		int stamina_limit = this.GetNeedStamina( questId);
		// Passes when the halved cost could be covered by a full stamina bar, so recovery would
		// help.
		if (UserStatus.StaminaMax < stamina_limit) {
			return false;
		}
		return true;
	}

	public void CreateStaminaWindow()
	{
		// An existing "StaminaStartWindow" is reused. Only its buttons are reset, and its title
		// and message are not rewritten.
		GameObject gameObject = GameObject.Find("StaminaStartWindow");
		if( gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", panel);
			if( staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> msgBoxList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item;
				string message = Toolbox.SystemText.Get( "lbl_shop_0001");
				// The first button only closes the box. The second starts the recovery check.
				item.buttonText = "lbl_btn_0001";
				item.buttonTap = this.TapWindowDestroy;
				msgBoxList.Add(item);

				item.buttonText = "lbl_btn_0000";
				item.buttonTap = this.CheckStaminaRecovery;
				msgBoxList.Add(item);

				staminaBox.SetMessageBoxTitleFromID( "lbl_shop_0007");
				staminaBox.SetMessageBoxMessageFromText(message);
				staminaBox.SetMessageBoxButtonFromID( msgBoxList.ToArray());
				// Assigning through a Vector2 keeps x and y and sets z to 0.
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if( staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	public void CreateStaminaLimitWindow()
	{
		// Uses the same window name as CreateStaminaWindow, so whichever was built first is the
		// one reused.
		GameObject gameObject = GameObject.Find("StaminaStartWindow");
		if( gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", panel);
			if( staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> msgBoxList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item;
				string message = Toolbox.SystemText.Get( "lbl_mission_0003");
				// There is a single button, because recovery cannot cover a cost above the
				// maximum.
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = this.TapWindowDestroy;
				msgBoxList.Add(item);

				staminaBox.SetMessageBoxTitleFromID( "lbl_mission_0002");
				staminaBox.SetMessageBoxMessageFromText(message);
				staminaBox.SetMessageBoxButtonFromID( msgBoxList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if( staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	public void CheckStaminaRecovery(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if( staminaBox != null)
		{
			// The current box is closed first. The blocker stays on, because each branch below
			// opens another box.
			UnityEngine.Object.Destroy( staminaBox.gameObject);
		}

		int item_num = UserStatus.GetOrbNum();
		int stamina = UserStatus.Stamina;
		int stamina_max = UserStatus.StaminaMax;
		// Checked in order: a full stamina bar, then no orbs left, then a shop stamina request.
		// The request is made only when the network manager exists.
		if( stamina >= stamina_max)
		{
			this.CreateStaminaMaxWindow();
		}
		else if( item_num <= 0)
		{
			this.CreateNoExistStoneWindow();
		}
		else if( Toolbox.NetworkManager)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopStaminaMax, true);
			Toolbox.NetworkManager.SetParam_ShopStaminaMax();
			// The recovery window opens when the request finishes, whatever end code it returns.
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateStaminaRecoveryWindow));
		}
	}

	public void CreateStaminaMaxWindow()
	{
		GameObject gameObject = GameObject.Find( "StaminaMaxWindow");
		if( gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			// Uses the same find-or-reuse pattern as the other windows, under its own object name.
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaMaxWindow", panel);
			if( staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> msgBoxList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item;
				string message = Toolbox.SystemText.Get( "lbl_shop_0002");
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = this.TapWindowDestroy;
				msgBoxList.Add(item);

				staminaBox.SetMessageBoxMessageFromText(message);
				staminaBox.SetMessageBoxButtonFromID( msgBoxList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if( staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// The end code is not read, so the box is shown on any result.
	/// </summary>
	public void CreateStaminaRecoveryWindow(NetworkTaskBase.EndCode endCode)
	{
		GameObject gameObject = GameObject.Find( "StaminaRecovery");
		if( gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaRecovery", panel);
			if( staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> msgBoxList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item;
				string message = Toolbox.SystemText.Get( "lbl_shop_0003");
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = this.TapWindowDestroy;
				msgBoxList.Add(item);

				staminaBox.SetMessageBoxMessageFromText(message);
				staminaBox.SetMessageBoxButtonFromID( msgBoxList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if( staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	public void TapWindowDestroy( GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if( staminaBox != null)
		{
			// Unity destroys the object at the end of the frame, so it can still be passed to
			// RemoveFadeParts on the next line.
			UnityEngine.Object.Destroy( staminaBox.gameObject);
			Toolbox.ScreenSlideManager.RemoveFadeParts( staminaBox.gameObject);
		}

		// This is the only close path that lifts the blocker. Unlike TappedButtonCancel, it leaves
		// the back button wired to cancel.
		this.EnableScreenBlocker(false);
	}

	public void TapGoItemMenu( GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if( staminaBox != null)
		{
			UnityEngine.Object.Destroy( staminaBox.gameObject);
			Toolbox.ScreenSlideManager.RemoveFadeParts( staminaBox.gameObject);
		}

		this.EnableScreenBlocker(false);
		// Sends the player to the shop after closing the no-orb box.
		this.GoItemMenu();
	}

	public void CreateNoExistStoneWindow()
	{
		GameObject gameObject = GameObject.Find("NoExistStoneWiondow");
		if( gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("NoExistStoneWiondow", panel);
			if( staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> msgBoxList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item;
				string message =Toolbox.SystemText.Get( "lbl_battle_0005");
				item.buttonText = "lbl_btn_0010";
				// The only button leads to the shop, not just a close.
				item.buttonTap = this.TapGoItemMenu;
				msgBoxList.Add(item);

				staminaBox.SetMessageBoxMessageFromText(message);
				staminaBox.SetMessageBoxButtonFromID( msgBoxList.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if( staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	public void EnableScreenBlocker(bool enable)
	{
		var key = PrefabName.TapBlocker.ToString();
		// Does nothing if the TapBlocker prefab was not created, for example after
		// DestroyUIPrefabInstance.
		if (this.PartsRootDictionary.ContainsKey(key)) {
			this.PartsRootDictionary[key].SetActive(enable);
		}
	}

	public void GoItemMenu()
	{
		// Passes DestroyUIPrefabInstance as the leave callback, so this screen's parts are
		// destroyed when the shop screen takes over.
		Toolbox.UIManager.SetNextScreen("ScreenShopMenu", this.DestroyUIPrefabInstance, null, false, true);
	}
}
