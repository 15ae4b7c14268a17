/*
 * Builds and runs a screen where the player gathers contacts from the device address book, by SMS
 * or by mail, and sends them a friend invitation. FuncInitialize creates the list rows, registers
 * the title bar and starts address selection. Callbacks such as AddInviteListName and
 * AddInviteListAddress then fill two parallel lists, and ShowInviteList redraws the rows from
 * them. The Yes button sends the message and FinishSMSResult or FinishMailResult shows the
 * outcome. While a dialog is open, the title-bar back button is rewired to close it. enableButton
 * gates navigation back to ScreenFriendTop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Mirabex.Data;


/// <summary>
/// Screen controller for the invitation list. It keeps UI parts in PartsRootDictionary, keyed by
/// prefab name, and routes button taps and address-book results through the methods below.
/// </summary>
public class ScreenFriendInvitationList : ScreenControllerBase
{
    private const string SCREEN_NAME = "ScreenFriendInvitationList";
    /// <summary>
    /// Upper bound used when picking contacts and when laying out rows; ShowInviteList scans row
    /// keys 1 through this value.
    /// </summary>
    private const int INVITE_MAX = 20;

    /// <summary>
    /// Row y positions are LIST_START_POSITION - LIST_OFFSET * n for the 1-based row n, so row 1
    /// sits at 60 and row 2 at -80.
    /// </summary>
    private const float LIST_START_POSITION = 200f;
    private const float LIST_END_POSITION = -200f;
    private const float LIST_OFFSET = 140f;
    /// <summary>
    /// Subtracted from the row offset when placing the Yes/No button block, so that block sits 80
    /// units below where one more row would go.
    /// </summary>
    private const float BUTTON_OFFSET = -80f;
    
    public enum PrefabName
    {
        FriendInvitationList,
        FriendInvitationListButton,
        TapBlocker,
    };
    /**
     * @brief      メインで使用するUIのルート
     */
    public enum AttachedPrefabName
    {
        HomeBg,
        HomeTitle,
    };

    public enum SelectedInvitationMenu
    {
        Line,
        SMS,
        Email,
    }

    public MirabexUISlideManager SlideManager;
    /// <summary>
    /// True sends by SMS and false by mail. It is only set when arriving from
    /// ScreenFriendInvitation, otherwise it keeps its default of false.
    /// </summary>
    private bool isSMS;
    /// <summary>
    /// 1-based row number of the entry whose delete button was tapped; TappedErase turns it into a
    /// list index.
    /// </summary>
    private int tappedList;
    private MirabexCommonMessageBox messageBox;
    /// <summary>
    /// Set by CreateAddressSuccessWindow and cleared by the cancel and not-set-up windows;
    /// TappedButtonCancel reads it to decide whether to leave the screen.
    /// </summary>
    private bool m_isSuccess;
    /// <summary>
    /// Gates the title-bar back button. It is false during initialization and while the contact
    /// picker is open, and becomes true once a contact arrives or a dialog is closed.
    /// </summary>
    private bool enableButton;

    /// <summary>
    /// Holds both the list prefabs created here and the screen's attached parts, which are
    /// registered under their config keys such as "HomeTitle".
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /**
     * @brief used at setting up prefabs.
     */
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    /// <summary>
    /// Kept parallel with inviteAddressList: index i in both lists is the same contact and feeds
    /// row i + 1.
    /// </summary>
    private List<string> inviteNameList = new List<string>();
    private List<string> inviteAddressList = new List<string>();


    //====================
    //prefab stup
    //---------------------
    public void SetPrefabInitParams()
    {
        // The "num" entry is passed to CreateUIPrefabInstance along with this prefab;
        // ShowInviteList expects rows under the keys FriendInvitationList_1 to
        // FriendInvitationList_20.
        PartsRootInitInfo.Add(PrefabName.FriendInvitationList, new Dictionary<string, float>() { { "num", INVITE_MAX } });
        PartsRootInitInfo.Add(PrefabName.FriendInvitationListButton, new Dictionary<string, float>() { });
        PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>() { { "depth", 1.0f } });

        // The last entry of the back-screen list is taken as the screen that led here.
        string prevScreen = Toolbox.UIManager.GetBackScreenList()[Toolbox.UIManager.GetBackScreenList().Length - 1];

        // A stored selection of Line matches neither branch, and isSMS then stays as it is.
        if (prevScreen.Equals("ScreenFriendInvitation"))
        {
            if(Mirabex.Data.UserStatus.SelectedInvitationList == (int)SelectedInvitationMenu.SMS)
            {
                isSMS = true;
            }else if (Mirabex.Data.UserStatus.SelectedInvitationList == (int)SelectedInvitationMenu.Email)
            {
                isSMS = false;
            }
        }
    }

    /**
     * @brief      初期化
     * @return     初期化出来たか
     */
    public override bool FuncInitialize()
    {
        // Both flags are reset because the screen object can be initialized again after
        // DestroyUIPrefabInstance.
        m_isSuccess = false;
        enableButton = false;           

        // Must run before the title-bar setup calls below: those look up the HomeTitle entry that
        // SetScreenAttachedPrefabsPartsRoot adds, and CreateUIPrefabInstance sets isSMS through
        // SetPrefabInitParams.
        CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();

        //--------TopMenu Setup
        SetGlobalMenuDelegate();
        SetGlobalSlideMessage();
        SetTopMenuButtonText();
        SetTopMenuBackButton();
        SetTopMenuSwitchButtonVisible();
       
        // The slide manager has to exist before ShowInviteList, which registers rows with it.
        SlideManager = gameObject.AddComponent<MirabexUISlideManager>();

        ShowInviteList();

        // Opens the contact picker right away, using the isSMS value fixed during prefab setup.
        SetAddress();

        return true;
    }
    /**
     *          prefabのインスタンスをとり、PartsRootDictionaryへ登録
     */
    public void CreateUIPrefabInstance()
    {
        //params
        SetPrefabInitParams();

        //keys
        PrefabName[] prefabList = PartsRootInitInfo.Keys.ToArray<PrefabName>();
        // Each key produces one prefab instance by its enum name, and its init parameters come
        // from the matching PartsRootInitInfo entry.
        foreach (PrefabName prefab in prefabList) 
        {
            //loading 
            string prefabName = prefab.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[prefab], PartsRootDictionary, false);
        }
    }


    /// <summary>
    /// Teardown shared by the global menu close button, the back navigation, and the success path
    /// to ScreenFriendTop.
    /// </summary>
    public void DestroyUIPrefabInstance() 
    {
        foreach (var item in PartsRootDictionary) 
        {
            item.Value.DestroyUIObject();            
        }
        // Both dictionaries are replaced so that a later SetPrefabInitParams can Add the same keys
        // again without a duplicate-key exception.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

        // Unity's bool conversion is false for an object that has already been destroyed as well
        // as for null.
        if ((bool)messageBox)
        {
            UnityEngine.Object.Destroy(messageBox.gameObject);
        }

        FriendInvitationMessage.ReleaseAddressBook();
    }

    /// <summary>
    /// Finds the object named "ScreenFriendInvitationList_screen" and, for each entry in its scene
    /// config, finds a descendant named PartsRoot. That manager is initialized and stored under the
    /// entry's key. Entries without a PartsRoot or a manager are skipped.
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        GameObject obj = GameObject.Find(SCREEN_NAME+"_screen");
        if(obj != null)
        {
            GarbezaSceneConfig config = obj.GetComponent<GarbezaSceneConfig>();
            if(config != null)
            {
                foreach (var item in config.objLists)
                {
                    Transform partsRootTransform = GarbezaUIUtility.FindChildRecursively(item.Value.transform, "PartsRoot");
                    if (partsRootTransform)
                    {
                        MirabexUIPartsRootManager mngr = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
                        if (mngr != null)
                        {
                            mngr.StartUpInit(true);
                            // Dictionary.Add throws if a key is already present, so config keys
                            // must not clash with the prefab keys made earlier.
                            PartsRootDictionary.Add(item.Key, mngr);
                        }
                    }
                }
            }
        }
    }
    /**
     * @brief      GlobalMenuの閉じるボタンが押された際の処理を登録
     */
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
        if (globalMenu != null)
        {
            // The close button of the global menu tears down this screen's parts through
            // DestroyUIPrefabInstance.
            globalMenu.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }
    /**
     * @brief      GlobalMenuのスクロールバー右の文章を変更
     */
    public void SetGlobalSlideMessage()
    {
        GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
        if (globalMenu != null)
        {
            globalMenu.SetSlideMenuTextId("friend_scroll_03");
        }
    }
    /// <summary>
    /// Hides the system button and its background on the HomeTitle bar; it does nothing if
    /// HomeTitle was not registered.
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        //TitleBar
        string titleKey = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(titleKey))
        {
            PartsRootDictionary[titleKey].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[titleKey].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /**
     * @brief      TopMenuのボタン文言をセット
     */
    public void SetTopMenuButtonText()
    {
        string titleKey = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(titleKey))
        {
            PartsRootDictionary[titleKey].SetChildText("TitleText", "フレンド申請");
        }
    }
    /**
     * @brief      戻るボタンの設定
     */
    public void SetTopMenuBackButton()
    {
        string titleKey = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(titleKey))
        {
            GarbezaUICommonButton button = PartsRootDictionary[titleKey].GetButtonComponent("BackButton");
            if (button != null)
            {
                // This is the normal handler. SetTopCancelButton swaps it out while a dialog is
                // open, and the dialog handlers put it back.
                button.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // Taps are ignored until enableButton is set, for example while the picker is still open.
        if (!enableButton)
        {
            return;
        }
        Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// Rewires the same BackButton to TappedButtonCancel, so that while a dialog is shown the back
    /// button closes it rather than leaving the screen.
    /// </summary>
    public void SetTopCancelButton()
    {
        string titleKey = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(titleKey))
        {
            GarbezaUICommonButton button = PartsRootDictionary[titleKey].GetButtonComponent("BackButton");
            if (button != null)
            {
                button.OnTapDelegate = TappedButtonCancel;
            }
        }
    }

    /// <summary>
    /// Back-button handler used while a dialog is open. It closes the dialog, restores the normal
    /// back handler and hides the tap blocker. After a success dialog it also moves on to
    /// ScreenFriendTop.
    /// </summary>
    private void TappedButtonCancel(GameObject obj)
    {

        if (messageBox!= null)
        {
            DestroyObject(messageBox.gameObject);
        }

        enableButton = true;
        SetTopMenuBackButton();
        EnableScreenBlocker(false);

        if(m_isSuccess)
            Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// Receives a picked contact's name. It is expected before AddInviteListAddress for the same
    /// contact, because that method may remove this name again.
    /// </summary>
    public void AddInviteListName(string name)
    {
        enableButton = true;
        // The name is appended only while the list holds at most INVITE_MAX entries.
        if (inviteNameList.Count <= INVITE_MAX)
        {
            inviteNameList.Add(name);
        }
    }

    public void AddInviteListAddress(string address)
    {
        // For an address that is already listed, the name just appended by AddInviteListName is
        // removed, so the two lists stay paired and no duplicate row appears.
        if (inviteAddressList.Contains(address))
        {
            int list = inviteNameList.Count - 1;
            if (inviteNameList.Count >= list + 1)
            {
                inviteNameList.RemoveAt(list);
            }
            return;
        }

        if ((!inviteAddressList.Contains(address)) && (inviteAddressList.Count <= INVITE_MAX))
        {
            inviteAddressList.Add(address);
        }
    }


    /// <summary>
    /// The argument is ignored. The slide objects are cleared first so that rows registered by the
    /// previous ShowInviteList are not registered twice.
    /// </summary>
    public void ResetInviteList(string notuse)
    {
        SlideManager.RemoveSlideObject();
        ShowInviteList();
    }

    /// <summary>
    /// Handles a cancelled address pick by showing the cancel dialog with the back button rewired
    /// to close it.
    /// </summary>
    public void CancellAddress(string address)
    {
        SetTopCancelButton();

        CreateAddressCancelWindow();

    }

    /// <summary>
    /// Result callback after the SMS send. A message equal to
    /// FriendInvitationMessage.ResultSuccess() shows the success dialog, and anything else shows
    /// the cancel dialog. FinishMailResult follows the same path.
    /// </summary>
    public void FinishSMSResult(string msg)
    {
        int eq = String.Compare(msg, FriendInvitationMessage.ResultSuccess());
        SetTopCancelButton();
        if (eq == 0)
        {
            CreateAddressSuccessWindow();
        }
        else
        {
            CreateAddressCancelWindow();
        }
    }

    public void FinishMailResult(string msg)
    {
        int eq =String.Compare(msg, FriendInvitationMessage.ResultSuccess());
        SetTopCancelButton();
        if (eq == 0)
        {
            CreateAddressSuccessWindow();
        }
        else
        {
            CreateAddressCancelWindow();
        }
    }

    /// <summary>
    /// The address argument is ignored. The dialog reports that mail is not set up and closes
    /// through TappedFailed.
    /// </summary>
    public void NotMailSetUp(string address)
    {
        CreateNotMailSetUpWindow();
    }

    /// <summary>
    /// Rebuilds the visible list from the two parallel lists, places the Yes/No block under the
    /// last row, and sets up scrolling.
    /// </summary>
    public void ShowInviteList()
    {
        //全非表示
        for (int i = 1; i <= INVITE_MAX; i++)
        {
            // Adding the enum to a string uses its name, giving keys like
            // "FriendInvitationList_1"; every row is hidden first so rows past the current count
            // stay hidden.
            string key = ScreenFriendInvitationList.PrefabName.FriendInvitationList + "_" + i;
            if (PartsRootDictionary.ContainsKey(key))
            {
                PartsRootDictionary[key].SetActive(false);
            }
        }

        //登録処理
        int listCount = 0;
        foreach (string name in inviteNameList)
        {
            listCount += 1;
            // Row n shows inviteNameList[n-1] and inviteAddressList[n-1]. Names past the last
            // created row key are skipped but still counted.
            string key = ScreenFriendInvitationList.PrefabName.FriendInvitationList + "_" + listCount;
            if (PartsRootDictionary.ContainsKey(key))
            {
                // Worked example: for row 3 the y position is 200 - 140 * 3 = -220.
                PartsRootDictionary[key].transform.localPosition = new Vector2(0, LIST_START_POSITION - LIST_OFFSET * listCount);
                //フレンド名
                PartsRootDictionary[key].SetChildText("userNameText", name);

                //メールアドレス登録
                PartsRootDictionary[key].SetChildText("userInfoText", inviteAddressList[listCount - 1]);

                //表示
                PartsRootDictionary[key].SetActive(true);
                SlideManager.SetSlideObject(PartsRootDictionary[key].gameObject);
                GarbezaUICommonButton pButton = PartsRootDictionary[key].GetButtonComponent("ClearButton");
                if (pButton != null)
                {
                    // The row's delete button opens the confirm dialog, which finds out which row
                    // was tapped from the row object's name.
                    pButton.OnTapDelegate = CreateFriendKillWindow;
                }
            }
        }

        string buttonKey = ScreenFriendInvitationList.PrefabName.FriendInvitationListButton.ToString();
        if (PartsRootDictionary.ContainsKey(buttonKey))
        {
            // Worked example: with 2 rows, y = 200 - (140 * 3 - (-80)) = -300, and with no rows it
            // is -20.
            PartsRootDictionary[buttonKey].transform.localPosition = new Vector2(0, LIST_START_POSITION - (LIST_OFFSET * ( listCount + 1) - BUTTON_OFFSET));

            GarbezaUICommonButton pButton = PartsRootDictionary[buttonKey].GetButtonComponent("ButtonYes");
            if (pButton != null)
            {
                pButton.OnTapDelegate = TappedInviteButtonYes;
            }
            GarbezaUICommonButton pButtonNo = PartsRootDictionary[buttonKey].GetButtonComponent("ButtonNo");
            if (pButtonNo != null)
            {
                pButtonNo.OnTapDelegate = TappedInviteButtonNo;
            }
            //決定ボタン登録
            PartsRootDictionary[buttonKey].SetActive(true);
            SlideManager.SetSlideObject(PartsRootDictionary[buttonKey].gameObject);


        }

        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;
        SlideManager.ListStartPosition = LIST_START_POSITION;
        SlideManager.ListEndPosition = LIST_END_POSITION;

        // Scrolling stays off for three rows or fewer and is turned on from four rows.
        if (listCount <= 3)
        {
            SlideManager.canSlide = false;
        }
        else
        {
            SlideManager.canSlide = true;
        }
    }

    private void TappedInviteButtonYes(GameObject obj)
    {

        // Does nothing when no address has been picked.
        if (inviteAddressList.Count >= 1)
        {
            // The blocker stays up until a result dialog button or the cancel handler hides it.
            EnableScreenBlocker(true);

            if (isSMS)
            {
                // Every "%friendID%" in the SMS template text is replaced with the player's friend
                // code before sending; the mail branch does the same with the mail template.
                FriendInvitationMessage.InvitationMessageSMS(Toolbox.SystemText.Get("invitation_message_sms").Replace("%friendID%", Mirabex.Data.UserStatus.FriendCode));
            }
            else
            {
                FriendInvitationMessage.InvitationMessageMail(Toolbox.SystemText.Get("invitation_message_mail").Replace("%friendID%", Mirabex.Data.UserStatus.FriendCode));
            }
        }
    }

    private void TappedInviteButtonNo(GameObject obj)
    {
        enableButton = false;
        // Picking another contact is only offered while fewer than INVITE_MAX (20) addresses are
        // listed, that is up to 19.
        if(inviteAddressList.Count <= (INVITE_MAX-1))
        {
            if (isSMS)
            {
                FriendInvitationMessage.SelectSMSAddress();
            }
            else
            {
                FriendInvitationMessage.SelectMailAddress();
            }
        }
    }


    public void SetAddress()
    {
        enableButton     = false;
        // Passes the name of this screen's root object, the same name
        // SetScreenAttachedPrefabsPartsRoot looks up, before any picker is opened.
        FriendInvitationMessage.InitalizeAddressMgr(SCREEN_NAME + "_screen");
        
        if (isSMS)
        {
            FriendInvitationMessage.SelectSMSAddress();
        }
        else
        {
            FriendInvitationMessage.SelectMailAddress();
        }
    }

    /// <summary>
    /// Confirm dialog for removing a row: the first button closes it through TappedFailed and the
    /// second removes the entry through TappedErase.
    /// </summary>
    public void CreateFriendKillWindow(GameObject obj)
    {
        SetTopCancelButton();
        EnableScreenBlocker(true);

        // The row number is read from the name of the object five parents above the tapped button.
        tappedList = MirabexUIUtility.ExtractObjectNameToInt(obj.transform.parent.parent.parent.parent.parent.gameObject);

        // If a dialog with this name already exists, only its buttons are reset and messageBox is
        // left unchanged.
        GameObject erase = GameObject.Find("CreateFriendKillWindow");
        if (erase == null)
        {
            GameObject frontgui = Toolbox.UIManager.GetPanel("FrontGUI", false);
            messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateFriendKillWindow", frontgui);
            if (messageBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                string message = Toolbox.SystemText.Get("lbl_friend_0004");

                buttonState.buttonText = "lbl_btn_0001";
                buttonState.buttonTap = TappedFailed;
                buttonList.Add(buttonState);

                buttonState.buttonText = "lbl_btn_0000";
                buttonState.buttonTap = TappedErase;
                buttonList.Add(buttonState);

                messageBox.SetMessageBoxMessageFromText(message);
                messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());
                messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y);

                messageBox.SetMessageBoxMessageFromText(message);
                messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());
                messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {

            MirabexCommonMessageBox existingBox = erase.GetComponent<MirabexCommonMessageBox>();
            if (existingBox != null)
            {
                existingBox.ButtonReset();
            }
        }

    }

    /// <summary>
    /// Removes the contact at tappedList from the address manager and from both lists, then
    /// redraws. It closes the dialog either way.
    /// </summary>
    private void TappedErase(GameObject obj,MirabexCommonMessageBox msgBox)
    {
        // tappedList is 1-based while the lists are 0-based, so row 1 maps to index 0.
        int num = tappedList - 1;

        string key = ScreenFriendInvitationList.PrefabName.FriendInvitationList + "_" + tappedList;

        // The row is looked up by key with no ContainsKey check, so the row for tappedList must
        // exist.
        GarbezaUICommonButton pButton = PartsRootDictionary[key].GetButtonComponent("ClearButton");
        if (pButton != null){

            // The address is read before the RemoveAt calls below shift the list.
            FriendInvitationMessage.DeleteIndex(inviteAddressList[num]);
            inviteNameList.RemoveAt(num);
            inviteAddressList.RemoveAt(num);       
            ResetInviteList("");
        }

        if (messageBox)
        {
            UnityEngine.Object.Destroy(messageBox.gameObject);
        }

        enableButton = true;
        SetTopMenuBackButton();
        EnableScreenBlocker(false);
    }

    /// <summary>
    /// Marks the send as successful, so both this dialog's button and the back button lead to
    /// ScreenFriendTop.
    /// </summary>
    public void CreateAddressSuccessWindow()
    {
        m_isSuccess = true;

        // Uses the same object name as the cancel dialog. When one already exists, only its
        // buttons are reset and its message is kept.
        GameObject cancel = GameObject.Find("CreateAddressCancelWindow");
        if (cancel == null)
        {
            GameObject frontgui = Toolbox.UIManager.GetPanel("FrontGUI", false);
            messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateAddressCancelWindow", frontgui);
            if (messageBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                string message = Toolbox.SystemText.Get("lbl_other_014");

                buttonState.buttonText = "lbl_btn_0010";
                buttonState.buttonTap = TappedSuccess;
                buttonList.Add(buttonState);

                messageBox.SetMessageBoxMessageFromText(message);
                messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());

                messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y );
            }
        }
        else
        {
            messageBox = cancel.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }

    /// <summary>
    /// Failure dialog: it clears m_isSuccess, and its single button only closes the dialog through
    /// TappedFailed.
    /// </summary>
    public void CreateAddressCancelWindow()
    {
        m_isSuccess = false;

        GameObject cancel = GameObject.Find("CreateAddressCancelWindow");
        if (cancel == null)
        {
            GameObject frontgui = Toolbox.UIManager.GetPanel("FrontGUI", false);
            messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateAddressCancelWindow", frontgui);
            if (messageBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                string message = Toolbox.SystemText.Get("lbl_other_015");

                buttonState.buttonText = "lbl_btn_0010";
                buttonState.buttonTap = TappedFailed;
                buttonList.Add(buttonState);

                messageBox.SetMessageBoxMessageFromText(message);
                messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());

                messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            messageBox = cancel.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }

    }

    /// <summary>
    /// Same flow as CreateAddressCancelWindow, with its own object name and the mail-not-set-up
    /// message.
    /// </summary>
    public void CreateNotMailSetUpWindow()
    {
        m_isSuccess = false;

        GameObject cancel = GameObject.Find("CreateNotMailSetUpWindow");
        if (cancel == null)
        {
            GameObject frontgui = Toolbox.UIManager.GetPanel("FrontGUI", false);
            messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateNotMailSetUpWindow", frontgui);
            if (messageBox != null)
            {
                List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState buttonState;

                string message = Toolbox.SystemText.Get("lbl_friend_0005");

                buttonState.buttonText = "lbl_btn_0010";
                buttonState.buttonTap = TappedFailed;
                buttonList.Add(buttonState);

                messageBox.SetMessageBoxMessageFromText(message);
                messageBox.SetMessageBoxButtonFromID(buttonList.ToArray());

                messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y );
            }
        }
        else
        {
            messageBox = cancel.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }

    }

    /// <summary>
    /// Button handler for the success dialog. It restores the back button and blocker state,
    /// removes the dialog and navigates away.
    /// </summary>
    private void TappedSuccess(GameObject obj,MirabexCommonMessageBox msgBox)
    {
        enableButton = true;
        SetTopMenuBackButton();
        EnableScreenBlocker(false);

        if ((bool)messageBox)
        {
            UnityEngine.Object.Destroy(messageBox.gameObject);
        }

        // DestroyUIPrefabInstance is passed as the callback so that this screen's parts and the
        // address book are released on the transition.
        Toolbox.UIManager.SetNextScreen("ScreenFriendTop", DestroyUIPrefabInstance, null, false, true);
    }

    /// <summary>
    /// Shared close handler for the failure, not-set-up and delete-confirm dialogs: it re-enables
    /// navigation and stays on this screen.
    /// </summary>
    private void TappedFailed(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        enableButton = true;
        SetTopMenuBackButton();
        EnableScreenBlocker(false);

        if ((bool)messageBox)
        {
            UnityEngine.Object.Destroy(messageBox.gameObject);
        }
    }

    /// <summary>
    /// Shows or hides the TapBlocker part, created with depth 1.0, over the list. It does nothing
    /// if that part is not registered.
    /// </summary>
    public void EnableScreenBlocker(bool enable)
    {
        string money = ScreenFriendInvitationList.PrefabName.TapBlocker.ToString();
        if (PartsRootDictionary.ContainsKey(money))
        {
            PartsRootDictionary[money].SetActive(enable);
        }
    }
   
}
