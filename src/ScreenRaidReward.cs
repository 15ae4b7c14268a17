/*
 * Builds the raid reward screen: a vertically scrolled list with a title block, then a rank header
 * for each reward category followed by one row per reward, and a closing text. SetPrefabInitParams
 * counts categories and rewards from DataRaidRewardManager so that CreateUIPrefabInstance can
 * build that many numbered parts. ShowRewardList then walks the same data in the same order,
 * placing each part from running counters and registering it with the slide manager. The title
 * bar's back button and the global menu both tear the parts down, and the back button then moves
 * to ScreenRaidTop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using static Mirabex.Data;

/// <summary>
/// スクリーン名：ScreenRaidReward
/// 説明：レイド報酬確認画面
/// </summary>
public class ScreenRaidReward : ScreenControllerBase {

	private const string SCREEN_NAME = "ScreenRaidReward";

	/// <summary>
	/// Layout units: rank headers take 50, reward rows 140 and rows start 110 above each part's own
	/// local y; the list end and device offset feed the slide limits and the top shift.
	/// </summary>
	private const float SLIDE_START_POSITION = 0f;
	private const float LIST_START_POSITION = 110f;
	private const float LIST_END_POSITION = -250f;
	private const float LIST_OFFSET = 140f;
	private const float RANK_TEXT_HEIGHT = 50f;
	private const float IPAD_OFFSET = 80f;

	// 各種プレハブ名
	public enum PrefabName {
		RaidRewardTop,
		RaidRewardRankText,
		RaidRewardList,
		RaidRewardText,
		RaidRewardSpacer,
	}

	// スクリーンに配置されているプレハブ名
	public enum AttachedPrefabName {
		HomeTitle,
		RaidBg,
	}

	// スライド用コンポーネント
	public MirabexUISlideManager SlideManager;

	// 配置するユーザーUIパーツ
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	// レイド報酬パラメータ
	private int rewardRankNum; // ランキング報酬ランク数
	private int rewardTotalNum; // ランキング報酬数

	// 各種プレハブ初期化設定
	public void SetPrefabInitParams() {

		// リワードデータを取得
		var userReward = Mirabex.Data.DataRaidRewardManager.DataRaidRewardList;
		rewardRankNum = 0;
		if (userReward != null) {
			rewardRankNum = userReward.Count();
		}
		// A null reward list adds nothing to the total, as with the count above.
		if (userReward != null) foreach (var ins in userReward) {
			if (ins.DataRaidRewardList != null) {
				rewardTotalNum += ins.DataRaidRewardList.Count();
			}
		}
			
		if (IsIPadOrIPhone4()) {
			PartsRootInitInfo.Add(PrefabName.RaidRewardSpacer, new Dictionary<string, float>() {
			});
		}

		PartsRootInitInfo.Add(PrefabName.RaidRewardTop, new Dictionary<string, float>() {
		});
		// The num values are the counts of headers and rows to create; ShowRewardList looks them
		// up as RaidRewardRankText_1 onward and RaidRewardList_1 onward.
		PartsRootInitInfo.Add(PrefabName.RaidRewardRankText, new Dictionary<string, float>() {
			{ "num", rewardRankNum },
		});
		PartsRootInitInfo.Add(PrefabName.RaidRewardList, new Dictionary<string, float>() {
			{ "num", rewardTotalNum },
		});
		PartsRootInitInfo.Add(PrefabName.RaidRewardText, new Dictionary<string, float>() {
		});
	}

	public override bool FuncInitialize() {
		// CreateUIPrefabInstance must run first, since the title setup and ShowRewardList all look
		// parts up in PartsRootDictionary.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetTopMenuButtonText();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();
		ShowRewardList();
		return true;
	}

	// 各種プレハブの生成
	public void CreateUIPrefabInstance() {

		SetPrefabInitParams();
		var list = PartsRootInitInfo.Keys.ToArray();
		foreach (var ins in list) {
			var key = ins.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(key, PartsRootInitInfo[ins], PartsRootDictionary, false);
		}
	}

	public void DestroyUIPrefabInstance() {

		// Stops sliding before destroying the parts it moves; SlideManager is set in
		// ShowRewardList, so FuncInitialize must have run.
		SlideManager.canSlide = false;
		foreach (var ins in PartsRootDictionary) {
			ins.Value.DestroyUIObject();
		}
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	}

	// スクリーンのアタッチされているパーツルート
	public void SetScreenAttachedPrefabsPartsRoot() {

		// Scene parts hang under an object named with the _screen suffix; entries with a PartsRoot
		// manager are initialised and registered under their own key, and Dictionary.Add throws if
		// that key was already generated.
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
							PartsRootDictionary.Add(ins.Key, partsMgr);
						}
					}
				}
			}
		}
	}

	// グローバルメニューのデリゲート登録
	public void SetGlobalMenuDelegate() {
		var gmf = GlobalMenuFactory.instance;
		if (gmf != null) {
			// Any global menu tap destroys this screen's parts before the menu moves on.
			gmf.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetTopMenuSwitchButtonVisible() {
		var homeTitle = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(homeTitle)) {
			PartsRootDictionary[homeTitle].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[homeTitle].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	// タイトル名のセット
	public void SetTopMenuButtonText() {
		var homeTitle = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(homeTitle)) {
			PartsRootDictionary[homeTitle].SetChildTextId("TitleText", "screen_raidreward_title01");
		}
	}

	public void SetTopMenuBackButton() {
		var homeTitle = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(homeTitle)) {
			// The null check leaves the tap unwired when the title has no BackButton.
			var backButton = PartsRootDictionary[homeTitle].GetButtonComponent("BackButton");
			if (backButton != null) {
				backButton.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	public void TappedTopMenuBackButton(GameObject gameObject) {
		DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen("ScreenRaidTop",null,null,true);
	}

	public void ShowRewardList() {

		// インタフェースの設定
		SlideManager = gameObject.AddComponent<MirabexUISlideManager>();

		// topOffsetY shifts every row; rankTextCount and rewardTextCount are 1-based running
		// indices after their increments, with rewardTextCount counted across all categories.
		var topOffsetY = 0f;
		int rankTextCount = 0;
		int rewardTextCount = 0;
		string key;

		if (IsIPadOrIPhone4()) {

			// スライド用領域
			key = PrefabName.RaidRewardSpacer.ToString();
			if (PartsRootDictionary.ContainsKey(key)) {
				PartsRootDictionary[key].SetActive(true);
				SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);
			}
		}

		key = PrefabName.RaidRewardTop.ToString();
		if (PartsRootDictionary.ContainsKey(key)) {

			// タイトル文字の設定
			PartsRootDictionary[key].SetChildTextId("rankingTitleText", "screen_raidreward01");

			if (IsIPadOrIPhone4()) {
				// Moves the top block down 80 and sets topOffsetY to the same 80 so every later
				// row follows it.
				Vector3 pos = PartsRootDictionary[key].transform.localPosition;
				pos += new Vector3(0, -80, 0);
				PartsRootDictionary[key].transform.localPosition = pos;
				topOffsetY = IPAD_OFFSET;
			}

			PartsRootDictionary[key].SetActive(true);
			SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);

			var userReward = Mirabex.Data.DataRaidRewardManager.DataRaidRewardList;
			if (userReward != null) foreach (var ins in userReward) {

				// ランキング文字の設定
				rankTextCount++;
				// If a header part is missing, its rewards are skipped too and rewardTextCount
				// does not advance.
				key = PrefabName.RaidRewardRankText + "_" + rankTextCount.ToString();
				if (PartsRootDictionary.ContainsKey(key)) {
					PartsRootDictionary[key].SetChildText("rankingText", ins.CategoryName);

					// Header y = 110 - topOffsetY + own y - ((rank - 1) * 50 + rows so far * 140);
					// e.g. the second header after two rows lands at own y + 110 - 330 = own y -
					// 220 when topOffsetY is 0.
					PartsRootDictionary[key].transform.localPosition = new Vector3(
						PartsRootDictionary[key].transform.localPosition.x,
						LIST_START_POSITION - topOffsetY + PartsRootDictionary[key].transform.localPosition.y 
						- (((rankTextCount - 1) * RANK_TEXT_HEIGHT) +(rewardTextCount * LIST_OFFSET)),
						PartsRootDictionary[key].transform.localPosition.z
					);
					PartsRootDictionary[key].SetActive(true);
					SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);

					// 報酬文字、アイコンの設定
					if (ins.DataRaidRewardList != null) foreach (var reward in ins.DataRaidRewardList) {
						rewardTextCount++;
						key = PrefabName.RaidRewardList + "_" + rewardTextCount.ToString();
						if (PartsRootDictionary.ContainsKey(key)) {
							// Row y = 110 - topOffsetY + own y - ((rank + 1) * 50 + (index - 1) *
							// 140); e.g. the first header's two rows sit at own y + 10 and own y -
							// 130, and the third row, under the second header, at own y - 320.
							PartsRootDictionary[key].transform.localPosition = new Vector3(
								PartsRootDictionary[key].transform.localPosition.x,
								LIST_START_POSITION - topOffsetY + PartsRootDictionary[key].transform.localPosition.y 
								- (((rankTextCount + 1) * RANK_TEXT_HEIGHT) +((rewardTextCount - 1) * LIST_OFFSET)),
								PartsRootDictionary[key].transform.localPosition.z
							);
							PartsRootDictionary[key].SetChildText ("rewardText", reward.GetRewardName());

							// アイコンスプライトの設定
							var spriteName = GetRewardImageName(reward);
							// clear_image marks a reward with no sprite; its icon is hidden, and a
							// character reward gets a separate bundle icon below.
							if (spriteName != "clear_image") {
								PartsRootDictionary[key].GetUIParts("rewardIcon").Sprite.spriteName = spriteName;
								Toolbox.ScreenSlideManager.AddSlideObject(PartsRootDictionary[key].GetUIParts("rewardIcon").gameObject);
							} else {
								PartsRootDictionary[key].SetActiveSpecifiedObject("rewardIcon", false);
							}
							PartsRootDictionary[key].SetActive(true);

							// The bundle icon is a new child at the rewardIcon's local position
							// and scale, using the character's resource, rarity frame and
							// attribute from the static character table.
							if (reward.RewardType == DropItemType.character) {
								var prefabUIParts = PartsRootDictionary[key].GetUIParts("rewardIcon");
								var transform = prefabUIParts.transform;
								var child = GarbezaUIUtility.AddChild(PartsRootDictionary[key].gameObject);
								var bundleIconSprite = MirabexBundleIconSprite.CreateBundleIconParts("icon", transform.localPosition, transform.localScale, child);
								var resId = Mirabex.Data.Static.CharacterParamList.List[(CharaId)reward.RewardId].ResourceIdInt();
								bundleIconSprite.SetIcon(resId, null);
								bundleIconSprite.SetFrame((int)Mirabex.Data.Static.CharacterParamList.List[(CharaId)reward.RewardId].RarityId);
								bundleIconSprite.SetAttr((int)Mirabex.Data.Static.CharacterParamList.List[(CharaId)reward.RewardId].AttributeId);

								var maxLevel = Mirabex.Data.Static.GetMaxLevel(Mirabex.Data.Static.CharacterParamList.List[(CharaId)reward.RewardId].RarityId);
								// At or above the rarity's max level the caption reads LvMAX in an
								// orange tint; otherwise Lv plus the level in white.
								if (reward.Level >= maxLevel) {
									bundleIconSprite.SetIconString("LvMAX");
									bundleIconSprite.SetIconStringColor(new Color(1.0f, 0.75f, 0.5f));
								} else {
									bundleIconSprite.SetIconString("Lv" + reward.Level);
									bundleIconSprite.SetIconStringColor(Color.white);
								}

								Toolbox.ScreenSlideManager.AddSlideObject(child);
							}
							SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);
						}
					}
				}
			}

			// 最後の文字列設定
			key = PrefabName.RaidRewardText.ToString();
			if (PartsRootDictionary.ContainsKey(key)) {
				PartsRootDictionary[key].SetActive(true);
				string msg = "lbl_eventText_01";
				PartsRootDictionary[key].SetChildTextId("text", msg);

				var text = PartsRootDictionary[key].GetComponentInChildren <UILabel>();
				// The closing text goes below everything: y = 110 - topOffsetY - (headers * 50 +
				// rows * 140) - label height, with x and z at 0; e.g. 2 headers and 3 rows give
				// -410 minus the height.
				PartsRootDictionary[key].transform.localPosition = new Vector3(
					0.0f,
					(LIST_START_POSITION - topOffsetY) - (((rankTextCount *RANK_TEXT_HEIGHT) + (rewardTextCount * LIST_OFFSET))) - text.height,
					0.0f
				);

				SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);
			}

			// スライドの起点設定
			SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
			// The list starts at 0, scrolling is enabled from minus half the base screen height
			// plus 200, and the end is -250 lowered by the extra screen height.
			SlideManager.ListStartPosition = SLIDE_START_POSITION;
			SlideManager.ListEnableStartPosition = -(GarbezaUIResolution.baseSize.y/2) + 200;
			SlideManager.ListEndPosition = LIST_END_POSITION - GarbezaUIResolution.differenceScreenHeight;
		}
	}

	// マスターから読んだ報酬データからアイコン名を作成
	private string GetRewardImageName(DataRaidReward data) {

		// Money uses a fixed sprite and parts build the name from the part's picture id;
		// characters and any other type return clear_image.
		switch (data.RewardType) {
		case DropItemType.money: // ルピー
			return "raid_rank_icon_16";
		case DropItemType.parts: // そうび
			var str = "raid_rank_icon_";
			str += Mirabex.Data.Static.PartsParam.DataList[(PartsId)data.RewardId].GetPicId();
			return str;
		case DropItemType.character: // キャラクター
			// キャラアイコンのスプライトは更新が必要なため、
			// 今回ReAssetの物はつかわない
			// MasterResourceListから探す必要がある。
			return "clear_image";
		}

		return "clear_image";
	}

	// 保留：端末判定
	private bool IsIPadOrIPhone4() {
		return false;
	}
}
