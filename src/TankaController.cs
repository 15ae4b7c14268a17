/*
 * Runs the tanka word phase of a battle as a per-frame state machine over a TankaStatus.
 * Base-class overrides and delayed coroutines set the next state, and Update acts on that state
 * once, switching at once to Idle or Wait so the work is not repeated on the next frame. Showing
 * takes a word dictionary from ScreenBattle, either at random or at a fixed tutorial index, and
 * tells TangoTapReceiver how many taps to expect. Success and failure report the result to
 * TankaManager, then pass the stored MenchiDrawerBean to SpecialSkillController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;
using UnityEngine;

public class TankaController : TankaControllerBase
{
    /// <summary>
    /// Created in Start; holds the current TankaState that Update dispatches on.
    /// </summary>
    private TankaStatus tankaStatus;
    private GameObject countDown;
    /// <summary>
    /// Seconds left in CountDown; Clear sets it back to 3 after each result.
    /// </summary>
    private int count = 3;
    /// <summary>
    /// Word entries from ScreenBattle; key -1 holds the fail word read by GetFailWord.
    /// </summary>
    private Dictionary<int, string> tankaWord;
	
    /// <summary>
    /// Positions for the current word, passed back with it to ScreenBattle to place the bubbles.
    /// </summary>
    private Vector3[] tankaPositions;
    /// <summary>
    /// Stored by ChangeStateToTankaShow and forwarded to SpecialSkillController after the result
    /// delay.
    /// </summary>
    private MenchiDrawerBean menchiBean;
    private GUIText text;
    private Touch touch;

    private void Start()
    {
        tankaStatus = new TankaStatus();
        // Registers this instance in Container so other controllers can reach it.
        Container.TankaController = this;
    }

    private void Update()
    {
        TankaState currentState = tankaStatus.GetCurrentStatus();
        switch(currentState)
        {
            case TankaState.Idle:
                break;
            // Switches to Idle first so the word is shown once, not on every frame.
            case TankaState.Show:
                tankaStatus.ChangeStatus(TankaState.Idle);
                Toolbox.ItemRewardManager.Destory();
                // The tutorial path uses a fixed word and does not show the tanka count.
                if (TutorialManager.GetInstance().IsTutorialQuest() && TutorialManager.GetInstance().TutorialTanka)
                {
                    this.ShowTutorialTangoWord();
                }
                else
                {
                    if (ScreenBattle.Instance)
                    {
                        ScreenBattle.Instance.ShowTankaCount();
                    }
                    this.ShowTangoWord();
                }
                break;
			// Success and Failed both move to Wait before acting, reset the countdown, stop the
			// beam sound and report the result, then hand off after a delay.
			case TankaState.Success:
				this.tankaStatus.ChangeStatus(TankaState.Wait);
				this.Clear();
				BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
				TankaManager.GetInstance().SetTankaResult(true);
				this.StartCoroutine(this.SuccessProc());
				break;
			case TankaState.Failed:
				this.tankaStatus.ChangeStatus(TankaState.Wait);
				this.Clear();
				BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
				TankaManager.GetInstance().SetTankaResult(false);
				this.StartCoroutine(this.FailedProc());
				break;
			// WaitFailed and WaitSuccess hide the bubbles, stop the countdown and pass to Failed
			// or Success after 0.1 seconds.
			case TankaState.WaitFailed:
				this.tankaStatus.ChangeStatus(TankaState.Wait);
				if (ScreenBattle.Instance) {
					ScreenBattle.Instance.HideTankaCount();
				}
				this.HideTankaFukidashi();
				StopCoroutine("CountDown");
				this.StartCoroutine(this.WaitFailed(0.1f));
				break;
			case TankaState.WaitSuccess:
                tankaStatus.ChangeStatus(TankaState.Wait);
                // The count is hidden only when it was shown, that is, outside the tutorial tanka
                // case.
                if (!TutorialManager.GetInstance().IsTutorialQuest() || !TutorialManager.GetInstance().TutorialTanka)
                {
                    if (ScreenBattle.Instance)
                    {
                        ScreenBattle.Instance.HideTankaCount();
                    }
                }
                this.HideTankaFukidashi();
				StopCoroutine("CountDown");
				this.StartCoroutine(this.WaitSuccess(0.1f));
				break;
			case TankaState.Wait:
				break;
        }
    }

    protected override void TankaFinish()
    {
        tankaStatus.ChangeStatus(TankaState.Idle);
        Container.MenchiController.SendMessage("MenchiEnd");
    }

    protected override void ChangeStateToTankaFailed()
    {
        tankaStatus.ChangeStatus(TankaState.WaitFailed);
    }

    /// <summary>
    /// Success waits 0.5 seconds before WaitSuccess, then 0.1 seconds more before Success.
    /// </summary>
    protected override void ChangeStateToTankaSuccess()
    {
        StartCoroutine(WaitForSuccess());
    }

    private IEnumerator WaitForSuccess()
    {
        yield return new WaitForSeconds(0.5f);
        tankaStatus.ChangeStatus(TankaState.WaitSuccess);
    }

    private IEnumerator FailedProc()
    {
        yield return new WaitForSeconds(0.5f);
        Container.SpecialSkillController.SendMessage("ChangeStateToShowName", menchiBean);
    }

    /// <summary>
    /// Success hands off after 0.3 seconds, failure after 0.5.
    /// </summary>
    private IEnumerator SuccessProc()
    {
        yield return new WaitForSeconds(0.3f);
        Container.SpecialSkillController.SendMessage("ChangeStateToShowName", menchiBean);
    }

    private IEnumerator WaitFailed(float sec)
    {
        yield return new WaitForSeconds(sec);
        tankaStatus.ChangeStatus(TankaState.Failed);
    }

    private IEnumerator WaitSuccess(float sec)
    {
        yield return new WaitForSeconds(sec);
        tankaStatus.ChangeStatus(TankaState.Success);
    }

    /// <summary>
    /// With count at 3, this waits three 1-second steps down to 0, hides the bubbles, waits 1.2
    /// seconds more and fails, about 4.2 seconds in all.
    /// </summary>
    private IEnumerator CountDown()
    {
        while(count > 0)
        {
            yield return new WaitForSeconds(1.0f);
            --count;
            if(count == 0)
            {
                break;
            }
        }
        HideTankaFukidashi();
        yield return new WaitForSeconds(1.2f);
        tankaStatus.ChangeStatus(TankaState.Failed);
    }

    /// <summary>
    /// Fails at once, with no countdown delay.
    /// </summary>
    protected override void TankaTimeOver()
    {
        HideTankaFukidashi();
        tankaStatus.ChangeStatus(TankaState.Failed);
    }

    protected override void Clear()
    {
        this.count = 3;
    }

    /// <summary>
    /// Goes straight to Success, skipping the WaitSuccess delay, after storing the bean that
    /// SuccessProc forwards.
    /// </summary>
    protected override void ChangeStateToTankaShow(MenchiDrawerBean bean)
    {
        this.menchiBean = bean;
        tankaStatus.ChangeStatus(TankaState.Success);
    }

    protected override void HideTankaFukidashi()
    {
        if (ScreenBattle.Instance != null)
        {
            ScreenBattle.Instance.HideTankaFukidashi(this.tankaWord);
        }
    }

    protected override void ShowTangoWord()
    {
        // With no ScreenBattle, num is 0 and Random.Range(0, 0) returns 0.
        int num = (ScreenBattle.Instance != null) ? ScreenBattle.Instance.GetTankaWordsNum() : 0;
        // Integer Random.Range excludes the upper bound, so num2 runs from 0 to num - 1.
        int num2 = UnityEngine.Random.Range(0, num);
        this.tankaWord = ((ScreenBattle.Instance != null) ? ScreenBattle.Instance.GetTankaWord(num2) : null);
		// The tap count is two less than the entry count; for example, 7 entries give 5 taps.
		int tangocount = this.tankaWord.Count - 2;
		Container.TangoTapReceiver.SendMessage ("InitTangoCount", tangocount);		
		this.tankaPositions = ((ScreenBattle.Instance != null) ? ScreenBattle.Instance.GetTankaPosition(this.tankaWord) : new Vector3[tangocount]);
        if (ScreenBattle.Instance != null)
        {
            ScreenBattle.Instance.SetTankaFukidashi(this.tankaWord, this.tankaPositions);
        }
    }

    private void ShowTutorialTangoWord()
    {
        // The tutorial always uses word index 5.
        int tutorialWordIndex = 5;
        this.tankaWord = (ScreenBattle.Instance != null) ? ScreenBattle.Instance.GetTankaWord(tutorialWordIndex) : null;
        int tangocount = this.tankaWord.Count - 2;
        Container.TangoTapReceiver.SendMessage ("InitTangoCount", tangocount);        
        this.tankaPositions = ((ScreenBattle.Instance != null) ? ScreenBattle.Instance.GetTutorialTankaPosition(this.tankaWord) : new Vector3[tangocount]);
        if (ScreenBattle.Instance != null)
        {
            ScreenBattle.Instance.SetTutorialTankaFukidashi(this.tankaWord, this.tankaPositions);
        }
    }

    protected override void HideTankaSlideIn()
    {
        StartCoroutine(HideTankaSildeInCor());
    }

    /// <summary>
    /// Returns the attacking character's skill name from CharacterParamList, or an empty string
    /// when there is no attacking player or the entry is null.
    /// </summary>
    public override string GetTankaWord()
    {
        string result = string.Empty;
        BasicCharacterData attackPlayerData = TurnManager.GetInstance().GetAttackPlayerData();
        if (attackPlayerData != null)
        {
            CharacterParam characterParam = Static.CharacterParamList.List[(CharaId)attackPlayerData.Id];
            if (characterParam != null)
            {
                result = characterParam.SkillName;
            }
        }
        return result;
    }

    public override string GetFailWord()
    {
        string result;
        // Without a -1 entry, an empty string is returned.
        bool status = this.tankaWord.TryGetValue(-1, out result);
        if(!status)
        {
            result = string.Empty;
        }
        return result;
    }

    /// <summary>
    /// Waits 0.5 seconds before removing the slide-in from ScreenBattle.
    /// </summary>
    private IEnumerator HideTankaSildeInCor()
    {
        yield return new WaitForSeconds(0.5f);
        if (ScreenBattle.Instance != null)
        {
            ScreenBattle.Instance.DestroyTankaSlideIn();
        }
    }
}
