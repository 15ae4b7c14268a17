/*
 * Shows a detail panel for one Character. Awake creates two UI prefab roots, the detail panel and
 * a background, stores them in PartsRootDictionary and publishes this component through the static
 * instance field. ShowCharacterInfomation stores the character in selectedCharacter, fills each
 * panel field through the Set* methods, wires the lock button and the full-screen tap collider,
 * then spawns an icon and a card graphic under the panel. A tap on that collider calls
 * HideCharacterInfomation. Unless the panel was opened for a catalog or for another player's
 * character, it first sends the character to NetworkManager, then FinishCharacterInfomation runs
 * FinishDelegate and resets the shared state. The Set* and lock methods check that the CharaInfo
 * root exists before touching it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using static Mirabex.Data;

public class CharacterInfomationFactory : MonoBehaviour
{
    /// <summary>
    /// Invoked by ChangeCharacterBoxIconLabelState with the stored IconSprite and the selected
    /// character whenever the lock or new state changes, so the caller can refresh its own icon for
    /// that character.
    /// </summary>
    public delegate void IconSpriteDelegate(MirabexBundleIconSprite sprite, Character chara);

	// プレハブインスタンス名
	private enum PrefabName {
		/// <summary>
		/// Each member's ToString() text is passed as the prefab name to
		/// MirabexUIUtility.CreateUIPrefabInstance, and every method below looks up
		/// PartsRootDictionary by that same text, so renaming a member changes both.
		/// </summary>
		CharaInfo,							// キャラ詳細
        HomeBg,                             // 影
	}

    // アイコン状態
    private enum IconState {
        None,
        Pointing,
        Lock,
        Using,
        New,
    }

	// プレハブリスト
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	// プレハブ初期化パラメータ
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    /// <summary>
    /// Set by ShowCharacterInfomation and cleared by FinishCharacterInfomation; the Set* methods
    /// dereference it without a null check, so they must only run between those two calls.
    /// </summary>
    private Character selectedCharacter = null;

    /// <summary>
    /// Child roots created on each show by ChangeCardIconGraphic and SetCharacterGraphic and
    /// destroyed in FinishCharacterInfomation, so a show without a finish in between leaves the
    /// previous ones behind.
    /// </summary>
    private GameObject goIconRoot;
    private GameObject goGraphicRoot;

    /// <summary>
    /// Called at the start of FinishCharacterInfomation, before the panel state is reset;
    /// DestroyCharacterInfomation clears it.
    /// </summary>
    public Action FinishDelegate = null;
    /// <summary>
    /// Guards HideCharacterInfomation so a second tap does nothing; it is only cleared in
    /// FinishCharacterInfomation when the HomeBg root exists.
    /// </summary>
    public bool isShowing = false;

    /// <summary>
    /// Supplied from outside through SetIconSprite and only ever handed back through
    /// iconSpriteDelegate.
    /// </summary>
    private MirabexBundleIconSprite IconSprite = null;
    /// <summary>
    /// Read by ChangeCardIconGraphic and reset to None on each finish, so callers must set it again
    /// before every show.
    /// </summary>
    public MirabexBundleIconSprite.IconLabelTextType labelType = MirabexBundleIconSprite.IconLabelTextType.None;

    /// <summary>
    /// Set only by SwitchGlobalData and reset by ShowCharacterInfomation, so SwitchGlobalData has
    /// to be called after the show for it to suppress the network update on hide.
    /// </summary>
    private bool isCatalog = false;
    /// <summary>
    /// Set by ShowCharacterInfomation when isOthersCharacter is true and reset only in
    /// FinishCharacterInfomation; while set, lock setup and the network update on hide are skipped.
    /// </summary>
    private bool isOthers = false;    // 他人のキャラかどうか

    public CharacterInfomationFactory.IconSpriteDelegate iconSpriteDelegate = null;

    /// <summary>
    /// Assigned in Awake, so the most recently awoken instance wins.
    /// </summary>
    public static CharacterInfomationFactory instance = null;

	// プレハブ初期化パラメータ
	void SetPrefabInitParams() {
		// The background gets a far lower depth value than the panel. Because Add is used, calling
		// this twice without DestroyUIPrefabInstance in between throws on the duplicate key.
		PartsRootInitInfo.Add( PrefabName.CharaInfo, new Dictionary<string, float>(){{"depth",1f}} );
        PartsRootInitInfo.Add(PrefabName.HomeBg, new Dictionary<string, float>() { { "depth", -100f } });
	}
	
	// プレハブインスタンスを生成する
	private void CreateUIPrefabInstance() {

		SetPrefabInitParams();

		// Iterates a copied key array, then passes each enum's name and its init parameters to the
		// utility, which is given PartsRootDictionary to register the created root in.
		foreach( PrefabName key in PartsRootInitInfo.Keys.ToArray() ) {
			string prefab_name = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(
				prefab_name,
				PartsRootInitInfo[key],
				PartsRootDictionary,
				false );
		}
	}
	
	// プレハブインスタンスを破棄する
	private void DestroyUIPrefabInstance() {

		// Each root is destroyed, then both dictionaries are replaced, so every later ContainsKey
		// check fails and the panel methods turn into no-ops.
		foreach( KeyValuePair<string, MirabexUIPartsRootManager> element in PartsRootDictionary ) {
			element.Value.DestroyUIObject();
		}

		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	// キャラデータ設定
	private void InitCharacterData(){
        // Fills every panel field for selectedCharacter. Lock controls are only set up for the
        // player's own characters outside the catalog, and the final call clears IsNew because the
        // character has now been viewed.
        SetCharacterName();
        SetCharacterNumber();
        SetCharacterLevel();
        SetCharacterHp();
        SetCharacterAttack();
        SetCharacterSpeed();
        SetCharacterLuck();
        SetCharacterRarity();
        SetCharacterStyle();
        SetCharacterAbility();
        SetCharacterReflectType();
        SetCharacterSkill();
        SetCharacterShozoku();
        SetCharacterFriendlyFireSkillType();
        SetCharacterFriendlyFireSkillInfos();
        if (!isCatalog && !isOthers)
        {
            SetCharacterLockState();
        }
        ChangeCharacterNewState(false);
	}

    // キャラ名をセット
    private void SetCharacterName() {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // Static per-character data is looked up in CharacterParamList by casting the
            // instance's CharaId.
            string charaName = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].CharaName;
            PartsRootDictionary[key].SetChildText("charaName", charaName);
        }
    }

    // キャラNoをセット
    private void SetCharacterNumber(){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // The number comes from a system text template formatted with the CharaId from the
            // static parameter list.
            string charaNo = string.Format(Toolbox.SystemText.Get("screen_characterinfomation_01"), Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].CharaId);
            PartsRootDictionary[key].SetChildText("charaNo", charaNo);
        }
    }

    // Levelをセット
    private void SetCharacterLevel(){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string level = string.Format(Toolbox.SystemText.Get("screen_characterinfomation_02"), selectedCharacter.Level);
            // The maximum level is derived from the character's rarity through Static.GetMaxLevel.
            string maxLevel = string.Format(Toolbox.SystemText.Get("screen_characterinfomation_03"), Static.GetMaxLevel(Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].RarityId));
            PartsRootDictionary[key].SetChildText("lvNow", level);
            PartsRootDictionary[key].SetChildText("lvMax", maxLevel);
            // Re-activated on each show because SwitchGlobalData hides lvNow for the catalog view.
            PartsRootDictionary[key].SetActiveSpecifiedObject("lvNow", true);

        }
    }

    // HPをセット
    private void SetCharacterHp(){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string hp = selectedCharacter.HitPoint.ToString();
            // The bonus is appended only when positive; e.g. HitPoint 1200 with bonus 30 shows
            // "1200" followed by template _04 formatted with 30, while a bonus of 0 shows just
            // "1200".
            if (0 < selectedCharacter.HitPointBonusPoint)
            {
                hp += string.Format(Toolbox.SystemText.Get("screen_characterinfomation_04"), selectedCharacter.HitPointBonusPoint);
            }

            PartsRootDictionary[key].SetChildText("HpParam", hp);
            PartsRootDictionary[key].SetChildTextId("HP", "screen_characterinfomation_hp");
        }
    }

    // ATKをセット
    private void SetCharacterAttack(){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string attack = selectedCharacter.AttackPoint.ToString();
            // Same pattern as HP: base value, plus the _04 template only for a positive bonus.
            if (0 < selectedCharacter.AttackBonusPoint)
            {
                attack += string.Format(Toolbox.SystemText.Get("screen_characterinfomation_04"), selectedCharacter.AttackBonusPoint);
            }
            PartsRootDictionary[key].SetChildText("AtkParam", attack);
            PartsRootDictionary[key].SetChildTextId("ATK", "screen_characterinfomation_atk");
        }
    }

    // SPEEDをセット
    private void SetCharacterSpeed()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string speed = selectedCharacter.SpeedPoint.ToString();
            // Same pattern again for speed; the label text comes from its own system text id.
            if (0 < selectedCharacter.SpeedBonusPoint)
            {
                speed += string.Format(Toolbox.SystemText.Get("screen_characterinfomation_04"), selectedCharacter.SpeedBonusPoint);
            }
            PartsRootDictionary[key].SetChildText("SpeedParam", speed);
            PartsRootDictionary[key].SetChildTextId("SPEED", "screen_characterinfomation_spd");
        }
    }

    // 運気をセット

    private void SetCharacterLuck()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // Unlike the other stats, luck shows the base and bonus summed into one number, e.g.
            // 10 + 5 shows as template _05 formatted with 15.
            string luck = string.Format(Toolbox.SystemText.Get("screen_characterinfomation_05"), selectedCharacter.LuckPoint + selectedCharacter.LuckBonusPoint);
            PartsRootDictionary[key].SetChildText("charaLuck", luck);
            // Re-activated because SwitchGlobalData hides charaLuck in the catalog view.
            PartsRootDictionary[key].SetActiveSpecifiedObject("charaLuck", true);
        }
    }

    // レアリティを設定
    void SetCharacterRarity() {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            RarityId rarrity = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].RarityId;

            // All six star objects are turned off first so stars from a previously shown character
            // don't linger; then stars 1 to the rarity's integer value are turned on, e.g. a
            // rarity value of 4 leaves charaRare1 to charaRare4 on and charaRare5 and charaRare6
            // off.
            for (int i = 1; i <= 6; i++)
            {
                PartsRootDictionary[key].SetActiveSpecifiedObject("charaRare" + i, false);
            }

            for (int i = 1; i <= (int)rarrity; i++)
            {
                PartsRootDictionary[key].SetActiveSpecifiedObject("charaRare" + i, true);
            }
        }
    }

    // スタイル(攻撃タイプ)を設定
    private void SetCharacterStyle(){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            AttackStyle attackStyle = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].AttackStyle;
            // Text id _14 is the fallback for any attack style other than Balance, Power and
            // Speed; the same id is the fallback when a character has no Ability.
            string styleText = "screen_characterinfomation_14";

            switch (attackStyle)
            {
                case AttackStyle.Balance:
                    styleText = "screen_characterinfomation_06";
                    break;

                case AttackStyle.Power:
                    styleText = "screen_characterinfomation_07";
                    break;

                case AttackStyle.Speed:
                    styleText = "screen_characterinfomation_08";
                    break;

                default:
                    break;
            }
            PartsRootDictionary[key].SetChildTextId("charaType", styleText);
        }
    }

    // リフレクトタイプを設定
    private void SetCharacterReflectType() {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            ReflectType type = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].ReflectType;
            GarbezaUIParts charaRefrect = PartsRootDictionary[key].GetUIParts("charaRefrect");
            // Only ReflectType.Reflect gets the reflection sprite; every other type shows the
            // pierce sprite.
            if (type == ReflectType.Reflect)
            {
                charaRefrect.Sprite.spriteName = "yankee_reflection";
            }
            else
            {
                charaRefrect.Sprite.spriteName = "yankee_pierce";
            }
        }

    }

    // 特性を設定
    private void SetCharacterAbility(){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // A null Ability shows system text _14; otherwise its AbilityName is shown.
            string ability = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Ability == null ? Toolbox.SystemText.Get("screen_characterinfomation_14") : Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Ability.AbilityName;
            PartsRootDictionary[key].SetChildText("charaAbility", ability);

            if (Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys != null)
            {
                string[] abilitys = new string[Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys.Length];
                string abilitysStr = string.Empty;
                for (int i = 0; i < Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys.Length; i++)
                {
                    Ability a = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys[i];
                    abilitys[i] = a.AbilityName;
                    abilitysStr += abilitys[i];
                    if (i < Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys.Length - 1)
                    {
                        abilitysStr += " ";
                    }
                }

                // When the Abilitys list exists, the single-ability label is blanked and the names
                // are shown through the AbilitysNameTextCtrl that ShowCharacterInfomation fills.
                PartsRootDictionary[key].SetChildText("charaAbility", string.Empty);
            }
        }
    }

    // スキル名、スキル情報をセット
    private void SetCharacterSkill() {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string ssName = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].SkillName;
            string ssInfo = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].SkillInfomation;
            // The skill turn count is formatted into system text template _09.
            string ssTurn = string.Format(Toolbox.SystemText.Get("screen_characterinfomation_09"), Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].SkillTurn);
            PartsRootDictionary[key].SetChildText("charaSsName", ssName);
            PartsRootDictionary[key].SetChildText("charaSsInfo", ssInfo);
            PartsRootDictionary[key].SetChildText("ssTurn", ssTurn);
            PartsRootDictionary[key].SetChildTextId("charaSs", "screen_characterinfomation_13");
        }
    }

    // 友撃スキル情報をセット
    private void SetCharacterFriendlyFireSkillInfos()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // Reads FriendshipCombo without a null check, so every character entry must carry one.
            string ffSkillName = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].FriendshipCombo.FriendshipComboName;
            string ffSkillInfo = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].FriendshipCombo.FrienshipComboInfo;

            PartsRootDictionary[key].SetChildText("FriendlyFireSkillName", ffSkillName);
            PartsRootDictionary[key].SetChildText("FriendlyFireSkillInfo", ffSkillInfo);
            PartsRootDictionary[key].SetChildTextId("FriendlyFireSkillText", "screen_characterinfomation_15");
        }
    }

    // 友撃スキルタイプをセット
    private void SetCharacterFriendlyFireSkillType()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUIParts ffSkillIcon = PartsRootDictionary[key].GetUIParts("FriendlyFireSkillIcon");

            string spriteName = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].FriendshipCombo.FrienshipComboSpriteName;

            // The icon is shown only when the sprite name is non-empty, otherwise hidden; nothing
            // happens when the part itself is missing.
            if (ffSkillIcon != null && spriteName != string.Empty)
            {
                ffSkillIcon.Sprite.spriteName = spriteName;
                ffSkillIcon.gameObject.SetActive(true);
                
            }
            else if (ffSkillIcon != null)
            {
                ffSkillIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resolves the character's Attach id through AttachParamManager; an id that is not in DataList
    /// leaves the label empty.
    /// </summary>
    private void SetCharacterShozoku()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            string shozokuName = string.Empty;
            int shozokuId = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Attach;
            if (Static.AttachParamManager.DataList.ContainsKey(shozokuId))
            {
                AttachParam attachParam = Static.AttachParamManager.DataList[shozokuId];
                shozokuName = attachParam.Name;
            }

            PartsRootDictionary[key].SetChildText("shozoku", shozokuName);
        }
    }

    // ロック状態をセット
    private void SetCharacterLockState(){
        
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // Both lock objects are activated, and lockIconON is held on frame 35 with loop count
            // 0, the same frame the unlock animation ends on.
            PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconOff", true);
            PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", true);
            bool isLock = selectedCharacter.IsLock;

            PartsRootDictionary[key].SetSpriteAnimationFrameRange("lockIconON", 35, 35, false);
            PartsRootDictionary[key].SetSpriteAnimationLoopNum("lockIconON", 0);
            PartsRootDictionary[key].PlaySpriteAnimation("lockIconON", false);

            // For an already locked character lockIconON is hidden again, matching what the lock
            // animation's finish callback leaves behind.
            if (isLock)
            {
                PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", false);
            }

            GarbezaUICommonButton lockButton = PartsRootDictionary[key].GetButtonComponent("lockIconOff");
            if (lockButton != null)
            {
                // Tapping lockIconOff toggles the lock through ChangeCharacterLockState.
                lockButton.OnTapDelegate = ChangeCharacterLockState;
            }
        }

    }

    // ロック状態を切り替える
    private void ChangeCharacterLockState(GameObject obj){
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // IsLock is flipped before the animation starts, so ChangeCharacterLockStateCallBack
            // reads the new value. Locking plays frames 35 to 79 once and unlocking plays 0 to 35
            // once, and both paths notify the icon delegate.
            if (!selectedCharacter.IsLock)
            {
                selectedCharacter.IsLock = true;
                PartsRootDictionary[key].SetSpriteAnimationFrameRange("lockIconON", 35, 79, false);
                PartsRootDictionary[key].SetSpriteAnimationLoopNum("lockIconON", 1);
                PartsRootDictionary[key].SetSpriteAnimationFinishCallBack("lockIconON", ChangeCharacterLockStateCallBack);
                PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", true);

                PartsRootDictionary[key].PlaySpriteAnimation("lockIconON", false);
                ChangeCharacterBoxIconLabelState(IconState.Lock, true);
            }
            else
            {
                selectedCharacter.IsLock = false;
                PartsRootDictionary[key].SetSpriteAnimationFrameRange("lockIconON", 0, 35, false);
                PartsRootDictionary[key].SetSpriteAnimationLoopNum("lockIconON", 1);
                PartsRootDictionary[key].SetSpriteAnimationFinishCallBack("lockIconON", ChangeCharacterLockStateCallBack);
                PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", true);

                PartsRootDictionary[key].PlaySpriteAnimation("lockIconON", false);
                ChangeCharacterBoxIconLabelState(IconState.Lock, false);
            }
        }
    }

    /// <summary>
    /// Runs when the one-shot lock animation finishes: a locked character's overlay is hidden,
    /// while an unlocked one is parked back on frame 35 with the callback removed so the hold does
    /// not call back again.
    /// </summary>
    private void ChangeCharacterLockStateCallBack(SsSprite sprite) {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            if (selectedCharacter.IsLock)
            {
                PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", false);
            }
            else
            {
                PartsRootDictionary[key].SetSpriteAnimationFrameRange("lockIconON", 35, 35, false);
                PartsRootDictionary[key].SetSpriteAnimationFinishCallBack("lockIconON", null);
                PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", true);

                PartsRootDictionary[key].PlaySpriteAnimation("lockIconON", false);
            }
        }
    }

    /// <summary>
    /// Writes IsNew onto the character object, which is later sent to the server on hide, and then
    /// notifies the icon delegate.
    /// </summary>
    private void ChangeCharacterNewState(bool state) {
        selectedCharacter.IsNew = state;
        ChangeCharacterBoxIconLabelState(IconState.New, state);
    }

    // アイコン下グラフィック設定
    private void ChangeCardIconGraphic()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUIParts charaIcon = PartsRootDictionary[key].GetUIParts("charaIcon");

            // A fresh root is added under the charaIcon part, and the bundle icon is created at
            // its local origin with the part's scale, using the current labelType.
            goIconRoot = GarbezaUIUtility.AddChild(PartsRootDictionary[key].GetUIParts("charaIcon").gameObject);

            Vector3 iconPosition = Vector3.zero;
            MirabexBundleIconSprite charaIconPrefab = MirabexBundleIconSprite.CreateBundleIconParts("icon", iconPosition, charaIcon.transform.localScale, goIconRoot);
            charaIconPrefab.SetIconFromCharacter(selectedCharacter, labelType);
        }
    }

    // キャラグラフィック
    private void SetCharacterGraphic()
    {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUIParts charaIcon = PartsRootDictionary[key].GetUIParts("character");

            goGraphicRoot = GarbezaUIUtility.AddChild(PartsRootDictionary[key].gameObject);
            // The card is placed under the panel root at the character part's local x, 256 units
            // below its local y, at z -3, using that part's scale.
            Vector3 iconPosition = new Vector3(charaIcon.transform.localPosition.x, charaIcon.transform.localPosition.y - 256, -3);
            MirabexBundleCardSprite cardParts = MirabexBundleCardSprite.CreateBundleCard("graphic", iconPosition, charaIcon.transform.localScale, goGraphicRoot);

            string resourceId = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].ResourceId();
            // Every "C" in the resource id is replaced, e.g. "C0012" becomes "card_0012".
            resourceId = resourceId.Replace("C", "card_");
            cardParts.SetCard(resourceId,() => {
               // カードエフェクト付与
               if(3 < (int)Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].RarityId) {
                    cardParts.AddEffect(
                       Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].AttributeId,
                       Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].RarityId);
               }
            });
        }
    }

    // スクリーンコライダー設定
    private void SetScreenCollider() {
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // Tapping ScreenCollider1 hides the panel through TappedScreenCollider.
            GarbezaUICommonButton dialogButton = PartsRootDictionary[key].GetButtonComponent("ScreenCollider1");
            if (dialogButton != null)
            {
                dialogButton.OnTapDelegate = TappedScreenCollider;
            }
        }
    }

    private void TappedScreenCollider(GameObject obj) {
        HideCharacterInfomation();
    }

	// Use this for initialization
	void Awake () {
        // プレハブインスタンス生成
		CreateUIPrefabInstance();
        instance = this;
	}

    public void SetIconSprite(MirabexBundleIconSprite sprite) {
        IconSprite = sprite;
    }

    /// <summary>
    /// Calls the delegate only when an icon sprite, a delegate and a selected character are all
    /// present, otherwise does nothing.
    /// </summary>
    private void ChangeCharacterBoxIconLabelState(IconState iconState, bool state)
    {
        if (IconSprite != null && iconSpriteDelegate != null && selectedCharacter != null)
        {
            iconSpriteDelegate(IconSprite, selectedCharacter);
        }
    }

	// キャラ詳細を破棄する
	public void DestroyCharacterInfomation() {
        // Clears the callback, destroys all prefab roots, then destroys this component's own
        // GameObject.
        FinishDelegate = null;
        // プレハブインスタンスを破棄する
        DestroyUIPrefabInstance();
        Destroy(this.gameObject);
	}

	// キャラ詳細を表示する
	public void ShowCharacterInfomation(Character character, bool isSelected = false, bool isOthersCharacter = false) {
		string key = PrefabName.CharaInfo.ToString();
		if( PartsRootDictionary.ContainsKey(key) == true )
		{
			// 選択しているキャラクターを設定
			selectedCharacter = character;

            // A null character is stored and returns early, skipping all panel setup.
            if (selectedCharacter == null)
            {
                return;
            }

            // ロックアイコン無効化
            if (isOthersCharacter)
            {
                // Hiding the lock icons here and setting isOthers also makes InitCharacterData
                // skip lock setup and HideCharacterInfomation skip the server update.
                DisableLockIcon();
                isOthers = true;
            }

            // Resets the catalog flag on every show, so a previous catalog view does not carry
            // over.
            isCatalog = false;

			// キャラデータ設定
			InitCharacterData();

            // スクリーンコライダー設定
            SetScreenCollider();

            isShowing = true;

            // 表示する
            PartsRootDictionary[key].SetActive(true);

            // The icon and card graphic are built after the panel is activated, and each show adds
            // new roots that FinishCharacterInfomation destroys.
            ChangeCardIconGraphic();
            SetCharacterGraphic();
		}

        // The background is shown whenever its root exists, independently of the panel branch
        // above.
        key = PrefabName.HomeBg.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            // 背景も表示する
            PartsRootDictionary[key].SetActive(true);
        }

        isCatalog = false;

        // GameObject.Find only finds active objects, so charaAbilitys must be active in the scene
        // when the panel is shown.
        GameObject abilitysObject = GameObject.Find("charaAbilitys").gameObject;
        GameObject abilityPanel = GameObject.Find("Canvas").transform.FindChild("AbilityPanel").gameObject;
        // SetText.
        if (Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys != null)
        {
            string[] abilitys = new string[Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys.Length];
            for (int i = 0; i < Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys.Length; i++)
            {
                Ability a = Static.CharacterParamList.List[(CharaId)selectedCharacter.CharaId].Abilitys[i];
                abilitys[i] = a.AbilityName;
            }
            // The ability names are passed as an array to AbilitysNameTextCtrl; a character
            // without an Abilitys list has its names cleared instead.
            abilitysObject.GetComponent<AbilitysNameTextCtrl>().setAbilityNames(abilitys);
        }
        else
        {
            abilitysObject.GetComponent<AbilitysNameTextCtrl>().delAbilityNames();
        }

	}

	// キャラ詳細を閉じる
	public void HideCharacterInfomation() {
        if (isShowing == true)
        {
            string key = PrefabName.CharaInfo.ToString();
            // Only the player's own characters outside the catalog are sent back. The updated lock
            // and new flags reach the server through Setup, then SetParam_UpdateBoxChara, then the
            // Connect coroutine run on NetworkManager, in that order.
            if (PartsRootDictionary.ContainsKey(key) && !isCatalog && !isOthers)
            {
                // キャラの状態を更新する
                Toolbox.NetworkManager.Setup(NetworkManager.Type.UpdateBoxChara, true);
                Toolbox.NetworkManager.SetParam_UpdateBoxChara(selectedCharacter);
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect());
            }

            FinishCharacterInfomation();
        }
	}

    /// <summary>
    /// Runs FinishDelegate first, then destroys the per-show icon and card roots, hides the panel
    /// and clears selectedCharacter, isOthers and labelType so the next show starts clean.
    /// </summary>
    private void FinishCharacterInfomation(){
        if (FinishDelegate != null)
        {
            FinishDelegate();
        }

        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            Destroy(goIconRoot);
            Destroy(goGraphicRoot);

            goIconRoot = null;
            goGraphicRoot = null;
            PartsRootDictionary[key].SetActive(false);
            selectedCharacter = null;
            isOthers = false;
            this.labelType = MirabexBundleIconSprite.IconLabelTextType.None;

            key = PrefabName.HomeBg.ToString();
            if (PartsRootDictionary.ContainsKey(key))
            {
                PartsRootDictionary[key].SetActive(false);
                // isShowing is cleared only when the background root exists as well.
                isShowing = false;
            }
        }

        // AbilityPanel is fetched under the Canvas object and hidden on every finish, even when
        // the panel root is missing.
        GameObject abilityPanel = GameObject.Find("Canvas").transform.FindChild("AbilityPanel").gameObject;
        abilityPanel.SetActive(false);

    }

    // カタログから開いた場合はプロパティにアクセスできないと判定するためのフラグをたてる
    public void SwitchGlobalData()
    {
        // Hides the lock controls, luck and current level for the catalog view; the flag set
        // afterwards also stops the server update on hide.
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconOff", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("charaLuck", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("lvNow", false);
        }
        isCatalog = true;
    }

    // ロックアイコンを非表示にする
    public void DisableLockIcon()
    {
        // Hides both lock icons; unlike SwitchGlobalData it changes no flag.
        string key = PrefabName.CharaInfo.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconON", false);
            PartsRootDictionary[key].SetActiveSpecifiedObject("lockIconOff", false);
        }
    }
}
