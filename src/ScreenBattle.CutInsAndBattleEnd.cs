/*
 * Runs the battle screen's end-of-battle flow, its turn cut-ins and countdown, an age-check popup
 * chain, a tutorial window and a shop overlay built inside the battle screen. On defeat, a lose
 * animation plays; when it finishes, a multiplayer host first waits for its client. The flow then
 * disconnects, posts a raid result and quest result or a return-home request, and leaves the
 * screen. Cut-ins and the countdown run as chains of sprite-animation finish callbacks, each stage
 * setting a frame range and handing off to the next. Most methods share PartsRootDictionary, keyed
 * by PrefabName strings, and PartsRootInitInfo, which supplies start and end frames. The shop's
 * build, teardown and init tables all branch on the same server parameter shop_close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;

public partial class ScreenBattle : ScreenControllerBase
{
    /// 年齢確認1
    private void CheckAgePopup1()
    {
        // First step of the age-check chain. Each button callback gets the box it belongs to, and
        // each branch must remove that box from the fade list and the TopGUI panel and destroy it
        // itself.
        CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), Toolbox.SystemText.Get("sys_msg_0029"), Toolbox.SystemText.Get("lbl_btn_0001"), (obj, messageBox) =>
        {
            // With this button, the box is torn down before the request is sent, so nothing stays
            // on screen while the connection is in flight.
            Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
            UI.RemoveObject("TopGUI", messageBox.gameObject);
            UnityEngine.Object.DestroyObject(messageBox.gameObject);

            //年齢確認送信
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PaymentSetAge, true);
            // Posts 0 as the age parameter. The continuation ignores the end code, so the second
            // popup opens whether or not the request succeeded.
            Toolbox.NetworkManager.SetParam_PaymentSetAge(0);
            StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode code) =>
            {
                CheckAgePopup2();
            }));
        }, Toolbox.SystemText.Get("lbl_btn_0000"), (obj, messageBox) =>
        {
            //年齢確認送信
            Toolbox.NetworkManager.Setup(NetworkManager.Type.PaymentSetAge, true);
            // Posts 20 instead. Here the box stays up until the response arrives and is removed
            // inside the continuation, just before the item screen opens.
            Toolbox.NetworkManager.SetParam_PaymentSetAge(20);
            StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode code) =>
            {
                Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
                UI.RemoveObject("TopGUI", messageBox.gameObject);
                UnityEngine.Object.DestroyObject(messageBox.gameObject);

                //年齢確認後ショップ有効
                GoItemScreen();
            }));
        });
    }

    /// 年齢確認2
    private void CheckAgePopup2()
    {
        // Routes purely by button: the lbl_btn_0000 button leads to popup 3 and the lbl_btn_0001
        // button to popup 4. No request is sent at this step.
        CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), Toolbox.SystemText.Get("sys_msg_0030"), Toolbox.SystemText.Get("lbl_btn_0000"), (obj, messageBox) =>
        {
            Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
            UI.RemoveObject("TopGUI", messageBox.gameObject);
            UnityEngine.Object.DestroyObject(messageBox.gameObject);
            CheckAgePopup3();
        }, Toolbox.SystemText.Get("lbl_btn_0001"), (obj, messageBox) =>
        {
            Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
            UI.RemoveObject("TopGUI", messageBox.gameObject);
            UnityEngine.Object.DestroyObject(messageBox.gameObject);
            CheckAgePopup4();
        });
    }
	private void CheckAgePopup3()
	{
        // Remaining allowance from the user's status. For example, a limit of 5000 with 5200
        // already spent gives -200.
        int pay = UserStatus.PaymentLimit - UserStatus.PaymentMonth;
        // Only the displayed number is clamped: the -200 example shows 0. The unclamped pay is
        // still used below to pick the route.
        string text = string.Format(Toolbox.SystemText.Get("sys_msg_0032"), UserStatus.PaymentLimit, pay > 0 ? pay : 0);
        // Passing an empty label and a null callback for the second button gives a one-button
        // popup. The same form is used by popups 4 and 5.
        CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), text, Toolbox.SystemText.Get("lbl_btn_0010"), (obj, messageBox) =>
		{
            Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
            UI.RemoveObject("TopGUI", messageBox.gameObject);
            UnityEngine.Object.DestroyObject(messageBox.gameObject);
            // Zero or negative allowance leads to the limit popup (5), and any positive allowance
            // opens the item screen. A limit equal to the month total therefore blocks.
            if (pay <= 0)
            {
                CheckAgePopup5();
            }
            else
            {
                GoItemScreen();
            }
		}, string.Empty, null);
	}
    /// 年齢確認4
    private void CheckAgePopup4()
    {
        // Closing this notice returns to the continue prompt instead of the shop. The closing
        // steps skip RemoveFadeParts, unlike popups 1 to 3.
        CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), Toolbox.SystemText.Get("sys_msg_0031"), Toolbox.SystemText.Get("lbl_btn_0010"), (obj, messageBox) =>
        {
            UI.RemoveObject("TopGUI", messageBox.gameObject);
            UnityEngine.Object.DestroyObject(messageBox.gameObject);
            ShowBattleContinue();
        }, string.Empty, null);
    }
    /// 年齢確認5
    private void CheckAgePopup5()
    {
        // Closing this notice also ends at the continue prompt, reached here after popup 3 finds
        // no allowance left.
        CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), Toolbox.SystemText.Get("sys_msg_0033"), Toolbox.SystemText.Get("lbl_btn_0010"), (obj, messageBox) =>
        {
            UI.RemoveObject("TopGUI", messageBox.gameObject);
            UnityEngine.Object.DestroyObject(messageBox.gameObject);
            ShowBattleContinue();
        }, string.Empty, null);
    }


    /// <summary>
    /// バトル敗北時の演出を表示する
    /// </summary>
    public void ShowBattleLose(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // The triggering message box is destroyed first. Only this overload takes a box, and only
        // this one plays the OK menu sound.
        Destroy(msgBox.gameObject);
        // Only the host sends continue data, carrying 0. Photon is checked before Bluetooth, so if
        // both report multiplay as host, only Photon sends.
        if (Toolbox.PhotonConnector.IsMultiplay && Toolbox.PhotonConnector.IsServer)
        {
            Toolbox.PhotonConnector.PhotonStateManager.StartContinueDataSend(new MultiplayContinueData(0));
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay && Toolbox.BlueToothConnector.IsServer)
        {
            Toolbox.BlueToothStateManager.StartContinueDataSend(new MultiplayContinueData(0));
        }
        MenuAudioManager.Play(MenuAudioManager.MenuSE.OK);
        BattleAudioManager.Play(BattleAudioManager.BattleSE.Failure);

        // If no BattleLose prefab is registered, no animation plays and BattleLoseFinishCallBack
        // never runs, so the finish flow below is never reached from here.
        var aniKey = PrefabName.BattleLose.ToString();
        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            PartsRootDictionary[aniKey].SetSpriteAnimationFinishCallBack("BattleLose", BattleLoseFinishCallBack);
            PartsRootDictionary[aniKey].SetActive(true);
            PartsRootDictionary[aniKey].PlaySpriteAnimation("BattleLose", false);
        }
    }

    /// <summary>
    /// Overload used without a message box. It repeats the host send and the animation but plays
    /// only the failure sound.
    /// </summary>
    public void ShowBattleLose()
    {
        if (Toolbox.PhotonConnector.IsMultiplay && Toolbox.PhotonConnector.IsServer)
        {
            Toolbox.PhotonConnector.PhotonStateManager.StartContinueDataSend(new MultiplayContinueData(0));
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay && Toolbox.BlueToothConnector.IsServer)
        {
            Toolbox.BlueToothStateManager.StartContinueDataSend(new MultiplayContinueData(0));
        }
        var aniKey = PrefabName.BattleLose.ToString();

        BattleAudioManager.Play(BattleAudioManager.BattleSE.Failure);

        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            PartsRootDictionary[aniKey].SetSpriteAnimationFinishCallBack("BattleLose", BattleLoseFinishCallBack);
            PartsRootDictionary[aniKey].SetActive(true);
            PartsRootDictionary[aniKey].PlaySpriteAnimation("BattleLose", false);
        }
    }

    /// <summary>
    /// バトル敗北アニメのコールバック
    /// </summary>
    public void BattleLoseFinishCallBack(SsSprite sprite)
    {
        // Same host check as the send. A Photon host polls PhotonStateManager and a Bluetooth host
        // polls BlueToothStateManager. Clients and single play finish at once.
        if (Toolbox.PhotonConnector.IsMultiplay && Toolbox.PhotonConnector.IsServer)
        {
            StartCoroutine(WaitClientResponseNT());
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay && Toolbox.BlueToothConnector.IsServer)
        {
            StartCoroutine(WaitClientResponse());
        }
        else
        {
            BattleFinishNetworkCall();
        }
    }


    /// <summary>
    /// ターン数カウントの演出を表示する
    /// </summary>
    public void ShowTankaCount()
    {
        // Starts the countdown. When it finishes, TankaCountFinishCallBack plays a second fixed
        // range, and TankaCountFinishedCallBack then reports the time-out.
        var aniKey = PrefabName.BattleTankaCount.ToString();

        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            var animeName = "BattleCount";
            // The first stage's range comes from the BattleTankaCount init info and plays at half
            // speed. The second stage uses frames 182 to 239 at full speed.
            PartsRootDictionary[aniKey].SetSpriteAnimationFrameRange(animeName, PartsRootInitInfo[PrefabName.BattleTankaCount]["startFrame"], PartsRootInitInfo[PrefabName.BattleTankaCount]["endFrame"], false);
            PartsRootDictionary[aniKey].SetSpriteAnimationSpeed(animeName, 0.5f);

            // Uses the all-sprites finish hook rather than a per-animation one, so it must be
            // cleared with null before the prefab is hidden or reused.
            PartsRootDictionary[aniKey].SetSpritesAnimationFinishCallBack(TankaCountFinishCallBack);
            PartsRootDictionary[aniKey].SetActive(true);
            PartsRootDictionary[aniKey].PlaySpriteAnimation(animeName, false);
        }
    }

    /// <summary>
    /// ターン数カウントアニメのコールバック
    /// </summary>
    public void TankaCountFinishCallBack(SsSprite sprite)
    {
        // i is fixed once at Count-2, and balloons 1 to i are disabled. For example, 5 entries in
        // tankaWordsTemp give i = 3, so balloons 1, 2 and 3 are greyed. Fewer than 3 entries
        // disable none.
        for (int i = tankaWordsTemp.Count - 2, no = 1; no <= i; ++no)
        {
            var BOXkey = PrefabName.BattleTankaFukidashi + "_" + no;
            // Indexed without a ContainsKey check, so each BattleTankaFukidashi_n key in that
            // range must already exist.
            var overButton = PartsRootDictionary[BOXkey].GetUIParts("TankaFukidashi").GetComponent<GarbezaUICommonButton>();

            if (overButton != null)
            {
                overButton.Disable = true;
                // Greys the balloon as well as disabling the button, so the lock is visible.
                GarbezaUIUtility.SetColor(overButton.gameObject, Color.gray);
            }
        }

        var aniKey = PrefabName.BattleTankaCount.ToString();

        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            var animeName = "BattleCount";
            // Second countdown stage: a fixed range at speed 1. Its finish hook moves on to the
            // time-out handler.
            PartsRootDictionary[aniKey].SetSpriteAnimationFrameRange(animeName, 182, 239, false);
            PartsRootDictionary[aniKey].SetSpriteAnimationSpeed(animeName, 1);
            PartsRootDictionary[aniKey].SetSpritesAnimationFinishCallBack(TankaCountFinishedCallBack);
            PartsRootDictionary[aniKey].PlaySpriteAnimation(animeName, false);
        }
    }

    public void TankaCountFinishedCallBack(SsSprite sprite)
    {
        var aniKey = PrefabName.BattleTankaCount.ToString();

        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            // The hook is cleared first, so hiding or replaying the prefab cannot call this
            // handler again.
            PartsRootDictionary[aniKey].SetSpritesAnimationFinishCallBack(null);

            // Tells the TankaController by message name. The receiving method is looked up at run
            // time on that object.
            Container.TankaController.SendMessage("TankaTimeOver");
            HideTankaCount();
        }
    }

    public void HideTankaCount()
    {
        var aniKey = PrefabName.BattleTankaCount.ToString();

        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            // Clears the hook before hiding, so a countdown hidden early never reaches
            // TankaCountFinishCallBack or the time-out message.
            PartsRootDictionary[aniKey].SetSpritesAnimationFinishCallBack(null);
            HidePrefab(PrefabName.BattleTankaCount, 0);
        }
    }


    /// <summary>
    /// プレイヤーターンのカットイン演出表示
    /// </summary>
    public void ShowPlayerAttackTurnCutIn()
    {
        BattleAudioManager.Play(BattleAudioManager.BattleSE.LogoCutIn);

        var aniKey = PrefabName.BattleTurn.ToString();
        // The turn text is set before the null checks. If the BattleTurn part or turn_bg_dm is
        // missing, the text changes but no animation plays and the prefab is not shown.
        PartsRootDictionary[aniKey].SetChildTextId("TextTurn", "screen_battle_turn02");

        var parts = PartsRootDictionary[aniKey].GetUIParts("BattleTurn");
        if (parts != null)
        {
            var coms = "battle_text_bg02";
            // Swaps the background of the turn_bg_dm part to the named region. Player, enemy and
            // multiplayer cut-ins differ only in text, sound and this region name.
            var ssPart = parts.SsAnim.GetPart("turn_bg_dm");
            if (ssPart != null)
            {
                SpriteStudioAnimUtility.SetSSUVRect(ssPart, coms);

                // Stage one plays the BattleTurn init range. Its finish hook starts stage two
                // (frames 7 to 57), whose hook starts stage three (frames 57 to 69).
                PartsRootDictionary[aniKey].SetSpritesAnimationFrameRange(
                    PartsRootInitInfo[PrefabName.BattleTurn]["startFrame"],
                    PartsRootInitInfo[PrefabName.BattleTurn]["endFrame"],
                    false);

                parts.SsAnim.AnimationFinished = AttackTurnCutInTextCallBack;
                PartsRootDictionary[PrefabName.BattleTurn.ToString()].PlaySpriteAnimation(PrefabName.BattleTurn.ToString(), false);
                ShowPrefab(PrefabName.BattleTurn, 0);
            }
        }
    }

    public void ShowSpecialAttackCutIn(string specialAttack)
    {
        var aniKey = PrefabName.BattleTurn.ToString();
        // Sets raw text instead of a text id. The prefix is concatenated onto the label text.
        // Unlike the other cut-ins, no sound plays and MultiTextTurn is left as it was.
        PartsRootDictionary[aniKey].SetChildText("TextTurn", "[EE2211]" + specialAttack);

        GarbezaUIParts parts = PartsRootDictionary[aniKey].GetUIParts("BattleTurn");
        if (parts != null)
        {
            var coms = "battle_textbg_dummy";
            SsPart ssPart = parts.SsAnim.GetPart("turn_bg_dm");
            if (ssPart != null)
            {
                SpriteStudioAnimUtility.SetSSUVRect(ssPart, coms);

                PartsRootDictionary[aniKey].SetSpritesAnimationFrameRange(
                    PartsRootInitInfo[PrefabName.BattleTurn]["startFrame"],
                    PartsRootInitInfo[PrefabName.BattleTurn]["endFrame"],
                    false);

                parts.SsAnim.AnimationFinished = AttackTurnCutInTextCallBack;
                PartsRootDictionary[PrefabName.BattleTurn.ToString()].PlaySpriteAnimation(PrefabName.BattleTurn.ToString(), false);
                ShowPrefab(PrefabName.BattleTurn, 0);
            }
        }
    }

    /// <summary>
    /// エネミーターンのカットイン演出表示
    /// </summary>
    public void ShowEnemyAttackTurnCutIn()
    {
        BattleAudioManager.Play(BattleAudioManager.BattleSE.LogoCutIn);

        var aniKey = PrefabName.BattleTurn.ToString();
        PartsRootDictionary[aniKey].SetChildTextId("TextTurn", "screen_battle_turn03");

        var parts = PartsRootDictionary[aniKey].GetUIParts("BattleTurn");
        if (parts != null)
        {
            var coms = "battle_text_bg01";
            var ssPart = parts.SsAnim.GetPart("turn_bg_dm");
            if (ssPart != null)
            {
                SpriteStudioAnimUtility.SetSSUVRect(ssPart, coms);

                PartsRootDictionary[aniKey].SetSpritesAnimationFrameRange(
                    PartsRootInitInfo[PrefabName.BattleTurn]["startFrame"],
                    PartsRootInitInfo[PrefabName.BattleTurn]["endFrame"],
                    false);

                parts.SsAnim.AnimationFinished = AttackTurnCutInTextCallBack;
                PartsRootDictionary[PrefabName.BattleTurn.ToString()].PlaySpriteAnimation(PrefabName.BattleTurn.ToString(), false);
                ShowPrefab(PrefabName.BattleTurn, 0);
            }
        }
    }

    public void ShowMultiPlayerAttackTurnCutIn(int restTurnNum)
    {
        BattleAudioManager.Play(BattleAudioManager.BattleSE.LogoCutIn);

        var aniKey = PrefabName.BattleTurn.ToString();
        var textKey = "screen_battle_turn04";
        var turnMultiText = "screen_battle_turn05";
        var coms = "4";

        // Any rest count below 1, including negatives, switches to the screen_battle_turn06 text
        // and the battle_text_bg02 region. Otherwise screen_battle_turn04 and battle_text_bg04 are
        // used.
        if (restTurnNum < 1)
        {
            textKey = "screen_battle_turn06";
            turnMultiText = string.Empty;
            coms = "2";
        }
        var strText = Toolbox.SystemText.Get(turnMultiText);
        // Inserts the count into the looked-up text. For example, restTurnNum 3 turns each {0}
        // into 3.
        strText = strText.Replace("{0}", restTurnNum.ToString());

        PartsRootDictionary[aniKey].SetChildTextId("TextTurn", textKey);
        PartsRootDictionary[aniKey].SetChildText("MultiTextTurn", strText);

        var parts = PartsRootDictionary[aniKey].GetUIParts("BattleTurn");
        if (parts != null)
        {
            // Builds the region name from the suffix chosen above, giving battle_text_bg04 or
            // battle_text_bg02.
            var coms1 = "battle_text_bg0" + coms;
            var ssPart = parts.SsAnim.GetPart("turn_bg_dm");
            if (ssPart != null)
            {
                SpriteStudioAnimUtility.SetSSUVRect(ssPart, coms1);

                PartsRootDictionary[aniKey].SetSpritesAnimationFrameRange(
                    PartsRootInitInfo[PrefabName.BattleTurn]["startFrame"],
                    PartsRootInitInfo[PrefabName.BattleTurn]["endFrame"],
                    false);

                parts.SsAnim.AnimationFinished = AttackTurnCutInTextCallBack;
                PartsRootDictionary[PrefabName.BattleTurn.ToString()].PlaySpriteAnimation(PrefabName.BattleTurn.ToString(), false);
                ShowPrefab(PrefabName.BattleTurn, 0);
            }
        }
    }

    /// <summary>
    /// アタックターンカットイン用のスプライトアニメーションコールバック
    /// </summary>
    public void AttackTurnCutInTextCallBack(SsSprite sprite)
    {
        //ループする範囲の開始と終了フレームを設定する
        var startFrame = 7;
        var endFrame = 57;
        var loop = 1;
        // Reuses the sprite that just finished. It rewinds to frame 7 and plays frames 7 to 57
        // once, then hands off to AttackTurnCutInRestartCallBack.
        sprite._startAnimeFrame = startFrame;
        sprite._endAnimeFrame = endFrame;
        sprite._animeFrame = startFrame;
        sprite.AnimationFinished = AttackTurnCutInRestartCallBack;
        sprite.PlayCount = loop;
        sprite.Play();
    }

    /// <summary>
    /// アタックターンカットイン再開用コールバック
    /// </summary>
    public void AttackTurnCutInRestartCallBack(SsSprite sprite)
    {
        var aniKey = PrefabName.BattleTurn.ToString();
        //テキストをClearしておく
        PartsRootDictionary[aniKey].SetChildText("TextTurn", string.Empty);
        PartsRootDictionary[aniKey].SetChildText("MultiTextTurn", string.Empty);

        var textStartFrame = 57;
        var endFrame = 69;
        var loop = 1;

        sprite._startAnimeFrame = textStartFrame;
        sprite._endAnimeFrame = endFrame;
        sprite._animeFrame = textStartFrame;
        // No hook is set, so the chain ends after frames 57 to 69 play once.
        sprite.AnimationFinished = null;
        sprite.PlayCount = loop;

        sprite.Play();
    }

    /// <summary>
    /// 指定したオブジェクトIDのターンハンドの表示を切り替える
    /// オブジェクトIDは0から始まるので画面上の番号とは対応しない。
    /// </summary>
    public void ChangeEnemyTurnVisibleState(int objectId, bool state)
    {
        // Turn text fields for enemies are numbered after the first ENEMY_NUM fields, hence the
        // offset. The key is indexed directly, so it must exist.
        var aniKey = PrefabName.BattleTextField.ToString() + "_" + (objectId + ENEMY_NUM).ToString();
        PartsRootDictionary[aniKey].SetActive(state);
    }

    /// <summary>
    /// 指定したオブジェクトIDのエネミーゲージの表示を切り替える
    /// </summary>
    public void ChangeEnemyGaugeVisibleState(int objectId, bool state)
    {
        // Gauges use objectId without the offset, and a missing key is skipped silently.
        var aniKey = PrefabName.BattleEnemy_RGBA16.ToString() + "_" + (objectId).ToString();
        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            PartsRootDictionary[aniKey].SetActive(state);
        }
    }

    /// <summary>
    /// 複数台でのバトル負けクライアントの返答待ち
    /// </summary>
    private IEnumerator WaitClientResponseNT()
    {
        // Waits one second before polling, then checks once per frame until the client reports a
        // continue-lose. There is no timeout, so the coroutine runs until the client reports.
        yield return new WaitForSeconds(1);
        while (!Toolbox.PhotonConnector.PhotonStateManager.IsContinueLose())
        {
            yield return 0;
        }

        BattleFinishNetworkCall();
    }

    /// <summary>
    /// 複数台でのバトル負けクライアントの返答待ち
    /// </summary>
    private IEnumerator WaitClientResponse()
    {
        // Bluetooth counterpart of WaitClientResponseNT, with the same one-second wait and
        // per-frame poll.
        yield return new WaitForSeconds(1);
        while (!Toolbox.BlueToothStateManager.IsContinueLose())
        {
            yield return 0;
        }

        BattleFinishNetworkCall();
    }

    public void BattleFinishNetworkCall()
    {
        Console.LogCurrentMethod();

        //マルチプレイでは接続を切る
        HideWaitOtherMessageBox();
        // Photon is checked first. The Bluetooth path also clears BlueToothStateManager and the
        // Multiplay data before the battle is finished.
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            Toolbox.PhotonConnector.PhotonDisconnect();
            NetworkMultiPlay.AllClear();
        }
        else if(Toolbox.BlueToothConnector.IsMultiplay)
        {
            Toolbox.BlueToothConnector.BlueToothDisconnect();
            Toolbox.BlueToothStateManager.Clear();
            Mirabex.Data.Multiplay.AllClear();
        }
        // Passes Success directly, so the finish flow below always proceeds after the disconnect.
        BattleFinishedCallBack(NetworkTaskBase.EndCode.Success);
    }

    /// <summary>
    /// クエスト失敗処理。
    /// </summary>
    public void BattleFinishedCallBack(NetworkTaskBase.EndCode endCode)
    {
        // Any other end code returns without finishing. The screen stays as it is and no further
        // step is taken.
        if (endCode != NetworkTaskBase.EndCode.Success)
        {
            return;
        }
        // For a raid quest, the raid result goes first and the quest result is posted only from
        // RaidBattleFinishedCallBack. Non-raid quests go straight to BattleFinishProc.
        if (SelectQuestInfo.IsRaidEventQuest)
        {
            //レイドの時のみ送信する
            var eventInfo = DataRaidEventInfo.GetOpenEvent();
            Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidEventResult, true);
            // Posts the event id, the selected helper's user id, false, the accumulated raid
            // damage and the selected raid id.
            Toolbox.NetworkManager.SetParam_RaidResult(eventInfo.EventId.ToString(), UserStatus.SelectHelper.UserId, false, RaidManager.GetInstance().RaidDamage, DataRaidEventInfo.SelectQuestRaidInfo.RaidId);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(RaidBattleFinishedCallBack));
        }
        else
        {
            BattleFinishProc(false);
        }
    }

    public void RaidBattleFinishedCallBack(NetworkTaskBase.EndCode endCode)
    {
        if (endCode != NetworkTaskBase.EndCode.Success)
        {
            return;
        }
        // Reached only after a successful raid-result post. A failed post leaves the battle screen
        // in place.
        BattleFinishProc(true);
    }

    private void BattleFinishProc(bool isRaid)
    {
        BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);

        // Shared teardown of the battle UI and battle objects. In the raid branch it is handed to
        // SetNextScreen, and in the other branch it runs after the fade.
        var destroyUICallBack = new System.Action(() =>
        {
            DestroyUIPrefabInstance();
            DestroyBattle();
        });
        if (isRaid)
        {
            // Marks the result data before it is posted with quest id and the value 1. The next
            // screen is opened whatever end code comes back.
            QuestResultPostData.is_raid_loss = true;
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestResult, true);
            Toolbox.NetworkManager.SetParam_QuestResult(1, (int)UserStatus.SelectQuestId, QuestResultPostData);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((endCode) => 
            {
                Toolbox.UIManager.SetNextScreen("ScreenResult1", destroyUICallBack, null, true, false);
            }));
        }
        else
        {
            // Non-raid defeat fades to black over 0.5 seconds, tears the battle down, then sends
            // the return-home request.
            UI.FadeOut(0.5f, Color.black, "FadeGUI", () =>
            {
                destroyUICallBack();
                Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);
                Toolbox.NetworkManager.SetParam_ToHome();
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
                {
                    // The end code is ignored, so the Main scene loads even if the return-home
                    // request fails.
                    Toolbox.SceneManager.ChangeScene("Main");
                }));
            }, false, UITweener.Method.Linear);
        }
    }


    /// <summary>
    /// エネミーに関するUIオブジェクトを削除する
    /// </summary>
    public void DestroyEnemyUIObject()
    {
        // Enemies are 1-based here. Enemy n pairs with text field n + ENEMY_NUM; for example, with
        // ENEMY_NUM 3, enemy 1 pairs with field 4.
        for (int enemyId = 1; enemyId <= ENEMY_NUM; ++enemyId)
        {
            var eneKey = PrefabName.BattleEnemy_RGBA16 + "_" + enemyId.ToString();
            var txtKey = PrefabName.BattleTextField + "_" + (enemyId + ENEMY_NUM).ToString();

            // Only complete pairs are removed. If just one of the two keys exists, neither object
            // is destroyed.
            if (PartsRootDictionary.ContainsKey(eneKey) && PartsRootDictionary.ContainsKey(txtKey))
            {
                // Destroys the object three levels above the registered part, so the whole prefab
                // instance goes, not just the part.
                var eneObj = PartsRootDictionary[eneKey].transform.parent.parent.parent.gameObject;
                var txtObj = PartsRootDictionary[txtKey].transform.parent.parent.parent.gameObject;
                Destroy(eneObj);
                Destroy(txtObj);

                // Removing the keys keeps later ContainsKey checks, such as the gauge toggle, from
                // finding destroyed objects.
                PartsRootDictionary.Remove(eneKey);
                PartsRootDictionary.Remove(txtKey);
            }
        }
    }

    /// <summary>
    /// チュートリアルウィンドウを作る。
    /// </summary>
    public void CreateTutorialWindow(int no, System.Action func)
    {
        var aniKey = PrefabName.tutorialWindow.ToString();
        if (PartsRootDictionary.ContainsKey(aniKey))
        {
            // The id is shifted by a fixed offset before building keys. For example, 990 becomes
            // 1, giving tutorial_text_001, tutorial_text_title_001 and sprite tutorial_img_01.
            no -= 989;
            var textTitleKey = "tutorial_text_title_" + string.Format("{0:D3}", no);
            var textKey = "tutorial_text_" + string.Format("{0:D3}", no);

            var descText = Toolbox.SystemText.Get(textKey);
            var titleText = Toolbox.SystemText.Get(textTitleKey);
            PartsRootDictionary[aniKey].SetChildText("tutorialText", descText);
            PartsRootDictionary[aniKey].SetChildText("titleText", titleText);

            var descButton = PartsRootDictionary[aniKey].GetButtonComponent("ButtonOk");
            if (descButton != null)
            {
                descButton.AnimEndFunc = TappedTutorialButton;   // コールバック
                // The offsets are relative, so each call moves the button and the image one more
                // unit along z.
                descButton.gameObject.transform.localPosition += new Vector3(0, 0, -1);
            }

            // The sprite name is not zero-padded like the text keys. A shifted id of 12 gives
            // tutorial_img_012.
            PartsRootDictionary[aniKey].GetUIParts("UISprite").Sprite.spriteName = "tutorial_img_0" + no.ToString();
            PartsRootDictionary[aniKey].GetUIParts("UISprite").gameObject.transform.localPosition += new Vector3(0, 0, -1);

            // Stored for TappedTutorialButton. Only the latest window's action is kept.
            TutorialWindowCallBack = func;
            PartsRootDictionary[aniKey].SetActive(true);
        }

    }

    /// <summary>
    /// チュートリアルウィンドウのボタンを押した時の処理。
    /// </summary>
    private void TappedTutorialButton(GameObject obj)
    {
        var aniKey = PrefabName.tutorialWindow.ToString();
        PartsRootDictionary[aniKey].SetActive(false);
        // Hides the window first and then invokes the stored action. This needs a non-null action
        // from CreateTutorialWindow.
        TutorialWindowCallBack();
    }

    private void CreateItemShopScreen()
    {
        // Resets the purchase state so each shop opening starts from NotStart with no item
        // selected.
        itemNo = 0;
        isBuyNow = false;
        NowPhase = ScreenItemMenu.PurchasePhase.NotStart;

        // Hides every child of the GUI panel. DestroyItemShopUIPrefabInstance later reactivates
        // all of them, including any that were inactive before.
        GameObject guiObject = Toolbox.UIManager.GetPanel("GUI", false);
        foreach (Transform child in guiObject.transform)
        {
            child.gameObject.SetActive(false);
        }
        CreateGlobalMenu();
        CreateShopUIPrefabInstance();
        SetTopMenuButtonText();
        SetTopMenuBackButton();
        SetTopMenuSwitchButtonVisible();
        ShowHomeBg();
        ShowHomeTitle();

        // shop_close must parse as an integer, or int.Parse throws. Values below 1 build the item
        // list and scroll UI, and others show the shop-closed panel.
        if (int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)
        {
            SetMenuBuyButton();
            SetReadMeButton();
            ShowMenu();
            ShowReadMe();
            SetSlideObject();
            CreateScrollBar();
        }
        else
        {
            SetKakinStop();
        }

        EnableScreenBlocker(false);
        funcState = PurchaseInitialize;//スクロールバーの位置設定はボタンが生成されて位置が決まってからでないと計算できないので次のステートに移す
        // Fades in only after the state function is set, so PurchaseInitialize can place the
        // scroll bar once the buttons exist.
        UI.FadeIn(0.2f, Color.black, "FadeGUI");
    }

    public void DestroyItemShopUIPrefabInstance()
    {
        // The slide manager is stopped only when the open branch was built. The check must match
        // the value used by CreateItemShopScreen.
        if (int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)
        { 
          SlideManager.canSlide = false; //スクロールをストップ
        }

        //UIParts削除
        foreach (var pair in ShopPartsRootDictionary)
        {
            // Each shop part destroys its own UI objects before the dictionaries are replaced
            // below.
            pair.Value.DestroyUIObject();
        }
        if (itemBox) Destroy(itemBox.gameObject);   // アイテム購入確認用ボックス削除

        //スライド拡張クラスと、このゲームオブジェクトをデストロイ
        if (anchorObj != null)
        {
            Toolbox.UIManager.RemoveObject("TopGUI", anchorObj);
            Destroy(anchorObj);
        }
        // Re-fetched from this GameObject before destroying, so the component removed is the one
        // actually attached.
        SlideManager = gameObject.GetComponent<MirabexUISlideManager>();
        if (SlideManager != null) Destroy(SlideManager);

        //一旦空っぽにする
        ShopPartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        // Together with the reset just above, this gives SetShopPrefabInitParams empty maps, so
        // its Add calls do not throw on duplicate keys when the shop is rebuilt.
        ShopPartsRootInitInfo = new Dictionary<ScreenBattle.ShopPrefabName, Dictionary<string, float>>();


        //ボタンハンドラを解除
        var gMenuInstance = GlobalMenuFactory.instance;
        if (gMenuInstance != null)
        {
            gMenuInstance.DestroyGlobalMenu();
        }

        GameObject guiObject = Toolbox.UIManager.GetPanel("GUI", false);
        // Undoes the hiding done by CreateItemShopScreen by activating every GUI child.
        foreach (Transform child in guiObject.transform)
        {
            child.gameObject.SetActive(true);
        }
        // Clears the state function, so no further shop state runs after teardown.
        funcState = null;
    }


    public void SetShopPrefabInitParams()
    {
        // Dictionary.Add throws on duplicates, so this must run on an empty ShopPartsRootInitInfo,
        // either fresh or after DestroyItemShopUIPrefabInstance.
        ShopPartsRootInitInfo.Add(ShopPrefabName.HomeBg,
            new Dictionary<string, float> { 
                { "loop",1f },
                { "isClear",0f },
                { "startFrame",-1f },
                { "endFrame",-1f },
                { "depth", -100f }
            });

        ShopPartsRootInitInfo.Add(ShopPrefabName.HomeTitle,
            new Dictionary<string, float> { 
                { "loop",1f },
                { "isClear",0f },
                { "startFrame",-1f },
                { "endFrame",-1f },
                { "depth", 1f }
            });

        // The branch must match CreateItemShopScreen: the open shop needs the list, scroll, item
        // and line entries, and the closed shop needs only KakinStop.
        if (int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)
        {         
            ShopPartsRootInitInfo.Add(ShopPrefabName.ShopList,
            new Dictionary<string, float> { 
                { "loop",1f },
                { "isClear",0f },
                { "startFrame",-1f },
                { "endFrame",-1f },
                { "num", ScreenItemMenu.ITEM_NUM }
            });

            ShopPartsRootInitInfo.Add(ShopPrefabName.ScrollPaper,
            new Dictionary<string, float> { 
                { "loop",1f },
                { "isClear",0f },
                { "startFrame",-1f },
                { "endFrame",-1f },
            });

            ShopPartsRootInitInfo.Add(ShopPrefabName.Item,
            new Dictionary<string, float> { 
                { "loop",1f },
                { "isClear",0f },
                { "startFrame",-1f },
                { "endFrame",-1f },
                { "depth", 100f }
            });

            ShopPartsRootInitInfo.Add(ShopPrefabName.Line,
            new Dictionary<string, float> { 
                { "loop",1f },
                { "isClear",0f },
                { "startFrame",-1f },
                { "endFrame",-1f },
            });
        }
        else
        {
            // In the closed state, only depth is given for the KakinStop panel, with no loop or
            // frame keys.
            ShopPartsRootInitInfo.Add(ShopPrefabName.KakinStop,
            new Dictionary<string, float> { 
                { "depth", 1f }
            });
        }
    }





}
