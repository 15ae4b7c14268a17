/*
 * Runs the screen that lists joinable network multiplayer rooms and, after the player joins one,
 * the recruit list of players in that room. FuncInitialize builds the row prefabs and the shared
 * PartsRootDictionary, wires the title bar, reload and slide controls, shows a loading banner and
 * starts the client connection. FuncExec then polls each frame: SetConnectServerData fills the
 * room rows once the server search ends, and ShowRecruitList redraws the player rows while
 * isRecruitState is set. Tapping a room starts a join and the WaitForDisconnect coroutine, which
 * falls back to a new search if the lobby callback does not arrive in time. Callbacks registered
 * on PhotonStateManager switch between these states, and both Destroy methods reset every flag and
 * dictionary so the screen can be built again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScreenNetworkMultiSearchList : ScreenControllerBase
{
	// スクリーンの名前
	private const string SCREEN_NAME = "ScreenNetworkMultiSearchList";

	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
		
	};

	/// <summary>
	/// Each name is both the prefab to create and the key stem in PartsRootDictionary; numbered
	/// rows are looked up as the name plus "_" plus a one-based index, for example
	/// "QuestMultiRecruitList_2".
	/// </summary>
	public enum PrefabName
	{
		QuestMultiSearchList,
		QuestMultiRecruitList,
		NetworkMultiReloadButton,
	};
	
	public const float EXP_GAUGE_FRAME     = 99;
	public const float STAMINA_GAUGE_FRAME = 99;
    public const float BOTTOM_TEXT_SLIDE_SPEED = 1.0f;
	/// <summary>
	/// These set how many room rows and player rows are created, and they bound every loop over
	/// those rows, so both must match the row prefabs actually registered.
	/// </summary>
	public const int	SEARCH_NUM				= 10;
	public const int	RECRUIT_NUM				= 4;
	public const string	ICON_NAME				= "CharacterIcon";
	/// <summary>
	/// Used as a count of one-second waits in WaitForDisconnect, giving roughly 15 seconds for the
	/// join before the screen returns to searching.
	/// </summary>
	private const float LOADING_WAIT			= 15.0f;

	private bool isInit = false;

	/// <summary>
	/// Set once the room list has been drawn; while false and no character panel is open, FuncExec
	/// keeps calling SetConnectServerData each frame.
	/// </summary>
	private bool isCreateList = false;

	/// <summary>
	/// True after the lobby callback; it keeps FuncExec redrawing the recruit list and makes the
	/// back button reload this screen rather than leave it.
	/// </summary>
	private bool isRecruitState = false;

	/// <summary>
	/// While a character information panel is open, FuncExec skips both list updates so rows under
	/// the panel are not rebuilt.
	/// </summary>
	private bool isCharaInfoOpen = false;

	/// <summary>
	/// Set by WaitForDisconnect for the length of the join wait; its value after the loop decides
	/// whether the search is restarted.
	/// </summary>
	private bool isJoinWaiting = false;

	/// <summary>
	/// Raised by ShowRecruitList to end a pending WaitForDisconnect early, and cleared before each
	/// new join so a stale value cannot cancel it.
	/// </summary>
	private bool forceSearchFinish = false;
	
	// プレハブのサイズ・位置情報保持用Dictionary
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager >();
	// クエスト用Prefabの初期化情報保持用Dictionary
	// キー)プレハブ名、値)イベントクエスト, 通常クエスト区分 : Dictionary
	// 値のDictionaryのキー)エラー番号の値、値)情報に表示しなければならないもの
	private Dictionary<PrefabName, Dictionary<string, float> > PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		
	/// <summary>
	/// Static, so the icon map is shared by every instance of this screen; it is reassigned, never
	/// cleared in place, after its icon objects are destroyed. Keys are ICON_NAME plus a row
	/// number, so an existing entry stops a row from getting a new icon.
	/// </summary>
	private static Dictionary<string, MirabexBundleIconSprite>	IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();
	
	public MirabexUISlideManager SlideManager;
	/// <summary>
	/// Forces the first ShowRecruitList call to draw even when the room data has no update flag.
	/// </summary>
	private bool isFirstRecruit = true;

	/// <summary>
	/// Rows are placed downward from this y, one LIST_OFFSET apart: row 1 at 220, row 2 at 95, row
	/// 3 at -30.
	/// </summary>
	private readonly float LIST_START_POSITION = 220;
	
	/// <summary>
	/// The lower edge drops further by the screen height difference, so taller screens give the
	/// slide range more room.
	/// </summary>
	private readonly float LIST_END_POSITION = -220 - GarbezaUIResolution.differenceScreenHeight;
	
	private readonly float LIST_OFFSET = 125;

	public List<float> speedList = new List<float>();

	// 通常のプロパティ定義
	private static ScreenMultiSearchList instance = null;
	
	public static ScreenMultiSearchList Instance
	{
        get { return instance; }
    }
	
	/// <summary>
	/// Clearing isRecruitState first makes the back-button handler take its leave path, which tears
	/// the screen down and disconnects unless a game has started; the room list is emptied after
	/// that.
	/// </summary>
	void QuitPhoton()
	{
		Console.LogCurrentMethod();
		isRecruitState = false;
		TappedTopMenuBackButton(null);
		
		// 部屋情報を破棄
		Mirabex.Data.NetworkMultiPlay.Rooms.Clear();
	}
	
	/// <summary>
	/// Leaving the app mid-search abandons the connection and screen instead of trying to resume
	/// it.
	/// </summary>
	void OnApplicationPause (bool pause) {
        if (pause) {
			QuitPhoton();
		}
    }

	void OnApplicationFocus (bool pause) {
        if (pause) {
		}
    }

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so this must run only on an empty
	/// PartsRootInitInfo; both Destroy methods reassign it for that reason. The reload button gets
	/// no parameters, so it is a single prefab with no numbered copies.
	/// </summary>
	public void SetPrefabInitParams()
	{
		PartsRootInitInfo.Add(PrefabName.QuestMultiSearchList, new Dictionary<string, float>{ { "num", SEARCH_NUM }});
		PartsRootInitInfo.Add(PrefabName.QuestMultiRecruitList, new Dictionary<string, float>{ { "num", RECRUIT_NUM }});
		PartsRootInitInfo.Add(PrefabName.NetworkMultiReloadButton, new Dictionary<string, float>{ });
	}

	// フレーム開始時に1度だけ呼ばれる
	public override bool FuncInitialize()
	{
		// フェードアウトに対応するスクリーンならfalse を、
		// フェードアウトに対応しないスクリーンならtrue を、
		// 対応していない場合、スクリーン遷移の途中でおかしな動きをする。
		m_isAutoFadeIn = false;
		Toolbox.ScreenSlideManager.IsSlide = false;

		// プレハブ設置
		CreateUIPrefabInstance();
		// Creation and the scene-attached lookup must precede every Set call below, since each of
		// them finds its prefab in PartsRootDictionary and silently does nothing when the key is
		// missing.
		SetScreenAttachedPrefabsPartsRoot();

		// グローバルボタンのデリゲートをこのクラスに向ける
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		SetTopMenuBackButton();
		// ボタンテキスト設定
		SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title01"));
		SetTopMenuSwitchButton();
		SetTopMenuSwitchButtonVisible();
		SetReloadButton();
		// The slide manager must exist before the first FuncExec, which sets its canSlide without
		// a null check.
		SetSlideObject();

		// ローディング表示と、プレハブ設置
		Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0020"), Toolbox.SystemText.Get("sys_msg_0021"), string.Empty, false);
		// Connecting starts the server search; SetConnectServerData waits for IsServerSearchEnd
		// before it draws anything.
		Toolbox.PhotonStateManager.StartConnect(PhotonConnector.ConnectTypes.Client);

		isInit = true;
		
		return true;
	}
	
	// スクリーン切り替え時用関数
	public void DestroyUIPrefabInstanceWithoutDisconnect()
	{
		// Same teardown as DestroyUIPrefabInstance but without disconnecting or clearing the
		// network data, so the connection outlives the screen change.
		foreach( KeyValuePair<string, MirabexUIPartsRootManager> resPair in PartsRootDictionary )
		{
			resPair.Value.DestroyUIObject();
		}
		// Iconの破棄
		foreach(KeyValuePair<string, MirabexBundleIconSprite> iconPair in IconDictionary ){
			GameObject.Destroy( iconPair.Value.gameObject );
		}

		// New maps, not Clear, drop the destroyed entries and leave PartsRootInitInfo empty for
		// the next SetPrefabInitParams.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager >();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();
		
		isCreateList = false;
		isRecruitState = false;
		isFirstRecruit = true;
		isCharaInfoOpen = false;
		isJoinWaiting = false;
		forceSearchFinish = false;
		
		Toolbox.NowLoadingManager.StopNowLoading();
	}

	// 初期化状態の取得関数
	public bool IsInit()
	{
		return isInit;
	}
		
	// パーツ生成
	public void CreateUIPrefabInstance()
	{
		// Fills PartsRootInitInfo first; the keys are copied to an array and each one is passed
		// with its parameters to MirabexUIUtility.CreateUIPrefabInstance, which registers the
		// result in PartsRootDictionary.
		SetPrefabInitParams();
		
		// 必要なプレハブのインスタンスを生成してリストに記録する
		PrefabName[] prefabKeys = System.Linq.Enumerable.ToArray( PartsRootInitInfo.Keys );
		foreach( PrefabName key in prefabKeys )
		{
			string name = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(name, PartsRootInitInfo[key], PartsRootDictionary, false);
		}
	}
	
	// パーツ破棄
	public void DestroyUIPrefabInstance()
	{
		// Once a game has started the connection is kept; otherwise the session is closed and all
		// multiplayer data cleared before the UI is removed.
		if( !Mirabex.Data.NetworkMultiPlay.IsGameStart )
		{
			Toolbox.PhotonConnector.PhotonDisconnect();
			Mirabex.Data.NetworkMultiPlay.AllClear();
		}
		
		foreach( KeyValuePair<string, MirabexUIPartsRootManager> resPair in PartsRootDictionary )
		{
			resPair.Value.DestroyUIObject();
		}
		// Iconの破棄
		foreach(KeyValuePair<string, MirabexBundleIconSprite> iconPair in IconDictionary ){
			GameObject.Destroy( iconPair.Value.gameObject );
		}

		// Reassigning the maps and resetting every flag puts the screen back in its pre-initialize
		// state; StopNowLoading also removes a banner left by any step.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager >();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();
		
		isCreateList = false;
		isRecruitState = false;
		isFirstRecruit = true;
		isCharaInfoOpen = false;
		isJoinWaiting = false;
		forceSearchFinish = false;

		Toolbox.NowLoadingManager.StopNowLoading();
	}

	// シーン側で最初から持っているPrefabsのPartsRoot検索、登録
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// このスクリーン直下に置いたPrefabsオブジェクトの取得
		GameObject screenAttachedPrefabs = GameObject.Find("ScreenNetworkMultiSearchList_screen");
		
		// Each object in the scene config is searched for a child named "PartsRoot"; objects
		// without one, or without a parts manager on it, are skipped. A key already in
		// PartsRootDictionary makes Add throw.
		if( screenAttachedPrefabs != null )
		{
			// GarbezaSceneConfigへのアクセス
			GarbezaSceneConfig psc = screenAttachedPrefabs.GetComponent<GarbezaSceneConfig>();
			
			if( psc != null )
			{
				// PartsRootのMirabexUIPartsRootManagerへのアクセスと、MirabexUIPartsRootManagerクラスリストへの追加
				foreach( KeyValuePair<string, GameObject> objList in psc.objLists )
				{
					Transform partsRootTrans = GarbezaUIUtility.FindChildRecursively(objList.Value.transform, "PartsRoot");
					
					if( null != partsRootTrans)
					{
						MirabexUIPartsRootManager partsRootManager = partsRootTrans.GetComponent<MirabexUIPartsRootManager>();
					
						if( null != partsRootManager )
						{
							partsRootManager.StartUpInit(true);
							PartsRootDictionary.Add(objList.Key, partsRootManager);
						}
					}
				}
			}
		}
	}
	
	// グローバルメニューのボタンが押されたときに呼ばれるデリゲートを、このクラスに設定する
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;

		// With a global menu present, any of its buttons first tears this screen down and closes
		// the connection.
		if (globalMenu != null)
		{
			// ボタンが押された時に、ButtonTappedDelegateで
			// ふたつのデリゲートが実行される。
			// 順番は、
			// 1. このクラスメソッド→2. GlobalMenuFactoryクラスメソッド
			// の順番で実行される。
			globalMenu.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}
	
	// グローバルメニューにスライドメッセージを設定する
	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;

		if (globalMenu != null)
		{
			globalMenu.SetSlideMenuTextId("quest_scroll_07");
		}
	}
	
	// 指定されたプレハブを表示する
	public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
	{
		string tempName = name.ToString();
		
		// Zero or a negative number selects the unnumbered prefab, such as the reload button; 2
		// turns QuestMultiSearchList into "QuestMultiSearchList_2".
		if( 0 < PrefabNumber )
		{
			tempName = tempName + "_" + PrefabNumber.ToString();
		}
		
		// タップされたプレハブのdisableを外す
		if (PartsRootDictionary.ContainsKey(tempName))
        {
			PartsRootDictionary[tempName].SetActive(true);
            PartsRootDictionary[tempName].PlaySpritesAnimation(false);
        }
	}
	
	// 指定されたプレハブを非表示にする
	public void HidePrefab(PrefabName name, int PrefabNumber = 0)
	{
		string tempName = name.ToString();
		
		if( 0 < PrefabNumber )
		{
			tempName = tempName + "_" + PrefabNumber.ToString();
		}
		
		if (PartsRootDictionary.ContainsKey(tempName))
        {
			PartsRootDictionary[tempName].SetActive(false);
        }
	}
	
	public void SetTopMenuSwitchButton()
	{
		// Shows the switch button and its background and points its tap at
		// TappedTopMenuSwitchButton; FuncInitialize then calls SetTopMenuSwitchButtonVisible,
		// which hides both again while leaving the delegate set.
		if (PartsRootDictionary.ContainsKey(AttachedPrefabName.HomeTitle.ToString()))
        {
			// ボタンとボタンの背景を表示する
			PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].SetActiveSpecifiedObject("SystemButton", true);
			PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].SetActiveSpecifiedObject("SystemButtonBg", true);
			
			GarbezaUICommonButton  button = PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].GetButtonComponent("SystemButton");
			
			if(button != null)
			{
				button.OnTapDelegate   = TappedTopMenuSwitchButton;
			}
        }
	}
	
	/// <summary>
	/// Tears down and disconnects before moving to the event quest chapter list.
	/// </summary>
	public void TappedTopMenuSwitchButton(GameObject obj){
		DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen( "ScreenEventQuestChapterList", null, null, true, false );
	}
	
	public void SetTopMenuSwitchButtonVisible()
	{
		// 指定されたプレハブを非表示にする
		if (PartsRootDictionary.ContainsKey(AttachedPrefabName.HomeTitle.ToString()))
        {
			// ボタンとボタンの背景を非表示にする
			PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
	}
	
	// ボタンテキストを設定
	public void SetTopMenuButtonText(string title)
	{
		if (PartsRootDictionary.ContainsKey(AttachedPrefabName.HomeTitle.ToString()))
        {
			PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].SetChildText("TitleText", title);
        }
	}
	
	/// <summary>
	/// Wires the title bar back button; QuitPhoton calls the same handler with a null object.
	/// </summary>
	public void SetTopMenuBackButton()
	{
		if (PartsRootDictionary.ContainsKey(AttachedPrefabName.HomeTitle.ToString()))
        {
			GarbezaUICommonButton  button = PartsRootDictionary[AttachedPrefabName.HomeTitle.ToString()].GetButtonComponent("BackButton");
			if(button != null)
			{
				button.OnTapDelegate   = TappedTopMenuBackButton;
			}
        }
	}
	
	// BackButtonが押された
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// Clearing isInit first stops FuncExec from redrawing lists while the screen is leaving.
		isInit = false;

		if( !isRecruitState )
		{
			// Backスクリーンに当スクリーンが積まれてたら全て削除する
			while( SCREEN_NAME == Toolbox.UIManager.BackScreenName )
			{
				// Removes every copy of this screen from the top of the back stack so
				// SetBackScreen lands on the screen before it, not on this one again.
				Toolbox.UIManager.DeleteBackScreenListLastOne();
			}
			
			// 当スクリーンで呼ばれるメソッドを指定する
			DestroyUIPrefabInstance();

			// ひとつ後ろのスクリーンへ移動する
			Toolbox.UIManager.SetBackScreen(true);
		}
		else
		{
			// In recruit state the back button reloads this same screen, passing
			// DestroyUIPrefabInstance along for the teardown.
			Toolbox.UIManager.SetNextScreen( SCREEN_NAME, DestroyUIPrefabInstance ,null, false, false );
		}
	}
	
	public void SetSlideObject()
	{
		// A new slide manager component is added on every call, so this belongs only in
		// FuncInitialize.
		SlideManager = gameObject.AddComponent<MirabexUISlideManager>();
		SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		SlideManager.ListStartPosition = LIST_START_POSITION;
		SlideManager.ListEndPosition = LIST_END_POSITION;
	}

	public bool CheckCanSlide()
	{
		int listCount = 0;
		
		if(Mirabex.Data.NetworkMultiPlay.Rooms != null )
		{
			listCount = Mirabex.Data.NetworkMultiPlay.Rooms.Count;
		}

		if( listCount < 1 )
		{
			// リストなし
			return false;
		}

		string tempName = PrefabName.QuestMultiSearchList + "_1";
		
		if( !PartsRootDictionary.ContainsKey( tempName ) )
		{
			return false;
		}
			
		// スライドの制御
		Vector3 newSize = (Vector3)PartsRootDictionary[tempName].GetUIParts("ListBoard").GetPartsSize();
		// The two terms cancel: stayLength equals LIST_OFFSET times (listCount - 1). With a board
		// height of 100, no extra screen height and 4 rooms: (220 + 220 + 50) / 375 is about 1.31,
		// so no slide; with 5 rooms it is 490 / 500 = 0.98, so sliding is allowed.
		float shift = LIST_OFFSET - newSize.y;
		float stayLength = shift * (listCount - 1) + newSize.y * (listCount - 1);
		float result = (LIST_START_POSITION - LIST_END_POSITION + newSize.y / 2) / stayLength;

		// 3行以内なら、スライドを停止する
		if( 1 <= result )
		{
			// With one room stayLength is 0, so the float division gives infinity and this returns
			// false as well.
			return false;
		}

		return true;
	}

	// フレーム内で実行し続ける処理
	public override bool FuncExec()
	{
		if( isInit )
		{
			// Polls every frame until the room list is built; reset isCreateList to make it
			// rebuild.
			if( !isCreateList && !isCharaInfoOpen)
			{
				SetConnectServerData();
			}
			
			// Runs every frame in recruit state, but ShowRecruitList only redraws when the data is
			// flagged as updated.
			if( isRecruitState && !isCharaInfoOpen)
			{
				ShowRecruitList();
			}
		}
		
		// Recomputed every frame, including after teardown, so SlideManager must already exist.
		SlideManager.canSlide = CheckCanSlide();
		
		return true;
	}
	
	public void SetPlayerNumber(int prefabNumber, int playerNumber)
	{
		string tempName = PrefabName.QuestMultiSearchList + "_" + prefabNumber.ToString();
		
		if( PartsRootDictionary.ContainsKey(tempName) )
		{
			// The sprite name is built from the number, so player 3 shows the sprite "player_3".
			PartsRootDictionary[tempName].GetUIParts("playerNoIcon").Sprite.spriteName = "player_" + playerNumber;
		}
	}
	
	public void SetRecruitPlayerNumber(int prefabNumber, int playerNumber)
	{
		string tempName = PrefabName.QuestMultiRecruitList + "_" + prefabNumber.ToString();
		
		if( PartsRootDictionary.ContainsKey(tempName) )
		{
			PartsRootDictionary[tempName].GetUIParts("playerNoIcon").Sprite.spriteName = "player_" + playerNumber;
		}
	}
	
	public void SetConnectServerData()
	{
		// Nothing happens until the server search has finished; the slide manager is emptied so
		// rows from an earlier draw are not scrolled twice.
		if( Toolbox.PhotonStateManager.IsServerSearchEnd() )
		{
			SlideManager.RemoveSlideObject();
			
			SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title01"));

			Toolbox.NowLoadingManager.StopNowLoading();
			int listCount = 0;
			// ここから部屋情報
			foreach(NtMultiRoom room in Mirabex.Data.NetworkMultiPlay.Rooms)
			{
				listCount++;
				// リストの中から必須のプレハブのルートを取得
				string tempName = PrefabName.QuestMultiSearchList + "_" + listCount.ToString();

				if( PartsRootDictionary.ContainsKey(tempName) )
				{
					// 位置の再設定
					PartsRootDictionary[tempName].transform.localPosition = new Vector2( 0, LIST_START_POSITION - LIST_OFFSET * (listCount - 1));
					
					// Rooms beyond the registered rows are still counted but skipped, because
					// their numbered key is not in PartsRootDictionary.
					PartsRootDictionary[tempName].SetChildText("playernameText", room.Name);
					
					SlideManager.SetSlideObject(PartsRootDictionary[tempName].gameObject);
					
					// 所属ルームのクエストのチャプター名とクエスト名を作る
					string chapterName = string.Empty;
					string questName = string.Empty;
					
					// Event and normal quests read from separate static tables, with chapter name
					// and stage name both resolved from the room's quest id.
					if(room.IsEventQuest)
					{
						QuestParamUnit paramUnit = Mirabex.Data.Static.EventQuestParam.getQuestParam(room.QuestId);
						ChapterId cId = paramUnit.ChapterId;
						chapterName = Mirabex.Data.Static.EventQuestChapterParam.getChapterParam((int)cId).ChapterName;
						questName = Mirabex.Data.Static.EventQuestParam.getQuestParam(room.QuestId).StageName;
					}
					else
					{
						QuestParamUnit paramUnit = Mirabex.Data.Static.QuestParam.getQuestParam(room.QuestId);
						ChapterId cId = paramUnit.ChapterId;
						chapterName = Mirabex.Data.Static.QuestChapterParam.getChapterParam((int)cId).ChapterName;
						questName = Mirabex.Data.Static.QuestParam.getQuestParam(room.QuestId).StageName;
					}
					
					PartsRootDictionary[tempName].SetChildText("questChapterNameText", chapterName);
					PartsRootDictionary[tempName].SetChildText("questStageNameText", questName);
					
					// Listを表示状態にする
					PartsRootDictionary[tempName].SetActive(true);

					string tempIconName = ICON_NAME + listCount;
						
					// An icon is created only when this row has none, so a row keeps its old icon
					// until IconDictionary is emptied by reload, join failure or teardown.
					if( !IconDictionary.ContainsKey( tempIconName ))
					{
						// 表示用キャラクター情報
						
						// ListBoardのサイズを取得
						GarbezaUIParts tempListBoard = PartsRootDictionary[tempName].GetUIParts("ListBoard");
						// 格納用のParentオブジェクトを作成
						GameObject tempParent = GarbezaUIUtility.AddChild( tempListBoard.gameObject, null);
						// 登録名
						tempParent.name = tempIconName;
						// フラッシュ表示位置を指定
						GarbezaUIParts flashPosPartsParam = PartsRootDictionary[tempName].GetUIParts("charaIcon");
						Vector3 iconPos = new Vector3(
										flashPosPartsParam.transform.localPosition.x,
										flashPosPartsParam.transform.localPosition.y,
										PartsRootDictionary[tempName].transform.localPosition.z );
						// MirabexBundleIconSpriteを生成
						MirabexBundleIconSprite tempIconBase = MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPos , flashPosPartsParam.transform.localScale, tempParent);
						
						// キャラアイコンのcharaNo取得
						int iconResourceInt = Mirabex.Data.Static.CharacterParamList.List[room.CharaMid].ResourceIdInt();
						// キャラアイコンを登録.
						tempIconBase.SetIcon(iconResourceInt, null, 1, false);
						
						// キャラアイコンの枠表示
						tempIconBase.SetFrame( (int)Mirabex.Data.Static.CharacterParamList.List[room.CharaMid].RarityId );
						// キャラアイコンの属性表示
						tempIconBase.SetAttr( (int)Mirabex.Data.Static.CharacterParamList.List[room.CharaMid].AttributeId );
						
						// Registered under the same key the check above uses, so the next call for
						// this row skips creation.
						IconDictionary.Add(tempIconName, tempIconBase);
					}
					// ここまでキャラアイコン情報

					// ここまでを部屋データの分だけ繰り返し
					GarbezaUICommonButton tempButton = PartsRootDictionary[tempName].GetButtonComponent("ListBoard");
					
					if( tempButton != null )
					{
						tempButton.OnTapDelegate = TappedSearchList;
					}
				}
			}
			
			// 必要な分のリスト表示が作られなかったら、不足分は非表示にする
			if(listCount < SEARCH_NUM)
			{
				// Hides the rows left over from a longer earlier list; with 3 rooms, rows 4 to 10
				// are hidden.
				for(int i = listCount + 1; i <= SEARCH_NUM; ++i)
				{
					string tempName = PrefabName.QuestMultiSearchList + "_" + i;
					
					if( PartsRootDictionary.ContainsKey(tempName) )
					{
						PartsRootDictionary[tempName].SetActive(false);
					}
				}
			}
			
			// リフレッシュボタンを表示する
			listCount++;
			
			string tempReloadButtonName = PrefabName.NetworkMultiReloadButton.ToString();
			
			if( PartsRootDictionary.ContainsKey(tempReloadButtonName) )
			{
				PartsRootDictionary[tempReloadButtonName].SetActive(true);
			}
			
			// 再度作らないように切り替える
			SlideManager.canSlide = CheckCanSlide();
			// Marks the list built so FuncExec stops calling this method, then registers the
			// callbacks that move the screen to the recruit list, tear it down at battle start, or
			// return to searching on disconnect.
			isCreateList = true;
			Toolbox.PhotonStateManager.ClientLobbyStartCallback = ShowRecruitList;
			Toolbox.PhotonStateManager.BattleStartCallback = DestroyUIPrefabInstance;
			Toolbox.PhotonStateManager.ClientDisconnectCallback = ResetConnectServerData;
		}
	}
	
	public void TappedSearchList(GameObject obj)
	{
		// The tapped object is the ListBoard, so its parent holds the row's parts manager; taps on
		// anything else do nothing.
		MirabexUIPartsRootManager partsRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		
		if( null != partsRoot )
		{
			for( int i = 1; i <= SEARCH_NUM ; ++i )
			{
				string tempName = PrefabName.QuestMultiSearchList + "_" + i;
			
				// Indexes every row directly, so all rows 1 to SEARCH_NUM must be registered or
				// the lookup throws.
				PartsRootDictionary[tempName].SetActive(false);
			}

			string tempReloadButtonName = PrefabName.NetworkMultiReloadButton.ToString();
			
			if( PartsRootDictionary.ContainsKey(tempReloadButtonName) )
			{
				PartsRootDictionary[tempReloadButtonName].SetActive(false);
			}

			// The one-based number taken from the row name picks the room, so row 1 joins
			// Rooms[0].
			int tappedNumber = MirabexUIUtility.ExtractNameToInt( partsRoot.GetName() );

			Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0027"), Toolbox.SystemText.Get("sys_msg_0028"), string.Empty, true);
			Toolbox.PhotonConnector.PhotonConnectServer( Mirabex.Data.NetworkMultiPlay.Rooms[tappedNumber - 1].RoomId );
			
			forceSearchFinish = false;
			// The flag is cleared before the coroutine starts so a value left from an earlier
			// lobby callback cannot end this wait at once.
			StartCoroutine( WaitForDisconnect() );
		}
	}
	
	public IEnumerator WaitForDisconnect()
	{
		// Polls once a second instead of waiting for a single event, so it can stop on a join
		// failure, on the lobby callback, or when time runs out.
		isJoinWaiting = true;
		
		bool isjoinfailed = false;
		
		// The lambda captures the local flag, and the handler is removed again when a failure is
		// seen.
		Toolbox.PhotonConnector.JoinRoomFailed = () =>
		{
			isjoinfailed = true;
		};
		
		// The float bound allows 15 passes; each pass checks the flags before waiting one second.
		for(int i = 1; i <= LOADING_WAIT; ++i)
		{
			if( isjoinfailed )
			{
				Toolbox.PhotonConnector.JoinRoomFailed = null;
				
				break;
			}

			// ShowRecruitList raised this flag, so the join worked; the coroutine ends without
			// reaching the fallback below.
			if( forceSearchFinish )
			{
				forceSearchFinish = false;
				isJoinWaiting = false;
				yield break;
			}
			yield return new WaitForSeconds(1.0f);
		}

		// Falls back when the join failed, or when time ran out while still waiting and not in
		// recruit state: icons and network data are cleared and a new server search starts, with
		// the flags reset so FuncExec redraws the list when it ends.
		if( (!isRecruitState && isJoinWaiting) || isjoinfailed)
		{
			// Iconの破棄
			foreach(KeyValuePair<string, MirabexBundleIconSprite> iconPair in IconDictionary ){
				GameObject.Destroy( iconPair.Value.gameObject );
			}

			IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();
		
			Toolbox.NowLoadingManager.StopNowLoading();
			Mirabex.Data.NetworkMultiPlay.AllClear();

			Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0024"), Toolbox.SystemText.Get("sys_msg_0023"), string.Empty, true);
			Toolbox.PhotonStateManager.StartServerSearch();
			
			isCreateList = false;
			isRecruitState = false;
			isFirstRecruit = true;
		}
		
		isJoinWaiting = false;
	}
	
	public void SetReloadButton()
	{
		string tempReloadButtonName = PrefabName.NetworkMultiReloadButton.ToString();
			
		if( PartsRootDictionary.ContainsKey(tempReloadButtonName) )
		{
			GarbezaUICommonButton tempButton = PartsRootDictionary[tempReloadButtonName].GetButtonComponent("ReloadButton");
			
			if( tempButton != null )
			{
				tempButton.OnTapDelegate = TappedReloadButton;
			}
		}
	}
	
	/// <summary>
	/// Hides all rows and the reload button, drops the cached icons and rooms, and starts a new
	/// server search under a loading banner.
	/// </summary>
	public void TappedReloadButton(GameObject gameObject)
	{
		// Iconの破棄
		foreach(KeyValuePair<string, MirabexBundleIconSprite> iconPair in IconDictionary ){
			GameObject.Destroy( iconPair.Value.gameObject );
		}

		IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();
	
		for( int i = 1; i <= SEARCH_NUM ; ++i )
		{
			string tempName = PrefabName.QuestMultiSearchList + "_" + i;
		
			// Indexes every row without a key check, so all rows 1 to SEARCH_NUM must be
			// registered.
			PartsRootDictionary[tempName].SetActive(false);
		}

		string tempReloadButtonName = PrefabName.NetworkMultiReloadButton.ToString();
		
		if( PartsRootDictionary.ContainsKey(tempReloadButtonName) )
		{
			PartsRootDictionary[tempReloadButtonName].SetActive(false);
		}
		
		Mirabex.Data.NetworkMultiPlay.Rooms.Clear();
		
		Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0025"), Toolbox.SystemText.Get("sys_msg_0026"), string.Empty, false);
		Toolbox.PhotonStateManager.StartServerSearch();
		
		// Lets FuncExec call SetConnectServerData again, which waits for the new search to end.
		isCreateList = false;
	}

	public void ShowRecruitList()
	{
		isRecruitState = true;
		// Raising this flag ends a pending WaitForDisconnect, which then skips its fallback.
		forceSearchFinish = true;

		// Rows are rebuilt only when the network data is flagged as updated or on the first draw,
		// since this is called every frame.
		if( Mirabex.Data.NetworkMultiPlay.IsUpdate || isFirstRecruit )
		{
			// ボタンテキスト設定
			SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title02"));
			Toolbox.NowLoadingManager.StopNowLoading();

			// Iconの破棄
			foreach(KeyValuePair<string, MirabexBundleIconSprite> iconPair in IconDictionary ){
				GameObject.Destroy( iconPair.Value.gameObject );
			}

			IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();

			// Rows are placed top-down from index 0, so row 1 is at 220 and row 4 at -155.
			for( int i = 0; i < RECRUIT_NUM ; ++i )
			{
				// リストの中から必須のプレハブのルートを取得
				string tempName = PrefabName.QuestMultiRecruitList + "_" + (i + 1).ToString();
				
				if( PartsRootDictionary.ContainsKey(tempName) )
				{
					// 位置の再設定
					PartsRootDictionary[tempName].transform.localPosition = new Vector2( 0, LIST_START_POSITION - LIST_OFFSET * i);
					
					GarbezaUICommonButton tempButton = PartsRootDictionary[tempName].GetButtonComponent("ListBoard");
			
					if( tempButton != null )
					{
						tempButton.pressedProc   = PressingRecruitList;
						tempButton.OnPressDelegate = PressedRecruitList;
					}
					
					PartsRootDictionary[tempName].SetActiveSpecifiedObject("joinText", false);
					
					// Listを表示状態にする
					PartsRootDictionary[tempName].SetActive(true);
					
					// Slots without a player are shown but get no name or icon; a null entry gets
					// only the player number 0.
					if(Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Count > i)
					{
						NtPlayer player;
						player = Mirabex.Data.NetworkMultiPlay.PlayerCharacters[i];
						
						if(player != null)
						{
							SetRecruitListPlayerInfo(i + 1, player.UserName, player.GetCharacter() );
							SetRecruitPlayerNumber(i + 1, player.PlayerNumber);
						}
						else
						{
							SetRecruitPlayerNumber(i + 1, 0 );
						}
					}
				}
			}
			
			// Clearing both flags stops the per-frame calls from redrawing until new data arrives.
			isFirstRecruit = false;
			Mirabex.Data.NetworkMultiPlay.IsUpdate = false;
		}
	}
	
	public void PressingRecruitList(GameObject obj)
	{
		// disableが切れてなかったら、何もしない
		GarbezaUICommonButton tempBtn = obj.GetComponent<GarbezaUICommonButton>();

		if(tempBtn != null)
		{
			// Disable acts as a latch: once the panel has been opened from this press it stays set
			// until PressedRecruitList clears it, so holding the row does not open the panel
			// again.
			if(!tempBtn.Disable)
			{
				MirabexUIPartsRootManager partsRoot = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
			
				if( null != partsRoot )
				{
					int tappedNumber = MirabexUIUtility.ExtractNameToInt( partsRoot.GetName() );
					
					Character character = null;
					
					// A row number past the known players only resolves for row 1, which falls
					// back to the first character of the user's current deck.
					if(Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Count >= tappedNumber)
					{
						NtPlayer tappedPlayer = Mirabex.Data.NetworkMultiPlay.PlayerCharacters[tappedNumber - 1];
						if(tappedPlayer != null)
						{
							character = tappedPlayer.GetCharacter();
						}
					}
					else if(tappedNumber == 1)
					{
						character = Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter;
					}
					if(character != null)
					{
						tempBtn.Disable = true;
						
						CharacterInfomationFactory cif = CharacterInfomationFactory.instance;
						
						if (cif != null)
						{
							// ボタンを表示しないようにする
							GameObject panel = Toolbox.UIManager.GetPanel("GUI");
							// Every child of the GUI panel is hidden while the information panel
							// is up; ResetRecruitListForDelegate turns them all back on.
							foreach(Transform child in panel.transform)
							{
								child.gameObject.SetActive(false);
							}
							
							// The finish delegate restores the GUI and redraws the list, and
							// isCharaInfoOpen pauses FuncExec's list work in the meantime.
							cif.FinishDelegate = ResetRecruitListForDelegate;
							cif.ShowCharacterInfomation(character, false, true);
							isCharaInfoOpen = true;
						}
						
						// The button is released by code so the press ends with the panel open.
						tempBtn.ForceButtonRelease();
					}
				}
			}
		}
	}
	
	public void PressedRecruitList(GameObject obj)
	{
		// disableが切れてなかったら、何もしない
		GarbezaUICommonButton tempBtn = obj.GetComponent<GarbezaUICommonButton>();

		if(tempBtn != null)
		{
			// Clears the latch set by PressingRecruitList so the row can open the panel again.
			if(tempBtn.Disable)
			{
				tempBtn.Disable = false;
			}
		}
	}
	
	public void ResetRecruitListForDelegate()
	{
		// ボタンを表示するようになる
		GameObject panel = Toolbox.UIManager.GetPanel("GUI");
		foreach(Transform child in panel.transform)
		{
			child.gameObject.SetActive(true);
		}
		
		// Redraws the recruit list before clearing the open flag, so FuncExec's per-frame updates
		// resume on a current list.
		ShowRecruitList();
		
		isCharaInfoOpen = false;
	}
	
	public void SetRecruitListPlayerInfo( int listNumber, string playerName, Character character )
	{
		string tempName = PrefabName.QuestMultiRecruitList + "_" + listNumber.ToString();
		
		if( PartsRootDictionary.ContainsKey(tempName) )
		{
			PartsRootDictionary[tempName].SetChildText("playernameText", playerName);

			string tempIconName = ICON_NAME + listNumber;
						
			// Like the room rows, an icon is made only when this row has none; ShowRecruitList
			// empties IconDictionary before each redraw so players get fresh icons.
			if( !IconDictionary.ContainsKey( tempIconName ))
			{
				// 表示用キャラクター情報
						
				// ListBoardのサイズを取得
				GarbezaUIParts tempListBoard = PartsRootDictionary[tempName].GetUIParts("ListBoard");
				GarbezaUIParts charaIconParam = PartsRootDictionary[tempName].GetUIParts("charaIcon");
				
				// 格納用のParentオブジェクトを作成
				GameObject tempParent = GarbezaUIUtility.AddChild( tempListBoard.gameObject, null);
				
				// 登録名
				tempParent.name = tempIconName;
				
				// フラッシュ表示位置を指定
				Vector3 iconPos = new Vector3(
									charaIconParam.transform.localPosition.x,
									charaIconParam.transform.localPosition.y,
									PartsRootDictionary[tempName].transform.localPosition.z );
								
				// MirabexBundleIconSpriteを生成
				MirabexBundleIconSprite tempIconBase = MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPos , charaIconParam.transform.localScale, tempParent);
				
				// キャラアイコンを登録
				tempIconBase.SetIconFromCharacter(character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, SEARCH_NUM, false);

				// The key is the parent's name, which was just set to tempIconName, so it matches
				// the check above.
				IconDictionary.Add(tempParent.name, tempIconBase);
			}
		}
	}
	
	public void ResetConnectServerData()
	{
		CharacterInfomationFactory tempCif = CharacterInfomationFactory.instance;
						
		// Closes an open character panel first so it is not left over the returning room list.
		if (tempCif != null && isCharaInfoOpen)
		{
			tempCif.HideCharacterInfomation();
			isCharaInfoOpen = false;
		}
		
		// Indexes every recruit row directly, so rows 1 to RECRUIT_NUM must be registered.
		for( int i = 1; i <= RECRUIT_NUM ; ++i )
		{
			string tempName = PrefabName.QuestMultiRecruitList + "_" + i;
		
			PartsRootDictionary[tempName].SetActive(false);
		}
			
		// Iconの破棄
		foreach(KeyValuePair<string, MirabexBundleIconSprite> iconPair in IconDictionary ){
			GameObject.Destroy( iconPair.Value.gameObject );
		}

		IconDictionary = new Dictionary< string, MirabexBundleIconSprite >();
		
		Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("sys_msg_0022"), Toolbox.SystemText.Get("sys_msg_0023"), string.Empty, true);
		SetTopMenuButtonText(Toolbox.SystemText.Get("screen_multisearchlist_title01"));
		// Resetting these flags returns FuncExec to polling SetConnectServerData, and the next
		// lobby callback draws the recruit list as if for the first time.
		isCreateList = false;
		isRecruitState = false;
		isFirstRecruit = true;
	}
}
