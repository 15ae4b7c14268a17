/*
 * Drives three parts of the battle screen. It draws the combo counter as digit sprites, with an
 * extra two-phase milestone animation at combos 5, 11 and 21. It runs the pause-menu dialog with
 * its Yes/No give-up buttons, and the tango balloon and character-icon taps. It also chains the
 * message boxes that follow a lost battle, which lead to continuing with orbs, the shop, or a hint
 * box and then the quest-result upload and teardown. Class fields carry state between these calls
 * and callbacks: shibuiPrefabName and isShibuiPlaying for the milestone animation,
 * isMainMenuButtonOpen and isLockTapIcon for the dialog, and isCharaWindowPressing for the card
 * press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using static Mirabex.Data;

/// <summary>
/// バトル画面のメインクラス
/// </summary>
public partial class ScreenBattle : ScreenControllerBase
{
    /// <summary>
    /// コンボ中のエフェクトの表示を変更する
    /// </summary>
    /// <remarks>
    /// ArgumentOutOfRange発生時ないでコンボ表記が変わらない事象があったためそれを回避するためにロジックを変更。
    /// </remarks>
    /// <param name="comboNum">コンボ数（コンボ演出用にカウントアップしていない数値）</param>
    public void SetComboText(int comboNum)
    {
        #region 渋いコンボ再生チェック
        // Only the exact counts 5, 11 and 21 start a milestone; for example 11 selects
        // BattleComboShibu2. The name goes into the shibuiPrefabName field rather than a local
        // because the finish callbacks read it later to continue and hide the same animation.
        bool isShibuiCombo = false;
        if (comboNum == 5)
        {
            shibuiPrefabName = "BattleComboShibu1";
            isShibuiCombo = true;
        }
        else if (comboNum == 11)
        {
            shibuiPrefabName = "BattleComboShibu2";
            isShibuiCombo = true;
        }
        else if (comboNum == 21)
        {
            shibuiPrefabName = "BattleComboShibu3";
            isShibuiCombo = true;
        }
        // If the chosen prefab is not registered, no milestone plays, but the digit update below
        // still runs.
        if (isShibuiCombo && PartsRootDictionary.ContainsKey(shibuiPrefabName))
        {
            ///※演出が必ず終了するとは限らない（2連続で発動するケース）次の演出が発動するときは前回の演出のコールバックを削除しておかないと1つめの演出のコールバックを上書きしてしまうためこの状態が発生/
            ///２連続の演出は配置した上の演出を再生する。
            if (isShibuiPlaying)
            {
                // This indexes all three milestone keys directly, so all three must be in
                // PartsRootDictionary whenever any one of them is playing; a missing key throws
                // here before the digits are updated.
                PartsRootDictionary["BattleComboShibu1"].SetSpriteAnimationFinishCallBack("BattleComboShibu1", null);
                PartsRootDictionary["BattleComboShibu2"].SetSpriteAnimationFinishCallBack("BattleComboShibu2", null);
                PartsRootDictionary["BattleComboShibu3"].SetSpriteAnimationFinishCallBack("BattleComboShibu3", null);
                PartsRootDictionary["BattleComboShibu1"].SetActive(false);
                PartsRootDictionary["BattleComboShibu2"].SetActive(false);
                PartsRootDictionary["BattleComboShibu3"].SetActive(false);
                isShibuiPlaying = false;
            }
            // The first phase plays only frames 0–30. Its finish callback waits one second and
            // then plays frames 30–59, so one animation is split across two callbacks.
            PartsRootDictionary[shibuiPrefabName].SetSpriteAnimationFrameRange(shibuiPrefabName, 0, 30, false);
            PartsRootDictionary[shibuiPrefabName].SetSpriteAnimationFinishCallBack(shibuiPrefabName, ComboShibuiFinishCallBack);
            PartsRootDictionary[shibuiPrefabName].PlaySpriteAnimation(shibuiPrefabName, false);
            PartsRootDictionary[shibuiPrefabName].SetActive(true);
            // The flag stays true until ComboShibuiFinishedCallBack runs. A milestone reached
            // before that therefore passes through the reset block above.
            isShibuiPlaying = true;
        }
        #endregion

        #region コンボ数のBattleCombo01:0～9，02:10～19，03:20～○○，◎◎
        int i_uiIndex = 0;
        if (comboNum <= 10)
        {
            i_uiIndex = 1;
        }
        else if (comboNum <= 20)
        {
            i_uiIndex = 2;
        }
        else
        {
            i_uiIndex = 3;
        }
        #endregion

        i_uiIndex = 3;


        // The index string is built into every part and sprite name below; index 3 gives parts
        // such as "hit3_100", "hit3_010" and "hit3_001" and sprites such as "battle_hit3_4".
        string s_uiIndex = i_uiIndex.ToString();
        /// ※多段ヒットがUI上絵の取得にひっかかるため※
        /// 「コンボ01」のBattleComboまで固定
        string s_uiName = ScreenBattle.PrefabName.BattleCombo.ToString();
        string targetUiName = s_uiName + s_uiIndex;
        SsSprite targetUiSsAnim;

        ///コンボの桁数
        int figureCnt = comboNum.ToString().Length;
        /// 0000番台の桁数
        int hundred = 0;
        /// 000番台の桁数
        int ten = 0;
        /// 0を外した桁数
        int figure = 0;

        // figureCnt was taken from the unreduced count, and comboNum is then stripped one digit at
        // a time. Example 123: hundred = 1 leaves 23, ten = 2 leaves 3, figure = 3. For 7, hundred
        // and ten stay 0 and figure is 7.
        if (100 <= comboNum)
        {
            // comboNum / 100 is integer division, so the value is already truncated before
            // FloorToInt receives it.
            hundred = Mathf.FloorToInt(comboNum / 100);
            comboNum = comboNum - (hundred * 100);
        }
        if (10 <= comboNum)
        {
            ten = Mathf.FloorToInt(comboNum / 10);
            comboNum = comboNum - (ten * 10);
        }
        // For a non-negative count the remainder is already below 10 here, so % 10 leaves it
        // unchanged.
        figure = comboNum % 10;

        // 一段目
        if (3 <= i_uiIndex)
        {
            // Each digit has a plain part and an "_ef" part, and both get the same sprite so they
            // stay in step. Counts under three digits get the invisible sprite for the hundreds
            // position instead of a leading zero.
            targetUiSsAnim = PartsRootDictionary[s_uiName].GetUIParts(targetUiName).SsAnim;
            SsPart usPart100 = targetUiSsAnim.GetPart("hit" + s_uiIndex + "_100");
            SsPart ufPart100 = targetUiSsAnim.GetPart("hit" + s_uiIndex + "_100_ef");
            string f1 = string.Empty;
            if (3 <= figureCnt)
            {
                f1 = "battle_hit" + s_uiIndex + "_" + hundred.ToString();
            }
            else
            {
                f1 = "battle_hit" + s_uiIndex + "_invisible";
            }
            SpriteStudioAnimUtility.SetSSUVRect(usPart100, f1, true);
            SpriteStudioAnimUtility.SetSSUVRect(ufPart100, f1, true);
        }

        //二段目
        targetUiSsAnim = PartsRootDictionary[s_uiName].GetUIParts(targetUiName).SsAnim;
        SsPart usPart010 = targetUiSsAnim.GetPart("hit" + s_uiIndex + "_010");
        SsPart ufPart010 = targetUiSsAnim.GetPart("hit" + s_uiIndex + "_010_ef");
        string f2 = string.Empty;
        // The tens position is decided by the digit count, not by the value of ten, so an inner
        // zero still shows: 105 draws 1, 0, 5, while 5 hides both upper positions.
        if (2 <= figureCnt)
        {
            f2 = "battle_hit" + s_uiIndex + "_" + ten.ToString();
        }
        else
        {
            f2 = "battle_hit" + s_uiIndex + "_invisible";
        }
        SpriteStudioAnimUtility.SetSSUVRect(usPart010, f2, true);
        SpriteStudioAnimUtility.SetSSUVRect(ufPart010, f2, true);
        //三段目
        targetUiSsAnim = PartsRootDictionary[s_uiName].GetUIParts(targetUiName).SsAnim;
        SsPart usPart001 = targetUiSsAnim.GetPart("hit" + s_uiIndex + "_001");
        SsPart ufPart001 = targetUiSsAnim.GetPart("hit" + s_uiIndex + "_001_ef");
        // The ones digit is always drawn, so a count of 0 shows "0".
        string f3 = "battle_hit" + s_uiIndex + "_" + figure.ToString();
        SpriteStudioAnimUtility.SetSSUVRect(usPart001, f3, true);
        SpriteStudioAnimUtility.SetSSUVRect(ufPart001, f3, true);

        // All six parts are set before the target UI is made the only active one under BattleCombo
        // and the prefab is shown.
        PartsRootDictionary[s_uiName].SetActiveOnlySpecifiedObject(targetUiName);
        ShowPrefab(PrefabName.BattleCombo);
    }

    /// <summary>
    /// コンボ表示（渋い）演出終了コールバック
    /// </summary>
    /// <param name="sprite">アニメーション演出を再生してたシブイ</param>
    public void ComboShibuiFinishCallBack(SsSprite sprite)
    {
        // The finish callback only starts a coroutine, so the one-second hold does not block. The
        // coroutine runs on this component and stops if its GameObject is deactivated or
        // destroyed.
        StartCoroutine(ComboShibuiWait());
    }
    /// <summary>
    /// 渋いコンボは演出終了後１秒間見栄を確定させられる仕様なので１秒待ってから次にシブイ用のコールバックにとぶ。
    /// </summary>
    public IEnumerator ComboShibuiWait()
    {
        // Holds the pose reached at frame 30 for one second before the second phase.
        yield return new WaitForSeconds(1.0f);
        ComboShibuiWaitEndCallBack();
    }

    /// <summary>
    /// コンボ見栄終了時コールバック
    /// </summary>
    public void ComboShibuiWaitEndCallBack()
    {
            // shibuiPrefabName is read at the moment the wait ends, so the prefab played is
            // whichever one the field names then.
            if (PartsRootDictionary.ContainsKey(shibuiPrefabName))
            {
                // The second phase covers frames 30–59. Its end goes to
                // ComboShibuiFinishedCallBack, which closes the sequence.
                PartsRootDictionary[shibuiPrefabName].SetSpriteAnimationFrameRange(shibuiPrefabName, 30, 59, false);
                PartsRootDictionary[shibuiPrefabName].SetSpriteAnimationFinishCallBack(shibuiPrefabName, ComboShibuiFinishedCallBack);
                PartsRootDictionary[shibuiPrefabName].PlaySpriteAnimation(shibuiPrefabName, false);
            }
    }
    /// <summary>
    /// コンボ演出終了時コールバック
    /// </summary>
    /// <param name="sprite">渋いコンボのアニメーション</param>
    public void ComboShibuiFinishedCallBack(SsSprite sprite)
    {
            if (PartsRootDictionary.ContainsKey(shibuiPrefabName))
            {
                // The callback is removed before the prefab is hidden so it cannot fire again.
                // Clearing isShibuiPlaying means the next milestone skips the reset block in
                // SetComboText.
                PartsRootDictionary[shibuiPrefabName].SetSpriteAnimationFinishCallBack(shibuiPrefabName, null);
                PartsRootDictionary[shibuiPrefabName].SetActive(false);
                isShibuiPlaying = false;
            }
    }
    /// <summary>
    /// タンゴウィンドウタップ
    /// </summary>
    /// <param name="tappedPrefab">タップされたタンゴウィンドウのプレハブ</param>
    public void TappedBattleTankaFukidashi(GameObject tappedPrefab)
    {
        // The tapped object sits four transform levels below the skill window root, and that
        // root's name is the PartsRootDictionary key. Changing the prefab hierarchy depth breaks
        // this lookup.
        GameObject selectedSkillWindow = tappedPrefab.transform.parent.parent.parent.parent.gameObject;
        GarbezaUIParts tappedParts = PartsRootDictionary[selectedSkillWindow.name].GetUIParts("TankaFukidashi");
        GarbezaUICommonButton buttonScript = tappedParts.GetComponent<GarbezaUICommonButton>();
        // The balloon button is disabled and muted at once so repeated taps do not send further
        // messages.
        buttonScript.Disable = true;
        buttonScript.isPlaySound = false;
        // SendMessage dispatches by name, so "TangoTap" must match a method on the receiver. The
        // tutorial variant below differs only in the message name.
        Container.TangoTapReceiver.SendMessage("TangoTap", selectedSkillWindow);
    }
    public void TappedBattleTutorialTankaFukidashi(GameObject tappedPrefab)
    {
        GameObject selectedSkillWindow = tappedPrefab.transform.parent.parent.parent.parent.gameObject;
        GarbezaUIParts tappedParts = PartsRootDictionary[selectedSkillWindow.name].GetUIParts("TankaFukidashi");
        GarbezaUICommonButton buttonScript = tappedParts.GetComponent<GarbezaUICommonButton>();
        buttonScript.Disable = true;
        buttonScript.isPlaySound = false;
        // The same steps as the normal tap, but it sends "TutorialTangoTap" to the receiver.
        Container.TangoTapReceiver.SendMessage("TutorialTangoTap", selectedSkillWindow);
    }

    /// <summary>
    /// ダイアログのYボタンタップ
    /// </summary>
    /// <param name="obj">パラメータが渡されないとメソッドが動かなくなる為obj変数を指定。但し使用不可</param>
    public void TappedDialogYesButton(GameObject obj)
    {
        // Unlike the No button, Yes does not re-enable touch or unlock icon taps, because the
        // battle goes on to the give-up ending.
        HidePrefab(PrefabName.BattleDialog);
        MenuAudioManager.Play(MenuAudioManager.MenuSE.OK);
        isMainMenuButtonOpen = false;
        // The warp point objects go only once Yes is tapped; No leaves them to the battle.
        WarpController.Instance.DestroyWarpPointObjects();

        ///ギブアップ処理
        string prefabName = PrefabName.BattleGiveUp.ToString();
        // BattleFinishNetworkCall is reached only through the give-up animation's finish callback,
        // so if this prefab is absent nothing further happens. The callback is registered before
        // the prefab is activated and played, so it is in place when the animation ends.
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            HideWaitOtherMessageBox();
            PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("BattleGiveup", BattleGiveUpFinishCallBack);
            PartsRootDictionary[prefabName].SetActive(true);
            PartsRootDictionary[prefabName].PlaySpriteAnimation("BattleGiveup", false);
        }
    }

    /// <summary>
    /// ギブアップ時の演出終了コールバック
    /// </summary>
    /// <param name="sprite">アニメーションパーツ</param>
    public void BattleGiveUpFinishCallBack(SsSprite sprite)
    {
        // Ends the battle over the network only after the give-up animation has finished.
        BattleFinishNetworkCall();
    }

    /// <summary>
    /// ダイアログのNOボタンタップ
    /// ロック解除
    /// </summary>
    /// <param name="obj">パラメータが渡されないとメソッドが動かなくなる為obj変数を指定。但し使用不可</param>
    public void TappedDialogNoButton(GameObject obj)
    {
        // Reverses exactly what opening the menu did: touch is enabled again and the card icon
        // lock is released.
        HidePrefab(PrefabName.BattleDialog);
        MenuAudioManager.Play(MenuAudioManager.MenuSE.Cancel);
        isMainMenuButtonOpen = false;
        Container.TouchController.SendMessage("EnableTouch");
        SetCardIconTapLockFlag(false);
    }

    /// <summary>
    /// 【BATTLE10-5】「？」ボタンのタップ処理
    /// </summary>
    /// <param name="obj">パラメータが渡されないとメソッドが動かなくなる為obj変数を指定。但し使用不可</param>
    public void TappedMainMenuMenuButton(GameObject obj)
    {
        // In tutorial quests the menu button does nothing at all.
        if (TutorialManager.GetInstance().IsTutorialQuest())
        {
            return;
        }
        else
        {
            // The dialog text is rebuilt only when DialogType changes, since the same BattleDialog
            // prefab can carry other dialog types.
            if (DialogType != "Menu")
            {
                DialogType = "Menu";
                SetDialogText();
            }
            // isMainMenuButtonOpen makes this button a toggle. Opening disables touch and locks
            // icon taps, and closing undoes both. The Yes and No buttons also clear the flag.
            if (!isMainMenuButtonOpen)
            {
                Container.TouchController.SendMessage("DisableTouch");
                SetCardIconTapLockFlag(true);
                ShowPrefab(PrefabName.BattleDialog);
                MenuAudioManager.Play(MenuAudioManager.MenuSE.OK);
                isMainMenuButtonOpen = true;
            }
            else
            {
                HidePrefab(PrefabName.BattleDialog);
                MenuAudioManager.Play(MenuAudioManager.MenuSE.Cancel);
                isMainMenuButtonOpen = false;
                Container.TouchController.SendMessage("EnableTouch");
                SetCardIconTapLockFlag(false);
            }
        }
    }

    /// <summary>
    /// UI1001からの相談（メニューダイアログ）
    /// メニューを開いているか
    /// </summary>
    /// <returns>bool型</returns>
    public bool IsShowMenuDialog()
    {
        // Reports whether the BattleDialog prefab is visible, independent of isMainMenuButtonOpen.
        return IsShowPrefab(PrefabName.BattleDialog);
    }

    /// <summary>
    /// 【BATTLE10-5】メニューを開いている時にメニュー内のサムライアイコンタップができなくするぞー
    /// </summary>
    /// <param name="flag"></param>
    public void SetCardIconTapLockFlag(bool flag)
    {
        // isLockTapIcon is read by TappedMainMenuCardIcon and stays true while the menu dialog is
        // open.
        this.isLockTapIcon = flag;
    }

    /// <summary>
    /// 【BATTLE10-5】メインメニュータップ中のメニューでのエモーションカードアイコンタップ
    /// </summary>
    /// <param name="obj">パラメータが渡されないとメソッドが動かなくなる為obj変数を指定。タップされたサムライアイコンの情報が入っている</param>
    public void TappedMainMenuCardIcon(GameObject obj)
    {
        // The lock check comes first. The player number is then taken from the tapped object's
        // name.
        if (isLockTapIcon) return;
        int targetPlayer = MirabexUIUtility.ExtractObjectNameToInt(obj);
        // Tutorial gating: HoldDisableMenchi blocks every tap. Once the icon has been tapped and
        // before the special-skill step, further taps are ignored.
        if (TutorialManager.GetInstance().HoldDisableMenchi)
        {
            return;
        }
        if (TutorialManager.GetInstance().IsTutorialQuest() && TutorialManager.GetInstance().TappedMenchiIcon && !TutorialManager.GetInstance().StepSpecialSkill)
        {
            return;
        }
        else if (TutorialManager.GetInstance().IsTutorialQuest() && !TutorialManager.GetInstance().TappedMenchiIcon && TutorialManager.GetInstance().StepMenchi && !TutorialManager.GetInstance().StepSpecialSkill)
        {
            // ツジウンチク表示中は行動を起こしたエモーションアイコンしか反応しない
            if (TurnManager.GetInstance().GetAttackPlayerIndex() + 1 != targetPlayer)
            {
                // Icon numbers are one-based and the attack index is zero-based, so with attacker
                // index 2 only icon 3 gets past this check.
                return;
            }
            SetMainMenuMenuGrayOutClear();
            if (Instance)
            {
                Instance.HideMenchiHandCursor(true);
            }
            // Releases the tutorial's pull lock only after the gray-out and the hand cursor have
            // been cleared.
            TutorialManager.GetInstance().StepMenchiLockPull = false;
        }
        // Ordinary taps, and tutorial taps that passed the checks above, start the action for the
        // one-based player number.
        Container.MenchiController.SendMessage("MenchiStart", targetPlayer);
    }
    /// <summary>
    /// メニュー画面のプレイヤーカードタップ時処理
    /// </summary>
    /// <param name="obj">パラメータが渡されないとメソッドが動かなくなる為obj変数を指定。但し使用不可</param>
    public void MainMenuCardIconPressing(GameObject obj)
    {
        // The flag makes repeated press events open the window only once and keep the first pushed
        // character number until MainMenuCardIconPressedOff releases it.
        if (!isCharaWindowPressing)
        {
            pushedCharacterNum = MirabexUIUtility.ExtractObjectNameToInt(obj);
            isCharaWindowPressing = true;
            ChangeCharaDataWindowState(true);
        }
    }

    /// <summary>
    /// メニュー画面のプレイヤーカードタップ放した時処理
    /// </summary>
    /// <param name="obj">パラメータが渡されないとメソッドが動かなくなる為obj変数を指定。但し使用不可</param>
    public void MainMenuCardIconPressedOff(GameObject obj)
    {
        // Closes the data window only if a press actually opened it.
        if (isCharaWindowPressing)
        {
            ChangeCharaDataWindowState(false);
            isCharaWindowPressing = false;
        }
    }

    /// <summary>
    /// ターン制限が発生した時に呼び出し（バトル中に死んでリトライをする時）
    /// </summary>
    public void ShowBattleContinue()
    {
        // Kept as a separate entry point; RestartBattleContinue also comes back through here.
        CreateContinueWindow();
    }

    /// <summary>
    /// ターン制限が発生した時のコンティニューウィンドウの表示
    /// </summary>
    public void CreateContinueWindow()
    {
        // The enemy turn text and HP gauge are hidden while the continue box is up.
        // ReturnBattleMain shows them again after a successful continue.
        EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
        EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
        // The lookup by object name stops a second box from being created; an existing one only
        // has its buttons reset.
        GameObject go = GameObject.Find("ContinueWindow");
        if (go == null)
        {
            GameObject uiRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
            MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("ContinueWindow", uiRoot);
            if (msgBox != null)
            {
                // buttonState is a struct assigned field by field, so each Add stores a copy and
                // reassigning it afterwards does not change the earlier entry. The first button
                // (lbl_btn_0001) leads to CreateDoNotContinueWindow and the second (lbl_btn_0000)
                // to CheckPlayerOrbState.
                List<MirabexCommonMessageBox.MirabexMessageButtonState> messageboxButtonState = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;
                int orbFreebie = UserStatus.OrbFreebie;
                int orbPaid = UserStatus.OrbPaid;
                string orbWindowText = Toolbox.SystemText.Get("lbl_battle_0002");
                // The number shown is the sum of free and paid orbs; 3 free plus 2 paid replaces
                // %myOrb% with "5".
                orbWindowText = orbWindowText.Replace("%myOrb%", (orbFreebie + orbPaid).ToString());
                buttonState.buttonText = "lbl_btn_0001";
                buttonState.buttonTap = CreateDoNotContinueWindow;
                messageboxButtonState.Add(buttonState);
                buttonState.buttonText = "lbl_btn_0000";
                buttonState.buttonTap = CheckPlayerOrbState;
                messageboxButtonState.Add(buttonState);
                msgBox.SetMessageBoxTitleFromID("lbl_battle_0001");
                msgBox.SetMessageBoxMessageFromText(orbWindowText);
                msgBox.SetMessageBoxButtonFromID(messageboxButtonState.ToArray());
                // Raises the box 100 units above its default position; the other boxes in this
                // file use the same offset.
                msgBox.TransformRoot.transform.localPosition = new Vector2(msgBox.TransformRoot.transform.localPosition.x, msgBox.TransformRoot.transform.localPosition.y + 100f);
            }
        }
        else
        {
            MirabexCommonMessageBox msgBox = go.GetComponent<MirabexCommonMessageBox>();
            if (msgBox != null)
            {
                msgBox.ButtonReset();
            }
        }
    }
    /// <summary>
    /// バトル敗北時化すっか？あん？はい→はいが押された時
    /// </summary>
    public void CreateHintWindow()
    {
        // Fades a 0.5 black layer over FrontGUI and builds the hint box in the completion
        // callback.
        MirabexUIUtility.MirabexFadeEffectLayer(true, 0.5f, Color.black, "FrontGUI", CreateHintWindowMain);
    }
    public void CreateHintWindowMain()
    {
        GameObject go = GameObject.Find("HintWindow");
        if (go == null)
        {
            // This box goes on the TopGUI panel, while the continue-related boxes use FrontGUI.
            GameObject uiRoot = Toolbox.UIManager.GetPanel("TopGUI", false);
            MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("HintWindow", uiRoot);
            if (msgBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> messageboxButtonState = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                // 未翻訳テキストを消す処理
                var max = 1;
                // Counts usable hint ids by stopping at the first number whose title or tips text
                // is empty. Ids are zero-padded, so 7 becomes "battle_result_title007". If 001–004
                // exist and 005 is missing, max ends at 5; if all exist, the loop ends at 100.
                for (max = 1; max < 100; max++)
                {
                    string hint_title = "battle_result_title" + string.Format("{0:D3}", max);
                    string hint_tips = "battle_result_tips" + string.Format("{0:D3}", max);
                    if (Toolbox.SystemText.Get(hint_title) == string.Empty)
                    {
                        break;
                    }
                    if (Toolbox.SystemText.Get(hint_tips) == string.Empty)
                    {
                        break;
                    }
                }

                // Unity's integer Random.Range excludes the upper bound, so max 5 yields ids 1–4.
                // If 001 is already missing, max is 1 and Range(1, 1) returns 1.
                int id = Random.Range(1, max);
                // The title is passed as a text ID, while the tips text is resolved here and
                // passed as plain text.
                string title = "battle_result_title" + string.Format("{0:D3}", id);
                string tips = "battle_result_tips" + string.Format("{0:D3}", id);
                string resultHintText = Toolbox.SystemText.Get(tips);
                buttonState.buttonText = "lbl_btn_0000";
                // The single button leads to DestroyBattle(go, msgBox), which uploads the result
                // and leaves the battle.
                buttonState.buttonTap = DestroyBattle;
                messageboxButtonState.Add(buttonState);
                msgBox.SetMessageBoxTitleFromID(title);
                msgBox.SetMessageBoxMessageFromText(resultHintText);
                msgBox.SetMessageBoxButtonFromID(messageboxButtonState.ToArray());
                msgBox.TransformRoot.transform.localPosition = new Vector2(msgBox.TransformRoot.transform.localPosition.x, msgBox.TransformRoot.transform.localPosition.y + 100f);
            }
        }
        else
        {
            MirabexCommonMessageBox msgBox = go.GetComponent<MirabexCommonMessageBox>();
            if (msgBox != null)
            {
                msgBox.ButtonReset();
            }
        }
    }
    private void DestroyBattle(GameObject go, MirabexCommonMessageBox msgBox)
    {
        // The box is destroyed first, and the upload and teardown then run as a coroutine on this
        // component.
        Destroy(msgBox.gameObject);
        StartCoroutine(SendQuestResultProc());
    }

    private IEnumerator SendQuestResultProc()
    {
        // The quest parameters come from the event or the normal quest table. They are read before
        // teardown and decide the next screen at the end.
        var questId = UserStatus.SelectQuestId;
        var isEvent = (UserStatus.IsSelectQuestEvent) ? 1 : 0;
        var param = (UserStatus.IsSelectQuestEvent) ? Static.EventQuestParam.getQuestParam(questId) : Static.QuestParam.getQuestParam(questId);

        // Photon multiplayer sends the quest result and then a FirstMeeting request with four user
        // IDs, so PlayerCharacters needs at least four entries.
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestResult, true);
            Toolbox.NetworkManager.SetParam_QuestResult(isEvent, (int)questId, UserStatus.QuestResultPostData);
            // Each Connect is awaited, so the next Setup starts only after the previous request
            // has finished.
            yield return StartCoroutine(Toolbox.NetworkManager.Connect());

            Toolbox.NetworkManager.Setup(NetworkManager.Type.FirstMeeting, true);
            Toolbox.NetworkManager.SetParam_FirstMeeting(
                UserStatus.NetworkMultiPlay.PlayerCharacters[0].UserId,
                UserStatus.NetworkMultiPlay.PlayerCharacters[1].UserId,
                UserStatus.NetworkMultiPlay.PlayerCharacters[2].UserId,
                UserStatus.NetworkMultiPlay.PlayerCharacters[3].UserId
                );
            yield return StartCoroutine(Toolbox.NetworkManager.Connect());
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            // Bluetooth multiplayer makes the same two requests, taking the four IDs from
            // UserStatus.Multiplay.MultiPlayers.
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestResult, true);
            Toolbox.NetworkManager.SetParam_QuestResult(isEvent, (int)questId, UserStatus.QuestResultPostData);
            yield return StartCoroutine(Toolbox.NetworkManager.Connect());

            Toolbox.NetworkManager.Setup(NetworkManager.Type.FirstMeeting, true);
            Toolbox.NetworkManager.SetParam_FirstMeeting(
                UserStatus.Multiplay.MultiPlayers[0].UserId,
                UserStatus.Multiplay.MultiPlayers[1].UserId,
                UserStatus.Multiplay.MultiPlayers[2].UserId,
                UserStatus.Multiplay.MultiPlayers[3].UserId
                );
            yield return StartCoroutine(Toolbox.NetworkManager.Connect());
        }
        else
        {
            // For a solo raid-event quest with raid info selected, the raid result is sent before
            // the quest result. That request runs on the network manager's own coroutine host.
            if (UserStatus.SelectQuestInfo.IsRaidEventQuest && DataRaidEventInfo.SelectQuestRaidInfo != null)
            {
                var raidEvent = DataRaidEventInfo.GetOpenEvent();

                Toolbox.NetworkManager.Setup(NetworkManager.Type.RaidEventResult, true);
                Toolbox.NetworkManager.SetParam_RaidResult(raidEvent.EventId.ToString(), UserStatus.SelectHelper.UserId, true, RaidManager.GetInstance().RaidDamage, DataRaidEventInfo.SelectQuestRaidInfo.RaidId);
                yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
            }
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestResult, true);
            Toolbox.NetworkManager.SetParam_QuestResult(isEvent, (int)questId, UserStatus.QuestResultPostData);
            yield return StartCoroutine(Toolbox.NetworkManager.Connect());
        }
        // Teardown starts only after every request above has returned.
        DestroyUIPrefabInstance();
        // Unity delays Destroy until the end of the frame, so the screen selection below still
        // runs after the battle root is destroyed.
        DestroyBattle();

        // The after-story screen is chosen only for a solo quest that has a post-boss story and
        // was not already cleared beforehand; every other case goes to ScreenResult1.
        if ((int)param.StoryIdBossAfter > 0
            && param.PreviousProgress != QuestProgressType.Clear
            && !Toolbox.BlueToothConnector.IsMultiplay
            && !Toolbox.PhotonConnector.IsMultiplay)
        {
            Toolbox.UIManager.SetNextScreen("ScreenAfterStoryView", null, null, true);
        }
        else
        {
            Toolbox.UIManager.SetNextScreen("ScreenResult1", null, null, true);
        }
    }

    private void DestroyBattle()
    {
        // Stops music, destroys the battle root, clears the container, closes dynamic groups and
        // then unloads three named asset groups. Warp points are destroyed here too, because this
        // path does not pass through the dialog's Yes button.
        Toolbox.AudioManager.StopMusic();
        Destroy(Container.ScreenBattle.transform.parent.gameObject);
        Container.ClearList();
        BattleAudioManager.Instance.Clear();
        Toolbox.AssetManager.Group.CloseDynamicAll();
        Toolbox.AssetManager.UnloadGroup("[Characters]");
        Toolbox.AssetManager.UnloadGroup("[Field]");
        Toolbox.AssetManager.UnloadGroup("[HissatsuEffect]");
        WarpController.Instance.DestroyWarpPointObjects();
    }

    /// <summary>
    /// ターン制限調査用（はい→はいの次の処理）
    /// な選択したら
    /// タイムリミット発生じの分岐
    /// </summary>
    public void CheckPlayerOrbState(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // The calling box is destroyed first, so a retry from the failure box also removes that
        // box.
        Destroy(msgBox.gameObject);

        int orbFreebie = UserStatus.OrbFreebie;
        int orbPaid = UserStatus.OrbPaid;
        // Uses the locally held orb totals: a total of zero or less shows the orb-empty box, and
        // otherwise a continue request is sent whose result goes to CreateContinueFinishedWindow.
        if (0 < (orbFreebie + orbPaid))
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestContinue, true);
            Toolbox.NetworkManager.SetParam_QuestContinue();
            // The request runs on the NetworkManager's own coroutine host, so it keeps going after
            // the message box is gone.
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateContinueFinishedWindow));
        }
        else
        {
            CreateOrbEmptyWindow();
        }

    }
    /// <summary>
    /// ターン制限調査用（コンティニューを送った後に処理）
    /// </summary>
    public void CreateContinueFinishedWindow(NetworkTaskBase.EndCode endCode)
    {
        // The continue-in-progress flag below is cleared before the result is checked, so it is
        // cleared for both outcomes.
        MenuAudioManager.Play(MenuAudioManager.MenuSE.Cancel);
        /// コンティニュー中かを判定するフラグ
        Toolbox.SaveLoadManager.IsContinueWindowOpend = false;

        // On success, only the host side of a Photon or Bluetooth session sends the continue data
        // to the others. The UI is then restored, the party revived and the restart sound played.
        if (endCode == NetworkTaskBase.EndCode.Success)
        {
            // マルチ時は送信完了通知
            if (Toolbox.PhotonConnector.IsMultiplay && Toolbox.PhotonConnector.IsServer)
            {
                Toolbox.PhotonConnector.PhotonStateManager.StartContinueDataSend(new MultiplayContinueData(1));
            }
            else if (Toolbox.BlueToothConnector.IsMultiplay && Toolbox.BlueToothConnector.IsServer)
            {
                Toolbox.BlueToothStateManager.StartContinueDataSend(new MultiplayContinueData(1));
            }

            // Undoes the hides made in CreateContinueWindow.
            ReturnBattleMain();
            ContinueManager.GetInstance().Revive();
            BattleAudioManager.Play(BattleAudioManager.BattleSE.Restart);

        }
        else
        {
            // On failure, one retry button is wired back to CheckPlayerOrbState, which checks orbs
            // again and resends the continue request. The title is set to empty text.
            GameObject go = GameObject.Find("ContinueNotFinishedWindow");
            if (go == null)
            {
                GameObject uiRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
                MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("ContinueNotFinishedWindow", uiRoot);
                if (msgBox != null)
                {
                    List<MirabexCommonMessageBox.MirabexMessageButtonState> messageboxButtonState = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                    MirabexCommonMessageBox.MirabexMessageButtonState buttonState;
                    string surveyText = "net_msg_0001";
                    buttonState.buttonText = "lbl_btn_0010";//リトライは可。
                    buttonState.buttonTap = CheckPlayerOrbState;
                    messageboxButtonState.Add(buttonState);
                    msgBox.SetMessageBoxMessageFromID(surveyText);
                    msgBox.SetMessageBoxTitleFromText(string.Empty);
                    msgBox.SetMessageBoxButtonFromID(messageboxButtonState.ToArray());
                    msgBox.TransformRoot.transform.localPosition = new Vector2(msgBox.TransformRoot.transform.localPosition.x, msgBox.TransformRoot.transform.localPosition.y + 100f);
                }
            }
            else
            {
                MirabexCommonMessageBox msgBox = go.GetComponent<MirabexCommonMessageBox>();
                if (msgBox != null)
                {
                    msgBox.ButtonReset();
                }
            }
        }
    }
    /// <summary>
    /// 戦闘に戻る。敵ターン表示と敵HPゲージを再表示し、メニューボタンを有効にする。
    /// </summary>
    public void ReturnBattleMain()
    {
        // Counterpart to the hides in CreateContinueWindow; it also enables the main menu button
        // again.
        EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
        EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
        ChangeMainMenuMenuButtonEnable(true);
    }

    /// <summary>
    /// オーブが足りない時のウィンドウ表示
    /// </summary>
    public void CreateOrbEmptyWindow()
    {
        // The orb-empty box offers lbl_btn_0001, leading to CreateDoNotContinueWindow, and
        // lbl_btn_0000, leading to MoveShopScreen.
        MenuAudioManager.Play(MenuAudioManager.MenuSE.Cancel);
        GameObject go = GameObject.Find("OrbEmptyWindow");
        if (go == null)
        {
            GameObject uiRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
            MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("OrbEmptyWindow", uiRoot);
            if (msgBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> messageboxButtonState = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                buttonState.buttonText = "lbl_btn_0001";
                buttonState.buttonTap = CreateDoNotContinueWindow;
                messageboxButtonState.Add(buttonState);
                buttonState.buttonText = "lbl_btn_0000";
                buttonState.buttonTap = MoveShopScreen;
                messageboxButtonState.Add(buttonState);
                msgBox.SetMessageBoxTitleFromID("lbl_battle_0005");
                msgBox.SetMessageBoxMessageFromID("lbl_battle_0006");
                msgBox.SetMessageBoxButtonFromID(messageboxButtonState.ToArray());
                msgBox.TransformRoot.transform.localPosition = new Vector2(msgBox.TransformRoot.transform.localPosition.x, msgBox.TransformRoot.transform.localPosition.y + 100f);
            }
        }
        else
        {
            MirabexCommonMessageBox msgBox = go.GetComponent<MirabexCommonMessageBox>();
            if (msgBox != null)
            {
                msgBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// ターン制限調査用（いいえを選んだ時：次の処理）
    /// </summary>
    public void CreateDoNotContinueWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // The incoming box is destroyed first. The new box is named msgBox2 because the parameter
        // already uses msgBox.
        Destroy(msgBox.gameObject);
        MenuAudioManager.Play(MenuAudioManager.MenuSE.Cancel);
        GameObject go = GameObject.Find("DoNotContinueWindow");
        if (go == null)
        {
            GameObject uiRoot = Toolbox.UIManager.GetPanel("FrontGUI", false);
            MirabexCommonMessageBox msgBox2 = MirabexCommonMessageBox.CreateCommonMessageBox("DoNotContinueWindow", uiRoot);
            if (msgBox2 != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> messageboxButtonState = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                buttonState.buttonText = "lbl_btn_0001";
                // lbl_btn_0001 returns to the continue box through RestartBattleContinue, and
                // lbl_btn_0000 goes to ShowBattleLose.
                buttonState.buttonTap = RestartBattleContinue;
                messageboxButtonState.Add(buttonState);
                buttonState.buttonText = "lbl_btn_0000";
                buttonState.buttonTap = ShowBattleLose;
                messageboxButtonState.Add(buttonState);
                msgBox2.SetMessageBoxTitleFromID("lbl_battle_0003");
                msgBox2.SetMessageBoxMessageFromID("lbl_battle_0004");
                msgBox2.SetMessageBoxButtonFromID(messageboxButtonState.ToArray());
                msgBox2.TransformRoot.transform.localPosition = new Vector2(msgBox2.TransformRoot.transform.localPosition.x, msgBox2.TransformRoot.transform.localPosition.y + 100f);
            }
        }
        else
        {
            MirabexCommonMessageBox msgBox2 = go.GetComponent<MirabexCommonMessageBox>();
            if (msgBox2 != null)
            {
                msgBox2.ButtonReset();
            }
        }
    }

    public void RestartBattleContinue(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        Destroy(msgBox.gameObject);
        MenuAudioManager.Play(MenuAudioManager.MenuSE.Cancel);
        // Reopens the continue box, so declining and reconsidering can repeat any number of times.
        ShowBattleContinue();
    }

    public void MoveShopScreen(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        Destroy(msgBox.gameObject);
        MenuAudioManager.Play(MenuAudioManager.MenuSE.OK);

        // "shop_close" must parse as an int or int.Parse throws a FormatException. Values below 1
        // refresh user info before entering the shop.
        if (int.Parse(Static.ServerSystemParam.getParam("shop_close")) < 1)///mcw閉店解除
        {
            Toolbox.NetworkManager.Setup(NetworkManager.Type.GetUserInfo, true);
            Toolbox.NetworkManager.SetParam_GetUserInfo();
            StartCoroutine(
                Toolbox.NetworkManager.Connect(
                (endCode) =>
                {
                    // The callback does not look at endCode. The age check runs when DoCheckAge is
                    // set or PaymentLimit is above 0, and the item screen opens otherwise.
                    if (UserStatus.DoCheckAge || UserStatus.PaymentLimit > 0)
                    {
                        CheckAgePopup1();
                    }
                    else
                    {
                        GoItemScreen();
                    }
                }
                ));
        }
        else
        {
            // A value of 1 or more skips the user-info refresh and the age check.
            GoItemScreen();
        }
    }
    void GoItemScreen()
    {
        // Fades to black over 0.2 seconds with a linear curve on FadeGUI, then builds the item
        // shop screen in the completion callback.
        UI.FadeOut(
                0.2f,
                Color.black,
                "FadeGUI",
                CreateItemShopScreen,
                false,
                UITweener.Method.Linear);
    }

}
