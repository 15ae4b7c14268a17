/*
 * Drives the character evolution confirmation screen. It builds the UI part roots, shows the
 * selected character next to the character it evolves into, lists the parts and money needed
 * against what the user owns, and routes taps to other screens. FuncInitialize creates the prefab
 * part roots and collects the scene-attached ones into PartsRootDictionary, which every later
 * setter reads by enum name. The selected character comes from UserStatus.SelectedIconSlotId.
 * Three checks (level, items, money) choose both the right-hand label and what an OK tap does.
 * Leaving the screen goes through DestroyUIPrefabInstance, which tears down the part roots and any
 * popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using static Mirabex.Data;

/// <summary>
/// The screen's state is the two part-root dictionaries, the two attribute lookup tables and the
/// popup reference. All of them are filled during FuncInitialize.
/// </summary>
public class ScreenEvolutionConfirm : ScreenControllerBase
{
	/*-------------------*
	 * Definition
	 *-------------------*/
	
	public const float EXP_GAUGE_FRAME = 99f;
	public const float STAMINA_GAUGE_FRAME = 99f;
	public const float BOTTOM_TEXT_SLIDE_SPEED = 1f;
	/// <summary>
	/// Side length of the square BoxCollider added to the evolved character's icon in the
	/// five-argument ChangeCardIconGraphic.
	/// </summary>
	public const int ICON_SIZE = 96;
	
	
	//---------------------------------------------------------
	// Prefab生成リスト．ここで登録する．
	// Prefabの配置は各ScreenControllerの子供にする
	//---------------------------------------------------------
	public enum PrefabName
	{
		/// <summary>
		/// Each name's ToString() is both the prefab to instantiate and its key in
		/// PartsRootDictionary, so renaming an entry changes the lookup key as well.
		/// </summary>
		CharaEvolutionConfirm,
		TapBlocker,
	}

	//---------------------------------------------------------
	// シーンに元から入っているPrefab．ここで登録する．
	//---------------------------------------------------------
	public enum AttachedPrefabName
	{
		/// <summary>
		/// These names are expected to match the keys in the scene config's objLists. SetTopMenu*
		/// methods look up "HomeTitle" by this name and do nothing if it is absent.
		/// </summary>
		HomeBg,
		HomeTitle,
	}
	
	/*-------------------*
	 * Member Field
	 *-------------------*/
	
	// ポップアップウィンドウ
	private MirabexCommonMessageBox popupWindow;

	// パーツルートの格納クラス
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	
	// パーツルート生成用初期化情報
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// Name of the root object searched with GameObject.Find in SetScreenAttachedPrefabsPartsRoot.
	/// If nothing by this name exists, no attached part roots are registered.
	/// </summary>
	private readonly string SCREEN_NAME = "ScreenEvolutionConfirm_screen";
	/// <summary>
	/// A number from iconIdDict is appended to this prefix to form the material sprite names, e.g.
	/// prefix + 8.
	/// </summary>
	private readonly string SPRITE_NAME_PREFIX = "yankee_levelup_icon";
	/// <summary>
	/// Maps an attribute id (1..5) to a sprite number. Filled by MakeIconIdDictionary; indexing
	/// with any other attribute throws KeyNotFoundException.
	/// </summary>
	private Dictionary<int, int> iconIdDict = new Dictionary<int, int>();
	/// <summary>
	/// Maps an attribute id (1..5) to a text id that is formatted into each required-part name in
	/// SetEvolveItemNum.
	/// </summary>
	private Dictionary<int, string> iconNameDict = new Dictionary<int, string>();
	
	/// <summary>
	/// Empty constructor. All setup happens in FuncInitialize.
	/// </summary>
	public ScreenEvolutionConfirm ()
	{
	}
	
	//---------------------------------------------------------
	// スタートアップ時の初期化データをセットする。
	//---------------------------------------------------------
	public void SetPrefabInitParams()
	{
		// ScreenEvolutionConfirm用の設定
		PartsRootInitInfo.Add (	PrefabName.CharaEvolutionConfirm, 
								new Dictionary<string, float>{} );
		// Only TapBlocker gets an init parameter (depth 1). These entries drive
		// CreateUIPrefabInstance, and Dictionary.Add throws if this runs twice without
		// DestroyUIPrefabInstance resetting PartsRootInitInfo in between.
		PartsRootInitInfo.Add (	PrefabName.TapBlocker, 
								new Dictionary<string, float>{	
																{"depth", 1f},
															} );
	}
	
	
	//---------------------------------------------------------
	// 初期化を開始する。
	//---------------------------------------------------------
	public override bool FuncInitialize()
	{
		// ScreenEvolutionConfirmに関係するPrefabをロードする
		CreateUIPrefabInstance();

		// シーンにすでに登録されたパーツルートを取得する
		SetScreenAttachedPrefabsPartsRoot();
		
		// グローバルメニューボタンのデリゲート設定
		SetGlobalMenuDelegate();

		// Make IconIdDictionary
		MakeIconIdDictionary();
		
		// Both lookup tables must exist before SetEvolveItemNum, which reads them through
		// SetEvolveItemColor and the part-name formatting.
		MakeIconNameDictionary();
		
		// Runs before any HaveEnough* check or SetEvolveItemNum, because those index DataList by
		// rarity and would throw on a null or empty table.
		if(Static.EvolveItemParamList.DataList == null || Static.EvolveItemParamList.DataList.Count == 0)
		{
			// Fills DataList with a fixed five-rarity cost table so the lookups below have
			// entries.
			MakeDummyData();
		}
		
		// 上部メニューボタンの文字列表示
		SetTopMenuButtonText();
		
		// 上部メニューの戻るボタンのデリゲート設定
		SetTopMenuBackButton();
		
		// 上部メニューのスイッチボタンを非表示
		SetTopMenuSwitchButtonVisible();
		
		// Reads iconIdDict and iconNameDict, so it must follow the two Make*Dictionary calls.
		SetEvolveItemNum();
		SetLeftButtonName();
		// Picks the label from the first failing check, so it depends on the item table already
		// being present.
		SetRightButtonName();
		
		// OK and NG tap handlers are wired here. OK also greys its sprite when any check fails.
		SetButtonOK();
		SetButtonNG();
		
		//左側を表示
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		// Throws KeyNotFoundException if CreateUIPrefabInstance did not register
		// CharaEvolutionConfirm; unlike the button setters, there is no ContainsKey guard.
		PartsRootDictionary[evolve].SetActive(true);
		// Creates the two icon buttons and only then registers their tap handlers. If the
		// character has no evolution target, the method returns before any of that.
		SetEvolveCharaParam();
		
		// Initialization always reports success; failures surface as exceptions from the
		// dictionary lookups above.
		return true;
	}
	
	/// <summary>
	/// Dictionary.Add throws ArgumentException on a duplicate key, so this must run only once per
	/// instance. Example: attribute 2 maps to 8, used for the tanran sprite; ChangeBontanColor adds
	/// 5, giving 13.
	/// </summary>
	private void MakeIconIdDictionary(){
		iconIdDict.Add(1, 5);
		iconIdDict.Add(2, 8);
		iconIdDict.Add(3, 7);
		iconIdDict.Add(4, 6);
		iconIdDict.Add(5, 9);
	}

	/// <summary>
	/// Same one-shot rule as MakeIconIdDictionary. Keys are attribute ids 1..5.
	/// </summary>
	private void MakeIconNameDictionary(){
		iconNameDict.Add(1, "screen_evolution_18");
		iconNameDict.Add(2, "screen_evolution_19");
		iconNameDict.Add(3, "screen_evolution_20");
		iconNameDict.Add(4, "screen_evolution_21");
		iconNameDict.Add(5, "screen_evolution_22");
	}

	/// <summary>
	/// Builds a cost table for rarities N, Np, R, Rp and SR. Each entry has a money amount and
	/// counts for PartsId 1..6, where a zero count means that part is not required. Example: rarity
	/// R needs 10000 money and 30/10/5/1 of parts 1..4.
	/// </summary>
	private void MakeDummyData()
	{
		Dictionary<RarityId, EvolveItemParam> dataList = new Dictionary<RarityId, EvolveItemParam>();
		EvolveItemParam dummy = new EvolveItemParam();
		dummy.Money = 3000;
		dummy.PartsNumList = new Dictionary<PartsId, int>(); 
		dummy.PartsNumList.Add((PartsId)1, 5);
		dummy.PartsNumList.Add((PartsId)2, 1);
		dummy.PartsNumList.Add((PartsId)3, 0);
		dummy.PartsNumList.Add((PartsId)4, 0);
		dummy.PartsNumList.Add((PartsId)5, 0);
		dummy.PartsNumList.Add((PartsId)6, 0);
		
		EvolveItemParam dummy2 = new EvolveItemParam();
		dummy2.Money = 5000;
		dummy2.PartsNumList = new Dictionary<PartsId, int>(); 
		dummy2.PartsNumList.Add((PartsId)1, 10);
		dummy2.PartsNumList.Add((PartsId)2, 5);
		dummy2.PartsNumList.Add((PartsId)3, 1);
		dummy2.PartsNumList.Add((PartsId)4, 0);
		dummy2.PartsNumList.Add((PartsId)5, 0);
		dummy2.PartsNumList.Add((PartsId)6, 0);
		
		EvolveItemParam dummy3 = new EvolveItemParam();
		dummy3.Money = 10000;
		dummy3.PartsNumList = new Dictionary<PartsId, int>(); 
		dummy3.PartsNumList.Add((PartsId)1, 30);
		dummy3.PartsNumList.Add((PartsId)2, 10);
		dummy3.PartsNumList.Add((PartsId)3, 5);
		dummy3.PartsNumList.Add((PartsId)4, 1);
		dummy3.PartsNumList.Add((PartsId)5, 0);
		dummy3.PartsNumList.Add((PartsId)6, 0);
		
		EvolveItemParam dummy4 = new EvolveItemParam();
		dummy4.Money = 20000;
		dummy4.PartsNumList = new Dictionary<PartsId, int>(); 
		dummy4.PartsNumList.Add((PartsId)1, 0);
		dummy4.PartsNumList.Add((PartsId)2, 30);
		dummy4.PartsNumList.Add((PartsId)3, 10);
		dummy4.PartsNumList.Add((PartsId)4, 5);
		dummy4.PartsNumList.Add((PartsId)5, 1);
		dummy4.PartsNumList.Add((PartsId)6, 0);
		
		EvolveItemParam dummy5 = new EvolveItemParam();
		dummy5.Money = 50000;
		dummy5.PartsNumList = new Dictionary<PartsId, int>(); 
		dummy5.PartsNumList.Add((PartsId)1, 0);
		dummy5.PartsNumList.Add((PartsId)2, 0);
		dummy5.PartsNumList.Add((PartsId)3, 30);
		dummy5.PartsNumList.Add((PartsId)4, 10);
		dummy5.PartsNumList.Add((PartsId)5, 5);
		dummy5.PartsNumList.Add((PartsId)6, 1);
		
		// Only these five rarities get entries. Any other rarity makes DataList[rarity] throw in
		// the checks below.
		dataList.Add(RarityId.N, dummy);
		dataList.Add(RarityId.Np, dummy2);
		dataList.Add(RarityId.R, dummy3);
		dataList.Add(RarityId.Rp, dummy4);
		dataList.Add(RarityId.SR, dummy5);
		Static.EvolveItemParamList.DataList = dataList;
	}
	
	/// <summary>
	/// The left label is fixed text and does not depend on any check.
	/// </summary>
	private void SetLeftButtonName()
	{
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		PartsRootDictionary[evolve].SetChildTextId("UILabel1", 	"screen_evolution_03");
	}

	/// <summary>
	/// Order of checks is level, then items, then money; only the first failing condition is named.
	/// TappedButtonOK uses the same order, so label and popup agree.
	/// </summary>
	private void SetRightButtonName()
	{
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();		
		if(!HaveEnoughLevel())
		{
			PartsRootDictionary[evolve].SetChildTextId("UILabel2", "screen_evolution_07");
		}
		else if(!HaveEnoughItem())
		{
			PartsRootDictionary[evolve].SetChildTextId("UILabel2", "screen_evolution_06");
		}
		else if(!HaveEnoughMoney())
		{
			PartsRootDictionary[evolve].SetChildTextId("UILabel2", "screen_evolution_05");
		}
		else
		{
			PartsRootDictionary[evolve].SetChildTextId("UILabel2", "screen_evolution_04");
		}
	}
	
	/// <summary>
	/// Fills the right-hand panel with the evolved character's stats. It also builds both icons,
	/// whose tap buttons exist only after ChangeCardIconGraphic registers them.
	/// </summary>
	private void SetEvolveCharaParam()
	{
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();		
		int iconSlotId = UserStatus.SelectedIconSlotId;
		Character chara = UserCharacter.getSlotId(iconSlotId);
		// Casts the stored numeric CharaId to the enum key. A character missing from
		// CharacterParamList throws here.
		CharacterParam charaParam = Static.CharacterParamList.List[(CharaId)chara.CharaId];
		if(charaParam.EvolveCharaId == 0)
		{
			// An EvolveCharaId of 0 means no evolution target. The icons, stat labels and icon
			// taps are then left unset.
			return;
		}
		CharacterParam evolveCharaParam = Static.CharacterParamList.List[charaParam.EvolveCharaId];
		
		GameObject rootL = PartsRootDictionary[evolve].GetUIParts ("defaultChara").gameObject;
        GameObject rootR = PartsRootDictionary[evolve].GetUIParts ("target").gameObject;

        // キャラクターアイコンの設定
        int graphicId = Static.CharacterParamList.List[charaParam.EvolveCharaId].ResourceIdInt ();
        // The left icon is built from the owned Character (level label shown); the right one from
        // graphic id, attribute and rarity of the evolved form.
        ChangeCardIconGraphic (rootL, "icon1", chara);
        ChangeCardIconGraphic (rootR, "icon2", graphicId, evolveCharaParam.AttributeId, evolveCharaParam.RarityId);

		// Stats combine the evolved form's base value with the current character's bonus points.
		// Speed is formatted with one decimal ("f1"); HP and attack use none ("f0").
		string hpParam		= ScreenComposeConfirm.MakeParamaterString(evolveCharaParam.HitPoint,	chara.HitPointBonusPoint, 	chara.HitPointBonusPoint, 	"f0");
		string atkParam 	= ScreenComposeConfirm.MakeParamaterString(evolveCharaParam.AttackPoint,	chara.AttackBonusPoint, 	chara.AttackBonusPoint, 	"f0");
		string speedParam	= ScreenComposeConfirm.MakeParamaterString(evolveCharaParam.SpeedPoint,	chara.SpeedBonusPoint, 		chara.SpeedBonusPoint, 		"f1");
		// Luck is computed from the current character's LuckPoint, paired with the evolved form's
		// rarity.
		string luckParam	= string.Format(Toolbox.SystemText.Get("screen_evolution_14"), ScreenComposeConfirm.CalcilateLuck(chara.LuckPoint, evolveCharaParam.RarityId));
		// A null Ability falls back to the screen_evolution_17 text instead of an ability name.
		string abilityName 	= (evolveCharaParam.Ability == null) ? Toolbox.SystemText.Get("screen_evolution_17") : evolveCharaParam.Ability.AbilityName;
		string ssTurnParam	= string.Format(Toolbox.SystemText.Get("screen_evolution_16"), evolveCharaParam.SkillTurn);
		string ssSkillName	= evolveCharaParam.SkillName;
		string ssDescription	= evolveCharaParam.SkillInfomation;

        // 能力値文言の設定
        PartsRootDictionary [evolve].SetChildTextId ("HP", "screen_evolution_11");
        PartsRootDictionary [evolve].SetChildTextId ("ATK", "screen_evolution_12");
        PartsRootDictionary [evolve].SetChildTextId ("SPEED", "screen_evolution_13");
        PartsRootDictionary [evolve].SetChildTextId ("SsText", "screen_evolution_15");
        PartsRootDictionary [evolve].SetChildText ("paramHp", hpParam);
        PartsRootDictionary [evolve].SetChildText ("paramAtk", atkParam);
        PartsRootDictionary [evolve].SetChildText ("paramSpeed", speedParam);
        PartsRootDictionary [evolve].SetChildText ("paramSsturn", ssTurnParam);
        PartsRootDictionary [evolve].SetChildText ("AbilityName", abilityName);
        PartsRootDictionary [evolve].SetChildText ("SsExplain", ssDescription);
        PartsRootDictionary [evolve].SetChildText ("SsName", ssSkillName);
        PartsRootDictionary [evolve].SetChildText ("Luck", luckParam);
	
		// "icon1Button" exists only because ChangeCardIconGraphic registered it with SetUIParts.
		// The null check covers the case where that registration did not happen.
		GarbezaUICommonButton iconButton1 = PartsRootDictionary [evolve].GetButtonComponent ("icon1Button");
		if(iconButton1 != null)
		{
			iconButton1.OnTapDelegate = TappedIcon;
		}
		GarbezaUICommonButton iconButton2 = PartsRootDictionary [evolve].GetButtonComponent ("icon2Button");
		if(iconButton2 != null)
		{
			iconButton2.OnTapDelegate = TappedIconEvolve;
		}		
	}
	
    /// <summary>
    /// キャラカードのアイコン画像を変更する.
    /// </summary>
    /// <param name="root">Card root.</param>
    /// <param name="partsName">Parts name.</param>
    /// <param name="chara">Chara.</param>
	public void ChangeCardIconGraphic (GameObject root, string partsName, Character chara)
	{
		// Works only when the CharaEvolutionConfirm root is registered; otherwise nothing is
		// created.
		string screenName = PrefabName.CharaEvolutionConfirm.ToString ();
		if (PartsRootDictionary.ContainsKey (screenName)) {
			// partsName names a layout part whose local x/y and scale are copied, so the icon sits
			// where that part sits.
			GarbezaUIParts parts = PartsRootDictionary [screenName].GetUIParts (partsName);

			// 作成元オブジェクト生成
			GameObject rootObject = GarbezaUIUtility.AddChild (root);
			rootObject.name = partsName + "root";
			// z is forced to -30 while x and y are copied from the layout part.
			Vector3 position = new Vector3 (parts.transform.localPosition.x, parts.transform.localPosition.y, -30);
			MirabexBundleIconSprite iconPrefab = MirabexBundleIconSprite.CreateBundleIconParts (partsName + "Button", position, parts.transform.localScale, rootObject);
			iconPrefab.SetIconFromCharacter (chara, MirabexBundleIconSprite.IconLabelTextType.Lv);
			// Tap animation is turned off. The collider gives the icon a hit area for taps.
			GarbezaUICommonButton button = iconPrefab.gameObject.AddComponent<GarbezaUICommonButton> ();
			button.TapAnimation = false;
			BoxCollider box = iconPrefab.gameObject.AddComponent<BoxCollider> ();
			box.size = new Vector3 (96, 96);
			// Registers the new button under partsName + "Button". SetEvolveCharaParam later finds
			// it by that name to attach the tap handler.
			PartsRootDictionary [screenName].SetUIParts (partsName + "Button", button.GetComponent<GarbezaUIParts> ());

		}
	}

    /// <summary>
    /// キャラカードのアイコン画像を変更する.
    /// </summary>
    /// <param name="root">Card root.</param>
    /// <param name="partsName">Parts name.</param>
    /// <param name="graphicId">Graphic identifier.</param>
	public void ChangeCardIconGraphic (GameObject root, string partsName, int graphicId, AttributeId attributeId, RarityId rarityId)
	{
		// Same construction as the Character overload, but the icon is set piecewise from graphic
		// id, rarity frame and attribute.
		string screenName = PrefabName.CharaEvolutionConfirm.ToString ();
		if (PartsRootDictionary.ContainsKey (screenName)) {
			GarbezaUIParts parts = PartsRootDictionary [screenName].GetUIParts (partsName);

			// 作成元オブジェクト生成
			GameObject rootObject = GarbezaUIUtility.AddChild(root);
			rootObject.name = partsName + "root";
			Vector3 position = new Vector3(parts.transform.localPosition.x, parts.transform.localPosition.y, -30);
			MirabexBundleIconSprite iconPrefab = MirabexBundleIconSprite.CreateBundleIconParts(partsName+"Button", position, parts.transform.localScale, rootObject);
			iconPrefab.SetIcon(graphicId);
			// Rarity and attribute enums are passed as their integer values to choose frame and
			// attribute marks.
			iconPrefab.SetFrame((int)rarityId);
			iconPrefab.SetAttr((int)attributeId);
			GarbezaUICommonButton button = iconPrefab.gameObject.AddComponent<GarbezaUICommonButton>();
			button.TapAnimation = false;
			BoxCollider	box = iconPrefab.gameObject.AddComponent<BoxCollider>();
			box.size = new Vector3(ICON_SIZE, ICON_SIZE);
			PartsRootDictionary[ screenName ].SetUIParts( partsName+"Button", button.GetComponent<GarbezaUIParts>() );

		}
	}
	
	/// <summary>
	/// Returns false as soon as any required part count exceeds what the user owns. Entries needing
	/// 0 are skipped, and PartsId values outside 1..6 are ignored by the switch.
	/// </summary>
	private bool HaveEnoughItem(){
		int iconSlotId = UserStatus.SelectedIconSlotId;
		Character chara = UserCharacter.getSlotId(iconSlotId);
		CharacterParam charaParam = Static.CharacterParamList.List[(CharaId)chara.CharaId];
		AttributeId attribute = charaParam.AttributeId;
		
		EvolveItemParam itemParam = Static.EvolveItemParamList.DataList[charaParam.RarityId];
		Dictionary<PartsId, int> needItems = itemParam.PartsNumList;
		User.PartsItem[] partsItems = UserStatus.PartsItemList;
		
		// Pre-seeds item ids 1..14 with 0 so that lookups for items the user lacks read 0 rather
		// than throwing.
		Dictionary<int, int> items = new Dictionary<int, int>();
		for(int i = 0; i < 14; i++){
			items.Add(i+1, 0);
		}
		
		foreach (User.PartsItem item in partsItems)
		{
			// Overwrites the zero for each owned item. An id outside 1..14 is simply added as a
			// new key.
			items[(int)item.Id] = item.Num;
		}
		
		// PartsId 4 and 5 depend on the attribute. For attributes 1..5, tanran is item 4..8 and
		// bontan is item 9..13. Example: attribute 3 checks item 6 for PartsId 4 and item 11 for
		// PartsId 5.
		int tanran = (int)attribute+3;
		int bontan = (int)attribute+8;
		
		foreach (KeyValuePair<PartsId, int>  need in needItems)
		{
			int num = need.Value;
			switch((int)need.Key)
			{
			case 1:
				// items[x] - num < 0 is the same as owning fewer than num. Example: owning 3 and
				// needing 5 fails.
				if(num > 0 && items[1]-num < 0){
					return false;
				}
				break;
			case 2:
				if(num > 0 && items[2]-num < 0){
					return false;
				}
				break;
			case 3:
				if(num > 0 && items[3]-num < 0){
					return false;
				}
				break;
			case 4:
				if(num > 0 && items[tanran]-num < 0){
					return false;
				}
				break;
			case 5:
				if(num > 0 && items[bontan]-num < 0){
					return false;
				}
				break;
			case 6:
				// PartsId 6 always maps to item 14, whatever the attribute.
				if(num > 0 && items[14]-num < 0){
					return false;
				}
				break;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Passes only when the character has reached the maximum level for its rarity; any lower level
	/// fails.
	/// </summary>
	private bool HaveEnoughLevel()
	{
		int iconSlotId = UserStatus.SelectedIconSlotId;
		Character chara = UserCharacter.getSlotId(iconSlotId);
		CharacterParam charaParam = Static.CharacterParamList.List[(CharaId)chara.CharaId];
		int maxLevel = Static.GetMaxLevel (charaParam.RarityId);
		if(chara.Level < maxLevel){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Compares the user's money with the rarity's Money cost. Exactly equal money passes.
	/// </summary>
	private bool HaveEnoughMoney(){
		int iconSlotId = UserStatus.SelectedIconSlotId;
		Character chara = UserCharacter.getSlotId(iconSlotId);
		CharacterParam charaParam = Static.CharacterParamList.List[(CharaId)chara.CharaId];
		EvolveItemParam itemParam = Static.EvolveItemParamList.DataList[charaParam.RarityId];
		if(UserStatus.GameMoney < itemParam.Money){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Writes the money cost and one name line plus one count line per required part, using the
	/// same item-id mapping as HaveEnoughItem.
	/// </summary>
	private void SetEvolveItemNum()
	{
		int iconSlotId = UserStatus.SelectedIconSlotId;
		Character chara = UserCharacter.getSlotId(iconSlotId);
		CharacterParam charaParam = Static.CharacterParamList.List[(CharaId)chara.CharaId];
		AttributeId attribute = charaParam.AttributeId;
		// Sets the tanran and bontan material sprites to the character's attribute before the text
		// is filled in.
		SetEvolveItemColor((int)attribute);
		
		EvolveItemParam itemParam = Static.EvolveItemParamList.DataList[charaParam.RarityId];
		Dictionary<PartsId, int> needItems = itemParam.PartsNumList;
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		
		PartsRootDictionary[evolve].SetChildText("needMoneyNum",  itemParam.Money.ToString());
		PartsRootDictionary[evolve].SetChildTextId("needMoney", "screen_evolution_33");
		
		User.PartsItem[] partsItems = UserStatus.PartsItemList;
		
		// Same zero-seeded inventory as HaveEnoughItem, so counts for items the user does not own
		// read as 0.
		Dictionary<int, int> items = new Dictionary<int, int>();
		for(int i = 0; i < 14; i++){
			items.Add(i+1, 0);
		}
		
		foreach (User.PartsItem item in partsItems)
		{
			items[(int)item.Id] = item.Num;
		}

		int tanran = (int)attribute+3;
		int bontan = (int)attribute+8;
		
		// Indexed by PartsId - 1; the entries are not in text-id order. A PartsId above 6 in the
		// cost table would throw IndexOutOfRangeException.
		string[] partsName = new string[]{
			"screen_evolution_23",
			"screen_evolution_25",
			"screen_evolution_24",
			"screen_evolution_27_half",
			"screen_evolution_26",
			"screen_evolution_28",
		};
		
		// Owned counts in the same PartsId - 1 order: items 1..3, then the attribute-dependent
		// tanran and bontan, then item 14.
		int[] partsCount = new int[]{
			items[1],
			items[2],
			items[3],
			items[tanran],
			items[bontan],
			items[14],
		};
						
		foreach (KeyValuePair<PartsId, int>  need in needItems)
		{
			int val = (int)need.Key;
			int num = need.Value;
			// Each part name is a format string that receives the attribute's text from
			// iconNameDict. The label name is "name" plus the PartsId, e.g. name4.
			PartsRootDictionary[evolve].SetChildText("name"+val,  String.Format(Toolbox.SystemText.Get(partsName[val-1]), Toolbox.SystemText.Get(iconNameDict[(int)attribute]))); //name
			if(num == 0)
			{
				// A requirement of 0 still gets a line, showing only the owned count.
				PartsRootDictionary[evolve].SetChildText("needNum"+val,  String.Format(Toolbox.SystemText.Get("screen_evolution_29"), partsCount[val-1])); // not use patten
			}
			else
			{
				// total is what would remain after paying. Example: owning 3 and needing 5 gives
				// -2, so the shortage text shows 2 and 5.
				int total = partsCount[val-1]-num;
				
				if(total < 0)
				{
					PartsRootDictionary[evolve].SetChildText("needNum"+val,  String.Format(Toolbox.SystemText.Get("screen_evolution_30"), -total, num)); //not enought
				}
				else
				{
					// When there is enough, the text shows the owned count, what remains and what
					// is needed. Example: owning 12 and needing 10 shows 12, 2 and 10.
					PartsRootDictionary[evolve].SetChildText("needNum"+val,  String.Format(Toolbox.SystemText.Get("screen_evolution_31"), partsCount[val-1], total, num));
					
				}
			}
		}
	}
	
	/// <summary>
	/// Both sprites come from iconIdDict, so attribute must be 1..5.
	/// </summary>
	private void SetEvolveItemColor(int attribute){
		ChangeTanranColor(attribute);
		ChangeBontanColor(attribute);
	}
	
	private void ChangeTanranColor(int attribute)
	{
		// The sprite number comes straight from iconIdDict. Example: attribute 1 gives number 5.
		int number = iconIdDict[attribute];
		//yankee_levelup_icon5
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		GarbezaUIParts parts = PartsRootDictionary [evolve].GetUIParts ("material4-1");
		parts.Sprite.spriteName = SPRITE_NAME_PREFIX + number.ToString();
	}

	private void ChangeBontanColor(int attribute)
	{
		// Offset by 5 from the tanran number. Example: attribute 1 gives number 10.
		int number = iconIdDict[attribute]+5;
		//yankee_levelup_icon5
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		GarbezaUIParts parts = PartsRootDictionary [evolve].GetUIParts ("material5-1");
		parts.Sprite.spriteName = SPRITE_NAME_PREFIX + number.ToString();
	}
	
	
	
	//---------------------------------------------------------
	//  PREFAB生成：最初に一回生成する
	//---------------------------------------------------------
	public void CreateUIPrefabInstance()
	{
		// Fills PartsRootInitInfo first, so it relies on that map being empty. The first run and
		// runs after DestroyUIPrefabInstance both meet this.
		SetPrefabInitParams();
		
        // 初期パラメータを背に全Prefabを生成する
		PrefabName[] prefabNames = PartsRootInitInfo.Keys.ToArray();
		foreach( PrefabName names in prefabNames ){
			string name = names.ToString();
			// Each created prefab's part root is added to PartsRootDictionary under the enum name.
			MirabexUIUtility.CreateUIPrefabInstance( name, PartsRootInitInfo[names], PartsRootDictionary, false );
		}
	}


	//---------------------------------------------------------
	// Prefab削除
	//---------------------------------------------------------
	public void DestroyUIPrefabInstance()
	{
        // 末端のPrefabをDestroy
		foreach( KeyValuePair<string, MirabexUIPartsRootManager> prefab in PartsRootDictionary){
			// Destroys every registered root, including the scene-attached ones added by
			// SetScreenAttachedPrefabsPartsRoot.
			prefab.Value.DestroyUIObject();
		}
		
        // ポインタを初期化
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        // Fresh maps let CreateUIPrefabInstance and SetPrefabInitParams run again without
        // duplicate-key exceptions.
        PartsRootInitInfo 	= new Dictionary<PrefabName, Dictionary<string, float>>();
		
		// A popup that is still open is closed as well, so no message box outlives the screen.
		DestroyPopupWindow();
		
		// スライドアニメーションを有効にする（トップメニューから離れる時は行うこと）
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
		if(globalMenu != null)
		{
			// Undoes the hiding done in SetGlobalMenuDelegate.
			globalMenu.SetSlideTextFieldVisibleState(true);
		}
		
	}
	
	//---------------------------------------------------------
	// シーンに登録されているPrefabのパーツルートを取得する
    // シーンに設置されているPrefabのみ取得することが可能
	//---------------------------------------------------------
    public void SetScreenAttachedPrefabsPartsRoot()
	{
		// Fails quietly: if the screen object or its config is missing, no attached roots are
		// registered, and the HomeTitle setters then do nothing.
		GameObject screen = GameObject.Find(SCREEN_NAME);	// Screen直下のオブジェクト
		if (screen != null) {
			GarbezaSceneConfig config = screen.GetComponent<GarbezaSceneConfig> ();	// Screen直下のPaonSceneConfigにobjList情報が登録されている
			if (config != null) {
                // 登録されているオブジェクトのみ走査する
				foreach (KeyValuePair<string, GameObject> prefab in config.objLists) {
					Transform root = GarbezaUIUtility.FindChildRecursively (prefab.Value.transform, "PartsRoot");	// 再帰的にPartsRootオブジェクトを検索する
					if (root != null) {
						MirabexUIPartsRootManager manager = root.GetComponent<MirabexUIPartsRootManager> ();	// RootオブジェクトからMirabexUIPartsRootManagerを取得（なければnull）
						if (manager != null) {
							// Each manager is initialized before it is stored, so later setters
							// can use it immediately.
							manager.StartUpInit (true);	// マネージャの初期化
							PartsRootDictionary.Add (prefab.Key, manager);	// 取得したPartsRootManagerを格納
						}
					}
				}
			}
		}
	}
	
    //---------------------------------------------------------
    // グローバルメニューボタンのデリゲート登録
    //---------------------------------------------------------
	public void SetGlobalMenuDelegate()
	{
        // ポインタ取得
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
		if(globalMenu != null)
		{
			// Any global menu tap now tears down this screen's UI first. The slide text field
			// stays hidden until DestroyUIPrefabInstance shows it again.
			globalMenu.ButtonTappedDelegate = DestroyUIPrefabInstance;
			globalMenu.SetSlideTextFieldVisibleState(false);
		}
	}
	
    //---------------------------------------------------------
    // 上メニューボタンのテキスト変更
    //---------------------------------------------------------
	public void SetTopMenuButtonText()
	{
		string titleName = AttachedPrefabName.HomeTitle.ToString();
		if(PartsRootDictionary.ContainsKey(titleName))
		{
			// Sets the title through a text id; nothing happens if HomeTitle was not collected
			// from the scene.
			PartsRootDictionary[titleName].SetChildTextId("TitleText", "screen_evolution_01");
		}
	}
	
    //---------------------------------------------------------
    // 上メニューの戻るボタンのデリゲート登録
    //---------------------------------------------------------
	public void SetTopMenuBackButton()
	{
		string titleName = AttachedPrefabName.HomeTitle.ToString();
		if(PartsRootDictionary.ContainsKey(titleName))
		{
			GarbezaUICommonButton backButton = PartsRootDictionary[titleName].GetButtonComponent("BackButton");
			if(backButton != null)
			{
				backButton.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	//---------------------------------------------------------
	// Back Button Tapped
	//---------------------------------------------------------
	public void TappedTopMenuBackButton(GameObject gameObject){
		// Clears the selected slot before leaving, and passes DestroyUIPrefabInstance as the
		// transition callback.
		UserStatus.SelectedIconSlotId = 0;
		Toolbox.UIManager.SetNextScreen("ScreenBoxMenu", DestroyUIPrefabInstance, null, false, true);
	}
	
    //---------------------------------------------------------
    // 上のメニューのボタンを非表示
    //---------------------------------------------------------
	public void SetTopMenuSwitchButtonVisible()
	{
		string titleName = AttachedPrefabName.HomeTitle.ToString();
		if(PartsRootDictionary.ContainsKey(titleName))
		{
			// Hides both the system button and its background on the shared title bar.
			PartsRootDictionary[titleName].SetActiveSpecifiedObject("SystemButton",false);
			PartsRootDictionary[titleName].SetActiveSpecifiedObject("SystemButtonBg",false);
		}
	}

	
	//ボタンOK
	public void SetButtonOK()
	{
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		if(PartsRootDictionary.ContainsKey(evolve))
		{
			GarbezaUICommonButton okButton = PartsRootDictionary[evolve].GetButtonComponent("OkButton");
			if(okButton != null)
			{
				okButton.OnTapDelegate = TappedButtonOK;
				
				//not enough
				if(!HaveEnoughLevel() || !HaveEnoughItem() || !HaveEnoughMoney())
				{
					// The handler stays attached even when a check fails; only the sprite changes,
					// and tapping then shows the reason popup.
					PartsRootDictionary [evolve].GetUIParts ("OkButton").Sprite.spriteName = "button_01";
				}
			}
		}
	}
	
	//ボタンNG
	public void SetButtonNG()
	{
		string evolve = PrefabName.CharaEvolutionConfirm.ToString();
		if(PartsRootDictionary.ContainsKey(evolve))
		{
			GarbezaUICommonButton ngButton = PartsRootDictionary[evolve].GetButtonComponent("NgButton");
			if(ngButton != null)
			{
				ngButton.OnTapDelegate = TappedButtonNG;
			}
		}
	}
		
	//ボタンNG
	public void TappedButtonNG(GameObject gameObject){
		// Stores a fixed box menu index before returning to ScreenCharacterBox, with
		// DestroyUIPrefabInstance as the callback.
		UserStatus.SelectedBoxMenuIndex = 4;
		Toolbox.UIManager.SetNextScreen("ScreenCharacterBox", DestroyUIPrefabInstance, null, true, false);
	}
	
	
	//ボタンOK
	public void TappedButtonOK(GameObject gameObject)
	{
		// All three checks must pass to start the transition. Otherwise the first failing check,
		// in the same order as SetRightButtonName, picks the message and title text ids.
		if (HaveEnoughItem() && HaveEnoughLevel() && HaveEnoughMoney()) {
			StartCoroutine(SendData());
		} else {
			string messageKey = "screen_evolution_04";
			string titleKey = "screen_evolution_01";
			if (!HaveEnoughLevel ()) {
				messageKey = "screen_evolution_07";
				titleKey = "screen_evolution_10";
			} else if (!HaveEnoughItem ()) {
				messageKey = "screen_evolution_06";
				titleKey = "screen_evolution_09";
			} else if (!HaveEnoughMoney ()) {
				messageKey = "screen_evolution_05";
				titleKey = "screen_evolution_08";
			}
			// The default keys set above remain only if all three checks pass when re-evaluated
			// here.
			ShowMessage (messageKey, titleKey);
		}
	}
	
	/// <summary>
	/// Runs as a coroutine: it tears down this screen's UI, requests the ScreenEvolutionEffect
	/// screen, then yields once.
	/// </summary>
	IEnumerator SendData(){
		DestroyUIPrefabInstance();
		
		// 進化エフェクトへ遷移
		Toolbox.UIManager.SetNextScreen("ScreenEvolutionEffect");
		yield return 0;
	}

	void SendResultErrorHandler(NetworkTaskBase.EndCode code)
	{
		if( code == NetworkTaskBase.EndCode.ErrorConnect) {
			// キャラクター進化失敗エラー
		}
	}

	/// <summary>
	/// Ignores taps on a missing or disabled button, and shows nothing if the selected slot has no
	/// character.
	/// </summary>
	private void TappedIcon(GameObject obj)
	{
		// パーツが存在している場合のみ
		GarbezaUICommonButton tap = obj.GetComponent<GarbezaUICommonButton> ();
		if (tap != null && !tap.Disable) {
			int colorIndex = UserStatus.SelectedIconSlotId;
			Character character = UserCharacter.getSlotId(colorIndex);
			if(character != null)
			{
				// 選択されたキャラクターの情報を表示
				ShowCharacterInfomation (character);
			}
		}
	}
	
	/// <summary>
	/// Returns (CharaId)0 when the slot has no character or the character has no parameters,
	/// meaning no evolution target.
	/// </summary>
	private static CharaId GetEvolveId(int slotId)
	{
		Character character = UserCharacter.getSlotId (slotId);
		if (character != null) {
			CharacterParam charaParm = Static.CharacterParamList.List [(CharaId)character.CharaId];
			if (charaParm != null) {
				return charaParm.EvolveCharaId;
			}
		} 
		return (CharaId)0;
	}
	
	/// <summary>
	/// Looks up the evolved form in CharacterCollection rather than in the user's own characters,
	/// and shows it with evolve set to true.
	/// </summary>
	private void TappedIconEvolve(GameObject obj)
	{
		// パーツが存在している場合のみ
		GarbezaUICommonButton tap = obj.GetComponent<GarbezaUICommonButton> ();
		if (tap != null && !tap.Disable) {
			int slotId = UserStatus.SelectedIconSlotId;
			CharaId charaId = GetEvolveId(slotId);
			// With an id of 0, this lookup decides whether anything is shown, because the null
			// check below skips the display.
			Character character = CharacterCollection.getCharaId((int)charaId);
			
			// 選択されたキャラクターの情報を表示
			if(character != null)
			{
				ShowCharacterInfomation(character, true);
			}
		}
	}

	// キャラクター情報の表示用クラスを生成を行う
	private void ShowCharacterInfomation(Character character, bool evolve = false)
	{
		// Does nothing if no CharacterInfomationFactory instance exists.
		CharacterInfomationFactory factory = CharacterInfomationFactory.instance;
		
		if( factory != null){
			GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
			// Deactivates every direct child of the GUI panel while the info view is open;
			// CIFFinishDelegate turns them back on.
			foreach(Transform trans in panel.transform){
				trans.gameObject.SetActive(false);
			}
			// デリゲートを登録して、終了時にグローバルメニューを表示する
			factory.FinishDelegate = CIFFinishDelegate;
			factory.ShowCharacterInfomation (character, false, true);
			// The evolved form calls SwitchGlobalData; the owned character instead gets
			// DisableLockIcon.
			if(evolve){
				factory.SwitchGlobalData();
			} else {
				factory.DisableLockIcon ();
			}
		}
	}
	
	private void CIFFinishDelegate()
	{
		GameObject panel = Toolbox.UIManager.GetPanel("GUI", false);
		// Reactivates every direct child of the GUI panel, regardless of whether it was active
		// before ShowCharacterInfomation ran.
		foreach(Transform trans in panel.transform){
			trans.gameObject.SetActive(true);
		}
	}
	
		//---------------------------------------------------------
	// タップブロッカーの起動設定
	//---------------------------------------------------------
    public void EnableTapBlocker(bool enable)
	{
		// Does nothing when the TapBlocker prefab was not created.
		string keyName = PrefabName.TapBlocker.ToString();
		if(PartsRootDictionary.ContainsKey(keyName))
		{
			PartsRootDictionary[keyName].SetActive(enable);
		}
	}	
	
	//---------------------------------------------------------
	// ポップアップウィンドウの生成
	//---------------------------------------------------------
	private void CreatePopup(string popupTitleText, string popupMessageText, List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons)
	{
		// メッセージボックスを生成する
		popupWindow = MirabexCommonMessageBox.CreateCommonMessageBox ("Popup", Toolbox.UIManager.GetPanel("FrontGUI"));
		// Arguments are text ids, not display strings; the message box resolves them.
		popupWindow.SetMessageBoxMessageFromID(popupMessageText);
		popupWindow.SetMessageBoxTitleFromID(popupTitleText);
		popupWindow.SetMessageBoxButtonFromID( buttons.ToArray() );
		
		// The popup is added to the screen slide manager's fade parts.
		Toolbox.ScreenSlideManager.AddFadeParts(popupWindow.gameObject);
	}
	
    //---------------------------------------------------------
    // ポップアップウィンドウの削除
    //---------------------------------------------------------
	private void DestroyPopupWindow()
	{
		// Safe to call repeatedly: once the popup is destroyed, the reference is cleared.
		if (popupWindow != null) {
			UnityEngine.Object.Destroy(popupWindow.gameObject);
			popupWindow = null;
		}
	}
	
	/// <summary>
	/// Enables the blocker before opening the popup, so taps under the popup are blocked until
	/// HideMessage turns the blocker off.
	/// </summary>
	private void ShowMessage(string popupTitleText, string popupMessageText)
	{
		//TapBlockerは二回呼ばれた時が危険なので、こっちで管理
		// ロードが終わるまでボタンを押下できないようにする
		EnableTapBlocker(true);
		
		// ポップアップウィンドウ表示
		List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
		MirabexCommonMessageBox.MirabexMessageButtonState button;
		
		// A single button (lbl_btn_0010) whose tap closes the popup through HideMessage.
		button = new MirabexCommonMessageBox.MirabexMessageButtonState();
		button.buttonText = "lbl_btn_0010";
		button.buttonTap = HideMessage;
		buttons.Add(button);
		CreatePopup(popupTitleText, popupMessageText, buttons);
	}
	
	private void HideMessage(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		// Closes the popup and then releases the tap blocker that ShowMessage enabled, returning
		// input to the screen.
		DestroyPopupWindow();
		EnableTapBlocker(false);
	}

}
