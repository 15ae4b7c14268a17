/*
 * Lets a tester pick a cutscene event from a popup and play or stop it, with the state shown in a
 * log label. FuncInitialize adds a cutscene component and starts loading StoryData.
 * FuncStartAnimation returns false until the load callback sets bInit; after that it fills the
 * popup from the cutscene's event list and finds the play button and the log label. The play
 * button toggles between stopping the running event and playing the selected one.
 */
using UnityEngine;
using static Mirabex.Data;

public class StoryViewer : ScreenControllerBase
{
	Mirabex2DCutscene cutscene;

	UIPopupList popupList;

	string select;

    UISprite playButton;

    UILabel playLog;

    /// <summary>
    /// Set only by the SetupCutscene completion callback. It holds back FuncStartAnimation so the
    /// popup is filled only once the event list exists.
    /// </summary>
    bool bInit;
	
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
        GameObject ibProfileObj = GarbezaUIUtility.AddChild(this.gameObject, null);
        ibProfileObj.name = "StoryData";

		// イベント演出の生成
		cutscene = ibProfileObj.AddComponent<Mirabex2DCutscene>();
        // Cutscene log output goes to DumpLog, which writes only after the StoryStateLog label has
        // been found.
        cutscene.OutputLog = DumpLog;
		cutscene.SetupCutscene("StoryData", () =>
            {
			    bInit = true;
            }
		);

		// Menuの取得
		GameObject menu = GameObject.Find("MenuRoot");
        if (menu != null)
        {
		    popupList = menu.GetComponentInChildren<UIPopupList>();
        }
        else
        {
            popupList = null;
        }

		return true;
	}


    /// <summary>
	/// 初期化処理の最後に呼び出される
	/// </summary>
	/// <returns>true: 終了 false: 継続</returns>
	public override bool FuncStartAnimation()
	{
        // Returning false keeps this step pending until loading has finished.
        if(!bInit)
            return false;

		// Ctrlに初期値を入れる
		SetupCtrl();

		
        // ボタンの取得
		GameObject GoPlayButton = GameObject.Find("StoryPlayButton");
        if (GoPlayButton != null)
        {
            playButton = GoPlayButton.GetComponent<UISprite>();
            playButton.spriteName = "tra_select_arrow";
        }
        else
        {
            playButton = null;
        }


		// ログ
		GameObject LogObject = GameObject.Find("StoryStateLog");
        if (LogObject != null)
        {
            playLog = LogObject.GetComponent<UILabel>();
        }
        else
        {
            playLog = null;
        }


		
		return true;
	}

	//-------------------------------------------------
	// プレイ
	void OnTapStoryPlayButton()
	{
        if (cutscene != null && playButton != null)
        {
            // Acts as a toggle: while an event plays, a tap stops it and restores the idle sprite.
            if( cutscene.IsEventPlay )
            {
                cutscene.StopEvent();
                playButton.spriteName = "tra_select_arrow";
            }
            else
            {
                cutscene.DumpData(select);
			    cutscene.PlayEvent(select, false);

                // The end callback is assigned on each play, and it puts the idle sprite back when
                // the cutscene reports the end.
                cutscene.PlayFinished = PlayFinished;

                playButton.spriteName = "tra_select_arrow_effe";
            }
        }
	}

    //-------------------------------------------------
    // 選択変更
	void OnSelectChange()
	{
        // Menuの取得
        if (popupList != null)
        {
            select = popupList.value;
        }
	}

    //-------------------------------------------------
	// コントロール設定
	void SetupCtrl()
	{
        if (popupList != null && cutscene != null)
        {
            EventDelegate.Add(popupList.onChange, new EventDelegate(OnSelectChange));

            popupList.items.Clear();

            foreach (string value in cutscene.EventList)
            {
                popupList.items.Add(value);
            }

            // With an empty event list the popup gets no items and no default value.
            if (cutscene.EventList.Count > 0)
            {
                popupList.value = cutscene.EventList[0];
            }
        }
	}

    //-------------------------------------------------
	// ログ出力
	void DumpLog(string append)
	{
		if (playLog != null && cutscene != null)
        {
            // Each call replaces the text with the selection and play state, then appends the
            // passed message, so only the latest message is visible.
            playLog.text = string.Format("{0} : Play = {1}", select, cutscene.IsEventPlay);

            playLog.text += "\n" + append;
        }
	}

    //-------------------------------------------------
    // 演出終了時
    void PlayFinished()
    {
        if (playButton != null)
        {
            playButton.spriteName = "tra_select_arrow";
        }
    }
}
