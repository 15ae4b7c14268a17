/*
 * Moves one scrolling label upward at constant speed from fromY to toY over timeRange seconds,
 * then calls scrollFinished and destroys itself. Separately, SetFadeOut fades its sprite and label
 * to transparent and then calls fadeFinish. CreateScrollParts builds the label and sets these
 * parameters, and CreateScrollPicture builds a picture that fades in. Timing starts when the
 * part's Start runs.
 */
#define CPLUSPLUS
using System;
using UnityEngine;

public class Garbeza2DScrollTextParts : MonoBehaviour {
	// スクロールパラメータ
	int fromY;
	/// <summary>
	/// These parameters belong to each part, and CreateScrollParts sets them for the new part only.
	/// </summary>
	int toY;
	int posX;
	/// <summary>
	/// posRange is |toY - fromY|, so Y always increases. For example, going from -320 to 320 over
	/// 10 seconds gives 0 after 5 seconds.
	/// </summary>
	float posRange;
	float timeRange;

	public Action scrollFinished = null;
	float fStartTime;

	GarbezaUIParts targetParts = null;

	bool fade = false;
	float fadeTime = 0.0f;
	float fadeRange = 0.0f;
	public Action fadeFinish = null;

	// Use this for initialization
	void Start () {
		// 時間初期化
		fStartTime = Time.realtimeSinceStartup;
		targetParts = GetComponent<GarbezaUIParts>();
	}
	
	// Update is called once per frame
	void Update () {
		// 縦へのスクロール
		float time = (Time.realtimeSinceStartup - fStartTime) / timeRange;
		float posY = (float)fromY + posRange * time;
		transform.localPosition = new Vector3((float)posX, posY, 0.0f);
		// The part finishes once posY passes toY, not when it reaches it.
		if (posY > toY) {
			if (scrollFinished != null) {
				scrollFinished();
			}
			if (this != null) {
				GarbezaUIUtility.SafeDestroy(gameObject);
			}
		}

		// フェードアウト/イン
		if (fade) {
			time = (Time.realtimeSinceStartup - fadeTime) / fadeRange;
			// Clamped at 1 with fade switched off, so fadeFinish runs once per SetFadeOut. At 0.25
			// s into a 0.5 s fade, alpha is 0.5.
			if (time > 1.0f) {
				fade = false;
				time = 1.0f;
				if (fadeFinish != null) {
					fadeFinish();
				}
			}
			if (targetParts.Sprite != null) {
				targetParts.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - time);
			}
			if (targetParts.Label != null) {
				if (targetParts.Label.Label != null) {
					targetParts.Label.Label.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - time);
				}
			}
		}
	}

	// スクロールのパラメータ調整
	public static Garbeza2DScrollTextParts CreateScrollParts(GameObject goParent, string text, int from, int to, int x, int range) {
		Garbeza2DScrollTextParts scrollParts;
		GameObject pref = Resources.Load("Story/ScrollLabel") as GameObject;
		GameObject goParts = GarbezaUIUtility.AddChild(goParent, pref);
		scrollParts = goParts.AddComponent<Garbeza2DScrollTextParts>();
		GarbezaUIParts parts = goParts.GetComponent<GarbezaUIParts>();
		parts.Label.Text = text;
		parts.Label.UpdateParam(true);
		parts.Label.Label.depth = 1;
		// 初期座標はこっちで設定しておく
		goParts.transform.localPosition = new Vector3((float)x, (float)from, 0.0f);
		scrollParts.fromY = from;
		scrollParts.toY = to;
		scrollParts.posX = x;
		scrollParts.posRange = System.Math.Abs(scrollParts.toY - scrollParts.fromY);
		scrollParts.timeRange = range;
		return scrollParts;
	}

	public static GameObject CreateScrollPicture(GameObject goParent, Texture2D tex, Vector3 pos) {
		GarbezaBundleTextureSprite texSprite = GarbezaBundleTextureSprite.CreateBundleTextureParts("ScrollPic", Vector3.zero, Vector3.one, goParent, null);
		if (texSprite != null) {
			texSprite.InitBundleTextureParts();
			texSprite.UpdateTexture(tex);
			texSprite.gameObject.SetActive(true);
			// The tracer starts a Forward fade, so the picture goes from alpha 0 to 1.
			Garbeza2DCutsceneCharaTracer garbezaSS = texSprite.gameObject.AddComponent<Garbeza2DCutsceneCharaTracer>();
			garbezaSS.SetFadeTracer(null, SsAnimePlayDirection.Forward);
			texSprite.transform.localPosition = pos;
		}
		return texSprite != null ? texSprite.gameObject : null;
	}

	public void SetFadeOut(float time) {
		// targetParts is assigned in Start, so a call before the part's first frame does nothing.
		if (targetParts == null) {
			return;
		}
		fadeTime = Time.realtimeSinceStartup;
		fadeRange = time;
		fade = true;
	}
}
