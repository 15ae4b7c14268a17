/*
 * Builds the friend invitation screen and wires up its buttons. FuncInitialize first gathers
 * PartsRoot managers from the scene object into a dictionary, keyed by the prefab names in the
 * config. Every later setup step reads the HomeTitle or inviteList entry from that dictionary. The
 * invite tap handlers put the user's friend code into a localized message and pass it to
 * FriendInvitationMessage. All tap handlers share the enableButton flag, and
 * DestroyUIPrefabInstance tears the collected UI down again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Mirabex.Data;

public class ScreenFriendInvitation
	:ScreenControllerBase
{
	/// <summary>
	/// Each member's ToString() is used as a dictionary key, so a name must match a config.objLists
	/// key exactly, including the lowercase inviteList.
	/// </summary>
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
		inviteList,
	}
	
	private const string SCREEN_NAME = "ScreenFriendInvitation";
	/// <summary>
	/// Filled only by SetScreenAttachedPrefabsPartsRoot. Its keys come straight from
	/// config.objLists, so a key missing there makes the matching setup steps do nothing.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Checked first by every tap handler. ShowSMSWarningBox clears it while its box is open, and
	/// TappedSMSWarningOKButton sets it back.
	/// </summary>
	private bool enableButton = true;

	// ---------------------------------------------------- ScreenControllerBase Overriders ----------------------------------------------------
	public override bool FuncInitialize()
	{
		// Must run before the other setup calls, since each of them looks up an entry this call
		// adds and silently skips its work if the entry is absent.
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		SetTopMenuButtonText();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();
		SetInviteLineButton();
		SetInviteSMSButton();
		SetInviteEmailButton();
		
		// Re-opens the tap gate on every initialization, in case a warning box left it closed.
		enableButton = true;
		return true;
	}
	
	// ---------------------------------------------------- PartsRoot Related Methods ----------------------------------------------------
	public void DestroyUIPrefabInstance()
	{
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> managers in PartsRootDictionary)
		{
			managers.Value.DestroyUIObject();
		}
		// The dictionary is replaced, not cleared, so later lookups find nothing. A following
		// SetScreenAttachedPrefabsPartsRoot can then Add the same keys without Dictionary.Add
		// throwing on a duplicate key.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	}
	
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// このスクリーンに紐付きしている PartsRootPrefab を取得
		GameObject root = GameObject.Find("ScreenFriendInvitation_screen");
		if (root != null)
		{
			GarbezaSceneConfig config = root.GetComponent<GarbezaSceneConfig>();
			if (config != null)
			{
				foreach (KeyValuePair<string, GameObject> list in config.objLists)
				{
					// List entries without a PartsRoot child, or whose PartsRoot has no manager,
					// are skipped with no error.
					Transform PartsRoot = GarbezaUIUtility.FindChildRecursively(list.Value.transform, "PartsRoot");
					if (PartsRoot != null)
					{
						MirabexUIPartsRootManager manager = PartsRoot.GetComponent<MirabexUIPartsRootManager>();
						if (manager != null)
						{
							manager.StartUpInit(true);
							PartsRootDictionary.Add(list.Key, manager);
						}
					}
				}
			}
		}
	}

	// ---------------------------------------------------- GlobalMenu Related Methods ----------------------------------------------------
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory menu = GlobalMenuFactory.instance;
		if (menu != null)
		{
			// Assigning replaces any delegate set earlier, so a global menu tap now destroys this
			// screen's parts.
			menu.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}
	
	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory menu = GlobalMenuFactory.instance;
		if (menu != null)
		{
			menu.SetSlideMenuTextId("friend_scroll_02");
		}
	}

	// ---------------------------------------------------- TopMenu Related Methods ----------------------------------------------------
	public void SetTopMenuSwitchButtonVisible()
	{
		string HomeNamee = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(HomeNamee))
		{
			PartsRootDictionary[HomeNamee].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[HomeNamee].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}
	
	public void SetTopMenuButtonText()
	{
		string HomeName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(HomeName))
		{
			PartsRootDictionary[HomeName].SetChildTextId("TitleText", "screen_friendinvitation_title01");
		}
	}
	
	public void SetTopMenuBackButton()
	{
		string HomeName = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(HomeName))
		{
			// If the title prefab has no BackButton, nothing is bound and the back action stays
			// unreachable.
			GarbezaUICommonButton back = PartsRootDictionary[HomeName].GetButtonComponent("BackButton");
			if (back != null)
			{
                back.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		if (!enableButton)
		{
			return;
		}
		
		// DestroyUIPrefabInstance is handed to the transition so this screen's parts are torn down
		// when moving to ScreenFriendTop.
		Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
	}
	
	// ---------------------------------------------------- ContentList Related Methods ----------------------------------------------------
	public void SetInviteLineButton()
	{
		string HomeName = AttachedPrefabName.inviteList.ToString();
		if (PartsRootDictionary.ContainsKey(HomeName))
		{
			// Only the inviteList manager component is disabled. The button binding below still
			// happens on it.
			PartsRootDictionary[HomeName].enabled = false;
			
			GarbezaUICommonButton inviteLine = PartsRootDictionary[HomeName].GetButtonComponent("inviteLINE");
			if (inviteLine != null)
			{
				inviteLine.OnTapDelegate = TappedInviteLineButton;
			}
		}
	}
	
	public void TappedInviteLineButton(GameObject gameObject)
	{
		if (!enableButton)
		{
			return;
		}
		
        // string.Replace swaps every occurrence. For example, the text "ID: %friendID%" with
        // FriendCode "12345" becomes "ID: 12345".
        FriendInvitationMessage.InvitationMessageLINE(Toolbox.SystemText.Get("invitation_message_line").Replace("%friendID%", UserStatus.FriendCode));
	}
	
	public void SetInviteSMSButton()
	{
		string HomeName = AttachedPrefabName.inviteList.ToString();
		if (PartsRootDictionary.ContainsKey(HomeName))
		{
			GarbezaUICommonButton inviteSMS = PartsRootDictionary[HomeName].GetButtonComponent("inviteSMS");
			if (inviteSMS != null)
			{
				inviteSMS.OnTapDelegate = TappedInviteSMSButton;
			}
		}
	}
	
    public void TappedInviteSMSButton(GameObject gameObject)
	{
		if (!enableButton)
		{
			return;
		}

        string message = Toolbox.SystemText.Get("invitation_message_sms").Replace("%friendID%", UserStatus.FriendCode);
        // Records which channel started the invite: 1 for SMS here, 2 for email in
        // TappedInviteEmailButton.
        UserStatus.SelectedInvitationList = 1;
        FriendInvitationMessage.SMSEditorService(message);		
	}

    private void ShowSMSWarningBox()
    {
		// Closes both this screen's gate and the global menu buttons so that nothing else can be
		// tapped while the box is shown.
		enableButton = false;
		
        GlobalMenuFactory menu = GlobalMenuFactory.instance;
        if (menu != null)
        {
            menu.SetButtonActive(false);
        }

        // The box is created under the SystemGUI panel, and its single OK button is routed to
        // TappedSMSWarningOKButton.
        MirabexCommonMessageBox message_box = MirabexCommonMessageBox.CreateCommonMessageBox("CantUseSMSBox", Toolbox.UIManager.GetPanel("SystemGUI", false));
        message_box.SetMessageBoxTitleFromText(string.Empty);
        message_box.SetMessageBoxMessageFromText("お使いの端末でSMS招待機能は使用できません。");

        List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new  List<MirabexCommonMessageBox.MirabexMessageButtonState>();
        MirabexCommonMessageBox.MirabexMessageButtonState okButton = new MirabexCommonMessageBox.MirabexMessageButtonState {
            buttonText = Toolbox.SystemText.Get("lbl_btn_0010"),	// OK
            buttonTap = TappedSMSWarningOKButton
        };
        buttonList.Add(okButton);

        message_box.SetMessageBoxButtonFromText(buttonList.ToArray());
    }

    private void TappedSMSWarningOKButton(GameObject obj, MirabexCommonMessageBox box)
    {
		// Undoes both locks from ShowSMSWarningBox, then destroys the box's GameObject if it still
		// exists.
		enableButton = true;
        GlobalMenuFactory menu = GlobalMenuFactory.instance;
        if (menu != null)
        {
            menu.SetButtonActive(true);
        }

        if (box != null && box.gameObject != null)
        {
            UnityEngine.Object.Destroy(box.gameObject);
        }
    }
	
	public void SetInviteEmailButton()
	{
		string HomeName = AttachedPrefabName.inviteList.ToString();
		if (PartsRootDictionary.ContainsKey(HomeName))
		{
			GarbezaUICommonButton inviteEmail = PartsRootDictionary[HomeName].GetButtonComponent("inviteEmail");
			if (inviteEmail != null)
			{
				inviteEmail.OnTapDelegate = TappedInviteEmailButton;
			}
		}
	}
	
	public void TappedInviteEmailButton(GameObject gameObject)
	{
		if (!enableButton)
		{
			return;
		}

        // Builds the message the same way as the SMS handler, but from the mail text key.
        string message = Toolbox.SystemText.Get("invitation_message_mail").Replace("%friendID%", Mirabex.Data.UserStatus.FriendCode);
        UserStatus.SelectedInvitationList = 2;
        FriendInvitationMessage.EMAILEditorService(message);
	}

    private bool CanUseSMS()
    {
        return false;
    }
}
