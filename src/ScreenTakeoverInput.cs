/*
 * Runs the account takeover entry screen: the user types an ID and a code, the pair is checked
 * against the server, a confirmation popup shows the returned name and rank, and a second request
 * performs the takeover. FuncInitialize builds the parts and wires the two text inputs to
 * inputUserId and inputTakeoverCode, and the OK and back buttons to their handlers. Each network
 * step runs behind a black fade: a tap fades out, the fade's completion starts the request, and
 * the result callback opens a popup. The error and timeout popups, and the confirmation's cancel
 * choice, go through ConfirmationCancel and BackToInput, which restore the input window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

public class ScreenTakeoverInput : ScreenControllerBase
{
	public enum AttachedPrefabName
	{
		HomeBg,
		TakeoverTitle,
	}


	public enum PrefabName
	{
		TakeoverInputWindow,
		TakeoverBacktoTitleButton,
	}


	private const string SCREEN_NAME = "ScreenTakeoverInput";
	/// <summary>
	/// The popup currently shown, or null; CreatePopup sets it and DestroyPopupWindow destroys its
	/// object and clears it.
	/// </summary>
	private MirabexCommonMessageBox popupWindow = null;


	/// <summary>
	/// Parts managers keyed by name: prefab-created parts use the PrefabName text and
	/// scene-attached parts use the scene config's keys. Every lookup below checks ContainsKey
	/// first, so a missing part is skipped rather than throwing.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Init parameters per prefab, filled by SetPrefabInitParams and replaced by
	/// DestroyUIPrefabInstance so a later initialize can Add the same keys again.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();


	/// <summary>
	/// Hold whatever the input callbacks last reported; they start empty and are sent unchanged to
	/// both the check and the decide requests.
	/// </summary>
	private string inputUserId = string.Empty;
	private string inputTakeoverCode = string.Empty;


	public ScreenTakeoverInput()
	{
	}


	/// <summary>
	/// Order matters: parts must be created and collected before the Set methods look them up.
	/// SetInputWindow and SetBacktoTitleButton leave their parts inactive, so ShowInputWindow runs
	/// after them to turn both on.
	/// </summary>
	public override bool FuncInitialize()
	{
		this.m_isAutoFadeIn = true;
		this.m_isAutoSlideIn = false;
		ScreenSlideManager.IsStartingInit = false;

		this.CreateUIPrefabInstance();
		this.SetScreenAttachedPrefabsPartsRoot();

		this.SetBacktoTitleButton();
		this.SetInputWindow();
		this.ShowInputWindow();

		// Starts a coroutine that closes the banner half a second after the screen initializes.
		StartCoroutine(this.HideNoahBanner());

		string titleKey = AttachedPrefabName.TakeoverTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(titleKey) == true)
		{
			this.PartsRootDictionary[titleKey].SetChildTextId("titleText", "screen_takeover_01");
		}

		return true;
	}


	/// <summary>
	/// Dictionary.Add throws if a key is already present, so this must not run twice unless
	/// DestroyUIPrefabInstance has reset PartsRootInitInfo in between.
	/// </summary>
	public void SetPrefabInitParams()
	{
		this.PartsRootInitInfo.Add(PrefabName.TakeoverInputWindow, new Dictionary<string, float>() {
			{ "depth",	1f },
		});
		this.PartsRootInitInfo.Add(PrefabName.TakeoverBacktoTitleButton, new Dictionary<string, float>() {
		});
	}


	/// <summary>
	/// Creates one prefab instance per PartsRootInitInfo entry, using the enum name as the prefab
	/// name; with the entries above that is the input window at depth 1 and the back button with no
	/// parameters.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		this.SetPrefabInitParams();

		var initKeys = this.PartsRootInitInfo.Keys.ToArray();
		foreach (PrefabName key in initKeys)
		{
			string prefabName = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[key], this.PartsRootDictionary, false);
		}
	}


	/// <summary>
	/// Destroys the popup first, then every managed part, and replaces both dictionaries so a later
	/// FuncInitialize starts from empty collections.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		this.DestroyPopupWindow();

		foreach (KeyValuePair<string, MirabexUIPartsRootManager> drp in this.PartsRootDictionary)
		{
			drp.Value.DestroyUIObject();
		}
		this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}


	/// <summary>
	/// Finds the scene root by SCREEN_NAME plus the _screen suffix and registers each listed
	/// object's PartsRoot manager under its config key after StartUpInit; objects without a
	/// PartsRoot or manager are skipped. Add throws on a key already registered, including one
	/// equal to a prefab name.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject targetScreen = GameObject.Find(SCREEN_NAME + "_screen");

		if (targetScreen != null)
		{
			GarbezaSceneConfig sceneConfig = targetScreen.GetComponent<GarbezaSceneConfig>();

			if (sceneConfig != null)
			{
				foreach (KeyValuePair<string, GameObject> screenObj in sceneConfig.objLists)
				{
					Transform partsRoot = screenObj.Value.transform.FindChildRecursively("PartsRoot");
					if (partsRoot != null)
					{
						MirabexUIPartsRootManager drpm = partsRoot.GetComponent<MirabexUIPartsRootManager>();
						if (drpm != null)
						{
							drpm.StartUpInit(true);
							this.PartsRootDictionary.Add(screenObj.Key, drpm);
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Configures the shared NetworkManager for a check request with the typed pair and runs
	/// Connect on it as a coroutine; without a NetworkManager nothing is sent and callBack is not
	/// invoked.
	/// </summary>
	private void RunTakeoverCheck(string id, string code, System.Action<NetworkTaskBase.EndCode> callBack)
	{
		if (Toolbox.NetworkManager)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.TakeOverCheck, true);
			Toolbox.NetworkManager.SetParam_TakeOverCheck(id, code);
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(callBack));
		}
	}


	/// <summary>
	/// Same sequence as RunTakeoverCheck, but with the decide request type and its parameters.
	/// </summary>
	private void RunTakeoverDecide(string id, string code, System.Action<NetworkTaskBase.EndCode> callBack)
	{
		if (Toolbox.NetworkManager)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.TakeOverDecide, true);
			Toolbox.NetworkManager.SetParam_TakeOverDecide(id, code);
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(callBack));
		}
	}


	/// <summary>
	/// The button is looked up and wired while its part is active, then the part is switched off
	/// again; ShowInputWindow is what makes it visible.
	/// </summary>
	private void SetBacktoTitleButton()
	{
		string prefabKey = PrefabName.TakeoverBacktoTitleButton.ToString();

		if (this.PartsRootDictionary.ContainsKey(prefabKey) == true)
		{
			MirabexUIPartsRootManager partsRoot = this.PartsRootDictionary[prefabKey];

			partsRoot.SetActive(true);

			// ボタンコンポーネント
			GarbezaUICommonButton buttonTitle = this.PartsRootDictionary[prefabKey].GetButtonComponent("UIButton");
			if (buttonTitle != null)
			{
				buttonTitle.OnTapDelegate = this.BackToTitleButton;
			}

			partsRoot.SetActive(false);
		}
	}


	private void BackToTitleButton(GameObject obj)
	{
		Toolbox.UIManager.SetNextScreen("ScreenTitle", this.DestroyUIPrefabInstance, null, true, false);
	}


	/// <summary>
	/// Called with the same value as the input window's visibility, so the back button is hidden
	/// whenever a request or popup is in progress.
	/// </summary>
	private void EnableBackToTitleButton(bool value)
	{
		string prefabKey = PrefabName.TakeoverBacktoTitleButton.ToString();

		if (this.PartsRootDictionary.ContainsKey(prefabKey) == true)
		{
			this.PartsRootDictionary[prefabKey].SetActive(value);
		}
	}


	private void SetInputWindow()
	{
		string prefabKey = PrefabName.TakeoverInputWindow.ToString();

		if (this.PartsRootDictionary.ContainsKey(prefabKey) == true)
		{
			MirabexUIPartsRootManager partsRoot = this.PartsRootDictionary[prefabKey];

			partsRoot.SetActive(true);

			// ユーザーID入力
			GarbezaUIParts inputText01 = partsRoot.GetUIParts("inputTextID");
			if (inputText01 != null)
			{
				GameObject objInput1 = GarbezaUIParts.CreateInput(inputText01.gameObject);
				if (objInput1 != null)
				{
					GarbezaUIInput uiInput1 = objInput1.GetComponent<GarbezaUIInput>();
					if (uiInput1 != null)
					{
						inputText01.Label.Label.multiLine = false;
						// The same handler fills both callback slots, so either callback stores
						// the current text in inputUserId.
						uiInput1.SetInputParam(string.Empty, this.UserIdFromInputText, this.UserIdFromInputText, 9);
					}
				}
			}

			// 引き継ぎ入力
			GarbezaUIParts inputText02 = partsRoot.GetUIParts("inputTextCode");
			if (inputText02 != null)
			{
				GameObject objInput2 = GarbezaUIParts.CreateInput(inputText02.gameObject);
				if (objInput2 != null)
				{
					GarbezaUIInput uiInput2 = objInput2.GetComponent<GarbezaUIInput>();
					if (uiInput2 != null)
					{
						inputText02.Label.Label.multiLine = false;
						// Same wiring for the code field, storing into inputTakeoverCode.
						uiInput2.SetInputParam(string.Empty, this.TakeoverCodeFromInputText, this.TakeoverCodeFromInputText, 32);
					}
				}
			}

			// OKボタン
			GarbezaUICommonButton okButton = this.PartsRootDictionary[prefabKey].GetButtonComponent("ButtonOk");
			if (okButton != null)
			{
				okButton.OnTapDelegate = this.TappedCertifyButton;
			}

			partsRoot.SetActive(false);
		}
	}


	private void ShowInputWindow()
	{
		string prefabKey = PrefabName.TakeoverInputWindow.ToString();

		if (this.PartsRootDictionary.ContainsKey(prefabKey) == true)
		{
			this.PartsRootDictionary[prefabKey].SetActive(true);
		}

		EnableBackToTitleButton(true);
	}


	private void HideInputWindow()
	{
		string prefabKey = PrefabName.TakeoverInputWindow.ToString();

		if (this.PartsRootDictionary.ContainsKey(prefabKey) == true)
		{
			this.PartsRootDictionary[prefabKey].SetActive(false);
		}

		EnableBackToTitleButton(false);
	}


	private void UserIdFromInputText(string text)
	{
		this.inputUserId = text;
	}


	private void TakeoverCodeFromInputText(string text)
	{
		this.inputTakeoverCode = text;
	}


	/// <summary>
	/// Hides the input window and back button, then fades to black; RunCertify starts only once the
	/// fade-out completes.
	/// </summary>
	private void TappedCertifyButton(GameObject obj)
	{
		this.HideInputWindow();
		UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", this.RunCertify, false, UITweener.Method.Linear);
	}


	private void RunCertify()
	{
		this.RunTakeoverCheck(this.inputUserId, this.inputTakeoverCode, this.ResultCertify);
	}


	/// <summary>
	/// endCode is not read; the outcome comes from DataTakeoverInformation.Resut: success opens the
	/// confirmation, timeout the timeout popup, and any other value the input error popup.
	/// </summary>
	private void ResultCertify(NetworkTaskBase.EndCode endCode)
	{
		if (DataTakeoverInformation.Resut == Mirabex.DataTakeoverInformation.ResultType.success)
		{
			this.ShowConfirmation();
		}
		else if (DataTakeoverInformation.Resut == Mirabex.DataTakeoverInformation.ResultType.timeout)
		{
			this.ShowTimeOut();
		}
		else
		{
			this.ShowTypingError();
		}
	}


	/// <summary>
	/// Completion target of the fade started by ConfirmationCancel: removes the popup, restores the
	/// input window and back button, and fades back in. inputUserId and inputTakeoverCode are not
	/// cleared here.
	/// </summary>
	private void BackToInput()
	{
		this.DestroyPopupWindow();
		this.ShowInputWindow();
		UI.FadeIn(UI.DefaultFadeTime, Color.black, "FadeGUI", null, false, UITweener.Method.Linear);
	}


	/// <summary>
	/// Builds a popup on the FrontGUI panel. The message is already resolved text while the title
	/// and button labels are text IDs, and the popup is registered with the slide manager's fade
	/// parts.
	/// </summary>
	private void CreatePopup(string popupTitleText, string popupMessageText, List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons)
	{
		this.popupWindow = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI", false));
		this.popupWindow.SetMessageBoxMessageFromText(popupMessageText);
		this.popupWindow.SetMessageBoxTitleFromID(popupTitleText);
		this.popupWindow.SetMessageBoxButtonFromID(buttons.ToArray());
		Toolbox.ScreenSlideManager.AddFadeParts(this.popupWindow.gameObject);
	}


	private void DestroyPopupWindow()
	{
		if (this.popupWindow != null)
		{
			Object.Destroy(this.popupWindow.gameObject);
			this.popupWindow = null;
		}
	}


	// 引き継ぎ確認ポップアップ
	private void ShowConfirmation()
	{
		// The format string is filled with the name and rank that the check request stored in
		// DataTakeoverInformation.
		string mes = string.Format(Toolbox.SystemText.Get("screen_takeoverinput_07"), DataTakeoverInformation.Name, DataTakeoverInformation.Rank);
		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		// The first button returns to the input window through ConfirmationCancel; the second runs
		// the takeover through ConfirmationTakeover.
		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "lbl_btn_0003";
		yesButton.buttonTap = this.ConfirmationCancel;
		strList.Add(yesButton);

		var noButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		noButton.buttonText = "screen_takeoverissue_01";
		noButton.buttonTap = this.ConfirmationTakeover;
		strList.Add(noButton);

		this.CreatePopup("screen_takeoverinput_06", mes, strList);
	}


	/// <summary>
	/// Only hides the popup; BackToInput destroys it after the fade-out. Also serves as the button
	/// handler of the error and timeout popups.
	/// </summary>
	private void ConfirmationCancel(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		this.popupWindow.gameObject.SetActive(false);
		UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", this.BackToInput, false, UITweener.Method.Linear);
	}


	/// <summary>
	/// The popup is hidden rather than destroyed; ResultTakeover destroys it when the decide
	/// request returns.
	/// </summary>
	private void ConfirmationTakeover(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		this.popupWindow.gameObject.SetActive(false);
		UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", this.RunTakeover, false, UITweener.Method.Linear);
	}


	private void RunTakeover()
	{
		this.RunTakeoverDecide(this.inputUserId, this.inputTakeoverCode, this.ResultTakeover);
	}


	/// <summary>
	/// Same result mapping as ResultCertify, except that success shows the completion popup.
	/// </summary>
	private void ResultTakeover(NetworkTaskBase.EndCode endCode)
	{
		this.DestroyPopupWindow();

		if (DataTakeoverInformation.Resut == Mirabex.DataTakeoverInformation.ResultType.success)
		{
			this.ShowComplete();
		}
		else if (DataTakeoverInformation.Resut == Mirabex.DataTakeoverInformation.ResultType.timeout)
		{
			this.ShowTimeOut();
		}
		else
		{
			this.ShowTypingError();
		}
	}


	/// <summary>
	/// The error and timeout popups share one shape: a single button that goes through
	/// ConfirmationCancel back to the input window; only their message IDs differ.
	/// </summary>
	private void ShowTypingError()
	{
		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "lbl_btn_0005";
		yesButton.buttonTap = this.ConfirmationCancel;
		strList.Add(yesButton);

		this.CreatePopup("screen_takeoverinput_06", Toolbox.SystemText.Get("screen_takeoverinput_08"), strList);
	}


	private void ShowTimeOut()
	{
		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "lbl_btn_0005";
		yesButton.buttonTap = this.ConfirmationCancel;
		strList.Add(yesButton);

		this.CreatePopup("screen_takeoverinput_06", Toolbox.SystemText.Get("screen_takeoverinput_09"), strList);
	}


	private void ShowComplete()
	{
		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "screen_takeoverinput_02";
		yesButton.buttonTap = this.CompleteBackToTitleButton;
		strList.Add(yesButton);

		this.CreatePopup("screen_takeoverinput_10", Toolbox.SystemText.Get("screen_takeoverinput_11"), strList);
		// Width is set after CreatePopup because popupWindow is only assigned there.
		this.popupWindow.SetButtonWidth(222);
	}


	/// <summary>
	/// The default for messageBox lets this also be called with one argument; like
	/// BackToTitleButton it leaves for the title screen.
	/// </summary>
	private void CompleteBackToTitleButton(GameObject obj, MirabexCommonMessageBox messageBox = null)
	{
		Toolbox.UIManager.SetNextScreen("ScreenTitle", this.DestroyUIPrefabInstance, null, true, false);
	}


	/// <summary>
	/// Waits 0.5 seconds of scaled time before calling CloseBanner.
	/// </summary>
	private IEnumerator HideNoahBanner()
	{
		yield return new WaitForSeconds(0.5f);
		Toolbox.NoahStateManager.CloseBanner();
	}
}
