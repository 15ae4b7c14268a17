/*
 * Animates a UI element's alpha, a local position slide and a position shake as three independent
 * tweens, each started by its own method and advanced every frame in Update. Timing uses real time
 * since startup, so the tweens ignore Time.timeScale. Each start method records a start time, a
 * duration and an optional callback. Update normalises elapsed time to 0..1 and, once it passes 1,
 * stops the tween and calls its callback once.
 */
using UnityEngine;
using System;

public class MirabexCutsceneFade : MonoBehaviour {

    bool fade = false;
    bool fadeDirection;
    float fadeStartTime;
    float fadeRange = 1.0f;

    bool slide = false;
    float slideStartTime;
    float slideRange = 1.0f;

    bool shake = false;
    float shakeStartTime;
    float shakeRange = 1.0f;
    float shakeOffset;
    Vector3 shakePos;

    UIWidget wdg;
    Vector3 startPos;
    Vector3 targetPos;

    System.Action fadeFinish;
    System.Action slideFinish;
    System.Action shakeFinish;

	void Start () {
        wdg = gameObject.GetComponent<UIWidget>();
		return;
	}
	
	void Update () {

        if(fade) {
            float dt;
            dt = Time.realtimeSinceStartup - fadeStartTime;
            // Normalised progress: with a range of 2 seconds and 0.5 seconds elapsed, dt is 0.25.
            dt /= fadeRange;
            if(dt > 1.0f) {
                dt = 1.0f;
                fade = false;
                if(fadeFinish != null) {
                    fadeFinish();
                    fadeFinish = null;
                }
            }
            // Fading out inverts progress, so the same 0.25 gives alpha 0.75.
            if(fadeDirection == false) {
                dt = 1.0f - dt;
            }
            if(wdg != null) {
			    wdg.alpha = dt;
            }
        }
        
        if(slide) {
            float dt = Time.realtimeSinceStartup - slideStartTime;
            dt /= slideRange;
            if(dt > 1.0f) {
                dt = 1.0f;
                slide = false;
                if(slideFinish != null) {
                    slideFinish();
                    slideFinish = null;
                }
            }
            Vector3 pos = startPos + (targetPos - startPos) * dt;
            transform.localPosition = pos;
        }

        if(shake) {
            // Jitters x and y independently within plus or minus shakeOffset around the saved rest
            // position, leaving z unchanged; an offset of 9 moves the element up to 9 units each
            // way.
            Vector3 pos = new Vector3(
                shakePos.x + UnityEngine.Random.Range(-shakeOffset, shakeOffset),
                shakePos.y + UnityEngine.Random.Range(-shakeOffset, shakeOffset),
                shakePos.z);

            float dt = Time.realtimeSinceStartup - shakeStartTime;
            dt /= shakeRange;
            if(dt > 1.0f) {
                shake = false;
                if(shakeFinish != null) {
                    shakeFinish();
                    shakeFinish = null;
                }
                // On finish the transform snaps back to the rest position instead of keeping the
                // last jitter.
                pos = shakePos;
            }
            transform.localPosition = pos;
        }
	}

    public void Fade(bool inFlag, float range = 1.0f, System.Action finishFunc = null) {
        fadeStartTime = Time.realtimeSinceStartup;
        fadeDirection = inFlag;
        fadeRange = range;
        fadeFinish = finishFunc;
        if(wdg != null) {
            wdg.alpha = inFlag ? 0.0f : 1.0f;
        }
        fade = true;

        return;
    }

    public void Slide(float range, Vector3 fromPos, Vector3 toPos, System.Action finishFunc = null) {
        slideStartTime = Time.realtimeSinceStartup;
        slideRange = range;
        slideFinish = finishFunc;
        startPos = fromPos;
        targetPos = toPos;
        transform.localPosition = fromPos;
        slide = true;
        return;
    }

    public void Shake(float range, float offset, System.Action finishFunc = null) {
        shakeStartTime = Time.realtimeSinceStartup;
        shakeRange = range;
        shakeOffset = offset;
        // The rest position is whatever the transform holds now, so a shake started during a slide
        // or another shake uses that mid-animation position.
        shakePos = transform.localPosition;
        shakeFinish = finishFunc;
        shake = true;
        return;
    }

    public void Reset() {
        // Pending callbacks are discarded without being called.
        fade = false;
        fadeFinish = null;
        slide = false;
        slideFinish = null;
        shake = false;
        shakeFinish = null;
        return;
    }
}
