/*
 * Builds and runs the stage list for the chapter the user picked. It loads the playable stages,
 * creates one row prefab per visible stage plus a tap blocker, and fills each row's texts,
 * progress badge and mission bonus icon. It then stacks the rows for vertical sliding and adds a
 * scrollbar when they overflow. FuncInitialize sets the call order: prefabs are created, the
 * scene's attached parts roots are collected into PartsRootDictionary, header buttons are wired,
 * missions are indexed, and rows are laid out and registered. Tapping a row checks stamina, then
 * either leaves for another screen or opens a dialog held in staminaBox. Every screen change here
 * either passes DestroyUIPrefabInstance as cleanup or calls it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenQuestList : ScreenControllerBase
{
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle
	}

	public enum PrefabName
	{
		QuestList,
		TapBlocker
	}

	/// <summary>
	/// Prefix joined with a mission parts' picture id to form the bonus icon sprite name in
	/// ShowQuest.
	/// </summary>
	private const string ITEM_NAME = "item_S_";

	/// <summary>
	/// Sprite used as the bonus icon when a mission rewards an orb rather than parts.
	/// </summary>
	private const string ORB_NAME = "item_S_17";

	private bool isInit;

	public const float EXP_GAUGE_FRAME = 99f;

	public const float STAMINA_GAUGE_FRAME = 99f;

	public const float BOTTOM_TEXT_SLIDE_SPEED = 1f;

	/// <summary>
	/// Rows to show. It equals QuestList.Count, or one less when the ending-only stage is held back
	/// (see SetPrefabInitParams). It drives prefab count, layout, slide registration and the
	/// scrollbar math.
	/// </summary>
	private int QuestNum;

	private GameObject anchorObj;

	/// <summary>
	/// Keys are a prefab name, suffixed "_N" for numbered rows (e.g. "QuestList_3"), or an attached
	/// prefab's scene key such as "HomeTitle".
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	/// <summary>
	/// Per prefab, the float parameters handed to MirabexUIUtility.CreateUIPrefabInstance; the
	/// QuestList entry carries the row count under "num".
	/// </summary>
	private Dictionary<ScreenQuestList.PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<ScreenQuestList.PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// Expected to be keyed 1..Count by stage number, since CheckOpeningEnding and ShowQuest index
	/// it with (QuestStageId)i for each i in that range.
	/// </summary>
	private Dictionary<QuestStageId, QuestParamUnit> QuestList = new Dictionary<QuestStageId, QuestParamUnit>();

	/// <summary>
	/// Stage to the first active quest mission for it; built by MakeMissionDictionary and read by
	/// ShowQuest.
	/// </summary>
	private Dictionary<QuestStageId, Mission> missionDictionary = new Dictionary<QuestStageId, Mission>();

	/// <summary>
	/// The stamina dialog currently open; each Create*Window method overwrites it and the tap
	/// handlers destroy it.
	/// </summary>
	private MirabexCommonMessageBox staminaBox;

	private readonly float LIST_START_POSITION = 200f;

	/// <summary>
	/// Bottom of the slide area; it moves down by the extra screen height, so taller screens show
	/// more rows before sliding is needed.
	/// </summary>
	private readonly float LIST_END_POSITION = -200f - GarbezaUIResolution.differenceScreenHeight;

	/// <summary>
	/// Vertical distance between neighbouring rows.
	/// </summary>
	private readonly float LIST_OFFSET = 140f;

	public List<float> speedList = new List<float>();

	public MirabexUISlideManager SlideManager;

	/// <summary>
	/// Stage numbers set by CheckOpeningEnding; -1 means none, and checks use &gt; 0 because stage
	/// numbers start at 1.
	/// </summary>
	private int OnlyOpeningId = -1;

	private int OnlyEndingId = -1;

	private int WithEndingId = -1;

	/// <summary>
	/// Classifies stages by their story ids. A zero-stamina stage with an opening story is
	/// opening-only. A stage with a post-boss story is ending-only when it costs no stamina, and
	/// otherwise carries its ending. When several stages qualify, the highest number wins because
	/// later iterations overwrite.
	/// </summary>
	private void CheckOpeningEnding()
	{
		for (int i = 1; i <= QuestList.Count; i++)
		{
			QuestParamUnit questParamUnit = QuestList[(QuestStageId)i];
			if (questParamUnit.StoryIdStart > StoryId.NONE && questParamUnit.NeedStamina == 0)
			{
				OnlyOpeningId = i;
				Debug.LogWarning((object)("OnlyOpeningId=" + i));
			}
			if (questParamUnit.StoryIdBossAfter > StoryId.NONE)
			{
				if (questParamUnit.NeedStamina == 0)
				{
					OnlyEndingId = i;
					Debug.LogWarning((object)("OnlyEndingId=" + i));
				}
				else
				{
					WithEndingId = i;
					Debug.LogWarning((object)("WithEndingId=" + i));
				}
			}
		}
	}

	public void SetPrefabInitParams()
	{
		QuestList = Mirabex.Data.Static.QuestParam.getPlayableQuestParamDicByChapterId((ChapterId)Mirabex.Data.UserStatus.SelectQuestChapterId);
		CheckOpeningEnding();
		QuestNum = QuestList.Count;
		// When the chapter has both an ending-only stage and a stage carrying its ending, and the
		// latter is not cleared, one row is dropped. Example: 5 stages, with-ending stage 4
		// uncleared, ending-only stage 5 gives QuestNum 4, so only rows 1..4 are laid out.
		if (OnlyEndingId > 0 && WithEndingId > 0 && QuestList[(QuestStageId)WithEndingId].GetQuestProgressType() != QuestProgressType.Clear)
		{
			QuestNum--;
		}
		// Add throws on an existing key, so this runs once per fresh PartsRootInitInfo;
		// DestroyUIPrefabInstance replaces the dictionaries so a later init can add again.
		PartsRootInitInfo.Add(ScreenQuestList.PrefabName.QuestList, new Dictionary<string, float>
		{
			{
				"num",
				(float)QuestNum
			}
		});
		PartsRootInitInfo.Add(ScreenQuestList.PrefabName.TapBlocker, new Dictionary<string, float>());
	}

	public override bool FuncInitialize()
	{
		// Also loads QuestList and QuestNum, which every later step relies on.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetTopMenuBackButton();
		SetTopMenuButtonText();
		SetTopMenuSwitchButton();
		SetTopMenuSwitchButtonText();
		// Missions must be indexed before ShowQuest reads them. SetSlideObject must create
		// SlideManager before the scrollbar below hooks its scrollRate.
		MakeMissionDictionary();
		ShowQuest();
		SetSlideObject();
		string key = ScreenQuestList.PrefabName.QuestList + "_1";
		if (PartsRootDictionary.ContainsKey(key) && 0 < QuestNum)
		{
			// With board height h and N rows, calcSize reduces to LIST_OFFSET*(N-1), the travel
			// from top row to bottom row. barSizeRate is the visible span (LIST_START_POSITION -
			// LIST_END_POSITION + h/2) over that travel. Example: h 120, no extra screen height, N
			// 6 gives calcSize 700, span 460 and rate about 0.66, so a scrollbar is added. With N
			// 1, calcSize is 0 and the float division gives infinity, so no scrollbar is added.
			Vector3 vector = (Vector3)PartsRootDictionary[key].GetUIParts("ListBoard").GetPartsSize();
			float num = LIST_START_POSITION + vector.y / 2f;
			float num2 = LIST_OFFSET - vector.y;
			float calcSize = num2 * (float)(QuestNum - 1) + vector.y * (float)(QuestNum - 1);
			float barSizeRate = (LIST_START_POSITION - LIST_END_POSITION + vector.y / 2f) / calcSize;
			// A rate of 1 or more means all rows fit, the same case in which CheckCanSlide returns
			// false.
			if (barSizeRate < 1f)
			{
				GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
				if (panel != null)
				{
					anchorObj = GarbezaUIUtility.AddChild(panel);
					// Anchored to the top of the GUI panel; runOnlyOnce positions it a single
					// time.
					UIAnchor uIAnchor = anchorObj.AddComponent<UIAnchor>();
					uIAnchor.side = UIAnchor.Side.Top;
					uIAnchor.runOnlyOnce = true;
					MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj);
					Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject);
					// x 280 places the bar to the side of the rows; y follows num (top row
					// position plus half the board height) shifted down by 480 in the anchor's
					// frame.
					scrollBar.transform.localPosition = new Vector3(280f, num - 480f, 0f);
					// Track length is the visible span plus a full board height; the thumb is that
					// length scaled by barSizeRate, both truncated to int.
					scrollBar.SetBarSize((int)(LIST_START_POSITION - LIST_END_POSITION + vector.y), (int)((LIST_START_POSITION - LIST_END_POSITION + vector.y) * barSizeRate));
					SlideManager.scrollRate = delegate(float pos)
					{
						// Slide position becomes a 0..1 rate over the scrollable distance,
						// calcSize minus the span. Example: calcSize 700 with span 400 leaves 300,
						// so pos 150 gives 0.5; values outside the range are clamped.
						float num4 = calcSize - (LIST_START_POSITION - LIST_END_POSITION);
						float value = pos / num4;
						value = Mathf.Clamp(value, 0f, 1f);
						scrollBar.SetRate(value);
					};
					Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
				}
			}
		}
		Mirabex.Data.UserStatus.IsSelectQuestEvent = false;
		// IsInit reports true only after every step above has run.
		isInit = true;
		return true;
	}

	public bool IsInit()
	{
		return isInit;
	}

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		foreach (ScreenQuestList.PrefabName item in PartsRootInitInfo.Keys.ToArray())
		{
			MirabexUIUtility.CreateUIPrefabInstance(item.ToString(), PartsRootInitInfo[item], PartsRootDictionary, false);
		}
	}

	/// <summary>
	/// Removes the open dialog, stops sliding, and destroys every parts root, created and attached
	/// alike, plus the scrollbar anchor. Fresh dictionaries let FuncInitialize run again without
	/// duplicate-key errors.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		if (staminaBox != null)
		{
			UnityEngine.Object.Destroy(staminaBox.gameObject);
		}
		SlideManager.canSlide = false;
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> item in PartsRootDictionary)
		{
			item.Value.DestroyUIObject();
		}
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<ScreenQuestList.PrefabName, Dictionary<string, float>>();
		if (anchorObj != null)
		{
			UnityEngine.Object.Destroy(anchorObj);
		}
	}

	/// <summary>
	/// Collects parts roots of prefabs already placed under "ScreenQuestList_screen", keyed by
	/// their scene-config key; the HomeTitle header lookups depend on this. It returns quietly if
	/// the scene object or its config is missing. Add throws if a key is already present.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject gameObject = GameObject.Find("ScreenQuestList_screen");
		if (!(gameObject != null))
		{
			return;
		}
		GarbezaSceneConfig component = gameObject.GetComponent<GarbezaSceneConfig>();
		if (!(component != null))
		{
			return;
		}
		foreach (KeyValuePair<string, GameObject> objList in component.objLists)
		{
			Transform transform = GarbezaUIUtility.FindChildRecursively(objList.Value.transform, "PartsRoot");
			if (transform != null)
			{
				MirabexUIPartsRootManager component2 = transform.GetComponent<MirabexUIPartsRootManager>();
				if (component2 != null)
				{
					component2.StartUpInit(true);
					PartsRootDictionary.Add(objList.Key, component2);
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory instance = GlobalMenuFactory.instance;
		if (instance != null)
		{
			instance.ButtonTappedDelegate = DestroyUIPrefabInstance;
			instance.ShowGlobalMenu();
		}
	}

	/// <summary>
	/// PrefabNumber 0 addresses the unnumbered prefab; a positive value selects a row, e.g.
	/// (QuestList, 2) gives "QuestList_2". Unknown keys are ignored.
	/// </summary>
	public void ShowPrefab(ScreenQuestList.PrefabName name, int PrefabNumber = 0)
	{
		string key = name.ToString();
		if (0 < PrefabNumber)
		{
			key = key + "_" + PrefabNumber;
		}
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetActive(true);
			PartsRootDictionary[key].PlaySpritesAnimation(false);
		}
	}

	/// <summary>
	/// Same key rule as ShowPrefab; it only deactivates, without replaying sprite animations.
	/// </summary>
	public void HidePrefab(ScreenQuestList.PrefabName name, int PrefabNumber = 0)
	{
		string key = name.ToString();
		if (0 < PrefabNumber)
		{
			key = key + "_" + PrefabNumber;
		}
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetActive(false);
		}
	}

	/// <summary>
	/// Adds the slide manager to this object and registers rows from the top (QuestNum) down to 1,
	/// the same order ShowQuest uses for layout. Sliding is enabled only when the rows overflow.
	/// </summary>
	public void SetSlideObject()
	{
		SlideManager = base.gameObject.AddComponent<MirabexUISlideManager>();
		for (int num = QuestNum; 1 <= num; num--)
		{
			string key = ScreenQuestList.PrefabName.QuestList + "_" + num;
			if (PartsRootDictionary.ContainsKey(key))
			{
				SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);
			}
		}
		SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		SlideManager.ListStartPosition = LIST_START_POSITION;
		SlideManager.ListEndPosition = LIST_END_POSITION;
		SlideManager.canSlide = CheckCanSlide();
	}

	/// <summary>
	/// Same geometry as the scrollbar check in FuncInitialize; true only when span over travel is
	/// below 1. It indexes "QuestList_1" without ContainsKey, so that row must exist whenever
	/// QuestNum is at least 1.
	/// </summary>
	public bool CheckCanSlide()
	{
		if (QuestNum < 1)
		{
			return false;
		}
		string key = ScreenQuestList.PrefabName.QuestList + "_1";
		Vector3 vector = (Vector3)PartsRootDictionary[key].GetUIParts("ListBoard").GetPartsSize();
		float num = LIST_OFFSET - vector.y;
		float num2 = num * (float)(QuestNum - 1) + vector.y * (float)(QuestNum - 1);
		float num3 = (LIST_START_POSITION - LIST_END_POSITION + vector.y / 2f) / num2;
		if (1f <= num3)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shows the header system button and routes its tap to the event chapter list.
	/// </summary>
	public void SetTopMenuSwitchButton()
	{
		string key = ScreenQuestList.AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", true);
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", true);
			GarbezaUICommonButton buttonComponent = PartsRootDictionary[key].GetButtonComponent("SystemButton");
			if (buttonComponent != null)
			{
				buttonComponent.OnTapDelegate = TappedTopMenuSwitchButton;
			}
		}
	}

	public void TappedTopMenuSwitchButton(GameObject obj)
	{
		Toolbox.UIManager.SetNextScreen("ScreenEventQuestChapterList", DestroyUIPrefabInstance, null, false, true);
	}

	/// <summary>
	/// Labels the system button and swaps its sprite; it is visible only after
	/// SetTopMenuSwitchButton has activated it.
	/// </summary>
	public void SetTopMenuSwitchButtonText()
	{
		string key = ScreenQuestList.AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonText", true);
			PartsRootDictionary[key].SetChildTextId("SystemButtonText", "screen_questlist01");
			PartsRootDictionary[key].GetUIParts("SystemButton").Sprite.spriteName = "system_button_ev";
		}
	}

	public void SetTopMenuButtonText()
	{
		string key = ScreenQuestList.AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetChildTextId("TitleText", "screen_questlist_title01");
		}
	}

	public void SetTopMenuBackButton()
	{
		string key = ScreenQuestList.AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton buttonComponent = PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (buttonComponent != null)
			{
				buttonComponent.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	/// <summary>
	/// Rebinds the header back button to close the stamina dialog, so while a dialog is open, back
	/// cancels instead of leaving; TappedButtonCancel restores the normal action.
	/// </summary>
	public void SetTopCancelButton()
	{
		string key = ScreenQuestList.AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton buttonComponent = PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (buttonComponent != null)
			{
				buttonComponent.OnTapDelegate = TappedButtonCancel;
			}
		}
	}

	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		Toolbox.UIManager.SetNextScreen("ScreenQuestChapterList", DestroyUIPrefabInstance, null, false, true);
	}

	/// <summary>
	/// Undoes what TappedQuestList set up: closes the dialog, restores back navigation and lifts
	/// the tap blocker.
	/// </summary>
	private void TappedButtonCancel(GameObject obj)
	{
		if (staminaBox != null)
		{
			UnityEngine.Object.DestroyObject(staminaBox.gameObject);
		}
		SetTopMenuBackButton();
		EnableScreenBlocker(false);
	}

	public void ShowQuest()
	{
		// Walks rows top-down; missing row keys are skipped.
		for (int num = QuestNum; 1 <= num; num--)
		{
			string key = ScreenQuestList.PrefabName.QuestList + "_" + num;
			if (!PartsRootDictionary.ContainsKey(key))
			{
				continue;
			}
			// The highest stage sits at LIST_START_POSITION and each lower stage one LIST_OFFSET
			// further down. Example with QuestNum 3: stage 3 at 200, stage 2 at 60, stage 1 at
			// -80.
			PartsRootDictionary[key].transform.localPosition = new Vector2(0f, LIST_START_POSITION - LIST_OFFSET * (float)(QuestNum - 1 - (num - 1)));
			PartsRootDictionary[key].SetChildText("ListBoardText1", QuestList[(QuestStageId)num].StageName);
			// Opening-only and ending-only stages show no stamina cost or battle count.
			if (num != OnlyOpeningId && num != OnlyEndingId)
			{
				PartsRootDictionary[key].SetChildText("ListBoardText3", string.Format(Toolbox.SystemText.Get("screen_questlist02"), QuestList[(QuestStageId)num].NeedStamina));
				PartsRootDictionary[key].SetChildText("ListBoardText4", string.Format(Toolbox.SystemText.Get("screen_questlist03"), QuestList[(QuestStageId)num].BattleCount));
			}
			else
			{
				PartsRootDictionary[key].SetChildText("ListBoardText3", string.Empty);
				PartsRootDictionary[key].SetChildText("ListBoardText4", string.Empty);
			}
			// Missions are matched by the stage's StageId from the quest data, not by the row
			// number.
			if (missionDictionary.ContainsKey(QuestList[(QuestStageId)num].StageId))
			{
				Mission mission = missionDictionary[QuestList[(QuestStageId)num].StageId];
				PartsRootDictionary[key].SetChildTextId("ListBoardText2", "screen_questlist04");
				// Parts rewards are checked before orbs; a mission that is neither keeps the label
				// and the prefab's default icon.
				if (mission.GetPartsParam() != null)
				{
					string pic = ITEM_NAME + mission.GetPartsParam().GetPicId();
					PartsRootDictionary[key].GetUIParts()["BonusObject"].Sprite.spriteName = pic;
					PartsRootDictionary[key].GetUIParts()["BonusObject"].Sprite.MakePixelPerfect();
				}
				else if (mission.IsOrb())
				{
					string spriteName = ORB_NAME;
					PartsRootDictionary[key].GetUIParts()["BonusObject"].Sprite.spriteName = spriteName;
					PartsRootDictionary[key].GetUIParts()["BonusObject"].Sprite.MakePixelPerfect();
				}
			}
			else
			{
				PartsRootDictionary[key].SetActiveSpecifiedObject("ListBoardText2", false);
				PartsRootDictionary[key].SetActiveSpecifiedObject("BonusObject", false);
			}
			// Clear and New swap the badge sprite, Checked hides it, and other progress values
			// leave the badge as the prefab has it. Story-only stages hide the badge and use the
			// alternative board sprite.
			if (num != OnlyOpeningId && num != OnlyEndingId)
			{
				switch (QuestList[(QuestStageId)num].GetQuestProgressType())
				{
				case QuestProgressType.Clear:
					PartsRootDictionary[key].GetUIParts("ListBoardNew").Sprite.spriteName = "list_clear";
					break;
				case QuestProgressType.Checked:
					PartsRootDictionary[key].SetActiveSpecifiedObject("ListBoardNew", false);
					break;
				case QuestProgressType.New:
					PartsRootDictionary[key].GetUIParts("ListBoardNew").Sprite.spriteName = "list_new";
					break;
				}
			}
			else
			{
				PartsRootDictionary[key].SetActiveSpecifiedObject("ListBoardNew", false);
				PartsRootDictionary[key].GetUIParts("ListBoard").Sprite.spriteName = "list_board2";
			}
			GarbezaUICommonButton buttonComponent = PartsRootDictionary[key].GetButtonComponent("ListBoard");
			if (buttonComponent != null)
			{
				buttonComponent.OnTapDelegate = TappedQuestList;
			}
			// The ending-only row is activated only when there is no with-ending stage or that
			// stage is cleared; otherwise it keeps the prefab's active state.
			if (num != OnlyEndingId || WithEndingId <= 0 || QuestList[(QuestStageId)WithEndingId].GetQuestProgressType() == QuestProgressType.Clear)
			{
				PartsRootDictionary[key].SetActive(true);
			}
		}
	}

	/// <summary>
	/// obj is the row's ListBoard button; its parent holds the row's parts root, whose name gives
	/// the stage number used to index QuestList.
	/// </summary>
	private void TappedQuestList(GameObject obj)
	{
		if (IsStamina(obj))
		{
			MirabexUIPartsRootManager component = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
			if (component != null)
			{
				int index = MirabexUIUtility.ExtractNameToInt(component.GetName());
				QuestId id = QuestList[(QuestStageId)index].Id;
				Mirabex.Data.UserStatus.SelectQuestId = id;
				// Multi-play goes straight to the deck screen; teardown runs here because no
				// cleanup callback is passed.
				if (Mirabex.Data.UserStatus.IsSelectQuestMulti)
				{
					DestroyUIPrefabInstance();
					Toolbox.UIManager.SetNextScreen("ScreenQuestDeck", null, null, true, false);
					return;
				}
				QuestParamUnit questParam = Mirabex.Data.Static.QuestParam.getQuestParam(id);
				questParam.PreviousProgress = questParam.GetQuestProgressType();
				// Zero-stamina story stages go to a story screen. The opening story is checked
				// first, so a stage with both stories goes to the before-story screen.
				if (questParam.StoryIdStart > StoryId.NONE && questParam.NeedStamina == 0)
				{
					Toolbox.UIManager.SetNextScreen("ScreenBeforeStoryView", DestroyUIPrefabInstance, null, false, true);
				}
				else if (questParam.StoryIdBossAfter > StoryId.NONE && questParam.NeedStamina == 0)
				{
					Toolbox.UIManager.SetNextScreen("ScreenAfterStoryView", DestroyUIPrefabInstance, null, true, false);
				}
				else
				{
					// The helper screen lists what quest/get_helper_list answered, so the helpers are asked for first.
					Toolbox.NetworkManager.Setup(NetworkManager.Type.HelperList, true);
					Toolbox.NetworkManager.SetParam_HelperList();
					// The screen changes only on Success; any other end code leaves this screen in
					// place.
					Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(code => { if (code == NetworkTaskBase.EndCode.Success) Toolbox.UIManager.SetNextScreen("ScreenHelperList", DestroyUIPrefabInstance, null, false, true); }));
				}
			}
		}
		else if (!IsStaminaLimit(obj))
		{
			// Cost above the maximum can never be met, so a notice with one close button appears;
			// otherwise the recovery dialog opens. Either way the tap blocker goes on and back
			// becomes cancel.
			CreateStaminaLimitWindow();
			SetTopCancelButton();
			EnableScreenBlocker(true);
		}
		else
		{
			CreateStaminaWindow();
			SetTopCancelButton();
			EnableScreenBlocker(true);
		}
	}

	/// <summary>
	/// Compares GetStaminaCalc with the stage cost; a button whose parent has no parts root counts
	/// as having enough.
	/// </summary>
	private bool IsStamina(GameObject obj)
	{
		MirabexUIPartsRootManager component = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if (component != null)
		{
			int param = MirabexUIUtility.ExtractNameToInt(component.GetName());
			QuestId id = QuestList[(QuestStageId)param].Id;
			QuestParamUnit questParam = Mirabex.Data.Static.QuestParam.getQuestParam(id);
			if (Mirabex.Data.UserStatus.GetStaminaCalc() < questParam.NeedStamina)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// False only when the cost exceeds StaminaMax; the same no-parts-root fallback returns true.
	/// </summary>
	private bool IsStaminaLimit(GameObject obj)
	{
		MirabexUIPartsRootManager component = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if (component != null)
		{
			int param = MirabexUIUtility.ExtractNameToInt(component.GetName());
			QuestId id = QuestList[(QuestStageId)param].Id;
			QuestParamUnit questParam = Mirabex.Data.Static.QuestParam.getQuestParam(id);
			if (Mirabex.Data.UserStatus.StaminaMax < questParam.NeedStamina)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reuses an open "StaminaStartWindow" by resetting its buttons, or else creates one on the
	/// FrontGUI panel. The first button closes it and the second runs CheckStaminaRecovery. The
	/// other Create*Window methods follow this find-or-create pattern with their own object names.
	/// </summary>
	public void CreateStaminaWindow()
	{
		GameObject gameObject = GameObject.Find("StaminaStartWindow");
		if (gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", panel);
			if (staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item = default(MirabexCommonMessageBox.MirabexMessageButtonState);
				string text = Toolbox.SystemText.Get("lbl_shop_0001");
				item.buttonText = "lbl_btn_0001";
				item.buttonTap = TapWindowDestroy;
				list.Add(item);
				item.buttonText = "lbl_btn_0000";
				item.buttonTap = CheckStaminaRecovery;
				list.Add(item);
				staminaBox.SetMessageBoxTitleFromID("lbl_shop_0007");
				staminaBox.SetMessageBoxMessageFromText(text);
				staminaBox.SetMessageBoxButtonFromID(list.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if (staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// Shares the object name "StaminaStartWindow" with CreateStaminaWindow, so an open one of
	/// either kind is reused with only its buttons reset, keeping its text.
	/// </summary>
	public void CreateStaminaLimitWindow()
	{
		GameObject gameObject = GameObject.Find("StaminaStartWindow");
		if (gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", panel);
			if (staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item = default(MirabexCommonMessageBox.MirabexMessageButtonState);
				string text = Toolbox.SystemText.Get("lbl_mission_0003");
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = TapWindowDestroy;
				list.Add(item);
				staminaBox.SetMessageBoxTitleFromID("lbl_mission_0002");
				staminaBox.SetMessageBoxMessageFromText(text);
				staminaBox.SetMessageBoxButtonFromID(list.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if (staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// After closing the dialog it picks the next one. Full stamina shows the max notice, and zero
	/// orbs the no-stone notice. Otherwise a ShopStaminaMax request runs, and its completion opens
	/// the recovery message. The tap blocker stays on through this chain until TapWindowDestroy.
	/// </summary>
	public void CheckStaminaRecovery(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if (staminaBox != null)
		{
			UnityEngine.Object.Destroy(staminaBox.gameObject);
		}
		int orbNum = Mirabex.Data.UserStatus.GetOrbNum();
		int stamina = Mirabex.Data.UserStatus.Stamina;
		int staminaMax = Mirabex.Data.UserStatus.StaminaMax;
		if (stamina >= staminaMax)
		{
			CreateStaminaMaxWindow();
		}
		else if (orbNum <= 0)
		{
			CreateNoExistStoneWindow();
		}
		else if ((bool)Toolbox.NetworkManager)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopStaminaMax, true);
			Toolbox.NetworkManager.SetParam_ShopStaminaMax();
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateStaminaRecoveryWindow));
		}
	}

	public void CreateStaminaMaxWindow()
	{
		GameObject gameObject = GameObject.Find("StaminaMaxWindow");
		if (gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaMaxWindow", panel);
			if (staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item = default(MirabexCommonMessageBox.MirabexMessageButtonState);
				string text = Toolbox.SystemText.Get("lbl_shop_0002");
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = TapWindowDestroy;
				list.Add(item);
				staminaBox.SetMessageBoxMessageFromText(text);
				staminaBox.SetMessageBoxButtonFromID(list.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if (staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// endCode is not read, so the same message appears whatever the request returned.
	/// </summary>
	public void CreateStaminaRecoveryWindow(NetworkTaskBase.EndCode endCode)
	{
		GameObject gameObject = GameObject.Find("StaminaRecovery");
		if (gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaRecovery", panel);
			if (staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item = default(MirabexCommonMessageBox.MirabexMessageButtonState);
				string text = Toolbox.SystemText.Get("lbl_shop_0003");
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = TapWindowDestroy;
				list.Add(item);
				staminaBox.SetMessageBoxMessageFromText(text);
				staminaBox.SetMessageBoxButtonFromID(list.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if (staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the object can still be passed to
	/// RemoveFadeParts right after.
	/// </summary>
	public void TapWindowDestroy(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if (staminaBox != null)
		{
			UnityEngine.Object.Destroy(staminaBox.gameObject);
			Toolbox.ScreenSlideManager.RemoveFadeParts(staminaBox.gameObject);
		}
		EnableScreenBlocker(false);
	}

	public void TapGoItemMenu(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if (staminaBox != null)
		{
			UnityEngine.Object.Destroy(staminaBox.gameObject);
			Toolbox.ScreenSlideManager.RemoveFadeParts(staminaBox.gameObject);
		}
		EnableScreenBlocker(false);
		GoItemMenu();
	}

	/// <summary>
	/// The name passed to Find and to creation must match for the reuse path to work. Its only
	/// button leads to GoItemMenu through TapGoItemMenu.
	/// </summary>
	public void CreateNoExistStoneWindow()
	{
		GameObject gameObject = GameObject.Find("NoExistStoneWiondow");
		if (gameObject == null)
		{
			GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("NoExistStoneWiondow", panel);
			if (staminaBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState item = default(MirabexCommonMessageBox.MirabexMessageButtonState);
				string text = Toolbox.SystemText.Get("lbl_battle_0005");
				item.buttonText = "lbl_btn_0010";
				item.buttonTap = TapGoItemMenu;
				list.Add(item);
				staminaBox.SetMessageBoxMessageFromText(text);
				staminaBox.SetMessageBoxButtonFromID(list.ToArray());
				staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			staminaBox = gameObject.GetComponent<MirabexCommonMessageBox>();
			if (staminaBox != null)
			{
				staminaBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// Toggles the TapBlocker prefab, which is on while a stamina dialog is open.
	/// </summary>
	public void EnableScreenBlocker(bool enable)
	{
		string key = ScreenQuestList.PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetActive(enable);
		}
	}

	/// <summary>
	/// A pending age check or a positive payment limit routes to the shop menu; otherwise the item
	/// menu opens.
	/// </summary>
	public void GoItemMenu()
	{
		if (staminaBox != null)
		{
			UnityEngine.Object.Destroy(staminaBox.gameObject);
		}
		if (Mirabex.Data.UserStatus.DoCheckAge || Mirabex.Data.UserStatus.PaymentLimit > 0)
		{
			Toolbox.UIManager.SetNextScreen("ScreenShopMenu", DestroyUIPrefabInstance, null, false, true);
		}
		else
		{
			Toolbox.UIManager.SetNextScreen("ScreenItemMenu", DestroyUIPrefabInstance, null, false, true);
		}
	}

	/// <summary>
	/// Keeps only Quest missions in New or Read status and attaches each to the QuestList stage
	/// with the same QuestId. The break stops at the first matching stage, so one mission marks at
	/// most one stage.
	/// </summary>
	private void MakeMissionDictionary()
	{
		missionDictionary = new Dictionary<QuestStageId, Mission>();
		foreach (Mission item in Mirabex.Data.MissionList.List)
		{
			if (item.Type != Mission.MissionType.Quest || (item.Status != Mission.MissionStatus.New && item.Status != Mission.MissionStatus.Read))
			{
				continue;
			}
			foreach (KeyValuePair<QuestStageId, QuestParamUnit> quest in QuestList)
			{
				if (item.QuestId == quest.Value.QuestId)
				{
					// If two active missions map to the same stage, the first one is kept.
					if (!missionDictionary.ContainsKey(quest.Value.StageId))
					{
						missionDictionary.Add(quest.Value.StageId, item);
					}
					break;
				}
			}
		}
	}
}
