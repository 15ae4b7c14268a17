using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slides lines of text in from the right, one after another, stacked from the top. When the last
/// line has landed, AnimationFinishCallBack runs once.
/// </summary>
public class TextInManager : MonoBehaviour
{
	private const float START_X = 800.0f;		// 画面外（右）
	private const float LINE_HEIGHT = 60.0f;	// 行の間隔
	private const float SLIDE_TIME = 0.25f;		// 一行がスライドする時間
	private const float INTERVAL = 0.15f;		// 次の行が動き出すまでの時間

	public System.Action AnimationFinishCallBack;

	private List<GameObject> lines = new List<GameObject>();
	private float elapsed;
	private bool playing;

	/// <summary>
	/// One label a line, centred as a block around this object.
	/// </summary>
	public void InitializeTextInParts(string[] texts)
	{
		foreach (GameObject line in lines) {
			Destroy(line);
		}
		lines.Clear();

		float top = (texts.Length - 1) * LINE_HEIGHT * 0.5f;
		for (int i = 0; i < texts.Length; ++i) {
			GameObject line = GarbezaUIParts.CreateLabel(gameObject);
			line.name = "TextIn_" + i;
			line.GetComponent<GarbezaUIText>().Text = texts[i];
			line.transform.localPosition = new Vector3(START_X, top - i * LINE_HEIGHT, 0.0f);
			lines.Add(line);
		}
	}

	/// <summary>
	/// Stops the slide and puts every line back out of the screen.
	/// </summary>
	public void ResetTextIn()
	{
		playing = false;
		elapsed = 0.0f;
		Place();
	}

	public void StartTextIn()
	{
		elapsed = 0.0f;
		playing = true;
		Place();
	}

	private void Update()
	{
		if (!playing) {
			return;
		}

		elapsed += Time.deltaTime;
		Place();

		if (elapsed >= (lines.Count - 1) * INTERVAL + SLIDE_TIME) {
			playing = false;
			if (AnimationFinishCallBack != null) {
				AnimationFinishCallBack();
			}
		}
	}

	private void Place()
	{
		for (int i = 0; i < lines.Count; ++i) {
			float t = Mathf.Clamp01((elapsed - i * INTERVAL) / SLIDE_TIME);
			// 減速しながら止まる
			float x = START_X * (1.0f - t) * (1.0f - t);
			Vector3 pos = lines[i].transform.localPosition;
			lines[i].transform.localPosition = new Vector3(x, pos.y, pos.z);
		}
	}
}
