/*
 * Builds, shows and removes the battle screen's overlay UI: popups, the friendship combo and
 * global status banners, friendly-fire skill icons over each player, a hammer effect, a box for
 * waiting on other players and a shop panel. Most show and hide calls look up a prefab root by its
 * enum name in PartsRootDictionary or ShopPartsRootDictionary, do nothing when the key is absent,
 * and then hand off to ShowPrefab or HidePrefab. Popups raise the screen blocker and set the top
 * cancel button. Closing the news window undoes this after a short coroutine delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;

public partial class ScreenBattle : ScreenControllerBase
{
    /// <summary>
    /// Handles OK on the second news window in two stages. It first detaches the close button's tap
    /// handler so further taps do nothing while the delay runs. After 0.25 seconds it hides the
    /// window and restores the read-me and back buttons, sliding and input.
    /// </summary>
    private void TappedOKButton(GameObject gameObject)
    {
        string key = ShopPrefabName.NewsWindow2.ToString();
        if (ShopPartsRootDictionary.ContainsKey(key))
        {
            GarbezaUICommonButton button = ShopPartsRootDictionary[key].GetButtonComponent("ButtonClose");
            if (button != null)
            {
                button.OnTapDelegate = null;
            }
        }

        StartCoroutine(WaitForCallback(0.25f, () =>
        { 
            // The key is rebuilt and checked again inside the closure, because the dictionary can
            // change during the delay.
            key = ShopPrefabName.NewsWindow2.ToString();
            if (ShopPartsRootDictionary.ContainsKey(key))
            {
                ShopPartsRootDictionary[key].SetActive(false);
            }
            SetReadMeButton();
            SetTopMenuBackButton();
            SetCanSlide(true);
            // Lowers the blocker that CreatePopup and similar flows raise.
            EnableScreenBlocker(false);
        }));
    }

    /// <summary>
    /// Waits the given number of seconds in scaled game time, then runs the callback once. A null
    /// callback just ends the coroutine after the wait.
    /// </summary>
    private IEnumerator WaitForCallback(float second, System.Action callback)
    {
        yield return new WaitForSeconds(second);

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Creates a label as a child of this screen's GameObject, applies all style settings in one
    /// place and returns the label object for the caller to position.
    /// </summary>
    private GameObject CreateLabelObject(string name, string content, Color color, Font font, int size, NGUIText.Alignment alignment, UILabel.Overflow overflow, int labelWidth)
    {
        GameObject ui_Label_App_s = GarbezaUIParts.CreateLabel(gameObject);
        ui_Label_App_s.name = name;
        GarbezaUIText garbezaUIText_App_s = ui_Label_App_s.GetComponent<GarbezaUIText>();
        garbezaUIText_App_s.TextColor = color;
        garbezaUIText_App_s.TruetypeFont = font;
        garbezaUIText_App_s.Size = size;
        garbezaUIText_App_s.Alignment = alignment;
        garbezaUIText_App_s.Overflow = overflow;
        garbezaUIText_App_s.Label.width = labelWidth;
        garbezaUIText_App_s.Text = content;
        //改行時の座標を修正するため上寄せに修正
        garbezaUIText_App_s.Label.pivot = UIWidget.Pivot.Top;
        // MakePixelPerfect runs after the pivot and text are set, so the final size is computed
        // from them.
        garbezaUIText_App_s.Label.MakePixelPerfect();

        GarbezaUIParts pParts = ui_Label_App_s.GetComponent<GarbezaUIParts>();
        // Fixes the label's render queue at 210 instead of letting it be assigned automatically,
        // so its draw order comes from that number.
        pParts.UseSpecialRenderQueue = true;
        pParts.SpecialRenderQueue = 210;

        return ui_Label_App_s;
    }

    /// <summary>
    /// Opens a message box on the FrontGUI panel and stores it in itemBox. A second button is
    /// requested only when callback2 is non-null, so popupButtonText2 without callback2 is ignored.
    /// For example, CreatePopup(title, msg, "OK") gives one button whose tap handler is null.
    /// </summary>
    public void CreatePopup(string popupTitleText, string popupMessageText, string popupButtonText, System.Action<GameObject,MirabexCommonMessageBox> callback = null, string popupButtonText2 = "", System.Action<GameObject,MirabexCommonMessageBox> callback2 = null)
    {
        itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI",false));
        itemBox.SetMessageBoxMessageFromText(popupMessageText);
        itemBox.SetMessageBoxTitleFromText(popupTitleText);
        List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStateList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
        MirabexCommonMessageBox.MirabexMessageButtonState buttonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
        buttonState.buttonText = popupButtonText;
        buttonState.buttonTap = callback;
        buttonStateList.Add(buttonState);

        if (callback2 != null)
        {
            buttonState.buttonText = popupButtonText2;
            buttonState.buttonTap = callback2;
            buttonStateList.Add(buttonState);
        }

        itemBox.SetMessageBoxButtonFromText(buttonStateList.ToArray());

        // The screen blocker stays raised until some handler lowers it, for example
        // TappedOKButton.
        SetTopCancelButton();
        EnableScreenBlocker(true);
        UI.AddObject("TopGUI", itemBox.gameObject, true, true);
    }

    /// <summary>
    /// Writes text into the child named "Text" plus the FriendshipCombo name, i.e.
    /// "TextFriendshipCombo", then shows the combo prefab. If that prefab root was never
    /// registered, nothing happens.
    /// </summary>
    public void ShowFriendComboText(string text)
    {
        string key = PrefabName.BattleFriendComboText.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string partsName = "Text" + TextField.FriendshipCombo.ToString();
            PartsRootDictionary[key].SetChildText(partsName, text);
            ShowPrefab(PrefabName.BattleFriendComboText,0);
        }
    }

    public void HideFriendlyFireSkillIcons()
    {
        HidePrefab(PrefabName.BattleFriendlyFireSkillIcon, 0);
    }

    /// <summary>
    /// Places one skill icon beside each player, choosing the player dictionary by connection mode:
    /// Photon multiplayer first, then Bluetooth, otherwise local controllers. Each branch first
    /// hides every icon part. It then matches the n-th dictionary entry to the part
    /// FriendlyFireSkillIcon_n, counting from 1. Players without a matching part are skipped, and
    /// parts without a player stay hidden.
    /// </summary>
    public void ShowFriendlyFireSkillIcons()
    {
        string key = PrefabName.BattleFriendlyFireSkillIcon.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            //フレンドリーファイア発動後各アイコンに設定する
            if (Toolbox.PhotonConnector.IsMultiplay)
            {
                // 最初にGameObjectをセットアップしておく
                foreach (KeyValuePair<string, GarbezaUIParts> parts in PartsRootDictionary[key].GetUIParts())
                {
                    parts.Value.gameObject.SetActive(false);
                }

                Dictionary<string, NetworkMultiPlayerController> dict = UserDataManager.GetInstance().GetNtMultiControllerDictionary();
                int i = 0;
                foreach (KeyValuePair<string, NetworkMultiPlayerController> pair in dict)
                {
                    // The GetComponent result is used without a check, so every controller in the
                    // dictionary must carry a FriendlyFireSkillController.
                    int skillType = pair.Value.GetComponent<FriendlyFireSkillController>().SkillType;
                    GarbezaUIParts parts = PartsRootDictionary[key].GetUIParts("FriendlyFireSkillIcon_" + (i + 1));
                    if (parts != null)
                    {
                        // Only skill types in the skill data table get an icon. The sprite name is
                        // read from FriendshipComboParamList, so the type must be in that table
                        // too.
                        if (FriendlyFireSkillController.SkillDataList.FriendlySkillDatas.ContainsKey(skillType))
                        {
                            // Projects the player's world position to the screen with the main
                            // game camera, then back to world space with the UI camera, so the
                            // icon lands over the player on the UI layer. z is zeroed to keep the
                            // icon on the UI plane.
                            Vector3 pos = CameraManager.GetInstance().GetCamera(CameraType.Main).GetComponent<Camera>().WorldToScreenPoint(pair.Value.transform.position);
                            Vector3 pos2 = UICamera.mainCamera.ScreenToWorldPoint(pos);
                            pos2.z = 0;
                            parts.transform.position = pos2;
                            // The offset is applied in local units after placement: 90 up and 40
                            // right of the projected point.
                            parts.transform.localPosition += Vector3.up * 90;
                            parts.transform.localPosition += Vector3.right * 40;
                            parts.Sprite.spriteName = Static.FriendshipComboParamList.DataList[skillType].IconSpriteName;
                            parts.gameObject.SetActive(true);
                            // Rewinds the alpha tween before playing it, so the icon fades in from
                            // the start each time the icons are shown.
                            parts.GetComponent<TweenAlpha>().ResetToBeginning();
                            parts.GetComponent<TweenAlpha>().PlayForward();
                        }
                        else
                        {
                            parts.gameObject.SetActive(false);
                        }
                    }
                    // i advances for every player, even one whose slot part is missing, so slot
                    // numbers stay tied to dictionary position.
                    i++;
                }
            }
            else if (Toolbox.BlueToothConnector.IsMultiplay)
            {
                // 最初にGameObjectをセットアップしておく
                foreach (KeyValuePair<string, GarbezaUIParts> parts in PartsRootDictionary[key].GetUIParts())
                {
                    parts.Value.gameObject.SetActive(false);
                }

                Dictionary<string, MultiPlayerController> dict = UserDataManager.GetInstance().GetMultiControllerDictionary();
                int i = 0;
                foreach (KeyValuePair<string, MultiPlayerController> pair in dict)
                {
                    int skillType = pair.Value.GetComponent<FriendlyFireSkillController>().SkillType;
                    GarbezaUIParts parts = PartsRootDictionary[key].GetUIParts("FriendlyFireSkillIcon_" + (i + 1));
                    if (parts != null)
                    {
                        // This branch checks FriendshipComboParamList, the table the sprite name
                        // is read from, instead of the skill data table used by the other two
                        // branches.
                        if (Static.FriendshipComboParamList.DataList.ContainsKey(skillType))
                        {
                            Vector3 pos = CameraManager.GetInstance().GetCamera(CameraType.Main).GetComponent<Camera>().WorldToScreenPoint(pair.Value.transform.position);
                            Vector3 pos2 = UICamera.mainCamera.ScreenToWorldPoint(pos);
                            pos2.z = 0;
                            parts.transform.position = pos2;
                            parts.transform.localPosition += Vector3.up * 90;
                            parts.transform.localPosition += Vector3.right * 40;
                            parts.Sprite.spriteName = Static.FriendshipComboParamList.DataList[skillType].IconSpriteName;
                            parts.gameObject.SetActive(true);
                            parts.GetComponent<TweenAlpha>().ResetToBeginning();
                            parts.GetComponent<TweenAlpha>().PlayForward();
                        }
                        else
                        {
                            parts.gameObject.SetActive(false);
                        }
                    }
                    i++;
                }
            }
            else 
            {
                // 最初にGameObjectをセットアップしておく
                foreach (KeyValuePair<string, GarbezaUIParts> parts in PartsRootDictionary[key].GetUIParts())
                {
                    parts.Value.gameObject.SetActive(false);
                }

                Dictionary<string, PlayerController> dict = UserDataManager.GetInstance().GetControllerDictionary();
                int i = 0;
                foreach (KeyValuePair<string, PlayerController> pair in dict)
                {
                    int skillType = pair.Value.GetComponent<FriendlyFireSkillController>().SkillType;
                    GarbezaUIParts parts = PartsRootDictionary[key].GetUIParts("FriendlyFireSkillIcon_" + (i + 1));
                    if (parts != null)
                    {
                        if (FriendlyFireSkillController.SkillDataList.FriendlySkillDatas.ContainsKey(skillType))
                        {
                            Vector3 pos = CameraManager.GetInstance().GetCamera(CameraType.Main).GetComponent<Camera>().WorldToScreenPoint(pair.Value.transform.position);
                            Vector3 pos2 = UICamera.mainCamera.ScreenToWorldPoint(pos);
                            pos2.z = 0;
                            parts.transform.position = pos2;
                            parts.transform.localPosition += Vector3.up * 90;
                            parts.transform.localPosition += Vector3.right * 40;
                            parts.Sprite.spriteName = Static.FriendshipComboParamList.DataList[skillType].IconSpriteName;
                            parts.gameObject.SetActive(true);
                            parts.GetComponent<TweenAlpha>().ResetToBeginning();
                            parts.GetComponent<TweenAlpha>().PlayForward();
                        }
                        else
                        {
                            parts.gameObject.SetActive(false);
                        }
                    }
                    i++;
                }
            }

            // The root prefab is shown once after all slots are set, even if every slot ended up
            // hidden.
            ShowPrefab(PrefabName.BattleFriendlyFireSkillIcon, 0);
        }
    }

    public void HideFirendComboText()
    {
        HidePrefab(PrefabName.BattleFriendComboText,0);
    }

    /// <summary>
    /// When spriteName is empty, the CutinGlobalStatus sprite is left as it was and the banner is
    /// just shown. Otherwise that part must exist, because the lookup result is used without a null
    /// check.
    /// </summary>
    public void ShowGlobalStatusText(string spriteName)
    {
        string key = PrefabName.BattleGlobalStatusText.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            if(spriteName != string.Empty) {
                string partsName = "CutinGlobalStatus";
                PartsRootDictionary[key].GetUIParts(partsName).GetComponent<UISprite>().spriteName = spriteName;
            }
            ShowPrefab(PrefabName.BattleGlobalStatusText, 0);
        }
    }

    public void HideGlobalStatusText()
    {
        HidePrefab(PrefabName.BattleGlobalStatusText, 0);
    }

	/// <summary>
	/// Loads the HammerEff prefab from Resources and creates an unparented instance at the world
	/// origin. Each call overwrites HammerEffobj, so HideHammerEff can reach only the latest
	/// instance.
	/// </summary>
	public void ShowHammerEff()
	{
		GameObject obj = (GameObject)Resources.Load("UI/PartsPrefabs/HammerEff");
		HammerEffobj = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
	}

	public void HideHammerEff()
	{
		// Destroy is deferred by Unity until the end of the current frame.
		Destroy(HammerEffobj);
	}

    /// <summary>
    /// Creates the waiting box on the first call and returns that same instance while the field
    /// stays non-null.
    /// </summary>
    public MirabexCommonMessageBox ShowWaitOtherMessageBox()
    {
        if (waitOtherMessageBox == null)
        {
            waitOtherMessageBox = MakeWaitOtherMessageBox();
        }

        return waitOtherMessageBox;
    }

    public void HideWaitOtherMessageBox()
    {
        if (waitOtherMessageBox != null)
        {
            DestroyObject(waitOtherMessageBox.gameObject);
        }
    }

    private MirabexCommonMessageBox MakeWaitOtherMessageBox()
    {
        // Built on the SystemGUI panel from the BluetoothError template with a fixed title and
        // message. No buttons are set here.
        var mirabexCommonMessageBox = MirabexCommonMessageBox.CreateCommonMessageBox("BluetoothError", Toolbox.UIManager.GetPanel("SystemGUI", false));
        mirabexCommonMessageBox.SetMessageBoxTitleFromText("開始準備中");
        mirabexCommonMessageBox.SetMessageBoxMessageFromText("他のプレイヤーを待っています");
        return mirabexCommonMessageBox;
    }
    
	/// <summary>
	/// Sets KakinStopButton to the handler used by the top-menu back button, then activates the
	/// KakinStop shop panel. If the button part is missing, the panel is still shown. If the panel
	/// root is not registered, nothing happens.
	/// </summary>
	private void SetKakinStop()
	{
		string key = ShopPrefabName.KakinStop.ToString();
		if (ShopPartsRootDictionary.ContainsKey(key))
		{
            GarbezaUICommonButton button = ShopPartsRootDictionary[key].GetButtonComponent("KakinStopButton");
			if(button != null)
			{
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
			ShopPartsRootDictionary[key].SetActive(true);
		}
	}
}
