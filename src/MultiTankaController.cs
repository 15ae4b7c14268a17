/*
 * Runs the tanka phase of a two-player battle as a state machine that Update polls every frame,
 * over either a Photon or a Bluetooth link, with Photon checked first. The overridden base methods
 * and the coroutines only set a TankaState, and Update then acts on it. Each acting case first
 * moves to Idle or Wait, so its work runs once per state change. The local player (IsPlayerMe)
 * sees the word bubbles and the count and sends the result to the peer, while the other side only
 * builds the word dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;

public class MultiTankaController:TankaControllerBase
{
    #region Fields

    /// <summary>
    /// Starts at 3. CountDown lowers it once per second, and Clear puts it back to 3 after each
    /// result.
    /// </summary>
    private int count = 3;                          //制限時間表示カウント

    private TankaStatus tankaStatus;                //短歌コントローラーステータス

    private GameObject countDown;                   //カウントダウンオブジェクト

    /// <summary>
    /// Filled by CreateTangoWord. Key -1 is read by GetFailWord as the fail text, and ShowTangoWord
    /// treats Count minus 2 as the number of tappable words.
    /// </summary>
    private Dictionary<int, string> tankaWord;      //短歌

    private Vector3[] tankaPositions;               //短歌座標

    /// <summary>
    /// Kept from ChangeStateToTankaShow and handed to SpecialSkillController by SuccessProc and
    /// FailedProc.
    /// </summary>
    private MenchiDrawerBean menchiBean;            //受信脅威ビーム情報

    private GUIText text;

    private Touch touch;

    /// <summary>
    /// Tanka id taken from the active link's MultiplayMenchiBeamData.
    /// </summary>
    private int tankaRnd;                           //短歌乱数用

    #endregion

    #region Event

	void Start () {
        tankaStatus = new TankaStatus();
        // Registers this instance so other code can reach it through Container.TankaController.
        Container.TankaController = this;
	}

	void Update () {
        var tkastatus = tankaStatus.GetCurrentStatus();
        switch(tkastatus)
        {
            case TankaState.Idle:
            break;

            case TankaState.Show:
                // Switches to Idle before the work so the bubbles are built only once. On the
                // non-local side only tankaWord is filled, so HideTankaFukidashi and GetFailWord
                // still have data to use.
                tankaStatus.ChangeStatus(TankaState.Idle);
                Toolbox.ItemRewardManager.Destory();
                if (Toolbox.PhotonConnector.IsMultiplay == true)
                {
                    if (Toolbox.PhotonStateManager.IsPlayerMe == true)
                    {
                        // テキスト
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.ShowTankaCount();
                        }

                        ShowTangoWord();
                    }
                    else
                    {
                        CreateTangoWord(Toolbox.PhotonStateManager.MultiplayMenchiBeamData.Tanka);
                    }
                }
                else if (Toolbox.BlueToothConnector.IsMultiplay == true)
                {
                    if (Toolbox.BlueToothStateManager.IsPlayerMe == true)
                    {
                        // テキスト
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.ShowTankaCount();
                        }

                        ShowTangoWord();
                    }
                    else
                    {
                        CreateTangoWord(Toolbox.BlueToothStateManager.MultiplayMenchiBeamData.Tanka);
                    }
                }
                break;

            case TankaState.Success:
                // Success and Failed share the same steps: reset count, stop the beam sound,
                // record the result with TankaManager, then start the delayed follow-up.
                tankaStatus.ChangeStatus(TankaState.Wait);
                Clear();
                BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
                TankaManager.GetInstance().SetTankaResult(true);
                StartCoroutine(SuccessProc());
                break;

            case TankaState.Failed:
                tankaStatus.ChangeStatus(TankaState.Wait);
                Clear();
                BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
                TankaManager.GetInstance().SetTankaResult(false);
                StartCoroutine(FailedProc());
                break;

            case TankaState.WaitFailed:
                // Hides the local UI, stops any coroutine started by the name CountDown, and sends
                // 0 to the peer. After 0.1 s WaitFailed sets Failed, which Update turns into a
                // false result on the next frame it runs.
                tankaStatus.ChangeStatus(TankaState.Wait);
                if (Toolbox.PhotonConnector.IsMultiplay == true)
                {
                    if (Toolbox.PhotonStateManager.IsPlayerMe == true)
                    {
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.HideTankaCount();
                        }
                        HideTankaFukidashi();
                    }
                    StopCoroutine("CountDown");
                    StartCoroutine(WaitFailed(0.1f));
                    SendTankaBattle(new MultiplayTankaData(0));
                }
                else if (Toolbox.BlueToothConnector.IsMultiplay == true)
                {
                    if (Toolbox.BlueToothStateManager.IsPlayerMe == true)
                    {
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.HideTankaCount();
                        }
                        HideTankaFukidashi();
                    }
                    StopCoroutine("CountDown");
                    StartCoroutine(WaitFailed(0.1f));
                    SendTankaBattle(new MultiplayTankaData(0));
                }
                break;

            case TankaState.WaitSuccess:
                // Same as WaitFailed but sends 1 and ends in Success. From
                // ChangeStateToTankaSuccess that adds up to 0.5 s + 0.1 s before Success, then 0.3
                // s more before ShowName.
                tankaStatus.ChangeStatus(TankaState.Wait);
                if (Toolbox.PhotonConnector.IsMultiplay == true)
                {
                    if (Toolbox.PhotonStateManager.IsPlayerMe == true)
                    {
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.HideTankaCount();
                        }
                        HideTankaFukidashi();
                    }
                    StopCoroutine("CountDown");
                    StartCoroutine(WaitSuccess(0.1f));
                    SendTankaBattle(new MultiplayTankaData(1));
                }
                else if (Toolbox.BlueToothConnector.IsMultiplay == true)
                {
                    if (Toolbox.BlueToothStateManager.IsPlayerMe == true)
                    {
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.HideTankaCount();
                        }
                        HideTankaFukidashi();
                    }
                    StopCoroutine("CountDown");
                    StartCoroutine(WaitSuccess(0.1f));
                    SendTankaBattle(new MultiplayTankaData(1));
                }
                break;

            case TankaState.Wait:
                break;
        }
	}

    protected override void TankaFinish()
    {
        // Returns to Idle so Update does nothing until the next Show, and tells MenchiController
        // to end through SendMessage.
        tankaStatus.ChangeStatus(TankaState.Idle);

        Container.MenchiController.SendMessage("MenchiEnd");
    }

    protected override void ChangeStateToTankaFailed()
    {
        // Failure goes through WaitFailed rather than Failed, so the peer gets the 0 result and
        // the UI is hidden first.
        tankaStatus.ChangeStatus(TankaState.WaitFailed);
    }

    protected override void ChangeStateToTankaSuccess()
    {
        // Delays WaitSuccess by 0.5 s instead of setting it at once.
        StartCoroutine(WaitForSuccess());
    }

    IEnumerator WaitForSuccess()
    {
        yield return new WaitForSeconds(0.5f);

        tankaStatus.ChangeStatus(TankaState.WaitSuccess);
    }

    IEnumerator FailedProc()
    {
        yield return new WaitForSeconds(0.5f);
        
        // Passes the bean stored by ChangeStateToTankaShow, or null if that was never called.
        Container.SpecialSkillController.SendMessage("ChangeStateToShowName", menchiBean);
    }
    
    IEnumerator SuccessProc()
    {
        yield return new WaitForSeconds(0.3f);
        
        Container.SpecialSkillController.SendMessage("ChangeStateToShowName", menchiBean);
    }
    
    IEnumerator WaitFailed(float sec)
    {
        yield return new WaitForSeconds(sec);

        tankaStatus.ChangeStatus(TankaState.Failed);
    }
    
    IEnumerator WaitSuccess(float sec)
    {
        yield return new WaitForSeconds(sec);

        tankaStatus.ChangeStatus(TankaState.Success);
    }

    IEnumerator CountDown()
    {
        // With count at 3 this waits 1 s three times, breaking when count hits 0. It then hides
        // the bubbles and waits 1.2 s, so Failed comes about 4.2 s after the start.
        while (count > 0)
        {
            // 1秒毎に処理を開始
            yield return new WaitForSeconds(1);
            count--;

            if (count == 0)
            {
                break;
            }
        }
        
        // テキスト
        HideTankaFukidashi();

        yield return new WaitForSeconds(1.2f);
        tankaStatus.ChangeStatus(TankaState.Failed);
    }
    #endregion

    #region Tanka

    /// <summary>
    /// Tells the peer about the time-out through the server or client call, then goes straight to
    /// Failed. This skips WaitFailed, so no result is sent through SendTankaBattle here. If neither
    /// link is in multiplay, only the bubbles are hidden.
    /// </summary>
    protected override void TankaTimeOver()
    {
        // テキスト
        HideTankaFukidashi();

        if (Toolbox.PhotonConnector.IsMultiplay == true)
        {
            if (Toolbox.PhotonConnector.IsServer == true)
            {
                Toolbox.PhotonStateManager.StartServerTankaTimeOver();
            }
            else
            {
                Toolbox.PhotonStateManager.StartClientTankaTimeOver();
            }
            
            tankaStatus.ChangeStatus(TankaState.Failed);
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay == true)
        {
            if (Toolbox.BlueToothConnector.IsServer == true)
            {
                Toolbox.BlueToothStateManager.StartServerTankaTimeOver();
            }
            else
            {
                Toolbox.BlueToothStateManager.StartClientTankaTimeOver();
            }

            tankaStatus.ChangeStatus(TankaState.Failed);
        }
    }

    protected override void Clear()
    {
        // Resets the countdown so the next CountDown starts again from 3.
        count = 3;
    }

    protected override void ChangeStateToTankaShow(MenchiDrawerBean bean)
    {
        menchiBean = bean;
        // Sets Success, not Show, so the next Update records a true result and later hands this
        // bean to SpecialSkillController.
        tankaStatus.ChangeStatus(TankaState.Success);
    }
    
    protected override void HideTankaFukidashi()
    {
        if (ScreenBattle.Instance != null)
        {
            // Passes tankaWord so ScreenBattle can match the bubbles it created in
            // SetTankaFukidashi.
            ScreenBattle.Instance.HideTankaFukidashi(tankaWord);
        }
    }

    protected override void ShowTangoWord()
    {
        // Takes the Photon tanka id when Photon is in multiplay and the Bluetooth id otherwise.
        // From Update this is reached only while one of the two links is active.
        tankaRnd = (Toolbox.PhotonConnector.IsMultiplay == true)? Toolbox.PhotonStateManager.MultiplayMenchiBeamData.Tanka : Toolbox.BlueToothStateManager.MultiplayMenchiBeamData.Tanka;
        CreateTangoWord(tankaRnd);

        // Two dictionary entries are not tappable words. For example, 7 entries give 5, which
        // TangoTapReceiver uses as its removal count.
        var wordCount = tankaWord.Count - 2;

        // 短歌の削除用にカウントを渡す
        Container.TangoTapReceiver.SendMessage("InitTangoCount", wordCount);
        
        // Positions come from ScreenBattle for the same dictionary and are then passed back to it
        // to place each bubble.
        tankaPositions = (ScreenBattle.Instance != null)? ScreenBattle.Instance.GetTankaPosition(tankaWord) : new Vector3[wordCount];

        // 表示
        if (ScreenBattle.Instance != null)
        {
            ScreenBattle.Instance.SetTankaFukidashi(tankaWord, tankaPositions);
        }
    }
    
    protected void CreateTangoWord(int rnd)
    {
        // 脅威ビームセリフ取得
        var wordid = rnd;
        // Left null when there is no ScreenBattle instance.
        tankaWord = (ScreenBattle.Instance != null)? ScreenBattle.Instance.GetTankaWord(wordid) : null;
    }

    protected override void HideTankaSlideIn()
    {
        // Removes the slide-in after 0.5 s instead of at once.
        StartCoroutine(HideTankaSildeInCor());
    }

    public override string GetTankaWord()
    {
        string word = string.Empty;

        // Uses NetworkMultiTurnManager under Photon and MultiTurnManager in every other case.
        BasicCharacterData data = (Toolbox.PhotonConnector.IsMultiplay == true)? NetworkMultiTurnManager.GetInstance().GetAttackPlayerData() : MultiTurnManager.GetInstance().GetAttackPlayerData();
        
        if (data != null)
        {
            // The attacker's Id is cast to CharaId to look up its parameters, and the skill name
            // of that character becomes the word. The result is empty when either the data or the
            // parameters are missing.
            var charaparam = Static.CharacterParamList.List[(CharaId)data.Id];
            if (charaparam != null)
            {
                word = charaparam.SkillName;
            }
        }

        return word;
    }

    public override string GetFailWord()
    {
        string word;
        // Returns the text under key -1, or an empty string when that key is absent.
        var result = tankaWord.TryGetValue(-1, out word);
        
        if (result == false)
        {
            word = string.Empty;
        }

        return word;
    }
    #endregion

    #region Coroutine
    
    IEnumerator HideTankaSildeInCor()
    {
        yield return new WaitForSeconds(0.5f);
        
        if (ScreenBattle.Instance != null)
        {
            ScreenBattle.Instance.DestroyTankaSlideIn();
        }
    }
    #endregion

    #region Photon

    private void SendTankaBattle(MultiplayTankaData data)
    {
        // Only the local player sends, and the server and client each use their own start call,
        // first for Photon, then for Bluetooth.
        if (Toolbox.PhotonConnector.IsMultiplay == true)
        {
            if (Toolbox.PhotonStateManager.IsPlayerMe == false)
            {
                return;
            }

            if (Toolbox.PhotonConnector.IsServer == true)
            {
                Toolbox.PhotonStateManager.StartServerTankaBattle(data);
            }
            else
            {
                Toolbox.PhotonStateManager.StartClientTankaBattle(data);
            }
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay == true)
        {
            if (Toolbox.BlueToothStateManager.IsPlayerMe == false)
            {
                return;
            }

            if (Toolbox.BlueToothConnector.IsServer == true)
            {
                Toolbox.BlueToothStateManager.StartServerTankaBattle(data);
            }
            else
            {
                Toolbox.BlueToothStateManager.StartClientTankaBattle(data);
            }
        }
    }

    #endregion
}
