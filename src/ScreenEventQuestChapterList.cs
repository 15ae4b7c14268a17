/*
 * Builds and runs a screen that lists the playable event quest chapters as vertically stacked
 * boards. FuncInitialize loads the chapters for the current single or multi selection and
 * instantiates one board prefab per chapter. It then wires the title bar, global menu and buttons,
 * fills and positions each board, and registers the boards with a slide manager, adding a
 * scrollbar when the list is taller than the visible range. FuncExec then refreshes each board's
 * remaining-time text on every call. Every way of leaving the screen passes
 * DestroyUIPrefabInstance, which destroys all parts and resets the dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenEventQuestChapterList : ScreenControllerBase
{
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
	}

	public enum PrefabName
	{
		QuestChapterList,
	}

	public const float EXP_GAUGE_FRAME = 99f;
	public const float STAMINA_GAUGE_FRAME = 99f;

	private bool isInit = false;	// 初期化完了フラグ
	private int QuestNum;

	/// <summary>
	/// Holds both the instantiated boards, keyed "QuestChapterList_n" with n from 1, and the
	/// scene-attached roots keyed by the scene config, such as "HomeTitle".
	/// </summary>
	private Dictionary<string,MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	/// <summary>
	/// Per prefab, the parameter dictionary handed to MirabexUIUtility.CreateUIPrefabInstance; only
	/// "num", the chapter count, is set.
	/// </summary>
	private Dictionary<PrefabName,Dictionary<string,float>> PartsRootInitInfo = new Dictionary<PrefabName,Dictionary<string,float>>();
	/// <summary>
	/// Indexed from 1 to QuestNum throughout, matching each board's name suffix, so its keys must
	/// be exactly that range.
	/// </summary>
	private Dictionary<int,EventQuestChapterParamUnit> QuestList = new Dictionary<int,EventQuestChapterParamUnit>();

	/// <summary>
	/// The top board sits at LIST_START_POSITION and each further board is LIST_OFFSET lower; the
	/// end position moves down by differenceScreenHeight, so taller screens show more of the list.
	/// </summary>
	private readonly float LIST_START_POSITION =  200f;
	private readonly float LIST_END_POSITION   = -200f - GarbezaUIResolution.differenceScreenHeight;
	private readonly float LIST_OFFSET = 140f;

	public MirabexUISlideManager SlideManager;
	public List<float> speedList = new List<float>();
	GameObject anchorObj;

	public void SetPrefabInitParams()
	{
		bool isMulti = Mirabex.Data.UserStatus.IsSelectQuestMulti;
		QuestList = Mirabex.Data.Static.EventQuestChapterParam.GetPlayableChapterInfoList(isMulti);
		QuestNum = QuestList.Count;

		// Dictionary.Add throws on a duplicate key, so this may run only once per build unless
		// DestroyUIPrefabInstance has replaced the dictionary.
		PartsRootInitInfo.Add( PrefabName.QuestChapterList, new Dictionary<string, float>(){{"num",QuestNum}} );
	}

	public override bool FuncInitialize()
	{
		CreateUIPrefabInstance();

		SetScreenAttachedPrefabsPartsRoot();

		SetGlobalMenuDelegate();

		SetGlobalSlideMessage();

		SetTopMenuBackButton();
		SetTopMenuButtonVisible();
		SetTopMenuButtonText();

		SetTopMenuSwitchButton();
		SetTopMenuSwitchButtonText();

		ShowQuest();

		SetSlideObject();

		// calcSize always works out to LIST_OFFSET*(QuestNum-1). With boards 120 high, 5 chapters
		// and no extra height, it gives 560, and bar_size is (400+60)/560 ≈ 0.82, so a scrollbar
		// is added. With one chapter calcSize is 0 and the float division gives infinity, so no
		// scrollbar.
		string name = PrefabName.QuestChapterList+"_1";
		if(PartsRootDictionary.ContainsKey(name)&&0<QuestNum)
		{
			Vector3 boardSize = PartsRootDictionary[name].GetUIParts("ListBoard").GetPartsSize();
			// MAX is the top edge of the first board; the scrollbar's y is placed relative to it
			// under a top-side anchor.
			float MAX = (float)LIST_START_POSITION+boardSize.y/2f;
			float padding = LIST_OFFSET-boardSize.y;
			float calcSize = (padding*(QuestNum-1))+(boardSize.y*(QuestNum-1));
			float bar_size = (LIST_START_POSITION-LIST_END_POSITION+boardSize.y/2f)/calcSize;
			if(bar_size<1f)
			{
				GameObject maskObj = Toolbox.UIManager.GetPanel("GUI",false);
				if(maskObj!=null)
				{
					anchorObj = GarbezaUIUtility.AddChild(maskObj, null);
					UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
					anchor.side = UIAnchor.Side.Top;
					anchor.runOnlyOnce = true;

					MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1, true );
					Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true,true);
					scrollBar.transform.localPosition = new Vector3(280, MAX-480, 0);
					// Track length is the visible range plus one board; the bar is that length
					// scaled by bar_size, e.g. 520 and (int)(520*0.821)=427.
					scrollBar.SetBarSize( (int)(LIST_START_POSITION-LIST_END_POSITION+boardSize.y), (int)((LIST_START_POSITION-LIST_END_POSITION+boardSize.y)*bar_size) );
					// SlideManager was created by SetSlideObject just above, so that call must
					// come first. With calcSize 560 and range 400, D is 160; a position of 80
					// gives 0.5, and the clamp keeps overscroll within 0–1.
					SlideManager.scrollRate = ( (pos) =>
					                           {
						float D =(float)(calcSize - (LIST_START_POSITION-LIST_END_POSITION));
						float rate = (float)pos/D;
						rate = Mathf.Clamp(rate, 0, 1);
						scrollBar.SetRate(rate);
					});
					Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
				}
			}
		}

		// Set only after every setup step, so IsInit reports a fully built screen.
		isInit = true;
		return true;
	}

	public bool IsInit()
	{
		return isInit;
	}

	public void CreateUIPrefabInstance()
	{
		// Fills QuestList and QuestNum, which ShowQuest, SetSlideObject and the scroll calculation
		// all depend on.
		SetPrefabInitParams();

		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();
		foreach( PrefabName name in keys )
		{
			string prefabName = name.ToString();
			MirabexUIUtility.CreateUIPrefabInstance( prefabName, PartsRootInitInfo[name], PartsRootDictionary );
		}
	}

	public void DestroyUIPrefabInstance()
	{
		// Sliding is turned off, then every root is destroyed, scene-attached ones included. Both
		// dictionaries are replaced so a later build can Add again.
		SlideManager.canSlide = false;
		foreach( KeyValuePair<string,MirabexUIPartsRootManager> pair in PartsRootDictionary )
		{
			pair.Value.DestroyUIObject();
		}
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// If the scene object or its config is missing, no attached roots are registered and every
		// title-bar setup method skips, since each checks ContainsKey first.
		GameObject flowConfigObj = GameObject.Find("ScreenEventQuestChapterList_screen");
		if( flowConfigObj != null )
		{
			GarbezaSceneConfig cfg = flowConfigObj.GetComponent<GarbezaSceneConfig>();
			if( cfg != null )
			{
				foreach( KeyValuePair<string,GameObject> pair in cfg.objLists )
				{
					Transform t = GarbezaUIUtility.FindChildRecursively( pair.Value.transform, "PartsRoot" );

					if( t != null )
					{
						MirabexUIPartsRootManager rootCom = t.GetComponent<MirabexUIPartsRootManager>();
						if( rootCom != null )
						{
							rootCom.StartUpInit(true);
							// Add throws if a config key repeats a name already in the dictionary.
							PartsRootDictionary.Add( pair.Key, rootCom );
						}
					}
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory menuFactory = GlobalMenuFactory.instance;
		if( menuFactory != null )
		{
			// Any global menu tap tears down this screen's parts.
			menuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory menuFactory = GlobalMenuFactory.instance;
		if( menuFactory != null )
		{
			menuFactory.SetSlideMenuTextId("quest_scroll_04");
		}
	}

	/// <summary>
	/// A number of 0 or less uses the bare enum name; a positive number appends a suffix, e.g.
	/// (QuestChapterList, 2) gives "QuestChapterList_2". Missing keys are ignored.
	/// </summary>
	public void ShowPrefab(PrefabName name, int PrefabNumber=0)
	{
		string prefabName = name.ToString();
		if( 0 < PrefabNumber )
		{
			prefabName = prefabName + "_" + PrefabNumber.ToString();
		}

		if( PartsRootDictionary.ContainsKey(prefabName) )
		{
			PartsRootDictionary[prefabName].SetActive(true);
			PartsRootDictionary[prefabName].PlaySpritesAnimation();
		}
	}

	public void HidePrefab(PrefabName name, int PrefabNumber=0)
	{
		string prefabName = name.ToString();
		if( 0 < PrefabNumber )
		{
			prefabName = prefabName + "_" + PrefabNumber.ToString();
		}

		if( PartsRootDictionary.ContainsKey(prefabName) )
		{
			PartsRootDictionary[prefabName].SetActive(false);
		}
	}
	
	
	public void SetSlideObject()
	{
		// A new slide manager component is added on each call. Boards are registered from the last
		// index down to 1.
		SlideManager = gameObject.AddComponent<MirabexUISlideManager>();
		for(int index=QuestNum;1<=index;--index)
		{
			string prefabName = ScreenEventQuestChapterList.PrefabName.QuestChapterList+"_"+index.ToString();
			if( PartsRootDictionary.ContainsKey(prefabName) )
			{
				SlideManager.SetSlideObject(PartsRootDictionary[prefabName].gameObject);
			}
		}
		SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		SlideManager.ListStartPosition = LIST_START_POSITION;
		SlideManager.ListEndPosition = LIST_END_POSITION;
		SlideManager.canSlide = CheckCanSlide();

	}


	public bool CheckCanSlide()
	{
		// Uses the same ratio as FuncInitialize, so sliding and the scrollbar go together. With
		// one or more chapters it reads "QuestChapterList_1" through the indexer, which throws if
		// that board is missing.
		if(QuestNum<1)
		{
			return false;
		}
		string name = PrefabName.QuestChapterList+"_1";
		Vector3 boardSize = PartsRootDictionary[name].GetUIParts("ListBoard").GetPartsSize();
		float padding = LIST_OFFSET-boardSize.y;
		float calcSize = (padding*(QuestNum-1))+(boardSize.y*(QuestNum-1));
		float bar_size = (LIST_START_POSITION-LIST_END_POSITION+boardSize.y/2f)/calcSize;
		if(1f<=bar_size)
		{
			return false;
		}
		return true;
	}
	

	/// <summary>
	/// Runs after SetTopMenuButtonVisible has hidden these objects, so in FuncInitialize's order
	/// they end up visible.
	/// </summary>
	public void SetTopMenuSwitchButton()
	{
		string name = AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey(name) )
		{
			// ボタンのアクティブ、非アクティブ切替
			PartsRootDictionary[name].SetActiveSpecifiedObject( "SystemButton", true );
			PartsRootDictionary[name].SetActiveSpecifiedObject( "SystemButtonBg", true );

			// デリゲート
			GarbezaUICommonButton buttonCom = PartsRootDictionary[name].GetButtonComponent( "SystemButton" );
			if( buttonCom != null )
			{
				buttonCom.OnTapDelegate = TappedTopMenuSwitchButton;
			}
		}
	}

	public void TappedTopMenuSwitchButton( GameObject obj )
	{
		Toolbox.UIManager.SetNextScreen( "ScreenQuestChapterList", DestroyUIPrefabInstance );
	}

	public void SetTopMenuSwitchButtonText()
	{
		string name = AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey(name) )
		{
			PartsRootDictionary[name].SetActiveSpecifiedObject( "SystemButtonText", true );
			PartsRootDictionary[name].SetChildTextId( "SystemButtonText", "screen_eventquestchapterlist01");
		}
	}

	public void SetTopMenuButtonVisible()
	{
		string name = AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey(name) )
		{
			// ボタンのアクティブ、非アクティブ切替
			PartsRootDictionary[name].SetActiveSpecifiedObject( "SystemButton", false );
			PartsRootDictionary[name].SetActiveSpecifiedObject( "SystemButtonBg", false );
		}
	}

	public void SetTopMenuButtonText()
	{
		string name = AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey(name) )
		{
			PartsRootDictionary[name].SetChildTextId( "TitleText", "screen_eventquestchapterlist_title01");
		}
	}
	//戻るボタン
	public void SetTopMenuBackButton()
	{
		string name = AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey(name) )
		{
			// デリゲート
			GarbezaUICommonButton buttonCom = PartsRootDictionary[name].GetButtonComponent( "BackButton" );
			if( buttonCom != null )
			{
				buttonCom.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	//戻るボタンを押したら通常クエスト画面へ
	public void TappedTopMenuBackButton( GameObject gameObject )
	{
		Toolbox.UIManager.SetNextScreen( "ScreenQuestTop", DestroyUIPrefabInstance );
	}

	public void ShowQuest()
	{
		// Board y is LIST_START_POSITION-LIST_OFFSET*(QuestNum-index). With 3 chapters, board 3 is
		// at 200 and board 1 at -80, so the highest index is on top.
		for(int index=QuestNum;1<=index;--index)
		{
			string name = PrefabName.QuestChapterList+"_"+index.ToString();
			if( PartsRootDictionary.ContainsKey(name) )
			{
				PartsRootDictionary[name].transform.localPosition = new Vector2(0f,LIST_START_POSITION-(LIST_OFFSET*(QuestNum-1-(index-1))));
				PartsRootDictionary[name].SetChildText( "ListBoardText1", QuestList[index].ChapterName);
				// An empty comment leaves the prefab's own ListBoardText2 text in place.
				if(QuestList[index].Comment!=string.Empty)
				{
					PartsRootDictionary[name].SetChildText( "ListBoardText2", QuestList[index].Comment);
				}
				QuestProgressType progressType = QuestList[index].GetQuestProgressType();
				switch(progressType)
				{
				case QuestProgressType.Clear:
					// 未チェック & クリアしているもの
					PartsRootDictionary[name].GetUIParts("ListBoardNew").Sprite.spriteName = "list_clear";
					break;
					
				case QuestProgressType.Checked:
					// チェック済み
					PartsRootDictionary[name].SetActiveSpecifiedObject("ListBoardNew", false);
					break;
					
				case QuestProgressType.New:
					// 未チェックのもの
					PartsRootDictionary[name].GetUIParts("ListBoardNew").Sprite.spriteName = "list_new";
					break;
					
				// Other progress types leave ListBoardNew as the prefab has it.
				default: break;
				}

				// 各クエストの情報ボタン
				GarbezaUICommonButton listBtn = PartsRootDictionary[name].GetButtonComponent( "ListBoard" );
				if( listBtn != null )
				{
					listBtn.OnTapDelegate = TappedQuestList;
				}


				// レイド情報があれば更新する
				UserRaidInfo raidInfo = Mirabex.Data.DataRaidEventInfo.MyRaidInfo;

				if( raidInfo != null )
				{
					QuestParamUnit raidQuestParam = Mirabex.Data.Static.EventQuestParam.QuestParamListNumber[(QuestId)raidInfo.QuestId];
					if(QuestList[index].ChapterId==raidQuestParam.ChapterId)
					{
						// Stays empty when the raid has no boss parameters.
						string bossName = string.Empty;
						
						BossParam raidBoss = raidInfo.GetRaidBossParam();
						if( raidBoss != null)
						{
							bossName = raidBoss.Name;
						}
						PartsRootDictionary[name].SetChildText( "ListBoardText2",
						                                      string.Format(Toolbox.SystemText.Get("screen_eventquestchapterlist02"),
						                                                    bossName,
						                                                    raidInfo.Level,
						                                                    raidInfo.GetTimeText())
						                                      );
					}
				}

				// Each board is activated only after its texts, badge and button are set.
				PartsRootDictionary[name].SetActive(true);
			}
		}
	}

	/// <summary>
	/// 各クエストの情報ボタンのタップを検知(選択したクエストのチャプターのリストへ遷移)
	/// </summary>
	/// <param name="obj"></param>
	private void TappedQuestList(GameObject obj)
	{
		// The tapped button must be a direct child of its parts root. The root's name goes through
		// ExtractNameToInt, and the result is used as the QuestList key.
		MirabexUIPartsRootManager partsObj = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if( partsObj != null )
		{
			int num = MirabexUIUtility.ExtractNameToInt( partsObj.GetName() );
			int chapterId = (int)QuestList[num].ChapterId;		// enum型をint型にキャストする
			// The chapter id is stored in UserStatus before the screen change is requested.
			Mirabex.Data.UserStatus.SelectQuestChapterId = chapterId;
			Toolbox.UIManager.SetNextScreen( "ScreenEventQuestList", DestroyUIPrefabInstance );
		}
	}

	/// <summary>
	/// 現在開催中のイベントクエストの残り時間を更新
	/// </summary>
	private void ShowRealTimeQuestRemainingTime()
	{
		// Writes only ListBoardText3, so it never overwrites the comment or raid text in
		// ListBoardText2.
		for(int index=QuestNum;1<=index;--index)
		{
			string name = PrefabName.QuestChapterList+"_"+index.ToString();
			if( PartsRootDictionary.ContainsKey(name) )
			{
				string comment = QuestList[index].GetRemainingTimeComment();
				PartsRootDictionary[name].SetChildText("ListBoardText3", comment);
			}
		}
	}

	//ここに毎フレーム呼ばれてほしい処理を書く
	public override bool FuncExec()
	{
		// 残り時間の表示を更新
		ShowRealTimeQuestRemainingTime();

		// Always reports success, as FuncInitialize does.
		return true;
	}
}
