/*
 * Drives the home screen as a ScreenControllerBase. FuncInitialize builds UI parts roots into
 * PartsRootDictionary under prefab-name keys, fills them with the front deck character's data and
 * the menu badges, wires the button handlers and starts loading card bundles. FuncNetWork polls
 * until those bundles and the icon manager are ready, and sets up the carousel's sprite parts once
 * per initialization. FuncExec maps horizontal drag distance to frames 0 to 59 of the character
 * carousel and snaps to one of three deck characters on release; frontCharacterId and slideFrame
 * are shared between this touch handling and the display methods. Handlers that leave the screen
 * tear the parts down through DestroyUIPrefabInstance, either before calling
 * UIManager.SetNextScreen or as a callback passed to it, and most lookups skip silently when a
 * parts root is absent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static Toolbox;
using Data = Mirabex.Data;

public class ScreenHome : ScreenControllerBase
{
	/// <summary>
	/// Each member's name, via ToString(), is both the prefab created in CreateUIPrefabInstance and
	/// the key its parts root is looked up by. Within this class HomeBottomRaid is activated only
	/// by the banner-load callback in ShowRaidNotice.
	/// </summary>
	public enum PrefabName
	{
		HomeBottomButton,
		HomeBottomCharacter,
		HomeBottomCharaselect,
		HomeBottomRaid,
		HomeTopButton,
		HomeTopCharaName,
		HomeTopObi,
		HomeBottomObi,
		HomeDeckChangeButton,
	}
	
	/// <summary>
	/// Filled both from the prefabs made in CreateUIPrefabInstance and from the scene config
	/// objects in SetScreenAttachedPrefabsPartsRoot. Most methods check for the key first, so a
	/// missing root just skips that step.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Filled by SetPrefabInitParams with Add, so it must be empty, as after construction or
	/// DestroyUIPrefabInstance, before that runs again; otherwise a duplicate key throws.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	
	/// <summary>
	/// Set at the end of FuncInitialize and reported by IsInit; nothing in this class clears it.
	/// </summary>
	private bool isInit;
	/// <summary>
	/// True from a touch's Began phase until its Ended phase; while it is true, FuncExec recomputes
	/// slideFrame every frame.
	/// </summary>
	public bool isTouchMoving;
	public Touch touch;
	//Touch position variables
	public Vector2 startScreenPos;
	/// <summary>
	/// Set to the start position on Began and reset on Ended, but not updated while moving. The
	/// per-frame delta in FuncExec is therefore measured from where the touch began, and its sign
	/// gives the drag direction.
	/// </summary>
	public Vector2 pastMovingScreenPos = new Vector2(0f, 0f);
	public Vector2 movingScreenPos;
	// ID
	public int frontCharacterId = 1;
	/// <summary>
	/// The front id the name and status labels were last drawn for; compared on touch end so the
	/// labels and the deck sound update only when the front character actually changes.
	/// </summary>
	public int beforeFrontCharacterId = 1;
	// slide frame
	public float slideFrame;	//Set the value of the current frame in the slide at the moment
	/// <summary>
	/// The value 20 is also reused as the rest frame of character 2 in FuncExec's offsets and
	/// snapping, so changing it moves that rest position too.
	/// </summary>
	public const float SLIDE_SPEED_DIVISION = 20f;	//Divisor converting the slide distance into animation frames
	public const float SLIDE_IGNORE_FRAME = 10f;	//Ignores values below 10 as it is considered as a simple gesture
	
	/// <summary>
	/// Card bundle names appended in FuncInitialize and handed to the loader as one array.
	/// </summary>
	private List<string> assetBundleList = new List<string>();
	private GarbezaAssetBundleLoader bundleMngr;
	private MirabexBundleIconManager iconMngr;
	private GameObject atlasObj;
	/// <summary>
	/// Cleared in FuncInitialize and set by FuncNetWork, so the per-part setup after bundle loading
	/// runs once per initialization.
	/// </summary>
	private bool charaInit;
	private MirabexCommonMessageBox messageBox;
	/// <summary>
	/// Turned off while the box-full popup from the quest button is open; FuncExec ignores touches
	/// while it is false.
	/// </summary>
	private bool canSwipe = true;
	/// <summary>
	/// Set when the name label text changes; the next FuncExec consumes it to shrink the font.
	/// </summary>
	private bool triggerUpdateFontSizeHomeCharaName_;
	
	/// <summary> ScreenHome上にアタッチしてあるPrefab(SceneConfig上で設定をするPrefab) </summary>
	public enum AttachedPrefabName
	{
		// アニメーションを行うPrefab
		HomeBg,	
	}
	
	/// <summary>
	/// Member names are spliced into child object names as "HomeTop" + name + "Badge" or "Text", so
	/// renaming a member breaks those lookups.
	/// </summary>
	public enum TopMenuButtonBadge
	{
		Mail,
		Present,
		Announce,
		Help,
	}
	
	/// <summary>
	/// Spliced into child names the same way, with the prefix "HomeBottomBtn".
	/// </summary>
	public enum BottomMenuButtonBadge
	{
		Mission,
		QuestL,
	}
	
	public void SetPrefabInitParams()
	{
		// Only HomeBottomCharacter and HomeBottomRaid receive animation parameters: the
		// character's frame range is 0 to 0 and the raid's is 0 to 14. The other prefabs get empty
		// dictionaries.
		PartsRootInitInfo.Add(PrefabName.HomeBottomButton, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.HomeBottomCharacter, new Dictionary<string, float>() { {"loop", 1f}, {"isClear", 0f}, {"startFrame", 0f}, {"endFrame", 0f} } );
		PartsRootInitInfo.Add(PrefabName.HomeBottomCharaselect, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.HomeBottomRaid, new Dictionary<string, float>() { {"loop", 1f}, {"isClear", 0f}, {"startFrame", 0f}, {"endFrame", 14f} } );
		PartsRootInitInfo.Add(PrefabName.HomeTopButton, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.HomeTopCharaName, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.HomeTopObi, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.HomeBottomObi, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.HomeDeckChangeButton, new Dictionary<string, float>());
	}
	
	/// <summary> Initialize </summary>
	public override bool FuncInitialize()
	{
		m_isAutoSlideIn = false;
		ScreenSlideManager.IsStartingInit = false;
		
        //ここでチュートリアルが死んで居る場合はフラグをリセットしておく
		if (Data.UserStatus.TutorialProgress <= 13)
		{
			// Any progress value of 13 or less is raised to 14; for example, 5 becomes 14. The KPI
			// suspend action is dropped at the same time.
			Data.UserStatus.TutorialProgress = 14;

            //無力するデリゲートを削除しておく
            Toolbox.TaskSuspendWatcher.RemoveSuspendAction(Data.SetKPIConnectionOnSuspend);
        }

        //引き抜き情報を破棄しておく
        Toolbox.TaskSuspendWatcher.RemoveSuspendAction(Data.CancelPullState);
		
		// Both parts-root sources must be registered before any of the following calls, because
		// they all look up PartsRootDictionary and silently skip missing keys.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		//Show every character part of the home character animation
		{
			string name = PrefabName.HomeBottomCharacter.ToString();
			if (PartsRootDictionary.ContainsKey(name))
			{
				MirabexUIPartsRootManager characterParent = PartsRootDictionary[name];
				SsSprite sprite = characterParent.GetUIParts("HomeBottomCharacter").SsAnim;
				sprite.GetPart("chara_1").SetPartsFixedHide(false);
				sprite.GetPart("chara_2").SetPartsFixedHide(false);
				sprite.GetPart("chara_3").SetPartsFixedHide(false);
			}
		}
		// The global menu is created first because the next calls reach it through
		// GlobalMenuFactory.instance and do nothing when that is null.
		CreateGlobalMenu();
		SetGlobalMenuDelegate();
		CreateCharacterInfomation();
		SetGlobalSlideMessage();
		
		// These displays read frontCharacterId, which is 1 unless an earlier swipe changed it.
		ShowPlayerCharacterStatus();
		ShowPlayerCharacterNameAndRarity();
		ShowPlayerCharacterGraphic();
		
		SetBottomMenuSlideText();
		
		ShowObi();
		
		SetGlobalMenuOn();

		// init button callback.
		InitTopMenuButton();
		InitBottomMenuButton();
		//create badge
		InitTopMenuButtonBadge();
		InitBottomMenuButtonBadge();
		//Decide to display with menu button badge
		SetTopMenuButtonBadgeState();
		SetBottomMenuButtonBadgeState();
		
		// Only the top and bottom button roots are activated through ShowPrefab, which also starts
		// their sprite animations.
		ShowPrefab(PrefabName.HomeTopButton);
		ShowPrefab(PrefabName.HomeBottomButton);
		
		// The box is kept in messageBox so DestroyUIPrefabInstance can remove it.
		ShowPopupWindow();

		// Four card bundles are queued; FuncNetWork reports completion only once the loader's
		// isDone is true.
		this.assetBundleList.Add("card_00011");
		this.assetBundleList.Add("card_00021");
		this.assetBundleList.Add("card_00031");
		this.assetBundleList.Add("card_00041");
		
		bundleMngr = GarbezaAssetBundleLoader.GetBundleLoader();
		bundleMngr.LoadBundleFromList(assetBundleList.ToArray(), null, ".bytes");
		
		// FuncNetWork treats a null icon manager as already initialized.
		iconMngr = MirabexBundleIconSprite.SetupMirabexBundleIconManager();

		PlayBGM("Bgm02");
		
		// The raid banner is set up only while an open raid event exists; otherwise HomeBottomRaid
		// is not activated here.
		if (Data.DataRaidEventInfo.GetOpenEvent() != null)
		{
		 	ShowRaidNotice();
		}
		
        //Register TapGesture
        Toolbox.TapEffectManager.SubscribeToGesture();
		
		this.isInit = true;
		
		Toolbox.SaveLoadManager.RemoveSaveData();
		
		UIManager.FlushBackScreenList();
		
		charaInit = false;
		
		// Re-enables swiping that the box-full path of the quest button may have turned off.
		SetSwipeFlag(true);

		return true;
	}
	
	/// <summary> polling was called </summary>
	public override bool FuncNetWork()
	{
		// Runs once, after the card bundles finish loading. Each animated part has its renderer
		// hidden and gets an MirabexHomeCharacter component.
		if (bundleMngr.isDone && !charaInit)
		{
			// The flag is set before the work, so later polls skip this block even when the table
			// lookup fails.
			charaInit = true;
			MirabexUIPartsRootManager characterParent;
	 		bool isTable = PartsRootDictionary.TryGetValue(PrefabName.HomeBottomCharacter.ToString(), out characterParent);
			if (isTable)
			{
				foreach (KeyValuePair<string, GarbezaUIParts> parts in characterParent.GetUIParts())
				{
					// Parts without an SsSprite are left untouched.
					SsSprite spr = parts.Value.gameObject.GetComponent<SsSprite>();
					if (spr != null)
					{
						spr.renderer.enabled = false;
						parts.Value.gameObject.AddComponent<MirabexHomeCharacter>();
					}
				}
			}
		}
		
		bool isIconInit = iconMngr != null ? iconMngr.IsInit : true;

		// Polling ends only when both the card bundles and the icon manager are ready. The
		// character setup above can run on the same poll that returns true.
		return bundleMngr.isDone && isIconInit;
	}
	
	/// <summary> callback when initialized </summary>
	public bool IsInit()
	{
		return this.isInit;
	}
	
	/// <summary> UI Create Prefab </summary>
	public void CreateUIPrefabInstance()
	{
		// Fills PartsRootInitInfo, then hands each prefab name string, its parameters and
		// PartsRootDictionary to the utility, one call per key.
		this.SetPrefabInitParams();
		PrefabName[] key = PartsRootInitInfo.Keys.ToArray();
		for (int i = 0; i < key.Length; ++i)
		{
			PrefabName prefabName = key[i];

			string prefabNameStr = prefabName.ToString();

			MirabexUIUtility.CreateUIPrefabInstance(prefabNameStr, PartsRootInitInfo[prefabName], PartsRootDictionary);
		}
	}

	/// <summary> destroy UI Prefab </summary>
	public void DestroyUIPrefabInstance()
	{
		// Destroys the UI objects of every registered root, then replaces both dictionaries with
		// new empty ones so a later CreateUIPrefabInstance can refill them without duplicate-key
		// errors.
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> parts in PartsRootDictionary)
		{
			parts.Value.DestroyUIObject();
		}

		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

		// The banner atlas and the message box are destroyed only if they were created.
		if (this.atlasObj != null)
		{
			UnityEngine.Object.DestroyObject(this.atlasObj);
		}

		if (this.messageBox != null)
		{
			UnityEngine.Object.DestroyObject(this.messageBox.gameObject);
		}
	}
	
	/// <summary> Prefab attached to scene config settings information initialization </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// If the scene object, its GarbezaSceneConfig, a "PartsRoot" child or the manager
		// component is missing, that entry is skipped without error.
		GameObject screenObj = GameObject.Find("ScreenHome_screen");
		if (screenObj != null)
		{
			GarbezaSceneConfig config = screenObj.GetComponent<GarbezaSceneConfig>();
			if (config != null)
			{
				foreach (KeyValuePair<string, GameObject> obj in config.objLists)
				{
					Transform partsRootTrans = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
					if (partsRootTrans != null)
					{
						MirabexUIPartsRootManager partsRoot = partsRootTrans.GetComponent<MirabexUIPartsRootManager>();
						if (partsRoot != null)
						{
							// Each root is started up before it is registered under the config's
							// key. Add throws if that key is already present, for example from a
							// created prefab of the same name.
							partsRoot.StartUpInit(true);
							this.PartsRootDictionary.Add(obj.Key, partsRoot);
						}
					}
				}
			}
		}
	}
	
	//Create Menu
	public void CreateGlobalMenu()
	{
		// Find-or-create keeps a single HomeGlobalMenu object across repeated initializations.
		GameObject obj = GameObject.Find("HomeGlobalMenu");
		if (obj == null)
		{
			obj = new GameObject("HomeGlobalMenu");
			obj.AddComponent<GlobalMenuFactory>();
		}
	}
	
	//Create monster information
	public void CreateCharacterInfomation()
	{
		// Find-or-create keeps a single HomeCharacterInfomation object across repeated
		// initializations.
		GameObject obj = GameObject.Find("HomeCharacterInfomation");
		if (obj == null)
		{
			obj = new GameObject("HomeCharacterInfomation");
			obj.AddComponent<CharacterInfomationFactory>();
		}
	}
	
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
		if (globalMenuFactory != null)
		{
			// Any global menu button tap then tears down this screen's UI parts.
			globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}
	
	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
		if (globalMenuFactory != null)
		{
			// Sets the same text id that SetBottomMenuSlideText sets again later in
			// FuncInitialize.
			globalMenuFactory.SetSlideMenuTextId("home_scroll_01");
		}
	}
	
	/// <summary> display pop-up window </summary>
	public void ShowPopupWindow()
	{
		// display error message
		this.messageBox = MirabexUIUtility.CreateErrorMessage(MirabexSystem.SoftwareReset);
	}

	/// <summary> display Prefab by PartsRootDictionary </summary>
	public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
	{
		// The key is the prefab name, with "_N" appended when PrefabNumber is positive; for
		// example, HomeTopButton with 2 gives "HomeTopButton_2". A value of 0 or less uses the
		// bare name, and unknown keys are ignored.
		string key = name.ToString();
		if (0 < PrefabNumber)
		{
			key += "_" + PrefabNumber.ToString();
		}
		if (this.PartsRootDictionary.ContainsKey(key))
		{
			this.PartsRootDictionary[key].SetActive(true);
			// The root is activated before its animation is started with false.
			this.PartsRootDictionary[key].PlaySpritesAnimation(false);
		}
	}
	
	public void HidePrefab(PrefabName name, int PrefabNumber = 0)
	{
		// Uses the same key rule as ShowPrefab, but only deactivates the root and leaves its
		// animation alone.
		string key = name.ToString();
		if (0 < PrefabNumber)
		{
			key += "_" + PrefabNumber.ToString();
		}
		if (this.PartsRootDictionary.ContainsKey(key))
		{
			this.PartsRootDictionary[key].SetActive(false);
		}
	}
	
	//Hides all menu icon badges
	public void InitTopMenuButtonBadge()
	{
		// Hides every badge and its text so SetTopMenuButtonBadgeState only has to switch on the
		// ones that apply. That method never turns Announce back on.
		string key = PrefabName.HomeTopButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Mail.ToString() + "Badge", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Present.ToString() + "Badge", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Announce.ToString() + "Badge", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Help.ToString() + "Badge", false);
			
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Mail.ToString() + "Text", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Present.ToString() + "Text", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Announce.ToString() + "Text", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Help.ToString() + "Text", false);
		}
	}

	//Decide on the badge display status of the top menu button before displaying
	public void SetTopMenuButtonBadgeState()
	{
		string key = PrefabName.HomeTopButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			// Mail and present badges show their Count when IsNew is set. The help badge shows "!"
			// when the information version reports an update. Badges are only switched on here,
			// never off.
			BadgeInfo mailBadge = Data.GetMailBadgeInfo();

			BadgeInfo presentBadge = Data.GetPresentBadgeInfo();

			if (mailBadge.IsNew)
			{
				this.PartsRootDictionary[key].SetChildText("HomeTop" + TopMenuButtonBadge.Mail.ToString() + "Text", mailBadge.Count.ToString());
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Mail.ToString() + "Badge", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Mail.ToString() + "Text", true);
			}
			
			if (presentBadge.IsNew)
			{
				this.PartsRootDictionary[key].SetChildText("HomeTop" + TopMenuButtonBadge.Present.ToString() + "Text", presentBadge.Count.ToString());
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Present.ToString() + "Badge", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Present.ToString() + "Text", true);
			}
			
			if (Data.DataInformationVersion.is_update)
			{
				this.PartsRootDictionary[key].SetChildText("HomeTop" + TopMenuButtonBadge.Help.ToString() + "Text", "!");
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Help.ToString() + "Badge", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeTop" + TopMenuButtonBadge.Help.ToString() + "Text", true);
			}
		}
	}
	
	/// <summary> Set the button callback. </summary>
	public void InitTopMenuButton()
	{
		// Wires four top buttons plus the deck change button, which responds to a long press
		// rather than a tap.
		this.SetTopMenuButtonAnnounce();
		this.SetTopMenuButtonHelp();
		this.SetTopMenuButtonMail();
		this.SetTopMenuButtonPresent();
		this.SetTopDeckChangeButton();
	}

	/// <summary>(tapDelegate)</summary>
	public void SetTopMenuButtonAnnounce()
	{
		string key = PrefabName.HomeTopButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("HomeTopAnnounce");
			if (button != null)
			{
				button.OnTapDelegate = TappedTopMenuButtonAnnounce;
			}
		}
	}
	public void TappedTopMenuButtonAnnounce(GameObject gameObject)
	{
	}

	/// <summary>(tapDelegate)</summary>
	public void SetTopMenuButtonHelp()
	{
		string key = PrefabName.HomeTopButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("HomeTopHelp");
			if (button != null)
			{
				button.OnTapDelegate = TappedTopMenuButtonHelp;
			}
		}
	}
	public void TappedTopMenuButtonHelp(GameObject gameObject)
	{
		// UI parts are destroyed before the next screen is requested, the same order every tap
		// handler here uses when leaving this screen.
		this.DestroyUIPrefabInstance();

		UIManager.SetNextScreen("ScreenHelp");
	}

	/// <summary>(tapDelegate)</summary>
	public void SetTopMenuButtonMail()
	{
		string key = PrefabName.HomeTopButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("HomeTopMail");
			if (button != null)
			{
				button.OnTapDelegate = TappedTopMenuButtonMail;
			}
		}
	}
	public void TappedTopMenuButtonMail(GameObject gameObject)
	{
		this.DestroyUIPrefabInstance();

		UIManager.SetNextScreen("ScreenMail");
	}
	/// <summary>(tapDelegate)</summary>
	public void SetTopMenuButtonPresent()
	{
		string key = PrefabName.HomeTopButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("HomeTopPresent");
			if (button != null)
			{
				button.OnTapDelegate = TappedTopMenuButtonPresent;
			}
		}
	}
	public void TappedTopMenuButtonPresent(GameObject gameObject)
	{
		this.DestroyUIPrefabInstance();

		UIManager.SetNextScreen("ScreenPresent");
	}

	/// <summary> Set the button callback. </summary>
	public void InitBottomMenuButton()
	{
		// Only the mission and quest buttons get handlers.
		this.SetBottomMenuButtonMission();
		this.SetBottomMenuButtonQuestL();
	}
	
	//Hides all menu icon badges
	public void InitBottomMenuButtonBadge()
	{
		// Hides both bottom badges and their texts; SetBottomMenuButtonBadgeState then switches on
		// the needed ones.
		string key = PrefabName.HomeBottomButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.Mission.ToString() + "Badge", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.QuestL.ToString() + "Badge", false);
			
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.Mission.ToString() + "Text", false);
			this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.QuestL.ToString() + "Text", false);
		}
	}

	//Decide on the badge display status of the bottom menu button before displaying
	public void SetBottomMenuButtonBadgeState()
	{
		string key = PrefabName.HomeBottomButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			// The mission badge follows IsNew and the quest badge follows Enable; both show "!"
			// rather than a count. FuncExec calls this every frame, and since it only switches
			// badges on, a badge stays visible until InitBottomMenuButtonBadge runs again.
			BadgeInfo missionBadge = Data.GetMissionBadgeInfo();
			if (missionBadge.IsNew)
			{
				this.PartsRootDictionary[key].SetChildText("HomeBottomBtn" + BottomMenuButtonBadge.Mission.ToString() + "Text", "!");
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.Mission.ToString() + "Badge", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.Mission.ToString() + "Text", true);
			}
			
			BadgeInfo questBadge = Data.GetQuestBadgeInfo();
			if (questBadge.Enable)
			{
				this.PartsRootDictionary[key].SetChildText("HomeBottomBtn" + BottomMenuButtonBadge.QuestL.ToString() + "Text", "!");
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.QuestL.ToString() + "Badge", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeBottomBtn" + BottomMenuButtonBadge.QuestL.ToString() + "Text", true);
			}
		}
	}
	
	/// <summary>(tapDelegate)</summary>
	public void SetBottomMenuButtonMission()
	{
		string key = PrefabName.HomeBottomButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("HomeBottomBtnMission");
			if (button != null)
			{
				button.OnTapDelegate = TappedBottomMenuButtonMission;
			}
		}
	}
	public void TappedBottomMenuButtonMission(GameObject gameObject)
	{
		this.DestroyUIPrefabInstance();

		UIManager.SetNextScreen("ScreenMissionList");
	}
	
	/// <summary>(tapDelegate)</summary>
	public void SetBottomMenuButtonQuestL()
	{
		string key = PrefabName.HomeBottomButton.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("HomeBottomBtnQuestL");
			if (button != null)
			{
				button.OnTapDelegate = TappedBottomMenuButtonQuestL;
			}
		}
	}
	public void TappedBottomMenuButtonQuestL(GameObject gameObject)
	{
		//Check if you have enough monster box capacity
		if (this.IsCharacterBoxMax())
		{
			// Quest entry is refused while the character box is over capacity. The box-full popup
			// opens and swiping is disabled until something calls SetSwipeFlag(true), as
			// FuncInitialize does.
			GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
			if (globalMenuFactory != null)
			{
				globalMenuFactory.CreateBoxMaxPopup();
				this.SetSwipeFlag(false);
			}
		}
		else
		{
			this.DestroyUIPrefabInstance();
			
			UIManager.SetNextScreen("ScreenQuestTop");
		}
	}
	
	public void ShowRaidNotice()
	{
		string prefabName = PrefabName.HomeBottomRaid.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			// The tap handler and help badge are set before the banner image loads. The root
			// itself is activated only by ChangeBanner's callback, after the texture is applied.
			GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("raidBanner");
			if (button != null)
			{
				button.OnTapDelegate = TappedRaidNotice;
			}

			if (Data.DataRaidEventInfo.IsNewHelp())
			{
				PartsRootDictionary[prefabName].SetChildText("helpBadgeText", "!");
				PartsRootDictionary[prefabName].SetActiveSpecifiedObject("helpBadge", true);
			}
			else
			{
				PartsRootDictionary[prefabName].SetActiveSpecifiedObject("helpBadge", false);
			}

			// The event id is zero-padded to three digits (7 becomes "007") and paired with banner
			// id "02". GetOpenEvent() must be non-null, which FuncInitialize checks before
			// calling.
			this.ChangeBanner(
				Data.DataRaidEventInfo.GetOpenEvent().EventId.ToString("000"), 
				"02", 
				delegate()
				{
					PartsRootDictionary[prefabName].SetActive(true);
				});
		}
	}
	
	public void TappedRaidNotice(GameObject obj)
	{
		if (this.IsCharacterBoxMax())
		{
			// Unlike the quest button, the box-full path here leaves swiping enabled.
			GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
			if (globalMenuFactory != null)
			{
				globalMenuFactory.CreateBoxMaxPopup();
			}
		}
		else
		{
			this.DestroyUIPrefabInstance();
			
			UIManager.SetNextScreen("ScreenRaidTop");	
		}
	}
	
	public void HideRaidNotice()
	{
		string prefabName = PrefabName.HomeBottomRaid.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(false);
		}
	}
	public void ShowObi()
	{	
		string prefabName = PrefabName.HomeTopObi.ToString();
		if (this.PartsRootDictionary.ContainsKey(prefabName))
		{
			this.PartsRootDictionary[prefabName].SetActive(true);
		}
		
	    prefabName = PrefabName.HomeBottomObi.ToString();
		if (this.PartsRootDictionary.ContainsKey(prefabName))
		{
			this.PartsRootDictionary[prefabName].SetActive(true);
		}
	}
	
	/// <summary> Display Global Menu </summary>
	public void SetGlobalMenuOn()
	{
		GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
		if (globalMenuFactory != null)
		{
			globalMenuFactory.ShowGlobalMenu();
		}
	}
	
	public void ShowPlayerCharacterNameAndRarity()
	{
		string key = PrefabName.HomeTopCharaName.ToString();
		if (this.PartsRootDictionary.ContainsKey(key))
		{
			// The front id picks the deck slot: 2 maps to the third character and 3 to the second.
			// Any other id leaves character null, and nothing is changed.
			Deck deck = Data.UserDeck.get((DeckId)Data.UserStatus.UsingDeckId);
			Character character = null;
			switch(this.frontCharacterId)
			{
				case 1:
					character = deck.DeckFirstCharacter;
					break;
				case 2:
					character = deck.DeckThirdCharacter;
					break;
				case 3:
					character = deck.DeckSecondCharacter;
					break;
				default:
					break;
			}
			
			if (character != null)
			{
				CharacterParam param = Data.Static.CharacterParamList.List[(CharaId)character.CharaId];
				
				this.PartsRootDictionary[key].SetActiveOnlySpecifiedObject("HomeNameBg");
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeCharaName", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeCharaLevel", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeCharaLuck", true);
				this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeCharaAttribute", true);
				this.PartsRootDictionary[key].SetChildText("HomeCharaName", param.CharaName);
				// At or above the rarity's max level, the level text is the screen_home_01 string
				// alone. Below it, the text is screen_home_02 followed by the level number.
				if (character.Level >= Data.Static.GetMaxLevel(param.RarityId))
				{
					this.PartsRootDictionary[key].SetChildText("HomeCharaLevel", SystemText.Get("screen_home_01"));
				}
				else
				{
					this.PartsRootDictionary[key].SetChildText("HomeCharaLevel", SystemText.Get("screen_home_02") + character.Level.ToString());
				}
				// Luck shows base plus bonus; for example, 40 and 12 give 52.
				this.PartsRootDictionary[key].SetChildText("HomeCharaLuck", SystemText.Get("screen_home_03") + (character.LuckPoint + character.LuckBonusPoint).ToString());

				UISprite attributeSprite = this.PartsRootDictionary[key].GetUIParts("HomeCharaAttribute").Sprite;

				// Red, blue, green, purple and yellow map to deck_color_1 through deck_color_5.
				// Any other attribute leaves the bare prefix as the sprite name.
				string attributeSpriteName = "deck_color_";
				switch (param.AttributeId)
				{
					case AttributeId.red:
						attributeSpriteName += "1";
						break;
					case AttributeId.blue:
						attributeSpriteName += "2";
						break;
					case AttributeId.green:
						attributeSpriteName += "3";
						break;
					case AttributeId.purple:
						attributeSpriteName += "4";
						break;
					case AttributeId.yellow:
						attributeSpriteName += "5";
						break;
					default:
						break;
				}
				attributeSprite.spriteName = attributeSpriteName;
				
				// Stars 1 through the numeric RarityId are activated; for example, rarity 4 turns
				// on HomeCharaStar1 to HomeCharaStar4.
				for (int i = 1; i <= (int)param.RarityId; ++i)
				{
					this.PartsRootDictionary[key].SetActiveSpecifiedObject("HomeCharaStar" + i.ToString(), true);
				}
				
				this.PartsRootDictionary[key].SetActive(true);
				// Font fitting is deferred to the next FuncExec via updateFontSizeHomeCharaName.
				this.triggerUpdateFontSizeHomeCharaName_ = true;
			}
		}
	}
	
	public void ShowPlayerCharacterStatus()
	{
		string key = PrefabName.HomeBottomButton.ToString();
		if (this.PartsRootDictionary.ContainsKey(key))
		{
			// Uses the same slot mapping as ShowPlayerCharacterNameAndRarity.
			Deck deck = Data.UserDeck.get((DeckId)Data.UserStatus.UsingDeckId);
			Character character = null;
			switch(this.frontCharacterId)
			{
				case 1:
					character = deck.DeckFirstCharacter;
					break;
				case 2:
					character = deck.DeckThirdCharacter;
					break;
				case 3:
					character = deck.DeckSecondCharacter;
					break;
				default:
					break;
			}
			
			if (character != null)
			{
				//Add a "+" if a bonus value
				string hpBonusPoint = "＋" + character.HitPointBonusPoint;
				// Each bonus suffix is a full-width plus and the value, kept only when the bonus
				// is positive. For example, HP 1200 with bonus 30 shows "体: 1200＋30", and with
				// bonus 0 shows "体: 1200".
				if (character.HitPointBonusPoint <= 0)
				{
					hpBonusPoint = string.Empty;
				}
				string attackBonusPoint = "＋" + character.AttackBonusPoint;
				if (character.AttackBonusPoint <= 0)
				{
					attackBonusPoint = string.Empty;
				}
		        string speedBonusPoint = "＋" + character.SpeedBonusPoint;
		        if (character.SpeedBonusPoint <= 0)
		        {
			        speedBonusPoint = string.Empty;
		        }
				
				this.PartsRootDictionary[key].SetChildText("HomeStatusHp", "体: " + character.HitPoint + hpBonusPoint);
				this.PartsRootDictionary[key].SetChildText("HomeStatusAttack", "攻: " + character.AttackPoint + attackBonusPoint);
				this.PartsRootDictionary[key].SetChildText("HomeStatusSpeed", "速: " + character.SpeedPoint + speedBonusPoint);
			}
		}
	}
	
	public void ShowPlayerCharacterGraphic()
	{
		string key = PrefabName.HomeBottomCharacter.ToString();
		if (this.PartsRootDictionary.ContainsKey(key))
		{
			this.PartsRootDictionary[key].SetActive(true);
			this.PartsRootDictionary[key].PlaySpriteAnimation("HomeBottomCharacter");
		}
	}
	
	/// <summary> Set the slide menu message </summary>
	public void SetBottomMenuSlideText()
	{
		GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
		if (globalMenuFactory != null)
		{
			globalMenuFactory.SetSlideMenuTextId("home_scroll_01");
		}
	}

	public override bool FuncExec()
	{	
		//Processed regardless of Focus state
		this.SetBottomMenuButtonBadgeState();
		// Both run before the touch checks, so badges and name fitting update even with no touch
		// or while swiping is disabled.
		updateFontSizeHomeCharaName();

		int touchCount = Input.touchCount;
		if (touchCount == 0)
			return true;
		
		// Only the first touch is tracked, and it is stored even when swiping is disabled.
		this.touch = Input.GetTouch(0);

		//When the message box is open and other operations are not accepted for some reason...
		if (canSwipe == false)
		{
			return true;
		}
		//Touch Start
		if (touch.phase == TouchPhase.Began)
		{
			this.startScreenPos = touch.position;
			this.pastMovingScreenPos = this.startScreenPos;
			this.isTouchMoving = true;
		}
		//While touching
		if (this.isTouchMoving == true)
		{
			// The moving position comes from Input.mousePosition. screenX is the horizontal
			// distance from the start divided by resolutionRateX, so vertical movement does not
			// count.
			this.movingScreenPos = Input.mousePosition;
			
			float screenX = Vector2.Distance(new Vector2(this.startScreenPos.x, 0f), new Vector2(this.movingScreenPos.x, 0f)) / GarbezaUIResolution.resolutionRateX;
			
			// Drags of 10 units or less keep slideFrame at the front character's rest frame (0, 20
			// or 40), so a plain tap snaps back to the same character on release.
			if (ScreenHome.SLIDE_IGNORE_FRAME < screenX)
			{
				string key = PrefabName.HomeBottomCharacter.ToString(); 
				if (this.PartsRootDictionary.ContainsKey(key))
				{					
					float screenMovingX = (this.movingScreenPos.x - this.pastMovingScreenPos.x) / GarbezaUIResolution.resolutionRateX;
					
					float adjasment = 0f;
					
					// The offset places the drag within the current character's section. For
					// characters 2 and 3 it depends on direction, because rightward drags are
					// mirrored below.
					switch(this.frontCharacterId)
					{
						case 1:
							adjasment = 0f;
							break;
						case 2:
							adjasment = ScreenHome.SLIDE_SPEED_DIVISION;
							if (0f < screenMovingX)
							{
								adjasment = 40f;
							}
							break;
						case 3:
							adjasment = 40f;
							if (0f < screenMovingX)
							{
								adjasment = ScreenHome.SLIDE_SPEED_DIVISION;
							}
							break;
						default:
							break;
					}
					
					// Example with character 2 and a 300-unit drag: leftward gives 300 / 20 + 20 =
					// 35. Rightward uses offset 40, giving 55, which is mirrored to 59 - 55 = 4.
					// Values above 59 wrap once by subtracting 59.
					slideFrame = (screenX / ScreenHome.SLIDE_SPEED_DIVISION) + adjasment; 
					if (59f < slideFrame)
					{
						slideFrame -= 59f;
					}
					if (0f < screenMovingX)
					{
						slideFrame = 59f - slideFrame;
					}
					
					// Shows a single frame by making it both the start and the end of the range.
					this.PartsRootDictionary[key].SetSpriteAnimationFrameRange("HomeBottomCharacter", slideFrame, slideFrame);
				}
			}
			else
			{
				// For example, character 3 gives (3 - 1) * 20 = 40.
				slideFrame = (frontCharacterId - 1) * 20;
			}
		}
		//End of touch
		if (touch.phase == TouchPhase.Ended)
		{
			#region Repositioning processing after sliding ended
			this.startScreenPos = new Vector2(0f, 0f);
			this.movingScreenPos = new Vector2(0f, 0f);
			this.isTouchMoving = false;

			string key = PrefabName.HomeBottomCharacter.ToString(); 
			if (this.PartsRootDictionary.ContainsKey(key))
			{
				// Snapping: above 50 goes to frame 59 as character 1, above 30 to frame 40 as
				// character 3, above 10 to frame 20 as character 2, otherwise to frame 0 as
				// character 1. For example, 35 snaps to 40 and 25 snaps to 20.
				float endFrame = 0f;
				if (50f < this.slideFrame)
				{
					endFrame = 59f;
					this.frontCharacterId = 1;
					// Only the path ending at 59 registers the finish callback, which then resets
					// the animation to frame 0.
					this.PartsRootDictionary[key].SetSpriteAnimationFinishCallBack("HomeBottomCharacter", this.CharacterSlideAnimationFinishCallBack);
				}
				else if (30f < this.slideFrame)
				{
					endFrame = 40f;
					this.frontCharacterId = 3;
				}
				else if (ScreenHome.SLIDE_IGNORE_FRAME < this.slideFrame)
				{
					endFrame = ScreenHome.SLIDE_SPEED_DIVISION;
					this.frontCharacterId = 2;
				}
				else
				{
					this.frontCharacterId = 1;
				}
				
				//Adjust frame values so that you can play from small values before and after positioning
				bool isDirectionInfo = false;
				// The range is always passed low to high. When the target is below the current
				// frame the two are swapped and true is passed to PlaySpriteAnimation; for
				// example, 25 snapping to 20 plays 20 to 25 with true.
				if (endFrame < this.slideFrame)
				{
					isDirectionInfo = true;
					
					float tmp = slideFrame;
					slideFrame = endFrame;
					endFrame = tmp;
				}
				
				this.PartsRootDictionary[key].SetSpriteAnimationFrameRange("HomeBottomCharacter", this.slideFrame, endFrame);
				this.PartsRootDictionary[key].PlaySpriteAnimation("HomeBottomCharacter", isDirectionInfo);
				//Reinitialize the frame value.
				this.slideFrame = 0f;
				
				this.pastMovingScreenPos = new Vector2(0f, 0f);
				
				if (this.frontCharacterId != this.beforeFrontCharacterId)
				{
					ShowPlayerCharacterNameAndRarity();
					ShowPlayerCharacterStatus();
					
					this.beforeFrontCharacterId = this.frontCharacterId;
					MenuAudioManager.Play(MenuAudioManager.MenuSE.Deck);
				}
			}
			#endregion
		}
		
		return true;
	}
	
	/// <summary> Callback when animation processing is completed </summary>
	public void CharacterSlideAnimationFinishCallBack(SsSprite sprite)
	{
		string key = PrefabName.HomeBottomCharacter.ToString();
		if (this.PartsRootDictionary.ContainsKey(key))
		{
			// The callback removes itself first so it fires once, then shows frame 0 by playing
			// the range 0 to 0.
			this.PartsRootDictionary[key].SetSpriteAnimationFinishCallBack("HomeBottomCharacter", null);
			this.PartsRootDictionary[key].SetSpriteAnimationFrameRange("HomeBottomCharacter", 0f, 0f);
			this.PartsRootDictionary[key].PlaySpriteAnimation("HomeBottomCharacter");
		}
	}

	private bool IsCharacterBoxMax()
	{
		// Missing data or a non-positive capacity counts as not full.
		if (Data.UserCharacter == null)
		{
			return false;
		}
		if (Data.UserCharacter.CharacterList == null)
		{
			return false;
		}
		if (Data.UserStatus == null)
		{
			return false;
		}
		if (Data.UserStatus.MaxMonsterBoxNum <= 0)
		{
			return false;
		}
		//Number of monsters owned
		int num = Data.UserCharacter.CharacterList.Length;
		//Monster box capacity
		int max = Data.UserStatus.MaxMonsterBoxNum;

		// True only when the owned count exceeds capacity: 100 owned with capacity 100 gives
		// false, and 101 gives true.
		return num > max;
	}
	
	private void ChangeBanner(string eventId, string bannerId, Action callbackCreateEnd = null)
	{
		GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
		// With no loader, nothing is loaded and the raid root is never activated.
		if (bundleLoader == null)
		{
			return;
		}

		// Shared by the requested load and the fallback load. The texture asset name is the bundle
		// name plus bannerId, e.g. "EventQuestBanner_007" + "02". A missing handle, bundle,
		// texture, raid root, banner part, UISprite, atlas or material ends the callback quietly
		// before callbackCreateEnd runs.
		Action<string, AssetBundleHandle> callback = 
			delegate(string str, AssetBundleHandle handle)
			{
				string prefabName = PrefabName.HomeBottomRaid.ToString();
				Texture2D texture = null;
			
				if (handle == null)
				{
					return;
				}
				AssetBundle bundle = handle.AssetBundle;
				
				if (bundle == null)
				{
					return;
				}
				
				texture = bundle.Load(str + bannerId) as Texture2D;
				if (texture == null)
				{
					return;
				}
				
				MirabexUIPartsRootManager raidRoot;
				if (!this.PartsRootDictionary.TryGetValue(prefabName, out raidRoot))
				{
					return;
				}
				GarbezaUIParts banner = raidRoot.GetUIParts("raidBanner");
				if (banner == null)
				{
					return;
				}
				
				UISprite uiSprite = banner.GetComponent<UISprite>();
				if (uiSprite == null)
				{
					return;
				}

				// The atlas and material are fresh instances from Resources. The atlas is kept in
				// atlasObj so DestroyUIPrefabInstance can remove it.
				this.atlasObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Atlas/raidbannerAtlas")) as GameObject;
				if (this.atlasObj == null)
				{
					return;
				}

				Material material = UnityEngine.Object.Instantiate(Resources.Load("UI/Atlas/raidbannerAtlasMaterial")) as Material;
				if (material == null)
				{
					return;
				}

				// The loaded texture becomes the material's main texture, so the banner sprite
				// draws from it.
				uiSprite.atlas = this.atlasObj.GetComponent<UIAtlas>();
				uiSprite.atlas.spriteMaterial = material;
				uiSprite.atlas.spriteMaterial.mainTexture = texture;
				
				if (callbackCreateEnd != null)
				{
					callbackCreateEnd();
				}
			};

		string strName = "EventQuestBanner_" + eventId;
		string dummyName = "EventQuestBanner_001";

		// A null handle for the event's bundle triggers a second load of EventQuestBanner_001,
		// which then goes through the same callback under that name.
		bundleLoader.LoadBundleObject(strName, 
			delegate(AssetBundleHandle handle)
			{
				if (handle == null)
				{
					bundleLoader.LoadBundleObject(dummyName, 
					delegate(AssetBundleHandle handle2)
					{
						callback(dummyName, handle2);
					}, ".bytes");
				}
				else
				{
					callback(strName, handle);
				}
			}, ".bytes");
	}
	
	//Set the "Change Deck" button.
	public void SetTopDeckChangeButton()
	{
		string name = PrefabName.HomeDeckChangeButton.ToString();
		if (this.PartsRootDictionary.ContainsKey(name))
		{
			this.PartsRootDictionary[name].SetActive(true);

			GarbezaUICommonButton btn = this.PartsRootDictionary[name].GetButtonComponent("UIButton");

			if (btn != null)
			{
				// Registered as a press handler with PressedTime 1.0 rather than as a tap
				// delegate.
				btn.PressedTime = 1.0f;
				btn.pressedProc = PressDeckChangeButton;
			}

			BoxCollider boxCollider = this.PartsRootDictionary[name].GetComponentInChildren<BoxCollider>();
			if (boxCollider != null)
			{
				// The collider is resized to the base width and the base height scaled by
				// aspectRateY, with zero depth.
				boxCollider.size = new Vector3(GarbezaUIResolution.baseSize.x, GarbezaUIResolution.baseSize.y * GarbezaUIResolution.aspectRateY, 0f);
			}
		}
	}

	public void PressDeckChangeButton(GameObject gameObject)
	{
		// Teardown is passed to SetNextScreen as a callback instead of being run before it, unlike
		// the tap handlers.
		UIManager.SetNextScreen("ScreenDeckChange", this.DestroyUIPrefabInstance);
	}
	
	public void SetSwipeFlag(bool flag)
	{
		this.canSwipe = flag;
	}
	private void updateFontSizeHomeCharaName()
	{
		if (this.triggerUpdateFontSizeHomeCharaName_)
		{
			// The trigger is cleared first, so fitting happens once per name change.
			this.triggerUpdateFontSizeHomeCharaName_ = false;
			string key = PrefabName.HomeTopCharaName.ToString();
			if (this.PartsRootDictionary.ContainsKey(key))
			{
				GarbezaUIText label = this.PartsRootDictionary[key].transform.FindChild("HomeCharaName").gameObject.GetComponent<GarbezaUIText>();
				UILabel uilabel = this.PartsRootDictionary[key].transform.FindChild("HomeCharaName").gameObject.GetComponent<UILabel>();
				// Starts from the GarbezaUIText size and lowers the UILabel font one step at a
				// time while processedText differs from text, stopping at 10. For example,
				// starting at 24 it can go down to 10 but no further.
				uilabel.fontSize = label.Size;
				while (!uilabel.text.Equals(uilabel.processedText))
				{
					uilabel.fontSize--;
					if (uilabel.fontSize <= 10)
					{
						break;
					}
				}
			}
		}
	}
}
