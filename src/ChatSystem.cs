/*
 * Runs an in-room text chat over Photon for the multiplayer screens. ChatController looks up the
 * chat UI objects by name and places them for the current screen and resolution. It sends typed
 * text through a word-filter request and an RPC, and rebuilds the visible list from its message
 * buffer every frame. ChatSwitcher checks the current screen and the room's player count each
 * frame and shows or hides the chat object, clearing the shared message list whenever it switches.
 * The static AddMessage reaches the instance through SP, which Awake sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using static Mirabex.Data;

/// <summary>
/// Sending goes through photonView.RPC by method name, which needs the PhotonView on the same
/// object.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class ChatController : Photon.MonoBehaviour
{
    /// <summary>
    /// Holds the formatted lines, oldest first, capped at 30 by AddMessage; ChatSwitcher also
    /// clears it directly.
    /// </summary>
    public List<string> messages = new List<string>();

    UITextList chat;
    UIInput input;
    UIScrollBar scroll;

    UILabel chatLabel;
    UISprite chatBG;

    GameObject scrollBar, chatObj, inputobj;
    GameObject chatBox;
    string chatInput = string.Empty;

    /// <summary>
    /// Set in Awake, so static callers such as AddMessage reach the most recently awakened
    /// instance.
    /// </summary>
    public static ChatController SP;
    void Awake()
    {
        SP = this;
    }
    void Start()
    {
        InitializeChatUI();
        repositionUI();
    }
    /// <summary>
    /// Looks each object up by name only while its field is null, so later calls reuse what was
    /// found. The named objects must exist in the scene when this runs.
    /// </summary>
    void InitializeChatUI()
    {
        if (chatObj == null)
        {
            chatObj = GameObject.Find("ChatWindow");
        }
        if (inputobj == null)
        {
            inputobj = GameObject.Find("ChatInput");
        }
        if (scrollBar == null)
        {
            scrollBar = GameObject.Find("ChatScrol");
        }
        if (chatBox == null)
        {
            chatBox = GameObject.Find("ChatBox");
        }


        if (chat == null)
        {
            chat = chatObj.GetComponent<UITextList>();
        }
        if (input == null)
        {
            input = inputobj.GetComponent<UIInput>();
        }
        if (scroll == null)
        {
            scroll = scrollBar.GetComponent<UIScrollBar>();
        }
        if (chatLabel == null)
        {
            chatLabel = chatBox.GetComponent<UILabel>();
        }
        if (chatBG == null)
        { 
            chatBG = chatBox.GetComponentInChildren<UISprite>();
        }

        // Keeps the input to a single line and starts it unselected.
        input.label.maxLineCount = 1;
        input.isSelected = false;
    }
    /// <summary>
    /// Nulls the cached objects so the next InitializeChatUI finds them again; chatLabel and chatBG
    /// keep their references.
    /// </summary>
    void DeInitializeChatUI()
    {

        chat = null;
        input = null;
        scroll = null;
        chatObj = null;
        inputobj = null;
        scrollBar = null;
        chatBox = null;

    }
    /// <summary>
    /// Places the chat collider, scroll bar, box and input for the current screen name. The recruit
    /// list and battle screens also branch on exact 1440x2368 and 1440x2392 resolutions, and any
    /// other screen leaves positions unchanged.
    /// </summary>
    void repositionUI()
    {
        if (Toolbox.UIManager.ScreenName.Equals("ScreenNtMultiRecruitList"))
        {
            if (Screen.width == 1440 && Screen.height == 2368)
            {
            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, -630f,0);
            scrollBar.transform.localPosition = new Vector3(180, -610, 0);
            chatBox.transform.localPosition = new Vector3(-265f, -630, 0);
            inputobj.transform.localPosition = new Vector3(-49, -665, 0);

            } else if (Screen.width == 1440 && Screen.height == 2392) {

            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, -635f,0);
            scrollBar.transform.localPosition = new Vector3(180,-610,0);
            chatBox.transform.localPosition = new Vector3(-265,-635,0);
            inputobj.transform.localPosition = new Vector3(-49,-665,0);

            }else{
            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, -605f,0);
            scrollBar.transform.localPosition = new Vector3(180, -585, 0);
            chatBox.transform.localPosition = new Vector3(-265f, -605, 0);
            inputobj.transform.localPosition = new Vector3(-49, -655, 0);
            }
        }
        else if (Toolbox.UIManager.ScreenName.Equals("ScreenNetworkMultiSearchList"))
        {
            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, -550f, 0);
            scrollBar.transform.localPosition = new Vector3(180, -530,0);
            chatBox.transform.localPosition = new Vector3(-265f, -550, 0);
            inputobj.transform.localPosition = new Vector3(-49, -630, 0);
            
        } else if (Toolbox.UIManager.ScreenName.Equals("ScreenBattle")){
            if (Screen.width == 1440 && Screen.height == 2368)
            {
            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, 130f,0 );
            scrollBar.transform.localPosition = new Vector3(180,150,0);
            chatBox.transform.localPosition = new Vector3(-265f, 130, 0);
            inputobj.transform.localPosition = new Vector3(-49,-580,0);
            } else if (Screen.width == 1440 && Screen.height == 2392) {
            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, 130f,0 );
            scrollBar.transform.localPosition = new Vector3(180,145,0);
            chatBox.transform.localPosition = new Vector3(-265f, 130, 0);
            inputobj.transform.localPosition = new Vector3(-49,-580, 0);

            }else{
            chatObj.GetComponent<BoxCollider>().center = new Vector3(0, 155f, 0);
            scrollBar.transform.localPosition = new Vector3(180,175,0);
            chatBox.transform.localPosition = new Vector3(-265f, 155, 0);
            inputobj.transform.localPosition = new Vector3(-49,-580,0);
            }

        }
    }
    /// <summary>
    /// Sends only when a room exists with at least two players. The input text is hyphenated first,
    /// and the coroutine sends to all players.
    /// </summary>
    public void UpdateChatWindow()
    {
        if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount > 1)
        {
            chatInput = MirabexStringUtility.Hyphenation(input.value);

            StartCoroutine( SendChat(PhotonTargets.All));
            input.isSelected = false;
        }
    }

    void Update()
    {
        UpdateChatBox();
    }
    /// <summary>
    /// Receives each chat line. The colour tag is picked from which of the first four
    /// PlayerCharacters slots holds the local user's UserId, and if none does the line is not
    /// added. The [RRGGBB]...[-] markup colours the sender name in the label, and scroll is reset
    /// to 0.
    /// </summary>
    [RPC]
    void SendChatMessage(string text, PhotonMessageInfo info)
    {
        if (NetworkMultiPlay.PlayerCharacters[0].UserId == UserStatus.UserId)
        {
            AddMessage("[FF0000][" + info.sender.name + "][-] " + text);
        }
        else if (NetworkMultiPlay.PlayerCharacters[1].UserId == UserStatus.UserId)
        {
            AddMessage("[FFFF00][" + info.sender.name + "][-] " + text);
        }
        else if (NetworkMultiPlay.PlayerCharacters[2].UserId == UserStatus.UserId)
        {
            AddMessage("[008000][" + info.sender.name + "][-] " + text);
        }
        else if (NetworkMultiPlay.PlayerCharacters[3].UserId == UserStatus.UserId)
        {
            AddMessage("[0000FF][" + info.sender.name + "][-] " + text);
        }
        scroll.value = 0;
    }

    /// <summary>
    /// With text pending, asks the NetworkManager, when one exists, for NG-word replacement of
    /// chatInput and waits for that request. It then broadcasts UserStatus.ChatString rather than
    /// chatInput itself. Afterwards the input and the UITextList are cleared, and UpdateChatBox
    /// refills the list on the next frame.
    /// </summary>
    IEnumerator SendChat(PhotonTargets target)
    {
        if (chatInput != string.Empty)
        {
            // NGChatのブロック処理を行う
            if (Toolbox.NetworkManager)
            {
                Toolbox.NetworkManager.Setup(
                    NetworkManager.Type.ReplaceNGWord
                    , true
                    );
                Toolbox.NetworkManager.SetParam_ChatWord(chatInput);

                yield return Toolbox.NetworkManager.StartCoroutine(
                    Toolbox.NetworkManager.Connect(
                    null
                    )
                    );
            }

            photonView.RPC("SendChatMessage", target, UserStatus.ChatString);
            chatInput = string.Empty;
            input.value = string.Empty;
            chat.Clear();
        }
    }
    /// <summary>
    /// Private-message overload: prefixes "[PM] " and sends chatInput straight to one player,
    /// without the NG-word step.
    /// </summary>
    void SendChat(PhotonPlayer target)
    {
        if (chatInput != string.Empty)
        {
            chatInput = "[PM] " + chatInput;
            photonView.RPC("SendChatMessage", target, chatInput);
            chatInput = string.Empty;
            input.value = string.Empty;
        }
    }

    public void EnableInput(bool state)
    {
        if (input != null)
        {
            input.enabled = state;
        }
    }

    /// <summary>
    /// Appends through SP and drops the oldest line once there are more than 30, so at most 30
    /// remain; for example, the 31st message removes message 1.
    /// </summary>
    public static void AddMessage(string text)
    {
        SP.messages.Add(text);
        if (SP.messages.Count > 30)
        {
            SP.messages.RemoveAt(0);
        }
    }

    /// <summary>
    /// Runs every frame: clears the list, empties the buffer when the room has one player or fewer,
    /// then adds messages from newest to oldest. A null room skips the emptying.
    /// </summary>
    void UpdateChatBox()
    {
        if (chat != null)
        {
            chat.Clear();
        }

        if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount <= 1)
        {
            messages.Clear();
        }

        for (int i = messages.Count - 1; i >= 0; i--)
        {
            chat.Add(messages[i]);
        }
    }

    void OnEnable()
    {
        InitializeChatUI();
        AssignPlayername();
        if (chat != null)
        {
            chat.Clear();
        }
        messages.Clear();
        if (chatInput != null)
        {
            chatInput = string.Empty;
        }
        if (input != null)
        {
            input.enabled = true;
            input.value = string.Empty;
            input.isSelected = false;
        }

        repositionUI();
        UIInput.DisableInput();
    }

    void OnDisable()
    {
        if (chat != null)
        {
            chat.Clear();
        }
        messages.Clear();
        chatInput = string.Empty;
        if (input != null)
        {
            input.value = string.Empty;
            input.isSelected = false;
            input.enabled = false;
        }
        UIInput.DisableInput();
    }

    /// <summary>
    /// Prefers the user name and falls back to the user ID; when both are null or empty, the Photon
    /// name is left as it was.
    /// </summary>
    void AssignPlayername()
    {
        if (!string.IsNullOrEmpty(UserStatus.UserName))
        {
            PhotonNetwork.playerName = UserStatus.UserName;
        }
        else if (!string.IsNullOrEmpty(UserStatus.UserId))
        {
            PhotonNetwork.playerName = UserStatus.UserId;
        }
    }
}
/// <summary>
/// Shows or hides chatObject by screen and room size; chatObject and controller must be assigned
/// before Update runs.
/// </summary>
public class ChatSwitcher : UIInput
{
    public GameObject chatObject;
	public ChatController controller;

    /// <summary>
    /// A shared flag that is set outside this class. While it is true, the two list screens skip
    /// the toggle, and reaching ScreenBattle clears it.
    /// </summary>
    public static bool screenTransition = false;
    // Update is called once per frame
    void Update()
    {
        if ((Toolbox.UIManager.ScreenName.Equals("ScreenNetworkMultiSearchList") || Toolbox.UIManager.ScreenName.Equals("ScreenNtMultiRecruitList"))
            && !screenTransition)
        {
            UpdateChatBox();
        }
        else if (Toolbox.UIManager.ScreenName.Equals("ScreenBattle"))
        {

            UpdateChatBox();
            if (screenTransition)
            {
                screenTransition = false;
            }

        }
        else
        {
        
                    // On any other screen, an active chat is shut down: messages cleared, input
                    // deselected and disabled, object hidden.
                    if (chatObject.activeSelf)
                   {
                       controller.messages.Clear();
                       OnSelect(false);
                       controller.EnableInput(false);
                       chatObject.SetActive(false);
                   }
        }
    }
     /// <summary>
     /// Turns chat on when it is hidden and the room has more than one player, and off when it is
     /// shown and the room is gone or down to one player; each switch clears the controller's
     /// messages.
     /// </summary>
     void UpdateChatBox()
    {

        if (!chatObject.activeSelf && (PhotonNetwork.room != null && PhotonNetwork.room.playerCount > 1))
        {

            chatObject.SetActive(true);
            controller.messages.Clear();
            controller.EnableInput(true);
        }
        else
        {
            if (chatObject.activeSelf)
            {
                if (PhotonNetwork.room == null || PhotonNetwork.room.playerCount <= 1)
                {
                    controller.messages.Clear();
                    OnSelect(false);
                    controller.EnableInput(false);
                    chatObject.SetActive(false);
                }
            }
        }
    }
}
