/*
 * Slides a text label in, driven by a SpriteStudio animation. Awake builds the animation and a
 * label child, then hides the object. StartTextIn shows the object and plays the animation, and
 * Update copies the x of animation part 2 onto the label each frame. When the animation finishes,
 * the label is pinned to the end frame's x and TextInFinish is raised. ResetTextIn rewinds to the
 * start frame and hides the object again.
 */
using System;
using UnityEngine;

public class TextIn : MonoBehaviour
{
	private GameObject goTarget;

	private SsSprite  spAnim;
	private SsPart partAnim;
	
	private GarbezaUIParts uiParts;
	//仮データ
	private string strText;
	
	public Action TextInFinish;

	/// <summary>
	/// Awake this instance.
	/// </summary>
    void Awake()
    {
		//仮データ
		strText = "ぬぉっしゃーぃ";

		//アニメーション再生
		spAnim = SpriteStudioAnimUtility.CreateSSAnimObject2("inAnim", "UI/SSAnim/AnimData/tanka_tango_ssa", gameObject);

		if (spAnim != null)
		{
			// Paused on frame 0 for one play that ends at frame 35, so nothing moves before
			// StartTextIn.
			spAnim.Pause();
			spAnim.PlayCount = 1;
			spAnim._animeFrame = 0f;
			spAnim._endAnimeFrame = 35;
			spAnim.UpdateAlways(true);

			// InFinish is invoked when the single play ends.
			spAnim.AnimationFinished = InFinish;

			//パーツ番号の2番が移動オブジェクトになっています
			partAnim = spAnim.GetPart(2);
		}

		//テキストオブジェクト生成
		GameObject obj = Resources.Load("Prefabs/TextIn/TextInLabel") as GameObject;

		GameObject goNewObj = GarbezaUIUtility.AddChild(gameObject, obj);
		
		uiParts = goNewObj.GetComponentInChildren<GarbezaUIParts>() as GarbezaUIParts;
		if (uiParts != null)
		{
			uiParts.Label.Text = strText;
			uiParts.Label.Label.MakePixelPerfect();

			goTarget = uiParts.gameObject;
		}

		//初期状態は非表示
		ResetTextIn();
		// Hidden until StartTextIn activates it.
		gameObject.SetActive(false);
    }

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{

	}

	/// <summary>
	/// Update this instance.
	/// </summary>
    void Update()
    {
		//再生中は座標更新
		if (partAnim != null
			&& spAnim.IsPlaying()
			&& goTarget != null)
		{
			// Only x follows the animation part; the label's y and z stay as they are.
			Vector3 vecPos = goTarget.transform.localPosition;
			vecPos.x = partAnim._pos.x;
			goTarget.transform.localPosition = vecPos;
		}
    }

	/// <summary>
	/// Starts the text in.
	/// </summary>
	public void StartTextIn()
	{
		gameObject.SetActive(true);

		//アニメ再生
		spAnim.Play();
	}

	/// <summary>
	/// Resets the text in.
	/// </summary>
	public void ResetTextIn()
	{
		if (spAnim != null)
		{
			//非アクティブ
			spAnim.Pause();
			spAnim.PlayCount = 1;
			spAnim._animeFrame = spAnim._startAnimeFrame;
			spAnim.UpdateAlways(true);

			if (goTarget != null)
			{
				Vector3 vecPos = goTarget.transform.localPosition;
				// The label is put at the start frame's x so the next play begins there, not at
				// the last position Update left.
				vecPos.x = partAnim._res.PosX(spAnim._startAnimeFrame);
				goTarget.transform.localPosition = vecPos;
			}
		}
		
		gameObject.SetActive(false);
	}

	/// <summary>
	/// テキストの設定
	/// </summary>
	/// <param name="strData">String data.</param>
	public void SetText(string strData)
	{
		strText = strData;
		
		if (uiParts != null)
		{
			uiParts.Label.Text = strData;
			// The size is set to 10×10 first, and MakePixelPerfect then recomputes it from the new
			// text.
			uiParts.Label.Label.SetDimensions(10, 10);
			uiParts.Label.Label.MakePixelPerfect();
		}
	}

	/// <summary>
	/// 移動終了したときのコールバック
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	void InFinish(SsSprite sprite)
	{
		//移動終了位置保持
		if (goTarget != null)
		{
			Vector3 vecPos = goTarget.transform.localPosition;
			// Pins the label to the exact end-frame x, which the last Update may not have reached.
			vecPos.x = partAnim._res.PosX(spAnim._endAnimeFrame);
			goTarget.transform.localPosition = vecPos;
		}

		//コールバック
		if (TextInFinish != null)
		{
			// Raised after the final position is set; a null delegate is skipped.
			TextInFinish();
		}
	}
}
