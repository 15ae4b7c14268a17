/*
 * Shows sliders for sound-effect and music volume once the boot network exists, and writes both
 * values to the audio manager whenever the GUI changes. Meanwhile the start coroutine starts
 * bgm_01 and replays Common_01 once a second for as long as the component runs.
 */
using UnityEngine;
using System.Collections;

public class SoundOption : MonoBehaviour {
	private Rect rectGui;							// ウィンドウの幅と位置
	private float volume = 0;
	private float volumeMusic = 0;
	private bool disp = false;

	/// <summary>
	/// 起動通知
	/// </summary>
	IEnumerator Start() {
		// Centres an area 32 pixels narrower and 128 shorter than the screen, e.g. 1280x720 gives
		// 1248x592 at (16, 64).
		int w = Screen.width - 32;
		int h = Screen.height - 128;
		int x = (Screen.width - w) / 2;
		int y = (Screen.height - h) / 2;
		rectGui = new Rect(x, y, w, h);

		//待機
		while(Toolbox.BootNetwork == null)yield return 0;

		this.volume = Toolbox.AudioManager.GetVolumeSe();
		this.volumeMusic = Toolbox.AudioManager.GetVolumeMusic();
		disp = true;

		Toolbox.AudioManager.PlayMusic("bgm_01");

		while (true) {
			Toolbox.AudioManager.Play("Common_01");
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// GUIによる設定画面
	/// </summary>
	void OnGUI() {
		if (!disp) {
			return;
		}
		GUI.skin.button.fixedHeight = 40;
		GUI.skin.horizontalSlider.fixedHeight = 40;
		GUI.skin.horizontalSliderThumb.fixedHeight = 40;
		GUI.skin.horizontalSliderThumb.fixedWidth = 40;
		GUILayout.BeginArea(rectGui);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label("SE Volume");
		this.volume = GUILayout.HorizontalSlider(this.volume, 0f, 1f);
		GUILayout.Space(16);
		GUILayout.Label("Music Volume");
		this.volumeMusic = GUILayout.HorizontalSlider(this.volumeMusic, 0f, 1f);
		GUILayout.FlexibleSpace();
		// GUI.changed covers both sliders, so both volumes are written even if only one moved.
		if(GUI.changed){
			Toolbox.AudioManager.SetVolumeSe(this.volume);
			Toolbox.AudioManager.SetVolumeMusic(this.volumeMusic, false);
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
