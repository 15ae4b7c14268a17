/*
 * Draws three buttons along the bottom of the screen and scales them to the window size every
 * frame. Prev and Next send NextModel to the event manager with true or false, and Reset Camera
 * sends Reset to the ViewerCamera object. The model name shown is stored here: other objects set
 * it, and it is read through the ModelName getter.
 */
using UnityEngine;

/** 
 * @file MapViewerGUI.cs
 * @brief マップビューワのGUI.
 */

/**
 * @class MapViewerGUI
 * マップビューワのGUI.
 */
public class MapViewerGUI : MonoBehaviour 
{
	string modelName;									/// モデルの名前.
	float mOffsetWidthScele = 1.0f;							/// 横のズレ.
	float mOffsetHeightScele = 1.0f;						/// 縦のズレ.

	public string ModelName
	{
		get { return modelName; }
	}

	/// 開始.
	void Start()
	{
	}

	/// 更新.
	void Update()
	{
		// 横の計算
		float width = Screen.width;
		float currentWidth = Screen.currentResolution.width;
		// The two factors reduce to Screen.width / 1600, so an 800 px wide window gives 0.5;
		// height works the same way against 1200.
		mOffsetWidthScele = width / currentWidth;
		mOffsetWidthScele *= currentWidth / 1600.0f;

		// 縦の計算
		float height = Screen.height;
		float currentHeight = Screen.currentResolution.height;
		mOffsetHeightScele = height / currentHeight;
		mOffsetHeightScele *= currentHeight / 1200.0f;
	}

	/// GUI描画.
	void OnGUI()
	{
		// The area covers the lowest 600 px of the screen, and the buttons are placed relative to
		// its bottom edge at 600.
		GUILayout.BeginArea(new Rect(0, Screen.height - 600, Screen.width, 600));
		DrawModelButton(600f, 100f * mOffsetHeightScele);
		DrawCameraButton(600f, 100f * mOffsetHeightScele);
		GUILayout.EndArea();
	}

	/**
	 * モデル名を設定.
	 */
	public void SetModelName(string name)
	{
		modelName = name;
	}

	/**
	 * モデルボタンの描画.
	 */
	void DrawModelButton(float ButtonTop, float ButtonHeight)
	{
		// 前のモデルに行くボタン
		float Top = 5f * mOffsetHeightScele;
		float Left = 5f * mOffsetWidthScele;
		float Width = 320f * mOffsetWidthScele;
		// At scale 1, with ButtonHeight 100 and Top 5, each button starts at y 495 and ends 5 px
		// above the area bottom; the three buttons start at x 5, 330 and 655.
		if (GUI.Button(new Rect(Left, ButtonTop - (ButtonHeight + Top), Width, ButtonHeight), "Prev Model"))
		{
			// 前ページへのボタンが押された
			GameObject EventManager = GameObject.Find("MapViewerEventManager(Clone)");
			if (EventManager)
			{
				EventManager.SendMessage("NextModel", true);
			}
		}

		// 次のモデルに行くボタン
		if (GUI.Button(new Rect(Left * 2 + Width, ButtonTop - (ButtonHeight + Top), Width, ButtonHeight), "Next Model"))
		{
			GameObject EventManager = GameObject.Find("MapViewerEventManager(Clone)");
			if (EventManager)
			{
				EventManager.SendMessage("NextModel", false);
			}
		}
	}

	/**
	 * カメラボタンの描画.
	 */
	void DrawCameraButton(float ButtonTop, float ButtonHeight)
	{
		// カメラリセットボタン
		float Top = 5f * mOffsetHeightScele;
		float Left = 5f * mOffsetWidthScele;
		float Width = 320f * mOffsetWidthScele;
		if (GUI.Button(new Rect(Left * 3 + Width * 2, ButtonTop - (ButtonHeight + Top), Width, ButtonHeight), "Reset Camera"))
		{
			ResetCamera();
		}
	}

	/**
	 * カメラをリセット.
	 */
	void ResetCamera()
	{
		GameObject camera = GameObject.Find("ViewerCamera");
		if (camera)
		{
			camera.SendMessage("Reset");
		}
	}
}
