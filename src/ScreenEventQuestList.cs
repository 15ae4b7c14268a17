/*
 * Builds the event quest list screen for the chapter in UserStatus.SelectQuestChapterId: it loads
 * that chapter's playable quests, marks story-only and ending quests, creates one list board per
 * quest plus a tap blocker and an optional gacha banner, stacks them vertically and registers them
 * with a slide manager and, when the list is taller than the visible span, a scrollbar.
 * FuncInitialize fixes the call order: CreateUIPrefabInstance fills QuestList and QuestNum first,
 * then scene-attached parts and the top menu are wired, then ChapterParamUnit is read before
 * ShowQuest and SetSlideObject use it. Board taps check stamina and then leave for a story, deck
 * or helper screen or open stamina dialogs, while banner taps open gacha popups whose network
 * success sets funcState, which FuncExec then runs. DestroyUIPrefabInstance is handed to screen
 * changes as the teardown callback and resets the shared part dictionaries.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using static Mirabex.Data;
using System.Linq;

///////////////////////////////////////////////////////////////////////////////////////////////////
//
// ScreenEventQuestList.cs
//    イベントクエストリスト画面
//
///////////////////////////////////////////////////////////////////////////////////////////////////
public class ScreenEventQuestList : ScreenControllerBase
{
    ///////////////////////////////////////////////////////////////////////////////////////////////
    #region //===== [定数] =====
    public const float EXP_GAUGE_FRAME = 99.0f;         // EXPゲージフレーム数
    public const float STAMINA_GAUGE_FRAME = 99.0f;     // スタミナゲージフレーム数
    #endregion

    ///////////////////////////////////////////////////////////////////////////////////////////////
    #region //===== [列挙] =====
    public enum AttachedPrefabName : int
    {
        /// <summary>
        /// The names of these members are used as PartsRootDictionary keys for parts that
        /// SetScreenAttachedPrefabsPartsRoot registers from the scene; the top menu methods look up
        /// HomeTitle to reach its BackButton, SystemButton and title text.
        /// </summary>
        HomeBg = 0,
        HomeTitle,
    }

    /// <summary>
    /// Each member's name is both the prefab name handed to MirabexUIUtility.CreateUIPrefabInstance
    /// and the base of its dictionary key; quest boards are looked up as "QuestList_1",
    /// "QuestList_2" and so on, while TapBlocker and GachaBannerSlide are looked up by the bare
    /// name.
    /// </summary>
    public enum PrefabName : int
    {
        QuestList = 0,
        TapBlocker,
        GachaBannerSlide,
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////////////////////////
    #region //===== [変数] =====

    private bool                            isInit                      = false;
    /// <summary>
    /// Holds every live parts root by key, both the ones created from PartsRootInitInfo and the
    /// ones found in the scene. DestroyUIPrefabInstance swaps in a new empty dictionary, which is
    /// what lets the asynchronous banner callback notice that the screen has been torn down.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager>   PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Creation parameters per prefab, filled by SetPrefabInitParams: "num" carries the board count
    /// for QuestList and "depth" is given to TapBlocker. Entries are added with Dictionary.Add, so
    /// the dictionary has to be empty, as after construction or DestroyUIPrefabInstance, before
    /// SetPrefabInitParams runs, or the duplicate key throws.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>>   PartsRootInitInfo   = new Dictionary<PrefabName, Dictionary<string, float>>();
    /// <summary>
    /// Number of quest boards created and laid out; starts as QuestList.Count and is one lower
    /// while an ending-only quest exists and the with-ending quest is not cleared.
    /// </summary>
    private int                             QuestNum                    = 0;
    /// <summary>
    /// Quests of the selected chapter keyed by stage ID. Every loop indexes it with (QuestStageId)1
    /// up to the count, so the keys are expected to run without gaps from 1; a missing ID throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<QuestStageId, QuestParamUnit>            QuestList           = new Dictionary<QuestStageId, QuestParamUnit>();
    /// <summary>
    /// The one stamina-related dialog currently shown; each Create*Window method overwrites it, and
    /// TapWindowDestroy and TapGoItemMenu destroy it.
    /// </summary>
    MirabexCommonMessageBox                 staminaBox                  = null;
    /// <summary>
    /// Local y of the top board; the scroll span runs from here down to LIST_END_POSITION.
    /// </summary>
    private readonly float                  LIST_START_POSITION         = 200.0f;
    /// <summary>
    /// Lower edge of the visible list, pushed further down by
    /// GarbezaUIResolution.differenceScreenHeight, so the visible span is 400 plus that difference
    /// (200 minus -200 when the difference is 0).
    /// </summary>
    private readonly float                  LIST_END_POSITION           = -200.0f - GarbezaUIResolution.differenceScreenHeight;
    /// <summary>
    /// Vertical distance between neighboring boards' positions in ShowQuest, and the basis for the
    /// gap and list-height figures in FuncInitialize and CheckCanSlide.
    /// </summary>
    private readonly float                  LIST_OFFSET                 = 140.0f;
    /// <summary>
    /// -1 means no such quest; CheckOpeningEnding sets it to the stage number of the last quest
    /// with a start story and zero stamina. Such boards show no stamina, battle count or progress
    /// marker.
    /// </summary>
    private int                             OnlyOpeningId               = -1;   // Opening限定ID
    /// <summary>
    /// Stage number of the last quest with an after-boss story and zero stamina, or -1; its board
    /// is treated as story-only like OnlyOpeningId.
    /// </summary>
    private int                             OnlyEndingId                = -1;   // Ending限定ID
    /// <summary>
    /// Stage number of the last quest with an after-boss story that costs stamina, or -1. While
    /// that quest is not cleared and an ending-only quest exists, QuestNum drops by one and the
    /// ending-only board is not activated.
    /// </summary>
    private int                             WithEndingId                = -1;   // 撤退高難度限定ID
    /// <summary>
    /// Created as a component in SetSlideObject; FuncInitialize assigns its scrollRate callback
    /// afterwards and DestroyUIPrefabInstance turns its sliding off.
    /// </summary>
    public MirabexUISlideManager SlideManager;
    /// <summary>
    /// Parent object carrying a top-side UIAnchor for the scrollbar; only created when the list is
    /// taller than the visible span.
    /// </summary>
    private GameObject anchorObj;
    /// <summary>
    /// Atlas instance made by the banner load callback; DestroyUIPrefabInstance destroys it if
    /// present.
    /// </summary>
    private GameObject atlasObj;
    /// <summary>
    /// Chapter data read in FuncInitialize; its GachaBannerName decides whether the banner is
    /// positioned, registered for sliding and loaded.
    /// </summary>
    private EventQuestChapterParamUnit ChapterParamUnit;
    /// <summary>
    /// The current gacha popup from CreateGachaPopup; the single and ten-draw handlers destroy it
    /// before opening their own popup.
    /// </summary>
    private MirabexCommonMessageBox gachaMessageBox;
    /// <summary>
    /// Which gacha request TappedButtonNormalGacha sends; SetPremiumGacha and SetPremiumGacha10 set
    /// it before opening their confirmation popup.
    /// </summary>
    private NetworkManager.Type networkType;
    /// <summary>
    /// Deferred step that FuncExec runs on each call while it is non-null; the gacha network
    /// callback sets it to StateNextScreen, which clears it again.
    /// </summary>
    private Action funcState;

    #endregion

    ///////////////////////////////////////////////////////////////////////////////////////////////
    #region //===== [関数] =====

    ///--------------------------------------------------------------------------------------------
    /// 開始前ストーリーや終了後ストーリーの限定クエストを確認する。
    /// @param なし
    /// @retval なし
    ///--------------------------------------------------------------------------------------------
    void CheckOpeningEnding()
    {
        // Scans every stage from 1 to the count and records three kinds of quest by stage number;
        // a later match overwrites an earlier one, so with stages 2 and 5 both ending-only,
        // OnlyEndingId ends as 5. One quest can set both OnlyOpeningId and one of the ending IDs,
        // because the two checks are independent.
        for ( var questId = 1 ; questId <= QuestList.Count ; questId++ )
        {
            var questParamUnit = QuestList[(QuestStageId)questId];
            // Opening-only means a start story ID above 0 and a stamina cost of exactly 0.
            if ( 0 < (int)questParamUnit.StoryIdStart && 0 == questParamUnit.NeedStamina )
            {
                OnlyOpeningId = questId;
                Debug.LogWarning("OnlyOpeningId=" + questId);
            }

            // An after-boss story splits by cost: free quests are ending-only, paid ones become
            // the with-ending quest.
            if ( 0 < (int)questParamUnit.StoryIdBossAfter )
            {
                if ( 0 == questParamUnit.NeedStamina )
                {
                    OnlyEndingId = questId;
                    Debug.LogWarning("OnlyEndingId=" + questId);
                }
                else
                {
                    WithEndingId = questId;
                    Debug.LogWarning("WithEndingId=" + questId);
                }
            }
        }
    }

    ///--------------------------------------------------------------------------------------------
    /// 出現させるPrefabの初期化パラメータを生成する。
    /// @param なし
    /// @retval なし
    ///--------------------------------------------------------------------------------------------
    public void SetPrefabInitParams()
    {
        // Replaces QuestList with the playable quests of the chapter chosen in UserStatus before
        // anything else reads it.
        QuestList = Static.EventQuestParam.getPlayableQuestParamDicByChapterId((ChapterId)UserStatus.SelectQuestChapterId);
        
        // Must follow the assignment above and precede the check below, which reads OnlyEndingId
        // and WithEndingId.
        CheckOpeningEnding();
        QuestNum = QuestList.Count;

        // Example: 6 stages, OnlyEndingId 6, WithEndingId 5 and stage 5 not yet cleared give
        // QuestNum 5, so "num" asks for 5 boards and ShowQuest and SetSlideObject only walk stages
        // 1 to 5; once stage 5 is cleared all 6 are used.
        if ( 0 < OnlyEndingId && 0 < WithEndingId && QuestProgressType.Clear != QuestList[(QuestStageId)WithEndingId].GetQuestProgressType() )
        {
            QuestNum--;
        }

        // クエストリスト
        PartsRootInitInfo.Add( PrefabName.QuestList,       new Dictionary<string, float>{ { "num", QuestNum } } );

        // ガチャ
        PartsRootInitInfo.Add( PrefabName.GachaBannerSlide,   new Dictionary<string, float>() );

        // タップブロッカー
        PartsRootInitInfo.Add( PrefabName.TapBlocker,      new Dictionary<string, float>{ { "depth", 1 } } );
    }

    /// <summary>
    /// Runs the setup in a fixed order: parts are created before anything looks them up, the
    /// scene-attached HomeTitle parts are registered before the top-menu setters search for them,
    /// ChapterParamUnit is read before ShowQuest and SetSlideObject test its banner name, and
    /// SlideManager exists before its scrollRate is assigned below. Always returns true.
    /// </summary>
    public override bool FuncInitialize()
    {
        CreateUIPrefabInstance();
        
        SetScreenAttachedPrefabsPartsRoot();
        SetGlobalMenuDelegate();
        SetTopMenuBackButton();
        SetTopMenuButtonText();
        SetTopMenuSwitchButton();
        SetTopMenuSwitchButtonText();
        ChapterParamUnit = Static.EventQuestChapterParam.getChapterParam(UserStatus.SelectQuestChapterId);
        ShowQuest();
        SetSlideObject();
        // Concatenating the enum gives "QuestList_1"; board 1's ListBoard size stands for every
        // board's size in the calculations below.
        var questListKey = PrefabName.QuestList + "_1";

        // With no quests, or no first board, no scrollbar is built.
        if ( PartsRootDictionary.ContainsKey(questListKey) &&  0 < QuestNum )
        {
            var questBgSize   = (Vector3) PartsRootDictionary[questListKey].GetUIParts("ListBoard").GetPartsSize();
            var topStartY     = LIST_START_POSITION + questBgSize.y / 2.0f;
            // Gap between one board's bottom and the next board's top. Example: a 120-high board
            // gives topStartY 260 and listOffset 20.
            var listOffset    = LIST_OFFSET - questBgSize.y;
            var bannerOffsetY = 0.0f;

            if ( ChapterParamUnit.GachaBannerName != null )
            {
                var gachaPrefabKey = PrefabName.GachaBannerSlide.ToString();

                if ( PartsRootDictionary.ContainsKey(gachaPrefabKey) )
                {
                    var bannerBgSize = (Vector3) PartsRootDictionary[gachaPrefabKey].GetUIParts("banner").GetPartsSize();
                    // Extra height the banner adds below the last board; with a 160-high banner
                    // and listOffset 20 it is 70 + 40 + 20 = 130. It stays 0 without a banner name
                    // or banner part.
                    bannerOffsetY = LIST_OFFSET / 2.0f + bannerBgSize.y / 4.0f + listOffset;
                }
            }

            // リストのサイズ
            var calcSize = listOffset * (QuestNum - 1) + questBgSize.y * (QuestNum - 1) + bannerOffsetY;

            // 表示エリアのサイズに対してリストがどれくらいのサイズか
            var tmpRate          = ( LIST_START_POSITION - LIST_END_POSITION + questBgSize.y / 2.0f ) / calcSize;

            // スクロール不要の場合はスクロールバーを表示しない
            if (tmpRate < 1)
            {
                // calcSize sums listOffset and board height over QuestNum minus 1 steps, which
                // equals LIST_OFFSET times (QuestNum - 1), plus the banner offset. Example: 6
                // boards 120 high, the banner above, difference 0: calcSize = 700 + 130 = 830 and
                // tmpRate = (400 + 60) / 830 ≈ 0.55, so a scrollbar is made. With one board and no
                // banner calcSize is 0 and the float division gives infinity, so none is made; a
                // missing "GUI" panel also skips it.
                var panel = Toolbox.UIManager.GetPanel("GUI", false);
                
                if (panel != null)
                {
                    // アンカー
                    anchorObj = GarbezaUIUtility.AddChild(panel, null);
                    var anchor = anchorObj.AddComponent<UIAnchor>();
                    anchor.side = UIAnchor.Side.Top;
                    anchor.runOnlyOnce = true;
                    
                    MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1.0f, true);
                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
                    scrollBar.transform.localPosition = new Vector3(280.0f, topStartY - 480.0f, 0);
                    // Track length is the visible span plus one board height and the thumb is that
                    // length times tmpRate; in the example above 520 and 288 after the int casts.
                    scrollBar.SetBarSize( (int)( LIST_START_POSITION - LIST_END_POSITION + questBgSize.y ), (int)( ( LIST_START_POSITION - LIST_END_POSITION + questBgSize.y ) * tmpRate ) );

                    // スクロールさせた際にスクロールバーの位置を追随させる
                    SlideManager.scrollRate = (pos) => {
                            // The scroll range is the list size minus the visible span, and the
                            // slide position divided by it gives the thumb rate. Example: 830 -
                            // 400 = 430, so a pos of 215 gives 0.5; the clamp pins overscroll past
                            // either end to 0 or 1. calcSize and scrollBar are captured from
                            // FuncInitialize.
                            var calcSize2 = calcSize - ( LIST_START_POSITION - LIST_END_POSITION );

                            var sliderPos = pos / calcSize2;
                            sliderPos = Mathf.Clamp(sliderPos, 0.0f, 1.0f);
                            scrollBar.SetRate( sliderPos );
                        };

                    // The scrollbar is also registered with Toolbox.ScreenSlideManager as a slide
                    // object.
                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }

        // Marks the selection as an event quest and clears any chosen helper raid before the
        // player picks a board.
        UserStatus.IsSelectQuestEvent = true;
        DataRaidEventInfo.SelectHelpRaidInfo = null;

        // Set last, so IsInit only reports true after every step above has run.
        isInit = true;
        return true;
    }

    public bool IsInit()
    {
        return isInit;
    }

    /// ------------------------------------------------------------------------------------------------------------
    /// ＵＩの生成
    /// 
    /// @param  なし
    /// @retval なし
    /// ------------------------------------------------------------------------------------------------------------
    public void CreateUIPrefabInstance()
    {
        // 生成させるプレハブのパラメータを取得
        SetPrefabInitParams();

        // Keys are copied to an array before the loop. Each prefab is created by its enum name
        // with its parameter dictionary, and PartsRootDictionary is passed along; the rest of the
        // class reads the created roots from it by key.
        foreach ( var key in PartsRootInitInfo.Keys.ToArray() )
        {
            var prefabName = key.ToString();

            MirabexUIUtility.CreateUIPrefabInstance( prefabName,
                                                PartsRootInitInfo[key],
                                                PartsRootDictionary );
        }
    }

    /// ------------------------------------------------------------------------------------------------------------
    /// ＵＩの破棄
    /// 
    /// @param  なし
    /// @retval なし
    /// ------------------------------------------------------------------------------------------------------------
    public void DestroyUIPrefabInstance()
    {
        // ダイアログがあれば、UIを削除する
        if (staminaBox != null)
        {
            // Closes an open stamina dialog together with the screen.
            Destroy(staminaBox.gameObject);
        }

        // Stops list sliding; relies on SetSlideObject having created SlideManager.
        SlideManager.canSlide = false;

        // PartsRootのインスタンスを破棄
        foreach( var parts in PartsRootDictionary )
        {
            // Each registered root destroys its own objects, the scene-attached ones included.
            parts.Value.DestroyUIObject();
        }
        // Fresh dictionaries let a later initialization add the same keys again and make a pending
        // banner callback find no GachaBannerSlide key.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

        if (atlasObj != null)
        {
            DestroyObject(atlasObj);
        }
    }

    /// ------------------------------------------------------------------------------------------------------------
    /// シーンに元から存在するPrefabの初期化
    /// 
    /// @param  なし
    /// @retval なし
    /// ------------------------------------------------------------------------------------------------------------
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // シーン上のPrefabをPartsRootDictionaryにセットする
        var controller = GameObject.Find("ScreenEventQuestList_screen");
        // Registers the parts roots of prefabs placed in the scene under their
        // GarbezaSceneConfig.objLists keys, each after StartUpInit(true); if the
        // "ScreenEventQuestList_screen" object, its config, a PartsRoot child or its manager is
        // absent, that step is skipped.
        if ( controller != null )
        {
            var sceneController = controller.GetComponent<GarbezaSceneConfig>();
            if ( sceneController != null )
            {
                foreach ( var obj in sceneController.objLists )
                {
                    var tmpTrans = GarbezaUIUtility.FindChildRecursively( obj.Value.transform, "PartsRoot");
                    if( tmpTrans != null )
                    {
                        var tmp = tmpTrans.GetComponent<MirabexUIPartsRootManager>();
                        if ( tmp != null )
                        {
                            tmp.StartUpInit(true);
                            // Dictionary.Add throws if the key is already present, so an objLists
                            // key must not equal a created prefab's key such as "QuestList_1".
                            PartsRootDictionary.Add( obj.Key, tmp );
                        }
                    }
                }
            }
        }
    }

    /// -----------------------------------------------------------------------------------------------------------
    /// グローバルメニューのButtonTappedDelegateにDestroyUIPrefabInstanceを追加
    /// 
    /// @param  なし
    /// @retval なし
    /// -----------------------------------------------------------------------------------------------------------
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory gmf = GlobalMenuFactory.instance;
        if( gmf != null )
        {
            // Replaces any earlier delegate so a global menu tap tears down this screen's parts.
            gmf.ButtonTappedDelegate = DestroyUIPrefabInstance;
            gmf.ShowGlobalMenu();
        }
    }

    /// -----------------------------------------------------------------------------------------------------------
    /// 指定したプレハブを表示する
    /// 
    /// @param  name            ：プレハブオブジェクト名
    /// @param  PrefabNumber    ：一つのプレハブを複数生成している場合につける連番（なければ０）
    /// @retval なし
    /// -----------------------------------------------------------------------------------------------------------
    public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
    {
        // パーツルートディクショナリーからPartsRootを取得
        string tmpName = name.ToString();
        // Builds the key the same way as the boards: PrefabName.QuestList with 3 gives
        // "QuestList_3", with 0 gives "QuestList". A key not in the dictionary is ignored.
        if (PrefabNumber > 0)
        {
            tmpName = tmpName + "_" + PrefabNumber.ToString();
        }

        if (PartsRootDictionary.ContainsKey(tmpName))
        {
            PartsRootDictionary[tmpName].SetActive(true);
            // Shown roots also get PlaySpritesAnimation(false); HidePrefab below only deactivates.
            PartsRootDictionary[tmpName].PlaySpritesAnimation(false);
        }
    }

    /// -----------------------------------------------------------------------------------------------------------
    /// 指定したプレハブを非表示にする
    /// 
    /// @param  name            ：プレハブオブジェクト名
    /// @param  PrefabNumber    ：一つのプレハブを複数生成している場合につける連番（なければ０）
    /// @retval なし
    /// -----------------------------------------------------------------------------------------------------------
    public void HidePrefab(PrefabName name, int PrefabNumber = 0)
    {
        // パーツルートディクショナリーからPartsRootを取得
        string tmpName = name.ToString();
        if(PrefabNumber > 0)
        {
            tmpName = tmpName + "_" + PrefabNumber.ToString();
        }

        if (PartsRootDictionary.ContainsKey(tmpName))
        {
            PartsRootDictionary[tmpName].SetActive(false);
        }
    }

    public void SetSlideObject()
    {
        // Adds a new MirabexUISlideManager component on each call.
        SlideManager = gameObject.AddComponent<MirabexUISlideManager>();

        // Registers the existing boards from QuestNum down to 1, the same order in which ShowQuest
        // lays them out from top to bottom.
        for ( var i = QuestNum ; 1 <= i ; i-- )
        {
            // デバッグ
            Debug.LogWarning(i + ": StoryIdStart=" + QuestList[(QuestStageId)i].StoryIdStart);

            var objName = PrefabName.QuestList + "_" + i;
            if (PartsRootDictionary.ContainsKey(objName))
            {
                SlideManager.SetSlideObject(PartsRootDictionary[objName].gameObject);
            }
        }

        // The banner goes in last, below the lowest board; only a null name is excluded here,
        // while ShowQuest also excludes an empty one.
        if ( ChapterParamUnit.GachaBannerName != null )
        {
            var keyString = PrefabName.GachaBannerSlide.ToString();

            if ( PartsRootDictionary.ContainsKey(keyString) )
            {
                SlideManager.SetSlideObject(PartsRootDictionary[keyString].gameObject);
            }
        }

        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
        SlideManager.ListStartPosition = LIST_START_POSITION;
        SlideManager.ListEndPosition = LIST_END_POSITION;

        // Sliding is enabled only when CheckCanSlide finds the list taller than the visible span.
        SlideManager.canSlide = CheckCanSlide();
    }

    /// <summary>
    /// Repeats FuncInitialize's size test to decide whether sliding is allowed: false for no quests
    /// or when the span divided by the list size is at least 1.
    /// </summary>
    public bool CheckCanSlide()
    {
        if ( QuestNum < 1 )
        {
            return false;
        }

        var tmpKey          = PrefabName.QuestList + "_1";
        var tmpListBoard    = (Vector3)PartsRootDictionary[tmpKey].GetUIParts("ListBoard").GetPartsSize();
        var tmpListOffset   = LIST_OFFSET - tmpListBoard.y;
        var tmpBannerOffset = 0.0f;

        if ( ChapterParamUnit.GachaBannerName != null )
        {
            var tmpPartsKey     = PrefabName.GachaBannerSlide.ToString();

            if ( PartsRootDictionary.ContainsKey(tmpPartsKey) )
            {
                var tmpBanner   = (Vector3)PartsRootDictionary[tmpPartsKey].GetUIParts("banner").GetPartsSize();
                // The banner term here is half the banner height plus the gap, 80 + 20 = 100 for a
                // 160-high banner and gap 20, while FuncInitialize uses LIST_OFFSET / 2 + height /
                // 4 + gap, 130 for the same banner.
                tmpBannerOffset = tmpBanner.y / 2.0f + tmpListOffset;
            }
        }

        // リストのサイズ
        var tmpCalcSize = tmpListOffset * (QuestNum - 1) + tmpListBoard.y * (QuestNum - 1) + tmpBannerOffset;

        // 表示エリアのサイズに対してリストがどれくらいのサイズか
        var tmpRate     = ( LIST_START_POSITION - LIST_END_POSITION + tmpListBoard.y / 2.0f ) / tmpCalcSize;

        // Example: 3 boards 120 high, no banner, difference 0: list size 280 and rate 460 / 280 ≈
        // 1.64, so false; with 6 boards the size is 700 and the rate ≈ 0.66, so true. One board
        // without a banner gives size 0 and an infinite rate, hence false.
        if ( 1.0f <= tmpRate )
        {
            return false;
        }
        return true;
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニュー切替ボタンの設置
    //-------------------------------------------------------------------------------------------------------------
    public void SetTopMenuSwitchButton()
    {
        // Turns on SystemButton and its background on the scene HomeTitle part and sends its taps
        // to TappedTopMenuSwitchButton, which leaves for the quest chapter list.
        string objName = AttachedPrefabName.HomeTitle.ToString();

        if ( PartsRootDictionary.ContainsKey( objName ) )
        {
            // イベントクエストテキストを表示
            PartsRootDictionary[objName].SetActiveSpecifiedObject("SystemButton", true);
            PartsRootDictionary[objName].SetActiveSpecifiedObject("SystemButtonBg", true);

            GarbezaUICommonButton tmpButton = PartsRootDictionary[objName].GetButtonComponent("SystemButton");
            if(tmpButton != null)
            {
                tmpButton.OnTapDelegate = TappedTopMenuSwitchButton;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニュー
    //-------------------------------------------------------------------------------------------------------------
    public void SetTopCancelButton()
    {
        // Points BackButton at the one-argument TappedButtonCancel while a dialog is open, so back
        // closes the dialog instead of leaving; SetTopMenuBackButton restores the leaving handler.
        string objName = AttachedPrefabName.HomeTitle.ToString();

        if ( PartsRootDictionary.ContainsKey( objName ) )
        {
            GarbezaUICommonButton tmpButton = PartsRootDictionary[objName].GetButtonComponent("BackButton");
            if(tmpButton != null)
            {
                tmpButton.OnTapDelegate = TappedButtonCancel;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニューの切替ボタンタップ時の処理
    //-------------------------------------------------------------------------------------------------------------
    public void TappedTopMenuSwitchButton( GameObject obj )
    {
        // The teardown callback passed to SetNextScreen removes this screen's parts.
        Toolbox.UIManager.SetNextScreen("ScreenQuestChapterList", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// ストーンが足りない時用
    /// </summary>
    /// <param name="obj"></param>
    void TappedButtonCancel(GameObject obj)
    {
        // Back-button handler while a dialog is open: removes whichever stamina or gacha dialog
        // exists, points BackButton back at TappedTopMenuBackButton and hides the tap blocker.
        if (staminaBox != null)
        {
            DestroyObject(staminaBox.gameObject);
        }

        // gachaMessageBoxを削除
        if (gachaMessageBox != null)
        {
            DestroyObject(gachaMessageBox.gameObject);
        }

        // 元に戻す
        SetTopMenuBackButton();
        EnableScreenBlocker(false);
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニューの切替ボタン文言格納
    //-------------------------------------------------------------------------------------------------------------
    public void SetTopMenuSwitchButtonText()
    {
        // Shows SystemButtonText on HomeTitle and gives it its text ID; nothing happens without
        // the HomeTitle part.
        string tmpObjName = AttachedPrefabName.HomeTitle.ToString();

        if(PartsRootDictionary.ContainsKey(tmpObjName))
        {
            PartsRootDictionary[tmpObjName].SetActiveSpecifiedObject("SystemButtonText", true);

            // 文言（クレジット）設置
            PartsRootDictionary[tmpObjName].SetChildTextId("SystemButtonText", "screen_eventquestchapterlist01");
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニューのタイトル文言格納
    //-------------------------------------------------------------------------------------------------------------
    public void SetTopMenuButtonText()
    {
        string tmpObjName = AttachedPrefabName.HomeTitle.ToString();
        if(PartsRootDictionary.ContainsKey(tmpObjName))
        {
            // 文言（クレジット）設置
            PartsRootDictionary[tmpObjName].SetChildTextId("TitleText", "screen_eventquestlist_title01");
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニューの戻るボタン設置
    //-------------------------------------------------------------------------------------------------------------
    public void SetTopMenuBackButton()
    {
        string objName = AttachedPrefabName.HomeTitle.ToString();

        if ( PartsRootDictionary.ContainsKey( objName ) )
        {
            GarbezaUICommonButton tmpButton = PartsRootDictionary[objName].GetButtonComponent("BackButton");
            if(tmpButton != null)
            {
                tmpButton.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------
    // 上部メニューの戻るボタンタップ時の処理
    //-------------------------------------------------------------------------------------------------------------
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Leaves for the event chapter list, tearing this screen down.
        Toolbox.UIManager.SetNextScreen("ScreenEventQuestChapterList", DestroyUIPrefabInstance, null, false, true);
    }
    
    /// <summary>
    /// クエストリストの表示
    /// </summary>
    public void ShowQuest()
    {
        // Fills and places each board from the highest stage down. The y position is
        // LIST_START_POSITION minus LIST_OFFSET times (QuestNum - i): with 4 boards, stage 4 sits
        // at 200, stage 3 at 60, stage 2 at -80 and stage 1 at -220, so higher stages appear on
        // top; the Vector2 sets z to 0.
        for ( var i = QuestNum ; 1 <= i ; i-- )
        {
            var objName = PrefabName.QuestList + "_" + i;
            
            if (PartsRootDictionary.ContainsKey(objName))
            {
                PartsRootDictionary[objName].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * (QuestNum - 1 - (i - 1)));

                //テキスト
                PartsRootDictionary[objName].SetChildText("ListBoardText1", QuestList[(QuestStageId)i].StageName);

                // Story-only boards, opening-only or ending-only, get blank stamina and
                // battle-count texts; others format their numbers into templates looked up by text
                // ID.
                if (i != OnlyOpeningId && i != OnlyEndingId)
                {
                    // スタミナ
                    PartsRootDictionary[objName].SetChildText("ListBoardText3", string.Format(Toolbox.SystemText.Get("screen_questlist02"), QuestList[(QuestStageId)i].NeedStamina));

                    // 戦闘回数
                    PartsRootDictionary[objName].SetChildText("ListBoardText4", string.Format(Toolbox.SystemText.Get("screen_questlist03"), QuestList[(QuestStageId)i].BattleCount));
                }
                else
                {
                    PartsRootDictionary[objName].SetChildText("ListBoardText3", string.Empty);
                    PartsRootDictionary[objName].SetChildText("ListBoardText4", string.Empty);
                }

                // Bonus quests get their label text; others hide BonusObject.
                if ( QuestList[(QuestStageId)i].IsBonus )
                {
                    PartsRootDictionary[objName].SetChildTextId("ListBoardText2", "screen_questlist04");
                }
                else
                {
                    PartsRootDictionary[objName].SetActiveSpecifiedObject("BonusObject", false);
                }

                // Progress marker: Clear and New swap the ListBoardNew sprite, Checked hides it,
                // and any other value leaves it as built. Story-only boards instead hide the
                // marker and use the "list_board2" board sprite.
                if (i != OnlyOpeningId && i != OnlyEndingId)
                {
                    // new表示
                    var questProgress = QuestList[(QuestStageId)i].GetQuestProgressType();
                    switch ( questProgress )
                    {
                    case QuestProgressType.Clear:
                        PartsRootDictionary[objName].GetUIParts("ListBoardNew").Sprite.spriteName = "list_clear";
                        break;
                        
                    case QuestProgressType.Checked:
                        PartsRootDictionary[objName].SetActiveSpecifiedObject("ListBoardNew", false);
                        break;
                        
                    case QuestProgressType.New:
                        PartsRootDictionary[objName].GetUIParts("ListBoardNew").Sprite.spriteName = "list_new";
                        break;
                    }
                }
                else
                {
                    PartsRootDictionary[objName].SetActiveSpecifiedObject("ListBoardNew", false);
                    PartsRootDictionary[objName].GetUIParts("ListBoard").Sprite.spriteName = "list_board2";
                }

                GarbezaUICommonButton tmpButton = PartsRootDictionary[objName].GetButtonComponent("ListBoard");
                if (tmpButton != null)
                {
                    tmpButton.OnTapDelegate = TappedQuestList;
                }

                // When the player's raid belongs to this chapter, every other non-story board is
                // grayed and disabled so only the raid quest can be picked, and the raid quest's
                // board shows boss name, level and time text in ListBoardText2, replacing any
                // bonus label. A missing boss param leaves the name empty.
                var raidData = DataRaidEventInfo.MyRaidInfo;
                if ( raidData != null && raidData.ChapterId == (int)QuestList[(QuestStageId)i].ChapterId )
                {
                    if ( raidData.QuestId != (int)QuestList[(QuestStageId)i].Id )
                    {
                        if ( i != OnlyOpeningId && i != OnlyEndingId)
                        {
                            PartsRootDictionary[objName].GetUIParts("ListBoard").Sprite.color = Color.gray;
                            tmpButton.Disable = true;
                        }
                    }
                    else
                    {
                        var bossName = String.Empty;
                        var bossParam = raidData.GetRaidBossParam();
                        if ( bossParam != null )
                        {
                            bossName = bossParam.Name;
                        }
                        PartsRootDictionary[objName].SetChildText("ListBoardText2", string.Format(Toolbox.SystemText.Get("screen_eventquestchapterlist02"), bossName, raidData.Level, raidData.GetTimeText()));
                    }
                }
                
                // 撤退高難度クエストを隠す
                if ( i == OnlyEndingId && 0 < WithEndingId && QuestProgressType.Clear != QuestList[(QuestStageId)WithEndingId].GetQuestProgressType() )
                {
                    // Skipping SetActive(true) leaves the ending-only board unactivated while the
                    // with-ending quest is uncleared; this is the condition that also lowered
                    // QuestNum.
                    continue;
                }

                // Every other board is activated only after its content is set.
                PartsRootDictionary[objName].SetActive(true);
            }
        }

        // 以下、ガチャ用
        var gachaPrefabKey = PrefabName.GachaBannerSlide.ToString();

        // The banner is placed only when its part exists and the chapter names a non-empty banner.
        if ( PartsRootDictionary.ContainsKey(gachaPrefabKey)
                && ChapterParamUnit.GachaBannerName != string.Empty
                && ChapterParamUnit.GachaBannerName != null )
        {
            var questKey        = PrefabName.QuestList + "_1";
            var listBoardSize   = (Vector3)PartsRootDictionary[questKey].GetUIParts("ListBoard").GetPartsSize();
            var listOffset      = LIST_OFFSET - listBoardSize.y;
            var bannerBgSize    = (Vector3)PartsRootDictionary[gachaPrefabKey].GetUIParts("banner").GetPartsSize();

            // Places the banner bannerOffsetY below the lowest board: with 4 boards, a 160-high
            // banner and gap 20 it sits at 200 - (420 + 70 + 40 + 20) = -350, which is -220 minus
            // the 130 offset computed in FuncInitialize.
            PartsRootDictionary[gachaPrefabKey].transform.localPosition
                = new Vector2( 0, LIST_START_POSITION - (LIST_OFFSET * (QuestNum - 1) + LIST_OFFSET / 2.0f + bannerBgSize.y / 4.0f + listOffset) );

            PartsRootDictionary[gachaPrefabKey].SetActive(true);
            // The texture arrives asynchronously, so the banner part is already active before it
            // loads.
            SetBanner(ChapterParamUnit.GachaBannerName);
        }
    }
    
    /// <summary>
    /// クエストリストタップ時の処理
    /// </summary>
    /// <param name="obj">タップされたオブジェクト</param>
    void TappedQuestList(GameObject obj)
    {
        // Three outcomes: enough current stamina starts the quest flow; a cost above maximum
        // stamina opens the limit dialog; otherwise the refill dialog opens. Example with stamina
        // 5 and maximum 50: a cost of 10 opens the refill dialog, a cost of 60 the limit dialog.
        // Both dialog branches rebind the back button and raise the tap blocker.
        if (IsStamina(obj))
        {
            // The tapped object is the ListBoard button; its parent is the board's parts root,
            // whose name yields the stage number used as the QuestList key.
            var parent = obj.transform.parent;
            var parts = parent.GetComponent<MirabexUIPartsRootManager>();
            if (parts != null)
            {
                var id = MirabexUIUtility.ExtractNameToInt(parts.GetName());

                // ＩＤをセット
                var questId = QuestList[(QuestStageId)id].Id;
                // Stores the chosen quest and the event flag for the screens that follow.
                UserStatus.SelectQuestId = questId;
                UserStatus.IsSelectQuestEvent = true;

                // マルチだったらパーティ編成へ
                if (UserStatus.IsSelectQuestMulti)
                {
                    // Multiplayer selections skip the story and helper checks and go to the deck
                    // screen after tearing down here directly.
                    DestroyUIPrefabInstance();
                    Toolbox.UIManager.SetNextScreen("ScreenQuestDeck");
                }
                // 以下シングルプレイ
                else
                {
                    var tmpClssQuestParamUnit = Static.EventQuestParam.getQuestParam(questId);
                    // Stores the current progress type in PreviousProgress on the quest param
                    // before leaving.
                    tmpClssQuestParamUnit.PreviousProgress = tmpClssQuestParamUnit.GetQuestProgressType();
                    
                    // 開始前ストーリー直行
                    if (0 < (int)tmpClssQuestParamUnit.StoryIdStart && 0 == tmpClssQuestParamUnit.NeedStamina)
                    {
                        // Same zero-stamina tests as CheckOpeningEnding; a quest with both a start
                        // story and an after-boss story goes to the before-story screen.
                        Toolbox.UIManager.SetNextScreen("ScreenBeforeStoryView", DestroyUIPrefabInstance);
                    }
                    // 終了後ストーリー直行
                    else if (0 < (int)tmpClssQuestParamUnit.StoryIdBossAfter && 0 == tmpClssQuestParamUnit.NeedStamina)
                    {
                        Toolbox.UIManager.SetNextScreen("ScreenAfterStoryView", DestroyUIPrefabInstance);
                    }
                    else
                    {
                        // The helper screen lists what quest/get_helper_list answered, so the helpers are asked for first.
                        Toolbox.NetworkManager.Setup(NetworkManager.Type.HelperList, true);
                        Toolbox.NetworkManager.SetParam_HelperList();
                        // Only a Success end code moves on to the helper list; any other code
                        // leaves this screen as it is.
                        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(code => { if (code == NetworkTaskBase.EndCode.Success) Toolbox.UIManager.SetNextScreen("ScreenHelperList", DestroyUIPrefabInstance, null, false, true); }));
                    }
                }
            }
        }
        else if (!IsStaminaLimit(obj))
        {
            // Reached when IsStamina is false and the cost exceeds StaminaMax, so no refill could
            // cover it.
            CreateStaminaLimitWindow();

            //gachaMessageBoxを削除するために
            //キャンセルボタンのデリゲートを上書きする
            SetTopCancelButton();

            // スクリーンブロッカーを有効
            EnableScreenBlocker(true);
        }
        else
        {
            // ショップへ
            CreateStaminaWindow();

            //gachaMessageBoxを削除するために
            //キャンセルボタンのデリゲートを上書きする
            SetTopCancelButton();

            // スクリーンブロッカーを有効
            EnableScreenBlocker(true);
        }
    }

    /// <summary>
    /// スタミナの確認
    /// </summary>
    /// <param name="obj">タップされたオブジェクト</param>
    bool IsStamina(GameObject obj)
    {
        // Returns false only when the quest's NeedStamina exceeds UserStatus.GetStaminaCalc(); if
        // the parent has no parts root it returns true without checking. The param is fetched
        // again by quest ID from Static.EventQuestParam.
        var parent = obj.transform.parent;
        var parts = parent.GetComponent<MirabexUIPartsRootManager>();
        if (parts != null)
        {
            var id = MirabexUIUtility.ExtractNameToInt(parts.GetName());

            // ＩＤをセット
            var questId = QuestList[(QuestStageId)id].Id;
            var param = Static.EventQuestParam.getQuestParam(questId);
            var stamina = UserStatus.GetStaminaCalc();

            if ( stamina < param.NeedStamina )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// スタミナ上限の確認
    /// </summary>
    /// <param name="obj">タップされたオブジェクト</param>
    bool IsStaminaLimit(GameObject obj)
    {
        // Same lookup as IsStamina but compares the cost with UserStatus.StaminaMax; false means
        // even full stamina could not pay for it.
        var parent = obj.transform.parent;
        var parts = parent.GetComponent<MirabexUIPartsRootManager>();
        if (parts != null)
        {
            var id = MirabexUIUtility.ExtractNameToInt(parts.GetName());

            // ＩＤをセット
            var questId = QuestList[(QuestStageId)id].Id;
            var param = Static.EventQuestParam.getQuestParam(questId);

            if ( UserStatus.StaminaMax < param.NeedStamina )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    ///  スタミナ不足ウィンドウ生成
    /// </summary>
    public void CreateStaminaWindow()
    {
        // Reuses an existing "StaminaStartWindow" by resetting its buttons; otherwise builds one
        // on the FrontGUI panel with a close button and a button that runs CheckStaminaRecovery.
        var staminaWindow = GameObject.Find("StaminaStartWindow");
        if (staminaWindow == null)
        {
            var parent = Toolbox.UIManager.GetPanel("FrontGUI", false);
            staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", parent);

            if (staminaBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                // The button state is a struct, so List.Add stores a copy and refilling tmpState
                // for the second button leaves the first entry unchanged.
                MirabexCommonMessageBox.MirabexMessageButtonState tmpState;

                string tmpMessage = Toolbox.SystemText.Get("lbl_shop_0001");


                tmpState.buttonText = "lbl_btn_0001";
                tmpState.buttonTap = TapWindowDestroy;
                list.Add(tmpState);

                tmpState.buttonText = "lbl_btn_0000";
                tmpState.buttonTap = CheckStaminaRecovery;
                list.Add(tmpState);

                staminaBox.SetMessageBoxTitleFromID("lbl_shop_0007");
                staminaBox.SetMessageBoxMessageFromText(tmpMessage);
                staminaBox.SetMessageBoxButtonFromID(list.ToArray());

                // Rewrites the root's local position through a Vector2, which keeps x and y and
                // sets z to 0.
                staminaBox.TransformRoot.transform.localPosition
                    = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            staminaBox = staminaWindow.GetComponent<MirabexCommonMessageBox>();
            if (staminaBox != null)
            {
                staminaBox.ButtonReset();
            }
        }
    }

    /// <summary>
    ///  スタミナ上限不足ウィンドウ生成
    /// </summary>
    public void CreateStaminaLimitWindow()
    {
        // Builds, or reuses and resets, a "StaminaStartWindow" with a single close button, for
        // costs that exceed the maximum stamina.
        var staminaWindow = GameObject.Find("StaminaStartWindow");
        if (staminaWindow == null)
        {
            var parent = Toolbox.UIManager.GetPanel("FrontGUI", false);
            staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaStartWindow", parent);

            if (staminaBox != null)
            {
                var list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState tmpState;

                var tmpMessage = Toolbox.SystemText.Get("lbl_mission_0003");

                tmpState.buttonText = "lbl_btn_0010";
                tmpState.buttonTap = TapWindowDestroy;
                list.Add(tmpState);

                staminaBox.SetMessageBoxTitleFromID("lbl_mission_0002");
                staminaBox.SetMessageBoxMessageFromText(tmpMessage);
                staminaBox.SetMessageBoxButtonFromID(list.ToArray());

                staminaBox.TransformRoot.transform.localPosition = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            staminaBox = staminaWindow.GetComponent<MirabexCommonMessageBox>();
            if (staminaBox != null)
            {
                staminaBox.ButtonReset();
            }
        }
    }

    /// <summary>
    ///  スタミナ回復の確認
    /// </summary>
    /// <param name="obj">選択されたにオブジェクト</param>
    public void CheckStaminaRecovery(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Closes the refill dialog, then picks one outcome: stamina at or above the maximum shows
        // the max dialog, zero orbs shows the no-stone dialog, and otherwise a ShopStaminaMax
        // request is sent if the network manager exists. This compares UserStatus.Stamina, while
        // IsStamina uses GetStaminaCalc.
        if (staminaBox != null)
        {
            Destroy(staminaBox.gameObject);
        }

        var orbNum = UserStatus.GetOrbNum();

        var stamina = UserStatus.Stamina;
        var maxStamina = UserStatus.StaminaMax;

        if (stamina >= maxStamina)
        {
            // スタミナMAX
            CreateStaminaMaxWindow();
        }
        else if (orbNum <= 0)
        {
            CreateNoExistStoneWindow();
        }
        else if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopStaminaMax, true);
            Toolbox.NetworkManager.SetParam_ShopStaminaMax();
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((endCode) =>
            {
                // The result dialog opens for any end code; the code is passed along as it is.
                CreateStaminaRecoveryWindow(endCode);
            }));
        }
    }

    /// <summary>
    /// スタミナMAXウィンドウ生成
    /// </summary>
    public void CreateStaminaMaxWindow()
    {
        // One-button dialog, reused if already present, whose button runs TapWindowDestroy.
        var StaminaMaxWindow = GameObject.Find("StaminaMaxWindow");
        if (StaminaMaxWindow == null)
        {
            var parent = Toolbox.UIManager.GetPanel("FrontGUI", false);
            staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaMaxWindow", parent);

            if (staminaBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState tmpState;

                string tmpMessage = Toolbox.SystemText.Get("lbl_shop_0002");

                tmpState.buttonText = "lbl_btn_0010";
                tmpState.buttonTap = TapWindowDestroy;
                list.Add(tmpState);
                staminaBox.SetMessageBoxMessageFromText(tmpMessage);
                staminaBox.SetMessageBoxButtonFromID(list.ToArray());

                staminaBox.TransformRoot.transform.localPosition
                    = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            staminaBox = StaminaMaxWindow.GetComponent<MirabexCommonMessageBox>();
            if (staminaBox != null)
            {
                staminaBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// スタミナ回復ウィンドウ生成
    /// </summary>
    /// <param name="endCode"></param>
    public void CreateStaminaRecoveryWindow(NetworkTaskBase.EndCode endCode)
    {
        // Opened after the refill request; like the max dialog its single button runs
        // TapWindowDestroy.
        var StaminaRecovery = GameObject.Find("StaminaRecovery");
        if (StaminaRecovery == null)
        {
            var parent = Toolbox.UIManager.GetPanel("FrontGUI", false);
            staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("StaminaRecovery", parent);

            if (staminaBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState tmpState;

                string tmpMessage = Toolbox.SystemText.Get("lbl_shop_0003");

                tmpState.buttonText = "lbl_btn_0010";
                tmpState.buttonTap = TapWindowDestroy;
                list.Add(tmpState);
                staminaBox.SetMessageBoxMessageFromText(tmpMessage);
                staminaBox.SetMessageBoxButtonFromID(list.ToArray());

                staminaBox.TransformRoot.transform.localPosition
                    = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            staminaBox = StaminaRecovery.GetComponent<MirabexCommonMessageBox>();
            if (staminaBox != null)
            {
                staminaBox.ButtonReset();
            }
        }
    }

    /// <summary>
    ///  ダイアログ削除処理
    /// </summary>
    /// <param name="obj">選択されたにオブジェクト</param>
    public void TapWindowDestroy(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Shared close handler for the stamina dialogs; the tap blocker is lowered whether or not
        // a dialog existed.
        if (staminaBox != null)
        {
            // Unity's Destroy takes effect at the end of the frame, so the gameObject reference is
            // still usable by RemoveFadeParts on the next line.
            Destroy(staminaBox.gameObject);
            Toolbox.ScreenSlideManager.RemoveFadeParts(staminaBox.gameObject);
        }

        // スクリーンブロッカーを解除
        EnableScreenBlocker(false);
    }

    /// <summary>
    ///  ダイアログを削除してアイテムメニューへ
    /// </summary>
    /// <param name="obj">選択されたにオブジェクト</param>
    public void TapGoItemMenu(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Closes the no-stone dialog, lowers the blocker and leaves through GoItemMenu.
        if (staminaBox != null)
        {
            Destroy(staminaBox.gameObject);
            Toolbox.ScreenSlideManager.RemoveFadeParts(staminaBox.gameObject);
        }

        // スクリーンブロッカーを解除
        EnableScreenBlocker(false);

        // アイテムメニュー画面に遷移
        GoItemMenu();
    }

    /// <summary>
    ///  ストーン無しのウィンドウを表示
    /// </summary>
    public void CreateNoExistStoneWindow()
    {
        // Built when the player has no orbs; its only button runs TapGoItemMenu.
        var NoExistStoneWiondow = GameObject.Find("NoExistStoneWiondow");
        if (NoExistStoneWiondow == null)
        {
            var parent = Toolbox.UIManager.GetPanel("FrontGUI", false);
            staminaBox = MirabexCommonMessageBox.CreateCommonMessageBox("NoExistStoneWiondow", parent);

            if (staminaBox != null)
            {
                var list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState tmpState;

                string tmpMessage = Toolbox.SystemText.Get("lbl_battle_0005");

                tmpState.buttonText = "lbl_btn_0010";
                tmpState.buttonTap = TapGoItemMenu;
                list.Add(tmpState);
                staminaBox.SetMessageBoxMessageFromText(tmpMessage);
                staminaBox.SetMessageBoxButtonFromID(list.ToArray());

                staminaBox.TransformRoot.transform.localPosition
                    = new Vector2(staminaBox.TransformRoot.transform.localPosition.x, staminaBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            staminaBox = NoExistStoneWiondow.GetComponent<MirabexCommonMessageBox>();
            if (staminaBox != null)
            {
                staminaBox.ButtonReset();
            }
        }
    }

    /// ------------------------------------------------------------------------------------------------------------
    ///  スクリーンブロッカーの有効／無効を切替
    ///  
    /// @param  enable             ：有効にする場合はtrue
    /// @retval なし
    /// ------------------------------------------------------------------------------------------------------------
    public void EnableScreenBlocker(bool enable)
    {
        // The TapBlocker part, created with depth 1, is shown while a dialog is open; nothing
        // happens if it was not created.
        string tmpObjName = ScreenEventQuestList.PrefabName.TapBlocker.ToString();
        if (PartsRootDictionary.ContainsKey(tmpObjName))
        {
            PartsRootDictionary[tmpObjName].SetActive(enable);
        }
    }

    /// <summary>
    /// ショップ画面に移動
    /// </summary>
    public void GoItemMenu()
    {
        // Goes to ScreenShopMenu with the usual teardown.
        Toolbox.UIManager.SetNextScreen("ScreenShopMenu", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// Loads the banner texture from an asset bundle named by the first 15 characters of bannerName
    /// and applies it to the banner sprite through a fresh atlas and material. Every failure along
    /// the way returns quietly and leaves the banner as it is, except a null bundle handle, which
    /// hides the banner part.
    /// </summary>
    private void SetBanner(string bannerName, Action callbackCreateEnd = null)
    {
        var bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
        if ( bundleLoader == null ) return;

        // Substring throws ArgumentOutOfRangeException when bannerName is shorter than 15
        // characters.
        var fileName = bannerName.Substring(0, 15);

        Action<string,AssetBundleHandle> callback = (loadName, assetBundle) =>
        {
            var prefabKey = PrefabName.GachaBannerSlide.ToString();
            Texture2D tex = null;

            if ( assetBundle == null )
            {
                return;
            }

            var bundle = assetBundle.AssetBundle;
            if ( bundle == null )
            {
                return;
            }

            // The texture asset is looked up by the full bannerName, while the bundle file uses
            // the shortened one.
            tex = bundle.Load(loadName) as Texture2D;

            if ( tex == null )
            {
                return;
            }

            // The screen may have been left before the load finished; its parts are gone then.
            if ( !PartsRootDictionary.ContainsKey(prefabKey) )
            {
                return;
            }

            var parts = PartsRootDictionary[prefabKey].GetUIParts("banner");
            if ( parts == null )
            {
                return;
            }

            var sprite = parts.GetComponent<UISprite>();
            if ( sprite == null )
            {
                return;
            }

            var atlasObject = Resources.Load("UI/Atlas/MirabexGachaBannerAtlas");
            if ( atlasObject == null ) return;

            // atlasObj is stored before the material check, so an instance made here is still
            // destroyed by DestroyUIPrefabInstance even when the material fails to load.
            atlasObj = Instantiate(atlasObject) as GameObject;

            var atlasMaterialObject = Resources.Load("UI/Atlas/MirabexGachaBannerAtlasMaterial");
            if ( atlasMaterialObject == null ) return;

            // Instantiating the material gives this banner its own copy, so setting mainTexture
            // leaves the loaded asset unchanged.
            Material tmpMat2 = Instantiate(atlasMaterialObject) as Material;

            sprite.atlas = atlasObj.GetComponent<UIAtlas>();
            sprite.atlas.spriteMaterial = tmpMat2;
            sprite.atlas.spriteMaterial.mainTexture = tex;

            // ShowQuest calls SetBanner without this callback, so there it is null.
            if( callbackCreateEnd != null )
            {
                callbackCreateEnd();
            }

            var buttonComp = parts.GetComponent<GarbezaUICommonButton>();
            if (buttonComp != null)
            {
                // The tap handler is attached only on this success path.
                buttonComp.OnTapDelegate = GachaBannerTappedDelegate;
            }
        };

        bundleLoader.LoadBundleObject(
            fileName,
            (handle) => {
                // A null handle hides the banner part if the screen still has it.
                if ( handle == null )
                {
                    var prefabKey = PrefabName.GachaBannerSlide.ToString();

                    if ( PartsRootDictionary.ContainsKey(prefabKey) )
                    {
                        PartsRootDictionary[prefabKey].SetActiveSpecifiedObject("banner", false);
                    }

                    return;
                }
                
                callback(bannerName, handle);
            },
            ".bytes"
        );
    }

    /// <summary>
    /// Opens a three-button popup for a single draw, ten draws and cancel, with texts looked up by
    /// text ID.
    /// </summary>
    public void GachaBannerTappedDelegate(GameObject obj)
    {
        var popupTitleText   = Toolbox.SystemText.Get("lbl_gacha_0012");
        var popupMessageText = Toolbox.SystemText.Get("lbl_gacha_0013");
        var popupButtonText  = Toolbox.SystemText.Get("lbl_btn_0012");
        var popupButtonText2 = Toolbox.SystemText.Get("lbl_btn_0013");
        var popupButtonText3 = Toolbox.SystemText.Get("lbl_btn_0003");

        Action<GameObject, MirabexCommonMessageBox> Button1Callback = SetPremiumGacha;
        Action<GameObject, MirabexCommonMessageBox> Button2Callback = SetPremiumGacha10;
        // The two-argument TappedButtonCancel closes the popup and restores the back button.
        Action<GameObject, MirabexCommonMessageBox> Button3Callback = TappedButtonCancel;

        CreateGachaPopup(popupTitleText,
                         popupMessageText,
                         popupButtonText,   Button1Callback,
                         popupButtonText2,  Button2Callback,
                         popupButtonText3,  Button3Callback);
    }

    /// ----------------------------------------------------
    /// プレミアムガチャ１回ボタンタップ処理
    /// @param なし
    /// @retval なし
    /// ----------------------------------------------------
    public void SetPremiumGacha(GameObject obj, MirabexCommonMessageBox box)
    {
        //ダイアログがあったら削除
        if (gachaMessageBox != null)
        {
            // Closes the three-button popup first; CreateGachaPopup raises the blocker again.
            DestroyObject(gachaMessageBox.gameObject);
            EnableScreenBlocker(false);
        }

        //プレミアムガチャ回数取得
        var premiumGachaCount = GachaInfo.GetPremiumGachaCount();

        //プレミアムガチャ種別取得
        networkType = NetworkManager.Type.PremiumGacha;

        //プレミアムガチャの値取得
        //ダイアログ表示
        var popupTitleText = Toolbox.SystemText.Get("lbl_gacha_0003");
        //回数残ってたら
        //足りない
        var popupMessageText =
            (premiumGachaCount >= 1)
                ? Toolbox.SystemText.Get("lbl_gacha_0004")
                : Toolbox.SystemText.Get("lbl_gacha_0005");

        //回数あったら通常ガチャを
        //なかったらショップへ
        popupMessageText = popupMessageText.Replace("%myOrb%", UserStatus.GetOrbNum().ToString());
        // With one or more draws remaining the popup button leads to TappedButtonNormalGacha,
        // which sends the request named by the networkType set above; with none it leads to
        // TappedButtonShop. Either way "%myOrb%" in the message is replaced with the current orb
        // count.
        var popupButtonText =
            (premiumGachaCount >= 1)
                ? Toolbox.SystemText.Get("lbl_btn_0012")
                : Toolbox.SystemText.Get("lbl_btn_0014");

        //プレミアムガチャ用メッセージウィンドウ生成
        Action<GameObject, MirabexCommonMessageBox> Button1Callback = null;

        //回数あったら
        if ( 1 <= premiumGachaCount )
        {
            Button1Callback = TappedButtonNormalGacha;           //通常ガチャ
        }
        else
        {
            Button1Callback = TappedButtonShop;                 //ショップ
        }

        // Only one button is passed, so the popup keeps its default button width.
        CreateGachaPopup(popupTitleText, popupMessageText, popupButtonText, Button1Callback);
    }


    /// ----------------------------------------------------
    /// プレミアムガチャ１０回ボタンタップ処理
    /// @param なし
    /// @retval なし
    /// ----------------------------------------------------
    public void SetPremiumGacha10(GameObject obj, MirabexCommonMessageBox box)
    {
        //ダイアログがあったら削除
        if (gachaMessageBox != null)
        {
            // Same flow as SetPremiumGacha, using the ten-draw count, texts and network type.
            DestroyObject(gachaMessageBox.gameObject);
            EnableScreenBlocker(false);
        }

        //プレミアムガチャ１０回回数取得
        var premiumGacha10Count = GachaInfo.GetPremiumGacha10Count();

        //プレミアムガチャ１０回種別格納
        networkType = NetworkManager.Type.PremiumGacha10;

        //プレミアムガチャ１０回の値取得
        //ダイアログ表示
        var popupTitleText = Toolbox.SystemText.Get("lbl_gacha_0006");
        //回数残ってたら
        //足りない
        var popupMessageText =
            (premiumGacha10Count >= 1)
                ? Toolbox.SystemText.Get("lbl_gacha_0007")
                : Toolbox.SystemText.Get("lbl_gacha_0008");

        popupMessageText = popupMessageText.Replace("%myOrb%", UserStatus.GetOrbNum().ToString());

        //プレミアムガチャ用メッセージウィンドウ生成
        //回数あったら通常ガチャを
        //なかったらショップへ
        var popupButtonText =
            (premiumGacha10Count >= 1)
                ? Toolbox.SystemText.Get("lbl_btn_0013")
                : Toolbox.SystemText.Get("lbl_btn_0014");

        Action<GameObject, MirabexCommonMessageBox> Button1Callback = null;

        //回数あったら
        if (1 <= premiumGacha10Count)
        {
            //通常ガチャ
            Button1Callback = TappedButtonNormalGacha;
        }
        else
        {
            //ショップ
            Button1Callback = TappedButtonShop;
        }

        CreateGachaPopup(popupTitleText, popupMessageText, popupButtonText, Button1Callback);
    }

    /// <summary>
    /// ガチャ用メッセージウィンドウ生成
    /// </summary>
    /// <param name="popupTitleText">タイトルテキスト</param>
    /// <param name="popupMessageText">メッセージテキスト</param>
    /// <param name="popupButtonText">ボタン１テキスト</param>
    /// <param name="callback">ボタン１タップコールバック</param>
    /// <param name="popupButtonText2">ボタン２テキスト</param>
    /// <param name="callback2">ボタン２タップコールバック</param>
    /// <param name="popupButtonText3">ボタン３テキスト</param>
    /// <param name="callback3">ボタン３タップコールバック</param>
    public void CreateGachaPopup(string popupTitleText,
                                 string popupMessageText,
                                 string popupButtonText,
                                 Action<GameObject, MirabexCommonMessageBox> callback = null,
                                 string popupButtonText2 = null,
                                 Action<GameObject, MirabexCommonMessageBox> callback2 = null,
                                 string popupButtonText3 = null,
                                 Action<GameObject, MirabexCommonMessageBox> callback3 = null)
    {
        // Replaces gachaMessageBox with a new "Popup" box on the FrontGUI panel.
        gachaMessageBox = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel( "FrontGUI", false));
        gachaMessageBox.SetMessageBoxMessageFromText(popupMessageText);

        gachaMessageBox.SetMessageBoxTitleFromText(popupTitleText);

        // 以下はボタンを複数設置した時用
        var list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
        // The same struct value is refilled for each button; List.Add keeps a copy each time.
        var tmpState = new MirabexCommonMessageBox.MirabexMessageButtonState();
        tmpState.buttonText = popupButtonText;
        tmpState.buttonTap = callback;
        list.Add(tmpState);

        // Buttons 2 and 3 are added only when their callbacks are non-null; a text given without a
        // callback is dropped.
        if (callback2 != null)
        {
            tmpState.buttonText = popupButtonText2;
            tmpState.buttonTap = callback2;
            list.Add(tmpState);
        }

        if (callback3 != null)
        {
            tmpState.buttonText = popupButtonText3;
            tmpState.buttonTap = callback3;
            list.Add(tmpState);
        }

        gachaMessageBox.SetMessageBoxButtonFromText(list.ToArray());
        
        // When more than one button is shown, their width is set to 144.
        if (callback2 != null || callback3 != null)
        {
            gachaMessageBox.SetButtonWidth(144);
        }

        //通常ガチャを１回あげるを選んだ時はメッセージBOX用Cancelボタンを使う
        SetTopCancelButton();

        // スクリーンブロッカーを有効
        EnableScreenBlocker(true);

        UI.AddObject("FrontGUI", gachaMessageBox.gameObject, true, true);
        // Registered with Toolbox.ScreenSlideManager as a fade part; TappedButtonNormalGachaOK
        // removes it again.
        Toolbox.ScreenSlideManager.AddFadeParts(gachaMessageBox.gameObject);
    }

    /// ----------------------------------------------------
    /// ガチャポップアップ文言表示タップ処理
    /// @param なし
    /// @retval なし
    /// ----------------------------------------------------
    void TappedButtonNormalGachaOK(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        //gachaMessageBoxを削除
        if (gachaMessageBox != null)
        {
            // Removes the popup, lowers the blocker and unregisters the fade part; Destroy is
            // deferred to the end of the frame, so gameObject is still readable on the last line.
            DestroyObject(gachaMessageBox.gameObject);
        }

        // スクリーンブロッカーを解除
        EnableScreenBlocker(false);

        Toolbox.ScreenSlideManager.RemoveFadeParts(gachaMessageBox.gameObject);
    }

    /// ----------------------------------------------------
    /// ガチャポップアップショップへタップ処理
    /// @param なし
    /// @retval なし
    /// ----------------------------------------------------
    void TappedButtonShop(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // ショップへ
        // ショップ解放しているかどうか
        if (UserStatus.DoCheckAge || UserStatus.PaymentLimit > 0)
        {
            // With DoCheckAge set or a positive PaymentLimit the player goes to ScreenShopMenu,
            // otherwise to ScreenItemMenu; both pass ClearScreenObject as teardown.
            Toolbox.UIManager.SetNextScreen("ScreenShopMenu", ClearScreenObject, null, false, true);
        }
        else
        {
            // ストーン購入で解放
            Toolbox.UIManager.SetNextScreen("ScreenItemMenu", ClearScreenObject, null, false, true);
        }
    }

    /// ----------------------------------------------------
    /// 現在のスクリーンを削除
    /// @param なし
    /// @retval なし
    /// ----------------------------------------------------
    private void ClearScreenObject()
    {
        //gachaMessageBoxを削除
        if (gachaMessageBox != null)
        {
            // Teardown for the shop routes: closes the popup, lowers the blocker and then runs the
            // full DestroyUIPrefabInstance.
            DestroyObject(gachaMessageBox.gameObject);
        }

        // スクリーンブロッカーを解除
        EnableScreenBlocker(false);

        //プレミアムガチャ画面デストロイ
        DestroyUIPrefabInstance();
    }

    /// ----------------------------------------------------
    /// キャンセルボタンタップ処理
    /// @param なし
    /// @retval なし
    /// ----------------------------------------------------
    void TappedButtonCancel(GameObject obj, MirabexCommonMessageBox box )
    {
        //gachaMessageBoxを削除
        if (gachaMessageBox != null)
        {
            // Popup cancel button: closes the popup, points BackButton back at leaving the screen
            // and lowers the blocker.
            DestroyObject(gachaMessageBox.gameObject);
        }

        SetTopMenuBackButton();

        // スクリーンブロッカーを解除
        EnableScreenBlocker(false);
    }

    //------------------------------------------------------
    // 通常ガチャ１回実行
    //------------------------------------------------------
    private void TappedButtonNormalGacha(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Sends the gacha request picked by networkType; nothing is sent when the network manager
        // is missing.
        if (Toolbox.NetworkManager)
        {
            Toolbox.NetworkManager.Setup( networkType, true );

            //ガチャ回数取得
            switch (networkType)
            {
                case NetworkManager.Type.NormalGacha:
                default:
                    //パラメータセット
                    var nomalGachaCount = GachaInfo.GetNomalGachaCount();
                    // Normal draws are capped at 10 per request: a count of 23 sends 10, a count
                    // of 7 sends 7. The default label routes any unlisted networkType here too.
                    if (10 < nomalGachaCount)
                    {
                        nomalGachaCount = 10;
                    }
                    Toolbox.NetworkManager.SetParam_NormalGacha(nomalGachaCount);
                    // Each branch stores its own GachaType value, 0, 1 or 2, in UserStatus before
                    // the request.
                    Mirabex.Data.UserStatus.GachaType = 0;
                    break;
                case NetworkManager.Type.PremiumGacha:
                    //パラメータセット
                    Toolbox.NetworkManager.SetParam_PremiumGacha();
                    Mirabex.Data.UserStatus.GachaType = 1;
                    break;
                case NetworkManager.Type.PremiumGacha10:
                    //パラメータセット
                    Toolbox.NetworkManager.SetParam_PremiumGacha10();
                    Mirabex.Data.UserStatus.GachaType = 2;
                    break;
            }

            //通常ガチャ通信開始
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
            {
                if (code == NetworkTaskBase.EndCode.Success)
                {
                    // The screen change is not made inside the network callback but deferred
                    // through funcState to the next FuncExec call; any other end code leaves the
                    // popup open.
                    funcState = StateNextScreen;
                }
            }));
        }
    }

    /// <summary>
    /// Deferred step run once by FuncExec after a successful gacha request: removes the popup,
    /// tears the screen down and switches to ScreenGachaEffect.
    /// </summary>
    private void StateNextScreen()
    {
                    // ガチャダイアログを消さないと、ガチャから戻った時にダイアログが残ってしまう
                    if (gachaMessageBox != null)
                    {
                        DestroyObject(gachaMessageBox.gameObject);
                        gachaMessageBox = null;
                    }

                    // The teardown happens here directly, since the SetNextScreen call below
                    // passes no teardown callback.
                    DestroyUIPrefabInstance();

                    Toolbox.UIManager.SetNextScreen("ScreenGachaEffect", null, null, true, false);
        // Clearing funcState keeps FuncExec from running this step again.
        funcState = null;
    }

    /// <summary>
    /// Runs the pending funcState step, if any, each time it is called, and always returns true.
    /// </summary>
    public override bool FuncExec()
    {
        if (funcState != null)
        {
            funcState();
        }

        return true;
    }
    #endregion
}
