/*
 * Builds a two-part on-screen menu from the HomeTop and HomeBottom prefabs: a top status bar and a
 * bottom navigation bar. It keeps that menu in step with the player data held in Mirabex.Data.
 * Awake registers a depth setting for each prefab, instantiates both prefabs into a dictionary
 * keyed by prefab name, fills the top bar, wires the bottom buttons, then loads the orb effect and
 * publishes itself through the static instance. Each Update refreshes gauges, texts and badges,
 * advances the scrolling ticker text, and starts the orb effect when the orb total rises; the orb
 * counter then pauses until the effect reports arrival. Bottom buttons switch screens through
 * Toolbox.UIManager, gated by a flag that SetButtonActive controls, and a character box over its
 * limit turns Quest and Gacha taps into a three-button popup.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// NUIBase:グローバルメニューを扱う.
/// </summary>
public class GlobalMenuFactory : MonoBehaviour
{
    /// <summary>
    /// Assigned at the end of Awake, so it stays null until a menu has finished building; the Awake
    /// of another menu replaces it.
    /// </summary>
    public static GlobalMenuFactory instance = null;
    /// <summary>
    /// Number of sprite animation frames the experience gauge is mapped onto; a single frame index
    /// is computed from progress instead of scaling a bar.
    /// </summary>
    private const float EXP_GAUGE_FRAME = 99.0f;
    /// <summary>
    /// Same 99-frame mapping, used by the stamina gauge.
    /// </summary>
    private const float STAMINA_GAUGE_FRAME = 99.0f;
    /// <summary>
    /// Multiplier on Time.deltaTime for the eased first phase of the ticker scroll; at 1.0 that
    /// phase lasts about one second.
    /// </summary>
    private const double BOTTOM_TEXT_SLIDE_ACCELSPEED = 1.0;
    /// <summary>
    /// Multiplier on the per-frame step of the linear second phase; at 1.0 that phase takes
    /// baseSize.x frames, however long each frame is.
    /// </summary>
    private const double BOTTOM_TEXT_SLIDE_SPEED = 1.0;
    /// <summary>
    /// Cap on the number shown in a badge; larger counts display as 99.
    /// </summary>
    private const int MAX_BADGE_NUM = 99;
    /// <summary>
    /// Resources path loaded by CreateEffectGetOrb; if nothing loads from it, the orb effect is
    /// never created.
    /// </summary>
    private const string ORB_EFFECT_PATH = "UI/PartsPrefabs/EffectGetOrb";

    /// <summary>
    /// プレハブの種類.
    /// </summary>
    private enum PrefabName
    {
        /// <summary>
        /// Member names double as prefab names and as PartsRootDictionary keys via ToString, so
        /// renaming one changes which prefab is loaded and looked up.
        /// </summary>
        HomeTop = 0,
        HomeBottom
    }

    /// <summary>
    /// ボトムメニュー上のバッジ.
    /// </summary>
    public enum BottomMenuBadge
    {
        /// <summary>
        /// Member names are spliced into child object names such as HomeBtnQuestBadge and
        /// HomeBtnQuestText, so they must match the prefab hierarchy.
        /// </summary>
        Quest = 0,
        Gacha,
        Friend,
    }

    /// <summary>
    /// パーツのルート（キー：プレハブ名、値：ルートオブジェクトの処理クラス）
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>
    /// 各プレハブの初期化情報.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    /// <summary>
    /// ボタンタップ時に呼ばれるデリゲート.
    /// </summary>
    public System.Action ButtonTappedDelegate;

    /// <summary>
    /// スライドテキスト待ち時間.
    /// </summary>
    private float scrollWait;

    /// <summary>
    /// スライドテキスト一時停止フラグ.
    /// </summary>
    private bool isScrollStop;

    /// <summary>
    /// スライドテキストタイマー.
    /// </summary>
    private double scrollTimer;

    /// <summary>
    /// オーブ増減の更新.
    /// </summary>
    public bool IsOrbNumUpdate = true;

    /// <summary>
    /// 演出.
    /// </summary>
    private EffectGetOrb effectGetOrb;

    /// <summary>
    /// 前回のオーブ数.
    /// </summary>
    private int lastOrbs;

    /// <summary>
    /// ボタン動作モード.
    /// </summary>
    private bool canButtonUse = true;

    /// <summary>
    /// ポップアップ
    /// </summary>
    public MirabexCommonMessageBox charaboxMaxMessage;

    /// <summary>
    /// プレハブの初期化情報を設定する. ※生成前に初期化情報を設定すること
    /// </summary>
    private void SetPrefabInitParams()
    {
        // GUIが見えなくなる対策
        // バトル画面は全メニューを前面に表示させる
        float depth = (Toolbox.UIManager.ScreenName.Equals("ScreenBattle"))? 2f : 0f;
        // 上部メニュー
        PartsRootInitInfo.Add(PrefabName.HomeTop, new Dictionary<string, float>() { {"depth", depth} });
        // 下部メニュー
        PartsRootInitInfo.Add(PrefabName.HomeBottom, new Dictionary<string, float>() { { "depth", depth } });
    }

    /// <summary>
    /// UIプレハブのインスタンスを生成する.
    /// </summary>
    private void CreateUIPrefabInstance()
    {
        // Must run first, because the loop below only creates prefabs that have an entry in
        // PartsRootInitInfo; a second call without resetting that dictionary would throw from
        // Dictionary.Add on the duplicate keys.
        SetPrefabInitParams();
        // プレハブ名を列挙する
        var prefabNameArray = PartsRootInitInfo.Keys.ToArray();
        // Each enum name is passed as the prefab name together with its depth map and
        // PartsRootDictionary, and the rest of the class looks roots up by those same names.
        foreach (var prefab in prefabNameArray)
        {
            string prefabName = prefab.ToString();
            // プレハブからUIパーツをインスタンスを生成する
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[prefab], PartsRootDictionary, true);
        }
    }

    /// <summary>
    /// 上部メニューの経験値ゲージを設定する.
    /// </summary>
    private void SetTopMenuExpGauge()
    {
        // Every top-bar setter first checks that the HomeTop root exists, so a prefab that failed
        // to create makes these calls do nothing instead of throwing.
        string TopPrefabName = PrefabName.HomeTop.ToString();
        if (PartsRootDictionary.ContainsKey(TopPrefabName))
        {
            int exp = Mirabex.Data.UserStatus.Exp;
            // The code treats the row's Exp as the experience span of the current rank and
            // ExpTotal + Exp as the cumulative threshold that completes it.
            var ud = Mirabex.Data.Static.UserParam.get(Mirabex.Data.UserStatus.Rank);
            int nextRankExp = ud.Exp;
            int totalExp = ud.ExpTotal + ud.Exp;
            float errorLanging = 1.0f;
            float oneExpFrame = EXP_GAUGE_FRAME/nextRankExp;               // 他のアニメーションやFPSの規定上、ゲージはFrameにて調整する必要がある
            // Progress within the rank is cumulative exp minus the threshold where the rank began
            // (totalExp - nextRankExp).
            float currentRankExp = exp - (totalExp-nextRankExp);   // 累計経験値テーブルに無い場合があるため現在の経験値-(累計経験値値-経験値)とする
            // Frames count down as progress rises. Example: a span of 200 and ExpTotal of 1000
            // give totalExp 1200; with exp at 1100, currentRankExp = 100, oneExpFrame = 0.495 and
            // gaugeFrame = 99 - 49.5 + 1 = 50.5. Zero progress gives 100 and full progress gives
            // 1.
            float gaugeFrame = (int)EXP_GAUGE_FRAME - (currentRankExp * oneExpFrame) + errorLanging;    // 総アニメーションフレーム99
            // Values of 2 and up are floored, so 50.5 becomes 50; below 2 the value is rounded up,
            // so a full gauge that comes out at or just under 1.0 stays on frame 1 rather than
            // dropping to 0.
            if (gaugeFrame >= 2)   // 切り上げエラー対策
            {
                gaugeFrame = (int)Math.Floor(gaugeFrame);
            }else{
                gaugeFrame = (int)Math.Ceiling(gaugeFrame);
            }
            // 経験値ゲージ設定
            string expGauge = "HomeTopMeter1";
            // Giving the same start and end frame and then playing pins the sprite animation on
            // that single frame.
            PartsRootDictionary[TopPrefabName].SetSpriteAnimationFrameRange(expGauge, gaugeFrame, gaugeFrame);
            PartsRootDictionary[TopPrefabName].PlaySpriteAnimation(expGauge);
            // 経験値数値表示設定
            PartsRootDictionary[TopPrefabName].SetChildText("HomeTopTextExpPoint", exp+" / "+totalExp);
        }
    }

    /// <summary>
    /// 上部メニューのスタミナゲージを設定する.
    /// </summary>
    private void SetTopMenuStaminaGauge()
    {
        string TopPrefabName = PrefabName.HomeTop.ToString();
        if (PartsRootDictionary.ContainsKey(TopPrefabName))
        {
            // The same stamina value drives both the gauge frame and the text below.
            int nowStamina = Mirabex.Data.UserStatus.GetStaminaCalc();                        // 現在のスタミナ
            int maxStamina = Mirabex.Data.UserStatus.StaminaMax;                           // スタミナMAX値
            float errorLangging = 1.0f;
            // Example: 30 of 60 stamina gives oneExpFrame 1.65 and gaugeFrame 99 - 49.5 + 1 =
            // 50.5, floored to 50; empty stamina gives 100 and full stamina gives 1.
            float oneExpFrame = STAMINA_GAUGE_FRAME / maxStamina;// 他のアニメーションやFPSの規定上、ゲージはFrameにて調整する必要がある
            float gaugeFrame = (int)STAMINA_GAUGE_FRAME - (nowStamina * oneExpFrame) + errorLangging;										// 総アニメーションフレーム99
            // Flooring applies only below max stamina and above 2. At or over max the value is
            // rounded up, so full stamina lands on frame 1 even if float error leaves it slightly
            // under 1.
            if (nowStamina < maxStamina && gaugeFrame > 2)   // 切り上げエラー対策
            {
                gaugeFrame = (int)Math.Floor(gaugeFrame);
            }
            else{
                gaugeFrame = (int)Math.Ceiling(gaugeFrame);
            }
            // スタミナゲージ設定
            string staminaGauge = "HomeTopMeter2";
            PartsRootDictionary[TopPrefabName].SetSpriteAnimationFrameRange(staminaGauge, gaugeFrame, gaugeFrame);
            PartsRootDictionary[TopPrefabName].PlaySpriteAnimation(staminaGauge);
            // スタミナ回復時間・数値表示設定
            string staminaRegenerateTime = Mirabex.Data.UserStatus.GetStaminaRegenerateTime() + "   "+ nowStamina + " / " + maxStamina;
            PartsRootDictionary[TopPrefabName].SetChildText("HomeTopTextStaminaPoint", staminaRegenerateTime);
        }
    }

    /// <summary>
    /// 上部メニューのプレイヤーランクを設定する.
    /// </summary>
    private void SetTopMenuPlayerRank()
    {
        // Called every frame through ChangePlayerData, so a rank change shows on the next frame.
        string TopPrefabName = PrefabName.HomeTop.ToString();
        if (PartsRootDictionary.ContainsKey(TopPrefabName))
        {
            // ランク表示設定
            PartsRootDictionary[TopPrefabName].SetChildText("HomeTopTextDansyu", Mirabex.Data.UserStatus.Rank.ToString());
        }
    }

    /// <summary>
    /// 上部メニューのプレイヤー保持オーブを設定する.
    /// </summary>
    private void SetTopMenuPlayerOrb()
    {
        string TopPrefabName = PrefabName.HomeTop.ToString();
        if (PartsRootDictionary.ContainsKey(TopPrefabName))
        {
            // The displayed total is the sum of free and paid orbs from GetOrbNum.
            int orb = GetOrbNum();
            // StartEffectGetOrb compares against this recorded value, and any later rise over it
            // triggers the flying-orb effect.
            lastOrbs = orb;
            // "#,0" formats with digit grouping and no decimals, e.g. 12345 becomes "12,345" under
            // a culture that groups with commas.
            string orbStr = string.Format("{0:#,0}", orb);
            // オーブ数値表示設定
            PartsRootDictionary[TopPrefabName].SetChildText("HomeTopTextkakin", orbStr);
        }
    }

    /// <summary>
    /// 上部メニューのプレイヤー保持ゲーム内通貨を設定する（合成素材ページで設定）.
    /// </summary>
    private void SetTopMenuPlayerMoney()
    {
        string TopPrefabName = PrefabName.HomeTop.ToString();
        if (PartsRootDictionary.ContainsKey(TopPrefabName))
        {
            // Uses the same grouping format as the orb count.
            string money = string.Format("{0:#,0}", Mirabex.Data.UserStatus.GameMoney);
            // 通過数値表示設定
            PartsRootDictionary[TopPrefabName].SetChildText("HomeTopTextMoney", money);
        }
    }

    /// <summary>
    /// 上部メニューのプレイヤー名を設定する.
    /// </summary>
    private void SetTopMenuPlayerName()
    {
        string TopPrefabName = PrefabName.HomeTop.ToString();
        if (PartsRootDictionary.ContainsKey(TopPrefabName))
        {
            // The name is shown as stored, with no formatting.
            PartsRootDictionary[TopPrefabName].SetChildText("HomeTopTextName", Mirabex.Data.UserStatus.UserName);
        }
    }

    /// <summary>
    /// Bottomメニューボタンの初期化.
    /// </summary>
    void InitBottomMenuButton()
    {
        // Button wiring runs once from Awake; the badges are set here as well and re-evaluated on
        // every Update afterwards.
        SetBottomMenuButtonHome();
        SetBottomMenuButtonQuestS();
        SetBottomMenuButtonChara();
        SetBottomMenuButtonShop();
        SetBottomMenuButtonGacha();
        SetBottomMenuButtonFriend();
		SetBottomMenuBadgeState();
    }

    /// <summary>
    /// ホームボタン初期化.
    /// </summary>
    private void SetBottomMenuButtonHome()
    {
        // Each Set...Button method follows this pattern: it finds a named child button under
        // HomeBottom and, if found, replaces its tap delegate and tap sound. A missing root or
        // button is left unwired without error.
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            var component = PartsRootDictionary[BottomPrefabName].GetButtonComponent("HomeBtnHome");
            if (component != null)
            {
                component.OnTapDelegate = TappedBottomMenuButtonHome;
                component.OnTapPlaySoundChoice = MenuAudioManager.MenuSE.GlobalButton;
            }
        }
    }

    /// <summary>
    /// ホームボタンがタップされたら動作する関数.
    /// </summary>
    private void TappedBottomMenuButtonHome(GameObject gameObject)
    {
        // canButtonUse starts true and changes only through SetButtonActive; while it is false,
        // bottom-button taps do nothing.
        if (canButtonUse)
        {
            // Home always runs the end callback at once and uses the plain SetNextScreen call,
            // without the screen check the other buttons make.
            ButtonEndCallback();
            Toolbox.UIManager.SetNextScreen("ScreenHome");
        }
    }

    /// <summary>
    /// クエストボタン初期化.
    /// </summary>
    private void SetBottomMenuButtonQuestS()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            var component = PartsRootDictionary[BottomPrefabName].GetButtonComponent("HomeBtnQuestS");
            if (component != null)
            {
                component.OnTapDelegate = TappedBottomMenuButtonQuestS;
                component.OnTapPlaySoundChoice = MenuAudioManager.MenuSE.GlobalButton;
            }
        }
    }

    /// <summary>
    /// クエストボタンがタップされたら動作する関数.
    /// </summary>
    private void TappedBottomMenuButtonQuestS(GameObject gameObject)
    {
        if (canButtonUse)
        {
            // Quest and Gacha are the only bottom buttons that refuse to navigate while the box
            // holds more characters than its limit; they open the popup instead.
            if (IsCharaBoxOver())
            {
                CreateBoxMaxPopup();
            }
            else
            {
                // On the three screens IsNoSlideScreen accepts, the callback runs now and the
                // plain SetNextScreen is used. Elsewhere ButtonEndCallback is handed to
                // SetNextScreen with null, false and true, which leaves the timing of the callback
                // to the screen manager.
                if (IsNoSlideScreen()){
                    ButtonEndCallback();
                    Toolbox.UIManager.SetNextScreen("ScreenQuestTop");
                }else{
                    Toolbox.UIManager.SetNextScreen("ScreenQuestTop",ButtonEndCallback,null,false,true);
                }
            }
        }
    }

    /// <summary>
    /// Boxボタン初期化.
    /// </summary>
    private void SetBottomMenuButtonChara()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // The child names looked up here, such as HomeBtnChara, must exist in the HomeBottom
            // prefab or the button stays unwired.
            var component = PartsRootDictionary[BottomPrefabName].GetButtonComponent("HomeBtnChara");
            if (component != null)
            {
                component.OnTapDelegate = TappedBottomMenuButtonChara;
                component.OnTapPlaySoundChoice = MenuAudioManager.MenuSE.GlobalButton;
            }
        }
    }

    /// <summary>
    /// Boxボタンがタップされたら動作する関数.
    /// </summary>
    private void TappedBottomMenuButtonChara(GameObject gameObject)
    {
        if (canButtonUse)
        {
            if (IsNoSlideScreen()){
                ButtonEndCallback();
                Toolbox.UIManager.SetNextScreen("ScreenBoxMenu");
            }else{
                Toolbox.UIManager.SetNextScreen("ScreenBoxMenu", ButtonEndCallback, null,false, true);
            }
        }
    }

    /// <summary>
    /// ショップボタン初期化.
    /// </summary>
    private void SetBottomMenuButtonShop()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            var component = PartsRootDictionary[BottomPrefabName].GetButtonComponent("HomeBtnShop");
            if (component != null)
            {
                component.OnTapDelegate = TappedBottomMenuButtonShop;
                component.OnTapPlaySoundChoice = MenuAudioManager.MenuSE.GlobalButton;
            }
        }
    }

    /// <summary>
    /// ショップボタンがタップされたら動作する関数.
    /// </summary>
    private void TappedBottomMenuButtonShop(GameObject gameObject)
    {
        if (canButtonUse)
        {
            if (IsNoSlideScreen()){
                ButtonEndCallback();
                Toolbox.UIManager.SetNextScreen("ScreenShopMenu");
            }else{
                Toolbox.UIManager.SetNextScreen("ScreenShopMenu", ButtonEndCallback, null,false, true);
            }
        }
    }

    /// <summary>
    /// ガチャボタン初期化.
    /// </summary>
    private void SetBottomMenuButtonGacha()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            var component = PartsRootDictionary[BottomPrefabName].GetButtonComponent("HomeBtnGacha");
            if (component != null)
            {
                component.OnTapDelegate = TappedBottomMenuButtonGacha;
                component.OnTapPlaySoundChoice = MenuAudioManager.MenuSE.GlobalButton;
            }
        }
    }

    /// <summary>
    /// ガチャボタンがタップされたら動作する関数.
    /// </summary>
    private void TappedBottomMenuButtonGacha(GameObject gameObject)
    {
        if (canButtonUse)
        {
            if (IsCharaBoxOver())
            {
                CreateBoxMaxPopup();
            }
            else
            {
                if (IsNoSlideScreen()){
                    ButtonEndCallback();
                    Toolbox.UIManager.SetNextScreen("ScreenGacha");
                }else{
                    Toolbox.UIManager.SetNextScreen("ScreenGacha", ButtonEndCallback, null,false, true);
                }
            }
        }
    }

    /// <summary>
    /// フレンドボタン初期化.
    /// </summary>
    private void SetBottomMenuButtonFriend()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            var component = PartsRootDictionary[BottomPrefabName].GetButtonComponent("HomeBtnFriend");
            if (component != null)
            {
                component.OnTapDelegate = TappedBottomMenuButtonFriend;
                component.OnTapPlaySoundChoice = MenuAudioManager.MenuSE.GlobalButton;
            }
        }
    }

    /// <summary>
    /// フレンドボタンがタップされたら動作する関数.
    /// </summary>
    private void TappedBottomMenuButtonFriend(GameObject gameObject)
    {
        if (canButtonUse)
        {
            if (IsNoSlideScreen()){
                ButtonEndCallback();
                Toolbox.UIManager.SetNextScreen("ScreenFriendTop");
            }else{
                Toolbox.UIManager.SetNextScreen("ScreenFriendTop", ButtonEndCallback, null,false, true);
            }
        }
    }

    /// <summary>
    /// 各Tappedメソッドから生きてくるコールバック.
    /// </summary>
    private void ButtonEndCallback()
    {
        // Shared end step of every bottom-button navigation: the optional delegate runs, then any
        // open box popup is removed so it does not stay over the next screen.
        if (ButtonTappedDelegate != null)
        {
            ButtonTappedDelegate();
        }
        DeleteBoxMaxPopup();
    }

    /// <summary>
    /// スライドさせないスクリーンか.
    /// </summary>
    private bool IsNoSlideScreen()
    {
        //ホーム、デッキ編成、キャラボックスの時、スライド演出がかからない
        if (Toolbox.UIManager.ScreenName.Equals("ScreenHome"))
        {
            // Matching is exact on the current screen name; only ScreenHome, ScreenDeckChange and
            // ScreenCharacterBox return true.
            return true;
        }
        if (Toolbox.UIManager.ScreenName.Equals("ScreenDeckChange"))
        {
            return true;
        }
        if (Toolbox.UIManager.ScreenName.Equals("ScreenCharacterBox"))
        {
            return true;
        }
        //さもなくば
        return false;
    }

    /// <summary>
    /// BottomMenu上のバッジの状態を変更する.
    /// </summary>
    //（クエストボタン=新しいクエストが開放された、ガチャボタン=新しいガチャが開放された、フレンドボタン=フレンドリクエストを受け取った）
    public void SetBottomMenuBadgeState()
    {
        // Runs once from InitBottomMenuButton and then on every Update, so the badges follow data
        // changes within a frame.
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // バッジON/OFFを格納
            BadgeInfo questBadgeInfo = Mirabex.Data.GetQuestBadgeInfo();
            BadgeInfo gachaBadgeInfo = Mirabex.Data.GetGachaBadgeInfo();
            BadgeInfo friendBadgeInfo = Mirabex.Data.GetFriendBadgeInfo();

            // Questのバッジ設定
            if (questBadgeInfo.Enable)
            {
                // Quest's badge text is always "!" regardless of any count, while Gacha and Friend
                // show a number.
                PartsRootDictionary[BottomPrefabName].SetChildText("HomeBtn" + BottomMenuBadge.Quest.ToString() + "Text", "!");
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Quest.ToString() + "Badge", true);
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Quest.ToString() + "Text", true);
            }else{
                // When a badge is off, both its badge image and its text object are hidden.
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Quest.ToString() + "Badge", false);
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Quest.ToString() + "Text", false);
            }

            // Gachaのバッジ設定
            if (gachaBadgeInfo.Enable)
            {
                int badgeCount = gachaBadgeInfo.Count;
                // Example: a count of 150 displays "99"; counts of 99 or less show unchanged.
                if (MAX_BADGE_NUM < badgeCount)
                {
                    badgeCount = MAX_BADGE_NUM;
                }
                // Names are built as "HomeBtn" + member name + suffix, e.g. HomeBtnGachaText and
                // HomeBtnGachaBadge.
                PartsRootDictionary[BottomPrefabName].SetChildText("HomeBtn" + BottomMenuBadge.Gacha.ToString() + "Text", badgeCount.ToString());
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Gacha.ToString() + "Badge", true);
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Gacha.ToString() + "Text", true);
            }else{
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Gacha.ToString() + "Badge", false);
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Gacha.ToString() + "Text", false);
            }

            // Friendのバッジ設定
            if (friendBadgeInfo.Enable)
            {
                int badgeCount = friendBadgeInfo.Count;
                if (MAX_BADGE_NUM < badgeCount)
                {
                    badgeCount = MAX_BADGE_NUM;
                }
                PartsRootDictionary[BottomPrefabName].SetChildText("HomeBtn" + BottomMenuBadge.Friend.ToString() + "Text", badgeCount.ToString());
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Friend.ToString() + "Badge", true);
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Friend.ToString() + "Text", true);
            }else{
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Friend.ToString() + "Badge", false);
                PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtn" + BottomMenuBadge.Friend.ToString() + "Text", false);
            }
        }
    }

    /// <summary>
    /// スライドテキストを設定する.
    /// </summary>
    private void SetBottomMenuSlideText()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // Sets the ticker by text id without calling MoveBottomMenuSlideTextReset, so the
            // label width and scroll state are left as they were.
            PartsRootDictionary[BottomPrefabName].SetChildTextId("HomeBtnSlideText", "home_scroll_01");
        }
    }

    /// <summary>
    /// スライドテキストを動かす処理.
    /// </summary>
    private void MoveBottomMenuSlideText()
    {
        // Called every Update. It loops through two phases chosen by isScrollStop, with
        // scrollTimer as 0-to-1 progress within a phase and scrollWait as a pause in seconds.
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // While a pause is pending, the text stays where it is and only the countdown
            // advances.
            if (scrollWait > 0)
            {
                scrollWait -= Time.deltaTime;
                return;
            }

            GarbezaUIParts scrollTextParts = PartsRootDictionary[BottomPrefabName].GetUIParts("HomeBtnSlideText");

            Vector2 size = scrollTextParts.GetPartsSize();
            // a is the starting x, b the resting x and c the final x. Example: baseSize.x 640 and
            // a text width of 400 give a = 640, b = -(640 - 400) / 2 = -120 and c = -400.
            double a = GarbezaUIResolution.baseSize.x;
            double b = -(GarbezaUIResolution.baseSize.x - size.x) / 2f;
            double c = -size.x;

            if (!isScrollStop)
            {
                // Time-based: with the 1.0 multiplier, the timer reaches 1 after about one second.
                scrollTimer += Time.deltaTime * BOTTOM_TEXT_SLIDE_ACCELSPEED;
                // Interpolate.QuadraticCurveInv is given a, b, the timer and 4.0 to move x from a
                // toward b; the y position is kept.
                scrollTextParts.transform.localPosition = new Vector2((float)Interpolate.QuadraticCurveInv(a, b, scrollTimer, 4.0), scrollTextParts.transform.localPosition.y);
                // When the eased move ends, a 2-second pause is set and isScrollStop switches the
                // next frames to the linear phase.
                if (scrollTimer >= 1.0)
                {
                    scrollTimer = 0;
                    scrollWait = 2f;
                    isScrollStop = true;
                }
            } else {
                // Frame-based: each frame adds 1/baseSize.x, so with baseSize.x at 640 this phase
                // takes 640 frames.
                scrollTimer += (1.0 / GarbezaUIResolution.baseSize.x) * BOTTOM_TEXT_SLIDE_SPEED;
                // Lerp moves x from b to c, e.g. from -120 to -400, so the text travels on by its
                // own width.
                scrollTextParts.transform.localPosition = new Vector2((float)Interpolate.Lerp(b, c, scrollTimer), scrollTextParts.transform.localPosition.y);
                if (scrollTimer >= 1.0)
                {
                    // After this phase the text jumps to baseSize.x, and on the next frame the
                    // eased phase starts again from a with no pause.
                    scrollTextParts.transform.localPosition = new Vector2(GarbezaUIResolution.baseSize.x, scrollTextParts.transform.localPosition.y);
                    isScrollStop = false;
                    scrollTimer = 0;
                }
            }
        }
    }

    /// <summary>
    /// スライドテキストの座標を初期化する.
    /// </summary>
    private void MoveBottomMenuSlideTextReset()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            GarbezaUIParts scrollTextParts = PartsRootDictionary[BottomPrefabName].GetUIParts("HomeBtnSlideText");

            // The label is found through FindChild on the HomeBottom root's transform and must
            // carry a UILabel.
            UILabel label = PartsRootDictionary[BottomPrefabName].transform.FindChild("HomeBtnSlideText").gameObject.GetComponent<UILabel>();
            UIWidget widget = label.GetComponent<UIWidget>();
            // The width restarts at 512 and grows in steps of 64 until NGUI's processedText equals
            // the raw text or the width reaches 8192. Example: a label that first fits at 700
            // stops at 704 (512, 576, 640, 704); the cap is reached after at most 120 steps.
            widget.width = 512;
            while (true)
            {
                if (label.text.Equals(label.processedText)) { break; }
                widget.width += 64;
                if (widget.width >= 8192) { break; }
            }
            // Parks the text at half the base width; the next MoveBottomMenuSlideText call
            // replaces x with the eased curve at timer 0.
            scrollTextParts.transform.localPosition = new Vector2(GarbezaUIResolution.baseSize.x / 2f, scrollTextParts.transform.localPosition.y);
            // Clearing all three scroll fields restarts the cycle at the eased phase with no
            // pause.
            scrollWait = 0;
            scrollTimer = 0;
            isScrollStop = false;
        }
    }

    /// <summary>
    /// MonoBehaviour:現在位置でのインスタンス化時に呼ばれます.
    /// </summary>
    private void Awake()
    {
        // Order matters: the prefabs must exist before any setter runs, because every setter
        // returns early when its root is missing.
        CreateUIPrefabInstance();
        // Setting the orb text first records lastOrbs, so the first Update does not read the
        // starting balance as a gain from 0 and fire the effect.
        SetTopMenuPlayerOrb();
        SetTopMenuPlayerRank();
        SetTopMenuExpGauge();
        SetTopMenuStaminaGauge();
        SetTopMenuPlayerMoney();
        SetTopMenuPlayerName();
        InitBottomMenuButton();
        // The effect is created once the top bar exists, and instance is published last, after the
        // menu is fully built.
        CreateEffectGetOrb();
        instance = this;
    }

    /// <summary>
    /// MonoBehaviour:呼ばれる関数.
    /// </summary>
    private void Update()
    {
        // Stamina and badges refresh every frame so regeneration time and counts stay current;
        // ChangePlayerData then refreshes the other top-bar values and checks for orb gains.
        SetTopMenuStaminaGauge();
        SetBottomMenuBadgeState();
        MoveBottomMenuSlideText();
        ChangePlayerData();
    }

    /// <summary>
    /// グローバルメニューを破壊する.
    /// </summary>
    public void DestroyGlobalMenu()
    {
        // Removes the orb effect object, every part root and finally this GameObject. Fresh empty
        // dictionaries replace the old ones, so later lookups on this component find no roots.
        UnityEngine.Object.Destroy(effectGetOrb.gameObject);
        foreach (var parts in PartsRootDictionary)
        {
            parts.Value.DestroyUIObject();
        }
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        // A fresh PartsRootInitInfo also lets SetPrefabInitParams add its keys again without a
        // duplicate-key exception.
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        // MonoBehaviourも削除
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// グローバルメニューを非表示にする.
    /// </summary>
    public void HideGlobalMenu()
    {
        // Toggles each created root through its SetActive; this component's own GameObject is not
        // deactivated here.
        foreach (var hideParts in PartsRootDictionary)
        {
            hideParts.Value.SetActive(false);
        }
    }

    /// <summary>
    /// グローバルメニューを表示する.
    /// </summary>
    public void ShowGlobalMenu()
    {
        foreach (var showParts in PartsRootDictionary)
        {
            showParts.Value.SetActive(true);
        }
    }

    /// <summary>
    /// グローバルメニューの下部メニューを非表示にする.
    /// </summary>
    public void HideBottomGlobalMenu()
    {
        // Only the HomeBottom root is toggled; the top bar keeps its state.
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            PartsRootDictionary[BottomPrefabName].SetActive(false);
        }
    }

    /// <summary>
    /// グローバルメニューの下部メニューを表示する.
    /// </summary>
    public void ShowBottomGlobalMenu()
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            PartsRootDictionary[BottomPrefabName].SetActive(true);
        }
    }

    /// <summary>
    /// プレイヤーのデータを上書きする.
    /// </summary>
    public void ChangePlayerData()
    {
        // Order matters: StartEffectGetOrb must compare against lastOrbs before
        // SetTopMenuPlayerOrb overwrites it with the current total, or a gain would never be seen.
        StartEffectGetOrb(GetOrbNum());
        // While the effect is in flight, IsOrbNumUpdate is false and the old orb number stays on
        // screen; RestartUpdateOrb sets the flag back, and the next call shows the new total.
        if (IsOrbNumUpdate)
        {
            SetTopMenuPlayerOrb();
        }
        SetTopMenuPlayerRank();
        SetTopMenuExpGauge();
        SetTopMenuStaminaGauge();
        SetTopMenuPlayerMoney();
        SetTopMenuPlayerName();
    }

    /// <summary>
    /// グローバルメニューのパーツを取得する.
    /// </summary>
    public GarbezaUIParts GetGlobalParts(string prefabName, string uiPartsName)
    {
        // Valid keys are the PrefabName names "HomeTop" and "HomeBottom"; any other prefabName
        // returns null.
        if(PartsRootDictionary.ContainsKey(prefabName)){
            return PartsRootDictionary[prefabName].GetUIParts(uiPartsName);
        }
        return null;
    }

    /// <summary>
    /// スライドメニューにテキストを流し込む.
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetSlideMenuText(string text)
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if(PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // Resetting after the text change re-measures the label width for the new text and
            // restarts the scroll from the beginning.
            PartsRootDictionary[BottomPrefabName].SetChildText("HomeBtnSlideText", text);
            MoveBottomMenuSlideTextReset();
        }
    }

    /// <summary>
    /// スライドメニューにテキストIDを流し込む.
    /// </summary>
    /// <param name="systemId">TextID.</param>
    public void SetSlideMenuTextId(string systemId)
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if(PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // Same flow as SetSlideMenuText, but the text comes from a system text id.
            PartsRootDictionary[BottomPrefabName].SetChildTextId("HomeBtnSlideText", systemId);
            MoveBottomMenuSlideTextReset();
        }
    }

    /// <summary>
    /// スライドメニューのテキスト含んだエリアの可視状態を設定する
    /// </summary>
    public void SetSlideTextFieldVisibleState(bool state)
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // Shows or hides the ticker text together with its area and the HomeBtnBg7 object,
            // whereas SetSlideTextVisibleState touches only the text.
            PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtnSlideText", state);
            PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtnTextArea", state);
            PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtnBg7", state);
        }
    }

    /// <summary>
    /// スライドメニューのテキストエリアの可視状態を設定する
    /// </summary>
    public void SetSlideTextVisibleState(bool state)
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if (PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            PartsRootDictionary[BottomPrefabName].SetActiveSpecifiedObject("HomeBtnSlideText", state);
        }
    }

    /// <summary>
    /// ボトムメニュー画像下のテキストを変更する.
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetUnderText(string text)
    {
        string BottomPrefabName = PrefabName.HomeBottom.ToString();
        if(PartsRootDictionary.ContainsKey(BottomPrefabName))
        {
            // Sets the HomeBtnUnderText child directly; no width or scroll reset is involved.
            PartsRootDictionary[BottomPrefabName].SetChildText("HomeBtnUnderText", text);
        }
    }

    /// <summary>
    /// ボタンの有効化.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    public void SetButtonActive(bool state)
    {
        // Only toggles the flag the bottom-button tap handlers check; the popup's own buttons do
        // not read it.
        canButtonUse = state;
    }

    /// <summary>
    /// オーブエフェクトを生成する.
    /// </summary>
    private void CreateEffectGetOrb()
    {
        // プレハブ読み込みしてインスタンス化 Resourcesフォルダから ※生成先がnullだと失敗するので注意
        GameObject resource = Resources.Load(ORB_EFFECT_PATH) as GameObject;
        // Resources.Load returns null when no asset is at the path, and Unity's bool conversion
        // treats that as false, so effectGetOrb then stays null and the orb effect methods skip
        // their work.
        if (resource)
        {
            GameObject obj = Instantiate(resource) as GameObject;
            if (obj != null)
            {
                // reachDelegate is set to RestartUpdateOrb, which ignores its GameObject argument
                // and only resumes the orb counter.
                effectGetOrb = obj.GetComponent<EffectGetOrb>();
                // デリゲート追加
                effectGetOrb.reachDelegate = RestartUpdateOrb;
            }
        }
    }

    /// <summary>
    /// オーブの演出を開始する.
    /// </summary>
    /// <param name="currentOrb">現在のオーブ</param>
    private bool StartEffectGetOrb(int currentOrb)
    {
        // Fires only when the total rises above the last shown value; a drop or no change does
        // nothing here, and SetTopMenuPlayerOrb shows the lower value.
        if (effectGetOrb != null && lastOrbs < currentOrb)
        {
            // The flight target is the orb text's world position moved 0.05 units left; if that
            // part is missing, whatever end position was set before is kept.
            GarbezaUIParts orbPoint = GetGlobalParts("HomeTop", "HomeTopTextkakin");
            if (orbPoint != null)
            {
                Vector3 orb = orbPoint.transform.position;
                orb.x = orb.x - 0.05f;
                effectGetOrb.SetEndPosition(orb);
            }
            // If Play fails, lastOrbs and IsOrbNumUpdate are left alone, so while counter updates
            // are enabled, SetTopMenuPlayerOrb shows and records the new total in the same
            // ChangePlayerData call.
            if (effectGetOrb.Play())
            {
                // Example: with lastOrbs at 100 and a new total of 150, a successful Play sets
                // lastOrbs to 150 while the text stays at "100" until RestartUpdateOrb runs.
                IsOrbNumUpdate = false;
                lastOrbs = currentOrb;
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// 現在のOrbを取得.
    /// </summary>
    /// <returns>The orb number.</returns>
    public int GetOrbNum()
    {
        // Free and paid orbs are added into the single total that is displayed and compared.
        return Mirabex.Data.UserStatus.OrbFreebie + Mirabex.Data.UserStatus.OrbPaid;
    }

    /// <summary>
    /// デリゲートを渡して待機フラグを解除する.
    /// </summary>
    /// <param name="gameObject">Game object.</param>
    public void RestartUpdateOrb(GameObject gameObject)
    {
        // Re-enables orb text refresh; the next ChangePlayerData, called from Update, writes the
        // current total.
        IsOrbNumUpdate = true;
    }

    /// <summary>
    /// オーブのエフェクトの開始位置を設定する.
    /// </summary>
    /// <param name="startPosision">設定する位置.</param>
    public void SetOrbEffectStartPosition(Vector3 startPosision)
    {
        // Ignored when the effect was never created.
        if (effectGetOrb != null)
        {
            effectGetOrb.SetStartPosition(startPosision);
        }
    }

    // ---------以下ボックスオーバーposup------------

    /// <summary>
    /// 破棄ポップアップ
    /// </summary>
    public void DeleteBoxMaxPopup()
    {
        // Unity's overloaded null check treats a destroyed message box as null, so once the object
        // is gone, further calls do nothing; the field itself is not cleared.
        if(charaboxMaxMessage != null)
        {
            DestroyObject(charaboxMaxMessage.gameObject);
        }
        
    }
    /// <summary>
    /// ポップアップ表示
    /// </summary>
    public void CreateBoxMaxPopup()
    {
        // Created under the SystemGUI panel with its title and message taken from text ids; the
        // buttons are added in the order sale, compose, box.
        charaboxMaxMessage = MirabexCommonMessageBox.CreateCommonMessageBox("BoxMaxPopup", Toolbox.UIManager.GetPanel("SystemGUI"));
        charaboxMaxMessage.SetMessageBoxMessageFromID("lbl_shatei_0002");
        charaboxMaxMessage.SetMessageBoxTitleFromID("lbl_shatei_0001");
        List<MirabexCommonMessageBox.MirabexMessageButtonState> buttonStates = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
        MirabexCommonMessageBox.MirabexMessageButtonState buttonState;
        buttonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
        // A BoxCollider the size of the screen in pixels, e.g. 1080 by 1920 by 1, is added to the
        // message box object itself.
        BoxCollider boxCollider = charaboxMaxMessage.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3((float)UnityEngine.Screen.width, (float)UnityEngine.Screen.height, 1);
        buttonState.buttonText = Toolbox.SystemText.Get("lbl_btn_0028");
        buttonState.buttonTap = TappedButtonSele;
        buttonStates.Add(buttonState);
        buttonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
        buttonState.buttonText = Toolbox.SystemText.Get("lbl_btn_0029");
        buttonState.buttonTap = TappedButtonCompose;
        buttonStates.Add(buttonState);
        buttonState = new MirabexCommonMessageBox.MirabexMessageButtonState();
        buttonState.buttonText = Toolbox.SystemText.Get("lbl_btn_0030");
        buttonState.buttonTap = TappedButtonCharaBox;
        buttonStates.Add(buttonState);
        // All three button states are passed as one array, and each button is then given a width
        // of 144.
        charaboxMaxMessage.SetMessageBoxButtonFromText(buttonStates.ToArray());
        charaboxMaxMessage.SetButtonWidth(144);
    }

    /// <summary>
    /// 売却
    /// </summary>
    private void TappedButtonSele(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Each popup button performs ButtonEndCallback's two steps inline (optional delegate, then
        // closing the popup) before navigating.
        if (ButtonTappedDelegate != null)
        {
            ButtonTappedDelegate();
        }
        DeleteBoxMaxPopup();
        // Stores the sale mode index, registers ScreenBoxMenu as the back-screen list and sets
        // BackScreenState before switching to ScreenCharacterBox.
        Mirabex.Data.UserStatus.SelectedBoxMenuIndex = (int)ScreenBoxMenu.SelectedBoxMenu.Sale;
        string[] beforeScreen = new string[]{"ScreenBoxMenu"};
        Toolbox.UIManager.SetBackScreenList(beforeScreen);
        Toolbox.UIManager.BackScreenState = true;
        Toolbox.UIManager.SetNextScreen("ScreenCharacterBox");
    }

    /// <summary>
    /// 合成
    /// </summary>
    private void TappedButtonCompose(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (ButtonTappedDelegate != null)
        {
            ButtonTappedDelegate();
        }
        DeleteBoxMaxPopup();
        // Same flow as the sale button, but with the compose mode index.
        Mirabex.Data.UserStatus.SelectedBoxMenuIndex = (int)ScreenBoxMenu.SelectedBoxMenu.Compose;
        string[] beforeScreen = new string[]{"ScreenBoxMenu"};
        Toolbox.UIManager.SetBackScreenList(beforeScreen);
        Toolbox.UIManager.BackScreenState = true;
        Toolbox.UIManager.SetNextScreen("ScreenCharacterBox");
    }

    /// <summary>
    /// BOXをいじる
    /// </summary>
    private void TappedButtonCharaBox(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        if (ButtonTappedDelegate != null)
        {
            ButtonTappedDelegate();
        }
        DeleteBoxMaxPopup();
        // This option closes the popup and goes to ScreenShopMenu without storing a box mode or a
        // back-screen list.
        Toolbox.UIManager.SetNextScreen("ScreenShopMenu");
    }

    /// <summary>
    /// キャラ数はみ出してる?
    /// </summary>
    private bool IsCharaBoxOver()
    {
        //セットされていない時はオーバーしていないとして扱う
        if (Mirabex.Data.UserCharacter == null)
        {
            // Missing character data, missing status or a non-positive limit all count as not
            // over, so Quest and Gacha navigate normally.
            return false;
        }
        if (Mirabex.Data.UserCharacter.CharacterList == null)
        {
            return false;
        }
        if (Mirabex.Data.UserStatus == null)
        {
            return false;
        }
        if (Mirabex.Data.UserStatus.MaxMonsterBoxNum <= 0)
        {
            //最大値がおかしい時はオーバーしていないとして扱う
            return false;
        }
        // The test is strictly greater: 100 characters against a limit of 100 is not over, while
        // 101 is.
        return Mirabex.Data.UserCharacter.CharacterList.Length > Mirabex.Data.UserStatus.MaxMonsterBoxNum;
    }
}
