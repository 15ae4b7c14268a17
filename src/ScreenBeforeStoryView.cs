/*
 * Plays the selected quest's opening story cutscene and then moves to the next screen.
 * FuncInitialize gathers the prefab part roots, hides the global menu and starts loading the
 * cutscene, whose completion callback sets bInit. FuncStartAnimation returns false until then, and
 * afterwards plays the event for the quest's StoryIdStart. When playback ends, the fade-out
 * callback puts StateDestroy into funcState, which FuncExec calls each frame. StateDestroy tears
 * down the UI, chooses the next destination and clears funcState so it runs once.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;

public class ScreenBeforeStoryView : ScreenControllerBase
{
	public enum AttachedPrefabName
	{
        HomeBg,
		HomeTitle,
	}

    // 画面名
    private const string SCREEN_NAME = "ScreenBeforeStoryView";

    // ストーリー
    Mirabex2DCutscene cutscene;
    // 初期化フラグ
    bool bInit = false;

    // 進捗
    System.Action funcState;

    // UI用
    Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>  イベント初期化  </summary>
    public override bool FuncInitialize()
    {
        // リソース解放
        Resources.UnloadUnusedAssets();
        // 自動フェードイン
        m_isAutoFadeIn = false;
        // 画面用オブジェクトのセット
        SetScreenAttachedPrefabsPartsRoot();
        // 上部メニュー切り替え
        SetGlobalMenuDelegate();

        // カットシーン
        GameObject obj = GarbezaUIUtility.AddChild(gameObject);
        obj.name = "StoryData";
        cutscene = obj.AddComponent<Mirabex2DCutscene>();
        // Loading finishes later, and FuncStartAnimation keeps returning false until this callback
        // has run.
        cutscene.SetupCutscene("StoryData", () =>
        {
            // 読込完了
            bInit = true;
        });

        // クエストデータ
        QuestId Qid = UserStatus.SelectQuestId;
        QuestParamUnit q = UserStatus.IsSelectQuestEvent ? Static.EventQuestParam.getQuestParam(Qid) : Static.QuestParam.getQuestParam(Qid);
        return true;
    }

    /// <summary>  画面トランジション後処理  </summary>
    public override bool FuncStartAnimation()
    {
        // 初期化確認
        if (!bInit)
        {
            return false;
        }

        QuestId Qid = UserStatus.SelectQuestId;
        QuestParamUnit q = UserStatus.IsSelectQuestEvent ? Static.EventQuestParam.getQuestParam(Qid) : Static.QuestParam.getQuestParam(Qid);

        // クエストデータ
        int sid = (int)q.StoryIdStart;

        // ストーリー再生
        cutscene.PlayFinished = PlayFinished;
        // Fades in over 0.5 seconds when playback begins, since m_isAutoFadeIn was turned off
        // during initialisation.
        cutscene.PlayStart = () =>
        {
            UI.FadeIn(0.5f, Color.black, "FadeGUI");
        };
        // The story id is passed as a decimal string; for example, a StoryIdStart of 12 plays
        // event "12".
        cutscene.PlayEvent(sid.ToString(), true);

        return true;
    }

    /// <summary>  画面更新処理  </summary>
    public override bool FuncExec()
    {
        // 進捗
        if (funcState != null)
        {
            funcState();
        }
        return true;
    }

    /// <summary>  イベント破棄  </summary>
    public void DestroyUIPrefabInstance()
    {
        // 読み込んだプレハブデータの破棄
        foreach (var pair in PartsRootDictionary)
        {
            pair.Value.DestroyUIObject();
        }

        // The dictionary is replaced with a new empty one, so a second call from the back button
        // or StateDestroy finds nothing left to destroy.
        PartsRootDictionary = new Dictionary<string,MirabexUIPartsRootManager>();
    }

    /// <summary>  画面用PartsRootの取得  </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // If the config object or its GarbezaSceneConfig is missing, PartsRootDictionary stays
        // empty.
        var screenAttachedPrefabs = GameObject.Find("ScreenBeforeStoryView_screen");

        if (screenAttachedPrefabs != null)
        {
            GarbezaSceneConfig garbezaSceneConfig = screenAttachedPrefabs.GetComponent<GarbezaSceneConfig>();
            if (garbezaSceneConfig != null)
            {
                foreach (var objList in garbezaSceneConfig.objLists)
                {
                    //実態は処理のヒエラルキーには存在しないが、PartsRootはResouceのPrefabで用意しているのでここで探すのが一番早い（というか無駄に実態作りたくないからここしか無い）
                    var partsRoot = objList.Value.transform.FindChildRecursively("PartsRoot");
                    if (partsRoot != null)
                    {
                        MirabexUIPartsRootManager manager = partsRoot.GetComponent<MirabexUIPartsRootManager>();

                        if (manager != null)
                        {
                            manager.StartUpInit(true);
                            // Dictionary.Add throws on a duplicate key, so objLists keys must be
                            // unique and this method should run once per dictionary.
                            PartsRootDictionary.Add(objList.Key,manager);
                        }
                    }
                }
            }
        }
    }

    /// <summary>  戻るボタンのデリゲート処理  </summary>
    public void SetGlobalMenuDelegate()
    {
        var component = GlobalMenuFactory.instance;

        // Without a global menu instance, neither the back-button delegate nor the hide is
        // applied.
        if (component != null)
        {
            // 戻るボタン
            component.ButtonTappedDelegate = DestroyUIPrefabInstance;
            component.HideGlobalMenu();
        }
    }

    /// <summary> ストーリ再生終了  </summary>
    public void PlayFinished()
    {
        UI.FadeOut(0.5f, Color.black, "FadeGUI", () =>
        {
            funcState = StateDestroy;
        });
    }

    /// <summary> 破棄  </summary>
    void StateDestroy()
    {
        DestroyUIPrefabInstance();

        // ストーリー停止
        cutscene.StopEvent();

        // クエストデータ
        QuestId Qid = UserStatus.SelectQuestId;
        QuestParamUnit q = UserStatus.IsSelectQuestEvent ? Static.EventQuestParam.getQuestParam(Qid) : Static.QuestParam.getQuestParam(Qid);

        // Quests that cost stamina go straight to the Battle scene. Free quests return to the
        // event or normal quest list according to IsSelectQuestEvent; for example, NeedStamina 0
        // on an event quest opens ScreenEventQuestList.
        if (q.NeedStamina > 0)
        {
            // 画面遷移
            Toolbox.SceneManager.ChangeScene("Battle");
        }
        else if (UserStatus.IsSelectQuestEvent)
        {
            // クエスト一覧へ
            Toolbox.UIManager.SetNextScreen("ScreenEventQuestList", null, null, true);
        }
        else
        {
            // クエスト一覧へ
            Toolbox.UIManager.SetNextScreen("ScreenQuestList", null, null, true);
        }

        // Cleared so FuncExec stops calling StateDestroy after a single run.
        funcState = null;
    }
}
