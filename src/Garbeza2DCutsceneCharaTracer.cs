/*
 * Ties a UI widget's alpha and the object's local x position to the progress of one-shot
 * SpriteStudio animations. SetFadeTracer and SetSlideTracer each start an animation, set the
 * starting alpha or position and store a callback. Update turns the current frame into a 0 to 1
 * ratio. The finish handlers then snap to the end value and fire the callback once. Awake must run
 * first, because it adds the tracer and fetches the widget.
 */
#define CPLUSPLUS
using System;
using UnityEngine;

public class Garbeza2DCutsceneCharaTracer : MonoBehaviour {
	UIWidget widget;

	SsSprite sprFade;
	SsAnimePlayDirection fadeDirection;
	SsSprite sprMove;
	int posFrom;
	int posTo;

	SpriteStudioAnimTracer animTracer;

	System.Action FadeFinish;
	System.Action SlideFinish;

	Vector3 GetSlidePos(float posRate)
	{
		Vector3 pos = transform.localPosition;
		// Interpolates along x only. For LeftIn (-485 to -140), a rate of 0.5 gives -485 + 345 ×
		// 0.5 = -312.5. The y and z values stay as they are.
		pos.x = posFrom + ((posTo - posFrom) * posRate);
		return pos;
	}

	public Vector3 GetDefaultPos(Garbeza2DCutscene.eCharaPosition dir) {
		Vector3 pos = transform.localPosition;
		// These are the x values the In slides end on: -140 for Top and 128 otherwise.
		pos.x = (dir == Garbeza2DCutscene.eCharaPosition.Top) ? -140 : 128;
		return pos;
	}

	public void SetDefaultFade() {
		if (widget != null) {
			widget.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	public void ResetFadeTrace() {
		if (sprFade != null) {
			GameObject.DestroyImmediate(sprFade.gameObject);
		}
	}

	void Awake () {
		animTracer = gameObject.AddComponent<SpriteStudioAnimTracer>();
		widget = gameObject.GetComponent<UIWidget>();

		fadeDirection = SsAnimePlayDirection.Forward;
		sprFade = null;
		sprMove = null;
		posFrom = 0;
		posTo = 0;
	}

	void Start () {
	
	}

	void Update () {
		if (animTracer != null) {
			if (sprFade != null && sprFade.IsPlaying()) {
				// The frame ratio runs from 0 to 1, and Reverse flips it so the widget fades out.
				// For example, frame 10 of 30 gives alpha 0.33 forward and 0.67 in reverse.
				float colRate = sprFade._animeFrame / sprFade._endAnimeFrame;
				if (fadeDirection == SsAnimePlayDirection.Reverse) {
					colRate = 1.0f - colRate;
				}
				widget.color = new Color(1f, 1f, 1f, colRate);
			}
			if (sprMove != null && sprMove.IsPlaying()) {
				transform.localPosition = GetSlidePos(sprMove._animeFrame / sprMove._endAnimeFrame);
			}
		}
	}

	public void SetFadeTracer(System.Action func, SsAnimePlayDirection direction) {
		// Only one fade object exists per tracer, so a running one is destroyed before the new one
		// is created.
		if (sprFade != null) {
			GameObject.DestroyImmediate(sprFade.gameObject);
		}

		fadeDirection = direction;
		if (direction == SsAnimePlayDirection.Forward) {
			sprFade = SpriteStudioAnimUtility.CreateSSAnimObject2(gameObject.name + "Fade", "Data/assets/CutsceneFade_ssa", gameObject);
		}
		else {
			sprFade = SpriteStudioAnimUtility.CreateSSAnimObject2(gameObject.name + "Fade", "Data/assets/CutsceneFadeOut_ssa", gameObject);
		}

		if (animTracer != null && sprFade != null) {
			animTracer.AddSSAnim(sprFade, SSAnimTraceAttr.SS_TRANS);
			sprFade.PlayCount = 1;	// 再生回数
			sprFade._animeFrame = 0.0f; // 再生中のフレーム
			sprFade.Speed = 3.0f;	// 再生速度 0未満で逆再生
			sprFade.Play();
			sprFade.AnimationFinished = SsFadeFinish;

			// 先にやらないとアルファ値が先に効いてしまう
			if (widget != null) {
				// Starts at the opposite of the final alpha that SsFadeFinish sets, so Forward
				// goes from 0 to 1 and Reverse from 1 to 0.
				float col = direction == SsAnimePlayDirection.Forward ? 0.0f : 1.0f;
				widget.color = new Color(1.0f, 1.0f, 1.0f, col);
			}

			FadeFinish = func;
		}
	}

	public void SetSlideTracer(System.Action func, Garbeza2DCutscene.eCharaDirection direction, 
								Garbeza2DCutscene.eCharaPosition target) {
		// Unlike the fade object, the slide object is kept after it finishes and reused by later
		// slides.
		if (sprMove == null) {
			sprMove = SpriteStudioAnimUtility.CreateSSAnimObject2(gameObject.name + "Slide", "Data/assets/CutsceneSlide_ssa", gameObject);
		}

		switch (direction) {
		case Garbeza2DCutscene.eCharaDirection.LeftIn:
			posFrom = -485;
			posTo = -140;
			break;
		case Garbeza2DCutscene.eCharaDirection.LeftOut:
			posFrom = -140;
			posTo = -485;
			break;
		case Garbeza2DCutscene.eCharaDirection.RightIn:
			posFrom = 535;
			posTo = 128;
			break;
		case Garbeza2DCutscene.eCharaDirection.RightOut:
			posFrom = 128;
			posTo = 535;
			break;

		default:
			// Other directions do not move because from and to are the same slot. SlideFinish
			// still waits for the animation to end.
			posFrom = (target == Garbeza2DCutscene.eCharaPosition.Top) ? -140 : 128;
			posTo = posFrom;
			break;
		}

		if (animTracer != null && sprMove != null) {
			animTracer.AddSSAnim(sprMove, SSAnimTraceAttr.SS_POS_X);
			sprMove.PlayCount = 1;	// 再生回数
			sprMove._animeFrame = 0.0f; // 再生中のフレーム
			sprMove.Speed = 3.0f;	// 再生速度 0未満で逆再生
			sprMove.Play();
			sprMove.AnimationFinished = SsSlideFinish;

			transform.localPosition = GetSlidePos(0.0f);

			SlideFinish = func;
		}
	}
	
	void SsFadeFinish(SsSprite sprite)
	{
		// sprFade still refers to the destroyed component, which Unity's null comparison treats as
		// null in later checks.
		GameObject.DestroyImmediate(sprite.gameObject);
		if (widget != null) {
			float col = fadeDirection == SsAnimePlayDirection.Forward ? 1.0f : 0.0f;
			widget.color = new Color(1.0f, 1.0f, 1.0f, col);
		}
		// 外部に通知
		if (FadeFinish != null) {
			FadeFinish();
			// Cleared after the call so the callback fires at most once per SetFadeTracer.
			FadeFinish = null;
		}
	}

	void SsSlideFinish(SsSprite sprite)
	{
		// Sets the exact end position, since the last Update ratio may have been below 1.
		transform.localPosition = GetSlidePos(1.0f);
		if (SlideFinish != null) {
			SlideFinish();
			SlideFinish = null;
		}
	}
}
