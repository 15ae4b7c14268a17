/*
 * Builds a paged quest picker on a popup list and starts the chosen quest in one of three modes:
 * Photon multiplay, Bluetooth multiplay or single play. FuncInitialize finds the popup under
 * MenuRoot and resets the page counters. FuncStartAnimation then calls SetupCtrl to fill the list
 * and looks up the play button sprite. SetupCtrl treats regular quests followed by event quests as
 * one sequence, cuts it into pages of DropDownNum ids and appends four navigation labels.
 * OnSelectChange either stores the chosen quest id or changes the page and rebuilds the list, and
 * OnTapStoryPlayButton sends a quest-start request for that id, switching to the Battle scene on
 * success.
 */
using System;
using UnityEngine;
using static Mirabex.Data;

public class QuestSelector : ScreenControllerBase
{
	/// <summary>
	/// Popup found under MenuRoot. When MenuRoot is absent it stays null, and then SetupCtrl and
	/// OnSelectChange do nothing.
	/// </summary>
	UIPopupList popupList;

	/// <summary>
	/// Quest id string taken from the popup and used as the key for the quest parameter lookup when
	/// play is tapped. It is cleared to empty whenever a navigation label is picked.
	/// </summary>
	string select;

    /// <summary>
    /// Sprite of the StoryPlayButton object; its sprite name switches between the idle arrow and
    /// the effect arrow. When the object is missing this is null, and tapping play does nothing.
    /// </summary>
    UISprite playButton;

    /** DropDownListの一度にだす数 */
    public int DropDownNum = 20;

    /** ページスキップの番数 */
    public int PageSkip = 5;

    /// <summary>
    /// Zero-based page index. With DropDownNum 20, page 2 skips the first 40 quests of the combined
    /// sequence.
    /// </summary>
    int page = 0;

    /// <summary>
    /// Page count recomputed on every SetupCtrl call. AddPage wraps page using it, so SetupCtrl
    /// must have run before any navigation.
    /// </summary>
    int pageMax = 0;
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
        // Adds an empty child named QuestSelector under this screen; the reference is not kept.
        GameObject ibProfileObj = GarbezaUIUtility.AddChild(this.gameObject, null);
        ibProfileObj.name = "QuestSelector";


		// Menuの取得
		GameObject menu = GameObject.Find("MenuRoot");
        if (menu != null)
        {
		    // The first UIPopupList among MenuRoot's children becomes the quest picker.
		    popupList = menu.GetComponentInChildren<UIPopupList>();
        }
        else
        {
            popupList = null;
        }

        // Only the counters are reset here; pageMax gets its real value when FuncStartAnimation
        // calls SetupCtrl.
        page = 0;
        pageMax = 0;

		return true;
	}
	
    /// <summary>
	/// 初期化処理の最後に呼び出される
	/// </summary>
	/// <returns>true: 終了 false: 継続</returns>
	public override bool FuncStartAnimation()
	{
		// Ctrlに初期値を入れる
		SetupCtrl();
		
        // ボタンの取得
		GameObject GoPlayButton = GameObject.Find("StoryPlayButton");
        // The navigation branches of OnSelectChange set playButton's sprite without a null check,
        // so they expect this lookup to have found StoryPlayButton.
        if (GoPlayButton != null)
        {
            playButton = GoPlayButton.GetComponent<UISprite>();
            playButton.spriteName = "tra_select_arrow";
        }
        else
        {
            playButton = null;
        }
		
		return true;
	}
	
    //-------------------------------------------------
    // プレイ
	void OnTapStoryPlayButton()
	{
        // ボタンの取得
        if (playButton != null)
        {
			// The debug menu is hidden before any request is sent; each success callback below
			// hides it again before changing scene.
			GarbezaUIDebug.Instance.SetVisibleMenu(false);

            // Order of checks decides the mode: Photon multiplay comes first, then Bluetooth
            // multiplay, and single play runs only when neither reports IsMultiplay.
            if (Toolbox.PhotonConnector.IsMultiplay)
            {
                // マルチプレイ ※photonマルチプレイの設定を行なう。
                PhotonNetwork.room.customProperties[NtMultiRoom.RoomKeys.questId.ToString()] = select;

                //--------------------------------------------------------------
                // リザルトのリセット毎回
                QuestResultPostData.Reset();
                // The result data is reset first so values from an earlier quest do not carry
                // over. The first entry of the multiplay player list is then recorded as host.
                QuestResultPostData.host_userId = NetworkMultiPlay.PlayerCharacters[0].UserId;
                QuestResultPostData.quest_start_timestamp = 10;
				// The task type is set before its parameters. The multi-start parameters carry the
				// event quest id looked up by select, the host user id and the timestamp set
				// above.
				Toolbox.NetworkManager.Setup( NetworkManager.Type.QuestStartMlt, true );
                Toolbox.NetworkManager.SetParam_QuestStartMulti(false, (int)Static.EventQuestParam.getQuestParam(select).Id, QuestResultPostData.host_userId, QuestResultPostData.quest_start_timestamp);
                //--------------------------------------------------------------

                StartCoroutine(Toolbox.NetworkManager.Connect((ret) =>
                {
                    // Only a Success end code does anything; on any other code the callback
                    // returns and the screen stays.
                    if (ret == NetworkTaskBase.EndCode.Success)
                    {
                        //--------------------------------------------------------------
                        // Phase 管理初期化
                        GarbezaUIDebug.Instance.SetVisibleMenu(false);
                        // Only the Photon path starts the battle-start phase before loading
                        // Battle.
                        Toolbox.PhotonStateManager.StartBattleStart();
                        Toolbox.SceneManager.ChangeScene("Battle");
                        //--------------------------------------------------------------

                    }
                }
                ));

            }
            else if( Toolbox.BlueToothConnector.IsMultiplay )
            {
                // マルチプレイ bluetooth ※モードを変更
                Multiplay.QuestId = int.Parse(select);

                //--------------------------------------------------------------
                // リザルトのリセット毎回
                QuestResultPostData.Reset();
                // The line above parses select with int.Parse, so select must hold a numeric
                // string in this path. The host comes from the Bluetooth player list instead of
                // the Photon one.
                QuestResultPostData.host_userId = Multiplay.MultiPlayers[0].UserId;
                QuestResultPostData.quest_start_timestamp = 10;
				Toolbox.NetworkManager.Setup( NetworkManager.Type.QuestStartMlt, true );
                Toolbox.NetworkManager.SetParam_QuestStartMulti(false, (int)Static.EventQuestParam.getQuestParam(select).Id, QuestResultPostData.host_userId, QuestResultPostData.quest_start_timestamp);
                //--------------------------------------------------------------

                StartCoroutine(Toolbox.NetworkManager.Connect((ret) =>
                {
                    // Success here only hides the debug menu and loads Battle, with no phase
                    // manager call.
                    if (ret == NetworkTaskBase.EndCode.Success)
                    {
						GarbezaUIDebug.Instance.SetVisibleMenu(false);
                        Toolbox.SceneManager.ChangeScene("Battle");
                    }
                }
                ));
            }
            else
            {
                // 通常
				Toolbox.NetworkManager.Setup( NetworkManager.Type.QuestStart, true );
                // Single play looks select up in the regular quest table rather than the event
                // table.
                Toolbox.NetworkManager.SetParam_QuestStart(false, (int)Static.QuestParam.getQuestParam(select).Id, 0);

                StartCoroutine(Toolbox.NetworkManager.Connect((ret) =>
                {
                    if (ret == NetworkTaskBase.EndCode.Success)
                    {
						GarbezaUIDebug.Instance.SetVisibleMenu(false);
						Toolbox.SceneManager.ChangeScene("Battle");
                    }
                }
                ));
            }

            // Set right after the request coroutine is started, so the effect sprite shows while
            // the request is pending in all three paths; PlayFinished puts the idle sprite back.
            playButton.spriteName = "tra_select_arrow_effe";

        }
	}

    //-------------------------------------------------
    // 選択変更
	void OnSelectChange()
	{
        // Menuの取得
        if (popupList != null)
        {
            // Every change copies the popup value into select first. The four labels compared
            // below must match the strings appended in SetupCtrl exactly, or paging stops working.
            select = popupList.value;

            // Each navigation branch moves the page, then clears select so a label is never used
            // as a quest id, then rebuilds the list and resets the play button sprite.
            if (select == "NextPage >")
            {
                AddPage(1);
                select = string.Empty;

                SetupCtrl();

                playButton.spriteName = "tra_select_arrow";

            }
            else if (select == "Next5Page >>")
            {
                // Jump forward by PageSkip. With pageMax 3, page 1 plus 5 gives 6, and AddPage
                // wraps that to 6 % 3 = 0.
                AddPage(PageSkip);
                select = string.Empty;

                SetupCtrl();

                playButton.spriteName = "tra_select_arrow";

            }
            else if (select == "< BackPage")
            {
                // One page back. From page 0 this gives -1, which AddPage turns into the last
                // page.
                AddPage(-1);
                select = string.Empty;

                SetupCtrl();

                playButton.spriteName = "tra_select_arrow";

            }
            else if (select == "<< Back5Page")
            {
                // A negative result always lands on the last page instead of wrapping by the step.
                // For example, page 1 minus 5 gives -4 and becomes pageMax - 1.
                AddPage(-PageSkip);
                select = string.Empty;

                SetupCtrl();

                playButton.spriteName = "tra_select_arrow";

            }
        }
	}

    /// <summary>
    /// Moves page by add and keeps it within 0 to pageMax - 1. A negative result becomes the last
    /// page, and a result past the end wraps by modulo: with pageMax 4, page 3 plus 1 gives 4 % 4 =
    /// 0.
    /// </summary>
    void AddPage(int add)
    {
        page += add;
        if (page < 0)
        {
            page = pageMax - 1;
        }
        page = page % pageMax;
    }

    /// <summary>
    /// Rebuilds the popup for the current page. Called from FuncStartAnimation and after each page
    /// change.
    /// </summary>
    void SetupCtrl()
	{
        if (popupList != null)
        {
            // OnSelectChange is added to onChange every time this runs, including on each page
            // change.
            EventDelegate.Add(popupList.onChange, new EventDelegate(OnSelectChange));

            // Makes the first quest id added on this page the popup's current value.
            bool bFirst = true;

            popupList.items.Clear();


            // 最大ページ数を取得
            pageMax = (Static.QuestParam.QuestParamList.Count + Static.EventQuestParam.QuestParamList.Count) / DropDownNum + 1;
            // Ceiling division of the combined count by DropDownNum. For example, 45 quests at 20
            // per page gives 45 / 20 + 1 = 3 pages. 40 quests also gives 40 / 20 + 1 = 3, but 40 %
            // 20 is 0, so this reduces it to 2.
            if ( ((Static.QuestParam.QuestParamList.Count + Static.EventQuestParam.QuestParamList.Count) % DropDownNum) == 0)
            {
                pageMax--;
            }


            // Number of entries to skip before this page, counted across both tables. On page 1 at
            // 20 per page, the 20 skipped may use up all regular quests and part of the event
            // quests.
            int SkipNum = page * DropDownNum;
            // Counts ids added on this page. Both loops share it, so a page holds at most
            // DropDownNum quest ids in total.
            int SkipCount = 0;

            // Paging assumes QuestParamList.Values yields the same order on every rebuild.
            foreach (QuestParamUnit unit in Static.QuestParam.QuestParamList.Values)
            {
                if (SkipNum > 0)
                {
                    SkipNum--;
                    continue;
                }

                // Once the page is full this loop stops. The event loop then hits the same check
                // on its first entry and adds nothing.
                if (SkipCount >= DropDownNum)
                {
                    break;
                }

                // DropDownリストの初期化
                if(bFirst)
                {
                    popupList.value = unit.QuestId;
                    bFirst = false;
                }
                popupList.items.Add(unit.QuestId);

                SkipCount++;
            }

            // Continues with the skip and count left by the regular loop, so event quests follow
            // regular quests in the combined order.
            foreach (QuestParamUnit unit in Static.EventQuestParam.QuestParamList.Values)
            {
                if (SkipNum > 0)
                {
                    SkipNum--;
                    continue;
                }

                if (SkipCount >= DropDownNum)
                {
                    break;
                }

                // DropDownリストの初期化
                if(bFirst)
                {
                    popupList.value = unit.QuestId;
                    bFirst = false;
                }
                popupList.items.Add(unit.QuestId);

                SkipCount++;
            }

            // The four labels follow the quest ids on every page, including the first and the
            // last.
            popupList.items.Add( "NextPage >" );
            popupList.items.Add( "Next5Page >>" );
            popupList.items.Add( "< BackPage" );
            popupList.items.Add( "<< Back5Page" );
        }
	}

    //-------------------------------------------------
    // 演出終了時
    void PlayFinished()
    {
        // Restores the idle arrow sprite when the play button was found.
        if (playButton != null)
        {
            playButton.spriteName = "tra_select_arrow";
        }
    }
}
