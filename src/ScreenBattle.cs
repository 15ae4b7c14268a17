/*
 * Builds and drives the battle screen's UI. FuncInitialize creates every prefab listed by
 * SetPrefabInitParams, adds the prefabs already attached to the scene object, and keeps both kinds
 * in PartsRootDictionary under string keys. Most other methods look parts up by those keys and do
 * nothing when a key is absent. ShowPrefab, HidePrefab and IsShowPrefab turn an enum value plus an
 * optional number into such a key, while the main-menu methods recolor groups of parts gray or
 * white to mark whose turn it is and write the money, item, round, turn and name texts. FuncExec
 * runs whatever delegate funcState holds, and DestroyUIPrefabInstance empties the tables and
 * clears the static Instance so initialization can run again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;
using static Mirabex.Data;

public partial class ScreenBattle : ScreenControllerBase
{
	private const string SCREEN_NAME = "ScreenBattle";

    public const int PLAYER_NUM = 4; //!< プレイヤー人数

    /// <summary>
    /// SetPrefabInitParams passes the literal 4.0f as the BattleCardIcon num setting instead of
    /// reading this constant, so the two values have to be changed together.
    /// </summary>
    public const int CARDICON_NUM = 4; //!< 短歌カード人数

    public const int ENEMY_NUM = 10; //!< 漢字の数

    public const int WEAKPOINT_NUM = 3; //!< 弱点の数

    /// <summary>
    /// SetPrefabInitParams writes the literal 7.0f as the num setting of BattleTankaFukidashi and
    /// BattleTankaFukidashiEff rather than using this constant, so a change here does not reach
    /// those entries.
    /// </summary>
    public const int FUKIDASHI_NUM = 7; //!< 吹き出しの数

    public const int ENEMY_WEAKPOINT_NUM = 12; //!< 属性の数
    
    public const int TIME_COUNT_NUM = 1; //!< 残り時間の数

    /// <summary>
    /// Each member's ToString() is both the prefab name handed to
    /// MirabexUIUtility.CreateUIPrefabInstance and the PartsRootDictionary key, so renaming a
    /// member changes which prefab is requested and stops lookups under the old string. HammerEff
    /// is the only member without an entry in SetPrefabInitParams, so CreateUIPrefabInstance never
    /// creates it.
    /// </summary>
    public enum PrefabName
    {
        BattleBantyou,
        BattleBossMeter_RGBA16,
        BattleCardIcon,
        BattleCharadata,
        BattleCombo,
        BattleComboShibu1,
        BattleComboShibu2,
        BattleComboShibu3,
        BattleDialog,
        BattleEnemy_RGBA16,
        BattleGiveUp,
        BattleHp_RGBA16,
        BattleLose,
        BattleOitsume, 
        BattlePlayerNumber,
        BattleRevive,
        BattleSpmeter,
        BattleStart,
        BattleTextField,
        BattleTurn,
        BattleWin,
        BattleTankaCount,
        BattleTankaFukidashi,
        BattleTankaFukidashiEff,
        BattleTankaKekka,
        BattleTankaStart,
        BattleHandCursor,
        BattleFriendComboText,
        BattleFriendlyFireSkillIcon,
        BattleGlobalStatusText,
        HammerEff,
        tutorialWindow
    }

    /// <summary>
    /// These names are used only through ToString() as PartsRootDictionary keys, while
    /// SetScreenAttachedPrefabsPartsRoot registers attached prefabs under the keys of the scene
    /// config's objLists. Each name here must therefore match an objLists key exactly, or every
    /// lookup through it finds nothing.
    /// </summary>
    public enum AttachedPrefabName
    {
        BattleMain,
        BattleCharadata,
        BattleBackbg,
        BattleHandCursor,
    }

    /// <summary>
    /// Members take the implicit values 0 through 19 in declaration order, for example Bantyou is
    /// 0, Bantyou2 is 9 and UraBantyou is 19. Inserting a member shifts every later value, which
    /// matters anywhere the number rather than the name is stored or compared.
    /// </summary>
    public enum BossName
    {
        Bantyou,
        Shoyou,
        Sunset,
        Kasane,
        Gozen,
        Actress,
        Bat,
        NoodleRestaurant,
        Last,
        Bantyou2,
        Shoyou2,
        Sunset2,
        Kasane2,
        Gozen2,
        Koume,
        Man5,
        Man6,
        Last2,
        Kyouteki,
        UraBantyou,
    }

    /// <summary>
    /// Values start at 1 for Fire and count up, so Water is 2, Grass is 3, Light is 4 and Dark is
    /// 5, while Non is -1 and no member equals 0.
    /// </summary>
    public enum Attribute
    {
    	Non = -1,
    	Fire = 1,
		Water,
		Grass,
		Light,
		Dark,
		/// <summary>
		/// Wood is an alias with the same value as Grass (3), so the two compare equal, and a
		/// switch over Attribute cannot list both as case labels because they are the same
		/// constant.
		/// </summary>
		Wood = Grass,
    }

    /// <summary>
    /// Key type of ShopPartsRootInitInfo, in the same way that PrefabName keys PartsRootInitInfo.
    /// </summary>
    public enum ShopPrefabName
    {
        ShopBg,
        ShopUnit,
		HomeBg,
		HomeTitle,
		ShopList,
		ShopTopList,
		NewsWindow2,
		TapBlocker,
		KakinStop,
		TopBg,
		TopTitle,
		ListPaper,
		ScrollPaper,
		Item,
		Line,
    }

    /// <summary>
    /// None is -1 and the colors run Red 0, Yellow 1, Green 2, Blue 3 and Purple 4, so the five
    /// real colors can serve as zero-based indexes while None stays outside that range.
    /// </summary>
    public enum GaugeColor {
        None = -1,
        Red,
        Yellow,
        Green,
        Blue,
        Purple,
    }

    /// <summary>
    /// Implicit values 0 to 4 in declaration order, EnemyDamage 0 through GlobalStatus 4.
    /// </summary>
    public enum TextField{
        EnemyDamage,        // 敵もらうダメージ
        EnemyTurn,          // ターン数
        FriendshipCombo,    // 友情コンボ発動!
        TimeCount,          // 時間制限
        GlobalStatus        // グロバルステータス発動!(ムルティ様デバフ)
    }

    public const float TANKA_GAUGE_FRAME = 100.0f;
    public const float BOSS_GAUGE_SPEED = 2.0f;
    public const float PLAYER_GAUGE_SPEED = 2.0f;
    /// <summary>
    /// Apart from any speed use, SetPrefabInitParams passes this value (10.0f) as the num setting
    /// of BattleEnemy_RGBA16, so changing it also changes that prefab's setting.
    /// </summary>
    public const float ENEMY_GAUGE_SPEED = 10.0f;

    public const float TANKA_COUNT_SPEED = 0.5f;

    public const float PLAYER_HP_GAUGE_FRAME = 100.0f;
    public const float ENEMY_HP_GAUGE_FRAME = 100.0f;
    public const float BOSS_HP_GAUGE_FRAME = 100.0f;

    public const float COMBO_SHIBUI_TIME = 1.0f;

    /// <summary>
    /// Set to true only as the last step of FuncInitialize, after every creation and setup call has
    /// returned, and read back through IsInit.
    /// </summary>
    private bool isInit = false;
    private bool isCharaWindowPressing;

    /// <summary>
    /// Delegate that FuncExec invokes on each call; while it is null FuncExec does nothing, and
    /// assigning a different method changes what the screen does on later calls.
    /// </summary>
    private System.Action funcState = null;

    /// <summary>
    /// Holds the prefabs created by CreateUIPrefabInstance and the attached ones added by
    /// SetScreenAttachedPrefabsPartsRoot. The key is the prefab name, optionally followed by "_"
    /// and a number, or the objLists key. DestroyUIPrefabInstance replaces it with an empty
    /// dictionary.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Its keys decide which prefabs CreateUIPrefabInstance creates, and each value is that
    /// prefab's float settings. SetPrefabInitParams fills it with Add, so it must be empty before
    /// that runs.
    /// </summary>
    private Dictionary<ScreenBattle.PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<ScreenBattle.PrefabName, Dictionary<string, float>>();
    /// <summary>
    /// Maps a participant count to the list of positions for that count. SetTankaPositions fills it
    /// for counts 2 to 5, and each list holds as many entries as its key.
    /// </summary>
    private Dictionary<int, List<Vector3>> TankaPos = new Dictionary<int, List<Vector3>>();
    private Dictionary<int, string> tankaWordsTemp = new Dictionary<int, string>();
    
    private string DialogType;

    /// <summary>
    /// Indexed by player number minus one, as SetMainMenuMenuIconGrayOutClear shows, so the icon of
    /// player 1 sits at index 0.
    /// </summary>
    private List<MirabexBundleIconSprite> iconObj = new List<MirabexBundleIconSprite>();
    public SsSprite CardImage;

    private TextInManager textInMngr;
    private GameObject slideInObj = null;
    private List<Character> characterList;


    public ScreenBattle.BossName bossName { get; set; }
    public ScreenBattle.Attribute bossAttribute { get; set; }

    /// <summary>
    /// Reset to false by every call to ChangeMainMenuMenuButtonEnable, whichever state is passed
    /// in.
    /// </summary>
    private bool isMainMenuButtonOpen;
    private bool isShibuiPlaying;
    private bool isLockTapIcon;
    private bool isEnemyTurnReverse;

    private int pushedCharacterNum;

    private string shibuiPrefabName = string.Empty;

    /// <summary>
    /// DestroyUIPrefabInstance destroys this object when it is not null.
    /// </summary>
    private GameObject anchorObj = null;
    private GameObject HammerEffobj = null;

    public System.Action TutorialWindowCallBack;
    private GarbezaUIParts goStoneList;
    private GarbezaUIParts goBackButton;
    public MirabexUISlideManager SlideManager;
    private int itemNo;
    private bool isBuyNow;
    public ScreenItemMenu.PurchasePhase NowPhase;
    private MirabexCommonMessageBox itemBox;
    private TextScroller scroller;
    private MirabexCommonMessageBox waitOtherMessageBox;

    /// <summary>
    /// Shop counterparts of PartsRootDictionary and PartsRootInitInfo. DestroyUIPrefabInstance does
    /// not replace these two.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> ShopPartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    private Dictionary<ScreenBattle.ShopPrefabName, Dictionary<string, float>> ShopPartsRootInitInfo = new Dictionary<ScreenBattle.ShopPrefabName, Dictionary<string, float>>();

    /// <summary>
    /// Assigned at the very end of FuncInitialize and set back to null by DestroyUIPrefabInstance,
    /// so Instance is null before initialization finishes and after teardown.
    /// </summary>
    private static ScreenBattle instance = null;
    public static ScreenBattle Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The steps run in a fixed order. Created and attached prefabs must already be registered
    /// before the HP gauge, card icons, menu button and SP meter are set up, because each of those
    /// steps finds its parts by name. Always returns true.
    /// </summary>
    public override bool FuncInitialize()
    {
        m_isFadeOut = false;
        m_isAutoSlideIn = false;
        Toolbox.ScreenSlideManager.IsStartingInit = false;

        Toolbox.StopWatch.ShowLog("UI_Battle_FuncInitialize_Start");
        // SetPrefabInitParams, called inside this, adds entries with Add, so running
        // FuncInitialize a second time without DestroyUIPrefabInstance in between throws on the
        // first duplicate key.
        CreateUIPrefabInstance();
        // Attached prefabs are registered after the created ones. Dictionary.Add throws if an
        // objLists key equals a name that is already registered.
        SetScreenAttachedPrefabsPartsRoot();
        Toolbox.StopWatch.ShowLog("UI_Battle_CreateUIPrefabInstance");

        // HPゲージの設定を行なう
        SetPlayerHpGauge();

        // カード画像の配置をマスタを参照し行なう
        SetCardIconPosition();

        // メインメニューのボタン処理を設定する
        SetMainMenuMenuButton();

        // 短歌の発声ポジションを設定する
        SetTankaPositions();

        // SPメーターを表示する
        ShowPrefab(PrefabName.BattleSpmeter);
        Toolbox.StopWatch.ShowLog("UI_Battle_PrefabInit");

        // Both values stay 0 when BattleMain is not registered, and the win banner below is then
        // placed from the screen bottom alone.
        float BgPosY = 0.0f;
        float BgHeight = 0.0f;
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var BgParts = PartsRootDictionary[keyName].GetUIParts("Bg");
            BgPosY = BgParts.Sprite.transform.localPosition.y;
            BgHeight = BgParts.Sprite.height;
        }

        keyName = ScreenBattle.PrefabName.BattleWin.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts("BattleWin");
            var myPartsSize = parts.GetPartsSize();
            float resolutionScale = GarbezaUIResolution.resolutionScale;
            // Worked example: with screenSize.y 1920 and resolutionScale 1.5, the unscaled height
            // is 1280, so yPos starts at -640. A Bg at y -300 with height 400 adds 200 - 300,
            // giving -740, and a part 100 tall adds 50 × 1.5 = 75, giving -665.
            float screenOriginalHeight = GarbezaUIResolution.screenSize.y / resolutionScale;
            float yPos = -screenOriginalHeight/2f; // 画面の最下位置
            yPos += BgHeight / 2.0f + BgPosY;  // バトル画面の地面の最上位置
            yPos += (myPartsSize.y / 2.0f) * resolutionScale; // 領域の半分
            // Only y is computed; x and z are fixed at 0, so the banner is horizontally centered
            // on its parent.
            parts.gameObject.transform.localPosition = new Vector3(0.0f, yPos, 0.0f);
        }
        // These defaults are applied on every initialization, after the prefab setup steps.
        bossName = BossName.Bantyou;
        bossAttribute = Attribute.Fire;
        isEnemyTurnReverse = false;

        isInit = true;
        // Published only after every step above, so code reading Instance never sees a screen
        // whose prefabs are still being created.
        instance = this;
        return true;
    }
    /// <summary>
    /// Acts only when pause is true, the session is multiplayer and the game has not ended. It runs
    /// the network finish call first and then hides the waiting message box, and a resume (pause
    /// false) does nothing.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == true && Toolbox.PhotonConnector.IsMultiplay == true && NetworkMultiPlay.IsGameEnd == false)
        {
            Utilitys.Console.LogCurrentMethod();
            

            BattleFinishNetworkCall();

            HideWaitOtherMessageBox();
        }
    }
    /// <summary>
    /// The return value is always true, whether or not funcState is set.
    /// </summary>
    public override bool FuncExec()
    {
        if(funcState != null)
            funcState();
        return true;
    }
    public bool IsInit()
    {
        return isInit;
    }

    /*!
     * 画面で表示するプレハブ・インスタンスの生成
     * パーツ情報に沿って、初期値を設定しながらプレハブを生成する
     */
    public void CreateUIPrefabInstance()
    {
        // 初期値の設定
        SetPrefabInitParams();

        //-- 各プレハブオブジェクトを作成する
        ScreenBattle.PrefabName[] keys = this.PartsRootInitInfo.Keys.ToArray();
        // The keys are copied to an array first, so the loop walks a fixed snapshot even if the
        // dictionary changes while prefabs are created.
        foreach (ScreenBattle.PrefabName key in keys)
        {
            string PrefabName = key.ToString();

            // PartsRootDictionary is passed in so the utility can register what it creates; this
            // loop does not add to that dictionary itself.
            MirabexUIUtility.CreateUIPrefabInstance( PrefabName, this.PartsRootInitInfo[key], this.PartsRootDictionary, false);
        }
    }

    /*!
     * 画面で表示するプレハブ・インスタンスの破棄
     * パーツ情報に沿って、初期値に戻し、プレハブを削除し、プレハブの参照を破棄し、ガーベジを実行する
     */
    public void DestroyUIPrefabInstance()
    {
        // UIを破棄する
        foreach (var item in this.PartsRootDictionary)
        {
            //-- 生成初期化
            item.Value.DestroyUIObject();
        }

        // 参照を空にし、ガベージコレクトさせる
        this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        // A fresh settings table lets the next SetPrefabInitParams call use Add again without
        // hitting duplicate keys.
        this.PartsRootInitInfo = new Dictionary<ScreenBattle.PrefabName, Dictionary<string, float>>();
        if (anchorObj != null)
        {
            GameObject.Destroy(anchorObj);
        }
        // Reset for the same reason: SetTankaPositions adds the keys 2 to 5 with Add and would
        // throw if they were still present.
        this.TankaPos = new Dictionary<int, List<Vector3>>();
        // Replaced with an empty list rather than null.
        this.characterList = new List<Character>();
        this.iconObj = new List<MirabexBundleIconSprite>();

        // From here on Instance returns null until FuncInitialize runs again.
        instance = null;
    }

    /*!
     * 個別に管理する形にした画面用のプレハブのPartsRoot, partsRootMngrの参照を得る
     */
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // GameObject.Find matches the exact name and only finds active objects. If nothing
        // matches, no attached prefab is registered and every lookup by an AttachedPrefabName key
        // finds nothing.
        var screenObj = GameObject.Find("ScreenBattle_screen");
        if (screenObj != null)
        {
            var screenConfig = screenObj.GetComponent<GarbezaSceneConfig>();
            if (screenConfig != null)
            {
                // Each objLists entry is searched recursively for a child named PartsRoot; entries
                // without that child, or without a manager component on it, are skipped.
                foreach (var obj in screenConfig.objLists)
                {
                    Transform partsRoot = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
                    if (partsRoot != null)
                    {
                        var partsRootMngr = partsRoot.GetComponent<MirabexUIPartsRootManager>();
                        if(partsRootMngr != null)
                        {
                            partsRootMngr.StartUpInit(true);
                            // The objLists key becomes the dictionary key. A second run without
                            // DestroyUIPrefabInstance throws here, because the key is already
                            // present.
                            PartsRootDictionary.Add(obj.Key, partsRootMngr);
                        }
                    }
                }
            }
        }
    }

    /*!
     * プレハブのPartsRootDictionaryを使用し、指定したUIを表示状態にする
     * @param name ScreenBattle.PrefabName [enum] 表示を行いたいプレハブの名前
     * @param prefabNumber int 追加で番号が必要なプレハブの場合に、その番号を指定するが、デフォルトは0を追加しない形にする
     */
    public void ShowPrefab(ScreenBattle.PrefabName name, int PrefabNumber = 0)
    {
        string prefabName = name.ToString();
        // Example: (BattleCardIcon, 2) looks up "BattleCardIcon_2". A number of 0 or below uses
        // the bare name "BattleCardIcon".
        if (0 < PrefabNumber)
        {
            prefabName += "_" + PrefabNumber.ToString();
        }
        if (PartsRootDictionary.ContainsKey(prefabName) == true)
        {
            // The manager is activated before its sprite animations are played. An unknown key
            // does nothing at all.
            PartsRootDictionary[prefabName].SetActive(true);
            PartsRootDictionary[prefabName].PlaySpritesAnimation(false);
        }
    }

    /*!
     * プレハブのPartsRootDictionaryを使用し、指定したUIを非表示状態にする
     * @param name ScreenBattle.PrefabName [enum] 表示を行いたいプレハブの名前
     */
    public void HidePrefab(ScreenBattle.PrefabName name, int PrefabNumber = 0)
    {
        string prefabName = name.ToString();
        if (0 < PrefabNumber)
        {
            prefabName += "_" + PrefabNumber.ToString();
        }
        // Hiding only deactivates the manager and does not touch its animation, unlike ShowPrefab.
        if (PartsRootDictionary.ContainsKey(prefabName) == true)
        {
            PartsRootDictionary[prefabName].SetActive(false);
        }
    }

    /*!
     * プレハブのPartsRootDictionaryを使用し、指定したUIが表示状態かを返す
     * @param name ScreenBattle.PrefabName [enum] 表示確認を行いたいプレハブの名前
     */
    public bool IsShowPrefab(ScreenBattle.PrefabName name, int PrefabNumber = 0)
    {
        string prefabName = name.ToString();
        if (0 < PrefabNumber)
        {
            prefabName += "_" + PrefabNumber.ToString();
        }
        if (PartsRootDictionary.ContainsKey(prefabName) == true)
        {
            // Uses activeSelf, the object's own flag, so this returns true even when a parent
            // object is inactive.
            return PartsRootDictionary[prefabName].gameObject.activeSelf;
        }

        // An unregistered name also returns false, so an unknown prefab cannot be told apart from
        // a hidden one.
        return false;
    }

    /*!
     * プレハブの初期化時の値を作成する
     */
    public void SetPrefabInitParams()
    {
        // In every entry below, -1 for startFrame or endFrame and the 0/1 flags are passed as
        // floats because all settings share one float dictionary. The meaning of each value is
        // left to MirabexUIUtility.CreateUIPrefabInstance.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleBantyou, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                   { "isClear", 1.0f },
                                                                                                   { "startFrame", -1.0f},
                                                                                                   { "endFrame", -1.0f},
                                                                                                   { "depth", 1.0f},});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleBossMeter_RGBA16, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                             { "isClear", 0.0f },
                                                                                                             { "startFrame", 0.0f},
                                                                                                             { "endFrame", 34.0f}});
        // The num value 4 matches CARDICON_NUM but is written as a literal.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleCardIcon, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                       { "isClear", 0.0f },
                                                                                                       { "startFrame", 219.0f},
                                                                                                       { "endFrame", -1.0f},
                                                                                                       { "num", 4.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleCharadata, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                        { "isClear", 0.0f },
                                                                                                        { "startFrame", -1.0f},
                                                                                                        { "endFrame", -1.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleCombo, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                    { "isClear", 1.0f },
                                                                                                    { "startFrame", -1.0f},
                                                                                                    { "endFrame", -1.0f}});
        // The three BattleComboShibu entries have no isClear key, so the utility applies whatever
        // it uses for a missing key.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleComboShibu1, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                          { "startFrame", 0.0f},
                                                                                                          { "endFrame", 30.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleComboShibu2, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                          { "startFrame", 0.0f},
                                                                                                          { "endFrame", 30.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleComboShibu3, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                          { "startFrame", 0.0f},
                                                                                                          { "endFrame", 30.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleDialog, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                     { "isClear", 0.0f },
                                                                                                     { "startFrame", -1.0f},
                                                                                                     { "endFrame", -1.0f},
                                                                                                     { "depth", 2.0f}});
        // The num value here is ENEMY_GAUGE_SPEED, which is 10.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleEnemy_RGBA16, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                          { "isClear", 0.0f },
                                                                                                          { "startFrame", 0.0f},
                                                                                                          { "endFrame", 0.0f}, //!> @note 初期の状態は、デフォルトの絵柄になる
                                                                                                          { "num", ScreenBattle.ENEMY_GAUGE_SPEED}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleGiveUp, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                    { "isClear", 1.0f },
                                                                                                    { "startFrame", -1.0f},
                                                                                                    { "endFrame", -1.0f},
                                                                                                    { "depth", 1.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleHp_RGBA16, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                      { "isClear", 0.0f },
                                                                                                      { "startFrame", 0.0f},
                                                                                                      { "endFrame", 0.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleLose, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                   { "isClear", 1.0f },
                                                                                                   { "startFrame", -1.0f},
                                                                                                   { "endFrame", -1.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleOitsume, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                      { "isClear", 1.0f },
                                                                                                      { "startFrame", -1.0f},
                                                                                                      { "endFrame", -1.0f}});
        // Only a num setting is given for this prefab, with no animation keys.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattlePlayerNumber, new Dictionary<string, float>() {{ "num", 4.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleRevive, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                    { "isClear", 1.0f },
                                                                                                    { "startFrame", -1.0f},
                                                                                                    { "endFrame", -1.0f},
                                                                                                    { "depth", 1.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleSpmeter, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                     { "isClear", 0.0f },
                                                                                                     { "startFrame", 0.0f},
                                                                                                     { "endFrame", 0.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleStart, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                    { "isClear", 1.0f },
                                                                                                    { "startFrame", -1.0f},
                                                                                                    { "endFrame", -1.0f},
                                                                                                    { "depth", 1.0f}});
        // num of 25 is this prefab's only setting.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTextField, new Dictionary<string, float>() { { "num", 25.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTurn, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                   { "isClear", 0.0f },
                                                                                                   { "startFrame", 0.0f},
                                                                                                   { "endFrame", 7.0f},
                                                                                                   { "depth", 1.0f}});
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleWin, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                 { "isClear", 1.0f },
                                                                                                 { "startFrame", -1.0f},
                                                                                                 { "endFrame", -1.0f}});

        // Frames 0 to 181 are the range set for this prefab.
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTankaCount, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                        { "isClear", 0.0f },
                                                                                                        { "startFrame", 0.0f},
                                                                                                        { "endFrame", 181.0f}});

        // 短歌吹き出し
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTankaFukidashi, new Dictionary<string, float>() { { "num", 7.0f} });
        // 短歌吹き出しエフェクト
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTankaFukidashiEff, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                                { "isClear", 1.0f },
                                                                                                                { "startFrame", 0.0f},
                                                                                                                { "endFrame", 0.0f},
                                                                                                                { "num", 7.0f}});

        // 短歌撃破演出
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTankaKekka, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                         { "isClear", 0.0f },
                                                                                                         { "startFrame", 55.0f},
                                                                                                         { "endFrame", 55.0f}});

        // 短歌発声カウント（ゲージ増加）
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleTankaStart, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                         { "isClear", 0.0f },
                                                                                                         { "startFrame", 20.0f},
                                                                                                         { "endFrame", 100.0f}});

        // 短歌入力サムネイルの決定アニメーション
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleHandCursor, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                          { "isClear", 0.0f },
                                                                                                          { "startFrame", 0.0f},
                                                                                                          { "endFrame", 60.0f}});
        // ともだちの使用できるスキルの場合に演出する文章
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleFriendComboText, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                               { "isClear", 0.0f },
                                                                                                               { "startFrame", -1.0f},
                                                                                                               { "endFrame", -1.0f}});

        // ともだちのスキルのアイコン
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleFriendlyFireSkillIcon, new Dictionary<string, float>() {});

        // ゲーム全体のステータスを演出する文章
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.BattleGlobalStatusText, new Dictionary<string, float>() { { "loop", 1.0f },
                                                                                                                { "isClear", 0.0f },
                                                                                                                { "startFrame", -1.0f},
                                                                                                                { "endFrame", -1.0f}});

        // チュートリアルウィンドウ
        PartsRootInitInfo.Add(ScreenBattle.PrefabName.tutorialWindow, new Dictionary<string, float>() {{ "loop", 1.0f },
                                                                                                       { "isClear", 1.0f },
                                                                                                       { "startFrame", -1.0f},
                                                                                                       { "endFrame", -1.0f},
                                                                                                       { "depth", 1.0f}});
    }

    //! 短歌の発声位置を作成し、登録する
    public void SetTankaPositions()
    {
        // 2人用
        List<Vector3> twoTankaPos = new List<Vector3>();
        // The two-argument Vector3 constructor leaves z at 0, so every position lies in the x-y
        // plane. Each list keeps its insertion order.
        twoTankaPos.Add(new Vector3(-86.0f, 304.0f));
        twoTankaPos.Add(new Vector3(62.0f, -115.0f));

        // 3人用
        List<Vector3> threeTankaPos = new List<Vector3>();
        threeTankaPos.Add(new Vector3(-71.0f, -168.0f));
        threeTankaPos.Add(new Vector3(84.0f, 208.0f));
        threeTankaPos.Add(new Vector3(-78.0f, 369.0f));

        // 4人用
        List<Vector3> fourTankaPos = new List<Vector3>();
        fourTankaPos.Add(new Vector3(-81.0f, 397.0f));
        fourTankaPos.Add(new Vector3(81.0f, 257.0f));
        fourTankaPos.Add(new Vector3(-87.0f, -32.0f));
        fourTankaPos.Add(new Vector3(81.0f, -180.0f));

        // 5人用
        List<Vector3> fiveTankaPos = new List<Vector3>();
        fiveTankaPos.Add(new Vector3(-86.0f, 141.0f));
        fiveTankaPos.Add(new Vector3(-80.0f, 397.0f));
        fiveTankaPos.Add(new Vector3(-84.0f, -78.0f));
        fiveTankaPos.Add(new Vector3(87.0f, 272.0f));
        fiveTankaPos.Add(new Vector3(89.0f, -207.0f));

        // 辞書に登録する
        TankaPos.Add(2, twoTankaPos);
        // Only the counts 2 to 5 are registered, so a lookup for 1 or 6 finds no entry. Because
        // Add is used, a second call throws unless DestroyUIPrefabInstance has reset TankaPos in
        // between.
        TankaPos.Add(3, threeTankaPos);
        TankaPos.Add(4, fourTankaPos);
        TankaPos.Add(5, fiveTankaPos);
    }

    /// <summary>
    /// メイン画面の表示値を他の画面から指定する
    /// </summary>
    public void SetMainMenuGrayOut(int playerNumber)
    {
        // すべてグレー表示にして
        SetMainMenuMenuAllGrayOut();

        // 今行動しているプレイヤーだけ表示状態にする
        SetMainMenuMenuIconGrayOutClear(playerNumber);
    }

    /// <summary>
    /// メインメニューで使用しているすべてのUIをグレー表示にする
    /// </summary>
    public void SetMainMenuMenuAllGrayOut()
    {
        // メイン画面に使用しているすべてのUIを取得する
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        // Every part under BattleMain is grayed three ways: the object color, its sprite animation
        // color when it has one, and its label text color when it has one.
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts();
            foreach(var data in parts)
            {
                GarbezaUIUtility.SetColor(data.Value.gameObject, Color.gray, true);
                if (data.Value.SsAnim != null)
                {
                    SpriteStudioAnimUtility.SetSSAnimColor(data.Value.SsAnim, Color.gray);
                }
                if (data.Value.Label != null)
                {
                    data.Value.Label.TextColor = Color.gray;
                }
            }
        }

        // HPゲージをグレー表示にする
        keyName = ScreenBattle.PrefabName.BattleHp_RGBA16.ToString();
        // The HP gauge parts get the same three-way gray treatment as BattleMain.
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts();
            foreach (var data in parts)
            {
                GarbezaUIUtility.SetColor(data.Value.gameObject, Color.gray, true);
                if (data.Value.SsAnim != null)
                {
                    SpriteStudioAnimUtility.SetSSAnimColor(data.Value.SsAnim, Color.gray);
                }
                if (data.Value.Label != null)
                {
                    data.Value.Label.TextColor = Color.gray;
                }
            }
        }

        // For the SP meter only the object and animation colors are changed; labels keep their
        // color.
        keyName = ScreenBattle.PrefabName.BattleSpmeter.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts();
            foreach (var data in parts)
            {
                GarbezaUIUtility.SetColor(data.Value.gameObject, Color.gray, true);
                if (data.Value.SsAnim != null)
                {
                    SpriteStudioAnimUtility.SetSSAnimColor(data.Value.SsAnim, Color.gray);
                }
            }
        }

        // 自キャラクターのアイコンを管理する
        foreach (var item in iconObj)
        {
            // Every icon in iconObj is grayed, including the icon of the current player, which
            // SetMainMenuGrayOut restores afterward.
            item.SetGrayAll(true);
        }
    }

    /// <summary>
    /// 指定したプレイヤーのアイコンとターン表示を戻す
    /// </summary>
    public void SetMainMenuMenuIconGrayOutClear(int playerNumber)
    {
        // キャラクターのアイコンだけ常態を戻す
        iconObj[playerNumber-1].SetGrayAll(false);

        // メイン画面から指定したプレイヤーのカードだけを取得し、状態を変える
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        // The icon has already been restored at index playerNumber - 1, before this key check.
        // playerNumber 1 maps to iconObj[0], and 0 or a number above the icon count throws
        // ArgumentOutOfRangeException.
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            // Part names come from the number, for example playerNumber 2 gives "CardDummy2" and
            // "SsTurn2".
            var parts = PartsRootDictionary[keyName].GetUIParts("CardDummy" + playerNumber);
            // This player's CardDummy part is colored gray.
            GarbezaUIUtility.SetColor(parts.gameObject, Color.gray, true);

            var label = PartsRootDictionary[keyName].GetUIParts("SsTurn" + playerNumber);
            // The player's turn label is set to red, the same color SetMainMenuMenuGrayOutClear
            // gives SsTurn labels.
            label.Label.TextColor = Color.red;
        }
    }

    /// <summary>
    /// メインメニュー画面で使用しているすべてのUIを初期の色に戻す
    /// </summary>
    public void SetMainMenuMenuGrayOutClear()
    {
        // メイン画面に使用しているすべてのUIを設定する
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        // Restores the same three groups that SetMainMenuMenuAllGrayOut grays, using white as the
        // neutral color.
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts();
            foreach (var data in parts)
            {
                GarbezaUIUtility.SetColor(data.Value.gameObject, Color.white, true);
                if (data.Value.SsAnim != null)
                {
                    SpriteStudioAnimUtility.SetSSAnimColor(data.Value.SsAnim, Color.white);
                }
                if (data.Value.Label != null)
                {
                    data.Value.Label.TextColor = Color.white;
                }
                // This check must stay after the white label assignment: any part whose key
                // contains "SsTurn" is switched to red afterward, so turn counters stay red after
                // a full restore.
                if (data.Key.Contains("SsTurn"))
                {
                    data.Value.Label.TextColor = Color.red;
                }
            }
        }

        // HPゲージの色を戻す
        keyName = ScreenBattle.PrefabName.BattleHp_RGBA16.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts();
            foreach (var data in parts)
            {
                // The HP gauge objects are set to white here along with their animation and labels.
                GarbezaUIUtility.SetColor(data.Value.gameObject, Color.white, true);
                if (data.Value.SsAnim != null)
                {
                    SpriteStudioAnimUtility.SetSSAnimColor(data.Value.SsAnim, Color.white);
                }
                if (data.Value.Label != null)
                {
                    data.Value.Label.TextColor = Color.white;
                }
            }
        }

        // SPMeter Bar
        keyName = ScreenBattle.PrefabName.BattleSpmeter.ToString();
        // As in the gray-out, only object and animation colors are reset for the SP meter.
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts();
            foreach (var data in parts)
            {
                GarbezaUIUtility.SetColor(data.Value.gameObject, Color.white, true);
                if (data.Value.SsAnim != null)
                {
                    SpriteStudioAnimUtility.SetSSAnimColor(data.Value.SsAnim, Color.white);
                }
            }
        }

        // 自キャラクターのアイコンを管理する
        foreach (var item in iconObj)
        {
            // Every icon is ungrayed, leaving no player highlighted.
            item.SetGrayAll(false);
        }
    }

    /// <summary>
    /// メインメニュー ダイアログへ文字列を設定する
    /// </summary>
    public void SetDialogText()
    {
        string prefabName = ScreenBattle.PrefabName.BattleDialog.ToString();

        //table id: screen_battle_giveup01
        //ja: 本当にもう一度\\n挑んでもよいのか？
        //en:ja: screen_battle_giveup01
        if (PartsRootDictionary.ContainsKey(prefabName) == true)
        {
            // The Yes, No and notice labels get their text ids even when a button component is
            // missing; a missing button only skips binding its handler.
            PartsRootDictionary[prefabName].SetChildTextId("TextYes", "screen_battle_giveup01");
            GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("Button1");
            //+ はいのボタンの場合
            if (button != null)
            {
                Debug.Log("Surrendered...");
                // Button1 is bound to TappedDialogYesButton and Button2 to TappedDialogNoButton,
                // both with tap animation and sound turned off.
                button.OnTapDelegate = TappedDialogYesButton;
                button.TapAnimation = false;
                button.isPlaySound = false;
            }

            PartsRootDictionary[prefabName].SetChildTextId("TextNo", "screen_battle_giveup02");
            button = PartsRootDictionary[prefabName].GetButtonComponent("Button2");
            //+ いいえのボタンの場合
            if (button != null)
            {
                button.OnTapDelegate = TappedDialogNoButton;
                button.TapAnimation = false;
                button.isPlaySound = false;
            }

            PartsRootDictionary[prefabName].SetChildTextId("TextNotice", "screen_battle_giveup03");
        }
    }

    /// <summary>
    /// メインメニューのメニュー表示ボタンを設定する
    /// </summary>
    public void SetMainMenuMenuButton()
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts("MenuButton");
            var button = parts.GetComponent<GarbezaUICommonButton>();

            // ボタンの場合
            if (button != null)
            {
                // The handler bound here is cleared at once by the following
                // ChangeMainMenuMenuButtonEnable(false) call, so the button starts with no handler
                // until ChangeMainMenuMenuButtonEnable(true) is called. isPlaySound stays false.
                button.OnTapDelegate = TappedMainMenuMenuButton;
                button.isPlaySound = false;
                ChangeMainMenuMenuButtonEnable(false);
            }
        }
    }

    /// <summary>
    ///  メインメニューのメニュー表示ボタンの有効化を切り替える
    /// </summary>
    public void ChangeMainMenuMenuButtonEnable(bool state)
    {
        // Whatever state is passed, the dialog is hidden and isMainMenuButtonOpen is reset, so
        // both enabling and disabling close an open menu dialog.
        HidePrefab(ScreenBattle.PrefabName.BattleDialog);

        isMainMenuButtonOpen = false;

        // メインメニューのメニュー表示ボタンの有効化を切り替える
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            var parts = PartsRootDictionary[keyName].GetUIParts("MenuButton");
            var button = parts.GetComponent<GarbezaUICommonButton>();

            // ボタンの場合
            if (button != null)
            {
                if (state == true)
                {
                    button.OnTapDelegate = TappedMainMenuMenuButton;
                }
                else
                {
                    // Disabling removes the handler, and enabling binds TappedMainMenuMenuButton
                    // again.
                    button.OnTapDelegate = null;
                }
            }
        }
    }

    /// <summary>
    ///  メインメニューの所持金カウントアップを指定した値に切り替える
    /// </summary>
    public void SetMainMenuMoney(int money)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            GarbezaUIParts parts = PartsRootDictionary[keyName].GetUIParts("TextMoney");
            // A MoneyCountup component is added to TextMoney on the first call and reused on later
            // calls, so there is never more than one per label from this method.
            MoneyCountup countup = parts.gameObject.GetComponent<MoneyCountup>();
            if (countup == null)
            {
                countup = parts.gameObject.AddComponent<MoneyCountup>();
            }
            // SetCountMax receives the target amount; the shown text is driven by the component,
            // not written here.
            countup.SetCountMax(money);
        }
    }

    /// <summary>
    ///  メインメニューの所持金の表示を指定した値に切り替える
    /// </summary>
    public void SetMainMenuMoneyText(int money)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            // Writes the amount straight into TextMoney without going through the count-up
            // component.
            PartsRootDictionary[keyName].SetChildText("TextMoney", money.ToString());
        }
    }

    /// <summary>
    ///  メインメニューの取得アイテム数の表示を指定した値に切り替える
    /// </summary>
    public void SetMainMenuItemText(int num, int itemType)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            // The label name is built from itemType, for example itemType 2 writes num into
            // "TextGet2".
            PartsRootDictionary[keyName].SetChildText("TextGet" + itemType.ToString(), num.ToString());
        }
    }

    /// <summary>
    ///  メインメニューのラウンド表示を指定した値に切り替える
    /// </summary>
    public void SetMainMenuRoundText(int round)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            //table id: screen_battle_round01
            //ja: R {0}
            //en:ja: screen_battle_round01
            PartsRootDictionary[keyName].SetChildText("TextRound", string.Format(Toolbox.SystemText.Get("screen_battle_round01"), round.ToString()));
        }
    }

    /// <summary>
    ///  メインメニューのスピードクリア表示にしたときのターンの値を切り替える
    /// </summary>
    public void SetMainMenuSpeedClearText(int turnNum)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            // TextTurn1 shows the bare number, and TextTurn2 shows the localized text for
            // screen_battle_turn01.
            PartsRootDictionary[keyName].SetChildText("TextTurn1", turnNum.ToString());
            PartsRootDictionary[keyName].SetChildTextId("TextTurn2", "screen_battle_turn01");
        }
    }

    /// <summary>
    ///  メインメニューのスピードクリアのターン用のテキストを変更する
    /// </summary>
    public void SetMainMenuSSTurn(int PlayerNumber, int turnNum)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            string turn = turnNum.ToString();
            // Example: turnNum 3 shows "3", while 0 or any negative value shows "OK".
            if (turnNum <= 0)
            {
                turn = "OK";
            }
            PartsRootDictionary[keyName].SetChildText("SsTurn" + PlayerNumber.ToString(), turn.ToString());
    
        }
    }

    /// <summary>
    ///  メインメニューのスピードクリアのプレイヤー名を切り替える
    /// </summary>
    public void SetMainMenuPlayerName(int PlayerNumber, string PlayerName)
    {
        string keyName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
        if (PartsRootDictionary.ContainsKey(keyName) == true)
        {
            // The label name is built from the number, for example PlayerNumber 3 writes into
            // "PlayerName3".
            PartsRootDictionary[keyName].SetChildText("PlayerName" + PlayerNumber.ToString(), PlayerName);
        }
    }
}
