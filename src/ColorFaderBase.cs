/*
 * Interpolates a color over time in one of three modes: a linear fade in, a linear fade out, or a
 * cosine blink, advanced once per frame by Update using Unity's frame delta time. FadeIn, FadeOut
 * and Brink each reset the timer and colors through _Start and then set the state. Update moves
 * the current color and, for the linear fades, switches to an end state once the duration is
 * reached. Callers poll the state queries and read Color after each Update.
 */
#region USING

using UnityEngine;

#endregion

public class ColorFaderBase
{
	public ColorFaderBase()
	{
	}

	public enum nState
	{
		nNone = 0,
		nFadeOut,     // 真っ黒にする
		nFadeOutEnd,
		nFadeIn,      // 表示する
		nFadeInEnd,
		nBrink,
	}

	/// <summary>
	/// Duration in seconds. Update divides by it, so a linear fade's length or one full blink
	/// period equals this value.
	/// </summary>
	private float		mTargetSec = 1.0f;
	private float		mTimer;
	private UnityEngine.Color	mStartColor;
	private UnityEngine.Color	mEndColor;
	/// <summary>
	/// Holds the last computed color, which Color returns.
	/// </summary>
	private UnityEngine.Color mNowColor = new UnityEngine.Color();
	private nState		mState;
	private	bool		mbIsOneShot;

	private void _Start(float aSec, UnityEngine.Color aStartColor, UnityEngine.Color aEndColor) {
		mTimer = 0.0f;
		mTargetSec = aSec;
		mStartColor = aStartColor;
		mEndColor = aEndColor;
		// Copying the start color here lets Color return the start value before the first Update
		// has run.
		mNowColor.r = aStartColor.r;
		mNowColor.g = aStartColor.g;
		mNowColor.b = aStartColor.b;
		mNowColor.a = aStartColor.a;
		// Cleared for every mode; Brink sets it again after this call, so only blinks can be
		// one-shot.
		mbIsOneShot = false;
	}

	public nState State() {
		return mState;
	}

	public void FadeIn(float aSec, UnityEngine.Color aStartColor, UnityEngine.Color aEndColor) {
		_Start(aSec, aStartColor, aEndColor);
		mState = nState.nFadeIn;
	}

	public void FadeOut(float aSec, UnityEngine.Color aStartColor, UnityEngine.Color aEndColor) {
		_Start(aSec, aStartColor, aEndColor);
		mState = nState.nFadeOut;
	}

	public void Brink(float aSec, UnityEngine.Color aStartColor, UnityEngine.Color aEndColor, bool aIsOneShot) {
		_Start(aSec, aStartColor, aEndColor);
		mState = nState.nBrink;
		mbIsOneShot = aIsOneShot;
	}

	/// <summary>
	/// 透明度の更新
	/// </summary>
	public bool Update() {
		if(mState == nState.nBrink) {
			// プチプチ
			if(mbIsOneShot && (mTimer >= mTargetSec)) {
				mState = nState.nFadeOutEnd;
				return true;
			}
			mTimer += UnityEngine.Time.deltaTime;
			// p = (1 - cos(2π·timer/duration)) / 2 goes 0, then 1, then 0 over one period. For
			// example, with mTargetSec 2 and timer 0.5, ang is π/2, cos is 0 and p is 0.5, halfway
			// between the two colors.
			float ang = (float)(2 * Mathf.PI) * mTimer / mTargetSec;
			float p = (Mathf.Cos(ang) + (float)1.0f) / (float)2.0f;
			p = (float)1.0f - p;
			mNowColor.r = Mathf.Lerp(mStartColor.r, mEndColor.r, p);
			mNowColor.g = Mathf.Lerp(mStartColor.g, mEndColor.g, p);
			mNowColor.b = Mathf.Lerp(mStartColor.b, mEndColor.b, p);
			mNowColor.a = Mathf.Lerp(mStartColor.a, mEndColor.a, p);

		} else if(mState == nState.nFadeOut || mState == nState.nFadeIn) {
			mTimer += UnityEngine.Time.deltaTime;
			// The timer is clamped and the color snapped to the end color, so the final frame
			// lands exactly on mEndColor. True is returned only on this frame.
			if(mTimer >= mTargetSec) {
				mTimer = mTargetSec;
				mNowColor = mEndColor;
				mState = (mState == nState.nFadeIn) ? nState.nFadeInEnd : nState.nFadeOutEnd;
				return true;
			}

			// Here t stays below 1. For example, with mTargetSec 1 and timer 0.25, t is 0.25.
			float t = mTimer / mTargetSec;

			mNowColor.r = Mathf.Lerp(mStartColor.r, mEndColor.r, t);
			mNowColor.g = Mathf.Lerp(mStartColor.g, mEndColor.g, t);
			mNowColor.b = Mathf.Lerp(mStartColor.b, mEndColor.b, t);
			mNowColor.a = Mathf.Lerp(mStartColor.a, mEndColor.a, t);
		}
		// Also reached for nNone and the end states, where nothing changes.
		return false;
	}

	/// <summary>
	/// フェード開始している（終わっていてもTRUE）
	/// </summary>
	public bool IsFadeStarted() {
		// End states still count as started until Reset.
		return (mState != nState.nNone);
	}

	/// <summary>
	/// フェード中か？
	/// </summary>
	public bool IsFadeBusy() {
		return ((mState == nState.nFadeIn)||(mState == nState.nFadeOut)||(mState == nState.nBrink));
	}

	/// <summary>
	/// 終わったかな
	/// </summary>
	public bool IsFadeEnd() {
		return (mState == nState.nFadeInEnd || mState == nState.nFadeOutEnd);
	}

	public bool IsFadeInEnd() {
		return (mState == nState.nFadeInEnd);
	}

	public bool IsFadeOutEnd() {
		return (mState == nState.nFadeOutEnd);
	}

	/// <summary>
	/// Only the state changes; Color keeps returning the last computed color.
	/// </summary>
	public void Reset() {
		mState = nState.nNone;
	}

	public UnityEngine.Color Color() {
		return mNowColor;
	}
}
