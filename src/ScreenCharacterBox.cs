/*
 * Drives one screen that shows a grid of character icons and reuses it for seven jobs: plain
 * browsing, choosing a deck member, choosing a compose base or materials, choosing an evolution
 * target, selling, and browsing the catalog. DetermineMode picks the job from the previous screen
 * and UserStatus flags, and that mode then decides which popup prefabs are built, which icons are
 * greyed and what a tap does. FuncInitialize builds the UI and starts a coroutine that filters,
 * sorts and lays out the icons a few per frame, after which EndInitialize wires the mode's popup
 * and the scroll bar. Selections live in tappedIconDictionary, tappedIconObjectDictionary and
 * pointingSlotIdList, which must change together, and results reach later screens through
 * UserStatus or a NetworkManager request. A re-sort or a finished sale tears the icon list down
 * and rebuilds it through the same coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;
using UnityEngine;

/// <summary>
/// Screen lifecycle comes from ScreenControllerBase; FuncInitialize is the entry point and returns
/// true as soon as the asynchronous list build has started.
/// </summary>
public class ScreenCharacterBox : ScreenControllerBase
{
    /// <summary>
    /// Side length of each square icon in UI units; the grid spacing, icon centres and the 96 by 96
    /// tap collider all derive from it, so changing it reflows the whole layout.
    /// </summary>
    public const int ICON_SIZE = 96;
    /// <summary>
    /// In the shown code this value is not used as a speed: SetCharacterList adds this 60 to the
    /// running height before each category bar in grouped layouts, so it is the vertical room each
    /// bar takes.
    /// </summary>
    public const float SLIDE_REVERSE_SPEED = 60f;
    public const float SLIDE_IGNORE_FRAME = 10f;
    /// <summary>
    /// Used as the 0.2 second duration of the fade-out that starts the deck save in
    /// TappedDeckChangePopUpYesButton.
    /// </summary>
    public const float INERTIA_ATTENUATION = 0.2f;
    public const int MAX_SLIDE_AVERAGE_NUM = 10;

    /// <summary>
    /// The ToString of each name must match a key in the scene's GarbezaSceneConfig.objLists,
    /// because SetScreenAttachedPrefabsPartsRoot stores the parts roots under those keys and the
    /// top menu methods look them up as HomeTitle.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg,
        HomeTitle,
    }

    /// <summary>
    /// Previous screen, matched by name against the last back-screen entry in
    /// SwitchFunctionByBeforeScreen; None covers any other name.
    /// </summary>
    public enum BeforeScreen
    {
        None,
        ScreenHome,
        ScreenDeckChange,
        ScreenBoxMenu,
        ScreenComposeConfirm,
        ScreenEvolutionConfirm,
        ScreenEvolutionResult
    }

    /// <summary>
    /// Maps a character id to an integer group key for MakeCharacterBoxDictionary.
    /// </summary>
    private delegate int GetKeyDelegate(CharaId charaId);

    /// <summary>
    /// Badge state of an icon. The declaration order matters: ChangeCharacterBoxIconLabelState
    /// compares states with &lt;=, which relies on None &lt; Pointing &lt; Lock &lt; Using &lt;
    /// New.
    /// </summary>
    private enum IconState
    {
        None,
        Pointing,
        Lock,
        Using,
        New
    }

    /// <summary>
    /// Result of DetermineTapAction: None ignores the tap, Normal runs the mode's own action, and
    /// Infomation opens the character information view.
    /// </summary>
    private enum IconTappedAction
    {
        None,
        Normal,
        Infomation
    }

    /// <summary>
    /// Job the screen does, fixed once per visit by DetermineMode. It controls which popups are
    /// built, which icons are greyed, what a tap does, and the title and slide texts.
    /// </summary>
    private enum Mode
    {
        CharacterBox,
        DeckChange,
        ComposeBase,
        ComposeMaterial,
        Evolution,
        Sale,
        Catalog
    }

    /// <summary>
    /// The ToString of each value is both the prefab name passed to
    /// MirabexUIUtility.CreateUIPrefabInstance and the key looked up in PartsRootDictionary, so
    /// renaming a value changes which prefab is loaded.
    /// </summary>
    public enum PrefabName
    {
        DeckChangeConfirm,
        CharaBoxPopup,
        CharaComposePopup,
        SortWindow,
        NumBadge,
        TapBlocker
    }

    /// <summary>
    /// Integer values are shared with UserStatus.ListSortMethod and with the filterButtonN numbers
    /// in the sort window, from filterButton1 for Attribute (1) through filterButton9 for Rarity
    /// (9). CharacterId (0) has no button, and a ListSortMethod of 0 is treated as unset.
    /// </summary>
    public enum SortMethod
    {
        CharacterId,
        Attribute,
        Hp,
        Attack,
        Speed,
        Shozoku,
        Acquisition,
        Luck,
        Ability,
        Rarity
    }

    /// <summary>
    /// Instance of the ListHanger prefab under the GUI panel. Destroying it removes the icons and
    /// category bars of the current list.
    /// </summary>
    private GameObject ListPrefab;

    /// <summary>
    /// Child named ListRoot inside ListPrefab. Icons, category bars and selection badges are all
    /// parented here, and it is the object the slide manager moves.
    /// </summary>
    private Transform ListRoot;

    /// <summary>
    /// Filled only for the Ability, Shozoku and Rarity sorts, grouping the sorted list by key. When
    /// it is non-null, SetCharacterList draws grouped rows with a bar above each group; when it is
    /// null, it draws a plain grid.
    /// </summary>
    private Dictionary<int, List<Character>> characterBoxDictionary;
//  スクロール可能かいなかをCanSlideで判定,リストの座標をStartPositionとEndPositionで管理しているので,スクロール出来ないときは出来るところまでスクロールしている形にする
    public MirabexUISlideManager SlideManager;
    /// <summary>
    /// Parts roots keyed by name. Scene-attached roots sit under their GarbezaSceneConfig keys and
    /// created roots under PrefabName strings; AddBadge also reads entries named NumBadge_1,
    /// NumBadge_2 and so on.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Per-prefab creation parameters built by SetPrefabInitParams. Its keys are exactly the
    /// prefabs that CreateUIPrefabInstance builds for this mode.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    /// <summary>
    /// Icon holders made for the deck change popup: key 1 for the incoming character and key 2 for
    /// the current occupant. The dictionary is cleared when the popup is dismissed so the same keys
    /// can be added again.
    /// </summary>
    private Dictionary<int, GameObject> IconDictionary = new Dictionary<int, GameObject>();
    /// <summary>
    /// Maps slot id to icon for the list currently on screen. Add throws on a repeated slot id, so
    /// every rebuild must replace this dictionary before MakeIcon runs.
    /// </summary>
    private Dictionary<int, MirabexBundleIconSprite> CreatedIconDictionary = new Dictionary<int, MirabexBundleIconSprite>();
    /// <summary>
    /// Filtered and sorted characters that SetCharacterList lays out; AttributeFilter rebuilds it.
    /// </summary>
    public List<Character> characterBoxList = new List<Character>();
    /// <summary>
    /// Attribute ids currently ticked in the sort window. InitSortWindow ticks every box on first
    /// setup, and when every box is ticked AttributeFilter skips filtering.
    /// </summary>
    public List<AttributeId> filterMethod = new List<AttributeId>();

    /// <summary>
    /// Set in FuncInitialize from the back-screen list. It decides where the back button goes and
    /// whether SetOkButton clears the stored compose state.
    /// </summary>
    public BeforeScreen beforeScreen;

    /// <summary>
    /// Slot id of the icon tapped last, read from the icon's name. It is distinct from
    /// UserStatus.SelectedIconSlotId, which holds the base character in the compose modes.
    /// </summary>
    public int SelectedIconSlotId;

    /// <summary>
    /// Cap on compose materials, enforced by CanSelectComposeMaterial. It is also the length of
    /// every SelectedComposeMaterialSlotId array this class creates.
    /// </summary>
    private readonly int maxComposeMaterialNum = 5;

    /// <summary>
    /// Cap on characters picked for one sale, enforced by CanSelectSaleCharacter and shown in the
    /// sale popup text.
    /// </summary>
    private readonly int maxSaleCharacterNum = 10;

    /// <summary>
    /// Selected slot ids in the order they were picked. An entry's index plus one is its badge
    /// number, so a removal renumbers the entries after it.
    /// </summary>
    private List<int> pointingSlotIdList = new List<int>();

    // 選択しているアイコン上にある番号のバッジ
    private List<GameObject> pointerList = new List<GameObject>();

    /// <summary>
    /// Slot ids currently selected; only the value true is ever stored. AttributeFilter keeps these
    /// characters visible whatever the attribute filter says, and ReSortList leaves this dictionary
    /// intact so selections survive a rebuild.
    /// </summary>
    private Dictionary<int, bool> tappedIconDictionary = new Dictionary<int, bool>();

    /// <summary>
    /// Maps a selected slot id to its icon object. It is used to reset the icon's scale, and in the
    /// sale flow it supplies the pick count and the slot ids to sell.
    /// </summary>
    private Dictionary<int, GameObject> tappedIconObjectDictionary = new Dictionary<int, GameObject>();

    /// <summary>
    /// Size of the box collider that SetPopupCollider puts on the sale or material popup; the
    /// height equals BOXPOPUP_HEIGHT.
    /// </summary>
    private int popupWidth = 606;

    private int popupHeight = 178;

    /// <summary>
    /// These static fields copy StartPosition and EndPosition once, when the type is initialised,
    /// so they reflect Screen.height at that moment rather than at each use.
    /// </summary>
    public static float LIST_START_POSITION = StartPosition;

    public static float LIST_END_POSITION = EndPosition;

    /// <summary>
    /// False during the first AttributeFilter call, so the sort is loaded from UserStatus.
    /// EndInitialize sets it, and later re-sorts then keep the sortTemp chosen in the sort window.
    /// </summary>
    private bool isInit;

    /// <summary>
    /// True while a popup or the sort window is open; TappedCharacterIcon and the press handler
    /// ignore icons while it is set.
    /// </summary>
    private bool isPopUp;

    /// <summary>
    /// Guards SaleConfirm so that only one sell request starts until SaleConfirmFinishCallBack
    /// clears the flag.
    /// </summary>
    private bool isSale;

    /// <summary>
    /// Running totals for the compose material popup. ComposeMaterialSelect adjusts them per pick
    /// and SelectedMaterial seeds them.
    /// </summary>
    private int totalComposeAddExp;

    private int totalComposeMoney;

    /// <summary>
    /// Sum of the sell prices of the picked characters, updated as picks are toggled. The confirm
    /// dialog recomputes its own total from the current picks.
    /// </summary>
    private int totalSaleMoney;

    /// <summary>
    /// Holder of the base character icon inside the compose popup; ChangeCardIconGraphic creates it
    /// and SetNgButton destroys it.
    /// </summary>
    private GameObject goIconRoot;

    /// <summary>
    /// Sort in effect for SortCharacterList, set by a sort button tap. MakeIcon and MakeAbilityBar
    /// read UserStatus.ListSortMethod instead, which the same tap sets to the same value.
    /// </summary>
    private SortMethod sortTemp;

    /// <summary>
    /// Camera named Camera2D; when found, it is handed to each icon's MirabexIconBaseSwitcher.
    /// </summary>
    private Camera twoDimensionCamera;

    private Mode mode;

    /// <summary>
    /// Created on the first SetScrollBar call and reused across list rebuilds.
    /// </summary>
    private MirabexCommonScrollbar scrollBar;

    /// <summary>
    /// Visible list height and full list height; their ratio sizes the scroll bar. Starting both at
    /// 1 gives a full-length bar until SetCharacterList measures the list.
    /// </summary>
    private float scrollRange = 1f;

    private float scrollListHeight = 1f;

    /// <summary>
    /// Copy of pointingSlotIdList taken by ReSortList, so that EndReSortList can restore the badges
    /// in the same order once the icons are rebuilt.
    /// </summary>
    private int[] pointingListBackup;

    /// <summary>
    /// Extra height taken off the visible range in Sale and ComposeMaterial modes, where the bottom
    /// popup covers part of the list.
    /// </summary>
    private const float BOXPOPUP_HEIGHT = 178f;

    /// <summary>
    /// In grouped layouts, SetCharacterList yields a frame after every tenth icon of a group.
    /// </summary>
    private const int ROADING_GRANULARITY = 10;

    /// <summary>
    /// List top offset chosen by exact Screen.height: 2560 gives -350, 2368 gives -300, 2392 gives
    /// -306, and any other height gives -172.
    /// </summary>
    private static float StartPosition
    {
        get
        {
            float result = -172f;
            if (Screen.height == 2560) {
                result = -350;
            } else if (Screen.height == 2368) {
                result = -300;
            } else if (Screen.height == 2392) {
                result = -306;
            }
            return result;
        }
    }

    /// <summary>
    /// Offset at the bottom of the list area, chosen the same way: 2560 gives -580, 2368 gives
    /// -430, 2392 gives -480, and any other height gives -310. Because it is negative, it shrinks
    /// scrollRange in SetCharacterList.
    /// </summary>
    private static float EndPosition
    {
        get
        {
            float result = -310;
            if (Screen.height == 2560) {
                result = -580;
            } else if (Screen.height == 2368) {
                result = -430;
            } else if (Screen.height == 2392) {
                result = -480;
            }
            return result;
        }
    }

    /// <summary>
    /// Read once at type initialisation. SetCharacterList subtracts it from the base width before
    /// spacing the icons and placing the category bars.
    /// </summary>
    public static float deltaFactor = DeltaFactor;
    /// <summary>
    /// Only exact width and height pairs give a non-zero value: 1532 by 2560 gives 150, 1440 by
    /// 2368 and 1440 by 2392 give 100, 1440 by 2560 gives 130, and every other screen gives 0.
    /// </summary>
    private static float DeltaFactor
    {
        get
        {
            float result = 0.0f;
            if (Screen.width == 1532 && Screen.height == 2560) {
                result = 150;
            } else if (Screen.width == 1440 && Screen.height == 2368) {
                result = 100;
            } else if (Screen.width == 1440 && Screen.height == 2560) {
                result = 130;
            } else if (Screen.width == 1440 && Screen.height == 2392) {
                result = 100;
            }
            Debug.Log("Delta Factor: " + result);
            return result;
        }
    }

    /// <summary>
    /// Screen entry point, and the call order matters. DetermineMode must run before
    /// CreateUIPrefabInstance because the prefab set depends on the mode. The scene parts roots
    /// must be registered before the top menu setters look up HomeTitle. InitSortWindow must tick
    /// the attribute boxes before the list coroutine filters with them.
    /// </summary>
    public override bool FuncInitialize()
    {
        // Automatic fade and slide-in are turned off and the loading display is shown without
        // fade-out; EndInitialize stops it once the list is ready.
        m_isAutoFadeIn = false;
        m_isAutoSlideIn = false;
        ScreenSlideManager.IsStartingInit = false;
        ShowNowLoading(false);
        DetermineMode();
        CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();
        SetGlobalMenuDelegate();
        // DetermineMode reads the same back-screen entry itself; the result is kept here for the
        // back button and SetOkButton.
        beforeScreen = SwitchFunctionByBeforeScreen();
        SetTopMenuSwitchButton();
        SetTopMenuSwitchButtonText();
        SetTopMenuButtonText();
        SetTopMenuBackButton();
        HideBottomMenuSlideText();
        InitSortWindow();
        // Builds the icon list over several frames, waits for any UI fade to end and then calls
        // EndInitialize.
        StartCoroutine(SetCharacterCoroutine(EndInitialize));
        return true;
    }

    /// <summary>
    /// Runs after the icons exist, which the compose setups need because SelectedMaterial finds
    /// icons by name. It wires the mode's popup, sizes the scroll bar a second time and marks
    /// initialisation as done.
    /// </summary>
    private void EndInitialize()
    {
        switch (mode)
        {
            case Mode.Sale:
                InitCharacterBoxPopupForSale();
                break;
            case Mode.ComposeBase:
                SetComposePopupButton();
                break;
            case Mode.ComposeMaterial:
                InitCharacterBoxPopupForCompose();
                break;
        }
        SetScrollBar();
        isInit = true;
        Toolbox.NowLoadingManager.StopNowLoading();
    }

    /// <summary>
    /// Shared by the first build, the re-sort and the post-sale rebuild; each passes its own
    /// completion callback, and a null callback is allowed.
    /// </summary>
    private IEnumerator SetCharacterCoroutine(Action callBack)
    {
        yield return StartCoroutine(SetCharacterList());
        while (Toolbox.UIManager.IsFading)
        {
            yield return null;
        }
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// The fadeout flag goes straight to ShowNowLoading. FuncInitialize passes false, while the
    /// re-sort and the sale rebuild use the default true.
    /// </summary>
    private void ShowNowLoading(bool fadeout = true)
    {
        Toolbox.NowLoadingManager.SetEnableNowLoading(true);
        Toolbox.NowLoadingManager.ShowNowLoading(Toolbox.SystemText.Get("lbl_sys_0005"), " ", string.Empty, fadeout);
        Toolbox.NowLoadingManager.SetFade(true);
    }

    /// <summary>
    /// Must run after DetermineMode. SortWindow and TapBlocker are built in every mode;
    /// CharaBoxPopup and NumBadge come with Sale and ComposeMaterial, CharaComposePopup and
    /// NumBadge with ComposeBase, and DeckChangeConfirm with DeckChange. A second call before
    /// DestroyUIPrefabInstance resets PartsRootInitInfo would throw, because Add meets existing
    /// keys.
    /// </summary>
    public void SetPrefabInitParams()
    {
        PartsRootInitInfo.Add(PrefabName.SortWindow, new Dictionary<string, float>
        {
            {
                "depth",
                1f
            }
        });
        if (mode == Mode.Sale || mode == Mode.ComposeMaterial)
        {
            PartsRootInitInfo.Add(PrefabName.CharaBoxPopup, new Dictionary<string, float>());
            // The num entry for NumBadge is maxSaleCharacterNum (10) in both Sale and
            // ComposeMaterial here, and maxComposeMaterialNum (5) in ComposeBase.
            PartsRootInitInfo.Add(PrefabName.NumBadge, new Dictionary<string, float>
            {
                {
                    "num",
                    maxSaleCharacterNum
                }
            });
        }
        if (mode == Mode.ComposeBase)
        {
            PartsRootInitInfo.Add(PrefabName.CharaComposePopup, new Dictionary<string, float>
            {
                {
                    "depth",
                    1f
                }
            });
            PartsRootInitInfo.Add(PrefabName.NumBadge, new Dictionary<string, float>
            {
                {
                    "num",
                    maxComposeMaterialNum
                }
            });
        }
        if (mode == Mode.DeckChange)
        {
            PartsRootInitInfo.Add(PrefabName.DeckChangeConfirm, new Dictionary<string, float>
            {
                {
                    "depth",
                    1f
                }
            });
        }
        PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>
        {
            {
                "depth",
                1f
            }
        });
    }

    /// <summary>
    /// Creates one UI prefab per key of PartsRootInitInfo, passing its parameter dictionary along
    /// with PartsRootDictionary. The lookups by PrefabName elsewhere depend on the created roots
    /// appearing in that dictionary.
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        SetPrefabInitParams();
        var array = PartsRootInitInfo.Keys.ToArray();
        foreach (var item in array)
        {
            var text = item.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(text, PartsRootInitInfo[item], PartsRootDictionary, false);
        }
    }

    /// <summary>
    /// Teardown used as the callback of every screen change away from here, and from the global
    /// menu. It destroys the created parts roots, badges and list, and replaces every tracking
    /// collection with an empty one so a later build starts clean. It also restores the global
    /// menu's texts and clears the information view's FinishDelegate so it stops calling
    /// SetCanSlideForDelegate here.
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        SlideManager.canSlide = false;
        foreach (var keyValuePair in PartsRootDictionary)
        {
            keyValuePair.Value.DestroyUIObject();
        }
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        foreach (var gameObject in pointerList)
        {
            Destroy(gameObject);
        }
        pointerList = new List<GameObject>();
        IconDictionary = new Dictionary<int, GameObject>();
        tappedIconDictionary = new Dictionary<int, bool>();
        tappedIconObjectDictionary = new Dictionary<int, GameObject>();
        Destroy(ListPrefab);
        CreatedIconDictionary = new Dictionary<int, MirabexBundleIconSprite>();
        pointingSlotIdList = new List<int>();
        ListPrefab = null;
        ListRoot = null;
        var instance = GlobalMenuFactory.instance;
        if (instance != null)
        {
            instance.SetUnderText(string.Empty);
            instance.SetSlideTextVisibleState(true);
        }
        var instance2 = CharacterInfomationFactory.instance;
        if (instance2 != null)
        {
            instance2.FinishDelegate = null;
        }
    }

    /// <summary>
    /// Registers the parts roots that already exist in the scene. For each entry in the
    /// GarbezaSceneConfig of the object named ScreenCharacterBox_screen, its child named PartsRoot
    /// is initialised with StartUpInit(true) and stored under the entry's key. Missing objects or
    /// components are skipped silently, and a key already present would make Add throw.
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        var gameObject = GameObject.Find("ScreenCharacterBox_screen");
        if (gameObject != null)
        {
            var component = gameObject.GetComponent<GarbezaSceneConfig>();
            if (component != null)
            {
                foreach (var keyValuePair in component.objLists)
                {
                    var Title = GarbezaUIUtility.FindChildRecursively(keyValuePair.Value.transform, "PartsRoot");
                    if (Title != null)
                    {
                        var component2 = Title.GetComponent<MirabexUIPartsRootManager>();
                        if (component2 != null)
                        {
                            component2.StartUpInit(true);
                            PartsRootDictionary.Add(keyValuePair.Key, component2);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes any global menu button tear the screen down and clear the compose and sale values held
    /// in UserStatus.
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        var instance = GlobalMenuFactory.instance;
        if (instance != null)
        {
            instance.ButtonTappedDelegate = DestroyUIPrefabInstanceAndDeleteData;
        }
    }

    /// <summary>
    /// Chooses the bottom slide message text id for the current mode; a mode outside the listed
    /// cases leaves the text unchanged.
    /// </summary>
    public void SetGlobalSlideMessage()
    {
        var instance = GlobalMenuFactory.instance;
        if (instance != null)
        {
            switch (mode)
            {
                case Mode.Sale:
                    instance.SetSlideMenuTextId("yankee_scroll_08");
                    return;
                case Mode.Evolution:
                    instance.SetSlideMenuTextId("yankee_scroll_06");
                    return;
                case Mode.DeckChange:
                    instance.SetSlideMenuTextId("yankee_scroll_03");
                    return;
                case Mode.ComposeBase:
                    instance.SetSlideMenuTextId("yankee_scroll_04");
                    return;
                case Mode.ComposeMaterial:
                    instance.SetSlideMenuTextId("yankee_scroll_05");
                    return;
                case Mode.CharacterBox:
                    instance.SetSlideMenuTextId("yankee_scroll_09");
                    return;
                case Mode.Catalog:
                    instance.SetSlideMenuTextId("yankee_scroll_11");
                    return;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Shows the system button and its background in the title bar and makes a tap on it open the
    /// sort window.
    /// </summary>
    public void SetTopMenuSwitchButton()
    {
        var key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", true);
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", true);
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("SystemButton");
            if (buttonComponent != null)
            {
                buttonComponent.OnTapDelegate = TappedTopMenuSwitchButton;
            }
        }
    }

    /// <summary>
    /// Opens the sort window, raises the tap blocker and sets isPopUp, so icon taps are ignored
    /// until the change button closes the window.
    /// </summary>
    public void TappedTopMenuSwitchButton(GameObject obj)
    {
        var key = PrefabName.SortWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(true);
            isPopUp = true;
            EnableTapBlocker(true);
        }
    }

    public void SetTopMenuSwitchButtonText()
    {
        var key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonText", true);
            PartsRootDictionary[key].SetChildTextId("SystemButtonText", "screen_characterbox_07");
        }
    }

    /// <summary>
    /// Title text id by mode; the default branch runs only for a mode value outside the seven
    /// listed.
    /// </summary>
    public void SetTopMenuButtonText()
    {
        var key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var TextId = "screen_characterbox_01";
            switch (mode)
            {
                case Mode.DeckChange:
                    TextId = "screen_characterbox_02";
                    break;
                case Mode.ComposeBase:
                    TextId = "screen_characterbox_03";
                    break;
                case Mode.ComposeMaterial:
                    TextId = "screen_characterbox_26";
                    break;
                case Mode.Evolution:
                    TextId = "screen_characterbox_04";
                    break;
                case Mode.Sale:
                    TextId = "screen_characterbox_05";
                    break;
                case Mode.CharacterBox:
                    TextId = "screen_characterbox_01";
                    break;
                case Mode.Catalog:
                    TextId = "screen_characterbox_06";
                    break;
                default:
                    TextId = "screen_characterbox_22";
                    break;
            }
            PartsRootDictionary[key].SetChildTextId("TitleText", TextId);
        }
    }

    /// <summary>
    /// Restyles the title bar's system button: the sprite becomes button_02, any Animation
    /// component is removed and the scale is reset to 1. The back button gets the back handler.
    /// </summary>
    public void SetTopMenuBackButton()
    {
        var key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var uiparts = PartsRootDictionary[key].GetUIParts("SystemButton");
            if (uiparts != null)
            {
                uiparts.Sprite.spriteName = "button_02";
                var component = uiparts.GetComponent<Animation>();
                if (component != null)
                {
                    Destroy(component);
                }
                uiparts.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("BackButton");
            if (buttonComponent != null)
            {
                buttonComponent.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// Back from an evolution result goes to the box menu and back from deck change returns to deck
    /// change, both as forward screen changes; any other origin pops the back-screen stack. Every
    /// path tears down through DestroyUIPrefabInstance.
    /// </summary>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        if (beforeScreen == BeforeScreen.ScreenEvolutionResult)
        {
            Toolbox.UIManager.SetNextScreen("ScreenBoxMenu", DestroyUIPrefabInstance);
        }
        else if (beforeScreen == BeforeScreen.ScreenDeckChange)
        {
            Toolbox.UIManager.SetNextScreen("ScreenDeckChange", DestroyUIPrefabInstance);
        }
        else
        {
            Toolbox.UIManager.SetBackScreen(DestroyUIPrefabInstance);
        }
    }

    public void HideBottomMenuSlideText()
    {
        var instance = GlobalMenuFactory.instance;
        if (instance != null)
        {
            instance.SetSlideTextVisibleState(false);
        }
    }

    /// <summary>
    /// Teardown plus a reset of the compose and sale data held in UserStatus. The material array is
    /// replaced by an empty one of the same length as maxComposeMaterialNum, and the base slot, the
    /// totals and FromComposeBaseSelect are cleared.
    /// </summary>
    public void DestroyUIPrefabInstanceAndDeleteData()
    {
        DestroyUIPrefabInstance();
        UserStatus.FromComposeBaseSelect = false;
        UserStatus.SelectedComposeMaterialSlotId = new int[5];
        UserStatus.SelectedIconSlotId = 0;
        UserStatus.TotalComposeExp = 0;
        UserStatus.TotalComposeNeedMoney = 0;
        UserStatus.TotalSaleAddMoney = 0;
    }

    /// <summary>
    /// Builds characterBoxList from the catalog in Catalog mode and from the player's characters
    /// otherwise, applies the attribute filter and sorts the result. Outside Catalog it also writes
    /// the box count into the global menu using NGUI colour tags: 105 characters with a maximum of
    /// 100 gives [990000]105[FFFFFF]/100, while 80 of 100 starts with [FFFFFF].
    /// </summary>
    public void AttributeFilter()
    {
        Character[] array = null;
        if (mode == Mode.Catalog)
        {
            array = CharacterCollection.CharacterList;
        }
        else
        {
            array = UserCharacter.CharacterList;
            int num = 0;
            if (array != null)
            {
                num = array.Length;
            }
            var maxMonsterBoxNum = UserStatus.MaxMonsterBoxNum;
            var str = (num > maxMonsterBoxNum) ? "[990000]" : "[FFFFFF]";
            var instance = GlobalMenuFactory.instance;
            if (instance != null)
            {
                instance.SetUnderText(str + num + "[FFFFFF]/" + maxMonsterBoxNum);
            }
        }
        // The boxes cover every AttributeId name but one, so holding that many ids means all are
        // ticked and the list is copied unfiltered. Otherwise a character stays if
        // AttributeId.none is ticked, if its attribute is ticked, or if it is currently selected,
        // so picks stay visible after filtering.
        if (filterMethod.Count < Enum.GetNames(typeof(AttributeId)).Length - 1)
        {
            characterBoxList = new List<Character>();
            foreach (var character in array)
            {
                var attributeId = Static.CharacterParamList.List[(CharaId)character.CharaId].AttributeId;
                if (filterMethod.Contains(AttributeId.none) || filterMethod.Contains(attributeId) || (tappedIconDictionary.ContainsKey(character.SlotId) && tappedIconDictionary[character.SlotId]))
                {
                    characterBoxList.Add(character);
                }
            }
        }
        else
        {
            characterBoxList = new List<Character>(array);
        }
        // Only on the first build: Catalog always starts sorted by character id, a stored
        // ListSortMethod of 0 is replaced by 9 (Rarity) and written back, and any other stored
        // value is cast to SortMethod.
        if (!isInit)
        {
            if (mode == Mode.Catalog)
            {
                sortTemp = SortMethod.CharacterId;
            }
            else if (UserStatus.ListSortMethod == 0)
            {
                UserStatus.ListSortMethod = 9;
                sortTemp = SortMethod.Rarity;
            }
            else
            {
                sortTemp = (SortMethod)UserStatus.ListSortMethod;
            }
        }
        SortCharacterList();
    }

    /// <summary>
    /// Sorts characterBoxList in place with the comparer chosen by sortTemp. The Ability, Shozoku
    /// and Rarity sorts then group the sorted list, so each group's list keeps the sorted order.
    /// Every other sort leaves characterBoxDictionary null, which selects the plain grid.
    /// </summary>
    public void SortCharacterList()
    {
        characterBoxDictionary = null;
        switch (sortTemp)
        {
            case SortMethod.CharacterId:
                characterBoxList.Sort(SortTypeCharacterId);
                return;
            case SortMethod.Hp:
                characterBoxList.Sort(SortTypeHp);
                return;
            case SortMethod.Attack:
                characterBoxList.Sort(SortTypeAttack);
                return;
            case SortMethod.Speed:
                characterBoxList.Sort(SortTypeSpeed);
                return;
            case SortMethod.Luck:
                characterBoxList.Sort(SortTypeLuck);
                return;
            case SortMethod.Acquisition:
                characterBoxList.Sort(SortTypeAcquisition);
                return;
            case SortMethod.Attribute:
                characterBoxList.Sort(SortTypeAttribute);
                return;
            case SortMethod.Ability:
                characterBoxList.Sort(SortTypeAbility);
                characterBoxDictionary = MakeCharacterBoxDictionary(characterBoxList, GetAbilityId);
                return;
            case SortMethod.Shozoku:
                characterBoxList.Sort(SortTypeShozoku);
                characterBoxDictionary = MakeCharacterBoxDictionary(characterBoxList, GetAttachId);
                return;
            case SortMethod.Rarity:
                characterBoxList.Sort(SortTypeRarity);
                characterBoxDictionary = MakeCharacterBoxDictionary(characterBoxList, GetRarityId);
                return;
            default:
                return;
        }
    }

    private static int GetAttributeId(CharaId charaId)
    {
        return (int)Static.CharacterParamList.List[charaId].AttributeId;
    }

    private static int GetAttachId(CharaId charaId)
    {
        return Static.CharacterParamList.List[charaId].Attach;
    }

    private static int GetRarityId(CharaId charaId)
    {
        return (int)Static.CharacterParamList.List[charaId].RarityId;
    }

    private static int GetAbilityId(CharaId charaId)
    {
        return (int)Static.CharacterParamList.List[charaId].AbilityId;
    }

    /// <summary>
    /// Groups characters by the key the delegate returns, appending them in list order. For
    /// example, a rarity-sorted list with rarity ids 5, 5, 4 gives key 5 holding the first two
    /// characters and key 4 holding the third.
    /// </summary>
    private static Dictionary<int, List<Character>> MakeCharacterBoxDictionary(List<Character> list, GetKeyDelegate keyDelegate)
    {
        var dictionary = new Dictionary<int, List<Character>>();
        foreach (Character character in list)
        {
            var item = keyDelegate((CharaId)character.CharaId);
            if (!dictionary.ContainsKey(item))
            {
                dictionary.Add(item, new List<Character>());
            }
            dictionary[item].Add(character);
        }
        return dictionary;
    }

    /// <summary>
    /// Newest first: a larger TimeStamp sorts earlier, with the difference converted to int for the
    /// result.
    /// </summary>
    public int SortTypeAcquisition(Character chara1, Character chara2)
    {
        return (int)(chara2.TimeStamp - chara1.TimeStamp);
    }

    /// <summary>
    /// Ascending character id, with equal ids ordered newest first through SortTypeAcquisition. The
    /// stat and parameter comparers below fall back to this one on ties.
    /// </summary>
    public int SortTypeCharacterId(Character chara1, Character chara2)
    {
        var num = chara1.CharaId - chara2.CharaId;
        if (num == 0)
        {
            return SortTypeAcquisition(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Highest total first, where the total is base plus bonus. For example, chara1 at 100+20 and
    /// chara2 at 90+50 gives 140 - 120 = 20, which is positive, so chara2 sorts first; equal totals
    /// fall back to character id.
    /// </summary>
    public int SortTypeHp(Character chara1, Character chara2)
    {
        var num = chara2.HitPoint + chara2.HitPointBonusPoint - (chara1.HitPoint + chara1.HitPointBonusPoint);
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Same ordering as SortTypeHp, on attack plus attack bonus.
    /// </summary>
    public int SortTypeAttack(Character chara1, Character chara2)
    {
        var num = chara2.AttackPoint + chara2.AttackBonusPoint - (chara1.AttackPoint + chara1.AttackBonusPoint);
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Speed totals are floats, so only the sign is returned, as -1 or 1. Casting a difference such
    /// as 0.5 to int would give 0 and count as a tie. A faster chara1 gives -1 and sorts first.
    /// </summary>
    public int SortTypeSpeed(Character chara1, Character chara2)
    {
        float addNum = (float)chara2.SpeedPoint + (float)chara2.SpeedBonusPoint - ((float)chara1.SpeedPoint + (float)chara1.SpeedBonusPoint);
        if (addNum < 0)
        {
            return -1;
        } else if (0 < addNum)
        {
            return 1;
        }
        return SortTypeCharacterId(chara1, chara2);
    }

    /// <summary>
    /// Same ordering as SortTypeHp, on luck plus luck bonus.
    /// </summary>
    public int SortTypeLuck(Character chara1, Character chara2)
    {
        var num = chara2.LuckPoint + chara2.LuckBonusPoint - (chara1.LuckPoint + chara1.LuckBonusPoint);
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Ascending attribute id from the static parameter table; ties are ordered by character id.
    /// </summary>
    public int SortTypeAttribute(Character chara1, Character chara2)
    {
        var num = (int)Static.CharacterParamList.List[(CharaId)chara1.CharaId].AttributeId - (int)Static.CharacterParamList.List[(CharaId)chara2.CharaId].AttributeId;
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Ascending Attach value from the parameter table, with ties by character id; the Shozoku sort
    /// groups by this same value.
    /// </summary>
    public int SortTypeShozoku(Character chara1, Character chara2)
    {
        var num = Static.CharacterParamList.List[(CharaId)chara1.CharaId].Attach - Static.CharacterParamList.List[(CharaId)chara2.CharaId].Attach;
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// The operands are swapped compared with the attribute and ability comparers, so a higher
    /// RarityId comes first.
    /// </summary>
    public int SortTypeRarity(Character chara1, Character chara2)
    {
        var num = (int)Static.CharacterParamList.List[(CharaId)chara2.CharaId].RarityId - (int)Static.CharacterParamList.List[(CharaId)chara1.CharaId].RarityId;
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Ascending AbilityId with ties by character id. Grouping uses the same key, and key 0 gets
    /// the bar text from screen_characterbox_08.
    /// </summary>
    public int SortTypeAbility(Character chara1, Character chara2)
    {
        var num = (int)Static.CharacterParamList.List[(CharaId)chara1.CharaId].AbilityId - (int)Static.CharacterParamList.List[(CharaId)chara2.CharaId].AbilityId;
        if (num == 0)
        {
            return SortTypeCharacterId(chara1, chara2);
        }
        return num;
    }

    /// <summary>
    /// Prepares the sort window. It highlights the button for the stored sort (button 1 when none
    /// is stored) and points filterButton1 through filterButton9 at the sort handler. It then ticks
    /// every attribute box whose id is not yet in filterMethod, where box j stands for
    /// (AttributeId)(j - 1), and wires each box and the change button.
    /// </summary>
    public void InitSortWindow()
    {
        var key = PrefabName.SortWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var sortNum = 1;
            if (UserStatus.ListSortMethod != 0)
            {
                sortNum = UserStatus.ListSortMethod;
            }
            var uiparts = PartsRootDictionary[key].GetUIParts("filterButton" + sortNum);
            if (uiparts != null)
            {
                uiparts.Sprite.spriteName = "sort_select_button_2";
            }
            for (var i = 1; i <= Enum.GetNames(typeof(SortMethod)).Length - 1; i++)
            {
                var buttonComponent = PartsRootDictionary[key].GetButtonComponent("filterButton" + i);
                if (buttonComponent != null)
                {
                    buttonComponent.OnTapDelegate = TappedSortWindowSortMethodButton;
                }
            }
            for (var j = 1; j <= Enum.GetNames(typeof(AttributeId)).Length - 1; j++)
            {
                // Only ids not yet present are added and drawn ticked, so filterMethod never holds
                // an id twice.
                if (!filterMethod.Contains((AttributeId)(j - 1)))
                {
                    filterMethod.Add((AttributeId)(j - 1));
                    var uiparts2 = PartsRootDictionary[key].GetUIParts("selectBox" + j);
                    if (uiparts2 != null)
                    {
                        uiparts2.Sprite.spriteName = "sort_coror_button_2";
                    }
                }
                var buttonComponent2 = PartsRootDictionary[key].GetButtonComponent("selectBox" + j);
                if (buttonComponent2 != null)
                {
                    buttonComponent2.OnTapDelegate = TappedSortWindowAttributeButton;
                }
            }
            var buttonComponent3 = PartsRootDictionary[key].GetButtonComponent("changeButton");
            if (buttonComponent3 != null)
            {
                buttonComponent3.OnTapDelegate = TappedSortWindowChangeButton;
            }
        }
    }

    /// <summary>
    /// Stores the tapped sort in both sortTemp and UserStatus.ListSortMethod, then redraws every
    /// sort button unticked except the one matching the stored value. Nothing is re-sorted until
    /// the change button is tapped.
    /// </summary>
    public void TappedSortWindowSortMethodButton(GameObject obj)
    {
        var key = PrefabName.SortWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var num = MirabexUIUtility.ExtractObjectNameToInt(obj);
            sortTemp = (SortMethod)num;
            UserStatus.ListSortMethod = num;
            for (var i = 1; i <= Enum.GetNames(typeof(SortMethod)).Length - 1; i++)
            {
                var uiparts = PartsRootDictionary[key].GetUIParts("filterButton" + i);
                if (uiparts != null)
                {
                    uiparts.Sprite.spriteName = "sort_select_button_1";
                }
                if (i == UserStatus.ListSortMethod)
                {
                    uiparts.Sprite.spriteName = "sort_select_button_2";
                }
            }
        }
    }

    /// <summary>
    /// Toggles attribute boxes. Box 1 toggles all of them: when filterMethod holds AttributeId.none
    /// it unticks every box, otherwise it ticks every box. Any other box toggles its own id;
    /// unticking also removes AttributeId.none and shows box 1 unticked, while ticking does not
    /// re-tick box 1.
    /// </summary>
    public void TappedSortWindowAttributeButton(GameObject obj)
    {
        var key = PrefabName.SortWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var num = MirabexUIUtility.ExtractObjectNameToInt(obj);
            if (num == 1)
            {
                if (filterMethod.Contains(AttributeId.none))
                {
                    for (var i = 1; i <= Enum.GetNames(typeof(AttributeId)).Length - 1; i++)
                    {
                        if (filterMethod.Contains((AttributeId)(i - 1)))
                        {
                            filterMethod.Remove((AttributeId)(i - 1));
                            var uiparts = PartsRootDictionary[key].GetUIParts("selectBox" + i);
                            if (uiparts != null)
                            {
                                uiparts.Sprite.spriteName = "sort_coror_button_1";
                            }
                        }
                    }
                    return;
                }
                for (var j = 1; j <= Enum.GetNames(typeof(AttributeId)).Length - 1; j++)
                {
                    if (!filterMethod.Contains((AttributeId)(j - 1)))
                    {
                        filterMethod.Add((AttributeId)(j - 1));
                        var uiparts2 = PartsRootDictionary[key].GetUIParts("selectBox" + j);
                        if (uiparts2 != null)
                        {
                            uiparts2.Sprite.spriteName = "sort_coror_button_2";
                        }
                    }
                }
                return;
            }
            else
            {
                if (filterMethod.Contains((AttributeId)(num - 1)))
                {
                    filterMethod.Remove((AttributeId)(num - 1));
                    if (filterMethod.Contains(AttributeId.none))
                    {
                        filterMethod.Remove(AttributeId.none);
                    }
                    var uiparts = PartsRootDictionary[key].GetUIParts("selectBox" + num);
                    if (uiparts != null)
                    {
                        uiparts.Sprite.spriteName = "sort_coror_button_1";
                    }
                    var uiparts3 = PartsRootDictionary[key].GetUIParts("selectBox1");
                    if (uiparts3 != null)
                    {
                        uiparts3.Sprite.spriteName = "sort_coror_button_1";
                    }
                    return;
                }
                filterMethod.Add((AttributeId)(num - 1));
                var uiparts4 = PartsRootDictionary[key].GetUIParts("selectBox" + num);
                if (uiparts4 != null)
                {
                    uiparts4.Sprite.spriteName = "sort_coror_button_2";
                }
            }
        }
    }

    /// <summary>
    /// Closes the sort window and rebuilds the list with the stored sort, then releases the popup
    /// state and the tap blocker; the attribute filter takes effect here as well.
    /// </summary>
    public void TappedSortWindowChangeButton(GameObject obj)
    {
        var key = PrefabName.SortWindow.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(false);
            ReSortList((SortMethod)UserStatus.ListSortMethod);
            isPopUp = false;
            EnableTapBlocker(false);
        }
    }

    /// <summary>
    /// Scrolling is allowed unless ListEndPosition is negative, which happens when the list is
    /// shorter than the visible range, that is, when scrollListHeight - scrollRange &lt; 0.
    /// </summary>
    public bool IsSlide()
    {
        bool result = true;
        if (SlideManager.ListEndPosition < 0)
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Creates the shared scroll bar on the first call only, sizes it to 640 times the visible
    /// share of the list and routes the slide position into it. For example, a visible range of 648
    /// over a list of 1296 gives a 320 unit bar, and position 324 between list ends 0 and 648 gives
    /// rate 0.5.
    /// </summary>
    private void SetScrollBar()
    {
        var gameObject = Toolbox.UIManager.GetPanel("GUI", false);
        if (gameObject != null )
        {
            if (scrollBar == null)
            {
                scrollBar = MirabexCommonScrollbar.Create(gameObject);
                Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);
            }
            scrollBar.transform.localPosition = new Vector3(307.2f, 300.6f, 0f);
            scrollBar.SetBarSize(640, (int)(640f * scrollRange / scrollListHeight));
            SlideManager.scrollRate = delegate(float pos) {
                var scrollPos = pos / (SlideManager.ListEndPosition - SlideManager.ListStartPosition);
                // The clamp keeps overscroll past either end from pushing the rate outside 0 to 1.
                scrollPos = Mathf.Clamp(scrollPos, 0f, 1f);
                scrollBar.SetRate(scrollPos);
            };
            Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
        }
    }

    /// <summary>
    /// Coroutine that filters and sorts the list, instantiates the ListHanger prefab, adds a slide
    /// manager to this object and lays out one icon per character in rows of five. It yields a
    /// frame every ten icons so a long box is spread over frames, then measures the list and sets
    /// the slide limits and scroll bar. If the prefab or ListRoot is missing, nothing is built.
    /// </summary>
    public IEnumerator SetCharacterList()
    {
        AttributeFilter();
        var resource = Resources.Load("UI/PartsPrefabs/ListHanger") as GameObject;
        var Anchor = Toolbox.UIManager.GetPanel("GUI", false);
        ListPrefab = GarbezaUIUtility.AddChild(Anchor, resource);
        if (ListPrefab != null)
        {
            ListRoot = GarbezaUIUtility.FindChildRecursively(ListPrefab.transform, "ListRoot");
            if (ListRoot != null)
            {
                var iconNum = (float)characterBoxList.Count;
                // The row count rounds up: 12 characters give ceil(12 / 5) = 3 rows, with the last
                // row holding two icons.
                var listLineNum = (int)Math.Ceiling((double)(iconNum / 5f));
                // The width left after five icons is split into six equal gaps, one at each side
                // and four between. With a base width of 640 and deltaFactor 0 that is (640 - 480)
                // / 6 = 26.67, so three rows give a height of 3 * (96 + 26.67) + 26.67 = 394.67.
                float iconSpace = (GarbezaUIResolution.baseSize.x - deltaFactor - (ICON_SIZE * 5)) / 6;
                var listHeight = (ICON_SIZE + iconSpace) * listLineNum + iconSpace;
                SlideManager = gameObject.AddComponent<MirabexUISlideManager>();
                SlideManager.SetSlideObject(ListRoot.gameObject);
                SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.ListHangerVertical;
                SlideManager.ListStartPosition = 0f;
                // The formula is -(H / 2) - LIST_START_POSITION; with the default -172 and a base
                // height of 1136 it gives -568 + 172 = -396.
                SlideManager.ListEnableStartPosition = -(GarbezaUIResolution.baseSize.y / 2f) - LIST_START_POSITION;
                // Evaluated here from the limits set so far; ListEndPosition is recomputed after
                // layout and this flag is set again.
                SlideManager.canSlide = IsSlide();
                foreach (var camera in Camera.allCameras)
                {
                    if (camera.name == "Camera2D")
                    {
                        twoDimensionCamera = camera;
                    }
                }
                // Plain grid when no grouping exists. Icon (i, j) takes index (i - 1) * 5 + j - 1,
                // so row 2, column 3 is index 7, and the inner loop stops at the first index past
                // the end of the list.
                if (characterBoxDictionary == null)
                {
                    for (var i = 1; i <= listLineNum; i++)
                    {
                        for (var j = 1; j <= 5; j++)
                        {
                            var index = (i - 1) * 5 + j - 1;
                            if (characterBoxList.Count <= index)
                            {
                                break;
                            }
                            var iconPos = new Vector3(0f, 0f, 0f);
                            // Icon centre: the left edge of the usable width, plus j - 1 icons and
                            // j gaps, plus half an icon. For column 1 with width 640, deltaFactor
                            // 0 and gap 26.67 that is -320 + 26.67 + 48 = -245.33.
                            iconPos.x = -((GarbezaUIResolution.baseSize.x - deltaFactor) / 2f) + ((ICON_SIZE * (j - 1)) + (iconSpace * j)) + (ICON_SIZE/2);
                            // Rows step down from the top edge in the same way, and the negative
                            // LIST_START_POSITION moves the whole grid down.
                            iconPos.y = GarbezaUIResolution.baseSize.y / 2f - (ICON_SIZE * (i - 1) + iconSpace * i) - (ICON_SIZE/2) + LIST_START_POSITION;
                            MakeIcon(characterBoxList[index], iconPos);
                            // index % 10 == 9 yields after the 10th, 20th and later icons.
                            if (index % 10 == 9)
                            {
                                yield return null;
                            }
                        }
                    }
                }
                else
                {
                    // Grouped layout, where NowHeight is the running distance down from the top.
                    // Each group first adds 60 for its bar, then every fifth icon starts a new row
                    // by adding ICON_SIZE plus one gap, and each icon is placed at NowHeight minus
                    // one gap below the top.
                    var categoryLabelX = -((GarbezaUIResolution.baseSize.x - deltaFactor) / 2f);
                    float NowHeight = 0;
                    foreach (var key in characterBoxDictionary.Keys)
                    {
                        var count = 0;
                        NowHeight += SLIDE_REVERSE_SPEED;
                        var barPos = new Vector3(categoryLabelX, GarbezaUIResolution.baseSize.y / 2f + LIST_START_POSITION - NowHeight, 0f);
                        MakeAbilityBar(key, barPos);
                        foreach (Character chara in characterBoxDictionary[key])
                        {
                            // count restarts for each group, so every group begins on a fresh row
                            // and the yield below fires after every tenth icon within a group.
                            var horizontalNum = count % 5;
                            if (horizontalNum == 0)
                            {
                                NowHeight += ICON_SIZE + iconSpace;
                            }
                            var iconPos = new Vector3(0f, 0f, 0f);
                            iconPos.x = -((GarbezaUIResolution.baseSize.x - deltaFactor) / 2f) + (ICON_SIZE * horizontalNum + iconSpace * (horizontalNum + 1)) + (ICON_SIZE/2);
                            iconPos.y = GarbezaUIResolution.baseSize.y / 2f + LIST_START_POSITION +  iconSpace - NowHeight;
                            MakeIcon(chara, iconPos);
                            count++;
                            if (count%ROADING_GRANULARITY == 0)
                            {
                                yield return null;
                            }
                        }
                        // listHeight ends as the running height after the last group plus one gap.
                        listHeight = NowHeight + iconSpace;
                    }
                }
                scrollListHeight = listHeight;
                // The visible range is the scaled base height plus the negative LIST_END_POSITION,
                // minus BOXPOPUP_HEIGHT when the bottom popup is up. For example, a scaled height
                // of 1136 with -310 gives 826, or 648 in Sale and ComposeMaterial.
                scrollRange = GarbezaUIResolution.baseSize.y * GarbezaUIResolution.aspectRateY + LIST_END_POSITION;
                if (mode == Mode.ComposeMaterial ||  mode == Mode.Sale) {
                    scrollRange = GarbezaUIResolution.baseSize.y * GarbezaUIResolution.aspectRateY + LIST_END_POSITION - BOXPOPUP_HEIGHT;
                }
                // ListEndPosition is how far the list can travel. The enable end adds
                // -LIST_END_POSITION, because (H / 2) - (H / 2 + LIST_END_POSITION) reduces to
                // that, so 648 with -310 gives 958.
                SlideManager.ListEndPosition = scrollListHeight - scrollRange;
                SlideManager.ListEnableEndPosition = SlideManager.ListEndPosition + (GarbezaUIResolution.baseSize.y / 2f - (GarbezaUIResolution.baseSize.y / 2f + LIST_END_POSITION));
                SlideManager.canSlide = IsSlide();
                SetScrollBar();
                yield break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Builds one list cell: a holder named IconBase_ plus the slot id, and an icon registered in
    /// CreatedIconDictionary with a label that follows the sort (attack, HP, speed, luck, otherwise
    /// level). The icon gets a button named slotId_ plus the slot id, a 96 by 96 collider, the tap,
    /// pressedProc and press handlers, badges and greying from UpdateIcon, and a
    /// MirabexIconBaseSwitcher.
    /// </summary>
    private void MakeIcon(Character chara, Vector3 iconPosition)
    {
        var gameObject = GarbezaUIUtility.AddChild(ListRoot.gameObject, null);
        gameObject.name = "IconBase_" + chara.SlotId;
        var mirabexBundleIconSprite =
            MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPosition, new Vector3(1f, 1f, 1f), gameObject);
        // Add throws if the slot id is already present, so each character's SlotId must be unique
        // within one build.
        CreatedIconDictionary.Add(chara.SlotId, mirabexBundleIconSprite);
        var labelTapMethod = MirabexBundleIconSprite.IconLabelTextType.Lv;
        switch ((SortMethod)UserStatus.ListSortMethod)
        {
            case SortMethod.Attack:
                labelTapMethod = MirabexBundleIconSprite.IconLabelTextType.attack;
                break;
            case SortMethod.Hp:
                labelTapMethod = MirabexBundleIconSprite.IconLabelTextType.hitPoint;
                break;
            case SortMethod.Speed:
                labelTapMethod = MirabexBundleIconSprite.IconLabelTextType.speed;
                break;
            case SortMethod.Luck:
                labelTapMethod = MirabexBundleIconSprite.IconLabelTextType.luck;
                break;
        }
        if (mode == Mode.Catalog)
        {
            // Catalog entries whose status is look are drawn from the resource id alone with the
            // last flag true; other entries show the character with its id as the label.
            // DetermineGrayout greys look entries and DetermineTapAction ignores taps on them.
            if (CharacterCollection.DataList[(CharaId)chara.CharaId].Status == Mirabex.CharacterCollection.nStatus.look)
            {
                mirabexBundleIconSprite.SetIcon(Static.CharacterParamList.List[(CharaId)chara.CharaId].ResourceIdInt(), null, 0, true);
            } else {
                mirabexBundleIconSprite.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.charaId, null, 0, false);
            }
        } else {
            mirabexBundleIconSprite.SetIconFromCharacter(chara, labelTapMethod, null, 0, false);
        }
        var poi = mirabexBundleIconSprite.gameObject.AddComponent<GarbezaUICommonButton>();
        poi.TapAnimation = false;
        var boxCollider = mirabexBundleIconSprite.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(ICON_SIZE, ICON_SIZE, 0);
        // Tap handlers read the slot id back from this name, and SelectedMaterial finds icons with
        // GameObject.Find on it, so the slotId_ prefix and the number must stay as they are.
        poi.name = "slotId_" + chara.SlotId;
        poi.OnTapDelegate = TappedCharacterIcon;
        poi.pressedProc = PressingCharacterIcon;
        poi.OnPressDelegate = PressedCharacterIcon;
        UpdateIcon(mirabexBundleIconSprite, chara);
        var mirabexIconBaseSwitcher = gameObject.AddComponent<MirabexIconBaseSwitcher>();
        mirabexIconBaseSwitcher.icon = mirabexBundleIconSprite.gameObject;
        if (twoDimensionCamera != null)
        {
            mirabexIconBaseSwitcher.iconCamera = twoDimensionCamera;
        }
        Toolbox.ScreenSlideManager.AddSlideObject(gameObject);
    }

    /// <summary>
    /// Category bar above a group in grouped layouts, labelled according to
    /// UserStatus.ListSortMethod. Ability key 0 gets the screen_characterbox_08 text and other keys
    /// get the ability name; Shozoku keys get the attach name. Rarity repeats the
    /// screen_characterbox_09 text key times, so key 3 shows it three times.
    /// </summary>
    private void MakeAbilityBar(int key, Vector3 position)
    {
        var resource = Resources.Load("UI/PartsPrefabs/AbilityBar") as GameObject;
        var gameObject = GarbezaUIUtility.AddChild(ListRoot.gameObject, resource);
        gameObject.name = "AbilityBar_" + key;
        var componentInChildren = gameObject.GetComponentInChildren<UILabel>();
        if (componentInChildren != null)
        {
            var str = string.Empty;
            switch ((SortMethod)UserStatus.ListSortMethod)
            {
                case SortMethod.Ability:
                    if (key == 0)
                    {
                        str = Toolbox.SystemText.Get("screen_characterbox_08");
                    }
                    else
                    {
                        str = Static.AbilityParam.DataList[(AbilityId)key].AbilityName;
                    }
                    break;
                case SortMethod.Shozoku:
                    str = Static.AttachParamManager.DataList[key].Name;
                    break;
                case SortMethod.Rarity:
                    for (var i = 0; i < key; i++)
                    {
                        str += Toolbox.SystemText.Get("screen_characterbox_09");
                    }
                    break;
            }
            componentInChildren.text = str;
        }
        gameObject.transform.localPosition = position;
    }

    /// <summary>
    /// Badge state for an icon outside Catalog, where the first match wins. The compose or
    /// evolution base character (UserStatus.SelectedIconSlotId) is Pointing, then come Lock, Using
    /// and New. Catalog icons are always None.
    /// </summary>
    private IconState DetermineIconState(Character chara)
    {
        if (mode != Mode.Catalog)
        {
            if (mode == Mode.ComposeMaterial || mode == Mode.ComposeBase || mode == Mode.Evolution)
            {
                if (chara.SlotId == UserStatus.SelectedIconSlotId)
                {
                    return IconState.Pointing;
                }
            }
            if (chara.IsLock)
            {
                return IconState.Lock;
            }
            if (chara.IsUsedDeck())
            {
                return IconState.Using;
            }
            if (chara.IsNew)
            {
                return IconState.New;
            }
        }
        return IconState.None;
    }

    /// <summary>
    /// Greyed icons per mode, largely parallel to DetermineTapAction. DeckChange greys the
    /// character already in the chosen slot and characters not allowed in decks; ComposeBase greys
    /// picked materials and non-deck characters; ComposeMaterial greys locked or deck-used
    /// characters except the base. Evolution greys characters without an evolution target, Sale
    /// greys locked or deck-used ones, and Catalog greys look entries.
    /// </summary>
    private bool DetermineGrayout(Character chara)
    {
        switch (mode)
        {
            case Mode.DeckChange:
                // SelectedDeckSlot holds the deck id at index 0 and the slot number (1 to 3) at
                // index 1, which is how IsUseDeck reads them.
                if (IsUseDeck((DeckId)UserStatus.SelectedDeckSlot[0], UserStatus.SelectedDeckSlot[1], chara.SlotId))
                {
                    return true;
                }
                if (!Static.CharacterParamList.List[(CharaId)chara.CharaId].IsEnableDeck)
                {
                    return true;
                }
                break;
            case Mode.ComposeBase:
                if (UserStatus.SelectedComposeMaterialSlotId != null)
                {
                    if (UserStatus.SelectedComposeMaterialSlotId.Contains(chara.SlotId))
                    {
                        return true;
                    }
                }
                if (!Static.CharacterParamList.List[(CharaId)chara.CharaId].IsEnableDeck)
                {
                    return true;
                }
                break;
            case Mode.ComposeMaterial:
                if (chara.IsLock || chara.IsUsedDeck())
                {
                    if (chara.SlotId != UserStatus.SelectedIconSlotId)
                    {
                        return true;
                    }
                }
                break;
            case Mode.Evolution:
                if (Static.CharacterParamList.List[(CharaId)chara.CharaId].EvolveCharaId == 0)
                {
                    return true;
                }
                break;
            case Mode.Sale:
                if (chara.IsLock || chara.IsUsedDeck())
                {
                    return true;
                }
                break;
            case Mode.Catalog:
                if (CharacterCollection.DataList[(CharaId)chara.CharaId].Status == Mirabex.CharacterCollection.nStatus.look)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Recomputes the badges and the grey state from the character's current flags; it is also
    /// handed to the information view as iconSpriteDelegate.
    /// </summary>
    private void UpdateIcon(MirabexBundleIconSprite iconParts, Character chara)
    {
        ChangeCharacterBoxIconLabelState(iconParts, chara, DetermineIconState(chara), true);
        iconParts.SetGray(DetermineGrayout(chara));
    }

    /// <summary>
    /// Rebuilds the list after a sort or filter change. The selected slot ids are copied first, and
    /// tappedIconDictionary is kept so AttributeFilter still shows picked characters; badges, icons
    /// and the object map are discarded and rebuilt. Totals such as totalSaleMoney are left alone
    /// because the selection itself does not change.
    /// </summary>
    private void ReSortList(SortMethod sortMethod)
    {
        pointingListBackup = new int[pointingSlotIdList.Count];
        for (var i = 0; i < pointingSlotIdList.Count; i++)
        {
            pointingListBackup[i] = pointingSlotIdList[i];
        }
        SlideManager.canSlide = false;
        SlideManager.RemoveSlideObject();
        foreach (var gameObject in pointerList)
        {
            Destroy(gameObject);
        }
        pointerList = new List<GameObject>();
        IconDictionary = new Dictionary<int, GameObject>();
        Destroy(ListPrefab);
        CreatedIconDictionary = new Dictionary<int, MirabexBundleIconSprite>();
        tappedIconObjectDictionary = new Dictionary<int, GameObject>();
        pointingSlotIdList = new List<int>();
        ListPrefab = null;
        ListRoot = null;
        UserStatus.ListSortMethod = (int)sortMethod;
        ShowNowLoading();
        StartCoroutine(SetCharacterCoroutine(EndReSortList));
    }

    /// <summary>
    /// Reapplies the selection in its original order, so the badge numbers match those before the
    /// rebuild; slot ids whose icon was not rebuilt are skipped.
    /// </summary>
    private void EndReSortList()
    {
        foreach (var slotId in pointingListBackup)
        {
            if (CreatedIconDictionary.ContainsKey(slotId))
            {
                AddPointingList(CreatedIconDictionary[slotId].gameObject, slotId);
            }
        }
        Toolbox.NowLoadingManager.StopNowLoading();
    }

    /// <summary>
    /// What a tap does in each mode: None ignores it, Infomation opens details and Normal runs the
    /// mode's action. CharacterBox always opens details; ComposeMaterial opens details for locked,
    /// deck-used or base characters; DeckChange and ComposeBase ignore the same characters they
    /// grey out.
    /// </summary>
    private IconTappedAction DetermineTapAction(Character chara)
    {
        switch (mode)
        {
            case Mode.DeckChange:
                if (IsUseDeck((DeckId)UserStatus.SelectedDeckSlot[0], UserStatus.SelectedDeckSlot[1], chara.SlotId))
                {
                    return IconTappedAction.None;
                }
                if (!Static.CharacterParamList.List[(CharaId)chara.CharaId].IsEnableDeck)
                {
                    return IconTappedAction.None;
                }
                break;
            case Mode.ComposeBase:
                if (UserStatus.SelectedComposeMaterialSlotId != null)
                {
                    if (UserStatus.SelectedComposeMaterialSlotId.Contains(chara.SlotId))
                    {
                        return IconTappedAction.None;
                    }
                }
                if (!Static.CharacterParamList.List[(CharaId)chara.CharaId].IsEnableDeck)
                {
                    return IconTappedAction.None;
                }
                break;
            case Mode.ComposeMaterial:
                if (chara.IsLock || chara.IsUsedDeck() || chara.SlotId == UserStatus.SelectedIconSlotId)
                {
                    return IconTappedAction.Infomation;
                }
                break;
            case Mode.Evolution:
                if (Static.CharacterParamList.List[(CharaId)chara.CharaId].EvolveCharaId == 0)
                {
                    return IconTappedAction.Infomation;
                }
                break;
            case Mode.Sale:
                if (chara.IsLock || chara.IsUsedDeck())
                {
                    return IconTappedAction.Infomation;
                }
                break;
            case Mode.CharacterBox:
                return IconTappedAction.Infomation;
            case Mode.Catalog:
                if (CharacterCollection.DataList[(CharaId)chara.CharaId].Status == Mirabex.CharacterCollection.nStatus.look)
                {
                    return IconTappedAction.None;
                }
                return IconTappedAction.Infomation;
        }
        return IconTappedAction.Normal;
    }
    // アイコンをタップしたときのメッソド
    public void TappedCharacterIcon(GameObject obj)
    {
        if (isPopUp)
        {
            return;
        }
        // Reads the slot id from the icon's name. Catalog resolves it through
        // CharacterCollection.getCharaId, and the other modes through UserCharacter.getSlotId.
        SelectedIconSlotId = MirabexUIUtility.ExtractObjectNameToInt(obj);
        var chara = (mode != Mode.Catalog) ? UserCharacter.getSlotId(SelectedIconSlotId) : CharacterCollection.getCharaId(SelectedIconSlotId);
        var tapAction = DetermineTapAction(chara);
        switch (tapAction)
        {
            // Normal actions: DeckChange opens the swap popup and ComposeBase the base popup;
            // ComposeMaterial and Sale toggle the pick; Evolution stores the slot id in UserStatus
            // and moves to ScreenEvolutionConfirm.
            case IconTappedAction.Normal:
                switch (mode)
                {
                    case Mode.DeckChange:
                        isPopUp = true;
                        ShowDeckChangePopUp();
                        return;
                    case Mode.ComposeBase:
                        ShowComposePopup();
                        return;
                    case Mode.ComposeMaterial:
                        ComposeMaterialSelect(obj);
                        return;
                    case Mode.Evolution:
                        UserStatus.SelectedIconSlotId = SelectedIconSlotId;
                        Toolbox.UIManager.SetNextScreen("ScreenEvolutionConfirm", DestroyUIPrefabInstance);
                        return;
                    case Mode.Sale:
                        SaleSelect(obj);
                        return;
                    default:
                        return;
                }
            case IconTappedAction.Infomation:
                // The CreatedIconDictionary lookup throws if the tapped slot has no icon in the
                // current build.
                ShowCharacterInfomation(chara, CreatedIconDictionary[SelectedIconSlotId]);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Handler wired as pressedProc. For icons whose tap would run the mode's action, it opens the
    /// information view instead; it does nothing while the list is being dragged, a popup is open
    /// or the button is disabled. Disable stays true after it runs, so it acts once until
    /// PressedCharacterIcon clears the flag.
    /// </summary>
    public void PressingCharacterIcon(GameObject obj)
    {
        var component = obj.GetComponent<GarbezaUICommonButton>();
        if (component != null && !component.Disable && !SlideManager.isFingerMoving && !isPopUp)
        {
            var num = MirabexUIUtility.ExtractObjectNameToInt(obj);
            Character chara = null;
            chara = (mode != Mode.Catalog) ? UserCharacter.getSlotId(num) : CharacterCollection.getCharaId(num);
            if (chara != null && DetermineTapAction(chara) == IconTappedAction.Normal)
            {
                component.Disable = true;
                ShowCharacterInfomation(chara, CreatedIconDictionary[num]);
                component.ForceButtonRelease();
            }
        }
    }

    public void PressedCharacterIcon(GameObject obj)
    {
        var component = obj.GetComponent<GarbezaUICommonButton>();
        if (component != null && component.Disable)
        {
            component.Disable = false;
        }
    }

    /// <summary>
    /// FinishDelegate of the information view: restores canSlide from IsSlide and reactivates every
    /// child of the GUI panel that ShowCharacterInfomation hid.
    /// </summary>
    public void SetCanSlideForDelegate()
    {
        if (this.IsSlide()) {
            this.SlideManager.canSlide = true;
        } else {
            this.SlideManager.canSlide = false;
        }
        var target = Toolbox.UIManager.GetPanel("GUI", false);
        foreach (Transform transform in target.transform)
        {
            transform.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every child of the GUI panel and stops sliding while the information view shows the
    /// character, and registers SetCanSlideForDelegate to undo this when the view finishes. Catalog
    /// switches the view with SwitchGlobalData, and the modes other than CharacterBox and Catalog
    /// call DisableLockIcon. Nothing happens without a CharacterInfomationFactory instance.
    /// </summary>
    private void ShowCharacterInfomation(Character chara, MirabexBundleIconSprite iconSprite = null)
    {
        var instance = CharacterInfomationFactory.instance;
        if (instance != null)
        {
            SlideManager.canSlide = false;
            var target = Toolbox.UIManager.GetPanel("GUI", false);
            foreach (Transform transform in target.transform)
            {
                transform.gameObject.SetActive(false);
            }
            instance.FinishDelegate = SetCanSlideForDelegate;
            instance.SetIconSprite(iconSprite);
            instance.iconSpriteDelegate = UpdateIcon;
            instance.ShowCharacterInfomation(chara);
            if (mode == Mode.Catalog)
            {
                instance.SwitchGlobalData();
                return;
            }
            if (mode != Mode.CharacterBox)
            {
                instance.DisableLockIcon();
            }
        }
    }

    /// <summary>
    /// Toggles the selection by key presence in tappedIconDictionary. It returns true when the slot
    /// became selected, which tells the callers to add rather than subtract the price or
    /// experience.
    /// </summary>
    private bool SwitchSelectedIcon(GameObject obj, int slotId)
    {
        if (tappedIconDictionary.ContainsKey(slotId))
        {
            RemovePointingList(obj, slotId);
            return false;
        }
        AddPointingList(obj, slotId);
        return true;
    }

    /// <summary>
    /// Puts badge number index + 1 on the icon at pointingSlotIdList[index]; the
    /// PartsRootDictionary entry NumBadge_ plus that number must exist or the indexer throws. The
    /// copied NumSprite is parented to ListRoot at the icon's local position and registered to fade
    /// and slide along with the list.
    /// </summary>
    private void AddBadge(int index)
    {
        var position = CreatedIconDictionary[pointingSlotIdList[index]].transform.localPosition;
        PartsRootDictionary[PrefabName.NumBadge + "_" + (index + 1)].SetChildText("NumLabel", (index + 1).ToString());
        var uiparts = PartsRootDictionary[PrefabName.NumBadge + "_" + (index + 1)].GetUIParts("NumSprite");
        var gameObject = GarbezaUIUtility.AddChild(ListRoot.gameObject, uiparts.gameObject);
        gameObject.transform.localPosition = position;
        pointerList.Add(gameObject);
        Toolbox.ScreenSlideManager.AddFadeParts(gameObject);
        Toolbox.ScreenSlideManager.AddSlideObject(gameObject);
    }

    /// <summary>
    /// Marks the slot and shrinks the icon to 0.8. Only a slot not yet in the order list is
    /// appended and given a badge, so repeating the call for the same slot adds no second badge.
    /// </summary>
    private void AddPointingList(GameObject obj, int slotId)
    {
        tappedIconDictionary[slotId] = true;
        tappedIconObjectDictionary[slotId] = obj;
        obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        if (!pointingSlotIdList.Contains(slotId))
        {
            pointingSlotIdList.Add(slotId);
            AddBadge(pointingSlotIdList.Count - 1);
        }
    }

    /// <summary>
    /// Unselects the slot and restores the icon's scale, then rebuilds every badge so the numbers
    /// stay consecutive: with picks A, B and C, removing B leaves A as 1 and C as 2.
    /// </summary>
    private void RemovePointingList(GameObject obj, int slotId)
    {
        tappedIconDictionary.Remove(slotId);
        tappedIconObjectDictionary.Remove(slotId);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        if (pointingSlotIdList.Contains(slotId))
        {
            pointingSlotIdList.Remove(slotId);
            foreach (var gameObject in pointerList)
            {
                Destroy(gameObject);
            }
            pointerList = new List<GameObject>();
            for (var i = 0; i < pointingSlotIdList.Count; i++)
            {
                AddBadge(i);
            }
        }
    }

    /// <summary>
    /// Clears every selection: resets the scale of each selected icon through
    /// tappedIconObjectDictionary, destroys all badges and replaces the four tracking collections.
    /// Callers reset their own totals.
    /// </summary>
    private void ResetPointed()
    {
        foreach (var keyValuePair in tappedIconDictionary)
        {
            if (keyValuePair.Value)
            {
                tappedIconObjectDictionary[keyValuePair.Key].transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        foreach (var gameObject in pointerList)
        {
            Destroy(gameObject);
        }
        pointerList = new List<GameObject>();
        pointingSlotIdList = new List<int>();
        tappedIconDictionary = new Dictionary<int, bool>();
        tappedIconObjectDictionary = new Dictionary<int, GameObject>();
    }

    /// <summary>
    /// Toggles a sale pick when the popup exists and either the cap is not reached or the icon is
    /// already picked. At ten picks a new icon is refused, but a picked one can still be removed.
    /// The sell price is added on a pick and subtracted on a removal, then the text is refreshed
    /// with the new count.
    /// </summary>
    private void SaleSelect(GameObject obj)
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key) && (CanSelectSaleCharacter() || (tappedIconDictionary.ContainsKey(SelectedIconSlotId) && tappedIconDictionary[SelectedIconSlotId])))
        {
            var character = UserCharacter.getSlotId(SelectedIconSlotId);
            var characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
            var sellMoney = Static.SellRateParam.GetSellMoney(characterParam);
            if (SwitchSelectedIcon(obj, SelectedIconSlotId))
            {
                totalSaleMoney += sellMoney;
            }
            else
            {
                totalSaleMoney -= sellMoney;
            }
            SetTextForSalePopup(totalSaleMoney, tappedIconObjectDictionary.Count);
        }
    }

    /// <summary>
    /// Wires the sale popup's NG button to clear the picks and its OK button to open the confirm
    /// dialog, zeroes the text, shows the popup and adds its collider. It also runs again after
    /// each finished sale.
    /// </summary>
    private void InitCharacterBoxPopupForSale()
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("NgButton");
            if (buttonComponent != null)
            {
                buttonComponent.OnTapDelegate = ResetSelectedSaleCharacter;
            }
            var buttonComponent2 = PartsRootDictionary[key].GetButtonComponent("OkButton");
            if (buttonComponent2 != null)
            {
                buttonComponent2.OnTapDelegate = CreateSaleConfirmWindow;
            }
            SetTextForSalePopup(0, 0);
            PartsRootDictionary[key].SetActive(true);
            SetPopupCollider(key, "comitPopup");
        }
    }

    /// <summary>
    /// Adds a popupWidth by popupHeight box collider to the named child of the given parts root;
    /// FindChildRecursively must find that child.
    /// </summary>
    private void SetPopupCollider(string prefabName, string popupName)
    {
        var uiparts = GarbezaUIUtility.FindChildRecursively(PartsRootDictionary[prefabName].transform, popupName);
        var boxCollider = uiparts.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(popupWidth, popupHeight, 1f);
    }

    /// <summary>
    /// Ignored while a popup is open; otherwise it zeroes the sale total, drops every pick and
    /// resets the text.
    /// </summary>
    private void ResetSelectedSaleCharacter(GameObject obj)
    {
        if (isPopUp)
        {
            return;
        }
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            totalSaleMoney = 0;
            ResetPointed();
            SetTextForSalePopup(0, 0);
        }
    }

    /// <summary>
    /// Fills the money line and the pick count against maxSaleCharacterNum from the
    /// screen_characterbox_10 and screen_characterbox_11 format strings. The experience line is
    /// blanked because SetMaterialTexts fills it in the same popup.
    /// </summary>
    private void SetTextForSalePopup(int totalMoney, int selectNum)
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetChildText("needMoney", string.Format(Toolbox.SystemText.Get("screen_characterbox_10"), totalMoney));
            PartsRootDictionary[key].SetChildText("getExp", string.Empty);
            PartsRootDictionary[key].SetChildText("resultLv", string.Format(Toolbox.SystemText.Get("screen_characterbox_11"), selectNum, maxSaleCharacterNum));
        }
    }

    /// <summary>
    /// Opens the sale confirmation only when something is picked and no popup is open; if a window
    /// named SaleConfirmWindow already exists, its buttons are reset instead. Otherwise it blocks
    /// taps and sliding and builds a message box on the FrontGUI panel, whose first button calls
    /// ResetSaleConfirmWindow and second calls SaleConfirm. The message's %charaPrice% gets prices
    /// summed afresh from the picked icons, and the box is lifted by 100.
    /// </summary>
    private void CreateSaleConfirmWindow(GameObject obj)
    {
        if (isPopUp)
        {
            return;
        }
        if (tappedIconObjectDictionary.Count > 0)
        {
            var gameObject = GameObject.Find("SaleConfirmWindow");
            if (gameObject == null)
            {
                isPopUp = true;
                EnableTapBlocker(true);
                SlideManager.canSlide = false;
                var panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
                var messageBox = MirabexCommonMessageBox.CreateCommonMessageBox("SaleConfirmWindow", panel);
                if (messageBox != null)
                {
                    var buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                    var buttonState = default(MirabexCommonMessageBox.MirabexMessageButtonState);
                    buttonState.buttonText = "lbl_btn_0001";
                    buttonState.buttonTap = ResetSaleConfirmWindow;
                    buttons.Add(buttonState);
                    buttonState.buttonText = "lbl_btn_0000";
                    buttonState.buttonTap = SaleConfirm;
                    buttons.Add(buttonState);
                    messageBox.SetMessageBoxTitleFromID("lbl_charabox_0002");
                    var text = Toolbox.SystemText.Get("lbl_charabox_0001");
                    var totalPrice = 0;
                    foreach (var item in tappedIconObjectDictionary)
                    {
                        var character = UserCharacter.getSlotId(MirabexUIUtility.ExtractObjectNameToInt(item.Value));
                        var characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
                        totalPrice += Static.SellRateParam.GetSellMoney(characterParam);
                    }
                    text = text.Replace("%charaPrice%", totalPrice.ToString());
                    messageBox.SetMessageBoxMessageFromText(text);
                    messageBox.SetMessageBoxButtonFromID(buttons.ToArray());
                    messageBox.TransformRoot.transform.localPosition = new Vector2(messageBox.TransformRoot.transform.localPosition.x, messageBox.TransformRoot.transform.localPosition.y + 100);
                    return;
                }
            }
            else
            {
                var component = gameObject.GetComponent<MirabexCommonMessageBox>();
                if (component != null)
                {
                    component.ButtonReset();
                }
            }
        }
    }

    /// <summary>
    /// isSale makes this run once per confirmation. It closes the dialog, collects the picked slot
    /// ids from the icon names and starts the SellCharacter request with SaleConfirmFinishCallBack.
    /// </summary>
    private void SaleConfirm(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (isSale)
        {
            return;
        }
        isSale = true;
        Destroy(msgBox.gameObject);
        var sellCharaSlotIds = new List<int>();
        foreach (var keyValuePair in tappedIconObjectDictionary)
        {
            sellCharaSlotIds.Add(MirabexUIUtility.ExtractObjectNameToInt(keyValuePair.Value));
        }
        Toolbox.NetworkManager.Setup(NetworkManager.Type.SellCharacter);
        Toolbox.NetworkManager.SetParam_SellCharacter(sellCharaSlotIds);
        StartCoroutine(Toolbox.NetworkManager.Connect(SaleConfirmFinishCallBack));
    }

    /// <summary>
    /// After the sell request returns, it plays the sell sound, resets the sale popup, clears every
    /// pick, badge and icon map, and zeroes the total. It then rebuilds the list, which reads
    /// UserCharacter.CharacterList again, and EndSaleFinish drops the tap blocker when the rebuild
    /// is done.
    /// </summary>
    private void SaleConfirmFinishCallBack(NetworkTaskBase.EndCode endCode)
    {

        MenuAudioManager.Play(MenuAudioManager.MenuSE.Sell);
        SlideManager.canSlide = false;
        SlideManager.RemoveSlideObject();
        InitCharacterBoxPopupForSale();
        foreach (var gameObject in pointerList)
        {
            Destroy(gameObject);
        }
        pointerList = new List<GameObject>();
        pointingSlotIdList = new List<int>();
        tappedIconDictionary = new Dictionary<int, bool>();
        tappedIconObjectDictionary = new Dictionary<int, GameObject>();

        IconDictionary = new Dictionary<int, GameObject>();
        Destroy(ListPrefab);
        CreatedIconDictionary = new Dictionary<int, MirabexBundleIconSprite>();
        ListPrefab = null;
        ListRoot = null;
        totalSaleMoney = 0;
        isPopUp = false;
        isSale = false;
        ShowNowLoading();
        StartCoroutine(SetCharacterCoroutine(EndSaleFinish));
    }

    private void EndSaleFinish()
    {
        EnableTapBlocker(false);
        Toolbox.NowLoadingManager.StopNowLoading();
    }

    /// <summary>
    /// Cancel path of the sale dialog: closes it and restores the popup state, sliding and the tap
    /// blocker, keeping the picks.
    /// </summary>
    private void ResetSaleConfirmWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        Destroy(msgBox.gameObject);
        isPopUp = false;
        SlideManager.canSlide = IsSlide();
        EnableTapBlocker(false);
    }

    /// <summary>
    /// Counts the picks (entries valued true) and allows another one while there are fewer than
    /// maxSaleCharacterNum.
    /// </summary>
    private bool CanSelectSaleCharacter()
    {
        var num = 0;
        foreach (var keyValuePair in tappedIconDictionary)
        {
            if (keyValuePair.Value)
            {
                num++;
            }
        }
        return num < maxSaleCharacterNum;
    }

    /// <summary>
    /// Toggles a material for the base character held in UserStatus.SelectedIconSlotId. The
    /// experience comes from the material's parameters against the base's attribute, and the cost
    /// from the material's total luck against the base's level. The first pick seeds the cost with
    /// MoneyBase; a removal that brings it to MoneyBase or below zeroes it, so with base B and one
    /// material costing m the cost goes to B + m and back to 0.
    /// </summary>
    private void ComposeMaterialSelect(GameObject obj)
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key) && (CanSelectComposeMaterial() || (tappedIconDictionary.ContainsKey(SelectedIconSlotId) && tappedIconDictionary[SelectedIconSlotId])))
        {
            var character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
            var characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
            var character2 = UserCharacter.getSlotId(SelectedIconSlotId);
            var characterParam2 = Static.CharacterParamList.List[(CharaId)character2.CharaId];
            var num = ScreenComposeConfirm.CalcComposeExp(characterParam2, characterParam.AttributeId);
            var num2 = ScreenComposeConfirm.CalcComposeMoney(character2.LuckPoint + character2.LuckBonusPoint, character.Level);
            if (SwitchSelectedIcon(obj, SelectedIconSlotId))
            {
                if (totalComposeMoney <= 0)
                {
                    totalComposeMoney = Static.ComposeParamManager.MoneyBase;
                }
                totalComposeAddExp += num;
                totalComposeMoney += num2;
            }
            else
            {
                totalComposeAddExp -= num;
                totalComposeMoney -= num2;
                if (totalComposeMoney <= Static.ComposeParamManager.MoneyBase)
                {
                    totalComposeMoney = 0;
                }
            }
            SetMaterialTexts();
        }
    }

    /// <summary>
    /// Sets up the material popup after the icons exist: NG clears the picks, OK returns to
    /// ScreenComposeConfirm, stored materials are picked again, the texts are filled, and the popup
    /// is shown with its collider.
    /// </summary>
    private void InitCharacterBoxPopupForCompose()
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("NgButton");
            if (buttonComponent != null)
            {
                buttonComponent.OnTapDelegate = ResetSelectedMaterial;
            }
            var buttonComponent2 = PartsRootDictionary[key].GetButtonComponent("OkButton");
            if (buttonComponent2 != null)
            {
                buttonComponent2.OnTapDelegate = GoBackToComposeConfirm;
            }
            SelectedMaterial();
            SetMaterialTexts();
            PartsRootDictionary[key].SetActive(true);
            SetPopupCollider(key, "comitPopup");
        }
    }

    /// <summary>
    /// Restores the materials stored in UserStatus.SelectedComposeMaterialSlotId, where 0 marks an
    /// empty entry; a null array is first replaced by an empty one of length maxComposeMaterialNum.
    /// Icons are found by their slotId_ name and picked again. The totals for all stored materials
    /// are added even when an icon is not found.
    /// </summary>
    private void SelectedMaterial()
    {
        if (UserStatus.SelectedComposeMaterialSlotId == null)
        {
            UserStatus.SelectedComposeMaterialSlotId = new int[maxComposeMaterialNum];
        }
        var list = new List<int>();
        foreach (var num in UserStatus.SelectedComposeMaterialSlotId)
        {
            if (num != 0)
            {
                list.Add(num);
            }
        }
        if (list.Count > 0)
        {
            foreach (var num2 in list)
            {
                var str = "slotId_" + num2;
                var gameObject = GameObject.Find(str);
                if (gameObject != null)
                {
                    AddPointingList(gameObject, num2);
                }
            }
            var character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
            var characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
            totalComposeAddExp += ScreenComposeConfirm.CalcComposeTotalExp(characterParam.AttributeId, list.ToArray());
            totalComposeMoney += ScreenComposeConfirm.CalcComposeTotalMoney(character.Level, list.ToArray());
        }
    }

    /// <summary>
    /// Same count as CanSelectSaleCharacter, with maxComposeMaterialNum as the cap.
    /// </summary>
    private bool CanSelectComposeMaterial()
    {
        var num = 0;
        foreach (var keyValuePair in tappedIconDictionary)
        {
            if (keyValuePair.Value)
            {
                num++;
            }
        }
        return num < maxComposeMaterialNum;
    }

    /// <summary>
    /// NG button of the material popup: zeroes both totals, drops all picks and refreshes the text.
    /// </summary>
    private void ResetSelectedMaterial(GameObject go)
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            totalComposeMoney = 0;
            totalComposeAddExp = 0;
            ResetPointed();
            SetMaterialTexts();
        }
    }

    /// <summary>
    /// Shows the gained experience, the cost and the base character's level change, where the
    /// predicted level comes from GetLevel using its rarity, level, experience and
    /// totalComposeAddExp. A current or predicted level at or above Static.GetMaxLevel is replaced
    /// by the screen_characterbox_15 text.
    /// </summary>
    private void SetMaterialTexts()
    {
        var key = PrefabName.CharaBoxPopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
            var characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
            var level = Static.CharacterLevelupExpParam.GetLevel(characterParam.RarityId, character.Level, character.Exp, totalComposeAddExp);
            PartsRootDictionary[key].SetChildText("getExp", string.Format(Toolbox.SystemText.Get("screen_characterbox_12"), totalComposeAddExp));
            PartsRootDictionary[key].SetChildText("needMoney", string.Format(Toolbox.SystemText.Get("screen_characterbox_13"), totalComposeMoney));
            var text = Toolbox.SystemText.Get("screen_characterbox_15");
            if (character.Level < Static.GetMaxLevel(characterParam.RarityId))
            {
                text = character.Level.ToString();
            }
            var text2 = Toolbox.SystemText.Get("screen_characterbox_15");
            if (level.Level < Static.GetMaxLevel(characterParam.RarityId))
            {
                text2 = level.Level.ToString();
            }
            PartsRootDictionary[key].SetChildText("resultLv", string.Format(Toolbox.SystemText.Get("screen_characterbox_14"), text, text2));
        }
    }

    /// <summary>
    /// Writes the picks into a fresh array of length maxComposeMaterialNum in dictionary
    /// enumeration order, leaving unused entries at 0. It then sets FromComposeCharaBoxPopup and
    /// moves to ScreenComposeConfirm. CanSelectComposeMaterial keeps the number of picks within the
    /// array length.
    /// </summary>
    private void GoBackToComposeConfirm(GameObject go)
    {
        UserStatus.SelectedComposeMaterialSlotId = new int[maxComposeMaterialNum];
        var num = 0;
        foreach (var keyValuePair in tappedIconDictionary)
        {
            if (keyValuePair.Value)
            {
                UserStatus.SelectedComposeMaterialSlotId[num] = keyValuePair.Key;
                num++;
            }
        }
        UserStatus.FromComposeCharaBoxPopup = true;
        Toolbox.UIManager.SetNextScreen("ScreenComposeConfirm", DestroyUIPrefabInstance);
    }

    /// <summary>
    /// In ComposeBase mode, wires the base popup's buttons and marks the stored materials, whose
    /// icons DetermineGrayout also greys.
    /// </summary>
    private void SetComposePopupButton()
    {
        var key = PrefabName.CharaComposePopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("OkButton");
            if (buttonComponent != null)
            {
                buttonComponent.OnTapDelegate = SetOkButton;
            }
            var buttonComponent2 = PartsRootDictionary[key].GetButtonComponent("NgButton");
            if (buttonComponent2 != null)
            {
                buttonComponent2.OnTapDelegate = SetNgButton;
            }
            SelectedMaterial();
        }
    }

    /// <summary>
    /// Confirms the base: clears the popup flags, and when this visit came from the box menu also
    /// clears the stored materials and totals so the compose starts fresh. It then stores the base
    /// slot id and moves to ScreenComposeConfirm.
    /// </summary>
    private void SetOkButton(GameObject go)
    {
        UserStatus.FromComposeCharaBoxPopup = false;
        UserStatus.FromComposeMaterialSelect = false;
        if (beforeScreen == BeforeScreen.ScreenBoxMenu)
        {
            UserStatus.FromComposeBaseSelect = false;
            UserStatus.SelectedComposeMaterialSlotId = new int[maxComposeMaterialNum];
            UserStatus.TotalComposeExp = 0;
            UserStatus.TotalComposeNeedMoney = 0;
            UserStatus.TotalSaleAddMoney = 0;
        }
        UserStatus.SelectedIconSlotId = SelectedIconSlotId;
        Toolbox.UIManager.SetNextScreen("ScreenComposeConfirm", DestroyUIPrefabInstance);
    }

    /// <summary>
    /// Closes the base popup, restores sliding, destroys the base icon built for the popup, and
    /// releases the popup state and the tap blocker.
    /// </summary>
    private void SetNgButton(GameObject go)
    {
        var key = PrefabName.CharaComposePopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            SlideManager.canSlide = IsSlide();
            PartsRootDictionary[key].SetActive(false);
            if (goIconRoot != null)
            {
                Destroy(goIconRoot);
                goIconRoot = null;
            }
            isPopUp = false;
            EnableTapBlocker(false);
        }
    }

    /// <summary>
    /// Fills the base popup for the tapped character: its icon, the attack, HP and speed strings
    /// (speed formatted f1), its luck total, and its ability name (or the screen_characterbox_22
    /// text when it has none). The skill turn, name and description are filled as well.
    /// </summary>
    private void SetBaseCharacterInfoToPopup()
    {
        var key = PrefabName.CharaComposePopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var character = UserCharacter.getSlotId(SelectedIconSlotId);
            var characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
            var gameRoot = PartsRootDictionary[key].GetUIParts("selectCharaPopup").gameObject;
            ChangeCardIconGraphic(gameRoot, "charaIcon", character);
            var paramStrAtk = ScreenComposeConfirm.MakeParamaterString(character.AttackPoint, character.AttackBonusPoint, character.AttackBonusPoint);
            var paramStrHp = ScreenComposeConfirm.MakeParamaterString(character.HitPoint, character.HitPointBonusPoint, character.HitPointBonusPoint);
            var paramStrSpeed = ScreenComposeConfirm.MakeParamaterString(character.SpeedPoint, character.SpeedBonusPoint, character.SpeedBonusPoint, "f1");
            var text = string.Format(Toolbox.SystemText.Get("screen_characterbox_16"), character.LuckPoint + character.LuckBonusPoint);
            var text2 = (characterParam.Ability == null) ? Toolbox.SystemText.Get("screen_characterbox_22") : characterParam.Ability.AbilityName;
            var text3 = string.Format(Toolbox.SystemText.Get("screen_characterbox_17"), characterParam.SkillTurn);
            var text4 = characterParam.SkillName;
            var text5 = characterParam.SkillInfomation;
            PartsRootDictionary[key].SetChildTextId("ATK", "screen_characterbox_18");
            PartsRootDictionary[key].SetChildTextId("HP", "screen_characterbox_19");
            PartsRootDictionary[key].SetChildTextId("SPEED", "screen_characterbox_20");
            PartsRootDictionary[key].SetChildTextId("SsTitle", "screen_characterbox_21");
            PartsRootDictionary[key].SetChildText("paramAtk", paramStrAtk);
            PartsRootDictionary[key].SetChildText("paramHp", paramStrHp);
            PartsRootDictionary[key].SetChildText("paramSpeed", paramStrSpeed);
            PartsRootDictionary[key].SetChildText("SsTurn", text3);
            PartsRootDictionary[key].SetChildText("AbilityName", text2);
            PartsRootDictionary[key].SetChildText("SsExplain", text5);
            PartsRootDictionary[key].SetChildText("SsName", text4);
            PartsRootDictionary[key].SetChildText("Luck", text);
        }
    }

    /// <summary>
    /// Creates a new holder under root with an icon inside it, placed at the named part's position
    /// with z set to -30, using the part's scale and a level label. goIconRoot then refers to this
    /// holder, replacing any earlier reference.
    /// </summary>
    public void ChangeCardIconGraphic(GameObject root, string partsName, Character chara)
    {
        var key = PrefabName.CharaComposePopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var uiparts = PartsRootDictionary[key].GetUIParts(partsName);
            goIconRoot = GarbezaUIUtility.AddChild(root, null);
            var position = new Vector3(uiparts.transform.localPosition.x, uiparts.transform.localPosition.y, -30f);
            var mirabexBundleIconSprite = MirabexBundleIconSprite.CreateBundleIconParts("icon", position, uiparts.transform.localScale, goIconRoot);
            mirabexBundleIconSprite.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 20, false);
        }
    }

    /// <summary>
    /// Opens the base popup for SelectedIconSlotId, stopping sliding and raising the tap blocker.
    /// </summary>
    private void ShowComposePopup()
    {
        var key = PrefabName.CharaComposePopup.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            isPopUp = true;
            SlideManager.canSlide = false;
            PartsRootDictionary[key].SetActive(true);
            SetBaseCharacterInfoToPopup();
            EnableTapBlocker(true);
        }
    }

    public void ShowDeckChangePopUp()
    {
        // A slot id of 0 means nothing was tapped, so the popup stays closed. Otherwise the list,
        // scroll bar and system button are hidden, and the popup shows the tapped character on the
        // in side against the occupant of the chosen slot on the out side.
        if (SelectedIconSlotId == 0)
        {
            isPopUp = false;
            return;
        }
        ListPrefab.SetActive(false);
        if (scrollBar != null)
        {
            scrollBar.gameObject.SetActive(false);
        }
        var key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
        key = PrefabName.DeckChangeConfirm.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // The occupant is read from the deck in UserStatus.UsingDeckId; a slot number other
            // than 1 to 3 leaves the slot id at 0.
            var deck = UserDeck.get((DeckId)UserStatus.UsingDeckId);
            var num = 0;
            switch (UserStatus.SelectedDeckSlot[1])
            {
                case 1:
                    num = deck.SlotId1;
                    break;
                case 2:
                    num = deck.SlotId2;
                    break;
                case 3:
                    num = deck.SlotId3;
                    break;
            }
            var character = UserCharacter.getSlotId(num);
            var character2 = UserCharacter.getSlotId(SelectedIconSlotId);
            PartsRootDictionary[key].SetChildText("paramHpIn", string.Concat(character2.HitPoint, "+", character2.HitPointBonusPoint));
            PartsRootDictionary[key].SetChildText("paramAtkIn", string.Concat(character2.AttackPoint, "+", character2.AttackBonusPoint));
            PartsRootDictionary[key].SetChildText("paramSpeedIn", string.Concat(character2.SpeedPoint, "+", character2.SpeedBonusPoint));
            PartsRootDictionary[key].SetChildText("SsName1", Static.CharacterParamList.List[(CharaId)character2.CharaId].SkillName);
            PartsRootDictionary[key].SetChildText("SsExplain1", Static.CharacterParamList.List[(CharaId)character2.CharaId].SkillInfomation);
            PartsRootDictionary[key].SetChildText("paramSsIn", string.Format(Toolbox.SystemText.Get("screen_characterbox_17"), Static.CharacterParamList.List[(CharaId)character2.CharaId].SkillTurn));
            PartsRootDictionary[key].SetChildText("Ability1", (Static.CharacterParamList.List[(CharaId)character2.CharaId].Ability == null) ? Toolbox.SystemText.Get("screen_characterbox_22") : Static.CharacterParamList.List[(CharaId)character2.CharaId].Ability.AbilityName);
            PartsRootDictionary[key].SetChildText("Luck1", string.Format(Toolbox.SystemText.Get("screen_characterbox_16"), character2.LuckPoint + character2.LuckBonusPoint));
            PartsRootDictionary[key].SetChildTextId("SsTextIn", "screen_characterbox_21");
            PartsRootDictionary[key].SetChildTextId("HPin", "screen_deckchange_hp");
            PartsRootDictionary[key].SetChildTextId("HPout", "screen_deckchange_hp");
            PartsRootDictionary[key].SetChildTextId("ATKin", "screen_deckchange_atk");
            PartsRootDictionary[key].SetChildTextId("ATKout", "screen_deckchange_atk");
            PartsRootDictionary[key].SetChildTextId("SPEEDin", "screen_deckchange_spd");
            PartsRootDictionary[key].SetChildTextId("SPEEDout", "screen_deckchange_spd");
            // When getSlotId gives no occupant, the out side is blanked and no second icon is
            // made.
            if (character != null)
            {
                PartsRootDictionary[key].SetChildText("paramHpOut", string.Concat(character.HitPoint, "+", character.HitPointBonusPoint));
                PartsRootDictionary[key].SetChildText("paramAtkOut", string.Concat(character.AttackPoint, "+", character.AttackBonusPoint));
                PartsRootDictionary[key].SetChildText("paramSpeedOut", string.Concat(character.SpeedPoint, "+", character.SpeedBonusPoint));
                PartsRootDictionary[key].SetChildText("SsName2", Static.CharacterParamList.List[(CharaId)character.CharaId].SkillName);
                PartsRootDictionary[key].SetChildText("SsExplain2", Static.CharacterParamList.List[(CharaId)character.CharaId].SkillInfomation);
                PartsRootDictionary[key].SetChildText("Ssturn2", string.Format(Toolbox.SystemText.Get("screen_characterbox_17"), Static.CharacterParamList.List[(CharaId)character.CharaId].SkillTurn));
                PartsRootDictionary[key].SetChildText("ability2", (Static.CharacterParamList.List[(CharaId)character.CharaId].Ability == null) ? Toolbox.SystemText.Get("screen_characterbox_22") : Static.CharacterParamList.List[(CharaId)character.CharaId].Ability.AbilityName);
                PartsRootDictionary[key].SetChildText("Luck2", string.Format(Toolbox.SystemText.Get("screen_characterbox_16"), character.LuckPoint + character.LuckBonusPoint));
                PartsRootDictionary[key].SetChildTextId("SsText2", "screen_characterbox_21");
            }
            else
            {
                PartsRootDictionary[key].SetChildText("paramHpOut", string.Empty);
                PartsRootDictionary[key].SetChildText("paramAtkOut", string.Empty);
                PartsRootDictionary[key].SetChildText("paramSpeedOut", string.Empty);
                PartsRootDictionary[key].SetChildText("SsName2", string.Empty);
                PartsRootDictionary[key].SetChildText("SsExplain2", string.Empty);
                PartsRootDictionary[key].SetChildText("Ssturn2", string.Empty);
                PartsRootDictionary[key].SetChildText("ability2", string.Empty);
                PartsRootDictionary[key].SetChildText("Luck2", string.Empty);
                PartsRootDictionary[key].SetChildText("SsText2", string.Empty);
            }
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("OkButton");
            if (buttonComponent != null)
            {
                buttonComponent.Disable = false;
                buttonComponent.TapAnimation = false;
                buttonComponent.OnTapDelegate = TappedDeckChangePopUpYesButton;
            }
            var buttonComponent2 = PartsRootDictionary[key].GetButtonComponent("NgButton");
            if (buttonComponent2 != null)
            {
                buttonComponent2.Disable = false;
                buttonComponent2.TapAnimation = false;
                buttonComponent2.OnTapDelegate = TappedDeckChangePopUpNoButton;
            }
            PartsRootDictionary[key].SetActive(true);
            var uiparts = PartsRootDictionary[key].GetUIParts("icon1");
            var gameObject = GarbezaUIUtility.AddChild(PartsRootDictionary[key].gameObject, null);
            // The icon's position is the part's local position plus its parent's, because the
            // holder is parented to the parts root itself rather than to the part's parent.
            var num2 = uiparts.transform.localPosition.x + uiparts.transform.parent.localPosition.x;
            var num3 = uiparts.transform.localPosition.y + uiparts.transform.parent.localPosition.y;
            var position = new Vector3(num2, num3, -30f);
            var mirabexBundleIconSprite = MirabexBundleIconSprite.CreateBundleIconParts("icon", position, uiparts.transform.localScale, gameObject);
            mirabexBundleIconSprite.SetIconFromCharacter(character2, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 20, false);
            // Keys 1 and 2 are added with Add, so IconDictionary must be cleared before the popup
            // opens again, which TappedDeckChangePopUpNoButton does.
            IconDictionary.Add(1, gameObject);
            Toolbox.ScreenSlideManager.AddSlideObject(gameObject);
            if (character != null)
            {
                var uiparts2 = PartsRootDictionary[key].GetUIParts("icon2");
                var gameObject2 = GarbezaUIUtility.AddChild(PartsRootDictionary[key].gameObject, null);
                var num4 = uiparts2.transform.localPosition.x + uiparts2.transform.parent.localPosition.x;
                var num5 = uiparts2.transform.localPosition.y + uiparts2.transform.parent.localPosition.y;
                var position2 = new Vector3(num4, num5, -30f);
                var mirabexBundleIconSprite2 = MirabexBundleIconSprite.CreateBundleIconParts("icon", position2, uiparts2.transform.localScale, gameObject2);
                mirabexBundleIconSprite2.SetIconFromCharacter(character, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 20, false);
                IconDictionary.Add(2, gameObject2);
                Toolbox.ScreenSlideManager.AddSlideObject(gameObject2);
            }
        }
    }

    /// <summary>
    /// Confirms the swap. It disables OK so a second tap has no effect, applies the change to the
    /// local deck object, and after a 0.2 second fade to black sends SaveDeck with the three slot
    /// ids. Only an end code equal to 0 stops the loading display and, half a second later, returns
    /// to ScreenDeckChange.
    /// </summary>
    public void TappedDeckChangePopUpYesButton(GameObject obj)
    {
        var key = PrefabName.DeckChangeConfirm.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("OkButton");
            if (buttonComponent != null)
            {
                buttonComponent.Disable = true;
            }
            var deckId = UserStatus.SelectedDeckSlot[0];
            var deckSlotId = UserStatus.SelectedDeckSlot[1];
            var deck = UserDeck.get((DeckId)deckId);
            SetDeckSlot(deck, deckSlotId, SelectedIconSlotId);
            UI.FadeOut(INERTIA_ATTENUATION, Color.black, "FadeGUI", delegate()
            {
                SetScreenChangeFade(false);
                Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck);
                    Toolbox.NetworkManager.SetParam_SaveDeck((DeckId)deckId, deck.SlotId1, deck.SlotId2, deck.SlotId3);
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code) {
                        // The literal 0 converts to any enum type, so this compares the end code
                        // with the NetworkTaskBase.EndCode value 0.
                        if (code == 0) {
                            Toolbox.NowLoadingManager.StopNowLoading();
                            StartCoroutine(WaitForTime(0.5f, delegate {
                                Toolbox.UIManager.SetNextScreen("ScreenDeckChange", DestroyUIPrefabInstance);
                            }));
                        }
                    }));
            }, false, UITweener.Method.Linear);
        }
    }

    /// <summary>
    /// Waits the given number of seconds in scaled time, then runs the callback if one is given.
    /// </summary>
    private IEnumerator WaitForTime(float sec, Action callback) {
        yield return new WaitForSeconds(sec);
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Dismisses the swap popup and destroys both icon holders, freeing keys 1 and 2.
    /// </summary>
    public void TappedDeckChangePopUpNoButton(GameObject obj)
    {
        var key = PrefabName.DeckChangeConfirm.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            var buttonComponent = PartsRootDictionary[key].GetButtonComponent("NgButton");
            if (buttonComponent != null)
            {
                buttonComponent.Disable = true;
            }
            HideDeckChangePopUp();
            foreach (var keyValuePair in IconDictionary)
            {
                Destroy(keyValuePair.Value);
            }
            IconDictionary = new Dictionary<int, GameObject>();
        }
    }

    /// <summary>
    /// Undoes ShowDeckChangePopUp: hides the popup, shows the system button, list and scroll bar
    /// again, and clears isPopUp.
    /// </summary>
    public void HideDeckChangePopUp()
    {
        var key = PrefabName.DeckChangeConfirm.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(false);
        }
        key = AttachedPrefabName.HomeTitle.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", true);
            PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", true);
        }
        isPopUp = false;
        ListPrefab.SetActive(true);
        if (scrollBar != null)
        {
            scrollBar.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// True only when the character sits in the given slot of the deck; a slot number outside 1 to
    /// 3 gives false.
    /// </summary>
    private bool IsUseDeck(DeckId deckId, int deckSlotId, int charaSlotId)
    {
        var deck = UserDeck.get(deckId);
        return IsUseDeck(deck, deckSlotId, charaSlotId);
    }

    private bool IsUseDeck(Deck deck, int deckSlotId, int charaSlotId)
    {
        switch (deckSlotId)
        {
            case 1:
                return deck.SlotId1 == charaSlotId;
            case 2:
                return deck.SlotId2 == charaSlotId;
            case 3:
                return deck.SlotId3 == charaSlotId;
            default:
                return false;
        }
    }

    /// <summary>
    /// Places a character into a slot. If it already sits in another slot, the two swap, so deck A,
    /// B, C with C moved to slot 1 becomes C, B, A; if it is already in the target slot, nothing
    /// changes. A character not in the deck simply replaces the slot's occupant, and a slot number
    /// outside 1 to 3 changes nothing.
    /// </summary>
    private void SetDeckSlot(Deck deck, int deckSlotId, int charaSlotId)
    {
        if (deck.SlotId1 == charaSlotId)
        {
            switch (deckSlotId)
            {
                case 2:
                    deck.SlotId1 = deck.SlotId2;
                    deck.SlotId2 = charaSlotId;
                    break;
                case 3:
                    deck.SlotId1 = deck.SlotId3;
                    deck.SlotId3 = charaSlotId;
                    break;
            }
            return;
        }
        if (deck.SlotId2 == charaSlotId)
        {
            switch (deckSlotId)
            {
                case 1:
                    deck.SlotId2 = deck.SlotId1;
                    deck.SlotId1 = charaSlotId;
                    break;
                case 3:
                    deck.SlotId2 = deck.SlotId3;
                    deck.SlotId3 = charaSlotId;
                    break;
            }
            return;
        }
        if (deck.SlotId3 == charaSlotId)
        {
            switch (deckSlotId)
            {
                case 1:
                    deck.SlotId3 = deck.SlotId1;
                    deck.SlotId1 = charaSlotId;
                    break;
                case 2:
                    deck.SlotId3 = deck.SlotId2;
                    deck.SlotId2 = charaSlotId;
                    break;
            }
            return;
        }
        switch (deckSlotId)
        {
            case 1:
                deck.SlotId1 = charaSlotId;
                return;
            case 2:
                deck.SlotId2 = charaSlotId;
                return;
            case 3:
                deck.SlotId3 = charaSlotId;
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Shows or hides the badge for iconState. With state true, Pointing shows its badge directly,
    /// while Lock, Using and New show theirs only when CheckIconState's result is not later in the
    /// enum than the requested state. With state false, the badge is hidden and ShowIconState
    /// redraws the character's own badge. Any other state hides all four badges.
    /// </summary>
    private void ChangeCharacterBoxIconLabelState(MirabexBundleIconSprite IconSprite, Character character, IconState iconState, bool state)
    {
        if (IconSprite != null)
        {
            switch (iconState)
            {
                case IconState.Pointing:
                    if (state)
                    {
                        IconSprite.ShowTaishouBadge(state);
                        return;
                    }
                    IconSprite.ShowTaishouBadge(state);
                    ShowIconState(IconSprite, character);
                    return;
                case IconState.Lock:
                    if (state)
                    {
                        if (CheckIconState(character) <= IconState.Lock)
                        {
                            IconSprite.ShowLockBadge(state);
                            return;
                        }
                    }
                    else
                    {
                        IconSprite.ShowLockBadge(state);
                        ShowIconState(IconSprite, character);
                    }
                    return;
                case IconState.Using:
                    if (state)
                    {
                        if (CheckIconState(character) <= IconState.Using)
                        {
                            IconSprite.ShowSiyouchuBadge(state);
                            return;
                        }
                    }
                    else
                    {
                        IconSprite.ShowSiyouchuBadge(state);
                        ShowIconState(IconSprite, character);
                    }
                    return;
                case IconState.New:
                    if (state)
                    {
                        if (CheckIconState(character) <= IconState.New)
                        {
                            IconSprite.ShowNewBadge(state);
                            return;
                        }
                    }
                    else
                    {
                        IconSprite.ShowSiyouchuBadge(state);
                        ShowIconState(IconSprite, character);
                    }
                    return;
                default:
                    IconSprite.ShowNewBadge(false);
                    IconSprite.ShowTaishouBadge(false);
                    IconSprite.ShowLockBadge(false);
                    IconSprite.ShowSiyouchuBadge(false);
                    return;
            }
        }
    }

    /// <summary>
    /// The character's own badge by priority Lock, Using, New, regardless of mode and base
    /// selection.
    /// </summary>
    private IconState CheckIconState(Character character)
    {
        if (character.IsLock)
        {
            return IconState.Lock;
        }
        if (character.IsUsedDeck())
        {
            return IconState.Using;
        }
        if (character.IsNew)
        {
            return IconState.New;
        }
        return IconState.None;
    }

    private void ShowIconState(MirabexBundleIconSprite IconSprite, Character character)
    {
        switch (CheckIconState(character))
        {
            case IconState.Lock:
                IconSprite.ShowLockBadge(true);
                return;
            case IconState.Using:
                IconSprite.ShowSiyouchuBadge(true);
                return;
            case IconState.New:
                IconSprite.ShowNewBadge(true);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Reads the last entry of the back-screen list and maps the known screen names to
    /// BeforeScreen; an empty list makes the index -1 and throws.
    /// </summary>
    public BeforeScreen SwitchFunctionByBeforeScreen()
    {
        var backScreenList = Toolbox.UIManager.GetBackScreenList();
        var b = backScreenList[backScreenList.Length - 1];
        switch (b)
        {
            case "ScreenHome":
                return BeforeScreen.ScreenHome;
            case "ScreenDeckChange":
                return BeforeScreen.ScreenDeckChange;
            case "ScreenBoxMenu":
                return BeforeScreen.ScreenBoxMenu;
            case "ScreenComposeConfirm":
                return BeforeScreen.ScreenComposeConfirm;
            case "ScreenEvolutionConfirm":
                return BeforeScreen.ScreenEvolutionConfirm;
            case "ScreenEvolutionResult":
                return BeforeScreen.ScreenEvolutionResult;
            default:
                return BeforeScreen.None;
        }
    }

    /// <summary>
    /// Picks the mode from the previous screen. Deck change gives DeckChange, and the box menu maps
    /// UserStatus.SelectedBoxMenuIndex, with unknown indexes giving CharacterBox. Compose confirm
    /// gives ComposeBase when FromComposeBaseSelect is set, else ComposeMaterial when
    /// FromComposeMaterialSelect is set, else ComposeBase. Either evolution screen gives Evolution,
    /// and anything else gives CharacterBox.
    /// </summary>
    private void DetermineMode()
    {
        var beforeScreen = SwitchFunctionByBeforeScreen();
        switch (beforeScreen)
        {
            case ScreenCharacterBox.BeforeScreen.ScreenDeckChange:
                mode = Mode.DeckChange;
                return;
            case ScreenCharacterBox.BeforeScreen.ScreenBoxMenu:
                switch ((ScreenBoxMenu.SelectedBoxMenu)UserStatus.SelectedBoxMenuIndex)
                {
                    case ScreenBoxMenu.SelectedBoxMenu.CharacterBox:
                        mode = Mode.CharacterBox;
                        break;
                    case ScreenBoxMenu.SelectedBoxMenu.Sale:
                        mode = Mode.Sale;
                        break;
                    case ScreenBoxMenu.SelectedBoxMenu.Evolution:
                        mode = Mode.Evolution;
                        break;
                    case ScreenBoxMenu.SelectedBoxMenu.Compose:
                        mode = Mode.ComposeBase;
                        break;
                    case ScreenBoxMenu.SelectedBoxMenu.Catalog:
                        mode = Mode.Catalog;
                        break;
                    default:
                        mode = Mode.CharacterBox;
                        break;
                }
                return;
            case ScreenCharacterBox.BeforeScreen.ScreenComposeConfirm:
                if (UserStatus.FromComposeBaseSelect)
                {
                    mode = Mode.ComposeBase;
                    return;
                }
                if (UserStatus.FromComposeMaterialSelect)
                {
                    mode = Mode.ComposeMaterial;
                    return;
                }
                mode = Mode.ComposeBase;
                return;
            case ScreenCharacterBox.BeforeScreen.ScreenEvolutionConfirm:
                mode = Mode.Evolution;
                return;
            case ScreenCharacterBox.BeforeScreen.ScreenEvolutionResult:
                mode = Mode.Evolution;
                return;
            default:
                mode = Mode.CharacterBox;
                return;
        }
    }

    /// <summary>
    /// Shows or hides the TapBlocker prefab when it exists; SetPrefabInitParams requests it in
    /// every mode.
    /// </summary>
    public void EnableTapBlocker(bool enable)
    {
        var key = PrefabName.TapBlocker.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(enable);
        }
    }
}
