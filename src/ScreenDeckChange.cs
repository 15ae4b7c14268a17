/*
 * Runs a deck-editing screen made of up to five horizontally sliding deck pages and one shared
 * status panel, all reached through PartsRootDictionary by name keys such as "DeckChange_3" or
 * "DeckChangeStatic". FuncInitialize first builds and collects the parts roots, then wires the
 * buttons, positions the pages around the deck in use and fills each page with its three slot
 * characters. FuncExec then moves the page marker, recomputes the selected deck's total HP and
 * per-attribute attack, and writes UsingDeckId whenever the slide selection changes. The back
 * button, global menu, deck icon taps and decide button all leave through DestroyUIPrefabInstance,
 * which tears the UI down and sends a deck save when UsingDeckId differs from the deck in use on
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary> デッキ編成画面制御クラス </summary>
public class ScreenDeckChange : ScreenControllerBase 
{
	#region 定数

	/// <summary>状態値ゲージの規定の最大幅</summary>
	public const float EXP_GAUGE_FRAME = 99.0f;

	/// <summary>スタミナゲージの規定の最大幅</summary>
	public const float STAMINA_GAUGE_FRAME = 99.0f;
    /// <summary>
    /// Number of deck pages, numbered 1 to DECK_NUM. ShowDeck and SetDeckIconButton loop over this
    /// range, the same count as the "num" value of 5 in SetPrefabInitParams.
    /// </summary>
    public const int DECK_NUM = 5;


    public const float BOTTOM_TEXT_SLIDE_SPEED = 1.0f;

	#endregion//定数

    #region 列挙子
    /// <summary>
    /// Each name's ToString() is the PartsRootDictionary key under which
    /// SetScreenAttachedPrefabsPartsRoot registers that scene-attached parts root, taken from the
    /// scene config's keys.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg = 0,		// 背景画像					
        HomeTitle,
        DeckChangeStatic
    }

    /// <summary>
    /// 初期化で作成したPrefabに与える名前
    /// </summary>
    public enum PrefabName 
    {
         /// <summary>
         /// ToString() gives the key prefix for the deck pages, which are looked up as
         /// "DeckChange_1" through "DeckChange_5".
         /// </summary>
         DeckChange = 0, 
    };

    #endregion // 列挙子

    #region メンバ変数

    /// <summary>
    /// 初期化で作成したPrefabを管理する辞書
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Per-prefab creation parameters, filled by SetPrefabInitParams and read by
    /// CreateUIPrefabInstance. Teardown resets it to empty, so the next initialization can add the
    /// same key again.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    /// <summary>
    /// Static, so it is shared by every instance of this screen. It maps "charaIcon" + deck number
    /// + slot number to the icon created for that slot, which lets ChangeCardIconGraphic find and
    /// destroy the previous icon before it places a new one.
    /// </summary>
    private static Dictionary<string, MirabexBundleIconSprite> IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();
    /// <summary>
    /// Set to true only from the fade-in completion callback in FuncInitialize; IsInit exposes it.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Created in SetSlideObject. Its selectedObjectNum is the 1-based number of the deck page in
    /// view, and the code subtracts one from it to index DeckList.
    /// </summary>
    public MirabexUISlideManager SlideManager;
    /// <summary>
    /// Selection seen on the previous FuncExec, used to detect a slide to another page.
    /// </summary>
    public int beforeSelectedDeckNum = 0;
    /// <summary>
    /// UsingDeckId captured in FuncInitialize. DestroyUIPrefabInstance saves only when UsingDeckId
    /// no longer equals this value.
    /// </summary>
    public int startSelectedDeckNum = 0;

    /// <summary>
    /// Scratch accumulators for attack per attribute. Both SetDeckCharacterData and
    /// SetSelectedDeckTotalStatusText reset them to zero and fill them through SetAttributeAttack,
    /// so their values describe only the deck computed last.
    /// </summary>
    public int redTotal = 0;
    public int blueTotal = 0;
    public int greenTotal = 0;
    public int purpleTotal = 0;
    public int yellowTotal = 0;

	#endregion // メンバ変数

    /// <summary>
    /// Registers the single DeckChange prefab with "loop" 0 and "num" 5. Dictionary.Add throws if
    /// the key is already present, so this must not run twice unless DestroyUIPrefabInstance has
    /// replaced PartsRootInitInfo in between.
    /// </summary>
    public void SetPrefabInitParams()
    {
        PartsRootInitInfo.Add(PrefabName.DeckChange, new Dictionary<string, float>(){
            {"loop",0.0f},
            {"num",5.0f},
    	});
    }

    /// <summary> 自動フェードイン・自動スライドイン </summary>
    public override bool FuncInitialize()
    {
        // Auto fade-in is turned on, but the fade itself is started explicitly at the end of this
        // method with a callback. Auto slide-in stays off.
        m_isAutoFadeIn = true;
		m_isAutoSlideIn = false;
        ScreenSlideManager.IsStartingInit = false;
        
	    // コンポーネント作成
        CreateUIPrefabInstance();
        // Both collection steps must come before every later call, since all of those calls look
        // parts roots up in PartsRootDictionary and silently skip any key that is missing.
        SetScreenAttachedPrefabsPartsRoot();

        SetGlobalMenuDelegate();
        // Captured before the slide manager exists or any selection change happens, so it records
        // the deck in use on entry.
        startSelectedDeckNum = Mirabex.Data.UserStatus.UsingDeckId;
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();
        SetTopMenuButtonText();

        SetBottomMenuSlideTextVisibleState();
        SetDeckResetButton();

        // SetSlideObject creates SlideManager, which ShowDeck and every step after it dereference.
        SetSlideObject();
        ShowDeck();

        // Fills every deck page and creates the character icons. SetDeckIconButton then wires the
        // three icon buttons on each page.
        SetUserDeck();
        SetDeckIconButton();

        // 現在編成されているデッキの番号を記憶しておく
        beforeSelectedDeckNum = SlideManager.selectedObjectNum;

        // Fades in from black over 0.3 seconds. IsInit returns true only once the fade has
        // finished.
        UI.FadeIn(0.3f, Color.black, "FadeGUI", delegate { this.isInit = true; });

        return true;
    }

    public bool IsInit()
    {
        return this.isInit;
    }

    /// <summary>
    /// UIのPrefabの作成
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        // Fills PartsRootInitInfo first. Each entry's enum name is then passed to the utility
        // together with PartsRootDictionary, which the later "DeckChange_n" lookups rely on.
        SetPrefabInitParams();

        // ToArray takes a snapshot of the keys before the loop starts.
        foreach (var name in PartsRootInitInfo.Keys.ToArray())
        {
            MirabexUIUtility.CreateUIPrefabInstance(name.ToString(), this.PartsRootInitInfo[name], this.PartsRootDictionary, false);
        }
    }

    /// <summary>
    /// UIのPrefabの削除
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        // Runs when leaving by the back button, the global menu, a deck icon tap or the decide
        // button. Sliding is stopped first so the selection cannot change while the parts are
        // destroyed.
        SlideManager.canSlide = false;
        Mirabex.Data.UserStatus.IsSelectQuestEvent = false;

        // 全てのPrefabを削除
        foreach (var rootManager in this.PartsRootDictionary)
        {
            rootManager.Value.DestroyUIObject();
        }
        //各Dictionaryを初期化
        this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        IconDictionary = new Dictionary<string, MirabexBundleIconSprite>();
        GlobalMenuFactory global = GlobalMenuFactory.instance;
        if (global != null)
        {
            // Shows again the bottom slide text that SetBottomMenuSlideTextVisibleState hid during
            // initialization.
            global.SetSlideTextFieldVisibleState(true);
        }

        CharacterInfomationFactory info = CharacterInfomationFactory.instance;
        if (info != null)
        {
            // Detaches SetSlideEnableForDelegate, which a long press may have set, so the popup no
            // longer calls back into this screen.
            info.FinishDelegate = null;
        }

        // UsingDeckId changes in FuncExec on every slide and in the decide and icon-tap handlers;
        // if it still equals the deck in use on entry, nothing is sent. Example: entering on deck
        // 2 and sliding to deck 4 makes UsingDeckId 4, so deck 4's three slot ids are saved.
        if (Mirabex.Data.UserStatus.UsingDeckId != this.startSelectedDeckNum)
        {
            // selectedObjectNum is the 1-based deck number, so DeckList is indexed with it minus
            // one: deck 4 is DeckList[3].
            DeckId num = (DeckId)this.SlideManager.selectedObjectNum;

            // The loading indicator is disabled for the request and re-enabled in the completion
            // callback, whatever end code comes back.
            Toolbox.NowLoadingManager.SetEnableNowLoading(false);
            Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
            Toolbox.NetworkManager.SetParam_SaveDeck(num, Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId1, Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId2, Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId3);
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
            {
                Toolbox.NowLoadingManager.SetEnableNowLoading(true);
            }));
        }
    }

    /// <summary>
    /// 取得したPartsRootのうち、シーンで必要なPartsRootを指定
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // Looks for the scene root by a fixed name. If the root or its GarbezaSceneConfig is
        // missing, nothing is registered, and every later lookup by AttachedPrefabName finds no
        // key.
        GameObject rootObj = GameObject.Find("ScreenDeckChange_screen");
        if (rootObj != null)
        {
            GarbezaSceneConfig sceneConfig = rootObj.GetComponent<GarbezaSceneConfig>();
            if (sceneConfig != null)
            {
                Dictionary<string, GameObject> obj = sceneConfig.objLists;
                foreach (KeyValuePair<string, GameObject> pair in obj)
                {
                    // Each configured object is searched recursively for a child named
                    // "PartsRoot". Entries without such a child, or without a
                    // MirabexUIPartsRootManager on it, are skipped.
                    Transform tr = GarbezaUIUtility.FindChildRecursively(pair.Value.transform, "PartsRoot");
                    if (tr != null)
                    {
                        MirabexUIPartsRootManager manager = tr.GetComponent<MirabexUIPartsRootManager>();

                        if (manager != null)
                        {
                            manager.StartUpInit(true);
                            // Registered under the config's key, which is what the
                            // AttachedPrefabName lookups match. Dictionary.Add throws if that key
                            // is already present.
                            this.PartsRootDictionary.Add(pair.Key, manager);
                        }
                    }
                }
            }
        }
    }

    /// <summary> グローバルメニューにデリゲートを設定する </summary>
    public void SetGlobalMenuDelegate()
    {
        GlobalMenuFactory global = GlobalMenuFactory.instance;
        if (global != null)
        {
            // Any tap on a global menu button tears this screen down first, including the deck
            // save that may follow.
            global.ButtonTappedDelegate = DestroyUIPrefabInstance;
        }
    }
    
    /// <summary> 指定したPrefabを表示状態にする </summary>
    public void ShowPrefab(PrefabName name, int PrefabNumber = 0)
    {
        // The key is the enum name, with "_" and the number appended when the number is positive:
        // DeckChange with 2 gives "DeckChange_2", and with 0 gives "DeckChange". Unknown keys are
        // ignored.
        string suffixName = name.ToString();

        if (0 < PrefabNumber)
        {
            suffixName = suffixName + "_" + PrefabNumber.ToString();;
        }

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            this.PartsRootDictionary[suffixName].SetActive(true);
            this.PartsRootDictionary[suffixName].PlaySpritesAnimation(false);
        }
    }

    /// <summary> 指定したPrefabを非表示状態にする </summary>
    public void HidePrefab(PrefabName name, int PrefabNumber = 0)
    {
        // Builds the key the same way as ShowPrefab, but only deactivates the root and leaves its
        // animation alone.
        string suffixName = name.ToString();

        if (0 < PrefabNumber)
        {
            suffixName = suffixName + "_" + PrefabNumber.ToString(); ;
        }

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            this.PartsRootDictionary[suffixName].SetActive(false);
        }
    }

    /// <summary>
    /// Each call adds a new MirabexUISlideManager component to this object. Deck pages are
    /// registered in order 1 to 5, and any page whose key is missing is skipped.
    /// </summary>
    public void SetSlideObject()
    {
        SlideManager = this.gameObject.AddComponent<MirabexUISlideManager>();
        for (int i = 1; i <= 5; i++)
        {
            string suffixName = PrefabName.DeckChange + "_" + i.ToString();

            if (this.PartsRootDictionary.ContainsKey(suffixName))
            {
                SlideManager.SetSlideObject(this.PartsRootDictionary[suffixName].gameObject);
            }
        }
        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.HorizontalFixed;
    }

    /// <summary>
    /// Hides the system button and its background on the title bar, leaving the back button that
    /// SetTopMenuBackButton wires.
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        string suffixName = AttachedPrefabName.HomeTitle.ToString();

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("SystemButton", false);
            this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /// <summary>
    /// The title is set from a text id rather than from a literal string.
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string suffixName = AttachedPrefabName.HomeTitle.ToString();

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            this.PartsRootDictionary[suffixName].SetChildTextId("TitleText", "screen_deckchange_01");
        }
    }

	/// <summary> メニューバーの戻るボタンにデリゲートを設定する </summary>
	public void SetTopMenuBackButton()
	{
        string suffixName = AttachedPrefabName.HomeTitle.ToString();

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            GarbezaUICommonButton btn = this.PartsRootDictionary[suffixName].GetButtonComponent("BackButton");
            if (btn != null)
            {
                // The back button leads to ScreenBoxMenu, with DestroyUIPrefabInstance passed
                // along with the screen change.
                btn.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
        
    }

    /// <summary> トップメニューの戻るボタンが押された </summary>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        //メニュー画面に遷移
        Toolbox.UIManager.SetNextScreen("ScreenBoxMenu", DestroyUIPrefabInstance);
    }

    /// <summary> カード決定ボタンが押された </summary>
    public void TappedDeckDecideButton(GameObject gameObject)
    {
        // 選択されたデッキを現在使用中のデッキとして保存する
        Mirabex.Data.UserStatus.UsingDeckId = this.SlideManager.selectedObjectNum;
        //戻り時にサーバーに現在のデッキIDを保存して戻る
        DestroyUIPrefabInstance();
        // UsingDeckId was set before the teardown, so DestroyUIPrefabInstance saves the chosen
        // deck if it differs from the entry deck, and only after that is the Battle scene loaded.
        Toolbox.SceneManager.ChangeScene("Battle");
    }

    public void TappedProvisionButton(GameObject gameObject)
    {
    }

    public void TappedPasswordButton(GameObject gameObject)
    {
    }

    /// <summary>
    /// Refreshes every deck in DeckList. Each DeckId is cast to int to build that deck's page key.
    /// </summary>
    public void SetUserDeck()
    {
        Deck[] deckList = Mirabex.Data.UserDeck.DeckList;
        foreach (Deck deck in deckList)
        {
            SetDeckCharacterData((int)deck.DeckId);
        }
    }

    /// <summary>
    /// Fills one deck page. For each slot it swaps the icon and writes luck, skill turn and skill
    /// name, or blanks those texts when the slot is empty. It also writes total HP and attribute
    /// attack into the shared DeckChangeStatic panel, so after SetUserDeck that panel shows the
    /// deck processed last until FuncExec recomputes it for the selected deck.
    /// </summary>
    public void SetDeckCharacterData(int deckId)
    {
        string suffixName = PrefabName.DeckChange + "_" + deckId;

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            int totalHP = 0;

            this.redTotal = 0;
            this.blueTotal = 0;
            this.greenTotal = 0;
            this.purpleTotal = 0;
            this.yellowTotal = 0;
            // The friend-selection objects stay visible only on deck 1; every other deck hides
            // them.
            if (1 < deckId)
            {
                this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("friendSelect", false);
                this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("friendSelectText", false);
            }
            this.PartsRootDictionary[suffixName].SetChildTextId("friendSelectText", "screen_deckchange_12");

            int char1 = Mirabex.Data.UserDeck.get((DeckId)deckId).SlotId1;
            Character charadata1 = Mirabex.Data.UserCharacter.getSlotId(char1);

            // Called even with a null character, so an icon left from a previous fill is still
            // removed.
            ChangeCardIconGraphic(deckId, 1, charadata1);

            if (charadata1 != null)
            {
                // HP and attack each add the base value and the bonus. For example, HitPoint 500
                // with bonus 50 adds 550 to totalHP, while the attack sum goes to the total for
                // the character's attribute from the static parameter list.
                totalHP += (charadata1.HitPoint + charadata1.HitPointBonusPoint);
                SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata1.CharaId].AttributeId, charadata1.AttackPoint + charadata1.AttackBonusPoint);

                // The format strings come from system text ids. Luck shows base plus bonus, while
                // skill turn and skill name come from the static parameter entry for the
                // character's CharaId.
                this.PartsRootDictionary[suffixName].SetChildText("Luck1", string.Format(Toolbox.SystemText.Get("screen_deckchange_02"), charadata1.LuckPoint + charadata1.LuckBonusPoint));
                this.PartsRootDictionary[suffixName].SetChildText("SSturn1", string.Format(Toolbox.SystemText.Get("screen_deckchange_03"), Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata1.CharaId].SkillTurn));
                this.PartsRootDictionary[suffixName].SetChildText("SsName1", Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata1.CharaId].SkillName);
                this.PartsRootDictionary[suffixName].SetChildTextId("SsText1", "screen_deckchange_11");
            }
            else
            {
                this.PartsRootDictionary[suffixName].SetChildText("Luck1", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SSturn1", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SsName1", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SsText1", string.Empty);
            }

            int char2 = Mirabex.Data.UserDeck.get((DeckId)deckId).SlotId2;
            Character charadata2 = Mirabex.Data.UserCharacter.getSlotId(char2);

            ChangeCardIconGraphic(deckId, 2, charadata2);

            if (charadata2 != null)
            {
                totalHP += (charadata2.HitPoint + charadata2.HitPointBonusPoint);
                SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata2.CharaId].AttributeId, charadata2.AttackPoint + charadata2.AttackBonusPoint);

                this.PartsRootDictionary[suffixName].SetChildText("Luck2", string.Format(Toolbox.SystemText.Get("screen_deckchange_02"), charadata2.LuckPoint + charadata2.LuckBonusPoint));
                this.PartsRootDictionary[suffixName].SetChildText("SSturn2", string.Format(Toolbox.SystemText.Get("screen_deckchange_03"), Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata2.CharaId].SkillTurn));
                this.PartsRootDictionary[suffixName].SetChildText("SsName2", Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata2.CharaId].SkillName);
                this.PartsRootDictionary[suffixName].SetChildTextId("SsText2", "screen_deckchange_11");
            }
            else
            {
                this.PartsRootDictionary[suffixName].SetChildText("Luck2", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SSturn2", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SsName2", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SsText2", string.Empty);
            }

            int char3 = Mirabex.Data.UserDeck.get((DeckId)deckId).SlotId3;
            Character charadata3 = Mirabex.Data.UserCharacter.getSlotId(char3);

            ChangeCardIconGraphic(deckId, 3, charadata3);

            if (charadata3 != null)
            {
                totalHP += charadata3.HitPoint + charadata3.HitPointBonusPoint;
                SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata3.CharaId].AttributeId, charadata3.AttackPoint + charadata3.AttackBonusPoint);

                this.PartsRootDictionary[suffixName].SetChildText("Luck3", string.Format(Toolbox.SystemText.Get("screen_deckchange_02"), charadata3.LuckPoint + charadata3.LuckBonusPoint));
                this.PartsRootDictionary[suffixName].SetChildText("SSturn3", string.Format(Toolbox.SystemText.Get("screen_deckchange_03"), Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata3.CharaId].SkillTurn));
                this.PartsRootDictionary[suffixName].SetChildText("SsName3", Mirabex.Data.Static.CharacterParamList.List[(CharaId)charadata3.CharaId].SkillName);
                this.PartsRootDictionary[suffixName].SetChildTextId("SsText3", "screen_deckchange_11");
            }
            else
            {
                this.PartsRootDictionary[suffixName].SetChildText("Luck3", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SSturn3", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SsName3", string.Empty);
                this.PartsRootDictionary[suffixName].SetChildText("SsText3", string.Empty);
            }

            // From here on, suffixName points at the shared status panel rather than at the deck
            // page.
            suffixName = AttachedPrefabName.DeckChangeStatic.ToString();
            // Totals are written only if at least one slot holds a character; a deck with no
            // characters hides all three status icons instead.
            if (charadata1 != null || charadata2 != null || charadata3 != null)
            {
                this.PartsRootDictionary[suffixName].SetChildText("TotalHP", string.Format(Toolbox.SystemText.Get("screen_deckchange_04"), totalHP));
                int tempcount = 0;
                // Attributes with positive totals fill numbered slots in a fixed order: red, blue,
                // green, purple, yellow. With red 300, green 120 and nothing else, red goes to
                // slot 1 and green to slot 2.
                if (0 < this.redTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.redTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.red);
                }
                if (0 < this.blueTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.blueTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.blue);
                }
                if (0 < this.greenTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.greenTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.green);
                }
                if (0 < this.purpleTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.purpleTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.purple);
                }
                if (0 < this.yellowTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.yellowTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.yellow);
                }

                // 表示する属性がないときに、使わないのを非表示にする
                if (tempcount < 3)
                {
                    // Continuing that example, tempcount is 2, so only DeckStatusIcon3 is hidden.
                    // This method leaves the attack texts untouched.
                    for (int count = (tempcount + 1); count <= 3; count++)
                    {
                        this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusIcon" + count, false);
                    }
                }
            }
            else
            {
                for (int count = 1; count <= 3; count++)
                {
                    this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusIcon" + count, false);
                }
            }
        }
    }

    /// <summary> 属性を指定すると表示すべき属性攻撃力が表示されます </summary>
    public void SetAttributeAttack(AttributeId attribute,int attackPoint)
    {
        // Adds to the matching field; any other attribute value counts toward no total.
        switch (attribute)
        {
            case AttributeId.red:
                this.redTotal += attackPoint;
                break;
            case AttributeId.blue:
                this.blueTotal += attackPoint;
                break;
            case AttributeId.green:
                this.greenTotal += attackPoint;
                break;
            case AttributeId.purple:
                this.purpleTotal += attackPoint;
                break;
            case AttributeId.yellow:
                this.yellowTotal += attackPoint;
                break;
            default:
                break;
        }
    }

    /// <summary> 属性を指定すると属性ごとの.アセット名を教えてくれる </summary>
    public string ChooseAttributeSprite(AttributeId attribute)
    {
        // Maps red through yellow to "deck_color_1" through "deck_color_5". Any other attribute
        // returns "deck_color_" with no number.
        string spritename = "deck_color_";
        switch (attribute)
        {
            case AttributeId.red:
                spritename += "1";
                break;
            case AttributeId.blue:
                spritename += "2";
                break;
            case AttributeId.green:
                spritename += "3";
                break;
            case AttributeId.purple:
                spritename += "4";
                break;
            case AttributeId.yellow:
                spritename += "5";
                break;
            default:
                break;
        }
        return spritename;
    }

    /// <summary> カードアイコンをキャラに合ったものに貼り替える </summary>
    public void ChangeCardIconGraphic(int deckId,int slotId,Character chara)
    {
        // Nothing happens unless the deck page exists. The slot's DeckCharacterIcon part supplies
        // the position and scale for the new icon.
        string suffixName = PrefabName.DeckChange + "_" + deckId;
        
        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            GarbezaUIParts parts = this.PartsRootDictionary[suffixName].GetUIParts("DeckCharacterIcon" + slotId);

            // 古いキャラのアイコンを削除
            if (IconDictionary.ContainsKey("charaIcon" + deckId + slotId))
            {
                // The key joins the deck and slot numbers, so deck 2 slot 3 gives "charaIcon23".
                // When the stored icon is non-null, its entry is removed and its object destroyed
                // before any replacement is created.
                MirabexBundleIconSprite tobeRemoved = IconDictionary["charaIcon" + deckId + slotId];

                if (tobeRemoved != null)
                {
                    GameObject iconObj = tobeRemoved.gameObject;
                    IconDictionary.Remove("charaIcon" + deckId + slotId);
                    UnityEngine.Object.Destroy(iconObj);
                }
            }

            // 新しいキャラのアイコンを配置
            if (chara != null)
            {
                // A new child of the deck page holds the icon, named with the same key that
                // IconDictionary uses.
                GameObject pictureObj = GarbezaUIUtility.AddChild(this.PartsRootDictionary[suffixName].gameObject, null);
                pictureObj.name = "charaIcon" + deckId + slotId;
                // Keeps the part's x and y but sets z to -30 minus the deck number, e.g. -32 for
                // deck 2. SetIconFromCharacter receives 20 plus the deck number, which is 22 for
                // deck 2.
                Vector3 pos = new Vector3(parts.transform.localPosition.x, parts.transform.localPosition.y, -30 - deckId);
                MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon", pos, parts.transform.localScale, pictureObj);
                icon.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 20 + deckId);
                // The icon is also registered with the screen slide manager, then recorded so the
                // next call for this slot can remove it.
                Toolbox.ScreenSlideManager.AddSlideObject(pictureObj);
                IconDictionary.Add(pictureObj.name, icon);
            }
        }
    }

    /// <summary>
    /// Selects the deck in use and lays the pages out one screen width apart, centred on that deck.
    /// Each page's x is baseSize.x × aspectRate × (i − UsingDeckId): with UsingDeckId 3, page 1
    /// sits two widths to the left, page 3 at 0 and page 5 two widths to the right.
    /// </summary>
    public void ShowDeck()
    {
        this.SlideManager.selectedObjectNum = Mirabex.Data.UserStatus.UsingDeckId;
        float aspectRate = 1.0f;

        // aspectRate is never below 1.0; it only widens the spacing when aspectRateX exceeds 1.
        if (1.0f < GarbezaUIResolution.aspectRateX)
        {
            aspectRate = GarbezaUIResolution.aspectRateX;
        }

        for (int i = 1; i <= DECK_NUM; i++)
        {
            string suffixName = PrefabName.DeckChange + "_" + i.ToString();

            if (this.PartsRootDictionary.ContainsKey(suffixName))
            {
                this.PartsRootDictionary[suffixName].transform.localPosition = new Vector2(GarbezaUIResolution.baseSize.x * aspectRate * (i - 1 - (Mirabex.Data.UserStatus.UsingDeckId - 1)), 0);
                this.PartsRootDictionary[suffixName].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the global menu's slide text while this screen is shown; DestroyUIPrefabInstance shows
    /// it again.
    /// </summary>
    public void SetBottomMenuSlideTextVisibleState()
    {
        GlobalMenuFactory global = GlobalMenuFactory.instance;
        if (global != null)
        {
            global.SetSlideTextFieldVisibleState(false);
        }
    }

    /// <summary>
    /// Wires the static panel's reset button to TappedDeckResetButton.
    /// </summary>
    public void SetDeckResetButton()
    {
        string suffixName = AttachedPrefabName.DeckChangeStatic.ToString();

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            GarbezaUICommonButton btn = this.PartsRootDictionary[suffixName].GetButtonComponent("resetButton");
            if (btn != null)
            {
                btn.OnTapDelegate = this.TappedDeckResetButton;
            }
        }
    }

    /// <summary>
    /// Clears the selected deck and saves it to the server straight away, then redraws the page
    /// when the request ends.
    /// </summary>
    public void TappedDeckResetButton(GameObject gameObject)
    {

        DeckId num = (DeckId)this.SlideManager.selectedObjectNum;

        // Only decks above 1 have their slots zeroed. For deck 1 the save still runs and sends its
        // unchanged slots.
        if (1 < this.SlideManager.selectedObjectNum)
        {
            Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId1 = 0;
            Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId2 = 0;
            Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId3 = 0;
        }

        Toolbox.NowLoadingManager.SetEnableNowLoading(false);
        Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
        // Sends the selected deck number with its three slot ids, which are zero after a reset.
        Toolbox.NetworkManager.SetParam_SaveDeck(num, Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId1, Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId2, Mirabex.Data.UserDeck.DeckList[this.SlideManager.selectedObjectNum - 1].SlotId3);
        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
        {
            // Runs whatever end code comes back: it redraws the selected page from the local
            // DeckList data and restores the loading indicator.
            this.SetDeckCharacterData(this.SlideManager.selectedObjectNum);
            Toolbox.NowLoadingManager.SetEnableNowLoading(true);
        }));
    }

    /// <summary>
    /// For each existing page, wires all three DeckCharacterIcon buttons. A tap goes to
    /// TappedDeckIconButton, pressedProc to PressingDeckIconButton and OnPressDelegate to
    /// PressedDeckIconButton.
    /// </summary>
    public void SetDeckIconButton()
    {
        for (int i = 1; i <= DECK_NUM; i++)
        {
            string suffixName = PrefabName.DeckChange + "_" + i;
            if (this.PartsRootDictionary.ContainsKey(suffixName))
            {
                for (int j = 1; j <= 3; j++)
                {
                    GarbezaUICommonButton btn = this.PartsRootDictionary[suffixName].GetButtonComponent("DeckCharacterIcon" + j);
                    if (btn != null)
                    {
                        btn.OnTapDelegate = this.TappedDeckIconButton;
                        btn.pressedProc = this.PressingDeckIconButton;
                        btn.OnPressDelegate = this.PressedDeckIconButton;
                    }
                }
            }
        }
    }

    /// <summary> デッキのキャラを選択しに行くボタンが押された </summary>
    public void TappedDeckIconButton(GameObject obj)
    {
        // The slot number comes from the tapped object's name. Together with the page in view, it
        // is stored in SelectedDeckSlot as {deck, slot}, e.g. {3, 2} for slot 2 of deck 3.
        int deckSlot = MirabexUIUtility.ExtractObjectNameToInt(obj);
        int deckId = this.SlideManager.selectedObjectNum;

        Mirabex.Data.UserStatus.SelectedDeckSlot = new int[2];
        Mirabex.Data.UserStatus.SelectedDeckSlot[0] = deckId;
        Mirabex.Data.UserStatus.SelectedDeckSlot[1] = deckSlot;
        // Setting UsingDeckId here means the save check in DestroyUIPrefabInstance, which is
        // passed along with the change to ScreenCharacterBox, sees this deck.
        Mirabex.Data.UserStatus.UsingDeckId = this.SlideManager.selectedObjectNum;
        
        Toolbox.UIManager.SetNextScreen("ScreenCharacterBox", DestroyUIPrefabInstance);
    }

    /// <summary>
    /// Opens the character info popup for the held slot. This happens only when the button
    /// component exists, the slide manager reports no finger movement and the button is not already
    /// disabled.
    /// </summary>
    public void PressingDeckIconButton(GameObject obj)
    {
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if (button != null && !SlideManager.isFingerMoving && !button.Disable)
        {
            int deckslot = MirabexUIUtility.ExtractObjectNameToInt(obj);
            DeckId deckId = (DeckId)this.SlideManager.selectedObjectNum;
            Deck deck = Mirabex.Data.UserDeck.get(deckId);
            int slot = 0;
            // Slot numbers other than 1 to 3 leave slot at 0.
            switch (deckslot)
            {
                case 1:
                    slot = deck.SlotId1;
                    break;
                case 2:
                    slot = deck.SlotId2;
                    break;
                case 3:
                    slot = deck.SlotId3;
                    break;
            }

            // If no character is found for the slot id, nothing else happens.
            Character character = Mirabex.Data.UserCharacter.getSlotId(slot);
            if (character != null)
            {
                // Because the guard above checks Disable, the popup cannot open again until
                // PressedDeckIconButton clears the flag.
                button.Disable = true;
                // キャラクター情報ポップアップ表示
                CharacterInfomationFactory info = CharacterInfomationFactory.instance;
                if (info != null)
                {
                    //スライドを強制的に止めるため、GUIパネルの子を全て非表示にする
                    this.SlideManager.canSlide = false;
                    GameObject panel = Toolbox.UIManager.GetPanel("GUI");
                    foreach (Transform child in panel.transform)
                    {
                        child.gameObject.SetActive(false);
                    }

                    // The popup calls this back when it finishes, which undoes the panel hiding
                    // and re-enables sliding. DestroyUIPrefabInstance clears this callback again.
                    info.FinishDelegate = SetSlideEnableForDelegate;

                    info.ShowCharacterInfomation(character, false, false);
                }

                // 掴みを強制的に離す
                button.ForceButtonRelease();
            }
        }
    }
    /// <summary>
    /// Clears the Disable flag that PressingDeckIconButton set, so the next press can open the
    /// popup again.
    /// </summary>
    public void PressedDeckIconButton(GameObject obj)
    {
        GarbezaUICommonButton button = obj.GetComponent<GarbezaUICommonButton>();
        if (button != null && button.Disable)
        {
            button.Disable = false;
        }
    }

    /// <summary>
    /// Finish callback for the character popup. It reverses the GUI panel hiding done in
    /// PressingDeckIconButton and zeroes Inertia before canSlide is set back to true.
    /// </summary>
    public void SetSlideEnableForDelegate()
    {
        //GUIパネルの子を全て再表示し、スライドを再開する
        GameObject panel = Toolbox.UIManager.GetPanel("GUI");
        foreach (Transform child in panel.transform)
        {
            child.gameObject.SetActive(true);
        }
        SlideManager.Inertia = 0.0f;
        SlideManager.canSlide = true;
    }

    /// <summary>
    /// Called every frame. It moves the "deckPosNow" marker onto "deckPos" + the selected number,
    /// e.g. deckPos3 while deck 3 is in view; if either part is missing, the marker stays where it
    /// is.
    /// </summary>
    public void SetDeckPageInfoPartsPosition()
    {
        string suffixName = AttachedPrefabName.DeckChangeStatic.ToString();

        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            GarbezaUIParts selectedDeckPos = this.PartsRootDictionary[suffixName].GetUIParts("deckPos" + this.SlideManager.selectedObjectNum);
            if (selectedDeckPos != null)
            {
                GarbezaUIParts posObj = this.PartsRootDictionary[suffixName].GetUIParts("deckPosNow");

                if (posObj != null)
                {
                    posObj.transform.localPosition = selectedDeckPos.transform.localPosition;
                }
            }
        }
    }

    /// <summary>
    /// Called every frame for the deck in view. It recomputes from scratch, overwriting whatever
    /// SetDeckCharacterData last wrote into the shared panel.
    /// </summary>
    public void SetSelectedDeckTotalStatusText()
    {
        string suffixName = AttachedPrefabName.DeckChangeStatic.ToString();
        
        if (this.PartsRootDictionary.ContainsKey(suffixName))
        {
            //現在編成されているデッキ情報を取得       
            Deck[] deckList = Mirabex.Data.UserDeck.DeckList;
            int totalHP = 0;

            this.redTotal = 0;
            this.blueTotal = 0;
            this.greenTotal = 0;
            this.purpleTotal = 0;
            this.yellowTotal = 0;
            // All status slots and TotalHP are reactivated first, because an earlier frame may
            // have hidden some of them for a deck with fewer attributes or with no characters.
            for (int count = 1; count <= 3; count++)
            {
                this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusAttack" + count, true);
                this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusIcon" + count, true);
            }
            this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("TotalHP", true);

            // The deck is fetched through the DeckId stored at DeckList[selected − 1], so deck 2
            // reads DeckList[1].DeckId.
            int char1 = Mirabex.Data.UserDeck.get(deckList[this.SlideManager.selectedObjectNum - 1].DeckId).SlotId1;
            Character chara1 = Mirabex.Data.UserCharacter.getSlotId(char1);
            if (chara1 != null)
            {
                //タイプ属性攻撃値合計設定
                SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)chara1.CharaId].AttributeId, chara1.AttackPoint + chara1.AttackBonusPoint);
                //自分の体力も合計する
                totalHP += (chara1.HitPoint + chara1.HitPointBonusPoint);
            }

            int char2 = Mirabex.Data.UserDeck.get(deckList[this.SlideManager.selectedObjectNum - 1].DeckId).SlotId2;
            Character chara2 = Mirabex.Data.UserCharacter.getSlotId(char2);
            if (chara2 != null)
            {
                //タイプ属性攻撃値合計設定
                SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)chara2.CharaId].AttributeId, chara2.AttackPoint + chara2.AttackBonusPoint);
                //自分の体力も合計する
                totalHP += (chara2.HitPoint + chara2.HitPointBonusPoint);
            }

            int char3 = Mirabex.Data.UserDeck.get(deckList[this.SlideManager.selectedObjectNum - 1].DeckId).SlotId3;
            Character chara3 = Mirabex.Data.UserCharacter.getSlotId(char3);
            if (chara3 != null)
            {
                //タイプ属性攻撃値合計設定
                SetAttributeAttack(Mirabex.Data.Static.CharacterParamList.List[(CharaId)chara3.CharaId].AttributeId, chara3.AttackPoint + chara3.AttackBonusPoint);
                //自分の体力も合計する
                totalHP += (chara3.HitPoint + chara3.HitPointBonusPoint);
            }

            if (chara1 != null || chara2 != null || chara3 != null)
            {
                this.PartsRootDictionary[suffixName].SetChildText("TotalHP", string.Format(Toolbox.SystemText.Get("screen_deckchange_04"), totalHP));

                //属性攻撃値をUI表示　1：赤、2青、3緑、4紫、5黄色
                int tempcount = 0;
                // Fills the slots in the same fixed order as SetDeckCharacterData, but here each
                // unused slot hides both its attack text and its icon.
                if (0 < this.redTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.redTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.red);
                }
                if (0 < this.blueTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.blueTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.blue);
                }
                if (0 < this.greenTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.greenTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.green);
                }
                if (0 < this.purpleTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.purpleTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.purple);
                }
                if (0 < this.yellowTotal)
                {
                    tempcount++;
                    this.PartsRootDictionary[suffixName].SetChildText("DeckStatusAttack" + tempcount, string.Format(Toolbox.SystemText.Get("screen_deckchange_05"), this.yellowTotal));
                    this.PartsRootDictionary[suffixName].GetUIParts("DeckStatusIcon" + tempcount).Sprite.spriteName = ChooseAttributeSprite(AttributeId.yellow);
                }

                // 表示する属性がないときに、使わないのを非表示にする
                if (tempcount < 3)
                {
                    for (int count = (tempcount + 1); count <= 3; count++)
                    {
                        this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusAttack" + count, false);
                        this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusIcon" + count, false);
                    }
                }

            }
            else
            {
                // A deck with no characters hides the status objects numbered 1 to 4 and the total
                // HP text.
                for (int count = 1; count <= 4; count++)
                {
                    this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusAttack" + count, false);
                    this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("DeckStatusIcon" + count, false);
                }
                this.PartsRootDictionary[suffixName].SetActiveSpecifiedObject("TotalHP", false);
            }
        }
    }

    #region フレーム動作
    /// <summary> 毎フレームの処理 </summary>
    public override bool FuncExec()
	{

        // Runs every frame, so the marker and the status panel always follow the page in view.
        SetDeckPageInfoPartsPosition();
        SetSelectedDeckTotalStatusText();

        // A selection change plays the deck slide sound once and makes the page in view the deck
        // in use. Because UsingDeckId changes here, leaving the screen on a different deck
        // triggers the save in DestroyUIPrefabInstance.
        if (this.SlideManager.selectedObjectNum != this.beforeSelectedDeckNum)
        {
            // デッキをスライドさせた音を再生する
            MenuAudioManager.Play(MenuAudioManager.MenuSE.Deck);
            // 現在編成されているデッキの番号を保存しておく
            this.beforeSelectedDeckNum = this.SlideManager.selectedObjectNum;

            Mirabex.Data.UserStatus.UsingDeckId = this.SlideManager.selectedObjectNum;
        }

        return true;
	}
	#endregion	// フレーム動作

}
