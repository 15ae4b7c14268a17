/*
 * Shows the losing raid result screen: it counts the earned and total raid points up from zero,
 * then, for a host who had helpers, lets a vertical list of helper boards slide. FuncInitialize
 * builds the UI parts into PartsRootDictionary, keyed by prefab name, wires the buttons and sets
 * funcState to StateScoreAdd. FuncExec then runs funcState each frame, through StateScoreAdd,
 * StateTotalScoreAdd and StateSlideStart, until it becomes null. A full-screen button lets a tap
 * skip each count-up. Leaving through the next or help button tears the parts down, and
 * FinishScreenChange picks the next screen or scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

public class ScreenRaidResultLose : ScreenControllerBase {
	public enum AttachedPrefabName : int
	{
		RaidBg,
	}
	/// <summary>
	/// Each name's ToString is both the prefab path passed to CreateUIPrefabInstance and the key
	/// looked up in PartsRootDictionary; helper boards are looked up as "RaidResultListBoard_" plus
	/// a 1-based index.
	/// </summary>
	public enum PrefabName : int
	{
		RaidResultLose,
		RaidResultLoseButton,
		RaidResultListBoard,
		RaidResultScreenButton,
	}

	private const string SCREEN_NAME = "ScreenRaidResultLose";
	/// <summary>
	/// Offset added to the top part, the buttons and every helper board when the slide list is
	/// used, and also given to the slide manager as ListStartPosition.
	/// </summary>
	private const float SLIDE_START_POSITION = 250.0f;
	private const float LIST_START_POSITION = -110.0f;
	private const float LIST_END_POSITION = -350.0f;
	private const float LIST_OFFSET = 120.0f;
	/// <summary>
	/// Zero, so every (n+1)*HELP_TEXT_HEIGHT term drops out and board spacing comes only from
	/// LIST_OFFSET.
	/// </summary>
	private const float HELP_TEXT_HEIGHT = 0.0f;

	//ウインドウ情報.
	private Dictionary<string, MirabexBundleIconSprite> iconPartsDictionary;
	private Dictionary<string, GameObject> iconPartsObjectDictionary;

	/// <summary>
	/// Filled by CreateUIPrefabInstance and by SetScreenAttachedPrefabsPartsRoot; every Set* and
	/// State* method looks parts up here by prefab name and does nothing for a missing key.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Kept after creation because StateScoreAdd rebuilds the screen button from its entry here.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	public MirabexUISlideManager SlideManager;
	/// <summary>
	/// The step FuncExec runs each frame; null means no step runs.
	/// </summary>
	private System.Action funcState;
	/// <summary>
	/// Both timers grow by Time.deltaTime from 0 toward 1, so each count-up lasts about one second
	/// unless a tap sets the timer to 1.
	/// </summary>
	private float scoreAnimTimer;
	private float totalScoreAnimTimer;

	/// <summary>
	/// HelperList null gives a count of 0 for the list board. Dictionary.Add throws on a repeated
	/// key, so this must only run on an empty PartsRootInitInfo, as after construction or
	/// DestroyUIPrefabInstance.
	/// </summary>
	public void SetPrefabInitParams()
	{
		int helperNum = 0;
		if(DataRaidResult.HelperList != null)
		{
			helperNum = DataRaidResult.HelperList.Length;
		}
		PartsRootInitInfo.Add(PrefabName.RaidResultLose,			new Dictionary<string, float>{});
		PartsRootInitInfo.Add(PrefabName.RaidResultLoseButton,		new Dictionary<string, float>{});
		PartsRootInitInfo.Add(PrefabName.RaidResultListBoard,		new Dictionary<string, float>{{"num", helperNum}});
		PartsRootInitInfo.Add(PrefabName.RaidResultScreenButton,	new Dictionary<string, float>{{"depth", 51}});
	}
		
	/// <summary>
	/// Order matters: the icon dictionaries must exist before SetSlideObject calls CreateCardIcon,
	/// the parts must exist before the Set* lookups, and SetSlideObject must run before
	/// SetScrollBar, which hooks SlideManager only when it is non-null.
	/// </summary>
	public override bool FuncInitialize()
	{
		m_isAutoSlideIn =false;
		Toolbox.ScreenSlideManager.IsSlide = false;
		Toolbox.ScreenSlideManager.IsStartingInit = false;
		
		SetPartsIconInitialize();
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetLoseTop();
		SetLoseButton();
		SetHostMessage();
		SetNextButton();
		SetSlideObject();
		SetScrollBar();

		SetScoreAddTapSkip();
		SetStartState();

        PlayBGM("Bgm02");
		Toolbox.TapEffectManager.SubscribeToGesture();
		
		return true;
	}

	public override bool FuncExec()
	{
		if(funcState != null)
		{
			funcState();
		}
		
		return base.FuncExec();
	}

	/// <summary>
	/// Builds one prefab instance per PrefabName, passing its init parameters and letting the
	/// utility register the result in PartsRootDictionary.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		PrefabName[] initPrefab = PartsRootInitInfo.Keys.ToArray();
		foreach (PrefabName prefName in initPrefab)
		{
			string path = prefName.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(path, PartsRootInitInfo[prefName], PartsRootDictionary);
		}
	}
	
	/// <summary>
	/// Requires SetPartsIconInitialize to have run, since it clears the icon dictionaries.
	/// Replacing both part dictionaries and clearing funcState stops the state machine and leaves
	/// later lookups finding nothing, so a second call does no further harm.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		iconPartsObjectDictionary.Clear();
		iconPartsDictionary.Clear();
		
		if(SlideManager != null)
		{
			SlideManager.canSlide = false;
		}
		
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> kvp in PartsRootDictionary)
		{
			kvp.Value.DestroyUIObject();
		}
		
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		funcState = null;
	}
	
	public void SetPartsIconInitialize()
	{
		iconPartsDictionary = new Dictionary<string, MirabexBundleIconSprite>();
		iconPartsObjectDictionary = new Dictionary<string, GameObject>();
	}
				
	/// <summary>
	/// Registers the PartsRoot manager of each prefab listed on the scene object
	/// "ScreenRaidResultLose_screen" under its objLists key. A missing scene object, config,
	/// PartsRoot child or manager is skipped silently.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject targetParent = GameObject.Find("ScreenRaidResultLose_screen");
		if(targetParent != null)
		{
			GarbezaSceneConfig psc = targetParent.GetComponent<GarbezaSceneConfig>();
			if(psc != null)
			{
				foreach(KeyValuePair<string, GameObject> prefabs in psc.objLists)
				{
					Transform partsRoot = GarbezaUIUtility.FindChildRecursively(prefabs.Value.transform, "PartsRoot");
					if (partsRoot != null)
					{
						MirabexUIPartsRootManager ipr = partsRoot.GetComponent<MirabexUIPartsRootManager>();
						if (ipr != null)
						{
							ipr.StartUpInit(true);
							PartsRootDictionary.Add(prefabs.Key, ipr);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Makes a global menu button tap tear down this screen's UI parts.
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if(gmf != null)
		{
			gmf.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}
	
	public void SetLoseTop()
	{
		string path = PrefabName.RaidResultLose.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			PartsRootDictionary[path].SetActive(true);
		}
	}
	
	public void SetLoseButton()
	{
		string path = PrefabName.RaidResultLoseButton.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			PartsRootDictionary[path].SetActive(true);
		}
	}

	public void SetHostMessage()
	{
		string path = PrefabName.RaidResultLose.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			// Only the host sees the help message.
			if(DataRaidResult.IsHost == false)
			{
				GarbezaUIParts hostMes = PartsRootDictionary[path].GetUIParts("helpMessage");
				hostMes.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Both "nohelpButton" and "nextButton" lead to TappedNextButton. The host keeps help and
	/// no-help and loses next, and any other player keeps only next.
	/// </summary>
	public void SetNextButton()
	{
		string path = PrefabName.RaidResultLoseButton.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			GarbezaUICommonButton button = PartsRootDictionary[path].GetButtonComponent("helpButton");
			button.OnTapDelegate = TappedHelpButton;
			
			button = PartsRootDictionary[path].GetButtonComponent("nohelpButton");
			button.OnTapDelegate = TappedNextButton;
			
			button = PartsRootDictionary[path].GetButtonComponent("nextButton");
			button.OnTapDelegate = TappedNextButton;
			
			if(DataRaidResult.IsHost == true)
			{
				GarbezaUIParts nextButton = PartsRootDictionary[path].GetUIParts("nextButton");
				nextButton.gameObject.SetActive(false);
			}
			else
			{
				GarbezaUIParts helpButton = PartsRootDictionary[path].GetUIParts("helpButton");
				helpButton.gameObject.SetActive(false);
				helpButton = PartsRootDictionary[path].GetUIParts("nohelpButton");
				helpButton.gameObject.SetActive(false);
			}
		}
	}
	
	public void SetSlideObject()
	{
		GameObject front = Toolbox.UIManager.GetPanel("BackGUI");
		// Only the host with at least one helper gets a scrollable helper list. HelperList is
		// checked for null here, as in SetPrefabInitParams.
		if(DataRaidResult.IsHost == true && DataRaidResult.HelperList != null && DataRaidResult.HelperList.Length > 0)
		{
			SlideManager = gameObject.AddComponent<MirabexUISlideManager>();
			
			string path = PrefabName.RaidResultLose.ToString();
			if (PartsRootDictionary.ContainsKey(path) == true)
			{
				// The final scores written here are reset to 0 by SetStartState later in
				// FuncInitialize before the count-up shows them.
				PartsRootDictionary[path].gameObject.transform.localPosition = new Vector3(0, SLIDE_START_POSITION, 0);
				
				PartsRootDictionary[path].SetChildText("joinPoint", Toolbox.SystemText.Get("lbl_raidresult_0005").Replace("%getPoint%", DataRaidResult.RaidScore.ToString()));
				PartsRootDictionary[path].SetChildText("totalPoint", Toolbox.SystemText.Get("lbl_raidresult_0003").Replace("%totalPoint%", DataRaidResult.RaidScoreTotal.ToString()));
				
				SlideManager.SetSlideObject(PartsRootDictionary[path].gameObject);
			}
			
			path = PrefabName.RaidResultLoseButton.ToString();
			if (PartsRootDictionary.ContainsKey(path) == true)
			{
				PartsRootDictionary[path].gameObject.transform.localPosition = new Vector3(0, SLIDE_START_POSITION, 0);
				SlideManager.SetSlideObject(PartsRootDictionary[path].gameObject);
			}
			
			for(int i=1; i<=DataRaidResult.HelperList.Length; i++)
			{
				string boardPath = PrefabName.RaidResultListBoard.ToString() + "_" + i.ToString();
				if (PartsRootDictionary.ContainsKey(boardPath) == true)
				{
					Friend fri = DataRaidResult.HelperList[i-1];
					// Worked y values for a board at local y 0: i=1 gives -110+250 = 140, i=2
					// gives -110-120+250 = 20, i=3 gives -100, so the boards sit 120 apart going
					// down.
					Vector3 fix = new Vector3(	PartsRootDictionary[boardPath].transform.localPosition.x,
												LIST_START_POSITION + PartsRootDictionary[boardPath].transform.localPosition.y - ((i+1)*HELP_TEXT_HEIGHT + (i-1)*LIST_OFFSET),
												PartsRootDictionary[boardPath].transform.localPosition.z);
					fix.y += SLIDE_START_POSITION;
					
					PartsRootDictionary[boardPath].gameObject.transform.localPosition += fix;
					PartsRootDictionary[boardPath].SetActive(true);
					
					PartsRootDictionary[boardPath].SetChildText("playerNameText",	fri.FriendPlayerStatus.UserName);
					// Rank is formatted with "00", so rank 7 shows as "07".
					PartsRootDictionary[boardPath].SetChildText("playerLevelText",	string.Format(Toolbox.SystemText.Get("screen_raidresultlose01"), fri.FriendPlayerStatus.Rank.ToString("00")));
					PartsRootDictionary[boardPath].SetChildTextId("friendText",	IsFriend(fri)? "screen_raidresultlose02":"screen_raidresultlose03");
					PartsRootDictionary[boardPath].SetChildText("loginTimeText",	string.Format(Toolbox.SystemText.Get("screen_raidresultlose04"), fri.FriendPlayerStatus.GetLastLoginTimeStr()));
					// CreateCardIcon takes the 0-based helper index, while the board key uses i.
					CreateCardIcon(i-1);
					
					SlideManager.SetSlideObject(PartsRootDictionary[boardPath].gameObject);
				}
			}
			
			SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
			
			SlideManager.ListStartPosition = SLIDE_START_POSITION;
			// Half the base screen height below centre plus 200; the end position scales
			// LIST_END_POSITION by the vertical aspect rate.
			SlideManager.ListEnableStartPosition = -(GarbezaUIResolution.baseSize.y / 2)+200f;
			SlideManager.ListEndPosition = LIST_END_POSITION * GarbezaUIResolution.aspectRateY;
			// Sliding stays off until StateSlideStart, after both count-ups finish.
			SlideManager.canSlide = false;
		}
	}
	
	/// <summary>
	/// The icon name "help_icon" plus the 1-based index matches the board suffix. It is drawn at z
	/// -1.5 under the board's charaIcon, takes that part's scale, and is stored with Add, so
	/// creating the same index twice throws.
	/// </summary>
	public void CreateCardIcon(int iconNum)
	{
		string boardPath = PrefabName.RaidResultListBoard.ToString() + "_" + (iconNum+1).ToString();
		if (PartsRootDictionary.ContainsKey(boardPath) == true)
		{
			Friend fri = DataRaidResult.HelperList[iconNum];
			
			GameObject charaObj = PartsRootDictionary[boardPath].GetUIParts("charaIcon").gameObject;
			
			Vector3 iconSizeZ = new Vector3(0,0, -1.5f);
			MirabexBundleIconSprite iconParts = MirabexBundleIconSprite.CreateBundleIconParts("help_icon" + (iconNum+1).ToString(), iconSizeZ, PartsRootDictionary[boardPath].GetUIParts("charaIcon").transform.localScale, charaObj);
			iconParts.SetIconFromCharacter(fri.FriendPlayerStatus.Character, MirabexBundleIconSprite.IconLabelTextType.Lv);
			
			iconPartsDictionary.Add("help_icon" + (iconNum+1).ToString(), iconParts);
		}
	}

	public void SetScrollBar()
	{
		// Worked example with 3 helpers and aspect rate 1: maxTop = -110+110-(0+2*120) = -240,
		// plus 250 gives 10, minus (-350+200) gives 160. The rate is then pos/(-110-160) =
		// pos/-270, so pos -135 gives 0.5, clamped to 0..1.
		if(DataRaidResult.IsHost == true)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI");
			if(panel != null)
			{
				int helpNum = DataRaidResult.HelperList != null ? DataRaidResult.HelperList.Length : 0;
				float helpHeight = 110f;
				float maxTop = LIST_START_POSITION + helpHeight - ((helpNum+1)*HELP_TEXT_HEIGHT + (helpNum-1)*LIST_OFFSET);
				maxTop += SLIDE_START_POSITION;
				maxTop -= LIST_END_POSITION * GarbezaUIResolution.aspectRateY + 200f;
				
				var scrollBar = MirabexCommonScrollbar.Create(panel, -1, true);
				Toolbox.UIManager.AddObject("FrontGUI", scrollBar.gameObject, true, true);
				scrollBar.transform.localPosition = new Vector3(309f, 280f, 0f);
				
				// The height is LIST_START_POSITION minus the scaled end position, so at aspect
				// rate 1 it is -110+350 = 240.
				scrollBar.SetBarSize(640, (int)(LIST_START_POSITION-LIST_END_POSITION * GarbezaUIResolution.aspectRateY));
				
				if(SlideManager != null)
				{
					// Set only when SlideManager exists, that is for a host with helpers;
					// otherwise the bar is created but never moves.
					SlideManager.scrollRate = (pos)=>{
						float rate = pos / (LIST_START_POSITION - maxTop);
						rate = Mathf.Clamp(rate, 0.0f, 1.0f);
						scrollBar.SetRate(rate);
					};
				}
			}
		}
	}
	
	/// <summary>
	/// Shows both scores as 0 and starts the state machine at the first count-up.
	/// </summary>
	public void SetStartState()
	{
		scoreAnimTimer = 0;
		totalScoreAnimTimer = 0;
		string path = PrefabName.RaidResultLose.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			PartsRootDictionary[path].SetChildText("joinPoint", Toolbox.SystemText.Get("lbl_raidresult_0005").Replace("%getPoint%", "0"));
			PartsRootDictionary[path].SetChildText("totalPoint", Toolbox.SystemText.Get("lbl_raidresult_0003").Replace("%totalPoint%", "0"));
		}

		funcState = StateScoreAdd;
	}
	
	/// <summary>
	/// The first tap anywhere on the screen jumps the earned-point count-up to its end.
	/// </summary>
	public void SetScoreAddTapSkip()
	{
		string path = PrefabName.RaidResultScreenButton.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			PartsRootDictionary[path].SetActive(true);
			GarbezaUICommonButton button = PartsRootDictionary[path].GetButtonComponent("screenbutton");
			button.ButtonTapFunc = (obj)=>{
				TappedScoreAddScreenButton(obj);
			};
		}
	}
	
	public void TappedScoreAddScreenButton(GameObject obj)
	{
		// With the timer at 1, the direct call finishes the count-up at once and switches
		// funcState to the total count-up.
		scoreAnimTimer = 1;
		StateScoreAdd();
	}
	
	public void TappedTotalScoreAddScreenButton(GameObject obj)
	{
		totalScoreAnimTimer = 1;
		StateTotalScoreAdd();
	}
	
	private void StateScoreAdd()
	{
		scoreAnimTimer += Time.deltaTime;
		
		string path = PrefabName.RaidResultLose.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			// The timer can pass 1 in the last frame, so the exact score is written again below
			// once the count-up ends.
			int score = (int)Mathd.Lerp(0, DataRaidResult.RaidScore, scoreAnimTimer);
			PartsRootDictionary[path].SetChildText("joinPoint", Toolbox.SystemText.Get("lbl_raidresult_0005").Replace("%getPoint%", score.ToString()));
		}
		if(scoreAnimTimer >= 1.0f)
		{
			PartsRootDictionary[path].SetChildText("joinPoint", Toolbox.SystemText.Get("lbl_raidresult_0005").Replace("%getPoint%", DataRaidResult.RaidScore.ToString()));
			path = PrefabName.RaidResultScreenButton.ToString();
			if (PartsRootDictionary.ContainsKey(path) == true)
			{
				// The button is rebuilt from PartsRootInitInfo and given a new tap handler, so the
				// next tap skips the total count-up instead.
				PartsRootDictionary[path].DestroyUIObject();
				MirabexUIUtility.CreateUIPrefabInstance(path, PartsRootInitInfo[PrefabName.RaidResultScreenButton], PartsRootDictionary);
				PartsRootDictionary[path].SetActive(true);
				
				GarbezaUICommonButton button = PartsRootDictionary[path].GetButtonComponent("screenbutton");
				button.ButtonTapFunc = (obj)=>{
					TappedTotalScoreAddScreenButton(obj);
				};
			}
			funcState = StateTotalScoreAdd;
		}
	}
	
	private void StateTotalScoreAdd()
	{
		totalScoreAnimTimer += Time.deltaTime;
		
		string path = PrefabName.RaidResultLose.ToString();
		if (PartsRootDictionary.ContainsKey(path) == true)
		{
			int totalScore = (int)Mathd.Lerp(0, DataRaidResult.RaidScoreTotal, totalScoreAnimTimer);
			PartsRootDictionary[path].SetChildText("totalPoint", Toolbox.SystemText.Get("lbl_raidresult_0003").Replace("%totalPoint%", totalScore.ToString()));
		}
		if(totalScoreAnimTimer >= 1.0f)
		{
			PartsRootDictionary[path].SetChildText("totalPoint", Toolbox.SystemText.Get("lbl_raidresult_0003").Replace("%totalPoint%", DataRaidResult.RaidScoreTotal.ToString()));
			path = PrefabName.RaidResultScreenButton.ToString();
			if (PartsRootDictionary.ContainsKey(path) == true)
			{
				// Hiding the button ends tap skipping before the list may slide.
				PartsRootDictionary[path].SetActive(false);
			}
			funcState = StateSlideStart;
		}
	}
	
	/// <summary>
	/// Runs for a single frame: it enables sliding when a list exists, then stops the state
	/// machine.
	/// </summary>
	private void StateSlideStart()
	{
		if(SlideManager != null)
		{
			SlideManager.canSlide = true;
		}
		
		funcState = null;
	}
	
	public void TappedNextButton(GameObject obj)
	{
		DestroyUIPrefabInstance();
		FinishScreenChange();
	}
	
	/// <summary>
	/// Tears down the UI, then sends a help request carrying the open event's id and the user ID of
	/// each helper. The request runs as a coroutine on the network manager while the screen
	/// changes.
	/// </summary>
	public void TappedHelpButton(GameObject obj)
	{
		DestroyUIPrefabInstance();
		
		if(DataRaidResult.HelperList != null)
		{
			RaidEventParamUnit raidUnit = Mirabex.Data.DataRaidEventInfo.GetOpenEvent();
			string eventId = raidUnit.EventId.ToString();
			string[] friendIdArray = new string[DataRaidResult.HelperList.Length];
			int count = 0;
			
			foreach(Friend fri in DataRaidResult.HelperList)
			{
				friendIdArray[count] = fri.FriendPlayerStatus.UserID;
				count++;
			}
			
			Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidSendHelp);
			Toolbox.NetworkManager.SetParam_RaidSendHelp(eventId, friendIdArray);
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
		}
		
		FinishScreenChange();
	}
    
    /// <summary>
    /// A changed rank goes to ScreenLevelUp. Otherwise, no selected helper, or one that is not a
    /// friend, goes to ScreenMultiResultFriend. A friend helper causes a 0.2 second black fade, a
    /// ToHome request and then a change to the "Main" scene, whatever result code comes back.
    /// </summary>
    public void FinishScreenChange()
    {
		if(Mirabex.Data.UserStatus.Rank == Mirabex.Data.UserStatus.BeforeRank)
		{
			bool isFriend = false;
			if(UserStatus.SelectHelper != null)
			{
				isFriend = UserStatus.SelectHelper.IsFriend;
			}
			if(isFriend == false)
			{
				Toolbox.UIManager.SetNextScreen("ScreenMultiResultFriend");
			}
			else
			{
				DestroyUIPrefabInstance();
				UI.FadeOut(	0.2f,
							new Color(0,0,0),
							"FadeGUI",
							()=>{
								Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome);
								Toolbox.NetworkManager.SetParam_ToHome();
								Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code)=>{
									Toolbox.SceneManager.ChangeScene("Main");
								}));
							},
							false,
							UITweener.Method.Linear);
			}
		}
		else
		{
	        Toolbox.UIManager.SetNextScreen("ScreenLevelUp");
		}
    }
	
	/// <summary>
	/// Linear search of the user's friend list by user ID; returns false when the list or its
	/// FriendList is null.
	/// </summary>
	private bool IsFriend(Friend check)
	{
		bool isFriend = false;
		
		if(Mirabex.Data.UserFriendList != null && Mirabex.Data.UserFriendList.FriendList != null)
		{
			foreach(Friend fri in Mirabex.Data.UserFriendList.FriendList)
			{
				if(fri.FriendPlayerStatus.UserID.Equals(check.FriendPlayerStatus.UserID))
				{
					isFriend = true;
					break;
				}
			}
		}
		return (isFriend);
	}
}
