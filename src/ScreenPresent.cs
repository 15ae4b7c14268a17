/*
 * Runs the present-box screen. On initialize it reads the present array, creates the list-row,
 * receive-popup and tap-blocker prefab instances by name, and registers parts placed in the scene.
 * It then fills the title bar, positions each row and hands the rows to a vertical slide manager
 * with a scroll bar. Tapping a row opens the popup, locks sliding and turns on the tap blocker.
 * Popup buttons start a receive, protect-toggle or delete request, and delete-all goes through a
 * confirmation box; each request's completion reloads this screen. isPopUp and tappedPopUpButton
 * absorb repeated taps, and DestroyUIPrefabInstance tears the UI down before every screen change.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレゼントボックス画面用.
/// </summary>
public class ScreenPresent : ScreenControllerBase
{
	/// <summary>
	/// Popup button layout. The RECIVED values apply when a present is already received and three
	/// buttons show, so OK and Back sit further out at ±170 and are narrower (160). The UNRECIVE
	/// values apply to unreceived or protected presents with two buttons, at ±105 and 200 wide.
	/// </summary>
	const float OKBUTTON_RECIVED_X = 170f;
	const float OKBUTTON_UNRECIVE_X = 105f;
	const float BACKBUTTON_RECIVED_X = -170f;
	const float BACKBUTTON_UNRECIVE_X = -105f;
	const int BUTTON_DIMENSION_H = 56;
	const int OKBUTTON_RECIVED_DIMENSION_W = 160;
	const int OKBUTTON_UNRECIVE_DIMENSION_W = 200;
	const int BACKBUTTON_RECIVED_DIMENSION_W = 160;
	const int BACKBUTTON_UNRECIVE_DIMENSION_W = 200;
	/// <summary>
	/// Row i is placed at LIST_START_POSITION - LIST_OFFSET * i, so row 0 is at -250 and row 3 at
	/// -250 - 420 = -670.
	/// </summary>
	const float LIST_START_POSITION = -250f; //リストの先頭座標.
	/// <summary>
	/// Visible page height before scaling by GarbezaUIResolution.aspectRateY; it is used for the
	/// slide bounds, the slide check and the scroll bar sizing.
	/// </summary>
	const float LIST_PAGESIZE = 500f;
	const float LIST_OFFSET = 140f; //リストのオフセット.
	#region members

	/// <summary>
	/// Copied from the opened present's IsNew in SetRecivePopup and passed on by the Back button,
	/// so closing a popup for a new present reloads the screen.
	/// </summary>
	bool needRefresh;

	/// <summary>
	/// プレゼントデータのリスト.
	/// </summary>
	Present[] presentList;
	/// <summary>
	/// Number of presents, or 0 when the data list is null; it bounds every row loop and is passed
	/// as the row count when the instances are created.
	/// </summary>
	int presentListNum;

	/// <summary>
	/// Present shown in the open popup and the target of the receive, protect and single-delete
	/// requests.
	/// </summary>
	Present currentPresent;

	/// <summary>
	/// True from the moment a row tap opens the popup until HideRecivePopup runs; while it is set,
	/// further row taps are ignored.
	/// </summary>
	bool isPopUp;
	/// <summary>
	/// Set by the first popup button tap so later taps do nothing; it is cleared only when the
	/// popup closes without a reload.
	/// </summary>
	bool tappedPopUpButton;



	/// <summary>　
	/// ポップアップウィンドウ
	/// </summary>
	MirabexCommonMessageBox popupWindow = null;

	/// <summary>
	/// 各インスタンスが要素になってるDictionary.
	/// </summary>
	Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	/// <summary>
	/// 生成情報.
	/// </summary>
	Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo
		= new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// UIスライドマネージャー.
	/// </summary>
	MirabexUISlideManager slideManager;
	/// <summary>
	/// scrollBarSize is the bar track length passed to SetBarSize, and scrollRange is the slide
	/// distance that maps to a scroll rate of 1.
	/// </summary>
	MirabexCommonScrollbar scrollBar;
	float scrollBarSize = 640;
	float scrollRange;
	#endregion

	/// <summary>
	/// Prefabの名前.
	/// </summary>
	public enum PrefabName
	{
		/// <summary>
		/// プレゼントボックスのリスト.
		/// </summary>
		PresentList,
		/// <summary>
		/// ポップアップ商品情報.
		/// </summary>
		PresentRecivePopup,
		/// <summary>
		/// タップブロッカー.
		/// </summary>
		TapBlocker,

	}


	/// <summary>
	/// プレハブ以外の画面に配置してある画像などの名前.
	/// </summary>
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
	}


	/// <summary>
	/// Order matters: CreateUIPrefabInstance fills presentList, presentListNum and
	/// PartsRootDictionary, which SetTopMenu, ShowPresent and SetSlideObject all read afterwards.
	/// </summary>
	public override bool FuncInitialize()
	{
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetTopMenu();
		
		ShowPresent();

		SetSlideObject();

		return true;
	}

	/// <summary>
	/// The remaining phases do no work and report success.
	/// </summary>
	public override bool FuncStartAnimation()
	{
		return true;
	}

	public override bool FuncNetWork()
	{
		return true;
	}

	public override bool FuncExec()
	{
		return true;
	}

	public override bool FuncEndAnimation()
	{
		return true;
	}

	public override bool FuncFinalize()
	{
		return true;
	}

	/// <summary>
	/// 各Prefabに渡すパラメータを初期化する.
	/// </summary>
	void SetPrefabInitParams()
	{
		//プレゼントの情報
		presentList = Mirabex.Data.PresentBox.PresentList;
		// A null source is treated as an empty list, so every row loop runs zero times.
		if (presentList != null)
		{
			presentListNum = presentList.Length;
		}
		else
		{
			presentListNum = 0;

		}

		// The row count goes along with the PresentList creation info; rows are later looked up
		// under keys "PresentList_1" through "PresentList_n".
		PartsRootInitInfo.Add(PrefabName.PresentList, new Dictionary<string, float>{
			{"num", presentListNum},
		});

		//ポップアップメッセージ
		PartsRootInitInfo.Add(PrefabName.PresentRecivePopup, new Dictionary<string, float>{
			{"depth", 2},
		});

		

		//ポップアップ制御用の透明ボタンを配置する
		PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>{
			{"depth", 1},
		});

	
	}

	/// <summary>
	/// Prefabのインスタンスを生成する.
	/// </summary>
	void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		// Each enum name doubles as the prefab path, and the created instances are added to
		// PartsRootDictionary.
		foreach (PrefabName prefabName in PartsRootInitInfo.Keys.ToArray())
		{
			string prefab_path = prefabName.ToString();

			MirabexUIUtility.CreateUIPrefabInstance(prefab_path, PartsRootInitInfo[prefabName], PartsRootDictionary);
		}
	}

	/// <summary>
	/// 生成したprefabのインスタンスを削除する.
	/// </summary>
	void DestroyUIPrefabInstance()
	{
		// Sliding is stopped before the rows are destroyed.
		slideManager.canSlide = false;
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> kvp in PartsRootDictionary)
		{
			kvp.Value.DestroyUIObject();
		}
		// Fresh dictionaries let a later initialize call Add the same keys again; Dictionary.Add
		// throws on a duplicate key.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

		if (popupWindow != null)
		{
			UnityEngine.Object.Destroy(popupWindow.gameObject);
			popupWindow = null;
		}
	}

	/// <summary>
	/// このシーン用のPrefab以外のオブジェクトから、PartsRootを参照できるようにセットしておく
	/// </summary>
	void SetScreenAttachedPrefabsPartsRoot()
	{
		// Scene-placed objects are registered under their config keys, such as "HomeTitle",
		// provided a "PartsRoot" child with a manager exists. A key that collides with a prefab
		// key would make Add throw.
		GameObject screenPresentScreen = GameObject.Find("ScreenPresent_screen");
		if (screenPresentScreen != null)
		{
			GarbezaSceneConfig screenSceneConfig = screenPresentScreen.GetComponent<GarbezaSceneConfig>();
			if (screenSceneConfig != null)
			{
				foreach (var attachedObj in screenSceneConfig.objLists)
				{
					Transform partsRoot_tran = GarbezaUIUtility.FindChildRecursively(attachedObj.Value.transform, "PartsRoot");
					if (partsRoot_tran != null)
					{
						MirabexUIPartsRootManager screenAttachedPartsRootMgr = partsRoot_tran.GetComponent<MirabexUIPartsRootManager>();

						if (screenAttachedPartsRootMgr != null)
						{
							screenAttachedPartsRootMgr.StartUpInit(true);
							PartsRootDictionary.Add(attachedObj.Key, screenAttachedPartsRootMgr);
						}
					}
				}
			}
		}
	}

	void SetGlobalMenuDelegate()
	{
		//Globalメニューと各ボタンを紐つける
		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if (gmf != null)
		{
			// Any global menu tap tears down this screen's UI.
			gmf.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	/// <summary>
	/// 最上部のメニューの作成.
	/// </summary>
	void SetTopMenu()
	{
		// Every step below is skipped if the scene did not supply a title bar under this key.
		const string key = "HomeTitle";

		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetChildTextId("TitleText", "screen_present_02");

			PartsRootDictionary[key].SetChildTextId("SystemButtonText", "screen_present_03");

			GarbezaUIParts button = PartsRootDictionary[key].GetUIParts("SystemButton");
			if (button != null)
			{
				// The system button gets a fixed sprite, loses its Animation component, and has
				// its scale reset to 1.
				button.Sprite.spriteName = "button_02";

				Animation currentButtonAnimation = button.GetComponent<Animation>();
				if (currentButtonAnimation != null)
				{
					Destroy(currentButtonAnimation);
				}

				button.transform.localScale = new Vector3(1, 1, 1);
			}

			GarbezaUICommonButton backButton = PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (backButton != null)
			{
				backButton.OnTapDelegate = TappedTopMenuBackButton;
			}

			// Received presents are counted so the delete-all system button shows only when at
			// least one exists; a null list counts as zero.
			int recivedCount = 0;
			if (presentList != null)
			{
				foreach (Present present in presentList)
				{
					if (present.Status == Present.PresentStatus.Recive)
					{
						recivedCount++;
					}
				}
			}

			if (recivedCount == 0)
			{
				PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
				PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
			}
			else
			{
				PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", true);
				PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", true);

				GarbezaUICommonButton allPresentDeleteButton = PartsRootDictionary[key].GetButtonComponent("SystemButton");
				if (allPresentDeleteButton != null)
				{
					allPresentDeleteButton.OnTapDelegate = TappedTopMenuSystemButton;
				}
			}


		}
	}

	/// <summary>
	/// Back goes to the home screen, with teardown passed along as a callback.
	/// </summary>
	void TappedTopMenuBackButton(GameObject gameObject)
	{
		Toolbox.UIManager.SetNextScreen(
		 "ScreenHome",
			DestroyUIPrefabInstance);
	}

	void TappedTopMenuSystemButton(GameObject gameObject)
	{
		ShowMessageAllDelete("screen_present_06", "screen_present_07");
	}



	/// <summary>
	/// プレゼントリストの表示.
	/// </summary>
	void ShowPresent()
	{
		// Rows are filled from last to first. Row i uses presentList[i] and the key "PresentList_"
		// + (i + 1), so index 0 maps to "PresentList_1".
		for (int i = presentListNum - 1; 0 <= i; i--)
		{
			string pn = PrefabName.PresentList + "_" + (i + 1);
			if (PartsRootDictionary.ContainsKey(pn))
			{
				SetListContent(PartsRootDictionary[pn], presentList[i], i);
			}
		}
	}

	/// <summary>
	/// プレゼントリストのリスト内容の設定.
	/// </summary>
	/// <param name="partsRootManager"></param>
	/// <param name="present"></param>
	void SetListContent(MirabexUIPartsRootManager partsRootManager, Present present, int index)
	{
		// Vertical position follows the row index, for example index 2 gives -250 - 140 * 2 =
		// -530.
		partsRootManager.transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * index);

		partsRootManager.SetChildText("PresentText", present.PresentTitle);

		string dateStr = present.GetReciveDateStr();
		// An empty date string hides both the date board and the label.
		if (dateStr.Length == 0)
		{
			partsRootManager.SetActiveSpecifiedObject("DateBoard", false);
			partsRootManager.SetActiveSpecifiedObject("DateLabel", false);
		}
		else
		{
			partsRootManager.SetChildText("DateLabel", dateStr);
			partsRootManager.SetActiveSpecifiedObject("DateBoard", true);
			partsRootManager.SetActiveSpecifiedObject("DateLabel", true);
		}

		// Received and protected rows are tinted gray; unreceived rows stay white.
		if (present.Status == Present.PresentStatus.Recive ||
			present.Status == Present.PresentStatus.Protected)
		{
			partsRootManager.GetUIParts()["ListBoard"].Sprite.color = Color.gray;
		}
		else
		{
			partsRootManager.GetUIParts()["ListBoard"].Sprite.color = Color.white;
		}

		// The New badge appears only for a present that is new and still unreceived.
		partsRootManager.SetActiveSpecifiedObject("ListBoardNew", present.IsNew && present.Status == Present.PresentStatus.Unrecive);

		partsRootManager.SetActiveSpecifiedObject("ProtectionMark", present.Status == Present.PresentStatus.Protected);

		GarbezaUICommonButton listButton = partsRootManager.GetButtonComponent("ListBoard");
		if (listButton != null)
		{
			listButton.OnTapDelegate = TappedPresentList;
		}

		partsRootManager.SetActive(true);
	}

	void TappedPresentList(GameObject obj)
	{
		if (isPopUp)
		{
			return;
		}

		// The row's parent name is parsed to its 1-based number, so "PresentList_3" yields 3 and
		// selects presentList[2].
		MirabexUIPartsRootManager partsRootManager = obj.transform.parent.GetComponent<MirabexUIPartsRootManager>();
		if (partsRootManager != null)
		{
			isPopUp = true;

			int position = MirabexUIUtility.ExtractNameToInt(partsRootManager.GetName());

			Present present = presentList[position - 1];

			string pn = PrefabName.PresentRecivePopup.ToString();
			if (PartsRootDictionary.ContainsKey(pn))
			{
				SetRecivePopup(PartsRootDictionary[pn], present);

				currentPresent = present;

				//スライドさせない
				SetCanSlide(false);

				//タップ禁止にする
				EnableTapBlocker(true);

			}
		}
	}








	/// <summary>
	/// ポップアップの内容をセットする.
	/// </summary>
	/// <param name="partsRootManager"></param>
	/// <param name="present"></param>
	void SetRecivePopup(MirabexUIPartsRootManager partsRootManager, Present present)
	{
		// Unreceived and protected presents get OK and Back only. OK receives an unreceived
		// present or toggles protection off a protected one.
		partsRootManager.SetChildText("messageText", present.PresentText);

		if (present.Status == Present.PresentStatus.Unrecive ||
			present.Status == Present.PresentStatus.Protected)
		{
			partsRootManager.SetActiveSpecifiedObject("ButtonOk", true);
			partsRootManager.SetActiveSpecifiedObject("ButtonBack", true);
			partsRootManager.SetActiveSpecifiedObject("ButtonDelete", false);

			GarbezaUICommonButton buttonOk = partsRootManager.GetButtonComponent("ButtonOk");
			if (buttonOk != null)
			{
				if (present.Status == Present.PresentStatus.Unrecive)
				{
					partsRootManager.SetChildTextId("comitTextOk", "lbl_btn_0017");
					buttonOk.OnTapDelegate = TappedButtonRecive;
				}
				else if (present.Status == Present.PresentStatus.Protected)
				{
					partsRootManager.SetChildTextId("comitTextOk", "screen_present_05");
					buttonOk.OnTapDelegate = TappedButtonProtect;
				}

				UISprite backgroundSprite = buttonOk.GetComponent<UISprite>();
				if (backgroundSprite != null)
				{
					Vector3 pos = buttonOk.transform.localPosition;
					pos.x = OKBUTTON_UNRECIVE_X;
					buttonOk.transform.localPosition = pos;
					backgroundSprite.SetDimensions(OKBUTTON_UNRECIVE_DIMENSION_W, BUTTON_DIMENSION_H);
				}
			}
			GarbezaUICommonButton buttonBack = partsRootManager.GetButtonComponent("ButtonBack");
			if (buttonBack != null)
			{
				buttonBack.OnTapDelegate = TappedButtonBack;

				UISprite backgroundSprite = buttonBack.GetComponent<UISprite>();
				if (backgroundSprite != null)
				{
					Vector3 pos = buttonBack.transform.localPosition;
					pos.x = BACKBUTTON_UNRECIVE_X;
					buttonBack.transform.localPosition = pos;
					backgroundSprite.SetDimensions(BACKBUTTON_UNRECIVE_DIMENSION_W, BUTTON_DIMENSION_H);
				}
			}
		}
		else if (present.Status == Present.PresentStatus.Recive)
		{
			partsRootManager.SetActiveSpecifiedObject("ButtonOk", true);
			partsRootManager.SetActiveSpecifiedObject("ButtonBack", true);
			partsRootManager.SetActiveSpecifiedObject("ButtonDelete", true);

			GarbezaUICommonButton buttonOk = partsRootManager.GetButtonComponent("ButtonOk");
			if (buttonOk != null)
			{
				partsRootManager.SetChildTextId("comitTextOk", "screen_present_04");

				buttonOk.OnTapDelegate = TappedButtonProtect;

				UISprite backgroundSprite = buttonOk.GetComponent<UISprite>();
				if (backgroundSprite != null)
				{
					Vector3 pos = buttonOk.transform.localPosition;
					pos.x = OKBUTTON_RECIVED_X;
					buttonOk.transform.localPosition = pos;
					backgroundSprite.SetDimensions(OKBUTTON_RECIVED_DIMENSION_W, BUTTON_DIMENSION_H);
				}
			}

			GarbezaUICommonButton buttonBack = partsRootManager.GetButtonComponent("ButtonBack");
			if (buttonBack != null)
			{
				buttonBack.OnTapDelegate = TappedButtonBack;

				UISprite backgroundSprite = buttonBack.GetComponent<UISprite>();
				if (backgroundSprite != null)
				{
					Vector3 pos = buttonBack.transform.localPosition;
					pos.x = BACKBUTTON_RECIVED_X;
					buttonBack.transform.localPosition = pos;
					backgroundSprite.SetDimensions(BACKBUTTON_RECIVED_DIMENSION_W, BUTTON_DIMENSION_H);
				}
			}

			GarbezaUICommonButton buttonDelete = partsRootManager.GetButtonComponent("ButtonDelete");
			if (buttonDelete != null)
			{
				buttonDelete.OnTapDelegate = TappedButtonDelete;
			}
		}

		// IsNew is read before present.CheckNew() is called, so the stored value reflects the
		// state at the moment the popup opened.
		needRefresh = present.IsNew;

		present.CheckNew();

		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if (gmf != null)
		{
			// The global menu's orb effect starts from the OK button's world position.
			gmf.SetOrbEffectStartPosition(partsRootManager.GetUIParts()["ButtonOk"].transform.position);
		}

		// Activation is deferred; yield return 0 resumes the coroutine on the next frame.
		StartCoroutine(WaitSetActiveTrue(partsRootManager));
	}

	/// <summary>
	/// PartsRootManager.SetActiveがTrueするのを、マテリアル生成直後に止めてしまう対策コード.
	/// </summary>
	/// <param name="partsRootManager"></param>
	/// <returns></returns>
	IEnumerator WaitSetActiveTrue(MirabexUIPartsRootManager partsRootManager)
	{
		yield return 0;
		partsRootManager.SetActive(true);
	}


	/// <summary>
	/// With needRefresh the whole screen reloads through DestroyUIPrefabInstance. Without it, only
	/// tappedPopUpButton is cleared so the popup buttons work again. The parameter shadows the
	/// field of the same name.
	/// </summary>
	void HideRecivePopup(bool needRefresh = false)
	{
		isPopUp = false;

		//スライドを復活させる
		SetCanSlide(true);

		//タップを復活させる
		EnableTapBlocker(false);


		string n = PrefabName.PresentRecivePopup.ToString();
		if (PartsRootDictionary.ContainsKey(n))
		{
			PartsRootDictionary[n].SetActive(false);
		}

		if (needRefresh)
		{
			Toolbox.UIManager.SetNextScreen(
			 "ScreenPresent",
				DestroyUIPrefabInstance, null, false, false);
		}
		else
		{
			tappedPopUpButton = false;
		}
	}




	//ポップアップを×か下のバックで閉じたとき.
	void TappedButtonBack(GameObject obj)
	{
		// Back passes along the needRefresh field captured when the popup opened.
		if (tappedPopUpButton)
		{
			return;
		}
		tappedPopUpButton = true;

		HideRecivePopup(needRefresh);
	}


	//ポップアップの左下ボタン.
	void TappedButtonRecive(GameObject obj)
	{
		if (currentPresent == null || tappedPopUpButton)
		{
			return;
		}
		tappedPopUpButton = true;

		// The screen fades to black first, and Recive runs as the fade callback.
		UI.FadeOut(GarbezaUIValues.DefaultAnimeTime, Color.black, "FadeGUI", Recive);
	}




	//ポップアップの右下ボタン.
	void TappedButtonProtect(GameObject obj)
	{
		if (currentPresent == null || tappedPopUpButton)
		{
			return;
		}
		tappedPopUpButton = true;

    // The manager is tested with Unity's object truthiness. When it is absent, NetworkEnd still
    // runs, so the popup closes and the screen reloads. Protection is flipped on the local present
    // before the request is sent.
    if(Toolbox.NetworkManager)
    {
      //プロテクト状態を反転
      currentPresent.SetProtected(!currentPresent.IsProtected());
      Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentProtect);
      Toolbox.NetworkManager.SetParam_PresentProtect(currentPresent);

      Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(NetworkEnd));
    }
    else
    {
      NetworkEnd(NetworkTaskBase.EndCode.ErrorConnect);
    }
	}




	/// <summary>
	/// 左下ボタンが進む（受け取るか削除するか分からないので進むと表記）の時に削除ボタンを
	/// 押したときのポップアップを出す.
	/// </summary>
	/// <param name="obj"></param>
	void TappedButtonDelete(GameObject obj)
	{
		// Closing the popup without a refresh also clears tappedPopUpButton. The confirmation's
		// Yes button then fades out and calls Delete.
		if (currentPresent == null || tappedPopUpButton)
		{
			return;
		}
		tappedPopUpButton = true;

		//プレゼントボックスポップアップを閉じる
		HideRecivePopup();

		//削除確認メッセージを出す
		ShowMessage("screen_present_06", "screen_present_07");

	}



	//受け取る.
	void Recive()
	{
    // Receive, Delete and DeleteAll follow the same pattern: set up the request type, set its
    // parameters, then run Connect on the manager with NetworkEnd as the completion.
    if(Toolbox.NetworkManager)
    {
      //通信開始.
      Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentRecive);
      Toolbox.NetworkManager.SetParam_PresentRecive(currentPresent);
      Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(NetworkEnd));
    }
    else
    {
      NetworkEnd(NetworkTaskBase.EndCode.ErrorConnect);
    }
	}

	//削除.
	void Delete()
	{
    if(Toolbox.NetworkManager)
    {
      //通信開始.
      Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentDelete);
      Toolbox.NetworkManager.SetParam_PresentDelete(currentPresent);
      Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(NetworkEnd));
    }
    else
    {
      NetworkEnd(NetworkTaskBase.EndCode.ErrorConnect);
    }
	}

	//すべて削除.
	void DeleteAll()
	{
    if(Toolbox.NetworkManager)
    {
      //通信開始.
      Toolbox.NetworkManager.Setup(NetworkManager.Type.PresentDeleteAll);
      Toolbox.NetworkManager.SetParam_PresentDeleteAll();
      Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(NetworkEnd));
    }
    else
    {
      NetworkEnd(NetworkTaskBase.EndCode.ErrorConnect);
    }

	}

	/// <summary>
	/// The end code is not inspected, so success and error alike close the popup and reload the
	/// screen.
	/// </summary>
	void NetworkEnd(NetworkTaskBase.EndCode endCode)
	{

		HideRecivePopup(true);
	}




	/// <summary>
	/// 透明なボタンのイベント判定機能を無効にするかどうか.
	/// </summary>
	/// <param name="enable"></param>
	public void EnableTapBlocker(bool enable)
	{
		// The blocker instance is simply activated or deactivated; nothing happens if it was never
		// created.
		string n = PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey(n))
		{
			PartsRootDictionary[n].SetActive(enable);
		}
	}



	/// <summary>
	/// ポップアップメニューの作成.
	/// </summary>
	void CreatePopup(string popupTitleText = "", string popupMessageText = "", List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = null)
	{
		// The box is placed under the "FrontGUI" panel. Empty title or message IDs are skipped,
		// and the box is registered with the screen slide manager as a fade part.
		popupWindow = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI", false));

		if (popupMessageText != String.Empty)
		{
			popupWindow.SetMessageBoxMessageFromID(popupMessageText);
		}
		if (popupTitleText != String.Empty)
		{
			popupWindow.SetMessageBoxTitleFromID(popupTitleText);
		}
		if (buttons != null)
		{
			popupWindow.SetMessageBoxButtonFromID(buttons.ToArray());
		}
		Toolbox.ScreenSlideManager.AddFadeParts(popupWindow.gameObject);
	}


	void DestroyPopupWindow()
	{
		if (popupWindow != null)
		{
			UnityEngine.Object.Destroy(popupWindow.gameObject);
			popupWindow = null;
		}
	}


	/// <summary>
	/// 削除確認ポップアップメニューの表示.
	/// </summary>
	void ShowMessage(string popupTitleText, string popupMessageText)
	{
		// Builds a two-button confirmation: the first button runs DeletePresent and the second
		// runs HideMessage.
		slideManager.canSlide = false;

		EnableTapBlocker(true);
		List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
		// ボタンの値をインスタンス化
		MirabexCommonMessageBox.MirabexMessageButtonState bts = new MirabexCommonMessageBox.MirabexMessageButtonState();
		// 使用予定のテキストIDをセット
		bts.buttonText = "lbl_btn_0000";
		// ボタン処理
		bts.buttonTap = DeletePresent;
		// ボタンの設定に追加
		buttons.Add(bts);

		// 使用予定のテキストIDをセット
		bts.buttonText = "lbl_btn_0001";
		// ボタン処理
		bts.buttonTap = HideMessage;
		// ボタンの設定に追加
		buttons.Add(bts);
		// フェードアウト表示
		CreatePopup(popupTitleText, popupMessageText, buttons);

	}

	/// <summary>
	/// ポップアップメニューの非表示.
	/// </summary>
	void HideMessage(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		// Undoes ShowMessage: removes the box, drops the blocker and allows sliding again.
		DestroyPopupWindow();
		EnableTapBlocker(false);

		slideManager.canSlide = true;
	}

	/// <summary>
	/// Restores input first, then fades to black and sends the single-delete request as the fade
	/// callback.
	/// </summary>
	void DeletePresent(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		DestroyPopupWindow();
		EnableTapBlocker(false);

		slideManager.canSlide = true;
		UI.FadeOut(GarbezaUIValues.DefaultAnimeTime, Color.black, "FadeGUI", Delete);
	}

	/// <summary>
	/// 全て削除確認ポップアップメニューの表示.
	/// </summary>
	void ShowMessageAllDelete(string popupTitleText, string popupMessageText)
	{
		// Same confirmation as ShowMessage, except the first button runs DeleteAllPresent.
		slideManager.canSlide = false;

		EnableTapBlocker(true);
		List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
		// ボタンの値をインスタンス化
		MirabexCommonMessageBox.MirabexMessageButtonState bts = new MirabexCommonMessageBox.MirabexMessageButtonState();
		// 使用予定のテキストIDをセット
		bts.buttonText = "lbl_btn_0000";
		// ボタン処理
		bts.buttonTap = DeleteAllPresent;
		// ボタンの設定に追加
		buttons.Add(bts);

		// 使用予定のテキストIDをセット
		bts.buttonText = "lbl_btn_0001";
		// ボタン処理
		bts.buttonTap = HideMessage;
		// ボタンの設定に追加
		buttons.Add(bts);
		// フェードアウト表示
		CreatePopup(popupTitleText, popupMessageText, buttons);

	}

	void DeleteAllPresent(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		DestroyPopupWindow();
		EnableTapBlocker(false);

		slideManager.canSlide = true;
		// After the fade, DeleteAll sends a request that carries no present.
		UI.FadeOut(GarbezaUIValues.DefaultAnimeTime, Color.black, "FadeGUI", DeleteAll);
	}



	/// <summary>
	/// スライドできるオブジェクトの設定.
	/// </summary>
	public void SetSlideObject()
	{
		CreateSlideManager();

		// Row keys are 1-based here, matching the names used in ShowPresent.
		for (int i = 1; presentListNum >= i; i++)
		{
			string n = PrefabName.PresentList + "_" + i;
			if (PartsRootDictionary.ContainsKey(n))
			{
				slideManager.SetSlideObject(PartsRootDictionary[n].gameObject);
			}
		}
		// Sliding starts enabled only if the list is taller than a page.
		slideManager.canSlide = CheckCanSlide();
	}


	void CreateSlideManager()
	{
		// Bounds scale with aspectRateY; at 1.0 the list runs from -250 to -750, and both enable
		// positions sit at -500.
		slideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
		slideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
		slideManager.ListStartPosition = LIST_START_POSITION;
		slideManager.ListEndPosition = LIST_START_POSITION
		- LIST_PAGESIZE * GarbezaUIResolution.aspectRateY;

		slideManager.ListEnableStartPosition = LIST_START_POSITION
		- LIST_PAGESIZE * GarbezaUIResolution.aspectRateY / 2.0f;

		slideManager.ListEnableEndPosition = LIST_START_POSITION
		- LIST_PAGESIZE * GarbezaUIResolution.aspectRateY / 2.0f;
		MakeScrollBar();
	}


	/// <summary>
	/// プレゼント一覧のスライドが可能かどうかチェック
	/// </summary>
	/// <returns><c>true</c>, if can slide was checked, <c>false</c> otherwise.</returns>
	public bool CheckCanSlide()
	{
		return CheckCanSlide(presentListNum);
	}

	/// <summary>
	/// プレゼント一覧のスライドが可能かどうかチェック
	/// </summary>
	/// <param name="count">個数</param>
	/// <returns><c>true</c>, if can slide was checked, <c>false</c> otherwise.</returns>
	public bool CheckCanSlide(int count)
	{
		// 現在の個数×オフセット＜１ページのサイズの時
		if ((LIST_OFFSET * (count - 1)) < (LIST_PAGESIZE * GarbezaUIResolution.aspectRateY))
		{
			//スライドさせない
			return false;
		}

		return true;
	}


	/// <summary>
	/// プレゼント一覧のスライドが可能かどうか変更
	/// </summary>
	/// <param name="value"></param>
	public void SetCanSlide(bool value)
	{
		// Sliding can never be turned on for a list that fits on one page, whatever value is
		// passed.
		slideManager.canSlide = (CheckCanSlide() && value);
	}
	public void MakeScrollBar()
	{
		// スクロールバーを作成.
		GameObject parent = Toolbox.UIManager.GetPanel("GUI", false);
		if (parent != null)
		{
			scrollBar = MirabexCommonScrollbar.Create(parent);
			Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
			// Fixed local position for the bar inside the "GUI" panel.
			scrollBar.transform.localPosition = new Vector3(308.0f, 320.0f, 0.0f);
			scrollBar.SetBarSize((int)scrollBarSize, 0);
			// Maps the slide position to a rate clamped to 0..1. For example, with a range of 690,
			// a position of 345 gives 0.5.
			slideManager.scrollRate = (pos) =>
			{
				float rate = pos / scrollRange;
				rate = Mathf.Clamp(rate, 0.0f, 1.0f);
				scrollBar.SetRate(rate);
			};

			if (presentListNum > 1)
			{
				// For example, 10 presents at aspect 1.0 give a range of 1260 - 500 - 70 = 690,
				// and a thumb of 640 * 500 / 1260 = 253.97, truncated to 253.
				scrollRange = (LIST_OFFSET * (presentListNum - 1)) - (LIST_PAGESIZE * GarbezaUIResolution.aspectRateY) - 70.0f; // プレゼント枠の高さからすこしだけスクロール可能になるまでひっぱる
				scrollBar.SetBarSize((int)scrollBarSize, (int)((scrollBarSize * (LIST_PAGESIZE * GarbezaUIResolution.aspectRateY)) / (LIST_OFFSET * (presentListNum - 1))));
			}
			else
			{
				// With 0 or 1 present, a single row height replaces the (n - 1) span in both the
				// range and the thumb size.
				scrollRange = LIST_OFFSET - (LIST_PAGESIZE * GarbezaUIResolution.aspectRateY) - 70.0f; // プレゼント枠の高さからすこしだけスクロール可能になるまでひっぱる
				scrollBar.SetBarSize((int)scrollBarSize, (int)((scrollBarSize * (LIST_PAGESIZE * GarbezaUIResolution.aspectRateY)) / LIST_OFFSET));
			}
			// The bar is registered with the screen slide manager.
			Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
		}



	}
}
