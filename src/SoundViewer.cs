/*
 * Debug screen for auditioning audio. Start waits for the boot network, hides the debug menu, and
 * derives BGM names and sound bank names from the bundle list; OnGUI draws nothing until then. The
 * window lists non-music audio items and BGM names for playback. It also shows each bank by
 * whether its bundle handle has finished, and clicking a bank unloads or downloads it. CLOSE loads
 * another level additively and sets a flag that Update turns into a software reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundViewer : MonoBehaviour {
	public GUISkin skin;					// スキン
	private Vector2 scrollPosBgm = Vector2.zero;
	private Vector2 scrollPosBank = Vector2.zero;
	private Vector2 scrollPosBankLoaded = Vector2.zero;
	private Vector2 scrollPosSe = Vector2.zero;			// SE
	private string message = string.Empty;
	private bool isDisp = false;
	private string[] bgms;
	private string[] banks;
	private Rect rect;
	private bool close = false;
	
	/// <summary>
	/// 起動通知
	/// </summary>
	IEnumerator Start () {
		//待機
		while(Toolbox.BootNetwork == null)yield return 0;

		// One extra frame passes before the debug menu is hidden.
		yield return 0;
		GarbezaUIDebug.Instance.SetVisibleMenu(false);

		//全バンドル名取得
		string[] allBundles = Toolbox.AssetManager.Dictionary.GetAllBundleNames();

		//BGMリスト作る
		List<string> listBgm = new List<string>();
		foreach (string str in allBundles) {
			if (!str.StartsWith("Bgm")) {
				//Bgm始まり以外は除外
				continue;
			}
			// The last four characters are removed, which assumes the name ends in .bgm, e.g.
			// BgmTitle.bgm becomes BgmTitle.
			if (!str.Contains(".bgm")) {
				//.bgm以外は除外
				continue;
			}
			listBgm.Add(str.Remove(str.Length - 4));
		}
		bgms = listBgm.ToArray();

		//Bank作る
		List<string> listSe = new List<string>();
		foreach (string str in allBundles) {
			if (!str.Contains(".se")) {
				//Bank以外は除外
				continue;
			}
			// Drops the three-character .se ending and the word Sound, e.g. SoundBattle.se becomes
			// Battle; the bank columns rebuild the bundle key as Sound + name + .se.
			string item = str.Remove(str.Length - 3).Replace("Sound", string.Empty);
			listSe.Add(item);
		}
		banks = listSe.ToArray();

		//表示する
		isDisp = true;
	}

	void Update() {
		// Once CLOSE is pressed, the reset runs on every frame in which this component still
		// updates.
		if (close) {
			MirabexSystem.SoftwareReset();
			return;
		}
	}

	/// <summary>
	/// GUIによる設定画面
	/// </summary>
	void OnGUI() {
		if (!isDisp) {
			//未表示なら処理しない
			return;
		}

		if(skin != null) {
			GUI.skin = skin;
			GUI.skin.button.fixedHeight = 40;
		}
		
		float width = (float)Screen.width;
		float height = (float)Screen.height;
		// The window fills the screen and is recomputed every frame; rect.width also sizes the two
		// bank columns.
		rect = new Rect(0, 0, width, height);
		GUI.skin = skin;
		GUI.Window (0 , rect, DrawGUIWindow, "Sound Viewer");
		// Resetting the skin keeps other OnGUI code on the default skin.
		GUI.skin = null;
	}
	
	private void DrawGUIWindow (int windowId){
		GUILayout.BeginVertical();
		GUILayout.Space(32);

		GUILayout.BeginHorizontal();

		//SE一覧
		GUILayout.BeginVertical();
		GUILayout.Label("SE/VOICE List:");
		this.scrollPosSe = GUILayout.BeginScrollView(scrollPosSe, GUILayout.MinHeight(256));
		//Category分配
		foreach (AudioCategory category in SingletonMonoBehaviour<AudioController>.Instance.AudioCategories) {
			if (category.Name.EndsWith(".Music")) {
				//BGM系は除外
				continue;
			}
			if (category.AudioItems == null) {
				//空なら除外
				continue;
			}
			//カテゴリ名を作る
			string categoryName = category.Name.Split(".".ToCharArray(), 2)[0].Replace("Sound", string.Empty);
			foreach (AudioItem item in category.AudioItems) {
				if (GUILayout.Button(item.Name + " (" + categoryName + ")", GUILayout.MinHeight(32))) {
					Toolbox.AudioManager.Play(item.Name);
				}
			}
		}
		GUILayout.EndScrollView();

		if (GUILayout.Button("Stop", GUILayout.MinHeight(32), GUILayout.Width(96))) {
			Toolbox.AudioManager.StopCategory("Se");
			Toolbox.AudioManager.StopCategory("Voice");
		}
		GUILayout.EndVertical();
		
		GUILayout.Space(32);

		//BGM一覧
		GUILayout.BeginVertical();
		GUILayout.Label("BGM List:");
		this.scrollPosBgm = GUILayout.BeginScrollView(scrollPosBgm, GUILayout.MinHeight(256));
		foreach (string str in bgms) {
			if (GUILayout.Button(str, GUILayout.MinHeight(32))) {
				Toolbox.AudioManager.PlayMusic(str);
			}
		}
		GUILayout.EndScrollView();

		if (GUILayout.Button("Stop", GUILayout.MinHeight(32), GUILayout.Width(96))) {
			Toolbox.AudioManager.StopMusic();
		}
		
		GUILayout.EndVertical();
		
		GUILayout.EndHorizontal();
		GUILayout.Space(32);

		GUILayout.Label("Bank:");
		
		GUILayout.BeginHorizontal();

		GUILayout.BeginVertical();
		GUILayout.Label("Active:");
		this.scrollPosBankLoaded = GUILayout.BeginScrollView(scrollPosBankLoaded, GUILayout.Height(256), GUILayout.Width(rect.width / 2 - 32));
		// A bank shows in only one column per frame: loaded handles appear here, where a click
		// unloads them, and pending handles appear under Ready, where a click downloads them, so a
		// click moves the bank across.
		foreach (string item in banks) {
			AssetBundleHandle handle = Toolbox.AssetManager.Dictionary["Sound" + item + ".se"];
			if (handle.IsDone) {
				if (GUILayout.Button(item, GUILayout.MinHeight(32))) {
					//アンロードして破棄
					handle.Unload(true);
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label("⇔");
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		GUILayout.Label("Ready:");
		this.scrollPosBank = GUILayout.BeginScrollView(scrollPosBank, GUILayout.Height(256), GUILayout.Width(rect.width / 2 - 32));
		foreach (string item in banks) {
			AssetBundleHandle handle = Toolbox.AssetManager.Dictionary["Sound" + item + ".se"];
			if (!handle.IsDone) {
				if (GUILayout.Button(item, GUILayout.MinHeight(32))) {
					//ダウンロード
					handle.Download(true, null);
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		
		GUILayout.EndHorizontal();

		GUILayout.Label("Memory:");
		GUILayout.TextArea(Toolbox.AudioManager.AudioMemoryToString());
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Cleanup", GUILayout.MinHeight(32), GUILayout.Width(96))) {
			Toolbox.AudioManager.Cleanup();
		}
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("CLOSE", GUILayout.MinHeight(32), GUILayout.Width(96))) {
			this.isDisp = false;
			this.close = true;
			//仮のBootへ
			Application.LoadLevelAdditive("_Mirabex");
		}
		GUILayout.EndHorizontal();

		GUILayout.Label(this.message);
		if (GUILayout.Button("テスト", GUILayout.MinHeight(32), GUILayout.Width(96))) {
			Toolbox.AudioManager.Play("BattleCommon_S_01");
			// Hides the window and starts an endless coroutine. Each turn raises every bundle
			// handle's version by one through ChangeUrl, downloads the AllMenu group, then frees
			// unused assets.
			StartCoroutine(DownloadTest());
			this.isDisp = false;
		}
		GUILayout.EndVertical();

		GUI.DragWindow ();
	}
	
	private IEnumerator NetworkLoop() {
		int count = 0;
		while (true) {
			this.message = "connect : " + (++count);
			NetworkManager net = Toolbox.NetworkManager;
			net.Setup(NetworkManager.Type.Startup, true);
			yield return StartCoroutine(net.Connect(null));
			yield return new WaitForSeconds(5);
		}
	}
	
	private IEnumerator DownloadGroup(string groupName){
		AssetBundleGroup group = Toolbox.AssetManager.Group.Open(groupName);
		group.Download();
		
		// Polls once per frame until the group reports done, then closes it.
		while (!group.IsDone) {
			yield return 0;
		}
		group.Close();
	}
	
	private IEnumerator DownloadTest() {
		//ダウンロード系を連続実行
		int count = 0;
		while (true) {
			++count;
			Debug.Log("Download Turn: " + count);
			Toolbox.DebugManager.LogBuffer("Download Turn: " + count);

			//全ハンドルを収集
			AssetBundleHandle[] handles = Toolbox.AssetManager.Dictionary.CollectAssetBundleHandles("*");
			foreach (AssetBundleHandle handle in handles) {
				handle.ChangeUrl(handle.Path, handle.Version + 1);
			}
			
			yield return StartCoroutine(DownloadGroup("AllMenu"));
			Resources.UnloadUnusedAssets();
		}
	}

}
