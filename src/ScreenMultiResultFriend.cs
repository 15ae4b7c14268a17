/*
 * Builds the post-battle screen that offers friend requests to the players met in the battle, then
 * returns to the home scene. FuncInitialize builds the tutorial window prefab and collects the
 * screen's attached prefabs into PartsRootDictionary before it sets any text, button or player
 * slot, because each setter looks its prefab up there and does nothing when the key is absent.
 * Player slots are filled from the network party, the local party or the selected helper, and
 * playerIdList maps slot numbers to user IDs. A friend-request tap records its slot in
 * applyedList, and once the request finishes those buttons are relabelled and disabled. Each exit
 * destroys the prefabs through DestroyUIPrefabInstance before fading out and loading the Main
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 協力フレンド登録画面.
/// </summary>
public class ScreenMultiResultFriend : ScreenControllerBase
{
	/// <summary>
	/// 添付されたベースプレハブの種類.
	/// </summary>
	public enum AttachedPrefabName
	{
		/// <summary>
		/// ホーム背景.
		/// </summary>
		HomeBg,

		/// <summary>
		/// 協力フレンド外したよ登録画面.
		/// </summary>
		ResultFriendSubmit,
	}

	/// <summary>
	/// プレハブの種類.
	/// </summary>
	public enum PrefabName
	{
		/// <summary>
		/// チュートリアルコメント表示ウインドウ.
		/// </summary>
		tutorialWindowLast,
	}

	/// <summary>
	/// 画面名称.
	/// </summary>
	private const string SCREEN_NAME = "ScreenMultiResultFriend";

	/// <summary>
	/// プレイ人数（ローカルマルチは4人）.
	/// </summary>
	private const int PLAYER_NUM = 4;

	/// <summary>
	/// ART-LTVチュートリアル完了イベントID.
	/// </summary>
	private const int ART_TUTORIAL_CLEAR = 964;

	/// <summary>
	/// プレハブビルドデータのルート.<br />
	/// キーはプレハブ名.<br />
	/// 値はScreenBaseから参照できるプレハブのUIRootマネージャ.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	/// <summary>
	/// プレハブビルド時の初期化データ.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo =
		new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// 一緒にあそんだ人リスト.
	/// </summary>
	private List<string> playerIdList = new List<string>();

	/// <summary>
	/// フレンド申請実行済みリスト.
	/// </summary>
	private List<int> applyedList = new List<int>();

	/// <summary>
	/// 初期化完了時に呼ばれる.
	/// </summary>
	public void SetPrefabInitParams()
	{
		// tutorialWindowLastのInitParamsを定義する
		PartsRootInitInfo.Add(PrefabName.tutorialWindowLast, new Dictionary<string, float>
			{
				{ "depth", 2f }
			});
	}

	/// <summary>
	/// スクリーンの初期化を行う.
	/// </summary>
	/// <returns>初期化完了の判定.</returns>
	public override bool FuncInitialize()
	{
		// Each step below depends on the one before it: the prefabs must be built and registered
		// before the label and button setters can find them.
		Toolbox.ScreenSlideManager.IsSlide = false;

		// ベースとなるプレハブたちを読み込んでPartsRootDictionaryに追加する
		CreateUIPrefabInstance();

		// スクリーンに添付されているプレハブのPartsRootプロパティを設定する
		SetScreenAttachedPrefabsPartsRoot();

		// グローバルメニュー 戻るボタン押下時に呼ばれるデリゲートの設定
		SetGlobalMenuDelegate();

		// ラベルへの文字列設定
		SetFriendTitle();
		// 終了ボタン処理を設定
		SetScreenFinishButton();

		// チュートリアルバトル終了時
		if (Mirabex.Data.UserStatus.IsTutorialBattle)
		{
			// 「多人数デモ」ウインドウ表示設定
			this.SetTutorialWindowLast();

			// 協力フレンド画面のログイン警告文全般を非表示にする
			this.SetActiveFriendTitle(false);
		}

		// 通常戦闘時
		if (Toolbox.PhotonConnector.IsMultiplay && Mirabex.Data.UserStatus.IsSelectQuestMulti)
		{
			// The network link is checked first, so if both link flags are set the network party
			// is used. Either party path also needs IsSelectQuestMulti, and otherwise the solo
			// helper path runs.
			SetNetworkMultiPlayedUserInfo();
		}
		// ローカル戦闘時
		else if (Toolbox.BlueToothConnector.IsMultiplay && Mirabex.Data.UserStatus.IsSelectQuestMulti)
		{
			// 一緒にあそんだ人情報をセット(ローカルプレイ)
			SetMultiPlayedUserInfo();
		}
		// ソロ
		else
		{
			// 一緒にあそんだ人情報をセット(ソロプレイ)
			SetSoloPlayFriendUserInfo();
		}

		// Runs after the slot setup. A slot method that found no one has already destroyed the
		// prefabs, so this lookup then finds nothing and does nothing.
		SwitchFirstMeetingBonus();

		// 背景のエフェクトボタンを有効にする
		Toolbox.TapEffectManager.SubscribeToGesture();

		// Returns true unconditionally, including when a slot method has already started leaving
		// the screen.
		return true;
	}

	#region 内部メソッド

	/// <summary>
	/// スクリーンで使用するプレハブのインスタンス化.<br />
	/// このAPIを呼ぶ前に、<br />
	/// メンバ変数のプレハブのビルド時の初期化データリストを初期化しておくこと.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		// プレハブの初期化情報を設定
		SetPrefabInitParams();

		// PrefabInfoListの値を回し、プレハブをビルドする
		var keyArray = PartsRootInitInfo.Keys.ToArray();
		// The keys are copied to an array first. SetPrefabInitParams uses Dictionary.Add, so
		// calling this twice without DestroyUIPrefabInstance in between would throw on the
		// duplicate tutorialWindowLast key.
		foreach (var prefabName in keyArray)
		{
			// The enum member's name (for example "tutorialWindowLast") doubles as the prefab name
			// and as the key under which the built manager is stored.
			var key = prefabName.ToString();

			// Passes the per-prefab float settings (here depth 2) and the shared dictionary, which
			// the utility fills with the new manager.
			MirabexUIUtility.CreateUIPrefabInstance(
				key,
				PartsRootInitInfo[prefabName],
				PartsRootDictionary,
				false);
		}
	}

	/// <summary>
	/// スクリーンで使用していたプレハブのインスタンスを破棄する.<br />
	/// PartsRootDictionaryは再度生成すること.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		// screen上に生成されているプレハブインスタンスを削除し、PartsRootDictionaryを初期化する
		foreach (var item in PartsRootDictionary)
		{
			// Removes each built or attached prefab's UI before the references to it are dropped.
			item.Value.DestroyUIObject();
		}

		// All four collections are replaced, so FuncInitialize can rebuild from scratch and no
		// stale slot or applied-request numbers survive.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
		playerIdList = new List<string>();
		applyedList = new List<int>();
	}

	/// <summary>
	/// スクリーンに添付されているプレハブのpartsRootを設定する.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// スクリーン内のベースプレハブの取得
		// ScreenMultiResultFriend_screen
		var screen = GameObject.Find(SCREEN_NAME + "_screen");
		// Every lookup in this method is null-checked, so a missing screen object, config,
		// PartsRoot child or manager just leaves that prefab unregistered.
		if (screen != null)
		{
			// ベースプレハブに割り当てられているPaonSceneConfigから情報を取り出す
			var config = screen.GetComponent<GarbezaSceneConfig>();
			if (config != null)
			{
				foreach (var info in config.objLists)
				{
					// The manager sits on a descendant named "PartsRoot" of each configured
					// object, not on the object itself.
					var obj = GarbezaUIUtility.FindChildRecursively(info.Value.transform, "PartsRoot");
					if (obj != null)
					{
						var mgr = obj.GetComponent<MirabexUIPartsRootManager>();
						if (mgr != null)
						{
							// The manager is started with true here, whereas the utility-built
							// prefabs are created with false.
							mgr.StartUpInit(true);
							// The config's key becomes the dictionary key, and Add throws if it
							// matches a key that is already present, such as a built prefab's
							// name.
							PartsRootDictionary.Add(info.Key, mgr);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// グローバルメニュー 戻るボタン押下時に呼ばれるデリゲートの設定.
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if (gmf != null)
		{
			// The back button triggers only the prefab teardown. Any scene change that follows is
			// left to the global menu.
			gmf.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	/// <summary>
	/// テキスト項目部分に文字列を設定.
	/// </summary>
	private void SetFriendTitle()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// Sets a localized text ID on the "friendTitle" child instead of a literal string.
			PartsRootDictionary[attachedPrefab].SetChildTextId("friendTitle", "screen_multiresultfriend_title01");
		}
	}

	/// <summary>
	/// 協力フレンド画面のログイン警告文全般の表示を設定.
	/// </summary>
	/// <param name="active">表示の有無.</param>
	private void SetActiveFriendTitle(bool active)
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// Shows or hides the whole friend-submit prefab. The tutorial path uses this to hide
			// it behind the tutorial window.
			PartsRootDictionary[attachedPrefab].SetActive(active);
		}
	}

	/// <summary>
	/// 一緒に遊んだ人情報をセットする(ソロプレイ).
	/// </summary>
	private void SetSoloPlayFriendUserInfo()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		// A helper who is already a friend, or no helper at all, leads to the branch that hides
		// every slot.
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// 未登録状態か
			if (Mirabex.Data.UserStatus.SelectHelper != null && !Mirabex.Data.UserStatus.SelectHelper.IsFriend)
			{
				// 未使用アイコンを非表示設定
				for (int i = 1; i < PLAYER_NUM - 1; ++i)
				{
					// With PLAYER_NUM 4, i runs over 1 and 2 and hides icon2 and icon3, leaving
					// only icon1 for the helper.
					PartsRootDictionary[attachedPrefab].SetActiveSpecifiedObject("icon" + (i + 1), false);
				}

				GarbezaUIParts iconParts = PartsRootDictionary[attachedPrefab].GetUIParts("icon1");
				PartsRootDictionary[attachedPrefab].SetChildText("playerName1", Mirabex.Data.UserStatus.SelectHelper.Name);
				// The inner parentheses make the luck values add up before string concatenation:
				// LuckPoint 10 and LuckBonusPoint 5 give the "screen_home_03" text followed by
				// "15", not "105".
				PartsRootDictionary[attachedPrefab].SetChildText("playerLuck1", Toolbox.SystemText.Get("screen_home_03") + (Mirabex.Data.UserStatus.SelectHelper.Character.LuckPoint + Mirabex.Data.UserStatus.SelectHelper.Character.LuckBonusPoint));
				GarbezaUICommonButton btn = PartsRootDictionary[attachedPrefab].GetButtonComponent("UIButton1");
				if (btn != null)
				{
					// Slot 1's button sends the request. TappedFriendRequireButton ignores its
					// button number outside multi quests and always uses SelectHelper.
					btn.OnTapDelegate = TappedFriendRequireButton;
				}

				PartsRootDictionary[attachedPrefab].SetChildTextId("UILabel1", "screen_multiresultfriend02");
				if (iconParts != null)
				{
					var pos = iconParts.transform.localPosition;
					// Keeps the placeholder's x and y but fixes z at -30 for the generated card
					// icon.
					pos = new Vector3(pos.x, pos.y, -30f);
					this.SetCardIcon(Mirabex.Data.UserStatus.SelectHelper.Character, "iconSlot1", pos, iconParts.transform.localScale);
				}
			}
			// 登録済み状態
			else
			{
				// Reached both when the helper is already a friend and when SelectHelper is null.
				HideFriendSubmitIcon();
			}
		}
	}

	/// <summary>
	/// 協力フレンド画像登録アイコンを隠す.
	/// </summary>
	private void HideFriendSubmitIcon()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// Hides icon1 through icon3. PLAYER_NUM minus one slots exist because the local user
			// never gets a slot.
			for (int i = 1; i < PLAYER_NUM; ++i)
			{
				PartsRootDictionary[attachedPrefab].SetActiveSpecifiedObject("icon" + (i), false);
			}
		}
	}

	/// <summary>
	/// 一緒に遊んだ人情報をセットする.
	/// </summary>
	public void SetNetworkMultiPlayedUserInfo()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// Scans all four party entries. The shown players fill slots consecutively, since each
			// slot number is playerIdList.Count + 1 at the moment the player is added.
			for (int player = 0; player < PLAYER_NUM; ++player)
			{
				// プレイヤー
				var charaData = Mirabex.Data.NetworkMultiPlay.PlayerCharacters[player];
				// A missing party entry abandons the whole screen. The prefabs are torn down and
				// the user is sent home, with no slot filled.
				if (charaData == null)
				{
					DestroyUIPrefabInstance();

					// フェードアウト
					UI.FadeOut(0.2f, Color.black, "FadeGUI", () =>
					{
						Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);

						Toolbox.NetworkManager.SetParam_ToHome();

						Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
						{
							// 画面を破棄してホーム画面へ遷移する
							Toolbox.SceneManager.ChangeScene("Main");
						}));
					});
					return;
				}

				// Skips a user ID that already has a slot, so a player appearing twice in the
				// party gets one button.
				if (playerIdList.IndexOf(charaData.UserId) >= 0)
				{
					continue;
				}

				// 「一緒にあそんだ人」が自身の場合は表示しない
				if (charaData.UserId.Equals(Mirabex.Data.UserStatus.UserId))
				{
					continue;
				}

				// 「一緒にあそんだ人」がフレンドの場合は表示しない
				if (CheckThePlayerIsFriend(charaData.UserId))
				{
					// Example: a party of [self, A (friend), B, C] puts B in slot 1 and C in slot
					// 2, and icon3 is hidden below.
					continue;
				}

				// The slot number is computed from playerIdList.Count before the Add at the end of
				// this iteration, so every name, luck, button, label and icon call here targets
				// the same slot.
				GarbezaUIParts iconParts = PartsRootDictionary[attachedPrefab].GetUIParts("icon" + (playerIdList.Count + 1));
				PartsRootDictionary[attachedPrefab].SetChildText("playerName" + (playerIdList.Count + 1), charaData.UserName);
				PartsRootDictionary[attachedPrefab].SetChildText("playerLuck" + (playerIdList.Count + 1), Toolbox.SystemText.Get("screen_home_03") + (charaData.Character1.LuckPoint + charaData.Character1.LuckBonusPoint));
				GarbezaUICommonButton btn = PartsRootDictionary[attachedPrefab].GetButtonComponent("UIButton" + (playerIdList.Count + 1));
				if (btn != null)
				{
					btn.OnTapDelegate = TappedFriendRequireButton;
				}

				PartsRootDictionary[attachedPrefab].SetChildTextId("UILabel" + (playerIdList.Count + 1), "screen_multiresultfriend02");
				if (iconParts != null)
				{
					var pos = iconParts.transform.localPosition;
					pos = new Vector3(pos.x, pos.y, -30f);
					this.SetCardIcon(charaData.Character1, "iconSlot" + (playerIdList.Count + 1), pos, iconParts.transform.localScale);
				}

				// This append is what ties slot n to playerIdList[n - 1], which
				// TappedFriendRequireButton relies on to find the user ID.
				playerIdList.Add(charaData.UserId);
			}

			// 足りない分プレイヤーアイコンを消す
			if (playerIdList.Count < PLAYER_NUM - 1)
			{
				// Hides the unused slots, counting from the first empty one up to icon3. For
				// example, one shown player hides icon2 and icon3.
				for (int i = playerIdList.Count + 1; i <= PLAYER_NUM - 1; ++i)
				{
					PartsRootDictionary[attachedPrefab].SetActiveSpecifiedObject("icon" + (i), false);
				}
			}

			// 協力フレンド一覧が0だったら
			if (playerIdList.Count <= 0)
			{
				// With nobody to offer a request to, the screen leaves at once through WaitProc.
				// DestroyUIPrefabInstance also clears playerIdList.
				DestroyUIPrefabInstance();

				// フェードアウト
				StartCoroutine(this.WaitProc());
			}
		}
	}

	/// <summary>
	/// 一緒に遊んだ人情報をセットする.
	/// </summary>
	public void SetMultiPlayedUserInfo()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			for (int player = 0; player < PLAYER_NUM; ++player)
			{
				// プレイヤー
				var charaData = Mirabex.Data.Multiplay.MultiPlayers[player];
				// As in the network path, a null party entry ends the screen and returns home.
				if (charaData == null)
				{
					DestroyUIPrefabInstance();

					// フェードアウト
					UI.FadeOut(0.2f, Color.black, "FadeGUI", () =>
					{
						Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);

						Toolbox.NetworkManager.SetParam_ToHome();

						Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
						{
							Toolbox.SceneManager.ChangeScene("Main");
						}));
					});
					return;
				}

				// Duplicate, self and friend entries are skipped, so the slots stay numbered
				// consecutively.
				if (playerIdList.IndexOf(charaData.UserId) >= 0)
				{
					continue;
				}

				// 「一緒にあそんだ人」が自身の場合は表示しない
				if (charaData.UserId.Equals(Mirabex.Data.UserStatus.UserId))
				{
					continue;
				}

				// 一緒にあそんだ人がフレンドの場合は表示しない
				if (CheckThePlayerIsFriend(charaData.UserId))
				{
					continue;
				}

				GarbezaUIParts iconParts = PartsRootDictionary[attachedPrefab].GetUIParts("icon" + (playerIdList.Count + 1));
				PartsRootDictionary[attachedPrefab].SetChildText("playerName" + (playerIdList.Count + 1), charaData.UserName);
				PartsRootDictionary[attachedPrefab].SetChildText("playerLuck" + (playerIdList.Count + 1), Toolbox.SystemText.Get("screen_home_03") + (charaData.Character1.LuckPoint + charaData.Character1.LuckBonusPoint));
				GarbezaUICommonButton btn = PartsRootDictionary[attachedPrefab].GetButtonComponent("UIButton" + (playerIdList.Count + 1));
				if (btn != null)
				{
					btn.OnTapDelegate = TappedFriendRequireButton;
				}

				PartsRootDictionary[attachedPrefab].SetChildTextId("UILabel" + (playerIdList.Count + 1), "screen_multiresultfriend02");
				if (iconParts != null)
				{
					var pos = iconParts.transform.localPosition;
					pos = new Vector3(pos.x, pos.y, -30f);
					this.SetCardIcon(charaData.Character1, "iconSlot" + (playerIdList.Count + 1), pos, iconParts.transform.localScale);
				}

				playerIdList.Add(charaData.UserId);
			}

			// 足りない分プレイヤーアイコンを消す
			if (playerIdList.Count < PLAYER_NUM - 1)
			{
				// Unfilled slots up to icon3 are hidden.
				for (int i = playerIdList.Count + 1; i <= PLAYER_NUM - 1; ++i)
				{
					PartsRootDictionary[attachedPrefab].SetActiveSpecifiedObject("icon" + (i), false);
				}
			}

			// 協力フレンド一覧が0だったら
			if (playerIdList.Count <= 0)
			{
				// No eligible players means the screen goes straight home.
				DestroyUIPrefabInstance();

				// フェードアウト
				StartCoroutine(this.WaitProc());
			}
		}
	}

	/// <summary>
	/// 待機時間の処理.
	/// </summary>
	/// <returns>実行完了の判定.</returns>.
	private IEnumerator WaitProc()
	{
		// Waits 0.2 seconds without a fade, then runs the same ToHome request and Main scene
		// change as the fade-out exits.
		yield return new WaitForSeconds(0.2f);

		Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);

		Toolbox.NetworkManager.SetParam_ToHome();

		Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
		{
			// 画面を破棄してホーム画面へ遷移する
			Toolbox.SceneManager.ChangeScene("Main");
		}));
	}

	/// <summary>
	/// フレンド申請ボタン押下時にフレンド申請を行う.
	/// </summary>
	/// <param name="obj">タップされたゲームオブジェクト.</param>
	private void TappedFriendRequireButton(GameObject obj)
	{
		// The number taken from the tapped object's name is used as a 1-based slot number. A value
		// of 2 reads playerIdList[1] and marks slot 2 as applied.
		var btNum = MirabexUIUtility.ExtractObjectNameToInt(obj);
		// Configures the network manager for a friend request before its parameter is set and the
		// connection starts.
		Toolbox.NetworkManager.Setup(NetworkManager.Type.RequestFriend, true);

		var playerId = string.Empty;

		// 通信プレイ、ローカル通信プレイ、通信プレイ(マルチクエスト)以外は専用処理
		if (!((Toolbox.PhotonConnector.IsMultiplay || Toolbox.BlueToothConnector.IsMultiplay) && Mirabex.Data.UserStatus.IsSelectQuestMulti))
		{
			// Unless a network or local link is active with a multi quest, the single slot belongs
			// to the selected helper, whatever the button number.
			playerId = Mirabex.Data.UserStatus.SelectHelper.UserId;
		}
		else
		{
			// Multi-quest taps resolve the user through the slot mapping built when the slots were
			// filled.
			playerId = playerIdList[btNum - 1];
		}

		// A repeated tap on the same slot is not recorded twice, but a new request is still sent.
		if (!applyedList.Contains(btNum))
		{
			// The slot is recorded before the request finishes, so the refresh afterwards marks it
			// whatever the outcome.
			applyedList.Add(btNum);
		}

		Toolbox.NetworkManager.SetParam_RequestFriend(playerId);

		// The coroutine runs on this screen, and FinishFriendRequire is called when the connection
		// completes.
		StartCoroutine(Toolbox.NetworkManager.Connect(this.FinishFriendRequire));
	}

	/// <summary>
	/// フレンド申請完了時の処理.
	/// </summary>
	/// <param name="code">通信結果.</param>
	private void FinishFriendRequire(NetworkTaskBase.EndCode code)
	{
		// The result code is not inspected. Every recorded slot is refreshed.
		RefreshRequireButton();
	}

	/// <summary>
	/// ボタン状態をリフレッシュする.
	/// </summary>
	private void RefreshRequireButton()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();

		/*
		 * 「フレンド申請済み」の表記にあったテクスチャに差し替える
		 * ボタンを押せなくする
		 */
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// Re-applies the requested state to every slot applied so far, not just the latest
			// one, which is harmless because the changes are idempotent.
			foreach (var num in applyedList)
			{
				// Replaces the slot's label with the requested-state text ID.
				PartsRootDictionary[attachedPrefab].SetChildTextId("UILabel" + num, "screen_multiresultfriend01");
				GarbezaUIParts parts = PartsRootDictionary[attachedPrefab].GetUIParts("UIButton" + num);
				if (parts != null)
				{
					parts.Sprite.spriteName = "button_01";
					GarbezaUICommonButton btn = parts.GetComponent<GarbezaUICommonButton>();
					if (btn != null)
					{
						// Disabling the button stops further requests from this slot.
						btn.Disable = true;
					}
				}
			}
		}
	}

	/// <summary>
	///  スロットにキャラカードのアイコンをセットする.
	/// </summary>
	/// <param name="chara">キャラデータ.</param>
	/// <param name="name">アイコンの名前となる文字列.</param>
	/// <param name="pos">座標.</param>
	/// <param name="scale">スケール.</param>
	private void SetCardIcon(Character chara, string name, Vector3 pos, Vector3 scale)
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// Adds a new child named after the slot (for example "iconSlot2") under the prefab's
			// root object, so repeated calls add further children instead of replacing one.
			GameObject icon = GarbezaUIUtility.AddChild(PartsRootDictionary[attachedPrefab].gameObject, null);
			icon.name = name;

			// カードのアイコンの生成
			MirabexBundleIconSprite charaIconSprite = MirabexBundleIconSprite.CreateBundleIconParts("icon", pos, scale, icon);
			// Renders the character card with a level label.
			charaIconSprite.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 0, false);
		}
	}

	/// <summary>
	/// 指定されたCharIDがフレンド登録されているか
	/// </summary>
	/// <returns><c>true</c>, フレンド登録済み<c>false</c>, 未登録.</returns>
	/// <param name="userId">User identifier.</param>
	private bool CheckThePlayerIsFriend(string userId)
	{
		// A null friend data object or list counts as not a friend, so that player keeps a slot.
		if (Mirabex.Data.UserFriendList != null)
		{
			Friend[] friendList = Mirabex.Data.UserFriendList.FriendList;
			if (friendList != null)
			{
				foreach (Friend friend in friendList)
				{
					// Compares user IDs by string equality and stops at the first match.
					if (friend.FriendPlayerStatus.UserID.Equals(userId))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 画面終了ボタン用処理.
	/// </summary>
	private void SetScreenFinishButton()
	{
		var attachedPrefab = AttachedPrefabName.ResultFriendSubmit.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// ボタン押下時
			GarbezaUICommonButton btn = PartsRootDictionary[attachedPrefab].GetButtonComponent("cancelButton");
			if (btn != null)
			{
				// The cancel button's handler is always wired, even on the tutorial path where the
				// button is then hidden.
				btn.OnTapDelegate = TappedScreenFinishButton;
			}

			// チュートリアルバトル終了時
			if (Mirabex.Data.UserStatus.IsTutorialBattle)
			{
				// ×ボタンを非表示設定
				if (btn != null)
				{
					// During the tutorial battle the only way out is the OK button on the tutorial
					// window.
					btn.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// フレンド登録画面終了ボタン用処理.
	/// </summary>
	/// <param name="obj">押されたゲームオブジェクト.</param>
	private void TappedScreenFinishButton(GameObject obj)
	{
		// In the tutorial battle the tap shows the tutorial window again instead of leaving the
		// screen.
		if (Mirabex.Data.UserStatus.IsTutorialBattle)
		{
			// 「多人数デモ」ウインドウ表示設定
			this.SetTutorialWindowLast();
		}
		else
		{
			// Outside the tutorial the prefabs are destroyed before the fade. The callback then
			// requests ToHome and switches to Main once that connection completes.
			DestroyUIPrefabInstance();

			// フェードアウト
			UI.FadeOut(0.2f, Color.black, "FadeGUI", () =>
			{
				Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);

				Toolbox.NetworkManager.SetParam_ToHome();

				Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
				{
					Toolbox.SceneManager.ChangeScene("Main");
				}));
			});
		}
	}

	/// <summary>
	/// 多人数デモ終了ウインドウ表示設定
	/// </summary>
	private void SetTutorialWindowLast()
	{
		// Uses the utility-built tutorial prefab's key, not the attached friend-submit prefab's
		// key.
		var attachedPrefab = PrefabName.tutorialWindowLast.ToString();
		// スクリーン上のUIにアクセス
		if (PartsRootDictionary.ContainsKey(attachedPrefab))
		{
			// タイトルテキスト設定用
			PartsRootDictionary[attachedPrefab].SetChildTextId("titleText", "tutorial_text_title_009");

			// チュートリアルテキスト設定用
			PartsRootDictionary[attachedPrefab].SetChildTextId("tutorialText", "tutorial_text_009");

			// 表示する
			PartsRootDictionary[attachedPrefab].SetActive(true);

			// コライダー
			BoxCollider collider = PartsRootDictionary[attachedPrefab].gameObject.AddComponent<BoxCollider>();
			// Adds a collider spanning 2000 by 2000 units to the window's root. A new collider is
			// added on each call.
			collider.size = new Vector3(2000, 2000, 1);

			GarbezaUICommonButton btn = PartsRootDictionary[attachedPrefab].GetButtonComponent("ButtonOk");
			if (btn != null)
			{
				btn.OnTapDelegate = this.PressLastButton;
				// Moves the OK button one unit further along negative z, ahead of the collider on
				// the window root.
				btn.gameObject.transform.localPosition += new Vector3(0, 0, -1);
			}
		}
	}

	/// <summary>
	/// 決定ボタン押下時の処理.
	/// </summary>
	/// <param name="obj">ゲームオブジェクト.</param>
	private void PressLastButton(GameObject obj)
	{
		// Tears down the prefabs before fading out. The Main scene loads only after the ToHome
		// connection calls back.
		DestroyUIPrefabInstance();

		// フェードアウト
		UI.FadeOut(0.2f, Color.black, "FadeGUI", () =>
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);

			Toolbox.NetworkManager.SetParam_ToHome();

			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) =>
			{
				Toolbox.SceneManager.ChangeScene("Main");
			}));
		});

		// Runs right after the fade starts, without waiting for the fade callback or the scene
		// change.
		this.ExecArtLtv();
	}

	/// <summary>
	/// 初対面でない場合、新規プレイヤーボーナス表示を非表示にする.
	/// </summary>
	private void SwitchFirstMeetingBonus()
	{
		// The new-player bonus marker stays visible only when the quest result reports a first
		// meeting.
		if (!Mirabex.Data.QuestResult.IsMeeting)
		{
			var attachedPrefab = ScreenMultiResultFriend.AttachedPrefabName.ResultFriendSubmit.ToString();
			if (this.PartsRootDictionary.ContainsKey(attachedPrefab))
			{
				this.PartsRootDictionary[attachedPrefab].SetActiveSpecifiedObject("newPlayerBonus", false);
			}
		}
	}

	/// <summary>
	/// チュートリアル完了イベントを実行する.
	/// </summary>
	private void ExecArtLtv()
	{
	}

	#endregion 内部メソッド
}
