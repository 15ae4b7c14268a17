/*
 * Plays the raid win result: after a 0.3-second fade-in, four labels (own score, friend score,
 * total score, ranking) appear one after another, each sliding down 10 units into place while its
 * number counts up, with a pause of about 0.33 seconds between them. The host calls FuncExec every
 * frame, which runs whatever method funcState points to; each state method advances its own timer
 * and then swaps funcState to the next step. FuncInitialize must fill PartsRootDictionary before
 * SetPointAction runs, since every step looks up the RaidResultWin root there. After the ranking,
 * a full-screen button appears; tapping it fades out, and StateNextScreen tears down the UI and
 * picks the next screen from the player's rank and helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using static Mirabex.Data;

public class ScreenRaidResultWin : ScreenControllerBase {

	private const string SCREEN_NAME = "ScreenRaidResultWin";

	// 各種プレハブ名
	public enum PrefabName {
		RaidResultScreenButton,
	}

	// スクリーンに配置されているプレハブ名
	public enum AttachedPrefabName {
		RaidBg,
		RaidResultWin,
	}

	// 配置するユーザーUIパーツ
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Per-prefab init parameters handed to MirabexUIUtility.CreateUIPrefabInstance; the only entry
	/// has an empty parameter set.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	// タイマー管理用
	private Action funcState;
	/// <summary>
	/// One MoveData per animated label; SetPointAction fills them and each state method advances
	/// only its own.
	/// </summary>
	private MoveData getPointTimer;
	private MoveData friendPointTimer;
	private MoveData totalPointTimer;
	private MoveData rankingTimer;
	/// <summary>
	/// Seconds elapsed in the current pause; each count-up state resets it to 0 before handing over
	/// to the next pause.
	/// </summary>
	private float nextTimer;

	// 各種プレハブ初期化設定
	public void SetPrefabInitParams() {
		// Called from CreateUIPrefabInstance; Dictionary.Add throws if the key is already present,
		// so a second call needs DestroyUIPrefabInstance in between.
		PartsRootInitInfo.Add(PrefabName.RaidResultScreenButton, new Dictionary<string, float>() {
		});
	}

	public override bool FuncInitialize() {
		m_isAutoSlideIn = false;
		Toolbox.ScreenSlideManager.IsStartingInit = false;
		Toolbox.ScreenSlideManager.IsSlide = false;
		// Order matters: both calls fill PartsRootDictionary, which SetPointAction reads; if
		// RaidResultWin is absent the fade-in is never started and funcState stays null.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetPointAction();
		PlayBGM("Bgm02");
		Toolbox.TapEffectManager.SubscribeToGesture();
		return true;
	}

	// 各種プレハブの生成
	public void CreateUIPrefabInstance() {

		SetPrefabInitParams();
		// Keys are copied to an array, then each is passed as its enum name string, the same
		// string SetScreenButton later looks up.
		var list = PartsRootInitInfo.Keys.ToArray();
		foreach (var ins in list) {
			var key = ins.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(key, PartsRootInitInfo[ins], PartsRootDictionary, false);
		}

		Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		string key2 = null;
		// Forces an opaque white tint on the button part and the two attached parts; indices 0 to
		// 2 map to those three keys and any missing one is skipped.
		for (int i = 0; i < 3; ++i) {
			switch (i) {
			case 0:
				key2 = PrefabName.RaidResultScreenButton.ToString();
				break;
			case 1:
				key2 = AttachedPrefabName.RaidBg.ToString();
				break;
			case 2:
				key2 = AttachedPrefabName.RaidResultWin.ToString();
				break;
			}
			if (PartsRootDictionary.ContainsKey(key2) ) {
				GameObject bg = PartsRootDictionary[key2].gameObject;
				GarbezaUIUtility.SetColor(bg, color);
			}
		}


	}

	public override bool FuncExec() {
		// funcState is null until the fade-in ends, after the button appears and after
		// StateNextScreen runs, so FuncExec does nothing in those spans.
		if (funcState != null) {
			funcState();
		}
		return true;
	}

	public void DestroyUIPrefabInstance() {

		// Destroys generated and scene-attached parts alike, then swaps in empty dictionaries, so
		// the ContainsKey checks in the state methods fail afterwards and they do nothing.
		foreach (var ins in PartsRootDictionary) {
			ins.Value.DestroyUIObject();
		}
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	}

	// スクリーンのアタッチされているパーツルート
	public void SetScreenAttachedPrefabsPartsRoot() {

		// Each objLists entry whose hierarchy holds a PartsRoot with a MirabexUIPartsRootManager
		// is initialised and registered under the entry's own key.
		GameObject screen = GameObject.Find(SCREEN_NAME + "_screen");
		if (screen != null) {
			var garbezaSceneConfig = screen.GetComponent<GarbezaSceneConfig>();
			if (garbezaSceneConfig != null) {
				foreach (var ins in garbezaSceneConfig.objLists) {
					var partsRoot = GarbezaUIUtility.FindChildRecursively(ins.Value.transform, "PartsRoot");
					if (partsRoot != null) {
						var partsMgr = partsRoot.GetComponent<MirabexUIPartsRootManager>();
						if (partsMgr != null) {
							partsMgr.StartUpInit(true);
							// Dictionary.Add throws on a key already added by
							// CreateUIPrefabInstance, so attached keys must differ from the
							// generated prefab names.
							PartsRootDictionary.Add(ins.Key, partsMgr);
						}
					}
				}
			}
		}
	}

	public void SetScreenResultWinData() {

		var attachedPrefabName = AttachedPrefabName.RaidResultWin.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName)) {
			PartsRootDictionary[attachedPrefabName].SetActive(true);

		}

	}

	public void SetPointAction() {

		var attachedPrefabName = AttachedPrefabName.RaidResultWin.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName)) {

			// A timer is the progress of one label's slide and count-up, from 0 towards 1.
			nextTimer = 0f;
			getPointTimer = new MoveData();
			friendPointTimer = new MoveData();
			totalPointTimer = new MoveData();
			rankingTimer = new MoveData();
			getPointTimer.timer = 0f;
			friendPointTimer.timer = 0f;
			totalPointTimer.timer = 0f;
			rankingTimer.timer = 0f;

			var parts = PartsRootDictionary[attachedPrefabName].GetUIParts("getPoint");
			if (parts != null) {
				// Each label starts 10 units above its laid-out position and slides down to it; it
				// stays hidden until its turn comes.
				getPointTimer.from = parts.transform.localPosition + new Vector3(0f, 10f, 0f);
				getPointTimer.to = parts.transform.localPosition;
				getPointTimer.text = parts.GetComponent<UILabel>();
				getPointTimer.text.enabled = false;
			}

			parts = PartsRootDictionary[attachedPrefabName].GetUIParts("friendPoint");
			if (parts != null) {
				friendPointTimer.from = parts.transform.localPosition + new Vector3(0f, 10f, 0f);
				friendPointTimer.to = parts.transform.localPosition;
				friendPointTimer.text = parts.GetComponent<UILabel>();
				friendPointTimer.text.enabled = false;
			}

			parts = PartsRootDictionary[attachedPrefabName].GetUIParts("totalPoint");
			if (parts != null) {
				totalPointTimer.from = parts.transform.localPosition + new Vector3(0f, 10f, 0f);
				totalPointTimer.to = parts.transform.localPosition;
				totalPointTimer.text = parts.GetComponent<UILabel>();
				totalPointTimer.text.enabled = false;
			}

			parts = PartsRootDictionary[attachedPrefabName].GetUIParts("ranking");
			if (parts != null) {
				rankingTimer.from = parts.transform.localPosition + new Vector3(0f, 10f, 0f);
				rankingTimer.to = parts.transform.localPosition;
				rankingTimer.text = parts.GetComponent<UILabel>();
				rankingTimer.text.enabled = false;
			}

			// The state machine only starts once the 0.3-second fade-in has completed, beginning
			// with the first pause.
			UI.FadeIn(0.3f, Color.black, "FadeGUI", () => { 
				funcState = StatePointActionStart;
			},
				false, UITweener.Method.Linear);

		}

	}
		
	public void StatePointActionStart() {
		// First pause: after more than 0.33 seconds the own-score label is shown; unlike the later
		// pauses, its count-up starts on the next frame rather than the same one.
		nextTimer += Time.deltaTime;
		if (nextTimer > 0.33f) {
			nextTimer = 0f;
			getPointTimer.text.enabled = true;
			funcState = StateRaidScore;
		}
	}
		
	public void StateRaidScore() {

		var attachedPrefabName = AttachedPrefabName.RaidResultWin.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName)) {

			// Progress grows at twice real time, so each count-up takes about 0.5 seconds; at 60
			// frames per second that is about 30 steps of roughly 0.033.
			getPointTimer.timer += Time.deltaTime * 2f;
			getPointTimer.text.gameObject.transform.localPosition = Interpolate.QuadraticCurveInv(getPointTimer.from, getPointTimer.to, getPointTimer.timer, 2f);

			// The interim value is cut to an int for display; once timer reaches 1 the text is
			// rewritten with RaidScore itself, so the label ends on the exact value.
			var point = (int)Mathd.Lerp(0.0d, DataRaidResult.RaidScore, getPointTimer.timer);
			getPointTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0001").Replace("%getPoint%", point.ToString());

			if (getPointTimer.timer >= 1f) {
				getPointTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0001").Replace("%getPoint%", DataRaidResult.RaidScore.ToString());
				nextTimer = 0f;
				funcState = StatePointActioneWait;
						
			}

		}
	}

	/// <summary>
	/// Relies on StateRaidScore having zeroed nextTimer, and runs the friend step once in the same
	/// frame so the label starts moving as soon as it is shown.
	/// </summary>
	public void StatePointActioneWait() {
		nextTimer += Time.deltaTime;
		if (nextTimer > 0.33f) {
			friendPointTimer.text.enabled = true;
			funcState = StateFriendScore;
			StateFriendScore();
		}
	}

	public void StateFriendScore() {

		var attachedPrefabName = AttachedPrefabName.RaidResultWin.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName)) {

			// Same pattern as the own score, counting HostRaidScore into the friend label.
			friendPointTimer.timer += Time.deltaTime * 2f;
			friendPointTimer.text.gameObject.transform.localPosition = Interpolate.QuadraticCurveInv(friendPointTimer.from, friendPointTimer.to, friendPointTimer.timer, 2f);

			var point = (int)Mathd.Lerp(0.0d, DataRaidResult.HostRaidScore, friendPointTimer.timer);
			friendPointTimer.text.text = Toolbox.SystemText.Get ("lbl_raidresult_0002").Replace ("%friendPoint%", point.ToString ());

			if (friendPointTimer.timer >= 1f) {
				friendPointTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0002").Replace("%friendPoint%", DataRaidResult.HostRaidScore.ToString());
				nextTimer = 0f;
				funcState = StateFriendScoreWait;
			}
	
		}
	}

	/// <summary>
	/// Waits about 0.33 seconds, then shows the total label and runs its first step at once.
	/// </summary>
	public void StateFriendScoreWait() {
		nextTimer += Time.deltaTime;
		if (nextTimer > 0.33f) {
			totalPointTimer.text.enabled = true;
			funcState = StateTotalScore;
			StateTotalScore();
		}
	}

	public void StateTotalScore() {

		var attachedPrefabName = AttachedPrefabName.RaidResultWin.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName)) {

			// Counts RaidScoreTotal up over the same half second.
			totalPointTimer.timer += Time.deltaTime * 2f;
			totalPointTimer.text.gameObject.transform.localPosition = Interpolate.QuadraticCurveInv(totalPointTimer.from, totalPointTimer.to, totalPointTimer.timer, 2f);

			var point = (int)Mathd.Lerp(0.0d, DataRaidResult.RaidScoreTotal, totalPointTimer.timer);
			totalPointTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0003").Replace("%totalPoint%", point.ToString());

			if (totalPointTimer.timer >= 1f) {
				totalPointTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0003").Replace("%totalPoint%", DataRaidResult.RaidScoreTotal.ToString());
				nextTimer = 0f;
				funcState = StateTotalScoreWait;
			}
	
		}
	}

	public void StateTotalScoreWait() {
		nextTimer += Time.deltaTime;
		if (nextTimer > 0.33f) {
			rankingTimer.text.enabled = true;
			funcState = StateRanking;
			StateRanking();
		}
	}

	public void StateRanking() {

		var attachedPrefabName = AttachedPrefabName.RaidResultWin.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName)) {

			rankingTimer.timer += Time.deltaTime * 2f;
			rankingTimer.text.gameObject.transform.localPosition = Interpolate.QuadraticCurveInv(rankingTimer.from, rankingTimer.to, rankingTimer.timer, 2f);

			// A ranking of zero or below is shown as 0, both while counting and in the final text.
			var ranking = 0;
			if (DataRaidResult.RaidRanking > 0) {
				ranking = DataRaidResult.RaidRanking;
			}

			var point = (int)Mathd.Lerp(0.0d, ranking, rankingTimer.timer);
			rankingTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0004").Replace("%ranking%", point.ToString());

			if (rankingTimer.timer >= 1f) {
				rankingTimer.text.text = Toolbox.SystemText.Get("lbl_raidresult_0004").Replace("%ranking%", ranking.ToString());
				nextTimer = 0f;
				funcState = StateRankingWait;
			}

		}
	
	}

	/// <summary>
	/// The last pause is 0.5 seconds; the button is enabled and funcState cleared, so FuncExec
	/// idles until the tap.
	/// </summary>
	public void StateRankingWait() {
		nextTimer += Time.deltaTime;
		if (nextTimer > 0.5f) {
			SetScreenButton();
			funcState = null;
		}
	}

	public void SetScreenButton() {

		// Activates the button root, routes taps on its screenbutton to TappedScreenButton and
		// forces the button's widget fully opaque.
		var key = PrefabName.RaidResultScreenButton.ToString();
		if (PartsRootDictionary.ContainsKey(key)) {
			PartsRootDictionary[key].SetActive(true);
			var button = PartsRootDictionary[key].GetButtonComponent("screenbutton");
			button.ButtonTapFunc = TappedScreenButton;
			UIWidget alpha = button.GetComponent<UIWidget>();
			alpha.alpha = 1f;
		}

	}

	public void TappedScreenButton(GameObject obj) {

		// Fades out over 0.2 seconds; StateNextScreen then runs on the first FuncExec after the
		// fade completes.
		UI.FadeOut(0.2f, Color.black, "FadeGUI", () => { 
			funcState = StateNextScreen;
		},
			false, UITweener.Method.Linear);

	}

	public void StateNextScreen() {

		// Tears down parts and clears funcState first, so this runs only once.
		DestroyUIPrefabInstance();
		funcState = null;

		// Unchanged rank leads to the friend-request screen unless the selected helper is already
		// a friend, and no helper counts as not a friend; otherwise a ToHome network call loads
		// the Main scene whatever code it returns. A changed rank goes to ScreenLevelUp.
		if (UserStatus.Rank == UserStatus.BeforeRank) {
			bool isFriendRequested = false;
			if (UserStatus.SelectHelper != null) {
				isFriendRequested = UserStatus.SelectHelper.IsFriend;
			}

			if (!isFriendRequested) {
				// フレンド申請画面
				Toolbox.UIManager.SetNextScreen("ScreenMultiResultFriend",null,null, true);
			} else {
				Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);
				Toolbox.NetworkManager.SetParam_ToHome();
				Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) => { 
					Toolbox.SceneManager.ChangeScene("Main");
				}));
			}
		} else {
			Toolbox.UIManager.SetNextScreen("ScreenLevelUp",null,null,true);
		}
	}
		
	/// <summary>
	/// Per-label animation state: timer is progress from 0, from and to are the slide's local start
	/// and end, and text is the label being updated.
	/// </summary>
	protected class MoveData {
		public float timer;
		public Vector3 from;
		public Vector3 to;
		public UILabel text;
	}
}
