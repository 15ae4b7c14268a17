/*
 * Runs the gacha screen: on initialization it creates the gacha list and tap blocker prefabs,
 * registers the parts already attached under the screen object, wires the global menu and title
 * bar, starts loading a rotating banner, and binds the gacha buttons. Every part is reached by
 * name through PartsRootDictionary, which DestroyUIPrefabInstance empties when the screen is left.
 * A gacha button records the request type in networkType and opens a one-button popup whose button
 * sends the request, leaves for a shop screen, or just closes the popup. A successful request sets
 * funcState, and FuncExec runs it on its next call to tear the screen down and move on to the
 * effect screen.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScreenGacha : ScreenControllerBase
{
	/// <summary>
	/// Cap on the number shown in the normal gacha badge; a count of 150 is displayed as "99".
	/// </summary>
	private const int MAX_BADGE_NUM = 99;

	public enum PrefabName
	{
		GachaList = 0,
		TapBlocker,
	}

	public enum AttachedPrefabName
	{
		HomeBg = 0,
		HomeTitle,
	}

	/// <summary>
	/// Keys are enum names for created prefabs and scene config keys for attached ones; Add throws
	/// if both sources use the same key.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Per-prefab creation parameters, filled by SetPrefabInitParams and replaced with an empty map
	/// by DestroyUIPrefabInstance.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	/// <summary>
	/// The popup currently held: first the one from ShowPopupWindow, then whichever
	/// CreateGachaPopup built last.
	/// </summary>
	private MirabexCommonMessageBox gachaMessageBox;
	/// <summary>
	/// Set by the last tapped gacha button and read later by TappedButtonNormalGacha to choose the
	/// request parameters.
	/// </summary>
	private NetworkManager.Type networkType;
	private GameObject atlasObj;
	/// <summary>
	/// Work that FuncExec runs on each call; null means there is nothing to do.
	/// </summary>
	private Action funcState;
	private readonly string SCREEN_NAME = "ScreenGacha_screen";

	public void SetPrefabInitParams()
	{
		// Needs an empty PartsRootInitInfo, because Add throws on a key already present;
		// DestroyUIPrefabInstance replaces the map for that reason.
		PartsRootInitInfo.Add(PrefabName.GachaList, new Dictionary<string, float>());
		PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>() { { "depth", 1f } });
	}

	public override bool FuncInitialize()
	{
		// Parts must be registered before the text, back button and gacha button setup below,
		// because those steps look them up by name.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();

		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();

		StartCoroutine(SetBannerData());

		SetTopMenuButtonText();
		SetTopMenuBackButton();

		SetButtonFunction();

		// The blocker starts hidden so the gacha list can be tapped; CreateGachaPopup shows it
		// again.
		EnableScreenBlocker(false);

		// Popup で使われるレイヤーが一時的に必要.
		ShowPopupWindow();

		return true;
	}

	public override bool FuncExec()
	{
		if (funcState != null)
		{
			funcState();
		}

		return true;
	}

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();

		// One prefab is created per init entry, and each new manager is added to
		// PartsRootDictionary under its enum name.
		var enableList = PartsRootInitInfo.Keys.ToArray();
		foreach (var keyPrefabName in enableList)
		{
			string prefabName = keyPrefabName.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[keyPrefabName], PartsRootDictionary, true);
		}
	}

	public void DestroyUIPrefabInstance()
	{
		// Attached parts registered from the scene are destroyed here as well as created ones.
		foreach (var keyPrefab in PartsRootDictionary)
		{
			keyPrefab.Value.DestroyUIObject();
		}

		// With both maps replaced, a banner load that finishes later finds no GachaList key and
		// applies nothing.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

		if (atlasObj != null)
		{
			GameObject.DestroyObject(atlasObj);
		}

		if (gachaMessageBox != null)
		{
			// Undoes the AddFadeParts call made in CreateGachaPopup before the object is
			// destroyed.
			Toolbox.ScreenSlideManager.RemoveFadeParts(gachaMessageBox.gameObject);
			GameObject.DestroyObject(gachaMessageBox.gameObject);
		}
	}

	public void ShowPopupWindow()
	{
		// The box stays in gachaMessageBox until a gacha popup replaces it;
		// DestroyUIPrefabInstance destroys whichever box is held at that point.
		gachaMessageBox = MirabexUIUtility.CreateErrorMessage(MirabexSystem.SoftwareReset);
	}

	// Screen の下に Attached されている PartsRootを登録する.
	// 親子関係はいっさい無視.
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// If the screen object or its config is missing, nothing is registered, and the HomeTitle
		// steps later skip through their ContainsKey checks.
		GameObject screen = GameObject.Find(SCREEN_NAME);
		if (screen != null)
		{
			GarbezaSceneConfig sceneConfig = screen.GetComponent<GarbezaSceneConfig>();
			if (sceneConfig != null)
			{
				foreach (var keyPrefab in sceneConfig.objLists)
				{
					// The child named PartsRoot is searched at any depth; entries that lack it or
					// lack a manager are skipped.
					Transform partsRootTrans = GarbezaUIUtility.FindChildRecursively(keyPrefab.Value.transform, "PartsRoot");
					if (partsRootTrans != null)
					{
						MirabexUIPartsRootManager partsRootManager = partsRootTrans.GetComponent<MirabexUIPartsRootManager>();
						if (partsRootManager != null)
						{
							partsRootManager.StartUpInit(true);
							PartsRootDictionary.Add(keyPrefab.Key, partsRootManager);
						}
					}
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory menu = GlobalMenuFactory.instance;
		if (menu != null)
		{
			// Any global menu button tap tears down this screen's parts.
			menu.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory menu = GlobalMenuFactory.instance;
		if (menu != null)
		{
			menu.SetSlideMenuTextId("gacha_scroll_01");
		}
	}

	public void SetTopMenuButtonText()
	{
		// The HomeTitle attached prefab gets the gacha title, and its system buttons are hidden.
		string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			PartsRootDictionary[attachedPrefabName].SetChildTextId("TitleText", "lbl_gacha_0009");
			PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	public void SetTopMenuBackButton()
	{
		string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			GarbezaUICommonButton menuBackButton = PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");
			if (menuBackButton != null)
			{
				// Sends the player home; SetTopCancelButton rebinds this same button while a popup
				// is open, and TappedButtonCancel restores this binding.
				menuBackButton.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	public void SetTopCancelButton()
	{
		string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			GarbezaUICommonButton menuBackButton = PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");
			if (menuBackButton != null)
			{
				menuBackButton.OnTapDelegate = TappedButtonCancel;
			}
		}
	}

	// Top メニューの Back ボタンがタップされた時.
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// DestroyUIPrefabInstance is handed to the screen change as its callback.
		Toolbox.UIManager.SetNextScreen("ScreenHome", DestroyUIPrefabInstance);
	}

	// ボタンの機能設定
	private void SetButtonFunction()
	{
		// ガチャ一覧
		string prefabName = PrefabName.GachaList.ToString();
		// Unlike the other lookups this indexer has no ContainsKey check, so GachaList must
		// already be registered or a KeyNotFoundException is thrown.
		GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("gachaNormal");
		if (button != null)
		{
			button.OnTapDelegate = SetNormalGacha;

			// A count of zero or less hides the badge; otherwise the badge shows the count capped
			// at MAX_BADGE_NUM.
			if (Mirabex.Data.GachaInfo.GetNomalGachaCount() <= 0)
			{
				GarbezaUIParts uiParts = PartsRootDictionary[prefabName].GetUIParts("badge");
				if (uiParts != null)
				{
					uiParts.gameObject.SetActive(false); 
				}
			}
			else
			{
				int badgeNum = Mirabex.Data.GachaInfo.GetNomalGachaCount();

				if (MAX_BADGE_NUM < badgeNum)
				{
					badgeNum = MAX_BADGE_NUM;
				}
				PartsRootDictionary[prefabName].SetChildText("badgeText", badgeNum.ToString());
			}
		}

		button = PartsRootDictionary[prefabName].GetButtonComponent("gachaRare");
		if (button != null)
			button.OnTapDelegate = SetPremiumGacha;

		// The banner and the single rare button both open the premium popup.
		button = PartsRootDictionary[prefabName].GetButtonComponent("banner");
		if (button != null)
			button.OnTapDelegate = SetPremiumGacha;

		button = PartsRootDictionary[prefabName].GetButtonComponent("gachaRare10");
		if (button != null)
			button.OnTapDelegate = SetPremiumGacha10;
	}

	IEnumerator SetBannerData()
	{
		// A non-null countdown list starts a countdown campaign: the discharge count is fetched
		// from the server before the banner list is chosen.
		string[] countdownBanners = Mirabex.Data.GachaInfo.GetCountDownBannerNameList();
		string[] banners = null;
		GachaCountDownSchedule countDownSchedule = null;
		bool discharge_end_flag = false;

		if (countdownBanners != null)
		{
			countDownSchedule = Mirabex.Data.GachaInfo.GetCountDownSchedule();

			networkType = NetworkManager.Type.CountDownGachaDischarge;
			Toolbox.NetworkManager.Setup(networkType);
			Toolbox.NetworkManager.SetParam_CountDounDischarge();
			// Waiting for Connect here means CountDownGachaDischarge is current when it is
			// compared with the schedule total.
			yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());

			// Once the discharged count reaches the total, the regular banners are used and no
			// countdown text is written.
			if (Mirabex.Data.GachaInfo.CountDownGachaDischarge >= countDownSchedule.totalNumber)
			{
				discharge_end_flag = true;
				banners = Mirabex.Data.GachaInfo.GetBannerNameList();
			}
			else
			{
				banners = countdownBanners;
			}
		}
		else
		{
			banners = Mirabex.Data.GachaInfo.GetBannerNameList();
		}
		// Picks the banner in rotation: a counter of 5 with 3 banners gives index 2, and the
		// counter then becomes 6 % 3 = 0, so the next visit shows the first banner.
		int bannerNum = Mirabex.Data.GachaInfo.GachaBannerCounter % banners.Length;

		// The event id is the three characters from index 12 and the banner id the two from index
		// 15; a name shorter than 17 characters makes Substring throw.
		string eventId = banners[bannerNum].Substring(12, 3);
		string bannerId = banners[bannerNum].Substring(15, 2);
		if (countDownSchedule != null && !discharge_end_flag)
		{
			ChangeBanner(eventId, bannerId, null, countDownSchedule);
		}
		else
		{
			ChangeBanner(eventId, bannerId);
		}

		Mirabex.Data.GachaInfo.GachaBannerCounter++;

		Mirabex.Data.GachaInfo.GachaBannerCounter = Mirabex.Data.GachaInfo.GachaBannerCounter % banners.Length;
	}

	/// <summary>
	/// Loads the bundle "GachaBanner_" + eventId asynchronously and, once it arrives, puts the
	/// texture named after the bundle plus bannerId onto the banner sprite; without a loader it
	/// does nothing.
	/// </summary>
	void ChangeBanner(string eventId, string bannerId, Action callbackCreateEnd = null, GachaCountDownSchedule countDownSchedule = null)
	{
		GarbezaAssetBundleLoader loader = GarbezaAssetBundleLoader.GetBundleLoader();
		if (loader == null)
		{
			return;
		}
		Action<string, AssetBundleHandle> callback = (string str, AssetBundleHandle handle) =>
		{
			string prefabName = PrefabName.GachaList.ToString();
			Texture2D texture = null;

			if (handle == null)
			{
				return;
			}

			AssetBundle assetBundle = handle.AssetBundle;
			if (assetBundle == null)
			{
				return;
			}

			// The asset name is the bundle name with the banner id appended.
			texture = assetBundle.Load(str + bannerId) as Texture2D;
			if (texture == null)
			{
				return;
			}

			// The screen may have been left before the load finished; its parts are gone then and
			// nothing is applied.
			if (!PartsRootDictionary.ContainsKey(prefabName))
			{
				return;
			}

			GarbezaUIParts targetParts = PartsRootDictionary[prefabName].GetUIParts("banner");
			if (targetParts == null)
			{
				return;
			}

			GarbezaUIParts uiParts = PartsRootDictionary[prefabName].GetUIParts("CountdownText");
			if (uiParts != null && countDownSchedule != null)
			{
				UILabel label = uiParts.GetComponent<UILabel>();
				if (label == null)
					return;

				// With a total of 100 and 30 discharged, the label shows the message followed by
				// "70/100枚".
				int nowDischarge = countDownSchedule.totalNumber - Mirabex.Data.GachaInfo.CountDownGachaDischarge;
				label.text = countDownSchedule.textMessage + "\n" + nowDischarge + "/" + countDownSchedule.totalNumber + "枚";

			}


			UISprite mySprite = targetParts.GetComponent<UISprite>();
			if (mySprite == null)
			{
				return;
			}

			// A new atlas and material instance is made for each banner, so assigning the texture
			// changes only these copies and not the loaded resources.
			atlasObj = Instantiate(Resources.Load("UI/Atlas/MirabexGachaBannerAtlas")) as GameObject;
			if (atlasObj == null)
			{
				return;
			}

			Material mat = Instantiate(Resources.Load("UI/Atlas/MirabexGachaBannerAtlasMaterial")) as Material;
			if (mat == null)
			{
				return;
			}

			mySprite.atlas = atlasObj.GetComponent<UIAtlas>();
			mySprite.atlas.spriteMaterial = mat;
			mySprite.atlas.spriteMaterial.mainTexture = texture;

			// Called only after the texture has been applied; any earlier return skips it.
			if (callbackCreateEnd != null)
				callbackCreateEnd();
		};

		string strName = "GachaBanner_" + eventId;
		loader.LoadBundleObject(strName, (AssetBundleHandle handle) =>
		{
			// A failed load hides the banner object, if the screen's parts still exist.
			if (handle == null)
			{
				string prefabName = PrefabName.GachaList.ToString();
				if(this.PartsRootDictionary.ContainsKey(prefabName))
				{
					this.PartsRootDictionary[prefabName].SetActiveSpecifiedObject("banner", false);
				}

				return;
			}
			callback(strName, handle);
		},
		".bytes");

		return;
	}

	// ボタンタップ不可
	public void EnableScreenBlocker(bool enable)
	{
		// The blocker covers the gacha list while a popup is open; a missing blocker is skipped.
		string prefabName = PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(enable);
		}
	}

	// ノーマルガチャ
	public void SetNormalGacha(GameObject obj)
	{
		int badgeNum = Mirabex.Data.GachaInfo.GetNomalGachaCount();
		networkType = NetworkManager.Type.NormalGacha;

		String popupTitleText = Toolbox.SystemText.Get("lbl_gacha_0001");

		String messageText = Toolbox.SystemText.Get("lbl_gacha_0002");
		messageText = messageText.Replace("%friendPoint%", Mirabex.Data.GachaInfo.GetGachaPoint().ToString());

		// With at least one normal gacha left, the button sends the request; otherwise it reads
		// "OK" and only closes the popup.
		string buttonMes = badgeNum >= 1 ? Toolbox.SystemText.Get("lbl_btn_0012") : "OK" ;

		Action<GameObject, MirabexCommonMessageBox> action = null;
		if (badgeNum >= 1 )
		{
			action = TappedButtonNormalGacha;
		}
		else
		{
			 action = TappedButtonNormalGachaOK;
		}

		CreateGachaPopup(popupTitleText, messageText, buttonMes, action);
	}

	// プレミアムガチャ
	public void SetPremiumGacha(GameObject obj)
	{
		// With at least one premium gacha left, the button sends the request; otherwise it leads
		// to the shop.
		int badgeNum = Mirabex.Data.GachaInfo.GetPremiumGachaCount();
		networkType = NetworkManager.Type.PremiumGacha;

		String popupTitleText = Toolbox.SystemText.Get("lbl_gacha_0003");

		String messageText;
		if (badgeNum >= 1) {
			messageText = Toolbox.SystemText.Get("lbl_gacha_0004");
		}
		else
		{
			messageText = Toolbox.SystemText.Get("lbl_gacha_0005");
		}
		messageText = messageText.Replace("%myOrb%", Mirabex.Data.UserStatus.GetOrbNum().ToString());

		String strButton = badgeNum >= 1 ? Toolbox.SystemText.Get("lbl_btn_0012") : Toolbox.SystemText.Get("lbl_btn_0014");

		Action<GameObject, MirabexCommonMessageBox> action = null;
		if (badgeNum >= 1)
		{
			// The normal and premium buttons share this handler, which branches on the networkType
			// set above.
			action = TappedButtonNormalGacha;
		}
		else
		{
			action = TappedButtonShop;
		}

		CreateGachaPopup(popupTitleText, messageText, strButton, action);
	}

	// プレミアムガチャ10連
	public void SetPremiumGacha10(GameObject obj)
	{
		// チケット残数を取得
		int badgeNum = Mirabex.Data.GachaInfo.GetPremiumGacha10Count();
		networkType = NetworkManager.Type.PremiumGacha10;

		String popupTitleText = Toolbox.SystemText.Get("lbl_gacha_0006");

		String messageText;
		if (badgeNum >= 1)
		{
			messageText = Toolbox.SystemText.Get("lbl_gacha_0007");
		}
		else
		{
			messageText = Toolbox.SystemText.Get("lbl_gacha_0008");
		}
		messageText = messageText.Replace("%myOrb%", Mirabex.Data.UserStatus.GetOrbNum().ToString());

		String strButton = badgeNum >= 1 ? Toolbox.SystemText.Get("lbl_btn_0013") : Toolbox.SystemText.Get("lbl_btn_0014");

		Action<GameObject, MirabexCommonMessageBox> action = null;
		if (badgeNum >= 1)
		{
			action = TappedButtonNormalGacha;
		}
		else
		{
			action = TappedButtonShop;
		}

		CreateGachaPopup(popupTitleText, messageText, strButton, action);
	}

	/// <summary>ポップアップ作成</summary>
	public void CreateGachaPopup(string popupTitleText, string popupMessageText, string popupButtonText, Action<GameObject, MirabexCommonMessageBox> callback = null)
	{
		// Each call builds a new box on the FrontGUI panel and stores it in gachaMessageBox.
		gachaMessageBox = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI"));
		gachaMessageBox.SetMessageBoxMessageFromText(popupMessageText);
		gachaMessageBox.SetMessageBoxTitleFromText(popupTitleText);

		List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
		MirabexCommonMessageBox.MirabexMessageButtonState state;
		state = new MirabexCommonMessageBox.MirabexMessageButtonState();
		state.buttonText = popupButtonText;
		state.buttonTap = callback;
		list.Add(state);
		gachaMessageBox.SetMessageBoxButtonFromText(list.ToArray());

		// While the popup is open, the title back button closes it instead of going home.
		SetTopCancelButton();

		// ポップアップの表示に合わせてボタンのタップ制御
		EnableScreenBlocker(true);

		// ポップアップの表示
		UI.AddObject("FrontGUI", gachaMessageBox.gameObject, true, true);

		Toolbox.ScreenSlideManager.AddFadeParts(gachaMessageBox.gameObject);
	}

	private void TappedButtonNormalGacha(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		// Without a NetworkManager nothing is sent, and the popup and blocker stay as they are.
		if(Toolbox.NetworkManager)
		{
			Toolbox.NetworkManager.Setup(networkType);
			switch (networkType)
			{
				// Any type other than the two premium ones is sent as a normal gacha.
				default:
				case NetworkManager.Type.NormalGacha:
					int badgeNum = Mirabex.Data.GachaInfo.GetNomalGachaCount();
					// At most 10 normal gachas are requested at once: a count of 25 sends 10, and
					// a count of 3 sends 3.
					if (10 < badgeNum)
					{
						badgeNum = 10;
					}
					Toolbox.NetworkManager.SetParam_NormalGacha(badgeNum);
					// GachaType records the request sent: 0 normal, 1 premium, 2 premium ten.
					Mirabex.Data.UserStatus.GachaType = 0;
					break;

				case NetworkManager.Type.PremiumGacha:
					Toolbox.NetworkManager.SetParam_PremiumGacha();
					Mirabex.Data.UserStatus.GachaType = 1;
					break;
				case NetworkManager.Type.PremiumGacha10:
					Toolbox.NetworkManager.SetParam_PremiumGacha10();
					Mirabex.Data.UserStatus.GachaType = 2;
					break;
			}
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode code) =>
			{
				// Only success moves on; any other end code leaves the popup and blocker up.
				if(code == NetworkTaskBase.EndCode.Success)
				{
					// The screen change is deferred to the next FuncExec call rather than made
					// inside the network callback.
					funcState = StateNextScreen;
				}
			}));
		}
	}
	/// <summary>  次の演出画面へ処理  </summary>
	private void StateNextScreen()
	{
		if (gachaMessageBox != null)
		{
			GameObject.DestroyObject(gachaMessageBox.gameObject);
			// Nulling the field keeps DestroyUIPrefabInstance from touching the already destroyed
			// box.
			gachaMessageBox = null;
		}
		DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen("ScreenGachaEffect");

		// Clearing funcState makes the transition run only once.
		funcState = null;
	}

	private void TappedButtonNormalGachaOK(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if (gachaMessageBox != null)
		{
			GameObject.DestroyObject(gachaMessageBox.gameObject);
		}

		// ボタンのタップを許可
		EnableScreenBlocker(false);

		Toolbox.ScreenSlideManager.RemoveFadeParts(gachaMessageBox.gameObject);
	}

	private void TappedButtonShop(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		// 購入（年齢確認）しているかは年齢IDで判定する
		if (Mirabex.Data.UserStatus.DoCheckAge || Mirabex.Data.UserStatus.PaymentLimit > 0)
		{
			Toolbox.UIManager.SetNextScreen("ScreenShopMenu", ClearScreenObject, null, false, true);
		}
		else
		{
			Toolbox.UIManager.SetNextScreen("ScreenItemMenu", ClearScreenObject, null, false, true);
		}
	}

	/// <summary> 登録オブジェクト削除 </summary>
	private void ClearScreenObject()
	{
		// ポップアップ削除
		if (gachaMessageBox != null)
		{
			GameObject.DestroyObject(gachaMessageBox.gameObject);
		}

		// ボタンのタップを許可
		EnableScreenBlocker(false);

		// 警告メッセージボックス削除
		DestroyUIPrefabInstance();
	}

	/// <summary>
	/// Closes the popup, gives the back button its go-home binding again, and lets the list be
	/// tapped.
	/// </summary>
	private void TappedButtonCancel(GameObject obj)
	{
		//ポップアップ削除
		if (gachaMessageBox != null)
		{
			GameObject.DestroyObject(gachaMessageBox.gameObject);
		}
		SetTopMenuBackButton();

		// ボタンのタップを許可
		EnableScreenBlocker(false);
	}
}
