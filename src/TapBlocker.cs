/*
 * Fits two child box colliders to the current UI resolution. Start caches ScreenCollider and
 * TitleButtonCollider, then Reset recomputes their sizes and centres. Reset can be called again
 * later, and it skips a collider that is missing.
 */
using UnityEngine;

/// <summary>
/// タップ阻害クラス.
/// ホーム画面下部にある透明なコライダーを、アプリの解像度に応じて調整するために定義.
/// </summary>
public class TapBlocker : MonoBehaviour
{
	private BoxCollider screenCollider;
	private BoxCollider titleButtonCollider;
	
	const int HOMETOP_HEIGHT = 125;
	const int HOMETITLE_WIDTH = 84;
	const int HOMETITLE_HEIGHT = 46;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		Transform collider = transform.FindChild("ScreenCollider");
		screenCollider = (collider == null) ? null : collider.GetComponent<BoxCollider>();

		collider = transform.FindChild("TitleButtonCollider");
		titleButtonCollider = (collider == null) ? null : collider.GetComponent<BoxCollider>();

		Reset();
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		if(screenCollider != null)
		{
			// With a 960 base height and an aspect rate of 1: height = 960 − 125 − 46 = 789,
			// centre y = −(171 + 394.5) = −565.5, so the box spans from y −171 down to y −960.
			float height = GarbezaUIResolution.baseSize.y * GarbezaUIResolution.aspectRateY - HOMETOP_HEIGHT - HOMETITLE_HEIGHT;
			screenCollider.size = new Vector3(GarbezaUIResolution.baseSize.x, height, 0.0f);
			screenCollider.center = new Vector3(0.0f, -1 * (float)(HOMETOP_HEIGHT + HOMETITLE_HEIGHT + (float)height / 2.0f), 0.0f);
		}
		if(titleButtonCollider != null)
		{
			float width = GarbezaUIResolution.baseSize.x - HOMETITLE_WIDTH;
			titleButtonCollider.size = new Vector3(width, HOMETITLE_HEIGHT, 0.0f);
			// A width reduced by 84 and a centre shifted right by 42 make the box's right edge
			// match that of a full-width box.
			titleButtonCollider.center = new Vector3((GarbezaUIResolution.baseSize.x - width) / 2.0f, -1 * (float)(HOMETOP_HEIGHT + (float)HOMETITLE_HEIGHT / 2.0f), 0.0f);
		}
	}
}
