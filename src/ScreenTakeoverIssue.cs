/*
 * Runs the takeover code issuing screen, made of the attached title and background parts plus a
 * sequence of popups. FuncInitialize collects the scene parts, hooks the global menu and title
 * bar, and immediately opens the pre-issue popup. Its button destroys the popup, fades to black
 * and sends the issue request. On success a popup shows the user ID, code and expiry, and its
 * button leaves for the help screen; otherwise an error popup leads back to the pre-issue popup
 * with a fade-in. The title bar back button and the global menu also leave, tearing down the
 * parts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenTakeoverIssue : ScreenControllerBase
{
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
	}


	private const string SCREEN_NAME = "ScreenTakeoverIssue";
	/// <summary>
	/// The popup currently open, or null.
	/// </summary>
	private MirabexCommonMessageBox popupWindow = null;


	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();


	public ScreenTakeoverIssue()
	{
	}


	/// <summary>
	/// Parts must be collected first, since the title bar setup steps look them up; the popup is
	/// opened last.
	/// </summary>
	public override bool FuncInitialize()
	{
		this.SetScreenAttachedPrefabsPartsRoot();
		this.SetGlobalMenuDelegate();
		this.SetGlobalSlideMessage();
		this.SetTopMenuSwitchButtonVisible();
		this.SetTopMenuButtonText();
		this.SetTopMenuBackButton();
		this.ShowBeforeIssuing();

		return true;
	}


	/// <summary>
	/// Removes the popup and every registered part, then replaces the dictionary so a later
	/// initialize can register the same keys.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		this.DestroyPopupWindow();

		foreach (KeyValuePair<string, MirabexUIPartsRootManager> drp in this.PartsRootDictionary)
		{
			drp.Value.DestroyUIObject();
		}
		this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	}


	/// <summary>
	/// Each scene-config object with a PartsRoot manager is started and stored under its config
	/// key; Add throws if a key is already present.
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
	/// Any global menu button tap tears down this screen's parts and popup.
	/// </summary>
	private void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if (gmf != null)
		{
			gmf.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
		}
	}


	private void SetGlobalSlideMessage()
	{
		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if (gmf != null)
		{
			gmf.SetSlideMenuText(string.Empty);
		}
	}


	/// <summary>
	/// Hides the system button and its background on the title bar; does nothing if the title part
	/// is missing.
	/// </summary>
	private void SetTopMenuSwitchButtonVisible()
	{
		string titleKey = AttachedPrefabName.HomeTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(titleKey) == true)
		{
			this.PartsRootDictionary[titleKey].SetActiveSpecifiedObject("SystemButton", false);
			this.PartsRootDictionary[titleKey].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}


	private void SetTopMenuButtonText()
	{
		string titleKey = AttachedPrefabName.HomeTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(titleKey) == true)
		{
			this.PartsRootDictionary[titleKey].SetChildTextId("TitleText", "screen_takeoverissue_01");
		}
	}


	private void SetTopMenuBackButton()
	{
		string titleKey = AttachedPrefabName.HomeTitle.ToString();
		if (this.PartsRootDictionary.ContainsKey(titleKey) == true)
		{
			GarbezaUICommonButton back = this.PartsRootDictionary[titleKey].GetButtonComponent("BackButton");
			if (back != null)
			{
				back.OnTapDelegate = this.TappedTopMenuBackButton;
			}
		}
	}


	/// <summary>
	/// Goes to the help screen, handing DestroyUIPrefabInstance to the screen change; the two flags
	/// are the reverse of those the input screen uses for its title return.
	/// </summary>
	private void TappedTopMenuBackButton(GameObject gameObject)
	{
		UI.SetNextScreen("ScreenHelp", this.DestroyUIPrefabInstance, null, false, true);
	}


	/// <summary>
	/// Sets up an issue request with no user-supplied parameters and runs Connect as a coroutine;
	/// without a NetworkManager nothing is sent and callBack is not invoked.
	/// </summary>
	private void RunTakeoverIssue(System.Action<NetworkTaskBase.EndCode> callBack)
	{
		if (Toolbox.NetworkManager)
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.TakeOverIssue, true);
			Toolbox.NetworkManager.SetParam_TakeOverIssue();
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(callBack));
		}
	}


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


	// 発行前
	private void ShowBeforeIssuing()
	{
		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "screen_takeoverissue_02";
		yesButton.buttonTap = this.Issue;
		strList.Add(yesButton);

		this.CreatePopup("screen_takeoverissue_03", Toolbox.SystemText.Get("screen_takeoverissue_04"), strList);
	}


	/// <summary>
	/// The popup is destroyed before the fade, so the request runs with no popup tracked.
	/// </summary>
	private void Issue(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		this.DestroyPopupWindow();
		UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", this.RunIssue, false, UITweener.Method.Linear);
	}


	private void RunIssue()
	{
		this.RunTakeoverIssue(this.ResultIssue);
	}


	/// <summary>
	/// endCode is not read; only a success result shows the issued code, and every other result,
	/// including a timeout, shows the generic error.
	/// </summary>
	private void ResultIssue(NetworkTaskBase.EndCode endCode)
	{
		if (Mirabex.Data.DataTakeoverInformation.Resut == Mirabex.DataTakeoverInformation.ResultType.success)
		{
			this.ShowAfterIssuing();
		}
		else
		{
			this.ShowError();
		}
	}


	private void ShowError()
	{
		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "lbl_btn_0010";
		yesButton.buttonTap = this.ErrorOK;
		strList.Add(yesButton);

		this.CreatePopup("screen_takeoverissue_03", Toolbox.SystemText.Get("screen_takeoverissue_05"), strList);
	}


	private void ErrorOK(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		this.DestroyPopupWindow();
		UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", this.BackToBeforeIssuing, false, UITweener.Method.Linear);
	}


	/// <summary>
	/// Reopens the pre-issue popup and fades in from the black left by ErrorOK.
	/// </summary>
	private void BackToBeforeIssuing()
	{
		this.ShowBeforeIssuing();
		UI.FadeIn(UI.DefaultFadeTime, Color.black, "FadeGUI", null, false, UITweener.Method.Linear);
	}


	// 発行後
	private void ShowAfterIssuing()
	{
		// Month and day are inserted unpadded, while hour and minute are zero-padded to two
		// digits, e.g. 9:05 gives "09" and "05".
		System.DateTime limitDate = Mirabex.Data.DataTakeoverInformation.LimitDate;
		string mes = string.Format(Toolbox.SystemText.Get("screen_takeoverissue_07"), Mirabex.Data.UserStatus.UserId,
			Mirabex.Data.DataTakeoverInformation.Code,
			limitDate.Month,
			limitDate.Day,
			limitDate.Hour.ToString("00"),
			limitDate.Minute.ToString("00"));

		List<MirabexCommonMessageBox.MirabexMessageButtonState> strList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var yesButton = new MirabexCommonMessageBox.MirabexMessageButtonState();
		yesButton.buttonText = "lbl_btn_0010";
		yesButton.buttonTap = this.AfterIssueOk;
		strList.Add(yesButton);

		this.CreatePopup("screen_takeoverissue_06", mes, strList);
	}


	/// <summary>
	/// Leaves for the help screen, handing DestroyUIPrefabInstance, which also destroys the popup,
	/// to the screen change.
	/// </summary>
	private void AfterIssueOk(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		UI.SetNextScreen("ScreenHelp", this.DestroyUIPrefabInstance, null, false, true);
	}
}
