/*
 * A component that ramps music volume linearly through Toolbox.AudioManager, with Update running
 * whichever state method funcState holds. FadeMusic starts a fade that ends by switching to
 * StateEnd, which removes this component. FadeMusicTrigger runs the same fade but sets funcState
 * to null at the end, so the component stays for FadeReturn, which replays the last fade backward.
 */
#region USING
using UnityEngine;
#endregion //USING
//------------------------------------------------------------------------
/// <summary>
/// シーン切替時に音楽ボリュームフェードをさせる用
/// </summary>
/// <remarks>
/// for attaching an object file.
/// </remarks>
//------------------------------------------------------------------------
public class MusicVolumeFader : MonoBehaviour
{
	float startVol, endVol;
	double timerMax;
	double timer;
	System.Action funcState;
	System.Action callback;

	// ↓メソッド↓--------------------------------------------------------
	/// <param name="stVol"></param>
	/// <param name="edVol"></param>
	/// <param name="t"></param>
	//------------------------------------------------------------------------
	public void FadeMusic(float stVol, float edVol, double t)
	{
		startVol = stVol;
		endVol = edVol;
		timerMax = t;
		timer = 0;
		
		funcState = StateFade;
		callback = StateEnd;
	}
	//------------------------------------------------------------------------
	/// <summary>
	/// FadeMusicを呼んだあとに、fadeする用
	/// （FadeMusicのcallbackを取消する）
	/// </summary>
	/// <param name="stVol"></param>
	/// <param name="edVol"></param>
	/// <param name="t"></param>
	//------------------------------------------------------------------------
	public void FadeMusicTrigger(float stVol, float edVol, double t)
	{
		FadeMusic(stVol, edVol, t);
		callback = null;
	}
	//------------------------------------------------------------------------
	/// <summary>
	/// FadeMusicを呼んだあと、fadeする用２
	/// （FadeMusicのstVolとedVolを逆順にしてもう一度FadeMusicを呼び出す）
	/// </summary>
	/// <param name="t"></param>
	//------------------------------------------------------------------------
	public void FadeReturn(double t=-1)
	{
		// A t of zero or less, including the default, reuses the previous duration. For example,
		// after FadeMusic(1, 0, 2), FadeReturn() fades from 0 to 1 over 2 seconds.
		FadeMusic(endVol, startVol, 0 < t ? t : timerMax);
	}

	void Update()
	{
		if (funcState != null) funcState();
	}

	void StateFade()
	{
		timer += Time.deltaTime;

		// The timer advances even when audio is off, but the completion check runs only in this
		// branch, so the state cannot switch while audio is unavailable.
		if (Toolbox.AudioManager != null && Toolbox.AudioManager.EnableAudio)
		{
			// With timerMax 2 and timer 1, the ratio is 0.5 and the volume is set midway between
			// the start and end volumes.
			Toolbox.AudioManager.SetVolumeMusic((float)Mathd.Lerp(startVol, endVol, timer / timerMax), true);
			if (timer / timerMax >= 1)
			{
				// The callback becomes the next state: StateEnd destroys the component, while null
				// halts updates.
				funcState = callback;
			}
		}
	}
	//------------------------------------------------------------------------
	void StateEnd()
	{
		// Destroying this removes only the component, not its GameObject.
		Destroy(this);
	}
}
