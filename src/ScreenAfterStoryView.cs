/*
 * Plays the after-boss story cutscene for the selected quest and then moves to the next screen.
 * FuncInitialize builds the cutscene and prepares the screen's parts roots. FuncStartAnimation
 * waits for the cutscene setup callback before starting the story. When playback finishes, a
 * fade-out sets funcState so FuncExec runs StateDestroy, which tears down and picks the next
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenAfterStoryView : ScreenControllerBase
{
	private const string SCREEN_NAME = "ScreenAfterStoryView";

	public enum AttachedPrefabName
	{
		HomeBg,
	}

	/// <summary>
	/// PartsRoot managers of the screen's attached prefabs, keyed by the scene config's object
	/// keys.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	private Mirabex2DCutscene cutscene;
	/// <summary>
	/// Set by the cutscene setup callback; FuncStartAnimation returns false until then.
	/// </summary>
	private bool bInit;
	private System.Action funcState;

	public override bool FuncInitialize()
	{
		//フェードイン無し
		m_isAutoFadeIn = false;

		SetScreenAttachedPrefabsPartsRoot();

		SetGlobalMenuDelegate();

		GameObject storyDataObject = GarbezaUIUtility.AddChild(this.gameObject);
		storyDataObject.name = "StoryData";
		cutscene = storyDataObject.AddComponent<Mirabex2DCutscene>();
		cutscene.SetupCutscene("StoryData", () =>
		{
			bInit = true;
		});

		PlayBGM("Bgm02");

		QuestId selectQuestID = Mirabex.Data.UserStatus.SelectQuestId;
		QuestParamUnit qp = Mirabex.Data.Static.QuestParam.getQuestParam(selectQuestID);

		return true;
	}

	public override bool FuncStartAnimation()
	{
		if (!bInit)
		{
			return false;
		}

		QuestId selectQuestID = Mirabex.Data.UserStatus.SelectQuestId;
		// Event quests come from the event quest table, others from the normal table; the story
		// played is the quest's after-boss story id.
		QuestParamUnit qp = Mirabex.Data.UserStatus.IsSelectQuestEvent ? Mirabex.Data.Static.EventQuestParam.getQuestParam(selectQuestID) : Mirabex.Data.Static.QuestParam.getQuestParam(selectQuestID);
		int storyId = (int)qp.StoryIdBossAfter;

		cutscene.PlayFinished = new System.Action(PlayFinished);
		// The fade-in starts only when playback starts, since FuncInitialize turns off the
		// automatic one.
		cutscene.PlayStart = () =>
		{
			UI.FadeIn(0.5f, Color.black, "FadeGUI", null);
		};

		cutscene.PlayEvent(storyId.ToString());

		return true;
	}

	public override bool FuncExec()
	{
		if (funcState != null)
		{
			funcState();
		}

		return true;
	}

	/// <summary>
	/// Also wired to global menu button taps, so leaving through the menu tears the prefabs down
	/// too; the dictionary is replaced with a new empty one.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		foreach (var obj in PartsRootDictionary)
		{
			obj.Value.DestroyUIObject();
		}
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	}

	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// Does nothing if the screen root or its scene config is missing, and skips entries
		// without a PartsRoot manager. Dictionary.Add throws on a key already present.
		GameObject partsRootRootObject = GameObject.Find(SCREEN_NAME + "_screen");
		if (partsRootRootObject != null)
		{
			GarbezaSceneConfig sceneConfigRoot = partsRootRootObject.GetComponent<GarbezaSceneConfig>();
			if (sceneConfigRoot != null)
			{
				foreach (KeyValuePair<string, GameObject> obj in sceneConfigRoot.objLists)
				{
					Transform t = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
					if (t != null)
					{
						MirabexUIPartsRootManager singleRootManager = t.GetComponent<MirabexUIPartsRootManager>();
						if (singleRootManager != null)
						{
							singleRootManager.StartUpInit();
							PartsRootDictionary.Add(obj.Key, singleRootManager);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ScreenAfterStoryViewの情報をGlobalMenuFactoryに渡す
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null)
		{
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
			factory.HideGlobalMenu();
		}
	}

	public void PlayFinished()
	{
		UI.FadeOut(0.5f, Color.black, "FadeGUI", delegate
		{
			funcState = StateDestroy;
		});
	}

	private void StateDestroy()
	{
		DestroyUIPrefabInstance();

		cutscene.StopEvent();

		QuestId selectQuestID = Mirabex.Data.UserStatus.SelectQuestId;
		QuestParamUnit qp = Mirabex.Data.UserStatus.IsSelectQuestEvent ? Mirabex.Data.Static.EventQuestParam.getQuestParam(selectQuestID) : Mirabex.Data.Static.QuestParam.getQuestParam(selectQuestID);
		// Quests that cost stamina go to the result screen; otherwise the player returns to the
		// event or normal quest list.
		if (qp.NeedStamina > 0)	// たまに0で進化演出に行くクエストがあるぽぽんな
		{
			Toolbox.UIManager.SetNextScreen("ScreenResult1");
		}
		else if (Mirabex.Data.UserStatus.IsSelectQuestEvent)
		{
			Toolbox.UIManager.SetNextScreen("ScreenEventQuestList", null, null, true);
		}
		else
		{
			Toolbox.UIManager.SetNextScreen("ScreenQuestList", null, null, true);
		}

		funcState = null;
	}
}
