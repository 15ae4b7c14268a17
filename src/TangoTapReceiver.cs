/*
 * Judges the taps on tanka words, which must be tapped in numbered order. A word's id comes from
 * the digits in its object name and must equal tapCount, which starts at 1 and rises with every
 * tap. In normal play a wrong tap locks out further taps and sends failure messages. Tapping
 * correctly through to tangoTotalNum sends success instead. The tutorial variant never fails and
 * finishes once tapCount reaches the total. The component registers itself in
 * Container.TangoTapReceiver on Start.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class TangoTapReceiver : MonoBehaviour
{
	private bool tapFlag = false;
	private int tangoTotalNum = 0;
	private int tapCount = 0;


	void Start()
	{
		Container.TangoTapReceiver = this;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void InitTangoCount(int total)
	{
		this.tangoTotalNum = total;
		// Starting at 1 makes the first expected word id 1.
		this.tapCount = 1;
		this.tapFlag = false;
	}

	/// <summary>
	/// 短歌のタップ
	/// </summary>
	/// <param name="tango"></param>
	private void TangoTap(GameObject tango)
	{
		if (this.tapFlag)
		{
			return;
		}

		int tangoId = GetTangoId(tango.name);
		if (this.DoJudge(tangoId))
		{
			if (ScreenBattle.Instance)
			{
				ScreenBattle.Instance.ShowTankaFukidashiEffect(tangoId, true);
			}
			// 成功
			BattleAudioManager.Play(BattleAudioManager.BattleSE.TankaSccess);
		}
		else
		{
			// Set before the failure messages so any later tap returns early.
			this.tapFlag = true;

			if (ScreenBattle.Instance)
			{
				ScreenBattle.Instance.ShowTankaFukidashiEffect(tangoId, false);
			}
			Container.TankaController.SendMessage("ChangeStateToTankaFailed");
			Container.Turn.SendMessage("ChangeStateToWaitTankaFailedProc");

			BattleAudioManager.Play(BattleAudioManager.BattleSE.TankaFailure);
		}

		// This runs only when the tap was not a failure, so a wrong tap on the last word sends
		// only the failure messages.
		if (!this.tapFlag && this.IsFinished())
		{
			this.tapFlag = true;
			Container.TankaController.SendMessage("ChangeStateToTankaSuccess");
			Container.Turn.SendMessage("ChangeStateToWaitTankaSuccessProc");
		}

		// Incremented after judging, so the next expected id is one higher even after a wrong tap.
		this.tapCount++;
	}

	/// <summary>
	///短歌のタップ（チュートリアル）
	/// </summary>
	/// <param name="tango"></param>
	private void TutorialTangoTap(GameObject tango)
	{
		if (this.tapFlag)
		{
			return;
		}

		int tangoId = GetTangoId(tango.name);
		if (this.DoJudge(tangoId))
		{
			if (ScreenBattle.Instance)
			{
				ScreenBattle.Instance.ShowTankaFukidashiEffect(tangoId, true);
			}
			if (ScreenBattle.Instance)
			{
				// tangoId + 1 is the next word in order, the one the tutorial highlights next.
				ScreenBattle.Instance.HideGrayOutTutorialTankaFukidashi(this.tangoTotalNum, tangoId + 1);
			}
			BattleAudioManager.Play(BattleAudioManager.BattleSE.TankaSccess);
		}

        // Wrong tutorial taps also advance tapCount, so this is reached after tangoTotalNum taps
        // whether or not each was correct.
        if (this.IsFinished())
        {
			this.tapFlag = true;
            TutorialManager.GetInstance().TutorialTanka = false;
			if (ScreenBattle.Instance)
			{
				ScreenBattle.Instance.HideMenchiHandCursor(true);
			}
			Container.TankaController.SendMessage("ChangeStateToTankaSuccess");
        }

		this.tapCount++;
	}

	/// <summary>
	/// 短歌ID取得
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	private int GetTangoId(string name)
	{
		// All digits are kept and joined. Example: "Word_3" gives 3, and "a1b2" gives 12. A name
		// with no digits makes int.Parse throw FormatException.
		string str = Regex.Replace(name, @"[^\d]", "");
		return int.Parse(str);
	}

	/// <summary>
	/// 終了判定
	/// </summary>
	/// <returns></returns>
	private bool IsFinished()
	{
		// Compared before the increment. Example: with 3 words, the third tap sees tapCount 3 and
		// finishes.
		return (this.tapCount == this.tangoTotalNum);
	}

	/// <summary>
	/// ジャッジ
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	private bool DoJudge(int id)
	{
		bool result = false;
		if (this.tapCount == id)
		{
			result = true;
		}
		return result;
	}

}
