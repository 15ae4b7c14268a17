/*
 * Runs a contact-by-mail screen. Initialization builds a HelpMailPopup and a TapBlocker, registers
 * the preplaced parts found under ScreenMail_screen, wires the global menu and title bar, and
 * shows the popup. Tapping OK raises the blocker, turns the title back button into a cancel button
 * and opens a mail composer addressed to UserStatus.ManageAddress, with the user id in the body.
 * The result methods then open one of three message boxes. m_isSuccess remembers whether the last
 * result succeeded, and all parts share PartsRootDictionary, keyed by name strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mirabex;
using static Mirabex.Data;

public class ScreenMail : ScreenControllerBase {
    private const string SCREEN_NAME = "ScreenMail_screen";

    // Prefabインスタンス群
    public enum AttachedPrefabName {
        HomeBg,
        HomeTitle,
    }

    // 動的に生成した Prefab プールの辞書
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// This is true only after CreateMailSuccessWindow; the other two windows reset it, and
    /// TappedButtonCancel reads it to decide whether to leave for ScreenHome.
    /// </summary>
    private bool m_isSuccess;
    /// <summary>
    /// Holds whichever message box was shown or found last; each window method overwrites it, and
    /// the tap handlers and DestroyUIPrefabInstance destroy its object.
    /// </summary>
    private MirabexCommonMessageBox messageBox;

    public enum PrefabName {
        HelpMailPopup,
        TapBlocker
    }

    /// <summary>
    /// Prefab初期化情報設定
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    public ScreenMail() {
    }

    public override bool FuncInitialize() {
        this.m_isSuccess = false;
        // Prefabs are created before the preplaced parts are added, and every later step here
        // looks up parts in PartsRootDictionary, so all of those steps must follow both.
        this.CreateUIPrefabInstance();

        this.SetScreenAttachedPrefabsPartsRoot();
        this.SetGlobalMenuDelegate();
        this.SetGlobalSlideMessage();
        this.SetTopMenuBackButton();
        this.SetTopMenuButtonText();
        this.SetTopMenuSwitchButtonVisible();
        this.ShowMailMessage();
        // The blocker starts hidden; only TappedButton raises it.
        this.EnableScreenBlocker(false);

        return true;
    }

    public void CreateUIPrefabInstance() {
        // config に設定した UIPrefab を事前生成
        this.SetPrefabInitParams();
        PrefabName[] prefabNames = this.PartsRootInitInfo.Keys.ToArray();
        foreach (PrefabName name in prefabNames) {
            string prefabName = name.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, this.PartsRootInitInfo[name], this.PartsRootDictionary, false);
        }
    }

    public void DestroyUIPrefabInstance() {
        foreach (var partsRoot in this.PartsRootDictionary) {
            partsRoot.Value.DestroyUIObject();
        }
        // UnityEngine.Object's bool conversion is false for a destroyed object, so a box that is
        // already gone is skipped.
        if (messageBox) { UnityEngine.Object.Destroy(messageBox.gameObject); }

        this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

        // This also releases the address book that TappedButton set up through
        // FriendInvitationMessage.InitalizeAddressMgr.
        FriendInvitationMessage.ReleaseAddressBook();
    }

    public void SetPrefabInitParams() {
        this.PartsRootInitInfo.Add(PrefabName.HelpMailPopup, new Dictionary<string, float>());
        // Add throws on a repeated key, so this must run against the empty dictionary supplied by
        // the field initializer or by DestroyUIPrefabInstance.
        this.PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>{ { "depth", 1 } });
    }

    public void SetScreenAttachedPrefabsPartsRoot() {
        var screenLoginGo = GameObject.Find(SCREEN_NAME);
        if (screenLoginGo != null) {
            var screenLoginSceneConfig = screenLoginGo.GetComponent<GarbezaSceneConfig>();
            if (screenLoginSceneConfig != null) {
                // Each config key becomes a PartsRootDictionary key, later looked up by
                // AttachedPrefabName strings such as HomeTitle. Objects without a PartsRoot child
                // carrying the manager are skipped, and a key equal to an already created prefab
                // name would make Add throw.
                foreach (var obj in screenLoginSceneConfig.objLists) {
                    var partsRootTransform = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
                    if (partsRootTransform != null) {
                        var partsRootManager = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRootManager != null) {
                            partsRootManager.StartUpInit(true);
                            this.PartsRootDictionary.Add(obj.Key, partsRootManager);
                        }
                    }
                }
            }
        }
    }

    public void SetGlobalMenuDelegate() {
        var globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null) {
            // The global menu reaches DestroyUIPrefabInstance through this delegate, so this
            // screen's parts are torn down on that path as well.
            globalMenuFactory.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
        }
    }

    public void SetGlobalSlideMessage() {
        var globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null) {
            globalMenuFactory.SetSlideMenuTextId("other_scroll_08");
        }
    }

    public void SetTopMenuBackButton() {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(attachedPrefabName)) {
            // This and SetTopCancelButton both assign the same BackButton delegate, so whichever
            // ran last decides whether the button goes home or cancels the mail flow.
            var topMenuButton = this.PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");
            if (topMenuButton != null) {
                topMenuButton.OnTapDelegate = this.TappedTopMenuBackButton;
            }
        }
    }

    public void TappedTopMenuBackButton(GameObject gameObject) {
        this.DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenHome");
    }

    public void SetTopMenuButtonText() {
        var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(attachedPrefabName)) {
            this.PartsRootDictionary[attachedPrefabName].SetChildTextId("TitleText", "screen_showmail_title");
        }
    }

    public void SetTopMenuSwitchButtonVisible() {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(attachedPrefabName)) {
            this.PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButton", false);
            this.PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    public void SetTopCancelButton() {
        string attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(attachedPrefabName)) {
            var topMenuButton = this.PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");
            if (topMenuButton != null) {
                topMenuButton.OnTapDelegate = this.TappedButtonCancel;
            }
        }
    }

    private void TappedButtonCancel(UnityEngine.GameObject obj) {
        if (messageBox != null) {
            GameObject.DestroyObject(messageBox.gameObject);
        }
        // This restores the back button and hides the blocker. After a successful send it still
        // moves to ScreenHome and passes DestroyUIPrefabInstance along; otherwise the popup stays.
        SetTopMenuBackButton();
        EnableScreenBlocker(false);

        if (m_isSuccess) {
            Toolbox.UIManager.SetNextScreen(
                "ScreenHome",
                this.DestroyUIPrefabInstance
                );
        }
    }

    /**
     * お問い合わせ内容選択メッセージを表示
     */
    public void ShowMailMessage() {
        var prefabName = PrefabName.HelpMailPopup.ToString();
        if(this.PartsRootDictionary.ContainsKey(prefabName)) {
            var partsRoot = this.PartsRootDictionary[prefabName];

            partsRoot.SetChildTextId("titleText", "lbl_other_012");
            partsRoot.SetChildTextId("messageText", "lbl_other_013");

            var mailButton = partsRoot.GetButtonComponent("ButtonOk");
            if(mailButton != null) {
                // The OK label is set only when the button exists, but the popup is shown either
                // way.
                partsRoot.SetChildTextId("comitTextOk", "lbl_btn_0026");
                mailButton.OnTapDelegate = TappedButton;
            }

            partsRoot.SetActive(true);
        }
    }
    
    private void TappedButton(GameObject goObj) {
        // The blocker is raised and the back button switched to cancel before the composer opens,
        // so the screen is already in cancel mode when a result comes back.
        EnableScreenBlocker(true);
        SetTopCancelButton();
        FriendInvitationMessage.InitalizeAddressMgr(SCREEN_NAME);

        string to = UserStatus.ManageAddress;
        string uid = UserStatus.UserId;
        // The body leaves blank lines for the user's text, then a separator, the user id and a
        // note asking not to delete it.
        string bodyMessage = "お問い合わせ内容を記入してください。\n\n\n\n\n---------------------------------------------\nあなたのIDは" + uid + "です\n※IDの表示は削除しないでください";
        FriendInvitationMessage.InvitationAppointMessageToAppointAddressMail(to, bodyMessage);
    }

    /// <summary>
    /// Any cancelled address choice opens the cancel window; the address argument is not used.
    /// </summary>
    public void CancellAddress(string address) {
        CreateMailCancelWindow();
    }

    public void FinishSMSResult(string msg) {
        // string.Compare returns 0 only for equal strings, so only an exact match with
        // ResultSuccess() opens the success window; any other message opens the cancel window.
        int ret = string.Compare(msg, FriendInvitationMessage.ResultSuccess());
        if (0 == ret) {
            // SMS送信成功
            CreateMailSuccessWindow();
        } else {
            // SMS送信失敗
            CreateMailCancelWindow();
        }
    }

    public void FinishMailResult(string msg) {
        // Same mapping as FinishSMSResult, applied to mail results.
        int ret = string.Compare(msg, FriendInvitationMessage.ResultSuccess());
        if (0 == ret) {
            // MAIL送信成功
            CreateMailSuccessWindow();
        } else {
            // MAIL送信失敗
            CreateMailCancelWindow();
        }
    }

    public void NotMailSetUp(string address) {
        CreateNotMailSetUpWindow();
    }

    public void CreateMailCancelWindow() {
        this.m_isSuccess = false;
        // A window already in the scene under this name is reused and has its buttons reset
        // instead of being created again, so repeated results do not stack boxes.
        var CreateMailCancelWindow = GameObject.Find("CreateMailCancelWindow");
        if (CreateMailCancelWindow == null) {
            var panel = Toolbox.UIManager.GetPanel("FrontGUI", false);

            this.messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateMailCancelWindow", panel);
            if (this.messageBox != null) {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                // button is a struct local, since its fields are assigned before use; it is copied
                // into the list when added.
                MirabexCommonMessageBox.MirabexMessageButtonState button;

                string message = Toolbox.SystemText.Get("lbl_other_015");

                button.buttonText = "lbl_btn_0010";
                button.buttonTap = this.TappedCancel;
                buttonList.Add(button);

                this.messageBox.SetMessageBoxMessageFromText(message);
                this.messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());
                // Assigning a Vector2 to localPosition keeps x and y and sets z to 0.
                this.messageBox.TransformRoot.transform.localPosition = new Vector2(this.messageBox.TransformRoot.transform.localPosition.x, this.messageBox.TransformRoot.transform.localPosition.y);
            }
        } else {
            this.messageBox = CreateMailCancelWindow.GetComponent<MirabexCommonMessageBox>();
            if (this.messageBox != null) {
                this.messageBox.ButtonReset();
            }
        }
    }

    public void CreateMailSuccessWindow() {
        // Setting the flag here makes a later cancel tap on the back button go to ScreenHome too.
        m_isSuccess = true;
        var CreateMailSuccessWindow = GameObject.Find("CreateMailSuccessWindow");
        if (CreateMailSuccessWindow == null) {
            var panel = Toolbox.UIManager.GetPanel("FrontGUI", false);

            this.messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateMailSuccessWindow", panel);
            if (this.messageBox != null) {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState button;

                string message = Toolbox.SystemText.Get("lbl_other_014");

                button.buttonText = "lbl_btn_0010";
                button.buttonTap = this.TappedSuccess;
                buttonList.Add(button);

                this.messageBox.SetMessageBoxMessageFromText(message);
                this.messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());
                this.messageBox.TransformRoot.transform.localPosition = new Vector2(this.messageBox.TransformRoot.transform.localPosition.x, this.messageBox.TransformRoot.transform.localPosition.y);
            }
        } else {
            this.messageBox = CreateMailSuccessWindow.GetComponent<MirabexCommonMessageBox>();
            if (this.messageBox != null) {
                this.messageBox.ButtonReset();
            }
        }
    }

    public void CreateNotMailSetUpWindow() {
        this.m_isSuccess = false;
        var CreateNotMailSetUpWindow = GameObject.Find("CreateNotMailSetUpWindow");
        if (CreateNotMailSetUpWindow == null) {
            var panel = Toolbox.UIManager.GetPanel("FrontGUI", false);

            this.messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateNotMailSetUpWindow", panel);
            if (this.messageBox != null) {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState button;

                string message = Toolbox.SystemText.Get("lbl_other_016");

                button.buttonText = "lbl_btn_0010";
                // Uses TappedCancel, so closing this window leaves the user on the popup.
                button.buttonTap = this.TappedCancel;
                buttonList.Add(button);

                this.messageBox.SetMessageBoxMessageFromText(message);
                this.messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());
                this.messageBox.TransformRoot.transform.localPosition = new Vector2(this.messageBox.TransformRoot.transform.localPosition.x, this.messageBox.TransformRoot.transform.localPosition.y);
            }
        } else {
            this.messageBox = CreateNotMailSetUpWindow.GetComponent<MirabexCommonMessageBox>();
            if (this.messageBox != null) {
                this.messageBox.ButtonReset();
            }
        }
    }

    private void TappedSuccess(UnityEngine.GameObject obj, MirabexCommonMessageBox msgBox) {
        // Restores the back button and hides the blocker before destroying the box, then moves to
        // ScreenHome with DestroyUIPrefabInstance passed along.
        this.SetTopMenuBackButton();
        this.EnableScreenBlocker(false);
        if (messageBox) { GameObject.Destroy(messageBox.gameObject); }

        Toolbox.UIManager.SetNextScreen(
            "ScreenHome",
            this.DestroyUIPrefabInstance
            );
    }

    private void TappedCancel(UnityEngine.GameObject obj, MirabexCommonMessageBox msgBox) {
        this.SetTopMenuBackButton();
        this.EnableScreenBlocker(false);
        // Returns to the popup state without changing screens; the window method has already
        // cleared m_isSuccess.
        if (messageBox) { GameObject.Destroy(messageBox.gameObject); }
    }

    public void EnableScreenBlocker(bool enable) {
        var prefabName = PrefabName.TapBlocker.ToString();
        // Without a TapBlocker entry this does nothing.
        if (this.PartsRootDictionary.ContainsKey(prefabName)) {
            this.PartsRootDictionary[prefabName].SetActive(enable);
        }
    }
}
