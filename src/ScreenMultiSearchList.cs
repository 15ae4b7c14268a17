/*
 * Drives the multiplayer client lobby screen over Bluetooth: it lists the host games found by a
 * server search, connects to the one the player taps, and then shows the lobby's joined players
 * until the battle starts. FuncInitialize builds the row prefabs, wires the title bar and starts a
 * client connection. From then on FuncExec polls each frame: SetConnectServerData fills the search
 * rows once the search ends, and ShowRecruitList redraws the member rows whenever the lobby
 * reports an update. The Bluetooth state manager callbacks, the tap handlers and the
 * WaitForDisconnect timeout coroutine all move the screen between these states. They share the
 * flags below, PartsRootDictionary and the static IconDictionary, and each teardown path resets
 * all of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

public class ScreenMultiSearchList : ScreenControllerBase
{
	/// <summary>
	/// Used to find the scene root object "ScreenMultiSearchList_screen", to strip this screen from
	/// the back stack, and as the target when the back button reloads the screen.
	/// </summary>
	private const string SCREEN_NAME = "ScreenMultiSearchList";
	public const float EXP_GAUGE_FRAME = 99f;
	public const float STAMINA_GAUGE_FRAME = 99f;
	public const float BOTTOM_TEXT_SLIDE_SPEED = 1f;

	/// <summary>
	/// Search rows are looked up as "QuestMultiSearchList_1" through "_10". Several loops index
	/// these names without ContainsKey, so a missing row would throw KeyNotFoundException.
	/// </summary>
	public const int SEARCH_NUM = 10;
	/// <summary>
	/// Member rows are looked up as "QuestMultiRecruitList_1" through "_4". ResetConnectServerData
	/// indexes them without ContainsKey.
	/// </summary>
	public const int RECRUIT_NUM = 4;

	/// <summary>
	/// Prefix for icon object names and IconDictionary keys. For example, row 3 gets
	/// "CharacterIcon3".
	/// </summary>
	public const string ICON_NAME = "CharacterIcon";

	/// <summary>
	/// WaitForDisconnect loops this many times with one second each, so an unanswered connection is
	/// abandoned after about 15 seconds.
	/// </summary>
	private const float LOADING_WAIT = 15.0f;

	/// <summary>
	/// Gates FuncExec. It is set at the end of FuncInitialize and cleared only by the back button.
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// True once the search list has been drawn. While it is false, FuncExec keeps calling
	/// SetConnectServerData.
	/// </summary>
	private bool isCreateList = false;
	/// <summary>
	/// True after the lobby has started. The back button and the timeout coroutine branch on it.
	/// </summary>
	private bool isRecruitState = false;
	/// <summary>
	/// While the character detail panel is open, FuncExec stops redrawing both lists.
	/// </summary>
	private bool isCharaInfoOpen = false;

	/// <summary>
	/// True only while WaitForDisconnect is counting down. The teardown methods clear it, so the
	/// timeout then skips its reconnect block.
	/// </summary>
	private bool isSearchWaiting = false;
	/// <summary>
	/// Set by ShowRecruitList to end a pending timeout early. It is cleared again before each new
	/// wait starts.
	/// </summary>
	private bool forceSearchFinish = false;
	private Coroutine waitCoroutine = null;

	public enum AttachedPrefabName
	{
		HomeBg,			//背景
		HomeTitle,		//タイトルGUI
	}
	
	public enum PrefabName
	{
		QuestMultiSearchList,
		QuestMultiRecruitList,
		MultiReloadButton,
	}
	
	public MirabexUISlideManager SlideManager;
	
	/// <summary>
	/// Keys are prefab names, or the name plus "_" and a row number for repeated rows. Entries come
	/// from CreateUIPrefabInstance and from the scene config objects.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager>		PartsRootDictionary		= new Dictionary<string, MirabexUIPartsRootManager>();		//パーツルート辞書
	/// <summary>
	/// Holds the per-prefab creation parameters. "num" is how many copies to create.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>>	PartsRootInitInfo		= new Dictionary<PrefabName, Dictionary<string, float>>();	//パーツルート初期化情報
	
	/// <summary>
	/// Forces the first ShowRecruitList call to draw even when Lobby.IsUpdate is false.
	/// </summary>
	private bool	isFirstRecruit			= true;

	/// <summary>
	/// Row n is placed at LIST_START_POSITION - LIST_OFFSET * (n - 1). For example, row 1 sits at
	/// 220 and row 3 at -30.
	/// </summary>
	private readonly float LIST_START_POSITION	= 220;
	private readonly float LIST_END_POSITION	= -220 - GarbezaUIResolution.differenceScreenHeight;
	private readonly float LIST_OFFSET			= 125;

	public List<float> speedList = new List<float>();

	/// <summary>
	/// Static, so it is shared by every instance. It holds icons for whichever list is showing,
	/// keyed by row, and is emptied before either list is rebuilt.
	/// </summary>
	private static Dictionary<string, MirabexBundleIconSprite> IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();		//キャラアイコン
	
	
	/// <summary>
	/// パーツルート初期化情報を設定する
	/// </summary>
	public void SetPrefabInitParams()
	{
		//検索プレハブ
		PartsRootInitInfo.Add(PrefabName.QuestMultiSearchList,new Dictionary<string, float>()
		                      { {"num",SEARCH_NUM}}
		                      );
		//マルチ募集リストプレハブ
		PartsRootInitInfo.Add(PrefabName.QuestMultiRecruitList,new Dictionary<string, float>()
		                      { {"num",RECRUIT_NUM}}
		                      );
		//マルチ募集一覧更新ボタン
		PartsRootInitInfo.Add(PrefabName.MultiReloadButton,new Dictionary<string, float>());
	}


	/// <summary>
	/// Assigned only at the end of FuncInitialize, so it stays null until the first initialization
	/// finishes.
	/// </summary>
	private static ScreenMultiSearchList instance = null;
	public static ScreenMultiSearchList Instance {
		get {
			return instance;
		}
	}

		
	/// <summary>
	/// UI初期化
	/// </summary>
	public override bool FuncInitialize() {
		base.m_isAutoFadeIn = false;
		Toolbox.ScreenSlideManager.IsSlide = false;
		//UI部品生成・部品生成初期化
		CreateUIPrefabInstance();
		//属性に紐付くプレハブ部品の初期化設定
		SetScreenAttachedPrefabsPartsRoot();
		
		//タイトルバーの初期化
		SetGlobalMenuDelegate();
		// These title and reload setups look up HomeTitle and MultiReloadButton in
		// PartsRootDictionary. They must therefore run after both registration steps above, or
		// they silently do nothing.
		SetGlobalSlideMessage();
		SetTopMenuBackButton();
		SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title01"));
		// The switch button is wired here and then hidden by the next call, so it is not tappable
		// on this screen.
		SetTopMenuSwitchButton();
		SetTopMenuSwitchButtonVisible();
		SetReloadButton();

		// This loading indicator stays up until SetConnectServerData sees that the server search
		// has ended.
		Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0020"), Toolbox.SystemText.Get("sys_msg_0021"), string.Empty, false);
		Toolbox.BlueToothStateManager.StartConnect(BlueToothConnector.ConnectTypes.Client);

		// Set only after every part exists, because FuncExec starts using PartsRootDictionary as
		// soon as this is true.
		this.isInit = true;

		instance = this;
		return (true);
	}


	public bool IsInit()
	{
		return isInit;
	}


	/// <summary>
	/// UI部品生成
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		// This method uses Dictionary.Add, which throws on a second call. It works again only
		// after a teardown has replaced PartsRootInitInfo with an empty dictionary.
		SetPrefabInitParams();
		
		//UI部品をインスタンス化する
		PrefabName[] arr = PartsRootInitInfo.Keys.ToArray();
		foreach(PrefabName name in arr)
		{
			string strName = name.ToString();
			// Each prefab is created with its "num" parameter and registered in
			// PartsRootDictionary.
			MirabexUIUtility.CreateUIPrefabInstance(strName, PartsRootInitInfo[name], PartsRootDictionary, false);
		}
	}

	public void DestroyUIPrefabInstance()
	{
		// The Bluetooth link and the multiplay data are torn down only if the game has not
		// started, so a teardown at battle start keeps the connection.
		if (!Mirabex.Data.Multiplay.Lobby.IsGameStart)
		{
			Toolbox.BlueToothConnector.BlueToothDisconnect();
			Toolbox.BlueToothStateManager.Clear();
			Mirabex.Data.Multiplay.AllClear();
		}
		
		//UI部品を解除する
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> partsRootPairs in PartsRootDictionary)
		{
			// Runs before the dictionaries are replaced below, so every created UI object is
			// destroyed first.
			partsRootPairs.Value.DestroyUIObject();
		}

		foreach(KeyValuePair<string, MirabexBundleIconSprite> icon in IconDictionary)
		{
			Destroy(icon.Value.gameObject);
		}
		// The dictionaries are replaced rather than edited, because they cannot change while being
		// enumerated. The fresh, empty ones let a later initialization Add the same keys again.
		IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

		PartsRootDictionary		= new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo		= new Dictionary<PrefabName, Dictionary<string, float>>(); 

		// Every state flag returns to its starting value except isInit, which only the back button
		// clears.
		isCreateList = false;
		isRecruitState = false;
		isFirstRecruit = true;
		isCharaInfoOpen = false;

		isSearchWaiting = false;
		forceSearchFinish = false;

		Toolbox.NowLoadingManager.StopNowLoading();
	}


	/// <summary>
	/// UI部品解除（切断はしない）
	/// </summary>
	public void DestroyUIPrefabInstanceWithoutDisconnect()
	{
		//UI部品を解除する
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> partsRootPairs in PartsRootDictionary)
		{
			// The same teardown as DestroyUIPrefabInstance, except the Bluetooth connection and
			// the multiplay data are left untouched.
			partsRootPairs.Value.DestroyUIObject();
		}

		foreach(KeyValuePair<string, MirabexBundleIconSprite> icon in IconDictionary)
		{
			Destroy(icon.Value.gameObject);
		}

		PartsRootDictionary		= new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo		= new Dictionary<PrefabName, Dictionary<string, float>>(); 
		IconDictionary			= new Dictionary<string, MirabexBundleIconSprite>();

		isCreateList = false;
		isRecruitState = false;
		isFirstRecruit = true;
		isCharaInfoOpen = false;

		isSearchWaiting = false;
		forceSearchFinish = false;

		Toolbox.NowLoadingManager.StopNowLoading();
	}
	
	/// <summary>
	/// 生成したUIに関する情報の初期化
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// If the root or its config is missing, nothing is registered. Every later HomeTitle
		// lookup is guarded, so the title bar then stays unconfigured without an error.
		GameObject screenRoot = GameObject.Find(SCREEN_NAME + "_screen");
		if (screenRoot != null)
		{
			GarbezaSceneConfig config = screenRoot.GetComponent<GarbezaSceneConfig>();
			if (config != null)
			{
				foreach( var parent in config.objLists )
				{
					//生成したUIオブジェクトからプレハブ部品ルートを取得する
					Transform partsRootTransform = GarbezaUIUtility.FindChildRecursively( parent.Value.transform, "PartsRoot");
					if ( partsRootTransform != null )
					{
						//プレハブ部品ルートからUI管理スクリプトを取得する
						MirabexUIPartsRootManager partsRoot = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
						// Parts are started up before registration. The Add throws if a config key
						// matches a name already created by CreateUIPrefabInstance.
						if ( partsRoot != null )
						{
							//UIパーツの初期化
							partsRoot.StartUpInit(true) ;
							
							//プレハブ部品ルートを辞書に登録する
							PartsRootDictionary.Add( parent.Key , partsRoot);
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// グローバルメニューに戻るボタンが押された時のデリゲートを設定する
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
		if (globalMenu != null)
		{
			// The global menu button runs the full teardown, which includes disconnecting when the
			// game has not started.
			globalMenu.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
		}
	}
	

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
		if( globalMenu != null)
		{
			globalMenu.SetSlideMenuTextId("quest_scroll_07");
		}
	}


	public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
	{
		string strName = name.ToString();
		// A number of 0 or less uses the bare name. For example, (QuestMultiSearchList, 3) becomes
		// "QuestMultiSearchList_3". Unknown names are ignored.
		if ( 0<PrefabNumber)
		{
			strName = strName + "_" + PrefabNumber;
		}
		
		if( PartsRootDictionary.ContainsKey(strName) == true)
		{
			PartsRootDictionary[strName].SetActive(true);
			PartsRootDictionary[strName].PlaySpritesAnimation(false);
		}
	}

	public void HidePrefab(PrefabName name, int PrefabNumber = 0)
	{
		string strName = name.ToString();
		if ( 0<PrefabNumber)
		{
			strName = strName + "_" + PrefabNumber;
		}
		if( PartsRootDictionary.ContainsKey(strName) == true)
		{
			PartsRootDictionary[strName].SetActive(false);
		}
	}

	

	/// <summary>
	/// マルチ切り替え
	/// </summary>
	public void SetTopMenuSwitchButton()
	{
		string prefabName = AttachedPrefabName.HomeTitle.ToString();

		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButton",true);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButtonBg",true);
			
			GarbezaUICommonButton commonButton = PartsRootDictionary[prefabName].GetButtonComponent("SystemButton");
			if  (commonButton != null)
			{
				commonButton.OnTapDelegate = this.TappedTopMenuSwitchButton;
			}
		}
	}
	

	/// <summary>
	/// ボタンが押されたら
	/// </summary>
	public void TappedTopMenuSwitchButton(GameObject obj)
	{	
		// The teardown runs before the screen change, so this screen's parts and connection are
		// gone first.
		DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen( "ScreenEventQuestChapterList", null, null, true, false);
	}
	

	/// <summary>
	/// マルチ切り替えを押せないようにする
	/// </summary>
	public void SetTopMenuSwitchButtonVisible()
	{
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}
	

	/// <summary>
	/// タイトルテキストの設定
	/// </summary>
	public void SetTopMenuButtonText(string title)
	{
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			PartsRootDictionary[prefabName].SetChildText("TitleText",title);
		}
	}


	/// <summary>
	/// ホームに戻る
	/// </summary>
	public void SetTopMenuBackButton()
	{
		string prefabName = AttachedPrefabName.HomeTitle.ToString();

		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			GarbezaUICommonButton commonButton = PartsRootDictionary[prefabName].GetButtonComponent("BackButton");
			if  (commonButton != null)
			{
				commonButton.OnTapDelegate = this.TappedTopMenuBackButton;
			}
		}
	}

	/// <summary>
	/// ボタンが押されたら
	/// </summary>
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// Stops FuncExec polling before the screen is left.
		this.isInit = false;

		if (!isRecruitState)
		{
			// Pops every consecutive back-stack entry naming this screen, so going back does not
			// land here again.
			while (Toolbox.UIManager.BackScreenName == SCREEN_NAME)
			{
				Toolbox.UIManager.DeleteBackScreenListLastOne();
			}
			
			DestroyUIPrefabInstance();
			Toolbox.UIManager.SetBackScreen(true);
		}
		else
		{
			// During the lobby, back reloads this screen instead of leaving it. The teardown runs
			// as the transition delegate, and with the game not started it disconnects.
			Toolbox.UIManager.SetNextScreen( SCREEN_NAME, delegate {DestroyUIPrefabInstance();}, null, false, false);
		}
	}


	/// <summary>
	/// スライド
	/// </summary>
	public void SetSlideObject()
	{
		// Search rows are registered from 10 down to 1. Only rows present in PartsRootDictionary
		// are added.
		this.SlideManager = this.gameObject.AddComponent<MirabexUISlideManager>();

		for (int i = SEARCH_NUM; 1 <= i; --i)
		{
			string prefabName = PrefabName.QuestMultiSearchList + "_" + i;

			if ( PartsRootDictionary.ContainsKey(prefabName) )
			{
				this.SlideManager.SetSlideObject( PartsRootDictionary[prefabName].gameObject );
			}
		}

		this.SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		this.SlideManager.ListStartPosition = LIST_START_POSITION;
		this.SlideManager.ListEndPosition = LIST_END_POSITION;
		// Sliding is enabled only when CheckCanSlide finds that the rows overflow the visible
		// range.
		this.SlideManager.canSlide = CheckCanSlide();
	}


	public bool CheckCanSlide()
	{
		// With no servers, or a null list, sliding is refused before row 1 is read.
		List<MirabexBluetoothTitleData> list = Mirabex.Data.Multiplay.Lobby.ServerList;
		int num = 0;
		if (list != null)
		{
			num = list.Count;
		}
		if (num < 1)
		{
			return false;
		}

		// Row 1's ListBoard size stands in for every row. The lookup has no ContainsKey guard.
		var prefabName = PrefabName.QuestMultiSearchList + "_1";
		Vector3 tmpSize = (Vector3) PartsRootDictionary[prefabName].GetUIParts("ListBoard").GetPartsSize();

		// tmpDistance plus tmpSize.y equals LIST_OFFSET, so tmpAllDistance reduces to LIST_OFFSET
		// * (num - 1). For example, 5 servers give 500.
		float tmpDistance = this.LIST_OFFSET - tmpSize.y;
		float tmpAllDistance = tmpDistance * (num-1) + tmpSize.y * (num-1);

		// For example, with a height difference of 0 and a board height of 100, the rate is (220 +
		// 220 + 50) / 500 = 0.98, so sliding is allowed. With one server the denominator is 0 and
		// the float division gives Infinity, so it returns false.
		float tmpRate = (this.LIST_START_POSITION - this.LIST_END_POSITION + tmpSize.y/2) / tmpAllDistance;
		if (1f <= tmpRate )
		{
			return false;
		}

		return true;
	}
	
	
	/// <summary>
	/// UI毎フレーム動作部
	/// </summary>
	public override bool FuncExec() {
		if (isInit)
		{
			// SetConnectServerData acts only once the search has ended, so calling it every frame
			// polls for that moment.
			if (!isCreateList && !isCharaInfoOpen)
			{
				SetConnectServerData();
			}

			// Called every frame in the lobby state, but ShowRecruitList redraws only when
			// Lobby.IsUpdate or isFirstRecruit is true.
			if (isRecruitState && !isCharaInfoOpen)
			{
				ShowRecruitList();
			}
		}
		return true;
	}
	

	public void SetPlayerNumber(int prefabNumber, int playerNumber)
	{
		string prefabName = PrefabName.QuestMultiSearchList + "_" + prefabNumber;
		
		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			// The sprite name is built from the number. For example, player 2 uses "player_2".
			PartsRootDictionary[prefabName].GetUIParts("playerNoIcon").Sprite.spriteName = "player_"+playerNumber;
		}
	}

	public void SetRecruitPlayerNumber(int prefabNumber, int playerNumber)
	{
		string prefabName = PrefabName.QuestMultiRecruitList + "_" + prefabNumber;
		
		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			PartsRootDictionary[prefabName].GetUIParts("playerNoIcon").Sprite.spriteName = "player_"+playerNumber;
		}
	}
	

	public void SetConnectServerData()
	{
		// Until the search ends, each call does nothing.
		if (Toolbox.BlueToothStateManager.IsServerSearchEnd())
		{
			SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title01"));

			Toolbox.NowLoadingManager.StopNowLoading();

			List<MirabexBluetoothTitleData> list = Mirabex.Data.Multiplay.Lobby.ServerList;
		
			int listNumber = 0;

			foreach (MirabexBluetoothTitleData server in list)
			{
				// Row numbers are 1-based. Servers past SEARCH_NUM have no row and are skipped,
				// but they still advance listNumber.
				listNumber++;

				var prefabName = PrefabName.QuestMultiSearchList + "_" + listNumber;
				if ( PartsRootDictionary.ContainsKey(prefabName) )
				{
					PartsRootDictionary[prefabName].transform.localPosition = new Vector2(0, this.LIST_START_POSITION - this.LIST_OFFSET * (listNumber - 1));

					//プレイヤー名
					PartsRootDictionary[prefabName].SetChildText("playernameText",server.PlayerName);

					//中段テキスト
					string chapterName = string.Empty;
					string stageName = string.Empty;
					// An EventFlag above 0.5 selects the event quest and chapter tables; any other
					// value uses the normal quest tables.
					if (0.5 < server.EventFlag)
					{
						QuestId id = (QuestId) server.QuestNum;
						QuestParamUnit paramUnit = Static.EventQuestParam.getQuestParam(id);
						ChapterId cid = paramUnit.ChapterId;
						chapterName = Static.EventQuestChapterParam.getChapterParam( (int) cid ).ChapterName;
						stageName = Static.EventQuestParam.getQuestParam( (QuestId) server.QuestNum ).StageName;
					}
					else
					{
						QuestId id = (QuestId) server.QuestNum;
						QuestParamUnit paramUnit = Static.QuestParam.getQuestParam(id);
						ChapterId cid = paramUnit.ChapterId;
						chapterName = Static.QuestChapterParam.getChapterParam( (int) cid ).ChapterName;
						stageName = Static.QuestParam.getQuestParam( (QuestId) server.QuestNum ).StageName;
					}
					PartsRootDictionary[prefabName].SetChildText("questChapterNameText",chapterName);
					PartsRootDictionary[prefabName].SetChildText("questStageNameText",stageName);

					PartsRootDictionary[prefabName].SetActive(true);

					//キャラアイコン
					if (!IconDictionary.ContainsKey(ICON_NAME + listNumber))
					{
						GameObject iconObject = GarbezaUIUtility.AddChild(( PartsRootDictionary[prefabName].transform.parent ).gameObject ,null);
						iconObject.name = ICON_NAME + listNumber;

						GarbezaUIParts iconParts = PartsRootDictionary[prefabName].GetUIParts("charaIcon");
						GarbezaUIParts bgListBoardParts = PartsRootDictionary[prefabName].GetUIParts("ListBoard");
						// The icon is parented to the row's parent rather than the row, so its y
						// adds the row's own y and the board's y to the icon slot's y.
						Vector3 iconPosition = new Vector3(iconParts.transform.localPosition.x, iconParts.transform.localPosition.y + PartsRootDictionary[prefabName].transform.localPosition.y + bgListBoardParts.transform.localPosition.y , PartsRootDictionary[prefabName].transform.localPosition.z);
						
						MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPosition, iconParts.transform.localScale, iconObject);
						// The server's IconNum is cast to CharaId to look up the character's
						// resource, rarity frame and attribute.
						int resourceId = ( Mirabex.Data.Static.CharacterParamList.List[(CharaId)(server.IconNum)].ResourceIdInt() );
						icon.SetIcon(resourceId ,null, 10, false);
						icon.SetFrame( (int) ( Mirabex.Data.Static.CharacterParamList.List[(CharaId)(server.IconNum)].RarityId ) );
						icon.SetAttr( (int) ( Mirabex.Data.Static.CharacterParamList.List[(CharaId)(server.IconNum)].AttributeId ) );
						
						IconDictionary.Add(iconObject.name , icon);
					}

					//押した時の動作
					GarbezaUICommonButton commonButton = PartsRootDictionary[prefabName].GetButtonComponent("ListBoard");
					if  (commonButton != null)
					{
						commonButton.OnTapDelegate = this.TappedSearchList;
					}
				}
			}

			// Rows after the last server are hidden by indexer, so all SEARCH_NUM rows must exist.
			if (listNumber < SEARCH_NUM)
			{
				for (int i = listNumber + 1; i <= SEARCH_NUM; ++i)
				{
					string prefabName = PrefabName.QuestMultiSearchList + "_" + i;
					PartsRootDictionary[prefabName].SetActive(false);
				}
			}

			// The reload button takes the slot just below the last entry. For example, 3 servers
			// put it in slot 4, at y = 220 - 375 = -155.
			listNumber ++;
			string prefabName2 = PrefabName.MultiReloadButton.ToString();
			if ( PartsRootDictionary.ContainsKey(prefabName2) )
			{
				PartsRootDictionary[prefabName2].transform.localPosition = new Vector2(0, this.LIST_START_POSITION - this.LIST_OFFSET * (listNumber - 1));
				PartsRootDictionary[prefabName2].SetActive(true);
			}

			// Marks the list as built so FuncExec stops rebuilding it. The lobby start, battle
			// start and disconnect callbacks are wired only from this point on.
			isCreateList = true;
			Toolbox.BlueToothStateManager.ClientLobbyStartCallback = this.ShowRecruitList;
			Toolbox.BlueToothStateManager.BattleStartCallback = this.DestroyUIPrefabInstance;
			Toolbox.BlueToothStateManager.ClientDisconnectCallback = this.ResetConnectServerData;
		}
	}


	public void TappedSearchList(GameObject obj)
	{
		// The tapped object is the ListBoard, so its parent carries the row's parts root.
		MirabexUIPartsRootManager partsRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if ( partsRoot != null )
		{
			for (int i = 1; i <= SEARCH_NUM; ++i)
			{
				string prefabName = PrefabName.QuestMultiSearchList + "_" + i;
				PartsRootDictionary[prefabName].SetActive(false);
			}

			var prefabName2 = PrefabName.MultiReloadButton.ToString();
			if ( PartsRootDictionary.ContainsKey(prefabName2) )
			{
				PartsRootDictionary[prefabName2].SetActive(false);
			}
			
			// The row number is taken from the parts root name, and num - 1 turns it into a
			// 0-based server index.
			int num = MirabexUIUtility.ExtractNameToInt(partsRoot.GetName());
			Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0027"), Toolbox.SystemText.Get("sys_msg_0028"), string.Empty, true);
			Toolbox.BlueToothConnector.BlueToothConnectServer(num - 1);
			
			// Clears a leftover early-finish request so it cannot end the new wait at once.
			forceSearchFinish = false;
			// Stops any earlier timer so that only one timeout is running.
			if (waitCoroutine != null)
			{
				StopCoroutine(waitCoroutine);
			}
			waitCoroutine = StartCoroutine(WaitForDisconnect());
		}
	}


	public void SetReloadButton()
	{
		string prefabName = PrefabName.MultiReloadButton.ToString();
		
		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			GarbezaUICommonButton commonButton = PartsRootDictionary[prefabName].GetButtonComponent("ReloadButton");
			if  (commonButton != null)
			{
				commonButton.OnTapDelegate = this.TappedReloadButton;
			}
		}
	}


	public void TappedReloadButton(GameObject gameObject)
	{
		// The reload clears icons, rows, the reload button and the multiplay data. It then cancels
		// and restarts the client connection and the server search.
		foreach(KeyValuePair<string, MirabexBundleIconSprite> icon in IconDictionary)
		{
			Destroy(icon.Value.gameObject);
		}
		IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

		for (int i = 1; i <= SEARCH_NUM; ++i)
		{
			string prefabName = PrefabName.QuestMultiSearchList + "_" + i;
			PartsRootDictionary[prefabName].SetActive(false);
		}

		string prefabName2 = PrefabName.MultiReloadButton.ToString();
		if ( PartsRootDictionary.ContainsKey(prefabName2) )
		{
			PartsRootDictionary[prefabName2].SetActive(false);
		}

		Mirabex.Data.Multiplay.AllClear();
		Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0025"), Toolbox.SystemText.Get("sys_msg_0026"), string.Empty, false);
		Toolbox.BlueToothConnector.BlueToothCancel();
		Toolbox.BlueToothStateManager.StartConnect(BlueToothConnector.ConnectTypes.Client);
		Toolbox.BlueToothStateManager.StartServerSearch();
		// Makes FuncExec poll SetConnectServerData again until the new search ends.
		isCreateList = false;
	}

	
	public void ShowRecruitList()
	{
		// Entering the lobby state keeps FuncExec calling this method every frame.
		isRecruitState = true;
		// Tells a pending WaitForDisconnect to end without resetting the connection.
		forceSearchFinish = true;

		if (Mirabex.Data.Multiplay.Lobby.IsUpdate || isFirstRecruit)
		{
			SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title02"));

			Toolbox.NowLoadingManager.StopNowLoading();

			// All icons are discarded on each redraw, so SetRecruitListPlayerInfo creates fresh
			// ones.
			foreach(KeyValuePair<string, MirabexBundleIconSprite> icon in IconDictionary)
			{
				Destroy(icon.Value.gameObject);
			}
			IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

			List<MatchingData<Character> > list = Mirabex.Data.Multiplay.Lobby.ClientList;
			
			int listNumber = 0;
			
			foreach (MatchingData<Character> client in list)
			{
				listNumber++;

				var prefabName = PrefabName.QuestMultiRecruitList + "_" + listNumber;
				if ( PartsRootDictionary.ContainsKey(prefabName) )
				{
					PartsRootDictionary[prefabName].transform.localPosition = new Vector2(0, this.LIST_START_POSITION - this.LIST_OFFSET * (listNumber - 1));

					GarbezaUICommonButton commonButton = PartsRootDictionary[prefabName].GetButtonComponent("ListBoard");
					if  (commonButton != null)
					{
						// Holding a row opens the character details, and releasing it re-enables
						// the button.
						commonButton.pressedProc = this.PressingRecruitList;
						commonButton.OnPressDelegate = this.PressedRecruitList;
					}

					PartsRootDictionary[prefabName].SetActiveSpecifiedObject("joinText",false);

					PartsRootDictionary[prefabName].SetActive(true);

					Character chara = null;
					// Slot 1 or 2 picks that character. Any other slot passes a null character to
					// SetRecruitListPlayerInfo.
					switch (client.SlotId)
					{
					case 1:
						chara = client.Character1;
						break;
					case 2:
						chara = client.Character2;
						break;
					default:
						break;
					}
					this.SetRecruitListPlayerInfo(listNumber, client.UserName, chara);

					this.SetRecruitPlayerNumber(listNumber, client.PlayerNumber);
				}
			}
			
			// Hides the rows left over when fewer than RECRUIT_NUM players are listed.
			for (int i = listNumber + 1; i <= RECRUIT_NUM; ++i)
			{
				string prefabName = PrefabName.QuestMultiRecruitList + "_" + i;
				if ( PartsRootDictionary.ContainsKey(prefabName) )
				{
					PartsRootDictionary[prefabName].SetActive(false);
				}
			}

			// Both flags are cleared so later frames skip the redraw until the lobby reports
			// another update.
			isFirstRecruit = false;
			Mirabex.Data.Multiplay.Lobby.IsUpdate = false;
		}
	}

	public void PressingRecruitList(GameObject obj)
	{
		GarbezaUICommonButton commonButton = obj.GetComponent<GarbezaUICommonButton>();
		if (commonButton != null)
		{
			// A disabled button means the panel was already opened during this press, so holding
			// it does not reopen it.
			if (commonButton.Disable == false)
			{
				MirabexUIPartsRootManager partsRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
				if ( partsRoot != null )
				{
					int num = MirabexUIUtility.ExtractNameToInt(partsRoot.GetName());

					//該当キャラのパラメータ取得
					Character chara = null;
					// Row n shows MultiCharacters[n - 1] when that many entries exist. For
					// example, with an empty list, row 1 falls back to the first character of the
					// player's current deck, and other rows show nothing.
					if (Mirabex.Data.Multiplay.MultiCharacters.Count >= num)
					{
						chara = Mirabex.Data.Multiplay.MultiCharacters[num - 1];
					}
					else if (num == 1)
					{
						chara = Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter;
					}

					if(chara != null)
					{
						// Disabled until PressedRecruitList re-enables it on release.
						commonButton.Disable = true;
						CharacterInfomationFactory ctrl = CharacterInfomationFactory.instance;
						if ( ctrl != null )
						{
							GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
							// Every child of the GUI panel is hidden so the detail panel stands
							// alone. ResetRecruitListForDelegate reactivates every child when the
							// panel closes, whatever its earlier state.
							foreach(Transform child in panel.transform)
							{
								child.gameObject.SetActive(false);
							}
							ctrl.FinishDelegate = this.ResetRecruitListForDelegate;
							ctrl.ShowCharacterInfomation( chara , false , true);
							// Pauses the per-frame list updates while the panel is open.
							isCharaInfoOpen = true;
						}
						commonButton.ForceButtonRelease();
					}
				}
			}
		}
	}

	public void PressedRecruitList(GameObject obj)
	{
		GarbezaUICommonButton commonButton = obj.GetComponent<GarbezaUICommonButton>();
		if (commonButton != null)
		{
			// Re-enables a button disabled by PressingRecruitList, so the next hold can open the
			// panel again.
			if (commonButton.Disable == true)
			{
				commonButton.Disable = false;
			}
		}
	}

	public void ResetRecruitListForDelegate()
	{
		GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
		foreach(Transform child in panel.transform)
		{
			child.gameObject.SetActive(true);
		}

		// Redraws before isCharaInfoOpen is cleared. ShowRecruitList does not read that flag, so
		// the redraw still runs.
		ShowRecruitList();
		isCharaInfoOpen = false;
	}

	public void SetRecruitListPlayerInfo(int listNumber, string playerName, Character character)
	{
		var prefabName = PrefabName.QuestMultiRecruitList + "_" + listNumber;
		if ( PartsRootDictionary.ContainsKey(prefabName) )
		{
			//プレイヤー名
			PartsRootDictionary[prefabName].SetChildText("playernameText",playerName);

			//キャラアイコン
			if (!IconDictionary.ContainsKey(ICON_NAME + listNumber))
			{
				GameObject iconObject = GarbezaUIUtility.AddChild(( PartsRootDictionary[prefabName].transform.parent ).gameObject ,null);
				iconObject.name = ICON_NAME + listNumber;

				GarbezaUIParts iconParts = PartsRootDictionary[prefabName].GetUIParts("charaIcon");
				GarbezaUIParts bgListBoardParts = PartsRootDictionary[prefabName].GetUIParts("ListBoard");

				Vector3 iconPosition = new Vector3(iconParts.transform.localPosition.x, iconParts.transform.localPosition.y + PartsRootDictionary[prefabName].transform.localPosition.y + bgListBoardParts.transform.localPosition.y , PartsRootDictionary[prefabName].transform.localPosition.z);

				MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPosition, iconParts.transform.localScale, iconObject);
				// The icon carries a level label.
				icon.SetIconFromCharacter(character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 10, false);
				
				IconDictionary.Add(iconObject.name , icon);
			}
		}
	}

	public void ResetConnectServerData()
	{
		CharacterInfomationFactory ctrl = CharacterInfomationFactory.instance;
		if ( ctrl != null )
		{
			// Closes the detail panel first if it is open, so it cannot outlive the lobby it
			// belongs to.
			if (isCharaInfoOpen)
			{
				ctrl.HideCharacterInfomation();
				isCharaInfoOpen = false;
			}
		}

		for (int i = 1; i <= RECRUIT_NUM; ++i)
		{
			string prefabName = PrefabName.QuestMultiRecruitList + "_" + i;
			PartsRootDictionary[prefabName].SetActive(false);
		}
		foreach(KeyValuePair<string, MirabexBundleIconSprite> icon in IconDictionary)
		{
			Destroy(icon.Value.gameObject);
		}
		IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

		// This does not restart the search. It resets the flags so that FuncExec rebuilds the
		// search list once the state manager reports that the search has ended.
		Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0022"), Toolbox.SystemText.Get("sys_msg_0023"), string.Empty, true);
		
		SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title01"));
		isCreateList = false;
		isRecruitState = false;
		isFirstRecruit = true;
	}

	public IEnumerator WaitForDisconnect()
	{
		isSearchWaiting = true;
		// The early-finish flag is checked once per second for LOADING_WAIT iterations.
		for (int i = 1; i <= LOADING_WAIT; ++i)
		{
			if (this.forceSearchFinish)
			{
				this.forceSearchFinish = false;
				isSearchWaiting = false;

				yield break;
			}
			yield return new WaitForSeconds (1);
		}

		// Runs only if the lobby never started and no teardown cleared isSearchWaiting. It then
		// treats the connection as failed, clears the data, and restarts the client and the server
		// search.
		if (!isRecruitState && isSearchWaiting)
		{
			foreach(KeyValuePair<string, MirabexBundleIconSprite> icon in IconDictionary)
			{
				Destroy(icon.Value.gameObject);
			}
			IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();

        	Toolbox.NowLoadingManager.StopNowLoading();

			Toolbox.BlueToothConnector.BlueToothCancel();
			Mirabex.Data.Multiplay.AllClear();

			Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0024"), Toolbox.SystemText.Get("sys_msg_0023"), string.Empty, true);
			Toolbox.BlueToothStateManager.StartConnect(BlueToothConnector.ConnectTypes.Client);
			Toolbox.BlueToothStateManager.StartServerSearch();

			isCreateList = false;
			isRecruitState = false;
			isFirstRecruit = true;

		}
		// Also reached after the reconnect block, so isSearchWaiting is false whenever the
		// coroutine ends.
		isSearchWaiting = false;
	}
}
