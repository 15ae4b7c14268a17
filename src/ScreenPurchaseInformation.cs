/*
 * Shows the user's paid and free orb counts in a message box and can fetch and list the payment
 * history. FuncInitialize creates the NewsWindow2 and TapBlocker prefabs, registers the
 * scene-attached parts roots, wires the global menu and header, and then opens the message box.
 * The box's first button destroys it and starts a PaymentLog request. Whatever that request
 * returns, its completion fills NewsWindow2 with one entry per log record. Closing that window
 * waits 0.25 seconds and opens the message box again. The OK and back buttons both go to the help
 * screen with DestroyUIPrefabInstance as the teardown, and that teardown also removes the box held
 * in messageBox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class ScreenPurchaseInformation : ScreenControllerBase
{
	public enum PrefabName
	{
		NewsWindow2,
		TapBlocker,
	}
	
	/// <summary>
	/// Keys are the enum names of the created prefabs plus the scene entry keys such as HomeTitle.
	/// Lookups by ToString() depend on this.
	/// </summary>
	Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	private readonly string SCREEN_NAME = "ScreenPurchaseInformation_screen";

	/// <summary>
	/// Holds the box currently shown: it is cleared when the prefabs are created, set when a box is
	/// built or found, and destroyed by TapNext or the teardown.
	/// </summary>
	private MirabexCommonMessageBox messageBox;

	private TextScroller scroller;

	
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
	}
	
	public void SetPrefabInitParams()
	{
		PartsRootInitInfo.Add (PrefabName.NewsWindow2, new Dictionary<string, float>()
		{
			{"depth", 1.00f}
		});
		PartsRootInitInfo.Add (PrefabName.TapBlocker, new Dictionary<string, float>()
		{
			{"depth", 1.00f}
		});
	}
	
	/// <summary>
	/// The header methods look up HomeTitle, which exists only after
	/// SetScreenAttachedPrefabsPartsRoot has run, so they must come after it.
	/// </summary>
	public override bool FuncInitialize ()
	{
		CreateUIPrefabInstance ();
		SetScreenAttachedPrefabsPartsRoot ();
		SetGlobalMenuDelegate ();
		SetGlobalSlideMessage ();
		SetTopMenuBackButton ();
		SetTopMenuButtonText ();
		SetTopMenuSwitchButtonVisible ();
		PurchaseInfomationWindow ();
		
		return true;
	}
	
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject screenObject = GameObject.Find(SCREEN_NAME);
		if(screenObject != null)
		{
			GarbezaSceneConfig config = screenObject.GetComponent<GarbezaSceneConfig>();
			if(config != null)
			{
				// Each config entry's "PartsRoot" child manager is initialised and stored under
				// the entry key. Anything missing is skipped silently, and a duplicate key throws.
				foreach(var list in config.objLists)
				{
					Transform findParentTransform = GarbezaUIUtility.FindChildRecursively(list.Value.transform, "PartsRoot");
					if(findParentTransform != null)
					{
						MirabexUIPartsRootManager partsRoot = findParentTransform.GetComponent<MirabexUIPartsRootManager>();
						if(partsRoot != null)
						{
							partsRoot.StartUpInit(true);
							PartsRootDictionary.Add(list.Key, partsRoot);
						}
					}
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null)
		{
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null)
		{
			factory.SetSlideMenuTextId("other_scroll_07");
		}
	}

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();
		foreach (var key in keys)
		{
			var name = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(name, PartsRootInitInfo[key], PartsRootDictionary, false);
		}
		// Clears any earlier reference so the teardown does not act on a box from a previous
		// visit.
		messageBox = null;
	}
	
	public void DestroyUIPrefabInstance()
	{
		foreach (var kv in PartsRootDictionary)
		{
			kv.Value.DestroyUIObject();
		}

		if (messageBox!=null)
		{
			// Undoes the AddFadeParts registration before destroying the object.
			Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
			UnityEngine.Object.Destroy(messageBox.gameObject);
		}
		
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	#region Header

	/// <summary>
	/// If HomeTitle was not registered, the back button stays unwired.
	/// </summary>
	public void SetTopMenuBackButton()
	{
		string prefabName;

		prefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) 
		{
			GarbezaUICommonButton button = PartsRootDictionary [prefabName].GetButtonComponent ("BackButton");
			if (button != null) {
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	
	/// <summary>
	/// ヘッダのTOPに戻るボタン
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public void TappedTopMenuBackButton (GameObject gameObject)
	{
		Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance, null, false, true);
	}

	public void SetTopMenuButtonText()
	{
		string prefabName;
		
		prefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) 
		{
			PartsRootDictionary[prefabName].SetChildTextId("TitleText", "lbl_other_019");
		}		
	}

	public void SetTopMenuSwitchButtonVisible()
	{
		string prefabName;
		
		prefabName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName))
		{
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	#endregion

	#region Main

	/// <summary>
	/// Reuses a box already in the scene under this name, resetting its buttons. Otherwise it
	/// builds a new one under the FrontGUI panel.
	/// </summary>
	public void PurchaseInfomationWindow()
	{
		GameObject messageBoxObj = GameObject.Find ("PurchaseInfomationWindow");
		if (messageBoxObj == null) {
			GameObject root = Toolbox.UIManager.GetPanel("FrontGUI", false);
			messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("PurchaseInfomationWindow", root);
			
			if (messageBox != null) {
				
				List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				
				MirabexCommonMessageBox.MirabexMessageButtonState buttonTapNext;
				// The placeholders receive raw counts. For example, 120 paid and 30 free turn
				// "%buyOrb%" into "120" and "%freeOrb%" into "30".
				int orbFreeBit = Mirabex.Data.UserStatus.OrbFreebie;
				int orbPayBit = Mirabex.Data.UserStatus.OrbPaid;
				string menuUpdateTxt = Toolbox.SystemText.Get("lbl_other_011");
				menuUpdateTxt = menuUpdateTxt.Replace("%buyOrb%", orbPayBit.ToString());
				menuUpdateTxt = menuUpdateTxt.Replace("%freeOrb%", orbFreeBit.ToString());


				// The button state is a struct and List.Add stores a copy, so the same variable
				// can be reused for the OK button. The "next" button is listed first.
				buttonTapNext.buttonText = "lbl_btn_0027";
				buttonTapNext.buttonTap = TapNext;
				buttons.Add(buttonTapNext);
			
				// OKボタン
				buttonTapNext.buttonText = "lbl_btn_0010";
				buttonTapNext.buttonTap = TapWindowDestroy;
				buttons.Add(buttonTapNext);

				
				messageBox.SetMessageBoxTitleFromID("lbl_other_010");
				messageBox.SetMessageBoxMessageFromText(menuUpdateTxt);
				messageBox.SetMessageBoxButtonFromID(buttons.ToArray());
				
				// Keeps x and y. The Vector2 converts to a Vector3 with z set to 0.
				messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y);
				
				// This registration is undone in TapNext and in the teardown.
				Toolbox.ScreenSlideManager.AddFadeParts(messageBox.gameObject);
			}
		} else {

			messageBox = messageBoxObj.GetComponent<MirabexCommonMessageBox> ();
			if (messageBox != null) {
				messageBox.ButtonReset ();
			}
		}
	}

	public void TapWindowDestroy(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance, null, false, true);
	}

	/// <summary>
	/// The box is destroyed before the request starts. The completion lambda ignores the end code,
	/// so ShowNextWindow runs whatever the result.
	/// </summary>
	public void TapNext(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if (messageBox)
		{
			Toolbox.ScreenSlideManager.RemoveFadeParts(messageBox.gameObject);
			UnityEngine.Object.Destroy(messageBox.gameObject);
		}
		if (Toolbox.NetworkManager) {
			Toolbox.NetworkManager.Setup (NetworkManager.Type.PaymentLog, true);
			Toolbox.NetworkManager.SetParam_PaymentLog(0, 1);
			Toolbox.NetworkManager.StartCoroutine (Toolbox.NetworkManager.Connect(
				(NetworkTaskBase.EndCode code) => {

					ShowNextWindow();
				}
			));
		}
	}

	/// <summary>
	/// Reads DataPaymentLogManager.DataList as it stands when the request completes.
	/// </summary>
	private void ShowNextWindow()
	{
		string prefabName;
		
		prefabName = PrefabName.NewsWindow2.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) 
		{
			PartsRootDictionary [prefabName].SetActive (true);
			PartsRootDictionary [prefabName].SetChildTextId ("titleText", "lbl_btn_0027");
			
			scroller = PartsRootDictionary [prefabName].transform.parent.parent.gameObject.	GetComponentInChildren<TextScroller> ();
			if (scroller != null)
			{
				string resultMes = "";

				NGUIText.Alignment alignment = NGUIText.Alignment.Left;

				resultMes = "\n";

				// Each record fills the lbl_other_017 template with its date, item name, price and
				// the two counts. The filled entries are appended with no separator beyond what
				// the template holds.
				if ((Mirabex.Data.DataPaymentLogManager.DataList != null) && (Mirabex.Data.DataPaymentLogManager.DataList.Length > 0))
				{
					foreach (DataPaymentLog data in Mirabex.Data.DataPaymentLogManager.DataList) {
						string tName = Toolbox.SystemText.Get ("lbl_other_017");
						tName = tName.Replace("%Date%", data.GetDateStr());
						tName = tName.Replace("%ItemName%", data.ProductInfo.Name);
						tName = tName.Replace("%Price%", data.ProductInfo.Price.ToString());
						tName = tName.Replace("%NumP%", data.ProductInfo.Num_p.ToString());
						tName = tName.Replace("%NumF%", data.ProductInfo.Num_f.ToString());
						resultMes += tName;
					}

				} else {
					// A null or empty list replaces the text with one centred message.
					resultMes = "\n" + Toolbox.SystemText.Get ("lbl_other_018");
					alignment = NGUIText.Alignment.Center;
				}


				scroller.DestroyObjects();
				GameObject iconObject = CreateLabelObject ("body_1", "\n[000000]" + resultMes + "\n", Color.white, scroller.GetFont(), 26, alignment, UILabel.Overflow.ResizeHeight, 500);
				scroller.AddObject (iconObject, iconObject.GetComponent<UILabel> (), 0, 0);
				scroller.Reset ();

				// Only the left-aligned list is shifted 10 units left, so the centred empty
				// message stays centred.
				if ((Mirabex.Data.DataPaymentLogManager.DataList != null) && (Mirabex.Data.DataPaymentLogManager.DataList.Length > 0))
				{
					iconObject.transform.localPosition += new Vector3 (-10, 0, 0);
				}
			}
			
			GarbezaUICommonButton button = PartsRootDictionary [prefabName].GetButtonComponent ("ButtonClose");
			if (button != null) {
				button.OnTapDelegate = TappedOKButton;
			}
			PartsRootDictionary [prefabName].SetActiveSpecifiedObject ("ButtonPrev", false);
			PartsRootDictionary [prefabName].SetActiveSpecifiedObject ("ButtonNext", false);
			
		}		
	}

	/// <summary>
	/// Only toggles the blocker prefab and leaves the global menu buttons untouched.
	/// </summary>
	private void EnableTapBlocker(bool value)
	{
		string prefabName;
		
		prefabName = PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) 
		{
			PartsRootDictionary [prefabName].SetActive (value);
		}
	}
	
	/// <summary>
	/// The close delegate is cleared first, so further taps during the 0.25 second wait schedule
	/// nothing more.
	/// </summary>
	private void TappedOKButton(GameObject gameObject)
	{
		string prefabName;
		
		prefabName = PrefabName.NewsWindow2.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) {
			GarbezaUICommonButton button = PartsRootDictionary [prefabName].GetButtonComponent ("ButtonClose");
			if (button != null) {
				button.OnTapDelegate = null;
			}
		}

		// The lambda captures prefabName and sets it again before use. It then hides the window
		// and rebuilds or reuses the message box.
		StartCoroutine (WaitForCallback (0.25f, () => {
			prefabName = PrefabName.NewsWindow2.ToString();
			if (PartsRootDictionary.ContainsKey (prefabName)) {
				PartsRootDictionary[prefabName].SetActive(false);
			}
			PurchaseInfomationWindow();
		}));
	}

	#endregion

	#region Utility

	/// <summary>
	/// Runs as a coroutine on this component, so Unity stops it, and the callback never fires, if
	/// the component is destroyed or its object deactivated first. A null callback is skipped.
	/// </summary>
	private IEnumerator WaitForCallback(float second, Action callback)
	{
		yield return new WaitForSeconds(second);
		
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// The label is parented to this screen's object. Width is set before the text so wrapping uses
	/// it, the top pivot keeps growth downward, and render queue 210 is forced.
	/// </summary>
	private GameObject CreateLabelObject(string name, string content, Color color, Font font, int size, NGUIText.Alignment alignment, UILabel.Overflow overflow, int labelWidth)
	{
		GameObject newLabel = GarbezaUIParts.CreateLabel(this.gameObject);
		newLabel.name = name;
		
		var newLabelText = newLabel.GetComponent<GarbezaUIText>();
		newLabelText.TextColor = color;
		newLabelText.TruetypeFont = font;
		newLabelText.Size = size;
		newLabelText.Alignment = alignment;
		newLabelText.Overflow = overflow;
		
		newLabelText.Label.width = labelWidth;
		newLabelText.Text = content;
		newLabelText.Label.pivot = UIWidget.Pivot.Top;
		newLabelText.Label.MakePixelPerfect ();
		
		GarbezaUIParts parts = newLabel.GetComponent<GarbezaUIParts>();
		parts.UseSpecialRenderQueue = true;
		parts.SpecialRenderQueue = 210;
		
		return newLabel;
	}

	#endregion
}
